// Stands in for the callback interfaces of WinXYSDK, the managed layer of the native media engine (not served).
// They hold the callbacks the stand-in engine raises and those VellaLix's event converters hand on to an observer.
using System;
using System.Collections.Generic;

namespace WinXYSDK
{
    public interface IWinXYSDKCallbacks
    {
        void onInformation(int callIndex, string information);
        void onCallException(CallExceptionInfoManaged info);
        void onCallStateUpdated(CallStateChangedInfoManaged info);
        void onOperateRecordAck(string ackData);
        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onIMNotification(IMNotificationManaged info);
        void onCallInvitation(IncomingCallInfoManaged info);
        void onVideoInputException(VideoExceptionInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onLiveStatusNotification(int callIndex, bool isStart, string uri);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallReplace(CallReplaceInfoManaged info);
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onAnnotationStateChanged(AnnotationStateInfoManaged info);
        void onSocksProxyValidateCompleted(string errorCode);
        void onMicDataByAEReady(bool isFloat, uint samplesPerSec, uint numChannels, uint bitsPerSample, uint containerSize, ulong timeStamp, IntPtr dataPtr, uint dataLen);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);
        void onVideoSourceRequested(VideoStreamRequestInfoManaged info);
        void onVideoSourceReleased(SourceIDInfoManaged info);
        void onAudioSourceRequested(SourceIDInfoManaged info);
        void onAudioSourceReleased(SourceIDInfoManaged info);
        void onVideoStreamChanged(LayoutChangedInfoManaged info);
        void onVideoStreamChanged(UILayoutResultManaged info);
        void onConfInfoChanged(ConfInfoManaged info);
        void onHoldMedia(int callIndex, bool onHold);
        void onHowlingDetected(bool detected);
        void onNetworkIndicatorLevel(int level);
        void onRosterChanged(RosterInfoManaged rosterInfo);
        void onFileReady(string bizId, string recordFilePath);
        void onAiFaceRecv(AIParamManaged info);
        void onBroadcastRecv(string info);
        void onInspectionInfoChange(InspectionInfoManaged info);
        void onMicClippingDetected();
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onUdpBlockReport();
        void onStartMotor(CameraOperateManaged info);
        void onStopMotor();
        void onStopTiltCamera();
        void onStopZoom();
        void onVideoStatusChange(int status);
        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason);
        void onExStreamStateChanged(ExStreamStateManaged info);
        void onExStreamVideoReceived(ExStreamVideoInfoManaged info);
        void onExStreamVideoRemoved(ExStreamVideoInfoManaged info);
        void onBulkRosterChanged(BulkRosterInfoManaged rosterInfo);
        void onSurveillanceLayoutInfoChanged(string layoutStr);
        void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor);
        void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info);
        void onInOutReminder(InOutReminderManaged inOutObj);
        void OnNeedChangeCallMode(CallModeInfoManaged info);
        void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList);
        void onLocalRecordStatusChanged(bool isInRecord, string bizId);
        void onLocalRecordResult(bool isSuccess, LocalRecordCode code, string filePath, string bizId);
        void onLocalRecordDbChanged(LocalRecording[] records);
        void onGPUInfoResult(string[] gInfo);
        void onLoopMsgReport(bool isNormalState);
        void onMicOutEnergyReport(int energy);
    }

    public interface INativeMediaCallbacks
    {
        void onAudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf);
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onCameraCardHasContent(bool hasContent);
        void onMediaDeviceError(MediaDevErrorParamManaged errParam);
        void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
        void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused);
    }

    public interface IWinNetToolCallbacks
    {
        void onComplete();
    }
}
