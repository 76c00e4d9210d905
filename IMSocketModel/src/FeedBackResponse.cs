using System.Runtime.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 信令反馈 
    /// </summary>
    [DataContract]
    public class FeedBackResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 1：'表示没听懂', 2：'表示提高音量', 以此类推，多一个状态，xy的值就增加1。
        /// </summary>
        [DataMember]
        public int feedbacktype { get; set; }
    }
}
