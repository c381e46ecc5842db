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
        Years
    }
}
