// Stands in for LibVLCSharp (namespace LibVLCSharp.Shared) over the native libvlc, which is not served.
// A plain stand-in: it loads no native code, and decodes and draws nothing.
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

    public class Media : IDisposable
    {
        public Media(LibVLC libVLC, Uri uri) { }

        public void Dispose() { }
    }

    public class MediaPlayer : IDisposable
    {
        public MediaPlayer(LibVLC libVLC) { }

        /// <summary>The window the video would be drawn into.</summary>
        public IntPtr Hwnd { get; set; }

        /// <summary>Playback starts when there is a media to play.</summary>
        public bool Play(Media media) => media != null;

        public void Pause() { }

        public void Stop() { }

        public void Dispose() { }
    }
}
