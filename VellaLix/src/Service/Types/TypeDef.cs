/*
 * Declares three enums: device kinds numbered 0 to 6, signed error codes with zero for no error,
 * and surveillance status steps with explicit values from zero to five.
 */
namespace VellaLix.Service.Types
{
    /// <summary>
    /// 设备类型定义
    /// </summary>
    public enum WinDeviceType
    {
        BRUCE,
        MATRIX,
        PC_CLIENT,
        DISPATCHER_CLIENT,
        APPSDK,
        PC_ASSISTANT,
        /// <summary>
        /// Implicit value 6, since members count up from BRUCE at 0.
        /// </summary>
        UNKNOWN
    };

    /// <summary>
    /// 错误码定义
    /// </summary>
    public enum WSError
    {
        E_NOERROR = 0,
        E_INIT = -1,
        E_KEEPALIVE_TIMEOUT = -2,
        E_NO_NEWTWORK = -3,

        E_INVALIDATE_SECURITY_KEY = 1,
        /// <summary>
        /// Implicitly numbered 2, one past the previous member, so it sits between the explicit 1
        /// and 3 without colliding.
        /// </summary>
        E_LOGIN_FROM_OTHER_DEVICE,
        E_LOCKED_DEVICE = 3,

        E_UNKOWN = 99
    };

    public enum SurveillanceStatus
    {
        SURVEILLANCE_STATUS_UNKNOWN = 0,
        SURVEILLANCE_STATUS_CONNECTING = 1,
        SURVEILLANCE_STATUS_CONNECT_FAIL = 2,
        SURVEILLANCE_STATUS_CONNECTED = 3,
        SURVEILLANCE_STATUS_STREAM_REQUESTING = 4,
        SURVEILLANCE_STATUS_STREAM_RECEIVED = 5
    };
}
