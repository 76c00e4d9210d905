namespace MIRIVAN
{
public class MirivanCustomAudioConfig {
    /// <summary>
    /// 音频源类型
    /// </summary>
    public MirivanAudioSourceType sourceType;
}
}
