/*
 * Stage up/down payload whose instruct code is serialized, with IsOnStage as an unserialized
 * boolean view of it.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 上下台信令
    /// </summary>
    [DataContract]
    public class PlatFormResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 10001上台,10002下台
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsOnStage
        {
            get
            {
                // Only 10001 means on stage; an unset 0 reads as off, and setting false writes
                // 10002.
                return instruct == 10001;
            }
            set
            {
                instruct = value ? 10001 : 10002;
            }
        }
    }
}
