/*
 * HTML push payload with a start/stop code and a key; IsBegin is an unserialized boolean view of
 * the code.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace IMSocket.Model
{
    [DataContract]
    public class HtmlResponse : Base
    {
        /// <summary>
        /// 10001推送html和生成图片，10002停止推送html
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        /// <summary>
        /// 信令还会传htmlkey值，接收端需要判断该值，要与播放地址的htmlkey值匹配
        /// </summary>
        [DataMember]
        public string key { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsBegin
        {
            get
            {
                // Only 10001 reads as started, so an unset 0 reads as stopped; setting false
                // writes 10002.
                return 10001 == this.instruct;
            }
            set
            {
                this.instruct = value ? 10001 : 10002;
            }
        }
    }
}
