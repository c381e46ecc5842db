/*
 * Actions on related objects, Add at 0 through Relate at 6; the upper-case and other names below
 * equal these values.
 */
namespace MesaUtilities
{
    public enum RelatedObjectAction
    {
        Add,
        Delete,
        Unrelate,
        Modify,
        Open,
        ShowProperties,
        Relate,

        // Other names the callers use.
        Create = Add,
        ADD = Add,
        DeleteIfUnrelated = Delete,
        DELETE = Delete,
        OPEN = Open,
        UPDATE = Modify
    }
}
