/*
 * Turns parsed import data into staging rows and object ids, one import object at a time, by
 * building SQL statements as text and running them through the DAL. For each object with field
 * mappings it inserts a staging row per record that passes the required-field filter. When
 * duplicate-check rules or single-link object types call for it, records with equal values are
 * grouped, each record is scored by its NULL count, and one subject record is picked per group.
 * Subject records are then matched against objects already in the database, and the other group
 * members copy their subject's object id. The builders and lists declared once are shared across
 * objects and cleared between steps, so each statement must run before its builder is reset.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using Mesa;
using System.Windows.Forms;
using System.Text;
using MesaUtilities;

namespace Torlaro
{
    internal partial class CBImporter
        : IDisposable
    {
        private void CreateImportObjects()
        {
            // The whole body runs only when ReportProgress returns false for the opening message.
            if (!ReportProgress(@"Parsing Import Data"))
            {
                // Each import object gets an equal share of this.Interval, reported once after
                // that object is handled. For example, an Interval of 60 across 4 objects reports
                // 15 per object.
                double interval = this.Interval / _mappingObject.ImportObjects.Count;
                // sb holds the insert and the existing-data match. wiSB holds the match's value
                // select list. wiWhereClauseOrSB holds ON/AND conditions for grouping and
                // matching. wiSelectWhereSB holds the insert's WHERE, and wiGroupBySB the GROUP BY
                // lists.
                StringBuilder sb = new StringBuilder();
                StringBuilder wiSB = new StringBuilder();
                StringBuilder wiWhereClauseOrSB = new StringBuilder();
                StringBuilder wiSelectWhereSB = new StringBuilder();
                StringBuilder wiGroupBySB = new StringBuilder();
                // Slot 0 is @objectnumber and slot 1 is @objecttype; both are rebuilt from the
                // current object before each statement runs.
                SqlParameter[] sqlParms = new SqlParameter[2];
                // Set once any object uses pre-merge, and decides whether UpdateImportLinkedFields
                // runs after the loop.
                bool preMergeNeeded = false;

                // Every statement below reads or writes this staging table, keyed by recordid and
                // separated per object by objectnumber.
                string stagingTable = StagingTable.GetStagingTable(ImportStagingTables.ParsedImportData);
                StagingTable.GetStagingTable(ImportStagingTables.ImpersonalEquivalentAccounts);

                // These hold the names for the object currently being processed and are
                // overwritten on each pass.
                string tableName = string.Empty;
                string joinColumn = string.Empty;
                string joinColumn2 = string.Empty;
                string objIDColumn = string.Empty;
                FieldExpression reqField = null;
                // addedJoins and groupByParms are per-object state. The finally block clears them,
                // so each object starts with no recorded joins and with parameter numbering back
                // at @groupby0.
                List<string> addedJoins = new List<string>();
                List<SqlParameter> groupByParms = new List<SqlParameter>();

                foreach (ImportObjectNew importObject in _mappingObject.ImportObjects)
                {
                    try
                    {
                        // A true ReportProgress result here skips only this object's parsing block
                        // rather than returning. Objects without field mappings still report their
                        // progress share below.
                        if (importObject.FieldMappings.Count > 0 &&
                            !ReportProgress(string.Format(@"Parsing - {0}", importObject.DefaultName)))
                        {
                            // Later steps rewrite the table-name part of objIDColumn to aliases,
                            // so it is fetched again for each object.
                            objIDColumn = _importDataTables.GetColumnName(_databaseName, importObject.TableName, @"recordid");
                            tableName = _importDataTables.GetTableName(_databaseName, importObject.TableName);

                            StringBuilder sbTemp = new StringBuilder();
                            StringBuilder wsTemp = new StringBuilder();

                            // Inserts one staging row per source record. objectid starts as a
                            // fresh NEWID() and mainrecordid equals recordid, so until grouping
                            // runs each record is its own subject.
                            sb.AppendFormat(@"INSERT INTO {0} ", stagingTable);
                            sb.AppendFormat(@"(recordid, objectnumber, objectid, mainrecordid) ");
                            sb.AppendFormat(@"SELECT {0}, @objectnumber, NEWID(), {0} ", objIDColumn);
                            sb.AppendFormat(@"FROM {0} ", tableName);

                            // Conditions go to wiSelectWhereSB rather than sb because
                            // BuildJoinString appends joins to sb while they are collected; the
                            // WHERE text joins sb only after every join is in place. Example: OR
                            // fields A and B (B with group value X) plus AND field C give WHERE (
                            // DATALENGTH(A) > 0 OR B = @groupby0 ) AND DATALENGTH(C) > 0.
                            if (importObject.RequiredFields.HasRequiredFields)
                            {
                                wiSelectWhereSB.Append(@" WHERE ");

                                // The OR fields are wrapped in parentheses so the AND fields that
                                // follow apply to the whole OR group and not only to its last
                                // term.
                                if (importObject.RequiredFields.OrFields.Count > 0)
                                {
                                    wiSelectWhereSB.Append(@"( ");
                                }

                                for (int i = 0; i < importObject.RequiredFields.OrFields.Count; i++) 
                                {
                                    reqField = importObject.RequiredFields.OrFields[i];

                                    // A field from another import table needs that table joined.
                                    // addedJoins is passed by reference so BuildJoinString sees
                                    // the joins already made for this object.
                                    if (!MesaUtilsBase.StringsAreEqual(importObject.TableName, reqField.TableName))
                                    {
                                        BuildJoinString(importObject.TableName, reqField.TableName, ref addedJoins, ref sb);
                                    }

                                    // OR goes between terms, never before the first.
                                    if (i > 0)
                                    {
                                        wiSelectWhereSB.Append(@"OR ");
                                    }

                                    joinColumn = _importDataTables.GetColumnName(_databaseName, reqField.TableName, reqField.Field);

                                    //group by field
                                    if (string.IsNullOrEmpty(reqField.GroupByValue))
                                    {
                                        // DATALENGTH yields NULL for a NULL value and 0 for an
                                        // empty string, so this keeps only rows where the field
                                        // has some content.
                                        wiSelectWhereSB.AppendFormat(@"DATALENGTH({0}) > 0 ", joinColumn);
                                    }
                                    else
                                    {
                                        // Names are numbered from the current list size, so each
                                        // group-by value in this object's statement gets its own
                                        // name: @groupby0, @groupby1 and so on.
                                        string groupByParm = string.Format(@"@groupby{0}", groupByParms.Count);
                                        wiSelectWhereSB.AppendFormat(@"{0} = {1} ", joinColumn, groupByParm);
                                        groupByParms.Add(new SqlParameter(groupByParm, reqField.GroupByValue));
                                    }
                                }

                                if (importObject.RequiredFields.OrFields.Count > 0)
                                {
                                    wiSelectWhereSB.Append(@" ) ");
                                }
                                // AND fields must all have content or match their group-by value,
                                // on top of the OR group.
                                for (int i = 0; i < importObject.RequiredFields.AndFields.Count; i++)
                                {
                                    reqField = importObject.RequiredFields.AndFields[i];

                                    if (!MesaUtilsBase.StringsAreEqual(importObject.TableName, reqField.TableName))
                                    {
                                        BuildJoinString(importObject.TableName, reqField.TableName, ref addedJoins, ref sb);
                                    }

                                    joinColumn = _importDataTables.GetColumnName(_databaseName, reqField.TableName, reqField.Field);

                                    // AND is needed before the first AND field only when an OR
                                    // group came before it.
                                    if (importObject.RequiredFields.OrFields.Count > 0 ||
                                        i > 0)
                                    {
                                        wiSelectWhereSB.Append(@"AND ");
                                    }

                                    //group by field
                                    if (string.IsNullOrEmpty(reqField.GroupByValue))
                                    {
                                        wiSelectWhereSB.AppendFormat(@"DATALENGTH({0}) > 0 ", joinColumn);
                                    }
                                    else
                                    {
                                        string groupByParm = string.Format(@"@groupby{0}", groupByParms.Count);
                                        wiSelectWhereSB.AppendFormat(@"{0} = {1} ", joinColumn, groupByParm);
                                        groupByParms.Add(new SqlParameter(groupByParm, reqField.GroupByValue));
                                    }
                                }
                            }

                            // With no required fields this builder is empty, and every record of
                            // the import table is inserted.
                            sb.Append(wiSelectWhereSB);
                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);

                            if (!HasBeenCancelled())
                            {
                                // The group-by parameters travel with the two fixed parameters,
                                // since the filter may reference them.
                                _loggedInUser.mesaDAL.RunWork(sb.ToString(), _importTimeOut, sqlParms.Concat(groupByParms).ToArray());
                            }
                            else
                            {
                                // Returning from inside the try still runs the finally block, but
                                // skips UpdateImportLinkedFields.
                                return;
                            }
                            sb.Length = 0;

                            #region PreMerge Functionality

                            // GetColumnName's text contains the table name, so replacing it gives
                            // the same recordid column on the IT2 alias used by the grouping
                            // queries below.
                            string impObjJoinColumn = objIDColumn.Replace(importObject.TableName, @"IT2");
                            List<FieldMap> joinFields = new List<FieldMap>();

                            // Only duplicate settings for this object's type that merge by
                            // duplicate-check rules feed pre-merge. Such a setting also copies its
                            // blank-field rule onto the object and turns off createIfNotFound and
                            // updateExisting.
                            foreach (NewMergeSetting dcSetting in _mappingObject.DuplicateCheckingSettings)
                            {
                                if (importObject.ObjectType == dcSetting.ObjectType &&
                                    dcSetting.ImportMergeSettings == ImportMergeSettings.CreateNewOrMergeByDupCheckRules)
                                {
                                    importObject.allowsBlanks = dcSetting.AllowBlankFields;
                                    importObject.createIfNotFound = false;
                                    importObject.updateExisting = false;

                                    for (int z = 0; z < dcSetting.DuplicateFields.Count; z++)
                                    {
                                        // Each duplicate field entry is a comma-separated string
                                        // whose fourth item is the item type. A non-numeric or
                                        // short entry throws, and the catch below rethrows it as
                                        // an ImportException.
                                        int itemType = Int32.Parse(dcSetting.DuplicateFields[z].Split(',')[3]);
                                        FieldMap tempFM = importObject.FindMappedField(itemType);

                                        // Street2, phone number and the city-to-country range may
                                        // be mapped on a linked object instead. Links whose
                                        // Object1 is this object are searched, and the first link
                                        // with a match wins because tempFM is no longer null.
                                        if (tempFM == null &&
                                            ( (itemType == (int)FIELDTYPE.FIELD_ADDRSTREET2) ||
                                              (itemType == (int)FIELDTYPE.FIELD_PHONENUMBER) ||
                                              (itemType >= (int)FIELDTYPE.FIELD_ADDRCITY && itemType <= (int)FIELDTYPE.FIELD_ADDRCOUNTRY))
                                           )
                                        {
                                            foreach (ObjectLinkNew link in _mappingObject.ObjectLinks)
                                            {
                                                if (tempFM == null &&
                                                    ReferenceEquals(link.Object1, importObject))
                                                {
                                                    tempFM = link.Object2.FindMappedField(itemType);
                                                }
                                            }
                                        }

                                        // Lookup fields never take part in grouping. ProcessField
                                        // runs only for a valid source field, but the field joins
                                        // joinFields either way.
                                        if (tempFM != null &&
                                            !tempFM.IsLookup)
                                        {
                                            if (FieldMap.ValidSourceField(tempFM))
                                            {
                                                ProcessField(tempFM);
                                            }

                                            joinFields.Add(tempFM);
                                            importObject.usesPreMerge = true;
                                        }
                                    }
                                }
                            }

                            // Object types listed in SINGLELINKTABLES group on every mapped field,
                            // added after any duplicate fields found above.
                            if (Array.IndexOf(SINGLELINKTABLES, importObject.ObjectType) >= 0)
                            {
                                foreach (FieldMap tempFM in importObject.FieldMappings)
                                {
                                    joinFields.Add(tempFM);
                                    importObject.usesPreMerge = true;
                                }
                            }

                            #endregion

                            #region PreMerge: 1 or 2 Duplicate fields

                            // With one or two fields, the import table is self-joined on equal
                            // values, and each record takes the smallest recordid among its
                            // matches as mainrecordid. For example, records 5, 9 and 12 sharing
                            // one value all get mainrecordid 5. A record with NULL in a join field
                            // does not even match itself, so it drops out of T and keeps its own
                            // recordid.
                            if (joinFields.Count > 0 &&
                                joinFields.Count < 3)
                            {
                                int validFieldCount = 0;
                                sbTemp.AppendFormat(@" UPDATE EO ");
                                sbTemp.AppendFormat(@" SET EO.mainrecordid = T.minrecordid ");
                                sbTemp.AppendFormat(@" FROM {0} EO ", stagingTable);
                                sbTemp.AppendFormat(@" INNER JOIN ( ");
                                // Grouping by the outer recordid gives T one row per import
                                // record, holding the lowest IT2 recordid that matched it.
                                sbTemp.AppendFormat(@"   SELECT {0} as [recordid], MIN({1}) as [minrecordid] ", objIDColumn, impObjJoinColumn);
                                sbTemp.AppendFormat(@"   FROM {0} ", tableName);
                                sbTemp.AppendFormat(@"   INNER JOIN {0} IT2 ", tableName);

                                foreach (FieldMap imiField in joinFields)
                                {
                                    // The first field opens the ON clause and each further field
                                    // narrows it with AND.
                                    validFieldCount++;

                                    joinColumn = _importDataTables.GetColumnName(_databaseName, imiField.SourceField);
                                    joinColumn2 = joinColumn.Replace(imiField.SourceField.TableName, @"IT2");

                                    if (validFieldCount == 1)
                                    {
                                        sbTemp.AppendFormat(@" ON {0} = {1} ", joinColumn, joinColumn2);
                                        importObject.usesPreMerge = true;
                                    }
                                    else
                                    {
                                        sbTemp.AppendFormat(@" AND {0} = {1} ", joinColumn, joinColumn2);
                                    }
                                }

                                sbTemp.AppendFormat(@" GROUP BY {0} ", objIDColumn);
                                sbTemp.AppendFormat(@" ) T ");
                                sbTemp.AppendFormat(@" ON T.recordid = EO.recordid ");
                                // Only this object's staging rows are updated.
                                sbTemp.AppendFormat(@" WHERE EO.objectnumber = @objectnumber ");
                            }

                            #endregion

                            #region PreMerge: 3 or more Duplicate fields

                            // With three or more fields, the values are grouped in a derived table
                            // instead of a row-by-row self-join. T holds each distinct value
                            // combination with its smallest recordid, and each import record joins
                            // T on all of its values. The outcome follows the same lowest-recordid
                            // rule as the one- or two-field form.
                            if (joinFields.Count > 2)
                            {
                                int validFieldCount = 0;

                                foreach (FieldMap imiField in joinFields)
                                {
                                    validFieldCount++;

                                    joinColumn = _importDataTables.GetColumnName(_databaseName, imiField.SourceField);
                                    joinColumn2 = joinColumn.Replace(imiField.SourceField.TableName, @"IT2");

                                    // Value columns are numbered from 1 in field order, so field n
                                    // is [valuen] in T's select list and in the join condition.
                                    wsTemp.AppendFormat(@" , {0} as [value{1}] ", joinColumn2, validFieldCount);

                                    if (validFieldCount == 1)
                                    {
                                        wiWhereClauseOrSB.AppendFormat(@" ON {0} = T.[value{1}] ", joinColumn, validFieldCount);
                                        // The first field opens GROUP BY; later fields are
                                        // appended with commas.
                                        wiGroupBySB.AppendFormat(@" GROUP BY {0} ", joinColumn2);
                                        importObject.usesPreMerge = true;
                                    }
                                    else
                                    {
                                        wiWhereClauseOrSB.AppendFormat(@" AND {0} = T.[value{1}] ", joinColumn, validFieldCount);
                                        wiGroupBySB.AppendFormat(@" , {0} ", joinColumn2);
                                    }
                                }

                                sbTemp.AppendFormat(@" UPDATE EO ");
                                sbTemp.AppendFormat(@" SET EO.mainrecordid = T.minrecordid ");
                                sbTemp.AppendFormat(@" FROM {0} EO ", stagingTable);
                                sbTemp.AppendFormat(@" INNER JOIN {0} ", tableName);
                                // The import table is joined to the staging rows so each record's
                                // values can be compared with T.
                                sbTemp.AppendFormat(@"   ON {0} = EO.recordid ", objIDColumn);
                                sbTemp.AppendFormat(@" INNER JOIN ( ");
                                sbTemp.AppendFormat(@"   SELECT MIN({0}) as [minrecordid] ", impObjJoinColumn);
                                sbTemp.Append(wsTemp.ToString());
                                sbTemp.AppendFormat(@"   FROM {0} IT2 ", tableName);
                                sbTemp.Append(wiGroupBySB.ToString());
                                sbTemp.AppendFormat(@" ) T ");
                                sbTemp.Append(wiWhereClauseOrSB.ToString());
                                sbTemp.AppendFormat(@" WHERE EO.objectnumber = @objectnumber ");
                            }

                            #endregion

                            // The update runs only when some field set usesPreMerge. Otherwise, if
                            // not cancelled, the statement is dropped and each record stays its
                            // own subject.
                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);
                            if (!HasBeenCancelled() &&
                                importObject.usesPreMerge == true)
                            {
                                _loggedInUser.mesaDAL.RunWork(sbTemp.ToString(), _importTimeOut, sqlParms);
                            }
                            else if (HasBeenCancelled())
                            {
                                return;
                            }
                            // Clearing the shared builders matters here because the matching step
                            // below appends to wiGroupBySB and wiWhereClauseOrSB again.
                            sbTemp.Length = 0;
                            wsTemp.Length = 0;
                            wiGroupBySB.Length = 0;
                            wiWhereClauseOrSB.Length = 0;

                            #region Additional PreMerge info

                            //the following code determines how "good" the record is
                            //that is based on how many null fields they have out of how
                            //many fields were mapped
                            //the best record is whichever has the fewest null fields and is oldest
                            //subject record
                            sbTemp.AppendFormat(@" UPDATE EO ");
                            sbTemp.AppendFormat(@" SET EO.nullfields = Res.NumberOfNulls ");
                            sbTemp.AppendFormat(@" FROM {0} EO ", stagingTable);
                            sbTemp.AppendFormat(@" INNER JOIN ( ");
                            sbTemp.AppendFormat(@"   SELECT {0} AS [recordid] ", objIDColumn);
                            // The VALUES constructor turns the record's mapped columns into rows
                            // of one column C. COUNT(*) counts them all and COUNT(C) counts only
                            // the non-NULL ones, so the difference is the NULL count. With four
                            // mapped fields of which one is NULL, the record scores 1. Empty
                            // strings are not NULL and do not add to the score.
                            sbTemp.AppendFormat(@"   , (SELECT COUNT(*) - COUNT(C) ");
                            sbTemp.AppendFormat(@"      FROM (VALUES ");
                            bool firstField = true;
                            // This block is reached only when the object has at least one field
                            // mapping, so the VALUES list is never empty.
                            foreach (FieldMap tempFM in importObject.FieldMappings)
                            {
                                joinColumn = _importDataTables.GetColumnName(_databaseName, tempFM.SourceField);

                                if (firstField)
                                {
                                    sbTemp.AppendFormat(@" ({0}) ", joinColumn);
                                    firstField = false;
                                }
                                else
                                {
                                    sbTemp.AppendFormat(@" , ({0}) ", joinColumn);
                                }
                            }
                            sbTemp.AppendFormat(@"       ) T(C)) AS [NumberOfNulls] ");
                            sbTemp.AppendFormat(@"   FROM {0} ", tableName);
                            sbTemp.AppendFormat(@" ) AS Res ");
                            sbTemp.AppendFormat(@"   ON EO.recordid = Res.recordid ");
                            sbTemp.AppendFormat(@" WHERE EO.objectnumber = @objectnumber ");

                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);

                            // Like the grouping update, the scoring runs only for objects flagged
                            // for pre-merge.
                            if (!HasBeenCancelled() &&
                                importObject.usesPreMerge == true)
                            {
                                _loggedInUser.mesaDAL.RunWork(sbTemp.ToString(), _importTimeOut, sqlParms);
                            }
                            else if (HasBeenCancelled())
                            {
                                return;
                            }
                            sbTemp.Length = 0;

                            //for each object, there can only be 1 subject
                            sbTemp.AppendFormat(@" UPDATE EO ");
                            sbTemp.AppendFormat(@" SET EO.mainrecordid = T.recordid ");
                            sbTemp.AppendFormat(@" FROM {0} EO ", stagingTable);
                            sbTemp.AppendFormat(@" INNER JOIN ( ");
                            sbTemp.AppendFormat(@"   SELECT EO2.recordid as [recordid], EO2.mainrecordid as [mainrecordid] ");
                            // Within each group sharing a mainrecordid, rows are ranked by fewest
                            // NULLs and then by lowest recordid, and the first one becomes the
                            // group's mainrecordid. Example: group 5 holding 5 (2 NULLs), 9 (0)
                            // and 12 (0) picks 9, so all three get mainrecordid 9. This must
                            // follow the scoring update, whose nullfields values drive the
                            // ordering. A record alone in its group ranks first and keeps its own
                            // id.
                            sbTemp.AppendFormat(@"     , ROW_NUMBER() OVER(PARTITION BY EO2.mainrecordid ORDER BY EO2.nullfields ASC, EO2.recordid ASC) as [RID] ");
                            sbTemp.AppendFormat(@"   FROM {0} EO2 ", stagingTable);
                            sbTemp.AppendFormat(@"   WHERE EO2.objectnumber = @objectnumber ");
                            sbTemp.AppendFormat(@" ) T ");
                            sbTemp.AppendFormat(@"   ON T.mainrecordid = EO.mainrecordid ");
                            // Joining on the old mainrecordid and RID = 1 gives every row of a
                            // group the winner's recordid.
                            sbTemp.AppendFormat(@"   AND T.RID = 1 ");
                            sbTemp.AppendFormat(@" WHERE EO.objectnumber = @objectnumber ");

                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);

                            if (!HasBeenCancelled() &&
                                importObject.usesPreMerge == true)
                            {
                                _loggedInUser.mesaDAL.RunWork(sbTemp.ToString(), _importTimeOut, sqlParms);
                            }
                            else if (HasBeenCancelled())
                            {
                                return;
                            }
                            sbTemp.Length = 0;

                            #endregion
                        }
                        // Reported for every object, including those that skipped parsing, so the
                        // shares add up to the whole interval.
                        ReportProgress(interval);

                        #region Match to existing data

                        // Matching runs only for objects flagged for pre-merge. It compares each
                        // group's subject record with objects already stored for this object type.
                        if (importObject.usesPreMerge)
                        {
                            // Unlike the parsing check above, a true result here ends the whole
                            // method.
                            if (ReportProgress(string.Format(@"Matching Imported Data to Existing Data - {0}", importObject.DefaultName)))
                            {
                                return;
                            }

                            // DT is the import table's alias in the matching update below.
                            objIDColumn = objIDColumn.Replace(importObject.TableName, @"DT");
                            string objectKeyColumn = string.Empty;
                            string objectTable = string.Empty;
                            // GetTableInformation gives the table that holds this object type and
                            // its key column. When either comes back empty, the generic
                            // [dbo].[Objects] table with [objectid] is used.
                            DataDictionary.GetTableInformation(_loggedInUser.mesaDAL, importObject.ObjectType, out objectTable, out objectKeyColumn);

                            if (string.IsNullOrEmpty(objectTable) ||
                                string.IsNullOrEmpty(objectKeyColumn))
                            {
                                objectTable = @"[dbo].[Objects]";
                                objectKeyColumn = @"[objectid]";
                            }

                            // A subject record gets an existing object's id only when exactly one
                            // row stands behind its values in Ex. With more than one, the id
                            // becomes Guid.Empty. A subject that matches no row of Ex is left out
                            // by the inner join and keeps the NEWID() from the insert.
                            sb.AppendFormat(@"UPDATE IEO ");
                            sb.AppendFormat(@"SET IEO.objectid = ");
                            sb.AppendFormat(@"CASE WHEN Ex.[numExisting] = 1 ");
                            sb.AppendFormat(@" THEN Ex.[objectid] ");
                            sb.AppendFormat(@" ELSE '{0}' ", Guid.Empty.ToString());
                            sb.AppendFormat(@" END ");
                            sb.AppendFormat(@"FROM {0} IEO ", stagingTable);
                            sb.AppendFormat(@"INNER JOIN {0} DT ", tableName);
                            sb.AppendFormat(@"      ON {0} = IEO.recordid ", objIDColumn);
                            sb.AppendFormat(@" INNER JOIN ( ");
                            // Ex groups existing objects of this type by their duplicate-field
                            // values. objectid is the smallest key in a group and numExisting is
                            // that group's row count.
                            sb.AppendFormat(@"      SELECT MIN(O.{0}) as [objectid] ", objectKeyColumn);
                            sb.AppendFormat(@"      , COUNT(*) as [numExisting] ");

                            // joinCount numbers joined tables X1, X2 and so on, and propertyCount
                            // counts object-table columns. Their sum numbers the value columns, so
                            // each added field gets the next valuen, and the first one opens GROUP
                            // BY and ON.
                            StringBuilder joinSB = new StringBuilder();
                            int joinCount = 0;
                            int propertyCount = 0;

                            // Unlike pre-merge above, every duplicate setting for this object type
                            // is read here, whatever its ImportMergeSettings value.
                            foreach (NewMergeSetting dcSetting in _mappingObject.DuplicateCheckingSettings)
                            {
                                if (importObject.ObjectType == dcSetting.ObjectType)
                                {
                                    for (int z = 0; z < dcSetting.DuplicateFields.Count; z++)
                                    {
                                        // Entries are parsed as in pre-merge; the fourth
                                        // comma-separated item is the item type.
                                        int itemType = Int32.Parse(dcSetting.DuplicateFields[z].Split(',')[3]);
                                        FieldMap dupField = importObject.FindMappedField(itemType);
                                        string sourceColumn = string.Empty;

                                        // Address and phone fields missing on the object are
                                        // looked up on linked objects, as in pre-merge. When one
                                        // is found, existing data is matched through the linked
                                        // type's own table, tied to O by relatedid and to the
                                        // field by itemtype = ParentFieldType.
                                        if (dupField == null &&
                                            ( (itemType == (int)FIELDTYPE.FIELD_ADDRSTREET2) ||
                                              (itemType == (int)FIELDTYPE.FIELD_PHONENUMBER) ||
                                              (itemType >= (int)FIELDTYPE.FIELD_ADDRCITY && itemType <= (int)FIELDTYPE.FIELD_ADDRCOUNTRY))
                                           )
                                        {
                                            foreach (ObjectLinkNew link in _mappingObject.ObjectLinks)
                                            {
                                                if (dupField == null &&
                                                    ReferenceEquals(link.Object1, importObject))
                                                {
                                                    dupField = link.Object2.FindMappedField(itemType);
                                                }
                                            }

                                            if (dupField != null)
                                            {
                                                string linkTable = string.Empty;
                                                string linkKeyColumn = string.Empty;
                                                sourceColumn = _importDataTables.GetColumnName(_databaseName, dupField.SourceField);
                                                sourceColumn = sourceColumn.Replace(dupField.SourceField.TableName, @"DT");
                                                DataDictionary.GetTableInformation(_loggedInUser.mesaDAL, dupField.ObjectType, out linkTable, out linkKeyColumn);

                                                joinCount++;
                                                // Each linked field gets its own numbered alias, so
                                                // two address fields join the link table twice as X1
                                                // and X2.
                                                joinSB.AppendFormat(@"INNER JOIN {0} X{1} ", linkTable, joinCount);
                                                joinSB.AppendFormat(@"      ON X{0}.itemtype = {1} ", joinCount, dupField.ParentFieldType);
                                                joinSB.AppendFormat(@"      AND X{0}.relatedid = O.{1}  ", joinCount, objectKeyColumn);

                                                if (dupField.ObjectType == (int)OBJTYPE.OBJECT_PHONENUMBERS)
                                                {
                                                    // The imported phone value goes through
                                                    // dbo.fn_RegExClear with the pattern [^A-Za-z0-9]
                                                    // before it is compared with the stored phonenumber.
                                                    joinSB.AppendFormat(@"      AND X{0}.phonenumber = dbo.fn_RegExClear({1}, '[^A-Za-z0-9]') ", joinCount, sourceColumn);
                                                    wiSB.AppendFormat(@" , X{0}.phonenumber as [value{1}] ", joinCount, joinCount + propertyCount);

                                                    if (joinCount + propertyCount == 1)
                                                    {
                                                        wiGroupBySB.AppendFormat(@" GROUP BY X{0}.phonenumber ", joinCount);
                                                    }
                                                    else
                                                    {
                                                        wiGroupBySB.AppendFormat(@" , X{0}.phonenumber ", joinCount);
                                                    }
                                                }

                                                if (dupField.ObjectType == (int)OBJTYPE.OBJECT_ADDRESS)
                                                {
                                                    joinSB.AppendFormat(@"      AND X{0}.address = {1} ", joinCount, sourceColumn);
                                                    wiSB.AppendFormat(@" , X{0}.address as [value{1}] ", joinCount, joinCount + propertyCount);

                                                    if (joinCount + propertyCount == 1)
                                                    {
                                                        wiGroupBySB.AppendFormat(@" GROUP BY X{0}.address ", joinCount);
                                                    }
                                                    else
                                                    {
                                                        wiGroupBySB.AppendFormat(@" , X{0}.address ", joinCount);
                                                    }
                                                }

                                                // For this type, the compared column comes from the
                                                // data dictionary's duplicate-checking fields whose
                                                // item type matches the duplicate field.
                                                if (dupField.ObjectType == (int)OBJTYPE.OBJECT_NAICSCODES)
                                                {
                                                    List<SchemaItem> dupCheckFields = DataDictionary.GetDuplicateCheckingFields(_loggedInUser.mesaDAL, dupField.ObjectType);

                                                    for (int k = 0; k < dupCheckFields.Count; k++)
                                                    {
                                                        if (dupCheckFields[k].ItemType == itemType &&
                                                            !string.IsNullOrEmpty(sourceColumn))
                                                        {
                                                            joinSB.AppendFormat(@"      AND X{0}.{1} = {2} ", joinCount, dupCheckFields[k].ColumnName, sourceColumn);
                                                            wiSB.AppendFormat(@" , X{0}.{1} as [value{2}] ", joinCount, dupCheckFields[k].ColumnName, joinCount + propertyCount);

                                                            if (joinCount + propertyCount == 1)
                                                            {
                                                                wiGroupBySB.AppendFormat(@" GROUP BY X{0}.{1} ", joinCount, dupCheckFields[k].ColumnName);
                                                            }
                                                            else
                                                            {
                                                                wiGroupBySB.AppendFormat(@" , X{0}.{1} ", joinCount, dupCheckFields[k].ColumnName);
                                                            }
                                                        }
                                                    }
                                                }

                                                // This condition ties Ex back to the import row
                                                // through the value column just added.
                                                if (joinCount + propertyCount == 1)
                                                {
                                                    wiWhereClauseOrSB.AppendFormat(@" ON Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                }
                                                else
                                                {
                                                    wiWhereClauseOrSB.AppendFormat(@" AND Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                }
                                                // The field is fully handled, so the non-linked
                                                // handling below is skipped.
                                                continue;
                                            }
                                        }

                                        // A duplicate field that maps to nothing resets joinCount
                                        // and stops reading this setting. If propertyCount is also
                                        // 0, the query falls to the 1=0 form below and no subject
                                        // record is matched.
                                        if (dupField == null)
                                        {
                                            joinCount = 0;
                                            break;
                                        }

                                        // Lookup fields are passed over and add no condition.
                                        if (!dupField.IsLookup)
                                        {
                                            sourceColumn = _importDataTables.GetColumnName(_databaseName, dupField.SourceField);
                                            sourceColumn = sourceColumn.Replace(dupField.SourceField.TableName, @"DT");

                                            // Properties are columns of the object table O, picked
                                            // by field type; a field type not in the switch adds
                                            // nothing.
                                            if (dupField.IsProperty)
                                            {
                                                string propertyColumn = string.Empty;

                                                switch (dupField.FieldType)
                                                {
                                                    case 3:
                                                        propertyColumn = @"[created]";
                                                        break;
                                                    case 4:
                                                        propertyColumn = @"[modified]";
                                                        break;
                                                    case 1:
                                                        propertyColumn = @"[inactive]";
                                                        break;
                                                    case 1026:
                                                        propertyColumn = @"[name]";
                                                        break;
                                                    case 2:
                                                        propertyColumn = @"[subtype]";
                                                        break;
                                                    case 5:
                                                        propertyColumn = @"[ownerid]";
                                                        break;
                                                    case 6:
                                                        propertyColumn = @"[creatorid]";
                                                        break;
                                                    default:
                                                        propertyColumn = string.Empty;
                                                        break;
                                                }

                                                if (!string.IsNullOrEmpty(propertyColumn))
                                                {
                                                    propertyCount++;
                                                    // Example: a name property first gives value1, GROUP
                                                    // BY O.[name] and ON Ex.[value1] = the DT column. An
                                                    // item field after it gives joinCount 1, value2,
                                                    // X1.valtext and an AND condition on Ex.[value2].
                                                    wiSB.AppendFormat(@" , O.{0} as [value{1}] ", propertyColumn, joinCount + propertyCount);

                                                    if (joinCount + propertyCount == 1)
                                                    {
                                                        wiGroupBySB.AppendFormat(@" GROUP BY O.{0} ", propertyColumn);
                                                        wiWhereClauseOrSB.AppendFormat(@" ON Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                    }
                                                    else
                                                    {
                                                        wiGroupBySB.AppendFormat(@" , O.{0} ", propertyColumn);
                                                        wiWhereClauseOrSB.AppendFormat(@" AND Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Other fields are matched through
                                                // [dbo].[ObjectItemXRef], with one join per field
                                                // filtered by type = FieldType and comparing
                                                // valtext.
                                                joinCount++;
                                                joinSB.AppendFormat(@"INNER JOIN [dbo].[ObjectItemXRef] X{0} ", joinCount);
                                                joinSB.AppendFormat(@"      ON X{0}.objectid = O.{1}  ", joinCount, objectKeyColumn);
                                                joinSB.AppendFormat(@"      AND X{0}.type = {1} ", joinCount, dupField.FieldType);
                                                wiSB.AppendFormat(@" , X{0}.valtext as [value{1}] ", joinCount, joinCount + propertyCount);

                                                if (joinCount + propertyCount == 1)
                                                {
                                                    wiGroupBySB.AppendFormat(@" GROUP BY X{0}.valtext ", joinCount);
                                                    wiWhereClauseOrSB.AppendFormat(@" ON Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                }
                                                else
                                                {
                                                    wiGroupBySB.AppendFormat(@" , X{0}.valtext ", joinCount);
                                                    wiWhereClauseOrSB.AppendFormat(@" AND Ex.[value{0}] = {1} ", joinCount + propertyCount, sourceColumn);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // With no conditions, Ex reads the object table under WHERE 1=0 and
                            // joins ON 1=0. This keeps the statement valid while updating no rows.
                            if (joinCount == 0 &&
                                propertyCount == 0)
                            {
                                sb.AppendFormat(@"      FROM {0} O ", objectTable);
                                sb.AppendFormat(@"      WHERE 1=0 ");
                                sb.AppendFormat(@"      ) Ex ");
                                sb.AppendFormat(@"      ON 1=0 ");
                            }
                            else
                            {
                                sb.Append(wiSB.ToString());
                                sb.AppendFormat(@"      FROM {0} O ", objectTable);
                                sb.Append(joinSB.ToString());
                                // @objecttype limits existing objects to this import object's
                                // type.
                                sb.Append(@" WHERE O.[type] = @objecttype ");
                                sb.Append(wiGroupBySB.ToString());
                                sb.Append(@"      ) Ex ");
                                sb.Append(wiWhereClauseOrSB.ToString());
                            }
                            // Only subject records are matched here; the other group members get
                            // their object id in the next statement.
                            sb.AppendFormat(@" WHERE IEO.recordid = IEO.mainrecordid ");
                            sb.AppendFormat(@"      AND IEO.objectnumber = @objectnumber ");

                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);

                            if (!HasBeenCancelled())
                            {
                                _loggedInUser.mesaDAL.RunWork(sb.ToString(), _importTimeOut, sqlParms);
                            }
                            else
                            {
                                return;
                            }
                            sb.Length = 0;
                            wiSB.Length = 0;
                            wiGroupBySB.Length = 0;
                            wiWhereClauseOrSB.Length = 0;

                            //every other record of a group takes the object of its subject record
                            sb.AppendFormat(@"UPDATE IEO ");
                            // Must follow the subject update, so group members pick up the matched
                            // id, Guid.Empty or the subject's own NEWID(). Records that are their
                            // own subject are excluded by recordid <> mainrecordid.
                            sb.AppendFormat(@"SET IEO.objectid = IEO2.objectid ");
                            sb.AppendFormat(@"FROM {0} IEO ", stagingTable);
                            sb.AppendFormat(@"INNER JOIN {0} IEO2 ", stagingTable);
                            sb.AppendFormat(@"      ON IEO2.recordid = IEO.mainrecordid ");
                            sb.AppendFormat(@"      AND IEO2.objectnumber = @objectnumber ");
                            sb.AppendFormat(@"WHERE IEO.recordid <> IEO.mainrecordid ");
                            sb.AppendFormat(@"      AND IEO.objectnumber = @objectnumber ");

                            sqlParms[0] = MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, importObject.ObjectNumber);
                            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, importObject.ObjectType);

                            if (!HasBeenCancelled())
                            {
                                _loggedInUser.mesaDAL.RunWork(sb.ToString(), _importTimeOut, sqlParms);
                            }
                            else
                            {
                                return;
                            }
                            sb.Length = 0;

                            // Records that at least one object used pre-merge.
                            if (!preMergeNeeded &&
                                importObject.usesPreMerge)
                            {
                                preMergeNeeded = true;
                            }
                        }

                        #endregion
                    }
                    catch (Exception importException)
                    {
                        // Any failure in this object's steps, including DAL errors and bad
                        // duplicate-field entries, surfaces as an ImportException carrying the
                        // message and the object being processed, and ends the loop.
                        throw new ImportException(importException.Message, importObject);
                    }
                    finally
                    {
                        // Runs after each object, even on an early return or an exception. The
                        // next object starts with empty insert and filter builders, no recorded
                        // joins and group-by numbering from @groupby0.
                        sb.Length = 0;
                        wiSelectWhereSB.Length = 0;
                        addedJoins.Clear();
                        groupByParms.Clear();
                    }
                }

                if (preMergeNeeded)
                {
                    // Runs once after all objects; a return on cancellation or an exception skips
                    // it.
                    UpdateImportLinkedFields();
                }

            }
        }
    }
}
