/*
 * Routes JSON notifications from the access server to IAccessMgrCallbacks by their subtype. The
 * constructor fills a table from subtype to handler. Typed handlers turn the content field into
 * the callback's parameter type, handlers without arguments ignore it, and UPLOAD_LOG passes the
 * content's text to the log uploader. Both public entry points parse and dispatch the same way,
 * but only real-time notifications then store their floor value through the database manager.
 * Failures inside dispatch are logged and swallowed rather than passed to the caller.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 接入服务器的业务/实时通知: {"subtype":..., "content":..., "floor":...}, 按 subtype 转给 IAccessMgrCallbacks
    /// </summary>
    class NotificationMgr
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(NotificationMgr).Name);
        /// <summary>
        /// Maps each subtype to its handler and is filled only in the constructor. Each handler
        /// gets the raw content token, which is null when the message has no content field.
        /// </summary>
        private readonly Dictionary<string, Action<JToken>> mActions = new Dictionary<string, Action<JToken>>();
        private readonly IDatabaseMgr mDbMgr;

        public NotificationMgr(RestAPI.RestAPI restAPI, IAccessMgrCallbacks callbacks, LogUploader logMgr, IDatabaseMgr dbMgr)
        {
            mDbMgr = dbMgr;
            // Subtypes that carry a payload go through Add so the content is converted to the
            // callback's parameter type. For example, DELTA_TIME with content 1500 reaches
            // onAccessServerDeltaTimeNotify as 1500L.
            Add<DeviceConfigs>("DEVICE_CONFIG_CHANGED", callbacks.onAccessServerDeviceConfigChangedNotify);
            Add<FeatureProvision>("FEATURE_PROVISION_CHANGED", callbacks.onAccessServerFeatureProvisionChangedNotify);
            Add<CustomedFeatures>("CUSTOMIZED_FEATURES_CHANGED", callbacks.onAccessServerCustomedFeaturesChangedNotify);
            Add<CallUrlInfoResponse>("INVITE_CALL", callbacks.onAccessServerInviteCallNotify);
            Add<CaptionNotify>("CAPTION", callbacks.onAccessServerCaptionNotify);
            Add<InDRCNotify>("IN_DRC", callbacks.onAccessServerInDRCNotify);
            Add<StateReportRequest>("STATE_REPORT", callbacks.onAccessServerStateReport);
            Add<string>("PROFILE_PICTURE_UPDATE", callbacks.onAccessServerUpdateProfilePicture);
            Add<string>("USERINFO_UPDATE", callbacks.onAccessServerUserinfoUpdate);
            Add<string>("UI_STATE", callbacks.onAccessServerUIStateNotify);
            Add<long>("DELTA_TIME", callbacks.onAccessServerDeltaTimeNotify);
            Add<bool>("RECORD_CONTROL", callbacks.onAccessServerRecordControlNotify);
            Add<bool>("CONTENT_CONTROL", callbacks.onAccessServerContentControlNotify);
            // These subtypes carry no payload the client reads, so the content token is ignored.
            mActions["REBOOT"] = c => callbacks.onAccessServerRebootNotify();
            mActions["RECOVERY"] = c => callbacks.onAccessServerRecoveryNotify();
            mActions["UPGRADE"] = c => callbacks.onAccessServerUpgradeNotify();
            mActions["PORT_EXPIRE"] = c => callbacks.onAccessServerPortExpireNotify();
            mActions["HANGUP"] = c => callbacks.onAccessServerHangUp();
            mActions["SWITCH_CAMERA"] = c => callbacks.onAccessServerSwitchCamera();
            mActions["LEAVE_ENTERPRISE"] = c => callbacks.onAccessLeaveEnterprise();
            // Passes the content's text form, or null when the content is absent, with the second
            // argument set to true.
            mActions["UPLOAD_LOG"] = c => logMgr.uploadLog(c?.ToString(), true);
        }

        private void Add<T>(string subtype, Action<T> action)
        {
            // A missing content field yields default(T) (null, 0 or false) without any conversion.
            // Content that cannot be converted to T throws, and dispatch catches and logs that
            // exception.
            mActions[subtype] = content => action(content == null ? default(T) : content.ToObject<T>());
        }

        public void handleBusinessNotification(string message)
        {
            dispatch(message);
        }

        /// <summary>
        /// Dispatches exactly as for business notifications, then stores the message's floor when
        /// it has one. The floor is stored even if no handler matched the subtype, but not when
        /// parsing failed.
        /// </summary>
        public void handleRealNotificaton(string message)
        {
            JObject msg = dispatch(message);
            // msg is null when parsing failed. A message without a floor field leaves floor null,
            // so nothing is stored.
            long? floor = msg?.Value<long?>("floor");
            if (floor.HasValue)
            {
                mDbMgr.updateNotificationFloor(floor.Value);
            }
        }

        private JObject dispatch(string message)
        {
            try
            {
                JObject msg = JObject.Parse(message);
                string subtype = msg.Value<string>("subtype");
                Action<JToken> action;
                // A missing subtype, or one with no registered handler, is only logged. The parsed
                // message is still returned so the caller can read its other fields.
                if (subtype != null && mActions.TryGetValue(subtype, out action))
                {
                    action(msg["content"]);
                }
                else
                {
                    log.Info("unhandled notification: " + subtype);
                }
                return msg;
            }
            catch (Exception e)
            {
                log.Error("handle notification exception: " + e);
                return null;
            }
        }
    }
}
