namespace MIRIVAN
{
public class MirivanPlayStreamQuality {


    /// <summary>
    /// 音视频接收帧率
    /// </summary>
    public double videoRecvFps;
    /// <summary>
    /// 视频平滑帧率
    /// </summary>
    public double videoDejitterFps;
    /// <summary>
    /// 视频解码帧率
    /// </summary>
    public double videoDecodeFps;
    /// <summary>
    /// 视频渲染帧率
    /// </summary>
    public double videoRenderFps;
    /// <summary>
    /// 视频下行速度(kbps)
    /// </summary>
    public double videoKbps;
    /// <summary>
    /// 1s时间的内,720ms以上的卡顿时长，单位是ms
    /// </summary>
    public double videoBreakRate;//1s内的
    /// <summary>
    /// 音频接收帧率
    /// </summary>
    public double audioRecvFps;
    /// <summary>
    /// 音频平滑帧率
    /// </summary>
    public double audioDejitterFps;
    /// <summary>
    /// 音频解码帧率
    /// </summary>
    public double audioDecodeFps;
    /// <summary>
    /// 音频渲染帧率
    /// </summary>
    public double audioRenderFps;
    /// <summary>
    /// 音频下行速度(kbps)
    /// </summary>
    public double audioKbps;
    /// <summary>
    /// 1s时间内,720ms以上的卡顿时长，单位是ms
    /// </summary>
    public double audioBreakRate;
    /// <summary>
    /// 从拉流端到ZEGO服务器的网络延迟
    /// </summary>
    public int rtt;
    /// <summary>
    /// 从拉流端到ZEGO服务器的丢包率
    /// </summary>
    public double packetLostRate;
    /// <summary>
    /// 推流端到拉流端延迟
    /// </summary>
    public int peerToPeerDelay;
    /// <summary>
    /// P2P丢包率
    /// <para>
    /// rtt、packetLostRate 指拉流端到ZEGO服务器的网络情况
    /// </para>
    /// </summary>
    public double peerToPeerPacketLostRate;
    /// <summary>
    /// 拉流质量
    /// <para>
    /// 0优，1良，2中，3差
    /// 网络状况良好且引擎播放流畅时，值为0。
    /// </para>
    /// </summary>
    public MirivanStreamQuality level;
    /// <summary>
    /// 端到端延迟
    /// </summary>
    public int delay;
    /// <summary>
    /// 音视频时间戳差
    /// </summary>
    public int avTimestampDiff;//delay difference between timeStamps
    /// <summary>
    /// 是否硬解
    /// </summary>
    public bool isHardwareDecode;
    /// <summary>
    /// 视频 codec
    /// </summary>
    public MirivanVideoCodecId videoCodecId;
    /// <summary>
    /// 收到的总流量(byte)
    /// </summary>
    public double totalRecvBytes;
    /// <summary>
    /// 收到的音频流流量(byte)
    /// </summary>
    public double audioRecvBytes;
    /// <summary>
    /// 收到的视频流流量(byte)
    /// </summary>
    public double videoRecvBytes;
}
}
