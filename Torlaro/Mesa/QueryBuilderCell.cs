using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mesa {
    /// <summary>
    /// Base of the query builder's cells: a text cell whose value is an object (field, operator,
    /// join, value) edited by the cell's own editing control.
    /// </summary>
    public class QueryBuilderCell : DataGridViewTextBoxCell {
        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// The editing control knows its grid and row before the cell fills it (Mono tells it only
        /// afterwards). Mono's text box cell puts a text box of its own in place of the grid's
        /// editing control, so there the text box setup is left out for the cell's own control (the
        /// grid has already placed it).
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle) {
            IDataGridViewEditingControl editor = DataGridView.EditingControl as IDataGridViewEditingControl;
            if (editor != null) {
                editor.EditingControlDataGridView = DataGridView;
                editor.EditingControlRowIndex = rowIndex;
            }
            if (!OnMono || DataGridView.EditingControl is TextBox) {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            }
        }

        /// <summary>
        /// The editing control hands back the cell's object itself; it is taken as it is.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter) {
            if (formattedValue != null && ValueType != null && ValueType.IsInstanceOfType(formattedValue)) {
                return formattedValue;
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
    }
}
