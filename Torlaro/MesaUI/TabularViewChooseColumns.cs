/*
 * A dialog for choosing a view's columns, with two list boxes: fields still available and columns
 * chosen. The constructor fills both lists from the given column detail, matching each stored
 * detail to a field by column name. Add/remove buttons and double clicks move the selected fields
 * between the lists, and Up/Down reorder the chosen list. On OK the chosen order becomes each
 * column's position and replaces the contents of the caller's own dictionary. For a view with an
 * ID other than -1, the same columns are also sent to the API, and an error message keeps the
 * dialog open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using GartaTec;
using Mesa;

using TabularViewType = Mesa.MesaApi.TabularViewType;
using TabularViewSize = Mesa.MesaApi.TabularViewSize;

namespace MesaUI {
    /// <summary>
    /// Lets the user choose the columns of a tabular view and their order. OK writes the choice
    /// into the column detail given and, for a stored view, stores it.
    /// </summary>
    public class TabularViewChooseColumns : Form {
        readonly MesaApiUi _mesaApiUi;
        readonly TabularViewInfo _tabularViewInfo;
        readonly List<ReportField> _fields;
        readonly TabularViewSize _viewSize;
        readonly Dictionary<string, TabularViewColumnDetail> _columnDetail;
        TabularViewType _viewType = TabularViewType.ItemExplorer;
        int _objectType;

        ListBox _lbAvailable;
        ListBox _lbChosen;
        Button _btnAdd;
        Button _btnRemove;
        Button _btnUp;
        Button _btnDown;
        Button _btnOK;
        Button _btnCancel;
        CheckBox _cbShowFromLinked;
        Label _lblAvailable;
        Label _lblChosen;
        bool _showColumnWidth = true;
        bool _showViewSize = true;

        public TabularViewChooseColumns(MesaApiUi mesaApiUi, TabularViewInfo tabularViewInfo, List<ReportField> fields, TabularViewSize viewSize,
            Dictionary<string, TabularViewColumnDetail> columnDetail, bool showFromLinked, string sortBy, string sortOrder, string filterOptions)
            : this(mesaApiUi, tabularViewInfo, fields, viewSize, columnDetail, showFromLinked) {
            // The chained constructor has already run, so _tabularViewInfo is set here; null sort
            // and filter strings become empty strings.
            if (_tabularViewInfo != null) {
                _tabularViewInfo.SortBy = sortBy ?? string.Empty;
                _tabularViewInfo.SortOrder = sortOrder ?? string.Empty;
                _tabularViewInfo.FilterOptions = filterOptions ?? string.Empty;
            }
        }

        public TabularViewChooseColumns(MesaApiUi mesaApiUi, TabularViewInfo tabularViewInfo, List<ReportField> fields, TabularViewSize viewSize,
            Dictionary<string, TabularViewColumnDetail> columnDetail, bool showFromLinked) {
            _mesaApiUi = mesaApiUi;
            _tabularViewInfo = tabularViewInfo;
            _fields = fields ?? new List<ReportField>();
            _viewSize = viewSize;
            _columnDetail = columnDetail ?? new Dictionary<string, TabularViewColumnDetail>();
            // Without view info this is -1, and BuildChosen then falls back to the first field's
            // object type.
            _objectType = tabularViewInfo != null ? tabularViewInfo.ObjectType : -1;

            // This must come before the two lines below, since both use controls that
            // InitializeComponent creates.
            InitializeComponent();
            _cbShowFromLinked.Checked = showFromLinked;
            FillLists();
        }

        #region properties
        public TabularViewType ViewType {
            get { return _viewType; }
            set { _viewType = value; }
        }

        /// <summary>Column widths are kept per user, not chosen here; kept for the callers that turn it off.</summary>
        public bool ShowColumnWidth {
            get { return _showColumnWidth; }
            set { _showColumnWidth = value; }
        }

        /// <summary>Show the "show from linked" choice of the view size's lists.</summary>
        public bool ShowViewSize {
            get { return _showViewSize; }
            set {
                _showViewSize = value;
                // Hiding the checkbox does not change ShowFromLinked, which still reads its
                // Checked state.
                _cbShowFromLinked.Visible = value;
            }
        }

        public bool ShowFromLinked {
            get { return _cbShowFromLinked.Checked; }
        }
        #endregion

        /// <summary>Replaces columnDetail with the columns chosen.</summary>
        public void GetColumnDetail(Dictionary<string, TabularViewColumnDetail> columnDetail) {
            // The caller's dictionary is emptied and refilled in chosen order; if two details
            // share a key, the first one is kept.
            columnDetail.Clear();
            foreach (TabularViewColumnDetail detail in BuildChosen())
                if (!columnDetail.ContainsKey(detail.Key))
                    columnDetail.Add(detail.Key, detail);
        }

        private void FillLists() {
            List<TabularViewColumnDetail> chosen = new List<TabularViewColumnDetail>(_columnDetail.Values);
            // The sort uses the detail type's own comparison, and the chosen list shows the
            // columns in that order.
            chosen.Sort();
            HashSet<string> chosenKeys = new HashSet<string>();
            foreach (TabularViewColumnDetail detail in chosen) {
                ReportField field = FieldOf(detail);
                // A stored detail with no matching field is left out of both lists, so it is gone
                // after OK.
                if (field == null)
                    continue;
                chosenKeys.Add(field.Key);
                _lbChosen.Items.Add(field);
            }
            // A field is offered only if its key is not already chosen; _lbAvailable is Sorted, so
            // it shows alphabetically.
            foreach (ReportField field in _fields)
                if (!chosenKeys.Contains(field.Key))
                    _lbAvailable.Items.Add(field);
        }

        private ReportField FieldOf(TabularViewColumnDetail detail) {
            // A field is built from the detail's parts only to get its ColumnName, and the first
            // field with that name is returned.
            ReportField wanted = new ReportField(string.Empty, typeof(string), detail.FieldObjectType, detail.FieldParentItem, detail.ItemType, null);
            foreach (ReportField field in _fields)
                if (field.ColumnName == wanted.ColumnName)
                    return field;
            return null;
        }

        private List<TabularViewColumnDetail> BuildChosen() {
            List<TabularViewColumnDetail> list = new List<TabularViewColumnDetail>();
            // The type is used only if it is positive: with _objectType 0 or -1 and a first field
            // of type 5, every detail gets 5, and with no fields it gets -1.
            int objectType = _objectType > 0 ? _objectType : (_fields.Count > 0 ? _fields[0].ObjectType : -1);
            for (int i = 0; i < _lbChosen.Items.Count; i++) {
                ReportField field = (ReportField)_lbChosen.Items[i];
                // Position is the index in the chosen list, so the third column listed is stored
                // as 2.
                list.Add(new TabularViewColumnDetail(objectType, field.ObjectType, field.ParentItem, field.ItemType, field.Chain, i, false, 0));
            }
            return list;
        }

        private void OnOK(object sender, EventArgs e) {
            if (_lbChosen.Items.Count == 0) {
                MessageBox.Show(this, "Choose at least one column.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Resetting DialogResult to None keeps the dialog open so the user can add a
                // column.
                DialogResult = DialogResult.None;
                return;
            }
            GetColumnDetail(_columnDetail);
            if (_tabularViewInfo != null) {
                _tabularViewInfo.ShowFromLinked = _cbShowFromLinked.Checked;
                if (_tabularViewInfo.ID != -1 && _mesaApiUi != null) {
                    StringBuilder sb = new StringBuilder();
                    // Each detail's argument text is appended in chosen order to make the single
                    // string sent for this view size.
                    foreach (TabularViewColumnDetail detail in BuildChosen())
                        sb.Append(detail.ToArgs());
                    string err = _mesaApiUi.TabularViewUpdateDetail(_tabularViewInfo.ID, (int)_viewSize, sb.ToString());
                    // A non-empty result is an error message; the caller's column detail has
                    // already been replaced by then.
                    if (!string.IsNullOrEmpty(err)) {
                        MessageBox.Show(this, err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void MoveItems(ListBox from, ListBox to) {
            // The selection is copied first because removing an item changes SelectedItems while
            // it is being enumerated.
            List<object> items = new List<object>();
            foreach (object item in from.SelectedItems)
                items.Add(item);
            foreach (object item in items) {
                from.Items.Remove(item);
                to.Items.Add(item);
            }
        }

        private void MoveChosen(int delta) {
            // A delta of -1 moves the selected column up, and 1 moves it down.
            MesaUtilities.MesaUtils.MoveSelectedItem(_lbChosen, delta);
        }

        /// <summary>
        /// Cancel closes the dialog through its DialogResult, while OK closes only through OnOK.
        /// </summary>
        private void InitializeComponent() {
            _lblAvailable = new Label { Text = "Available fields:", Location = new Point(12, 9), AutoSize = true };
            _lblChosen = new Label { Text = "Columns shown:", Location = new Point(264, 9), AutoSize = true };
            _lbAvailable = new ListBox { Location = new Point(12, 28), Size = new Size(200, 290), SelectionMode = SelectionMode.MultiExtended, Sorted = true };
            _lbChosen = new ListBox { Location = new Point(264, 28), Size = new Size(200, 290), SelectionMode = SelectionMode.One };
            _btnAdd = new Button { Text = ">", Location = new Point(220, 110), Size = new Size(36, 25) };
            _btnRemove = new Button { Text = "<", Location = new Point(220, 145), Size = new Size(36, 25) };
            _btnUp = new Button { Text = "Up", Location = new Point(472, 110), Size = new Size(60, 25) };
            _btnDown = new Button { Text = "Down", Location = new Point(472, 145), Size = new Size(60, 25) };
            _cbShowFromLinked = new CheckBox { Text = "Show items from linked records", Location = new Point(12, 326), AutoSize = true };
            _btnOK = new Button { Text = "OK", Location = new Point(376, 352), Size = new Size(75, 25) };
            _btnCancel = new Button { Text = "Cancel", Location = new Point(457, 352), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };

            _btnAdd.Click += (s, e) => MoveItems(_lbAvailable, _lbChosen);
            _btnRemove.Click += (s, e) => MoveItems(_lbChosen, _lbAvailable);
            _lbAvailable.DoubleClick += (s, e) => MoveItems(_lbAvailable, _lbChosen);
            _lbChosen.DoubleClick += (s, e) => MoveItems(_lbChosen, _lbAvailable);
            _btnUp.Click += (s, e) => MoveChosen(-1);
            _btnDown.Click += (s, e) => MoveChosen(1);
            _btnOK.Click += OnOK;

            this.SuspendLayout();
            this.Controls.AddRange(new Control[] { _lblAvailable, _lblChosen, _lbAvailable, _lbChosen, _btnAdd, _btnRemove, _btnUp, _btnDown, _cbShowFromLinked, _btnOK, _btnCancel });
            this.AcceptButton = _btnOK;
            this.CancelButton = _btnCancel;
            this.ClientSize = new Size(544, 389);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Choose Columns";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
