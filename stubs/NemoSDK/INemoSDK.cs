// Stands in for the NemoSDK video SDK facade (not served): NemoSDKFactory, INemoSDK and INemoSDKCallbacks,
// exactly the calls and callbacks PELDAREL uses. NemoSDKImpl (NemoSDK.cs) carries them out on VellaLix's INemoService.
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Threading;

namespace NemoSDK
{
    public static class NemoSDKFactory
    {
        private static INemoSDK sdk;
        public static INemoSDK GetSDKInstance() => sdk ??= new NemoSDKImpl();
    }

    public interface INemoSDK
    {
        void Startup(Dispatcher dispatcher, INemoSDKCallbacks callbacks, string logDir, int maxRecvVideoStreams, bool useHwCodec, bool forceBaseRender);
        void SetupCrashHandler(string dumpDir);
        void SetVideoBkColor(byte r, byte g, byte b);
        void SetConfig(SDKConfig config);
        void Shutdown();
        void LoginExternalAccount(string extId, string extUserId, string displayName);
        void Logout();
        void MakeCall(string number, string password, SDKCallMode mode, string displayName);
        void Hangup(int callIndex);
        void EnableCustomLayout(bool enable);
        void SetCustomLayout(SDKCustomLayoutInfo info);
        FrameworkElement GetVideoElement(string videoSourceId);
        FrameworkElement GetVideoElement4Camera(SDKCameraOrdinal ordinal);
        void SetVideoMute(bool mute);
        void StartCamera(SDKCameraOrdinal ordinal);
        void StopCamera(SDKCameraOrdinal ordinal);
        void SetLocalPreviewFlipping(SDKCameraOrdinal ordinal, bool flipping);
        void SetMicMute(bool mute);
        void StartAudioCapture();
        void StopAudioCapture();
        void SetSpeakerMute(bool mute);
        void StartAudioRenderer();
        void StopAudioRenderer();
        void ChooseDev(SDKMediaDevType type, SDKCameraOrdinal ordinal, string devId);
        SDKMediaDevInfo[] GetDevList(SDKMediaDevType type);
        int GetSpeakerVolume();
        void SetSpeakerVolume(int volume);
        int GetSpeakerEndPointVolume();
        void StartPlayRing(string file, int loopTimes);
        void StopPlayRing();
        void EnableListenTest(SDKAudioEndPointOrdinal ordinal, bool enable);
        SDKMonitorInfo[] GetMonitorList();
        void SelectMonitorToShare(string monitorName);
        void StartContentSharing(bool withAudio, bool enable);
        void StopContentSharing();
        void StartScreenCapture();
        void StopScreenCapture();
        void EnableRegionalCapture(bool enable);
        void EnableFluentMode(bool enable);
        void UpdateRegionalCaptureArea(Rectangle area);
    }

    public interface INemoSDKCallbacks
    {
        void OnSDKError(SDKError error);
        void OnLoginState(SDKLoginState state, SDKError error, SDKLoginInfo info);
        void OnCallState(SDKCallStateInfo callStateInfo);
        void OnCallUrlInfo(SDKCallUrlInfo callInfo);
        void OnAddCalleeSate(SDKAddCalleeSate state);
        void OnVideoStreams(SDKVideoStreamInfo[] streams, int participantNumber);
        void OnDeviceEvent(SDKDeviceEventParam evtParam);
        void OnVideoInputLockedState(string deviceId, bool locked);
        void OnIncomingCall(SDKIncomingCallInfo callInfo);
        void OnMeetingRoomInfo(SDKMeetingRoomInfo info);
        void OnChangeMeetingroomPasswordResult(bool succeeded);
        void onLicenseActivationResult(bool succeeded, SDKLicenseInfo result);
        void onLicenseInfo(SDKLicenseInfo info);
        void OnContentState(SDKShareState state);
        void OnConfManagmentState(SDKConfManagmentState state);
        void OnRosterInfo(SDKRosterInfo info);
        void OnMicArrayBestMicChanged(int micIndex);
        void OnNetworkTopologyDetectionFinished();
        void OnNetworkIndicatorLevel(int lvl);
        void OnNetworkStateChanged(bool connected);
        void onMicDataByAEReady(SDKAudioData audioData);
        void OnCaptionNotification(SDKCaptionNotify capNotify);
        void OnVideoFirstFrameCaptured(string deviceId);
        void onLogUploadResult(bool result, int errorCode);
        void onLogUploadProgress(int progress);
        void onCurrentSpeakers(List<CurrentSpeakersInfo> speakersList);
        void onCallHistoryInfo(List<SDKCallHistoryInfo> historyInfos);
        void onRecordingStateNotification(SDKRecordStateNotifyInfo notifyInfo);
        void onWhiteboardStateChanged(SDKWhiteboardStateInfoManaged info);
        void onWhiteboardServerConnChanged(SDKWSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(SDKDrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
        void OnAccessServerHandDownNotify();
        void onHoldMedia(int callIndex, bool onHold);
        void OnInOutReminder(SDKReminderInfo[] reminderUserList);
        void OnHowlingDetected(bool detected);
        void OnSocksProxyValidateCompleted(string errorCode);
        void OnLocalRecordStatusChanged(bool isInRecord, string bizId);
        void OnLocalRecordResult(bool isSuccess, SDKLocalRecordCode code, string filePath, string bizId);
        void OnLocalRecordDbChanged(SDKLocalRecording[] records);
        void OnGetRouteOptions(SDKRouteOptionsResponse routeOptions);
        void OnSetRouteSelectedOption(string sitePathId);
        void OnGetNetTestServer(SDKNetToolServerResponse netTestServerResp);
        void OBwTestResult(SDKBwTestResult result);
        void OnPingResult(SDKPingResult result);
        void OnDisplay(SDKDisplay display);
        void OnTracerouteResult(SDKTracerouteResult result);
        void OnPingException(SDKPingException exception);
        void OnBwTestException(SDKBwTestException exception);
        void OnStatInfo(SDKStateInfo stateInfo);
        void OnNetTestComplete();
        void OnMonitorHideModeAudioMute();
        void OnMediaFileState(SDKShareState state);
        void OnMediaFileEvent(SDKMediaFileEvent fileState);
        void OnBulkRosterInfo(SDKBulkRosterInfo info);
        void onFileReady(string bizId, string storeDir);
        void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused);
        void OnAnnotationStateChanged(SDKAnnotationStateInfo info);
        void OnAnnotationServerConnChanged(SDKWSConnectionStatus status);
        void OnAnnotationOpened(int width, int height);
        void OnAnnotationClosed();
        void OnAnnotationLineDrawed(SDKDrawLineResponseData data);
        void OnAnnotationAllLinesCleared();
        void OnAnnotationNotifyLineRecved(SDKNotifyRecvedCommandMetaData data);
        void OnAnnotationVideoStreamInfo(SDKAnnotationVideoStreamInfo sdkInfo);
        void OnGPUInfoResult(string[] gInfo);
        void OnGPUBlackInfo(string[] gInfo);
        void OnRefreshTokenResult(long tokenExpiresTimeFromNow, SDKError error);
        void onAccessServerVoteSignature(SDKConfMgmtVoteSignature votesig);
        void onSignResponse(SDKSignResponse rlt);
        void onAccessServerAnswerPublish(SDKConfMgmtAnswerPublish result);
        void onAccessServerCloseAnswerResult();
        void onAiCaption(SDKAiCaptionInfo aiCaptionInfo);
    }
}
