/*
 * Data shapes exchanged with the web API. They cover MQTT broker connection details, temporary
 * object-storage credentials, and client software details. They also include request/response
 * pairs for saving a file resource and for linking a resource to a lesson. Each response type
 * inherits its request type, so a reply carries every field that was sent plus the id the server
 * assigned.
 */
using System.Xml.Serialization;

namespace WebApiServer.Model
{
    public class MQTTInfo
    {
        public string instanceId { get; set; }
        public string protocol { get; set; }
        public string host { get; set; }
        public string port { get; set; }
        public string clientId { get; set; }
        public string token { get; set; }
        public string accessKey { get; set; }
        public string action { get; set; }
        public string topic { get; set; }
    }

    /// <summary>
    /// Temporary storage credentials returned by the server: a key pair, an STS token, endpoints, a
    /// bucket and a path prefix for uploads.
    /// </summary>
    public class OSSAccess
    {
        public long resourceId { get; set; }
        public string accessKeyId { get; set; }
        public string accessKeySecret { get; set; }
        public string stsToken { get; set; }
        public string endpoint { get; set; }
        public string accelerateEndpoint { get; set; }
        public string bucket { get; set; }
        public string domainName { get; set; }
        public string prefix { get; set; }
        public string aclType { get; set; }
    }

    public class SaveFileResourceRequest
    {
        public int attribute { get; set; }
        public string resourceDescription { get; set; }
        public string resourceFileName { get; set; }
        public string resourceName { get; set; }
        public string resourcePath { get; set; }
        public string resourceType { get; set; }
    }

    /// <summary>
    /// Because it inherits SaveFileResourceRequest, the reply echoes the saved resource's fields
    /// and adds its id.
    /// </summary>
    public class SaveFileResourceResponse : SaveFileResourceRequest
    {
        public long id { get; set; }
    }

    public class SaveLessonResourceRequest
    {
        public long fileResourceId { get; set; }
        public string lessonId { get; set; }
        public int type { get; set; }
    }

    /// <summary>
    /// Adds the link's own id, an ordering number and the resource's descriptive fields to the
    /// three fields of the link request.
    /// </summary>
    public class SaveLessonResourceResponse : SaveLessonResourceRequest
    {
        public long id { get; set; }
        public string resourceDescription { get; set; }
        public string resourceFileName { get; set; }
        public string resourceName { get; set; }
        public string resourcePath { get; set; }
        public string resourceType { get; set; }
        public int orderNum { get; set; }
        public int fromCourseware { get; set; }
    }

    /// <summary>
    /// Posted by NetworkServer.LoginInfo after the client starts or logs in; extra is a free-form
    /// string.
    /// </summary>
    public class SoftwareInformationRequest
    {
        public string area { get; set; }
        public string client { get; set; }
        public string clientVersion { get; set; }
        public string device { get; set; }
        public string name { get; set; }
        public string nickName { get; set; }
        public long organizationId { get; set; }
        public long userId { get; set; }
        public string extra { get; set; }
    }
}
