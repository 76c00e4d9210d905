/*
 * Audio source switch payload whose instruct code is serialized, while IsMute is a boolean view of
 * that code that is never serialized.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class AudioMuteResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 10001、切换为老师音频，10002、切换为课件音频
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        /// <summary>
        /// 是否切换为老师音频
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsMute
        {
            get
            {
                // Any code other than 10001 reads as false, including 0 from an unset value.
                return this.instruct == 10001;
            }
            set
            {
                this.instruct = value ? 10001 : 10002;
            }
        }
    }
}
