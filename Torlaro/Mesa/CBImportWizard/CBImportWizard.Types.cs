/*
 * Shared private types and colours for the import wizard form: two grey tones for an inactive
 * preview, a struct that bundles a progress percentage with a result set and a status message, and
 * an enum of ways a settings file can be chosen.
 */
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using MesaApi;
using MesaApiUi = Mesa.MesaApiUi;

using MesaUIMgr;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;

using MesaUtilitiesBase;

namespace Mesa.CBImportWizard
{
    public partial class CBImportWizard : Form
    {
        private static Color INACTIVEPREVIEWCOLOR = Color.FromKnownColor(KnownColor.ControlLight);
        private static Color INACTIVEPREVIEWTEXTCOLOR = Color.Gray;
        /// <summary>
        /// Groups the three values of a progress report so they can be passed around as one.
        /// </summary>
        private struct ProcessStatus
        {
            public int PercentComplete;
            public DataSet AllResults;
            public string StatusMessage;
        }
        private enum SettingsFileOption
        {
            None,
            Blank,
            Default,
            Load
        }
    }
}
