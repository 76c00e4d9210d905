/*
 * Issues the REST calls used around sign-in: zone domain lookup, SMS verification code,
 * third-party platform name, default server configuration, public key, login type and login. Each
 * method builds a request from the shared RestUris and returns an observable from the inherited
 * RxRestAPI helpers. Only GetZoneDomain adds Rx operators of its own, retrying and reshaping its
 * result.
 */
using log4net;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace VellaLix.Service.RestAPI.Rx
{
    public class InitRestAPI : RxRestAPI
    {
        public InitRestAPI(RestUris uris) : base(uris)
        {

        }

        /// <summary>
        /// 获取区域域名
        /// </summary>
        /// <param name="paramMap"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<string>> GetZoneDomain(Dictionary<string, object> paramMap)
        {
            // Every key is optional and falls back to a default: Type to WinDeviceType.BRUCE,
            // IsTouch to false, and sn, Account and machineCode to empty strings. A key whose
            // value has another type throws InvalidCastException here, before any request exists.
            // A null value under Type or IsTouch throws NullReferenceException when it is unboxed.
            Uri url = uris.GetZoneDomainUrl(
                paramMap.ContainsKey("Type")?(WinDeviceType)paramMap["Type"]:WinDeviceType.BRUCE,
                paramMap.ContainsKey("sn") ? (string)paramMap["sn"] : "",
                paramMap.ContainsKey("IsTouch") ? (bool)paramMap["IsTouch"] : false,
                paramMap.ContainsKey("Account") ? (string)paramMap["Account"] : "",
                paramMap.ContainsKey("machineCode") ? (string)paramMap["machineCode"] : ""
                );
            Log.Info("GetZoneDomain,Url : " + url.AbsoluteUri.Base64Log());

            HttpGet httpGet = new HttpGet(url);
            // Retry(3) subscribes to the source at most three times in all and reacts only to
            // OnError. A result delivered as a value, whatever its Code, passes straight to Select
            // without a retry.
            return GetObjectResultObservable<Dictionary<string, string>>(httpGet, 10).Retry(3).Select((result ) =>
            {
                RxHttpResult<string> res = new RxHttpResult<string>
                {
                    Code = result.Code
                };
                // Data is filled only when the call succeeded and the response holds a domain key;
                // otherwise the result keeps the server's Code and Data stays null. For example, a
                // successful {"domain":"d"} yields Data "d", while a successful response without
                // that key keeps a no-error Code with null Data. Callers must therefore check Data
                // as well as Code.
                if (result.IsNoError() && result.Data.ContainsKey("domain"))
                {
                    string data = result.Data["domain"];
                    res.Data = data;
                }
                return res;
            });
        }

        /// <summary>
        /// 发送短信 
        /// </summary>
        /// <param name="cellPhone">手机号</param>
        /// <param name="isRegister">是否是注册</param>
        /// <returns></returns>
        public IObservable<RxHttpResult> GetVerificationCode(string cellPhone, Boolean isRegister)
        {
            // isRegister only chooses between two URLs; the body always carries the phone and this
            // machine's serial.
            var getURL = uris.getVerificationCodeUrl(isRegister);
            HttpRequest httpPost = new HttpPost(getURL);
            VerificationCodeProfile profile = new VerificationCodeProfile()
            {
                phone = cellPhone,
                deviceSn = SysInfoUtil.getSystemSerial()
            };
            string msgBody = profile.toJson();
            httpPost.setData(msgBody);
            return GetNoDataResultObservable(httpPost);
        }
        /// <summary>
        /// 获取第三方平台名称
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<string>> GetThirdPlatform()
        {
            Uri url = uris.getThirdPlatform();
            // string.Format with {0} renders the Uri through its ToString before Base64Log is
            // applied.
            Log.Info("GetThirdPlatform:"+string.Format("{0}", url).Base64Log());
            HttpGet httpGet = new HttpGet(url);
            return GetStringResultObservable(httpGet);
        }
        /// <summary>
        /// 获取默认服务器配置
        /// </summary>
        /// <param name="ConfigName"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<ServerConfigResponse>> GetDefaultServerConfig(String ConfigName)
        {
            Log.Info("<--GetDefaultServerConfig--> ConfigName :"+ConfigName);
            var getURL = uris.getDefaultServerConfig(ConfigName);
            HttpGet httpGet = new HttpGet(getURL);
            return GetObjectResultObservable<ServerConfigResponse>(httpGet);
        }

        /// <summary>
        /// 获取公钥
        /// </summary>
        public IObservable<RxHttpResult<PublicKey>> GetPublicKey()
        {
            Log.Info("GetPublicKey");
            var getURL = uris.GetPublicKeyUri();
            HttpGet httpGet = new HttpGet(getURL);
            
            return GetObjectResultObservable<PublicKey>(httpGet);
        }

        /// <summary>
        /// 获取登录类型
        /// </summary>
        /// <param name="account">账户</param>
        /// <param name="domain">zone域名</param>
        /// <returns></returns>
        public IObservable<RxHttpResult<IAuthLoginType>> GetLoginType(string account, string domain)
        {
            Log.Info("GetLoginType");
            var loginURL = uris.GetLoginType();
            HttpRequest httpPost = new HttpPost(loginURL);
            var body = new JObject()
            {
                ["account"] = account,
                ["domain"] = domain
            };
            // JObject.ToString produces indented JSON holding only the account and domain fields.
            httpPost.setData(body.ToString());
            return GetObjectResultObservable<IAuthLoginType>(httpPost);
        }

        /// <summary>
        /// 执行账户登录
        /// </summary>
        /// <param name="loginRequest">账户登录对象</param>
        /// <param name="encryptLogin">是否加密登录</param>
        public IObservable<RxHttpResult<LoginResponse>> Login(LoginRequest loginRequest, bool encryptLogin = false)
        {
            Log.Info(string.Format("NormalLogin:{0}",loginRequest));
            var loginURL = uris.getLogin(encryptLogin);
            HttpRequest httpPut = new HttpPut(loginURL);
            // Encryption replaces loginRequest.password in place, so the caller's object holds the
            // encrypted value afterwards. Passing the same request again with encryptLogin set
            // encrypts that value a second time. The key used is the request's own pubKey.
            if (encryptLogin && loginRequest != null)
            {
                loginRequest.password = PasswordProtection.GetEncryptPwd(loginRequest.password, loginRequest.pubKey);
            }
            string msgBody = VellaLix.Utils.Common.JsonUtil.toJson(loginRequest);
            httpPut.setData(msgBody);

            return GetObjectResultObservable<LoginResponse>(httpPut);
        }
    }
}
