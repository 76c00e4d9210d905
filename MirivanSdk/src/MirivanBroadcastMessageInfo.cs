namespace MIRIVAN
{
public class MirivanBroadcastMessageInfo {

    /// <summary>
    /// 房间内发送的广播消息内容
    /// </summary>
    public string message;
    /// <summary>
    /// 广播消息ID
    /// </summary>
    public ulong messageId;
    /// <summary>
    /// 广播发送时间戳
    /// </summary>
    public ulong sendTime;
    /// <summary>
    /// 发送者的用户信息 <see cref="MirivanUser"/>
    /// </summary>
    public MirivanUser fromUser;
}
}
