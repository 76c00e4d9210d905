// Stands in for the data types of WinXYSDK, the managed layer of the native media engine (not served).
// Only the members VellaLix (NemoServiceImpl, RestAPI, RestUris, AnnotationMgr, WhiteboardMgr) uses, plus the roster and layout
// fields the stand-in engine fills in; types VellaLix only passes along are empty.
using System;

namespace WinXYSDK
{
    public delegate void LoggerDelegate(int level, string message);

    public enum AECaseManaged { AECaseManaged_NEMO }
    public enum AnnotationStateManaged { DOING }
    public enum AudioClientEventManaged { }
    public enum AudioDecTypeManaged { AUDIO_DEC_NEMO }
    public enum AudioDeviceTypeManaged { ADT_RENDER, ADT_CAPTURE }
    public enum AudioEndpointOrdinalManaged { AEO_MASTER }
    public enum AudioOptionsManaged : uint { AEO_AGC = 1, AEO_ECHO_SUPPERESS_DT = 2 }
    public enum CallModeManaged { }
    public enum CallStateManaged { CS_CONNECTED, CS_DISCONNECTED }
    public enum CameraControlProperty { }
    public enum ConfAudioMuteStateManaged { CAMS_NO_COMMAND, CAMS_NORMAL, CAMS_UNMUTE }
    public enum DualStreamModeManaged { DS_SEND_MODE }
    public enum DualStreamStateManaged { DS_IDLE, DS_SENDING }
    public enum DualStreamTypeManaged { DS_TYPE_NORMAL, DS_TYPE_ANNOTATION }
    public enum FECCCommandMananged { }
    public enum HWCodecFrameworkManaged { HWCDC_INTEL_MSDK }
    public enum LayoutModeManaged { LM_GALLERY }
    public enum LayoutVideoStateManaged { LVS_SHOW }
    public enum LocalRecordCode { }
    public enum LocalRecordMode { }
    public enum LocalRecordType { }
    public enum LVideoResolution { }
    public enum MediaDevEventManaged { MDE_STATE_UPDATE }
    public enum MediaDevTypeManaged { MDT_AUDIO_CAPTURE, MDT_AUDIO_RENDER, MDT_VIDEO_CAPTURE }
    public enum MediaFileEventTypeMananged { MFET_PLAY, MFET_END, MFET_UNSUPPORTED }
    public enum MediaMuteTypeManaged { MMT_AUDIO, MMT_VIDEO }
    public enum MicArrayProcessManaged { MAP_AUTOMATIC, MAP_SELECTIVE }
    public enum NetworkTypeManaged { }
    public enum SoftSysTypeManaged : byte { NEMO_TYPE_CLIENT, NEMO_TYPE_APPSDK, NEMO_TYPE_SUPERSIGN }
    public enum VideoCaptureDevEventManaged { }
    public enum VideoCaptureOrdinalManaged { VCO_MASTER }
    public enum VideoPreprocessorNameManaged { }
    public enum VideoProcAmpProperty { }
    public enum VideoRenderAPIManaged { VR_AUTO, VR_D3D9 }
    public enum VideoStreamNameManaged { }
    public enum VideoStreamTypeManaged { VS_PEOPLE }
    public enum VirtualBackgroundMode { }
    public enum XYLinkVGAFormatManaged { }

    public class AIParamManaged { }
    public class AppInfoManaged { }
    public class AudioDeviceEventManaged { }
    public class AudioDeviceParamManaged { }
    public class AudioMeterInfoManaged { }
    public class AVSessionParamManaged { }
    public class BadgeInfoManaged { }
    public class BulkRosterInfoManaged { }
    public class BwTestExceptionManaged { }
    public class BwTestResultManaged { }
    public class CallEventReportInfoManaged { }
    public class CallExceptionInfoManaged { }
    public class CallModeInfoManaged { }
    public class CallReplaceInfoManaged { }
    public class CameraOperateManaged { }
    public class ClientParamManaged { }
    public class ConfereeStateInfoManaged { }
    public class ConfInfoManaged { }
    public class ConfMgmtInfoManaged { public ConfAudioMuteStateManaged audioMuteState; }
    public class DisplayDevInfoManaged { }
    public class DisplayManaged { }
    public class ExStreamStateManaged { }
    public class ExStreamVideoInfoManaged { }
    public class ExternalAudioData { }
    public class ExternalVideoData { }
    public class IMNotificationManaged { }
    public class InOutReminderManaged { }
    public class InspectionInfoManaged { }
    public class LocalRecordBusinessInfo { }
    public class LocalRecording { }
    public class LocalRecordingsFilePath { }
    public class MediaDevErrorParamManaged { }
    public class MediaFileInfoManaged { }
    public class MicArrayBestMicInfoManaged { }
    public class MicConnectionStatusManaged { }
    public class MonitorInfoManaged { }
    public class PingExceptionManaged { }
    public class PingResultManaged { }
    public class RecordLayout { }
    public class RecordStateChangedManaged { }
    public class RecordStateNotifyManaged { }
    public class SpeakersInfoPutManaged { }
    public class StateInfoManaged { }
    public class TracerouteResultManaged { }
    public class UILayoutReqManaged { }
    public class VideoCaptureDevEventParamManaged { }
    public class VideoExceptionInfoManaged { }
    public class VideoPreprocessorParamManaged { }
    public class VideoStreamInfoManagedAnnotation { }
    public class WhiteboardStateInfoManaged { public bool isStart; public string url; }
    public class XYSDKStatisticsManaged { }

