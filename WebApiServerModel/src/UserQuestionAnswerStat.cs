/*
 * Per-option answer statistics: option id and text, selection and total counts, a percent value
 * and a users array.
 */
namespace WebApiServer.Model
{
    public class UserQuestionAnswerStat
    {
        public long optionId { get; set; }
        public string optionText { get; set; }
        public int selectCount { get; set; }
        public int totalCount { get; set; }
        public double percent { get; set; }
        public string[] users { get; set; }
    }
}
