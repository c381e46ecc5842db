using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;
using static Mesa.Search;

namespace Mesa
{
    /// <summary>
    /// Commands of the main window that the menus, the ribbon and the screens call.
    /// </summary>
    public partial class FenriNor
    {
        /// <summary>Opens the find window (the ribbon's search) for the object type last searched.</summary>
        internal bool ShowFindWindow()
        {
            return ShowFindWindow(ribbonBarMgr.ribbonBarSearchMgr.Search_GetCurrentObjType(SearchType.Search));
        }

        /// <summary>
        /// Opens the find window (the ribbon's search tab) for the object type; false when not signed in.
        /// </summary>
        internal bool ShowFindWindow(int objectType)
        {
            if (!ValidAPI)
            {
                return false;
            }
            RibbonTab searchTab = GetToolRibbonTab("Search");
            if (searchTab != null)
            {
                // The tab stays hidden (Init_Search) until the find window is asked for.
                searchTab.Visible = true;
                ultraToolbarsManager.Ribbon.SelectedTab = searchTab;
            }
            if (objectType > 0)
            {
                ribbonBarMgr.ribbonBarSearchMgr.OnSearchObjectTypeChanged(objectType);
            }
            return true;
        }

        /// <summary>Lists the records of a lookup (for example the contacts of the users chosen in user management).</summary>
        internal void ShowObjects(LookupRequest lookupRequest, int selectedIndex)
        {
            if (lookupRequest == null || lookupRequest.LookupDataRet == null || lookupRequest.LookupDataRet.Count == 0)
            {
                return;
            }
            // Users are listed as their contacts (the Users dialog's "Go to Contacts...").
            LookupData contacts;
            mesaApiUi.UserObjects.UserLoginsToContacts(lookupRequest.LookupDataRet, out contacts);
            NameGuidType_List list = contacts.NameGuidTypes;
            ItemExplorerDisplayItems(string.Empty, list[0].Type, list, ResultActions.Replace, false);
        }

        /// <summary>Opens a record of a list (an e-mail as its message when openMSG is set).</summary>
        internal void OpenItem(NameGuidType item, bool openMSG)
        {
            if (item != null && ValidAPI)
            {
                itemExplorer.ProcessItem(item, openMSG);
            }
        }

        /// <summary>Deletes the records selected in the active list, after asking.</summary>
        internal void RemoveSelectedItems()
        {
            itemExplorer.DeleteSelectedItems();
        }

        /// <summary>Unlinks each record selected in the active list from the record it is listed under.</summary>
        internal void UnrelateSelectedFromRelatedList()
        {
            MesaUI.TabularVirtualTree tree = ActiveTabularVirtualTree;
            if (tree == null || !ValidAPI)
            {
                return;
            }
            foreach (DataRow row in tree.SelectedItems)
            {
                string err = mesaApiUi.MesaObjectRelateManyToMany(MesaUtilsBase.ParseGuid(row["parentobjectid"]).ToString(), MesaUtilsBase.ParseGuid(row["objectid"]).ToString(), false);
                if (err.Length > 0)
                {
                    MesaUtils.ShowErrMsg(err);
                    break;
                }
            }
            tree.UpdateRows();
        }

        /// <summary>Shows the change history of the active record window.</summary>
        internal void ViewChanges()
        {
            MesaUIForm mesaUIForm = ActiveMdiChild as MesaUIForm;
            if (mesaUIForm != null)
            {
                mesaUIForm.ViewChanges();
            }
        }

