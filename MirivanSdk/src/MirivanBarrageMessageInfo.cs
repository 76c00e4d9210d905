namespace MIRIVAN
{
public class MirivanBarrageMessageInfo {
    /// <summary>
    /// 房间内发送的弹幕消息内容
    /// </summary>
    public string message;
    /// <summary>
    /// 弹幕消息ID
    /// </summary>
    public string messageId;
    /// <summary>
    /// 弹幕发送时间戳
    /// </summary>
    public ulong sendTime;
    /// <summary>
    /// 发送者的用户信息 <see cref="MirivanUser"/> 
    /// </summary>
    public MirivanUser fromUser;
}
}
