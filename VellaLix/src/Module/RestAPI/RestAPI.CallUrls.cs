/*
 * Sends the client's REST requests and turns each reply into a typed result for the callback
 * interface. Each public method builds a URI from mUris, sends an HTTP request through
 * HttpConnector and names a private handler. That handler reads the status with
 * GetRestResponseStatusCode, decodes the UTF-8 body as JSON and passes the object (null on
 * failure) to mCallbacks. The connection test is a loop of four methods. It shares the
 * mConnectTestSeq counter and the accessoriesParse object on each connectionTestInfo, which is
 * created on the first attempt and cleared once a result is reported. The call-URL requests store
 * NemoCallType before sending, and their handlers read that field when the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using System.Web;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using Newtonsoft.Json.Linq;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Starts one HTTP probe for each configured test address. All probes from one run are
        /// tagged with the same sequence number.
        /// </summary>
        public void connectTestRun()
        {
            log.Info("<--connectTestRun-->");
            // With no server config or no test list, nothing is probed and the sequence counter is
            // not advanced.
            connectionTestInfo[] connectTests = mUris?.mServerCofig?.connectionTest;
            if (connectTests == null || connectTests.Length == 0)
            {
                return;
            }

            foreach (connectionTestInfo connectTest in connectTests)
            {
                if (connectTest.addr.Length > 0)
                {
                    // A non-null accessoriesParse means an earlier probe of this address has not
                    // yet reported, because handleConnectTestResponse clears it only after
                    // reporting. Such entries are skipped, so one address never has two probe
                    // chains running at once.
                    if (connectTest.accessoriesParse == null)
                    {
                        ConnectTestCallBackData cbData = new ConnectTestCallBackData();
                        cbData.testTarget = connectTest;
                        // The counter is read here and incremented only once after the loop. If
                        // mConnectTestSeq is 4, every probe in this run carries 4 and the next run
                        // uses 5.
                        cbData.sequence = mConnectTestSeq;
                        connectTestStart(cbData);
                    }
                }
            }
            mConnectTestSeq++;
        }

        /// <summary>
        /// Sends one probe attempt. It is called for the first try and again for each retry with
        /// the same callback data, so the sequence and target stay the same across retries.
        /// </summary>
        private void connectTestStart(ConnectTestCallBackData cbData)
        {
            bool firstTry = false;
            connectionTestInfo connectTest = cbData.testTarget;
            Uri uri = ResourceHelper.CreateUri(connectTest.addr);
            // Accessories are parsed only on the first attempt. Retries reuse the same
            // AccessoriesParse, so the retry counter decremented below carries over from attempt
            // to attempt.
            if (connectTest.accessoriesParse == null)
            {
                firstTry = true;
                connectTest.accessoriesParse = new AccessoriesParse();
                int data = 0;
                // Bypass is enabled only for a positive port that equals the URI's port. For
                // example, bypassproxy_port "8080" with an address on port 8080 gives true. A
                // missing, unparsable or zero value leaves the field's default.
                if (int.TryParse(connectTest.accessories?.bypassproxy_port, out data) && data >0)
                {
                    connectTest.accessoriesParse.bypassproxy = (uri.Port == data);;
                }

                // Zero is accepted here, but a negative or unparsable value keeps the default. The
                // same applies to retry_duration below.
                if (int.TryParse(connectTest.accessories?.retry_count,out data) && data >= 0)
                {
                    connectTest.accessoriesParse.retry_count = data;
                }

                if (int.TryParse(connectTest.accessories?.retry_duration, out data) && data >= 0)
                {
                    connectTest.accessoriesParse.retry_duration = data;
                }
            }
            HttpGet httpget = new HttpGet(uri);
            httpget.RespCallbackData = cbData;
            httpget.Bypassproxy = connectTest.accessoriesParse.bypassproxy;
            log.Info("<--connectTestStart-->: retry: " + connectTest.accessoriesParse.retry_count.ToString() + ", sequence: " + cbData.sequence.ToString());
            // retry_count is lowered before the send and is never taken below zero. With
            // retry_count 2 the first send leaves 1 and a failure retries. The second send leaves
            // 0 and a failure reports, so there are two attempts in all. With 0 or 1 there is a
            // single attempt.
            if (connectTest.accessoriesParse.retry_count > 0)
            {
                connectTest.accessoriesParse.retry_count--;
            }

            log.Info(string.Format("connectTestStart,lx:{0}", mUris?.isRalvozoNetTest));

            // In this mode the configured timeout and retry_duration are not used and a fixed
            // argument of 3 is passed instead.
            if(mUris.isRalvozoNetTest)
            {
                HttpConnector.sendExecuteOnSecondThread(httpget, handleConnectTestResponse, 3);
            }
            else
            {
                // The timeout is divided by 1000 as an integer, so 2500 becomes 2. The last
                // argument is 0 on the first try and retry_duration times 1000 on retries, so 5
                // becomes 5000.
                HttpConnector.postExecuteOnSecondThread(httpget, handleConnectTestResponse, connectTest.timeout / 1000, (!firstTry && connectTest.accessoriesParse.retry_duration > 0) ? connectTest.accessoriesParse.retry_duration * 1000 : 0);
            }
        }

        /// <summary>
        /// Turns one probe reply into a single-entry report. It then either sends that report or
        /// starts another attempt.
        /// </summary>
        private void handleConnectTestResponse(HttpResponse httpResponse)
        {
            log.Info("<--connectTestResponse-->");
            ConnectTestCallBackData reqData = httpResponse.RespCallbackData as ConnectTestCallBackData;
            // Without callback data the target is unknown, so nothing is reported and no retry is
            // started.
            if (reqData == null)
            {
                log.Warn("connectTestResponse : RespCallbackData is null.");
                return;
            }
            // The report starts as FAILURE with an empty reason. The branches below either change
            // it to OK or fill in a reason.
            ConnectTestResultReport reportData = new ConnectTestResultReport();
            reportData.sequence = reqData.sequence;
            reportData.type = mUris.deviceType();
            reportData.test = new ConnectTestResultReport.testResult[1];
            ConnectTestResultReport.testResult tmpTest = new ConnectTestResultReport.testResult();
            reportData.test[0] = tmpTest;
            reportData.test[0].addr = reqData.testTarget.addr;
            reportData.test[0].result = "FAILURE";
            reportData.test[0].reason = string.Empty;
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            //find test target on array ServerCofig.connectionTest.
            connectionTestInfo testResult = null;
            // The configured entry is found again by address, taking the first match. It supplies
            // the expected response text and is the object whose accessoriesParse is cleared
            // later.
            foreach (connectionTestInfo it in mUris.mServerCofig.connectionTest)
            {
                if (it.addr == reportData.test[0].addr)
                {
                    testResult = it;
                    break;
                }
            }
            // If the address is no longer in the current config, the reply is dropped without a
            // report or a retry.
            if (testResult == null)
            {
                log.Info("connectTestResponse, can't find test url: " + reportData.test[0].addr);
                return;
            }
            if (result == RestAPIResults.OKSuccess && httpResponse != null)
            {
                if (httpResponse.hasData())
                {
                    String tempResp = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("connectTestResponse, responsestr: " + tempResp + ", test.result: " + testResult.test.result);
                    // Success needs an exact string match between the UTF-8 body and the
                    // configured test.result. The comparison does no trimming and is
                    // case-sensitive, so a trailing newline turns the result into
                    // UNPARSABLE_RESPONSE.
                    if (tempResp == testResult.test.result)
                    {
                        reportData.test[0].result = "OK";
                    }
                    else
                    {
                        reportData.test[0].reason = "UNPARSABLE_RESPONSE";
                    }
                }
                else
                {
                    reportData.test[0].reason = "UNPARSABLE_RESPONSE";
                }

            }
            else if (result == RestAPIResults.NoResponse)
            {
                // No response maps to TIMEOUT, and any other non-success status maps to
                // UNREACHABLE.
                reportData.test[0].reason = "TIMEOUT";
            }
            else
            {
                reportData.test[0].reason = "UNREACHABLE";
            }
            // A report is sent on success, or on failure once no retries remain. Otherwise the
            // same callback data is passed back to connectTestStart for another attempt.
            if (reportData.test[0].result == "OK" || reqData.testTarget.accessoriesParse.retry_count <= 0)
            {
                //report connect test result.
                ConnectTestReportCallBackData rpyData = new ConnectTestReportCallBackData();
                rpyData.reportResult = reportData;
                rpyData.retry = 0;
                // Report delivery has its own retry counter, which starts at zero.
                sendConnectTestReport(rpyData);

                //reset accessoriesParse
                testResult.accessoriesParse = null;
            }
            else if (reqData.testTarget.accessoriesParse.retry_count > 0 && reportData.test[0].result != "OK")
            {
                //start retry.
                connectTestStart(reqData);
            }
        }

        /// <summary>
        /// PUTs the report as JSON. The same callback object is reused on retries, so its retry
        /// count and sequence changes are kept.
        /// </summary>
        private void sendConnectTestReport(ConnectTestReportCallBackData reportResultData)
        {
            log.Info("reportResult, test url: " + reportResultData.reportResult.test[0].addr + ", result: " + reportResultData.reportResult.test[0].result);
            Uri uri = mUris.getConnectTestReportUrl();
            HttpPut httpput = new HttpPut(uri);
            log.Info("sendConnectTestReportUrl" + uri);
            httpput.RespCallbackData = reportResultData;
            httpput.setData(JsonUtil.toJson(reportResultData.reportResult));
            HttpConnector.postExecute(httpput, handleConnectTestReportResponse);
        }

        /// <summary>
        /// Retries failed report uploads and finally tells the callback the last status. If the
        /// response or its callback data is missing, the callback is not invoked.
        /// </summary>
        private void handleConnectTestReportResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null || httpResponse.RespCallbackData as ConnectTestReportCallBackData == null)
            {
                log.Warn("handleConnectTestReportResponse : httpResponse or RespCallbackData is null.");
                return;
            }
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("<--handleConnectTestReportResponse, result: " + result.ToString() + " -->");
            if (result != RestAPIResults.OKSuccess)
            {
                ConnectTestReportCallBackData rpyData = httpResponse.RespCallbackData as ConnectTestReportCallBackData;
                log.Info("<--handleConnectTestReportResponse, Code : " + httpResponse.Code.ToString() + ", retry: " + rpyData.retry.ToString() + " -->");
                // The check happens before the increment, so the count goes 0, 1, 2, 3, 4. That
                // allows up to five PUTs in total, and only the status of the last one is passed
                // on.
                if (rpyData.retry <= 3)
                {
                    // On HTTP 409 both the shared counter and this report's sequence are reset to
                    // 0. The resend and the next connectTestRun therefore both start from sequence
                    // 0.
                    if (httpResponse.Code == 409)
                    {
                        mConnectTestSeq = 0;
                        rpyData.reportResult.sequence = 0;
                    }
                    rpyData.retry++;
                    sendConnectTestReport(rpyData);
                    return;
                }
            }
            // Reached on success or once the retries are used up.
            mCallbacks.onRestReportConnectionTestResponse(result);

        }

        public void getNemoNumber()
        {
            log.Info("<--get nemo number-->");
            Uri uri = mUris.getNemoNumber();
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleNemoNumberResponse);
        }

        /// <summary>
        /// The body is read as decimal integer text. It is stored as an int in mUris.userid and as
        /// a string in mProvision.id. On failure an empty id is passed to the callback together
        /// with the status.
        /// </summary>
        private void handleNemoNumberResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            string id=string.Empty;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                id = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                mUris.userid = int.Parse(id);
                mProvision.id = id.ToString();
            }
            mCallbacks.onRestNemoNumberChanged(id, result);
        }

        public void getDeviceList()
        {
            log.Info("<--get device list-->");
            Uri uri = mUris.getDevicesList();
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleDeviceListResponse);
        }

        private void handleDeviceListResponse(HttpResponse httpResponse)
        {
            // The device list stays null unless the status is success and there is a body, and the
            // callback receives it either way.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            List<UserDevice> devicelist = null;
            if( result==RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);

                devicelist = (List<UserDevice>)JsonUtil.toObject(buf, typeof(List<UserDevice>));
            }
            mCallbacks.onRestUserDeviceListChanged(devicelist, result);
        }

        /// <summary>
        /// Uses the same handler as getCallUrlInfo, which reports the call type held in
        /// NemoCallType.
        /// </summary>
        public void getUserIdCallUrlInfo(string userId)
        {
            log.Info("<--getUserIdCallUrlInfo--> userId :" + userId);
            Uri uri = mUris.getCallUriInfoWithUserId(userId);
            HttpGet httpget = new HttpGet(uri);
            NemoCallType = CallInfoType.NORMAL;
            HttpConnector.postExecute(httpget, handleCallUrlInfo);
        }
        /// <summary>
        /// The handler passes only the parsed object, or null, to the callback, without the status.
        /// </summary>
        public void getShareConferenceInfo(string mConferenceNumber)
        {
            log.Info("<--getShareConferenceInfo--> ConferenceNumber :" + mConferenceNumber);
            Uri uri = mUris.getShareConference(mConferenceNumber);
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleShareConferenceInfo);
        }
        /// <summary>
        /// Both paths request the same URI. A conference replacement is reported as NORMAL and a
        /// plain incoming call as INCOMING.
        /// </summary>
        public void getIncomingCallUrlInfo(string callUrl, bool isConfReplace)
        {
            log.Info("<--getIncomingCallUrlInfo--> callUrl :" + callUrl);
            Uri uri = mUris.getIncomingCallUriInfo(callUrl);
            HttpGet httpget = new HttpGet(uri);
            if (isConfReplace)
            {
                NemoCallType = CallInfoType.NORMAL;
                HttpConnector.postExecute(httpget, handleReplaceIncomingCallUrlInfo);
            }
            else
            {
                NemoCallType = CallInfoType.INCOMING;
                HttpConnector.postExecute(httpget, handleIncomingCallUrlInfo);
            }
        }
        /// <summary>
        /// Requests the same URI as an incoming call but reports through the meeting-user callback,
        /// which takes no call type.
        /// </summary>
        public void getMeetingUserUrlInfo(string callUrl)
        {
            log.Info("<--getMeetingUserUrlInfo--> callUrl :" + callUrl);
            Uri uri = mUris.getIncomingCallUriInfo(callUrl);
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleMeetingUserUrlInfo);
        }
        /// <summary>
        /// Deserializes the reply into CallUrlInfoResponse and passes it, or null, with the status.
        /// </summary>
        private void handleMeetingUserUrlInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse callUrlInfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleMeetingUserUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            mCallbacks.onRestMeetingUserUrlInfo(callUrlInfo, result);
        }
        /// <summary>
        /// Reports the NemoCallType held when the reply arrives. For a direct call from
        /// getIncomingCallUrlInfo that is NORMAL, unless another request has changed it in the
        /// meantime.
        /// </summary>
        private void handleReplaceIncomingCallUrlInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse callUrlInfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleReplaceIncomingCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            mCallbacks.onRestCallUrlInfo(NemoCallType, callUrlInfo, result);
        }
        /// <summary>
        /// Same decoding as the other call-URL handlers, but reached from the non-replacement
        /// branch, where NemoCallType was set to INCOMING.
        /// </summary>
        private void handleIncomingCallUrlInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse callUrlInfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleIncomingCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            mCallbacks.onRestCallUrlInfo(NemoCallType, callUrlInfo, result);
        }

        /// <summary>
        /// The number is percent-encoded using GB2312 bytes rather than UTF-8, so non-ASCII
        /// characters become the server's expected byte sequences before being placed in the URI.
        /// </summary>
        public void getCallUrlInfo(string number)
        {
            String encodeNumber = HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
            log.Info("getCallUrlInfo <--get call url info --> number :" + LogUtil.Base64Log(number) + ", encodeNumber:" + LogUtil.Base64Log(encodeNumber));
            Uri uri = mUris.getCallUriInfo(encodeNumber, "");
            HttpGet httpget = new HttpGet(uri);
            NemoCallType = CallInfoType.NORMAL;
            HttpConnector.postExecute(httpget, handleCallUrlInfo);
        }

        /// <summary>
        /// The call type defaults to NORMAL. It is stored in the shared field and reported back by
        /// handleCallUrlInfo.
        /// </summary>
        public void sdkGetCallUrlInfo(string number, CallInfoType type = CallInfoType.NORMAL)
        {
            String encodeNumber = HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
            log.Info("sdkGetCallUrlInfo <--get call url info --> number :" + LogUtil.Base64Log(number) + ", encodeNumber:" + LogUtil.Base64Log(encodeNumber));
            Uri uri = mUris.getSDKCallUriInfo(encodeNumber, "");
            HttpGet httpget = new HttpGet(uri);
            NemoCallType = type;
            HttpConnector.postExecute(httpget, handleCallUrlInfo);

        }

        /// <summary>
        /// Same as sdkGetCallUrlInfo but passes extId to the URI builder instead of an empty
        /// string.
        /// </summary>
        public void sdkGetCallUrlInfoV2(string number, string extId, CallInfoType type = CallInfoType.NORMAL)
        {
            String encodeNumber = HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
            log.Info("sdkGetCallUrlInfoV2 <--get call url info --> number :" + LogUtil.Base64Log(number) + ", encodeNumber:" + LogUtil.Base64Log(encodeNumber));
            Uri uri = mUris.getSDKCallUriInfoV2(encodeNumber, extId);
            HttpGet httpget = new HttpGet(uri);
            NemoCallType = type;
            HttpConnector.postExecute(httpget, handleCallUrlInfo);

        }

        /// <summary>
        /// The shared handler for all lookups that set NemoCallType. It adds a second parse pass
        /// for three nested objects.
        /// </summary>
        private void handleCallUrlInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse callUrlInfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCallUrlInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
                try
                {
                    // The body is parsed again as a JObject. displayConfig, config and
                    // confAuxProperties are then deserialized from their own nodes and replace
                    // whatever the first pass assigned. This happens only when each key is
                    // present.
                    JObject jobj = JObject.Parse(buf);
                    if (callUrlInfo != null)
                    {
                        if (jobj.ContainsKey("displayConfig"))
                        {
                            callUrlInfo.displayConfig = (CallUrlInfoDisplayConfig)JsonUtil.toObject(jobj["displayConfig"]?.ToString(), typeof(CallUrlInfoDisplayConfig));
                        }
                        if (jobj.ContainsKey("config"))
                        {
                            callUrlInfo.config = (CallUrlInfoConfig)JsonUtil.toObject(jobj["config"]?.ToString(), typeof(CallUrlInfoConfig));
                        }
                        if (jobj.ContainsKey("confAuxProperties"))
                        {
                            callUrlInfo.confAuxProperties = (ConfAuxProperties)JsonUtil.toObject(jobj["confAuxProperties"]?.ToString(), typeof(ConfAuxProperties));
                        }
                    }
                }
                catch
                {
                    // A failure in the second pass is only logged. The callback still receives the
                    // object from the first pass, with whatever nested values had been set before
                    // the error.
                    log.Error("handleCallUrlInfo <--get displayConfig config confAuxProperties error");
                }
            }
            mCallbacks.onRestCallUrlInfo(NemoCallType, callUrlInfo, result);

        }

        /// <summary>
        /// Unlike getCallUrlInfo, the number is placed in the URI without encoding.
        /// </summary>
        public void getCallUrlInfoFromPairDev(string number)
        {
            log.Info("<--get call url info from pair dev--> number :" + LogUtil.Base64Log(number));
            Uri uri = mUris.getCallUriInfo(number, "");
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleCallUrlInfoFromPairDev);
        }
        private void handleCallUrlInfoFromPairDev(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse callUrlInfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--get call url info from pair dev--> buf :" + LogUtil.Base64Log(buf));
                callUrlInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            // Always reports PAIRQUERY and does not read NemoCallType.
            mCallbacks.onRestCallUrlInfo(CallInfoType.PAIRQUERY, callUrlInfo, result);

        }
        private void handleShareConferenceInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            ShareConferenceInfoResponse shareconfinfo = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--get shareConference info --> buf :" + buf);
                shareconfinfo = (ShareConferenceInfoResponse)JsonUtil.toObject(buf, typeof(ShareConferenceInfoResponse));
            }
            mCallbacks.onRestShareConferenceInfo(shareconfinfo);
        }


        //  this application is not responsible for checking the number format!
        public void validateCalleePassword(string number, string password, string scheduledEventId = null)
        {
     
            log.Info("<--validate callee password-->, number=" + number + ",scheduledEventId=" + scheduledEventId);

            Uri uri = mUris.getValidatePwd();
            string msgBody = string.Empty;
            if (!string.IsNullOrEmpty(scheduledEventId) && string.IsNullOrEmpty(password))
            {
                msgBody = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    number = number ?? "",
                    scheduledEventId = scheduledEventId ?? ""
                });
            }
            else
            {
                msgBody = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    number = number ?? "",
                    passwd = password ?? ""
                });
            }
            HttpRequest httpput = new HttpPut(uri);
            httpput.setData(msgBody);
            HttpConnector.postExecute(httpput, handleValidatePWResponse);
        }
        /// <summary>
        /// Only the status reaches the callback, and the response body is ignored.
        /// </summary>
        private void handleValidatePWResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            mCallbacks.onRestValidatePasswordResult(result);
        }

        public void getCloudMeetingShareCnt()
        {
        }

        /// <summary>
        /// -1 is the default meaning no uid was given. Either branch passes the value to
        /// getCloudMettingRoomsList unchanged.
        /// </summary>
        public void getCloudMeetingList(int uid =-1)
        {
            log.Info("<--get cloud meeting list-->");
            Uri uri;
            if (uid == -1)
            {
                uri = mUris.getCloudMettingRoomsList(-1);
            }
            else
            {
                uri = mUris.getCloudMettingRoomsList(uid);
            }

            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleCloudMeetingList);
        }

        /// <summary>
        /// The room list stays null unless the status is success and there is a body.
        /// </summary>
        private void handleCloudMeetingList(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            List<CloudMeetingRoom> cloudMeetingRooms = null;

            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCloudMeetingList:"+ LogUtil.Base64Log(buf));
                cloudMeetingRooms = (List<CloudMeetingRoom>)JsonUtil.toObject(buf, typeof(List<CloudMeetingRoom>));
            }
            mCallbacks.onRestCloudMeetingListChanged(cloudMeetingRooms, result);
        }

        public void getCloudMeetingConfig(string cloudMeetingNumber)
        {
            log.Info("<--get cloud meeting config--> cloudMeetingNumber: " + cloudMeetingNumber);
            Uri uri = mUris.getCloudMettingRoomConfig(cloudMeetingNumber);
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleCloudMeetingConfigResponse);
        }
        /// <summary>
        /// Passes the parsed room, or null on failure, together with the status.
        /// </summary>
        private void handleCloudMeetingConfigResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CloudMeetingRoom cloudMeetingRoom = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--get cloud meeting config --> buf :" + LogUtil.Base64Log(buf));
                cloudMeetingRoom = (CloudMeetingRoom)JsonUtil.toObject(buf, typeof(CloudMeetingRoom));
            }
            mCallbacks.onRestCloudMeetingConfigResult(cloudMeetingRoom, result);
        }

        public void getErrorCodePath()
        {
            log.Info("<--get ErrorCode Path-->");
            Uri uri = mUris.getErrorCodeUrl();
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleErroCodePathResponse);
        }
        /// <summary>
        /// No callback is raised. On success the link and version from the reply are handed to the
        /// ErrorCode singleton to download the error-code file. Any failure leaves it untouched.
        /// </summary>
        private void handleErroCodePathResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleErroCodePathResponse Data:" + LogUtil.Base64Log(buf));
                ErrorCodeResource errorResource = (ErrorCodeResource)JsonUtil.toObject(buf, typeof(ErrorCodeResource));
                if (errorResource != null) ErrorCode.GetInstance().DownloadErrorCodeFile(errorResource.link,errorResource.version);
                
            }
        }

        public void getCircleOfNemo(string nemoId)
        {
            log.Info("<--get circle--> nemo id: " + nemoId);
            Uri uri = mUris.getCircleOfNemo(nemoId);
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleCirCleNemoResponse);
        }

        /// <summary>
        /// Only the status is logged, and no callback is raised.
        /// </summary>
        private void handleCirCleNemoResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                ServerConfigResponse serverConfig = (ServerConfigResponse)JsonUtil.toObject(buf, typeof(ServerConfigResponse));
            }
            log.Info("handleCirCleNemoResponse res: " + result.ToString());
        }

        /// <summary>
        /// The room serial number in mGalvelioRoomSn is sent along with the platform.
        /// </summary>
        public void getLatestVersion(string platform)
        {
            log.Info("<--get lastest version-->");
            Uri uri = mUris.getVersion(platform, mGalvelioRoomSn);
            HttpGet httpget = new HttpGet(uri);
            HttpConnector.postExecute(httpget, handleSWVersionResponse);
        }

        private void handleSWVersionResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            VersionResponse versionResponse = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleSWVersionResponse Data:" + LogUtil.Base64Log(buf));
                versionResponse = (VersionResponse)JsonUtil.toObject(buf, typeof(VersionResponse));
            }
            mCallbacks.onRestUpgradeEvent(versionResponse, result);
        }

        /// <summary>
        /// POSTs a JSON array holding the single stored contacts version for the current provision
        /// id, for example "[{...}]".
        /// </summary>
        public void getEnterpriseContacts()
        {
            Uri uri = mUris.getEnterContactUrl();
            HttpRequest httpPost = new HttpPost(uri);
            EnterpriseContactVersion ver = mDbMgr.getContactsVersion(mProvision.id);
            String msgBody = "[" + JsonUtil.toJson(ver) + "]";

            httpPost.setData(msgBody);
            log.Info("<--get enterprise contacts--> msgBody: " + msgBody);
            HttpConnector.postExecute(httpPost, handleEntContResponse);
        }

        /// <summary>
        /// Passes the parsed response, or null on failure, together with the status.
        /// </summary>
        private void handleEntContResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EntContResponse enterpriseConResponse = null;
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                enterpriseConResponse = (EntContResponse)JsonUtil.toObject(buf, typeof(EntContResponse));
            }
            mCallbacks.onRestEnterpriseContactsResult(enterpriseConResponse, result);
        }

        /// <summary>
        /// The cached contacts are valid only if the stored version exists and has a non-empty
        /// userID, a non-null enterpriseId and a non-zero vs. If any check fails, both the version
        /// table and the contact data are cleared.
        /// </summary>
        private void checkContactVersion()
        {
            EnterpriseContactVersion userVer = mDbMgr.getContactsVersion(mProvision.id);
            bool isValid = true;

            if (userVer != null)
            {
                if (userVer.userID == null || userVer.enterpriseId == null || userVer.userID == string.Empty)
                    isValid = false;

                if (userVer.vs == 0)
                    isValid = false;
            }
            else
            {
                isValid = false;
            }

            if (!isValid)
            {
                //clear contact cache data.
                mDbMgr.clearAllEntConVer();
                mDbMgr.clearAllEntConInfo();
            }
        }
        public void checkRecordAuth(string conferenceNo)
        {
            log.Info("<--checkRecordAuth--> conferenceNo: " + conferenceNo);
            Uri uri = mUris.getRecordAuthorUrl(conferenceNo);
            HttpRequest httpGet = new HttpGet(uri);

            HttpConnector.postExecute(httpGet, handleRecordAuthResponse);
        }

        /// <summary>
        /// The callback never gets null for a failed request. It receives a default RecordAuthor in
        /// that case, while a successful reply replaces it with the deserialized object.
        /// </summary>
        private void handleRecordAuthResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleRecordAuthResponse res: " + result.ToString());
            RecordAuthor recordAuthor = new RecordAuthor();
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--check Record Auth info --> buf :" + buf);
                recordAuthor = (RecordAuthor)JsonUtil.toObject(buf, typeof(RecordAuthor));
            }
            mCallbacks.onRestRecordAuthResult(recordAuthor, result);
        }

        /// <summary>
        /// This request passes a third argument of 10 to postExecute, unlike the other requests
        /// here.
        /// </summary>
        public void checkChargeStorage(string recordingUrl)
        {
            log.Info("<--checkChargeStorage--> recordingUrl: " + recordingUrl);
            Uri uri = mUris.getChargeStorageUrl(recordingUrl);
            HttpRequest httpGet = new HttpGet(uri);

            HttpConnector.postExecute(httpGet, handleChargeStorageResponse , 10);
        }

        /// <summary>
        /// The callback always gets a ChargeStorage object. On success it is deserialized from the
        /// body. On failure with a body, the error JSON is parsed instead and its developerMessage
        /// is copied into owner, with the whole error object attached.
        /// </summary>
        private void handleChargeStorageResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleChargeStorageResponse res: " + result.ToString());
            ChargeStorage chargeStorage = new ChargeStorage();
            if (result == RestAPIResults.OKSuccess && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                chargeStorage = (ChargeStorage)JsonUtil.toObject(buf, typeof(ChargeStorage));
            }
            else if (result != RestAPIResults.OKSuccess && httpResponse != null && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("get developerMessage data is: " + buf);
                var  errorChargeStorage = (RestAPIExecptionResponse)JsonUtil.toObject(buf, typeof(RestAPIExecptionResponse));
                if (errorChargeStorage != null)
                {
                    chargeStorage.owner = errorChargeStorage.developerMessage;
                    chargeStorage.APIExecption = errorChargeStorage;
                }
            }
            mCallbacks.onRestChargeStorageResult(chargeStorage, result);
        }
    }
}
