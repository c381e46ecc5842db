/*
 * Placement of text against existing text; Invalid is -1 and Prepend 0.
 */
namespace MesaUtilities
{
    public enum TextPlacement
    {
        Invalid = -1,
        Prepend,
        Replace,
        Append
    }
}
