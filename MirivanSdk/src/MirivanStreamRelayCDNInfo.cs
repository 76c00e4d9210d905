namespace MIRIVAN
{
public class MirivanStreamRelayCDNInfo {
    /// <summary>
    /// CDN转推地址
    /// </summary>
    public string url;
    /// <summary>
    /// CDN转推状态
    /// </summary>
    public MirivanStreamRelayCdnState cdnState;
    /// <summary>
    /// 状态变更原因
    /// </summary>
    public MirivanStreamRelayCdnUpdateReason updateReason;// 转推状态更新原因
    /// <summary>
    /// 状态更新时间戳
    /// </summary>
    public ulong stateTime;// 转推状态更新时间戳
}
}
