/*
 * Builds HTTP GET requests for two REST endpoints from the injected RestUris and hands them to the
 * base class to get observables of typed results.
 */
using log4net;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service.Types;
using System;
using System.Reactive.Linq;
using System.Web;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AppRestAPI : RxRestAPI
    {
        private Provision mProvision = null;

        public AppRestAPI(RestUris uris, Provision provision) : base(uris)
        {
            // The provision is read only by GetCustomConfig, which needs it non-null for its
            // deviceId.
            this.mProvision = provision;
        }

        /// <summary>
        /// 获取测试节点
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<NetToolServerResponse>> GetNetToolServer()
        {
            Log.Info("GetNetToolServer");
            var getURL = uris.getNetToolServerUrl();

            HttpGet httpGet = new HttpGet(getURL);

            return GetObjectResultObservable<NetToolServerResponse>(httpGet);

        }

        /// <summary>
        /// 获取终端配置
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<CustomConfigs>> GetCustomConfig()
        {
            Log.Info("<--get custom config -->");

            // The URL depends on the device, so the config fetched is specific to the provision's
            // deviceId.
            var getURL = uris.getCustomConfigUri(mProvision.deviceId);

            HttpGet httpGet = new HttpGet(getURL);

            return GetObjectResultObservable<CustomConfigs>(httpGet);

        }


    }
}
