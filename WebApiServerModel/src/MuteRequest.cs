/*
 * Request naming a target by string id with an integer mute type.
 */
namespace WebApiServer.Model
{
    public class MuteRequest
    {
        public string id { get; set; }
        public int type { get; set; }
    }
}
