/*
 * Per-user lesson record that the cup, HTML, question and rest records extend.
 */
namespace WebApiServer.Model
{
    public class Record : LearnBaseData
    {
        public long lessonId { get; set; }
        public int offline { get; set; }
        public long userId { get; set; }
        public string userName { get; set; }
    }
}
