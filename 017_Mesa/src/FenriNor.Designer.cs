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
        internal System.Windows.Forms.NotifyIcon notifyIcon1;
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.ultraDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this.ultraTabbedMdiManager1 = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
            this.lvClipboard = new Infragistics.Win.UltraWinListView.UltraListView();
            this.timerGetAlerts = new System.Windows.Forms.Timer(this.components);
            this.timerDoubleClickNotifyIcon = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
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
            // notifyIcon1
            //
            this.notifyIcon1.Text = "Torlaro";
            this.notifyIcon1.ContextMenuStrip = this.mnuTray;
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
            this.notifyIcon1.Click += new System.EventHandler(this.NotifyIcon1_Click);
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.NotifyIcon1_DoubleClick);
            this.notifyIcon1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NotifyIcon1_MouseUp);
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
