/*
 * Visibility message for one player; the request reuses the response's fields, and IsVisible maps
 * instruct codes to a bool.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class VisibleRequest : VisibleResponse
    {

    }

    [DataContract]
    public class VisibleResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 1关，2开
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsVisible
        {
            // Only 10002 counts as visible; any other value, such as 0, reads as hidden.
            get { return 10002 == instruct; }
            set { instruct = value ? 10002 : 10001; }
        }
    }
}
