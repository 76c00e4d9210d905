/*
 * View model for the feedback form, which collects a message and at most five image paths. Submit
 * uploads the images first: it gets upload access from the learning server, sends the files to
 * object storage, and joins the returned strings with commas into the request. It then sends a
 * FeedbackRequest; on success Cancel clears the form and returns to the list. The
 * CanSelectLocalFile and CanSubmit guards are derived values, so each method that changes the
 * images or the message raises them by hand.
 */
using LanleNex.Configuration.Language;
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static System.Environment;
using Stylet;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Controls;
using WebApiServer.Model;
using LanleNex.Configuration;
using Microsoft.Win32;

namespace LanleNex.ViewModel.AppConfig
{
    public class FeedbackViewModel : Screen
    {
        /// <summary>
        /// Limit on attached images, enforced by both the selection guard and the add loop.
        /// </summary>
        private const int ImageMaxCount = 5;
        private ObservableCollection<string> images = new ObservableCollection<string>();

        private string feedbackMessage;

        public string FeedbackMessage
        {
            get => feedbackMessage;
            set
            {
                if (string.Equals(feedbackMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                feedbackMessage = value;
                // The submit guard depends on the message, so it is refreshed with every edit.
                this.OnPropertyChanged(nameof(CanSubmit));
                this.OnPropertyChanged(nameof(FeedbackMessage));
            }
        }

        public ObservableCollection<string> Images
        {
            get => images;
            set
            {
                if (Equals(images, value))
                {
                    return;
                }

                images = value;
                this.OnPropertyChanged(nameof(CanSelectLocalFile));
                this.OnPropertyChanged(nameof(CanSubmit));
                this.OnPropertyChanged(nameof(Images));
            }
        }

        /// <summary>
        /// 加载完成触发操作
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        /// <summary>
        /// 是否能选择文件
        /// </summary>
        public bool CanSelectLocalFile => Images == null || Images.Count < ImageMaxCount;

        /// <summary>
        /// 选择本地文件
        /// </summary>
        public void SelectLocalFile()
        {
            var title = LanguageConfiguration.GetStringResource("StrFile");
            // The file filter label starts with the localized title, and only jpg, jpeg and png
            // files are offered.
            var dialog = new OpenFileDialog
            {
                Title = title,
                Filter = $"{title}Image|*.jpg;*.jpeg;*.png;",
                Multiselect = true
            };
            if (dialog.ShowDialog() == true)
            {
                var files = dialog.FileNames;
                if (Images == null)
                {
                    Images = new ObservableCollection<string>();
                }
                foreach (var item in files)
                {
                    // A path that is already attached is removed and added again, which moves it
                    // to the end instead of duplicating it.
                    if (Images.Contains(item))
                    {
                        Images.Remove(item);
                    }

                    Images.Add(item);
                    // Stops once the limit is reached: with three images attached and four picked,
                    // the first two are added and the other two are dropped.
                    if (Images.Count >= ImageMaxCount)
                    {
                        break;
                    }
                }
                // The collection reports its own changes, but the computed guards do not, so they
                // are raised here.
                OnPropertyChanged(nameof(CanSelectLocalFile));
                OnPropertyChanged(nameof(CanSubmit));
            }
        }

        public void RemoveFile(string path)
        {
            if (Images != null && Images.Contains(path))
            {
                Images.Remove(path);
                OnPropertyChanged(nameof(CanSelectLocalFile));
                OnPropertyChanged(nameof(CanSubmit));
            }
        }

        /// <summary>
        /// Submit is allowed with at least one image or a non-empty message, so either one alone is
        /// enough.
        /// </summary>
        public bool CanSubmit => (Images != null && Images.Count > 0) || !string.IsNullOrEmpty(FeedbackMessage);

        /// <summary>
        /// 提交反馈意见
        /// </summary>
        public async void Submit()
        {
            try
            {
                // The loading flag is cleared in finally, so it is reset on the early returns and
                // on exceptions as well.
                ShellViewModel.Shell.IsLoading = true;
                StringBuilder imagesStr = new StringBuilder();
                // With no images the upload step is skipped and the request carries an empty
                // images string.
                if (Images != null && Images.Count > 0)
                {
                    //获取上传阿里云OSS的权限信息
                    var accessResponse = await WebApiServer.LearnServer.Server.GetFeedbackAccess();
                    // Without upload access nothing is uploaded or saved; an error message is
                    // shown and Submit stops.
                    if (accessResponse == null)
                    {
                        ShellViewModel.Shell.ShowErrorMessageNoWait("StrGetOSSServerInfoFail");
                        return;
                    }

                    //上传文件到阿里云OSS
                    var result = await WebApiServer.AliOSSServer.Server.UploadFiles(accessResponse, Images.ToArray());
                    // Each returned entry gets a trailing comma, and the comma after the last one
                    // is trimmed when the request is built, for example "a,b," becomes "a,b".
                    if (result != null && result.Length > 0)
                    {
                        foreach (var image in result)
                        {
                            imagesStr.Append(image);
                            imagesStr.Append(",");
                        }
                    }
                    else
                    {
                        ShellViewModel.Shell.ShowErrorMessageNoWait("StrUploadOSSFail");
                        return;
                    }
                }

                //保存反馈意见
                var request = new FeedbackRequest
                {
                    area = RegionInfo.CurrentRegion.EnglishName,
                    client = "AiChinese",
                    clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    content = FeedbackMessage,
                    images = imagesStr.ToString().TrimEnd(','),
                    device = OSVersion.VersionString,
                };
                // The request carries the region name, the executing assembly version and the OS
                // version string.
                var response = await WebApiServer.LearnServer.Server.SaveFeedback(request);
                // Success is only a non-null response with code 1; anything else shows the server
                // error message.
                if (response != null && response.code == 1)
                {
                    // The form is cleared and the view leaves before the success message is shown.
                    Cancel();
                    ShellViewModel.Shell.ShowErrorMessageNoWait("StrFeedbackSuccess");
                    return;
                }

                ShellViewModel.Shell.ShowErrorMessageNoWait("StrSysServerError");
            }
            catch (Exception ex)
            {
                LogUtility.Error("保存意见反馈异常", ex);
                ShellViewModel.Shell.ShowErrorMessageNoWait("StrSysServerError");
            }
            finally
            {
                ShellViewModel.Shell.IsLoading = false;
            }
        }

        /// <summary>
        /// 取消反馈
        /// </summary>
        public void Cancel()
        {
            FeedbackMessage = string.Empty;
            // The list is cleared in place instead of replaced, so the bound collection stays the
            // same object.
            Images.Clear();
            OnPropertyChanged(nameof(CanSelectLocalFile));
            OnPropertyChanged(nameof(CanSubmit));
            Back();
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            ShellViewModel.Shell.GoList();
        }
    }
}
