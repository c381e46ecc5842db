/*
 * Builds and runs T-SQL batches over the import staging tables. They fill default column values,
 * set contact ids on user-contact rows, insert object-to-object, user and lookup rows, and remove
 * orphaned dependent objects. Every statement goes through _loggedInUser.mesaDAL.RunWork, and
 * table names come from StagingTable, _importDataTables and _databaseName. LinkAllObjects runs
 * LinkObjects for each mapped link, then LinkUsers, then CleanLinksTable, which itself calls
 * SetActivityUsers before removing reversed duplicate links. ReportProgress returns a flag that,
 * when true, ends the current step, and HasBeenCancelled is checked before the heavier statements.
 */
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

#pragma warning disable SA1512 // Single-line comments should not be followed by blank line
namespace Torlaro
{
    using Mesa;
    internal partial class CBImporter : IDisposable
    {
        #region Methods

        /// <summary>
        /// Writes val into every NULL cell of one column in the staging copy of tableName, as a
        /// single parameterized UPDATE; the size argument is not passed on, and MakeInParam gets 0
        /// for it.
        /// </summary>
        private void SetDefaultField(string tableName, string columnName, SqlDbType sqlType, int size, object val)
        {
            string stagingTableName = StagingTable.GetStagingTable(tableName, true);

            // A null or DBNull default runs nothing, since writing NULL over NULL cells would
            // change no row.
            if (val != null && val != DBNull.Value)
            {
                StringBuilder SQL = new StringBuilder();
                SQL.AppendFormat(" UPDATE {0} ", stagingTableName);
                SQL.AppendFormat(" SET {0} = @val ", columnName);
                // Only empty cells take the default, so imported values stay. Example: a column
                // holding 'A', NULL, NULL with val 'X' ends as 'A', 'X', 'X'.
                SQL.AppendFormat(" WHERE {0} IS NULL ", columnName);
                _loggedInUser.mesaDAL.RunWork(
                    SQL.ToString(),
                    _importTimeOut,
                    MesaDAL.MakeInParam("@val", sqlType, 0, val));
            }
        }

