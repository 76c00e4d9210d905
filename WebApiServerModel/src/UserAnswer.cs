/*
 * One user's stored answer to a question, extending LearnBaseData: chosen option ids and text,
 * free content, audio and video URLs, attached files and a correctness code, linked to the user's
 * work by userWorkId.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class UserAnswer:LearnBaseData
    {
        public string audioUrl { get; set; }
        public string content { get; set; }
        public int correctStatus { get; set; }
        public string optionIds { get; set; }
        public string optionText { get; set; }
        public long questionId { get; set; }
        public int questionType { get; set; }
        public long userId { get; set; }
        public long userWorkId { get; set; }
        public string videoUrl { get; set; }
        public List<AttachFile> attachFileList { get; set; }
    }
}
