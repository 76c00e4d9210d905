/*
 * Owns one TCP client socket: it connects synchronously or asynchronously, sends raw unframed
 * bytes and tears the socket down. Both connect methods do nothing when already connected to the
 * same endpoint. Otherwise they dispose any old socket, record IP, Port and AutoConnect, and build
 * a fresh IPv4 stream socket. The recorded endpoint and flag outlive a failed connect, so
 * subclasses can use them for reconnecting and for loops.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;

namespace IMSocket
{
    /// <summary>
    /// 客户端Socket通讯连接类，与业务隔离
    /// </summary>
    public class TCPInterSocket : System.IDisposable
    {
        /// <summary>
        /// Last endpoint passed to a connect call. It is recorded before connecting, so it stays
        /// set even when the connect fails.
        /// </summary>
        protected string IP { get; set; }
        protected int Port { get; set; }
        /// <summary>
        /// True from the start of a connect attempt until Dispose; subclass loops run while it
        /// holds.
        /// </summary>
        protected bool AutoConnect { get; set; }

        /// <summary>
        /// Null before the first connect and after Dispose.
        /// </summary>
        protected Socket Client { get; set; }

        public TCPInterSocket()
        {
        }

        /// <summary>
        /// 连接Socket
        /// </summary>
        /// <returns>是否正常连接</returns>
        public virtual bool Connect(string ip, int port)
        {
            // Rejects an empty ip or non-positive port without touching any state.
            if (string.IsNullOrEmpty(ip) || port <= 0)
                return false;

            //如果Socket服务地址不变，且Socket处于成功连接状态，返回成功
            if (ip.Equals(IP) && port.Equals(Port) && Client != null && Client.Connected)
                return true;

            CommonUtility.LogUtility.Debug("开始连接Socket");
            try
            {
                //先清理Socket
                if (Client != null)
                {
                    // Dispose also sets AutoConnect false, which is set back to true just below.
                    this.Dispose();
                }

                IP = ip;
                Port = port;
                AutoConnect = true;

                // IPAddress.Parse accepts only address literals, so a host name throws and is
                // caught, returning false. SendTimeout of 1000 ms applies to synchronous sends.
                Client = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    SendTimeout = 1000
                };
                Client.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                //返回Socket状态
                return Client.Connected;
            }
            catch (Exception ex)
            {
                CommonUtility.LogUtility.Error("Socket连接异常", ex);
                return false;
            }
        }

        /// <summary>
        /// 异步连接Socket
        /// </summary>
        protected virtual void ConnectAsync(string ip, int port, Action<object, System.Net.Sockets.SocketAsyncEventArgs> asyncConnected)
        {
            if (string.IsNullOrEmpty(ip) || port <= 0)
                return;

            //如果Socket服务地址不变，且Socket处于成功连接状态，返回成功
            if (ip.Equals(IP) && port.Equals(Port) && Client != null && Client.Connected)
                return;

            CommonUtility.LogUtility.Debug("开始异步连接Socket");
            try
            {
                //先清理Socket
                if (Client != null)
                {
                    this.Dispose();
                }

                IP = ip;
                Port = port;
                AutoConnect = true;

                Client = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    SendTimeout = 1000
                };

                System.Net.Sockets.SocketAsyncEventArgs connectArgs = new System.Net.Sockets.SocketAsyncEventArgs();
                connectArgs.Completed += new EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(asyncConnected);
                connectArgs.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
                // ConnectAsync returns false when it completes synchronously, and then Completed
                // does not fire, so the callback is called directly with Client as sender.
                if (!Client.ConnectAsync(connectArgs))
                    asyncConnected(Client, connectArgs);
            }
            catch (Exception ex)
            {
                CommonUtility.LogUtility.Error("Socket连接异常", ex);
            }
        }


        /// <summary>
        /// 发送消息
        /// </summary>
        public virtual void Send(string message, System.Text.Encoding encoding = null)
        {
            if (encoding == null)
                encoding = System.Text.Encoding.UTF8;
            if (Client != null && Client.Connected)
            {
                byte[] data = encoding.GetBytes(message);
                // Sends the raw bytes with no framing; subclasses that need framing override this
                // method.
                Client.BeginSend(data, 0, data.Length, SocketFlags.None, out SocketError errorCode, new AsyncCallback(SendCallback), null);
                if (errorCode != SocketError.Success && errorCode != SocketError.IOPending)
                    CommonUtility.LogUtility.Error("Socket Send Error", new SocketException((int)errorCode));
            }
        }

        /// <summary>
        /// Socket发送回调
        /// </summary>
        protected virtual void SendCallback(IAsyncResult result)
        {
            try
            {
                // The out overload reports failures through errorCode instead of throwing.
                Client.EndSend(result, out SocketError errorCode);
                if (errorCode != SocketError.Success)
                    CommonUtility.LogUtility.Error("Socket SendCallback Error", new SocketException((int)errorCode));
            }
            catch (Exception ex)
            {
                CommonUtility.LogUtility.Error("Socket SendCallback Error", ex);
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public virtual async void Dispose()
        {
            // Cleared first so subclass loops that check AutoConnect stop.
            AutoConnect = false;

            CommonUtility.LogUtility.Debug("TCPInterSocket.Dispose:清理Socket");
            if (Client != null)
            {
                if (Client.Connected)
                    Client.Close();
                Client.Dispose();
                Client = null;
                System.GC.Collect();
                // Dispose is async void, so callers continue before this delay ends.
                await Task.Delay(10);
            }
        }
    }
}
