/*
 * Code-behind for the user info view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Login
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {
            InitializeComponent();
        }
    }
}
