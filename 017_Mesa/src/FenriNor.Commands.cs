using System;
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
            NameGuidType_List list = lookupRequest.LookupDataRet.NameGuidTypes;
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

        /// <summary>Unlinks the records selected in a related list from the record of the window.</summary>
        internal void UnrelateSelectedFromRelatedList()
        {
            Form_Unlink_Mgr unlinkFrm = new Form_Unlink_Mgr(this);
            unlinkFrm.ShowForm("RBUnlink");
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
                if (tool.Key.StartsWith("schedule_"))
                {
                    tool.SharedProps.Enabled = enable;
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
