/*
 * Column positions 0 to 4 with Count 5. SubType is 3 here but 8 in ObjectListColumns, so the two
 * cannot share indexes.
 */
using System;

namespace MesaUtilities
{
    public enum ObjectListColumnsSlim
    {
        Id = 0,
        Type,
        NameVal,
        SubType,
        Inactive,
        Count
    }
}
