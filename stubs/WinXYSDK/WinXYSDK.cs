// Stands in for WinXYSDK.WinXYSDK, the call engine of the native media engine (not served), and WinNetTool, its network test.
// A plain stand-in: no signalling or media. It keeps the settings and calls it is given and answers on its own thread
// with the callbacks the service waits for: call state on startCall/acceptCall/endCall, then roster and layout
// (nobody else is in the call, so both are empty), content state, media-file, local-record and GPU results.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace WinXYSDK
{
    public class WinXYSDK
    {
        private readonly IWinXYSDKCallbacks callbacks;
        private readonly LoggerDelegate logger;
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        private Task queue = Task.CompletedTask;
        private int lastCallIndex;
        private int activeCallIndex = -1;

        public WinXYSDK(WinXYSDKParamManaged param, IWinXYSDKCallbacks callbacks, LoggerDelegate logger)
        {
            this.callbacks = callbacks;
            this.logger = logger;
            Set("param", param);
        }

        public IReadOnlyDictionary<string, object> Settings => settings;
        public List<string> Configs { get; } = new List<string>();

        private void Set(string name, object value)
        {
            lock (settings) settings[name] = value;
        }

        private void Post(Action action)
        {
            lock (settings) queue = queue.ContinueWith(_ =>
            {
                try { action(); }
                catch (Exception e) { logger?.Invoke(0, e.ToString()); }
            });
        }

        private void Connect(string json)
        {
            int callIndex = ++lastCallIndex;
            using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(json) ? "{}" : json))
            {
                if (doc.RootElement.TryGetProperty("call_index", out JsonElement e) && e.ValueKind == JsonValueKind.Number) callIndex = e.GetInt32();
            }
            activeCallIndex = callIndex;
            logger?.Invoke(2, "call " + callIndex + ": " + json);
            Post(() => callbacks.onCallStateUpdated(new CallStateChangedInfoManaged { callIndex = callIndex, state = CallStateManaged.CS_CONNECTED }));
            requestRoster(0, 0, 1);
            requestLayoutInfo();
        }

        public string getSigVersion() => "2";
        public int generateCallIndex() => ++lastCallIndex;
        public int getActiveCallIndex() => activeCallIndex;
        public void startCall(string json) => Connect(json);
        public void acceptCall(string json) => Connect(json);

        public void endCall(int callIndex, string reason)
        {
            if (callIndex == activeCallIndex) activeCallIndex = -1;
            Post(() => callbacks.onCallStateUpdated(new CallStateChangedInfoManaged { callIndex = callIndex, state = CallStateManaged.CS_DISCONNECTED, reason = reason ?? "" }));
        }

        public void requestRoster(int startIndex, int length, uint seqId) => Post(() => callbacks.onRosterChanged(new RosterInfoManaged { seqId = seqId }));
        public void subscribeRoster(string[] devices, uint seqId) => requestRoster(0, devices.Length, seqId);
        public void requestLayoutInfo() => Post(() => callbacks.onVideoStreamChanged(new LayoutChangedInfoManaged()));
        public void requestLayout(UILayoutReqManaged req) => requestLayoutInfo();
        public void customLayout(CustomLayoutInfoManaged layoutInfo) { Set("customLayout", layoutInfo); requestLayoutInfo(); }
        public void toggleCustomLayout(bool enabled, bool needRoster) { Set("toggleCustomLayout", enabled); requestLayoutInfo(); }

        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool enableAnnotation)
            => Post(() => callbacks.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DS_SENDING, mode, ""));
        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
            => Post(() => callbacks.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DS_IDLE, mode, ""));

        public void mediaFilePrepare(string fileName, float volume) { Set("mediaFile", fileName); Set("mediaFileVolume", volume); }
        public void mediaFileStart() => Post(() => callbacks.onMediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MFET_PLAY }));
        public void mediaFileStop() => Post(() => callbacks.onMediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MFET_END }));
        public void mediaFilePause() => Set("mediaFilePaused", true);
        public void mediaFileSeek(long position) => Set("mediaFilePosition", position);
        public void mediaFileAdjustVolume(float volume) => Set("mediaFileVolume", volume);
        public void mediaFileRelease() => Set("mediaFile", null);
        public void setMediaFileShareOnlyMode() => Set("mediaFileShareOnly", true);
        public void getMediaFileType(string fileName, MediaFileInfoManaged info) { }

        public void startLocalRecord(string bizId, LocalRecordType type, LocalRecordMode mode, LVideoResolution res, bool toUpload, LocalRecordBusinessInfo info)
            => Post(() => callbacks.onLocalRecordStatusChanged(true, bizId));
        public void stopLocalRecord(string bizId) => Post(() => callbacks.onLocalRecordStatusChanged(false, bizId));
        public void getGPUInfo() => Post(() => callbacks.onGPUInfoResult(new string[0]));

        public void setConfig(string json)
        {
            lock (settings) Configs.Add(json);
        }
        public void setContentSupport(bool support) => Set("contentSupport", support);
        public void setAudioLpbSupported(bool support) => Set("audioLpbSupported", support);
        public void setDualStreamSupport(bool support) => Set("dualStreamSupport", support);
        public void setAudioPeakMeterEnabled(bool enabled) => Set("audioPeakMeter", enabled);
        public void setAudioConfigPath(string path) => Set("audioConfigPath", path);
        public void setAELoggingFolder(string path) => Set("aeLoggingFolder", path);
        public void setLayoutConfig(LayoutModeManaged mode, UILayoutResourceManaged[] resources) { Set("layoutMode", mode); Set("layoutResources", resources); }
        public void setExStreamUIResource(IntPtr render) => Set("exStreamUIResource", render);
        public void setVAProcessor4Encoder(IntPtr[] processors) => Set("vaProcessor4Encoder", processors);
        public void setVideoCodecFramework(HWCodecFrameworkManaged framework) => Set("videoCodecFramework", framework);
        public void setVideoRenderAPI(VideoRenderAPIManaged api) => Set("videoRenderAPI", api);
        public void setAudioMusicMode(bool enabled) => Set("audioMusicMode", enabled);
        public void setAudioFeatures(uint callbackLevel, uint features, uint initDelay) { Set("audioCallbackLevel", callbackLevel); Set("audioFeatures", features); Set("audioInitDelay", initDelay); }
        public void setMicDataByAEEnabled(bool enabled) => Set("micDataByAE", enabled);
        public void setAudioDeviceSources(AudioDeviceSourceManaged[] sources, bool isContent) => Set(isContent ? "contentAudioSources" : "audioSources", sources);
        public void setMicFixedGain(int gain) => Set("micFixedGain", gain);
        public void setMicArrayProcess(MicArrayProcessManaged mode, int param) { Set("micArrayProcess", mode); Set("micArrayParam", param); }
        public void setFilterBankDelayMode(uint mode) => Set("filterBankDelayMode", mode);
        public void setAudioInDRCParam(int gain) => Set("audioInDRC", gain);
        public void enableAEDumper(string path, uint capacityInMB) => Set("aeDumper", path);
        public void disableAEDumper() => Set("aeDumper", null);
        public void markAEDumper() { }
        public void enableAudioDecisionDump(bool enabled, bool lifeCycleLoop) => Set("audioDecisionDump", enabled);
        public void setMediaDumpMask(uint mask) => Set("mediaDumpMask", mask);
        public void mute(int callIndex, MediaMuteTypeManaged type, bool mute) => Set("mute:" + type, mute);
        public void setNConsoleAudioConfig(string config) => Set("nConsoleAudioConfig", config);
        public void setLayoutForceTarget(uint partId) => Set("layoutForceTarget", partId);
        public void setManualPollingMode(bool enable) => Set("manualPollingMode", enable);
        public void enableImmediateRoster(bool enable) => Set("immediateRoster", enable);
        public void getStatistics(XYSDKStatisticsManaged statistics) { }
        public string getStatisticsInfo() => "";
        public string getSurvStatistics() => "";
        public void setHiddenWatermark(bool enabled, int level, string watermark) => Set("hiddenWatermark", enabled ? watermark : null);
        public void enableLocalFD(bool enabled) => Set("localFD", enabled);
        public void silenceSign(bool beLast) => Set("silenceSign", beLast);
        public void fdService(int type, bool isStart) => Set("fdService:" + type, isStart);
        public void saveDump() { }
        public void orientationChanged(int orientation) => Set("orientation", orientation);
        public void addOtherCallee(string json) => Set("addOtherCallee", json);
        public void cancelAddCallee(string json) => Set("cancelAddCallee", json);
        public void changeCallMode(int callIndex, int callMode, bool audioMute, bool videoMute) => Set("callMode", callMode);
        public void setForcedFocus(int callIndex, bool isFocus) => Set("forcedFocus", isFocus);
        public void sendInformation(int callIndex, string[] uris, string information) { }
        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal) { }
        public void requestOperateRecording(int callIndex, string remoteUri, string operation) { }
        public void requestStopRecording(int callIndex, string remoteUri) { }
        public void dialDtmf(int callIndex, string peerUri, string content) { }
        public void enableVideoInputAbnormalCheck(bool enabled) => Set("videoInputAbnormalCheck", enabled);
        public byte[] takePictureBySourceId(string sourceId) => new byte[0];
        public void notifyCallMsgReceived(byte[] msg, bool isSurv) { }
        public void notifyNetworkChanged(string ipAddr, int networkType, string netKey) => Set("network", ipAddr);
        public void notifyAudioDeviceEvent(AudioDeviceTypeManaged type, AudioDeviceEventManaged evt) => Set("audioDeviceEvent:" + type, evt);
        public void setAudioDeviceParam(AudioDeviceTypeManaged type, AudioDeviceParamManaged param) => Set("audioDeviceParam:" + type, param);
        public void updateLocalRecordLayout(RecordLayout layout) => Set("localRecordLayout", layout);
        public void clearUpStore() { }
        public void setRecordingsFilePath(LocalRecordingsFilePath path) => Set("recordingsFilePath", path);
        public void removeRecordings(LocalRecording[] records) { }
        public void initLocalRecordService(string cloudServer, string logPath, bool enablePushVideo) => Set("localRecordServer", cloudServer);
        public void whiteboardStart(int callIndex, string data) => Set("whiteboard", data);
        public void whiteboardStop(int callIndex) => Set("whiteboard", null);
        public void annotationStart(int callIndex) => Set("annotation", true);
        public void annotationStop(int callIndex) => Set("annotation", false);
        public void startSurveillances(string json) => Set("surveillances", json);
        public void stopSurveillances(string json) => Set("surveillances", null);
        public void validateSocksProxy(string ip, int port, string username, string password) { }
        public void startExStreamManager(string ip, int port) => Set("exStreamManager", ip + ":" + port);
        public void stopExStreamManager() => Set("exStreamManager", null);
        public void stopActiveExStream() { }
        public void openExtraMediaSession(AVSessionParamManaged param) { }
        public void closeExtraMediaSession(int sessionId) { }
        public void updateExtraMediaSession(AVSessionParamManaged param) { }
        public void switchMajorMediaSession(int sessionId) => Set("majorMediaSession", sessionId);
        public void subscribeInOutReminder(bool subscribe) => Set("inOutReminder", subscribe);
        public void setGpuEnable(string[] gpus) => Set("gpus", gpus);
        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle) { }
        public void farEndHardwareControl(string callUri, FECCCommandMananged command, int angle) { }
        public string audioDiagnoseProcess(string wavPath, bool reverb, bool clockDrift, bool initDelay) => "";
        public void setSpkSampleRate(int sampleRate) => Set("spkSampleRate", sampleRate);
        public void shutdown() => activeCallIndex = -1;
    }

    public class WinNetTool
    {
        private readonly IWinNetToolCallbacks callbacks;

        public WinNetTool(IWinNetToolCallbacks callbacks) => this.callbacks = callbacks;

        public ClientParamManaged Param { get; private set; }

        public void start(ClientParamManaged param)
        {
            Param = param;
            Task.Run(() => callbacks.onComplete());
        }

        public void stop() => Param = null;
    }
}
