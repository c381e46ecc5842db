/*
 * Base form for tree views, so callers can hold a Form_Treeview and call these two methods.
 */
using FindObject;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinListView;
using MesaAdmin;
using MesaUIMgr;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mesa
{
	public class Form_Treeview : Form
	{
        /// <summary>
        /// Each virtual here throws unless a subclass overrides it.
        /// </summary>
        public virtual bool LoadTreeView(NameGuidType_List collection, ResultActions action)
        {
            throw new Exception("Method must be overriden.");
        }

        public virtual void ItemExplorerRunSearch(int objectType, List<Condition> conditions, ResultActions refinement)
        {
            throw new Exception("Method must be overriden.");
        }
	}
}
