// Stands in for LibVLCSharp.WPF's VideoView (package not served): a plain host whose window the MediaPlayer draws into.
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl, IDisposable
    {
        private readonly System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel { BackColor = System.Drawing.Color.Black };
        private MediaPlayer mediaPlayer;

        public VideoView()
        {
            // Content set later replaces the video host; the real VideoView shows Content over the
            // video.
            Content = new WindowsFormsHost { Child = panel };
        }

        public MediaPlayer MediaPlayer
        {
            get => mediaPlayer;
            set
            {
                if (mediaPlayer != null) mediaPlayer.Hwnd = IntPtr.Zero;
                mediaPlayer = value;
                if (value != null) value.Hwnd = panel.Handle;
            }
        }

        public void Dispose()
        {
            MediaPlayer = null;
            panel.Dispose();
        }
    }
}
