/*
 * Fields shared by TmsQuestion and QmsQuestion: id, name, type code, description, analysis, time
 * limit and answer flag.
 */
namespace WebApiServer.Model
{
    public class QuestionBase
    {
        public string analysis { get; set; }
        public string description { get; set; }
        public bool hasAnswer { get; set; }
        public long id { get; set; }
        public int limitTime { get; set; }
        public string name { get; set; }
        public int type { get; set; }
    }
}
