/*
 * Preview assignment for a lesson and its list of preview items. Start and end times are converted
 * to local time as they are assigned, null staying null. PreviewedAll summarises the items'
 * previewed flags, and each PreviewResource recomputes its Extension whenever its path is set, so
 * a later direct Extension assignment can disagree with the path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WebApiServer.Model
{
    public class PreviewResources
    {
        public long coursewareId { get; set; }
        public long coursewareResourceId { get; set; }
        private DateTime? end_time;
        /// <summary>
        /// ToLocalTime shifts UTC or Unspecified values into the local zone; values already marked
        /// Local are unchanged.
        /// </summary>
        public DateTime? endTime
        {
            get => end_time;
            set
            {
                if (value == null)
                    end_time = null;
                else
                    end_time = value.Value.ToLocalTime();
            }
        }
        public int expired { get; set; }
        public long lessonId { get; set; }
        public string lessonName { get; set; }
        public long lessonResourceId { get; set; }
        public int previewed { get; set; }
        private DateTime? start_time;
        public DateTime? startTime
        {
            get => start_time;
            set
            {
                if (value == null)
                    start_time = null;
                else
                    start_time = value.Value.ToLocalTime();
            }
        }
        public List<PreviewResource> previewList { get; set; }

        /// <summary>
        /// True when the list is null or empty, or no item has previewed equal to 0; any non-zero
        /// flag counts, so items flagged 0 and 1 give false.
        /// </summary>
        public bool PreviewedAll
        {
            get
            {
                if (previewList != null)
                {
                    return !previewList.Exists(p => p.previewed == 0);
                }
                return true;
            }
        }
    }

    public class PreviewResource
    {
        public long lessonResourceId { get; set; }
        public long fileResourceId { get; set; }
        public long coursewareResourceId { get; set; }
        public string resourceDescription { get; set; }
        public string resourceFileName { get; set; }
        public string resourceName { get; set; }
        private string resource_path;
        public string resourcePath
        {
            get { return resource_path; }
            set
            {
                resource_path = value;
                if (string.IsNullOrEmpty(value))
                {
                    Extension = string.Empty;
                    return;
                }
                // Path.GetExtension keeps the dot, so "docs/Intro.PDF" passes ".pdf"; a path
                // without an extension passes an empty string.
                Extension = CommonUtility.Const.FileTypeFromExtension(Path.GetExtension(value).ToLower());
            }
        }
        public int previewed { get; set; }
        public long lessonId { get; set; }
        public string Extension { get; set; }
    }
}
