/*
 * Handles the server side of data import: it builds disk paths for uploaded import files, moves
 * file bytes between disk and the database, prepares staging tables, and reads column schemas from
 * uploaded CSV and dBASE/GoldMine data. The request handlers named Set_… and Get_… check IMPORT
 * rights, read CBRequest parameters by position, pass the work to private helpers or to the
 * Import.UploadToSql and Import.ImportPreparation classes, and write their results into CBResponse
 * by index. The file-path helpers and the dBASE schema readers must agree on file names, because
 * the Jet OLE DB readers find an uploaded file only through the path that GetUploadFileNameAndPath
 * gives for the same id. Most database work goes through stored procedures on the user's mesaDAL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Linq;
using System.Web.Management;
using MesaSecurity;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Drawing;
using System.Drawing.Imaging;

using MesaUtilities;
using Mesa;
using MesaCommunication;
using AlvaNo.FaxUsage;
using AlvaNo;
using CBRequestResponse;
using Microsoft.Win32.TaskScheduler;
using Microsoft.Win32;
using AlvaNo.Import;
using ServerConfig = MesaUtilities.ServerConfig;
using System.Security.Cryptography;

namespace Torlaro
{
	public partial class TorlaroServerData : System.IDisposable
	{
        #region import

        /// <summary>
        /// Returns the full path of an uploaded import file inside the "Import" folder under
        /// TorlaroFileLocation, and creates that folder if it is missing. The name comes from the
        /// id and the file type. For example, id 1a2b3c4d-… gives "1a2b3c4d-….csv" for CSV,
        /// "1a2b3c4d.dbf" for DBF or GOLDMINE_START, "1a2b3c4d.dbt" for DBT, and "f_1a2b3c.dbf" for
        /// GOLDMINE_END. Any other type returns String.Empty and builds no path.
        /// </summary>
        internal String GetUploadFileNameAndPath(Guid id, UploadFileType typeOfImport)
        {
            String importPath = "";
            String filePath = "";
            String returnValue = "";

            importPath = Path.Combine(serverConfigurationConfig.Config.TorlaroFileLocation, "Import");

            // The folder is created before any path is returned, so callers never get a path into
            // a folder that does not exist.
            if (!Directory.Exists(importPath) == true) 
            {
                Directory.CreateDirectory(importPath);
            }
            switch (typeOfImport)
            {
                case UploadFileType.CONTACTMAIL:
                    filePath = String.Format("{0}.msg", id);
                    break;
                case UploadFileType.CSV:
                    filePath = String.Format("{0}.csv", id);
                    break;
                case UploadFileType.ZIP:
                    filePath = String.Format("{0}.zip", id);
                    break;
                case UploadFileType.DBF:
                case UploadFileType.GOLDMINE_START:
                    // The dBASE names use only the first 8 characters of the Guid's standard text
                    // form. That keeps the base name at eight characters, the 8.3 file-name form.
                    // DBT uses the same stem, so the .dbf and .dbt files of one id sit side by
                    // side.
                    filePath = String.Format("{0}.dbf", id.ToString().Substring(0, 8));
                    break;
                case UploadFileType.GOLDMINE_END:
                    // "f_" plus the first 6 characters also gives an eight-character base name.
                    // GetGoldmineFieldDefinition reads the GoldMine field-label table from this
                    // name.
                    filePath = String.Format("f_{0}.dbf", id.ToString().Substring(0, 6));
                    break;
                case UploadFileType.DBT:
                    filePath = String.Format("{0}.dbt", id.ToString().Substring(0, 8));
                    break;
                default:
                    return String.Empty;
            }

            returnValue = Path.Combine(importPath, filePath);

            return returnValue;
        }

        /// <summary>
        /// Checks IMPORT rights and throws a plain Exception when they are missing, then asks
        /// cb_Import_File_ClearPath to act on the file record with this id.
        /// </summary>
        internal void Import_File_ClearPath(LoggedInUser loggedInUser, Guid fileId)
        {
            if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                throw new Exception("You do not have rights to import data.");
            }

            SqlParameter[] param = new SqlParameter[1];
            param[0] = MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, fileId);

            loggedInUser.mesaDAL.RunProc("cb_Import_File_ClearPath", param);
        }

        /// <summary>
        /// Builds "&lt;full guid&gt;.xml" inside an "ImportSettings" folder under
        /// TorlaroFileLocation, creating the folder on demand. Unlike the upload files, the whole
        /// Guid is used here.
        /// </summary>
        private String GetImportSettingsFileNameAndPath(Guid id)
        {
            String importSettingsPath = "";
            String filePath = "";
            String returnValue = "";

            importSettingsPath = Path.Combine(serverConfigurationConfig.Config.TorlaroFileLocation, "ImportSettings");
            if (!Directory.Exists(importSettingsPath))
            {
                Directory.CreateDirectory(importSettingsPath);
            }

            filePath = String.Format("{0}.xml", id);
            returnValue = Path.Combine(importSettingsPath, filePath);

            return returnValue;
        }

        /// <summary>
        /// Looks up the Torlaro table and the staging table that match the staging enum, then calls
        /// cb_Import_ManageImportTable with both names. The create bit tells the procedure which of
        /// its modes to run. Any failure, including a failed lookup, is rethrown as ImportException
        /// carrying only the original message.
        /// </summary>
        internal void ManageImportTable(LoggedInUser loggedInUser, ImportStagingTables stagingTable, Boolean create)
        {
            try
            {
                string torlaroTable = StagingTable.GetTorlaroTable(stagingTable);
                string stagingDbTable = StagingTable.GetStagingTable(stagingTable);

                SqlParameter[] param = new SqlParameter[3];
                param[0] = MesaDAL.MakeInParam("@importTableName", SqlDbType.NVarChar, 255, stagingDbTable);
                param[1] = MesaDAL.MakeInParam("@torlaroTableName", SqlDbType.NVarChar, 255, torlaroTable);
                param[2] = MesaDAL.MakeInParam("@create", SqlDbType.Bit, 0, create);

                loggedInUser.mesaDAL.RunProc("cb_Import_ManageImportTable", param);

            }
            catch (Exception exc)
            {
                throw new ImportException(exc.Message);
            }
        }

        /// <summary>
        /// Creates class records for an import field mapping, but only when
        /// FieldMap.ValidSourceField accepts the mapping. Otherwise nothing happens.
        /// </summary>
        internal void ImportCreateClasses(LoggedInUser loggedInUser, string tableName, string columnName, FieldMap classField)
        {
            try
            {
                if (Mesa.FieldMap.ValidSourceField(classField))
                {
                    // A static-string source means the user typed a fixed value. That one string
                    // becomes the class name, limited by the 50-character parameter, and the table
                    // and column arguments are ignored.
                    if (classField.SourceField.IsStaticString)
                    {
                        SqlParameter[] param = new SqlParameter[2];
                        param[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, classField.ObjectType);
                        param[1] = MesaDAL.MakeInParam("@className", SqlDbType.NVarChar, 50, classField.SourceField.Field);
                        loggedInUser.mesaDAL.RunProc("cb_Import_CreateClass", param);
                    }
                    else
                    {
                        // Otherwise the class values come from a column of a staging table, so the
                        // table and column names are passed to cb_Import_CreateClasses.
                        SqlParameter[] param = new SqlParameter[3];
                        param[0] = MesaDAL.MakeInParam("@tableName", SqlDbType.VarChar, 255, tableName);
                        param[1] = MesaDAL.MakeInParam("@columnName", SqlDbType.VarChar, 255, columnName);
                        param[2] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, classField.ObjectType);

                        loggedInUser.mesaDAL.RunProc("cb_Import_CreateClasses", param);
                    }
                }

            }
            catch (Exception exc)
            {
                // The failing FieldMap is attached to the ImportException so the caller can tell
                // which mapping broke.
                throw new ImportException(exc.Message, classField);
            }
        }

        /// <summary>
        /// Fills the users staging table from UserInformation in one batch sent through RunWork.
        /// Nothing runs when StagingTable gives no users table name.
        /// </summary>
        internal void ImportLoadUsers(LoggedInUser loggedInUser)
        {
            try
            {
                string usersStagingTable = StagingTable.GetStagingTable(ImportStagingTables.USERS);
                if (!string.IsNullOrEmpty(usersStagingTable))
                {
                    StringBuilder sbSQL = new StringBuilder();
                    // The table name is placed into the SQL text itself, not passed as a
                    // parameter, because table names cannot be parameters.
                    sbSQL.AppendFormat("INSERT INTO {0} ", usersStagingTable);
                    sbSQL.AppendFormat("(username, contactname, sqlid, userid, type, contactid) ");
                    // DATALENGTH of a NULL or empty name is NULL or 0, so the CASE falls back to
                    // UI.sqllogin. For example, a user with no Objects row gets their SQL login as
                    // the username.
                    sbSQL.AppendFormat("SELECT CASE WHEN DATALENGTH(U.name) > 0 THEN U.name ");
                    sbSQL.AppendFormat("ELSE UI.sqllogin END, ");
                    sbSQL.AppendFormat("C.name, UI.sqlid, UI.userid, UI.type, UI.contactid ");
                    sbSQL.AppendFormat("FROM UserInformation UI ");
                    // Both joins are outer joins, so a user whose user object or contact object is
                    // missing still gets a row, with a NULL name or contactname.
                    sbSQL.AppendFormat("LEFT OUTER JOIN Objects U ");
                    sbSQL.AppendFormat("ON U.objectid = UI.userid ");
                    sbSQL.AppendFormat("LEFT OUTER JOIN Objects C ");
                    sbSQL.AppendFormat("ON C.objectid = UI.contactid ");
                    sbSQL.AppendFormat("WHERE UI.userid IS NOT NULL ");
                    // The UPDATE is part of the same batch and runs after the INSERT, so
                    // parsedcontact is filled for the rows just inserted.
                    sbSQL.AppendFormat("UPDATE {0} ", usersStagingTable);
                    sbSQL.AppendFormat("SET username = username, ");
                    sbSQL.AppendFormat("parsedcontact = dbo.fn_ParseName(contactname, 0) ");

                    loggedInUser.mesaDAL.RunWork(sbSQL.ToString());
                }

            }
            catch (Exception exc)
            {
                throw new ImportException(exc.Message);
            }
        }

        /// <summary>
        /// Passes the defaults table name and the objectTypes string straight to
        /// cb_Import_InitializeDefaults. There is no try/catch here, so database errors reach the
        /// caller unwrapped.
        /// </summary>
        internal void ImportLoadDefaultSettings(LoggedInUser loggedInUser, string objectTypes, string defaultSettingsTable)
        {
            SqlParameter[] param = new SqlParameter[2];
            param[0] = MesaDAL.MakeInParam("@tableName", SqlDbType.NVarChar, 510, defaultSettingsTable);
            param[1] = MesaDAL.MakeInParam("@objectTypes", SqlDbType.VarChar, 510, objectTypes);

            loggedInUser.mesaDAL.RunProc("cb_Import_InitializeDefaults", param);
        }

        /// <summary>
        /// Asks cb_Import_LinkObjects to link two import objects, identified by their ObjectNumber
        /// and ObjectType, using the existing-objects and links tables. A null link does nothing.
        /// </summary>
        internal void ImportLinkObjects(LoggedInUser loggedInUser, string importExistingObjectsTable, string importLinksTable, Mesa.ObjectLinkNew link)
        {
            try
            {
                if (link != null)
                {
                    SqlParameter[] param = new SqlParameter[6];
                    param[0] = MesaDAL.MakeInParam("@existingTable", SqlDbType.NVarChar, 510, importExistingObjectsTable);
                    param[1] = MesaDAL.MakeInParam("@linksTable", SqlDbType.NVarChar, 510, importLinksTable);
                    // Object1 and Object2 are cast to ImportObjectNew. A link built from another
                    // object type fails the cast, and that failure is rethrown as ImportException.
                    param[2] = MesaDAL.MakeInParam("@objectNumber1", SqlDbType.Int, 0, ((ImportObjectNew)link.Object1).ObjectNumber);
                    param[3] = MesaDAL.MakeInParam("@objectType1", SqlDbType.Int, 0, ((ImportObjectNew)link.Object1).ObjectType);
                    param[4] = MesaDAL.MakeInParam("@objectNumber2", SqlDbType.Int, 0, ((ImportObjectNew)link.Object2).ObjectNumber);
                    param[5] = MesaDAL.MakeInParam("@objectType2", SqlDbType.Int, 0, ((ImportObjectNew)link.Object2).ObjectType);

                    loggedInUser.mesaDAL.RunProc("cb_Import_LinkObjects", param);
                }

            }
            catch (Exception exc)
            {
                throw new ImportException(exc.Message);
            }
        }

        /// <summary>
        /// Returns the first result table of cb_Import_File_GetProperties for the file id. It
        /// returns null for Guid.Empty, and also when DSHasTableAndRowCount rejects the result set.
        /// </summary>
        internal DataTable ImportFileGetProperties(LoggedInUser loggedInUser, Guid importFileId)
        {
            DataTable dt = null;

            if (importFileId.Equals(Guid.Empty) == false)
            {
                DataSet ds = null;

                SqlParameter[] param = new SqlParameter[1];
                param[0] = MesaDAL.MakeInParam("@fileId", SqlDbType.UniqueIdentifier, 0, importFileId);

                loggedInUser.mesaDAL.RunProc("cb_Import_File_GetProperties", param, ref ds);
                if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
                {
                    dt = ds.Tables[0];
                }
            }

            return dt;
        }

        /// <summary>
        /// Reads the whole local file into memory and hands the bytes to the Byte[] overload.
        /// Nothing is uploaded when the id is Guid.Empty or the file does not exist.
        /// </summary>
        internal void ImportUploadFileToDatabase(LoggedInUser loggedInUser, Guid importFileId, String filePath)
        {
            if ((importFileId.Equals(Guid.Empty) == false) && File.Exists(filePath))
            {
                Byte[] fileData = null;

                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The stream length is cast to int to size one buffer, and a single Read call
                    // fills it.
                    int fileLength = (int)fs.Length;
                    fileData = new Byte[fileLength];
                    fs.Read(fileData, 0, fileLength);
                }

                ImportUploadFileToDatabase(loggedInUser, importFileId, fileData);
            }
        }

        /// <summary>
        /// Stores the file bytes through cb_Import_File_UploadToDb as an Image parameter. A null
        /// array is sent as DBNull, so the procedure receives a SQL NULL.
        /// </summary>
        internal void ImportUploadFileToDatabase(LoggedInUser loggedInUser, Guid importFileId, Byte[] fileData)
        {
            Object data = DBNull.Value;
            if (fileData != null)
            {
                data = fileData;
            }

            SqlParameter[] param = new SqlParameter[2];
            param[0] = MesaDAL.MakeInParam("@fileId", SqlDbType.UniqueIdentifier, 0, importFileId);
            param[1] = MesaDAL.MakeInParam("@data", SqlDbType.Image, 0, data);

            loggedInUser.mesaDAL.RunProc("cb_Import_File_UploadToDb", param);
        }

        /// <summary>
        /// Asks cb_Import_File_DownloadToDbServer to act on the stored file. This call runs on this
        /// instance's own mesaDAL; the loggedInUser argument is not used. Guid.Empty does nothing.
        /// </summary>
        internal void ImportDownloadFileToDbServer(LoggedInUser loggedInUser, Guid importFileId)
        {
            if (importFileId.Equals(Guid.Empty) == false)
            {
                SqlParameter[] param = new SqlParameter[1];
                param[0] = MesaDAL.MakeInParam("@fileId", SqlDbType.UniqueIdentifier, 0, importFileId);

                this.mesaDAL.RunProc("cb_Import_File_DownloadToDbServer", param);
            }
        }

        internal String GetDatabaseBackupDirectory(LoggedInUser loggedInUser)
        {
            SqlParameter[] param = new SqlParameter[1];
            param[0] = MesaDAL.MakeOutParam("@backupDirectory", SqlDbType.NVarChar, 510);

            loggedInUser.mesaDAL.RunProc("cb_Utils_GetSqlBackupFolder", param);

            return MesaUtilsBase.ParseString((param[0]).Value);
        }

        /// <summary>
        /// Request handler for uploading an import file into SQL. Missing IMPORT rights throw
        /// SecurityException instead of setting ErrorText. The response carries one parameter, the
        /// ImportUploadResults.
        /// </summary>
        internal void Set_Import_UploadFileToSQL(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            #region security check

            if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                throw new SecurityException("Insufficient rights to upload import data. Please ask your Torlaro Admin for Import rights.");
            }

            #endregion

            Guid importFileID = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParams_Set_Import_UploadFileToSQL.ImportFileId);
            // The import type is read from position 1 and falls back to CSV when it cannot be
            // parsed.
            UploadFileType typeOfImport = (UploadFileType)MesaUtilsBase.ParseEnumerator(cbRequest.GetRequestParam(1), UploadFileType.CSV);
            string userName = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParams_Set_Import_UploadFileToSQL.UserName);
            string pass = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParams_Set_Import_UploadFileToSQL.PassWord);
            bool restore = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Set_Import_UploadFileToSQL.Restore, false);

            string credString = String.Empty;
            if (!string.IsNullOrEmpty(pass))
            {
                // The password and the user name arrive DPAPI-encrypted. Each one is decrypted
                // with the same entropy string, and only when it is present, so a missing value
                // stays String.Empty.
                credString = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", pass);
            }
            string userString = String.Empty;
            if (!string.IsNullOrEmpty(userName))
            {
                userString = EncryptionHelper.GetDecryptedDPAPIString("FenriNor", userName);
            }

            #region assume that if obtaining act backup from msgr, that that inforamtion is good and the creds work

            // When restore is set and the decrypted credentials pass
            // ImportServerCanRestoreActData, the still-encrypted userName and pass are stored with
            // SetACTLoginCredentials. The decrypted pair is used only for the upload below.
            if (restore && !string.IsNullOrEmpty(userName) && ImportServerCanRestoreActData(userString, credString))
            {
                SetACTLoginCredentials(userName, pass);
            }

            #endregion

            Mesa.ImportUploadResults results = this.UploadFileToSQL(loggedInUser, importFileID, typeOfImport, userString, credString);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, results);
        }

        /// <summary>
        /// Creates a fresh UploadToSql for this server-data instance and user, and returns whatever
        /// its Upload gives for the file id, type and decrypted credentials.
        /// </summary>
        private Mesa.ImportUploadResults UploadFileToSQL(LoggedInUser loggedInUser, Guid importFileId, UploadFileType typeOfImport, string userName, string password)
        {
            Import.UploadToSql uploader = new Import.UploadToSql(this, loggedInUser);
            return uploader.Upload(importFileId, typeOfImport, userName, password);
        }

        /// <summary>
        /// Needs at least three request parameters and IMPORT rights. The count check runs first,
        /// so a short request reports the parameter error even without rights. Only when ErrorText
        /// is still empty does it prepare the database. It returns the table list and the database
        /// name, which may have changed.
        /// </summary>
        internal void Set_Import_PrepareDatabase(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }
            else if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (string.IsNullOrEmpty(cbResponse.ErrorText))
            {
                Guid importFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                // Unlike the upload handler, an unparsable type here falls back to
                // UploadFileType.NONE.
                UploadFileType typeOfImport = (UploadFileType)MesaUtilsBase.ParseEnumerator(cbRequest.GetRequestParam(1), UploadFileType.NONE);
                String databaseName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

                Mesa.ImportTables retval = ImportPrepareDatabase(loggedInUser, importFileId, typeOfImport, ref databaseName);
                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(0, retval);
                cbResponse.SetRequestParam(1, databaseName);
            }
        }

        /// <summary>
        /// Hands the work to ImportPreparation. The properties must be set before
        /// PrepareImportDatabase is called. DatabaseName is read back afterwards, so the caller's
        /// ref string picks up whatever name the preparer chose.
        /// </summary>
        private Mesa.ImportTables ImportPrepareDatabase(LoggedInUser loggedInUser, Guid importFileId, UploadFileType typeOfImport, ref String databaseName)
        {
            Import.ImportPreparation preparer = new Import.ImportPreparation(this, loggedInUser);
            preparer.ImportFileId = importFileId;
            preparer.TypeOfImport = typeOfImport;
            preparer.DatabaseName = databaseName;
            preparer.PrepareImportDatabase();
            databaseName = preparer.DatabaseName;

            return preparer.TableList;
        }

        /// <summary>
        /// Request handler that returns the column list of the CSV staging data and its row count.
        /// Missing rights throw SecurityException.
        /// </summary>
        internal void Get_Import_SchemaFromCsvServerFile(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            #region security check

            if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                throw new SecurityException("Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.");
            }

            #endregion

            Guid importFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            int rowCount = 0;

            List<Mesa.FieldExpression> schema = GetCsvFileSchema(loggedInUser, importFileId, out rowCount);

            cbResponse.InitRequestParams(2);
            cbResponse.SetRequestParam(0, schema);
            cbResponse.SetRequestParam(1, rowCount);
        }

        /// <summary>
        /// Reads the schema of the fixed table "ImportTable" in the user's current database. It
        /// does not open the CSV file itself. The row count is read first and becomes -1 when the
        /// scalar cannot be parsed.
        /// </summary>
        private List<FieldExpression> GetCsvFileSchema(LoggedInUser loggedInUser, Guid importFileId, out int rowCount)
        {
            rowCount = 0;
            String tableName = "ImportTable";
            String query = String.Format("SELECT TOP 1 * FROM [{0}]", tableName);
            String rowCountQuery = String.Format("SELECT COUNT(*) FROM [{0}]", tableName);

            #region rowcount

            Object result = loggedInUser.mesaDAL.ExecuteScalar(rowCountQuery);
            rowCount = MesaUtilsBase.ParseInteger(result, -1);
            #endregion

            List<FieldExpression> retval = null;

            // TOP 1 is enough because only column names are needed. When the table has no rows,
            // HasRows is false and the method returns null instead of an empty list.
            using (SqlDataReader dataReader = loggedInUser.mesaDAL.RunSqlQueryReader(query))
            {
                if (dataReader.HasRows)
                {
                    retval = new List<FieldExpression>(dataReader.FieldCount);
                    string colName;

                    for (int i = 0; i < dataReader.FieldCount; i++)
                    {
                        colName = dataReader.GetName(i);

                        // Only a trailing column named recordid is skipped. For example, columns
                        // Name, Phone, recordid give two fields, while a recordid in any other
                        // position is kept. Every field is typed as String and tagged with the
                        // table name "ImportTable".
                        if (i == (dataReader.FieldCount - 1) && MesaUtilsBase.StringsAreEqual(colName, "recordid"))
                        {
                            continue;
                        }

                        retval.Add(new FieldExpression()
                        {
                            Field = colName,
                            DisplayName = colName,
                            DataType = typeof(String),
                            TableName = tableName,
                            TableDisplayName = tableName,
                            IsStaticString = false
                        });
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Request handler for the dBASE/GoldMine schema. Unlike the CSV handler, missing rights
        /// set ErrorText and return without throwing.
        /// </summary>
        internal void Get_Import_SchemaFromDbfServerFile(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            #region security check

            if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
                return;
            }

            #endregion

            Guid importFileId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            List<FieldExpression> results = null;
            int rowCount = 0;

            GetDbfFileSchema(loggedInUser, importFileId, out results, out rowCount);

            cbResponse.InitRequestParams(2);
            cbResponse.SetRequestParam(0, results);
            cbResponse.SetRequestParam(1, rowCount);
        }

        /// <summary>
        /// Opens the folder of the GOLDMINE_START file as a Jet dBASE IV data source and queries
        /// that file as a table. It builds one FieldExpression per column, then fills display
        /// labels from the GoldMine definition file.
        /// </summary>
        private void GetDbfFileSchema(LoggedInUser loggedInuser, Guid importFileId, out List<FieldExpression> results, out int rowCount)
        {
            results = null;
            rowCount = 0;

            String filePath = GetUploadFileNameAndPath(importFileId, UploadFileType.GOLDMINE_START);
            String directory = Path.GetDirectoryName(filePath);
            String tableName = MesaUtilsBase.QuoteName(Path.GetFileName(filePath));
            String query = String.Format("SELECT TOP 1 * FROM {0}", tableName);
            String rowCountQuery = String.Format("SELECT COUNT(*) FROM {0}", tableName);

            #region get the first few rows

            using (OleDbConnection connection = new OleDbConnection(
            String.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=dBASE IV; ",
            directory)))
            {
                connection.Open();
                OleDbCommand command = new OleDbCommand(query, connection);
                OleDbCommand rowCountCommand = new OleDbCommand(rowCountQuery, connection);
                OleDbDataReader dataReader = command.ExecuteReader();

                results = new List<FieldExpression>(dataReader.FieldCount);

                String colName = String.Empty;
                String colNameLower = String.Empty;
                int idx = 0;

                // Seeding "recordid" makes a source column with that name get renamed, so it
                // cannot clash with the import's own recordid. For example, "RecordID" becomes
                // "RecordID_2".
                var lookup = new Dictionary<string, int>();
                lookup.Add("recordid", 1);

                FieldExpression field = null;

                for (int i = 0; i < dataReader.FieldCount; i++)
                {
                    colName = dataReader.GetName(i);
                    colNameLower = colName.ToLower();
                    // Duplicates are matched without regard to case, through the lower-case keys.
                    // Three columns named NAME become NAME, NAME_2 and NAME_3, because the counter
                    // stored for "name" goes 1→2→3. The loop runs again if the renamed value is
                    // itself already taken.
                    idx = 1;
                    // add _X onto duplicates
                    while (lookup.ContainsKey(colNameLower))
                    {
                        idx = lookup[colNameLower];
                        idx++;
                        lookup[colNameLower] = idx;
                        colName += "_" + idx.ToString();
                        colNameLower = colName.ToLower();
                    }
                    lookup.Add(colNameLower, idx);

                    field = new Mesa.FieldExpression(colName);
                    field.DataType = dataReader.GetFieldType(i);

                    // Columns whose OLE type maps to NText are marked as not sortable.
                    if (MesaUtils.SqlTypeFromOleType(dataReader.GetDataTypeName(i)) == SqlDbType.NText)
                    {
                        field.CanSort = false;
                    }

                    results.Add(field);
                }

                // The reader is closed before the COUNT command runs on the same connection.
                dataReader.Close();

                if (results != null)
                {
                    rowCount = MesaUtilsBase.ParseInteger(rowCountCommand.ExecuteScalar(), 0);
                    GetGoldmineFieldDefinition(loggedInuser, importFileId, ref results);
                }
            }

            #endregion
        }

        /// <summary>
        /// Replaces DisplayName with LOCALLABEL for each FIELD_NAME row in the "f_…" definition
        /// file. If that file is missing, or the list is null or empty, the names stay as they are.
        /// </summary>
        private void GetGoldmineFieldDefinition(LoggedInUser loggedInUser, Guid importFileId, ref List<FieldExpression> results)
        {
            try
            {
                if (results != null && results.Count > 0)
                {
                    string importFilePath = GetUploadFileNameAndPath(importFileId, UploadFileType.GOLDMINE_END);
                    if (File.Exists(importFilePath))
                    {
                        string directory = Path.GetDirectoryName(importFilePath);
                        string fileName = MesaUtilsBase.QuoteName(Path.GetFileName(importFilePath));
                        string query = string.Format("SELECT * FROM {0}", fileName);

                        using (OleDbConnection connection = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=dBASE IV; ", directory)))
                        {
                            connection.Open();
                            OleDbCommand command = connection.CreateCommand();
                            command.CommandText = query;
                            OleDbDataReader dataReader = command.ExecuteReader();

                            if (dataReader != null)
                            {
                                #region fill out the results

                                int foundIndex = -1;
                                String fieldName = string.Empty;
                                String label = string.Empty;

                                while (dataReader.Read())
                                {
                                    fieldName = MesaUtilsBase.ParseString(dataReader["FIELD_NAME"]);
                                    label = MesaUtilsBase.ParseString(dataReader["LOCALLABEL"]);

                                    if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(label))
                                    {
                                        // IndexOf matches through FieldExpression's equality
                                        // against a new expression built from the field name. Rows
                                        // with no matching column, or with an empty name or label,
                                        // are skipped.
                                        foundIndex = results.IndexOf(new FieldExpression(fieldName));
                                        if (foundIndex >= 0)
                                        {
                                            results[foundIndex].DisplayName = label;
                                        }
                                    }
                                }

                                #endregion
                            }
                        }
                    }
                }
            }
            catch (IndexOutOfRangeException exc)
            {
                CustomExceptionHandler.HandleException(exc);
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc, true);
            }
        }

        /// <summary>
        /// Returns the schema of one import table, followed by one extra parent field for each
        /// child table that links back to it. The rights check comes first, then the check for
        /// three request parameters. The response carries the schema and the row count.
        /// </summary>
        internal void Get_Import_GetDataTableSchema(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            #region security check

            if (SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.IMPORT) == false)
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }
            else if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }

            #endregion

            if (string.IsNullOrEmpty(cbResponse.ErrorText))
            {
                String dataBaseName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                ImportTables tables = cbRequest.GetRequestParam(1) as ImportTables;
                String tableName = (String)cbRequest.GetRequestParam(2);

                List<FieldExpression> schema = null;
                int rowCount = 0;

                #region get the data

                if (tables != null)
                {
                    // The primary columns and the row count come from the five-argument
                    // GetDataTableSchema. The linked child tables found through GetSecondaryLinks
                    // are then added as nested fields.
                    ImportDataTable dataTable = tables.FindByTableName(tableName);
                    GetDataTableSchema(loggedInUser, dataBaseName, dataTable, ref schema, out rowCount);
                    List<ImportLink> childLinks = tables.GetSecondaryLinks(tableName);

                    // loop back to the parent to find the links in the other direction
                    // ok, technically it ain't a schema, but that's ok
                    FieldExpression parentField = null;
                    ImportLink link = null;
                    List<string> groupByValues = null;
                    List<FieldExpression> childSchema = null;
                    int groupByCount = 0;
                    for (int i = 0; i < childLinks.Count; i++)
                    {
                        link = childLinks[i];
                        // don't need to get self-link :)
                        if (!MesaUtilsBase.StringsAreEqual(tableName, link.ChildTable.TableName))
                        {
                            childSchema = GetDataTableSchema(loggedInUser, dataBaseName, link.ChildTable);
                            if (childSchema != null && childSchema.Count > 0)
                            {
                                groupByValues = ImportGetGroupByFieldValues(loggedInUser, dataBaseName, link);
                                if (groupByValues != null)
                                {
                                    groupByCount = groupByValues.Count;
                                }
                                else
                                {
                                    groupByCount = 0;
                                }
                                // With several group-by values, each value gets its own parent
                                // field. For example, a Phones child grouped by type with values
                                // Home and Work adds "Phones (Home)" and "Phones (Work)".
                                if (groupByCount > 1)
                                {
                                    for (int j = 0; j < groupByValues.Count; j++)
                                    {
                                        parentField = ImportGetParentSourceField(link, childSchema, groupByValues[j]);
                                        schema.Add(parentField);
                                    }
                                }
                                else if (groupByCount == 1 || String.IsNullOrEmpty(link.ChildTable.GroupByColumn))
                                {
                                    parentField = ImportGetParentSourceField(link, childSchema);
                                    schema.Add(parentField);
                                }
                            }
                        }
                    }
                }
                #endregion

                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(0, schema);
                cbResponse.SetRequestParam(1, rowCount);
            }
        }

        /// <summary>
        /// Builds the ungrouped form by passing String.Empty as the group-by value.
        /// </summary>
        private FieldExpression ImportGetParentSourceField(ImportLink curLink, List<FieldExpression> childFields)
        {
            return ImportGetParentSourceField(curLink, childFields, String.Empty);
        }

        /// <summary>
        /// Wraps a child table's columns in one FieldExpression named after the child's NamePlural,
        /// with the group-by value appended in brackets when one is given. It returns null when the
        /// link is null or the child field list is null or empty.
        /// </summary>
        private FieldExpression ImportGetParentSourceField(ImportLink curLink, List<FieldExpression> childFields, String groupByValue)
        {
            FieldExpression retval = null;
            if (curLink != null && childFields != null && childFields.Count > 0)
            {
                retval = new FieldExpression();
                retval.DisplayName = curLink.ChildTable.NamePlural;
                if (!String.IsNullOrEmpty(groupByValue))
                {
                    retval.DisplayName += String.Format(" ({0})", groupByValue);
                }
                // based on the link field, since one link means one record
                // if not, then multiple lookups are required and will need to be encapsulated in a 'field'
                retval.ParentTable = curLink.ParentTable.TableName;
                retval.TableName = curLink.ChildTable.TableName;
                retval.GroupByValue = groupByValue;
                retval.ChildFields = new List<FieldExpression>(childFields.Count);
                FieldExpression child = null;

                for (int i = 0; i < childFields.Count; i++)
                {
                    // child to the child
                    child = new FieldExpression(childFields[i]);
                    child.ParentTable = curLink.ParentTable.TableName;
                    child.GroupByValue = groupByValue;
                    retval.ChildFields.Add(child);
                }
            }

            return retval;
        }

        /// <summary>
        /// Convenience overload that returns only the field list and drops the row count.
        /// </summary>
        private List<FieldExpression> GetDataTableSchema(LoggedInUser loggedInUser, String database, ImportDataTable dataTable)
        {
            List<FieldExpression> results = null;
            int rowCount = 0;

            GetDataTableSchema(loggedInUser, database, dataTable, ref results, out rowCount);

            return results;
        }

        #endregion
    }
}
