/*
 * Code-behind for the confirm-exit view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Login
{
    /// <summary>
    /// ConfirmExitView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmExitView : UserControl
    {
        public ConfirmExitView()
        {
            InitializeComponent();
        }
    }
}
