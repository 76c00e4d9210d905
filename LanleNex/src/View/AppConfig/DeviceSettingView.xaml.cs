/*
 * Shows a supplied camera preview element inside the view's camera container, detaching it from
 * any earlier parent first.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanleNex.View.AppConfig
{
    /// <summary>
    /// DeviceSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSettingView : UserControl
    {
        public DeviceSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示本地摄像头画面（null 时清除）
        /// </summary>
        public void SetMyCamera(FrameworkElement frameworkElement)
        {
            // Invoke runs synchronously on the UI thread, so a caller on another thread returns
            // only after the swap.
            Dispatcher.Invoke(() =>
            {
                // The same element is left in place, which avoids detaching and reattaching it.
                if (camera.Child == frameworkElement)
                {
                    return;
                }

                camera.Child = null;
                if (frameworkElement != null)
                {
                    if (frameworkElement.Parent != null)
                    {
                        // A WPF element can have only one parent, so it must be detached before it
                        // becomes Child.
                        IStreamCommunication.IUser.RemoveFromParent(frameworkElement);
                    }

                    // Fixed 16:9 size, 640 by 360.
                    frameworkElement.Width = 640;
                    frameworkElement.Height = 360;
                    camera.Child = frameworkElement;
                }
            });
        }
    }
}
