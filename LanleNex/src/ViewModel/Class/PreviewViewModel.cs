/*
 * Shows a lesson's preview resources and opens them. On load each preview entry is wrapped in a
 * PreviewResourceModel. Open picks a viewer from the resource's Extension: audio and video go to
 * the media player screen; img, pdf and web go to the embedded web screen when both installer
 * checks pass, and otherwise to the default browser; every other type goes to the browser too.
 * After the first open of a resource the server is told, and a positive reply marks it as
 * previewed.
 */
using LanleNex.Controls;
using LanleNex.View.Class;
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WebApiServer.Model;
using static CommonUtility.EventTriggerUtility;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// 预习方式视图
    /// </summary>
    public class PreviewViewModel : Stylet.Screen
    {
        private Lesson lesson;
        private List<PreviewResourceModel> resources;

        /// <summary>
        /// 课时对象
        /// </summary>
        public Lesson Lesson
        {
            get => lesson;
            set
            {
                if (Equals(lesson, value))
                {
                    return;
                }

                lesson = value;
                this.OnPropertyChanged(nameof(Lesson));
            }
        }

        /// <summary>
        /// 预习资源
        /// </summary>
        public List<PreviewResourceModel> Resources
        {
            get => resources;
            set
            {
                if (Equals(resources, value))
                {
                    return;
                }

                resources = value;
                this.OnPropertyChanged(nameof(Resources));
            }
        }

        private WebPlayViewModel webPlayViewModel;

        /// <summary>
        /// 网页播放视图
        /// </summary>
        private WebPlayViewModel WebPlayVM
        {
            get => webPlayViewModel;
            set
            {
                if (Equals(webPlayViewModel, value))
                {
                    return;
                }

                webPlayViewModel = value;
                this.OnPropertyChanged(nameof(WebPlayVM));
            }
        }

        private MediaPlayViewModel mediaPlayViewModel;

        /// <summary>
        /// 视频播放视图
        /// </summary>
        private MediaPlayViewModel MediaPlayVM
        {
            get => mediaPlayViewModel;
            set
            {
                if (Equals(mediaPlayViewModel, value))
                {
                    return;
                }

                mediaPlayViewModel = value;
                this.OnPropertyChanged(nameof(MediaPlayVM));
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="webPlayVM">网页播放视图</param>
        /// <param name="mediaPlayVM">视频播放视图</param>
        public PreviewViewModel(WebPlayViewModel webPlayVM, MediaPlayViewModel mediaPlayVM)
        {
            WebPlayVM = webPlayVM;
            MediaPlayVM = mediaPlayVM;
        }

        /// <summary>
        /// 加载完成时触发事件
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (Lesson != null && Lesson.Preview != null && Lesson.Preview.previewList != null)
            {
                // The list is rebuilt only when the lesson has a preview list; otherwise Resources
                // keeps its earlier value, which Back sets to null.
                Resources = Lesson.Preview.previewList.Select(p => new PreviewResourceModel { Resource = p }).ToList();
            }
        }

        /// <summary>
        /// 关闭预习视图
        /// </summary>
        public void CloseView()
        {
            // Forces a full garbage collection when the view closes.
            GC.Collect();
        }

        /// <summary>
        /// 打开预习方式资源
        /// </summary>
        /// <param name="resource">预习方式资源</param>
        public async void Open(PreviewResourceModel resource)
        {
            // Extensions are compared exactly and case-sensitively, so a value such as "Video"
            // falls through to the browser branch.
            if ("audio".Equals(resource.Resource.Extension) || "video".Equals(resource.Resource.Extension))
            {
                OpenMediaFile(resource);
            }
            else if ("img".Equals(resource.Resource.Extension) || "pdf".Equals(resource.Resource.Extension) || "web".Equals(resource.Resource.Extension))
            {
                // The embedded viewer is used only when both installer checks report installed;
                // otherwise the same file opens in the default browser.
                if (Controls.MicrosoftEdgeWebView2Installer.IsInstalled && Controls.NetFrameworkInstaller.IsInstalled)
                {
                    OpenWebFile(resource);
                }
                else
                {
                    OpenFileWhitDefaultWebBrowser(resource);
                }
            }
            else
            {
                OpenFileWhitDefaultWebBrowser(resource);
            }

            // The server call happens after the viewer opens, so a slow or failed reply does not
            // hold up navigation.
            if (!resource.HasOpened)
            {
                var response = await WebApiServer.LearnServer.Server.SaveStudentPreview(resource.Resource.lessonId, resource.Resource.lessonResourceId);
                // HasOpened is set only when the reply has code 1 and data true; on any other
                // reply it stays false and the next open reports again.
                if (response != null && response.code == 1 && response.data)
                {
                    resource.HasOpened = true;
                }
            }
        }

        /// <summary>
        /// 使用默认web浏览器打开文件
        /// </summary>
        /// <param name="resource">预习资源</param>
        private void OpenFileWhitDefaultWebBrowser(PreviewResourceModel resource)
        {
            try
            {
                // Only absolute http or https addresses are handed to the shell; the shell opens
                // them in the default browser.
                if (Uri.TryCreate(resource.Resource.resourcePath, UriKind.Absolute, out var uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
                }
                else
                {
                    // Other paths are logged with a UriFormatException that carries the path, and
                    // nothing is launched.
                    LogUtility.Error("浏览器打开文件失败", new UriFormatException(resource.Resource.resourcePath));
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("浏览器打开文件失败", ex);
            }
        }

        /// <summary>
        /// 打开网页文件
        /// </summary>
        /// <param name="resource">预习资源</param>
        private void OpenWebFile(PreviewResourceModel resource)
        {
            // Address and title are set before activation, so the web screen has them when it
            // becomes active.
            WebPlayVM.Address = resource.Resource.resourcePath;
            WebPlayVM.Title = resource.Resource.resourceName;
            ShellViewModel.Shell.ActivateItem(WebPlayVM);
        }

        /// <summary>
        /// 打开视频文件
        /// </summary>
        /// <param name="resource">预习资源</param>
        private void OpenMediaFile(PreviewResourceModel resource)
        {
            // The media screen is given a one-item list built from the resource's name and path.
            MediaPlayVM.Files = new List<MediaOnLineFile> { new MediaOnLineFile { Name = resource.Resource.resourceName, Url = resource.Resource.resourcePath } };
            ShellViewModel.Shell.ActivateItem(MediaPlayVM);
        }

        /// <summary>
        /// 关闭视图
        /// </summary>
        public void Back()
        {
            // Clearing the list means the next load shows only the new lesson's resources, or none
            // if that lesson has no preview list.
            Resources = null;
            ShellViewModel.Shell.GoList();
        }
    }

    /// <summary>
    /// 预习方式资源
    /// </summary>
    public class PreviewResourceModel : Stylet.PropertyChangedBase
    {
        private PreviewResource resource;

        /// <summary>
        /// 预习方式资源
        /// </summary>
        public PreviewResource Resource
        {
            get => resource;
            set
            {
                if (Equals(resource, value))
                {
                    return;
                }

                resource = value;
                // HasOpened is derived from the resource, so replacing the resource also changes
                // it.
                NotifyOfPropertyChange(nameof(HasOpened));
                NotifyOfPropertyChange(nameof(Resource));
            }
        }

        /// <summary>
        /// 是否已预览
        /// </summary>
        public bool HasOpened
        {
            get
            {
                // Previewed means the resource's previewed field equals 1; a null resource counts
                // as not previewed.
                return Resource != null && Resource.previewed == 1;
            }
            set
            {
                if (HasOpened == value)
                {
                    return;
                }

                // Without a resource nothing is stored, so setting true still leaves the getter
                // false, although the change is raised.
                if (Resource != null)
                {
                    Resource.previewed = value ? 1 : 0;
                }
                NotifyOfPropertyChange(nameof(HasOpened));
            }
        }
    }
}
