namespace MesaUtilities
{
       public enum ImageSize
       {
           None = 0,
           Sixteen,
           ThirtyTwo,
           FourtyEight
       }
}
