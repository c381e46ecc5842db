/*
 * Clears what imported files left behind, one batch step at a time. Prepare sizes totalCount, then
 * DoWork runs ClearImport. When deleteFile is set, a first pass drops each file's reference and
 * keeps the import types that call returns, keyed by file id. A second pass removes the SQL data
 * for each type of each file, and with deleteFile also removes the file from the hard drive.
 * processedCount rises per step, and NeedToStopBatch is checked between steps so the job can halt
 * part way.
 */
using Mesa;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Torlaro {
    public class CBBatchJobImportClear : CBBatchJob {
        // This is a list of imported files that we will  clear the tables
        private List<Guid> importFiles;
        // This is if we must delete the file from the server also.
        private bool deleteFile = false;

        // We will use these variables to find out what tables to delete or tables to drop, and if we need to delete from hard drive
        private Dictionary<Guid, List<UploadFileType>> importTypes;



        /// <summary>
        /// The dictionary is created only for a non-null list. ClearImport reads it only when the
        /// list has items, so a null list never reaches it.
        /// </summary>
        public CBBatchJobImportClear(BatchJobEventHandler batchJobEventHandler, Guid id, List<Guid> importFiles, bool deleteFile)
            : base(batchJobEventHandler, id, string.Empty, BatchJobType.CBBatchJobImportClear) {
            this.importFiles = importFiles;
            this.deleteFile = deleteFile;
            if (importFiles != null) {
                importTypes = new Dictionary<Guid, List<UploadFileType>>(importFiles.Count);
            }
        }


        internal override void Prepare() {
            base.Prepare();

            if (importFiles != null) {
                if (this.deleteFile) {
                    // Counts three steps per file: reference removal, SQL delete and disk delete.
                    // For example, 2 files give 6. That matches a file with one import type; each
                    // further type adds two more steps in ClearImport.
                    totalCount = (importFiles.Count * 3);
                } else {
                    totalCount = importFiles.Count;
                }
            }
        }


        protected override void DoWork() {
            try {
                ClearImport();
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        private void ClearImport() {
            try {
                // A null or empty list finishes the job with nothing done.
                if (importFiles != null && importFiles.Count > 0) {
                    if (this.NeedToStopBatch())
                        return;

                    Guid importFileId = Guid.Empty;
                    // This local list hides the importTypes field, so the dictionary is reached
                    // through this.importTypes.
                    List<UploadFileType> importTypes = null;
                    UploadFileType importType = UploadFileType.INVALID;

                    // First we need to get all the types this guid is used for
                    if (this.deleteFile) {
                        for (int i = 0; i < importFiles.Count; i++) {
                            if (this.NeedToStopBatch())
                                return;
                            importFileId = importFiles[i];
                            // The types returned here are kept for the second pass. A file id that
                            // appears twice makes Dictionary.Add throw, and the outer catch then
                            // ends the job.
                            importTypes = ServerData.Import_DeleteDataFileReference(this.LoggedInUser, importFileId);
                            this.importTypes.Add(importFileId, importTypes);
                            processedCount++;
                        }
                    }

                    if (this.NeedToStopBatch())
                        return;

                    // Then we need to delete all tables linked to this guid.
                    for (int i = 0; i < importFiles.Count; i++) {
                        if (this.NeedToStopBatch())
                            return;

                        importFileId = importFiles[i];
                        // Without deleteFile the dictionary stays empty, so every file's types are
                        // read from its stored properties instead.
                        if (this.importTypes.ContainsKey(importFileId)) {
                            importTypes = this.importTypes[importFileId];
                        } else {
                            importTypes = GetImportTypes(importFileId);
                        }

                        // A null list from GetImportTypes skips the file without counting any
                        // step.
                        for (int j = 0; importTypes != null && j < importTypes.Count; j++) {
                            importType = importTypes[j];
                            DeleteFromSQL(importFileId, importType);
                            processedCount++;
                            if (this.NeedToStopBatch())
                                return;

                            // Each type's disk copy is removed right after its SQL data, with the
                            // type passed so the matching file is chosen.
                            if (this.deleteFile) {  //Delete file from hard drive
                                ServerData.Import_DeleteDataFileFromHardDrive(this.LoggedInUser, importFileId, importType);
                                processedCount++;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }


        //===============================================================
        // This code was copied straight over to use the batch job,
        // Mesa object to the server all directly.
        private void DeleteFromSQL(Guid importFileId, UploadFileType typeOfImport) {
            // The CSV kinds all drop the one fixed ImportTable. A restore drops the database whose
            // name comes from the file id. ZIP, INVALID and any other type remove nothing but
            // still count as a step.
            switch (typeOfImport) {
                case UploadFileType.AccountCSV:
                case UploadFileType.CSV:
                case UploadFileType.OGFormat:
                    // simply delete the ImportTable
                    DeleteTable("ImportTable");
                    break;
                case UploadFileType.RestoreFromBackup:
                    DeleteDatabase(MappingObject.GetRestoreDbName(importFileId));
                    break;
                case UploadFileType.ZIP:
                    break;
                default:
                    break;
            }
        }

        private void DeleteTable(string tableName) {
            if (!string.IsNullOrEmpty(tableName)) {
                StringBuilder sb = new StringBuilder();

                // The drop runs only if sysobjects holds a user table of that name, so a missing
                // table causes no error. The brackets quote the name.
                sb.AppendFormat("IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[{0}]') ", tableName);
                sb.Append("AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
                sb.AppendFormat("DROP TABLE [{0}] ", tableName);

                this.LoggedInUser.mesaDAL.RunWork(sb.ToString());
            }
        }

        private void DeleteDatabase(string dbName) {
            ServerData.DropDatabase(this.LoggedInUser, dbName);
        }

        private List<UploadFileType> GetImportTypes(Guid importFileId) {
            List<UploadFileType> importTypes = null;
            DataTable importFile = ServerData.ImportFileGetProperties(this.LoggedInUser, importFileId);

            // Returns null when there are no rows or no importtype column. Otherwise each row
            // gives one type, and a value that cannot be parsed becomes INVALID, which
            // DeleteFromSQL skips.
            if (importFile != null && importFile.Rows.Count > 0 && importFile.Columns.Contains("importtype")) {
                importTypes = new List<UploadFileType>(importFile.Rows.Count);
                UploadFileType importType = UploadFileType.INVALID;
                for (int i = 0; i < importFile.Rows.Count; i++) {
                    importType = MesaUtilsBase.ParseEnumerator(importFile.Rows[i]["importtype"], UploadFileType.INVALID);
                    importTypes.Add(importType);
                }
            }

            return importTypes;
        }

    }
}
