/*
 * Issues the REST calls for paired members, classes, conferences, camera upgrades, class layouts,
 * class photos and phone-verification login, and reports each outcome through a matching
 * mCallbacks method. Most public methods build a Uri from mUris, wrap it in an HttpGet, HttpPost,
 * HttpPut or HttpDelete with an optional JSON body, and pass it to HttpConnector.postExecute with
 * a handler. The handler maps the response through GetRestResponseStatusCode, sometimes parses the
 * body, then calls back. Login shares state across calls: restVerifyCodeLogin stores phoneRequest,
 * AnonymousRegisterAndLogin requires it, and LoginResponseProcess writes session data onto mUris
 * and mProvision before sending follow-up requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows;
using log4net;
using Newtonsoft.Json;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service;
using VellaLix.Service.Types;
using System.Reactive.Linq;

namespace VellaLix.Module.RestAPI
{
   public partial class RestAPI
    {
        /// <summary>
        /// Asynchronous: nothing is returned here, and the outcome arrives later through
        /// handleGetPairedMemberByUserIdResponse and onRestGetPairedMemberByUserIdResult.
        /// </summary>
        public void GetPairedMemberByUserId(string securityKey, string enterpriseId,string userId, string version)
        {
            log.Info("---GetPairedMemberByUserId--- ");
            Uri Url = mUris.getPairedMemberByUserIdUrl(securityKey, enterpriseId, userId,version);
            HttpRequest request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, handleGetPairedMemberByUserIdResponse, 3, null, true);
        }

        /// <summary>
        /// The body is parsed only when the HTTP status maps to NoError. response stays null if
        /// that status fails or toObject throws, so the callback may get a null response together
        /// with an error result.
        /// </summary>
        private void handleGetPairedMemberByUserIdResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetPairedMemberByUserIdResponse : " + result);
            PairedMemberResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string text = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetPairedMemberByUserId--- response:" + text);
                    response = (PairedMemberResponse)JsonUtil.toObject(text, typeof(PairedMemberResponse));
                    // The JSON errorCode is checked separately from the HTTP status. For example,
                    // HTTP success with errorCode 500 gives ServerError, yet the parsed response
                    // is still passed to the callback.
                    if (200 != response.errorCode)
                        result = RestAPIResults.ServerError;
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetPairedMemberByUserIdResult(response, result);
        }

        public void GetEnterpriseConferenc(string securityKey, string number,string version)
        {
            log.Info("---GetEnterpriseConferenc--- ");
            // The URL builder takes number before securityKey, which is the reverse of this
            // method's parameter order.
            Uri Url = mUris.getGetEnterpriseConferencUrl(number, securityKey, version);
            HttpRequest request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, handleGetEnterpriseConferenc, 3, null, true);
        }

        /// <summary>
        /// The body is only logged and never parsed here, so the raw bytes go to the callback and
        /// the caller must interpret them. Both try blocks guard only the UTF-8 decoding, so a body
        /// that cannot be decoded turns the result into ServerError.
        /// </summary>
        private void handleGetEnterpriseConferenc(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetEnterpriseConferencResponse : " + result);
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string text = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetEnterpriseConferenc--- response:" + text);
                }
                catch (Exception ex)
                {
                    log.Info("handleGetEnterpriseConferencResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                    result = RestAPIResults.ServerError;
                }
            }
            else
            {
                // On a failed status the body is still decoded and logged so the server's error
                // text is kept. A decoding exception here replaces the specific error code with
                // ServerError.
                try
                {
                    string text = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetEnterpriseConferenc  Servererror--- response:" + text);
                }
                catch (Exception ex)
                {
                    log.Info("handleGetEnterpriseConferencResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                    result = RestAPIResults.ServerError;
                }
            }
            // httpResponse.Data is passed as is and may be null or hold an error body, so the
            // callback must check result before using it.
            mCallbacks.onRestGetEnterpriseConferencResult(httpResponse.Data, result);
        }

        public void AddPairedMember(string securityKey, string enterpriseId, AddPairedMemberData data, string version)
        {
            log.Info("---AddPairedMember---");
            Uri url = mUris.getAddPairedMemberUrl(securityKey,enterpriseId,version);
            HttpRequest request = new HttpPost(url);
            // The whole AddPairedMemberData object is serialized to JSON and sent as the POST
            // body.
            string bodyString = JsonUtil.toJson(data);
            request.setData(bodyString);
            HttpConnector.postExecute(request, handleAddPairedMemberResponse, 3, null, true);
        }

        /// <summary>
        /// Unlike the GET handlers, this one parses the body whatever the HTTP status. text stays
        /// null if decoding throws, so the error log then records null.
        /// </summary>
        private void handleAddPairedMemberResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            string text = null;
            try
            {
                text = Encoding.UTF8.GetString(httpResponse.Data);
                EduResponse response = (EduResponse)JsonUtil.toObject(text, typeof(EduResponse));
                // A body whose errorCode is not 200 becomes ServerError even when the HTTP status
                // was fine.
                if (200 != response.errorCode)
                    result = RestAPIResults.ServerError;
            }
            catch (Exception ex)
            {
                log.Info("handleAddPairedMemberResponse exception:" + ex.Message);
                // The result is overwritten only when it was still NoError, so an HTTP-derived
                // error code survives a parse failure.
                if (result == RestAPIResults.NoError)
                    result = RestAPIResults.ServerError;
            }
            log.Info("handleAddPairedMemberResponse : " + result);
            if (result != RestAPIResults.NoError)
                log.Error(text);
            // Only the result reaches the caller, because the parsed EduResponse is dropped and
            // null is passed.
            mCallbacks.onRestAddPairedMemberResult(null, result);
        }

        public void DeletePairedMember(string securityKey,  List<string> data ,string version)
        {
            log.Info("---DeletePairedMember---");
            Uri url = mUris.getDeletePairedMemberUrl(securityKey,version);
            HttpRequest request = new HttpDelete(url);
            // The list is serialized as a JSON array, for example ["a","b"], and sent as the body
            // of the DELETE request.
            string bodyString = JsonUtil.toJson(data);
            request.setData(bodyString);           
            HttpConnector.postExecute(request, handleDeletePairedMemberResponse, 3, null, true);
        }

        /// <summary>
        /// Only the HTTP status decides the result, and the response body is ignored.
        /// </summary>
        private void handleDeletePairedMemberResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleDeletePairedMemberResponse : " + result);

            mCallbacks.onRestDeletePairedMemberResult(null, result);
        }

        public void QuickClasses(string securityKey,string enterpriseId,string userId, string number,string version)
        {
            log.Info("---QuickClasses--- ");
            Uri Url = mUris.getQuickClassesUrl(securityKey,enterpriseId,userId, number, version);
            HttpRequest request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request,  handleQuickClassesResponse, 3, null, true);
        }

        /// <summary>
        /// The result reflects only the HTTP status and whether parsing succeeded. No errorCode in
        /// the body is examined here, unlike in the paired-member handler.
        /// </summary>
        private void handleQuickClassesResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleQuickClassesResponse : " + result);
            QuickClassesResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string text = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetPairedMemberByUserId--- response:" + text);
                    response = (QuickClassesResponse)JsonUtil.toObject(text, typeof(QuickClassesResponse));

                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestQuikClassesResult(response, result);
        }

        public void Invite2Class(InviteData inviteData, string version)
        {
            log.Info("---Invite2Class--- ");
            // conferenceNumber goes into the URL, and it is also in the body because the entire
            // inviteData object is serialized.
            Uri url = mUris.getInvite2ClassUrl(inviteData.conferenceNumber,version);
            HttpRequest request = new HttpPost(url);
            string bodyString = JsonUtil.toJson(inviteData);

            request.setData(bodyString);
            HttpConnector.postExecute(request, handleInvite2ClassResponse, 3, null, true);
        }

        /// <summary>
        /// Follows the same pattern as handleAddPairedMemberResponse: body errorCode 200 is
        /// required, a parse failure only downgrades a NoError result, and the callback gets null
        /// for the response.
        /// </summary>
        private void handleInvite2ClassResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            string text = null;
            try
            {
                text = Encoding.UTF8.GetString(httpResponse.Data);
                EduResponse response = (EduResponse)JsonUtil.toObject(text, typeof(EduResponse));
                if (200 != response.errorCode)
                    result = RestAPIResults.ServerError;
            }
            catch (Exception ex)
            {
                log.Info("handleInvite2ClassResponse exception:" + ex.Message);
                if (result == RestAPIResults.NoError)
                    result = RestAPIResults.ServerError;
            }
            log.Info("handleInvite2ClassResponse : " + result);
            if (result != RestAPIResults.NoError)
                log.Error(text);
            mCallbacks.onRestInvite2ClassResult(null, result);
        }

        public void GetEduCallHistory()
        {
            Uri Url = mUris.getCallHistoryUrl();
            // The URL is logged through LogUtil.Base64Log instead of as plain text.
            log.Info("GetEduCallHistory:" + LogUtil.Base64Log(Url.AbsoluteUri));
            HttpRequest request = new HttpGet(Url);           // GET
            HttpConnector.postExecute(request, handleGetEduCallHistory, 3, null, true);
        }

        /// <summary>
        /// The callback fires only when the status is NoError and hasData reports a body. On any
        /// failure or an empty body no callback is made at all, so callers get no notice.
        /// </summary>
        private void handleGetEduCallHistory(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetEduCallHistory result: " + result);
            if (result == RestAPIResults.NoError)
            {
                if (httpResponse.hasData())
                {
                    String buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleGetEduCallHistory"+buf);
                    mCallbacks.onRestCallHistoryResult(buf, result);
                }
            }
        }

        public void FindCurCmaeraVersion(string cameraIp, string displayname)
        {
            log.Info("---FindCmaeraVersion---");
            Uri Url = mUris.getFindCurCmaeraVersion(cameraIp);
            log.Info("FindCmaeraVersion:" + LogUtil.Base64Log(Url.AbsoluteUri));
            HttpRequest request = new HttpGet(Url);
            // The inline handler captures cameraIp and displayname so the callback can tell which
            // camera the answer belongs to. This call passes 1 and false to postExecute where the
            // others pass 3 and true.
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("handleCameraVersionResponse res: " + result);
                if (result == RestAPIResults.NoError)
                {
                    // The try block is empty, so the result comes only from the HTTP status and
                    // the raw body goes to the callback unparsed.
                    try
                    {
                        //nothing
                    }
                    catch (Exception ex)
                    {
                        log.Info("handleFindCurCmaeraVersionResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                        result = RestAPIResults.ServerError;
                    }
                }
                mCallbacks.onRestFindCurCmaeraVersion(httpResponse.Data, result, cameraIp, displayname);
            }, 1, null, false);

        }


        public void getLatestCameraVersion(string platform, string cameraVersion, string cameraIp, string displayname)
        {
            log.Info("<--get lastest WebCamera version-->");
            // The URL is built from platform and the mGalvelioRoomSn field. cameraVersion,
            // cameraIp and displayname are only carried through to the callback.
            Uri Url = mUris.getVersion(platform, mGalvelioRoomSn);
            HttpGet request = new HttpGet(Url);
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("handleCameraVersionResponse res: " + result);
                VersionResponse versionResponse = null;

                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    String buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleCameraVersionResponse Data:" + LogUtil.Base64Log(buf));
                    // This parse is not inside a try, so a malformed body throws out of the lambda
                    // before the callback runs.
                    versionResponse = (VersionResponse)JsonUtil.toObject(buf, typeof(VersionResponse));
                }
                mCallbacks.onRestCameraUpgradeEvent(versionResponse, result, cameraVersion, cameraIp, displayname);
            }, 3, null, true);

        }

        public void UploadCameraUpgradeFile(string cameraIp, string cameraFilePath)
        {
            log.Info("---UploadCameraUpgradeFile---");
            Uri Url = mUris.getUploadUpdateFile(cameraIp);

            // The upload goes through WebClient instead of HttpConnector. UploadFileAsync sends
            // the file with POST and reports completion on handleUploadCameraUpgradeFile.
            WebClient webClient = new WebClient();
            webClient.UploadFileCompleted += handleUploadCameraUpgradeFile;
            webClient.UploadFileAsync(Url, cameraFilePath);
        }

        private void handleUploadCameraUpgradeFile(object sender, UploadFileCompletedEventArgs e)
        {
            if (e != null)
            {
                // ok needs both no error and no cancellation. It is checked before e.Result is
                // read, because reading Result on a failed or cancelled operation throws.
                bool ok = e.Error == null && !e.Cancelled;
                String buf = ok ? Encoding.UTF8.GetString(e.Result) : string.Empty;
                // A cancelled upload with no error logs an empty message, since e.Error is null
                // and the ?. operator yields null.
                log.Info("handleUploadCameraUpgradeFile res: " + (ok ? buf : e.Error?.Message));
                // Exceptions thrown by the callback are logged here so they do not escape the
                // WebClient completion event.
                try
                {
                    mCallbacks.onRestUploadCameraUpgradeFile(ok ? RestAPIResults.NoError : RestAPIResults.ServerError, buf);
                }
                catch (Exception ex)
                {
                    log.Info("UploadCameraUpgradeFile error " + ex.Message);
                }
            }
        }

        public void GetPairDiskSpace(string pairIp, int type)
        {
            // type is only forwarded into the URL. res stays null unless the status is NoError and
            // a body is present.
            Uri Url = mUris.getPairDiskSpace(pairIp, type);
            HttpGet request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("GetPairDiskSpace res: " + result);
                PairDiskSpaceInfo res = null;

                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    String buf = Encoding.UTF8.GetString(httpResponse.Data);
                    res = (PairDiskSpaceInfo)JsonUtil.toObject(buf, typeof(PairDiskSpaceInfo));
                }
                mCallbacks.onRestGetPairDiskSpace(res, result);
            }, 3, null, true);

        }

        public void SpeakerStopListenerContent(string classNum, string securityKey)
        {
            Uri Url = mUris.getStopListenerContentUrl(classNum, securityKey);
            // The PUT has no body, so the URL alone carries the request, and only the status is
            // reported back.
            HttpPut request = new HttpPut(Url);     // PUT
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("SpeakerStopListenerContent res: " + result);

                mCallbacks.onRestStopListenerContent(result);
            }, 3, null, true);
        }

        public void GetCurConferenceMettingId(string conferenceNumber ,string securityKey,string version)
        {
            // Follows the same shape as GetEnterpriseConferenc: the body is logged but not parsed,
            // and the raw bytes go to the callback.
            Uri Url = mUris.getCurConferenceMettingId(conferenceNumber,securityKey,version);
            HttpRequest request = new HttpGet(Url);     // GET
            log.Info("RestAPI GetCurConferenceMettingId:" + LogUtil.Base64Log($"{Url}"));

            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("SpeakerStopListenerContent res: " + result);

                if (result == RestAPIResults.NoError)
                {
                    try
                    {
                        string text = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("---GetCurConferenceMettingId--- response:" + text);
                    }
                    catch (Exception ex)
                    {
                        log.Info("GetCurConferenceMettingId, JsonUtil.toObject exception:" + ex.StackTrace);

                        result = RestAPIResults.ServerError;
                    }
                }
                else
                {
                    try
                    {
                        // Interpolating a byte array formats the array object itself, so this log
                        // shows its type name and not the body text.
                        log.Info("---SpeakerStopListenerContent  Servererror--- response:" + ($"{httpResponse.Data}"));
                    }
                    catch (Exception ex)
                    {
                        log.Info("GetCurConferenceMettingId, JsonUtil.toObject exception:" + ex.StackTrace);

                        result = RestAPIResults.ServerError;
                    }
                }
                mCallbacks.onRestCurConferenceMettingIdResult(httpResponse.Data, result);

            }, 3, null, true);

        }

        public void GetCurrentClassLayoutInfo(string classNum, string securityKey)
        {
            Uri Url = mUris.getCurrentClassLayoutInfoUrl(classNum, securityKey);
            HttpGet request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                ClassLayoutInfo res = null;

                // res stays null unless the status is NoError and the response has a body.
                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    String buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("GetCurrentClassLayoutInfo data: " + buf);
                    res = (ClassLayoutInfo)JsonUtil.toObject(buf, typeof(ClassLayoutInfo));
                }
                mCallbacks.onRestGetCurrentClassLayoutInfo(res, result);
            }, 3, null, true);

        }

        public void SetCurrentClassLayoutInfo(string classNum, string securityKey, string layoutJson)
        {
            // Uses the same URL as GetCurrentClassLayoutInfo, but sends a PUT. layoutJson is
            // passed as the body verbatim, without serialization or validation.
            Uri Url = mUris.getCurrentClassLayoutInfoUrl(classNum, securityKey);
            HttpPut request = new HttpPut(Url);     // PUT
            request.setData(layoutJson);
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("SetCurrentClassLayoutInfo res: " + result);
                mCallbacks.onRestSetCurrentClassLayoutInfo(result);
            }, 3, null, true);

        }

        public void GetEnterpriseConfig(string configKey, string securityKey)
        {
            Uri url = mUris.getGetEnterpriseConfigUrl(configKey, securityKey);
            HttpRequest request = new HttpGet(url);     // GET
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("GetEnterpriseConfig res: " + result);
                // configKey is echoed back so the caller can match this response to its request
                // when several keys are in flight.
                mCallbacks.onRestGetEnterpriseConfig(result, configKey, httpResponse.Data);
            }, 3, null, true);

        }

        public void GetClassPhotoNumber(string classNum, string securityKey)
        {
            // A fresh seconds-since-epoch stamp is computed on each call and placed into the URL.
            string stamp = GetTimeStamp();
            log.Info("GetClassPhotoNumber classNum : " + classNum + ", stamp : " + stamp);
            Uri Url = mUris.getGetClassPhotoNumberUrl(classNum, securityKey, stamp);
            HttpRequest request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("GetClassPhotoNumber res: " + result);
                // The ?. operator lets a null response reach the callback as null data instead of
                // throwing.
                mCallbacks.onRestGetClassPhotoNumber(result, httpResponse?.Data);
            }, 3, null, true);

        }

        public void GetClassPhotoAbility(string classNum, string securityKey)
        {
            string stamp = GetTimeStamp();
            log.Info("GetClassPhotoAbility classNum : " + classNum + ", stamp : " + stamp);
            Uri Url = mUris.getGetClassPhotoAbilityUrl(classNum, securityKey, stamp);
            HttpRequest request = new HttpGet(Url);     // GET
            HttpConnector.postExecute(request, httpResponse =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("GetClassPhotoAbility res: " + result);
                mCallbacks.onRestGetClassPhotoAbility(result, httpResponse?.Data);
            }, 3, null, true);

        }

        /// <summary>
        /// Returns whole seconds since the Unix epoch in UTC, as a decimal string. Convert.ToInt64
        /// rounds the double to the nearest integer, so 90.6 seconds gives "91".
        /// </summary>
        private string GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public void restGetAnonymousVerficationCode(string cellphone, bool annoymous=false)
        {
            log.Info("<--restGetAnonymousVerficationCode-->" + cellphone + " ");
            Uri url = mUris.GetAnonymousVerficationCodeUrl();
            HttpRequest request = new HttpPost(url);
            // The body carries the phone number and the machine serial from
            // SysInfoUtil.getSystemSerial.
            var profile = new VerificationCodeProfile();
            profile.phone = cellphone;
            profile.deviceSn = SysInfoUtil.getSystemSerial();
            // registerType is set to "forbidden" only when annoymous is true. Otherwise the field
            // keeps its default value.
            if (annoymous)
            {
                profile.registerType = "forbidden";
            }
            string bodyString = JsonUtil.toJson(profile);
            request.setData(bodyString);
            HttpConnector.postExecute(request, handleGetAnonymousVerficationCodeResponse, 3, null, true);
        }
        /// <summary>
        /// The body is only logged, so the caller learns nothing but the result code.
        /// </summary>
        private void handleGetAnonymousVerficationCodeResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleGetAnonymousVerficationCodeResponse res: " + result);

            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                String buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetAnonymousVerficationCodeResponse: buf: " + buf);
            }
            mCallbacks.onGetAnonymousVerficationCodeResult(result);
        }

        public void restVerifyCodeLogin(string cellphone, string verifyCode, string displayname)
        {
            // The request is kept in the phoneRequest field because AnonymousRegisterAndLogin
            // later copies the account, code and device details from it.
            phoneRequest = new PhoneLoginRequest();
            phoneRequest.account = cellphone;
            int code;
            // A code that does not parse, such as "12a4", leaves code at 0. The request is still
            // sent with 0, and AnonymousRegisterAndLogin will later refuse to proceed because it
            // requires a nonzero code.
            if (!int.TryParse(verifyCode, out code))
            {
                log.Error("restVerifyCodeLogin para error:" + verifyCode);
            }
            phoneRequest.verificationCode = code;
            phoneRequest.deviceSn = SysInfoUtil.getSystemSerial();
            phoneRequest.deviceType = 5;
            phoneRequest.cores = mCpuSpec.CPU_NumberOfCores;
            // A non-empty displayname becomes the device display name. A whitespace-only name like
            // " " is still set here, yet the check below then routes it to the regular login URL.
            if (!displayname.Equals(""))
            {
                phoneRequest.deviceDisplayName = displayname;
            }
            phoneRequest.model = "";
            phoneRequest.softVersion = VersionUtil.getSoftwareVersion();
            phoneRequest.hardVersion = "";
            phoneRequest.packageName = "";
            phoneRequest.cpu = mCpuSpec.CPU_Name;

            String msgBody = JsonUtil.toJson(phoneRequest);
            Uri Url;
            // A blank displayname selects the normal verify-code login URL, and any non-blank name
            // selects the anonymous one.
            if (string.IsNullOrWhiteSpace(displayname))
            {
                Url = mUris.getPhoneVerifyCodeLogin();
            }
            else
            {
                Url = mUris.getAnomoPhoneVerifyCodeLogin();
            }
            
            HttpRequest request = new HttpPut(Url);
            request.setData(msgBody);
            log.Info("restVerifyCodeLogin  loginRequest sent");

            HttpConnector.postExecute(request, handlePhoneVerifyCodeLogin, 3, null, true);
        }

        /// <summary>
        /// On success, LoginResponseProcess can still downgrade result to ServerError. The callback
        /// runs in both branches, with a null response on failure.
        /// </summary>
        private void handlePhoneVerifyCodeLogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;

            if (result == RestAPIResults.NoError)
            {
                LoginResponseProcess(httpResponse, ref result, ref response, phoneRequest.account);
                mCallbacks.onRestLoginResult(response, result);
            }
            else
            {
                mCallbacks.onRestLoginResult(response, result);
            }
        }

        public void AnonymousRegisterAndLogin(String displayname, string pwd, string AnonymousName)
        {
            // Proceeds only after a verify-code login has stored phoneRequest with a non-empty
            // account and a nonzero code. Otherwise it only logs, and no request or callback
            // follows.
            if (null != phoneRequest && !string.IsNullOrEmpty(phoneRequest.account) && phoneRequest.verificationCode != 0)
            {

                Uri url = mUris.getRegisterAndLoginUrl();
                 log.Info("AnonymousRegisterAndLogin:url:" + url.AbsoluteUri);
                HttpRequest request = new HttpPost(url);
                // AnonymousName is used only when both displayname and pwd are empty. If a
                // password is given with an empty name, the name stays empty.
                if (string.IsNullOrEmpty(displayname) && string.IsNullOrEmpty(pwd))
                {
                    displayname = AnonymousName;
                }
                // The request is stored in a field so the response handler can read
                // loginIdentifier. Device fields are copied from phoneRequest so both requests
                // describe the same device.
                anonymousRegisterAndLoginRequest = new PhoneRegisterAndLoginRequest
                {
                    loginIdentifier = phoneRequest.account,
                    verificationCode = phoneRequest.verificationCode,
                    deviceSn = SysInfoUtil.getSystemSerial(),
                    deviceDisplayName = phoneRequest.deviceDisplayName,
                    password = pwd,
                    user = new PhoneRegisterAndLoginUser
                    {
                        cellPhone = phoneRequest.account,
                        displayName = displayname,
                    },
                    registerSource = "anonymous",
                    cores = phoneRequest.cores,
                    cpu = phoneRequest.cpu,
                    deviceToken = phoneRequest.deviceToken,
                    deviceType = phoneRequest.deviceType,
                    freq = phoneRequest.freq,
                    hardVersion = phoneRequest.hardVersion,
                    hasActivityQualification = 0,
                    model = phoneRequest.model,
                    softVersion = phoneRequest.softVersion,
                    registerType = "forbidden",
                };
                String msgBody = JsonUtil.toJson(anonymousRegisterAndLoginRequest);
                request.setData(msgBody);
                log.Info("AnonymousRegisterAndLogin:msgBody sent");

                HttpConnector.postExecute(request, handleAnonymousRegisterAndLogin, 3, null, true);
            }
            else
            {
                if (phoneRequest == null)
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest == null");
                }
                else
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest" + JsonUtil.toJson(phoneRequest));
                }
            }
        }

        /// <summary>
        /// On success phoneRequest is cleared before processing, even if processing then fails, so
        /// another anonymous registration needs a new verify-code login first.
        /// </summary>
        private void handleAnonymousRegisterAndLogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info(string.Format("handleAnonymousRegisterAndLogin:--{0}",result));
            LoginResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                phoneRequest = null;
                LoginResponseProcess(httpResponse, ref result, ref response, anonymousRegisterAndLoginRequest.loginIdentifier);
            }
           mCallbacks.onRestLoginResult(response, result);

        }

        /// <summary>
        /// On success the login response is deserialized and stored as loginData, with the security
        /// key, user id and enterprise id on mUris and the device id, user id and call URI on
        /// mProvision. Only after that are the follow-up requests issued and
        /// onRestUserProfileChanged raised. Any exception inside the try becomes ServerError, and
        /// follow-up requests already sent before the failure stay sent.
        /// </summary>
        private void LoginResponseProcess(HttpResponse httpResponse, ref RestAPIResults result, ref LoginResponse response,string account)
        {
            // For the APPSDK device type, setUrlDeviceType is called with the deviceType=5
            // fragment, the same value placed in phoneRequest.deviceType.
            if (mUris.mDeviceType == WinDeviceType.APPSDK)
                mUris.setUrlDeviceType("&deviceType=5");
            // The decoding sits outside the try, so a body that cannot be decoded throws out of
            // this method instead of producing ServerError.
            string text = Encoding.UTF8.GetString(httpResponse.Data);
            try
            {
                log.Info("---LoginResponseProcess--- response:" + LogUtil.Base64Log(text));
                response = (LoginResponse)JsonUtil.toObject(text, typeof(LoginResponse));
                // The account used to log in is stored on the response as indentity, and later
                // passed to GetMultiConfig.
                response.indentity = account;
                loginData = response;
                mUris.mSecureKey = response.securityKey;
                // userProfile and userDevice are dereferenced directly here, so a response missing
                // either ends in the catch with ServerError.
                mUris.userid = response.userProfile.id;
                mProvision.deviceId = response.userDevice.id;
                // enterpriseId on mUris is replaced only when the response carries a non-empty
                // one, so an earlier value is kept otherwise.
                if (!string.IsNullOrEmpty(response.userDevice.enterpriseId))
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }
                mUserProfile = response.userProfile;
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();
                    // A callUri sent by the server is preferred. When it is empty, one is built by
                    // startCallUri from the user id and device type.
                    mProvision.uri = string.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(),mProvision.deviceType):response.callUri;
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
                getEnterpriseInfo();
            }
            catch (Exception ex)
            {
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + ex.StackTrace);

                result = RestAPIResults.ServerError;
            }
        }



        /// <summary>
        /// Forwards to AnonymousRegisterAndLogin with the same argument order, so all of its
        /// preconditions on phoneRequest apply.
        /// </summary>
        public void RestRegisterAndLoginSetInfo(string mAnonymousNewUserDisplayname, string mAnonymousNewUserPassword, string AnonymousName)
        {
            AnonymousRegisterAndLogin(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword,AnonymousName);
        }

        /// <summary>
        /// The zone domain is queried only when the current domain server equals the ZoneHost of
        /// ServerManager. Otherwise the callback gets a null domain with NoError at once, which
        /// means the current server is kept.
        /// </summary>
        public void QueryZoneDomain(Action action,Dictionary<string,object> paramMap)
        {
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                GetZoneDomain(action, paramMap);
            }
            else
            {
                mCallbacks.onRestGetZoneDomain(null, RestAPIResults.NoError);
            }
        }

        private Dictionary<string, object> CreateZoneDomainParam(WinDeviceType type,string account)
        {
            // Builds the parameter map with the keys "Type" and "Account". The consumer must use
            // exactly these names.
            var param = new Dictionary<string, object>
            {
                {"Type", type},
                {"Account", account}
            };
            return param;
        }

        /// <summary>
        /// Returns a lazy Rx pipeline: nothing runs until it is subscribed. The side effects in
        /// Select then run once per emitted result, and the result itself passes through unchanged.
        /// </summary>
        private IObservable<RxHttpResult<string>> GetZoneDomainObs(Dictionary<string, object> paramMap =null)
        {
            return InitAPI.GetZoneDomain(paramMap)
                .Select(
                result =>
                {
                    log.Info("handleGetZoneDomain result:" + result.Code);

                    string zome_domain = string.Empty;
                    if (result.IsNoError())
                    {
                        zome_domain = result.Data;
                    }
                    // Success needs both a non-empty domain and NoError. A NoError result carrying
                    // an empty domain is still reported to the callback as ServerError.
                    if (!string.IsNullOrEmpty(zome_domain) && result.Code == RestAPIResults.NoError)
                    {
                        // The callback is raised before setDomainServerAddress applies the new
                        // domain, so code in the callback still sees the old address.
                        mCallbacks.onRestGetZoneDomain(zome_domain, result.Code);
                        setDomainServerAddress(zome_domain);                        
                    }
                    else
                    {
                        mCallbacks.onRestGetZoneDomain(null, RestAPIResults.ServerError);
                    }
                    return result;
                });
        }
    }
}
