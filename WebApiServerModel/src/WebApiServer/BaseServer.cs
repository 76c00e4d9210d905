/*
 * Sends JSON requests to a web API with HttpWebRequest. The protected helpers fix the HTTP verb
 * and base address, and all of them go through Send. Send appends escaped query parameters,
 * resolves the path against the base, writes a JSON body for non-GET calls and deserializes the
 * JSON reply into T. The cookie store is static, so every instance shares the same cookies.
 */
using CommonUtility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace WebApiServer
{
    /// <summary>
    /// JSON over HTTP against a base address (passed through ServerSetting.Rebase).
    /// An HTTP error status throws a WebException whose Response is the HttpWebResponse.
    /// </summary>
#pragma warning disable SYSLIB0014
    public class BaseServer
    {
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly CookieContainer Cookies = new CookieContainer();
        private readonly string baseAddress;

        public BaseServer(string baseAddress)
        {
            this.baseAddress = baseAddress;
        }

        /// <summary>
        /// Rebased on every read, so a change to the server setting applies to later requests.
        /// </summary>
        public string BaseAddress => ServerSetting.Rebase(baseAddress);

        protected Task<T> GetJson<T>(string url, Dictionary<string, string> parameters = null) => Send<T>("GET", BaseAddress, url, null, parameters);

        protected Task<T> GetJson<T>(string url, string baseAddress, Dictionary<string, string> parameters) => Send<T>("GET", ServerSetting.Rebase(baseAddress), url, null, parameters);

        protected Task<T> PostJson<T>(string url, object body = null, Dictionary<string, string> parameters = null) => Send<T>("POST", BaseAddress, url, body, parameters);

        protected Task<T> PutJson<T>(string url, object body = null) => Send<T>("PUT", BaseAddress, url, body, null);

        protected Task<T> DeleteJson<T>(string url, object body) => Send<T>("DELETE", BaseAddress, url, body, null);

        private static async Task<T> Send<T>(string method, string baseAddress, string url, object body, Dictionary<string, string> parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                // Parameters are joined with & after any existing query: list?a=1 plus b = "x y"
                // gives list?a=1&b=x%20y. A null value is sent as empty.
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            var request = WebRequest.CreateHttp(new Uri(new Uri(baseAddress), url));
            request.Method = method;
            request.Accept = "application/json";
            request.CookieContainer = Cookies;
            if (method != "GET")
            {
                // A non-GET call with no body still declares a Content-Length of 0 and opens no
                // request stream.
                var data = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                request.ContentType = "application/json;charset=UTF-8";
                request.ContentLength = data.Length;
                if (data.Length > 0)
                {
                    using (var stream = await request.GetRequestStreamAsync())
                    {
                        await stream.WriteAsync(data, 0, data.Length);
                    }
                }
            }
            using (var response = await request.GetResponseAsync())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }
    }
#pragma warning restore SYSLIB0014
}
