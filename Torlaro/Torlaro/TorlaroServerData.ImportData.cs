/*
 * Serves import-data requests on the server. The Get_, Set_ and Run_ handlers unpack positional
 * parameters from a CBRequest, check request size and sometimes Import rights, call a private
 * worker, and return one value through the CBResponse. The workers build SQL over import tables:
 * they read column metadata through the cb_GetColumns procedure, page rows by a 1-based recordid
 * identity column, and re-sort a table by copying it into a renumbered temp table. A sorted page
 * therefore depends on ImportSortDataTable running before Import_GetDataPage. Connection helpers
 * create MesaDAL instances pointed at another catalog, for work such as dropping a database from
 * master or looking for a sysadmin login.
 */
using CBRequestResponseObjects;
using Torlaro.Import;
using MesaSecurity;
using MesaUtilities;
using Mesa;
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using MesaSystem;
using AlvaNo;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        #region Import Functions

        /// <summary>
        /// Appends one FieldExpression for each visible column of an import table to results,
        /// creating the list only when it is null so a caller can collect columns from several
        /// tables. It then sets rowCount. Column shape comes from a one-row query, and display
        /// labels, UTC flags and sortability come from ImportGetColumnList. If the schema query
        /// yields no table, results is left as it was and rowCount stays 0.
        /// </summary>
        private void GetDataTableSchema(LoggedInUser loggedInUser, string database, ImportDataTable dataTable, ref List<FieldExpression> results, out int rowCount)
        {
            rowCount = 0;
            string fullTableName = ImportTables.GetFullTableName(database, dataTable.GetTableName());
            // Only the DataTable's columns are used, so TOP 1 is enough to learn the shape without
            // reading the whole table.
            string schemaQuery = string.Format("SELECT TOP 1 * FROM {0}", fullTableName);
            string countQuery = string.Format("SELECT COUNT(*) FROM {0}", fullTableName);
            DataSet ds = new DataSet("ImportSchema");
            loggedInUser.mesaDAL.RunSqlQuery(schemaQuery, ref ds, dataTable.TableName);
            if (ds != null && ds.Tables.Count > 0)
            {
                DataTable schemaTable = ds.Tables[0];
                if (results == null)
                {
                    results = new List<FieldExpression>(schemaTable.Columns.Count);
                }
                DataTable columnList = ImportGetColumnList(loggedInUser, database, dataTable.TableName);
                // SQL Server cannot sort on ntext, text or image columns, so columns of those
                // types are added to this list below and marked CanSort = false.
                List<string> unsortableColumns = new List<string>();
                unsortableColumns.Add("recordid");
                List<string> utcColumns = new List<string>();
                Dictionary<string, string> columnLabels = new Dictionary<string, string>();
                if (columnList != null)
                {
                    string columnName = string.Empty;
                    string columnLabel = string.Empty;
                    for (int i = 0; i < columnList.Rows.Count; i++)
                    {
                        DataRow columnRow = columnList.Rows[i];
                        columnName = MesaUtilsBase.ParseString(columnRow["ColumnName"]);
                        columnLabel = MesaUtilsBase.ParseString(columnRow["ColumnLabel"]);
                        // If the metadata lists a column name twice, the first label is kept and
                        // later ones are ignored.
                        if (!columnLabels.ContainsKey(columnName))
                        {
                            columnLabels.Add(columnName, columnLabel);
                        }
                        if (MesaUtilsBase.ParseBoolean(columnRow["IsUTC"], false))
                        {
                            utcColumns.Add(columnName);
                        }
                        // The type name is lower-cased, so "NText" and "ntext" both match the
                        // unsortable check.
                        string dataType = MesaUtilsBase.ParseString(columnRow["DataType"]).ToLower();
                        if (dataType == "ntext" || dataType == "text" || dataType == "image")
                        {
                            unsortableColumns.Add(columnName);
                        }
                    }
                }
                FieldExpression fieldExpression = null;
                DataColumn column = null;
                for (int i = 0; i < schemaTable.Columns.Count; i++)
                {
                    column = schemaTable.Columns[i];
                    // Hidden columns and recordid (matched in any case) are left out. recordid is
                    // an internal paging key, not import data.
                    if (!dataTable.HiddenColumns.Contains(column.ColumnName) && column.ColumnName.ToLower() != "recordid")
                    {
                        fieldExpression = new FieldExpression(column);
                        fieldExpression.TableDisplayName = dataTable.NamePlural;
                        // Label priority: the label from metadata first, otherwise a split
                        // camel-case name for columns the import added; otherwise the
                        // FieldExpression keeps whatever it got from the DataColumn.
                        if (columnLabels.ContainsKey(column.ColumnName))
                        {
                            fieldExpression.DisplayName = columnLabels[column.ColumnName];
                        }
                        else if (dataTable.AddedColumns.Contains(column.ColumnName))
                        {
                            fieldExpression.DisplayName = MesaUtils.SplitCamelCase(column.ColumnName);
                        }
                        if (unsortableColumns.Contains(column.ColumnName))
                        {
                            fieldExpression.CanSort = false;
                        }
                        if (utcColumns.Contains(column.ColumnName))
                        {
                            fieldExpression.IsUtcDate = true;
                        }
                        results.Add(fieldExpression);
                    }
                }
                // The count is parsed with a default of 0, so a null or non-numeric scalar gives
                // rowCount 0.
                rowCount = MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalar(countQuery), 0);
            }
        }

        internal DataTable ImportGetColumnList(LoggedInUser loggedInUser, string database, string tableName)
        {
            return ImportGetColumnList(loggedInUser, database, tableName, string.Empty);
        }

        /// <summary>
        /// Runs cb_GetColumns and returns its first table, or null when tableName is empty or the
        /// DataSet check fails. With a database name such as "Imp1", the procedure is called as
        /// [Imp1].[dbo].[cb_GetColumns]; without one, it runs in the connection's current database.
        /// </summary>
        private DataTable ImportGetColumnList(LoggedInUser loggedInUser, string database, string tableName, string columnName)
        {
            DataTable dt = null;
            if (!string.IsNullOrEmpty((tableName)))
            {
                string sqlQuery = string.Empty;
                if (!string.IsNullOrEmpty(database))
                {
                    sqlQuery = string.Format("[{0}].[dbo].[cb_GetColumns]", database);
                }
                else
                {
                    sqlQuery = "cb_GetColumns";
                }
                DataSet ds = null;
                SqlParameter[] param = new SqlParameter[2];
                param[0] = MesaDAL.MakeInParam("@tableName", SqlDbType.NVarChar, 32,
                    tableName);
                param[1] = MesaDAL.MakeInParam("@columnName", SqlDbType.NVarChar, 32,
                    DBNull.Value);
                // @columnName is set only for a non-empty name; otherwise DBNull is sent, so the
                // same procedure serves both the full list and the single-column lookup.
                if (!string.IsNullOrEmpty(columnName))
                {
                    param[1].Value = columnName;
                }
                loggedInUser.mesaDAL.RunProc(sqlQuery, param, ref ds, "columnList");
                if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns the metadata label for one column. It falls back to columnName when no row is
        /// found, the result has no ColumnLabel column, or the label is empty, so callers always
        /// get some text to show.
        /// </summary>
        internal string ImportGetColumnLabel(LoggedInUser loggedInUser, string database, string tableName, string columnName)
        {
            string result = string.Empty;
            DataRow drColumn = ImportGetColumnInformation(loggedInUser, database, tableName, columnName);
            if (drColumn != null && drColumn.Table.Columns.Contains("ColumnLabel"))
            {
                result = MesaUtilsBase.ParseString(drColumn["ColumnLabel"]);
            }
            if (string.IsNullOrEmpty(result))
            {
                result = columnName;
            }
            return result;
        }
        /// <summary>
        /// Returns the first metadata row for a single column, or null when columnName is empty or
        /// the procedure returns no rows.
        /// </summary>
        internal DataRow ImportGetColumnInformation(LoggedInUser loggedInUser, string database, string tableName, string columnName)
        {
            DataRow result = null;
            if (!string.IsNullOrEmpty((columnName)))
            {
                DataTable dt = ImportGetColumnList(loggedInUser, database, tableName, columnName);
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = dt.Rows[0];
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the list of field values that have data, beyond zero-length 
        /// strings, for the specified database and for the specified link.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="cbRequest"></param>
        /// <param name="cbResponse"></param>
        internal void Get_ImportGetGroupByFieldValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // The rights check runs first, so a caller without Import rights gets the rights
            // message even if too few parameters were sent. Work goes on only while ErrorText is
            // empty.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Import))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }
            else if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }

            if (string.IsNullOrEmpty(cbResponse.ErrorText))
            {
                string database = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                // The link is taken with an as-cast, so a wrong type becomes null. The worker then
                // returns null, and that null is what goes back in the response.
                ImportLink link = cbRequest.GetRequestParam(1) as ImportLink;
                List<string> results = ImportGetGroupByFieldValues(loggedInUser, database, link);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, results);
            }
        }
        /// <summary>
        /// Returns the distinct, non-empty values of the child table's group-by column, for rows
        /// whose parent-link column holds data. Built query shape: SELECT DISTINCT &lt;groupCol&gt;
        /// AS [GroupCol] FROM &lt;child&gt; [INNER JOIN &lt;linking&gt; ON &lt;linking.childCol&gt;
        /// = &lt;child.primary&gt;] WHERE DATALENGTH(&lt;parentCol&gt;) &gt; 0 ORDER BY
        /// &lt;groupCol&gt;. Returns null when link is null, the child has no GroupByColumn, or the
        /// reader is null.
        /// </summary>
        private List<string> ImportGetGroupByFieldValues(LoggedInUser loggedInUser, string database, ImportLink link)
        {
            List<string> results = null;
            if (link != null && !string.IsNullOrEmpty(link.ChildTable.GroupByColumn))
            {
                string groupByColumnName = string.Empty;
                string childTableName = string.Empty;
                string linkingTableName = link.LinkingTable;
                groupByColumnName = link.ChildTable.GetColumnName(database, link.ChildTable.GroupByColumn);
                childTableName = link.ChildTable.GetTableName(database);
                StringBuilder selectStatement = new StringBuilder();

                selectStatement.AppendFormat("SELECT DISTINCT {0} AS [GroupCol] ", groupByColumnName);
                selectStatement.AppendFormat("FROM {0} ", childTableName);
                // A separate join is needed only when the link goes through another table. When
                // the linking table is the child table itself, the parent column is read from the
                // child table directly.
                if (!MesaUtils.StringsAreEqual(link.LinkingTable, link.ChildTable.TableName))
                {
                    string fullTableName = ImportTables.GetFullTableName(database, linkingTableName);
                    string linkingColumn = ImportTables.GetFullColumnName(database, link.LinkingTable, link.ChildColumn);
                    string childPrimaryColumn = link.ChildTable.GetColumnName(database, link.ChildTable.PrimaryColumn);
                    selectStatement.AppendFormat("INNER JOIN {0} ", fullTableName);
                    selectStatement.AppendFormat("ON {0} = {1} ", linkingColumn, childPrimaryColumn);
                }
                else 
                {
                    // This overload of GetTableName is called without the database argument. The
                    // name it returns is passed to GetFullColumnName together with the database.
                    linkingTableName = link.ChildTable.GetTableName();
                }
                string columnName = ImportTables.GetFullColumnName(database, linkingTableName, link.ParentColumn);
                // DATALENGTH is NULL for NULL values and 0 for empty strings, so both kinds of row
                // are excluded.
                selectStatement.AppendFormat("WHERE DATALENGTH({0}) > 0 ", columnName);
                selectStatement.AppendFormat("ORDER BY {0} ", groupByColumnName);

                using(SqlDataReader dr = loggedInUser.mesaDAL.RunSqlQueryReader(selectStatement.ToString()))
                {
                    if (dr != null)
                    {
                        results = new List<string>();
                        string groupByValue = string.Empty;
                        while (dr.Read())
                        {
                            // NULLs become empty strings and are skipped, so the list holds only
                            // non-empty values, in the ORDER BY sequence.
                            groupByValue = dr.IsDBNull(0) ? string.Empty : dr.GetString(0);
                            if (!string.IsNullOrEmpty(groupByValue))
                            {
                                results.Add(groupByValue);
                            }
                        }
                    }
                }
            }
            
            return results;
        }

        internal void Get_Import_GetDataPage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Expects database, table name, zero-based first record and page size, in that order.
            // The last two are unboxed directly, so they must arrive as boxed ints.
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            string database = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            string table = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
            int firstRecord = (int)cbRequest.GetRequestParam(2);
            int pageSize = (int)cbRequest.GetRequestParam(3);

            DataTable dt = Import_GetDataPage(loggedInUser, database, table, firstRecord, pageSize);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, dt);
        }
        /// <summary>
        /// Reads one page by recordid range. It throws SecurityException without Import rights
        /// instead of setting ErrorText. Returns null when the table name is empty, pageSize is 0
        /// or less, firstRecord is negative, or no rows are found.
        /// </summary>
        private DataTable Import_GetDataPage(LoggedInUser loggedInUser, string database, string dataTable,
                                             int firstRecord, int pageSize)
        {
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Import))
            {
                throw new MesaUtilities.SecurityException("Insufficient rights to read import data. Please ask your Torlaro Admin for Import rights.");
            }
            DataTable dt = null;
            if (!string.IsNullOrEmpty(dataTable) && (pageSize > 0 && firstRecord >= 0))
            {
                string fullTableName = ImportTables.GetFullTableName(database, dataTable);
                // The zero-based offset becomes a 1-based inclusive range. For example,
                // firstRecord 0 and pageSize 50 give recordid 1..50, and firstRecord 50 gives
                // 51..100. This assumes recordid numbers rows from 1 with no gaps, as
                // IDENTITY(int, 1, 1) in ImportSortDataTable creates them.
                int lastRecord = firstRecord + pageSize;
                firstRecord++;
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = MesaDAL.MakeInParam("@firstRecord", System.Data.SqlDbType.Int, 0, firstRecord);
                parameters[1] = MesaDAL.MakeInParam("@lastRecord", System.Data.SqlDbType.Int, 0, lastRecord);

                StringBuilder query = new StringBuilder();
                query.AppendFormat("SELECT * ");
                query.AppendFormat("FROM {0} ", fullTableName);
                query.AppendFormat("WHERE recordid >= @firstRecord ");
                query.AppendFormat("AND recordid <= @lastRecord ");
                query.AppendFormat("ORDER BY recordid");
                DataSet ds = null;
                loggedInUser.mesaDAL.RunSqlQuery(query.ToString(), ref ds, "ImportData", parameters);
                if (MesaUtilsBase.DSHasTableAndRowCount(ds, "ImportData", 0))
                {
                    dt = ds.Tables["ImportData"];
                }
            }
            return dt;
        }

        internal void Get_Import_GetSortedDataPage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Parameter order differs from the unsorted handler: page size is at index 2 and the
            // FieldExpression sort list is at index 3. There is no starting record, because the
            // first page is always returned.
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            string database = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            string table = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
            int pageSize = (int)cbRequest.GetRequestParam(2);
            List<FieldExpression> sortColumns = cbRequest.GetRequestParam(3) as List<FieldExpression>;
            DataTable dt = Import_GetSortedDataPage(loggedInUser, database, table, pageSize, sortColumns);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, dt);
        }
        /// <summary>
        /// Re-sorts the stored table and then returns the page starting at record 0. The new order
        /// stays in the table, so later Import_GetDataPage calls page through it without sorting
        /// again.
        /// </summary>
        private DataTable Import_GetSortedDataPage(LoggedInUser loggedInUser, string database, string dataTable, 
                                                   int pageSize, List<FieldExpression> sortColumns)
        {
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Import))
            {
                throw new MesaUtilities.SecurityException("Insufficient rights to read import data. Please ask your Torlaro Admin for Import rights.");
            }

            ImportSortDataTable(loggedInUser, database, dataTable, sortColumns);
            return Import_GetDataPage(loggedInUser, database, dataTable, 0, pageSize);
        }
        /// <summary>
        /// Wraps plain column names in FieldExpressions that have only Field set, then uses the
        /// FieldExpression overload. A null or empty list does nothing.
        /// </summary>
        internal void ImportSortDataTable(LoggedInUser loggedInUser, string database, string dataTable, List<string> sortColumns)
        {
            if (sortColumns != null && sortColumns.Count > 0)
            {
                FieldExpression tempFe = null;
                List<FieldExpression> sortFieldExpressions = new List<FieldExpression>(sortColumns.Count);
                for (int i = 0; i < sortColumns.Count; i++)
                {
                    tempFe = new Mesa.FieldExpression();
                    tempFe.Field = sortColumns[i];
                    sortFieldExpressions.Add(tempFe);
                }
                ImportSortDataTable(loggedInUser, database, dataTable, sortFieldExpressions);
            }
        }
        /// <summary>
        /// Rewrites the table in the database by running three SQL batches in order. First it drops
        /// leftovers and the old key, then it copies the rows into a temp table with new recordids
        /// in sort order and swaps that table in, and finally it restores the primary key. Empty
        /// table names or sort lists do nothing.
        /// </summary>
        private void ImportSortDataTable(LoggedInUser loggedInUser, string database, string dataTable, List<FieldExpression> sortColumns)
        {
            if (!string.IsNullOrEmpty(dataTable) && sortColumns != null && sortColumns.Count > 0)
            {
                // The temp table is named "<table>Temp" and the key "PK_<table>". The *Literal
                // copies double any single quotes, so the names can sit inside N'...' string
                // literals, while the QuoteName forms are used as identifiers.
                string tempTable = MesaUtils.QuoteName(string.Format("{0}Temp", dataTable));
                string quotedTable = MesaUtils.QuoteName(dataTable);
                string primaryKeyName = string.Format("PK_{0}", dataTable);
                string quotedPrimaryKey = MesaUtils.QuoteName(primaryKeyName);
                string tempTableLiteral = tempTable.Replace("'", "''");
                string quotedTableLiteral = quotedTable.Replace("'", "''");
                string primaryKeyLiteral = primaryKeyName.Replace("'", "''");
                string dataTableLiteral = dataTable.Replace("'", "''");
                StringBuilder dropTableCommand = new StringBuilder();
                StringBuilder copySortedTableCommand = new StringBuilder();
                StringBuilder addPrimaryKeyCommand = new StringBuilder();

                // Clears the way for the copy: it drops any temp table left from an earlier run
                // and the PK_<table> constraint, then the existing recordid column. Without the
                // column drop, SELECT * would carry the old recordid into the copy next to the new
                // IDENTITY column of the same name.
                dropTableCommand.AppendFormat("IF EXISTS (SELECT * FROM dbo.sysobjects ");
                dropTableCommand.AppendFormat("WHERE id = OBJECT_ID(N'{0}') ", tempTableLiteral);
                dropTableCommand.AppendFormat("AND OBJECTPROPERTY(id, N'IsUserTable') = 1) ");
                dropTableCommand.AppendFormat("DROP TABLE {0} ", tempTable);
                dropTableCommand.AppendFormat("IF EXISTS (SELECT * FROM sysindexes ");
                dropTableCommand.AppendFormat("WHERE id=OBJECT_ID(N'{0}') ", quotedTableLiteral);
                dropTableCommand.AppendFormat("AND name='{0}') ", primaryKeyLiteral);
                dropTableCommand.AppendFormat("ALTER TABLE {0} ", quotedTable);
                dropTableCommand.AppendFormat("DROP CONSTRAINT {0} ", quotedPrimaryKey);
                dropTableCommand.AppendFormat("IF EXISTS (SELECT * FROM syscolumns ");
                dropTableCommand.AppendFormat("WHERE id=OBJECT_ID(N'{0}') ", quotedTableLiteral);
                dropTableCommand.AppendFormat("AND name='recordid') ");
                dropTableCommand.AppendFormat("ALTER TABLE {0} ", quotedTable);
                dropTableCommand.AppendFormat("DROP COLUMN [recordid] ");

                // IDENTITY(int, 1, 1) gives each copied row a new recordid starting at 1, and the
                // ORDER BY built from sortColumns sets the order. Paging by recordid then follows
                // this numbering.
                copySortedTableCommand.AppendFormat("SELECT *, IDENTITY(int, 1, 1) AS [recordid] ");
                copySortedTableCommand.AppendFormat("INTO {0} ", tempTable);
                copySortedTableCommand.AppendFormat("FROM {0} ", quotedTable);
                copySortedTableCommand.AppendFormat("ORDER BY ");
                FieldExpression fe = null;
                for (int i = 0; i < sortColumns.Count; i++)
                {
                    fe = sortColumns[i];
                    if (i > 0)
                    {
                        copySortedTableCommand.Append(", ");
                    }
                    // Each sort field is bracket-quoted and gets DESC when SortDescending is set.
                    // For example, Name ascending and City descending give "ORDER BY [Name],
                    // [City] DESC".
                    copySortedTableCommand.Append(MesaUtils.QuoteName(fe.Field));
                    if (fe.SortDescending)
                    {
                        copySortedTableCommand.Append(" DESC");
                    }
                }
                // The original table is dropped in the same batch. sp_rename then gives the temp
                // table the original name, and ALTER SCHEMA moves it into dbo, so later queries
                // find it under the old name.
                copySortedTableCommand.AppendFormat(" DROP TABLE {0} ", quotedTable);
                copySortedTableCommand.AppendFormat("EXEC sp_rename '{0}', '{1}', 'OBJECT' ", tempTableLiteral, dataTableLiteral);
                copySortedTableCommand.AppendFormat("ALTER SCHEMA dbo TRANSFER {0}", quotedTable);

                // Restores a clustered primary key on recordid with the same PK_<table> name that
                // the first batch drops, so the next sort can find and drop it again.
                addPrimaryKeyCommand.AppendFormat("ALTER TABLE {0} ", quotedTable);
                addPrimaryKeyCommand.AppendFormat("ADD CONSTRAINT {0} ", quotedPrimaryKey);
                addPrimaryKeyCommand.AppendFormat("PRIMARY KEY CLUSTERED ");
                addPrimaryKeyCommand.AppendFormat("( [recordid] ASC ) ON [PRIMARY] ");

                MesaDAL dal = null;
                // The table names in these batches are not qualified with a database, so the
                // connection chosen here decides where they run. A given database gets a new
                // connection with that initial catalog; otherwise the user's own connection is
                // used.
                if (!string.IsNullOrEmpty(database))
                {
                    dal = GetNewDalConnection(loggedInUser.mesaDAL, database);
                }
                else
                {
                    dal = loggedInUser.mesaDAL;
                }
                // The order is required: the drop batch must remove the old recordid before the
                // copy adds a new one, and the key batch needs the recordid column that only the
                // copy creates.
                dal.RunWork(dropTableCommand.ToString());
                dal.RunWork(copySortedTableCommand.ToString());
                dal.RunWork(addPrimaryKeyCommand.ToString());
            }
        }
        /// <summary>
        /// DB_ID returns NULL for an unknown database, so the scalar is NULL or 1, and ParseBoolean
        /// with a false default turns that into the result. A null name is treated as empty.
        /// </summary>
        internal bool DatabaseExists(LoggedInUser loggedInUser, string databaseName)
        {
            string sqlQuery = string.Format("IF (DB_ID ('{0}') IS NULL) " +
                " SELECT NULL " +
                " ELSE " +
                " SELECT 1",
                (databaseName ?? string.Empty).Replace("'", "''"));
            return MesaUtilsBase.ParseBoolean(loggedInUser.mesaDAL.ExecuteScalar(sqlQuery), false);
            
        }

        /// <summary>
        /// Uses the server configuration's default connection string, pointed at the given catalog.
        /// </summary>
        internal MesaDAL GetNewDalConnection(string databaseName)
        {
            return GetNewDalConnection(this.serverConfigurationConfig.Config.GetConnectionString(), databaseName);
        }
        /// <summary>
        /// Same as the default overload, but builds the connection string with the given SQL login.
        /// </summary>
        internal MesaDAL GetNewDalConnection(string databaseName, string userName, string password)
        {
            return GetNewDalConnection(this.serverConfigurationConfig.Config.GetConnectionString(userName, password), databaseName);
        }
        /// <summary>
        /// Copies the connection string of an existing DAL. Returns null when curDal is null.
        /// </summary>
        internal MesaDAL GetNewDalConnection(MesaDAL curDal, string databaseName)
        {
            MesaDAL dal = null;
            if (curDal != null)
            {
                return GetNewDalConnection(curDal.ConnectionString, databaseName);
            }
            return dal;
        }
        /// <summary>
        /// Parses the connection string and replaces InitialCatalog only when databaseName is
        /// non-empty. For example, "...Initial Catalog=Main" with "Imp1" becomes "...Initial
        /// Catalog=Imp1". Returns null for an empty connection string.
        /// </summary>
        internal MesaDAL GetNewDalConnection(string connectionString, string databaseName)
        {
            MesaDAL dal = null;
            if (!string.IsNullOrEmpty(connectionString))
            {
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(databaseName))
                {
                    csb.InitialCatalog = databaseName;
                }
                dal = new MesaDAL(csb.ToString());
            }
            return dal;
        }

        /// <summary>
        /// Drops a database from a master connection made from the instance's own mesaDAL, not
        /// loggedInUser's. Taking the database offline WITH ROLLBACK IMMEDIATE ends other sessions.
        /// It is brought back online first because DROP DATABASE leaves the files of an offline
        /// database on disk. The DB_ID guard makes a missing database a no-op.
        /// </summary>
        internal void DropDatabase(LoggedInUser loggedInUser, string databaseName)
        {
            if (!string.IsNullOrEmpty(databaseName))
            {
                string databaseLiteral = databaseName.Replace("'", "''");
                string quotedDatabase = MesaUtils.QuoteName(databaseName);
                StringBuilder sqlScript = new StringBuilder();
                sqlScript.AppendFormat("IF ( DB_ID ('{0}') > 0 ) BEGIN ", databaseLiteral);
                sqlScript.AppendFormat("ALTER DATABASE {0} SET OFFLINE WITH ROLLBACK IMMEDIATE ", quotedDatabase);
                sqlScript.AppendFormat("ALTER DATABASE {0} SET ONLINE ", quotedDatabase);
                sqlScript.AppendFormat("DROP DATABASE {0} ", quotedDatabase);
                sqlScript.AppendFormat("END ");
                MesaDAL dal = GetNewDalConnection(this.mesaDAL, "master");
                if (dal != null)
                {
                    dal.RunWork(sqlScript.ToString(), 600);
                }
            }
        }

        internal void Get_ImportServerCanRestoreActData(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Both checks always run, so a rights failure replaces a parameter-count message. The
            // method returns if either check set ErrorText.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            }
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Import))
            {
                cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
            }

            if (cbResponse.ErrorText.Length > 0)
            {
                return;
            }

            string userNameEncrypted = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            string passwordEncrypted = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            // The user name and password arrive encrypted and are decrypted only when non-empty.
            // Empty values are passed on as empty strings, which lets ImportGetSysAdminDal fall
            // back to stored credentials.
            string password = string.Empty;
            if (!string.IsNullOrEmpty(passwordEncrypted))
            {
                password = EncryptionHelper.GetDecryptedDPAPIString("DPAPI_ENTROPY_PLACEHOLDER", passwordEncrypted);
            }

            string userName = string.Empty;
            if (!string.IsNullOrEmpty(userNameEncrypted))
            {
                userName = EncryptionHelper.GetDecryptedDPAPIString("DPAPI_ENTROPY_PLACEHOLDER", userNameEncrypted);
            }

            bool result = ImportServerCanRestoreActData(userName, password);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, result);
        }

        /// <summary>
        /// Runs the check with no supplied credentials, so only the default connection, the stored
        /// credentials and the final fixed login are tried.
        /// </summary>
        internal bool ImportServerCanRestoreActData()
            {
                return ImportServerCanRestoreActData(string.Empty, string.Empty);
            }

        /// <summary>
        /// True when any of the sysadmin connection attempts to master succeeds.
        /// </summary>
        internal bool ImportServerCanRestoreActData(string userName, string password)
        {
            return (ImportGetSysAdminDal("master", userName, password) != null);
        }
        /// <summary>
        /// Looks for a sysadmin connection to the given catalog without supplied credentials.
        /// </summary>
        internal MesaDAL ImportGetSysAdminDal(string databaseName)
        {
            return ImportGetSysAdminDal(databaseName, string.Empty, string.Empty);
        }

        /// <summary>
        /// Tries up to three connections, in this order: the configured default, then the supplied
        /// login (or, if none was supplied, the decrypted credentials from GetACTLoginCredentials),
        /// then the sa login. Each attempt asks IS_SRVROLEMEMBER(N'sysadmin') and stops the search
        /// once it returns 1. Any exception, including a null DAL, counts as a failed attempt.
        /// Returns the connection that passed, or null.
        /// </summary>
        internal MesaDAL ImportGetSysAdminDal(string databaseName, string userName, string password)
        {
            MesaDAL dal = null;
            MesaDAL tempDal = null;
            bool isSysAdmin = false;
            string strSql = "SELECT IS_SRVROLEMEMBER(N'sysadmin')";
            
            try
            {
                tempDal = GetNewDalConnection(databaseName);
                isSysAdmin = MesaUtilsBase.ParseBoolean(tempDal.ExecuteScalar(strSql), false);
            }
            catch
            {
                isSysAdmin = false;
            }
            if (!isSysAdmin)
            {
                if (string.IsNullOrEmpty(userName))
                {
                    string encryptPWD = string.Empty;
                    string encryptUserName = string.Empty;
                    GetACTLoginCredentials(out encryptUserName, out encryptPWD);
                    if (!string.IsNullOrEmpty(encryptPWD))
                    {
                        password = EncryptionHelper.GetDecryptedDPAPIString("DPAPI_ENTROPY_PLACEHOLDER", encryptPWD);
                    }
                    if (!string.IsNullOrEmpty(encryptUserName))
                    {
                        userName = EncryptionHelper.GetDecryptedDPAPIString("DPAPI_ENTROPY_PLACEHOLDER", encryptUserName);
                    }

                }
                // If no user name was supplied or stored, the second attempt is skipped and the
                // search goes straight to the sa login.
                if (!string.IsNullOrEmpty(userName))
                {
                    try
                    {
                        tempDal = GetNewDalConnection(databaseName, userName, password);
                        isSysAdmin = MesaUtilsBase.ParseBoolean(tempDal.ExecuteScalar(strSql), false);
                    }
                    catch
                    {
                        isSysAdmin = false;
                    }
                }

                if (!isSysAdmin)
                {
                    try
                    {
                        tempDal = GetNewDalConnection(databaseName, "sa", "SA_PASSWORD_PLACEHOLDER");
                        isSysAdmin = MesaUtilsBase.ParseBoolean(tempDal.ExecuteScalar(strSql), false);
                    }
                    catch
                    {
                        isSysAdmin = false;
                    }
                }
            }

            // isSysAdmin is set only right after an attempt, so tempDal at this point is the
            // connection that passed the check.
            if (isSysAdmin)
            {
                dal = tempDal;
            }

            return dal;
        }
        /// <summary>
        /// Remove all import data related to a import Guid
        /// results
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="cbRequest">
        /// The importid of the imported data to delete.  
        /// </param>
        /// <param name="cbResponse"></param>
        [RequestResponse("set")]
        internal void Set_ImportDeleteData(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs one parameter, the import id. The worker ignores Guid.Empty, so a value that
            // parses to an empty Guid deletes nothing.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            Guid importId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            ImportDeleteData(loggedInUser, importId);
        }

        /// <summary>
        /// Deletes all data for an import: no result set, object type -1 (sent as NULL), and both
        /// duplicate flags false.
        /// </summary>
        private void ImportDeleteData(LoggedInUser loggedInUser, Guid importId)
        {
            ImportDeleteData(loggedInUser, importId, Guid.Empty, -1, false, false);
        }
        /// <summary>
        /// Calls cb_Import_DeleteImportData only for a non-empty import id. An empty resultsetID
        /// and an objectType of 0 or less are sent as NULL. For example, objectType -1 becomes NULL
        /// and objectType 3 is passed as 3.
        /// </summary>
        private void ImportDeleteData(LoggedInUser loggedInUser, Guid importId, Guid resultsetID, int objectType, bool deleteDuplicates, bool deleteNonDuplicates)
        {
            if (importId != Guid.Empty)
            {
                SqlParameter[] param = new SqlParameter[5];
                param[0] = MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0,
                                               importId);
                param[1] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0,
                                               DBNull.Value);
                param[2] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0,
                                               DBNull.Value);
                param[3] = MesaDAL.MakeInParam("@deleteduplicates", SqlDbType.Bit, 0,
                                              deleteDuplicates);
                param[4] = MesaDAL.MakeInParam("@deletenonduplicates", SqlDbType.Bit, 0,
                                              deleteNonDuplicates);
                if (resultsetID != Guid.Empty)
                {
                    param[1].Value = resultsetID;
                }
                if (objectType > 0)
                {
                    param[2].Value = objectType;
                }

                loggedInUser.mesaDAL.RunProc(@"cb_Import_DeleteImportData", param, 0);
            }
        }

        [RequestResponse("get")]
        internal void Get_MesaObjectGetImportId(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // The import id comes back through the @importid output parameter and is read only
            // after RunProc returns. Any exception is logged and its message is put in ErrorText
            // instead of a result.
            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            SqlParameter[] param = new SqlParameter[2];
            param[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
            param[1] = MesaDAL.MakeOutParam("@importid", SqlDbType.UniqueIdentifier, 0);

            try
            {
                loggedInUser.mesaDAL.RunProc(@"cb_Objects_GetImportId", param);
                cbResponse.InitRequestParams(1);
                Guid importId = MesaUtilsBase.ParseGuid(param[1].Value);
                cbResponse.SetRequestParam(0, importId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }

        [RequestResponse("set")]
        internal void Set_FixDuplicateLinkedFields(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Request parameters are not read; the procedure runs without arguments.
            loggedInUser.mesaDAL.RunProc(@"cb_Utils_FixLinkedFieldDuplicates");
        }
        #region Validation

        [RequestResponse("run")]
        internal void Run_ValidateImport(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // A missing mapping object throws instead of setting ErrorText. Otherwise the selected
            // result set id is passed to ImportValidation, and its error list is the single
            // response value.
            MappingObject mapObject = cbRequest.GetRequestParam<MappingObject>(RequestResponseParameters.RequestParams_Run_ValidateImport.MapObject);
            if (mapObject == null)
            {
                throw new ArgumentNullException("Invalid import settings file provided.");
            }

            Guid importSetID = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Run_ValidateImport.SelectedResultsetID);
            List<ImportDataError> errors = ImportValidation.ValidateImportData(loggedInUser, mapObject, importSetID);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Run_ValidateImport.Errors, errors);
        }


        #endregion

        #region Copy Map Settings
        /// <summary>
        /// Runs cb_CopyMap_Operation with the given operation code, object types, auto-link flag
        /// and source and target text (varchar, size 8000), and fills dsResults under the table
        /// name "Results". Returns an empty string on success, or the exception message after
        /// logging it.
        /// </summary>
        public static string CopyMapOperation(LoggedInUser loggedInUser, int op, int targetobjecttype, int sourceobjecttype,
                                              bool autoLink, string source, string target, ref DataSet dsResults)
        {
            string error = string.Empty;
            try
            {
                SqlParameter[] parameters = new SqlParameter[6];
                parameters[0] = MesaDAL.MakeInParam("@op", System.Data.SqlDbType.Int, 0, op);
                parameters[1] = MesaDAL.MakeInParam("@targetobjecttype", System.Data.SqlDbType.Int, 0, targetobjecttype);
                parameters[2] = MesaDAL.MakeInParam("@sourceobjecttype", System.Data.SqlDbType.Int, 0, sourceobjecttype);
                parameters[3] = MesaDAL.MakeInParam("@autolink", System.Data.SqlDbType.Bit, 0, autoLink);
                parameters[4] = MesaDAL.MakeInParam("@source", System.Data.SqlDbType.VarChar, 8000, source);
                parameters[5] = MesaDAL.MakeInParam("@target", System.Data.SqlDbType.VarChar, 8000, target);

                loggedInUser.mesaDAL.RunProc("cb_CopyMap_Operation", parameters, ref dsResults, "Results");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                error = ex.Message;
            }
            return error;
        }
        #endregion
        #endregion

    }
}
