using System.Windows.Forms;
using MesaApi;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>Rows of a label and a field editor added by field id, and the value a field holds.</summary>
    public partial class CBTableLayout
    {
        /// <summary>Removes every row and control.</summary>
        public void RemoveAllControls()
        {
            Reset();
        }

        /// <summary>
        /// Adds a row of the label and the editor of the field (a look-up, phone, e-mail or text
        /// editor by the field's control type) and lays the rows out again.
        /// </summary>
        public void AddRow(string label, int labelWidth, string fieldId, int tabIndex)
        {
            TableRow row = new TableRow(this);
            TableCell labelCell = new TableCell(row);
            labelCell.Width = labelWidth;
            labelCell.Control = new Label { Text = label, AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, TabStop = false };
            row.Cells.Add(labelCell);

            TableCell fieldCell = new TableCell(row);
            Control editor = CreateEditor(fieldId);
            ((ICBControl)editor).FieldId = fieldId;
            editor.TabIndex = tabIndex;
            fieldCell.Control = editor;
            row.Cells.Add(fieldCell);

            Rows.Add(row);
            RecalcLayout();
        }

        private Control CreateEditor(string fieldId)
        {
            SchemaItem item = OutlookRequestManager.Instance.ItemGetFromFieldId(fieldId);
            switch (item != null ? (ItemCtrlType)item.CtrlType : ItemCtrlType.Generic)
            {
                case ItemCtrlType.Lookup:
                    LookupCtrl lookup = new LookupCtrl();
                    lookup.Initialize(null, item.LookupType, mesaApiUi);
                    return lookup;
                case ItemCtrlType.Phone:
                    return new PhoneControl();
                case ItemCtrlType.Email:
                    return new EmailControl();
                default:
                    return new CBTextFieldControl();
            }
        }

        /// <summary>The value of the field's editor, null when no editor shows the field.</summary>
        public object GetValue(string fieldId)
        {
            foreach (Control ctrl in Controls)
            {
                ICBControl field = ctrl as ICBControl;
                if (field != null && field.FieldId == fieldId)
                {
                    return field.Value;
                }
            }
            return null;
        }
    }
}
