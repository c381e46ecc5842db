/*
 * Lists the audit log entries of one record, newest first, in a read-only grid. The caller creates
 * the form and then calls Initialize with the API object and the record's id. Initialize reads the
 * record's name and type and filters the audit log for that record over the whole date range,
 * sorted by modification date descending. It then reads the full result set as one page and passes
 * the table to ShowChanges. ShowChanges builds a grid column only for each listed audit field that
 * the table holds, binds the table and shows the row count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>
    /// Shows the tracked changes of one record (its audit log): when, by whom, which field, the old
    /// and the new value, newest first.
    /// </summary>
    public class ChangeTrackingForm : Form
    {
        /// <summary>Columns of the audit log page that are shown, with their headers.</summary>
        private static readonly string[,] ShownColumns = {
            { "modificationdate", "Date" },
            { "username", "Changed By" },
            { "fieldlabel", "Field" },
            { "oldvaluetext", "Old Value" },
            { "newvaluetext", "New Value" }
        };

        private DataGridView _grid;
        private Label _lblCount;
        private Button _btnClose;

        public ChangeTrackingForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Filters the audit log by the record and loads all of its rows.
        /// </summary>
        public void Initialize(MesaApiUi mesaApiUi, Guid objectId)
        {
            // Without an API object or with an empty id, nothing is loaded and the form keeps its
            // default title and an empty grid.
            if (mesaApiUi == null || objectId == Guid.Empty)
            {
                return;
            }

            NameGuidType nameType = mesaApiUi.MesaObjectGetNameType(objectId);
            // When the name and type cannot be read, type 0 is passed to the filter.
            int objectType = (nameType != null) ? nameType.Type : 0;
            if (nameType != null && !string.IsNullOrEmpty(nameType.Name))
            {
                this.Text = string.Format("Changes of \"{0}\"", nameType.Name);
            }

            List<AuditLogSortCriteria> sortCriteria = new List<AuditLogSortCriteria>();
            sortCriteria.Add(new AuditLogSortCriteria("modificationdate", SortDirection.Descending));

            int totalRowCount;
            // The range runs from the SQL minimum date to DateTime.MaxValue, so no change is left
            // out because of its date.
            Guid resultSetId = mesaApiUi.AuditLogFilterLog(objectId, Guid.Empty, objectType, MesaTypes.SqlMinimumDate, DateTime.MaxValue, sortCriteria, out totalRowCount);
            // An empty result set id means the filter gave nothing back, so the label reports the
            // failure and the grid stays without columns.
            if (resultSetId == Guid.Empty)
            {
                _lblCount.Text = "The changes could not be read.";
                return;
            }

            // A page size of 0 reads the whole result set.
            DataTable changes = mesaApiUi.AuditLogGetLogPage(resultSetId, 1, 0);
            ShowChanges(changes);
        }

        private void ShowChanges(DataTable changes)
        {
            // Clearing first and turning off generated columns means only the columns added below
            // appear, and a second call does not add them twice.
            _grid.Columns.Clear();
            _grid.AutoGenerateColumns = false;
            if (changes == null)
            {
                _lblCount.Text = "No changes have been tracked.";
                return;
            }

            for (int i = 0; i < ShownColumns.GetLength(0); i++)
            {
                string name = ShownColumns[i, 0];
                // Fields missing from the page are skipped, so a table without "username" shows
                // four columns.
                if (!changes.Columns.Contains(name))
                {
                    continue;
                }
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.DataPropertyName = name;
                column.Name = name;
                column.HeaderText = ShownColumns[i, 1];
                column.SortMode = DataGridViewColumnSortMode.Automatic;
                _grid.Columns.Add(column);
            }
            _grid.DataSource = changes;
            // N0 adds group separators; for example, 1234 rows show as "1,234 change(s)" in an
            // English culture.
            _lblCount.Text = string.Format("{0:N0} change(s)", changes.Rows.Count);
        }

        private void InitializeComponent()
        {
            this._grid = new DataGridView();
            this._lblCount = new Label();
            this._btnClose = new Button();
            ((System.ComponentModel.ISupportInitialize)(this._grid)).BeginInit();
            this.SuspendLayout();

            this._grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._grid.Location = new Point(8, 8);
            this._grid.Size = new Size(616, 340);
            this._grid.ReadOnly = true;
            this._grid.AllowUserToAddRows = false;
            this._grid.AllowUserToDeleteRows = false;
            this._grid.RowHeadersVisible = false;
            this._grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this._grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this._grid.BackgroundColor = SystemColors.Window;
            this._grid.Name = "grid";

            this._lblCount.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this._lblCount.AutoSize = true;
            this._lblCount.Location = new Point(8, 362);
            this._lblCount.Name = "lblCount";

            this._btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnClose.DialogResult = DialogResult.Cancel;
            this._btnClose.Location = new Point(549, 356);
            this._btnClose.Size = new Size(75, 23);
            this._btnClose.Name = "btnClose";
            this._btnClose.Text = "Close";

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._btnClose;
            this.ClientSize = new Size(632, 387);
            this.Controls.Add(this._grid);
            this.Controls.Add(this._lblCount);
            this.Controls.Add(this._btnClose);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "ChangeTrackingForm";
            this.Text = "Changes";
            ((System.ComponentModel.ISupportInitialize)(this._grid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
