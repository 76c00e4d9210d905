using System;
using Microsoft.Win32;

namespace LanleNex.Controls
{
    /// <summary>
    /// .NET Framework 4.6.2 及以上（WebView2 所需）安装情况
    /// </summary>
    public static class NetFrameworkInstaller
    {
        /// <summary>
        /// 本机能否安装 .NET Framework 4.6.2（Windows 7 SP1 及以上）
        /// </summary>
        public static bool CanInstall => OperatingSystem.IsWindowsVersionAtLeast(6, 1, 7601);

        /// <summary>
        /// 本机已装 .NET Framework 4.6.2 或更高版本
        /// </summary>
        public static bool IsInstalled
        {
            get
            {
                try
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                    {
                        return key?.GetValue("Release") is int release && release >= 394802;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
