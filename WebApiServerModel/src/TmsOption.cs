/*
 * Question option with id, question id, description and correctStatus code.
 */
namespace WebApiServer.Model
{
    public class TmsOption
    {
        public int correctStatus { get; set; }
        public string description { get; set; }
        public long id { get; set; }
        public long questionId { get; set; }
    }
}
