/*
 * Provides the in-place editor for a condition's operator cell by fitting the inherited operator
 * picker to the DataGridView editing-control contract. Preparation reads the row's field from
 * column index 2 to choose the operator set. Any later value change marks the current cell dirty
 * so the grid commits it.
 */
using System;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa {
    internal class OpEditingControl : QueryBuilderOpCtrl, IDataGridViewEditingControl {
        private DataGridView dataGridView;
        private int rowIndex;
        private bool valueChanged = false;

        public OpEditingControl() {
        }

        #region IDataGridViewEditingControl Members

        #region Overrides

        public object EditingControlFormattedValue {
            // The formatted value is the operator object the control holds, not display text;
            // GetEditingControlFormattedValue returns it whatever context is passed.
            get => GetOperator();
            set {
                if (value is FindObject.Operator) {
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
            // Masking with KeyCode drops modifiers, so Shift+Left still counts as Left; only these
            // navigation keys stay with the control, and every other key goes to the grid whatever
            // dataGridViewWantsInputKey says.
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
        /// The field comes from column index 2 of the editing row, so that column must hold a
        /// FindObject.Field. When it is null, the operator type is left as it was. The checks run
        /// in order, so a later match overrides an earlier one, and only the date case marks the
        /// cell dirty.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll) {
            FindObject.Field field = (FindObject.Field)EditingControlDataGridView.Rows[EditingControlRowIndex].Cells[2]
                .Value;
            if (field != null) {
                if (field.DataType is FindObject.DataTypeDate) {
                    OperatorType = OperatorTypeEnum.Date;
                    EditingControlDataGridView.NotifyCurrentCellDirty(true);
                }

                if (field.DataType is FindObject.DataTypeLookup)
                    OperatorType = OperatorTypeEnum.Lookup;

                if (field.DataType is FindObject.DataTypeBoolean)
                    OperatorType = OperatorTypeEnum.Boolean;
            }

            UpdateView();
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

        /// <summary>
        /// The flag is set before the grid is notified so the grid sees a changed value, then the
        /// base raises its own event.
        /// </summary>
        protected override void OnValueChanged(object sender, EventArgs eventargs) {
            valueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(sender, eventargs);
        }
        #endregion
    }
}
