// Stands in for the data types and enums of the NemoSDK video SDK facade (not served): the members PELDAREL uses,
// plus the few values the facade needs to report a failed login, a call still connecting and a shown video.
using System.Collections.Generic;
using System.Drawing;

namespace NemoSDK
{
    public enum SDKError { NO_ERROR, LOGIN_FAILED }
    public enum SDKLoginState { SDK_NORMAL, SDK_LOG_OUT }
    public enum SDKCallState { CONNECTING, CONNECTED, DISCONNECTED }
    public enum SDKCallMode { AUTO_MODE }
    public enum SDKShareState { IDLE, SHARING, NO_BW, ERROR }
    public enum SDKConfAudioMuteState { NO_COMMAND, NORMAL, UNMUTE }
    public enum SDKMediaDevType { Undefined, AudioCapture, AudioPlayback, VideoCapture }
    public enum SDKCameraOrdinal { CAMERA_PRIMARY_2 }
    public enum SDKAudioEndPointOrdinal { MICROPHONE }
    public enum SDKDeviceEvent { DEV_STATE_UPDATE, DEV_CHANGED }
    public enum SDKVideoState { VIDEO_NOT_EXIST, VIDEO_SHOW }
    public enum SDKLayoutMode { FREE }
    public enum SDKLayoutPriority { NORMAL, PERFERRED }
    public enum SDKVideoQuality { LQ, HQ }
    public enum SDKMaxVideoResolution { SDK_MAX_VIDEO_1080P }
    public enum SDKMaxVideoFrameRate { SDK_MAX_VIDEO_FRAME_RATE_60P = 60 }

    public class SDKConfig
    {
        public SDKMaxVideoResolution maxSendVideoResolution, maxRecvVideoResolution;
        public SDKMaxVideoFrameRate maxVideoFrameRate;
        public string loginServer;
    }
    public class SDKConfDevInfo { public long deviceId; }
    public class SDKLoginInfo
    {
        public string userNumber, userName;
        public SDKConfDevInfo confDevInfo = new SDKConfDevInfo();
    }
    public class SDKRosterElement
    {
        public int participantId;
        public string deviceId, deviceName, deviceAlias;
        public bool isAudioMute, isVideoMute, isAudioOnly;
    }
    public class SDKRosterInfo
    {
        public IDictionary<int, SDKRosterElement> elementsMap;
        public int contentSenderPid;
    }
    public class SDKVideoStreamInfo
    {
        public int participantId;
        public string videoSourceId;
        public SDKVideoState videoState;
        public bool audioMute, isContent;
    }
    public class SDKCallStateInfo
    {
        public SDKCallState callState;
        public SDKError sdkError;
        public string disconnectReason;
    }
    public class SDKDeviceEventParam
    {
        public SDKMediaDevType devType;
        public SDKDeviceEvent evt;
        public SDKCameraOrdinal cameraOrdinal;
    }
    public class SDKConfManagmentState { public SDKConfAudioMuteState audioMuteState; }
    public class SDKCustomLayoutElement
    {
        public int participantId;
        public SDKLayoutPriority priority;
        public SDKVideoQuality quality;
        public uint width, height;
    }
    public class SDKCustomLayoutInfo
    {
        public SDKLayoutMode layoutMode;
        public SDKCustomLayoutElement[] layoutElements;
    }
    public class SDKMediaDevInfo { public string devId, devName; }
    public class SDKMonitorInfo
    {
        public string monitorName;
        public Rectangle monitorRect;
    }

    // Passed to callbacks PELDAREL leaves empty; they carry nothing PELDAREL reads.
    public class SDKCallUrlInfo { }
    public class SDKAddCalleeSate { }
    public class SDKIncomingCallInfo { }
    public class SDKMeetingRoomInfo { }
    public class SDKLicenseInfo { }
    public class SDKAudioData { }
    public class SDKCaptionNotify { }
    public class CurrentSpeakersInfo { }
    public class SDKCallHistoryInfo { }
    public class SDKRecordStateNotifyInfo { }
    public class SDKWhiteboardStateInfoManaged { }
    public class SDKWSConnectionStatus { }
    public class SDKDrawLineResponseData { }
    public class SDKReminderInfo { }
    public class SDKLocalRecordCode { }
    public class SDKLocalRecording { }
    public class SDKRouteOptionsResponse { }
    public class SDKNetToolServerResponse { }
    public class SDKBwTestResult { }
    public class SDKPingResult { }
    public class SDKDisplay { }
    public class SDKTracerouteResult { }
    public class SDKPingException { }
    public class SDKBwTestException { }
    public class SDKStateInfo { }
    public class SDKMediaFileEvent { }
    public class SDKBulkRosterInfo { }
    public class SDKAnnotationStateInfo { }
    public class SDKNotifyRecvedCommandMetaData { }
    public class SDKAnnotationVideoStreamInfo { }
    public class SDKConfMgmtVoteSignature { }
    public class SDKSignResponse { }
    public class SDKConfMgmtAnswerPublish { }
    public class SDKAiCaptionInfo { }
}
