/*
 * Code-behind for the class list view; it only builds its XAML controls.
 */
using System.Windows.Controls;

namespace LanleNex.View.Class
{
    /// <summary>
    /// ListView.xaml 的交互逻辑
    /// </summary>
    public partial class ListView : UserControl
    {
        public ListView()
        {
            InitializeComponent();
        }
    }
}
