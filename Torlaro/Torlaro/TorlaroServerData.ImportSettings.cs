/*
 * Serves the server side of data import: request handlers check the request's parameter count and
 * the user's rights, put any error text on the response and return, and otherwise call a private
 * worker and pack its result into the response. The workers run stored procedures through the
 * user's data access object, drive a CBImporter through its prepare and commit steps, and reload
 * the shared MesaSchema when an import adds classes or fields. Saved import settings are stored as
 * serialized text, read back in either a SOAP or another text format, and then trimmed to the
 * fields the chosen data file or database really has. Stored data-file references whose upload
 * file is no longer on disk are deleted whenever a lookup finds one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;

using Mesa;
using MesaUtilities;


namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        /// <summary>
        /// Create the import header file record for the new import.
        /// </summary> 
        private Guid Import_Prepare(LoggedInUser loggedInUser, MappingObject mappingObject, Guid importFileId, string databaseName, out DataTable addedClasses)
        {
            // Stays Guid.Empty unless the importer finishes, so a caller sees an empty id when the
            // catch below handles a failure.
            Guid result = Guid.Empty;
            // An out parameter must be assigned before the rights check can throw.
            addedClasses = null;

            // A worker throws on missing rights, while the request handlers below write the same
            // message into the response instead.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                throw new SecurityException("Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.");
            }

            try
            {
                // The importer is built with the database name as it stands here; the ref call
                // below may change the local copy after that.
                CBImporter importProcessor = new CBImporter(mappingObject, importFileId, databaseName);
                // ServerData and LoggedInUser must both be set before RunImportPrepare, which uses
                // them.
                importProcessor.ServerData = this;
                importProcessor.LoggedInUser = loggedInUser;

                // databaseName is passed by ref, so ImportPrepareDatabase may replace it; only
                // this local variable sees the new value.
                ImportTables tableList = ImportPrepareDatabase(loggedInUser, importFileId, mappingObject.TypeOfImport, ref databaseName);
                
                importProcessor.ImportDataTables = tableList;
                // ImportDataTables must be assigned before this call, because the prepare step
                // works from that table list.
                importProcessor.RunImportPrepare();

                addedClasses = importProcessor.ClassesAddedTable;
                result = importProcessor.ImportId;

                // The schema is changed and the object subtypes are rebuilt only when the prepare
                // step reported added classes; with a null or empty table nothing is reloaded.
                if ((addedClasses != null) && (addedClasses.Rows.Count > 0))
                {
                    MesaSchema.Instance.ApplySchemaChanges(addedClasses, false);
                    MesaSchema.Instance.InitMesaObjectSubTypes();
                }

            }
            catch (Exception ex)
            {
                // The exception is handed to the handler instead of propagating, so the method
                // still returns, with result possibly Guid.Empty and addedClasses possibly null.
                CustomExceptionHandler.HandleException(ex, true);
            }

            return result;        
        }


        /// <summary>
        /// Do the import.
        /// </summary>
        internal void Set_Import_Commit(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Expects three parameters in this order: import file id, mapping object, import id.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // The checks below only set ErrorText and do not return, so when several fail the last
            // message wins; for example an empty file id plus missing rights leaves the rights
            // message.
            Guid importFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            if (Guid.Empty == importFileId)
            {
                cbResponse.ErrorText = "Invalid object Id specified.  Unable to create a file object.";
            }

            // A parameter that is not a MappingObject becomes null through the as cast and is
            // reported instead of causing a cast exception.
            var mappingObject = cbRequest.GetRequestParam(1) as MappingObject;
            if (mappingObject is null)
            {
                cbResponse.ErrorText = "Invalid mapping object. Unable to import file.";
            }

            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            // The import id is parsed but not checked; an unparsable value is passed on as
            // whatever ParseGuid yields.
            Guid importId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2));

            // Relies on ErrorText starting as a non-null empty string, since Length is read
            // directly.
            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            DataTable fieldsAdded = null;

            // The worker repeats the rights check and throws SecurityException, but the check
            // above has already returned with a message in that case.
            Import_Commit(loggedInUser, mappingObject, importFileId, importId, out fieldsAdded);

            // The response always carries one parameter, which may be null when the commit added
            // no fields.
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, fieldsAdded);
        }

        /// <summary>
        /// Commit the header record to the import tables.
        /// </summary>
        private void Import_Commit(LoggedInUser loggedInUser, MappingObject mappingObject, Guid importFileId, Guid importId, out DataTable addedFields)
        {
            // Assigned first so the out parameter has a value even if the rights check throws.
            addedFields = null;
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                throw new SecurityException("Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.");
            }

            // Unlike the prepare step, the importer gets no database name here.
            CBImporter importProcessor = new CBImporter(mappingObject, importFileId);
            importProcessor.ServerData = this;
            importProcessor.LoggedInUser = loggedInUser;
            // The import id produced by Import_Prepare links this commit to the header record
            // created then.
            importProcessor.ImportId = importId;
            // RunImportCommit needs ServerData, LoggedInUser and ImportId set first, as above.
            importProcessor.RunImportCommit();

            addedFields = importProcessor.FieldsAddedTable;

            // The schema is reloaded only when the commit added fields; this path rebuilds the
            // item list rather than the object subtypes.
            if ((addedFields != null) && (addedFields.Rows.Count > 0))
            {
                MesaSchema.Instance.ApplySchemaChanges(addedFields, false);
                MesaSchema.Instance.InitMesaItemList();
            }
        }


        internal void Get_ImportFileExists(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Expects three parameters: file path, file size, import type.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            string filePath = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            // A direct unboxing cast, so the parameter must be a boxed long; another numeric type
            // throws InvalidCastException.
            long fileSize = (long)cbRequest.GetRequestParam(1);
            // An unparsable import type falls back to CSV.
            UploadFileType typeOfImport = MesaUtilsBase.ParseEnumerator(cbRequest.GetRequestParam(2), UploadFileType.CSV);

            // Because of the else-if, rights are checked only when a path was given; an empty path
            // reports only the path message.
            if (string.IsNullOrEmpty(filePath))
            {
                cbResponse.ErrorText = "Invalid file management object.  Nothing done.";
            }
            else if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            Guid id = Guid.Empty;
            int nextByte = 0;

            ImportFileExists(loggedInUser, filePath, fileSize, typeOfImport, out id, out nextByte);

            // Response order is nextByte first, then the file id; both keep their zero or empty
            // defaults when no match was found.
            cbResponse.InitRequestParams(2);
            cbResponse.SetRequestParam(0, nextByte);
            cbResponse.SetRequestParam(1, id);
        }

        private void ImportFileExists(LoggedInUser loggedInUser, string filePath, long fileSize, UploadFileType typeOfImport, out Guid id, out int nextByte)
        {
            // These defaults are returned untouched when the path is empty or the size is zero or
            // negative, in which case no database call is made.
            nextByte = 0;
            id = Guid.Empty;

            if (!string.IsNullOrEmpty(filePath) && (fileSize > 0))
            {
                SqlParameter[] sqlParms = new SqlParameter[5];
                sqlParms[0] = MesaDAL.MakeInParam("@file_path", SqlDbType.NVarChar, 0, filePath);
                // The long size is sent as an Int parameter.
                sqlParms[1] = MesaDAL.MakeInParam("@file_size", SqlDbType.Int, 0, fileSize);
                sqlParms[2] = MesaDAL.MakeInParam("@importType", SqlDbType.Int, 0, (int)typeOfImport);
                // Output parameters; the procedure fills them when it finds a stored file matching
                // path, size and type.
                sqlParms[3] = MesaDAL.MakeOutParam("@nextByte", SqlDbType.Int, 0);
                sqlParms[4] = MesaDAL.MakeOutParam("@id", SqlDbType.UniqueIdentifier, 0);
                
                loggedInUser.mesaDAL.RunProc("cb_Import_File_Exists", sqlParms);

                // An output value that comes back as DBNull or another type fails these checks, so
                // the defaults stay in place.
                if (sqlParms[3].Value is int)
                {
                    nextByte = (int)sqlParms[3].Value;
                }

                if (sqlParms[4].Value is Guid)
                {
                    id = (Guid)sqlParms[4].Value;
                }

                // A match is only trusted if its upload file is still on disk under the path built
                // from the id and import type.
                if (id != Guid.Empty)
                {
                    string fileNameAndPath = GetUploadFileNameAndPath(id, typeOfImport);
                    if (!File.Exists(fileNameAndPath))
                    {
                        // The stale reference is deleted, which throws SecurityException without
                        // rights, and the lookup is repeated so the caller gets another match or
                        // the defaults.
                        Import_DeleteDataFileReference(loggedInUser, id);
                        ImportFileExists(loggedInUser, filePath, fileSize, typeOfImport, out id, out nextByte);
                    }
                }
            }
        }


        internal void Get_Import_ServerSettingsFiles(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs one parameter, the import type; a short request or missing rights sets an
            // error and returns below.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }
            else if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            // Cast directly rather than parsed, so unlike Get_ImportFileExists there is no
            // fallback type.
            UploadFileType typeOfImport = (UploadFileType)cbRequest.GetRequestParam(0);
            DataTable response = Import_ServerSettingsFiles(loggedInUser, typeOfImport);

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, response);
        }

        /// <summary>
        /// Returns the first table the procedure produced, or null when it produced none; no rights
        /// check is made here, only in the handler.
        /// </summary>
        private DataTable Import_ServerSettingsFiles(LoggedInUser loggedInUser, UploadFileType typeOfImport)
        {
            DataTable result = null;
            DataSet results = new DataSet();            
            
            SqlParameter[] sqlParms = new SqlParameter[2];
            // The procedure's @id parameter receives the user's id, not a settings file id.
            sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            sqlParms[1] = MesaDAL.MakeInParam("@importType", SqlDbType.Int, 0, (int)typeOfImport);
            loggedInUser.mesaDAL.RunProc("cb_Import_GetServerSettingsFiles", sqlParms, ref results);

            if (results.Tables.Count > 0)
            {
                result = results.Tables[0];
            }

            return result;
        }
        
        internal void Get_Import_ServerDataFiles(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Same single-parameter and rights checks as Get_Import_ServerSettingsFiles.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }
            else if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            // Direct cast, so the parameter must already hold an UploadFileType value.
            UploadFileType typeOfImport = (UploadFileType)cbRequest.GetRequestParam(0);

            DataTable result = Import_GetServerDataFiles(loggedInUser, typeOfImport);

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, result);
        }

        /// <summary>
        /// Lists the user's stored data files of one import type, with rows for files missing from
        /// disk removed before they are returned.
        /// </summary>
        private DataTable Import_GetServerDataFiles(LoggedInUser loggedInUser, UploadFileType typeOfImport)
        {
            DataTable serverDataFilesTable = null;
            SqlParameter[] sqlParms = new SqlParameter[2];
            sqlParms[0] = MesaDAL.MakeInParam("@ownerId", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            sqlParms[1] = MesaDAL.MakeInParam("@importType", SqlDbType.Int, 0, (int)typeOfImport);
            DataSet ds = new DataSet();
            MesaDAL daL = loggedInUser.mesaDAL;
            daL.RunProc("cb_Import_File_GetList", sqlParms, ref ds);

            if (ds.Tables.Count > 0)
            {
                serverDataFilesTable = ds.Tables[0];
                // The table is passed by ref and trimmed in place, so the caller never sees rows
                // whose upload file is gone.
                Import_VerifyServerFilesExists(loggedInUser, typeOfImport, ref serverDataFilesTable);    
            }

            return serverDataFilesTable;
        }

        private void Import_VerifyServerFilesExists(LoggedInUser loggedInUser, UploadFileType typeOfImport, ref DataTable result)
        {
            Guid id = Guid.Empty;
            string serverFileName = string.Empty;
            // Walks backward so RemoveAt does not shift rows not yet visited; with three rows,
            // removing index 2 leaves indexes 0 and 1 where they were.
            for (int rowCtr = result.Rows.Count - 1; rowCtr >= 0; rowCtr--)
            {
                id = MesaUtilsBase.ParseGuid(result.Rows[rowCtr]["id"]);
                serverFileName = GetUploadFileNameAndPath(id, typeOfImport);
                // Rows with an empty or unparsable id are kept even though a path is still built
                // for them.
                if ((id != Guid.Empty) && (!File.Exists(serverFileName)))
                {
                    // Both the database reference and the table row are removed, so the next
                    // listing no longer returns this file.
                    Import_DeleteDataFileReference(loggedInUser, id);
                    result.Rows.RemoveAt(rowCtr);
                }
            }
        }

        internal void Set_ImportSaveSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs one parameter, the ImportSettingsFile to save; it is cast directly, so another
            // type throws.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            var currentSettings = (ImportSettingsFile)cbRequest.GetRequestParam(0);
            // Passed by ref so the Id assigned to a new file flows back into the response below.
            ImportSaveSettings(loggedInUser, ref currentSettings);

            cbResponse.InitRequestParams(1);
            // Returns the settings id: the newly created one for an insert, or the existing one
            // for an update.
            cbResponse.SetRequestParam(0, currentSettings.Id);

        }

        private void ImportSaveSettings(LoggedInUser loggedInUser, ref ImportSettingsFile settingsFile)
        {

            // Throws a plain Exception here, not SecurityException as the other workers do.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                throw new Exception("You do not have rights to save an import settings file.");
            }

            // The text is produced before a new Id is assigned below, so a new file's stored text
            // holds an empty Id; ImportLoadSettings sets Id from the requested key on load, so
            // that value is not read back.
            string serializedSettings = MesaUtilsBase.Serialize(settingsFile);

            if (string.IsNullOrEmpty(serializedSettings))
            {
                throw new Exception("Unable to serialize the import settings file");
            }

            // An empty Id means the file has never been stored, so it is inserted; any other Id
            // updates the stored record.
            if (settingsFile.Id == Guid.Empty)
            {
                //Add File
                settingsFile.Id = Guid.NewGuid();

                SqlParameter[] sqlParms = new SqlParameter[7];
                sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, settingsFile.Id);
                // The parameter sizes limit name to 100 and description to 250 characters.
                sqlParms[1] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 100, settingsFile.Name);
                sqlParms[2] = MesaDAL.MakeInParam("@description", SqlDbType.NVarChar, 250, settingsFile.Description);
                sqlParms[3] = MesaDAL.MakeInParam("@object", SqlDbType.NText, 0, serializedSettings);
                sqlParms[4] = MesaDAL.MakeInParam("@ownerid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                sqlParms[5] = MesaDAL.MakeInParam("@is_public", SqlDbType.Bit, 1, settingsFile.IsPublic);
                sqlParms[6] = MesaDAL.MakeInParam("@importType", SqlDbType.Int, 0, (int)settingsFile.TypeOfImport);

                loggedInUser.mesaDAL.RunProc("cb_ImportSettings_Insert", sqlParms);
            }
            else
            {
                //Update
                SqlParameter[] sqlParms = new SqlParameter[2];
                sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, settingsFile.Id);
                sqlParms[1] = MesaDAL.MakeInParam("@object", SqlDbType.NText, 0, serializedSettings);
                
                loggedInUser.mesaDAL.RunProc("cb_ImportSettings_Save", sqlParms);
            }
        }


        internal void Get_ImportLoadSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Expects three parameters: settings file id, data file id and database name; the last
            // two only steer the field filtering.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid settingsFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            Guid dataFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
            string databaseName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

            ImportSettingsFile response = ImportLoadSettings(loggedInUser, settingsFileId, dataFileId, databaseName);

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, response);
        }
        
        /// <summary>
        /// Get the import file settings for the specified import settings file Id.
        /// </summary>
        private ImportSettingsFile ImportLoadSettings(LoggedInUser loggedInUser, Guid settingsFileId)
        {
            // With an empty data file id and database name, FilterSettingsFileFields removes
            // nothing, whatever the import type.
            return ImportLoadSettings(loggedInUser, settingsFileId, Guid.Empty, string.Empty);
        }

        /// <summary>
        /// Get the import file settings for the specified import settings file Id.
        /// </summary>
        private ImportSettingsFile ImportLoadSettings(LoggedInUser loggedInUser, Guid settingsFileId, Guid dataFileId, string databaseName)
        {            
            // Stays null when no record with a readable object column is found, and then is
            // returned as null.
            ImportSettingsFile result = null;

            DataSet results = null;
            SqlParameter[] sqlParms = new SqlParameter[1];
            sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, settingsFileId);
            loggedInUser.mesaDAL.RunProc("cb_ImportSettings_GetByID", sqlParms, ref results);
            // Guards the read of the first row's object column.
            if (MesaUtilsBase.DSHasTableAndRowCount(results, 0, "object"))
            {
                DataRow recordFound = results.Tables[0].Rows[0];
                string objectData = MesaUtilsBase.ParseString(recordFound["object"]);
                string txtPrefix = string.Empty;
                if (!string.IsNullOrEmpty(objectData))
                {
                    // The first ten characters, with spaces removed and lowercased, decide the
                    // format; for "<SOAP-ENV:Envelope" this gives "<soap-env:", which starts with
                    // "<soap".
                    txtPrefix = objectData.Substring(0, 10).Replace(" ", string.Empty).ToLower();
                }

                // SOAP text is read with SoapFormatter into an ImportWizard_Settings and wrapped
                // in an ImportSettingsFile; any other text goes through the generic DeSerialize
                // below.
                if (txtPrefix.StartsWith("<soap"))
                {
                    try
                    {
                        using (MemoryStream memoryStream = new MemoryStream(new UTF8Encoding().GetBytes(objectData)))
                        {
                            SoapFormatter soapFormatter = new SoapFormatter();
                            // Simple assembly format lets the formatter resolve types by assembly
                            // name without requiring the exact assembly version.
                            soapFormatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                            Object currentObject = new object();
                            currentObject = soapFormatter.Deserialize(memoryStream);
                            // The as cast yields null when the stored object is of another type,
                            // and that null is what the constructor receives.
                            result = new ImportSettingsFile(currentObject as ImportWizard_Settings);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from reading the SOAP text are handed to the handler rather
                        // than propagating.
                        CustomExceptionHandler.HandleException(ex, true);
                    }
                }
                else
                {
                    result = MesaUtilsBase.DeSerialize<ImportSettingsFile>(objectData);
                    // ConvertLegacyFiles runs after every non-SOAP load.
                    result.ConvertLegacyFiles();
                }
                // The creation date and Id come from the database record and the requested key,
                // not from the stored text.
                result.CreateDate = MesaUtilsBase.ParseDate(recordFound["created"]);
                result.Id = settingsFileId;
            }

            // Runs even when nothing was loaded; the filter ignores a null settings file.
            FilterSettingsFileFields(loggedInUser, ref result, dataFileId, databaseName);

            if (result != null)
            {
                // Links are verified after filtering, so they are checked against the trimmed
                // mappings.
                result.VerifyLinks();
            }

            return result;
        }

        /// <summary>
        /// Remove any fields from the settings file that are not in the import file or do not exist on the selected database.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="settingsFile"></param>        
        private void FilterSettingsFileFields(LoggedInUser loggedInUser, ref ImportSettingsFile settingsFile, Guid dataFileId, string databaseName)
        {
            // A null settings file leaves the method with nothing changed.
            if (settingsFile != null)
            {
                // CSV settings are compared with the data file's columns; any other type with the
                // database's tables, and only when a database name was given.
                if (settingsFile.TypeOfImport == UploadFileType.CSV)
                {
                    FilterSettingsFileFieldsCSV(loggedInUser, dataFileId, ref settingsFile);
                }
                else
                {
                    if (!string.IsNullOrEmpty(databaseName))
                    {
                        FilterSettingsFileFieldsDatabase(loggedInUser, databaseName, ref settingsFile);
                    }
                }
            }
        }

        /// <summary>
        /// Remove any fields from the settings file that are not in the import file or do not exist on the selected database.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="settingsFile"></param>        
        private void FilterSettingsFileFieldsCSV(LoggedInUser loggedInUser, Guid dataFileId, ref ImportSettingsFile settingsFile)
        {
            // Without a data file id there is no schema to compare with, so the mappings stay as
            // loaded.
            if ((settingsFile != null) && (dataFileId != Guid.Empty))
            {
                int fieldCount = 0; 
                // Reads the column list of the stored CSV file identified by dataFileId.
                List<FieldExpression> fieldList = GetCsvFileSchema(loggedInUser, dataFileId, out fieldCount);

                // When the schema comes back null or empty nothing is removed, not even unmapped
                // entries.
                if ((fieldList != null) && (fieldList.Count > 0))
                {
                    FieldMap curField = null;
                    foreach (ImportObjectNew curObject in settingsFile.FullObjectList)
                    {
                        // Backward, so RemoveAt does not skip the entry that follows a removed
                        // one.
                        for (int fieldNum = curObject.FieldMappings.Count - 1; fieldNum >= 0; fieldNum--)
                        {
                            curField = curObject.FieldMappings[fieldNum];
                            if (curField != null)
                            {
                                // Unmapped entries are removed regardless of the schema.
                                if (!curField.IsMapped)
                                {
                                    curObject.FieldMappings.RemoveAt(fieldNum);
                                }
                                else
                                {
                                    // Mappings fed by a static string have no source column, so
                                    // they are kept.
                                    if (!curField.SourceField.IsStaticString)
                                    {
                                        // Contains uses the default equality of FieldExpression to
                                        // find the source field among the file's columns.
                                        if (!fieldList.Contains(curField.SourceField))
                                        {
                                            curObject.FieldMappings.RemoveAt(fieldNum);
                                        }
                                    }                                    
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove any fields from the settings file that are not in the import file or do not exist on the selected database.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="settingsFile"></param>        
        private void FilterSettingsFileFieldsDatabase(LoggedInUser loggedInUser, string databaseName, ref ImportSettingsFile settingsFile)
        {
            if ((settingsFile != null) && (!string.IsNullOrEmpty(databaseName)))
            {
                // The empty file id asks for the database's table list alone; databaseName is
                // passed by ref and any change is used for every object below.
                ImportTables tableList = ImportPrepareDatabase(loggedInUser, Guid.Empty, settingsFile.TypeOfImport, ref databaseName);

                // A null table list means nothing can be compared, so the mappings stay as loaded.
                if (tableList != null)
                {
                    List<ImportObjectNew> objectList = settingsFile.FullObjectList;
                    ImportObjectNew curObject = null;

                    for (int objectNum = 0; objectNum < objectList.Count; objectNum++)
                    {
                        curObject = objectList[objectNum];
                        // Each object is trimmed in place through the overload below.
                        FilterSettingsFileFieldsDatabase(loggedInUser, databaseName, tableList, ref curObject);
                    }
                }
            }
        }

        internal void FilterSettingsFileFieldsDatabase(LoggedInUser loggedInUser, string databaseName, ImportTables tableList, ref ImportObjectNew curObject)
        {
            // Objects with no mappings, or with no table list to check against, are left
            // untouched.
            if ((curObject != null) && (tableList != null) && (curObject.FieldMappings.Count > 0))
            {
                FieldMap curField = null;
                ImportDataTable curTable = null;
                DataSet dataViewList = null;
                DataTable fieldsTable = null;

                // Loads the data view for the object type; fieldsTable stays null when it has no
                // rows, and display names then come from the data dictionary alone.
                GetDataView(loggedInUser, curObject.ObjectType, ref dataViewList);
                if (MesaUtilsBase.DSHasTableAndRowCount(dataViewList, 0, 0))
                {
                    fieldsTable = dataViewList.Tables[0];
                }

                // Backward, so removals do not shift mappings not yet visited.
                for (int fieldNum = curObject.FieldMappings.Count - 1; fieldNum >= 0; fieldNum--)
                {
                    curField = curObject.FieldMappings[fieldNum];
                    if (curField != null)
                    {
                        if (!curField.IsMapped)
                        {
                            curObject.FieldMappings.RemoveAt(fieldNum);
                        }
                        else
                        {
                            // A mapping whose source table is not in the list is kept unchanged
                            // and gets no display name update.
                            curTable = tableList.FindByTableName(curField.SourceField.TableName);
                            if (curTable != null)
                            {
                                // Non-static sources are removed when their column no longer
                                // exists in that table of the database.
                                if (!curField.SourceField.IsStaticString && !ColumnExists(loggedInUser, databaseName, curTable.GetTableName(), curField.SourceField.Field))
                                {
                                    curObject.FieldMappings.RemoveAt(fieldNum);
                                }
                                else
                                {
                                    // Field types above 100 must also exist in the data dictionary
                                    // for the object type, or the mapping is dropped.
                                    if (curField.FieldType > 100)
                                    {
                                        // The mapping's own object type is used when positive,
                                        // else the containing object's; for example 0 on the
                                        // mapping and 12 on the object checks type 12.
                                        int ObjectType = curField.ObjectType;
                                        if (ObjectType <= 0)
                                        {
                                            ObjectType = curObject.ObjectType;
                                        }

                                        if (!DataDictionary.ItemExists(loggedInUser.mesaDAL, ObjectType, curField.FieldType))
                                        {
                                            curObject.FieldMappings.RemoveAt(fieldNum);
                                            // The entry is already removed, so the naming steps
                                            // below are skipped for it.
                                            continue;
                                        }
                                    }

                                    // Sets the target field's display name from the data view or
                                    // the data dictionary.
                                    FilterSettingsFileGetFieldName(loggedInUser, fieldsTable, ref curField);

                                    if (!curField.SourceField.IsStaticString)
                                    {
                                        // Columns the prepare step added to the table get a name
                                        // built from their field name; other columns take their
                                        // label from the database.
                                        if (curTable.AddedColumns.Contains(curField.SourceField.Field))
                                        {
                                            curField.SourceField.DisplayName = MesaUtils.SplitCamelCase(curField.SourceField.Field);
                                        }
                                        else
                                        {
                                            curField.SourceField.DisplayName = ImportGetColumnLabel(loggedInUser, databaseName, curField.SourceField.TableName, curField.SourceField.Field);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void FilterSettingsFileGetFieldName(LoggedInUser loggedInUser, DataTable fieldsTable, ref FieldMap curField)
        {
            // A null mapping is left as it is.
            if (curField != null)
            {
                string fieldName = string.Empty;
                if (fieldsTable != null)
                {
                    DataRow curRow = null;
                    int nodeObjectType = -1;
                    int objectType = -1;
                    int fieldItemType = -1;
                    int ctrlType = -1;

                    for (int rowNum = 0; rowNum < fieldsTable.Rows.Count; rowNum++)
                    {
                        curRow = fieldsTable.Rows[rowNum];
                        // Only rows whose fieldobjecttype equals the mapping's parent object type
                        // are candidates.
                        if (curField.ParentObjectType.Equals(curRow["fieldobjecttype"]))
                        {
                            fieldItemType = MesaUtilsBase.ParseInteger(curRow["fielditemtype"], -1);
                            objectType = MesaUtilsBase.ParseInteger(curRow["objecttype"], -1);
                            nodeObjectType = MesaUtilsBase.ParseInteger(curRow["nodeobjecttype"], -1);
                            ctrlType = MesaUtilsBase.ParseInteger(curRow["ctrltype"], -1);

                            // When the row has no positive object type and ctrltype is 5 or 6, its
                            // item type moves into objectType and fixed constants replace
                            // nodeObjectType and fieldItemType before matching.
                            if (objectType <= 0)
                            {
                                if (ctrlType == 5)
                                {
                                    nodeObjectType = 58;
                                    objectType = fieldItemType;
                                    fieldItemType = 1035;
                                }
                                else if (ctrlType == 6)
                                {
                                    nodeObjectType = 7;
                                    objectType = fieldItemType;
                                    fieldItemType = 1259;
                                }
                            }

                            // A row matches when the field type and object type both equal the
                            // mapping's, after the remapping above.
                            if ((curField.FieldType == fieldItemType) && (curField.ObjectType == nodeObjectType))
                            {
                                // A parent field type of zero or less accepts any row object type;
                                // otherwise the two must be equal.
                                if ((curField.ParentFieldType <= 0) || (curField.ParentFieldType == objectType))
                                {
                                    fieldName = MesaUtilsBase.ParseString(curRow["displayas"]);
                                    // The first matching row wins.
                                    break;
                                }
                            }
                        }
                    }
                }

                // Falls back to the data dictionary label when no row matched or fieldsTable was
                // null.
                if (string.IsNullOrEmpty(fieldName))
                {
                    fieldName = DataDictionary.ItemLabelGet(loggedInUser.mesaDAL, curField.ObjectType, curField.FieldType);
                }

                // DisplayName is left unchanged when neither source gives a name.
                if (!string.IsNullOrEmpty(fieldName))
                {
                    curField.DisplayName = fieldName;
                }
            }
        }

        internal void Set_Import_DeleteSettingsFile(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // On missing rights the message is set and the method returns below without deleting
            // anything.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            // The settings id is the only parameter read.
            Guid settingsFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            SettingsFile_Remove(loggedInUser, settingsFileId);
        }
        
        /// <summary>
        /// Deletes the stored settings record by its id through cb_ImportSettings_Delete.
        /// </summary>
        private void SettingsFile_Remove(LoggedInUser loggedInUser, Guid settingsFileId)
        {
            SqlParameter[] sqlParms = new SqlParameter[1];
            sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, settingsFileId);
            loggedInUser.mesaDAL.RunProc("cb_ImportSettings_Delete", sqlParms);
        }



        internal void Set_Import_DeleteTable(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                cbResponse.ErrorText = "Insufficient rights to delete import data. Please ask your Torlaro Admin for Import rights.";
            }

            // Checked with IsNullOrEmpty here, while the other handlers read ErrorText.Length.
            if (string.IsNullOrEmpty(cbResponse.ErrorText))
            {
                // A parameter that is not a List<Guid> becomes null through the as cast and is
                // still passed on.
                List<Guid> importIdList = cbRequest.GetRequestParam(0) as List<Guid>;
                // Deleting the files on disk is off unless the second parameter parses as true.
                bool deleteFiles = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1), false);
                Import_DeleteTables(loggedInUser, importIdList, deleteFiles);
            }
        }

        internal void Import_CheckForDelete(LoggedInUser loggedInUser, Guid importFile)
        {
            // Looks up the stored properties of the import file to see whether it is temporary.
            DataTable tempFilesTable = ImportFileGetProperties(loggedInUser, importFile);
            if (tempFilesTable != null && (tempFilesTable.Rows.Count > 0))
            {
                // Nothing is deleted when the properties lack the is_temporary column or the value
                // is not true.
                if (tempFilesTable.Columns.Contains("is_temporary"))
                {
                    bool isTempFile = MesaUtilsBase.ParseBoolean(tempFilesTable.Rows[0]["is_temporary"], false);
                    if (isTempFile)
                    {
                        // Temporary import files are deleted together with their files on disk.
                        Import_DeleteTable(loggedInUser, importFile, true);
                    }
                }
            }
        }


        private void Import_DeleteTable(LoggedInUser loggedInUser, Guid importFile, bool deleteFile)
        {
            // An empty id deletes nothing; any other id is wrapped in a one-element list for
            // Import_DeleteTables.
            if (importFile != Guid.Empty)
            {
                List<Guid> temp = new List<Guid>(1);
                temp.Add(importFile);
                Import_DeleteTables(loggedInUser, temp, deleteFile);
            }
        }


        private void Import_DeleteTables(LoggedInUser loggedInUser, List<Guid> importFiles, bool deleteFiles)
        {
            // File paths are cleared one by one only when deleteFiles is true and the list has
            // entries.
            if (deleteFiles && (importFiles != null) && (importFiles.Count > 0))
            {
                for (int curRowNum = 0; curRowNum < importFiles.Count; curRowNum++)
                {
                    Import_File_ClearPath(loggedInUser, importFiles[curRowNum]);
                }

            }

            // The clear batch is always submitted, even for a null or empty list, with the
            // deleteFiles flag passed on.
            SubmitImportClearBatch(loggedInUser, importFiles, deleteFiles);
        }

        internal List<UploadFileType> Import_DeleteDataFileReference(LoggedInUser loggedInUser, Guid dataFileId)
        {
            // Throws SecurityException without rights; the handlers and the existence checks above
            // reach this through their calls.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                throw new SecurityException("Insufficient rights to delete import data. Please ask your Torlaro Admin for Import rights.");
            }
            List<UploadFileType> fileTypesToDelete = new List<UploadFileType>();
            SqlParameter[] sqlParms = new SqlParameter[1];
            sqlParms[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, dataFileId);
            // The reader is disposed by the using block once all rows are read.
            using (SqlDataReader dataReader = loggedInUser.mesaDAL.RunProcReader("cb_Import_File_Remove", sqlParms))
            {
                if ((dataReader != null) && dataReader.HasRows)
                {
                    // -1 marks a value that is not a valid import type.
                    UploadFileType tempType = (UploadFileType)(-1);
                    while (dataReader.Read())
                    {
                        // Values in the first column that cannot be parsed fall back to -1 and are
                        // left out of the list.
                        tempType = MesaUtilsBase.ParseEnumerator(dataReader[0], (UploadFileType)(-1));
                        if ((int)tempType != -1)
                        {
                            fileTypesToDelete.Add(tempType);
                        }
                    }
                }
            }
            // Returns the import types the procedure reported for the removed file; the calls in
            // this class ignore this list.
            return fileTypesToDelete;
        }

        internal void Import_DeleteDataFileFromHardDrive(LoggedInUser loggedInUser, Guid dataFileId, UploadFileType typeOfImport)
        {
            // The same rights check as the other delete paths, throwing SecurityException.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.StandardUser))
            {
                throw new SecurityException("Insufficient rights to delete import data. Please ask your Torlaro Admin for Import rights.");
            }

            // Builds the same path used by the existence checks above, so it removes the file
            // those checks look for.
            string fileNameAndPath = GetUploadFileNameAndPath(dataFileId, typeOfImport);
            MesaUtils.FileRemove_Safe(fileNameAndPath);
        }
    }
}
