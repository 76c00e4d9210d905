/*
 * Main window that shows a quit prompt and keeps itself from being dragged off the virtual screen.
 * The constructor sends the system button callback to a localized prompt popup, whose Quit and
 * Cancel handlers close the window or hide the popup. Once the HWND exists, OnSourceInitialized
 * may switch to software rendering and installs WndProc as a message hook. WndProc records the
 * cursor on a title-bar press, clips the cursor when the move loop starts and releases it when the
 * loop ends, with _mouseDownPos and _move carrying state between these messages.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Theme.Controls;
using LanleNex.Configuration.Language;

namespace LanleNex.View
{
    /// <summary>
    /// ShellView.xaml 的交互逻辑
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            this.InitializeComponent();
            WindowHelper.SetWindowSystemButton(this, (sender, e) =>
            {
                // Builds the prompt text by placing the application name into the localized
                // StrSureQuit format.
                tbxsurequit.Text = string.Format(LanguageConfiguration.GetStringResource("StrSureQuit"), Application.Current.Resources["StrAppName"]);

                shourclose.IsOpen = true;
            });
        }

        /// <summary>
        /// An HwndSource only exists from this point on, so the render mode and the hook must be
        /// set here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                if (!Configuration.AppConfiguration.AppConfig.Config.Devices.HardwareAcceleration)
                {
                    source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
                }
                source.AddHook(new HwndSourceHook(WndProc));
            }

            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Screen position of the cursor at the title-bar press; the clip rectangle is computed
        /// from it.
        /// </summary>
        POINT _mouseDownPos;
        /// <summary>
        /// Set by a title-bar press and cleared when the move loop ends; it decides whether the
        /// move-loop messages clip the cursor.
        /// </summary>
        bool _move = false;
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            RECT r;
            switch (msg)
            {
                // WM_SETCURSOR: the low word of lParam is the hit-test code and the high word is
                // the mouse message, so HTCAPTION (2) with WM_LBUTTONDOWN (0x201) means a press on
                // the title bar.
                case 0x0020:
                    var p = lParam.ToInt32();
                    int hitTestResult = p & 0xffff;
                    int msgID = (p >> 16) & 0xffff;
                    if (hitTestResult == 2 && msgID == 0x201)
                    {
                        GetCursorPos(out _mouseDownPos);
                        _move = true;
                    }
                    break;
                // WM_ENTERSIZEMOVE: limit the cursor so that, with its offset inside the window
                // kept, no window edge can leave the virtual screen.
                case 0x0231:
                    if (_move)
                    {
                        var s = System.Windows.Forms.SystemInformation.VirtualScreen;
                        var topLeft = new System.Windows.Point(0, 0);
                        var bottomRight = new System.Windows.Point(ActualWidth, ActualHeight);
                        topLeft = PointToScreen(topLeft);
                        bottomRight = PointToScreen(bottomRight);
                        // Example: virtual screen 0..1920, window 100..900, press at x=300 gives a
                        // left bound of 300-100+0=200 and a right bound of 1920-(900-300)=1320, so
                        // the window's left edge stays at 0 or more and its right edge at 1920 or
                        // less.
                        r = new RECT((int)(_mouseDownPos.X - topLeft.X + s.Left), (int)(_mouseDownPos.Y - topLeft.Y + s.Top), (int)(s.Right - (bottomRight.X - _mouseDownPos.X)), (int)(s.Bottom - (bottomRight.Y - _mouseDownPos.Y)));
                        ClipCursor(ref r);
                    }
                    break;
                // WM_EXITSIZEMOVE: reset the clip to the whole virtual screen and leave drag mode.
                case 0x0232:
                    if (_move)
                    {
                        r = new RECT(System.Windows.Forms.SystemInformation.VirtualScreen);
                        ClipCursor(ref r);
                        _move = false;
                    }
                    break;
                default:
                    break;
            }
            // handled is never set, so WPF still processes every message.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        public static extern bool ClipCursor(ref RECT lpRect);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        /// <summary>
        /// Field layout matches the Win32 POINT that GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y) { X = x; Y = y; }
            public override string ToString() { return "X:" + X + ", Y:" + Y; }
        }

        /// <summary>
        /// Field layout matches the Win32 RECT that ClipCursor reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
            public RECT(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
            public RECT(System.Drawing.Rectangle rect) { Left = rect.Left; Top = rect.Top; Right = rect.Right; Bottom = rect.Bottom; }
            public System.Drawing.Rectangle Rect { get { return new System.Drawing.Rectangle(Left, Top, Right - Left, Bottom - Top); } }
            public System.Windows.Size Size { get { return new System.Windows.Size(Right - Left, Bottom - Top); } }
            /// <summary>
            /// FromXYWH(10, 20, 100, 50) gives Left 10, Top 20, Right 110, Bottom 70.
            /// </summary>
            public static RECT FromXYWH(int x, int y, int width, int height) { return new RECT(x, y, x + width, y + height); }
            public static RECT FromRectangle(System.Drawing.Rectangle rect) { return new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom); }
        }

        private void Quit_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            shourclose.IsOpen = false;
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            if (sender is Popup p)
            {
                // Sizes the popup from the view's current size plus fixed margins.
                Theme.Controls.PopupHelper.SetPopupSize(p, view.ActualWidth + 18, view.ActualHeight + 48, Dispatcher);
            }
        }
    }
}
