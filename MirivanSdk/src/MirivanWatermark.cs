namespace MIRIVAN
{
public class MirivanWatermark {
    /// <summary>
    /// 图片URL
    /// <para>
    /// 支持https/http，支持jpeg/png/tga格式
    /// </para>
    /// </summary>
    public string imageUrl;
    /// <summary>
    /// 图片布局（x,y,width,height）
    /// <para>
    /// 坐标(x,y)时相对于每一路输入流图层的水印位置
    /// </para>
    /// </summary>
    public MirivanRect layout;
}
}
