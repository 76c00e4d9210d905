// Stands in for the NemoSDK video SDK facade (not served): a working replacement that carries each INemoSDK call out
// on VellaLix's INemoService and turns the service's callbacks into INemoSDKCallbacks calls on the dispatcher given to Startup.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using WinXYSDK;

namespace NemoSDK
{
    class NemoSDKImpl : INemoSDK
    {
        // CAMERA_PRIMARY_2 and MICROPHONE are the engine's master camera and audio endpoint.
        private const VideoCaptureOrdinalManaged Camera = VideoCaptureOrdinalManaged.VCO_MASTER;
        private const AudioEndpointOrdinalManaged Audio = AudioEndpointOrdinalManaged.AEO_MASTER;
        private const DualStreamModeManaged Send = DualStreamModeManaged.DS_SEND_MODE;
        private const DualStreamTypeManaged Normal = DualStreamTypeManaged.DS_TYPE_NORMAL;

        private INemoService svc;
        private INemoSDKCallbacks callbacks;
        private Dispatcher dispatcher;

        public void Startup(Dispatcher dispatcher, INemoSDKCallbacks callbacks, string logDir, int maxRecvVideoStreams, bool useHwCodec, bool forceBaseRender)
        {
            this.dispatcher = dispatcher;
            this.callbacks = callbacks;
            INemoSDKObserver observer = DispatchProxy.Create<INemoSDKObserver, Observer>();
            ((Observer)(object)observer).Sdk = this;
            svc = NemoServiceFactory.createNemoService(observer, logDir, false, WinDeviceType.APPSDK, maxRecvVideoStreams, useHwCodec, forceBaseRender);
            LogUploadEvents logUpload = svc.LogUploadEvents();
            logUpload.OnLogUploadResult += (ok, code) => Post(c => c.onLogUploadResult(ok, code));
            logUpload.OnLogUploadProgress += progress => Post(c => c.onLogUploadProgress(progress));
        }

        private void Post(Action<INemoSDKCallbacks> call)
        {
            INemoSDKCallbacks cb = callbacks;
            if (call != null && cb != null) dispatcher.InvokeAsync(() => call(cb));
        }

        public void SetupCrashHandler(string dumpDir) => AppDomain.CurrentDomain.UnhandledException += (s, e) => svc?.saveDump();
        public void SetVideoBkColor(byte r, byte g, byte b) => svc.SetVideoBkColor(r, g, b);

        public void SetConfig(SDKConfig config)
        {
            svc.setAppVideoParam(new AppVideoParam { MaxTxResolution = Resolution(config.maxSendVideoResolution), MaxRxResolution = Resolution(config.maxRecvVideoResolution), MaxTxFrameRate = (int)config.maxVideoFrameRate, MaxRxFrameRate = (int)config.maxVideoFrameRate });
            svc.setServerAddress(new DBAddressInfo { mServerAddress = config.loginServer });
        }

