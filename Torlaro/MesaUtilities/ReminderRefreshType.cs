/*
 * Reminder refresh kinds, None 0 through FromScheduledFor 5; MissingReminder shares None's 0 and
 * cannot be told apart from it.
 */
namespace MesaUtilities
{
    public enum ReminderRefreshType
    {
        None = 0,
        GeneralRefresh,
        Add,
        Update,
        UpdateRecurring,
        FromScheduledFor,

        // Other names the callers use.
        AllInformation = GeneralRefresh,
        CreatedNewReminderResult = Add,
        MissingReminder = None
    }
}
