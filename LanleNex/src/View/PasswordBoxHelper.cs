/*
 * PasswordBox.Password is not a dependency property, so this attached property carries the value
 * to and from a binding. Guards on each side keep an update from echoing back.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanleNex.View
{
    /// <summary>
    /// PasswordBox 密码绑定：v:PasswordBoxHelper.Password="{Binding Password}"
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                // Writes only when the values differ, so the copy made by the class handler does
                // not reset the box and move its caret. A null value becomes empty.
                if (d is PasswordBox box && box.Password != (string)e.NewValue)
                    box.Password = (string)e.NewValue ?? string.Empty;
            }));

        static PasswordBoxHelper()
        {
            // Registered once, when the class is first used. It applies to every PasswordBox in
            // the app and copies each typed change into the attached property, which two-way
            // binding passes to the source.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler((sender, e) =>
            {
                var box = (PasswordBox)sender;
                if (GetPassword(box) != box.Password)
                    SetPassword(box, box.Password);
            }));
        }

        public static string GetPassword(DependencyObject d) => (string)d.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject d, string value) => d.SetValue(PasswordProperty, value);
    }
}
