/*
 * Keeps the main window's navigation menus, object opening, item-explorer lists and recent-object
 * history in step with the open MDI child forms. The Forward and Recent popups reuse a pool of
 * button tools sized by MaxHistoryItems: slots are filled from the history lists in mesaMruHistory
 * and the rest are hidden. The ribbon gallery of recent items is instead cleared and rebuilt each
 * time, after saving the in-memory list and reloading it if it is empty. Opening an object goes
 * through the ShowMesaObject overloads, which record it in the MRU, activate its form and
 * synchronise the item explorer. List requests go through ProcessCrmListDirection into
 * ListLookupData, and calls from other threads are marshalled with BeginInvoke or Invoke.
 * SaveMruIfChanged and LoadLastMruList share lastLookupDataMruIdSaved, so a list that has not
 * changed is not written again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using MesaUtilities;
using MesaUI;
using MesaApi;
using SolvoTro;


using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;

namespace Mesa
{
    /// <summary>
    /// Class FenriNor ia max from: Form_Treeview
    /// </summary>
    public partial class FenriNor : Form_Treeview, IMainForm
    {
        #region Methods 

        /// <summary>
        /// Fills the forward-navigation popup with the history entries after the current position.
        /// Example: with 5 history entries and PositionIndex 1, forwardIndex is 2, so entries 2, 3
        /// and 4 go into slots 0 to 2 and every later slot is hidden.
        /// </summary>
        internal void BuildForwardMenu()
        {
            int totalIndex = 0;
            PopupMenuTool mnuForward = (PopupMenuTool)ultraToolbarsManager.Tools["mnuNavigateForward"];
            // The pool of slots is rebuilt only while the popup holds fewer tools than the
            // maximum, so later calls just refill and re-caption the same slots.
            if (mnuForward.Tools.Count < mesaMruHistory.MaxHistoryItems)
            {
                mnuForward.Tools.Clear();  // clear the tool since we will recreate it
                ButtonTool forwardMenuItem = null;
                string forwardMenuItemName = string.Empty;
                for (int loop = 0; loop < mesaMruHistory.MaxHistoryItems; loop++)
                {
                    //create the props for our menu item
                    forwardMenuItemName = string.Format("mnuForward_{0}", loop);
                    // Tools are registered on the toolbars manager by key, and the popup only
                    // references them through AddTool, so a key that already exists is reused
                    // rather than added again.
                    if (!ultraToolbarsManager.Tools.Exists(forwardMenuItemName))
                    {
                        forwardMenuItem = new ButtonTool(forwardMenuItemName);
                        ultraToolbarsManager.Tools.Add(forwardMenuItem);
                    }
                    mnuForward.Tools.AddTool(forwardMenuItemName);
                }
            }
            if (ValidAPI)
            {
                if (ultraToolbarsManager.ImageListSmall == null)
                {
                    ultraToolbarsManager.ImageListSmall = mesaApiUi.ImageManager.GetImageList(ImageSize.Small);
                }
                // When PositionIndex is the last entry, forwardIndex equals Count and the guard
                // below leaves every slot hidden.
                int forwardIndex = mesaMruHistory.LookupDataHistory.PositionIndex + 1;
                NameGuidType nameGuidType = null;
                if (forwardIndex < mesaMruHistory.LookupDataHistory.Count && forwardIndex > -1)
                {
                    for (int loop = forwardIndex; loop < mesaMruHistory.LookupDataHistory.Count; loop++)
                    {
                        nameGuidType = mesaMruHistory.LookupDataHistory.Get(loop);
                        if(nameGuidType != null)
                        {
                            //create the mesaMruMenuItem
                            ButtonTool forwardMenuItem = (ButtonTool)this.ultraToolbarsManager.Tools[(mnuForward.Tools[totalIndex]).Key];
                            // totalIndex advances only for non-null entries, so the filled slots
                            // stay contiguous from slot 0.
                            forwardMenuItem.SharedProps.Visible = true;
                            forwardMenuItem.SharedProps.Caption = nameGuidType.Name;
                            forwardMenuItem.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(nameGuidType.Type, ImageSize.Small);
                            // The Tag keeps the whole NameGuidType, so the object's name, id and
                            // type can be read back from the tool later.
                            forwardMenuItem.SharedProps.Tag = nameGuidType;
                            totalIndex++;
                        }
                    }
                }
            }
            //hide the rest of the buttons if any
            if (mnuForward.Tools.Count > totalIndex)
            {
                // Unused slots are hidden rather than removed, so the pool stays intact. When
                // ValidAPI is false, totalIndex stays 0 and every slot is hidden.
                for (int loop = totalIndex; loop < mnuForward.Tools.Count; loop++)
                {
                    mnuForward.Tools[loop].SharedProps.Visible = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the ribbon gallery of recent objects. Unlike the pooled popups, gallery items
        /// are reset and created again on every call. The method returns at once when there is no
        /// history object.
        /// </summary>
        internal void BuildRecentMenu_RB()
        {
            if (mesaMruHistory == null) 
            {
                return;
            }
            PopupGalleryTool mnuRecent_RB = ultraToolbarsManager.Tools["mnuNavigateRecent_RB"] as PopupGalleryTool;
            if (mnuRecent_RB.Items.Count > 0)
            {
                mnuRecent_RB.ResetItems();
            }
            if (ValidAPI)
            {
                string mruMenuItemName = string.Empty;
                NameGuidType nameGuidType = null;
                Image nameImage = null;
                int loop = 0;
                
                //This part Synchronizes the in-memory system Recents List with the system in the DB.
                //This ensures consistency between Recents and starting up. The stored list is
                //loaded only when nothing is held in memory, so back-forward history is kept.
                this.SaveMruIfChanged();
                if (mesaMruHistory.LookupDataMru.Count == 0)
                {
                    this.LoadLastMruList();
                }

                // The MRU list is walked from its last entry to its first, so the gallery shows
                // entries in reverse of their stored order.
                for (int index = mesaMruHistory.LookupDataMru.Count - 1; index >= 0; index--)
                {
                    nameGuidType = mesaMruHistory.LookupDataMru[index];
                    if(nameGuidType != null)
                    {
                        // Entries whose object type the schema no longer reports are skipped. loop
                        // counts only the items actually added, so the keys stay contiguous.
                        // Example: if index 3 of 5 is skipped, the keys are still _0 to _3.
                        if (mesaApiUi.Schema.ObjectExists(nameGuidType.Type))
                        {
                            //create the mesaMruMenuItem
                            mruMenuItemName = string.Format("mnuNavigateRecent_RB_{0}", loop);
                            GalleryToolItem galleryToolItem = mnuRecent_RB.Items.Add(mruMenuItemName);
                            galleryToolItem.Title = nameGuidType.Name;
                            galleryToolItem.Tag = nameGuidType;
                            nameImage = mesaApiUi.ImageManager.GetImage(nameGuidType.Id, ImageSize.Small, true);
                            galleryToolItem.Settings.Appearance.Image = nameImage;
                            loop++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the Recent popup from the MRU list, using the same pooled-slot scheme as
        /// BuildForwardMenu, but over the whole list in reverse. Example: with 3 MRU entries and
        /// MaxHistoryItems 10, slots 0 to 2 show entries 2, 1 and 0, and slots 3 to 9 are hidden.
        /// </summary>
        internal void BuildRecentMenu()
        {
            if (mesaMruHistory == null) 
            {
                return;
            }
            int totalIndex = 0;
            PopupMenuTool mnuRecent = (PopupMenuTool)ultraToolbarsManager.Tools["mnuNavigateRecent"];
            // As in the forward menu, the slots are created only while the popup is short of the
            // maximum; otherwise the existing tools are refilled.
            if (mnuRecent.Tools.Count < mesaMruHistory.MaxHistoryItems)
            {
                mnuRecent.Tools.Clear();  // clear the tool since we will recreate it
                ButtonTool mruMenuItem = null;
                string mruMenuItemName = string.Empty;
                for (int loop = 0; loop < mesaMruHistory.MaxHistoryItems; loop++)
                {
                    //create the menu items for the mru list
                    mruMenuItemName = string.Format("mnuRecent_{0}", loop);
                    if (!ultraToolbarsManager.Tools.Exists(mruMenuItemName))
                    {
                        mruMenuItem = new ButtonTool(mruMenuItemName);
                        ultraToolbarsManager.Tools.Add(mruMenuItem);
                    }
                    mnuRecent.Tools.AddTool(mruMenuItemName);
                }
            }
            if (ValidAPI)
            {
                if (ultraToolbarsManager.ImageListSmall == null)
                {
                    ultraToolbarsManager.ImageListSmall = mesaApiUi.ImageManager.GetImageList(ImageSize.Small);
                }
                NameGuidType nameGuidType = null;
                // Null entries are skipped without using a slot, so the captions stay packed at
                // the top of the menu.
                for (int index = mesaMruHistory.LookupDataMru.Count - 1; index >= 0; index--)
                {
                    nameGuidType = mesaMruHistory.LookupDataMru.Get(index);
                    if(nameGuidType != null)
                    {
                        //create the mesaMruMenuItem
                        ButtonTool mruMenuItem = (ButtonTool)this.ultraToolbarsManager.Tools[(mnuRecent.Tools[totalIndex]).Key];
                        mruMenuItem.SharedProps.Visible = true;
                        mruMenuItem.SharedProps.Caption = nameGuidType.Name;
                        mruMenuItem.SharedProps.AppearancesSmall.Appearance.Image = mesaApiUi.ImageManager.GetImage(nameGuidType.Type, ImageSize.Small);
                        mruMenuItem.SharedProps.Tag = nameGuidType;
                        totalIndex++;
                    }
                }
            }
            //hide the rest of the buttons if any
            if (mnuRecent.Tools.Count > totalIndex)
            {
                // Slots beyond the filled count are hidden. This includes every slot when ValidAPI
                // is false.
                for (int loop = totalIndex; loop < mnuRecent.Tools.Count; loop++)
                {
                    mnuRecent.Tools[loop].SharedProps.Visible = false;
                }
            }
        }

        /// <summary>
        /// When a form closes, the entry for the object it showed is removed from the item
        /// explorer's type map.
        /// </summary>
        public void ClosingMesaUiForm(Guid mesaObjId)
        {
            this.ItemsExplorerRemoveObjectTypeMap(mesaObjId);
        }

        /// <summary>
        /// Returns true only when some other MDI child of the same plugin type is showing a
        /// different object. A child showing this same object does not count. A null argument, a
        /// type of 0 or less, or an empty GuidId gives false without checking any child. The new
        /// keyword hides the base class member of the same name.
        /// </summary>
        public new bool FormWithSameTypeExists(NameGuidType nameType)
        {
            if (nameType != null && nameType.Type > 0 && nameType.GuidId != Guid.Empty)
            {
                MesaUIForm mesaUIForm = null;
                for (int loop = 0; loop < this.MdiChildren.Length; loop++)
                {
                    mesaUIForm = this.MdiChildren[loop] as MesaUIForm;
                    if (mesaUIForm != null && mesaUIForm.PluginType == nameType.Type && mesaUIForm.ShowingObjectId != nameType.GuidId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// StartRename
        /// </summary>
        internal void StartRename()
        {
            ItemExplorerStartRename();
        }

        /// <summary>
        /// Starts an in-place rename of the first selected row. The row is made the focus row
        /// before the selection is cleared, because the name cell is then edited in the focus row.
        /// The method does nothing when there is no active tree or no selection.
        /// </summary>
        private void ItemExplorerStartRename()
        {
            MesaUI.TabularVirtualTree activeTabularVirtualTree = this.ActiveTabularVirtualTree;
            if (activeTabularVirtualTree == null)
            {
                return;
            }
            if (activeTabularVirtualTree.SelectedRows.Count == 0)
            {
                return;
            }
            activeTabularVirtualTree.SetFocusRow(activeTabularVirtualTree.SelectedRows[0], true);
            activeTabularVirtualTree.SelectedRows.Clear();
            activeTabularVirtualTree.EditObjectNameCellInFocusRow();
        }

        /// <summary>
        /// Passes the event arguments to each MDI child that is a MesaUIForm. Other kinds of child
        /// are skipped.
        /// </summary>
        internal void FireToSpecificUiForm(MesaWorkEventArgs mesaArgs)
        {
            for (int loop = 0; loop < this.MdiChildren.Length; loop++)
            {
                MesaUIForm mesaUIForm2 = this.MdiChildren[loop] as MesaUIForm;
                if (mesaUIForm2 != null)
                {
                    mesaUIForm2.MesaToPluginEvent(mesaArgs);
                }
            }
        }

        /// <summary>
        /// Only children whose ShowingObjectId matches the GuidId are told about the new name.
        /// nameType is dereferenced inside the loop, so it must not be null when any MesaUIForm
        /// child is open.
        /// </summary>
        internal void UpdateAllMesaUIFormsWithNewName(MesaUtilities.NameGuidType nameType)
        {
            MesaUIForm mesaUIForm = null;
            for (int loop = 0; loop < this.MdiChildren.Length; loop++)
            {
                mesaUIForm = this.MdiChildren[loop] as MesaUIForm;
                if (mesaUIForm != null && mesaUIForm.ShowingObjectId == nameType.GuidId)
                {
                   mesaUIForm.UpdateAllWithNewName(nameType);
                }
            }
        }

        /// <summary>
        /// The explorer and MRU history are updated first, through UpdateObject, and then every
        /// open form showing the object.
        /// </summary>
        internal void UpdateAllWithNewName(MesaUtilities.NameGuidType nameType)
        {
            NameGuidTypeChange mesaObjNameChange = new NameGuidTypeChange(nameType, NameGuidTypeChanges.Name);
            UpdateObject(mesaObjNameChange);
            UpdateAllMesaUIFormsWithNewName(nameType);
        }

        /// <summary>
        /// Fetches the name and type again from the server by GuidId and discards the name passed
        /// in. If the server returns null, nothing is updated.
        /// </summary>
        internal void UpdateAllWithNewNameFromServerGet(MesaUtilities.NameGuidType nameType)
        {
            if (nameType != null && System.Guid.Empty != nameType.GuidId)
            {
                Guid gId = nameType.GuidId;
                nameType = mesaApiUi.MesaObjectGetNameType(gId);
                if (nameType != null)
                {
                    UpdateAllWithNewName(nameType);
                }
            }
        }

        /// <summary>
        /// Opens the object only when the API object and the name type both exist. ShowMesaObject
        /// itself also requires a non-empty GuidId.
        /// </summary>
        internal void OpenMesaObjectWithNameTypeOnMainThread(MesaUtilities.NameGuidType nameType)
        {
            if (mesaApiUi != null && nameType != null)
            {
                ShowMesaObject(nameType);
            }
        }

        /// <summary>
        /// Refreshes the ribbon, history and explorer for the active MDI child. Off the UI thread
        /// it reposts itself with BeginInvoke, which returns before the work runs. rbRelateNew is
        /// enabled only when the API is valid and the active child is a MesaUIForm.
        /// </summary>
        internal void UpdateUIWithActiveMesaUIForm()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateUIWithActiveMesaUIForm));
            }
            else
            {
                bool isMesaUIFormActive = false;
                MesaUIForm mUIFrmToEvaluate = null;
                if (this.ActiveMdiChild != null && ValidAPI)
                {
                    mUIFrmToEvaluate = this.ActiveMdiChild as MesaUIForm;
                    isMesaUIFormActive = mUIFrmToEvaluate != null;
                }
                this.UpdateUIWithAllowedFeatures();
                ToolBaseEnable("rbRelateNew", isMesaUIFormActive);
                string settingValue = string.Empty;
                if (mesaApiUi != null && mesaApiUi.LoggedIn && mesaApiUi.GetUserSetting("HideNavigationPane", ref settingValue))
                {
                    MesaUtilsBase.ParseBoolean(settingValue, false);
                }
                if (mUIFrmToEvaluate != null)
                {
                    // The context tab is chosen by the plugin type of the form. Any other active
                    // child is passed to the overload that takes a form.
                    ribbonBarMgr.RibbonBar_Tabs_SetContextTab(mUIFrmToEvaluate.PluginType);
                    mesaMruHistory.AddHistory(mUIFrmToEvaluate.ShowingNameType);
                    this.ItemExplorerViewSynch(mUIFrmToEvaluate.ShowingObjectId, mUIFrmToEvaluate.PluginType);
                    // ShowMesaObject clears this flag before calling ActivateFormWithObject and
                    // returns early if it is set afterwards. This skips its own
                    // ItemExplorerViewSynch when the synch already happened here.
                    this._itemExplorerHistoryLoaded = true;
                }
                else
                {
                    ribbonBarMgr.RibbonBar_Tabs_SetContextTab(this.ActiveMdiChild);
                }
                // The home tab is forced only the first time a home page form becomes active. The
                // static NotShownBefore flag is then cleared for the rest of the process.
                if (this.ActiveMdiChild is HomePageForm)
                {
                    if (Mesa.HomePageForm.NotShownBefore)
                    {
                        Mesa.HomePageForm.NotShownBefore = false;
                        ribbonBarMgr.ShowHomeTab();
                    }
                }
                // Ribbon security is applied only for an active MesaUIForm that shows a real
                // object. When some other kind of child is active, the method stops here.
                if (mUIFrmToEvaluate == null && this.MdiChildren.Length != 0)
                {
                    return;
                }
                if(mUIFrmToEvaluate != null && Guid.Empty != mUIFrmToEvaluate.ShowingObjectId)
                {
                    ribbonBarMgr.UpdateRibbonSecurity(mUIFrmToEvaluate);
                }
            }
        }

        /// <summary>
        /// Wraps a single entry in a new LookupData. When openObject is true, ShowIndex 0 marks
        /// that entry to be shown.
        /// </summary>
        public void ListLookupDataInObjectList(MesaUtilities.NameGuidType nameType, bool openObject)
        {
            MesaUtilities.LookupData lookupData = new LookupData();
            lookupData.Add(nameType);
            if (openObject)
            {
                lookupData.ShowIndex = 0;
            }
            this.ListLookupDataInObjectList(lookupData);
        }

        /// <summary>
        /// Sets the show index on the caller's LookupData object itself, then lists it.
        /// </summary>
        public void ListLookupDataInObjectList(MesaUtilities.LookupData lookupData, int showItemIndex)
        {
            lookupData.ShowIndex = showItemIndex;
            this.ListLookupDataInObjectList(lookupData);
        }

        /// <summary>
        /// Groups the entries by object type and uploads each group as a reporting result set. The
        /// first group enumerated replaces the explorer's search list, and each later group opens
        /// as a new list. Example: entries of types 3, 5, 3 give a group of two for type 3 and a
        /// group of one for type 5. A null lookupData is ignored.
        /// </summary>
        public void ListLookupDataInObjectList(MesaUtilities.LookupData lookupData)
        {
            if (lookupData != null)
            {
                this.VerifyAppIsVisible();
                Dictionary<int, NameGuidType_List> dictionary = new Dictionary<int, NameGuidType_List>();
                NameGuidType_List nameGuidType_List = lookupData.NameGuidTypes;
                for (int index = 0; index < nameGuidType_List.Count; index++)
                {
                    NameGuidType nameGuidType = nameGuidType_List[index];
                    if (!dictionary.ContainsKey(nameGuidType.Type))
                    {
                        dictionary.Add(nameGuidType.Type, new NameGuidType_List());
                    }
                    dictionary[nameGuidType.Type].Add(nameGuidType);
                }
                bool firstTime = true;
                foreach (KeyValuePair<int, NameGuidType_List> keyValuePair in dictionary)
                {
                    NameGuidType_List value = keyValuePair.Value;
                    if (value.Count > 0)
                    {
                        int type = value[0].Type;
                        Guid resultsId = this.mesaApiUi.ReportingUploadResults(type, value);
                        if (firstTime)
                        {
                            itemExplorer.LoadSearchList(type, resultsId);
                            firstTime = false;
                        }
                        else
                        {
                            itemExplorer.LoadNewSearchList(type, resultsId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the lookup data in the explorer. VerifyAppIsVisible runs before the thread check,
        /// so it runs on the calling thread and again after the BeginInvoke hop. Off the UI thread,
        /// the direction is wrapped in a one-item ArrayList for ListLookupDataInvoked, which calls
        /// back into this method.
        /// </summary>
        internal void ListLookupData(FenriNorListDirection fenriNorListDirection)
        {
            MesaUtilities.LookupData lookupData = fenriNorListDirection.LookupDataToList;
            VerifyAppIsVisible();
            if (this.InvokeRequired)
            {
                ArrayList array = new ArrayList(1);
                array.Add(fenriNorListDirection);
                this.BeginInvoke(new MesaInvokeHander(ListLookupDataInvoked), new object[] { array });
            }
            else
            {
                string settingValue = "";
                // The ClearListFirst user setting is parsed with true passed as the default.
                this.MesaApiUi.GetUserSetting("ClearListFirst", ref settingValue);
                bool clearListFirst = MesaUtilsBase.ParseBoolean(settingValue, true);
                bool showUser = false;
                string errorsEncountered = this.FillListWithLookup(lookupData, ActiveTabularVirtualTree, showUser, clearListFirst, fenriNorListDirection);
                if (errorsEncountered.Length > 0)
                {
                    MesaUtils.ShowFormatedErrMsg(errorsEncountered);
                }
                Guid guid = lookupData.ShowObject;
                if (System.Guid.Empty == guid && lookupData.ShowIndex > -1)
                {
                    //get the guid at the position index
                    lookupData.GuidAtPosition(lookupData.ShowIndex, ref guid);
                }
                // ShowFirstExpanded expands the explorer node after the list has been filled.
                if (lookupData.ShowFirstExpanded)
                {
                    itemExplorer.ExpandNode();
                }
            }
        }

        /// <summary>
        /// Converts the lookup data to a list and hands only its first entry to the item explorer.
        /// It returns String.Empty on every path, so the caller's error message is never shown from
        /// here.
        /// </summary>
        public string FillListWithLookup(MesaUtilities.LookupData lookupData, Infralution.Controls.VirtualTree.VirtualTree tv, bool showUser, bool clearListFirst, FenriNorListDirection ld)
        {
            MesaUtilities.NameGuidType_List nameGuidTypes = lookupData.ConvertToNameGuidTypeCollection();
            if (nameGuidTypes.Count > 0)
            {
                itemExplorer.ProcessItem(nameGuidTypes[0], false);
            }
            return String.Empty;
        }

        /// <summary>
        /// Unpacks the array built by ListLookupData. It acts only when the first element is a
        /// FenriNorListDirection.
        /// </summary>
        internal void ListLookupDataInvoked(ArrayList arlst)
        {
            if (arlst != null && arlst.Count > 0 &&  arlst[0] is FenriNorListDirection)
            {
                ListLookupData(arlst[0] as FenriNorListDirection);
            }
        }

        /// <summary>
        /// ClearAllLists
        /// </summary>
        internal void ClearAllLists()
        {
            itemExplorer.CloseAllTabs();
        }

        /// <summary>
        /// CreateRollupForecast
        /// </summary>
        internal void CreateRollupForecast()
        {
            // Creates a rollup forecast titled "New " plus the type's singular name, then relates
            // the items selected in the explorer to it. The new rollup is opened only if relating
            // reports no errors. The insert must come first, because the relate call uses
            // rollupGuidId, which is passed by ref so the value after the insert is the one used.
            // Exceptions go to CustomExceptionHandler.
            try
            {
                int rollupForcastType = (int)MesaType.RollupForecast;
                string forecastTitle = String.Format("New {0}", mesaApiUi.Schema.ObjectSingularNameGet((int)MesaType.RollupForecast));
                Guid rollupGuidId = Guid.NewGuid();
                //Create a new rollup.
                mesaApiUi.MesaObjectInsertUpdate(rollupForcastType, forecastTitle, ref rollupGuidId, 0);
                //Use a name/type/guid to work with the new rollup.
                NameGuidType mesaRollupNgt = new NameGuidType(forecastTitle, rollupGuidId, rollupForcastType, 0, false);
                //Select the forecasts.
                LookupData lookupData = ItemExplorerGetSelectedItemsAsLookupData();
                //Add the forecasts to the new rollup.
                string errorsEncountered = mesaApiUi.MesaObjectRelateManyToMany(lookupData, rollupGuidId.ToString(), true);
                // Relation errors come back as text. They are shown, and the new rollup stays
                // closed.
                if (errorsEncountered.Length > 0)
                {
                    MesaUtils.ShowErrMsg(errorsEncountered);
                }
                else
                {
                    // Open the new rollup.
                    OpenMesaObjectWithNameType(mesaRollupNgt);
                }
            }
            catch (Exception x)
            {
                CustomExceptionHandler.HandleException(x, false, true);
            }
        }

        /// <summary>
        /// SaveMruIfChanged saves the MRU History when the object id of the MRU LookupData 
        /// does not equal the lastLookupDataMruIdSaved.
        /// </summary>
        internal void SaveMruIfChanged()
        {
            // An absent or empty MRU list is never saved. LookupDataId serves as the change marker
            // and is compared with the id recorded at the last save or load.
            if (this.mesaMruHistory != null && this.mesaMruHistory.LookupDataMru != null 
                && this.mesaMruHistory.LookupDataMru.Count > 0 
                && this.mesaMruHistory.LookupDataMru.LookupDataId != this.lastLookupDataMruIdSaved)
            {
                string settingsMru = string.Empty;
                this.mesaMruHistory.LookupDataMru.GetSettingsToSave(ref settingsMru);
                this.mesaApiUi.SaveUserSettings(SettingsType.LastSeen, settingsMru);
                // Recording the id makes repeated calls skip the save until the MRU list's id
                // changes.
                this.lastLookupDataMruIdSaved = this.mesaMruHistory.LookupDataMru.LookupDataId;
            }
        }

        /// <summary>
        /// LoadLastMruList loads the saved MRU History.
        /// </summary>
        internal void LoadLastMruList()
        {
            // Reads the LastSeen setting into the MRU list and filters it by read rights. The
            // history is then rebuilt from the filtered list, positioned at its end, and the
            // history buttons are refreshed. On a read error the message is shown and nothing is
            // changed. If the filter returns null, the unfiltered loaded list stays as it is.
            if (this.mesaMruHistory != null && this.mesaMruHistory.LookupDataMru != null)
            {
                string mruListSetting = string.Empty;
                DateTime timestamp = DateTime.MinValue;
                string errorsEncountered = this.mesaApiUi.GetUserSettings((int)SettingsType.LastSeen, ref mruListSetting, ref timestamp);
                if (errorsEncountered.Length > 0)
                {
                    MesaUtils.ShowErrMsg(errorsEncountered);
                    return;
                }
                this.mesaMruHistory.LookupDataMru.LoadFromSavedSettings(mruListSetting);
                LookupData mruLastFilteredList = this.mesaApiUi.VerifySecurityRights(this.mesaMruHistory.LookupDataMru, SecurityRights.AllowReadObject);
                if (mruLastFilteredList != null)
                {
                    // The history is cleared and refilled in stored order, so only the entries
                    // that passed the security check remain.
                    this.mesaMruHistory.Clear();
                    for (int index = 0; index < mruLastFilteredList.Count; index++)
                    {
                        this.mesaMruHistory.AddHistory(mruLastFilteredList[index]);
                    }
                }
                // The id is recorded after the rebuild, so an immediate SaveMruIfChanged does not
                // write the freshly loaded list back.
                this.lastLookupDataMruIdSaved = this.mesaMruHistory.LookupDataMru.LookupDataId;
                // Putting the position on the last entry leaves nothing ahead of it, so
                // BuildForwardMenu shows no forward entries.
                this.mesaMruHistory.LookupDataHistory.PositionIndex = this.mesaMruHistory.LookupDataHistory.Count - 1;
                this.EnableHistoryButtons();
            }
        }

        /// <summary>
        /// Runs a fixed sequence of API calls: a schema lookup, a filtered item list, a full
        /// object-list request and a linked-item lookup for fixed addresses. Every result is
        /// discarded, and the empty catch stops any exception from leaving the method.
        /// </summary>
        internal void DeveloperHelps()
        {
            try
            {
                this.mesaApiUi.Schema.GetBillableType();
                this.mesaApiUi.Schema.ObjectListGet(HideModes.ShowAll);
                int filteredCnt;
                Guid resultsId = this.mesaApiUi.FilterItemList(31, ActiveObjects.all, out filteredCnt, -1);
                // The object-list request is made only when the filter matched something. PageSize
                // equals the matched count, so one page starting at index 1 covers every match.
                if (filteredCnt > 0)
                {
                    ObjectListRequest listReq = new ObjectListRequest()
                    {
                        ObjectType = 31,
                        ResultsId = resultsId,
                        PageSize = filteredCnt,
                        StartIndex = 1,
                        Fields = new List<int>() { 1211 },
                        PropertyFields = new List<ObjectField>() { ObjectField.baseCurrency }
                    };
                    this.mesaApiUi.ObjectListRequest(listReq);
                }
                List<string> emailList = new List<string>() { "first.user@mail.example", "second.user@mail.example" };
                List<int> objectTypes = new List<int>() { 3, 1001, 34 };
                this.mesaApiUi.EmailAddressGetAllLinkedItems(emailList, objectTypes);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Synchronized takes a lock on this instance, so calls from different threads run one at a
        /// time. Nothing happens while the app is exiting. ClearAll closes every explorer tab, and
        /// only ListObjects or a ListAll direction leads to listing; any other direction is
        /// ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void ProcessCrmListDirection(FenriNorListDirection fenriNorListDirection)
        {
            if (ExitingApp)
            {
                return;
            }
            if (fenriNorListDirection.ListDirectionToPerform == ListDirection.ClearAll)
            {
                ClearAllLists();
                return;
            }
            if (fenriNorListDirection.ListObjects || fenriNorListDirection.ListDirectionToPerform == ListDirection.ListAll)
            {
                ListLookupData(fenriNorListDirection);
            }
        }

        /// <summary>
        /// Target of the delegate used by ShowMesaObject(LookupRequest). It opens the lookup data
        /// that the request returned.
        /// </summary>
        internal void OpenMesaObjectWithIdOnMainThread(LookupRequest lookupReq)
        {
            if (lookupReq != null)
            {
                ShowMesaObject(lookupReq.LookupDataRet);
            }
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has run the open, unlike the
        /// BeginInvoke used elsewhere in this class.
        /// </summary>
        public void ShowMesaObject(LookupRequest lookupReq)
        {
            this.Invoke(new DelegateToOpenObjectOnMainThread2(OpenMesaObjectWithIdOnMainThread), new object[] { lookupReq });
        }

        /// <summary>
        /// A ShowIndex of -1 with exactly one entry defaults to 0. A valid index opens that entry,
        /// without reloading when the data came from a related list. Any other case is sent on as a
        /// ListItem direction. Example: three entries with ShowIndex -1 go to
        /// ProcessCrmListDirection.
        /// </summary>
        internal void ShowMesaObject(LookupData lookupDat)
        {
            NameGuidType toItem = null;
            bool reloadObject = true;
            if (lookupDat != null)
            {
                if (lookupDat.ShowIndex < 0 && lookupDat.Count == 1)
                {
                    lookupDat.ShowIndex = 0;
                }
                if (lookupDat.ShowIndex > -1 && lookupDat.ShowIndex < lookupDat.Count)
                {
                    toItem = lookupDat.Get(lookupDat.ShowIndex);
                    reloadObject = !lookupDat.OriginatedFromRelatedList;
                    ShowMesaObject(toItem, reloadObject);
                }
                else
                {
                    ProcessCrmListDirection(new FenriNorListDirection(ListDirection.ListItem, false, lookupDat));
                }
            }
        }

        /// <summary>
        /// Ignores a null name type or an empty GuidId. Otherwise it always opens with reload,
        /// which also adds the object to the MRU.
        /// </summary>
        public void ShowMesaObject(NameGuidType nameType)
        {
            if (nameType != null && System.Guid.Empty != nameType.GuidId)
            {
                GetMesaUiFormById(nameType.GuidId);
                ShowMesaObject(nameType, true);
            }
        }

        /// <summary>
        /// Works only while logged in. The explorer is collapsed if it is the active child. With
        /// reload, the object is added to the MRU before its form is activated. An empty GuidId
        /// only refreshes the UI, but the explorer is still synchronised with that id.
        /// </summary>
        internal void ShowMesaObject(NameGuidType nameType, bool reloadObject)
        {
            if (this.mesaApiUi.LoggedIn)
            {
                this._itemExplorerHistoryLoaded = false;
                if (nameType == null)
                {
                    return;
                }
                if (this.itemExplorer != null && this.ActiveMdiChild == this.itemExplorer.Form)
                {
                    this.itemExplorer.Collapse();
                }
                if (Guid.Empty != nameType.GuidId)
                {
                    if (reloadObject)
                    {
                        this.AddOpenedMesaObjToMRU(nameType);
                    }
                    this.ActivateFormWithObject(nameType, reloadObject);
                    if (this._itemExplorerHistoryLoaded)
                    {
                        this._itemExplorerHistoryLoaded = false;
                        return;
                    }
                }
                else
                {
                    this.UpdateUIWithActiveMesaUIForm();
                }

                this.ItemExplorerViewSynch(nameType.GuidId, nameType.Type);
            }
        }

        /// <summary>
        /// Expects exactly two elements, a NameGuidType and then a bool; anything else is ignored.
        /// </summary>
        internal void ActivateFormWithObjectInvoked(System.Collections.ArrayList arlst)
        {
            if (arlst != null && arlst.Count == 2 && arlst[0] is NameGuidType && arlst[1] is bool)
            {
                ActivateFormWithObject((NameGuidType)arlst[0], (bool)arlst[1]);
            }
        }

        /// <summary>
        /// NonModalFormOpened
        /// </summary>
        internal void NonModalFormOpened(MesaUIForm frm)
        {
            // Tracks the form, hooks UIFormsClosed to its Closed event and makes this window its
            // MDI parent. Callers must do this before Show so the form opens as a child.
            NonModalFormsOpened.Add(frm);
            frm.Closed += new System.EventHandler(UIFormsClosed);
            frm.MdiParent = this;
        }

        /// <summary>
        /// Opens a non-modal email form for the given recipient and subject. The related object ids
        /// are handed to the form through ObjectsToRelate.
        /// </summary>
        public void SendEmail(List<Guid> relations, EmailRecipient recipient, string subject)
        {
            EMailForm2 frm = new EMailForm2(MesaApiUi);
            frm.ObjectsToRelate = relations;
            frm.AddRecipient(recipient);
            frm.Subject = subject;
            NonModalFormOpened(frm);
            frm.Show();
        }

        /// <summary>
        /// ItemExplorerSelectChildItem
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="childId"></param>
        private void ItemExplorerSelectChildItem(Guid parentId, Guid childId)
        { 
            // Acts only when the selected row's objectid equals parentId. The row is expanded, its
            // children are refreshed, and the child whose objectid equals childId is selected. If
            // several children match, the last one wins.
            if(this.ActiveTabularVirtualTree != null)
            {
                Infralution.Controls.VirtualTree.Row parentRow = this.ActiveTabularVirtualTree.SelectedRow;
                if(parentRow != null)
                {
                    DataRow dr = parentRow.Item as DataRow;
                    if(dr != null && MesaUtilsBase.ParseGuid(dr["objectid"]) == parentId)
                    {
                        if(!parentRow.Expanded)
                        {
                            parentRow.Expand();
                        }
                        // LinkNewItem calls this right after creating an item, so the children are
                        // refreshed before the new child is searched for.
                        parentRow.UpdateChildren(true, false);
                        if(parentRow.ChildItems != null)
                        {
                            for (int loop = 0; loop < parentRow.ChildItems.Count; loop++)
                            {
                                dr = parentRow.ChildItems[loop] as DataRow;
                                if (dr != null && MesaUtilsBase.ParseGuid(dr["objectid"]) == childId)
                                {
                                    Infralution.Controls.VirtualTree.Row childRow = parentRow.ChildRow(dr);
                                     this.ActiveTabularVirtualTree.SelectedRow = childRow;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns null when no MesaUIForm is active.
        /// </summary>
        internal NameGuidType GetActiveNameType()
        {
            NameGuidType nameType = null;
            MesaUIForm mesaUiFormActive = null;
            if (ActiveMesaUIForm(ref mesaUiFormActive))
            {
                nameType = mesaUiFormActive.ShowingNameType;
            }
            return nameType;
        }

        /// <summary>
        /// Links the new object to the first item selected in the explorer, rather than to the
        /// active form's object.
        /// </summary>
        internal void CreateNewRelatedToSelectedItem(int newObjectType)
        {
            NameGuidType selectedItem = ItemExplorerGetFirstSelectedNameGuidType();
            LinkNewItem(newObjectType, selectedItem);
        }

        /// <summary>
        /// Links the new object to the object shown in the active form. Any exception is reported
        /// through CustomExceptionHandler rather than thrown.
        /// </summary>
        internal void CreateNewRelated(int newObjectType)
        {
            try
            {
                MesaUtilities.NameGuidType currentActiveNameGuidType = this.GetActiveNameType();
                this.LinkNewItem(newObjectType, currentActiveNameGuidType);
            }
            catch (Exception x)
            {
                CustomExceptionHandler.HandleException("Unable to create and relate a new object.", x, false, true);
            }
        }


        /// <summary>
        /// Returns null without showing a dialog when there is no object to link to. If that object
        /// is the one in the active form, the form is saved first. On OK the created item is
        /// returned even when it is not opened. Opening also selects it under its parent in the
        /// explorer.
        /// </summary>
        public NameGuidType LinkNewItem(int objectType, NameGuidType objectToLinkTo)
        {
            NameGuidType newItem = null;
            if (objectToLinkTo != null)
            {
                NameGuidType activeNgt = this.GetActiveNameType();
                if (activeNgt != null && activeNgt.GuidId == objectToLinkTo.GuidId)
                {
                    SaveCurrentFrm();
                }
                using (QuickNew newItemFrm = new QuickNew(objectType, objectToLinkTo))
                {
                    newItemFrm.ShowOpenItemOption = true;
                    newItemFrm.Initialize(mesaApiUi);
                    if (newItemFrm.ShowDialog(this) == DialogResult.OK)
                    {
                        newItem = newItemFrm.CreatedItem;
                        if (newItem != null && newItemFrm.OpenNewItem)
                        {
                            ShowMesaObject(newItem);
                            ItemExplorerSelectChildItem(objectToLinkTo.GuidId, newItem.GuidId);
                        }
                    }
                }
            }
            return newItem;
        }


        internal void ObjectList_Populate(LookupData lookupData)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Runs on the UI thread through UIThreadSafe. It updates the explorer entry,
        /// soft-refreshes an active task list when the object is a task, and applies the change to
        /// the MRU history. The explorer update runs before the null check on NameType.
        /// </summary>
        internal void UpdateObject(NameGuidTypeChange nameTypeChange)
        {
            MesaUtilities.MesaUtils.UIThreadSafe((Control)this, new MethodInvoker(delegate()
            {
                itemExplorer.ObjectUpdate(nameTypeChange.NameType);

                if (nameTypeChange.NameType != null && nameTypeChange.NameType.Type == (int)MesaType.Tasks)
                {
                    //Need to update task list if tasks are updated
                    TaskListForm taskListFrm = null;
                    if (ActiveTaskListForm(ref taskListFrm)){
                        taskListFrm.SoftRefresh();
                    }
                }

                if (mesaMruHistory != null)
                {
                    mesaMruHistory.Update(nameTypeChange);
                }
                return;
            }));
        }

        #endregion Methods 
    }
}
