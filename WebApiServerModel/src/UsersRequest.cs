/*
 * User request body with account, password, role ids, organization and region;
 * UsersRequestWithInstitutionId adds an institution id.
 */
using System.Collections.Generic;

namespace WebApiServer.Model
{
    public class UsersRequest
    {
        public string account { get; set; }
        public string password { get; set; }
        public IEnumerable<long> role_id_list { get; set; }
        public long organization_id { get; set; }
        public long region_id { get; set; }
    }

    public class UsersRequestWithInstitutionId : UsersRequest
    {
        public long institution_id { get; set; }
    }
}
