namespace MesaUtilities
{
    public enum MergeSettings
    {
        None = -1,
        MergeToOldestCreateDate,
        MergeToNewestModifiedDate
    }
}
