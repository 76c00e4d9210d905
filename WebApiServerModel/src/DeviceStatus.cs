/*
 * Pairs a device with its display name and numeric mute status.
 */
namespace WebApiServer.Model
{
    public class DeviceStatus
    {
        public string name { get; set; }
        public int mute_status { get; set; }
        public Device device { get; set; }
    }
}
