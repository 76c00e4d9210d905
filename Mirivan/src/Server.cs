/*
 * Adapts MirivanEngine to the IServer contract for joining a room, playing remote streams and
 * exchanging broadcast text messages. Init creates the engine with this object as its event
 * handler. Login joins a room and waits on a TaskCompletionSource that onRoomStateUpdate
 * completes, and Logout and UnInit undo those steps. The engine callbacks queue their work on the
 * WPF dispatcher, where they update the shared UserList and StreamList and raise the base class
 * events. ShowBroadcast keeps one DefaultStream object pointed at the first entry of StreamList,
 * and its picture lives in a single Border whose child is swapped, so anything showing that Border
 * follows the broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommonUtility;
using IStreamCommunication;
using IStreamCommunication.ScreenCapture;
using MIRIVAN;
using Application = System.Windows.Application;

namespace Mirivan
{
    public class Server : IServer, IMirivanEventHandler
    {
        #region 变量定义

        private MirivanEngine _engine;
        public MirivanEngine Engine
        {
            get { return this._engine; }
            private set
            {
                if (object.Equals(this._engine, value)) return;
                this._engine = value;
                this.OnPropertyChanged("Engine");
            }
        }

        /// <summary>
        /// Created by each Login and completed with the login outcome by onRoomStateUpdate;
        /// TrySetResult there makes later room-state callbacks harmless.
        /// </summary>
        private TaskCompletionSource<bool> loginSource;

        /// <summary>
        /// 老师广播的显示控件，流到达或更换时更新内容
        /// </summary>
        private Border _videoBox;
        /// <summary>
        /// Created on first use and kept across stream changes, with only its Child swapped; Logout
        /// drops it so the next session builds a fresh Border.
        /// </summary>
        private Border VideoBox => _videoBox ??= new Border { Background = Brushes.Black };

        public Server()
        {
            // Broadcast text messaging through SendMessage and onIMRecvBroadcastMessage is
            // reported available.
            IsIMAvailable = true;
        }

        #endregion

        #region IServer

        public override void Init(string logDirectory)
        {
            LogUtility.Info("初始化Mirivan：" + logDirectory);
            // Passes this object as the event handler, so the on… callbacks below start arriving
            // after this call; Login calls Engine directly and needs it set.
            Engine = MirivanEngine.createEngine(new MirivanEngineConfig { logConfig = new MirivanLogConfig { logPath = logDirectory } }, this);
        }

        public override void UnInit()
        {
            LogUtility.Info("反初始化Mirivan");
            base.UnInit();
            if (Engine != null)
            {
                Engine.destroyEngine();
                Engine = null;
            }
        }

        public override Task Login(string userId, string userName, string roomId, string password, RoomCallType roomCallType = RoomCallType.BigCall, string userType = "student")
        {
            // A second Login while connected completes at once without rejoining.
            if (IsLogined) return Task.CompletedTask;
            LogUtility.Info($"登录Mirivan：ID：{userId}；名称：{userName}；房间：{roomId}");
            base.Login(userId, userName, roomId, password, roomCallType, userType);
            loginSource = new TaskCompletionSource<bool>();
            Engine.loginRoom(roomId, new MirivanUser { userID = userId, userName = userName }, new MirivanRoomConfig { isUserStatusNotify = true });
            // Completes when the room-state callback sets the source or after 7000 ms, whichever
            // comes first; the returned task carries no result, so callers read IsLogined to learn
            // the outcome.
            return Task.WhenAny(loginSource.Task, Task.Delay(7000));
        }

        public override void Logout()
        {
            LogUtility.Info("退出登录Mirivan");
            // Runs before base.Logout and before _videoBox is cleared, so the Border's child is
            // detached while the field still refers to it.
            StopPlayStream(DefaultStream);
            base.Logout();
            _videoBox = null;
            if (Engine != null) Engine.logoutRoom(RoomId);
        }

        public override IUser FindUser(string str)
        {
            if (UserList == null || UserList.Count <= 0 || string.IsNullOrEmpty(str)) return null;
            // Exact, case-sensitive match on Id; an empty list or empty search text returns null.
            return UserList.FirstOrDefault(p => str.Equals(p.Id));
        }

        public override void StartPlay(bool localContent, params IUser[] users)
        {
        }

        public override IStream GetStream(IUser user)
        {
            if (user == null) return null;
            return StreamList.FirstOrDefault(p => p != null && p.User == user);
        }

        public override FrameworkElement GetVideoControl(IStream stream)
        {
            if (stream == null) return null;
            LogUtility.Info("查找视频流显示控件");
            // The default stream always gets the shared Border, even before any broadcast is
            // assigned; other streams get the engine's element for their StreamId.
            if (stream == DefaultStream) return VideoBox;
            var _stream = stream as Stream;
            if (Engine != null && _stream != null && !string.IsNullOrEmpty(_stream.StreamId))
                return Engine.getVideoElement(_stream.StreamId);
            return null;
        }

        public override void StartPlayStream(IStream stream)
        {
            if (stream == null) return;
            // IsPlaying is set before the id check, so a default stream with no broadcast yet
            // keeps the request and ShowBroadcast starts it once a StreamId is assigned.
            stream.IsPlaying = true;
            var _stream = stream as Stream;
            if (Engine == null || _stream == null || string.IsNullOrEmpty(_stream.StreamId)) return;
            LogUtility.Info($"Mirivan拉流：{_stream.StreamId}");
            Engine.startPlayingStream(_stream.StreamId);
            // For the default stream, the engine's element for the current StreamId becomes the
            // Border's child, replacing whatever it showed before.
            if (stream == DefaultStream) VideoBox.Child = Engine.getVideoElement(_stream.StreamId);
        }

        public override void StopPlayStream(IStream stream)
        {
            if (stream == null) return;
            stream.IsPlaying = false;
            var _stream = stream as Stream;
            if (stream == DefaultStream && _videoBox != null) _videoBox.Child = null;
            if (Engine != null && _stream != null && !string.IsNullOrEmpty(_stream.StreamId))
                Engine.stopPlayingStream(_stream.StreamId);
        }

        /// <summary>
        /// 默认流跟随房间内的老师广播（第一条流）
        /// </summary>
        private void ShowBroadcast()
        {
            var _default = DefaultStream as Stream;
            var broadcast = StreamList.FirstOrDefault() as Stream;
            // Nothing changes when the default already mirrors the first stream, including when
            // both ids are null because StreamList is empty.
            if (_default == null || _default.StreamId == broadcast?.StreamId) return;
            // Playback state carries over: with the default on "s1" and playing and the first
            // stream now "s2", s1 is stopped, the fields are copied, then s2 starts and the Border
            // shows it; with an empty StreamList the fields become null and the restart only sets
            // IsPlaying.
            var playing = _default.IsPlaying;
            if (playing) StopPlayStream(_default);
            _default.StreamId = broadcast?.StreamId;
            _default.ExtraInfo = broadcast?.ExtraInfo;
            _default.User = broadcast?.User;
            if (playing) StartPlayStream(_default);
        }

        public override FrameworkElement GetMyVideoControl()
        {
            return null;
        }

        public override void SetMyCameraMirror(bool mirror)
        {
        }

        public override void StartMyContentVideo()
        {
        }

        public override void StopMyContentVideo()
        {
        }

        public override void StartMicrophone()
        {
        }

        public override void StopMicrophone()
        {
        }

        public override void MuteSpeaker(bool mute)
        {
            // The engine is told only while logged in; base.MuteSpeaker runs either way.
            if (Engine != null && IsLogined) Engine.muteSpeaker(mute);
            base.MuteSpeaker(mute);
        }

        public override void StartSpeaker()
        {
            LogUtility.Info("打开扬声器");
            if (Engine != null) Engine.muteSpeaker(false);
            IsSpeakerMute = false;
        }

        public override void StopSpeaker()
        {
            LogUtility.Info("关闭扬声器");
            if (Engine != null) Engine.muteSpeaker(true);
            IsSpeakerMute = true;
        }

        public override void SetDevice(string audioId, string speakerId, string cameraId, bool mirror)
        {
            LogUtility.Info($"设置设备，扬声器：{speakerId}");
            SetSpeaker(speakerId);
        }

        public override void SetAudio(string audioId)
        {
        }

        public override void SetSpeaker(string speakerId)
        {
            if (Engine != null && !string.IsNullOrEmpty(speakerId)) Engine.useAudioOutputDevice(speakerId);
        }

        public override void SetCamera(string cameraId, bool mirror)
        {
        }

        public override Device[] GetAudioDevices()
        {
            return null;
        }

        public override Device[] GetSpeakerDevices()
        {
            return null;
        }

        public override Device[] GetCameraDevices()
        {
            return null;
        }

        public override int GetSpeakerVolume()
        {
            return 0;
        }

        public override void SetSpeakerVolume(int volume)
        {
        }

        public override void StartPlayFile(string filePath)
        {
        }

        public override void StopPlayFile()
        {
        }

        public override int GetSpeakerEndPointVolume()
        {
            return 0;
        }

        public override void StartTestMicrophone()
        {
        }

        public override void StopTestMicrophone()
        {
        }

        public override bool SendMessage(string message)
        {
            // Sends to the joined room and reports success only for a zero return code; with no
            // engine it returns false.
            return Engine != null && Engine.sendBroadcastMessage(RoomId, message) == 0;
        }

        #endregion

        #region IMirivanEventHandler

        public void onRoomStateUpdate(string roomId, MirivanRoomState state, int errorCode)
        {
            LogUtility.Info($"Mirivan房间状态回调：房间：{roomId}；state:{state}；Error:{errorCode}");
            // State changes are queued onto the WPF dispatcher, so the lists and events are
            // touched on the UI thread; the callback returns before they run.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Only Connected with error 0 counts as joined; each successful join builds a
                // fresh DefaultStream and points it at the first stream at once.
                if (state == MirivanRoomState.Connected && errorCode == 0)
                {
                    IsLogined = true;
                    MySelf = new User { Id = LoginId, Name = LoginName, IsMySelf = true };
                    DefaultStream = new Stream();
                    ShowBroadcast();
                }
                else
                {
                    // A drop after a successful join raises KickOffEvent with null; before joining
                    // it is raised with a login-failure key only for a nonzero errorCode, so a
                    // clean non-Connected state before joining raises nothing.
                    if (IsLogined)
                        KickOffEvent?.Invoke(null);
                    else if (errorCode != 0)
                        KickOffEvent?.Invoke("StrSysLoginXYFail");
                    IsLogined = false;
                }
                // Completes a pending Login with the resulting state; repeat callbacks are ignored
                // by TrySetResult, and a null source (no Login yet) is skipped.
                loginSource?.TrySetResult(IsLogined);
            });
        }

        public void onRoomUserUpdate(string roomId, MirivanUpdateType updateType, MirivanUser[] userList)
        {
            if (userList == null) return;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var changedList = new List<IUser>();
                // Changes are gathered under the lock, and the events fire after it is released,
                // once per callback and only when something changed; duplicate adds and deletes of
                // unknown users are ignored.
                lock (UserList)
                {
                    foreach (var item in userList)
                    {
                        if (item == null) continue;
                        var user = UserList.FirstOrDefault(p => p.Id == item.userID);
                        if (updateType == MirivanUpdateType.Add && user == null)
                        {
                            // The local user's own entry reuses MySelf, so UserList and MySelf
                            // share one object; others get a new User from the engine's id and
                            // name.
                            user = item.userID == LoginId && MySelf != null ? MySelf : new User { Id = item.userID, Name = item.userName };
                            UserList.Add(user);
                            changedList.Add(user);
                        }
                        else if (updateType == MirivanUpdateType.Delete && user != null)
                        {
                            UserList.Remove(user);
                            changedList.Add(user);
                        }
                    }
                }
                if (changedList.Count == 0) return;
                LogUtility.Info($"Mirivan用户{updateType}：{changedList.Count}");
                if (updateType == MirivanUpdateType.Add)
                    UserEnterEvent?.Invoke(changedList);
                else
                    UserLeaveEvent?.Invoke(changedList);
                // Enter or leave fires first, then UserChangedEvent; two new users, for example,
                // yield one UserEnterEvent holding both and one UserChangedEvent.
                UserChangedEvent?.Invoke();
            });
        }

        public void onRoomStreamUpdate(string roomId, MirivanUpdateType updateType, MirivanStream[] streamList)
        {
            if (streamList == null) return;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                lock (StreamList)
                {
                    foreach (var item in streamList)
                    {
                        if (item == null || string.IsNullOrEmpty(item.streamId)) continue;
                        // Streams are keyed by StreamId; the owner is looked up by user id and is
                        // null when that user is not in UserList yet.
                        var stream = StreamList.FirstOrDefault(p => (p as Stream)?.StreamId == item.streamId) as Stream;
                        var user = UserList.FirstOrDefault(p => p.Id == item.user?.userID) as User;
                        if (updateType == MirivanUpdateType.Add && stream == null)
                        {
                            StreamList.Add(new Stream { StreamId = item.streamId, ExtraInfo = item.extraInfo, User = user });
                            user?.ResetHaveStream(true);
                        }
                        else if (updateType == MirivanUpdateType.Delete && stream != null)
                        {
                            // A stream that is playing goes through StopPlayStream before removal,
                            // so the engine stops pulling it.
                            if (stream.IsPlaying) StopPlayStream(stream);
                            StreamList.Remove(stream);
                            user?.ResetHaveStream(false);
                        }
                    }
                    LogUtility.Info($"收到流数量:{StreamList.Count}");
                }
                // Runs after every stream update, even one that changed nothing, so the default
                // stream follows the new first entry before listeners are notified.
                ShowBroadcast();
                StreamReceivedEvent?.Invoke();
            });
        }

        public void onIMRecvBroadcastMessage(string roomId, MirivanBroadcastMessageInfo[] messageList)
        {
            if (messageList == null) return;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                foreach (var item in messageList)
                {
                    if (item == null) continue;
                    // Senders not in UserList get a temporary User built from the message, and it
                    // is not added to the list.
                    var user = UserList.FirstOrDefault(p => p.Id == item.fromUser?.userID)
                        ?? new User { Id = item.fromUser?.userID, Name = item.fromUser?.userName };
                    IMMessageEvent?.Invoke(user, item.message);
                }
            });
        }

        #endregion

        #region 屏幕捕捉

        public override bool IsCapturing { get; protected set; }

        public override List<Screen> GetScreens()
        {
            return null;
        }

        public override void StartCapture(Screen screen, bool withSpeaker)
        {
        }

        public override void StopCapture()
        {
        }

        #endregion
    }
}
