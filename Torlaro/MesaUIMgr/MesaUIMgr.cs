using MesaUtilities;

namespace MesaUIMgr
{
    /// <summary>
    /// Bits of an object type's show mode (SchemaObject.ShowMode), as the item manager sets them.
    /// </summary>
    public enum ObjectShow
    {
        /// <summary>"Use in a menu": offered under New.</summary>
        MAIN_NEW = 16,
        /// <summary>Offered under Relate New (create a linked copy).</summary>
        RELATE_NEW = 128
    }

    /// <summary>
    /// Bits of an object type's hide mode (SchemaObject.HideMode).
    /// </summary>
    public static class ObjectHide
    {
        public const int SEARCH = (int)HideModes.FindWindow;
    }

    /// <summary>
    /// Object types of the user interface that are not record types of the schema.
    /// </summary>
    public enum ObjectTypes
    {
        /// <summary>A search window embedded in the item explorer; no schema object type is negative.</summary>
        SEARCH = -2
    }
}