    public class WinXYSDKParamManaged
    {
        public string logpath, nemoMachineType, deviceModel, osVersion, swVersion, hwVersion, mpDebugFodler, recordingStorageFolder, sdkFolder;
        public int logLevel, mpDebugMask;
        public byte sysType;
    }

    public class AnnotationStateInfoManaged
    {
        public bool isStart;
        public AnnotationStateManaged annotationState;
        public string url;
    }

    public class AudioDeviceSourceManaged
    {
        public AECaseManaged aeCase;
        public bool bLocal;
        public int channelID, energyThreshold, weight;
        public AudioDecTypeManaged decisionType;
        public string deviceId;
    }

    public class CallStateChangedInfoManaged
    {
        public int callIndex;
        public CallStateManaged state;
        public string reason = "", commonStr = "{}", vcnumber = "";
    }

    public class CDRContentManaged
    {
        public long timestamp;
        public string device;
    }

    public class CDREventInfoManaged
    {
        public CDRContentManaged content = new CDRContentManaged();
    }

    public class EventReportInfoManaged
    {
        public string reportInfo;
    }

    public class ChooseDevParamManaged
    {
        public MediaDevTypeManaged devType;
        public string symbolicLink;
        public AudioEndpointOrdinalManaged audioEndpointOrdinal;
        public VideoCaptureOrdinalManaged vidCapOrdinal;
    }

    public class CustomLayoutElementManaged
    {
        public int participantId;
    }

    public class CustomLayoutInfoManaged
    {
        public CustomLayoutElementManaged[] layoutElements;
    }

    public class IconDataManaged
    {
        public IntPtr data;
    }

    public class CallInfoManaged
    {
        public string remoteName;
    }

    public class IncomingCallInfoManaged
    {
        public CallInfoManaged callInfo = new CallInfoManaged();
    }

    public class UILayoutResourceManaged
    {
        public IntPtr viewId;
    }

    public class LayoutInfoManaged
    {
        public int participantId;
        public string dataSourceID, remoteName;
        public bool isAudioMute, isContent;
        public LayoutVideoStateManaged layoutVideoState;
        public UILayoutResourceManaged layoutUIResources = new UILayoutResourceManaged();
    }

    public class LayoutChangedInfoManaged
    {
        public LayoutInfoManaged[] layoutInfos = new LayoutInfoManaged[0];
    }

    public class UILayoutInfoManaged
    {
        public int participantId;
        public string dataSourceID, remoteName;
        public bool isAudioMute, isContent;
        public LayoutVideoStateManaged layoutState;
        public UILayoutResourceManaged uiResource = new UILayoutResourceManaged();
    }

    public class UILayoutResultManaged
    {
        public UILayoutInfoManaged[] layoutInfos = new UILayoutInfoManaged[0];
    }

    public class RosterElementManaged
    {
        public int participantId;
        public string deviceId, displayName;
        public bool isAudioMute, isVideoMute, isAudioOnly;
    }

    public class RosterInfoManaged
    {
        public uint seqId;
        public int contentSenderPid;
        public RosterElementManaged[] rosterElements = new RosterElementManaged[0];
    }

    public class MediaDevInfoManaged
    {
        public string devFriendlyName, busReportedDeviceDesc, deviceId, symbolicLink, location;
    }

    public class MediaDevEventParamManaged
    {
        public MediaDevTypeManaged devType;
        public MediaDevEventManaged evt;
        public string symbolicLink;
    }

    public class MediaFileEventArgMananged
    {
        public MediaFileEventTypeMananged eventType;
        public int errorCode, videoWidth, videoHeight, aspectRatioW, aspectRatioH;
        public long position, duration;
        public bool hasAudio, hasVideo;
    }

    public class MicVolumeInfoManaged
    {
        public float volumeDB;
    }

    public class SourceIDInfoManaged
    {
        public string sourceId;
        public bool isContent;
        public int sourceKey;
    }

    public class VideoCaptureCapabilityManaged
    {
        public int width, height, frameRate;
    }

    public class VideoStreamInfoManaged
    {
        public string sourceID, displayName;
        public bool bAudioMuted;
        public IntPtr viewHandle;
    }

    public class VideoStreamRequestInfoManaged
    {
        public string sourceId;
        public bool isContent;
        public int width, height;
        public float framerate;
    }
}
