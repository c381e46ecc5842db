/*
 * Admin panel that shows the batch jobs reported by MesaApi and lets the user pause, unpause or
 * terminate all jobs or the selected one, pause the batch service, and watch progress. Init must
 * run after construction to supply the API object, which every handler casts to MesaApi. EnableUi
 * keeps the per-job controls and the detail text in step with the list selection. UpdateStatusList
 * rebuilds the rows through UpdateListItem and then reselects the previous job by Id. A 2-second
 * timer drives that refresh while Show Progress is on and the service is not paused, and Close
 * stops it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinEditors;
using MesaUtilities;
using System.Collections;

namespace Mesa
{
    internal partial class AdminToolBatchesCtrl : UserControl
    {
        /// <summary>
        /// Set only by Init; every API call in this control goes through it, so Init has to come
        /// before any handler or timer tick runs.
        /// </summary>
        MesaApiUi                   mesaApiUi;              // MesaApi
        Guid                        mesaUserId = Guid.NewGuid();

        #region "Construction & Shutdown"
        public AdminToolBatchesCtrl()
        {
            InitializeComponent();
        }
        
        private void AdminToolBatchesCtrl_Load(object sender, EventArgs e)
        {
        }
        #endregion

        #region "Init & close"
        /// <summary>
        /// Show Progress starts checked and Pause Service unchecked in the designer, so polling
        /// normally begins as soon as Init runs. The UI work is skipped in the designer, where no
        /// API is available.
        /// </summary>
        public void Init(MesaApiUi  mesaApiUi)
        {
            this.mesaApiUi = mesaApiUi;

            if (!this.DesignMode)
            {
                EnableUi();
                timerShowProgress.Enabled = ultraChkShowProgress.Checked;
            }
        } 

        /// <summary>
        /// Stops polling so that no tick calls into the API after the panel is closed.
        /// </summary>
        internal void Close()
        {
            this.timerShowProgress.Enabled = false;     // just in case we are closing before the next change fires
        }
        #endregion

        #region "UI Callbacks"
        private void ultraBtnPauseAll_Click(object sender, EventArgs e)
        {
            PauseAllBatches(true);
        }

        /// <summary>
        /// The API returns an error string, and an empty string means success. The list is
        /// refreshed either way so that each row's "(Paused)" marker matches the service.
        /// </summary>
        private void PauseAllBatches(bool pause)
        {
            string errorMsg = ((MesaApi)mesaApiUi).PauseAllBatches(pause);
            if (errorMsg.Length > 0)
            {
                MesaUtils.ShowFormatedErrMsg("Unable to pause all batch jobs.", errorMsg);
            }

            UpdateStatusList();
        }


        private void ultraBtnUnpauseAll_Click(object sender, EventArgs e)
        {
            PauseAllBatches(false);
        }

        /// <summary>
        /// This also fires when EnableUi sets Checked from the selected job's Paused flag, which
        /// sends PauseBatch with the value the job already has. Jobs with an empty Id are skipped,
        /// and no refresh happens here; the next timer tick shows the change.
        /// </summary>
        private void ultraChkPauseBatch_CheckedChanged(object sender, EventArgs e)
        {
            CBBatchJobInfo cbBatchJobInfo = GetSelectedBatch();
            if ((cbBatchJobInfo != null) && (Guid.Empty != cbBatchJobInfo.Id))
            {
                string errorMsg = ((MesaApi)mesaApiUi).PauseBatch(cbBatchJobInfo.Id, ultraChkPauseBatch.Checked);
                if (errorMsg.Length > 0)
                {
                    MesaUtils.ShowFormatedErrMsg("Unable to pause the batch job.", errorMsg);
                }
            }
        }

        private void ultraBtnTerminateAll_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo("Are you sure that you want to terminate all batch jobs?"))
            {
                string errorMsg = ((MesaApi)mesaApiUi).TerminateAllBatches();
                if (errorMsg.Length > 0)
                {
                    MesaUtils.ShowFormatedErrMsg("Unable to terminate all batch jobs.", errorMsg);
                }

                UpdateStatusList();
            }
        }

        /// <summary>
        /// The selection is read only after the user confirms. Termination sets the job's state to
        /// Stopped, and the row updates on the next refresh rather than immediately.
        /// </summary>
        private void ultraBtnTerminateBatch_Click(object sender, EventArgs e)
        {
            if (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo("Are you sure that you want to terminate the selected batch job?"))
            {
                CBBatchJobInfo cbBatchJobInfo = GetSelectedBatch();
                if (cbBatchJobInfo != null)
                {
                    string errorMsg = ((MesaApi)mesaApiUi).SetBatchState(cbBatchJobInfo.Id, BatchJobState.Stopped);
                    if (errorMsg.Length > 0)
                    {
                        MesaUtils.ShowFormatedErrMsg("Unable to terminate the batch job.", errorMsg);
                    }
                }
            }
        }

        /// <summary>
        /// While the service is paused the timer is switched off, and it resumes only if Show
        /// Progress is still checked.
        /// </summary>
        private void ultraChkPauseService_CheckedChanged(object sender, EventArgs e)
        {
            ((MesaApi)mesaApiUi).PauseBatchService(ultraChkPauseService.Checked);

            timerShowProgress.Enabled = (ultraChkShowProgress.Checked && !ultraChkPauseService.Checked);
        }

        private void ultraChkShowProgress_CheckedChanged(object sender, EventArgs e)
        {
            timerShowProgress.Enabled = (ultraChkShowProgress.Checked && !ultraChkPauseService.Checked);
        }

        /// <summary>
        /// The timer is turned off during the refresh so that a slow call or a modal error box
        /// cannot queue overlapping ticks. If UpdateStatusList fails, the timer stays off until one
        /// of the two checkboxes is toggled.
        /// </summary>
        private void timerShowProgress_Tick(object sender, EventArgs e)
        {
            if (ultraChkShowProgress.Checked && !ultraChkPauseService.Checked)
            {
                timerShowProgress.Enabled = false;

                if (UpdateStatusList())
                {
                    // reset the timer but check to make sure that the checkboxes haven't been changed
                    timerShowProgress.Enabled = (ultraChkShowProgress.Checked && !ultraChkPauseService.Checked);
                }
            }
        }

        private void lvBatchStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableUi();
        }
        #endregion

        #region "UI Update"
        /// <summary>
        /// The per-job controls are enabled only when exactly one row with a CBBatchJobInfo tag is
        /// selected. The detail pane then shows that job's detailed status report.
        /// </summary>
        private void EnableUi()
        {
            CBBatchJobInfo cbBatchJobInfo = GetSelectedBatch();
            bool selected = (null != cbBatchJobInfo);
            ultraBtnTerminateBatch.Enabled = selected;
            ultraChkPauseBatch.Enabled = selected;

            if (selected)
            {
                ultraChkPauseBatch.Checked = cbBatchJobInfo.Paused;
                
                Guid selectedBatchId = ((CBBatchJobInfo)lvBatchStatus.SelectedItems[0].Tag).Id;
                this.txtBatchStatus.Text = GetStatus(selectedBatchId);
            }
            else
            {
                txtBatchStatus.Text = string.Empty;
            }
        }

        /// <summary>
        /// Only the detailed text is used; the counts and the validity flag filled in by the API
        /// are discarded. An empty Id yields an empty string without any API call.
        /// </summary>
        private string GetStatus(Guid batchJobId)
        {
            string detailedStatus = string.Empty;

            if (Guid.Empty != batchJobId)
            {
                int totalCount = 0;
                int processedCount = 0;
                bool validData = false;

                ((MesaApi)mesaApiUi).GetBatchStatusReport(batchJobId, ref totalCount, ref processedCount, ref validData, ref detailedStatus);
            }

            return detailedStatus;
        }

        // Returns null if no selected or if more than one selected
        private CBBatchJobInfo GetSelectedBatch()
        {
            // The result is also null when the single selected row's Tag is not a CBBatchJobInfo.
            CBBatchJobInfo cbBatchJobInfo = null;

            if (this.lvBatchStatus.SelectedItems.Count != 1)
            {
                return cbBatchJobInfo;
            }

            cbBatchJobInfo = this.lvBatchStatus.SelectedItems[0].Tag as CBBatchJobInfo;

            return cbBatchJobInfo;
        }

        /// <summary>
        /// The selection is captured before the list is cleared, because clearing drops it.
        /// BeginUpdate is paired with EndUpdate on both return paths. On failure the list is left
        /// empty and false is returned, which keeps the timer stopped.
        /// </summary>
        bool UpdateStatusList()
        {
            this.lvBatchStatus.BeginUpdate();
            CBBatchJobInfo selectedCBBatchJobInfo = GetSelectedBatch();
            this.lvBatchStatus.Items.Clear();

            ListViewItem lvItem = null;
            CBBatchJobInfo cbBatchJobInfo = null;
            string userName = string.Empty;
            string result = string.Empty;

            // get job information
            ArrayList alStatus = null;
            string errorMsg = ((MesaApi)mesaApiUi).GetBatchStatusList(ref alStatus);
            if (errorMsg.Length > 0)
            {
                this.lvBatchStatus.EndUpdate();
                MesaUtils.ShowFormatedErrMsg("Unable to get the batch status list.  Status updates are now paused.", errorMsg);
                return false;
            }

            // populate list with status information
            if (alStatus != null)
            {
                for (int i = 0; i < alStatus.Count; i++)
                {
                    cbBatchJobInfo = alStatus[i] as CBBatchJobInfo;
                    if (cbBatchJobInfo != null)
                    {
                        // lvItem is still null here, so each job adds a new row. For example,
                        // three jobs produce three rows in the order the API returned them.
                        UpdateListItem(lvItem, cbBatchJobInfo);
                    }
                }
            }

            // reestablish selection
            if (selectedCBBatchJobInfo != null)
            {
                // The first row whose job Id matches is reselected. Selecting it raises
                // SelectedIndexChanged, which runs EnableUi and refreshes the detail text. If that
                // job is no longer listed, nothing stays selected.
                for (int idx = 0; idx < this.lvBatchStatus.Items.Count; idx++)
                {
                    lvItem = this.lvBatchStatus.Items[idx];
                    cbBatchJobInfo = lvItem.Tag as CBBatchJobInfo;
                    if ((cbBatchJobInfo != null) && (selectedCBBatchJobInfo.Id == cbBatchJobInfo.Id))
                    {
                        lvItem.Selected = true;
                        break;
                    }
                }
            }

            // done
            this.lvBatchStatus.EndUpdate();
            return true;
        }


        /// <summary>
        /// Writes the sub-items in the same order as the column headers: progress, status,
        /// submitted time, stop time and user name. The description is the item's own text in
        /// sub-item 0.
        /// </summary>
        void UpdateListItem(ListViewItem lvItem, CBBatchJobInfo cbBatchJobInfo)
        {
            if (cbBatchJobInfo == null)
            {
                return;
            }

            // create the row if we don't have an existing row to update
            if (lvItem == null)
            {
                lvItem = this.lvBatchStatus.Items.Add(cbBatchJobInfo.Description);
            }

            string       stopTime = string.Empty;
            string       userName = string.Empty;
            string       state = string.Empty;

            lvItem.Tag = cbBatchJobInfo;

            // clear existing subitems (if the item is from an earlier update)
            while (lvItem.SubItems.Count > 1)
            {
                // Removing index 1 repeatedly keeps sub-item 0, the description, and drops every
                // later column.
                lvItem.SubItems.RemoveAt(1);
            }

            // For example, 1234 processed out of 5000 shows as "1,234 of 5,000" under a culture
            // that uses commas as group separators.
            lvItem.SubItems.Add(string.Format("{0:N0} of {1:N0}", cbBatchJobInfo.ProcessedCount, cbBatchJobInfo.TotalCount));

            // For example, a Stopped job whose Paused flag is set shows as "Stopped (Paused)".
            state = cbBatchJobInfo.State.ToString();
            if (cbBatchJobInfo.Paused)
            {
                state += " (Paused)";
            }
            lvItem.SubItems.Add(state);

            lvItem.SubItems.Add(cbBatchJobInfo.SubmitTime.ToString());

            // DateTime.MinValue is treated as "not stopped yet" and leaves the cell blank.
            if (cbBatchJobInfo.StopTime != DateTime.MinValue)
            {
                stopTime = cbBatchJobInfo.StopTime.ToString();
            }
            lvItem.SubItems.Add(stopTime);

            // An empty user Id leaves the cell blank. Any other Id is looked up on every refresh,
            // once per row.
            if (Guid.Empty != cbBatchJobInfo.MesaUserId)
            {
                userName = ((MesaApi)mesaApiUi).UserObjects.GetContactFullNameFromUserId(cbBatchJobInfo.MesaUserId);
            }
            lvItem.SubItems.Add(userName);
        }
        #endregion

        /// <summary>
        /// The Test button and the count box are hidden in the designer. The count ranges from 1 to
        /// 1,000,000 with a default of 200, and the description is stamped with the current local
        /// time.
        /// </summary>
        private void ultraBtnTest_Click(object sender, EventArgs e)
        {
            string description = "Batch Test - " + DateTime.Now.ToString();
            int testCount = (int)numUpDnTestCount.Value;

            ((MesaApi)mesaApiUi).RunBatchTester(description, testCount);
        }
    }
}
