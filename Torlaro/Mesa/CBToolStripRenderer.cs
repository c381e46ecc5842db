using System.Windows.Forms;

namespace Mesa
{
    /// <summary>
    /// Flat look of the screens' tool strips: square edges and no border line under the strip.
    /// </summary>
    public class CBToolStripRenderer : ToolStripProfessionalRenderer
    {
        public CBToolStripRenderer()
        {
            this.RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // Drop-downs keep their frame; the strip itself is drawn without one.
            if (e.ToolStrip is ToolStripDropDown)
            {
                base.OnRenderToolStripBorder(e);
            }
        }
    }
}
