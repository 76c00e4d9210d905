using System;

namespace MIRIVAN
{
public class MirivanDataRecordProgress {
    /// <summary>
    /// 已录制时长，单位：ms
    /// </summary>
    public ulong duration;
    /// <summary>
    /// 已录制文件大小，单位：Byte
    /// </summary>
    public ulong currentFileSize;
}
}
