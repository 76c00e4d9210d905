/*
 * Answer payload with a question id and answer text, sent under event ANSWER and received into
 * AnswerEvent.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class AnswerResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 问题编号
        /// </summary>
        [DataMember]
        public string questionid { get; set; }

        /// <summary>
        /// 回答内容
        /// </summary>
        [DataMember]
        public string answer { get; set; }
    }
}
