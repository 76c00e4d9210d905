/*
 * Data contracts read only the type field, or the type and cid fields, from incoming whiteboard
 * JSON. IsRequired is false, so missing fields keep their defaults.
 */
using System.Runtime.Serialization;
using VellaLix.Utils.Common;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class CommandTypeMetaData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
    }

    [DataContract]
    public class NotifyRecvedCommandMetaData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        [DataMember(IsRequired = false)]
        public string cid { get; set; }
    }
}
