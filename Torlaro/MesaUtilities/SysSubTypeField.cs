/*
 * Field positions of a subtype record, from ObjectType at 0 to ParentSubType at 3.
 */
namespace MesaUtilities
{
    public enum SysSubTypeField
     {
         ObjectType,
         SubType,
         Label,
         ParentSubType
     }
}
