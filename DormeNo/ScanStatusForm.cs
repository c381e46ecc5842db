/*
 * The scan thread calls SetStatus and SetCancelButtonToClose, which marshal themselves to the
 * form's thread, and polls CloseNow. The button first asks for cancellation and, after
 * SetCancelButtonToClose, closes the form.
 */
using System;
using System.Windows.Forms;

namespace DormeNo
{
    /// <summary>
    /// Shows the progress of a folder scan, which runs on its own thread; Cancel sets CloseNow, which
    /// the scan reads between items, and closes the form once the scan is done.
    /// </summary>
    public class ScanStatusForm : Form
    {
        public ProgressBar progressBarScan;
        private Label lblStatus;
        private Label lblDetail;
        private Button btnCancel;
        /// <summary>
        /// The field is volatile so that the scan thread sees a value the UI thread has set;
        /// scanDone is only touched on the UI thread.
        /// </summary>
        private volatile bool closeNow;
        private bool scanDone;

        public ScanStatusForm()
        {
            InitializeComponent();
        }

        public bool CloseNow
        {
            get { return closeNow; }
        }

        public void SetStatus(string status, string detail)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the update and returns at once, so the scan thread does not
                // wait for the UI; it needs the form's window handle to exist.
                this.BeginInvoke(new Action<string, string>(SetStatus), status, detail);
                return;
            }
            lblStatus.Text = status;
            lblDetail.Text = detail;
        }

        public void SetCancelButtonToClose()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(SetCancelButtonToClose));
                return;
            }
            scanDone = true;
            btnCancel.Text = "Close";
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // After the scan reports it is done, this button closes the form; before that, a click
            // only asks for cancellation and leaves the form open.
            if (scanDone)
            {
                this.Close();
                return;
            }
            closeNow = true;
            lblStatus.Text = "Cancelling scan...";
        }

        private void InitializeComponent()
        {
            this.progressBarScan = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblDetail = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 12);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(360, 18);
            this.lblStatus.Text = "Starting scan...";
            // 
            // lblDetail
            // 
            this.lblDetail.Location = new System.Drawing.Point(12, 34);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.Size = new System.Drawing.Size(360, 32);
            // 
            // progressBarScan
            // 
            this.progressBarScan.Location = new System.Drawing.Point(12, 70);
            this.progressBarScan.Name = "progressBarScan";
            this.progressBarScan.Size = new System.Drawing.Size(360, 18);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(297, 98);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ScanStatusForm
            // 
            this.ClientSize = new System.Drawing.Size(384, 133);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblDetail);
            this.Controls.Add(this.progressBarScan);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanStatusForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Torlaro Scan";
            this.ResumeLayout(false);
        }
    }
}
