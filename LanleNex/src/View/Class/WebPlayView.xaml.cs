/*
 * Code-behind for the web play view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Class
{
    /// <summary>
    /// WebPlayView.xaml 的交互逻辑
    /// </summary>
    public partial class WebPlayView : UserControl
    {
        public WebPlayView()
        {
            InitializeComponent();
        }
    }
}
