using System;

namespace MesaUtilities
{
    [Flags]
    public enum QuickListOptions
    {
        AllItems = 1,
        Owner = 2,
        Creator = 4
    }

}
