using System;
using System.Windows.Forms;

using Infragistics.Win.UltraWinEditors;
using Infragistics.Win;

using MesaUtilities;

using MesaApi;
using MesaAdmin;

namespace Mesa
{
    #region Delegates
    /// <summary>
    /// ActivitySelectionChangedHandler delegate
    /// </summary>
    /// <param name="sender"> sender object</param>
    /// <param name="e">event args</param>
    public delegate void ActivitySelectionChangedHandler(object sender, EventArgs e);
    #endregion Delegates

    /// <summary>
    /// The Various controls that can be grouped together with _PeerVisible_
    /// Called OptionsGroup when accessed from the configuration file
    /// </summary>
    public enum OptionsGroup
    {
        /// <summary>
        /// Not used. For future expansion
        /// </summary>
        Unknown = 0,

        // Controls on Search View
        /// <summary>
        /// Not Used. For future expansion.
        /// </summary>
        SearchObjType   = 1,  // When choosing Contact or Prospect

        /// <summary>
        /// Object filter combo. Toggles between Investor and Prospect.
        /// </summary>
        QuickSearchObjType  = 2, // When searching from main toolbar

        /// <summary>
        /// Each member has an explicit value, so inserting or reordering members does not shift the
        /// others. Changing an existing value changes which member a stored or configured number
        /// maps to. Casting a number with no matching member, such as 6, still succeeds and yields
        /// an unnamed value. Name lookups like Enum.Parse depend on the exact member names.
        /// </summary>
        QuickField = 3,

        /// <summary>
        /// Not used. For future expansion.
        /// </summary>
        SearchStatus = 4,

        /// <summary>
        /// Hides/shows the actual search results listview. Useful if search done in the background
        /// outside the app where only list of ids is returned.
        /// </summary>
        SearchResults = 5
    }
}
