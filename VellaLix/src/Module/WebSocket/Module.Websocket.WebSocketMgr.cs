/*
 * A general-purpose WebSocketBase client. It forwards text messages, binary data and
 * connect/disconnect status to IComWebSocketCallbacks. A null callback object is allowed, and then
 * every event is dropped. Exceptions thrown by the receive callbacks are logged and swallowed, so
 * they do not reach the socket's event code.
 */
using System;
using WebSocketSharp;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    public class WebSocketMgr : WebSocketBase
    {
        IComWebSocketCallbacks mCallBacks = null;
        public WebSocketMgr(string name, IComWebSocketCallbacks cb)
            : base(name)
        {
            mCallBacks = cb;
        }

        /// <summary>
        /// Logs the full text before passing it on. Errors from the callback are caught below.
        /// </summary>
        protected override void onWebSocketMessageReceived(object sender, MessageEventArgs args)
        {
            try
            {
                logger.Info("onWebSocketMessageReceived: "+ args.Data);
                if (mCallBacks != null)
                {
                    mCallBacks.onComWebSocketRecvMsg(args.Data);
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Passes the raw bytes unchanged. No header is removed, unlike in the access manager.
        /// </summary>
        protected override void onWebSocketDataReceived(object sender, MessageEventArgs args)
        {
            try
            {
                if (mCallBacks != null)
                {
                    mCallBacks.onComWebSocketRecvData(args.RawData);
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Reports the disconnect with an empty IP. The reason text is not passed on.
        /// </summary>
        protected override void onWSDisconnectedHandle(WSError code, string reason)
        {
            if (mCallBacks != null)
            {
                WSConnectionStatus status = new WSConnectionStatus(false, code, string.Empty);
                mCallBacks.onComWebSocketConnChanged(status);
            }
        }


        /// <summary>
        /// A successful open is reported with WSError.E_NOERROR and the local IP.
        /// </summary>
        protected override void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
            if (mCallBacks != null)
            {
                string ip = args.LocalIP;
                WSConnectionStatus status = new WSConnectionStatus(true, WSError.E_NOERROR, ip);
                mCallBacks.onComWebSocketConnChanged(status);
            }
        }

        /// <summary>
        /// Network-available events are ignored for this client type.
        /// </summary>
        protected override void onNetWorkisAvailable()
        {

        }
    }
}
