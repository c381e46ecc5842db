/*
 * Preview text layouts, numbered 0 to 4 in declaration order.
 */
namespace MesaUtilities
{
    public enum PreviewFormat
    {
        SimpleCommasCRLFNoLabels,
        SmallLabelPreceding,
        FullLabelPreceding,
        SmallHtmlLabels,
        FullHtmlLabels
    }
}