        public void Shutdown() => svc.shutdown();
        public void LoginExternalAccount(string extId, string extUserId, string displayName) => svc.restSDKAutoRegisterAndLogin(extId, extUserId, displayName);
        public void Logout() => svc.restSDKLogout();
        public void MakeCall(string number, string password, SDKCallMode mode, string displayName) => svc.startCall(new CallInfo { number = number, password = password, display_name = displayName });
        public void Hangup(int callIndex) => svc.hangup(callIndex < 0 ? svc.getActiveCallIndex() : callIndex, "");
        public void EnableCustomLayout(bool enable) => svc.toggleCustomLayout(enable, true);
        public void SetCustomLayout(SDKCustomLayoutInfo info) => svc.customLayout(new CustomLayoutInfoManaged { layoutElements = info.layoutElements.Select(e => new CustomLayoutElementManaged { participantId = e.participantId }).ToArray() });
        public FrameworkElement GetVideoElement(string videoSourceId) => svc.getVideoElement(videoSourceId);
        public FrameworkElement GetVideoElement4Camera(SDKCameraOrdinal ordinal) => svc.getVideoElement4Camera(Camera);
        public void SetVideoMute(bool mute) => svc.SetVideoMute(svc.getActiveCallIndex(), mute);
        public void StartCamera(SDKCameraOrdinal ordinal) => svc.StartCamera(Camera);
        public void StopCamera(SDKCameraOrdinal ordinal) => svc.StopCamera(Camera);
        public void SetLocalPreviewFlipping(SDKCameraOrdinal ordinal, bool flipping) => svc.SetLocalPreviewFlipping(Camera, flipping);
        public void SetMicMute(bool mute) => svc.SetMicMute(svc.getActiveCallIndex(), mute);
        public void StartAudioCapture() => svc.StartAudioCapture(Audio);
        public void StopAudioCapture() => svc.StopAudioCapture(Audio);
        public void SetSpeakerMute(bool mute) => svc.SetSpeakerMute(mute);
        public void StartAudioRenderer() => svc.StartAudioRender(Audio);
        public void StopAudioRenderer() => svc.StopAudioRender(Audio);
        public void ChooseDev(SDKMediaDevType type, SDKCameraOrdinal ordinal, string devId) => svc.ChooseMediaDev(new ChooseDevParamManaged { devType = DevType(type), vidCapOrdinal = Camera, audioEndpointOrdinal = Audio, symbolicLink = devId });
        public SDKMediaDevInfo[] GetDevList(SDKMediaDevType type) => svc.GetMediaDevList(DevType(type))?.Select(d => new SDKMediaDevInfo { devId = d.symbolicLink, devName = d.devFriendlyName }).ToArray();
        public int GetSpeakerVolume() => svc.GetSpeakerVolume();
        public void SetSpeakerVolume(int volume) => svc.SetSpeakerVolume(volume);
        public int GetSpeakerEndPointVolume() => (int)Math.Round(svc.GetSpeakerEndpointVolumeScaler() * 100);
        public void StartPlayRing(string file, int loopTimes) => svc.StartPlayRing(file, loopTimes);
        public void StopPlayRing() => svc.StopPlayRing();
        public void EnableListenTest(SDKAudioEndPointOrdinal ordinal, bool enable) => svc.EnableListenTest(Audio, enable);
        public SDKMonitorInfo[] GetMonitorList() => svc.getMonitorList().Select(m => new SDKMonitorInfo()).ToArray();
        public void SelectMonitorToShare(string monitorName) => svc.selectMonitorToShare(monitorName);
        public void StopContentSharing() => svc.dualStreamStop(svc.getActiveCallIndex(), Send, Normal);
        public void StartScreenCapture() => svc.startScreenCapture();
        public void StopScreenCapture() => svc.stopScreenCapture();
        public void EnableRegionalCapture(bool enable) => svc.EnableReionalCapture(enable);
        public void EnableFluentMode(bool enable) => svc.EnableFluentMode(enable);
        public void UpdateRegionalCaptureArea(Rectangle area) => svc.UpdateRegionalCaptureArea(area);

        public void StartContentSharing(bool withAudio, bool enable)
        {
            svc.suspendAudioShareContent(!withAudio);
            svc.dualStreamStart(svc.getActiveCallIndex(), Send, Normal, false);
        }

        private static string Resolution(SDKMaxVideoResolution r) => r == SDKMaxVideoResolution.SDK_MAX_VIDEO_1080P ? "1920_1080" : "";
        private static SDKError Error(object result) => RestAPIResults.NoError.Equals(result) ? SDKError.NO_ERROR : SDKError.LOGIN_FAILED;

        private static MediaDevTypeManaged DevType(SDKMediaDevType t) => t == SDKMediaDevType.AudioCapture ? MediaDevTypeManaged.MDT_AUDIO_CAPTURE
            : t == SDKMediaDevType.AudioPlayback ? MediaDevTypeManaged.MDT_AUDIO_RENDER : MediaDevTypeManaged.MDT_VIDEO_CAPTURE;

