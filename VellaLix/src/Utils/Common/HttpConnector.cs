/*
 * Sends signed HTTP requests, either synchronously on the caller's thread or by handing the work
 * to one of two static Handler instances, thread1 and thread2, with a completion callback. connect
 * is the shared core. It adds a Base64 "sign" query parameter through signUri, and adds client-ID
 * signature headers when HttpRequest.ClientID is set. It then builds an HttpWebRequest with the
 * configured proxy and TLS setting, writes the body, and turns the reply or a protocol error into
 * an HttpResponse. HttpPostData is a separate path that sends a multipart body. The proxy fields,
 * the copy buffer and the ServicePointManager settings are process-wide state shared by every
 * call.
 */
using log4net;
using VellaLix.Utils.http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace VellaLix.Utils.Common
{
    public class HttpConnector
    {
        /// <summary>
        /// Caps how many leading bytes of the multipart body HttpPostData passes to the signer;
        /// RestStringSign.sign applies its own 100-byte cap as well.
        /// </summary>
        private const int SIGN_DATA_MAX_LEN = 100;

        /// <summary>
        /// A null host is stored as empty, which createWebRequest treats as no proxy. For example,
        /// SetProxy("h", 8080) enables the proxy, while SetProxy(null, 8080) or SetProxy("h", -1)
        /// leaves requests direct.
        /// </summary>
        public static void SetProxy(string host, int port)
        {
            if (host == null)
                host = string.Empty;

            mProxyHost = host;
            mProxyPort = port;
        }

        /// <summary>
        /// Stops both Handler instances. They are static and never recreated, so later post and
        /// send calls reach the same stopped instances.
        /// </summary>
        public static void shutdown()
        {
            thread1.shutdown();
            thread2.shutdown();
        }

        /// <summary>
        /// Adds this delegate to the global validation callback with +=, so calling the method
        /// twice registers it twice. Once it is registered, the callback is no longer null, so
        /// Util.SetCertificatePolicy skips its own registration. Only SslPolicyErrors.None is
        /// accepted. Every other error is logged, with the full chain detail for chain errors, and
        /// then rejected.
        /// </summary>
        public static void initServerAuthCallback()
        {
            ServicePointManager.ServerCertificateValidationCallback +=
                delegate(object sender, X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
            {
                if (error == System.Net.Security.SslPolicyErrors.None)
                {
                    return true;
                }
                if (error != System.Net.Security.SslPolicyErrors.None)
                {
                    if (error == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable ||
                        error == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
                    {
                        log.Error("Fail to auth server,SslPolicyError:" + error);
                    }
                    else if (error == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
                    {
                        log.Error("Fail to auth server,SslPolicyError:" + error);
                        log.Error("ChainElement list:");
                        foreach (X509ChainElement item in chain.ChainElements)
                        {
                            log.Error("Subject:" + item.Certificate.Subject +
                                        ",Issuer" + item.Certificate.Issuer +
                                        ",Start Time:" + item.Certificate.NotBefore.ToString("yyyy-MM-dd HH:mm:ss") +
                                        ",End Time:" + item.Certificate.NotAfter.ToString("yyyy-MM-dd HH:mm:ss") +
                                        ",Thumbprint:" + item.Certificate.Thumbprint);
                        }
                        log.Error("ChainStatus list:");
                        foreach (X509ChainStatus item in chain.ChainStatus)
                        {
                            log.Error("Status:" + item.Status + ",Info:" + item.StatusInformation + ".");
                        }
                    }
                }
                // Every rejected certificate reaches this summary line, whichever branch above
                // logged the details.
                log.Error("Fail to auth server:sender=" + sender + ", cert=" + cert + ", error=" + error);

                return false;
            };
        }

        /// <summary>
        /// thread1 runs postRunAction and postExecute work; thread2 runs the second-thread methods
        /// and postExecuteForContentRecv.
        /// </summary>
        private static Handler thread1 = new Handler("HttpRun0");
        private static Handler thread2 = new Handler("HttpRun1");
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(HttpConnector).Name);
        /// <summary>
        /// A single static copy buffer used by every HttpPostData call to move the body into the
        /// request stream in 1024-byte chunks.
        /// </summary>
        private static byte[] buffer = new byte[1024];
        private static string mProxyHost = string.Empty;
        /// <summary>
        /// -1 means no proxy port is configured; createWebRequest checks this together with an
        /// empty host.
        /// </summary>
        private static int mProxyPort = -1;

        private static bool carrySign = true;

        /// <summary>
        /// Builds a multipart/form-data body in memory, with one part per dictionary entry that
        /// uses the key as both field name and filename. It appends "&amp;sign=" to url, computed
        /// over pathAndQuery, key and the first body bytes, and returns true only for a 2xx status.
        /// timeOut goes to HttpWebRequest.Timeout unchanged, so it is in milliseconds, unlike
        /// connect, which takes seconds. url must already carry a query string, because the
        /// signature is joined with "&amp;".
        /// </summary>
        public static bool HttpPostData(string url, string pathAndQuery, int timeOut, Dictionary<string, MemoryStream> data, string key)
        {
            HttpWebRequest request = null;
            // The boundary comes from the current tick count in hex. The same string must appear
            // in every part separator, in the closing marker and in the Content-Type header set
            // below.
            var boundary = "---------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            byte[] lineFeed = Encoding.ASCII.GetBytes("\r\n");
            byte[] endbytes = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
            using (MemoryStream ms = new MemoryStream())
            {
                foreach (var item in data)
                {
                    ms.Write(boundarybytes, 0, boundarybytes.Length);

                    string header = $"Content-Disposition: form-data; name=\"{item.Key}\"; filename=\"{item.Key}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                    var headerbytes = Encoding.UTF8.GetBytes(header);
                    ms.Write(headerbytes, 0, headerbytes.Length);
                    // MemoryStream.WriteTo copies the stream's whole contents regardless of its
                    // current Position.
                    item.Value.WriteTo(ms);
                    ms.Write(lineFeed, 0, lineFeed.Length);
                }
                ms.Write(endbytes, 0, endbytes.Length);

                // For example, a 40-byte body is signed in full, while a 5000-byte body
                // contributes only its first 100 bytes.
                var signDataLen = Math.Min(ms.Length, SIGN_DATA_MAX_LEN);
                var signData = new byte[signDataLen];
                // Writing left Position at the end, so without this rewind Read would return no
                // bytes to sign.
                ms.Position = 0;
                ms.Read(signData, 0, (int)signDataLen);
                string signedData = generateSign(pathAndQuery, signData, key);
                url += "&sign=" + signedData;

                request = createWebRequest(url, false);
                request.Method = "POST";
                request.Timeout = timeOut;
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // ContentLength must equal the bytes written below; it is the full buffered body
                // length.
                request.ContentLength = ms.Length;

                Stream requestStream = null;
                try
                {
                    requestStream = request.GetRequestStream();
                    // The signing read moved Position to signDataLen, so the stream is rewound
                    // again before the whole body is copied out.
                    ms.Position = 0;
                    int readBytes = 0;
                    while ((readBytes = ms.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, readBytes);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("HttpPostData fail " + ex.Message);
                    // Returns before any response is read; the using block still disposes the
                    // buffered body.
                    return false;
                }
                finally
                {
                    if (requestStream != null)
                    {
                        requestStream.Close();
                    }
                }
            }
            if (request == null)
                return false;
            HttpWebResponse webResponse = null;
            bool result = false;
            try
            {
                webResponse = (HttpWebResponse)request.GetResponse();
                var code = (int)webResponse.StatusCode;
                if (code >= 200 && code < 300)
                {
                    result = true;
                }
            }
            catch (WebException e)
            {
                // A non-2xx status that surfaces as a WebException leaves result false; the error
                // response is kept only so the finally block can close it.
                webResponse = (HttpWebResponse)e.Response;
            }
            finally
            {
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            // Abort releases the request's connection resources whether or not the post succeeded.
            request.Abort();
            return result;
        }

        private static string generateSign(string pathAndQuery, byte[] data, string key)
        {
            byte[] sigData = RestStringSign.sign(pathAndQuery, data, key);
            return Convert.ToBase64String(sigData);
        }

        /// <summary>
        /// Runs an arbitrary action on thread1, the same Handler that postExecute uses.
        /// </summary>
        public static void postRunAction(Action cmd)
        {
            thread1.postAction(cmd);
        }

        /// <summary>
        /// Runs connect on the caller's thread with an empty key, which selects the keyless signer
        /// in signUri. timeout is in seconds. The result can be null when the request fails and the
        /// request has no RespCallbackData.
        /// </summary>
        public static HttpResponse sendExecute(HttpRequest request, int timeout = 3, Action<long> onDataSendLen = null)
        {
            return connect(request, string.Empty, timeout, onDataSendLen, true);
        }

        /// <summary>
        /// The carrySign parameter shadows the static field and is passed straight to connect.
        /// onDone may receive null. Exceptions thrown by onDone are logged and not rethrown.
        /// </summary>
        public static void postExecute(HttpRequest request, Action<HttpResponse> onDone, int timeout = 3, Action<long> onDataSendLen = null, bool carrySign = true)
        {
            thread1.postAction(delegate () {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout, onDataSendLen, carrySign);
                try
                {
                    onDone(resp);
                }
                catch (Exception ex)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// delay is truncated to a whole number when cast to long; for example, 1.9 becomes 1.
        /// carrySign stays at its default of true, and no progress callback is passed.
        /// </summary>
        public static void postExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout, double delay = 0)
        {
            thread2.postActionDelay(delegate ()
            {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout);
                try
                {
                    onDone(resp);
                }
                catch (Exception ex)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + ex.StackTrace);
                }
            }, (long)delay);
        }

        /// <summary>
        /// Same work as postExecuteOnSecondThread without a delay, but handed to thread2 through
        /// sendAction instead of postActionDelay.
        /// </summary>
        public static void sendExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout)
        {
            thread2.sendAction(delegate ()
            {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout);
                try
                {
                    onDone(resp);
                }
                catch (Exception ex)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in sendExecuteOnSecondThread, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in sendExecuteOnSecondThread, exception:" + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// A non-empty key makes signUri use the keyed signer, and the timeout is fixed at 30
        /// seconds. A null response is reported as onException(null). Exceptions from connect or
        /// onDone both go to onException, and any exception thrown by onException itself is only
        /// logged.
        /// </summary>
        public static void postExecuteForContentRecv(HttpRequest request, string key, Action<HttpResponse> onDone, Action<Exception> onException)
        {
            log.Info("HttpConnector, uri:" + LogUtil.Base64Log(request.Uri.ToString()) + ", requestMethod:" + request.Method);

            thread2.postAction(delegate ()
            {
                try
                {
                    HttpResponse resp = connect(request, key, 30);
                    if (resp == null)
                    {
                        onException(null);
                    }
                    else
                    {
                        onDone(resp);
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        onException(e);
                    }
                    catch (Exception e1)
                    {
                        log.Warn("onException exception ", e1);
                    }
                }
            });
        }
        /// <summary>
        /// In a query string, "+" decodes as a space under form encoding, so the literal "phone=+"
        /// is escaped. For example, "phone=+123" becomes "phone=%2B123". Only a plus directly after
        /// "phone=" is changed.
        /// </summary>
        private static string replaceQueryPhoneURLCode(string QueryString)
        {
            return QueryString.Replace("phone=+", "phone=%2B");
        }

        /// <summary>
        /// Performs one blocking request and returns the parsed response. It returns null when
        /// nothing was received, unless request.RespCallbackData is set, in which case a 504
        /// response carrying that data is returned. timeout is in seconds.
        /// </summary>
        protected static HttpResponse connect(HttpRequest request, string key, int timeout, Action<long> onDataSendLen = null, bool carrySign = true)
        {
            HttpResponse httpResp = null;
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            Stream requestStream = null;
            Stream responseStream = null;
            try
            {
                // signUri applies the same "+" escaping to the path before hashing, so the
                // signature covers the form that is actually sent after the replacement below.
                Uri uri = signUri(request.Uri, request.Data, key, carrySign);
                log.Debug("invoke Uri path:" + uri.AbsolutePath);
                string absoluteUri = uri.AbsoluteUri;
                absoluteUri = replaceQueryPhoneURLCode(absoluteUri);
                var webRequestUri = ResourceHelper.CreateUri(absoluteUri);

                // Installs the strict validator only when no validation callback exists yet.
                HttpConnector.Util.SetCertificatePolicy();

                /// add signature msg headers
                if (!string.IsNullOrEmpty(HttpRequest.ClientID))
                {
                    request.Headers.Add(HttpRequest.HEADER_CLIENTID, HttpRequest.ClientID);
                    // These headers are added before the sign header because getSignV2 receives
                    // request.Headers and so can include them. The PathAndQuery it signs already
                    // contains the "sign" parameter.
                    request.Headers.Add(HttpRequest.HEADER_SIGNATURE_VERSION, GetSignatureVersion());
                    request.Headers.Add(HttpRequest.HEADER_NONCE, SignatureUtilsV2.GenerateRandomString(16));
                    request.Headers.Add(HttpRequest.HEADER_TIMESTAMP, GetTimeStamp());
                    request.Headers.Add(HttpRequest.HEADER_SIGNTYPE, GetSignatureType());
                    request.Headers.Add(HttpRequest.HEADER_CLIENTTYPE, "windows_sdk");
                    if (HttpRequest.TOKEN != null)
                    {
                        request.Headers.Add(
                            HttpRequest.HEADER_AUTHORIZATION,
                            "Bearer " + HttpRequest.TOKEN.access_token
                        );
                        // With a token, the signing key is signSecret + "&"; without one, the key
                        // is ClientSecret + "&" (the else branch below).
                        request.Headers.Add(
                            HttpRequest.HEADER_SIGN,
                            SignatureUtilsV2.getSignV2(
                                request.Method,
                                request.Headers,
                                webRequestUri.PathAndQuery,
                                request.getData(),
                                HttpRequest.TOKEN.signSecret + "&"));
                    }
                    else
                    {
                        // The indexer assigns the value, so an existing sign entry is overwritten
                        // rather than added a second time.
                        request.Headers[HttpRequest.HEADER_SIGN] =
                            SignatureUtilsV2.getSignV2(
                                request.Method,
                                request.Headers,
                                webRequestUri.PathAndQuery,
                                request.getData(),
                                HttpRequest.ClientSecret + "&");
                    }
                }

                webRequest = createWebRequest(absoluteUri, request.Bypassproxy);
                webRequest.Method = request.Method;
                // Converts seconds to the milliseconds HttpWebRequest expects; for example, 3
                // becomes 3000.
                webRequest.Timeout = timeout * 1000;
                webRequest.ContentLength = request.Data == null ? 0 : request.Data.Length;
                webRequest.Accept = "application/json";
                string contentType = string.Empty;
                // Content-Type is moved out of request.Headers so that the copy loop below doesn't
                // add it. It is set through webRequest.ContentType instead, defaulting to JSON.
                if (request.Headers.ContainsKey(HttpRequest.HEADER_CONTENT_TYPE))
                {
                    request.Headers.TryGetValue(HttpRequest.HEADER_CONTENT_TYPE, out contentType);
                    request.Headers.Remove(HttpRequest.HEADER_CONTENT_TYPE);
                    // .net framework 4.0 do not support set content type via Headers
                }
                if (string.IsNullOrEmpty(contentType))
                {
                    contentType = HttpRequest.CONTENT_TYPE_JSON;
                }
                webRequest.ContentType = contentType;

                foreach (var header in request.Headers)
                {
                    webRequest.Headers.Add(header.Key, header.Value);
                }
                webRequest.AutomaticDecompression = DecompressionMethods.GZip;

                if (request.Data != null)
                {
                    requestStream = webRequest.GetRequestStream();
                    if (onDataSendLen == null)
                    {
                        /// flush data to server
                        requestStream.Write(request.Data, 0, request.Data.Length);
                    }
                    else
                    {
                        // With write buffering off, each Write goes out as it is made, so the
                        // progress callback follows real sending. This relies on ContentLength
                        // having been set above.
                        webRequest.AllowWriteStreamBuffering = false;
                        ///support slow file send   
                        long hasSent = 0;
                        // For example, 10000 bytes go out as 4096, 4096 and 1808. onDataSendLen
                        // receives each chunk size, not a running total. An empty Data array still
                        // runs the loop once, writing 0 bytes and reporting 0.
                        long MAX_SEND_ONESHOT_LEN = 4096;
                        do
                        {
                            long canSend = 0;
                            if (request.Data.Length - hasSent > MAX_SEND_ONESHOT_LEN)
                            {
                                canSend = MAX_SEND_ONESHOT_LEN;
                            }
                            else
                            {
                                canSend = request.Data.Length - hasSent;
                            }

                            requestStream.Write(request.Data, (int)hasSent, (int)canSend);
                            hasSent += canSend;
                            onDataSendLen(canSend);
                        } while (hasSent < request.Data.Length);
                    }
                }
                webResponse = (HttpWebResponse)webRequest.GetResponse(); ;
                HandleWebResponse(ref request, ref httpResp, ref responseStream, ref webResponse);
            }
            catch (WebException ex)
            {
                log.Error("connect, failed to invoke uri:" + LogUtil.Base64Log(request.Uri.ToString()));

                log.Error($"connect, WebException status:{ex.Status}");
                log.Error("connect, WebException=" + ex?.ToString());

                // An error status still has a body; HandleProtocolError turns it into an
                // HttpResponse with that status code.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HandleProtocolError(ref ex, ref request, ref httpResp);
                }

                if (ex.Status == WebExceptionStatus.SecureChannelFailure)
                {
                    // Falls back to TLS 1.0 process-wide, records the fallback in SysInfoUtil, and
                    // calls GetResponse again on the same webRequest.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                    SysInfoUtil.IsRequestReturnSupportTls2 = false;
                    try
                    {
                        webResponse = (HttpWebResponse)webRequest.GetResponse();
                        HandleWebResponse(ref request, ref httpResp, ref responseStream, ref webResponse);
                    }
                    catch (WebException e)
                    {
                        log.Error($"connect, WebException status:{e.Status}");
                        log.Error("connect, WebException=" + e?.ToString());
                        if (e.Status == WebExceptionStatus.ProtocolError)
                        {
                            HandleProtocolError(ref e, ref request, ref httpResp);
                        }
                    }
                }

                // On timeout, the host is pinged only for the log; the result is ignored and
                // httpResp stays as it was.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    IsPingIp(request.Uri?.Host);
                }
            }
            catch (Exception e)
            {
                // Any other failure is only logged, leaving httpResp null unless the finally block
                // creates the 504 response.
                log.Error("connect, failed to invoke uri:" + LogUtil.Base64Log(request.Uri?.ToString()) + ", exception=" + e.ToString());
            }
            finally
            {
                // The request is aborted before the streams and response are closed, so its
                // connection is released even after a failure.
                if (webRequest != null)
                    webRequest.Abort();
                if (requestStream != null)
                    requestStream.Close();
                if (responseStream != null)
                    responseStream.Close();
                if (webResponse != null)
                    webResponse.Close();
                // Callers that attached RespCallbackData still get a response carrying it, with
                // code 504 and no Data.
                if (request.RespCallbackData != null && httpResp == null)
                {
                    httpResp = new HttpResponse();
                    httpResp.RespCallbackData = request.RespCallbackData;
                    httpResp.Code = 504;
                }
            }
            return httpResp;
        }

        /// <summary>
        /// Reads the error body as text, then stores it as UTF-8 bytes. The status code is taken
        /// from the error's HttpWebResponse after the streams are disposed.
        /// </summary>
        private static void HandleProtocolError(ref WebException e, ref HttpRequest request, ref HttpResponse resp)
        {
            using (Stream stream = e.Response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string value = reader.ReadToEnd();
                    resp = new HttpResponse();
                    resp.RespCallbackData = request.RespCallbackData;
                    resp.Data = Encoding.UTF8.GetBytes(value);
                }
            }
            resp.Code = (int)((HttpWebResponse)e.Response).StatusCode;
        }

        /// <summary>
        /// Wraps the body in a GZipStream when Content-Encoding mentions gzip, copies every
        /// response header, and buffers the whole body into Data. responseStream is passed by ref
        /// so that connect's finally block can close it.
        /// </summary>
        private static void HandleWebResponse(ref HttpRequest httpRequest, ref HttpResponse httpResponse, ref Stream responseStream, ref HttpWebResponse webResponse)
        {
            if (webResponse != null)
            {
                if (webResponse.ContentEncoding.ToLower().Contains("gzip"))
                {
                    responseStream = new
                        System.IO.Compression.GZipStream(webResponse.GetResponseStream(),
                        System.IO.Compression.CompressionMode.Decompress);
                }
                else
                {
                    responseStream = webResponse.GetResponseStream();
                }

                httpResponse = new HttpResponse();
                httpResponse.RespCallbackData = httpRequest.RespCallbackData;

                var headerKeys = webResponse.Headers.AllKeys;
                foreach (var key in headerKeys)
                {
                    httpResponse.headers.Add(key, webResponse.Headers.Get(key));
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    responseStream?.CopyTo(stream);
                    httpResponse.Code = (int)webResponse.StatusCode;
                    httpResponse.Data = stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Hashes pathAndQuery, with the "+" escaping applied, together with up to 100 body bytes.
        /// An empty key uses the native keyless signer, and a non-empty key uses the managed keyed
        /// one, so key must not be null. When carrySign is false, the signature is computed but not
        /// added. If rebuilding the URI throws UriFormatException, the original unsigned uri is
        /// returned.
        /// </summary>
        public static Uri signUri(Uri uri, byte[] urlData, string key, bool carrySign)
        {
            StringBuilder strBuilder = new StringBuilder(uri.AbsoluteUri);
            bool hasQuery = uri.Query != null && uri.Query.Length > 0;

            string pathAndQuery = uri.PathAndQuery;
            pathAndQuery = replaceQueryPhoneURLCode(pathAndQuery);

            byte[] urlSigbytes = null;
            if (key.Length == 0)
            {
                urlSigbytes = RestStringSign.sign(pathAndQuery, urlData);
            }
            else
            {
                urlSigbytes = RestStringSign.sign(pathAndQuery, urlData, key);
            }

            var bs64SigStr = "sign=" + Convert.ToBase64String(urlSigbytes, 0, urlSigbytes.Length);
            if (carrySign)
            {
                if (hasQuery)
                {
                    strBuilder.Append("&");
                }
                else
                {
                    strBuilder.Append("?");
                }
                strBuilder.Append(bs64SigStr);
            }

            try
            {
                return ResourceHelper.CreateUri(strBuilder.ToString());
            }
            catch(UriFormatException e)
            {
                log.Warn("sign url error.", e);
                return uri;
            }
        }

        /// <summary>
        /// Sets ServicePointManager.SecurityProtocol on every call, which affects all later
        /// requests in the process. Setting Proxy to null forces a direct connection, bypassing any
        /// system default proxy.
        /// </summary>
        public static HttpWebRequest createWebRequest(string url, bool bypassproxy = false)
        {
            if (SysInfoUtil.IsSupportTls12())
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            else
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }
            HttpWebRequest stReq = (HttpWebRequest)WebRequest.Create(url);
            log.Info($"current protocol:{ServicePointManager.SecurityProtocol}");
            if (mProxyPort != -1 && mProxyHost.Length > 0 && !bypassproxy)
            {
                stReq.Proxy = new WebProxy(mProxyHost, mProxyPort);
            }
            else
            {
                stReq.Proxy = null;
            }

            return stReq;
        }

        /// <summary>
        /// Pings with a 1000 ms timeout and returns true only on IPStatus.Success. A blank host, a
        /// failed reply or any exception gives false.
        /// </summary>
        public static bool IsPingIp(string strIp)
        {
            log.Info("--start ping--");

            if (string.IsNullOrWhiteSpace(strIp))
            {
                return false;
            }
            try
            {
                Ping ping = new Ping();
                var reply = ping.Send(strIp, 1000);

                log.Info($"ping ip:{strIp},status:{reply?.Status},RoundtripTime:{reply?.RoundtripTime}");

                return reply != null && reply.Status == IPStatus.Success;
            }
            catch
            {
                log.Error("ping " + strIp + " error");
                return false;
            }
        }

        /// <summary>
        /// Holds the strict validator that accepts only certificates with no policy errors.
        /// </summary>
        public static class Util
        {
            public static void SetCertificatePolicy()
            {
                // Registers only when nothing is registered yet, so a callback added earlier by
                // initServerAuthCallback stays in effect alone.
                if (ServicePointManager.ServerCertificateValidationCallback == null)
                {
                    ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidate;
                }
            }

            private static bool RemoteCertificateValidate(
                object sender, X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error)
            {
                return error == System.Net.Security.SslPolicyErrors.None;
            }
        }

        /// <summary>
        /// Returns milliseconds since the Unix epoch in UTC, as text. When the server's signature
        /// version list contains "3.0", the server time difference is added; for example, 1000000
        /// plus 250 gives "1000250".
        /// </summary>
        public static string GetTimeStamp()
        {
            // timestamp是间隔毫秒数
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            if (HttpRequest.ServerSignatureInfo != null && HttpRequest.ServerSignatureInfo.signatureVersion.Contains("3.0"))
            {
                return (Convert.ToInt64(ts.TotalMilliseconds) + HttpRequest.ServerSignatureInfo.GetTimeDifference()).ToString();
            }
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }

        /// <summary>
        /// Returns the largest entry of the server's version list under default string ordering;
        /// for example, ["2.0","3.0"] gives "3.0". It falls back to "2.0" when the info or its list
        /// is null, while an empty list yields null.
        /// </summary>
        public static string GetSignatureVersion()
        {
            if (HttpRequest.ServerSignatureInfo?.signatureVersion != null)
            {
                return HttpRequest.ServerSignatureInfo?.signatureVersion.Max();
            }
            else
            {
                return "2.0";
            }
        }

        public static string GetSignatureType()
        {
            return "HMAC_SHA256";
        }
    }
}
