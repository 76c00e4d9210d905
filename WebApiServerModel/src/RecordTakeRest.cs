/*
 * Record adding an integer restDuration for a rest break.
 */
namespace WebApiServer.Model
{
    public class RecordTakeRest : Record
    {
        public int restDuration { get; set; }
    }
}
