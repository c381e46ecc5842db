/*
 * Bit flags naming places where an item can be hidden. Values are powers of two so they combine,
 * e.g. FindWindow | AdminOnly is 12.
 */
using System;
using System.ComponentModel;

namespace MesaUtilities
{
    [Flags]
    public enum HideModes
    {
        Default = 0,

        [Description("As a linked item in the Item Explorer")]
        RelatedList = 1,

        [Description("Search")]
        FindWindow = 4,

        AdminOnly = 8,

        /// <summary>
        /// File takes 2, the bit between RelatedList and FindWindow.
        /// </summary>
        File = 2,

        History = 16,

        Profile = 32,

        CurrentUser = 64,

        // Other names the callers use.
        None = Default,
        ShowAll = Default,
        Search = FindWindow,
        Administrator = AdminOnly
    }
}
