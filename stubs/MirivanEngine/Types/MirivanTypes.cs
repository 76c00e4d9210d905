// Stand-in for the Mirivan real-time engine's own data types that MirivanSdk's classes refer to
// (the user, a rectangle and the enums). Only the members MirivanSdk names; compiled into MirivanSdk.
namespace MIRIVAN
{
    public class MirivanUser
    {
        public string userID;
        public string userName;
    }

    public class MirivanRect { }

    public enum MirivanAudioChannel { Mono, Stereo }
    public enum MirivanAudioCodecId { Default }
    public enum MirivanAudioConfigPreset { BasicQuality, StandardQuality, StandardQualityStereo, HighQuality, HighQualityStereo }
    public enum MirivanAudioSampleRate { }
    public enum MirivanAudioSourceType { }
    public enum MirivanViewMode { }
    public enum MirivanVideoBufferType { }
    public enum MirivanCustomVideoRenderSeries { }
    public enum MirivanVideoFrameFormat { }
    [System.Flags] public enum MirivanDataRecordType { }
    public enum MirivanStreamQuality { }
    public enum MirivanVideoCodecId { }
    public enum MirivanPlayerVideoLayer { }
    public enum MirivanStreamRelayCdnState { }
    public enum MirivanStreamRelayCdnUpdateReason { }
}
