/*
 * Field positions of a relationship value record, from Id at 0 to MatchingValueId at 4.
 */
namespace MesaUtilities
{
    public enum SysObjectRelationshipValueField
    {
        Id,
        ValueSetId,
        Description,
        DataValue,
        MatchingValueId
    }
}
