namespace IStreamCommunication
{
    /// <summary>
    /// 设备
    /// </summary>
    public class Device
    {
        /// <summary>
        /// 设备 ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 枚举视频设备名称对应的索引值
        /// </summary>
        public int Index { get; set; } = int.MinValue;
    }
}
