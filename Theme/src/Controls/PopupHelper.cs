/*
 * Helpers for the overlay popups of the class views: left-aligned drop-down placement, sizing a
 * popup to cover its view, re-placing open popups after their window moves, and taking a popup's
 * window out of the topmost band so it stays over its own window only.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Theme.Controls
{
    public static class PopupHelper
    {
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        const uint SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// 弹出框左对齐（触屏/右手设置下系统默认右对齐）
        /// </summary>
        public static void SetAlignment()
        {
            if (SystemParameters.MenuDropAlignment)
            {
                typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, false);
            }
        }

        /// <summary>
        /// 设置弹出框大小，布局完成后重新定位
        /// </summary>
        public static void SetPopupSize(Popup popup, double width, double height, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                popup.Width = width;
                popup.Height = height;
                ResetLocation(popup);
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 窗口移动后重设弹出框位置
        /// </summary>
        public static void ResetLocation(params Popup[] popups)
        {
            foreach (var popup in popups)
            {
                if (popup != null && popup.IsOpen)
                {
                    var offset = popup.HorizontalOffset;
                    popup.HorizontalOffset = offset + 1;
                    popup.HorizontalOffset = offset;
                }
            }
        }

        /// <summary>
        /// 取消弹出框的置顶
        /// </summary>
        public static void SetNotTop(Visual visual)
        {
            if (visual is Popup popup)
            {
                visual = popup.Child;
            }
            if (visual != null && PresentationSource.FromVisual(visual) is HwndSource source)
            {
                SetWindowPos(source.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
            }
        }
    }
}
