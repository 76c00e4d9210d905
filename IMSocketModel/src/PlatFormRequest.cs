/*
 * Outgoing PLATFORM command; ReceiveData also parses incoming PLATFORM data into this type.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 上下台信令
    /// </summary>
    [DataContract]
    public class PlatFormRequest : PlatFormResponse
    {
        public PlatFormRequest()
        {
        }
    }
}
