/*
 * Record carrying an integer cup count for the user.
 */
namespace WebApiServer.Model
{
    public class RecordCup : Record
    {
        public int cupCount { get; set; }
    }
}
