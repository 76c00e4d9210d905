namespace LanleNex.ViewModel.AppConfig
{
    /// <summary>
    /// 在 LanleNex.ViewModel 下 AppConfig.Config 指向此处：转到用户配置
    /// </summary>
    public static class Config
    {
        public static bool FirstLoad => LanleNex.AppConfiguration.AppConfig.Config.FirstLoad;

        public static Configuration.Devices Devices => LanleNex.AppConfiguration.AppConfig.Config.Devices;
    }
}
