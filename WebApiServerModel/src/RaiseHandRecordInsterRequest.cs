/*
 * Request naming the lesson, as a string id, and the user for a raise-hand record.
 */
namespace WebApiServer.Model
{
    public class RaiseHandRecordInsterRequest
    {
        public string lessonId { get; set; }
        public long userId { get; set; }
        public string userName { get; set; }
    }
}
