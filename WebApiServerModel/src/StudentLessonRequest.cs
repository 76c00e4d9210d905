/*
 * Request reporting a student's lesson attendance: device, integer duration, leave flag and ids.
 */
namespace WebApiServer.Model
{
    public class StudentLessonRequest
    {
        public string device { get; set; }
        public int duration { get; set; }
        public bool isLeave { get; set; }
        public string lessonId { get; set; }
        public long studentId { get; set; }
    }
}
