/*
 * One lesson check item linking a question id with its type codes, time limit, description and
 * analysis text.
 */
namespace WebApiServer.Model
{
    public class LessonCheck
    {
        public string analysis { get; set; }
        public int attribute { get; set; }
        public string description { get; set; }
        public long id { get; set; }
        public int limitTime { get; set; }
        public long questionId { get; set; }
        public int questionType { get; set; }
        public int type { get; set; }
    }
}
