/*
 * Drives the upload stage of the import wizard and the pages that follow it. Three background
 * workers run in turn: one sends the local file, plus any companion .dbt or fields file, to the
 * server in chunks; one loads the uploaded file into a database on the server; and one prepares
 * its tables. Each completion handler starts the next stage. The flags uploadedToSql and
 * dataPrepared mark a stage as started, and are cleared to ask for a rerun, which the completion
 * handlers act on before anything else. Later methods lay out the settings-file page and build
 * default import objects and field mappings from the prepared tables for the mapping page.
 */
using System;
using System.Windows.Forms;
using MesaUtilities;
using System.IO;
using System.Drawing;
using System.Text;
using System.Collections.Generic;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;

using static MesaUtilities.MesaUtilsBase;
using MesaUtils = MesaUtilities.MesaUtils;

namespace Mesa.CBImportWizard
{
    public partial class CBImportWizard : System.Windows.Forms.Form
    {
        #region ========== Upload methods ==========

        /// <summary>
        /// Starts or resumes the upload. Back and Next stay disabled until
        /// uploadWorker_RunWorkerCompleted calls EnableNavButtons. The cancel button becomes a
        /// pause button, and clicking it while no worker is busy comes back here. Because
        /// uploadFile keeps its MesaObjId and NextByte between calls, a paused upload carries on
        /// from the byte where it stopped.
        /// </summary>
        private void BeginUploadAsync()
        {
            ultraBtnBack.Enabled = false;
            ultraBtnNext.Enabled = false;
            UploadProgressUpdate(0, 0, "Starting upload");
            // Must run before the worker starts, since it fills in path, size and id, and may set
            // NextByte from a partial copy already on the server.
            CheckForExistingFileOnServer(txtFileLocation.Text, selectedImportType, true, ref uploadFile);
            uploadFile.SaveOnServer = chkSaveOnServer.Checked;
            uploadFile.IsPrivate = !chkPublic.Checked;
            ultraBtnUploadCancel.Enabled = true;
            ultraBtnUploadCancel.Text = "Pause upload";
            uploadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Fills importFile from the local file and settles which server id it is uploaded under.
        /// The server is asked about an earlier upload only while the file has no id. Companion
        /// files arrive with the main file's id already set, so they skip the lookup and keep their
        /// NextByte. If no existing server file is used, a new Guid is assigned.
        /// </summary>
        private void CheckForExistingFileOnServer(
            string filePath, MesaUtilities.UploadFileType fileType, bool showMessage, ref MesaFile importFile)
        {
            if (importFile == null)
                importFile = new MesaFile();

            // Checks if the file has already been uploaded before. 
            // If so, it uses the server's file as the import file.
            //
            FileInfo fInfo = new FileInfo(filePath);
            importFile.FilePathAndName = filePath;
            importFile.FileName = Path.GetFileName(filePath);
            importFile.FileSize = fInfo.Length;
            importFile.Modified = DateTime.Now;
            importFile.OwnerId = mesaApiUI.MyInformation.UserId;
            if (importFile.MesaObjId == Guid.Empty)
            {
                int existingNextByte = 0;
                Guid existingFileId = mesaApiUI.ImportFileExists(
                    importFile.FilePathAndName, importFile.FileSize, fileType, out existingNextByte);
                if (existingFileId != Guid.Empty)
                {
                    // With no prompt (showMessage false), an existing server file is taken without
                    // asking.
                    bool useFile = !showMessage;
                    if (showMessage)
                    {
                        string msg = string.Empty;
                        // existingNextByte is how far the server copy reaches. For a 500,000-byte
                        // file, a value of 500,000 or more means the copy is complete. A value of
                        // 200,000 means the upload resumes from byte 200,000.
                        if (importFile.FileSize <= existingNextByte)
                            msg = "The import file was found on the server. Would you like to use the existing file?";
                        else
                            msg = @"The import file has already been partially uploaded.  Would you like to resume the upload?";
                        useFile =
                            (MesaUtils.ShowMsgBoxQuestionYesNo(msg) == DialogResult.Yes);
                    }
                    if (useFile)
                    {
                        importFile.MesaObjId = existingFileId;
                        importFile.NextByte = existingNextByte;
                    }
                }
            }

            if (importFile.MesaObjId == Guid.Empty)
                importFile.MesaObjId = Guid.NewGuid();

            // Records when and at what percentage this run begins; a resumed upload starts above
            // zero.
            uploadStartTime = DateTime.Now;
            uploadStartPercent = GetPercent(importFile.NextByte, uploadFile.FileSize);
        }

        /// <summary>
        /// Runs on a worker thread: the main file first, then the optional .dbt memo file, then the
        /// optional fields file, with a check for a pause request before each. Any exception ends
        /// the work and reaches RunWorkerCompleted as e.Error. The main file's id becomes the
        /// result only when no pause is pending at the end.
        /// </summary>
        private void uploadWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Guid aImportFileId = Guid.Empty;
            if (uploadWorker.CancellationPending)
                e.Cancel = true;
            else
                aImportFileId = UploadFile(uploadFile, selectedImportType);

            if (uploadWorker.CancellationPending)
                e.Cancel = true;
            else
                UploadExtraDbtFile(uploadFile);

            if (uploadWorker.CancellationPending)
                e.Cancel = true;
            else
                UploadGoldmineFieldsFile(uploadFile.MesaObjId);

            if (uploadWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            e.Result = aImportFileId;

        }

        /// <summary>
        /// Uploads the specified file.
        /// </summary>
        private Guid UploadFile(MesaFile fileToUpload, MesaUtilities.UploadFileType importType)
        {
            // Sends the file in chunks starting at NextByte. A pause leaves NextByte just after
            // the last chunk the server accepted, and the next call carries on from there.
            if (uploadWorker.CancellationPending)
                return Guid.Empty;

            // Throws ImportException on a login, permission, missing-file or extension problem
            // before any byte is read.
            ValidateImportDataFile(fileToUpload.FilePathAndName, importType);

            if (uploadWorker.CancellationPending)
                return Guid.Empty;

            int idx = 0;
            double size = (double)fileToUpload.FileSize;
            string resultMsg = string.Empty;
            // For example, a 250,000-byte file with NextByte at 100,000 leaves 150,000 bytes to
            // send. A file already fully on the server leaves 0, and nothing is sent.
            fileToUpload.BytesRemaining = fileToUpload.FileSize - fileToUpload.NextByte;
            double pctCompl = 0.0;

            if (fileToUpload.BytesRemaining > 0)
            {
                using (FileStream fileStream = File.OpenRead(fileToUpload.FilePathAndName))
                {
                    if (fileStream == null) throw new Exception(
                        $"Could not read import file:{Environment.NewLine}{fileToUpload.FilePathAndName}");
                    // Seeking to NextByte is what makes resuming work; the bytes before it are
                    // already on the server.
                    fileStream.Position = (long)fileToUpload.NextByte;
                    byte[] outBytes = new byte[UploadByteSize];
                    // The loop also ends on a pause request. NextByte and BytesRemaining are
                    // already updated for every chunk the server accepted.
                    while (fileToUpload.BytesRemaining > 0)
                    {
                        if (uploadWorker.CancellationPending)
                            break;

                        // When fewer than 100000 bytes remain, the buffer is replaced by one of
                        // exactly the remaining length. For example, 30,000 bytes left gives a
                        // 30,000-byte array.
                        if (fileToUpload.BytesRemaining < 100000)
                            outBytes = new byte[(int)fileToUpload.BytesRemaining];
                        // idx is the count actually read, and NextByte, BytesRemaining and
                        // numberofUncompressedBytes all advance by it.
                        idx = fileStream.Read(outBytes, 0, outBytes.Length);
                        fileToUpload.numberofUncompressedBytes = idx;
                        fileToUpload.FileContents_Bytes = outBytes;
                        fileToUpload.NextByte += idx;
                        // NextByte is advanced before the request, so the file object already
                        // shows the position after this chunk. A non-empty reply is a server error
                        // and aborts the whole upload through the exception.
                        resultMsg = mesaApiUI.MesaUploadMakeRequest(fileToUpload, importType);
                        if (!String.IsNullOrEmpty(resultMsg))
                            throw new ImportException(resultMsg);
                        fileToUpload.BytesRemaining = fileToUpload.BytesRemaining - idx;
                        // For example, 100,000 of 250,000 bytes sent gives 40.0, reported as 40. A
                        // third of the file gives 33.33..., reported as 33.
                        pctCompl = ((double)fileToUpload.NextByte / size) * 100.0;

                        uploadWorker.ReportProgress((int)Math.Round(pctCompl, MidpointRounding.AwayFromZero));
                    }
                }
            }

            return fileToUpload.MesaObjId;
        }

        /// <summary>
        /// For GoldmineContacts and GoldmineHistory imports, looks beside the main file for a file
        /// with the same base name and a .dbt extension; contact1.dbf pairs with contact1.dbt in
        /// the same folder. That file is uploaded under the main file's id as GoldmineContactsMemo.
        /// If there is no such file, null is returned and nothing is sent.
        /// </summary>
        private MesaFile UploadExtraDbtFile(MesaFile mainFile)
        {
            MesaFile uploadedFile = null;
            if (selectedImportType == MesaUtilities.UploadFileType.GoldmineContacts
                || selectedImportType == MesaUtilities.UploadFileType.GoldmineHistory)
            {
                // Check if a corresponding .dbt, memo file exists.
                string filePath = Path.GetFileNameWithoutExtension(mainFile.FileName);
                string directory = Path.GetDirectoryName(mainFile.FilePathAndName);
                filePath += ".dbt";
                filePath = Path.Combine(directory, filePath);

                if (File.Exists(filePath))
                {
                    uploadedFile = new MesaFile();
                    uploadedFile.MesaObjId = mainFile.MesaObjId;
                    CheckForExistingFileOnServer(
                        filePath, MesaUtilities.UploadFileType.GoldmineContactsMemo, false, ref uploadedFile);
                    UploadFile(uploadedFile, MesaUtilities.UploadFileType.GoldmineContactsMemo);
                }
            }

            return uploadedFile;
        }

        /// <summary>
        /// Runs only for GoldmineContacts with the fields checkbox ticked. It uploads the file
        /// named in txtGoldmineFields under the main file's id. A path that does not exist is
        /// skipped, and null is returned.
        /// </summary>
        private MesaFile UploadGoldmineFieldsFile(Guid mainFileId)
        {
            MesaFile uploadedFile = null;
            if ((selectedImportType == MesaUtilities.UploadFileType.GoldmineContacts)
                && chkGoldmineFields.Checked)
            {
                string filePath = txtGoldmineFields.Text;

                if (File.Exists(filePath))
                {
                    uploadedFile = new MesaFile();
                    uploadedFile.MesaObjId = mainFileId;
                    CheckForExistingFileOnServer(
                        filePath, MesaUtilities.UploadFileType.GoldmineFields, false, ref uploadedFile);
                    UploadFile(uploadedFile, MesaUtilities.UploadFileType.GoldmineFields);
                }

            }

            return uploadedFile;

        }

        /// <summary>
        /// Checks run in order: session, import rights, file existence, then the extension for the
        /// type. The extension test is case-insensitive through ToLower, so DATA.CSV passes as
        /// .csv. Import types not listed in the switch get no extension check.
        /// </summary>
        private void ValidateImportDataFile(string filePath, MesaUtilities.UploadFileType fileType)
        {

            if (mesaApiUI == null || !mesaApiUI.LoggedIn)
                throw new ImportException("User not logged in.");

            if (!mesaApiUI.HasSecurityRights(UserPermissions.Import))
                throw new ImportException("You do not have rights to import.");

            if (!File.Exists(filePath))
                throw new ImportException("Import file was not found.");

            switch (fileType)
            {
                case MesaUtilities.UploadFileType.SalesperformaCsv:

                    if (Path.GetExtension(filePath).ToLower() != ".csv")
                        throw new ImportException("Import file must be of type .csv");
                    break;

                case MesaUtilities.UploadFileType.SalesperformaZip:

                    if (Path.GetExtension(filePath).ToLower() != ".zip")
                        throw new ImportException("Import file must be of type .zip");
                    break;

                case MesaUtilities.UploadFileType.GoldmineContacts:
                case MesaUtilities.UploadFileType.GoldmineHistory:
                case MesaUtilities.UploadFileType.GoldmineFields:

                    if (Path.GetExtension(filePath).ToLower() != ".dbf")
                        throw new ImportException("Import file must be of type .dbf");
                    break;

                case MesaUtilities.UploadFileType.GoldmineContactsMemo:

                    if (Path.GetExtension(filePath).ToLower() != ".dbt")
                        throw new ImportException("Import file must be of type .dbt");
                    break;
            }

        }

        /// <summary>
        /// Runs on the UI thread. UploadFile reports only a percentage, so UserState arrives null
        /// and UploadProgressUpdate falls back to its default text.
        /// </summary>
        private void uploadWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            int percent = e.ProgressPercentage;
            string userState = e.UserState as string;
            UploadProgressUpdate(percent, userState);
        }

