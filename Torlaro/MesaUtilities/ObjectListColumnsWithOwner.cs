/*
 * Same first ten columns as ObjectListColumns, in the same order, plus OwnerName at 10; Count, 11,
 * is the column total.
 */
using System;

namespace MesaUtilities
{
    public enum ObjectListColumnsWithOwner
    {
        Id = 0,
        Type,
        NameVal, 
        Created,
        Modified,
        Ownerid,
        Access,
        Priority,
        SubType,
        Inactive,
        OwnerName,
        Count
    }
}
