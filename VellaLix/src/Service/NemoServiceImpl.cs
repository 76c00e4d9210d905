/*
 * Acts as the one facade between a Windows conferencing UI and its subsystems: a REST client, a
 * push-channel access manager, a log uploader, whiteboard and annotation socket managers, a local
 * database, the native media engine and the call signaling SDK. The constructor builds these in
 * dependency order and wires the native renderers into the SDK. After that, most public methods
 * forward to one of them. Settings kept in the REST provision object reach the SDK only when
 * updateConfig serializes the whole provision and pushes it through setConfig. Outgoing call
 * signaling leaves through the SDK callback onCallMsgSendRequest and the access manager, and
 * incoming messages enter through notifyCallMsgReceived. SDK and native media callbacks first
 * adjust media state here and are then handed to event converters that notify the UI observer.
 */
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using WinXYSDK;

namespace VellaLix.Service
{
	/// <summary>
	/// Serves as the callback sink for the SDK, the native media engine and the network test tool
	/// at once, so the same instance both issues commands to them and receives their events. The
	/// converter objects returned near the end of the class are what relay most of those events on
	/// to the UI observer.
	/// </summary>
	class NemoServiceImpl : INemoService, IWinXYSDKCallbacks, INativeMediaCallbacks, IWinNetToolCallbacks
    {
        /// <summary>
        /// One static logger is shared by every instance and named after the class.
        /// </summary>
        private static ILog mLogger = LogManager.GetLogger(typeof(NemoServiceImpl).Name);

        /// <summary>
        /// Created in the constructor and shared with the log uploader, whiteboard, annotation and
        /// access managers, so all of them use the same provision and session state.
        /// </summary>
        private Module.RestAPI.RestAPI mRestAPI = null;
        private AccessMgr mAccessMgr = null;
        private WinNetTool winNetTool = null;
        private readonly AccessEventConverter accessEventConverter;
        /// <summary>
        /// Signaling SDK instance. Many methods here call it without a null check, so it must be
        /// set by the constructor before any other member is used.
        /// </summary>
        private WinXYSDK.WinXYSDK mXYSDK = null;
        private readonly WinXYSDKEventConverter sdkEventConverter;
        private LogUploader mLogMgr = null;
        private readonly LogUploadEventConverter logUploadEventConverter;
        private NativeMedia mNativeMedia = null;
        private readonly NativeMediaEventConverter nativeMediaEventConverter;
        private IDatabaseMgr mDbMgr = null;
        private INemoServiceObserver mUIObserver = null;
        /// <summary>
        /// Audio feature bit mask sent by setAudioInitDelay, enableAGC and enbaleEchoSuppressDT. It
        /// is seeded by the device preset in setAudioFeatures and then edited one bit at a time.
        /// EnabelExternalMediaInput sends its own mask and leaves this field unchanged.
        /// </summary>
        private uint mAudioFeatures = 0;
        /// <summary>
        /// Third argument of every setAudioFeatures call made from this field's users. It stays
        /// zero until setAudioInitDelay stores a value, and later feature toggles resend whatever
        /// value was stored last.
        /// </summary>
        private int mAudioInitDelay = 0;
        /// <summary>
        /// Read once from the SDK in the constructor and used to derive the push server URI, both
        /// in accessServerConnect and in the reconnect done by onCallStateUpdated.
        /// </summary>
        private string mSigVersion = "";
        /// <summary>
        /// Last URI handed to accessServerConnect, including null. A null value means the push
        /// server URI is derived from the REST layer on each connect or reconnect.
        /// </summary>
        private Uri mExternalWSUrl = null;
        /// <summary>
        /// Audio configuration JSON text. It stays empty until setDeviceConfig stores a non-empty
        /// value, and SetAudioConfig re-parses it on every call; while it is empty, parsing fails
        /// and the failure is only logged.
        /// </summary>
        private string mAudioConfig = String.Empty;
        /// <summary>
        /// Set by ChooseMediaDev when the chosen capture device's id contains a fixed substring.
        /// While it is true, SetAudioConfig overrides five audio keys before sending the
        /// configuration to the SDK.
        /// </summary>
        private bool mIsAoniAudioCapture = false;
        /// <summary>
        /// Fixed by the constructor. Many branches below depend on it, mainly on whether the device
        /// is BRUCE, APPSDK or PC_CLIENT.
        /// </summary>
        private WinDeviceType mWinDeviceType = WinDeviceType.PC_CLIENT;
        /// <summary>
        /// Holds -1 until startCall generates an index. It is overwritten by the connected-state
        /// callback, so it tracks the last call that either started or connected.
        /// </summary>
        private int mCallIndex = -1;
        private WhiteboardMgr mWhiteboardMgr = null;
        private readonly WhiteboardEventConverter whiteboardEventConverter;
        /// <summary>
        /// Set by startWhiteboard and cleared by stopWhiteboard. It is passed to the whiteboard
        /// manager on each state change, so that manager can tell whether this side opened the
        /// board.
        /// </summary>
        private bool mWhiteboardOpenBySelf = false;
        private AnnotationMgr mAnnotationMgr = null;
        private readonly AnnotationEventConverter annotationEventConverter;
        /// <summary>
        /// Whitelist checked by SetVideoEffect. List.Contains uses ordinal string equality, so
        /// "natural" is rejected while "Natural" is accepted.
        /// </summary>
        readonly private List<string> aiEffectType;

        /// <summary>
        /// Camera whose maximum capability sets the pvtx resolution limit in the provision. It
        /// starts as the master camera and changes only when SelectVideoInput is called for the
        /// people stream.
        /// </summary>
        VideoCaptureOrdinalManaged mPeopleCameraOrdinal = VideoCaptureOrdinalManaged.VCO_MASTER;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="nemoObServer">回调</param>
		/// <param name="appDataPath">配置文件目录</param>
        /// <param name="bDevEnv">true:开发环境，false：真实环境</param>
        /// <param name="winClientType">winclient类型</param>
        /// <param name="maxRecvVideoStreams">指定主会场视图最多显示窗口数量</param>
		public NemoServiceImpl(INemoServiceObserver nemoObServer, String appDataPath, bool bDevEnv, WinDeviceType winClientType, int maxRecvVideoStreams = 0, bool useHwCodec = true, bool forceBaseRender = false)
        {
            // Builds every subsystem and configures the SDK and native media engine. APPSDK
            // clients get an in-memory database and log straight into appDataPath.
            // maxRecvVideoStreams above 56 is clamped to 56, and zero or negative leaves the
            // provision default. useHwCodec only takes effect when the native engine also reports
            // hardware encoding available. forceBaseRender is passed to the native engine
            // unchanged. Callbacks from the SDK and native media arrive on this instance.
            mWinDeviceType = winClientType;
            mUIObserver = nemoObServer;
            // The choice made here decides what every later user of mDbMgr gets, including RestAPI
            // and AccessMgr, so APPSDK builds keep no on-disk database.
            if (WinDeviceType.APPSDK == winClientType)
            {
                mDbMgr = new FakeDatabase();
            }
            else
            {
                mDbMgr = new DatabaseMgr(mUIObserver, appDataPath);
            }
            // Installed before the RestAPI object is created, so the first HTTP request already
            // uses the server authentication callback.
            HttpConnector.initServerAuthCallback();
            // Must come before the log, whiteboard, annotation and access managers, because each
            // of them takes this RestAPI instance in its constructor.
            mRestAPI = new Module.RestAPI.RestAPI(mUIObserver, mDbMgr, winClientType);
            logUploadEventConverter = new LogUploadEventConverter(mUIObserver);
            // Created before AccessMgr, which takes the uploader as a constructor argument.
            mLogMgr = new LogUploader(mRestAPI, logUploadEventConverter, appDataPath, winClientType);
            whiteboardEventConverter = new WhiteboardEventConverter(mUIObserver);
            mWhiteboardMgr = new WhiteboardMgr(mRestAPI, whiteboardEventConverter, winClientType, String.Empty);
            annotationEventConverter = new AnnotationEventConverter(mUIObserver);
            mAnnotationMgr = new AnnotationMgr(mRestAPI, annotationEventConverter, winClientType);

            accessEventConverter = new AccessEventConverter(mUIObserver);
            mAccessMgr = new AccessMgr(mRestAPI, mLogMgr, mDbMgr, accessEventConverter, winClientType);

            // The network test tool reports back through the IWinNetToolCallbacks methods at the
            // end of this class, which forward straight to the observer.
            winNetTool = new WinXYSDK.WinNetTool(this);

            WinXYSDKParamManaged paramManaged = new WinXYSDKParamManaged();

            // APPSDK writes SDK logs directly into appDataPath; every other type uses a "log"
            // subfolder, so "C:\data" becomes "C:\data\log".
            if (winClientType == WinDeviceType.APPSDK)
            {
                paramManaged.logpath = appDataPath;
            }
            else
            {
                paramManaged.logpath = appDataPath + "\\log";
            }

            paramManaged.logLevel = 3;
            // The system type is stored as a byte and cast back when the native media engine
            // starts up, so the SDK and the engine are given the same type.
            switch (winClientType)
            {
                case WinDeviceType.BRUCE:
                    {
                        paramManaged.sysType = (byte)SoftSysTypeManaged.NEMO_TYPE_SUPERSIGN;
                    }
                    break;
                case WinDeviceType.APPSDK:
                    {
                        paramManaged.sysType = (byte)SoftSysTypeManaged.NEMO_TYPE_APPSDK;
                    }
                    break;
                default:
                    {
                        paramManaged.sysType = (byte)SoftSysTypeManaged.NEMO_TYPE_CLIENT;
                    }
                    break;
            }

            // C#连接录制服务器要求DESK亭子机录制和winclient客户端12000端口的isAvStream为false
            // 因此winclient类型修改为DISPATCHER_CLIENT
            if (winClientType == WinDeviceType.DISPATCHER_CLIENT)
            {
                paramManaged.nemoMachineType = "WinDispatcherClient";
            }
            else if (winClientType == WinDeviceType.PC_ASSISTANT)
            {
                paramManaged.nemoMachineType = "WinAssistantClient";
            }
            else
            {
                paramManaged.nemoMachineType = "PC";
            }


            paramManaged.deviceModel = "PC";
            // Taken from the running operating system, while the device model and hardware version
            // are fixed to "PC".
            paramManaged.osVersion = Environment.OSVersion.VersionString;
            paramManaged.swVersion = VersionUtil.getSoftwareVersion();
            paramManaged.hwVersion = "PC";
            paramManaged.mpDebugFodler = appDataPath;
            paramManaged.mpDebugMask = 0;

            //指定视频录制生成文件的路径，当前只会生成一个数据文件
            paramManaged.recordingStorageFolder = ".";
            // "." resolves against the process working directory, not appDataPath, so recording
            // and SDK files follow wherever the process was started.
            paramManaged.sdkFolder = ".";

            // Created before the SDK object, which receives this instance as its callback sink;
            // the callbacks that forward through the converter need it assigned.
            sdkEventConverter = new WinXYSDKEventConverter(mUIObserver);
            // The SDK gets the parameter block, this instance for callbacks and SdkLog.log as its
            // logging delegate.
            mXYSDK = new WinXYSDK.WinXYSDK(paramManaged, this, new LoggerDelegate(SdkLog.log));

            // Captured once here and later used to build the push server URI.
            mSigVersion = mXYSDK.getSigVersion();
            // Start-up capability flags: content off, audio loopback on, dual stream on.
            // setDualStreamSupport can change the dual-stream flag later.
            mXYSDK.setContentSupport(false);
            mXYSDK.setAudioLpbSupported(true);
            mXYSDK.setDualStreamSupport(true);
            if (winClientType == WinDeviceType.APPSDK)
            {
                // Peak metering is switched on here only for APPSDK; other types can enable it
                // through setAudioPeakMeterEnabled.
                mXYSDK.setAudioPeakMeterEnabled(true);
            }
            mXYSDK.setAudioConfigPath(appDataPath);
            if (winClientType == WinDeviceType.BRUCE)
            {
                // BRUCE devices get a fixed audio-engine logging folder on drive D.
                mXYSDK.setAELoggingFolder("d:\\");
            }
            // Has to run after mXYSDK is assigned, because it sends the preset mask through the
            // SDK.
            setAudioFeatures();

            // The engine is a process-wide singleton, so every service instance shares it.
            mNativeMedia = NativeMedia.GetInstance();
            // Clamp example: 80 becomes 56 and 40 is kept as is. The clamped value is written into
            // the provision before Startup reads it back as the receive limit.
            if (maxRecvVideoStreams > 0)
            {
                if (maxRecvVideoStreams > 56)
                {
                    maxRecvVideoStreams = 56;
                }
                mRestAPI.getProvision().maxRecvVideo = maxRecvVideoStreams;
            }

            // Hardware encoding needs both the engine's report and the caller's flag;
            // useHwCodec=false turns it off even when hardware is present.
            bool hwEncoding = mNativeMedia.IsIntelMediaSDKAvailable() && useHwCodec;
            mLogger.Info($"hwEncoding: {hwEncoding}, useHwCodec: {useHwCodec}");

            bool useOpenGL = false;
            mLogger.Info($"useOpenGL: {useOpenGL}");

            IconDataManaged iconData = null;

            nativeMediaEventConverter = new NativeMediaEventConverter(mUIObserver);
            // Startup is given the provision's maxRecvVideo, so the clamp above must happen first.
            // The result is kept in startupResult but not checked.
            bool startupResult = mNativeMedia.Startup(this, true, mRestAPI.getProvision().maxRecvVideo, hwEncoding, iconData, (SoftSysTypeManaged)paramManaged.sysType, forceBaseRender);
            if (iconData != null && iconData.data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(iconData.data);
            }

            LayoutModeManaged modeManaged = LayoutModeManaged.LM_GALLERY;
            // Each native render handle is wrapped as a view resource and handed to the SDK with
            // the gallery layout, so the SDK draws remote video into the engine's render pool.
            IntPtr[] renderPool = mNativeMedia.GetRenderPool();
            UILayoutResourceManaged[] uils = new UILayoutResourceManaged[renderPool.Length];
            for (int i = 0; i < renderPool.Length; i++)
            {
                UILayoutResourceManaged resourceManaged = new UILayoutResourceManaged();
                resourceManaged.viewId = renderPool[i];
                uils[i] = resourceManaged;
            }
            mXYSDK.setLayoutConfig(modeManaged, uils);
            if (winClientType == WinDeviceType.BRUCE)
            {
                // BRUCE devices also get a render target for the external stream.
                IntPtr exStreamRender = mNativeMedia.GetExStreamRender();
                mXYSDK.setExStreamUIResource(exStreamRender);
            }

            // The video processor pool reaches the encoder only when the engine provides one.
            IntPtr[] p = mNativeMedia.GetVAProcessorPool();
            if (p != null)
            {
                mXYSDK.setVAProcessor4Encoder(p);
            }

            // The hardware codec framework is selected only when hardware encoding was decided
            // above.
            if (hwEncoding)
            {
                mXYSDK.setVideoCodecFramework(HWCodecFrameworkManaged.HWCDC_INTEL_MSDK);
            }

            if (useOpenGL)
            {
                mXYSDK.setVideoRenderAPI(VideoRenderAPIManaged.VR_AUTO);//未出严重系统问题前先自动模式测试，以便收集问题
            }
            else
            {
                // This branch runs whenever useOpenGL is false, which selects the Direct3D 9
                // render API.
                mXYSDK.setVideoRenderAPI(VideoRenderAPIManaged.VR_D3D9);
            }

            // These names are the only effect types SetVideoEffect passes through to the engine.
            aiEffectType = new List<string>
            {
                "Concise", "Natural", "Exquisite", "Peaceful", "Soft", "LightLuxury", "Youth",
                "Rain", "Campus", "Warmth", "Refreshing", "Galaxy", "Pure", "Dawn", "Dream",
                "Highlight", "Elegant", "Nostalgia", "Dark", "Retro", "Smooth", "Whiten", "Blush",
                "FilterNone", "BeautyNone"
            };
        }

        ~NemoServiceImpl() { }

        #region AudioEffect
        /// <summary>
        /// Passes the music-mode flag straight to the SDK; no state is kept here.
        /// </summary>
        public void setAudioMusicMode(bool musicModeEnabled)
        {
            mXYSDK.setAudioMusicMode(musicModeEnabled);
        }

        /// <summary>
        /// Stores the delay and resends the current feature mask with callback level 1, so later
        /// calls to enableAGC or enbaleEchoSuppressDT send the same delay.
        /// </summary>
        public void setAudioInitDelay(int delay)
        {
            mAudioInitDelay = delay;
            mXYSDK.setAudioFeatures(1, mAudioFeatures, (UInt32)mAudioInitDelay);
        }

		/// <summary>
		/// Sets or clears only the AGC bit and resends the whole mask. For example, if the
		/// echo-suppress bit was set earlier, it stays set after enableAGC(false).
		/// </summary>
		public void enableAGC(bool enable)
		{
            if (enable)
            {
                mAudioFeatures |= (uint)AudioOptionsManaged.AEO_AGC;
            }
            else
            {
                mAudioFeatures &= ~((uint)AudioOptionsManaged.AEO_AGC);
            }

            mXYSDK.setAudioFeatures(1, mAudioFeatures, (UInt32)mAudioInitDelay);
		}

