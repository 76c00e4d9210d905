/*
 * Runs the MoveFiles updater as a separate dotnet process against fresh temporary folders and
 * checks its two modes. Mode 0 copies a downloaded folder over the program folder, and mode 1
 * copies the program folder out to a target folder. Each test first copies the MoveFiles build
 * output into a new app folder, which serves as the program folder. A third test checks that a
 * failed copy still starts the named program again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LanleNex.Tests
{
    public class MoveFilesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temp root and
        /// folders are never shared.
        /// </summary>
        readonly string root = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// The trailing separator lets callers append file names with plain string concatenation.
        /// </summary>
        string Folder(string name) => Directory.CreateDirectory(Path.Combine(root, name)).FullName + Path.DirectorySeparatorChar;

        string ProgramFolder()
        {
            var program = Folder("app");
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "MoveFiles*"))
                File.Copy(file, program + Path.GetFileName(file));
            return program;
        }

        static void Run(string program, string mode, string folder)
        {
            // Arguments are the mode, the folder to copy from or to, and the program file to start
            // afterwards.
            using var process = Process.Start("dotnet", new[] { program + "MoveFiles.dll", mode, folder, "QuavoDex.exe" });
            // The updater must exit within 30 seconds.
            Assert.True(process.WaitForExit(30000));
        }

        [Fact]
        public void ModeZeroCopiesTheDownloadedFolderOverTheProgramFolder()
        {
            var program = ProgramFolder();
            var download = Folder("download");
            File.WriteAllText(program + "QuavoDex.dll", "old");
            File.WriteAllText(download + "QuavoDex.dll", "new");
            File.WriteAllText(download + "Music.txt", "cup");

            Run(program, "0", download);

            Assert.Equal("new", File.ReadAllText(program + "QuavoDex.dll"));
            Assert.Equal("cup", File.ReadAllText(program + "Music.txt"));
            // The download folder keeps its file, so mode 0 copies rather than moves.
            Assert.Equal("new", File.ReadAllText(download + "QuavoDex.dll"));
        }

        [Fact]
        public void AFailedCopyStillStartsTheProgramAgain()
        {
            var program = ProgramFolder();
            var download = Folder("download");
            // A shell script stands in for the program. When run, it writes started.txt next to
            // itself, and it is marked executable so it can be started.
            File.WriteAllText(program + "QuavoDex.exe", "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n");
            File.SetUnixFileMode(program + "QuavoDex.exe", UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // A directory with the same name as an incoming file makes overwriting that file fail.
            Directory.CreateDirectory(program + "Locked.dll");
            File.WriteAllText(download + "Locked.dll", "new");

            Run(program, "0", download);

            // The restarted program can finish after Run returns, so this polls for up to five
            // seconds.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(program + "started.txt"), 5000));
        }

        [Fact]
        public void ModeOneCopiesTheProgramFolderOutToTheGivenFolder()
        {
            var program = ProgramFolder();
            // The target folder is not created here; mode 1 is expected to create it.
            var target = Path.Combine(root, "backup") + Path.DirectorySeparatorChar;
            File.WriteAllText(program + "QuavoDex.dll", "current");

            Run(program, "1", target);

            Assert.Equal("current", File.ReadAllText(target + "QuavoDex.dll"));
            // The updater's own files are copied along with the rest of the program folder.
            Assert.True(File.Exists(target + "MoveFiles.dll"));
            Assert.Equal("current", File.ReadAllText(program + "QuavoDex.dll"));
        }
    }
}
