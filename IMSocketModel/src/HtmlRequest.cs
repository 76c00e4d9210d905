/*
 * Outgoing HTML command with the same serialized fields as HtmlResponse.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class HtmlRequest : HtmlResponse
    {
        public HtmlRequest()
        {
        }
    }
}
