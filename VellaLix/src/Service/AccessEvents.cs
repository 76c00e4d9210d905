/**
 * @brief This file defines the events and interfaces related with the device access service.
 *        Including websocket events, REST API events and some other local access events.
 */
using System;
using System.Linq;
using System.Net.Sockets;

using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive;

using log4net;

using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.WebSocket;
using VellaLix.Service.Types;


namespace VellaLix.Service
{
    /// <summary>
    /// This class provide a framework that will execute your callback function when an event value was changed.
    /// </summary>
    public class AccessEvents
    {
        #region Access server websocket event
        /// <summary>
        /// <para>When received a signaling message from Access server</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<byte[], bool> OnCallMsgReceived;
        /// <summary>
        /// Raisers such as this one are protected, so only AccessEvents and subclasses like
        /// AccessEventConverter can fire the event. Outside code can only add or remove handlers
        /// with += and -=. The byte array is handed to subscribers as the same reference, not a
        /// copy, so a handler that changes it changes what later handlers and the forwarded
        /// observer see.
        /// </summary>
        protected void CallMsgReceived(byte[] signalingMsg, bool isSurv)
        {
            // The null test skips the call when no handler is subscribed, because invoking an
            // event field with no handlers would throw NullReferenceException. When there are
            // handlers, they run synchronously on the caller's thread in the order they were
            // added. An exception thrown by one handler stops the later ones and propagates back
            // to the caller.
            if (OnCallMsgReceived != null) OnCallMsgReceived(signalingMsg, isSurv);
        }

        /// <summary>
        /// <para>When user's device changed</para>
        /// <para>Such as a new device added or some device deleted</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<DeviceUpdateOp, UserDevice> OnUserDeviceChanged;
        /// <summary>
        /// Both the operation kind and the device are passed through untouched. This class does not
        /// inspect DeviceUpdateOp, so every operation value reaches subscribers by the same path.
        /// </summary>
        protected void UserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            // The same null-guarded pattern is used by every raiser in this class; only the event
            // field and its arguments differ.
            if (OnUserDeviceChanged != null) OnUserDeviceChanged(type, device);
        }

        /// <summary>
        /// <para>When websocket status changed</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<WSConnectionStatus> OnWsConnChanged;
        /// <summary>
        /// Every status the converter receives is raised again here with no filtering, so
        /// subscribers also see repeated or unchanged statuses.
        /// </summary>
        protected void WsConnChanged(WSConnectionStatus status)
        {
            if (OnWsConnChanged != null) OnWsConnChanged(status);
        }

        /// <summary>
        /// <para>When receive a scheduled meeting notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<ScheduleMeetingContent, ScheduledMeetingMsgType> OnScheduleMeetingNotify;
        /// <summary>
        /// The content and its message type travel together, so a handler can branch on
        /// ScheduledMeetingMsgType for the same content object.
        /// </summary>
        protected void ScheduleMeetingNotify(ScheduleMeetingContent content, ScheduledMeetingMsgType type)
        {
            if (OnScheduleMeetingNotify != null) OnScheduleMeetingNotify(content, type);
        }

        /// <summary>
        /// <para>When receive a scheduled event notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<ScheduledEvent, ScheduledEventType> OnScheduleEventNotify;
        /// <summary>
        /// This mirrors the meeting notification above but carries a ScheduledEvent and
        /// ScheduledEventType. Neither argument is checked for null before it is raised.
        /// </summary>
        protected void ScheduleEventNotify(ScheduledEvent scheduledEvent, ScheduledEventType type)
        {
            if (OnScheduleEventNotify != null) OnScheduleEventNotify(scheduledEvent, type);
        }

        /// <summary>
        /// <para>When received device configs changed notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<DeviceConfigs> OnDeviceConfigChangedNotify;
        /// <summary>
        /// The configs object is raised as received; merging it with any earlier configuration is
        /// left to subscribers.
        /// </summary>
        protected void DeviceConfigChangedNotify(DeviceConfigs configs)
        {
            if (OnDeviceConfigChangedNotify != null) OnDeviceConfigChangedNotify(configs);
        }

