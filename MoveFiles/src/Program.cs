/*
 * Console helper that replaces an application's files and relaunches it, driven by three
 * arguments: a mode, a directory and the executable's file name. After a 2 s pause it asks every
 * process named like the executable to close, kills the rest, waits 1 s, copies one directory tree
 * over the other and starts the executable from the destination. If the copy fails it writes the
 * error, sets exit code 1 and still tries to start it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace MoveFiles
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                return;
            }

            Thread.Sleep(TimeSpan.FromSeconds(2));

            // Strips the last four characters, so "App.exe" gives the process name "App"; the name
            // needs at least four characters.
            KillProcess(args[2].Substring(0, args[2].Length - 4));

            Thread.Sleep(TimeSpan.FromSeconds(1));
            Move(args);
        }

        private static void KillProcess(string processName)
        {
            var processArray = Process.GetProcessesByName(processName);
            foreach (var process in processArray)
            {
                try
                {
                    process.CloseMainWindow();
                }
                catch
                {

                }
            }

            // Processes are listed again so only those still running after the close request are
            // killed; failures in either step are ignored.
            processArray = Process.GetProcessesByName(processName);
            foreach (var process in processArray)
            {
                try
                {
                    process.Kill();
                }
                catch
                {

                }
            }
        }

        private static void Move(string[] args)
        {
            var tmpDirectory = "";
            var updateDirectory = "";
            // Mode "0" copies from args[1] into this program's own folder; any other value copies
            // from this folder into args[1].
            if ("0".Equals(args[0]))
            {
                tmpDirectory = args[1];
                updateDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                updateDirectory = args[1];
                tmpDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }
            try
            {
                var old = new DirectoryInfo(tmpDirectory);
                var dest = new DirectoryInfo(updateDirectory);

                DirectoryCopy(old, dest);

                Process.Start(updateDirectory + args[2]);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                Environment.ExitCode = 1;
                try
                {
                    Process.Start(updateDirectory + args[2]);
                }
                catch (Exception startEx)
                {
                    Console.Error.WriteLine(startEx);
                }
            }
        }

        private static void DirectoryCopy(DirectoryInfo source, DirectoryInfo target)
        {
            if (!target.Exists)
            {
                Directory.CreateDirectory(target.FullName);
            }
            foreach (var i in source.GetDirectories())
            {
                // DirectoryInfo prints as the path it was built from, so paths are joined by plain
                // concatenation and every target, the first one included, must end with a
                // backslash.
                DirectoryCopy(i, new DirectoryInfo(target + i.Name + "\\"));
            }

            foreach (var i in source.GetFiles())
            {
                var fileName = i.Name;

                File.Copy(i.FullName, target + fileName, true);
            }
        }
    }
}
