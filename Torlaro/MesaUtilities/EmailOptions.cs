/*
 * Recipient groups combined as bit flags, e.g. JustMe | Contacts is 5; no member is 0.
 */
using System;

namespace MesaUtilities
{
    [Flags]
    public enum EmailOptions
    {
        JustMe = 1,
        Users = 2,
        Contacts = 4
    }
}
