/*
 * Declares a view deriving from MesaView that holds only a private command enum whose single
 * member is Open.
 */
using System.Data;
using System.Windows.Forms;

using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win;

using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Summary description for ScheduleView.
    /// </summary>
    public class ScheduleView: MesaView
    {
        #region Private Member Variables

        private enum CommandType { Open };
        #endregion
    }
}
