/*
 * Declares a few user32 functions and the rectangle layout they fill. Bootstrapper calls
 * mouse_event with the move flag and zero offsets as a periodic no-distance mouse move.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonUtility.WinAPI
{
    /// <summary>
    /// Sequential layout keeps the four ints in native order, so GetWindowRect can fill the struct
    /// directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class User32
    {
        [Flags]
        public enum MOUSEEVENTF
        {
            MOUSEEVENTF_MOVE = 0x0001
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint nFlags);

        [DllImport("user32.dll")]
        public static extern void mouse_event(MOUSEEVENTF dwFlags, int dx, int dy, int dwData, int dwExtraInfo);
    }
}
