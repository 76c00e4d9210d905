/*
 * Network helpers: a HEAD probe that chooses between two video URLs, and a WebClient extension
 * that posts an object as JSON and parses the JSON reply.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace CommonUtility
{
    public static class WebClientUtility
    {
        /// <summary>
        /// One client for the whole process, reused by every probe.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>Returns requestUrl when it answers with success, else hlsUrl.</summary>
        public static async Task<string> IsWebVideoExisted(string hlsUrl, string requestUrl)
        {
            try
            {
                // The probe goes to the rebased address, but the caller gets back the unrebased
                // requestUrl.
                using (var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, ServerSetting.Rebase(requestUrl))))
                {
                    return response.IsSuccessStatusCode ? requestUrl : hlsUrl;
                }
            }
            catch
            {
                // Timeouts, DNS failures and any other exception all fall back to hlsUrl.
                return hlsUrl;
            }
        }

#pragma warning disable SYSLIB0014
        public static T PostJson<T>(this WebClient web, string url, object data)
        {
            // The encoding and content type stay set on the passed client for its later calls.
            web.Encoding = System.Text.Encoding.UTF8;
            web.Headers[HttpRequestHeader.ContentType] = "application/json";
            return JsonConvert.DeserializeObject<T>(web.UploadString(url, "POST", JsonConvert.SerializeObject(data)));
        }
#pragma warning restore SYSLIB0014
    }
}
