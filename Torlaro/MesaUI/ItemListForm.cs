using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Mesa;
using MesaUtilities;

using TabularViewType = MesaUtilities.TabularViewType;
using TabularViewSize = Mesa.MesaApi.TabularViewSize;

namespace MesaUI
{
    /// <summary>
    /// Lists the records of one object type in a tabular view: the results of a search, the recent
    /// items of a type, or a stored custom view. The item explorer hosts it in its tabs (TopLevel
    /// false). Until results are loaded into it, a list form is a placeholder without a view.
    /// </summary>
    public class ItemListForm : Form
    {
        /// <summary>Where a custom view opened from the menus is shown.</summary>
        public enum Position
        {
            /// <summary>Docked in the custom views pane of the item explorer.</summary>
            Bottom
        }

        private readonly MesaApiUi _mesaApiUi;
        private readonly UltraToolbarsManager _toolbarMgr;
        private readonly MesaObjectActionEventHandler _formToMesaUI;
        private TabularViewType _viewType;
        private TabularViewSize _viewSize;
        private TabularViewInfo _tabularViewInfo;
        private NameGuidType _relatedTo;
        private TabularView _tabularView;
        private int _objectType = -1;
        private bool _isPlaceHolder;
        private bool _detail;
        private bool _expandFirstNode;
        private ToolStrip _customViewBar;

        /// <summary>
        /// An empty list of the item explorer (a placeholder) that shows results once they are
        /// loaded into it.
        /// </summary>
        public ItemListForm(TabularViewType viewType, TabularViewSize viewSize, MesaApiUi mesaApiUi, UltraToolbarsManager toolbarMgr, MesaObjectActionEventHandler formToMesaUI)
        {
            _viewType = viewType;
            _viewSize = viewSize;
            _mesaApiUi = mesaApiUi;
            _toolbarMgr = toolbarMgr;
            _formToMesaUI = formToMesaUI;
            _isPlaceHolder = true;
            InitializeComponent();
        }

        /// <summary>
        /// A stored custom view of an object type; at Position.Bottom it docks into the item
        /// explorer of the main form.
        /// </summary>
        public ItemListForm(MesaApiUi mesaApiUi, int objectType, TabularViewSize viewSize, TabularViewInfo tabularViewInfo, NameGuidType relatedTo,
            FenriNor mainForm, UltraToolbarsManager toolbarMgr, MesaObjectActionEventHandler formToMesaUI, Position position)
            : this(TabularViewType.CustomView, viewSize, mesaApiUi, toolbarMgr, formToMesaUI)
        {
            _objectType = objectType;
            _tabularViewInfo = tabularViewInfo;
            _relatedTo = relatedTo;
            _isPlaceHolder = false;
            MainForm = mainForm;
            CreateCustomViewMenu();
            CreateTabularView();

            if (position == Position.Bottom && mainForm != null)
            {
                mainForm.ItemExplorerDockForm(this);
            }
        }

        #region Events

        public event TabularVirtualTree.ProcessItemEventHandler ProcessItem;

        /// <summary>Raised when the list is clicked or entered, so its host knows the active list.</summary>
        public event EventHandler PanelClicked;

        /// <summary>Raised when the view's name or properties were changed.</summary>
        public event EventHandler PropertiesChanged;

        /// <summary>Raised when the stored custom view was deleted.</summary>
        public event EventHandler Deleted;

        public event EventHandler LoadCompleted;

        #endregion

        #region Properties

        public FenriNor MainForm { get; set; }

        /// <summary>True for the lists of the item explorer's search pane.</summary>
        public bool SearchSection { get; set; }

        /// <summary>True for the lists of the item explorer's recent items pane.</summary>
        public bool HistorySection { get; set; }

        /// <summary>Shows the results as a tree whose rows open to their related items.</summary>
        public bool Detail
        {
            get { return _detail; }
            set
            {
                _detail = value;
                if (_tabularView != null && _tabularView.TabularVirtualTree != null)
                {
                    _tabularView.TabularVirtualTree.TreeStyle = value;
                }
            }
        }

        /// <summary>True while no results have been loaded (an empty list of the explorer).</summary>
        public bool IsPlaceHolder
        {
            get { return _isPlaceHolder; }
        }

        public int ObjectType
        {
            get { return _objectType; }
        }

        public TabularView TabularView
        {
            get { return _tabularView; }
        }

        public TabularVirtualTree TabularVirtualTree
        {
            get { return (_tabularView != null) ? _tabularView.TabularVirtualTree : null; }
        }

        public Guid ResultsetID
        {
            get { return (_tabularView != null) ? _tabularView.ResultsetID : Guid.Empty; }
        }

        public int RowCount
        {
            get { return (_tabularView != null) ? _tabularView.RowCount : 0; }
        }

