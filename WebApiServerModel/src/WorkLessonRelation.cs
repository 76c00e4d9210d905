/*
 * Links an assignment, by id and name, to a lesson name and meeting id.
 */
namespace WebApiServer.Model
{
    public class WorkLessonRelation : LearnBaseData
    {
        public string lessonName { get; set; }

        public string meetingId { get; set; }

        public long workId { get; set; }

        public string workName { get; set; }
    }
}
