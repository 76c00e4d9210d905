/*
 * Outgoing COUNTDOWN command identical in shape to CountDownResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class CountDownRequest : CountDownResponse
    {
        public CountDownRequest()
        {
        }
    }
}
