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
        CreateNewOrMergeByDupCheckRules = PreMergeSkipExisting
    }
}
