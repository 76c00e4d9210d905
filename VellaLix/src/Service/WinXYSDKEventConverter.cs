/*
 * Adapts the native engine's callbacks into two outputs. The first is the C# events of the
 * WinXYSDKEvents base class, raised through its inherited methods. The second is the matching
 * method on the observer, when that observer also implements IWinXYSDKCallbacks. Each entry point
 * hands its arguments on unchanged, calling the base raiser first and the observer second, so
 * event subscribers see a notification before the observer does. A few entry points, such as
 * onInformation, onLoopMsgReport and the local-recording ones, reach only the observer. The
 * observer is cast once in the constructor and never changes.
 */
using System;
using System.Collections.Generic;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// Converts the native engine's callbacks (handed on by NemoServiceImpl) to the C# events of WinXYSDKEvents,
    /// and forwards them to the observer when it also implements IWinXYSDKCallbacks.
    /// </summary>
    public class WinXYSDKEventConverter : WinXYSDKEvents
    {
        /// <summary>
        /// Null when the constructor's observer does not implement IWinXYSDKCallbacks or is null;
        /// every ?. call below then skips forwarding without error.
        /// </summary>
        private readonly IWinXYSDKCallbacks observer;

        public WinXYSDKEventConverter(INemoServiceObserver observer)
        {
            // The as cast yields null instead of throwing, so an observer that implements only
            // INemoServiceObserver is accepted.
            this.observer = observer as IWinXYSDKCallbacks;
        }

        /// <summary>
        /// Calls no base raiser; the call index and information string go only to the observer.
        /// </summary>
        public void onInformation(int callIndex, string information)
        {
            observer?.onInformation(callIndex, information);
        }

        /// <summary>
        /// If an event subscriber throws, the exception leaves this method before the observer is
        /// called. The same holds for every method that raises before forwarding.
        /// </summary>
        public void onCallException(CallExceptionInfoManaged info)
        {
            CallException(info);
            observer?.onCallException(info);
        }

        /// <summary>
        /// Entry points ending in ToEvent keep that name on the caller's side but reach the
        /// observer under its on-prefixed name, here onCallStateUpdated.
        /// </summary>
        public void CallStateUpdatedToEvent(CallStateChangedInfoManaged info)
        {
            CallStateUpdated(info);
            observer?.onCallStateUpdated(info);
        }

        public void onOperateRecordAck(string ackData)
        {
            OperateRecordAck(ackData);
            observer?.onOperateRecordAck(ackData);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            RecordingStateChanged(info);
            observer?.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            RecordingStateNotification(info);
            observer?.onRecordingStateNotification(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            IMNotification(info);
            observer?.onIMNotification(info);
        }

        /// <summary>
        /// Both this method and ConfCallToEvent carry IncomingCallInfoManaged. They differ only in
        /// which event and observer method they reach: onCallInvitation here, onConfCall there.
        /// </summary>
        public void CallInvitationToEvent(IncomingCallInfoManaged info)
        {
            CallInvitation(info);
            observer?.onCallInvitation(info);
        }

        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            VideoInputException(info);
            observer?.onVideoInputException(info);
        }

        public void ConfCallToEvent(IncomingCallInfoManaged info)
        {
            ConfCall(info);
            observer?.onConfCall(info);
        }

        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
            LiveStatusNotification(callIndex, isStart, uri);
            observer?.onLiveStatusNotification(callIndex, isStart, uri);
        }

        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            ConfereeStateChanged(info);
            observer?.onConfereeStateChanged(info);
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            CallEventReport(info);
            observer?.onCallEventReport(info);
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
            CallReplace(info);
            observer?.onCallReplace(info);
        }

        /// <summary>
        /// Whiteboard and annotation state changes use the ToEvent naming and reach
        /// onWhiteboardStateChanged and onAnnotationStateChanged on the observer.
        /// </summary>
        public void WhiteboardStateChangedToEvent(WhiteboardStateInfoManaged info)
        {
            WhiteboardStateChanged(info);
            observer?.onWhiteboardStateChanged(info);
        }

        public void AnnotationStateChangedToEvent(AnnotationStateInfoManaged info)
        {
            AnnotationStateChanged(info);
            observer?.onAnnotationStateChanged(info);
        }

        /// <summary>
        /// The error code arrives as a string and is handed on as it is, without parsing.
        /// </summary>
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            SocksProxyValidateCompleted(errorCode);
            observer?.onSocksProxyValidateCompleted(errorCode);
        }

        /// <summary>
        /// The native buffer is passed on as the same IntPtr and length, first to event subscribers
        /// and then to the observer. This method copies nothing, so both read the memory the caller
        /// supplied.
        /// </summary>
        public void onMicDataByAEReady(bool isFloat, uint samplesPerSec, uint numChannels, uint bitsPerSample, uint containerSize, ulong timeStamp, IntPtr dataPtr, uint dataLen)
        {
            MicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
            observer?.onMicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            ConfMgmtStateChanged(info);
            observer?.onConfMgmtStateChanged(info);
        }

        public void VideoSourceRequestedToEvent(VideoStreamRequestInfoManaged info)
        {
            VideoSourceRequested(info);
            observer?.onVideoSourceRequested(info);
        }

        public void VideoSourceReleasedToEvent(SourceIDInfoManaged info)
        {
            VideoSourceReleased(info);
            observer?.onVideoSourceReleased(info);
        }

        public void AudioSourceRequestedToEvent(SourceIDInfoManaged info)
        {
            AudioSourceRequested(info);
            observer?.onAudioSourceRequested(info);
        }

        public void AudioSourceReleasedToEvent(SourceIDInfoManaged info)
        {
            AudioSourceReleased(info);
            observer?.onAudioSourceReleased(info);
        }

        public void VideoStreamChangedToEvent(LayoutChangedInfoManaged info)
        {
            VideoStreamChanged(info);
            observer?.onVideoStreamChanged(info);
        }

        /// <summary>
        /// Takes UILayoutResultManaged and raises VideoStreamChangedUI. It reaches the observer
        /// through the onVideoStreamChanged overload for that type, not the one used by
        /// VideoStreamChangedToEvent.
        /// </summary>
        public void VideoStreamChangedUIToEvent(UILayoutResultManaged info)
        {
            VideoStreamChangedUI(info);
            observer?.onVideoStreamChanged(info);
        }

        public void onConfInfoChanged(ConfInfoManaged info)
        {
            ConfInfoChanged(info);
            observer?.onConfInfoChanged(info);
        }

        public void onHoldMedia(int callIndex, bool onHold)
        {
            HoldMedia(callIndex, onHold);
            observer?.onHoldMedia(callIndex, onHold);
        }

        public void onHowlingDetected(bool detected)
        {
            HowlingDetected();
            observer?.onHowlingDetected(detected);
        }

        /// <summary>
        /// level is handed on unchanged, with no range check here.
        /// </summary>
        public void onNetworkIndicatorLevel(int level)
        {
            NetworkIndicatorLevel(level);
            observer?.onNetworkIndicatorLevel(level);
        }

        /// <summary>
        /// rosterInfo is passed whole to both receivers; bulk roster updates go through
        /// onBulkRosterChanged instead.
        /// </summary>
        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            RosterChanged(rosterInfo);
            observer?.onRosterChanged(rosterInfo);
        }

        public void onFileReady(string bizId, string recordFilePath)
        {
            FileReady();
            observer?.onFileReady(bizId, recordFilePath);
        }

        public void onAiFaceRecv(AIParamManaged info)
        {
            AiFaceRecv(info);
            observer?.onAiFaceRecv(info);
        }

        public void onBroadcastRecv(string info)
        {
            BroadcastRecv(info);
            observer?.onBroadcastRecv(info);
        }

        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
            InspectionInfoChange(info);
            observer?.onInspectionInfoChange(info);
        }

        public void onMicClippingDetected()
        {
            MicClippingDetected();
            observer?.onMicClippingDetected();
        }

        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            MicArrayBestMicChanged(info);
            observer?.onMicArrayBestMicChanged(info);
        }

        public void onUdpBlockReport()
        {
            UdpBlockReport();
            observer?.onUdpBlockReport();
        }

        public void onStartMotor(CameraOperateManaged info)
        {
            StartMotor(info);
            observer?.onStartMotor(info);
        }

        /// <summary>
        /// The parameterless motor, tilt and zoom stop notifications carry no data; only the fact
        /// of the call is passed on.
        /// </summary>
        public void onStopMotor()
        {
            StopMotor();
            observer?.onStopMotor();
        }

        public void onStopTiltCamera()
        {
            StopTiltCamera();
            observer?.onStopTiltCamera();
        }

        public void onStopZoom()
        {
            StopZoom();
            observer?.onStopZoom();
        }

        /// <summary>
        /// The int status is forwarded without interpretation.
        /// </summary>
        public void onVideoStatusChange(int status)
        {
            VideoStatusChange(status);
            observer?.onVideoStatusChange(status);
        }

        public void MediaFileEventToEvent(MediaFileEventArgMananged arg)
        {
            MediaFileEvent(arg);
            observer?.onMediaFileEvent(arg);
        }

        /// <summary>
        /// The call index, state, mode and reason string are passed in this order to both the
        /// raiser and the observer.
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            DualStreamStateChanged(callIndex, state, mode, reason);
            observer?.onDualStreamStateChanged(callIndex, state, mode, reason);
        }

        /// <summary>
        /// Each of the three extended-stream entry points takes one managed info object and
        /// forwards it unchanged. State changes, received video and removed video stay separate
        /// notifications.
        /// </summary>
        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
            ExStreamStateChanged(info);
            observer?.onExStreamStateChanged(info);
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            ExStreamVideoReceived(info);
            observer?.onExStreamVideoReceived(info);
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            ExStreamVideoRemoved(info);
            observer?.onExStreamVideoRemoved(info);
        }

        /// <summary>
        /// Here, and for current speakers, GPU info and mic energy, the base methods carry a Handle
        /// prefix instead of the plain event name.
        /// </summary>
        public void onBulkRosterChanged(BulkRosterInfoManaged rosterInfo)
        {
            HandleBulkRosterChanged(rosterInfo);
            observer?.onBulkRosterChanged(rosterInfo);
        }

        public void onSurveillanceLayoutInfoChanged(string layoutStr)
        {
            SurveillanceLayoutInfoChanged(layoutStr);
            observer?.onSurveillanceLayoutInfoChanged(layoutStr);
        }

        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            VideoInputAbnormalDetected(bFrozen, bPureColor);
            observer?.onVideoInputAbnormalDetected(bFrozen, bPureColor);
        }

        public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            VideoStreamInfo(info);
            observer?.onVideoStreamInfo(info);
        }

        public void onInOutReminder(InOutReminderManaged inOutObj)
        {
            InOutReminder(inOutObj);
            observer?.onInOutReminder(inOutObj);
        }

        /// <summary>
        /// The capital O matches the observer method of the same name, OnNeedChangeCallMode.
        /// </summary>
        public void OnNeedChangeCallMode(CallModeInfoManaged info)
        {
            NeedChangeCallMode(info);
            observer?.OnNeedChangeCallMode(info);
        }

        /// <summary>
        /// The same list reference goes to subscribers and then to the observer, so a subscriber
        /// that changes the list changes what the observer receives.
        /// </summary>
        public void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
        {
            HandleCurrentSpeakers(speakersList);
            observer?.onCurrentSpeakers(speakersList);
        }

        /// <summary>
        /// Like the two methods after it, this forwards only to the observer and raises no base
        /// event.
        /// </summary>
        public void onLocalRecordStatusChanged(bool isInRecord, string bizId)
        {
            observer?.onLocalRecordStatusChanged(isInRecord, bizId);
        }

        public void onLocalRecordResult(bool isSuccess, LocalRecordCode code, string filePath, string bizId)
        {
            observer?.onLocalRecordResult(isSuccess, code, filePath, bizId);
        }

        public void onLocalRecordDbChanged(LocalRecording[] records)
        {
            observer?.onLocalRecordDbChanged(records);
        }

        /// <summary>
        /// The array is shared in the same way, so subscribers and the observer get one instance.
        /// </summary>
        public void onGPUInfoResult(string[] gInfo)
        {
            HandleOnGPUInfoResultChanged(gInfo);
            observer?.onGPUInfoResult(gInfo);
        }

        /// <summary>
        /// Forwards only to the observer.
        /// </summary>
        public void onLoopMsgReport(bool isNormalState)
        {
            observer?.onLoopMsgReport(isNormalState);
        }

        /// <summary>
        /// energy is forwarded as received, with no scaling or range check here.
        /// </summary>
        public void onMicOutEnergyReport(int energy)
        {
            HandleOnMicOutEnergyReport(energy);
            observer?.onMicOutEnergyReport(energy);
        }
    }
}
