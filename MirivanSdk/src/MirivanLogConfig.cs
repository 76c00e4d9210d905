namespace MIRIVAN
{
public class MirivanLogConfig {
    /// <summary>
    /// 日志文件存储路径
    /// <para>
    /// 日志文件位置，如果为NULL，则存储到默认路径。
    /// iOS/macOS设置方法：以iOS为例，完整路径类似于 NSHomeDirectory() + "/Documents/zegologs/"。
    /// Android 设置方法：以Android为例，完整路径类似于 getExternalFilesDir("").getPath() + "/zegologs/"。
    /// Windows 设置方法：以Windows为例，完整路径类似于"D:\\MirivanLogs\\"。
    /// </para>
    /// </summary>
    public string logPath;

    public ulong logSize;
}
}
