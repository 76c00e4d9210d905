/*
 * Wraps the meeting service's REST endpoints as Rx observables. Each method logs the call, asks
 * the inherited uris for the endpoint, builds an HttpGet, HttpPost or HttpPut with an optional
 * body, and hands it to one of three base-class helpers. GetObjectResultObservable returns typed
 * JSON results, GetStringResultObservable returns raw text, and GetNoDataResultObservable is used
 * when only success matters. The class keeps no fields of its own beyond what the base constructor
 * receives. Only GetAiUserProfile and FaceSign reshape results, through Select on the returned
 * observable.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    public class MeetingRestAPI : RxRestAPI
    {
        public MeetingRestAPI(RestUris uris) : base(uris)
        {
        }
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetAnonymousCallUrlInfo(string shareCode)
        {
            Log.Info("GetAnonymousCallUrlInfo:" + shareCode);

            // The share code goes to the URI builder exactly as passed; unlike GetCallUrlInfo,
            // this method does no URL-encoding of its own.
            Uri url = uris.getAnonymousCallUriInfo(shareCode);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CallUrlInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfo(string number, bool isNeedUrlEncode = true, string encoding = "UTF-8")
        {
            Log.Info("GetCallUrlInfo:" + LogUtil.Base64Log(number));

            // Callers that already hold an encoded number pass false, so it is not escaped twice.
            // With encoding left at its default, "a b+c" becomes "a+b%2bc", because HttpUtility
            // writes a space as '+' and escapes a literal '+'.
            if (isNeedUrlEncode)
            {
                // The ordinal, case-sensitive match against EncodingUTF8 picks the single-argument
                // UrlEncode, which uses UTF-8. Any other name goes through Encoding.GetEncoding,
                // which throws ArgumentException for a name it does not know, before any request
                // is built.
                number = string.Equals(encoding, EncodingUTF8) ?
                    HttpUtility.UrlEncode(number) : 
                    HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding(encoding));
            }

            // Only the number is passed to the URI builder; the second argument is always an empty
            // string here.
            Uri url = uris.getCallUriInfo(number, "");
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CallUrlInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfoById(string userId)
        {
            Log.Info("GetCallUrlInfoById, userId:" + userId);

            Uri url = uris.getCallUriInfoWithUserId(userId);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CallUrlInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetIncomingCallUrlInfo(string callUrl)
        {
            Log.Info("GetIncomingCallUrlInfo:" + callUrl);

            // GetMeetingUserUrlInfo builds this same request through the same
            // getIncomingCallUriInfo call and differs only in its log text.
            Uri url = uris.getIncomingCallUriInfo(callUrl);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CallUrlInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<SignResponse>> ConfmgmtSign(SignVo vo)
        {
            // The value object is serialized once for the Base64-wrapped log line and again for
            // the body, so both carry the same JSON.
            Log.Info("ConfmgmtSign:" + LogUtil.Base64Log(JsonUtil.toJson(vo)));


            Uri url = uris.getSoftSignUri();
            HttpPost request = new HttpPost(url);
            request.setData(JsonUtil.toJson(vo));

            return GetObjectResultObservable<SignResponse>(request, 3);
        }
        public IObservable<RxHttpResult<CloudMeetingRoom>> GetCloudMeetingConfig(string cloudMeetingNumber)
        {
            Log.Info("GetCloudMeetingConfig,cloudMeetingNumber:" + cloudMeetingNumber);

            Uri url = uris.getCloudMettingRoomConfig(cloudMeetingNumber);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CloudMeetingRoom>(request, 3);
        }
        public IObservable<RxHttpResult<AiUserInfoResponse>> GetAiUserInfo(int userId)
        {
            Log.Info(string.Format("GetAiUserInfo, userIds:{0}", userId));

            Uri url = uris.getAiUserInfo();
            HttpPost request = new HttpPost(url);
            // The body is concatenated by hand, which works because an int prints as a bare JSON
            // number: userId 42 gives {"id":42}, and -5 gives {"id":-5}.
            request.setData("{\"id\":" + userId + "}");

            return GetObjectResultObservable<AiUserInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<AiUserProfileResponse>> GetAiUserProfile(int userId, string imageId)
        {
            Log.Info(string.Format("GetAiUserProfile, userId:{0} imageId:{1}", userId, imageId));

            Uri url = uris.getAiUserProfile(userId);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<AiUserProfileResponse>(request, 3)
            .Select(result =>
            {
                // On success the caller's userId and imageId are written onto the deserialized
                // profile, overwriting whatever the response held, so a subscriber can tell which
                // request the profile answers. Error results pass through unchanged.
                if (result.IsNoError())
                {
                    result.Data.userId = userId;
                    result.Data.imageId = imageId;
                }
                return result;
            });
        }
        public IObservable<RxHttpResult<string>> FaceSign(string data, int userId, bool isSilence)
        {
            Uri url = uris.GetFaceSignUrl();
            Log.Info("FaceSign, uri:" + url.AbsolutePath + ", data:" + data);

            HttpPost request = new HttpPost(url);
            request.setData(data);

            // The raw body is reduced to its "status" value only when the call succeeded and
            // returned non-null text; otherwise the result is passed through as received.
            return GetStringResultObservable(request)
                .Select(result =>
                {
                    if (result.IsNoError() && result.Data != null)
                    {
                        // In silence mode the server reply is discarded before parsing, so the
                        // status extraction below runs on an empty string instead of the reply.
                        if (isSilence)
                        {
                            Log.Info("FaceSign, silence sign don't invoke callback");
                            result.Data = string.Empty;
                        }

                        // The reply must deserialize as a flat string-to-string map; a null map or
                        // a missing "status" key leaves Data as it was and only logs a warning.
                        var data_json = JsonUtil.toObject(result.Data, typeof(Dictionary<string, string>)) as Dictionary<string, string>;
                        if (data_json != null && data_json.ContainsKey("status"))
                        {
                            // For a reply such as {"status":"ok"}, subscribers receive just ok.
                            result.Data = data_json["status"];
                        }
                        else
                        {
                            Log.Warn("FaceSign, handleFaceSign failed!");
                        }
                    }
                    return result;
                });
        }
        public IObservable<RxHttpResult<VoteShortUrlResponse>> GetVoteShortUrl(string longUrl)
        {
            Log.Info("GetVoteShortUrl, longUrl:" + longUrl);

            Uri url = uris.getVoteUrl();
            HttpPost request = new HttpPost(url);
            // The URL is inserted between quotes without escaping, so the body for longUrl abc is
            // {"longUrl":"abc"}.
            var body = "{\"longUrl\":\"" + longUrl + "\"}";
            request.setData(body);

            return GetObjectResultObservable<VoteShortUrlResponse>(request, 3);
        }
        public IObservable<RxHttpResult<ShareConferenceInfoResponse>> GetShareConferenceInfo(string number)
        {
            Log.Info("GetShareConferenceInfo: " + number);

            Uri url = uris.getShareConference(number);

            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<ShareConferenceInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult<object>> ValidateCalleePassword(string number, string password, string scheduledEventId = "")
        {
            Log.Info("ValidateCalleePassword, number=" + number);

            var uri = uris.getValidatePwd();
            // The default body checks the password: a null number or password becomes an empty
            // string, and type is "passwd".
            var body = JsonConvert.SerializeObject(new
            {
                calleeNo = number ?? "",
                password = password ?? "",
                type = "passwd"
            });
            // A non-empty scheduled event id replaces the whole body with a "dating" check. That
            // body sends datingId instead of password, so the password argument is ignored in this
            // case.
            if (!string.IsNullOrEmpty(scheduledEventId))
            {
                body = JsonConvert.SerializeObject(new
                {
                    calleeNo = number ?? "",
                    datingId = scheduledEventId ?? "",
                    type = "dating"
                });
            }
            
            // This validation is sent as a PUT, and the result is left untyped as object.
            HttpPut request = new HttpPut(uri);
            request.setData(body);

            return GetObjectResultObservable<object>(request, 3);
        }

        public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuthor(string conferenceNumber)
        {
            Log.Info("CheckRecordAuthor, conferenceNo: " + conferenceNumber);
            
            // CheckRecordAuth builds this identical GET from the same getRecordAuthorUrl call; the
            // two differ only in log text.
            Uri url = uris.getRecordAuthorUrl(conferenceNumber);
            HttpGet request = new HttpGet(url);
            
            return GetObjectResultObservable<RecordAuthor>(request, 3); 
        }

        public IObservable<RxHttpResult<ChargeStorage>> CheckChargeStorage(string recordingUrl)
        {
            Log.Info("CheckChargeStorage, recordingUrl: " + recordingUrl);
            
            // CheckRecordChargeStorage issues this same request through getChargeStorageUrl as
            // well.
            Uri url = uris.getChargeStorageUrl(recordingUrl);
            HttpGet request = new HttpGet(url);
            
            return GetObjectResultObservable<ChargeStorage>(request, 3); 
        }

        public IObservable<RxHttpResult<object>> HandsUp(string conferenceNumber)
        {
            Log.Info("HandsUp, conferenceNumber: " + conferenceNumber);
            Uri url = uris.getHandsUpUrl(conferenceNumber);
            // HandsUp, HandsDown and EndSpeaking all send an empty POST; the conference number
            // travels only inside the URL.
            var request = new HttpPost(url);

            return GetObjectResultObservable<object>(request, 3);
        }

        public IObservable<RxHttpResult<object>> HandsDown(string conferenceNumber)
        {
            Log.Info("HandsDown, conferenceNumber: " + conferenceNumber);
            Uri url = uris.getHandsDownUrl(conferenceNumber);
            var request = new HttpPost(url);

            return GetObjectResultObservable<object>(request, 3);
        }

        public IObservable<RxHttpResult<object>> EndSpeaking(string conferenceNumber)
        {
            Log.Info("EndSpeaking, conferenceNumber: " + conferenceNumber);
            Uri url = uris.getEndSpeakingUrl(conferenceNumber);
            var request = new HttpPost(url);

            return GetObjectResultObservable<object>(request, 3);
        }

        public IObservable<RxHttpResult<MeetingRoomScheduledCallData>> GetOnlyScheduledCall(string meetingNumber)
        {
            Log.Info("GetOnlyScheduledCall, meetingNumber:" + meetingNumber);

            Uri uri = uris.getOnlyScheduledCallUrl(meetingNumber);
            var request = new HttpGet(uri);
            return GetObjectResultObservable<MeetingRoomScheduledCallData>(request, 3);
        }
        public IObservable<RxHttpResult<bool>> SetCallHistory2Server(CallHistory callHistory)
        {
            Uri url = uris.getCallHistoryUrl();

            HttpRequest request;

            // Call history is uploaded with PUT, and the typed result is read as a bool.
            request = new HttpPut(url);

            var data = JsonUtil.toJson(callHistory);
            request.setData(data);
            // Only the URL is Base64-wrapped in the log; the serialized call history is logged as
            // is. The null-conditional protects only this log line.
            Log.Info("SetCallHistory2Server,url:" + LogUtil.Base64Log(url?.AbsoluteUri) + ",data:" + data);
            
            return GetObjectResultObservable<bool>(request, 3);
        }

        public IObservable<RxHttpResult<string>> GetCallHistory()
        {
            Uri url = uris.GetCallhistoryEx();

            // Unlike the upload, url is dereferenced directly here, so a null from
            // GetCallhistoryEx throws before any request is made.
            Log.Info("GetCallHistory:" + LogUtil.Base64Log(url.AbsoluteUri));

            var request = new HttpGet(url);

            // The history comes back as raw text, and parsing is left to the subscriber.
            return GetStringResultObservable(request);
        }

        public IObservable<RxHttpResult<EndMeetingResponse>> EndMeeting(string meetingId, string callUri, string conferenceNo)
        {
            Log.Info("EndMeeting, meetingId:" + meetingId + ", callUri:" + callUri + ", conferenceNo:" + conferenceNo);

            var url = uris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);

            // All three identifiers go into the URL built above, and the POST carries no body.
            var request = new HttpPost(url);

            return GetObjectResultObservable<EndMeetingResponse>(request, 3);
        }
        public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuth(string conferenceNo)
        {
            Log.Info("--Check Record Auth-- vcNumber=" + conferenceNo);

            var url = uris.getRecordAuthorUrl(conferenceNo);

            HttpRequest request = new HttpGet(url);

            // This uses the same endpoint as CheckRecordAuthor, typed here through the HttpRequest
            // base.
            return GetObjectResultObservable<RecordAuthor>(request, 3);
        }

        public IObservable<RxHttpResult<ChargeStorage>> CheckRecordChargeStorage(string recordingUrl)
        {
            Log.Info("<--checkChargeStorage--> recordingUrl:" + recordingUrl);

            Uri url = uris.getChargeStorageUrl(recordingUrl);
            HttpRequest request = new HttpGet(url);

            return GetObjectResultObservable<ChargeStorage>(request, 3);
        }
        public IObservable<RxHttpResult<FraudKeysResponse>> GetFraudKeys()
        {
            Log.Info("GetFraudKeys");
            Uri uri = uris.GetFraudKeysUri();
            var request = new HttpGet(uri);
            return GetObjectResultObservable<FraudKeysResponse>(request, 3);
        }
        public IObservable<RxHttpResult<string>> CheckIfHost(string userId, string number, string scheduledMeetingId = "")
        {
            Log.Info("CheckIfHost");
            Uri uri = uris.GetCheckIfHostUri(userId, number, scheduledMeetingId);
            var request = new HttpGet(uri);
            // The host check returns the raw response string, so its format is interpreted by the
            // caller. An empty scheduledMeetingId is passed through to the URI builder.
            return GetStringResultObservable(request);
        }
        public IObservable<RxHttpResult<string>> GetMeetingConflictInfo()
        {
            Log.Info("<--GetMeetingConflictInfo-->");
            Uri uri = uris.GetMeetingConflictInfoUri();
            var request = new HttpGet(uri);
            return GetStringResultObservable(request);
        }
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetMeetingUserUrlInfo(string callUrl)
        {
            Log.Info("GetMeetingUserUrlInfo:" + callUrl);

            Uri url = uris.getIncomingCallUriInfo(callUrl);
            HttpGet request = new HttpGet(url);

            return GetObjectResultObservable<CallUrlInfoResponse>(request, 3);
        }
        public IObservable<RxHttpResult> RestFinishConflictConference(string meetingId)
        {
            Log.Info("--RestFinishConflictConference-- meetingId:" + meetingId);
            Uri uri = uris.getFinishConflictConferenceUrl();
            // The body is {"meeting_id":"..."}, with a null id sent as an empty string.
            // JsonConvert escapes any quotes in the id.
            var body = JsonConvert.SerializeObject(new
            {
                meeting_id = meetingId ?? ""
            });
            HttpPut request = new HttpPut(uri);
            request.setData(body);
            // Only success or failure is reported, through the no-data result.
            return GetNoDataResultObservable(request);
        }
        public IObservable<RxHttpResult<TranslationConfResponse>> SendTranslationLanguageConfig(string confNo, string deviceUri, string meetingId, string msg)
        {
            // This log line is labelled GetTranslationLanguageConfig, which is the text to search
            // for in logs.
            Log.Info("GetTranslationLanguageConfig, "
             + "confNo:" + confNo + ", deviceUri:" + deviceUri + ", meetingId:" + meetingId + " msg:" + msg);

            Uri url = uris.GetTranslationLangUrl(confNo, deviceUri, meetingId);

            HttpPost request = new HttpPost(url);
            // msg is posted verbatim, so the caller must supply an already serialized body.
            request.setData(msg);

            return GetObjectResultObservable<TranslationConfResponse>(request, 3);
        }

        /*agree unmute*/
        public IObservable<RxHttpResult<BaseBusinessResult<string>>> AgreeConfMgmtUnmuteQuery(string deviceUri, string meetingId, string encryption)
        {
            Log.Info("AgreeConfMgmtUnmuteQuery");

            Uri uri = uris.GetAgreeConfMgmtUnmuteQueryUri(deviceUri, meetingId);

            var request = new HttpPost(uri);

            // Building the body through JObject escapes the encryption string correctly, and a
            // null value is written as JSON null.
            JObject jo = new JObject();
            jo.Add("encryption", encryption);

            request.setData(jo.ToString());
            // The business payload arrives wrapped in BaseBusinessResult<string> inside the HTTP
            // result, so callers unwrap two levels.
            return GetObjectResultObservable<BaseBusinessResult<string>>(request, 3);
        }

        /*Meeting Rename Self*/
        public IObservable<RxHttpResult> MeetingRenameSelf(string deviceUri, string meetingId, string name)
        {
            Log.Info("RenameSelf:" + name);
            var request = new HttpPost(uris.GetMeetingRenameSelfUri(deviceUri, meetingId));
            // JObject escapes quotes and backslashes in the display name. Concatenating the string
            // by hand, as GetVoteShortUrl does, would break the JSON for such names.
            JObject jObject = new JObject();
            jObject.Add("name", name);
            request.setData(jObject.ToString());
            // The rename reports only success or failure; no updated name is returned.
            return GetNoDataResultObservable(request);
        }
    }
}
