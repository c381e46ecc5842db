/*
 * Merge rules with None at -1; NONE and FirstRecord are aliases.
 */
namespace MesaUtilities
{
    public enum MergeSettings
    {
        None = -1,
        MergeToOldestCreateDate,
        MergeToNewestModifiedDate,
        NONE = None,
        FirstRecord = MergeToOldestCreateDate
    }
}
