/*
 * Packs a log directory, or any given file or directory, into an in-memory zip. It posts that zip
 * together with a comment and a device type through HttpConnector.HttpPostData. The public upload
 * methods only queue work on mHandler, and the work itself runs in upload, which reports progress
 * and result through LogUploadEventConverter unless silent is set. SdkLog routes SDK messages with
 * numeric levels to a log4net logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// 打包日志目录并上传到日志服务器(serverConfig 的 logServer)
    /// </summary>
    public class LogUploader
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LogUploader).Name);

        /// <summary>
        /// When left empty, the device type sent is the name of mWinDeviceType instead.
        /// </summary>
        public string mDeviceType = string.Empty;
        private readonly RestAPI.RestAPI mRestAPI;
        private readonly LogUploadEventConverter mCallbacks;
        private readonly string mLogDir;
        private readonly WinDeviceType mWinDeviceType;
        private readonly Handler mHandler = new Handler("LogUploadThread");
        /// <summary>
        /// Used only in log lines; the actual target comes from mRestAPI.getLogUploadServerUri.
        /// </summary>
        private string mLogServer = string.Empty;

        public LogUploader(RestAPI.RestAPI restAPI, LogUploadEventConverter callbacks, string appDataPath, WinDeviceType winDeviceType)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mWinDeviceType = winDeviceType;
            // APPSDK devices upload appDataPath itself; every other type uploads its log
            // subfolder.
            mLogDir = winDeviceType == WinDeviceType.APPSDK ? appDataPath : Path.Combine(appDataPath, "log");
        }

        public void updateLogServer(string logServer)
        {
            log.Info("updateLogServer: " + LogUtil.Base64Log(logServer));
            mLogServer = logServer;
        }

        public void uploadLog(string comments, bool silent)
        {
            mHandler.postAction(() => upload(mLogDir, comments, silent));
        }

        public void uploadAudioEnhancement(string path, string comment)
        {
            mHandler.postAction(() => upload(path, comment, false));
        }

        public void shutdown()
        {
            mHandler.shutdown();
        }

        /// <summary>
        /// Fails early with code -1 when there is no URI or path is neither a file nor a directory.
        /// silent suppresses only the callbacks, never the logging.
        /// </summary>
        private void upload(string path, string comments, bool silent)
        {
            Uri uri = mRestAPI.getLogUploadServerUri();
            if (uri == null || !(Directory.Exists(path) || File.Exists(path)))
            {
                log.Error("uploadLog: no log server or nothing to upload");
                if (!silent) mCallbacks.onLogUploadResult(false, -1);
                return;
            }
            if (!silent) mCallbacks.onLogUploadProgress(0);
            bool ok = false;
            try
            {
                using (MemoryStream zip = new MemoryStream())
                {
                    // leaveOpen keeps zip usable after the archive is disposed, and that disposal
                    // writes the zip directory before the stream is posted.
                    using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    {
                        string[] files = Directory.Exists(path) ? Directory.GetFiles(path, "*", SearchOption.AllDirectories) : new[] { path };
                        // Entry names are relative to root. For path C:\a\log, the file
                        // C:\a\log\sub\x.txt becomes "sub\x.txt"; a single file becomes just its
                        // name.
                        string root = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                        foreach (string file in files)
                        {
                            // FileShare.ReadWrite lets files that are still open for writing, such
                            // as live logs, be read.
                            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (Stream entry = archive.CreateEntry(Path.GetRelativePath(root, file)).Open())
                            {
                                fs.CopyTo(entry);
                            }
                        }
                    }
                    Dictionary<string, MemoryStream> data = new Dictionary<string, MemoryStream>
                    {
                        { "log.zip", zip },
                        { "comments", new MemoryStream(Encoding.UTF8.GetBytes(comments ?? string.Empty)) },
                        { "deviceType", new MemoryStream(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(mDeviceType) ? mWinDeviceType.ToString() : mDeviceType)) }
                    };
                    // ok stays false if anything above throws, because the catch only logs the
                    // exception.
                    ok = HttpConnector.HttpPostData(uri.AbsoluteUri, uri.PathAndQuery, 60000, data, string.Empty);
                }
            }
            catch (Exception e)
            {
                log.Error("uploadLog exception: " + e);
            }
            log.Info("uploadLog to " + LogUtil.Base64Log(mLogServer) + " result: " + ok);
            // Progress 100 is sent even on failure, followed by code 0 on success or -1 otherwise.
            if (!silent)
            {
                mCallbacks.onLogUploadProgress(100);
                mCallbacks.onLogUploadResult(ok, ok ? 0 : -1);
            }
        }
    }

    /// <summary>
    /// 把 WinXYSDK 的日志写入 log4net
    /// </summary>
    public static class SdkLog
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger("WinXYSDK");

        public static void log(int level, string message)
        {
            // 0 maps to Error, 1 to Warn and 2 to Info. Any other level, negative ones included,
            // is logged as Debug.
            switch (level)
            {
                case 0: logger.Error(message); break;
                case 1: logger.Warn(message); break;
                case 2: logger.Info(message); break;
                default: logger.Debug(message); break;
            }
        }
    }
}
