/*
 * Declares the enums and plain data classes that RestAPI code turns into JSON request bodies or
 * fills from JSON responses and access-server notifications. Each class carries its payload in
 * public fields. Several classes create their nested objects up front so callers can assign nested
 * values directly, as sendDeviceEventReport does with DeviceReport.content.msg. A few request
 * classes expose toJson, which hands the whole object to JsonUtil. When the serializer keys JSON
 * by field name, renaming a field, including odd casings such as disPlayName, changes the wire
 * format.
 */
using System.Collections.Generic;
using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Members take the underlying values 0, 1 and 2 in the order listed, so reordering them
    /// changes any stored or compared numbers.
    /// </summary>
    public enum PCPerfSpec
    {
        VeryLowSpec,
        LowSpec,
        NormalSpec
    }

    /// <summary>
    /// Records which kind of entry a GetMemberResponse was requested for. The values run 0 to 2 in
    /// declaration order.
    /// </summary>
    public enum ITEM_TYPE
    {
        Department,
        Group,
        Device
    }

    #region 请求体
    /// <summary>
    /// Body for SetDisplayName, which adds exactly one DisplayName entry holding the new name.
    /// </summary>
    public class DisplayNameData
    {
        /// <summary>
        /// Created at construction so callers can Add entries without a null check.
        /// </summary>
        public List<DisplayName> fields = new List<DisplayName>();
    }

    public class DisplayName
    {
        public string value;
    }

    /// <summary>
    /// changePassword fills account, deviceSn, verificationCode, password and newPassword. It
    /// leaves enhancePassword at false and pubKey at null.
    /// </summary>
    public class PasswordProfile
    {
        public string account;
        public string deviceSn;
        public string password;
        public string newPassword;
        public string verificationCode;
        public bool enhancePassword;
        public string pubKey;

        public string toJson()
        {
            return JsonUtil.toJson(this);
        }
    }

    /// <summary>
    /// Request body with the phone number, the device serial and the registration type.
    /// </summary>
    public class VerificationCodeProfile
    {
        public string phone;
        public string deviceSn;
        public string registerType;

        public string toJson()
        {
            return JsonUtil.toJson(this);
        }
    }

    /// <summary>
    /// restModifyConferenceConfig builds this from its flag argument and posts it to the same URL
    /// that restGetOnlyScheduledCall reads with GET.
    /// </summary>
    public class ConferenceConfigData
    {
        public bool onlyAllowScheduledCall;

        public ConferenceConfigData(bool flag)
        {
            onlyAllowScheduledCall = flag;
        }

        public string toJson()
        {
            return JsonUtil.toJson(this);
        }
    }

    /// <summary>
    /// registerAccount fills this only after a public key has been fetched. pubKey echoes that key,
    /// and encryptPassword holds the password encrypted with it, so the plain password is never
    /// placed here. loginIdentifier repeats the cell phone that is also held in user.
    /// </summary>
    public class RegisterProfile
    {
        public string pubKey;
        public string encryptPassword;
        public string loginIdentifier;
        public string verificationCode;
        public string email;
        public RegisterUserProfile user;
    }

    /// <summary>
    /// Nested user part of RegisterProfile, built from the same cellPhone and displayName arguments
    /// as the registration call.
    /// </summary>
    public class RegisterUserProfile
    {
        public string cellPhone;
        public string displayName;
    }

    public class BindEmailProfile
    {
        public string mail;
    }

    public class EduSdkLoginParam
    {
        public string enterpriseId;
        public string disPlayName;
        public string externalUserId;
        public int deviceType;
    }

    /// <summary>
    /// Differs from RefreshTokenRequest only in carrying the access token instead of the refresh
    /// token. The account, userDeviceId and userId fields are shared by both.
    /// </summary>
    public class CheckTokenRequest
    {
        public string accessToken;
        public string account;
        public string userDeviceId;
        public string userId;
    }

    public class RefreshTokenRequest
    {
        public string refreshToken;
        public string account;
        public string userDeviceId;
        public string userId;
    }

    /// <summary>
    /// 设备信息上报: {"collection":"deviceinfo","content":{...,"msg":{...}}}
    /// </summary>
    public class DeviceReport
    {
        public string collection;
        /// <summary>
        /// Created up front, together with its msg, so sendDeviceEventReport can set nested fields
        /// without null checks.
        /// </summary>
        public ReportContent content = new ReportContent();

        public class ReportContent
        {
            /// <summary>
            /// sendDeviceEventReport sets this to milliseconds since the Unix epoch, taken from the
            /// UTC clock.
            /// </summary>
            public long createTime;
            public string deviceId;
            /// <summary>
            /// Holds a WinDeviceType cast to long: BRUCE or PC_CLIENT, depending on
            /// mUris.mDeviceType.
            /// </summary>
            public long deviceType;
            public string sn;
            public long userId;
            public ReportMsg msg = new ReportMsg();
        }

        public class ReportMsg
        {
            public string hwVersion;
            /// <summary>
            /// latitude and longitude keep their default of 0 when no known location is available.
            /// </summary>
            public double latitude;
            public double longitude;
            public string osVersion;
            public string sysType;
            /// <summary>
            /// sendDeviceEventReport always sets this to 1.
            /// </summary>
            public int version;
        }
    }

    public class ConnectTestResultReport
    {
        public int sequence;
        public int type;
        /// <summary>
        /// One entry for each tested address, with its result and reason as strings.
        /// </summary>
        public testResult[] test;

        public class testResult
        {
            public string addr;
            public string result;
            public string reason;
        }
    }

    public class ConnectTestCallBackData
    {
        public connectionTestInfo testTarget;
        public int sequence;
    }

    public class ConnectTestReportCallBackData
    {
        public ConnectTestResultReport reportResult;
        public int retry;
    }

    public class InviteData
    {
        public string conferenceNumber;
    }

    public class AddPairedMemberData { }
    public class SignVo { }
    public class SDKConferenceRequest { }
    public class CallHistory { }
    #endregion

    #region 应答
    /// <summary>
    /// Generic response wrapper. The typed payload sits in data, and data stays default when the
    /// response omits it.
    /// </summary>
    public class RestBaseResult<T>
    {
        public T data;
    }

    public class ErrorResponse { }

    public class PublicKey
    {
        public string pubKey;
    }

    /// <summary>
    /// 登录类型(ack/login/type): 是否以公钥加密密码登录
    /// </summary>
    public class IAuthLoginType
    {
        public bool encryptLogin;

        public bool IsEncryptLogin()
        {
            return encryptLogin;
        }
    }

    /// <summary>
    /// Carries both tokens together with the same account and id fields that CheckTokenRequest and
    /// RefreshTokenRequest send.
    /// </summary>
    public class ScanLoginTickets
    {
        public string accessToken;
        public string refreshToken;
        public string account;
        public string userDeviceId;
        public string userId;
    }

    public class AccountStatus
    {
        public string account;
        public long updateTimeMillis;
        public bool retryLogin;
    }

    public class MultiConfig
    {
        public string userId;
    }

    public class EnhancePasswordConfig
    {
        public bool enhancePassword;
    }

    public class BaseInfo
    {
        public bool virtualCellPhone;
    }

    public class LoginQRInfo
    {
        public string token;
    }

    public class WssTimeResponse
    {
        public long time;
    }

    public class EduResponse
    {
        public int errorCode;
    }

    public class PairedMemberResponse
    {
        public int errorCode;
    }

    public class CloudMeetingRoom
    {
        public string id;
    }

    public class CloudMeetingResponseData
    {
        public CloudMeetingRoom CloudMeetingData;
    }

    public class AiUserProfileResponse
    {
        public int userId;
        public string imageId;
    }

    public class ChargeStorage
    {
        public string owner;
        public RestAPIExecptionResponse APIExecption;
    }

    public class CallUrlInfoResponse
    {
        public CallUrlInfoDisplayConfig displayConfig;
        public CallUrlInfoConfig config;
        public ConfAuxProperties confAuxProperties;
    }

    public class CallUrlInfoDisplayConfig { }
    public class CallUrlInfoConfig { }
    public class ConfAuxProperties { }

    /// <summary>
    /// 定制功能列表, 应答数组包装为 {"CustomedFeaturesArray":[...]}
    /// </summary>
    public class CustomedFeatures
    {
        /// <summary>
        /// Declared as object[], so the runtime type of each element is whatever the deserializer
        /// produces for untyped JSON.
        /// </summary>
        public object[] CustomedFeaturesArray;
    }

    /// <summary>
    /// 功能开关, 应答包装为 {"config":...}
    /// </summary>
    public class FeatureProvision
    {
        /// <summary>
        /// Untyped for the same reason, so consumers must inspect the runtime type before using it.
        /// </summary>
        public object config;
    }

    public class DeviceConfigs
    {
        public ConfigInfo config;

        /// <summary>
        /// mediaConfig, RemoteSDKConfig and audio_spkpos start as string.Empty, so they read as
        /// empty rather than null when a response leaves them out. audioConfig and
        /// enableLightEnhancement have no initializer and stay null in that case.
        /// </summary>
        public class ConfigInfo
        {
            public string enableLightEnhancement;
            public string mediaConfig = string.Empty;
            public string audioConfig;
            public string RemoteSDKConfig = string.Empty;
            public bool enableIce;
            public string audio_spkpos = string.Empty;
            public bool audio_bestmicselect;
            public bool enableAEStreamAliNew;
        }
    }

    /// <summary>
    /// Each field holds one web-page URL returned by the server, or null when the response lacks
    /// it. securityKey is sent along with those URLs.
    /// </summary>
    public class Html5Urls
    {
        public string securityKey;
        public string meetingControlUrl;
        public string participantControlUrl;
        public string shareCenterUrl;
        public string liveListUrl;
        public string liveInfoUrl;
        public string liveHostUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcContactUrl;
        public string dispatchUrl;
        public string pcMeetingDetailUrl;
    }

    public class GetMemberResponse
    {
        /// <summary>
        /// Fixed by the constructor to say which item type this response belongs to. Newresp starts
        /// null and is assigned separately.
        /// </summary>
        public ITEM_TYPE type;
        public NewDevicesResponse Newresp;

        public GetMemberResponse(ITEM_TYPE type)
        {
            this.type = type;
        }
    }

    public class Config { }
    public class AiUserInfoResponse { }
    public class AutonetTestServer { }
    public class ClassItem { }
    public class ClassLayoutInfo { }
    public class CustomConfigs { }
    public class EduDeviceIpByDNResponse { }
    public class EduHYCloudRoomNoResponse { }
    public class EduRoleResponse { }
    public class EndMeetingResponse { }
    public class EntContResponse { }
    public class EnterpriseInfo { }
    public class FraudKeysResponse { }
    public class LiveInfoResponse { }
    public class LoginQRstatus { }
    public class MakeCallBaseInfo { }
    public class MeetingRoomScheduledCallData { }
    public class NewDepartmentTree { }
    public class NewDevicesResponse { }
    public class PairDiskSpaceInfo { }
    public class PortExpire { }
    public class QuickClassesResponse { }
    public class RecordAuthor { }
    public class ScheduledEvent { }
    public class ScheduleResponse { }
    public class ScreenSaverResponse { }
    public class SDKConferenceResponse { }
    public class SDKUserResponse { }
    public class ShareCodeVO { }
    public class ShareConferenceInfoResponse { }
    public class SignResponse { }
    public class ThirdAppUrlResponse { }
    public class TranslationConfResponse { }
    public class UICustomizationConfigs { }
    public class VerifyResponse { }
    public class VoteCallbackResponse { }
    public class VoteShortUrlResponse { }
    #endregion

    #region 接入服务器通知
    public class ScheduleMeetingContent { }
    public class CaptionNotify { }
    public class InDRCNotify { }
    public class ConfMgmtVoteSignature { }
    public class ConfMgmtVoteSignatureUser { }
    public class ConfMgmtAnswerPublish { }
    public class ConfMgmtRename { }
    public class StateReportRequest { }
    public class IMStatusInfo { }
    public class TranslationSource { }
    public class Translator { }
    public class TranslationConf { }
    public class CoChairInfo { }
    public class ConfenrenceHostRole { }
    #endregion
}