        /// <summary>
        /// Looks only when the import has a user table, then visits each data table whose
        /// DefaultTorlaroType is 4 and sets contacts through the link from the user table to it; a
        /// table with no such link is skipped.
        /// </summary>
        private void SetUserContacts()
        {
            //set the userid of the contact to the appropriate user
            if (_importDataTables.HasUserTable)
            {
                ImportDataTable ctTable = null;
                ImportLink ctLink = null;
                for (int inx = 0; inx < _importDataTables.DataTables.Count; inx++)
                {
                    ctTable = (ImportDataTable)_importDataTables.DataTables[inx];
                    if (ctTable.DefaultTorlaroType == 4)
                    {
                        // The user table is passed first, so it is the link's parent and the data
                        // table its child, matching the "UD" and "C" labels used later.
                        ctLink = _importDataTables.GetLink(((ImportDataTable)_importDataTables.UserTable).TableName, ctTable.TableName);
                        if (ctLink != null)
                        {
                            SetUserContacts(ctLink, _importDataTables.UserTable, ctTable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the update once for each mapped import object of type 4 built from contactTable, so
        /// a table mapped to several such objects gets several passes; any null argument makes this
        /// a no-op.
        /// </summary>
        private void SetUserContacts(ImportLink userContactLink, ImportUserTable userTable, ImportDataTable contactTable)
        {
            if (userContactLink != null && userTable != null && contactTable != null)
            {
                ImportObjectNew ctObject = null;
                for (int inx = 0; inx < _mappingObject.ImportObjects.Count; inx++)
                {
                    ctObject = _mappingObject.ImportObjects[inx];
                    if (ctObject.ObjectType == 4 && MesaUtilsBase.StringsAreEqual(ctObject.TableName, contactTable.TableName))
                    {
                        // Each pass fills only rows still lacking a contactid, so the first object
                        // number that matches a user row keeps it.
                        SetUserContacts(userContactLink, userTable, contactTable, ctObject.ObjectNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Fills US.contactid in the user-contacts staging table. Each row goes to its user data
        /// row by recordid, then through the link to the contact data row labelled C, then to the
        /// object-extension row of that contact record with the given object number. Only rows
        /// where both sqlid and contactid are NULL are changed. Any failure is rethrown as
        /// ImportException carrying only the message.
        /// </summary>
        private void SetUserContacts(ImportLink userContactLink, ImportUserTable userTable, ImportDataTable contactTable, int contactObjectNumber)
        {
            try
            {
                if (userContactLink != null && userTable != null && contactTable != null && contactObjectNumber >= 0)
                {
                    string STAGINGUSERCONTACTS = StagingTable.GetStagingTable(ImportStagingTables.USERCONTACTS);
                    string USERTABLENAME = userTable.GetTableName(_databaseName);
                    string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTEXTS);
                    StringBuilder SQL = new StringBuilder();
                    SQL.AppendFormat("UPDATE US ");
                    SQL.AppendFormat("SET US.contactid = E.objectid ");
                    SQL.AppendFormat("FROM {0} US ", STAGINGUSERCONTACTS);
                    SQL.AppendFormat("INNER JOIN {0} UD ", USERTABLENAME);
                    SQL.AppendFormat("ON UD.recordid = US.recordid ");
                    // With labels "UD" and "C" the fragment always leaves the child table
                    // reachable as C, whichever way the link is stored, and the next join relies
                    // on that alias.
                    SQL.Append(BuildJoinString(userContactLink, true, false, "UD", "C"));
                    SQL.AppendFormat("INNER JOIN {0} E ", STAGINGOBJECTS);
                    SQL.AppendFormat("ON E.recordid = C.recordid ");
                    SQL.AppendFormat("WHERE US.sqlid IS NULL AND US.contactid IS NULL ");
                    SQL.AppendFormat("AND E.objectnumber = @objectnumber ");

                    // Cancelling here returns without running the update and without raising an
                    // error.
                    if (HasBeenCancelled()) { return; }
                    _loggedInUser.mesaDAL.RunWork(
                        SQL.ToString(),
                        _importTimeOut,
                        MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, contactObjectNumber));
                }
            }
            catch (Exception ex)
            {
                throw new ImportException(ex.Message);
            }
        }

        /// <summary>
        /// With no labels, every table and column in the fragment is written by its full
        /// database-qualified name.
        /// </summary>
        private string BuildJoinString(ImportLink link, bool innerJoin, bool buildFromStatement)
        {
            return this.BuildJoinString(link, innerJoin, buildFromStatement, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns JOIN clauses that lead from the link's parent table to its child table through
        /// its linking table, or an empty string for a null link. A linking table that is really
        /// the parent or child table itself saves one hop. Otherwise two joins are emitted: parent
        /// key to linking.ParentColumn, then linking.ChildColumn to child key. innerJoin picks
        /// INNER or LEFT OUTER for both hops.
        /// </summary>
        private string BuildJoinString(ImportLink link, bool innerJoin, bool buildFromStatement, string parentTableLabel, string childTableLabel)
        {
            StringBuilder SQL = new StringBuilder();

            if (link != null)
            {
                string parentTableNoDb = link.ParentTable.GetTableName();
                string linkingTableNoDb = this._importDataTables.GetTableName(link.LinkingTable);
                string childTableNoDb = link.ChildTable.GetTableName();
                string parentTable = link.ParentTable.GetTableName(this._databaseName);
                string linkTable = ImportTables.GetFullTableName(_databaseName, linkingTableNoDb);
                string childTable = link.ChildTable.GetTableName(this._databaseName);
                // The linking table counts as the parent only when the names match and
                // ParentColumn is the parent's primary column; the child test is the same on the
                // child side.
                bool linkingParentTable = MesaUtilsBase.StringsAreEqual(parentTableNoDb, linkingTableNoDb) && MesaUtilsBase.StringsAreEqual(link.ParentColumn, link.ParentTable.PrimaryColumn);
                bool linkingChildTable = MesaUtilsBase.StringsAreEqual(childTableNoDb, linkingTableNoDb) && MesaUtilsBase.StringsAreEqual(link.ChildColumn, link.ChildTable.PrimaryColumn);
                string linkingTableLabel = string.Empty;

                // The linking table borrows that side's label. Example: parent Users (key id),
                // child Contacts (key cid), linking table Contacts, ParentColumn userid,
                // ChildColumn cid, labels UD and C. The result is only "INNER JOIN <Contacts> AS
                // [C] ON UD.id = C.userid".
                if (linkingParentTable)
                {
                    linkingTableLabel = parentTableLabel;
                }
                else if (linkingChildTable)
                {
                    linkingTableLabel = childTableLabel;
                }

                // Both callers here pass false and write their own FROM before this fragment.
                if (buildFromStatement)
                {
                    SQL.AppendFormat("FROM {0} ", parentTable);

                    if (!string.IsNullOrEmpty(parentTableLabel))
                    {
                        SQL.AppendFormat(" AS [{0}] ", parentTableLabel);
                    }
                }

                if (!linkingParentTable)
                {
                    string parentTableCol = string.Empty;

                    // An unlabelled parent is named through GetPrimaryColumnName with the
                    // database; a labelled one uses label.PrimaryColumn.
                    if (string.IsNullOrEmpty(parentTableLabel))
                    {
                        parentTableCol = link.ParentTable.GetPrimaryColumnName(this._databaseName);
                    }
                    else
                    {
                        parentTableCol = string.Format("{0}.{1}", parentTableLabel, link.ParentTable.PrimaryColumn);
                    }

                    string linkingTableCol = string.Empty;

                    // A linking table that is neither end keeps no label and is joined by its full
                    // name, so its columns must be fully qualified too.
                    if (string.IsNullOrEmpty(linkingTableLabel))
                    {
                        linkingTableCol = ImportTables.GetFullColumnName(_databaseName, linkingTableNoDb, link.ParentColumn);
                    }
                    else
                    {
                        linkingTableCol = string.Format("{0}.{1}", linkingTableLabel, link.ParentColumn);
                    }

                    if (innerJoin)
                    {
                        SQL.AppendFormat("INNER JOIN ");
                    }
                    else
                    {
                        SQL.AppendFormat("LEFT OUTER JOIN ");
                    }

                    SQL.AppendFormat("{0} ", linkTable);

                    if (!string.IsNullOrEmpty(linkingTableLabel))
                    {
                        SQL.AppendFormat(" AS [{0}] ", linkingTableLabel);
                    }

                    // The parent's primary key matches the linking table's ParentColumn.
                    SQL.AppendFormat("ON {0} = {1} ", parentTableCol, linkingTableCol);
                }

                // Skipped when the linking table is the child, as the first hop already brought in
                // the child rows under the child label.
                if (!linkingChildTable)
                {
                    string linkingTableCol = string.Empty;

                    if (string.IsNullOrEmpty(linkingTableLabel))
                    {
                        linkingTableCol = ImportTables.GetFullColumnName(_databaseName, linkingTableNoDb, link.ChildColumn);
                    }
                    else
                    {
                        linkingTableCol = string.Format("{0}.{1}", linkingTableLabel, link.ChildColumn);
                    }

                    string childTableCol = string.Empty;

                    if (string.IsNullOrEmpty(childTableLabel))
                    {
                        childTableCol = link.ChildTable.GetPrimaryColumnName(this._databaseName);
                    }
                    else
                    {
                        childTableCol = string.Format("{0}.{1}", childTableLabel, link.ChildTable.PrimaryColumn);
                    }

                    if (innerJoin)
                    {
                        SQL.AppendFormat("INNER JOIN ");
                    }
                    else
                    {
                        SQL.AppendFormat("LEFT OUTER JOIN ");
                    }

                    SQL.AppendFormat("{0} ", childTable);

                    if (!string.IsNullOrEmpty(childTableLabel))
                    {
                        SQL.AppendFormat(" AS [{0}] ", childTableLabel);
                    }

                    // The linking table's ChildColumn matches the child's primary key.
                    SQL.AppendFormat("ON {0} = {1} ", linkingTableCol, childTableCol);
                }
            }

            return SQL.ToString();
        }

        /// <summary>
        /// Progress step for object links. The step's Interval is shared evenly by all mapped
        /// links, e.g. Interval 12 over 4 links gives 3 per link. Links where either object type is
        /// listed in SINGLELINKTABLES are skipped and add no progress. A stop during the loop
        /// returns before user links and cleanup run.
        /// </summary>
        private void LinkAllObjects()
        {
            if (ReportProgress("Linking Items Together")) { return; }

            if (_mappingObject.ObjectLinks.Count > 0)
            {
                ObjectLinkNew link = null;
                double currentInterval = this.Interval / _mappingObject.ObjectLinks.Count;

                for (int inx = 0; inx < _mappingObject.ObjectLinks.Count; inx++)
                {
                    link = _mappingObject.ObjectLinks[inx];
                    if (Array.IndexOf(SINGLELINKTABLES, link.Object1.ObjectType) < 0 && Array.IndexOf(SINGLELINKTABLES, link.Object2.ObjectType) < 0)
                    {
                        LinkObjects(link);
                        if (ReportProgress(currentInterval))
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                // With no mapped links the whole interval is reported at once so the bar still
                // advances.
                ReportProgress(this.Interval);
            }

            // User links are added after object links so that CleanLinksTable, which runs last,
            // also covers them.
            LinkUsers();

            if (HasBeenCancelled()) { return; }
            //clean up links
            CleanLinksTable();
        }

        /// <summary>
        /// Inserts one row into the links staging table for each pair of object rows, Object1
        /// against Object2, that are tied together. A data link ties rows from different tables,
        /// and the same source record ties rows in the other cases. Failures are rethrown as
        /// ImportException with the message only.
        /// </summary>
        private void LinkObjects(ObjectLinkNew link)
        {
            try
            {
                ImportLink iLink = null;

                if (!string.IsNullOrEmpty(link.Object1.TableName) && !string.IsNullOrEmpty(link.Object2.TableName) && _importDataTables.DataTables.Count > 0)
                {
                    //not the same record or the same table - in certain circumstances, like a one-to-many relationship or linking a folder to a folder that is an item,
                    //you can have linked objects to the same table
                    if (!MesaUtilsBase.StringsAreEqual(link.Object1.TableName, link.Object2.TableName) || link.Object1.ObjectNumber == link.Object2.ObjectNumber)
                    {
                        // A null link means the two tables are not related in the import data, so
                        // no rows are inserted for this pair.
                        iLink = _importDataTables.GetLink(link.Object1.TableName, link.Object2.TableName);

                        if (iLink == null)
                        {
                            return;
                        }
                    }
                }
                // Reaching here with iLink still null means both objects come from one table but
                // with different object numbers, or a table name was empty, so rows are paired by
                // shared recordid.
                string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTEXTS);
                string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
                StringBuilder SQL = new StringBuilder();
                SQL.AppendFormat("INSERT INTO {0} ", STAGINGLINKS);
                SQL.AppendFormat("(objectid1, objectid2, type1, type2) ");
                SQL.AppendFormat("SELECT O1.objectid, O2.objectid, @objectType1, @objectType2 ");
                SQL.AppendFormat("FROM {0} AS [O1] ", STAGINGOBJECTS);

                // Path: O1 to its data row D1 by recordid, D1 to D2 in Object2's table by one of
                // three key shapes, then D2 to its object row O2 by recordid.
                if (iLink != null)
                {
                    string dataTable = _importDataTables.GetTableName(_databaseName, link.Object1.TableName);
                    SQL.AppendFormat("INNER JOIN {0} AS [D1] ", dataTable);
                    SQL.AppendFormat("ON O1.recordid = D1.recordid ");

                    dataTable = _importDataTables.GetTableName(_databaseName, link.Object2.TableName);

                    // The linking table is the child and ChildColumn is its key, so the foreign
                    // key named ParentColumn sits in D2 and points at D1's primary key, e.g.
                    // D2.userid = D1.id.
                    if (MesaUtilsBase.StringsAreEqual(iLink.ChildTable.TableName, iLink.LinkingTable) && MesaUtilsBase.StringsAreEqual(iLink.ChildTable.PrimaryColumn, iLink.ChildColumn))
                    {
                        SQL.AppendFormat(" INNER JOIN {0} D2 ", dataTable);
                        SQL.AppendFormat(" ON D2.{0} = D1.{1} ", iLink.ParentColumn, iLink.ParentTable.PrimaryColumn);
                    }
                    else if (MesaUtilsBase.StringsAreEqual(iLink.ParentTable.TableName, iLink.LinkingTable) && MesaUtilsBase.StringsAreEqual(iLink.ParentTable.PrimaryColumn, iLink.ParentColumn))
                    {
                        SQL.AppendFormat(" INNER JOIN {0} D2 ", dataTable);
                        SQL.AppendFormat(" ON D2.{0} = D1.{1} ", iLink.ChildTable.PrimaryColumn, iLink.ChildColumn);
                    }
                    else
                    {
                        // A separate linking table is joined unaliased, so its columns are
                        // qualified with its full name.
                        string linkingTable = _importDataTables.GetTableName(_databaseName, iLink.LinkingTable);
                        SQL.AppendFormat(" INNER JOIN {0} ", linkingTable);
                        SQL.AppendFormat(" ON D1.{0} = {1}.{2} ", iLink.ParentTable.PrimaryColumn, linkingTable, iLink.ParentColumn);
                        SQL.AppendFormat(" INNER JOIN {0} D2 ", dataTable);
                        SQL.AppendFormat(" ON D2.{0} = {1}.{2} ", iLink.ChildTable.PrimaryColumn, linkingTable, iLink.ChildColumn);
                    }

                    SQL.AppendFormat("INNER JOIN {0} AS [O2] ", STAGINGOBJECTS);
                    SQL.AppendFormat("ON O2.recordid = D2.recordid ");
                }
                else
                {
                    SQL.AppendFormat("INNER JOIN {0} AS [O2] ", STAGINGOBJECTS);
                    SQL.AppendFormat("ON O1.recordid = O2.recordid ");
                }

                SQL.AppendFormat("WHERE O1.objectnumber = @objectNumber1 ");
                SQL.AppendFormat("AND O2.objectnumber = @objectNumber2 ");
                // Keeps an object from being linked to itself, which can happen when both objects
                // share a table or record.
                SQL.AppendFormat("AND O1.objectid <> O2.objectid ");

                // For pre-merged objects only the main record's row counts, and objects carrying
                // Guid.Empty as their id are left out on both sides.
                if (link.Object1.usesPreMerge)
                {
                    SQL.AppendFormat("AND O1.recordid = O1.mainrecordid ");
                    SQL.AppendFormat("AND O1.objectid <> '{0}' ", Guid.Empty.ToString());
                    SQL.AppendFormat("AND O2.objectid <> '{0}' ", Guid.Empty.ToString());
                }

                if (HasBeenCancelled()) { return; }
                // The object types are written as literal values into type1 and type2 of every
                // inserted row.
                _loggedInUser.mesaDAL.RunWork(
                    SQL.ToString(),
                    _importTimeOut,
                    MesaDAL.MakeInParam("@objectNumber1", SqlDbType.Int, 0, link.Object1.ObjectNumber),
                    MesaDAL.MakeInParam("@objectType1", SqlDbType.Int, 0, link.Object1.ObjectType),
                    MesaDAL.MakeInParam("@objectNumber2", SqlDbType.Int, 0, link.Object2.ObjectNumber),
                    MesaDAL.MakeInParam("@objectType2", SqlDbType.Int, 0, link.Object2.ObjectType));
            }
            catch (Exception ex)
            {
                throw new ImportException(ex.Message);
            }
        }

        /// <summary>
        /// For each field mapping whose schema lookup type is 1, loads the schema item and adds
        /// user links when bit 2 of its LookupOptions is set. For example, options 3 pass and
        /// options 4 do not. Cancellation is checked after each such mapping, not inside the
        /// insert.
        /// </summary>
        private void LinkUsers()
        {
            foreach (ImportObjectNew curObject in _mappingObject.ImportObjects)
            {
                if (curObject.FieldMappings.Count > 0)
                {
                    foreach (FieldMap fieldMap in curObject.FieldMappings)
                    {
                        if (MesaSchema.Instance.ItemGetLookupType(fieldMap.ObjectType, fieldMap.FieldType) == 1)
                        {
                            SchemaItem schemaItemInfo = DataDictionary.ItemGet(_loggedInUser.mesaDAL, fieldMap.ObjectType, fieldMap.FieldType);
                            if (schemaItemInfo != null && (schemaItemInfo.LookupOptions & 2) > 0)
                            {
                                LinkUsers(curObject, fieldMap);
                            }

                            if (HasBeenCancelled()) { return; }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links each object row of curObject to the user whose username equals the mapped source
        /// column of its data row. The object goes on side 1 with its own type, and the user goes
        /// on side 2 with type 1. CROSS APPLY works like an inner join, so rows whose value matches
        /// no username add nothing.
        /// </summary>
        private void LinkUsers(ImportObjectNew curObject, FieldMap fieldMap)
        {
            StringBuilder SQL = new StringBuilder();
            string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTEXTS);
            string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
            string STAGINGUSERCONTACTS = StagingTable.GetStagingTable(ImportStagingTables.USERCONTACTS);
            string usernameColumn = _importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
            string dataTable = _importDataTables.GetTableName(_databaseName, curObject.TableName);

            SQL.AppendFormat(" INSERT INTO {0} ", STAGINGLINKS);
            SQL.AppendFormat(" (objectid1, type1, objectid2, type2) ");
            SQL.AppendFormat(" SELECT O.objectid, @objectType, U.userid, 1 ");
            SQL.AppendFormat(" FROM {0} O ", STAGINGOBJECTS);
            // The data table is joined unaliased, and the username column is referenced by the
            // name GetColumnName returns for this database.
            SQL.AppendFormat(" INNER JOIN {0} on {0}.recordid = O.recordid ", dataTable);
            // TOP 1 keeps repeated usernames in the user-contacts table from inserting more than
            // one link per object row.
            SQL.AppendFormat(" CROSS APPLY ( SELECT TOP 1 username, userid FROM {0} WHERE username = {1} ", STAGINGUSERCONTACTS, usernameColumn);
            SQL.AppendFormat(" ) U ");
            SQL.AppendFormat(" WHERE O.objectnumber = @objectNumber ");

            SqlParameter[] sqlParams = new SqlParameter[] {
                MesaDAL.MakeInParam("@objectNumber", curObject.ObjectNumber),
                MesaDAL.MakeInParam("@objectType", curObject.ObjectType)
            };

            _loggedInUser.mesaDAL.RunWork(SQL.ToString(), 0, sqlParams);
        }

        /// <summary>
        /// SetActivityUsers runs first so the links it rewrites or adds are also checked for
        /// duplicates. For any pair stored both ways, the row whose objectid1 is greater is
        /// deleted. Example: rows (x, y) and (y, x) with x &lt; y leave only (x, y). Rows repeated
        /// in the same direction and rows linking an id to itself stay.
        /// </summary>
        private void CleanLinksTable()
        {
            //ok - transfer user links
            SetActivityUsers();
            string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
            StringBuilder SQL = new StringBuilder();
            SQL.AppendFormat("DELETE L1 ");
            SQL.AppendFormat("FROM {0} L1 ", STAGINGLINKS);
            SQL.AppendFormat("INNER JOIN {0} L2 ", STAGINGLINKS);
            SQL.AppendFormat("ON L1.objectid1 = L2.objectid2 ");
            SQL.AppendFormat("AND L1.objectid2 = L2.objectid1 ");
            SQL.AppendFormat("WHERE L1.objectid1 > L1.objectid2 ");
            _loggedInUser.mesaDAL.RunWork(SQL.ToString(), _importTimeOut);
        }

        /// <summary>
        /// Progress step for lookup fields. Each import object gets Interval divided by the object
        /// count, and that slice is split across its mappings. Example: Interval 12 with 3 objects
        /// gives 4 each, so an object with 4 mappings reports 1 per mapping whether or not the
        /// mapping is processed.
        /// </summary>
        private void SetLookups()
        {
            if (ReportProgress("Setting Lookup Fields")) { return; }
            double progressInterval = Interval / _mappingObject.ImportObjects.Count;
            double currentInterval = 0;
            FieldMap fieldMap = null;

            foreach (ImportObjectNew curObject in _mappingObject.ImportObjects)
            {
                if (curObject.FieldMappings.Count > 0)
                {
                    currentInterval = progressInterval / curObject.FieldMappings.Count;

                    for (int inx = 0; inx < curObject.FieldMappings.Count; inx++)
                    {
                        fieldMap = curObject.FieldMappings[inx];
                        bool isUserField = MesaSchema.Instance.ItemGetLookupType(fieldMap.ObjectType, fieldMap.FieldType) == 1;
                        // Only valid, lookup-flagged mappings proceed, and then only when the
                        // source is a static string (read as an object number) or the field is a
                        // user lookup.
                        if (FieldMap.ValidSourceField(fieldMap) && fieldMap.IsLookup && (fieldMap.SourceField.IsStaticString || isUserField))
                        {
                            if (ReportProgress(string.Format("Setting {0} on {1}", fieldMap.DisplayName, curObject.DefaultName)))
                            {
                                return;
                            }

                            SetLookupValue(curObject, fieldMap);
                        }

                        if (ReportProgress(currentInterval))
                        {
                            return;
                        }
                    }
                }
                else if (ReportProgress(progressInterval))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Inserts lookup rows (parentid, objectid, itemtype) into the lookups staging table in one
        /// of two ways. For a user lookup (type 1), each object row is paired with the userid whose
        /// username matches its source column. Otherwise the static source text is parsed as
        /// another object number, with -1 as the fallback. Each object row is then paired with that
        /// object's row from the same record.
        /// </summary>
        private void SetLookupValue(ImportObjectNew curObject, FieldMap fieldMap)
        {
            StringBuilder SQL = new StringBuilder();
            string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTEXTS);
            string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
            string STAGINGLOOKUPS = StagingTable.GetStagingTable(ImportStagingTables.LOOKUPS);
            string STAGINGUSERCONTACTS = StagingTable.GetStagingTable(ImportStagingTables.USERCONTACTS);
            int I_OBJECTNUMBER = curObject.ObjectNumber;
            int I_ITEMTYPE = fieldMap.FieldType;
            int I_LOOKUPOBJNUMBER = MesaUtilsBase.ParseInteger(fieldMap.SourceField.Field, -1);
            int schemaLookupType = MesaSchema.Instance.ItemGetLookupType(fieldMap.ObjectType, fieldMap.FieldType);

            // A user lookup needs a positive field type and a non-negative object number; the
            // parsed source number is not used in the statement.
            if (I_ITEMTYPE > 0 && I_OBJECTNUMBER >= 0 && schemaLookupType == 1)
            {
                string usernameColumn = _importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
                string dataTable = _importDataTables.GetTableName(_databaseName, curObject.TableName);

                SQL.AppendFormat(" INSERT INTO {0} ", STAGINGLOOKUPS);
                SQL.AppendFormat(" (parentid, objectid, itemtype) ");
                SQL.AppendFormat(" SELECT O.objectid, U.userid, @fieldType ");
                SQL.AppendFormat(" FROM {0} O ", STAGINGOBJECTS);
                SQL.AppendFormat(" INNER JOIN {0} on {0}.recordid = O.recordid ", dataTable);
                SQL.AppendFormat(" CROSS APPLY ( SELECT TOP 1 username, userid FROM {0} WHERE username = {1} ", STAGINGUSERCONTACTS, usernameColumn);
                SQL.AppendFormat(" ) U ");
                SQL.AppendFormat(" WHERE O.objectnumber = @objectNumber ");

                // Pre-merged objects keep only main-record rows, and neither the object id nor the
                // user id may be Guid.Empty.
                if (curObject.usesPreMerge)
                {
                    SQL.AppendFormat(" AND O.[recordid] = O.[mainrecordid] ");
                    SQL.AppendFormat(" AND O.objectid <> '{0}' ", Guid.Empty.ToString());
                    SQL.AppendFormat(" AND U.userid <> '{0}' ", Guid.Empty.ToString());
                }

                SqlParameter[] sqlParams = new SqlParameter[] {
                    MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, I_ITEMTYPE),
                    MesaDAL.MakeInParam("@objectNumber", SqlDbType.Int, 0, I_OBJECTNUMBER),
                    MesaDAL.MakeInParam("@lookupObjNumber", SqlDbType.Int, 0, I_LOOKUPOBJNUMBER)
                };

                _loggedInUser.mesaDAL.RunWork(SQL.ToString(), 0, sqlParams);
            }
            else if (I_ITEMTYPE > 0 && I_OBJECTNUMBER >= 0 && I_LOOKUPOBJNUMBER >= 0 && I_OBJECTNUMBER != I_LOOKUPOBJNUMBER)
            {
                SQL.AppendFormat(" INSERT INTO {0} ", STAGINGLOOKUPS);
                SQL.AppendFormat(" (parentid, objectid, itemtype) ");
                SQL.AppendFormat(" SELECT O.objectid, F.objectid, @fieldType  ");
                SQL.AppendFormat(" FROM {0} O ", STAGINGOBJECTS);
                SQL.AppendFormat(" INNER JOIN {0} F ", STAGINGOBJECTS);
                SQL.AppendFormat(" ON O.[recordid] = F.[recordid] ");
                SQL.AppendFormat(" WHERE O.objectnumber = @objectNumber ");
                SQL.AppendFormat(" AND F.objectnumber = @lookupObjNumber ");
                // This branch always limits to main-record rows and drops Guid.Empty ids, whether
                // or not the object is pre-merged.
                SQL.AppendFormat(" AND O.[recordid] = O.[mainrecordid] ");
                SQL.AppendFormat(" AND O.objectid <> '{0}' ", Guid.Empty.ToString());
                SQL.AppendFormat(" AND F.objectid <> '{0}' ", Guid.Empty.ToString());

                SqlParameter[] sqlParams = new SqlParameter[] {
                    MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, I_ITEMTYPE),
                    MesaDAL.MakeInParam("@objectNumber", SqlDbType.Int, 0, I_OBJECTNUMBER),
                    MesaDAL.MakeInParam("@lookupObjNumber", SqlDbType.Int, 0, I_LOOKUPOBJNUMBER)
                };
                _loggedInUser.mesaDAL.RunWork(SQL.ToString(), 0, sqlParams);
            }
        }

        /// <summary>
        /// Runs three statements in one batch. First, links of type 4 to type 2 whose type-4 side
        /// is a contact with a user-contact row are rewritten to point at that user, with the type
        /// set to 1. The second statement does the same for the reverse direction. Finally, every
        /// type-2 object in the objects staging table that still has no link to a type-1 entry gets
        /// a link to its creatorid. The updates must come first, or objects already tied to a user
        /// through a contact would also receive a creator link.
        /// </summary>
        private void SetActivityUsers()
        {
            string STAGINGUSERCONTACTS = StagingTable.GetStagingTable(ImportStagingTables.USERCONTACTS);
            string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
            string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTS);
            StringBuilder SQL = new StringBuilder();
            SQL.AppendFormat("UPDATE L ");
            SQL.AppendFormat("SET L.objectid1 = U.userid, L.type1 = {0} ", 1);
            SQL.AppendFormat("FROM {0} U ", STAGINGUSERCONTACTS);
            SQL.AppendFormat("INNER JOIN {0} L ", STAGINGLINKS);
            SQL.AppendFormat("ON U.contactid = L.objectid1 ");
            SQL.AppendFormat("WHERE L.type1 = {0} AND L.type2 = {1} ", 4, 2);

            SQL.AppendFormat("UPDATE L ");
            SQL.AppendFormat("SET L.objectid2 = U.userid, L.type2 = {0} ", 1);
            SQL.AppendFormat("FROM {0} U ", STAGINGUSERCONTACTS);
            SQL.AppendFormat("INNER JOIN {0} L ", STAGINGLINKS);
            SQL.AppendFormat("ON U.contactid = L.objectid2 ");
            SQL.AppendFormat("WHERE L.type2 = {0} AND L.type1 = {1} ", 4, 2);

            SQL.AppendFormat("INSERT INTO {0} ", STAGINGLINKS);
            SQL.AppendFormat("(objectid1, objectid2, type1, type2) ");
            SQL.AppendFormat("SELECT O.objectid, O.creatorid, {0}, {1} ", 2, 1);
            SQL.AppendFormat("FROM {0} O ", STAGINGOBJECTS);
            SQL.AppendFormat("WHERE O.type = {0} ", 2);
            SQL.AppendFormat("AND NOT EXISTS ( ");
            SQL.AppendFormat("SELECT objectid1 ");
            SQL.AppendFormat("FROM {0} L ", STAGINGLINKS);
            SQL.AppendFormat("WHERE (L.objectid1 = O.objectid AND L.type2 = {0}) ", 1);
            SQL.AppendFormat("OR (L.objectid2 = O.objectid AND L.type1 = {0}) ) ", 1);
            _loggedInUser.mesaDAL.RunWork(SQL.ToString(), _importTimeOut);
        }

        /// <summary>
        /// Progress step that deletes dependent objects left without links. It gathers the distinct
        /// object numbers used by any mapped link; for example, links (1, 2) and (2, 3) give "1, 2,
        /// 3". With no mapped links nothing is deleted. Failures are rethrown as ImportException
        /// with the message only.
        /// </summary>
        private void ClearOrphans()
        {
            if (ReportProgress("Clearing Orphan Items")) { return; }

            try
            {
                StringBuilder SQL = new StringBuilder();
                string STAGINGOBJECTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTS);
                string STAGINGOBJECTEXTS = StagingTable.GetStagingTable(ImportStagingTables.OBJECTEXTS);
                string STAGINGCATEG = StagingTable.GetStagingTable(ImportStagingTables.CATEGORIES);
                string STAGINGNOTES = StagingTable.GetStagingTable(ImportStagingTables.NOTES);
                string STAGINGLINKS = StagingTable.GetStagingTable(ImportStagingTables.LINKS);
                ObjectLinkNew link = null;
                // The dictionary only tracks which numbers were already appended, so each appears
                // once in the IN list.
                Dictionary<int, bool> tmpObjNumDict = new Dictionary<int, bool>();
                StringBuilder IN = new StringBuilder();

                for (int inx = 0; inx < _mappingObject.ObjectLinks.Count; inx++)
                {
                    link = _mappingObject.ObjectLinks[inx];

                    if (!tmpObjNumDict.ContainsKey(link.Object1.ObjectNumber))
                    {
                        tmpObjNumDict.Add(link.Object1.ObjectNumber, true);
                        if (IN.Length > 0) { IN.Append(", "); }
                        IN.Append(link.Object1.ObjectNumber);
                    }

                    if (!tmpObjNumDict.ContainsKey(link.Object2.ObjectNumber))
                    {
                        tmpObjNumDict.Add(link.Object2.ObjectNumber, true);
                        if (IN.Length > 0) { IN.Append(", "); }
                        IN.Append(link.Object2.ObjectNumber);
                    }
                }

                if (IN.Length > 0)
                {
                    // Dropping any leftover temp table first lets SELECT INTO run again in the
                    // same session.
                    SQL.AppendFormat("IF OBJECT_ID('tempdb..#DependantImportObjects') IS NOT NULL ");
                    SQL.AppendFormat("DROP TABLE #DependantImportObjects ");
                    // Selects main-record objects whose MesaSysObjects row has dependantobject =
                    // 2, whose object number is in the list, and whose id appears on neither side
                    // of any staged link.
                    SQL.AppendFormat("SELECT O.objectid ");
                    SQL.AppendFormat("INTO #DependantImportObjects ");
                    SQL.AppendFormat("FROM MesaSysObjects M ");
                    SQL.AppendFormat("INNER JOIN {0} O ON O.type = M.id ", STAGINGOBJECTS);
                    SQL.AppendFormat("INNER JOIN {0} E ON E.objectid = O.objectid ", STAGINGOBJECTEXTS);
                    SQL.AppendFormat("  AND E.recordid = E.mainrecordid ");
                    SQL.AppendFormat("WHERE M.dependantobject = 2 ");
                    SQL.AppendFormat("AND E.objectnumber IN ({0}) ", IN);
                    SQL.AppendFormat("AND O.objectid NOT IN (SELECT objectid1 FROM {0}) ", STAGINGLINKS);
                    SQL.AppendFormat("AND O.objectid NOT IN (SELECT objectid2 FROM {0}) ", STAGINGLINKS);
                    // Categories and notes of those objects are deleted before the objects
                    // themselves, then the temp table is dropped.
                    SQL.AppendFormat("DELETE F ");
                    SQL.AppendFormat("FROM #DependantImportObjects T ");
                    SQL.AppendFormat("INNER JOIN {0} F ON F.objectid = T.objectid ", STAGINGCATEG);
                    SQL.AppendFormat("DELETE F ");
                    SQL.AppendFormat("FROM #DependantImportObjects T ");
                    SQL.AppendFormat("INNER JOIN {0} F ON F.objectid = T.objectid ", STAGINGNOTES);
                    SQL.AppendFormat("DELETE O ");
                    SQL.AppendFormat("FROM #DependantImportObjects T ");
                    SQL.AppendFormat("INNER JOIN {0} O ON O.objectid = T.objectid ", STAGINGOBJECTS);
                    SQL.AppendFormat("DROP TABLE #DependantImportObjects ");
                    _loggedInUser.mesaDAL.RunWork(SQL.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new ImportException(ex.Message);
            }

            // The full interval is reported after the step, including when the list was empty.
            ReportProgress(this.Interval);
        }

        #endregion
    }
}
