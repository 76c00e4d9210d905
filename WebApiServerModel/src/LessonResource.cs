/*
 * Resource attached to a lesson, combining server file and courseware ids with a local path and a
 * sent flag.
 */
namespace WebApiServer.Model
{
    public class LessonResource
    {
        public int attribute { get; set; }
        public long fileResourceId { get; set; }
        public long id { get; set; }
        public long coursewareId { get; set; }
        public string resourceDescription { get; set; }
        public string resourceFileName { get; set; }
        public string resourceName { get; set; }
        public string resourcePath { get; set; }
        private string resource_type;
        /// <summary>
        /// The setter stores the result of CommonUtility.Const.FileTypeFromExtension, not the
        /// assigned string, so a read returns the converted value; the value is passed as given,
        /// without extracting or lowercasing an extension.
        /// </summary>
        public string resourceType
        {
            get { return resource_type; }
            set { resource_type = CommonUtility.Const.FileTypeFromExtension(value); }
        }
        public string sequenceNumber { get; set; }
        public int type { get; set; }
        public string LocalPath { get; set; }
        public bool IsSended { get; set; }

    }
}
