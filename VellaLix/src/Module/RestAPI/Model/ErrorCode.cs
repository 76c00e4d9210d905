/*
 * Keeps one process-wide ErrorCode instance that downloads an error-code JSON file into a VellaLix
 * folder under the local application-data directory. It skips the download when the link is empty
 * or the requested version equals the last version it stored.
 */
using System;
using System.IO;
using System.Net.Http;
using VellaLix.Utils;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 错误码资源: 服务器给出新版本时下载错误码文件到本地
    /// </summary>
    public class ErrorCode
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("ErrorCode");
        private static readonly ErrorCode mInstance = new ErrorCode();
        private static readonly HttpClient mClient = new HttpClient();
        /// <summary>
        /// Version of the last file written. It starts null, so the first call with any non-null
        /// version downloads.
        /// </summary>
        private string mVersion;

        public static ErrorCode GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or see its failures. Any
        /// exception from the download or the file write is caught and logged below.
        /// </summary>
        public async void DownloadErrorCodeFile(string link, string version)
        {
            if (string.IsNullOrEmpty(link) || version == mVersion)
            {
                return;
            }
            try
            {
                byte[] data = await mClient.GetByteArrayAsync(ResourceHelper.CreateUri(link));
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VellaLix");
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, "errorcode.json"), data);
                // Set only after the file is written, so a failed download or write keeps the old
                // version and a later call with the same version tries again.
                mVersion = version;
                log.Info("DownloadErrorCodeFile, version:" + version);
            }
            catch (Exception e)
            {
                log.Warn("DownloadErrorCodeFile failed: " + e.Message);
            }
        }
    }
}
