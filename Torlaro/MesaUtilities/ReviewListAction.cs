/*
 * Review-list notifications numbered 0 to 4 in declaration order.
 */
namespace MesaUtilities
{
    public enum ReviewListAction
    {
        UpdatedProductLineItemsTotals = 0,
        SetRelatedUiReadOnly,
        RelatedChanged,
        ShowRelatedObjectsTab,
        HideRelatedObjectsTab
    }
}
