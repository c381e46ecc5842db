using System;
using Infragistics.Win;
using Infragistics.Win.ExpandableGroupBox;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace Mesa
{
    /// <summary>
    /// Raised when an activity has changed
    /// </summary>
    /// <param name="args">work event args</param>
    public delegate void ActivityChangeEventHandler(MesaUtilities.MesaWorkEventArgs args);

    /// <summary>
    /// Raised when an activity is double clicked
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event args</param>
    public delegate void ActivityDoubleClick(object sender, EventArgs e);
}
