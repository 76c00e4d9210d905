/*
 * Holds one output stream address, given to the constructor or assigned later.
 */
namespace MIRIVAN
{
public class MirivanMixerOutput {
    /// <summary>
    /// 输出流地址
    /// </summary>
    public string target;

    public MirivanMixerOutput() {
    }

    public MirivanMixerOutput(string target) {
        this.target = target;
    }
}
}
