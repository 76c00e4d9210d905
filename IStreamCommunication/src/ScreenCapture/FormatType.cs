namespace IStreamCommunication.ScreenCapture
{
    public enum FormatType
    {
        YU12,
        YV12,
        NV12,//Y + UV 间隔
        NV21,
    }
}
