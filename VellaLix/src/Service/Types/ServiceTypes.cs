/*
 * Data types for call and video configuration, surveillance layout results and change
 * notifications, several of them empty placeholders for JSON exchanged with WinXYSDK.
 */
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class AppVideoParam
    {
        public int MaxTxFrameRate;
        public int MaxRxFrameRate;
        public string MaxTxResolution = string.Empty;
        public string MaxRxResolution = string.Empty;
        public bool EnableThumb360p;
        /// <summary>
        /// New instances default to the "1+N" layout, an empty encoder group list and a
        /// MaxBandwidth of 8192000.
        /// </summary>
        public string layoutMode = "1+N";
        public List<string> EncoderGroupsPVTX = new List<string>();
        public long MaxBandwidth = 8192000;
    }

    /// <summary>
    /// 以下为以JSON形式交给/取自 WinXYSDK 的呼叫参数
    /// </summary>
    public class MakeCallInfo
    {
        public int call_index;
        public string local_type;
    }
    public class AcceptCallInfo { }
    public class AddOtherCalleeInfo { }
    public class CancelAddCallee { }
    public class Information { }
    public class StatisticsInfo { }
    public class LayoutList { }

    public class ScreenCountCofig
    {
        public int screenNum;
    }

    public class SurResp
    {
        public List<SurRespItemModel> layoutList = new List<SurRespItemModel>();
    }

    public class SurRespItemModel
    {
        public string dataSourceID;
        public SurveillanceStatus status;
        public long viewHandler;
    }

    /// <summary>
    /// ADD, UPDATE and DELETE take the implicit values 0, 1 and 2, here and in the two enums below,
    /// so numeric casts between them line up.
    /// </summary>
    public enum DeviceUpdateOp
    {
        ADD,
        UPDATE,
        DELETE
    }

    public enum ScheduledEventType
    {
        ADD,
        UPDATE,
        DELETE
    }

    public enum ScheduledMeetingMsgType
    {
        ADD,
        UPDATE,
        DELETE
    }
}