        /// <summary>
        /// Passing -1 as the overall value leaves the overall progress bar untouched.
        /// </summary>
        private void UploadProgressUpdate(int percentComplete, string msg)
        {
            UploadProgressUpdate(percentComplete, -1, msg);
        }
        /// <summary>
        /// Sets the current-step bar and, when totalPercent is zero or more, the overall bar.
        /// Across the stages the overall bar is set to 0, 33, 66 and finally 100, as upload, server
        /// load and data preparation begin and preparation ends.
        /// </summary>
        private void UploadProgressUpdate(int percentComplete, int totalPercent, string msg)
        {
            // Update Progress Bar
            //
            if (percentComplete > 100) percentComplete = 100;
            else if (percentComplete < 0) percentComplete = 0;
            if (string.IsNullOrEmpty(msg) && percentComplete > 0 && percentComplete < 100)
                msg = "Uploading...";
            if (!string.IsNullOrEmpty(msg)) ultraLblUploadTimeLeft.Text = msg;
            ultraProgUploadCurStep.Value = percentComplete;
            if (totalPercent >= 0)
            {
                if (totalPercent > 100) totalPercent = 100;
                ultraProgUploadOverall.Value = totalPercent;
            }
        }

        /// <summary>
        /// On error, the wizard steps back if the user is still on the upload screen. On success,
        /// the file id is kept and the server load starts at once. If RestoreInBackground returns
        /// true, the wizard moves forward first and the load runs behind later pages. A cancel
        /// counts as a pause, and the button can resume it.
        /// </summary>
        private void uploadWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ultraLblUploadTimeLeft.Text = string.Empty;
            if (e.Error != null)
            {
                CustomExceptionHandler.HandleException(e.Error, false, true);
                if (GetCurrentKey() == ScreenKeyUpload)
                    MoveWizardBack();
            }
            else if (!e.Cancelled)
            {
                // The result arrives as an object; ParseGuid turns it back into the file id, which
                // is also kept on txtFileLocation.Tag.
                importDataFileId = e.Result.ParseGuid();
                UploadProgressUpdate(100, "UPLOAD COMPLETE");
                txtFileLocation.Tag = importDataFileId;
                if (RestoreInBackground())
                {
                    MoveWizardForward();
                }

                // Both flags are cleared so that the new file is loaded and prepared again rather
                // than treated as done.
                uploadedToSql = dataPrepared = false;
                BeginUploadToSqlAsync();
            }
            else
            {
                ultraLblUploadTimeLeft.Text = "Upload Paused";
            }
            EnableNavButtons();
        }

