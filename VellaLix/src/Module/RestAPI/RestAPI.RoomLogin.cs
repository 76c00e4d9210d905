/*
 * Logs a room device in with a machine code, then loads the room's configuration and data from the
 * REST server, and also handles logout, license activation, face sign-in and vote requests. Each
 * public method builds a URI from mUris, wraps it in an HttpGet, HttpPut or HttpPost and queues it
 * with HttpConnector.postExecute, naming a handler method or lambda. Each handler maps the
 * response through GetRestResponseStatusCode, decodes the body as UTF-8, deserializes it with
 * JsonUtil and reports through mCallbacks. Login fills the shared mUris, mProvision,
 * mGalvelioRoomSn and the static HttpRequest.TOKEN before it starts the follow-up requests that
 * read them, and logout clears most of that state again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using VellaLix.Utils;
using log4net;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Completion handler for the touch login PUT. The body is parsed only when the status is
        /// NoError and data is present. A successful parse sets the token, then runs
        /// handleGalvelioRoomLoginSuccess, and onRefreshTokenResult fires only if that method
        /// returns true. An exception from decoding or parsing ends in ServerError through
        /// onRestLoginResult.
        /// </summary>
        private void handleGalvelioRoomLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGalvelioRoomLoginResponse res: " + result.ToString());
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                LoginEPResponse loginResp = null;
                try
                {
                    string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                    log.Info("<--ep login resp info --> length :" + respString.Length);
                    loginResp = (LoginEPResponse)JsonUtil.toObject(respString, typeof(LoginEPResponse));
                    // The static token is set before handleGalvelioRoomLoginSuccess runs, so it is
                    // already in place when that method queues its follow-up requests and when
                    // onRefreshTokenResult reads it. A null parse result clears the token, and the
                    // success method then fails on the null response and reports ServerError
                    // itself.
                    HttpRequest.TOKEN = loginResp != null ? loginResp.token : null;
                    if (handleGalvelioRoomLoginSuccess(loginResp, result))
                        mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                catch (Exception e1)
                {
                    // Only the stack trace is logged, not the exception message.
                    log.Info("handleGalvelioRoomLoginResponse, JsonUtil.toObject exception:" + e1.StackTrace);
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }  
            }
            else
            {
                
                // Reached for any non-NoError status and also for NoError with an empty body, so
                // the listener can receive NoError together with a null response.
                mCallbacks.onRestLoginResult(null, result);
            }
        }

        /// <summary>
        /// Copies the login identity into mUris and mProvision, chooses the call URI, reports
        /// success and then queues every follow-up request. Any exception reports ServerError and
        /// returns false. Fields assigned before the throwing line keep their new values. Examples
        /// are a null loginResp, a non-numeric number, or a null id at the ToString call.
        /// </summary>
        private bool handleGalvelioRoomLoginSuccess(LoginEPResponse loginResp, RestAPIResults result)
        {
            try
            {
                mUris.mSecureKey = loginResp.securityKey;
                // long.Parse throws FormatException for non-numeric text and OverflowException
                // outside the long range. Both are caught below, but mSecureKey has already been
                // overwritten by then.
                mUris.userid = long.Parse(loginResp.number);
                mUris.deviceId = loginResp.id;

                mProvision.deviceId = loginResp.id;
                mProvision.id = loginResp.number;
                //actual uri 
                if (mUris.mDeviceType == WinDeviceType.APPSDK)
                {
                    // For the APPSDK device type the URL device-type suffix is fixed, and the call
                    // URI is always built with the "BRUCE" type, so any callUri from the server is
                    // ignored.
                    mUris.setUrlDeviceType("&deviceType=7");
                    mProvision.uri = startCallUri(mProvision.id, "BRUCE");
                }
                else
                {
                    // Other device types use the server's callUri and fall back to startCallUri
                    // with the provision's own deviceType only when callUri is null or empty.
                    mProvision.uri = string.IsNullOrEmpty(loginResp.callUri) ? startCallUri(mProvision.id, mProvision.deviceType)
                         : loginResp.callUri;
                }

                mProvision.displayName = loginResp.name;
                // The serial is replaced only by a non-empty value that differs from the stored
                // one, so a missing or empty sn keeps the previous serial. getPortExpire below
                // reads this field, so the update must come before it.
                if (loginResp.sn != null && loginResp.sn.Length > 0 && mGalvelioRoomSn != loginResp.sn)
                {
                    mGalvelioRoomSn = loginResp.sn;
                }

                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                // Success is reported with the caller's result before any follow-up request is
                // queued.
                mCallbacks.onRestLoginResult(loginResp, result);
                // Each call from here on queues its own request and reports through its own
                // callback, so a failed follow-up response does not change the true returned here.
                // If one of these calls throws, though, the catch reports ServerError through
                // onRestLoginResult after success was already reported above.
                checkContactVersion();

                GetGalvelioRoomDeviceInfo(loginResp.id.ToString());
                getGalvelioRoomServerConfig();
                getCustomizedFeatures();
                getFeatureProvision();
                getCloudMeetingList(-1);
                getPortExpire();
                // A start time of 0 makes getScheduledEvents use the current UTC time, so this
                // asks for 30 days starting now.
                getScheduledEvents(0L, 30);
                getEnterpriseInfo();
                return true;
            }
            catch (Exception e)
            {
                log.Info("GalvelioRoomLoginSuccessHandle, exception:" + e.StackTrace);
                mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                return false;
            }
        }

        /// <summary>
        /// Returns the serial kept from the latest login response that carried a non-empty sn.
        /// Until then it returns the field's initial value.
        /// </summary>
        public string GetGalvelioRoomSN()
        {
            return mGalvelioRoomSn;
        }


        /// <summary>
        /// If the configured domain server equals the ServerManager zone host, the zone domain is
        /// resolved first through GetZoneDomain. The payload names the BRUCE type, marks the device
        /// as a touch device and passes the machine code, and the login runs inside GetZoneDomain's
        /// completion action. Otherwise the login request is sent straight away.
        /// </summary>
        public void GalvelioRoomTouchlogin(string machineCode, LoginEPResponse lastLoginResp)
        {
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                Dictionary<string, object> sendData = new Dictionary<string, object>();
                sendData.Add("Type", WinDeviceType.BRUCE);
                sendData.Add("IsTouch", true);
                sendData.Add("machineCode", machineCode);
                GetZoneDomain(()=>{
                    GalvelioTouchLoginAction(machineCode);
                }, sendData);
                 
            }
            else
            {
                GalvelioTouchLoginAction(machineCode);
            }
          
        }

        /// <summary>
        /// Builds the body {"machineCode":"…"} by concatenating the value into the JSON text, then
        /// sends it as a PUT to the touch login URI. The response goes to
        /// handleGalvelioRoomLoginResponse, which also drives the follow-up loading.
        /// </summary>
        private void GalvelioTouchLoginAction(string machineCode)
        {
            string data = "{\"machineCode\":\"" + machineCode + "\"}";
            Uri restUri = mUris.getBruceTouchLogin();
            HttpRequest request = new HttpPut(restUri);
            request.setData(data);
            HttpConnector.postExecute(request, handleGalvelioRoomLoginResponse, 3);
        }

        /// <summary>
        /// Sends the machine code and activation code as a concatenated JSON body by POST. The
        /// result comes back through handleGalvelioRoomTouchLicenseActiveResponse.
        /// </summary>
        public void GalvelioRoomTouchLicenseActive(string machineCode, string activationCode)
        {
            string data = "{\"machineCode\":\"" + machineCode + "\", \"activationCode\":\"" + activationCode + "\"}";
            Uri restUri = mUris.getBruceTouchLicenseActive();
            HttpPost request = new HttpPost(restUri);
            request.setData(data);
            HttpConnector.postExecute(request, handleGalvelioRoomTouchLicenseActiveResponse, 3);
        }

        /// <summary>
        /// Calls onRestLicenseActiveResult once per response, with a null object unless the status
        /// is NoError and a body is present.
        /// </summary>
        private void handleGalvelioRoomTouchLicenseActiveResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGalvelioRoomTouchLicenseActiveResponse res: " + result.ToString());
            TouchLicenseActiveResp restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("<--ep license active resp info --> buf :" + respString);
                restResult = (TouchLicenseActiveResp)JsonUtil.toObject(respString, typeof(TouchLicenseActiveResp));
            }
            mCallbacks.onRestLicenseActiveResult(restResult, result);
        }

        /// <summary>
        /// Passes the raw JSON text on without parsing it. On failure or an empty body the callback
        /// gets string.Empty, never null, together with the mapped status.
        /// </summary>
        public void GetGalvelioRoomDeviceInfo(String id)
        {
            log.Info("<--GetGalvelioRoomDeviceInfo-->");
            Uri restUri = mUris.GetNemoRoomDeviceInfo(id);
            HttpRequest httpGet = new HttpGet(restUri);
            HttpConnector.postExecute(httpGet,
                       httpResponse =>
                       {
                           RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                           log.Info("handleGetGalvelioRoomDeviceInfo res: " + result.ToString());
                           string respString = string.Empty;
                           if (RestAPIResults.NoError == result && httpResponse.hasData())
                           {
                               respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                               log.Info("<--GalvelioRoomDeviceInfo --> buf :" + respString);
                           }

                           mCallbacks.onRestGetGalvelioRoomDeviceInfo(respString, result);
                       }, 3);
        }

        /// <summary>
        /// The vote callback reaches mCallbacks only on NoError with a body. Any other outcome is
        /// just logged, so the listener hears nothing. voteObject is handed back unchanged so the
        /// caller can match the reply to its request.
        /// </summary>
        public void getVoteBusiCallback(int busiType, string action, ConfMgmtVoteSignature voteObject)
        {
            log.Info("<--getVoteBusiCallback-->");
            Uri voteBusiCallback = mUris.getVoteCallbackUrl(busiType, action);
            HttpRequest httpGet = new HttpGet(voteBusiCallback);
            HttpConnector.postExecute(httpGet,
                       httpResponse =>
                       {
                           RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                           log.Info("handle getVoteBusiCallback res: " + result.ToString());
                           string respString = string.Empty;
                           if (RestAPIResults.NoError == result && httpResponse.hasData())
                           {
                               respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                               VoteCallbackResponse resp = JsonUtil.toObject<VoteCallbackResponse>(respString);
                               log.Info("handle getVoteBusiCallback raw: "+respString);
                               mCallbacks.onRestGetVoteBusiCallback(resp, result, voteObject);
                           }
                       }, 3);
        }

        /// <summary>
        /// A startTime of 0 means now: it is replaced by the milliseconds elapsed from the parsed
        /// base date to UtcNow. Any other value is passed through as given, and days is forwarded
        /// in both cases.
        /// </summary>
        public void getScheduledEvents(long startTime = 0, int days = 30)
        {
            Uri restUri = null;
            if (startTime == 0)
            {
                // TotalMilliseconds is a double, and the cast to long below drops the fractional
                // milliseconds.
                TimeSpan ts = System.DateTime.UtcNow - System.DateTime.Parse("1970-1-1");
                restUri = mUris.getScheduledEvents((long)ts.TotalMilliseconds, days);
            }
            else
            {
                restUri = mUris.getScheduledEvents(startTime, days);
            }
            HttpRequest httpGet = new HttpGet(restUri);
            HttpConnector.postExecute(httpGet, handleScheduledEventsResponse, 3);
        }

        /// <summary>
        /// Always reports once. The array stays null on a failed status, a missing body or an empty
        /// string.
        /// </summary>
        private void handleScheduledEventsResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            ScheduledEvent[] eventResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("handleScheduledEventsResponse: " + respString);

                if (respString.Length > 0)
                {
                    eventResult = (ScheduledEvent[])JsonUtil.toObject(respString, typeof(ScheduledEvent[]));
                }
            }
            log.Info("handleScheduledEventsResponse res: " + result.ToString());
            mCallbacks.onRestScheduledEventsResponse(eventResult, result);
        }

        public void GalvelioRoomReset()
        {
            Uri restUri = mUris.getBruceResetUrl();
            HttpPut httpRequest = new HttpPut(restUri);
            HttpConnector.postExecute(httpRequest, handleGalvelioRoomResetResponse, 3);
        }

        /// <summary>
        /// Only the mapped status is forwarded, and any response body is ignored.
        /// </summary>
        private void handleGalvelioRoomResetResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            mCallbacks.onRestGalvelioRoomResetResponse(result);
        }

        private void getCustomizedFeatures()
        {
            Uri restUri = mUris.getCustomizedFeatures();
            HttpRequest httpGet = new HttpGet(restUri);
            HttpConnector.postExecute(httpGet, handleCustomizedFeaturesResponse, 3);
        }

        /// <summary>
        /// Reports once, with null unless a non-empty body was parsed.
        /// </summary>
        private void handleCustomizedFeaturesResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CustomedFeatures restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("handleCustomizedFeaturesResponse: " + respString);

                if (respString.Length > 0)
                {
                    // Wraps the body as the value of a CustomedFeaturesArray property so it
                    // deserializes into the wrapper type. For example, a body [x,y] becomes
                    // {"CustomedFeaturesArray":[x,y]}.
                    respString = "{\"CustomedFeaturesArray\":" + respString + "}";
                    restResult = (CustomedFeatures)JsonUtil.toObject(respString, typeof(CustomedFeatures));
                }
            }
            log.Info("handleCustomizedFeaturesResponse res: " + result.ToString());
            mCallbacks.onRestCustomizedFeaturesResponse(restResult, result);
        }

        /// <summary>
        /// The URI is built from the serial stored at login, so calling this before a login that
        /// carried an sn uses whatever mGalvelioRoomSn holds at that moment.
        /// </summary>
        public void getPortExpire()
        {
            Uri restUri = mUris.getPortExpire(mGalvelioRoomSn);
            HttpRequest httpGet = new HttpGet(restUri);
            HttpConnector.postExecute(httpGet, handlePortExpireResponse, 3);
        }
        
        /// <summary>
        /// Reports once, with null unless a non-empty body was parsed into PortExpire.
        /// </summary>
        private void handlePortExpireResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            PortExpire restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("handlePortExpireResponse: " + respString);

                if (respString.Length > 0)
                {
                    restResult = (PortExpire)JsonUtil.toObject(respString, typeof(PortExpire));
                }
            }
            log.Info("handlePortExpireResponse res: " + result.ToString());
            mCallbacks.onRestPortExpireResponse(restResult, result);
        }

        private void getFeatureProvision()
        {
            Uri restUri = mUris.getFeatureProvision();
            HttpRequest httpGet = new HttpGet(restUri);
            HttpConnector.postExecute(httpGet, handleFeatureProvisionResponse, 3);
        }
        
        private void handleFeatureProvisionResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            FeatureProvision restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("handleFeatureProvisionResponse: " + respString);

                if (respString.Length > 0)
                {
                    // Wraps the body under a config property so it fits the FeatureProvision type.
                    // A body {"a":1} becomes {"config":{"a":1}}.
                    respString = "{\"config\":" + respString + "}";                
                    restResult = (FeatureProvision)JsonUtil.toObject(respString, typeof(FeatureProvision));
                }
            }
            log.Info("handleFeatureProvisionResponse res: " + result.ToString());
            mCallbacks.onRestFeatureProvisionResponse(restResult, result);
        }

        /// <summary>
        /// Posts {"id":N} with the integer written directly, so userId 42 gives {"id":42}.
        /// </summary>
        public void getAiUserInfo(int userId)
        {
            log.Info(string.Format("<--get ai user info: {0}-->", userId));
            Uri getAiUserInfo = mUris.getAiUserInfo();
            HttpRequest postData = new HttpPost(getAiUserInfo);
            postData.setData("{\"id\":" + userId.ToString() + "}");
            HttpConnector.postExecute(postData, handleAiUserInfoResponse, 3);
        }

        /// <summary>
        /// Reports once, with null unless the status is NoError and a body is present.
        /// </summary>
        private void handleAiUserInfoResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            AiUserInfoResponse restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--handleAiUserInfoResponse--> buf: " + respString);
                restResult = (AiUserInfoResponse)JsonUtil.toObject(respString, typeof(AiUserInfoResponse));
            }

            mCallbacks.onRestAiUserInfo(restResult, result);

        }

        


        /// <summary>
        /// Fetches the profile with a GET. On failure the callback receives a fresh, empty
        /// AiUserProfileResponse rather than null. On success the parsed object is stamped with the
        /// userId and imageId from this call, so the listener can tell which request it answers.
        /// </summary>
        public void GetAIUserProfile(int userId, string imageId)
        {
            log.Info(string.Format("<--GetAIUserProfile--> userId:{0} imageId:{1}", userId, imageId));
            Uri getAiUserProfile = mUris.getAiUserProfile(userId);
            HttpRequest postData = new HttpGet(getAiUserProfile);
            HttpConnector.postExecute(postData,
                httpResponse =>
                {
                    RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                    AiUserProfileResponse restResult = new AiUserProfileResponse();
                    if (RestAPIResults.NoError == result && httpResponse.hasData())
                    {
                        string respString = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("<--handleAiUserProfileResponse--> buf: " + respString);
                        restResult = (AiUserProfileResponse)JsonUtil.toObject(respString, typeof(AiUserProfileResponse));
                        restResult.userId = userId;
                        restResult.imageId = imageId;
                    }
                    mCallbacks.onRestAiUserProfile(restResult, result);
                }, 3);
        }

        public string getGalvelioRoomLiveUrl()
        {
            return mUris.getNemoRoomLiveUrl();
        }
        public string getSitPathUrl()
        {
            return mUris.getSitPathUrl();
        }
        
        public Provision getProvision()
        {
            return mProvision;
        }

        /// <summary>
        /// An account on ThirdRequest replaces the user argument. A missing loginRequest or an
        /// account mismatch is only logged as an error, and the logout PUT is sent in every case.
        /// </summary>
        public void Logout(String user)
        {
            if (ThirdRequest != null)
            {
                if (ThirdRequest.account != null)
                {
                    user = ThirdRequest.account;
                }
            }
            if (loginRequest == null || user != loginRequest.account)
            {
                log.Error("<--logout-->this user " + user + " isn't valid user");
            }
            Uri restUri = mUris.getLogout();

            HttpRequest httpLogoutRequest = new HttpPut(restUri);
            HttpConnector.postExecute(httpLogoutRequest, handleLogoutResponse, 3);
        }

        private void handleLogoutResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            mProvision.uri = "@DESK";
            mProvision.displayName = "";
            mUris.mSecureKey = "";
            mUris.userid = -1;
            mUserProfile = new UserProfile();
            log.Info("handleLogoutResponse res: " + result.ToString());
            ThirdRequest = null;
            loginRequest = null;
            qrLoginRequest = null;
            mCallbacks.onRestLogoutResult(result);
        }

        /// <summary>
        /// Reads the custom configuration for the device id stored at login. It passes a different
        /// final number to postExecute than most requests here.
        /// </summary>
        public void getCustomConfig()
        {
            log.Info("<--get custom config -->");
            Uri getconfig = mUris.getCustomConfigUri(mProvision.deviceId);
            HttpRequest getData = new HttpGet(getconfig);
            HttpConnector.postExecute(getData, handleCustomConfigResponse, 6);
        }

        /// <summary>
        /// Always reports, with an empty CustomConfigs when the request failed or the body was
        /// empty. The status is not passed to the listener, and the body is logged through
        /// LogUtil.Base64Log rather than as plain text.
        /// </summary>
        private void handleCustomConfigResponse(HttpResponse httpResponse)
        {
            

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CustomConfigs restResult = new CustomConfigs();
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCustomConfigResponse: " + LogUtil.Base64Log(respString));
                if (respString.Length > 0)
                {
                    restResult = (CustomConfigs)JsonUtil.toObject(respString, typeof(CustomConfigs));
                }
            }
            log.Info("handleDeviceConfigResponse res: " + result.ToString());
            mCallbacks.onRestCustomConfigResponse(restResult);
        }

        public void getDeviceConfig()
        {
            log.Info("<--get device config -->");
            Uri getconfig = mUris.getDeviceConfigUri(mProvision.deviceId);
            HttpRequest getData = new HttpGet(getconfig);

            HttpConnector.postExecute(getData, handleDeviceConfigResponse, 3);
        }

        /// <summary>
        /// Reports only on NoError with a non-empty body and a parsed config. Every other outcome
        /// is just logged. The body is parsed twice: once into ConfigInfo and once into an
        /// anonymous shape that reads the enableBulkRoster flag.
        /// </summary>
        private void handleDeviceConfigResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleDeviceConfigResponse: " + respString);
                if (respString.Length > 0)
                {
                    var restResult = new DeviceConfigs();
                    restResult.config = (DeviceConfigs.ConfigInfo)JsonUtil.toObject(respString, typeof(DeviceConfigs.ConfigInfo));
                    try
                    {
                        // A missing flag or a null parse sets enableBulkRoster to false. An
                        // exception leaves the earlier value in place and does not block the
                        // config callback below.
                        var feild = JsonUtil.toAnonymousObject(respString, new { enableBulkRoster = false });
                        this.getProvision().enableBulkRoster = feild?.enableBulkRoster ?? false;
                    }
                    catch (Exception e) 
                    {
                        log.Warn("handleDeviceConfigResponse parse enableBulkRoster: " + e.Message);
                    }

                    // restResult is always non-null here because it was just created, so only
                    // config decides whether the listener hears anything.
                    if (restResult != null && restResult.config != null)
                        mCallbacks.onRestDeviceConfigResponse(restResult);
                }
            }
            log.Info("handleDeviceConfigResponse res: " + result.ToString());
        }

        public void getUICustomization()
        {
            log.Info("<--getUICustomization-->");
            Uri uiCustomizationUrl = mUris.getUICustomization(mProvision.deviceId);
            HttpRequest httpReq = new HttpGet(uiCustomizationUrl);
            HttpConnector.postExecute(httpReq, handleUICustomizationResponse, 3);

        }

        /// <summary>
        /// Marks the silent check-in as finished with a PUT. The response is only logged and
        /// reaches no callback.
        /// </summary>
        public void DoSlienceSignFinished(string checkInId, string deviceId)
        {
            Uri slienceSignUrl = mUris.getSlienceSignFinishUrl(checkInId, deviceId);
            log.Info("<--DoSlienceSignFinished--> checkInId : " + checkInId + " , deviceId : " + deviceId);
            HttpRequest httpReq = new HttpPut(slienceSignUrl);
            HttpConnector.postExecute(httpReq, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info("handleDoSlienceSignFinished res: " + result.ToString());
                if (RestAPIResults.NoError == result && response.hasData())
                {
                    string respString = Encoding.UTF8.GetString(response.Data);
                    log.Info("<-handleDoSlienceSignFinishedResponse --> buf :" + respString);
                }
            }, 3);
        }

        /// <summary>
        /// Posts the caller's prepared body. cbFun is called only when isSilence is false and the
        /// reply parses to a dictionary containing "status". For example, {"status":"ok"} leads to
        /// cbFun(userId, "ok"). Failed, statusless and silent replies are only logged.
        /// </summary>
        public void FaceSign(string data, int userId, bool isSilence, Action<int, string> cbFun)
        {
            Uri faceSignUrl = mUris.GetFaceSignUrl();
            log.Info("<---FaceSign---> uri : " + faceSignUrl.AbsolutePath + "  data : " + data);
            HttpRequest httpReq = new HttpPost(faceSignUrl);
            httpReq.setData(data);
            HttpConnector.postExecute(httpReq, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info(string.Format("handleFaceSign result:{0}", result));
                if (RestAPIResults.NoError == result && httpResponse.hasData())
                {
                    string respString = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleFaceSign buf: " + respString);
                    if (isSilence == false)
                    {
                        Dictionary<string, string> response = (Dictionary<string, string>)JsonUtil.toObject(respString, typeof(Dictionary<string, string>));
                        if (response != null && response.ContainsKey("status"))
                        {
                            cbFun(userId, response["status"]);
                        }
                        else
                        {
                            log.Warn("handleFaceSign failed!");
                        }
                    }
                    else
                    {
                        log.Info("silence sign don't invoke callback");
                    }

                }
                else
                {
                    log.Warn("handleFaceSign failed!");
                }
            }, 3);
        }

        /// <summary>
        /// Reports only when the status is NoError, the body is non-empty and it parses to a
        /// non-null object. Failures reach no callback.
        /// </summary>
        private void handleUICustomizationResponse(HttpResponse httpResponse)
        {
        

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleUICustomizationResponse:" + result.ToString());
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleUICustomizationResponse: " + LogUtil.Base64Log(respString));

                if (respString.Length > 0)
                {
                    UICustomizationConfigs restResult = new UICustomizationConfigs();
                    restResult = (UICustomizationConfigs)JsonUtil.toObject(respString, typeof(UICustomizationConfigs));
                    if (restResult != null)
                        mCallbacks.onRestUICustomConfigResponsse(restResult);
                }
            }
        }

        /// <summary>
        /// Writes the configuration with a PUT to the same device config URI that getDeviceConfig
        /// reads. The handler only logs the status.
        /// </summary>
        public void updateDeviceConfigToServer(string configJson)
        {
            log.Info("<--SetDeviceConfig--> : " + configJson);
            Uri setConfigUri = mUris.getDeviceConfigUri(mProvision.deviceId);
            HttpRequest httpReq = new HttpPut(setConfigUri);
            httpReq.setData(configJson);
            HttpConnector.postExecute(httpReq, handlSetDeviceConfigResponse, 3);
        }

        private void handlSetDeviceConfigResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handlSetDeviceConfigResponse res: " + result.ToString());
        }

        /// <summary>
        /// Tags the request with RespCallbackData. handleServerConfigResponse falls back to this
        /// method only when the response carries no such data, so a failure of this common request
        /// does not start the fallback again.
        /// </summary>
        public void getCommonServerConfig()
        {
            log.Info("<--get common server config-->");
            Uri getconfig = mUris.getCommonConfig();
            HttpRequest getData = new HttpGet(getconfig);
            getData.RespCallbackData = "CommonServerConfig";

            HttpConnector.postExecute(getData, handleServerConfigResponse, 3);
        }

        /// <summary>
        /// Server config is requested from three sources here: user config, room config and common
        /// config. All three share handleServerConfigResponse.
        /// </summary>
        public void getServerConfig()
        {
            log.Info("<--get server config-->");
            Uri getconfig = mUris.getUserConfig();
            HttpRequest getData = new HttpGet(getconfig);

            HttpConnector.postExecute(getData, handleServerConfigResponse, 3);
        }

        public void getGalvelioRoomServerConfig()
        {
            log.Info("<--get server config-->");
            Uri getconfig = mUris.getNemoRoomConfig();
            HttpRequest getData = new HttpGet(getconfig);

            HttpConnector.postExecute(getData, handleServerConfigResponse, 3);
        }

        /// <summary>
        /// On success it stores the config, updates the provision, publishes the HTML5 URLs and
        /// server config, requests route options and net tool servers, and downloads the error-code
        /// file when one is listed. On failure it either asks for a new login, falls back to the
        /// common config, or reports the invalid password. A NoError response with no data takes
        /// none of these paths and is only logged.
        /// </summary>
        private void handleServerConfigResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                log.Info("handleServerConfigResponse httpResponse: " + httpResponse);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleServerConfigResponse: " + LogUtil.Base64Log(respString));
                ServerConfigResponse restResult = (ServerConfigResponse)JsonUtil.toObject(respString, typeof(ServerConfigResponse));
                if (restResult != null)
                {
                    // The config is stored before the fields below read it. The stun server line
                    // reads it back from mUris.
                    mUris.mServerCofig = restResult;
                    mUris.AssistantPublicServer = restResult.accessServer;
                    mProvision.matrixApplicationServer = restResult.matrixApplicationServer;
                    // The security key comes from the one stored at login. If this response
                    // arrives after logout, the key is empty.
                    mProvision.securityKey = mUris.mSecureKey;
                    mProvision.stunServer = mUris.mServerCofig.stunserver;

                    // The URLs are collected from mUris after the new config is stored and then
                    // sent to the listener in one call.
                    Html5Urls html5 = new Html5Urls();
                    html5.securityKey = mUris.mSecureKey;
                    html5.meetingControlUrl = mUris.getMeetingControlUrl();
                    html5.participantControlUrl = mUris.getParticipantControlUrl();
                    html5.shareCenterUrl = mUris.getShareCenterUrl();
                    html5.liveListUrl = mUris.getNemoLiveListUrl();
                    html5.liveInfoUrl = mUris.getNemoLiveInfoUrl();
                    html5.liveHostUrl = mUris.getHostLiveUrl();
                    html5.pcScheduledMeetingUrl = mUris.getScheduledMeetingUrl();
                    html5.pcEditScheduledMeetingUrl = mUris.getEditScheduledMeetingUrl();
                    html5.pcJoinMeetingUrl = mUris.getJoinMeetingUrl();
                    html5.pcInviteMeetingUrl = mUris.getInviteMeetingUrl();
                    html5.pcHostMeetingUrl = mUris.getHostMeetingUrl();
                    html5.pcEditLiveUrl = mUris.getEditLiveUrl();
                    html5.pcCalendarUrl = mUris.getMyCalendarUrl();
                    html5.pcContactUrl= mUris.getContactUrl();
                    html5.dispatchUrl = mUris.getDispatchUrl();
                    html5.pcMeetingDetailUrl = mUris.getMeetingDetailUrl();
                    mCallbacks.onRestHtml5UrlChanged(html5);

                    mCallbacks.onRestServerConfigChanged(restResult, result);
                    GetRouteOptions();
                    GetNetToolServer();
                    // The error-code download runs only when the server listed an errorCode entry,
                    // using its link and version.
                    if (restResult.errorCode != null)
                    {
                        ErrorCode.GetInstance().DownloadErrorCodeFile(restResult.errorCode.link, restResult.errorCode.version);
                    }
                }
            }
            else
            {
                // A signature check failure or an expired token or refresh token always means a
                // new login. An unauthenticated status means a new login only while no token is
                // held. For example, E_401_NOT_AUTHENTICATED with a token set falls through to the
                // common-config fallback instead.
                bool needLogin = result == RestAPIResults.E_400_10002013_signature_check_fail
                    || result == RestAPIResults.E_401_TOKEN_OVERDUE
                    || result == RestAPIResults.E_401_REFRESH_TOKEN_OVERDUE
                    || (result == RestAPIResults.E_401_NOT_AUTHENTICATED && HttpRequest.TOKEN == null);
                if (needLogin)
                {
                    mCallbacks.onRestLoginResult(null, result);
                }
                else if (result != RestAPIResults.NoError && result != RestAPIResults.E_401_InvalidConfPassword
                    && httpResponse.RespCallbackData == null)
                {
                    // Reached for any other failure on an untagged request, such as the user or
                    // room config request. The common config request itself is tagged, so it does
                    // not come back here again.
                    getCommonServerConfig();
                }
                else if (result == RestAPIResults.E_401_InvalidConfPassword)
                {
                    mCallbacks.onRestServerConfigChanged(null, result);
                }
            }
            log.Info("handleServerConfigResponse res: " + result.ToString());
        }

        /// <summary>
        /// Sends the long URL inside a concatenated JSON body by POST. Its response goes to
        /// handleVoteUrlResponse.
        /// </summary>
        public void getVoteShortUrl(string longUrl)
        {
            Uri uiCustomizationUrl = mUris.getVoteUrl();
            HttpRequest httpReq = new HttpPost(uiCustomizationUrl);
            string data = "{\"longUrl\":\"" + longUrl + "\"}";
            httpReq.setData(data);
            HttpConnector.postExecute(httpReq, handleVoteUrlResponse, 5);
        }

        /// <summary>
        /// Always reports once, with null unless the status is NoError and a body is present.
        /// </summary>
        private void handleVoteUrlResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            VoteShortUrlResponse restResult = null;
            if (RestAPIResults.NoError == result && httpResponse.hasData())
            {
                string respString = Encoding.UTF8.GetString(httpResponse.Data);//utf8
                log.Info("handleVoteUrlResponse: " + respString);
                restResult = (VoteShortUrlResponse)JsonUtil.toObject(respString, typeof(VoteShortUrlResponse));
            }
            mCallbacks.onRestVoteShortUrlResponse(restResult, result);
        }
    }
}
