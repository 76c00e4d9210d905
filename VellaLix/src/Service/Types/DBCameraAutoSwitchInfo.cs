namespace VellaLix.Service.Types
{
    public class DBCameraAutoSwitchInfo
    {
        public string mCameraLocation;//可选值："Front", "Rear", "External", "Unknown" or "String:0x0"
        public bool mIsPrimaryCamera; //是否为主相机
        public string mCameraName;
    };
}
