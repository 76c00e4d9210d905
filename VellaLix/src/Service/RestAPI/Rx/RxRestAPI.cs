/*
 * Turns blocking HTTP requests into typed results and Rx observables. Each Get*Result method sends
 * a request through HttpConnector.sendExecute and maps the response to a RestAPIResults code with
 * GetRestResponseStatusCode. It then stores the UTF-8 body in Data on success or in ErrorDataBuf
 * on failure. The Get*ResultObservable methods run those calls when subscribed and end early when
 * the static LogoutSubject fires, which CancelAll triggers for every instance at once. A missing
 * response becomes NoResponse, while HTTP error statuses stay ordinary results that callers must
 * check with IsNoError.
 */
using System;
using System.Text;
using System.Reactive.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.http;
using System.Reactive.Subjects;
using VellaLix.Utils.Common;
using System.Reactive.Disposables;
using System.Reactive;
using log4net;

namespace VellaLix.Service.RestAPI.Rx
{
    public class RxRestAPI
    {
        /// <summary>
        /// Shared logger, also used by the default handlers in RxStubs.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger("RxRestAPI");

        //上传文件时，需要取消上传，特添加cancelAll
        protected static ISubject<bool> LogoutSubject = new Subject<bool>();

        public const string EncodingUTF8 = "UTF-8";
        public const string EncodingGB2312 = "GB2312";
        public const string EncodingGBK = "GBK";

        /// <summary>
        /// Stored from the constructor and visible to derived classes.
        /// </summary>
        protected RestUris uris;

        /// <summary>
        /// Pushes true into the static LogoutSubject, so every observable from the
        /// Get*ResultObservable methods of any instance that is subscribed at that moment completes
        /// through TakeUntil. A plain Subject does not replay, so observables subscribed after this
        /// call are not affected.
        /// </summary>
        public static void CancelAll()
        {
            LogoutSubject.OnNext(true);
        }

        public RxRestAPI(RestUris uris)
        {
            this.uris = uris;
        }

        /// <summary>
        /// Sends the request with a timeout argument of 3 and blocks until HttpConnector returns. A
        /// null response gives Code NoResponse with no body. Otherwise the body is decoded once and
        /// logged in full. On an error code it goes to ErrorDataBuf; on success it goes to Data
        /// only when resp.hasData() is true, so a success without data leaves Data null.
        /// </summary>
        public RxHttpResult<string> GetStringResult(HttpRequest request)
        {
            var resp = HttpConnector.sendExecute(request, 3, null);
            if (resp == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult<string> { Code = RestAPIResults.NoResponse };
            }

            var result = new RxHttpResult<string> { Code = GetRestResponseStatusCode(resp) };
            string serverData = null;
            // serverData stays null when there is no body, so ErrorDataBuf is null rather than
            // empty for an error without data, unlike in GetObjectResult.
            if (resp.Data != null)
            {
                serverData = Encoding.UTF8.GetString(resp.Data);
            }
            Log.Info("ToRxHttpResult, server data: " + serverData);
            if (result.Code != RestAPIResults.NoError)
            {
                result.ErrorDataBuf = serverData;
            }
            if (result.Code == RestAPIResults.NoError && resp.hasData())
            {
                result.Data = serverData;
            }
            return result;
        }

        //选人会议创建时不应该使用3s超时，应该使用30s超时
        public RxHttpResult<T> GetObjectResult<T>(HttpRequest request, int timeout = 3)
        {
            // The timeout defaults to 3 like the other senders, but callers can pass a longer one
            // for slow operations.
            var resp = HttpConnector.sendExecute(request, timeout, null);
            if (resp == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult<T> { Code = RestAPIResults.NoResponse };
            }

            var result = new RxHttpResult<T> { Code = GetRestResponseStatusCode(resp) };
            Log.Info(string.Format("ToRxHttpResult, server code: {0}", result.Code));
            // Starts empty, so an error response without data yields an empty ErrorDataBuf instead
            // of null.
            string serverData = "";
            if (resp.hasData())
            {
                serverData = Encoding.UTF8.GetString(resp.Data);
                // The body is logged through LogUtil.Base64Log rather than as plain text.
                Log.Info("ToRxHttpResult, server data: " + LogUtil.Base64Log(serverData));
            }

            if (result.Code != RestAPIResults.NoError)
            {
                result.ErrorDataBuf = serverData;
            }

            if (result.Code == RestAPIResults.NoError && resp.hasData())
            {
                // Decodes the bytes again and deserializes them as T with JsonUtil; without a
                // body, Data keeps default(T), for example null for a class type.
                result.Data = JsonUtil.toObject<T>(Encoding.UTF8.GetString(resp.Data));
            }
            return result;
        }

