/*
 * Describes one capture source (window, screen or region) by index, native handle, title, preview
 * image and pixel rectangle.
 */
using System.Drawing;
using System.Windows.Media;

namespace IStreamCommunication.ScreenCapture
{
    public class Screen
    {
        public int Index { get; set; }

        public nint Handle { get; set; }

        public string Title { get; set; }

        public ScreenType Type { get; set; }

        public ImageSource Thumbnail { get; set; }

        public Rectangle Regional { get; set; }
    }
}
