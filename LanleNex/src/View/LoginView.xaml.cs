/*
 * Code-behind for the login window; it only builds its XAML controls.
 */
using System.Windows;

namespace LanleNex.View
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
