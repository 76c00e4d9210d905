namespace MIRIVAN
{
public class MirivanCDNConfig {
    /// <summary>
    /// 源站地址 http://  or  rtmp://
    /// </summary>
    public string url;

    /// <summary>
    /// 鉴权串
    /// <para>
    /// 没有则置为NULL
    /// 鉴权方式第一种：time_hex_md5, 第二种：txTime
    /// 第一种，得到md5r=md5(key+time), time_hex=time.toString(16)。
    /// 第二种，用UTC时间手动生成一个16进制的过期时间如：64830400，记为seq；使用腾讯云的Token+Stream+seq 通过md5 生成txmd5; 然后人工拼接为： "txSecret="+txmd5+"&txTime="+seq，即获取到权限认证参数
    /// </para>
    /// </summary>
    public string authParam;
}
}
