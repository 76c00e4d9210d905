/*
 * Relays notifications as .NET events: each public event has a matching method that fires it, and
 * code that calls those methods pushes data out to whatever handlers have subscribed. The firing
 * methods are protected, except HandleBulkRosterChanged, which is public. So in general only this
 * class or a subclass can raise an event, while outside code can only add or remove handlers. The
 * only state is each event's own delegate list. A handler must subscribe before the matching
 * method runs, because nothing is queued or replayed. Every firing method checks for subscribers
 * and then calls them synchronously on the caller's thread, passing its arguments on unchanged.
 */
using System;
using System.Collections.Generic;
using WinXYSDK;


namespace VellaLix.Service
{
    /// <summary>
    /// Has no constructor logic and no fields apart from the event delegates, so it starts with no
    /// subscribers. It is public and not sealed, so a subclass can call the protected firing
    /// methods. Inside the class, each field-like event name refers to its backing multicast
    /// delegate, which is null until the first handler is added and goes back to null once the last
    /// handler is removed.
    /// </summary>
    public class WinXYSDKEvents
    {
        /// <summary>
        /// The handler receives the same byte array the caller passed, not a copy. If one
        /// subscriber changes its contents, later subscribers and the caller see the change.
        /// </summary>
        public event Action<byte[], bool> OnCallMsgSendRequest;
        /// <summary>
        /// The null check makes firing with no subscribers a silent no-op: the array and flag are
        /// dropped. Handlers run in the order they subscribed. If one throws, the exception
        /// propagates to this method's caller and later handlers are skipped. For example, with
        /// handlers A then B, a throw in A means B never runs.
        /// </summary>
        protected void CallMsgSendRequest(byte[] info, bool isSurv)
        {
            if (OnCallMsgSendRequest != null)
            {
                OnCallMsgSendRequest(info, isSurv);
            }
        }

        public event Action<CallExceptionInfoManaged> OnCallException;
        /// <summary>
        /// The same pattern is used for every event below. The method returns only after all
        /// handlers have finished, so a slow handler delays whatever code called it.
        /// </summary>
        protected void CallException(CallExceptionInfoManaged info)
        {
            if (OnCallException != null)
            {
                OnCallException(info);
            }
        }

        public event Action<CallStateChangedInfoManaged> OnCallStateUpdated;
        protected void CallStateUpdated(CallStateChangedInfoManaged info)
        {
            if (OnCallStateUpdated != null)
            {
                OnCallStateUpdated(info);
            }
        }

        public event Action<RecordStateChangedManaged> OnRecordingStateChanged;
        protected void RecordingStateChanged(RecordStateChangedManaged info)
        {
            if (OnRecordingStateChanged !=null)
            {
                OnRecordingStateChanged(info);
            }
        }

        /// <summary>
        /// The acknowledgement is a plain string forwarded as received. This class does not parse
        /// or check it, so null or an empty string reaches handlers unchanged.
        /// </summary>
        public event Action<string> OnOperateRecordAck;
        protected void OperateRecordAck(string ack)
        {
            if (OnOperateRecordAck != null)
            {
                OnOperateRecordAck(ack);
            }
        }

        public event Action<RecordStateNotifyManaged> OnRecordingStateNotification;
        protected void RecordingStateNotification(RecordStateNotifyManaged info)
        {
            if (OnRecordingStateNotification != null)
            {
                OnRecordingStateNotification(info);
            }
        }

        public event Action<IncomingCallInfoManaged> OnCallInvitation;
        protected void CallInvitation(IncomingCallInfoManaged info)
        {
            if (OnCallInvitation != null)
            {
                OnCallInvitation(info);
            }
        }

        /// <summary>
        /// Uses the same IncomingCallInfoManaged payload as OnCallInvitation but a separate
        /// delegate list. A handler attached to one of the two events does not receive the other.
        /// </summary>
        public event Action<IncomingCallInfoManaged> OnConfCall;
        protected void ConfCall(IncomingCallInfoManaged info)
        {
            if (OnConfCall != null)
            {
                OnConfCall(info);
            }
        }

        public event Action<ConfereeStateInfoManaged> OnConfereeStateChanged;
        protected void ConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            if (OnConfereeStateChanged !=null)
            {
                OnConfereeStateChanged(info);
            }
        }

