/*
 * Presence response in which PresenceInfoList pairs each member id with a state string; the list
 * itself is null until assigned.
 */
using System.Collections.Generic;

namespace VellaLix.Service.RestAPI.Contact
{
    /// <summary>
    /// 企业通讯录成员在线状态
    /// </summary>
    public class ContactOnlineResponse
    {
        public List<ContactOnlineDevice> PresenceInfoList { get; set; }
    }

    public class ContactOnlineDevice
    {
        public string id { get; set; }
        public string state { get; set; }
    }
}
