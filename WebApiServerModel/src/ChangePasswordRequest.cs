/*
 * Request body pairing the current password with its replacement.
 */
namespace WebApiServer.Model
{
    public class ChangePasswordRequest
    {
        public string old_password { get; set; }
        public string new_password { get; set; }
    }
}
