/*
 * Saves a client's DataSet of changed tables against one object after a modify-rights check,
 * writing item values, lookups, Objects columns and linked child rows through stored procedures
 * and built SQL. SaveObject drives the flow. It walks the fields, bulkfields and lookups tables
 * and applies a time and expense rule that may copy the time amount into the change amount. It
 * then passes Properties and the three linked tables to helpers. Each step appends changed item
 * types to one shared list, which feeds auto-naming and formula processing after every write. Two
 * request handlers answer authorization checks and whether any of a list of email addresses
 * exists.
 */
namespace Torlaro {
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Text;
    
    public partial class TorlaroServerData : System.IDisposable {

        /// <summary>
        /// Applies every recognised table in dsChanges to one object. It returns, through newName,
        /// the name produced by auto-naming, or an empty string when nothing changed, authorization
        /// fails or auto-naming yields none. Order matters: item rows and the time and expense rule
        /// run first, then Objects columns, linked tables and auto-increment fields. Only after all
        /// writes does it stamp modified, rename and run formulas, so those steps see the full set
        /// of changed item types.
        /// </summary>
        private void SaveObject(LoggedInUser loggedInUser, System.Guid objectId, int objectType, System.Data.DataSet dsChanges, out string newName)
        {
            // Type numbers compared with objectType and the parsed item types below;
            // timeExpenseObjectType gates the fee logic, and itemNameItem is added to the change
            // list after a rename.
            const int timeExpenseObjectType = 32;
            const int teTimeAmountItem = 3269;
            const int teChangeAmountItem = 3201;
            const int teFeeTemplateItem = 3230;
            const int itemNameItem = 1026;

            // Set before the guard so the out parameter holds an empty string on every early
            // return.
            newName = string.Empty;

            // An empty id, a null dataset or one with no tables saves nothing, including the
            // billing record at the end.
            if ((objectId != System.Guid.Empty) && (dsChanges != null) && (dsChanges.Tables.Count > 0))
            {
                // Lacking the modify right returns silently: the caller gets no error and newName
                // stays empty.
                if (!IsAuthorized(loggedInUser, objectId, objectType, MesaUtilities.SecurityRights.SECURITY_RIGHTS_MODIFY))
                {
                    return;
                }

                // Collects item types touched by this save for AutoName and
                // ProcessFormulasOnObjectChange; entries may repeat, for example an auto-increment
                // item that was also in the fields table.
                List<FieldChange> updatedFields = new List<FieldChange>();
                System.Data.DataTable updatedTable = null;
                System.Data.DataRow updatedRow = null;
                int itemType = 0;
                object newValue = DBNull.Value;
                bool modifiedSet = false;
                bool changesMade = false;
                // -1 is a sentinel meaning the current table is not one of the three item tables,
                // so the row loop skips it.
                MesaUtilities.ItemCtrlType bulkType = (MesaUtilities.ItemCtrlType)(-1);
                string typeKeyName = string.Empty;
                string valueKeyName = string.Empty;
                // newFeeAmountTotal ends up holding the saved change amount item value and
                // originalFeeAmountTotal the saved time amount item value; each stays 0 when its
                // item is absent from this save.
                decimal newFeeAmountTotal = 0;
                decimal originalFeeAmountTotal = 0;
                // Filled from the saved fee template item or, later, from the stored value;
                // Guid.Empty means no template applies.
                Guid feeTemplateId = Guid.Empty;
                // Holds the id saved in the item whose type equals the EntryBillableLookup server
                // setting. That setting falls back to -1 when it cannot be parsed, and -1 turns
                // all entry billable handling off.
                Guid entryBillableScheme = Guid.Empty;
                // When a time or expense entry's TEFeeTemplate is updated via the matter's T&E tab, we want to make sure that we don't require 
                // the user to expand the T&E area just to be able to save the entry. See MESA5-2993.
                var eBillableLookupKey = MesaUtilities.MesaUtilsBase.ParseInteger(GetServerSetting("EntryBillableLookup"), -1);

                // Tables are processed in dataset order, so when several rows carry the same fee
                // item, the value captured for the fee rule comes from the last one seen.
                for (int i = 0; i < dsChanges.Tables.Count; i++)
                {
                    updatedTable = dsChanges.Tables[i];

                    if (updatedTable.Rows.Count > 0)
                    {
                        // Table names match case-insensitively. Each recognised table names its
                        // type column and value column: fields rows carry type and val, bulkfields
                        // rows carry type and valtext, lookups rows carry itemtype and objectid.
                        // The chosen control type later picks the stored procedure.
                        switch (updatedTable.TableName.ToLower())
                        {
                            case ("fields"):
                                typeKeyName = "type";
                                valueKeyName = "val";
                                bulkType = MesaUtilities.ItemCtrlType.ITEMCTRL_TEXTBOX;
                                break;
                            case ("bulkfields"):
                                typeKeyName = "type";
                                valueKeyName = "valtext";
                                bulkType = MesaUtilities.ItemCtrlType.ITEMCTRL_MLTEXTBOX;
                                break;
                            case ("lookups"):
                                typeKeyName = "itemtype";
                                valueKeyName = "objectid";
                                bulkType = MesaUtilities.ItemCtrlType.ITEMCTRL_LOOKUP;
                                break;
                            default:
                                bulkType = (MesaUtilities.ItemCtrlType)(-1);
                                break;
                        }

                        // Other tables, such as Properties or Addresses, are left for the helpers
                        // called after this loop.
                        if (bulkType != ((MesaUtilities.ItemCtrlType)(-1)))
                        {
                            for (int i2 = 0; i2 < updatedTable.Rows.Count; i2++)
                            {
                                updatedRow = updatedTable.Rows[i2];

                                // A deleted DataRow only exposes its Original version, so the item
                                // type is read from there and the value is saved as DBNull.
                                if (updatedRow.RowState == System.Data.DataRowState.Deleted)
                                {
                                    itemType = MesaUtilities.MesaUtilsBase.ParseInteger(updatedRow[typeKeyName, System.Data.DataRowVersion.Original], 0);
                                    newValue = System.DBNull.Value;
                                }
                                else
                                {
                                    // An unparseable type becomes 0, which SaveItemValue and
                                    // SaveLookupValue ignore because they require an item type
                                    // above 0; the row is still counted as a change.
                                    itemType = MesaUtilities.MesaUtilsBase.ParseInteger(updatedRow[typeKeyName], 0);
                                    newValue = updatedRow[valueKeyName];
                                }

                                // Lookup rows store a related object id; text and multiline rows
                                // store a plain value.
                                if (bulkType == MesaUtilities.ItemCtrlType.ITEMCTRL_LOOKUP)
                                {
                                    SaveLookupValue(loggedInUser, objectId, objectType, itemType, newValue);
                                }
                                else
                                {
                                    SaveItemValue(loggedInUser, objectId, objectType, itemType, bulkType, newValue);
                                }

                                // Captures the time amount, change amount, fee template and entry
                                // billable values as they are saved, for the rule applied after
                                // the loop.
                                if (objectType == timeExpenseObjectType)
                                {
                                    // save the new time and change rows
                                    if (itemType == teTimeAmountItem)
                                    {
                                        originalFeeAmountTotal = MesaUtilities.MesaUtilsBase.ParseDecimal(newValue, 0);
                                    }
                                    else if (itemType == teChangeAmountItem)
                                    {
                                        newFeeAmountTotal = MesaUtilities.MesaUtilsBase.ParseDecimal(newValue, 0);
                                    }
                                    else if (itemType == teFeeTemplateItem)
                                    {
                                        feeTemplateId = MesaUtilities.MesaUtilsBase.ParseGuid(newValue);
                                    }
                                    else if (eBillableLookupKey != -1 && itemType == eBillableLookupKey)
                                    {
                                        entryBillableScheme = MesaUtilities.MesaUtilsBase.ParseGuid(newValue);
                                    }
                                }

                                // Each row counts as a change even when its value matches the
                                // stored one, so any row in fields, bulkfields or lookups leads to
                                // auto-naming and formulas.
                                updatedFields.Add(new FieldChange(itemType)); // track fields that changed for formula processing
                                changesMade = true;
                            }
                        }
                    }
                }

                if (objectType == timeExpenseObjectType)
                {
                    // when the time amount changed and differs from the change amount, and no fee template applies,
                    // copy the time amount into the change amount
                    FieldChange timeAmountRecord = new FieldChange(teTimeAmountItem);
                    // The rule runs only when the time amount item was part of this save.
                    if (updatedFields.Contains(timeAmountRecord))
                    {
                        FieldChange changeAmountRecord = new FieldChange(teChangeAmountItem);
                        // An absent change amount leaves newFeeAmountTotal at 0. Saving a time
                        // amount of 1.5 alone therefore compares 0 with 1.5 and proceeds, while
                        // saving time 1.5 together with change 1.5 stops here.
                        if (newFeeAmountTotal != originalFeeAmountTotal)
                        {
                            FieldChange feeTemplateRecord = new FieldChange(teFeeTemplateItem);
                            // A fee template saved in this same request is used as captured;
                            // otherwise the stored value is read from the database.
                            if (!updatedFields.Contains(feeTemplateRecord))
                            {
                                feeTemplateId = MesaUtilities.MesaUtilsBase.ParseGuid(GetFieldValue(loggedInUser.mesaDAL, objectId, objectType, teFeeTemplateItem, 0));
                            }

                            // A fee template of any non-empty value leaves the change amount
                            // untouched.
                            if (feeTemplateId == Guid.Empty)
                            {
                                // Stays false when no entry billable lookup is configured, so the
                                // copy below happens.
                                var showAllTimeExpenseFields = false;

                                // no fee template is pulled from DB, check for the Entry Billable fields
                                if (eBillableLookupKey != -1)
                                {
                                    // get the value of the EntryBillableLookupKey field from DB
                                    var entryBillableLookupKey = new FieldChange(eBillableLookupKey);
                                    // As with the fee template, a value saved in this request is
                                    // used, otherwise the stored one.
                                    if (!updatedFields.Contains(entryBillableLookupKey))
                                    {
                                        entryBillableScheme = MesaUtilities.MesaUtilsBase.ParseGuid(GetFieldValue(loggedInUser.mesaDAL, objectId, objectType, eBillableLookupKey, 0));
                                    }

                                    // Resolved through GetObjectThenSystemSetting with the
                                    // billable scheme as the object. The lookup falls back through
                                    // its client to the server-wide
                                    // TimeExpenseSettings_AlwaysShowAllTimeInputFields value; text
                                    // that does not parse counts as false.
                                    showAllTimeExpenseFields = MesaUtilities.MesaUtilsBase.ParseBoolean(GetObjectThenSystemSetting(loggedInUser.mesaDAL, entryBillableScheme, "TimeExpenseSettings", "AlwaysShowAllTimeInputFields"), false);
                                }

                                // When the setting is false, the change amount is overwritten with
                                // the time amount and recorded once in updatedFields so formula
                                // processing sees it.
                                if (!showAllTimeExpenseFields)
                                {
                                    if (!updatedFields.Contains(changeAmountRecord))
                                    {
                                        updatedFields.Add(new FieldChange(teChangeAmountItem));
                                    }

                                    // Written directly as a textbox value, bypassing the data
                                    // dictionary control lookup; originalFeeAmountTotal is the
                                    // time amount captured in the loop.
                                    SaveItemValue(loggedInUser, objectId, objectType, teChangeAmountItem, MesaUtilities.ItemCtrlType.ITEMCTRL_TEXTBOX, originalFeeAmountTotal);
                                }
                            }
                        }
                    }
                }

                // objectid and type columns are never written to Objects; modifiedSet reports
                // whether the modified column itself was changed.
                if (SaveObjectTableChanges(loggedInUser, dsChanges, objectId, "Properties", ref updatedFields, out modifiedSet, "objectid", "type"))
                {
                    changesMade = true;
                }

                // Addresses, email addresses and phone numbers each go through the same
                // insert-or-update helper, keyed by this object and the row's itemtype.
                if (SaveLinkedObjectChanges(loggedInUser, dsChanges, objectId, objectType, "Addresses", ref updatedFields))
                {
                    changesMade = true;
                }

                if (SaveLinkedObjectChanges(loggedInUser, dsChanges, objectId, objectType, "EmailAddresses", ref updatedFields))
                {
                    changesMade = true;
                }

                if (SaveLinkedObjectChanges(loggedInUser, dsChanges, objectId, objectType, "PhoneNumbers", ref updatedFields))
                {
                    changesMade = true;
                }

                // The auto-increment procedure is called only when it exists in the database;
                // databases without it return no rows here.
                System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[1];
                parms[0] = Mesa.MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);

                string strSql = @"
SET NOCOUNT ON

IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[cb_AutoIncrement_GetAutoIncFields]') AND OBJECTPROPERTY(id,N'IsProcedure') = 1)
    EXECUTE dbo.cb_AutoIncrement_GetAutoIncFields @objectid
";

                // Each returned row's first column is an item type. Any row marks the save as
                // changed, so formulas and auto-naming run even when the dataset held no edits.
                using (System.Data.SqlClient.SqlDataReader sdrAutoIncItems = loggedInUser.mesaDAL.RunSqlQueryReader(strSql, parms))
                {
                    while (sdrAutoIncItems.Read())
                    {
                        updatedFields.Add(new FieldChange(MesaUtilities.MesaUtilsBase.ParseInteger(sdrAutoIncItems[0], 0)));
                        changesMade = true;
                    }
                }

                // With no changes nothing is stamped, renamed or recalculated; the billing step
                // below still runs.
                if (changesMade)
                {
                    // Skipped when the Properties update already wrote the modified column, so
                    // that value is not overwritten by a second stamp.
                    if (!modifiedSet)
                    {
                        MesaObjectSetModified(loggedInUser, objectId);
                    }

                    // AutoName receives the full change list. A non-empty result renames the
                    // object and adds itemNameItem, so the name item is in the list passed to
                    // formula processing.
                    newName = AutoName(loggedInUser, objectId, updatedFields); // updates the name if auto-name is enabled

                    if (!string.IsNullOrEmpty(newName))
                    {
                        MesaObjectChangeName(loggedInUser, objectId, newName, true);
                    }

                    if (!string.IsNullOrEmpty(newName))
                    {
                        updatedFields.Add(new FieldChange(itemNameItem));
                    }

                    // Runs last so formulas see every item changed by this save, including the
                    // name.
                    ProcessFormulasOnObjectChange(loggedInUser, objectId, updatedFields, false);
                }

                // Runs for billing-related object types whenever the guard and authorization
                // passed, whether or not anything changed.
                if (IsBillingRelatedObject(objectType))
                    SaveBillingTableRecord(loggedInUser, objectId.ToString(), objectType);

            }
        }

