namespace MesaUtilities
{
       public enum ResultActions
       {
           Replace = 0, 
           Append = 1,
           Narrow = 2
       }
}
