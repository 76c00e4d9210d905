/*
 * Handles the session side of the REST client. After a login response arrives, it copies the
 * user's keys and ids into the shared mUris and mProvision state and then starts a chain of
 * follow-up requests, each of which reports back through mCallbacks. It also obtains and refreshes
 * the token held in the static HttpRequest.TOKEN, fetches the server signature info and stamps it
 * with a local time, and keeps per-account status records in mDbMgr under keys of the form
 * "AccountStatus_" plus the identity. Every request is handed to HttpConnector with a response
 * handler. Each handler first maps the response through GetRestResponseStatusCode, which also
 * raises the shared 401 notification before the handler looks at the result.
 */
using System;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service.Types;
using System.Collections.Generic;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using System.Text;
using WinXYSDK;
using System.Security.Cryptography;
using VellaLix.Module.DataCenter;
namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// One logger named "RestAPI" is shared by every part of this partial class, so log lines
        /// from all REST handlers appear under the same logger name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("RestAPI");
        
        /// <summary>
        /// Queries the zone domain and runs action only when the query returns a non-empty Data
        /// with no error. The action is the caller's next login step, so a failed lookup never
        /// reaches the login request itself.
        /// </summary>
        private void GetZoneDomain(System.Action action, Dictionary<string, object> paramMap = null)
        {
            log.Info("<-- GetZoneDomain -->");
            // The optional paramMap is passed straight to GetZoneDomainObs. Callers use it to
            // describe the device, for example a type, a touch flag and a serial number.
            GetZoneDomainObs(paramMap).XySubscribe(result =>
            {
                if (!string.IsNullOrEmpty(result.Data) && result.IsNoError())
                {
                    action?.Invoke();
                }
                else
                {
                    // A successful call with empty Data or an error code is reported as a login
                    // failure, because the zone lookup only exists to prepare a login.
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            },
            exception=> {
                // On an exception, both the login listener and the zone domain listener receive
                // ServerError, so either one waiting on the outcome is released.
                mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                mCallbacks.onRestGetZoneDomain(null, RestAPIResults.ServerError);
            });
        }

        /// <summary>
        /// Shared success path for every named-user login flow: password, token, auto-register and
        /// cached replay. It records the session identity into mUris and mProvision, starts the
        /// follow-up requests, and always ends by calling onRestLoginResult exactly once with the
        /// final result.
        /// </summary>
        private void handleLoginSuccessResponse(LoginResponse response, RestAPIResults result)
        {
            // For the APPSDK device type, a "&deviceType=5" suffix is set on the URL builder
            // before any follow-up request is built.
            if(mUris.mDeviceType == WinDeviceType.APPSDK)
            {
                mUris.setUrlDeviceType("&deviceType=5");
            }

            try
            {
                loginData = response;
                // The security key, user id and device id must be stored before the follow-up
                // calls below, because those calls build their URLs through the same mUris and
                // mProvision objects.
                mUris.mSecureKey = response.securityKey;
                mUris.userid = response.userProfile.id;
                mProvision.deviceId = response.userDevice.id;

                // The enterprise id is overwritten only when the response carries a non-empty
                // value, so a response without one keeps the previously stored id.
                if (string.IsNullOrEmpty(response.userDevice.enterpriseId) == false)
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }

                mUserProfile = response.userProfile;
                
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();
                    // When the server gives no callUri, the call URI is built by startCallUri as
                    // "<userId>@<deviceType>". For example, id 42 with device type "PC" gives
                    // "42@PC".
                    mProvision.uri = string.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : response.callUri;
                }

                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                // Get server config
                getServerConfig();

                // get device config
                getDeviceConfig();

                GetBaseInfo();
                GetMakeCallBaseInfo();

                // get contact version
                checkContactVersion();

                // get custom config
                getCustomConfig();
                // GetMultiConfig prefers the stored account record's timestamp over
                // enterpriseSecurityConfigTimeMillis; see the private overload below.
                GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                // get device list
                getDeviceList();

                // Get cloud meeting list
                getCloudMeetingList(-1);

                // The profile change is announced with the admin flag from the response and false
                // as the final argument. The anonymous login path passes false for both of these
                // flags.
                mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);

                // get enterprise info
                getEnterpriseInfo();
            }
            catch (Exception e)
            {
                // Any exception while applying the response or starting the follow-ups is only
                // logged. It downgrades the reported result to ServerError, but the requests
                // already started are not cancelled.
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);

                result = RestAPIResults.ServerError;
            }

            log.Info("handleLoginSuccessResponse result: " + result.ToString());
            // This line runs on both the success and the exception path, so listeners always get
            // one login result from this method.
            mCallbacks.onRestLoginResult(response, result);
        }
        
        public void EndMeeting(string meetingId, string callUri, string conferenceNo)
        {
            log.Info("endMeeting rest:meetingId:" + meetingId + ", callUri:" + callUri + ", conferenceNo:" + conferenceNo);
            Uri uri = mUris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);
            VellaLix.Utils.http.HttpRequest request = new HttpPost(uri);
            // The response is routed to HandleEndMeetingResponse, which reports through
            // onRestEndMeeting.
            HttpConnector.postExecute(request, HandleEndMeetingResponse, 3, null, true);
        }

        private void HandleEndMeetingResponse(HttpResponse response)
        {
            // The body is parsed into EndMeetingResponse only for NoError. For any other status
            // the callback receives a null message together with that status.
            RestAPIResults result = GetRestResponseStatusCode(response);

            log.Info(string.Format("handleEndMeetingResponse response:{0}", result));
            EndMeetingResponse message = null;
            if (result == RestAPIResults.NoError)
            {
                message = (EndMeetingResponse)JsonUtil.toObject(Encoding.UTF8.GetString(response.Data),
                    typeof(EndMeetingResponse));                
            }

            mCallbacks.onRestEndMeeting(message, result);
        }

        /// <summary>
        /// Returns true only when a stored account status exists for the identity and its
        /// retryLogin flag is set. An empty lookup that parses to no object yields false.
        /// </summary>
        private bool CheckNeedRelogin(string indentity)
        {
            string accountStatus = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);
            AccountStatus status = JsonUtil.toObject<AccountStatus>(accountStatus);
            return status != null&&status.retryLogin;
        }

        /// <summary>
        /// Read-modify-write of the account status record. The existing record is loaded, or a new
        /// one is created if none parses, then account and updateTimeMillis are set and the JSON is
        /// stored back under the same key, keeping any other stored fields.
        /// </summary>
        private void UpdateAccountStatus(string identity, long time)
        {
            log.Info(string.Format("UpdateAccountStatus, identity:{0}, time:{1}", identity, time));
            string accountStatus = mDbMgr.getCommonStringInfo("AccountStatus_" + identity, false);
            AccountStatus status = JsonUtil.toObject<AccountStatus>(accountStatus) ?? new AccountStatus();
            status.account = identity;
            status.updateTimeMillis = time;
            mDbMgr.updateCommonStringInfo("AccountStatus_" + identity, JsonUtil.toJson(status), false);            
        }

        /// <summary>
        /// Chooses the timestamp for the multi-config request. A stored account record wins over
        /// the caller's updateTime. For example, stored 1000 and server value 2000 sends 1000. Only
        /// the first login for an identity, with no record yet, uses and persists the passed value.
        /// </summary>
        private void GetMultiConfig(string indentity, long updateTime = 0)
        {
            string accountStatus = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);
            AccountStatus status = JsonUtil.toObject<AccountStatus>(accountStatus);
            if (status != null)
            {
                updateTime = status.updateTimeMillis;
            }
            else
            {
                status = new AccountStatus
                {
                    updateTimeMillis = updateTime
                };
            }
            // The record is written back in both branches. The first call for an identity
            // therefore creates its "AccountStatus_" entry, and later logins reuse the same
            // timestamp until UpdateAccountStatus changes it.
            mDbMgr.updateCommonStringInfo("AccountStatus_" + indentity, JsonUtil.toJson(status), false);
            GetMultiConfig(indentity, updateTime, "all");
        }

        //http get multiconfig
        public void GetMultiConfig(string indentity, long updateTimeMillis, string configType)
        {
            log.Info(string.Format("GetMultiConfig, userId:{0}, updateTimeMills:{1}, configType:{2}", indentity, updateTimeMillis, configType));
            Uri uri= mUris.GetMultiConfigUri(updateTimeMillis, configType);
            // The URI is passed through LogUtil.Base64Log before logging, as is done for other
            // URIs and bodies that carry account data.
            log.Info("GetMultiConfig, uri:" + LogUtil.Base64Log(uri.ToString()));
            VellaLix.Utils.http.HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, response =>
            {
                RestAPIResults result = this.GetRestResponseStatusCode(response);
                log.Info(string.Format("HandleMultiConfig, results:{0}", result));
                MultiConfig data = null;
                if (result == RestAPIResults.NoError)
                {
                    string strBuff = Encoding.UTF8.GetString(response.Data);
                    log.Info("GetMultiConfig buff:" + strBuff);
                    data = JsonUtil.toObject<MultiConfig>(strBuff);
                    if (data != null)
                    {
                        data.userId = indentity;
                    }
                }
                mCallbacks.onRestMultiConfig(data, result);
            }, 3, null, true);
        }
        /// <summary>
        /// Asks whether the account uses enhanced passwords. Any failure, empty body or unparseable
        /// body reports false, and the callback carries only the flag, not the status.
        /// </summary>
        public void GetEnhancePasswordConfig(string account)
        {
            log.Info("GetEnhancePasswordConfig: account:" + account);
            Uri uri = mUris.GetEnhancePasswordConfigUri(account);
            VellaLix.Utils.http.HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, (response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("GetEnhancePasswordConfig: results:{0}", result));
                bool enhancePassword = false;
                if (result == RestAPIResults.NoError)
                {
                    EnhancePasswordConfig enhancePasswordConfig = JsonUtil.toObject<EnhancePasswordConfig>(Encoding.UTF8.GetString(response.Data));
                    if (enhancePasswordConfig != null)
                    {
                        enhancePassword = enhancePasswordConfig.enhancePassword;
                    }
                }
                mCallbacks.onRestEnhancePasswordConfig(enhancePassword);
            }), 3, null, true);
        }

        // type_devicestate
        public void sendDeviceState(String stateMsg, double delay = 0.0)
        {
            log.Info("<-- sendDeviceState -->: " + stateMsg);
            Uri uri = mUris.getDeviceStateUrl();
            VellaLix.Utils.http.HttpRequest request = new HttpPost(uri);
            request.setData(stateMsg);

            HttpConnector.postExecuteOnSecondThread(request, handleSendDeviceStateResponse, 5, delay);
        }

        /// <summary>
        /// Only the mapped status is reported; the response body is not read.
        /// </summary>
        private void handleSendDeviceStateResponse(VellaLix.Utils.http.HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleSendDeviceStateResponse result: " + result.ToString());
            mCallbacks.onRestDeviceStateResponse(result);
        }

        /// <summary>
        /// Fetches base info and reports only its virtualCellPhone flag. Errors and unparseable
        /// bodies fall back to false, and the callback does not carry the status.
        /// </summary>
        public void GetBaseInfo()
        {
            Uri uri = mUris.GetBaseInfoUri();
            VellaLix.Utils.http.HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, response =>
            {
                RestAPIResults result = this.GetRestResponseStatusCode(response);
                log.Info(string.Format("GetBaseInfo result: {0}", result));
                var virtualCellPhone = false;
                if (result == RestAPIResults.NoError)
                {
                    var baseInfo = JsonUtil.toObject<BaseInfo>(Encoding.UTF8.GetString(response.Data));
                    if (baseInfo != null)
                    {
                        virtualCellPhone = baseInfo.virtualCellPhone;
                    }
                }
                mCallbacks.onRestBaseInfo(virtualCellPhone);
            }, 3, null, true);
        }

        /// <summary>
        /// Unlike GetBaseInfo, this response is wrapped in a RestBaseResult envelope. The payload
        /// is taken from its data field, and the status is passed to the listener with a null
        /// payload on failure.
        /// </summary>
        public void GetMakeCallBaseInfo()
        {
            Uri uri = mUris.GetMakeCallBaseInfoUri();
            VellaLix.Utils.http.HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, response =>
            {
                RestAPIResults result = this.GetRestResponseStatusCode(response);
                log.Info(string.Format("GetMakeCallBaseInfo result:{0}", result));
                MakeCallBaseInfo makeCallBaseInfo = null;
                if (result == RestAPIResults.NoError)
                {
                    var info = JsonUtil.toObject<RestBaseResult<MakeCallBaseInfo>>(Encoding.UTF8.GetString(response.Data));
                    if (info != null)
                    {
                        makeCallBaseInfo = info.data;
                    }
                }
                mCallbacks.onRestMakeCallBaseInfo(makeCallBaseInfo, result);
            }, 3, null, true);
        }

        /// <summary>
        /// Creates or logs in an SDK user in one PUT. The JSON body describes this machine: serial
        /// number, core count and CPU name from mCpuSpec, device type 5, freq fixed at 0, and empty
        /// display name and model.
        /// </summary>
        public void sdkAutoRegisterAndLogin(string extId, string displayName, string extUserId)
        {
            Uri uri = mUris.getSDKAutoRegisterAndLoginUrl(extId, displayName, extUserId);

            VellaLix.Utils.http.HttpRequest request = new HttpPut(uri);
            request.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.CONTENT_TYPE_JSON);

            var autoRegisterAndLogin = new AutoRegisterAndLogin();
            autoRegisterAndLogin.deviceSn = SysInfoUtil.getSystemSerial();
            autoRegisterAndLogin.deviceType = 5;
            autoRegisterAndLogin.cores = mCpuSpec.CPU_NumberOfCores;
            autoRegisterAndLogin.freq = 0;
            autoRegisterAndLogin.cpu = mCpuSpec.CPU_Name;
            autoRegisterAndLogin.deviceDisplayName = string.Empty;
            autoRegisterAndLogin.model = string.Empty;

            string param = JsonUtil.toJson(autoRegisterAndLogin);
            request.setData(param);

            // Both the URI and the body go through LogUtil.Base64Log before logging.
            log.Info("sdkAutoRegisterAndLogin loginRequest:" + LogUtil.Base64Log(request.Uri.ToString()) + "body: " + LogUtil.Base64Log(param));

            HttpConnector.postExecute(request, handleAutoRegisterAndLogin, 3, null, true);
        }

        /// <summary>
        /// On a parsable success, the token from the body becomes the process-wide
        /// HttpRequest.TOKEN before the shared success handler runs. The token callback fires only
        /// after the login result has been reported.
        /// </summary>
        private void handleAutoRegisterAndLogin(VellaLix.Utils.http.HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            log.Info("handleAutoRegisterAndLogin: result=" + result.ToString());
            if (response != null && result == RestAPIResults.NoError && response.hasData())
            {
                LoginResponse loginResponse = JsonUtil.toObject<LoginResponse>(Encoding.UTF8.GetString(response.Data));
                if (loginResponse != null)
                {
                    log.Info("handleAutoRegisterAndLogin:  login response received");
                    HttpRequest.TOKEN = loginResponse?.token;
                    handleLoginSuccessResponse(loginResponse, RestAPIResults.NoError);
                    mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                else
                {
                    // A success status whose body does not parse into a LoginResponse is reported
                    // as NoResponse rather than as the HTTP-derived status.
                    mCallbacks.onRestLoginResult(null, RestAPIResults.NoResponse);
                }
            }
            else
            {
                mCallbacks.onRestLoginResult(null, result);
            }
        }

        /// <summary>
        /// Does nothing except log when no token is held, so a refresh cannot be issued before a
        /// login has stored HttpRequest.TOKEN.
        /// </summary>
        public void refreshToken()
        {
            if (VellaLix.Utils.http.HttpRequest.TOKEN != null)
            {
                Uri uri = mUris.getRefreshTokenUrl();
                VellaLix.Utils.http.HttpRequest request = new HttpPost(uri);
                // The body is assembled by hand as {"refresh_token":"<value>"} from the current
                // token's refresh_token.
                string param = "{\"refresh_token\":\"" + VellaLix.Utils.http.HttpRequest.TOKEN.refresh_token + "\"}";

                request.setData(param);
                HttpConnector.postExecute(request, handleRefreshToken, 3, null, true);
            }
            else
            {
                log.Info("---refreshToken--- TOKEN is null");
            }
        }

        /// <summary>
        /// On success the whole HttpRequest.TOKEN is replaced by the data field of the response. A
        /// success body without data sets TOKEN to null and reports NoResponse, which also stops
        /// later refreshToken calls until a new login.
        /// </summary>
        private void handleRefreshToken(VellaLix.Utils.http.HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            if (result == RestAPIResults.NoError && response.hasData())
            {
                RefreshToken refreshToken = JsonUtil.toObject<RefreshToken>(Encoding.UTF8.GetString(response.Data));
                HttpRequest.TOKEN = refreshToken?.data;
                if (HttpRequest.TOKEN != null)
                {
                    mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                else
                {
                    mCallbacks.onRefreshTokenResult(null, RestAPIResults.NoResponse);
                }
            }
            else
            {
                mCallbacks.onRefreshTokenResult(null, result);
            }
        }

        /// <summary>
        /// Fetches server signature info into the static HttpRequest.ServerSignatureInfo. Nothing
        /// is reported through mCallbacks; callers read the static field afterwards.
        /// </summary>
        public void GetServerSignatureInfo()
        {
            Uri uri = mUris.getServerSignatureInfoUrl();
            VellaLix.Utils.http.HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleServerSignatureInfo, 3, null, true);
        }

        private void handleServerSignatureInfo(VellaLix.Utils.http.HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            if (result == RestAPIResults.NoError && response.hasData())
            {
                try
                {
                    // The body is treated as a JSON envelope, and only its "data" member is
                    // deserialized into ServerSignatureInfo. A missing "data" leaves the previous
                    // value in place.
                    Newtonsoft.Json.Linq.JObject items = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(Encoding.UTF8.GetString(response.Data));
                    if (items != null && items["data"] != null)
                    {
                        HttpRequest.ServerSignatureInfo = JsonUtil.toObject<ServerSignatureInfo>(items["data"].ToString());
                        if (HttpRequest.ServerSignatureInfo != null)
                        {
                            // Records the local Unix time in milliseconds (UTC since 1970-01-01)
                            // at which the info arrived, as getSignatureLocaltimestamp.
                            TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            HttpRequest.ServerSignatureInfo.getSignatureLocaltimestamp = (Convert.ToInt64(span.TotalMilliseconds));
                        }
                    }
                }
                catch (Exception e)
                {
                    // A malformed body clears the signature info instead of keeping an older
                    // value.
                    HttpRequest.ServerSignatureInfo = null;
                    log.Error("---handleServerSignatureInfo--- param error: " + e.Message);
                }
            }
            else
            {
                // Any error status, or a success without a body, also clears the signature info.
                HttpRequest.ServerSignatureInfo = null;
            }

            // Logs the raw body on every path, including errors, or an empty string when there is
            // no response data.
            log.Info("---handleServerSignatureInfo--- ServerSignatureInfo=" + (response?.Data != null ? Encoding.UTF8.GetString(response.Data) : string.Empty));
        }
    }
}
