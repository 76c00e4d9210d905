// Stands in for NAudio.Lame (LameMP3FileWriter, LAMEPreset, ID3TagData), which is not served.
// No MP3 encoder is here: the writer stores the PCM it is given unchanged in the named file.
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    public enum LAMEPreset { V1 }

    public class ID3TagData { }

    public class LameMP3FileWriter : FileStream
    {
        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality, ID3TagData id3 = null)
            : base(outFileName, FileMode.Create, FileAccess.Write) { }
    }
}
