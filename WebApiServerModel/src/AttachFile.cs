/*
 * Describes a file attached to a question. Setting path works out the file category from the
 * extension. It also sets a Sort rank that orders images first, then audio, video and all other
 * files.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace WebApiServer.Model
{
    public class AttachFile : LearnBaseData
    {
        private string _path;
        private string _type;
        public string name { get; set; }              // 附件名称
        public string path                          // 附件地址.
        {
            get => _path;
            set
            {
                _path = value;
                // A null or empty path changes only _path and leaves the earlier type and Sort as
                // they were. The extension is lower-cased before the lookup, so "photo.JPG" is
                // looked up as ".jpg".
                if (!string.IsNullOrEmpty(value))
                {
                    _type = CommonUtility.Const.FileTypeFromExtension(Path.GetExtension(value).ToLower());
                    // This reads type, which returns the _type just assigned. For example, a
                    // category of "audio" gives Sort 2, and any other category, including null,
                    // gives 4.
                    if ("img".Equals(type))
                    {
                        Sort = 1;
                    }
                    else if ("audio".Equals(type))
                    {
                        Sort = 2;
                    }
                    else if ("video".Equals(type))
                    {
                        Sort = 3;
                    }
                    else
                    {
                        Sort = 4;
                    }
                }
            }
        }
        public string description { get; set; }   // 其他信息
        public long questionId { get; set; }    // 题目编号.
        //(img-必填/audio-非必填/video-任意一题必填二选一/file-任意一题必填二选一)
        public string type                          //附件类型
        {
            get => _type;
            // Assigned values are discarded, so type can change only through path.
            set
            {
            }
        }

        
        /// <summary>
        /// XmlSerializer neither writes nor reads Sort; it is recomputed whenever path is set.
        /// </summary>
        [XmlIgnore]
        public int Sort { get; private set; }
    }
}