        #endregion

        #region ========== Restore methods ==========

        /// <summary>
        /// Starts the server-side load of the uploaded file. If either worker is busy, it only
        /// clears uploadedToSql; the busy worker's completion handler then sees the flag and calls
        /// back here. uploadedToSql is set true just before the worker starts, marking this load as
        /// current.
        /// </summary>
        private void BeginUploadToSqlAsync()
        {
            UploadProgressUpdate(0, 33, "Loading file on server");
            if (sqlUploadWorker.IsBusy || uploadWorker.IsBusy)
            {
                uploadedToSql = false;
                return;
            }

            if (!uploadedToSql)
            {

                // A SalesperformaZip import needs the server to accept the SQL login. A successful
                // check is cached in canRestoreToSql, so later calls skip it. On failure the flag
                // stays false and the user is sent to the SQL login screen.
                if (selectedImportType == MesaUtilities.UploadFileType.SalesperformaZip && !canRestoreToSql)
                {
                    canRestoreToSql = mesaApiUI.ImportServerCanRestoreActData(txtLogin.Text, txtPassword.Text);
                    if (!canRestoreToSql)
                    {
                        MesaUtils.ShowErrMsg(
                            "The SQL login provided was either invalid or did not have the necessary sysadmin privileges.");
                        if (GetCurrentKey() == ScreenKeyUpload)
                            MoveWizard(ScreenKeySQLLogin);
                        return;
                    }
                }

                uploadedToSql = true;
                // The status timer is enabled only when the load runs in the foreground, that is,
                // when RestoreInBackground returns false.
                timerGetUploadStatus.Enabled = !RestoreInBackground();
                sqlUploadWorker.RunWorkerAsync();

            }
        }

