/*
 * Kinds of input value, from None at -1 through Boolean at 8; MultiLine and Note equal Memo.
 */
namespace MesaUtilities
{
       public enum InputType
       {
           None = -1,
           String,
           Memo,
           Int,
           Double,
           Decimal,
           DateTime,
           Date,
           Time,
           Boolean,

           // Other names the callers use.
           MultiLine = Memo,
           Note = Memo
       }
}
