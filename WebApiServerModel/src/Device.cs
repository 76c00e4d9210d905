/*
 * One participant device, identified by numeric id and type code plus participant and external
 * user identifiers.
 */
namespace WebApiServer.Model
{
    public class Device
    {
        public long id { get; set; }
        public int type { get; set; }
        public string participant_id { get; set; }
        public string external_user_id { get; set; }
        public string participant_number { get; set; }
    }
}
