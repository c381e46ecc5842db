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
        ManageBilling,

        // Other names the callers use (the user security XML names its elements with them).
        ImportData = Import,
        IMPORT = Import,
        ExportData = Export,
        PerformMailMerge = MailMerge,
        ViewUserReports = ActivityReports,
        ViewActivityReports = ActivityReports,
        CustomizeIxleNia = Customize,
        ManageUserRights = ManageUsers,
        ViewDatabaseStats = DatabaseStatistics,
        ViewServerMonitor = ServerMonitor,
        Print = ReportingPrinting,
        ViewChangeLog = AuditLog
    }
}
