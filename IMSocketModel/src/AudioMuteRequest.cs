/*
 * Outgoing MUTE command with exactly the serialized fields of AudioMuteResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class AudioMuteRequest : AudioMuteResponse
    {
        public AudioMuteRequest()
        {
        }
    }
}
