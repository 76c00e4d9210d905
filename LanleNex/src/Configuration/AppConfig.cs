/*
 * User settings saved as XML by BaseConfiguration. The initializers supply defaults that remain
 * when the saved file lacks an element.
 */
namespace LanleNex.Configuration
{
    /// <summary>
    /// 用户配置
    /// </summary>
    public class AppConfig
    {
        public bool FirstLoad { get; set; } = true;
        public bool RememberPassword { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Starts non-null, so callers can set device ids without creating it.
        /// </summary>
        public Devices Devices { get; set; } = new Devices();
    }

    public class Devices
    {
        /// <summary>
        /// An empty string means no device is chosen; Bootstrapper clears ids that are not among
        /// the detected devices.
        /// </summary>
        public string Camera { get; set; }
        public string Speaker { get; set; }
        public string Microphone { get; set; }
        public bool Filpping { get; set; }
        public bool HardwareAcceleration { get; set; } = true;
    }
}
