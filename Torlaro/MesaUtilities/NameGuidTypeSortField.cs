/*
 * Sort key choice: Name is 0, the default, and Guid is 1.
 */
using System;

namespace MesaUtilities
{
    public enum NameGuidTypeSortField
    {
        Name,
        Guid
    }
}
