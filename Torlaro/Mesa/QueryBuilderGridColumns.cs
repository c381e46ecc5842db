/*
 * Defines three DataGridView column types for a query condition row: field, log and operator. Each
 * column pairs with its own cell template, and the field and log columns also nest an editing
 * control. When the grid opens a cell, the cell's InitializeEditingControl loads the editing
 * control from the cell's Value, and the control then reports changes by marking the current cell
 * dirty. Choosing a field also asks the parent QueryBuilder to supply defaults. The operator cell
 * takes its operator set from the field in column index 2, so column order matters.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MesaApi;

namespace Mesa {
    public class QueryBuilderFieldColumn : DataGridViewColumn {
        public QueryBuilderFieldColumn()
            : base(new QueryBuilderFieldCell()) {
        }

        public override DataGridViewCell CellTemplate {
            get => base.CellTemplate;
            // A null template goes straight to the base; any other value is checked by its runtime
            // type and rejected with an InvalidCastException when the check fails.
            set => base.CellTemplate = value != null && value.GetType().IsAssignableFrom(typeof(QueryBuilderFieldCell)) == false
                    ? throw new InvalidCastException("Must be a QueryBuilderFieldCell")
                    : value;
        }

        public class QueryBuilderFieldCell : QueryBuilderCell {
            public QueryBuilderFieldCell() {
            }

            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
                DataGridViewCellStyle dataGridViewCellStyle) {
                FieldEditingControl ctrl = DataGridView.EditingControl as FieldEditingControl;
                // Raising InitializingEditingCtrl before the list is filled keeps the selection
                // changes from LoadFields and SetOption from marking the cell dirty or supplying
                // defaults. The finally block clears the flag even when loading fails. Failures go
                // to AddinExceptionHandler and are not rethrown, so the editor still opens with
                // whatever was loaded.
                ctrl.InitializingEditingCtrl = true;
                try {
                    base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                    // The grid's Parent must be a QueryBuilder, or this cast throws; its FindObj
                    // supplies the fields to list.
                    QueryBuilder queryBuilder = (QueryBuilder)DataGridView.Parent;
                    ctrl.LoadFields(queryBuilder.FindObj);
                    ctrl.SetOption((FindObject.Field)Value);
                }
                catch (Exception ex) {
                    AddinExceptionHandler.HandleException(ex, Guid.Empty,
                        string.Format("{0} {1}", "QueryBuilderFieldColumn", "InitializeEditingControl"), null);
                }
                finally {
                    ctrl.InitializingEditingCtrl = false;
                }
            }

            /// <summary>
            /// EditType tells the grid which control class to create for this cell, and ValueType
            /// makes the cell hold FindObject.Field values.
            /// </summary>
            public override Type EditType => typeof(FieldEditingControl);

            public override Type ValueType => typeof(FindObject.Field);

            /// <summary>
            /// New rows start with FindObject.Field.Empty rather than null.
            /// </summary>
            public override object DefaultNewRowValue => FindObject.Field.Empty;
        }

        /// <summary>
        /// Editing control for the field column; _oldField holds the last selection it saw, so
        /// repeated change events for the same field are dropped.
        /// </summary>
        class FieldEditingControl : QueryBuilderFieldCtrl, IDataGridViewEditingControl {
            private DataGridView dataGridView;
            private int rowIndex;
            private bool valueChanged = false;
            private FindObject.Field _oldField = null;

            public FieldEditingControl() {
            }

            #region IDataGridViewEditingControl Members

            #region Overrides

            public object EditingControlFormattedValue {
                get => GetOption();
                set {
                    if (value is string) {
                    }
                }
            }

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) {
                return EditingControlFormattedValue;
            }

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
                this.Font = dataGridViewCellStyle.Font;
            }

            #endregion

            public int EditingControlRowIndex {
                get => rowIndex;
                set => rowIndex = value;
            }

            /// <summary>
            /// Same navigation-key rule as the operator editor: modifiers are masked off, and only
            /// arrow, Home, End and page keys stay with the control.
            /// </summary>
            public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey) {
                switch (key & Keys.KeyCode) {
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.PageDown:
                    case Keys.PageUp:
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Nothing is done here, because the list and selection are loaded in the cell's
            /// InitializeEditingControl.
            /// </summary>
            public void PrepareEditingControlForEdit(bool selectAll) {
            }

            public bool RepositionEditingControlOnValueChange => false;

            public DataGridView EditingControlDataGridView {
                get => dataGridView;
                set => dataGridView = value;
            }

            public bool EditingControlValueChanged {
                get => valueChanged;
                set => valueChanged = value;
            }

            public Cursor EditingPanelCursor => base.Cursor;

            #endregion

            #region Event Handlers

            protected override void OnValueChanged(object sender, EventArgs eventargs) {
                FindObject.Field field = (FindObject.Field)((ComboBox)sender).SelectedItem;
                // The comparison uses ==, so the same field selected again returns early.
                // _oldField is updated before the initializing check, so a field selected during
                // initialization is remembered. For example, if SetOption selects field A while
                // initializing, A is stored and nothing is marked dirty; a later user pick of B
                // passes both checks.
                if (field == _oldField) {
                    return;
                }

                _oldField = field;
                if (this.InitializingEditingCtrl == true) {
                    return;
                }

                // Only changes made outside initialization reach this point: the flag is set, the
                // cell is marked dirty, and the base event is raised, all before defaults are
                // applied.
                valueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                base.OnValueChanged(sender, eventargs);

                // Update the defaults for this field
                if (((ComboBox)sender).SelectedItem != null) {
                    // A cleared selection (null) skips defaults; the parent must be a
                    // QueryBuilder, or the cast throws.
                    QueryBuilder queryBuilder = (QueryBuilder)EditingControlDataGridView.Parent;
                    queryBuilder.SupplyDefaults((FindObject.Field)((ComboBox)sender).SelectedItem);
                }
            }

            #endregion
        }
    }

    public class QueryBuilderLogColumn : DataGridViewColumn {
        public QueryBuilderLogColumn()
            : base(new QueryBuilderLogCell()) {
        }

        public override DataGridViewCell CellTemplate {
            get => base.CellTemplate;
            set => base.CellTemplate = value != null &&
                                       value.GetType().IsAssignableFrom(typeof(QueryBuilderLogCell)) == false
                    ? throw new InvalidCastException("Must be a QueryBuilderLogCell")
                    : value;
        }

        public class QueryBuilderLogCell : QueryBuilderCell {
            public QueryBuilderLogCell() {
            }

            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
                DataGridViewCellStyle dataGridViewCellStyle) {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                LogEditingControl ctrl = DataGridView.EditingControl as LogEditingControl;
                // Value must be a string or null for this cast, and the option is set only after
                // the base has prepared the control.
                ctrl.SetOption((string)Value);
            }

            public override Type EditType => typeof(LogEditingControl);

            public override Type ValueType => typeof(string);

            /// <summary>
            /// New rows start with an empty string.
            /// </summary>
            public override object DefaultNewRowValue => "";
        }

        /// <summary>
        /// Editing control for the log column; it has no initialization guard, so every
        /// OnValueChanged call marks the cell dirty.
        /// </summary>
        class LogEditingControl : QueryBuilderLogCtrl, IDataGridViewEditingControl {
            private DataGridView dataGridView;
            private int rowIndex;
            private bool valueChanged = false;

            public LogEditingControl() {
            }

            #region IDataGridViewEditingControl Members

            #region Overrides

            public object EditingControlFormattedValue {
                get => GetOption();
                set {
                    if (value is string) {
                    }
                }
            }

            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context) {
                return EditingControlFormattedValue;
            }

            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle) {
                this.Font = dataGridViewCellStyle.Font;
            }

            #endregion

            public int EditingControlRowIndex {
                get => rowIndex;
                set => rowIndex = value;
            }

            public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey) {
                switch (key & Keys.KeyCode) {
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.PageDown:
                    case Keys.PageUp:
                        return true;
                    default:
                        return false;
                }
            }

            public void PrepareEditingControlForEdit(bool selectAll) {
            }

            public bool RepositionEditingControlOnValueChange => false;

            public DataGridView EditingControlDataGridView {
                get => dataGridView;
                set => dataGridView = value;
            }

            public bool EditingControlValueChanged {
                get => valueChanged;
                set => valueChanged = value;
            }

            public Cursor EditingPanelCursor => base.Cursor;

            #endregion

            #region Event Handlers

            protected override void OnValueChanged(object sender, EventArgs eventargs) {
                valueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                base.OnValueChanged(sender, eventargs);
            }

            #endregion
        }
    }

    public class QueryBuilderOpColumn : DataGridViewColumn {
        private bool _bDateSelector = true;

        public QueryBuilderOpColumn()
            : base(new QueryBuilderOpCell()) {
        }

        public override DataGridViewCell CellTemplate {
            get => base.CellTemplate;
            set => base.CellTemplate = value != null &&
                                       value.GetType().IsAssignableFrom(typeof(QueryBuilderOpCell)) == false
                    ? throw new InvalidCastException("Must be a QueryBuilderOpCell")
                    : value;
        }

        public virtual bool DateSelector {
            get => _bDateSelector;
            set => _bDateSelector = value;
        }
    }

    public class QueryBuilderOpCell : QueryBuilderCell {
        public QueryBuilderOpCell() {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            OpEditingControl ctrl = DataGridView.EditingControl as OpEditingControl;

            // need to set the operator type before calling selectoperator 
            FindObject.Field field = (FindObject.Field)DataGridView.Rows[rowIndex].Cells[2].Value;
            // Resetting to String first matters because the grid reuses one editing control across
            // rows. Without it, a row whose field is null or of another type would keep the
            // previous row's operator set; for example, after a date row, a text-field row shows
            // string operators again.
            ctrl.OperatorType = QueryBuilderOpCtrl.OperatorTypeEnum.String;
            if (field != null) {
                if (field.DataType is FindObject.DataTypeDate)
                    ctrl.OperatorType = QueryBuilderOpCtrl.OperatorTypeEnum.Date;

                if (field.DataType is FindObject.DataTypeLookup)
                    ctrl.OperatorType = QueryBuilderOpCtrl.OperatorTypeEnum.Lookup;

                if (field.DataType is FindObject.DataTypeBoolean)
                    ctrl.OperatorType = QueryBuilderOpCtrl.OperatorTypeEnum.Boolean;
            }

            // select the operator
            ctrl.SelectOperator((FindObject.Operator)Value);
        }

        public override Type EditType => typeof(OpEditingControl);

        public override Type ValueType => typeof(FindObject.Operator);

        /// <summary>
        /// New rows start with FindObject.Operator.Empty rather than null.
        /// </summary>
        public override object DefaultNewRowValue => FindObject.Operator.Empty;
    }
}
