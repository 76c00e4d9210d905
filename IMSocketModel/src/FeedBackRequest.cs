/*
 * Outgoing FEEDBACK command with the same serialized fields as FeedBackResponse.
 */
using System.Runtime.Serialization;

namespace IMSocket.Model
{
    /// <summary>
    /// 信令反馈 
    /// </summary>
    [DataContract]
    public class FeedBackRequest : FeedBackResponse
    {
        public FeedBackRequest()
        {
        }
    }
}
