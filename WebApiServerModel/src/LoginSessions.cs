/*
 * Login result extending SessionsBase with a call number, an organization and the user's group and
 * role lists.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class LoginSessions : SessionsBase
    {
        public string call_num { get; set; }
        public Organization organization { get; set; }
        public List<Group> group_list { get; set; }
        public List<Role> role_list { get; set; }
    }
}
