namespace MesaUtilities
{
    public enum UserPermissions
    {
        Invalid = -1,
        Import,
        Export,
        MailMerge,
        ActivityReports,
        Customize,
        ManageUsers,
        DatabaseStatistics,
        ServerMonitor,
        ReportingPrinting,
        AuditLog,
        ManageBilling
    }
}
