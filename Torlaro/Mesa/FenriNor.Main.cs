using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using Mesa.Config;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// The main window: its managers, the start-up, the tool helpers the managers use, and what
    /// the API asks of it (IMainForm).
    /// </summary>
    public partial class FenriNor
    {
        /// <summary>Set when the application is closing; post-login setup stops at its next step.</summary>
        internal static bool ExitingApp;

        internal MesaApiUi mesaApiUi;
        internal MesaMruHistory mesaMruHistory;
        internal RibbonBarMgr ribbonBarMgr;
        internal MenuMgr menuMgr;
        internal ClipboardMgr clipboardMgr;
        internal ItemExplorerCtrl itemExplorer;
        private MesaErrorHandler mesaErrorHandler;
        private AlertsCollection _alertsList = new AlertsCollection();
        private BackgroundWorker _alertsWorker = new BackgroundWorker();
        private bool _showAlertsWindow;
        private bool _itemExplorerHistoryLoaded;
        private bool _suspendItemExplorerSynch;
        private Dictionary<Guid, MesaUI.TabularVirtualTree> _mapItemExplorerSynch = new Dictionary<Guid, MesaUI.TabularVirtualTree>();
        private Guid lastLookupDataMruIdSaved = Guid.Empty;
        internal string singleServerFriendlyName = string.Empty;
        /// <summary>The last window state that was not minimized; restoring from the tray returns to it.</summary>
        private FormWindowState lastWindowState = FormWindowState.Minimized;
        /// <summary>Set to make the next opened record be selected through the item explorer's history.</summary>
        private bool _viewSychGotoHistory;
        /// <summary>Set while a record window is being activated, against re-entry from its events.</summary>
        private bool activatingForm;
        /// <summary>The user's "HideToTrayIcon" setting turned off: closing exits instead of hiding to the tray.</summary>
        private bool avoidCloseForTray;
        /// <summary>Millisecond of the last right-button release on the tray icon, 0 when none.</summary>
        private int lastRMouseDownMilSec;
        /// <summary>Set by a click on the tray icon until the double-click time has passed.</summary>
        private bool waitingOnDoubleClickTrayIcon;
        /// <summary>Record windows opened without a modal loop, unhooked when they close.</summary>
        private List<MesaUIForm> NonModalFormsOpened = new List<MesaUIForm>();

        /// <summary>Record openings asked for on the command line, run once the window is shown
        /// and signed in.</summary>
        private readonly Queue<CommandLineAction> _commandLineActions = new Queue<CommandLineAction>();

        /// <summary>
        /// The main window. doLogin is false when this copy only hands over to a running one; it
        /// then opens without touching the session.
        /// </summary>
        public FenriNor(bool doLogin)
        {
            App_FenriNor.MainForm = this;
            mesaApiUi = AppMain.mesaApiUi;
            mesaApiUi.MainForm = this;

            InitializeComponent();

            itemExplorer = new ItemExplorerCtrl(this);
            ribbonBarMgr = new RibbonBarMgr(this);
            menuMgr = new MenuMgr(this);
            clipboardMgr = new ClipboardMgr(this);

            FixDefaultLoggingDistribution();
            ItemExplorerCreatePanel();
            AddCalendarDateFilter();
            LoadConnectionMenu_RB();

            _alertsWorker.DoWork += new DoWorkEventHandler(Alerts_DoWork);
            _alertsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Alerts_RunWorkerCompleted);
            mesaApiUi.MesaApiWork += new MesaApiEventHandler(ApiToMesa);
            // An activated window sets the ribbon's context tab and the history; a record window the Related Tabs tool.
            MdiChildActivate += delegate { UpdateUI(); if (ActiveMdiChild is MesaUIForm record) ToolBaseCheck("mnuViewRelatedTabs", record.RelatedTabsVisible); };

            if (doLogin)
            {
                Load += delegate { PostLoginSetup(mesaApiUi.LoggedIn ? ClientConfig.Instance.LastServerConnected : string.Empty); };
            }
            Shown += delegate { ProcessCommandLineActions(); };
        }

        public MesaApiUi MesaApiUi
        {
            get { return mesaApiUi; }
        }

        public ItemExplorerCtrl ItemExplorer
        {
            get { return itemExplorer; }
        }

        public UltraToolbarsManager ToolbarMgr
        {
            get { return ultraToolbarsManager; }
        }

        public UltraListView Clipboard
        {
            get { return lvClipboard; }
        }

        /// <summary>Set to keep the next open record from being selected in the item explorer.</summary>
        public bool SuppressSynchOnce { get; set; }

        /// <summary>The open home page, or null.</summary>
        internal HomePageForm HomePageForm
        {
            get
            {
                foreach (Form child in MdiChildren)
                {
                    HomePageForm homePage = child as HomePageForm;
                    if (homePage != null)
                    {
                        return homePage;
                    }
                }
                return null;
            }
        }

        public Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager TabbedMdiMgr
        {
            get { return ultraTabbedMdiManager1; }
        }

        public bool ValidAPI
        {
            get { return MesaApi.ValidAPI(mesaApiUi); }
        }

        #region IMainForm

        /// <summary>
        /// The server lost the session: sign in again to the last server, with the prompts.
        /// </summary>
        public void DoReconnect()
        {
            AppMain.DoLogIn(true);
            PostLoginSetup(mesaApiUi.LoggedIn ? ClientConfig.Instance.LastServerConnected : string.Empty);
        }

        /// <summary>
        /// Closes the application (not only to the tray).
        /// </summary>
        public void Exit()
        {
            ExitingApp = true;
            Close();
        }

        #endregion

        /// <summary>
        /// Closing the window hides it to the tray, unless the application exits (File Exit, the
        /// tray's Exit) or the user's "HideToTrayIcon" setting is off. An exit saves the item
        /// explorer's layout, the user's settings and recent items, and signs out.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!ExitingApp && !avoidCloseForTray && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                NotifyIcon1.Visible = true;
                Hide();
                return;
            }
            ExitingApp = true;
            if (mesaApiUi.LoggedIn)
            {
                ItemExplorerSaveSettings();
            }
            Logout();
            base.OnFormClosing(e);
        }

        #region Command line

        internal void AddCommandLineAction(CommandLineAction commandLineAction)
        {
            if (commandLineAction == null)
            {
                return;
            }
            _commandLineActions.Enqueue(commandLineAction);
            if (IsHandleCreated && Visible)
            {
                BeginInvoke(new MethodInvoker(ProcessCommandLineActions));
            }
        }

        private void ProcessCommandLineActions()
        {
            while (_commandLineActions.Count > 0 && ValidAPI)
            {
                CommandLineAction action = _commandLineActions.Dequeue();
                if (action.CommandType == CommandType.Open && action.ObjectId != Guid.Empty)
                {
                    NameGuidType nameType = mesaApiUi.MesaObjectGetNameType(action.ObjectId);
                    if (nameType != null)
                    {
                        OpenMesaObjectWithNameType(nameType);
                    }
                }
            }
        }

        #endregion

        #region Tools

        internal bool GetToolBase(string key, out ToolBase tool)
        {
            tool = ultraToolbarsManager.Tools.Exists(key) ? ultraToolbarsManager.Tools[key] : null;
            return tool != null;
        }

        internal bool GetToolStateButton(string key, out StateButtonTool tool)
        {
            ToolBase toolBase;
            GetToolBase(key, out toolBase);
            tool = toolBase as StateButtonTool;
            return tool != null;
        }

        internal bool GetToolComboBox(string key, out ComboBoxTool tool)
        {
            ToolBase toolBase;
            GetToolBase(key, out toolBase);
            tool = toolBase as ComboBoxTool;
            return tool != null;
        }

        internal bool GetToolPopupMenu(string key, out PopupMenuTool tool)
        {
            ToolBase toolBase;
            GetToolBase(key, out toolBase);
            tool = toolBase as PopupMenuTool;
            return tool != null;
        }

        /// <summary>
        /// Adds an entry (a state button of the connected-server option set) to a menu, creating
        /// its tool once.
        /// </summary>
        internal void AddSubMenuOption(PopupMenuTool menu, string key, string caption)
        {
            if (!ultraToolbarsManager.Tools.Exists(key))
            {
                StateButtonTool tool = new StateButtonTool(key, "optionConnectedSvr");
                tool.SharedProps.Caption = caption;
                ultraToolbarsManager.Tools.Add(tool);
            }
            else
            {
                ultraToolbarsManager.Tools[key].SharedProps.Caption = caption;
            }
            menu.Tools.AddTool(key);
        }

        internal UltraToolbar GetToolBar(string key)
        {
            return ultraToolbarsManager.Toolbars.Exists(key) ? ultraToolbarsManager.Toolbars[key] : null;
        }

        internal RibbonTab GetToolRibbonTab(string key)
        {
            return ultraToolbarsManager.Ribbon.Tabs.Exists(key) ? ultraToolbarsManager.Ribbon.Tabs[key] : null;
        }

        internal void ToolBaseEnable(string key, bool enable)
        {
            ToolBase tool;
            if (GetToolBase(key, out tool))
            {
                tool.SharedProps.Enabled = enable;
            }
        }

        internal void ToolBaseHide(string key, bool hide)
        {
            ToolBase tool;
            if (GetToolBase(key, out tool))
            {
                tool.SharedProps.Visible = !hide;
            }
        }

        internal void ToolBaseCheck(string key, bool check)
        {
            StateButtonTool tool;
            if (GetToolStateButton(key, out tool))
            {
                tool.Checked = check;
            }
        }

        /// <summary>Checks or unchecks a state button; silent sets it without raising its events, else its command runs as on a click.</summary>
        internal void ToolBaseCheck(string key, bool check, bool silent)
        {
            StateButtonTool tool;
            if (!GetToolStateButton(key, out tool))
                return;
            if (silent)
            {
                tool.InitializeChecked(check);
                return;
            }
            tool.Checked = check;
            menuMgr.EventHandler_MenuKey(ultraToolbarsManager, new ToolEventArgs(tool), key);
        }

        internal bool ToolBaseIsChecked(string key)
        {
            StateButtonTool tool;
            return GetToolStateButton(key, out tool) && tool.Checked;
        }

        internal bool ToolBaseIsEnabled(string key)
        {
            ToolBase tool;
            return GetToolBase(key, out tool) && tool.SharedProps.Enabled;
        }

        private void ultraToolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            menuMgr.EventHandler_MenuKey(sender, new ToolEventArgs(e.Tool), e.Tool.Key);
        }

        #endregion

        #region Item explorer

        internal bool ItemExplorerIsVisible()
        {
            DockableControlPane pane = ultraDockManager.PaneFromControl(itemExplorer);
            return pane != null && !pane.Closed;
        }

        internal void ItemExplorerShow(bool visible)
        {
            DockableControlPane pane = ultraDockManager.PaneFromControl(itemExplorer);
            if (pane == null)
            {
                return;
            }
            if (visible)
            {
                pane.Show();
            }
            else
            {
                pane.Close();
            }
        }

        #endregion

        #region Connection state

        /// <summary>
        /// Checks the connected server in the connection menu; empty means not connected.
        /// </summary>
        internal void UpdateConnectionMenuItem(string availableServer)
        {
            PopupMenuTool menu;
            if (!GetToolPopupMenu("mnuFileConnectRB", out menu))
            {
                return;
            }
            foreach (ToolBase tool in menu.Tools)
            {
                StateButtonTool serverTool = tool as StateButtonTool;
                if (serverTool != null)
                {
                    serverTool.Checked = !string.IsNullOrEmpty(availableServer) && serverTool.SharedProps.Caption == availableServer;
                }
            }
        }

        /// <summary>
        /// Enables the ribbon tabs that need a session only while connected.
        /// </summary>
        internal void EnableConnectedMenuItems(bool connected)
        {
            if (connected)
            {
                ribbonBarMgr.EnableAllTabs();
            }
            else
            {
                ribbonBarMgr.DisableAllTabs();
            }
        }

        /// <summary>
        /// Hides the administration tab from users who may not administer.
        /// </summary>
        internal void HideBasedOnSecurity()
        {
            RibbonTab adminTab = GetToolRibbonTab("Admin");
            if (adminTab != null)
            {
                adminTab.Visible = mesaApiUi.LoggedIn && mesaApiUi.IsUserAdmin();
            }
        }

        internal void RepaintMainWindow()
        {
            Invalidate(true);
            Update();
        }

        internal void ShowAboutDialog()
        {
            mesaApiUi.ShowAboutInformation();
        }

        #endregion

        /// <summary>A tracked record window closed: it is no longer tracked.</summary>
        private void UIFormsClosed(object sender, EventArgs e)
        {
            MesaUIForm frm = sender as MesaUIForm;
            if (frm != null)
            {
                frm.Closed -= new EventHandler(UIFormsClosed);
                NonModalFormsOpened.Remove(frm);
            }
        }

        #region Requests from the screens

        /// <summary>
        /// Handles what the screens ask of the main window through the API (MesaApiWork): open a
        /// record, run a menu command, list records in the item explorer. Runs on the UI thread.
        /// </summary>
        internal void ApiToMesa(object sender, EventArgs e)
        {
            MesaWorkEventArgs work = e as MesaWorkEventArgs;
            if (work == null || IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new MesaApiEventHandler(ApiToMesa), sender, e);
                return;
            }

            switch (work.WorkType)
            {
                case MesaWorkType.ShowObject:
                    ShowMesaObject(((ShowObjectArgs)work.Data).Ngt);
                    break;

                case MesaWorkType.MenuCommand:
                    MenuCommandArgs command = (MenuCommandArgs)work.Data;
                    menuMgr.EventHandler_MenuKey(command.Sender ?? this, command.ToolEventArgs, command.Command);
                    break;

                case MesaWorkType.ShowInTreeView:
                    ShowInTreeArgs tree = (ShowInTreeArgs)work.Data;
                    NameGuidType_List list = tree.NameGuidTypeList;
                    if ((list == null || list.Count == 0) && tree.ObjectIdToList != Guid.Empty)
                    {
                        NameGuidType nameType = mesaApiUi.MesaObjectGetNameType(tree.ObjectIdToList);
                        if (nameType != null)
                        {
                            list = new NameGuidType_List();
                            list.Add(nameType);
                        }
                    }
                    if (list != null && list.Count > 0)
                    {
                        ItemExplorerDisplayItems(tree.context, list[0].Type, list, ResultActions.Replace, tree.ExpandFirstNode);
                    }
                    break;

                // A record was deleted: raised first with its id (its windows close, the recent
                // items drop it), then with its name and type (the lists of that type drop its row).
                case MesaWorkType.ObjectDeleted:
                    if (work.Data is Guid)
                    {
                        foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                        {
                            mesaUIForm.DeletedObject((Guid)work.Data);
                        }
                        if (mesaMruHistory != null)
                        {
                            mesaMruHistory.Remove((Guid)work.Data);
                        }
                    }
                    else if (work.Data is NameGuidType)
                    {
                        itemExplorer.RemoveObject((NameGuidType)work.Data);
                        foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                        {
                            mesaUIForm.RemoveFromRelatedTabs((NameGuidType)work.Data);
                        }
                    }
                    break;

                case MesaWorkType.ObjectModified:
                    foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                    {
                        mesaUIForm.ObjectModified(MesaUtilsBase.ParseGuid(work.Data));
                    }
                    break;

                case MesaWorkType.ObjectAdded:
                    NameGuidTypeChange added = work.Data as NameGuidTypeChange;
                    if (added != null && added.NameType != null)
                    {
                        foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                        {
                            mesaUIForm.ObjectAdded(added.NameType.GuidId);
                        }
                    }
                    break;

                // A rename, class or active change: the lists, the recent items and the record
                // windows show it.
                case MesaWorkType.ObjectUpdated:
                    NameGuidTypeChange updated = work.Data as NameGuidTypeChange;
                    if (updated != null && updated.NameType != null)
                    {
                        UpdateObject(updated);
                        foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                        {
                            mesaUIForm.ObjectUpdated(updated);
                        }
                    }
                    break;

                // An activity's class or type changed in its dialog: the other views follow.
                case MesaWorkType.objectTypeChanged:
                    NameGuidTypeChange typeChange = work.Data as NameGuidTypeChange;
                    if (typeChange != null && typeChange.NameType != null)
                    {
                        UpdateObject(typeChange);
                        FireToSpecificUiForm(work);
                    }
                    break;

                // An item type was added: the ribbon's galleries offer it.
                case MesaWorkType.RefreshSchemaObjectTypeAdd:
                    OnObjectTypeAdded(MesaUtilsBase.ParseInteger(work.Data));
                    break;

                // Records of the type were created or deleted: the lists of the type pack their results.
                case MesaWorkType.PackResults:
                    int packType = MesaUtilsBase.ParseInteger(work.Data);
                    itemExplorer.PackResults(packType);
                    foreach (MesaUIForm mesaUIForm in OpenMesaUIForms())
                    {
                        mesaUIForm.PackResults(packType);
                    }
                    break;
            }
        }

        /// <summary>The record windows open in the main window.</summary>
        private List<MesaUIForm> OpenMesaUIForms()
        {
            List<MesaUIForm> forms = new List<MesaUIForm>();
            foreach (Form child in MdiChildren)
            {
                if (child is MesaUIForm)
                {
                    forms.Add((MesaUIForm)child);
                }
            }
            return forms;
        }

        #endregion

        #region Views

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

        /// <summary>Updates the ribbon for the active window, on the UI thread.</summary>
        internal void UpdateUI()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateUIWithActiveMesaUIFormInvokeHandler(UpdateUIWithActiveMesaUIForm));
            }
            else
            {
                UpdateUIWithActiveMesaUIForm();
            }
        }

        /// <summary>
        /// Collects the open lists (item explorer and record windows) that show any of the
        /// records (comma-separated ids), to refresh them once afterwards.
        /// </summary>
        internal void BuildListToRefresh(int objectType, string guidList, ref List<MesaUI.TabularView> listToRefresh)
        {
            itemExplorer.BuildListToRefresh(objectType, guidList, ref listToRefresh);
            foreach (Form child in MdiChildren)
            {
                MesaUIForm mesaUIForm = child as MesaUIForm;
                if (mesaUIForm != null)
                {
                    mesaUIForm.BuildListToRefresh(objectType, guidList, ref listToRefresh);
                }
            }
        }

        /// <summary>
        /// A record was deleted (for example merged away): every view that shows it is told.
        /// </summary>
        internal void DeletedObject(Guid mesaObjId)
        {
            mesaApiUi.FireObjectDeleted(mesaObjId);
        }

        #endregion
    }
}
