/*
 * Drives the import wizard's pages from duplicate-checking options through saving and loading
 * settings, data validation and the import run itself. The form's shared fields (object, link and
 * added-field lists, duplicate settings, import type) are bundled into an ImportSettingsFile by
 * GetSettingsFile and turned into a MappingObject, which both the validation worker and the import
 * worker take as their argument. Validation and import each run on a BackgroundWorker while a
 * timer polls server status; the status handlers re-arm the timers only while the worker is busy.
 * A finished import applies schema changes, then offers duplicate checking and recalculates
 * formulas, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.FormattedLinkLabel;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Infralution.Controls.VirtualTree;
using Mesa.CBImportWizard.Properties;

using MesaUtilities;

namespace Mesa.CBImportWizard {
    /// <summary>
    /// Contains the logic for each of the pages in the import wizard.
    /// </summary>
    public partial class CBImportWizard : System.Windows.Forms.Form {

        /// <summary>
        /// Determine if there are checked nodes in the specified node collection, recursively.
        /// </summary>
        /// <param name="nodeList"></param>
        private bool HasCheckedNode( Infragistics.Win.UltraWinTree.TreeNodesCollection nodeList ) {
            // Searches depth first and returns as soon as any checked node is found at any level;
            // nodes in the Indeterminate state do not count, and an empty collection yields false.
            bool result = false;
            UltraTreeNode node = null;
            for (int i = 0; i < nodeList.Count; ++i) {
                node = nodeList[i];
                if (node.CheckedState == System.Windows.Forms.CheckState.Checked) {
                    result = true;
                    break;
                }
                // A parent that is not itself checked may still have checked descendants, so its
                // children are searched before moving on to the next sibling.
                if (node.Nodes.Count > 0) {
                    result = HasCheckedNode(node.Nodes);
                    if (result) {
                        break;
                    }
                }
            }
            return result;
        }

        #region Duplicate Checing page methods

        private void chkFindDuplicates_CheckedChanged(object sender, System.EventArgs e) {
            //-----------------------------------------------------------------------------
            // If the duplicate checking check box is toggled then we need to show or
            // hide the options available to the user.
            //-----------------------------------------------------------------------------
            pnlDupeCheckingOptions.Enabled = chkFindDuplicates.Checked;
            // The combo value is parsed into a merge setting with DoNotMerge passed as the
            // fallback.
            MesaUtilities.ImportMergeSettings settings = MesaUtilities.MesaUtils.ParseEnumerator(cboImportOptions.Value, MesaUtilities.ImportMergeSettings.DoNotMerge);
            // Only enable this option if we are importing existing records or we are importing all records.
            chkDupesAllowBlanks.Enabled = (settings == MesaUtilities.ImportMergeSettings.All || settings == MesaUtilities.ImportMergeSettings.ExistingItemsOnly);
            FillMergeDescription();

            EnableNavButtons();
        }

        private void FillMergeDescription() {
            // With duplicate finding off the setting stays DoNotMerge, which matches no case below
            // and so clears the description label.
            MesaUtilities.ImportMergeSettings settings = MesaUtilities.ImportMergeSettings.DoNotMerge;
            if (chkFindDuplicates.Checked) {
                settings = MesaUtilities.MesaUtils.ParseEnumerator(cboImportOptions.Value, MesaUtilities.ImportMergeSettings.DoNotMerge);
            }
            switch (settings) {
                case MesaUtilities.ImportMergeSettings.All:
                    lblMergeDescription.Text = Mesa.CBImportWizard.Properties.Resources.S_ImportAllRecords;
                    break;
                case MesaUtilities.ImportMergeSettings.ExistingItemsOnly:
                    lblMergeDescription.Text = Mesa.CBImportWizard.Properties.Resources.S_ImportExistingOnly;
                    break;
                case MesaUtilities.ImportMergeSettings.NewItemsOnly:
                    lblMergeDescription.Text = Mesa.CBImportWizard.Properties.Resources.S_ImportNewOnly;
                    break;
                case MesaUtilities.ImportMergeSettings.PreMerge_ImportNewItemsOnly:
                    lblMergeDescription.Text = Mesa.CBImportWizard.Properties.Resources.S_PreMergeImportNewOnly;
                    break;
                default:
                    lblMergeDescription.Text = string.Empty;
                    break;
            }
        }

        private void tvDuplicateFields_AfterCheck(object sender, Infragistics.Win.UltraWinTree.NodeEventArgs e) {
            // Setting CheckedState on other nodes below raises AfterCheck again; the flag makes
            // those nested calls return at once so only the node the user clicked drives
            // propagation.
            if (!supressEvents) {
                supressEvents = true;
                // Indeterminate is only ever set by this handler on a parent, so such a change is
                // not propagated further.
                if (e.TreeNode.CheckedState != System.Windows.Forms.CheckState.Indeterminate) {
                    System.Windows.Forms.CheckState newState = e.TreeNode.CheckedState;
                    if (e.TreeNode.Parent != null) {
                        // For a child node the parent takes the shared state of all its siblings,
                        // or Indeterminate if any differ; for example, checking one of three
                        // children while the other two stay unchecked sets the parent to
                        // Indeterminate, and checking the third makes it Checked.
                        for (int i = 0; i < e.TreeNode.Parent.Nodes.Count; i++) {
                            if (e.TreeNode.Parent.Nodes[i].CheckedState != newState) {
                                newState = System.Windows.Forms.CheckState.Indeterminate;
                                break;
                            }
                        }
                        // Propagation goes one level up only; a grandparent is not updated.
                        e.TreeNode.Parent.CheckedState = newState;
                    } else {
                        // A top-level node pushes its new state down to each direct child.
                        for (int i = 0; i < e.TreeNode.Nodes.Count; i++) {
                            e.TreeNode.Nodes[i].CheckedState = newState;
                        }
                    }
                }
                supressEvents = false;
                // Runs after the flag is cleared, so navigation reflects the final checked states.
                EnableNavButtons();
            }
        }

        private void MoveToNextDuplicateItem() {
            // Options are saved before the selection moves so the settings of the item being left
            // are stored first.
            SaveDuplicateCheckingOptions();
            if (cboDuplicateItems.Items.Count > 1) {
                // The index is clamped to the last item; from SelectedIndex -1 this moves to 0.
                // With one item or none, nothing changes.
                int index = cboDuplicateItems.SelectedIndex + 1;
                if (index >= cboDuplicateItems.Items.Count) {
                    index = cboDuplicateItems.Items.Count - 1;
                }
                cboDuplicateItems.SelectedIndex = index;
            }
        }

        private void MoveToPreviousDuplicateItem() {
            SaveDuplicateCheckingOptions();
            if (cboDuplicateItems.Items.Count > 1) {
                // Clamped at 0, so moving back from the first item keeps it selected.
                int index = cboDuplicateItems.SelectedIndex - 1;
                if (index < 0) {
                    index = 0;
                }
                cboDuplicateItems.SelectedIndex = index;
            }
        }

        private void BeforeLeaveDuplicateChecking() {
            SaveDuplicateCheckingOptions();
        }

        #endregion

        #region Settings File page methods

        private void btnSave_Click(object sender, System.EventArgs e) {
            SettingsFileSave();
        }

        private void SettingsFileSave() {
            SettingsFileSave(importSettingsFileId);
        }

        private void SettingsFileSaveAs() {
            SettingsFileSave(Guid.Empty);
        }

        /// <summary>
        /// An empty id means "save as": the user is asked for name, description and visibility, and
        /// cancelling returns without saving anything; any other id is written onto the file so the
        /// existing saved settings are overwritten.
        /// </summary>
        private void SettingsFileSave(Guid mappingId) {
            try {
                ImportSettingsFile settingsFile = GetSettingsFile();
                if (mappingId == Guid.Empty) {
                    SaveSettingsFileDialog saveForm = new SaveSettingsFileDialog();
                    if (saveForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                        settingsFile.Name = saveForm.SettingsName;
                        settingsFile.Description = saveForm.Settings_Description;
                        settingsFile.IsPublic = saveForm.SettingsPublic;
                    } else {
                        return;
                    }
                } else {
                    settingsFile.Id = mappingId;
                }
                // The id returned by the API becomes the current settings id, so a later plain
                // Save overwrites this record instead of prompting again.
                importSettingsFileId = mesaApiUI.ImportSaveSettings(settingsFile);
                // After saving, the page switches to the load option and shows the saved settings,
                // with the id kept in the text box's Tag.
                rdoSettingsFileLoad.Checked = true;
                ultraTxtSettingsFile.Tag = importSettingsFileId;
                // On an overwrite the name is not set above, so the text box keeps its current
                // text.
                if (!string.IsNullOrEmpty(settingsFile.Name)) {
                    ultraTxtSettingsFile.Text = settingsFile.Name;
                }
            } catch (Exception ex) {
                // Failures are routed to the shared exception handler instead of propagating to
                // the button click.
                CustomExceptionHandler.HandleException(ex, false, true);
            }
        }

        /// <summary>
        /// Builds a settings file from the form's current state; SettingsFileSave and
        /// CreateMappingObject both depend on it, so anything that must be saved or imported has to
        /// be gathered here.
        /// </summary>
        private ImportSettingsFile GetSettingsFile() {
            ImportSettingsFile settingsFile = new ImportSettingsFile();
            // Save current duplicate checking options.
            SaveDuplicateCheckingOptions();

            // Top level objects, full object list, link list
            settingsFile.TopLevelObjects = topLevelObjectList;
            settingsFile.FullObjectList = objectList;
            settingsFile.LinkList = linkList;
            // Added Fields
            settingsFile.AddedFieldsDictionary = addedFields;
            // Type of Import
            settingsFile.TypeOfImport = selectedImportType;
            // Duplicate Checking
            settingsFile.DuplicateCheckingSettings = duplicateSettings;

            return settingsFile;
        }

        /// <summary>
        /// Load Settings File button clicked
        /// </summary>
        private void ButtonLoadSettingsFileClick(object sender, System.EventArgs e) {
            SettingsFileLoad();
        }

        /// <summary>
        /// Prompts the user to load a predefined settings file.
        /// </summary>
        private ImportSettingsFile SettingsFileLoad() {
            return SettingsFileLoad(Guid.Empty);
        }

        /// <summary>
        /// With an empty id the user picks settings from a dialog; if that also yields an empty id
        /// nothing is loaded and null is returned.
        /// </summary>
        private ImportSettingsFile SettingsFileLoad(Guid mappingId) {
            ImportSettingsFile settingsFile = null;

            try {
                if (mappingId == Guid.Empty) {
                    mappingId = SettingsFileShowDialog();
                }
                if (mappingId != Guid.Empty) {
                    // Loading is tied to the current data file and database name, and the result
                    // is applied to the form immediately.
                    settingsFile = mesaApiUI.ImportLoadSettings(mappingId, importDataFileId, _databaseName);
                    SettingsFileLoad(settingsFile);
                }
            } catch (Exception ex) {
                // On failure the error is reported and the return value may still be null.
                CustomExceptionHandler.HandleException(ex, false, true);
            }
            return settingsFile;
        }

        /// <summary>
        /// Clears all mapping state first, then adopts the lists from the settings file; a null
        /// file leaves the wizard with empty mappings and an empty id.
        /// </summary>
        private void SettingsFileLoad(ImportSettingsFile settingsFile) {

            // Reset Everything
            objectList.Clear();
            topLevelObjectList.Clear();
            linkList.Clear();
            addedFields.Clear();

            // The mapping tree's own data source list is cleared too, and the rows refreshed, so
            // no stale rows remain before the new objects are loaded.
            if (tvMapping.DataSource is List_FieldMaps) {
                (tvMapping.DataSource as List_FieldMaps).Clear();
            }
            nextObjectNumber = 0;
            tvMapping.UpdateRows();
            UpdateItemRows();

            if (settingsFile != null) {
                // Remember Id
                tvItems.Tag = settingsFile.Id;
                importSettingsFileId = settingsFile.Id;
                // Top level objects, full object list, link list
                topLevelObjectList = settingsFile.TopLevelObjects;
                objectList = settingsFile.FullObjectList;
                linkList = settingsFile.LinkList;
                // Added Fields
                addedFields = settingsFile.AddedFieldsDictionary;
                // Duplicate Checking
                duplicateSettings = settingsFile.DuplicateCheckingSettings;

                // New objects are numbered after the highest one in the file, so numbers already
                // used by loaded objects and links are not reused; a highest number of 7 makes the
                // next object 8.
                nextObjectNumber = settingsFile.HighestObjectNumber;
                nextObjectNumber++;

                // The file may carry null collections; these three are replaced by empty ones so
                // later code can add to them.
                if (addedFields == null) {
                    addedFields = new Dictionary<int, List_FieldMaps>();
                }
                if (topLevelObjectList == null) {
                    topLevelObjectList = new List<int>();
                }
                if (objectList == null) {
                    objectList = new List<ImportObjectNew>();
                }
            } else {
                tvItems.Tag = Guid.Empty;
            }
            // Both pages are rebuilt only after the fields above are set, because they read the
            // loaded lists and duplicate settings.
            LoadImportObjects();
            LoadDuplicateCheckingPage();
        }

        /// <summary>
        /// Converts the current settings into the mapping object used by validation and import,
        /// passing the form's table list to the conversion.
        /// </summary>
        private MappingObject CreateMappingObject() {
            ImportSettingsFile settingsFile = GetSettingsFile();
            if (settingsFile != null) {
                return settingsFile.ConvertToMappingObject(tableList);
            }
            return null;
        }

        #endregion

        #region Data Validation Tab methods

        private void timerGetStatus_Tick(object sender, EventArgs e) {
            // The timer is stopped before each status request; UpdateDataValidationStatus restarts
            // it only while validation is still running, so polling stops once the worker is done.
            timerGetStatus.Stop();
            GetProcessStatusAsynch();
        }

        private void OnDataValidationLoaded() {
            BeginDataValidationAsync();
        }

        private void BeginDataValidationAsync() {
            // Previous results and the ignore option are reset so an old validation cannot be
            // carried into the new run.
            _dataErrors = null;
            chkIgnoreDataValidation.Visible = false;
            chkIgnoreDataValidation.Checked = false;
            dataValidation.Rows.Clear();

            // The worker and its handlers are created once and reused, so the handlers are
            // attached only a single time.
            if (_dataValidationWorker == null) {
                _dataValidationWorker = new System.ComponentModel.BackgroundWorker();
                _dataValidationWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(_dataValidationWorker_DoWork);
                _dataValidationWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_dataValidationWorker_RunWorkerCompleted);
            }
            // A run already in progress is left alone; only an idle worker is started with a fresh
            // mapping and the status timer.
            if (!_dataValidationWorker.IsBusy) {
                lblDataValidationStatus.Text = "";
                progDataValidation.Value = 0;
                // The mapping is built here on the UI thread and passed as the worker argument, so
                // DoWork only reads that argument, the API object and the data file id.
                MappingObject mapping = CreateMappingObject();
                _dataValidationWorker.RunWorkerAsync(mapping);
                timerGetStatus.Start();
            }
            EnableNavButtons();
        }

        private void _dataValidationWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            MappingObject mapping = e.Argument as MappingObject;
            e.Result = mesaApiUI.ValidateImportData(mapping, importDataFileId);
        }

        private void _dataValidationWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            // The result is read only when no error occurred. After a failure, _dataErrors stays
            // null, so the page would not block the user on errors.
            _dataErrors = e.Error == null ? e.Result as List<ImportDataError> : null;
            // Stopping the timer here ends polling even if a status reply is still pending.
            timerGetStatus.Stop();
            progDataValidation.Value = 100;
            ClearProcess();
            if (e.Error != null) {
                CustomExceptionHandler.HandleException(e.Error, false, true);
            } else {
                LoadDataValidationSummary();
            }
        }

        private void LoadDataValidationSummary() {
            // The ignore option only appears when there are errors, and its visibility then
            // decides which summary is shown below.
            chkIgnoreDataValidation.Visible = (_dataErrors != null && _dataErrors.Count > 0);
            lblDataValidationStatus.Text = "Validation Complete";
            dataValidation.Rows.Clear();
            UltraDataRow row;
            if (chkIgnoreDataValidation.Visible) {
                int i = 0;
                for (; i < _dataErrors.Count; i++) {
                    ImportDataError error = _dataErrors[i];
                    // Only Date and YesNo errors get a row; each row keeps its error in Tag so the
                    // Details link can find it.
                    if (error.ErrorType == ImportDataErrorType.Date || error.ErrorType == ImportDataErrorType.YesNo) {
                        row = dataValidation.Rows.Add();
                        row["valid"] = Properties.Resources.close_b_16;
                        row["Details"] = "Details";
                        row.Tag = error;
                        string dataType = "";
                        switch (error.ErrorType) {
                            case ImportDataErrorType.Date:
                                dataType = "date";
                                break;
                            case ImportDataErrorType.YesNo:
                                dataType = "YesNo";
                                break;
                        }
                        string summary;
                        // Summary choice order: a static-field error first, then all rows of the
                        // data, then one row, then many; for example 3 bad rows out of 500 gives
                        // "3 rows for the column ... have an invalid date format."
                        if (error.StaticField != null) {
                            summary = string.Format("The date value specified for {0} is in an invalid format.", error.StaticField.DisplayName);
                        } else if (error.RecordIDs.Count == navActualData.Count) {
                            summary = string.Format("All rows for the column \"{0}\" have an invalid {1} format.", error.ColumnName, dataType);
                        } else if (error.RecordIDs.Count == 1) {
                            summary = string.Format("{1:N0} row for the column \"{0}\" has an invalid {2} format.", error.ColumnName, error.RecordIDs.Count, dataType);
                        } else {
                            summary = string.Format("{1:N0} rows for the column \"{0}\" have an invalid {2} format.", error.ColumnName, error.RecordIDs.Count, dataType);
                        }
                        row["Summary"] = summary;
                    }
                }
                gridDataValidation.DisplayLayout.Bands[0].Columns["Details"].Hidden = false;
            } else {
                // Without errors a single success row is shown and the Details link column is
                // hidden.
                row = dataValidation.Rows.Add();
                row["valid"] = Properties.Resources.ok_16;
                row["Summary"] = "Your import data has been validated.  Press \"Import\" to begin.";
                gridDataValidation.DisplayLayout.Bands[0].Columns["Details"].Hidden = true;
            }
            EnableNavButtons();
        }

        private bool ValidateDataValidationPage(bool showMessage) {
            // A worker that was never created also counts as not finished, and Back is disabled
            // meanwhile so the user cannot leave mid-run.
            if (_dataValidationWorker == null || _dataValidationWorker.IsBusy) {
                ultraBtnBack.Enabled = false;
                if (showMessage) {
                    MesaUtilities.MesaUtils.ShowErrMsg("Please wait for the data validation to be completed.");
                }
                return false;
            } else if (_dataErrors != null && _dataErrors.Count > 0 && !chkIgnoreDataValidation.Checked) {
                if (showMessage) {
                    MesaUtilities.MesaUtils.ShowErrMsg("Please fix the errors in your import data and restart the import, or check \"Ignore All\" to continue.");
                }
                return false;
            }

            return true;
        }

        private void UpdateDataValidationStatus(int percentComplete, DataSet dsStatus) {
            // Values outside 0 to 100 are not passed to the progress bar.
            if (percentComplete >= 0 && percentComplete <= 100) {
                progDataValidation.Value = percentComplete;
            }
            string message = string.Empty;
            if (MesaUtils.DSHasTableAndRowCount(dsStatus, 0, 0)) {
                DataTable table = dsStatus.Tables[0];
                // Rows are scanned from the end, so the label shows the last non-empty message in
                // the status table; an empty result leaves the current label text in place.
                for (int i = table.Rows.Count - 1; i >= 0; i--) {
                    message = MesaUtils.ParseString(table.Rows[i]["message"]);
                    if (!string.IsNullOrEmpty(message)) {
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(message)) {
                lblDataValidationStatus.Text = message;
            }
            // Re-arms polling only while validation is still running; see timerGetStatus_Tick.
            if (_dataValidationWorker != null && _dataValidationWorker.IsBusy) {
                timerGetStatus.Start();
            }
        }

        private void gridDataValidation_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e) {
            // The Details link editor gets the click handler attached here when the layout is
            // initialised.
            FormattedLinkEditor linkEidtor = e.Layout.Bands[0].Columns["Details"].Editor as FormattedLinkEditor;
            if (linkEidtor != null) {
                linkEidtor.LinkClicked += new Infragistics.Win.FormattedLinkLabel.LinkClickedEventHandler(OnDataErrorDetailsClicked);
            }
        }

        private void OnDataErrorDetailsClicked(object sender, Infragistics.Win.FormattedLinkLabel.LinkClickedEventArgs e) {
            // Cancels the link's default navigation; the click only opens the error details.
            e.OpenLink = false;
            UltraGridCell cell = e.Context as Infragistics.Win.UltraWinGrid.UltraGridCell;
            if (cell != null) {
                // The grid row index is used directly as the index into the data source rows, and
                // is checked against their count first.
                int rowIndex = cell.Row.Index;
                if (rowIndex < dataValidation.Rows.Count) {
                    ImportDataError error = dataValidation.Rows[rowIndex].Tag as ImportDataError;
                    if (error != null) {
                        ShowErrorDetails(error, navActualData.Count);
                    }
                }
            }
        }

        private void ShowErrorDetails(ImportDataError error, int rowCount) {
            string details = string.Empty;
            // Picks the text by how many records failed: all rows when the count equals the total
            // row count, the single row number, or a list of ranges.
            if (rowCount == error.RecordIDs.Count) {
                details = string.Format("All rows for column \"{0}\" have an invalid date format.", error.ColumnName);
            } else if (error.RecordIDs.Count == 1) {
                details = string.Format("Row {0:N0} for column \"{1}\" has an invalid date format.", error.RecordIDs[0], error.ColumnName);
            } else {
                int start = 0;
                int end = -1;
                StringBuilder rows = new StringBuilder();
                // Builds "a-b; c" pieces, taking the index returned by GetLastIndexInRange as the
                // last entry of the current range and resuming after it; for record ids 3,4,5,9
                // with ends 2 and 3 the text is "3-5; 9".
                while (start >= 0 && start < error.RecordIDs.Count) {
                    end = ImportDataError.GetLastIndexInRange(error, start);
                    if (rows.Length > 0) {
                        rows.AppendFormat("{0} ", ";");
                    }
                    if (end == start) {
                        rows.AppendFormat("{0:N0}", error.RecordIDs[start]);
                    } else {
                        rows.AppendFormat("{0:N0}-{1:N0}", error.RecordIDs[start], error.RecordIDs[end]);
                    }
                    // Once the list reaches 250 characters building stops and "; and more." is
                    // added, keeping the message box short.
                    if (rows.Length >= 250) {
                        break;
                    }
                    start = end + 1;
                }
                if (rows.Length >= 250) {
                    rows.AppendFormat("{0} and more.", ";");
                }
                details = string.Format("The following rows for column \"{0}\" have an invalid date format:{1}{2}", error.ColumnName, Environment.NewLine, rows);
            }
            MesaUtilities.MesaUtils.ShowInfoMsg(details);
        }

        private void chkIgnoreDataValidation_CheckedChanged(object sender, EventArgs e) {
            EnableNavButtons();
        }

        #endregion

        #region Start Import Tab methods

        private void BeginImport() {
            // The button becomes a cancel button and is disabled until the worker has actually
            // been started below.
            importComplete = false;
            btnStartImport.Text = "Cancel Import";
            btnStartImport.Enabled = false;
            // Nothing starts while the import worker is already running.
            if (importWorker != null && !importWorker.IsBusy) {
                if (sqlUploadWorker.IsBusy || prepareDataWorker.IsBusy) {
                    // Means other steps are being executed.
                    ReportProgress("Uploading to SQL", 0);
                    ReportProgress("&Uploading to SQL", 0);
                } else {
                    // Before starting, the status log, progress and process state are reset.
                    ClearProcess();
                    btnStartImport.Enabled = true;
                    importWorker.Committing = false;
                    txtStatus.Text = string.Empty;
                    SetProgressBar(0);
                    MappingObject mappingObject = CreateMappingObject();
                    // The validation errors travel with the mapping, so errors the user chose to
                    // ignore are known to the import.
                    mappingObject.InvalidData = _dataErrors;
                    timerGetImportStatus.Enabled = true;
                    // The wizard's Cancel button stays disabled for the whole run and is enabled
                    // again in RunWorkerCompleted.
                    ultraBtnCancel.Enabled = false;
                    importWorker.RunWorkerAsync(mappingObject);
                }
            }
        }

        /// <summary>
        /// The same button starts an import when the worker is idle and cancels it while busy.
        /// </summary>
        private void ButtonStartClick(object sender, EventArgs e) {
            if (importWorker != null) {
                if (importWorker.IsBusy) {
                    CancelImport();
                } else {
                    BeginImport();
                }
            }
        }

        private void CancelImport() {
            // Cancelling is refused during the commit phase and when a cancel is already pending;
            // otherwise the worker is flagged and the server process for this data file is told to
            // stop as well.
            if (importWorker != null && importWorker.IsBusy && !importWorker.CancellationPending && !importWorker.Committing) {
                btnStartImport.Enabled = false;
                btnStartImport.Text = "Cancelling...";
                // Refresh forces the "Cancelling..." text to paint before the cancel calls run.
                this.Refresh();
                importWorker.CancelAsync();
                mesaApiUI.CancelProcess(importDataFileId);
            }
        }

        private bool ValidateImport(bool showMessage) {
            bool isValid = false;
            // Back is only allowed while no import is running and none has finished; Next only
            // after completion.
            ultraBtnBack.Enabled = !importWorker.IsBusy && !importComplete;
            ultraBtnNext.Enabled = importComplete;

            if (importComplete) {
                isValid = true;
            } else if (showMessage) {
                MesaUtilities.MesaUtils.ShowInfoMsg("Import is not yet complete.");
            }

            return isValid;
        }

        /// <summary>
        /// Runs on the worker thread in two phases, prepare then commit; each is skipped if
        /// cancellation is already pending, and the tables they return are stored on the worker for
        /// RunWorkerCompleted to apply.
        /// </summary>
        private void DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            DataTable classesTable = null;
            DataTable fieldsTable = null;
            MappingObject mappingObject = e.Argument as MappingObject;
            if (mappingObject != null) {
                if (!importWorker.CancellationPending) {
                    importWorker.ReportProgress(1, "Starting Import");
                    importWorker.ReportProgress(1, "&Preparing Data");
                    // The import id returned by preparation is kept in a field, because commit,
                    // duplicate checking and formula recalculation below all use it.
                    importId = mesaApiUI.Import_Prepare(mappingObject, importDataFileId, _databaseName, out classesTable);
                    importWorker.ClassesTable = classesTable;
                    // Reporting a bool instead of a string makes WorkerProgressChanged fetch
                    // server status after preparation.
                    importWorker.ReportProgress(100, true);
                }
                if (!importWorker.CancellationPending) {
                    // Committing is set before the commit call so CancelImport and the start
                    // button refuse to cancel from this point on.
                    importWorker.Committing = true;
                    importWorker.ReportProgress(1, "&Committing Data");
                    mesaApiUI.Import_Commit(mappingObject, importDataFileId, importId, out fieldsTable);
                    importWorker.FieldsTable = fieldsTable;
                }

                // A cancel that arrives during commit still marks the run as cancelled, even
                // though the commit call has already returned.
                if (importWorker.CancellationPending) {
                    e.Cancel = true;
                }
            }
            // The mapping is returned as the result so RunWorkerCompleted can run duplicate
            // checking with the same settings.
            e.Result = mappingObject;
        }

        private void timerGetImportStatus_Tick(object sender, EventArgs e) {
            // Polling is paused during the status request and resumed only while the import worker
            // is busy.
            timerGetImportStatus.Enabled = false;
            GetProcessStatusAsynch();
            if (importWorker.IsBusy) {
                timerGetImportStatus.Enabled = true;
            }
        }

        private void WorkerProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            // String states go to the progress log; a bool state triggers a status fetch instead.
            if (e.UserState is string) {
                ReportProgress((string)e.UserState);
            } else if (e.UserState is bool) {
                GetProcessStatusAsynch();
            }
            SetProgressBar(e.ProgressPercentage);
            // The start/cancel button is usable only while no cancel is pending and the import is
            // not committing.
            btnStartImport.Enabled = !importWorker.CancellationPending && !importWorker.Committing;
            EnableNavButtons();
        }

        private void ReportProgress(string text) {
            if (!string.IsNullOrEmpty(text)) {
                // Text starting with "&" is a headline status and gets no timestamp; other text is
                // prefixed with the current time in long time format.
                if (!text.StartsWith("&")) {
                    text = string.Format("{0} - {1}", DateTime.Now.ToLongTimeString(), text);
                }
                ReportProgress(text, 0);
            }
        }

        private void ReportProgress(string text, int percentComplete) {
            if (!string.IsNullOrEmpty(text)) {
                // Headline text, without its "&", goes to the status label and resets the bar;
                // other text is put above the existing log, so the newest entries come first.
                if (text.StartsWith("&")) {
                    ultraLblImportProgress.Text = string.Format("Status: {0}", text.Substring(1));
                    SetProgressBar(0);
                } else {
                    txtStatus.Text = text + Environment.NewLine + txtStatus.Text;
                }
            }
            // A zero percentage leaves the bar as it is.
            if (percentComplete > 0) {
                SetProgressBar(percentComplete);
            }
            this.Refresh();
        }

        private void SetProgressBar(int value) {
            // Values above 100 are ignored; values up to 100 are passed to the bar and the form
            // repaints.
            if (value < 101) {
                progressBarUpload.Value = value;
                this.Refresh();
            }
        }

        private void UpdateImportStatus(int percentComplete, DataSet dsStatus) {
            StringBuilder statusUpdate = new StringBuilder();

            if (MesaUtilities.MesaUtils.DSHasTableAndRowCount(dsStatus, 0, 0)) {
                string message = string.Empty;
                DateTime date = DateTime.MinValue;
                DataRow row = null;
                // Rows are read from last to first and each non-empty message is stamped with its
                // own date, so the block lists the table's last rows first before ReportProgress
                // puts it above the log.
                for (int i = dsStatus.Tables[0].Rows.Count - 1; i >= 0; i--) {
                    row = dsStatus.Tables[0].Rows[i];
                    message = MesaUtilities.MesaUtils.ParseString(row["message"]);
                    if (!string.IsNullOrEmpty(message)) {
                        if (statusUpdate.Length > 0) {
                            statusUpdate.Append(Environment.NewLine);
                        }
                        date = MesaUtilities.MesaUtils.ParseDate(row["date"]);
                        statusUpdate.AppendFormat("{0} - {1}", date.ToLongTimeString(), message);
                    }
                }
            }
            ReportProgress(statusUpdate.ToString(), percentComplete);
        }

        private void RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            // Resets the buttons first, then shows the final process status before clearing the
            // process state.
            ultraBtnCancel.Enabled = true;
            btnStartImport.Text = "Start Import";
            btnStartImport.Enabled = false;

            ShowProcessStatus();
            ClearProcess();
            if (e.Error != null) {
                CustomExceptionHandler.HandleException(e.Error, false, true);

                // The headline shows ERROR and the log gets the exception message.
                ReportProgress("&ERROR");
                string errorMessage = string.Format("ERROR:  {0}", e.Error.Message);
                ReportProgress(errorMessage);
            } else if (e.Cancelled) {
                ReportProgress("&Import was cancelled.");
                ReportProgress("Import was cancelled.", 0);
            } else {
                // Only a successful run sets importComplete, which allows Next and keeps the start
                // button disabled afterwards.
                importComplete = true;
                try {
                    // Apply the temporary changes to the schema
                    if (importWorker != null) {
                        // Class and field changes collected by the worker are applied to the
                        // schema, and the matching object type or item list is reinitialised only
                        // when that table has rows.
                        if (importWorker.ClassesTable != null && importWorker.ClassesTable.Rows.Count > 0) {
                            mesaApiUI.Schema.ApplySchemaChanges(importWorker.ClassesTable, false);
                            mesaApiUI.Schema.InitMesaObjectSubTypes();
                        }
                        if (importWorker.FieldsTable != null && importWorker.FieldsTable.Rows.Count > 0) {
                            mesaApiUI.Schema.ApplySchemaChanges(importWorker.FieldsTable, false);
                            mesaApiUI.Schema.InitMesaItemList();
                        }
                    }
                    mesaApiUI.UserObjects.Reload();
                } catch {
                    // Doesn't really matter if it fails.
                }
                // Order matters here: duplicate checking may delete the imported data, and
                // formulas are recalculated afterwards for the same import.
                RunDuplicateChecking(e.Result as MappingObject);
                RecalculateFormulas();
                ReportProgress("&IMPORT COMPLETE");
                ReportProgress("IMPORT COMPLETE", 100);
            }
            btnStartImport.Enabled = !importComplete;
            EnableNavButtons();
        }

        /// <summary>
        /// Determine if Duplicate Checking was done, ask user if they want to perform it and then perform it.
        /// </summary>
        private void RunDuplicateChecking(MappingObject mappingObject) {
            // Steps through each duplicate setting of the mapping; the progress message is written
            // once, before the first setting that qualifies.
            if (mappingObject != null && mappingObject.DuplicateCheckingSettings.Count > 0) {
                DuplicateChecking data = null;
                bool startedDuplicateChecking = false;

                for (int i = 0; i < mappingObject.DuplicateCheckingSettings.Count; i++) {
                    data = mappingObject.DuplicateCheckingSettings[i];
                    // A setting qualifies only when it has an object type, duplicate fields and
                    // import fields, and is not the PreMerge_ImportNewItemsOnly option.
                    if (data != null && data.ObjectType > 0 && data.DuplicateFields.Count > 0 && data.ImportFields.Count > 0 && data.ImportMergeSettings != ImportMergeSettings.PreMerge_ImportNewItemsOnly) {
                        if (!startedDuplicateChecking) {
                            startedDuplicateChecking = true;
                            ReportProgress("&Checking for duplicates and existing items");
                            ReportProgress("Checking for duplicates and existing items", 0);
                        }
                        data.ImportId = importId;
                        using (MesaUI.DuplicatesWorkbench frm = new MesaUI.DuplicatesWorkbench(mesaApiUI, data)) {
                            frm.PromptWhenNotFound = true;
                            // On OK the settings returned by the workbench are used for the merge
                            // dialog; if the user chose to clear the import, its data is deleted
                            // and the remaining settings are skipped.
                            if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                                data = frm.DuplicateSettings;
                                MesaUI.PerformMerge mergeDialog = new MesaUI.PerformMerge(mesaApiUI, data);
                                mergeDialog.ShowDialog();
                            } else if (frm.ClearImport) {
                                mesaApiUI.ImportDeleteData(importId);
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void RecalculateFormulas() {
            ReportProgress("&Calculating formulas");
            ReportProgress("Calculating formulas", 0);
            // Formulas are recalculated without waiting; an empty id means there is nothing to
            // follow, otherwise a progress dialog is shown until it is closed.
            Guid id = this.mesaApiUI.RecalculateImportFormulasNoWait(ImportId, true);
            if (id != Guid.Empty) {
                using (FormulaProgress form = new FormulaProgress(mesaApiUI, id)) {
                    form.StartPosition = FormStartPosition.CenterParent;
                    form.ShowDialog(this);
                }
            }
        }

        #endregion

        private List<ImportObjectNew> GetLinkedObjects(ImportObjectNew importObject) {
            return GetLinkedObjects(importObject, -1);
        }

        private List<ImportObjectNew> GetLinkedObjects(int objectNumber) {
            return GetLinkedObjects(objectNumber, -1);
        }

        /// <summary>
        /// Returns null rather than an empty list when the object is null or has no links.
        /// </summary>
        private List<ImportObjectNew> GetLinkedObjects(ImportObjectNew importObject, int linkedItemType) {
            List<ImportObjectNew> linkedObjectsList = null;
            if (importObject != null) {
                linkedObjectsList = GetLinkedObjects(importObject.ObjectNumber, linkedItemType);
            }
            return linkedObjectsList;
        }

        /// <summary>
        /// A linkedItemType of zero or less means any type; results follow objectList order, and
        /// numbers with no matching object are simply left out.
        /// </summary>
        private List<ImportObjectNew> GetLinkedObjects(int objectNumber, int linkedItemType) {
            List<ImportObjectNew> linkedObjectsList = null;
            if (objectNumber >= 0) {
                List<int> linkedObjectNumbers = GetLinkedObjectNumbers(objectNumber);
                if (linkedObjectNumbers != null && linkedObjectNumbers.Count > 0) {
                    linkedObjectsList = new List<ImportObjectNew>(linkedObjectNumbers.Count);
                    ImportObjectNew importObect = null;
                    for (int i = 0; i < objectList.Count; i++) {
                        importObect = objectList[i];
                        if (linkedItemType <= 0 || importObect.ObjectType == linkedItemType) {
                            if (linkedObjectNumbers.Contains(importObect.ObjectNumber)) {
                                linkedObjectsList.Add(importObect);
                            }
                        }
                    }
                }
            }
            return linkedObjectsList;
        }

        /// <summary>
        /// Links are undirected, so a match on either end yields the other end; duplicates are
        /// dropped and null is returned when there are none. For object 1 with links (1,2), (3,1)
        /// and (1,2) the result is [2,3].
        /// </summary>
        private List<int> GetLinkedObjectNumbers(int objectNumber) {
            List<int> linkedObjectNumbers = null;
            if (objectNumber >= 0 && linkList != null && linkList.Count > 0) {
                int linkedObject = -1;
                SettingsLink link = null;
                for (int i = 0; i < linkList.Count; i++) {
                    link = linkList[i];
                    linkedObject = -1;
                    if (link.Object1 == objectNumber) {
                        linkedObject = link.Object2;
                    } else if (link.Object2 == objectNumber) {
                        linkedObject = link.Object1;
                    }
                    if (linkedObject >= 0) {
                        if (linkedObjectNumbers == null) {
                            linkedObjectNumbers = new List<int>();
                        }
                        if (!linkedObjectNumbers.Contains(linkedObject)) {
                            linkedObjectNumbers.Add(linkedObject);
                        }
                    }
                }
            }
            return linkedObjectNumbers;
        }

        /// <summary>
        /// Linear search returning the first object with the number, or null.
        /// </summary>
        private ImportObjectNew GetImportObjectById(int objectNumber) {
            ImportObjectNew importObject = null;
            for (int i = 0; i < objectList.Count; i++) {
                importObject = objectList[i];
                if (importObject.ObjectNumber == objectNumber) {
                    return importObject;
                }
            }
            return null;
        }

        private bool AreLinked(ImportObjectNew object1, ImportObjectNew object2) {
            bool areLinked = false;
            if (object1 != null && object2 != null) {
                areLinked = AreLinked(object1.ObjectNumber, object2.ObjectNumber);
            }
            return areLinked;
        }

        /// <summary>
        /// Checks both directions of each link; negative numbers are never linked.
        /// </summary>
        private bool AreLinked(int object1, int object2) {
            if (object1 >= 0 && object2 >= 0) {
                SettingsLink link = null;
                for (int i = 0; i < linkList.Count; i++) {
                    link = linkList[i];
                    if (link.Object1 == object1 && link.Object2 == object2
                        || link.Object1 == object2 && link.Object2 == object1) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
