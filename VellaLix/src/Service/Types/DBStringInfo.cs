/*
 * Key prefixes and per-account settings objects for locally stored preferences. LocalSetting holds
 * login-related flags and older meeting options, several of them marked obsolete. LocalAppSetting
 * pairs an account with a DefaultMicCameraConfig for mic, camera and preview choices. Timestamp
 * fields that call DateTimeUtil.CurrentTimeStamp are set when the object is constructed, so a new
 * instance carries its creation time rather than 0.
 */
namespace VellaLix.Service.Types
{
    public class CommonStringTable
    {
        /// <summary>
        /// 登录页面显示账户下拉菜单数据缓存 统一数据(包含localStorage_某账户和accountStatus_某账户 缓存数据)
        /// </summary>
        public const string PrefixLocalSetting = "LocalSetting_";

        /// <summary>
        /// 账户状态 包含是否记住密码，是否自动登录
        /// </summary>
        public const string PrefixAccountStatus = "AccountStatus_";

        public const string PrefixLocalAppSetting = "LocalAppSetting_";
    }
}

namespace VellaLix.Service.Types
{
    public class LocalSetting
    {
        /// <summary>
        /// Returns a fresh instance with field defaults on every call, so callers never share one
        /// default object.
        /// </summary>
        public static LocalSetting DefaultSetting()
        {
            return new LocalSetting();
        }

        public string account = string.Empty;

        /// <summary>
        /// Obsolete fields still compile but produce a warning wherever they are used;
        /// DefaultMicCameraConfig in LocalAppSetting carries the current mic and camera defaults.
        /// </summary>
        [System.Obsolete("请使用LocalAppSetting.DefaultMicCameraConfig.IsSettingDisableMic")]
        public bool isCallDisableCamera = false;
        [System.Obsolete]
        public bool isCallDisableMicrophone = false;

        [System.Obsolete]
        public bool isCallHintedCloseCameraOrMic = false;

        public bool isPasswordWillExpireHinted = false;
        public bool isNotHintPwdWillExpireChecked = false;

        public bool isNeedHandlePwdExpire = false; //需要在反馈密码过期窗口中进行显示，用户输入新密码并更新成功后需要设置为false

        /// <summary>
        /// Starts at 0, whereas LastUpdateMakeCallBaseInfoTime below starts at construction time.
        /// </summary>
        public long lastCheckPwdWillExpireTime = 0;

        public bool hideMiniWindowInSharing { get; set; } = false;
        public long LastUpdateMakeCallBaseInfoTime = Utils.Common.DateTimeUtil.CurrentTimeStamp();
        public byte mFaceDetectSetting = 0;
        public bool EnableFluentMode = false;
        public bool EnableShareAudio = false;
    }

    public class LocalAppSetting
    {
        /// <summary>
        /// 所属账户
        /// </summary>
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// 会议设置
        /// </summary>
        public DefaultMicCameraConfig DefaultMicCameraConfig { get; set; } = new DefaultMicCameraConfig();

    }

    /// <summary>
    /// All flags default to false and the counter to 0; LastHintSetTime is the only field set from
    /// the clock.
    /// </summary>
    public class DefaultMicCameraConfig
    {
        /// <summary>
        /// 会议开始时是否关闭麦克风
        /// </summary>
        public bool IsSettingDisableMic { get; set; } = false;

        /// <summary>
        /// 会议开始时是否关闭摄像头
        /// </summary>
        public bool IsSettingDisableCamera { get; set; } = false;

        public bool IsUserChangedSetting { get; set; } = false;

        public bool IsMergeOldSetting { get; set; } = false;

        public bool IsShownSetDefaultBeforeMeeting { get; set; } = false;

        public bool IsShownSetDefaultAfterMeeting { get; set; } = false;

        public long LastHintSetTime { get; set; } = Utils.Common.DateTimeUtil.CurrentTimeStamp();

        /// <summary>
        /// 今天参加和会议时更改的会议设置个数
        /// </summary>
        public int CountOfUserChangeWhenJoinMeetingToday { get; set; } = 0;

        /// <summary>
        /// 本地预览是否进行镜像翻转
        /// </summary>
        public bool LocalVideoPreviewFlipping { get; set; } = false;

        /// <summary>
        /// 入会默认关闭麦克风时提示是否保持开启
        /// </summary>
        public bool IsUnmuteAudioQuery { get; set; } = false;
    }
}
