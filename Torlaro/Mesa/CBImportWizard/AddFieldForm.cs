/*
 * Lets the user add a field to the object type of an import. On load it lists the object's form
 * items whose lookup type is one of five dependent kinds, less those in DependantFieldsToExclude.
 * On OK it either records the chosen dependent item and its field type, or asks the server to add
 * a text field by name. For a new field, it then registers the matching rows of the object's
 * refreshed field information in the local schema and looks up the new item type by label. Callers
 * set ShowDependantFields and DependantFieldsToExclude before showing the dialog, since Load reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa.CBImportWizard
{
    /// <summary>
    /// Adds a field to the object being imported: either a new field created on the server, or a
    /// dependent field (an address, e-mail, tag... that the object already has). The result is read
    /// from ItemType, or from IsDependantField, DependantFieldType and FieldType.
    /// </summary>
    public class AddFieldForm : Form
    {
        private readonly int objectType;
        private readonly MesaApiUi mesaApiUI;
        /// <summary>
        /// Kept in the same order as the combo's items, so a combo index picks the SchemaItem at
        /// that index.
        /// </summary>
        private readonly List<SchemaItem> dependantItems = new List<SchemaItem>();

        private TextBox txtName;
        private CheckBox chkDependant;
        private ComboBox cboDependant;
        private Button btnOk;
        private Button btnCancel;

        public AddFieldForm(int objectType, MesaApiUi mesaApiUI)
        {
            this.objectType = objectType;
            this.mesaApiUI = mesaApiUI;
            InitializeComponent();
        }

        /// <summary>Whether dependent fields are offered.</summary>
        public bool ShowDependantFields { get; set; }

        /// <summary>Dependent object types already mapped; they are not offered again.</summary>
        public List<int> DependantFieldsToExclude { get; set; }

        public bool IsDependantField { get; private set; }

        public SchemaItem DependantFieldType { get; private set; }

        public FieldType FieldType { get; private set; }

        public string FieldName { get; private set; }

        /// <summary>The new field's item type; 0 when none was created.</summary>
        public int ItemType { get; private set; }

        private void InitializeComponent()
        {
            Label lblName = new Label { Text = "Field name:", Left = 12, Top = 15, AutoSize = true };
            this.txtName = new TextBox { Left = 110, Top = 12, Width = 250 };
            this.chkDependant = new CheckBox { Text = "Dependent field:", Left = 12, Top = 44, Width = 98 };
            this.cboDependant = new ComboBox { Left = 110, Top = 42, Width = 250, DropDownStyle = ComboBoxStyle.DropDownList, Enabled = false };
            this.btnOk = new Button { Text = "OK", Left = 204, Top = 80, Width = 75 };
            this.btnCancel = new Button { Text = "Cancel", Left = 285, Top = 80, Width = 75, DialogResult = DialogResult.Cancel };
            this.chkDependant.CheckedChanged += delegate { this.cboDependant.Enabled = this.chkDependant.Checked; };
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.Load += new EventHandler(this.AddFieldForm_Load);
            this.Controls.AddRange(new Control[] { lblName, this.txtName, this.chkDependant, this.cboDependant, this.btnOk, this.btnCancel });
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(375, 115);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add Field";
        }

        /// <summary>
        /// Lists the object's fields that look up a dependent object, less those excluded.
        /// </summary>
        private void AddFieldForm_Load(object sender, EventArgs e)
        {
            this.dependantItems.Clear();
            this.cboDependant.Items.Clear();
            if (this.ShowDependantFields)
            {
                foreach (SchemaItem item in MesaSchema.Instance.GetObjectFormItems(this.objectType))
                {
                    if (IsDependantType(item.LookupType) &&
                        (this.DependantFieldsToExclude == null || !this.DependantFieldsToExclude.Contains(item.LookupType)))
                    {
                        this.dependantItems.Add(item);
                        this.cboDependant.Items.Add(item.Label);
                    }
                }
            }
            // Both controls are hidden when nothing qualifies, which is always the case when
            // ShowDependantFields is false.
            this.chkDependant.Visible = this.cboDependant.Visible = this.dependantItems.Count > 0;
        }

        /// <summary>
        /// Only these five item types count as dependent lookups.
        /// </summary>
        private static bool IsDependantType(int lookupType)
        {
            switch (lookupType)
            {
                case (int)MesaItemType.Address:
                case (int)MesaItemType.CompanySet:
                case (int)MesaItemType.Mail:
                case (int)MesaItemType.Tag:
                case (int)MesaItemType.CompanyPosition:
                    return true;
            }
            return false;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string name = this.txtName.Text.Trim();
            // A checked box with no selection falls through to the new-field path, which needs a
            // name.
            if (this.chkDependant.Checked && this.cboDependant.SelectedIndex >= 0)
            {
                SchemaItem item = this.dependantItems[this.cboDependant.SelectedIndex];
                this.IsDependantField = true;
                this.DependantFieldType = item;
                this.FieldType = MesaSchema.Instance.FieldTypeGet(this.objectType, item.ItemType);
                // A blank name takes the dependent item's label.
                this.FieldName = string.IsNullOrEmpty(name) ? item.Label : name;
                this.DialogResult = DialogResult.OK;
                return;
            }
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(this, "Enter the name of the new field.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                // A plain text field; the local schema takes it from the object's fields as the server
                // now has them, and knows it by its label.
                global::MesaApi.OutlookRequestManager.Instance.Set_AddField(this.objectType, name, -1, 0, ItemCtrlType.Generic, typeof(string).FullName, 0, false, false);
                // Every returned row for this object whose label matches the name is added to the
                // local schema.
                DataTable fields = this.mesaApiUI.GetFieldInformation(this.objectType);
                if (fields != null)
                {
                    foreach (DataRow row in fields.Rows)
                    {
                        SchemaItem item = new SchemaItem(row);
                        if (item.ObjectType == this.objectType && MesaUtilsBase.StringsAreEqual(item.Label, name))
                        {
                            MesaSchema.Instance.AddField(item);
                        }
                    }
                }
                this.FieldName = name;
                // The item type is found by label in the local schema, so this only works after
                // the rows above were added. On the dependent path ItemType is never set and stays
                // 0.
                this.ItemType = MesaSchema.Instance.ItemTypeByLabel(this.objectType, 0, name);
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open without a result, though the server call may
                // already have run.
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
