using Infragistics.Win;
using Infragistics.Win.ExpandableGroupBox;
using Infragistics.Win.Misc;
using MesaUtilities;
using System.Windows.Forms;
using Mesa;
using MesaAdmin;
using MesaApi;
using MesaUI;

namespace Mesa
{
    /// <summary>
    /// Raised when the display has been filtered
    /// </summary>
    public delegate void DisplayFilteredHandler();
}
