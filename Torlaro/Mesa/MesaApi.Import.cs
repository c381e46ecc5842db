/*
 * Client-side wrappers that turn import, import-settings, hierarchy-lookup and mail-merge
 * operations into server requests and unpack the replies. Each method follows the same path: it
 * builds a CBRequest from a request type, a method id and that method's parameter count, fills the
 * named parameter slots, sends it with Request, and reads typed values back from the CBResponse.
 * Most methods also check for regular-user rights before the exchange and wrap the exchange in a
 * try block that logs failures through AddinExceptionHandler with the UI muted, then return a
 * default such as null, Guid.Empty, false or -1. A few methods have no try block, so their
 * exceptions reach the caller. Ids returned by some calls (file ids, import ids, settings ids) are
 * the inputs of others, so callers carry them between calls; these methods keep no import state of
 * their own.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using MesaApi;
using MesaUtilities;
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using MesaSystem;
using EntLibExceptionHandling = Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace Mesa
{
	public partial class MesaApi : Mesa.IDataDictionaryModel, Mesa.IChartModel, Mesa.IChartPagesModel, Mesa.IFormulaProcessorModel
    {
        #region IFormulaProcessorModel Members

        /// <summary>
        /// Asks the server for the children of parentID, filtered by itemType, and returns them as
        /// a DataSet. Unlike the import methods below, it makes no rights check. It returns null
        /// when Request reports failure or when an exception is logged.
        /// </summary>
        public System.Data.DataSet LookupGetHierarchyChildren(System.Guid parentID, int itemType)
        {
            System.Data.DataSet result = null;
            try
            {
                // __PARAM_COUNT sizes the request for this method's parameter set, so every
                // SetRequestParam call must use a slot from that same
                // RequestParms_Get_LookupHierarchyChildren set.
                CBRequest request = this.BuildRequest(
                    RequestResponseParameters.RequestType.Get,
                    RequestResponseParameters.RequestMethodId.LookupGetHierarchyChildren,
                    RequestResponseParameters.RequestParms_Get_LookupHierarchyChildren.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_LookupHierarchyChildren.ParentID, parentID);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_LookupHierarchyChildren.Type, itemType);
                CBResponse response;
                // The count passed here (1) equals the number of values read back. Every counted
                // Request call in this file follows that pattern, for example 2 where two outputs
                // are read. The response is touched only when Request returns true.
                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam<System.Data.DataSet>(RequestResponseParameters.ResponseParms_Get_LookupHierarchyChildren.DataSet);
                }
            }
            catch (Exception ex)
            {
                // The log message is the class and method name, here "MesaApi
                // LookupGetHierarchyChildren". The exception is handed over with muteUI true,
                // Guid.Empty and null, and it is not rethrown, so control falls through to return
                // the still-null result.
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "LookupGetHierarchyChildren");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
            return result;
        }

        #endregion

        //import data methods
        public System.Guid Import_Prepare(MappingObject mappingObject, System.Guid importFileId, string databaseName, out System.Data.DataTable addedClasses)
        {
            // Guid.Empty is what the caller gets if the request fails or throws after the rights
            // check has passed.
            System.Guid result = System.Guid.Empty;
            addedClasses = null;
            // The rights check sits outside the try block, so this exception reaches the caller
            // instead of being logged and swallowed. The same placement is used in every import
            // method that checks rights.
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                // This overload fills the request through the ref argument rather than returning
                // it. It uses RequestType.Other with the ImportPrepare method id.
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportPrepare, RequestResponseParameters.RequestParms_Other_ImportPrepare.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepare.FileId, importFileId);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepare.MappingObject, mappingObject);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepare.DatabaseName, databaseName);

                // Two values are read on success: the table of added classes and the import id.
                if (this.Request(request, 2, out response))
                {
                    // Because of the "as" cast, addedClasses stays null if the reply value is
                    // missing or is not a DataTable.
                    addedClasses = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportPrepare.ClassesTable) as System.Data.DataTable;
                    // The raw reply value is converted with ParseGuid before it becomes the
                    // method's return value. That return value is the id the caller later passes
                    // as importId.
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportPrepare.ImportId).ParseGuid();
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_Prepare");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Sends the file id, the mapping and the import id from an earlier prepare step, and reads
        /// the added-fields table into addedFields. It has no return value; on any logged failure
        /// addedFields stays null.
        /// </summary>
        public void Import_Commit(MappingObject mappingObject, System.Guid importFileId, Guid importId, out System.Data.DataTable addedFields)
        {
            // The out value is cleared before the rights check, so every path that returns
            // normally leaves it defined.
            addedFields = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request = null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportCommit, RequestResponseParameters.RequestParms_Other_ImportCommit.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportCommit.FileId, importFileId);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportCommit.MappingObject, mappingObject);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportCommit.ImportId, importId);

                // Only one value, the ClassesFields table, is read from a successful reply.
                if (this.Request(request, 1, out response))
                {
                    addedFields = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportCommit.ClassesFields) as System.Data.DataTable;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_Commit");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Deletes the server-side data for importId. It makes no rights check and returns nothing.
        /// It uses the Request overload without a count, and the reply is not read, so the caller
        /// sees nothing on failure; exceptions are only logged.
        /// </summary>
        public void ImportDeleteData(Guid importId)
        {
            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportDeleteData, RequestResponseParameters.RequestParms_Other_ImportDeleteData.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportDeleteData.ImportId, importId);

                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "ImportDeleteData");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Lists the data files available on the server for the given import type. It returns null
        /// if the rights check passes but the request fails, throws, or replies with something
        /// other than a DataTable.
        /// </summary>
        public System.Data.DataTable Import_GetServerDataFiles(UploadFileType typeOfImport)
        {
            System.Data.DataTable result = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request= null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetServerDataFiles, RequestResponseParameters.RequestParms_Get_ImportGetServerDataFiles.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetServerDataFiles.ImportType, typeOfImport);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetServerDataFiles.AvailableFiles) as System.Data.DataTable;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetServerDataFiles");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Single-item front end to Import_DeleteTables. When importFile is Guid.Empty, nothing
        /// happens at all: no rights check and no request.
        /// </summary>
        public void Import_DeleteTable(System.Guid importFile, bool deleteFile)
        {
            if (importFile != System.Guid.Empty)
            {
                // The id is wrapped in a one-element list so that single and batch deletes go
                // through the same ImportDeleteServerTable request.
                List<System.Guid> files= new List<System.Guid>(1);
                files.Add(importFile);
                this.Import_DeleteTables(files, deleteFile);
            }
        }
        /// <summary>
        /// Sends every id in importFiles in one request, together with the deleteFiles flag. The
        /// reply is not read, so only exceptions are logged. An empty or null list is passed on
        /// as-is without any local check.
        /// </summary>
        public void Import_DeleteTables(System.Collections.Generic.List<System.Guid> importFiles, bool deleteFiles)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to remove an import settings file.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportDeleteServerTable, RequestResponseParameters.RequestParms_Other_ImportDeleteServerTable.__PARAM_COUNT);
                // The whole list goes into the single ImportIds slot rather than one request per
                // id.
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportDeleteServerTable.ImportIds, importFiles);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportDeleteServerTable.DeleteFiles, deleteFiles);

                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_DeleteTables");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Removes the import settings file identified by guid through an ImportDeleteSettings
        /// request. The reply is not read, and failures are only logged.
        /// </summary>
        public void SettingsFile_Remove(Guid guid)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to remove an import settings file.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportDeleteSettings, RequestResponseParameters.RequestParms_Other_ImportDeleteSettings.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportDeleteSettings.FileId, guid);

                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "SettingsFile_Remove");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Saves settingsFile on the server and returns the file id the server assigns. It returns
        /// Guid.Empty when the request fails or throws.
        /// </summary>
        public System.Guid ImportSaveSettings(ImportSettingsFile settingsFile)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to save an import settings file.");

            System.Guid result = System.Guid.Empty;
            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportSaveSettings, RequestResponseParameters.RequestParms_Other_ImportSaveSettings.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportSaveSettings.SettingsFile, settingsFile);

                if (this.Request(request, 1, out response))
                {
                    // The FileId reply value goes through ParseGuid, as in Import_Prepare.
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportSaveSettings.FileId).ParseGuid();
                }
            }
            catch (Exception ex)
            {
                // The catch block resets result to Guid.Empty, so every logged failure ends in the
                // same empty id.
                result = System.Guid.Empty;
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "ImportSaveSettings");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Loads a settings file together with the data file id and database name it is to be
        /// applied to. It returns null on failure, or when the reply is not an ImportSettingsFile.
        /// </summary>
        public ImportSettingsFile ImportLoadSettings(System.Guid settingsFileId, System.Guid dataFileId, string databaseName)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to load an import settings file.");

            ImportSettingsFile result = null;
            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetSettings, RequestResponseParameters.RequestParms_Get_ImportGetSettings.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSettings.FileId, settingsFileId);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSettings.DataFileId, dataFileId);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSettings.DatabaseName, databaseName);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetSettings.SettingsFile) as ImportSettingsFile;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "ImportLoadSettings");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Lists the saved settings files on the server for the given import type. It returns null
        /// on failure or when the reply is not a DataTable.
        /// </summary>
        public DataTable Import_GetServerSettingsFiles(UploadFileType typeOfImport)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to view import settings files.");

            DataTable result = null;
            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetSettingsList, RequestResponseParameters.RequestParms_Get_ImportGetSettingsList.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSettingsList.ImportType, typeOfImport);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetSettingsList.AvailableSettingsFiles) as System.Data.DataTable;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetServerSettingsFiles");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
            return result;
        }
        /// <summary>
        /// check for existance of a previously exported/uploaded data file
        /// Returns a guid that represents the file on the server
        /// </summary>
        /// <param name="filePath"> the full path of the local file on the user's machine</param>
        /// <param name="fileSize">size of the file in bytes</param>
        public Guid ImportFileExists(string filePath, long fileSize, UploadFileType typeOfImport, out int nextByte)
        {
            // This method has no try block, so exceptions from building the request, sending it or
            // casting the reply go straight to the caller. The rights-check exception behaves the
            // same way.
            System.Guid result = System.Guid.Empty;
            nextByte = 0;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to check if an import file exists.");

            CBRequest request = null;
            CBResponse response = null;
            this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportFileExists, RequestResponseParameters.RequestParms_Get_ImportFileExists.__PARAM_COUNT);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportFileExists.FilePath, filePath);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportFileExists.FileSize, fileSize);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportFileExists.ImportType, typeOfImport);

            // Both outputs are read only after Request reports success. Otherwise the caller gets
            // Guid.Empty and nextByte 0.
            if (this.Request(request, 2, out response))
            {
                // These are unboxing casts: if the stored value is not a boxed Guid, or not a
                // boxed int for nextByte, they throw InvalidCastException; a null value throws
                // NullReferenceException.
                result = (System.Guid)response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportFileExists.ImportId);
                // nextByte is read only for a non-empty id. For example, a reply with a real id
                // and 4096 gives nextByte 4096, while a reply with Guid.Empty leaves nextByte at 0
                // whatever the server sent.
                if (result != System.Guid.Empty)
                {
                    nextByte = (int)response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportFileExists.NextByte);
                }
            }
            
            return result;
        }
        /// <summary>
        /// Asks for a page of pageSize rows from dataTable in database, starting at firstRecord.
        /// Both numbers are passed through unchecked. It returns null on failure or when the reply
        /// is not a DataTable.
        /// </summary>
        public DataTable Import_GetDataPage(string database, string dataTable, int firstRecord, int pageSize)
        {
            System.Data.DataTable result = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to view import data.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetDataPage, RequestResponseParameters.RequestParms_Get_ImportGetDataPage.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetDataPage.Database, database);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetDataPage.Table, dataTable);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetDataPage.FirstRecord, firstRecord);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetDataPage.PageSize, pageSize);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetDataPage.ImportData) as System.Data.DataTable;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetDataPage");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Like Import_GetDataPage, but it sends no starting record; the sortColumns list is sent
        /// as one parameter alongside the page size. It returns null on failure.
        /// </summary>
        public DataTable Import_GetSortedDataPage(string database, string dataTable, int pageSize, List<FieldExpression> sortColumns)
        {
            System.Data.DataTable result = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to view import data.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetSortedDataPage, RequestResponseParameters.RequestParms_Get_ImportGetSortedDataPage.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSortedDataPage.Database, database);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSortedDataPage.Table, dataTable);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSortedDataPage.PageSize, pageSize);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetSortedDataPage.SortColumns, sortColumns);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetSortedDataPage.ImportData) as System.Data.DataTable;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetSortedDataPage");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// Asks the server to load the uploaded file into SQL and returns its upload results. This
        /// method has no try block, so exceptions from the request or the encryption helper reach
        /// the caller.
        /// </summary>
        public ImportUploadResults Import_UploadFileToSQL(System.Guid importFileId, UploadFileType typeOfImport, string userName, string password, bool saveLogin)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to remove an import settings file.");

            string encryptedUserName = string.Empty;
            string encryptedPassword = string.Empty;

            // The request is built before the credentials are encrypted. Nothing is read from it
            // until the SetRequestParam calls below, so the order does not affect the result.
            CBRequest request = this.BuildRequest(RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportToSQL, RequestResponseParameters.RequestParms_Other_ImportToSQL.__PARAM_COUNT);

            // A null or empty user name or password skips encryption and is sent as string.Empty,
            // so the request always carries a string in these slots.
            if (!string.IsNullOrEmpty(userName))
            {
                // The name is encrypted by EncryptionHelper with the fixed second argument before
                // it leaves the client. The password below uses the same argument.
                encryptedUserName = MesaSecurity.EncryptionHelper.GetEncryptedDPAPIString(userName, "FenriNor");
            }
            if (!string.IsNullOrEmpty(password))
            {
                encryptedPassword = MesaSecurity.EncryptionHelper.GetEncryptedDPAPIString(password, "FenriNor");
            }

            request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportToSQL.FileId, importFileId);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportToSQL.ImportType, typeOfImport);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportToSQL.UserName, encryptedUserName);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportToSQL.Password, encryptedPassword);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportToSQL.SaveLogin, saveLogin);
            
            CBResponse response;
            // Request's boolean is not consulted here; the result is read from response directly.
            // The "as" cast yields null when the value is not an ImportUploadResults.
            this.Request(request, out response);
            return response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportToSQL.UploadResults) as ImportUploadResults;
        }
        /// <summary>
        /// Prepares a server database for the uploaded file. On success it returns the available
        /// tables through tableList and replaces databaseName with the name the server reports.
        /// </summary>
        public void Import_PrepareDatabase(System.Guid importFileId, UploadFileType typeOfImport, ref string databaseName, out ImportTables tableList)
        {
            tableList = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to remove an import settings file.");

            CBRequest request= null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.ImportPrepareDatabase, RequestResponseParameters.RequestParms_Other_ImportPrepareDatabase.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepareDatabase.FileId, importFileId);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepareDatabase.ImportType, typeOfImport);
                // The caller's databaseName is sent as input. Because it is passed by ref, the
                // same variable receives the server's name below.
                request.SetRequestParam(RequestResponseParameters.RequestParms_Other_ImportPrepareDatabase.DatabaseName, databaseName);

                if (this.Request(request, 2, out response))
                {
                    tableList = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportPrepareDatabase.AvailableTables) as ImportTables;
                    // databaseName is overwritten only when Request succeeds. After a failure or a
                    // logged exception it keeps the caller's value, and tableList stays null.
                    databaseName = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_ImportPrepareDatabase.DatabaseName).ParseString();
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_PrepareDatabase");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// This method throws MesaUtilities.SecurityException where the others throw
        /// System.Exception. It has no try block, so request failures also reach the caller.
        /// </summary>
        public List<FieldExpression> Import_GetCsvFileSchema(Guid importFileId, out int rowCount)
        {
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new MesaUtilities.SecurityException("You do not have rights to import data.");

            CBRequest request= this.BuildRequest(RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetCsvSchema, RequestResponseParameters.RequestParms_Get_ImportGetCsvSchema.__PARAM_COUNT);
            request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetCsvSchema.FileId, importFileId);
            CBResponse response = null;
            this.Request(request, out response);
            // GetRequestParamInt is given 0 as its fallback value, so rowCount is 0 when no usable
            // count comes back.
            rowCount = response.GetRequestParamInt(RequestResponseParameters.ResponseParms_Get_ImportGetCsvSchema.RowCount, 0);
            // The column list is null when the reply value is not a List<FieldExpression>.
            return response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetCsvSchema.Columns) as List<FieldExpression>;
        }
        /// <summary>
        /// Reads the column list and row count of an uploaded DBF file. Both out values stay null
        /// and 0 after a failure or a logged exception.
        /// </summary>
        public void Import_GetDbfFileSchema(Guid importFileId, out List<FieldExpression> columnList, out int rowCount)
        {
            columnList = null;
            rowCount = 0;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request= null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetDbfSchema, RequestResponseParameters.RequestParms_Get_ImportGetDbfSchema.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetDbfSchema.FileId, importFileId);

                if (this.Request(request, 2, out response))
                {
                    columnList = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetDbfSchema.Columns) as List<FieldExpression>;
                    // The row count goes through ParseInteger, unlike the CSV variant, which uses
                    // GetRequestParamInt with a fallback.
                    rowCount = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetDbfSchema.RowCount).ParseInteger();
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetDbfFileSchema");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Reads the columns and row count of tableName in database. tableList is the ImportTables
        /// value of the kind Import_PrepareDatabase returns. Outputs stay null and 0 on any
        /// failure.
        /// </summary>
        public void Import_GetDataTableSchema(string database, ImportTables tableList, string tableName, out List<FieldExpression> columnList, out int rowCount)
        {
            columnList = null;
            rowCount = 0;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request = null;
            CBResponse response = null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetTableSchema, RequestResponseParameters.RequestParms_Get_ImportGetTableSchema.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetTableSchema.Database, database);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetTableSchema.TableList, tableList);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetTableSchema.Table, tableName);

                if (this.Request(request, 2, out response))
                {
                    columnList = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetTableSchema.Columns) as List<FieldExpression>;
                    rowCount = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetTableSchema.RowCount).ParseInteger();
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "Import_GetDataTableSchema");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }
        /// <summary>
        /// Asks for the distinct values of the group-by field described by link. It returns null on
        /// failure or when the reply is not a List&lt;string&gt;.
        /// </summary>
        public System.Collections.Generic.List<string> ImportGetGroupByFieldValues(string database, ImportLink link)
        {
            System.Collections.Generic.List<string> result = null;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request = null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportGetGroupByFieldValues, RequestResponseParameters.RequestParms_Get_ImportGetGroupByFieldValues.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetGroupByFieldValues.Database, database);
                request.SetRequestParam(RequestResponseParameters.RequestParms_Get_ImportGetGroupByFieldValues.Link, link);

                if (this.Request(request, 1, out response))
                {
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportGetGroupByFieldValues.FieldValues) as System.Collections.Generic.List<string>;
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "ImportGetGroupByFieldValues");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }
        /// <summary>
        /// This overload passes empty credentials, which the other overload sends as empty strings
        /// without encrypting them.
        /// </summary>
        public bool ImportServerCanRestoreActData()
        {
            return this.ImportServerCanRestoreActData(string.Empty, string.Empty);
        }

        /// <summary>
        /// Asks the server whether it can restore ActData with the given optional credentials. It
        /// returns false on a failed request, a logged exception or a false reply.
        /// </summary>
        public bool ImportServerCanRestoreActData(string userName, string password)
        {
            bool result= false;
            if (!this.HasSecurityRights(UserPermissions.URegularUser))
                throw new System.Exception("You do not have rights to import data.");

            CBRequest request= null;
            CBResponse response= null;
            try
            {
                this.BuildRequest(ref request, RequestResponseParameters.RequestType.Get, RequestResponseParameters.RequestMethodId.ImportServerCanRestoreActData, RequestResponseParameters.RequestParams_Get_ImportServerCanRestoreActData.__PARAM_COUNT);
                // The credentials are handled as in Import_UploadFileToSQL, but here inside the
                // try block, so an encryption failure is logged and the method returns false.
                string encryptedUserName = string.Empty;
                if (!string.IsNullOrEmpty(userName))
                {
                    encryptedUserName = MesaSecurity.EncryptionHelper.GetEncryptedDPAPIString(userName, "FenriNor");
                }
                string encryptedPassword = string.Empty;
                if (!string.IsNullOrEmpty(password))
                {
                    encryptedPassword = MesaSecurity.EncryptionHelper.GetEncryptedDPAPIString(password, "FenriNor");
                }

                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_ImportServerCanRestoreActData.UserName, encryptedUserName);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_ImportServerCanRestoreActData.Password, encryptedPassword);

                if (this.Request(request, 1, out response))
                {
                    // The server's reply is converted with ParseBoolean before it becomes the
                    // result.
                    result= response.GetRequestParam(RequestResponseParameters.ResponseParms_Get_ImportServerCanRestoreActData.Result).ParseBoolean();
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "ImportServerCanRestoreActData");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }

            return result;
        }

        /// <summary>
        /// Sends a parameterless request and reads no reply. It makes no rights check.
        /// </summary>
        public void FixDuplicateLinkedFields()
        {
            try
            {
                // A parameter count of 0 matches the absence of any SetRequestParam call. The
                // Request overload used below takes no response argument.
                CBRequest request = this.BuildRequest(RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.FixDuplicateLinkedFields, 0);

                // A NotSupportedException from this call is swallowed without logging, while any
                // other exception is logged. C# requires the specific catch to stay ahead of the
                // general one.
                this.Request(request);
            }
            catch (NotSupportedException)
            {
                //do nothing
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "FixDuplicateLinkedFields");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
        }

        /// <summary>
        /// Sends the mapping and a progress id in a Run request and returns the server's list of
        /// data errors. It has no rights check and no try block, so every exception reaches the
        /// caller.
        /// </summary>
        public List<ImportDataError> ValidateImportData(MappingObject map, Guid progressId)
        {
            CBRequest request = this.BuildRequest(RequestResponseParameters.RequestType.Run, RequestResponseParameters.RequestMethodId.ValidateImport, RequestResponseParameters.RequestParams_Run_ValidateImport.__PARAM_COUNT);
            request.SetRequestParam(RequestResponseParameters.RequestParams_Run_ValidateImport.MappingObject, map);
            request.SetRequestParam(RequestResponseParameters.RequestParams_Run_ValidateImport.ProgressId, progressId);
            CBResponse response = null;
            // Request's boolean is ignored, and the error list is read from response straight away
            // through the generic getter.
            this.Request(request, out response);
            return response.GetRequestParam<List<ImportDataError>>(RequestResponseParameters.ResponseParms_Run_ValidateImport.ErrorList);
        }
        #region Word Mail Merge
        /// <summary>
        /// Create a template and save it.
        /// </summary>
        /// <param name="templateInfo">Convert dates to UTC first.</param>
        public int MailMergeSaveTemplate(MergeTemplateInfo templateInfo)
        {
            // -1 is the value returned when the save does not complete or an exception is logged.
            int result = -1;
            try
            {
                // The dates are converted to UTC before templateInfo is attached to the request.
                // This call is inside the try block, so a null templateInfo is logged and the
                // method returns -1.
                templateInfo.ConvertDates(DateTimeKind.Utc);

                CBRequest request = this.BuildRequest(RequestResponseParameters.RequestType.Other, RequestResponseParameters.RequestMethodId.MailMergeSaveTemplate, RequestResponseParameters.RequestParams_Other_MailMergeSaveTemplate.__PARAM_COUNT);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Other_MailMergeSaveTemplate.TemplateInfo, templateInfo);
                CBResponse response = null;
                if (this.Request(request, 1, out response))
                {
                    // ParseInteger is given -1 as its fallback argument, the same value as the
                    // initial sentinel.
                    result = response.GetRequestParam(RequestResponseParameters.ResponseParms_Other_MailMergeSaveTemplate.TemplateId).ParseInteger(-1);
                }
            }
            catch (Exception ex)
            {
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "MailMergeSaveTemplate");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
            return result;
        }
        /// <summary>
        /// Run a batch email job
        /// </summary>
        public int RunBatchMailMergeEmail(
            string batchDesc, Guid resultSetId, int templateId,
            string subject,
            string senderName, string senderAddress,
            string recipientAddressField, string recipientNameField,
            out Guid batchId)
        {
            // Both outputs start at their failure values, so a failed request or a logged
            // exception returns -1 and Guid.Empty.
            int result = -1;
            batchId = System.Guid.Empty;
            try
            {
                CBRequest request = this.BuildRequest(RequestResponseParameters.RequestType.Run, RequestResponseParameters.RequestMethodId.RunBatchMailMerge, RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.__PARAM_COUNT);
                // The job type and destination are fixed to MailMergeOutput and Email. Only the
                // description, result set, template and address fields come from the caller.
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.JobType, BatchJobType.MailMergeOutput);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.Description, batchDesc);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.DestinationType, MergeDestination.Email);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.ResultSetId, resultSetId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.TemplateId, templateId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.RecipientAddressField, recipientAddressField);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.RecipientNameField, recipientNameField);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.SenderAddress, senderAddress);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.SenderName, senderName);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_RunBatchMailMerge.Subject, subject);
                CBResponse response = null;
                if (this.Request(request, 2, out response))
                {
                    // Slot 0 is the id of the mail merge the server queued; -1 when it is missing.
                    result = response.GetRequestParamInt(RequestResponseParameters.ResponseParms_Run_RunBatchMailMerge.Count, -1);
                    // batchId is taken from the reply slot named ImportId through
                    // GetRequestParamGuid.
                    batchId = response.GetRequestParamGuid(RequestResponseParameters.ResponseParms_Run_RunBatchMailMerge.ImportId);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged like the others and is not rethrown, so the caller sees
                // -1 and Guid.Empty.
                string exceptionPolicy = string.Format("{0} {1}", "MesaApi", "RunBatchMailMergeEmail");
                bool muteUI = true;

                string postLogMessageOnException = exceptionPolicy;

                AddinExceptionHandler.HandleException(ex, muteUI, Guid.Empty, postLogMessageOnException, null);
            }
            return result;
        }
        #endregion
    }
}
