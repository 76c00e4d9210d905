/*
 * Hand-raise payload for HANDUP; instruct stays a raw code with no boolean view.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class HandUpResponse : BaseWithPlayerId
    {
        /// <summary>
        /// 10001：学生举手，10002：课堂学生全部下手
        /// </summary>
        [DataMember]
        public int instruct { get; set; }
    }
}
