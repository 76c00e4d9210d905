/*
 * Checked entry within a user's work, with content, rank and comma-separated image URLs.
 */
namespace WebApiServer.Model
{
    public class UserCheck:LearnBaseData
    {
        /// <summary>
        /// Splits imageUrls on commas without trimming: "a.png,b.png" gives two entries, while null
        /// or empty gives null.
        /// </summary>
        public string[] Images
        {
            get
            {
                if (string.IsNullOrEmpty(imageUrls)) return null;
                return imageUrls.Split(',');
            }
        }

        public string content { get; set; }
        public string imageUrls { get; set; }
        public long questionId { get; set; }
        public int rank { get; set; }
        public long userWorkId { get; set; }
    }
}
