/*
 * One user's submission for a work, with counts, score, comment, teacher details and the answers
 * and checks it contains. finishTime is converted to local time when assigned, ScoreInt gives a
 * bounded integer form of score, and teacherIcon falls back to a packaged default image when
 * empty.
 */
using System;
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class UserWork:LearnBaseData
    {
        public string comment { get; set; }
        public int correctCount { get; set; }
        public int finishCount { get; set; }
        private DateTime? finish_time;
        public DateTime? finishTime
        {
            get => finish_time;

            set
            {
                if (value == null)
                    finish_time = null;
                else
                    finish_time = value.Value.ToLocalTime();
            }
        }

        public string nickname { get; set; }
        public int questionCount { get; set; }
        public double score { get; set; }

        /// <summary>
        /// NaN, negative or above int.MaxValue gives 0; otherwise Convert.ToInt32 rounds to nearest
        /// with ties to even, so 86.5 becomes 86 and 87.5 becomes 88.
        /// </summary>
        public int ScoreInt
        {
            get
            {
                if (double.IsNaN(score) || score < 0 || score > int.MaxValue) return 0;
                return Convert.ToInt32(score);
            }
        }

        public int status { get; set; }
        public float subjectAvgScore { get; set; }
        public string tags { get; set; }
        private string teacher_icon;

        /// <summary>
        /// Null or empty stored values read as the default teacher image; the stored value itself
        /// is left unchanged.
        /// </summary>
        public string teacherIcon
        {
            get 
            {
                if (!string.IsNullOrEmpty(teacher_icon))
                {
                    return teacher_icon;
                }

                return "pack://Application:,,,/Theme;component/Image/TeacherDefaultImg.png";
            }
            set { teacher_icon = value; }
        }

        public long teacherId { get; set; }
        public string teacherName { get; set; }
        public List<UserAnswer> userAnswerList { get; set; }
        public List<UserCheck> userCheckList { get; set; }
        public long userId { get; set; }
        public string userName { get; set; }
        public long workId { get; set; }
        public int wrongCount { get; set; }

    }
}
