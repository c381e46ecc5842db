using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using System.Windows.Forms;

namespace Mesa
{
    /// <summary>
    /// LeftNav class
    /// </summary>
    public partial class LeftNav
    {
        #region SearchTool Enum
        /// <summary>
        /// Search Tool Enum
        /// </summary>
        public enum SearchTool
        {
            /// <summary>
            /// Search Field
            /// </summary>
            Search_Field = 0,

            /// <summary>
            /// Search Operator
            /// </summary>
            Search_Operator = 1,

            /// <summary>
            /// Search Text
            /// </summary>
            Search_Text = 2,

            /// <summary>
            /// Search Type
            /// </summary>
            Search_Type = 3,

            /// <summary>
            /// Date Selector
            /// </summary>
            Date_Selector = 4,

            /// <summary>
            /// Show Active
            /// </summary>
            ShowActive = 5,

            /// <summary>
            /// Show Inactive
            /// </summary>
            ShowInactive = 6,

            /// <summary>
            /// Show Both
            /// </summary>
            ShowBoth = 7,

            /// <summary>
            /// Go Button
            /// </summary>
            GoButton = 8,

            /// <summary>
            /// Add To List
            /// </summary>
            AddToList = 9,

            /// <summary>
            /// Clear List First
            /// </summary>
            ClearListFirst = 10,

            /// <summary>
            /// Narrow Current List
            /// </summary>
            NarrowCurrentList = 11,

            /// <summary>
            /// Valid Values
            /// </summary>
            ValidValues = 12
        }
        #endregion
    }
}
