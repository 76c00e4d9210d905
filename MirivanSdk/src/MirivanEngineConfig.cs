using System.Collections.Generic;

namespace MIRIVAN
{
public class MirivanEngineConfig {
    /// <summary>
    /// 日志配置信息 <see cref="MirivanLogConfig"/>
    /// </summary>
    public MirivanLogConfig logConfig;
    /// <summary>
    /// 高级引擎配置
    /// <para>
    /// 需要开通高级功能才可使用，请联系ZEGO技术支持
    /// </para>
    /// </summary>
    public Dictionary<string, string> advancedConfig;
}
}
