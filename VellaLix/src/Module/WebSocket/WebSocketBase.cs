/*
 * Manages one WebSocketSharp connection with automatic recovery: connect stores the target and
 * calls wsConnect, which builds a fresh socket, attaches the stored event delegates and starts the
 * 30 s ping timer. Socket events and network-address changes are turned into work passed to
 * CurHandler, and most state changes run inside that work. Every loss of connection goes through
 * handleWSDisconnected, which records the cause and calls scheduleReconnection for only three
 * error codes; the retry delay grows with mRetryCount. mNeedWSRecovery is the gate for all
 * reconnection: connect and a successful open set it, while disconnect, shutdown and the
 * E_INIT/E_NOERROR codes clear it. Derived classes supply the URL, socket setup and the message,
 * open, close and network callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WebSocketSharp;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Subclasses must implement the five abstract callbacks, and they may override getConnectUri
    /// and socketInit.
    /// </summary>
    public abstract class WebSocketBase
    {
        /// <summary>
        /// The logger name is "websocket_" plus the module string that the constructor receives.
        /// </summary>
        protected log4net.ILog logger = null;
        public enum WSState
        {
            WSDisconnected = 0,
            WSConnected = 1,
            WSConnecting = 2,
        }

        public WSState WsState
        {
            get { return mState; }
        }
        
        /// <summary>
        /// Only this class writes the state, and WsState exposes it read-only. A successful Connect
        /// call sets WSConnecting, the posted open work sets WSConnected, and handleWSDisconnected
        /// sets WSDisconnected.
        /// </summary>
        private WSState mState = WSState.WSDisconnected;
        protected Uri mUri;
        /// <summary>
        /// When set, this per-instance handler replaces the shared static one for this object only
        /// (see CurHandler).
        /// </summary>
        protected Handler mDyncHandler = null;
        /// <summary>
        /// One handler is shared by every instance that has no handler of its own. It is created by
        /// the first constructor and released only by ShutDownStaticHandler.
        /// </summary>
        private static Handler mStaticHandler = null;
        /// <summary>
        /// The last disconnect code and message are recorded for the scheduleReconnection log line.
        /// </summary>
        private WSError mLastDisconnectCode = WSError.E_INIT;
        private string mLastDisconnectMessage = string.Empty;
        /// <summary>
        /// This is an index into the getTimeOfDelay table. A successful open or connectNow resets
        /// it to 0, and each delayed retry increments it.
        /// </summary>
        private int mRetryCount = 0;
        /// <summary>
        /// A single delegate instance is kept so that hasAction and removeAction can find the
        /// queued reconnection that postActionDelay added.
        /// </summary>
        private Action mReconnectionAction = null;
        /// <summary>
        /// This is the local IP of the last successful open. checkNetworkAvailable compares it with
        /// current addresses to decide whether the connection must be rebuilt.
        /// </summary>
        private string mLocalAddress = "";
        private List<Dictionary<string, string>> mPhysicalAdapters;
        /// <summary>
        /// When this is false, scheduleReconnection does nothing, so it decides whether a dropped
        /// connection is retried at all.
        /// </summary>
        private bool mNeedWSRecovery = false;

        private WebSocketSharp.WebSocket webSocket = null;
        /// <summary>
        /// Each handler delegate is created once in the constructor so that the same instances can
        /// be added in wsConnect and removed in closeWebSocket.
        /// </summary>
        private EventHandler<MessageEventArgs> mMessageReceivedVH = null;
        private EventHandler<MessageEventArgs> mDataReceivedVH = null;
        private EventHandler mOpenVH = null;
        private EventHandler<ErrorEventArgs> mErrorVH = null;
        private EventHandler<CloseEventArgs> mCloseVH = null;

        private String mProxyHost = null;
        /// <summary>
        /// A port of -1 or an empty host means no proxy is used (see createProxyEndpoint).
        /// </summary>
        private int mProxyPort = -1;
        private int mProxyRecvBufferSize = 1024;

        protected string mHostUrlPrefix = string.Empty;

        private System.Timers.Timer pingTimer;

        public WebSocketBase(string module)
        {
            logger = log4net.LogManager.GetLogger("websocket_" + module);
            mProxyHost = string.Empty;
            mProxyPort = -1;
            mProxyRecvBufferSize = 1024;

            // The handler is created lazily, so every later instance reuses the first handler
            // until ShutDownStaticHandler clears it.
            if (mStaticHandler == null)
            {
                mStaticHandler = new Handler("WebsocketHandlerThread");
            }
            mReconnectionAction = new Action(wsConnect);
            // This subscribes to a static system event. shutdown removes the subscription, and
            // without that call the instance stays registered.
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(onNetworkAddressChanged);
            // The open event carries no local details, so it is wrapped in OpenEventArgs built
            // from the socket's URL before it reaches onWebSocketOpened.
            mOpenVH = (s, e) => onWebSocketOpened(s, new OpenEventArgs(webSocket?.Url));
            mErrorVH = new EventHandler<ErrorEventArgs>(onWebSocketError);
            mCloseVH = new EventHandler<CloseEventArgs>(onWebSocketClosed);
            mDataReceivedVH = new EventHandler<MessageEventArgs>(onWebSocketDataReceived);
            mMessageReceivedVH = new EventHandler<MessageEventArgs>(onWebSocketMessageReceived);
        }

        #region connect & disconnect
        
        /// <summary>
        /// After this runs, CurHandler returns null for any instance without its own handler, so
        /// call it only once those instances are no longer used.
        /// </summary>
        public static void ShutDownStaticHandler()
        {
            if (mStaticHandler != null)
            {
                mStaticHandler.shutdown();
                mStaticHandler = null;
            }
        }


        protected Handler CurHandler
        {
            get { return mDyncHandler == null ? mStaticHandler : mDyncHandler; }
        }
        public void connect(Uri uri)
        {
            if (uri == null) return;

            logger.Info("connect to " + LogUtil.Base64Log(uri.ToString()));

            // The target and the recovery flag are set in the posted work, in the same place where
            // wsConnect reads them. A null uri returns earlier and changes nothing.
            CurHandler.postAction(() =>
            {
                mUri = uri;
                mNeedWSRecovery = true;
                wsConnect();

            });
        }

        public void disconnect()
        {
            
            logger.Info("disconnect to " + LogUtil.Base64Log((mUri == null ? null : mUri.ToString())));
            CurHandler.postAction(() =>
            {
                // Clearing mUri makes the base getConnectUri return null, so any reconnection
                // still queued returns without opening a socket.
                mUri = null;
                mRetryCount = 0;
                mNeedWSRecovery = false;
                // E_INIT makes handleWSDisconnected clear recovery again and skip rescheduling.
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
        }

        private void closeWebSocket()
        {
            if (webSocket != null)
            {
                // Handlers are detached before Close, so this deliberate close never reaches
                // onWebSocketClosed. Otherwise it would be reported as E_UNKOWN and would schedule
                // a reconnection.
                webSocket.OnOpen -= mOpenVH;
                webSocket.OnError -= mErrorVH;
                webSocket.OnClose -= mCloseVH;
                webSocket.OnMessage -= mMessageReceivedVH;
                webSocket.OnMessage -= mDataReceivedVH;

                webSocket.Close(CloseStatusCode.Normal, "EOF");
                webSocket = null;
            }
        }
        /// <summary>
        /// Shutdown 后无法再次使用本实例
        /// </summary>
        public void shutdown()
        {
            // Recovery is cleared first, so neither the disconnect below nor a late socket event
            // schedules another connection.
            mNeedWSRecovery = false;
            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(onNetworkAddressChanged);
            CurHandler.sendAction(() =>
            {
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
            // Only the per-instance handler is shut down here. The shared static handler stays
            // alive for the other instances.
            if (mDyncHandler != null)
            {
                mDyncHandler.shutdown();
                mDyncHandler = null;
            }


        }
        #endregion

        #region WebSocket Websocket Connect Handler  and Event



        /// <summary>
        /// This hook is called after the event handlers are attached and before Connect, so derived
        /// classes can add headers or options to the new socket.
        /// </summary>
        protected virtual void socketInit(WebSocketSharp.WebSocket socket)
        {
        }

        /// <summary>
        /// retun a new connect uri, in order to refresh the url.
        /// </summary>
        /// <returns></returns>
        public virtual string getConnectUri()
        {
            // Returning null makes wsConnect stop without touching the current socket.
            if (mUri == null)
            {
                return null;
            }
            else
                return mUri.ToString();
        }
        /// <summary>
        /// Connect to the websocket using the returned url from getConnectUri.
        /// </summary>
        private void wsConnect()
        {
            // Any reconnection still queued is dropped first, so one connection attempt does not
            // trigger a second one right after it.
            CurHandler.removeAction(mReconnectionAction);
            string uri = getConnectUri();
            if (uri == null)
            {
                return;
            }

            // The previous socket is closed and detached before it is replaced, so its events
            // cannot affect the new connection's state.
            closeWebSocket();

            logger.Info("websocket connect : " + LogUtil.Base64Log(uri));
            webSocket = new WebSocketSharp.WebSocket(uri);
            if (uri.StartsWith("wss:"))
            {
                logger.Info("wss set tls version");
                // TLS 1.1 and 1.2 are enabled when both system checks pass; otherwise only TLS 1.0
                // is enabled.
                if (SysInfoUtil.IsSupportTls12() && SysInfoUtil.IsRequestReturnSupportTls2)
                {
                    logger.Info("wss set tls version 1.1 | 1.2");
                    webSocket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls11;
                }
                else
                {
                    logger.Info("wss set tls version 1.0");
                    webSocket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls; // TLS 1.0
                }
            }

            // The ping timer is replaced for every new socket. The old timer is stopped and
            // disposed inside InitPingTimer.
            InitPingTimer();// init



            
            
            EndPoint proxyEndpoint = createProxyEndpoint();
            if (proxyEndpoint != null)
            {
                webSocket.SetProxy(string.Format("http://{0}:{1}", mProxyHost, mProxyPort),null,null);
            }


            webSocket.OnOpen += (mOpenVH);
            webSocket.OnError += (mErrorVH);
            webSocket.OnClose += (mCloseVH);
            webSocket.OnMessage += (mMessageReceivedVH);
            webSocket.OnMessage += (mDataReceivedVH);
            socketInit(webSocket);

            // mState becomes WSConnecting only if Connect returns without an exception. When it
            // throws, the error is logged, the state stays as it was, and no reconnection is
            // scheduled here.
            try
            {
                webSocket.Connect();
                mState = WSState.WSConnecting;
            }
            catch (Exception e)
            {
                logger.Error("fail to connect " + e.Message, e);
            }

        }

        private void InitPingTimer()
        {
            logger.Info("InitPingTimer");
            StopAutoPing();
            double kInterval = 30000;

            // Enabled is true at creation, so the timer runs at once with a 30000 ms period and
            // repeats because AutoReset is true.
            pingTimer = new System.Timers.Timer { Interval = kInterval, AutoReset = true, Enabled=true };
            
            pingTimer.Elapsed += new System.Timers.ElapsedEventHandler(onPingTimerElapsed);
        }

        private void StartAutoPing()
        {
            logger.Info("StartAutoPing");
            // This reads webSocket directly, so it expects wsConnect to have created the socket
            // and the timer already.
            if (!webSocket.IsAlive)
            {
                logger.Error("start ping failure: ws is not connected");
                return;
            }
            pingTimer.Start();
        }

        private void StopAutoPing()
        {
            logger.Info("StopAutoPing");
            // Both calls are null-conditional, so this is a no-op before the first InitPingTimer.
            pingTimer?.Stop();
            pingTimer?.Dispose();
        }

        public void setWebProxy(string host, int port, int recvBufferSize)
        {
            CurHandler.postAction(() =>
            {
                if (host == null)
                {
                    host = string.Empty;
                }
                logger.Info("setWebProxy " + host + " " + port + " recv buffer size " + recvBufferSize);
                // Nothing happens unless the host, port or buffer size differs, so repeated calls
                // with the same settings never drop the connection.
                if (!host.Equals(mProxyHost) || (port != mProxyPort) || (recvBufferSize != mProxyRecvBufferSize))
                {
                    logger.Info("web socket proxy changed old " + this.mProxyHost + " " + this.mProxyPort + " " + mProxyRecvBufferSize);
                    mProxyHost = host;
                    mProxyPort = port;
                    mProxyRecvBufferSize = recvBufferSize;
                    // The E_NOERROR disconnect clears mNeedWSRecovery, so the previous value is
                    // saved and restored. After the reconnect, later drops are retried only if
                    // they would have been retried before.
                    bool needRecovery = mNeedWSRecovery;
                    wsDisconnect(WSError.E_NOERROR, "proxy changed");
                    mNeedWSRecovery = needRecovery;
                    // This runs even when the socket was already disconnected. It does nothing
                    // when getConnectUri returns null.
                    wsConnect();
                }
            });
        }

        private EndPoint createProxyEndpoint()
        {
            EndPoint proxyEndpoint = null;
            // A port of -1 or an empty host means no proxy and gives null.
            if (mProxyPort == -1 || (mProxyHost.Length == 0))
            {
                return proxyEndpoint;
            }
            try
            {
                // An IP literal becomes an IPEndPoint. Any other host makes Parse throw and falls
                // through to a DnsEndPoint.
                proxyEndpoint = new IPEndPoint(IPAddress.Parse(mProxyHost), mProxyPort);
                logger.Info("create ip ep");
            }
            catch (Exception)
            {
                try
                {
                    proxyEndpoint = new DnsEndPoint(mProxyHost, mProxyPort);
                    logger.Info("create dns ep");
                }
                catch (Exception)
                {
                    // If both constructors throw, for example for port 70000, which is out of
                    // range, the result is null and wsConnect sets no proxy.
                    proxyEndpoint = null;
                }
            }
            return proxyEndpoint;
        }

        #endregion WebSocket Connect Handler

        #region Monitor Network Change

        /// <summary>
        /// 通过Id获取连接信息，判断是否包含"PnPInstanceId"键可以判断是否Physical网卡
        /// 参考：http://technet.microsoft.com/sometimesitsthebasics/archive/2006/02/09/use-c-to-find-physical-network-card-mac-address-and-connection-status.aspx
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool isPhysicalNetworkAdapter(string id)
        {
            // The adapter id is inserted into the registry path of that adapter's Connection
            // subkey.
            string connectionKeyName = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + id + "\\Connection";
            try
            {
                string strPnpInstanceId = SysInfoUtil.GetRegistryValue(connectionKeyName, "PnPInstanceId");

                // An adapter counts as physical when its PnPInstanceId does not start with ROOT\.
                // Any exception while reading it yields false.
                return !strPnpInstanceId.StartsWith(@"ROOT\");
            }
            catch (Exception)
            {
                //ignore
            }

            return false;
        }

        private void updatePhysicalAdapters()
        {
            // The list is rebuilt from scratch on every call. Each entry is a dictionary with
            // "GUID" and "Description" keys.
            mPhysicalAdapters = new List<Dictionary<string, string>>();
            // The WMI query excludes adapters whose manufacturer is Microsoft and those whose
            // PNPDeviceID starts with ROOT\.
            var query = new System.Management.SelectQuery("SELECT * \r\n" +
                                     "                                     FROM   Win32_NetworkAdapter \r\n" +
                                     "                                     WHERE  Manufacturer != 'Microsoft' \r\n" +
                                     "                                            AND NOT PNPDeviceID LIKE 'ROOT\\\\%'");
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher(query))
                using (var items = searcher.Get())
                foreach (System.Management.ManagementBaseObject item in items)
                {
                    var adapter = new Dictionary<string, string>();
                    adapter["GUID"] = item["GUID"] as string;
                    adapter["Description"] = item["Description"] as string;
                    mPhysicalAdapters.Add(adapter);
                }
            }
            catch (Exception e)
            {
                logger.Error("failed to query Win32_NetworkAdapter" + e.StackTrace);
                logger.Warn("failed to use WMI, clear and try to use NetworkInterface");
                // If WMI fails, entries added before the failure are dropped, and the list is
                // rebuilt from NetworkInterface using the same exclusions plus the registry check.
                mPhysicalAdapters.Clear();

                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.Description.StartsWith("Microsoft"))
                        continue;

                    // Loopback and tunnel interfaces are skipped before the registry lookup.
                    if (NetworkInterfaceType.Loopback == adapter.NetworkInterfaceType ||
                        NetworkInterfaceType.Tunnel == adapter.NetworkInterfaceType)
                        continue;

                    if (isPhysicalNetworkAdapter(adapter.Id))
                    {
                        var physicalAdapter = new Dictionary<string, string>();
                        physicalAdapter["GUID"] = adapter.Id;
                        physicalAdapter["Description"] = adapter.Description;
                        mPhysicalAdapters.Add(physicalAdapter);
                    }
                }
            }
            finally
            {
                // The list is logged in finally, so it appears whichever branch filled it.
                logger.Info("PhysicalAdapters:" + JsonUtil.toJson(mPhysicalAdapters));
            }
        }
        private void onNetworkAddressChanged(object sender, EventArgs e)
        {
            // The address-change event is raised by the system, so the handling is passed to
            // CurHandler and runs with the other state changes.
            CurHandler.postAction(handleNetworkAddressChanged);
        }

        /// <summary>
        /// This matches a NetworkInterface.Id against the GUIDs stored by updatePhysicalAdapters.
        /// It returns false before the first update.
        /// </summary>
        private bool isPhysicalAdapter(string id)
        {
            if (mPhysicalAdapters == null) return false;

            foreach (var adapter in mPhysicalAdapters)
            {
                if (adapter["GUID"] == id)
                    return true;
            }
            return false;
        }

        private void checkNetworkAvailable(ref bool available, ref bool needReconnect)
        {
            // The defaults assume no usable network and a required reconnect. The loop below can
            // only set available to true and needReconnect to false.
            needReconnect = true;
            available = false;
            // The adapter list is refreshed on every check, so isPhysicalAdapter below sees the
            // current hardware.
            updatePhysicalAdapters();
            
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only adapters that are up and are neither loopback nor tunnel are considered.
                if(!(adapter.OperationalStatus == OperationalStatus.Up &&
                    adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback) ||
                    adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;
                // Adapters whose description contains either of these two strings are ignored
                // entirely.
                if (adapter.Description.Contains("TP-LINK Wireless USB Adapter") ||
                    adapter.Description.Contains("Realtek 8811CU Wireless LAN 802.11ac USB NIC"))
                    continue;
                bool isPhysical = isPhysicalAdapter(adapter.Id);
                foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork || ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        // Only a physical adapter with an IPv4 or IPv6 unicast address makes the
                        // network available.
                        if (isPhysical)
                        {
                            available = true;
                        }
                        string ipAddress = ip.Address.ToString();
                        // Any eligible adapter, physical or not, that still holds the address of
                        // the last open clears needReconnect.
                        if (ipAddress == mLocalAddress)
                        {
                            needReconnect = false;
                        }
                        logger.Info("NetworkChanged: available address:" + ip.Address);
                    }
                }
            }
        }

        /// <summary>
        /// This closes the socket and then reports the disconnect directly. The close event was
        /// detached, so this is the only path that reports it.
        /// </summary>
        private void wsDisconnect(WSError code, String reason)
        {
            logger.Info("wsDisconnect " + webSocket);
            closeWebSocket();
            handleWSDisconnected(code,reason);

        }
        private void handleNetworkAddressChanged()
        {
            bool needReconnect = true;
            bool networkAvailable = false;
            checkNetworkAvailable(ref networkAvailable, ref needReconnect);
            logger.Info(string.Format("NetworkChanged:handleNetworkAddressChanged,networkAvailable:{0} ,needReconnect:{1}", networkAvailable, needReconnect));

            // If there is no network, or the last local address is gone, the socket is torn down
            // with E_NO_NEWTWORK. handleWSDisconnected may already schedule a retry from that
            // code.
            if (!networkAvailable || needReconnect)
            {
                //! 强断
                logger.Info("handleNetworkAddressChangedCallback: Network changed, reconnect websocket");
                wsDisconnect(WSError.E_NO_NEWTWORK, "network disconnected.");
                // The state is always WSDisconnected after wsDisconnect, so an available network
                // triggers an immediate (1000 ms) retry. scheduleReconnection skips it if one is
                // already queued.
                if ((networkAvailable && needReconnect) && (mState == WSState.WSDisconnected))//! 切换可用
                {
                    scheduleReconnection(true);
                }
            }
            else if (networkAvailable)
            {
                if (mState == WSState.WSDisconnected)
                {
                    // Recovery is forced on here. If disconnect cleared mUri, the later wsConnect
                    // still returns at once with the base getConnectUri.
                    mNeedWSRecovery = true;
                    scheduleReconnection(true);
                }
            }
            if (networkAvailable)
            {
                // The subclass callback is posted as separate work, so it runs after this handler
                // finishes, not in the middle of it.
                CurHandler.postAction(new Action(() =>
                {
                    onNetWorkisAvailable();
                }));
            }
        }
        #endregion

        #region Websocket  Event Handler
        protected abstract void onWebSocketMessageReceived(object sender, MessageEventArgs args);
        protected abstract void onWebSocketDataReceived(object sender, MessageEventArgs args);
        protected abstract void onWSDisconnectedHandle(WSError code, String reason);
        protected abstract void onWebSocketOpenedHandle(Object sender, OpenEventArgs args);
        protected abstract void onNetWorkisAvailable();
        /// <summary>
        /// The lock serializes disconnect bookkeeping between work posted to the handler and the
        /// direct call from wsDisconnect.
        /// </summary>
        private object disconnectLock = new object();

        private void onWebSocketOpened(Object sender, OpenEventArgs args)
        {
            if (EventArgs.Empty != args && args != null)
            {
                string localIP = args.LocalIP;
                logger.Info("websocket connected with ip " + localIP);

                // Pinging starts on the event's thread, before the posted work confirms that the
                // socket is still alive.
                StartAutoPing();// start auto ping after init

                CurHandler.postAction(new Action(() =>
                {
                    // By the time this work runs, the socket may have been replaced or closed, so
                    // the open is ignored if it is not live.
                    if (webSocket == null || !webSocket.IsAlive)
                    {
                        logger.Error("web socket is not existed or not opened.");
                        return;
                    }
                    //增加了网络变化的监听，没必要在这里再检测ip的变化了
                    mLocalAddress = localIP;
                    // A successful open resets the backoff, so the next unexpected drop starts
                    // again from the shortest delay.
                    mRetryCount = 0;
                    CurHandler.removeAction(wsConnect);
                    mState = WSState.WSConnected;
                    mNeedWSRecovery = true;
                    onWebSocketOpenedHandle(sender, args);
                }));
            }
        }

        private void onWebSocketError(object sender, ErrorEventArgs args)
        {
            logger.Error("onWebSocketError with exception ", args.Exception);
            CurHandler.postAction(new Action(() =>
            {
                // Errors always map to E_UNKOWN, which is one of the codes that schedules a
                // reconnection.
                handleWSDisconnected(WSError.E_UNKOWN, "Websocket exception");
            }));
        }
        
        private void handleWSDisconnected(WSError code, String reason)
        {
            lock (disconnectLock)
            {
                logger.Info("onDisconnect, code =" + code + "message = " + reason);
                // The previous state is captured before it is overwritten. Only a drop from
                // WSConnected reconnects immediately.
                WSState oldState = mState;
                this.mState = WSState.WSDisconnected;
                mLastDisconnectCode = code;
                mLastDisconnectMessage = reason;

                switch (code)
                {
                    case WSError.E_NOERROR:
                    case WSError.E_INIT:
                        // A deliberate stop or proxy change disables recovery, so
                        // scheduleReconnection below, if reached, does nothing.
                        mNeedWSRecovery = false;
                        break;
                    default:
                        break;
                }
                // Only unknown, keepalive-timeout and no-network codes reconnect. Security-key,
                // other-device and locked-device codes leave the connection down.
                if (WSError.E_UNKOWN == code || WSError.E_KEEPALIVE_TIMEOUT == code || WSError.E_NO_NEWTWORK == code)
                {
                    scheduleReconnection(oldState == WebSocketBase.WSState.WSConnected);
                }

                onWSDisconnectedHandle(code, reason);
            }
        }
        private long getTimeOfDelay(int retryCount)
        {
            // These are delays in seconds by retry index, for example index 0 gives 1000 ms and
            // index 2 gives 5000 ms. Negative values are treated as index 0, and any index of 5 or
            // more gives 20000 ms.
            int[] delays = new int[] { 1, 3, 5, 9, 15 };
            if (retryCount < 0) retryCount = 0;
            if (retryCount > (delays.Length - 1)) return 20000; //20s
            return delays[retryCount] * 1000;
        }
        private void scheduleReconnection(bool connectNow)
        {
            // A reconnection already queued is left as it is, so repeated disconnect reports never
            // stack several attempts.
            bool reconnectionInQue = CurHandler.hasAction(mReconnectionAction);
            logger.Info("scheduleReconnection: mNeedWSRecovery: " + mNeedWSRecovery +
                                        ", reconnectionInQue: " + reconnectionInQue +
                                        ", mLastDisconnectCode: " + mLastDisconnectCode +
                                        ", mState: " + mState);
            if (mNeedWSRecovery && !reconnectionInQue)
            {
                if (connectNow)
                {
                    // An immediate retry resets the count to 0, which gives 1000 ms. A delayed
                    // retry increments first, so the first delayed attempt uses index 1, which
                    // gives 3000 ms.
                    mRetryCount = 0;
                }
                else
                {
                    mRetryCount++;
                }
                long delay = getTimeOfDelay(mRetryCount);
                logger.Info("delay " + delay + "ms to retry connect websocket");
                CurHandler.postActionDelay(mReconnectionAction, delay);
            }

        }

        private void onWebSocketClosed(Object sender, CloseEventArgs args)
        {

            // Any close without a recognised code stays E_UNKOWN, which leads to a reconnection
            // attempt.
            WSError wscode = WSError.E_UNKOWN;
            string reason = "unknown";
            
            // Pinging stops at once on the event's thread, before the disconnect is handled
            // through CurHandler.
            StopAutoPing();// stop first

            if (EventArgs.Empty != args && args != null)
            {
                reason = args.Reason;
                logger.Info("websocket Closed  code " + args.Code + " reason " + reason);
                // The server close codes are mapped to specific errors here, and those errors are
                // excluded from automatic reconnection.
                if (args.Code == 4003 || args.Code == 4004)
                {
                    logger.Info("WS INVALID SEC KEY received!");
                    wscode = WSError.E_INVALIDATE_SECURITY_KEY;
                }
                else if (args.Code == 4001 || args.Code == 4006 || args.Code == 4000)
                {
                    logger.Info("LOGIN FROM OTHER DEVICE received!");
                    wscode = WSError.E_LOGIN_FROM_OTHER_DEVICE;
                }
                else if (args.Code == 4010)
                {
                    logger.Info("E_LOCKED_DEVICE!!!");
                    wscode = WSError.E_LOCKED_DEVICE;
                }
            }
            CurHandler.postAction(new Action(() =>
            {
                handleWSDisconnected(wscode, reason);
            }));
        }



        #endregion Websocket  Event Handler

        #region send data
        public void Send(string msg)
        {
            // The whole message text is written to the Info log.
            logger.Info(string.Format("sendMessage: {0},mstate:{1}", msg, mState));
            // When there is no socket, the message is dropped without an error.
            webSocket?.Send(msg);
        }

        public void Send(byte[] data, int offset, int length)
        {
            if (webSocket != null)
            {
                // The requested slice is copied. If offset plus length goes past the end, the copy
                // is shorter, and null data throws.
                byte[] b2 = data.Skip(offset).Take(length).ToArray();
                webSocket.Send(b2);
                logger.Debug(string.Format("websocket senddata length {0}", length));
            }
        }
        #endregion

        public void ReconnectWsNow()
        {
            logger.Info("ReconnectWsNow");
            // This runs on the caller's thread rather than through CurHandler. It only queues a
            // 1000 ms retry when recovery is enabled and no retry is already queued.
            scheduleReconnection(true);
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so this reads webSocket outside the handler.
        /// </summary>
        private void onPingTimerElapsed(object s, System.Timers.ElapsedEventArgs e)//定时器 触发的事件  发送ping
        {
            logger.Info("send ping");
            webSocket?.Ping();

            // The timer stops itself once the socket is gone or not alive. The next wsConnect
            // creates a new timer.
            if (webSocket == null || !webSocket.IsAlive)
            {
                pingTimer?.Stop();
            }
        }
    }
}
