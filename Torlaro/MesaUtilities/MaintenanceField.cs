/*
 * Field positions of a maintenance record, from Id at 0 through LastPerformed at 8.
 */
namespace MesaUtilities
{
    public enum MaintenanceField
    {
        Id,
        ActionType,
        Parm1,
        Parm2,
        Parm3,
        Tries,
        MaxTries,
        Complete,
        LastPerformed
    }
}