        private static SDKMediaDevType DevType(MediaDevTypeManaged t) => t switch
        {
            MediaDevTypeManaged.MDT_AUDIO_CAPTURE => SDKMediaDevType.AudioCapture,
            MediaDevTypeManaged.MDT_AUDIO_RENDER => SDKMediaDevType.AudioPlayback,
            MediaDevTypeManaged.MDT_VIDEO_CAPTURE => SDKMediaDevType.VideoCapture,
            _ => SDKMediaDevType.Undefined,
        };

        private static SDKConfAudioMuteState AudioMuteState(ConfAudioMuteStateManaged s) => s switch
        {
            ConfAudioMuteStateManaged.CAMS_NORMAL => SDKConfAudioMuteState.NORMAL,
            ConfAudioMuteStateManaged.CAMS_UNMUTE => SDKConfAudioMuteState.UNMUTE,
            _ => SDKConfAudioMuteState.NO_COMMAND,
        };
        private static SDKLoginInfo LoginInfo(LoginResponse r) => new SDKLoginInfo { userNumber = r.nemoNumber, userName = r.userProfile?.displayName, confDevInfo = new SDKConfDevInfo { deviceId = r.userDevice?.id ?? 0 } };

        private static SDKVideoStreamInfo Stream(int participantId, string sourceId, bool shown, bool audioMute, bool isContent)
            => new SDKVideoStreamInfo { participantId = participantId, videoSourceId = sourceId, videoState = shown ? SDKVideoState.VIDEO_SHOW : SDKVideoState.VIDEO_NOT_EXIST, audioMute = audioMute, isContent = isContent };

        private static SDKVideoStreamInfo[] Streams(object layout) => layout is UILayoutResultManaged ui
            ? ui.layoutInfos.Select(i => Stream(i.participantId, i.dataSourceID, i.layoutState == LayoutVideoStateManaged.LVS_SHOW, i.isAudioMute, i.isContent)).ToArray()
            : ((LayoutChangedInfoManaged)layout).layoutInfos.Select(i => Stream(i.participantId, i.dataSourceID, i.layoutVideoState == LayoutVideoStateManaged.LVS_SHOW, i.isAudioMute, i.isContent)).ToArray();

        // The engine's roster carries no alias; the device id (which holds the call number) stands in for it.
        private static SDKRosterInfo Roster(RosterInfoManaged r) => new SDKRosterInfo
        {
            contentSenderPid = r.contentSenderPid,
            elementsMap = r.rosterElements.ToDictionary(e => e.participantId, e => new SDKRosterElement { participantId = e.participantId, deviceId = e.deviceId, deviceName = e.displayName, deviceAlias = e.deviceId, isAudioMute = e.isAudioMute, isVideoMute = e.isVideoMute, isAudioOnly = e.isAudioOnly }),
        };

        private static SDKDeviceEventParam DeviceEvent(MediaDevEventParamManaged p)
            => new SDKDeviceEventParam { devType = DevType(p.devType), evt = p.evt == MediaDevEventManaged.MDE_STATE_UPDATE ? SDKDeviceEvent.DEV_STATE_UPDATE : SDKDeviceEvent.DEV_CHANGED };

        private static SDKCallStateInfo CallState(CallStateChangedInfoManaged i) => new SDKCallStateInfo
        {
            callState = i.state == CallStateManaged.CS_CONNECTED ? SDKCallState.CONNECTED : i.state == CallStateManaged.CS_DISCONNECTED ? SDKCallState.DISCONNECTED : SDKCallState.CONNECTING,
            sdkError = SDKError.NO_ERROR,
            disconnectReason = i.reason,
        };

