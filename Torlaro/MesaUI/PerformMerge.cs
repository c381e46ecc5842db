/*
 * Shows a wait dialog while a duplicate merge runs on one BackgroundWorker and its progress is
 * polled on another. Load starts the merge and a 1-second WinForms timer. Each tick disables the
 * timer and starts a status poll, and the poll's completion updates the bar and label and
 * re-enables the timer, so polls never overlap. When the merge ends, polling stops and any error
 * is reported; a non-import merge may then show formula recalculation in a FormulaProgress dialog.
 * Finally the result set and its process status are cleared and the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MesaUtilities;
using Mesa;

namespace MesaUI
{
    /// <summary>
    /// Summary description for PerformMerge.
    /// </summary>
    public class PerformMerge : System.Windows.Forms.Form
    {
        /// <summary>
        /// ImportId picks the import merge or the normal one; ResultSetId is the Guid that is
        /// polled and later cleared.
        /// </summary>
        private Mesa.DuplicateChecking  _settings;
        private Mesa.MesaApiUi          _mesaApiUI;
        /// <summary>
        /// Written by the status worker thread and read on the UI thread; UpdateStatusUi clamps it
        /// to 0..100.
        /// </summary>
        private int _percentComplete;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private Label label2;

        private BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private System.Windows.Forms.Timer _getStatusTimer = new System.Windows.Forms.Timer();
        private BackgroundWorker _getStatusWorker = new BackgroundWorker();
        /// <summary>
        /// GetProcessStatus receives it by ref, so whatever value it leaves is carried into the
        /// next poll.
        /// </summary>
        private int _lastMessageId = -1; // so first one catches all messages
        private static int GETSTATUSINTERVAL = 1000; // in milliseconds
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressBar;
        private Infragistics.Win.Misc.UltraLabel lblStatus;

        public PerformMerge(MesaApiUi mesaApiUI, Mesa.DuplicateChecking settings)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            _mesaApiUI = mesaApiUI;
            _settings = settings;
        }

        /// <summary>
        /// The status worker's handlers are attached before the timer is enabled, because the first
        /// tick can start it.
        /// </summary>
        private void OnLoad(object sender, System.EventArgs e)
        {
            this._getStatusWorker.DoWork += new DoWorkEventHandler(_getStatusWorker_DoWork);
            this._getStatusWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_getStatusWorker_RunWorkerCompleted);
            this._getStatusWorker.WorkerSupportsCancellation = true;

            this._backgroundWorker.DoWork += new DoWorkEventHandler(DoMerge);
            this._backgroundWorker.WorkerSupportsCancellation = true;
            this._backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MergeCompleted);
            this._backgroundWorker.RunWorkerAsync();

            this._getStatusTimer = new System.Windows.Forms.Timer();
            this._getStatusTimer.Tick += new System.EventHandler(this._getStatusTimer_Tick);
            this._getStatusTimer.Interval = GETSTATUSINTERVAL;
            this._getStatusTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on the worker thread; a non-empty ImportId selects MergeDuplicatesImport.
        /// </summary>
        private void DoMerge(object sender, DoWorkEventArgs e)
        {
            if (this._settings.ImportId != Guid.Empty)
            {
                this._mesaApiUI.MergeDuplicatesImport(this._settings);
            }
            else
            {
                this._mesaApiUI.MergeDuplicates(this._settings);
            }
        }

        private void MergeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelling the poll and stopping the timer keep status polls from restarting after
            // the merge.
            this._getStatusWorker.CancelAsync();
            this._getStatusTimer.Enabled = false;

            if (e.Error != null)
            {
                UpdateStatusUi("ERROR");
                Mesa.CustomExceptionHandler.HandleException("An error occured during the merge.", e.Error, false, true);
            }
            else
            {
                // On success the bar is forced to 100, whatever the last poll reported.
                this._percentComplete = 100;
                UpdateStatusUi("Merge Complete");

                try
                {
                    if (this._settings.ImportId == Guid.Empty)
                    {
                        // An empty Guid from the recalculation means there is nothing to show, so
                        // the dialog is skipped.
                        Guid bgGuid = this._mesaApiUI.RecalculateMergeFormulasNoWait(this._settings.ResultSetId, true);

                        if (bgGuid != Guid.Empty)
                        {
                            this.Hide();

                            using (Mesa.FormulaProgress dialogFormulaCalc = new Mesa.FormulaProgress(this._mesaApiUI, bgGuid))
                            {
                                dialogFormulaCalc.StartPosition = FormStartPosition.CenterParent;
                                dialogFormulaCalc.ShowDialog(this);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The form is shown again so the error report has a visible owner after an
                    // earlier Hide.
                    this.Show();

                    Mesa.CustomExceptionHandler.HandleException(ex, false, true);
                }
            }

            // Runs after both the success path and the error path, so the result set and status
            // are always released before closing.
            this._mesaApiUI.DuplicatesClearResults(this._settings.ResultSetId);
            this._mesaApiUI.ClearProcessStatus(this._settings.ResultSetId);
            
            this.Close();
        }

        //******
        // business to update the status UI
        //******
        #region "status"
        private void _getStatusTimer_Tick(object sender, System.EventArgs e)
        {
            // The timer stays off until the poll completes, because RunWorkerAsync throws
            // InvalidOperationException while the worker is still busy.
            this._getStatusTimer.Enabled = false;
            if (this._settings != null)
            {
                this._getStatusWorker.RunWorkerAsync(this._settings.ResultSetId);
            }
        }

        private void _getStatusWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // An unparseable or empty ResultSetId, or a pending cancel, skips the query and leaves
            // e.Result empty.
            Guid bgGuid = MesaUtilsBase.ParseGuid(e.Argument);
            if ((bgGuid != Guid.Empty) && !this._getStatusWorker.CancellationPending)
            {
                int percentComplete = -1;
                string statusMsg = string.Empty;
                this._mesaApiUI.GetProcessStatus(bgGuid, ref _lastMessageId, out percentComplete, out statusMsg);
                // Negative percentages leave the last known value in place.
                if (percentComplete >= 0)
                {
                    _percentComplete = percentComplete;
                }
                e.Result = statusMsg;
            }
            e.Cancel = this._getStatusWorker.CancellationPending;
        }

        private void _getStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled poll does not re-enable the timer, so polling ends once MergeCompleted
            // has run.
            if (!e.Cancelled && !this._getStatusWorker.CancellationPending)
            {
                string statusMsg = MesaUtilsBase.ParseString(e.Result);
                UpdateStatusUi(statusMsg);
                this._getStatusTimer.Enabled = true;
                this.Refresh();
            }
        }

        //*********
        // a routine to update the UI for us named consistently
        //*********
        private void UpdateStatusUi(string statusMsg)
        {
            // For example, 130 becomes 100 and -5 becomes 0 before being assigned to the bar. An
            // empty message keeps the previous label text.
            if (_percentComplete < 0)
            {
                _percentComplete = 0;
            }
            if (_percentComplete > 100)
            {
                _percentComplete = 100;
            }
            this.progressBar.Value = _percentComplete;
            if (!string.IsNullOrEmpty(statusMsg))
            {
                this.lblStatus.Text = statusMsg;
            }
        }
        #endregion  // status

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformMerge));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.progressBar = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.lblStatus = new Infragistics.Win.Misc.UltraLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 15);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(36, 39);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.UseWaitCursor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(53, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(225, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "This process may take some time, please wait.";
            this.label2.UseWaitCursor = true;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(12, 94);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(282, 23);
            this.progressBar.TabIndex = 5;
            this.progressBar.Text = "[Formatted]";
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
            this.lblStatus.Location = new System.Drawing.Point(12, 65);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(282, 23);
            this.lblStatus.TabIndex = 6;
            // 
            // PerformMerge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 129);
            this.ControlBox = false;
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PerformMerge";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Merging Duplicate Items...";
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
