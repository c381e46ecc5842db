/*
 * Number-format choices with display labels; None is -1, which keeps it apart from Default, 0, the
 * value an unset field of this enum holds.
 */
using System.ComponentModel;

namespace Mesa
{
    public enum CBNumberFomatValue
    {
        [Description("None")]
        None = -1,

        [Description("Default")]
        Default = 0,
        
        [Description("Currency")]
        Currency = 1,

        [Description("Number")]
        Number = 2,

        [Description("Percent")]
        Percent = 3
    }
}
