/*
 * Holds shared lookup data: the 26 capital letters as strings, and a mapping from a file extension
 * or a type word to one of six coarse media categories.
 */
using System.Linq;

namespace CommonUtility
{
    public static class Const
    {
        /// <summary>
        /// Indexes 0 to 25 hold "A" to "Z" as one-character strings.
        /// </summary>
        public static readonly string[] CapitalLetters = Enumerable.Range('A', 26).Select(c => ((char)c).ToString()).ToArray();

        /// <summary>".jpg" or "jpg" -> "img", "audio", "video", "pdf", "web", else "file".</summary>
        public static string FileTypeFromExtension(string extension)
        {
            // Leading dots are stripped and case is ignored, so ".MP4" becomes "mp4" and maps to
            // "video". A null extension falls through to the default "file".
            switch (extension?.TrimStart('.').ToLower())
            {
                case "jpg": case "jpeg": case "png": case "gif": case "bmp": case "img":
                    return "img";
                case "mp3": case "wav": case "wma": case "aac": case "m4a": case "ogg": case "audio":
                    return "audio";
                case "mp4": case "avi": case "mov": case "wmv": case "flv": case "mkv": case "m3u8": case "video":
                    return "video";
                case "pdf":
                    return "pdf";
                case "html": case "htm": case "web":
                    return "web";
                default:
                    return "file";
            }
        }
    }

    public static class EventTriggerUtility
    {
    }
}
