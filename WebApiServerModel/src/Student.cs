/*
 * Student summary with id, names, sex, avatar and counts of live rooms and not-yet-begun lessons.
 */
namespace WebApiServer.Model
{
    public class Student
    {
        public long id { get; set; }
        public int liveroom_num { get; set; }
        public string name { get; set; }
        public string nickname { get; set; }
        public string sex { get; set; }
        public int not_begin_lesson_num { get; set; }
        public string avatar { get; set; }
    }
}
