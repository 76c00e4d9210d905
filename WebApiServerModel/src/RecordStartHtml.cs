/*
 * Record adding the HTML URL and scormPaperId of the started content.
 */
namespace WebApiServer.Model
{
    public class RecordStartHtml : Record
    {
        public string htmlUrl { get; set; }
        public string scormPaperId { get; set; }
    }
}
