/*
 * Extension methods that bind the close, maximise, minimise and restore system commands on a
 * window to the matching SystemCommands calls, so controls that raise those commands act on that
 * window. The parameterless overload passes a close handler that simply closes the window. The
 * other overload takes a close handler supplied by the caller.
 */
using System.Windows;
using System.Windows.Input;

namespace Theme.Controls
{
    public static class WindowHelper
    {
        // 该扩展基础方法在 SetWindowSystemButton(this Window window, ExecutedRoutedEventHandler closeCommand)
        // 为了有兼容性请保留该函数
        public static void SetWindowSystemButton(this Window window)
        {
            window.SetWindowSystemButton(
              (target, e) =>
              {
                  SystemCommands.CloseWindow(window);
              });
        }
        public static void SetWindowSystemButton(this Window window, ExecutedRoutedEventHandler closeCommand)
        {
            // Caps the window size at the work area plus 14 in each dimension.
            window.MaxWidth = SystemParameters.WorkArea.Width + 14;
            window.MaxHeight = SystemParameters.WorkArea.Height + 14;
            //窗体关闭的命令
            window.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, closeCommand));
            //窗体最大化的命令
            window.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (target, e) =>
            {
                SystemCommands.MaximizeWindow(window);
            }, (target, e) =>
            {
                // Maximise and restore are offered only in the two resizable modes.
                e.CanExecute = window.ResizeMode == ResizeMode.CanResize
                || window.ResizeMode == ResizeMode.CanResizeWithGrip;
            }));
            //窗体最小化的命令
            window.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (target, e) =>
            {
                SystemCommands.MinimizeWindow(window);
            }, (target, e) =>
            {
                // Minimise is allowed in every mode except NoResize, including CanMinimize.
                e.CanExecute = window.ResizeMode != ResizeMode.NoResize;
            }));
            //窗体恢复默认大小的命令
            window.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (target, e) =>
            {
                SystemCommands.RestoreWindow(window);
            }, (target, e) =>
            {
                e.CanExecute = window.ResizeMode == ResizeMode.CanResize
                || window.ResizeMode == ResizeMode.CanResizeWithGrip;
            }));
        }
    }
}
