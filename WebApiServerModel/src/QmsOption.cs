/*
 * Extends TmsOption with group name, image URL, scormOptionId, sort order, user count and a title.
 */
namespace WebApiServer.Model
{
    public class QmsOption : TmsOption
    {
        public string groupName { get; set; }
        public string imageUrl { get; set; }
        public string scormOptionId { get; set; }
        public int sort { get; set; }
        public int userCount { get; set; }
        public string Title { get; set; }
    }
}
