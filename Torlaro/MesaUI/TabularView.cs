/*
 * The control wraps a TabularViewBase, passing most properties and calls straight through and
 * raising the base's events again with itself as sender. Initialize starts a load for the object
 * type and the RelatedTo record; the base's LoadStarted shows the "Loading..." strip and disables
 * Refresh, and its LoadCompleted hides the strip, updates the counter and raises LoadCompleted.
 * Refreshes asked for while SuspendRefresh is on are kept in one flag and replayed as a single
 * hard refresh when it is turned off. Opening a row calls OpenActivity for activities and OpenItem
 * for the other types.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mesa;
using MesaUtilities;

using Infralution.Controls.VirtualTree;
using Infragistics.Win.UltraWinToolbars;

using TabularViewType = Mesa.MesaApi.TabularViewType;
using TabularViewSize = Mesa.MesaApi.TabularViewSize;

namespace MesaUI {
    /// <summary>
    /// A list of records as the related tabs and the task list show it: the record grid
    /// (TabularViewBase) with a small toolbar (refresh, columns, export), a counter and a loading
    /// indicator. Double click or Enter opens the record.
    /// </summary>
    public class TabularView : UserControl {
        #region Member variables
        MesaApiUi _mesaApiUi;
        TabularViewType _viewType;
        int _objectType;
        NameGuidType _relatedTo;
        string _parentChain;
        MesaObjectActionEventHandler _mesaObjectAction;
        TabularViewBase _tabularViewBase;
        bool _taskList = false;
        bool _returnRelatedCount = true;
        bool _suspendRefresh = false;
        bool _refreshPending = false;

        ToolStrip _toolStrip;
        ToolStripButton _tsbRefresh;
        ToolStripButton _tsbColumns;
        ToolStripButton _tsbExport;
        ToolStripLabel _tslCounter;
        Label _loadingLabel;
        #endregion

        public TabularView(MesaApiUi mesaApiUi, TabularViewType viewType, int objectType, NameGuidType relatedTo, string parentChain,
            TabularViewInfo tabularViewInfo, MesaObjectActionEventHandler mesaObjectAction) {
            _mesaApiUi = mesaApiUi;
            _viewType = viewType;
            _objectType = objectType;
            _relatedTo = relatedTo;
            // A null parent chain becomes empty, so LoadData is given a string.
            _parentChain = parentChain ?? string.Empty;
            _mesaObjectAction = mesaObjectAction;

            InitializeComponent();

            _tabularViewBase = new TabularViewBase(this);
            _tabularViewBase.Dock = DockStyle.Fill;
            _tabularViewBase.ViewType = viewType;
            // The view info is set only when one is given; otherwise the base keeps what it has.
            if (tabularViewInfo != null)
                _tabularViewBase.TabularViewInfo = tabularViewInfo;
            _tabularViewBase.MesaObjectAction = mesaObjectAction;
            // Double click on a row and the Enter key both open the record through OnOpenItem.
            _tabularViewBase.RowDoubleClick += OnOpenItem;
            _tabularViewBase.EnterKeyPressed += OnOpenItem;
            // These events are raised again with this control as sender, not the base.
            _tabularViewBase.NonRowDoubleClick += (s, e) => Fire(NonRowDoubleClick, e);
            _tabularViewBase.SelectionChanged += (s, e) => Fire(SelectionChanged, e);
            _tabularViewBase.LoadStarted += (s, e) => { ShowLoadingIndicator(true); Fire(LoadStarted, e); };
            _tabularViewBase.LoadCompleted += OnLoadCompleted;
            _tabularViewBase.ExportCompleted += (s, e) => Fire(ExportCompleted, e);
            // ProcessItem has its own delegate type and cannot go through Fire, so it is forwarded
            // here with the same arguments.
            _tabularViewBase.ProcessItem += (s, e) => {
                TabularVirtualTree.ProcessItemEventHandler handler = ProcessItem;
                if (handler != null)
                    handler(this, e);
            };

            // The z-order of the docked grid, loading label and toolbar decides how the Top and
            // Fill docking is laid out, so changing the order of these adds and BringToFront calls
            // changes the layout.
            this.SuspendLayout();
            this.Controls.Add(_tabularViewBase);
            this.Controls.Add(_loadingLabel);
            this.Controls.Add(_toolStrip);
            _tabularViewBase.BringToFront();
            _loadingLabel.BringToFront();
            this.ResumeLayout(false);
        }

        #region events
        public event EventHandler SelectionChanged;
        public event EventHandler LoadStarted;
        public event EventHandler LoadCompleted;
        public event EventHandler NonRowDoubleClick;
        public event EventHandler ExportCompleted;
        public event TabularVirtualTree.ProcessItemEventHandler ProcessItem;

        /// <summary>
        /// The event's delegate is passed in as a value, so the null test and the call use the same
        /// delegate; null means nobody subscribed.
        /// </summary>
        private void Fire(EventHandler handler, EventArgs e) {
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region properties
        public TabularVirtualTree TabularVirtualTree {
            get { return _tabularViewBase.TabularVirtualTree; }
        }

        public int ObjectType {
            get { return _objectType; }
        }

        /// <summary>The toolbars manager whose mnuContextTreeview the list shows on a right click.</summary>
        public UltraToolbarsManager ToolbarManager {
            get { return _tabularViewBase.ToolbarManager; }
            set { _tabularViewBase.ToolbarManager = value; }
        }

        /// <summary>The record whose related records are listed.</summary>
        public NameGuidType RelatedTo {
            get { return _relatedTo; }
            set { _relatedTo = value; }
        }

        public TabularViewSize ViewSize {
            get { return _tabularViewBase.ViewSize; }
            set { _tabularViewBase.ViewSize = value; }
        }

        public bool ShowToolbar {
            get { return _toolStrip.Visible; }
            set { _toolStrip.Visible = value; }
        }

        public string WinRegistrySection {
            get { return _tabularViewBase.WinRegistrySection; }
            set { _tabularViewBase.WinRegistrySection = value; }
        }

        public bool TreeStyle {
            get { return _tabularViewBase.TreeStyle; }
            set { _tabularViewBase.TreeStyle = value; }
        }

        /// <summary>The view is the task list (activities of the activity filter).</summary>
        public bool TaskList {
            get { return _taskList; }
            set {
                _taskList = value;
                // Only true changes the base's view type; setting false leaves it as it was.
                if (value)
                    _tabularViewBase.ViewType = TabularViewType.TaskList;
            }
        }

        /// <summary>Count the related records when loading (the related tabs turn it off).</summary>
        public bool ReturnRelatedCount {
            get { return _returnRelatedCount; }
            set { _returnRelatedCount = value; }
        }

        /// <summary>While true, refreshes wait; turning it off does the refresh asked for meanwhile.</summary>
        public bool SuspendRefresh {
            get { return _suspendRefresh; }
            set {
                _suspendRefresh = value;
                // Only one pending refresh is kept, and it is always replayed as a hard one:
                // SoftRefresh and then DoRefresh while suspended give one HardRefresh on resume.
                if (!value && _refreshPending) {
                    _refreshPending = false;
                    _tabularViewBase.HardRefresh();
                }
            }
        }

        /// <summary>The text of the counter in the toolbar.</summary>
        public string CounterText {
            get { return _tslCounter.Text; }
            set { _tslCounter.Text = value; }
        }

        public Guid ResultsetID {
            get { return _tabularViewBase.ResultsetID; }
        }

        public int RowCount {
            get { return _tabularViewBase.RowCount; }
        }

        public int SelectedCount {
            get { return _tabularViewBase.SelectedCount; }
        }

        public bool IsAllSelected {
            get { return _tabularViewBase.IsAllSelected; }
        }

        public bool IsBackgndThreadBusy {
            get { return _tabularViewBase.IsBackgndThreadBusy; }
        }
        #endregion

        #region loading and refreshing
        /// <summary>Loads the records of the list (again, for the record RelatedTo names now).</summary>
        public void Initialize() {
            // Without a RelatedTo record, Guid.Empty and type 0 are passed to the load.
            Guid relatedTo = _relatedTo == null ? Guid.Empty : _relatedTo.GuidId;
            int relatedToType = _relatedTo == null ? 0 : _relatedTo.Type;
            // The base's current ShowFromLinked is passed back, so a reload keeps that setting.
            _tabularViewBase.LoadData(_mesaApiUi, _objectType, relatedTo, relatedToType, _parentChain, _tabularViewBase.ShowFromLinked);
        }

        public void SetActivityFilter(ActivityFilter filter) {
            _tabularViewBase.ActivityFilter = filter;
        }

        public void HardRefresh() {
            if (_suspendRefresh) {
                _refreshPending = true;
                return;
            }
            _tabularViewBase.HardRefresh();
        }

        public void SoftRefresh() {
            if (_suspendRefresh) {
                _refreshPending = true;
                return;
            }
            _tabularViewBase.SoftRefresh();
        }

        public void DoRefresh() {
            if (_suspendRefresh) {
                _refreshPending = true;
                return;
            }
            _tabularViewBase.DoRefresh();
        }

        public void CloseRecordset() {
            _tabularViewBase.CloseRecordset();
        }

        public void ReconnectDataSource() {
            _tabularViewBase.ReconnectDataSource();
        }

        public bool PackResults() {
            return _tabularViewBase.PackResults();
        }

        public bool RemoveObject(Guid objectID) {
            return _tabularViewBase.RemoveObject(objectID);
        }

        public void UpdateCachedDataPages(Guid objectID, string columnName, object value) {
            _tabularViewBase.UpdateCachedDataPages(objectID, columnName, value);
        }

        /// <summary>Stops showing that the list loads; rows still arriving are shown when they come.</summary>
        public void StopLoading() {
            // No call reaches the base, so only the indicator goes away and Refresh is enabled
            // again.
            ShowLoadingIndicator(false);
        }

        public void ShowLoadingIndicator(bool show) {
            _loadingLabel.Visible = show;
            if (show)
                _loadingLabel.BringToFront();
            // Refresh is disabled while the indicator shows, so no new refresh starts from the
            // toolbar during a load.
            _tsbRefresh.Enabled = !show;
        }

        private void OnLoadCompleted(object sender, EventArgs e) {
            ShowLoadingIndicator(false);
            // With counting on, the counter is rewritten after every load; with it off, only while
            // it is still empty. "{0:N0}" adds group separators, so 1234 rows show as "   1,234"
            // in an English culture.
            if (_returnRelatedCount || _tslCounter.Text.Length == 0)
                CounterText = string.Format("   {0:N0}", RowCount);
            Fire(LoadCompleted, e);
        }
        #endregion

        #region commands
        /// <summary>The records selected, by name, id and type.</summary>
        public NameGuidType_List GetSelectedItemsList() {
            NameGuidType_List list = new NameGuidType_List();
            foreach (Row row in TabularVirtualTree.SelectedRows) {
                NameGuidType nameType = TabularVirtualTree.GetNameGuidTypeFromRow(row);
                // Rows that give no record are skipped, so the list can hold fewer entries than
                // SelectedCount.
                if (nameType != null)
                    list.Add(nameType);
            }
            return list;
        }

        /// <summary>Lets the user choose the columns.</summary>
        public void Customize() {
            _tabularViewBase.ChooseColumns();
        }

        public void ExportToCSV(bool selectedOnly) {
            // Without the API the export is named "Export"; otherwise it takes the type's plural
            // name.
            string name = _mesaApiUi == null ? "Export" : _mesaApiUi.Schema.ObjectNameGet(_objectType, true);
            TabularVirtualTree.ExportToCSV(name, selectedOnly);
        }

        public void AddTask() {
            _tabularViewBase.AddTask();
        }

        public bool DeleteItems() {
            return _tabularViewBase.DeleteItem();
        }

        /// <summary>Asks the main window to schedule a new activity: ObjectCreate carries the activity's subtype (a task), as the list's AddTask sends it.</summary>
        public void New() {
            MesaWorkEventArgs ev = new MesaWorkEventArgs(MesaWorkType.ObjectCreate, (int)OutlookCommon.OutlookSubTypeKeys.TASK_TASK);
            if (_mesaObjectAction != null)
                _mesaObjectAction(this, ev);
            // The hard refresh is scheduled whether or not a handler was given, and it goes to the
            // base directly, past the SuspendRefresh check.
            _tabularViewBase.ScheduleHardRefresh();
        }

        private void OnOpenItem(object sender, EventArgs e) {
            // Activities open through OpenActivity and every other type through OpenItem.
            if (_objectType == MesaTypesBase.Activity)
                _tabularViewBase.OpenActivity();
            else
                _tabularViewBase.OpenItem();
        }
        #endregion

        private void InitializeComponent() {
            this._toolStrip = new ToolStrip();
            this._tsbRefresh = new ToolStripButton();
            this._tsbColumns = new ToolStripButton();
            this._tsbExport = new ToolStripButton();
            this._tslCounter = new ToolStripLabel();
            this._loadingLabel = new Label();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tsbRefresh
            // 
            this._tsbRefresh.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._tsbRefresh.Text = "Refresh";
            this._tsbRefresh.Click += (s, e) => HardRefresh();
            // 
            // _tsbColumns
            // 
            this._tsbColumns.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._tsbColumns.Text = "Columns...";
            this._tsbColumns.Click += (s, e) => Customize();
            // 
            // _tsbExport
            // 
            this._tsbExport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this._tsbExport.Text = "Export";
            this._tsbExport.Click += (s, e) => ExportToCSV(false);
            // 
            // _tslCounter
            // 
            this._tslCounter.Alignment = ToolStripItemAlignment.Right;
            this._tslCounter.Text = string.Empty;
            // 
            // _toolStrip
            // 
            this._toolStrip.Dock = DockStyle.Top;
            this._toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new ToolStripItem[] { this._tsbRefresh, this._tsbColumns, this._tsbExport, this._tslCounter });
            // 
            // _loadingLabel
            // 
            this._loadingLabel.AutoSize = false;
            this._loadingLabel.Dock = DockStyle.Top;
            this._loadingLabel.Height = 20;
            this._loadingLabel.Text = "Loading...";
            this._loadingLabel.TextAlign = ContentAlignment.MiddleCenter;
            this._loadingLabel.BackColor = SystemColors.Info;
            this._loadingLabel.ForeColor = SystemColors.InfoText;
            this._loadingLabel.Visible = false;
            // 
            // TabularView
            // 
            this.Name = "TabularView";
            this.Size = new Size(431, 200);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
