/*
 * Field positions of a relationship set record, from Id at 0 to ValueOptions at 4.
 */
namespace MesaUtilities
{
    public enum SysObjectRelationshipSetField
    {
        Id,
        ParentType,
        ChildType,
        ValueSetId,
        ValueOptions
    }
}
