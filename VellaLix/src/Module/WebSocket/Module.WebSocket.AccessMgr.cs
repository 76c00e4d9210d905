/*
 * Keeps the access-server WebSocket connection on top of WebSocketBase. Outgoing text is framed as
 * one component byte, one extension byte and a UTF-8 payload. Incoming binary frames are split by
 * their first byte: signaling and surveillance frames go raw to IAccessMgrCallbacks, and the rest
 * are decoded and sent by onMessage to NotificationMgr or ConfMgmtNotificationMgr. When the socket
 * opens, the supported device types queue a registration message carrying version, OS, location
 * and MAC details. Sends are queued with CurHandler.postAction. mIsFirstConnect adds a start flag
 * to the connect URI until the first open completes.
 */
using System;
using WebSocketSharp;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System.Text;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Module.DataCenter;
using VellaLix.Service.WebSocket;
using VellaLix.Module.Log;
using System.Management;
using System.Device.Location;

namespace VellaLix.Module.WebSocket
{
    class AccessMgr : WebSocketBase
    {
        /// <summary>
        /// Component codes sent in the first byte of each frame. They choose the handler in
        /// onWebSocketDataReceived and onMessage.
        /// </summary>
        public const int WS_MESSAGE_ECHO = 0;
        public const int WS_MESSAGE_SIGNALING = 1;
        public const int WS_MESSAGE_BUSINESS = 2;
        public const int WS_MESSAGE_REAL_NOTIFICATION = 3;
        public const int WS_MESSAGE_SURV = 4;
        /// <summary>
        /// 多方会议进入全屏时候的消息协议
        /// </summary>
        public const int WS_MESSAGE_CONFERENCR_CONTROL = 9;
        public const int WS_MESSAGE_BIND = 20;
        public const int WS_MESSAGE_DEBUG = 200;
        public const int WS_MESSAGE_AUTOTEST = 201;
        /// <summary>
        /// Second frame byte meaning no extension. Only inbound text frames with this value are
        /// decoded.
        /// </summary>
        private const byte NO_EXT = 0;
        /// <summary>
        /// The last disconnect code and message are reported to the server in each registration.
        /// </summary>
        WSError mLastDisconnectCode = WSError.E_INIT;
        string mLastDisconnectMessage = string.Empty;
        bool mIsFirstConnect = true;  //标志首次链接
        IAccessMgrCallbacks mCallbacks;
        NotificationMgr mNotificationMgr;
        ConfMgmtNotificationMgr mConfMgmtNotificationMgr;
        IDatabaseMgr mDbMgr;
        WinDeviceType mDevType;
        RestAPI.RestAPI mRestAPI;

        /// <summary>
        /// Builds both notification handlers here so they share the REST API, the callbacks and the
        /// database manager passed in.
        /// </summary>
        public AccessMgr(RestAPI.RestAPI restAPI, LogUploader mLogMgr, IDatabaseMgr dbMgr, IAccessMgrCallbacks callbacks, WinDeviceType devType)
            : base(typeof(AccessMgr).Name)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mDevType = devType;
            mRestAPI = restAPI;
            mNotificationMgr = new NotificationMgr(restAPI, callbacks, mLogMgr, mDbMgr);
            mConfMgmtNotificationMgr = new ConfMgmtNotificationMgr(callbacks);
        }

        ~AccessMgr()
        {
            
        }

