/*
 * Builds the addresses the client uses to reach its back-end services: REST endpoints, upload and
 * log targets, a websocket push address, and web-page links with placeholders still in them. Most
 * Uri methods join a path and a query onto mServer and pass them to httpUri, which adds an https
 * scheme and a default port when the host has none. Session values set from outside are read fresh
 * on each call, so they must be filled in before the matching URI is built. These include
 * mSecureKey, userid, deviceId, mCustomerKey, enterpriseId and the server config in mServerCofig.
 * Most methods that rely on mServerCofig return null or an empty string while it is unset. The
 * string-returning page methods leave {0}-style placeholders for callers to fill with
 * string.Format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VellaLix.Service.Types;
using log4net;
using Newtonsoft.Json;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using WinXYSDK;


namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Keeps connection and session values in mutable fields and builds each URI from their current
    /// values when it is called. The device type given to the constructor fixes the login path
    /// prefix and the deviceType query suffix, and several methods also branch on mDeviceType
    /// directly.
    /// </summary>
    public class RestUris
    {
        private static readonly ILog log = LogManager.GetLogger("RestUris");
        /// <summary>
        /// The prefixes are joined straight onto relative segments, so each ends with a slash and
        /// the segment added after it starts without one; a leading slash there would produce a
        /// double slash in the path.
        /// </summary>
        private const string mApiRestV1Prefix = "/api/rest/v1/";
        private const string mPathPrefixV1 = "/api/rest/v1/en/";
        private const string mApiRestV2Prefix = "/api/rest/v2/";
        private const string mApiRestV3Prefix = "/api/rest/v3/";
        private const string mApiRestV3EnPrefix = "/api/rest/v3/";
        /// <summary>
        /// The versioned v3 English prefix used by most device and user endpoints; the constructor
        /// also makes it the login prefix for every device type except BRUCE.
        /// </summary>
        private const string mPathPrefix = "/api/rest/v3/en/";
        private const string mConfigPrefix = "/api/rest/v3/nemo/";
        private const string mPathPrefixV4 = "/api/rest/v4/en/";
        private const string mApiRestV6Prefix = "/api/rest/v6/";
        private const string mExternalV1Prefix = "/api/rest/external/v1/";
        private const string mPageV2Prefix = "/page/api/rest/v2/";
        private const string mAuthV1Prefix = "/api/rest/iauth/v1/en/";
        private const string mAuthV5Prefix = "/api/rest/iauth/v5/en/";
        private const string mRestCssV1Prefix = "/api/rest/css/v1/";

        /// <summary>
        /// Set only in the constructor: BRUCE devices get their own v3 path and all other types
        /// reuse mPathPrefix. The QR, phone, registerAndLogin and anonymous verification-code URIs
        /// append their segments to it.
        /// </summary>
        private readonly string mLoginPathPrefix = "";
        /// <summary>
        /// Public and writable, so changing it later alters the branches in getLogin, the hand and
        /// mute URIs and others. It does not change mLoginPathPrefix or mUrlDeviceType, which the
        /// constructor has already fixed.
        /// </summary>
        public WinDeviceType mDeviceType = WinDeviceType.PC_CLIENT;

        /// <summary>
        /// Stores the latest call state for GenerateExtendMeettingQuery. Meeting-control URIs built
        /// before the first update carry no mpvc or conferenceNo parameters.
        /// </summary>
        public void UpdateCallInfo(CallStateChangedInfoManaged callInfo)
        {
            mCallInfoManaged = callInfo;
        }


        /// <summary>
        /// Port written into http hosts that carry no explicit port; httpUri reads it on every
        /// call. It stays 0 until it is set here or by SetServerAddress.
        /// </summary>
        public int HttpPort
        {
            get
            {
                return mHttpPort;
            }
            set
            {
                mHttpPort = value;
            }
        }

        public int HttpsPort
        {
            get
            {
                return mHttpsPort;
            }
            set
            {
                mHttpsPort = value;
            }
        }

        /// <summary>
        /// Classifies the running build by its version prefix. A version such as "10.3" yields
        /// "private" and one such as "3.1" yields "public". Any version whose text begins with
        /// "10", including "100", counts as private.
        /// </summary>
        private string Cloudsoftversion
        {
            get
            {
                if (VersionUtil.getSoftwareVersion().StartsWith("10"))
                {
                    return "private";
                }
                else
                {
                    return "public";
                }
            }
        }

        /// <summary>
        /// True only after SetLoginPath has stored a non-empty replacement path with the detect
        /// flag set; the token is not checked here.
        /// </summary>
        public bool isRalvozoNetTest
        {
            get
            {
                return !string.IsNullOrEmpty(mReplaceLoginPath) && withMcuDetect;
            }
        }

        /// <summary>
        /// True when SetLoginPath supplied both a non-empty path and a non-empty token; the detect
        /// flag plays no part.
        /// </summary>
        public bool isRalvozoLogin
        {
            get
            {
                return !string.IsNullOrEmpty(mReplaceLoginPath) && !string.IsNullOrEmpty(mLoginToken);
            }
        }

        /// <summary>
        /// Cleared by ResetData and read by getVersion, GetMultiConfigUri and getInvite2ClassUrl.
        /// The other enterprise URIs take the id as a parameter instead of reading this field.
        /// </summary>
        public string enterpriseId = string.Empty;
        public string model = string.Empty;// 硬件型号
        /// <summary>
        /// Used as a path segment or query value in many URIs, such as the device list, logout,
        /// album and call history. It stays 0 until assigned, so URIs built before then name user
        /// 0.
        /// </summary>
        public long userid = 0;
        /// <summary>
        /// Read by getNemoNumber, getNemoRoomConfig, getCustomizedFeatures, getFeatureProvision and
        /// getBruceResetUrl; the other device URIs take an id argument instead.
        /// </summary>
        public long deviceId = 0;
        /// <summary>
        /// Taken once from the software version when the instance is created, and sent as the
        /// version parameter of the page URLs built from mServerCofig.
        /// </summary>
        public string mH5Version = VersionUtil.getSoftwareVersion();
        /// <summary>
        /// Session key appended as securityKey to most queries. While it is empty the parameter is
        /// still sent, with an empty value.
        /// </summary>
        public string mSecureKey = "";
        public string AssistantPublicServer = string.Empty;
        public string mSdkSecurity = string.Empty;

        /// <summary>
        /// getVersion compares mServer with this host. On a match it sends the version request to
        /// ServerManager's business host instead, without enterpriseId.
        /// </summary>
        private const string selrozaServer = "media.partner.example";
        /// <summary>
        /// Server configuration assigned from outside; many URIs come straight from its fields.
        /// Methods that check it return null or an empty string while it is null. getAiUserInfo,
        /// getAiUserProfile and getVoteUrl read it without a check, so it must be set before they
        /// run.
        /// </summary>
        public ServerConfigResponse mServerCofig = null;

        /// <summary>
        /// Host used by most URIs. SetServerAddress and SetDomainServerAddress replace it, and
        /// getLogin rewrites it for dispatcher clients. mDomainServer keeps the address given to
        /// SetServerAddress even after SetDomainServerAddress changes this field.
        /// </summary>
        private string mServer = string.Empty;
        public string mDomainServer = string.Empty;

        /// <summary>
        /// Read once when the instance is created and sent as deviceSn by both QR login URIs.
        /// </summary>
        private string deviceSN = SysInfoUtil.getSystemSerial();

        /// <summary>
        /// Sent as the token parameter by GetLoginQRcodeStatus. The caller must assign it first, or
        /// the parameter goes out empty.
        /// </summary>
        public string QRloginToken = "";

        /// <summary>
        /// Set by SetCustomerKey and sent as customizedkey. Login, register, logout, version and
        /// the page templates all carry it.
        /// </summary>
        private string mCustomerKey = "";
        /// <summary>
        /// Query fragment that already starts with its ampersand, for example "&amp;deviceType=5",
        /// so it is concatenated directly after other parameters.
        /// </summary>
        private string mUrlDeviceType = "";

        private WinXYSDK.CallStateChangedInfoManaged mCallInfoManaged;

        /// <summary>
        /// BRUCE gets the bruce login prefix and deviceType 7; every other type gets mPathPrefix
        /// and deviceType 5. Example: a PC_CLIENT instance builds getQRLogin with the path
        /// "/api/rest/v3/en/iauth/qr/login".
        /// </summary>
        public RestUris(WinDeviceType deviceType)
        {
            mDeviceType = deviceType;

            if (deviceType == WinDeviceType.BRUCE)
            {
                mLoginPathPrefix = "/api/rest/v3/bruce/";
                mUrlDeviceType = "&deviceType=7";
            }
            else
            {
                mLoginPathPrefix = mPathPrefix;
                mUrlDeviceType = "&deviceType=5";
            }
        }
        // 清除登录后返回的信息
        public void ResetData()
        {
            // Only enterpriseId is cleared; userid, deviceId, both keys and the server config keep
            // their values.
            enterpriseId = string.Empty;
        }
        /// <summary>
        /// Replaces the fragment verbatim, and it is concatenated raw, so the new value must begin
        /// with "&amp;". deviceType() still answers from mDeviceType, so the two can disagree after
        /// this call.
        /// </summary>
        public void setUrlDeviceType(string deviceType)
        {
            mUrlDeviceType = deviceType;
        }

        /// <summary>
        /// Returns 7 for BRUCE and 5 otherwise, the same numbers the constructor puts in
        /// mUrlDeviceType.
        /// </summary>
        public int deviceType()
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return 7;
            }
            else
            {
                return 5;
            }
        }

        private int mHttpPort = 0;
        private int mHttpsPort = 0;

        /// <summary>
        /// Turns a host and a path into a full Uri. A host without "//" counts as bare: it gets
        /// mHttpsPort when it has no colon, and it is always sent over https. A host with a scheme
        /// is parsed by UriBuilder and gets the port for its scheme only when no colon follows the
        /// "//". The query is joined last, before the result goes to ResourceHelper.CreateUri.
        /// </summary>
        private Uri httpUri(string host, string path, string query = null, string fragment = null)
        {
            string urlStr = string.Empty;
            if (host.IndexOf("//") == -1)
            {
                if (host.IndexOf(":") == -1)
                {
                    host = host + ":" + mHttpsPort;
                }
                urlStr = "https://" + host + path;
            }
            else
            {
                int scheme = host.IndexOf("//");
                UriBuilder builder = new UriBuilder(host + path);
                if (host.IndexOf(":", scheme) == -1)
                {
                    if (builder.Scheme == "https"){
                        builder.Port = mHttpsPort;
                    }
                    else if (builder.Scheme == "http"){
                        builder.Port = mHttpPort;
                    }
                }
                urlStr = builder.Uri.ToString();
            }
            // Null and empty queries add nothing. Many callers put their query inside the path and
            // pass "", and they rely on this. Example: path "/x?a=1" with query "b=2" gives
            // "/x?a=1&b=2", joined with "&" because a "?" is already present.
            if (query != null && query != "")
            {
                if (urlStr.Contains("?"))
                {
                    urlStr = urlStr + "&" + query;
                }
                else
                {
                    urlStr = urlStr + "?" + query;
                }
            }
            return ResourceHelper.CreateUri(urlStr);
        }


        /// <summary>
        /// Copies the host and both ports from the record, and also stores the record itself as
        /// ServerAddress. Later reads of that property return this same object, not one rebuilt
        /// from the fields.
        /// </summary>
        public void SetServerAddress(DBAddressInfo info)
        {
            log.Info("SetServerAddress : " + JsonUtil.toJson(info));
            mServer = info.mServerAddress;
            mDomainServer = info.mServerAddress;
            mHttpPort = info.mHttpPort;
            mHttpsPort = info.mHttpsPort;

            ServerAddress = info;
        }

        /// <summary>
        /// Changes only the host used for URIs; the ports, mDomainServer and the ServerAddress
        /// object are left as they were.
        /// </summary>
        public void SetDomainServerAddress(string addr)
        {
            log.Info("SetDomainServerAddress : " + addr);
            mServer = addr;
        }

        private DBAddressInfo address;
        /// <summary>
        /// If nothing has been assigned, the first read builds the value from the current host and
        /// ports. Once built or assigned, it does not follow later changes to mServer or the ports.
        /// </summary>
        public DBAddressInfo ServerAddress
        {
            get
            {
                if (address == null)
                {
                    address = new DBAddressInfo()
                    {
                        mServerAddress = mServer,
                        mHttpPort = mHttpPort,
                        mHttpsPort = mHttpsPort,
                    };
                }
                return address;
            }
            set
            {
                address = value;
            }
        }
        public void SetCustomerKey(string customerKey)
        {
            mCustomerKey = customerKey;
        }
        /// <summary>
        /// Websocket address built as text on accessServer, bypassing httpUri, so no scheme or port
        /// is added. Example with key "k", sigVersion "2" and userid 9 on a PC client: accessServer
        /// plus "/websocket/message?securityKey=k&amp;sigver=2&amp;userId=9&amp;deviceType=5".
        /// Returns null until mServerCofig is set.
        /// </summary>
        public Uri getPushServerUri(string sigVersion="")
        {
            if ( null == mServerCofig )
            {
                return null;
            }
            string extra = string.Format("securityKey={0}&sigver={1}&userId={2}", mSecureKey, sigVersion, userid) + mUrlDeviceType;
            string url = mServerCofig.accessServer + "/websocket/message?" + extra;
            return ResourceHelper.CreateUri(url);
        }

        /// <summary>
        /// Same websocket endpoint, keyed only by the device serial, with no security key or
        /// device-type suffix; returns null without a server config.
        /// </summary>
        public Uri getWaitActivate(string deviceSn)
        {
            if (null == mServerCofig) return null;
            string extra = string.Format("deviceSn={0}", deviceSn);
            string url = mServerCofig.accessServer + "/websocket/message?" + extra;
            return ResourceHelper.CreateUri(url);
        }

        /// <summary>
        /// The device config, UI customization and client customization URIs all add
        /// mUrlDeviceType. getCustomConfigUri keys the request on mCustomerKey rather than the
        /// security key.
        /// </summary>
        public Uri getDeviceConfigUri(long deviceId)
        {
            string path = string.Format(mPathPrefix + "device/{0}/configs", deviceId);
            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, query);
        }

        public Uri getUICustomization(long deviceId)
        {
            string path = string.Format(mPathPrefix + "devices/{0}/uicustomization", deviceId);
            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, query);
        }

        public Uri getCustomConfigUri(long deviceId)
        {
            string path = string.Format(mPathPrefix + "clientcustomization", deviceId);
            string query = string.Format("customizedkey={0}", mCustomerKey) + mUrlDeviceType;
            return httpUri(mServer, path, query);
        }
        /// <summary>
        /// Builds a per-device, per-user config path from its two arguments, with only the security
        /// key as query and no device-type suffix.
        /// </summary>
        public Uri getUserObserverPermission(long deviceId, long userId)
        {
            string path = string.Format(mPathPrefix + "nemo/{0}/user/{1}/config", deviceId, userId);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }
        public Uri GetUploadProfilePicture()
        {
            string path = string.Format(mPathPrefix + "profilePicture/" + userid);
            string query = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, query);
        }

        public Uri getUpdateNemoStatus()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "nemostatus", extra);
        }

        /// <summary>
        /// Reads the deviceId field rather than an argument, and sends deviceType=7 as a fixed
        /// literal whatever mDeviceType is.
        /// </summary>
        public Uri getNemoNumber()
        {
            string path = string.Format(mPathPrefix + "device/{0}/nemo_number", deviceId);
            string query = string.Format("securityKey={0}&deviceType=7", mSecureKey);
            return httpUri(mServer, path, query);
        }

        public Uri getUnbind(long deviceId, string deviceSn)
        {
            string path = string.Format(mPathPrefix + "nemo/{0}/unbindItself", deviceId);
            string query = string.Format("deviceSn={0}&&securityKey={1}", deviceSn, mSecureKey);
            return httpUri(mServer, path, query);
        }

        public Uri getCommonConfig()
        {
            string extra = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "getServerConfig", extra);
        }

        /// <summary>
        /// The three clientConfg URIs use a path outside mPathPrefix. The user variant takes userid
        /// from its field, the device variant takes deviceId, and the default variant sends only
        /// configName.
        /// </summary>
        public Uri getUserConfig()
        {
            string extra = string.Format("userId={0}&securityKey={1}", userid, mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getUserServerConfig", extra);
        }

        public Uri getDefaultServerConfig(string configName)
        {
            string extra = "configName=" + configName;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getDefaultServerConfig", extra);
        }

        public Uri getNemoRoomConfig()
        {
            string extra = string.Format("deviceId={0}&securityKey={1}", deviceId, mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getDeviceServerConfig", extra);
        }

        public Uri getAnonymousLoginUrl()
        {
            return httpUri(mServer, mPathPrefix + "anonymous/login");
        }

        /// <summary>
        /// True only when mServer equals the zone host exactly; a scheme or port stored in mServer
        /// makes the comparison fail.
        /// </summary>
        public bool IsNeedQueryZoneDomain()
        {
            if (mServer == "zone.videovendor.example")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the login endpoint from mDeviceType. BRUCE uses its own prefix with loginv2,
        /// dispatcher clients use loginwithauth, PC_ASSISTANT uses the education login, and every
        /// other type uses the v5 auth login, with encryptLogin choosing the encrypt variant. Only
        /// that last branch sends customizedkey.
        /// </summary>
        public Uri getLogin(bool encryptLogin = false)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return httpUri(mServer, mLoginPathPrefix + "loginv2");
            }
            else if (mDeviceType == WinDeviceType.DISPATCHER_CLIENT)
            {
                // This overwrites mServer itself. Once a dispatcher login URI has been built,
                // every later URI also targets the cloud host, not only this one.
                if (mServer == "zone.videovendor.example" || mServer == "dev.videovendor.example")
                {
                    mServer = "cloud.videovendor.example";
                }
                return httpUri(mServer, mPathPrefix + "loginwithauth");

            }
            else if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                return httpUri(mServer, mApiRestV1Prefix + "education/login");
            }
            else
            {
                return encryptLogin ? httpUri(mServer, mAuthV5Prefix + "encrypt/login", "customizedkey=" + mCustomerKey) : httpUri(mServer, mAuthV5Prefix + "login", "customizedkey=" + mCustomerKey);
            }
        }

        public Uri getDefaultSite(string callUrl)
        {

            string path = "/api/rest/v3/en/auto/netToolServer";
            string extra = "securityKey=" + mSecureKey + "&callUrl=" + callUrl;
            return httpUri(mServer, path, extra);
        }

        public Uri getcloudMeetingNum(string meetingNum)
        {
            string path = "/api/rest/v3/en/buffet/room/cloudMeetingNum";
            string extra = "meetingNum=" + meetingNum + "&securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }

        public Uri getCloudMeetingResource(string meetingnumber)
        {
            string path = "/api/rest/v1/charge/ent-to-user/" + meetingnumber + "/resource/session";
            return httpUri(mServer, path);
        }

        public Uri getSlienceSignFinishUrl(string checkInId, string deviceId)
        {
            string path = "/api/rest/v1/en//vote/sign/faceScanEnd";
            string extra = "checkInId=" + checkInId + "&deviceId=" + deviceId;
            return httpUri(mServer, path, extra);
        }

        public Uri getSoftSignUri()
        {
            string path = "/api/rest/v1/en/vote/sign";
            return httpUri(mServer, path, "");
        }
        /// <summary>
        /// Both soft-device URIs use the v3 prefix without the en segment and send no query.
        /// </summary>
        public Uri getBruceTouchLogin()
        {
            return httpUri(mServer, mApiRestV3Prefix + "bruce/soft/login");
        }

        public Uri getBruceTouchLicenseActive()
        {
            return httpUri(mServer, mApiRestV3Prefix + "bruce/soft/activation");
        }
        /// <summary>
        /// mUrlDeviceType sits right after the version value and relies on its leading ampersand.
        /// Example: version 3.1 on a PC gives "version=3.1&amp;deviceType=5&amp;businessType=…".
        /// </summary>
        public Uri getVoteCallbackUrl(int busiType, string action)
        {
            return httpUri(mServer, "/api/rest/vote/v1/business/dataCallback", string.Format("version={0}{1}&businessType={2}&action={3}", VersionUtil.getSoftwareVersion(), mUrlDeviceType, busiType, action));
        }
        public Uri GetNemoRoomDeviceInfo(string id)
        {
            return httpUri(mServer, mPathPrefix + "nemo/" + id, "securityKey=" + mSecureKey);
        }

        public Uri getLogout()
        {
            string path = string.Format("/api/rest/v3/en/{0}/logout", userid);
            string query = string.Format("securityKey={0}&customizedkey={1}", mSecureKey, mCustomerKey);
            return httpUri(mServer, path, query);
        }

        public Uri getDevicesList()
        {
            string extra;
            extra = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            var path = string.Format("{0}user/{1}/nemos", mPathPrefix, userid.ToString());
            return httpUri(mServer, path, extra);
        }


        /// <summary>
        /// The default uid of -1 means the current userid; any other value, including 0, is used as
        /// given. PC clients also ask for every room with &amp;all=true.
        /// </summary>
        public Uri getCloudMettingRoomsList(int uid = -1)
        {
            string extra = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType + (mDeviceType == WinDeviceType.PC_CLIENT ? "&all=true" : string.Empty);
            var path = string.Format("{0}user/{1}/cloudMeetingRooms", mPathPrefix, uid == -1 ? userid.ToString() : uid.ToString());
            return httpUri(mServer, path, extra);
        }

        public Uri getCloudMettingRoomConfig(string number)
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            var path = string.Format("{0}cloudMeetingRooms/number/{1}", mPathPrefix, number);
            return httpUri(mServer, path, extra);
        }

        public Uri getRemoteBindCode(string deviceSn)
        {
            string extra = string.Format("deviceSn={0}", deviceSn);
            return httpUri(mServer, mPathPrefix + "bindCode", extra);
        }

        public Uri getCycleCallNotification()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            var path = string.Format("{0}circleofnemo/{1}/callNotification", mPathPrefix, userid);
            return httpUri(mServer, path, extra);
        }

        public Uri getCircleOfNemo(string nemoId)
        {
            string path = string.Format("{0}circleofnemo/{1}", mPathPrefix, nemoId);
            string query = string.Format("securityKey={0}", mSecureKey);

            return httpUri(mServer, path, query);
        }

        public Uri getErrorCodeUrl()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/css/errorCode", extra);
        }

        public Uri getCustomizedFeatures()
        {
            string path = string.Format("/api/rest/v3/nemo/{0}/customizedfeatures", deviceId);
            string query = string.Format("securityKey={0}&softVersion={1}", mSecureKey, VersionUtil.getSoftwareVersion());
            return httpUri(mServer, path, query);
        }

        public Uri getPortExpire(string deviceSN)
        {
            string path = string.Format(mPathPrefixV1 + "bill/device/{0}/access/left-time", deviceSN);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// Sends the software version, the model field and fixed hardVersion and os values, plus
        /// the device-type suffix. model stays empty until it is assigned.
        /// </summary>
        public Uri getFeatureProvision()
        {
            string path = string.Format("/api/rest/v3/nemo/{0}/nemoconfig", deviceId);
            string query = string.Format("securityKey={0}&softVersion={1}&hardVersion={2}&model={3}&os={4}", mSecureKey, VersionUtil.getSoftwareVersion(), "1.0.1", model, "Windows") + mUrlDeviceType;
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The host is matrixApplicationServer from mServerCofig, read without a null check, so the
        /// config must already be loaded.
        /// </summary>
        public Uri getAiUserInfo()
        {
            string path = "/ai/face/user-info";
            return httpUri(mServerCofig.matrixApplicationServer, path);
        }

        /// <summary>
        /// The query is written into the path, and no query argument is passed, so httpUri appends
        /// nothing more.
        /// </summary>
        public Uri getAiUserProfile(int uid)
        {
            string path = string.Format("/ai/face/v2/tourUserDetail?userId={0}&securityKey={1}", uid, mSecureKey);
            return httpUri(mServerCofig.matrixApplicationServer, path);
        }

        /// <summary>
        /// The config's log server is used as a host through httpUri, so the scheme and port rules
        /// apply. getCrashUpload, by contrast, joins that host as plain text. Returns null without
        /// a config.
        /// </summary>
        public Uri getDebugLogUpload()
        {
            if (null == mServerCofig) return null;
            string extra = "securityKey=" + mSecureKey;
            string url = mServerCofig.logServer;
            return httpUri(url, mPathPrefix + "debugLogUpload", extra);
        }
        public Uri GetStandardLogUri()
        {
            if (null == mServerCofig) return null;
            string extra = "securityKey=" + mSecureKey;
            string url = mServerCofig.logServer;
            return httpUri(url, "/api/rest/v1/log/standardLog", extra);
        }

        public Uri getAlbumOfNemo()
        {
            string path = string.Format(mPathPrefix + "album/records/{0}", userid);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        public Uri getVodMetadataOfNemo()
        {
            string path = string.Format(mPathPrefix + "favorites/{0}", userid);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }
        public Uri getAlbumItem(string item_key)
        {
            string path = string.Format(mPathPrefix + "albumitem/{0}", item_key);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        public Uri getRealtimePicture()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "nemoPicture", extra);
        }
        /// <summary>
        /// With a config, the URL is built as text from logServer and handed straight to
        /// ResourceHelper.CreateUri, so no port is inserted. Without a config it falls back to
        /// mServer through httpUri.
        /// </summary>
        public Uri getCrashUpload()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            if (null != mServerCofig)
            {
                string url = mServerCofig.logServer + "/api/rest/v3/en/crashLogUpload?" + extra;
                return ResourceHelper.CreateUri(url);
            }
            else
                return httpUri(mServer, mPathPrefix + "crashLogUpload", extra);
        }
        /// <summary>
        /// Same pattern as getCrashUpload, with vodUpload as the configured host and mServer as the
        /// fallback.
        /// </summary>
        public Uri getUploadRecordingFile()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            if (null != mServerCofig)
            {
                string url = mServerCofig.vodUpload + "/api/rest/v3/en/upload?" + extra;
                return ResourceHelper.CreateUri(url);
            }
            else
                return httpUri(mServer, mPathPrefix + "upload", extra);
        }
        /// <summary>
        /// Same pattern with aiUpload; the path here has no version prefix in either branch.
        /// </summary>
        public Uri getAIFeatureUploadUri()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            if (null != mServerCofig)
            {
                string url = mServerCofig.aiUpload + "/ai/v2/upload?" + extra;
                return ResourceHelper.CreateUri(url);
            }
            else
                return httpUri(mServer, "/ai/v2/upload", extra);
        }

        /// <summary>
        /// Returns an empty string, not null, when no config is loaded; getAlbumClearUriPrefix
        /// returns null in that case.
        /// </summary>
        public string getDebuglogServer()
        {
            if (null != mServerCofig)
            {
                return mServerCofig.logServer;
            }
            return "";
        }

        public string getAlbumClearUriPrefix()
        {
            if (null != mServerCofig)
            {
                return mServerCofig.albumServerClearPrefix;
            }
            return null;
        }

        /// <summary>
        /// BRUCE devices send queryStr as sn. Other types send customizedkey, and also enterpriseId
        /// unless mServer is the selrozaServer host; in that case the request goes to the business
        /// host. queryStr is read only in the BRUCE branch.
        /// </summary>
        public Uri getVersion(string platform,string queryStr)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type="+ ServerManager.GetManager().UpgradeType + "&sn=" + queryStr);
            }
            else
            {
                if ( mServer.Equals(selrozaServer))
                {
                    return httpUri(ServerManager.GetManager().GetBusinessHost(), "/api/rest/version", "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey);
                }
                return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey+"&enterpriseId=" + enterpriseId);
            }
        }

        public Uri getScheduledEvents(long startTime, int queryDays)
        {
            return httpUri(mServer, "/api/rest/v1/scheduledevents/getEventsByDay", string.Format("securityKey={0}&startTime={1}&queryDays={2}", mSecureKey, startTime, queryDays));
        }

        /// <summary>
        /// Uses the secureKey argument, not the mSecureKey field.
        /// </summary>
        public Uri getVodThumbnailUri(string fileName, long fileId, string secureKey)
        {
            string extra = string.Format("fileName={0}&fileId={1}&securityKey={2}", fileName, fileId, secureKey);
            return httpUri(mServer, mPathPrefix + "thumbnail", extra);
        }

        /// <summary>
        /// Built as text on vodBrokerHost without httpUri; returns null without a config.
        /// </summary>
        public Uri getVodPlayUrl(string cryptoKey, long fid)
        {
            if (null == mServerCofig) return null;
            string extra = string.Format("fid={0}&cryptoKey={1}&securityKey={2}", fid, cryptoKey, mSecureKey);
            return ResourceHelper.CreateUri(mServerCofig.vodBrokerHost + "/vod/v3/en/play.link?" + extra);
        }

        /// <summary>
        /// Sends the province and city as Base64 of their UTF-8 bytes. Only "+" and "=" are
        /// percent-escaped afterwards, and "/" is left as it is. Example: an encoding of "ab+c=" is
        /// sent as "ab%2Bc%3d".
        /// </summary>
        public Uri getPhoneAreaCode(string province, string city)
        {
            string provinceBase64 = null;
            // A null name makes GetBytes throw. The catch writes the error to the console, and the
            // name is then sent as an empty value instead of failing the call.
            try
            {
                provinceBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(province), Base64FormattingOptions.None);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Write(ex.StackTrace);
            }

            if (provinceBase64 != null)
            {
                provinceBase64 = provinceBase64.Replace("+", "%2B");
                provinceBase64 = provinceBase64.Replace("=", "%3d");
            }
            else
            {
                provinceBase64 = "";
            }

            string cityBase64 = null;
            try
            {
                cityBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(city), Base64FormattingOptions.None);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Write(ex.StackTrace);
            }

            if (cityBase64 != null)
            {
                cityBase64 = cityBase64.Replace("+", "%2B");
                cityBase64 = cityBase64.Replace("=", "%3d");
            }else
            {
                cityBase64 = "";
            }

            string extra = string.Format("securityKey={0}&provincename={1}&cityname={2}", mSecureKey, provinceBase64, cityBase64);
            return httpUri(mServer, mApiRestV3Prefix + "en/cityinfo/areacode", extra);
        }

        public Uri getPhoneAvailableTime()
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mApiRestV3Prefix + "en/pstn/availabletime", extra);
        }

        public Uri getNemoInfo(string nemoNumber)
        {
            string path = string.Format(mApiRestV3Prefix + "en/nemo_number/{0}", nemoNumber);
            string extra = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, extra);
        }

        public Uri getContactInfo(string phoneNumber)
        {
            string extra = string.Format("phone={0}&securityKey={1}", phoneNumber, mSecureKey);
            return httpUri(mServer, mApiRestV3Prefix + "en/users/query", extra);
        }

        public Uri getAnonymousCallUriInfo(string shareCode)
        {
            string extra = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, mApiRestV3Prefix + "en/meetingrooms/" + shareCode + "/callUrlInfo", extra);
        }

        /// <summary>
        /// Uses the v4 prefix with a fixed version=v4. getRemoteUriInfo hits the same endpoint
        /// without the device-type suffix.
        /// </summary>
        public Uri getIncomingCallUriInfo(string callUrl)
        {
            string extra = string.Format("securityKey={0}&callUrl={1}&version=v4", mSecureKey, callUrl) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", extra);
        }

        public Uri getCallUriInfoWithUserId(string UserId)
        {
            string extra = string.Format("securityKey={0}", mSecureKey);
            var path = mApiRestV3Prefix + "en/" + "user/" + UserId + "/meetingroom/callurl";
            return httpUri(mServer, path, extra);
        }

        public Uri getCallUriInfo(string inputNumber, string areaCode)
        {
            string extra = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode);
            return httpUri(mServer, mPathPrefixV4 + "callUrlInfoV2", extra);
        }

        public Uri getSDKCallUriInfo(string inputNumber, string areaCode)
        {
            string extra = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode) + mUrlDeviceType;
            return httpUri(mServer, mApiRestV3Prefix + "en/sdk/callUrlInfo", extra);
        }

        /// <summary>
        /// areaCode is always sent empty here, and no device-type suffix is added.
        /// </summary>
        public Uri getSDKCallUriInfoV2(string inputNumber, string extId)
        {
            string extra = string.Format("securityKey={0}&number={1}&areaCode={2}&extId={3}", mSecureKey, inputNumber, "", extId);
            return httpUri(mServer, mApiRestV3Prefix + "en/sdk/callUrlInfoV2", extra);
        }

        public Uri getRemoteUriInfo(string uri)
        {
            string extra = string.Format("securityKey={0}&callUrl={1}", mSecureKey, uri);
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", extra);
        }

        /// <summary>
        /// These three content URIs are plain text joins on hosts from the config, with no query;
        /// they return null until the config is loaded.
        /// </summary>
        public Uri getSemanticsUnderstandUri()
        {
            if (null == mServerCofig) return null;
            return ResourceHelper.CreateUri(mServerCofig.semanticServer + "/semantics/rest/v1/understand");
        }

        public Uri getContentSourceQueryUri()
        {
            if (null == mServerCofig) return null;
            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/query");
        }

        public Uri getContentSourceQuerySizeUri()
        {
            if (null == mServerCofig) return null;
            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/querySize");
        }

        public Uri getEnterpriseMode(string deviceSN)
        {
            string extra = string.Format("nemoSN={0}", deviceSN);
            return httpUri(mServer, "/api/rest/enterprisenemos", extra);
        }

        public Uri getNemoUseMode(string deviceSN, string profileId)
        {
            string path = string.Format(mPathPrefix + "enterprisenemos/{0}", deviceSN);
            string extra = string.Format("profileId={0}&securityKey={1}", profileId, mSecureKey);
            return httpUri(mServer, path, extra);
        }

        /// <summary>
        /// Both branches use the same path; BRUCE only adds deviceType=7.
        /// </summary>
        public Uri getValidatePwd()
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v3/en/cloudmeeting/validation";
                string extra = string.Format("securityKey={0}&deviceType={1}", mSecureKey,"7");
                return httpUri(mServer, path, extra);
            }
            else
            {
                string path = "/api/rest/v3/en/cloudmeeting/validation";
                string extra = string.Format("securityKey={0}", mSecureKey);
                return httpUri(mServer, path, extra);
            }

        }
        /// <summary>
        /// Builds extra meeting parameters from the call info stored by UpdateCallInfo. commonStr
        /// is parsed as a JSON string map, and an "mpvc" entry adds &amp;mpvc=; a non-empty
        /// vcnumber adds &amp;conferenceNo=. Example: commonStr {"mpvc":"1"} with vcnumber "900"
        /// gives "&amp;mpvc=1&amp;conferenceNo=900". With no call info the result is empty.
        /// </summary>
        private string GenerateExtendMeettingQuery()
        {
            string extendQuery = string.Empty;
            string mpvcStr = "";
            string vcnumberStr = "";
            if (null != mCallInfoManaged)
            {
                Dictionary<string, string> extTagDictionary = JsonUtil.toObject<Dictionary<string, string>>(mCallInfoManaged.commonStr);
                if (extTagDictionary != null && extTagDictionary.ContainsKey("mpvc"))
                {
                    mpvcStr = extTagDictionary["mpvc"];
                    extendQuery = extendQuery + "&mpvc=" + mpvcStr;
                }
                if(!string.IsNullOrEmpty(mCallInfoManaged.vcnumber))
                {
                    vcnumberStr = mCallInfoManaged.vcnumber;
                    extendQuery = extendQuery + "&conferenceNo=" + vcnumberStr;
                }
            }
            return extendQuery;
        }


        /// <summary>
        /// Returns a template, not a finished URL. Callers must put the conference number in {0}
        /// and the meeting id in {1} using string.Format. An empty string means the config or its
        /// meetingControl entry is missing.
        /// </summary>
        public string getMeetingControlUrl()
        {
            if (mServerCofig != null && mServerCofig.meetingControl != null && mServerCofig.meetingControl.Length > 0)
            {
                string extra = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                return mServerCofig.meetingControl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + extra;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same template shape as getMeetingControlUrl, built on the members-page entry of the
        /// config.
        /// </summary>
        public string getParticipantControlUrl(){
            if (mServerCofig != null && mServerCofig.meetingControlMemebersUrl != null && mServerCofig.meetingControlMemebersUrl.Length > 0)
            {
                string extra = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                return mServerCofig.meetingControlMemebersUrl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + extra;
            }
            return string.Empty;
        }

        /// <summary>
        /// Produced only when the config has a share-center entry. Custom apps then swap in
        /// ServerManager's folder URL as the base, and {0} is left for the caller's own query text.
        /// </summary>
        public string getShareCenterUrl()
        {
            if (mServerCofig != null && mServerCofig.shareCenterUrl != null && mServerCofig.shareCenterUrl.Length > 0)
            {
                string extra = string.Format("&version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                string url = mServerCofig.shareCenterUrl;
                if (ServerManager.IsCustomApp())
                {
                    url = ServerManager.GetManager().MyFolderUrl;
                }
                return url + "?{0}&platform=pc&" + extra;
            }
            return string.Empty;
        }

        /// <summary>
        /// The h parameter carries webServerUrl, or contentSourceServer when that is empty. This
        /// URL needs no formatting, unlike getNemoLiveInfoUrl.
        /// </summary>
        public string getNemoLiveListUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                              return mServerCofig.pcclientLiveEntryUrl + "list?uid=" + userid + "&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl)
                                        + "&securityKey=" + mSecureKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// {0} comes directly after "control", so the caller supplies whatever separator and
        /// parameters follow; h is chosen as in getNemoLiveListUrl.
        /// </summary>
        public string getNemoLiveInfoUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return mServerCofig.pcclientLiveEntryUrl + "control{0}&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl)
                                        + "&securityKey=" + mSecureKey;
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns only the manage template, with no version or key parameters.
        /// </summary>
        public string getHostLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return mServerCofig.pcclientLiveEntryUrl + "manage{0}";
            }
            return string.Empty;
        }

        /// <summary>
        /// Custom apps replace the base with ServerManager's schedule URL, but only when
        /// pcScheduledMeetingUrl itself is non-empty. The caller fills {0}, which sits right before
        /// &amp;version.
        /// </summary>
        public string getScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcScheduledMeetingUrl != null && mServerCofig.pcScheduledMeetingUrl.Length > 0)
            {
                string url = mServerCofig.pcScheduledMeetingUrl;
                if (ServerManager.IsCustomApp())
                {
                    url = ServerManager.GetManager().ScheduleMeetingUrl;
                }
                return url + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// The edit, join, invite, host, live-edit, calendar and detail templates share one shape:
        /// a base from the config, {0} for the caller, then version, securityKey and customizedkey.
        /// </summary>
        public string getEditScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditScheduledMeetingUrl != null && mServerCofig.pcEditScheduledMeetingUrl.Length > 0)
            {
                return mServerCofig.pcEditScheduledMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getJoinMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcJoinMeetingUrl != null && mServerCofig.pcJoinMeetingUrl.Length > 0)
            {
                return mServerCofig.pcJoinMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getInviteMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcInviteMeetingUrl != null && mServerCofig.pcInviteMeetingUrl.Length > 0)
            {
                return mServerCofig.pcInviteMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }
        public string getHostMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcHostMeetingUrl != null && mServerCofig.pcHostMeetingUrl.Length > 0)
            {
                return mServerCofig.pcHostMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getEditLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditLiveUrl != null && mServerCofig.pcEditLiveUrl.Length > 0)
            {
                return mServerCofig.pcEditLiveUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getMyCalendarUrl()
        {
            if (mServerCofig != null && mServerCofig.pcCalendarUrl != null && mServerCofig.pcCalendarUrl.Length > 0)
            {
                return mServerCofig.pcCalendarUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// Puts "?" before the caller's {0} and adds the h host, chosen as in getNemoLiveListUrl.
        /// </summary>
        public string getContactUrl()
        {
            if (mServerCofig != null && mServerCofig.pcContactUrl != null && mServerCofig.pcContactUrl.Length > 0)
            {
                return mServerCofig.pcContactUrl + "?{0}" + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds a trailing slash to the stored config value itself. The change stays in
        /// mServerCofig, so later calls find the slash already there. Example: a value ending in
        /// "/cmd" becomes ".../cmd/".
        /// </summary>
        public string getDispatchUrl()
        {
            if (mServerCofig != null && mServerCofig.commandClientCurrentUrl != null && mServerCofig.commandClientCurrentUrl.Length > 0)
            {
                if (mServerCofig.commandClientCurrentUrl[mServerCofig.commandClientCurrentUrl.Length - 1] != '/')
                {
                    mServerCofig.commandClientCurrentUrl += "/";
                }
                return mServerCofig.commandClientCurrentUrl;
            }
            return string.Empty;
        }

        public string getMeetingDetailUrl()
        {
            if (mServerCofig != null && mServerCofig.pcMeetingDetailUrl != null && mServerCofig.pcMeetingDetailUrl.Length > 0)
            {
                return mServerCofig.pcMeetingDetailUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }


        /// <summary>
        /// displayName is form-encoded with HttpUtility.UrlEncode, so a space becomes "+". extId
        /// and extUserId are inserted as given, and externalUserId appears only when extUserId is
        /// non-empty. The whole query travels in the path, with an empty query argument.
        /// </summary>
        public Uri getSDKUser(string extId, string displayName, string extUserId)
        {
            string path = "/api/rest/v3/en/sdk/user?extId={0}&displayName={1}";
            string extra = string.Format(path, extId, System.Web.HttpUtility.UrlEncode(displayName));
            if (extUserId != null && extUserId.Length > 0)
            {
                extra += "&externalUserId=" + extUserId;
            }
            return httpUri(mServer, extra, "");
        }

        public Uri getSDKConference(string extId)
        {
            string path = "/api/rest/v3/en/sdk/conference?extId={0}";
            string extra = string.Format(path, extId);
            return httpUri(mServer, extra, "");
        }

        public Uri getSDKLogin(string extId)
        {
            string path = "/api/rest/v3/en/sdk/login?extId={0}";
            string extra = string.Format(path, extId);
            return httpUri(mServer, extra, "");
        }


        public Uri getSDKLogout()
        {
            string path = "/api/rest/v3/en/sdk/{0}/logout?securityKey={1}&customizedkey={2}";
            string extra = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, extra, "");
        }

        public Uri getSDKLoginSN(string extId)
        {
            string path = "/api/rest/v3/en/sdk/license/login?extId={0}";
            string extra = string.Format(path, extId);
            return httpUri(mServer, extra, "");
        }

        public Uri getSDKActivateSN()
        {
            string path = "/api/rest/v3/en/sdk/license/activation";
            return httpUri(mServer, path, "");
        }


        public Uri getSetDisplayNameUrl()
        {
            string path = "/api/rest/v3/en/userDevice?securityKey={0}";
            string extra = string.Format(path, mSecureKey);
            return httpUri(mServer, extra, "");
        }

        public Uri getSetDisplayNameUserprofileUrl()
        {
            string path = "/api/rest/v3/en/userprofile/?securityKey={0}";
            string extra = string.Format(path, mSecureKey);
            return httpUri(mServer, extra, "");
        }

        public Uri getEnterContactUrl()
        {
            string path = "/api/rest/v3/en/buffet/contacts3?securityKey={0}&type={1}";
            string extra = string.Format(path, mSecureKey, "5");
            return httpUri(mServer, extra, "");
        }

        public Uri getShareConference(string mConferenceNumber)
        {
            string path = "/api/rest/v3/en/page/client/shareConference/infomation";
            string extra = string.Format("securityKey={0}&conferenceNumber={1}", mSecureKey, mConferenceNumber);
            return httpUri(mServer, path, extra);
        }

        // "/api/rest/v2/page/handup","POST"; meetingId ,di
        // "/api/rest/v2/page/handdown","POST"; meetingId ,di
        // "/api/rest/v2/page/mute","POST";   meetingId ,di
        public Uri getHandsUpUrl(string meetingId)
        {
            // BRUCE devices identify as userid@BRUCE and add deviceType=7; others identify as
            // userid@DESK. The meeting parameters from GenerateExtendMeettingQuery are joined onto
            // the template before formatting. Example: meetingId "m" and userid 9 on a PC give
            // "meetingId=m&di=9@DESK&securityKey=…".
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                String handupPath = "/api/rest/v2/page/handup?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                string path = string.Format(handupPath, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, path, "");
            }
            else
            {
                String handupPath = "/api/rest/v2/page/handup?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                string path = string.Format(handupPath, meetingId, userid, mSecureKey);
                return httpUri(mServer, path, "");
            }
        }

        public Uri getHandsDownUrl(string meetingId)
        {
            // Same di and device-type rules as getHandsUpUrl, aimed at the hand-down endpoint.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                String handdownPath = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                string path = string.Format(handdownPath, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, path, "");
            }
            else
            {
                String handdownPath = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                string path = string.Format(handdownPath, meetingId, userid, mSecureKey);
                return httpUri(mServer, path, "");
            }
        }

        public Uri getEndSpeakingUrl(string meetingId)
        {
            // Same di and device-type rules again, aimed at the mute endpoint.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                String mutePath = "/api/rest/v2/page/mute?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                string path = string.Format(mutePath, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, path, "");
            }
            else
            {
                String mutePath = "/api/rest/v2/page/mute?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery();
                string path = string.Format(mutePath, meetingId, userid, mSecureKey);
                return httpUri(mServer, path, "");
            }
        }

        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            // The BRUCE branch differs only by deviceType=7. The query lives inside the path, so
            // httpUri receives an empty query.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                String recordPath = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}&deviceType={2}";
                string path = string.Format(recordPath, conferenceNo, mSecureKey, "7");
                return httpUri(mServer, path, "");
            }
            else
            {
                String recordPath = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}";
                string path = string.Format(recordPath, conferenceNo, mSecureKey);
                return httpUri(mServer, path, "");
            }
        }

        public Uri getChargeStorageUrl(string recordingUrl)
        {
            // Same split as getRecordAuthorUrl: BRUCE adds deviceType=7, and recordingUrl is
            // inserted into the path as given.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                String chargeStoragePath = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}&deviceType={2}";
                string path = string.Format(chargeStoragePath, recordingUrl, mSecureKey, "7");
                return httpUri(mServer, path, "");
            }
            else
            {
                String chargeStoragePath = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}";
                string path = string.Format(chargeStoragePath, recordingUrl, mSecureKey);
                return httpUri(mServer, path, "");
            }
        }

        [Obsolete]
        public Uri getPasswordModifyUrl()
        {
            string path = mApiRestV3Prefix + "password/?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path, "");
        }

        /// <summary>
        /// Passes a null query, which httpUri skips just as it skips an empty one.
        /// </summary>
        public Uri GetAuthChangedPwdUri()
        {
            string path = mAuthV1Prefix + "encrypt/rePassword?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path, null);
        }

        /// <summary>
        /// Returns null unless both the phone and the code are non-empty, so callers must handle a
        /// missing URI.
        /// </summary>
        public Uri getVertifyVertificationCodeUrl(string phone, string vertificationCode)
        {
            if (phone != null && phone.Length > 0 && vertificationCode != null && vertificationCode.Length > 0)
            {
                string path = "/api/rest/v3/en/verificationCode?phone={0}&verificationCode={1}&action=register&customizedkey={2}";
                string extra = string.Format(path, phone, vertificationCode, mCustomerKey);
                return httpUri(mServer, extra, "");
            }
            return null;
        }

        /// <summary>
        /// The default of true asks for a register code; false switches the action to resetpwd.
        /// </summary>
        public Uri getVerificationCodeUrl(bool isRegister = true)
        {
            string path = mApiRestV3Prefix + "en/verificationCode?action=resetpwd&channel=sms&customizedkey=" + mCustomerKey;
            if (isRegister)
                path = mApiRestV3Prefix + "en/verificationCode?action=register&channel=sms&customizedkey=" + mCustomerKey;
            return httpUri(mServer, path, "");
        }

        public Uri getRegisterUrl()
        {
            string path = mAuthV5Prefix + "encrypt/register?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path, "");
        }

        public Uri getBindEmailUrl()
        {
            string path = mApiRestV3Prefix + "en/email/bind?securityKey={0}&customizedkey={1}";
            string extra = string.Format(path, mSecureKey, mCustomerKey);
            return httpUri(mServer, extra, "");
        }

        /// <summary>
        /// Returns null when type is -1 or the string to validate is null or empty.
        /// </summary>
        public Uri getCheckRegisterFormatUrl(int type, string validataStr)
        {
            if (type != -1 && validataStr != null && validataStr.Length > 0)
            {
                string path = "/api/rest/v3/en/account/info/validate?type={0}&validate={1}&customizedkey={2}";
                string extra = string.Format(path, type, validataStr, mCustomerKey);
                return httpUri(mServer, extra, "");
            }
            return null;
        }

        public Uri getCloudMeetingModifyUrl(string id)
        {
            String path = mApiRestV3Prefix + "en/cloudMeetingRooms/{0}?securityKey={1}&customizedkey={2}";
            string extra = string.Format(path, id, mSecureKey, mCustomerKey);
            return httpUri(mServer, extra);
        }

        public Uri getCheckWssTimeUrl()
        {
            String path = "/api/rest/crtt2";
            return httpUri(mServer, path, "");
        }

        /// <summary>
        /// A text join on logServer with no query; returns null without a config.
        /// </summary>
        public Uri getEventReportUrl()
        {
            if (mServerCofig == null)
            {
                return null;
            }
            else
                return ResourceHelper.CreateUri(mServerCofig.logServer + "/api/rest/v3/en/eventReport");
        }

        /// <summary>
        /// Types 0 to 3 each pick an inspection endpoint. Any other value leaves the path empty,
        /// giving just "?securityKey=…" on the server root.
        /// </summary>
        public Uri getInspectionReportURl(int type)
        {
            string inspectPath = string.Empty;
            switch (type)
            {
                case 0:
                    inspectPath = "/api/rest/v1/inspection/updateInspectState";
                    break;

                case 1:
                    inspectPath = "/api/rest/v1/inspection/uploadMediaDevice";
                    break;

                case 2:
                    inspectPath = "/api/rest/v1/inspection/uploadNetwork";
                    break;

                case 3:
                    inspectPath = "/api/rest/v1/inspection/self/uploadInspectionAllData";
                    break;
            }

            String path = inspectPath + "?securityKey={0}";
            String url = string.Format(path, mSecureKey);

            return httpUri(mServer, url, "");
        }

        /// <summary>
        /// Returns null unless both the serial and the model are non-empty.
        /// </summary>
        public Uri getScreenSaverUrl(string sn, string model)
        {
            if (sn != null && sn.Length > 0 && model != null && model.Length > 0)
            {
                String path = "/api/rest/v3/en/device/screensaver?sn={0}&model={1}";
                string extra = string.Format(path, sn, model);
                return httpUri(mServer, extra, "");
            }
            return null;
        }

        public Uri getCallHistoryUrl()
        {
            string path = "/api/rest/v3/en/user/{0}/callhistory?securityKey={1}&customizedkey={2}";
            string extra = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, extra, "");
        }
        /// <summary>
        /// Uses the configured hardware live URL when it is present. Otherwise it falls back to a
        /// live page on mServer built through httpUri and returned as a string.
        /// </summary>
        public string getNemoRoomLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.hardwareLiveUrl != null && mServerCofig.hardwareLiveUrl.Length > 0)
            {
                return string.Format(mServerCofig.hardwareLiveUrl + "?securityKey={0}", mSecureKey);
            }
            else
            {
                return httpUri(mServer, "/live/liveVideo/nemo", string.Format("securityKey={0}", mSecureKey)).ToString();
            }
        }

        /// <summary>
        /// Empty when the config has no settings web-view prefix; otherwise the site-path page with
        /// the security key.
        /// </summary>
        public string getSitPathUrl()
        {
            string extra = string.Empty;
            if (mServerCofig != null && mServerCofig.deviceSettingsWebViewPrefix != null && mServerCofig.deviceSettingsWebViewPrefix.Length > 0)
            {
                extra = string.Format(mServerCofig.deviceSettingsWebViewPrefix + "sitePath.html?securityKey={0}", mSecureKey);
            }
            return extra;
        }
        public Uri getConnectTestReportUrl() {
            if(mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                string path = string.Format("/api/rest/v3/en/networktopology?securityKey={0}", mSdkSecurity);
                string host = AssistantPublicServer.Replace("wss://", "");
                return httpUri(host, path, "");
            }
            else
            {
                string path = string.Format("/api/rest/v3/en/networktopology?securityKey={0}", mSecureKey);
                return httpUri(mServer, path, "");
            }
        }
        /// <summary>
        /// Uses shortConnectUrl as the whole base with no path or query, so only httpUri's scheme
        /// and port defaults apply.
        /// </summary>
        public Uri getVoteUrl() {
            return httpUri(mServerCofig.shortConnectUrl, "", "");
        }
        /// <summary>
        /// The serial, number and mac go into the query, joined with "&amp;" if url already has a
        /// query and with "?" otherwise.
        /// </summary>
        public Uri getThirdAppUrl(string url, string sn, string number, string mac )
        {
            string path = string.Format("sn={0}&number={1}&mac={2}", sn, number, mac);
            return httpUri(url, "", path);
        }

        /// <summary>
        /// Both QR URIs identify the device by the serial read when the instance was created.
        /// </summary>
        public Uri GetLoginQRInfo()
        {
            String path = string.Format("/api/rest/v1/en/activity/qr/show");
            string extra = string.Format("deviceSn={0}", deviceSN);
            return httpUri(mServer, path, extra);
        }

        public Uri GetLoginQRcodeStatus()
        {
            String path = string.Format("/api/rest/v1/en/activity/qr/check");
            string extra = string.Format("deviceSn={0}&token={1}", deviceSN, QRloginToken);
            return httpUri(mServer, path, extra);
        }

        public Uri getBruceResetUrl()
        {
            String path = string.Format(mPathPrefix + "devices/{0}/reset?securityKey={1}", deviceId, mSecureKey);
            return httpUri(mServer, path, "");
        }

        public Uri getRouteOptionUrl()
        {
            // Same assistant-host rule as getConnectTestReportUrl.
            if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                String extra = string.Format("securityKey={0}", mSdkSecurity);
                string host = AssistantPublicServer.Replace("wss://", "");
                return httpUri(host, mApiRestV3Prefix + "en/userDeviceSitePathConfig", extra);
            }
            else
            {
                string extra = string.Format("securityKey={0}", mSecureKey);
                return httpUri(mServer, mApiRestV3Prefix + "en/userDeviceSitePathConfig", extra);
            }
        }

        public Uri getNetToolServerUrl()
        {
            // Same assistant-host rule as getConnectTestReportUrl, for the net-tool endpoint.
            if (mDeviceType == WinDeviceType.PC_ASSISTANT)
            {
                String extra = string.Format("securityKey={0}", mSdkSecurity);
                string host = AssistantPublicServer.Replace("wss://", "");
                return httpUri(host, mApiRestV3Prefix + "en/netToolServer", extra);
            }
            else
            {
                string extra = string.Format("securityKey={0}", mSecureKey);
                return httpUri(mServer, mApiRestV3Prefix + "en/netToolServer", extra);
            }
        }

        public Uri getThirdPlatform()
        {
            return httpUri(mServer, (mApiRestV1Prefix + "thirdAuth/authorizationUrl"));
        }

        public Uri getThirdAuthLoginUrl(string type)
        {
            string path = string.Format(mApiRestV1Prefix + "thirdAuth/{0}/login", type);
            return httpUri(mServer, path);
        }

        /// <summary>
        /// version and enterpriseId are added only when they are non-empty; the security key is
        /// always present.
        /// </summary>
        public Uri GetContactZipUrl(string version, string entId, string zipEntryNum = "")
        {
            string path = string.Format(mApiRestV6Prefix + "contact/client/contact?securityKey={0}", mSecureKey);
            if (!string.IsNullOrEmpty(version))
            {
                path = new StringBuilder(path).Append(string.Format("&version={0}", version)).ToString();
            }
            if (!string.IsNullOrEmpty(entId))
            {
                path = new StringBuilder(path).Append(string.Format("&enterpriseId={0}", entId)).ToString();
            }
            return httpUri(mServer, path);
        }

        public Uri GetQueryContactOnlineUrl(string uris)
        {
            String path = string.Format(mPathPrefix + "presence/query?number={0}", uris);
            return httpUri(mServer, path);
        }

        public Uri GetCallhistory()
        {
            string path = string.Format("/page/client/callhistory/{0}?customizedkey={1}&securityKey={2}",userid, mCustomerKey, mSecureKey);
            return httpUri(mServer, path);
        }

        public Uri GetCallhistoryEx()
        {
            string path = string.Format("/page/client/callhistoryBySk/{0}?customizedkey={1}&securityKey={2}", userid, mCustomerKey, mSecureKey);
            return httpUri(mServer, path);
        }

        /// <summary>
        /// A plus sign right after "number=" is escaped as %2B so it is not read as a space; plus
        /// signs elsewhere in num are left as they are. Example: "+123" becomes "number=%2B123".
        /// </summary>
        public Uri GetShareCodeUrlInfoUrl(string num)
        {
            string path = string.Format(mApiRestV1Prefix + "en/activity/nemo/shareCode?number={0}", num);
            path = path.Replace("number=+", "number=%2B");
            return httpUri(mServer, path);
        }

        public Uri getAssistantLoginUrl(string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/login?version={0}", version);
            return  httpUri(mServer, path);
        }

        /// <summary>
        /// The day parameter is the date part of desDt, written as yyyy-MM-dd.
        /// </summary>
        public Uri getEduClsUrl(long userId, string securityKey, DateTime desDt, string devUri, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/classes?userId={0}&securityKey={1}&day={2}&uri={3}&version={4}", userId, securityKey, desDt.ToString("yyyy-MM-dd"), devUri , version);
            return httpUri(mServer, path);
        }

        public Uri getEduRoleUrl(string securityKey, string classConfId, string devUri, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/uri/role?classConfId={0}&uri={1}&securityKey={2}&version={3}", classConfId, devUri, securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getEduHYCloudRoomNoUrl(string securityKey, string courseId, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/remote/class/courseVid?classNo={0}&securityKey={1}&version={2}", courseId, securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getEduDeviceIpByDNUrl(string deviceNum, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/device?deviceNo={0}&version={1}", deviceNum, version);
            return httpUri(mServer, path);
        }

        public Uri getEduClearHands(string securityKey, string classConfId, string meetingId, string version)
        {
            // The meeting parameters from GenerateExtendMeettingQuery are joined onto the template
            // before formatting, so they follow version.
            string path = string.Format(mApiRestV1Prefix + "education/{0}/hands/clear?securityKey={1}&meetingId={2}&version={3}" + GenerateExtendMeettingQuery(), classConfId, securityKey, meetingId, version);
            return httpUri(mServer, path);
        }

        public Uri getEduVerifyUrl(string securityKey, string classConfId, string liveVideoId, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/verify/{0}?securityKey={1}&liveVideoId={2}&version={3}", classConfId, securityKey, liveVideoId, version);
            return  httpUri(mServer, path);
        }

        public Uri getEduQRLoginUrl(string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/qr/login?version={0}", version);
            return httpUri(mServer, path);
        }

        public Uri getEduBindSdkAccountUrl(string securityKey, string sdkAccount, string userId, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/sdkAccount?securityKey={0}&sdkAccount={1}&userId={2}&version={3}", securityKey, sdkAccount, userId, version);
            return httpUri(mServer, path);
        }

        public Uri getEduSdkLoginUrl()
        {
            string path = string.Format(mApiRestV1Prefix + "en/sdk/edu/login");
            return httpUri(mServer, path);
        }

        public Uri getEduCreateLiveUrl(string securityKey, string courseItemId, string cloudConfNo, string version)
        {
            // courseItemId= is always present, and stays empty when no id is given.
            string path = string.Format(mApiRestV1Prefix + "education/live/create?securityKey={0}&cloudConfNo={1}&version={2}&courseItemId=", securityKey, cloudConfNo, version);
            if (!string.IsNullOrEmpty(courseItemId))
                path += courseItemId;
            return httpUri(mServer, path);
        }

        public Uri getEduLiveControlUrl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, string version)
        {
            // isStart picks start or end as a path segment; courseItemId follows the same
            // empty-value rule as getEduCreateLiveUrl.
            string startStr = isStart ? "start" : "end";
            string path = string.Format(mApiRestV1Prefix + "education/live/control/{0}?securityKey={1}&cloudConfNo={2}&version={3}&courseItemId=", startStr, securityKey, cloudConfNo, version);
            if (!string.IsNullOrEmpty(courseItemId))
                path += courseItemId;
            return httpUri(mServer, path);
        }

        public Uri getDepartmentTreeUrl(string securityKey, string enterpriseId)
        {
            string path = string.Format(mApiRestV3Prefix + "contact/departments?enterpriseId={0}&securityKey={1}", enterpriseId, securityKey);
            return httpUri(mServer, path);
        }

        public Uri getMemberByDepartmentUrl(string securityKey, string enterpriseId, string departmentId, int pageSize, double desDt)
        {
            // Always asks for page 0 with pageSize items. desDt is formatted by string.Format with
            // the current culture.
            string path = string.Format(mApiRestV3Prefix + "contact/getMemberByDepartmentId?enterpriseId={0}&securityKey={1}&departmentId={2}&page=0&size={3}&timestamp={4}", enterpriseId, securityKey, departmentId, pageSize, desDt);
            return httpUri(mServer, path);
        }

        public Uri getMemberByGroupUrl(string securityKey, string enterpriseId, string groupId, int pageSize)
        {
            string path = string.Format(mApiRestV3Prefix + "department/getMemberByGroup?enterpriseId={0}&securityKey={1}&groupId={2}&page=0&size={3}", enterpriseId, securityKey, groupId, pageSize);
            return httpUri(mServer, path);
        }

        public Uri getMemberByParamUrl(string securityKey, string enterpriseId, string condition, int pageSize)
        {
            // The format slots are out of order: {3} takes the URL-encoded condition and {2} the
            // page size. Example: pageSize 50 and condition "a b" give "param=a+b&page=0&size=50".
            string path = string.Format(mApiRestV3Prefix + "contact/getAllLimitByEnterpriseId?enterpriseId={0}&securityKey={1}&showParentPath=true&param={3}&page=0&size={2}", enterpriseId, securityKey, pageSize, System.Web.HttpUtility.UrlEncode(condition));
            return httpUri(mServer, path);
        }

        public Uri getPairedMemberByUserIdUrl(string securityKey, string enterpriseId, string userId, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "en/education/allGroupDepList?enterpriseId={0}&securityKey={1}&userId={2}&version={3}", enterpriseId, securityKey, userId, version);
            return httpUri(mServer, path);
        }

        public Uri getGetEnterpriseConferencUrl(string number, string securityKey, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "en/education/query/conferenceNumber?number={0}&securityKey={1}&version={2}", number, securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getAddPairedMemberUrl(string securityKey, string enterpriseId, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "en/education/groupUserDep?enterpriseId={0}&securityKey={1}&version={2}", enterpriseId, securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getDeletePairedMemberUrl(string securityKey, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "en/education/groupUserDep?securityKey={0}&version={1}", securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getQuickClassesUrl(string securityKey, string enterpriseId, string userId, string number, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "en/education/quickClasses?enterpriseId={0}&securityKey={1}&userId={2}&number={3}&version={4}", enterpriseId, securityKey, userId, number, version);
            return httpUri(mServer, path);
        }

        public Uri getInvite2ClassUrl(string conferenceNumber, string version)
        {
            // Unlike the methods around it, this one takes the enterprise id, key and user from
            // fields rather than parameters.
            string path = string.Format(mApiRestV1Prefix + "en/education/meeting/invitation?enterpriseId={0}&securityKey={1}&userId={2}&conferenceNumber={3}&version={4}", this.enterpriseId, this.mSecureKey, this.userid, conferenceNumber, version);
            return httpUri(mServer, path);
        }

        public Uri getFindCurCmaeraVersion(string cameraIp)
        {
            string ip = cameraIp.Replace("rtsp://", "");
            string url = "http://" + ip;
            string path = string.Format("/cgi-bin/param.cgi?get_device_conf");
            return httpUri(url, path, null);
        }

        public Uri getUploadUpdateFile(string cameraIp)
        {
            // Derives the host the same way as getFindCurCmaeraVersion.
            string ip = cameraIp.Replace("rtsp://", "");
            string url = "http://" + ip;
            string path = string.Format("/cgi-bin/param.cgi?post_image_file");
            return httpUri(url, path, null);
        }

        public Uri getPairDiskSpace(string pairIp,int type)
        {
            // The host is fixed to https on port 8443, so httpUri keeps that port. type becomes
            // the query; for example, 1 gives "?type=1".
            string url = "https://" + pairIp + ":8443";
            string path = string.Format("/api/rest/v1/localRecord/getDiskSpace");
            string query = "type=" + type;
            return httpUri(url, path, query);
        }

        public Uri getStopListenerContentUrl(string classNum, string securityKey)
        {
            string path = string.Format(mApiRestV1Prefix + "education/stop/{0}/share?securityKey={1}", classNum, securityKey);
            return httpUri(mServer, path);
        }

        public Uri getCurConferenceMettingId(string conferenceNumber, string securityKey, string version)
        {
            string path = string.Format(mApiRestV1Prefix + "education/query/schedule/meetingId?realMeetingId={0}&securityKey={1}&version={2}", conferenceNumber, securityKey, version);
            return httpUri(mServer, path);
        }

        public Uri getCurrentClassLayoutInfoUrl(string classNum, string securityKey)
        {
            string path = string.Format(mApiRestV1Prefix + "education/record/layout?securityKey={0}&conferenceNumber={1}", securityKey, classNum);
            return httpUri(mServer, path);
        }

        public Uri getGetEnterpriseConfigUrl(string configKey, string securityKey)
        {
            string path = string.Format(mApiRestV1Prefix + "education/query/enterprise/config?configKey={0}&securityKey={1}", configKey, securityKey);
            return httpUri(mServer, path);
        }

        public Uri getGetClassPhotoNumberUrl(string classNum,string securityKey,string stamp)
        {
            string path = string.Format("/api/rest/education/external/picture/quantity/v3?classConfId={0}&securityKey={1}&t={2}", classNum, securityKey,stamp);
            return httpUri(mServer, path);
        }

        public Uri getGetClassPhotoAbilityUrl(string classNum, string securityKey, string stamp)
        {
            string path = string.Format("/api/rest/education/external/picture/show/v3?classConfId={0}&securityKey={1}&t={2}", classNum, securityKey, stamp);
            return httpUri(mServer, path);
        }

        public Uri GetVodFolderList()
        {
            // t is the current time in milliseconds since the Unix epoch, computed in UTC, so the
            // URL changes with each millisecond.
            DateTime UTC = DateTime.Now;
            UTC = UTC.ToUniversalTime();
            long millis = (long)(UTC.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            string path = string.Format(mApiRestV3Prefix + "vods/folder/user/entrance");
            string extra = string.Format("t={0}&securityKey={1}", millis, mSecureKey);
            return httpUri(mServer, path, extra);
        }

        public Uri getQRLogin()
        {
            // The QR, oauth and phone login URIs hang off mLoginPathPrefix, so BRUCE devices get
            // the bruce prefix and the others get mPathPrefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/qr/login");
        }

        public Uri getQRAutoLogincheck()
        {
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/check");
        }

        public Uri getQRAutoRefreshToken()
        {
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/refresh");
        }

        public Uri GetMeetingScheduler(double startTime)
        {
            string path = "/meetingSchduler/getNewScheduledEvent";
            string extra = string.Format("startTime={0}&securityKey={1}", startTime, mSecureKey);
            return httpUri(mServer, path, extra);
        }

        public Uri getDeviceStateUrl()
        {
            string path = "/api/rest/v3/device/states";
            string extra = string.Format("&securityKey={0}", mSecureKey);
            return httpUri(mServer, path, extra);
        }

        public Uri GetTranslationLangUrl(string confNo,string deviceUri, string meetingId)
        {
            string path = "/api/rest/v2/page/language";
            string extra = "securityKey=" + mSecureKey + "&conferenceNo=" + confNo + "&deviceUri=" + deviceUri + "&meetingId=" + meetingId ;
            return httpUri(mServer, path, extra);
        }
        public Uri getInqEnterpriseUrl()
        {
            string path = "/api/rest/external/v1/en/exbuffet/device/enterpriseInfo";
            string extra = string.Format("&securityKey={0}", mSecureKey);
            return httpUri(mServer, path, extra);
        }

        public Uri getLdapDomainUrl(string emailOrDomain)
        {
            return httpUri(mServer,"/api/rest/v1/thirdAuth/ldap/returnUrl" , "identification="+ emailOrDomain );
        }
        public Uri GetFaceSignUrl()
        {
            string path = "/api/rest/v1/en/vote/sign";
            return httpUri(mServer, path, "");
        }
        public Uri GetEntFaceDetectAbilityUrl(string enterpriseId)
        {
            return httpUri(mServer, "/api/rest/v1/en/bill/enterprise/" + enterpriseId + "/ai-count", "");
        }
        public Uri GetEntFaceDetectAbilityUrlEx(string enterpriseId)
        {
            string extra = string.Format("&securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/v1/en/bill/enterprise/" + enterpriseId + "/sk-ai-count", extra);
        }
        public Uri getPhoneVerifyCodeLogin()
        {
            return httpUri(mServer, mLoginPathPrefix + "iauth/phone/login");
        }
        public Uri getAnomoPhoneVerifyCodeLogin()
        {
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/phone");
        }
        public Uri GetAnonymousVerficationCodeUrl()
        {
            // The segment has no leading slash because mLoginPathPrefix already ends with one.
            string path = "verificationCode?action=loginOrRegister&channel=sms&customizedkey=" + mCustomerKey;
            return httpUri(mServer, mLoginPathPrefix + path);
        }

        public Uri getRegisterAndLoginUrl()
        {
            return httpUri(mServer, mLoginPathPrefix + "iauth/registerAndLogin");
        }

        /// <summary>
        /// Always targets ServerManager's business host, not mServer, and branches on winType
        /// rather than mDeviceType. BRUCE uses the soft path with machinecode when isTouch is set,
        /// and the serial path otherwise. PC_CLIENT and PC_ASSISTANT send the account, the latter
        /// marked edu_assistant. Any other type gets an empty path and query.
        /// </summary>
        public Uri GetZoneDomainUrl(WinDeviceType winType, string sn,  bool isTouch, string account="", string machineCode_in = "")
        {
            string path = string.Empty;
            string query = string.Empty;

            if (winType == WinDeviceType.BRUCE)
            {
                if (isTouch)
                {
                    path = "/currentDomain/bruce/soft";
                    query = "machinecode=" + machineCode_in;
                }
                else
                {
                    path = "/currentDomain/bruce";
                    query = "sn=" + sn;
                }
            }
            else if (winType == WinDeviceType.PC_CLIENT)
            {
                path = "/currentDomain/user";
                query = "account=" + account;
            }
            else if (winType == WinDeviceType.PC_ASSISTANT)
            {
                path = "/currentDomain/user";
                query = "account=" + account;
                query += "&type=edu_assistant";
            }
            return httpUri(ServerManager.GetManager().GetBusinessHost(), path, query);
        }

        public Uri GetEndMeetingUrl(string meetingId, string callUri, string conferenceNo)
        {
            // The local named path holds the query; the endpoint is endMeeting under the page v2
            // prefix.
            string path = "meetingId=" + meetingId + "&callUri=" +  callUri + "&conferenceNo=" + conferenceNo + "&securityKey=" + mSecureKey;
            string url = "endMeeting";
            return httpUri(mServer, mPageV2Prefix + url, path);
        }
        #region safe login 2.0
        private string mReplaceLoginPath = string.Empty;
        private string mLoginToken = string.Empty;
        private bool withMcuDetect = false;
        /// <summary>
        /// Stores the replacement login path, token and detect flag that isRalvozoLogin and
        /// isRalvozoNetTest test.
        /// </summary>
        public void SetLoginPath(string path, string token, bool detect)
        {
            mReplaceLoginPath = path;
            mLoginToken = token;
            withMcuDetect = detect;
        }
        public Uri getLXLogin(string path)
        {
            // Builds a URI on mServer for whatever path the caller passes, with no query added.
            return httpUri(mServer, path);
        }
        #endregion


        #region 2021.08.09 app config
        public Uri GetMultiConfigUri(long clientTimeMillis, string configType)
        {
            // Sends enterpriseId and userid from fields, which stay empty and 0 until they are
            // set.
            string path = mRestCssV1Prefix + "client/configs";
            string extra = string.Format("securityKey={0}&enterpriseId={1}&userId={2}&clientTimeMillis={3}&configType={4}",
                mSecureKey, enterpriseId, userid, clientTimeMillis, configType);
            return httpUri(mServer, path, extra);
        }
        #endregion

        #region password 2.0
        public Uri GetEnhancePasswordConfigUri(string account)
        {
            string path = mPathPrefix + "iauth/account/enterprise/config";
            // The account is form-encoded, so "@" becomes "%40" and a space becomes "+".
            string extra = "account=" + System.Web.HttpUtility.UrlEncode(account);
            return httpUri(mServer, path, extra);
        }
        #endregion

        #region 2022/5/19
        public Uri GetBaseInfoUri()
        {
            string path = mAuthV5Prefix + "user/base/info";
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }
        #endregion


        public Uri GetMakeCallBaseInfoUri()
        {
            string path = "/api/rest/v3/contact/loadUserInfo";
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }


        public Uri getOnlyScheduledCallUrl(string meetingNumber)
        {
            string path = "/api/rest/v1/charge/conference/config/" + meetingNumber;
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }

        public Uri GetMeetingConflictInfoUri()
        {
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/conflictInfo";
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }

        public Uri getFinishConflictConferenceUrl()
        {
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/finishConflictInfo";
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }

        public Uri getEndDynamicGroupUri(string meetingId, string conferenceNo, string di)
        {
            // Same page v2 pattern as GetEndMeetingUrl, with di in place of callUri.
            string path = "meetingId=" + meetingId + "&di=" + di + "&conferenceNo=" + conferenceNo + "&securityKey=" + mSecureKey;
            string url = "endDynamicGroup";
            return httpUri(mServer, mPageV2Prefix + url, path);
        }

        #region meeting focus
        public Uri GetCheckIfHostUri(string userId, string number, string scheduledMeetingId)
        {
            string extra = "userId=" + userId + "&conferenceNo=" + number + "&scheduledMeetingId=" + scheduledMeetingId + "&securityKey=" + mSecureKey;
            string path = mRestCssV1Prefix + "host";
            return httpUri(mServer, path, extra);
        }
        #endregion

        #region get fraude key uri
        public Uri GetFraudKeysUri()
        {
            string path = mAuthV5Prefix + "fraud/keys";
            string extra = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, extra);
        }
        #endregion

        #region sdk auto register
        public Uri getSDKAutoRegisterAndLoginUrl(string extId, string displayName, string extUserId)
        {
            // All three values go through Uri.EscapeDataString, which encodes a space as %20
            // rather than "+" and throws on null. None of them may be null.
            string path = mApiRestV3Prefix + "en/sdk/autoRegisterAndLogin?extId=" + Uri.EscapeDataString(extId) +
                "&displayName=" + Uri.EscapeDataString(displayName) + "&externalUserId=" + Uri.EscapeDataString(extUserId);
            return httpUri(mServer, path);
        }
        #endregion

        #region dm refresh token
        public Uri getRefreshTokenUrl()
        {
            string path = "/admin/login/refresh_token";
            return httpUri(mServer, path);
        }
        #endregion

        #region info sig
        public Uri getServerSignatureInfoUrl()
        {
            string path = "/api/rest/uaa/external/sysinfo";
            return httpUri(mServer, path);
        }

        #endregion

        #region conference management
        public Uri GetAgreeConfMgmtUnmuteQueryUri(string deviceUri, string meetingId)
        {
            // The meeting parameters from GenerateExtendMeettingQuery follow deviceUri. Both
            // conference-management URIs here go to page v2 endpoints.
            string extra = "securityKey=" + mSecureKey + "&meetingId=" + meetingId + "&deviceUri=" + deviceUri + GenerateExtendMeettingQuery();
            string path = mPageV2Prefix + "unmute";
            return httpUri(mServer, path, extra);
        }

        public Uri GetMeetingRenameSelfUri(string deviceUri, string meetingId)
        {
            string extra = "securityKey=" + mSecureKey + "&meetingId=" + meetingId + "&deviceUri=" + deviceUri + GenerateExtendMeettingQuery();
            string path = mPageV2Prefix + "device_name";
            return httpUri(mServer, path, extra);
        }
        #endregion

        #region public key
        public Uri GetPublicKeyUri()
        {
            String path = mAuthV1Prefix + "publicKey";
            return httpUri(mServer, path);
        }

        #endregion

        #region get login type
        public Uri GetLoginType()
        {
            String path = mAuthV1Prefix + "ack/login/type";
            return httpUri(mServer, path);
        }
        #endregion
    }
}
