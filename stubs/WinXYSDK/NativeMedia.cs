// Stands in for WinXYSDK.NativeMedia, the device and render layer of the native media engine (not served).
// A plain stand-in: one default camera, microphone and speaker; it keeps what it is given (chosen devices, volumes,
// mutes, capture and share settings, the streams to show), reports a chosen device through onMediaDeviceChanged,
// and hands out a blank WPF Border as the video element for a source.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WinXYSDK
{
    public class NativeMedia
    {
        private static readonly NativeMedia instance = new NativeMedia();
        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        private readonly Dictionary<string, FrameworkElement> elements = new Dictionary<string, FrameworkElement>();
        private INativeMediaCallbacks callbacks;
        private int maxRecvVideo;

        public static NativeMedia GetInstance() => instance;

        public IReadOnlyDictionary<string, object> Settings => settings;
        public VideoStreamInfoManaged[] VideoStreams { get; private set; } = new VideoStreamInfoManaged[0];

        private void Set(string name, object value)
        {
            lock (settings) settings[name] = value;
        }

        private T Get<T>(string name, T otherwise)
        {
            lock (settings) return settings.TryGetValue(name, out object value) ? (T)value : otherwise;
        }

        private FrameworkElement Element(string key)
        {
            lock (elements)
            {
                if (!elements.TryGetValue(key, out FrameworkElement element))
                    elements[key] = element = new Border { Background = System.Windows.Media.Brushes.Black, Tag = key };
                return element;
            }
        }

        public bool Startup(INativeMediaCallbacks callbacks, bool enableVideo, int maxRecvVideo, bool hwEncoding, IconDataManaged icon, SoftSysTypeManaged sysType, bool forceBaseRender)
        {
            this.callbacks = callbacks;
            this.maxRecvVideo = Math.Max(1, maxRecvVideo);
            Set("hwEncoding", hwEncoding);
            return true;
        }

        public void Shutdown() => callbacks = null;
        public bool IsIntelMediaSDKAvailable() => false;

        public IntPtr[] GetRenderPool()
        {
            IntPtr[] pool = new IntPtr[maxRecvVideo];
            for (int i = 0; i < pool.Length; i++) pool[i] = new IntPtr(i + 1);
            return pool;
        }

        public IntPtr GetExStreamRender() => IntPtr.Zero;
        public IntPtr[] GetVAProcessorPool() => null;

        public MediaDevInfoManaged[] GetDevList(MediaDevTypeManaged type)
        {
            string name = type == MediaDevTypeManaged.MDT_VIDEO_CAPTURE ? "Camera" : type == MediaDevTypeManaged.MDT_AUDIO_CAPTURE ? "Microphone" : "Speaker";
            string id = "default-" + name.ToLowerInvariant();
            return new[] { new MediaDevInfoManaged { devFriendlyName = "Default " + name, busReportedDeviceDesc = "Default " + name, deviceId = id, symbolicLink = id, location = "" } };
        }

        public void ChooseDev(ChooseDevParamManaged param)
        {
            Set("device:" + param.devType, param.symbolicLink);
            INativeMediaCallbacks cb = callbacks;
            if (cb != null) Task.Run(() => cb.onMediaDeviceChanged(new MediaDevEventParamManaged { devType = param.devType, evt = MediaDevEventManaged.MDE_STATE_UPDATE, symbolicLink = param.symbolicLink }));
        }

        public DisplayDevInfoManaged[] GetDisplayDevList() => new DisplayDevInfoManaged[0];
        public MonitorInfoManaged[] GetMonitorList() => new MonitorInfoManaged[0];
        public AppInfoManaged[] GetTopLevelAppList() => new AppInfoManaged[0];
        public AudioMeterInfoManaged[] GetRemoteAudioMeters() => new AudioMeterInfoManaged[0];
        public AudioDeviceEventManaged GetAudioDeviceVolume(AudioDeviceTypeManaged type) => new AudioDeviceEventManaged();

        public FrameworkElement GetVideoElement(string sourceId) => Element("source:" + sourceId);
        public FrameworkElement GetVideoElement4Camera(VideoCaptureOrdinalManaged ordinal) => Element("camera:" + ordinal);
        public FrameworkElement GetVideoElement4MediaFile() => Element("mediaFile");
        public FrameworkElement GetVideoElement4ExStream() => Element("exStream");
        public FrameworkElement GetVideoElement4LocalDuplicate() => Element("localDuplicate");
        public FrameworkElement GetVideoElement4LocalDuplicatePreview() => Element("localDuplicatePreview");
        public void UpdateVideoStreams(VideoStreamInfoManaged[] streams) => VideoStreams = streams;

        public bool CameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty property, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto) => false;
        public bool CameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty property, ref int val, ref bool isAuto)
        {
            val = Get("cameraControl:" + ordinal + property, val);
            return true;
        }
        public bool CameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty property, int val, bool isAuto)
        {
            Set("cameraControl:" + ordinal + property, val);
            return true;
        }
        public bool CameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty property, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto) => false;
        public bool CameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty property, ref int val, ref bool isAuto)
        {
            val = Get("procAmp:" + ordinal + property, val);
            return true;
        }
        public bool CameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty property, int val, bool isAuto)
        {
            Set("procAmp:" + ordinal + property, val);
            return true;
        }
        public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool mirror, bool flip)
        {
            Set("mirror:" + ordinal, mirror);
            Set("flip:" + ordinal, flip);
            return true;
        }
        public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool mirror, ref bool flip)
        {
            mirror = Get("mirror:" + ordinal, false);
            flip = Get("flip:" + ordinal, false);
            return true;
        }

        public void StartCamera(VideoCaptureOrdinalManaged ordinal) => Set("camera:" + ordinal, true);
        public void StopCamera(VideoCaptureOrdinalManaged ordinal) => Set("camera:" + ordinal, false);
        public void SetVideoCapturePaused(VideoCaptureOrdinalManaged ordinal, bool paused) => Set("cameraPaused:" + ordinal, paused);
        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping) => Set("previewFlipping:" + ordinal, flipping);
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged input) => Set("videoInput:" + streamType, input);
        public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged input, XYLinkVGAFormatManaged format) => Set("vgaFormat:" + input, format);
        public void SetCameraCapabilityLimit(VideoCaptureOrdinalManaged ordinal, VideoCaptureCapabilityManaged cap) => Set("capLimit:" + ordinal, cap);
        public VideoCaptureCapabilityManaged GetMaxCameraCapability(VideoCaptureOrdinalManaged ordinal) => new VideoCaptureCapabilityManaged { width = 1280, height = 720, frameRate = 30 };
        public void SetVideoCaptureLatency(VideoCaptureOrdinalManaged ordinal, int latency) => Set("captureLatency:" + ordinal, latency);
        public void SetVideoPreprocessorParam(VideoCaptureOrdinalManaged ordinal, VideoPreprocessorNameManaged name, VideoPreprocessorParamManaged param) => Set("preprocessor:" + ordinal + name, param);
        public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool show) => Set("previewMuteIcon:" + ordinal, show);

        public void SetSpeakerVolume(int volume) => Set("speakerVolume", volume);
        public int GetSpeakerVolume() => Get("speakerVolume", 100);
        public void SetSpeakerMute(bool mute) => Set("speakerMute", mute);
        public void SetMicMute(bool mute) => Set("micMute", mute);
        public void SetMicEndpointVolume(float volumeDB) => Set("micVolumeDB", volumeDB);
        public void SetSpeakerEndpointVolumeScaler(float level) => Set("speakerScaler", level);
        public float GetSpeakerEndpointVolumeScaler() => Get("speakerScaler", 1f);
        public void SetMicEndpointVolumeScaler(float level) => Set("micScaler", level);
        public float GetMicEndpointVolumeScaler() => Get("micScaler", 1f);
        public int GetMicOutEnergy() => 0;
        public float GetCapturePeakMeter(AudioEndpointOrdinalManaged ordinal) => 0f;
        public float GetRenderPeakMeter() => 0f;
        public void SetAudioSpeakerPosition(string position) => Set("speakerPosition", position);
        public bool SetDefaultAudioPlaybackDevice(string symbolicLink)
        {
            Set("defaultPlayback", symbolicLink);
            return true;
        }
        public void StartAudioRender(AudioEndpointOrdinalManaged ordinal) => Set("audioRender:" + ordinal, true);
        public void StopAudioRender(AudioEndpointOrdinalManaged ordinal) => Set("audioRender:" + ordinal, false);
        public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal) { }
        public void StartAudioCapture(AudioEndpointOrdinalManaged ordinal) => Set("audioCapture:" + ordinal, true);
        public void StopAudioCapture(AudioEndpointOrdinalManaged ordinal) => Set("audioCapture:" + ordinal, false);
        public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal) { }
        public void AudioRenderLimitSourceKey(int sourceKey, bool enable, bool isContent) => Set("renderLimit:" + sourceKey + isContent, enable);
        public void AudioCaptureLimitSourceKey(int sourceKey, bool enable, bool isContent) => Set("captureLimit:" + sourceKey + isContent, enable);
        public void ClearAudioRenderLimitSourceKey(bool isContent) { }
        public void ClearAudioCaptureLimitSourceKey(bool isContent) { }
        public void DisableAudioEffect(bool disable) => Set("audioEffectDisabled", disable);
        public void EnableMicStatusEstimate(bool enable) => Set("micStatusEstimate", enable);
        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool listen) => Set("listenTest:" + ordinal, listen);
        public void StartPlayRing(string wavFile, int loopTimes) => Set("ring", wavFile);
        public void StopPlayRing() => Set("ring", null);

        public void AddVideoCapRequest(string sourceId, bool isContent, int width, int height, int frameRate) => Set("videoCap:" + sourceId, new VideoCaptureCapabilityManaged { width = width, height = height, frameRate = frameRate });
        public void RemoveVideoCapRequest(string sourceId, bool isContent) => Set("videoCap:" + sourceId, null);
        public void AddAudioCaptureStream(string sourceId, bool isContent, int sourceKey) => Set("audioCaptureStream:" + sourceId, sourceKey);
        public void RemoveAudioCaptureStream(string sourceId, bool isContent, int sourceKey) => Set("audioCaptureStream:" + sourceId, null);
        public void AddAudioRenderStream(string sourceId, bool isContent, int sourceKey) => Set("audioRenderStream:" + sourceId, sourceKey);
        public void RemoveAduioRenderStream(string sourceId, bool isContent, int sourceKey) => Set("audioRenderStream:" + sourceId, null);

        public void SetActiveContent(bool isLocal) => Set("activeContentLocal", isLocal);
        public void SetLoopbackCaptureAsContent(bool enable) => Set("loopbackAsContent", enable);
        public void StartScreenCapture() => Set("screenCapture", "started");
        public void StopScreenCapture() => Set("screenCapture", "stopped");
        public void PauseScreenCapture() => Set("screenCapture", "paused");
        public void SetNotIgnoreCaptureWnd(IntPtr hwnd) => Set("notIgnoreCaptureWnd", hwnd);
        public void EnableReionalCapture(bool enable) => Set("regionalCapture", enable);
        public void UpdateRegionalCaptureArea(Rectangle area) => Set("regionalCaptureArea", area);
        public void EnableFluentMode(bool enable) => Set("fluentMode", enable);
        public IntPtr GetAppSharingWnd() => Get("appSharingWnd", IntPtr.Zero);
        public void SelectMonitorByRect(Rectangle rect) => Set("shareMonitorRect", rect);
        public void SelectMonitorToShare(string monitorName) => Set("shareMonitor", monitorName);
        public bool SelectAppWindowToShare(IntPtr hAppMain)
        {
            Set("appSharingWnd", hAppMain);
            return true;
        }
        public void AppSharingIgnoreCoveredWindow(IntPtr hCoveredWnd, bool ignore) => Set("ignoreCovered:" + hCoveredWnd, ignore);
        public void GetAppWindowVisibleArea(IntPtr hAppMain, ref Rectangle rect) { }
        public IntPtr GetAppTopmostWindow(IntPtr hAppMain) => hAppMain;

        public void EnabelExternalMediaInput(bool peopleVideo, bool peopleAudio, bool contentVideo, bool contentAudio) => Set("externalInput", new[] { peopleVideo, peopleAudio, contentVideo, contentAudio });
        public bool InputExternalVideoData(ExternalVideoData data) => true;
        public bool InputExternalAudioData(ExternalAudioData data) => true;
        public void SetVideoBkColor(byte r, byte g, byte b) => Set("videoBkColor", new[] { r, g, b });
        public void UpdateTextureInfo(BadgeInfoManaged info) => Set("badge", info);
        public void StartMediafileRendering() => Set("mediaFileRendering", true);
        public void StopMediafileRendering() => Set("mediaFileRendering", false);
        public void SetDuplicateRenderAlwaysShow(bool alwaysShow) => Set("duplicateAlwaysShow", alwaysShow);
        public void SetVirtualBgMode(VirtualBackgroundMode mode) => Set("virtualBgMode", mode);
        public void SetVirtualBgImg(string path) => Set("virtualBgImg", path);
        public void SetVideoEffect(string type, int level) => Set("videoEffect:" + type, level);
    }
}
