/*
 * Drives a tabular view's right-click menu. OnOpening rebuilds the strip each time it opens from
 * items prepared by the base class, choosing entries by the view's object type, linked mode and
 * table name, and enabling them by selection. OnContextMenuOptionSelected maps the clicked item's
 * Tag string to the matching view action.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using MesaUtilities;
using Domain;
using TabularViewType = Mesa.MesaApi.TabularViewType;
using MesaAPI = Mesa;
using MesaApi;

namespace MesaUI
{
	internal class DefaultContextMenuHandler : ContextMenuHandlerBase, IContextMenuHandler
	{
		CBRestRequestManager _requestManager = OutlookRequestManager.Instance;

		public DefaultContextMenuHandler(TabularViewBase tabularView)
		{
			_tabularView = tabularView;
		}

		public TabularViewType ViewType
		{
			get { return _tabularView.ViewType; }    
		}

		public void OnContextMenuOptionSelected(object sender, EventArgs e)
		{	
			if (_tabularView == null)
				return;
            
			ToolStripMenuItem mnuItem = sender as ToolStripMenuItem;

			if (mnuItem == null)
				return;

			string senderTag = mnuItem.Tag.ParseString();

			if (senderTag.StartsWith("SetAs"))
			{
				// The prefix is stripped so the rest of the tag is read as a number; a tag of
				// "SetAs3" passes 3 to SetAs.
				_tabularView.SetAs(senderTag.Replace("SetAs", string.Empty).ParseInteger(-1));
				return;
			}


			// A tag that matches no case does nothing.
			switch (senderTag)
			{
				case "mnuOpen":
					_tabularView.OpenItem();
					break;
				case "mnuNew":
					_tabularView.New();
					break;
				case "mnuDelete":
					_tabularView.DeleteItem();
					break;
                case "mnuProperties":
                    _tabularView.ShowProperties();
                    break;

            }

		}

		public void OnOpening(object sender, CancelEventArgs e)
		{
			ContextMenuStrip cmenu = sender as ContextMenuStrip;

			if (cmenu == null)
				return;

			//Reset the seperators
			ResetMenuSeparators();

			//Get or create the menu item collection for the landscape
			CreateItemsCollection(cmenu);

			//Remove all items for the landscape for now
			cmenu.Items.Clear();

			string table = _requestManager.ObjectGetTableName(_tabularView.ObjectType);

            AddMenuItem(cmenu, "mnuNew");

            AddMenuSeparator(cmenu);

			AddMenuItem(cmenu, "mnuOpen");

            // Set As is offered only for projects, templates and programs, and not when the view
            // shows linked items.
            if ((_tabularView.ObjectType == (int)MesaAPI.ObjectTypes.Project || _tabularView.ObjectType == (int)MesaAPI.ObjectTypes.Template || _tabularView.ObjectType == (int)MesaAPI.ObjectTypes.Program) && _tabularView.ShowFromLinked == false)
                AddMenuItem(cmenu, "mnuSetAs"); 

			AddMenuItem(cmenu, "mnuDelete");

            // Properties is offered only when the request manager returns no table name for the
            // object type.
            if (string.IsNullOrEmpty(table))
            {
                AddMenuSeparator(cmenu);
                AddMenuItem(cmenu, "mnuProperties");
            }

            // With no rows selected, every entry is disabled except New, which the loop re-enables
            // because creating an item needs no selection.
            bool enableMenu = _tabularView.SelectedRowsCount != 0;



			for (int i = 0; i < cmenu.Items.Count; ++i)
			{

				cmenu.Items[i].Enabled = enableMenu;

				if (cmenu.Items[i].Tag.ParseString() == "mnuNew")
					cmenu.Items[i].Enabled = true;
			}

		}

	}


}
