/*
 * Extends QuestionBase with the full question record: attachments and media URLs, category, level
 * and scoring fields, creator details, its options as QmsOption items, and per-group statistics.
 * createTime is the only member with logic: every non-null value is converted to local time when
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class QmsQuestion : QuestionBase
    {
        public string answerUploadTypes { get; set; }
        public string attachFileName { get; set; }
        public string attachFileUrl { get; set; }
        public string audioUrl { get; set; }
        public long categoryId { get; set; }
        public bool collectStatus { get; set; }
        public int commonFlag { get; set; }
        private DateTime? create_time;

        /// <summary>
        /// The setter applies DateTime.ToLocalTime, so a value received as 02:00 UTC reads back as
        /// 10:00 on a machine at UTC+8; reassigning a Local value leaves it unchanged.
        /// </summary>
        public DateTime? createTime
        {
            get => create_time;

            set
            {
                if (value == null)
                    create_time = null;
                else
                    create_time = value.Value.ToLocalTime();
            }
        }
        public long createUserId { get; set; }
        public string createUserName { get; set; }
        public string descImageUrl { get; set; }
        public string imageUrls { get; set; }
        public int level { get; set; }
        public long levelId { get; set; }
        public int nestedStatus { get; set; }
        public long number { get; set; }
        public List<QmsOption> optionList { get; set; }
        public int score { get; set; }
        public string scormQuestionId { get; set; }
        public int sort { get; set; }
        public int statStatus { get; set; }
        public string tag { get; set; }
        public string videoUrl { get; set; }
        public int deleted { get; set; }
        public long enterpriseId { get; set; }
        public List<GroupQuestionStatItem> groupQuestionStatItemList { get; set; }
        public List<AttachFile> attachFileList { get; set; }
    }
}
