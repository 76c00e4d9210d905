/*
 * Core of the REST client. It owns the URL builder mUris, the device provision mProvision, the
 * reusable loginRequest and the last login data, and it builds the Init, Account, Meeting and App
 * sub-APIs around the same mUris instance. The named-user login runs Login, then an optional zone
 * domain query, then LoginAction, which fetches a public key and the login type in sequence, then
 * LoginWithRequest, HandleLoginResponse and finally the shared success handler. Anonymous, SDK,
 * serial-number and token variants build their own requests and report through mCallbacks. Most
 * other public members are setters that write client settings into mProvision for later requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VellaLix.Service.Types;

using log4net;

using VellaLix.Utils;
using VellaLix.Module.DataCenter;

using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Device.Location;
using System.Reactive.Linq;
using VellaLix.Service.RestAPI.Rx;


using WinXYSDK;
using VellaLix.Service.RestAPI;
namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// URL builder holding the server address, user id, security key and model. The same
        /// instance is given to every sub-API in the constructor, so changes made here are seen by
        /// all of them.
        /// </summary>
        public RestUris mUris;
        /// <summary>
        /// Device provisioning data filled in by the setters and the login handlers. It is shared
        /// with AppRestAPI.
        /// </summary>
        private Provision mProvision;
        /// <summary>
        /// Last login response applied by a success handler. It is public and stays set until
        /// another login replaces it.
        /// </summary>
        public LoginResponse loginData;
        private IRestAPICallBacks mCallbacks;
        private VellaLix.Module.DataCenter.IDatabaseMgr mDbMgr;
        /// <summary>
        /// Initialised to an empty string here; no other assignment to it appears among these
        /// members.
        /// </summary>
        private string mChangedPassword = string.Empty;
        private UserProfile mUserProfile = new UserProfile();
        private GeoCoordinateWatcher mGeoCoordinateWatcher =null;
        /// <summary>
        /// Serial number remembered by GalvelioRoomlogin for this room-device login.
        /// </summary>
        private string mGalvelioRoomSn = "";


        /// <summary>
        /// Created in the constructor with only the system serial filled in.
        /// </summary>
        public LoginAssistantRequest loginAssistantRequest;
        private PhoneRegisterAndLoginRequest anonymousRegisterAndLoginRequest;
        private int mConnectTestSeq = 0;

        /// <summary>
        /// CPU description, created once in the constructor and shared with Provision. It feeds
        /// LogSystemInfo and the auto-register request body.
        /// </summary>
        private CPUSpec mCpuSpec = null;


        public MeetingRestAPI MeetingAPI { get; }
        public AppRestAPI AppAPI { get; }
        public InitRestAPI InitAPI { get; }

        public AccountRestAPI AccountAPI { get; }


        /// <summary>
        /// Wires up the client. mUris must be created before the sub-APIs because they receive it,
        /// and mCpuSpec must be created before Provision, which takes it as an argument.
        /// </summary>
        public RestAPI(IRestAPICallBacks callbacks, VellaLix.Module.DataCenter.IDatabaseMgr dbMgr, WinDeviceType deviceType)
        {
            this.mCallbacks = callbacks;
            this.mDbMgr = dbMgr;
            this.mUris = new RestUris(deviceType);

            loginAssistantRequest = new LoginAssistantRequest();
            loginAssistantRequest.deviceSn = SysInfoUtil.getSystemSerial();
            mCpuSpec = new CPUSpec();
            this.mProvision = new Provision(deviceType, mCpuSpec);

            InitAPI = new InitRestAPI(mUris);
            AccountAPI = new AccountRestAPI(mUris);
            MeetingAPI = new MeetingRestAPI(mUris);
            AppAPI = new AppRestAPI(mUris, mProvision);
        }
        /// <summary>
        /// Clears only the URL builder's state; provision and login data are left as they are.
        /// </summary>
        public void ResetData()
        {
            this.mUris.ResetData();
        }

        public void UpdateCallInfo(CallStateChangedInfoManaged callInfo)
        {
            this.mUris.UpdateCallInfo(callInfo);
        }

        /// <summary>
        /// Stores the client credentials in static HttpRequest fields, so they apply to every
        /// request in the process, not just to this instance.
        /// </summary>
        public void SetAuthInfo(string clientId, string clientSecret)
        {
            HttpRequest.ClientID = clientId;
            HttpRequest.ClientSecret = clientSecret;
        }

        /// <summary>
        /// Each value is logged on its own line. An exception while querying system information is
        /// logged as a stack trace and not rethrown, so later lines in the block may be skipped.
        /// </summary>
        public void LogSystemInfo()
        {
            try
            {
                log.Info("SysInfo: Manufactuer = " + SysInfoUtil.getManufacturer());
                log.Info("SysInfo: Model       = " + SysInfoUtil.getModel());
                log.Info("SysInfo: OS Caption  = " + SysInfoUtil.GetOsCaption());
                log.Info("SysInfo: OS Version  = " + SysInfoUtil.GetOsVersion());
                log.Info("SysInfo: CPU Name                      = " + mCpuSpec.CPU_Name);
                log.Info("SysInfo: CPU MaxClockSpeed             = " + mCpuSpec.CPU_MaxClockSpeed);
                log.Info("SysInfo: CPU NumberOfCores             = " + mCpuSpec.CPU_NumberOfCores);
                log.Info("SysInfo: CPU NumberOfLogicalProcessors = " + mCpuSpec.CPU_NumberOfLogicalProcessors);
            }
            catch (Exception e)
            {
                log.Error(e.StackTrace);
            }
        }

        #region  ++++++++++++++++++++++Doulbe_Auth+++++++++++++++++++++
        /// <summary>
        /// The single login request object shared by every login path. It is built lazily by
        /// PrepareLoginRequest and then changed in place by each login, so fields such as account
        /// and password remain from the previous attempt unless they are overwritten.
        /// </summary>
        private LoginRequest loginRequest=null;
        /// <summary>
        /// Builds the request once. Later calls return at the early check and leave the existing
        /// object and its current field values untouched. The defaults are the system serial,
        /// device type 5, and empty account, model and password.
        /// </summary>
        private void PrepareLoginRequest()
        {
            if (loginRequest != null) return;
            lock (this)
            {
                loginRequest = new LoginRequest();
                loginRequest.account = "";
                loginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                loginRequest.deviceType = 5;
                loginRequest.model = "";
                loginRequest.password = "";
            }
        }

        /// <summary>
        /// Shared status mapper for every response handler. It converts the response through
        /// RxRestAPI.GetRestResponseStatusCode and, for any of the four 401 variants (invalid
        /// conference password, token overdue, not authenticated, refresh token overdue), notifies
        /// the listener before returning the same status to the caller.
        /// </summary>
        public RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = RxRestAPI.GetRestResponseStatusCode(httpResponse);
            if (restResponseStatus == RestAPIResults.E_401_InvalidConfPassword
                   || restResponseStatus == RestAPIResults.E_401_TOKEN_OVERDUE
                   || restResponseStatus == RestAPIResults.E_401_NOT_AUTHENTICATED
                   || restResponseStatus == RestAPIResults.E_401_REFRESH_TOKEN_OVERDUE)
            {
                this.mCallbacks.onRestResponseWith401Error();
            }
            return restResponseStatus;
        }

        public void setServerAddress(DBAddressInfo info)
        {
            mUris.SetServerAddress(info);
        }

        public void setDomainServerAddress(string addr)
        {
            mUris.SetDomainServerAddress(addr);
        }

        public DBAddressInfo ServerAddress()
        {
            return mUris.ServerAddress;
        }

        public void setCustomerKey(string customerKey)
        {
            mUris.SetCustomerKey(customerKey);
        }

        /// <summary>
        /// Ensures the shared request exists and returns it. Callers receive the live object, not a
        /// copy.
        /// </summary>
        public LoginRequest getLoginRequest()
        {
            PrepareLoginRequest();
            return loginRequest;
        }

        public void setProvisionMediaConfig(string config)
        {
            this.mProvision.mediaConfig = config;
        }

        public void setProvisionRemoteSDKConfig(string config)
        {
            this.mProvision.RemoteSDKConfig = config;
        }

        public void setProvisionAudioConfig(string config)
        {
            this.mProvision.audioConfig = config;
        }

        public void setDisplayName(string displayName)
        {
            this.mProvision.displayName = displayName;
        }

        public void setLanguageType(string type)
        {
            this.mProvision.LanguageType = type;
        }

        /// <summary>
        /// Returns true only when the value actually changes. For example, with ICE already on,
        /// setEnableIce(true) returns false and leaves the provision untouched.
        /// </summary>
        public bool setEnableIce(bool enable)
        {
            if (enable != this.mProvision.enableIce)
            {
                this.mProvision.enableIce = enable;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same change-detection rule as setEnableIce, applied to face detection.
        /// </summary>
        public bool setFaceDetectEnable(bool enable)
        {
            if (this.mProvision.enableFaceDetect != enable)
            {
                this.mProvision.enableFaceDetect = enable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A call with no argument uses 22.
        /// </summary>
        public void setFeccOri(int ori = 22)
        {
            this.mProvision.feccOri = ori;
        }

        public void setMediaProxy(string hostAddr, int port)
        {
            this.mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = (hostAddr == string.Empty || port == -1) ? string.Empty : hostAddr + ":" + port;
        }

        /// <summary>
        /// Copies the video limits into the provision. The single MaxBandwidth value is used for
        /// both the downlink and the uplink limit.
        /// </summary>
        public void setAppVideoParam(AppVideoParam param)
        {
            this.mProvision.maxFrameRateRx = param.MaxRxFrameRate;
            this.mProvision.maxFrameRateTx = param.MaxTxFrameRate;
            this.mProvision.maxResolutionTx = param.MaxTxResolution;
            this.mProvision.maxResolutionRx = param.MaxRxResolution;
            this.mProvision.enableThumb360p = param.EnableThumb360p;
            this.mProvision.layoutMode = param.layoutMode;
            this.mProvision.encoderGroups = param.EncoderGroupsPVTX;
            this.mProvision.KEY_DBA_DOWN_LINK_LIMIT = param.MaxBandwidth;
            this.mProvision.KEY_DBA_UP_LINK_LIMIT = param.MaxBandwidth;
        }

        public void setSOCKSProxyParam(string ip, int port, string username, string pwd)
        {
            this.mProvision.SocksProxyIp = ip;
            this.mProvision.SocksProxyPort = port;
            this.mProvision.SocksProxyUserName = username;
            this.mProvision.SocksProxyPassword = pwd;
        }

        /// <summary>
        /// Reuses the shared login request and changes only its display name. Account and password
        /// keep whatever a previous login left in it.
        /// </summary>
        public void anonymousLogin(string displayName)
        {
            PrepareLoginRequest();
            log.Info("<--anonymousLogin--> displayName :" + displayName);
            loginRequest.deviceDisplayName = displayName;
            string data = JsonUtil.toJson(loginRequest);
            Uri uri = this.mUris.getAnonymousLoginUrl();
            HttpRequest httpRequest = new HttpPut(uri);
            httpRequest.setData(data);
            HttpConnector.postExecute(httpRequest, this.handlAnonymouseLoginResponse, 3);
        }

        /// <summary>
        /// Anonymous counterpart of the shared success handler. It applies the same identity
        /// fields, also takes the display name from the profile, and starts a smaller set of
        /// follow-ups: no custom config or enterprise info. It reports admin as false.
        /// </summary>
        private void handlAnonymouseLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            log.Info(string.Format("handlAnonymouseLoginResponse,result:{0}", restResponseStatus));
            LoginResponse response = null;
            if (restResponseStatus == RestAPIResults.NoError)
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info(string.Format("handlAnonymouseLoginResponse:" + LogUtil.Base64Log(" " + buf)));
                try
                {
                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    // The identity is taken from the shared request's account, which
                    // PrepareLoginRequest initialises to an empty string.
                    response.indentity = loginRequest.account;
                    this.loginData = response;
                    mUris.mSecureKey = response.securityKey;
                    mUris.userid = response.userProfile.id;
                    mProvision.deviceId = response.userDevice.id;

                    UserProfile userProfile = response.userProfile;
                    if (userProfile != null)
                    {
                        mProvision.id = userProfile.id.ToString();
                        // Same call URI rule as the named login: "<userId>@<deviceType>" when the
                        // server gives no callUri.
                        mProvision.uri = string.IsNullOrEmpty(response.callUri) ? startCallUri(userProfile.id.ToString(), mProvision.deviceType) : response.callUri;
                        mProvision.displayName = userProfile.displayName;
                    }

                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                    GetBaseInfo();
                    GetMakeCallBaseInfo();
                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(response.indentity, response.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();
                    getDeviceList();
                    getCloudMeetingList(-1);

                    mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, false,false);

                }
                catch (Exception e)
                {
                    log.Info("handlAnonymouseLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    // A parse or apply failure is downgraded to ServerError. onRestLoginResult
                    // below then receives whatever response object had been parsed before the
                    // exception.
                    restResponseStatus = RestAPIResults.ServerError;
                }
            }
            this.mCallbacks.onRestLoginResult(response, restResponseStatus);
        }

        public void anonymousCallInfo(string shareCode)
        {
            log.Info("<--getSDKCallUriInfo--> shareCode :" + shareCode);
            Uri uri = mUris.getAnonymousCallUriInfo(shareCode);
            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, this.handleAnonymousCallInfo, 3);
        }

        /// <summary>
        /// The body is parsed only on NoError with data. Otherwise the callback gets a null
        /// response with the status, always tagged as the ANONYMOUS call info type.
        /// </summary>
        private void handleAnonymousCallInfo(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse response = null;
            if (restResponseStatus == RestAPIResults.NoError && httpResponse.hasData())
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleAnonymousCallInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                response = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            mCallbacks.onRestCallUrlInfo(VellaLix.Utils.http.CallInfoType.ANONYMOUS, response, restResponseStatus);
        }

        public void anonymousLogout()
        {
            Uri uri = this.mUris.getLogout();
            HttpRequest httpRequest = new HttpPut(uri);
            HttpConnector.postExecute(httpRequest, this.handleAnonLogoutResponse, 3);
        }

        private void handleAnonLogoutResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            this.mProvision.uri = "@DESK";

            this.mProvision.displayName = "";

            this.mUris.mSecureKey = "";
            this.mUris.userid = -1;
            log.Info("handleAnonLogoutResponse res: " + restResponseStatus.ToString());
        }

        #endregion

        /* -----------------------------------------------------------------
        * SDK访问的接口
        * -----------------------------------------------------------------*/
        public void sdkLogin(string extId, string username, string password)
        {
            // Fills the shared request with the given credentials. The model is the username plus
            // "Win", for example "u1" gives "u1Win". extId is not used in building this request.
            PrepareLoginRequest();
            loginRequest.deviceDisplayName = string.Empty;
            loginRequest.account = username;
            loginRequest.password = password;
            loginRequest.model = username+"Win";
            string data = JsonUtil.toJson(loginRequest);
            Uri url = this.mUris.getLogin(false);
            HttpRequest httpRequest = new HttpPut(url);
            httpRequest.setData(data);
            log.Info("sdk login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));
            // The response goes to handleLoginResponse, which on success stores the token and runs
            // the shared success handler.
            HttpConnector.postExecute(httpRequest, this.handleLoginResponse, 3);
        }
        public void sdkLogout()
        {
            Uri url = this.mUris.getSDKLogout();
            HttpRequest httpRequest = new HttpPut(url);
            HttpConnector.postExecute(httpRequest, this.handleLogoutResponse, 3);
        }

        /// <summary>
        /// Looks up an SDK user. The result, or null with the status, is reported through
        /// onRestSDKUserResponse.
        /// </summary>
        public void sdkGetUser(string extId ,string displayName, string extUserId)
        {
            Uri url = this.mUris.getSDKUser(extId,displayName, extUserId);
            HttpRequest httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, this.handleSDKUserResponse, 3);
        }

        public void sdkLoginSN(string extId, string sn)
        {
            Uri url = this.mUris.getSDKLoginSN(extId);
            HttpRequest httpRequest = new HttpPut(url);
            // The JSON body is assembled by string concatenation from sn, with the model fixed to
            // "winsdk".
            httpRequest.setData("{ \"sn\": \"" + sn + "\", \"model\": \"winsdk\" }");
            HttpConnector.postExecute(httpRequest, this.handleGalvelioRoomLoginResponse, 3);
        }

        public void sdkActivateSN(string activateCode, string sn)
        {
            Uri url = this.mUris.getSDKActivateSN();
            HttpRequest httpRequest = new HttpPost(url);
            // The activation body is also built by concatenation, from activateCode and sn, with
            // the model "winsdk".
            httpRequest.setData("{  \"activationCode\": \"" + activateCode + "\",  \"sn\": \"" + sn + "\",  \"model\":\"winsdk\" }");
            HttpConnector.postExecute(httpRequest, this.handleGalvelioRoomTouchLicenseActiveResponse, 3);
        }

        private void handleSDKUserResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            if (restResponseStatus == RestAPIResults.NoError && httpResponse.hasData())
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKUserResponse response = (SDKUserResponse)JsonUtil.toObject(buf, typeof(SDKUserResponse));
                this.mCallbacks.onRestSDKUserResponse(response, RestAPIResults.NoError);
            }
            else
            {
                this.mCallbacks.onRestSDKUserResponse(null, restResponseStatus);
            }
        }

        /// <summary>
        /// Serializes the caller's SDKConferenceRequest to JSON and POSTs it to the conference URL
        /// for extId.
        /// </summary>
        public void sdkGetConference(string extId, SDKConferenceRequest request)
        {
            Uri url = this.mUris.getSDKConference(extId);
            string data = JsonUtil.toJson(request);
            HttpRequest httpRequest = new HttpPost(url);
            httpRequest.setData(data);
            HttpConnector.postExecute(httpRequest, this.handleSDKConferenceResponse, 3);
        }

        private void handleSDKConferenceResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            if (restResponseStatus == RestAPIResults.NoError && httpResponse.hasData())
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKConferenceResponse response = (SDKConferenceResponse)JsonUtil.toObject(buf, typeof(SDKConferenceResponse));
                this.mCallbacks.onRestSDKConferenceResponse(response, RestAPIResults.NoError);
            }
            else
            {
                this.mCallbacks.onRestSDKConferenceResponse(null, restResponseStatus);
            }


        }
        /* -----------------------------------------------------------------
        * Login & logout接口
        * -----------------------------------------------------------------*/
        public void Login(string username, string password, LoginResponse loginRep)
        {
            if (loginRep != null)
            {
                HttpConnector.postRunAction(()=> { this.handleLoginSuccessResponse(loginRep, RestAPIResults.NoError);});
            }
            else
            {
                if (mUris.IsNeedQueryZoneDomain())
                {
                    // The zone query describes the caller as a PC_CLIENT with the given username.
                    // Any non-success code from it is passed to the login listener unchanged.
                    GetZoneDomainObs(CreateZoneDomainParam(WinDeviceType.PC_CLIENT, username)).SubscribeOnTaskPool()
                        .XySubscribe(result =>
                        {
                            if (result.IsNoError())
                            {
                                LoginAction(username, password);
                            }
                            else
                            {
                                this.mCallbacks.onRestLoginResult(null, result.Code);
                            }
                        }, exception =>
                        {
                            this.mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                        });
                }
                else
                {
                    LoginAction(username, password);
                }
            }
        }
        /// <summary>
        /// Runs the password login pipeline. It first fetches the public key, then the login type
        /// for the account and current server address, then performs the actual login. A public key
        /// error is thrown as RxHttpException so that the error handler can report its original
        /// code.
        /// </summary>
        private void LoginAction(string username, string password)
        {
            PrepareLoginRequest();
            // temploginRequest refers to the same object as the shared loginRequest, not a copy,
            // so the field changes below apply directly to the shared request.
            LoginRequest temploginRequest = loginRequest;
            temploginRequest.deviceDisplayName = string.Empty;
            temploginRequest.account = username;
            temploginRequest.password = password;
            temploginRequest.model = username + "Win";
            // Records whether the password counts as enhanced, according to PasswordProtection.
            temploginRequest.enhancePassword = PasswordProtection.IsEnhancePassword(password);

            // mUris keeps the same model string sent in the request.
            mUris.model = temploginRequest.model;
            log.Info("normal login loginRequest:" + LogUtil.Base64Log(temploginRequest.ToString()));
            InitAPI.GetPublicKey().SelectMany((pubKeyRes) =>
                   {
                       if (pubKeyRes.IsNoError())
                       {
                           // The server's public key is stored on the request before the login
                           // type lookup.
                           temploginRequest.pubKey = pubKeyRes.Data.pubKey;

                           return InitAPI.GetLoginType(temploginRequest.account, this.mUris.ServerAddress?.mServerAddress);
                       }
                       else
                       {
                           throw new RxHttpException(pubKeyRes.Code);
                       }
                   }).XySubscribe(authRes =>
                   {
                       // Assigns the same object back to loginRequest once the pipeline has
                       // produced a login type result.
                       loginRequest = temploginRequest;

                       if (authRes.IsNoError())
                       {
                           // Whether the login is sent encrypted is decided by the login type
                           // returned from the server.
                           LoginWithRequest(authRes.Data.IsEncryptLogin(), temploginRequest);
                       }
                       else
                       {
                           this.mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                       }
                   }, exception =>
                   {
                       log.Info($"login error:{exception}");
                       // Errors that started as HTTP status failures keep their own code. Any
                       // other exception is reported as ServerError.
                       if (exception is RxHttpException)
                       {
                           var rxException = (RxHttpException)exception;
                           this.mCallbacks.onRestLoginResult(null, rxException.Code);
                       }
                       else
                       {
                           this.mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                       }

                   });



        }

        /// <summary>
        /// Sends the prepared request and passes the result, together with the encryption choice,
        /// to HandleLoginResponse so that a fallback can be decided there.
        /// </summary>
        private void LoginWithRequest(bool encryptLogin, LoginRequest mloginRequest)
        {

            InitAPI.Login(mloginRequest, encryptLogin).SubscribeOnTaskPool().XySubscribe(result =>
            {
                HandleLoginResponse(result, encryptLogin);
            });

        }

        /// <summary>
        /// Joins value and type with "@", for example "42" and "PC" give "42@PC".
        /// </summary>
        private string startCallUri(string value, string type)
        {
            return value + "@" + type;
        }

        /// <summary>
        /// Token-login response handler. The LoginResponse sits inside the data field of a
        /// TokenLoginResponse envelope. On success it goes to the shared success handler, which
        /// reports the login result. A failure status passes the raw HttpResponse itself to
        /// onRestLoginResult.
        /// </summary>
        private void handleTokenLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            TokenLoginResponse response = null;

            LoginResponse loginResponse = null;

            if (restResponseStatus == RestAPIResults.NoError)
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);

                try
                {
                    log.Info("---login--- handleTokenLoginResponse:" + LogUtil.Base64Log(buf));
                    response = (TokenLoginResponse)JsonUtil.toObject(buf, typeof(TokenLoginResponse));
                    if (response != null)
                    {
                        loginResponse = response != null ? response.data : null;
                        // The identity is empty when mUris.isRalvozoLogin is set; otherwise it is
                        // the account from the shared request.
                        loginResponse.indentity = mUris.isRalvozoLogin ? "" : loginRequest.account;

                        handleLoginSuccessResponse(loginResponse, restResponseStatus);
                    }

                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    restResponseStatus = RestAPIResults.ServerError;
                    this.mCallbacks.onRestLoginResult(loginResponse, restResponseStatus);
                }
            }
            else this.mCallbacks.onRestLoginResult(httpResponse, restResponseStatus);

        }

        /// <summary>
        /// On success this stores the token, runs the shared success handler, and then reports the
        /// token. If an encrypted login fails with E_1000005_NeedNormalLoginAgain, it resends the
        /// same request unencrypted once. That retry passes encryptLogin false, so a second failure
        /// cannot loop back here.
        /// </summary>
        private void HandleLoginResponse(RxHttpResult<LoginResponse> result, bool encryptLogin = false)
        {

            if (result.IsNoError())
            {
                LoginResponse loginResponse = result.Data;
                log.Info("---login--- response:" + LogUtil.Base64Log(JsonUtil.toJson(loginResponse)));
                loginResponse.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                HttpRequest.TOKEN = loginResponse?.token;
                handleLoginSuccessResponse(loginResponse, result.Code);
                this.mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
            }
            else
            {
                log.Info($"---login--- errorMsg:{result.ErrorDataBuf}");
                if (encryptLogin && result.Code == RestAPIResults.E_1000005_NeedNormalLoginAgain)
                {
                    LoginWithRequest(false, this.loginRequest);
                }
                else
                {
                    // Other failures report the server's error body parsed as ErrorResponse,
                    // together with the failure code.
                    ErrorResponse error = JsonUtil.toObject<ErrorResponse>(result.ErrorDataBuf);
                    this.mCallbacks.onRestLoginResult(error, result.Code);
                }
            }
        }

        /// <summary>
        /// HttpResponse-based login handler used by sdkLogin. Success follows the same order as
        /// HandleLoginResponse: identity, token, shared success handler, then token callback. On
        /// failure the body is parsed as ErrorResponse. If that parse throws, only a log line is
        /// written and the listener receives a null error with the status.
        /// </summary>
        private void handleLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;
            ErrorResponse error = null;
            if (restResponseStatus == RestAPIResults.NoError)
            {
                try
                {
                    var buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    response.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                    HttpRequest.TOKEN = response.token;
                    handleLoginSuccessResponse(response, restResponseStatus);
                    this.mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    restResponseStatus = RestAPIResults.ServerError;
                    // On the success-status path, the login result is reported here only when an
                    // exception occurs. Otherwise handleLoginSuccessResponse has already reported
                    // it.
                    this.mCallbacks.onRestLoginResult(response, restResponseStatus);
                }
            }
            else
            {
                try
                {
                    var buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---loginerror --- response:" + LogUtil.Base64Log(buf));
                    error = (ErrorResponse)JsonUtil.toObject(buf, typeof(ErrorResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleLoginErrorResponse, JsonUtil.toObject exception:" + e.StackTrace);
                }
                this.mCallbacks.onRestLoginResult(error, restResponseStatus);
            }
        }

        /* -----------------------------------------------------------------
        * 获取分会场号
        * -----------------------------------------------------------------*/

        public void GetDefaultSite(string callUrl)
        {
            Uri uri = mUris.getDefaultSite(callUrl);
            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, (httpResponse) =>
            {
                RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetDefaultSite res: " + restResponseStatus.ToString());
                if (restResponseStatus == RestAPIResults.NoError && httpResponse.hasData())
                {
                    try
                    {
                        var buf = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("<--handleGetDefaultSite resp info --> buf :" + buf);
                        AutonetTestServer response = (AutonetTestServer)JsonUtil.toObject(buf, typeof(AutonetTestServer));
                        mCallbacks.onRestGetDefaultSite(response, restResponseStatus);
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                        mCallbacks.onRestGetDefaultSite(null, RestAPIResults.ServerError);
                    }

                }
                else
                {
                    mCallbacks.onRestGetDefaultSite(null, restResponseStatus);
                }
            }, 3);
        }

        /* -----------------------------------------------------------------
        * 获取会议号
        * -----------------------------------------------------------------*/
        public void GetcloudMeetingNum(string meetingNum)
        {
            Uri uri = mUris.getCloudMeetingResource(meetingNum);
            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, (httpResponse) =>
            {
                RestAPIResults restResponseStatus = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetcloudMeetingNum res: " + restResponseStatus.ToString());
                if (restResponseStatus == RestAPIResults.NoError && httpResponse.hasData())
                {
                    try
                    {
                        var buf = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("<--handleGetcloudMeetingNum resp info --> buf :" + LogUtil.Base64Log(buf));
                        CloudMeetingResponseData response = (CloudMeetingResponseData)JsonUtil.toObject(buf, typeof(CloudMeetingResponseData));
                        mCallbacks.onRestGetMeetingNum(response.CloudMeetingData, restResponseStatus);
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                        mCallbacks.onRestGetMeetingNum(null, RestAPIResults.ServerError);
                    }

                }
                else
                {
                    mCallbacks.onRestGetMeetingNum(null, restResponseStatus);
                }
            }, 3);
        }

        /* -----------------------------------------------------------------
        * 获取软签名
        * -----------------------------------------------------------------*/
        [Obsolete]
        public void GetSoftSign(SignVo vo)
        {
            Uri uri = mUris.getSoftSignUri();
            HttpRequest httpRequest = new HttpPost(uri);
            httpRequest.setData(JsonUtil.toJson(vo));
            HttpConnector.postExecute(httpRequest, (resp) =>
            {
                RestAPIResults restResponseStatus = GetRestResponseStatusCode(resp);
                log.Info("handleGetSoftSignResponse res: " + restResponseStatus.ToString());
                if (restResponseStatus == RestAPIResults.NoError && resp.hasData())
                {
                    var buf = Encoding.UTF8.GetString(resp.Data);
                    log.Info("<-handleGetSoftSignResponse --> buf :" + buf);
                    SignResponse response = (SignResponse)JsonUtil.toObject(buf, typeof(SignResponse));
                    mCallbacks.onRestGetSoftSign(response, restResponseStatus);
                }
            }, 3);
        }
        #region ++++++++++++++++++++++++GalvelioRoom_Login+++++++++++++++
        /// <summary>
        /// Declared and initialised to null; no member here assigns or reads it.
        /// </summary>
        private string sitePathId = null;

        /// <summary>
        /// Room-device login by serial number and model, both of which are remembered first. A
        /// cached lastLoginResp is replayed through the success handler without network traffic.
        /// Otherwise, when the stored domain server equals the manager's ZoneHost, a zone domain
        /// lookup describing the device runs before the login request.
        /// </summary>
        public void GalvelioRoomlogin(string sn, string model, LoginEPResponse lastLoginResp)
        {
            this.mGalvelioRoomSn = sn;
            this.mUris.model = model;

            if (lastLoginResp != null)
            {

                    HttpConnector.postRunAction(()=> { this.handleGalvelioRoomLoginSuccess(lastLoginResp, RestAPIResults.NoError);});
              
            }
            else
            {

                //如果已存在的域名，是nemo的域名则执行新的获取域名接口
                if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
                {
                    // Device description passed to the zone lookup: type BRUCE, not a touch
                    // device, and the serial number.
                    Dictionary<string, object> extInfo = new Dictionary<string, object>();
                    extInfo.Add("Type", VellaLix.Service.Types.WinDeviceType.BRUCE);
                    extInfo.Add("IsTouch", false);
                    extInfo.Add("sn", sn);
                    GetZoneDomain(() =>
                    {
                        NemeRoomLoginAction(sn, model);
                    }, extInfo);
                }
                else
                {
                    NemeRoomLoginAction(sn, model);
                }
            }
        }
        /// <summary>
        /// PUTs {"sn":..., "model":...} built by concatenation to the same login URL that sdkLogin
        /// uses.
        /// </summary>
        private void NemeRoomLoginAction(string sn, string model)
        {
            string data = "{\"sn\":\"" + sn + "\", \"model\":\"" + model + "\"}";
            Uri url = this.mUris.getLogin(false);
            HttpRequest httpRequest = new HttpPut(url);
            httpRequest.setData(data);
            HttpConnector.postExecute(httpRequest, this.handleGalvelioRoomLoginResponse, 3);
        }
        #endregion
        #region ++++++++++++++++++++++++ The Third Login ++++++++++++++++++++++++++
        /// <summary>
        /// Holds a third-party login request; null until something assigns it.
        /// </summary>
        private ThirdLoginRequest ThirdRequest = null;
        #endregion

        #region ++++++++++++++++++++++++++ Scan && Tech Login ++++++++++++++++++++++++++
        /// <summary>
        /// Request and ticket holders for QR and scan-based logins; each starts out null.
        /// </summary>
        private QrCodeLoginRequest qrLoginRequest = null;
        private LXLoginRequest lxLoginRequest = null;
        private ScanLoginTickets tickets = null;
        /// <summary>
        /// Call info type for this flow; it starts as NORMAL.
        /// </summary>
        private CallInfoType NemoCallType = CallInfoType.NORMAL;
        #endregion

        #region +++++++++++++++++++++++ Phone Login ++++++++++++++++++++++++++
        /// <summary>
        /// Unlike the other login request holders, the phone login request is created up front, so
        /// it is never null.
        /// </summary>
        private PhoneLoginRequest phoneRequest = new PhoneLoginRequest();
        #endregion
    }
}
