/*
 * Dispatches conference control messages, which are JSON objects with a key and a value, to
 * callbacks registered per key. Each registration records an Action<T>. On receipt, the key
 * selects the action, the value is converted to the action's parameter type by reflection, and the
 * action is invoked dynamically. ConfMgmtNotification holds the key constants, and UnmuteQuery is
 * the payload for the one registered key.
 */
using System;
using System.Collections.Generic;
using VellaLix.Service.Types;
using log4net;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using Newtonsoft.Json.Linq;
using VellaLix.Module.WebSocket;

namespace VellaLix.Service.WebSocket
{
    internal class ConfMgmtNotificationMgr
    {
        private readonly Dictionary<string, Delegate> mNotificationActions;
        private readonly IAccessMgrCallbacks mAccessMgrCallbacks;
        public ConfMgmtNotificationMgr(IAccessMgrCallbacks accessMgrCallbacks)
        {
            mAccessMgrCallbacks = accessMgrCallbacks;
            mNotificationActions = new Dictionary<string, Delegate>(8);
            RegisterAction();
        }

        /// <summary>
        /// Generic wrapper so every stored delegate has exactly one parameter, which
        /// HandleNotification relies on. Registering the same key twice throws, because
        /// Dictionary.Add rejects duplicates.
        /// </summary>
        private void Add<T>(string key, Action<T> action)
        {
            mNotificationActions.Add(key, action);
        }

        private void RegisterAction()
        {
            Add<UnmuteQuery>(ConfMgmtNotification.KeyUnmuteQuery, mAccessMgrCallbacks.onAccessServerUnmuteQuery);
        }

        public void HandleNotification(string message)
        {
            Log.Info("onConfCtrlMessage, msg: " + message.Base64Log());
            // JObject.Parse throws on text that is not a JSON object, and that exception leaves
            // this method.
            JObject jMsg = JObject.Parse(message);

            string key = jMsg.GetValue("key")?.ToString();
            if (string.IsNullOrEmpty(key))
            {
                Log.Warn("receive message is null or key is empty");
                return;
            } 
            if (mNotificationActions.ContainsKey(key))
            {
                Delegate action = mNotificationActions[key];
                // The value's target type comes from the delegate's single parameter, for example
                // UnmuteQuery for the unmuteQuery key.
                Type t = action.Method.GetParameters()[0].ParameterType;
                object objMsg = JsonUtil.toObject(jMsg.GetValue("value")?.ToString(), t);
                if (objMsg == null)
                {
                    Log.Info("json convert object error");
                }
                // The action runs even when conversion returned null, so callbacks receive null in
                // that case.
                action.DynamicInvoke(objMsg);
            }
            else
            {
                Log.Info("not handle key: " + key);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger("ConfMgmtNotificationMgr");
    }   


    /// <summary>
    /// 会控通知消息类，如配置变更通知，邀请内容消息等。
    /// 非会控的消息放到 NotificationMessage
    /// </summary>
    public class ConfMgmtNotification
    {
        /// 关注、取消关注场地 
        public const string FOCUS_VENUE = "focusVenue";

        public const string KeyUnmuteQuery = "unmuteQuery";

        /// 消息key，标识消息类型
        public string key;

        /// 消息内容对象
        public ConfMgmContent value;

        public ConfMgmtNotification()
        {
        }
    }

    /// 会控消息的内容对象
    public class ConfMgmContent
    {

        public ConfMgmContent()
        {
        }
    }

    public class UnmuteQuery
    {
        public string meetingId;
        public string confUri;
        public string uri;
        public string encryption;
    }
}
