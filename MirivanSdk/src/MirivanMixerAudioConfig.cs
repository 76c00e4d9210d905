namespace MIRIVAN
{
public class MirivanMixerAudioConfig {
    /// <summary>
    /// 音频码率
    /// 单位：kbps
    /// 格式：int
    /// 区间：[32, 192]
    /// 不传返回错误码：-1001
    /// </summary>
    public int bitrate;// 音频码率, [32, 192], 单位 kbps
    /// <summary>
    /// 音频声道数
    /// 格式：枚举值ZegoAudioChannel
    /// </summary>
    public MirivanAudioChannel channel;
    /// <summary>
    /// 音频编解码器 ID
    /// 不建议开发者使用此参数，采用默认值 Default 即可。
    /// </summary>
    public MirivanAudioCodecId audioCodecId;

    public MirivanMixerAudioConfig() {
        bitrate = 48;
        channel = MirivanAudioChannel.Mono;
        audioCodecId = MirivanAudioCodecId.Default;
    }
}
}
