/*
 * Adapts the NemoSDK conferencing engine to the IServer contract. Init starts the SDK with this
 * object as its callback receiver, and Login runs as a chain: LoginExternalAccount leads to
 * OnLoginState, which places the call with MakeCall, which leads to OnCallState, while Login's
 * task polls two flags those callbacks set. Roster callbacks rebuild UserList, keyed by device id,
 * plus one pseudo-user for shared content; video-stream callbacks rebuild StreamList and link each
 * stream to a user by participant id. StartPlay's custom layout requests remote video, device
 * choices are remembered so OnDeviceEvent can fall back when a device disappears, and screen
 * sharing passes from StartCapture to OnContentState.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IStreamCommunication;
using IStreamCommunication.ScreenCapture;
using NemoSDK;
using System.Windows;
using CommonUtility;
using Application = System.Windows.Application;
using System.Threading;
using System.Threading.Tasks;

namespace PELDAREL
{
    public class Server : IStreamCommunication.IServer, INemoSDKCallbacks
    {
        #region 变量定义

        /// <summary>
        /// Sent with every LoginExternalAccount call together with the user's id and name.
        /// </summary>
        private const string ExtId = "YOUR_EXT_ID";
        /// <summary>
        /// Copied into SDKConfig.loginServer during Init, before any login can happen.
        /// </summary>
        private const string ServerAddress = "cloud.xylink.com";

        private INemoSDK _sdk;
        /// <summary>
        /// Set by Init and cleared by UnInit. Many members check it for null, but others, such as
        /// Login, StartPlay, SetAudio, SetSpeaker, SetCamera, GetMyVideoControl and the volume,
        /// ring and microphone-test calls, use it directly and need Init to have run.
        /// </summary>
        public INemoSDK SDK
        {
            get { return this._sdk; }
            private set
            {
                if (object.Equals(this._sdk, value)) return;
                this._sdk = value;
                this.OnPropertyChanged("SDK");
            }
        }

        public Server()
        {
            // Text messaging is reported unavailable for this server.
            IsIMAvailable = false;
        }

        #endregion

        #region IServer

        public override void Init(string logDirectory)
        {
            LogUtility.Info("初始化小鱼：" + logDirectory);
            // Startup registers this object as the INemoSDKCallbacks receiver and hands the SDK
            // the WPF dispatcher; the crash handler, background colour and configuration are
            // applied only after it.
            SDK = NemoSDKFactory.GetSDKInstance();
            SDK.Startup(Application.Current.Dispatcher, this, logDirectory, 10, true, false);
            SDK.SetupCrashHandler(logDirectory);
            //设定黑底
            SDK.SetVideoBkColor(0, 0, 0);

            //设置最大采集分辨率和接收流分辨率
            SDKConfig config = new NemoSDK.SDKConfig
            {
                maxSendVideoResolution = SDKMaxVideoResolution.SDK_MAX_VIDEO_1080P,
                maxRecvVideoResolution = SDKMaxVideoResolution.SDK_MAX_VIDEO_1080P,
                maxVideoFrameRate = SDKMaxVideoFrameRate.SDK_MAX_VIDEO_FRAME_RATE_60P,
                loginServer = ServerAddress
            };
            SDK.SetConfig(config);
        }

        public override void UnInit()
        {
            LogUtility.Info("反初始化小鱼");
            base.UnInit();
            if (SDK != null)
            {
                SDK.Shutdown();
                SDK = null;
            }
        }

        public override Task Login(string userId, string userName, string roomId, string password, RoomCallType roomCallType = RoomCallType.Video, string userType = "student")
        {
            // Returns at once when already joined; no second call is placed.
            if (IsLogined) return Task.CompletedTask;
            LogUtility.Info($"登录小鱼：ID：{userId}；名称：{userName}；房间：{roomId}");
            base.Login(userId, userName, roomId, password, roomCallType, userType);
            // Both flags are cleared before the login request, so the wait below ends only on
            // callbacks for this attempt.
            hasloginstatecallback = false;
            hascallstatecallback = false;
            // Starts the chain: OnLoginState places the call with MakeCall when a room id was
            // given, and OnCallState then reports the call's outcome.
            SDK.LoginExternalAccount(ExtId, userId, userName);
            return Task.Run(() =>
            {
                // Polls every 100 ms for at most 70 rounds, about 7 s, until both a final login
                // state and a call state have arrived. The task completes either way and carries
                // no result, so callers check IsLogined. When login fails no call is made, so the
                // wait runs the full 7 s unless a call-state callback still arrives.
                for (int i = 0; (!hasloginstatecallback || !hascallstatecallback) && i < 70; i++)
                {
                    Thread.Sleep(100);
                }
            });
        }

        public override void Logout()
        {
            LogUtility.Info($"退出登录小鱼");
            base.Logout();
            if (SDK != null)
            {
                // The call is hung up before the account logs out; with no SDK only the base class
                // is reset.
                SDK.Hangup(-1);
                SDK.Logout();
            }
        }

        public override void ChangeCallType(RoomCallType roomCallType)
        {
            base.ChangeCallType(roomCallType);
            if (SDK != null)
            {
                // Callin turns the microphone and camera off, and Video turns both on; other call
                // types only update the base class.
                switch (roomCallType)
                {
                    case RoomCallType.Callin:
                        StopMicrophone();
                        StopMyVideo();
                        break;
                    case RoomCallType.Video:
                        StartMicrophone();
                        StartMyVideo();
                        break;
                }
            }
        }

        public string GetUserNumber()
        {
            if (LoginInfo == null || string.IsNullOrEmpty(LoginInfo.userNumber)) return null;
            LogUtility.Info(LoginInfo.userNumber);
            // Keeps the part after a single dash: "100-2345" gives "2345", "2345" stays "2345",
            // and a value with two dashes such as "1-2-3" gives its first part, "1".
            string[] numbers = LoginInfo.userNumber.Split('-');
            if (numbers.Length == 2)
                return numbers[1];
            return numbers[0];
        }

        public override IStreamCommunication.IUser FindUser(string str)
        {
            if (UserList == null || UserList.Count <= 0 || string.IsNullOrEmpty(str)) return null;
            return UserList.FirstOrDefault(p =>
           {
               var _user = p as User;
               // Case-sensitive substring match on the roster's device alias; users without a
               // roster never match.
               return _user != null && _user.Roster != null && _user.Roster.deviceAlias.Contains(str);
           });
        }

        public override void StartPlay(bool localContent, params IStreamCommunication.IUser[] users)
        {
            // A null or empty user list sends nothing, so the current layout stays.
            if (users == null || users.Length == 0) return;
            LogUtility.Info($"小鱼拉流：{users.Length}");
            List<SDKCustomLayoutElement> elements = new List<SDKCustomLayoutElement>();
            foreach (var user in users)
            {
                var _user = user as User;

                if (_user != null && _user != null && _user.Roster != null)
                {
                    // High-quality users are requested as preferred 1920×1080 HQ tiles, everyone
                    // else as normal 320×180 LQ tiles; users without a roster are skipped.
                    elements.Add(new SDKCustomLayoutElement
                    {
                        participantId = _user.Roster.participantId,
                        priority = _user.HighQualityVideo ? SDKLayoutPriority.PERFERRED : SDKLayoutPriority.NORMAL,
                        quality = _user.HighQualityVideo ? SDKVideoQuality.HQ : SDKVideoQuality.LQ,
                        width = _user.HighQualityVideo ? 1920u : 320u,
                        height = _user.HighQualityVideo ? 1080u : 180u

                    });
                }
            }
            if (elements.Count > 0)
            {
                LogUtility.Info($"拉流数量：{elements.Count}");
                // Each call sends the whole set of wanted participants in free layout mode, so a
                // user left out of the arguments is no longer listed.
                SDK.SetCustomLayout(new SDKCustomLayoutInfo
                {
                    layoutMode = SDKLayoutMode.FREE,
                    layoutElements = elements.ToArray(),
                });
            }
        }

        public override IStreamCommunication.IStream GetStream(IStreamCommunication.IUser user)
        {
            if (user == null) return null;
            var _user = user as User;
            if (_user != null && _user.Roster != null)
            {
                LogUtility.Info($"查找用户视频流信息,用户名称：{user.Name}");
                // A stream qualifies only when it belongs to this same User instance and its
                // participant id still equals the user's current roster participant id.
                return StreamList.FirstOrDefault(p =>
                {
                    if (p != null)
                    {
                        var _stream = p as Stream;
                        if (_stream != null && _stream.User == user)
                        {
                            return _stream.Info.participantId == _user.Roster.participantId;
                        }
                    }
                    return false;
                });
            }
            return null;
        }

        public override FrameworkElement GetVideoControl(IStreamCommunication.IStream stream)
        {
            if (stream == null) return null;
            LogUtility.Info($"查找视频流显示控件");
            var _stream = stream as Stream;
            // The video element is looked up by the stream's video source id; a stream without
            // stream info or source id yields null.
            if (_stream != null && _stream.Info != null && !string.IsNullOrEmpty(_stream.Info.videoSourceId))
            {
                return SDK.GetVideoElement(_stream.Info.videoSourceId);
            }
            return null;
        }

        public override void MuteMyVideo(bool mute)
        {
            // The SDK, the local user's flag and the base class are updated in that order; the SDK
            // part is skipped before Init.
            if (SDK != null) SDK.SetVideoMute(mute);
            if (MySelf != null) MySelf.IsVideoMute = mute;
            base.MuteMyVideo(mute);
        }

        public override void StartPlayStream(IStreamCommunication.IStream stream)
        {
            // Only the IsPlaying flag changes here; remote video is requested through StartPlay's
            // layout.
            if (stream != null)
                stream.IsPlaying = true;
        }

        public override void StopPlayStream(IStreamCommunication.IStream stream)
        {
            if (stream != null)
                stream.IsPlaying = false;
        }

        public override FrameworkElement GetMyVideoControl()
        {
            // Every local camera call in this class uses the CAMERA_PRIMARY_2 slot, so preview,
            // start, stop, mirror and device choice all refer to the same camera.
            return SDK.GetVideoElement4Camera(SDKCameraOrdinal.CAMERA_PRIMARY_2);
        }

        public override void StartMyVideo()
        {
            LogUtility.Info("打开摄像头");
            if (SDK != null)
            {
                SDK.StartCamera(SDKCameraOrdinal.CAMERA_PRIMARY_2);
                if (MySelf != null)
                {
                    // The local user gets the camera preview element as its Video and is marked
                    // unmuted.
                    MySelf.Video = GetMyVideoControl();
                    MySelf.IsVideoMute = false;
                }
            }
            base.StartMyVideo();
        }

        public override void StopMyVideo()
        {
            LogUtility.Info("关闭摄像头");
            if (SDK != null)
            {
                SDK.StopCamera(SDKCameraOrdinal.CAMERA_PRIMARY_2);
                if (MySelf != null) MySelf.IsVideoMute = true;
            }
            base.StopMyVideo();
        }

        public override void SetMyCameraMirror(bool mirror)
        {
            if (SDK != null)
                SDK.SetLocalPreviewFlipping(SDKCameraOrdinal.CAMERA_PRIMARY_2, mirror);
        }

        public override void StartMyContentVideo()
        {

        }

        public override void StopMyContentVideo()
        {

        }

        public override void MuteMicrophone(bool mute)
        {
            // The SDK and MySelf change only while joined; base.MuteMicrophone runs in every case.
            if (SDK != null && IsLogined)
            {
                SDK.SetMicMute(mute);
                if (MySelf != null) MySelf.IsAudioMute = mute;
            }
            base.MuteMicrophone(mute);
        }

        public override void StartMicrophone()
        {
            LogUtility.Info("打开麦克风");
            if (SDK != null)
            {
                // Starting capture also clears both mute flags, even when the SDK is absent.
                SDK.StartAudioCapture();
            }
            if (MySelf != null) MySelf.IsAudioMute = false;
            IsMicrophoneMute = false;
        }

        public override void StopMicrophone()
        {
            LogUtility.Info("关闭麦克风");
            if (SDK != null)
            {
                SDK.StopAudioCapture();
            }
            if (MySelf != null) MySelf.IsAudioMute = true;
            IsMicrophoneMute = true;
        }

        public override void MuteSpeaker(bool mute)
        {
            // As with MuteMicrophone, the SDK is told only while joined.
            if (SDK != null && IsLogined) SDK.SetSpeakerMute(mute);
            base.MuteSpeaker(mute);
        }

        public override void StartSpeaker()
        {
            LogUtility.Info("打开扬声器");
            if (SDK != null)
            {
                // This pair switches audio playback itself on and off, while MuteSpeaker only
                // mutes it; OnDeviceEvent uses the pair to restart playback on a new device.
                SDK.StartAudioRenderer();
            }
            IsSpeakerMute = false;
        }

        public override void StopSpeaker()
        {
            LogUtility.Info("关闭扬声器");
            if (SDK != null)
            {
                SDK.StopAudioRenderer();
            }
            IsSpeakerMute = true;
        }

        private string _audioId;
        /// <summary>
        /// The last chosen device ids are kept so OnDeviceEvent can tell whether the current device
        /// is still present; the ordinal comparison limits notifications to real changes.
        /// </summary>
        private string AudioId
        {
            get { return this._audioId; }
            set
            {
                if (string.Equals(this._audioId, value, StringComparison.Ordinal)) return;
                this._audioId = value;
                this.OnPropertyChanged("AudioId");
            }
        }

        private string _speakerId;
        private string SpeakerId
        {
            get { return this._speakerId; }
            set
            {
                if (string.Equals(this._speakerId, value, StringComparison.Ordinal)) return;
                this._speakerId = value;
                this.OnPropertyChanged("SpeakerId");
            }
        }

        private string _cameraId;
        private string CameraId
        {
            get { return this._cameraId; }
            set
            {
                if (string.Equals(this._cameraId, value, StringComparison.Ordinal)) return;
                this._cameraId = value;
                this.OnPropertyChanged("CameraId");
            }
        }

        private bool _mirror;
        private bool Mirror
        {
            get { return this._mirror; }
            set
            {
                if (this._mirror == value) return;
                this._mirror = value;
                this.OnPropertyChanged("Mirror");
            }
        }

        public override void SetDevice(string audioId, string speakerId, string cameraId, bool mirror)
        {
            // Before Init nothing changes, not even the remembered ids; an empty id leaves that
            // device as it was.
            if (SDK != null)
            {
                LogUtility.Info($"设置设备，麦克风：{audioId}；扬声器：{speakerId}；摄像头：{cameraId}");
                if (!string.IsNullOrEmpty(audioId))
                {
                    SDK.ChooseDev(SDKMediaDevType.AudioCapture, SDKCameraOrdinal.CAMERA_PRIMARY_2, audioId);
                    AudioId = audioId;
                }
                if (!string.IsNullOrEmpty(speakerId))
                {
                    SDK.ChooseDev(SDKMediaDevType.AudioPlayback, SDKCameraOrdinal.CAMERA_PRIMARY_2, speakerId);
                    SpeakerId = speakerId;
                }
                if (!string.IsNullOrEmpty(cameraId))
                {
                    SDK.ChooseDev(SDKMediaDevType.VideoCapture, SDKCameraOrdinal.CAMERA_PRIMARY_2, cameraId);
                    // The mirror setting is applied and remembered only when a camera id is given,
                    // so SetDevice with an empty camera id ignores mirror.
                    SDK.SetLocalPreviewFlipping(SDKCameraOrdinal.CAMERA_PRIMARY_2, mirror);
                    CameraId = cameraId;
                    Mirror = mirror;
                }
            }
        }

        public override void SetAudio(string audioId)
        {
            if (!string.IsNullOrEmpty(audioId))
            {
                SDK.ChooseDev(SDKMediaDevType.AudioCapture, SDKCameraOrdinal.CAMERA_PRIMARY_2, audioId);
                AudioId = audioId;
            }
        }

        public override void SetSpeaker(string speakerId)
        {
            if (!string.IsNullOrEmpty(speakerId))
            {
                SDK.ChooseDev(SDKMediaDevType.AudioPlayback, SDKCameraOrdinal.CAMERA_PRIMARY_2, speakerId);
                SpeakerId = speakerId;
            }
        }

        public override void SetCamera(string cameraId, bool mirror)
        {
            if (!string.IsNullOrEmpty(cameraId))
            {
                SDK.ChooseDev(SDKMediaDevType.VideoCapture, SDKCameraOrdinal.CAMERA_PRIMARY_2, cameraId);
                SDK.SetLocalPreviewFlipping(SDKCameraOrdinal.CAMERA_PRIMARY_2, mirror);
                CameraId = cameraId;
                Mirror = mirror;
            }
        }

        public override IStreamCommunication.Device[] GetAudioDevices()
        {
            if (SDK == null) return null;
            var devList = SDK.GetDevList(SDKMediaDevType.AudioCapture);
            // An empty device list becomes null rather than an empty array, so callers must test
            // for null, as OnDeviceEvent does.
            if (devList == null || devList.Length == 0) return null;
            return devList.Select(p => new IStreamCommunication.Device { Id = p.devId, Name = p.devName }).ToArray();
        }

        public override IStreamCommunication.Device[] GetSpeakerDevices()
        {
            if (SDK == null) return null;
            var devList = SDK.GetDevList(SDKMediaDevType.AudioPlayback);
            if (devList == null || devList.Length == 0) return null;
            return devList.Select(p => new IStreamCommunication.Device { Id = p.devId, Name = p.devName }).ToArray();
        }

        public override IStreamCommunication.Device[] GetCameraDevices()
        {
            if (SDK == null) return null;
            var devList = SDK.GetDevList(SDKMediaDevType.VideoCapture);
            if (devList == null || devList.Length == 0) return null;
            return devList.Select(p => new IStreamCommunication.Device { Id = p.devId, Name = p.devName }).ToArray();
        }

        public override int GetSpeakerVolume()
        {
            return SDK.GetSpeakerVolume();
        }

        public override void SetSpeakerVolume(int volume)
        {
            SDK.SetSpeakerVolume(volume);
        }

        public override void StartPlayFile(string filePath)
        {
            SDK.StartPlayRing(filePath, 10);
        }

        public override void StopPlayFile()
        {
            SDK.StopPlayRing();
        }

        public override int GetSpeakerEndPointVolume()
        {
            return SDK.GetSpeakerEndPointVolume();
        }

        public override void StartTestMicrophone()
        {
            // Turns the microphone listen test on; StopTestMicrophone turns the same test off.
            SDK.EnableListenTest(SDKAudioEndPointOrdinal.MICROPHONE, true);
        }

        public override void StopTestMicrophone()
        {
            SDK.EnableListenTest(SDKAudioEndPointOrdinal.MICROPHONE, false);
        }

        public override bool SendMessage(string message)
        {
            return true;
        }

        #endregion

        #region INemoSDKCallbacks

        /// <summary>
        /// Errors are only logged; login and call failures are handled in OnLoginState and
        /// OnCallState.
        /// </summary>
        public void OnSDKError(SDKError error)
        {
            LogUtility.Info($"小鱼异常：{error}");
            LogUtility.Info($"小鱼异常信息：{error}");
        }

        /// <summary>
        /// Holds the account info of the current login and is reset to null by any login state that
        /// is not normal without error; GetUserNumber reads it.
        /// </summary>
        public SDKLoginInfo LoginInfo
        {
            get => this._loginInfo;
            private set
            {
                if (object.Equals(this._loginInfo, value)) return;
                this._loginInfo = value;
                this.OnPropertyChanged("LoginInfo");
            }
        }
        private NemoSDK.SDKLoginInfo _loginInfo;

        /// <summary>
        /// Last error reported by a failed login state.
        /// </summary>
        private SDKError LoginError
        {
            get { return this._loginError; }
            set
            {
                if (this._loginError == value)
                    return;
                this._loginError = value;
                this.OnPropertyChanged("LoginError");
            }
        }
        SDKError _loginError;
        /// <summary>
        /// Set by OnLoginState and OnCallState and polled by the task that Login returns.
        /// </summary>
        bool hasloginstatecallback;
        bool hascallstatecallback;
        /// <summary>
        /// Latest call-state notification, overwritten by each OnCallState.
        /// </summary>
        private SDKCallStateInfo CallStateInfo;

        public void OnLoginState(SDKLoginState state, SDKError error, SDKLoginInfo info)
        {
            LogUtility.Info($"小鱼登录回调：state:{state};Error:{error}{(info == null ? "" : $";deviceId:{info.confDevInfo.deviceId};usernumber:{info.userNumber};username:{info.userName}")}");
            LogUtility.Info($"小鱼登录回调：state:{state};Error:{error}{(info == null ? "" : $";deviceId:{info.confDevInfo.deviceId};usernumber:{info.userNumber};username:{info.userName}")}");
            // Only the normal state without error counts as logged in; anything else, intermediate
            // states included, clears IsLogined and LoginInfo.
            if ((state == SDKLoginState.SDK_NORMAL) && error == SDKError.NO_ERROR)
            {
                IsLogined = true;
                LoginInfo = info;
                if (info != null)
                {
                    // The local user's id is the conference device id plus "@DESK", so device
                    // 12345 gives "12345@DESK", and DefaultStream is bound to this user.
                    MySelf = new User { Id = $"{info.confDevInfo.deviceId}@DESK", Name = LoginName, IsMySelf = true };
                    DefaultStream = new Stream { User = MySelf };
                }
                // The call is placed only when Login supplied a room id, using the stored room
                // password and the login name as display name.
                if (!string.IsNullOrEmpty(RoomId))
                {
                    LogUtility.Info($"进入小鱼房间:{RoomId}；呼叫方式：{CallType}");
                    LogUtility.Info($"进入小鱼房间:{RoomId}；呼叫方式：{CallType}");
                    SDK.MakeCall(RoomId, RoomPassword, SDKCallMode.AUTO_MODE, LoginName);
                }
            }
            else
            {
                IsLogined = false;
                LoginInfo = null;
                LoginError = error;
                // KickOffEvent fires with a login-failure key only for a real error, so a state
                // change without error just marks the session logged out.
                if (error != SDKError.NO_ERROR)
                    KickOffEvent?.Invoke("StrSysLoginXYFail");
            }
            // Only normal and logged-out states count as final for Login's wait, so intermediate
            // states keep it polling.
            if ((state == SDKLoginState.SDK_NORMAL) || (state == SDKLoginState.SDK_LOG_OUT))
                hasloginstatecallback = true;
        }

        public void OnCallState(SDKCallStateInfo callStateInfo)
        {
            CallStateInfo = callStateInfo;
            Trace.WriteLine($"呼叫状态回调：{callStateInfo.callState}；ERROR：{callStateInfo.sdkError}；退出会议的原因：{callStateInfo.disconnectReason}");
            LogUtility.Info($"呼叫状态回调：{callStateInfo.callState}；ERROR：{callStateInfo.sdkError}；退出会议的原因：{callStateInfo.disconnectReason}");
            switch (callStateInfo.callState)
            {
                case SDKCallState.CONNECTED: //连接成功
                    {
                        // Any connected notification ends Login's wait, but the custom layout is
                        // switched on only when the connection carried no error.
                        hascallstatecallback = true;
                        if (callStateInfo.sdkError == SDKError.NO_ERROR)
                        {
                            SDK.EnableCustomLayout(true);
                        }
                        break;
                    }
                case SDKCallState.DISCONNECTED: //连接断开
                    {
                        if (callStateInfo.sdkError == SDKError.NO_ERROR)
                        {
                            // A clean disconnect passes the SDK's reason to KickOffEvent, mapping
                            // "STATE:200" to a logged-on-elsewhere resource key; a disconnect with
                            // an error sends a call-failure key instead.
                            KickOffEvent?.Invoke("STATE:200".Equals(callStateInfo.disconnectReason) ? "StrLoggedOnOtherDevice" : callStateInfo.disconnectReason);
                        }
                        else
                        {
                            KickOffEvent?.Invoke("StrSysCallXYFail");
                        }
                        // Either way the wait in Login ends and the session is marked logged out.
                        hascallstatecallback = true;
                        IsLogined = false;
                        break;
                    }
            }
        }

        public void OnCallUrlInfo(SDKCallUrlInfo callInfo)
        {
        }

        public void OnAddCalleeSate(SDKAddCalleeSate state)
        {
        }

        /// <summary>
        /// Each notification replaces StreamList with new Stream objects, so earlier IsPlaying
        /// flags and streams missing from this list are dropped.
        /// </summary>
        public async void OnVideoStreams(SDKVideoStreamInfo[] streams, int participantNumber)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                lock (StreamList)
                {
                    StreamList.Clear();
                    foreach (var item in streams)
                    {
                        // Entries whose video does not exist or that have no source id are
                        // skipped, since GetVideoControl needs that id.
                        if (item.videoState != SDKVideoState.VIDEO_NOT_EXIST && !String.IsNullOrEmpty(item.videoSourceId))
                        {

                            // The owner is found by participant id and takes the stream's audio
                            // mute state; a stream of an unknown participant keeps a null User.
                            var user1 = UserList.FirstOrDefault(p =>
                            {
                                var _User = p as User;
                                return _User != null && _User.Roster != null && _User.Roster.participantId == item.participantId;
                            });
                            if (user1 != null)
                            {
                                var user = user1 as User;
                                if (user != null && user.Roster != null && user.Roster.participantId == item.participantId)
                                {
                                    user1.IsAudioMute = item.audioMute;
                                }
                            }
                            // Content video is flagged as a shared screen.
                            var stream = new Stream { Info = item, User = user1, IsSharedScreen = item.isContent };

                            StreamList.Add(stream);
                        }
                    }
                    LogUtility.Info($"收到流数量:{StreamList.Count}");
                }

                // Listeners are notified after the lock is released and the whole list is rebuilt.
                StreamReceivedEvent?.Invoke();
            });

        }

        /// <summary>
        /// 设备发生改动时的处理事件
        /// </summary>
        public void OnDeviceEvent(SDKDeviceEventParam evtParam)
        {
            // Camera changes, undefined device types and DEV_STATE_UPDATE events return early, so
            // only other events for microphones and speakers get past here.
            if (evtParam.devType == SDKMediaDevType.VideoCapture || evtParam.devType == SDKMediaDevType.Undefined || evtParam.evt == SDKDeviceEvent.DEV_STATE_UPDATE)
                return;
            LogUtility.Info($"设备发生变化，设备类型：{evtParam.devType}；事件：{evtParam.evt}；通道：{evtParam.cameraOrdinal}");
            // Starts from the remembered ids; a candidate differs only when the remembered device
            // is missing from the fresh list.
            string ai = AudioId;
            string si = SpeakerId;
            switch (evtParam.devType)
            {
                case SDKMediaDevType.AudioCapture:
                    var audioDevices = GetAudioDevices();
                    if (audioDevices != null && audioDevices.Length > 0)
                    {
                        // When the current microphone is gone, or none was chosen yet (AudioId
                        // null), the first listed one is taken: with "mic-A" remembered and a list
                        // of "mic-B", "mic-C", ai becomes "mic-B".
                        if (!audioDevices.Any(p => p.Id.Equals(AudioId)))
                        {
                            ai = audioDevices[0].Id;
                        }
                    }
                    break;
                case SDKMediaDevType.AudioPlayback:
                    var speakerDevices = GetSpeakerDevices();
                    if (speakerDevices != null && speakerDevices.Length > 0)
                    {
                        if (!speakerDevices.Any(p => p.Id.Equals(SpeakerId)))
                        {
                            si = speakerDevices[0].Id;
                        }
                    }
                    break;
                case SDKMediaDevType.VideoCapture:
                    break;
                case SDKMediaDevType.Undefined:
                    break;
            }
            // A changed speaker is switched with playback stopped before ChooseDev and restarted
            // after it; StartSpeaker leaves IsSpeakerMute false whatever it was before.
            if (!String.IsNullOrEmpty(si) && !si.Equals(SpeakerId))
            {
                StopSpeaker();
                SDK.ChooseDev(SDKMediaDevType.AudioPlayback, SDKCameraOrdinal.CAMERA_PRIMARY_2, si);
                SpeakerId = si;
                StartSpeaker();
            }
            // The microphone is switched the same way; StartMicrophone also clears the mute flags,
            // so a muted microphone comes back unmuted after the switch.
            if (!String.IsNullOrEmpty(ai) && !ai.Equals(AudioId))
            {
                StopMicrophone();
                SDK.ChooseDev(SDKMediaDevType.AudioCapture, SDKCameraOrdinal.CAMERA_PRIMARY_2, ai);
                AudioId = ai;
                StartMicrophone();
            }
            LogUtility.Info($"设置设备，麦克风：{ai}；扬声器：{si}");
        }

        public void OnVideoInputLockedState(string deviceId, bool locked)
        {
        }

        public void OnIncomingCall(SDKIncomingCallInfo callInfo)
        {
        }

        public void OnMeetingRoomInfo(SDKMeetingRoomInfo info)
        {
        }

        public void OnChangeMeetingroomPasswordResult(bool succeeded)
        {
        }

        public void onLicenseActivationResult(bool succeeded, SDKLicenseInfo result)
        {
        }

        public void onLicenseInfo(SDKLicenseInfo info)
        {
        }

        public void OnContentState(SDKShareState state)
        {
            // SHARING reads the SelectedScreen stored by StartCapture: a region turns on regional
            // capture and fluent mode with that screen's Regional rectangle, a monitor is chosen
            // by the title GetScreens took from the SDK, and then capture begins.
            if (state == SDKShareState.SHARING)
            {
                if (SelectedScreen.Type == ScreenType.Regional)
                {
                    LogUtility.Info($"小鱼开始采集区域：{ SelectedScreen.Title}");
                    SDK.EnableRegionalCapture(true);
                    SDK.EnableFluentMode(true);
                    SDK.UpdateRegionalCaptureArea(SelectedScreen.Regional);
                }
                else if (SelectedScreen.Type == ScreenType.Screen)
                {
                    LogUtility.Info($"小鱼开始采集屏幕：{SelectedScreen.Title}");
                    SDK.SelectMonitorToShare(SelectedScreen.Title);
                }
                SDK.StartScreenCapture();
            }
            else if (state == SDKShareState.IDLE)
            {
                // IDLE ends the capture and clears IsCapturing; bandwidth and error states are
                // only logged and leave IsCapturing as it was.
                SDK.StopScreenCapture();
                IsCapturing = false;
            }
            else if (state == SDKShareState.NO_BW)
            {
                LogUtility.Info($"宽带不足，停止共享屏幕");
            }
            else if (state == SDKShareState.ERROR)
            {
                LogUtility.Info($"共享屏发生异常！OnContentState");
            }
        }

        public void OnConfManagmentState(SDKConfManagmentState state)
        {
            // The conference's audio command drives the local microphone: only UNMUTE unmutes it,
            // NORMAL and NO_COMMAND mute it, and other values change nothing; MuteMicrophone
            // reaches the SDK only while joined.
            switch (state.audioMuteState)
            {
                case SDKConfAudioMuteState.NORMAL:
                    MuteMicrophone(true);
                    break;
                case SDKConfAudioMuteState.UNMUTE:
                    MuteMicrophone(false);
                    break;
                case SDKConfAudioMuteState.NO_COMMAND:
                    MuteMicrophone(true);
                    break;
            }
        }

        public async void OnRosterInfo(SDKRosterInfo info)
        {
            if (info == null || info.elementsMap == null) return;
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    var UserEnterList = new List<IStreamCommunication.IUser>();
                    var UserLeaveList = new List<IStreamCommunication.IUser>();
                    // UserList is reconciled in three passes under its lock: drop users missing
                    // from the new roster, add or refresh users per device id, then maintain the
                    // content pseudo-user.
                    lock (UserList)
                    {
                        if (UserList.Count > 0)
                        {
                            // Walking backwards keeps the indices still to visit valid while
                            // entries are removed.
                            for (int i = UserList.Count - 1; i >= 0; i--)
                            {
                                if (UserList[i] != null)
                                {
                                    var item = UserList[i] as User;
                                    if (item != null && item.Roster != null)
                                    {
                                        if ("Screen".Equals(item.Name))
                                        {
                                            // The content pseudo-user stays only while the same
                                            // participant is still sending content; otherwise it
                                            // leaves and its Video is cleared.
                                            if (info.contentSenderPid != 0 && info.contentSenderPid == item.Roster.participantId)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                UserLeaveList.Add(item);
                                                UserList.Remove(item);
                                                item.Video = null;
                                                continue;
                                            }
                                        }


                                        // Ordinary users stay when any roster element has their
                                        // device id; users whose device is gone move to the leave
                                        // list and lose their Video.
                                        var temp = info.elementsMap.Values.Where(p => !string.IsNullOrEmpty(p.deviceId) && item.Roster.deviceId.Equals(p.deviceId)).ToList();
                                        if (temp != null && temp.Count > 0)
                                        {
                                            continue;
                                        }
                                        else
                                        {

                                            UserLeaveList.Add(item);
                                            UserList.Remove(item);
                                            item.Video = null;
                                        }
                                        continue;
                                    }
                                }
                                // Reached only for null entries, non-User entries and users
                                // without a roster, which are removed without a leave event.
                                UserList.RemoveAt(i);
                            }
                        }
                        foreach (var pair in info.elementsMap)
                        {
                            if (pair.Value != null)
                            {
                                var temp = pair.Value;
                                Trace.WriteLine($"小鱼人员信息： DeviceId:{temp.deviceId};DeviceName:{temp.deviceName};PID:{temp.participantId}");
                                if (!string.IsNullOrEmpty(temp.deviceId))
                                {
                                    // Users are matched by device id, so a device that rejoins
                                    // with a new participant id keeps the same User and just gets
                                    // the new roster element; elements without a device id are
                                    // skipped.
                                    var item = UserList.FirstOrDefault(p =>
                                    {
                                        var _user = p as User;
                                        return _user != null && _user.Roster != null && !string.IsNullOrEmpty(_user.Roster.deviceId) && _user.Roster.deviceId.Equals(temp.deviceId);
                                    }) as User;
                                    if (item == null)
                                    {
                                        // New users are created with no fields set before their
                                        // roster element is assigned.
                                        item = new User();
                                        UserList.Add(item);
                                        UserEnterList.Add(item);
                                    }
                                    // The element is replaced on every roster update, so
                                    // participant id, alias and mute flags stay current for
                                    // FindUser, StartPlay and GetStream.
                                    item.Roster = temp;
                                }
                            }
                        }
                        if (info.contentSenderPid != 0)
                        {
                            // The content pseudo-user is looked up by the Name "Screen"; if none
                            // exists, one is added with HighQualityVideo, so StartPlay asks for it
                            // at 1920×1080.
                            var item = UserList.FirstOrDefault(p => "Screen".Equals(p.Name)) as User;
                            if (item == null)
                            {
                                item = new User { HighQualityVideo = true };
                                UserList.Add(item);
                                UserEnterList.Add(item);
                            }
                            // The rebuilt element carries the sender's participant id, so
                            // OnVideoStreams can link the content stream to this user and the
                            // first pass keeps it on the next update.
                            item.Roster = new SDKRosterElement { participantId = info.contentSenderPid, deviceId = "000000", deviceName = "Screen", deviceAlias= "", isVideoMute=false, isAudioMute=false };
                        }
                    }

                    // Leave events fire before enter events, outside the lock, and only for
                    // non-empty lists.
                    if (UserLeaveList.Count > 0)
                    {
                        UserLeaveEvent?.Invoke(UserLeaveList);
                    }
                    if (UserEnterList.Count > 0)
                    {
                        UserEnterEvent?.Invoke(UserEnterList);
                    }
                    LogUtility.Info("小鱼登录用户信息变更");
                }
                catch (Exception e)
                {
                    // An exception anywhere in the update is logged and not rethrown; any events
                    // not yet raised for that update are lost.
                    LogUtility.Error("小鱼登录用户信息变更处理发生异常", e);
                }
            });
        }
        #region 未实现
        void INemoSDKCallbacks.OnMicArrayBestMicChanged(int micIndex)
        {

        }

        void INemoSDKCallbacks.OnNetworkTopologyDetectionFinished()
        {

        }
        /// <summary>
        /// Starts at 4 until the first OnNetworkIndicatorLevel callback, then follows the reported
        /// level.
        /// </summary>
        private int _networkLevel = 4;
        public int NetworkLevel
        {
            get { return _networkLevel; }
            private set
            {
                if (_networkLevel == value)
                    return;
                _networkLevel = value;
                OnPropertyChanged("NetworkLevel");
            }
        }
        public void OnNetworkIndicatorLevel(int lvl)
        {
            // The SDK's level goes through NetworkLevel, which raises change notification only for
            // a different value.
            NetworkLevel = lvl;
        }

        void INemoSDKCallbacks.OnNetworkStateChanged(bool connected)
        {

        }

        public void onMicDataByAEReady(SDKAudioData audioData)
        {

        }

        public void OnCaptionNotification(SDKCaptionNotify capNotify)
        {

        }

        public void OnVideoFirstFrameCaptured(string deviceId)
        {

        }

        public void onLogUploadResult(bool result, int errorCode)
        {

        }

        public void onLogUploadProgress(int progress)
        {

        }

        public void onCurrentSpeakers(List<CurrentSpeakersInfo> speakersList)
        {

        }

        public void onCallHistoryInfo(List<SDKCallHistoryInfo> historyInfos)
        {

        }

        public void onRecordingStateNotification(SDKRecordStateNotifyInfo notifyInfo)
        {

        }

        public void onWhiteboardStateChanged(SDKWhiteboardStateInfoManaged info)
        {

        }

        public void onWhiteboardServerConnChanged(SDKWSConnectionStatus status)
        {

        }

        public void onWhiteboardOpened(int width, int height)
        {

        }

        public void onWhiteboardClosed()
        {

        }

        public void onWhiteboardLineDrawed(SDKDrawLineResponseData data)
        {

        }

        public void onWhiteboardAllLinesCleared()
        {

        }

        public void OnAccessServerHandDownNotify()
        {

        }

        void INemoSDKCallbacks.onHoldMedia(int callIndex, bool onHold)
        {

        }

        void INemoSDKCallbacks.OnInOutReminder(SDKReminderInfo[] reminderUserList)
        {

        }

        void INemoSDKCallbacks.OnHowlingDetected(bool detected)
        {

        }

        void INemoSDKCallbacks.OnSocksProxyValidateCompleted(string errorCode)
        {

        }

        void INemoSDKCallbacks.OnLocalRecordStatusChanged(bool isInRecord, string bizId)
        {

        }

        void INemoSDKCallbacks.OnLocalRecordResult(bool isSuccess, SDKLocalRecordCode code, string filePath, string bizId)
        {

        }

        void INemoSDKCallbacks.OnLocalRecordDbChanged(SDKLocalRecording[] records)
        {

        }

        void INemoSDKCallbacks.OnGetRouteOptions(SDKRouteOptionsResponse routeOptions)
        {

        }

        void INemoSDKCallbacks.OnSetRouteSelectedOption(string _sitePathId)
        {

        }

        void INemoSDKCallbacks.OnGetNetTestServer(SDKNetToolServerResponse netTestServerResp)
        {

        }

        public void OBwTestResult(SDKBwTestResult result)
        {

        }

        public void OnPingResult(SDKPingResult result)
        {

        }

        public void OnDisplay(SDKDisplay display)
        {

        }

        public void OnTracerouteResult(SDKTracerouteResult result)
        {

        }

        public void OnPingException(SDKPingException exception)
        {

        }

        public void OnBwTestException(SDKBwTestException exception)
        {

        }

        public void OnStatInfo(SDKStateInfo stateInfo)
        {

        }

        public void OnNetTestComplete()
        {

        }

        void INemoSDKCallbacks.OnMonitorHideModeAudioMute()
        {

        }
        #endregion
        #region 屏幕捕捉
        private bool _isCapturing;
        public override bool IsCapturing
        {
            get { return _isCapturing; }
            protected set
            {
                if (_isCapturing == value)
                    return;
                _isCapturing = value;
                OnPropertyChanged("IsCapturing");
            }
        }
        public override List<Screen> GetScreens()
        {
            // Before Init this returns null, not an empty list.
            if (SDK == null) return null;
            LogUtility.Info("小鱼获取屏幕信息");
            var screens = new List<Screen>();
            var items = SDK.GetMonitorList();
            // Screens are numbered from 1 in the SDK's monitor order, each with its rectangle and
            // a thumbnail of that area.
            int _index = 0;
            foreach (var item in items)
            {
                _index++;
                screens.Add(new Screen { Type = ScreenType.Screen, Title = item.monitorName, Index = _index, Regional = item.monitorRect, Thumbnail = GetScreenThumbnail(item.monitorRect.Width, item.monitorRect.Height, item.monitorRect.Left, item.monitorRect.Top) });
            }

            return screens;
        }
        private Screen _selectedScreen;
        /// <summary>
        /// Stored by StartCapture and read by OnContentState when the SHARING state arrives.
        /// </summary>
        private Screen SelectedScreen
        {
            get { return this._selectedScreen; }
            set
            {
                if (object.Equals(this._selectedScreen, value)) return;
                this._selectedScreen = value;
                OnPropertyChanged("SelectedScreen");
            }
        }
        public override void StartCapture(Screen screen, bool withSpeaker)
        {
            // Only whole screens and regions can be shared; other types, or no SDK, do nothing.
            if (SDK == null || (screen.Type != ScreenType.Screen && screen.Type != ScreenType.Regional))
                return;
            SelectedScreen = screen;
            SDK.StartContentSharing(withSpeaker, true);
            // IsCapturing turns true as soon as sharing is requested, before OnContentState
            // reports SHARING; IDLE or StopCapture clears it.
            IsCapturing = true;
        }

        public override void StopCapture()
        {
            // Stopping does nothing unless a capture is marked as running.
            if (SDK == null || !IsCapturing)
                return;
            LogUtility.Info("小鱼停止采集屏幕");
            SDK.StopContentSharing();
            // The setter's equality check makes a later IDLE callback's reset a no-op.
            IsCapturing = false;
        }

        public void OnMediaFileState(SDKShareState state)
        {

        }

        public void OnMediaFileEvent(SDKMediaFileEvent fileState)
        {

        }

        public void OnBulkRosterInfo(SDKBulkRosterInfo info)
        {

        }

        public void onFileReady(string bizId, string stroreDir)
        {

        }

        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {

        }

        void INemoSDKCallbacks.OnAnnotationStateChanged(SDKAnnotationStateInfo info)
        {

        }

        void INemoSDKCallbacks.OnAnnotationServerConnChanged(SDKWSConnectionStatus status)
        {

        }

        public void OnAnnotationOpened(int width, int height)
        {

        }

        public void OnAnnotationClosed()
        {

        }

        public void OnAnnotationLineDrawed(SDKDrawLineResponseData data)
        {

        }

        public void OnAnnotationAllLinesCleared()
        {

        }

        public void OnAnnotationNotifyLineRecved(SDKNotifyRecvedCommandMetaData data)
        {

        }

        public void OnAnnotationVideoStreamInfo(SDKAnnotationVideoStreamInfo sdkInfo)
        {

        }

        public void OnGPUInfoResult(string[] gInfo)
        {

        }

        public void OnGPUBlackInfo(string[] gInfo)
        {

        }

        public void OnRefreshTokenResult(long tokenExpiresTimeFromNow, SDKError error)
        {

        }

        public void onAccessServerVoteSignature(SDKConfMgmtVoteSignature votesig)
        {

        }

        public void onSignResponse(SDKSignResponse rlt)
        {

        }

        public void onAccessServerAnswerPublish(SDKConfMgmtAnswerPublish result)
        {

        }

        public void onAccessServerCloseAnswerResult()
        {

        }

        public void onAiCaption(SDKAiCaptionInfo aiCaptionInfo)
        {

        }
        #endregion
        #endregion
    }
}
