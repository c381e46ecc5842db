namespace Mesa
{
    partial class FenriNor
    {
        private System.ComponentModel.IContainer components = null;

        internal Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager;
        internal Infragistics.Win.UltraWinDock.UltraDockManager ultraDockManager;
        internal Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager ultraTabbedMdiManager1;
        internal Infragistics.Win.UltraWinListView.UltraListView lvClipboard;
        internal System.Windows.Forms.Panel pnlClipboard;
        internal System.Windows.Forms.Button btnClipboard_ClearAll;
        internal System.Windows.Forms.Timer timerGetAlerts;
        internal System.Windows.Forms.Timer timerDoubleClickNotifyIcon;
        internal System.Windows.Forms.NotifyIcon NotifyIcon1;
        internal System.Windows.Forms.ContextMenuStrip mnuTray;
        internal System.Windows.Forms.StatusStrip statusBar;
        internal System.Windows.Forms.ToolStripProgressBar statusProgress;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ribbon's tabs, groups and tools that the managers look up by key. The lists, galleries
        /// and record tabs are filled by RibbonBarMgr and RibbonBarSearchMgr once signed in; the Reports,
        /// Mail Merge, Administration and Home Page tabs get the rest of their groups when first selected.
        /// </summary>
        private void InitializeRibbon()
        {
            Infragistics.Win.UltraWinToolbars.Ribbon ribbon = this.ultraToolbarsManager.Ribbon;
            ribbon.Visible = true;
            ribbon.Caption = "Torlaro";

            // application menu and tools shared by several places
            AddRibbonTools(ribbon.ApplicationMenu.ToolAreaLeft.Tools,
                new Infragistics.Win.UltraWinToolbars.PopupMenuTool("mnuFileConnectRB"), RibbonButton("mnuFileLogout", "Log Out"),
                RibbonButton("mnuFileSave", "Save"), RibbonButton("mnuFileDelete", "Delete"), RibbonButton("mnuFileProperties", "Properties"),
                RibbonButton("mnuFindFind", "Find"), RibbonAction("Export_AppMenu", "Export"),
                RibbonButton("mnuToolsConfiguration", "Options"), RibbonButton("mnuChangePassword", "Change Password"),
                RibbonButton("mnuHelpContents", "Help"), RibbonButton("mnuHelpSupport", "Support"), RibbonButton("mnuHelpForums", "Forums"),
                RibbonButton("mnuHelpTwoWeekPlan", "Two Week Plan"), RibbonButton("mnuHelpAbout", "About Torlaro"), RibbonButton("mnuFileExit", "Exit"));
            this.ultraToolbarsManager.Tools["mnuFileConnectRB"].SharedProps.Caption = "Connect";
            foreach (string key in new string[] { "mnuNavigateBack", "mnuNavigateForward", "mnuNavigateRecent", "mnuContextTreeview" })
            {
                this.ultraToolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.PopupMenuTool(key));
            }
            this.ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { RibbonPopup("mnuContextSubType", "Class", false),
                RibbonPopup("mnuContextNewRelated", "New Linked", false), RibbonPopup("mnuContextRelationship", "Relationship", false),
                RibbonPopup("mnuContextAddRelation", "Add Relationship", false), RibbonPopup("mnuContextSetRelation", "Set Relationship", false),
                RibbonPopup("mnuContextPrint", "Print", false) });
            foreach (string key in new string[] { "mnuViewObjectBrowser", "mnuViewInactiveObjects", "mnuViewStatusBar", "mnuViewRelatedTabs", "mnuViewRelatedList", "mnuToolsObjectListFormOnly" })
            {
                this.ultraToolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.StateButtonTool(key));
            }
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools["mnuViewStatusBar"]).InitializeChecked(true);   // the status bar shows from the start
            // new activities by activity sub-type (1 appointments, 2 tasks); their drop-downs list the child sub-types
            this.ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { RibbonPopup("NewActivity_1", "Appointment", true),
                RibbonPopup("NewActivity_2", "Task", true), RibbonPopup("ContextNewActivity_1", "Schedule Appointment", true), RibbonPopup("ContextNewActivity_2", "Schedule Task", true) });

            // shown instead of the other tabs while signed out
            Infragistics.Win.UltraWinToolbars.RibbonTab tab = ribbon.Tabs.Add("Log In", "Log In");
            AddRibbonTools(tab.Groups.Add("LogIn_Connect", "Connect").Tools, "mnuFileConnectRB");
            AddRibbonTools(tab.Groups["LogIn_Connect"].Tools, RibbonButton("mnuFileLoginOne", "Log In"));
            tab.Visible = false;

            // Home
            tab = ribbon.Tabs.Add("Main", "Home");
            AddRibbonTools(tab.Groups.Add("Home_Navigate", "Navigate").Tools, RibbonGallery("mnuNavigateBack_RB", "Back", true), RibbonGallery("mnuNavigateForward_RB", "Forward", true),
                RibbonGallery("mnuNavigateRecent_RB", "Recent", false));
            AddRibbonTools(tab.Groups.Add("rgQuickSearch", "Quick Search").Tools, RibbonGallery("QuickSearch_ObjectType", "Type", false), RibbonCombo("QuickSearch_Field"),
                new Infragistics.Win.UltraWinToolbars.TextBoxTool("QuickSearch_Text"), RibbonCombo("QuickSearch_ValidValues"),
                RibbonGallery("QuickSearch_DateSelector", "Date", false), RibbonButton("rbFind", "Find"), RibbonButton("QuickShowSearch", "Advanced"));
            AddRibbonTools(tab.Groups.Add("Home_Show", "Show").Tools, RibbonButton("HomePageShow", "Home Page"), RibbonButton("mnuToolsCalendar", "Calendar"),
                RibbonButton("mnuToolsTaskList", "Task List"), RibbonButton("SearchShowSearch", "Search"), RibbonButton("Dashboard_Show", "Dashboard"),
                RibbonButton("mnuToolsAlerts", "Alerts"), RibbonButton("rbActivityReport", "Activity Report"));
            AddRibbonTools(tab.Groups.Add("Home_New", "New").Tools, RibbonGallery("rbNewItem", "New", true), RibbonGallery("rbRelateNew", "New Linked", false),
                RibbonGallery("rbSearchAndLink", "Search and Link", true));
            AddRibbonTools(tab.Groups["Home_New"].Tools, "NewActivity_1", "NewActivity_2");
            tab.Groups.Add("Home_ShowMy", "Show My");
            AddRibbonTools(tab.Groups.Add("Home_Edit", "Edit").Tools, RibbonButton("Copy", "Copy"), RibbonButton("Paste", "Paste"), RibbonButton("ShowClipboard", "Clipboard"),
                RibbonButton("Edit_ModifyItems", "Modify Items"), RibbonButton("Edit_Merge", "Merge"), RibbonButton("Edit_Duplicate", "Duplicate"),
                RibbonButton("Edit_Properties", "Properties"));
            AddRibbonTools(tab.Groups.Add("Home_Explorer", "Item Explorer").Tools, RibbonButton("View_Explorer", "Item Explorer"), RibbonButton("View_ClearSearchList", "Clear Lists"),
                RibbonButton("View_CloseAllWindows", "Close All Windows"), RibbonButton("Treeview_ClearListsAndWindows", "Clear Lists and Windows"));
            AddRibbonTools(tab.Groups.Add("Home_View", "View").Tools, "mnuViewObjectBrowser", "mnuViewInactiveObjects", "mnuViewStatusBar", "mnuViewRelatedTabs", "mnuToolsObjectListFormOnly");
            AddRibbonTools(tab.Groups["Home_View"].Tools, RibbonButton("QuickBarCustomize", "Customize Show My"));
            this.ultraToolbarsManager.Tools["mnuViewObjectBrowser"].SharedProps.Caption = "Object Browser";
            this.ultraToolbarsManager.Tools["mnuViewInactiveObjects"].SharedProps.Caption = "Inactive Items";
            this.ultraToolbarsManager.Tools["mnuViewStatusBar"].SharedProps.Caption = "Status Bar";
            this.ultraToolbarsManager.Tools["mnuViewRelatedTabs"].SharedProps.Caption = "Related Tabs";
            this.ultraToolbarsManager.Tools["mnuViewRelatedList"].SharedProps.Caption = "Related List";
            this.ultraToolbarsManager.Tools["mnuToolsObjectListFormOnly"].SharedProps.Caption = "Object List Only";

            // Search
            tab = ribbon.Tabs.Add("Search", "Search");
            AddRibbonTools(tab.Groups.Add("Search_Search", "Search").Tools,
                RibbonGallery("Search_ObjectType", "Type", false), RibbonCombo("Search_Field"), RibbonCombo("Search_Operator"),
                new Infragistics.Win.UltraWinToolbars.TextBoxTool("Search_Text"), RibbonCombo("Search_ValidValues"),
                new Infragistics.Win.UltraWinToolbars.LabelTool("Search_lblDateRange"), RibbonGallery("Search_DateSelector", "Date", false),
                RibbonButton("Search_Start", "Search"));
            AddRibbonTools(tab.Groups.Add("Search_Results", "Results").Tools,
                RibbonState("Search_ClearListFirst", "New List", "Search_ListAction"), RibbonState("Search_AddToList", "Add to List", "Search_ListAction"),
                RibbonState("Search_NarrowCurrentList", "Narrow List", "Search_ListAction"),
                RibbonState("Search_ShowActiveItem", "Active", "Search_Show"), RibbonState("Search_ShowInactiveItems", "Inactive", "Search_Show"),
                RibbonState("Search_ShowBoth", "Both", "Search_Show"));
            this.ultraToolbarsManager.Tools["Search_lblDateRange"].SharedProps.Caption = string.Empty;   // the date range, set by RibbonBarSearchMgr
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools["Search_ClearListFirst"]).InitializeChecked(true);
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools["Search_ShowActiveItem"]).InitializeChecked(true);
            AddRibbonTools(tab.Groups.Add("Search_Options", "Options").Tools, RibbonAction("Search_QuickFields", "Quick Fields"),
                RibbonAction("Search_CreateAdvancedSearch", "Advanced Search"), RibbonAction("Search_RunStoredQuery", "Run Query"));

            // Calendar and task list
            tab = ribbon.Tabs.Add("Calendar", "Calendar");
            AddRibbonTools(tab.Groups.Add("Schedule_DisplayOptions", "Display").Tools, RibbonButton("Calendar_Today", "Today"), RibbonButton("Calendar_Day", "Day"),
                RibbonButton("Calendar_5DayWeek", "Work Week"), RibbonButton("Calendar_Week", "Week"), RibbonButton("Calendar_Month", "Month"),
                RibbonButton("Calendar_ListView", "List"), RibbonButton("mnuCalendarPrint", "Print"), RibbonPopup("mnuTaskListPrint", "Print", false),
                RibbonButton("mnuCustomizeColumns", "Columns"));
            // the activity filter, as ActivityFilterChanged reads it (all shown at first, as the calendar and task list start)
            AddRibbonTools(tab.Groups.Add("Schedule_Filter", "Show").Tools, RibbonState("Schedule_HighPriority", "High Priority", null),
                RibbonState("Schedule_MediumPriority", "Medium Priority", null), RibbonState("Schedule_LowPriority", "Low Priority", null),
                RibbonState("Schedule_Appointments", "Appointments", null), RibbonState("Schedule_Tasks", "Tasks", null));
            foreach (Infragistics.Win.UltraWinToolbars.ToolBase tool in tab.Groups["Schedule_Filter"].Tools)
            {
                ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools[tool.Key]).InitializeChecked(true);
            }
            tab.Visible = false;

            // Dashboard: the keys "Dashboard_{action}_{number of charts}_{options}" go to DashboardForm.ProcessKey
            tab = ribbon.Tabs.Add("Dashboard", "Dashboard");
            AddRibbonTools(tab.Groups.Add("Dashboard_Pages", "Pages").Tools, RibbonButton("Dashboard_AddTab", "New Tab"), RibbonButton("Dashboard_RenameTab", "Rename Tab"),
                RibbonButton("Dashboard_RemoveTab", "Remove Tab"), RibbonButton("Dashboard_SystemPage", "System Page"), RibbonButton("RefreshDashboard", "Refresh"));
            AddRibbonTools(tab.Groups.Add("Dashboard_Charts", "Charts").Tools, RibbonPopup("Dashboard_SetCharts", "Number of Charts", false),
                RibbonButton("Dashboard_AddChart", "Add Chart"), RibbonButton("Dashboard_Replace", "Replace"), RibbonButton("Dashboard_Maximize", "Maximize"),
                RibbonButton("Dashboard_Remove", "Remove"), RibbonButton("Dashboard_Customize", "Customize"), RibbonButton("Dashboard_ShowAllColumns", "Show All Columns"),
                RibbonButton("Dashboard_ShowColumnValues", "Show Column Values"));
            AddRibbonTools(((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.ultraToolbarsManager.Tools["Dashboard_SetCharts"]).Tools,
                RibbonButton("Dashboard_SetChart_1", "1 Chart"), RibbonButton("Dashboard_SetCharts_2", "2 Charts"), RibbonButton("Dashboard_SetCharts_2_SideBySide", "2 Charts Side by Side"),
                RibbonButton("Dashboard_SetCharts_3", "3 Charts"), RibbonButton("Dashboard_SetCharts_4", "4 Charts"));
            tab.Visible = false;

            // Administration (BuildAdminTab adds the change tracking and mobile devices groups)
            tab = ribbon.Tabs.Add("Admin", "Administration");
            AddRibbonTools(tab.Groups.Add("Admin_Customize", "Customize").Tools, RibbonGallery("Admin_ItemToCustomize", "Item", false), RibbonButton("Admin_Go", "Customize"),
                RibbonButton("mnuToolsAdminObjectManager", "Item Manager"), RibbonButton("mnuFormDesigner", "Form Designer"), RibbonButton("Admin_AcceptButtons", "Accept Buttons"));
            AddRibbonTools(tab.Groups.Add("Admin_Tools", "Tools").Tools, RibbonButton("mnuUsers", "Users"), RibbonButton("Admin_DatabaseStatistics", "Statistics"),
                RibbonButton("Admin_CopyMap", "Copy Map"), RibbonButton("Admin_ModifyDataViews", "Data Views"), RibbonButton("Admin_ModifyPhoneFormats", "Phone Formats"),
                RibbonButton("Admin_ViewServerActivity", "Server Activity"), RibbonButton("Admin_ServerMonitor", "Server Monitor"), RibbonButton("NewImportWizard", "Import"),
                RibbonButton("mnuFindDuplicates", "Find Duplicates"), RibbonButton("mnuToolsFixNames", "Fix Contact Names"), RibbonButton("mnuToolsDevelopment", "Developer Tools"));
            tab.Visible = false;

            // built by RibbonBarMgr.BuildReportsTab and BuildMailMergeTab when selected
            ribbon.Tabs.Add("Reports", "Reports");
            ribbon.Tabs.Add("Mail Merge", "Mail Merge");

            // record tabs: one shows at a time, for the active window
            Infragistics.Win.UltraWinToolbars.ContextualTabGroup context = ribbon.ContextualTabGroups.Add("Context", "Current Item");
            context.Visible = false;
            tab = ribbon.Tabs.Add("Home Page", "Home Page");
            tab.ContextualTabGroup = context;
            tab.Visible = false;
            // (RibbonBarMgr.AddHomePageDateFilter adds the group HomePageDisplayOptions with the date range)
            AddRibbonTools(tab.Groups.Add("HomePageColumns", "Columns").Tools, RibbonState("HomePageColumn_Type", "Type", null),
                RibbonState("HomePageColumn_Contact", "Contact", null), RibbonState("HomePageColumn_Company", "Company", null),
                RibbonState("HomePageColumn_CompanyPhone", "Company Phone", null));
            // the home page's charts: the keys "HomePage_{action}" go to HomePageForm.ProcessKey
            AddRibbonTools(tab.Groups.Add("HomePageCharts", "Charts").Tools, RibbonButton("HomePage_NewTab", "New Tab"), RibbonButton("HomePage_RenameTab", "Rename Tab"),
                RibbonButton("HomePage_RemoveTab", "Remove Tab"), RibbonButton("HomePage_SystemPage", "System Page"), RibbonButton("HomePage_CustomizeChart", "Customize"),
                RibbonButton("HomePage_ShowColumnValues", "Show Column Values"), RibbonButton("HomePage_ShowHiddenColumns", "Show Hidden Columns"),
                RibbonButton("HomePage_SearchForChart", "Search"), RibbonButton("HomePage_Maximize", "Maximize"), RibbonButton("HomePage_Remove", "Remove Chart"));
            // the record's security, set through RibbonBarMgr.ProcessSecurityChange
            this.ultraToolbarsManager.Tools.Add(RibbonCombo("Security_Owner"));
            foreach (string key in new string[] { "Public", "Private", "ReadOnly", "Custom" })
            {
                this.ultraToolbarsManager.Tools.Add(RibbonState("Security_" + key, key, "Security_Access"));
            }
            this.ultraToolbarsManager.Tools.Add(RibbonButton("Security_SetAccessList", "Access List"));
            // the record's commands; InitializeContextTab captions New, Search and Custom View and tags them with the tab's type
            this.ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { RibbonButton("menuFileSave_RB", "Save"), RibbonButton("Refresh", "Refresh"),
                RibbonButton("CurrentItem_DoMailMerge", "Mail Merge"), RibbonButton("rbUnlink", "Unlink"), RibbonButton("NewItemByTag", "New"), RibbonButton("AddNote", "Add Note"),
                RibbonButton("AddAttachment", "Add Attachment"), RibbonButton("SearchByTag", "Search"), RibbonPopup("ListByTag", "Custom View", true), RibbonButton("Sales_Accept", "Accept") });
            foreach (string key in new string[] { "Case", "Chart", "Company", "Contact", "Event", "Forecast", "Lead", "Opportunity", "Rollup", "Collection", "Item Menu" })
            {
                tab = ribbon.Tabs.Add(key, key);
                tab.ContextualTabGroup = context;
                tab.Visible = false;
                AddRibbonTools(tab.Groups.Add("CurrentItemActions", "Current Item").Tools, "menuFileSave_RB", "Refresh", "CurrentItem_DoMailMerge", "rbUnlink", "NewActivity_1", "NewActivity_2");
                AddRibbonTools(tab.Groups.Add("Actions", "Actions").Tools, "NewItemByTag", "AddNote", "AddAttachment", "SearchByTag", "ListByTag");
                AddRibbonTools(tab.Groups.Add("Security", "Security").Tools, "Security_Owner", "Security_Public", "Security_Private", "Security_ReadOnly", "Security_Custom", "Security_SetAccessList");
            }
            // the commands of one kind of record: the active record's plug-in or RibbonBarMgr runs them
            foreach (string key in new string[] { "Case", "Lead", "Opportunity" })
            {
                AddRibbonTools(ribbon.Tabs[key].Groups["CurrentItemActions"].Tools, "Sales_Accept");
            }
            AddRibbonTools(ribbon.Tabs["Case"].Groups["CurrentItemActions"].Tools, RibbonAction("Case_SendEmail", "Send Email"));
            AddRibbonTools(ribbon.Tabs["Chart"].Groups["CurrentItemActions"].Tools, RibbonAction("Chart_Customize", "Customize"),
                RibbonAction("Chart_ShowAllColumns", "Show All Columns"), RibbonAction("Chart_ShowColumnValues", "Show Column Values"));
            AddRibbonTools(ribbon.Tabs["Event"].Groups["CurrentItemActions"].Tools, RibbonButton("rbRegisterContact", "Register Contact"));
            AddRibbonTools(ribbon.Tabs["Forecast"].Groups["CurrentItemActions"].Tools, RibbonAction("Forecast_LinkNewOpportunity", "New Opportunity"),
                RibbonAction("Forecast_LinkExistingOpportunity", "Link Opportunity"), RibbonAction("Forecast_UnlinkOpportunity", "Unlink Opportunity"),
                RibbonAction("Forecast_Export", "Export"), RibbonAction("Forecast_Refresh", "Refresh"), RibbonButton("Sales_NewRollUp", "New Rollup"));
            AddRibbonTools(ribbon.Tabs["Rollup"].Groups["CurrentItemActions"].Tools, RibbonAction("Rollup_LinkNewForecast", "New Forecast"),
                RibbonAction("Rollup_LinkExistingForecast", "Link Forecast"), RibbonAction("Rollup_UnlinkForecast", "Unlink Forecast"),
                RibbonAction("Rollup_Export", "Export"), RibbonAction("Rollup_Refresh", "Refresh"));
            ribbon.SelectedTab = ribbon.Tabs["Main"];

            // the lists' context menu (TabularViewBase pops it up; MenuMgr.BuildContextMenu enables its items)
            this.ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] { RibbonButton("Context_Copy", "Copy"), RibbonButton("Context_Paste", "Paste"),
                RibbonButton("tvSelectAll", "Select All"), RibbonButton("Context_Delete", "Delete"), RibbonButton("mnuBatchDelete", "Delete"), RibbonButton("Context_Rename", "Rename"),
                RibbonButton("Context_Properties", "Properties"), RibbonButton("Context_Refresh", "Refresh"), RibbonButton("Context_Merge", "Merge"),
                RibbonButton("Context_Duplicate", "Duplicate"), RibbonButton("context_ModifyObjects", "Modify Items"), RibbonButton("mnuContextSetActive", "Set Active"),
                RibbonButton("mnuContextSetInactive", "Set Inactive"), RibbonButton("tvFindAndLink", "Search and Link"), RibbonButton("Context_Unlink", "Unlink"),
                RibbonButton("UnlinkChildrenFromTree", "Unlink Items"), RibbonButton("Context_SendEmail", "Send Email"), RibbonButton("Context_WriteALetter", "Write a Letter"),
                RibbonButton("Context_DoMailMerge", "Mail Merge"), RibbonButton("Email_OpenMSG", "Open Message"), RibbonButton("mnuContextExport", "Export"),
                RibbonButton("mnuContextNewRollup", "New Rollup"), RibbonButton("Security_ContextSetSecurity", "Security") });
            Infragistics.Win.UltraWinToolbars.ToolsCollection contextMenu = ((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.ultraToolbarsManager.Tools["mnuContextTreeview"]).Tools;
            AddRibbonTools(contextMenu, "Context_Copy", "Context_Paste", "tvSelectAll", "Context_Delete", "mnuBatchDelete", "Context_Rename", "Context_Properties", "Context_Refresh",
                "mnuContextSubType", "Context_Merge", "Context_Duplicate", "context_ModifyObjects", "mnuContextSetActive", "mnuContextSetInactive",
                "mnuContextNewRelated", "tvFindAndLink", "Context_Unlink", "UnlinkChildrenFromTree", "mnuContextRelationship",
                "ContextNewActivity_1", "ContextNewActivity_2", "Context_SendEmail", "Context_WriteALetter", "Context_DoMailMerge", "Email_OpenMSG",
                "mnuContextExport", "mnuContextPrint", "mnuContextNewRollup", "Security_ContextSetSecurity");
            foreach (string key in new string[] { "Context_Delete", "mnuContextSubType", "mnuContextNewRelated", "ContextNewActivity_1", "mnuContextExport" })
            {
                contextMenu[key].InstanceProps.IsFirstInGroup = true;
            }
            AddRibbonTools(((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.ultraToolbarsManager.Tools["mnuContextRelationship"]).Tools, "mnuContextAddRelation", "mnuContextSetRelation");

            // the clipboard, shown and hidden by ShowClipboard (ClipboardMgr.ClipboardUI_Toggle)
            Infragistics.Win.UltraWinToolbars.ControlContainerTool clipboardList = new Infragistics.Win.UltraWinToolbars.ControlContainerTool("Clipboard_List");
            clipboardList.Control = this.pnlClipboard;
            Infragistics.Win.UltraWinToolbars.UltraToolbar clipboard = this.ultraToolbarsManager.Toolbars.AddToolbar("Clipboard");
            clipboard.Text = "Clipboard";
            clipboard.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            AddRibbonTools(clipboard.Tools, clipboardList);
            clipboard.Visible = false;
        }

        private Infragistics.Win.UltraWinToolbars.ButtonTool RibbonButton(string key, string caption)
        {
            Infragistics.Win.UltraWinToolbars.ButtonTool tool = new Infragistics.Win.UltraWinToolbars.ButtonTool(key);
            tool.SharedProps.Caption = caption;
            return tool;
        }

        private Infragistics.Win.UltraWinToolbars.StateButtonTool RibbonState(string key, string caption, string optionSet)
        {
            Infragistics.Win.UltraWinToolbars.StateButtonTool tool = new Infragistics.Win.UltraWinToolbars.StateButtonTool(key, optionSet);
            tool.SharedProps.Caption = caption;
            return tool;
        }

        /// <summary>A gallery; a segmented one's button is a command of its own (MenuMgr dispatches its key).</summary>
        private Infragistics.Win.UltraWinToolbars.PopupGalleryTool RibbonGallery(string key, string caption, bool segmented)
        {
            return Popup(new Infragistics.Win.UltraWinToolbars.PopupGalleryTool(key), caption, segmented);
        }

        /// <summary>A menu that MenuMgr fills when it drops down; a segmented one's button is a command of its own.</summary>
        private Infragistics.Win.UltraWinToolbars.PopupMenuTool RibbonPopup(string key, string caption, bool segmented)
        {
            return Popup(new Infragistics.Win.UltraWinToolbars.PopupMenuTool(key), caption, segmented);
        }

        private static T Popup<T>(T tool, string caption, bool segmented) where T : Infragistics.Win.UltraWinToolbars.PopupToolBase
        {
            tool.SharedProps.Caption = caption;
            if (segmented)
            {
                tool.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            }
            return tool;
        }

        /// <summary>
        /// A button that runs the action its tag names: MenuMgr hands the keys "ProcessByTag_..." first to the active
        /// record's plug-in (the shared tag), then to its own action keys (the instance's tag).
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.ButtonTool RibbonAction(string action, string caption)
        {
            Infragistics.Win.UltraWinToolbars.ButtonTool tool = RibbonButton("ProcessByTag_" + action, caption);
            tool.SharedProps.Tag = action;
            return tool;
        }

        private Infragistics.Win.UltraWinToolbars.ComboBoxTool RibbonCombo(string key)
        {
            return new Infragistics.Win.UltraWinToolbars.ComboBoxTool(key);
        }

        /// <summary>Adds each tool to the manager's tools and an instance of it to the collection.</summary>
        private void AddRibbonTools(Infragistics.Win.UltraWinToolbars.ToolsCollection tools, params Infragistics.Win.UltraWinToolbars.ToolBase[] newTools)
        {
            foreach (Infragistics.Win.UltraWinToolbars.ToolBase tool in newTools)
            {
                this.ultraToolbarsManager.Tools.Add(tool);
                AddRibbonTools(tools, tool.Key);
            }
        }

        /// <summary>Adds instances of tools the manager already holds (an action's instance carries its tag too).</summary>
        private void AddRibbonTools(Infragistics.Win.UltraWinToolbars.ToolsCollection tools, params string[] keys)
        {
            foreach (string key in keys)
            {
                Infragistics.Win.UltraWinToolbars.ToolBase instance = tools.AddTool(key);
                if (instance.SharedProps.Tag is string)
                {
                    instance.InstanceProps.Tag = instance.SharedProps.Tag;
                }
            }
        }

        /// <summary>A popup or gallery about to drop down: the menu manager fills it.</summary>
        private void ultraToolbarsManager_BeforeToolDropdown(object sender, Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventArgs e)
        {
            menuMgr.BeforeToolDropdown(sender, e);
        }

        /// <summary>
        /// A gallery item picked: the New gallery shows the picked type (its button then creates one), and the menu
        /// manager gets the item's key with the gallery as its tool.
        /// </summary>
        private void ultraToolbarsManager_GalleryToolItemClick(object sender, Infragistics.Win.UltraWinToolbars.GalleryToolItemEventArgs e)
        {
            if (e.GalleryTool.Key == "rbNewItem")
            {
                ribbonBarMgr.RibbonBar_NewItem_Icon_Update(e.Item.Key);
            }
            menuMgr.EventHandler_MenuKey(sender, new Infragistics.Win.UltraWinToolbars.ToolEventArgs(e.GalleryTool), e.Item.Key);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.ultraDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this.ultraTabbedMdiManager1 = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
            this.lvClipboard = new Infragistics.Win.UltraWinListView.UltraListView();
            this.pnlClipboard = new System.Windows.Forms.Panel();
            this.btnClipboard_ClearAll = new System.Windows.Forms.Button();
            this.timerGetAlerts = new System.Windows.Forms.Timer(this.components);
            this.timerDoubleClickNotifyIcon = new System.Windows.Forms.Timer(this.components);
            this.NotifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.mnuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.SuspendLayout();
            //
            // ultraToolbarsManager
            //
            this.ultraToolbarsManager.DockWithinContainer = this;
            this.ultraToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager_ToolClick);
            this.ultraToolbarsManager.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.ultraToolbarsManager1_ToolValueChanged);
            this.ultraToolbarsManager.AfterRibbonTabSelected += new Infragistics.Win.UltraWinToolbars.RibbonTabEventHandler(this.AfterRibbonTabSelected);
            this.ultraToolbarsManager.ToolKeyPress += new Infragistics.Win.UltraWinToolbars.ToolKeyPressEventHandler(this.OToolKeyPressed);
            this.ultraToolbarsManager.BeforeToolDropdown += new Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventHandler(this.ultraToolbarsManager_BeforeToolDropdown);
            this.ultraToolbarsManager.GalleryToolItemClick += new Infragistics.Win.UltraWinToolbars.GalleryToolItemEventHandler(this.ultraToolbarsManager_GalleryToolItemClick);
            this.InitializeRibbon();
            //
            // ultraDockManager
            //
            this.ultraDockManager.HostControl = this;
            //
            // ultraTabbedMdiManager1
            //
            this.ultraTabbedMdiManager1.MdiParent = this;
            this.ultraTabbedMdiManager1.InitializeTab += new Infragistics.Win.UltraWinTabbedMdi.MdiTabEventHandler(this.OnMdiManagerInitializeTab);
            this.ultraTabbedMdiManager1.TabClosed += new Infragistics.Win.UltraWinTabbedMdi.MdiTabEventHandler(this.ultraTabbedMdiManager1_TabClosed);
            this.ultraTabbedMdiManager1.TabSelecting += new Infragistics.Win.UltraWinTabbedMdi.CancelableMdiTabEventHandler(this.ultraTabbedMdiManager1_TabSelecting);
            //
            // lvClipboard
            //
            this.lvClipboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvClipboard.Name = "lvClipboard";
            this.lvClipboard.DoubleClick += new System.EventHandler(this.lvClipboard_DoubleClick);
            this.lvClipboard.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.lvClipboard_ItemSelectionChanged);
            //
            // btnClipboard_ClearAll
            //
            this.btnClipboard_ClearAll.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnClipboard_ClearAll.Name = "btnClipboard_ClearAll";
            this.btnClipboard_ClearAll.Text = "Clear All";
            this.btnClipboard_ClearAll.Click += new System.EventHandler(this.btnClipboard_ClearAll_Click);
            //
            // pnlClipboard (on the toolbar "Clipboard")
            //
            this.pnlClipboard.Controls.Add(this.lvClipboard);
            this.pnlClipboard.Controls.Add(this.btnClipboard_ClearAll);
            this.pnlClipboard.Name = "pnlClipboard";
            this.pnlClipboard.Size = new System.Drawing.Size(180, 320);
            //
            // timerGetAlerts
            //
            this.timerGetAlerts.Interval = 300000;
            this.timerGetAlerts.Tick += new System.EventHandler(this.timerGetAlerts_Tick);
            //
            // timerDoubleClickNotifyIcon
            //
            this.timerDoubleClickNotifyIcon.Tick += new System.EventHandler(this.timerDoubleClickNotifyIcon_Tick);
            //
            // NotifyIcon1
            //
            this.NotifyIcon1.Icon = global::Mesa.Properties.Resources.AppIcon;
            this.NotifyIcon1.Text = "Torlaro";
            this.NotifyIcon1.ContextMenuStrip = this.mnuTray;
            //
            // mnuTray
            //
            this.mnuTray.Items.Add("Show Torlaro", null, new System.EventHandler(this.mnuTrayShowApp_Click));
            this.mnuTray.Items.Add("Find Contact", null, new System.EventHandler(this.mnuTrayFindContact_Click));
            this.mnuTray.Items.Add("Find Company", null, new System.EventHandler(this.mnuTrayFindCompany_Click));
            this.mnuTray.Items.Add("Find Phone", null, new System.EventHandler(this.mnuTrayFindPhone_Click));
            this.mnuTray.Items.Add("Task List", null, new System.EventHandler(this.mnuTrayShowTaskList_Click));
            this.mnuTray.Items.Add("Calendar", null, new System.EventHandler(this.mnuTrayShowCalendar_Click));
            this.mnuTray.Items.Add("Current Alerts", null, new System.EventHandler(this.mnuMesaCurrentAlerts_Click));
            this.mnuTray.Items.Add("About Torlaro", null, new System.EventHandler(this.mnuTrayAbout_Click));
            this.mnuTray.Items.Add("Exit", null, new System.EventHandler(this.mnuTrayExit_Click));
            this.NotifyIcon1.Click += new System.EventHandler(this.NotifyIcon1_Click);
            this.NotifyIcon1.DoubleClick += new System.EventHandler(this.NotifyIcon1_DoubleClick);
            this.NotifyIcon1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NotifyIcon1_MouseUp);
            //
            // statusBar
            //
            this.statusBar.Items.Add(this.statusProgress);
            this.statusBar.Name = "statusBar";
            this.statusProgress.Visible = false;
            //
            // FenriNor
            //
            this.ClientSize = new System.Drawing.Size(1024, 720);
            this.Controls.Add(this.statusBar);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "FenriNor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Torlaro - (Ready to Connect)";
            this.Activated += new System.EventHandler(this.FenriNor_Activated);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FenriNor_KeyUp);
            this.Resize += new System.EventHandler(this.FenriNor_Resize);
            this.Shown += new System.EventHandler(this.FenriNor_Shown);
            this.ResumeLayout(false);
        }
    }
}
