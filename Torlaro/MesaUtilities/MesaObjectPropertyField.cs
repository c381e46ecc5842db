/*
 * Object property positions 0 to 9 after Invalid at -1; ColumnCount, at 10, equals the number of
 * properties.
 */
using System;

namespace MesaUtilities
{
    public enum MesaObjectPropertyField
    {
        Invalid = -1,
        Id,
        Type,
        Name,
        Subtype,
        Created,
        Modified,
        OwnerId,
        Access,
        Priority,
        Inactive,
        ColumnCount
    }
}
