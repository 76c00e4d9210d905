/*
 * Collects machine and operating-system details, mostly through WMI, plus a registry reader and
 * small timestamp, Base64 and wrapper helpers. Every WMI getter goes through wmi(), which takes
 * the first non-null value of one property, trims it, and turns any failure into an empty string
 * rather than an exception. getSystemSerial keeps its answer in a static field after the first
 * call, so later calls run no WMI query.
 */
using System;
using System.Management;
using System.Text;
using Microsoft.Win32;

namespace VellaLix.Utils.Common
{
    public class CPUInfo
    {
        public string CPU_Name = "unknown";
        public int CPU_MaxClockSpeed = 0;
        public int CPU_NumberOfCores = 0;
        public int CPU_NumberOfLogicalProcessors = 0;
    }

    /// <summary>
    /// 系统信息(WMI/注册表), 取不到时返回空串
    /// </summary>
    public class SysInfoUtil
    {
        public static bool IsRequestReturnSupportTls2 = true;
        private static string gSerial = null;

        /// <summary>
        /// The query text is built by concatenating the two arguments. Only the first instance with
        /// a non-null value counts, so on a machine with several processors only one of them is
        /// read.
        /// </summary>
        private static string wmi(string wmiClass, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        object value = mo[property];
                        if (value != null) return value.ToString().Trim();
                    }
                }
            }
            catch (Exception) { }
            return string.Empty;
        }

        public static string getSystemSerial()
        {
            if (gSerial == null)
            {
                gSerial = wmi("Win32_BIOS", "SerialNumber");
                // Each empty result falls through to the next source, from BIOS serial to product
                // UUID to machine name. The first non-empty one is cached.
                if (gSerial.Length == 0) gSerial = wmi("Win32_ComputerSystemProduct", "UUID");
                if (gSerial.Length == 0) gSerial = Environment.MachineName;
            }
            return gSerial;
        }

        public static string getManufacturer() { return wmi("Win32_ComputerSystem", "Manufacturer"); }
        public static string getModel() { return wmi("Win32_ComputerSystem", "Model"); }
        public static string getModelName() { return wmi("Win32_ComputerSystemProduct", "Name"); }
        public static string GetOsCaption() { return wmi("Win32_OperatingSystem", "Caption"); }
        public static string GetOsVersion() { return Environment.OSVersion.VersionString; }

        public static CPUInfo GetCPUInfo()
        {
            CPUInfo info = new CPUInfo();
            info.CPU_Name = wmi("Win32_Processor", "Name");
            // TryParse writes 0 when the WMI string is empty or not a number, so a failed query
            // reads as 0 rather than raising an error.
            int.TryParse(wmi("Win32_Processor", "MaxClockSpeed"), out info.CPU_MaxClockSpeed);
            int.TryParse(wmi("Win32_Processor", "NumberOfCores"), out info.CPU_NumberOfCores);
            info.CPU_NumberOfLogicalProcessors = Environment.ProcessorCount;
            return info;
        }

        /// <summary>
        /// 读取 HKEY_LOCAL_MACHINE 下的值, 不存在时返回空串
        /// </summary>
        public static string GetRegistryValue(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                // A missing key makes OpenSubKey return null, and a missing value makes GetValue
                // return null; both paths end in an empty string.
                return key?.GetValue(valueName)?.ToString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Windows 7 及以上的系统支持TLS1.2
        /// </summary>
        public static bool IsSupportTls12()
        {
            // Version 6.1 is Windows 7, and any higher version passes, e.g. 10.0 >= 6.1.
            return Environment.OSVersion.Version >= new Version(6, 1);
        }
    }

    public class DateTimeUtil
    {
        /// <summary>
        /// 当前Unix时间戳(毫秒)
        /// </summary>
        public static long CurrentTimeStamp()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }
    }

    public static class Base64Helper
    {
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }

    public class ResultWrapper<T>
    {
        public T result;
    }
}
