/*
 * Groups the CDN settings and the video layer choice for playing a stream.
 */
namespace MIRIVAN
{
public class MirivanPlayerConfig {
    /// <summary>
    /// CDN配置
    /// </summary>
    public MirivanCDNConfig cDNConfig;

    public MirivanPlayerVideoLayer videoLayer;
}
}
