/*
 * Screen that holds the online media files shown by its view; the mouse-move handling in
 * Bootstrapper starts when the view loads and stops in Back, so leaving by another path leaves it
 * running.
 */
using LanleNex.Controls;
using Stylet;
using System.Collections.Generic;
using System.Windows;

namespace LanleNex.ViewModel.Class
{
    /// <summary>
    /// 多媒体播放视图
    /// </summary>
    public class MediaPlayViewModel : Screen
    {
        private List<MediaOnLineFile> files;

        /// <summary>
        /// 媒体文件
        /// </summary>
        public List<MediaOnLineFile> Files
        {
            get => files;
            set
            {
                if (Equals(files, value))
                {
                    return;
                }

                files = value;
                this.OnPropertyChanged(nameof(Files));
            }
        }

        /// <summary>
        /// 加载完成时
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            Bootstrapper.StartMouseMove();
        }

        /// <summary>
        /// 返回
        /// </summary>
        public void Back()
        {
            // Stopped before navigating back so it is not left active on the previous screen.
            Bootstrapper.StopMouseMove();
            ShellViewModel.Shell.GoBack();
        }
    }
}
