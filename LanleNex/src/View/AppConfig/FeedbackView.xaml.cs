/*
 * Code-behind for the feedback view; it only builds the controls declared in XAML.
 */
using System.Windows.Controls;

namespace LanleNex.View.AppConfig
{
    /// <summary>
    /// FeedbackView.xaml 的交互逻辑
    /// </summary>
    public partial class FeedbackView : UserControl
    {
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
