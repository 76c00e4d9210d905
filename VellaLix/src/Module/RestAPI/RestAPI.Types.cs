/*
 * Holds the data shapes for the client's REST API calls: login and registration requests, login,
 * token and error responses, server configuration and route options. It also holds two types that
 * do work on construction. CPUSpec reads the processor's name, clock speed and core counts through
 * Windows Management Instrumentation. If that query throws, it falls back to SysInfoUtil.
 * Provision takes a CPUSpec and a WinDeviceType and sets the media and UI settings from them.
 * GlobalDefs gives static access to the zone and business hosts by asking ServerManager on every
 * read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VellaLix.Utils;
using VellaLix.Service.Types;
using System.Windows.Forms;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Static values shared by the REST module. The two host properties have no backing field, so
    /// they always reflect ServerManager's current state.
    /// </summary>
    public sealed class GlobalDefs
    {
        public static readonly string LocalStr = "LocalPreview";
        public static readonly int ElectionDuration = 30000;

        /// <summary>
        /// Each read calls ServerManager.GetManager() again, so a host change made there shows up
        /// on the next read without any reset here.
        /// </summary>
        public static String TorreRaZoneServerAddress
        {
            get
            {
                return ServerManager.GetManager().ZoneHost;
            }
        }

        public static String ServerHost
        {
            get
            {
                return ServerManager.GetManager().GetBusinessHost();
            }
        }
    }

    public class LoginRequest
    {
        public string account;
        public string password;
        public string deviceSn;
        public string deviceDisplayName;
        public int deviceType;
        public string model;
        public string pubKey;
        public bool enhancePassword;

        /// <summary>
        /// Builds a log-friendly summary that leaves out password, pubKey and enhancePassword, so
        /// printing a request does not echo those values.
        /// </summary>
        public override string ToString()
        {
            return "LoginRequest [account=" + account + ", deviceSn=" + deviceSn + ", deviceDisplayName=" + deviceDisplayName
                + ", deviceType=" + deviceType + ", model=" + model + "]";
        }

    }

    public class ThirdLoginRequest
    {
        public string code;
        public string thirdPlatform;
        public string account;
        public string deviceSn;
        public int deviceType;
        public string deviceDisplayName;
        public string model;
        public string cpu;
        public int cores;
        public int freq;
        public string deviceToken;
        public string softVersion;
        public string hardVersion;
        public string packageName;
        public string password;
    }

    /// <summary>
    /// Unlike ThirdLoginRequest, deviceType and freq are strings here, so code that fills both
    /// request types cannot share one assignment for those two values.
    /// </summary>
    public class LXLoginRequest
    {
        public string code;
        public string deviceSn;
        public string deviceType;
        public string deviceDisplayName;
        public string model;
        public string cpu;
        public int cores;
        public string freq;
        public string deviceToken;
        public string softVersion;
        public string hardVersion;
        public string packageName;
    }

    public class LoginAssistantRequest
    {
        public string userName;
        public string password;
        public string deviceSn;
        public string token;
        /// <summary>
        /// The text starts with "LoginRequest" even though the class is LoginAssistantRequest. It
        /// prints only userName and deviceSn, leaving password and token out.
        /// </summary>
        public override string ToString()
        {
            return "LoginRequest [userName=" + userName + ", deviceSn=" + deviceSn + "]";
        }
    }

    public class QrCodeLoginRequest
    {
        public string deviceSn;
        public string token;
        public string deviceDisplayName;
        public int deviceType;
        public string model;
        public string cpu;
        public int cores;
        public int freq;
        public string softVersion;
        public string hardVersion;
        public string packageName;
    }

    public class PhoneLoginRequest : LoginRequestBase
    {
        public string account;
        public string packageName;
    }

    /// <summary>
    /// Inherits the device description and verification code from LoginRequestBase and adds the
    /// phone number, password and new-user details.
    /// </summary>
    public class PhoneRegisterAndLoginRequest : LoginRequestBase
    {
        public string loginIdentifier;          //手机号
        public string password;
        public PhoneRegisterAndLoginUser user;
        public int hasActivityQualification;     //是否有注册成功的优惠资格。-- 1：有  0：没有
        public string registerSource;
    }

    public class PhoneRegisterAndLoginUser
    {
        public string cellPhone;
        public string displayName;
    }

    /// <summary>
    /// Device fields shared by PhoneLoginRequest and PhoneRegisterAndLoginRequest. Anything added
    /// here appears in both derived requests.
    /// </summary>
    public class LoginRequestBase
    {
        public int verificationCode;
        public string deviceSn;
        public int deviceType;
        public string deviceDisplayName;
        public string model;
        public string cpu;
        public int cores;
        public int freq;
        public string deviceToken;
        public string softVersion;
        public string hardVersion;
        public string registerType;             //是否自主注册登录推荐云会议
    }
    public class AutoRegisterAndLogin
    {
        public int cores { set; get; }
        public string cpu { set; get; }
        public string deviceDisplayName { set; get; }
        public string deviceSn { set; get; }
        public int deviceType { set; get; }
        public int freq { set; get; }
        public string model { set; get; }
    }
    public class LoginResponse
    {
        public const long STATIC_ID = 1L;

        public long id;
        public UserProfile userProfile;
        public UserDevice userDevice;
        public string securityKey;
        public string resolution;
        public int frameRate;
        public string rxResolution;
        public int rxFrameRate;
        /// <summary>
        /// Starts as an explicit null rather than an empty string, so callers must check for null
        /// before using it.
        /// </summary>
        public String serverUrl = null;
        public String indentity;
        public String kickedOutPrompt;
        public String nemoNumber;
        public bool userInEnterprise;
        public bool admin;
        public ScanLoginTickets tickets;
        public bool enterpriseAdmin = false;    //是否企业管理员
        public string callUri;
        public long enterpriseSecurityConfigTimeMillis = 0;
        public Token token;
    }

    /// <summary>
    /// Response envelope of the token refresh call: code and message describe the outcome, and data
    /// carries the new Token.
    /// </summary>
    public class RefreshToken
    {
        public int code;
        public string message;
        public string path;
        public Token data;
        public string timestamp;
    }
    /// <summary>
    /// The snake_case member names mirror the OAuth 2.0 token response fields (access_token,
    /// token_type, refresh_token, expires_in, scope). signType and signSecret sit alongside them
    /// for request signing.
    /// </summary>
    public class Token
    {
        public string access_token;
        public string token_type;
        public string refresh_token;
        public long expires_in;
        public string scope;
        public string openid;
        public string domain;
        public string[] signType;
        public string signSecret;
    }
    /// <summary>
    /// Pairs the server's timestamp with the local timestamp taken when the signature info was
    /// fetched. The offset between the two clocks can then be applied to later local times.
    /// </summary>
    public class ServerSignatureInfo
    {
        public long serverTimestamp;
        public long getSignatureLocaltimestamp;
        public string[] signType;
        public string[] signatureVersion;


        /// <summary>
        /// Positive means the server clock is ahead. For example, server 1000500 minus local
        /// 1000000 gives 500, and 500 would be added to a local time to estimate server time. Both
        /// fields must be in the same unit.
        /// </summary>
        public long GetTimeDifference()
        {
            //服务器时间 - 客户端时间
            return serverTimestamp - getSignatureLocaltimestamp;
        }
    }
    public class LoginEPResponse
    {
        public string securityKey;
        /// <summary>
        /// Defaults to an empty string, so an enterprise id that never arrives reads as "" rather
        /// than null.
        /// </summary>
        public string enterpriseId = string.Empty;
        public string sn;
        public string number;
        public long id;
        public string name;
        public string expTime;
        public int effectiveDays;
        public string callUri;
        public bool probation;
        public Token token;
    }

    public class TouchLicenseActiveResp
    {
        public bool success;
        public string expTime;
        public int effectiveDays;
    }

    /// <summary>
    /// Wrapper for third-party login: status and info report the result, and data holds the
    /// profile, device and media settings. Its properties use "framerate" where LoginResponse uses
    /// "frameRate".
    /// </summary>
    public class ThirdLoginResponse
    {
        public String info { set; get; }
        public int status { set; get; }
        public ThirdLoginData data { set; get; }
    }

    public class ThirdLoginData
    {
        public UserProfile userProfile { set; get; }
        public UserDevice userDevice { set; get; }
        public string securityKey { set; get; }
        public string resolution { set; get; }
        public int framerate { set; get; }
        public string rxResolution { set; get; }
        public int rxFramerate { set; get; }
        public string nemoNumber { set; get; }
        public string indentity { set; get; }
        public bool userInEnterprise { set; get; }
        public string callUri { set; get; }
    }

    public class LoginAssistantResponse
    {
        public long userId;
        public String securityKey;
        public String enterpriseId;
        public String deptId;
        public string displayName;
    }

    /// <summary>
    /// Status/message wrapper whose data field reuses the full LoginResponse shape.
    /// </summary>
    public class TokenLoginResponse
    {
        public int status;
        public string msg;
        public LoginResponse data;
    }

    /// <summary>
    /// Snapshot of the processor taken once in the constructor. Provision.GetPCSpec reads
    /// CPU_NumberOfLogicalProcessors and CPU_MaxClockSpeed from it to choose a performance tier.
    /// </summary>
    public class CPUSpec
    {
        public CPUSpec()
        {
            // Set only when the WMI query throws. The finally block then replaces the values with
            // SysInfoUtil's. An empty query result that throws nothing keeps the field defaults.
            bool needRefreshManually = false;
            try
            {
                // Asks Win32_Processor for just the four properties this class stores.
                // MaxClockSpeed is reported in MHz.
                System.Management.SelectQuery query = new System.Management.SelectQuery(
                        "select Name,MaxClockSpeed,NumberOfCores,NumberOfLogicalProcessors from Win32_Processor  ");
                // The searcher and the result collection are both disposed when the loop ends,
                // even if a row throws part-way through.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(query))
                using (System.Management.ManagementObjectCollection results = searcher.Get())
                foreach (System.Management.ManagementObject mo in results)
                {
                    // Each row overwrites the fields, so on a machine with several processor rows
                    // the last row's values are kept. A null property Value or an unparsable
                    // number throws here and triggers the fallback.
                    CPU_Name = mo.Properties["Name"].Value.ToString();
                    CPU_MaxClockSpeed = int.Parse(mo.Properties["MaxClockSpeed"].Value.ToString());
                    CPU_NumberOfCores = int.Parse(mo.Properties["NumberOfCores"].Value.ToString());
                    CPU_NumberOfLogicalProcessors = int.Parse(mo.Properties["NumberOfLogicalProcessors"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                // Fields may be half-filled at this point, for example Name set but the counts
                // still 0. The finally block overwrites all four, so no mix of sources survives.
                needRefreshManually = true;
                log.Error("Failed to get CPU spec:ex=" + ex);
            }

            finally
            {
                // Runs after the catch. All four fields are copied from SysInfoUtil together, so
                // the result comes from a single source.
                if (needRefreshManually == true)
                {
                    var cpuInfo = Utils.Common.SysInfoUtil.GetCPUInfo();
                    CPU_Name = cpuInfo.CPU_Name;
                    CPU_MaxClockSpeed = cpuInfo.CPU_MaxClockSpeed;
                    CPU_NumberOfCores = cpuInfo.CPU_NumberOfCores;
                    CPU_NumberOfLogicalProcessors = cpuInfo.CPU_NumberOfLogicalProcessors;
                }
            }
        }

        /// <summary>
        /// Static, so it is created before the first constructor runs and the catch block can log
        /// through it.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CPUSpec).Name);

        /// <summary>
        /// Field initializers run before the constructor body, so these defaults are what remain if
        /// WMI returns no rows.
        /// </summary>
        public string CPU_Name = "unknown";

        public int CPU_MaxClockSpeed = 0;

        public int CPU_NumberOfCores = 0;

        public int CPU_NumberOfLogicalProcessors = 0;

    }

    /// <summary>
    /// Media, network and UI settings for a device. The field initializers are the baseline, and
    /// the two-argument constructor overrides some of them according to CPU tier and device type.
    /// </summary>
    public class Provision
    {
        public string id = string.Empty;
        public string uri = "@DESK";
        public string displayName = "";
        public string softwareVersion = "";
        public string callMode = "AUDIO_VIDEO";
        public bool enableOpus = true;
        public bool enableDba = true;
        public string layoutMode = "1+N";
        public Int64 deviceId = 0L;
        public bool enableIce = false;
        public string stunServer = "";
        public int iceRto = 500;
        public int iceRc = 5;
        public int iceRm = 16;
        public int screenNum = 1;
        public string deviceType = string.Empty;
        public int maxRecvVideo = 0;
        public long KEY_DBA_DOWN_LINK_LIMIT = 8192000;
        public long KEY_DBA_UP_LINK_LIMIT = 8192000;
        public int maxFrameRateTx = 0;
        public int maxFrameRateRx = 0;
        public string maxResolutionTx = "";
        public string maxResolutionRx = "";
        public int maxFrameRateCVRx = 0;
        public int maxFrameRateCVTx = 0;
        public string maxResolutionCVRx = "";
        public string maxResolutionCVTx = "";
        public List<string> encoderGroups = new List<string>();
        /// <summary>
        /// Capture limits are set here and are not changed by either constructor.
        /// </summary>
        public string maxResolutionPvtxCapture = "1920_1080";
        public int maxFrameRatePvtxCapture = 60;
        public bool toggleCustomLayout = false;
        public bool uiNeedRoster = false;
        public bool enablePreLayout = false;
        public int feccOri = 0;
        public string KEY_FORCE_MEDIA_REMOTE_ADDR = "";
        /// <summary>
        /// These three config strings default to "{}", an empty JSON object, so they hold valid
        /// JSON text even when nothing is configured.
        /// </summary>
        public string RemoteSDKConfig = "{}";
        public string mediaConfig = "{}";
        public string audioConfig = "{}";
        public string LanguageType = "";
        public string SocksProxyIp = "";
        public int SocksProxyPort = 8888;
        public string SocksProxyUserName = "";
        public string SocksProxyPassword = "";
        public bool enableThumb360p = false;
        public string matrixApplicationServer = "";
        public bool enableFaceDetect = false;
        public string securityKey = "";
        public bool enableWaitingRoom = true;
        public bool enableUnmuteQuery = false;
        public bool uiNeedBulkRoster = false;
        public bool enableBulkRoster = false;
        /// <summary>
        /// Leaves every field at its initializer value, with no screen detection and no CPU check.
        /// </summary>
        public Provision() { }

        /// <summary>
        /// Steps run in a fixed order. The screen count is read first, then the CPU tier sets the
        /// CV frame rate and resolution fields, then the device type sets the Tx/Rx limits, roster
        /// and layout flags. The two stages write different fields, so their order does not change
        /// the result.
        /// </summary>
        public Provision(WinDeviceType type, CPUSpec cpuSpec)
        {

            // Replaces the default screenNum of 1 with the number of attached displays.
            updateScreenCount();


            PCPerfSpec pCPerfSpec = GetPCSpec(cpuSpec);

            // NormalSpec has no case, so the CV fields keep 0 and "". LowSpec caps only the CV
            // frame rates at 15. VeryLowSpec also caps the CV transmit resolution at "1280_720".
            switch (pCPerfSpec)
            {
                case PCPerfSpec.VeryLowSpec:
                    this.maxFrameRateCVRx = 15;
                    this.maxFrameRateCVTx = 15;
                    this.maxResolutionCVTx = "1280_720";
                    break;
                case PCPerfSpec.LowSpec:
                    this.maxFrameRateCVRx = 15;
                    this.maxFrameRateCVTx = 15;
                    break;
            }
            // BRUCE is the only branch that sets the Tx/Rx frame rates and resolutions and
            // disables the waiting room. A WinDeviceType matching no branch keeps deviceType as an
            // empty string.
            if (type == WinDeviceType.BRUCE)
            {
                this.maxFrameRateTx = 60;
                this.maxFrameRateRx = 60;
                this.maxResolutionTx = "1920_1080";
                this.maxResolutionRx = "1920_1080";
                this.deviceType = "BRUCE";
                this.maxRecvVideo = 32;
                this.displayName = "BRUCE";
                this.feccOri = 22;
                this.enableIce = false;
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
                this.enableWaitingRoom = false;
            }
            else if (type == WinDeviceType.PC_CLIENT)
            {
                // Allows the most received videos of the client branches shown (56) and the only
                // one that enables the pre-layout.
                this.deviceType = "DESK";
                this.maxRecvVideo = 56;
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
                this.enablePreLayout = true;
            }
            else if (type == WinDeviceType.DISPATCHER_CLIENT)
            {
                // Also reports "DESK" but allows only 9 received videos and switches on the bulk
                // roster UI, which no other branch sets.
                this.deviceType = "DESK";
                this.maxRecvVideo = 9;
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
                this.uiNeedBulkRoster = true;
                this.enablePreLayout = false;
            }
            else if (type == WinDeviceType.APPSDK)
            {
                // Turns off custom layout and the roster UI, leaving those to the embedding
                // application, and allows up to 10 received videos.
                this.deviceType = "DESK";
                this.maxRecvVideo = 10;
                this.toggleCustomLayout = false;
                this.uiNeedRoster = false;
            }
            else if (type == WinDeviceType.PC_ASSISTANT)
            {
                // Keeps the roster and custom layout but allows only 4 received videos.
                this.deviceType = "DESK";
                this.maxRecvVideo = 4;
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
            }
        }

        /// <summary>
        /// Public so screenNum can be refreshed after construction. The null check keeps the
        /// previous value if the screen list is unavailable.
        /// </summary>
        public void updateScreenCount()
        {
            Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            if (null != screens)
            {
                this.screenNum = screens.Length;
            }
        }

        /// <summary>
        /// Scores the CPU as logical processors times max clock speed in MHz. With fewer than 4
        /// processors the cut-off is 6000, otherwise 6400. For example, 2 × 2500 = 5000 is
        /// VeryLowSpec, 2 × 3200 = 6400 is LowSpec, 4 × 1500 = 6000 is LowSpec, and 8 × 3000 =
        /// 24000 is NormalSpec. A CPUSpec left at zeros scores 0 and is VeryLowSpec.
        /// </summary>
        private PCPerfSpec GetPCSpec(CPUSpec cpuSpec)
        {
            // The product is computed as int and then cast to uint before the comparisons.
            uint count = (uint)(cpuSpec.CPU_NumberOfLogicalProcessors * cpuSpec.CPU_MaxClockSpeed);
            if (cpuSpec.CPU_NumberOfLogicalProcessors < 4)
            {
                if (count < 6000)
                    return PCPerfSpec.VeryLowSpec;
                else
                    return PCPerfSpec.LowSpec;
            }

            if (count < 6400)
            {
                return PCPerfSpec.LowSpec;
            }

            return PCPerfSpec.NormalSpec;
        }
        /// <summary>
        /// This logger is named after the RestAPI type rather than Provision, so its entries appear
        /// under that name.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(RestAPI).Name);
    }

    /// <summary>
    /// Network test endpoint. The port is a ushort, which fits the 0–65535 port range.
    /// </summary>
    public class NetTestServer
    {
        public string name = string.Empty;
        public string ip = string.Empty;
        public ushort port = 0;

    }

    public class SitePath
    {
        public string id { get; set; }
        public string locationOfSitecode { get; set; }
        public string enterpriseOfSitecode { get; set; }
        public string nettoolserver { get; set; }
        public string displayName { get; set; }
        public string enterpriseid { get; set; }
        public string detail { get; set; }
        /// <summary>
        /// JsonIgnore keeps isAdded out of Json.NET reading and writing, so it holds only local
        /// state and starts false on every deserialized item.
        /// </summary>
        [JsonIgnore]
        public bool isAdded = false;
    }

    public class testRest
    {
        public string result;

    }
    public class Accessories
    {
        public string bypassproxy_port;
        public string retry_count;
        public string retry_duration;
    }
    /// <summary>
    /// Typed counterpart of Accessories, with the same names but bool and int values instead of
    /// strings. The zero and false defaults stand when nothing sets them.
    /// </summary>
    public class AccessoriesParse
    {
        public bool bypassproxy = false;
        public int retry_count = 0;
        public int retry_duration = 0;
    }
    public class connectionTestInfo
    {
        public testRest test;
        public Accessories accessories;
        public string addr;
        public int timeout;

        /// <summary>
        /// Excluded from Json.NET reading and writing, so it stays null after deserialization until
        /// code assigns it.
        /// </summary>
        [JsonIgnore]
        public AccessoriesParse accessoriesParse = null;
    }

    public class ErrorCodeResource
    {
        public string version = string.Empty;
        public string link = string.Empty;

    }
    /// <summary>
    /// Server configuration of service endpoints and web URLs. Besides plain strings it nests the
    /// connection tests, the net test server, the site paths and the error-code resource.
    /// </summary>
    public class ServerConfigResponse
    {
        public string serviceLine;
        public String vodBroker;
        public string vodPub;
        public String logServer;
        public String appDownload;
        public String officialSite;
        public String bbs;
        public String shopping;
        public String accessServer;
        public String vodUpload;
        public String aiUpload;
        public String albumServerPrefix;
        public String albumServerClearPrefix;
        public string stunserver;
        public string emptyAlbumImage;
        public string contentSourceServer;
        public string semanticServer;
        public String serviceNumber;
        public string vodBrokerHost;
        public string nemoPublicnemo;
        public string customerServiceNemo;
        public string yellowPageUrl;
        public string conferenceControlUrl;
        public string meetingControl;
        public string shareCenterUrl;
        public string pcclientLiveEntryUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcContactUrl;
        public string webServerUrl;
        public string clientDownloadUrl;
        public string hardwareLiveUrl;
        public string pcMeetingDetailUrl;
        public string meetingControlMemebersUrl;
        public string commandClientCurrentUrl;
        public connectionTestInfo[] connectionTest;
        public NetTestServer netTestServer;
        public List<SitePath> sitePath;
        public ErrorCodeResource errorCode;
        public string matrixApplicationServer;
        public string shortConnectUrl;
        public string deviceSettingsWebViewPrefix;
        public string commandClientPrefix;
        public string educlient;
        public string eduFolderUrl;
        public string commandClientPrefixHTTP;
        public string whiteBoard;
        public string joinEntQRCodeUrl;
        public string clientIm;
        public string displayNameSupportCharacters;
    }

    public class PathItem
    {
        public string sitePathId;
        public string provider;
        public string networkType;
    }

    public class SiteItem
    {
        public List<PathItem> pathList;
        /// <summary>
        /// Not part of the JSON, so which of pathList's sitePathIds is current has to be set
        /// locally after loading.
        /// </summary>
        [JsonIgnore]
        public string currentSitePathId;

        public string displayName { set; get; }
        public string enterpriseId { set; get; }
        public string enterpriseOfSiteCode { set; get; }
        public string locationOfSiteCode { set; get; }             // 国别码
        public string sublocationOfSiteCode { set; get; }         //new add区别于国籍
    }

    public class RouteItem
    {
        public string displayName { set; get; }
        public string currentSitePathId { set; get; }
        public string locationOfSiteCode { set; get; }
    }

    public class RouteOptionsResponse
    {
        public string currentSitePathId;
        public List<SiteItem> siteList;
    }

    public class NetToolServerResponse
    {
        public string netTestServer;
    }
    public class UserDevice
    {
        /// <summary>
        /// Each string constant equals the name of a field in this class, for example "privilege"
        /// and privilege, so lookups by these names line up with the fields.
        /// </summary>
        public const  string PRIVILEGE_FIELD = "privilege";
		public const  string USERPROFILEID_FIELD = "userProfileID";
		public const  string TYPE_FIELD = "type";
		public const  string AVATAR_FIELD = "avatar";
		public const  string NEMO_NUMBER_FIELD = "nemoNumber";
        
        public const int TYPE_APP = 1;
        public const int TYPE_NEMO = 2;
        
        public long id;
        public int type;
        public string nemoNumber;
        public long userProfileID;
        public string displayName;
        public string avatar;
        public string deviceSN;
        public string securityKey;
        public long expirationTime;
        public int privilege;
        public bool privacy;
        public string presence;
        public bool seenDevice;
        public bool isPublicNemo;
        public string enterpriseId;
        public long bindTimestamp;
        public string deviceModel;
        public string adminDisplayName;
        public long firstBindTime;
        public bool autoBound;
        public string fingerprint;
        public int subType;
        public string category;
        public string departmentId;
        public string officeDevice;
        public Config config { get; set; }
    }

    public class UserProfile
    {
        /// <summary>
        /// Equals the profilePicture member's name.
        /// </summary>
        public const string PROFILE_PICTURE_FIELD = "profilePicture";

        public long id;
        public string displayName;
        public string cellPhone;
        public string profilePicture;
        public string roundPicture;
        public bool debug;
        public bool privacy;
        public bool hasObserverPermission;
        public string email;
        public bool validate;
        public long passwordExpireTime;
        public int type;
        public long requestTimestamp;
        public string userId;
        public string countryCode;
        public long userCreateTime;
        public string identityKey;
        public string enterpriseId;
        public string departmentId;
        public string callNum;
        public string userFlag;
    }

    public class VersionResponse
    {
        public string appUrl;
        public string platform;
        public int latestVersion;
        public string releaseNote;
        public long releaseTime;
        public int minSupportVersion;
        public string versionName;
        public int versionCode;
        public int devRevision;
        public string type;
        public string md5;
    }

    /// <summary>
    /// Error body of the REST API. errorCode and the messages describe the failure, and detail adds
    /// the limit time and login-type information.
    /// </summary>
    public class RestAPIExecptionResponse
    {
        public string moreInfo;
        public string userMessage;
        public string developerMessage;
        public int errorCode;
        public RestAPIExecptionDetail detail;
    }
    public class RestAPIExecptionDetail
    {
        public long limitTime;
        /// <summary>
        /// These start as empty strings rather than null, so reads are non-null unless
        /// deserialization writes a null into them.
        /// </summary>
        public string account = string.Empty;
        public string loginType = string.Empty;
        public string needLoginType = string.Empty;
    }
}
