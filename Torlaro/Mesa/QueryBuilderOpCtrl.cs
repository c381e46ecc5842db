using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mesa {
    /// <summary>
    /// Picks the operator of a query row; the list offered follows the kind of the row's field.
    /// </summary>
    public class QueryBuilderOpCtrl : ComboBox {
        public enum OperatorTypeEnum {
            String,
            Date,
            Lookup,
            Boolean
        }

        private bool selecting;

        public QueryBuilderOpCtrl() {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// The kind of field whose operators are listed; UpdateView applies a change.
        /// </summary>
        public OperatorTypeEnum OperatorType { get; set; }

        private List<FindObject.Operator> Operators {
            get {
                switch (OperatorType) {
                    case OperatorTypeEnum.Date:
                        return FindObject.DataTypeDate.Singleton.Operators;
                    case OperatorTypeEnum.Lookup:
                        return FindObject.DataTypeLookup.Singleton.Operators;
                    case OperatorTypeEnum.Boolean:
                        return FindObject.DataTypeBoolean.Singleton.Operators;
                    default:
                        return FindObject.DataTypeString.Singleton.Operators;
                }
            }
        }

        /// <summary>
        /// Refills the list for the current OperatorType. The selected operator stays selected when
        /// the new list has it; otherwise the first operator is selected.
        /// </summary>
        public void UpdateView() {
            SelectOperator(GetOperator());
        }

        /// <summary>
        /// Lists the operators of the current OperatorType and selects the one with the same id,
        /// or the first when the list lacks it.
        /// </summary>
        public void SelectOperator(FindObject.Operator oper) {
            selecting = true;
            BeginUpdate();
            Items.Clear();
            foreach (FindObject.Operator op in Operators) {
                Items.Add(op);
            }
            EndUpdate();
            SelectedIndex = Items.Count > 0 ? 0 : -1;
            foreach (FindObject.Operator op in Items) {
                if (oper != null && op.Op == oper.Op) {
                    SelectedItem = op;
                }
            }
            selecting = false;
        }

        public FindObject.Operator GetOperator() {
            return SelectedItem as FindObject.Operator ?? FindObject.Operator.Empty;
        }

        /// <summary>
        /// Only the user's choice is a change; a choice made by the grid is not.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e) {
            base.OnSelectedIndexChanged(e);
            if (!selecting) {
                OnValueChanged(this, e);
            }
        }

        protected virtual void OnValueChanged(object sender, EventArgs eventargs) {
        }
    }
}
