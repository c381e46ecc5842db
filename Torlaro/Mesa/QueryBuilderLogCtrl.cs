using System;
using System.Windows.Forms;

namespace Mesa {
    /// <summary>
    /// Picks how a query row joins the rows before it: "And" narrows the results, "Or" widens them.
    /// </summary>
    public class QueryBuilderLogCtrl : ComboBox {
        public const string And = "And";
        public const string Or = "Or";
        private bool selecting;

        public QueryBuilderLogCtrl() {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.AddRange(new object[] { And, Or });
        }

        /// <summary>
        /// Selects the stored join; an empty or unknown one selects "And".
        /// </summary>
        public void SetOption(string option) {
            selecting = true;
            SelectedItem = string.Equals(option, Or, StringComparison.OrdinalIgnoreCase) ? Or : And;
            selecting = false;
        }

        public string GetOption() {
            return SelectedItem as string ?? And;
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
