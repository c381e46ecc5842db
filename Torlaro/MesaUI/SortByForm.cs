/*
 * The constructor narrows the fields to those that are columns, fills the combo box with "(none)"
 * first, selects the field whose sort argument equals sortBy, and sets the direction buttons from
 * sortOrder. The caller reads SortBy and SortOrder after the dialog closes; both are worked out
 * from the controls on each read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mesa;
using GartaTec;

namespace MesaUI
{
    /// <summary>
    /// Chooses the field a list is sorted by and the direction. SortBy is the field's sort argument
    /// as the server reads it (TabularVirtualTree.SortArgs), empty for no sort; SortOrder is "ASC" or "DESC".
    /// </summary>
    public class SortByForm : Form
    {
        const string NoSort = "(none)";

        private ComboBox cbxField;
        private RadioButton rbAscending;
        private RadioButton rbDescending;
        private Label labelField;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Offers the fields that are columns of the view (all fields when none is), with the
        /// current sort chosen.
        /// </summary>
        public SortByForm(MesaApiUi mesaApiUi, int objectType, List<ReportField> fields, Dictionary<String, TabularViewColumnDetail> columnDetail, string sortBy, string sortOrder)
        {
            InitializeComponent();
            List<ReportField> offered = new List<ReportField>();
            foreach (ReportField field in fields)
            {
                // A field is offered when no column detail is given, or when the detail holds
                // either the field's Key or its ColumnName.
                if (columnDetail == null || columnDetail.ContainsKey(field.Key) || columnDetail.ContainsKey(field.ColumnName))
                {
                    offered.Add(field);
                }
            }
            // If no field is a column, every field is offered rather than only "(none)".
            if (offered.Count == 0)
            {
                offered.AddRange(fields);
            }
            cbxField.Items.Add(NoSort);
            // "(none)" stays selected when sortBy is empty or matches no field; if several fields
            // match, the last of them is the one selected.
            cbxField.SelectedIndex = 0;
            foreach (ReportField field in offered)
            {
                cbxField.Items.Add(field);
                if (!String.IsNullOrEmpty(sortBy) && TabularVirtualTree.SortArgs(field) == sortBy)
                {
                    cbxField.SelectedItem = field;
                }
            }
            // Only "DESC" in any letter case gives descending; any other value, null included,
            // gives ascending.
            rbDescending.Checked = String.Equals(sortOrder, "DESC", StringComparison.OrdinalIgnoreCase);
            rbAscending.Checked = !rbDescending.Checked;
        }

        public string SortBy
        {
            get
            {
                // "(none)" is a string, so the cast gives null and SortBy returns an empty string.
                ReportField sortField = cbxField.SelectedItem as ReportField;
                return sortField == null ? String.Empty : TabularVirtualTree.SortArgs(sortField);
            }
        }

        public string SortOrder
        {
            get
            {
                return rbDescending.Checked ? "DESC" : "ASC";
            }
        }

        private void InitializeComponent()
        {
            this.labelField = new Label();
            this.cbxField = new ComboBox();
            this.rbAscending = new RadioButton();
            this.rbDescending = new RadioButton();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.labelField.Location = new System.Drawing.Point(12, 12);
            this.labelField.Size = new System.Drawing.Size(260, 16);
            this.labelField.Text = "&Sort by:";
            this.cbxField.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxField.Location = new System.Drawing.Point(12, 31);
            this.cbxField.Size = new System.Drawing.Size(260, 21);
            this.rbAscending.Location = new System.Drawing.Point(12, 60);
            this.rbAscending.Size = new System.Drawing.Size(120, 20);
            this.rbAscending.Text = "&Ascending";
            this.rbDescending.Location = new System.Drawing.Point(140, 60);
            this.rbDescending.Size = new System.Drawing.Size(120, 20);
            this.rbDescending.Text = "&Descending";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(116, 92);
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 92);
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 129);
            this.Controls.Add(this.labelField);
            this.Controls.Add(this.cbxField);
            this.Controls.Add(this.rbAscending);
            this.Controls.Add(this.rbDescending);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Sort By";
            this.ResumeLayout(false);
        }
    }
}
