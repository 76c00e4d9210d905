/*
 * Overall correct and total counts plus per-option statistics.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class UserQuestionAnswerStatWithCorrectResult
    {
        public int correctCount { get; set; }
        public int totalCount { get; set; }
        public List<UserQuestionAnswerStat> userAnswerStatList { get; set; }

        /// <summary>
        /// Returns a 0-to-1 fraction, not a 0-to-100 value: 3 correct of 4 gives 0.75, and a zero
        /// total returns 0 without dividing.
        /// </summary>
        public double CorrectPercent
        {
            get
            {
                if (totalCount != 0)
                {
                    return System.Convert.ToDouble(correctCount)/ totalCount;
                }

                return 0;
            }
        }
    }
}
