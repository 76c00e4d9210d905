/*
 * Central per-user and program-folder paths, each ending in a separator so callers can append
 * names directly, plus the user configuration accessor.
 */
using System;
using System.IO;
using LanleNex.Configuration;

namespace LanleNex
{
    /// <summary>
    /// 程序目录与配置
    /// </summary>
    public static class AppConfiguration
    {
        public static string MyAppDataDirectory { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuavoDex") + Path.DirectorySeparatorChar;

        public static string LocalTempDirectory { get; } = MyAppDataDirectory + "Temp" + Path.DirectorySeparatorChar;

        public static string HomeWorkAudioTempDirectory { get; } = MyAppDataDirectory + "HomeWorkAudio" + Path.DirectorySeparatorChar;

        /// <summary>
        /// Unlike the other paths, this one lives in the program folder, not under app data.
        /// </summary>
        public static string LocalVersionFilePath { get; } = BaseConfiguration<Configuration.AppConfig>.BaseDirectory + "LocalVersion.xml";

        /// <summary>
        /// Derives from the same closed generic type as the other AppConfig wrapper, so both read
        /// and save one shared Config object.
        /// </summary>
        public class AppConfig : BaseConfiguration<Configuration.AppConfig>
        {
        }
    }
}
