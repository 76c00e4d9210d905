namespace IStreamCommunication
{
    /// <summary>
    /// 音视频流
    /// <para>要拉取的流信息</para>
    /// <para>要发布的流信息</para>
    /// </summary>
    public abstract class IStream
    {
        /// <summary>
        /// 流所属用户
        /// </summary>
        public IUser User { get; set; }
        /// <summary>
        /// 流是否正在发布或者拉取中
        /// </summary>
        public bool IsPlaying { get; set; }
        /// <summary>
        /// 共享屏幕
        /// </summary>
        public bool IsSharedScreen { get; set; }
    }
}
