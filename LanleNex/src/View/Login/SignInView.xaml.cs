/*
 * Sign-in user control that builds its XAML layout and then hides the btnRegister button.
 */
using System.Windows;
using System.Windows.Controls;
namespace LanleNex.View.Login
{
    /// <summary>
    /// SignInView.xaml 的交互逻辑
    /// </summary>
    public partial class SignInView : UserControl
    {
        public SignInView()
        {
            this.InitializeComponent();
            btnRegister.Visibility = Visibility.Collapsed;
        }
    }
}
