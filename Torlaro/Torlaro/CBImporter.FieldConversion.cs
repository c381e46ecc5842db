/*
 * Prepares mapped source columns of an import database before their data is moved on. It builds
 * the user-name insert SQL, creates user records from a staging table, and converts rich text,
 * date/time, yes/no and numeric columns in place. ProcessField is the entry point for one field
 * map and runs the rich-text, date, yes/no and numeric steps in that order; each step decides for
 * itself whether it applies. Static mapped values are rewritten in the FieldExpression object,
 * while table-backed columns are rewritten in the import tables with SQL. Four sets of lowercased
 * table_field keys make each column convert at most once per importer instance.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
    internal partial class CBImporter : IDisposable
    {
        #region Private Members

        private string GetUserString(Mesa.FieldMap userField)
        {
            StringBuilder sSQLStatement = new StringBuilder();

            if (Mesa.FieldMap.ValidSourceField(userField))
            {
                StringBuilder sUsernameSource = new StringBuilder();
                string sUsernameColumn = _importDataTables.GetColumnName(_databaseName, userField.SourceField);
                string sUsernameTable = _importDataTables.GetTableName(_databaseName, userField.SourceField.TableName);

                if (userField.SourceField.IsStaticString)
                {
                    sUsernameSource.Append("(username) ");
                    sUsernameSource.Append("VALUES (@name) ");
                }
                else if (sUsernameSource.Length == 0)
                {
                    sUsernameSource.Append("(username) ");
                    sUsernameSource.AppendFormat("SELECT DISTINCT {0} ", sUsernameColumn);
                    sUsernameSource.AppendFormat("FROM {0} ", sUsernameTable);
                    // DATALENGTH > 0 drops both empty strings and NULLs, since DATALENGTH of NULL
                    // is NULL and the comparison then fails.
                    sUsernameSource.AppendFormat("WHERE DATALENGTH({0}) > 0 ", sUsernameColumn);
                }

                sSQLStatement.Append("INSERT INTO #ImportUsers ");
                sSQLStatement.Append(sUsernameSource);
            }

            return sSQLStatement.ToString();
        }

        /// <summary>
        /// Creates object records for every staged user row whose sqlid is still NULL, using the
        /// object table and key column name returned by GetObjectTable(1); the key is filled from
        /// the staging userid. New rows get access 0, inactive 1 and type 1. Modified is set 10 ms
        /// after created, so the two timestamps differ. _importTimeOut is passed to RunWork with
        /// the statement.
        /// </summary>
        private void AddUsersToObjectsTable()
        {
            string sFieldName = string.Empty;
            string sObjectTable = GetObjectTable(1, out sFieldName);
            string sStagingTable = StagingTable.GetStagingTable(ImportStagingTables.Users);

            StringBuilder sSQLStatement = new StringBuilder();
            sSQLStatement.AppendFormat("INSERT INTO {0} ", sObjectTable);
            sSQLStatement.AppendFormat("({0}, name, access, inactive, type, created, modified) ", sFieldName);
            sSQLStatement.AppendFormat("SELECT userid, username, {0}, 1, {1}, GETUTCDATE(), DATEADD(MS, 10, GETUTCDATE()) ", 0, 1);
            sSQLStatement.AppendFormat("FROM {0} ", sStagingTable);
            sSQLStatement.AppendFormat("WHERE sqlid IS NULL ");

            _loggedInUser.mesaDAL.RunWork(sSQLStatement.ToString(), _importTimeOut);
        }

        /// <summary>
        /// Runs the four conversion steps on a valid field map and returns whether the source field
        /// is still valid afterward; the recheck is there because the date and yes/no steps can
        /// rewrite a static Field value. The flag is only set after every step finishes, so any
        /// exception is passed to CustomExceptionHandler and the method returns false.
        /// </summary>
        private bool ProcessField(Mesa.FieldMap fieldToProcess)
        {
            bool bAppendedSourceField = false;

            try
            {
                //
                // if the source field is valid, process it
                //
                if (Mesa.FieldMap.ValidSourceField(fieldToProcess))
                {
                    ProcessRichText(fieldToProcess.SourceField);
                    ProcessDates(fieldToProcess);
                    ProcessYesNoField(fieldToProcess);
                    ProcessNumericField(fieldToProcess);

                    bAppendedSourceField = Mesa.FieldMap.ValidSourceField(fieldToProcess);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

            return bAppendedSourceField;
        }

        /// <summary>
        /// Converts RTF values in a source column to plain text in place. Rows whose value starts
        /// with {\rtf are read in recordid order and rendered through one RichTextBox, and its Text
        /// is collected with the recordid. Every IMPORTBATCHSIZE rows the batch is written back
        /// through UpdateRichTextField, and any remainder is written after the loop. Static values
        /// and empty field names are skipped.
        /// </summary>
        private void ProcessRichText(Mesa.FieldExpression sourceField)
        {
            if (sourceField != null && 
                sourceField.IsStaticString == false && 
                !string.IsNullOrEmpty(sourceField.Field))
            {
                // The key is the lowercased table_field, so differently cased names count as one
                // column. It is added before any work, so a cancelled or failed conversion is not
                // retried for that column by this instance.
                string fieldNameHasBeenProcessed = string.Format("{0}_{1}", sourceField.TableName, sourceField.Field).ToLower();
                if (!_richTextFields.Contains(fieldNameHasBeenProcessed))
                {
                    _richTextFields.Add(fieldNameHasBeenProcessed);

                    string table = _importDataTables.GetTableName(_databaseName, sourceField.TableName);
                    string column = _importDataTables.GetColumnName(_databaseName, sourceField.TableName, sourceField.Field);

                    MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);
                    // The doubled braces in the format string give a literal brace, so the LIKE
                    // pattern is '{\rtf%'. The ORDER BY keeps recordids ascending within and
                    // across batches.
                    string selectStatement = string.Format("SELECT {0}, recordid FROM {1} WITH (NOLOCK) WHERE DATALENGTH({0}) > 0 AND {0} LIKE '{{\\rtf%' ORDER BY recordid ", column, table);

                    if (HasBeenCancelled())
                        return;

                    using (SqlDataReader reader = importDAL.RunSqlQueryReader(selectStatement))
                    {
                        // ReportProgress returning true stops the step here, as in the other
                        // steps, and VerifyRichTextTable only runs when there are rows to convert.
                        if (reader.HasRows &&
                            !ReportProgress(string.Format("Converting rich text field - {0}", sourceField.Field)))
                        {
                            VerifyRichTextTable();

                            string cleantext = string.Empty;
                            DataTable dt = new DataTable();
                            dt.Columns.Add("cleantext", typeof(string));
                            dt.Columns.Add("recordid", typeof(int));

                            using (RichTextBox richTextBox = new RichTextBox())
                            {
                                while (reader.Read())
                                {
                                    try
                                    {
                                        cleantext = MesaUtilsBase.ParseString(reader[sourceField.Field]);
                                        // Rechecked on the client because the SQL LIKE match
                                        // follows the column collation, which may ignore case.
                                        if (cleantext.StartsWith(@"{\rtf"))
                                        {
                                            if (HasBeenCancelled())
                                                return;

                                            // Setting Rtf throws ArgumentException for text it
                                            // can't parse as RTF; the catch below skips that row
                                            // and leaves its stored value unchanged.
                                            richTextBox.Rtf = cleantext;
                                            DataRow dr = dt.NewRow();
                                            dr["cleantext"] = richTextBox.Text;
                                            dr["recordid"] = reader["recordid"];
                                            dt.Rows.Add(dr);										

                                            // Flushing at IMPORTBATCHSIZE rows bounds how many
                                            // converted rows are held in memory at once.
                                            if (dt.Rows.Count >= IMPORTBATCHSIZE)
                                            {
                                                UpdateRichTextField(dt, table, column);
                                                dt.Rows.Clear();
                                            }
                                        }
                                    }
                                    catch (ArgumentException) { }  // if text isn't rich text -- continue on
                                }

                                // Writes the final partial batch; when no row converted, nothing
                                // is written.
                                if (dt.Rows.Count > 0)		// get records left over
                                {
                                    UpdateRichTextField(dt, table, column);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the RtfProcessor table, with a nullable ntext cleantext and a non-null int
        /// recordid, only when no user table by that name exists, so calling it again changes
        /// nothing.
        /// </summary>
        private void VerifyRichTextTable()
        {
            using (MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName))
            {
                string sRtfProcessorDDL = "IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[RtfProcessor]') AND type in (N'U')) "
                    + "BEGIN "
                    + "CREATE TABLE [RtfProcessor]( "
                    + "[cleantext] [ntext] NULL, "
                    + "[recordid] [int] NOT NULL "
                    + ") ON [PRIMARY] "
                    + "END ";

                importDAL.RunWork(sRtfProcessorDDL);
            }
        }

        private void UpdateRichTextField(DataTable table, string tableName, string columnName)
        {
            using (MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName))
            {
                if (HasBeenCancelled()) 
                    return;

                SqlBulkCopy bulkCopy = new SqlBulkCopy(importDAL.ConnectionString);
                
                bulkCopy.DestinationTableName = RICHTEXTSTAGINGTABLE;
                bulkCopy.ColumnMappings.Add("recordid", "recordid");
                bulkCopy.ColumnMappings.Add("cleantext", "cleantext");

                bulkCopy.WriteToServer(table.Copy());

                // A cancel here leaves the copied rows in the staging table, where the next
                // batch's min/max range will include them.
                if (HasBeenCancelled()) 
                    return;

                StringBuilder sql = new StringBuilder();
                sql.AppendFormat("DECLARE @min int ");
                sql.AppendFormat("DECLARE @max int ");
                // When staging is empty both variables are NULL, so the range tests below match
                // nothing.
                sql.AppendFormat("SELECT @min = MIN(recordid), @max = MAX(recordid) FROM {0} ", RICHTEXTSTAGINGTABLE);

                sql.AppendFormat("UPDATE {0} ", tableName);
                sql.AppendFormat("SET {0} = R.cleantext ", columnName);
                sql.AppendFormat("FROM {0} R ", RICHTEXTSTAGINGTABLE);
                sql.AppendFormat("INNER JOIN {0} ", tableName);
                sql.AppendFormat("  ON {0}.recordid = R.recordid ", tableName);
                sql.AppendFormat("WHERE R.recordid >= @min AND R.recordid <= @max ");

                // get rid of the processed rows
                sql.AppendFormat("DELETE R ");
                sql.AppendFormat("FROM {0} R ", RICHTEXTSTAGINGTABLE);
                sql.AppendFormat("WHERE R.recordid >= @min AND R.recordid <= @max ");

                importDAL.RunWork(sql.ToString());
            }
        }

        /// <summary>
        /// Converts a mapped date-with-time field from the user's time zone to UTC. A static value
        /// is parsed, converted and stored back in Field as a string. A column is converted in
        /// place: on the server when it accepts AT TIME ZONE, otherwise row by row on the client.
        /// </summary>
        private void ProcessDates(Mesa.FieldMap fieldMap)
        {
            // Is this field mapped AND a datetime field
            if (fieldMap != null &&
                fieldMap.IsMapped &&
                DataDictionary.IsDateWithTime(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType))
            {
                Mesa.FieldExpression fieldExp = fieldMap.SourceField;
                if (fieldExp.IsUtcDate == false)
                {
                    // The flag is set before ReportProgress is checked, so a stop there leaves the
                    // value unconverted but marked as UTC, and later calls for this expression do
                    // nothing.
                    fieldExp.IsUtcDate = true;

                    if (ReportProgress(string.Format("Converting date/time field to Coordinated Universal Time - {0}", fieldExp.Field)))
                        return;

                    DateTime dateTime = DateTime.MinValue;
                    DateTime utcDateTime = DateTime.MinValue;

                    if (fieldExp.IsStaticString)
                    {
                        string updateDateString = string.Empty;
                        dateTime = MesaUtilsBase.ParseDate(fieldExp.Field);
                        if (dateTime != DateTime.MinValue)
                            utcDateTime = _loggedInUser.ConvertToUtc(dateTime);

                        // If the static value cannot be parsed, the field becomes an empty string
                        // rather than keeping the local value.
                        if (utcDateTime != DateTime.MinValue)
                            updateDateString = utcDateTime.ToString();

                        // DateTime.ToString() uses the current culture's format, so the stored
                        // string follows the machine's regional settings.
                        fieldExp.Field = updateDateString;

                        return;
                    }

                    // A column shared by several maps is shifted only once; converting it twice
                    // would move its values twice.
                    string fieldNameHasBeenProcessed = string.Format("{0}_{1}", fieldExp.TableName, fieldExp.Field).ToLower();
                    if (!_dateFields.Contains(fieldNameHasBeenProcessed))
                    {
                        _dateFields.Add(fieldNameHasBeenProcessed);

                        string table = _importDataTables.GetTableName(_databaseName, fieldExp.TableName);
                        string column = _importDataTables.GetColumnName(_databaseName, fieldExp.TableName, fieldExp.Field, false);

                        MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);
                        MesaDAL updateDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);

                        bool serverVersionSupportsTimeZones = false;
                        // This query only probes whether the server accepts AT TIME ZONE with the
                        // user's standard zone name over this column. Any exception sends the work
                        // to the client-side path, whether it comes from an unknown zone name or
                        // from a value that won't convert to datetime.
                        string selectStatement  = string.Format("SELECT CONVERT(datetime, {0}) AT TIME ZONE '{2}' AT TIME ZONE 'UTC' FROM {1} ", column, table, _loggedInUser.UserTimeZone.StandardName); 
                        // SUBSTRING with a start of 0 returns the first 23 characters of the
                        // converted text, because position 0 lies one before the first character.
                        // Only non-empty values are updated.
                        string updateStatement  = string.Format("UPDATE {0} SET {1} = SUBSTRING(CONVERT(varchar(50), CONVERT(datetime, {1}) AT TIME ZONE '{2}' AT TIME ZONE 'UTC'), 0, 24) WHERE DATALENGTH({1}) > 0 ",
                            table, column, _loggedInUser.UserTimeZone.StandardName);

                        try
                        {
                            importDAL.RunWork(selectStatement);
                            serverVersionSupportsTimeZones = true;
                        }
                        catch
                        {
                            serverVersionSupportsTimeZones = false;
                        }

                        if (HasBeenCancelled()) 
                            return;

                        if (serverVersionSupportsTimeZones)
                        {
                            updateDAL.RunWork(updateStatement); // we can do this server side on later versions
                            return;
                        }

                        // Client-side path: each non-empty value is parsed, converted with
                        // ConvertToUtc and written back by recordid with a parameterized update.
                        // That update runs on updateDAL because importDAL's reader stays open for
                        // the whole loop. Values that don't parse are left as they are.
                        selectStatement = string.Format("SELECT {0}, recordid FROM {1} WITH (NOLOCK) WHERE DATALENGTH({0}) > 0 ", column, table); 
                        updateStatement = string.Format("UPDATE {0} SET {1} = @val WHERE recordid = @recordid ", table, column);

                        // The array is reused for every row; both slots are replaced before each
                        // RunWork.
                        SqlParameter[] queryParams = { null, null };

                        using (SqlDataReader reader = importDAL.RunSqlQueryReader(selectStatement))
                        {
                            while (reader.Read())
                            {
                                dateTime = MesaUtilsBase.ParseDate(reader[fieldExp.Field]);
                                if (dateTime != DateTime.MinValue)
                                {
                                    if (HasBeenCancelled()) 
                                        return;

                                    utcDateTime = _loggedInUser.ConvertToUtc(dateTime);

                                    queryParams[0] = MesaDAL.MakeInParam("@val", SqlDbType.DateTime, 0, utcDateTime);
                                    queryParams[1] = MesaDAL.MakeInParam("@recordid", SqlDbType.Int, 0, reader["recordid"]);
                                    updateDAL.RunWork(updateStatement, queryParams);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes a mapped boolean field. A static value becomes "true" or "false" through
        /// IsYesValue. A column is rewritten in place with 1 for recognized yes values and 0 for
        /// recognized no values, at most once per column through _yesnoFields.
        /// </summary>
        private void ProcessYesNoField(Mesa.FieldMap fieldMap)
        {
            FieldType fieldType = DataDictionary.FieldTypeGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType);

            // Is this field mapped AND a boolean field
            if (fieldMap != null &&
                fieldMap.IsMapped &&
                fieldType == FieldType.iMESAFIELD_BOOLEAN)
            {
                Mesa.FieldExpression fieldExp = fieldMap.SourceField;

                if (ReportProgress(string.Format("Converting yes-no field to {0}", fieldExp.Field)))
                    return;

                if (fieldExp.IsStaticString)
                {
                    // A static mapped value of a yes/no field is replaced with "true" when it
                    // holds a truthy value, otherwise with "false".
                    string updateString = IsYesValue(fieldExp.Field) ? "true" : "false";

                    fieldExp.Field = updateString;

                    return;
                }

                string fieldNameHasBeenProcessed = string.Format("{0}_{1}", fieldExp.TableName, fieldExp.Field).ToLower();
                if (!_yesnoFields.Contains(fieldNameHasBeenProcessed))
                {
                    _yesnoFields.Add(fieldNameHasBeenProcessed);

                    string table = _importDataTables.GetTableName(_databaseName, fieldExp.TableName);
                    string column = _importDataTables.GetColumnName(_databaseName, fieldExp.TableName, fieldExp.Field, false);

                    MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);

                    StringBuilder sql = new StringBuilder();
                    // The yes update runs first, and its results are not undone by the no update,
                    // since '1' matches none of the no rules and TRY_CONVERT gives 1. Values
                    // matching neither list, such as 'maybe', stay as they are. Comparisons follow
                    // the column collation, so 'YES' matches only under a case-insensitive one.
                    // TRY_CONVERT returns NULL for non-numeric text, which makes that test false
                    // rather than raising an error.
                    sql.AppendFormat("UPDATE {0} SET {1} = 1 WHERE DATALENGTH({1}) > 0 ", table, column);
                    sql.Append(" AND ( ");
                    sql.AppendFormat(" {0} = 'yes' ", column);
                    sql.AppendFormat(" OR {0} = 'true' ", column);
                    sql.AppendFormat(" OR {0} = 'y' ", column);
                    sql.AppendFormat(" OR {0} = 'x' ", column);
                    sql.AppendFormat(" OR {0} = '1' ", column);
                    sql.AppendFormat(" OR {0} = 'on' ", column);
                    sql.AppendFormat(" OR {0} LIKE '1.%' ", column);
                    sql.AppendFormat(" OR TRY_CONVERT(int, {0}) <> 0 ) ", column);

                    sql.AppendFormat("UPDATE {0} SET {1} = 0 WHERE DATALENGTH({1}) > 0 ", table, column);
                    sql.Append(" AND ( ");
                    sql.AppendFormat(" {0} = 'no' ", column);
                    sql.AppendFormat(" OR {0} = 'false' ", column);
                    sql.AppendFormat(" OR {0} = 'n' ", column);
                    sql.AppendFormat(" OR {0} = 'o' ", column);
                    sql.AppendFormat(" OR {0} = '0' ", column);
                    sql.AppendFormat(" OR {0} = 'off' ", column);
                    sql.AppendFormat(" OR {0} LIKE '0.%' ", column);
                    sql.AppendFormat(" OR TRY_CONVERT(int, {0}) = 0 ) ", column);

                    importDAL.RunWork(sql.ToString());
                }
            }
        }

        /// <summary>
        /// Client-side form of the yes rules above, applied after trimming and lowercasing.
        /// Examples: " Yes " gives true, "2" gives true through int.TryParse, "1.5" gives true, and
        /// "0" or null give false. Anything unrecognized, such as "maybe", also gives false, unlike
        /// the column path, which leaves such values alone.
        /// </summary>
        private static bool IsYesValue(string value)
        {
            string v = (value ?? string.Empty).Trim().ToLowerInvariant();
            int n;
            return v == "yes" || v == "true" || v == "y" || v == "x" || v == "1" || v == "on" ||
                v.StartsWith("1.") || (int.TryParse(v, out n) && n != 0);
        }

        /// <summary>
        /// For a mapped number field, removes every $ and comma from the column's values; for
        /// example, "$1,234.50" becomes "1234.50". A static value is left unchanged.
        /// </summary>
        private void ProcessNumericField(Mesa.FieldMap fieldMap)
        {
            FieldType fieldType = DataDictionary.FieldTypeGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType);

            // Is this field mapped AND a numeric field
            if (fieldMap != null &&
                fieldMap.IsMapped &&
                fieldType == FieldType.iMESAFIELD_NUMBER)
            {
                Mesa.FieldExpression fieldExp = fieldMap.SourceField;

                if (ReportProgress(string.Format("Converting numeric field to {0}", fieldExp.Field)))
                    return;

                if (fieldExp.IsStaticString)
                {
                    string updateString = fieldExp.Field;

                    fieldExp.Field = updateString;

                    return;
                }

                string fieldNameHasBeenProcessed = string.Format("{0}_{1}", fieldExp.TableName, fieldExp.Field).ToLower();
                if (!_numericFields.Contains(fieldNameHasBeenProcessed))
                {
                    _numericFields.Add(fieldNameHasBeenProcessed);

                    string table = _importDataTables.GetTableName(_databaseName, fieldExp.TableName);
                    string column = _importDataTables.GetColumnName(_databaseName, fieldExp.TableName, fieldExp.Field, false);

                    MesaDAL importDAL = _serverData.GetNewDalConnection(_loggedInUser.mesaDAL, _databaseName);

                    // The UPDATE has no WHERE clause, so every row is rewritten; REPLACE on NULL
                    // returns NULL, so NULLs stay NULL.
                    string updateStatement = string.Format("UPDATE {0} SET {1} = REPLACE(REPLACE({1},'$',''),',','') ", table, column);

                    if (HasBeenCancelled()) 
                        return;

                    importDAL.RunWork(updateStatement, null);
                }
            }
        }

        #endregion
    }
}
