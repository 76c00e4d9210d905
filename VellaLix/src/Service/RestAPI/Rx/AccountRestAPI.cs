/*
 * Builds account and cloud-meeting REST requests and hands each one to the inherited RxRestAPI
 * helpers, which return an observable of the result. Each method resolves its URL from the
 * RestUris given at construction and creates an HttpGet, HttpPost or HttpPut. It attaches a JSON
 * body where the call needs one, then returns either a typed result observable or a no-data one.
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
using System.Reactive.Linq;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AccountRestAPI : RxRestAPI
    {

        public AccountRestAPI(RestUris uris) : base(uris)
        {

        }

        /// <summary>
        /// 设置个人设置
        /// </summary>
        /// <param name="flag">是否预约</param>
        /// <returns></returns>
        public IObservable<RxHttpResult<object>> ModifyConferenceConfig(String meetingNumber,bool flag)
        {
            Log.Info("<--restModifyConferenceConfig--> ");

            // The meeting number only selects the URL; the flag travels in the body built by
            // ConferenceConfigData.
            Uri url = uris.getOnlyScheduledCallUrl(meetingNumber);
            HttpRequest httpPost = new HttpPost(url);
            ConferenceConfigData data = new ConferenceConfigData(flag);
            httpPost.setData(data.toJson());
            return GetObjectResultObservable<object>(httpPost);
        }

        /// <summary>
        ///获取云会议列表
        /// </summary>
        /// <param name="uid">用户id</param>
        /// <returns></returns>
        public IObservable<RxHttpResult<List<CloudMeetingRoom>>> GetCloudMeetingList(int uid = -1)
        {
            Log.Info("<--get cloud meeting list-->");
            Uri url;
            // The default of -1 selects the list without a user id. Any other value, including
            // other negatives, goes into the per-user URL. For example, GetCloudMeetingList()
            // calls getCloudMettingRoomsList(), and GetCloudMeetingList(42) calls
            // getCloudMettingRoomsList(42).
            if (uid == -1)
            {
                url = uris.getCloudMettingRoomsList();
            }
            else
            {
                url = uris.getCloudMettingRoomsList(uid);
            }
            HttpRequest httpGet = new HttpGet(url);
            return GetObjectResultObservable<List<CloudMeetingRoom>>(httpGet);
        }

        /// <summary>
        ///获取云会议详情,根据云会议会议号
        /// </summary>
        /// <param name="meetingNum">会议号</param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CloudMeetingResponseData>> GetcloudMeetingNum(String meetingNum)
        {

            Log.Info("GetcloudMeetingNum meetingNum:" + meetingNum);
            var url = uris.getCloudMeetingResource(meetingNum);

            HttpRequest httpRequest = new HttpGet(url);
            return GetObjectResultObservable<CloudMeetingResponseData>(httpRequest);
        }

        /// <summary>
        /// 修改云会议
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult> ModifyCloudMeetingRoom(CloudMeetingRoom room)
        {
            Log.Info("<--modifyCloudMeeting--> ");
            // room must not be null, because its id is read here to build the URL before anything
            // is serialized.
            var url = uris.getCloudMeetingModifyUrl(room.id);

            HttpRequest httpPut = new HttpPut(url);
            string msgBody = VellaLix.Utils.Common.JsonUtil.toJson(room);

            // The body is logged through Base64Log rather than as plain text.
            Log.Info("modifyCloudMeeting,msgBody:" + msgBody.Base64Log());
            httpPut.setData(msgBody);

            return GetNoDataResultObservable(httpPut);
        }
      
        /// <summary>
        /// 修改服务器密码
        /// </summary>
        /// <param name="password">原始密码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="phone">绑定的手机号</param>
        /// <param name="verficationCode">验证码</param>
        /// <returns></returns>
        public IObservable<RxHttpResult> ChangePassword(string password, string newPassword, string phone, string verficationCode, bool enhancePassword, string pubkey = "")
        {
            Log.Info("<--changePassword--> ");
            var url = uris.GetAuthChangedPwdUri();

            HttpRequest httpPut = new HttpPut(url);
            var profile = new PasswordProfile();
            // A null phone becomes an empty string, so the account field is never null. The device
            // serial is read from the local system on every call.
            profile.account = phone ?? string.Empty;
            profile.deviceSn = SysInfoUtil.getSystemSerial();
            profile.verificationCode = verficationCode;
            profile.password = password;
            profile.newPassword = newPassword;
            profile.enhancePassword = enhancePassword;   // 设备绑定账号是否启用强密码加密，true:启用。
            profile.pubKey = pubkey;     // 账号密码采用强密码时，公钥不能为空，否则不需要。

            // The whole profile, both passwords included, is serialized into the PUT body, and the
            // call uses the no-data result observable.
            var dataString = profile.toJson();

            httpPut.setData(dataString);
            return GetNoDataResultObservable(httpPut);
        }

    }
}
