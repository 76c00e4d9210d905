using System.Runtime.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 老师端参与到房间的学员ID
    /// </summary>
    [DataContract]
    public class InitResponse
    {
        /// <summary>
        /// 房间ID
        /// </summary>
        [DataMember]
        public string RoomId { get; set; }

        [DataMember]
        public string PlayId { get; set; }

        /// <summary>
        /// 老师和学生用户ID
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// 发送回执给老师的，带用户名，如果是对学生播放器发消息回调响应，则带学生用户名。学生和老师播放器置空。
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// 举手状态1：下手，2：举手
        /// </summary>
        [DataMember]
        public int IsHandUp { get; set; }

        /// <summary>
        /// 1：pc，2：ios，3：android，用于部分信令下发端的设备判断
        /// </summary>
        [DataMember]
        public int PlayerDevice { get; set; }

        /// <summary>
        /// 是否显示轨道 true：显示轨道，false：不显示轨道
        /// </summary>
        [DataMember]
        public int IsVisible { get; set; }
    }
}
