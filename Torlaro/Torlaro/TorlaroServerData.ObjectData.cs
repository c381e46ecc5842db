/*
 * Serves the server side of object, schema and status requests. It builds SQL filter and search
 * fragments, saves and deletes schema objects, converts all-day activity dates to UTC, inspects
 * database columns, tracks progress and cancellation of long-running processes, and returns object
 * data sets. Most request handlers (the Get_, Set_ and Login_ methods) read parameters from a
 * CBRequest, call a worker method, and then fill the CBResponse by calling InitRequestParams with
 * the slot count before SetRequestParam. Database work goes through the logged-in user's mesaDAL,
 * except GetServerProperty, which uses the instance's own mesaDAL. Changes and deletions check
 * ItemManagerRights first, and reads of a non-empty object id check IsAuthorized before any query
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        #region Private Functions
        /// <summary>
        /// Builds a WHERE fragment on object type with optional subtype alternatives, and returns
        /// an empty string when objectType is zero or negative, so classes are then ignored. For
        /// example, type 5 with classes [3, 0] gives " O.type = 5  AND (  O.subtype = 3  OR
        /// O.subtype = 0 OR O.subtype IS NULL  ) ".
        /// </summary>
        private string GetTypeQueryString(int objectType, List<int> classes)
        {
            StringBuilder sbQuery = new StringBuilder();

            if (objectType > 0)
            {
                // The O alias must be declared by whatever query embeds this fragment.
                sbQuery.AppendFormat(" O.type = {0} ", objectType);

                if (classes != null && classes.Count > 0)
                {
                    sbQuery.Append(" AND ( ");

                    for (int i = 0; i < classes.Count; i++)
                    {
                        if (i > 0)
                        {
                            sbQuery.Append(" OR ");
                        }

                        // A class of 0 matches both a stored 0 and a missing subtype. Its inner OR
                        // stays inside the outer parentheses, so it does not escape the AND.
                        if (classes[i] > 0)
                        {
                            sbQuery.AppendFormat(" O.subtype = {0} ", classes[i]);
                        }
                        else if (classes[i] == 0)
                        {
                            sbQuery.Append(" O.subtype = 0 OR O.subtype IS NULL ");
                        }
                    }

                    // Closing the group keeps the OR chain bound to the type condition: it yields
                    // type AND (a OR b) rather than (type AND a) OR b.
                    sbQuery.Append(" ) ");
                }
            }

            return sbQuery.ToString();
        }

        /// <summary>
        /// Turns user search text that uses * wildcards into a LIKE pattern. For example, "  ab_c**
        /// " with isBulk true becomes "ab_c**" after trimming, then "ab_c", then "ab\_c", and
        /// finally "%ab\_c". A lone "*" or blank text is returned trimmed and otherwise unchanged.
        /// A null searchText throws at Trim.
        /// </summary>
        private string FormatSearchText(string searchText, bool isBulk)
        {
            string formattedText = string.Empty;

            formattedText = searchText.Trim();
            if (formattedText != "*" && formattedText.Length > 0)
            {
                // remove all trailing *'s
                while (formattedText.EndsWith("*"))
                {
                    formattedText = formattedText.TrimEnd('*');
                }

                // truncate to 255 characters
                if (formattedText.Length > 255)
                {
                    // Truncation happens before quotes are doubled and underscores escaped, so the
                    // returned text can be longer than 255. For example, 255 apostrophes become
                    // 510 characters.
                    formattedText = formattedText.Substring(0, 255);
                }

                // double up on any SQL delimiting '
                formattedText = formattedText.Replace("'", "''");

                // escape _ (as \_)
                formattedText = formattedText.Replace("_", @"\_");

                // remove any SQL dangerous commands (drop, delete from, delete where, insert into, update...)
                formattedText = formattedText.Replace("drop ", string.Empty);
                formattedText = formattedText.Replace("delete from", string.Empty);
                formattedText = formattedText.Replace("delete where", string.Empty);
                formattedText = formattedText.Replace("insert into", string.Empty);
                formattedText = formattedText.Replace("update ", string.Empty);

                // convert all remaining *'s to SQL %'s
                formattedText = formattedText.Replace('*', '%');

                // Bulk searches get a leading % unless one is already there. For example, "smith"
                // becomes "%smith", while "*smith" has already become "%smith" and is left as it
                // is.
                if (isBulk && !formattedText.StartsWith("%"))
                {
                    formattedText = "%" + formattedText;
                }
            }
                        
            return formattedText;
        }

        /// <summary>
        /// Applies a change table row by row. Added rows are inserted through AddObject and get the
        /// returned id written back. Deleted rows go through DeleteObject. Modified rows are only
        /// noted in the loop, then saved together through SaveSchemaChanges afterwards. The rights
        /// check runs even when dtChanges is null.
        /// </summary>
        private void SaveItemChanges(LoggedInUser loggedInUser, ref DataTable dtChanges)
        {
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ItemManagerRights))
            {
                throw new Exception("You do not have rights to change Torlaro items");
            }

            if (dtChanges != null)
            {
                DataRow dr = null;

                // Any added rows need to be inserted (and the new ID needs to be set so that
                // any additional physical changes are done on the correct row)
                // Any deleted rows need to be deleted physically instead of logically
                bool hasChangedRows = false;

                for (int i = 0; i < dtChanges.Rows.Count; i++)
                {
                    dr = dtChanges.Rows[i];

                    if (dr.RowState == DataRowState.Added)
                    {
                        // The new id is written into the row while the row stays in the Added
                        // state. That is why the later GetChanges(Modified) call does not pick
                        // this row up a second time.
                        dr["id"] = AddObject(loggedInUser, dr);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // A Deleted row throws if its current values are read. The DataRow
                        // overload of DeleteObject handles this by reading the Original version.
                        DeleteObject(loggedInUser, dr);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        hasChangedRows = true;
                    }
                }

                if (hasChangedRows)
                {
                    // save off any schema changes
                    DataTable dtSchemaChanges = dtChanges.GetChanges(DataRowState.Modified);

                    // Passed by ref, but only the local dtSchemaChanges would see a replacement;
                    // the caller's dtChanges does not.
                    SaveSchemaChanges(loggedInUser, ref dtSchemaChanges);
                }
            }
        } 

        /// <summary>
        /// Pulls the id out of a row and hands it to the int overload. A row without an id column
        /// does nothing. An id that is missing or cannot be parsed becomes 0, which the int
        /// overload ignores after its rights check.
        /// </summary>
        private void DeleteObject(LoggedInUser loggedInUser, DataRow dr)
        {
            if (dr != null && dr.Table.Columns.Contains("id"))
            {
                int id = 0;

                if (dr.RowState == DataRowState.Deleted)
                {
                    // A deleted row's current version cannot be read, so its id comes from the
                    // Original version.
                    id = MesaUtilsBase.ParseInteger(dr["id", DataRowVersion.Original], 0);
                }
                else
                {
                    id = MesaUtilsBase.ParseInteger(dr["id"], 0);
                }

                // The row id is passed as the value that the int overload sends to the procedure
                // as @objecttype.
                DeleteObject(loggedInUser, id);
            }
        }

        /// <summary>
        /// Checks ItemManagerRights before anything else, even when the value is 0. Values of zero
        /// or less then do nothing. Positive values must pass DataDictionary.ObjectCanBeDeleted,
        /// are deleted by stored procedure, and are then removed from the shared MesaSchema
        /// instance.
        /// </summary>
        private void DeleteObject(LoggedInUser loggedInUser, int objectType)
        {
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ItemManagerRights))
            {
                throw new Exception("You do not have rights to delete Torlaro items");
            }

            if (objectType > 0)
            {
                if (!DataDictionary.ObjectCanBeDeleted(loggedInUser.mesaDAL, objectType))
                {
                    throw new Exception("Only custom items can be deleted from the Torlaro system");
                }

                SqlParameter[] sqlParams = new SqlParameter[1];
                sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                loggedInUser.mesaDAL.RunProc("cb_MesaSystem_DeleteObject", sqlParams);

                // once the delete is successful, delete the object (and all related items) from our in-memory schema
                MesaSchema.Instance.DeleteObject(objectType);
            }
        }
        #endregion //Private Functions

        #region Public Static Functions
        /// <summary>
        /// Forwards the first table only when MesaUtilsBase.DSHasTableAndRowCount accepts table 0.
        /// Rows are edited in place, so the caller's DataSet sees the converted values.
        /// </summary>
        public static void ConvertAllDayEvents(LoggedInUser loggedInUser, ref DataSet dsActivities)
        {
            if (MesaUtilsBase.DSHasTableAndRowCount(dsActivities, 0, 0))
            {
                DataTable dtActivities = dsActivities.Tables[0];
                ConvertAllDayEvents(loggedInUser, ref dtActivities);
            }
        }

        /// <summary>
        /// For each row whose alldayevent parses as true, converts startdate plus either duedate
        /// (for Task rows) or enddate to UTC through loggedInUser.ConvertToUtc. Other rows keep
        /// their values. A date that parses to DateTime.MinValue is treated as empty and left as it
        /// is. The table must have the alldayevent, startdate and enddate columns, or nothing is
        /// changed.
        /// </summary>
        public static void ConvertAllDayEvents(LoggedInUser loggedInUser, ref DataTable dtActivities)
        {
            if (dtActivities != null && dtActivities.Rows.Count > 0
                && dtActivities.Columns.Contains("alldayevent") && dtActivities.Columns.Contains("startdate") && dtActivities.Columns.Contains("enddate"))
            {
                DataRow dr = null;
                DateTime utcValue = DateTime.MinValue;

                for (int i = 0; i < dtActivities.Rows.Count; i++)
                {
                    dr = dtActivities.Rows[i];

                    if (MesaUtilsBase.ParseBoolean(dr["alldayevent"], false))
                    {
                        utcValue = MesaUtilsBase.ParseDate(dr["startdate"]);
                        if (utcValue != DateTime.MinValue)
                        {
                            dr["startdate"] = loggedInUser.ConvertToUtc(utcValue);
                        }

                        // The match against "Task" is exact and case-sensitive. Any other subtype,
                        // including an empty one, converts enddate instead of duedate.
                        if (MesaUtilsBase.ParseString(dr["subtype"]) == "Task")
                        {
                            utcValue = MesaUtilsBase.ParseDate(dr["duedate"]);
                            if (utcValue != DateTime.MinValue)
                            {
                                dr["duedate"] = loggedInUser.ConvertToUtc(utcValue);
                            }
                        }
                        else
                        {
                            utcValue = MesaUtilsBase.ParseDate(dr["enddate"]);
                            if (utcValue != DateTime.MinValue)
                            {
                                dr["enddate"] = loggedInUser.ConvertToUtc(utcValue);
                            }
                        }
                    }
                }
            }
        }
        #endregion //Public Static Functions

        /// <summary>
        /// Returns the syssubtypes rows reported by the procedure for lastRetrieval, or null when
        /// DSHasTableAndRowCount rejects the result, so callers must handle null.
        /// </summary>
        internal DataTable GetUpdatedClasses(LoggedInUser loggedInUser, DateTime lastRetrieval)
        {
            DataTable dtClasses = null;

            DataSet ds = null;

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = MesaDAL.MakeInParam("@lastretrieve", SqlDbType.DateTime, 0, lastRetrieval);
            loggedInUser.mesaDAL.RunProc("cb_MesaSystem_GetUpdatedClasses", sqlParams, ref ds, "syssubtypes");

            if (MesaUtilsBase.DSHasTableAndRowCount(ds, "syssubtypes", 0))
            {
                dtClasses = ds.Tables["syssubtypes"];
            }

            return dtClasses;
        }

        /// <summary>
        /// Same pattern as GetUpdatedClasses, but it loads the sysitems table and also returns null
        /// when the check fails.
        /// </summary>
        internal DataTable GetUpdatedFields(LoggedInUser loggedInUser, DateTime lastRetrieval)
        {
            DataTable dtFields = null;

            DataSet ds = null;

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = MesaDAL.MakeInParam("@lastretrieve", SqlDbType.DateTime, 0, lastRetrieval);
            loggedInUser.mesaDAL.RunProc("cb_MesaSystem_GetUpdatedFields", sqlParams, ref ds, "sysitems");

            if (MesaUtilsBase.DSHasTableAndRowCount(ds, "sysitems", 0))
            {
                dtFields = ds.Tables["sysitems"];
            }

            return dtFields;
        }

        /// <summary>
        /// Uses the instance's own mesaDAL rather than a user's, so it needs no logged-in user. It
        /// returns the raw scalar, which callers parse.
        /// </summary>
        internal object GetServerProperty(string propertyName)
        {
            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = MesaDAL.MakeInParam("@propertyName", SqlDbType.NVarChar, 255, propertyName);
            return mesaDAL.ExecuteScalarProc("cb_Utils_GetServerProperty", sqlParams);
        }

        internal bool DatabaseServerIsLocal()
        {
            // Compares names case-insensitively. For example, a reported "DBHOST" matches a local
            // "dbhost".
            return (MesaUtilsBase.ParseString(GetServerProperty("MachineName")).ToLower() == Environment.MachineName.ToLower());
        }

        [RequestResponse("get")]
        internal void Get_GetSqlServerName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            string sqlServerName = GetSqlServerName();

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetSqlServerName.SqlServerName, sqlServerName);
        }

        internal string GetSqlServerName()
        {
            return MesaUtilsBase.ParseString(GetServerProperty("ServerName"));
        }

        /// <summary>
        /// Checks syscolumns for the column, optionally in another database by prefixing "db.dbo."
        /// to both the FROM clause and the object_id argument. Empty table or column names return
        /// false without a query. Any exception is passed to the handler and the method returns
        /// false.
        /// </summary>
        internal bool ColumnExists(LoggedInUser loggedInUser, string databaseName, string tableName, string columnName)
        {
            bool columnExists = false;

            try
            {
                if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName))
                {
                    string fullName = string.Empty;
                    if (!string.IsNullOrEmpty(databaseName))
                    {
                        fullName = string.Format("{0}.dbo.", databaseName);
                    }

                    StringBuilder sbSQL = new StringBuilder();
                    sbSQL.AppendFormat("IF EXISTS ( ");
                    sbSQL.AppendFormat("SELECT [name] ");
                    sbSQL.AppendFormat("FROM {0}syscolumns ", fullName);
                    // The same prefix inside object_id makes SQL Server resolve the table in the
                    // named database. For example, db1 and T1 give object_id('db1.dbo.T1').
                    sbSQL.AppendFormat("WHERE id = object_id('{0}{1}') ", MesaUtilsBase.PrepareSqlString(fullName), MesaUtilsBase.PrepareSqlString(tableName));
                    sbSQL.AppendFormat("AND name = '{0}' )", MesaUtilsBase.PrepareSqlString(columnName));
                    // The batch returns 1 or NULL so that ParseBoolean maps the result to true, or
                    // to its false default.
                    sbSQL.AppendFormat(" SELECT 1 ");
                    sbSQL.AppendFormat(" ELSE SELECT NULL ");

                    columnExists = MesaUtilsBase.ParseBoolean(loggedInUser.mesaDAL.ExecuteScalar(sbSQL.ToString()), false);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

            return columnExists;
        }

        /// <summary>
        /// Same IF EXISTS pattern, but against INFORMATION_SCHEMA.KEY_COLUMN_USAGE, which lists
        /// columns that take part in primary, foreign and unique key constraints. The prefix here
        /// is "db." only. The match is on table name only, not schema. There is no try/catch, so
        /// query errors reach the caller.
        /// </summary>
        internal bool ColumnIsKeyColumn(LoggedInUser loggedInUser, string databaseName, string tableName, string columnName)
        {
            bool columnExists = false;

            if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName))
            {
                string fullName = string.Empty;
                if (!string.IsNullOrEmpty(databaseName))
                {
                    fullName = string.Format("{0}.", databaseName);
                }

                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendFormat("IF EXISTS ( ");
                sbSQL.AppendFormat("SELECT [COLUMN_NAME] ");
                sbSQL.AppendFormat("FROM {0}INFORMATION_SCHEMA.KEY_COLUMN_USAGE ", fullName);
                sbSQL.AppendFormat("WHERE TABLE_NAME = '{0}' ", MesaUtilsBase.PrepareSqlString(tableName));
                sbSQL.AppendFormat("AND COLUMN_NAME = '{0}' )", MesaUtilsBase.PrepareSqlString(columnName));
                sbSQL.AppendFormat(" SELECT 1 ");
                sbSQL.AppendFormat(" ELSE SELECT NULL ");

                columnExists = MesaUtilsBase.ParseBoolean(loggedInUser.mesaDAL.ExecuteScalar(sbSQL.ToString()), false);
            }

            return columnExists;
        }

        /// <summary>
        /// Asks for the first row whose column has a DATALENGTH above zero. NULLs (DATALENGTH is
        /// NULL) and empty strings (DATALENGTH is 0) therefore do not count as data. Qualified
        /// names come from the ImportTables helpers.
        /// </summary>
        internal bool ColumnHasData(LoggedInUser loggedInUser, string databaseName, string tableName, string columnName)
        {
            bool hasData = false;

            if (!string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName))
            {
                string fullTableName = ImportTables.GetFullTableName(databaseName, tableName);
                string fullColumName = ImportTables.GetFullColumnName(databaseName, tableName, columnName);

                string selectText = string.Format("SELECT TOP 1 {0} FROM {1} WHERE DATALENGTH({0}) > 0", fullColumName, fullTableName);

                object o = loggedInUser.mesaDAL.ExecuteScalar(selectText);

                // No matching row makes ExecuteScalar return null, and a NULL value comes back as
                // DBNull; both count as no data.
                hasData = (o != null && o != DBNull.Value);
            }

            return hasData;
        }

        [RequestResponse("set")]
        internal void Set_ClearProcessStatus(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs at least one request parameter; otherwise only ErrorText is set and nothing is
            // run.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid processId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Set_ClearProcessStatus.ProcessId));

            ClearProcessStatus(loggedInUser, processId);
        }

        /// <summary>
        /// Static, so it can be called without a server-data instance. Guid.Empty is ignored.
        /// </summary>
        internal static void ClearProcessStatus(LoggedInUser loggedInUser, Guid processId)
        {
            if (processId != Guid.Empty)
            {
                SqlParameter[] sqlParams = new SqlParameter[1];

                sqlParams[0] = MesaDAL.MakeInParam("@processid", SqlDbType.UniqueIdentifier, 0, processId);

                loggedInUser.mesaDAL.RunProc("cb_Status_Clear", sqlParams);
            }
        }

        internal void SetProcessStatus(LoggedInUser loggedInUser, Guid processId, double curPercent, string status)
        {
            // AwayFromZero rounds 0.5 up to 1 and 49.5 up to 50, where the default to-even
            // rounding would give 0 and 50.
            int percentComplete = (int)Math.Round(curPercent, MidpointRounding.AwayFromZero);

            SetProcessStatus(loggedInUser, processId, percentComplete, status);
        }

        /// <summary>
        /// Guid.Empty means no process is being tracked, so the call returns without touching the
        /// database. The status text is sent as nvarchar(255).
        /// </summary>
        internal static void SetProcessStatus(LoggedInUser loggedInUser, Guid processId, int curPercent, string status)
        {
            if (processId == Guid.Empty)
            {
                return;
            }

            SqlParameter[] sqlParams = new SqlParameter[3];

            sqlParams[0] = MesaDAL.MakeInParam("@processid", SqlDbType.UniqueIdentifier, 0, processId);
            sqlParams[1] = MesaDAL.MakeInParam("@message", SqlDbType.NVarChar, 255, status);
            sqlParams[2] = MesaDAL.MakeInParam("@percentComplete", SqlDbType.Int, 0, curPercent);

            loggedInUser.mesaDAL.RunProc("cb_Status_SetStatus", sqlParams);
        }

        /// <summary>
        /// There is no parameter-count check or try/catch here. A missing or non-Guid ProcessId
        /// makes the direct cast throw to the caller. A missing LastMessageId becomes -1.
        /// </summary>
        internal void Get_GetProcessStatus(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            Guid processId = (Guid)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_GetProcessStatus.ProcessId);
            int lastMessageId = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_GetProcessStatus.LastMessageId), -1);

            DataSet ds = null;
            SqlParameter[] sqlParams = new SqlParameter[4];

            sqlParams[0] = MesaDAL.MakeInParam("@processid", SqlDbType.UniqueIdentifier, 0, processId);
            sqlParams[1] = MesaDAL.MakeInParam("@lastMessageId", SqlDbType.Int, 0, lastMessageId);
            // The two output parameters are filled by the procedure and are read only after
            // RunProc returns.
            sqlParams[2] = MesaDAL.MakeOutParam("@highestMessageId", SqlDbType.Int, 0);
            sqlParams[3] = MesaDAL.MakeOutParam("@highestPercentComplete", SqlDbType.Int, 0);

            loggedInUser.mesaDAL.RunProc("cb_Status_GetStatus", sqlParams, ref ds);

            cbResponse.InitRequestParams(3);
            // Output values that are missing or cannot be parsed come back as -1. The third slot
            // carries the returned DataSet, which may be null.
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetProcessStatus.HighestMessageId, MesaUtilsBase.ParseInteger(sqlParams[2].Value, -1));
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetProcessStatus.HighestPercentComplete, MesaUtilsBase.ParseInteger(sqlParams[3].Value, -1));
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetProcessStatus.Messages, ds);
        }

        [RequestResponse("set")]
        internal void Set_CancelProcess(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs at least one request parameter; otherwise only ErrorText is set and nothing is
            // cancelled.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid processId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Set_CancelProcess.ProcessId));

            CancelProcess(loggedInUser, processId);
        }

        /// <summary>
        /// Unlike ClearProcessStatus and SetProcessStatus, this sends the id to the procedure even
        /// when it is Guid.Empty.
        /// </summary>
        private void CancelProcess(LoggedInUser loggedInUser, Guid processId)
        {
            SqlParameter[] sqlParams = new SqlParameter[1];

            sqlParams[0] = MesaDAL.MakeInParam("@processid", SqlDbType.UniqueIdentifier, 0, processId);

            loggedInUser.mesaDAL.RunProc("cb_Status_CancelProcess", sqlParams);
        }

        internal bool ProcessHasBeenCancelled(LoggedInUser loggedInUser, Guid processId)
        {
            SqlParameter[] sqlParams = new SqlParameter[1];

            sqlParams[0] = MesaDAL.MakeInParam("@processid", SqlDbType.UniqueIdentifier, 0, processId);

            object result = loggedInUser.mesaDAL.ExecuteScalarProc("cb_Status_ProcessIsCancelled", sqlParams);

            // A null or unparsable result counts as not cancelled.
            return MesaUtilsBase.ParseBoolean(result, false);
        }

        /// <summary>
        /// Presets every out value before anything else, so callers get defined values even when
        /// objectType is zero or negative and no query runs. The procedure fills five output
        /// parameters, and each is parsed with its own default.
        /// </summary>
        internal bool GetDefaultProperties(LoggedInUser loggedInUser, int objectType, 
            out int defaultAccessLevel, out Guid defaultOwnerId, out int defaultSqlId, out int defaultSubType, out string defaultName)
        {
            bool processCompleted = false;

            defaultAccessLevel = -1;
            defaultOwnerId = Guid.Empty;
            defaultSqlId = -1;
            defaultSubType = 0;
            defaultName = string.Empty;

            if (objectType > 0)
            {
                SqlParameter[] sqlParams = new SqlParameter[6];
                sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                sqlParams[1] = MesaDAL.MakeOutParam("@defaultaccesslevel", SqlDbType.Int, 0);
                sqlParams[2] = MesaDAL.MakeOutParam("@defaultownerid", SqlDbType.UniqueIdentifier, 0);
                sqlParams[3] = MesaDAL.MakeOutParam("@defaultownersqlid", SqlDbType.Int, 0);
                sqlParams[4] = MesaDAL.MakeOutParam("@defaultsubtype", SqlDbType.Int, 0);
                sqlParams[5] = MesaDAL.MakeOutParam("@defaultname", SqlDbType.NVarChar, 255);
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetDefaultProperties", sqlParams);

                defaultAccessLevel = MesaUtilsBase.ParseInteger(sqlParams[1].Value, -1);
                defaultOwnerId = MesaUtilsBase.ParseGuid(sqlParams[2].Value);
                defaultSqlId = MesaUtilsBase.ParseInteger(sqlParams[3].Value, -1);
                defaultSubType = MesaUtilsBase.ParseInteger(sqlParams[4].Value, 0);
                defaultName = MesaUtilsBase.ParseString(sqlParams[5].Value);

                // Success depends only on the access level. For example, a NULL
                // @defaultaccesslevel parses to -1 and the method returns false even if the name
                // and owner came back.
                processCompleted = (defaultAccessLevel >= 0);
            }

            // success is based solely on whether or not the setting  which has the highest possible access level has been returned
            return processCompleted;
        }

        #region Server Setting Wire Functions
        /// <summary>
        /// Takes no user, so it can answer before a user context exists.
        /// </summary>
        [RequestResponse("login")]
        internal void Login_GetServerVersion(ref CBResponse cbResponse)
        {
            string serverVersion = GetServerVersion();

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Login_GetServerVersion.ServerVersion, serverVersion);
        }

        private string GetServerVersion()
        {
            // The version reported is the value of the EnterpriseServerId server setting.
            return MesaUtilsBase.ParseString(GetServerSetting("EnterpriseServerId"));
        }
        #endregion //Server Setting Wire Functions

        #region Object Fields Wire Functions
        /// <summary>
        /// Needs one parameter: the object Guid. A SecurityException from the read check, or a
        /// failed cast, is caught and handed to CustomExceptionHandler, and the response is then
        /// left uninitialised.
        /// </summary>
        internal void Get_GetObjectData(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid objectid = (Guid)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_GetObjectData.Guid);
                DataSet dsObjectData = GetObjectData(loggedInUser, objectid);
                // Write permission is checked separately from the read check inside GetObjectData,
                // so a readable item can still report false here.
                bool hasWritePermission = IsAuthorized(loggedInUser, objectid, SecurityRights.Write);

                // Passed by ref before it is stored in the response, so any replacement DataSet is
                // the one that gets sent.
                MesaUtilsBase.PreventRemotingDateConversion(ref dsObjectData);

                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetObjectData.Properties, dsObjectData);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetObjectData.HasWritePermission, hasWritePermission);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Needs two parameters. An object type that is missing or cannot be parsed becomes -1 and
        /// is passed through to both ReadObjectData and IsAuthorized.
        /// </summary>
        internal void Get_ReadObjectData(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            
            try
            {
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_ReadObjectData.ObjectType), -1);
                Guid objectid = (Guid)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_ReadObjectData.ObjectGuid);
                DataSet dsObjectData = ReadObjectData(loggedInUser, objectType, objectid);
                bool hasWritePermission = IsAuthorized(loggedInUser, objectid, objectType, SecurityRights.Write);

                MesaUtilsBase.PreventRemotingDateConversion(ref dsObjectData);

                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_ReadObjectData.Properties, dsObjectData);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_ReadObjectData.HasWritePermission, hasWritePermission);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Same shape as Get_GetObjectData, but it returns only the NameGuidType for the id and
        /// does no permission check in this method.
        /// </summary>
        internal void Get_GetNameGuidType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid objectid = (Guid)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Get_GetNameGuidType.ObjectGuid);
                NameGuidType nameGuidType = GetNameGuidType(loggedInUser, objectid);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Get_GetNameGuidType.NameGuidType, nameGuidType);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Guid.Empty asks for a blank new object. The read check is skipped, the procedure
        /// receives NULL, and an empty row is appended to the Properties table as a template. The
        /// result tables are renamed by the positions TableIndices gives, and only the ones present
        /// are renamed.
        /// </summary>
        private DataSet GetObjectData(LoggedInUser loggedInUser, Guid objectid)
        {
            DataSet dsObjectData = null;

            if (objectid != Guid.Empty && !IsAuthorized(loggedInUser, objectid, SecurityRights.Read))
            {
                throw new SecurityException("You are not authorized to view this item.");
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            // The parameter starts as DBNull so that Guid.Empty reaches the procedure as SQL NULL
            // rather than as an all-zero id.
            sqlParams[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
            if (objectid != Guid.Empty)
            {
                sqlParams[0].Value = objectid;
            }
            loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectByObjectID", sqlParams, ref dsObjectData);

            if (dsObjectData != null)
            {
                if (dsObjectData.Tables.Count > (int)TableIndices.Table0)
                {
                    dsObjectData.Tables[(int)TableIndices.Table0].TableName = "Properties";
                    if (objectid == Guid.Empty)
                    {
                        // Rows.Add with no values creates a row filled with column defaults, or
                        // DBNull where no default exists.
                        dsObjectData.Tables[(int)TableIndices.Table0].Rows.Add();
                    }
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table1)
                {
                    dsObjectData.Tables[(int)TableIndices.Table1].TableName = "Fields";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table2)
                {
                    dsObjectData.Tables[(int)TableIndices.Table2].TableName = "BulkFields";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table3)
                {
                    dsObjectData.Tables[(int)TableIndices.Table3].TableName = "Addresses";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table4)
                {
                    dsObjectData.Tables[(int)TableIndices.Table4].TableName = "EmailAddresses";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table5)
                {
                    dsObjectData.Tables[(int)TableIndices.Table5].TableName = "PhoneNumbers";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table6)
                {
                    dsObjectData.Tables[(int)TableIndices.Table6].TableName = "Lookups";
                }
            }

            return dsObjectData;
        }

        /// <summary>
        /// Same flow as GetObjectData, but the object type goes to both the permission check and
        /// the procedure. The layout also differs: Entity, Addresses, EmailAddresses, PhoneNumbers
        /// and Lookups, with no Fields or BulkFields tables.
        /// </summary>
        private DataSet ReadObjectData(LoggedInUser loggedInUser, int objectType, Guid objectid)
        {
            DataSet dsObjectData = null;

            if (objectid != Guid.Empty && !IsAuthorized(loggedInUser, objectid, objectType, SecurityRights.Read))
            {
                throw new SecurityException("You are not authorized to view this item.");
            }

            SqlParameter[] sqlParams = new SqlParameter[2];
            sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
            sqlParams[1] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
            if (objectid != Guid.Empty)
            {
                sqlParams[1].Value = objectid;
            }
            loggedInUser.mesaDAL.RunProc("cb_Objects_ReadObjectData", sqlParams, ref dsObjectData);

            if (dsObjectData != null)
            {
                if (dsObjectData.Tables.Count > (int)TableIndices.Table0)
                {
                    dsObjectData.Tables[(int)TableIndices.Table0].TableName = "Entity";
                    if (objectid == Guid.Empty)
                    {
                        dsObjectData.Tables[(int)TableIndices.Table0].Rows.Add();
                    }
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table1)
                {
                    dsObjectData.Tables[(int)TableIndices.Table1].TableName = "Addresses";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table2)
                {
                    dsObjectData.Tables[(int)TableIndices.Table2].TableName = "EmailAddresses";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table3)
                {
                    dsObjectData.Tables[(int)TableIndices.Table3].TableName = "PhoneNumbers";
                }
                if (dsObjectData.Tables.Count > (int)TableIndices.Table4)
                {
                    dsObjectData.Tables[(int)TableIndices.Table4].TableName = "Lookups";
                }
            }

            return dsObjectData;
        }

        /// <summary>
        /// Writes plain field values into the object's main table with one UPDATE, sending every
        /// value as NVarChar(256). It returns quietly, without throwing, when there are no fields,
        /// the object id is empty, or write access is denied. newName always stays empty here.
        /// </summary>
        private void UpdateEntity(LoggedInUser loggedInUser, EntityData entityData, out string newName)
        {
            newName = string.Empty;

            if (entityData.ArrayFieldData.Count == 0)
            {
                return;
            }
            if (entityData.ObjectID == Guid.Empty || !IsAuthorized(loggedInUser, entityData.ObjectID, entityData.ObjectType, SecurityRights.Write))
            {
                return;
            }

            #region Get the sql ids of the fields being set
            #region Setup variables for storing the sql id and schema id of all fields to be updated
            int sqlId = -1;         // commonly identified as z_{#}
            int schemaId = -1;      // commonly identified as id in T{id}
            int type = -1;          // the field object type - used for determing if it's a subitem
            string tableName;
            string columnName;

            // get the table name of the main table for the object being changed
            string mainTableName = DataDictionary.ObjectGetTableName(loggedInUser.mesaDAL, entityData.ObjectType);
            // get the primary column name of the main table for the object being changed
            string mainColumnName = DataDictionary.ObjectGetPrimaryColumn(loggedInUser.mesaDAL, entityData.ObjectType);
            #endregion //Setup variables for storing the sql id and schema id of all fields to be updated

            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendFormat("UPDATE {0} SET ", mainTableName);
            // Records where the SET list starts; comparing the builder length against it later
            // tells whether any column was added.
            int setListStart = sbSQL.Length;

            // There is one slot for each field plus a final slot for @objectid. Slot i always
            // belongs to field i, so each column name stays next to its value. Subitem fields
            // leave their slot empty, and empty slots are not sent.
            SqlParameter[] sqlParams = new SqlParameter[entityData.ArrayFieldData.Count + 1];
            
            // Create the SQL and sqlParams simultaneously keeping the order of each (tableName/columnName and value) in sync
            // Also determine the type to make sure this field is not a subitem
            for (int i = 0; i < entityData.ArrayFieldData.Count; i++)
            {
                FieldData fieldData = (FieldData)entityData.ArrayFieldData[i];
                MesaSchema.Instance.ParseFieldId(fieldData.FieldID, out schemaId, out sqlId, out type);

                if (type == -1)
                {
                    // Only the column name is used. The UPDATE always targets mainTableName,
                    // whatever table name comes back here.
                    DataDictionary.ItemGetTableInformation(loggedInUser.mesaDAL, schemaId, sqlId, out tableName, out columnName);

                    // A comma goes only between entries. For example, columns z_3 and z_7 on table
                    // T12 produce "UPDATE T12 SET z_3 = @z_3 ,z_7 = @z_7 WHERE ...".
                    if (sbSQL.Length > setListStart)
                    {
                        sbSQL.Append(",");
                    }
                    sbSQL.AppendFormat("{0} = @{0} ", columnName);

                    sqlParams[i] = MesaDAL.MakeInParam(string.Format("@{0}", columnName), SqlDbType.NVarChar, 256, fieldData.Value);
                }
            }

            // Every field was a subitem, so there is nothing to SET and no statement is run.
            if (sbSQL.Length == setListStart)
            {
                return;
            }

            sbSQL.AppendFormat("WHERE {0} = @objectid", mainColumnName);
            sqlParams[sqlParams.Length - 1] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, entityData.ObjectID);

            // FindAll drops the null slots left by subitem fields, so only the parameters named in
            // the SQL are sent.
            loggedInUser.mesaDAL.RunWork(sbSQL.ToString(), Array.FindAll(sqlParams, p => p != null));
            #endregion //Get the sql ids of the fields being set
        }

        /// <summary>
        /// Needs one EntityData parameter. The response's NewName is the literal empty string, not
        /// the value from UpdateEntity.
        /// </summary>
        internal void Set_UpdateEntity(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                string newName;

                EntityData entityData = (EntityData)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Set_UpdateEntity.EntityData);
                UpdateEntity(loggedInUser, entityData, out newName);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Set_UpdateEntity.NewName, "");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Needs three parameters. A missing object type becomes 0, and ObjectData that is not a
        /// DataSet reaches SaveObject as null because of the as cast. The name produced by
        /// SaveObject is returned as NewName.
        /// </summary>
        internal void Set_SaveObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid objectId = (Guid)cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Set_SaveObject.Guid);
                int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SaveObject.ObjectType, 0);
                DataSet dsObjectData = cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Set_SaveObject.ObjectData) as DataSet;
                string newName = string.Empty;

                SaveObject(loggedInUser, objectId, objectType, dsObjectData, out newName);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(RequestResponseParameters.ResponseParams_Set_SaveObject.NewName, newName);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion //Object Fields Wire Functions
    }
}
