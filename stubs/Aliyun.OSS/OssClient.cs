// Stands in for the Aliyun OSS SDK (Aliyun.OSS), which is not served here: only the members AliOSSServer calls.
// Objects are stored and fetched over plain HTTP as PUT/GET/HEAD <endpoint>/<bucket>/<key>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace Aliyun.OSS
{
    public class ObjectMetadata
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public string ContentMd5 { get; set; }

        public void AddHeader(string key, string value) => Headers[key] = value;
    }

    public class OssObject
    {
        public Stream Content { get; set; }
    }

    public class OssClient
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string endpoint;
        private readonly string securityToken;

        /// <summary>
        /// The access key id and secret are ignored and requests go unsigned, whereas the real SDK
        /// signs each request with them.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = (endpoint.Contains("://") ? endpoint : "http://" + endpoint).TrimEnd('/');
            this.securityToken = securityToken;
        }

        private HttpResponseMessage Send(HttpMethod method, string bucket, string key, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, $"{endpoint}/{bucket}/{key}") { Content = content };
            if (!string.IsNullOrEmpty(securityToken)) request.Headers.TryAddWithoutValidation("x-oss-security-token", securityToken);
            var response = client.Send(request);
            // A failing status throws HttpRequestException here, while the real SDK throws its own
            // OssException.
            response.EnsureSuccessStatusCode();
            return response;
        }

        public void PutObject(string bucketName, string key, string fileToUpload, ObjectMetadata metadata)
        {
            var content = new ByteArrayContent(File.ReadAllBytes(fileToUpload));
            foreach (var header in metadata.Headers) content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            Send(HttpMethod.Put, bucketName, key, content).Dispose();
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            using (var response = Send(HttpMethod.Head, bucketName, key))
            {
                var md5 = response.Content.Headers.ContentMD5;
                return new ObjectMetadata { ContentMd5 = md5 == null ? null : Convert.ToBase64String(md5) };
            }
        }

        public OssObject GetObject(string bucketName, string key)
        {
            var content = new MemoryStream();
            using (var response = Send(HttpMethod.Get, bucketName, key))
            {
                response.Content.ReadAsStream().CopyTo(content);
            }
            content.Position = 0;
            return new OssObject { Content = content };
        }
    }
}
