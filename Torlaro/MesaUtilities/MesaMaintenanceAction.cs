/*
 * Maintenance actions numbered 1 to 10, between the sentinels InvalidMin at 0 and InvalidMax at
 * 11. CurEnumEnd equals InvalidMax, and Undefined equals InvalidMin.
 */
namespace MesaUtilities
{
    public enum MesaMaintenanceAction
    {
        InvalidMin = 0,
        ClearCompletedMaintenance,
        RelateObjectsWithOtherKeys,
        ReplaceItemOtherKeyWithObjectId,
        PostImportMaintenance,
        DuplicateChecking,
        GroupRequirementRules,
        RefreshReminder,
        RefreshAllReminders,
        RecurringActivityCalculation,
        RecurringReminderRebuild,
        InvalidMax,
        Undefined = InvalidMin,
        CurEnumEnd = InvalidMax
    }
}
