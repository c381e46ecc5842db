/*
 * Lets the user choose which related children to unlink from one or more parent items, then sends
 * the unlink as a single many-to-many call. ShowForm opens the Form_UnlinkChildren dialog. It
 * fills Items_current from the related lists of either one active item or every selected row in
 * the active tabular tree, and collects those parents in Parents. Each row's CheckedItem flag
 * holds the user's choice and is toggled by mouse-up or SelectAll. When the dialog closes with
 * SaveBeforeClosing set, the checked items are joined with every parent into comma-separated id
 * strings for MesaObjectRelateManyToMany.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MesaApi;
using MesaUI;
using MesaUtilities;
using Infragistics.Win;
using Infralution.Controls.VirtualTree;

namespace Mesa
{
	/// <summary>
	/// ME-19715 [new] unlink parent and children
	/// unlink relationships between parents and children
	/// one parent and its children are unlinked at the same time.
	/// also, more than one parent is supported.
	/// </summary>
	public class Form_Unlink_Mgr
	{
		//**********************************************************//
		//**********************************************************//		
		public Form_UnlinkChildren	frmUnlinkChildren;
		public string				Key;
		public FenriNor				mainForm;
		/// <summary>
		/// Comma-separated id lists, each id followed by a comma, built in
		/// UnlinkParentsAndChildren.
		/// </summary>
		StringBuilder				parentIds = new StringBuilder();
		StringBuilder				childIds = new StringBuilder();

		/// <summary>
		/// Records what SelectAll did last, not the rows' actual check state. It starts false, so
		/// the first call checks every row.
		/// </summary>
		bool						SelectedAll;
		public bool					SaveBeforeClosing;

		List<NameGuidType_CheckList> Items_Filtered = new List<NameGuidType_CheckList>();
		/// <summary>
		/// Rows shown in the dialog tree; CheckedItem on each row marks it for unlinking.
		/// </summary>
		List<NameGuidType_CheckList> Items_current = new List<NameGuidType_CheckList>();
		List<NameGuidType_CheckList> Items_ToBeUnlinked = new List<NameGuidType_CheckList>();

		/// <summary>
		/// Parents whose links to the checked children are removed when the dialog is saved.
		/// </summary>
		NameGuidType_List Parents = new NameGuidType_List();

		//**********************************************************//
		//**********************************************************//		
		public Form_Unlink_Mgr(FenriNor mainForm)
		{
			if (mainForm != null)
				this.mainForm = mainForm;
		}

		//**********************************************************//
		//**********************************************************//	
		/// <summary>
		/// Only Save if user hits OK button.
		/// </summary>
		public void Closing(object sender, FormClosingEventArgs e)
		{
			// Unless SaveBeforeClosing has been set, closing discards the checks and nothing is
			// unlinked.
			if (SaveBeforeClosing)
				Save();
		}

		//**********************************************************//
		//**********************************************************//	
		public void SelectAll()
		{
			// The flip depends only on the flag. After rows are toggled by hand, the next call
			// still sets all rows to one state.
			if (SelectedAll)
			{
				foreach (NameGuidType_CheckList item in Items_current)
					item.CheckedItem = false;
			}
			else
			{
				foreach (NameGuidType_CheckList item in Items_current)
					item.CheckedItem = true;
			}

			SelectedAll = !SelectedAll;

			// UpdateRows redraws the tree so the new check states show.
			frmUnlinkChildren.virtualTree1.UpdateRows();
		}

		//**********************************************************//
		//**********************************************************//	
		public void ShowForm(string key)
		{
			frmUnlinkChildren = new Form_UnlinkChildren(this);
			Key = key;

			//u121107
			if (key == "rbUnlink")
				ShowForm_OneParent();
			else
			{
				// Any other key uses the explorer selection. Exactly one selected item takes the
				// one-parent path; zero or several take the many-parents path.
				if (mainForm.ActiveTabularVirtualTree.SelectedItems.Count == 1)
					ShowForm_OneParent();
				else
					ShowForm_ManyParents();
			}
		}

		//**********************************************************//
		//**********************************************************//	
		void DedupChildren()
		{
			// FindDups marks repeats by setting CheckedItem, and RemoveDups deletes every checked
			// item. The order must hold, because the check flags are used this way before the user
			// sees them.
			FindDups();
			RemoveDups();
			SortChildren();
		}

		//**********************************************************//
		//**********************************************************//	
		void SortChildren()
		{
			Items_current.Sort();
		}

		//**********************************************************//
		//**********************************************************//	
		void FindDups()
		{
			NameGuidType_CheckList item;
			NameGuidType_CheckList itemLookingForDup;
			List<NameGuidType_CheckList> alist = Items_current;
			int dupCount = 0;

			// For each item, the inner scan counts equal GuidIds in list order and checks every
			// match after the first, so only the first occurrence of a guid survives. For guids
			// A,B,A, the outer pass at index 0 counts index 0, then index 2, and checks index 2.
			for (int outerIndex = 0; outerIndex < alist.Count; outerIndex++)
			{
				dupCount = 0;
				item = alist[outerIndex];

				for (int innerIndex = 0; innerIndex < alist.Count; innerIndex++)
				{
					itemLookingForDup = alist[innerIndex];
					if (item.GuidId == itemLookingForDup.GuidId)
					{
						//**********************************************************//
						dupCount++;

						//**********************************************************//
						if (dupCount > 1)
							itemLookingForDup.CheckedItem = true;
					}
				}
			}
		}

		//**********************************************************//
		//**********************************************************//	
		NameGuidType GetActiveNameType()
		{
			NameGuidType activeNameType;
			if (Key == "rbUnlink")
				activeNameType = mainForm.GetActiveNameType();
			else
				activeNameType = mainForm.ItemExplorerGetFirstSelectedNameGuidType();

			return activeNameType;
		}

		//**********************************************************//
		//**********************************************************//	
		bool GetChildren(Guid guid)
		{
			// Related items are sorted on their own, then appended after whatever Items_current
			// already holds.
			List<NameGuidType_CheckList> items = new List<NameGuidType_CheckList>();

			// Never changed, so ShowForm_OneParent always goes on to show the dialog once a parent
			// is found.
			bool retVal = true;

			if (mainForm != null)
			{
				foreach (NameGuidType item in mainForm.mesaApiUi.GetRelatedList(guid).ConvertToNameGuidTypeCollection())
					items.Add(new NameGuidType_CheckList(item.GuidId, item.Name, item.Type));

				items.Sort();
				Items_current.AddRange(items);

				frmUnlinkChildren.virtualTree1.DataSource = Items_current;
			}

			return retVal;
		}
		
		//**********************************************************//
		//**********************************************************//	
		void Parents_GetChildren()
		{
			NameGuidType parent;
			foreach (Row row in mainForm.ActiveTabularVirtualTree.SelectedRows)
			{
				parent = mainForm.ItemExplorerGetNameGuidType(row);
				// Children of all parents are appended without checks, so a child shared by two
				// parents appears twice until DedupChildren runs.
				foreach (NameGuidType item in mainForm.mesaApiUi.GetRelatedList(parent.GuidId).ConvertToNameGuidTypeCollection())
					Items_current.Add(new NameGuidType_CheckList(item.GuidId, item.Name, item.Type));
			}
		}

		//**********************************************************//
		//**********************************************************//	
		void Parents_Add()
		{
			NameGuidType nameType;

			foreach (Row row in mainForm.ActiveTabularVirtualTree.SelectedRows)
			{
				nameType = mainForm.ItemExplorerGetNameGuidType(row);
				Parents.Add(nameType);
			}
		}

		//**********************************************************//
		//**********************************************************//	
		void RemoveDups()
		{
			// Walks backwards so RemoveAt does not shift the indexes still to be visited.
			for (int index = Items_current.Count - 1; index >= 0; index--)
			{
				if (Items_current[index].CheckedItem)
					Items_current.RemoveAt(index);
			}
		}
		
		//**********************************************************//
		//**********************************************************//
		void Save()
		{
			UnlinkParentsAndChildren();
		}
		
		//**********************************************************//
		//**********************************************************//
		void ShowForm_ManyParents()
		{
			Parents_Add();
			Parents_GetChildren();
			DedupChildren();

			// When no parent has any children, the many-parents path opens no dialog.
			if (Items_current.Count > 0)
			{
				frmUnlinkChildren.Text = "Multiple Items Selected";
				frmUnlinkChildren.virtualTree1.DataSource = Items_current;
				ShowDialog();
			}
		}

		//**********************************************************//
		//**********************************************************//
		void ShowForm_OneParent()
		{
			NameGuidType activeNameType = GetActiveNameType();

			if (activeNameType != null)
			{
				if (GetChildren(activeNameType.GuidId))
				{
					if (activeNameType.Name != null)
						frmUnlinkChildren.Text = activeNameType.Name;

					// Save reads Parents, so the parent must be recorded before the dialog opens.
					Parents.Add(activeNameType);
					ShowDialog();
				}
			}
		}
		
		//**********************************************************//
		//**********************************************************//
		void ShowDialog()
		{
			// When the list is empty, this title replaces the item name set by ShowForm_OneParent.
			if (Items_current.Count == 0)
				frmUnlinkChildren.Text = "No related items found.";

			frmUnlinkChildren.ShowDialog();
		}

		//**********************************************************//
		//**********************************************************//
		void UnlinkParentsAndChildren()
		{
			string				msg = "";

			Items_ToBeUnlinked_Build();

			// GetChildrenForParent appends the checked children once per parent. With 2 parents
			// and 3 checked plain children, childIds holds 6 ids, the set of 3 repeated.
			foreach (NameGuidType parent in Parents)
			{
				GetChildrenForParent(parent);
				parentIds.Append(parent.GuidId.ToString() + ",");
			}

			// Nothing is sent when no item was checked or there is no parent.
			if (parentIds.Length > 0 && childIds.Length > 0)
			{
				msg = mainForm.mesaApiUi.MesaObjectRelateManyToMany(parentIds.ToString(), childIds.ToString(), false);

				// A non-empty message from the API counts as failure and is shown. Otherwise the
				// explorer's selected items are refreshed.
				if (!String.IsNullOrEmpty(msg))
					MesaUtils.ShowErrMsg(msg);
				else
					mainForm.ItemExplorerUpdateSelectedItems();
			}
		}

		//**********************************************************//
		//**********************************************************//
		/// <summary>
		/// Get the list of children that are checked to be unlinked.
		/// Also, if the parent is a Preference Group, then do not use that
		/// type of NameGuidType.  Use the Role GuidId and Person GuidId
		/// that make up that Role instead.
		/// </summary>
		/// <param name="parent"></param>
		void GetChildrenForParent(NameGuidType parent)
		{
			//ME-19715
			//u121107 get Roles that make up the prefs group
			Guid UserGuid;
			Guid RoleGuid;

			foreach (NameGuidType_CheckList item in Items_ToBeUnlinked)
			{
				UserGuid = Guid.Empty;
				RoleGuid = Guid.Empty;
				// For a preference-group parent, the role ids are looked up from the parent, not
				// the item. If both are found, every checked child of that parent is written as
				// the parent's user and role guids. If not, the item's own guid is used.
				if (parent.Type == (int)ItemType.PreferenceGroup)
				{
					mainForm.mesaApiUi.UserObjects.GetRoleIds(parent.GuidId, out UserGuid, out RoleGuid);
					if (UserGuid != Guid.Empty && RoleGuid != Guid.Empty)
						childIds.AppendFormat("{0},{1},", UserGuid, RoleGuid);
					else
						childIds.Append(item.GuidId.ToString() + ",");
				}
				else
				{
					// For other parents, only a child that is itself a preference group is swapped
					// for its user and role guids. If either guid is empty, the group's own id is
					// used.
					if (item.Type == (int)ItemType.PreferenceGroup)
					{
						mainForm.mesaApiUi.UserObjects.GetRoleIds(item.GuidId, out UserGuid, out RoleGuid);
						if (UserGuid != Guid.Empty && RoleGuid != Guid.Empty)
							childIds.AppendFormat("{0},{1},", UserGuid, RoleGuid);
						else
							childIds.Append(item.GuidId.ToString() + ",");
					}
					else
						childIds.Append(item.GuidId.ToString() + ",");
				}
			}
		}

		//**********************************************************//
		//**********************************************************//
		/// <summary>
		/// Get the list of children that are checked to be unlinked.
		/// </summary>
		void Items_ToBeUnlinked_Build()
		{
			// Reads the check flags left by the dialog. Items_ToBeUnlinked is appended to, not
			// rebuilt.
			foreach (NameGuidType_CheckList item in Items_current)
			{
				if (item.CheckedItem)
					Items_ToBeUnlinked.Add(item);
			}
		}

		//**********************************************************//
		//**********************************************************//
		internal void VirtualTree_MouseUp(Object sender, MouseEventArgs e)
		{
			FocusItem_Toggle();
		}

		void FocusItem_Toggle()
		{
			NameGuidType_CheckList item;

			// A mouse-up with no focused row changes nothing.
			if (frmUnlinkChildren.virtualTree1.FocusRow == null)//ME-19611
				return;

			// A focused row whose item is not a NameGuidType_CheckList is ignored.
			item = frmUnlinkChildren.virtualTree1.FocusRow.Item as NameGuidType_CheckList;
			if (item != null)
			{
				item.CheckedItem = !item.CheckedItem;
				frmUnlinkChildren.virtualTree1.UpdateRows();
			}
		}

		//**********************************************************//
		//**********************************************************//
		public Icon GetIcon(int objectType)
		{
			// Always requests the 16x16 image size for the given object type.
			return mainForm.mesaApiUi.ImageManager.GetIcon(objectType, ImageSize.Image16x16);
		}
	}
}