        /// <summary>The custom view's name, else the plural name of the listed type.</summary>
        public string FormTitle
        {
            get
            {
                if (_tabularViewInfo != null && !string.IsNullOrEmpty(_tabularViewInfo.Name))
                {
                    return _tabularViewInfo.Name;
                }
                if (_objectType > 0 && _mesaApiUi != null)
                {
                    return _mesaApiUi.Schema.ObjectNameGet(_objectType, true);
                }
                return string.Empty;
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Shows a result set (a search's results or uploaded ids) of the object type, replacing
        /// what the list showed.
        /// </summary>
        public void LoadFromResultsID(TabularViewType viewType, int objectType, Guid resultsID, FenriNor mainForm, bool expandFirstNode)
        {
            _viewType = viewType;
            _objectType = objectType;
            _expandFirstNode = expandFirstNode;
            if (mainForm != null)
            {
                MainForm = mainForm;
            }

            _tabularViewInfo = new TabularViewInfo();
            _tabularViewInfo.SearchID = resultsID;
            _isPlaceHolder = false;
            CreateTabularView();
        }

        /// <summary>
        /// Runs a search of the object type with the conditions. Replace shows the found records;
        /// Append adds them to the records listed, Narrow keeps the listed records that were found.
        /// </summary>
        public void DoSearch(int objectType, List<FindObject.Condition> conditions, ResultActions refinement)
        {
            string args = FindObject.FindObjectWorker.BuildArgumentList(objectType, conditions);
            string filter = FindObject.FindObjectWorker.BuildFilterList(ActiveObjects.Active, string.Empty);
            Guid searchId = Guid.Empty;
            int count = 0;
            string err = _mesaApiUi.Find(args, filter, 0, ref searchId, ref count);
            if (!string.IsNullOrEmpty(err))
            {
                MesaUtils.ShowErrMsg(err);
                return;
            }

            Guid currentId = this.ResultsetID;
            if (objectType == _objectType && currentId != Guid.Empty && searchId != Guid.Empty
                && (refinement == ResultActions.Append || refinement == ResultActions.Narrow))
            {
                List<Guid> listed;
                List<Guid> found;
                try
                {
                    listed = ReadResultIds(currentId, objectType);
                    found = ReadResultIds(searchId, objectType);
                }
                catch (Exception ex)
                {
                    MesaUtils.ShowErrMsg(ex.Message);
                    return;
                }
                List<Guid> combined = new List<Guid>(listed);
                if (refinement == ResultActions.Append)
                {
                    foreach (Guid id in found)
                    {
                        if (!combined.Contains(id))
                        {
                            combined.Add(id);
                        }
                    }
                }
                else
                {
                    combined.RemoveAll(id => !found.Contains(id));
                }
                searchId = _mesaApiUi.ReportingUploadResults(combined);
            }

            LoadFromResultsID(TabularViewType.ResultsList, objectType, searchId, null, false);
        }

        /// <summary>The record ids of a result set, read as one page of all its rows (rows count from 1).</summary>
        private List<Guid> ReadResultIds(Guid resultsId, int objectType)
        {
            List<Guid> ids = new List<Guid>();
            string itemList = string.Format("{0},-1,0;", objectType);
            int rowCount;
            DataSet ds = _mesaApiUi.ReportingGetRecordset(resultsId, objectType, itemList, 1, 1, out rowCount);
            if (rowCount > 1)
            {
                ds = _mesaApiUi.ReportingGetRecordset(resultsId, objectType, itemList, 1, rowCount, out rowCount);
            }
            if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0) && ds.Tables[0].Columns.Contains("objectid"))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    Guid id = MesaUtilsBase.ParseGuid(row["objectid"]);
                    if (id != Guid.Empty && !ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }

        /// <summary>Replaces the tabular view by one for the current type, view info and size.</summary>
        private void CreateTabularView()
        {
            CloseTabularView(true);

            _tabularView = new TabularView(_mesaApiUi, (Mesa.MesaApi.TabularViewType)_viewType, _objectType, _relatedTo, string.Empty, _tabularViewInfo, _formToMesaUI);
            _tabularView.ViewSize = _viewSize;
            _tabularView.ToolbarManager = _toolbarMgr;
            _tabularView.Dock = DockStyle.Fill;
            _tabularView.ProcessItem += new TabularVirtualTree.ProcessItemEventHandler(OnViewProcessItem);
            _tabularView.LoadCompleted += new EventHandler(OnViewLoadCompleted);
            _tabularView.Enter += new EventHandler(OnViewEnter);
            _tabularView.MouseDown += new MouseEventHandler(OnViewMouseDown);
            this.Controls.Add(_tabularView);
            _tabularView.BringToFront();
            _tabularView.Initialize();
            if (_detail && _tabularView.TabularVirtualTree != null)
            {
                _tabularView.TabularVirtualTree.TreeStyle = true;
            }
        }

        /// <summary>
        /// Closes the view's recordset; with removeView the view is also taken off the form.
        /// </summary>
        public void CloseTabularView(bool removeView)
        {
            if (_tabularView == null)
            {
                return;
            }
            _tabularView.StopLoading();
            _tabularView.CloseRecordset();
            if (removeView)
            {
                this.Controls.Remove(_tabularView);
                _tabularView.Dispose();
                _tabularView = null;
            }
        }

        public void StopLoading()
        {
            if (_tabularView != null)
            {
                _tabularView.StopLoading();
            }
        }

        #endregion

        #region Refresh

        public void SoftRefresh()
        {
            if (_tabularView != null)
            {
                _tabularView.SoftRefresh();
            }
        }

        public void DoRefresh()
        {
            if (_tabularView != null)
            {
                _tabularView.DoRefresh();
            }
        }

        /// <summary>Packs the result set after records were created or deleted; reloads when it changed.</summary>
        public void PackResults()
        {
            if (_tabularView != null && _tabularView.PackResults())
            {
                _tabularView.HardRefresh();
            }
        }

        /// <summary>Takes a deleted record out of the list.</summary>
        public void RemoveObject(Guid objectId)
        {
            if (_tabularView != null && _tabularView.RemoveObject(objectId))
            {
                _tabularView.HardRefresh();
            }
        }

        /// <summary>Gives the view the explorer's size and reloads its columns when the size changed.</summary>
        public void UpdateViewSize()
        {
            if (_tabularView != null && _tabularView.ViewSize != _viewSize)
            {
                _tabularView.ViewSize = _viewSize;
                _tabularView.SoftRefresh();
            }
        }

        public void OnViewSizeChanged(object sender, ViewSizeEventArgs args)
        {
            _viewSize = args.ViewSize;
            if (this.Visible)
            {
                UpdateViewSize();
            }
        }

        #endregion

        /// <summary>
        /// A result set of the selected records: the list's own results when all are selected,
        /// else the selected ids uploaded.
        /// </summary>
        public Guid GetSelectedItemsResultsID()
        {
            if (_tabularView == null)
            {
                return Guid.Empty;
            }
            if (_tabularView.IsAllSelected && _tabularView.SelectedCount == _tabularView.RowCount)
            {
                return _tabularView.ResultsetID;
            }
            return _mesaApiUi.ReportingUploadResults(_objectType, _tabularView.GetSelectedItemsList());
        }

        /// <summary>
        /// Checks that a type's list of views starts with its all-records entry (id -1, shown as
        /// "All" and the plural name); it is the default when no stored view is.
        /// </summary>
        public static void VerifyAllItemsEntry(MesaApiUi mesaApiUi, int objectType, ref DataSet dsItemLists)
        {
            if (dsItemLists == null)
            {
                dsItemLists = new DataSet();
            }
            if (dsItemLists.Tables.Count == 0)
            {
                dsItemLists.Tables.Add(new DataTable("TabularViews"));
            }

            DataTable table = dsItemLists.Tables[0];
            EnsureColumn(table, "id", typeof(int));
            EnsureColumn(table, "name", typeof(string));
            EnsureColumn(table, "objecttype", typeof(int));
            EnsureColumn(table, "default", typeof(bool));

            bool anyDefault = false;
            foreach (DataRow row in table.Rows)
            {
                if (MesaUtilsBase.ParseInteger(row["id"], 0) == -1)
                {
                    return;
                }
                anyDefault |= MesaUtilsBase.ParseBoolean(row["default"]);
            }

            DataRow allRow = table.NewRow();
            allRow["id"] = -1;
            allRow["name"] = string.Format("All {0}", mesaApiUi.Schema.ObjectNameGet(objectType, true));
            allRow["objecttype"] = objectType;
            allRow["default"] = !anyDefault;
            table.Rows.InsertAt(allRow, 0);
        }

        private static void EnsureColumn(DataTable table, string name, Type type)
        {
            if (!table.Columns.Contains(name))
            {
                table.Columns.Add(name, type);
            }
        }

        /// <summary>
        /// Asks for the name of a new custom view of the type, stores it and opens it in the item
        /// explorer. Null when the user gives no name.
        /// </summary>
        public static ItemListForm CreateNew(FenriNor mainForm, TabularViewSize viewSize, UltraToolbarsManager toolbarMgr,
            MesaObjectActionEventHandler formToMesaUI, MesaApiUi mesaApiUi, int objectType)
        {
            string name = Microsoft.VisualBasic.Interaction.InputBox("Name of the new custom view:", "New Custom View",
                string.Format("My {0}", mesaApiUi.Schema.ObjectNameGet(objectType, true)), -1, -1).Trim();
            if (name.Length == 0)
            {
                return null;
            }

            int id = -1;
            string err = mesaApiUi.TabularViewUpdate(ref id, (int)TabularViewType.CustomView, objectType, name, string.Empty, -1, false, false, false,
                false, false, string.Empty, string.Empty, string.Empty, (int)viewSize, string.Empty);
            if (!string.IsNullOrEmpty(err))
            {
                MesaUtils.ShowErrMsg(err);
                return null;
            }

            TabularViewInfo info = new TabularViewInfo();
            info.ID = id;
            info.Name = name;
            return new ItemListForm(mesaApiUi, objectType, viewSize, info, null, mainForm, toolbarMgr, formToMesaUI, Position.Bottom);
        }

        #region Custom view commands

        /// <summary>The bar of a custom view: renaming and deleting the stored view.</summary>
        private void CreateCustomViewMenu()
        {
            _customViewBar = new ToolStrip();
            _customViewBar.Dock = DockStyle.Top;
            _customViewBar.GripStyle = ToolStripGripStyle.Hidden;
            _customViewBar.Renderer = new CBToolStripRenderer();
            _customViewBar.Items.Add(new ToolStripButton("Rename View...", null, new EventHandler(OnRenameView)));
            _customViewBar.Items.Add(new ToolStripButton("Delete View", null, new EventHandler(OnDeleteView)));
            this.Controls.Add(_customViewBar);
        }

        private void OnRenameView(object sender, EventArgs e)
        {
            if (_tabularViewInfo == null || _tabularViewInfo.ID < 0)
            {
                return;
            }
            string name = Microsoft.VisualBasic.Interaction.InputBox("Name of the custom view:", "Rename View", _tabularViewInfo.Name, -1, -1).Trim();
            if (name.Length == 0 || name == _tabularViewInfo.Name)
            {
                return;
            }

            int id = _tabularViewInfo.ID;
            string err = _mesaApiUi.TabularViewUpdate(ref id, (int)TabularViewType.CustomView, _objectType, name, _tabularViewInfo.Description,
                _tabularViewInfo.StoredQueryID, _tabularView != null && _tabularView.TabularVirtualTree.ShowFromLinked, _tabularViewInfo.Public,
                _tabularViewInfo.Protected, _tabularViewInfo.Default, false, _tabularViewInfo.SortBy, _tabularViewInfo.SortOrder,
                _tabularViewInfo.FilterOptions, (int)_viewSize, _tabularView != null ? _tabularView.TabularVirtualTree.BuildDetailString() : string.Empty);
            if (!string.IsNullOrEmpty(err))
            {
                MesaUtils.ShowErrMsg(err);
                return;
            }
            _tabularViewInfo.Name = name;
            if (PropertiesChanged != null)
            {
                PropertiesChanged(this, EventArgs.Empty);
            }
        }

        private void OnDeleteView(object sender, EventArgs e)
        {
            if (_tabularViewInfo == null || _tabularViewInfo.ID < 0)
            {
                return;
            }
            if (MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Do you want to delete the view \"{0}\"?", FormTitle), this) != DialogResult.Yes)
            {
                return;
            }
            string err = _mesaApiUi.TabularViewDelete(_tabularViewInfo.ID);
            if (!string.IsNullOrEmpty(err))
            {
                MesaUtils.ShowErrMsg(err);
                return;
            }
            CloseTabularView(false);
            if (Deleted != null)
            {
                Deleted(this, EventArgs.Empty);
            }
        }

        #endregion

        #region View events

        /// <summary>Passed on with the list's tree as the sender, the way the item explorer opens the row.</summary>
        private void OnViewProcessItem(object sender, ProcessItemEventArgs e)
        {
            if (ProcessItem != null)
            {
                ProcessItem((_tabularView != null) ? (object)_tabularView.TabularVirtualTree : sender, e);
            }
        }

        private void OnViewLoadCompleted(object sender, EventArgs e)
        {
            if (_expandFirstNode && _tabularView != null && _tabularView.TabularVirtualTree != null)
            {
                _expandFirstNode = false;
                _tabularView.TabularVirtualTree.ExpandNode();
            }
            if (LoadCompleted != null)
            {
                LoadCompleted(this, e);
            }
        }

        private void OnViewEnter(object sender, EventArgs e)
        {
            OnPanelClicked();
        }

        private void OnViewMouseDown(object sender, MouseEventArgs e)
        {
            OnPanelClicked();
        }

        private void OnPanelClicked()
        {
            if (PanelClicked != null)
            {
                PanelClicked(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            OnPanelClicked();
        }

        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.Name = "ItemListForm";
            this.ResumeLayout(false);
        }
    }
}
