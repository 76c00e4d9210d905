/*
 * Organization profile fields on top of BaseDataWithId; OrganizationWithRoleGroup adds role and
 * group lists and is the element type of UserSessions.organization_list.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class Organization : BaseDataWithId
    {
        public string address { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string domain { get; set; }
        public string email { get; set; }
        public string logo { get; set; }
        public string logo_small { get; set; }
        public string mobile { get; set; }
        public string name { get; set; }
        public string qq { get; set; }
        public bool status { get; set; }
        public string telephone { get; set; }
        public string website { get; set; }
        public string wechat { get; set; }
    }

    /// <summary>
    /// Used where an organization arrives together with its roles and groups; both lists stay null
    /// unless supplied.
    /// </summary>
    public class OrganizationWithRoleGroup : Organization
    {
        public List<Role> role_list { get; set; }
        public List<Group> group_list { get; set; }
    }
}
