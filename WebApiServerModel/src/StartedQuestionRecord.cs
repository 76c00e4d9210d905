/*
 * Started-question record with lesson, paper, question and user ids and an offline flag;
 * currentDate converts every non-null value to local time on assignment and keeps null as null.
 */
using System;

namespace WebApiServer.Model
{
    public class StartedQuestionRecord : LearnBaseData
    {
        public long lessonId { get; set; }
        public int offline { get; set; }
        public long paperId { get; set; }
        public long questionId { get; set; }
        public long userId { get; set; }
        private DateTime? current_date;
        public DateTime? currentDate
        {
            get => current_date;

            set
            {
                if (value == null)
                    current_date = null;
                else
                    current_date = value.Value.ToLocalTime();
            }
        }
    }
}
