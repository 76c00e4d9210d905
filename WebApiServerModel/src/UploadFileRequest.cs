/*
 * Request type with no members; it carries no data of its own.
 */
namespace WebApiServer.Model
{
    public class UploadFileRequest
    {
    }
}
