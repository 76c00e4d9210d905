/*
 * Switches UI strings by merging a Chinese or English resource dictionary into the application
 * resources. Strings are looked up by key, with the key itself as the fallback.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace LanleNex.Configuration.Language
{
    /// <summary>
    /// 界面语言：按系统语言（中文或英文）把字符串字典合并到程序资源
    /// </summary>
    public class LanguageConfiguration
    {
        public static LanguageConfiguration LanguageConfig { get; } = new LanguageConfiguration();

        public void ReloadResource()
        {
            // Any culture whose two-letter code is "zh" picks zh-CN, traditional Chinese included;
            // every other culture gets en-US.
            string name = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? "zh-CN" : "en-US";
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            // ToList snapshots the matches first, because removing from the collection while
            // enumerating it would throw. Removing earlier language dictionaries keeps repeated
            // calls from stacking them.
            foreach (var old in dictionaries.Where(d => d.Source != null && d.Source.OriginalString.Contains("/Language/")).ToList())
            {
                dictionaries.Remove(old);
            }
            dictionaries.Add(new ResourceDictionary { Source = new Uri($"/QuavoDex;component/src/Configuration/Language/{name}.xaml", UriKind.Relative) });
        }

        /// <summary>
        /// 取字符串资源；没有此键时返回键本身（调用者也传入服务器消息）
        /// </summary>
        public static string GetStringResource(string key)
        {
            // A null key returns null. A missing key, a non-string resource, or no current
            // Application all return the key unchanged.
            return key != null && Application.Current?.TryFindResource(key) is string value ? value : key;
        }
    }
}
