namespace MesaUtilities
{
    public enum CustomDateDirection
    {
        Invalid = -1,
        Last,
        Next,
        LastAndToday,
        NextAndToday,

        // Other names the callers use for the values above.
        NONE = Invalid,
        Empty = Invalid,
        INVALIDENUM = Invalid,
        Before = Last,
        Back = Last,
        from_the_future = Next
    }
}
