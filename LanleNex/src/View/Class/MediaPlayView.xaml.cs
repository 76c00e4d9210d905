/*
 * Plays the selected online file with LibVLC. The LibVLC instance and player are created each time
 * the view loads and disposed when it unloads, and each selection change restarts playback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanleNex.Controls;
using LibVLCSharp.Shared;

namespace LanleNex.View.Class
{
    /// <summary>
    /// MediaPlayView.xaml 的交互逻辑：用 LibVLC 播放所选的 Files
    /// </summary>
    public partial class MediaPlayView : UserControl
    {
        private LibVLC VLC { get; set; }
        private MediaPlayer Player { get; set; }

        public MediaPlayView()
        {
            InitializeComponent();
            Loaded += (sender, e) =>
            {
                VLC = new LibVLC();
                Player = new MediaPlayer(VLC);
                videoview.MediaPlayer = Player;
                // Setting index 0 raises SelectionChanged, which plays. An existing selection
                // would raise nothing, so Play is called directly instead.
                if (files.SelectedIndex < 0)
                    files.SelectedIndex = 0;
                else
                    Play();
            };
            Unloaded += (sender, e) =>
            {
                // Detaches the player from the view, then stops and disposes it, with LibVLC
                // disposed last. Nulling both makes later Play calls do nothing.
                videoview.MediaPlayer = null;
                Player?.Stop();
                Player?.Dispose();
                VLC?.Dispose();
                Player = null;
                VLC = null;
            };
        }

        private void Play()
        {
            // Selection changes before Loaded or after Unloaded are ignored, because Player is
            // null then.
            if (Player != null && files.SelectedItem is MediaOnLineFile file && !string.IsNullOrEmpty(file.Url))
            {
                using (var media = new Media(VLC, new Uri(file.Url)))
                {
                    Player.Play(media);
                }
            }
        }

        private void files_SelectionChanged(object sender, SelectionChangedEventArgs e) => Play();

        /// <summary>
        /// LibVLC's pause toggles, so the same button also resumes playback.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e) => Player?.Pause();
    }
}
