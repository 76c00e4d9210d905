// Stands in for LibVLCSharp (namespace LibVLCSharp.Shared) over the native libvlc, which is not served.
// A plain stand-in: it loads no native code, and decodes and draws nothing; the player only keeps what it is given.
using System;

namespace LibVLCSharp.Shared
{
    public static class Core
    {
        public static void Initialize() { }
    }

    public class LibVLC : IDisposable
    {
        public void Dispose() { }
    }

    public class Media
    {
        public Media(LibVLC libVLC, Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public class MediaPlayer : IDisposable
    {
        public MediaPlayer(LibVLC libVLC) { }

        /// <summary>The window the video would be drawn into.</summary>
        public IntPtr Hwnd { get; set; }

        public Media Media { get; private set; }

        public bool IsPlaying { get; private set; }

        public bool Play(Media media)
        {
            Media = media;
            IsPlaying = media != null;
            return IsPlaying;
        }

        public void Pause() => IsPlaying = false;

        public void Stop() => IsPlaying = false;

        public void Dispose() => Stop();
    }
}
