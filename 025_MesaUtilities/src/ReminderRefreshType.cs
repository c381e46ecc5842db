namespace MesaUtilities
{
    public enum ReminderRefreshType
    {
        None = 0,
        GeneralRefresh,
        Add,
        Update,
        UpdateRecurring
    }
}
