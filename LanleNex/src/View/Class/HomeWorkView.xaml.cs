/*
 * Shows one of two hand images for two seconds while a shared storyboard from the hand grid's
 * resources animates it, then hides the image and stops the storyboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace LanleNex.View.Class
{
    /// <summary>
    /// HomeWorkView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkView : UserControl
    {
        public HomeWorkView()
        {
            InitializeComponent();
        }


        public async void ShowGoodHand()
        {
            // If the key is missing or the resource is not a storyboard, the check below fails and
            // nothing is shown.
            var story = this.handgrid.Resources["handstoryboard"];

            if (story is System.Windows.Media.Animation.Storyboard storyboard)
            {
                // The target is set before Begin because the same storyboard is shared by both
                // images.
                System.Windows.Media.Animation.Storyboard.SetTarget(storyboard, handGood);
                handGood.Visibility = Visibility.Visible;
                storyboard.Begin();
                // Awaiting keeps the UI thread free; async void means callers cannot await this.
                await Task.Delay(TimeSpan.FromSeconds(2));
                handGood.Visibility = Visibility.Collapsed;
                storyboard.Stop();
            }

        }
        public async void ShowBadHand()
        {
            var story = this.handgrid.Resources["handstoryboard"];

            if (story is System.Windows.Media.Animation.Storyboard storyboard)
            {
                // Since both methods share one storyboard, an earlier call's Stop can end the
                // animation started by a later call.
                System.Windows.Media.Animation.Storyboard.SetTarget(storyboard, handBad);
                handBad.Visibility = Visibility.Visible;
                storyboard.Begin();
                await Task.Delay(TimeSpan.FromSeconds(2));
                handBad.Visibility = Visibility.Collapsed;
                storyboard.Stop();
            }

        }
    }
}
