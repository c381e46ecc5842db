/*
 * Kinds of stored settings, numbered 0 to 15 from MesaConfiguration through
 * FormDesignerCacheEnabled.
 */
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

        // Other names the callers use. The Options' settings are the configuration sign-in reads.
        Miscellaneous = MesaConfiguration,
        /// <summary>
        /// UserSetting is defined through another alias, Miscellaneous, so it resolves to
        /// MesaConfiguration, 0; TaskList, CalendarInfo and LastSeen resolve to 4, 3 and 7.
        /// </summary>
        UserSetting = Miscellaneous,
        TaskList = MesaTaskListSettings,
        CalendarInfo = MesaCalendarSettings,
        LastSeen = MesaMruList
    }
}
