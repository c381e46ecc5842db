/*
 * Template uses, with Invalid at 0 so an unset value is Invalid.
 */
namespace MesaUtilities
{
    public enum TemplateUsage
    {
        Invalid = 0,
        Naming,
        Alert, 
        PreviewSmall,
        PreviewLong
    }
}
