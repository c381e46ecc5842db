/*
 * Validation failure kinds; None is -1 and InvalidField 0.
 */
namespace MesaUtilities
{
    public enum ValidationType
    {
        None = -1,
        InvalidField = 0,
        RequiredField,
        InvalidValue
    }
}
