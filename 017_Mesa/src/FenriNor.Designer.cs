namespace Mesa
{
    partial class FenriNor
    {
        private System.ComponentModel.IContainer components = null;

        internal Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager;
        internal Infragistics.Win.UltraWinDock.UltraDockManager ultraDockManager;
        internal Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager ultraTabbedMdiManager1;
        internal Infragistics.Win.UltraWinListView.UltraListView lvClipboard;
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
        /// and record tabs are filled by RibbonBarMgr and RibbonBarSearchMgr once signed in.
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
                RibbonButton("mnuToolsConfiguration", "Options"), RibbonButton("mnuChangePassword", "Change Password"),
                RibbonButton("mnuHelpAbout", "About Torlaro"), RibbonButton("mnuFileExit", "Exit"));
            this.ultraToolbarsManager.Tools["mnuFileConnectRB"].SharedProps.Caption = "Connect";
            foreach (string key in new string[] { "mnuNavigateBack", "mnuNavigateForward", "mnuNavigateRecent", "mnuContextTreeview", "mnuContextSubType",
                "mnuContextNewRelated", "mnuContextRelationship", "mnuContextAddRelation", "mnuContextSetRelation" })
            {
                this.ultraToolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.PopupMenuTool(key));
            }
            foreach (string key in new string[] { "mnuViewObjectBrowser", "mnuViewInactiveObjects", "mnuViewStatusBar", "mnuViewRelatedTabs", "mnuToolsObjectListFormOnly" })
            {
                this.ultraToolbarsManager.Tools.Add(new Infragistics.Win.UltraWinToolbars.StateButtonTool(key));
            }

            // shown instead of the other tabs while signed out
            Infragistics.Win.UltraWinToolbars.RibbonTab tab = ribbon.Tabs.Add("Log In", "Log In");
            AddRibbonTools(tab.Groups.Add("LogIn_Connect", "Connect").Tools, "mnuFileConnectRB");
            tab.Visible = false;

            // Home
            tab = ribbon.Tabs.Add("Main", "Home");
            AddRibbonTools(tab.Groups.Add("Home_Navigate", "Navigate").Tools, RibbonGallery("mnuNavigateBack_RB", "Back"), RibbonGallery("mnuNavigateForward_RB", "Forward"), RibbonGallery("mnuNavigateRecent_RB", "Recent"));
            AddRibbonTools(tab.Groups.Add("Home_Show", "Show").Tools, RibbonButton("HomePageShow", "Home Page"), RibbonButton("mnuToolsCalendar", "Calendar"),
                RibbonButton("mnuToolsTaskList", "Task List"), RibbonButton("mnuFindFind", "Find"));
            AddRibbonTools(tab.Groups.Add("Home_New", "New").Tools, RibbonGallery("rbNewItem", "New"), RibbonGallery("rbRelateNew", "New Linked"),
                RibbonGallery("rbSearchAndLink", "Search and Link"));
            tab.Groups.Add("Home_ShowMy", "Show My");
            AddRibbonTools(tab.Groups.Add("Home_View", "View").Tools, "mnuViewObjectBrowser", "mnuViewInactiveObjects", "mnuViewStatusBar");
            this.ultraToolbarsManager.Tools["mnuViewObjectBrowser"].SharedProps.Caption = "Object Browser";
            this.ultraToolbarsManager.Tools["mnuViewInactiveObjects"].SharedProps.Caption = "Inactive Items";
            this.ultraToolbarsManager.Tools["mnuViewStatusBar"].SharedProps.Caption = "Status Bar";

            // Search
            tab = ribbon.Tabs.Add("Search", "Search");
            AddRibbonTools(tab.Groups.Add("Search_Search", "Search").Tools,
                RibbonGallery("Search_ObjectType", "Type"), RibbonCombo("Search_Field"), RibbonCombo("Search_Operator"),
                new Infragistics.Win.UltraWinToolbars.TextBoxTool("Search_Text"), RibbonCombo("Search_ValidValues"),
                new Infragistics.Win.UltraWinToolbars.LabelTool("Search_lblDateRange"), RibbonGallery("Search_DateSelector", "Date"),
                RibbonButton("Search_Start", "Search"));
            AddRibbonTools(tab.Groups.Add("Search_Results", "Results").Tools,
                RibbonState("Search_ClearListFirst", "New List", "Search_ListAction"), RibbonState("Search_AddToList", "Add to List", "Search_ListAction"),
                RibbonState("Search_NarrowCurrentList", "Narrow List", "Search_ListAction"),
                RibbonState("Search_ShowActiveItem", "Active", "Search_Show"), RibbonState("Search_ShowInactiveItems", "Inactive", "Search_Show"),
                RibbonState("Search_ShowBoth", "Both", "Search_Show"));
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools["Search_ClearListFirst"]).InitializeChecked(true);
            ((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.ultraToolbarsManager.Tools["Search_ShowActiveItem"]).InitializeChecked(true);

            // the quick search bar
            Infragistics.Win.UltraWinToolbars.UltraToolbar quick = this.ultraToolbarsManager.Toolbars.AddToolbar("Quick");
            AddRibbonTools(quick.Tools, RibbonGallery("QuickSearch_ObjectType", "Type"), RibbonCombo("QuickSearch_Field"),
                new Infragistics.Win.UltraWinToolbars.TextBoxTool("QuickSearch_Text"), RibbonCombo("QuickSearch_ValidValues"),
                RibbonGallery("QuickSearch_DateSelector", "Date"), RibbonButton("rbFind", "Find"));

            // Calendar and task list
            tab = ribbon.Tabs.Add("Calendar", "Calendar");
            AddRibbonTools(tab.Groups.Add("Schedule_DisplayOptions", "Display").Tools, RibbonButton("Calendar_Today", "Today"), RibbonButton("Calendar_Day", "Day"),
                RibbonButton("Calendar_Week", "Week"), RibbonButton("Calendar_Month", "Month"), RibbonButton("Calendar_ListView", "List"),
                RibbonButton("mnuCalendarPrint", "Print"), RibbonButton("mnuTaskListPrint", "Print"), RibbonButton("mnuCustomizeColumns", "Columns"));
            tab.Visible = false;

            tab = ribbon.Tabs.Add("Dashboard", "Dashboard");
            tab.Visible = false;

            // Administration
            tab = ribbon.Tabs.Add("Admin", "Administration");
            AddRibbonTools(tab.Groups.Add("Admin_CustomizeItems", "Customize").Tools, RibbonGallery("Admin_ItemToCustomize", "Item"), RibbonButton("Admin_Go", "Customize"));
            AddRibbonTools(tab.Groups.Add("Admin_Tools", "Tools").Tools, RibbonButton("mnuUsers", "Users"), RibbonButton("Admin_DatabaseStatistics", "Statistics"),
                RibbonButton("Admin_CopyMap", "Copy Map"), RibbonButton("Admin_ModifyDataViews", "Data Views"), RibbonButton("Admin_ModifyPhoneFormats", "Phone Formats"),
                RibbonButton("Admin_ViewServerActivity", "Server Activity"), RibbonButton("Admin_MobileOptions", "Mobile"));
            tab.Visible = false;

            // record tabs: one shows at a time, for the active window
            Infragistics.Win.UltraWinToolbars.ContextualTabGroup context = ribbon.ContextualTabGroups.Add("Context", "Current Item");
            context.Visible = false;
            tab = ribbon.Tabs.Add("Home Page", "Home Page");
            tab.ContextualTabGroup = context;
            tab.Visible = false;
            AddRibbonTools(tab.Groups.Add("HomePageDisplayOptions", "Display").Tools, RibbonState("HomePageColumn_Type", "Type", null),
                RibbonState("HomePageColumn_Contact", "Contact", null), RibbonState("HomePageColumn_Company", "Company", null),
                RibbonState("HomePageColumn_CompanyPhone", "Company Phone", null));
            // the record's security, set through RibbonBarMgr.ProcessSecurityChange
            this.ultraToolbarsManager.Tools.Add(RibbonCombo("Security_Owner"));
            foreach (string key in new string[] { "Public", "Private", "ReadOnly", "Custom" })
            {
                this.ultraToolbarsManager.Tools.Add(RibbonState("Security_" + key, key, "Security_Access"));
            }
            this.ultraToolbarsManager.Tools.Add(RibbonButton("Security_SetAccessList", "Access List"));
            foreach (string key in new string[] { "Case", "Chart", "Company", "Contact", "Event", "Forecast", "Lead", "Opportunity", "Rollup", "Collection", "Item Menu" })
            {
                tab = ribbon.Tabs.Add(key, key);
                tab.ContextualTabGroup = context;
                tab.Visible = false;
                tab.Groups.Add("CurrentItemActions", "Current Item");
                tab.Groups.Add("Actions", "Actions");
                AddRibbonTools(tab.Groups.Add("Security", "Security").Tools, "Security_Owner", "Security_Public", "Security_Private", "Security_ReadOnly", "Security_Custom", "Security_SetAccessList");
            }
            ribbon.SelectedTab = ribbon.Tabs["Main"];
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

        private Infragistics.Win.UltraWinToolbars.PopupGalleryTool RibbonGallery(string key, string caption)
        {
            Infragistics.Win.UltraWinToolbars.PopupGalleryTool tool = new Infragistics.Win.UltraWinToolbars.PopupGalleryTool(key);
            tool.SharedProps.Caption = caption;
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
                tools.AddTool(tool.Key);
            }
        }

        /// <summary>Adds instances of tools the manager already holds.</summary>
        private void AddRibbonTools(Infragistics.Win.UltraWinToolbars.ToolsCollection tools, params string[] keys)
        {
            foreach (string key in keys)
            {
                tools.AddTool(key);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.ultraDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this.ultraTabbedMdiManager1 = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
            this.lvClipboard = new Infragistics.Win.UltraWinListView.UltraListView();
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
            //
            // lvClipboard
            //
            this.lvClipboard.Name = "lvClipboard";
            this.lvClipboard.DoubleClick += new System.EventHandler(this.lvClipboard_DoubleClick);
            this.lvClipboard.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.lvClipboard_ItemSelectionChanged);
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
