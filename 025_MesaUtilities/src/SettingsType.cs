namespace MesaUtilities
{
    public enum SettingsType
    {
        MesaConfiguration,
        EmailExcludeList,
        MesaTraySettings,
        MesaCalendarSettings,
        MesaTaskListSettings,
        ActivityLocationMru,
        FindMru,
        MesaMruList,
        MailServerSettings,
        CustomFinds,
        SecuritySettings,
        EmailAlertSenderName,
        EmailAlertSenderEmail,
        EmailAlertTemplate,
        EmailAlertSubject,
        FormDesignerCacheEnabled,
        Miscellaneous,

        // Other names the callers use.
        UserSetting = Miscellaneous,
        TaskList = MesaTaskListSettings,
        CalendarInfo = MesaCalendarSettings,
        LastSeen = MesaMruList
    }
}
