namespace MIRIVAN
{
public class MirivanCustomVideoRenderConfig {

    /// <summary>
    /// 视频数据类型
    /// </summary>
    public MirivanVideoBufferType bufferType;// 视频帧类型，目前指定 CVPixelBuffer

    /// <summary>
    /// 回调的视频帧数据格式系列
    /// <para>
    /// 支持 Android、iOS，Android平台可回调Texture2D、YUV、RGB系列数据格式，iOS平台可回调RGB系列数据格式
    /// </para>
    /// </summary>
    public MirivanCustomVideoRenderSeries frameFormatSeries;// 视频帧数据格式系列

    /// <summary>
    /// 控制本地推流和本地预览是否启动引擎SDK内部渲染
    /// <para>
    /// true：启用内部渲染（即使拉流端设置自定义视频渲染，本地预览和本地推流也会启动引擎内部渲染）;
    /// false：不启用内部渲染（本地预览和本地推流仅回调渲染数据，不启动引擎内部渲染）
    /// </para>
    /// </summary>
    public bool enableEngineRender;// 是否让引擎启动内部渲染，如果设置为 true 则自渲染的同时引擎会渲染出画面；如果设置为 false 则引擎不会渲染画面，想渲染出画面需要自定义渲染 

}

public class MirivanVideoFrameParam {
    /// <summary>
    /// 视频帧裸数据格式
    /// </summary>
    public MirivanVideoFrameFormat format;
    // 描述 data 的每一行的字节长度, 个数为实际个数
    /// <summary>
    /// 设置视频数据每个平面（例如YUV的每个分量）内存对齐的stride
    /// <para>
    /// 数组长度根据实际帧数据格式平面数量而定
    /// </para>
    /// </summary>
    public int[] strides;

    /// <summary>
    /// 视频帧裸数据宽度，单位：像素
    /// </summary>
    public int width;
    /// <summary>
    /// 视频帧裸数据高度，单位：像素
    /// </summary>
    public int height;
    /// <summary>
    /// 视频帧裸数据的旋转角度（逆时针）
    /// <para>
    /// 目前传0
    /// </para>
    /// </summary>
    public int rotation;
}
}
