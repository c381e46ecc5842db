/*
 * Kinds of batch job, numbered from Invalid at 0 to ConvertAttachments at 9.
 */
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
        ConvertAttachments,

        // Other names the callers use.
        Unknown = Invalid,
        /// <summary>
        /// Each alias equals one job type above, so one switch that has case labels for both an
        /// alias and its target will not compile.
        /// </summary>
        CBBatchJobTester = Tester,
        MailMergeOutput = MailMerge,
        SetObjectSecurity = SetSecurity,
        CBBatchJobReminder = RefreshReminders,
        CBBatchJobImportClear = ClearImport
    }
}
