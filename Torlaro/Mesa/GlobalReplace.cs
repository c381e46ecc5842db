/*
 * Shows a dialog that writes one chosen value, or an empty value, into a single field on every
 * object in SelectedObjects. On load, the field combo is filled with the object type's own fields
 * that qualify. Choosing a field fixes _fieldId and _itemType and rebuilds a one-row input table
 * for it. OK reads the value on the UI thread, then hands it to a BackgroundWorker. The worker
 * joins the objects' GUIDs into comma-separated batches for SetFieldValues and reports progress
 * back to the label and bar. Cancel either stops the worker or closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Domain;
using MesaUtilities;
using MesaSystem;
using MesaApi;
using FindObject;

namespace Mesa
{
    public class GlobalReplace : System.Windows.Forms.Form
    {
        #region field(s)

        private CBRestRequestManager _requestManager = OutlookRequestManager.Instance;
        /// <summary>
        /// Read only by the worker through Count and its indexer, so it must be assigned before OK
        /// is pressed.
        /// </summary>
        private LookupData _selectedObjects = null;
        /// <summary>
        /// Must be set before the form loads, because GlobalReplace_Load and LoadItemTypeList use
        /// it to choose the fields on offer.
        /// </summary>
        private int _objectType = 0;
        private string _fieldId = string.Empty;
        private int _itemType = 0;
        /// <summary>
        /// When greater than zero, the parent's control type can override _itemType, and the value
        /// is always passed to SetFieldValues.
        /// </summary>
        private int _parentItemType = 0;
        private MesaApiUi _mesaApiUi = null;

        // ultrabtnOK is handled by a background worker
        private System.ComponentModel.BackgroundWorker _worker = null;
        /// <summary>
        /// Written by the worker loop and read by the completion handler to build the count shown
        /// after a cancel.
        /// </summary>
        private int _curIndex = -1;

        #endregion field(s)

        #region prop(s)

        public LookupData SelectedObjects
        {
            get { return _selectedObjects; }
            set { _selectedObjects = value; }
        }

        public int ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public string FieldId
        {
            get { return _fieldId; }
        }

        public int ItemType
        {
            get { return _itemType; }
        }

        public int ParentItemType
        {
            get { return _parentItemType; }
            set { _parentItemType = value; }
        }

        public bool IsWorking
        {
            // False until the first OK creates the worker. By the time RunWorkerCompleted runs,
            // BackgroundWorker has already cleared IsBusy, so the handlers there see false.
            get { return (_worker != null) ? _worker.IsBusy : false; }
        }

        #endregion prop(s)

        #region constructor(s)

        public GlobalReplace(MesaApiUi mesaApiUi)
        {
            this.InitializeComponent();
            _mesaApiUi = mesaApiUi;
            // InitializeComponent turns AutoScroll on; this turns it back off for the single-row
            // table.
            tableLayout.AutoScroll = false;
        }

        #endregion constructor(s)

        #region event(s)

        private void GlobalReplace_Load(object sender, EventArgs e)
        {
            // DesignedForObjectType is set before Initialize so the table is set up for the object
            // type given by the caller.
            tableLayout.DesignedForObjectType = _objectType;
            tableLayout.Initialize(_mesaApiUi);
            try
            {
                // load available fields
                LoadItemTypeList(this.ObjectType);
            }
            catch (Exception ex)
            {
                string method = String.Format("{0} {1}", "GlobalReplace", "GlobalReplace_Load");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
        }

        private void LoadItemTypeList(int objectType)
        {
            try
            {
                // BeginUpdate and EndUpdate, the latter in finally, stop the combo from redrawing
                // for each added item, even when FindObject throws.
                this.cboItemType.BeginUpdate();
                this.cboItemType.Text = string.Empty;
                this.cboItemType.Items.Clear();

                // add the fields that can be replaced
                FindObject.FindObject findObject = new FindObject.FindObject(objectType, _mesaApiUi);
                foreach (FindObject.Field field in findObject.Fields)
                {
                    if (ValidField(field))
                    {
                        // The field id is the item's value and the full label its text. The Tag
                        // holds the item type, which cboItemType_ValueChanged reads back.
                        this.cboItemType.Items.Add(field.FieldId, field.FullLabel).Tag = field.ItemType;
                    }
                }

                // select the default field
                string fieldId = MesaSchema.Instance.BuildFieldId(objectType, 1026);
                // Preselects the field built from item type 1026. Whenever this changes the value,
                // the wired ValueChanged handler builds the input row straight away.
                this.cboItemType.Value = fieldId;
            }
            finally
            {
                this.cboItemType.EndUpdate();
            }
        }

        private bool ValidField(FindObject.Field field)
        {
            // only fields of the object itself
            if (field != null
                && field.TopObjectType == field.ObjectType
                && string.IsNullOrEmpty(field.Chain))
            {
                // Item types 1026 and 2 are always accepted. Item types above 100 are accepted
                // only without a formula or tagging. Every other item type, and any chained or
                // inherited field, is rejected.
                if (field.ItemType == 1026 || field.ItemType == 2)
                    return true;

                // custom fields without a formula or tagging
                if (field.ItemType > 100)
                {
                    if (_mesaApiUi.FieldHasFormula(field.ObjectType, field.ItemType))
                        return false;

                    if (FieldIsTag(field.ObjectType, field.ItemType))
                        return false;

                    return true;
                }
            }

            return false;
        }

        private bool FieldIsTag(int objectType, int itemType)
        {
            SchemaItem item = _requestManager.ItemGet(objectType, itemType);
            // A missing schema item counts as not tagged.
            return item != null && item.TaggingType > 0;
        }

        private void TableLayoutBuild()
        {
            // Layout stays suspended while the row is rebuilt. Resume and Refresh sit outside the
            // try, so they still run after a caught exception.
            this.tableLayout.SuspendLayout();
            try
            {
                this.tableLayout.RemoveAllControls();
                // The table holds only one input row, keyed by _fieldId. GetValue later reads it
                // back with the same id.
                this.tableLayout.AddRow("Enter new value:", 135, _fieldId, this.tableLayout.TabIndex + 1);
                this.tableLayout.ReInitialize(_mesaApiUi);
            }
            catch (Exception ex)
            {
                string method = String.Format("{0} {1}", "GlobalReplace", "TableLayoutBuild");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
            }
            this.tableLayout.ResumeLayout();
            this.tableLayout.Refresh();
        }

        private void cboItemType_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // set the field id
                this._fieldId = MesaUtilsBase.ParseString(this.cboItemType.Value, false);

                // remove all the controls
                this.tableLayout.RemoveAllControls();

                // set the item type of the selected field
                this._itemType = 0;
                // Finds the list item whose value matches the selection and takes its int Tag. If
                // nothing matches, _itemType stays 0, which later blocks ExecuteReplaceAsync.
                foreach (Infragistics.Win.ValueListItem item in this.cboItemType.Items)
                {
                    if (item.Tag is int && Equals(item.DataValue, this.cboItemType.Value))
                        this._itemType = (int)item.Tag;
                }

                // check for a parent item type
                if (this._parentItemType > 0)
                {
                    // get the control type
                    ItemCtrlType ctrlType = (ItemCtrlType)_requestManager.ItemCtrlTypeGet(_objectType, this._parentItemType);

                    // For any other control type, or with no parent item type, _itemType keeps
                    // the item type of the selected field.
                    if (ctrlType == ItemCtrlType.CheckBox)
                    {
                        // holds a list of choices
                        this._itemType = 1035;
                    }
                    else if (ctrlType == ItemCtrlType.MultiCombo)
                    {
                        // holds a list of choices
                        this._itemType = 1259;
                    }
                }

                // build the table layout
                TableLayoutBuild();
            }
            catch (Exception ex)
            {
                string method = String.Format("{0} {1}", "GlobalReplace", "cboItemType_ValueChanged");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
        }

        private void chkResetToNothing_CheckedChanged(object sender, EventArgs e)
        {
            // disable the single value control
            this.tableLayout.Enabled = !chkResetToNothing.Checked;
        }

        private void ultrabtnOK_Click(object sender, EventArgs e)
        {
            // Validation, worker setup and the start all happen in ExecuteReplaceAsync.
            ExecuteReplaceAsync();
        }

        /// <summary>
        /// Returns true without asking only when the reset box is unchecked and the entered value
        /// parses to a non-empty string. A blank value, or a checked reset box, brings up a yes/no
        /// confirmation. An exception is reported and returns false.
        /// </summary>
        private bool ValidRequest()
        {
            try
            {
                // check for no value
                if (!chkResetToNothing.Checked)
                {
                    // get the value
                    object val = this.GetValue();
                    string useVal = MesaUtilsBase.ParseString(val, false);
                    if (!string.IsNullOrEmpty(useVal))
                    {
                        // ok
                        return true;
                    }
                }

                // set values to empty
                DialogResult result = MesaUtilities.MesaUtils.ShowMsgBoxQuestionYesNo(
                    "Are you sure you want to set this item to a blank value");
                return (result == System.Windows.Forms.DialogResult.Yes);
            }
            catch (Exception ex)
            {
                string method = String.Format("{0} {1}", "GlobalReplace", "ValidRequest");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
            return false;
        }

        /// <summary>
        /// Gives DBNull.Value when the reset box is checked, and otherwise the raw value of the
        /// table row for FieldId.
        /// </summary>
        private object GetValue()
        {
            object val = null;

            // check for clearing values
            if (!chkResetToNothing.Checked)
            {
                val = this.tableLayout.GetValue(this.FieldId);
            }
            else
            {
                val = DBNull.Value;
            }

            return val;
        }

        private void ExecuteReplaceAsync()
        {
            try
            {
                // check for correct request
                if (ValidRequest() && this._itemType > 0)
                {
                    // The worker is created and wired only once. Later clicks reuse it, so the
                    // handlers are not subscribed a second time.
                    if (this._worker == null)
                    {
                        this._worker = new System.ComponentModel.BackgroundWorker();
                        this._worker.WorkerReportsProgress = true;
                        this._worker.WorkerSupportsCancellation = true;
                        this._worker.RunWorkerCompleted +=
                            new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
                        this._worker.ProgressChanged +=
                            new ProgressChangedEventHandler(_worker_ProgressChanged);
                        this._worker.DoWork +=
                            new DoWorkEventHandler(_worker_DoWork);
                    }

                    // check for still working
                    if (!this.IsWorking)
                    {
                        // execute as async
                        object useObj = GetValue();
                        this._worker.RunWorkerAsync(useObj);
                    }
                }
            }
            catch (Exception ex)
            {
                string method = String.Format("{0} {1}", "GlobalReplace", "ExecuteReplaceAsync");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
            }
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ExecuteReplace(e.Argument);
            // Copying CancellationPending into e.Cancel is what makes RunWorkerCompleted see
            // Cancelled after ExecuteReplace returns early.
            e.Cancel = _worker.CancellationPending;
        }

        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread when the worker was started from it. UserState is the message
            // built in ReportProgress.
            string message = MesaUtilsBase.ParseString(e.UserState, false);
            UpdateProgress(e.ProgressPercentage, message);
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // reset the buttons
                this.EnableButtons();

                // check for error
                if (e.Error != null)
                {
                    string method = String.Format("{0} {1}", "GlobalReplace", "_worker_RunWorkerCompleted");
                    AddinExceptionHandler.HandleException(e.Error, false, true, Guid.Empty, method);
                }
                else if (e.Cancelled)
                {
                    // show the number of updated rows
                    string sVal = string.Format("CANCELLED: {0:N0} of {1:N0} items updated", _curIndex + 1, _selectedObjects.Count);
                    UpdateProgress(-1, sVal);
                }
                else
                {
                    // close it
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            finally
            {
                // reset the progress bar
                UpdateProgress(-1, string.Empty);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Each cancellation check returns before the next call to
        /// SetFieldValues, so batches already sent stay applied.
        /// </summary>
        private void ExecuteReplace(object val)
        {
            StringBuilder items = new StringBuilder();
            int count = _selectedObjects.Count;

            this.ReportProgress(0, count);

            // validate
            if (this._objectType > 0 && this._itemType > 0)
            {
                NameGuidType selObject = null;

                try
                {
                    for (this._curIndex = 0; this._curIndex < count; this._curIndex++)
                    {
                        // check the worker
                        if (this._worker.CancellationPending)
                            return;

                        // set object
                        selObject = this._selectedObjects[this._curIndex];

                        // check for a valid id
                        if (selObject != null
                            && selObject.GuidId != Guid.Empty)
                        {
                            // Objects that are null or have an empty GUID are skipped without
                            // breaking the comma list.
                            if (items.Length > 0)
                                items.Append(",");

                            items.Append(selObject.GuidId);
                        }

                        // send the ids in batches
                        if (items.Length >= 7900)
                        {
                            // check the worker
                            if (this._worker.CancellationPending)
                                return;

                            // set the value
                            _mesaApiUi.SetFieldValues(
                                items.ToString(), this._objectType, this._parentItemType, this._itemType, val);
                            // Clearing the builder starts the next batch. Progress is reported
                            // only after a batch is sent.
                            items.Length = 0;
                            this.ReportProgress(_curIndex, count);
                        }
                    }

                    // Sends the remainder that never reached the threshold. With fewer ids than
                    // one batch, this is the only call.
                    if (items.Length > 0)
                    {
                        // check the worker
                        if (this._worker.CancellationPending)
                            return;

                        // set the last values
                        _mesaApiUi.SetFieldValues(
                            items.ToString(), this._objectType, this._parentItemType, this._itemType, val);
                    }
                }
                catch (Exception ex)
                {
                    string method = String.Format("{0} {1}", "GlobalReplace", "ExecuteReplace");
                    AddinExceptionHandler.HandleException(ex, true, Guid.Empty, method);
                }
            }
            else
            {
                throw new ArgumentException("Unable to determine the field to update");
            }

            // Reports the final position after the loop leaves _curIndex equal to count, which
            // shows as 100%.
            this.ReportProgress(_curIndex, count);
        }

        private void ReportProgress(int curIndex, int maxRecords)
        {
            if (_worker != null)
            {
                // An index of zero means the start. It reports 0% with the opening message instead
                // of a count.
                if (curIndex == 0)
                {
                    _worker.ReportProgress(0, "Setting field values");
                }
                else
                {
                    // pad the index
                    curIndex++;

                    // report the number of updated rows
                    if (curIndex < maxRecords)
                    {
                        // calculate the percent complete
                        int percent = MesaUtilsBase.GetPercent((long)curIndex, (long)maxRecords);
                        string msg = string.Format("{0:N0} of {1:N0} items updated", curIndex, maxRecords);
                        _worker.ReportProgress(percent, msg);
                    }
                    else
                    {
                        // An index at or past the last record reports 100 with the completion
                        // message.
                        _worker.ReportProgress(100, "All items have been updated");
                    }
                }
            }
        }

        private void UpdateProgress(int percentComplete, string message)
        {
            // check for a message
            if (!string.IsNullOrEmpty(message))
            {
                this.lblStatus.Visible = true;
                this.lblStatus.Text = message;
            }

            // don't set the max/min values
            if (percentComplete > progress.Minimum)
            {
                // don't set above max
                if (percentComplete > progress.Maximum)
                    percentComplete = progress.Maximum;

                progress.Value = percentComplete;
            }

            // update the visible image
            this.picFlower.Visible = this.IsWorking;
        }
        
        private void EnableButtons()
        {
            // OK stays disabled only while a run is active. Cancel is always re-enabled, having
            // been disabled by its own click.
            this.ultrabtnOK.Enabled = !this.IsWorking;
            this.ultrabtnCancel.Enabled = true;
        }

        private void ultrabtnCancel_Click(object sender, EventArgs e)
        {
            this.ultrabtnCancel.Enabled = false;
            // While running, Cancel only requests a stop. The dialog stays open until
            // RunWorkerCompleted shows the cancelled count.
            if (this.IsWorking)
            {
                this.UpdateProgress(-1, "CANCELLING...");
                this._worker.CancelAsync();
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        #endregion event(s)

        #region operating overrides

        /// <summary>
        /// Disposes the designer container and then the form. The worker is never added to that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion operating overrides

        #region implementation

        #region component designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            this.cboItemType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
            this.progress = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.chkResetToNothing = new System.Windows.Forms.CheckBox();
            this.lblStatus = new Infragistics.Win.Misc.UltraLabel();
            this.picFlower = new System.Windows.Forms.PictureBox();
            this.tableLayout = new MesaUI.CBTableLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboItemType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFlower)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabel8
            // 
            appearance2.AlphaLevel = ((short)(60));
            appearance2.BackColor = System.Drawing.SystemColors.Control;
            appearance2.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
            appearance2.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance2.ForegroundAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance2.TextHAlignAsString = "Left";
            appearance2.TextVAlignAsString = "Middle";
            this.ultraLabel8.Appearance = appearance2;
            this.ultraLabel8.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel8.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel8.Name = "ultraLabel8";
            this.ultraLabel8.Size = new System.Drawing.Size(131, 21);
            this.ultraLabel8.TabIndex = 0;
            this.ultraLabel8.Text = "Select field to change:";
            // 
            // cboItemType
            // 
            this.cboItemType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboItemType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            this.cboItemType.Location = new System.Drawing.Point(149, 12);
            this.cboItemType.Name = "cboItemType";
            this.cboItemType.Size = new System.Drawing.Size(206, 21);
            this.cboItemType.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
            this.cboItemType.TabIndex = 1;
            this.cboItemType.ValueChanged += new System.EventHandler(this.cboItemType_ValueChanged);
            // 
            // ultrabtnCancel
            // 
            this.ultrabtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnCancel.Location = new System.Drawing.Point(280, 152);
            this.ultrabtnCancel.Name = "ultrabtnCancel";
            this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnCancel.TabIndex = 7;
            this.ultrabtnCancel.Text = "&Cancel";
            this.ultrabtnCancel.Click += new System.EventHandler(this.ultrabtnCancel_Click);
            // 
            // ultrabtnOK
            // 
            this.ultrabtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnOK.Location = new System.Drawing.Point(199, 152);
            this.ultrabtnOK.Name = "ultrabtnOK";
            this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnOK.TabIndex = 6;
            this.ultrabtnOK.Text = "&OK";
            this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
            // 
            // progress
            // 
            this.progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progress.Location = new System.Drawing.Point(12, 95);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(343, 23);
            this.progress.TabIndex = 4;
            this.progress.Text = "[Percent]";
            // 
            // chkResetToNothing
            // 
            this.chkResetToNothing.AutoSize = true;
            this.chkResetToNothing.Location = new System.Drawing.Point(149, 72);
            this.chkResetToNothing.Name = "chkResetToNothing";
            this.chkResetToNothing.Size = new System.Drawing.Size(138, 17);
            this.chkResetToNothing.TabIndex = 3;
            this.chkResetToNothing.Text = "Reset this field to empty";
            this.chkResetToNothing.UseVisualStyleBackColor = true;
            this.chkResetToNothing.CheckedChanged += new System.EventHandler(this.chkResetToNothing_CheckedChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance4.TextVAlignAsString = "Middle";
            this.lblStatus.Appearance = appearance4;
            this.lblStatus.Location = new System.Drawing.Point(34, 124);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(321, 16);
            this.lblStatus.TabIndex = 5;
            this.lblStatus.Text = "Setting field values";
            this.lblStatus.Visible = false;
            // 
            // picFlower
            // 
            this.picFlower.Image = global::MesaUI.Properties.Resources.flower;
            this.picFlower.Location = new System.Drawing.Point(12, 124);
            this.picFlower.Name = "picFlower";
            this.picFlower.Size = new System.Drawing.Size(16, 16);
            this.picFlower.TabIndex = 8;
            this.picFlower.TabStop = false;
            this.picFlower.Visible = false;
            // 
            // tableLayout
            // 
            this.tableLayout.AlternateRowBackColor = false;
            this.tableLayout.AutoScroll = true;
            this.tableLayout.BackColor = System.Drawing.Color.Transparent;
            this.tableLayout.Border = false;
            this.tableLayout.Caption = "";
            this.tableLayout.CellPadding = 0;
            this.tableLayout.CellSpacing = 0;
            this.tableLayout.Closing = false;
            this.tableLayout.Controller = null;
            this.tableLayout.DataChanged = false;
            this.tableLayout.DesignedForObjectType = 0;
            this.tableLayout.DesignerName = "";
            this.tableLayout.FormDataHolderId = 0;
            this.tableLayout.FormDataId = 0;
            this.tableLayout.Location = new System.Drawing.Point(12, 39);
            this.tableLayout.ManualUpdates = false;
            this.tableLayout.MoreFieldValues = null;
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.PagerControl = false;
            this.tableLayout.PrimarySubType = 0;
            this.tableLayout.QuickNew = null;
            this.tableLayout.RowBackColor = System.Drawing.Color.Transparent;
            this.tableLayout.RowBackColor2 = System.Drawing.Color.Transparent;
            this.tableLayout.Size = new System.Drawing.Size(343, 27);
            this.tableLayout.SubType = 0;
            this.tableLayout.TabIndex = 2;
            this.tableLayout.WatchingObjectType = 0;
            // 
            // GlobalReplace
            // 
            this.AcceptButton = this.ultrabtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(367, 187);
            this.Controls.Add(this.picFlower);
            this.Controls.Add(this.tableLayout);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progress);
            this.Controls.Add(this.ultrabtnCancel);
            this.Controls.Add(this.ultrabtnOK);
            this.Controls.Add(this.ultraLabel8);
            this.Controls.Add(this.cboItemType);
            this.Controls.Add(this.chkResetToNothing);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(306, 213);
            this.Name = "GlobalReplace";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Replace Fields";
            this.Load += new System.EventHandler(this.GlobalReplace_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cboItemType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picFlower)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
     
        #endregion component designer generated code

        #region field(s)
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cboItemType;
        private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
        private Infragistics.Win.Misc.UltraButton ultrabtnOK;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progress;
        private CheckBox chkResetToNothing;
        private Infragistics.Win.Misc.UltraLabel lblStatus;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Hosts the single input row for the chosen field. It is disabled while the reset box is
        /// checked.
        /// </summary>
        private MesaUI.CBTableLayout tableLayout;
        private PictureBox picFlower;

        #endregion field(s)

        #endregion implementation
    }
}
