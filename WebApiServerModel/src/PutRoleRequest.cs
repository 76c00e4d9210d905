/*
 * Request assigning a role to a user in an organization, all ids given as strings.
 */
namespace WebApiServer.Model
{
    public class PutRoleRequest
    {
        public string user_id { get; set; }
        public string organization_id { get; set; }
        public string role_id { get; set; }
    }
}
