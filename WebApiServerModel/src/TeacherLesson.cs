/*
 * Lesson entry in a teacher's list, with courseware and homework flags, start and end times and
 * the resource check data held in LessonResourceCheck. Start and end times are converted to local
 * time as they are assigned. cover starts as a packaged default image, and only a non-empty value
 * replaces it.
 */
using System;

namespace WebApiServer.Model
{
    public class TeacherLesson
    {
        public long assistantId { get; set; }
        public string assistantName { get; set; }
        public int bindCoursewareType { get; set; }
        public long coursewareId { get; set; }
        private string _cover = "pack://Application:,,,/Theme;component/Image/Learning.png";
        public string cover
        {
            get
            { return _cover; }
            // Null or empty assignments are ignored, so once a real cover is set it cannot be
            // reset to the default; Lesson.cover instead substitutes the default on every read.
            set { if (!string.IsNullOrEmpty(value)) { _cover = value; } }
        }
        public string crumbs { get; set; }
        public string description { get; set; }
        public int duration { get; set; }
        public bool emptyCourseware { get; set; }
        public bool emptyHomework { get; set; }
        public bool emptyPreview { get; set; }
        public bool homeworkPublishStatus { get; set; }
        public long id { get; set; }
        public bool isPrepareLesson { get; set; }
        public string lessonName { get; set; }
        public long liveRoomId { get; set; }
        public long meetingRoomId { get; set; }
        public long organizationId { get; set; }
        public string scope { get; set; }
        private DateTime? start_Time;
        /// <summary>
        /// ToLocalTime turns a UTC or Unspecified value into local time, e.g. 01:00 UTC becomes
        /// 09:00 at UTC+8; null is kept.
        /// </summary>
        public DateTime? startTime
        {
            get => start_Time;
            set
            {
                if (value == null)
                    start_Time = null;
                else
                    start_Time = value.Value.ToLocalTime();
            }
        }
        private DateTime? end_Time;
        public DateTime? endTime
        {
            get => end_Time;
            set
            {
                if (value == null)
                    end_Time = null;
                else
                    end_Time = value.Value.ToLocalTime();
            }
        }

        public int started { get; set; }
        public int startedMinutes { get; set; }
        public long teacherId { get; set; }
        public string teacherName { get; set; }
        public string type { get; set; }
        public LessonResourceCheck lessonResourceCheckDTO { get; set; }
    }

    /// <summary>
    /// Pairs a lesson's check items with its resource items; both lists stay null unless supplied.
    /// </summary>
    public class LessonResourceCheck
    {
        public System.Collections.Generic.List<LessonCheck> lessonCheckList { get; set; }
        public System.Collections.Generic.List<LessonResource> lessonResourceList
        {
            get; set;
        }
    }
}
