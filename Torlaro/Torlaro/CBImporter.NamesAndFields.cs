/*
 * Moves mapped import data from the source import tables into staging tables and object tables. It
 * does this by building T-SQL batches and running them through _loggedInUser.mesaDAL, with
 * separate paths for contact names, owner and creator users, and default values. Contact names are
 * copied per mapped column by GetContactNameField, gaps are then filled by ProcessContactNames
 * through UpdateNameValue, and SetContactName pushes the result into the object table and the
 * value staging table. SetFields sends each valid field mapping to one of two SetFieldValue
 * overloads. UpdateDefaultProperties and SetDefaultFields fill owner, creator, activity subtype
 * and default values only where nothing was imported.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

using Mesa;

using MesaSystem;

using MesaUtilities;

namespace Torlaro {
    internal partial class CBImporter : IDisposable {
        private void GetContactNameField(ImportObjectNew contactObject, FieldMap fieldMap, string columnName, int parseFunction) {
            try {
                if (!string.IsNullOrEmpty(columnName)) {
                    string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingPeopleTable);
                    string importTable = _importDataTables.GetTableName(_databaseName, contactObject.TableName);
                    string sourceColumn = string.Empty;
                    StringBuilder sb = new StringBuilder();

                    // When ProcessField returns false for this mapping, the method ends without
                    // touching the database.
                    if (ProcessField(fieldMap)) {
                        bool parseName = false;
                        StringBuilder sql = new StringBuilder();
                        SqlParameter[] parms = null;
                        if (fieldMap.SourceField.IsStaticString) {
                            string parsedValue = string.Empty;
                            // parseFunction doubles as the flag for MesaUtilsBase.ParseName: it
                            // goes through ParseBoolean with false as the fallback, while a
                            // negative value skips parsing and stores the raw static text.
                            if (parseFunction >= 0) {
                                bool canParse = MesaUtilsBase.ParseBoolean(parseFunction, false);
                                parsedValue = MesaUtilsBase.ParseName(fieldMap.SourceField.Field, canParse);
                            }
                            else {
                                parsedValue = fieldMap.SourceField.Field;
                            }
                            // The static value is bound as an NVarChar(255) parameter rather than
                            // spliced into the SQL, and it is written to every staging row of this
                            // object number.
                            parms = new SqlParameter[] { MesaDAL.MakeInParam("@val", System.Data.SqlDbType.NVarChar, 255, parsedValue) };
                            sql.AppendFormat("UPDATE {0} ", stagingTable);
                            sql.AppendFormat("SET {0} = @val ", columnName);
                            sql.AppendFormat("WHERE {0}.objectnumber = {1} ", stagingTable, contactObject.ObjectNumber);
                        }
                        else if (BuildJoinString(contactObject.TableName, fieldMap.SourceField.TableName, ref sb)) {
                            parseName = (parseFunction >= 0);
                            sourceColumn = _importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
                            sql.AppendFormat("UPDATE {0} ", stagingTable);
                            sql.AppendFormat("SET {0} = {1} ", columnName, sourceColumn);
                            sql.AppendFormat("FROM {0} ", stagingTable);
                            // Staging rows and import rows share recordid, which is how each
                            // staging row picks up its own source value.
                            sql.AppendFormat("INNER JOIN {0} ON {0}.recordid = {1}.recordid ", importTable, stagingTable);
                            sql.Append(sb);
                            sql.AppendFormat("WHERE {0}.objectnumber = {1} ", stagingTable, contactObject.ObjectNumber);
                        }
                        if (sql.Length > 0) {
                            _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut, parms);
                            // Parsing for a column source is a second UPDATE over the values just
                            // copied, so fn_ParseName works on the staging column, not on the
                            // import column.
                            if (parseName) {
                                sql.Length = 0;
                                sql.AppendFormat("UPDATE {0} ", stagingTable);
                                sql.AppendFormat("SET {0} = dbo.fn_ParseName({0}, {1}) ", columnName, parseFunction);
                                sql.AppendFormat("WHERE {0}.objectnumber = {1} ", stagingTable, contactObject.ObjectNumber);
                                _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw new ImportException(ex.Message, contactObject, fieldMap);
            }
        }

        /// <summary>
        /// Fills the name, fullname, firstname, middlename and lastname staging columns for one
        /// object number. Each UpdateNameValue call writes only rows whose column is still NULL or
        /// empty, so the order of calls sets precedence: the first source that gives a row a value
        /// wins. For example, a row with fullname "Ann Lee" gets name from fn_ParseName(fullname,
        /// 1). The following fn_BuildName call then skips that row, and only rows with no fullname
        /// fall back to the first, middle and last parts.
        /// </summary>
        private void ProcessContactNames(ImportObjectNew contactObject) {
            int objectNumber = contactObject.ObjectNumber;

            //Parse Contact Name from CT Name
            UpdateNameValue(objectNumber, "name", "dbo.fn_ParseName(fullname, 1)", false);
            UpdateNameValue(objectNumber, "name", "dbo.fn_BuildName(firstname, middlename, lastname, 1)", false);

            // The name default comes from the server default for (4, 1026) and, when that is
            // empty, from contactObject.DefaultName. It reaches only rows that both name
            // derivations left empty.
            object defaultName = MesaUtilsBase.ParseString(_serverData.GetDefaultValue(_loggedInUser, 4, 1026));
            if (string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultName))) {
                defaultName = contactObject.DefaultName;
            }
            if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultName))) {
                UpdateNameValue(objectNumber, "name", MesaUtilsBase.ParseName(MesaUtilsBase.ParseString(defaultName), true), true);
            }

            // The fullname default is written before fullname is parsed from name, so for rows
            // still empty a configured default takes precedence over the parsed value.
            object defaultCTName = MesaUtilsBase.ParseString(_serverData.GetDefaultValue(_loggedInUser, 4, 1500));
            if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultCTName))) {
                UpdateNameValue(objectNumber, "fullname", MesaUtilsBase.ParseName(MesaUtilsBase.ParseString(defaultCTName), false), true);
            }
            UpdateNameValue(objectNumber, "fullname", "dbo.fn_ParseName(name, 0)", false);

            // First, middle and last defaults are likewise written before the three parse calls at
            // the end. A configured default therefore beats the part parsed out of name, and the
            // parse calls reach only rows still empty afterwards.
            object defaultFirst = MesaUtilsBase.ParseString(_serverData.GetDefaultValue(_loggedInUser, 4, 1078));
            if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultFirst))) {
                UpdateNameValue(objectNumber, "firstname", MesaUtilsBase.ParseString(defaultFirst), true);
            }
            object defaultMiddle = MesaUtilsBase.ParseString(_serverData.GetDefaultValue(_loggedInUser, 4, 1499));
            if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultMiddle))) {
                UpdateNameValue(objectNumber, "middlename", MesaUtilsBase.ParseString(defaultMiddle), true);
            }
            object defaultLast = MesaUtilsBase.ParseString(_serverData.GetDefaultValue(_loggedInUser, 4, 1079));
            if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(defaultLast))) {
                UpdateNameValue(objectNumber, "lastname", MesaUtilsBase.ParseString(defaultLast), true);
            }
            UpdateNameValue(objectNumber, "firstname", "dbo.fn_ParseFirstName(name)", false);
            UpdateNameValue(objectNumber, "middlename", "dbo.fn_ParseMiddleName(name)", false);
            UpdateNameValue(objectNumber, "lastname", "dbo.fn_ParseLastName(name)", false);
        }

        /// <summary>
        /// Runs one gap-filling UPDATE on the people staging table. With useParameter false, value
        /// is spliced in as a SQL expression, such as a function over other columns. With true, it
        /// is bound as an NVarChar(255) literal. The WHERE clause limits the update to rows of
        /// objectNumber whose column is NULL or has zero DATALENGTH, which keeps earlier writes
        /// from being overwritten.
        /// </summary>
        private void UpdateNameValue(int objectNumber, string column, string value, bool useParameter) {
            try {
                string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingPeopleTable);
                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("UPDATE {0} ", stagingTable);
                if (useParameter) {
                    sql.AppendFormat("SET {0} = @val ", column);
                }
                else {
                    sql.AppendFormat("SET {0} = {1} ", column, value);
                }
                sql.AppendFormat("WHERE objectnumber = {0} ", objectNumber);
                sql.AppendFormat("AND ({0} IS NULL OR DATALENGTH({0}) <= 0) ", column);

                SqlParameter[] parms = null;
                if (useParameter) {
                    parms = new SqlParameter[] { MesaDAL.MakeInParam("@val", System.Data.SqlDbType.NVarChar, 255, value) };
                }
                _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut, parms);
            }
            catch (Exception ex) {
                throw new ImportException(ex.Message);
            }
        }

        /// <summary>
        /// Copies resolved names out of the people staging table. name goes straight into the
        /// object table, matched by its primary key column against the staging objectid. The four
        /// name parts become typed rows in the value staging table through SetContactNameField. It
        /// copies whatever the staging columns hold when it runs, so values filled by
        /// ProcessContactNames are included only if that ran earlier.
        /// </summary>
        private void SetContactName(ImportObjectNew contactObject) {
            try {
                string pkCol = string.Empty;
                string ctTable = GetObjectTable(contactObject.ObjectType, out pkCol);
                string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingPeopleTable);
                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("UPDATE {0} ", ctTable);
                sql.AppendFormat("SET {0}.name = {1}.name ", ctTable, stagingTable);
                sql.AppendFormat("FROM {0} ", stagingTable);
                sql.AppendFormat("INNER JOIN {0} ", ctTable);
                sql.AppendFormat("ON {0}.{2} = {1}.objectid ", ctTable, stagingTable, pkCol);
                sql.AppendFormat("WHERE {0}.objectnumber = {1} ", stagingTable, contactObject.ObjectNumber);
                _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut);

                // These numbers become the type column of the inserted rows. SetFieldValue skips
                // the same four types for object type 4, so these name parts are written only by
                // this path.
                SetContactNameField(contactObject, "fullname", 1500);
                SetContactNameField(contactObject, "firstname", 1078);
                SetContactNameField(contactObject, "middlename", 1499);
                SetContactNameField(contactObject, "lastname", 1079);
            }
            catch (Exception ex) {
                throw new ImportException(ex.Message, contactObject);
            }
        }

        /// <summary>
        /// Inserts one (objectid, type, val) row for each staging person of this object number
        /// whose column has a non-zero DATALENGTH, so NULL and empty names produce no row.
        /// </summary>
        private void SetContactNameField(ImportObjectNew contactObject, string column, int fieldType) {
            try {
                string stagingValue = StagingTable.GetStagingTable(ImportStagingTables.stagingValueTable);
                string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingPeopleTable);
                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("INSERT INTO {0} ", stagingValue);
                sql.AppendFormat("(objectid, type, val) ");
                sql.AppendFormat("SELECT objectid, {0}, {1} ", fieldType, column);
                sql.AppendFormat("FROM {0} ", stagingTable);
                sql.AppendFormat("WHERE {0}.objectnumber = {1} ", stagingTable, contactObject.ObjectNumber);
                sql.AppendFormat("AND DATALENGTH({0}) > 0 ", column);
                if (!contactObject.allowsBlanks && contactObject.usesPreMerge) {
                    sql.AppendFormat(" AND {0} IS NOT NULL ", column);
                }
                _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut);
            }
            catch (Exception ex) {
                throw new ImportException(ex.Message, contactObject);
            }
        }

        /// <summary>
        /// Resolves a mapped user name to userid and sqlid. It writes them into the object table as
        /// owner when FieldType is 5, or as creator when FieldType is 6, for the main records of
        /// the mapping's object number. A mapping without a valid source field returns at once, and
        /// any other FieldType returns before anything is run.
        /// </summary>
        private void SetUserProperty(ImportObjectNew importObject, FieldMap userField) {
            if (!FieldMap.ValidSourceField(userField)) {
                return;
            }
            string usersTable = string.Empty;
            if (_importDataTables.HasUserTable && !string.IsNullOrEmpty(_importDataTables.UserTable.GetUserIdColumn(userField))) {
                usersTable = _importDataTables.UserTable.GetTableName(_databaseName);
            }
            string pkCol = string.Empty;
            string ctTable = GetObjectTable(importObject.ObjectType, out pkCol);
            string usersStaging = StagingTable.GetStagingTable(ImportStagingTables.stagingUsersTable);
            string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingMainTable);
            string joinTable = _importDataTables.GetTableName(_databaseName, userField.SourceField.TableName);
            string keyColumn = _importDataTables.GetColumnName(_databaseName, userField.SourceField);

            StringBuilder sql = new StringBuilder();
            // The temp table is dropped first if it already exists, so a repeat call on the same
            // session starts fresh. Its primary key on recordid means each import record maps to
            // at most one user.
            sql.AppendFormat("IF OBJECT_ID('tempdb..#ImportUserProperty') IS NOT NULL ");
            sql.AppendFormat("DROP TABLE #ImportUserProperty ");
            sql.AppendFormat("CREATE TABLE #ImportUserProperty ( ");
            sql.AppendFormat("username nvarchar(255), ");
            sql.AppendFormat("recordid int, ");
            sql.AppendFormat("userid uniqueidentifier, ");
            sql.AppendFormat("sqlid int, ");
            sql.AppendFormat("PRIMARY KEY(recordid), ");
            sql.AppendFormat("UNIQUE(recordid) ) ");
            sql.AppendFormat("INSERT INTO #ImportUserProperty ");
            sql.AppendFormat("(username, recordid) ");
            // Each source value goes through fn_ParseName with mode 0 before it is compared with
            // the users staging table.
            sql.AppendFormat("SELECT dbo.fn_ParseName({0}, 0), recordid ", keyColumn);
            sql.AppendFormat("FROM {0} ", joinTable);
            // Matching runs in two passes: first on username, then on parsedcontact for rows the
            // first pass left with a NULL userid. A username match therefore always wins over a
            // contact-name match.
            sql.AppendFormat("UPDATE T ");
            sql.AppendFormat("SET T.userid = U.userid, ");
            sql.AppendFormat("T.sqlid = U.sqlid ");
            sql.AppendFormat("FROM #ImportUserProperty T ");
            sql.AppendFormat("INNER JOIN {0} U ", usersStaging);
            sql.AppendFormat("ON T.username = U.username ");
            sql.AppendFormat("WHERE T.userid IS NULL ");
            sql.AppendFormat("UPDATE T ");
            sql.AppendFormat("SET T.userid = U.userid, ");
            sql.AppendFormat("T.sqlid = U.sqlid ");
            sql.AppendFormat("FROM #ImportUserProperty T ");
            sql.AppendFormat("INNER JOIN {0} U ", usersStaging);
            sql.AppendFormat("ON T.username = U.parsedcontact ");
            sql.AppendFormat("WHERE T.userid IS NULL ");

            sql.AppendFormat("UPDATE O SET ");
            if (userField.FieldType == 5) {
                sql.AppendFormat("O.ownerid = U.userid, ");
                sql.AppendFormat("O.ownersqlid = U.sqlid ");
            }
            else if (userField.FieldType == 6) {
                sql.AppendFormat("O.creatorid = U.userid ");
            }
            else {
                return;
            }
            sql.AppendFormat("FROM {0} O ", ctTable);
            sql.AppendFormat("INNER JOIN {0} E ", stagingTable);
            sql.AppendFormat("ON E.objectid = O.{0} ", pkCol);
            // Only main records (recordid equal to mainrecordid) of the object number passed as
            // @objectnumber are updated.
            sql.AppendFormat("  AND E.objectnumber = @objectnumber ");
            sql.AppendFormat("  AND E.recordid = E.mainrecordid ");
            sql.AppendFormat("INNER JOIN #ImportUserProperty U ");
            sql.AppendFormat("ON U.recordid = E.recordid ");
            sql.AppendFormat("DROP TABLE #ImportUserProperty ");

            SqlParameter[] parms = new SqlParameter[] { MesaDAL.MakeInParam("@objectnumber",
                System.Data.SqlDbType.Int, 0, userField.ObjectNumber) };
            _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut, parms);
        }

        /// <summary>
        /// Fills owner, creator and activity subtype where the import left them empty, then reports
        /// the step's full Interval. A true return from ReportProgress at the start ends the step
        /// with no changes.
        /// </summary>
        private void UpdateDefaultProperties() {
            if (ReportProgress("Setting Default Properties")) {
                return;
            }
            int objectType = -1;
            string pkCol = string.Empty;
            string ctTable = string.Empty;
            // Several import objects can share one object table; keying on table name makes each
            // table's owner and creator defaults run once.
            Dictionary<string, bool> processedTables = new Dictionary<string, bool>();

            foreach (ImportObjectNew importObject in _mappingObject.ImportObjects) {
                objectType = importObject.ObjectType;
                ctTable = GetObjectTable(objectType, out pkCol);
                if (!string.IsNullOrEmpty(ctTable) && !processedTables.ContainsKey(ctTable)) {
                    processedTables.Add(ctTable, true);
                    UpdateDefaultUserProperties(ctTable);
                }
            }
            UpdateDefaultActivityClass();
            ReportProgress(Interval);
        }

        /// <summary>
        /// Sets ownerid and ownersqlid to the logged-in user, and creatorid to the same user, on
        /// rows of tableName where those columns are NULL. USER_ID() gives the current database
        /// user id. There is no objectnumber filter, so every NULL row in the table is filled, not
        /// just imported ones.
        /// </summary>
        private void UpdateDefaultUserProperties(string tableName) {
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat(" UPDATE {0} ", tableName);
            sql.AppendFormat(" SET ownerid = @userid, ");
            sql.AppendFormat(" ownersqlid = USER_ID() ");
            sql.AppendFormat(" WHERE ownerid IS NULL ");
            sql.AppendFormat(" UPDATE {0} ", tableName);
            sql.AppendFormat(" SET creatorid = @userid ");
            sql.AppendFormat(" WHERE creatorid IS NULL ");

            SqlParameter[] parms = new SqlParameter[] { MesaDAL.MakeInParam("@userid",
                System.Data.SqlDbType.UniqueIdentifier, 0, _loggedInUser.UserId) };
            _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut, parms);
        }

        /// <summary>
        /// Rows of the activity staging table that already have a subtype, or whose type is not 2,
        /// are left untouched.
        /// </summary>
        private void UpdateDefaultActivityClass() {
            string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingActivityTable);
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat(" UPDATE {0} ", stagingTable);
            sql.AppendFormat(" SET subtype = 1 ");
            sql.AppendFormat(" WHERE subtype IS NULL AND type = 2 ");
            _loggedInUser.mesaDAL.RunWork(sql.ToString(), _importTimeOut);
        }

        /// <summary>
        /// Writes every valid field mapping of every import object and reports progress in equal
        /// shares. Interval is split evenly across import objects, and each object's share is split
        /// across its mappings. With Interval 30 and three objects, each object gets 10, and an
        /// object with four mappings reports 2.5 after each one. Every mapping reports, valid or
        /// not, and an object with no mappings reports its whole share, so the step adds up to
        /// Interval. A true return from ReportProgress stops the loop.
        /// </summary>
        private void SetFields() {
            if (ReportProgress("Setting Torlaro Fields")) {
                return;
            }
            double mapsPerTable = Interval / _mappingObject.ImportObjects.Count;
            double mapsPerField = 0.00f;
            FieldMap fieldMap = null;
            string pkCol = string.Empty;
            string ctTable = string.Empty;

            foreach (ImportObjectNew curObject in _mappingObject.ImportObjects) {
                if (curObject.FieldMappings.Count > 0) {
                    mapsPerField = (mapsPerTable / ((double)curObject.FieldMappings.Count));
                    for (int i = 0; i < curObject.FieldMappings.Count; i++) {
                        fieldMap = curObject.FieldMappings[i];
                        if (FieldMap.ValidSourceField(fieldMap) && fieldMap.IsField) {
                            if (ReportProgress(string.Format("Setting {0} on {1}", fieldMap.DisplayName, curObject.DefaultName))) {
                                return;
                            }
                            // When the data dictionary gives both an object table and a table for
                            // the field item, the four-argument overload writes the value directly
                            // into that column. Otherwise the value goes into the value or text
                            // staging table as a typed row.
                            ctTable = DataDictionary.ObjectGetTableName(_loggedInUser.mesaDAL, fieldMap.ObjectType);
                            SchemaItem fieldItem = DataDictionary.ItemGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType);
                            if (!string.IsNullOrEmpty(ctTable) && (fieldItem != null) && !string.IsNullOrEmpty(fieldItem.TableName)) {
                                pkCol = DataDictionary.ObjectGetPrimaryColumn(_loggedInUser.mesaDAL, fieldMap.ObjectType);
                                SetFieldValue(curObject, fieldMap, ctTable, pkCol);
                            }
                            else {
                                SetFieldValue(curObject, fieldMap);
                            }
                        }
                        if (ReportProgress(mapsPerField)) {
                            return;
                        }
                    }
                }
                else if (ReportProgress(mapsPerTable)) {
                    return;
                }
            }
        }

        /// <summary>
        /// Inserts one typed row per staging object for this mapping. The row goes into the text
        /// staging table (valtext) when the item's control type is Text, and into the value staging
        /// table (val) otherwise. On failure, the built SQL is passed to CustomExceptionHandler
        /// before an ImportException is thrown, so the failing statement is recorded.
        /// </summary>
        private void SetFieldValue(ImportObjectNew curObject, FieldMap fieldMap) {
            StringBuilder msSql = new StringBuilder();
            try {
                if ((curObject != null) && ProcessField(fieldMap)) {
                    if (curObject.ObjectType == 4) {
                        // Skip contact name fields, since we want to manage those separately
                        switch (fieldMap.FieldType) {
                            case 1078:
                            case 1079:
                            case 1499:
                            case 1500:
                                return;
                            default:
                                break;
                        }
                    }
                    string sourceColumn = string.Empty;
                    string stagingMain = StagingTable.GetStagingTable(ImportStagingTables.stagingMainTable);
                    string stagingTable = string.Empty;
                    string insertClause = string.Empty;
                    ItemCtrlType fieldStorage = DataDictionary.ItemCtrlTypeGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType);
                    if (fieldStorage == ItemCtrlType.Text) {
                        stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingTextTable);
                        insertClause = "(objectid, type, valtext)";
                    }
                    else {
                        stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingValueTable);
                        insertClause = "(objectid, type, val)";
                    }
                    msSql.AppendFormat("INSERT INTO {0} ", stagingTable);
                    msSql.AppendFormat(insertClause);
                    if (fieldMap.SourceField.IsStaticString) {
                        // A static string is escaped by PrepareSqlString and embedded as a quoted
                        // literal. The SELECT then runs over the staging main table alone, giving
                        // every staging row of the object number the same value.
                        sourceColumn = string.Format("'{0}'", MesaUtilsBase.PrepareSqlString(fieldMap.SourceField.Field));
                        msSql.AppendFormat(" SELECT {0}.[objectid], {1}, {2} ", stagingMain, fieldMap.FieldType, sourceColumn);
                        msSql.AppendFormat(" FROM {0} ", stagingMain);
                    }
                    else {
                        // A column source selects from the import table joined to the staging main
                        // table on recordid, plus whatever joins BuildJoinString adds for the
                        // source field's table.
                        sourceColumn = _importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
                        msSql.AppendFormat(" SELECT {0}.[objectid], {1}, {2} ", stagingMain, fieldMap.FieldType, sourceColumn);
                        string importTable = _importDataTables.GetTableName(_databaseName, curObject.TableName);
                        string joinTableId = fieldMap.SourceField.TableName;
                        msSql.AppendFormat(" FROM {0} ", importTable);
                        msSql.AppendFormat(" INNER JOIN {0} ", stagingMain);
                        msSql.AppendFormat(" ON {0}.[recordid] = {1}.[recordid] ", stagingMain, importTable);
                        // With pre-merge, only main records with a non-empty objectid get a value.
                        // When blanks are not allowed, NULL source values are also dropped in the
                        // join.
                        if (curObject.usesPreMerge) {
                            msSql.AppendFormat(" AND {0}.[recordid] = {0}.[mainrecordid] ", stagingMain);
                            msSql.AppendFormat(" AND {0}.objectid <> '{1}' ", stagingMain, Guid.Empty.ToString());

                            if (!curObject.allowsBlanks) {
                                msSql.AppendFormat(" AND {0} IS NOT NULL ", sourceColumn);
                            }
                        }
                        // If no join path is built, the method returns without running anything.
                        if (!BuildJoinString(curObject.TableName, joinTableId, ref msSql)) {
                            return;
                        }
                    }
                    msSql.AppendFormat(" WHERE {0}.[objectnumber] = {1} ", stagingMain, fieldMap.ObjectNumber);
                    // DATALENGTH > 0 drops NULL and empty sources. For a static string it tests
                    // the literal itself, so an empty static string writes no rows at all.
                    msSql.AppendFormat(" AND DATALENGTH({0}) > 0 ", sourceColumn);
                    // The static-string query has no join to carry the pre-merge conditions, so
                    // they go into the WHERE clause here instead.
                    if (curObject.usesPreMerge && fieldMap.SourceField.IsStaticString) {
                        msSql.AppendFormat(" AND {0}.[recordid] = {0}.[mainrecordid] ", stagingMain);
                        msSql.AppendFormat(" AND {0}.objectid <> '{1}' ", stagingMain, Guid.Empty.ToString());
                    }
                    // Cancellation is checked after the SQL is built and just before it runs.
                    if (HasBeenCancelled()) {
                        return;
                    }
                    _loggedInUser.mesaDAL.RunWork(msSql.ToString(), _importTimeOut);
                }
            }
            catch (Exception ex) {
                CustomExceptionHandler.HandleException(string.Format("Set Field Value Error:{0}{0}{1}", Environment.NewLine, msSql.ToString()));
                throw new ImportException(ex.Message, curObject, fieldMap);
            }
        }

        /// <summary>
        /// Writes the mapped value straight into the field's column on the staging copy of the
        /// object table. Rows are matched to the staging main table by primaryColumn = objectid,
        /// limited to main records of this object number. destColumn comes from the data dictionary
        /// item, so a null item throws here and is rethrown as ImportException.
        /// </summary>
        private void SetFieldValue(ImportObjectNew curObject, FieldMap fieldMap, string tableName, string primaryColumn) {
            try {
                string joinTable = StagingTable.GetStagingTable(tableName, true);
                string destColumn = DataDictionary.ItemGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType).ColumnName;
                string sourceColumn = _importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
                StringBuilder msSql = new StringBuilder();
                string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.stagingMainTable);

                msSql.AppendFormat("UPDATE T ");
                msSql.AppendFormat("SET T.{0} = {1} ", destColumn, sourceColumn);
                msSql.AppendFormat("FROM {0} T ", joinTable);
                msSql.AppendFormat("INNER JOIN {0} E ON E.objectid = T.{1} ", stagingTable, primaryColumn);

                // Only a column source needs the import table and the BuildJoinString joins; if no
                // join path is built, the method returns without running.
                if (!fieldMap.SourceField.IsStaticString) {
                    string importTable = _importDataTables.GetTableName(_databaseName, curObject.TableName);
                    string joinTableId = fieldMap.SourceField.TableName;
                    msSql.AppendFormat("INNER JOIN {0} ON {0}.recordid = E.recordid ", importTable);
                    if (!BuildJoinString(curObject.TableName, joinTableId, ref msSql)) {
                        return;
                    }
                }
                msSql.AppendFormat("WHERE E.objectnumber = @objectnumber ");
                msSql.AppendFormat("  AND E.recordid = E.mainrecordid ");
                SqlParameter[] parms = new SqlParameter[] { MesaDAL.MakeInParam("@objectnumber", System.Data.SqlDbType.Int, 0, curObject.ObjectNumber) };
                _loggedInUser.mesaDAL.RunWork(msSql.ToString(), _importTimeOut, parms);
            }
            catch (Exception ex) {
                throw new ImportException(ex.Message, curObject, fieldMap);
            }
        }

        /// <summary>
        /// Fills default values into the staging tables for objects in the activity staging table,
        /// then applies per-object-type defaults through SetDefaultFields(int). Each of the three
        /// inserts has a NOT EXISTS guard on (objectid, type). Imported values are therefore never
        /// replaced, and running it again adds no duplicates.
        /// </summary>
        private void SetDefaultFields() {
            if (ReportProgress("Setting Default Field Values")) {
                return;
            }
            string stagingObject = StagingTable.GetStagingTable(ImportStagingTables.stagingActivityTable);
            string stagingValue = StagingTable.GetStagingTable(ImportStagingTables.stagingValueTable);
            string stagingText = StagingTable.GetStagingTable(ImportStagingTables.stagingTextTable);
            StringBuilder msSql = new StringBuilder();

            // DefaultValues rows for the current database user go to the value table when the
            // matching system item has no bulktype.
            msSql.AppendFormat(" INSERT INTO {0} ", stagingValue);
            msSql.AppendFormat(" (objectid, type, val) ");
            msSql.AppendFormat(" SELECT O.objectid, V.itemtype, V.value ");
            msSql.AppendFormat(" FROM {0} O ", stagingObject);
            msSql.AppendFormat(" INNER JOIN [DefaultValues] V ");
            msSql.AppendFormat(" ON V.objecttype = O.type ");
            msSql.AppendFormat(" INNER JOIN [MesaSysItems] SI ");
            msSql.AppendFormat(" ON SI.objecttype = V.objecttype ");
            msSql.AppendFormat(" AND SI.type = V.itemtype ");
            msSql.AppendFormat(" WHERE V.sqlid = USER_ID() AND SI.bulktype IS NULL ");
            msSql.AppendFormat(" AND NOT EXISTS (SELECT objectid FROM {0} F ", stagingValue);
            msSql.AppendFormat(" WHERE F.objectid = O.objectid AND F.type = V.itemtype) ");
            _loggedInUser.mesaDAL.RunWork(msSql.ToString());

            msSql.Length = 0;
            // Items with bulktype 1 go to the text table instead, with the value cast to
            // nvarchar(4000).
            msSql.AppendFormat(" INSERT INTO {0} ", stagingText);
            msSql.AppendFormat(" (objectid, type, valtext) ");
            msSql.AppendFormat(" SELECT O.objectid, V.itemtype, CAST(V.value AS nvarchar(4000)) ");
            msSql.AppendFormat(" FROM {0} O ", stagingObject);
            msSql.AppendFormat(" INNER JOIN [DefaultValues] V ");
            msSql.AppendFormat(" ON V.objecttype = O.type ");
            msSql.AppendFormat(" INNER JOIN [MesaSysItems] SI ");
            msSql.AppendFormat(" ON SI.objecttype = V.objecttype ");
            msSql.AppendFormat(" AND SI.type = V.itemtype ");
            msSql.AppendFormat(" WHERE V.sqlid = USER_ID() AND SI.bulktype = 1 ");
            msSql.AppendFormat(" AND NOT EXISTS (SELECT objectid FROM {0} F ", stagingText);
            msSql.AppendFormat(" WHERE F.objectid = O.objectid AND F.type = V.itemtype) ");
            _loggedInUser.mesaDAL.RunWork(msSql.ToString());

            msSql.Length = 0;
            // Non-deleted DateTime system items with defaultvalueoptions 1 get the current time.
            // Bit 8 of validations selects GETUTCDATE over GETDATE: validations 9 (8 + 1) gives
            // UTC, while validations 4 gives local time.
            msSql.AppendFormat(" INSERT INTO {0} ", stagingValue);
            msSql.AppendFormat(" (objectid, type, val) ");
            msSql.AppendFormat(" SELECT O.objectid, SI.type, ");
            msSql.AppendFormat("   CASE WHEN (SI.validations & 8) > 0 THEN GETUTCDATE() ELSE GETDATE() END ");
            msSql.AppendFormat(" FROM dbo.MesaSysItems SI ");
            msSql.AppendFormat(" INNER JOIN {0} O ", stagingObject);
            msSql.AppendFormat("   ON O.type = SI.objecttype ");
            msSql.AppendFormat(" WHERE SI.deleted IS NULL ");
            msSql.AppendFormat("   AND ISNULL(SI.bulktype, 0) = 0 ");
            msSql.AppendFormat("   AND SI.defaultvalueoptions = 1 ");
            msSql.AppendFormat("   AND SI.ctsdatatype = 'DateTime' ");
            msSql.AppendFormat("   AND NOT EXISTS ( ");
            msSql.AppendFormat("     SELECT F.objectid ");
            msSql.AppendFormat("     FROM {0} F ", stagingValue);
            msSql.AppendFormat("     WHERE F.objectid = O.objectid ");
            msSql.AppendFormat("       AND F.type = SI.type ) ");
            _loggedInUser.mesaDAL.RunWork(msSql.ToString());

            int objectType = -1;
            string ctTable = string.Empty;
            // A type is marked processed even when it has no object table, so the table lookup
            // runs once per object type.
            Dictionary<int, bool> processedTypes = new Dictionary<int, bool>();
            foreach (ImportObjectNew curObject in _mappingObject.ImportObjects) {
                objectType = curObject.ObjectType;
                if (!processedTypes.ContainsKey(objectType)) {
                    ctTable = DataDictionary.ObjectGetTableName(_loggedInUser.mesaDAL, objectType);
                    if (!string.IsNullOrEmpty(ctTable)) {
                        SetDefaultFields(objectType);
                    }
                    processedTypes.Add(objectType, true);
                }
            }
            ReportProgress(Interval);
        }

        /// <summary>
        /// Reads the current database user's DefaultValues rows for objectType with itemtype over
        /// 100. Each row whose schema item has a table name goes to SetDefaultField with the
        /// column's name, SQL type and length. A separate MesaDAL built from the same connection
        /// string holds the open reader, while the DataDictionary lookups inside the loop go
        /// through _loggedInUser.mesaDAL.
        /// </summary>
        private void SetDefaultFields(int objectType) {
            MesaDAL importDal = new MesaDAL(_loggedInUser.mesaDAL.ConnectionString);
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat(" SELECT itemtype, value ");
            sql.AppendFormat(" FROM DefaultValues ");
            sql.AppendFormat(" WHERE sqlid = USER_ID() ");
            sql.AppendFormat(" AND objecttype = @objectType ");
            sql.AppendFormat(" AND itemtype > 100 ");

            SqlParameter[] parms = new SqlParameter[] { MesaDAL.MakeInParam("@objectType", System.Data.SqlDbType.Int, 0, objectType) };
            using (SqlDataReader reader = importDal.RunSqlQueryReader(sql.ToString(), parms)) {
                if ((reader != null) && reader.HasRows) {
                    int itemType = -1;
                    SchemaItem schemaItem = null;
                    while (reader.Read()) {
                        // An item type that cannot be parsed becomes -1 and is skipped by the
                        // check below.
                        itemType = MesaUtilsBase.ParseInteger(reader["itemtype"], -1);
                        if (itemType > 0) {
                            schemaItem = DataDictionary.ItemGet(_loggedInUser.mesaDAL, objectType, itemType);
                            if ((schemaItem != null) && !string.IsNullOrEmpty(schemaItem.TableName)) {
                                SetDefaultField(schemaItem.TableName, schemaItem.ColumnName, schemaItem.GetSqlDataType(), schemaItem.ColumnLength, reader["value"]);
                            }
                        }
                    }
                }
            }
        }
    }
}
