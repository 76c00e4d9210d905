/*
 * Declares the contracts between the WebSocket managers and the rest of the client. These are
 * callback interfaces for the access server, the whiteboard, annotation and a general-purpose
 * socket, plus the connection status passed to each of them, the registration payload for the
 * access server, and the whiteboard command codes. NotificationMgr binds many IAccessMgrCallbacks
 * methods to notification subtypes. WhiteboardMgr raises IWhiteboardMgrCallbacks and decodes
 * incoming messages by WhiteboardCommandType.
 */
using System;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 接入服务器(推送)的回调
    /// </summary>
    public interface IAccessMgrCallbacks
    {
        void onAccessServerCallMsgReceived(byte[] signalingMsg, bool isSurv = false);
        void onAccessServerUnmuteQuery(UnmuteQuery query);
        void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device);
        void onAccessServerConnChanged(WSConnectionStatus status);
        void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);
        void onAccessServerScheduleEventNotify(ScheduledEvent smContent, ScheduledEventType type);
        /// <summary>
        /// NotificationMgr calls this with the content of a DEVICE_CONFIG_CHANGED notification
        /// deserialized into DeviceConfigs. The other typed notify methods it binds follow the same
        /// pattern with their own subtype.
        /// </summary>
        void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs);
        void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision);
        void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features);
        void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo);
        /// <summary>
        /// Receives the PROFILE_PICTURE_UPDATE content as a string, or null when the content is
        /// absent.
        /// </summary>
        void onAccessServerUpdateProfilePicture(String pictureURL);
        void onAccessServerRebootNotify();
        void onAccessServerRecoveryNotify();
        void onAccessServerUpgradeNotify();
        /// <summary>
        /// isStart is the boolean content of RECORD_CONTROL, and CONTENT_CONTROL is handled the
        /// same way below. A notification without content arrives as false.
        /// </summary>
        void onAccessServerRecordControlNotify(bool isStart);
        void onAccessServerContentControlNotify(bool isStart);
        void onAccessServerCaptionNotify(CaptionNotify caption);
        void onAccessServerInDRCNotify(InDRCNotify inDRC);
        /// <summary>
        /// deltaTime is the DELTA_TIME content converted to a 64-bit integer. Missing content gives
        /// 0.
        /// </summary>
        void onAccessServerDeltaTimeNotify(Int64 deltaTime);
        void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig);
        void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user);
        void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result);
        void onAccessServerCloseAnswerResult();
        void onAccessServerHandDownNotify();
        void onAccessServerValidateMailSuccessed();
        void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays);
        void onAccessServerUIStateNotify(string uiStateInfo);
        void onAccessServerPortExpireNotify();
        void onAccessServerInspection(bool start, string inspectionid);
        void onAccessServerHangUp();
        void onAccessServerSwitchCamera();
        void onNetWorkisAvailable();
        void onAccessServerQueryDomain(String content);
        void onAccessServerUserinfoUpdate(String content);
        void onAccessServerLayoutList(VellaLix.Service.Types.LayoutList list);
        void onAccessServerStateReport(StateReportRequest stateRequest);
        void onIMStatusChanged(VellaLix.Module.RestAPI.IMStatusInfo status);
        void onAccessServerTranslationSource(VellaLix.Module.RestAPI.TranslationSource source);
        void onAccessServerTranslator(VellaLix.Module.RestAPI.Translator translator);
        void onAccessServerTranslationConf(VellaLix.Module.RestAPI.TranslationConf conf);
        void onUpdateAggregateInterface();
        void onAccessLeaveEnterprise();
        void onAccessServerCoChairInfo(CoChairInfo coChairInfo);
        void onAccessServerHostRole(ConfenrenceHostRole hostRole);
        void onAccessContentSndControlNotify(string deviceList);
        void onAccessConfMgmtRename(ConfMgmtRename rename);
    }

    public interface IWhiteboardMgrCallbacks
    {
        /// <summary>
        /// WhiteboardMgr raises this with connected true and the local IP when the socket opens. It
        /// raises it with connected false and the error code when the socket drops.
        /// </summary>
        void onWhiteboardServerConnChanged(WSConnectionStatus status);
        /// <summary>
        /// Raised both for a start command and for a page list, with the board size taken from the
        /// message.
        /// </summary>
        void onWhiteboardOpened(int width, int height);
        /// <summary>
        /// Raised when the local state stops the whiteboard, and when the server sends a stop or an
        /// unparseable start-or-stop message.
        /// </summary>
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
        void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data);
    }

    public interface IAnnotationMgrCallbacks
    {
        void onAnnotationServerConnChanged(WSConnectionStatus status);
        void onAnnotationOpened(int width, int height);
        void onAnnotationClosed();
        void onAnnotationLineDrawed(DrawLineResponseData data);
        void onAnnotationAllLinesCleared();
        void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data);
    }

    public interface IComWebSocketCallbacks
    {
        void onComWebSocketConnChanged(WSConnectionStatus status);
        void onComWebSocketRecvMsg(string msg);
        void onComWebSocketRecvData(byte[] data);
    }

    /// <summary>
    /// Holds plain public fields. WhiteboardMgr leaves localIp empty on disconnect and when the
    /// address could not be found.
    /// </summary>
    public class WSConnectionStatus
    {
        public bool connected;
        public WSError code;
        public string localIp;

        public WSConnectionStatus(bool connected, WSError code, string localIp)
        {
            this.connected = connected;
            this.code = code;
            this.localIp = localIp;
        }
    }

    /// <summary>
    /// 向接入服务器登记的版本信息
    /// </summary>
    public class RegisterVersionInfo
    {
        /// <summary>
        /// subtype defaults to BS_WS_REGISTER and hwVersion defaults to empty rather than null, so
        /// both carry a value unless they are reassigned.
        /// </summary>
        public string subtype = "BS_WS_REGISTER";
        public string version;
        public long floor;
        public string osVersion;
        public string hwVersion = string.Empty;
        public string sysType;
        public string appType;
        public string innerIp;
        public string address;
        public string macAddress;
        public double latitude;
        public double longitude;
        public int lastDisconnectCode;
        public string lastDisconnectMessage;
        public string cutsomKey;
    }

    /// <summary>
    /// 白板消息类型(消息中的 type 字段)
    /// </summary>
    public enum WhiteboardCommandType
    {
        /// <summary>
        /// UNKNOWN lies outside the codes used in messages. The other values are the numbers sent
        /// in the type field; for example, CLEAR_ALL is sent as 3.
        /// </summary>
        UNKNOWN = -1,
        START_OR_STOP = 0,
        DRAW_LINE = 1,
        PAGE_LIST = 2,
        CLEAR_ALL = 3,
        /// <summary>
        /// UNDO and ATTENTION have no case in WhiteboardMgr's message switch, so messages with
        /// these types raise no callback.
        /// </summary>
        UNDO = 4,
        ATTENTION = 5,
        NOTIFY_RECVED = 6
    }
}