		/// <summary>
		/// Same pattern as enableAGC, for the double-talk echo suppression bit; other bits in
		/// mAudioFeatures are untouched.
		/// </summary>
		public void enbaleEchoSuppressDT(bool enable)
		{
			if (enable)
			{
				mAudioFeatures |= (uint)AudioOptionsManaged.AEO_ECHO_SUPPERESS_DT;
			}
			else
			{
				mAudioFeatures &= ~((uint)AudioOptionsManaged.AEO_ECHO_SUPPERESS_DT);
			}
            mXYSDK.setAudioFeatures(1, mAudioFeatures,(UInt32)mAudioInitDelay);
		}

        private void enableAEStreamAliNew(bool enable)
        {
        }
        /// <summary>
        /// Example of the text sent: {"uiNeedSpeakers":"True"}. C# prints booleans as True or
        /// False, and the value goes inside quotes as a string.
        /// </summary>
        public void EnableCurrentSpeakers(bool enabled)
        {
            var config = "{\"uiNeedSpeakers\":\"" + enabled + "\"}";
            mXYSDK.setConfig(config);
        }
        /// <summary>
        /// Builds the same string-valued form as EnableCurrentSpeakers, under the key
        /// enableLocalAS.
        /// </summary>
        public void EnableLocalAs(bool enabled)
        {
            var config = "{\"enableLocalAS\":\"" + enabled + "\"}";
            mXYSDK.setConfig(config);
        }

        public void setMicDataByAEEnabled(bool enabled)
        {
            mXYSDK.setMicDataByAEEnabled(enabled);
        }
        /// <summary>
        /// The list is copied to an array for the SDK. ChooseMediaDev uses this to register a
        /// single local capture source.
        /// </summary>
        public void setAudioDeviceSources(List<AudioDeviceSourceManaged> devSource, bool isContent)
        {
            mXYSDK.setAudioDeviceSources(devSource.ToArray(), isContent);
        }

        /// <summary>
        /// Overwrites the whole mask with a per-device preset. It is called only from the
        /// constructor, so AGC and echo toggles made later start from this preset.
        /// </summary>
        private void setAudioFeatures()
        {
            if (mWinDeviceType == WinDeviceType.BRUCE)
            {
				mAudioFeatures = 1870;
            }
            else
            {
				mAudioFeatures = 974;
            }

            mXYSDK.setAudioFeatures(1, mAudioFeatures, (UInt32)mAudioInitDelay);
        }

        #endregion

        #region AudioDevice

        /// <summary>
        /// Clamps the gain to the range -20..20 before the SDK sees it: 25 becomes 20 and -30
        /// becomes -20.
        /// </summary>
        public void setMicFixedGain(int gain)
        {
            gain = gain > 20 ? 20 : gain < -20 ? -20 : gain;
            mXYSDK.setMicFixedGain(gain);
        }

        /// <summary>
        /// Chooses selective processing when enabled and automatic processing otherwise, always
        /// with param -1. setDeviceConfig calls it for every device type except BRUCE.
        /// </summary>
        private void enableBestMicSelect(bool isEnable)
		{
            mLogger.Info("---UI--- isEnable: " + isEnable);
			MicArrayProcessManaged processingMode = MicArrayProcessManaged.MAP_AUTOMATIC;
			int param = -1;

			if (isEnable)
			{
				processingMode = MicArrayProcessManaged.MAP_SELECTIVE;
			}
			mXYSDK.setMicArrayProcess(processingMode, param);
		}

		/// <summary>
		/// Public route that lets the caller pick any mode and parameter, without the fixed -1 used
		/// by enableBestMicSelect.
		/// </summary>
		public void setMicArrayProcess(MicArrayProcessManaged processingMode, int param)
		{
			mXYSDK.setMicArrayProcess(processingMode, param);
		}

		/// <summary>
		/// setDeviceConfig calls this with mode 1 for BRUCE devices instead of configuring best-mic
		/// selection.
		/// </summary>
		public void setFilterBankDelayMode(UInt32 mode)
		{
			mXYSDK.setFilterBankDelayMode(mode);
		}

        /// <summary>
        /// The engine fills the ref arguments with the property's range, step, default and auto
        /// support; the returned bool is the engine's success result, passed back unchanged.
        /// </summary>
        public bool cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraControl_GetRange(ordinal, camCtrlProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
        }

        /// <summary>
        /// On success, val and isAuto receive the current setting of the property.
        /// </summary>
        public bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraControl_GetValue(ordinal, camCtrlProperty, ref val, ref isAuto);
        }

