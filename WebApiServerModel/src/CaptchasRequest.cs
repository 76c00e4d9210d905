/*
 * Request body with language, a boolean type flag, a value string and an organization.
 */
namespace WebApiServer.Model
{
    public class CaptchasRequest
    {
        public string language { get; set; }
        public bool type { get; set; }
        public string value { get; set; }
        public string organization { get; set; }
    }
}
