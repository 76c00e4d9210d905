/*
 * User profile adding a region and the organizations with their roles and groups.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class UserSessions : SessionsBase
    {
        public Region region { get; set; }
        public List<OrganizationWithRoleGroup> organization_list { get; set; }
    }
}
