using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IMSocket.Model
{
    [DataContract]
    public class QuestionResponse : Base
    {
        /// <summary>
        /// 题目编码
        /// </summary>
        [DataMember]
        public string questionid { get; set; }


        /// <summary>
        /// 题目类型，跟题库一致
        /// </summary>
        [DataMember]
        public int answertype { get; set; }

        /// <summary>
        /// 答题状态
        /// </summary>
        [DataMember]
        public int instruct { get; set; }

        /// <summary>
        /// 题目数量
        /// </summary>
        [DataMember]
        public int count { get; set; }

        /// <summary>
        /// 答题时间
        /// </summary>
        [DataMember]
        public int time { get; set; }

        /// <summary>
        /// 课节编码
        /// </summary>
        [DataMember]
        public string lessonid { get; set; }

        /// <summary>
        /// 选项编码
        /// </summary>
        [DataMember]
        public List<string> optionids { get; set; }

        /// <summary>
        /// 正确答案
        /// </summary>
        [DataMember]
        public string correctanswer { get; set; }

        /// <summary>
        /// 答题是否开始
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsBegin
        {
            get { return 10001 == instruct; }
            set { instruct = value ? 10001 : 10002; }
        }
    }
}
