/*
 * Window whose code-behind just loads its XAML layout and passes itself to
 * WindowHelper.SetWindowSystemButton.
 */
using System.Windows;
using Theme.Controls;

namespace LanleNex.View.AppConfig
{
    /// <summary>
    ///     App配置
    /// </summary>
    public partial class UpdatingView : Window
    {
        public UpdatingView()
        {
            InitializeComponent();
            WindowHelper.SetWindowSystemButton(this);
        }
    }
}
