// Stand-in for Infragistics' Windows Forms grid (Infragistics.Win.UltraWinGrid): the arguments of a drop
// down's row selection, as CalendarOptionsForm's handler reads them.
using System;

namespace Infragistics.Win.UltraWinGrid
{
	public class RowSelectedEventArgs : EventArgs
	{
		public RowSelectedEventArgs(UltraGridRow row) { Row = row; }
		public UltraGridRow Row { get; }
	}
}
