/*
 * Record of a started question carrying its paper and question ids, the question itself and a
 * currentDate converted to local time when assigned.
 */
using System;

namespace WebApiServer.Model
{
    public class RecordStartQuestion : Record
    {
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
        public long paperId { get; set; }
        public long questionId { get; set; }
        public TmsQuestion question { get; set; }
    }
}
