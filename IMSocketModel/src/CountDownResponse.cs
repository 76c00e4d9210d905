/*
 * Countdown payload with a start/stop code and a number of seconds; IsBegin maps the code to a
 * boolean and is left out of serialization.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class CountDownResponse : Base
    {
        /// <summary>
        /// 10001为开始倒计时,10002为停止倒计时
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        /// <summary>
        /// 倒计时秒数
        /// </summary>
        [DataMember]
        public int time { get; set; }

        /// <summary>
        /// 倒计时是否开始
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsBegin
        {
            get
            {
                // Only 10001 reads as started; every other code, including an unset 0, reads as
                // stopped, and setting false writes 10002.
                return (10001 == this.instruct);
            }
            set
            {
                this.instruct = value ? 10001 : 10002;
            }
        }
    }
}