        /// <summary>
        /// <para>When received feature privision changed notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<FeatureProvision> OnFeatureProvisionChangedNotify;
        /// <summary>
        /// The provision object reaches subscribers unchanged, and a null provision is passed on as
        /// null.
        /// </summary>
        protected void FeatureProvisionChangedNotify(FeatureProvision provision)
        {
            if (OnFeatureProvisionChangedNotify != null) OnFeatureProvisionChangedNotify(provision);
        }

        /// <summary>
        /// <para>When received customed features changed notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<CustomedFeatures> OnCustomedFeaturesChangedNotify;
        /// <summary>
        /// The features object is raised exactly as the converter was given it.
        /// </summary>
        protected void CustomedFeaturesChangedNotify(CustomedFeatures features)
        {
            if (OnCustomedFeaturesChangedNotify != null) OnCustomedFeaturesChangedNotify(features);
        }

        /// <summary>
        /// <para>When received invite call notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<CallUrlInfoResponse> OnInviteCallNotify;
        /// <summary>
        /// The invite payload is the same response type used for call URL information, and it is
        /// passed on whole.
        /// </summary>
        protected void InviteCallNotify(CallUrlInfoResponse info)
        {
            if (OnInviteCallNotify != null) OnInviteCallNotify(info);
        }

        /// <summary>
        /// <para>When received update profile picture notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<String> OnUpdateProfilePicture;
        /// <summary>
        /// The picture location arrives as a plain string and is not checked, so a null or empty
        /// value still reaches subscribers.
        /// </summary>
        protected void UpdateProfilePicture(String pictureUrl)
        {
            if (OnUpdateProfilePicture != null) OnUpdateProfilePicture(pictureUrl);
        }

        /// <summary>
        /// <para>When received reboot notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action OnRebootNotify;
        /// <summary>
        /// Reboot, recovery and upgrade notifications carry no payload, so subscribers learn only
        /// that the message arrived.
        /// </summary>
        protected void RebootNotify()
        {
            if (OnRebootNotify != null) OnRebootNotify();
        }

        /// <summary>
        /// <para>When received recover notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action OnRecoveryNotify;
        protected void RecoveryNotify()
        {
            if (OnRecoveryNotify != null) OnRecoveryNotify();
        }

        /// <summary>
        /// <para>When received upgrade notify message</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action OnUpgradeNotify;
        protected void UpgradeNotify()
        {
            if (OnUpgradeNotify != null) OnUpgradeNotify();
        }

        /// <summary>
        /// From here on the events have no XML summary. This flag is forwarded unchanged, and this
        /// class gives no meaning to true or false.
        /// </summary>
        public event Action<Boolean> OnRecordControlNotify;
        protected void RecordControlNotify(Boolean isStart)
        {
            if (OnRecordControlNotify != null) OnRecordControlNotify(isStart);
        }
        /// <summary>
        /// As with the record control flag, the boolean passes straight through with no state kept
        /// between calls.
        /// </summary>
        public event Action<bool> OnContentControlNotify;
        protected void ContentControlNotify(bool isStart)
        {
            if (OnContentControlNotify != null) OnContentControlNotify(isStart);
        }
        /// <summary>
        /// The caption object is delivered by reference to every subscriber in turn.
        /// </summary>
        public event Action<CaptionNotify> OnCaptionNotify;
        protected void CaptionNotify(CaptionNotify caption)
        {
            if (OnCaptionNotify != null) OnCaptionNotify(caption);
        }
        /// <summary>
        /// The raiser shares its name with its parameter type, so the parameter has a different
        /// name to keep the two apart in the body.
        /// </summary>
        public event Action<InDRCNotify> OnInDRCNotify;
        protected void InDRCNotify(InDRCNotify inDrc)
        {
            if (OnInDRCNotify != null) OnInDRCNotify(inDrc);
        }

        /// <summary>
        /// The 64-bit value is forwarded with no range check and no unit conversion, so zero or
        /// negative values reach subscribers as well.
        /// </summary>
        public event Action<Int64> OnDeltaTimeNotify;
        protected void DeltaTimeNotify(Int64 deltaTime)
        {
            if (OnDeltaTimeNotify != null) OnDeltaTimeNotify(deltaTime);
        }

