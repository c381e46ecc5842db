/*
 * Icon sizes: None is 0 and the sizes follow as 1, 2 and 3, so the numbers are positions, not
 * pixel counts. Each alias below equals one of those three values.
 */
namespace MesaUtilities
{
       public enum ImageSize
       {
           None = 0,
           Sixteen,
           ThirtyTwo,
           FourtyEight,

           // Other names the callers use for the sizes.
           Small = Sixteen,
           Small16 = Sixteen,
           size16 = Sixteen,
           Size16 = Sixteen,
           Size16x16 = Sixteen,
           Image16x16 = Sixteen,
           Item16 = Sixteen,
           Medium = ThirtyTwo,
           Size32 = ThirtyTwo,
           Size32x32 = ThirtyTwo,
           Large = FourtyEight,
           Size48x48 = FourtyEight
       }
}
