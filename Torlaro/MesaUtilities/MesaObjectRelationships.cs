/*
 * Relationship kinds with fixed codes 7 to 10; no member is 0.
 */
namespace MesaUtilities
{
    public enum MesaObjectRelationships
    {
        ScheduledWith = 7,
        ScheduleBy = 8,
        ScheduledFor = 9,
        AlsoRemind = 10
    }
}
