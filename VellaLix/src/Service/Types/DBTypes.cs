/*
 * Plain data holders for locally stored records: server address settings, call history, camera
 * picture parameters, remembered logins, an enterprise domain, an auto-login snapshot, uploaded
 * images and the NemoRoom terminal configuration. They hold no logic, and every field is public
 * and mutable. Only initialised fields have non-zero defaults, namely empty strings and HTTP/HTTPS
 * ports of 80 and 443.
 */
using System;

namespace VellaLix.Service.Types
{
    public class DBAddressInfo
    {
        /// <summary>
        /// Both address strings start empty rather than null, so a new instance can be concatenated
        /// or compared without a null check.
        /// </summary>
        public string mServerAddress = string.Empty;
        public string mDisplayAddress = string.Empty;
        /// <summary>
        /// Ports default to 80 and 443 until a stored value overwrites them.
        /// </summary>
        public int mHttpPort = 80;
        public int mHttpsPort = 443;
        public bool hadReplaceDomain = false;
    }

    public class DBCallRecordInfo
    {
        public string id;
        public string userID;
        public string displayName;
        public string dialNumber;
        public string portrailUrl;
        public bool needPassword;
        public int type;
        /// <summary>
        /// date is a raw long; its unit and epoch are set by whoever fills the record, not here.
        /// </summary>
        public long date;
        public int category;
    }

    public class DBCameraParamSettingInfo
    {
        public string mCameraKeyId;
        public int mSaturation;
        public int mChroma;
        public int mBrightness;
        public int mContrast;
        public int mAcutance;
        public bool mFlipVertical;
        public int mBrightnessCap;
    }

    public class DBLoginUserInfo
    {
        public string userID;
        /// <summary>
        /// storePassword and autoLogin are independent flags; nothing in this class ties password
        /// to storePassword.
        /// </summary>
        public bool storePassword;
        public string password;
        public bool autoLogin;
        public long date;
        public int accountType;
    }

    public class DBEnterpriseDomain
    {
        public string Domain;
        public bool RememberDomain;
    }

    public class UserLoginAutoInfo
    {
        public string userName;
        public string passeord;
        /// <summary>
        /// An unassigned startTime is DateTime.MinValue, the default for that struct.
        /// </summary>
        public DateTime startTime;
        public string loginResponseInfo;
    }

    public class UserUploadImgInfo
    {
        public string UserId;
        public string Guid;
        public string Path;
    }

    /// <summary>
    /// 以下配置整体以JSON保存在数据库中
    /// </summary>
    public class DBAutoRecallInfo { }
    /// <summary>
    /// Like the type above it, this type and the next two declare no members, so an instance
    /// carries no fields of its own.
    /// </summary>
    public class DBCustomerInfo { }
    public class DBQRloginConfig { }
    public class DBServerRouteConfig { }

    /// <summary>
    /// 硬件终端(NemoRoom)本地配置, 对应 nemoRoomConfig 表的一行
    /// </summary>
    public class DBNemoRoomConfig
    {
        /// <summary>
        /// Only the string fields and the two port fields are initialised. Every other int reads 0
        /// and every other bool reads false until assigned, so a fresh instance describes ports 80
        /// and 443 with all switches off.
        /// </summary>
        public bool mAPIsOpened;
        public string mAPPassword = string.Empty;
        public string mAudioInputDev = string.Empty;
        public string mAudioOutputDev = string.Empty;
        public int mAutoAnswer;
        public int mCameraAutoSwitchFlag;
        public int mCanBeCalledIndex;
        public string mCustomerExperienceNemo = string.Empty;
        public string mCustomerServiceNemo = string.Empty;
        public string mCustomerServicePhone = string.Empty;
        public string mDVIorVGA = string.Empty;
        public string mDeviceName = string.Empty;
        public string mDeviceNumber = string.Empty;
        public int mDisplayNameSizeIndex;
        public string mDns1 = string.Empty;
        public string mDns2 = string.Empty;
        public bool mDotDisturbIncall;
        public bool mEnabledAEDumper;
        public bool mFeccControlOpened;
        public int mForwarPort;
        public string mForwardDomain = string.Empty;
        public string mGateway = string.Empty;
        public bool mHdmiContentWithAudio;
        /// <summary>
        /// These two ports are the only non-zero numeric defaults in this class.
        /// </summary>
        public int mHttpPort = 80;
        public int mHttpsPort = 443;
        public string mHwVersion = string.Empty;
        public bool mInput1ECEnable;
        public bool mInput1MusicEnable;
        public bool mInput2MixOutput;
        public bool mInput2MusicEnable;
        public bool mInput2Open;
        public string mIpAddress = string.Empty;
        public bool mIsDhcp;
        public bool mIsProxySet;
        public bool mIsSocks5ProxySet;
        public bool mIsUdpForwardSet;
        public string mLanguage = string.Empty;
        public int mLayoutBaseMode;
        public string mLayoutmodeCount = string.Empty;
        public bool mLocalViewMirror;
        public bool mMEHardSupportTouch;
        public int mMainWindowScreenIndex;
        public bool mOOBFlag;
        public bool mOnlyShowChairman;
        public bool mOpen4KTest;
        public string mProxyAuthMode = string.Empty;
        public string mProxyDomain = string.Empty;
        public int mProxyPort;
        public bool mRecordingNotify;
        public int mScreenSaversTime;
        public int mScreenoffset_height;
        public int mScreenoffset_left;
        public int mScreenoffset_top;
        public int mScreenoffset_width;
        public string mSerialNumber = string.Empty;
        public string mServerAddress = string.Empty;
        public string mSock5Password = string.Empty;
        public string mSock5ProxyDomain = string.Empty;
        public int mSock5ProxyPort;
        public string mSock5Username = string.Empty;
        public bool mSoftKeyboradOpen;
        public bool mStartupOnReboot;
        public int mSubMask;
        public string mSwVersion = string.Empty;
        public int mSysSleepTime;
        public string mVideoInputDev = string.Empty;
        public int mVolmueValue;
    }
}
