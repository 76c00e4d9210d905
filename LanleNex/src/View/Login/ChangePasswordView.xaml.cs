/*
 * Code-behind for the change-password view; it only builds the controls declared in its XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Login
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordView : UserControl
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }
    }
}
