/*
 * Holds one scheduled lesson as exchanged with the server: timing, teacher and assistant, rooms
 * and terminals, students, videos, homework and preview data. The three nullable time properties
 * convert every non-null assigned value to local time as it is stored, so begin_time, end_time and
 * reserve_stop_time are read back in the machine's zone, and IsExtendDay compares the converted
 * dates. The cover and avatar getters substitute a packaged default image whenever no non-empty
 * value was stored, so bindings never receive null or an empty string from them.
 */
using System;
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class Lesson : BaseData
    {
        public string id { get; set; }
        public long assistant_id { get; set; }
        public string assistant_name { get; set; }
        public bool auto_publish_recording { get; set; }
        public bool auto_recording { get; set; }
        private DateTime? beginTime;
        /// <summary>
        /// The setter converts with DateTime.ToLocalTime: a UTC or Unspecified value is shifted
        /// into local time (08:00 UTC becomes 16:00 in a UTC+8 zone), a value already marked Local
        /// is kept, and null stays null.
        /// </summary>
        public DateTime? begin_time
        {
            get => beginTime;
            set
            {
                if (value == null)
                    beginTime = null;
                else
                    beginTime = value.Value.ToLocalTime();
            }
        }
        private DateTime? endTime;
        /// <summary>
        /// Same conversion as begin_time; IsExtendDay relies on both values being in the same local
        /// zone.
        /// </summary>
        public DateTime? end_time
        {
            get => endTime;

            set
            {
                if (value == null)
                    endTime = null;
                else
                    endTime = value.Value.ToLocalTime();
            }
        }

        /// <summary>
        /// True only when both times are set and fall on different local calendar dates, e.g. begin
        /// 22:00 and end 01:30 the next day; a missing time yields false.
        /// </summary>
        public bool IsExtendDay
        {
            get
            {
                if (begin_time.HasValue && end_time.HasValue)
                {
                    return begin_time.Value.Date != (end_time.Value.Date);
                }
                return false;
            }
        }

        public string call_number { get; set; }
        public long course_id { get; set; }
        private string _cover;

        /// <summary>
        /// Falls back to the packaged default lesson image when the stored value is null or empty;
        /// assigning an empty string restores the fallback rather than clearing the image.
        /// </summary>
        public string cover
        {
            get
            {
                if (!String.IsNullOrEmpty(_cover))
                {
                    return _cover;
                }

                return "pack://Application:,,,/Theme;component/Image/Learning.png";
            }
            set { _cover = value; }
        }

        private string _avatar;

        /// <summary>
        /// Same fallback rule as cover, using the default teacher image.
        /// </summary>
        public string avatar
        {
            get
            {
                if (!String.IsNullOrEmpty(_avatar))
                {
                    return _avatar;
                }

                return "pack://Application:,,,/Theme;component/Image/TeacherDefaultImg.png";
            }
            set { _avatar = value; }
        }

        public string description { get; set; }
        public long equipment_id { get; set; }
        public string equipment_name { get; set; }
        public bool is_interactive { get; set; }
        public long live_room_id { get; set; }
        public string liveroom_name { get; set; }
        public long meeting_room_id { get; set; }
        public string meeting_room_name { get; set; }
        public string meeting_room_number { get; set; }
        public string meeting_room_password { get; set; }
        public string name { get; set; }
        public long organization_id { get; set; }
        public string organization_name { get; set; }
        public string push_platform { get; set; }
        public string push_url { get; set; }
        public string refused_cause { get; set; }
        private DateTime? reserveStopTime;

        /// <summary>
        /// Converted to local time on assignment like begin_time; null is kept.
        /// </summary>
        public DateTime? reserve_stop_time
        {
            get => reserveStopTime;

            set
            {
                if (value == null)
                    reserveStopTime = null;
                else
                    reserveStopTime = value.Value.ToLocalTime();
            }
        }
        public string reserves_status { get; set; }
        public string scope { get; set; }
        public long stage_id { get; set; }
        public string status { get; set; }
        public int student_num { get; set; }
        public long subject_id { get; set; }
        public long teacher_id { get; set; }
        public string teacher_name { get; set; }
        public string teacher_call_number { get; set; }
        public string type { get; set; }
        public long unit_id { get; set; }
        public int unreviewed_num { get; set; }
        public List<Video> video_list { get; set; }
        public List<Student> student_list { get; set; }
        public List<Student> interactive_student_list { get; set; }
        public List<long> spectator_student_id_list { get; set; }
        public List<Student> spectator_student_list { get; set; }
        public bool has_comment { get; set; }
        public bool camera_status { get; set; }
        public bool mike_status { get; set; }
        public Work HomeWork { get; set; }
        public PreviewResources Preview { get; set; }
        public string xy_account { get; set; }
        public List<Terminal> terminal_list { get; set; }
        public string hls { get; set; }
    }
}
