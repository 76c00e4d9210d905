/*
 * Shows a lesson in its own window with a teacher video, an optional on-stage video and
 * participant, an exit popup and a short-lived award popup. Other code pushes content in through
 * OnStageUser, SetTeacherVideo, SetOnStageVideo and ShowNewCup, and each one marshals onto the
 * window's dispatcher, so they can be called from any thread. Escape or the button closes the
 * window. The popups are sized against vbx through PopupHelper when they open and when vbx
 * resizes.
 */
namespace LanleNex.View.Class
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using LanleNex.Configuration.AppConfiguration;
    using LanleNex.ViewModel.Class;
    using Theme.Controls;
    /// <summary>
    /// FullPantallaCamera.xaml 的交互逻辑
    /// </summary>
    public partial class FullPantallaCamera : Window
    {
        public FullPantallaCamera(string lessonName)
        {
            this.InitializeComponent();
        
            this.tbxlessonname.Text = lessonName;
            this.KeyDown += this.FullPantallaCamera_KeyDown;
            this.Loaded += this.FullPantallaCamera_Loaded;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The render mode can only be switched here, because the window's HwndSource exists
            // once its source is initialized. With hardware acceleration turned off in the config,
            // this window renders in software only.
            if (!AppConfig.Config.Devices.HardwareAcceleration)
            {
                if (PresentationSource.FromVisual(this) is HwndSource source)
                {
                    source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
                }
            }

            base.OnSourceInitialized(e);
        }

        private async void FullPantallaCamera_Loaded(object sender, RoutedEventArgs e)
        {
            // 延迟显示退出按钮
            await System.Threading.Tasks.Task.Delay(300);
            popupunfull.IsOpen = true;
        }

        private void FullPantallaCamera_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public Participant OnStageUser
        {
            set
            {
                // onstageui is also shown or hidden by SetOnStageVideo, so whichever of the two
                // runs last decides its visibility.
                this.Dispatcher.Invoke(new Action(() =>
               {
                   this.onstagecontent.Content = value;
                   // A null participant collapses both the content and its panel. Any other value
                   // shows both.
                   this.onstageui.Visibility = this.onstagecontent.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
               }));
            }
        }

        public void SetTeacherVideo(FrameworkElement frameworkElement)
        {
            this.Dispatcher.Invoke(new Action(() =>
              {
                  // Passing the element already shown does nothing, so repeated calls don't detach
                  // and reattach the same video.
                  if (this.teacherui.Child == frameworkElement)
                  {
                      return;
                  }

                  if (this.teacherui.Child != null)
                  {
                      this.teacherui.Child = null;
                  }

                  // An element that already has a parent elsewhere is not attached, so after such
                  // a call the slot is empty. The attached element gets a fixed 2560 by 1440 size
                  // whatever the container size.
                  if (frameworkElement != null && frameworkElement.Parent == null)
                  {
                      this.teacherui.Child = frameworkElement;
                      frameworkElement.Width = 2560;
                      frameworkElement.Height = 1440;
                  }
              }));
        }

        public void SetOnStageVideo(FrameworkElement frameworkElement)
        {
            this.Dispatcher.Invoke(new Action(() =>
              {
                  if (this.onstageui.Child == frameworkElement)
                  {
                      return;
                  }

                  if (this.onstageui.Child != null)
                  {
                      this.onstageui.Child = null;
                  }

                  if (frameworkElement != null && frameworkElement.Parent == null)
                  {
                      this.onstageui.Child = frameworkElement;
                      frameworkElement.Width = 2560;
                      frameworkElement.Height = 1440;
                  }

                  // Unlike the teacher slot, the on-stage panel is collapsed whenever null is
                  // passed, even if a video was shown before.
                  this.onstageui.Visibility = frameworkElement == null ? Visibility.Collapsed : Visibility.Visible;
              }));
        }

        public void ShowNewCup(string name, BitmapImage image)
        {
            // Invoke returns once the popup is open. The popup then closes about two seconds later
            // on the UI thread. A second call inside that window reuses the same popup, and the
            // first call's timer still closes it.
            this.Dispatcher.Invoke(async () =>
            {
                this.imgavatar.Source = image;
                this.tbxnewcupusername.Text = name;
                this.popupcup.IsOpen = true;
                await System.Threading.Tasks.Task.Delay(2000);
                this.popupcup.IsOpen = false;
            });
        }

        private void popupcup_Opened(object sender, EventArgs e)
        {
            PopupHelper.SetPopupSize(this.popupcup, this.vbx.ActualWidth, this.vbx.ActualHeight, this.Dispatcher);
        }

        private void btnunfull_Opened(object sender, EventArgs e)
        {
            PopupHelper.SetPopupSize(this.popupunfull, this.vbx.ActualWidth, this.vbx.ActualHeight, this.Dispatcher);
        }

        private void vbx_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before Loaded the exit popup has not been opened yet, so early size changes are
            // ignored.
            if (this.IsLoaded)
            {
                PopupHelper.ResetLocation(this.popupunfull);
                PopupHelper.SetPopupSize(this.popupunfull, this.vbx.ActualWidth, this.vbx.ActualHeight, this.Dispatcher);
            }
        }
    }
}
