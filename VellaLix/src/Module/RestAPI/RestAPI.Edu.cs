/*
 * Sends the client's REST requests for enterprise lookup, assistant, QR and SDK login, classroom
 * data, live-stream control, password checks and directory browsing, and turns each reply into one
 * callback. Each public method builds a Uri through mUris, wraps it in an HttpGet, HttpPut or
 * HttpPost, and passes it to HttpConnector.postExecute together with a handler. The handler maps
 * the reply to a RestAPIResults value with GetRestResponseStatusCode, decodes the UTF-8 body,
 * deserialises it with JsonUtil.toObject and invokes the matching mCallbacks method. The login
 * handlers also write shared state (mUris keys and ids, mUserProfile, mProvision, loginRequest)
 * that later requests read. A login must therefore finish before any call that depends on that
 * state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Security.Cryptography;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 接口封装类
    /// </summary>
    public partial class RestAPI
    {  
        /// <summary>
        /// Handles an enterprise-info reply. The callback fires exactly once. It receives a null
        /// EnterpriseInfo when the status is not NoError, when the body is empty, or when the JSON
        /// does not convert.
        /// </summary>
        private void handleEnterpriseInfoResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEnterpriseInfoResponse result: " + result.ToString());
            EnterpriseInfo enterpriseInfo = null;

            // hasData is checked before Data is decoded. An OK reply with no body therefore still
            // reaches the callback, with a null object, instead of failing on the decode.
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleEnterpriseInfoResponse buf: " + LogUtil.Base64Log(buf));
                // There is no try/catch here. A null return from toObject is the only failure case
                // handled, and the status passed on stays NoError even then.
                enterpriseInfo = (EnterpriseInfo)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(EnterpriseInfo));
                if (enterpriseInfo == null)
                {
                    log.Error("handleEnterpriseInfoResponse,Convert Json Error");
                }
            }

            mCallbacks.onRestEnterpriseInfo(enterpriseInfo, result);
        }

        /// <summary>
        /// 通过EmailOrDomain获取LDAP服务器地址和端口号
        /// <param name="emailOrDomain">string </param>
        /// </summary>
        public void GetLdapEnterpriseDomain(string emailOrDomain) {
            // The email or domain goes into getLdapDomainUrl as given.
            // handleEnterpriseDomainResponse passes the raw body string on instead of a parsed
            // object.
            var uri = mUris.getLdapDomainUrl(emailOrDomain);
            // The uri is formatted and passed through LogUtil.Base64Log before logging. Most uri
            // and body logs in this class follow the same pattern.
            log.Info("<--GetLdapEnterpriseDomain  uri:" + LogUtil.Base64Log(string.Format("{0}--> ",uri)));
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleEnterpriseDomainResponse);
        }

        private void handleEnterpriseDomainResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info(string.Format("handleEnterpriseDomainResponse result:{0}",result));
            // The body is decoded before the status check so the failure branch can also write it
            // to the log.
            string buf = httpResponse != null && httpResponse.hasData() ? System.Text.Encoding.UTF8.GetString(httpResponse.Data) : string.Empty;
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                // On success the callback receives the undecoded JSON text, and the receiver does
                // its own parsing.
                mCallbacks.onEnterpriseDomainResponse(buf, result);
            }
            else {
                log.Info("handleEnterpriseDomainResponse response error:" + buf);
                // On failure the receiver gets a null string together with the mapped status.
                mCallbacks.onEnterpriseDomainResponse(null , result);
            }
        }

        /// <summary>
        /// 人脸识别开关接口
        /// </summary>
        /// <param name="entId"></param>
        public void GetEntFaceDetectAbility(string entId) {
            // Only the enterprise id is needed. It goes into the url from
            // GetEntFaceDetectAbilityUrlEx, and the request is a plain GET.
            var uri = this.mUris.GetEntFaceDetectAbilityUrlEx(entId);
            log.Info("<--GetEntFaceDetectAbility-->   url : " + LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpRequest request = new HttpGet(uri);
            // The reply is handled by an inline lambda instead of a named handler. The callback
            // runs only when the status is NoError and a body exists. For any other reply it is
            // not called at all.
            HttpConnector.postExecute(request, (HttpResponse response) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("handleGetEntFaceDetectAbility result:{0}", result));
                if (result == RestAPIResults.NoError && response.hasData())
                {
                    string buf = System.Text.Encoding.UTF8.GetString(response.Data);
                    log.Info("GetEntFaceDetectAbility buf:" + LogUtil.Base64Log(buf??""));
                    // As with the LDAP lookup, the raw body text is passed on unparsed together
                    // with the NoError status.
                    this.mCallbacks.onRestFaceDetectAbility(buf, result);
                }
            });
        }

        /// <summary>
        /// 助手登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="response"></param>
        /// <param name="version"></param>
        public void LoginAssistant(string username, string password, LoginAssistantResponse response, string version)
        {
            log.Info("---LoginAssistant---");
            // A non-null response means the caller already holds login data. No request is sent:
            // handleLoginAssistantSuccessResponse is posted through postRunAction to store the key
            // and ids and start the follow-up requests. onRestLoginAssistantResult is not raised
            // on this path.
            if (response != null)
            {
                VellaLix.Utils.Common.HttpConnector.postRunAction(delegate ()
                {
                    handleLoginAssistantSuccessResponse(response);
                });
            }
            else
            {
                // If the domain server is still the zone host from ServerManager, the account's
                // zone domain is resolved first. GetZoneDomain gets the PC assistant device type
                // and the account, and the login is sent only from its completion delegate.
                if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
                {
                    Dictionary<string, object> para = new Dictionary<string, object>();
                    para.Add("Type", WinDeviceType.PC_ASSISTANT);
                    para.Add("Account", username);
                    GetZoneDomain(delegate ()
                    {
                        LoginAssistantAction(username, password, version);
                    }, para);
                }
                else
                {
                    // A domain other than the zone host is already chosen, so the login request is
                    // sent at once.
                    LoginAssistantAction(username, password, version);
                }
            }
           
        }

        /// <summary>
        /// Writes the credentials into the shared loginAssistantRequest field and serialises the
        /// whole object. Any token set earlier by LoginAssistantQR is therefore sent in this body
        /// as well.
        /// </summary>
        private void LoginAssistantAction(string username, string password, string version)
        {
            log.Info("---LoginAssistantAction---");
            loginAssistantRequest.userName = username;
            loginAssistantRequest.password = password;
            string parameters = VellaLix.Utils.Common.JsonUtil.toJson(loginAssistantRequest);
            Uri uri = mUris.getAssistantLoginUrl(version);

            // The serialised request goes out as the PUT body to the url from getAssistantLoginUrl
            // for the given version, and handleLoginAssistantResponse receives the reply.
            HttpRequest httpPut = new HttpPut(uri);
            httpPut.Method = HttpRequest.METHOD_PUT;
            httpPut.setData(parameters);
            HttpConnector.postExecute(httpPut, handleLoginAssistantResponse);
        }

        private void handleLoginAssistantResponse(HttpResponse httpResponse)
        {
            // A null response is reported as ServerError and the handler returns before Data is
            // touched.
            if (httpResponse == null)
            {
                mCallbacks.onRestLoginAssistantResult(null, RestAPIResults.ServerError);
                return;
            }
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            // The body is decoded once for both branches. Success deserialises to
            // LoginAssistantResponse and failure to ErrorResponse, and both go to the same
            // callback, so the receiver tells them apart by the result value.
            string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---LoginAssistantAction--- response:" + Base64Helper.Base64Encode(buf));
            if (result == RestAPIResults.NoError)
            {
                LoginAssistantResponse loginAssistantResponse = null;
                try
                {
                    loginAssistantResponse = (LoginAssistantResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(LoginAssistantResponse));
                    // The success state is applied inside the try. An exception there, including
                    // one caused by a null deserialised object, also turns the result into
                    // ServerError. In that case the callback may still receive a non-null response
                    // object.
                    handleLoginAssistantSuccessResponse(loginAssistantResponse);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginAssistantResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                // This runs only after the key and ids are stored in mUris and getServerConfig and
                // getCloudMeetingList(-1) have been called. The receiver therefore already sees
                // the new values in mUris.
                mCallbacks.onRestLoginAssistantResult(loginAssistantResponse, result);
            }
            else
            {
                ErrorResponse errorResponse = null;
                try
                {
                    errorResponse = (ErrorResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(ErrorResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleLoginAssistantResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    // A body that does not convert to ErrorResponse replaces whatever error status
                    // came back with ServerError, and passes a null error object.
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestLoginAssistantResult(errorResponse, result);
            }
        }

        /// <summary>
        /// Stores the security key, enterprise id and user id in mUris first, then requests the
        /// server config and the cloud meeting list with -1. It is shared by a fresh login reply
        /// and by the path in LoginAssistant that already holds a response.
        /// </summary>
        private void handleLoginAssistantSuccessResponse(LoginAssistantResponse response)
        {
            mUris.mSecureKey = response.securityKey;
            mUris.enterpriseId = response.enterpriseId;
            mUris.userid = response.userId;
            getServerConfig();
            getCloudMeetingList(-1);
        }

        /// <summary>
        /// Sends the QR token through the same shared loginAssistantRequest object, so the JSON
        /// also carries any userName and password an earlier assistant login left in it. No
        /// zone-domain lookup is made on this path, and the PUT goes to the url from
        /// getEduQRLoginUrl.
        /// </summary>
        public void LoginAssistantQR(string token, string version) {
            loginAssistantRequest.token = token;
            string parameters = VellaLix.Utils.Common.JsonUtil.toJson(loginAssistantRequest);
            Uri uri = mUris.getEduQRLoginUrl(version);
            HttpRequest httpPut = new HttpPut(uri);
            httpPut.setData(parameters);
            HttpConnector.postExecute(httpPut, handleQRLoginAssistantResponse);
        }

        private void handleQRLoginAssistantResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                // A null response is reported as ServerError before Data is read, as in the
                // password login.
                mCallbacks.onRestQRLoginAssistantResult(null, RestAPIResults.ServerError);
                return;
            }
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---qrLoginAssistant--- response:" + VellaLix.Utils.LogUtil.Base64Log(buf));
            if (result == RestAPIResults.NoError)
            {
                LoginAssistantResponse loginAssistantResponse = null;
                try
                {
                    loginAssistantResponse = (LoginAssistantResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(LoginAssistantResponse));
                    // This path stores the security key and user id but not enterpriseId, so
                    // mUris.enterpriseId keeps whatever value it had before. The same two
                    // follow-up requests are then made.
                    mUris.mSecureKey = loginAssistantResponse.securityKey;
                    mUris.userid = loginAssistantResponse.userId;
                    getServerConfig();
                    getCloudMeetingList(-1);
                }
                catch (Exception e)
                {
                    log.Info("handleQRLoginAssistantResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                // If conversion or the follow-up calls throw, the result becomes ServerError, and
                // whatever object was deserialised, possibly null, is passed on.
                mCallbacks.onRestQRLoginAssistantResult(loginAssistantResponse, result);
            }
            else
            {
                ErrorResponse errorResponse = null;
                try
                {
                    // The error body is parsed as ErrorResponse. If parsing throws, the result
                    // becomes ServerError and a null object is passed.
                    errorResponse = (ErrorResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(ErrorResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleQRLoginAssistantResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestQRLoginAssistantResult(errorResponse, result);
            }
        }

        /// <summary>
        /// The user id, security key, desDt, devUri and version all go into the url built by
        /// getEduClsUrl. The request is a GET, and the list arrives at handleEduClassesResponse.
        /// </summary>
        public void GetEduClasses(long userId, string securityKey, DateTime desDt, string devUri, string version) {
            Uri uri = mUris.getEduClsUrl(userId, securityKey, desDt, devUri, version);
            HttpRequest httpGet = new HttpGet(uri);
            log.Info("RestAPI GetEduClasses:" + VellaLix.Utils.LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpConnector.postExecute(httpGet, handleEduClassesResponse);
        }

        

        private void handleEduClassesResponse(HttpResponse httpResponse)
        {
            // A null response gives ServerError with a null list. For the receiver this looks the
            // same as a body that failed to parse.
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduClassesResult(null, RestAPIResults.ServerError);
                return;
            }
           
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            List<ClassItem> eduClassesResponse = null;
            // For any status other than NoError the body is not read, and the callback gets a null
            // list with that status.
            if (result == RestAPIResults.NoError)
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu classes--- response:" + buf);
                    // The reply must be a JSON array of ClassItem. If toObject throws, the list
                    // stays null and the result becomes ServerError.
                    eduClassesResponse = (List<ClassItem>)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(List<ClassItem>));
                }
                catch (Exception e)
                {
                    log.Info("handleEduClassesResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduClassesResult(eduClassesResponse, result);
        }

        /// <summary>
        /// 获取教务系统登录角色
        /// </summary>
        /// <param name="securityKey"></param>
        /// <param name="classConfId"></param>
        /// <param name="version"></param>
        public void GetEduRole(string securityKey, string classConfId, string devUri, string version) {
            // The security key, class conference id, devUri and version go into the url from
            // getEduRoleUrl. The role reply is handled by handleEduRoleResponse.
            Uri uri = mUris.getEduRoleUrl(securityKey, classConfId,devUri, version);
            HttpRequest httpGet = new HttpGet(uri);
            log.Info("RestAPI GetEduRole:" + VellaLix.Utils.LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpConnector.postExecute(httpGet, handleEduRoleResponse);
        }

        private void handleEduRoleResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduRoleResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduRoleResponse eduRoleResponse = null;
            // Same pattern as the class list. Only a NoError reply is parsed, and a failed
            // conversion becomes ServerError with a null EduRoleResponse.
            if (result == RestAPIResults.NoError)
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu role--- response:" + buf);
                    eduRoleResponse = (EduRoleResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(EduRoleResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleEduRoleResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduRoleResult(eduRoleResponse, result);
        }

        /// <summary>
        /// 获取云课堂的会议名
        /// </summary>
        /// <param name="courseId"></param>
        public void GetHYCloudRoomNo(string securityKey,string courseId, string version)
        {

            // The security key, course id and version go into the url from getEduHYCloudRoomNoUrl.
            // Unlike the other edu getters here, this request does not log its uri.
            Uri uri = mUris.getEduHYCloudRoomNoUrl(securityKey, courseId,version);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleEduHYCloudRoomNoResponse);
        }

        private void handleEduHYCloudRoomNoResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduHYCloudRoomNoResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduHYCloudRoomNoResponse eduHYCloudRoomNoResponse = null;
            // Only a NoError reply is parsed into EduHYCloudRoomNoResponse. A conversion exception
            // leaves it null and sets ServerError.
            if (result == RestAPIResults.NoError)
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu HYCloudRoomNoResponse--- response:" + buf);
                    eduHYCloudRoomNoResponse = (EduHYCloudRoomNoResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(EduHYCloudRoomNoResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleEduHYCloudRoomNoResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduHYCloudRoomNoResult(eduHYCloudRoomNoResponse, result);
        }

        /// <summary>
        /// 根据设备号获取Ip
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <param name="version"></param>
        public void GetDeviceIpByDN(string deviceNum, string version)
        {
            // The device number and version go into the url from getEduDeviceIpByDNUrl.
            // handleEduDeviceIpByDNResponse parses the reply into EduDeviceIpByDNResponse.
            Uri uri = mUris.getEduDeviceIpByDNUrl(deviceNum, version);
            HttpRequest httpGet = new HttpGet(uri);
            log.Info("RestAPI GetDeviceIpByDN:" + VellaLix.Utils.LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpConnector.postExecute(httpGet, handleEduDeviceIpByDNResponse);
        }

        private void handleEduDeviceIpByDNResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduDeviceIpByDNResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduDeviceIpByDNResponse eduDeviceIpByDNReponse = null;
            // A conversion exception leaves the response object null and changes the result to
            // ServerError. A non-NoError status is passed on unchanged.
            if (result == RestAPIResults.NoError)
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu DeviceIpByDNResponse--- response:" + buf);
                    eduDeviceIpByDNReponse = (EduDeviceIpByDNResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(EduDeviceIpByDNResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleEduDeviceIpByDNResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduDeviceIpByDNResult(eduDeviceIpByDNReponse, result);
        }

        /// <summary>
        /// Sent as a PUT with no body. Everything the server needs is in the url from
        /// getEduClearHands.
        /// </summary>
        public void ClearHands(string securityKey, string classConfId, string meetingId, string version) {
            Uri uri = mUris.getEduClearHands(securityKey, classConfId, meetingId, version);
            HttpRequest httpPut = new HttpPut(uri);
            log.Info("RestAPI ClearHands:" + VellaLix.Utils.LogUtil.Base64Log(string.Format("{0}", uri)));
            HttpConnector.postExecute(httpPut, handleEduClearHandResponse);
        }
        private void handleEduClearHandResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestClearHandsResult(null, RestAPIResults.ServerError);
                return;
            }

            // Only the status matters. The body is never read, and the callback always receives
            // null as its object.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            
            mCallbacks.onRestClearHandsResult(null, result);
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="securityKey"></param>
        /// <param name="classConfId"></param>
        /// <param name="liveVideoId"></param>
        /// <param name="password"></param>
        /// <param name="version"></param>
        public void Verify(string securityKey, string classConfId, string liveVideoId, string password, string version) {
            // The password is sent as the raw POST body, not wrapped in JSON. The security key,
            // class conference id and live video id travel in the url.
            string parameters = password;
            Uri uri = mUris.getEduVerifyUrl(securityKey, classConfId, liveVideoId, version);
            HttpRequest httpPost = new HttpPost(uri);
            httpPost.setData(parameters);
            HttpConnector.postExecute(httpPost, handleVerifyResponse);
        }

        private void handleVerifyResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestVerifyResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---verify--- response:" + VellaLix.Utils.LogUtil.Base64Log(buf));
            // An OK status with an empty body goes to the else branch, so it reaches the callback
            // as a null object with NoError.
            if (result == RestAPIResults.NoError && !string.IsNullOrEmpty(buf))
            {
                // If toObject throws, the callback gets this blank VerifyResponse together with
                // ServerError, not null.
                VerifyResponse verifyResponse = new VerifyResponse();
                try
                {
                    verifyResponse = (VerifyResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(VerifyResponse));     
                }
                catch (Exception e)
                {
                    log.Info("handleVerifyResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestVerifyResult(verifyResponse, result);
            }
            else
            {
                // On failure the callback gets null and the mapped status. The body is not parsed
                // as ErrorResponse on this path.
                ErrorResponse errorResponse = null;
                mCallbacks.onRestVerifyResult(errorResponse, result);
            }
        }

        /// <summary>
        /// 绑定内部登录账户和外部账户关系
        /// </summary>
        /// <param name="securityKey">server登录Token信息</param>
        /// <param name="sdkAccount">SDK接入账号</param>
        /// <param name="userId">设备中心userId</param>
        /// <param name="version">接口版本</param>
        public void EduBindSdkAccount(string securityKey, string sdkAccount, string userId, string version) {
            log.Info("---EduBindSdkAccount---");
            // The security key, SDK account, user id and version all go into the url, and the POST
            // carries no body.
            Uri uri = mUris.getEduBindSdkAccountUrl(securityKey, sdkAccount, userId, version);
            HttpRequest httpPost = new HttpPost(uri);
            HttpConnector.postExecute(httpPost, handleEduBindSdkAccountResponse);
        }
        private void handleEduBindSdkAccountResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestEduBindSdkAccountResult(null, RestAPIResults.ServerError);
                return;
            }

            // Only the status is reported, and the callback always gets null as its object.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            mCallbacks.onRestEduBindSdkAccountResult(null, result);
        }

        /// <summary>
        /// 发起Sdk账户登录
        /// </summary>
        /// <param name="enterpriseId">企业Id</param>
        /// <param name="disPlayName">企业名称</param>
        /// <param name="externalUserId">外部账户</param>
        /// <param name="deviceType">设备类型</param>
        public void sdkEduLogin(string enterpriseId, string disPlayName, string externalUserId, int deviceType)
        {
            log.Info("---sdkEduLogin--- " + enterpriseId + ", " + disPlayName +", " + externalUserId);
            // getEduSdkLoginUrl takes no arguments. The enterprise id, display name, external user
            // id and device type travel as EduSdkLoginParam JSON in the PUT body.
            Uri uri = mUris.getEduSdkLoginUrl();
            HttpRequest httpPut = new HttpPut(uri);
            EduSdkLoginParam eduSdkLoginParam = new EduSdkLoginParam();
            eduSdkLoginParam.enterpriseId = enterpriseId;
            eduSdkLoginParam.disPlayName = disPlayName;
            eduSdkLoginParam.externalUserId = externalUserId;
            eduSdkLoginParam.deviceType = deviceType;
            httpPut.setData(VellaLix.Utils.Common.JsonUtil.toJson(eduSdkLoginParam));
            HttpConnector.postExecute(httpPut, handleEduSdkLoginResponse);
        }
        private void handleEduSdkLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduSdkLoginResponse res: " + result.ToString());
            LoginResponse loginResponse = null;
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---sdkEduLogin--- response:" + LogUtil.Base64Log(buf));
                    loginResponse = (LoginResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(LoginResponse));
                    // Stores the SDK key in mUris.mSdkSecurity, which is a different field from
                    // mSecureKey set by the assistant login. The profile goes to mUserProfile and
                    // the whole reply to loginData, then the route-option and net-tool requests
                    // are started.
                    mUris.mSdkSecurity = loginResponse.securityKey;
                    mUserProfile = loginResponse.userProfile;
                    loginData = loginResponse;
                    GetRouteOptions();
                    GetNetToolServer();
                    if (mUserProfile != null)
                    {
                        // The user-centre id is stored as a string, and the next line uses it to
                        // build the call uri.
                        mProvision.id = mUserProfile.id.ToString(); //用户中心Id
                        // A callUri in the reply wins. If it is null or empty, startCallUri builds
                        // one from the user-centre id and mProvision.deviceType.
                        mProvision.uri = string.IsNullOrEmpty(loginResponse.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : loginResponse.callUri;                            
                        log.Info("mUserProfile.cellPhone: " + VellaLix.Utils.LogUtil.Base64Log(mUserProfile?.cellPhone ?? ""));
                        // Removes each part made of a plus sign, digits and a hyphen, so a
                        // cellPhone of "+44-12345" becomes "12345". A number without such a part
                        // is kept as it is. A null cellPhone is treated as an empty one.
                        string account = System.Text.RegularExpressions.Regex.Replace(mUserProfile.cellPhone ?? string.Empty, @"\+[0-9]{1,}-", "");
                        //获取电话号码，加Win后缀
                        if (loginRequest == null)
                        {
                            // loginRequest is created on demand so the account fields below have
                            // an object to be written to.
                            PrepareLoginRequest();
                        }
                        loginRequest.account = account;
                        // The model is the account with "Win" appended, for example "12345Win",
                        // and the same value is copied to mUris.model.
                        loginRequest.model = account + "Win";
                        mUris.model = loginRequest.model;
                    }
                    // These two lines run even when the profile is null. A missing userDevice
                    // gives a null displayName instead of an exception.
                    mProvision.displayName = loginResponse.userDevice?.displayName;
                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                }
                catch (Exception e)
                {
                    log.Info("handleEduSdkLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            // The callback always fires. If an exception is thrown after deserialisation, the
            // partly applied loginResponse is still passed, together with ServerError.
            mCallbacks.onRestEduSdkLoginResult(loginResponse, result);
        }

        /// <summary>
        /// 教务系统携带课程id、会议号生成直播链接
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="courseItemId">课程id</param>
        /// <param name="cloudConfNo">云会议号</param>
        /// <param name="version">接口版本</param>
        public void EduCreateLive(string securityKey, string courseItemId, string cloudConfNo, string version)
        {
            log.Info("---EduCreateLive--- " + courseItemId + ", " + cloudConfNo);
            // The security key, course item id, cloud conference number and version go into the
            // url from getEduCreateLiveUrl. The POST has no body.
            Uri uri = mUris.getEduCreateLiveUrl(securityKey, courseItemId, cloudConfNo, version);
            HttpRequest httpPost = new HttpPost(uri);
            HttpConnector.postExecute(httpPost, handleEduCreateLiveResponse);
        }
        private void handleEduCreateLiveResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduCreateLiveResponse res: " + result.ToString());
            LiveInfoResponse liveInfoResponse = null;
            ErrorResponse errorResp = null;
            // The callback is raised after each try. A NoError reply passes a LiveInfoResponse,
            // and any other status passes an ErrorResponse with that status.
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---EduCreateLive--- response:" + LogUtil.Base64Log(buf));
                    liveInfoResponse = (LiveInfoResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(LiveInfoResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleEduCreateLiveResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestEduCreateLiveResult(liveInfoResponse, result);
            }
            else
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---EduCreateLive---  servererror response:" + LogUtil.Base64Log(buf));
                    errorResp = (ErrorResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(ErrorResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleEduCreateLiveResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestEduCreateLiveResult(errorResp, result);
            }

        }

        /// <summary>
        /// 教务系统开启、关闭直播接口
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="courseItemId">课程id</param>
        /// <param name="cloudConfNo">云会议号</param>
        /// <param name="version">接口版本</param>
        public void EduLiveControl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, string version)
        {
            log.Info(string.Format("---EduLiveControl--- {0},{1}, {2}", courseItemId , cloudConfNo, isStart));
            // isStart goes to the url builder together with the course item id and conference
            // number, so one handler serves both starting and stopping.
            Uri uri = mUris.getEduLiveControlUrl(securityKey, courseItemId, cloudConfNo, isStart, version);
            HttpRequest httpPost = new HttpPost(uri);
            HttpConnector.postExecute(httpPost, handleEduLiveControlResponse);
        }
        private void handleEduLiveControlResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduLiveControlResponse res: " + result.ToString());

            // Only the status is reported, and the callback's object is always null.
            mCallbacks.onRestEduLiveControlResult(null, result);
        }

        /// <summary>
        /// 获取组织树
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="enterpriseId">企业Id</param>
        public void GetDepartmentTree(string securityKey, string enterpriseId)
        {
            log.Info("---GetDepartmentTree--- " );
            // The security key and enterprise id go into the url from getDepartmentTreeUrl. The
            // tree reply is parsed into NewDepartmentTree.
            Uri uri = mUris.getDepartmentTreeUrl(securityKey, enterpriseId);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleGetDepartmentTreeResponse);
        }
        private void handleGetDepartmentTreeResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetDepartmentTreeResponse : " + result.ToString());

            NewDepartmentTree newDepartmentTree = null;
            // A non-NoError status leaves the tree null. A conversion exception also leaves it
            // null and sets ServerError.
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetDepartmentTree--- response:" + buf);
                    newDepartmentTree = (NewDepartmentTree)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(NewDepartmentTree));
                    
                }
                catch (Exception e)
                {
                    log.Info("handleGetDepartmentTreeResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }

            }

            mCallbacks.onRestGetDepartmentTree(newDepartmentTree, result);
        }

        /// <summary>
        /// 获取成员by组织结构v2
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="enterpriseId">企业Id</param>
        /// <param name="departmentId">部门Id</param>
        /// <param name="pageSize">页大小</param>
        public void GetMemberByDepartment(string securityKey, string enterpriseId , string departmentId , int pageSize , double destDt)
        {
            log.Info("---GetMemberByDepartment--- ");
            // The department id, page size and destDt, passed as a double, go into the url
            // together with the key and enterprise id.
            Uri uri = mUris.getMemberByDepartmentUrl(securityKey, enterpriseId , departmentId, pageSize , destDt);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleGetMemberByDepartmentResponse);
        }
        private void handleGetMemberByDepartmentResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByDepartmentResponse : " + result.ToString());

            // The wrapper is created before the outcome is known and tagged ITEM_TYPE.Department,
            // so the receiver always gets a non-null object. On failure its Newresp is never
            // assigned.
            GetMemberResponse getMemberResponse = new GetMemberResponse(ITEM_TYPE.Department);
            NewDevicesResponse newDevicesResponse = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByDepartment--- response:" + buf);
                    newDevicesResponse = (NewDevicesResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(NewDevicesResponse));
                    getMemberResponse.Newresp = newDevicesResponse;
                }
                catch (Exception e)
                {
                    log.Info("handleGetMemberByDepartmentResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            // Department and group listings share onRestGetMember, and the receiver tells them
            // apart by the ITEM_TYPE tag on the wrapper.
            mCallbacks.onRestGetMember(getMemberResponse, result);
            
        }

        /// <summary>
        /// 根据群组获取成员
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="enterpriseId">企业Id</param>
        /// <param name="groupId">群组Id</param>
        /// <param name="pageSize">页大小</param>
        public void GetMemberByGroup(string securityKey, string enterpriseId , string groupId , int pageSize)
        {
            log.Info("---GetMemberByGroup--- ");
            // The group id and page size go into the url from getMemberByGroupUrl together with
            // the key and enterprise id. Unlike the department request, no destDt is sent.
            Uri uri = mUris.getMemberByGroupUrl(securityKey, enterpriseId , groupId , pageSize);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleGetMemberByGroupResponse);
        }
        private void handleGetMemberByGroupResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByGroupResponse : " + result.ToString());

            // Tagged ITEM_TYPE.Group. As with departments, the wrapper is always passed on, and
            // Newresp is set only after a successful parse.
            GetMemberResponse getMemberResponse = new GetMemberResponse(ITEM_TYPE.Group);
            NewDevicesResponse newDevicesResponse = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByGroup--- response:" + buf);
                    newDevicesResponse = (NewDevicesResponse)JsonUtil.toObject(buf, typeof(NewDevicesResponse));
                    getMemberResponse.Newresp = newDevicesResponse;
                }
                catch (Exception e)
                {
                    log.Info("handleGetMemberByGroupResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetMember(getMemberResponse, result);

        }


        /// <summary>
        /// 根据参数获取成员
        /// 例如：根据名字 搜索所有组织里的成员
        /// </summary>
        /// <param name="securityKey">登录Token信息</param>
        /// <param name="enterpriseId">企业Id</param>
        /// <param name="condition">请求的关键字参数</param>
        /// <param name="pageSize">页大小</param>
        public void GetMemberByParam(string securityKey, string enterpriseId, string condition, int pageSize)
        {
            log.Info("---GetMemberByParam--- ");
            // The search condition and page size go into the url from getMemberByParamUrl together
            // with the key and enterprise id.
            Uri uri = mUris.getMemberByParamUrl(securityKey,enterpriseId, condition ,pageSize);
            HttpRequest httpGet = new HttpGet(uri);
            HttpConnector.postExecute(httpGet, handleGetMemberByParamResponse);
        }
        private void handleGetMemberByParamResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByParamResponse : " + result.ToString());

            // Search results are tagged ITEM_TYPE.Device and delivered through
            // onRestGetSearchMember, not onRestGetMember, so they reach the receiver through a
            // callback separate from department and group listings.
            GetMemberResponse getMemberResponse = new GetMemberResponse(ITEM_TYPE.Device);
            NewDevicesResponse newDevicesResponse = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByParam--- response:" + buf);
                    newDevicesResponse = (NewDevicesResponse)JsonUtil.toObject(buf, typeof(NewDevicesResponse));
                    getMemberResponse.Newresp = newDevicesResponse;
                }
                catch (Exception e)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            // Called once per reply. On a non-NoError status or a conversion exception, the
            // wrapper's Newresp is left unassigned.
            mCallbacks.onRestGetSearchMember(getMemberResponse, result);

        }
    }
}
