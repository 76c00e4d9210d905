namespace MIRIVAN
{
public class MirivanRoomConfig {
    /// <summary>
    /// 房间最大成员数
    /// <para>
    /// 房间容纳的成员上限，取值需要大于0，如果不设置(传0)或者是设置小于0的值，则系统会设置为默认值，默认值为房间容许进入的最大人数，20W。
    /// </para>
    /// </summary>
    public uint maxMemberCount;

    /// <summary>
    /// 是否开启用户状态回调
    /// <para>
    /// true：开启，进房成功后，远端用户在进入/退出/断线时，本地会收到房间内用户状态更新的回调
    /// false：关闭，进房成功后，收不到远端用户在进入/退出/断线时，房间内用户状态更新的回调，即使重复进房也不会触发
    /// </para>
    /// </summary>
    public bool isUserStatusNotify;

    /// <summary>
    /// 鉴权token
    /// token有效时长目前是30秒。App请求进房成功后，长时间不断网情况下，Token 不会过期。
    /// </summary>
    public string token;

}
}
