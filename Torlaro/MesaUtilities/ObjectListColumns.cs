/*
 * Column positions 0 to 9 of an object list; Count, at 10, is the number of columns.
 */
using System;

namespace MesaUtilities
{
    public enum ObjectListColumns
    {
        Id,
        Type,
        NameVal,
        Created,
        Modified,
        Ownerid,
        Access,
        Priority,
        SubType,
        Inactive,
        Count
    }
}
