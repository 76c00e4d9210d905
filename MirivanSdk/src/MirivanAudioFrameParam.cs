namespace MIRIVAN
{
public class MirivanAudioFrameParam {
    /// <summary>
    /// 声道
    /// </summary>
    public MirivanAudioChannel channel;
    /// <summary>
    /// 采样率
    /// </summary>
    public MirivanAudioSampleRate samplesRate;
}
}
