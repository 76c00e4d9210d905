/*
 * Small shared helpers: Base64 text for logs, URI creation that routes addresses through
 * ServerSetting.Rebase, the running version, a process-wide holder of server hosts, and RSA
 * encryption with a public key.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils
{
    public static class LogUtil
    {
        /// <summary>
        /// 日志中的URL、报文、名称以Base64记录
        /// </summary>
        public static string Base64Log(this string text)
        {
            return text == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }

    public static class ResourceHelper
    {
        /// <summary>
        /// http(s)/ws(s)地址随 QUAVODEX_SERVER 设置指向该服务(未设置时不变)
        /// </summary>
        public static Uri CreateUri(string url)
        {
            if (url != null && url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                url = CommonUtility.ServerSetting.Rebase(url);
            }
            else if (url != null && url.StartsWith("ws", StringComparison.OrdinalIgnoreCase))
            {
                url = "ws" + CommonUtility.ServerSetting.Rebase("http" + url.Substring(2)).Substring(4);
            }
            return new Uri(url);
        }
    }

    public static class VersionUtil
    {
        public static string CustomerizedKey { get; set; } = string.Empty;

        public static string getSoftwareVersion()
        {
            // GetEntryAssembly can return null, for example when called from unmanaged code, so
            // this assembly's version is the fallback.
            return (Assembly.GetEntryAssembly() ?? typeof(VersionUtil).Assembly).GetName().Version.ToString();
        }
    }

    public class ServerManager
    {
        private static readonly ServerManager gManager = new ServerManager();

        public string ZoneHost { get; set; } = "zone.videovendor.example";
        public string MyFolderUrl { get; set; } = string.Empty;
        public string ScheduleMeetingUrl { get; set; } = string.Empty;
        public string UpgradeType { get; set; } = "PC";
        private readonly string mBusinessHost = "cloud.videovendor.example";

        public static ServerManager GetManager()
        {
            return gManager;
        }

        public static bool IsCustomApp()
        {
            // Any non-empty CustomerizedKey marks a custom build, and the default empty key does
            // not.
            return !string.IsNullOrEmpty(VersionUtil.CustomerizedKey);
        }

        public string GetBusinessHost()
        {
            return mBusinessHost;
        }
    }

    public static class EncryptHelper
    {
        /// <summary>
        /// 用服务器下发的RSA公钥(PEM或Base64 DER)加密, 结果Base64
        /// </summary>
        public static string RsaEncrypt(string data, string publicKey)
        {
            using (RSA rsa = RSA.Create())
            {
                // A key containing a PEM header goes to ImportFromPem; anything else is decoded
                // from Base64 as a DER SubjectPublicKeyInfo. PKCS#1 v1.5 padding limits the
                // plaintext to the key length in bytes minus 11, e.g. 245 bytes for a 2048-bit
                // key, and longer data throws.
                if (publicKey.Contains("-----BEGIN"))
                {
                    rsa.ImportFromPem(publicKey);
                }
                else
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                }
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(data), RSAEncryptionPadding.Pkcs1));
            }
        }
    }
}
