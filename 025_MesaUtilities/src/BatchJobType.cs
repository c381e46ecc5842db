namespace MesaUtilities
{
    public enum BatchJobType
    {
        Invalid,
        Tester,
        MailMerge,
        EmailAddressVerify,
        RemoveDuplicates,
        RefreshReminders,
        SetSecurity,
        ClearImport,  
        BulkDelete,
        ConvertAttachments
    }
}