        /// <summary>The activity filter buttons (keys "schedule_...") follow the loading of the activity lists.</summary>
        internal void EnableActivityFilter(bool enable)
        {
            foreach (ToolBase tool in ultraToolbarsManager.Tools)
            {
                if (tool.Key.ToLower().StartsWith("schedule_"))
                {
                    tool.SharedProps.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Deletes the records selected in the active list through a server batch job: the whole
        /// result set when every row is selected, else an uploaded set of the selected ids.
        /// </summary>
        internal void BatchDelete()
        {
            MesaUI.TabularVirtualTree tree = ActiveTabularVirtualTree;
            if (tree == null || !ValidAPI)
            {
                return;
            }
            NameGuidType_List selected = ItemExplorerGetSelectedItemsList();
            if (selected == null || selected.Count == 0)
            {
                return;
            }
            if (MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Delete the {0} selected items?", selected.Count)) != DialogResult.Yes)
            {
                return;
            }
            bool allSelected = tree.IsAllSelected;
            // The whole list is sent as its own result set: the server works on a copy when allSelected is set.
            Guid resultsID = allSelected ? tree.ResultsetID : mesaApiUi.ReportingUploadResults(tree.SelectedObjectType, selected);
            if (resultsID == Guid.Empty)
            {
                return;
            }
            string err = mesaApiUi.BatchDelete(tree.SelectedObjectType, resultsID, allSelected);
            if (err.Length > 0)
            {
                MesaUtils.ShowErrMsg(err);
                return;
            }
            // The batch job runs on the server; the list drops the rows now.
            List<Guid> ids = new List<Guid>();
            for (int i = 0; i < selected.Count; i++)
            {
                ids.Add(selected[i].GuidId);
            }
            mesaApiUi.FindRemoveItems(tree.ResultsetID, ids);
            tree.SoftRefresh();
        }

        /// <summary>Shows the properties of a record and opens the record the user picks there.</summary>
        internal void ShowObjectProperties(Guid mesaObjId)
        {
            if (mesaObjId == Guid.Empty || !ValidAPI)
            {
                return;
            }
            NameGuidType toOpen = mesaApiUi.ShowObjectProperties(mesaObjId);
            if (toOpen != null && toOpen.IsValid())
            {
                OpenMesaObjectWithNameType(toOpen);
            }
        }

        /// <summary>
        /// An activity filter button (key "schedule_...") was switched: the active calendar's or
        /// task list's filter follows it and filters (or fetches) its activities again.
        /// </summary>
        internal void ActivityFilterChanged(StateButtonTool tool)
        {
            ActivityFilterCtrl filterCtrl;
            if (tool == null || !ActiveActivityFilter(out filterCtrl))
            {
                return;
            }
            bool check = tool.Checked;
            switch (tool.Key.ToLower())
            {
                case "schedule_highpriority":
                    filterCtrl.HighPriority = check;
                    filterCtrl.PrioritiesChanged();
                    return;
                case "schedule_mediumpriority":
                    filterCtrl.MediumPriority = check;
                    filterCtrl.PrioritiesChanged();
                    return;
                case "schedule_lowpriority":
                    filterCtrl.LowPriority = check;
                    filterCtrl.PrioritiesChanged();
                    return;
                case "schedule_appointments":
                    filterCtrl.Appointments = check;
                    break;
                case "schedule_tasks":
                    filterCtrl.Tasks = check;
                    break;
                default:
                    return;
            }
            filterCtrl.FilterData();
        }

        /// <summary>An activity was completed in a record window: the open activity lists show it.</summary>
        internal void OnActivityCompleted(Guid activityId)
        {
            RefreshActivityViews();
        }

        /// <summary>A completed activity was opened again: the open activity lists show it.</summary>
        internal void OnActivityReOpened(Guid activityId)
        {
            RefreshActivityViews();
        }

        private void RefreshActivityViews()
        {
            foreach (Form child in MdiChildren)
            {
                if (child is CalendarForm)
                {
                    ((CalendarForm)child).RefreshData();
                }
                else if (child is TaskListForm)
                {
                    ((TaskListForm)child).SoftRefresh();
                }
                else if (child is HomePageForm)
                {
                    ((HomePageForm)child).RefreshData();
                }
            }
        }

        /// <summary>Shows only the features the signed-in user may use.</summary>
        internal void UpdateUIWithAllowedFeatures()
        {
            if (ValidAPI)
            {
                HideBasedOnSecurity();
            }
        }

        /// <summary>The same for a record window that has just opened.</summary>
        internal void UpdateUIWithAllowedFeatures(MesaUIForm mesaUIForm)
        {
            UpdateUIWithAllowedFeatures();
        }
    }
}
