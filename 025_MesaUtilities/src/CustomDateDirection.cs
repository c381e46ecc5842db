namespace MesaUtilities
{
    public enum CustomDateDirection
    {
        Invalid = -1,
        Last,
        Next,
        LastAndToday,
        NextAndToday
    }
}
