namespace IStreamCommunication.ScreenCapture
{
    /// <summary>
    /// 屏幕捕获类型
    /// </summary>
    public enum ScreenType
    {
        Window,     // 窗口
        Screen,     // 屏幕
        Regional    // 区域
    }
}
