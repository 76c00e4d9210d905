namespace LanleNex.Configuration.AppConfiguration
{
    /// <summary>
    /// 用户配置（与 LanleNex.AppConfiguration.AppConfig 共用同一份 Config）
    /// </summary>
    public class AppConfig : BaseConfiguration<LanleNex.Configuration.AppConfig>
    {
    }
}
