/*
 * Appends timestamped, level-tagged lines to one file per day under a per-user folder. A lock
 * serialises the writes, and every I/O error is swallowed so logging never throws to callers.
 * ClearLog both redirects all later writes and deletes old files.
 */
using System;
using System.IO;
using System.Reflection;

namespace CommonUtility
{
    public static class LogUtility
    {
        private static readonly object locker = new object();
        /// <summary>
        /// Starts under the entry assembly's name, or "App" when there is none; ClearLog replaces
        /// it.
        /// </summary>
        private static string LogDirectory = GetLogDirectory("LanleNex", Assembly.GetEntryAssembly()?.GetName().Name ?? "App");

        private static string GetLogDirectory(string company, string app) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, app, "Log");

        public static void Debug(string message) => Write("DEBUG", message);
        public static void Info(string message) => Write("INFO", message);
        /// <summary>
        /// A null exception adds nothing after the line break, because string concatenation treats
        /// null as empty.
        /// </summary>
        public static void Error(string message, Exception e) => Write("ERROR", message + Environment.NewLine + e);
        public static void Error(Exception e) => Write("ERROR", e?.ToString());

        /// <summary>Logs from now on go to AppData/company/app/Log; files there older than days are deleted.</summary>
        public static void ClearLog(string company, string app, int days)
        {
            // The redirect happens even when the folder does not exist yet; Write creates it on
            // first use.
            LogDirectory = GetLogDirectory(company, app);
            if (!Directory.Exists(LogDirectory)) return;
            foreach (var file in Directory.GetFiles(LogDirectory, "*.log"))
            {
                try
                {
                    // Age is judged by last write time. With days = 1, a file last written more
                    // than 24 hours ago is deleted. A file that fails is skipped and the loop
                    // continues.
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-days)) File.Delete(file);
                }
                catch { }
            }
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (locker)
                {
                    Directory.CreateDirectory(LogDirectory);
                    // The file name is the local date as yyyy-MM-dd plus .log, so each line lands
                    // in the file for the day it is written.
                    File.AppendAllText(Path.Combine(LogDirectory, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        $"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch { }
        }
    }
}