        /// <summary>
        /// Only the status mapping matters here: the body is decoded and logged, but it is neither
        /// stored nor copied to ErrorDataBuf, even on error.
        /// </summary>
        public RxHttpResult GetNoDataResult(HttpRequest request)
        {
            var resp = HttpConnector.sendExecute(request, 3, null);
            if (resp == null)
            {
                Log.Warn("http response is null!");
                return new RxHttpResult { Code = RestAPIResults.NoResponse };
            }

            var result = new RxHttpResult { Code = GetRestResponseStatusCode(resp) };
            Log.Info(string.Format("ToRxHttpResult, server code: {0}", result.Code));
            string serverData = resp.Data != null ? Encoding.UTF8.GetString(resp.Data) : "";
            Log.Info("ToRxHttpResult, server data: " + LogUtil.Base64Log(serverData));
            return result;
        }

        /// <summary>
        /// Observable.Create runs GetStringResult inside Subscribe, so each subscription sends a
        /// fresh request and blocks the subscribing thread unless SubscribeOnTaskPool or another
        /// SubscribeOn is applied. Only NoResponse becomes OnError; an HTTP error status is emitted
        /// through OnNext, followed by OnCompleted. Because it returns Disposable.Empty, disposing
        /// the subscription cannot stop a request already in progress.
        /// </summary>
        public IObservable<RxHttpResult<string>> GetStringResultObservable(HttpRequest request)
        {

            // Logout signal shared by all instances; any value from it ends the sequence through
            // TakeUntil.
            var takeUntilLogout = LogoutSubject.AsObservable();
            var ob = Observable.Create<RxHttpResult<string>>(observer =>
            {

                var result = GetStringResult(request);
                if (result.Code == RestAPIResults.NoResponse)
                {
                    observer.OnError(new Exception("response is null!"));
                }
                else
                {
                    observer.OnNext(result);
                    observer.OnCompleted();
                }
                return Disposable.Empty;
            }).TakeUntil(takeUntilLogout);

            return ob;
        }

        /// <summary>
        /// Same flow as GetStringResultObservable, with the text body parsed into an int.
        /// </summary>
        public IObservable<RxHttpResult<int>> GetIntResultObservable(HttpRequest request)
        {
            var takeUntilLogout = LogoutSubject.AsObservable();
            return Observable.Create<RxHttpResult<int>>(observer =>
            {
                var StringResult = GetStringResult(request);
                var result = new RxHttpResult<int> { 
                    Code = StringResult.Code,
                    ErrorDataBuf = StringResult.ErrorDataBuf
                };
                // int.TryParse writes 0 when Data is null or not a number, so a body of "42" gives
                // 42 while "abc" gives 0 with Code still NoError. Passing result.Data as out works
                // because Data is a field, not a property.
                int.TryParse(StringResult.Data, out result.Data);
                if (result.Code == RestAPIResults.NoResponse)
                {
                    observer.OnError(new Exception("response is null!"));
                }
                else
                {
                    observer.OnNext(result);
                    observer.OnCompleted();
                }
                return Disposable.Empty;
            }).TakeUntil(takeUntilLogout);
        }

        /// <summary>
        /// Same flow as GetStringResultObservable, but it deserializes the body as T and forwards
        /// the timeout to GetObjectResult.
        /// </summary>
        public IObservable<RxHttpResult<T>> GetObjectResultObservable<T>(HttpRequest request, int timeout = 3)
        {
            var takeUntilLogout = LogoutSubject.AsObservable();
            return Observable.Create<RxHttpResult<T>>(observer =>
            {
                var result = GetObjectResult<T>(request, timeout);
                if (result.Code == RestAPIResults.NoResponse)
                {
                    observer.OnError(new Exception("response is null!"));
                }
                else
                {
                    observer.OnNext(result);
                    observer.OnCompleted();
                }
                return Disposable.Empty;
            }).TakeUntil(takeUntilLogout);
        }

        /// <summary>
        /// Defer delays GetNoDataResult until subscription, so each subscriber sends its own
        /// request. Unlike the Create-based methods, a NoResponse result is emitted as a normal
        /// value rather than raised through OnError.
        /// </summary>
        public IObservable<RxHttpResult> GetNoDataResultObservable(HttpRequest request)
        {
            var takeUntilLogout = LogoutSubject.AsObservable();
            return Observable.Defer(() => Observable.Return(GetNoDataResult(request))).TakeUntil(takeUntilLogout);
        }

