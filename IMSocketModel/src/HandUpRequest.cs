/*
 * Outgoing HANDUP command identical in shape to HandUpResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class HandUpRequest : HandUpResponse
    {
        public HandUpRequest()
        {
        }
    }
}