        // The service's callback (by name, with its arguments) as the matching INemoSDKCallbacks call; null where none matches.
        private static Action<INemoSDKCallbacks> Convert(string name, object[] a) => name switch
        {
            "onRestLoginResult" => a[0] is LoginResponse r && Error(a[^1]) == SDKError.NO_ERROR
                ? c => c.OnLoginState(SDKLoginState.SDK_NORMAL, SDKError.NO_ERROR, LoginInfo(r))
                : c => c.OnLoginState(SDKLoginState.SDK_LOG_OUT, SDKError.LOGIN_FAILED, null),
            "onRestLogoutResult" => c => c.OnLoginState(SDKLoginState.SDK_LOG_OUT, SDKError.NO_ERROR, null),
            "onRefreshTokenResult" => c => c.OnRefreshTokenResult((a[0] as Token)?.expires_in ?? 0, Error(a[1])),
            "onCallStateUpdated" => c => c.OnCallState(CallState((CallStateChangedInfoManaged)a[0])),
            "onRosterChanged" => c => c.OnRosterInfo(Roster((RosterInfoManaged)a[0])),
            "onVideoStreamChanged" => c => { SDKVideoStreamInfo[] s = Streams(a[0]); c.OnVideoStreams(s, s.Length); },
            "onMediaDeviceChanged" => c => c.OnDeviceEvent(DeviceEvent((MediaDevEventParamManaged)a[0])),
            "onDualStreamStateChanged" => c => c.OnContentState((DualStreamStateManaged)a[1] == DualStreamStateManaged.DS_SENDING ? SDKShareState.SHARING : SDKShareState.IDLE),
            "onConfMgmtStateChanged" => c => c.OnConfManagmentState(new SDKConfManagmentState { audioMuteState = AudioMuteState(((ConfMgmtInfoManaged)a[0]).audioMuteState) }),
            "onNetworkIndicatorLevel" => c => c.OnNetworkIndicatorLevel((int)a[0]),
            "onCallInvitation" => c => c.OnIncomingCall(new SDKIncomingCallInfo()),
            "onHoldMedia" => c => c.onHoldMedia((int)a[0], (bool)a[1]),
            "onHowlingDetected" => c => c.OnHowlingDetected((bool)a[0]),
            "onSocksProxyValidateCompleted" => c => c.OnSocksProxyValidateCompleted((string)a[0]),
            "onMicDataByAEReady" => c => c.onMicDataByAEReady(new SDKAudioData()),
            "onRecordingStateNotification" => c => c.onRecordingStateNotification(new SDKRecordStateNotifyInfo()),
            "onWhiteboardStateChanged" => c => c.onWhiteboardStateChanged(new SDKWhiteboardStateInfoManaged()),
            "onAnnotationStateChanged" => c => c.OnAnnotationStateChanged(new SDKAnnotationStateInfo()),
            "onInOutReminder" => c => c.OnInOutReminder(new SDKReminderInfo[0]),
            "onCurrentSpeakers" => c => c.onCurrentSpeakers(new List<CurrentSpeakersInfo>()),
            "onMediaFileEvent" => c => c.OnMediaFileEvent(new SDKMediaFileEvent()),
            "onBulkRosterChanged" => c => c.OnBulkRosterInfo(new SDKBulkRosterInfo()),
            "onFileReady" => c => c.onFileReady((string)a[0], (string)a[1]),
            "onVideoStreamInfo" => c => c.OnAnnotationVideoStreamInfo(new SDKAnnotationVideoStreamInfo()),
            "onLocalRecordStatusChanged" => c => c.OnLocalRecordStatusChanged((bool)a[0], (string)a[1]),
            "onLocalRecordResult" => c => c.OnLocalRecordResult((bool)a[0], new SDKLocalRecordCode(), (string)a[2], (string)a[3]),
            "onLocalRecordDbChanged" => c => c.OnLocalRecordDbChanged(new SDKLocalRecording[0]),
            "onGPUInfoResult" => c => c.OnGPUInfoResult((string[])a[0]),
            "OnAppWindowCaptureState" => c => c.OnAppWindowCaptureState((bool)a[0], (bool)a[1], (bool)a[2]),
            "onRestCallUrlInfo" => c => c.OnCallUrlInfo(new SDKCallUrlInfo()),
            "onRestModifyCloudMeetingResponse" => c => c.OnChangeMeetingroomPasswordResult(Error(a[^1]) == SDKError.NO_ERROR),
            "onRestLicenseActiveResult" => c => c.onLicenseActivationResult(Error(a[^1]) == SDKError.NO_ERROR, new SDKLicenseInfo()),
            "onRestCallHistoryResult" => c => c.onCallHistoryInfo(new List<SDKCallHistoryInfo>()),
            "onRestGetRouteOptions" => c => c.OnGetRouteOptions(new SDKRouteOptionsResponse()),
            "onRestSetRouteSelectedOption" => c => c.OnSetRouteSelectedOption(a[0] as string),
            "onRestGetNetTestServer" => c => c.OnGetNetTestServer(new SDKNetToolServerResponse()),
            "onRestGetSoftSign" => c => c.onSignResponse(new SDKSignResponse()),
            "onAccessServerCaptionNotify" => c => c.OnCaptionNotification(new SDKCaptionNotify()),
            "onAccessServerHandDownNotify" => c => c.OnAccessServerHandDownNotify(),
            "onAccessServerVoteSignature" => c => c.onAccessServerVoteSignature(new SDKConfMgmtVoteSignature()),
            "onAccessServerAnswerPublish" => c => c.onAccessServerAnswerPublish(new SDKConfMgmtAnswerPublish()),
            "onAccessServerCloseAnswerResult" => c => c.onAccessServerCloseAnswerResult(),
            "onWhiteboardServerConnChanged" => c => c.onWhiteboardServerConnChanged(new SDKWSConnectionStatus()),
            "onWhiteboardOpened" => c => c.onWhiteboardOpened((int)a[0], (int)a[1]),
            "onWhiteboardClosed" => c => c.onWhiteboardClosed(),
            "onWhiteboardLineDrawed" => c => c.onWhiteboardLineDrawed(new SDKDrawLineResponseData()),
            "onWhiteboardAllLinesCleared" => c => c.onWhiteboardAllLinesCleared(),
            "onAnnotationServerConnChanged" => c => c.OnAnnotationServerConnChanged(new SDKWSConnectionStatus()),
            "onAnnotationOpened" => c => c.OnAnnotationOpened((int)a[0], (int)a[1]),
            "onAnnotationClosed" => c => c.OnAnnotationClosed(),
            "onAnnotationLineDrawed" => c => c.OnAnnotationLineDrawed(new SDKDrawLineResponseData()),
            "onAnnotationAllLinesCleared" => c => c.OnAnnotationAllLinesCleared(),
            "onAnnotationNotifyLineRecved" => c => c.OnAnnotationNotifyLineRecved(new SDKNotifyRecvedCommandMetaData()),
            "oBwTestResult" => c => c.OBwTestResult(new SDKBwTestResult()),
            "onPingResult" => c => c.OnPingResult(new SDKPingResult()),
            "onDisplay" => c => c.OnDisplay(new SDKDisplay()),
            "onTracerouteResult" => c => c.OnTracerouteResult(new SDKTracerouteResult()),
            "onPingException" => c => c.OnPingException(new SDKPingException()),
            "onBwTestException" => c => c.OnBwTestException(new SDKBwTestException()),
            "onStatInfo" => c => c.OnStatInfo(new SDKStateInfo()),
            "onComplete" => c => c.OnNetTestComplete(),
            _ => null,
        };

        // MakeCall's callee, handed to the engine in the call's JSON beside the service's own fields.
        private class CallInfo : MakeCallInfo
        {
            public string number, password, display_name;
        }

        // The service's observer: all of its callbacks, with those the service hands on from the engine and devices.
        public interface INemoSDKObserver : INemoServiceObserver, IWinXYSDKCallbacks, INativeMediaCallbacks { }

        public class Observer : DispatchProxy
        {
            internal NemoSDKImpl Sdk;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Sdk.Post(Convert(method.Name, args));
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }
    }
}
