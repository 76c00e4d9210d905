/*
 * Recorded lesson video with URL, cover, file name and format. The numeric media fields are
 * nullable, so a missing duration, size, frame rate or dimension stays null instead of reading as
 * 0.
 */
namespace WebApiServer.Model
{
    public class Video : BaseData
    {
        public string id { get; set; }
        public string bitrate { get; set; }
        public string cover_path { get; set; }
        public string definition { get; set; }
        public int? duration { get; set; }
        public string file_name { get; set; }
        public string format { get; set; }
        public int? fps { get; set; }
        public int? height { get; set; }
        public long? lesson_id { get; set; }
        public long? size { get; set; }
        public string video_url { get; set; }
        public int? width { get; set; }
    }
}
