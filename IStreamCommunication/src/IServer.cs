/*
 * Defines the abstract base of a room client: it keeps session state (login, room, call type,
 * participants, streams, mute flags, callbacks) in properties that raise PropertyChanged only on a
 * real change, and leaves connecting, playback, devices, chat and screen sharing to derived
 * classes. Login only records the credentials, and Logout stops playback, capture and local
 * devices, then clears the lists and most callbacks. Dispose runs UnInit, which logs out only when
 * IsLogined is true. Snapshot helpers capture a window or a screen area into a System.Drawing
 * bitmap and convert it, through an in-memory PNG, into a frozen WPF BitmapSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommonUtility;
using CommonUtility.WinAPI;
using IStreamCommunication.ScreenCapture;
using Bitmap = System.Drawing.Bitmap;

namespace IStreamCommunication
{

    /// <summary>
    /// 流媒体客户端类
    /// </summary>
    public abstract class IServer : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// 当前聊天室用户列表
        /// </summary>
        private List<IUser> _UserList;

        /// <summary>
        /// 当前流列表
        /// </summary>
        private List<IStream> _StreamList;

        /// <summary>
        /// 当前登录用户信息
        /// </summary>
        private IUser _MySelf;

        /// <summary>
        /// Backing fields for the properties below; each is written through its property, so a
        /// PropertyChanged notification is raised whenever the value really changes.
        /// </summary>
        private bool _IsLogined;
        private string _LoginId;
        private string _LoginName;
        private string _RoomId;
        private string _RoomPassword;
        private RoomCallType _CallType;
        private string _UserType;
        private IStream _DefaultStream;
        private bool _IsMyCameraMute;
        private bool _IsMicrophoneMute;
        private bool _IsSpeakerMute;
        private bool _IsIMAvailable;
        /// <summary>
        /// Callbacks are held as single delegates, not events, so assigning one replaces any
        /// earlier handler; Logout sets all of these except _StreamReceivedEvent back to null.
        /// </summary>
        private Action<IUser, string> _IMMessageEvent;
        private Action _UserChangedEvent;
        private Action<IEnumerable<IUser>> _UserEnterEvent;
        private Action<IEnumerable<IUser>> _UserLeaveEvent;
        private Action<string> _KickOffEvent;
        private Action _StreamReceivedEvent;
        private object[] _GPUList;
        private bool _CanSetBackgroundImage;

        #region 事件回调方法

        /// <summary>
        /// 当前聊天室用户列表
        /// </summary>
        public List<IUser> UserList
        {
            get => _UserList;
            protected set
            {
                // List<T> compares by reference here, so adding or removing users in the same list
                // raises no notification; only assigning a different list instance does.
                if (Equals(_UserList, value)) return;
                _UserList = value;
                OnPropertyChanged(nameof(UserList));
            }
        }

        /// <summary>
        /// 当前流列表
        /// </summary>
        public List<IStream> StreamList
        {
            get => _StreamList;
            protected set
            {
                // As with UserList, only assigning a new list notifies; Logout clears the existing
                // list in place, so it raises nothing for StreamList.
                if (Equals(_StreamList, value)) return;
                _StreamList = value;
                OnPropertyChanged(nameof(StreamList));
            }
        }

        /// <summary>
        /// 当前登录用户信息
        /// </summary>
        public IUser MySelf
        {
            get => _MySelf;
            set
            {
                // Logout sets this to null, so any code that reads MySelf must allow for the
                // logged-out state, as MuteMicrophone does.
                if (Equals(_MySelf, value)) return;
                _MySelf = value;
                OnPropertyChanged(nameof(MySelf));
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public IServer()
        {
            // Both lists are created here and never reassigned in this class, so Logout can
            // enumerate and clear them without null checks.
            UserList = new List<IUser>();
            StreamList = new List<IStream>();
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public virtual void UnInit()
        {
            // Guarding on IsLogined keeps UnInit, and so Dispose, from running the full Logout
            // teardown on a client that never logged in or already logged out.
            if (IsLogined)
            {
                Logout();
            }
        }

        #endregion 事件回调方法

        #region 通用接口

        /// <summary>
        /// 是否登录
        /// </summary>
        public bool IsLogined
        {
            get => _IsLogined;
            set
            {
                // This class only ever sets the flag to false (in Logout); setting it to true is
                // left to the code that completes a login.
                if (_IsLogined == value) return;
                _IsLogined = value;
                OnPropertyChanged(nameof(IsLogined));
            }
        }

        /// <summary>
        /// 登录id
        /// </summary>
        protected string LoginId
        {
            get => _LoginId;
            set
            {
                // Ordinal comparison treats two nulls as equal, so setting null over null raises
                // nothing, while null and an empty string count as different.
                if (string.Equals(_LoginId, value, StringComparison.Ordinal)) return;
                _LoginId = value;
                OnPropertyChanged(nameof(LoginId));
            }
        }

        /// <summary>
        /// 登录用户名
        /// </summary>
        protected string LoginName
        {
            get => _LoginName;
            set
            {
                if (string.Equals(_LoginName, value, StringComparison.Ordinal)) return;
                _LoginName = value;
                OnPropertyChanged(nameof(LoginName));
            }
        }

        /// <summary>
        /// 房间id
        /// </summary>
        protected string RoomId
        {
            get => _RoomId;
            set
            {
                if (string.Equals(_RoomId, value, StringComparison.Ordinal)) return;
                _RoomId = value;
                OnPropertyChanged(nameof(RoomId));
            }
        }


        /// <summary>
        /// 房间密码
        /// </summary>
        protected string RoomPassword
        {
            get => _RoomPassword;
            set
            {
                if (string.Equals(_RoomPassword, value, StringComparison.Ordinal)) return;
                _RoomPassword = value;
                OnPropertyChanged(nameof(RoomPassword));
            }
        }

        /// <summary>
        /// 会议类型
        /// </summary>
        protected RoomCallType CallType { get => _CallType; set {
            // Enum values compare directly; ChangeCallType and Login both go through this setter.
            if (_CallType == value) return;
            _CallType = value;
            OnPropertyChanged(nameof(CallType));
        }
        }

        /// <summary>
        /// 用户类型
        /// </summary>
        protected string UserType
        {
            get => _UserType;
            set
            {
                if (string.Equals(_UserType, value, StringComparison.Ordinal)) return;
                _UserType = value;
                OnPropertyChanged(nameof(UserType));
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public abstract void Init(string logDirectory);

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="roomId"></param>
        /// <param name="password"></param>
        /// <param name="roomCallType"></param>
        /// <param name="userType"></param>
        public virtual System.Threading.Tasks.Task Login(string userId,string userName, string roomId, string password, RoomCallType roomCallType = RoomCallType.AudioVideo, string userType = "student")
        {
            // Only records the session parameters; userType defaults to "student" and roomCallType
            // to AudioVideo when the caller omits them.
            LoginId = userId;
            LoginName = userName;
            RoomId = roomId;
            RoomPassword = password;
            CallType = roomCallType;
            UserType = userType;
            // Returns null rather than a Task object; the stored properties are the only effect of
            // this base implementation.
            return null;
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public virtual void Logout()
        {
            // Playing streams are stopped first, while StreamList still holds them; once the list
            // is cleared below there is nothing left to iterate.
            foreach (var ii in StreamList)
            {
                if (ii.IsPlaying)
                {
                    StopPlayStream(ii);
                }
            }

            // After playback stops, the flag and lists are reset, then the local camera, shared
            // content, microphone, speaker and screen capture are stopped through the abstract or
            // virtual stop methods.
            IsLogined = false;
            UserList.Clear();
            StreamList.Clear();
            StopMyVideo();
            StopMyContentVideo();
            StopMicrophone();
            StopSpeaker();
            StopCapture();

            // Clearing MySelf and DefaultStream drops references to the old session so
            // GetDefaultStream returns null until a new one is assigned.
            MySelf = null;
            DefaultStream = null;

            // Handlers are removed so a later login starts without the previous subscribers;
            // StreamReceivedEvent is the one callback left in place.
            IMMessageEvent = null;
            UserChangedEvent = null;
            UserEnterEvent = null;
            UserLeaveEvent = null;
            KickOffEvent = null;
        }

        /// <summary>
        /// 切换会议类型
        /// </summary>
        /// <param name="roomCallType"></param>
        public virtual void ChangeCallType(RoomCallType roomCallType)
        {
            // Base version only updates the stored call type; the setter suppresses the
            // notification when the type is unchanged.
            CallType = roomCallType;
        }


        #endregion 通用接口

        #region 用户接口

        /// <summary>
        /// 通过参数（可能是学员序号）寻找用户
        /// </summary>
        /// <param name="str">可能是学员序号</param>
        /// <returns></returns>
        public abstract IUser FindUser(string str);

        /// <summary>
        /// 我的默认流
        /// </summary>
        protected IStream DefaultStream
        {
            get => _DefaultStream;
            set
            {
                if (Equals(_DefaultStream, value)) return;
                _DefaultStream = value;
                OnPropertyChanged(nameof(DefaultStream));
            }
        }


        /// <summary>
        /// 给用户对象设置默认流
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual IStream GetDefaultStream(object obj)
        {
            // The argument is ignored here; every caller gets the same DefaultStream, which is
            // null after Logout.
            return DefaultStream;
        }

        #endregion 用户接口

        #region 视频接口

        /// <summary>
        /// Name value that IUser.IEmumerableUserToNameString leaves out when it builds its list of
        /// participant names.
        /// </summary>
        public const string StrScreen = "Screen";

        /// <summary>
        /// True also means the local camera is off: StopMyVideo sets it to true and StartMyVideo
        /// sets it back to false.
        /// </summary>
        public bool IsMyCameraMute { get => _IsMyCameraMute; protected set {
            if (_IsMyCameraMute == value) return;
            _IsMyCameraMute = value;
            OnPropertyChanged(nameof(IsMyCameraMute));
        } }

        /// <summary>
        /// 本地摄像头静音
        /// </summary>
        /// <param name="mute"></param>
        public virtual void MuteMyVideo(bool mute)
        {
            // Base version only records the flag; it does not touch MySelf, unlike MuteMicrophone.
            IsMyCameraMute = mute;
        }

        /// <summary>
        /// 开始订阅用户视频
        /// </summary>
        /// <param name="localContent"></param>
        /// <param name="users"></param>
        public abstract void StartPlay(bool localContent, params IUser[] users);

        /// <summary>
        /// 获取用户的流
        /// </summary>
        /// <param name="user"></param>
        public abstract IStream GetStream(IUser user);

        /// <summary>
        /// 获取视频播放控件
        /// </summary>
        /// <param name="stream"></param>
        public abstract FrameworkElement GetVideoControl(IStream stream);

        /// <summary>
        /// 订阅流
        /// </summary>
        /// <param name="stream"></param>
        public abstract void StartPlayStream(IStream stream);

        /// <summary>
        /// 取消订阅流
        /// </summary>
        /// <param name="stream"></param>
        public abstract void StopPlayStream(IStream stream);

        /// <summary>
        /// 显示本地视频
        /// </summary>
        public virtual void StartMyVideo()
        {
            // Starting the local camera implies unmuting it, so the flag is cleared here.
            IsMyCameraMute = false;
        }

        /// <summary>
        /// 获取本地摄像头视频控件
        /// </summary>
        /// <returns></returns>
        public abstract FrameworkElement GetMyVideoControl();
        /// <summary>
        /// 设置本地摄像头镜像
        /// </summary>
        /// <returns></returns>
        public abstract void SetMyCameraMirror(bool mirror);

        /// <summary>
        ///显示本地共享视频
        /// </summary>
        public abstract void StartMyContentVideo();

        /// <summary>
        /// 隐藏本地摄像头视频
        /// </summary>
        public virtual void StopMyVideo()
        {
            // Called by Logout, so after logout IsMyCameraMute always reads true.
            IsMyCameraMute = true;
        }

        /// <summary>
        /// 隐藏本地共享视频
        /// </summary>
        public abstract void StopMyContentVideo();

        public bool IsMicrophoneMute { get => _IsMicrophoneMute; protected set {
            if (_IsMicrophoneMute == value) return;
            _IsMicrophoneMute = value;
            OnPropertyChanged(nameof(IsMicrophoneMute));
        } }
        /// <summary>
        /// 启用麦克风
        /// </summary>
        public abstract void StartMicrophone();

        /// <summary>
        /// 音量静音
        /// </summary>
        /// <param name="mute"></param>
        public virtual void MuteMicrophone(bool mute)
        {
            // Keeps the client-wide flag and the local user's IsAudioMute in step; the null check
            // covers calls made before login or after Logout.
            IsMicrophoneMute = mute;
            if (MySelf != null) MySelf.IsAudioMute = mute;
        }

        /// <summary>
        /// 禁用麦克风
        /// </summary>
        public abstract void StopMicrophone();

        public bool IsSpeakerMute { get => _IsSpeakerMute; protected set {
            if (_IsSpeakerMute == value) return;
            _IsSpeakerMute = value;
            OnPropertyChanged(nameof(IsSpeakerMute));
        } }
        /// <summary>
        /// 启用扬声器
        /// </summary>
        public abstract void StartSpeaker();

        /// <summary>
        /// 音量静音
        /// </summary>
        /// <param name="mute"></param>
        public virtual void MuteSpeaker(bool mute)
        {
            // Only the flag changes here; the device itself is handled by StartSpeaker and
            // StopSpeaker in derived classes.
            IsSpeakerMute = mute;
        }

        /// <summary>
        /// 禁用扬声器
        /// </summary>
        public abstract void StopSpeaker();

        /// <summary>
        /// 设置本地设备
        /// </summary>
        /// <param name="audioId"></param>
        /// <param name="speakerId"></param>
        /// <param name="cameraId"></param>
        /// <param name="mirror"></param>
        public abstract void SetDevice(string audioId, string speakerId, string cameraId, bool mirror);

        /// <summary>
        /// 切换麦克风设备，不能改为静音状态
        /// </summary>
        /// <param name="audioId"></param>
        public abstract void SetAudio(string audioId);

        /// <summary>
        /// 切换扬声器设备，不能改为静音状态
        /// </summary>
        /// <param name="speakerId"></param>
        public abstract void SetSpeaker(string speakerId);

        /// <summary>
        /// 设置摄像头
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="mirror">是否镜像</param>
        public abstract void SetCamera(string cameraId, bool mirror);

        /// <summary>
        /// 获取麦克风设备列表
        /// </summary>
        /// <returns></returns>
        public abstract Device[] GetAudioDevices();

        /// <summary>
        /// 获取扬声器设备列表
        /// </summary>
        /// <returns></returns>
        public abstract Device[] GetSpeakerDevices();

        /// <summary>
        /// 获取摄像头设备列表
        /// </summary>
        /// <returns></returns>
        public abstract Device[] GetCameraDevices();

        /// <summary>
        /// 音量,单个扬声器有单个音量，系统音量与每个扬声器的音量
        /// </summary>
        /// <returns></returns>
        public abstract int GetSpeakerVolume();

        /// <summary>
        /// 音量,单个扬声器有单个音量，系统音量与每个扬声器的音量
        /// </summary>
        /// <param name="volume"></param>
        public abstract void SetSpeakerVolume(int volume);

        /// <summary>
        /// 播放媒体文件
        /// </summary>
        /// <param name="filePath"></param>
        public abstract void StartPlayFile(string filePath);

        /// <summary>
        /// 取消播放媒体文件
        /// </summary>
        public abstract void StopPlayFile();

        /// <summary>
        /// 音量,扬声器的设备端音量与操作系统设置的音量是同一个音量，通过调整这个音量可控制录音时非雷电设备的音量
        /// </summary>
        /// <returns></returns>
        public abstract int GetSpeakerEndPointVolume();

        /// <summary>
        /// 启用音频测试
        /// </summary>
        public abstract void StartTestMicrophone();

        /// <summary>
        /// 停用音频测试
        /// </summary>
        public abstract void StopTestMicrophone();

        #endregion 视频接口

        #region 消息接口

        /// <summary>
        /// Only derived classes can change this flag, since the setter is protected and the base
        /// never writes it.
        /// </summary>
        public bool IsIMAvailable
        {
            get => _IsIMAvailable;
            protected set
            {
                if (_IsIMAvailable == value) return;
                _IsIMAvailable = value;
                OnPropertyChanged(nameof(IsIMAvailable));
            }
        }

        /// <summary>
        /// 发消息
        /// </summary>
        /// <param name="message"></param>
        public abstract bool SendMessage(string message);

        #endregion 消息接口

        #region 事件

        /// <summary>
        /// 收到IM消息事件
        /// </summary>
        public Action<IUser, string> IMMessageEvent
        {
            get => _IMMessageEvent;
            set
            {
                // Delegate equality compares target and method, so assigning the same handler
                // again raises no notification.
                if (Equals(_IMMessageEvent, value)) return;
                _IMMessageEvent = value;
                OnPropertyChanged(nameof(IMMessageEvent));
            }
        }

        /// <summary>
        /// 用户信息改变事件
        /// </summary>
        public Action UserChangedEvent
        {
            get => _UserChangedEvent;
            set
            {
                if (Equals(_UserChangedEvent, value)) return;
                _UserChangedEvent = value;
                OnPropertyChanged(nameof(UserChangedEvent));
            }
        }

        /// <summary>
        /// 用户进入事件
        /// </summary>
        public Action<IEnumerable<IUser>> UserEnterEvent
        {
            get => _UserEnterEvent;
            set
            {
                if (Equals(_UserEnterEvent, value)) return;
                _UserEnterEvent = value;
                OnPropertyChanged(nameof(UserEnterEvent));
            }
        }

        /// <summary>
        /// 用户离开事件
        /// </summary>
        public Action<IEnumerable<IUser>> UserLeaveEvent
        {
            get => _UserLeaveEvent;
            set
            {
                if (Equals(_UserLeaveEvent, value)) return;
                _UserLeaveEvent = value;
                OnPropertyChanged(nameof(UserLeaveEvent));
            }
        }

        /// <summary>
        /// 用户被踢出会议
        /// </summary>
        public Action<string> KickOffEvent
        {
            get => _KickOffEvent;
            set
            {
                if (Equals(_KickOffEvent, value)) return;
                _KickOffEvent = value;
                OnPropertyChanged(nameof(KickOffEvent));
            }
        }

        /// <summary>
        /// 收到流时触发
        /// </summary>
        public Action StreamReceivedEvent
        {
            get => _StreamReceivedEvent;
            set
            {
                if (Equals(_StreamReceivedEvent, value)) return;
                _StreamReceivedEvent = value;
                OnPropertyChanged(nameof(StreamReceivedEvent));
            }
        }

        #endregion 事件

        #region 截图方法

        /// <summary>
        /// GPU列表
        /// </summary>
        public object[] GPUList
        {
            // Reference comparison on the array: changing elements in place raises nothing, only
            // assigning a new array does.
            get => _GPUList;
            set
            {
                if (Equals(_GPUList, value)) return;
                _GPUList = value;
                OnPropertyChanged(nameof(GPUList));
            }
        }


        /// <summary>
        /// The Screen objects returned here are the kind StartCapture takes as its capture source.
        /// </summary>
        public abstract List<Screen> GetScreens();


        /// <summary>
        /// 可以设置背景图片
        /// </summary>
        public virtual bool CanSetBackgroundImage
        {
            // Only derived classes can set this, and the base SetBackgroundImage below does
            // nothing, so both must be overridden together.
            get => _CanSetBackgroundImage;
            protected set
            {
                if (_CanSetBackgroundImage == value) return;
                _CanSetBackgroundImage = value;
                OnPropertyChanged(nameof(CanSetBackgroundImage));
            }
        }

        /// <summary>
        /// 支持设置背景图片时，设置背景图片
        /// </summary>
        /// <param name="path"></param>
        public virtual void SetBackgroundImage(string path)
        {

        }

        /// <summary>
        /// 窗口截图
        /// </summary>
        /// <param name="windowHandle"></param>
        /// <returns></returns>
        public virtual BitmapSource GetWindowThumbnail(IntPtr windowHandle)
        {
            // Stays null unless every step succeeds; any exception below is logged and the method
            // returns null.
            BitmapSource bitmapSource = null;
            try
            {
                RECT clientSize;
                // GetWindowRect gives the outer window bounds in screen coordinates, title bar and
                // borders included; failure returns null without logging.
                if (!User32.GetWindowRect(windowHandle, out clientSize))
                    return null;

                // Size comes from the rectangle edges, e.g. Left 100, Right 900, Top 50, Bottom
                // 650 gives an 800 by 600 bitmap; a zero or negative size makes the Bitmap
                // constructor throw, which the catch below logs.
                var width1 = clientSize.Right - clientSize.Left;
                var height1 = clientSize.Bottom - clientSize.Top;

                // 24bpp RGB has no alpha channel, so the window image is opaque even though the
                // conversion step keeps transparency.
                using (var bitmap = new Bitmap(width1, height1, PixelFormat.Format24bppRgb))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // PrintWindow asks the window to draw itself into the bitmap's device
                        // context, so a window covered by other windows can still be captured;
                        // flag 0 requests the whole window.
                        User32.PrintWindow(windowHandle, graphics.GetHdc(), 0);
                    }

                    // Conversion runs after the Graphics object is disposed, when the drawing is
                    // complete in the bitmap, and before the bitmap itself is disposed.
                    bitmapSource = CreateBitmapSourceFromBitmap(bitmap);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("窗口截图失败", ex);
            }

            return bitmapSource;
        }

        /// <summary>
        /// 屏幕截图
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <returns></returns>
        public BitmapSource GetScreenThumbnail(int width, int height, int left, int top)
        {
            try
            {
                // width and height set both the bitmap size and the copied area, so they must be
                // positive or the constructor throws.
                using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // Copies the screen area whose top-left corner is at (left, top) into the
                        // bitmap origin; e.g. left 1920, top 0, width 1920, height 1080 copies the
                        // 1920 by 1080 area starting at x 1920.
                        graphics.CopyFromScreen(left, top, 0, 0, new System.Drawing.Size(width, height),
                            System.Drawing.CopyPixelOperation.SourceCopy);
                    }

                    // Returning from inside the using block still disposes the bitmap afterwards;
                    // the converted BitmapSource holds its own pixel copy.
                    return CreateBitmapSourceFromBitmap(bitmap);
                }
            }
            catch (Exception ex)
            {
                LogUtility.Error("屏幕截图失败", ex);
            }

            // Any failure, such as a bad size or no access to the desktop, is logged and ends
            // here with null.
            return null;
        }

        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bitmap)
        {
            // A null bitmap gives null instead of an exception.
            if (bitmap == null)
                return null;

            using (var stream = new MemoryStream())
            {
                try
                {
                    // Encoding to a memory stream lets the WPF decoder read the image without
                    // touching GDI handles directly.
                    bitmap.Save(stream, ImageFormat.Png); // 坑点：格式选Bmp时，不带透明度

                    // Save leaves the position at the end of the data, so it is rewound before
                    // decoding or the decoder would find no image.
                    stream.Seek(0, SeekOrigin.Begin);

                    // OnLoad makes the decoder read all pixels immediately, which is needed
                    // because the MemoryStream is disposed when this method returns; PNG holds one
                    // frame, so Single is expected to succeed.
                    var result = new WriteableBitmap(BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames
                        .Single());

                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it, such as the UI thread.
                    result.Freeze();

                    return result;
                }
                catch (Exception ex)
                {
                    // Encoding or decoding errors are logged and turned into null, matching the
                    // callers that also return null on failure.
                    LogUtility.Error("Bitmap转BitmapSource失败", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// 将byte数组转化为RGBA32格式的位图对象
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Bitmap ByteArrayToBitmapRGBA32(Byte[] bytes, Int32 width, Int32 height)
        {
            // Created with the default 32bpp ARGB format, the same format used for the LockBits
            // call below.
            Bitmap newBitmap = new Bitmap(width, height);
            // WriteOnly locking gives a buffer whose existing contents need not be read back;
            // Scan0 points to its first row.
            System.Drawing.Imaging.BitmapData bmpData = newBitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            // Copies the whole array as one block, which lines up with rows because a 32bpp row is
            // width*4 bytes with no padding; the array must hold width*height*4 bytes, e.g. 64 for
            // a 4 by 4 image.
            Marshal.Copy(bytes, 0, bmpData.Scan0, bytes.Length);
            newBitmap.UnlockBits(bmpData);
            // The caller owns the returned bitmap and must dispose it.
            return newBitmap;
        }
        #endregion 截图方法

        #region 屏幕共享方法
        /// <summary>
        /// 是否正在进行屏幕共享
        /// </summary>
        public abstract bool IsCapturing { get; protected set; }



        /// <summary>
        /// 开始屏幕共享
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="withSpeaker"></param>
        public abstract void StartCapture(Screen screen, bool withSpeaker);

        /// <summary>
        /// 停止屏幕共享
        /// </summary>
        public abstract void StopCapture();

        #endregion 屏幕共享方法

        /// <summary>
        /// Raised by OnPropertyChanged from every property setter above, and only when the stored
        /// value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Disposing runs UnInit, so a client that is still logged in goes through the full Logout
        /// sequence.
        /// </summary>
        public virtual void Dispose()
        {
            UnInit();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes notifications harmless when nothing is subscribed,
            // as during the constructor.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
