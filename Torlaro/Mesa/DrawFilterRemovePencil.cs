/*
 * Customizes grid row selectors: only their before-foreground phase is filtered, where the active
 * row gets a hot right arrow instead of the default indicator.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using System.Windows.Forms;

namespace Mesa
{
	internal class DrawFilterRemovePencil : IUIElementDrawFilter
	{
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            if (drawParams.Element is RowSelectorUIElement)
                return DrawPhase.BeforeDrawForeground;

            // None leaves every other element drawn normally.
            return DrawPhase.None;
        }

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {            
            if (drawParams.Element is RowSelectorUIElement && drawPhase == DrawPhase.BeforeDrawForeground)
            {
                if (((UltraGridRow)drawParams.Element.GetContext()).Activated)
                    drawParams.DrawArrowIndicator(ScrollButton.Right, drawParams.Element.Rect, UIElementButtonState.Hot);

                // Returning true skips default foreground drawing, so inactive rows show no
                // indicator at all.
                return true;
            }
            else
                return false;
        }
	}
}
