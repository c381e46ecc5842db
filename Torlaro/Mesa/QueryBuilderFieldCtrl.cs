using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mesa {
    /// <summary>
    /// Picks the field of a query row from the data view fields of the searched object type.
    /// </summary>
    public class QueryBuilderFieldCtrl : ComboBox {
        public QueryBuilderFieldCtrl() {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Set while the grid fills and selects the list, so the change is not taken as an edit.
        /// </summary>
        public bool InitializingEditingCtrl { get; set; }

        /// <summary>
        /// Lists the fields of the find object, sorted by their labels.
        /// </summary>
        public void LoadFields(FindObject.FindObject findObj) {
            BeginUpdate();
            Items.Clear();
            if (findObj != null) {
                List<FindObject.Field> fields = new List<FindObject.Field>(findObj.Fields);
                fields.Sort();
                foreach (FindObject.Field field in fields) {
                    Items.Add(field);
                }
            }
            EndUpdate();
        }

        /// <summary>
        /// Selects the field with the same full field id; no match or an empty field clears the
        /// selection.
        /// </summary>
        public void SetOption(FindObject.Field field) {
            SelectedIndex = -1;
            if (field == null || field == FindObject.Field.Empty) {
                return;
            }
            foreach (FindObject.Field item in Items) {
                if (item == field || item.FullFieldId == field.FullFieldId) {
                    SelectedItem = item;
                    return;
                }
            }
        }

        public FindObject.Field GetOption() {
            return SelectedItem as FindObject.Field ?? FindObject.Field.Empty;
        }

        protected override void OnSelectedIndexChanged(EventArgs e) {
            base.OnSelectedIndexChanged(e);
            OnValueChanged(this, e);
        }

        protected virtual void OnValueChanged(object sender, EventArgs eventargs) {
        }
    }
}