        public event Action<CallEventReportInfoManaged> OnCallEventReport;
        protected void CallEventReport(CallEventReportInfoManaged param)
        {
            if (OnCallEventReport != null)
            {
                OnCallEventReport(param);
            }
        }

        public event Action<CallReplaceInfoManaged> OnCallReplace;
        protected void CallReplace(CallReplaceInfoManaged info)
        {
            if (OnCallReplace !=null)
            {
                OnCallReplace(info);
            }
        }

        public event Action<WhiteboardStateInfoManaged> OnWhiteboardStateChanged;
        protected void WhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            if (OnWhiteboardStateChanged != null)
            {
                OnWhiteboardStateChanged(info);
            }
        }

        public event Action<AnnotationStateInfoManaged> OnAnnotationStateChanged;
        protected void AnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            if (OnAnnotationStateChanged != null)
            {
                OnAnnotationStateChanged(info);
            }
        }

        public event Action<ConfMgmtInfoManaged> OnConfMgmtStateChanged;
        protected void ConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            if (OnConfMgmtStateChanged != null)
            {
                OnConfMgmtStateChanged(info);
            }
        }

        public event Action<VideoStreamRequestInfoManaged> OnVideoSourceRequested;
        protected void VideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
            if (OnVideoSourceRequested != null)
            {
                OnVideoSourceRequested(info);
            }
        }

        public event Action<VideoExceptionInfoManaged> OnVideoInputException;
        protected void VideoInputException(VideoExceptionInfoManaged info)
        {
            if (OnVideoInputException != null)
            {
                OnVideoInputException(info);
            }
        }

        /// <summary>
        /// OnVideoSourceReleased and the audio source and sink events that follow all carry
        /// SourceIDInfoManaged. Each keeps its own subscriber list, so a handler must subscribe to
        /// each event it needs.
        /// </summary>
        public event Action<SourceIDInfoManaged> OnVideoSourceReleased;
        protected void VideoSourceReleased(SourceIDInfoManaged info)
        {
            if (OnVideoSourceReleased != null)
            {
                OnVideoSourceReleased(info);
            }
        }

        public event Action<SourceIDInfoManaged> OnAudioSourceRequested;
        protected void AudioSourceRequested(SourceIDInfoManaged info)
        {
            if (OnAudioSourceRequested != null)
            {
                OnAudioSourceRequested(info);
            }
        }

        public event Action<SourceIDInfoManaged> OnAudioSourceReleased;
        protected void AudioSourceReleased(SourceIDInfoManaged info)
        {
            if (OnAudioSourceReleased != null)
            {
                OnAudioSourceReleased(info);
            }
        }

        public event Action<SourceIDInfoManaged> OnAudioSinkRequested;
        protected void AudioSinkRequested(SourceIDInfoManaged info)
        {
            if (OnAudioSinkRequested != null)
            {
                OnAudioSinkRequested(info);
            }
        }

        public event Action<SourceIDInfoManaged> OnAudioSinkReleased;
        protected void AudioSinkReleased(SourceIDInfoManaged info)
        {
            if (OnAudioSinkReleased != null)
            {
                OnAudioSinkReleased(info);
            }
        }

        public event Action<CDREventInfoManaged> OnCDRReport;
        protected void CDRReport(CDREventInfoManaged info)
        {
            if (OnCDRReport != null)
            {
                OnCDRReport(info);
            }
        }

        public event Action<EventReportInfoManaged> OnEventReport;
        protected void EventReport(EventReportInfoManaged info)
        {
            if (OnEventReport != null)
            {
                OnEventReport(info);
            }
        }

        /// <summary>
        /// The call index and hold flag are passed through as given. No range check is made, so a
        /// negative or stale index still reaches handlers.
        /// </summary>
        public event Action<int, bool> OnHoldMedia;
        protected void HoldMedia(int callIndex, bool onHold)
        {
            if (OnHoldMedia != null)
            {
                OnHoldMedia(callIndex, onHold);
            }
        }

        /// <summary>
        /// The level is forwarded as a raw int. This class applies no clamping or mapping to a
        /// scale.
        /// </summary>
        public event Action<int> OnNetworkIndicatorLevel;
        protected void NetworkIndicatorLevel(int level)
        {
            if (OnNetworkIndicatorLevel != null)
            {
                OnNetworkIndicatorLevel(level);
            }
        }

        /// <summary>
        /// Packs three separate values into a three-argument delegate, so handlers get them in the
        /// order call index, start flag, then URI string. Swapping the order here would silently
        /// mismatch the positional handler parameters.
        /// </summary>
        public event Action<int, bool, string> OnLiveStatusNotification;
        protected void LiveStatusNotification(int callIndex, bool isStart, string uri)
        {
            if (OnLiveStatusNotification != null)
            {
                OnLiveStatusNotification(callIndex, isStart, uri);
            }
        }


        public event Action<UILayoutResultManaged> OnVideoStreamChangedUI;
        protected void VideoStreamChangedUI(UILayoutResultManaged info)
        {
            if (OnVideoStreamChangedUI != null)
            {
                OnVideoStreamChangedUI(info);
            }
        }

        public event Action<LayoutChangedInfoManaged> OnVideoStreamChanged;
        protected void VideoStreamChanged(LayoutChangedInfoManaged info)
        {
            if (OnVideoStreamChanged != null)
            {
                OnVideoStreamChanged(info);
            }
        }

        public event Action<RosterInfoManaged> OnRosterChanged;
        protected void RosterChanged(RosterInfoManaged info)
        {
            if (OnRosterChanged != null)
            {
                OnRosterChanged(info);
            }
        }

        public event Action<ConfInfoManaged> OnConfInfoChanged;
        protected void ConfInfoChanged(ConfInfoManaged info)
        {
            if (OnConfInfoChanged != null)
            {
                OnConfInfoChanged(info);
            }
        }


        public event Action<IMNotificationManaged> OnIMNotification;
        protected void IMNotification(IMNotificationManaged info)
        {
            if (OnIMNotification != null)
            {
                OnIMNotification(info);
            }
        }

        /// <summary>
        /// This and the other parameterless events carry no data. A handler learns only that the
        /// event fired and must fetch any details elsewhere.
        /// </summary>
        public event Action OnFileReady;
        protected void FileReady()
        {
            if (OnFileReady != null)
            {
                OnFileReady();
            }
        }

        public event Action OnRecordExpired;
        protected void RecordExpired()
        {
            if (OnRecordExpired != null)
            {
                OnRecordExpired();
            }
        }


        public event Action<AIParamManaged> OnAiFaceRecv;
        protected void AiFaceRecv(AIParamManaged info)
        {
            if (OnAiFaceRecv != null)
            {
                OnAiFaceRecv(info);
            }
        }

        public event Action OnFaceDetected;
        protected void FaceDetected()
        {
            if (OnFaceDetected != null)
            {
                OnFaceDetected();
            }
        }

        public event Action OnMotionDetected;
        protected void MotionDetected()
        {
            if (OnMotionDetected != null)
            {
                OnMotionDetected();
            }
        }


        public event Action OnHowlingDetected;
        protected void HowlingDetected()
        {
            if (OnHowlingDetected != null)
            {
                OnHowlingDetected();
            }
        }


        public event Action OnMicClippingDetected;
        protected void MicClippingDetected()
        {
            if (OnMicClippingDetected != null)
            {
                OnMicClippingDetected();
            }
        }


        public event Action<MicVolumeInfoManaged> OnSetMicVolumeRequest;
        protected void SetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            if (OnSetMicVolumeRequest != null)
            {
                OnSetMicVolumeRequest(info);
            }
        }


        public event Action<MicArrayBestMicInfoManaged> OnMicArrayBestMicChanged;
        protected void MicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            if (OnMicArrayBestMicChanged != null)
            {
                OnMicArrayBestMicChanged(info);
            }
        }


        public event Action<CameraOperateManaged> OnStartMotor;
        protected void StartMotor(CameraOperateManaged info)
        {
            if (OnStartMotor != null)
            {
                OnStartMotor(info);
            }
        }


        /// <summary>
        /// The blank line inside the block does not matter. The body behaves the same as the other
        /// parameterless firing methods.
        /// </summary>
        public event Action OnUdpBlockReport;
        protected void UdpBlockReport()
        {
            if (OnUdpBlockReport != null)
            {
                OnUdpBlockReport();

            }
        }

        public event Action OnStopMotor;
        protected void StopMotor()
        {
            if (OnStopMotor != null)
            {
                OnStopMotor();
            }
        }

        public event Action OnStopZoom;
        protected void StopZoom()
        {
            if (OnStopZoom != null)
            {
                OnStopZoom();
            }
        }


        public event Action OnStopTiltCamera;
        protected void StopTiltCamera()
        {
            if (OnStopTiltCamera != null)
            {
                OnStopTiltCamera();
            }
        }


        public event Action OnUploadFile;
        protected void UploadFile()
        {
            if (OnUploadFile != null)
            {
                OnUploadFile();
            }
        }

        public event Action OnEVBiasChange;
        protected void EVBiasChange()
        {
            if (OnEVBiasChange != null)
            {
                OnEVBiasChange();
            }
        }

        public event Action OnEVBiasReset;
        protected void EVBiasReset()
        {
            if (OnEVBiasReset != null)
            {
                OnEVBiasReset();
            }
        }


        public event Action<int> OnVideoStatusChange;
        protected void VideoStatusChange(int status)
        {
            if (OnVideoStatusChange != null)
            {
                OnVideoStatusChange(status);
            }
        }

        public event Action OnRelayInfoChanged;
        protected void RelayInfoChanged()
        {
            if (OnRelayInfoChanged != null)
            {
                OnRelayInfoChanged();
            }
        }

        public event Action OnMediaException;
        protected void MediaException()
        {
            if (OnMediaException != null)
            {
                OnMediaException();
            }
        }

        public event Action OnDummyKeyFrameRequest;
        protected void DummyKeyFrameRequest()
        {
            if (OnDummyKeyFrameRequest != null)
            {
                OnDummyKeyFrameRequest();
            }
        }

        public event Action<MediaFileEventArgMananged> OnMediaFileEvent;
        protected void MediaFileEvent(MediaFileEventArgMananged info)
        {
            if (OnMediaFileEvent != null)
            {
                OnMediaFileEvent(info);
            }
        }

        /// <summary>
        /// The call index, state, mode and reason string are handed to subscribers in exactly this
        /// positional order. A handler declared with a different parameter order for the same types
        /// would not compile, but any reordering here must be matched in every subscriber.
        /// </summary>
        public event Action<int, DualStreamStateManaged, DualStreamModeManaged, string> OnDualStreamStateChanged;
        protected void DualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            if (OnDualStreamStateChanged != null)
            {
                OnDualStreamStateChanged(callIndex, state,mode, reason);
            }
        }

        public event Action<string> OnSocksProxyValidateCompleted;
        protected void SocksProxyValidateCompleted(string errorCode)
        {
            if (OnSocksProxyValidateCompleted != null)
            {
                OnSocksProxyValidateCompleted(errorCode);
            }
        }

        public event Action<string> OnSurveillanceLayoutInfoChanged;
        protected void SurveillanceLayoutInfoChanged(string layoutStr)
        {
            if (OnSurveillanceLayoutInfoChanged != null)
            {
                OnSurveillanceLayoutInfoChanged(layoutStr);
            }
        }

        public event Action<string> OnBroadcastRecv;
        protected void BroadcastRecv(string info)
        {
            if (OnBroadcastRecv != null)
            {
                OnBroadcastRecv(info);
            }
        }

        public event Action<InspectionInfoManaged> OnInspectionInfoChange;
        protected void InspectionInfoChange(InspectionInfoManaged info)
        {
            if (OnInspectionInfoChange != null)
            {
                OnInspectionInfoChange(info);
            }
        }

        public event Action<ExStreamStateManaged> OnExStreamStateChanged;
        protected void ExStreamStateChanged(ExStreamStateManaged info)
        {
            if (OnExStreamStateChanged != null)
            {
                OnExStreamStateChanged(info);
            }
           
        }

        public event Action<ExStreamVideoInfoManaged> OnExStreamVideoReceived;
        protected void ExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            if (OnExStreamVideoReceived != null)
            {
                OnExStreamVideoReceived(info);
            }
        }

        public event Action<ExStreamVideoInfoManaged> OnExStreamVideoRemoved;
        protected void ExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            if (OnExStreamVideoRemoved != null)
            {
                OnExStreamVideoRemoved(info);
            }
        }

        /// <summary>
        /// The two flags are independent, so both can be true in one call. Subscribers receive them
        /// as separate positional booleans: frozen first, pure color second.
        /// </summary>
        public event Action<Boolean,Boolean> OnVideoInputAbnormalDetected;
        protected void VideoInputAbnormalDetected(Boolean bFrozen, Boolean bPureColor)
        {
            if (OnVideoInputAbnormalDetected != null)
            {
                OnVideoInputAbnormalDetected(bFrozen, bPureColor);
            }
        }

        public event Action<VideoStreamNameManaged,Boolean> OnEncoderCapabilityChanged;
        protected void EncoderCapabilityChanged(VideoStreamNameManaged streamName, Boolean available)
        {
            if (OnEncoderCapabilityChanged != null)
            {
                OnEncoderCapabilityChanged(streamName, available);
            }
        }

        public event Action<VideoStreamInfoManagedAnnotation> OnVideoStreamInfo;
        protected void VideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            if(OnVideoStreamInfo !=null)
            {
                OnVideoStreamInfo(info);
            }
        }

        public event Action<InOutReminderManaged> OnInOutReminder;
        protected void InOutReminder(InOutReminderManaged info)
        {
            if (OnInOutReminder != null)
            {
                OnInOutReminder(info);
            }
        }

        /// <summary>
        /// The event name ends in Event while its firing method drops the On prefix and the suffix.
        /// Code searching for the pair has to match these names as they stand.
        /// </summary>
        public event Action<CallModeInfoManaged> OnNeedChangeCallModeEvent;
        protected void NeedChangeCallMode(CallModeInfoManaged info)
        { 
            if(OnNeedChangeCallModeEvent!= null)
            {
                OnNeedChangeCallModeEvent(info);
            }
        }

        public event Action<int, string> OnRequestSpeakInfoChanged;
        protected void RequestSpeakInfoChanged(int callIndex,string info)
        {
            if (OnRequestSpeakInfoChanged != null)
            {
                OnRequestSpeakInfoChanged(callIndex, info);
            }
        }

        /// <summary>
        /// Eight positional values describe one audio buffer: the sample format flag, rate, channel
        /// count, bit depth, container size, timestamp, pointer and byte length.
        /// </summary>
        public event Action<Boolean, UInt32, UInt32, UInt32, UInt32, UInt64, IntPtr, UInt32> OnMicDataByAEReady;
        /// <summary>
        /// The IntPtr and length are passed through without being read, copied or pinned here.
        /// Handlers get the raw address and should treat dataLen as the byte count for it. Any
        /// handler that keeps the pointer after returning relies on memory this method does not
        /// manage.
        /// </summary>
        protected void MicDataByAEReady(Boolean isFloat, UInt32 samplePerSec, UInt32 numChannels,
            UInt32 bitsPerSample, UInt32 containerSize, UInt64 timeStamp, IntPtr dataPtr, UInt32 dataLen)
        {
            if (OnMicDataByAEReady != null)
            {
                OnMicDataByAEReady(isFloat, samplePerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
            }
        }

        /// <summary>
        /// Handlers share the caller's list instance. Adding or removing items in one handler
        /// changes what later handlers and the caller see.
        /// </summary>
        public event Action<IList<SpeakersInfoPutManaged>> OnCurrentSpeakers;
        protected void HandleCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
        {
            if (OnCurrentSpeakers != null)
            {
                OnCurrentSpeakers(speakersList);
            }
        }

        public event Action<BulkRosterInfoManaged> OnBulkRosterChanged;
        /// <summary>
        /// Unlike the other firing methods this one is public, so any code holding an instance can
        /// raise OnBulkRosterChanged directly, not only a subclass.
        /// </summary>
        public void HandleBulkRosterChanged(BulkRosterInfoManaged info)
        {
            if (OnBulkRosterChanged != null)
            {
                OnBulkRosterChanged(info);
            }
        }

        /// <summary>
        /// The array is forwarded by reference. A null or empty array reaches handlers unchanged,
        /// since this method does not inspect it.
        /// </summary>
        public event Action<String[]> OnGPUInfoResult;
        protected void HandleOnGPUInfoResultChanged(String[] gpuInfos)
        {
            if (OnGPUInfoResult != null)
            {
                OnGPUInfoResult(gpuInfos);
            }
        }

        /// <summary>
        /// 音频输出能量回调
        /// </summary>
        public event Action<int> OnMicOutEnergyReport;
        /// <summary>
        /// The energy value is passed on as an untransformed int. With no subscribers the value is
        /// discarded, as with every other event here.
        /// </summary>
        protected void HandleOnMicOutEnergyReport(int energy)
        {
            if (OnMicOutEnergyReport != null)
            {
                OnMicOutEnergyReport(energy);
            }
        }
        
    }
}
