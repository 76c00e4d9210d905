/*
 * Code-behind for the preview view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.Class
{
    /// <summary>
    /// PreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewView : UserControl
    {
        public PreviewView()
        {
            InitializeComponent();
        }
    }
}