        /// <summary>
        /// The vote signature object is raised unchanged; pairing it with the per-user variant
        /// below is up to subscribers.
        /// </summary>
        public event Action<ConfMgmtVoteSignature> OnVoteSignature;
        protected void VoteSignature(ConfMgmtVoteSignature signature)
        {
            if (OnVoteSignature != null) OnVoteSignature(signature);
        }

        /// <summary>
        /// The per-user signature has its own event, separate from the overall signature one above.
        /// </summary>
        public event Action<ConfMgmtVoteSignatureUser> OnVoteSignatureUser;
        protected void VoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            if (OnVoteSignatureUser != null) OnVoteSignatureUser(user);
        }

        /// <summary>
        /// The published answer data reaches subscribers as received.
        /// </summary>
        public event Action<ConfMgmtAnswerPublish> OnAnswerPublish;
        protected void AnswerPublish(ConfMgmtAnswerPublish publish)
        {
            if (OnAnswerPublish != null) OnAnswerPublish(publish);
        }

        /// <summary>
        /// This carries no payload; subscribers get only the signal.
        /// </summary>
        public event Action OnCloseAnswerResult;
        protected void CloseAnswerResult()
        {
            if (OnCloseAnswerResult != null) OnCloseAnswerResult();
        }

        /// <summary>
        /// This is a parameterless signal like the reboot and upgrade ones.
        /// </summary>
        public event Action OnHandDownNotify;
        protected void HandDownNotify()
        {
            if (OnHandDownNotify != null) OnHandDownNotify();
        }

        /// <summary>
        /// This is another parameterless signal; it is raised once per callback, with no
        /// de-duplication.
        /// </summary>
        public event Action OnValidateMailSuccessed;
        protected void ValidateMailSuccessed()
        {
            if (OnValidateMailSuccessed != null) OnValidateMailSuccessed();
        }

        /// <summary>
        /// The date stays a string and the day count an int. Neither is parsed or validated here,
        /// so an empty date or a negative count is passed on as is.
        /// </summary>
        public event Action<string, int> OnExpDateInfoUpdate;
        protected void ExpDateInfoUpdate(string expDate, int effectiveDays)
        {
            if (OnExpDateInfoUpdate != null) OnExpDateInfoUpdate(expDate, effectiveDays);
        }

        /// <summary>
        /// The UI state is a raw string, so interpreting its format is left to each subscriber.
        /// </summary>
        public event Action<string> OnUIStateNotify;
        protected void UIStateNotify(string uiState)
        {
            if (OnUIStateNotify != null) OnUIStateNotify(uiState);
        }

        public event Action OnPortExpireNotify;
        protected void PortExpireNotify()
        {
            if (OnPortExpireNotify != null) OnPortExpireNotify();
        }

        /// <summary>
        /// A start flag and an identifier arrive together so that a handler can match a start with
        /// its later stop by id. This class does not track that pairing.
        /// </summary>
        public event Action<bool, string> OnInspection;
        protected void Inspection(bool start, string inSpectionId)
        {
            if (OnInspection != null) OnInspection(start, inSpectionId);
        }

        /// <summary>
        /// This parameterless signal is raised whenever the matching callback is invoked.
        /// </summary>
        public event Action OnHangUp;
        protected void HangUp()
        {
            if (OnHangUp != null) OnHangUp();
        }

        /// <summary>
        /// This is a parameterless signal with no state recorded in this class.
        /// </summary>
        public event Action OnSwitchCamera;
        protected void SwitchCamera()
        {
            if (OnSwitchCamera != null) OnSwitchCamera();
        }

        /// <summary>
        /// The raiser keeps the same spelling as the event and the interface callback it serves.
        /// </summary>
        public event Action OnNetWorkisAvailable;
        protected void NetWorkisAvailable()
        {
            if (OnNetWorkisAvailable != null) OnNetWorkisAvailable();
        }

        /// <summary>
        /// The content is a raw string passed on unparsed.
        /// </summary>
        public event Action<string> OnQueryDomain;
        protected void QueryDomain(string content)
        {
            if (OnQueryDomain != null) OnQueryDomain(content);
        }

        /// <summary>
        /// As with domain queries, the user info stays a string and decoding it is left to
        /// subscribers.
        /// </summary>
        public event Action<string> OnUserinfoUpdate;
        protected void UserinfoUpdate(string content)
        {
            if (OnUserinfoUpdate != null) OnUserinfoUpdate(content);
        }

        /// <summary>
        /// The method and its parameter type share the name LayoutList. C# resolves the parameter
        /// type to the type and calls on this name to the method. TranslationSource, Translator,
        /// TranslationConf and ConfMgmtRename below follow the same pattern.
        /// </summary>
        public event Action<LayoutList> OnLayoutList;
        protected void LayoutList(LayoutList layoutList)
        {
            if (OnLayoutList != null) OnLayoutList(layoutList);
        }

        /// <summary>
        /// The request object is raised unchanged, and any reply to it is left to subscribers.
        /// </summary>
        public event Action<StateReportRequest> OnStateReport;
        protected void StateReport(StateReportRequest request)
        {
            if (OnStateReport != null) OnStateReport(request);
        }

        /// <summary>
        /// The status type comes from the RestAPI module rather than Service.Types.
        /// </summary>
        public event Action<IMStatusInfo> OnIMStatusChanged;
        protected void IMStatusChanged(IMStatusInfo status)
        {
            if (OnIMStatusChanged != null) OnIMStatusChanged(status);
        }

        /// <summary>
        /// The source object is raised as received.
        /// </summary>
        public event Action<TranslationSource> OnTranslationSource;
        protected void TranslationSource(TranslationSource source)
        {
            if (OnTranslationSource != null) OnTranslationSource(source);
        }

        /// <summary>
        /// The translator object is handed on by reference.
        /// </summary>
        public event Action<Translator> OnTranslator;
        protected void Translator(Translator translator)
        {
            if (OnTranslator != null) OnTranslator(translator);
        }

        /// <summary>
        /// The translation conference settings reach subscribers unchanged.
        /// </summary>
        public event Action<TranslationConf> OnTranslationConf;
        protected void TranslationConf(TranslationConf conf)
        {
            if (OnTranslationConf != null) OnTranslationConf(conf);
        }

        /// <summary>
        /// This is a parameterless signal with no arguments to check.
        /// </summary>
        public event Action OnUpdateAggregateInterface;
        protected void UpdateAggregateInterface() 
        {
            if (OnUpdateAggregateInterface != null) OnUpdateAggregateInterface();
        }

        /// <summary>
        /// This is a parameterless signal, like the other no-payload notifications.
        /// </summary>
        public event Action OnAccessLeaveEnterprise;
        protected void AccessLeaveEnterprise()
        {
            if (OnAccessLeaveEnterprise != null) OnAccessLeaveEnterprise();
        }

        /// <summary>
        /// The co-chair info is passed on as received.
        /// </summary>
        public event Action<CoChairInfo> OnAccessServerCoChairInfo;
        protected void AccessServerCoChairInfo(CoChairInfo info)
        {
            if (OnAccessServerCoChairInfo != null) OnAccessServerCoChairInfo(info);
        }

        /// <summary>
        /// The host role value is raised without interpretation.
        /// </summary>
        public event Action<ConfenrenceHostRole> OnAccessServerHostRole;
        protected void AccessServerHostRole(ConfenrenceHostRole hostRole)
        {
            if (OnAccessServerHostRole != null) OnAccessServerHostRole(hostRole);
        }

        /// <summary>
        /// The device list is a single string and is not split here, so subscribers must parse any
        /// separators themselves.
        /// </summary>
        public event Action<string> OnAccessContentSndControlNotify;
        protected void AccessContentSndControlNotify(string deviceList)
        {
            if (OnAccessContentSndControlNotify != null) OnAccessContentSndControlNotify(deviceList);
        }

        /// <summary>
        /// The raiser's name carries an AccessServer prefix that its event OnUnmuteQuery lacks. The
        /// converter must call this name to fire that event.
        /// </summary>
        public event Action<UnmuteQuery> OnUnmuteQuery;
        protected void AccessServerUnmuteQuery(UnmuteQuery query)
        {
            if (OnUnmuteQuery != null) OnUnmuteQuery(query);
        }

        /// <summary>
        /// Here the event and raiser are named ConfMgmtRename, while the interface callback is
        /// onAccessConfMgmtRename.
        /// </summary>
        public event Action<ConfMgmtRename> OnConfMgmtRename;
        protected void ConfMgmtRename(ConfMgmtRename rename)
        {
            if (OnConfMgmtRename != null) OnConfMgmtRename(rename);
        }

        #endregion
    }


    /// <summary>
    /// This class provide a simple way to convert the servce event to C# event.
    /// Then the user can use Lambda expression or delegate to receive it.
    /// </summary>
    public class AccessEventConverter : AccessEvents, IAccessMgrCallbacks
    {
        /// <summary>
        /// This is the single downstream receiver of every callback. Because the field is readonly,
        /// it is set only in a constructor and cannot be swapped afterwards.
        /// </summary>
        private readonly IAccessMgrCallbacks observer;

        /// <summary>
        /// The INemoServiceObserver is stored in an IAccessMgrCallbacks field, which compiles only
        /// because that type converts implicitly to IAccessMgrCallbacks. All forwarding then goes
        /// through the interface members.
        /// </summary>
        public AccessEventConverter(INemoServiceObserver observer)
        {
            this.observer = observer;
        }

        /// <summary>
        /// There is no null check, so a null argument is stored. Each forwarding method would then
        /// throw NullReferenceException after its C# event has already fired.
        /// </summary>
        public AccessEventConverter(IAccessMgrCallbacks callbacks)
        {
            this.observer = callbacks;
        }


        #region Access server websocket event
        /// <summary>
        /// isSurv defaults to false, so a caller that omits it raises the event and forwards with
        /// false.
        /// </summary>
        public void onAccessServerCallMsgReceived(byte[] signalingMsg, bool isSurv = false) 
        { 
            // The local C# event fires before the observer is called in every method of this
            // class. If a subscriber throws, the observer never receives the message.
            CallMsgReceived (signalingMsg, isSurv);
            // The observer receives the same arguments the subscribers saw, including any changes
            // a handler made to the shared byte array.
            observer.onAccessServerCallMsgReceived(signalingMsg, isSurv);
        }

        /// <summary>
        /// The raiser used here is AccessServerUnmuteQuery, which fires OnUnmuteQuery.
        /// </summary>
        public void onAccessServerUnmuteQuery(UnmuteQuery query) 
        { 
            AccessServerUnmuteQuery (query);
            observer.onAccessServerUnmuteQuery(query);
        }

        /// <summary>
        /// Each public method here implements IAccessMgrCallbacks by name and signature, so
        /// renaming one breaks that implementation.
        /// </summary>
        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device) 
        { 
            UserDeviceChanged (type, device);
            observer.onAccessServerUserDeviceChanged(type, device);
        }

        /// <summary>
        /// Status changes reach both the event subscribers and the observer, so the same
        /// notification is handled in two places.
        /// </summary>
        public void onAccessServerConnChanged(WSConnectionStatus status) 
        { 
            WsConnChanged (status);
            observer.onAccessServerConnChanged(status);
        }

        /// <summary>
        /// The same parameter name smContent is reused for the ScheduledEvent in the next method.
        /// </summary>
        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type) 
        { 
            ScheduleMeetingNotify(smContent, type);
            observer.onAccessServerScheduleMeetingNotify(smContent, type);
        }

        public void onAccessServerScheduleEventNotify(ScheduledEvent smContent, ScheduledEventType type) 
        { 
            ScheduleEventNotify(smContent, type);
            observer.onAccessServerScheduleEventNotify(smContent, type);
        }

        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs) 
        { 
            DeviceConfigChangedNotify(configs);
            observer.onAccessServerDeviceConfigChangedNotify(configs);
        }

        public void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision) 
        { 
            FeatureProvisionChangedNotify(provision);
            observer.onAccessServerFeatureProvisionChangedNotify(provision);
        }

        public void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features) 
        { 
            CustomedFeaturesChangedNotify(features);
            observer.onAccessServerCustomedFeaturesChangedNotify(features);
        }

        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo) 
        { 
            InviteCallNotify(callInfo);
            observer.onAccessServerInviteCallNotify(callInfo);
        }

        public void onAccessServerUpdateProfilePicture(String pictureURL) 
        { 
            UpdateProfilePicture(pictureURL);
            observer.onAccessServerUpdateProfilePicture(pictureURL);
        }

        /// <summary>
        /// Parameterless callbacks follow the same two-step order: raise first, then forward.
        /// </summary>
        public void onAccessServerRebootNotify() 
        { 
            RebootNotify();
            observer.onAccessServerRebootNotify();
        }

        public void onAccessServerRecoveryNotify() 
        { 
            RecoveryNotify();
            observer.onAccessServerRecoveryNotify();
        }

        public void onAccessServerUpgradeNotify() 
        { 
            UpgradeNotify();
            observer.onAccessServerUpgradeNotify();
        }

        /// <summary>
        /// Each boolean control callback forwards isStart unchanged to both destinations.
        /// </summary>
        public void onAccessServerRecordControlNotify(bool isStart) { 
            RecordControlNotify(isStart);
            observer.onAccessServerRecordControlNotify(isStart);
        }
        public void onAccessServerContentControlNotify(bool isStart) { 
            ContentControlNotify(isStart);
            observer.onAccessServerContentControlNotify(isStart);
        }
        public void onAccessServerCaptionNotify(CaptionNotify caption) { 
            CaptionNotify(caption);
            observer.onAccessServerCaptionNotify(caption);
        }
        public void onAccessServerInDRCNotify(InDRCNotify inDRC) { 
            InDRCNotify(inDRC);
            observer.onAccessServerInDRCNotify(inDRC);
        }


        /// <summary>
        /// The time value is not adjusted between the event and the observer, so both see the same
        /// number.
        /// </summary>
        public void onAccessServerDeltaTimeNotify(Int64 deltaTime) { 
            DeltaTimeNotify(deltaTime);
            observer.onAccessServerDeltaTimeNotify(deltaTime);
        }

        public void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig) { 
            VoteSignature(votesig);
            observer.onAccessServerVoteSignature(votesig);
        }
        public void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user) { 
            VoteSignatureUser(user);
            observer.onAccessServerVoteSignatureUser(user);
        }
        public void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result) { 
            AnswerPublish(result);
            observer.onAccessServerAnswerPublish(result);
        }
        public void onAccessServerCloseAnswerResult() { 
            CloseAnswerResult();
            observer.onAccessServerCloseAnswerResult();
        }
        public void onAccessServerHandDownNotify() { 
            HandDownNotify();
            observer.onAccessServerHandDownNotify();
        }
        /// <summary>
        /// There is no payload; the callback only signals both destinations.
        /// </summary>
        public void onAccessServerValidateMailSuccessed() { 
            ValidateMailSuccessed();
            observer.onAccessServerValidateMailSuccessed();

        }
        /// <summary>
        /// For example, a date string with effectiveDays set to 30 reaches subscribers and then the
        /// observer with those exact values.
        /// </summary>
        public void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays) { 
            ExpDateInfoUpdate(expDate, effectiveDays);
            observer.onAccessServerExpDateInfoUpdate(expDate, effectiveDays);
        }

        public void onAccessServerUIStateNotify(string uiStateInfo) { 
            UIStateNotify(uiStateInfo);
            observer.onAccessServerUIStateNotify(uiStateInfo);

        }
        public void onAccessServerPortExpireNotify() {
            PortExpireNotify();
            observer.onAccessServerPortExpireNotify();
        }

        /// <summary>
        /// The callback's parameter spelling differs from the raiser's, but the values are passed
        /// positionally, start first and id second.
        /// </summary>
        public void onAccessServerInspection(bool start, string inspectionid) { 
            Inspection(start, inspectionid);
            observer.onAccessServerInspection(start, inspectionid);
        }

        public void onAccessServerHangUp() { 
            HangUp();
            observer.onAccessServerHangUp();
        }

        public void onAccessServerSwitchCamera() { 
            SwitchCamera();
            observer.onAccessServerSwitchCamera();
        }

        /// <summary>
        /// This callback name has no AccessServer prefix, like onIMStatusChanged,
        /// onUpdateAggregateInterface and onAccessLeaveEnterprise below. Each must match its
        /// interface member exactly.
        /// </summary>
        public void onNetWorkisAvailable() { 
            NetWorkisAvailable();
            observer.onNetWorkisAvailable();

        }
        public void onAccessServerQueryDomain(String content) { 
            QueryDomain(content);
            observer.onAccessServerQueryDomain(content);
        }
        public void onAccessServerUserinfoUpdate(String content) { 
            UserinfoUpdate(content);
            observer.onAccessServerUserinfoUpdate(content);
        }
        /// <summary>
        /// The parameter type is written fully qualified, naming the Service.Types LayoutList
        /// explicitly.
        /// </summary>
        public void onAccessServerLayoutList(VellaLix.Service.Types.LayoutList list) { 
            LayoutList(list);
            observer.onAccessServerLayoutList(list);
        }
        public void onAccessServerStateReport(StateReportRequest stateRequest) { 
            StateReport(stateRequest);
            observer.onAccessServerStateReport(stateRequest);
        }
        /// <summary>
        /// The status type is qualified with the RestAPI module namespace.
        /// </summary>
        public void onIMStatusChanged(VellaLix.Module.RestAPI.IMStatusInfo status) { 
            IMStatusChanged(status);
            observer.onIMStatusChanged(status);
        }
        /// <summary>
        /// The translation types are written with their RestAPI namespace, as in the next two
        /// methods.
        /// </summary>
        public void onAccessServerTranslationSource(VellaLix.Module.RestAPI.TranslationSource source) { 
            TranslationSource(source);
            observer.onAccessServerTranslationSource(source);
        }
        public void onAccessServerTranslator(VellaLix.Module.RestAPI.Translator translator) { 
            Translator(translator);
            observer.onAccessServerTranslator(translator);
        }
        public void onAccessServerTranslationConf(VellaLix.Module.RestAPI.TranslationConf conf) { 
            TranslationConf(conf);
            observer.onAccessServerTranslationConf(conf);
        }
        public void onUpdateAggregateInterface() { 
            UpdateAggregateInterface();
            observer.onUpdateAggregateInterface();
        }
        public void onAccessLeaveEnterprise() { 
            AccessLeaveEnterprise();
            observer.onAccessLeaveEnterprise();
        }
        /// <summary>
        /// The co-chair info goes first to OnAccessServerCoChairInfo subscribers, then to the
        /// observer.
        /// </summary>
        public void onAccessServerCoChairInfo(CoChairInfo coChairInfo) { 
            AccessServerCoChairInfo(coChairInfo);
            observer.onAccessServerCoChairInfo(coChairInfo);
        }
        public void onAccessServerHostRole(ConfenrenceHostRole hostRole) { 
            AccessServerHostRole(hostRole);
            observer.onAccessServerHostRole(hostRole);
        }
        /// <summary>
        /// The device list string is forwarded unparsed to both destinations.
        /// </summary>
        public void onAccessContentSndControlNotify(string deviceList) { 
            AccessContentSndControlNotify(deviceList);
            observer.onAccessContentSndControlNotify(deviceList);
        }
        /// <summary>
        /// This is the final callback; it raises OnConfMgmtRename through its raiser before
        /// forwarding.
        /// </summary>
        public void onAccessConfMgmtRename(ConfMgmtRename rename) { 
            ConfMgmtRename(rename);
            observer.onAccessConfMgmtRename(rename);
        }

        #endregion
    }
}