        /// <summary>
        /// Routes a single value by the data dictionary control type of the item: lookups go to
        /// SaveLookupValue, and every other control type goes to the overload below.
        /// </summary>
        internal void SaveItemValue(LoggedInUser loggedInUser, System.Guid objectId, int objectType, int itemType, object value)
        {
            MesaUtilities.ItemCtrlType ctrlType = Mesa.DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, objectType, itemType);

            if (ctrlType == MesaUtilities.ItemCtrlType.ITEMCTRL_LOOKUP)
            {
                SaveLookupValue(loggedInUser, objectId, objectType, itemType, value);
            }
            else
            {
                SaveItemValue(loggedInUser, objectId, objectType, itemType, ctrlType, value);
            }
        }

        /// <summary>
        /// Writes one non-lookup item through a stored procedure. It requires a non-empty object id
        /// and an item type above 0; a lookup control type does nothing here.
        /// </summary>
        internal void SaveItemValue(LoggedInUser loggedInUser, System.Guid objectId, int objectType, int itemType, MesaUtilities.ItemCtrlType bulkType, object value)
        {
            if ((objectId != System.Guid.Empty) && (itemType > 0) && (bulkType != MesaUtilities.ItemCtrlType.ITEMCTRL_LOOKUP))
            {
                string spName = string.Empty;

                System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[4];

                parms[0] = Mesa.MesaDAL.MakeInParam("@objectId", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
                parms[1] = Mesa.MesaDAL.MakeInParam("@objectType", System.Data.SqlDbType.Int, 0, objectType);
                parms[2] = Mesa.MesaDAL.MakeInParam("@itemType", System.Data.SqlDbType.Int, 0, itemType);

                // Multiline text goes to the bulk procedure as NText; all other control types go
                // to cb_Items_SetValue as sql_variant.
                if (bulkType == MesaUtilities.ItemCtrlType.ITEMCTRL_MLTEXTBOX)
                {
                    spName = "cb_ItemsBulk_SetValue";
                    parms[3] = Mesa.MesaDAL.MakeInParam("@val", System.Data.SqlDbType.NText, 0, DBNull.Value);
                }
                else
                {
                    spName = "cb_Items_SetValue";
                    parms[3] = Mesa.MesaDAL.MakeInParam("@val", System.Data.SqlDbType.Variant, 0, DBNull.Value);
                }

                // Values that ValueIsEmpty reports as empty leave the parameter as DBNull.
                if (!MesaUtilities.MesaUtilsBase.ValueIsEmpty(value))
                {
                    parms[3].Value = value;
                }

                loggedInUser.mesaDAL.RunProc(spName, parms);
            }
        }
        /// <summary>
        /// Stores the related object id for a lookup item through cb_ObjectLookups_SetValue, with
        /// the same object id and item type preconditions as SaveItemValue.
        /// </summary>
        private void SaveLookupValue(LoggedInUser loggedInUser, System.Guid objectId, int objectType, int itemType, object value)
        {
            if ((objectId != System.Guid.Empty) && (itemType > 0))
            {
                System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[4];

                parms[0] = Mesa.MesaDAL.MakeInParam("@objectId", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
                parms[1] = Mesa.MesaDAL.MakeInParam("@objectType", System.Data.SqlDbType.Int, 0, objectType);
                parms[2] = Mesa.MesaDAL.MakeInParam("@itemType", System.Data.SqlDbType.Int, 0, itemType);

                parms[3] = Mesa.MesaDAL.MakeInParam("@relatedId", System.Data.SqlDbType.UniqueIdentifier, 0, DBNull.Value);
                // When ParseGuid yields Guid.Empty, the relatedId parameter stays DBNull.
                Guid val = MesaUtilities.MesaUtilsBase.ParseGuid(value);
                if (val != Guid.Empty)
                {
                    parms[3].Value = val;
                }

                loggedInUser.mesaDAL.RunProc("cb_ObjectLookups_SetValue", parms);
            }
        }

        /// <summary>
        /// Returns true only for names made of ASCII letters, digits and underscores that do not
        /// start with a digit; null becomes empty and fails. For example, first_name passes, while
        /// 2nd or first name fails. The helpers skip failing column names before any name is placed
        /// into SQL text.
        /// </summary>
        private static bool IsSafeColumnName(string columnName)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(columnName ?? string.Empty, @"^[A-Za-z_][A-Za-z0-9_]*$");
        }

        /// <summary>
        /// Copies changed columns of the rows in tableName onto the Objects row for objectId,
        /// returning true when anything was written or renamed. Only rows in the Modified state are
        /// read; added and deleted rows are ignored. Column names in excludedColumns are skipped.
        /// </summary>
        private bool SaveObjectTableChanges(LoggedInUser loggedInUser, DataSet dsChanges, Guid objectId, string tableName, ref List<FieldChange> updatedFields, out bool modifiedSet, params string[] excludedColumns)
        {
            bool changesMade = false;

            modifiedSet = false;

            if (MesaUtilities.MesaUtilsBase.DSHasTableAndRowCount(dsChanges, tableName))
            {
                System.Data.DataTable updatedTable = dsChanges.Tables[tableName];
                DataRow updatedRow = null;
                string colName = string.Empty;
                object origValue = DBNull.Value;
                object curValue = DBNull.Value;
                List<KeyValuePair<string, object>> updatedValues = new List<KeyValuePair<string, object>>();

                for (int i = 0; i < updatedTable.Rows.Count; i++)
                {
                    updatedRow = updatedTable.Rows[i];

                    if (updatedRow.RowState == System.Data.DataRowState.Modified)
                    {
                        for (int i2 = 0; i2 < updatedTable.Columns.Count; i2++)
                        {
                            colName = updatedTable.Columns[i2].ColumnName;

                            // Excluded columns and names that fail IsSafeColumnName are never
                            // compared or written.
                            if (Array.IndexOf(excludedColumns, colName) < 0 && IsSafeColumnName(colName))
                            {
                                origValue = updatedRow[colName, DataRowVersion.Original];
                                curValue = updatedRow[colName];

                                // object.Equals compares the boxed values, so two DBNull values
                                // count as unchanged.
                                if (!object.Equals(origValue, curValue))
                                {
                                    // A name change bypasses the UPDATE below and goes through
                                    // MesaObjectChangeName with false as its last argument, unlike
                                    // the auto-name call in SaveObject.
                                    if (colName == "name")
                                    {
                                        changesMade = true;
                                        MesaObjectChangeName(loggedInUser, objectId, curValue, false); // use SQL to optimize for modified objects
                                    }
                                    else
                                    {
                                        // The modified column is still written; flagging it tells
                                        // SaveObject not to stamp the object again.
                                        if (colName == "modified")
                                        {
                                            modifiedSet = true;
                                        }

                                        updatedValues.Add(new KeyValuePair<string, object>(colName, curValue));
                                    }
                                }
                            }
                        }

                        // Builds a statement of the form UPDATE Objects SET a = @a , b = @b WHERE
                        // objectid = @objectid, with the object id in the last parameter slot.
                        if (updatedValues.Count > 0)
                        {
                            changesMade = true;
                            System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[(updatedValues.Count + 1)];
                            KeyValuePair<string, object> colUpdates;
                            SqlDbType valueType = SqlDbType.Int;
                            int valueLength, valuePrecision;
                            int itemType = -1;

                            StringBuilder sbSql = new StringBuilder();

                            sbSql.AppendFormat(@"UPDATE Objects SET ");

                            for (int i2 = 0; i2 < updatedValues.Count; i2++)
                            {
                                colUpdates = updatedValues[i2];

                                colName = colUpdates.Key;
                                curValue = colUpdates.Value;

                                // The SQL type and length come from the DataColumn's .NET type
                                // name via GetSqlType, not from the database schema.
                                valueType = Mesa.MesaSchema.GetSqlType(
                                    updatedTable.Columns[colName].DataType.Name,
                                    0,
                                    out valueLength,
                                    out valuePrecision);

                                parms[i2] = Mesa.MesaDAL.MakeInParam("@" + colName, valueType, valueLength, DBNull.Value);

                                // Empty values are sent as DBNull.
                                if (!MesaUtilities.MesaUtilsBase.ValueIsEmpty(curValue))
                                {
                                    parms[i2].Value = curValue;
                                }

                                if (i2 > 0)
                                {
                                    sbSql.Append(", ");
                                }

                                sbSql.AppendFormat(@"{0} = @{0} ", colName);

                                // Columns that map to a property item type above 0 are reported to
                                // updatedFields for formula processing.
                                itemType = Mesa.MesaSchema.PropertyGetByColumnName(colName);

                                if (itemType > 0)
                                {
                                    updatedFields.Add(new FieldChange(itemType));
                                }
                            }

                            parms[(parms.Length - 1)] = Mesa.MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);

                            sbSql.AppendFormat(@"WHERE objectid = @objectid ");

                            loggedInUser.mesaDAL.RunWork(sbSql.ToString(), parms);
                        }
                    }
                }
            }
            return changesMade;
        }

        /// <summary>
        /// Writes each row of a linked table such as Addresses. Deleted rows delete the child row
        /// for this object and itemtype. Other rows update their changed columns and insert the
        /// child row when the update matched nothing. Returns true when any statement ran.
        /// </summary>
        private bool SaveLinkedObjectChanges(LoggedInUser loggedInUser, DataSet dsChanges, Guid objectId, int parentObjectType, string tableName, ref List<FieldChange> updatedFields)
        {
            bool changesMade = false;

            if ((objectId != System.Guid.Empty) && (MesaUtilities.MesaUtilsBase.DSHasTableAndRowCount(dsChanges, tableName)))
            {
                System.Data.DataTable updatedTable = dsChanges.Tables[tableName];
                DataRow updatedRow = null;
                List<LinkedFieldChange> updatedValues = new List<LinkedFieldChange>();
                LinkedFieldChange updatedFieldValue = null;
                StringBuilder sbSql = new StringBuilder();
                StringBuilder sbFieldList = new StringBuilder();
                StringBuilder sbValueList = new StringBuilder();
                StringBuilder sbFields = new StringBuilder();
                MesaUtilities.SchemaItem childSchemaItem = null;
                int valueLength = 0, valuePrecision = 0, itemType = -1;
                System.Data.SqlClient.SqlParameter[] parms = null;
                MesaUtilities.ItemCtrlType itemCtrlType = MesaUtilities.ItemCtrlType.ITEMCTRL_FORMULA;


                for (int i = 0; i < updatedTable.Rows.Count; i++)
                {
                    updatedRow = updatedTable.Rows[i];

                    // All builders and the value list are reset so each row produces its own
                    // statement.
                    updatedValues.Clear();
                    sbFieldList.Length = 0;
                    sbValueList.Length = 0;
                    sbSql.Length = 0;
                    sbFields.Length = 0;

                    if (updatedRow.RowState == System.Data.DataRowState.Deleted)
                    {
                        // A deleted row only exposes its Original version; an unparseable itemtype
                        // falls back to -1 and the row is skipped.
                        itemType = MesaUtilities.MesaUtilsBase.ParseInteger(updatedRow["itemtype", DataRowVersion.Original], -1);

                        if (itemType >= 0)
                        {
                            // Logged before the delete, while the removed values are still
                            // readable from the row. An itemtype of 0 is deleted but not audited,
                            // because the audit helper requires a type above 0.
                            AuditLogTrackDeletedLinkedField(loggedInUser, objectId, parentObjectType, itemType, tableName, updatedRow);

                            updatedFields.Add(new FieldChange(itemType));

                            parms = new System.Data.SqlClient.SqlParameter[2];
                            parms[0] = Mesa.MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
                            parms[1] = Mesa.MesaDAL.MakeInParam("@itemtype", System.Data.SqlDbType.Int, 0, itemType);

                            sbSql.AppendFormat(@"DELETE FROM {0} ", tableName);
                            sbSql.AppendFormat(@"WHERE relatedid = @objectid AND itemtype = @itemtype ");
                        }
                    }
                    else
                    {
                        itemType = MesaUtilities.MesaUtilsBase.ParseInteger(updatedRow["itemtype"], -1);

                        if (itemType >= 0)
                        {
                            // The control type is looked up on the parent object's item, not on
                            // the child table.
                            itemCtrlType = Mesa.DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, parentObjectType, itemType);


                            // cause any formulated fields that look at the fks to recalc
                            if (itemCtrlType == MesaUtilities.ItemCtrlType.ITEMCTRL_FK_AUTOCOMP || itemCtrlType == MesaUtilities.ItemCtrlType.ITEMCTRL_DROPDOWNFK)
                            {
                                updatedFields.Add(new FieldChange(itemType));
                            }

                            for (int i2 = 0; i2 < updatedTable.Columns.Count; i2++)
                            {
                                updatedFieldValue = new LinkedFieldChange();
                                updatedFieldValue.ColumnName = updatedTable.Columns[i2].ColumnName;

                                // The key and timestamp columns relatedid, itemtype, created and
                                // modified are never copied from the row; the built statement sets
                                // them itself.
                                if (IsSafeColumnName(updatedFieldValue.ColumnName) &&
                                   !MesaUtilities.MesaUtilsBase.StringsAreEqual("relatedid", updatedFieldValue.ColumnName) &&
                                   !MesaUtilities.MesaUtilsBase.StringsAreEqual("itemtype", updatedFieldValue.ColumnName) &&
                                   !MesaUtilities.MesaUtilsBase.StringsAreEqual("created", updatedFieldValue.ColumnName) &&
                                   !MesaUtilities.MesaUtilsBase.StringsAreEqual("modified", updatedFieldValue.ColumnName))
                                {
                                    updatedFieldValue.NewValue = updatedRow[updatedFieldValue.ColumnName];

                                    // For a new row, only non-empty values are written; for other
                                    // rows, only values that differ from the Original version. A
                                    // row in the Unchanged state therefore yields nothing.
                                    if (updatedRow.RowState == System.Data.DataRowState.Added)
                                    {
                                        if (!MesaUtilities.MesaUtilsBase.ValueIsEmpty(updatedFieldValue.NewValue))
                                        {
                                            updatedValues.Add(updatedFieldValue);
                                        }
                                    }
                                    else
                                    {
                                        updatedFieldValue.OldValue = updatedRow[updatedFieldValue.ColumnName, DataRowVersion.Original];

                                        if (!object.Equals(updatedFieldValue.OldValue, updatedFieldValue.NewValue))
                                        {
                                            updatedValues.Add(updatedFieldValue);
                                        }
                                    }
                                }


                            }

                            // Builds an upsert. For example, one changed column x on itemtype 7
                            // yields UPDATE t SET modified = GETUTCDATE(), x = @x WHERE relatedid
                            // = @objectid AND itemtype = @itemtype. IF (@@ROWCOUNT = 0) follows,
                            // with an INSERT supplying relatedid, itemtype, created, modified,
                            // creatorid and x.
                            if (updatedValues.Count > 0)
                            {
                                changesMade = true;
                                // One slot per changed column, then three fixed slots at the end
                                // for @userid, @objectid and @itemtype.
                                parms = new System.Data.SqlClient.SqlParameter[updatedValues.Count + 3];

                                sbFields.AppendFormat(@"UPDATE {0} SET ", tableName);
                                sbFields.AppendFormat(@"modified = GETUTCDATE(), ");

                                for (int i2 = 0; i2 < updatedValues.Count; i2++)
                                {
                                    updatedFieldValue = updatedValues[i2];

                                    if (!MesaUtilities.MesaUtilsBase.StringsAreEqual(updatedFieldValue.ColumnName, "modified"))
                                    {
                                        childSchemaItem = Mesa.DataDictionary.ItemGetByColumnName(loggedInUser.mesaDAL, tableName, updatedFieldValue.ColumnName);

                                        // A data dictionary entry for the child column supplies
                                        // its SQL type, length and child item type. Without one,
                                        // the type is inferred from the DataColumn, and no audit
                                        // entry or child field change is recorded.
                                        if (childSchemaItem != null)
                                        {
                                            // An SqlDataType that does not parse as an SqlDbType
                                            // falls back to NVarChar.
                                            updatedFieldValue.SqlType = MesaUtilities.MesaUtilsBase.ParseEnumerator(childSchemaItem.SqlDataType, SqlDbType.NVarChar);
                                            updatedFieldValue.ColumnLength = childSchemaItem.ColumnLength;
                                            updatedFieldValue.ChildItemType = childSchemaItem.ItemType;
                                            updatedFields.Add(new FieldChange(itemType, childSchemaItem.ItemType));
                                        }
                                        else
                                        {
                                            updatedFieldValue.SqlType = Mesa.MesaSchema.GetSqlType(updatedTable.Columns[updatedFieldValue.ColumnName].DataType.Name, 0, out valueLength, out valuePrecision);
                                        }

                                        if (updatedFieldValue.ChildItemType > 0)
                                        {
                                            AuditLogAddChange(loggedInUser, objectId, parentObjectType, itemType, updatedFieldValue.ChildItemType, MesaUtilities.AuditLogChangeType.AUDITLOG_CHANGETYPE_CHG, updatedFieldValue.OldValue, updatedFieldValue.NewValue);
                                        }

                                        parms[i2] = Mesa.MesaDAL.MakeInParam("@" + updatedFieldValue.ColumnName, updatedFieldValue.SqlType, updatedFieldValue.ColumnLength, DBNull.Value);

                                        if (!MesaUtilities.MesaUtilsBase.ValueIsEmpty(updatedFieldValue.NewValue))
                                        {
                                            parms[i2].Value = updatedFieldValue.NewValue;
                                        }

                                        // The three lists stay in step: the SET list feeds the
                                        // UPDATE, while the column and parameter lists feed the
                                        // INSERT.
                                        if (i2 > 0)
                                        {
                                            sbFields.Append(", ");
                                            sbFieldList.Append(", ");
                                            sbValueList.Append(", ");
                                        }

                                        sbFields.AppendFormat(@"{0} = @{0} ", updatedFieldValue.ColumnName);
                                        sbFieldList.AppendFormat(@"{0} ", updatedFieldValue.ColumnName);
                                        sbValueList.AppendFormat(@"@{0} ", updatedFieldValue.ColumnName);
                                    }
                                }

                                parms[(parms.Length - 3)] = Mesa.MesaDAL.MakeInParam("@userid", System.Data.SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                                parms[(parms.Length - 2)] = Mesa.MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
                                parms[(parms.Length - 1)] = Mesa.MesaDAL.MakeInParam("@itemtype", System.Data.SqlDbType.Int, 0, itemType);

                                sbFields.AppendFormat(@"WHERE relatedid = @objectid AND itemtype = @itemtype ");

                                sbSql.AppendFormat(sbFields.ToString());
                                // @@ROWCOUNT here is the count from the UPDATE just above, so the
                                // INSERT runs only when no child row existed for this object and
                                // itemtype.
                                sbSql.AppendFormat(@"IF (@@ROWCOUNT = 0) ");
                                sbSql.AppendFormat(@"BEGIN ");
                                sbSql.AppendFormat(@"INSERT INTO {0} ", tableName);
                                sbSql.AppendFormat(@"(relatedid, itemtype, created, modified, creatorid, ");
                                sbSql.AppendFormat(@" {0}) ", sbFieldList);
                                sbSql.AppendFormat(@"VALUES (@objectid, @itemtype, GETUTCDATE(), GETUTCDATE(), @userid, ");
                                sbSql.AppendFormat(@" {0}) ", sbValueList);
                                sbSql.AppendFormat(@"END ");
                            }
                        }
                    }

                    // Rows that produced no statement, such as unchanged rows or rows with a
                    // negative itemtype, run nothing.
                    if (sbSql.Length > 0)
                    {
                        loggedInUser.mesaDAL.RunWork(sbSql.ToString(), parms);
                        changesMade = true;
                    }
                }
            }
            return changesMade;
        }

        /// <summary>
        /// Writes one audit entry per child column that has a data dictionary item and a non-empty
        /// value, recording a change from that value to DBNull. It needs a non-empty object id,
        /// positive parent and item types, a table name and a row; otherwise it logs nothing.
        /// </summary>
        private void AuditLogTrackDeletedLinkedField(LoggedInUser loggedInUser, System.Guid objectId, int parentObjectType, int itemType, string tableName, System.Data.DataRow deletedRow)
        {
            if ((objectId != System.Guid.Empty) && (parentObjectType > 0) && (itemType > 0) && (!string.IsNullOrEmpty(tableName)) && (deletedRow != null))
            {
                MesaUtilities.SchemaItem childSchemaItem = null;

                string colName = string.Empty;
                object colValue = DBNull.Value;
                int childItemType = 0;
                for (int i = 0; i < deletedRow.Table.Columns.Count; i++)
                {
                    colName = deletedRow.Table.Columns[i].ColumnName;

                    childSchemaItem = Mesa.DataDictionary.ItemGetByColumnName(loggedInUser.mesaDAL, tableName, colName);

                    if (childSchemaItem != null)
                    {
                        childItemType = childSchemaItem.ItemType;

                        // Deleted rows only allow reads of the Original version; other row states
                        // read the current value.
                        if (deletedRow.RowState == System.Data.DataRowState.Deleted)
                        {
                            colValue = deletedRow[colName, DataRowVersion.Original];
                        }
                        else
                        {
                            colValue = deletedRow[colName];
                        }

                        if (!MesaUtilities.MesaUtilsBase.ValueIsEmpty(colValue))
                        {
                            AuditLogAddChange(loggedInUser, objectId, parentObjectType, itemType, childItemType, MesaUtilities.AuditLogChangeType.AUDITLOG_CHANGETYPE_CHG, colValue, DBNull.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a setting in three steps: the object's own settings under objectKey, then those
        /// of the client found from the object via GetClientIdFromMatterId, then the server setting
        /// named objectKey_objectSubKey. For example, keys A and B fall back to the server setting
        /// A_B. The object or client step is chosen only when that id has settings under objectKey.
        /// </summary>
        public string GetObjectThenSystemSetting(Mesa.MesaDAL dal, Guid objectId, string objectKey, string objectSubKey)
        {
            string settingValue = string.Empty;

            // Looked up before the empty check, so it is also requested for Guid.Empty.
            Guid clientId = Mesa.ServerHelper.GetClientIdFromMatterId(dal, objectId);

            if ((objectId != Guid.Empty) && (Mesa.ServerHelper.ObjectHasSettings(dal, objectId, objectKey)))
            {
                // get the setting value from the object itself
                settingValue = Mesa.ServerHelper.GetObjectSetting(dal, objectId, objectKey, objectSubKey, false);
            }
            else if ((clientId != Guid.Empty) && (Mesa.ServerHelper.ObjectHasSettings(dal, clientId, objectKey)))
            {
                // there is no setting value for the object. try the client next.
                settingValue = Mesa.ServerHelper.GetObjectSetting(dal, clientId, objectKey, objectSubKey, false);
            }
            else
            {
                // no setting for client/object. try the system next
                string serverSetting = string.Format("{0}_{1}", objectKey, objectSubKey);
                settingValue = GetServerSetting(serverSetting);
            }

            return settingValue;
        }

        /// <summary>
        /// Request handler that expects at least three parameters (object id, object type and
        /// requested rights) and answers with a single boolean; object type defaults to 0. Too few
        /// parameters set ErrorText, and exceptions are passed to
        /// CustomExceptionHandler.HandleException.
        /// </summary>
        internal void Get_IsAuthorized(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                System.Guid requestedObjectId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Get_IsAuthorized.ObjectIdValue);
                int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_IsAuthorized.ObjectType, 0);
                MesaUtilities.SecurityRights requestedRight = cbRequest.GetRequestParamEnum<MesaUtilities.SecurityRights>(RequestResponseParameters.RequestParams_Get_IsAuthorized.RequestedRights, 0);

                bool result = IsAuthorized(loggedInUser, requestedObjectId, objectType, requestedRight);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, result);

            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Overload that passes object type 0.
        /// </summary>
        private bool IsAuthorized(LoggedInUser loggedInUser, Guid objectId, params MesaUtilities.SecurityRights[] rights)
        {
            return IsAuthorized(loggedInUser, objectId, 0, rights);
        }

        /// <summary>
        /// Maps each requested right onto two bit sets: canRights gets the plain bits DELETE,
        /// MODIFY, VIEW and INSERT, and cantRights the matching C_DELETE, C_EDIT, C_VIEW and
        /// C_INSERT bits. The rights that cb_Security_GetRights returns for the object, or for its
        /// parent when one exists, are then tested against both sets.
        /// </summary>
        private bool IsAuthorized(LoggedInUser loggedInUser, Guid objectId, int objectType, params MesaUtilities.SecurityRights[] rights)
        {
            // A null rights array denies. So does an empty array or one naming none of the four
            // rights, through the zero check below.
            if (rights == null)
            {
                return false;
            }

            int canRights = 0;
            int cantRights = 0;

            foreach (MesaUtilities.SecurityRights right in rights)
            {
                if (MesaUtilities.MesaUtilsBase.EnumHasSetting((int)right, MesaUtilities.SecurityRights.SECURITY_RIGHTS_DELETE))
                {
                    cantRights = cantRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_C_DELETE;
                    canRights = canRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_DELETE;
                }

                if (MesaUtilities.MesaUtilsBase.EnumHasSetting((int)right, MesaUtilities.SecurityRights.SECURITY_RIGHTS_MODIFY))
                {
                    cantRights = cantRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_C_EDIT;
                    canRights = canRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_MODIFY;
                }

                if (MesaUtilities.MesaUtilsBase.EnumHasSetting((int)right, MesaUtilities.SecurityRights.SECURITY_RIGHTS_VIEW))
                {
                    cantRights = cantRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_C_VIEW;
                    canRights = canRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_VIEW;
                }

                if (MesaUtilities.MesaUtilsBase.EnumHasSetting((int)right, MesaUtilities.SecurityRights.SECURITY_RIGHTS_INSERT))
                {
                    cantRights = cantRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_C_INSERT;
                    canRights = canRights | (int)MesaUtilities.SecurityRights.SECURITY_RIGHTS_INSERT;
                }
            }

            if ((cantRights == 0) || (canRights == 0))
            {
                return false;
            }

            // When the object's table row has a relatedid, rights are read from that parent
            // instead of the object itself.
            Guid parentId = GetParentId(loggedInUser, objectId, objectType);
            System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];

            parms[0] = Mesa.MesaDAL.MakeInParam("@objectId", System.Data.SqlDbType.UniqueIdentifier, 0, System.DBNull.Value);
            parms[1] = Mesa.MesaDAL.MakeOutParam("@isAdmin", System.Data.SqlDbType.Bit, 0);
            parms[2] = Mesa.MesaDAL.MakeOutParam("@securityRights", System.Data.SqlDbType.Int, 0);

            if (parentId != Guid.Empty)
            {
                parms[0].Value = parentId;
            }
            else
            {
                parms[0].Value = objectId;
            }

            // get effective security rights for the user on this object
            loggedInUser.mesaDAL.RunProc("cb_Security_GetRights", parms);

            // An admin flag grants access before any bit test.
            if (MesaUtilities.MesaUtilsBase.ParseBoolean(parms[1].Value, false))
            {
                return true; // is admin
            }

            int securityRights = MesaUtilities.MesaUtilsBase.ParseInteger(parms[2].Value, 0);

            // Worked example for MODIFY: canRights is the MODIFY bit and cantRights the C_EDIT
            // bit. Returned rights containing the MODIFY bit deny. Otherwise they must contain
            // every requested C_ bit, here C_EDIT, to allow. Zero or negative rights deny.
            if (securityRights > 0)
            {
                // if the object grants a right we dont want then deny
                if ((canRights & securityRights) > 0)
                {
                    return false;
                }

                // if the object grants all the rights we need then allow
                if ((cantRights & securityRights) == cantRights)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the relatedid of the first row in the object type's table whose primary column
        /// equals objectId. It returns Guid.Empty when the id is empty or the data dictionary has
        /// no table for the type. Table and column names come from the data dictionary and are
        /// placed into the SQL text.
        /// </summary>
        private Guid GetParentId(LoggedInUser loggedInUser, Guid objectId, int objectType)
        {
            Guid returnValue = Guid.Empty;

            if (objectId != Guid.Empty)
            {
                string tableName = Mesa.DataDictionary.ObjectGetTableName(loggedInUser.mesaDAL, objectType);

                if (!string.IsNullOrEmpty(tableName))
                {
                    string primCol = Mesa.DataDictionary.ObjectGetPrimaryColumn(loggedInUser.mesaDAL, objectType);

                    StringBuilder sbSql = new StringBuilder();

                    sbSql.AppendFormat(" SELECT TOP 1 relatedid ");
                    sbSql.AppendFormat(" FROM {0} ", tableName);
                    sbSql.AppendFormat(" WHERE {0} = @objectid ", primCol);

                    System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[1];

                    parms[0] = Mesa.MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);

                    returnValue = MesaUtilities.MesaUtilsBase.ParseGuid(
                        loggedInUser.mesaDAL.ExecuteScalar(sbSql.ToString(), parms));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Request handler that reads a list of addresses from the first parameter and answers with
        /// one boolean telling whether any of them exists. Too few parameters set ErrorText, and
        /// exceptions are passed to CustomExceptionHandler.HandleException.
        /// </summary>
        internal void Get_EmailAddress_EmailAddressExists(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                List<String> emailAddress = cbRequest.GetRequestParam<List<String>>(RequestResponseParameters.RequestParams_Get_EmailAddress_EmailAddressExists.EmailAddress);
                bool result = EmailAddressExists(loggedInUser, emailAddress);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, result);

            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Joins the non-empty addresses with semicolons and checks them in batches, returning true
        /// on the first hit. Once a batch reaches 3500 characters it is queried and cleared. For
        /// example, a batch of 3490 characters plus ; and a 20-character address becomes 3511 and
        /// is sent. Any remainder is sent at the end; null, empty or all-empty lists return false.
        /// </summary>
        private bool EmailAddressExists(LoggedInUser loggedInUser, List<string> emailList)
        {
            if (emailList != null && emailList.Count > 0)
            {
                StringBuilder sbSql = new StringBuilder(4000);

                string email = string.Empty;

                for (int i = 0; i < emailList.Count; i++)
                {
                    email = emailList[i];

                    if (!string.IsNullOrEmpty(email))
                    {
                        if (sbSql.Length > 0)
                        {
                            sbSql.Append(";");
                        }

                        sbSql.Append(email);

                        if (sbSql.Length >= 3500)
                        {
                            bool returnValue = EmailAddressExists(loggedInUser, sbSql.ToString());
                            sbSql.Length = 0;

                            if (returnValue)
                            {
                                return true;
                            }
                        }
                    }
                }

                if (sbSql.Length > 0)
                {
                    return EmailAddressExists(loggedInUser, sbSql.ToString());
                }
            }

            return false;
        }

        /// <summary>
        /// Sends one semicolon-separated batch, as a 4000-character NVarChar, to
        /// cb_EmailAddresses_AddressExists and parses the scalar result as a boolean, giving false
        /// when it cannot be parsed.
        /// </summary>
        private bool EmailAddressExists(LoggedInUser loggedInUser, string emailList)
        {
            if (!string.IsNullOrEmpty(emailList))
            {
                System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[1];

                parms[0] = Mesa.MesaDAL.MakeInParam("@emailList", System.Data.SqlDbType.NVarChar, 4000, emailList);

                return MesaUtilities.MesaUtilsBase.ParseBoolean(
                    loggedInUser.mesaDAL.ExecuteScalarProc("cb_EmailAddresses_AddressExists", parms), false);
            }

            return false;
        }
    }
}
