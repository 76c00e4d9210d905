/*
 * Updates the application by comparing a local version list, read from an XML file, with a version
 * list downloaded from the server, and keeping the server projects that are missing locally or
 * newer. When the view loads, an update starts right away if no local list is loaded yet or if a
 * local project is below a pending project's mandatory version; otherwise it waits for Update or
 * Skip. Downloads run one at a time on a single WebClient, with each completion handler starting
 * the next one. After the last download, .exe packages are run and .zip packages are extracted
 * beside them, then the server list is saved to the temp folder and a MoveFiles.exe helper is
 * started while the dialog closes. Message also acts as the error channel, because a non-empty
 * message clears IsUpdating.
 */
using LanleNex.Configuration;
using CommonUtility;
using Stylet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace LanleNex.ViewModel.AppConfig
{
    public class UpdatingViewModel : Screen
    {
        /// <summary>
        /// Projects to download. Update fills this from CompareVersion only when it is still null,
        /// so a list assigned from outside before loading is used as is.
        /// </summary>
        private List<Project> _updateProjects;
        public List<Project> UpdateProjects
        {
            get { return _updateProjects; }
            set
            {
                if (Equals(_updateProjects, value))
                {
                    return;
                }

                _updateProjects = value;
                OnPropertyChanged();
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;
                OnPropertyChanged();
                // A null or empty message means work is in progress; any error text sets
                // IsUpdating to false. For example, the first assignment of string.Empty differs
                // from the initial null, so IsUpdating becomes true.
                IsUpdating = string.IsNullOrEmpty(value);
            }
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // LocalProjects is static and null until a local version file has been read, so this
            // case starts the full update at once.
            if (LocalProjects == null)
            {
                Update();
            }
            else if (UpdateProjects != null && UpdateProjects.Count > 0)
            {
                foreach (var item in UpdateProjects)
                {
                    // Only projects that have both a mandatory version and a package name can
                    // force an update; the rest leave the dialog waiting for the user.
                    if (item.MandatoryVersion == null || string.IsNullOrEmpty(item.PackageName))
                    {
                        continue;
                    }

                    Project localProject = LocalProjects.FirstOrDefault(p => item.PackageName.Equals(p.PackageName));
                    // For example, a local version of 1.2 against a mandatory 1.5 forces the
                    // update, while a project with no local entry does not.
                    if (localProject != null && localProject.Version < item.MandatoryVersion)
                    {
                        Update();
                        // One forcing project is enough, because Update downloads the whole
                        // UpdateProjects list.
                        return;
                    }
                }
            }
        }

        public void Skip()
        {
            RequestClose(false);
        }

        private bool _isUpdating;
        public bool IsUpdating
        {
            get
            {
                return _isUpdating;
            }
            set
            {
                if (_isUpdating == value)
                {
                    return;
                }

                _isUpdating = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CompareVersion returning null means the server list could not be read, and that is
        /// reported through Message.
        /// </summary>
        public async void Update()
        {
            if (UpdateProjects == null)
            {
                UpdateProjects = await CompareVersion();
                if (UpdateProjects == null)
                {
                    Message = "Server Error,Check Network Please!";
                    return;
                }
            }

            // DownloadPackage is async void and returns at its first await, so Update finishes
            // before the downloads do.
            DownloadPackage(UpdateProjects);
        }


        /// <summary>
        /// 开始下载更新包
        /// </summary>
        /// <param name="projects"></param>
        private async void DownloadPackage(List<Project> projects)
        {
            Message = string.Empty;
            await Task.Run(() =>
            {
                try
                {
                    if (projects == null || projects.Count <= 0)
                    {
                        return;
                    }

                    // The millisecond timestamp gives each run its own folder, and the trailing
                    // backslash lets file names be appended directly.
                    string tempdirectory = AppConfiguration.LocalTempDirectory + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "\\";
                    if (!Directory.Exists(tempdirectory))
                    {
                        Directory.CreateDirectory(tempdirectory);
                    }

                    using (WebClient client = new WebClient())
                    {
                        // Shared by both event handlers and the starting loop; it always points at
                        // the project currently downloading.
                        int index = 0;
                        client.DownloadFileCompleted += async (sender, e) =>
                        {
                            // A failed or cancelled download ends the chain: later projects are
                            // not started and AfterDownloaded is not reached.
                            if (e.Error != null || e.Cancelled)
                            {
                                Message = "Download Fail:" + (e.Error != null ? e.Error.Message : "Cancelled");
                                return;
                            }

                            //wait the async operation complete to start next download
                            while (client.IsBusy)
                            {
                                await Task.Delay(1000);
                            }

                            // Status codes used here: 1 while downloading, 2 when downloaded, 3
                            // while installing, 4 once installation was attempted or the file was
                            // skipped.
                            projects[index].Status = 2;
                            index++;
                            if (index >= projects.Count)
                            {
                                client.Dispose();
                                AfterDownloaded(projects, tempdirectory);
                                return;
                            }

                            // Projects without a DownloadUrl are skipped by advancing index until
                            // one starts; if none remain, the work finishes the same way as after
                            // the last download.
                            while (!DownloadProject(client, projects[index], tempdirectory))
                            {
                                index++;
                                if (index >= projects.Count)
                                {
                                    client.Dispose();
                                    AfterDownloaded(projects, tempdirectory);
                                    return;
                                }
                            }
                        };

                        client.DownloadProgressChanged += (sender, e) =>
                        {
                            // Progress always goes to the project at the shared index, which is
                            // the one currently downloading.
                            projects[index].Progress = e.ProgressPercentage;
                        };

                        // Starts the first download. If no project has a URL, the loop ends with
                        // nothing started, so no handler fires and AfterDownloaded is never
                        // called.
                        while (!DownloadProject(client, projects[index], tempdirectory))
                        {
                            index++;
                            if (index >= projects.Count)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures that happen while creating the folder or starting the first
                    // download.
                    Message = "Download Fail:" + ex.Message;
                }
            });
        }

        /// <summary>
        /// 下载项目更新包
        /// </summary>
        /// <param name="client"></param>
        /// <param name="project"></param>
        /// <param name="tempdirectory"></param>
        private bool DownloadProject(WebClient client, Project project, string tempdirectory)
        {
            // Returns false without touching the client, so the callers move on to the next
            // project.
            if (string.IsNullOrEmpty(project.DownloadUrl))
            {
                return false;
            }

            // The file name comes from the URL's last segment, so a URL ending in /pkg.zip is
            // saved as pkg.zip in the temp folder.
            project.LocalTempPath = tempdirectory + Path.GetFileName(project.DownloadUrl);
            if (File.Exists(project.LocalTempPath))
            {
                //如果已经存在先删除
                File.Delete(project.LocalTempPath);
            }

            // The call does not block; the completion and progress events drive everything after
            // it. Returning true means a download was started.
            client.DownloadFileAsync(new Uri(project.DownloadUrl), project.LocalTempPath);
            project.Status = 1;
            return true;
        }

        /// <summary>
        /// 启动自动更新
        /// </summary>
        /// <param name="projects"></param>
        /// <param name="tempdirectory"></param>
        private void AfterDownloaded(List<Project> projects, string tempdirectory)
        {
            if (UnZipFile(projects))
            {
                // Saves the full server list, not only the updated subset, as LocalVersion.xml
                // among the files to be moved.
                XmlUtility.SaveObjectToXmlFile(ServerProjects, tempdirectory + "LocalVersion.xml");
                string moveexe = tempdirectory + "MoveFiles.exe";
                string param;
                // If the packages supplied their own MoveFiles.exe, it runs from the temp folder
                // with mode "1" and the install directory. Otherwise the installed copy runs with
                // mode "0" and the temp folder. Both are also given QuavoDex.exe.
                if (!File.Exists(moveexe))
                {
                    moveexe = BaseConfiguration<LanleNex.Configuration.AppConfig>.BaseDirectory + "MoveFiles.exe";
                    param = "\"" + "0" + "\" \"" + tempdirectory + "\\" + "\" \"" + "QuavoDex.exe" + "\"";
                }
                else
                {
                    param = "\"" + "1" + "\" \"" + BaseConfiguration<LanleNex.Configuration.AppConfig>.BaseDirectory + "\\" + "\" \"" + "QuavoDex.exe" + "\"";
                }

                // This runs on the download completion callback rather than the UI thread, so
                // closing the screen and starting the helper are marshalled through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The dialog closes with true before the helper starts; a failure to start the
                    // helper is only logged.
                    RequestClose(true);
                    try
                    {
                        ProcessStartInfo info = new ProcessStartInfo(moveexe, param) { CreateNoWindow = true };
                        Process.Start(info);
                    }
                    catch (Exception ex)
                    {
                        LogUtility.Error("升级软件MoveFile.exe启动失败：", ex);
                    }
                });
            }
            else
            {
                // A non-empty message also sets IsUpdating back to false.
                Message = "Decompression Failed!";
            }
        }

        /// <summary>
        /// 安装更新包
        /// </summary>
        /// <param name="updateprojects"></param>
        /// <returns></returns>
        private bool UnZipFile(List<Project> updateprojects)
        {
            foreach (var project in updateprojects)
            {
                // Projects whose download never started have no LocalTempPath and are skipped.
                if (string.IsNullOrEmpty(project.LocalTempPath))
                {
                    continue;
                }

                project.Status = 3;
                // Installer packages are run and waited for. Their exit result is not checked, a
                // failure to start is only logged, and processing continues with the next project.
                if (project.LocalTempPath.ToLower().EndsWith(".exe"))
                {
                    try
                    {
                        System.Diagnostics.Process process = System.Diagnostics.Process.Start(project.LocalTempPath);
                        process.WaitForExit();
                        GC.Collect();
                        File.Delete(project.LocalTempPath);
                    }
                    catch (Exception e)
                    {
                        LogUtility.Error("升级文件运行失败", e);
                    }

                    continue;
                }

                // Files that are neither .exe nor .zip, or that are missing, are marked 4 and
                // skipped without failing the install.
                if (!project.LocalTempPath.ToLower().EndsWith(".zip") || !File.Exists(project.LocalTempPath))
                {
                    project.Status = 4;
                    continue;
                }

                ZipArchive openedArchive;
                try
                {
                    // An archive that cannot be opened aborts the whole install. Returning false
                    // makes AfterDownloaded report a decompression failure and skip the helper.
                    openedArchive = ZipFile.OpenRead(project.LocalTempPath);
                }
                catch (Exception openex)
                {
                    LogUtility.Error("UnZipFile 解压更新包异常", openex);
                    project.Status = 4;
                    return false;
                }

                using (ZipArchive archive = openedArchive)
                {
                    try
                    {
                        var zipentrys = archive.Entries;
                        // Files are extracted into the folder that holds the zip. The trailing
                        // separator keeps the prefix check below from matching a sibling folder:
                        // without it, C:\tmp\a would be a prefix of C:\tmp\ab\x.
                        var projectFileDirectory = Path.GetFullPath(Path.GetDirectoryName(project.LocalTempPath));
                        if (!projectFileDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            projectFileDirectory += Path.DirectorySeparatorChar;
                        }

                        for (int i = 0; i < zipentrys.Count; i++)
                        {
                            try
                            {
                                var entry = zipentrys[i];
                                // GetFullPath resolves .. segments, so an entry named ../x.dll
                                // gives a path outside the folder, which the prefix check then
                                // rejects.
                                string destination = Path.GetFullPath(Path.Combine(projectFileDirectory, entry.FullName));
                                // Directory entries are skipped, because the folders are created
                                // from each file's own path.
                                if (IsDirectory(entry))
                                {
                                    continue;
                                }

                                if (!destination.StartsWith(projectFileDirectory, StringComparison.OrdinalIgnoreCase))
                                {
                                    // This is thrown inside the per-entry try, so it is logged
                                    // there and fails the whole install.
                                    throw new InvalidDataException("Zip entry is outside the target directory: " + entry.FullName);
                                }

                                var directory = Path.GetDirectoryName(destination);
                                if (!Directory.Exists(directory))
                                {
                                    Directory.CreateDirectory(directory);
                                }

                                // Overwriting lets a later entry or package replace a file that
                                // was already extracted.
                                entry.ExtractToFile(destination, true);
                            }
                            catch (Exception entryex)
                            {
                                LogUtility.Error("UnZipFile 解压更新包异常", entryex);
                                return false;
                            }
                        }
                    }
                    finally
                    {
                        // Status 4 is set whether extraction succeeded or stopped early.
                        project.Status = 4;
                    }
                }

                GC.Collect();
                // The zip is deleted only after every entry has been extracted; an early return
                // leaves it in place.
                File.Delete(project.LocalTempPath);
            }

            // Also returns true when projects were skipped or an installer failed to start.
            return true;
        }

        public static bool IsDirectory(ZipArchiveEntry entry)
        {
            // Entries whose Name is empty and whose FullName ends in either separator count as
            // folders.
            return string.IsNullOrEmpty(entry.Name) && (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"));
        }

        /// <summary>
        /// Set only by a successful GetServerData, so a failed fetch leaves any earlier value
        /// unchanged.
        /// </summary>
        public static List<Project> ServerProjects { get; set; }

        /// <summary>
        /// For example, if the server has A at version 2 and B at version 1, and the local list has
        /// only A at version 1, both A and B are returned.
        /// </summary>
        public static async Task<List<Project>> CompareVersion()
        {
            if (LocalProjects == null)
            {
                // The local list is read only while LocalProjects is still null.
                GetLocalData();
            }

            await GetServerData();
            if (ServerProjects == null)
            {
                return null;
            }

            // With no local list, every server project counts as needing an update.
            if (LocalProjects == null || LocalProjects.Count <= 0)
            {
                return ServerProjects;
            }

            List<Project> needToUpdateProjects = new List<Project>();
            foreach (var item in ServerProjects)
            {
                // Local entries are matched by PackageName, and the first match wins.
                var localProject = LocalProjects.FirstOrDefault(p => p.PackageName.Equals(item.PackageName));
                if (localProject == null || localProject.Version < item.Version)
                {
                    needToUpdateProjects.Add(item);
                }
            }

            return needToUpdateProjects;
        }

        private static async Task GetServerData()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Any failure here, including a bad download or bad XML, is logged and leaves
                    // ServerProjects unchanged.
                    string content = await client.DownloadStringTaskAsync(ServerSetting.Rebase("https://updates.example/apps/release/win/QuavoDex.xml"));
                    if (string.IsNullOrEmpty(content))
                    {
                        return;
                    }

                    ServerProjects = XmlUtility.DeserializeToObject<List<Project>>(content);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("获取服务器更新信息失败", ex);
            }
        }

        private static List<Project> localProjects;
        public static List<Project> LocalProjects
        {
            get { return localProjects; }
            // Also picks the entry named QuavoDex as LocalMainProject. Assigning null leaves
            // LocalMainProject as it was.
            set
            {
                localProjects = value;
                if (value != null)
                {
                    LocalMainProject = value.FirstOrDefault(p => "QuavoDex".Equals(p.PackageName));

                }
            }
        }

        public static Project LocalMainProject
        {
            get;
            set;
        }

        private static void GetLocalData()
        {
            // A missing version file leaves LocalProjects null, so CompareVersion treats every
            // server project as an update.
            if (!File.Exists(AppConfiguration.LocalVersionFilePath))
            {
                return;
            }

            LocalProjects = XmlUtility.DeserializeToObject<List<Project>>(AppConfiguration.LocalVersionFilePath);
        }
    }
}
