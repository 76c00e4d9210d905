namespace MIRIVAN
{
public class MirivanStream {

    /// <summary>
    /// 流发布者的用户信息
    /// </summary>
    public MirivanUser user;
    /// <summary>
    /// 流ID
    /// </summary>
    public string streamId;
    /// <summary>
    /// 额外信息
    /// </summary>
    public string extraInfo;
}
}
