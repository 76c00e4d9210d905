/*
 * Request body for sending user feedback text with client and device details and an images string.
 */
namespace WebApiServer.Model
{
    public class FeedbackRequest
    {
        public string area { get; set; }
        public string client { get; set; }
        public string clientVersion { get; set; }
        public string content { get; set; }
        public string device { get; set; }
        public string images { get; set; }
    }
}
