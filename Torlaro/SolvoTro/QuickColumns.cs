/*
 * Lets the user choose which fields a quick form of one object type shows, and in what order. When
 * the dialog first loads, it lists the stored fields checked, in their stored order, followed by
 * the type's remaining form fields unchecked. On OK, the checked entries are saved in list order
 * as "objectType,itemType" strings. If the save throws, the error is shown and the dialog stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace SolvoTro
{
    /// <summary>
    /// Chooses the fields of a quick form of an object type: the stored ones checked in their
    /// order, then the type's other form fields; OK stores the checked ones.
    /// </summary>
    public class QuickColumns : Form
    {
        /// <summary>
        /// These are set once by the constructor. OnLoad uses them to fetch the stored fields and
        /// OnOK to save to the same object type and form type.
        /// </summary>
        private readonly MesaApiUi _mesaApiUi;
        private readonly int _objectType;
        private readonly QuickFormType _formType;
        private readonly CheckedListBox lstFields = new CheckedListBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public QuickColumns(MesaApiUi mesaApiUi, int objectType, QuickFormType formType)
        {
            _mesaApiUi = mesaApiUi;
            _objectType = objectType;
            _formType = formType;

            Text = "Choose Fields";
            ClientSize = new Size(320, 400);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            lstFields.CheckOnClick = true;
            lstFields.SetBounds(12, 12, 296, 340);
            lstFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOK.Text = "OK";
            btnOK.SetBounds(152, 364, 75, 23);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // OnOK sets DialogResult only after a successful save, so the OK button has no
            // DialogResult of its own. Cancel closes the dialog through its DialogResult.
            btnOK.Click += new EventHandler(OnOK);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(233, 364, 75, 23);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.AddRange(new Control[] { lstFields, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // The list is filled on Load rather than here, so the fields are fetched when the
            // dialog is first shown.
            Load += new EventHandler(OnLoad);
        }

        /// <summary>
        /// An entry of the list. The CheckedListBox displays its ToString, which is the label, and
        /// OnOK reads ItemType back from it.
        /// </summary>
        private class FieldItem
        {
            public int ItemType;
            public string Label;

            public override string ToString()
            {
                return Label;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Item types already listed. It keeps repeated stored fields and the later form items
            // from appearing twice.
            List<int> shown = new List<int>();
            DataSet ds = _mesaApiUi.QuickViewGetFields(_objectType, _formType);
            // With no rows or no fieldid column, nothing is checked and the list holds only the
            // form items.
            if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0) && ds.Tables[0].Columns.Contains("fieldid"))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // A fieldid is read as "objectType,itemType", the format OnOK writes, so
                    // "5,42" gives item type 42. A value without a comma gives -1, and any item
                    // type not above 0 is skipped.
                    string[] parts = MesaUtilsBase.ParseString(row["fieldid"]).Split(',');
                    int itemType = parts.Length >= 2 ? MesaUtilsBase.ParseInteger(parts[1].Trim(), -1) : -1;
                    if (itemType > 0 && !shown.Contains(itemType))
                    {
                        shown.Add(itemType);
                        lstFields.Items.Add(new FieldItem { ItemType = itemType, Label = _mesaApiUi.Schema.ItemLabelGet(_objectType, itemType) }, true);
                    }
                }
            }
            // The type's other form items follow unchecked, in the order GetObjectFormItems
            // returns them.
            foreach (SchemaItem item in MesaSchema.Instance.GetObjectFormItems(_objectType))
            {
                if (!shown.Contains(item.ItemType))
                {
                    lstFields.Items.Add(new FieldItem { ItemType = item.ItemType, Label = item.Label }, false);
                }
            }
        }

        private void OnOK(object sender, EventArgs e)
        {
            List<string> fields = new List<string>();
            // CheckedItems follows list order, so the saved order is the one the user sees.
            foreach (FieldItem item in lstFields.CheckedItems)
            {
                fields.Add(string.Format("{0},{1}", _objectType, item.ItemType));
            }
            try
            {
                _mesaApiUi.QuickViewSaveFields(_objectType, _formType, fields);
            }
            catch (Exception ex)
            {
                MesaUtils.ShowErrMsg(ex.Message);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
