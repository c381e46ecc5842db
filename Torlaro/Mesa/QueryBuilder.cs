/*
 * A dialog that edits the conditions of a search on one object type as grid rows, then stores,
 * removes or runs them through the API object it is given. Construction loads the object types,
 * and SetObjectType then builds the find object, clears the grid and fills the query list. Opening
 * on a stored query selects it afterwards, and OnQueryChanged fills the grid from it. The loading
 * flag is raised while code changes the combo boxes, so their change handlers ignore those
 * changes. GetConditions turns rows back into conditions through ConditionValues for both saving
 * and the RunQuery handler, and UpdateActionsAndButtons keeps the buttons in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using FindObject;
using MesaUtilities;

namespace Mesa {
    /// <summary>
    /// The columns of the query builder's grid, by index.
    /// </summary>
    public enum RowCol {
        /// <summary>
        /// Cells are reached by casting these values to int, so they must follow the order in which
        /// InitializeComponent adds the columns.
        /// </summary>
        Log = 0,
        OpenGroups = 1,
        Field = 2,
        Operator = 3,
        Value = 4,
        CloseGroups = 5
    }

    /// <summary>
    /// Builds the conditions of a search on one object type, one grid row each (join, opening
    /// parentheses, field, operator, value, closing parentheses), and saves, deletes or runs them
    /// as stored queries of that type.
    /// </summary>
    public class QueryBuilder : Form {
        /// <summary>
        /// Also placed in the grid's Tag, so the grid's columns can reach it.
        /// </summary>
        private readonly MesaApiUi mesaApiUi;
        private FindObject.FindObject findObj;
        /// <summary>
        /// Zero or less means no type is chosen, which disables the grid and most buttons.
        /// </summary>
        private int objectType;
        private QueryObject currentQuery;
        /// <summary>
        /// Raised while code fills or selects the combo boxes, so OnObjectTypeChanged and
        /// OnQueryChanged skip those changes.
        /// </summary>
        private bool loading;

        private DataGridView grid;
        private ComboBox cboObjectType;
        private ComboBox cboQuery;
        private CheckBox chkPublic;
        private Button btnNew;
        private Button btnSave;
        private Button btnSaveAs;
        private Button btnDelete;
        private Button btnRun;
        private Button btnClose;

        /// <summary>
        /// Raised by the Run button; the handler reads the conditions through GetConditions.
        /// </summary>
        public event EventHandler RunQuery;

        /// <summary>
        /// Type 0 opens with no type selected, and the grid stays disabled until the user picks
        /// one.
        /// </summary>
        public QueryBuilder(MesaApiUi mesaApiUi)
            : this(mesaApiUi, 0) {
        }

        /// <summary>
        /// The order matters: the controls must exist before the type list is filled, and
        /// SetObjectType clears the grid and fills the query list.
        /// </summary>
        public QueryBuilder(MesaApiUi mesaApiUi, int objectType) {
            this.mesaApiUi = mesaApiUi;
            InitializeComponent();
            LoadObjectTypes();
            SetObjectType(objectType);
            UpdateActionsAndButtons();
        }

        /// <summary>
        /// Opens the builder on a stored query.
        /// </summary>
        public QueryBuilder(MesaApiUi mesaApiUi, QueryObject query)
            : this(mesaApiUi, query.ObjectType) {
            // The chained constructor has already listed the stored queries of query.ObjectType;
            // if none has this id, the selection and grid stay empty.
            SelectQuery(query.ID);
        }

        /// <summary>The object type searched.</summary>
        public int ObjectType => objectType;

        /// <summary>The id of the stored query shown, or -1 for a query not saved.</summary>
        public int QueryID => currentQuery == null ? -1 : currentQuery.ID;

        /// <summary>The searchable fields of the object type.</summary>
        public FindObject.FindObject FindObj => findObj;

        #region Layout

        /// <summary>
        /// Besides layout, this wires the grid: value cells are shown as text through
        /// OnCellFormatting, any grid data error is swallowed instead of thrown, and every edit or
        /// row removal refreshes the buttons. The grid is added first so that, docked to Fill, it
        /// takes the space left by the top and bottom panels.
        /// </summary>
        private void InitializeComponent() {
            Text = "Query Builder";
            Size = new Size(820, 420);
            MinimumSize = new Size(600, 300);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            Panel top = new Panel { Dock = DockStyle.Top, Height = 36 };
            Label lblType = new Label { Text = "Search:", AutoSize = true, Location = new Point(8, 10) };
            cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(60, 6), Width = 160 };
            Label lblQuery = new Label { Text = "Query:", AutoSize = true, Location = new Point(236, 10) };
            cboQuery = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(284, 6), Width = 240 };
            chkPublic = new CheckBox { Text = "Public", AutoSize = true, Location = new Point(540, 8) };
            cboObjectType.SelectedIndexChanged += OnObjectTypeChanged;
            cboQuery.SelectedIndexChanged += OnQueryChanged;
            top.Controls.AddRange(new Control[] { lblType, cboObjectType, lblQuery, cboQuery, chkPublic });

            grid = new DataGridView {
                Dock = DockStyle.Fill,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 24,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                EditMode = DataGridViewEditMode.EditOnEnter,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                Tag = mesaApiUi
            };
            grid.Columns.Add(new QueryBuilderLogColumn { HeaderText = "And/Or", FillWeight = 12 });
            grid.Columns.Add(GroupColumn("(", "("));
            grid.Columns.Add(new QueryBuilderFieldColumn { HeaderText = "Field", FillWeight = 35 });
            grid.Columns.Add(new QueryBuilderOpColumn { HeaderText = "Operator", FillWeight = 20 });
            grid.Columns.Add(new QueryBuilderValueColumn { HeaderText = "Value", FillWeight = 35 });
            grid.Columns.Add(GroupColumn(")", ")"));
            grid.CellFormatting += OnCellFormatting;
            grid.CellValueChanged += (s, e) => UpdateActionsAndButtons();
            grid.RowsRemoved += (s, e) => UpdateActionsAndButtons();
            grid.DataError += (s, e) => e.ThrowException = false;

            FlowLayoutPanel bottom = new FlowLayoutPanel {
                Dock = DockStyle.Bottom,
                Height = 36,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(4)
            };
            btnClose = NewButton("Close", (s, e) => Close());
            btnRun = NewButton("Run", (s, e) => OnRun());
            btnDelete = NewButton("Delete", (s, e) => DeleteQuery());
            btnSaveAs = NewButton("Save As...", (s, e) => SaveQuery(true));
            btnSave = NewButton("Save", (s, e) => SaveQuery(false));
            btnNew = NewButton("New", (s, e) => NewQuery());
            bottom.Controls.AddRange(new Control[] { btnClose, btnRun, btnDelete, btnSaveAs, btnSave, btnNew });
            CancelButton = btnClose;

            // The grid must be a direct child of the form: its columns reach the builder through
            // DataGridView.Parent.
            Controls.Add(grid);
            Controls.Add(top);
            Controls.Add(bottom);
        }

        /// <summary>
        /// Builds a parenthesis column whose items are the empty string and one to three copies of
        /// paren; for ")" the items are "", ")", "))" and ")))". GetConditions reads the group
        /// count as the string's length.
        /// </summary>
        private static DataGridViewComboBoxColumn GroupColumn(string header, string paren) {
            DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn {
                HeaderText = header,
                FillWeight = 8,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
                FlatStyle = FlatStyle.Flat
            };
            // Starting at i = 0 lets a row have no group, and the top of three matches the clamp
            // in AddRow.
            for (int i = 0; i <= 3; i++) {
                column.Items.Add(new string(paren[0], i));
            }
            // A cell with no value is shown blank rather than as an error.
            column.DefaultCellStyle.NullValue = string.Empty;
            return column;
        }

        private Button NewButton(string text, EventHandler click) {
            Button button = new Button { Text = text, Width = 80 };
            button.Click += click;
            return button;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Run is offered only to an owner that runs the conditions.
            btnRun.Visible = RunQuery != null;
        }

        #endregion

        #region Object type and stored queries

        private class ObjectTypeEntry {
            public int Id;
            public string Name;

            /// <summary>
            /// The combo box shows each entry by this text.
            /// </summary>
            public override string ToString() {
                return Name;
            }
        }

        private void LoadObjectTypes() {
            cboObjectType.Items.Clear();
            if (mesaApiUi == null || mesaApiUi.Schema == null) {
                return;
            }
            foreach (SchemaObject obj in mesaApiUi.Schema.ObjectListGet()) {
                // Only ids above zero are offered, so type 0 never appears in the list.
                if (obj.Id > 0) {
                    cboObjectType.Items.Add(new ObjectTypeEntry { Id = obj.Id, Name = obj.Name });
                }
            }
        }

        /// <summary>
        /// Switches the search to another object type: its fields, its stored queries and an empty
        /// grid.
        /// </summary>
        private void SetObjectType(int newObjectType) {
            objectType = newObjectType;
            loading = true;
            try {
                // Clearing first means a type missing from the list leaves nothing selected.
                cboObjectType.SelectedIndex = -1;
                foreach (ObjectTypeEntry entry in cboObjectType.Items) {
                    if (entry.Id == newObjectType) {
                        cboObjectType.SelectedItem = entry;
                    }
                }
            }
            finally {
                loading = false;
            }
            // With no type there is no find object, so OnQueryChanged shows no rows.
            findObj = newObjectType > 0 ? new FindObject.FindObject(newObjectType, mesaApiUi) : null;
            grid.Rows.Clear();
            currentQuery = null;
            LoadQueries();
        }

        private void LoadQueries() {
            loading = true;
            try {
                // Clearing the items happens under loading, so currentQuery is not reset here;
                // callers such as SaveQuery and DeleteQuery select or clear it afterwards.
                cboQuery.Items.Clear();
                DataSet queries = null;
                // The list is filled only when a type is set, the user is logged in and
                // DataViewQueryList returns a result of length zero; any other result leaves the
                // list empty.
                if (objectType > 0 && mesaApiUi != null && mesaApiUi.LoggedIn
                    && mesaApiUi.DataViewQueryList(objectType, true, ref queries).Length == 0
                    && queries != null && queries.Tables.Count > 0) {
                    foreach (DataRow row in queries.Tables[0].Rows) {
                        cboQuery.Items.Add(new QueryObject(mesaApiUi, objectType, row));
                    }
                }
            }
            finally {
                loading = false;
            }
        }

        private void SelectQuery(int queryId) {
            // Matching is by ID, because LoadQueries creates new QueryObject instances; an unknown
            // id leaves the selection unchanged.
            foreach (QueryObject query in cboQuery.Items) {
                if (query.ID == queryId) {
                    cboQuery.SelectedItem = query;
                    return;
                }
            }
        }

        private void OnObjectTypeChanged(object sender, EventArgs e) {
            ObjectTypeEntry entry = cboObjectType.SelectedItem as ObjectTypeEntry;
            // Picking the type already shown is ignored, so the grid is not cleared for nothing.
            if (loading || entry == null || entry.Id == objectType) {
                return;
            }
            SetObjectType(entry.Id);
            UpdateActionsAndButtons();
        }

        /// <summary>
        /// Shows the conditions of the stored query chosen.
        /// </summary>
        private void OnQueryChanged(object sender, EventArgs e) {
            if (loading) {
                return;
            }
            currentQuery = cboQuery.SelectedItem as QueryObject;
            grid.Rows.Clear();
            if (currentQuery != null && findObj != null) {
                // Load must run before Public and Conditions are read from the query.
                currentQuery.Load(findObj);
                chkPublic.Checked = currentQuery.Public;
                foreach (Condition condition in currentQuery.Conditions) {
                    AddRow(condition);
                }
            }
            UpdateActionsAndButtons();
        }

        private void AddRow(Condition condition) {
            int index = grid.Rows.Add();
            DataGridViewCellCollection cells = grid.Rows[index].Cells;
            // NarrowResults true shows "And"; false shows "Or".
            cells[(int)RowCol.Log].Value = condition.NarrowResults ? QueryBuilderLogCtrl.And : QueryBuilderLogCtrl.Or;
            // Clamped to three because the group columns list no more; a condition with 5 opened
            // groups shows "(((" and is read back by GetConditions as 3.
            cells[(int)RowCol.OpenGroups].Value = new string('(', Math.Min(condition.OpenedGroups, 3));
            cells[(int)RowCol.Field].Value = condition.Field;
            cells[(int)RowCol.Operator].Value = condition.Operator;
            // The wrapped value is displayed through OnCellFormatting as its Text.
            cells[(int)RowCol.Value].Value = new QueryBuilderValue(mesaApiUi, condition);
            cells[(int)RowCol.CloseGroups].Value = new string(')', Math.Min(condition.ClosedGroups, 3));
        }

        private void NewQuery() {
            // If the selection changes, OnQueryChanged also runs and clears the grid; the next
            // lines clear it either way.
            cboQuery.SelectedIndex = -1;
            currentQuery = null;
            chkPublic.Checked = false;
            grid.Rows.Clear();
            UpdateActionsAndButtons();
        }

        /// <summary>
        /// Saves the conditions under the shown query, or under a new name for a new query or Save
        /// As, and selects the saved query.
        /// </summary>
        private void SaveQuery(bool saveAs) {
            List<Condition> conditions;
            // Stops on unpaired parentheses, after GetConditions has shown its message, or when no
            // row has a field.
            if (!GetConditions(out conditions, true) || conditions.Count == 0) {
                return;
            }

            // Save As, or a query never saved, sends -1 and asks for a name. queryId is passed by
            // ref, and its value after the call selects the saved query.
            int queryId = currentQuery == null || saveAs ? -1 : currentQuery.ID;
            string description = currentQuery == null ? string.Empty : currentQuery.Description;
            if (queryId == -1) {
                using (TextInputForm inputForm = new TextInputForm()) {
                    inputForm.Title = "Save Query";
                    inputForm.Label = "Name:";
                    inputForm.Directions = "Enter the name of the query.";
                    // The prompt starts with the shown query's name, so Save As can keep or change
                    // it.
                    inputForm.InputText = description;
                    // Cancelling or entering only blanks saves nothing.
                    if (inputForm.ShowDialog(this) != DialogResult.OK || inputForm.InputText.Trim().Length == 0) {
                        return;
                    }
                    description = inputForm.InputText.Trim();
                }
            }

            try {
                // A new query is saved as Active with no classes; Save and Save As of a shown
                // query carry over its status and classes.
                ActiveObjects status = currentQuery == null ? ActiveObjects.Active : currentQuery.Status;
                string classes = currentQuery == null ? string.Empty : currentQuery.Classes;
                Guid formulaHandle;
                mesaApiUi.StoredQuerySave(ref queryId, objectType, description, status, classes, chkPublic.Checked,
                    conditions, false, out formulaHandle);
            }
            catch (Exception ex) {
                // On failure the error is reported and the lists are left as they were.
                global::MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, "QueryBuilder SaveQuery", null);
                return;
            }

            // Reloading and then selecting refills the grid from the stored query through
            // OnQueryChanged.
            LoadQueries();
            SelectQuery(queryId);
            UpdateActionsAndButtons();
        }

        private void DeleteQuery() {
            if (currentQuery == null) {
                return;
            }
            string question = string.Format("Are you sure you want to delete the query {0}?", currentQuery.Description);
            if (MesaUtils.ShowMsgBoxQuestionYesNo(question, this) != DialogResult.Yes) {
                return;
            }
            try {
                Guid formulaHandle;
                mesaApiUi.DataViewQueryDelete(currentQuery.ID, false, out formulaHandle);
            }
            catch (Exception ex) {
                global::MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, "QueryBuilder DeleteQuery", null);
                return;
            }
            LoadQueries();
            // After the reload the deleted query is gone, and NewQuery clears the selection, the
            // grid and the Public box.
            NewQuery();
        }

        private void OnRun() {
            // Commits the cell being edited, so the handler's GetConditions sees its value.
            grid.EndEdit();
            if (RunQuery != null) {
                RunQuery(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Conditions

        /// <summary>
        /// Resets the operator and value of the current row for a newly picked field: the first
        /// operator of its kind and an empty value.
        /// </summary>
        public void SupplyDefaults(Field field) {
            DataGridViewRow row = grid.CurrentRow;
            if (row == null || field == null || field.DataType == null) {
                return;
            }
            // Operator.Empty is used when the field's type lists no operators.
            row.Cells[(int)RowCol.Operator].Value = field.DataType.Operators.Count > 0 ? field.DataType.Operators[0] : Operator.Empty;
            row.Cells[(int)RowCol.Value].Value = new QueryBuilderValue();
            // The join is filled in only when it is empty, so a chosen "Or" is kept.
            if (string.IsNullOrEmpty(row.Cells[(int)RowCol.Log].Value as string)) {
                row.Cells[(int)RowCol.Log].Value = QueryBuilderLogCtrl.And;
            }
        }

        /// <summary>
        /// Reads the conditions of the rows that have a field. Returns false when the parentheses
        /// do not pair up (with a message when showErrors is set).
        /// </summary>
        public bool GetConditions(out List<Condition> conditions, bool showErrors) {
            // The list is always created, even when false is returned, and rows are still added
            // when the parentheses fail.
            conditions = new List<Condition>();
            if (grid.IsCurrentCellInEditMode) {
                grid.EndEdit();
            }

            // depth is the running count of opened minus closed groups. For example, row one "(("
            // with ")" gives 1 and row two with ")" gives 0, which is valid. A first row with ")"
            // alone drops to -1 and marks the query invalid, even if later rows bring it back to
            // 0.
            int depth = 0;
            bool valid = true;
            foreach (DataGridViewRow row in grid.Rows) {
                if (row.IsNewRow) {
                    continue;
                }
                Field field = row.Cells[(int)RowCol.Field].Value as Field;
                // Rows without a field are skipped, and their parentheses are not counted.
                if (field == null || field == Field.Empty) {
                    continue;
                }

                Operator oper = row.Cells[(int)RowCol.Operator].Value as Operator;
                // A row with no operator takes the first operator of its field's type.
                if ((oper == null || oper == Operator.Empty) && field.DataType != null && field.DataType.Operators.Count > 0) {
                    oper = field.DataType.Operators[0];
                }
                QueryBuilderValue value = row.Cells[(int)RowCol.Value].Value as QueryBuilderValue ?? new QueryBuilderValue();
                string value1, value2, value3;
                // For date fields the operator returned can differ from the one picked.
                oper = ConditionValues(field, oper, value, out value1, out value2, out value3);

                // Anything other than "Or", including an empty cell, counts as And.
                bool narrow = !string.Equals(row.Cells[(int)RowCol.Log].Value as string, QueryBuilderLogCtrl.Or);
                Condition condition = new Condition(field, oper, value1, value2, value3, narrow);
                condition.OpenedGroups = (row.Cells[(int)RowCol.OpenGroups].Value as string ?? string.Empty).Length;
                condition.ClosedGroups = (row.Cells[(int)RowCol.CloseGroups].Value as string ?? string.Empty).Length;
                depth += condition.OpenedGroups - condition.ClosedGroups;
                if (depth < 0) {
                    valid = false;
                }
                conditions.Add(condition);
            }

            if (depth != 0) {
                valid = false;
            }
            if (!valid && showErrors) {
                MesaUtils.ShowInfoMsg("The opening and closing parentheses of the query do not match.");
            }
            return valid;
        }

        /// <summary>
        /// The three values a condition stores for the operator (see FindObject.OperatorType). A
        /// date value decides between a range, a wildcard date and a range counted from today.
        /// </summary>
        internal static Operator ConditionValues(Field field, Operator oper, QueryBuilderValue value,
            out string value1, out string value2, out string value3) {
            // All three values start empty; a null operator and the empty and not-empty tests
            // carry no values.
            value1 = value2 = value3 = string.Empty;
            if (oper == null || oper.Op == Operator.OperandType.IsEmpty || oper.Op == Operator.OperandType.IsNotEmpty) {
                return oper;
            }

            // Date values are checked in this order: Today, wildcard, counted from today, named
            // range, then plain text.
            if (field.DataType is DataTypeDate) {
                if (oper.Op == Operator.OperandType.Today) {
                    // Only the range number is stored in value3, and a range of None becomes
                    // ThisDay.
                    value3 = ((int)(value.DateRange == DateRange.None ? DateRange.ThisDay : value.DateRange)).ToString(CultureInfo.InvariantCulture);
                    return oper;
                }
                if (value.IsDateWildcard) {
                    // The parts are stored in the order month, day, year, and the operator is
                    // replaced whichever one was picked.
                    value1 = value.Month.ToString(CultureInfo.InvariantCulture);
                    value2 = value.Day.ToString(CultureInfo.InvariantCulture);
                    value3 = value.Year.ToString(CultureInfo.InvariantCulture);
                    return DataTypeDate.GetOperator(Operator.OperandType.PartialDatesMatch);
                }
                if (value.IsCustomDate) {
                    value1 = ((int)value.CustomDateDirection).ToString(CultureInfo.InvariantCulture);
                    value2 = value.CustomDateAmount.ToString(CultureInfo.InvariantCulture);
                    value3 = ((int)value.CustomDateUnit).ToString(CultureInfo.InvariantCulture);
                    return DataTypeDate.GetOperator(Operator.OperandType.CustomRangeWithin);
                }
                if (value.IsDateValue && value.DateRange != DateRange.None) {
                    try {
                        // The "s" pattern writes the invariant sortable form yyyy-MM-ddTHH:mm:ss.
                        value1 = value.StartDate.ToString("s", CultureInfo.InvariantCulture);
                        value2 = value.EndDate.ToString("s", CultureInfo.InvariantCulture);
                    }
                    catch (InvalidOperationException) {
                        // A range without dates is sent by its name alone.
                    }
                    // The range number is stored whether or not the start and end dates could be
                    // read.
                    value3 = ((int)value.DateRange).ToString(CultureInfo.InvariantCulture);
                    return DataTypeDate.GetOperator(Operator.OperandType.DateRangeWithin);
                }
                value1 = value.Text;
                return oper;
            }

            // For other types the first match wins: a lookup with an id, a boolean, an owner id,
            // an active status other than -1, classes, and otherwise the text.
            if (field.IsLookup() && value.LookupID != Guid.Empty) {
                value1 = value.LookupID.ToString();
            }
            else if (field.DataType is DataTypeBoolean) {
                // "true" in any case gives "1"; anything else, empty included, gives "0".
                value1 = string.Equals(value.Text, "True", StringComparison.OrdinalIgnoreCase) ? "1" : "0";
            }
            else if (value.OwnerID != Guid.Empty) {
                value1 = value.OwnerID.ToString();
            }
            else if (value.ActiveStatus != -1) {
                value1 = value.ActiveStatus.ToString(CultureInfo.InvariantCulture);
            }
            else if (!string.IsNullOrEmpty(value.Classes)) {
                value1 = value.Classes;
            }
            else {
                value1 = value.Text;
            }
            return oper;
        }

        /// <summary>
        /// Enables the actions that the object type, the rows and the shown query allow.
        /// </summary>
        public void UpdateActionsAndButtons() {
            bool hasType = objectType > 0;
            bool hasCondition = false;
            foreach (DataGridViewRow row in grid.Rows) {
                // The grid's new row never counts as a condition.
                Field field = row.IsNewRow ? null : row.Cells[(int)RowCol.Field].Value as Field;
                if (field != null && field != Field.Empty) {
                    hasCondition = true;
                    break;
                }
            }
            // Run needs only a type; Save needs a row with a field; Save As also needs a shown
            // query; Delete needs only a shown query.
            grid.Enabled = hasType;
            btnNew.Enabled = hasType;
            btnSave.Enabled = hasType && hasCondition;
            btnSaveAs.Enabled = hasType && hasCondition && currentQuery != null;
            btnDelete.Enabled = currentQuery != null;
            btnRun.Enabled = hasType;
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            // Other cell values are left to the grid's own formatting.
            QueryBuilderValue value = e.Value as QueryBuilderValue;
            if (value != null) {
                e.Value = value.Text;
                e.FormattingApplied = true;
            }
        }

        #endregion
    }
}
