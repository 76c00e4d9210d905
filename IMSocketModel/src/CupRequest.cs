/*
 * Outgoing CUP command with the same serialized fields as CupResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class CupRequest : CupResponse
    {
        public CupRequest()
        {
        }
    }
}
