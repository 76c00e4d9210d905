/*
 * Plays a web video URL full-window with LibVLC. InitPlayer must run before Start, because Start
 * returns false while no player exists. Pressing Escape closes the window, and unloading releases
 * the player.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LibVLCSharp.WPF;

namespace LanleNex.View.Class
{
    /// <summary>
    /// WebVideoFullWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class WebVideoFullWindowView : Window
    {
        private LibVLCSharp.Shared.LibVLC VLC { get; set; }
        private LibVLCSharp.Shared.MediaPlayer Player { get; set; }

        public WebVideoFullWindowView()
        {
            InitializeComponent();
            this.KeyDown += WebVideoFullWindowView_KeyDown;

            this.Unloaded += (sender, e) =>
             {
                 // Playback is stopped first, then the view, the player and finally the LibVLC
                 // instance are disposed. Both properties are then nulled, so a later Start
                 // returns false.
                 Player?.Stop();
                 videoview.Dispose();
                 Player?.Dispose();
                 VLC?.Dispose();
                 Player = null;
                 VLC = null;
                 GC.Collect();
             };
        }

        private void WebVideoFullWindowView_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key== Key.Escape)
            {
                this.Close();
            }
        }

        public void InitPlayer()
        {
            VLC = new LibVLCSharp.Shared.LibVLC();
            Player = new LibVLCSharp.Shared.MediaPlayer(VLC);
            videoview.MediaPlayer = Player;
        }

        public bool Start(string url)
        {
            if (Player == null) return false;
            // new Uri throws if the string is relative or malformed. The Media object is disposed
            // as soon as Play returns its result.
            using (var media = new LibVLCSharp.Shared.Media(VLC, new Uri(url)))
            {
                return Player.Play(media);
            }
        }

        /// <summary>
        /// Returns true even if InitPlayer never ran.
        /// </summary>
        public bool Stop()
        {
            Player?.Stop();
            return true;
        }
    }
}
