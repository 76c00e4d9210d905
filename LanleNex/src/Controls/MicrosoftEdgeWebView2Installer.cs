using System;

namespace LanleNex.Controls
{
    /// <summary>
    /// WebView2 运行时（Evergreen）安装情况
    /// </summary>
    public static class MicrosoftEdgeWebView2Installer
    {
        /// <summary>
        /// 本机能否安装 WebView2 运行时（Windows 7 及以上）
        /// </summary>
        public static bool CanInstall => OperatingSystem.IsWindowsVersionAtLeast(6, 1);

        /// <summary>
        /// 本机已装 WebView2 运行时
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                try
                {
                    return !string.IsNullOrEmpty(Theme.Controls.WebView.GetWebView2VersionInfo());
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