        /// <summary>
        /// CancelAsync does not interrupt the server call. Cancellation is noted only after the
        /// call returns, which is why the cancel button also calls CancelProcess for the file.
        /// </summary>
        private void sqlUploadWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = UploadToSQL(importDataFileId);
            if (sqlUploadWorker.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// Returns null without calling the server when no file id is set.
        /// </summary>
        private ImportUploadResults UploadToSQL(Guid importFileId)
        {
            ImportUploadResults results = null;
            if (importFileId != Guid.Empty)
            {
                results = mesaApiUI.Import_UploadFileToSQL(
                    importFileId, selectedImportType, txtLogin.Text, txtPassword.Text, cbxRememberPassword.Checked);
            }

            return results;
        }

        /// <summary>
        /// A cleared uploadedToSql means a new load was requested while this one ran, so this
        /// result is dropped and the load restarts. On error or cancel the flag is cleared so the
        /// stage can run again. On success, the database name from the results is kept for data
        /// preparation and group-by lookups, and preparation starts.
        /// </summary>
        private void sqlUploadWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!uploadedToSql)
            {
                BeginUploadToSqlAsync();
                return;
            }

            if (e.Error != null)
            {
                uploadedToSql = false;
                pnlLoading.Visible = false;
                CustomExceptionHandler.HandleException(e.Error, false, true);
                if (GetCurrentKey() == ScreenKeyUpload)
                    MoveWizardBack();
            }
            else if (e.Cancelled)
            {
                uploadedToSql = false;
                if (GetCurrentKey() == ScreenKeyUpload)
                    MoveWizardBack();
            }
            else
            {
                // _uploadResults is also what HasSchemaError and OnSchemaErrorLoaded read for
                // column errors.
                _uploadResults = e.Result as ImportUploadResults;
                if (_uploadResults != null)
                {
                    _databaseName = _uploadResults.DatabaseName;
                }

                if (GetCurrentKey() == ScreenKeyUpload)
                    UploadProgressUpdate(100, "FILE LOADED");

                dataPrepared = false;
                PrepareImportData();
            }
        }

        #endregion

        #region ========== Prepare Data methods ==========

        /// <summary>
        /// Follows the same pattern as BeginUploadToSqlAsync. If any of the three workers is busy,
        /// dataPrepared is cleared, and the completion handler that runs next restarts preparation.
        /// </summary>
        private void PrepareImportData()
        {
            UploadProgressUpdate(0, 66, "Preparing data for import");
            if (prepareDataWorker.IsBusy || sqlUploadWorker.IsBusy || uploadWorker.IsBusy)
            {
                dataPrepared = false;
                return;
            }

            if (!dataPrepared)
            {
                dataPrepared = true;
                timerGetUploadStatus.Enabled = !RestoreInBackground();
                prepareDataWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Asks the server to prepare the loaded database and returns its table list. With no file
        /// id, Result stays null.
        /// </summary>
        private void prepareDataWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string importDatabaseName = _databaseName;
            ImportTables newTableList = null;
            if (importDataFileId != Guid.Empty)
            {
                mesaApiUI.Import_PrepareDatabase(
                    importDataFileId, selectedImportType, ref importDatabaseName, out newTableList);
                e.Result = newTableList;
            }

            if (prepareDataWorker.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// The stale-stage checks come first: if the load or the preparation was requested again
        /// while this worker ran, that stage restarts and this result is dropped. Otherwise the
        /// table list is kept, and the next step depends on the current page. The upload page moves
        /// on, or to the schema-error page. The import page starts the import unless it is already
        /// running. The mapping page refreshes previews and shows a preview that was waiting for
        /// data.
        /// </summary>
        private void prepareDataWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!uploadedToSql)
            {
                BeginUploadToSqlAsync();
                return;
            }

            if (!dataPrepared)
            {
                PrepareImportData();
                return;
            }

            pnlLoading.Visible = false;
            if (e.Error != null)
            {
                dataPrepared = false;
                CustomExceptionHandler.HandleException(e.Error, false, true);
                if (GetCurrentKey() == ScreenKeyUpload)
                    MoveWizardBack();
            }
            else if (e.Cancelled)
            {
                dataPrepared = false;
                if (GetCurrentKey() == ScreenKeyUpload)
                    MoveWizardBack();
            }
            else
            {
                // tableList is what LoadDefaultObjects and its helpers read when they build
                // default objects and links.
                tableList = e.Result as ImportTables;
                if (GetCurrentKey() == ScreenKeyUpload)
                {
                    UploadProgressUpdate(100, 100, "Data prepared for import");
                    if (HasSchemaError())
                        MoveWizard(ScreenKeySchemaError);
                    else
                        MoveWizardForward();
                }
                else if (GetCurrentKey() == ScreenKeyImport && (!this.importWorker.IsBusy))
                {
                    BeginImport();
                }
                else if (GetCurrentKey() == ScreenKeyMapping)
                {
                    UpdatePreviews();
                    if (showPreviewForm)
                    {
                        showPreviewForm = false;
                        ShowImportData();
                    }
                }

            }

        }

        #endregion

        /// <summary>
        /// Schema errors count only for SalesperformaCsv imports whose load results list at least
        /// one column error.
        /// </summary>
        private bool HasSchemaError()
        {
            return (selectedImportType == UploadFileType.SalesperformaCsv
                    && _uploadResults != null
                    && _uploadResults.ColumnErrors != null
                    && _uploadResults.ColumnErrors.Count > 0);
        }

        /// <summary>
        /// One button serves four roles, in this order of precedence: pausing the file upload,
        /// cancelling the server load, cancelling data preparation, or, with nothing running,
        /// starting or resuming the upload. The two server-side stages are also stopped on the
        /// server through CancelProcess with the current file id.
        /// </summary>
        private void ultraBtnUploadCancel_Click(object sender, System.EventArgs e)
        {
            if (uploadWorker != null && uploadWorker.IsBusy)
            {
                ultraBtnUploadCancel.Enabled = false;
                ultraBtnUploadCancel.Text = "Pausing...";
                uploadWorker.CancelAsync();
            }
            else if (sqlUploadWorker != null && sqlUploadWorker.IsBusy)
            {
                ultraBtnUploadCancel.Enabled = false;
                ultraBtnUploadCancel.Text = "Cancelling...";
                sqlUploadWorker.CancelAsync();
                mesaApiUI.CancelProcess(importDataFileId);
            }
            else if (prepareDataWorker != null && prepareDataWorker.IsBusy)
            {
                ultraBtnUploadCancel.Enabled = false;
                ultraBtnUploadCancel.Text = "Cancelling...";
                prepareDataWorker.CancelAsync();
                mesaApiUI.CancelProcess(importDataFileId);
            }
            else
            {
                BeginUploadAsync();
            }
        }

        private void BeforeLeaveUpload()
        {
            ClearProcess();
        }

        private bool ValidateSchemaErrorPage(bool showMessage)
        {
            bool retVal = false;

            if (showMessage)
            {
                MesaUtils.ShowErrMsg("Please fix all listed errors.");
            }

            return retVal;
        }

        /// <summary>
        /// Builds one line per column error, numbering columns from 1 and joining them as a list.
        /// Indices 0, 2 and 4 become "1, 3 and 5", and indices 0 and 1 become "1 and 2". With
        /// errors, the uploaded data is dropped and the flags are reset, so the import must start
        /// over. With none, the wizard moves straight to the settings page.
        /// </summary>
        private void OnSchemaErrorLoaded()
        {
            StringBuilder sb = new StringBuilder();
            if (selectedImportType == MesaUtilities.UploadFileType.SalesperformaCsv
                && _uploadResults != null
                && _uploadResults.ColumnErrors != null
                && _uploadResults.ColumnErrors.Count > 0)
            {
                ImportColumnError curError;
                StringBuilder columns = new StringBuilder();
                for (int i = 0; i < _uploadResults.ColumnErrors.Count; i++)
                {
                    curError = _uploadResults.ColumnErrors[i];
                    // Resetting Length reuses the builder, so each error lists only its own
                    // columns.
                    columns.Length = 0;
                    for (int j = 0; j < curError.ColumnIndices.Count; j++)
                    {
                        if (j > 0)
                        {
                            if (j == curError.ColumnIndices.Count - 1)
                                columns.Append(" and ");
                            else
                                columns.Append(", ");
                        }
                        // N0 adds group separators, so index 999 shows as column 1,000.
                        columns.AppendFormat("{0:N0}", curError.ColumnIndices[j] + 1);
                    }
                    if (curError.ErrorType == ImportColumnErrorType.EmptyName)
                    {
                        if (curError.ColumnIndices.Count == 1)
                            sb.AppendFormat("Column {0} does not have a name.{1}", columns, Environment.NewLine);
                        else
                            sb.AppendFormat("Columns {0} do not have names.{1}", columns, Environment.NewLine);
                    }
                    else if (curError.ErrorType == ImportColumnErrorType.DuplicateName)
                    {
                        sb.AppendFormat("Columns {0} have the same name: {1}.{2}",
                                        columns, curError.ColumnName, Environment.NewLine);
                    }

                }
            }
            if (sb.Length > 0)
            {
                // Only with radioLocal is the server table deleted and uploadFile dropped. The
                // next upload then starts as a new file instead of reusing the old id.
                if (radioLocal.Checked)
                {
                    mesaApiUI.Import_DeleteTable(importDataFileId, true);
                    txtFileLocation.Tag = Guid.Empty;
                    uploadFile = null;
                }

                importDataFileId = Guid.Empty;
                uploadedToSql = dataPrepared = false;

                txtSchemaErrors.Text = sb.ToString();
            }
            else
            {
                MoveWizard(ScreenKeySettings);
            }
        }


        #region ========== Settings methods ==========

        /// <summary>
        /// Lays out the settings-file options only when the import type differs from the one cached
        /// in the group box Tag. The cast of -1 makes the first visit always differ.
        /// </summary>
        private void LoadSettingsPage()
        {
            UploadFileType gbType = (UploadFileType)(-1);
            if (ultraGbxSettingsFile.Tag is UploadFileType) 
                gbType = (UploadFileType)ultraGbxSettingsFile.Tag;
            if (gbType != selectedImportType)
            {
                bool showSystemDefault = false;
                int top = rdoSettingsFileDefault.Top;
                List<Control> controlList = new List<Control>(ultraGbxSettingsFile.Controls.Count);
                if (showSystemDefault)
                {
                    rdoSettingsFileDefault.Visible = true;

                    controlList.Add(rdoSettingsFileDefault);
                    controlList.Add(rdoSettingsFileLoad);
                    controlList.Add(pnlSettingsFileLoad);
                    controlList.Add(rdoSettingsFileBlank);
                }
                else
                {
                    rdoSettingsFileDefault.Visible = false;

                    controlList.Add(rdoSettingsFileBlank);
                    controlList.Add(rdoSettingsFileLoad);
                    controlList.Add(pnlSettingsFileLoad);
                }

                Control ctrl = null;
                // Stacks the controls 6 pixels apart. Starting at top 10 with a 20-pixel button,
                // the next control goes at 36.
                for (int i = 0; i < controlList.Count; i++)
                {
                    ctrl = controlList[i];
                    ctrl.Location = new Point(ctrl.Left, top);
                    top = top + 6 + ctrl.Height;
                }

                // Makes sure one visible option is selected: the default option when it is shown,
                // otherwise the blank option.
                if (!rdoSettingsFileBlank.Checked
                    && !rdoSettingsFileLoad.Checked
                    && (!rdoSettingsFileDefault.Checked || !rdoSettingsFileDefault.Visible))
                {
                    if (rdoSettingsFileDefault.Visible)
                        rdoSettingsFileDefault.Checked = true;
                    else
                        rdoSettingsFileBlank.Checked = true;
                }

                ultraGbxSettingsFile.Tag = selectedImportType;
            }

            EnableNavButtons();
            EnableSettingsFileLoadControls();

        }

        private void EnableSettingsFileLoadControls()
        {
            ultraTxtSettingsFile.Enabled = rdoSettingsFileLoad.Checked;
        }

        /// <summary>
        /// The page passes unless the load option is chosen with no settings file id on the text
        /// box Tag.
        /// </summary>
        private bool ValidateSettingsFilePage(bool showMessage)
        {
            bool retVal = false;

            if (!rdoSettingsFileLoad.Checked || ultraTxtSettingsFile.Tag.ParseGuid() != Guid.Empty) 
                retVal = true;


            if (!retVal && showMessage) 
                MesaUtils.ShowInfoMsg("Please select a settings file to load.");

            return retVal;

        }

        private void rdoSettingsFileLoad_CheckedChanged(object sender, EventArgs e)
        {
            EnableSettingsFileLoadControls();
            EnableNavButtons();
        }

        private void ultraBtnSettingsFileSelect_Click(object sender, EventArgs e)
        {
            SettingsFileShowDialog();
            EnableNavButtons();
        }

        /// <summary>
        /// On OK with a chosen id, the load option is selected and the file's name and id are
        /// stored on the text box. If the dialog was closed otherwise but files were deleted in it,
        /// any stored reference to a deleted file is cleared, falling back to the blank option.
        /// Returns the chosen id, or Guid.Empty.
        /// </summary>
        private Guid SettingsFileShowDialog()
        {
            Guid fileId = Guid.Empty;
            string fileName = string.Empty;

            SelectSettingsFile selection = new SelectSettingsFile(mesaApiUI, selectedImportType);
            if (selection.ShowDialog(this) == DialogResult.OK && selection.ResultId != Guid.Empty)
            {
                fileId = selection.ResultId;
                fileName = selection.ResultName;
                rdoSettingsFileLoad.Checked = true;
                ultraTxtSettingsFile.Text = fileName;
                ultraTxtSettingsFile.Tag = fileId;
            }
            else if (selection.DeletedFiles != null)
            {
                if (importSettingsFileId != Guid.Empty && selection.DeletedFiles.Contains(importSettingsFileId))
                    importSettingsFileId = Guid.Empty;

                Guid curFileId = ultraTxtSettingsFile.Tag.ParseGuid();
                if (curFileId != Guid.Empty && selection.DeletedFiles.Contains(curFileId))
                {
                    rdoSettingsFileBlank.Checked = true;
                    ultraTxtSettingsFile.Text = string.Empty;
                    ultraTxtSettingsFile.Tag = Guid.Empty;
                }
            }
            return fileId;
        }


        private void BeforeLeaveSettingsFile()
        {
            // determine settings file, if any; clear mapping info if different than before
            // import settings file

            Guid settingsFileId = Guid.Empty;
            // loadDefaults changes only for the default and blank options; choosing load leaves it
            // as it was. Switching from a loaded file to blank turns a non-empty id into
            // Guid.Empty, which clears the mapping below.
            if (rdoSettingsFileDefault.Checked)
            {
                loadDefaults = true;
            }
            else if (rdoSettingsFileLoad.Checked)
            {
                settingsFileId = ultraTxtSettingsFile.Tag.ParseGuid();
            }
            else if (rdoSettingsFileBlank.Checked)
            {
                loadDefaults = false;
                // no file selected
            }

            // clear mapping info if selection changed
            if (importSettingsFileId != settingsFileId)
                ClearMappingScreen();

            importSettingsFileId = settingsFileId;
        }
        #endregion

        /// <summary>
        /// Event handlers stay suppressed while tables, fields and objects load, and the finally
        /// block turns them back on even if a load throws. Objects come from the chosen settings
        /// file unless the tree already holds that file, as recorded in tvItems.Tag. Failing that,
        /// they come from defaults when loadDefaults is set and no objects exist, and otherwise
        /// from the current object list. Item rows are updated after events are back on.
        /// </summary>
        private void LoadMappingPage()
        {
            try
            {
                LoadSplittersFromRegistry();

                supressEvents = true;

                this.LoadImportTables();

                this.LoadSourceFieldList();

                Guid objsFileId = tvItems.Tag.ParseGuid();
                if (importSettingsFileId != Guid.Empty && (objsFileId != importSettingsFileId))
                {
                    SettingsFileLoad(importSettingsFileId);
                }
                else if (ShouldLoadDefaultObjects())
                {
                    LoadDefaultObjects();
                }
                else
                {
                    LoadImportObjects();
                }

                SelectDefaultObject();
            }
            finally
            {
                supressEvents = false;
            }

            UpdateItemRows();
        }

        private bool ShouldLoadDefaultObjects()
        {
            // Defaults are built only while the object list is empty, so a return visit keeps the
            // objects already there.
            return this.loadDefaults && (objectList == null || objectList.Count == 0);
        }

        /// <summary>
        /// Rebuilds objects from scratch: one per main table with a known default type, then a link
        /// for each pair that the table list links, with the earlier table as parent. With tables
        /// A, B and C, the pairs tested are A-B, A-C and B-C.
        /// </summary>
        private void LoadDefaultObjects()
        {
            this.objectList.Clear();
            this.topLevelObjectList.Clear();
            this.linkList.Clear();

            List<ImportDataTable> mainTableList = null;
            if (tableList != null)
                mainTableList = tableList.GetMainTables();

            if (mainTableList != null && mainTableList.Count > 0)
            {
                // First create all import objects
                //
                List<ImportObjectNew> objList = new List<ImportObjectNew>(mainTableList.Count);
                ImportObjectNew newImportObject = null;
                ImportDataTable curTable = null;
                for (int i = 0; i < mainTableList.Count; i++)
                {
                    curTable = mainTableList[i];
                    newImportObject = LoadDefaultObjects(curTable);
                    if (newImportObject != null) objList.Add(newImportObject);
                }

                // Setup peer level links
                //
                ImportObjectNew parentObject = null;
                ImportObjectNew childObject = null;
                for (int i = 0; i < objList.Count - 1; i++)
                {
                    parentObject = objList[i];
                    if (parentObject != null)
                    {
                        for (int j = i + 1; j < objList.Count; j++)
                        {
                            childObject = objList[j];
                            if (tableList.GetLink(parentObject.TableName, childObject.TableName) != null)
                                this.LinkObjects(parentObject, childObject, false);
                        }
                    }
                }
            }
            else
            {
                // Without any main tables, a fixed two-object default is built. The first object's
                // name field maps to a static string holding the linked object's number and
                // default name.
                ImportObjectNew company = AddItem(false, 4, string.Empty, true);
                ImportObjectNew correspondence = AddLinkedItem(company, 3);
                FieldMap nameField = new FieldMap(company);

                nameField.FieldType = 1025;
                nameField.SourceField = new FieldExpression();
                nameField.SourceField.Field = correspondence.ObjectNumber.ToString();
                nameField.SourceField.DisplayName = correspondence.DefaultName;
                nameField.SourceField.IsStaticString = true;

                company.FieldMappings.Add(nameField);
            }

            LoadImportObjects();
        }

        /// <summary>
        /// Returns null for a table whose default type is zero, negative or absent from the schema,
        /// so the caller skips it. The table's mapped field maps are added as the same objects, not
        /// copies, after their table display name is set. Mappings from child tables are added
        /// next.
        /// </summary>
        private ImportObjectNew LoadDefaultObjects(ImportDataTable curTable)
        {
            ImportObjectNew importObject = null;
            if (curTable != null && curTable.DefaultTorlaroType > 0 && MesaSchema.Instance.ObjectExists(curTable.DefaultTorlaroType))
            {
                importObject = AddItem(false, curTable.DefaultTorlaroType, curTable.TableName, true);

                FieldMap curFieldMap = null;
                for (int i = 0; i < curTable.ImportObject.FieldMappings.Count; i++)
                {
                    curFieldMap = curTable.ImportObject.FieldMappings[i];
                    if (curFieldMap != null && curFieldMap.IsMapped)
                    {
                        curFieldMap.SourceField.TableDisplayName = curTable.NamePlural;
                        importObject.FieldMappings.Add(curFieldMap);
                    }
                }
                LoadDefaultChildObjects(ref importObject);
            }
            return importObject;
        }

        /// <summary>
        /// For each secondary link to a different child table that has field mappings, fetches the
        /// distinct values of the child's group-by column from the prepared database. Two or more
        /// values give one set of mappings per value: values Home and Work add the child's fields
        /// twice. One value, or no group-by column, gives one set with an empty group value. A
        /// group-by column with no values adds nothing.
        /// </summary>
        private void LoadDefaultChildObjects(ref ImportObjectNew importObject)
        {
            if (importObject != null && tableList != null)
            {
                List<ImportLink> linkList = tableList.GetSecondaryLinks(importObject.TableName);
                if (linkList != null && linkList.Count > 0)
                {
                    ImportLink curLink;
                    List<string> groupByValues = null;
                    int groupByValueCount = 0;
                    for (int i = 0; i < linkList.Count; i++)
                    {
                        curLink = linkList[i];
                        if (!StringsAreEqual(importObject.TableName, curLink.ChildTable.TableName)
                            && ImportObjectNew.HasFieldMappings(curLink.ChildTable.ImportObject))
                        {
                            groupByValues = mesaApiUI.ImportGetGroupByFieldValues(_databaseName, curLink);
                            if (groupByValues != null)
                                groupByValueCount = groupByValues.Count;
                            else
                                groupByValueCount = 0;

                            if (groupByValueCount > 1)
                            {
                                for (int j = 0; j < groupByValues.Count; j++)
                                {
                                    LoadDefaultChildObjects(curLink, groupByValues[j], ref importObject);
                                }
                            }
                            else if (groupByValueCount == 1 || string.IsNullOrEmpty(curLink.ChildTable.GroupByColumn))
                            {
                                LoadDefaultChildObjects(curLink, string.Empty, ref importObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each mapped child field that exists in the schema into the parent object. Each
        /// copy is tagged with the parent table, the group value and the schema label. The parent
        /// field type found from the group value is applied only when it is positive.
        /// </summary>
        private void LoadDefaultChildObjects(ImportLink curLink, string groupByValue,
                                             ref ImportObjectNew importObject)
        {
            FieldMap curFieldMap = null;
            FieldMap newFieldMap = null;

            int parentObjectType = curLink.ParentTable.ImportObject.ObjectType;
            int childObjectType = curLink.ChildTable.ImportObject.ObjectType;
            int parentFieldType = mesaApiUI.Schema.ItemTypeByLabel(parentObjectType, childObjectType, groupByValue);
            for (int i = 0; i < curLink.ChildTable.ImportObject.FieldMappings.Count; i++)
            {
                curFieldMap = curLink.ChildTable.ImportObject.FieldMappings[i];
                // A mapped field whose item is missing from the schema is skipped.
                if (curFieldMap.IsMapped)
                {
                    if (mesaApiUI.Schema.ItemExists(curFieldMap.ObjectType, curFieldMap.FieldType))
                    {
                        newFieldMap = new FieldMap(curFieldMap);
                        newFieldMap.ParentObjectType = parentObjectType;
                        newFieldMap.DisplayName = mesaApiUI.Schema.ItemLabelGet(curFieldMap.ObjectType, curFieldMap.FieldType);
                        newFieldMap.SourceField.TableDisplayName = curLink.ChildTable.NamePlural;
                        newFieldMap.SourceField.ParentTable = curLink.ParentTable.TableName;
                        newFieldMap.SourceField.GroupByValue = groupByValue;
                        newFieldMap.ParentFieldName = groupByValue;
                        if (parentFieldType > 0)
                            newFieldMap.ParentFieldType = parentFieldType;

                        UpdateSourceData(ref newFieldMap);
                        importObject.FieldMappings.Add(newFieldMap);
                    }
                }
            }
        }
    }
}
