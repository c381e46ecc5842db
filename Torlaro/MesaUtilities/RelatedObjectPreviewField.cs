/*
 * Field positions of a preview record, from Type at 0 through QuickPreview at 3.
 */
using System;

namespace MesaUtilities
{
    public enum RelatedObjectPreviewField
    {
        Type,
        Val,
        PreviewOrder,
        QuickPreview
    }
}
