/*
 * Mute-state message for one player; the request reuses the response's fields unchanged by
 * inheriting from it.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class SetAudioMuteRequest : SetAudioMuteResponse
    {

    }

    [DataContract]
    public class SetAudioMuteResponse : BaseWithPlayerId
    {
        /// <summary>
        ///麦克风状态，0开启，1关闭
        /// </summary>
        [DataMember]
        public bool ismute { get; set; }
    }
}
