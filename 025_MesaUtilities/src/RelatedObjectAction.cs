namespace MesaUtilities
{
    public enum RelatedObjectAction
    {
        Add,
        Delete,
        Unrelate,
        Modify,
        Open,
        ShowProperties
    }
}
