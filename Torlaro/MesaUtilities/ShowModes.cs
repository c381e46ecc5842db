/*
 * Visibility flags. All is 0, so comparing a value to All tells nothing about single bits; a mode
 * is found with a check like (m & AllowNew) != 0.
 */
using System;
using System.ComponentModel;

namespace MesaUtilities
{
    [Flags]
    public enum ShowModes
    {
        All = 0,

        [Description("New Menu")]
        AllowNew = 16,

        [Description("Copy to")]
        AllowNewRelated = 128,

        FindMenu = 256,

        System = 32,

        Data = 64,

        /// <summary>
        /// Creation is AllowNew | AllowNewRelated, 16 + 128 = 144.
        /// </summary>
        Creation = (AllowNew | AllowNewRelated),

        // Other names the callers use.
        None = All,
        ALL = All,
        Visible = All,
        CurrentPermissions = All,
        NewItems = AllowNew,
        Channel = AllowNewRelated
    }
}
