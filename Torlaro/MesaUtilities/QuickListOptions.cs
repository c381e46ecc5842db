/*
 * Quick-list filter flags; None is 0 and Owner | Creator is 6.
 */
using System;

namespace MesaUtilities
{
    [Flags]
    public enum QuickListOptions
    {
        None = 0,
        AllItems = 1,
        Owner = 2,
        Creator = 4
    }

}
