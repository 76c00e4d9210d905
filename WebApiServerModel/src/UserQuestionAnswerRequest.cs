/*
 * Request body for a user's answer to a lesson question: option ids and text, type, correctness
 * code, and lesson, question and user ids.
 */
namespace WebApiServer.Model
{
    public class UserQuestionAnswerRequest:LearnBaseData
    {
        public int correctStatus { get; set; }
        public long lessonId { get; set; }
        public string optionIds { get; set; }
        public string optionText { get; set; }
        public long questionId { get; set; }
        public int type { get; set; }
        public long userId { get; set; }
    }
}
