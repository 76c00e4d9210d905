/*
 * Holds one assignment as plain data on top of LearnBaseData: timing, publish and finish state,
 * question and pending counts, its questions, and links to a lesson and a user's submission. The
 * two time setters convert incoming values to local time before storing them, so the getters
 * always return local time.
 */
using System;
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class Work : LearnBaseData
    {
        private DateTime? end_time;

        private DateTime? publish_time;

        public int allLimitTime { get; set; }

        public long assistantId { get; set; }

        public DateTime? endTime
        {
            get => this.end_time;
            set
            {
                // ToLocalTime assumes a value of Unspecified kind is UTC and shifts it by the
                // machine's offset. A null input clears the field instead of keeping the old time.
                if (value.HasValue)
                    this.end_time = new DateTime?(value.Value.ToLocalTime());
                else
                    this.end_time = new DateTime?();
            }
        }

        public int finishStatus { get; set; }

        public long lessonId { get; set; }

        public int publishStatus { get; set; }

        public DateTime? publishTime
        {
            get => this.publish_time;
            set
            {
                if (value.HasValue)
                    this.publish_time = new DateTime?(value.Value.ToLocalTime());
                else
                    this.publish_time = new DateTime?();
            }
        }

        public List<QmsQuestion> qmsQuestionList { get; set; }

        public int questionCount { get; set; }

        public int subjectQuestionCount { get; set; }

        public string title { get; set; }

        public int unCheckCount { get; set; }

        public int unFinishCount { get; set; }

        public long userId { get; set; }

        public UserWork userWork { get; set; }

        public WorkLessonRelation workLessonRelation { get; set; }
    }
}
