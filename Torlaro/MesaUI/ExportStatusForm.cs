/*
 * Shows export progress in a small fixed dialog with a bar and a label. Setting TotalItems resets
 * the display to 0 percent. Each later UpdateProgress call clamps its percentage to 0 to 100 and
 * derives the item count shown from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MesaUI
{
    /// <summary>
    /// Shows how far an export has come: the items written of TotalItems.
    /// </summary>
    public class ExportStatusForm : Form
    {
        private Label labelStatus;
        private ProgressBar progressBar;
        private int _totalItems;

        public ExportStatusForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The number of items being exported.
        /// </summary>
        public int TotalItems
        {
            get { return _totalItems; }
            set
            {
                _totalItems = value;
                UpdateProgress(0);
            }
        }

        /// <summary>
        /// Shows the percentage of the items written so far.
        /// </summary>
        public void UpdateProgress(int percent)
        {
            percent = Math.Max(0, Math.Min(100, percent));
            progressBar.Value = percent;
            // The count is taken from the percentage; for example, 250 items at 40 percent show
            // "100 of 250". The long cast keeps the product from overflowing int for very large
            // totals.
            if (_totalItems > 0)
                labelStatus.Text = string.Format("Exporting {0:N0} of {1:N0} items...", (long)_totalItems * percent / 100, _totalItems);
            else
                labelStatus.Text = "Exporting...";
        }

        private void InitializeComponent()
        {
            this.labelStatus = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new Point(12, 12);
            this.labelStatus.Size = new Size(300, 20);
            this.labelStatus.Text = "Exporting...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 38);
            this.progressBar.Size = new Size(300, 20);
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 100;
            // 
            // ExportStatusForm
            // 
            this.ClientSize = new Size(324, 72);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Torlaro Export";
            this.ResumeLayout(false);
        }
    }
}
