/*
 * Outgoing ANSWER command; it adds nothing to AnswerResponse, so both share one wire shape.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class AnswerRequest : AnswerResponse
    {
        public AnswerRequest()
        {
        }
    }
}