        public bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraControl_SetValue(ordinal, camCtrlProperty, val, isAuto);
        }

        public void setAudioInDRCParam(int gain)
        {
            mXYSDK.setAudioInDRCParam(gain);
        }

        /// <summary>
        /// Mirror and flip are set together for one capture ordinal; the result is the engine's
        /// success flag.
        /// </summary>
        public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip)
        {
            return mNativeMedia.CameraControl_SetFlipping(ordinal, bMirror, bFlip);
        }

        public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip)
        {
            return mNativeMedia.CameraControl_GetFlipping(ordinal, ref bMirror, ref bFlip);
        }

        /// <summary>
        /// Same ref-filling contract as cameraControl_GetRange, for image properties such as those
        /// in VideoProcAmpProperty.
        /// </summary>
        public bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetRange(ordinal, procAmpProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
        }

        public bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetValue(ordinal, procAmpProperty, ref val, ref isAuto);
        }

        public bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_SetValue(ordinal, procAmpProperty, val, isAuto);
        }
		#endregion

		#region DEBUG

		/// <summary>
		/// Audio-engine dump controls go to the SDK unchanged; capacity is passed in megabytes as
		/// the parameter name states.
		/// </summary>
		public void enableAEDumper(String path, UInt32 capacityInMB)
		{
			mXYSDK.enableAEDumper(path, capacityInMB);
		}

		public void disableAEDumper()
		{
			mXYSDK.disableAEDumper();
		}

		public void markAEDumper()
		{
			mXYSDK.markAEDumper();
		}

		/// <summary>
		/// The second flag defaults to false, so existing one-argument callers keep the loop
		/// disabled.
		/// </summary>
		public void enableAudioDecisionDump(bool enabled, bool enableTerminalLifeCycleLoop = false)
        {
            mXYSDK.enableAudioDecisionDump(enabled, enableTerminalLifeCycleLoop);
        }

		public void setMediaDumpMask(UInt32 dumpMask)
		{
			mXYSDK.setMediaDumpMask(dumpMask);
		}

		#endregion

		#region MediaDevice
		/// <summary>
		/// Acts per call index through the SDK; SetVideoCapturePaused, by contrast, acts on a
		/// capture ordinal in the native engine.
		/// </summary>
		public void SetVideoMute(Int32 callIndex, bool bMute)
		{
			mLogger.Info("---UI--- SetVideoMute bMute is : " + bMute);
			// 视频建立连接成功，对端能看到本端图像。设置交会暂停，本地预览不暂停

            mXYSDK.mute(callIndex, MediaMuteTypeManaged.MMT_VIDEO, bMute);
		}

        /// <summary>
        /// Cameras are started and stopped by ordinal in the native engine; each call is logged
        /// with a UI tag to trace the request.
        /// </summary>
        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mLogger.Info("---UI---StartCamera:" + ordinal);
            mNativeMedia.StartCamera(ordinal);
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mLogger.Info("---UI---StopCamera:" + ordinal);
            mNativeMedia.StopCamera(ordinal);
        }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
        {
            mNativeMedia.SetLocalPreviewFlipping(ordinal, flipping);
        }

        /// <summary>
        /// Only the people stream updates mPeopleCameraOrdinal and refreshes the provision's pvtx
        /// limit from that camera; content inputs change only the engine selection.
        /// </summary>
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput)
		{
			mNativeMedia.SelectVideoInput(streamType, videoInput);
            if (streamType == VideoStreamTypeManaged.VS_PEOPLE)
            {
                mPeopleCameraOrdinal = videoInput;
                UpdatePeopleVideoMaxCapture();
            }
		}

        public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged videoInput, XYLinkVGAFormatManaged fmt)
		{
			mNativeMedia.SetXYLinkVGA_DVIFormat(videoInput, fmt);
		}

        /// <summary>
        /// setAppVideoParam also uses this to cap the master camera.
        /// </summary>
        public void SetCameraCapabilityLimit(VideoCaptureOrdinalManaged ordinal, VideoCaptureCapabilityManaged cap)
		{
			mNativeMedia.SetCameraCapabilityLimit(ordinal, cap);
		}

        public VideoCaptureCapabilityManaged GetMaxCameraCapability(VideoCaptureOrdinalManaged ordinal)
        {
            return mNativeMedia.GetMaxCameraCapability(ordinal);
        }

        public void SetVideoCaptureLatency(VideoCaptureOrdinalManaged ordinal, int latency)
        {
            mNativeMedia.SetVideoCaptureLatency(ordinal, latency);
        }

        public void SetVideoPreprocessorParam(VideoCaptureOrdinalManaged ordinal, VideoPreprocessorNameManaged name, VideoPreprocessorParamManaged param)
        {
            mNativeMedia.SetVideoPreprocessorParam(ordinal, name, param);
        }
        
		/// <summary>
		/// Volume goes to the engine without a range check here.
		/// </summary>
		public void SetSpeakerVolume(Int32 volume)
		{
            mLogger.Debug("---UI--- SetSpeakerVolume value is : " + volume);
            mNativeMedia.SetSpeakerVolume(volume);
		}

		public void SetSpeakerMute(bool bMute)
		{
			mNativeMedia.SetSpeakerMute(bMute);
		}

        public void SetSysMicMute(bool bMute)
        {
            mNativeMedia.SetMicMute(bMute);
        }

        
		/// <summary>
		/// General mute entry used by SetMicMute; the type chooses audio or video muting for that
		/// call.
		/// </summary>
		public void SetMute(Int32 callIndex, bool bMute, MediaMuteTypeManaged type)
		{
            mLogger.Debug("---UI--- SetMute mute is : " + bMute + ", type: " + type);
			// AEC,VideoPreProc
			mXYSDK.mute(callIndex, type, bMute);
		}

        /// <summary>
        /// Mutes audio for the call and then shows or hides the mute badge on the master camera's
        /// local preview, keeping the two in step.
        /// </summary>
        public void SetMicMute(Int32 callIndex, bool bMute)
        {
            mLogger.Info("---UI--- SetMute mute is : " + callIndex + " mute " + bMute);
            // AEC,VideoPreProc,native mute audio capture
            SetMute(callIndex, bMute, MediaMuteTypeManaged.MMT_AUDIO);
            ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged.VCO_MASTER, bMute);
        }

        public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool bShowMuteIcon)
        {
            mNativeMedia.ShowLocalPreviewMuteIcon(ordinal, bShowMuteIcon);
        }

        public void SetAudioSpeakerPosition(string position)
        {
            mLogger.Debug("---UI--- SetAudioSpeakerPosition position is : " + position);
            mNativeMedia.SetAudioSpeakerPosition(position);
        }

		/// <summary>
		/// The endpoint scalers are floats read from and written to the engine as given; no
		/// clamping is done here.
		/// </summary>
		public float GetSpeakerEndpointVolumeScaler()
		{
			return mNativeMedia.GetSpeakerEndpointVolumeScaler();
		}

		public void SetSpeakerEndpointVolumeScaler(float level)
		{
            mLogger.Debug("---UI--- SetSpeakerEndpointVolumeScaler level is : " + level);
            mNativeMedia.SetSpeakerEndpointVolumeScaler(level);
		}

		public float GetMicEndpointVolumeScaler()
		{
			return mNativeMedia.GetMicEndpointVolumeScaler();
		}

		public void SetMicEndpointVolumeScaler(float level)
		{
			mNativeMedia.SetMicEndpointVolumeScaler(level);
		}

        public int GetSpeakerVolume()
        {
            return mNativeMedia.GetSpeakerVolume();
        }

		public int GetMicOutEnergy()
		{
			return mNativeMedia.GetMicOutEnergy();
		}

		/// <summary>
		/// Returns the engine's list. Only video capture entries get missing fields filled in, and
		/// the same objects are edited in place before being returned.
		/// </summary>
		public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t)
		{
			MediaDevInfoManaged[] devList = mNativeMedia.GetDevList(t);

			if (t != MediaDevTypeManaged.MDT_VIDEO_CAPTURE)
			{
				return devList;
			}

			int count = 0;
			foreach (MediaDevInfoManaged dev in devList)
			{
				// A blank bus description falls back to the friendly name, so every video capture
				// entry has some description to show.
				if (String.IsNullOrEmpty(dev.busReportedDeviceDesc.Trim()))
				{
					dev.busReportedDeviceDesc = dev.devFriendlyName;
				}

				// A blank device id falls back to the symbolic link.
				if (String.IsNullOrEmpty(dev.deviceId.Trim()))
				{
					dev.deviceId = dev.symbolicLink;
				}

				// Only entries without a location get a synthetic one, numbered in list order. The
				// first gets "...000.001" and the second "...000.002", while the tenth gets
				// "...000.0010", because the counter is appended after the fixed "00".
				if (String.IsNullOrEmpty(dev.location))
				{
					dev.location = string.Format("0001.0014.0001.010.000.000.000.000.00{0}", ++count);
				}
			}

			return devList;
		}

        public void AudioRenderLimitSourceKey(Int32 sourceKey, bool enable, bool isContent)
        {
            mNativeMedia.AudioRenderLimitSourceKey(sourceKey, enable, isContent);
        }

        public void AudioCaptureLimitSourceKey(Int32 sourceKey, bool enable, bool isContent)
        {
            mNativeMedia.AudioCaptureLimitSourceKey(sourceKey, enable, isContent);
        }

        public void ClearAudioRenderLimitSourceKey(bool isContent)
        {
            mNativeMedia.ClearAudioRenderLimitSourceKey(isContent);
        }

        public void ClearAudioCaptureLimitSourceKey(bool isContent)
        {
            mNativeMedia.ClearAudioCaptureLimitSourceKey(isContent);
        }

        /// <summary>
        /// For BRUCE, the number of screens sent to the SDK is limited to two: three monitors give
        /// {"screenNum":2}, one gives 1. The device list itself is returned in full.
        /// </summary>
        public DisplayDevInfoManaged[] GetDisplayDevList()
        {
            var devList = mNativeMedia.GetDisplayDevList();
            if (WinDeviceType.BRUCE == mWinDeviceType && devList != null)
            {
                ScreenCountCofig screenCount = new ScreenCountCofig();
                screenCount.screenNum = devList.Length > 2 ? 2 : devList.Length;
                string screenCountJson = JsonUtil.toJson(screenCount);
                mLogger.Info("GetDisplayDevList: " + devList.Length + ", screenCountJson: " + screenCountJson);
                mXYSDK.setConfig(screenCountJson);
            }

            return devList;
        }

        /// <summary>
        /// Null is ignored. Any other value is placed between quotes as given, under
        /// deviceParingId.
        /// </summary>
        public void SetPairDeviceUri(string uri)
        {
            if (uri != null)
            {
                var config = "{\"deviceParingId\":\"" + uri + "\"}";
                mXYSDK.setConfig(config);
            }
        }

        /// <summary>
        /// Null or empty text is ignored; anything else is logged and sent to the SDK as a whole.
        /// </summary>
        public void SetJsonConfig(string json) 
        {
            if (json != null && json.Length > 0)
            {
                mLogger.Info("SetJsonConfig: " + json);
                mXYSDK.setConfig(json);
            }
        }


        #endregion

        #region Native Media
        /// <summary>
        /// Render and capture endpoints are started, stopped and reset by ordinal; ChooseMediaDev
        /// also starts them after a device change.
        /// </summary>
        public void StartAudioRender(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.StartAudioRender(ordinal);
        }

        public void StopAudioRender(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.StopAudioRender(ordinal);
        }

        public void ResetAudioRender(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.ResetAudioRender(ordinal);
        }

        public void StartAudioCapture(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.StartAudioCapture(ordinal);
        }

        public void StopAudioCapture(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.StopAudioCapture(ordinal);
        }

        public void ResetAudioCapture(AudioEndpointOrdinalManaged ordinal)
        {
            mNativeMedia.ResetAudioCapture(ordinal);
        }

        /// <summary>
        /// Writes the same resolution string into all six transmit and receive resolution keys of
        /// the provision's media config and into maxResolutionPvtxCapture, then pushes the whole
        /// provision. An example value has the form "1280_720".
        /// </summary>
        public void UpdatePvtxCapture(string capture)
        {
            try
            {
                // This is the same provision object held by RestAPI, so the edits below change the
                // shared state directly.
                var provision = restGetProvision();
                var mediaConfig = JObject.Parse(provision.mediaConfig);
                mediaConfig["pvtxResolution"] = capture;
                mediaConfig["pvtxResolution265"] = capture;
                mediaConfig["pvtxResolution265V2"] = capture;
                mediaConfig["pvrxResolution"] = capture;
                mediaConfig["pvrxResolution265"] = capture;
                mediaConfig["pvrxResolution265V2"] = capture;

                provision.maxResolutionPvtxCapture = capture;
                provision.mediaConfig = mediaConfig.ToString();
                updateConfig();
            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                mLogger.Error("UpdatePvtxCapture", e);
            }
        }

        /// <summary>
        /// Uses the people camera's maximum capability. A 1920x1080 camera gives "1920_1080" at
        /// frame rate 60. If the engine returns null, the provision stays as it is and nothing is
        /// pushed.
        /// </summary>
        private void UpdatePeopleVideoMaxCapture()
        {
            var provision = restGetProvision();

            VideoCaptureCapabilityManaged cap = mNativeMedia.GetMaxCameraCapability(mPeopleCameraOrdinal);
            if (cap != null)
            {
                provision.maxFrameRatePvtxCapture = 60;
                provision.maxResolutionPvtxCapture = cap.width.ToString() + "_" + cap.height.ToString();
                updateConfig();
            }
        }

		/// <summary>
		/// Selects the device only. Unlike ChooseMediaDev, it starts no endpoint, updates no
		/// provision and sends no audio configuration.
		/// </summary>
		public void ChooseMediaDeviceOnly(ChooseDevParamManaged param)
		{
			mLogger.Info($"ChooseMediaDevice devType: {param.devType}, symbolicLink: {param.symbolicLink}");
			mNativeMedia.ChooseDev(param);
		}

		/// <summary>
		/// After selecting the device, this starts the matching endpoint and refreshes the pvtx
		/// limit when the video device is the people camera. For audio capture it also registers
		/// the device with the SDK and resends the audio configuration.
		/// </summary>
		public void ChooseMediaDev(ChooseDevParamManaged chooseDevParams)
        {
			mLogger.Info("---UI--- chooseDevParams devType: " + chooseDevParams.devType + ", symbolicLink: " + chooseDevParams.symbolicLink);
            mNativeMedia.ChooseDev(chooseDevParams);

            if (chooseDevParams.devType == MediaDevTypeManaged.MDT_AUDIO_CAPTURE)
            {
                mNativeMedia.StartAudioCapture(chooseDevParams.audioEndpointOrdinal);
            }
            else if (chooseDevParams.devType == MediaDevTypeManaged.MDT_AUDIO_RENDER)
            {
                mNativeMedia.StartAudioRender(chooseDevParams.audioEndpointOrdinal);
            }

            if (chooseDevParams.devType == MediaDevTypeManaged.MDT_VIDEO_CAPTURE &&
                chooseDevParams.vidCapOrdinal == mPeopleCameraOrdinal)
            {
                UpdatePeopleVideoMaxCapture();
            }

            if (chooseDevParams.devType == MediaDevTypeManaged.MDT_AUDIO_CAPTURE)
            {
                // Reset first so that a flag from a previously chosen device does not carry over.
                // If no listed device matches the symbolic link, it stays false and no source is
                // registered.
                mIsAoniAudioCapture = false;
                var devices = mNativeMedia.GetDevList(MediaDevTypeManaged.MDT_AUDIO_CAPTURE);
                foreach (var dev in devices)
                {
                    if (dev.symbolicLink == chooseDevParams.symbolicLink)
                    {
                        if (mWinDeviceType != WinDeviceType.BRUCE)
                        {
                            // For every type except BRUCE, the chosen microphone becomes the only
                            // local source: channel -1, weight 1 and energy threshold 0.
                            List<AudioDeviceSourceManaged> sourcesList = new List<AudioDeviceSourceManaged>();
                            AudioDeviceSourceManaged sourceInfo = new AudioDeviceSourceManaged();
                            sourceInfo.aeCase = AECaseManaged.AECaseManaged_NEMO;
                            sourceInfo.bLocal = true;
                            sourceInfo.channelID = -1;
                            sourceInfo.decisionType = AudioDecTypeManaged.AUDIO_DEC_NEMO;
                            sourceInfo.deviceId = dev.deviceId;
                            sourceInfo.energyThreshold = 0;
                            sourceInfo.weight = 1;
                            sourcesList.Add(sourceInfo);
                            setAudioDeviceSources(sourcesList, false);
                        }

                        // The id is lowercased before the substring test, so the match ignores
                        // case.
                        if (dev.deviceId.ToLower().IndexOf("vid_05a3&pid_9422") >= 0)
                        {
                            mIsAoniAudioCapture = true;
                        }
                        break;
                    }
                }
                // Runs for every audio capture change, so the override flag set above takes effect
                // at once.
                SetAudioConfig();
            }
        }
        /// <summary>
        /// Re-parses mAudioConfig on each call, applies disableAudioEffect to the engine and sends
        /// the JSON to the SDK. Any failure, such as empty or malformed text, is logged, and in
        /// that case the SDK receives nothing.
        /// </summary>
        private void SetAudioConfig()
        {
            try
            {
                string _mAudioConfig = mAudioConfig;
                var audioConfig = JObject.Parse(_mAudioConfig);

                // A missing key gives null, and Convert.ToInt32 of a null string is 0, so audio
                // effects stay enabled. "1" disables them. Non-numeric text throws and skips the
                // rest.
                string strDisableAudioEffect = audioConfig["disableAudioEffect"]?.ToString();
                mNativeMedia.DisableAudioEffect(Convert.ToInt32(strDisableAudioEffect) != 0);

                if (mIsAoniAudioCapture)
                {
                    // Overrides are written only to the parsed copy; mAudioConfig keeps the
                    // original text, so the next call starts from it again.
                    audioConfig["initDelay"] = 60;
                    audioConfig["echoSuppressLevel"] = 2;
                    audioConfig["streamAlignment"] = 0;
                    audioConfig["spkHistoryLen"] = 320;
                    audioConfig["initDelayOption"] = 1;
                    _mAudioConfig = JsonUtil.toJson(audioConfig);
                }

                mXYSDK.setNConsoleAudioConfig(_mAudioConfig);
            }
            catch (Exception e)
            {
                mLogger.Error("---UI--- SetAudioConfig mAudioConfig: " + mAudioConfig?.ToString() + " exception:" + e.ToString());
            }
        }

        #endregion

        #region VideoElement
		/// <summary>
		/// Returns the engine's WPF elements for a remote source, a camera, the media file, the
		/// external stream and the local duplicate views.
		/// </summary>
		public FrameworkElement getVideoElement(String videoSourceId)
		{
			return mNativeMedia.GetVideoElement(videoSourceId);
		}

        public FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return mNativeMedia.GetVideoElement4Camera(ordinal);
        }

        public FrameworkElement getVideoElement4MediaFile()
        {
            return mNativeMedia.GetVideoElement4MediaFile();
        }

        public FrameworkElement getVideoElement4ExStream()
        {
            return mNativeMedia.GetVideoElement4ExStream();
        }

        public FrameworkElement getVideoElement4LocalDuplicate()
        {
            return mNativeMedia.GetVideoElement4LocalDuplicate();
        }

        public FrameworkElement getVideoElement4LocalDuplicatePreview()
        {
            return mNativeMedia.GetVideoElement4LocalDuplicatePreview();
        }

        #endregion

        #region MicStatus

        public void EnableMicStatusEstimate(bool enable)
        {
            mNativeMedia.EnableMicStatusEstimate(enable);
        }

        public bool SetDefaultAudioPlaybackDevice(string symbolicLink)
        {
            return mNativeMedia.SetDefaultAudioPlaybackDevice(symbolicLink);
        }

        #endregion

        #region Layout
        public void setActiveContent(bool isLocal)
		{
			mNativeMedia.SetActiveContent(isLocal);
		}

		/// <summary>
		/// Layout and roster requests are passed to the SDK unchanged; their results come back
		/// through callbacks such as onVideoStreamChanged and onRosterChanged.
		/// </summary>
		public void setLayoutForceTarget(UInt32 partId)
		{
			mXYSDK.setLayoutForceTarget(partId);
		}

		public void requestLayoutInfo()
		{
			mXYSDK.requestLayoutInfo();
		}

		public void toggleCustomLayout(bool enabled, bool needRoster)
		{
			mXYSDK.toggleCustomLayout(enabled, needRoster);
		}

		/// <summary>
		/// Rejects a layout asking for more elements than the provision's maxRecvVideo and logs
		/// both numbers. A null layout or null element array compares as false in the lifted
		/// comparison, so it goes on to the SDK.
		/// </summary>
		public void customLayout(CustomLayoutInfoManaged layoutInfo)
		{
			if (layoutInfo?.layoutElements?.Length > mRestAPI.getProvision().maxRecvVideo)
			{
				mLogger.Error("customLayout, request streams cnt: " + layoutInfo?.layoutElements?.Length + ", beyond maxRecvVideo: " + mRestAPI.getProvision().maxRecvVideo);
				return;
			}
			mXYSDK.customLayout(layoutInfo);
		}

		public void requestLayout(UILayoutReqManaged req)
		{
			mXYSDK.requestLayout(req);
		}

		public void setManualPollingMode(bool enable)
		{
			mXYSDK.setManualPollingMode(enable);
		}

		public void enableImmediateRoster(bool enable)
		{
			mXYSDK.enableImmediateRoster(enable);
		}

		/// <summary>
		/// seqId defaults to 1; it is logged here and comes back in onRosterChanged, where it is
		/// logged again so requests and answers can be matched.
		/// </summary>
		public void requestRoster(Int32 startIndex, Int32 length, UInt32 seqId = 1)
		{
			mLogger.Info($"requestRoster=====>seqId:{seqId},startIndex:{startIndex},length:{length}");
			mXYSDK.requestRoster(startIndex, length, seqId);
		}

		/// <summary>
		/// Every device is logged on its own line before the list is copied to an array for the
		/// SDK.
		/// </summary>
		public void subscribeRoster(List<String> devices, UInt32 seqId = 1)
		{
			mLogger.Info($"subscribeRoster=====>seqId:{seqId},devices:");
			foreach (var device in devices)
			{
				mLogger.Info($"subscribeRoster=====>{device}");
			}

			mXYSDK.subscribeRoster(devices.ToArray(), seqId);
		}

		#endregion

		#region QOS
		public void getStatistics(XYSDKStatisticsManaged sta)
		{
			mXYSDK.getStatistics(sta);
		}

        /// <summary>
        /// Returns null when the SDK gives null or empty text. Otherwise the text is logged and
        /// deserialized into StatisticsInfo.
        /// </summary>
        public StatisticsInfo getStatisticsInfo()
        {
            StatisticsInfo sts = null;
            string jsonStr = mXYSDK.getStatisticsInfo();
            if (jsonStr != null && jsonStr.Length > 0)
            {
                sts = (StatisticsInfo)(JsonUtil.toObject(jsonStr, typeof(StatisticsInfo)));
                mLogger.Info("StatisticsInfo:" + jsonStr);
            }
            return sts;
        }

        #endregion

        #region Public
		public void setHiddenWatermark(bool enabled, Int32 level, String watermarkStr)
		{
			mXYSDK.setHiddenWatermark(enabled, level, watermarkStr);
		}

        public void enableLocalFD(bool enabled)
        {
			mXYSDK.enableLocalFD(enabled);
        }

		public void silenceSign(bool beLast)
		{
			mXYSDK.silenceSign(beLast);
		}

        /// <summary>
        /// The arguments reach RestAPI in the order extId, displayName, extUserId, which differs
        /// from this method's parameter order.
        /// </summary>
        public void restSDKAutoRegisterAndLogin(string extId, string extUserId, string displayName)
        {
            mRestAPI.sdkAutoRegisterAndLogin(extId, displayName, extUserId);
        }

        public float GetCapturePeakMeter(AudioEndpointOrdinalManaged ordinal)
        {
            return mNativeMedia.GetCapturePeakMeter(ordinal);
        }

        public float GetRenderPeakMeter()
        {
            return mNativeMedia.GetRenderPeakMeter();
        }

		/// <summary>
		/// Sends the same configuration text as EnableCurrentSpeakers.
		/// </summary>
		public void enableNeedSpeakers(bool enabled)
		{
            var config = "{\"uiNeedSpeakers\":\"" + enabled + "\"}";
			mXYSDK.setConfig(config);
		}

		public void fdService(Int32 type, bool isStart)
		{
			mXYSDK.fdService(type, isStart);
		}
		/// <summary>
		/// Badge data goes to the engine's texture update.
		/// </summary>
		public void UpdateBadgeInfo(BadgeInfoManaged info)
		{
			mNativeMedia.UpdateTextureInfo(info);
		}

		public void saveDump()
		{
			mXYSDK.saveDump();
		}
        #endregion

        #region REST APIs

        #region Account APIs

        public void restGetContactPresence(string uris)
        {
            mRestAPI.QueryContactOnline(uris);
        }

        public void restGetContactZip(string version, String entId, Action<HttpResponse> onResponse, Action<Exception> onError)
        {
            mRestAPI.GetContactZip(version, entId, onResponse, onError);
        }

        public void restAnonymousLogin(string displayName)
        {
            mRestAPI.anonymousLogin(displayName);
        }

        public void restAnonymousCallInfo(string shareCode)
        {
            mRestAPI.anonymousCallInfo(shareCode);
        }

        /// <summary>
        /// The push connection is closed before the anonymous REST logout is sent.
        /// </summary>
        public void restAnonymousLogout()
        {
            mAccessMgr.disconnect();
            mRestAPI.anonymousLogout();
        }

        public void restLogin(string user, string password, LoginResponse loginRep = null)
        {
            mRestAPI.Login(user, password, loginRep);
        }

		/// <summary>
		/// RestAPI takes the response object before the version, the reverse of this method's
		/// order.
		/// </summary>
		public void restLoginAssistant(string user, string password, String version, LoginAssistantResponse response = null)
		{
			mRestAPI.LoginAssistant(user, password, response,version);
		}

        public void restLoginAssistantQR(string token, string version)
        {
            mRestAPI.LoginAssistantQR(token, version);
        }

        public void restGetEduClasses(long userId, String securityKey, DateTime desDt, String devUri, String version)
        {
			mRestAPI.GetEduClasses(userId, securityKey, desDt, devUri, version);
		}

		public void restGetEduRole(String securityKey, String classConfId, String devUri, String version)
		{
            mRestAPI.GetEduRole(securityKey, classConfId, devUri, version);
        }

        public void restGetHYCloudRoomNo(String securityKey, String courseId, String version)
        {
            mRestAPI.GetHYCloudRoomNo(securityKey, courseId, version);
        }

        public void restGetDeviceIpByDN(String deviceNum,String version)
        {
            mRestAPI.GetDeviceIpByDN(deviceNum, version); 
        }
        
        public void restClearHands(String securityKey, String classConfId, string meetingId, String version)
        {
            mRestAPI.ClearHands(securityKey, classConfId, meetingId, version);
        }

        public void restVerify(String securityKey, String classConfId, string liveVideoId, string password, String version)
        {
            mRestAPI.Verify(securityKey, classConfId, liveVideoId, password, version);
        } 

        public void restSdkEduLogin(String enterpriseId, String disPlayName, String externalUserId, int deviceType)
		{
			mRestAPI.sdkEduLogin(enterpriseId, disPlayName, externalUserId, deviceType);
		}

		public void restEduBindSdkAccount(String securityKey, String sdkAccount, String userId, String version)
		{
			mRestAPI.EduBindSdkAccount(securityKey, sdkAccount, userId, version);
		}

		public void restEduCreateLive(String securityKey,String courseItemId, String cloudConfNo, String version)
		{
            mRestAPI.EduCreateLive(securityKey, courseItemId, cloudConfNo,version);
        }

        public void restEduLiveControl(String securityKey, String courseItemId, String cloudConfNo, bool isStart, String version)
        {
            mRestAPI.EduLiveControl(securityKey, courseItemId, cloudConfNo, isStart, version);
        }

		public void restGetDepartmentTree(String securityKey, String enterpriseId)
		{
			mRestAPI.GetDepartmentTree(securityKey, enterpriseId);
		}

		public void restGetMemberByDepartment(String securityKey, String enterpriseId, String departmentId, int pageSize, double destDt)
		{
			mRestAPI.GetMemberByDepartment(securityKey, enterpriseId, departmentId, pageSize, destDt);
		}

		public void restGetMemberByGroup(String securityKey, String enterpriseId, String groupId, int pageSize)
		{
			mRestAPI.GetMemberByGroup(securityKey, enterpriseId, groupId, pageSize);
		}

		public void restGetMemberByParam(String securityKey, String enterpriseId, String condition, int pageSize)
		{
			mRestAPI.GetMemberByParam(securityKey, enterpriseId, condition, pageSize);
		}

		public void restGetPairedMemberByUserId(String securityKey, String enterpriseId, String userId, String version)
		{
			mRestAPI.GetPairedMemberByUserId(securityKey, enterpriseId, userId, version);
		}

		public void restGetEnterpriseConferenc(String securityKey, String number, String version)
		{
			mRestAPI.GetEnterpriseConferenc(securityKey, number, version);
		}

		public void restAddPairedMember(String securityKey, String enterpriseId, AddPairedMemberData data, String version)
		{
			mRestAPI.AddPairedMember(securityKey, enterpriseId, data, version);
		}

		public void restDeletePairedMember(String securityKey, List<string> data, String version)
		{
			mRestAPI.DeletePairedMember(securityKey, data, version);
		}

		public void restQuickClasses(String securityKey, String enterpriseId, String userId, String number, string version)
		{
			mRestAPI.QuickClasses(securityKey, enterpriseId, userId, number, version);
		}

		public void restInvite2Class(InviteData inviteData, string version)
		{
			mRestAPI.Invite2Class(inviteData, version);
		}

		public void restGetEduCallHistory()
		{
			mRestAPI.GetEduCallHistory();
		}

        public void restFindCurCmaeraVersion(string cameraIp,string displayname)
        {
            mRestAPI.FindCurCmaeraVersion(cameraIp, displayname);
        }

        public void restLatestCameraVersion(string platform, string cameraVersion,string cameraIp,string displayname)
        {
            mRestAPI.getLatestCameraVersion(platform, cameraVersion, cameraIp, displayname);
        }

        public void restUploadCameraUpgradeFile(string cameraIp,string cameraFilePath)
        {
            mRestAPI.UploadCameraUpgradeFile(cameraIp, cameraFilePath);
        }

        public void restGetPairDiskSpace(string pairIp, int type)
        {
            mRestAPI.GetPairDiskSpace(pairIp, type);
        }

        public void restSpeakerStopListenerContent(string classNum, string securityKey)
        {
            mRestAPI.SpeakerStopListenerContent(classNum, securityKey);
        }

        public void restGetCurConferenceMettingId(string conferenceNumber, string securityKey, string version)
        {
            mRestAPI.GetCurConferenceMettingId(conferenceNumber, securityKey, version);
        }

        public void restGetCurrentClassLayoutInfo(string classNum, string securityKey)
        {
            mRestAPI.GetCurrentClassLayoutInfo(classNum, securityKey);
        }

        public void restSetCurrentClassLayoutInfo(string classNum, string securityKey, string layoutJson)
        {
            mRestAPI.SetCurrentClassLayoutInfo(classNum, securityKey, layoutJson);
        }

        public void restGetEnterpriseConfig(string configKey, string securityKey)
        {
            mRestAPI.GetEnterpriseConfig(configKey, securityKey);
        }

        public void restGetClassPhotoNumber(string classNum, string securityKey)
        {
            mRestAPI.GetClassPhotoNumber(classNum, securityKey);
        }

        public void restGetClassPhotoAbility(string classNum, string securityKey)
        {
            mRestAPI.GetClassPhotoAbility(classNum, securityKey);
        }

        public void restSilenceSignFinished(SignVo vo)
        {
        }

        public void restFaceSign(string data, int userId, bool isSilence, Action<int, string> cbFun)
        {
            mRestAPI.FaceSign(data, userId, isSilence, cbFun);
        }

        public void restGetDefaultSite(string callUrl)
        {
            mRestAPI.GetDefaultSite(callUrl);
        }

        /// <summary>
        /// After the REST login request, the model is recorded on the log uploader as the device
        /// type.
        /// </summary>
        public void restNemoRoomlogin(string sn, string model, LoginEPResponse lastLoginResp)
        {
            mRestAPI.GalvelioRoomlogin(sn, model, lastLoginResp);
            mLogMgr.mDeviceType = model;
        }

        public void restGetAiUserInfo(int userId)
        {
            mRestAPI.getAiUserInfo(userId);
        }

        public void restGetAiProfile(int userId,string imageId)
        {
            mRestAPI.GetAIUserProfile(userId,imageId);
        }

        /// <summary>
        /// The model is not sent with the touch login request; it is only stored on the log
        /// uploader.
        /// </summary>
        public void restNemoRoomTouchlogin(string machineCode, string model, LoginEPResponse lastLoginResp)
        {
            mRestAPI.GalvelioRoomTouchlogin(machineCode, lastLoginResp);
            mLogMgr.mDeviceType = model;
        }

        public void restGetVoteShortUrl(string longUrl)
        {
            mRestAPI.getVoteShortUrl(longUrl);
        }

        public void restNemoRoomTouchLicenseActive(string machineCode, string activationCode) {
            mRestAPI.GalvelioRoomTouchLicenseActive(machineCode, activationCode);
        }

        public void restNemoRoomlogout(string sn)
        {
        }

        public void restGetErrorCode()
        {
            mRestAPI.getErrorCodePath();
        }

        public void restSendDeviceState(string stateMsg, double delay = 0)
        {
            mRestAPI.sendDeviceState(stateMsg, delay);
        }

        public void restGetVoteBusiCallback(int type, string action, ConfMgmtVoteSignature oriObject)
        {
            mRestAPI.getVoteBusiCallback(type, action, oriObject);

        }

        public void restNemoRoomReset()
        {
            mRestAPI.GalvelioRoomReset();
        }

        public void restGetShareCodeInfo(string num)
        {
            mRestAPI.restGetShareCodeInfo(num);
        }

        public void restGetPortExpire()
        {
            mRestAPI.getPortExpire();
        }

        /// <summary>
        /// The REST logout is sent first, then the push, whiteboard and annotation connections are
        /// closed.
        /// </summary>
        public void restLogout(string user)
        {
            mRestAPI.Logout(user);
            mAccessMgr.disconnect();
          
            mWhiteboardMgr.disconnect();
            mAnnotationMgr.disconnect();
        }

        public void restGetFaceDetectAbility(string entId)
        {
			mRestAPI.GetEntFaceDetectAbility(entId);
        }

        /// <summary>
        /// By default the request starts at time 0 and covers 30 days.
        /// </summary>
        public void restGetScheduledEvents(long startTime = 0, int days = 30)
        {
            mRestAPI.getScheduledEvents(startTime, days);
        }

		public void restGetThirdAppDownloadUrl(string url, string sn, string number, string mac)
		{
			mRestAPI.GetThirdAppDownloadUrl(url, sn, number, mac);
		}

		public void restMakeCallBaseInfo()
		{
            mRestAPI.GetMakeCallBaseInfo();
        }

        /// <summary>
        /// Applies a device configuration: light enhancement goes straight to the SDK, media,
        /// remote SDK and ICE settings go into the provision, audio settings go through
        /// SetAudioConfig, and the microphone mode follows the device type. Provision changes are
        /// collected so that the SDK receives a single push at the end.
        /// </summary>
        public void setDeviceConfig(DeviceConfigs deviceConfigs)
        {
            bool needUpdate = false;
            // Only the exact strings "true" and "false" are acted on; any other value leaves light
            // enhancement as it is.
            if (deviceConfigs.config.enableLightEnhancement == "true")
            {
                mXYSDK.setConfig("{\"enableLightEnhancement\":true}");
            }
            else if (deviceConfigs.config.enableLightEnhancement == "false")
            {
                mXYSDK.setConfig("{\"enableLightEnhancement\":false}");
            }

            // Only an exactly empty string skips this step; any other value marks the provision
            // for a push.
            if (deviceConfigs.config.mediaConfig != String.Empty)
            {
                needUpdate = true;
                mRestAPI.setProvisionMediaConfig(deviceConfigs.config.mediaConfig);
            }

            // A new audio configuration replaces mAudioConfig before SetAudioConfig reads it.
            if (!String.IsNullOrEmpty(deviceConfigs.config.audioConfig))
            {
                mAudioConfig = deviceConfigs.config.audioConfig;
                SetAudioConfig();
            }

            if (deviceConfigs.config.RemoteSDKConfig != String.Empty)
            {
                needUpdate = true;
                mRestAPI.setProvisionRemoteSDKConfig(deviceConfigs.config.RemoteSDKConfig);
            }
            // The push is also requested when setEnableIce reports true.
            if (mRestAPI.setEnableIce(deviceConfigs.config.enableIce))
            {
                needUpdate = true;
            }

            if (needUpdate) {
                updateConfig();
            }

            // An empty speaker position leaves the current position unchanged.
            if(deviceConfigs.config.audio_spkpos != String.Empty) SetAudioSpeakerPosition(deviceConfigs.config.audio_spkpos);

            if (mWinDeviceType != WinDeviceType.BRUCE)
            {
                enableBestMicSelect(deviceConfigs.config.audio_bestmicselect);
            }
            else
            {
                setFilterBankDelayMode(1);
            }

            enableAEStreamAliNew(deviceConfigs.config.enableAEStreamAliNew);
        }

        /// <summary>
        /// Each of these setters changes the provision through RestAPI and then pushes the whole
        /// provision with updateConfig.
        /// </summary>
        public void setDisplayName(string name)
        {
            mRestAPI.setDisplayName(name);
            updateConfig();
        }

        public void setAiLanguage(string language)
        {
            mRestAPI.setLanguageType(language);
            updateConfig();
        }

        public void setSOCKS5ProxyParm(string ip, int port, string username, string pwd)
        {
            mRestAPI.setSOCKSProxyParam(ip, port, username, pwd);
            updateConfig();
        }

        /// <summary>
        /// Writes one of two fixed values, 22 when enabled and 0 otherwise, into the provision
        /// before pushing it.
        /// </summary>
        public void enableFecc(bool enabled)
        {
            if (enabled)
            {
                mRestAPI.setFeccOri(22);
            }
            else
            {
                mRestAPI.setFeccOri(0);
            }
            updateConfig();
        }

        /// <summary>
        /// Sets the flag on the shared provision and pushes it, the same way updateConfig does.
        /// </summary>
        public void UpdateEnableUnmuteQuery(bool enable)
        {
            mRestAPI.getProvision().enableUnmuteQuery = enable;
            string cfg = mRestAPI.getProvisionConfigJson();
            mXYSDK.setConfig(cfg);
        }

        /// <summary>
        /// Serializes the complete provision to JSON and hands it to the SDK, so any provision
        /// field changed since the last push reaches the SDK together.
        /// </summary>
        public void updateConfig()
        {
            string cfg = mRestAPI.getProvisionConfigJson();
            mXYSDK.setConfig(cfg);
        }
        #endregion

        #region Call APIs
        public void orientationChanged(int orientation)
        {
            mXYSDK.orientationChanged(orientation);
        }

        public int getActiveCallIndex()
        {
            return mXYSDK.getActiveCallIndex();
        }

        /// <summary>
        /// Generates the call index before serializing, so the index travels in the request and is
        /// also returned. local_type is "BRUCE" for BRUCE devices and "DESK" for all others.
        /// </summary>
        public int startCall(MakeCallInfo info)
        {
            mCallIndex = mXYSDK.generateCallIndex();
            info.call_index = mCallIndex;
            info.local_type = mWinDeviceType == WinDeviceType.BRUCE ? "BRUCE" : "DESK";
            string msg = JsonUtil.toJson(info);
            mLogger.Debug("startCall: " + msg);
            mXYSDK.startCall(msg);

            return mCallIndex;
        }

        /// <summary>
        /// Call requests are serialized to JSON and passed to the SDK as text.
        /// </summary>
        public void acceptCall(AcceptCallInfo info)
        {
            mXYSDK.acceptCall(JsonUtil.toJson(info));
        }

        public void addOtherCallee(AddOtherCalleeInfo info)
        {
            mXYSDK.addOtherCallee(JsonUtil.toJson(info));
        }

		public void cancelAddCallee(CancelAddCallee info)
		{
            mXYSDK.cancelAddCallee(JsonUtil.toJson(info));
		}

        public void hangup(int callIndex, string reason)
        {
            mXYSDK.endCall(callIndex, reason);
        }

        public void endMeeting(string meetingId, String callUri, string conferenceNo)
        {
            mRestAPI.EndMeeting(meetingId, callUri, conferenceNo);
        }

        public void restGetMultiConfig(string userId, long updateTimeMillis, string configType = "all")
        {
            mRestAPI.GetMultiConfig(userId, updateTimeMillis, configType);
        }

        public void restEnhancePasswordConfig(string account)
        {
            mRestAPI.GetEnhancePasswordConfig(account);
        }

        public void changeCallMode(int callIndex, CallModeManaged callMode, bool audioMute = false, bool videoMute = false)
        {
            mLogger.Info(String.Format("changeCallMode:{0},{1},{2},{3}",callIndex,callMode,audioMute,videoMute));
			mXYSDK.changeCallMode(callIndex, (int)callMode, audioMute, videoMute);
        }

        public void setForcedFocus(int callIndex, bool isFocus)
        {
            mXYSDK.setForcedFocus(callIndex, isFocus);
        }

        /// <summary>
        /// The URI list is copied to an array, and the information object is serialized to JSON.
        /// </summary>
        public void sendInformation(int callIndex, List<string> uriList, Information info)
        {
            mXYSDK.sendInformation(callIndex, uriList.ToArray(), JsonUtil.toJson(info));
        }

        /// <summary>
        /// Information from the SDK is forwarded to the converter without changes.
        /// </summary>
        public void onInformation(int callIndex, string information)
        {
            sdkEventConverter.onInformation(callIndex, information);
        }

        #endregion

        #region Conf APIs
        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal)
        {
            mXYSDK.requestStartRecording(callIndex, remoteUri, isLocal);
        }

        /// <summary>
        /// Pause and resume share one SDK call and differ only in the action string.
        /// </summary>
        public void requestPauseRecording(int callIndex, string remoteUri)
        {
            mXYSDK.requestOperateRecording(callIndex, remoteUri, "PAUSE_RECORD");
        }

        public void requestResumeRecoring(int callIndex, string remoteUri)
        {
            mXYSDK.requestOperateRecording(callIndex, remoteUri, "RESUME_RECORD");
        }

        public void requestStopRecording(int callIndex, string remoteUri)
        {
            mXYSDK.requestStopRecording(callIndex, remoteUri);
        }
        #endregion

        #region Dual stream

        /// <summary>
        /// Loopback audio is captured as content only when sending an annotation stream on a type
        /// other than BRUCE; every other start turns it off, so no earlier setting carries over.
        /// </summary>
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool bEnableAnnotation)
        {
			if (mode == DualStreamModeManaged.DS_SEND_MODE &&
				type == DualStreamTypeManaged.DS_TYPE_ANNOTATION &&
				mWinDeviceType != WinDeviceType.BRUCE)
			{
				mNativeMedia.SetLoopbackCaptureAsContent(true);
			}
			else
			{
				mNativeMedia.SetLoopbackCaptureAsContent(false);
			}
            mXYSDK.dualStreamStart(callIndex, mode, type, bEnableAnnotation);
        }

        /// <summary>
        /// The SDK stream is stopped first, then loopback content capture is always turned off.
        /// </summary>
        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            mXYSDK.dualStreamStop(callIndex, mode, type);
            mNativeMedia.SetLoopbackCaptureAsContent(false);
        }

        public void setDualStreamSupport(bool dualStreamSupport)
        {
            mXYSDK.setDualStreamSupport(dualStreamSupport);
        }
        #endregion

        #region System
        public void dialDtmf(int callIndex, String peerUri, String content)
		{
            mXYSDK.dialDtmf(callIndex, peerUri, content);
        }

        public String getSigVersion()
        {
            return mXYSDK.getSigVersion();
        }
        #endregion

        #region Desktop share

        public void startScreenCapture()
        {
            mNativeMedia.StartScreenCapture();
        }

        public void stopScreenCapture()
        {
            mNativeMedia.StopScreenCapture();
        }

        public void pauseScreenCapture()
        {
            mNativeMedia.PauseScreenCapture();
        }

        public void SetNotIgnoreCaptureWnd(IntPtr hwnd)
        {
            mNativeMedia.SetNotIgnoreCaptureWnd(hwnd);
        }

		public void EnableReionalCapture(bool enable)
		{
			mNativeMedia.EnableReionalCapture(enable);
		}
		public void UpdateRegionalCaptureArea(Rectangle rc)
		{
			mNativeMedia.UpdateRegionalCaptureArea(rc);
		}

		public void EnableFluentMode(bool enable)
		{
			mNativeMedia.EnableFluentMode(enable);
		}
		#endregion
		#region Application Sharing

		public IntPtr GetAppSharingWnd()
		{
			return mNativeMedia.GetAppSharingWnd();
		}

		#endregion
		#region FECC

		public void setAudioPeakMeterEnabled(bool enabled)
		{
			mXYSDK.setAudioPeakMeterEnabled(enabled);
		}

		public void enableVideoInputAbnormalCheck(bool enabled)
		{
			mXYSDK.enableVideoInputAbnormalCheck(enabled);
		}

		#endregion

		#region external media intput

		/// <summary>
		/// Sends a fixed mask with callback level 1. If either external audio source is used, the
		/// level drops to 0 and bit 128 is cleared: 974 becomes 846. The init delay sent is 0, and
		/// mAudioFeatures is not updated.
		/// </summary>
		public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio)
		{
			UInt32 audioFeatures = 974;

			UInt32  callbackLevel = 1;

			if (externalContentAudio || externalPeopleAudio)
			{
				callbackLevel = 0;
				audioFeatures &= ~128u;
			}

			mXYSDK.setAudioFeatures(callbackLevel, audioFeatures, 0);

			// The engine is told which of the four inputs will come from outside; the data then
			// arrives through InputExternalVideoData and InputExternalAudioData.
			mNativeMedia.EnabelExternalMediaInput(externalPeopleVideo, externalPeopleAudio, externalContentVideo, externalContentAudio);
		}

		public bool InputExternalVideoData(ExternalVideoData videoData)
		{
			return mNativeMedia.InputExternalVideoData(videoData);
		}

		public bool InputExternalAudioData(ExternalAudioData audioData)
        {
            return mNativeMedia.InputExternalAudioData(audioData);
        }

		#endregion

		#region Screenshot
        /// <summary>
        /// Returns the SDK's image bytes for the given source without processing them.
        /// </summary>
        public byte[] TakePictureBySourceId(string datasourceId)
        {
            byte[] jpgImg = mXYSDK.takePictureBySourceId(datasourceId);
            return jpgImg;
        }

        #endregion

        #region Video background
        public void SetVideoBkColor(Byte r, Byte g, Byte b)
        {
            mNativeMedia.SetVideoBkColor(r, g, b);
        }

		#endregion

		#region MediaEffect
		public AudioMeterInfoManaged[] GetRemoteAudioMeters()
		{
			return mNativeMedia.GetRemoteAudioMeters();
		}

		#endregion
		#region Video
		public void SetVideoCapturePaused(VideoCaptureOrdinalManaged ordinal, bool bPaused)
		{
			mNativeMedia.SetVideoCapturePaused(ordinal, bPaused);
		}
		#endregion
		#region Network
		/// <summary>
		/// Stores the URI as given, including null, so a later reconnect in onCallStateUpdated uses
		/// the same choice. Null falls back to the push server URI derived from mSigVersion.
		/// </summary>
		public void accessServerConnect(Uri url)
        {
            mExternalWSUrl = url;
            if (url == null)
            {
                url = mRestAPI.getPushServerUri(mSigVersion);
            }
            mAccessMgr.connect(url);
        }

		public void accessServerDisconnect()
        {
            mAccessMgr.disconnect();
        }

        /// <summary>
        /// The log server address comes from RestAPI's current state at the time of the call.
        /// </summary>
        public void logMgrUpdateLogServer()
        {
            mLogMgr.updateLogServer(mRestAPI.getLogServer());
        }

        /// <summary>
        /// Incoming signaling from the push channel enters the SDK here; outgoing signaling goes
        /// the other way through onCallMsgSendRequest.
        /// </summary>
        public void notifyCallMsgReceived(Byte[] sigMsg, bool isSurv)
        {
            mXYSDK.notifyCallMsgReceived(sigMsg, isSurv);
        }

        /// <summary>
        /// An empty or null address is reported to the SDK as empty values and returns early,
        /// skipping the provision push and DNS lookup. Otherwise the provision is pushed, the cloud
        /// IP is resolved, and then the network change is reported.
        /// </summary>
        public void notifyNetworkChanged(String ipAddr, NetworkTypeManaged networkType, String netKey)
        {
            if (ipAddr == null || ipAddr.Length == 0)
            {
                mXYSDK.notifyNetworkChanged("", 0, "");
                return;
            }

            //NW-8104/NW-8177 增大彩色振铃间隔
            updateConfig();

            // The server address comes from RestAPI and is resolved with a blocking DNS lookup on
            // the calling thread.
            DBAddressInfo info = mRestAPI.ServerAddress();
            try
            {
                IPAddress[] ips = Dns.GetHostAddresses(info.mServerAddress);
                if (ips != null && ips.Length > 0)
                {
                    // Only the first resolved address is sent. For example, two A records give
                    // only the first one in cloudIPAddress.
                    var config = "{\"cloudIPAddress\":\"" + ips[0] + "\"}";
                    mXYSDK.setConfig(config);
                }
            }
            catch (Exception e)
            {
                // A failed lookup is only logged; the network change below is still reported to
                // the SDK.
                mLogger.Error(e);
            }

            mXYSDK.notifyNetworkChanged(ipAddr, (int)networkType, netKey);
        }

        public void StartPlayRing(string wavfile, int loopTimes)
        {
            mNativeMedia.StartPlayRing(wavfile, loopTimes);
        }

        public void StopPlayRing()
        {
            mNativeMedia.StopPlayRing();
        }

        public void EnableListenTest(AudioEndpointOrdinalManaged ordinal, bool bListen)
        {
            mNativeMedia.EnableListenTest(ordinal, bListen);
        }

        /// <summary>
        /// Version information is registered through the access manager's push connection.
        /// </summary>
        public void reportVersionInfo(RegisterVersionInfo info)
        {
            mAccessMgr.register(info);
        }

        #endregion

        #region Net Test
        /// <summary>
        /// Test results come back through the IWinNetToolCallbacks methods near the end of this
        /// class.
        /// </summary>
        public void NetTestStart(ClientParamManaged clientParam)
        {
            winNetTool.start(clientParam);
        }

        public void NetTestStop()
        {
            winNetTool.stop();
        }
        #endregion

        #region local record

        public void startLocalRecord(string bizId, LocalRecordType type, LocalRecordMode mode, LVideoResolution res, bool toUpload, LocalRecordBusinessInfo rbInfo)
        {
            mXYSDK.startLocalRecord(bizId, type, mode, res, toUpload, rbInfo);
        }

        public void stopLocalRecord(string bizId)
        {
            mXYSDK.stopLocalRecord(bizId);
        }

        public void updateLocalRecordLayout(RecordLayout layout)
        {
            mXYSDK.updateLocalRecordLayout(layout);
        }

        public void clearUpStore()
        {
            mXYSDK.clearUpStore();
        }

        public void setRecordingsFilePath(LocalRecordingsFilePath filePath)
        {
            mXYSDK.setRecordingsFilePath(filePath);
        }

        public void removeRecordings(LocalRecording[] records)
        {
            mXYSDK.removeRecordings(records);
        }
        #endregion

        #region whiteboard
        /// <summary>
        /// The flag is set before the SDK starts the board, so the state-change callback that may
        /// follow already sees it as opened by this side.
        /// </summary>
        public void startWhiteboard(int callIndex, string data)
        {
            mWhiteboardOpenBySelf = true;
            mXYSDK.whiteboardStart(callIndex, data);
        }

        /// <summary>
        /// The SDK stop comes first, then the socket is closed and the self-opened flag is cleared.
        /// </summary>
        public void stopWhiteboard(int callIndex)
        {
            mXYSDK.whiteboardStop(callIndex);
            mWhiteboardMgr.disconnect();
            mWhiteboardOpenBySelf = false;
        }

        public void getExistingLines()
        {
            mWhiteboardMgr.getExistingLines();
        }

        /// <summary>
        /// Whiteboard strokes pass an empty id, while the annotation counterparts pass the caller's
        /// cid.
        /// </summary>
        public void startDrawing(string color, int width, List<System.Windows.Point> pointList)
        {
            mWhiteboardMgr.startDrawing(color, width, pointList, string.Empty);
        }

        public void continueDrawing(List<System.Windows.Point> pointList, bool isComplete)
        {
            mWhiteboardMgr.continueDrawing(pointList, isComplete, string.Empty);
        }

        public void clearWhiteboard()
        {
            mWhiteboardMgr.clearAllLines();
        }
        #endregion

        #region Appshare Annotation
        /// <summary>
        /// Passes annotation state and the caller's self-opened flag to the annotation manager;
        /// onAnnotationStateChanged only forwards to the converter and does not call the manager.
        /// </summary>
        public void updateAnnotation(AnnotationStateInfoManaged info, bool mIsOpenBySelf)
        {
            mAnnotationMgr.onAnnotationStateChanged(info, mIsOpenBySelf);
        }

        #endregion

        #region Annotation

        public void startAnnotation(int callIndex)
        {
            mXYSDK.annotationStart(callIndex);
        }

        public void stopAnnotation(int callIndex)
        {
            mXYSDK.annotationStop(callIndex);          
        }

        public void disconnectAnnotationWs()
        {
            mAnnotationMgr.disconnect();
        }

        public void disconnectWhiteWs()
        {
            mLogger.Info("disconnect whiteboard");
            mWhiteboardMgr.disconnect();
        }

        public void startAnnotationDrawing(string color, int width, List<System.Windows.Point> pointList, string cid)
        {
            mAnnotationMgr.startDrawing(color, width, pointList, cid);
        }

        public void continueAnnotationDrawing(List<System.Windows.Point> pointList, bool isComplete, string cid)
        {
            mAnnotationMgr.continueDrawing(pointList, isComplete, cid);
        }

        public void notifyAnnotationRecved(string cid)
        {
            mAnnotationMgr.notifyAnnotationRecved(cid);
        }

        /// <summary>
        /// The flag is stored on the annotation manager for its next start.
        /// </summary>
        public void SetStartAnnotationWithClear(bool clear)
        {
            mAnnotationMgr.NeedClearLine = clear;
        }
        #endregion

        public void clearAnnotation()
        {
            mAnnotationMgr.clearAllLines();
        }

        public void startSurveillances(string ipcJsonStr)
        {
            mXYSDK.startSurveillances(ipcJsonStr);
        }

        public void stopSurveillances(string ipcJsonStr)
        {
            mXYSDK.stopSurveillances(ipcJsonStr);
        }

        /// <summary>
        /// Same conversion as getStatisticsInfo, for surveillance streams, but without logging the
        /// text.
        /// </summary>
        public StatisticsInfo getSurvStatistics() {
            StatisticsInfo sts = null;
            string jsonStr = mXYSDK.getSurvStatistics();
            if (jsonStr != null && jsonStr.Length > 0)
            {
                sts = (StatisticsInfo)(JsonUtil.toObject(jsonStr, typeof(StatisticsInfo)));
            }
            return sts;
        }

        #region ExStream and sessions
        /// <summary>
        /// The result arrives later through onSocksProxyValidateCompleted.
        /// </summary>
        public void validateSocksProxy(string ip, int port, string username, string password)
        {
            mXYSDK.validateSocksProxy(ip, port, username, password);
        }

        public void startExStreamManager(string ip, int port)
        {
            mXYSDK.startExStreamManager(ip, port);
        }

        public void stopExStreamManager()
        {
            mXYSDK.stopExStreamManager();
        }

        public void stopActiveExStream()
        {
            mXYSDK.stopActiveExStream();
        }

        public void openExtraMediaSession(AVSessionParamManaged param)
        {
            mXYSDK.openExtraMediaSession(param);
        }

        public void closeExtraMediaSession(int sessionId)
        {
            mXYSDK.closeExtraMediaSession(sessionId);
        }

        public void updateExtraMediaSession(AVSessionParamManaged param)
        {
            mXYSDK.updateExtraMediaSession(param);
        }

        public void switchMajorMediaSession(int sessionId)
        {
            mXYSDK.switchMajorMediaSession(sessionId);
        }

        public void subscribeInOutReminder(bool isSubscribe)
        {
            mXYSDK.subscribeInOutReminder(isSubscribe);
        }
        #endregion

        #region More REST APIs
        public void restSlienceSignFinished(string checkInId, string deviceId)
        {
            mRestAPI.DoSlienceSignFinished(checkInId, deviceId);
        }

        [Obsolete]
        public void restSoftSign(SignVo vo)
        {
            mRestAPI.GetSoftSign(vo);
        }

        public void restGetcloudMeetingNum(string meetingNum)
        {
            mRestAPI.GetcloudMeetingNum(meetingNum);
        }

        public void restGetIncomingCallUrlInfo(string callUrl, bool isConfReplace)
        {
            mRestAPI.getIncomingCallUrlInfo(callUrl, isConfReplace);
        }

        public void restGetMeetingUserUrlInfo(string callUrl)
        {
            mRestAPI.getMeetingUserUrlInfo(callUrl);
        }

        public void restGetCallUrlInfo(string number)
        {
            mRestAPI.getCallUrlInfo(number);
        }

        public void getCallUrlInfoFromPairDev(string number)
        {
            mRestAPI.getCallUrlInfoFromPairDev(number);
        }

        public void restGetCloudMeetingConfig(string number)
        {
            mRestAPI.getCloudMeetingConfig(number);
        }

        public void restGetUserIdCallUrlInfo(string userId)
        {
            mRestAPI.getUserIdCallUrlInfo(userId);
        }

        public void restSDKGetCallUrlInfo(string number, CallInfoType type = CallInfoType.NORMAL)
        {
            mRestAPI.sdkGetCallUrlInfo(number, type);
        }

        public void restSDKGetCallUrlInfoV2(string number, string extId, CallInfoType type = CallInfoType.NORMAL)
        {
            mRestAPI.sdkGetCallUrlInfoV2(number, extId, type);
        }

        public void restSDKLoginSN(string extId, string sn)
        {
            mRestAPI.sdkLoginSN(extId, sn);
        }

        public void restSDKActivateSN(string activateCode, string sn)
        {
            mRestAPI.sdkActivateSN(activateCode, sn);
        }

        public void restValidateCalleePassword(string number, string password, string scheduledEventId = null)
        {
            mRestAPI.validateCalleePassword(number, password, scheduledEventId);
        }

        public void restGetEnterpriseContacts()
        {
            mRestAPI.getEnterpriseContacts();
        }

        public void restSetDeviceConfig(string configJson)
        {
            mRestAPI.updateDeviceConfigToServer(configJson);
        }

        public void restSetRouteSelectedOption(string sitePathId)
        {
            mRestAPI.SetRouteSelectedOption(sitePathId);
        }

        public void restSetDefaultRouteOption()
        {
            mRestAPI.SetDefaultRouteOption();
        }

        public void restGetRouteOptions()
        {
            mRestAPI.GetRouteOptions();
        }

        public void restGetNetToolServer()
        {
            mRestAPI.GetNetToolServer();
        }

        public void restCheckRecordAuth(string conferenceNo)
        {
            mRestAPI.checkRecordAuth(conferenceNo);
        }

        public void restCheckChargeStorage(string recordingUrl)
        {
            mRestAPI.checkChargeStorage(recordingUrl);
        }

        public void restSetDisplayName(string name, bool isManualSet = false)
        {
            mRestAPI.SetDisplayName(name, isManualSet);
        }

        public void restHandsup(string conferenceNo)
        {
            mRestAPI.handsUp(conferenceNo);
        }

        public void restHandsdown(string conferenceNo)
        {
            mRestAPI.handsDown(conferenceNo);
        }

        public void restEndSpeaking(string conferenceNo)
        {
            mRestAPI.endSpeaking(conferenceNo);
        }

        public void restModifyPassword(string password, string newPassword, string phone, string verficationCode)
        {
            mRestAPI.changePassword(password, newPassword, phone, verficationCode);
        }

        public void restVerficationCode(string cellphone, bool isRegister)
        {
            mRestAPI.getVerficationCode(cellphone, isRegister);
        }

        public void restVerifyVerficationCode(string cellphone, string vertificationCode)
        {
            mRestAPI.vertifyVerficationCode(cellphone, vertificationCode);
        }

        public void restRegisterAccountCode(string cellphone, string displayName, string password, string email, string vertificationCode)
        {
            mRestAPI.registerAccount(cellphone, displayName, password, email, vertificationCode);
        }

        public void restBindEmail(string email)
        {
            mRestAPI.bindEmail(email);
        }

        public void restUploadProfilePicture(byte[] image)
        {
            mRestAPI.UploadProfilePicture(image);
        }

        public void restCheckRegisterFormat(int type, string validateStr)
        {
            mRestAPI.checkRegisterFormat(type, validateStr);
        }

        public void restModifyCloudMeeting(CloudMeetingRoom meeting)
        {
            mRestAPI.modifyCloudMeeting(meeting);
        }

        public void restCheckWssTime()
        {
            mRestAPI.checkWssTime();
        }

        /// <summary>
        /// Always passes false as the second argument to the uploader.
        /// </summary>
        public void restUploadLog(string comments)
        {
            mLogMgr.uploadLog(comments, false);
        }

        public void restUploadAudioEnhancement(string path, string comment)
        {
            mLogMgr.uploadAudioEnhancement(path, comment);
        }

        public void setServerAddress(DBAddressInfo info)
        {
            mRestAPI.setServerAddress(info);
        }

        public void initLocalRecordService(string cloudServer, string logpath, bool enablePushVideo)
        {
            mXYSDK.initLocalRecordService(cloudServer, logpath, enablePushVideo);
        }

        public void setCustomerKey(string customerKey)
        {
            mRestAPI.setCustomerKey(customerKey);
        }

        /// <summary>
        /// Uses the same quoted-boolean form as EnableCurrentSpeakers, under enableDSCPtosMode.
        /// </summary>
        public void enableDSCP4IP(bool enabled)
        {
            var config = "{\"enableDSCPtosMode\":\"" + enabled + "\"}";
            mXYSDK.setConfig(config);
        }

        public void restGetLatestVersion(string platform)
        {
            mRestAPI.getLatestVersion(platform);
        }

        public void restGetCustomConfig()
        {
            mRestAPI.getCustomConfig();
        }

        public void RestSetCallHistory2Server(CallHistory callHistory)
        {
            mRestAPI.SetCallHistory2Server(callHistory);
        }

        public string restGetNemoRoomLiveUrl()
        {
            return mRestAPI.getGalvelioRoomLiveUrl();
        }

        public string restGetSitPathUrl()
        {
            return mRestAPI.getSitPathUrl();
        }

        public void restGetShareConference(string number)
        {
            mRestAPI.getShareConferenceInfo(number);
        }

        public void restReportInspectionResult(int type, string result)
        {
            mRestAPI.reportInspectionResult(type, result);
        }

        public void restgetEnterpriseInfo()
        {
            mRestAPI.getEnterpriseInfo();
        }
        #endregion
        #endregion

        #region WinXYSDKCallbacks

        /// <summary>
        /// The SDK's outgoing signaling leaves through the access manager's push connection.
        /// </summary>
        public void onCallMsgSendRequest(Byte[] info, bool isSurv)
        {
            mAccessMgr.sendSignalMessage(info, isSurv);
        }

        public void onCallException(CallExceptionInfoManaged info)
        {
            sdkEventConverter.onCallException(info);
        }

        /// <summary>
        /// On connect, the call index is stored and the REST call info updated. On disconnect, the
        /// REST call info is cleared, and the reason "SIG:497" also reconnects the push channel,
        /// reusing the URI given to accessServerConnect or deriving one. The converter always
        /// receives the event.
        /// </summary>
        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
            if (info.state == CallStateManaged.CS_CONNECTED)
            {
                mCallIndex = info.callIndex;
                mRestAPI.UpdateCallInfo(info);
            }
            else if (info.state == CallStateManaged.CS_DISCONNECTED)
            {
                if (info.reason == "SIG:497")
                {
                    Uri uri = mExternalWSUrl != null ? mExternalWSUrl : mRestAPI.getPushServerUri(mSigVersion);
                    mAccessMgr.connect(uri);
                }
                mRestAPI.UpdateCallInfo(null);
            }

            sdkEventConverter.CallStateUpdatedToEvent(info);
        }

		public void onOperateRecordAck(string ackData)
		{
			sdkEventConverter.onOperateRecordAck(ackData);
		}

        public void onRecordingStateChanged(RecordStateChangedManaged info)
		{
			sdkEventConverter.onRecordingStateChanged(info);
		}

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            sdkEventConverter.onRecordingStateNotification(info);
        }

        public void onIMNotification(IMNotificationManaged info)
		{
			sdkEventConverter.onIMNotification(info);
		}

        /// <summary>
        /// The remote name arrives as Base64. Decoding is tried as is, then with "=" and then with
        /// "==" appended. If all three fail, the raw value is kept, and the event is forwarded
        /// either way.
        /// </summary>
        public void onCallInvitation(IncomingCallInfoManaged info)
		{
            try
            {
                // The UTF8Encoding without byte-order mark only affects encoding; decoding here
                // reads the bytes as plain UTF-8.
                byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim());
                UTF8Encoding utf = new UTF8Encoding(false);
                info.callInfo.remoteName = utf.GetString(bytes);
            }
            catch (Exception e)
            {
                try
                {
                    byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "=");
                    UTF8Encoding utf = new UTF8Encoding(false);
                    info.callInfo.remoteName = utf.GetString(bytes);
                }
                catch (Exception e1)
                {
                    try
                    {
                        byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "==");
                        UTF8Encoding utf = new UTF8Encoding(false);
                        info.callInfo.remoteName = utf.GetString(bytes);
                    }
                    catch (Exception e2)
                    {

                    }
                }   
            }

            sdkEventConverter.CallInvitationToEvent(info);
		}

		public void onVideoInputException(VideoExceptionInfoManaged info)
		{
			sdkEventConverter.onVideoInputException(info);
		}

		/// <summary>
		/// Uses the same three-step Base64 decoding of the remote name as onCallInvitation before
		/// forwarding.
		/// </summary>
		public void onConfCall(IncomingCallInfoManaged info)
		{
            try
            {
                byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim());
                UTF8Encoding utf = new UTF8Encoding(false);
                info.callInfo.remoteName = utf.GetString(bytes);
            }
            catch (Exception e)
            {
                try
                {
                    byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "=");
                    UTF8Encoding utf = new UTF8Encoding(false);
                    info.callInfo.remoteName = utf.GetString(bytes);
                }
                catch (Exception e1)
                {
                    try
                    {
                        byte[] bytes = Convert.FromBase64String(info.callInfo.remoteName.Trim() + "==");
                        UTF8Encoding utf = new UTF8Encoding(false);
                        info.callInfo.remoteName = utf.GetString(bytes);
                    }
                    catch (Exception e2)
                    {

                    }
                }
            }

            sdkEventConverter.ConfCallToEvent(info);
		}

		public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
		{
			sdkEventConverter.onLiveStatusNotification(callIndex, isStart, uri);
		}

		public void onConfereeStateChanged(ConfereeStateInfoManaged info)
		{
			sdkEventConverter.onConfereeStateChanged(info);
		}

		public void onCallEventReport(CallEventReportInfoManaged info)
		{
			sdkEventConverter.onCallEventReport(info);
		}

		public void onCallReplace(CallReplaceInfoManaged info)
		{
			sdkEventConverter.onCallReplace(info);
		}

		/// <summary>
		/// The converter is told first, then the whiteboard manager gets the state with the
		/// self-opened flag set by startWhiteboard.
		/// </summary>
		public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            sdkEventConverter.WhiteboardStateChangedToEvent(info);
            mWhiteboardMgr.onWhiteboardStateChanged(info, mWhiteboardOpenBySelf);
        }

        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            sdkEventConverter.AnnotationStateChangedToEvent(info);
        }

        public void onSocksProxyValidateCompleted(string errorCode)
        {
            sdkEventConverter.onSocksProxyValidateCompleted(errorCode);
        }

        public void onMicDataByAEReady(bool isFloat, uint samplesPerSec, uint numChannels, uint bitsPerSample, uint containerSize, ulong timeStamp, IntPtr dataPtr, UInt32 dataLen)
        {
            sdkEventConverter.onMicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            sdkEventConverter.onConfMgmtStateChanged(info);
        }

        /// <summary>
        /// The engine registers the capture request with its size and frame rate before the UI
        /// hears of it; the frame rate is truncated to int.
        /// </summary>
        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
		{
			mNativeMedia.AddVideoCapRequest(info.sourceId, info.isContent, info.width, info.height, (int)info.framerate);
			sdkEventConverter.VideoSourceRequestedToEvent(info);
		}

		/// <summary>
		/// The capture request is removed from the engine before the UI event is raised.
		/// </summary>
		public void onVideoSourceReleased(SourceIDInfoManaged info)
		{
			mNativeMedia.RemoveVideoCapRequest(info.sourceId, info.isContent);
			sdkEventConverter.VideoSourceReleasedToEvent(info);
		}

		public void onAudioSourceRequested(SourceIDInfoManaged info)
		{
			mNativeMedia.AddAudioCaptureStream(info.sourceId, info.isContent, info.sourceKey);
			sdkEventConverter.AudioSourceRequestedToEvent(info);
		}

		public void onAudioSourceReleased(SourceIDInfoManaged info)
		{
			mNativeMedia.RemoveAudioCaptureStream(info.sourceId, info.isContent, info.sourceKey);
			sdkEventConverter.AudioSourceReleasedToEvent(info);
		}

		/// <summary>
		/// Audio sinks only update the engine; no UI event is raised for them.
		/// </summary>
		public void onAudioSinkRequested(SourceIDInfoManaged info)
		{
			mNativeMedia.AddAudioRenderStream(info.sourceId, info.isContent, info.sourceKey);
		}

		public void onAudioSinkReleased(SourceIDInfoManaged info)
		{
			mNativeMedia.RemoveAduioRenderStream(info.sourceId, info.isContent, info.sourceKey);
		}

		/// <summary>
		/// Call detail records and event reports go to the server through RestAPI, not to the UI.
		/// </summary>
		public void onCDRReport(CDREventInfoManaged info)
		{
			mRestAPI.sendCDRReport(info);
		}

		public void onEventReport(EventReportInfoManaged info)
		{
			mRestAPI.sendEventReport(info);
		}

		/// <summary>
		/// Builds the engine's view list from the layout: only entries in the shown state are
		/// included. Display names are Base64-decoded only for PC_CLIENT and left empty for other
		/// types. The converter is told after the engine has the list.
		/// </summary>
		public void onVideoStreamChanged(LayoutChangedInfoManaged info)
		{
            Int32 i = 0;
            if(info == null) 
                return;
			List<VideoStreamInfoManaged> videoStreams = new List<VideoStreamInfoManaged>();

            for (i = 0; i < info.layoutInfos.Length; i++)
            {
                if (info.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.LVS_SHOW)
                {
                    VideoStreamInfoManaged video = new VideoStreamInfoManaged();
                    video.sourceID = info.layoutInfos[i].dataSourceID;
                    video.bAudioMuted = info.layoutInfos[i].isAudioMute;
                    video.viewHandle = info.layoutInfos[i].layoutUIResources.viewId;
                    if (mWinDeviceType == WinDeviceType.PC_CLIENT)
                    {
                        try
                        {
                            string b64Name = info.layoutInfos[i].remoteName.Trim();
                            // Pads to a multiple of four with "=": a 6-character name becomes 8
                            // characters ("==" added), while an 8-character name stays unchanged.
                            // Only FormatException is caught, and in that case the raw name is
                            // used.
                            byte[] byteName = Convert.FromBase64String(b64Name.PadRight((b64Name.Length + 3) / 4 * 4, '='));
                            UTF8Encoding utf = new UTF8Encoding(false);
                            video.displayName = utf.GetString(byteName);
                        }
                        catch (FormatException)
                        {
                            video.displayName = info.layoutInfos[i].remoteName;
                        }
                    }
                    else
                    {
                        video.displayName = "";
                    }

                    videoStreams.Add(video);
                }
            }

			mNativeMedia.UpdateVideoStreams(videoStreams.ToArray());

			sdkEventConverter.VideoStreamChangedToEvent(info);
		}

        /// <summary>
        /// Same view-list building as the other overload, for the UI layout result type with its
        /// own field names and event.
        /// </summary>
        public void onVideoStreamChanged(UILayoutResultManaged info)
        {
            Int32 i = 0;
            if (info == null)
                return;

            List<VideoStreamInfoManaged> videoStreams = new List<VideoStreamInfoManaged>();

            for (i = 0; i < info.layoutInfos.Length; i++)
            {
                if (info.layoutInfos[i].layoutState == LayoutVideoStateManaged.LVS_SHOW)
                {
                    VideoStreamInfoManaged video = new VideoStreamInfoManaged();
                    video.sourceID = info.layoutInfos[i].dataSourceID;
                    video.bAudioMuted = info.layoutInfos[i].isAudioMute;
                    video.viewHandle = info.layoutInfos[i].uiResource.viewId;
                    if (mWinDeviceType == WinDeviceType.PC_CLIENT)
                    {
                        try
                        {
                            string b64Name = info.layoutInfos[i].remoteName.Trim();
                            byte[] byteName = Convert.FromBase64String(b64Name.PadRight((b64Name.Length + 3) / 4 * 4, '='));
                            UTF8Encoding utf = new UTF8Encoding(false);
                            video.displayName = utf.GetString(byteName);
                        }
                        catch (FormatException)
                        {
                            video.displayName = info.layoutInfos[i].remoteName;
                        }
                    }
                    else
                    {
                        video.displayName = "";
                    }

                    videoStreams.Add(video);
                }
            }

            mNativeMedia.UpdateVideoStreams(videoStreams.ToArray());

            sdkEventConverter.VideoStreamChangedUIToEvent(info);
        }

		public void onConfInfoChanged(ConfInfoManaged info)
		{
			sdkEventConverter.onConfInfoChanged(info);	
		}

		public void onHoldMedia(int callIndex, bool onHold)
        {
            sdkEventConverter.onHoldMedia(callIndex, onHold);
        }
        public void onHowlingDetected(bool detected)
        {
            sdkEventConverter.onHowlingDetected(detected);
        }
        
        public void onNetworkIndicatorLevel(int level)
        {
            sdkEventConverter.onNetworkIndicatorLevel(level);
        }
        /// <summary>
        /// Logs the sequence id so it can be matched with requestRoster and subscribeRoster.
        /// </summary>
        public void onRosterChanged(RosterInfoManaged rosterInfo)
		{
            mLogger.Info($"onRosterChanged=====>seqId:{rosterInfo.seqId}");
            sdkEventConverter.onRosterChanged(rosterInfo);
        }

        public void onFileReady(string bizId, string recordFilePath)
        {
            mLogger.Info($"onFileReady=====>bizId:{bizId},recordFilePath:{recordFilePath}");
            sdkEventConverter.onFileReady(bizId,recordFilePath);
        }

        public void onRecordExpired()
        {
            
        }

        public void onFaceDetected()
        {

        }

        public void onMotionDetected()
        {

        }

        public void onHowlingDetected()
        {
            
        }

        #region RobotEvents
        public void onAiFaceRecv(AIParamManaged info)
        {
            sdkEventConverter.onAiFaceRecv(info);
        }

        #endregion
        public void onBroadcastRecv(string info)
        {
            sdkEventConverter.onBroadcastRecv(info);
        }

        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
            sdkEventConverter.onInspectionInfoChange(info);
        }

        public void onMicClippingDetected()
        {
            sdkEventConverter.onMicClippingDetected();
        }

        /// <summary>
        /// The requested dB volume is applied straight to the microphone endpoint, and no UI event
        /// is raised.
        /// </summary>
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            mNativeMedia.SetMicEndpointVolume(info.volumeDB);
        }
        
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            sdkEventConverter.onMicArrayBestMicChanged(info);
        }
        
        public void onUdpBlockReport()
        {
            sdkEventConverter.onUdpBlockReport();
        }

        public void onStartMotor(CameraOperateManaged info)
        {
            sdkEventConverter.onStartMotor(info);
        }


        public void onStopMotor()
        {
            sdkEventConverter.onStopMotor();
        }


        public void onStopTiltCamera()
        {
            sdkEventConverter.onStopTiltCamera();
        }


        public void onStopZoom()
        {
            sdkEventConverter.onStopZoom();
        }


        public void onUploadFile()
        {
            
        }

        public void onEVBiasChange()
        {

        }

        public void onEVBiasReset()
        {

        }

        public void onVideoStatusChange(Int32 status)
        {
            sdkEventConverter.onVideoStatusChange(status);
        }

		public void onRelayInfoChanged()
		{
			
		}

		public void onMediaException()
		{
			
		}

		public void onDummyKeyFrameRequest()
		{
			
		}

        /// <summary>
        /// PLAY starts media file rendering, while END and UNSUPPORTED stop it. Other event types
        /// are only logged, and every event is forwarded.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            mLogger.Info("onMediaFileEvent: event type " + arg.eventType + " error code " + arg.errorCode
                + " progress " + arg.position + " hasAudio " + arg.hasAudio 
                + " hasVideo " + arg.hasVideo + " width " + arg.videoWidth + " height " + arg.videoHeight 
                + " aw " + arg.aspectRatioW + " ah " + arg.aspectRatioH
                + " duration " + arg.duration);

            switch (arg.eventType)
            {
                case MediaFileEventTypeMananged.MFET_PLAY:
                    mNativeMedia.StartMediafileRendering();
                    break;
                case MediaFileEventTypeMananged.MFET_END:
                case MediaFileEventTypeMananged.MFET_UNSUPPORTED:
                    mNativeMedia.StopMediafileRendering();
                    break;
            }

            sdkEventConverter.MediaFileEventToEvent(arg);
        }

        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
			sdkEventConverter.onDualStreamStateChanged(callIndex, state, mode, reason);
		}

        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
            sdkEventConverter.onExStreamStateChanged(info);
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            sdkEventConverter.onExStreamVideoReceived(info);
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            sdkEventConverter.onExStreamVideoRemoved(info);
        }

        public void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available)
        {
        }

        public void onBulkRosterChanged(BulkRosterInfoManaged rosterInfo)
        {
            sdkEventConverter.onBulkRosterChanged(rosterInfo);
        }

        #endregion

        #region NativeMediaCallbacks
        /// <summary>
        /// Changes made by this side are not sent to the UI. For capture and render changes, the
        /// engine's current volume is sent to the SDK when the engine returns one; other types
        /// reach no SDK call.
        /// </summary>
        public void onAudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            if (changedBySelf == false)
            {
                nativeMediaEventConverter.AudioVolumeChangedToEvent(type, changedBySelf);
            }

            AudioDeviceTypeManaged dirType;
            AudioDeviceEventManaged evt = null;

            if (type == AudioDeviceTypeManaged.ADT_CAPTURE)
            {
                dirType = AudioDeviceTypeManaged.ADT_CAPTURE;
                evt = mNativeMedia.GetAudioDeviceVolume(dirType);
                if(evt != null)
                    mXYSDK.notifyAudioDeviceEvent(dirType, evt);
            }

            if (type == AudioDeviceTypeManaged.ADT_RENDER)
            {
                dirType = AudioDeviceTypeManaged.ADT_RENDER;
                evt = mNativeMedia.GetAudioDeviceVolume(dirType);
                if (evt != null)
                    mXYSDK.notifyAudioDeviceEvent(dirType, evt);
            }
        }

        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            nativeMediaEventConverter.onMediaDeviceChanged(evtParam);
        }

        public void onCameraCardHasContent(bool hasContent)
        {
            nativeMediaEventConverter.onCameraCardHasContent(hasContent);
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
            nativeMediaEventConverter.onMediaDeviceError(errParam);
        }

        public void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {
            nativeMediaEventConverter.onAudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
        }

        /// <summary>
        /// Device parameters reported by the engine after a reset are handed straight to the SDK.
        /// </summary>
        public void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            mXYSDK.setAudioDeviceParam(type, param);
        }

        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            nativeMediaEventConverter.onMicConnectionStatusChanged(statusParam);
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            nativeMediaEventConverter.onVideoCaptureEvent(evt, param);
        }

        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            nativeMediaEventConverter.OnAppWindowCaptureState(isClosed, isOccluded, isPaused);
        }
        #endregion

        #region CCGW事件
        /// <summary>
        /// Parses the layout JSON; an unparsable result returns without touching the engine. Only
        /// items whose stream was received become views, with audio unmuted, an empty name and the
        /// handler value cast to a window handle.
        /// </summary>
        public void onSurveillanceLayoutInfoChanged(string layoutStr)
        {
            SurResp surResp = (SurResp)JsonUtil.toObject(layoutStr, typeof(SurResp));
            if (surResp == null)
                return;
            List<VideoStreamInfoManaged> videoStreams = new List<VideoStreamInfoManaged>();
            for (int i = 0; i < surResp.layoutList.Count; i++)
            {
                SurRespItemModel itemModel = surResp.layoutList[i];
                if (itemModel.status == SurveillanceStatus.SURVEILLANCE_STATUS_STREAM_RECEIVED)
                {
                    VideoStreamInfoManaged video = new VideoStreamInfoManaged();
                    video.sourceID = itemModel.dataSourceID;
                    video.bAudioMuted = false;
                    video.viewHandle = (IntPtr)itemModel.viewHandler;
                    video.displayName = string.Empty;
                    videoStreams.Add(video);
                }
            }
            mNativeMedia.UpdateVideoStreams(videoStreams.ToArray());
            sdkEventConverter.onSurveillanceLayoutInfoChanged(layoutStr);
        }

        #endregion

        #region NewWinClient 7/27 configTest
        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            sdkEventConverter.onVideoInputAbnormalDetected(bFrozen, bPureColor);
        }
        #endregion

        public void restGetThirdPlatform()
		{
			mRestAPI.GetThirdPlatform();
		}
		public void restThirdLogin(string type, string code, string personid)
		{
			mRestAPI.restThirdLogin(type, code, personid);
		}
		public void restGetCallHistory()
		{
			mRestAPI.GetCallHistory();
		}
        /// <summary>
        /// The same URL prefix is set on both the whiteboard and annotation managers.
        /// </summary>
        public void setWhiteBordUrlPrefix(string prefix)
        {
            mWhiteboardMgr.setHostUrlPrefix(prefix);
            mAnnotationMgr.setHostUrlPrefix(prefix);
        }
        public void getCloudMeetingList(int uid = -1)
        {
            mRestAPI.getCloudMeetingList(uid);
        }
        public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            sdkEventConverter.onVideoStreamInfo(info);
        }

        public void restGetVodFolderInfo()
        {
            mRestAPI.GetVodFolderListinfo();
        }

        public void getLoginQRInfo()
        {
            mRestAPI.GetLoginQRInfo();
        }

        public void getLoginQRcodeStatus()
        {
            mRestAPI.GetLoginQRcodeStatus();
        }

        public void QRLogin()
        {
            mRestAPI.QRlogin();
        }

        public void RestCheckAutoScanLogin(ScanLoginTickets ticket)
        {
            mRestAPI.CheckAutoScanLogin(ticket);
        }

        public string dbGetQRloginConfig()
        {
            return mDbMgr.GetQRloginConfigr();
        }

        public void updateQRloginConfig(DBQRloginConfig config)
        {
            mDbMgr.updateQRloginConfig(config);
        }

        public void getmeetingSchduler(double starttime)
        {
            mRestAPI.getmeetingSchduler(starttime);
        }

        public void dbUpdateEnterpriseDomain(DBEnterpriseDomain domain)
        {
            mDbMgr.UpdateEnterpriseDomain(domain);
        }

        public DBEnterpriseDomain getEnterpriseDomain()
        {
            return mDbMgr.GetEnterpriseDomain();
        }

        public void getLdapEnterpriseDomain(string emailOrDomain)
        {
            mRestAPI.GetLdapEnterpriseDomain(emailOrDomain);
        }
        public bool getEnteringTone()
        {
            return mDbMgr.GetEnteringTone();
        }

        public void dbUpdateEnteringTone(bool flag)
        {
            mDbMgr.UpdateEnteringTone(flag);
        }

        public void restVerifyCodeLogin(string cellphone,string verifyCode,string displayname)
        {
            mRestAPI.restVerifyCodeLogin(cellphone, verifyCode, displayname);
        }
        public void restAnonymousVerficationCode(string cellphone,bool annoymous = false)
        {
            mRestAPI.restGetAnonymousVerficationCode(cellphone, annoymous);
        }

        public bool getUserFirstExperience(string userID)
        {
            return mDbMgr.getUserFirstExperience(userID);
        }

        public void AddUserFirstExperience(string userID)
        {
            mDbMgr.AddUserFirstExperience(userID);
        }

        public void RestRegisterAndLoginSetInfo(string mAnonymousNewUserDisplayname, string mAnonymousNewUserPassword,string AnonymousName)
        {
            mRestAPI.RestRegisterAndLoginSetInfo(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword, AnonymousName);
        }

        /// <summary>
        /// Returns null for blank user names or passwords without querying the database.
        /// </summary>
        public UserLoginAutoInfo getUserAutoLoginInfo(string username, string pwd)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(pwd))
                return null;
            return mDbMgr.getUserAutoLoginInfo(username, pwd);
        }

        /// <summary>
        /// Blank fields or DateTime.MinValue cause the call to be ignored silently.
        /// </summary>
        public void updateOrAddUserAutoLoginInfo(string username, string pwd, DateTime startTime, string loginResponseInfo)
        {
            if (string.IsNullOrWhiteSpace(username)
                || string.IsNullOrWhiteSpace(pwd)
                || string.IsNullOrWhiteSpace(loginResponseInfo)
                || startTime== DateTime.MinValue)
                return;
            mDbMgr.updateOrAddUserAutoLoginInfo(username, pwd, startTime, loginResponseInfo);
        }

        public void DelteAllUserLoginAutoInfo()
        {
            mDbMgr.DelteAllUserLoginAutoInfo();
        }

        public void restGetZoneDomain(Action action, Dictionary<string, object> paramMap)
        {
            mRestAPI.QueryZoneDomain(action,paramMap);
        }

        public void onInOutReminder(InOutReminderManaged inOutObj) 
        {
            sdkEventConverter.onInOutReminder(inOutObj);
        }

        public void OnNeedChangeCallMode(CallModeInfoManaged info)
        {
            sdkEventConverter.OnNeedChangeCallMode(info);
        }

        public void SetLoginPath(string loginPath,string loginToken,bool detect)
        {
            mRestAPI.SetLoginPath(loginPath, loginToken, detect);
        }

        public void LXLogin(string token, string path)
        {
            mRestAPI.LXlogin(token, path);
        }

        /// <summary>
        /// Inverts the flag: suspending turns loopback content capture off, and resuming turns it
        /// back on.
        /// </summary>
        public void suspendAudioShareContent(bool isSuspended)
        {
            mNativeMedia.SetLoopbackCaptureAsContent(isSuspended == true ? false : true);
        }

        public void restGetOnlyScheduledCall(string meetingNumber)
        {
            mRestAPI.restGetOnlyScheduledCall(meetingNumber);
        }

        public void restModifyConferenceConfig(string meetingNumber, bool flag) {
            mRestAPI.restModifyConferenceConfig(meetingNumber, flag);
        }

        public void SetAuthInfo(string clientId, string clientSecret)
        {
            mRestAPI.SetAuthInfo(clientId, clientSecret);
        }

        public void refreshToken()
        {
            mRestAPI.refreshToken();
        }

        public void restGetServerSignatureInfo()
        {
            mRestAPI.GetServerSignatureInfo();
        }

        public void ResetData()
        {
            mRestAPI.ResetData();
        }

        /// <summary>
        /// Asks the access manager to reconnect immediately, if it exists.
        /// </summary>
        public void OnReconnectWsReq()
        {
            if (mAccessMgr != null)
                mAccessMgr.ReconnectWsNow();
        }

        #region rx
        /// <summary>
        /// Exposes RestAPI's sub-API objects directly, so callers share the same instances.
        /// </summary>
        public InitRestAPI InitAPI()
        {
            return mRestAPI.InitAPI;
        }
        public AccountRestAPI AccountAPI()
        {
            return mRestAPI.AccountAPI;
        }
        public MeetingRestAPI MeetingAPI()
        {
            return mRestAPI.MeetingAPI;
        }
        public AppRestAPI AppAPI()
        {
            return mRestAPI.AppAPI;
        }
        #endregion
        public void restGetMeetingConflictInfo(Action action)
        {
            mRestAPI.GetMeetingConflictInfo(action);
        }

        public void restFinishConflictConference(Action action,string meetingId)
        {
            mRestAPI.restFinishConflictConference(action,meetingId);
        }

        public void endDynamicGroup(string meetingId, string conferenceNo, string di)
        {
            mRestAPI.endDynamicGroup(meetingId, conferenceNo, di);
        }

        public void restCheckIfHost(string userId, string number,string id = "")
        {
            mRestAPI.CheckIfHost(userId, number,id);
        }

        public void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
        {
            sdkEventConverter.onCurrentSpeakers(speakersList);
        }

		///////////////LOCAL RECORD////////////

		public void onLocalRecordStatusChanged(bool isInRecord, String bizId)
		{
			// Local recording status, results and database changes are forwarded unchanged to the
			// converter.
			sdkEventConverter.onLocalRecordStatusChanged(isInRecord, bizId);
		}

        public void onLocalRecordResult(bool isSuccess, LocalRecordCode code, String filePath, String bizId)
		{
			sdkEventConverter.onLocalRecordResult(isSuccess, code, filePath, bizId);
		}

		public void onLocalRecordDbChanged(LocalRecording[] records)
		{
			sdkEventConverter.onLocalRecordDbChanged(records);
		}

        public void SetDuplicateRenderAlwaysShow(bool alwaysShow)
        {
            mLogger.Info($"--SetDuplicateRenderAlwaysShow-- show:{alwaysShow}");
            mNativeMedia.SetDuplicateRenderAlwaysShow(alwaysShow);
        }

        public void SetVirtualBgMode(VirtualBackgroundMode mode)
        {
            mLogger.Info($"--SetVirtualBgMode-- mode:{mode}");
            mNativeMedia.SetVirtualBgMode(mode);
        }

        public void SetVirtualBgImg(string path)
        {
            // The path is logged in Base64 form through LogUtil rather than as plain text.
            mLogger.Info($"--SetVirtualBgImg-- path:{LogUtil.Base64Log(path)}");
            mNativeMedia.SetVirtualBgImg(path);
        }

        /// <summary>
        /// Unknown or blank types are ignored. The level is clamped to 0..100 before reaching the
        /// engine: -5 becomes 0 and 150 becomes 100.
        /// </summary>
        public void SetVideoEffect(string type, int effectLevel)
        {
            mLogger.Info($"--UI SetVideoEffect--,type:{type},effectLevel:{effectLevel}");
            if(string.IsNullOrWhiteSpace(type) || !aiEffectType.Contains(type))
            {
                return;
            }
            if (effectLevel < 0)
            {
                effectLevel = 0;
            }
            else if (effectLevel > 100)
            {
                effectLevel = 100;
            }
            mNativeMedia.SetVideoEffect(type, effectLevel);
        }

        /// <summary>
        /// The GPU list is logged as JSON and then forwarded; the request side is getGPUInfo.
        /// </summary>
        public void onGPUInfoResult(string[] gInfo)
        {
            mLogger.Info($"onGPUInfoResult,infos:{JsonUtil.toJson(gInfo)}");
            sdkEventConverter.onGPUInfoResult(gInfo);
        }

        public void onLoopMsgReport(bool isNormalState)
        {
            mLogger.Info($"onLoopMsgReport,isNormal:{isNormalState}");
            sdkEventConverter.onLoopMsgReport(isNormalState);
        }

        /// <summary>
        /// Null is ignored; otherwise the list is logged and passed to the SDK.
        /// </summary>
        public void SetGpusEnable(string[] gpus)
        {
            if(gpus == null)
            {
                return;
            }
            mLogger.Info($"SetGpusEnable,gpus:{JsonUtil.toJson(gpus)}");
            mXYSDK.setGpuEnable(gpus);
        }

        public void getGPUInfo()
        {
            mLogger.Info($"--getGPUInfo--");
            mXYSDK.getGPUInfo();
        }

        public void onMicOutEnergyReport(int energy)
        {
            sdkEventConverter.onMicOutEnergyReport(energy);
        }

        #region IWinNetToolCallbacks
        /// <summary>
        /// Network test results skip the converters and go directly to the observer.
        /// </summary>
        public void oBwTestResult(BwTestResultManaged result)
        {
            mUIObserver.oBwTestResult(result);
        }


        public void onPingResult(PingResultManaged result)
        {
            mUIObserver.onPingResult(result);
        }


        public void onDisplay(DisplayManaged display)
        {
            mUIObserver.onDisplay(display);
        }


        public void onTracerouteResult(TracerouteResultManaged result)
        {
            mUIObserver.onTracerouteResult(result);
        }


        public void onPingException(PingExceptionManaged exception)
        {
            mUIObserver.onPingException(exception);
        }


        public void onBwTestException(BwTestExceptionManaged exception)
        {
            mUIObserver.onBwTestException(exception);
        }

        public void onStatInfo(StateInfoManaged stateInfo)
        {
            mUIObserver.onStatInfo(stateInfo);
        }

        public void onComplete()
        {
            mUIObserver.onComplete();
        }
        #endregion

        #region query
        /// <summary>
        /// Reports the access manager's current URI and socket state at the time of the call.
        /// </summary>
        public String GetAccessUrl()
        {
            return mAccessMgr.getConnectUri() ;
        }

        public WebSocketBase.WSState GetAccessState()
        {
            return mAccessMgr.WsState;
        }

        #endregion

        /// <summary>
        /// These return the converters created in the constructor, through which UI code subscribes
        /// to events.
        /// </summary>
        public WinXYSDKEvents WinXYSDKEvents()
        {
            return sdkEventConverter;
        }

        public NativeMediaEvents NativeMediaEvents()
        {
            return nativeMediaEventConverter;
        }

        public LogUploadEvents LogUploadEvents()
        {
            return logUploadEventConverter;
        }

        public AccessEvents AccessEvents()
        {
            return accessEventConverter;
        }

        public DrawingBoardEvents AnnotationEvents()
        {
            return annotationEventConverter;
        }

        public DrawingBoardEvents WhiteboardEvents()
		{
			return whiteboardEventConverter;
		}

		#region database
		public void dbReCreate() { }

		public DBAddressInfo dbGetServerAddress()
		{
			return mDbMgr.getServerAddress();
		}

        public void dbRestoreFactory()
        {
            mDbMgr.RestoreFactory();
        }

        public void dbUpdateServerAddress(DBAddressInfo address)
		{
			mDbMgr.updateServerAddress(address);
		}

		public DBNemoRoomConfig dbGetNemoRoomConfig()
		{
			return mDbMgr.getNemoRoomConfig();
		}

        /// <summary>
        /// waitDone defaults to false and is passed to the database manager unchanged.
        /// </summary>
        public void dbUpdateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
		{
			mDbMgr.updateNemoRoomConfig(config, waitDone);
		}

		public string dbGetCustomerConfig()
		{
			return mDbMgr.getCustomerConfig();
		}

		public void dbUpdateCustomerConfig(DBCustomerInfo info)
		{
			mDbMgr.updateCustomerConfig(info);
		}

		public void dbClearCameraPreset()
		{
			mDbMgr.clearCameraPreset();
		}

		public void dbDelCameraPreSet(String location, Int32 index = -1)
		{
			mDbMgr.delCameraPreSet(location, index);
		}

		public void dbUpdateCameraPreset(String location, Int32 index, DBCameraPresetInfo config)
		{
			mDbMgr.updateCameraPreset(location, index, config);
		}

		public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict()
		{
			return mDbMgr.getCameraPresetDict();
		}

        public void dbClearAllCameraSetting()
		{
			mDbMgr.clearAllCameraSetting();
		}

		public void dbDelCameraSetting(String KeyId)
		{
			mDbMgr.delCameraSetting(KeyId);
		}

		public void dbUpdateCameraSetting(DBCameraParamSettingInfo config)
		{
			mDbMgr.updateCameraSetting(config);
		}

		public List<DBCameraParamSettingInfo> dbGetAllCameraSetting()
		{
			return mDbMgr.getAllCameraSetting();
		}

		public void dbClearCameraAutoSwitchConfig()
		{
			mDbMgr.clearCameraAutoSwitchConfig();
		}

		public void dbDelCameraAutoSwitch(String location, int micChannel)
		{
			mDbMgr.delCameraAutoSwitch(location, micChannel);
		}

		public void dbUpdateCameraAutoSwitch(String location, int micChannel, DBCameraAutoSwitchInfo info)
		{
			mDbMgr.updateCameraAutoSwitch(location, micChannel, info);
		}

		public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict()
		{
			return mDbMgr.getCameraAutoSwitchDict();
		}

		/// <summary>
		/// Returns nothing, unlike dbSyncGetLoginUserList, which returns the list directly.
		/// </summary>
		public void dbGetLoginUserList()
		{
			mDbMgr.getLoginUserList();
		}

        public List<DBLoginUserInfo> dbSyncGetLoginUserList()
        {
            return mDbMgr.getLoginUserListSync();
        }

        public void dbUpdateLoginUser(DBLoginUserInfo userInfo)
		{
			mDbMgr.updateLoginUser(userInfo);
		}

		public void dbDeleteLoginUser(String userID)
		{
			mDbMgr.deleteLoginUser(userID);
		}

		public void dbClearAllLoginUser()
		{
			mDbMgr.clearAllLoginUser();
		}

		public void dbGetLoginUser(String userID)
		{
			mDbMgr.getLoginUser(userID);
		}

		public void dbGetScheduleInfoList(String yearWeek)
		{
			mDbMgr.getScheduleInfoList(yearWeek);
		}

        public bool dbHasScheduleById(string id)
        {
            return mDbMgr.hasScheduleById(id);
        }
        public void dbUpdateScheduleInfo(DBScheduleInfo info)
		{
			mDbMgr.updateScheduleInfo(info);
		}

		public void dbDeleteScheduleInfo(String id)
		{
			mDbMgr.deleteScheduleInfo(id);
		}

		public void dbGetCallRecordInfoList(String userID)
		{
			mDbMgr.getCallRecordInfoList(userID);
		}

		public void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo)
		{
			mDbMgr.updateCallRecordInfo(callInfo);
		}

		public void dbDeleteCallRecordInfo(String recordID)
		{
			mDbMgr.deleteCallRecordInfo(recordID);
		}

		public void dbClearCallRecordInfoByUser(String userID)
		{
			mDbMgr.clearCallRecordInfoByUser(userID);
		}

        public void dbClearAllCallRecordInfo(bool waitDone = false)
		{
			mDbMgr.clearAllCallRecordInfo(waitDone);
		}

		public void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo)
		{
			mDbMgr.updateAppSettingsInfo(appSettingsInfo);
		}

		public DBAppSettingsInfo dbGetAppSettings(String userID)
		{
			return mDbMgr.getAppSettingsInfo(userID);
		}

		public void dbUpdateContactsVersion(EnterpriseContactVersion info)
		{
			mDbMgr.updateContactsVersion(info);
		}

		public void dbUpdateEntContactInfo(DBEnterpriseContactInfo info)
		{
			mDbMgr.updateEntConInfo(info);
		}

		public void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList)
		{
			mDbMgr.updateEntConInfo(contactList);
		}

		public List<DBEnterpriseContactInfo> dbGetEntContactInfo(String deviceType)
		{
			return mDbMgr.getEntConInfo(deviceType);
		}

		public Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(String[] deviceTypes)
		{
			return mDbMgr.getEntConInfo(deviceTypes);
		}

		public void dbClearEntContactInfo()
		{
			mDbMgr.clearAllEntConInfo();
		}

		public void dbDeleteEntContactInfo(String Id)
		{
			mDbMgr.deleteEntConInfo(Id);
		}

		public void dbDeleteEntContactInfoWithIds(List<string> Ids)
		{
			mDbMgr.deleteEntConInfo(Ids);
		}

		/// <summary>
		/// If no proxy record exists, a default DBProxyInfo is stored through its ToString form
		/// with the second flag true; the value is then read back, so the caller gets the stored
		/// text.
		/// </summary>
		public string dbGetProxyInfo()
		{
			String proxyInfo = mDbMgr.getProxyInfo();
			if (String.IsNullOrEmpty(proxyInfo))
			{
				DBProxyInfo dBProxyInfo = new DBProxyInfo();
				mDbMgr.updateProxyInfo(dBProxyInfo.ToString(), true);
			}
			proxyInfo = mDbMgr.getProxyInfo();
			return proxyInfo;
		}

        public void dbUpdateProxyInfo(string proxyInfo)
		{
			mDbMgr.updateProxyInfo(proxyInfo);
		}

		public List<string> dbGetEntGroupConInfo(String groupId)
		{
			return mDbMgr.getEntGroupConInfo(groupId);
		}

        public void dbUpdateEntGroupConInfo(String groupId, List<string> userIds)
		{
			mDbMgr.updateEntGroupConInfo(groupId, userIds);
		}

		public void dbDeleteEntGroupConInfo(String groupId, List<string> userIds)
		{
			mDbMgr.deleteEntGroupConInfo(groupId, userIds);
		}

		public void dbClearAllEntGroupConInfo()
		{
			mDbMgr.clearAllEntGroupConInfo();
		}

        public void dbUpdateAutoRecallInfo(DBAutoRecallInfo info)
        {
            mDbMgr.updateAutoRecallInfo(info);
        }

        public DBAutoRecallInfo dbGetAutoRecallInfo()
        {
            return mDbMgr.getAutoRecallInfo();
        }

        public void dbUpdateServerRouteInfo(DBServerRouteConfig info) 
        {
            mDbMgr.updateServerRouteInfo(info);
        }

        public void dbDeleteServerRouteInfo() 
        {
            mDbMgr.deleteServerRouteInfo();
        }

        public DBServerRouteConfig dbGetServerRouteInfo()
        {
            return mDbMgr.getServerRouteInfo();
        }

        public void dbUpdateCommonStringInfo(string key, string value)
        {
            mDbMgr.updateCommonStringInfo(key,value);
        }

        public string dbGetCommonStringInfo(string key)
        {
           return mDbMgr.getCommonStringInfo(key);
        }

        #region New Contact 
        public void dbUpdateContactMembers(List<ContactMemberTable> infos)
        {
            mDbMgr.UpdateContactMembers(infos);
        }

        public void dbUpdateContactDepartments(List<DepartmentTable> infos)
        {
            mDbMgr.UpdateContactDepartments(infos);
        }

        public void dbUpdateContactGroups(List<GroupTable> infos)
        {
            mDbMgr.UpdateContactGroups(infos);
        }

        public void dbUpdateContactRooms(List<RoomTable> infos)
        {
            mDbMgr.UpdateContactRooms(infos);
        }

        public List<ContactItemVo> dbGetContactHidedEndponits()
        {
            return mDbMgr.GetContactAllHidedEndpoints();
        }

        public List<ContactItemVo> dbGetContactMainListData(int dId = 0, int pageIndex = 0)
        {
            return mDbMgr.GetContactMainListData(dId, pageIndex);
        }

        public List<ContactItemVo> dbGetContactMainListDataEx(string orderFirst,int dId = 0, int pageIndex = 0)
        {
            return mDbMgr.GetContactMainListDataEx(orderFirst,dId, pageIndex);
        }

        public void ClearCurContactPageResource()
        {
            mDbMgr.ClearCurContactPageResource();
        }

        public string dbGetDepartmentsStringByUid(string uid)
        {
            return mDbMgr.GetDepartmentsStringByUid(uid);
        }

        public List<ContactItemVo> dbGetContact4Search(string key, int pageIndex, int pageNum)
        {
            return mDbMgr.GetContactPage4Search(key, pageIndex, pageNum);
        }

        public List<ContactItemVo> dbGetContactGroup()
        {
            return mDbMgr.GetContactGroup();
        }

        public List<ContactItemVo> dbGetContactRooms()
        {
            return mDbMgr.GetContactRooms();
        }

        public List<ContactItemVo> dbGetContactGroupMember(string groupId)
        {
            return mDbMgr.GetContactGroupMember(groupId);
        }

        public void dbResetAllContactTable()
        {
            mDbMgr.ResetAllContactDB();
        }
        #endregion

        public string dbGetAssistantPairDeviceAddr()
        {
            return mDbMgr.getPairDeviceAddr();
        }

        public void dbUpdateAssistantPairDeviceAddr(string sAddr)
        {
            mDbMgr.updatePairDeviceAddr(sAddr);
        }

        public string getDbAnnotateInfo()
        {
            return mDbMgr.getDbAnnotateInfo();
        }

        public void dbUpdateAnnotateInfo(string info)
        {
            mDbMgr.UpdateAnnotateInfo(info);
        }

        /* 虚拟背景与美颜 */
        public string GetUserVirBgBeautyFilterInfo(string userid) { 
            // Virtual background and beauty data is stored per user id through the database
            // manager, with success reported as bool where the manager returns one.
            return mDbMgr.GetUserVirBgBeautyFilterInfo(userid);
        }

        public bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info) {
            return mDbMgr.UpdateOrAddUserVirBgBeautyFilterInfo(userid, info);
        }

        public List<UserUploadImgInfo> GetUserUploadVirBgImgs(string userid)
        {
            return mDbMgr.GetUserUploadVirBgImgs(userid);
        }

        public bool AddVirBgImgInfo(string userid,string imgPath, string imgGuid)
        {
            return mDbMgr.AddVirBgImgInfo(userid,imgPath,imgGuid);
        }

        public bool DelUserVirBgImgInfo(string userid, string imgGuid)
        {
            return mDbMgr.DelUserVirBgImgInfo(userid, imgGuid);
        }
        #endregion

        /// <summary>
        /// Stops the subsystems in order: access, log, database, HTTP, native media, SDK,
        /// whiteboard, annotation, then the shared socket handler. IsShutdown becomes true only if
        /// all of them return without throwing.
        /// </summary>
        public void shutdown()
		{
			mAccessMgr.shutdown();
			mLogMgr.shutdown();
			mDbMgr.shutdown();

			HttpConnector.shutdown();
			mNativeMedia.Shutdown();
			mXYSDK.shutdown();
            mWhiteboardMgr.shutdown();
            mAnnotationMgr.shutdown();

            WebSocketBase.ShutDownStaticHandler();

            IsShutdown = true;
		}

		/// <summary>
		/// Starts false and is set only at the end of shutdown.
		/// </summary>
		public bool IsShutdown { get; private set; } = false;

		public void restSDKLogin(string extId, string username, string password)
		{
			mRestAPI.sdkLogin(extId, username, password);
		}

		public void restSDKLogout()
		{
			mRestAPI.sdkLogout();
		}

		public void restSDKGetUser(string extId, string displayName, string extUserId)
		{
			mRestAPI.sdkGetUser(extId, displayName, extUserId);
		}

		public void restSDKGetConference(string extId, SDKConferenceRequest request)
		{
			mRestAPI.sdkGetConference(extId, request);
		}

		public void setSeleteScreenRect(Rectangle rect)
		{
			mNativeMedia.SelectMonitorByRect(rect);
		}

		/// <summary>
		/// Returns the live provision object, so changes made through it reach the SDK at the next
		/// updateConfig.
		/// </summary>
		public Provision restGetProvision()
		{
			return mRestAPI.getProvision();
		}


		/// <summary>
		/// Far-end camera control can address a participant either by id or by call URI.
		/// </summary>
		public void farEndHardwareControl(Int32 participantId, FECCCommandMananged command, Int32 angle)
		{
			mXYSDK.farEndHardwareControl(participantId, command, angle);
		}

		public void farEndHardwareControl(String callUri, FECCCommandMananged command, Int32 angle)
		{
			mXYSDK.farEndHardwareControl(callUri, command, angle);
		}

		/// <summary>
		/// The SDK's diagnosis text is returned through the out parameter.
		/// </summary>
		public void audioDiagnoseProcess(String wavPath, out String sRet, bool isReverbEn, bool isClockDriftEn, bool isInitDelayEn)
		{
			sRet = mXYSDK.audioDiagnoseProcess(wavPath, isReverbEn, isClockDriftEn, isInitDelayEn);
		}

		public void  setSpkSampleRate(int sampleRate)
        {
            mXYSDK.setSpkSampleRate(sampleRate);
        }

		/// <summary>
		/// Media file playback runs through these SDK calls; onMediaFileEvent reacts to the SDK's
		/// PLAY and END events by starting and stopping rendering in the engine.
		/// </summary>
		public void mediaFilePrepare(string fileName, float volume)
        {
            mXYSDK.mediaFilePrepare(fileName, volume);
        }

        public void mediaFileStart()
        {
            mXYSDK.mediaFileStart();
        }

        public void mediaFilePause()
        {
            mXYSDK.mediaFilePause();
        }

        public void mediaFileStop()
        {
            mXYSDK.mediaFileStop();
        }

        public void mediaFileSeek(long postion)
        {
            mXYSDK.mediaFileSeek(postion);
        }

        public void mediaFileAdjustVolume(float volume)
        {
            mXYSDK.mediaFileAdjustVolume(volume);
        }

        public void mediaFileRelease()
        {
            mXYSDK.mediaFileRelease();
        }

        public void setMediaFileShareOnlyMode()
        {
            mXYSDK.setMediaFileShareOnlyMode();
        }

        /// <summary>
        /// A new info object is created here and filled in by the SDK before it is returned.
        /// </summary>
        public MediaFileInfoManaged getMediaFileType(string fileName)
        {
            MediaFileInfoManaged mediaFileInfo = new MediaFileInfoManaged();
            mXYSDK.getMediaFileType(fileName, mediaFileInfo);
            return mediaFileInfo;
        }

        /// <summary>
        /// The same HTTP proxy is applied to the access, HTTP, whiteboard and annotation
        /// connections; the receive buffer size defaults to 1024.
        /// </summary>
        public void setWebProxy(string host, int port, int recvBufferSize = 1024)
        {
            mLogger.Info("setWebProxy host " + host + " port " + port + " recvBuffSize " + recvBufferSize);
            mAccessMgr.setWebProxy(host, port, recvBufferSize);
            HttpConnector.SetProxy(host, port);
            mWhiteboardMgr.setWebProxy(host, port, recvBufferSize);
            mAnnotationMgr.setWebProxy(host, port, recvBufferSize);
        }

        /// <summary>
        /// The media proxy is stored in the provision and reaches the SDK through the push that
        /// follows.
        /// </summary>
        public void setMediaProxy(string host, int port)
        {
            mRestAPI.setMediaProxy(host, port);
            updateConfig();
        }

        /// <summary>
        /// Only "640_360" and "1280_720" cap the master camera, both at frame rate 60. Other values
        /// leave the camera limit unchanged, but the parameters are still passed to RestAPI.
        /// </summary>
        public void setAppVideoParam(AppVideoParam param)
        {
            var cap = new VideoCaptureCapabilityManaged();
            if (param.MaxTxResolution == "640_360")
            {
                cap.frameRate = 60;
                cap.width = 640;
                cap.height = 360;
                mNativeMedia.SetCameraCapabilityLimit(VideoCaptureOrdinalManaged.VCO_MASTER, cap);
            }
            else if (param.MaxTxResolution == "1280_720")
            {
                cap.frameRate = 60;
                cap.width = 1280;
				cap.height = 720;
				mNativeMedia.SetCameraCapabilityLimit(VideoCaptureOrdinalManaged.VCO_MASTER, cap);
            }

            mRestAPI.setAppVideoParam(param);
        }

        public MonitorInfoManaged[] getMonitorList()
        {
            return mNativeMedia.GetMonitorList();
        }

        public void selectMonitorToShare(string monitorName)
        {
            mNativeMedia.SelectMonitorToShare(monitorName);
        }
        #region AppSharing

        public AppInfoManaged[] GetTopLevelAppList()
        {
            return mNativeMedia.GetTopLevelAppList();
        }

        /// <summary>
        /// Application sharing is selected and shaped through the engine by main window handle; the
        /// visible area is written into the caller's rectangle.
        /// </summary>
        public bool SelectAppWindowToShare(IntPtr hAppMain)
        {
            return mNativeMedia.SelectAppWindowToShare(hAppMain);
        }
        public void AppSharingIgnoreCoveredWindow(IntPtr hCoverdWnd, bool bIgnore)
        {
            mNativeMedia.AppSharingIgnoreCoveredWindow(hCoverdWnd, bIgnore);
        }
        public void GetAppWindowVisibleArea(IntPtr hAppMain, ref Rectangle rect)
        {
            mNativeMedia.GetAppWindowVisibleArea(hAppMain, ref rect);
        }
        public IntPtr GetAppTopmostWindow(IntPtr hAppMain)
        {
            return mNativeMedia.GetAppTopmostWindow(hAppMain);
        }
        #endregion
    }
}
