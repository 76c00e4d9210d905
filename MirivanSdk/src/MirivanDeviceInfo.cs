namespace MIRIVAN
{
public class MirivanDeviceInfo {
    /// <summary>
    /// 设备ID
    /// iOS端可以在设置选择通信设备时根据设备ID和设备名进行区别
    /// </summary>
    public string deviceId;
    /// <summary>
    /// 设备名
    /// </summary>
    public string deviceName;
}
}
