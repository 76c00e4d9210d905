/*
 * Sends account, meeting-control and reporting requests for RestAPI. Most public methods build a
 * URI from mUris, wrap it in an HttpGet, HttpPost or HttpPut with an optional JSON body, and pass
 * it to HttpConnector.postExecute together with a response handler and the trailing value 3. Each
 * handler turns the response into a RestAPIResults through GetRestResponseStatusCode, logs it and,
 * for many calls, reports it through mCallbacks. getVerficationCode and registerAccount instead
 * chain Rx observables from InitAPI. Fields shared between a request and its handler include
 * mChangedPassword and lxLoginRequest, and the reports read mProvision and mGeoCoordinateWatcher.
 */
using System;
using System.Text;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using WinXYSDK;
using Newtonsoft.Json.Linq;

using log4net;
using System.Runtime.Serialization.Json;

using System.Device.Location;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service;
using System.Linq;
using System.Reactive.Linq;
using VellaLix.Service.Types;
using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// PUTs a one-entry field list holding the new name. The callback always fires once: it
        /// gets a parsed ErrorResponse only when the call failed and a response object exists,
        /// otherwise null. isManualSet is passed through to the callback unchanged.
        /// </summary>
        public void SetDisplayName(string name, bool isManualSet = false)
        {
            log.Info($"<--SetDisplayName--> name: {name}");
            Uri uri = mUris.getSetDisplayNameUserprofileUrl();
            HttpRequest request = new HttpPut(uri);
            DisplayNameData displayNameData = new DisplayNameData();
            DisplayName displayName = new DisplayName();
            displayName.value = name;
            displayNameData.fields.Add(displayName);
            string param = JsonUtil.toJson(displayNameData);
            request.setData(param);
            HttpConnector.postExecute(request, (httpResponse) =>
            {
                RestAPIResults resError = GetRestResponseStatusCode(httpResponse);
                log.Info($"handlSetDisplayNameResponse res: {resError}");
                ErrorResponse response = null;
                // A transport failure with a null httpResponse skips the parse, so the callback
                // receives the error code with a null ErrorResponse.
                if (resError != RestAPIResults.NoError)
                {
                    if (httpResponse != null)
                    {
                        string buf = Encoding.UTF8.GetString(httpResponse.Data);
                        response = (ErrorResponse)JsonUtil.toObject(buf, typeof(ErrorResponse));
                        log.Info($"SetDisplayName error:handlSetDisplayNameResponse data is: {buf}");
                    }
                }
                mCallbacks.onRestSaveDisplayName(response, resError, isManualSet);
            }, 3);
        }

        /// <summary>
        /// Fire-and-forget: the handler only logs the status and raises no callback. handsDown and
        /// endSpeaking follow the same pattern with their own URLs.
        /// </summary>
        public void handsUp(string conferenceNo)
        {
            log.Info($"<--handsUp--> conferenceNo: {conferenceNo}");
            Uri uri = mUris.getHandsUpUrl(conferenceNo);
            HttpRequest request = new HttpPost(uri);
            HttpConnector.postExecute(request, handleHandsUpResponse, 3);
        }
        private void handleHandsUpResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleHandsUpResponse res: {res}");
        }

        public void handsDown(string conferenceNo)
        {
            log.Info($"<--handsDown--> conferenceNo: {conferenceNo}");
            Uri uri = mUris.getHandsDownUrl(conferenceNo);
            HttpRequest request = new HttpPost(uri);
            HttpConnector.postExecute(request, handleHandsDownResponse, 3);
        }
        private void handleHandsDownResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleHandsDownResponse res: {res}");
        }

        public void endSpeaking(string conferenceNo)
        {
            log.Info($"<--endSpeaking--> conferenceNo: {conferenceNo}");
            Uri uri = mUris.getEndSpeakingUrl(conferenceNo);
            HttpRequest request = new HttpPost(uri);
            HttpConnector.postExecute(request, handleEndSpeakingResponse, 3);
        }
        private void handleEndSpeakingResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleEndSpeakingResponse res: {res}");
        }

        /// <summary>
        /// A null phone becomes an empty account, and deviceSn comes from the system serial.
        /// </summary>
        public void changePassword(string password, string newPassword, string phone, string verficationCode)
        {
            log.Info($"<--changePassword--> ");
            Uri uri = mUris.GetAuthChangedPwdUri();

            HttpRequest request = new HttpPut(uri);

            PasswordProfile profile = new PasswordProfile();

            profile.account = phone ?? string.Empty;

            profile.deviceSn = SysInfoUtil.getSystemSerial();
            profile.verificationCode = verficationCode;
            profile.password = password;
            profile.newPassword = newPassword;
            // Stored before the request is posted, so handleChangePasswordResponse can pass the
            // new password to the callback together with the result.
            mChangedPassword = newPassword;
            string msgBody = JsonUtil.toJson(profile);
            request.setData(msgBody);
            HttpConnector.postExecute(request, handleChangePasswordResponse, 3);
        }

        private void handleChangePasswordResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleChangePasswordResponse res: {res}");
            mCallbacks.onRestChangedPasswordResult(mChangedPassword, res);
        }


        /// <summary>
        /// Sends the phone and code inside the GET URL. The response body is only logged, and the
        /// callback receives just the status.
        /// </summary>
        public void vertifyVerficationCode(string cellPhone, string vertificationCode)
        {
            log.Info($"<--getVerficationCode--> ");
            Uri uri = mUris.getVertifyVertificationCodeUrl(cellPhone, vertificationCode);
            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleVerifyVerificationCodeResponse, 3);
        }

        private void handleVerifyVerificationCodeResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleVertifyVerificationCodeResponse res: {res}");
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleVertifyVerificationCodeResponse: buf: {buf}");
            }
            mCallbacks.onRestVerifyVerficationCodeResult(res);
        }

        public void getVerficationCode(string cellPhone, bool isRegister)
        {
            log.Info($"<--getVerficationCode--> ");
            IObservable<RxHttpResult> obs;
            // When a zone domain must be resolved first, the code request starts only after that
            // lookup succeeds. A failed lookup is copied into a new RxHttpResult with the same
            // Code and ErrorDataBuf, so the single subscriber below reports it the same way as a
            // failed code request.
            if (mUris.IsNeedQueryZoneDomain())
            {
                var param = CreateZoneDomainParam(type: WinDeviceType.PC_CLIENT, account: cellPhone);
                obs = GetZoneDomainObs(param) // 1.查询区域域名
                    .SelectMany(result => // 2.利用响应结果进一步查询
                    {
                        if (result.IsNoError()) // 2.1 查询区域域名成功
                        {
                            return InitAPI.GetVerificationCode(cellPhone, isRegister); // 2.1.1 使用新域名发起查询
                        }
                        else // 2.2 前置步骤失败
                        {
                            var rxHttpResult = new RxHttpResult() {
                                Code = result.Code,
                                ErrorDataBuf = result.ErrorDataBuf
                            };
                            return Observable.Return<RxHttpResult>(rxHttpResult); // 2.2.1 将失败结果向后传递
                        }
                    })
                    ;
            }
            else
            {
                obs = InitAPI.GetVerificationCode(cellPhone, isRegister);
            }
            // Only result.Code reaches the callback, whichever branch produced it.
            obs.XySubscribe(
                result => 
                {
                    log.Info($"handleVerifyCodeResponse res: {result.Code}");
                    mCallbacks.onRestGetVerficationCodeResult(result.Code);
                });
        }

        /// <summary>
        /// Reads the setting with GET from the URL that restModifyConferenceConfig writes with
        /// POST.
        /// </summary>
        public void restGetOnlyScheduledCall(string meetingNumber)
        {
            log.Info($"<--restGetOnlyScheduledCall--> ");
            Uri uri = mUris.getOnlyScheduledCallUrl(meetingNumber);
            HttpGet request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleOnlyScheduledcall, 3);
        }

        public void restModifyConferenceConfig(string meetingNumber, bool flag)
        {
            log.Info($"<--restModifyConferenceConfig--> ");
            Uri uri = mUris.getOnlyScheduledCallUrl(meetingNumber);
            HttpRequest request = new HttpPost(uri);

            ConferenceConfigData data = new ConferenceConfigData(flag);

            request.setData(JsonUtil.toJson(data));
            HttpConnector.postExecute(request, (httpResponse) =>
            {
                RestAPIResults resError = GetRestResponseStatusCode(httpResponse);
                log.Info($"restModifyConferenceConfig result: {resError}");
                mCallbacks.onRestModifyConferenceConfig(resError);
            }, 3);
        }
        /// <summary>
        /// Raises the callback only for a successful, non-empty response that parses to non-null
        /// data. Failures, empty bodies and parse results of null produce no callback at all.
        /// </summary>
        private void handleOnlyScheduledcall(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleOnlyScheduledcall res: {res}");
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleOnlyScheduledcall: buf: {buf}");
                MeetingRoomScheduledCallData data = (MeetingRoomScheduledCallData)JsonUtil.toObject(buf, typeof(MeetingRoomScheduledCallData));
                if (data != null)
                {
                    mCallbacks.onOnlyAllowScheduledcall(data);
                }
            }
        }

        /// <summary>
        /// The result is only logged, and no callback is raised.
        /// </summary>
        public void endDynamicGroup(string meetingId, string conferenceNo, string di)
        {
            Uri uri = mUris.getEndDynamicGroupUri(meetingId, conferenceNo, di);
            HttpRequest request = new HttpPost(uri);
            HttpConnector.postExecute(request, handleendDynamicGroup, 3);
        }
        private void handleendDynamicGroup(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleendDynamicGroup res: {res}");
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleendDynamicGroup: buf: {buf}");
            }
        }

        /// <summary>
        /// The callback always fires. buf stays empty unless the call succeeded with a body, so an
        /// empty buf alone does not tell failure from an empty success; resError does.
        /// </summary>
        public void CheckIfHost(string userId, string number, string scheduledMeetingId)
        {
            log.Info($"<--CheckIfHost-->");
            Uri uri = mUris.GetCheckIfHostUri(userId, number, scheduledMeetingId);
            HttpGet request = new HttpGet(uri);
            HttpConnector.postExecute(request, (httpResponse) =>
            {
                log.Info("CheckIfHost,uri: " + LogUtil.Base64Log(uri.AbsoluteUri));
                RestAPIResults resError = GetRestResponseStatusCode(httpResponse);
                log.Info($"HandleCheckIfHost res: {resError}");

                string buf = string.Empty;
                if (resError == RestAPIResults.NoError && httpResponse.hasData())
                {
                    buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--CheckIfHost --> buf :" + buf);
                }
                mCallbacks.onRestCheckIfHost(buf, resError);
            }, 3);
        }

        /// <summary>
        /// Does nothing unless both token and path are non-empty. The request is kept in
        /// lxLoginRequest, and deviceType is the numeric value of PC_CLIENT sent as a string. The
        /// response goes to handleTokenLoginResponse.
        /// </summary>
        public void LXlogin(string token, string path)
        {
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(path))
            {
                lxLoginRequest = new LXLoginRequest();
                lxLoginRequest.code = token;
                lxLoginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                lxLoginRequest.deviceType = ((int)WinDeviceType.PC_CLIENT).ToString();
                var uri = mUris.getLXLogin(path);
                var msgBody = JsonUtil.toJson(lxLoginRequest);
                var request = new HttpPost(uri);
                request.setData(msgBody);
                log.Info("<-- post LXlogin -->");
                HttpConnector.postExecute(request, handleTokenLoginResponse, 3);
            }
        }

        public void restFinishConflictConference(Action action, string meetingId) 
        {
            var uri = mUris.getFinishConflictConferenceUrl();
            // An anonymous object gives the body a single meetingPkgId key, and a null meetingId
            // is sent as "".
            var msgBody = Newtonsoft.Json.JsonConvert.SerializeObject(new{meetingPkgId = meetingId ?? ""});
            var requst = new HttpPut(uri);
            requst.setData(msgBody);
            HttpConnector.postExecute(requst, (httpResponse) =>
            {
                RestAPIResults resError = GetRestResponseStatusCode(httpResponse);
                log.Info($"handle restFinishConflictConference res: {resError}");
                // action runs only on NoError, so on failure the caller gets no signal beyond the
                // log.
                if (resError == RestAPIResults.NoError)
                {
                    action?.Invoke();
                }
            }, 3);
        }

        /// <summary>
        /// 获取当前帐号会议冲突信息
        /// </summary>
        public void GetMeetingConflictInfo(Action action)
        {
            log.Info("<--GetMeetingConflictInfo-->");
            Uri uri = mUris.GetMeetingConflictInfoUri();
            HttpGet request = new HttpGet(uri);
            HttpConnector.postExecute(request, (httpResponse) =>
            {
                RestAPIResults resError = GetRestResponseStatusCode(httpResponse);
                log.Info($"HandleGetMeetingConflictInfo res: {resError}");

                string buf = string.Empty;
                if (resError == RestAPIResults.NoError && httpResponse.hasData())
                {
                    buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--GetMeetingConflictInfo --> buf :" + buf);
                }
                mCallbacks.onRestMeetingConflictInfo(action, buf, resError);
            }, 3);
        }

        public void SetLoginPath(string path, string token, bool detect) 
        {
            mUris.SetLoginPath(path, token, detect);
        }

        /// <summary>
        /// Two-step flow: fetch a public key, then POST the registration with the password
        /// encrypted under that key. A failed key fetch reports its own code through
        /// onRestRegisterResult, so the callback sees the result of either step.
        /// </summary>
        public void registerAccount(string cellPhone, string displayName, string password, string email, string verificationCode)
        {
            log.Info($"<--registerAccount--> ");

            // Starts the subscription work on the task pool instead of the calling thread.
            InitAPI.GetPublicKey()
                .SubscribeOnTaskPool()
                .XySubscribe(result => 
                    {
                        if (result.IsNoError()) 
                        {
                            Uri uri = mUris.getRegisterUrl();
                            HttpRequest request = new HttpPost(uri);

                            RegisterUserProfile RegisterProfile = new RegisterUserProfile
                            {
                                cellPhone = cellPhone,
                                displayName = displayName
                            };

                            // The type is fully qualified because the local variable above is
                            // named RegisterProfile, which hides the type name inside this scope.
                            VellaLix.Module.RestAPI.RegisterProfile profile = new VellaLix.Module.RestAPI.RegisterProfile
                            {
                                pubKey = result.Data.pubKey,
                                encryptPassword = PasswordProtection.GetEncryptPwd(password, result.Data.pubKey),
                                loginIdentifier = cellPhone,
                                verificationCode = verificationCode,
                                email = email,
                                user = RegisterProfile
                            };

                            string msgBody = JsonUtil.toJson(profile);
                            request.setData(msgBody);
                            HttpConnector.postExecute(request, handleRegisterResponse, 3);
                        } 
                        else 
                        {
                            mCallbacks.onRestRegisterResult(result.Code);
                        }
                    });
        }
        private void handleRegisterResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleRegisterResponse res: {res}");

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleRegisterResponse: buf: {buf}");
            }
            mCallbacks.onRestRegisterResult(res);
        }

        /// <summary>
        /// The address goes in the mail field of BindEmailProfile, and handleBindEmailResponse
        /// reports only the status.
        /// </summary>
        public void bindEmail(string email)
        {
            log.Info($"<--bindEmail--> ");
            Uri uri = mUris.getBindEmailUrl();
            HttpRequest request = new HttpPut(uri);

            BindEmailProfile profile = new BindEmailProfile();
            profile.mail = email;

            string msgBody = JsonUtil.toJson(profile);
            request.setData(msgBody);
            HttpConnector.postExecute(request, handleBindEmailResponse, 3);
        }

        /// <summary>
        /// Sends the raw bytes as the body with an image/png content type; the bytes themselves are
        /// not inspected.
        /// </summary>
        public void UploadProfilePicture(byte[] image)
        {
            log.Info("UploadProfilePicture:");
            Uri uri = mUris.GetUploadProfilePicture();
            HttpRequest request = new HttpPost(uri);
            request.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, "image/png");
            request.setData(image);
            HttpConnector.postExecute(request, handleUploadProfilePicture, 3);
        }

        /// <summary>
        /// On success the response body, decoded as UTF-8, goes to the callback. Otherwise the
        /// callback receives an empty string.
        /// </summary>
        private void handleUploadProfilePicture(HttpResponse response)
        {
            RestAPIResults res = GetRestResponseStatusCode(response);
            log.Info($"handleUploadProfilePicture status code: {res}");
            if (res == RestAPIResults.NoError)
            {
                mCallbacks.onRestUploadProfilePictureResult(res, Encoding.UTF8.GetString(response.Data));
            }
            else
            {
                mCallbacks.onRestUploadProfilePictureResult(res, string.Empty);
            }
        }
        private void handleBindEmailResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleBindEmailResponse res: {res}");
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleBindEmailResponse: buf: {buf}");
            }
            mCallbacks.onRestBindEmailResult(res);
        }


        public void checkRegisterFormat(int type, string validateStr)
        {
            log.Info($"<--checkRegisterInfoFormat--> ");
            Uri uri = mUris.getCheckRegisterFormatUrl(type, validateStr);
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleCheckRegisterFormatResponse, 3);
        }
        private void handleCheckRegisterFormatResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleCheckRegisterFormatResponse res: {res}");
            // A success counts only when the body is exactly "true", so any other body is
            // downgraded to ServerError. A NoError response without a body passes through as
            // NoError.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleCheckRegisterFormatResponse: buf: {buf}");
                if (!buf.Equals("true"))
                    res = RestAPIResults.ServerError;
            }
            mCallbacks.onRestCheckRegisterFormatResult(res);
        }


        /// <summary>
        /// meeting.id goes into the URL, and the whole object, id included, is serialized as the
        /// body, so meeting must be non-null.
        /// </summary>
        public void modifyCloudMeeting(CloudMeetingRoom meeting)
        {
            log.Info($"<--modifyCloudMeeting--> ");
            Uri uri = mUris.getCloudMeetingModifyUrl(meeting.id);
            HttpRequest request = new HttpPut(uri);
            string msgBody = JsonUtil.toJson(meeting);
            log.Info($"modifyCloudMeeting,msgBody:{LogUtil.Base64Log(msgBody)}");
            request.setData(msgBody);
            HttpConnector.postExecute(request, handleModifyCloudMeetingResponse, 3);
        }

        private void handleModifyCloudMeetingResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);

            log.Info($"handleModifyCloudMeetingResponse res: {res}");
            mCallbacks.onRestModifyCloudMeetingResponse(res);
        }


        /// <summary>
        /// GETs the server time, and handleCheckWssTimeResponse compares it with the local clock.
        /// </summary>
        public void checkWssTime()
        {
            log.Info($"<--endSpeaking--> conferenceNo: " );
            Uri uri = mUris.getCheckWssTimeUrl();
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleCheckWssTimeResponse, 3);
        }

        /// <summary>
        /// serverTime is filled from the local UTC clock in milliseconds, and obj.time is the value
        /// the server returned. The absolute difference is compared against 259200000 ms, which is
        /// 3 × 86,400,000, so drift in either direction counts. For example, a server time of
        /// 1,000,000,000,000 and a local time of 1,000,300,000,000 differ by 300,000,000, which
        /// triggers the callback. On failure both values stay 0, the difference is 0, and no
        /// callback fires.
        /// </summary>
        private void handleCheckWssTimeResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleCheckWssTimeResponse res: {res}");
            WssTimeResponse obj = new WssTimeResponse();
            long serverTime = 0;
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                obj = (WssTimeResponse)JsonUtil.toObject(buf, typeof(WssTimeResponse));
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                serverTime = (long)(DateTime.UtcNow - start).TotalMilliseconds;
            }
            long time = Math.Abs(serverTime - obj.time);
            log.Debug("handleCheckWssTimeResponse time : " + time);
            if (time >= 259200000L) //大于等于三天
            {
              mCallbacks.onRestLocalTimeError(res);
            }
        }

        /// <summary>
        /// Calls mProvision.updateScreenCount before serializing, so whatever that call updates is
        /// included in the returned JSON.
        /// </summary>
        public string getProvisionConfigJson()
        {
            mProvision.updateScreenCount();
            return JsonUtil.toJson(mProvision);
        }

        public Uri getLogUploadServerUri()
        {
            return mUris.getDebugLogUpload();
        }

        public Uri GetStandardLogUri()
        {
            return mUris.GetStandardLogUri();
        }

        public Uri getPushServerUri(string sigVersion)
        {
            return mUris.getPushServerUri(sigVersion);
        }

        /// <summary>
        /// Returns null when there is no watcher or reading the position throws. It can also return
        /// a coordinate whose IsUnknown is true, so callers should check that flag, as
        /// sendDeviceEventReport does.
        /// </summary>
        public GeoCoordinate GetGeoCoordinate()
        {
            GeoCoordinate c = null;
            if (mGeoCoordinateWatcher != null)
            {
                try
                {
                    c = mGeoCoordinateWatcher.Position.Location;
                }
                catch (Exception e)
                {
                    log.Error(e.StackTrace);
                }
            }
            return c;
        }

        public string getLogServer()
        {
            return mUris.mServerCofig.logServer;
        }

        /// <summary>
        /// Builds a deviceinfo report stamped with the current UTC time in milliseconds since the
        /// epoch, the provision device id, the user id, the model name and the OS version, then
        /// POSTs it.
        /// </summary>
        public void sendDeviceEventReport()
        {
            Uri uri = mUris.getEventReportUrl();
            HttpRequest request = new HttpPost(uri);
            DeviceReport report = new DeviceReport();
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan ts = DateTime.UtcNow - start;
            GeoCoordinate c = null;
            if (mGeoCoordinateWatcher != null)
            {
                try
                {
                    c = mGeoCoordinateWatcher.Position.Location;
                }
                catch (Exception e) { log.Error(e.StackTrace); }
            }

            report.collection = "deviceinfo";
            report.content.createTime = (long)ts.TotalMilliseconds;
            report.content.deviceId = mProvision.deviceId.ToString();
            // For BRUCE the report uses that device type and mGalvelioRoomSn. Every other type is
            // reported as PC_CLIENT with the system serial.
            if (mUris.mDeviceType == WinDeviceType.BRUCE)
            {
                report.content.deviceType = (long)WinDeviceType.BRUCE;
                report.content.sn = mGalvelioRoomSn;
            }
            else
            {
                report.content.deviceType = (long)WinDeviceType.PC_CLIENT;
                report.content.sn = SysInfoUtil.getSystemSerial();
            }

            report.content.userId = mUris.userid;
            report.content.msg.hwVersion = SysInfoUtil.getModelName();
            // Coordinates are copied only when a known location was read, so they are otherwise
            // sent as 0.
            if (c != null && !c.IsUnknown)
            {
                report.content.msg.latitude = c.Latitude;
                report.content.msg.longitude = c.Longitude;
            }
            report.content.msg.osVersion = Environment.OSVersion.ToString();
            report.content.msg.sysType = "windows-app";
            report.content.msg.version = 1;//缺省值

            string msg = JsonUtil.toJson(report);
            request.setData(msg);
            log.Info("<-- post device event report --> msgBody: " + msg);
            HttpConnector.postExecute(request, handleDeviceEventReportResponse, 3);
        }

        private void handleDeviceEventReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleEventReportResponse res: {res}");
        }

        /// <summary>
        /// Returns silently when no event-report URL is available. reportInfo is posted exactly as
        /// given.
        /// </summary>
        public void sendEventReport(EventReportInfoManaged info)
        {
            Uri uri = mUris.getEventReportUrl();
            if (uri == null)
            {
                return;
            }
            HttpRequest request = new HttpPost(uri);
            string msg = info.reportInfo;
            request.setData(msg);
            log.Info("<-- post event report --> msgBody: " + msg);
            HttpConnector.postExecute(request, handleEventReportResponse, 3);
        }

        private void handleEventReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleEventReportResponse res: {res}");
        }

        public void sendCDRReport(CDREventInfoManaged info)
        {
            Uri uri = mUris.getEventReportUrl();
            if (uri == null)
            {
                return;
            }
            HttpRequest request = new HttpPost(uri);
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan ts = DateTime.UtcNow - start;
            // Modifies the caller's info before serializing it: the timestamp becomes the current
            // UTC milliseconds, and the device field becomes the device id, ":DESKTOP:Windows:"
            // and the software version. For example, id 12345 with version 3.1.0 gives
            // "12345:DESKTOP:Windows:3.1.0".
            info.content.timestamp = (long)ts.TotalMilliseconds;
            info.content.device = mProvision.deviceId.ToString() + ":DESKTOP:Windows:" + VersionUtil.getSoftwareVersion();
            string msg = JsonUtil.toJson(info);
            request.setData(msg);
            log.Info("<-- post CDR report --> msgBody: " + msg);
            HttpConnector.postExecute(request, handleCDRReportResponse, 3);
        }

        private void handleCDRReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleCDRReportResponse res: {res}");
        }

        public void getScreenSaver()
        {
            // Passes two fixed string arguments to getScreenSaverUrl and returns without a request
            // when the result is null.
            Uri uri = mUris.getScreenSaverUrl("0010030000009000111238FACADFF4F3", "ME-80");
            if (uri == null)
            {
                return;
            }
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleSCreenSaverResponse, 3);
        }

        /// <summary>
        /// The parsed response is only logged, and no callback is raised.
        /// </summary>
        private void handleSCreenSaverResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleCDRReportResponse res: {res}");
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info($"handleSCreenSaverResponse buf: {LogUtil.Base64Log(buf)}");
                var data = new ScreenSaverResponse();
                data = (ScreenSaverResponse)JsonUtil.toObject(buf, typeof(ScreenSaverResponse));
                log.Info($"screenSaver response: {data.ToString()}");
            }
        }

        /// <summary>
        /// The URL is logged through LogUtil.Base64Log, while the serialized call history is logged
        /// as it is.
        /// </summary>
        public void SetCallHistory2Server(CallHistory callHistory)
        {
            Uri uri = mUris.getCallHistoryUrl();
            HttpRequest request = new HttpPut(uri);
            string msgBody = JsonUtil.toJson(callHistory);
            request.setData(msgBody);
            log.Info($"SetCallHistory2Server,url:{LogUtil.Base64Log(uri?.AbsoluteUri)},data:{msgBody}");
            HttpConnector.postExecute(request, handleSetCallHistoryResponse, 3);
        }
        private void handleSetCallHistoryResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleSetCallHistoryResponse res: {res}");
        }

        /// <summary>
        /// Builds the URI from all four arguments, and the response goes to
        /// handleThirdAppUrlResponse.
        /// </summary>
        public void GetThirdAppDownloadUrl(string url, string sn, string number, string mac)
        {
            var uri = mUris.getThirdAppUrl(url, sn, number, mac);
            var request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleThirdAppUrlResponse, 3);
        }
    }
}
