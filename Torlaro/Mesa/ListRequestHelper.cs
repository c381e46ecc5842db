/*
 * Builds one page of a list of objects for an ObjectListRequest. Field definitions are read from
 * the item metadata in request order. When the request carries object ids but no results id, the
 * ids are first stored as a numbered results set under a new results id. The page of rows for that
 * id is then read with any requested property columns. Each field loader and linked-field loader
 * re-reads the same rownbr window from the results set and appends its values to the matching
 * object, found through a dictionary keyed by object id. Every results-set query starts with the
 * SQL text returned by ServerHelper.GetFindResultsTempTable and reads #tmp_findresults, so a
 * results set must exist before any page is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Torlaro;

// MesaUtility Includes
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Holds no state of its own: everything passes through the method arguments, the request
    /// object and the database reached through loggedInUser.mesaDAL.
    /// </summary>
    public static class ListRequestHelper
    {
        /// <summary>
        /// Entry point that builds the list, in a fixed order: field definitions, then an optional
        /// upload, then the page of objects, then per-field values, then linked values. The loaders
        /// in the last two steps only attach data to objects already read, so this order is
        /// required.
        /// </summary>
        public static ObjectListResult GetObjectList(LoggedInUser loggedInUser, ObjectListRequest request)
        {
            // A null request yields null rather than an empty result, so callers must check for
            // both.
            if (request != null) 
            {
                ObjectListResult objectListResult = new ObjectListResult();

                // Get Field Information 
                List<FieldInformation> fields = GetFieldInformation(loggedInUser,
                                                                    (int)request.ObjectType,
                                                                    request.Fields,
                                                                    request.IncludeDropDownValues);

                // Field definitions are always loaded because the later field loaders need them;
                // the flag only decides whether they are also returned to the caller.
                if (request.IncludeFieldInformation) 
                {
                    objectListResult.FieldInformation = fields; 
                }

                // Upload Results 
                if (request.ResultsId == Guid.Empty && !MesaUtilsBase.CollectionIsNullOrEmpty(request.ObjectIds)) 
                {
                    // Reached only when the caller supplied ids but no results id. The request
                    // itself is changed, so the caller sees the new id. The page is widened to
                    // cover every uploaded row, for example 25 ids give StartIndex 1 and PageSize
                    // 25, which reads rownbr 1 up to but not including 26.
                    request.ResultsId = Guid.NewGuid();
                    request.StartIndex = 1;
                    request.PageSize = request.ObjectIds.Count;

                    // Must run before the read below, because that read finds rows only through
                    // the results id stored here.
                    UploadResults(loggedInUser, request.ResultsId, request.ObjectIds); 
                }

                // Get Object List
                if (request.ResultsId != Guid.Empty)  
                {
                    // Returns null when the page has no rows, so Objects can be null as well as
                    // empty; the field steps below are skipped in both cases.
                    objectListResult.Objects = GetObjectList(loggedInUser,
                                                             request.ResultsId, 
                                                             request.StartIndex, 
                                                             request.PageSize, 
                                                             request.PropertyFields);

                    // Field values are attached only when at least one object came back, because
                    // every loader matches its rows against this set of objects.
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(objectListResult.Objects)) 
                    {
                        // make a dictionary of basic objects for easy reference
                        Dictionary<Guid, BasicObject> objectCollection 
                            = new Dictionary<Guid,BasicObject>(objectListResult.Objects.Count);

                        // create the dictionary and remove duplicates in one go
                        for (int i = objectListResult.Objects.Count - 1; i >= 0; i--) 
                        {
                            // Walking backwards means RemoveAt(i) never shifts an index the loop
                            // has yet to visit. The first entry met, which is the last occurrence
                            // in the list, is the one kept. For example, ids [A, B, A] keep index
                            // 2 and drop index 0, leaving [B, A].
                            BasicObject objectData = objectListResult.Objects[i]; 

                            // if the object has not already been indexed put it in the dictionary
                            if (!objectCollection.ContainsKey(objectData.ObjectId)) 
                            {
                                objectCollection.Add(objectData.ObjectId, objectData);
                            }
                            else 
                            { 
                                // Dropping the duplicate keeps the list in step with the
                                // dictionary, which holds one entry per object id.
                                objectListResult.Objects.RemoveAt(i);
                            }
                        }

                        // Add Fields
                        if (!MesaUtilsBase.CollectionIsNullOrEmpty(fields)) 
                        {
                            // Each field definition runs its own query over the same rownbr
                            // window. AddField chooses the loader from the field's BulkType.
                            for (int i = 0; i < fields.Count; i++) 
                            {
                                FieldInformation fieldInformation = fields[i];
                                AddField(loggedInUser, request.ResultsId, request.StartIndex, request.PageSize, fieldInformation, 
                                         ref objectCollection);
                            }
                        }

                        // Add Linked Fields 
                        if (!MesaUtilsBase.CollectionIsNullOrEmpty(request.LinkedFields)) 
                        {
                            for (int i = 0; i < request.LinkedFields.Count; i++)
                            {
                                int lnkType = request.LinkedFields[i];
                                // Each requested linked type is passed to AddLinkedFields as a
                                // plain integer and compared there against MesaEntityTypes values.
                                // A value that matches none of them adds nothing.
                                AddLinkedFields(loggedInUser, request.ResultsId, request.StartIndex, request.PageSize, lnkType,
                                                ref objectCollection);
                            }
                        }
                    }
                }

                // FieldInformation is set only when requested, and Objects only when a results id
                // was present or created, so either may be left unset.
                return objectListResult;
            }
            return null;
        }

        /// <summary>
        /// Returns one FieldInformation per metadata row, in the order the item types were
        /// requested. It returns null when objectType is not positive, the list is empty, or no row
        /// matches.
        /// </summary>
        public static List<FieldInformation> GetFieldInformation(LoggedInUser loggedInUser, int objectType, List<int> fieldTypes, bool includeDropDownValues) 
        {
            // Both the object type and at least one item type are needed; otherwise there is
            // nothing to look up and null is returned.
            if ((objectType > 0) && !MesaUtilsBase.CollectionIsNullOrEmpty(fieldTypes))
            {
                SqlParameter[] parameters = new SqlParameter[]{
                    MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
                };

                StringBuilder builder = new StringBuilder();
                // The table variable carries each requested item type with its position, so the
                // final ORDER BY can return rows in the caller's order.
                builder.Append("DECLARE @TypeList TABLE (itemtype int, pos int) ");

                for (int i = 0; i < fieldTypes.Count; i++)
                {
                    // The integers are written straight into the SQL text, one INSERT per
                    // requested type. A type listed twice is inserted twice and so comes back
                    // twice.
                    builder.AppendFormat("INSERT INTO @TypeList (itemtype, pos) VALUES ({0}, {1})", fieldTypes[i], i);
                }
                // The column names read below from the reader must match the names selected here,
                // including the formulaid alias.
                builder.Append("SELECT I.type, I.label, I.validations, I.bulktype, I.ctsdatatype, I.lookuptype, I.[required], F.id AS [formulaid], I.autoincrement, I.autoincrement_length, I.autoincrement_currentmax ");
                builder.Append("FROM dbo.MesaSysItems I ");
                builder.Append("INNER JOIN @TypeList T ");
                builder.Append("  ON T.itemtype = I.[type] ");
                // The left join keeps items that have no formula, giving a null formulaid, and
                // gives one row for each formula that matches.
                builder.Append("LEFT OUTER JOIN dbo.Formulas F ");
                builder.Append("  ON F.objecttype = I.objecttype ");
                builder.Append("  AND F.itemtype = I.[type] ");
                builder.Append("WHERE I.objecttype = @objectType ");
                // Items marked as deleted, or belonging to another object type, drop out, so a
                // requested type can be missing from the result with no error.
                builder.Append("  AND I.deleted IS NULL ");
                // Sorting by the position recorded above keeps the output in request order rather
                // than table order.
                builder.Append("ORDER BY T.pos ");

                using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(builder.ToString(), parameters))
                {
                    // With no rows the method falls through to return null instead of an empty
                    // list.
                    if (reader.HasRows)
                    {
                        List<FieldInformation> fields = new List<FieldInformation>();

                        while (reader.Read())
                        {
                            FieldInformation field = new FieldInformation()
                            {
                                ObjectType     = objectType,
                                ItemType       = MesaUtilsBase.ParseInteger(reader["type"], -1),
                                Label          = MesaUtilsBase.ParseString(reader["label"]),
                                BulkType       = MesaUtilsBase.ParseEnumerator<ItemCtrlType>(reader["bulktype"], ItemCtrlType.Char),
                                LookupType     = MesaUtilsBase.ParseInteger(reader["lookuptype"], -1),
                                Required       = MesaUtilsBase.ParseBoolean(reader["required"], false)
                            };

                            // The validations value is read as bit flags. It is also passed on to
                            // FieldTypeGet below, so it is kept even when no adjustment is set.
                            int validations = MesaUtilsBase.ParseInteger(reader["validations"], 0);
                            if (validations > 0) 
                            {
                                // Only one adjustment is kept, and the flags are checked in the
                                // order 8, 2, 32. For example, validations 10 has both 8 and 2 set
                                // and yields Upper; validations 34 has 2 and 32 set and yields
                                // Lower.
                                if ((validations & 8) > 0) 
                                {
                                    field.Adjustment = FieldAdjustors.Upper;
                                }
                                else if ((validations & 2) > 0) 
                                {
                                    field.Adjustment = FieldAdjustors.Lower;
                                }    
                                else if ((validations & 32) > 0) 
                                { 
                                    field.Adjustment = FieldAdjustors.Proper;
                                }
                            }

                            // The CTS data type name is turned into a Type and combined with the
                            // item type, bulk type and validations to produce the data type
                            // string.
                            Type type = MesaUtilsBase.GetType(MesaUtilsBase.ParseString(reader["ctsdatatype"]));
                            field.DataType = MesaSchema.FieldTypeGet(field.ItemType, (int)field.BulkType, type, validations).ToString();

                            int formulaId = MesaUtilsBase.ParseInteger(reader["formulaid"], -1);
                            // Any formula id greater than zero marks the field as a formula; the
                            // -1 default from a null left-join value leaves it false.
                            if (formulaId > 0) 
                            {
                                field.IsFormula = true;
                            }

                            if (includeDropDownValues) 
                            { 
                                // This issues a separate dictionary lookup per field row, so
                                // asking for drop-down values adds one round trip per field. A
                                // null result leaves DropDownValues unset.
                                DropDownInformation dropDownValues = DataDictionary.GetDropDownValues(loggedInUser.mesaDAL, objectType, field.ItemType);
                                if (dropDownValues != null) 
                                {
                                    field.DropDownValues = dropDownValues.Values; 
                                }
                            }

                            // The auto-increment settings default to false and -1 when the columns
                            // are null.
                            field.IsAutoIncrement = MesaUtilsBase.ParseBoolean(reader["autoincrement"], false);
                            field.AutoIncrementLength = MesaUtilsBase.ParseInteger(reader["autoincrement_length"], -1);
                            field.AutoIncrementCurrentMax = MesaUtilsBase.ParseInteger(reader["autoincrement_currentmax"], -1);

                            fields.Add(field);
                        }

                        return fields;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the ids into the results set in comma-separated chunks. Empty GUIDs are skipped,
        /// and nothing is written when the results id is empty or the list is null or empty.
        /// </summary>
        public static void UploadResults(LoggedInUser loggedInUser, Guid resultsId, List<Guid> objectIds) 
        {
            if ((resultsId != Guid.Empty) && !MesaUtilsBase.CollectionIsNullOrEmpty(objectIds))
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < objectIds.Count; i++) 
                {
                    Guid objectId = objectIds[i]; 
                    // Empty GUIDs are skipped entirely, so they take no row number.
                    if (objectId != Guid.Empty) 
                    {
                        if (builder.Length > 0) 
                        { 
                            builder.Append(","); 
                        }
                        builder.Append(objectId);

                        // The length is checked after each append. Each GUID adds 36 characters
                        // plus a comma, so a chunk is at most 7899 + 37 = 7936 characters, within
                        // the 8000-character VarChar parameter of the private overload.
                        if (builder.Length >= 7900)
                        {
                            UploadResults(loggedInUser, resultsId, builder.ToString());
                            // Resetting the length clears the builder, so the next id starts a new
                            // chunk without a leading comma.
                            builder.Length = 0;
                        }
                    }
                }
                // Flushes the last partial chunk; a list made only of empty GUIDs sends nothing.
                if (builder.Length > 0) 
                {
                    UploadResults(loggedInUser, resultsId, builder.ToString());
                }
            }
        }

        /// <summary>
        /// Appends one comma-separated chunk of ids to the results set, numbering them after any
        /// rows already stored for this results id.
        /// </summary>
        private static void UploadResults(LoggedInUser loggedInUser, Guid resultsId, string objectIds) 
        {
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   SqlDbType.UniqueIdentifier, 0, resultsId),
                MesaDAL.MakeInParam("@objectIds",   SqlDbType.VarChar, 8000 , objectIds)
            };

            string tempTableName 
                = "#tmp_findresults";

            // Start and end index are passed as -1 here. The returned SQL is prepended to the
            // batch, which then reads and inserts through the #tmp_findresults name.
            string tempFindResults = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), -1, -1);

            StringBuilder builder = new StringBuilder();
            // Finding the current maximum row number for this results id lets each chunk continue
            // the numbering of the previous one.
            builder.Append("DECLARE @lastrownbr int ");
            builder.Append("SELECT @lastrownbr = MAX(rownbr) ");
            builder.AppendFormat("FROM {0} ", tempTableName);
            builder.Append("WHERE searchid = @resultsId ");
            // For a results id with no rows yet, MAX returns NULL, so the offset starts at 0.
            builder.Append("IF (@lastrownbr IS NULL) SET @lastrownbr = 0; ");

            builder.Append("SELECT id, val ");
            builder.Append("INTO #tmp_objectids ");
            // The split function turns the string into rows with an id column and a GUID val
            // column; rownbr below is built from that id.
            builder.Append("FROM dbo.fn_SplitStringGuid( @objectIds, ',', 0 ) ");

            // Row numbers are the split id plus the offset. For example, if the first chunk ended
            // at rownbr 200 and the split ids run 1, 2, 3, the next chunk gets rownbr 201, 202,
            // 203.
            builder.Append("SELECT @resultsId as searchid, T.val as objectid, (T.id + @lastrownbr) as rownbr ");
            builder.Append("INTO #tmp_findresults_insert ");
            builder.Append("FROM #tmp_objectids T ");
            // The inner join drops ids that have no row in dbo.Objects, so the stored row count
            // can be smaller than the number of ids sent.
            builder.Append("INNER JOIN dbo.Objects O ");
            builder.Append("  ON O.objectid = T.val ");

            // The batch switches to tempdb before the insert, so the unqualified [FindResults]
            // table is resolved in tempdb.
            builder.Append("USE tempdb; ");
            builder.Append("INSERT INTO [FindResults] (searchid, objectid, rownbr) ");
            builder.Append("SELECT searchid, objectid, rownbr ");
            builder.Append("FROM #tmp_findresults_insert ");

            loggedInUser.mesaDAL.RunWork(tempFindResults + builder.ToString(), parameters);
        }

        /// <summary>
        /// Public form of the page read that returns only the base columns, because it passes no
        /// property fields.
        /// </summary>
        public static List<BasicObject> GetObjectList(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize)
        {
            return GetObjectList(loggedInUser, resultsId, startIndex, pageSize, null);
        }

        /// <summary>
        /// Reads the objects whose rownbr falls in the page window and adds the requested property
        /// columns. It returns null when no row is visible.
        /// </summary>
        private static List<BasicObject> GetObjectList(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize,
                                                       List<ObjectField> propertyFields)
        {
            // The window is half-open: startIndex 21 with pageSize 20 gives endIndex 41, which
            // selects rownbr 21 through 40.
            int endIndex = startIndex + pageSize;
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   resultsId),
                MesaDAL.MakeInParam("@startIndex",  SqlDbType.Int, 0, startIndex),
                MesaDAL.MakeInParam("@endIndex",    SqlDbType.Int, 0, endIndex),
            };

            List<string> fieldNames = new List<string>();
            StringBuilder joinBuilder = new StringBuilder();

            if (!MesaUtilsBase.CollectionIsNullOrEmpty(propertyFields)) 
            {
                for (int i = 0; i < propertyFields.Count; i++)
                {
                    ObjectField field = propertyFields[i];
                    // Each property adds its select columns and, where needed, a join. Values not
                    // listed in the switch add nothing here, and GetPropertyField returns null for
                    // them later.
                    switch (field) 
                    {
                        case ObjectField.InActive:
                        case ObjectField.CreatedDate:
                        case ObjectField.ModifiedDate:
                        case ObjectField.AccessRights:
                        case ObjectField.LastModifiedDate:
                            {
                                // These properties are plain columns of dbo.Objects, so only the
                                // column name from the data dictionary is needed.
                                string colName = DataDictionary.GetProperyColumn((int)field);
                                fieldNames.Add(string.Format("O.[{0}]", colName));
                            }
                            break;

                        case ObjectField.Subtype:
                            // A left join is used so objects without a matching subtype are still
                            // returned, with a null subtype name.
                            joinBuilder.Append("LEFT OUTER JOIN dbo.MesaSysSubTypes MSS ");
                            joinBuilder.Append("  ON  MSS.objecttype = O.type ");
                            joinBuilder.Append("  AND MSS.subtype = O.subtype ");
                            fieldNames.Add("O.[subtype]");
                            fieldNames.Add("MSS.[label] AS [subtypename]");
                            break;

                        case ObjectField.Owner:
                            // The aliases owneruser, ownercontact and ownercontactdisplay are the
                            // names GetPropertyField reads back, so they must stay in step with
                            // it.
                            joinBuilder.Append("LEFT OUTER JOIN dbo.UserView OV ");
                            joinBuilder.Append("  ON OV.userid = O.ownerid ");
                            fieldNames.Add("O.[ownerid]");
                            fieldNames.Add("OV.username AS [owneruser]");
                            fieldNames.Add("OV.contactname AS [ownercontact]");
                            fieldNames.Add("OV.contactdisplayname AS [ownercontactdisplay]");
                            break;

                        case ObjectField.Creator:
                            joinBuilder.Append("LEFT OUTER JOIN dbo.UserView CV ");
                            joinBuilder.Append("  ON CV.userid = O.creatorid ");
                            fieldNames.Add("O.[creatorid]");
                            fieldNames.Add("CV.username AS [creatoruser]");
                            fieldNames.Add("CV.contactname AS [creatorcontact]");
                            fieldNames.Add("CV.contactdisplayname AS [creatorcontactdisplay]");
                            break;

                        case ObjectField.ObjectType:
                            // Only the type name is added here. The type id column is already in
                            // the base select, and GetPropertyField reads it through the data
                            // dictionary column for ObjectType.
                            joinBuilder.Append("LEFT OUTER JOIN dbo.MesaSysObjects MSO ");
                            joinBuilder.Append("ON MSO.id = O.[type] ");
                            fieldNames.Add("MSO.singularname AS [typename]");
                            break;
                    }
                }
            }

            // transitory results temp table 
            string tempTableName
                = "#tmp_findresults";

            string tempFindResults 
                = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), startIndex, endIndex);

            StringBuilder builder = new StringBuilder();
            // These four columns are always selected because every BasicObject is built from them,
            // whatever property fields were asked for.
            builder.Append("SELECT O.objectid, O.name, O.type, O.inactive ");
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(fieldNames))
            {
                builder.AppendFormat(", {0} ", string.Join(",", fieldNames.ToArray()));
            }
            builder.AppendFormat("FROM {0} F ", tempTableName);
            builder.Append("INNER JOIN dbo.Objects O ");
            builder.Append("  ON O.objectid = F.objectid ");
            // For users who are not admins, the inner join keeps only objects that have a row in
            // dbo.BitViewSecurityLight, so they can get fewer rows than the window size.
            if (!ServerHelper.IsCurrentUserAdmin(loggedInUser.mesaDAL))
            {
                builder.Append("INNER JOIN dbo.BitViewSecurityLight BVS ");
                builder.Append("  ON BVS.objectid = O.objectid ");
            }
            // The property joins are placed after the security join and before the WHERE clause,
            // so the query stays valid whether or not the security join was added.
            builder.Append(joinBuilder);
            builder.Append("WHERE F.searchid = @resultsId ");
            // This is the same half-open rownbr window used by every field loader, so all of them
            // see the same page of objects.
            builder.Append("  AND F.rownbr >= @startIndex ");
            builder.Append("  AND F.rownbr < @endIndex ");

            using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(tempFindResults + builder.ToString(), parameters))
            {
                if (reader.HasRows)
                {
                    // The capacity is only a size hint. The list can hold fewer items than
                    // pageSize, and more if the joins produce several rows per object.
                    List<BasicObject> objects = new List<BasicObject>(capacity: pageSize);
                    while(reader.Read())
                    {
                        BasicObject objectFields = new BasicObject()
                        {
                            ObjectId   = MesaUtilsBase.ParseGuid(reader["objectid"]),
                            Name       = MesaUtilsBase.ParseString(reader["name"]),
                            ObjectType = MesaUtilsBase.ParseInteger(reader["type"], -1),
                            Inactive   = MesaUtilsBase.ParseBoolean(reader["inactive"], defaultValue: false)
                        };

                        if (!MesaUtilsBase.CollectionIsNullOrEmpty(propertyFields)) 
                        { 
                            for (int i = 0; i < propertyFields.Count; i++)
                            {
                                ObjectField field = propertyFields[i];
                                // Each property gets its own BasicField parsed from the current
                                // row; a null result means the property has no mapping and is
                                // skipped.
                                BasicField objectField = GetPropertyField(reader, field);
                                if (objectField != null) 
                                { 
                                    objectFields.AdditionalProperties.Add(objectField); 
                                }
                            }
                        }

                        objects.Add(objectFields);
                    }
                    return objects;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns one property column of the current row into a BasicField with a stored value and a
        /// display value. It returns null for properties it has no case for.
        /// </summary>
        private static BasicField GetPropertyField(SqlDataReader reader, ObjectField property) 
        {
            BasicField customField = new BasicField()
            {
                ItemType = (int)property
            };

            // The column name comes from the same dictionary call used when the select list was
            // built, so the two agree for the plain-column properties.
            string column = DataDictionary.GetProperyColumn((int)property);

            switch (property)
            {
                case ObjectField.CreatedDate:
                case ObjectField.ModifiedDate:
                    {
                        DateTime value = MesaUtilsBase.ParseDate(reader[column]);
                        // Dates are written in the sortable "s" pattern, which has no fractional
                        // seconds and no time zone. The same text is used for display.
                        customField.DataValue = value.ToString("s");
                        customField.DisplayValue = customField.DataValue;
                    }
                    break;

                case ObjectField.AccessRights:
                    {
                        AccessLevel value 
                            = MesaUtilsBase.ParseEnumerator<AccessLevel>(reader[column], AccessLevel.Read);
                        customField.DataValue = ((int)value).ToString();
                        customField.DisplayValue = value.ToString();
                    }
                    break;

                case ObjectField.InActive:
                    {
                        bool value = MesaUtilsBase.ParseBoolean(reader[column], false);
                        customField.DataValue = value.ToString();
                        // The stored value is the boolean as text, and the display value is the
                        // word Active or Inactive.
                        if (value)
                        {
                            customField.DisplayValue = "Inactive";
                        }
                        else 
                        {
                            customField.DisplayValue = "Active";
                        }
                    }
                    break;

                case ObjectField.LastModifiedDate:
                    customField.DataValue = MesaUtilsBase.ParseString(reader[column]);
                    customField.DisplayValue = customField.DataValue;
                    break;

                case ObjectField.Subtype:
                    customField.DataValue = MesaUtilsBase.ParseInteger(reader[column], 0).ToString();
                    // The stored value is the numeric subtype, 0 when null. The label comes from
                    // the left-joined subtypename alias and can be empty.
                    customField.DisplayValue = MesaUtilsBase.ParseString(reader["subtypename"]);
                    break;

                case ObjectField.Owner:
                    // The stored value is the owner id column. The display value falls back from
                    // the contact display name, to the contact name, to the username, whichever is
                    // first non-empty.
                    customField.DataValue = MesaUtilsBase.ParseString(reader[column]);

                    // check if the display value is there
                    customField.DisplayValue = MesaUtilsBase.ParseString(reader["ownercontactdisplay"]);

                    // check if there is a contact name
                    if (string.IsNullOrEmpty(customField.DisplayValue))
                    {
                        customField.DisplayValue = MesaUtilsBase.ParseString(reader["ownercontact"]);
                    }

                    // otherwise just default to the username
                    if (string.IsNullOrEmpty(customField.DisplayValue))
                    {
                        customField.DisplayValue = MesaUtilsBase.ParseString(reader["owneruser"]);
                    }
                    break;

                case ObjectField.Creator:
                    customField.DataValue = MesaUtilsBase.ParseString(reader[column]);

                    // check if the display value is there
                    customField.DisplayValue = MesaUtilsBase.ParseString(reader["creatorcontactdisplay"]);
                                   
                    // check if there is a contact name
                    if (string.IsNullOrEmpty(customField.DisplayValue))
                    {
                        customField.DisplayValue = MesaUtilsBase.ParseString(reader["creatorcontact"]);
                    }

                    // otherwise just default to the username
                    if (string.IsNullOrEmpty(customField.DisplayValue))
                    {
                        customField.DisplayValue = MesaUtilsBase.ParseString(reader["creatoruser"]);
                    }
                    break;

                case ObjectField.ObjectType:
                    // The stored value is the type id, 0 when null; the display value is the
                    // singular name from the typename alias.
                    customField.DataValue = MesaUtilsBase.ParseInteger(reader[column], 0).ToString();
                    customField.DisplayValue = MesaUtilsBase.ParseString(reader["typename"]);
                    break;

                default:
                    // Properties without a case here have no select columns either, so nothing is
                    // added for them.
                    return null;
            }
            return customField;
        }

        /// <summary>
        /// Sends one field definition to the loader that matches its BulkType; every BulkType not
        /// listed falls to the basic loader.
        /// </summary>
        private static void AddField(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, 
                                     FieldInformation field, ref Dictionary<Guid, BasicObject> objectCollection) 
        { 
            // A null field or an empty dictionary skips the query entirely, since no object could
            // take the values.
            if ((field != null) && (objectCollection != null) && (objectCollection.Count > 0)) 
            {
                if (field.BulkType == ItemCtrlType.Lookup) 
                {
                    AddLookupField(loggedInUser, resultsId, startIndex, pageSize, field.ItemType, ref objectCollection);
                }
                else if (field.BulkType == ItemCtrlType.Phone) 
                { 
                    AddPhoneField(loggedInUser, resultsId, startIndex, pageSize, field.ItemType, ref objectCollection);
                }
                else if (field.BulkType == ItemCtrlType.Address) 
                { 
                    AddAddressField(loggedInUser, resultsId, startIndex, pageSize, field.ItemType, ref objectCollection);
                }
                else 
                { 
                    AddBasicField(loggedInUser, resultsId, startIndex, pageSize, field.ItemType, field.BulkType, ref objectCollection);
                }
            }
        }

        private static void AddBasicField(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, int itemType, 
                                          ItemCtrlType bulkType, ref Dictionary<Guid, BasicObject> objectCollection) 
        {
            // By default values come from ObjectItemXRef.val, matched on objectid and filtered on
            // type. The two branches below swap in other tables and columns.
            string table    = "ObjectItemXRef",
                   field    = "val",
                   related  = "objectid",
                   itemType_ = "type";

            // Bulk and Email are the only BulkTypes with their own table. Every other non-lookup,
            // non-phone, non-address type uses the defaults.
            if (bulkType == ItemCtrlType.Bulk)
            {
                table = "ItemsBulk";
                field = "valtext";
            }
            else if (bulkType == ItemCtrlType.Email) 
            {
                table = "EmailAddresses";
                field = "address";
                related = "relatedid";
                itemType_ = "itemtype"; 
            }

            // Same half-open window as the page read, so only the current page's objects are
            // matched.
            int endIndex = startIndex + pageSize;
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   resultsId),
                MesaDAL.MakeInParam("@startIndex",  SqlDbType.Int, 0, startIndex),
                MesaDAL.MakeInParam("@endIndex",    SqlDbType.Int, 0, endIndex),
                MesaDAL.MakeInParam("@itemType",    SqlDbType.Int, 0, itemType)
            };

            string tempTableName
                = "#tmp_findresults";

            // transitory results temp table 
            string tempFindResults 
                = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), startIndex, endIndex);

            StringBuilder builder = new StringBuilder();
            // The value column name is also used to read the value back from the reader, so it
            // must match a real column of the chosen table.
            builder.AppendFormat("SELECT F.objectid, I.{0} ", field);
            builder.AppendFormat("FROM {0} F ", tempTableName);
            builder.AppendFormat("INNER JOIN dbo.{0} I ", table);
            builder.AppendFormat("  ON I.{0} = F.objectid ", related);
            builder.Append("WHERE F.searchid = @resultsId ");
            builder.Append("  AND F.rownbr >= @startIndex ");
            builder.Append("  AND F.rownbr < @endIndex ");
            // A positive item type filters to that item. Anything else, such as the -1 passed for
            // linked email, keeps only rows whose item type column is NULL.
            if (itemType > 0)
            {
                builder.AppendFormat("  AND I.{0} = @itemType ", itemType_);
            }
            else 
            { // some bulk is not in the ObjectItemXRef table with a type, this is the default type
                builder.AppendFormat("  AND I.{0} IS NULL ", itemType_);
            }

            using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(tempFindResults + builder.ToString(), parameters))
            {
                Guid objectId = Guid.Empty;
                while (reader.Read()) 
                {
                    // Rows for objects not in the dictionary, for example hidden by security or
                    // dropped as duplicates, are ignored. An object with several matching rows
                    // gets one field per row.
                    objectId = MesaUtilsBase.ParseGuid(reader["objectid"]);

                    // if the object is in the list then form the field 
                    if (objectCollection.ContainsKey(objectId))
                    {
                        BasicField customFieldData = new BasicField()
                        {
                            ItemType     = itemType,
                            DataValue    = MesaUtilsBase.ParseString(reader[field])
                        };

                        customFieldData.DisplayValue = customFieldData.DataValue;

                        objectCollection[objectId].Fields.Add(customFieldData);
                    }
                }
            }
        }

        private static void AddLookupField(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, int itemType,
                                           ref Dictionary<Guid, BasicObject> objectCollection) 
        {
            int endIndex = startIndex + pageSize;
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   resultsId),
                MesaDAL.MakeInParam("@startIndex",  SqlDbType.Int, 0, startIndex),
                MesaDAL.MakeInParam("@endIndex",    SqlDbType.Int, 0, endIndex),
                MesaDAL.MakeInParam("@itemType",    SqlDbType.Int, 0, itemType)
            };

            // Admins read lookup targets from dbo.Objects. Other users read them through
            // BitViewSecurityLight, so lookups to objects they cannot see are left out.
            string lookups = "BitViewSecurityLight";
            if (ServerHelper.IsCurrentUserAdmin(loggedInUser.mesaDAL))
            { 
                lookups = "Objects";
            }

            string tempTableName
                = "#tmp_findresults";

            // transitory results temp table 
            string tempFindResults 
                = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), startIndex, endIndex);

            StringBuilder builder = new StringBuilder();
            // The lookup's parent is returned as objectid so it can be matched against the
            // dictionary. The target object's id and name become the stored and display values.
            builder.Append("SELECT L.parentid AS [objectid], O.objectid AS [lookupid], O.name ");
            builder.AppendFormat("FROM {0} F ", tempTableName);
            builder.Append("INNER JOIN dbo.ObjectLookups L ");
            builder.Append("ON L.parentid = F.objectid ");
            builder.AppendFormat("INNER JOIN dbo.{0} O ", lookups);
            builder.Append("  ON O.objectid = L.objectid ");
            builder.Append("WHERE F.searchid = @resultsId ");
            builder.Append("  AND F.rownbr >= @startIndex ");
            builder.Append("  AND F.rownbr < @endIndex ");
            // Unlike the other loaders, the item type filter is always applied, so an item type of
            // zero or less matches only rows with that exact value.
            builder.Append("  AND L.itemtype = @itemType ");

            using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(tempFindResults + builder.ToString(), parameters))
            {
                Guid objectId = Guid.Empty;
                while (reader.Read()) 
                {
                    objectId = MesaUtilsBase.ParseGuid(reader["objectid"]);

                    // if the object is in the list then form the field 
                    if (objectCollection.ContainsKey(objectId))
                    {
                        BasicField customFieldData = new BasicField()
                        {
                            ItemType     = itemType,
                            DataValue    = MesaUtilsBase.ParseString(reader["lookupid"]),
                            DisplayValue = MesaUtilsBase.ParseString(reader["name"])
                        };

                        objectCollection[objectId].Fields.Add(customFieldData);
                    }
                }
            }
        }

        private static void AddPhoneField(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, int itemType,
                                          ref Dictionary<Guid, BasicObject> objectCollection) 
        {
            int endIndex = startIndex + pageSize;
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   resultsId),
                MesaDAL.MakeInParam("@startIndex",  SqlDbType.Int, 0, startIndex),
                MesaDAL.MakeInParam("@endIndex",    SqlDbType.Int, 0, endIndex),
                MesaDAL.MakeInParam("@itemType",    SqlDbType.Int, 0, itemType),
            };

            string tempTableName
                = "#tmp_findresults";

            // transitory results temp table 
            string tempFindResults 
                = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), startIndex, endIndex);

            StringBuilder builder = new StringBuilder();
            // Country code, mask and label come from left joins and may be null; the integer
            // parsers turn those into -1.
            builder.Append("SELECT F.objectid, P.phonevalue, M.countrycode, M.id AS [countrycodeid], M.mask, MI.label ");
            builder.AppendFormat("FROM {0} F ", tempTableName);
            builder.Append("INNER JOIN dbo.PhoneNumbers P ");
            builder.Append("  ON P.relatedid = F.objectid ");
            builder.Append("INNER JOIN dbo.Objects O ");
            builder.Append("  ON O.objectid = F.objectid ");
            // The label comes from the item definition for the object's own type and the phone
            // row's item type, so it names which phone field the number belongs to.
            builder.Append("LEFT OUTER JOIN dbo.MesaSysItems MI ");
            builder.Append("  ON  MI.objecttype = O.type ");
            builder.Append("  AND MI.type = P.itemtype ");
            builder.Append("LEFT OUTER JOIN dbo.MesaSysMasks M ");
            builder.Append("  ON M.id = P.maskid ");
            builder.Append("WHERE F.searchid = @resultsId ");
            builder.Append("  AND F.rownbr >= @startIndex ");
            builder.Append("  AND F.rownbr < @endIndex ");
            // With a non-positive item type, as used for linked phones, every phone number of the
            // object is returned.
            if (itemType > 0)
            {
                builder.Append("  AND P.itemtype = @itemType ");
            }

            using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(tempFindResults + builder.ToString(), parameters))
            {
                Guid objectId = Guid.Empty;
                while (reader.Read()) 
                {
                    objectId = MesaUtilsBase.ParseGuid(reader["objectid"]);

                    // if the object is in the list then form the field 
                    if (objectCollection.ContainsKey(objectId))
                    {
                        // ItemType is the requested value, so for linked phones it stays -1 even
                        // when the row belongs to a specific phone item; the label still tells
                        // those rows apart.
                        PhoneField phoneField = new PhoneField() 
                        {
                            ItemType      = itemType
                        };
                        ((LinkedField)phoneField).Label = MesaUtilsBase.ParseString(reader["label"]);
                        phoneField.CountryCode   = MesaUtilsBase.ParseInteger(reader["countrycode"], -1);
                        phoneField.CountryCodeId = MesaUtilsBase.ParseInteger(reader["countrycodeid"], -1);
                        phoneField.PhoneMask     = MesaUtilsBase.ParseString(reader["mask"]);
                        phoneField.PhoneNumber   = MesaUtilsBase.ParseString(reader["phonevalue"]);

                        objectCollection[objectId].Fields.Add(phoneField);
                    }
                }
            }
        }

        private static void AddAddressField(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, int itemType,
                                            ref Dictionary<Guid, BasicObject> objectCollection) 
        {
            int endIndex = startIndex + pageSize;
            SqlParameter[] parameters = new SqlParameter[]{
                MesaDAL.MakeInParam("@resultsId",   resultsId),
                MesaDAL.MakeInParam("@startIndex",  SqlDbType.Int, 0, startIndex),
                MesaDAL.MakeInParam("@endIndex",    SqlDbType.Int, 0, endIndex),
                MesaDAL.MakeInParam("@itemType",    SqlDbType.Int, 0, itemType),
            };

            string tempTableName
                = "#tmp_findresults";

            // transitory results temp table 
            string tempFindResults 
                = ServerHelper.GetFindResultsTempTable(tempTableName, resultsId.ToString(), startIndex, endIndex);

            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT F.objectid, MI.label, ");
            builder.Append("  A.line1, A.line2, A.line3, ");
            builder.Append("  A.city, A.county, A.state, A.postalcode, A.country ");
            builder.AppendFormat("FROM {0} F ", tempTableName);
            // The inner join drops objects that have no address rows, so they get no address field
            // at all.
            builder.Append("INNER JOIN dbo.Addresses A ");
            builder.Append("  ON A.relatedid = F.objectid ");
            builder.Append("INNER JOIN dbo.Objects O ");
            builder.Append("  ON O.objectid = F.objectid ");
            builder.Append("LEFT OUTER JOIN dbo.MesaSysItems MI ");
            builder.Append("  ON  MI.objecttype = O.type ");
            builder.Append("  AND MI.type = A.itemtype ");
            builder.Append("WHERE F.searchid = @resultsId ");
            builder.Append("  AND F.rownbr >= @startIndex ");
            builder.Append("  AND F.rownbr < @endIndex ");
            // With a non-positive item type, as used for linked addresses, all addresses of each
            // object are returned, one field per row.
            if (itemType > 0)
            {
                builder.Append("  AND A.itemtype = @itemType ");
            }
            using (SqlDataReader reader = loggedInUser.mesaDAL.RunSqlQueryReader(tempFindResults + builder.ToString(), parameters))
            {
                Guid objectId = Guid.Empty;
                while (reader.Read()) 
                {
                    objectId = MesaUtilsBase.ParseGuid(reader["objectid"]);

                    // if the object is in the list then form the field 
                    if (objectCollection.ContainsKey(objectId))
                    {
                        AddressField addressField = new AddressField()
                        {
                            ItemType  = itemType
                        };
                        ((LinkedField)addressField).Label = MesaUtilsBase.ParseString(reader["label"]);
                        addressField.Line1     = MesaUtilsBase.ParseString(reader["line1"]);
                        addressField.Line2     = MesaUtilsBase.ParseString(reader["line2"]);
                        addressField.Line3     = MesaUtilsBase.ParseString(reader["line3"]);
                        addressField.City      = MesaUtilsBase.ParseString(reader["city"]);
                        addressField.County    = MesaUtilsBase.ParseString(reader["county"]);
                        addressField.State     = MesaUtilsBase.ParseString(reader["state"]);
                        addressField.ZipCode   = MesaUtilsBase.ParseString(reader["postalcode"]);
                        addressField.Country   = MesaUtilsBase.ParseString(reader["country"]);

                        objectCollection[objectId].Fields.Add(addressField);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a linked entity type to a loader, passing -1 as the item type so that no single
        /// item is chosen.
        /// </summary>
        private static void AddLinkedFields(LoggedInUser loggedInUser, Guid resultsId, int startIndex, int pageSize, int linkedType,
                                            ref Dictionary<Guid, BasicObject> objectCollection) 
        {
            if ((int)MesaEntityTypes.Email == linkedType)
            {
                // Linked email goes through the basic loader with the Email table. There -1
                // becomes a filter on a NULL item type, not a removal of the filter.
                AddBasicField(loggedInUser, resultsId, startIndex, pageSize, -1, ItemCtrlType.Email, ref objectCollection);
            }
            else if ((int)MesaEntityTypes.Phone == linkedType)
            {
                AddPhoneField(loggedInUser, resultsId, startIndex, pageSize, -1, ref objectCollection);
            }
            // This check runs after the email and phone checks. A linkedType equal to the Address
            // value loads all address rows for the page.
            if ((int)MesaEntityTypes.Address == linkedType)
            {
                AddAddressField(loggedInUser, resultsId, startIndex, pageSize, -1, ref objectCollection);
            }
        }
    }
}