        /// <summary>
        /// 登记版本信息
        /// </summary>
        public void register(RegisterVersionInfo registerVerionInfo)
        {
            // Queued on CurHandler rather than run inline. The fields are filled when the action
            // runs, so the floor and disconnect values are read at that time, not when register is
            // called.
            CurHandler.postAction(() =>
            {
                registerVerionInfo.version = VersionUtil.getSoftwareVersion();
                registerVerionInfo.floor = mDbMgr.getNotificationFloor();
                registerVerionInfo.osVersion = OperationSystem.getOSVersion();
                registerVerionInfo.appType = "office";
                registerVerionInfo.lastDisconnectCode = (int)mLastDisconnectCode;
                registerVerionInfo.lastDisconnectMessage = mLastDisconnectMessage;
                GeoCoordinate geoCoordinate = mRestAPI.GetGeoCoordinate();
                // Looks up the MAC address of the adapter that owns the local IP already stored in
                // innerIp. The caller must set innerIp before calling register.
                registerVerionInfo.macAddress = GetMacAddress(registerVerionInfo.innerIp);
                if (geoCoordinate != null && !geoCoordinate.IsUnknown)
                {
                    registerVerionInfo.latitude = geoCoordinate.Latitude;
                    registerVerionInfo.longitude = geoCoordinate.Longitude;
                }
                // The caller must set hwVersion to a non-null string, because Length is read
                // directly. An empty value is replaced by the system model name.
                if (registerVerionInfo.hwVersion.Length <= 0)
                {
                    registerVerionInfo.hwVersion = SysInfoUtil.getModelName();
                }
                //只有PC客户端版本需要设置自定义key
                registerVerionInfo.cutsomKey = mDevType == WinDeviceType.PC_CLIENT? VersionUtil.CustomerizedKey:string.Empty;

                // The payload is logged only through LogUtil.Base64Log, not as plain JSON.
                logger.Info("handle BS_WS_REGISTER, versionInfos = " + LogUtil.Base64Log(JsonUtil.toJson(registerVerionInfo)));
                // Sent as a real-notification component frame. wsSendMessage adds the two header
                // bytes.
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, JsonUtil.toJson(registerVerionInfo));
            });
        }

        /// <summary>
        /// The frame is forwarded unchanged. isSurv is not used when sending, and the bytes must
        /// already carry their own header.
        /// </summary>
        public void sendSignalMessage(byte[] message, bool isSurv)
        {
            CurHandler.postAction(() =>
            {
                wsSendMessage(message);
            });
        }

        public void sendNotificationAck(string ack)
        {
            CurHandler.postAction(() =>
            {
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, ack);
            });
        }

        /// <summary>
        /// The start parameter is added only until the first successful open, because
        /// onWebSocketOpenedHandle clears mIsFirstConnect at its end. Reconnects therefore omit it.
        /// A null base URI is returned as is.
        /// </summary>
        public override String getConnectUri()
        {
            String uriPath = base.getConnectUri();
            if (uriPath != null)
            {
                if (mIsFirstConnect)
                {
                    uriPath += "&start=true";
                }
            }
            return uriPath;
        }

        /// <summary>
        /// Receives text already decoded from frames after the two header bytes. Echo, bind, debug
        /// and autotest components are accepted and dropped. Unknown codes are logged.
        /// </summary>
        public void onMessage(int component, string message)
        {
            logger.Info("onWSMessage, category(" + component + "), msg:" + LogUtil.Base64Log(message));
            switch (component)
            {
                case WS_MESSAGE_BUSINESS:  
                    mNotificationMgr.handleBusinessNotification(message);
                    break;
                case WS_MESSAGE_REAL_NOTIFICATION:
                    mNotificationMgr.handleRealNotificaton(message);
                    // The acknowledgement reads the notification floor after the handler has run.
                    // For a stored floor of 42 it is {"subtype":"ACK", "floor": 42 }, and it is
                    // queued through sendNotificationAck.
                    String recvedAck = "{\"subtype\":\"ACK\", \"floor\": " + mDbMgr.getNotificationFloor() + " }";
                    sendNotificationAck(recvedAck);
                    break;
                case WS_MESSAGE_CONFERENCR_CONTROL:
                    mConfMgmtNotificationMgr.HandleNotification(message);
                    break;
                case WS_MESSAGE_ECHO:
                    break;
                case WS_MESSAGE_BIND:
                   //接收到的绑定信息返回，未考虑
                    break;
                case WS_MESSAGE_DEBUG:
                    //内部调试使用，未考虑
                    break;
                case WS_MESSAGE_AUTOTEST:
                    //内部调试使用，未考虑
                    break;
                default:
                    logger.Info("ignore message because no message to support code=" + component);
                    break;
            }

        }

        /// <summary>
        /// Null or empty text sends nothing.
        /// </summary>
        private void wsSendMessage(int component, string s)
        {
            if (s == null)
            {
                return;
            }
            int index = -1;
            // Text containing "crypto" anywhere is kept out of the log. Everything else is logged
            // Base64-encoded.
            index = s.IndexOf("crypto");
            if (index < 0)
            {
                logger.Info(string.Format("send message component={0}, content={1}", component, LogUtil.Base64Log(s)));
            }
            byte[] src = Encoding.UTF8.GetBytes(s);
            if (src == null || src.Length == 0)
            {
                return;
            }
            // Frame layout: [component][NO_EXT][UTF-8 bytes]. For example, component 3 with "{}"
            // becomes the four bytes 3, 0, '{', '}'.
            byte[] dst = new byte[src.Length + 2];
            dst[0] = (byte)component;
            dst[1] = NO_EXT;
            System.Array.Copy(src, 0, dst, 2, src.Length);
            Send(dst, 0, dst.Length);
        }

        /// <summary>
        /// Sends raw bytes with no header added. Empty arrays are skipped.
        /// </summary>
        private void wsSendMessage(byte[] byteArray)
        {
            logger.Info(string.Format("====> send signal ByteArray length : {0}", byteArray.Length));
            if (byteArray == null || byteArray.Length == 0)
            {
                return;
            }
            Send(byteArray, 0, byteArray.Length);
        }

        /// <summary>
        /// Searches enabled adapters through the WMI class Win32_NetworkAdapterConfiguration. It
        /// returns the MacAddress of the first adapter whose IPAddress list contains ip exactly, or
        /// an empty string when none matches. Each ManagementObject is disposed after it is
        /// checked.
        /// </summary>
        private string GetMacAddress(string ip)
        {
            using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            using (ManagementObjectCollection moc = mc.GetInstances())
            foreach (ManagementObject mo in moc)
            {
                using (mo)
                if ((bool)mo["IPEnabled"] == true)
                {
                    string[] addresses = (string[])mo["IPAddress"];
                    if (addresses != null)
                    {
                        foreach (string address in addresses)
                        {
                            if (address == ip)
                            {
                                return mo["MacAddress"].ToString();
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        //重载WebSocketBase中的抽象函数
        protected override void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
            string ip = args.LocalIP;

            //PC客户端、SDK、助手和调度台需要登记版本信息
            if (!(mDevType != WinDeviceType.PC_CLIENT && mDevType != WinDeviceType.APPSDK && mDevType != WinDeviceType.PC_ASSISTANT)|| mDevType == WinDeviceType.DISPATCHER_CLIENT)
            {
                RegisterVersionInfo registerVersionInfo = new RegisterVersionInfo();
                // hwVersion is set to empty so that register replaces it with the model name.
                registerVersionInfo.hwVersion = "";
                registerVersionInfo.sysType = GetDevType(mDevType);
                registerVersionInfo.innerIp = ip;
                registerVersionInfo.address = ip;
                register(registerVersionInfo);
            }

            WSConnectionStatus status = new WSConnectionStatus(true, WSError.E_NOERROR, ip);
            mCallbacks.onAccessServerConnChanged(status);  //完成登陆注册的流程， 再通知上层连接成功

            //执行自动化测试程序
            mRestAPI.connectTestRun();

            // Cleared only after registration and the callbacks, so getConnectUri keeps the start
            // flag until an open completes.
            mIsFirstConnect = false;
        }

        /// <summary>
        /// Maps the four registering device types to their sysType names. Any other type gives an
        /// empty string.
        /// </summary>
        private string GetDevType(WinDeviceType devType)
        {
            string devName = string.Empty;

            switch (devType)
            {
                case WinDeviceType.PC_CLIENT:
                    devName = "Windows-Client";
                    break;
                case WinDeviceType.APPSDK:
                    devName = "Windows-SDK";
                    break;
                case WinDeviceType.DISPATCHER_CLIENT:
                    devName = "Windows-Dispatcher";
                    break;
                case WinDeviceType.PC_ASSISTANT:
                    devName = "Windows-Assistant";
                    break;
            }

            return devName;
        }

        /// <summary>
        /// Reports the disconnect code upward with an empty IP.
        /// </summary>
        protected override void onWSDisconnectedHandle(WSError code, string reason)
        {
            WSConnectionStatus status = new WSConnectionStatus(false, code, string.Empty);
            mCallbacks.onAccessServerConnChanged(status);
        }

        /// <summary>
        /// Reads byte 0 as the component and byte 1 as the extension flag. The frame must be at
        /// least two bytes long.
        /// </summary>
        protected override void onWebSocketDataReceived(object sender, MessageEventArgs args)
        {
            byte[] dstBuf = args.RawData;
            int component = dstBuf[0] & 0xFF;
            int dstIndex = dstBuf[1] & 0xFF;
            // Component 225 is treated as signaling, just like WS_MESSAGE_SIGNALING. Both send the
            // whole frame, header included, with the surveillance flag false.
            if (component == 225 || component == WS_MESSAGE_SIGNALING)
            {
                mCallbacks.onAccessServerCallMsgReceived(dstBuf, false);
            }
            else if (component == WS_MESSAGE_SURV)
            {
                mCallbacks.onAccessServerCallMsgReceived(dstBuf, true);
            }
            else
            {
                // Frames with a nonzero extension byte are dropped without logging.
                if (dstIndex == NO_EXT)
                {
                    try
                    {
                        // Decodes from offset 2 to skip the header. A DecoderFallbackException is
                        // only logged, and the frame is dropped.
                        string s = Encoding.UTF8.GetString(dstBuf, 2, dstBuf.Length - 2);
                        onMessage(component, s);
                    }
                    catch (DecoderFallbackException e)
                    {
                        logger.Error("ignore message because unsupported UTF8:", e);
                    }
                }
            }
        }

        /// <summary>
        /// Text frames are not handled. This connection processes only binary data.
        /// </summary>
        protected override void onWebSocketMessageReceived(object sender, MessageEventArgs args)
        {

        }

        protected override void onNetWorkisAvailable()
        {
            mCallbacks.onNetWorkisAvailable();
        }
    }
}
