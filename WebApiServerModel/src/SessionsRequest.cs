/*
 * Login request body; SessionsRequestWithInstitutionId adds an institution id.
 */
namespace WebApiServer.Model
{
    public class SessionsRequest
    {
        public string account { get; set; }
        public string captcha { get; set; }
        public string organization_code { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Defaults to a fixed product id, so a caller that never sets it still sends one.
        /// </summary>
        public long product_id { get; set; } = 1278500879817490433L;
    }

    public class SessionsRequestWithInstitutionId : SessionsRequest
    {
        public long institution_id { get; set; }
    }
}
