/*
 * Save modes with Invalid at -1, so Save is 0.
 */
namespace MesaUtilities
{
    public enum SaveType
    {
        Invalid = -1,
        Save,
        SaveAs,
        EditProperties
    }
}
