namespace MesaUtilities
{
    public enum ImportMergeSettings
    {
        None = -1,
        ModifyExisting,
        OnlyImportExisting,
        SkipExisting,
        PreMergeSkipExisting,
        AddNew,
        Select,
        NONE = None,
        CreateNewOrMergeByDupCheckRules = PreMergeSkipExisting,
        // The wizard's names: its options Create, Merge, Ignore and Link are described as All,
        // ExistingItemsOnly, NewItemsOnly and PreMerge_ImportNewItemsOnly.
        DoNotMerge = None,
        All = ModifyExisting,
        Create = ModifyExisting,
        ExistingItemsOnly = OnlyImportExisting,
        Merge = OnlyImportExisting,
        NewItemsOnly = SkipExisting,
        Ignore = SkipExisting,
        PreMerge_ImportNewItemsOnly = PreMergeSkipExisting,
        Link = PreMergeSkipExisting
    }
}
