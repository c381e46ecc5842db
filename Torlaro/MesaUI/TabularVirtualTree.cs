/*
 * Lists the records of one object type in a VirtualTree grid, reading them from a server recordset
 * on a BackgroundWorker. The owner sets MesaApiUi and the list's settings (object type, related
 * record, stored query, search, result set, sort, activity filter), then ReadColumnDetail or
 * CreateGridColumns builds the columns and the _columnFields map from column name to ReportField.
 * LoadDataInBackgnd then builds a VirtualRecordset requesting those fields, reads every row into
 * _rows and makes that list the DataSource. Cell values are looked up in each DataRow by column
 * name, and in tree style opening a row asks the server for the records linked to it. A load asked
 * for while one runs sets _reloadPending, so the completion handler starts it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using GartaTec;
using Mesa;
using MesaUtilities;
using MesaApi;

using Infralution.Controls.VirtualTree;

namespace MesaUI {
    /// <summary>
    /// The record grid: lists the records of one object type (all of them, a stored query's or a
    /// search's results, or those related to one record) as the server's recordset returns them,
    /// with the columns of the stored tabular view. In tree style each record can be opened to
    /// show the records linked to it.
    /// </summary>
    public class TabularVirtualTree : VirtualTree {
        /// <summary>
        /// Raised with ItemChanged and the column index when a column's width changes, and with
        /// ItemMoved when columns are reordered on screen.
        /// </summary>
        public delegate void ColumnChangedEventHandler(object sender, ListChangedEventArgs e);
        /// <summary>
        /// Raised on a key up (modifier keys alone excluded), on a left click leaving exactly one
        /// row selected, and on a double click over a row.
        /// </summary>
        public delegate void ProcessItemEventHandler(object sender, ProcessItemEventArgs e);

        /// <summary>Table name of the linked records under a record (tree style).</summary>
        const string SLIMLINKED_TABLE = "slimlinked";
        /// <summary>
        /// Item type of the name field: its column is the main column, and it is the one column
        /// made when a view stores none.
        /// </summary>
        const int FIELD_NAME = 1026;
        /// <summary>
        /// Only handed out by GetBatchDeletionThreshold.
        /// </summary>
        const int BATCH_DELETION_THRESHOLD = 200;
        /// <summary>
        /// SetFontSize clamps every size into this range.
        /// </summary>
        const int MIN_FONT_SIZE = 6;
        const int MAX_FONT_SIZE = 20;

        #region Member variables
        /// <summary>
        /// Loading, column reading, field loading and export return early while this is null.
        /// </summary>
        MesaApiUi _mesaApiUi = null;
        int _objectType = 0;
        Guid _relatedTo = Guid.Empty;
        int _relatedToType = 0;
        bool _showFromLinked = false;
        string _excludeObjects = string.Empty;
        /// <summary>
        /// Only values above zero count as a stored query (CreateRecordset, IsSearchList).
        /// </summary>
        int _storedQueryID = -1;
        Guid _searchID = Guid.Empty;
        /// <summary>
        /// Replaced by the recordset's own id after each load and cleared by CloseRecordset;
        /// CreateRecordset tries it before the search, query or filter.
        /// </summary>
        Guid _resultsetID = Guid.Empty;
        string _sortBy = string.Empty;
        string _sortOrder = string.Empty;
        /// <summary>
        /// Turns inactive records on for any type (ActiveObjects.All), but runs as a server filter
        /// only for activities.
        /// </summary>
        ActivityFilter _activityFilter = null;
        bool _disableSort = false;
        bool _zoomEnabled = false;
        bool _treeStyle = false;
        IReportLoadingNotifiable _loadingSubscriber = null;

        /// <summary>
        /// Keyed by TabularViewColumnDetail.Key; ReadColumnDetail keeps the first of duplicate
        /// keys.
        /// </summary>
        readonly Dictionary<string, TabularViewColumnDetail> _columnDetail = new Dictionary<string, TabularViewColumnDetail>();
        readonly List<ReportField> _fields = new List<ReportField>();
        /// <summary>
        /// Keyed by Column objects, so CreateGridColumns clears it when it replaces the columns.
        /// </summary>
        readonly Dictionary<Column, TabularViewCellEditorInfo> _cellEditorInfo = new Dictionary<Column, TabularViewCellEditorInfo>();
        /// <summary>
        /// The only link from a grid column's Name to the field it shows; OnGetCellData, sorting
        /// and loading all go through it.
        /// </summary>
        readonly Dictionary<string, ReportField> _columnFields = new Dictionary<string, ReportField>();
        /// <summary>
        /// Caches empty names too, so an unknown user id is asked for only once.
        /// </summary>
        readonly Dictionary<Guid, string> _userNames = new Dictionary<Guid, string>();

        /// <summary>
        /// Created and read on the loader's thread in ReadRows; closed here by CloseRecordset and
        /// Dispose.
        /// </summary>
        VirtualRecordset _recordset = null;
        /// <summary>
        /// The top-level rows; OnLoaderCompleted replaces the list as a whole after each load, and
        /// it is also the DataSource.
        /// </summary>
        List<DataRow> _rows = new List<DataRow>();
        /// <summary>
        /// A new worker is made for each load; IsBackgndThreadBusy reads the latest one.
        /// </summary>
        BackgroundWorker _loader = null;
        /// <summary>
        /// Set when a load is asked for while one runs; OnLoaderCompleted starts one more load and
        /// clears it.
        /// </summary>
        bool _reloadPending = false;
        /// <summary>
        /// True only while EditObjectNameCellInFocusRow runs, so OnGetCellData hands out editors
        /// then alone.
        /// </summary>
        bool _editRequested = false;
        Column _editColumn = null;
        /// <summary>
        /// The DataGridView child of the base control; when none is found, width sync, position
        /// reading, header sorting and double-click hit testing do nothing.
        /// </summary>
        DataGridView _grid = null;
        #endregion

        public TabularVirtualTree() {
            AllowMultiSelect = true;
            RowOddStyle.BackColor = Color.FromArgb(245, 245, 250);
            // Takes the first DataGridView among the child controls; the loop leaves _grid null
            // when there is none.
            foreach (Control control in Controls) {
                _grid = control as DataGridView;
                if (_grid != null)
                    break;
            }
            if (_grid != null) {
                _grid.AllowUserToOrderColumns = true;
                // Width and order changes made by the user are passed to Columns and ColumnChanged
                // through these handlers.
                _grid.ColumnWidthChanged += OnGridColumnWidthChanged;
                _grid.ColumnDisplayIndexChanged += OnGridColumnDisplayIndexChanged;
                _grid.ColumnHeaderMouseClick += OnGridColumnHeaderMouseClick;
                _grid.PreviewKeyDown += OnGridPreviewKeyDown;
            }
        }

        #region events
        public event ColumnChangedEventHandler ColumnChanged;
        public event EventHandler RowDoubleClick;
        public event EventHandler NonRowDoubleClick;
        public event EventHandler RightMouseClick;
        public event EventHandler EnterKeyPressed;
        public event EventHandler LoadCompleted;
        public event EventHandler LoadStarted;
        public event ProgressChangedEventHandler ExportProgressChanged;
        public event EventHandler ExportCompleted;
        public event EventHandler ViewModified;
        public event ProcessItemEventHandler ProcessItem;
        #endregion

        #region properties
        public MesaApiUi MesaApiUi {
            get { return _mesaApiUi; }
            set { _mesaApiUi = value; }
        }

        /// <summary>The object type listed.</summary>
        public int ObjectType {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>The record whose related records are listed, Guid.Empty for a plain list.</summary>
        public Guid RelatedTo {
            get { return _relatedTo; }
            set { _relatedTo = value; }
        }

        public int RelatedToType {
            get { return _relatedToType; }
            set { _relatedToType = value; }
        }

        /// <summary>Also list the records linked through the related record's links.</summary>
        public bool ShowFromLinked {
            get { return _showFromLinked; }
            set { _showFromLinked = value; }
        }

        /// <summary>Comma separated ids of records not to list (the records above in a tree).</summary>
        public string ExcludeObjects {
            get { return _excludeObjects; }
            // Null is turned into an empty string because ParentChain seeds its builder with this
            // value.
            set { _excludeObjects = value ?? string.Empty; }
        }

        /// <summary>The stored query whose results are listed, -1 for none.</summary>
        public int StoredQueryID {
            get { return _storedQueryID; }
            set { _storedQueryID = value; }
        }

        /// <summary>The search whose results are listed, Guid.Empty for none.</summary>
        public Guid SearchID {
            get { return _searchID; }
            set { _searchID = value; }
        }

        /// <summary>The server's result set of the records listed.</summary>
        public Guid ResultsetID {
            get { return _resultsetID; }
            set {
                // Clearing the id also closes the open recordset, so the next load builds a new
                // one from the search, query or filter.
                if (value == Guid.Empty && _recordset != null)
                    CloseRecordset();
                _resultsetID = value;
            }
        }

        /// <summary>The column the list is sorted by.</summary>
        public string SortBy {
            get { return _sortBy; }
            // Setting the sort does not re-sort; it takes effect with the next recordset created
            // or the next header click.
            set { _sortBy = value ?? string.Empty; }
        }

        /// <summary>"ASC" or "DESC".</summary>
        public string SortOrder {
            get { return _sortOrder; }
            set { _sortOrder = value ?? string.Empty; }
        }

        public ActivityFilter ActivityFilter {
            get { return _activityFilter; }
            set { _activityFilter = value; }
        }

        /// <summary>The activity filter as a stored view keeps it.</summary>
        public string FilterOptions {
            // Empty without a filter; otherwise the filter's own text form, as a stored view keeps
            // it.
            get { return _activityFilter == null ? string.Empty : _activityFilter.ToFilterOptions(); }
        }

        /// <summary>Clicking a column header does not sort.</summary>
        public bool DisableSort {
            get { return _disableSort; }
            set { _disableSort = value; }
        }

        public bool ZoomEnabled {
            get { return _zoomEnabled; }
            set { _zoomEnabled = value; }
        }

        /// <summary>Records can be opened to show the records linked to them.</summary>
        public bool TreeStyle {
            get { return _treeStyle; }
            set {
                // Unchanged values return early, so UpdateRows runs only on an actual switch.
                if (_treeStyle == value)
                    return;
                _treeStyle = value;
                UpdateRows();
            }
        }

        /// <summary>The columns of the view, by key.</summary>
        public Dictionary<string, TabularViewColumnDetail> ColumnDetail {
            get { return _columnDetail; }
        }

        /// <summary>The fields the object type can show (LoadFields reads them).</summary>
        public List<ReportField> Fields {
            get { return _fields; }
        }

        public Dictionary<Column, TabularViewCellEditorInfo> CellEditorInfo {
            get { return _cellEditorInfo; }
        }

        public IReportLoadingNotifiable LoadingSubscriber {
            get { return _loadingSubscriber; }
            set { _loadingSubscriber = value; }
        }

        public bool IsBackgndThreadBusy {
            // Only the latest worker is checked.
            get { return _loader != null && _loader.IsBusy; }
        }

        /// <summary>The number of records listed.</summary>
        public int RowCount {
            // Counts top-level rows only, not linked records opened under them.
            get { return GetRowCount(); }
        }

        /// <summary>Every record listed is selected.</summary>
        public bool IsAllSelected {
            // False on an empty list; selected linked rows below a record are not counted.
            get { return _rows.Count > 0 && CountSelectedTopRows() == _rows.Count; }
        }

        /// <summary>The object type of the selected record, the list's type when none is.</summary>
        public int SelectedObjectType {
            get {
                // A selected linked row of type 7 in a list of type 3 gives 7; a row of unknown
                // type (-1) or no selection gives 3.
                int objectType = SelectedRow == null ? -1 : GetObjectTypeFromRow(SelectedRow);
                return objectType > 0 ? objectType : _objectType;
            }
        }
        #endregion

        #region static row helpers
        /// <summary>
        /// The object type of a row's record: the "type" column of linked rows, else the number
        /// its table is named by. -1 when unknown.
        /// </summary>
        public static int GetObjectTypeFromRow(Row row) {
            DataRow dataRow = row == null ? null : row.Item as DataRow;
            if (dataRow == null)
                return -1;
            // Linked rows carry their own type column because the linked table is renamed to
            // SLIMLINKED_TABLE in OnGetChildren.
            if (dataRow.Table.TableName == SLIMLINKED_TABLE && dataRow.Table.Columns.Contains("type"))
                return MesaUtilsBase.ParseInteger(dataRow["type"], -1);
            // Top-level tables are named by their object type number, so a table named "12" yields
            // 12.
            return MesaUtilsBase.ParseInteger(dataRow.Table.TableName, -1);
        }

        /// <summary>Name, id, type and subtype (an activity's) of a row's record; null when the row has no record.</summary>
        public static NameGuidType GetNameGuidTypeFromRow(Row row) {
            DataRow dataRow = row == null ? null : row.Item as DataRow;
            // A row without an "objectid" column, or whose id parses to Guid.Empty, has no record.
            if (dataRow == null || !dataRow.Table.Columns.Contains("objectid"))
                return null;
            Guid objectId = MesaUtilsBase.ParseGuid(dataRow["objectid"]);
            if (objectId == Guid.Empty)
                return null;
            string name = dataRow.Table.Columns.Contains("name") ? MesaUtilsBase.ParseString(dataRow["name"], false) : string.Empty;
            // The subtype is read only when the activities type column is there, else 0.
            int subType = dataRow.Table.Columns.Contains(TabularViewBase.FIELD_ACTIVITIES_TYPE) ? MesaUtilsBase.ParseInteger(dataRow[TabularViewBase.FIELD_ACTIVITIES_TYPE]) : 0;
            return new NameGuidType(name, objectId, GetObjectTypeFromRow(row), subType);
        }

        /// <summary>The recordset class that reads records of the object type; null for no records.</summary>
        public static Type GetRecordsetType(int objectType) {
            // CreateRecordset builds its recordset through this type with Activator, so an object
            // type of zero or below leaves it without one.
            return objectType > 0 ? typeof(VirtualRecordset) : null;
        }
        #endregion

        #region columns
        /// <summary>Reads the fields the object type can show into Fields.</summary>
        public void LoadFields() {
            if (_mesaApiUi != null)
                TabularViewInfo.LoadFields(_mesaApiUi, _objectType, _fields);
        }

        /// <summary>
        /// Reads the stored columns of the view (the name column when none are stored) and makes
        /// the grid's columns. False when the server fails.
        /// </summary>
        public bool ReadColumnDetail(int tabularViewID, int objectType, int viewType, int viewSize) {
            if (_mesaApiUi == null)
                return false;
            DataSet details = null;
            // The call's error text is not looked at; success is judged only by whether a DataSet
            // came back.
            _mesaApiUi.TabularViewGetDetail(tabularViewID, objectType, viewType, viewSize, ref details);
            // Columns are rebuilt whatever the server returns, so an empty or failed answer leaves
            // just the name column.
            _columnDetail.Clear();
            if (details != null && details.Tables.Count > 0) {
                foreach (DataRow row in details.Tables[0].Rows) {
                    TabularViewColumnDetail detail = new TabularViewColumnDetail(row);
                    // Duplicate keys keep the first detail read.
                    if (!_columnDetail.ContainsKey(detail.Key))
                        _columnDetail.Add(detail.Key, detail);
                }
            }
            if (_columnDetail.Count == 0) {
                // Fallback so every view shows at least the records' names.
                TabularViewColumnDetail name = new TabularViewColumnDetail(objectType, objectType, -1, FIELD_NAME, string.Empty, 0, false, 0);
                _columnDetail.Add(name.Key, name);
            }
            CreateGridColumns();
            return details != null;
        }

        /// <summary>Makes the grid's columns from ColumnDetail, in their positions.</summary>
        public void CreateGridColumns() {
            List<TabularViewColumnDetail> details = new List<TabularViewColumnDetail>(_columnDetail.Values);
            // The details' own ordering sets the columns' left to right order.
            details.Sort();
            _columnFields.Clear();
            _cellEditorInfo.Clear();
            List<Column> columns = new List<Column>();
            foreach (TabularViewColumnDetail detail in details) {
                ReportField field = ReportFieldFromDetail(detail);
                // Two details that give the same ColumnName make only one column, the first in
                // sorted order.
                if (_columnFields.ContainsKey(field.ColumnName))
                    continue;
                _columnFields.Add(field.ColumnName, field);
                Column column = new Column();
                column.Name = field.ColumnName;
                column.Caption = field.Name;
                // Every column starts 120 wide; SyncColumnWidths later shows these widths in the
                // grid.
                column.Width = 120;
                columns.Add(column);
            }
            Columns.Clear();
            Columns.AddRange(columns.ToArray());
            // The name column leads when there is one, else the first column; null with no
            // columns.
            MainColumn = GetObjectNameColumn() ?? (Columns.Count > 0 ? Columns[0] : null);
        }

        private ReportField ReportFieldFromDetail(TabularViewColumnDetail detail) {
            string key = detail.Key;
            // The part of the key after the first ';' is the lookup chain: a key "x;y" gives chain
            // "y", a key without ';' an empty chain.
            int split = key.IndexOf(';');
            string chain = split >= 0 ? key.Substring(split + 1) : string.Empty;
            string label = MesaSchema.Instance.ItemLabelGet(detail.FieldObjectType, detail.ItemType);
            if (string.IsNullOrEmpty(label))
                label = detail.ItemType == FIELD_NAME ? "Name" : string.Format("Field {0}", detail.ItemType);
            // A parent item of zero or below, or equal to the field's own object type, becomes -1,
            // meaning the field is not reached through a lookup.
            int parentItem = detail.FieldParentItem > 0 && detail.FieldParentItem != detail.FieldObjectType ? detail.FieldParentItem : -1;
            return new ReportField(label, typeof(string), detail.FieldObjectType, parentItem, detail.ItemType, chain);
        }

        /// <summary>The report field a column shows, null for none.</summary>
        public ReportField ReportFieldFromColumn(Column column) {
            ReportField field;
            // A column with no name or one not built by CreateGridColumns gives null.
            return column != null && column.Name != null && _columnFields.TryGetValue(column.Name, out field) ? field : null;
        }

        /// <summary>The item type of the field a column shows, -1 when none.</summary>
        public int GetItemTypeFromColumn(string columnName) {
            ReportField field;
            return columnName != null && _columnFields.TryGetValue(columnName, out field) ? field.ItemType : -1;
        }

        /// <summary>The column of the records' names, null when the view has none.</summary>
        public Column GetObjectNameColumn() {
            // A linear scan; OnGetCellData calls this per cell when a row lacks the column's own
            // name.
            foreach (Column column in Columns) {
                ReportField field = ReportFieldFromColumn(column);
                if (field != null && field.ItemType == FIELD_NAME)
                    return column;
            }
            return null;
        }

        /// <summary>Takes the columns' order on screen as their positions.</summary>
        public void UpdatePosition() {
            if (_grid == null)
                return;
            foreach (TabularViewColumnDetail detail in _columnDetail.Values) {
                ReportField field = ReportFieldFromDetail(detail);
                // The grid's name indexer gives null for a name it lacks, and such details keep
                // their old position.
                DataGridViewColumn gridColumn = _grid.Columns[field.ColumnName];
                if (gridColumn != null)
                    detail.Position = gridColumn.DisplayIndex;
            }
        }

        /// <summary>The columns as TabularViewUpdateDetail stores them.</summary>
        public string BuildDetailString() {
            // Sorted the same way as in CreateGridColumns; an empty view gives an empty string.
            List<TabularViewColumnDetail> details = new List<TabularViewColumnDetail>(_columnDetail.Values);
            details.Sort();
            StringBuilder sb = new StringBuilder();
            foreach (TabularViewColumnDetail detail in details)
                sb.Append(detail.ToArgs());
            return sb.ToString();
        }

        /// <summary>Shows the columns' widths (set on Columns) in the grid.</summary>
        private void SyncColumnWidths() {
            if (_grid == null)
                return;
            // Pairs Columns and grid columns by index, up to the shorter of the two.
            for (int i = 0; i < Columns.Count && i < _grid.Columns.Count; i++) {
                // Widths below 5 are raised to 5.
                int width = Math.Max(Columns[i].Width, 5);
                if (_grid.Columns[i].Width != width)
                    _grid.Columns[i].Width = width;
            }
        }

        private void OnGridColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
            int index = e.Column.Index;
            // Returns when the width is already known, so the grid's echo of SyncColumnWidths
            // raises no ColumnChanged.
            if (index < 0 || index >= Columns.Count || Columns[index].Width == e.Column.Width)
                return;
            Columns[index].Width = e.Column.Width;
            FireColumnChanged(ListChangedType.ItemChanged, index);
        }

        private void OnGridColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e) {
            // Reorders made while a reload is pending raise nothing.
            if (_reloadPending)
                return;
            FireColumnChanged(ListChangedType.ItemMoved, e.Column.Index);
        }

        private void FireColumnChanged(ListChangedType type, int index) {
            // Every column change raises both ColumnChanged and ViewModified.
            ColumnChangedEventHandler handler = ColumnChanged;
            if (handler != null)
                handler(this, new ListChangedEventArgs(type, index));
            EventHandler modified = ViewModified;
            if (modified != null)
                modified(this, EventArgs.Empty);
        }

        private void OnGridColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            // Only left clicks on a shown column sort, and none when DisableSort is set.
            if (e.Button != MouseButtons.Left || _disableSort || e.ColumnIndex < 0 || e.ColumnIndex >= Columns.Count)
                return;
            ReportField field = ReportFieldFromColumn(Columns[e.ColumnIndex]);
            if (field == null)
                return;
            string sortBy = SortArgs(field);
            // Compared as full sort strings: clicking the same field again flips ASC to DESC and
            // back, a new field starts at ASC.
            if (sortBy == _sortBy)
                _sortOrder = _sortOrder == "DESC" ? "ASC" : "DESC";
            else {
                _sortBy = sortBy;
                _sortOrder = "ASC";
            }
            EventHandler modified = ViewModified;
            if (modified != null)
                modified(this, EventArgs.Empty);
            // ViewModified is raised before the sort runs, so it fires even when Resort does
            // nothing.
            Resort();
        }

        /// <summary>The sort argument of a field as the server reads it: "objecttype,parentitem,itemtype,chain;".</summary>
        public static string SortArgs(ReportField field) {
            // Object type 3, parent item -1, item 1026 and an empty chain give "3,-1,1026,;".
            return string.Format("{0},{1},{2},{3};", field.ObjectType, field.ParentItem, field.ItemType, field.Chain);
        }

        /// <summary>Sorts the listed records on the server by SortBy and reads them again.</summary>
        private void Resort() {
            if (_recordset == null) {
                // With no recordset the list loads from scratch; CreateRecordset passes the new
                // sort to the server.
                LoadDataInBackgnd();
                return;
            }
            if (IsBackgndThreadBusy)
                return;
            try {
                _recordset.Sort(_sortBy, _sortOrder);
            } catch (Exception ex) {
                // A failed sort is reported and the rows already shown stay.
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "TabularVirtualTree Resort", null);
                return;
            }
            // The same result set, now sorted on the server, is read again with the columns shown
            // now.
            StartLoader(false);
        }
        #endregion

        #region cells
        protected override void OnGetCellData(Row row, Column column, CellData cellData) {
            DataRow dataRow = row.Item as DataRow;
            if (dataRow == null) {
                // Rows that are not DataRows are left to the base class.
                base.OnGetCellData(row, column, cellData);
                return;
            }
            // Linked rows are those from the renamed table, and only when they sit below a record,
            // not at the top.
            if (dataRow.Table.TableName == SLIMLINKED_TABLE && row.ParentRow != RootRow) {
                // linked records below a record show their name in the main column only
                if (column == (MainColumn ?? Columns[0]) && dataRow.Table.Columns.Contains("name"))
                    cellData.Value = dataRow["name"];
            } else if (column.Name != null && dataRow.Table.Columns.Contains(column.Name)) {
                object value = dataRow[column.Name];
                // DBNull is shown as an empty cell.
                cellData.Value = value == DBNull.Value ? null : value;
            } else if (column.Name != null && column == GetObjectNameColumn() && dataRow.Table.Columns.Contains("name")) {
                // When the row lacks the name column's own name, its "name" column fills it.
                cellData.Value = dataRow["name"];
            }
            // cells are edited when asked for (F2, Rename), so a click selects and a double click opens
            if (!_editRequested || (_editColumn != null && row.ParentRow == RootRow && column != _editColumn))
                return;
            TabularViewCellEditorInfo info;
            // Top-level cells use the editor of their column's info; linked rows are edited only
            // in the main column.
            if (row.ParentRow == RootRow && _cellEditorInfo.TryGetValue(column, out info))
                cellData.Editor = info.GetEditor(this);
            else if (row.ParentRow != RootRow && column == (MainColumn ?? Columns[0]))
                cellData.Editor = NameEditor;
        }

        CellEditor _nameEditor = null;
        /// <summary>Renames a linked record below a record.</summary>
        private CellEditor NameEditor {
            get {
                // Made once and reused for every linked row.
                if (_nameEditor == null)
                    _nameEditor = new CellEditor(new TextBox());
                return _nameEditor;
            }
        }

        protected override void OnSetCellValue(Row row, Column column, object oldValue, object newValue) {
            TabularViewCellEditorInfo info;
            // Only top-level cells with a handler go this way; linked rows fall through to the
            // base class.
            if (row.ParentRow == RootRow && _cellEditorInfo.TryGetValue(column, out info) && info.SetCellValueHandler != null) {
                SetCellValueEventArgs e = new SetCellValueEventArgs(row, column, oldValue, newValue);
                info.SetCellValueHandler(this, e);
                // The handler can cancel, leaving the row as it was; otherwise UpdateRowData is
                // called for that row.
                if (!e.Cancel)
                    UpdateRowData(row);
                return;
            }
            base.OnSetCellValue(row, column, oldValue, newValue);
        }

        protected override CellWidget CreateCellWidget(RowWidget rowWidget, Column column) {
            TabularViewCellEditorInfo info;
            // A widget type must have a constructor taking a RowWidget and a Column, or Activator
            // throws.
            if (rowWidget.Row != null && rowWidget.Row.ParentRow == RootRow && _cellEditorInfo.TryGetValue(column, out info) && info.WidgetType != null)
                return (CellWidget)Activator.CreateInstance(info.WidgetType, rowWidget, column);
            return base.CreateCellWidget(rowWidget, column);
        }

        /// <summary>The name of a user, as the user list has it (kept once read).</summary>
        public string GetUserName(Guid userId) {
            string name;
            if (_userNames.TryGetValue(userId, out name))
                return name;
            name = string.Empty;
            // Without a server connection or user list the name is empty, and that empty name is
            // cached too.
            UserList users = _mesaApiUi == null ? null : _mesaApiUi.GetUserList();
            User user = users == null ? null : users[userId];
            if (user != null)
                name = user.Name;
            _userNames[userId] = name;
            return name;
        }

        /// <summary>Opens the name cell of the focus row for renaming.</summary>
        public void EditObjectNameCellInFocusRow() {
            _editRequested = true;
            _editColumn = GetObjectNameColumn();
            try {
                // The flags are read by OnGetCellData while the edit starts; the finally clears
                // them even if it throws.
                EditFirstCellInFocusRow();
            } finally {
                _editRequested = false;
                _editColumn = null;
            }
        }
        #endregion

        #region children (tree style)
        protected override RowChildPolicy OnGetChildPolicy(Row row) {
            // The root always has children: the rows in _rows.
            if (row == RootRow)
                return RowChildPolicy.HasChildren;
            // In tree style every record row may be opened, before it is known whether it has
            // links.
            return _treeStyle && row.Item is DataRow ? RowChildPolicy.HasChildren : RowChildPolicy.NeverHasChildren;
        }

        protected override IEnumerable OnGetChildren(Row row) {
            // The root's children are the loaded list itself, so replacing _rows or the DataSource
            // changes what is shown.
            if (row == RootRow)
                return _rows;
            DataRow dataRow = row.Item as DataRow;
            if (!_treeStyle || dataRow == null || _mesaApiUi == null)
                return null;
            NameGuidType nameType = GetNameGuidTypeFromRow(row);
            if (nameType == null)
                return null;
            DataSet linked = null;
            Guid recordsetID = Guid.Empty;
            // Only active linked records are asked for; the excluded ids keep the row's own record
            // and those above it out.
            string err = _mesaApiUi.TabularGetSlimLinkedRecordset(nameType.GuidId, ParentChain(row), (int)ActiveObjects.Active, ref linked, ref recordsetID);
            // A failed call or an empty answer gives no children.
            if (!string.IsNullOrEmpty(err) || linked == null || linked.Tables.Count == 0)
                return null;
            DataTable table = linked.Tables[0];
            // Renaming the table marks these rows as linked for GetObjectTypeFromRow and
            // OnGetCellData.
            table.TableName = SLIMLINKED_TABLE;
            List<DataRow> children = new List<DataRow>();
            foreach (DataRow child in table.Rows)
                children.Add(child);
            return children;
        }

        /// <summary>The ids of the records above row (and the excluded ones), so no record lists itself again.</summary>
        private string ParentChain(Row row) {
            StringBuilder sb = new StringBuilder(_excludeObjects);
            // Walks from the row up to the root, so the row's own id comes first after the
            // excluded ones: exclude "a" with row r under p gives "a,r,p".
            for (Row r = row; r != null && r != RootRow; r = r.ParentRow) {
                NameGuidType nameType = GetNameGuidTypeFromRow(r);
                // Rows without a record add nothing.
                if (nameType == null)
                    continue;
                if (sb.Length > 0)
                    sb.Append(",");
                sb.Append(nameType.GuidId);
            }
            return sb.ToString();
        }

        /// <summary>Opens the first record.</summary>
        public void ExpandNode() {
            Row root = RootRow;
            // No records means nothing is opened or selected.
            Row first = root == null ? null : root.ChildRowByIndex(0);
            if (first != null) {
                first.Expand();
                SelectedRow = first;
            }
        }
        #endregion

        #region loading
        /// <summary>
        /// Reads the records in the background: runs the stored query or the activity filter
        /// when the list has no result set yet, then reads the recordset's rows.
        /// </summary>
        public void LoadDataInBackgnd() {
            if (_mesaApiUi == null)
                return;
            // A second request while a load runs is only noted; OnLoaderCompleted starts it.
            if (IsBackgndThreadBusy) {
                _reloadPending = true;
                return;
            }
            // Always a new recordset: the old one is closed, though CreateRecordset reuses
            // _resultsetID when it is set.
            StartLoader(true);
        }

        private void StartLoader(bool newRecordset) {
            EventHandler started = LoadStarted;
            if (started != null)
                started(this, EventArgs.Empty);
            if (_loadingSubscriber != null)
                _loadingSubscriber.LoadingStarted(this);

            // Widths are synced before each load as well as after it.
            SyncColumnWidths();
            _loader = new BackgroundWorker();
            // The fields are copied here on the calling thread, so the worker reads a list that
            // column changes do not touch.
            List<ReportField> fields = new List<ReportField>(_columnFields.Values);
            _loader.DoWork += (s, e) => e.Result = ReadRows(newRecordset, fields);
            // RunWorkerCompleted returns to the thread that started the worker when it has a
            // WinForms context, where the grid can be updated.
            _loader.RunWorkerCompleted += OnLoaderCompleted;
            _loader.RunWorkerAsync();
        }

        /// <summary>Runs on the loader's thread; returns the rows read.</summary>
        private List<DataRow> ReadRows(bool newRecordset, List<ReportField> fields) {
            if (newRecordset || _recordset == null) {
                // The old recordset is closed before the new one replaces it.
                if (_recordset != null)
                    _recordset.Close();
                _recordset = CreateRecordset(fields);
            } else {
                // the same result set, read with the columns shown now
                _recordset.SetRequestedFields(fields);
            }
            // Initialize runs before the rows are read from the recordset; every row is read into
            // the list here.
            _recordset.Initialize();
            List<DataRow> rows = new List<DataRow>(_recordset.Count);
            foreach (DataRow row in _recordset)
                rows.Add(row);
            return rows;
        }

        private VirtualRecordset CreateRecordset(List<ReportField> fields) {
            // _resultsetID is tried first; after a load it holds the last recordset's id, so only
            // CloseRecordset or clearing ResultsetID makes the search, stored query or filter run
            // again.
            Guid resultsetID = _resultsetID;
            Guid filterID = Guid.Empty;
            // A search's results are used when no result set is set.
            if (resultsetID == Guid.Empty && _searchID != Guid.Empty)
                resultsetID = _searchID;
            if (resultsetID == Guid.Empty && _storedQueryID > 0) {
                QueryObject query = new QueryObject(_mesaApiUi, _objectType);
                query.StoredQueryID = _storedQueryID;
                // A stored query is run only when neither a result set nor a search is known.
                resultsetID = query.Run();
            }
            if (_objectType == MesaTypesBase.Activity && _activityFilter != null) {
                _mesaApiUi.ReportingRunActivitiesCriteriaEx(_activityFilter.FindInactive, _activityFilter.FindCompleted,
                    _activityFilter.UserIDs, _activityFilter.SubtypeFilter, _activityFilter.PriorityFilter,
                    _activityFilter.StartDateTime, _activityFilter.EndDateTime, out filterID);
                // For a plain activity list the filter's result set is the list; when a result set
                // or related record already chose the records, the filter id is passed to narrow
                // them instead.
                if (resultsetID == Guid.Empty && _relatedTo == Guid.Empty) {
                    resultsetID = filterID;
                    filterID = Guid.Empty;
                }
            }

            FindObject.FindObject findObj = new FindObject.FindObject(_objectType, _mesaApiUi);
            // The recordset takes "1" to also list records from linked records, an empty string
            // otherwise.
            string fromLinked = _showFromLinked ? "1" : string.Empty;
            // Inactive records are asked for only when the activity filter says so.
            ActiveObjects status = _activityFilter != null && _activityFilter.FindInactive ? ActiveObjects.All : ActiveObjects.Active;
            VirtualRecordset recordset = (VirtualRecordset)Activator.CreateInstance(GetRecordsetType(_objectType),
                new ClientRetrieverDataAccess(_mesaApiUi), _objectType, fields, _storedQueryID, findObj.Fields,
                Guid.Empty, resultsetID, _relatedTo, _excludeObjects, fromLinked, filterID, Guid.Empty,
                (DateTime?)null, (DateTime?)null, status, _sortBy, _sortOrder);
            recordset.DataPageCacheType = typeof(TabularDataPageCache);
            return recordset;
        }

        private void OnLoaderCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                // A failed load is reported and the list becomes empty.
                AddinExceptionHandler.HandleException(e.Error, Guid.Empty, "TabularVirtualTree LoadDataInBackgnd", null);
                _rows = new List<DataRow>();
            } else {
                _rows = (List<DataRow>)e.Result;
            }
            // Kept so later refreshes, packing and CreateRecordset use the server's result set.
            _resultsetID = _recordset == null ? Guid.Empty : _recordset.ResultsetID;

            // Both branches above make a new list, so the DataSource is reassigned after every
            // load.
            if (!ReferenceEquals(DataSource, _rows) || DataSource == null)
                DataSource = _rows;
            else
                UpdateRows();
            // Widths are synced again after the new rows are shown.
            SyncColumnWidths();

            EventHandler completed = LoadCompleted;
            if (completed != null)
                completed(this, EventArgs.Empty);
            if (_loadingSubscriber != null)
                _loadingSubscriber.LoadingCompleted(this, _rows.Count);

            // One pending request, however many were made, gives one more load.
            if (_reloadPending) {
                _reloadPending = false;
                LoadDataInBackgnd();
            }
        }

        /// <summary>Reads the records again from the server (a new result set).</summary>
        public void HardRefresh(Guid relatedTo, bool showFromLinked) {
            // The new related record is stored even while a load runs; the pending reload uses it.
            _relatedTo = relatedTo;
            _showFromLinked = showFromLinked;
            if (IsBackgndThreadBusy) {
                _reloadPending = true;
                return;
            }
            // Clears _resultsetID too, so the records are chosen again instead of reusing the old
            // result set.
            CloseRecordset();
            LoadDataInBackgnd();
        }

        /// <summary>Reads the rows of the current result set again; a new result set when there is none.</summary>
        public void SoftRefresh() {
            // Unlike LoadDataInBackgnd, a refresh while loading is dropped, not queued.
            if (IsBackgndThreadBusy)
                return;
            if (_recordset == null)
                LoadDataInBackgnd();
            else
                StartLoader(false);
        }

        /// <summary>Frees the result set on the server.</summary>
        public void CloseRecordset() {
            if (_recordset != null) {
                // A failed close is reported and the recordset is dropped anyway.
                try {
                    _recordset.Close();
                } catch (Exception ex) {
                    AddinExceptionHandler.HandleException(ex, Guid.Empty, "TabularVirtualTree CloseRecordset", null);
                }
                _recordset = null;
            }
            // Cleared even without an open recordset.
            _resultsetID = Guid.Empty;
        }

        /// <summary>Shows the rows read again (after the data source was detached).</summary>
        public void ReconnectDataSource() {
            // A different list is attached; the same list is only shown again.
            if (!ReferenceEquals(DataSource, _rows))
                DataSource = _rows;
            else
                UpdateRows();
        }

        /// <summary>Packs the list's result set on the server; true when the server changed it.</summary>
        public bool PackResults() {
            bool modified;
            // Uses the result set of the last load; returns what the server reports.
            _mesaApiUi.ReportingPackResults(_resultsetID, out modified);
            return modified;
        }

        public int GetRowCount() {
            return _rows.Count;
        }

        /// <summary>A list of search or query results rather than of a folder of records.</summary>
        public bool IsSearchList() {
            return _searchID != Guid.Empty || _storedQueryID > 0;
        }

        /// <summary>The number of records deleted in one request.</summary>
        public int GetBatchDeletionThreshold() {
            return BATCH_DELETION_THRESHOLD;
        }
        #endregion

        #region row updates
        /// <summary>Takes a record out of the list; false when it is not listed.</summary>
        public bool RemoveObject(Guid objectID) {
            // Only top-level rows are searched; rows without an "objectid" column stay.
            int removed = _rows.RemoveAll(r => r.Table.Columns.Contains("objectid") && MesaUtilsBase.ParseGuid(r["objectid"]) == objectID);
            if (removed > 0)
                UpdateRows();
            return removed > 0;
        }

        /// <summary>Reads the list's rows, the selected ones with them, again from its result set; linked records are read again when a row is opened.</summary>
        public void UpdateSelRows() {
            SoftRefresh();
        }

        /// <summary>Shows a record's new name wherever it is listed.</summary>
        public void UpdateRows(NameGuidType ngt) {
            if (ngt == null)
                return;
            // The "name" column is updated, then the name column's own column, when it has one.
            UpdateCachedDataPages(ngt.GuidId, "name", ngt.Name);
            Column nameColumn = GetObjectNameColumn();
            if (nameColumn != null)
                UpdateCachedDataPages(ngt.GuidId, nameColumn.Name, ngt.Name);
        }

        /// <summary>Writes a changed value of a record into the rows read.</summary>
        public void UpdateCachedDataPages(Guid objectID, string columnName, object value) {
            if (string.IsNullOrEmpty(columnName))
                return;
            // A copy of the listed rows plus those the recordset still caches, so the new value
            // survives the next read of a cached page.
            List<DataRow> rows = new List<DataRow>(_rows);
            if (_recordset != null)
                rows.AddRange(_recordset.FindCachedRows(objectID));
            foreach (DataRow row in rows) {
                // Rows lacking an "objectid" or the named column are skipped.
                if (!row.Table.Columns.Contains("objectid") || !row.Table.Columns.Contains(columnName))
                    continue;
                // Other records and read-only columns are skipped.
                if (MesaUtilsBase.ParseGuid(row["objectid"]) != objectID || row.Table.Columns[columnName].ReadOnly)
                    continue;
                try {
                    row[columnName] = value ?? DBNull.Value;
                } catch (ArgumentException) {
                    // a value of another type than the column's is not shown
                }
            }
            // Redrawn once after all rows are written.
            Invalidate(true);
        }
        #endregion

        #region selection and input
        /// <summary>Selects every record listed.</summary>
        public void SelectAllRows() {
            Row root = RootRow;
            if (root == null)
                return;
            // Only top-level rows, one per entry of _rows.
            for (int i = 0; i < _rows.Count; i++) {
                // A row index the root does not return is skipped.
                Row row = root.ChildRowByIndex(i);
                if (row != null && !row.Selected)
                    row.Selected = true;
            }
        }

        private int CountSelectedTopRows() {
            int count = 0;
            // Linked rows below a record are not counted.
            foreach (Row row in SelectedRows)
                if (row.ParentRow == RootRow)
                    count++;
            return count;
        }

        private void FireProcessItem(ProcessItemEventArgs e) {
            ProcessItemEventHandler handler = ProcessItem;
            if (handler != null)
                handler(this, e);
        }

        private void OnGridPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            // the grid takes Enter as a dialog key, so it is seen here rather than in KeyDown
            if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.None && SelectedRows.Count > 0) {
                EventHandler handler = EnterKeyPressed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            // The base class sees the key first.
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F2) {
                // F2 edits only the name column of the focus row.
                EditObjectNameCellInFocusRow();
                e.Handled = true;
            } else if (e.KeyCode == Keys.A && e.Control) {
                SelectAllRows();
                e.Handled = true;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e) {
            base.OnKeyUp(e);
            // Pressing or releasing Ctrl or Shift alone, as for multi-select, does not count as a
            // key up.
            if (e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.ShiftKey)
                FireProcessItem(new ProcessItemEventArgs(ProcessItemEventType.KeyUp, e));
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            // A click that leaves several rows selected does not process an item.
            if (e.Button == MouseButtons.Left && SelectedRows.Count == 1)
                FireProcessItem(new ProcessItemEventArgs(ProcessItemEventType.MouseClick));
            if (e.Button == MouseButtons.Right) {
                EventHandler handler = RightMouseClick;
                if (handler != null)
                    handler(this, e);
            }
        }

        protected override void OnDoubleClick(EventArgs e) {
            base.OnDoubleClick(e);
            bool onRow = false;
            if (_grid != null) {
                // The double click has no position, so the mouse position is taken and turned into
                // grid coordinates.
                Point p = _grid.PointToClient(Control.MousePosition);
                DataGridView.HitTestInfo hit = _grid.HitTest(p.X, p.Y);
                // Only a cell on a data row counts; headers and empty space give a
                // NonRowDoubleClick.
                onRow = hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0;
            }
            if (onRow)
                FireProcessItem(new ProcessItemEventArgs(ProcessItemEventType.DoubleClick));
            EventHandler handler = onRow ? RowDoubleClick : NonRowDoubleClick;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region view
        /// <summary>Called when the form showing the grid has loaded.</summary>
        public void FormDidLoad() {
            // Widths set before the form was shown are applied to the grid now.
            SyncColumnWidths();
        }

        public void FontSizeIncrease() {
            SetFontSize(Font.Size + 1);
        }

        public void FontSizeDecrease() {
            SetFontSize(Font.Size - 1);
        }

        private void SetFontSize(float size) {
            // Sizes are kept between 6 and 20: at 20 FontSizeIncrease keeps 20.
            size = Math.Max(MIN_FONT_SIZE, Math.Min(MAX_FONT_SIZE, size));
            Font = new Font(Font.FontFamily, size, Font.Style);
            // Rows are 6 pixels taller than the font so text is not clipped.
            RowHeight = Font.Height + 6;
            Invalidate(true);
        }
        #endregion

        #region export
        /// <summary>
        /// Writes the listed records (or the selected ones) to a comma separated file the user
        /// chooses; progress and the end are raised as ExportProgressChanged and ExportCompleted.
        /// </summary>
        public void ExportToCSV(string fileName, bool selectedOnly) {
            if (_mesaApiUi == null)
                return;
            // The fields are read once, only when none are loaded yet.
            if (_fields.Count == 0)
                LoadFields();
            List<ReportField> fields = new List<ReportField>(_fields);
            // The shown columns' fields are added when not among the loaded fields, so every
            // column is exported.
            foreach (ReportField field in _columnFields.Values)
                if (!fields.Contains(field))
                    fields.Add(field);
            Export export = new Export(_mesaApiUi, _objectType, _recordset, _columnDetail, fields);
            export.TabularVirtualTree = this;
            export.StoredQueryID = _storedQueryID;
            export.SortedBy = _sortBy;
            export.SortOrder = _sortOrder;
            export.ActivityFilter = _activityFilter;
            // Export events are passed on with this grid as sender.
            export.ExportProgressChanged += (s, e) => {
                ProgressChangedEventHandler handler = ExportProgressChanged;
                if (handler != null)
                    handler(this, e);
            };
            export.ExportCompleted += (s, e) => {
                EventHandler handler = ExportCompleted;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            };
            // A selection export walks the selected items; otherwise all rows of the last load, in
            // their order.
            IExportIterator iterator = selectedOnly ? (IExportIterator)new SelectedItemsIterator(this) : new RowsIterator(_rows);
            export.CreateCommaDelimited(fileName, iterator);
        }

        /// <summary>Walks the rows listed.</summary>
        class RowsIterator : IExportIterator {
            /// <summary>
            /// Holds the list object itself; a later load replaces _rows with a new list and leaves
            /// this one as it was.
            /// </summary>
            readonly List<DataRow> _rows;
            int _position;

            public RowsIterator(List<DataRow> rows) {
                _rows = rows;
            }

            public int Count {
                get { return _rows.Count; }
            }

            public DataRow GetFirst() {
                // GetFirst starts again from the first row; GetNext gives null past the last, also
                // on an empty list.
                _position = 0;
                return GetNext();
            }

            public DataRow GetNext() {
                return _position < _rows.Count ? _rows[_position++] : null;
            }
        }
        #endregion

        protected override void Dispose(bool disposing) {
            // The server result set is freed only on an explicit dispose, not from a finalizer.
            if (disposing)
                CloseRecordset();
            base.Dispose(disposing);
        }
    }
}
