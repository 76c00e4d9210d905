/*
 * Holds audio encoding settings (bitrate in kbps, channel layout and codec) and fills them from a
 * quality preset; the parameterless constructor uses the standard quality preset.
 */
namespace MIRIVAN
{

public class MirivanAudioConfig {
    /**
     * 音频码率
     * 单位：kbps
     * 格式：int
     * 范围：[16, 64]
     */
    public int bitrate;
    /**
     * 音频声道数
     * 格式：枚举值ZegoAudioChannel
     * 请不要使用int类型转换成ZegoAudioChannel类型，否则会触发异常。
     */
    public MirivanAudioChannel channel;

    /**
     * 音频编解码器 ID
     * 不建议开发者使用此参数，采用默认值 Default 即可。
     */
    public MirivanAudioCodecId audioCodecId;

    /// <summary>
    /// Chains to the preset constructor, so a default instance is 48 kbps mono with the default
    /// codec.
    /// </summary>
    public MirivanAudioConfig() : this(MirivanAudioConfigPreset.StandardQuality) {

    }

    public MirivanAudioConfig(MirivanAudioConfigPreset presetType) {
        audioCodecId = MirivanAudioCodecId.Default;
        // A preset value outside these five cases leaves bitrate at 0 and channel at its enum
        // default, while the codec is still set to Default.
        switch (presetType) {
            case MirivanAudioConfigPreset.BasicQuality:
                bitrate = 16;
                channel = MirivanAudioChannel.Mono;
                break;
            case MirivanAudioConfigPreset.StandardQuality:
                bitrate = 48;
                channel = MirivanAudioChannel.Mono;
                break;
            case MirivanAudioConfigPreset.StandardQualityStereo:
                bitrate = 56;
                channel = MirivanAudioChannel.Stereo;
                break;
            case MirivanAudioConfigPreset.HighQuality:
                bitrate = 128;
                channel = MirivanAudioChannel.Mono;
                break;
            case MirivanAudioConfigPreset.HighQualityStereo:
                bitrate = 192;
                channel = MirivanAudioChannel.Stereo;
                break;
        }
    }
}
}
