/*
 * Request body holding the single new nickname string to apply.
 */
namespace WebApiServer.Model
{
    public class ChangeNickNameRequest
    {
        public string nickname { get; set; }
    }
}
