/*
 * Per-user settings record keyed by userId, with a display name and audio and video device IDs,
 * all empty strings by default.
 */
namespace VellaLix.Service.Types
{
    /**
    *   App设置
    */
    public class DBAppSettingsInfo
    {
        public string userId = string.Empty;

        /// <summary>
        /// 会中显示名
        /// </summary>
        public string displayName = string.Empty;//会中显示名

        public string audioInID = string.Empty;

        public string audioOutID = string.Empty;//扬声器ID
        public string videoInID = string.Empty;//摄像头ID
    }
}
