namespace MIRIVAN
{
public class MirivanCustomVideoCaptureConfig {
    /// <summary>
    /// 视频帧数据类型
    /// <para>
    /// 支持CVPixelBuffer和EncodedFrame
    /// </para>
    /// </summary>
    public MirivanVideoBufferType type;
}
}
