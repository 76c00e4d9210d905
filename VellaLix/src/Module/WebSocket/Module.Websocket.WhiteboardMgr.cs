/*
 * Connects to the whiteboard server over a WebSocket while a meeting whiteboard is active, and
 * translates between its JSON messages and IWhiteboardMgrCallbacks. onWhiteboardStateChanged
 * drives the connection. A start state builds the server URI, optionally swaps its host for the
 * configured prefix, appends the current user id, and connects unless already on that URI. A stop
 * state disconnects and reports closure. Outgoing methods send drawing, clear and acknowledgement
 * commands as JSON text, and incoming text frames are routed by their type field to the matching
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WebSocketSharp;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 白板websocket: 会中白板开始后连接白板服务器, 收发画线/清屏消息
    /// </summary>
    public class WhiteboardMgr : WebSocketBase
    {
        protected IWhiteboardMgrCallbacks mCallbacks;
        /// <summary>
        /// Records whether the local user started the whiteboard. It is set on each new connection
        /// and cleared on stop.
        /// </summary>
        protected bool mIsOpenBySelf = false;
        private readonly RestAPI.RestAPI mRestAPI;

        public WhiteboardMgr(RestAPI.RestAPI restAPI, IWhiteboardMgrCallbacks callbacks, WinDeviceType winClientType, string module)
            : base(string.IsNullOrEmpty(module) ? typeof(WhiteboardMgr).Name : module)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
        }

        /// <summary>
        /// The prefix replaces the host and its following slash in the server URL during
        /// onWhiteboardStateChanged. A null or empty prefix keeps the URL as given.
        /// </summary>
        public void setHostUrlPrefix(string prefix)
        {
            mHostUrlPrefix = prefix;
        }

        protected string GetCurrentUid()
        {
            // Yields an empty string when there is no login data or profile, and the uid parameter
            // is then appended with no value.
            return mRestAPI?.loginData?.userProfile?.id.ToString() ?? string.Empty;
        }

        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info, bool isOpenBySelf)
        {
            logger.Info(string.Format("onWhiteboardStateChanged data: {0},isOpenBySelf:{1}", JsonUtil.toJson(info), isOpenBySelf));
            if (info.isStart)
            {
                string url = info.url;
                if (!string.IsNullOrEmpty(mHostUrlPrefix))
                {
                    string protocol = url.Substring(0, url.IndexOf("//") + 2);
                    url = protocol + mHostUrlPrefix + url.Substring(url.IndexOf("/", url.IndexOf("//") + 2) + 1);
                }
                // The uid is joined with '&', so the server URL is expected to already contain a
                // query string.
                Uri wssUri = new Uri(url + "&uid=" + GetCurrentUid());
                // A repeated start for the URI already in use is ignored. No reconnect happens,
                // and mIsOpenBySelf keeps its earlier value.
                if (mUri != null && mUri.Equals(wssUri))
                {
                    return;
                }
                mIsOpenBySelf = isOpenBySelf;
                connect(wssUri);
            }
            else
            {
                // Closure is reported to the callbacks directly, without waiting for a stop
                // message from the server.
                disconnect();
                mCallbacks.onWhiteboardClosed();
                mIsOpenBySelf = false;
            }
        }

        public void getExistingLines()
        {
            StartOrStopData data = new StartOrStopData();
            // Requests the current board by sending a start command for page wb/0. Any reply is
            // handled in onWebSocketMessageReceived.
            data.InitializeAsStartData("wb/0", 0);
            Send(JsonUtil.toJson(data));
        }

        public void startDrawing(string color, int width, List<Point> pointList, string cid)
        {
            // The first batch of a stroke carries its colour and width and is not marked complete.
            Send(new DrawLineRequestData(pointList, false, color, width, cid).ToJsonString());
        }

        public void continueDrawing(List<Point> pointList, bool isComplete, string cid)
        {
            // Later batches of the same stroke, matched by cid, send an empty colour and width 0,
            // and set isComplete on the last batch.
            Send(new DrawLineRequestData(pointList, isComplete, "", 0, cid).ToJsonString());
        }

        public void clearAllLines()
        {
            // Produces {"type":3}, because the clear command needs no other field.
            Send("{\"type\":" + (int)WhiteboardCommandType.CLEAR_ALL + "}");
        }

        public void notifyAnnotationRecved(string cid)
        {
            Send(JsonUtil.toJson(new NotifyRecvedCommandMetaData { type = (int)WhiteboardCommandType.NOTIFY_RECVED, cid = cid }));
        }

        protected override void onWebSocketMessageReceived(object sender, MessageEventArgs args)
        {
            // Only text frames carry whiteboard commands; any other frame is dropped.
            if (!args.IsText) return;
            string msg = args.Data;
            int width, height;
            // UNKNOWN, UNDO and ATTENTION have no case here, so such messages raise no callback.
            switch (WhiteboardJsonDataHelper.ParseCommandType(msg))
            {
                case WhiteboardCommandType.START_OR_STOP:
                    StartOrStopData startOrStop = WhiteboardJsonDataHelper.ConverterToStartOrStopData(msg);
                    // A start-or-stop message that fails to parse is treated as a stop and reports
                    // closure.
                    if (startOrStop != null && startOrStop.IsStart())
                    {
                        startOrStop.GetSize(out width, out height);
                        mCallbacks.onWhiteboardOpened(width, height);
                    }
                    else
                    {
                        mCallbacks.onWhiteboardClosed();
                    }
                    break;
                case WhiteboardCommandType.PAGE_LIST:
                    // A page list also reports the board as opened, using the size it carries,
                    // just as a start message does.
                    PageListData pages = (PageListData)JsonUtil.toObject(msg, typeof(PageListData));
                    if (pages != null)
                    {
                        pages.GetSize(out width, out height);
                        mCallbacks.onWhiteboardOpened(width, height);
                    }
                    break;
                case WhiteboardCommandType.DRAW_LINE:
                    DrawLineResponseData line = (DrawLineResponseData)JsonUtil.toObject(msg, typeof(DrawLineResponseData));
                    // Line messages without a point list are dropped.
                    if (line != null && line.p != null)
                    {
                        mCallbacks.onWhiteboardLineDrawed(line);
                    }
                    break;
                case WhiteboardCommandType.CLEAR_ALL:
                    mCallbacks.onWhiteboardAllLinesCleared();
                    break;
                case WhiteboardCommandType.NOTIFY_RECVED:
                    NotifyRecvedCommandMetaData notify = (NotifyRecvedCommandMetaData)JsonUtil.toObject(msg, typeof(NotifyRecvedCommandMetaData));
                    if (notify != null)
                    {
                        mCallbacks.onWhiteboardNotifyRecved(notify);
                    }
                    break;
            }
        }

        protected override void onWebSocketDataReceived(object sender, MessageEventArgs args)
        {
        }

        protected override void onWSDisconnectedHandle(WSError code, string reason)
        {
            // The reason text is not forwarded. The status carries the error code and an empty
            // local address.
            mCallbacks.onWhiteboardServerConnChanged(new WSConnectionStatus(false, code, string.Empty));
        }

        protected override void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
            // The local IP comes from OpenEventArgs and is empty when the address could not be
            // found.
            mCallbacks.onWhiteboardServerConnChanged(new WSConnectionStatus(true, WSError.E_NOERROR, args.LocalIP));
        }

        protected override void onNetWorkisAvailable()
        {
        }
    }
}
