namespace MesaUtilities
{
    public enum DateUnits
    {
        None = -1,
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
        Quarters,
        Years,

        // Other names the callers use for the values above.
        none = None,
        NONE = None,
        unknown = None,
        Empty = None,
        INVALIDENUM = None,
        Minute = Minutes,
        HOUR = Hours,
        Time = Hours,
        Day = Days,
        Month = Months
    }
}
