using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace LanleNex.Tests
{
    public class MoveFilesTests
    {
        [Fact]
        public void ModeZeroCopiesTheDownloadedFolderOverTheProgramFolder()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var program = Path.Combine(root, "app") + Path.DirectorySeparatorChar;
            var download = Path.Combine(root, "download") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(download);
            Directory.CreateDirectory(program);
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "MoveFiles*"))
                File.Copy(file, program + Path.GetFileName(file));
            File.WriteAllText(program + "QuavoDex.dll", "old");
            File.WriteAllText(download + "QuavoDex.dll", "new");
            File.WriteAllText(download + "Music.txt", "cup");

            using var process = Process.Start("dotnet", new[] { program + "MoveFiles.dll", "0", download, "QuavoDex.exe" });
            Assert.True(process.WaitForExit(30000));

            Assert.Equal("new", File.ReadAllText(program + "QuavoDex.dll"));
            Assert.Equal("cup", File.ReadAllText(program + "Music.txt"));
            Assert.Equal("new", File.ReadAllText(download + "QuavoDex.dll"));
        }
    }
}
