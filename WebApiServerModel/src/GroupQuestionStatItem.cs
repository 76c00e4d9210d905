/*
 * Per-group tally for one question: correct and wrong counts plus an integer correct percentage.
 */
namespace WebApiServer.Model
{
    public class GroupQuestionStatItem
    {
        public int correctCount { get; set; }
        public int correctPercent { get; set; }
        public string groupName { get; set; }
        public int wrongCount { get; set; }
    }
}
