/*
 * Modes that the whiteboard's Status setter switches between.
 */
namespace Theme.Controls
{
    public enum WhiteBoardStatus
    {
        None,
        Deleting = 1,
        // 钢笔
        PenDrawing = 10,
        // 文本
        TextBoxDrawing = 20,
    }
}
