/*
 * Runs the page flow of a tabbed import wizard. The Back and Next buttons call MoveWizardBack and
 * MoveWizardForward. Both compute a target tab key from the current key and the state of the
 * controls, run any leave hook for the page being left, and select the target tab.
 * WhenSelectedTabChanged then runs that page's load routine and refreshes the buttons. When the
 * target key equals the current key, the Mapping and Duplicates pages step through their combo
 * items instead. Fields such as importDataFileId, selectedImportType, uploadedToSql, dataPrepared,
 * _databaseName and uploadFile carry state between pages. A timer and a BackgroundWorker poll the
 * server for process status and send it to whichever page is showing.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infralution.Controls.VirtualTree;

using Mesa.Framework.ExceptionHandling;
using Mesa.Sys;
using Mesa.Sys.Messaging;
using MesaApi;
using MesaUtilities;
using MesaUtilitiesBase;
using MesaUtilitiesBase.ExceptionHandling;
using MesaUIMgr;

namespace Mesa.CBImportWizard
{
    /// <summary>
    /// Import wizard for Act!/Cobra to import ACT! CSV files.
    /// </summary>
    public partial class CBImportWizard : Form
    {

        #region UI events

        #region Toolbar/Menu events

        #region Helper methods

        /// <summary>
        /// The Exists guard means a key with no matching tool is ignored silently rather than
        /// throwing; ShowMenuItem and SetMenuItemText below follow the same pattern for visibility
        /// and caption.
        /// </summary>
        private void EnableMenuItem(String key, bool enable)
        {
            if (ultraToolbarsManager2.Tools.Exists(key))
            {
                ultraToolbarsManager2.Tools[key].SharedProps.Enabled = enable;
            }
        }

        private void ShowMenuItem(String key, bool show)
        {
            if (ultraToolbarsManager2.Tools.Exists(key))
            {
                ultraToolbarsManager2.Tools[key].SharedProps.Visible = show;
            }
        }

        private void SetMenuItemText(String key, String text)
        {
            if (ultraToolbarsManager2.Tools.Exists(key))
            {
                ultraToolbarsManager2.Tools[key].SharedProps.Caption = text;
            }
        }

        #endregion

        #endregion

        #region Navigation button events

        #region Helper methods

        /// <summary>
        /// Set the captions and enabled states of the navigation buttons
        /// </summary>
        private void EnableNavButtons()
        {
            // Back is disabled on the first page ("ImportFile") and once importComplete is set.
            // Next follows a silent validation of the current page. The order matters:
            // ValidateCurrentPage runs before the Tag is read, and ValidateImportFilePage rewrites
            // the ImportFile tab's Tag during that call. The caption read below therefore reflects
            // the latest selection.
            if (tabWizard.SelectedTab != null)
            {
                ultraBtnBack.Enabled = tabWizard.SelectedTab.Key != "ImportFile" && !importComplete;
                ultraBtnNext.Enabled = ValidateCurrentPage(false);
                ultraBtnNext.Text = "Next";

                // A tab whose Tag holds a non-empty string overrides the "Next" caption. For
                // example, after a new local file is picked, the ImportFile tab's Tag is
                // ScreenKeyUpload, so the button shows that value.
                string nextText = tabWizard.SelectedTab.Tag as string;
                if (!String.IsNullOrEmpty(nextText))
                {
                    ultraBtnNext.Text = nextText;
                }
            }
            else
            {
                // With no tab selected, only Back is changed; Next keeps its previous state and
                // caption.
                ultraBtnBack.Enabled = false;
            }
        }

        #endregion

        private void ultraBtnBack_Click(Object sender, EventArgs e)
        {
            MoveWizardBack();
        }

        private void ultraBtnNext_Click(Object sender, EventArgs e)
        {
            MoveWizardForward();
        }

        private void ultraBtnCancel_Click(Object sender, EventArgs e)
        {
            // Assigning DialogResult on a form shown modally closes it and returns Cancel to the
            // caller.
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Wizard navigation events

        #region Helper methods

        /// <summary>
        /// Move toward the end of the wizard.  Validation is performed and the current tab index
        /// is incremented if we can move toward the end.
        /// </summary>
        private void MoveWizardForward()
        {
            // Moving forward shows validation messages and stops if the page is invalid. The
            // "Done" sentinel closes the form with OK. A different key runs the leave hook and
            // then switches tabs. An unchanged key steps within the page. For example, on Mapping
            // with three tables and index 0 selected, GetNextKey returns Mapping, so
            // MovePageForward calls MoveToNextTable.
            if (ValidateCurrentPage())
            {
                string curKey = GetCurrentKey();
                string nextKey = GetNextKey(curKey);
                if (nextKey == "Done")
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                if (nextKey != curKey)
                {
                    // The leave hook runs before the new tab is selected. As a result, state it
                    // sets, such as selectedImportType from BeforeLeaveImportFile, is already in
                    // place when the next page's load routine reads it.
                    BeforeWizardAdvanced(curKey);
                    MoveWizard(nextKey);
                    return;
                }

                MovePageForward(curKey);
            }
        }

        /// <summary>
        /// Move toward the beginning of the wizard.  Validation is not performed, and we decrement the index
        /// once we can move back.
        /// </summary>
        private void MoveWizardBack()
        {
            // Moving back performs no validation. Only the Duplicates page has a leave hook in
            // that direction (see BeforeWizardMoveBack).
            string curKey = GetCurrentKey();
            string prevKey = GetPreviousKey(curKey);
            if (prevKey != curKey)
            {
                BeforeWizardMoveBack(curKey);
                MoveWizard(prevKey);
                return;
            }
            MovePageBack(curKey);
        }

        private void MoveWizard(String key)
        {
            // An empty or unknown key leaves the selection as it is, but the buttons are still
            // refreshed. Page loading is not done here; it happens in WhenSelectedTabChanged when
            // the selection actually changes.
            if (!String.IsNullOrEmpty(key) && tabWizard.Tabs.Exists(key))
            {
                tabWizard.Tabs[key].Selected = true;
            }
            EnableNavButtons();
        }

        private String GetCurrentKey()
        {
            // An empty key here leads GetNextKey and GetPreviousKey to return an empty key as
            // well, so navigation does nothing when no tab is selected.
            String key = String.Empty;
            if (tabWizard.SelectedTab != null)
            {
                key = tabWizard.SelectedTab.Key;
            }
            return key;
        }

        private String GetNextKey()
        {
            return GetNextKey(GetCurrentKey());
        }

        /// <summary>
        /// Maps each page key to the next page key; keys not listed map to an empty string. The
        /// branches read live control state (the combos, radioLocal and the import type combo). The
        /// ImportFile branch can also contact the server through ShowLoginScreen, so this call is
        /// not free of side effects.
        /// </summary>
        private String GetNextKey(String curKey)
        {
            String key = String.Empty;
            if (!String.IsNullOrEmpty(curKey))
            {
                switch (curKey)
                {
                    case "ImportFile":
                        // For the ActIdx type, the login page is chosen when the server reports
                        // that it cannot restore the data itself. Otherwise, a local file of type
                        // Goldmine goes to the field-list page, and everything else goes straight
                        // to Upload.
                        if (ShowLoginScreen())
                        {
                            key = ScreenKeySQLLogin;
                        }
                        else if ((GetImportType() == UploadFileType.Goldmine) && (radioLocal.Checked))
                        {
                            key = ScreenKeyGoldmineFields;
                        }
                        else
                        {
                            key = ScreenKeyUpload;
                        }
                        break;

                    case ScreenKeySQLLogin:
                        key = ScreenKeyUpload;
                        break;
                    case ScreenKeyGoldmineFields:
                        key = ScreenKeyUpload;
                        break;

                    case ScreenKeyUpload:
                        key = ScreenKeySettings;
                        break;

                    // The schema error page maps to itself. Next therefore reaches
                    // MovePageForward, which has no case for this key, and nothing happens.
                    case ScreenKeySchemaError:
                        key = ScreenKeySchemaError;
                        break;

                    case ScreenKeySettings:
                        key = ScreenKeyMapping;
                        break;

                    case ScreenKeyMapping:
                        // Mapping stays on itself until the last table is selected. With 3 items,
                        // indexes 0 and 1 stay on Mapping and index 2 moves to Duplicates. A
                        // SelectedIndex of -1 with items present also stays, because -1 is less
                        // than 2. An empty list goes straight to Duplicates.
                        if ((ultraCboTables.Items.Count > 0) && ((ultraCboTables.SelectedIndex < (ultraCboTables.Items.Count - 1))))
                        {
                            key = ScreenKeyMapping;
                        }
                        else
                        {
                             key = ScreenKeyDuplicates;
                            }
                        break;

                    case ScreenKeyDuplicates:
                        // This steps through duplicate items the same way as Mapping. After the
                        // last item, only ActAccount imports pass through the data validation
                        // page; every other type goes directly to Import.
                        if ((cboDuplicateItems.Items.Count > 0) && ((cboDuplicateItems.SelectedIndex < (cboDuplicateItems.Items.Count - 1))))
                        {
                            key = ScreenKeyDuplicates;
                        }
                        else if (selectedImportType == UploadFileType.ActAccount)
                        {
                            key = ScreenKeyDataValidation;
                        }
                        else
                        {
                            key = ScreenKeyImport;
                        }
                        break;

                    case ScreenKeyDataValidation:
                        key = ScreenKeyImport;
                        break;

                    case ScreenKeyImport:
                        // "Done" is not a tab key; MoveWizardForward checks for it and closes the
                        // form with OK.
                        key = "Done";
                        break;
                }
            }
            return key;
        }

        private Boolean HasMultipleTables()
        {
            // True only when tableList exists, holds at least one DataTables entry and has more
            // than one MainTables entry. For example, 4 data tables with a single main table gives
            // false.
            return ((tableList != null) && (tableList.DataTables.Count > 0) &&
                                                              (tableList.MainTables.Count > 1));
        }


        private String GetPreviousKey()
        {
            return GetPreviousKey(GetCurrentKey());
        }


        /// <summary>
        /// Reverses GetNextKey, with some asymmetries. Import and DataValidation both return to
        /// Duplicates, keeping whatever item is selected there. Settings and Upload go back to the
        /// Goldmine field page or to ImportFile, so Settings skips Upload and the login page. These
        /// checks use selectedImportType, recorded when ImportFile was left, rather than the
        /// combo's current value.
        /// </summary>
        private String GetPreviousKey(String curKey)
        {
            String key = String.Empty;

            if (!String.IsNullOrEmpty(curKey))
            {
                switch (curKey)
                {
                    case "Done":
                        key = ScreenKeyDuplicates;
                        break;

                    case ScreenKeyImport:
                        key = ScreenKeyDuplicates;
                        break;

                    case ScreenKeyDataValidation:
                        key = ScreenKeyDuplicates;
                        break;

                    case ScreenKeyDuplicates:
                        // Stays on Duplicates while an item after the first is selected. Index 0
                        // or -1, or an empty list, returns to Mapping.
                        if ((cboDuplicateItems.Items.Count > 0) && (cboDuplicateItems.SelectedIndex > 0))
                        {
                            key = ScreenKeyDuplicates;
                        }
                        else
                        {
                            key = ScreenKeyMapping;
                        }
                        break;

                    case ScreenKeyMapping:
                        // Mapping steps back through tables the same way; from the first table it
                        // returns to Settings.
                        if ((ultraCboTables.Items.Count > 0) && (ultraCboTables.SelectedIndex > 0))
                        {
                            key = ScreenKeyMapping;
                        }
                        else
                        {
                            key = ScreenKeySettings;
                        }
                        break;

                    case ScreenKeySettings:
                        if ((selectedImportType == UploadFileType.Goldmine) && (radioLocal.Checked))
                        {
                            key = ScreenKeyGoldmineFields;
                        }
                        else 
                        {
                            key = "ImportFile";
                        }
                        break;

                    case ScreenKeySchemaError:
                        key = "ImportFile";
                        break;

                    case ScreenKeyUpload:
                        if ((selectedImportType == UploadFileType.Goldmine) && (radioLocal.Checked))
                        {
                            key = ScreenKeyGoldmineFields;
                        }
                        else 
                        {
                            key = "ImportFile";
                        }
                        break;

                    case ScreenKeySQLLogin:
                        key = "ImportFile";
                        break;

                    case ScreenKeyGoldmineFields:
                        key = "ImportFile";
                        break;    
                }
            }
            return key;
        }

        private void MovePageForward(String currentTabKey)
        {
            // Only Mapping and Duplicates have steps within the page; for any other key, a Next
            // that does not change the page does nothing.
            switch (currentTabKey)
            {
                case ScreenKeyMapping:
                    MoveToNextTable();
                    break;

                case ScreenKeyDuplicates:
                    MoveToNextDuplicateItem();
                    break;
            }
        }

        private void MovePageBack(String currentTabKey)
        {
            // Mirrors MovePageForward for the Back direction.
            switch (currentTabKey)
            {
                case ScreenKeyMapping:
                    MoveToPreviousTable();
                    break;

                case ScreenKeyDuplicates:
                    MoveToPreviousDuplicateItem();
                    break;
            }
        }

        private void BeforeWizardAdvanced(String currentTabKey)
        {
            // Leave hooks run only when the page actually changes, never on steps within a page.
            // BeforeLeaveImportFile is where the import state is reset when a different file or
            // type has been chosen.
            if (!String.IsNullOrEmpty(currentTabKey))
            {
                switch (currentTabKey)
                {
                    case "ImportFile":
                        BeforeLeaveImportFile();
                        break;

                    case ScreenKeyUpload:
                        BeforeLeaveUpload();
                        break;

                    case ScreenKeySettings:
                        BeforeLeaveSettingsFile();
                        break;

                    case ScreenKeyDuplicates:
                        BeforeLeaveDuplicateChecking();
                        break;
                }
            }
        }

        private void BeforeWizardMoveBack(String currentTabKey)
        {
            // Duplicates is the only page with work to do when leaving backwards, so its changes
            // are handled in both directions.
            if (!String.IsNullOrEmpty(currentTabKey))
            {
                switch (currentTabKey)
                {
                    case ScreenKeyDuplicates:
                        BeforeLeaveDuplicateChecking();
                        break;
                }
            }
        }

        /// <summary>
        /// The selected tab may have changed some other way than using MoveToNext really should
        /// happen for any tab except the last one
        /// </summary>
        private void WhenSelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {
            
            // Fires for any change of selection, not only those made through MoveWizard. Each page
            // runs its load routine on entry. Entering Import starts the import itself through
            // BeginImport, and ImportFile has no load step. The buttons are refreshed afterwards,
            // so they reflect the newly loaded page.
            String key = e.Tab.Key;
            switch (key)
            {
                case ScreenKeySQLLogin:
                    OnSqlLoginScreenLoaded();
                    break;

                case ScreenKeyGoldmineFields:
                    OnGoldmineFieldPageLoaded();
                    break;

                case ScreenKeyUpload:
                    OnUploadScreenLoaded();
                    break;

                case ScreenKeySchemaError:
                    OnSchemaErrorLoaded();
                    break;

                case ScreenKeySettings:
                    LoadSettingsPage();
                    break;

                case ScreenKeyMapping:
                    LoadMappingPage();
                    break;

                case ScreenKeyDuplicates:
                    LoadDuplicateCheckingPage();
                    break;
                case ScreenKeyDataValidation:
                    OnDataValidationLoaded();
                    break;

                case ScreenKeyImport:
                    BeginImport();
                    break;
            }
            EnableNavButtons();
        }
        #endregion

        #endregion

        #region Page Validation

        /// <summary>
        /// Validate the current page and set enabled states depending on whether
        /// or not the page is valid.  Show a message explaining if the page
        /// is invalid and a message argument is passed in.
        /// </summary>
        /// <returns>True if the current page is valid</returns>
        private Boolean ValidateCurrentPage()
        {
            // The parameterless form shows messages; it is the one MoveWizardForward uses.
            // EnableNavButtons passes false so that refreshing the buttons never pops up a dialog.
            return ValidateCurrentPage(true);
        }

        /// <summary>
        /// Validate the current page and set enabled states depending on whether
        /// or not the page is valid.  Show a message explaining if the page
        /// is invalid and a message argument is set to true.
        /// </summary>
        /// <returns>True if the current page is valid</returns>
        private Boolean ValidateCurrentPage(Boolean showMessage)
        {
            // With no tab selected the key stays empty, which falls to the default case below and
            // counts as valid.
            string key = string.Empty;
            if (tabWizard.SelectedTab != null)
            {
                key = tabWizard.SelectedTab.Key;
            }
            return ValidateCurrentPage(key, showMessage);
        }

        /// <summary>
        /// Validate the current page and set enabled states depending on whether
        /// or not the page is valid.  Show a message explaining if the page
        /// is invalid.
        /// </summary>
        /// <returns>True if the current page is valid</returns>
        private Boolean ValidateCurrentPage(String key)
        {
            return ValidateCurrentPage(key, true);
        }

        /// <summary>
        /// Validate the current page and set enabled states depending on whether
        /// or not the page is valid.  Show a message explaining if the page
        /// is invalid and a message argument is set to true.
        /// </summary>
        /// <returns>True if the current page is valid</returns>
        private Boolean ValidateCurrentPage(String key, Boolean showMessage)
        {
            // Dispatches on the page key. The page validators are not pure checks: several also
            // rewrite the ImportFile tab's Tag or set button states, so even a silent validation
            // changes the UI.
            Boolean isValid = false;

            switch (key)
            {
                case "ImportFile":
                    isValid = ValidateImportFilePage(showMessage);
                    break;

                case ScreenKeySQLLogin:
                    isValid = ValidateSqlLoginPage(showMessage);
                    break;
                case ScreenKeyGoldmineFields:
                    isValid = ValidateGoldmineFieldPage(showMessage);
                    break;

                case ScreenKeySchemaError:
                    isValid = ValidateSchemaErrorPage(showMessage);
                    break;

                case ScreenKeyUpload:
                    isValid = ValidateImportUploadPage(showMessage);
                    break;

                case ScreenKeySettings:
                    isValid = ValidateSettingsFilePage(showMessage);
                    break;

                case ScreenKeyMapping:
                    isValid = ValidateMappingPage(showMessage);
                    break;

                case ScreenKeyDuplicates:
                    isValid = ValidateDuplicateCheckingPage(showMessage);
                    break;

                case ScreenKeyDataValidation:
                    isValid = ValidateDataValidationPage(showMessage);
                    break;

                case ScreenKeyImport:
                    isValid = ValidateImport(showMessage);
                    break;

                default:
                    // Keys without a validator, including an empty key, are treated as valid.
                    isValid = true;
                    break;
            }
            return isValid;
        }

        #endregion

        #region Process Status

        /// <summary>
        /// Optionally called to get an update status.  There may be no status at all.
        /// Redirect the call to a background worker
        /// </summary>
        private void GetProcessStatusAsynch()
        {
            // A request is skipped while the worker is still busy with the previous one, so fast
            // timer ticks cannot queue overlapping status calls.
            if ((getStatusWorker != null) && (!getStatusWorker.IsBusy))
            {
                getStatusWorker.RunWorkerAsync();
            }
        }

        #region Background worker events

        private void getStatusWorker_DoWork(Object sender, DoWorkEventArgs e)
        {
            // The status call runs on the worker thread and finishes before the cancellation flag
            // is checked. Cancelling therefore only causes the result to be discarded; it does not
            // cut the server call short.
            e.Result = GetProcessStatus();
            if (getStatusWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void getStatusWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed fetch goes to the exception handler and shows no status. Cancelled runs and
            // results that are not a ProcessStatus are dropped.
            if (e.Error != null)
            {
                CustomExceptionHandler.HandleException(e.Error);
                return;
            }

            if (!e.Cancelled && e.Result is ProcessStatus)
            {
                ProcessStatus status = (ProcessStatus)e.Result;
                ShowProcessStatus(status);
            }
        }

        #endregion

        #region Helper methods

        private ProcessStatus GetProcessStatus()
        {
            // With no import file id there is nothing to ask about, so an empty ProcessStatus is
            // returned.
            ProcessStatus status = new ProcessStatus();
            if (importDataFileId != Guid.Empty)
            {
                ProcessStatus procStatus = new ProcessStatus();
                // lastMessageId is passed by ref, so the server call can update it between polls;
                // ClearProcess sets it back to -1.
                mesaApiUI.GetProcessStatus(importDataFileId, ref this.lastMessageId,
                                                             out procStatus.PercentComplete,
                                                             out procStatus.AllResults);

                if (MesaUtilsBase.DSHasTableAndRowCount(procStatus.AllResults, 0, 0))
                {
                    //Use only the last message
                    DataTable dt = procStatus.AllResults.Tables[0];
                    // Only the newest row's "message" value is kept. For example, with 5 rows in
                    // the first table, row index 4 supplies StatusMessage.
                    Int32 i = dt.Rows.Count - 1;
                    procStatus.StatusMessage = MesaUtilsBase.ParseString(dt.Rows[i]["message"]);
                }

                status = procStatus;
            }

            return status;
        }

        private void ShowProcessStatus()
        {
            ShowProcessStatus(GetProcessStatus());
        }

        private void ShowProcessStatus(ProcessStatus status)
        {
            // Status is routed by whichever page is showing when the result arrives. The Upload
            // page is updated only when a message is present. The data validation and import pages
            // receive the percentage and the full results. Other pages ignore the status.
            string key = GetCurrentKey();
            switch (key)
            {
                case ScreenKeyUpload:

                    if (!String.IsNullOrEmpty(status.StatusMessage))
                    {
                        UploadProgressUpdate(status.PercentComplete, status.StatusMessage);
                    }
                    break;

                case ScreenKeyDataValidation:
                    UpdateDataValidationStatus(status.PercentComplete, status.AllResults);
                    break;

                case ScreenKeyImport:
                    UpdateImportStatus(status.PercentComplete, status.AllResults);
                    break;

            }
        }

        /// <summary>
        /// Called by the screen in some circumstances when the process has been
        /// completed and we want to clear the status.
        /// </summary>
        private void ClearProcess()
        {
            // Cancellation is cooperative, so a poll already in flight still completes and is then
            // discarded. Resetting lastMessageId and clearing the status on the server for
            // importDataFileId means later polls start from a clean state.
            if (getStatusWorker.IsBusy)
            {
                getStatusWorker.CancelAsync();
            }
            this.lastMessageId = -1;
            mesaApiUI.ClearProcessStatus(importDataFileId);
        }
        #endregion

        #endregion

        #region ImportFile page
        /// <summary>
        /// Decides whether the chosen source is usable. As a side effect, it sets the ImportFile
        /// tab's Tag, which EnableNavButtons uses as the Next caption.
        /// </summary>
        private Boolean ValidateImportFilePage(Boolean showMessage)
        {
            UploadFileType type = GetImportType();
            Boolean isOk = false;

            tabWizard.Tabs["ImportFile"].Tag = "Next";

            //Determine if the user has selected a different import file
            Guid selectedImportFileId = Guid.Empty;
            if (radioLocal.Checked)
            {
                Boolean newFileSelected = false;
                selectedImportFileId = MesaUtilsBase.ParseGuid(txtFileLocation.Tag);
                // A local file counts as new when its Tag id is empty or differs from
                // importDataFileId. For example, FindDataFile sets Tag to Guid.Empty on a fresh
                // pick, so the file is new and is valid only if the path exists on disk.
                if ((selectedImportFileId == Guid.Empty) || (importDataFileId != selectedImportFileId))
                {
                    newFileSelected = true;
                    tabWizard.Tabs["ImportFile"].Tag = ScreenKeyUpload;
                }

                // A file that is not new is accepted without checking the disk again; a new file
                // needs a non-empty path that exists.
                if (!(newFileSelected) || (!(String.IsNullOrEmpty(txtFileLocation.Text)) && (File.Exists(txtFileLocation.Text))))
                {
                    isOk = true;
                }

            }
            else if (radioServer.Checked)
            {
                // A server file is valid as soon as it has a non-empty id in txtServerFile.Tag.
                selectedImportFileId = MesaUtilsBase.ParseGuid(txtServerFile.Tag);
                if (selectedImportFileId != Guid.Empty)
                {
                    isOk = true;
                }
            }
            else if (!(String.IsNullOrEmpty(this._databaseName)))
            {
                //User may have asked to restore in advance
                isOk = true;
            }

            //Advanced button only valid if a zip file import is selected
            ultraBtnLoadAdvanced.Enabled = (type == UploadFileType.ActIdx);

            // When neither radio is checked, only a database name entered through the Advanced
            // dialog makes the page valid.
            if (!isOk)
            {
                if (showMessage)
                {
                    MesaUtils.ShowErrMsg("Please select an import file.");
                }
            }

            return isOk;
        }

        private void ultraCboImportType_ValueChanged(Object sender, EventArgs e)
        {
            // Changing the import type clears both the local and the server selection, along with
            // their ids, so a file chosen for the previous type cannot be carried forward.
            txtFileLocation.Text = String.Empty;
            txtFileLocation.Tag = Guid.Empty;
            txtServerFile.Text = String.Empty;
            txtServerFile.Tag = Guid.Empty;
            EnableNavButtons();
        }


        private void RadioLocalCheckedChanged(Object sender, EventArgs e)
        {
            // Enables the inputs for the chosen source. chkPublic is enabled only while
            // chkSaveOnServer is checked. With neither radio checked, every source control is
            // disabled, which is the state the Advanced path leaves behind.
            if (radioLocal.Checked)
            {
                txtServerFile.Enabled = false;
                txtFileLocation.Enabled = true;
                chkSaveOnServer.Enabled = true;

                if (chkSaveOnServer.Checked) //Only if it's checked, enable public check mark
                {
                    chkPublic.Enabled = true;
                }
            }
            else if (radioServer.Checked)
            {
                txtServerFile.Enabled = true;
                txtFileLocation.Enabled = false;
                chkPublic.Enabled = false;
                chkSaveOnServer.Enabled = false;
            }
            else
            {
                txtServerFile.Enabled = false;
                txtFileLocation.Enabled = false;
                chkPublic.Enabled = false;
                chkSaveOnServer.Enabled = false;
            }
            EnableNavButtons();
        }

        private void CheckSaveOnServerCheckedChanged(Object sender, EventArgs e)
        {
            chkPublic.Enabled = chkSaveOnServer.Checked;
            // The setting is stored as the text of Boolean.ToString, "True" or "False", under the
            // "FindCSV" registry section.
            mesaApiUI.RegistrySetKeyValue("FindCSV", "SaveOnServer", chkSaveOnServer.Checked.ToString());
        }

        private void cmdBrowseForLocalFile_Click(Object sender, EventArgs e)
        {
            FindDataFile();
        }

        private void FindDataFile()
        {
            // The filter and title come from the type's description and extension. For example, a
            // type with description "X" and extension csv gives the filter "X File (*.csv)|*.csv".
            UploadFileType type = GetImportType();
            String importExt = GetImportFileExtension(type);
            String typeOfImport = MesaUtilsBase.GetEnumDescription(type) + " File";

            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Title = String.Format("Locate the {0} to import:", typeOfImport);

            String origDir = mesaApiUI.RegistryGetKeyValue("FindCSV", "InitialDir");
            if (!String.IsNullOrEmpty(origDir))
            {
                dlgOpen.InitialDirectory = origDir;
            }

            dlgOpen.Filter = String.Format("{0} (*.{1})|*.{1}", typeOfImport, importExt);
            dlgOpen.FilterIndex = 1;
            dlgOpen.RestoreDirectory = true;
            dlgOpen.CheckFileExists = true;

            if (dlgOpen.ShowDialog(this) == DialogResult.OK)
            {
                // The path is compared ignoring case, so picking the same file again changes
                // nothing.
                if (!String.Equals(txtFileLocation.Text, dlgOpen.FileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    radioLocal.Checked = true;
                    txtFileLocation.Text = dlgOpen.FileName;
                    // Setting the Tag to Guid.Empty marks the file as new. ValidateImportFilePage
                    // then points Next at Upload, and BeforeLeaveImportFile resets the cached
                    // import state.
                    txtFileLocation.Tag = Guid.Empty;

                    //Remember this directory for next time...
                    mesaApiUI.RegistrySetKeyValue("FindCSV", "InitialDir", Path.GetDirectoryName(txtFileLocation.Text));
                }

            }

            EnableNavButtons();
            this.DialogResult = DialogResult.None; //Keep the dialog open
        }

        private String GetImportFileExtension(UploadFileType importType)
        {
            // Types not listed here return an empty extension, which yields a "(*.)" filter in
            // FindDataFile.
            switch (importType)
            {
                case UploadFileType.ActAccount:
                    return "csv";

                case UploadFileType.ActIdx:
                    return "zip";

                case UploadFileType.Goldmine:
                case UploadFileType.Cobra:
                    return "dbf";
            }

            return String.Empty;
        }

        private void ButtonBrowseForServerDataFileClick(Object sender, EventArgs e)
        {
            BrowseForServerDataFile();
        }

        private void BrowseForServerDataFile()
        {
            // The dialog opens with the current server file preselected, and its DeletedFiles list
            // is checked even when the dialog is cancelled.
            Guid fileId = MesaUtilsBase.ParseGuid(txtServerFile.Tag);
            UploadFileType type = GetImportType();

            using (SelectServerFileDialog dlg = new SelectServerFileDialog(mesaApiUI, type))
            {
                dlg.SelectedFile = fileId;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    //Update our choice of import type if the user chose something else on the next dialog..
                    if (type != dlg.TypeOfImport)
                    {
                        // The type combo is updated before the new server file is filled in.
                        // ultraCboImportType_ValueChanged clears both file boxes, so if that
                        // handler is attached, this order keeps the clear from wiping the new
                        // choice.
                        ultraCboImportType.Value = dlg.TypeOfImport;
                    }

                    fileId = dlg.SelectedFile;
                    if (fileId != Guid.Empty)
                    {
                        radioServer.Checked = true;
                        txtServerFile.Text = dlg.SelectedName;
                        txtServerFile.Tag = fileId;
                    }
                }

                //If the user deleted one of the files, try to fix up our references
                if (dlg.DeletedFiles != null)
                {
                    // If the local file's server copy was deleted, its id and uploadFile are
                    // dropped. The next validation then treats the local file as new.
                    fileId = MesaUtilsBase.ParseGuid(txtFileLocation.Tag);
                    if ((fileId != Guid.Empty) && (dlg.DeletedFiles.Contains(fileId)))
                    {
                        txtFileLocation.Tag = Guid.Empty;
                        uploadFile = null;
                    }
                    fileId = MesaUtilsBase.ParseGuid(txtServerFile.Tag);
                    if ((fileId != Guid.Empty) && (dlg.DeletedFiles.Contains(fileId)))
                    {
                        txtServerFile.Text = String.Empty;
                        txtServerFile.Tag = Guid.Empty;
                    }
                }
            }

            EnableNavButtons();
            this.DialogResult = DialogResult.None;
        }


        /// <summary>
        /// Open a dialog so the user can type in the database name to use.
        /// </summary>
        private void ultraBtnLoadAdvanced_Click(Object sender, EventArgs e)
        {
            // On OK, data already loaded on the server is deleted and both radios are unchecked.
            // That leaves _databaseName as the only source ValidateImportFilePage accepts and
            // makes BeforeLeaveImportFile return early. A fresh id with uploadedToSql true and
            // dataPrepared false leads the Upload page to go straight to PrepareImportData. Cancel
            // changes nothing.
            String typeOfImport = MesaUtilsBase.GetEnumDescription(GetImportType());
            TextInputForm form = new TextInputForm();
            form.Title = String.Format("Advanced {0} Import", typeOfImport);
            form.Directions = String.Format("Enter the name of the restored {0} database", typeOfImport);
            form.Label = "Database name";
            DialogResult result = form.ShowDialog(this);

            if (result == DialogResult.OK)
            {
                //Remove files on the server if they exist
                DeleteFromSql();

                //Want the user to do it this way or not at all
                radioServer.Checked = false;
                radioLocal.Checked = false;

                _databaseName = form.InputText;
                importDataFileId = Guid.NewGuid();
                uploadedToSql = true;
                dataPrepared = false;
                MoveWizardForward();
            }
        }


        private void BeforeLeaveImportFile()
        {
            //Check if the file has changed, and reset important state if it has...
            Guid newId = Guid.Empty;

            // The previous type is kept so that a change of type can trigger the clean-up below;
            // selectedImportType is what later pages read.
            UploadFileType origType = selectedImportType;
            selectedImportType = GetImportType();

            if (radioLocal.Checked)
            {
                newId = MesaUtilsBase.ParseGuid(txtFileLocation.Tag);
                if (uploadFile != null)
                {
                    // The comparison ignores case. Switching the local path to a different file
                    // drops uploadFile, so it must be read again.
                    if (String.Compare(uploadFile.FilePathAndName, txtFileLocation.Text, true) != 0)
                    {
                        //Current file does not match reference to uploadFile, so drop it
                        uploadFile = null; //and force re-download...
                    }
                }
            }
            else if (radioServer.Checked)
            {
                newId = MesaUtilsBase.ParseGuid(txtServerFile.Tag);
            }
            else
            {
                //This means the databaseName is already set and we're importing from that info
                return;
            }

            // An empty or changed id invalidates everything derived from the previous file: the
            // upload and prepare flags, the cached tree data and the mapping screen.
            if ((importDataFileId == Guid.Empty) || (newId != importDataFileId))
            {
                uploadedToSql = false;
                dataPrepared = false;

                //Get rid of any other cached/computed information
                tvItems.Tag = null;
                ClearMappingScreen();

                //This information won't be valid if the file has changed -- need to recalculate it
                if (origType != selectedImportType)
                {
                    ultraTxtSettingsFile.Text = String.Empty;
                    ultraTxtSettingsFile.Tag = null;
                }

                //Delete the data we loaded on the server previously
                if ((origType == UploadFileType.ActIdx) || (origType != selectedImportType))
                {
                    DeleteFromSql();
                }
            }

            // Only ActIdx keeps _databaseName and tableList; every other type clears them.
            if (selectedImportType != UploadFileType.ActIdx)
            {
                _databaseName = String.Empty;
                tableList = null;
            }

            // A freshly picked local file carries Guid.Empty, so importDataFileId becomes empty.
            // OnUploadScreenLoaded then starts BeginUploadAsync instead of reusing earlier data.
            importDataFileId = newId;
        }


        #endregion

        #region SQL Login Page

        /// <summary>
        /// Determines whether the SQL login screen is needed because the server cannot restore the data itself
        /// </summary>
        private Boolean ShowLoginScreen()
        {
            // Only ActIdx imports need this check. The server is asked until it answers true, and
            // a true answer is cached in canRestoreToSql, so later calls return false without
            // asking again. A false answer shows the login page and is asked again next time.
            if ((GetImportType() == UploadFileType.ActIdx) && (!canRestoreToSql))
            {
                canRestoreToSql = mesaApiUI.ImportServerCanRestoreActData();
                return !canRestoreToSql;
            }
            return false;
        }

        /// <summary>
        /// Validates the page and shows a failure message if necessary
        /// </summary>
        /// <param name="showMessage">Whether or not to show a message when the page is invalid</param>
        /// <returns>True if the page is valid otherwise false</returns>
        private Boolean ValidateSqlLoginPage(Boolean showMessage)
        {
            // Only a non-empty login is required; the password field is not checked.
            Boolean isOk = !String.IsNullOrEmpty(txtLogin.Text);

            if (!isOk)
            {
                if (showMessage)
                {
                    MesaUtils.ShowErrMsg("Please enter a valid SQL username and password.");
                }
            }

            return isOk;
        }

        private void OnSqlLoginScreenLoaded()
        {
            // The server name is refreshed and the password cleared on every visit. Focus goes to
            // the login box when it is empty and to the password box otherwise.
            lblServerName.Text = mesaApiUI.GetSqlServerName();
            txtPassword.Text = String.Empty;
            
            if (String.IsNullOrEmpty(txtLogin.Text))
            {
                txtLogin.Select();
            }
            else
            {
                txtPassword.Select();
            }
        }

        private void txtLogin_TextChanged(Object sender, EventArgs e)
        {
            EnableNavButtons();
        }
        #endregion

        #region Goldmine Field Page

        /// <summary>
        /// Validates the page and shows a failure message if necessary
        /// </summary>
        /// <param name="showMessage">Whether or not to show a message when the page is invalid</param>
        /// <returns>True if the page is valid otherwise false</returns>
        private Boolean ValidateGoldmineFieldPage(Boolean showMessage)
        {
            // Resets the ImportFile tab's caption Tag to "Next".
            tabWizard.Tabs["ImportFile"].Tag = "Next";

            // The page is valid when the field-list option is off, or when some text is entered;
            // whether the path exists is not checked here.
            Boolean isOk = ((!chkGoldmineFields.Checked) ||
                           ((!String.IsNullOrEmpty(txtGoldmineFields.Text))));

            if (!isOk)
            {
                if (showMessage)
                {
                    MesaUtils.ShowErrMsg("Please select a Goldmine field list file.");
                }
            }

            return isOk;
        }

        /// <summary>
        /// Called when the screen is shown 
        /// </summary>
        private void OnGoldmineFieldPageLoaded()
        {
            // The Tag serves as a once-only flag. The default path is filled in on the first
            // visit, and only if that file exists. Later visits leave the user's entry alone.
            if (!MesaUtilsBase.ParseBoolean(txtGoldmineFields.Tag, false))
            {
                if (File.Exists(GetDefaultGoldmineFieldFile()))
                {
                    txtGoldmineFields.Text = GetDefaultGoldmineFieldFile();
                }
                txtGoldmineFields.Tag = true;
            }
        }


        private String GetDefaultGoldmineFieldFile()
        {
            String fileName = String.Empty;

            //trying to set this automatically so users don't have to -- 
            fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "GoldMine\\Common\\ContUDef.dbf");

            return fileName;
        }


        private void chkGoldmineFields_CheckedChanged(Object sender, EventArgs e)
        {
            // The path box is usable only while the option is checked, matching the rule in
            // ValidateGoldmineFieldPage.
            txtGoldmineFields.Enabled = chkGoldmineFields.Checked;
            EnableNavButtons();
        }


        private void btnGoldmineFields_Click(Object sender, EventArgs e)
        {
            FindGoldmineFieldFile();
        }


        private void FindGoldmineFieldFile()
        {
            // The first filter entry matches only the exact file name ContUDef.dbf; the second
            // allows any .dbf file.
            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Title = "Locate the Goldmine field information file:";

            String origDir = mesaApiUI.RegistryGetKeyValue("FindGoldmine", "FieldsDir");
            if (!String.IsNullOrEmpty(origDir))
            {
                dlgOpen.InitialDirectory = origDir;
            }

            dlgOpen.Filter = "Goldmine Fields (ContUDef.dbf)|ContUDef.dbf|Other DBF Files (*.dbf)|*.dbf";
            dlgOpen.FilterIndex = 1;
            dlgOpen.RestoreDirectory = true;
            dlgOpen.CheckFileExists = true;

            if (dlgOpen.ShowDialog(this) == DialogResult.OK)
            {
                // Only a different path changes anything: it turns on the option, fills in the
                // path and stores the directory under "FindGoldmine".
                if (!MesaUtilsBase.StringsAreEqual(txtGoldmineFields.Text, dlgOpen.FileName))
                {
                    chkGoldmineFields.Checked = true;
                    txtGoldmineFields.Text = dlgOpen.FileName;

                    //Remember this directory for next time...
                    mesaApiUI.RegistrySetKeyValue("FindGoldmine", "FieldsDir",
                                                                     Path.GetDirectoryName(txtGoldmineFields.Text));
                }
            }

            EnableNavButtons();
            this.DialogResult = DialogResult.None; //Keep the dialog open
        }

        #endregion

        #region Upload page

        private void OnUploadScreenLoaded()
        {
            // An empty id means a new local file, so the file upload is started.
            if (importDataFileId == Guid.Empty)
            {
                BeginUploadAsync();
            }
            else
            {
                // Otherwise, any earlier status is cleared, and the work continues from the first
                // step not yet done: load into SQL, then prepare, then nothing.
                ClearProcess();
                // For Goldmine and Cobra this is true, so the wizard advances at once while
                // BeginUploadToSqlAsync keeps running. Other types wait on this page until the
                // work completes.
                Boolean alreadyDone = RestoreInBackground();

                if (!uploadedToSql) //Didn't just finish uploading
                {
                    BeginUploadToSqlAsync();
                }
                else if (!dataPrepared)
                {
                    //Prepare proceeds page by page until everything has been mapped
                    PrepareImportData();
                }
                else
                {
                    alreadyDone = true;
                }

                if (alreadyDone)
                {
                    MoveWizardForward();
                }
            }
        }

        /// <summary>
        /// Validates the page and shows a failure message if necessary
        /// </summary>
        /// <param name="showMessage">Whether or not to show a message when the page is invalid</param>
        /// <returns>True if the page is valid otherwise false</returns>
        private Boolean ValidateImportUploadPage(Boolean showMessage)
        {
            // Checks the upload, SQL-load and prepare workers in that order, and the first busy
            // one decides. This method disables Next and Back itself. Because EnableNavButtons
            // sets Back before calling it, Back stays disabled, while Next is then overwritten
            // with the return value.
            Boolean isOk = false;
            String btnText = "Pause Upload";

            if ((uploadWorker != null) && (uploadWorker.IsBusy))
            {
                ultraBtnNext.Enabled = false;
                ultraBtnBack.Enabled = false;
                if (showMessage)
                {
                    MesaUtils.ShowErrMsg("Please wait until the upload has completed");
                }

            }
            else if ((sqlUploadWorker != null) && (sqlUploadWorker.IsBusy))
            {
                // While the SQL load runs, only the types that load in the background (Goldmine
                // and Cobra) count as valid.
                isOk = RestoreInBackground();

                btnText = "Cancel";
                ultraBtnNext.Enabled = false;
                ultraBtnBack.Enabled = false;
                if ((!isOk) && (showMessage))
                {
                    MesaUtils.ShowErrMsg("Please wait until the file is loaded");
                }

            }
            else if ((prepareDataWorker != null) && (prepareDataWorker.IsBusy))
            {
                btnText = "Cancel";
                ultraBtnNext.Enabled = false;
                ultraBtnBack.Enabled = false;
                if (showMessage)
                {
                    MesaUtils.ShowErrMsg("Please wait until the import data has been prepared");
                }
            }
            else
            {
                // When no worker is busy, the page is valid once a file id exists. When it is
                // valid, the button text stays "Pause Upload"; when no id exists, it offers
                // "Resume Upload".
                isOk = (importDataFileId != Guid.Empty);
                if (!(isOk))
                {
                    btnText = "Resume Upload";

                    if (showMessage)
                    {
                        MesaUtils.ShowErrMsg("Please finish uploading the file to the server");
                    }
                }
            }

            ultraBtnUploadCancel.Text = btnText;
            ultraBtnUploadCancel.Enabled = true;

            return isOk;
        }

        private Boolean RestoreInBackground()
        {
            // Uses selectedImportType, recorded when ImportFile was left; only Goldmine and Cobra
            // return true.
            Boolean isOk = false;
            UploadFileType type = selectedImportType;

            if ((type == UploadFileType.Goldmine) || (type == UploadFileType.Cobra))
            {
                isOk = true;
            }

            return isOk;
        }

        private void timerGetUploadStatus_Tick(Object sender, EventArgs e)
        {
            // The timer is turned off during each tick so ticks cannot stack. Polling continues
            // only while the SQL-load or prepare worker is busy; the state of uploadWorker is not
            // part of this check.
            timerGetUploadStatus.Enabled = false;
            GetProcessStatusAsynch();

            //Continue to get updates so long as we're uploading...
            if ((sqlUploadWorker.IsBusy) || (prepareDataWorker.IsBusy))
            {
                timerGetUploadStatus.Enabled = true;
            }
        }

        #endregion

        #endregion
    }
}
