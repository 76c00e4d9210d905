/*
 * Control state of a meeting room: its number and name, a numeric mode, the main image device and
 * each device's status.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class ConferenceControlStatus
    {
        public string meeting_room_number { get; set; }
        public string meeting_name { get; set; }
        public int mode { get; set; }
        public Device main_image { get; set; }
        public List<DeviceStatus> device_status_list { get; set; }
    }
}
