/*
 * Sends the client's conferencing-server requests and turns their replies into callbacks. Each
 * public method builds a URL from mUris and sends a GET, POST, PUT or DELETE through
 * HttpConnector.postExecute. A paired handler maps the reply to a RestAPIResults code with
 * GetRestResponseStatusCode, decodes the UTF-8 JSON body and reports to mCallbacks. The
 * third-party, QR-code and automatic scan sign-in handlers share one sequence: store the security
 * key, user id, device id and enterprise id in mUris and mProvision, derive the call URI, start
 * the follow-up fetches, then raise the profile and login callbacks. QR sign-in needs
 * GetLoginQRInfo to have stored a token before QRlogin builds its request. Automatic scan login
 * goes through a token refresh and a second check when the server answers invalid_token.
 */
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using VellaLix.Utils;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Handles the reply to a third-party app URL request. Only a NoError reply that carries a
        /// body reaches the callback; any other reply is logged with its status and then dropped,
        /// so no callback fires.
        /// </summary>
        private void handleThirdAppUrlResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleThirdAppUrlResponse res: " + result);

            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                ThirdAppUrlResponse thirdAppUrlResponse = null;
                // A body that fails to parse is only logged. The callback still fires with a null
                // object and the NoError code, so receivers have to check for null.
                try
                {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    // The body is passed through LogUtil.Base64Log before logging, while the
                    // route-option and net-tool handlers below log their bodies as plain text.
                    log.Info("handleThirdAppUrlResponse buf: " + LogUtil.Base64Log(buf));

                    thirdAppUrlResponse = (ThirdAppUrlResponse)JsonUtil.toObject(buf, typeof(ThirdAppUrlResponse));
                }
                catch (Exception ex)
                {
                    log.Error("handleThirdAppUrlResponse ex: ", ex);
                }

                mCallbacks.onRestThirdAppUrlResponse(thirdAppUrlResponse, result);
            }
        }
    #region Route Options
        /// <summary>
        /// Fetches the selectable network routes with a GET. The same route-option URL also takes
        /// the POST that selects a route and the DELETE that restores the default.
        /// </summary>
        public void GetRouteOptions()
        {
            Uri uri = mUris.getRouteOptionUrl();
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleGetRouteOptionsResponse);
        }

        private void handleGetRouteOptionsResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            // No callback fires when the status is not NoError, the body is empty, or parsing
            // gives null, so a failed fetch is silent to listeners.
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetRouteOptionsResponse: " + buf);

                RouteOptionsResponse response = (RouteOptionsResponse)JsonUtil.toObject(buf, typeof(RouteOptionsResponse));
                if (response != null)
                {
                    mCallbacks.onRestGetRouteOptions(response);
                }
            }
        }

        /// <summary>
        /// Stores the chosen id in the sitePathId field before sending, because the response
        /// handler reads the id back from that field rather than from the reply. If a second
        /// selection is sent before the first answer arrives, both handlers report the later id.
        /// </summary>
        public void SetRouteSelectedOption(string _sitePathId)
        {
            log.Info("SetRouteSelectedOption: " + _sitePathId);

            sitePathId = _sitePathId;
            Uri uri = mUris.getRouteOptionUrl();
            HttpRequest request = new HttpPost(uri);

            // The JSON body has two keys, securityKey and sitePathId. For example, id "p1" gives
            // {"securityKey":"<key>","sitePathId":"p1"}, where the key is whatever a sign-in
            // handler last saved in mUris.mSecureKey.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("securityKey", mUris.mSecureKey);
            dict.Add("sitePathId", _sitePathId);

            string setOptionData = JsonUtil.toJson(dict);
            request.setData(setOptionData);
            HttpConnector.postExecute(request, handleSetRouteSelectedOptionResponse);
        }

        private void handleSetRouteSelectedOptionResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleSetRouteSelectedOptionResponse, sitePathId:" + sitePathId);
            // On success the net test server is requested again before listeners hear of the new
            // id. That reply arrives later and separately, through onRestGetNetTestServer.
            if (result == RestAPIResults.NoError)
            {
                GetNetToolServer();
                mCallbacks.onRestSetRouteSelectedOption(sitePathId);
            }
        }

        /// <summary>
        /// Restores the default route with a DELETE on the route-option URL. The sitePathId field
        /// keeps its last value.
        /// </summary>
        public void SetDefaultRouteOption()
        {
            log.Info("SetDefaultRouteOption");
            Uri uri = mUris.getRouteOptionUrl();
            HttpRequest request = new HttpDelete(uri);
            HttpConnector.postExecute(request, handleSetDefaultRouteOptionResponse);
        }

        private void handleSetDefaultRouteOptionResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            // An empty id goes to the same selection callback that SetRouteSelectedOption uses,
            // and that empty id is how the default route is signalled.
            if (result == RestAPIResults.NoError)
            {
                GetNetToolServer();
                mCallbacks.onRestSetRouteSelectedOption("");
            }
        }

        /// <summary>
        /// Called on its own, and again after every successful route selection or reset.
        /// </summary>
        public void GetNetToolServer()
        {
            Uri uri = mUris.getNetToolServerUrl();
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleGetNetToolServerResponse);
        }

        private void handleGetNetToolServerResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetNetToolServerResponse: " + buf);

                NetToolServerResponse response = (NetToolServerResponse)JsonUtil.toObject(buf, typeof(NetToolServerResponse));

                // Unlike the route-option handler, this handler forwards a null response to the
                // listener when parsing yields null.
                mCallbacks.onRestGetNetTestServer(response);
            }
        }
    #endregion

    #region Inspection
        /// <summary>
        /// Posts a device-check result. type only selects the report URL, and result is sent
        /// unchanged as the request body, so the caller supplies the finished body text.
        /// </summary>
        public void reportInspectionResult(int type, string result)
        {
            Uri uri = mUris.getInspectionReportURl(type);
            HttpRequest request = new HttpPost(uri);
            request.setData(result);
            log.Info("<-- reportInspectionResult --> type: " + type + ",msgBody: " + result);
            HttpConnector.postExecute(request, handleInspectionReportResponse);
        }

        private void handleInspectionReportResponse(HttpResponse httpResponse)
        {
            // The reply is only logged, so callers get no callback on either success or failure.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleInspectionReportResponse res: " + result);
        }
        #endregion
        #region ContactZip
        /// <summary>
        /// Downloads the contact archive for the given version and enterprise id. This request does
        /// not go through mCallbacks or GetRestResponseStatusCode; the raw response goes straight
        /// to onResponse, and no status check is made before it runs.
        /// </summary>
        public void GetContactZip(String version, String entId, Action<HttpResponse> onResponse, Action<Exception> onError)
        {
            Uri uri = mUris.GetContactZipUrl(version, entId, "");
            var request = new HttpGet(uri);

            HttpConnector.postExecuteForContentRecv(request, "", onResponse,
                (httpException) => {
                    // onError runs before the log line, so an exception thrown by onError skips
                    // the log entry.
                    onError(httpException);
                    log.Error("GetContactZip err :" + httpException.Message);
                });
        }
        #endregion

        #region Check Contact Online
        public void QueryContactOnline(string uris)
        {
            Uri uri = mUris.GetQueryContactOnlineUrl(uris);
            var request = new HttpGet(uri);
            // The reply is handled inline. Only a NoError reply with a body reaches
            // onRestQueryContactOnline, and a body that fails to parse is reported as null with
            // NoError.
            HttpConnector.postExecute(request, resp =>
            {
                RestAPIResults result = GetRestResponseStatusCode(resp);
                log.Info("HandleQueryContactOnline res: " + result);
                if (result == RestAPIResults.NoError && resp.hasData())
                {
                    ContactOnlineResponse response = null;
                    try
                    {
                        string buf = Encoding.UTF8.GetString(resp.Data);
                        log.Info("QueryContactOnline buf: " + buf);
                        response = (ContactOnlineResponse)JsonUtil.toObject(buf, typeof(ContactOnlineResponse));
                    }
                    catch (Exception ex)
                    {
                        log.Error("QueryContactOnline ex: ", ex);
                    }

                    mCallbacks.onRestQueryContactOnline(response, result);
                }
            });
        }
        #endregion
        #region ThirdLogin
        /// <summary>
        /// Asks which third-party sign-in platforms are offered. The handler passes the raw JSON
        /// text on to the listener instead of a typed object.
        /// </summary>
        public void GetThirdPlatform()
        {
            Uri url = mUris.getThirdPlatform();
            log.Info("RestAPI GetThirdPlatform:" + LogUtil.Base64Log(String.Format("{0}", url)));
            HttpGet request = new HttpGet(url);

            HttpConnector.postExecute(request, handleThirdPlatform);
        }

        private void handleThirdPlatform(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleThirdPlatform result: " + result);
            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                mCallbacks.onRestThirdPlatformResult(buf, result);
            }
            else
            {
                string buf = httpResponse != null && httpResponse.hasData() ? Encoding.UTF8.GetString(httpResponse.Data) : string.Empty;
                log.Info("handleThirdPlatform response error:" + buf);
                mCallbacks.onRestThirdPlatformResult(null, result == RestAPIResults.NoError ? RestAPIResults.ServerError : result);
            }
        }

        ///**
        // * 3rd login with code
        // * 
        // * @param type	3rd authentication type, ex: "google"
        // * @param code	code to authorize
        // */
        public void restThirdLogin(string type, string code, string personid)
        {
            // Builds the third-party sign-in body from the authorization code and local device
            // details: serial, CPU name, core count and software version. personid serves as the
            // account and as the model prefix, so personid "abc" gives model "abcWin".
            Uri url = mUris.getThirdAuthLoginUrl(type);
            log.Info("RestAPI restThirdLogin:" + LogUtil.Base64Log(String.Format("{0}", url)));

            // ThirdRequest is kept as a field so that its values can be copied into loginRequest
            // just below.
            ThirdRequest = new ThirdLoginRequest
            {

                code = code,
                thirdPlatform = type,
                account = personid,
                deviceSn = SysInfoUtil.getSystemSerial(),
                deviceType = 5,
                cores = mCpuSpec.CPU_NumberOfCores,
                freq = 0,
                cpu = mCpuSpec.CPU_Name,
                deviceDisplayName = "",
                deviceToken = "",
                hardVersion = "",
                model = personid + "Win",
                packageName = "zaldara",
                password = "",
                softVersion = VersionUtil.getSoftwareVersion()
            };

            // A plain LoginRequest is kept alongside, with the same account, serial, device type,
            // model and empty password. Later code works from loginRequest; for example,
            // handleAutoScanlogin overwrites its account and model.
            loginRequest = new LoginRequest()
            {
                account = ThirdRequest.account,
                deviceDisplayName = ThirdRequest.deviceDisplayName,
                deviceSn = ThirdRequest.deviceSn,
                deviceType = ThirdRequest.deviceType,
                model = ThirdRequest.model,
                password = ThirdRequest.password
            };
            /*save model*/
            mUris.model = ThirdRequest.model;

            // The model was saved in mUris before this point, so mUris keeps it even when the
            // sign-in fails.
            string msgThirdBody = JsonUtil.toJson(ThirdRequest);
            HttpRequest request = new HttpPost(url);
            request.setData(msgThirdBody);
            log.Info("restThirdLogin  loginRequest:" + msgThirdBody);
            HttpConnector.postExecute(request, handleThirdLoginResponse);
        }

        /// <summary>
        /// Turns a third-party sign-in reply into the same session state that the other logins
        /// produce. The nested data block is copied into a LoginResponse held in loginData, the
        /// session fields are stored, the follow-up fetches start, and the profile callback fires.
        /// </summary>
        private void handleThirdLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            ThirdLoginResponse response = null;
            // Only NoError replies are parsed. Any other status goes straight to onRestLoginResult
            // with a null response.
            if (result == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    response = (ThirdLoginResponse)JsonUtil.toObject(buf, typeof(ThirdLoginResponse));
                    // Two cases are downgraded to ServerError: a reply that does not parse, and a
                    // reply that parses but has no data block. In the second case response itself
                    // is still passed on, non-null.
                    if ((buf != null) && (response != null))
                    {
                        if (response.data != null)
                        {
                            ThirdLoginData data = response.data;
                            // id is read from data.userProfile.id, so a reply without userProfile
                            // throws here and ends as ServerError through the catch below.
                            loginData = new LoginResponse
                            {
                                frameRate = data.framerate,
                                userProfile = data.userProfile,
                                userDevice = data.userDevice,
                                id = data.userProfile.id,
                                indentity = data.indentity,
                                nemoNumber = data.nemoNumber,
                                resolution = data.resolution,
                                rxFrameRate = data.rxFramerate,
                                rxResolution = data.rxResolution,
                                userInEnterprise = data.userInEnterprise,
                                securityKey = data.securityKey,
                                serverUrl = "",
                                kickedOutPrompt = "",
                                callUri = data.callUri
                            };

                            // The key, user id, device id and enterprise id are stored before any
                            // follow-up request below is started, so those requests are issued
                            // after mUris and mProvision hold the new session.
                            mUris.mSecureKey = response.data.securityKey;
                            mUris.userid = response.data.userProfile.id;
                            mProvision.deviceId = response.data.userDevice.id;
						    if (!String.IsNullOrEmpty(response.data.userDevice.enterpriseId)) {
							    //专属版，需要拼接域名
							    mUris.enterpriseId = response.data.userDevice.enterpriseId;
						    }				

                            mUserProfile = response.data.userProfile;
                            if (mUserProfile != null)
                            {
                                mProvision.id = mUserProfile.id.ToString();
                                // A call URI sent by the server is used as given. Only when it is
                                // empty is one built by startCallUri from the user id and the
                                // provisioned device type.
                                mProvision.uri = String.IsNullOrEmpty(data.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : data.callUri;
                            }
                            mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                            // These calls only start the follow-up requests. Their replies arrive
                            // later through their own handlers, after this method has already
                            // raised its callbacks.
                            GetBaseInfo();
                            GetMakeCallBaseInfo();
                            checkContactVersion();
                            getServerConfig();
                            GetMultiConfig(loginData.indentity, loginData.enterpriseSecurityConfigTimeMillis);
                            getDeviceConfig();
                            getDeviceList();
                            getCloudMeetingList(-1);

                            // The last two flags differ from the QR handlers: false goes where
                            // those handlers pass response.admin, and true goes where they pass
                            // false.
                            mCallbacks.onRestUserProfileChanged(response.data.userProfile, response.data.userInEnterprise, response.data.userDevice, response.data.securityKey, false, true); //公司信息 
                        }
                        else
                        {
                            result = RestAPIResults.ServerError;
                        }
                    }
                    else
                    {
                        result = RestAPIResults.ServerError;
                        log.Info("handleThirdLoginResponse convert response error");
                    }
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            // Reached on every path out of the handler. The listener gets the raw
            // ThirdLoginResponse, not the converted loginData, together with the possibly
            // downgraded result.
            mCallbacks.onRestLoginResult(response, result);
        }
        #endregion
        #region shareCodeInfo

        /**
		 * get shareinviteCode from server 
		 * @param shareCode	
		 */
        public void restGetShareCodeInfo(string number)
        {
            // The share code travels in the URL, and the POST has no body. The listener always
            // hears back; it gets null with the mapped status when the status is not NoError or
            // the body is empty.
            Uri url = mUris.GetShareCodeUrlInfoUrl(number);
            log.Info("RestAPI restGetShareCodeInfo:  " + LogUtil.Base64Log(String.Format("{0}", url)));

            HttpPost request = new HttpPost(url);

            HttpConnector.postExecute(request, (HttpResponse httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetShareCodeInfo result: " + result);
                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    ShareCodeVO response = null;
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("restGetShareCodeInfo buf: " + LogUtil.Base64Log(buf));

                    // A body that parses to nothing is passed to the listener as null with
                    // NoError.
                    response = (ShareCodeVO)JsonUtil.toObject(buf, typeof(ShareCodeVO));
                    mCallbacks.onRestShareCodeInfo(response, result);
                }
                else
                {
                    mCallbacks.onRestShareCodeInfo(null, result);
                }
            });
        }
        #endregion
        #region GetCallHistory
        /**
     * get history from server
     */
        public void GetCallHistory()
        {
            Uri url = mUris.GetCallhistoryEx();
            log.Info("GetCallHistory:" + LogUtil.Base64Log(url.AbsoluteUri));
            HttpRequest request = new HttpGet(url);

            HttpConnector.postExecute(request, handleRestHistory);

        }
        /// <summary>
        /// The call history is passed on as raw JSON text. When the request fails or the body is
        /// empty, the listener gets null with the mapped status.
        /// </summary>
        private void handleRestHistory(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleRestHistory result: " + result);
            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                mCallbacks.onRestCallHistoryResult(buf, result);
            }
            else
            {
                mCallbacks.onRestCallHistoryResult(null, result);
            }
        }
        #endregion

        #region GetVodFolderInfo

     	/**
		 * get VodFolderInfo from server
		 */
        public void GetVodFolderListinfo()
        {
            Uri url = mUris.GetVodFolderList();

            log.Info("RestAPI GetVodFolderListinfo:" + LogUtil.Base64Log(String.Format("{0}", url)));

            HttpGet request = new HttpGet(url);

            HttpConnector.postExecute(request, handleVodFolderInfo);
        }
        /// <summary>
        /// Handles the recording folder list. It calls back only on a NoError reply with a body, so
        /// a failed request produces no callback at all.
        /// </summary>
        private void handleVodFolderInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleVodFolderList result: " + result);

            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                mCallbacks.onRestVodFolderInfoResult(buf, result);
            }
        }
        #endregion

        #region GetLoginQRcode Interface
        /// <summary>
        /// First step of QR sign-in. The handler saves the returned token in mUris.QRloginToken,
        /// where PrepareQRLoginRequest reads it, so this reply has to be handled before QRlogin
        /// builds its request.
        /// </summary>
        public void GetLoginQRInfo()
        {
            Uri url = mUris.GetLoginQRInfo();

            log.Info("RestAPI GetLoginQRInfo:" + LogUtil.Base64Log(String.Format("{0}", url)));

            HttpGet request = new HttpGet(url);

            HttpConnector.postExecute(request, handleLoginQRInfo);
        }

        private void handleLoginQRInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleLoginQRInfo result: " + result.ToString());

            LoginQRInfo response = null;
            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleLoginQRInfo buf: " + LogUtil.Base64Log(buf));
                response = (LoginQRInfo)JsonUtil.toObject(buf, typeof(LoginQRInfo));
                if (response != null)
                {
                    // Only a parsed reply replaces the stored token. On failure the previous token
                    // stays in mUris, and the listener gets null.
                    mUris.QRloginToken = response.token;
                }

            }

            mCallbacks.onRestLoginQRinfo(response, result);
        }
        #endregion

        #region GetLoginQR status  Interface
        /// <summary>
        /// Asks the server for the state of the displayed QR code. The parsed LoginQRstatus, or
        /// null on failure, is always passed on with the mapped status.
        /// </summary>
        public void GetLoginQRcodeStatus()
        {
            Uri url = mUris.GetLoginQRcodeStatus();

            log.Info("RestAPI GetLoginQRcodeStatus:" + LogUtil.Base64Log(String.Format("{0}", url)));

            HttpGet request = new HttpGet(url);

            HttpConnector.postExecute(request, handleLoginQRCodeStatus);
        }

        private void handleLoginQRCodeStatus(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleLoginQRCodeStatus result: " + result.ToString());
            LoginQRstatus response = null;

            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleLoginQRCodeStatus buf: " + buf);
                response = (LoginQRstatus)JsonUtil.toObject(buf, typeof(LoginQRstatus));
            }

            mCallbacks.onRestLoginQRCodeStatus(response, result);
        }

        /// <summary>
        /// Completes QR sign-in with a PUT. It relies on loginRequest from PrepareLoginRequest and
        /// on the cached QR request, whose token came from GetLoginQRInfo.
        /// </summary>
        public void QRlogin()
        {
            PrepareLoginRequest();
            loginRequest.deviceDisplayName = string.Empty;
            PrepareQRLoginRequest();
            // The model is derived from the machine serial, so serial "S123" gives "S123Win". This
            // overwrites the empty model set when the cached request was built.
            qrLoginRequest.model = qrLoginRequest.deviceSn + "Win";
            /*save model*/
            mUris.model = qrLoginRequest.model;
            string msgBody = JsonUtil.toJson(qrLoginRequest);
            Uri url = mUris.getQRLogin();
            HttpRequest request = new HttpPut(url);
            request.setData(msgBody);
            log.Info("normal QRlogin qrLoginRequest:" + msgBody);
            // The request is sent only when no security key is held yet. If a session key is
            // already present, the call is only logged and no callback fires.
            if ((string.IsNullOrEmpty(mUris.mSecureKey)))
            {
                HttpConnector.postExecute(request, handleQRLoginResponse);
            }
            else
            {
                log.Warn("QRlogin mSecureKey is not NULL");
            }
        }



        private void handleQRLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;

            if (result == RestAPIResults.NoError)
            {
                // The success callback fires as soon as the status is NoError, before the body is
                // parsed. A later parse failure therefore still follows it with onRestLoginResult
                // carrying ServerError.
                mCallbacks.OnRestQRloginSuccessful();

                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---handleQRLoginResponse--- response:" + LogUtil.Base64Log(buf));

                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));


                    // The parsed reply becomes loginData directly, with no conversion step, unlike
                    // the third-party path.
                    loginData = response;
                    mUris.mSecureKey = response.securityKey;
                    mUris.userid = response.userProfile.id;
                    mProvision.deviceId = response.userDevice.id;

					if (!String.IsNullOrEmpty(response.userDevice.enterpriseId)) {
						//专属版，需要拼接域名
						mUris.enterpriseId = response.userDevice.enterpriseId;
					}				

                    mUserProfile = response.userProfile;
                    if (mUserProfile != null)
                    {
                        mProvision.id = mUserProfile.id.ToString();
                        mProvision.uri = String.IsNullOrEmpty(response.callUri)
                            ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType)
                            : response.callUri;

                        log.Info("mUserProfile.cellPhone: " + mUserProfile?.cellPhone);

                        // Removes every "+digits-" run from the phone number; for example,
                        // "+1-5550100" becomes "5550100". The result becomes the account and, with
                        // "Win" appended, the model saved in mUris.
                        string model = System.Text.RegularExpressions.Regex.Replace(mUserProfile.cellPhone ?? string.Empty, @"\+[0-9]{1,}-", "");
                        loginRequest.account = model;
                        loginRequest.model = model + "Win";
                        /*save model*/
                        mUris.model = loginRequest.model;
                    }

                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                    GetBaseInfo();
                    GetMakeCallBaseInfo();
                    checkContactVersion();
                    getServerConfig();
                    // GetMultiConfig receives the identity and the enterprise security config time
                    // taken from this login reply.
                    GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();

                    getDeviceList();
                    getCloudMeetingList(-1);
                    mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }


            }
            mCallbacks.onRestLoginResult(response, result);
        }

        /// <summary>
        /// Builds qrLoginRequest once and reuses it on later calls. The other fields are read only
        /// at that first build, while the token is copied from mUris on every call, so a token
        /// stored later by GetLoginQRInfo reaches an existing request.
        /// </summary>
        private void PrepareQRLoginRequest()
        {
            if (qrLoginRequest != null)
            {
                qrLoginRequest.token = mUris.QRloginToken;
                return;
            }
            lock (this)
            {
                qrLoginRequest = new QrCodeLoginRequest();
                qrLoginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                qrLoginRequest.token = mUris.QRloginToken;
                qrLoginRequest.deviceDisplayName = string.Empty;
                qrLoginRequest.deviceType = 5;
                qrLoginRequest.model = "";
                qrLoginRequest.softVersion = VersionUtil.getSoftwareVersion();
                qrLoginRequest.hardVersion = "";
                qrLoginRequest.packageName = "";
                qrLoginRequest.cpu = mCpuSpec.CPU_Name;
                qrLoginRequest.cores = mCpuSpec.CPU_NumberOfCores;
            }
        }


        /// <summary>
        /// Tries an automatic sign-in with a saved ticket. The ticket is kept in tickets so that,
        /// if the server rejects the access token, the handler can request a refresh with its
        /// refreshToken.
        /// </summary>
        public void CheckAutoScanLogin(ScanLoginTickets ticket)
        {
            tickets = ticket;
            CheckTokenRequest checkTokenRequest = new CheckTokenRequest
            {
                accessToken = ticket.accessToken,
                account = ticket.account,
                userDeviceId = ticket.userDeviceId,
                userId = ticket.userId
            };

            string msgBody = JsonUtil.toJson(checkTokenRequest);
            Uri url = mUris.getQRAutoLogincheck();
            HttpRequest request = new HttpPost(url);
            request.setData(msgBody);
            // Only the device id is written to the log; the access token is left out.
            log.Info($"<-- CheckAutoScanLogin --> userDeviceId: {ticket.userDeviceId}");
            HttpConnector.postExecute(request, handleAutoScanlogin);
        }

        /// <summary>
        /// Has three outcomes. NoError runs the same session setup as QR login. invalid_token
        /// starts a token refresh and returns without a login callback. Any other status is logged
        /// and then reported.
        /// </summary>
        private void handleAutoScanlogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;

            if (result == RestAPIResults.NoError)
            {
                mCallbacks.OnRestQRloginSuccessful();
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---handleAutoScanlogin--- response:" + LogUtil.Base64Log(buf));

                    response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));

                    loginData = response;
                    mUris.mSecureKey = response.securityKey;
                    mUris.userid = response.userProfile.id;
                    mProvision.deviceId = response.userDevice.id;

                    if (!string.IsNullOrEmpty(response.userDevice.enterpriseId))
                    {
                        //专属版，需要拼接域名
                        mUris.enterpriseId = response.userDevice.enterpriseId;
                    }

                    mUserProfile = response.userProfile;
                    if (mUserProfile != null)
                    {
                        mProvision.id = mUserProfile.id.ToString();
                        mProvision.uri = String.IsNullOrEmpty(response.callUri)
                            ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType)
                            : response.callUri;

                        log.Info("mUserProfile.cellPhone: " + LogUtil.Base64Log(mUserProfile?.cellPhone ?? ""));

                        string model = System.Text.RegularExpressions.Regex.Replace(mUserProfile.cellPhone ?? string.Empty, @"\+[0-9]{1,}-", "");
                        // loginRequest can still be null on this path, because neither QRlogin nor
                        // the third-party login has to have run first, so it is built on demand
                        // before its account and model are set.
                        if (loginRequest == null)
                        {
                            PrepareLoginRequest();
                        }
                        loginRequest.account = model;
                        loginRequest.model = model + "Win";
                        /*save model*/
                        mUris.model = loginRequest.model;
                    }

                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                    GetBaseInfo();
                    GetMakeCallBaseInfo();
                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();
                    getDeviceList();
                    getCloudMeetingList(-1);
                    mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            else if(result == RestAPIResults.invalid_token)
            {             
                // The refresh uses the ticket saved by CheckAutoScanLogin.
                // handleQRAutoRefreshToken then calls CheckAutoScanLogin with the new ticket, so a
                // successful refresh leads to a second check, and only that second reply reaches
                // onRestLoginResult.
                if (tickets != null)
                {
                    RefreshTokenRequest refreshTokenRequest = new RefreshTokenRequest
                    {
                        refreshToken = tickets.refreshToken,
                        account = tickets.account,
                        userDeviceId = tickets.userDeviceId,
                        userId = tickets.userId
                    };

                    string msg = JsonUtil.toJson(refreshTokenRequest);
                    Uri url = mUris.getQRAutoRefreshToken();
                    HttpRequest request = new HttpPost(url);
                    request.setData(msg);
                    log.Info($"<-- getQRAutoRefreshToken --> userDeviceId: {tickets.userDeviceId}");
                    HttpConnector.postExecute(request, handleQRAutoRefreshToken);
                }
                else
                {
                    log.Error("The tickets is null");
                }

                // Returning here skips onRestLoginResult. The outcome is reported later by the
                // refresh handler and the second check.
                return;
            }
            else
            {
                log.Error("handleAutoScanlogin error:" + JsonUtil.toJson(httpResponse));
            }   

            mCallbacks.onRestLoginResult(response, result);
        }

        /// <summary>
        /// On success the new ticket goes straight back into CheckAutoScanLogin, which replaces
        /// tickets. The listener also receives the ticket, or null when the status is not NoError
        /// or parsing fails.
        /// </summary>
        private void handleQRAutoRefreshToken(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            ScanLoginTickets ticket = null;
            if (result == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    // The body holds the new access and refresh tokens, so only its length is
                    // logged.
                    log.Info("<-- handleQRAutoRefreshToken --> respData length: " + buf.Length);
                    ticket = (ScanLoginTickets)JsonUtil.toObject(buf, typeof(ScanLoginTickets));
               
                    if (ticket != null)
                    {
                        CheckAutoScanLogin(ticket);        
                    }
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestQRAutoLoginRefreshToken(ticket, result);
        }
        #endregion
        #region GetMeetingSchduler Interface

        ///**
        // * get ScheduledMeeting via rest api
        // * @param startime	current time in milliseconds 
        // */
        public void getmeetingSchduler(double startime)
        {
            // GetMeetingScheduler puts startime into the URL. The handler always calls back; it
            // passes null when the status is not NoError, the body is empty, or parsing fails.
            Uri url = mUris.GetMeetingScheduler(startime);
            log.Info("RestAPI getmeetingSchduler:" + LogUtil.Base64Log(String.Format("{0}", url)));

            HttpGet request = new HttpGet(url);
            HttpConnector.postExecute(request, handleGetmeetingSchduler);
        }

        private void handleGetmeetingSchduler(HttpResponse httpResponse)
        {

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetmeetingSchduler result: " + result);
            ScheduleResponse response = null;
            if ((result == RestAPIResults.NoError) && (httpResponse.hasData()))
            {

                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetmeetingSchduler buf: " + buf);

                response = (ScheduleResponse)JsonUtil.toObject(buf, typeof(ScheduleResponse));
                if (response == null)
                {
                    log.Error("handleGetmeetingSchduler,Convert Json Error");
                }
            }
            mCallbacks.onRestSchedule(response, result);


        }
        #endregion

        #region getENterpriseInfo

        /// <summary>
        /// Fetches the company details with a GET. The reply is decoded by
        /// handleEnterpriseInfoResponse.
        /// </summary>
        public void getEnterpriseInfo()
        {
            log.Info("<-- getEnterpriseInfo -->");
            Uri url = mUris.getInqEnterpriseUrl();

            HttpRequest request = new HttpGet(url);
            HttpConnector.postExecute(request, handleEnterpriseInfoResponse);
        }
        #endregion



    }
}
