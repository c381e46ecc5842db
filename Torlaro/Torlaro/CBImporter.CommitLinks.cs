/*
 * Moves import objects whose types are listed in SINGLELINKTABLES from their staging tables into
 * the live tables, and also rebuilds field mappings and resolves columns and tables.
 * CommitSingleLinkTables must run after object numbers are resequenced. For each object link it
 * clears the link staging table, calls LinkObjects once, resolves a parent field type and commits
 * each end of that type. The object numbers handled there are shared through a dictionary, so the
 * second pass commits by object number only the objects that appeared in no link.
 * ProcessMappingFile clears the mapping's class, user and property field lists and fills them
 * again from each import object's field mappings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml.Xsl;
using System.IO;
using MesaUtilities;

namespace Torlaro
{
    internal partial class CBImporter : IDisposable
    {
        #region "Commit staging tables"

        /// <summary>
        /// Each link is handled on its own because the link staging table is emptied before every
        /// link, so the SQL in CommitSingleLinkTable only ever joins against the current link.
        /// </summary>
        void CommitSingleLinkTables()
        {
            // Used as a set: only the keys are read, and the bool value is never checked.
            Dictionary<int, bool> existingLinks = new Dictionary<int, bool>();			//Dictionary object for quickly finding linked objects based on objectnumber
            // Kept for the whole run so that each objectType, ObjectType and ParentFieldName
            // combination is resolved only once across all links.
            Dictionary<string, int> linkedClassFields = new Dictionary<string, int>();	//Dictionary object for looking up the classfield fieldtype for an objecttype

            // Reset for every link so that LinkObjects runs at most once per link, even when both
            // ends are single-link types.
            bool alreadyLinked = false;
            Mesa.ObjectLinkNew link = null;

            Mesa.ImportObjectNew parentObject = null;

            //Go over object links now after CompleteImportInit has been called and all ObjectNumbers have been 
            //resequenced from their temporary negative references.
            for (int x = 0; x < _mappingObject.ObjectLinks.Count; x++)
            {
                alreadyLinked = false;
                link = _mappingObject.ObjectLinks[x];   //Object link between both objects
                //for each link do a global delete of the objects in the link for the temp single link table
                ClearLinksTable();


                // Array.IndexOf returns -1 when the type is absent, so this is a membership test
                // on the first end of the link.
                if (Array.IndexOf(SINGLELINKTABLES, link.Object1.ObjectType) >= 0)
                {
                    //objects 1 in link is of a single link table type that needs to be put into the temp single link table
                    LinkObjects(link);

                    alreadyLinked = true;
                    if (!existingLinks.ContainsKey(link.Object1.ObjectNumber))
                    {
                        // The guard is needed because Dictionary.Add throws on a duplicate key,
                        // and one object can take part in several links.
                        existingLinks.Add(link.Object1.ObjectNumber, true);
                    }

                    parentObject = link.Object1;

                    // The other end's type is passed so that the parent field is resolved for the
                    // pairing of both types, not for this object alone.
                    CreateLinkedField(link.Object2.ObjectType, ref parentObject, ref linkedClassFields);

                    // true means this object is objectid1 in the link table, so its relatedid is
                    // taken from objectid2.
                    CommitSingleLinkTable(parentObject, true);
                }

                if (Array.IndexOf(SINGLELINKTABLES, link.Object2.ObjectType) >= 0)
                {
                    //object 2 in link is of a single link table type that needs to be put into the temp single link table
                    if (!alreadyLinked)
                    {
                        // This branch only runs when Object1 was not a single-link type. Otherwise
                        // the link was already processed above.
                        LinkObjects(link);
                        alreadyLinked = true;
                    }
                    if (!existingLinks.ContainsKey(link.Object2.ObjectNumber))
                    {
                        existingLinks.Add(link.Object2.ObjectNumber, true);
                    }

                    parentObject = link.Object2;

                    CreateLinkedField(link.Object1.ObjectType, ref parentObject, ref linkedClassFields);

                    // false flips the join, so this object matches objectid2 and its relatedid is
                    // taken from objectid1.
                    CommitSingleLinkTable(parentObject, false);
                }
            }

            //go over remaining single link table ImportObjects and move into their single link table only if they weren't linked to anything else already.
            Mesa.ImportObjectNew curImportObject = null;
            // Second pass: a single-link object that no link touched is still committed, but
            // CommitSingleLinkTable(curObject) selects it by object number instead of joining
            // through the link table.
            for (int x = 0; x < _mappingObject.ImportObjects.Count; x++)
            {
                curImportObject = _mappingObject.ImportObjects[x];
                if (Array.IndexOf(SINGLELINKTABLES, curImportObject.ObjectType) >= 0 &&
                    !existingLinks.ContainsKey(curImportObject.ObjectNumber))
                {
                    CommitSingleLinkTable(curImportObject);
                }
            }
        }


        void CreateLinkedField(int objectType, ref Mesa.ImportObjectNew curObject, ref Dictionary<string, int> addedFields)
        {
            // Only objects that have a parent field name but no resolved type yet are handled. An
            // already positive ParentFieldType is left untouched.
            if (curObject.ParentFieldType <= 0 && !string.IsNullOrEmpty(curObject.ParentFieldName))
            {
                int newFieldType = -1;
                // For example, objectType 5, ObjectType 12 and name "Owner" give the key
                // "5_12_Owner".
                string fieldKey = string.Format("{0}_{1}_{2}", objectType, curObject.ObjectType, curObject.ParentFieldName);
                if (addedFields.ContainsKey(fieldKey))
                {
                    newFieldType = addedFields[fieldKey];
                }
                else
                {
                    newFieldType = CreateLinkedField(objectType, curObject.ParentFieldName, curObject.ObjectType);
                    // Whatever comes back is cached, including a value of 0 or less, so the same
                    // key does not call the creator again.
                    addedFields.Add(fieldKey, newFieldType);
                }

                // A result of 0 or less leaves ParentFieldType as it was. The itemtype update in
                // CommitSingleLinkTable is then skipped.
                if (newFieldType > 0)
                {
                    curObject.ParentFieldType = newFieldType;
                }
            }
        }

        int CreateLinkedField(int objectType, string fieldName, int linkedType)
        {
            int newID = -1;
            return newID;
        }


        void ClearLinksTable()
        {
            // The timeout here is _importTimeOut, while the other statements in this region pass
            // 0.
            string stagingTableName = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Link);
            string sql = string.Format(" DELETE FROM {0} ", stagingTableName);
            _loggedInUser.mesaDAL.RunWork(sql, _importTimeOut);
        }

        /// <summary>
        /// Call this function from CommitSingleLinkTables when it is confirmed the curObject is involved in a single link.
        /// </summary>
        /// <param name="curObject"></param>
        /// <param name="leftToRight"></param>
        void CommitSingleLinkTable(Mesa.ImportObjectNew curObject, bool leftToRight)
        {
            // Both the live table and its primary column come from the data dictionary for the
            // object type. The staging table name is then derived from the live table name.
            string _cbTableName = Mesa.DataDictionary.ObjectGetTableName(_loggedInUser.mesaDAL, curObject.ObjectType);
            string _primaryColumn = Mesa.DataDictionary.ObjectGetPrimaryColumn(_loggedInUser.mesaDAL, curObject.ObjectType);

            string curStageTableName = Mesa.StagingTable.GetStagingTable(_cbTableName, true);
            string linkStageTableName = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Link);

            StringBuilder sbUpdate = new StringBuilder();

            sbUpdate.AppendFormat(" UPDATE S ");
            if (!curObject.usesPreMerge)
            {
                //Update primaryColumn with new guid so we never have one of those zero guids again
                sbUpdate.AppendFormat(" SET S.{0} = NEWID() ", _primaryColumn);
            }
            else
            {
                // This no-op SET keeps the statement valid: the relatedid and itemtype clauses
                // below begin with a comma and need a SET before them.
                sbUpdate.AppendFormat(" SET S.{0} = S.{0} ", _primaryColumn);
            }

            //Update association to other object either left to right or right to left
            if (leftToRight)
            {
                sbUpdate.AppendFormat(" , S.relatedid = L.objectid2 ");
            }
            else
            {
                sbUpdate.AppendFormat(" , S.relatedid = L.objectid1 ");
            }

            //Update association type
            if (curObject.ParentFieldType > 0)
            {
                // @parenttype is always added as a parameter below, but the SQL uses it only when
                // this clause is appended.
                sbUpdate.AppendFormat(" , S.itemtype = @parenttype ");
            }

            sbUpdate.AppendFormat(" FROM {0} S ", curStageTableName);
            sbUpdate.AppendFormat(" INNER JOIN {0} L ", linkStageTableName);
            if (leftToRight)
            {
                // The join reads the primary key before the SET above assigns NEWID, so rows still
                // match their link row even when a new id is generated.
                sbUpdate.AppendFormat(" ON L.objectid1 = S.{0} ", _primaryColumn);
            }
            else
            {
                sbUpdate.AppendFormat(" ON L.objectid2 = S.{0} ", _primaryColumn);
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = Mesa.MesaDAL.MakeInParam("@parenttype", SqlDbType.Int, 0, curObject.ParentFieldType);

            _loggedInUser.mesaDAL.RunWork(sbUpdate.ToString(), 0, sqlParams);


            // Resetting Length reuses the builder for the next batch.
            sbUpdate.Length = 0;

            //Pre-Merge - Delete Existing Data Conflicts (Vertical duplicates)

            sbUpdate.AppendFormat("  ;WITH IPreMergeTable ([Row], objectid) as  ");
            // Rows are grouped by relatedid and itemtype and ranked by primary key in descending
            // order. For example, three staged rows with relatedid 7 and itemtype 3 get ranks 1, 2
            // and 3, and the two ranked below 1 are deleted. Rows whose itemtype is NULL are never
            // ranked, so they are never removed here.
            sbUpdate.AppendFormat("  (select ROW_NUMBER() over (partition by relatedid, itemtype order by {1} desc)  ", curStageTableName, _primaryColumn);//Highest GUID wins
            sbUpdate.AppendFormat("  , {0} from {1} WHERE itemtype is not NULL) ", _primaryColumn, curStageTableName); //Highest GUID wins
            // The leading semicolon ends any earlier statement, as a WITH clause requires. This
            // DELETE and the next one are sent in one RunWork call.
            sbUpdate.AppendFormat("  DELETE pm FROM {0} pm  ", curStageTableName);
            sbUpdate.AppendFormat("  WHERE  pm.{0} in (select objectid from IPreMergeTable where [Row] <> 1)  ", _primaryColumn);


            //Delete item being imported if an item of same Type exists in Single Link Table 
            sbUpdate.AppendFormat("  DELETE d FROM {0} d ", _cbTableName);
            // The live row is removed when a staged row has the same relatedid and itemtype. The
            // insert below then leaves one row for each pair. A NULL itemtype never compares
            // equal, so such live rows stay.
            sbUpdate.AppendFormat("  Where EXISTS (select relatedid from {0} S  ", curStageTableName, _cbTableName);
            sbUpdate.AppendFormat("  WHERE S.relatedid = d.relatedid AND S.itemtype = d.itemtype)   ");

            _loggedInUser.mesaDAL.RunWork(sbUpdate.ToString(), 0);
            sbUpdate.Length = 0;


            //Insert items from Staging into cbTable with join on linking table so current number gets associated
            //only with a single current number.
            sbUpdate.AppendFormat(" INSERT INTO {0} ", _cbTableName);
            // SELECT * relies on the staging table's columns matching the live table's columns in
            // count and order.
            sbUpdate.AppendFormat(" SELECT * ");
            sbUpdate.AppendFormat(" FROM {0} ", curStageTableName);
            // Only rows that received a relatedid from the link join, in this call or an earlier
            // one, are moved.
            sbUpdate.AppendFormat(" WHERE relatedid IS NOT NULL ");

            if (curObject.usesPreMerge)
            {
                // With pre-merge the primary key was not regenerated, so rows whose key already
                // exists in the live table are skipped rather than inserted twice.
                sbUpdate.AppendFormat(" AND NOT EXISTS (SELECT {0} FROM {1} ", _primaryColumn, _cbTableName);
                sbUpdate.AppendFormat(" WHERE {0}.{1} = {2}.{1}) ", _cbTableName, _primaryColumn, curStageTableName);
            }
            _loggedInUser.mesaDAL.RunWork(sbUpdate.ToString(), 0);

            sbUpdate.Length = 0;
            sbUpdate.AppendFormat(" DELETE FROM {0} ", curStageTableName);
            // Every row with a relatedid is cleared, including rows skipped by the NOT EXISTS
            // check. This stops later calls from inserting them again.
            sbUpdate.AppendFormat(" WHERE relatedid IS NOT NULL ");
            _loggedInUser.mesaDAL.RunWork(sbUpdate.ToString(), 0);
        }

        /// <summary>
        /// Used for single-link objects that appear in no link. Unlike the linked version, it
        /// neither deletes rows from the staging table nor sets relatedid.
        /// </summary>
        void CommitSingleLinkTable(Mesa.ImportObjectNew curObject)
        {
            string _cbTableName = Mesa.DataDictionary.ObjectGetTableName(_loggedInUser.mesaDAL, curObject.ObjectType);
            string _primaryColumn = Mesa.DataDictionary.ObjectGetPrimaryColumn(_loggedInUser.mesaDAL, curObject.ObjectType);

            string curStageTableName = Mesa.StagingTable.GetStagingTable(_cbTableName, true);
            string importObjectTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.Object);

            StringBuilder sbUpdate = new StringBuilder();

            sbUpdate.AppendFormat(" INSERT INTO {0} ", _cbTableName);
            sbUpdate.AppendFormat(" SELECT S.* ");
            sbUpdate.AppendFormat(" FROM {0} S ", curStageTableName);
            sbUpdate.AppendFormat(" INNER JOIN {0} E ", importObjectTable);
            sbUpdate.AppendFormat(" ON E.objectid = S.{0} ", _primaryColumn);
            sbUpdate.AppendFormat(" WHERE E.objectnumber = @objectnumber ");
            // Only the main record of each object is inserted, chosen where recordid equals
            // mainrecordid.
            sbUpdate.AppendFormat("   AND E.recordid = E.mainrecordid ");

            if (curObject.usesPreMerge)
            {
                sbUpdate.AppendFormat(" AND NOT EXISTS (SELECT {0} FROM {1} ", _primaryColumn, _cbTableName);
                sbUpdate.AppendFormat(" WHERE {0}.{1} = S.{1}) ", _cbTableName, _primaryColumn);
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = Mesa.MesaDAL.MakeInParam("@objectnumber", SqlDbType.Int, 0, curObject.ObjectNumber);

            _loggedInUser.mesaDAL.RunWork(sbUpdate.ToString(), 0, sqlParams);
        }

        #endregion

        #region "CBServer methods"
        DataTable GetUpdatedClasses()
        {
            // Both queries use the import's start time, so they cover the classes and fields that
            // changed from that point on.
            return _serverData.GetUpdatedClasses(_loggedInUser, _startTime);
        }

        DataTable GetUpdatedFields()
        {
            return _serverData.GetUpdatedFields(_loggedInUser, _startTime);
        }

        #endregion

        #region "Mapping functions"
        void ProcessMappingFile()
        {
            // The work runs only when a mapping object is loaded and ReportProgress returns false
            // for this step.
            if (_mappingObject != null && !ReportProgress("Preparing Settings File"))
            {
                // The lists are cleared first because they are rebuilt in full from the field
                // mappings below.
                _mappingObject.ClassFields.Clear();
                _mappingObject.UserFields.Clear();

                List<Mesa.FieldExpression> classFieldMaps = new List<Mesa.FieldExpression>();
                List<Mesa.FieldExpression> userFieldMaps = new List<Mesa.FieldExpression>();

                Mesa.FieldMap fieldMap = null;

                foreach (Mesa.ImportObjectNew importObject in _mappingObject.ImportObjects)
                {
                    importObject.CheckRequiredFields(_importDataTables);
                    importObject.PropertyMappings.Clear();
                    for (int fieldID = 0; fieldID < importObject.FieldMappings.Count; fieldID++)
                    {
                        fieldMap = importObject.FieldMappings[fieldID];
                        // classFieldMaps tracks the source fields already added, so ClassFields
                        // gets one entry for each source field as found by List.Contains.
                        if (fieldMap.IsClass && !classFieldMaps.Contains(fieldMap.SourceField))
                        {
                            _mappingObject.ClassFields.Add(fieldMap);
                            classFieldMaps.Add(fieldMap.SourceField);
                        }


                        Boolean isPopupList = Mesa.MesaSchema.Instance.ItemGetLookupType(fieldMap.ObjectType,
                                                                                      fieldMap.FieldType) == 1;
                        if ((fieldMap.IsUserField || isPopupList) && !userFieldMaps.Contains(fieldMap.SourceField) || isPopupList)
                        {
                            _mappingObject.UserFields.Add(fieldMap);
                            userFieldMaps.Add(fieldMap.SourceField);
                        }

                        // PropertyMappings was cleared for this import object above, so it ends up
                        // holding exactly the property mappings from its current FieldMappings.
                        if (fieldMap.IsProperty)
                        {
                            importObject.PropertyMappings.Add(fieldMap);
                        }
                    }
                }

                ReportProgress(Interval);
            }
        }

        bool ColumnExists(Mesa.FieldMap fieldMap)
        {
            bool exists = false;
            if (fieldMap != null)
            {
                // A null fieldMap counts as a missing column.
                exists = ColumnExists(fieldMap.SourceField);
            }
            return exists;
        }

        bool ColumnExists(Mesa.FieldExpression sourceField)
        {
            bool exists = false;

            // A null source or an empty field name gives false. A static string counts as existing
            // without any server lookup.
            if (sourceField != null && !string.IsNullOrEmpty(sourceField.Field))
            {
                if (!sourceField.IsStaticString)
                {
                    // If either helper is missing, the column is reported as missing instead of
                    // throwing an exception.
                    if (_importDataTables != null && _serverData != null)
                    {
                        // The source table name is first mapped to its cb table name, and that
                        // name is what the server checks.
                        string cbTableName = _importDataTables.GetCbTable(sourceField.TableName);
                        string columnName = sourceField.Field;

                        exists = _serverData.ColumnExists(_loggedInUser, _databaseName, cbTableName, columnName);
                    }
                }
                else
                {
                    exists = true;
                }
            }

            return exists;
        }

        string GetObjectTable(int objectType, out string primaryColumn)
        {
            string destTable = string.Empty;
            string cbTableName = Mesa.DataDictionary.ObjectGetTableName(_loggedInUser.mesaDAL, objectType);
            // An object type with no table in the data dictionary falls back to the generic object
            // staging table, whose key column is "objectid". Both branches assign primaryColumn,
            // as the out parameter requires.
            if (!string.IsNullOrEmpty(cbTableName))
            {
                destTable = Mesa.StagingTable.GetStagingTable(cbTableName, true);
                primaryColumn = Mesa.DataDictionary.ObjectGetPrimaryColumn(_loggedInUser.mesaDAL, objectType);
            }
            else
            {
                destTable = Mesa.StagingTable.GetStagingTable(Mesa.ImportStagingTables.GenericObject);
                primaryColumn = "objectid";
            }

            return destTable;

        }
        #endregion
    }
}
