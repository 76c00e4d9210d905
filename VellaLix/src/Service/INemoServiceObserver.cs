/*
 * Defines the single callback contract that a NemoService observer implements. It inherits the
 * REST, access-server, whiteboard and annotation callback interfaces, and it adds result callbacks
 * for local database queries and for network diagnostics such as the bandwidth test, ping and
 * traceroute. An implementer must supply every method, inherited ones included. The event
 * converters also cast the observer to optional interfaces it may implement.
 */
using System.Collections.Generic;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// NemoService回调通知接口: REST、接入服务器、白板/批注(DrawingBoardEvents按此转换)、本地数据库、网络测试
    /// 通话、媒体、日志上传等事件经 INemoService.WinXYSDKEvents()/NativeMediaEvents()/LogUploadEvents() 订阅
    /// </summary>
    public interface INemoServiceObserver : IRestAPICallBacks, IAccessMgrCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks
    {
        void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> list);
        void onDBGetLoginUserListResult(List<DBLoginUserInfo> list);
        void onDBGetLoginUserResult(DBLoginUserInfo info);
        void onDBScheduleInfoListResult(List<DBScheduleInfo> list);

        void oBwTestResult(BwTestResultManaged result);
        void onPingResult(PingResultManaged result);
        void onDisplay(DisplayManaged display);
        void onTracerouteResult(TracerouteResultManaged result);
        void onPingException(PingExceptionManaged exception);
        void onBwTestException(BwTestExceptionManaged exception);
        void onStatInfo(StateInfoManaged stateInfo);
        void onComplete();
    }
}
