namespace MesaUtilities
{
       public enum ResultActions
       {
           Replace = 0, 
           Append = 1,
           Narrow = 2,
           /// <summary>No action chosen; the caller decides.</summary>
           Unspecificed = -1,
           New = Replace,
           Add = Append
       }
}
