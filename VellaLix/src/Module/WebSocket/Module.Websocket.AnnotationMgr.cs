/*
 * Connects the annotation feature to the whiteboard socket logic inherited from WhiteboardMgr.
 * Annotation state changes from WinXYSDK open a socket to the given URL, with the host part
 * optionally rewritten by mHostUrlPrefix and a uid query added, or close it. The class registers
 * itself as the base's IWhiteboardMgrCallbacks, so each whiteboard event comes back here and is
 * forwarded to the matching IAnnotationMgrCallbacks method. On open it sends a start message with
 * a fixed 1280x720 size.
 */
using System;
using WebSocketSharp;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using log4net;
using VellaLix.Module.RestAPI;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    class AnnotationMgr : WhiteboardMgr, IWhiteboardMgrCallbacks
    {
        private IAnnotationMgrCallbacks mAnnotationCallbacks;

        public AnnotationMgr(RestAPI.RestAPI restAPI, IAnnotationMgrCallbacks callbacks, WinDeviceType winClientType)
            : base(restAPI, null, winClientType, typeof(AnnotationMgr).Name)
        {
            // The base gets null callbacks from the constructor call above. They are replaced with
            // this instance, so base events reach the forwarding methods below.
            mCallbacks = this;
            mAnnotationCallbacks = callbacks;
        }

        /// <summary>
        /// Only a started state in DOING connects. Other states of a started annotation change
        /// nothing. A stop disconnects, reports the close and clears mIsOpenBySelf. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info, bool isOpenBySelf)
        {
            try
            {
                logger.Info(string.Format("onAnnotationStateChanged data: {0},isOpenBySelf:{1}", JsonUtil.toJson(info),isOpenBySelf));
                if (info.isStart)
                {
                    if (info.annotationState == AnnotationStateManaged.DOING)
                    {
                        string url = info.url;
                        
                        if (!string.IsNullOrEmpty(mHostUrlPrefix))
                        {
                            string protocol = url.Substring(0, url.IndexOf("//") + 2);
                            url = protocol + mHostUrlPrefix + url.Substring(url.IndexOf("/", url.IndexOf("//") + 2) + 1);
                        }
                        // The uid is added with "&", so the URL is expected to already have a
                        // query string.
                        var wssUrl = url + "&uid=" + GetCurrentUid();
                        logger.Info("mHostUrlPrefix:" + mHostUrlPrefix);

                        // Skips the connect when the current URI already matches, ignoring case,
                        // so a repeated DOING event does not reopen the socket.
                        if (mUri != null && mUri.AbsoluteUri.Equals(wssUrl, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return;
                        }
                        mIsOpenBySelf = isOpenBySelf;
                        this.connect(new Uri(wssUrl));
                    }
                }
                else
                {
                    disconnect();
                    mAnnotationCallbacks.onAnnotationClosed();
                    mIsOpenBySelf = false;
                }
            }
            catch(Exception e)
            {
                logger.Error("fonAnnotationStateChanged, ex: "+e);
            }
           
        }

        public bool NeedClearLine
        {
            get;
            set;
        }




        /// <summary>
        /// The start message is sent before any clear, so clearAllLines runs against a whiteboard
        /// that has been opened.
        /// </summary>
        protected override void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
            sendProp();
            if (NeedClearLine)
            {
                clearAllLines();
            }
        }

        /// <summary>
        /// Always declares page "wb/0", media 1 and a size of 1280x720.
        /// </summary>
        private void sendProp()
        {
            StartOrStopData data = new StartOrStopData();
            data.InitializeAsStartData("wb/0", 1, "1280x720");
            string message = JsonUtil.toJson(data);
            Send(message);
        }

        /// <summary>
        /// The methods from here on forward base whiteboard events to the annotation callbacks
        /// without changing them.
        /// </summary>
        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
            mAnnotationCallbacks.onAnnotationServerConnChanged(status);
        }

        public void onWhiteboardOpened(int width, int height)
        {
            mAnnotationCallbacks.onAnnotationOpened(width, height);
        }

        public void onWhiteboardClosed()
        {
            mAnnotationCallbacks.onAnnotationClosed();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAnnotationCallbacks.onAnnotationLineDrawed(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            mAnnotationCallbacks.onAnnotationAllLinesCleared();
        }

        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data)
        {
            mAnnotationCallbacks.onAnnotationNotifyLineRecved(data);
        }
    }
}
