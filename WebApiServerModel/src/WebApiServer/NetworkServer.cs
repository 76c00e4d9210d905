/*
 * Posts client software and login details to a network detection service as a fire-and-forget
 * call. The method is async void and swallows every exception, so callers get no result or error.
 */
using CommonUtility;
using System;
using System.Net;
using WebApiServer.Model;

namespace WebApiServer
{
    public class NetworkServer : BaseServer
    {
        public static NetworkServer Server { get; } = new NetworkServer();

        public NetworkServer() : base("http://mtr.detect.classroom.example/api/") { }

        public async void LoginInfo(SoftwareInformationRequest request)
        {
            try
            {
                await PostJson<BaseResponse>("loginInfo/save", request);
            }
            catch (WebException e)
            {
            }
            catch (Exception e)
            {
            }
        }
    }
}
