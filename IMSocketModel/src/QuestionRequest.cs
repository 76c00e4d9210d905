/*
 * Outgoing QUESTION command sharing its serialized shape with QuestionResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 学生提问获问题列表，不是回答出问题
    /// </summary>
    [DataContract]
    public class QuestionRequest : QuestionResponse
    {
        public QuestionRequest()
        {
        }
    }
}
