namespace MesaUtilities
{
    public enum ImportMergeSettings
    {
        None = -1,
        ModifyExisting,
        OnlyImportExisting,
        SkipExisting,
        PreMergeSkipExisting,
        CreateNewOrMergeByDupCheckRules = PreMergeSkipExisting
    }
}
