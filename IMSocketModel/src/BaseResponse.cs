/*
 * Envelope for incoming signalling text: BaseResponse reads only code and event, and
 * ResponseWithData<T> reads the same text again with a typed data field chosen by event name.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class BaseResponse
    {
        /// <summary>
        /// code 等于200才处理
        /// </summary>
        [DataMember(Name="code")]
        public int Code { get; set; }

        /// <summary>
        /// 事件类型
        /// </summary>
        [DataMember(Name = "event")]
        public string Event { get; set; }
    }

    /// <summary>
    /// The data member keeps its property name, so the incoming JSON key must be lowercase data.
    /// </summary>
    [DataContract]
    public class ResponseWithData<T>:BaseResponse
    {
        /// <summary>
        /// 事件数据
        /// </summary>
        [DataMember]
        public T data { get; set; }
    }
}
