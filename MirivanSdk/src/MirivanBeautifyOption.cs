namespace MIRIVAN
{
public class MirivanBeautifyOption {
    /// <summary>
    /// 磨皮程度
    /// <para>
    /// 取值范围[0,inf]。默认为0，关闭磨皮。1-9越磨皮，10-12为强力磨皮
    /// </para>
    /// </summary>
    public double polishStep;
    /// <summary>
    /// 美白程度
    /// <para>
    /// 取值范围[0,inf]。默认为0，关闭美白。
    /// </para>
    /// </summary>
    public double whitenFactor;
    /// <summary>
    /// 锐化程度
    /// <para>
    /// 取值范围[0,inf]。默认为0，不锐化。
    /// </para>
    /// </summary>
    public double sharpenFactor;
}
}
