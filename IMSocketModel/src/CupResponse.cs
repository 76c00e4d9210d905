/*
 * Trophy count payload for the CUP event, addressed by room and player, with an optional user
 * name.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class CupResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 如果是对学生播放器发给回调响应，带上实际用户名。学生和老师播放器置空。
        /// </summary>
        [DataMember]
        public string username { get; set; }

        /// <summary>
        /// 正确奖杯数量
        /// </summary>
        [DataMember]
        public int count { get; set; }
    }
}
