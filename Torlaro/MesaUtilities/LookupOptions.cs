/*
 * Lookup behaviour flags, combined bitwise, e.g. AutoLink | PopulateOnLink is 10, and a separate
 * LookupType enum numbered 1 to 4.
 */
using System;

namespace MesaUtilities
{
    [Flags]
    public enum LookupOptions
    {
        None = 0,
        Hierarchy = 1,
        AutoLink = 2,
        AutoUnLink = 4,
        PopulateOnLink = 8,
        PopulateAndReplace = 16
    }

    /// <summary>
    /// No member is 0, so a default LookupType holds a value with no name.
    /// </summary>
    public enum LookupType
    {
        Find = 1,
        FindRelated = 2,
        RelateObjects = 3,
        cbsltListItem = 4
    }
}
