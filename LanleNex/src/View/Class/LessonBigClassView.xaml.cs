/*
 * Hosts the big-class lesson screen: one video slot, a chat log and a popup tied to the shell
 * window. The popup opens on Loaded and closes on Unloaded. While loaded, the view follows the
 * shell window's moves so the popup can be repositioned. Chat lines and enter/leave notices are
 * appended straight to the chatmsg document. None of the methods use the dispatcher, so callers
 * must already be on the UI thread.
 */
namespace LanleNex.View.Class
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using LanleNex.ViewModel;
    using Stylet;
    using Theme.Controls;
    /// <summary>
    /// LessonBigClassView.xaml 的交互逻辑
    /// </summary>
    public partial class LessonBigClassView : UserControl
    {
        /// <summary>
        /// These brushes are static, so every instance of the view shares them.
        /// </summary>
        private static readonly Brush MessageUserForeground = new SolidColorBrush(Color.FromArgb(255, 81, 56, 38));

        private static readonly Brush UserUpdateForeground = new SolidColorBrush(Color.FromArgb(255, 180, 183, 220));

        public LessonBigClassView()
        {
            this.InitializeComponent();

            UIElement window = ShellViewModel.Shell.View;
            // If the shell view is not a Window, none of these handlers are attached and this code
            // never opens the popup. Each Loaded subscription is matched by an Unsubscribe on
            // Unloaded, so reloading the view does not stack handlers.
            if (window is Window w)
            {
                this.Loaded += (sender, e) =>
                {
                    this.popup.IsOpen = true;
                    w.LocationChanged += this.Window_LocationChanged;
                };
                this.Unloaded += (sender, e) =>
                {
                    this.popup.IsOpen = false;
                    w.LocationChanged -= this.Window_LocationChanged;
                };
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            PopupHelper.ResetLocation(this.popup);
        }

        #region 没找到拖动结束的地方，用动态显示解决

        private void popup_Opened(object sender, EventArgs e)
        {
            if (sender is Visual frameworkElement)
            {
                PopupHelper.SetNotTop(frameworkElement);
            }
        }
        #endregion
        /// <summary>
        /// 设置视频显示
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetVideo(FrameworkElement frameworkElement)
        {
            // The same element again is a no-op. Any other call first empties the slot.
            if (this.viewpanel.Child == frameworkElement)
            {
                return;
            }

            if (this.viewpanel.Child != null)
            {
                this.viewpanel.Child = null;
            }

            // An element that already has a parent is skipped, which leaves the slot empty. The
            // size is set to 1920 by 1080 before the element is attached.
            if (frameworkElement != null && frameworkElement.Parent == null)
            {
                frameworkElement.Width = 1920;
                frameworkElement.Height = 1080;
                this.viewpanel.Child = frameworkElement;
            }
        }

        /// <summary>
        /// 直接将聊天文本添加到界面
        /// </summary>
        /// <param name="user"></param>
        /// <param name="message"></param>
        public void ShowMessage(string user, string message)
        {
            // The result is one paragraph, for example user "Ann" and message "hi" gives "Ann：hi",
            // with the name in brown bold and the text in black bold. ScrollToEnd keeps the newest
            // line visible.
            var boldUser = new Bold() { Foreground = MessageUserForeground };
            boldUser.Inlines.Add(new Run(user + "："));

            var boldMsg = new Bold() { Foreground = Brushes.Black };
            boldMsg.Inlines.Add(new Run(message));

            var span = new Span();
            span.Inlines.Add(boldUser);
            span.Inlines.Add(boldMsg);

            var paragraph = new Paragraph();
            paragraph.Inlines.Add(span);

            this.chatmsg.Document.Blocks.Add(paragraph);
            this.chatmsg.ScrollToEnd();
        }

        /// <summary>
        /// 直接将进入离开文本添加到界面
        /// </summary>
        /// <param name="userNames"></param>
        /// <param name="isEnter"></param>
        public async void ShowUserEnterOrLeave(string userNames, bool isEnter)
        {
            // If the resource is missing or is not a string, nothing is shown.
            object rstobj = App.Current.Resources[isEnter ? "StrChatEnterRoom" : "StrChatLeaveRoom"];
            if (rstobj != null && rstobj is string rstStr)
            {
                // 系统消息，还要能单独删除
                Paragraph paragraph = new Paragraph() { Foreground = UserUpdateForeground };
                // For example "Ann" entering gives "Ann：" followed by the StrChatEnterRoom text.
                paragraph.Inlines.Add(userNames + "：" + rstStr);

                this.chatmsg.Document.Blocks.Add(paragraph);
                this.chatmsg.ScrollToEnd();
                // The notice is removed about two seconds after it is added. Messages added in the
                // meantime stay, and the log scrolls to the end again.
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(2));
                this.chatmsg.Document.Blocks.Remove(paragraph);
                this.chatmsg.ScrollToEnd();
            }
        }
    }
}
