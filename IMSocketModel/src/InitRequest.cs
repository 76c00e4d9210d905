using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class InitRequest : BaseWithPlayerId
    {
        /// <summary>
        /// 老师和学生用户ID
        /// </summary>
        [DataMember]
        public string userid { get; set; }

        /// <summary>
        /// 发送回执给老师的，带用户名，如果是对学生播放器发消息回调响应，则带学生用户名。学生和老师播放器置空。
        /// </summary>
        [DataMember]
        public string username { get; set; }

        /// <summary>
        /// 发送回执给老师的常见值101、主推源播放器，102、老师的截图播放器，103、学生的截图播放器。学生和老师播放器置空。
        /// </summary>
        [DataMember]
        public int usertype { get; set; }


        /// <summary>
        /// 1：pc，2：ios，3：android，4：pad，用于部分信令下发端的设备判断
        /// </summary>
        [DataMember]
        public int playerdevice { get; set; }

        /// <summary>
        /// 对课件的播放状态， 1可见  2不可见
        /// </summary>
        [DataMember]
        public int isvisible { get; set; }
    }
}
