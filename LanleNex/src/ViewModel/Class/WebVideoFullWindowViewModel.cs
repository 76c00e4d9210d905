/*
 * Full-window player for a video stream address. When the view loads it closes at once if the
 * address is empty; otherwise it initialises the view's player and calls RefreshWebVideo. Refresh
 * polls the address every 5 seconds until it answers OK, then starts playback. A watch loop then
 * polls every 10 seconds while the screen is active, and on a non-OK answer or an error it stops
 * the player and starts the refresh cycle again. The testing flag links the two loops, and OnClose
 * clears it to end a pending poll.
 */
using LanleNex.Controls;
using LanleNex.View.Class;
using CommonUtility;
using System;
using System.Net.Http;
using System.Windows;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// 静态播放窗口
    /// </summary>
    public class WebVideoFullWindowViewModel : Stylet.Screen
    {
        private string webVideoPath;
        /// <summary>
        /// 视频流媒体路径
        /// </summary>
        public string WebVideoPath
        {
            get => webVideoPath;
            set
            {
                if (string.Equals(webVideoPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                webVideoPath = value;
                this.OnPropertyChanged(nameof(WebVideoPath));
            }
        }

        private bool isPlaying;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get => isPlaying;
            private set
            {
                if (isPlaying == value)
                {
                    return;
                }

                isPlaying = value;
                this.OnPropertyChanged(nameof(IsPlaying));
            }
        }

        private WebVideoFullWindowView WebVideoFullWindow;
        protected override void OnViewLoaded()
        {
            // Reset before anything else, so a reopened window does not report playback from its
            // earlier session.
            IsPlaying = false;
            base.OnViewLoaded();
            if (string.IsNullOrEmpty(WebVideoPath))
            {
                Close();
                return;
            }
            if (base.View is WebVideoFullWindowView view)
            {
                WebVideoFullWindow = view;
                view.InitPlayer();
            }

            RefreshWebVideo();
        }

        /// <summary>
        /// While true, WebVideoPathTest keeps polling; RefreshWebVideo sets it and OnClose clears
        /// it.
        /// </summary>
        private bool testing = false;
        private async System.Threading.Tasks.Task<bool> WebVideoPathTest()
        {
            var httpClient = new HttpClient();
            try
            {
                // Each pass makes one request; a thrown error or a non-OK status waits 5 seconds
                // and tries again, so an unreachable address is retried until testing is cleared.
                while (testing)
                {
                    HttpResponseMessage response;
                    try
                    {
                        response = await httpClient.GetAsync(WebVideoPath);
                    }
                    catch (Exception ex)
                    {
                        LogUtility.Error(ex);
                        //等待5s五继续检测
                        await System.Threading.Tasks.Task.Delay(5000);
                        continue;
                    }
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // After an OK answer the body is read and the method waits another 5
                        // seconds, so playback starts at least 5 seconds after the first OK.
                        await response.Content.ReadAsStringAsync();
                        await System.Threading.Tasks.Task.Delay(5000);
                        return true;
                    }
                    else
                    {
                        //等待5s五继续检测
                        await System.Threading.Tasks.Task.Delay(5000);
                        continue;
                    }
                }
                // Reached only when testing was cleared, for example by OnClose, and tells the
                // caller not to start playback.
                return false;
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);

                return false;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// 监听视频流地址状态
        /// </summary>
        private async void WebVideoPathWatch()
        {
            var httpClient = new HttpClient();
            try
            {
                System.Net.HttpStatusCode status = System.Net.HttpStatusCode.OK;
                // The loop ends when the screen is no longer active or the last answer was not OK.
                while (IsActive && status == System.Net.HttpStatusCode.OK)
                {
                    var response = await httpClient.GetAsync(WebVideoPath);
                    status = response.StatusCode;
                    if (status == System.Net.HttpStatusCode.OK)
                    {
                        await System.Threading.Tasks.Task.Delay(10 * 1000);
                        continue;
                    }
                    else
                    {
                        // IsPlaying takes whatever Stop returns, and the refresh cycle then waits
                        // for the stream to answer OK again.
                        IsPlaying = WebVideoFullWindow.Stop();
                        RefreshWebVideo();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error(ex);
                // The player is restarted after an error only while the screen is still active, so
                // a closed window is not reopened.
                if (IsActive)
                {
                    IsPlaying = WebVideoFullWindow.Stop();
                    RefreshWebVideo();
                }
            }
            finally
            {
                httpClient.Dispose();
            }
        }

        /// <summary>
        /// 刷新视频
        /// </summary>
        public async void RefreshWebVideo()
        {
            // Set before polling so WebVideoPathTest enters its loop.
            testing = true;
            if (await WebVideoPathTest())
            {
                IsPlaying = WebVideoFullWindow.Start(WebVideoPath);
            }
            // The watch runs even when the test returned false; after a close the screen is
            // inactive, so the watch loop exits at once.
            testing = false;
            WebVideoPathWatch();
        }

        /// <summary>
        /// 重写关闭方法
        /// </summary>
        protected override void OnClose()
        {
            // Clearing testing makes a pending WebVideoPathTest return false after its current
            // wait, so playback is not started after closing.
            testing = false;
            IsPlaying = false;
            base.OnClose();
        }

        /// <summary>
        /// 关闭视图
        /// </summary>
        public void Close()
        {
            // The close request goes through the application dispatcher so RequestClose runs on
            // the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RequestClose(true);
            });
        }
    }
}
