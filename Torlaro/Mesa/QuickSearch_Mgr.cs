using System.Windows.Forms;
using Mesa;
using Infragistics.Win.UltraWinToolbars;

namespace Mesa
{
	public class QuickSearch_Mgr
	{
        /// <summary>
        /// Holds the toolbars manager given to the constructor; no other member here reads or
        /// changes it.
        /// </summary>
        Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager ;
        /// <summary>
        /// Keeps the passed manager as-is, with no null check, so a null argument is stored
        /// unchanged.
        /// </summary>
        public QuickSearch_Mgr(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarMgr)
        {
            this.ultraToolbarsManager = toolbarMgr;
        }
    }
}
