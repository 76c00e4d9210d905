/*
 * Hosts the lesson screen with a teacher video grid and two popups, teacherviewpopup and
 * htmlpopup, kept in step with the shell window. The constructor subscribes to the shell window's
 * move, resize and state events. Unloaded removes those handlers and clears the teacher video.
 * When the window resizes or changes state, htmlpopup is resized to this control's size plus a
 * margin. Moves and resizes of the teacher view reset the popup locations.
 */
namespace LanleNex.View.Class
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using LanleNex.ViewModel;
    using Stylet;
    using Theme.Controls;
    /// <summary>
    /// LessonClassView.xaml 的交互逻辑
    /// </summary>
    public partial class LessonClassView : UserControl
    {
        public LessonClassView()
        {
            this.InitializeComponent();

            UIElement window = ShellViewModel.Shell.View;
            if (window is Window w)
            {
                // These handlers are attached once in the constructor, not on Loaded.
                w.LocationChanged += this.Window_LocationChanged;
                w.SizeChanged += this.Window_SizeChanged;
                w.StateChanged += this.Window_StateChanged;
                this.Unloaded += (sender, e) =>
                {
                    w.LocationChanged -= this.Window_LocationChanged;
                    w.SizeChanged -= this.Window_SizeChanged;
                    w.StateChanged -= this.Window_StateChanged;
                    // Clearing the video on unload detaches the element, so it can be placed in
                    // another view.
                    SetTeacherVideo(null);
                };
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.htmlpopup.IsOpen)
            {
                // The popup gets the control's size plus 18 in each direction, for example 800 by
                // 600 gives 818 by 618. The same sizing is used in Window_SizeChanged and
                // htmlpopup_Opened.
                PopupHelper.SetPopupSize(this.htmlpopup, this.ActualWidth + 18, this.ActualHeight + 18, this.Dispatcher);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.htmlpopup.IsOpen)
            {
                PopupHelper.SetPopupSize(this.htmlpopup, this.ActualWidth + 18, this.ActualHeight + 18, this.Dispatcher);
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The IsLoaded check skips moves that happen before the view is loaded.
            if (this.IsLoaded)
            {
                PopupHelper.ResetLocation(this.teacherviewpopup, this.htmlpopup);
            }
        }

        #region 设置POPUP的ZORDER

        private void popup_Opened(object sender, EventArgs e)
        {
            if (sender is Visual frameworkElement)
            {
                PopupHelper.SetNotTop(frameworkElement);
            }
        }

        private void htmlpopup_Opened(object sender, EventArgs e)
        {
            if (sender is Popup p)
            {
                PopupHelper.SetPopupSize(p, this.ActualWidth + 18, this.ActualHeight + 18, this.Dispatcher);
                PopupHelper.SetNotTop(p);
            }
        }

        #endregion

        #region 视频面板尺寸变化时调整POPUP位置
        private void teacherview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                PopupHelper.ResetLocation(this.teacherviewpopup);
            }
        }
        #endregion

        /// <summary>
        /// 设置视频显示
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void SetTeacherVideo(FrameworkElement frameworkElement)
        {
            // teachervideogrid keeps a fixed first child, and the video, when there is one, always
            // sits at index 1.
            this.Dispatcher.Invoke(() =>
            {
                // The coming-soon image is shown exactly when no video is passed.
                this.imagecomingsoon.Visibility = frameworkElement == null ? Visibility.Visible : Visibility.Collapsed;

                // Returns early when the same video is already at index 1, or when null is passed
                // and no video is shown.
                if (this.teachervideogrid.Children.Count == 2 && this.teachervideogrid.Children[1] == frameworkElement
                    || this.teachervideogrid.Children.Count == 1 && frameworkElement == null)
                {
                    return;
                }

                if (this.teachervideogrid.Children.Count == 2)
                {
                    this.teachervideogrid.Children.RemoveAt(1);
                }

                if (frameworkElement != null)
                {
                    // 如果已有父元素，那么去掉
                    if (frameworkElement.Parent != null)
                    {
                        IStreamCommunication.IUser.RemoveFromParent(frameworkElement);
                    }

                    // The video gets a fixed 1920 by 1080 size and is added as the second child.
                    frameworkElement.Width = 1920;
                    frameworkElement.Height = 1080;
                    this.teachervideogrid.Children.Add(frameworkElement);
                }
            });
        }
    }
}
