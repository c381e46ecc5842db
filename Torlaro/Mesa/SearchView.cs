using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;

using MesaApi;
using MesaAdmin;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Search class
    /// </summary>
    public partial class Search
    {
        /// <summary>
        /// Search Type enum
        /// </summary>
        public enum SearchType
        {
            /// <summary>
            /// Quick Search
            /// </summary>
            QuickSearch,
            /// <summary>
            /// Search
            /// </summary>
            Search,
            /// <summary>
            /// Dual Search
            /// </summary>
            DualSearch
        }
    }
}
