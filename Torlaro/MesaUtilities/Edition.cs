/*
 * Product editions; None is -1, leaving 0 for Professional, the value of an unset field.
 */
namespace MesaUtilities
{
    public enum Edition
    {
        None = -1,
        Professional = 0,
        Enterprise = 1
    }
}
