/*
 * Three date-format enums whose members share numeric codes. CBDateFomatValue holds all seven
 * codes, 0 to 6. The date-only enum keeps 0, 1, 4, 5 and 6, and the date-time enum keeps 0, 2 and
 * 3. So a value cast by number from either smaller enum to the full one keeps its meaning.
 * Description attributes carry the display labels.
 */
using System.ComponentModel;

namespace Mesa
{
    public enum CBDateFomatValue
    {
        [Description("Default")]
        Default = 0,

        [Description("Short Date")]
        ShortDate = 1,

        [Description("General Date and Time")]
        GeneralDateTime = 2,

        [Description("Full Date and Time")]
        FullDateTime = 3,

        [Description("Long Date")]
        LongDate = 4,

        [Description("Month and Day")]
        MonthAndDay = 5,

        /// <summary>
        /// The MMDDYYYY alias after this member has no Description attribute of its own, and
        /// ToString on value 1 may return either ShortDate or MMDDYYYY.
        /// </summary>
        [Description("Year and Month")]
        YearAndMonth = 6,

        // Other names the callers use.
        MMDDYYYY = ShortDate
    }

    public enum CBDateFomatValueDate
    {
        [Description("Default")]
        Default = 0,

        [Description("Short Date")]
        ShortDate = 1,

        [Description("Long Date")]
        LongDate = 4,

        [Description("Month and Day")]
        MonthAndDay = 5,

        [Description("Year and Month")]
        YearAndMonth = 6,

        // Other names the callers use.
        MMDDYYYY = ShortDate
    }

    /// <summary>
    /// Codes 2 and 3 here match GeneralDateTime and FullDateTime in CBDateFomatValue, and
    /// MMDDYYYYHMMSSAMPM is another name for 2.
    /// </summary>
    public enum CBDateFomatValueDateTime
    {
        [Description("Default")]
        Default = 0,

        [Description("General Date and Time")]
        GeneralDateTime = 2,

        [Description("Full Date and Time")]
        FullDateTime = 3,

        // Other names the callers use.
        MMDDYYYYHMMSSAMPM = GeneralDateTime
    }
}
