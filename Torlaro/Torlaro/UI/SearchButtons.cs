using System.Windows.Forms;

using Infragistics.Win.UltraWinEditors;

using MesaUI;
using Mesa;
using MesaUtilities;
using MesaApi;


namespace Torlaro.UI
{
    public static partial class SearchButtons
    {
        #region Constants
        #endregion

        #region Properties
        #endregion

        #region Methods
        #region InitializeButtons
        #endregion
        #endregion
    }
}
