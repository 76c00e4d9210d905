namespace MIRIVAN
{
public class MirivanDataRecordConfig {
    /// <summary>
    /// 录制文件输出路径，完整的文件路径，包括文件后缀，文件后缀需与录制格式对应，如aac录制格式对应后缀名.aac 
    /// </summary>
    public string filePath;
    /// <summary>
    /// 录制格式
    /// <para>
    /// 可以选择mp4/flv/聚合格式(MIRIVAN_DATA_RECORD_TYPE_VIDEO|MIRIVAN_DATA_RECORD_TYPE_AUDIO)/aac
    /// </para>
    /// </summary>
    public MirivanDataRecordType recordType;
}
}
