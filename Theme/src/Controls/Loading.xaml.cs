/*
 * A loading indicator defined wholly in XAML; its code only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Theme.Controls
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
