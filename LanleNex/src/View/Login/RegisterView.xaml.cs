/*
 * Code-behind for the registration view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Login
{
    /// <summary>
    /// RegisterView.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterView : UserControl
    {
        public RegisterView()
        {
            InitializeComponent();
        }
    }
}
