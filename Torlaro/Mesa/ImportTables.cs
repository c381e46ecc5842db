using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Mesa;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Contains import data.
    /// </summary>
    [Serializable]
    public class ImportTables
    {
        #region Constants

        public const string ACT7TABLEFILE = "Act7Tables.xml";

        #endregion
        #region Variables & Properties

        private List<ImportDataTable> _dataTables = new List<ImportDataTable>();

        private List<ImportLinkingTable> _linkingTables = new List<ImportLinkingTable>();

        private List<ImportLinkingTable> _primaryTables = new List<ImportLinkingTable>();

        private List<int> _mainTables = new List<int>();

        private ImportUserTable _userTable = null;

        private System.Version _dbVersion = null;
        private string _versionString = string.Empty;
        /// <summary>
        /// -1 marks that no import type has been set; it is not a declared value of the enum.
        /// </summary>
        private UploadFileType _typeOfImport = (UploadFileType)(-1);

        /// <summary>
        /// A collection of the Torlaro tables being imported and information on which to save the import data in Torlaro.
        /// </summary>
        public List<ImportDataTable> DataTables
        {
            get { return _dataTables; }
            set { _dataTables = value; }
        }

        /// <summary>
        /// A collection of the linking tables between imported data tables.
        /// </summary>
        public List<ImportLinkingTable> LinkingTables
        {
            get { return _linkingTables; }
            set { _linkingTables = value; }
        }

        /// <summary>
        /// A collection of the linking tables describing which parent table of two tables should have priority.
        /// For example, Contract and Invoice is a pair between the Contract table being the parent and the Invoice table being the child,
        /// with a link column of ContractNum.  In the Invoice table, the ContractNum may be blank, for example when invoices are added to a contract.
        /// Therefore, we default to using the Contract as the primary table when linking the two tables.
        /// </summary>
        public List<ImportLinkingTable> PrimaryTables
        {
            get { return _primaryTables; }
            set { _primaryTables = value; }
        }

        /// <summary>
        /// A collection of tables to consider the "main" or central tables for the import.
        /// </summary>
        public List<int> MainTables
        {
            get { return _mainTables; }
            set { _mainTables = value; }
        }

        public ImportUserTable UserTable
        {
            get { return _userTable; }
            set { _userTable = value; }
        }

        /// <summary>
        /// The database version used by the data being imported.
        /// </summary>
        [XmlIgnore]
        public System.Version DbVersion
        {
            get
            {
                if (_dbVersion == null)
                {
                    if (string.IsNullOrEmpty(_versionString))
                        _dbVersion = new Version();
                    else
                        _dbVersion = new Version(_versionString);
                }

                return _dbVersion;
            }
            set
            {
                _dbVersion = value;

                if (_dbVersion == null)
                    _versionString = string.Empty;
                else
                    _versionString = _dbVersion.ToString();
            }
        }

        public string VersionString
        {
            get
            {
                if (_dbVersion == null)
                    return _versionString;
                else
                    return _dbVersion.ToString();
            }
            set
            {
                _versionString = value;
                // Clearing the cache makes the next DbVersion read parse the new string.
                _dbVersion = null;
            }
        }

        public UploadFileType TypeOfImport
        {
            get { return _typeOfImport; }
            set { _typeOfImport = value; }
        }

        /// <summary>
        /// If the import table collection has a user table, then this is true.
        /// </summary>
        public bool HasUserTable
        {
            get
            {
                // A user table with no linked tables counts as absent, so FindByTableName will not
                // return it.
                return _userTable != null && _userTable.LinkedTables != null && _userTable.LinkedTables.Count > 0;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns a table name in the format "database.[dbo].table" or "table" if the database is unknown.
        /// </summary>
        /// <param name="database">The database name being imported to in Torlaro.</param>
        /// <param name="table">The table name in the source database.</param>
        /// <returns>The full table name with the database and table names quoted.</returns>
        public string GetTableName(string database, string table)
        {
            string tableName = string.Empty;

            if (!string.IsNullOrEmpty(table))
            {
                // Maps the source table to its Torlaro table first, so the qualified name points
                // at the import target.
                table = GetCbTable(table);
                tableName = GetFullTableName(database, table);
            }

            return tableName;
        }

        /// <summary>
        /// Return a table name in the format "database.[dbo].table".
        /// </summary>
        /// <param name="database">The database name being imported to in Torlaro.</param>
        /// <param name="table">The table name in the source database.</param>
        /// <returns>The full table name with the database and table names quoted.</returns>
        public static string GetFullTableName(string database, string table)
        {
            string tableName = string.Empty;

            if (!string.IsNullOrEmpty(table))
            {
                if (!string.IsNullOrEmpty(database))
                {
                    // Example: database Sales and table Contact give the quoted database name,
                    // then .[dbo]., then the quoted table name.
                    tableName = string.Format("{0}.[dbo].{1}", MesaUtilsBase.QuoteName(database), MesaUtilsBase.QuoteName(table));
                }
                else
                {
                    tableName = MesaUtilsBase.QuoteName(table);
                }
            }

            return tableName;
        }

        public string GetColumnName(string database, FieldExpression sourceField)
        {
            string columnName = string.Empty;

            if (sourceField != null)
            {
                if (sourceField.IsStaticString)
                    columnName = string.Format("'{0}'", MesaUtilsBase.PrepareSqlString(sourceField.Field));
                else
                    columnName = GetColumnName(database, sourceField.TableName, sourceField.Field);
            }

            return columnName;
        }

        public string GetColumnName(string database, string table, string column)
        {
            return GetColumnName(database, table, column, true);
        }

        public string GetColumnName(string database, string table, string column, bool allowConvert)
        {
            string columnName = string.Empty;

            if (!string.IsNullOrEmpty(column))
            {
                string tableName = GetTableName(database, table);

                if (!string.IsNullOrEmpty(tableName))
                {
                    // Import tables are wrapped in CONVERT to nvarchar(4000), so their values
                    // compare as text; longer values are cut to 4000 characters.
                    if (tableName.ToLower().Contains("importtable") & allowConvert)
                        columnName = string.Format("CONVERT(nvarchar(4000), {0}.{1})", tableName, MesaUtilsBase.QuoteName(column));
                    else
                        columnName = string.Format("{0}.{1}", tableName, MesaUtilsBase.QuoteName(column));
                }
            }

            return columnName;
        }

        /// <summary>
        /// Return a column name for use in a where clause
        /// </summary>
        public static string GetFullColumnName(string database, string table, string column)
        {
            // Unlike GetColumnName, the table name is used as given, with no Torlaro mapping and
            // no way to turn CONVERT off.
            string columnName = string.Empty;

            string tableName = GetFullTableName(database, table);

            if (!string.IsNullOrEmpty(tableName))
            {
                if (tableName.ToLower().Contains("importtable"))
                    columnName = string.Format("CONVERT(nvarchar(4000), {0}.{1})", tableName, MesaUtilsBase.QuoteName(column));
                else
                    columnName = string.Format("{0}.{1}", tableName, MesaUtilsBase.QuoteName(column));
            }

            return columnName;
        }

        /// <summary>
        /// Get the name of the Torlaro version of the ACT table.
        /// </summary>
        public string GetCbTable(string actTable)
        {
            string cbTable = string.Empty;

            ImportDataTable importTable = FindByTableName(actTable);
            // Falls back to the source name when there is no match or no CBTable, so the result is
            // empty only for empty input.
            if (importTable != null) cbTable = importTable.CBTable;

            if (string.IsNullOrEmpty(cbTable))
                cbTable = actTable;

            return cbTable;
        }

        /// <summary>
        /// If the ACT table has a Torlaro counterpart, return the Torlaro table name.
        /// Otherwise return the ACT table name.
        /// </summary>
        /// <param name="actTable"></param>
        /// <returns></returns>
        public string GetTableName(string actTable)
        {
            string tableName = string.Empty;

            ImportDataTable importTable = FindByTableName(actTable);
            if (importTable != null) tableName = importTable.GetTableName();

            if (string.IsNullOrEmpty(tableName))
                tableName = actTable;

            return tableName;
        }

        /// <summary>
        /// Return the first import table that matches the specified name
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public ImportDataTable FindByTableName(string tableName)
        {
            ImportDataTable importTable = null;

            if (!string.IsNullOrEmpty(tableName) && _dataTables != null)
            {
                ImportDataTable dataTable = null;

                for (int i = 0; i < _dataTables.Count; i++)
                {
                    dataTable = _dataTables[i];

                    // The first match wins, so duplicate table names after it are never found.
                    if (dataTable != null && MesaUtilsBase.StringsAreEqual(tableName, dataTable.TableName))
                    {
                        importTable = dataTable;
                        break;
                    }
                }

                // The user table is checked only after every data table, so a data table with the
                // same name hides it.
                if (importTable == null && HasUserTable && MesaUtilsBase.StringsAreEqual(_userTable.TableName, tableName))
                {
                    importTable = _userTable;
                }
            }

            return importTable;
        }

        /// <summary>
        /// Get the parent-to-child link.
        /// </summary>
        public ImportLink GetLink(string parentTable, string childTable)
        {
            ImportLink link = null;

            if (!string.IsNullOrEmpty(parentTable) && !string.IsNullOrEmpty(childTable) && _linkingTables != null)
            {
                ImportDataTable parent = FindByTableName(parentTable);
                ImportDataTable child = FindByTableName(childTable);

                // Both tables must be known import tables; a link row naming an unknown table
                // gives null.
                if (parent != null && child != null)
                {
                    ImportLinkingTable linkTable = null;
                    ImportLinkingTable table = null;
                    bool reverseLinkColumns = false;

                    for (int i = 0; i < _linkingTables.Count; i++)
                    {
                        table = _linkingTables[i];

                        if (table != null)
                        {
                            // A link row matches in either direction; the first matching row wins,
                            // whichever way round it is.
                            if (MesaUtilsBase.StringsAreEqual(table.Table1, parentTable) && MesaUtilsBase.StringsAreEqual(table.Table2, childTable))
                            {
                                linkTable = table;
                            }
                            else if (MesaUtilsBase.StringsAreEqual(table.Table2, parentTable) && MesaUtilsBase.StringsAreEqual(table.Table1, childTable))
                            {
                                reverseLinkColumns = true;
                                linkTable = table;
                            }

                            if (linkTable != null)
                            {
                                break;
                            }
                        }
                    }

                    if (linkTable != null)
                    {
                        link = new ImportLink();
                        link.Name = linkTable.Name;

                        if (!string.IsNullOrEmpty(linkTable.CBTable))
                        {
                            // A Torlaro linking table takes precedence over the source linking
                            // table name.
                            link.IsTorlaroTable = true;
                            link.LinkingTable = linkTable.CBTable;
                        }
                        else
                        {
                            link.LinkingTable = linkTable.TableName;
                        }

                        link.ParentTable = parent;
                        link.ChildTable = child;

                        //Switch columns if the order of the tables is reversed.
                        if (reverseLinkColumns)
                        {
                            // Column 1 always belongs to Table1, so a reversed match swaps the
                            // columns to keep ParentColumn on the parent.
                            link.ParentColumn = linkTable.PrimaryColumn2;
                            link.ChildColumn = linkTable.PrimaryColumn1;
                        }
                        else
                        {
                            link.ParentColumn = linkTable.PrimaryColumn1;
                            link.ChildColumn = linkTable.PrimaryColumn2;
                        }

                        //Get the primary tables for linking.
                        link.PrimaryLinkParentToChild = GetPrimaryTable(link.ParentTable.TableName, link.ChildTable.TableName);
                        // Both directions are looked up, because PrimaryTables entries are
                        // directional and only one may exist.
                        link.PrimaryLinkChildToParent = GetPrimaryTable(link.ChildTable.TableName, link.ParentTable.TableName);
                    }
                }
            }

            return link;
        }

        /// <summary>
        /// Find the name of the primary table to use when linking the two tables.
        /// </summary>
        private ImportLinkingTable GetPrimaryTable(string parentTable, string childTable)
        {
            ImportLinkingTable table = null;

            // Unlike GetLink, this matching is one-way: Table1 must be the parent and Table2 the
            // child.
            if (!string.IsNullOrEmpty(parentTable) && !string.IsNullOrEmpty(childTable) && _primaryTables != null && _primaryTables.Count > 0)
            {
                ImportLinkingTable primaryTable = null;

                for (int i = 0; i < _primaryTables.Count; i++)
                {
                    primaryTable = _primaryTables[i];

                    if (primaryTable != null)
                    {
                        if (MesaUtilsBase.StringsAreEqual(primaryTable.Table1, parentTable) && MesaUtilsBase.StringsAreEqual(primaryTable.Table2, childTable))
                        {
                            table = primaryTable;
                            break;
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Get all links between the parent table and the tables that are the parent itself or not in the main table collection.
        /// </summary>
        public List<ImportLink> GetSecondaryLinks(string parentTable)
        {
            // Returns null, not an empty list, when nothing links; callers must check for null.
            List<ImportLink> links = null;

            ImportDataTable parent = FindByTableName(parentTable);

            if (parent != null)
            {
                ImportDataTable child;
                ImportLink linkInfo = null;

                for (int j = 0; j < _dataTables.Count; j++)
                {
                    child = _dataTables[j];

                    //Child is either the parent itself or not a main table
                    if (child.Id == parent.Id || !_mainTables.Contains(child.Id))
                    {
                        linkInfo = GetLink(parentTable, child.TableName);

                        if (linkInfo != null)
                        {
                            if (links == null)
                                links = new List<ImportLink>();

                            links.Add(linkInfo);
                        }
                    }
                }
            }

            return links;
        }

        /// <summary>
        /// Determines if the specified table is part of the main table collection.
        /// </summary>
        public bool IsMainTable(ImportDataTable table)
        {
            if (table == null)
                return false;
            else
                return IsMainTable(table.Id);
        }

        private bool IsMainTable(int tableId)
        {
            return _mainTables != null && _mainTables.Contains(tableId);
        }

        /// <summary>
        /// Gets the list of main tables that are linked to the specified table.
        /// </summary>
        /// <param name="tableName">The specified import table name.</param>
        public List<ImportDataTable> GetLinkedList(string tableName)
        {
            List<ImportDataTable> list = null;

            ImportDataTable parent = FindByTableName(tableName);

            if (parent != null)
            {
                ImportDataTable child;
                ImportLink linkInfo = null;

                for (int j = 0; j < _dataTables.Count; j++)
                {
                    child = _dataTables[j];

                    // The table itself is skipped, and only main tables are listed; returns null
                    // when none link.
                    if (child.Id != parent.Id && IsMainTable(child.Id))
                    {
                        linkInfo = GetLink(tableName, child.TableName);

                        if (linkInfo != null)
                        {
                            if (list == null)
                                list = new List<ImportDataTable>();

                            list.Add(child);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Gets a list of tables from the main table collection.
        /// </summary>
        public List<ImportDataTable> GetMainTables()
        {
            // Returns null rather than an empty list when no main tables exist; tables keep their
            // DataTables order.
            List<ImportDataTable> tableList = null;

            if (_dataTables != null)
            {
                ImportDataTable importTable = null;

                for (int i = 0; i < _dataTables.Count; i++)
                {
                    importTable = _dataTables[i];

                    if (IsMainTable(importTable))
                    {
                        if (tableList == null)
                            tableList = new List<ImportDataTable>();

                        tableList.Add(importTable);
                    }
                }
            }

            return tableList;
        }

        /// <summary>
        /// Returns the main data table whose default type matches the specified object type, or the first main table otherwise unless defaultOnly is set.
        /// </summary>
        public ImportDataTable GetDataTable(int objectType, bool defaultOnly)
        {
            ImportDataTable dataTable = null;

            // The null from GetMainTables becomes an empty list, so the loops below need no check.
            List<ImportDataTable> dataTables = GetMainTables() ?? new List<ImportDataTable>();

            ImportDataTable table = null;

            //Match on the default VC object type
            for (int i = 0; i < dataTables.Count; i++)
            {
                table = dataTables[i];

                // A match on the default type is always tried first.
                if (table.DefaultTorlaroType == objectType)
                {
                    dataTable = table;
                    break;
                }
            }

            //If the table wasn't found by the previous methods, just use the first table
            if (!defaultOnly && dataTable == null && dataTables.Count > 0)
            {
                // Falls back to the first main table unless defaultOnly is set; otherwise returns
                // null when there is no match.
                dataTable = dataTables[0];
            }

            return dataTable;
        }

        #endregion
    }
}
