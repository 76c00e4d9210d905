/*
 * Redirects hard-coded absolute URLs and host names to a server read from an environment variable.
 * When the variable is unset or empty, they are returned unchanged.
 */
using System;

namespace CommonUtility
{
    /// <summary>QUAVODEX_SERVER (e.g. http://127.0.0.1:5080) points the hard-coded hosts at another server.</summary>
    public static class ServerSetting
    {
        public static string Server => Environment.GetEnvironmentVariable("QUAVODEX_SERVER");

        public static string Rebase(string url)
        {
            // Relative or malformed URLs pass through unchanged. Otherwise scheme, host and port
            // come from the variable, while path and query are kept.
            if (string.IsNullOrEmpty(Server) || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            var server = new Uri(Server);
            return new UriBuilder(uri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Returns only the variable's host name, dropping its scheme and port.
        /// </summary>
        public static string Host(string host) => string.IsNullOrEmpty(Server) ? host : new Uri(Server).Host;
    }
}