        /// <summary>
        /// A null response maps to NoResponse, and any 2xx status maps to NoError without the body
        /// being read. For other statuses the body is read as a RestAPIExecptionResponse to get
        /// errorCode, and the status and errorCode are matched in two levels. For example, 401 with
        /// errorCode 10002000 gives E_401_TOKEN_OVERDUE, while 401 with no body keeps errorCode -1
        /// and falls to E_401_InvalidConfPassword.
        /// </summary>
        public static RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                Log.Info("GetRestResponseStatusCode httpResponse is null");
                return RestAPIResults.NoResponse;
            }
            var responseStatusCode = httpResponse.Code;
            if (responseStatusCode >= 200 && responseStatusCode < 300)
            {
                return RestAPIResults.NoError;
            }
            // -1 matches no case below, so without a readable errorCode each status falls to its
            // default branch.
            int errorCode = -1;
            if (httpResponse.hasData())
            {
                try
                {
                    String json = Encoding.UTF8.GetString(httpResponse.Data);
                    Log.Info("GetRestResponseStatusCode exception data is: " + json);
                    RestAPIExecptionResponse baseExecptionResponse = JsonUtil.toObject<RestAPIExecptionResponse>(json);
                    if (baseExecptionResponse != null)
                    {
                        errorCode = baseExecptionResponse.errorCode;
                    }
                }
                catch (Exception e)
                {
                    // A body that cannot be decoded or parsed returns ServerError at once, before
                    // the status switch, so a 401 or 403 with such a body loses its specific
                    // mapping.
                    Log.Info("GetRestResponseStatusCode exception : " + e);
                    return RestAPIResults.ServerError;
                }
            }

