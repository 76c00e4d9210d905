/*
 * Each HTTP test starts one of these, makes client calls, then checks the recorded Calls for
 * method, path, query and body. A background loop records every request before asking the answer
 * function what to send back. The address variable is process-wide, so construction sets it and
 * disposal clears it. The assembly attribute below turns off parallel test runs so servers cannot
 * overwrite each other's address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LanleNex.Tests
{
    /// <summary>A local HTTP server on 127.0.0.1 that QUAVODEX_SERVER points the clients at; it answers each request by the given function.</summary>
    public sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Query keeps its leading '?' and is stored unescaped. Body is the raw request text, empty
        /// for requests without one.
        /// </summary>
        public record Call(string Method, string Path, string Query, string Body);

        private readonly HttpListener listener = new HttpListener();
        public List<Call> Calls { get; } = new List<Call>();
        public string Url { get; }

        public LocalServer(Func<Call, (int status, string body)> answer)
        {
            // Binding to port 0 makes the OS pick a free port. The probe is stopped at once so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Environment.SetEnvironmentVariable("QUAVODEX_SERVER", Url.TrimEnd('/'));
            // The loop runs on a pool thread and serves one request at a time, so answers are
            // produced in arrival order.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Stop is called, the pending GetContextAsync throws, and returning here
                    // ends the loop.
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var call = new Call(context.Request.HttpMethod, context.Request.Url.AbsolutePath, Uri.UnescapeDataString(context.Request.Url.Query), body);
                    // Calls is appended from the loop thread, so the add is locked.
                    lock (Calls) Calls.Add(call);
                    var (status, text) = answer(call);
                    // A null body from the answer function is sent as an empty response.
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Stop();
            Environment.SetEnvironmentVariable("QUAVODEX_SERVER", null);
        }
    }
}
