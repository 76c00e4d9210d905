/*
 * A loading indicator whose animation follows the IsRuning dependency property. Each change runs a
 * callback that starts or stops a Storyboard from the control's resources.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Theme.Controls
{
    /// <summary>
    /// Loading2.xaml 的交互逻辑
    /// </summary>
    public partial class Loading2 : UserControl
    {
        /// <summary>
        /// WPF fires the callback only on a real change, so with the default false the animation
        /// stays idle until IsRuning is set true.
        /// </summary>
        public static readonly DependencyProperty IsRuningProperty =
DependencyProperty.Register("IsRuning", typeof(bool), typeof(Loading2), new PropertyMetadata(false, (d, e) =>
{
    if (d is Loading2 loading)
    {
        loading.RunStoryboard();
    }
}));

        public bool IsRuning
        {
            get { return (bool)GetValue(IsRuningProperty); }
            set{SetValue(IsRuningProperty, value);}
        }

        public Loading2()
        {
            InitializeComponent();
        }

        private void RunStoryboard()
        {
            // Nothing happens unless a Storyboard keyed "run" is in this control's own Resources.
            if (this.Resources.Contains("run"))
            {
                if (this.Resources["run"] is Storyboard storyboard)
                {
                    if (IsRuning)
                    {
                        storyboard.Begin();
                    }
                    else
                    {
                        storyboard.Stop();
                    }
                }
            }
        }
    }
}
