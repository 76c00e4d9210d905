/*
 * Runs shell commands and turns the output of the Windows "ver" command into a coarse OS name.
 * RunCmd starts a hidden process with redirected streams and returns its standard output, or an
 * empty string if starting or reading fails. getOSVersion checks that output for known version
 * number strings in a fixed order and returns the first match.
 */
using System;
using System.Diagnostics;

namespace VellaLix.Utils.Common
{
    public class OperationSystem
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("OperatingSystem");
        //window2000的系统版本号
        private const string Windows2000 = "5.0";
        //windowsXP的系统版本号
        private const string WindowsXP = "5.1";
        //windows2003的系统版本号
        private const string Windows2003 = "5.2";
        //windows2008的系统版本号
        private const string Windows2008 = "6.0";
        //windows7的系统版本号
        private const string Windows7 = "6.1";
        //windows8和windows8.1的系统版本号
        private const string Windows8OrWindows81 = "6.2";
        //windows10的系统版本号
        private const string Windows10 = "10.0";
        /**
         * 调用cmd命令 需要控制权限
         */

        public static string RunCmd(string cmd, string parameter = "")
        {
            // Stays empty if an exception happens before ReadToEnd finishes. Errors are logged,
            // not thrown.
            string output = "";
            try
            { 
                Process process = new Process();
                process.StartInfo.FileName = cmd;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;

                // For cmd.exe the parameter is not passed as an argument. It is written to
                // standard input further down, and every other executable gets it as command-line
                // arguments.
                if (parameter.Length > 0 && cmd != "cmd.exe")
                {
                    process.StartInfo.Arguments = parameter;
                }
                process.Start();
                // Starts reading stderr asynchronously. No handler is attached, so the error lines
                // are read and thrown away.
                process.BeginErrorReadLine();
                if (cmd == "cmd.exe" && parameter.Length > 0)
                {
                    // " &exit" makes the shell quit after the command. Without it, cmd.exe would
                    // keep waiting for input and ReadToEnd would never return.
                    process.StandardInput.WriteLine(parameter + " &exit");
                    process.StandardInput.AutoFlush = true;
                }

                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                process.Close();
            }
            catch(Exception e)
            {
                Log.Error(e);
            }

            return output;
        }

        //获取操作系统
        public static string getOSVersion()
        {
            // The checks run in order and the first match wins. For example, output containing
            // "Version 6.1.7601" misses 5.0, 5.1, 5.2 and 6.0, then matches 6.1 and gives "Windows
            // 7".
            string osVersionStr = RunCmd("cmd.exe", "ver");
            // The check is > 0, not >= 0, so a version string at the very start of the output does
            // not count. Empty output matches nothing.
            if (osVersionStr.IndexOf(Windows2000)>0)
            {
                return "Windows 2000";
            }
            if (osVersionStr.IndexOf(WindowsXP) > 0)
            {
                return "Windows XP";
            }
            if (osVersionStr.IndexOf(Windows2003) > 0)
            {
                return "Windows 2003";
            }
            if (osVersionStr.IndexOf(Windows2008) > 0)
            {
                return "Windows 2008";
            }
            if (osVersionStr.IndexOf(Windows7) > 0)
            {
                return "Windows 7";
            }
            if (osVersionStr.IndexOf(Windows8OrWindows81) > 0)
            {
                // Version 6.2 is reported as "Windows 8".
                return "Windows 8";
            }
            if (osVersionStr.IndexOf(Windows10) > 0)
            {
                return "Windows 10";
            }

            // Output that matches no known version, or that is empty, gives the generic name.
            return "Windows";
        }
    }
}
