/*
 * Keeps one lazily loaded settings object per type T. It is read from and written to an XML file
 * named after T in the per-user app data folder. Loading and saving log failures instead of
 * throwing.
 */
using System;
using System.IO;
using CommonUtility;

namespace LanleNex.Configuration
{
    /// <summary>
    /// 配置文件（XML，存于用户AppData目录）
    /// </summary>
    public class BaseConfiguration<T> where T : class, new()
    {
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// For T = AppConfig this is the app data folder plus "AppConfig.xml".
        /// </summary>
        private static string FilePath => LanleNex.AppConfiguration.MyAppDataDirectory + typeof(T).Name + ".xml";

        private static T config;
        /// <summary>
        /// Loaded on first access and cached per closed type; Save writes this same instance.
        /// </summary>
        public static T Config => config ??= Load();

        private static T Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    // A corrupt file lands in the catch, so the caller still gets a fresh default
                    // T.
                    return XmlUtility.DeserializeToObject<T>(FilePath) ?? new T();
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("读取配置文件失败：", ex);
            }
            return new T();
        }

        public static void Save()
        {
            try
            {
                // Creates the folder first, because StreamWriter cannot create missing
                // directories.
                Directory.CreateDirectory(LanleNex.AppConfiguration.MyAppDataDirectory);
                XmlUtility.SaveObjectToXmlFile(Config, FilePath);
            }
            catch (Exception ex)
            {
                LogUtility.Error("保存配置文件失败：", ex);
            }
        }
    }
}
