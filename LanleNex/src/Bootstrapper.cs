/*
 * Starts the application. It sets TLS and popup alignment, loads language resources, and redirects
 * and prunes logs. It then creates the main window and asks the update check whether an update
 * dialog must come before login. A successful login creates both video servers with one shared
 * monthly log folder. It then reconciles saved device ids with the detected devices and saves the
 * config. Only after that do the base launch and LibVLC initialisation run. Static helpers send
 * periodic zero-distance mouse moves.
 */
using LanleNex.Configuration;
using LanleNex.Configuration.Language;
using CommonUtility.WinAPI;
using IStreamCommunication;
using LibVLCSharp.Shared;
using Stylet;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LanleNex.ViewModel;
using LanleNex.ViewModel.AppConfig;
using CommonUtility;
using Theme.Controls;
using LanleNex.Controls;

namespace LanleNex
{
    public class Bootstrapper : Bootstrapper<ShellViewModel>
    {
        /// <summary>
        /// 新线同学网络视频
        /// </summary>
        public static PELDAREL.Server XYServer { get; private set; }
        /// <summary>
        /// Zego网络视频
        /// </summary>
        public static Mirivan.Server MirivanServer { get; private set; }

        protected override void OnStart()
        {
            base.OnStart();
            // Assignment replaces the allowed protocol set; it runs before any request so later
            // HTTPS calls use TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            Theme.Controls.PopupHelper.SetAlignment();
        }
        protected override async void Launch()
        {
            LanguageConfiguration.LanguageConfig.ReloadResource();

            //清理日志
            LogUtility.ClearLog("DALVIDEX", "AiChinese", 1);
            IViewManager viewManager = (IViewManager)GetInstance(typeof(IViewManager));
            IWindowManager windowManager = (IWindowManager)GetInstance(typeof(IWindowManager));
            Application.MainWindow = (Window)viewManager.CreateAndBindViewForModelIfNecessary(RootViewModel);
            var list = await UpdatingViewModel.CompareVersion();
            // A non-null empty list goes straight to login. A null list and a non-empty list both
            // open the update dialog with that list.
            if (list != null && list.Count <= 0)
            {
                GoLogin(windowManager);
            }
            else
            {
                UpdatingViewModel updating = Container.Get<UpdatingViewModel>();
                updating.UpdateProjects = list;
                // ShowDialog returns bool?, and only false leads to login; true and null both shut
                // the application down.
                if (windowManager.ShowDialog(updating) == false)
                {
                    GoLogin(windowManager);
                }
                else
                {
                    this.Application.Shutdown();
                }
            }
        }

