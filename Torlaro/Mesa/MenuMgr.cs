/*
 * Routes the main window's toolbar, ribbon and context-menu commands and its keyboard shortcuts to
 * the main form, the ribbon-bar manager and its search manager, and fills popup menus just before
 * they drop down. BeforeToolDropdown rebuilds a menu's contents from its tool key.
 * EventHandler_MenuKey, also reached through MenuCommand with a packed argument list, first tests
 * lower-cased key prefixes, then exact keys, and passes any remaining key to
 * ResolveToolbarManagerToolWithKey, which decodes keys built at run time. BuildContextMenu stores
 * the tree view that the context menu belongs to in _activeTreeView. shouldBatchDelete, the Delete
 * key and the select-all command read that field, so they depend on the context menu having been
 * built first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using MesaUtilities;
using MesaUI;
using Mesa.Config;
using CBPresenter;
using Mesa.CBImportWizard;
using Infragistics.Win.UltraWinToolbars;
using GaldaBex;
using GartaTec;
using Infragistics.Win.UltraWinGrid;
using Infralution.Controls.VirtualTree;
using static Mesa.Search;

namespace Mesa
{
    /// <summary>
    /// Apart from the references taken from the main form, the only state it keeps is the tree view
    /// last bound to the tree-view context menu.
    /// </summary>
    public class MenuMgr
    {
        /// <summary>
        /// Main window that owns the tools and carries out most commands; every other reference
        /// below is read from it once in the constructor.
        /// </summary>
        private FenriNor mainForm = null;
        private RibbonBarMgr ribbonBarMgr = null;
        /// <summary>
        /// Holds the shared tool definitions. Menus add instances of a tool by key, so a key is
        /// registered here before it is added to any menu.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1 = null;
        private MesaApiUi mesaApiUi = null;
        /// <summary>
        /// Search manager reached through the ribbon-bar manager, kept here so the search branches
        /// don't walk through the ribbon manager on each call.
        /// </summary>
        private RibbonBarSearchMgr ribbonBarSearchMgr = null;

        /// <summary>
        /// Copies the managers from the form once, so anything the form replaces later is not seen
        /// here. A null form throws at once rather than failing later in a handler.
        /// </summary>
        public MenuMgr(FenriNor _mainForm)
        {
            if(_mainForm != null)
            {
                mainForm = _mainForm;

                ribbonBarMgr = _mainForm.ribbonBarMgr;
                mesaApiUi = _mainForm.mesaApiUi;
                ultraToolbarsManager1 = _mainForm.ultraToolbarsManager;

                // Read through the form's ribbon-bar manager, so that manager has to exist on the
                // form before this constructor runs.
                ribbonBarSearchMgr = mainForm.ribbonBarMgr.ribbonBarSearchMgr;
            }
            else
                throw new Exception("Null parameter.");
        }
        /// <summary>
        /// Unpacks a three-element list in a fixed order: sender, ToolEventArgs, then the key
        /// string. A wrong element type fails on the cast, and a shorter list fails on the index.
        /// </summary>
        public void MenuCommand(ArrayList arglist)
        {
            EventHandler_MenuKey(arglist[0], (ToolEventArgs)arglist[1], (string)arglist[2]);
        }

        /// <summary>
        /// Rebuilds the contents of a popup each time it opens, so the menu reflects the current
        /// selection, login and history. Setting e.Cancel stops the dropdown from opening when
        /// there is nothing to show.
        /// </summary>
        public void BeforeToolDropdown(object sender, BeforeToolDropdownEventArgs e)
        {
            switch (e.Tool.Key)
            {
                case "mnuContextNewRelated":
                    {
                        mainForm.BuildNewRelatedMenu();
                        break;
                    }
                case "mnuContextTreeview":
                    {
                        BuildContextMenu();
                        break;
                    }
                // Fixed subtype menu: parent type 0 under the key "mnuSubType". When nothing is
                // built, the tool is disabled as well as cancelled, so it can't be opened again
                // while empty.
                case "mnuContextSubType":
                    {
                            string menuKey = "mnuSubType";
                            int parentMenuType = 0;
                            if(!mainForm.BuildSubTypeMenu(e.Tool as PopupMenuTool, parentMenuType, menuKey, false))
                            {
                                e.Tool.SharedProps.Enabled = false;
                                e.Cancel = true;
                            }
                            break;
                    }
                case "mnuContextPrint":
                    {
                        // The print submenu is built only while a tabular tree is active. It
                        // passes that tree's selected object type and the context "ItemExplorer",
                        // the same string the report_id_ branch of EventHandler_MenuKey uses to
                        // run the report against the item explorer.
                        TabularVirtualTree ActiveTVT = mainForm.ActiveTabularVirtualTree;
                        if(ActiveTVT != null)
                            mainForm.BuildPrintSubMenu(mainForm.ActiveTabularVirtualTree.SelectedObjectType, e.Tool as PopupMenuTool, "ItemExplorer", true);
                        break;
                    }
                // The plain and _RB (ribbon) back, forward and recent tools are separate tools,
                // and each one builds its own list.
                case "mnuNavigateBack_RB":
                    {
                        mainForm.BuildBackMenu_RB();
                        break;
                    }
                case "mnuNavigateBack":
                    {
                        mainForm.BuildBackMenu();
                        break;
                    }
                case "mnuNavigateForward":
                    {
                        mainForm.BuildForwardMenu();
                        break;
                    }
                case "mnuNavigateForward_RB":
                    {
                        mainForm.BuildForwardMenu_RB();
                        break;
                    }
                case "mnuNavigateRecent_RB":
                    {
                        mainForm.BuildRecentMenu_RB();
                        break;
                    }
                case "mnuNavigateRecent":
                    {
                        mainForm.BuildRecentMenu();
                        break;
                    }
                case "mnuFileConnectRB":
                    {
                        mainForm.LoadConnectionMenu_RB();
                        break;
                    }
                // The popup's instance tag carries the object type whose views are listed; see
                // BuildQuickBarMenu.
                case "ListByTag":
                    {
                        BuildQuickBarMenu(e.Tool as PopupMenuTool);
                        break;
                    }
                case "QuickReports":
                    {
                        BuildQuickReportsMenu(e.Tool as PopupMenuTool);
                        break;
                    }
                case "mnuTaskListPrint":
                    {
                        BuildTaskListReportsMenu(e.Tool as PopupMenuTool);
                        break;
                    }
                case "Admin_ItemToCustomize":
                    {
                        // Fills the object-type gallery with every show mode, keyed by this tool's
                        // own key.
                        ribbonBarMgr.ribbonBarSearchMgr.FillGalleryObjectList(e.Tool.Key, ShowModes.ALL);
                        break;
                    }
                case "rbNewItem":
                    {
                        ribbonBarMgr.InitNewItemGallery();
                        break;
                    }
                case "rbSearchAndLink":
                    {
                        ribbonBarMgr.InitSearchAndLinkGallery();
                        break;
                    }
                case "rbRelateNew":
                    {
                        ribbonBarMgr.InitLinkNewGallery();
                        break;
                    }
                // Ends here without work, so this key never reaches the prefix checks in the
                // default branch.
                case "QuickSearch_Field":
                    {
                        break;
                    }
                default:
                    {
                        // Nested subtype menus carry their parent subtype id after the prefix.
                        // Unlike the fixed "mnuContextSubType" case, an empty result only cancels
                        // the dropdown and leaves the tool enabled.
                        if (e.Tool.Key.StartsWith("mnuSubType_"))
                        {
                            int tempMenuID = MesaUtils.RetrieveToolId(e.Tool.Key);
                            if (!mainForm.BuildSubTypeMenu(e.Tool as PopupMenuTool, tempMenuID, "mnuSubType", false))
                            {
                                e.Cancel = true;
                            }
                        }
                        else if (e.Tool.Key.StartsWith("mnuFileNew_"))
                        {
                            // File-new keys carry two ids, a parent type and a subtype. The menu
                            // key passed on is rebuilt from the parent type alone: for example,
                            // parent type 5 gives "mnuFileNew_5" whatever the subtype. The build
                            // result is not checked, so this dropdown is never cancelled.
                            int parentMenuType = 0;
                            int subTypeID = 0;
                            MesaUtils.RetrieveToolId(e.Tool.Key, out parentMenuType, out subTypeID);
                            string menuKey = string.Format("mnuFileNew_{0}", parentMenuType);
                            mainForm.BuildSubTypeMenu(e.Tool as PopupMenuTool, parentMenuType, subTypeID, menuKey, 0, true);
                            break;
                        }
                        else if (e.Tool.Key.StartsWith("NewActivity_") || e.Tool.Key.StartsWith("ContextNewActivity_"))
                        {
                            // Covers both the ribbon and context forms of the activity menu. Child
                            // popups created by BuildNewActivityMenu keep the same prefix, so
                            // opening them arrives here again, one level deeper.
                            if (!BuildNewActivityMenu(e.Tool as PopupMenuTool))
                            {
                                e.Cancel = true;
                            }
                        }
                        break;
                    }
            }
        }


        /// <summary>
        /// Set only by BuildContextMenu, from the context menu's tag. It is null until then and
        /// keeps the last value between builds.
        /// </summary>
        private MesaUI.TabularVirtualTree _activeTreeView = null;

        /// <summary>
        /// May differ from mainForm.ActiveTabularVirtualTree, which most other handlers use; this
        /// one is the tree the context menu was last built for.
        /// </summary>
        public MesaUI.TabularVirtualTree ActiveTreeViewOld
        {
            get { return _activeTreeView; }
        }

        /// <summary>
        /// True only when the remembered tree has more selected rows than its own threshold. With a
        /// threshold of 100, 101 selected rows give true and exactly 100 give false. A null tree
        /// gives false.
        /// </summary>
        private bool shouldBatchDelete()
        {
            if (this._activeTreeView != null)
            {
                int batchLimit = _activeTreeView.GetBatchDeletionThreshold();
                if (this._activeTreeView.SelectedRows.Count > batchLimit) return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the enabled and visible state of the tree-view context menu for the tree stored in
        /// the menu's tag. Every direct item is first set by one flag, and individual items are
        /// then overridden, so the later per-item calls win.
        /// </summary>
        internal void BuildContextMenu()
        {
            // A toolbar set without this menu leaves nothing to update.
            if (!ultraToolbarsManager1.Tools.Exists("mnuContextTreeview")) return;

            bool isRelatedRow = false;

            PopupMenuTool context_menu = (PopupMenuTool)ultraToolbarsManager1.Tools["mnuContextTreeview"];
            // Whoever opens the menu puts the tree in its tag. A missing tag, or a tag of another
            // type, sets the field to null and returns, so shouldBatchDelete then reports false.
            _activeTreeView = context_menu.Tag as MesaUI.TabularVirtualTree;
            if (_activeTreeView == null) return;

            // A selection only counts while an API object exists and the user is logged in. When
            // logged out this is false, none of the overrides below run, and every item ends
            // disabled.
            bool treeRowsSelected = (_activeTreeView.SelectedRows.Count > 0 && mesaApiUi != null && mesaApiUi.LoggedIn);

            //Related Probability, Split, and Role and Merge can only be done on objects
            //that are related to the tree root
            if (treeRowsSelected)
            {
                // Rows below level 1 are related items rather than direct children of the root. A
                // level-2 row enables set primary, set relation and unlink; a level-1 row leaves
                // them disabled.
                if (_activeTreeView.SelectedRow.Level > 1)  //..Level 0 is the Rootnode
                {
                    isRelatedRow = true;
                }
            }

            // Only the menu's direct items are touched here; nested submenus are handled by their
            // own builders.
            for (int i = 0; i < context_menu.Tools.Count; i++)
            {
                context_menu.Tools[i].SharedProps.Enabled = treeRowsSelected;
            }

            if (mesaApiUi != null && mesaApiUi.LoggedIn)
            {
                int selCount = this.mainForm.ItemExplorerGetSelectedCount();

                // Open-message stays visible only for zero or one selected row in a tree whose
                // object type is email. The type check uses the form's active tree, not
                // _activeTreeView.
                this.mainForm.ToolBaseHide("Email_OpenMSG", selCount > 1 || this.mainForm.ActiveTabularVirtualTree.ObjectType != (int)AppObjType.EMAIL);
                this.mainForm.ToolBaseEnable("mnuContextSetPrimary", isRelatedRow);
                this.mainForm.ToolBaseEnable("mnuContextSetRelation", isRelatedRow);
                this.mainForm.ToolBaseEnable("Context_Unlink", isRelatedRow);
                // Merging needs at least two selected items.
                this.mainForm.ToolBaseEnable("Context_Merge", selCount > 1);
                this.mainForm.ToolBaseEnable("Context_Properties", _activeTreeView.SelectedRows.Count == 1);

                // Batch delete and ordinary delete are mutually exclusive: exactly one of the two
                // stays visible, chosen by the same threshold the Delete key uses.
                bool batchDelete = shouldBatchDelete();
                this.mainForm.ToolBaseHide("mnuBatchDelete", !batchDelete);
                this.mainForm.ToolBaseHide("Context_Delete", batchDelete);

                // Rename needs exactly one selection. The tree must also have a name column, or
                // the selected row must not sit directly under the root row.
                this.mainForm.ToolBaseEnable("Context_Rename", selCount == 1 && (_activeTreeView.GetObjectNameColumn() != null || _activeTreeView.SelectedRow.ParentRow != _activeTreeView.RootRow));
                this.mainForm.ToolBaseEnable("Context_ScheduleAppointment", treeRowsSelected);
                this.mainForm.ToolBaseEnable("Context_ScheduleTask", treeRowsSelected);

                // Export, mail merge and print each need a selection and their own user
                // permission.
                this.mainForm.ToolBaseEnable("mnuContextExport", treeRowsSelected && mesaApiUi.HasSecurityRights(UserPermissions.ExportView));
                this.mainForm.ToolBaseEnable("Context_DoMailMerge", treeRowsSelected && mesaApiUi.HasSecurityRights(UserPermissions.Export));
                this.mainForm.ToolBaseEnable("mnuContextPrint", treeRowsSelected && mesaApiUi.HasSecurityRights(UserPermissions.Reports));
                // Paste follows the clipboard manager's state, not the selection.
                this.mainForm.ToolBaseEnable("Context_Paste", this.mainForm.clipboardMgr.Clipboard_HasItem);
                this.mainForm.ToolBaseEnable("mnuContextNewRelated", (selCount == 1));


                // The set-inactive, subtype and relationship menus are refreshed only when rows
                // are selected; otherwise they stay disabled from the loop above.
                if (treeRowsSelected)
                {
                    this.mainForm.EnableSetInactiveMenus();
                    this.mainForm.EnableSubTypeMenu();

                    BuildRelationshipMenu(0);
                }
            }
        }

        /// <summary>
        /// Finds the relationship menu and its add and set submenus, and stops if any one of the
        /// three is missing. Both submenus are then emptied before their state is set.
        /// </summary>
        internal void BuildRelationshipMenu(int childType)
        {
            PopupMenuTool pmtRelationshipTool = null;
            PopupMenuTool pmtAddRelationTool = null;
            PopupMenuTool pmtSetRelationshipTool = null;

            if (ultraToolbarsManager1.Tools.Exists("mnuContextRelationship"))
                pmtRelationshipTool = ultraToolbarsManager1.Tools["mnuContextRelationship"] as PopupMenuTool;

            if (ultraToolbarsManager1.Tools.Exists("mnuContextAddRelation"))
                pmtAddRelationTool = ultraToolbarsManager1.Tools["mnuContextAddRelation"] as PopupMenuTool;

            if (ultraToolbarsManager1.Tools.Exists("mnuContextSetRelation"))
                pmtSetRelationshipTool = ultraToolbarsManager1.Tools["mnuContextSetRelation"] as PopupMenuTool;

            if (pmtRelationshipTool == null || pmtAddRelationTool == null || pmtSetRelationshipTool == null) return;

            pmtSetRelationshipTool.Tools.Clear();
            pmtAddRelationTool.Tools.Clear();

            // The add and set submenus copy the parent relationship menu's visibility, so the
            // three are shown or hidden together.
            pmtAddRelationTool.SharedProps.Visible = pmtRelationshipTool.SharedProps.Visible;
            pmtSetRelationshipTool.SharedProps.Visible = pmtRelationshipTool.SharedProps.Visible;
            pmtSetRelationshipTool.SharedProps.Enabled = pmtSetRelationshipTool.Tools.Count > 0;

            // The clear entry is a single shared tool, created in the toolbars manager the first
            // time, then added as an instance marked first in its group so a separator sets it
            // apart.
            if (pmtSetRelationshipTool.SharedProps.Enabled && !pmtSetRelationshipTool.Tools.Exists("mnuRelationship_0"))
            {
                if (!ultraToolbarsManager1.Tools.Exists("mnuRelationship_0"))
                {
                    ButtonTool buttonTool = new ButtonTool("mnuRelationship_0");
                    buttonTool.SharedProps.Caption = "Clear Relationships";
                    ultraToolbarsManager1.Tools.Add(buttonTool);
                }
                pmtSetRelationshipTool.Tools.AddTool("mnuRelationship_0");
                pmtSetRelationshipTool.Tools["mnuRelationship_0"].InstanceProps.IsFirstInGroup = true;
            }
        }

        #region Quick Bar

        /// <summary>
        /// Builds one button per saved view of the object type held in the menu's instance tag,
        /// followed by a "New Custom View..." entry. The tags set here are read back in the
        /// itemlist_ branch of EventHandler_MenuKey. Any exception goes to the shared handler, and
        /// the menu keeps whatever was built up to that point.
        /// </summary>
        private void BuildQuickBarMenu(PopupMenuTool menuTool)
        {
            if (menuTool != null)
            {
                try
                {
                    menuTool.Tools.Clear();
                    // The object type comes from the instance tag, with 0 passed as the fallback
                    // value.
                    int objectType = MesaUtilsBase.ParseInteger(menuTool.InstanceProps.Tag, 0);
                    string queryName = this.mesaApiUi.Schema.ObjectNameGet(objectType);

                    DataSet dsItemLists = new DataSet();
                    this.mesaApiUi.TabularViewGet(objectType, MesaApi.TabularViewType.All, false, false, ref dsItemLists);
                    // Applied before the table count is checked, so the menu reflects the dataset
                    // as this call leaves it.
                    ItemListForm.VerifyAllItemsEntry(mesaApiUi, objectType, ref dsItemLists);

                    // Any result other than exactly one table leaves the already cleared menu
                    // empty.
                    if (dsItemLists.Tables.Count != 1)
                        return;

                    string toolKey;
                    ButtonTool toolTab = null;

                    foreach (DataRow itemlistRow in dsItemLists.Tables[0].Rows)
                    {
                        // Each view gets the key "itemlist_{id}". Rows whose id doesn't parse all
                        // map to "itemlist_-1".
                        int rowData = MesaUtilsBase.ParseInteger(itemlistRow["id"], -1);
                        toolKey = string.Format("itemlist_{0}", rowData);

                        // A tool definition is registered once per key and reused by later builds.
                        // The caption, tag and bold style are set on the instance, which is
                        // created fresh on each build.
                        if (!menuTool.ToolbarsManager.Tools.Exists(toolKey))
                        {
                            ButtonTool buttonTool = new ButtonTool(toolKey);
                            menuTool.ToolbarsManager.Tools.Add(buttonTool);
                        }

                        toolTab = menuTool.Tools.AddTool(toolKey) as ButtonTool;
                        // The whole row is stored so the menu handler can build a TabularViewInfo
                        // from it without another query.
                        toolTab.InstanceProps.Tag = itemlistRow;
                        toolTab.InstanceProps.Caption = MesaUtilsBase.ParseString(itemlistRow["name"]);

                        // The default view is shown in bold at both large and small sizes.
                        if (MesaUtilsBase.ParseBoolean(itemlistRow["default"]))
                        {
                            toolTab.InstanceProps.AppearancesLarge.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                            toolTab.InstanceProps.AppearancesSmall.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                        }
                    }

                    // Add New Custom Views
                    toolKey = "itemlist_new";
                    // The "new" entry is added after every view, so it comes last.
                    if (!menuTool.ToolbarsManager.Tools.Exists(toolKey))
                    {
                        ButtonTool buttonTool = new ButtonTool(toolKey);
                        menuTool.ToolbarsManager.Tools.Add(buttonTool);
                    }

                    toolTab = menuTool.Tools.AddTool(toolKey) as ButtonTool;
                    // Stored as a boxed int; the menu handler unboxes it with an int cast, so this
                    // tag has to stay an int.
                    toolTab.InstanceProps.Tag = objectType;
                    toolTab.InstanceProps.Caption = "New Custom View...";
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                }
            }
        }

        #endregion Quick Bar

        private void BuildQuickReportsMenu(PopupMenuTool menuTool)
        {
            // Object type -1 with the context "Ribbon", which the report_id_ branch routes to
            // RibbonRunReport.
            mainForm.BuildPrintSubMenu(-1, menuTool, "Ribbon", true);
        }

        private void BuildTaskListReportsMenu(PopupMenuTool menuTool)
        {
            // The task object type with the context "TaskList", which routes report runs to
            // TaskListRunReport.
            mainForm.BuildPrintSubMenu((int)AppObjType.TASK, menuTool, "TaskList", false);
        }

        /// <summary>
        /// The digits after the last underscore of the menu key are the parent activity subtype.
        /// For "NewActivity_7", the parent is 7, and each child subtype with id 12 gets the key
        /// "NewActivity_12". Returns true when at least one child subtype was added; the menu is
        /// emptied first in every case.
        /// </summary>
        private bool BuildNewActivityMenu(PopupMenuTool menuTool)
        {
            bool bFoundItem = false;

            if (menuTool != null)
            {
                menuTool.Tools.Clear();

                int parentSubTypeId = -1;
                int activityTypeId = (int)AppObjType.ACTIVITY;

                int lastIndexOf_ = menuTool.Key.LastIndexOf('_');
                string subMenuKey = string.Empty;
                // Needs an underscore that is not the last character. "NewActivity_" or a key with
                // no underscore leaves the parent at -1, so the method returns false with an empty
                // menu.
                if ((lastIndexOf_ >= 0) && (lastIndexOf_ < (menuTool.Key.Length - 1)))
                {
                    // A non-numeric suffix also falls back to -1 and yields no items.
                    parentSubTypeId = MesaUtilsBase.ParseInteger(menuTool.Key.Substring(lastIndexOf_ + 1), -1);

                    subMenuKey = menuTool.Key.Substring(0, lastIndexOf_);
                }

                if (parentSubTypeId >= 0)
                {
                    // Build a list of child sub types
                    List<SchemaSubType> SubTypeArray = this.mesaApiUi.Schema.SubTypeArrayGet(activityTypeId, parentSubTypeId, MesaSchema.SubTypeDepth.ChildrenOnly, false);

                    if (SubTypeArray != null && SubTypeArray.Count > 0)
                    {
                        bFoundItem = true;

                        ToolBase toolTab = null;
                        SchemaSubType schemaSubType = null;
                        string toolKey = string.Empty;

                        // Both icons are fetched once, before the loop, and shared by every entry.
                        System.Drawing.Image imgAppointment = mesaApiUi.ImageManager.GetImage("Appointment", ImageSize.Image16x16);
                        System.Drawing.Image imgTask = mesaApiUi.ImageManager.GetImage((int)AppObjType.TASK, ImageSize.Image16x16);

                        for (int i = 0; i < SubTypeArray.Count; i++)
                        {
                            schemaSubType = SubTypeArray[i];

                            toolKey = string.Format("{0}_{1}", subMenuKey, schemaSubType.Id);

                            // Subtypes with children become popups with a segmented arrow, whose
                            // key sends their own dropdown back through BeforeToolDropdown into
                            // this method. Subtypes without children become plain buttons.
                            if (schemaSubType.HasChildren)
                            {
                                PopupMenuTool toolMenu = new PopupMenuTool(toolKey);
                                toolMenu.DropDownArrowStyle = DropDownArrowStyle.Segmented;
                                toolTab = toolMenu as PopupMenuTool;
                            }
                            else
                            {
                                toolTab = new ButtonTool(toolKey);
                            }

                            toolTab.SharedProps.Caption = schemaSubType.Name;
                            // Appointment-type subtypes get the appointment icon; every other
                            // subtype gets the task icon.
                            if (MesaActivityWorker.ActivitySubTypeIsAppointmentType(mesaApiUi, schemaSubType.Id))
                            {
                                toolTab.SharedProps.AppearancesSmall.Appearance.Image = imgAppointment;
                            }
                            else
                            {
                                toolTab.SharedProps.AppearancesSmall.Appearance.Image = imgTask;
                            }

                            //If the key has been added already, remove it and add it again to avoid losing the index
                            if (ultraToolbarsManager1.Tools.Exists(toolKey))
                                ultraToolbarsManager1.Tools.Remove(ultraToolbarsManager1.Tools[toolKey]);
                            // The tool built in this pass becomes the registered definition for
                            // the key, so its caption and icon are the ones shown.
                            ultraToolbarsManager1.Tools.Add(toolTab);

                            // The instance is added to this menu only after its definition is
                            // registered in the toolbars manager.
                            menuTool.Tools.AddTool(toolKey);
                        }
                    }
                }
            }

            return bFoundItem;
        }

        /// <summary>
        /// Needs the reports permission. It shows the gallery modally, and on OK with a selected
        /// report it binds that report to data according to its source, then opens a preview. When
        /// the source can't be satisfied, it shows an info message and returns without a preview.
        /// </summary>
        private void DisplayReportGalleryDialog()
        {
            if (mesaApiUi.HasSecurityRights(UserPermissions.Reports))
            {
                QueryBuilderInvoker queryBuilderInvoker = new QueryBuilderInvoker();
                using (ReportGallery reportGallery = new ReportGallery(this.mesaApiUi, queryBuilderInvoker))
                {
                    reportGallery.ShowDialog();
                    if (reportGallery.DialogResult == DialogResult.OK)
                    {
                        if (reportGallery.SelectedReport == null)
                            return;

                        // Repaints the main window, after the dialog has closed, before the report
                        // is prepared.
                        mainForm.Update();

                        Report report = new Report(mesaApiUi, reportGallery.SelectedReport);

                        report.OneTimeSubreportInfo = reportGallery.OneTimeSubreportInfo;

                        // Search-result reports need a non-empty item explorer holding the
                        // report's object type; the explorer's result set id is then bound to the
                        // report.
                        if (reportGallery.SelectedReport.Source == ReportSource.SearchResults)
                        {
                            if (mainForm.ItemExplorerGetItemCount() == 0)
                            {
                                MesaUtils.ShowInfoMsg("Item Explorer is empty.");
                                return;
                            }

                            if (mainForm.ItemExplorerGetObjectType() != report.ObjectType)
                            {
                                MesaUtils.ShowInfoMsg("Item Explorer content is not of the right type to run this report.");
                                return;
                            }
                            else
                            {
                                report.ResultsetID = mainForm.ItemExplorerGetResultsID();
                            }
                        }

                        // Form reports need the active MDI child to be a MesaUIForm of the
                        // report's type; the object that form is showing becomes the report's
                        // object.
                        if (reportGallery.SelectedReport.Source == ReportSource.Form)
                        {
                            if (mainForm.ActiveFormIsMesaUIForm() && (((MesaUIForm)mainForm.ActiveMdiChild).PluginType == report.ObjectType))
                            {
                                report.ObjectID = ((MesaUIForm)mainForm.ActiveMdiChild).ShowingObjectId;
                            }
                            else
                            {
                                MesaUtils.ShowInfoMsg("No item of the report type is currently displayed.");
                                return;
                            }
                        }

                        // The preview is shown modeless and is not disposed here, so it outlives
                        // the using block that disposes the gallery.
                        ReportPreview reportPreview = new ReportPreview(report);
                        reportPreview.Show();
                    }
                }
            }
        }

        #region --- Eevent handlers ---
        /// <summary>
        /// -- Function --
        /// This function handles and routes keystrokes.
        /// </summary>
        public void EventHandler_KeyStroke(object sender, KeyEventArgs e)
        {
            // Many cases test e.Control first, so plain letter keys go on to the focused control.
            // Where a shortcut runs, e.Handled is usually set so the key isn't processed again by
            // that control.
            switch (e.KeyCode)
            {
                // Acts only while the active tabular tree has focus, so Delete in other controls
                // keeps its normal meaning. Batch or single delete is chosen by shouldBatchDelete,
                // which reads the tree from the last context-menu build rather than activeTvt.
                case Keys.Delete:
                    {
                        TabularVirtualTree activeTvt = mainForm.ActiveTabularVirtualTree;
                        if (activeTvt != null && activeTvt.ContainsFocus)
                        {
                            if (shouldBatchDelete())
                                mainForm.BatchDelete();
                            else
                                mainForm.RemoveSelectedItems();
                            e.Handled = true;
                            return;
                        }
                        TaskListForm taskListFrm = null;
                        // Without a focused tree, Delete goes to an open task list form if there
                        // is one.
                        if (mainForm.ActiveTaskListForm(ref taskListFrm))
                        {
                            taskListFrm.DeleteItems();
                            return;
                        }
                        break;
                    }

                case Keys.F: //Find Object 
                    {
                        if (e.Control)
                        {
                            mainForm.ShowFindWindow();
                            e.Handled = true;
                        }
                        break;
                    }

                case Keys.F3: //Find Object 
                    {
                        mainForm.ShowFindWindow();
                        e.Handled = true;
                        break;
                    }

                case Keys.F5:   //Refresh
                    {
                        mainForm.RefreshCurrentObject();
                        e.Handled = true;
                        return;
                    }

                case Keys.F6:   //Quick Find
                    {
                        mainForm.ShowFindWindow(3);
                        e.Handled = true;
                        break;
                    }

                // Ctrl+F7 starts the new import wizard and Alt+F7 the basic import. With both
                // modifiers the Ctrl branch wins, and plain F7 does nothing.
                case Keys.F7:
                    {
                        if (e.Control)
                        {
                            mainForm.RunImportWizardNew();
                            e.Handled = true;
                        }
                        else if (e.Alt)
                        {
                            mainForm.RunBasicImport();
                            e.Handled = true;
                        }
                        break;
                    }

                case Keys.F8:
                    {
                        if (e.Control)
                        {
                            // Ctrl+F8 fetches alerts, the same call the alerts menu items make.
                            mainForm.GetAlertsAsync(true);
                        }
                        break;
                    }

                case Keys.F12:   // Advanced Search!
                    {
                        mainForm.ShowFindWindow(4);
                        e.Handled = true;
                        break;
                    }

                case Keys.P:
                    {
                        if (e.Control)
                        {
                            DisplayReportGalleryDialog();
                        }
                        break;
                    }

                case Keys.V:    // Paste as link.
                    {
                        // Ctrl+V pastes as a link only while the item tree has focus; elsewhere
                        // the key is left unhandled, so text boxes keep their normal paste.
                        if (e.Control)
                        {
                            TabularVirtualTree activeTvt = mainForm.ActiveTabularVirtualTree;
                            if (activeTvt != null && activeTvt.ContainsFocus)
                            {
                                mainForm.clipboardMgr.Clipboard_PasteAsLink();
                                e.Handled = true;
                                break;
                            }
                        }
                        break;
                    }

                case Keys.Q:
                    {
                        break;
                    }

                case Keys.R:
                    {
                        if (e.Control)
                        {
                            MesaUtils.ShowInfoMsg("Relate");
                        }
                        break;
                    }
                case Keys.S:
                    {
                        // Stored Query
                        break;
                    }

                case Keys.F1:
                    {
                        MesaUtils.ShowHelpFile(mainForm);
                        e.Handled = true;
                        break;
                    }

                case Keys.U:
                    {
                        if (e.Control)
                        {
                            this.mainForm.ManageUsers();
                            e.Handled = true;
                        }
                        break;
                    }

                case Keys.E:
                    {
                        // Edit Query
                        break;
                    }

                case Keys.T:
                    {
                        // Task Report
                        break;
                    }

                case Keys.D:
                    {
                        // Ctrl+D removes the selected items directly, without the batch-threshold
                        // check that Delete makes.
                        if (e.Control)
                        {
                            TabularVirtualTree activeTvt = this.mainForm.ActiveTabularVirtualTree;
                            if (activeTvt != null && activeTvt.ContainsFocus)
                            {
                                this.mainForm.RemoveSelectedItems();
                                e.Handled = true;
                            }
                        }
                        break;
                    }

                case Keys.C:
                    {
                        // Ctrl+C copies explorer items only while the tree has focus, under the
                        // same rule as Ctrl+V.
                        if (e.Control)
                        {
                            TabularVirtualTree activeTvt = this.mainForm.ActiveTabularVirtualTree;
                            if (activeTvt != null && activeTvt.ContainsFocus)
                            {
                                this.mainForm.ItemExplorerCopyToClipboard();
                                e.Handled = true;
                            }
                        }
                        break;
                    }

                case Keys.F2:
                    {
                        // Refresh Query
                        break;
                    }

                case Keys.F4:
                    {
                        // Runs Query
                        break;
                    }

                // D1 and D2 are the top-row digit keys: Ctrl+2 opens the calendar and Ctrl+1
                // starts an email.
                case Keys.D2:
                    {
                        if (e.Control)
                        {
                            this.mainForm.ShowCalendar();
                            e.Handled = true;
                        }
                        break;
                    }

                case Keys.D1:
                    {
                        if (e.Control)
                        {
                            this.mainForm.SendEmail();
                            e.Handled = true;
                        }
                        break;
                    }

                case Keys.B:
                    {
                        break;
                    }
                case Keys.G:
                    {
                        break;
                    }
                case Keys.H:
                    {
                        //Selects the Main ribbon tab when ctrl+h is pressed.
                        if (e.Control)
                        {
                            // The ribbon must contain a tab keyed "Main".
                            ultraToolbarsManager1.Ribbon.SelectedTab = ultraToolbarsManager1.Ribbon.Tabs["Main"];
                            e.Handled = true;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// -- Function --
        /// This function handles the menu key... a final destination for all menu keys without explicit function.
        /// </summary>
        public void EventHandler_MenuKey(object sender, ToolEventArgs e, string key)
        {
            // Prefix tests use this lower-cased copy, so they ignore case. The exact-key switch
            // further down uses the original key and is case-sensitive. The first matching prefix
            // wins. "homepagecolumn_" keys don't reach the "homepage_" branch, because their ninth
            // character is 'c' rather than '_'.
            string _key = key.ToLower();

            if (_key.StartsWith("tvselectall"))
            {
                // Uses the tree stored by BuildContextMenu, so the context menu has to have been
                // built before this command can run.
                _activeTreeView.SelectAllRows();
            }
            else if (_key.StartsWith("rbshowalerts"))
            {
                mainForm.GetAlertsAsync(true);
            }
            else if (_key.StartsWith("rbimport"))
            {
                mainForm.RunImportWizardNew();
            }
            else if (_key.StartsWith("mnuprint"))
            {
                DisplayReportGalleryDialog();
            }
            else if (_key.StartsWith("dashboard_"))
            {
                // The original, case-preserved key is passed on to the ribbon handlers.
                ribbonBarMgr.ProcessKey_Dashboard(key);
            }
            else if (_key.StartsWith("homepage_"))
            {
                ribbonBarMgr.ProcessKey_HomePage(key);
            }
            else if (_key.StartsWith("homepagecolumn_"))
            {
                ribbonBarMgr.ProcessKey_HomePageColumns(key);
            }
            else if (_key.StartsWith("charts_"))
            {
                ribbonBarMgr.ProcessKey_Charts(key);
            }
            else if (_key.StartsWith("security_"))
            {
                ribbonBarMgr.ProcessSecurityChange(e.Tool);
            }
                //Email Preview
            else if (_key.StartsWith("email_"))
            {
                // Opens the preview for the first selected object only.
                List<Guid> idList = mainForm.GetSelectedObjectListAsGuidList();
                ribbonBarMgr.OpenMSGEmail_EmailPreview(idList[0]);
            }
            else if (_key.StartsWith("admin_itemtocustomize_"))
            {
                ribbonBarMgr.ObjectListToolSelected(e.Tool as PopupGalleryTool, key);
            }
            else if (_key.StartsWith("processbytag_"))
            {
                // The shared tag is offered to the ribbon manager first. Only when that reports it
                // unhandled is the instance tag, if it is a string, passed to the local
                // ProcessActionKey.
                string toolKeyTag = e.Tool.SharedProps.Tag as string;

                if (!ribbonBarMgr.ProcessActionKey(toolKeyTag))
                {
                    string tag = e.Tool.InstanceProps.Tag as string;
                    if (tag != null)
                    {
                        this.ProcessActionKey(tag);
                    }
                }
            }
            else if (_key.StartsWith("schedule_"))
            {
                mainForm.ActivityFilterChanged(e.Tool as StateButtonTool);
            }
            else if (_key.StartsWith("newactivity_") || _key.StartsWith("contextnewactivity_"))
            {
                ribbonBarMgr.ScheduleActivity(e.Tool.Key);
            }
            else if (_key.StartsWith("report_id_"))
            {
                // The shared tag must be a ReportInfoContext. Its context string selects the
                // runner, "AppMenu" shares the ribbon path, and any other context does nothing.
                ReportInfoContext infoContext = (ReportInfoContext)e.Tool.SharedProps.Tag;
                string context = infoContext.context;
                switch(context)
                {
                    case "ItemExplorer":
                        {
                            mainForm.ItemExplorerRunReport(infoContext.reportInfo);
                            break;
                        }

                    case "Ribbon":
                    case "AppMenu":
                        {
                            mainForm.RibbonRunReport(infoContext.reportInfo);
                            break;
                        }

                    case "TaskList":
                        {
                            mainForm.TaskListRunReport(infoContext.reportInfo);
                            break;
                        }
                }
            }
            else if (_key.StartsWith("itemlist_"))
            {
                ItemListForm itemListFrm;
                // Compared against the lower-cased key; this matches the "itemlist_new" key
                // created in BuildQuickBarMenu, whose instance tag holds the object type.
                if (_key == "itemlist_new")
                {
                    int ObjectType = (int)e.Tool.InstanceProps.Tag;

                    itemListFrm = ItemListForm.CreateNew(mainForm,
                                                         mainForm.ItemExplorerViewSize,
                                                         mainForm.ToolbarMgr, 
                                                         mainForm.ItemExplorer.FormToMesaUI, 
                                                         mesaApiUi, 
                                                         ObjectType);
                }
                else
                {
                    // Other itemlist_ keys carry the view's DataRow from BuildQuickBarMenu; an
                    // object type that doesn't parse becomes -1.
                    DataRow dataRow = e.Tool.InstanceProps.Tag as DataRow;
                    int objectType = MesaUtilsBase.ParseInteger(dataRow["objecttype"], -1);
                    TabularViewInfo tabularViewInfo = new TabularViewInfo(dataRow);

                    itemListFrm = new ItemListForm(this.mesaApiUi, objectType, mainForm.ItemExplorerViewSize, tabularViewInfo, null, mainForm, mainForm.ToolbarMgr, mainForm.ItemExplorer.FormToMesaUI, ItemListForm.Position.Bottom);
                }

                if (itemListFrm != null)
                {
                    itemListFrm.Show();
                }
            }
            else
            {
                // The instance tag, as a string, is the argument for the NewItemByTag, SearchByTag
                // and ListByTag commands.
                string toolCap = string.Empty;
                if (e != null && e.Tool.InstanceProps != null)
                {
                    toolCap = MesaUtilsBase.ParseString(e.Tool.InstanceProps.Tag);
                }

                LookupRequest lr;

                switch (key)
                {
                    //---- SALES

                    #region Sales

                    case "Sales_NewRollUp":
                        {
                            this.ribbonBarMgr.NewItemByKey("66");
                            break;
                        }

                    case "Sales_Accept":
                        {
                            this.ribbonBarMgr.AcceptActiveItem();
                            break;
                        }

                    #endregion Sales

                    //---- TreeView Selection Control

                    case "HomePageShow":
                        {
                            mainForm.ShowHomePage();
                            break;
                        }

                    case "Treeview_ClearListsAndWindows":
                        {
                            this.mainForm.CloseAllDocuments();
                            this.mainForm.ItemExplorerCloseAllTabs();
                            break;
                        }

                    case "QuickBarCustomize":
                        {
                            using (QuickBarCustomization qbCustomize = new QuickBarCustomization(this.mesaApiUi))
                            {
                                qbCustomize.ShowDialog(mainForm); //Use Dialog so the TreeView can repaint itself after Customization is done

                                // Reinitialized after the dialog closes, so the quick bar shows
                                // the new customization.
                                mainForm.ribbonBarMgr.RibbonBar_QuickBar_Init();
                            }
                            break;
                        }

                    case "rbRegisterContact":
                        {
                            mainForm.ribbonBarMgr.RegisterContactForEvent();
                            break;
                        }

                    case "View_Explorer":
                        {
                            // Toggles the explorer and saves the new state in the registry as
                            // "True" or "False", the text bool.ToString produces.
                            bool show_explorer = !mainForm.ItemExplorerIsVisible();
                            mainForm.ItemExplorerShow(show_explorer);
                            this.mesaApiUi.RegistrySetKeyValue("ItemExplorer", "Visible", show_explorer.ToString());
                            break;
                        }

                    case "Context_Unlink":
                        {
                            mainForm.UnrelateSelectedFromRelatedList();
                            break;
                        }

                    case "Admin_Go":
                        {
                            mainForm.OpenSchemaEditor();
                            break;
                        }

                    case "Admin_ViewServerActivity":
                        {
                            mainForm.UserObjectReport();
                            break;
                        }

                    case "Paste":
                    case "Context_Paste":
                        {
                            // Both paste keys paste as a link, the same action as Ctrl+V in the
                            // tree.
                            mainForm.clipboardMgr.Clipboard_PasteAsLink();
                            break;
                        }

                    case "Copy":
                    case "Context_Copy":
                        {
                            mainForm.ItemExplorerCopyToClipboard();
                            break;
                        }

                    case "ShowClipboard":
                        {
                            mainForm.clipboardMgr.ClipboardUI_Toggle();
                            break;
                        }

                    case "QuickShowSearch":
                        {
                            // The find window opens on the object type currently chosen for quick
                            // search; the next case uses the full search's choice.
                            mainForm.ShowFindWindow(mainForm.ribbonBarMgr.ribbonBarSearchMgr.Search_GetCurrentObjType(SearchType.QuickSearch));
                            break;
                        }

                    case "SearchShowSearch":
                        {
                            mainForm.ShowFindWindow(mainForm.ribbonBarMgr.ribbonBarSearchMgr.Search_GetCurrentObjType(SearchType.Search));
                            break;
                        }

                    case "NewItemByTag":
                        {
                            ribbonBarMgr.NewItemByKey(toolCap);
                            break;
                        }

                    case "ViewChanges":
                        {
                            mainForm.ViewChanges();
                            break;
                        }

                    case "SearchByTag":
                        {
                            mainForm.ribbonBarMgr.SearchItemsByKey(toolCap);
                            break;
                        }

                    case "ListByTag":
                        {
                            try
                            {
                                // The instance tag gives the object type. Every view flagged as
                                // default opens its own item list window, so several defaults open
                                // several windows and none opens nothing.
                                int objectTypeId = MesaUtilsBase.ParseInteger(toolCap, -1);

                                DataSet dsItemLists = new DataSet();
                                this.mesaApiUi.TabularViewGet(objectTypeId, MesaApi.TabularViewType.All, false, false, ref dsItemLists);
                                // No tables is logged when logging is on and ends the command.
                                // Unlike BuildQuickBarMenu, more than one table is accepted, and
                                // only the first is read.
                                if (dsItemLists.Tables.Count == 0)
                                {
                                    if (ClientConfig.Instance.Logging)
                                        CustomExceptionHandler.HandleException("EventHandler_MenuKey - dsItemLists.Tables.Count == 0");

                                    break;
                                }

                                ItemListForm.VerifyAllItemsEntry(mesaApiUi, objectTypeId, ref dsItemLists);

                                foreach (DataRow View_row in dsItemLists.Tables[0].Rows)
                                {
                                    // Columns belong to the table, so if "default" is missing
                                    // every row is skipped.
                                    if (View_row.Table.Columns.Contains("default") == false)
                                    {
                                        if (ClientConfig.Instance.Logging)
                                            CustomExceptionHandler.HandleException("EventHandler_MenuKey - 'default' column not found");

                                        continue;
                                    }
                                    if (MesaUtilsBase.ParseBoolean(View_row["default"]))
                                    {
                                        TabularViewInfo tabularViewInfo = new TabularViewInfo(View_row);

                                        ItemListForm itemListFrm = new ItemListForm(this.mesaApiUi, objectTypeId, mainForm.ItemExplorerViewSize, tabularViewInfo, null, mainForm, mainForm.ToolbarMgr, mainForm.ItemExplorer.FormToMesaUI, ItemListForm.Position.Bottom);

                                        itemListFrm.Show();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                CustomExceptionHandler.HandleException(ex);
                            }
                        }
                        break;

                    case "UnlinkChildrenFromTree":
                        {
                            // Both unlink keys open the same form, which receives the key to know
                            // which command started it.
                            Form_Unlink_Mgr unlinkFrm = new Form_Unlink_Mgr(mainForm);
                            unlinkFrm.ShowForm(key);	// ShowDialog occurs inside ShowForm
                        }
                        break;

                    case "rbUnlink":
                        {
                            Form_Unlink_Mgr unlinkFrm = new Form_Unlink_Mgr(mainForm);
                            unlinkFrm.ShowForm(key);	// ShowDialog occurs inside ShowForm
                        }
                        break;

                    #region Link Mode

                    case "tvFindAndLink":
                        {
                            FindAndLink(mainForm.GetSelectedObjectListAsGuidList());
                            break;
                        }

                    #endregion Link Mode

                    #region Connection/Login Control

                    case "mnuFileLoginOne":
                        {
                            // Logs in to the single configured server by its friendly name.
                            mainForm.ConnectToServer(mainForm.singleServerFriendlyName, false);
                            break;
                        }

                    case "mnuFileLogout":
                        {
                            mainForm.Logout();
                            break;
                        }

                    case "mnuChangePassword":
                        {
                            using (ChangePasswordForm changePasswordForm = new ChangePasswordForm(mainForm.mesaApiUi))
                            {
                                changePasswordForm.ShowDialog(mainForm);
                            }
                            break;
                        }

                    #endregion Connection/Login Control

                    #region Form Control -- object save, delete, print cancel, etc.

                    case "RefreshDashboard":
                    case "mnuFileSave":
                    case "menuFileSave_RB":
                    // The save and refresh keys all lead to the same refresh of the current
                    // object.
                    case "Refresh":
                        {
                            mainForm.RefreshCurrentObject();
                            break;
                        }

                    case "AddNote":
                        {
                            mainForm.AddNoteToCurrentObject();
                            break;
                        }

                    case "AddAttachment":
                        {
                            mainForm.AddAttachmentToCurrentObject();
                            break;
                        }

                    case "mnuFileDelete":
                        {
                            mainForm.RemoveCurrentItem();
                            break;
                        }

                    case "mnuContextDelete":
                    case "Context_Delete":
                        {
                            mainForm.RemoveSelectedItems();
                            break;
                        }
                    case "mnuBatchDelete":
                        {
                            mainForm.BatchDelete(); break;

                        }

                    case "mnuFileProperties":
                        {
                            mainForm.ShowObjectProperties(mainForm.GetActiveFormMesaObjId());
                            break;
                        }

                    case "mnuFileExit":
                        {
                            // The static flag is set before Close, so it is already true while the
                            // form closes.
                            FenriNor.ExitingApp = true;
                            mainForm.Close();
                            break;
                        }

                    #endregion Form Control

                    #region Admin Control

                    //---- ADMINISTRATION

                    #region Admin

                    case "NewImportWizard":
                            {
                                mainForm.RunImportWizardNew();
                                break;
                            }
                    case "mnuAdminManageMasks":
                    case "Admin_ModifyPhoneFormats":
                    {
                        mainForm.ManageMasks();
                        break;
                    }
                    case "mnuFormDesigner":
                            {

                                mainForm.ShowFormDesigner();
                                break;
                            }
                    case "mnuUsers":
                    {
                        // Linked to Administration
                        int itemType;
                        bool showSearchResults;
                        // Returns a lookup request and item type through out parameters; the
                        // results are shown only when showSearchResults comes back true.
                        mainForm.ManageUsers(out lr, out itemType, out showSearchResults);
                        if (showSearchResults)
                        {
                            mainForm.ShowObjects(lr, itemType);
                        }
                        break;
                    }
                    #endregion Admin

                    #endregion Admin Control

                    #region Search Control

                    //---- SEARCH

                    #region Search
                    case "rbFind":
                    // The ribbon find button runs a quick search, while Search_Start runs the full
                    // search.
                    ribbonBarSearchMgr.Search_Go(SearchType.QuickSearch);
                    break;

                case "Search_Start":
                    ribbonBarSearchMgr.Search_Go(SearchType.Search);
                    break;

                case "mnuFindFind":
                    {
                        mainForm.ShowFindWindow();
                        break;
                    }
                    #endregion Search
                    #endregion Search Control

                    #region Email Control

                    //--- EMAIL

                    #region Email

                    case "rbSendEmail":
                    case "mnuToolsMail":
                    case "Context_SendEmail":
                        {
                            mainForm.SendEmail();
                            break;
                        }

                    #endregion Email

                    #endregion Email Control

                    #region -- HtmlEditor --
                    case "HTMLEditor":
                        {
                            // The editor is created, configured and shown modeless in one
                            // expression, and is not disposed here.
                            new HtmlEditor() { MesaApiUi = mesaApiUi, UserSingleLineSetting = true }.Show();
                            break;
                        }
                    #endregion -- HtmlEditor --

                    #region Calendar Controls

                    //--- CALENDAR
                    case "rbCalendar":
                    case "mnuToolsCalendar":
                        {
                            mainForm.ShowCalendar();
                            break;
                        }

                    case "mnuCalendarPrint":
                        {
                            mainForm.PrintCalendar();
                            break;
                        }

                    case "Calendar_Day":
                        {
                            mainForm.ShowCalendar(CalendarForm.ViewStyle.Day, false);
                            break;
                        }

                    case "Calendar_Week":
                        {
                            mainForm.ShowCalendar(CalendarForm.ViewStyle.Week, false);
                            break;
                        }

                    case "Calendar_5DayWeek":
                        {
                            mainForm.ShowCalendar(CalendarForm.ViewStyle.WorkWeek, false);
                            break;
                        }

                    case "Calendar_Month":
                        {
                            mainForm.ShowCalendar(CalendarForm.ViewStyle.Month, false);
                            break;
                        }

                    case "Calendar_Today":
                        {
                            mainForm.ShowCalendar(CalendarForm.ViewStyle.Invalid, true);
                            break;
                        }

                    case "Calendar_ListView":
                    case "rbTaskList":
                    case "mnuToolsTaskList":
                        {
                            mainForm.ShowTaskList();
                            break;
                        }

                    case "mnuCustomizeColumns":
                        {
                            mainForm.TaskListCustomizeColumns();
                            break;
                        }
                    #endregion Calendar Controls

                    #region -- Tools --
                    case "mnuToolsDevelopment":
                    {
                        mainForm.DeveloperHelps();
                        break;
                    }
                    case "mnuToolsAlerts":
                    {
                        mainForm.GetAlertsAsync(true);
                        break;
                    }

                    case "mnuToolsAdminObjectManager":
                    {
                        mainForm.OpenAdminObjectManager();
                        break;
                    }

                    case "mnuToolsAdminTools":
                    case "Admin_ServerMonitor":
                        {
                            mainForm.ShowAdminTools();
                            break;
                        }
                    case "Do Mail Merge":
                        {
                            this.mainForm.MailMerge();
                            break;
                        }
                    case "Admin_CopyMap":
                        {
                            this.mainForm.FieldCopyMap();
                            break;
                        }
                    case "CurrentItem_DoMailMerge":
                        {
                            // The object type and id both come from the active MDI child, taken as
                            // a MesaUIForm.
                            mainForm.MailMergeFromObjectID(((MesaUIForm)mainForm.ActiveMdiChild).ShowingNameType.Type, ((MesaUIForm)mainForm.ActiveMdiChild).ShowingObjectId);
                        }
                        break;

                    case "Context_DoMailMerge":
                        {
                            // The object type comes from the first selected item, while every
                            // selected id is passed for the merge.
                            NameGuidType typeAndId = mainForm.ItemExplorer.GetFirstSelectedNameGuidType();
                            mainForm.MailMergeFromUploadedResults(typeAndId.Type, mainForm.ItemExplorer.GetSelectedObjectListAsGuidList());
                            break;
                        }
                    #endregion -- Tools --

                    #region -- Tools -> Activity Report --
                    case "rbActivityReport":
                    case "mnuToolsUserObjects":
                        {
                            mainForm.UserObjectReport();
                            break;
                        }
                    #endregion -- Tools -> Activity Report --

                    case "mnuToolsConfiguration":
                        {
                            mainForm.OpenConfigurationForm();
                            break;
                        }
                    case "mnuToolsAdminStatistics":
                    case "Admin_DatabaseStatistics": // statistics
                        {
                            // Statistics need the API object; without it the command does nothing.
                            if (mainForm.mesaApiUi == null) break;
                            mainForm.mesaApiUi.ShowMesaStatistics();
                            break;
                        }
                    
                    case "mnuToolsFixNames":
                        {
                            mainForm.FixAllContactNames();
                            break;
                        }

                    //--- REPORTS

                    #region Reports

                    case "Context_WriteALetter":
                    case "WriteALetter":
                        {
                            mainForm.WriteALetter();
                            break;
                        }

                    #endregion Reports

                    //---- VIEW

                    #region View

                    case "mnuViewRelatedTabs":
                        {
                            mainForm.ToggleViewRelatedTabs();
                            break;
                        }

                    case "mnuViewStatusBar":
                        {
                            mainForm.ToggleViewStatusBar();
                            break;
                        }

                    case "mnuViewObjectBrowser":
                        {
                            mainForm.ToggleObjectBrowser();
                            break;
                        }

                    case "mnuViewInactiveObjects":
                        {
                            mainForm.ToggleViewInactiveObjects();
                            break;
                        }

                    case "mnuViewClearLists":
                    case "View_ClearSearchList":
                        {
                            mainForm.ItemExplorerCloseAllTabs();
                            break;
                        }
                    #endregion View

                    //--- HELP

                    #region Help

                    case "mnuHelpContents":
                    case "mnuHelpSearch":
                        {
                            MesaUtils.ShowHelpFile(mainForm);
                            break;
                        }

                    case "mnuHelpSupport":
                        {
                            MesaUtils.VisitWebPage("http://www.vendor.example/Support.aspx");
                            break;
                        }

                    case "mnuHelpAbout":
                        {
                            mainForm.ShowAboutDialog();
                            break;
                        }

                    case "mnuHelpForums":
                        {
                            MesaUtils.VisitWebPage("http://www.vendor.example/forum/");
                            break;
                        }

                    case "mnuHelpTwoWeekPlan":
                        {
                            MesaUtils.VisitWebPage("http://203.0.113.10//MesaSupport/ProjectNotes.txt");
                            break;
                        }

                    #endregion Help

                    //--- WINDOW

                    #region Window

                    case "mnuWindowCloseAllDocuments":
                    case "View_CloseAllWindows":
                        {
                            mainForm.CloseAllDocuments();
                            break;
                        }

                    #endregion Window

                    //--- CONTEXT MENU

                    #region Context Menu

                    case "mnuContextModifyObjects":
                    case "context_ModifyObjects":
                    case "Edit_ModifyItems":
                        {
                            mainForm.ModifyObjectsFromObjectList();
                            break;
                        }

                    case "mnuContextRename":
                    case "Context_Rename":
                        {
                            mainForm.StartRename();
                            break;
                        }

                    case "mnuContextMerge":
                    case "Context_Merge":
                    case "Edit_Merge":
                        {
                            // Merge and duplicate share one method: true for merge, false for
                            // duplicate.
                            mainForm.MergeObjects(true);
                            break;
                        }

                    case "Edit_Duplicate":
                    case "Context_Duplicate":
                        {
                            mainForm.MergeObjects(false);
                            break;
                        }

                    case "mnuContextSetInactive":
                        {
                            // Set inactive passes true and set active passes false to the same
                            // method.
                            mainForm.SetSelectedActiveSetting(true);
                            break;
                        }

                    case "mnuContextSetActive":
                        {
                            mainForm.SetSelectedActiveSetting(false);
                            break;
                        }

                    case "mnuContextProperties":
                    case "Context_Properties":
                        {
                            mainForm.ItemExplorerShowProperties();
                            break;
                        }

                    case "Edit_Properties":
                        {
                            mainForm.ShowObjectProperties(mainForm.GetActiveFormMesaObjId());
                            break;
                        }

                    case "mnuContextNewRollup":
                        {
                            mainForm.CreateRollupForecast();
                            break;
                        }

                    case "mnuContextExport":
                    case "Context_Export":
                        {
                            mainForm.ExportSelectedItems();
                            break;
                        }

                    case "Context_Refresh":
                        {
                            mainForm.ItemExplorerUpdateSelRows();
                            break;
                        }
                    #endregion Context Menu
                    #region -- Navigation --
                    case "mnuNavigateForward":
                    case "mnuNavigateForward_RB":
                        {
                            // After moving through history, the back and forward buttons are
                            // re-enabled to match the new position; the back case does the same.
                            mainForm.mesaMruHistory.NextGo();

                            mainForm.EnableHistoryButtons();
                            break;
                        }

                    case "mnuNavigateBack":
                    case "mnuNavigateBack_RB":
                        {
                            mainForm.mesaMruHistory.BackGo();

                            mainForm.EnableHistoryButtons();
                            break;
                        }
                    #endregion -- Navigation --

                    case "Admin_ModifyDataViews":
                        {
                            // Both admin dialogs are modal to the main form and disposed once
                            // closed.
                            using (DataViewForm dvForm = new DataViewForm(this.mesaApiUi))
                            {
                                dvForm.ShowDialog(mainForm);
                            }
                            break;
                        }
                    case "Admin_AcceptButtons":
                        {
                            using (CustomActionForm caForm = new CustomActionForm(this.mesaApiUi))
                            {
                                caForm.ShowDialog(mainForm);
                            }
                            break;
                        }

                    case "ReportGallery":
                        {
                            DisplayReportGalleryDialog();
                            break;
                        }

                    case "ReportDesigner":
                    {
                        // The designer opens modeless, and only with the reports permission.
                        if (this.mesaApiUi.HasSecurityRights(UserPermissions.Reports))
                        {
                            ReportDesignerForm reportDesgForm = new ReportDesignerForm(this.mesaApiUi);
                            reportDesgForm.Show();
                        }
                        break;
                    }

                    case "QueryBuilder":
                        {
                            ribbonBarMgr.OnQueryBuilder();
                            
                            break;
                        }
                    case "QueryBrowser":
                        {
                            ribbonBarMgr.OnRunStoredQuery();
                            
                            break;
                        }
                    case "mnuFindDuplicates":
                        {
                            mainForm.FindDuplicates();
                            break;
                        }
                    case "ModificationLogView":
                        {
                            OnModificationLogView();
                            break;
                        }
                    case "DeleteLogView":
                        {
                            OnDeleteLogView();
                            break;
                        }
                    case "AuditLogSettings":
                        {
                            OnAuditLogSettings();
                            break;

                        }
                    case "Admin_MobileOptions":
                        {
                            MobileDevicesLayout();
                           
                            break;
                        }

                    // These keys end here without action, so they never reach the default branch's
                    // connection and dynamic-key handling.
                    case "SortAZ":
                    case "SortZA":
                    case "Treeview_SplitWindow":
                    case "ListAllByTag":
                    case "ListCreatedByTag":
                    case "QuickSearch_DateSelector":
                    case "mnuFind":
                    case "mnuViewToolbars":
                    case "mnuViewCustomWatcher":
                    case "Treeview_ClearCurrentList":
                    case "mnuReporLayoutNew":
                    case "mnuReportContactList":
                    case "mnuReportNewSavedReport":
                        {
                            break;
                        }

                    default:
                        {
                            // Items of the ribbon connection menu carry a server name as their
                            // caption. A non-empty key is still passed to the resolver as well, so
                            // both steps can run for one click.
                            if (e.Tool.OwningMenu != null && e.Tool.OwningMenu.Key == "mnuFileConnectRB")
                            {
                                mainForm.ConnectToServer(e.Tool.CaptionResolved, false);
                            }
                            if (key.Length > 0)
                            {
                                ResolveToolbarManagerToolWithKey(key, e);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Unlike the audit dialogs below, this one is shown without an owner window.
        /// </summary>
        public void MobileDevicesLayout()
        {
            using (MesaUI.MobileLayout.OptionsView option = new MesaUI.MobileLayout.OptionsView(mesaApiUi))
            {
                option.ShowDialog();
            }
        }

        /// <summary>
        /// Each audit dialog receives the API through Initialize before being shown modally to the
        /// main form, and is disposed when it closes.
        /// </summary>
        private void OnModificationLogView()
        {
            using (AuditLogForm form = new AuditLogForm())
            {
                form.Initialize(mesaApiUi);
                form.ShowDialog(mainForm);
            }
        }
        private void OnDeleteLogView()
        {
            using (DeleteLogForm form = new DeleteLogForm())
            {
                form.Initialize(mesaApiUi);
                form.ShowDialog(mainForm);
            }
        }
        private void OnAuditLogSettings()
        {
            using (AuditLogSettingsForm form = new AuditLogSettingsForm())
            {
                form.Initialize(mesaApiUi);
                form.ShowDialog(mainForm);
            }
        }

        /// <summary>
        /// Links from the given parents with object type 0.
        /// </summary>
        private void FindAndLink(List<Guid> parentObjectList)
        {
            FindAndLink(0, parentObjectList);
        }

        private void FindAndLink(int objectType, Guid parentObject)
        {
            // An empty Guid is ignored, so a command with no current object opens no dialog.
            if (parentObject != Guid.Empty)
            {
                List<Guid> list = new List<Guid>(1);
                list.Add(parentObject);
                this.FindAndLink(objectType, list);
            }
        }

        /// <summary>
        /// A null or empty list opens nothing. After the modal dialog, the explorer's selected
        /// items are refreshed only when the dialog reports changes.
        /// </summary>
        private void FindAndLink(int objectType, List<Guid> parentObjectList)
        {
            if (parentObjectList != null && parentObjectList.Count > 0)
            {
                using (FindAndLink findForm = new FindAndLink(this.mesaApiUi, objectType))
                {
                    findForm.ParentObjectList = parentObjectList;
                    findForm.ShowDialog(mainForm);

                    if (findForm.ChangesMade)
                    {
                        mainForm.ItemExplorerUpdateSelectedItems();
                    }
                }
            }
        }

        /// <summary>
        /// Used for instance tags the ribbon manager didn't handle. Tests are case-sensitive, and
        /// the first matching prefix wins. "Refresh" and "Search" have no underscore, so any key
        /// starting with those words matches. A key matching none of the prefixes is ignored.
        /// </summary>
        private void ProcessActionKey(string key)
        {
            if (key.StartsWith("Case_"))
                ribbonBarMgr.ProcessCaseButton(key);

            else if (key.StartsWith("Forecast_"))
                ribbonBarMgr.ProcessKey_Forecast(key);

            else if (key.StartsWith("Rollup_"))
                ribbonBarMgr.ProcessKey_Rollup(key);

            else if (key.StartsWith("Dashboard_"))
                ribbonBarMgr.ProcessKey_Dashboard(key);

            else if (key.StartsWith("Chart_"))
                ribbonBarMgr.ProcessKey_Charts(key);

            else if (key.StartsWith("Export_"))
                ribbonBarMgr.ProcessKey_Export(key);

            else if (key.StartsWith("Refresh"))
                mainForm.RefreshCurrentObject();

            else if (key.StartsWith("Search"))
                ribbonBarMgr.ProcessKey_Search(key);

            else if (key.StartsWith("HomePage_"))
                ribbonBarMgr.ProcessKey_HomePage(key);
        }

        /// <summary>
        /// Receives keys that no fixed case matched. The search manager is asked first whether the
        /// key belongs to one of its option groups; a match is handled there and returns. Otherwise
        /// the key is decoded by prefix, in the order below.
        /// </summary>
        internal void ResolveToolbarManagerToolWithKey(string toolKey, ToolEventArgs e)
        {
            OptionsGroup optionsGroup = ribbonBarSearchMgr.GetOptionsGroup(toolKey);
            switch (optionsGroup)
            {
                case OptionsGroup.SearchObjType:
                    {
                        this.ribbonBarSearchMgr.OnSearchObjectTypeChanged(toolKey);
                        return;
                    }
                case OptionsGroup.QuickSearchObjType:
                    {
                        this.ribbonBarSearchMgr.OnQuickSearchObjTypeChanged(toolKey);
                        return;
                    }
                case OptionsGroup.QuickField:
                    {
                        this.ribbonBarSearchMgr.OnQuickFieldChanged(toolKey);
                        return;
                    }
                case OptionsGroup.SearchResults:
                    {
                        this.ribbonBarSearchMgr.OnSearchResultsChanged(e.Tool);
                        return;
                    }
                case OptionsGroup.SearchStatus:
                    {
                        this.ribbonBarSearchMgr.OnSearchStatusChanged(e.Tool);
                        return;
                    }
            }

            if (toolKey.StartsWith("mnuForward_") ||
                toolKey.StartsWith("mnuBack_") ||
                toolKey.StartsWith("mnuRecent_"))
            {
                // Classic back, forward and recent menu items keep their history entry in the
                // shared tag. Only recent items pass true as the second argument.
                NameGuidType mru = mainForm.ultraToolbarsManager.Tools[toolKey].SharedProps.Tag as NameGuidType;
                if (mru != null)
                {
                    this.mainForm.mesaMruHistory.SelectedMRU(mru, (toolKey.StartsWith("mnuRecent_")));
                }
            }
            else if (toolKey.StartsWith("rbRelateNew_"))
            {
                ribbonBarMgr.RibbonBar_RelateNew_Click(toolKey, e);
            }
            else if (toolKey.StartsWith("mnuNavigateForward_"))
            {
                // Ribbon history entries are gallery items looked up by key in the _RB gallery.
                // True is passed only when the key also starts with the "_RB" form of the prefix.
                PopupGalleryTool popGallery = mainForm.ultraToolbarsManager.Tools["mnuNavigateForward_RB"] as PopupGalleryTool;
                if (popGallery != null)
                {
                    NameGuidType mru = popGallery.Items[toolKey].Tag as NameGuidType;
                    if (mru != null)
                    {
                        mainForm.mesaMruHistory.SelectedMRU(mru, (toolKey.StartsWith("mnuNavigateForward_RB")));
                    }
                }
            }
            else if (toolKey.StartsWith("mnuNavigateBack_"))
            {
                PopupGalleryTool popGallery = mainForm.ultraToolbarsManager.Tools["mnuNavigateBack_RB"] as PopupGalleryTool;
                if (popGallery != null)
                {
                    NameGuidType mru = popGallery.Items[toolKey].Tag as NameGuidType;
                    if (mru != null)
                    {
                        mainForm.mesaMruHistory.SelectedMRU(mru, (toolKey.StartsWith("mnuNavigateBack_RB")));
                    }
                }
            }
            else if (toolKey.StartsWith("mnuNavigateRecent_RB"))
            {
                PopupGalleryTool popGallery = mainForm.ultraToolbarsManager.Tools["mnuNavigateRecent_RB"] as PopupGalleryTool;
                if (popGallery != null)
                {
                    NameGuidType mru = popGallery.Items[toolKey].Tag as NameGuidType;
                    if (mru != null)
                    {
                        mainForm.mesaMruHistory.SelectedMRU(mru, (toolKey.StartsWith("mnuNavigateRecent_RB")));
                    }
                }
            }
            else if (toolKey.StartsWith("rbSearchAndLink"))
            {
                // The object type follows the last underscore: "rbSearchAndLink_4" gives 4, and
                // the bare key with no underscore keeps 0. The link starts from the active form's
                // object, and an empty id opens nothing.
                int objectType = 0;
                int lastIndexOf_ = toolKey.LastIndexOf('_');
                if ((lastIndexOf_ >= 0) && (lastIndexOf_ < (toolKey.Length - 1)))
                {
                    objectType = MesaUtilsBase.ParseInteger(toolKey.Substring(lastIndexOf_ + 1), 0);
                }
                this.FindAndLink(objectType, this.mainForm.GetActiveFormMesaObjId());
            }
            else if (toolKey.StartsWith("rbNewItem"))
            {
                // The ribbon's current new-item key is used rather than this tool's own key.
                mainForm.CreateNewObjectFromFileNewMenuKey(ribbonBarMgr.ribbonBar_CurrentNewItemKey);
            }
            else if (toolKey.StartsWith("rbFileNew_"))
            {
                mainForm.CreateNewObjectFromFileNewMenuKey(toolKey);
            }
            else if (toolKey.StartsWith("mnuFileNew_"))
            {
                mainForm.CreateNewObjectFromFileNewMenuKey(toolKey);
            }
            else if (toolKey.StartsWith("QuickSearchDateRange_"))
            {
                ribbonBarSearchMgr.QuickSearch_DateRange_Set(toolKey);
            }
            else if (toolKey.StartsWith("SearchDateRange_"))
            {
                ribbonBarSearchMgr.Search_DateRange_Set(toolKey);
            }
            else
            {
                // Remaining keys carry a numeric id. A find command needs an id above 0, while
                // subtype selection and new-related creation accept 0 as well. A negative id does
                // nothing.
                int parentMenuType = MesaUtils.RetrieveToolId(toolKey);
                if (parentMenuType > 0 && toolKey.StartsWith("mnuFind_"))
                {
                    mainForm.FindObjects(parentMenuType);
                }

                if (parentMenuType >= 0)
                {
                    if (toolKey.StartsWith("mnuSubType_"))
                    {
                        mainForm.SetSelectedSubType(parentMenuType);
                    }
                    else if (toolKey.StartsWith("mnuContextNewRelated_"))
                    {
                        mainForm.CreateNewRelatedToSelectedItem(parentMenuType);
                    }
                }
            }
        }
        #endregion --- Event handlers END ---
    }
}
