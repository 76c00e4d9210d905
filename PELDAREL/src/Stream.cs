/*
 * Implements IStream by holding one stream's SDK video stream information.
 */
using IStreamCommunication;

namespace PELDAREL
{
    public class Stream : IStream
    {
        public NemoSDK.SDKVideoStreamInfo Info { get; set; }
    }
}
