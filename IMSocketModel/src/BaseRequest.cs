/*
 * Base carries the room id that ReceiveData compares with InitParam.roomid to filter events;
 * BaseWithPlayerId adds the player id for per-player messages.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class Base
    {
        /// <summary>
        /// 房间号
        /// </summary>
        [DataMember]
        public string roomid { get; set; }
    }

    [DataContract]
    public class BaseWithPlayerId : Base
    {
        /// <summary>
        /// 学生ID ，老师和主推流端播放器为-1
        /// 截图则为推流端播放器id
        /// </summary>
        [DataMember]
        public string playerid { get; set; }
    }
}