        void GoLogin(IWindowManager windowManager)
        {
            try
            {
                LogUtility.Info($"程序版本号：{Assembly.GetExecutingAssembly().GetName().Version.ToString()}");
                // WebView2 is initialised only when both its runtime and the framework are
                // present. Any failure is logged and startup continues without it.
                if (MicrosoftEdgeWebView2Installer.IsInstalled && NetFrameworkInstaller.IsInstalled)
                {
                    string dir = AppConfiguration.MyAppDataDirectory + "WebView2";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    Theme.Controls.WebView.Init(dir);
                }
            }
            catch (System.Exception ex)
            {
                LogUtility.Error("初始化WebView2异常：", ex);
            }

            // Not awaited: this async void method resumes 5 seconds later while the login dialog
            // is open.
            DeleteTempDirectory();

            if (windowManager.ShowDialog(Container.Get<LoginViewModel>()) == true)
            {
                // App data folder, then Log, then a six-digit year-and-month folder; both servers
                // Init with this same path.
                string dir = AppConfiguration.MyAppDataDirectory + "Log\\" + DateTime.Now.ToString("yyyyMM");
                XYServer = new PELDAREL.Server();
                XYServer.Init(dir);
                MirivanServer = new Mirivan.Server();
                MirivanServer.Init(dir);

                // Device lists come only from XYServer, and the chosen ids are written to the
                // shared config.
                Device[] camera = XYServer.GetCameraDevices();
                Device[] speaker = XYServer.GetSpeakerDevices();
                Device[] microphone = XYServer.GetAudioDevices();

                // Rule, repeated for speaker and microphone: exactly one device is always chosen.
                // A null list, nothing saved, or a saved id that is not listed clears the choice;
                // otherwise the saved id stays. Example: zero devices with a saved id makes
                // FirstOrDefault return null, so the id is cleared. Two devices whose second id is
                // saved keep it.
                if (camera != null && camera.Length == 1)
                {
                    AppConfiguration.AppConfig.Config.Devices.Camera = camera[0].Id;
                }
                else if (camera == null || string.IsNullOrEmpty(AppConfiguration.AppConfig.Config.Devices.Camera) || camera.FirstOrDefault(p => AppConfiguration.AppConfig.Config.Devices.Camera.Equals(p.Id)) == null)
                {
                    AppConfiguration.AppConfig.Config.Devices.Camera = string.Empty;
                }

                if (speaker != null && speaker.Length == 1)
                {
                    AppConfiguration.AppConfig.Config.Devices.Speaker = speaker[0].Id;
                }
                else if (speaker == null || string.IsNullOrEmpty(AppConfiguration.AppConfig.Config.Devices.Speaker) || speaker.FirstOrDefault(p => AppConfiguration.AppConfig.Config.Devices.Speaker.Equals(p.Id)) == null)
                {
                    AppConfiguration.AppConfig.Config.Devices.Speaker = string.Empty;
                }

                if (microphone != null && microphone.Length == 1)
                {
                    AppConfiguration.AppConfig.Config.Devices.Microphone = microphone[0].Id;
                }
                else if (microphone == null || string.IsNullOrEmpty(AppConfiguration.AppConfig.Config.Devices.Microphone) || microphone.FirstOrDefault(p => AppConfiguration.AppConfig.Config.Devices.Microphone.Equals(p.Id)) == null)
                {
                    AppConfiguration.AppConfig.Config.Devices.Microphone = string.Empty;
                }

                // Persists the reconciled ids, whether or not they changed.
                AppConfiguration.AppConfig.Save();

                // The root view is shown only after a successful login; LibVLC's core is then
                // initialised for later media playback.
                base.Launch();
                Core.Initialize();
                GC.Collect();
            }
            else
            {
                this.Application.Shutdown();
            }
        }

        private async void DeleteTempDirectory()
        {
            // Deferred 5 seconds, so this does not slow the appearance of the login dialog.
            await Task.Delay(TimeSpan.FromSeconds(5));

            try
            {
                #region 清除临时文件
                GC.Collect();
                if (Directory.Exists(AppConfiguration.LocalTempDirectory))
                {
                    Directory.Delete(AppConfiguration.LocalTempDirectory, true);
                }

                //清除昨天之前的学生作业录音缓存文件
                if (Directory.Exists(AppConfiguration.HomeWorkAudioTempDirectory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(AppConfiguration.HomeWorkAudioTempDirectory);
                    DirectoryInfo[] folders = directoryInfo.GetDirectories();
                    // Cutoff is midnight of yesterday. Folders named with a parseable date earlier
                    // than that are deleted, so today's and yesterday's folders stay, and names
                    // that are not dates are never touched.
                    DateTime dateTime = DateTime.Now.Date.AddDays(-1);
                    foreach (var folder in folders)
                    {
                        if (DateTime.TryParse(folder.Name, out DateTime dt) && dt < dateTime)
                        {
                            folder.Delete(true);
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A failure aborts the remaining cleanup and is logged; catching here matters
                // because exceptions escaping an async void method reach the dispatcher unhandled.
                LogUtility.Error("删除临时文件夹失败：", ex);
            }
        }

        public override void Dispose()
        {
            // Both servers are null until login succeeds, hence the null-conditional calls.
            XYServer?.Dispose();
            MirivanServer?.Dispose();
            base.Dispose();
        }

        static bool BeginMouseMove = false;
        public async static void StartMouseMove()
        {
            BeginMouseMove = true;
            // Task.Run keeps the 20-second sleeps off the UI thread.
            await Task.Run(() =>
            {
                // Each pass sleeps 20 seconds, then sends a zero-offset move. Stop takes effect
                // only after the current sleep, and that pass still sends its move.
                while (BeginMouseMove)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(20));
                        User32.mouse_event(User32.MOUSEEVENTF.MOUSEEVENTF_MOVE, 0, 0, 0, 0);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }
        public static void StopMouseMove()
        {
            BeginMouseMove = false;
        }
    }
}