            switch (responseStatusCode)
            {
                case 401:
                    switch (errorCode)
                    {
                        /**
                         * 1.token过期返回
                         */
                        case 10002000:
                            return RestAPIResults.E_401_TOKEN_OVERDUE;
                        case 10004010:
                            return RestAPIResults.E_401_NOT_AUTHENTICATED;
                        /**
                         *  2.刷新token过期
                         */
                        case 10002014:
                            return RestAPIResults.E_401_REFRESH_TOKEN_OVERDUE;
                        default:
                            return RestAPIResults.E_401_InvalidConfPassword;
                    }
                // The same errorCode can mean different things under different statuses: 2030
                // under 400 gives E_400_2030_PasswordExpired, but under 403 it gives
                // E_403_2030_PhoneNumberError.
                case 400:
                    switch (errorCode)
                    {
                        /**
                         * V5R5 add
                         */
                        case 1000003:
                            /**
                             * 已注册账户必须30天登录并注册信息
                             */
                            return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                        case 1000004:
                            /**
                             * 用户绑定客户端名称没有权限登录当前客户端，需要在PC客户端绑定客户端新名称
                             */
                            return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                        case 1000005:
                            /**
                             * 需要用户进行再次正常登录
                             */
                            return RestAPIResults.E_1000005_NeedNormalLoginAgain;
                        case 2030:
                            return RestAPIResults.E_400_2030_PasswordExpired;
                        case 2034:
                            return RestAPIResults.E_400_2034_ActivationCodeError;
                        case 2037:
                            return RestAPIResults.E_400_2037_BindCodeError;
                        case 3080:
                            return RestAPIResults.E_400_3080_InvalidPassword;
                        case 3903:
                            return RestAPIResults.E_400_3903_NotEnterpriseMeeting;
                        case 3904:
                            return RestAPIResults.E_400_3904_NoStorageSpace;
                        // Both 700001 and 700002 map to E_400_700001_TouchLicenseInvalid.
                        case 700001:
                        case 700002:
                            return RestAPIResults.E_400_700001_TouchLicenseInvalid;
                        case 700003:
                            return RestAPIResults.E_400_700003_TouchLicenseUsed;
                        case 600001:
                            return RestAPIResults.E_40X_600001_EmailExist;
                        case 639:
                            return RestAPIResults.USER_CONF_STORAGE_EXCEED;
                        case 640:
                            return RestAPIResults.DEP_CONF_STORAGE_EXCEED;
                        case 641:
                            return RestAPIResults.ENT_CONF_STORAGE_EXCEED;
                        case 90002:
                            return RestAPIResults.invalid_token;
                        case 90003:
                            return RestAPIResults.invalid_grant;
                        case 467:
                            return RestAPIResults.RECORD_EXCEED_CONCURRENCY_LIMIT;
                        /**
                         * V5R51 add
                         */
                        case 2004:
                            return RestAPIResults.E_400_2004_Emptyaccount;
                        case 2009:
                            return RestAPIResults.E_400_2009_PHONE_Need_CountryCode;
                        case 2025:
                            return RestAPIResults.E_400_2025_permission_expired;
                        case 2050:
                            return RestAPIResults.E_400_2050_STR_REGISTER_ERROR_FOR_TAIWAN;
                        case 3069:
                            return RestAPIResults.E_400_3069_enterprise_forbid_change_name;
                        case 1000010:
                            return RestAPIResults.E_400_1000010_REGIST_NOT;

                        /*
                         * 签名校验认证登录专用（2021/11）
                         */
                        case 10002013:
                            return RestAPIResults.E_400_10002013_signature_check_fail;
                        case 10002015:
                            return RestAPIResults.E_400_10002015_signature_timestamp_outtime;
                        default:
                            return RestAPIResults.E_400_Error;
                    }
                // 1000003, 1000004 and 1000005 give the same results here as under 400; an
                // unmatched errorCode, including -1, gives E_403_UserPasswordError.
                case 403:
                    switch (errorCode)
                    {
                        //V5R5 add
                        case 1000003:
                            return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                        case 1000004:
                            return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                        case 1000005:
                            return RestAPIResults.E_1000005_NeedNormalLoginAgain;
                        case 2008:
                            return RestAPIResults.E_403_2008_InvalidDeviceSn;
                        case 2016:
                            return RestAPIResults.E_403_2016_RestrictedUser;
                        case 2018:
                            return RestAPIResults.E_403_2018_NotEnterpriseUser;
                        case 2001:
                            return RestAPIResults.E_403_2001_InvalidAccountPsw;
                        case 2009:
                            return RestAPIResults.E_403_2009_TooManyCountCode;
                        case 2024:
                            return RestAPIResults.E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED;
                        case 2030:
                            return RestAPIResults.E_403_2030_PhoneNumberError;
                        case 2032:
                            return RestAPIResults.E_403_2032_AlreadyRegistered;
                        case 2033:
                            return RestAPIResults.E_403_2033_PhoneNumberNull;
                        case 2034:
                            return RestAPIResults.E_403_2034_VertifyCodeError;
                        case 2035:
                            return RestAPIResults.E_403_2035_MaxRequestTimes;
                        case 2036:
                            return RestAPIResults.E_403_2036_NotRegistered;
                        case 2040:
                            return RestAPIResults.E_403_2040_PasswordExpired;
                        case 2043:
                            return RestAPIResults.E_403_2043_TwoStepVerify;
                        case 3080:
                            return RestAPIResults.E_403_3080_InvalidPassword;
                        case 4101:
                            return RestAPIResults.E_403_4101_MaxRequestTimes;
                        case 4102:
                            return RestAPIResults.E_403_4102_VerifyCodeSendOver5TimesPer24H;
                        case 4103:
                            return RestAPIResults.E_403_4103_PswErrorOver5Times;
                        case 4104:
                            return RestAPIResults.E_403_4104_PasswordError;
                        case 600001:
                            return RestAPIResults.E_40X_600001_EmailExist;
                        case 40000017:
                            return RestAPIResults.E_403_40000017_AccountDisable;

                        //Gateway
                        case 10004037:
                            return RestAPIResults.E_403_10004037_Gateway_NoPermission;

                        default:
                            return RestAPIResults.E_403_UserPasswordError;
                    }
                // 410 ignores errorCode entirely.
                case 410:
                    return RestAPIResults.E_410_VersionTooLow;
                // Only 1000010 is singled out; under 400 the same code maps to
                // E_400_1000010_REGIST_NOT instead.
                case 500:
                    switch (errorCode)
                    {
                        case 1000010:
                            return RestAPIResults.E_500_1000010_REGIST_NOT_SUPPORT;
                        default:
                            return RestAPIResults.ServerError;
                    }
                // 402 and every status not listed, such as 404, 502 or a 3xx, end as ServerError.
                case 402:
                default:
                    return RestAPIResults.ServerError;
            }
        }
    }

    /// <summary>
    /// Data is a public field rather than a property, which lets GetIntResultObservable pass it to
    /// int.TryParse as out.
    /// </summary>
    public class RxHttpResult<T> : RxHttpResult
    {
        public T Data;
    }

    /// <summary>
    /// Base result for calls without a payload; IsNoError compares Code with NoError only, so
    /// NoResponse and every error code count as failure.
    /// </summary>
    public class RxHttpResult
    {
        public RestAPIResults Code;
        public string ErrorDataBuf;
        public bool IsNoError() => Code == RestAPIResults.NoError;
    }

    /// <summary>
    /// Envelope with an integer code and a typed data payload; its fields are lowercase.
    /// </summary>
    public class BaseBusinessResult<T>
    {
        public int code;

        public T data;
    }

    /// <summary>
    /// The message is built from the enum name; Enum.GetName returns null for a value with no name,
    /// which leaves only the prefix.
    /// </summary>
    public class RxHttpException : Exception
    {
        public RestAPIResults Code;

        public RxHttpException(RestAPIResults code)
            : base("RxHttpException: " + Enum.GetName(typeof(RestAPIResults), code))
        {
            Code = code;
        }
    }
}
