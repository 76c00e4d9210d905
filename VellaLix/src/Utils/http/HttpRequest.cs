/*
 * Models one REST call and its reply. HttpRequest carries the URI, the method, a header dictionary
 * and the body as bytes, and each subclass only fixes the method. The static fields hold the
 * client id, secret, token and server signature info for every request in the process.
 * SignatureUtilsV2 looks up the signature headers in Headers by the constants below.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VellaLix.Module.RestAPI;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// 一次REST请求: 地址、方法、头、正文; 由 HttpConnector 签名并发送
    /// </summary>
    public class HttpRequest : Request
    {
        public const string HEADER_AUTHORIZATION = "Authorization";
        public const string HEADER_CONTENT_TYPE = "Content-Type";
        public const string HEADER_CLIENTID = "X-Client-Id";
        public const string HEADER_CLIENTTYPE = "X-Client-Type";
        public const string HEADER_SIGNATURE_VERSION = "X-Signature-Version";
        public const string HEADER_NONCE = "X-Nonce";
        public const string HEADER_TIMESTAMP = "X-Timestamp";
        public const string HEADER_SIGNTYPE = "X-Sign-Type";
        public const string HEADER_SIGN = "X-Sign";
        public const string CONTENT_TYPE_JSON = "application/json;charset=UTF-8";
        public const string METHOD_PUT = "PUT";

        public static string ClientID;
        public static string ClientSecret;
        public static Token TOKEN;
        public static ServerSignatureInfo ServerSignatureInfo;

        public Uri Uri { get; private set; }
        public string Method { get; set; }
        /// <summary>
        /// Uses the default case-sensitive comparer, so signature headers must be added with the
        /// exact casing of the constants to be found.
        /// </summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public byte[] Data { get; private set; }
        public bool Bypassproxy { get; set; }
        public object RespCallbackData { get; set; }

        /// <summary>
        /// Protected, so requests are created through the method-specific subclasses.
        /// </summary>
        protected HttpRequest(Uri uri, string method)
        {
            Uri = uri;
            Method = method;
        }

        public void setData(string data)
        {
            // A string is stored as UTF-8 bytes, and null clears the body.
            Data = data == null ? null : Encoding.UTF8.GetBytes(data);
        }

        public void setData(byte[] data)
        {
            Data = data;
        }

        public byte[] getData()
        {
            return Data;
        }

        public bool hasData()
        {
            // A null body and a zero-length body both count as no data.
            return Data != null && Data.Length > 0;
        }
    }

    public class HttpGet : HttpRequest
    {
        public HttpGet(Uri uri) : base(uri, "GET") { }
    }

    public class HttpPost : HttpRequest
    {
        public HttpPost(Uri uri) : base(uri, "POST") { }
    }

    public class HttpPut : HttpRequest
    {
        public HttpPut(Uri uri) : base(uri, METHOD_PUT) { }
    }

    public class HttpDelete : HttpRequest
    {
        public HttpDelete(Uri uri) : base(uri, "DELETE") { }
    }

    public class HttpResponse
    {
        public int Code;
        public byte[] Data;
        public object RespCallbackData;
        public Dictionary<string, string> headers = new Dictionary<string, string>();

        public bool hasData()
        {
            return Data != null && Data.Length > 0;
        }
    }

    public enum CallInfoType
    {
        NORMAL,
        INCOMING,
        PAIRQUERY,
        ANONYMOUS
    }
}
