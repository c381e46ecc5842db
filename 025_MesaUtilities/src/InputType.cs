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
           Boolean
       }
}
