/*
 * Moves staged import rows into the owner object tables and fills in their properties.
 * UpdateImportLinkedFields first works out the objectid of each linked object in the ObjectIds
 * staging table: it reuses an existing record, makes a new id, or writes Guid.Empty when more than
 * one record matches. CreateObjects then inserts owner rows from those staged ids and calls
 * SetImportProperties for each object, which hands fields to SetProperty, SetName, SetSubType or
 * the contact-name steps. BuildJoinString supplies the joins from an object's data table to the
 * table a mapped field comes from. The steps share staging tables keyed by objectnumber, recordid
 * and mainrecordid, check for cancellation before each write, and wrap failures in
 * ImportException.
 */
using Mesa;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Torlaro
{
	internal partial class CBImporter : IDisposable
	{
        #region Link Handling

        /// <summary>
        /// For each object link where one side's ObjectType is in SINGLELINKTABLES, runs three
        /// UPDATEs on the ObjectIds staging table. The first splits merges that cross different
        /// parents. The second gives each main row an objectid from existing data, a new one, or
        /// Guid.Empty. The third copies that id to the duplicate rows.
        /// </summary>
        private void UpdateImportLinkedFields()
        {
            // ReportProgress returns true when the user has cancelled, so a true result skips all
            // the work.
            bool cancel = ReportProgress("Matching Linked Objects to Existing Data");
            if (!cancel)
            {
                // The progress share is split evenly over all links. Links that are skipped below
                // never report their share.
                double interval = Interval / this._mappingObject.ObjectLinks.Count;
                StringBuilder queryBuilder = new StringBuilder();
                StringBuilder codeBuilder = new StringBuilder();
                StringBuilder existingSelectsBuilder = new StringBuilder();
                StringBuilder existingGroupByBuilder = new StringBuilder();
                // counter is not reset between links, so the [valueN] aliases keep rising across
                // links. Each alias is still written to the select list and the ON clause with the
                // same number, so they match within one query.
                int counter = 0;

                // Every query below reads and writes this one staging table under the aliases IEO,
                // IEO2, IEO3 and RI.
                string sotPrimaryTable = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds); ;
                string childDataTableName = string.Empty;
                string ownerDataTableName = string.Empty;
                string primaryKeyName = string.Empty;
                string existingTableName = string.Empty;
                // The same three parameters go with all three queries. Each query uses only the
                // ones its text names.
                SqlParameter[] updateParams = new SqlParameter[3];

                foreach (ObjectLinkNew curLink in _mappingObject.ObjectLinks)
                {
                    // Links with neither side's type in SINGLELINKTABLES are left as they are.
                    if (Array.IndexOf(this.SINGLELINKTABLES, curLink.Object1.ObjectType) >= 0 || Array.IndexOf(this.SINGLELINKTABLES, curLink.Object2.ObjectType) >= 0)
                    {
                        // The side whose type is in SINGLELINKTABLES is treated as the linked
                        // child and the other side as its parent. If both sides are in the array,
                        // Object1 is the child and Object2 the parent.
                        ImportObjectNew curObj = Array.IndexOf(this.SINGLELINKTABLES, curLink.Object1.ObjectType) >= 0 ? curLink.Object1 : curLink.Object2;
                        ImportObjectNew parentObj = Array.IndexOf(this.SINGLELINKTABLES, curLink.Object1.ObjectType) >= 0 ? curLink.Object2 : curLink.Object1;

                        cancel = this.ReportProgress(string.Format("Re-evaluating Linked Objects - {0}", curObj.DefaultName));
                        if (cancel)
                        {
                            return;
                        }
                        try
                        {
                            primaryKeyName = this._importDataTables.GetColumnName(_databaseName, curObj.TableName, "recordid");
                            // GetColumnName returns the column qualified by the data table's name.
                            // Swapping that name for DT makes it refer to the DT alias used in the
                            // join below.
                            primaryKeyName = primaryKeyName.Replace(curObj.TableName, "DT");
                            childDataTableName = this._importDataTables.GetTableName(_databaseName, curObj.TableName);

                            DataDictionary.GetTableInformation(_loggedInUser.mesaDAL, curObj.ObjectType, out ownerDataTableName, out existingTableName);
                            // If the data dictionary gives no owner table or key column, the
                            // generic [dbo].[Objects] table and its [objectid] column are used.
                            if (string.IsNullOrEmpty(ownerDataTableName) || string.IsNullOrEmpty(existingTableName))
                            {
                                ownerDataTableName = "[dbo].[Objects]";
                                existingTableName = "[objectid]";
                            }

                            // The builders are shared by all links, so they are emptied at the
                            // start of each link's queries.
                            queryBuilder.Length = 0;
                            codeBuilder.Length = 0;
                            existingSelectsBuilder.Length = 0;
                            existingGroupByBuilder.Length = 0;
                            // A linked row that was merged into another record (recordid differs
                            // from mainrecordid) takes its own parent row's mainrecordid whenever
                            // the two records' parents have different objectids. Example: the
                            // linked row for record 7 points to main record 3, but the parent of
                            // record 7 has objectid A and the parent of record 3 has B. The row's
                            // mainrecordid then becomes whatever the parent row of record 7 has.
                            queryBuilder.AppendFormat("UPDATE IEO ", new object[0]);
                            queryBuilder.AppendFormat("SET IEO.mainrecordid = IEO2.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("FROM {0} IEO ", sotPrimaryTable);
                            queryBuilder.AppendFormat("INNER JOIN {0} IEO2 ", sotPrimaryTable);
                            queryBuilder.AppendFormat("      ON IEO2.recordid = IEO.recordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO2.objectnumber = @parentnumber ", new object[0]);
                            queryBuilder.AppendFormat("INNER JOIN {0} IEO3 ", sotPrimaryTable);
                            queryBuilder.AppendFormat("      ON IEO3.recordid = IEO.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO3.objectnumber = @parentnumber ", new object[0]);
                            queryBuilder.AppendFormat("WHERE IEO.recordid <> IEO.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO.objectnumber = @linkednumber ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO2.objectid <> IEO3.objectid ", new object[0]);
                            updateParams[0] = MesaDAL.MakeInParam("@parentnumber", SqlDbType.Int, 0, parentObj.ObjectNumber);
                            updateParams[1] = MesaDAL.MakeInParam("@linkednumber", SqlDbType.Int, 0, curObj.ObjectNumber);
                            updateParams[2] = MesaDAL.MakeInParam("@parenttype", SqlDbType.Int, 0, curObj.ParentFieldType);
                            // Cancellation is checked before each database write, so a cancel
                            // stops the work between statements rather than in the middle of one.
                            if (!this.HasBeenCancelled())
                            {
                                this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
                            }
                            else
                            {
                                return;
                            }
                            queryBuilder.Length = 0;
                            // For main linked rows only, this picks an objectid from existing
                            // owner records that share the same parent and the same
                            // duplicate-check values. More than one match gives Guid.Empty,
                            // exactly one reuses its id, and none leaves Ex NULL so NEWID() makes
                            // a fresh id.
                            queryBuilder.AppendFormat("UPDATE IEO ", new object[0]);
                            queryBuilder.AppendFormat("SET IEO.objectid = ", new object[0]);
                            queryBuilder.AppendFormat("CASE WHEN Ex.[numExisting] > 1 ", new object[0]);
                            queryBuilder.AppendFormat(" THEN '{0}' ", Guid.Empty.ToString());
                            queryBuilder.AppendFormat(" ELSE ISNULL(Ex.[objectid], NEWID()) ", new object[0]);
                            queryBuilder.AppendFormat(" END ", new object[0]);
                            queryBuilder.AppendFormat("FROM {0} IEO ", sotPrimaryTable);
                            queryBuilder.AppendFormat("INNER JOIN {0} DT ", childDataTableName);
                            queryBuilder.AppendFormat("      ON {0} = IEO.recordid ", primaryKeyName);
                            queryBuilder.AppendFormat("INNER JOIN {0} RI ", sotPrimaryTable);
                            queryBuilder.AppendFormat("      ON RI.recordid = IEO.recordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND RI.objectnumber = @parentnumber ", new object[0]);
                            // The subquery groups existing records of the parent's item type by
                            // relatedid and each duplicate-check column. MIN picks one id per
                            // group, and COUNT(*) tells whether the group is ambiguous.
                            queryBuilder.AppendFormat("LEFT OUTER JOIN ( ", new object[0]);
                            queryBuilder.AppendFormat("      SELECT MIN(O.{0}) as [objectid] ", existingTableName);
                            queryBuilder.AppendFormat("          , COUNT(*) as [numExisting] ", new object[0]);
                            queryBuilder.AppendFormat("          , O.relatedid as [parentid] ", new object[0]);
                            // Each duplicate-check field adds three matching pieces: a select
                            // column [valueN], a GROUP BY column, and a join condition comparing
                            // [valueN] with the staged value.
                            List<SchemaItem> dupChecks = DataDictionary.GetDuplicateCheckingFields(_loggedInUser.mesaDAL, curObj.ObjectType);
                            for (int k = 0; k < dupChecks.Count; k++)
                            {
                                // When a dup-check field has ItemType 1036 and the object maps a
                                // field of type 1035, the stored value is compared with the staged
                                // value after dbo.fn_RegExClear removes every character outside
                                // A-Z, a-z and 0-9.
                                if (dupChecks[k].ItemType == 1036 && curObj.FindMappedField(1035) != null)
                                {
                                    FieldMap fmPhone = curObj.FindMappedField(1035);
                                    string phoneSqlName = this._importDataTables.GetColumnName(_databaseName, fmPhone.SourceField);
                                    phoneSqlName = phoneSqlName.Replace(fmPhone.SourceField.TableName, "DT");
                                    counter++;

                                    existingSelectsBuilder.AppendFormat("      , O.{0} as [value{1}] ", dupChecks[k].ColumnName, counter);
                                    existingGroupByBuilder.AppendFormat(" , O.{0} ", dupChecks[k].ColumnName);

                                    codeBuilder.AppendFormat(" AND Ex.[value{0}] = dbo.fn_RegExClear({1}, '[^A-Za-z0-9]') ", counter, phoneSqlName);
                                }
                                else
                                {
                                    FieldMap duplicateFilterField = curObj.FindMappedField(dupChecks[k].ItemType);
                                    string dupColumnName = string.Empty;
                                    // Dup-check fields with ItemType 1080 add nothing to the
                                    // match.
                                    if (dupChecks[k].ItemType != 1080)
                                    {
                                        // An unmapped dup-check field is compared against the
                                        // literal 'Nothing'. ISNULL turns NULL stored values into
                                        // 'Nothing' too, so such a field matches existing records
                                        // where that column is NULL or holds 'Nothing'.
                                        if (duplicateFilterField == null)
                                        {
                                            dupColumnName = "'Nothing'";
                                        }
                                        else
                                        {
                                            dupColumnName = this._importDataTables.GetColumnName(_databaseName, duplicateFilterField.SourceField);
                                            dupColumnName = dupColumnName.Replace(duplicateFilterField.SourceField.TableName, "DT");
                                        }
                                        // If no column name could be resolved, the field is left
                                        // out of the match rather than producing a broken
                                        // reference.
                                        if (!string.IsNullOrEmpty(dupColumnName))
                                        {
                                            counter++;
                                            existingSelectsBuilder.AppendFormat("      , ISNULL(O.{0}, 'Nothing') as [value{1}] ", dupChecks[k].ColumnName, counter);
                                            existingGroupByBuilder.AppendFormat(" , O.{0} ", dupChecks[k].ColumnName);
                                            codeBuilder.AppendFormat(" AND Ex.[value{0}] = {1} ", counter, dupColumnName);
                                        }
                                    }
                                }
                            }
                            queryBuilder.Append(existingSelectsBuilder.ToString());
                            queryBuilder.AppendFormat("    FROM {0} O ", ownerDataTableName);
                            queryBuilder.AppendFormat("    WHERE O.itemtype = @parenttype  ", new object[0]);
                            queryBuilder.AppendFormat("    GROUP BY O.relatedid ", new object[0]);
                            queryBuilder.Append(existingGroupByBuilder.ToString());
                            queryBuilder.AppendFormat("      ) Ex ", new object[0]);
                            // The duplicate-check conditions are appended after this ON, so they
                            // become join conditions of the LEFT OUTER JOIN. A record that fails
                            // them leaves Ex NULL instead of dropping the staged row.
                            queryBuilder.AppendFormat("    ON Ex.[parentid] = RI.objectid  ", new object[0]);
                            queryBuilder.Append(codeBuilder.ToString());
                            // Only main rows get a looked-up id here. Duplicate rows inherit it in
                            // the next statement.
                            queryBuilder.AppendFormat("WHERE IEO.recordid = IEO.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO.objectnumber = @linkednumber ", new object[0]);
                            updateParams[0] = MesaDAL.MakeInParam("@parentnumber", SqlDbType.Int, 0, parentObj.ObjectNumber);
                            updateParams[1] = MesaDAL.MakeInParam("@linkednumber", SqlDbType.Int, 0, curObj.ObjectNumber);
                            updateParams[2] = MesaDAL.MakeInParam("@parenttype", SqlDbType.Int, 0, curObj.ParentFieldType);
                            if (!this.HasBeenCancelled())
                            {
                                this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
                            }
                            else
                            {
                                return;
                            }



                            // This statement must run after the lookup above, because each
                            // duplicate linked row copies the objectid its main row has just been
                            // given.
                            queryBuilder.Length = 0;
                            queryBuilder.AppendFormat("UPDATE IEO ", new object[0]);
                            queryBuilder.AppendFormat("SET IEO.objectid = IEO2.objectid ", new object[0]);
                            queryBuilder.AppendFormat("FROM {0} IEO ", sotPrimaryTable);
                            queryBuilder.AppendFormat("INNER JOIN {0} IEO2 ", sotPrimaryTable);
                            queryBuilder.AppendFormat("      ON IEO2.recordid = IEO.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO2.objectnumber = @linkednumber ", new object[]
                            {
                                curObj.ObjectNumber
                            });
                            queryBuilder.AppendFormat("WHERE IEO.recordid <> IEO.mainrecordid ", new object[0]);
                            queryBuilder.AppendFormat("      AND IEO.objectnumber = @linkednumber ", new object[]
                            {
                                curObj.ObjectNumber
                            });
                            updateParams[0] = MesaDAL.MakeInParam("@parentnumber", SqlDbType.Int, 0, parentObj.ObjectNumber);
                            updateParams[1] = MesaDAL.MakeInParam("@linkednumber", SqlDbType.Int, 0, curObj.ObjectNumber);
                            updateParams[2] = MesaDAL.MakeInParam("@parenttype", SqlDbType.Int, 0, curObj.ParentFieldType);
                            if (!this.HasBeenCancelled())
                            {
                                this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
                            }
                            else
                            {
                                return;
                            }
                            queryBuilder.Length = 0;
                            // The link's share of progress is reported only after all three
                            // statements succeed.
                            this.ReportProgress(interval);
                        }
                        catch (Exception err)
                        {
                            // Any failure while handling a link is rethrown as ImportException
                            // tied to the linked object, which ends the whole loop.
                            throw new ImportException(err.Message, curObj);
                        }
                    }
                }
            }
        }
        #endregion
        #region Import Object Handling
        #region Create New Objects
        /// <summary>
        /// For every import object with at least one field mapping, inserts one owner-table row per
        /// staged objectid and then applies its property mappings. The ids come from the ObjectIds
        /// staging table, so for linked objects this depends on the objectids
        /// UpdateImportLinkedFields has written there.
        /// </summary>
        private void CreateObjects()
		{
			bool cancel = this.ReportProgress("Creating Torlaro Items");
			if (!cancel)
			{
				// Each object reports progress twice, once after the insert and once after its
				// properties. With Interval 100 and 5 objects, each report is 100 / 10 = 10.
				double interval = (double)(this.Interval / (float)(this._mappingObject.ImportObjects.Count * 2));
				StringBuilder objectBuilder = new StringBuilder();
                string sotPrimaryTable = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds);
                string sotPrimaryDataTable = StagingTable.GetStagingTable(ImportStagingTables.PrimaryData);
                string ownerDataObjectIdColumn = string.Empty;
				string ownerDataTable = string.Empty;
                string ownerDataObjectKeyColumn = string.Empty;
                string typeColumn = string.Empty;
				string childDataTableName = string.Empty;
				foreach (ImportObjectNew curObject in this._mappingObject.ImportObjects)
				{
					try
					{
						// Objects with no field mappings are skipped, and their two progress
						// shares are never reported.
						if (curObject.FieldMappings.Count > 0)
						{
							cancel = this.ReportProgress(string.Format("Creating Torlaro Items - {0}", curObject.DefaultName));
							if (cancel)
							{
								return;
							}
							ownerDataTable = this.GetObjectTable(curObject.ObjectType, out ownerDataObjectKeyColumn);
							// Only owner tables keyed by objectid also get the type and
							// lastimportid columns. Other tables insert the shorter column list.
							if (MesaUtilsBase.StringsAreEqual(ownerDataObjectKeyColumn, "objectid"))
							{
								typeColumn = "type";
							}
							else
							{
								typeColumn = string.Empty;
							}
							childDataTableName = this._importDataTables.GetTableName(_databaseName, curObject.TableName);

							objectBuilder.Length = 0;
							objectBuilder.AppendFormat("INSERT INTO {0} ", ownerDataTable);
							// The column lists here and the SELECT below must stay in the same
							// order: key, importid, created, modified, access, ownerid, ownersqlid
							// (from sqlid), subtype, then type and lastimportid when present.
							objectBuilder.AppendFormat("({0}, importid, created, modified, access, ownerid, ownersqlid, subtype ", ownerDataObjectKeyColumn);
							if (!string.IsNullOrEmpty(typeColumn))
							{
								objectBuilder.AppendFormat(", {0}, lastimportid ) ", typeColumn);
							}
							else
							{
								objectBuilder.AppendFormat(" ) ", new object[0]);
							}
							objectBuilder.AppendFormat("SELECT {0}.objectid, '{1}', ", sotPrimaryTable, this._importId);
							// modified is set 10 ms after created.
							objectBuilder.AppendFormat(" GETUTCDATE(), DATEADD(MS, 10, GETUTCDATE()), ", new object[0]);
							objectBuilder.AppendFormat(" {0}.[access], {0}.[ownerid], {0}.[sqlid], {0}.[subtype] ", sotPrimaryDataTable);
							if (!string.IsNullOrEmpty(typeColumn))
							{
								objectBuilder.AppendFormat(", {0}, '{1}' ", curObject.ObjectType, this._importId);
							}
							objectBuilder.AppendFormat(" FROM {0} ", sotPrimaryTable);
							// The LEFT OUTER JOIN to the PrimaryData row for this object type
							// supplies access, owner and subtype defaults. If no such row exists,
							// those columns are inserted as NULL.
							objectBuilder.AppendFormat(" LEFT OUTER JOIN {0} ON {0}.objecttype = {1} ", sotPrimaryDataTable, curObject.ObjectType);
							objectBuilder.AppendFormat(" WHERE {0}.objectnumber = {1} ", sotPrimaryTable, curObject.ObjectNumber);
							// With pre-merge, rows that share an objectid are merged into one
							// insert by the GROUP BY. Rows marked Guid.Empty as ambiguous are not
							// inserted at all. Without pre-merge, every staged row for the object
							// number is inserted as it is.
							if (curObject.usesPreMerge)
							{
								objectBuilder.AppendFormat("      AND {0}.objectid <> '{1}' ", sotPrimaryTable, Guid.Empty.ToString());
								objectBuilder.AppendFormat(" GROUP BY {0}.objectid ", sotPrimaryTable);
								objectBuilder.AppendFormat(", {0}.[access], {0}.[ownerid], {0}.[sqlid], {0}.[subtype] ", sotPrimaryDataTable);
							}
							// This insert has no cancellation check beforehand, unlike the
							// property steps after it.
							this._loggedInUser.mesaDAL.RunWork(objectBuilder.ToString(), this._importTimeOut);
							cancel = this.ReportProgress(interval);
							if (cancel)
							{
								return;
							}
							if (this.HasBeenCancelled())
							{
								return;
							}
							// Properties are applied right after this object's rows exist, so the
							// UPDATEs in SetImportProperties have owner rows to join to.
							this.SetImportProperties(curObject);
							cancel = this.ReportProgress(interval);
							if (cancel)
							{
								return;
							}
						}
					}
					catch (Exception err)
					{
						throw new ImportException(err.Message, curObject);
					}
				}
			}
		}

        #endregion
        #region Set Import Properties
        /// <summary>
        /// Goes through an object's property mappings and chooses a writer for each from its
        /// FieldType. Types 3, 4 and 1 go to SetProperty with a fixed column and SQL type. 1026
        /// goes to SetName, 2 to SetSubType, and 5 and 6 to SetUserProperty. Other types are
        /// skipped. Objects of type 4 then get their name built by GetContactNameFields.
        /// </summary>
        private void SetImportProperties(ImportObjectNew curObject)
		{
			if (curObject != null)
			{
				bool cancel = false;
				if (curObject.PropertyMappings.Count > 0)
				{
					FieldMap curField = null;
					string column = string.Empty;
					string dataType = string.Empty;
					for (int i = 0; i < curObject.PropertyMappings.Count; i++)
					{
						curField = curObject.PropertyMappings[i];
						cancel = this.ReportProgress(string.Format("Setting {0} on {1}", curField.DisplayName, curObject.DefaultName));
						if (cancel)
						{
							return;
						}
						// Mappings that ProcessField rejects are skipped without a progress
						// message.
						if (this.ProcessField(curField))
						{
							int fieldType = curField.FieldType;
							// Inside the for loop, continue goes straight to the next mapping, so
							// the cases that end in continue never reach the SetProperty call
							// below. Cases that end in break fall through to it.
							switch (fieldType)
							{
								case 3:
									{
										column = "created";
										dataType = "DATETIME";
										break;
									}
								case 4:
									{
										column = "modified";
										dataType = "DATETIME";
										break;
									}
								case 1:
									{
										column = "inactive";
										dataType = "BIT";
										break;
									}
								case 1026:
									{
										// Objects of type 4 skip SetName here because their name
										// is set afterwards by GetContactNameFields.
										if (curObject.ObjectType == 4)
										{
											continue;
										}
										SetName(curObject, curField);
										continue;
									}
								case 2:
									{
										SetSubType(curObject, curField);
										continue;
									}
								case 5:
								case 6:
									{
										SetUserProperty(curObject, curField);
										continue;
									}
								// An unknown field type clears column and dataType, so the
								// non-empty check below skips the write.
								default:
									{
										column = string.Empty;
										dataType = string.Empty;
										break;
									}
							}
							cancel = this.HasBeenCancelled();
							if (!cancel)
							{
								if (!string.IsNullOrEmpty(column) && !string.IsNullOrEmpty(dataType))
								{
									SetProperty(curObject, curField, column, dataType);
								}
							}
							else
							{
								return;
							}
						}
					}
				}
				cancel = this.HasBeenCancelled();
				if (!cancel)
				{
					// The type-4 contact-name step runs even when the object has no property
					// mappings.
					if (curObject.ObjectType == 4)
					{
						GetContactNameFields(curObject);
					}
				}
				else
				{
					return;
				}
			}
		}

        #endregion
        #region Utility

        /// <summary>
        /// Starts a join chain with an empty list of tables already joined, so the first join onto
        /// the link's primary table is always written.
        /// </summary>
        private bool BuildJoinString(string parentTable, string childTable, ref StringBuilder joinList)
        {
            List<string> joinedTables = new List<string>();
            return this.BuildJoinString(parentTable, childTable, ref joinedTables, ref joinList);
        }
        /// <summary>
        /// Appends LEFT OUTER JOINs that lead from the parent data table to childTable through the
        /// ImportLink between them. It returns false only when the two tables differ, the child is
        /// not yet in extraDataTables, and no link exists. Callers then skip the field. In every
        /// other case it returns true, including when nothing needed joining.
        /// </summary>
        private bool BuildJoinString(string parentTable, string childTable, ref List<string> extraDataTables, ref StringBuilder joinList)
        {
            bool retVal = true;
            // An empty child table needs no join and counts as success.
            if (!string.IsNullOrEmpty(childTable))
            {
                string curTableName = childTable;
                // Joining the parent to itself, or a table already in the list, would repeat an
                // alias, so nothing is appended.
                if (!MesaUtilsBase.StringsAreEqual(curTableName, parentTable) && (!extraDataTables.Contains(curTableName)))
                {
                    ImportLink curLink = this._importDataTables.GetLink(parentTable, childTable);
                    if (curLink != null)
                    {
                        string primaryLinkTableName = MappingObject.GetPrimaryTable(curLink.ParentTable.TableName);
                        // The join onto the link's primary table is written only while the list is
                        // empty. When the list already holds tables, that join is taken to be in
                        // place.
                        if (extraDataTables.Count == 0)
                        {
                            string mainParentColumn = this._importDataTables.GetColumnName(_databaseName, curLink.ParentTable.TableName, curLink.ParentTable.PrimaryColumn);
                            // The first join matches the parent table's primary column to the
                            // link's ParentColumn in the link's primary table.
                            string mainChildColumn = this._importDataTables.GetColumnName(_databaseName, primaryLinkTableName, curLink.ParentColumn);
                            string tableToJoinOnName = this._importDataTables.GetTableName(_databaseName, primaryLinkTableName);
                            joinList.AppendFormat(" LEFT OUTER JOIN {0} ", tableToJoinOnName);
                            joinList.AppendFormat(" ON {0} = {1} ", mainParentColumn, mainChildColumn);

                        }
                        // The child is recorded before its own join is written, so a later call
                        // with the same list does not add it again.
                        extraDataTables.Add(curTableName);
                        // When the child table differs from the link's primary table, a second
                        // join from the link's ChildColumn to the child's primary column reaches
                        // it. Otherwise the first join already covers it.
                        if (!MesaUtilsBase.StringsAreEqual(primaryLinkTableName, curLink.ChildTable.TableName))
                        {
                            string newChildColumn = this._importDataTables.GetColumnName(_databaseName, primaryLinkTableName, curLink.ChildColumn);
                            string newParentColumn = this._importDataTables.GetColumnName(_databaseName, curLink.ChildTable.TableName, curLink.ChildTable.PrimaryColumn);
                            string tableToJoinOnName2 = this._importDataTables.GetTableName(_databaseName, curLink.ChildTable.TableName);
                            joinList.AppendFormat(" LEFT OUTER JOIN {0} ", tableToJoinOnName2);
                            joinList.AppendFormat(" ON {0} = {1} ", newChildColumn, newParentColumn);
                        }
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            return retVal;
        }
        #endregion
        #endregion

        #region Set Object Properties
		/// <summary>
		/// Writes one mapped value into a column of the owner table as CAST(source AS dataType).
		/// Only rows for this object number whose staging row is the main record are updated,
		/// joined through recordid to the object's data table. Any join chain needed to reach the
		/// source table is added to that.
		/// </summary>
		private void SetProperty(ImportObjectNew curObject, FieldMap fieldMap, string column, string dataType)
		{
			try
			{
				if (!string.IsNullOrEmpty(column) && !string.IsNullOrEmpty(dataType))
				{
                    string objId = null;
					string cbTableName = GetObjectTable(curObject.ObjectType, out objId);
					string sotTableName = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds);
					string dtTableName = this._importDataTables.GetTableName(_databaseName, curObject.TableName);
					string sotPrimaryDataTable = StagingTable.GetStagingTable(ImportStagingTables.PrimaryData);
					StringBuilder queryBuilder = new StringBuilder();
					StringBuilder setstatementBuilder = new StringBuilder();
					StringBuilder joinBuilder = new StringBuilder();
					setstatementBuilder.AppendFormat("{0} = ", MesaUtilsBase.QuoteName(column));
                    string sourceColumnName = this._importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
					// A static-string source needs no joins, because its column expression is used
					// on its own.
					if (fieldMap.SourceField.IsStaticString)
					{
						setstatementBuilder.AppendFormat(" CAST({0} AS {1}) ", sourceColumnName, dataType);
					}
					else
					{
						if (BuildJoinString(curObject.TableName, fieldMap.SourceField.TableName, ref joinBuilder))
						{
							setstatementBuilder.AppendFormat(" CAST({0} AS {1}) ", sourceColumnName, dataType);
						}
						else
						{
							// When no join path to the source table exists, the property is left
							// unchanged and no error is raised.
							return;
						}
					}
					queryBuilder.AppendFormat("UPDATE {0} ", cbTableName);
					queryBuilder.AppendFormat("SET {0} ", setstatementBuilder);
					queryBuilder.AppendFormat("FROM {0} ", cbTableName);
					queryBuilder.AppendFormat("INNER JOIN {0} ON {0}.objectid = {1}.{2} ", sotTableName, cbTableName, objId);
					queryBuilder.AppendFormat("  AND {0}.objectnumber = @objectnumber ", sotTableName);
					// Limiting the update to main records stops merged duplicates from writing the
					// same owner row more than once.
					queryBuilder.AppendFormat("  AND {0}.recordid = {0}.mainrecordid ", sotTableName);
					queryBuilder.AppendFormat("INNER JOIN {0} ON {0}.recordid = {1}.recordid ", dtTableName, sotTableName);
					if (joinBuilder.Length > 0)
					{
						queryBuilder.Append(joinBuilder);
					}
					// The non-empty check is appended after the last join as a WHERE condition, so
					// rows with an empty source value are not updated.
					queryBuilder.AppendFormat(" WHERE DATALENGTH({0}) > 0 ", sourceColumnName);
					SqlParameter[] updateParams = new SqlParameter[]
					{
						MesaDAL.MakeInParam("@objectnumber",SqlDbType.Int, 0, curObject.ObjectNumber)
					};


					this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
				}
			}
			catch (Exception err)
			{
				// Failures are rethrown with both the object and the field attached.
				throw new ImportException(err.Message, curObject, fieldMap);
			}
		}

        /// <summary>
        /// Sets subtype by matching the mapped source text against MesaSysSubTypes labels for this
        /// object type. Nothing happens if either argument is null.
        /// </summary>
        private void SetSubType(ImportObjectNew curObject, FieldMap fieldMap)
		{
			try
			{
				// This method has no BuildJoinString step, so the source column has to come from
				// the object's own data table, which is the only one joined.
				if (curObject != null && fieldMap != null)
				{
					string objId = null;
					string cbTableName = GetObjectTable(curObject.ObjectType, out objId);
					string sotTableName = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds);
					StringBuilder queryBuilder = new StringBuilder();
					queryBuilder.AppendFormat("UPDATE {0} ", cbTableName);
					queryBuilder.AppendFormat("SET [subtype] = [MesaSysSubTypes].subtype ", new object[0]);
					queryBuilder.AppendFormat("FROM {0} ", cbTableName);
					queryBuilder.AppendFormat("INNER JOIN {0} ON {0}.objectid = {1}.{2} ", sotTableName, cbTableName, objId);
					queryBuilder.AppendFormat("  AND {0}.objectnumber = @objectnumber ", sotTableName);
					queryBuilder.AppendFormat("  AND {0}.recordid = {0}.mainrecordid ", sotTableName);
					string dtTableName = this._importDataTables.GetTableName(_databaseName, curObject.TableName);
					queryBuilder.AppendFormat("INNER JOIN {0} ", dtTableName);
					queryBuilder.AppendFormat("ON {0}.recordid = {1}.recordid ", dtTableName, sotTableName);
					string sourceColumnName = this._importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
					queryBuilder.AppendFormat("INNER JOIN [MesaSysSubTypes] ON ", new object[0]);
					// COLLATE Latin1_General_CI_AS makes the label comparison case-insensitive, so
					// a staged value "gold" matches the label "Gold".
					queryBuilder.AppendFormat("[MesaSysSubTypes].label COLLATE Latin1_General_CI_AS = {0} ", sourceColumnName);
					queryBuilder.AppendFormat("AND [MesaSysSubTypes].objecttype = @objecttype ", new object[0]);
					// Only subtype rows with deleted NULL or 0 count. Owner rows whose text
					// matches no such label are dropped by the inner join and keep their subtype.
					queryBuilder.AppendFormat("AND ([MesaSysSubTypes].deleted IS NULL ", new object[0]);
					queryBuilder.AppendFormat("OR [MesaSysSubTypes].deleted = 0) ", new object[0]);
					SqlParameter[] updateParams = new SqlParameter[]
					{
						MesaDAL.MakeInParam("@objectnumber",SqlDbType.Int, 0, curObject.ObjectNumber),
						MesaDAL.MakeInParam("@objecttype",SqlDbType.Int, 0, curObject.ObjectType)
					};
					this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);


				}
			}
			catch (Exception err)
			{
				throw new ImportException(err.Message, curObject, fieldMap);
			}
		}

		/// <summary>
		/// Sets the owner record's name with a fallback chain. The mapped source is used if it is
		/// non-empty, then the PrimaryData name for the object type if that is non-empty, then the
		/// object's DefaultName. A static-string source is written directly with no fallbacks.
		/// </summary>
		private void SetName(ImportObjectNew curObject, FieldMap fieldMap)
		{
			StringBuilder queryBuilder = new StringBuilder();
			try
			{
				if (curObject != null)
				{
                    string objId = null;
					string cbTableName = this.GetObjectTable(curObject.ObjectType, out objId);
					string sotTableName = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds);
					string dtTableName = this._importDataTables.GetTableName(_databaseName, curObject.TableName);
					string sotPrimaryDataTable = StagingTable.GetStagingTable(ImportStagingTables.PrimaryData);
					bool isManual = false;
					StringBuilder joinBuilder = new StringBuilder();
					queryBuilder.AppendFormat("UPDATE {0} ", cbTableName);
					queryBuilder.AppendFormat("SET [name] =  ", new object[0]);
					if (fieldMap != null)
					{
						string sourceColumnName = this._importDataTables.GetColumnName(_databaseName, fieldMap.SourceField);
						// For a static string, SET [name] gets the source expression alone, with
						// no CASE and no PrimaryData join.
						if (fieldMap.SourceField.IsStaticString)
						{
							isManual = true;
							queryBuilder.AppendFormat("{0} ", sourceColumnName);
						}
						else
						{
							if (this.BuildJoinString(curObject.TableName, fieldMap.SourceField.TableName, ref joinBuilder))
							{
								// The source is converted to nvarchar(255) and used only when
								// DATALENGTH shows it is non-empty. Example: an empty source with
								// a PrimaryData name "Acme" gives "Acme", and if both are empty
								// the result is DefaultName.
								queryBuilder.AppendFormat("CASE WHEN DATALENGTH({0}) > 0 ", sourceColumnName);
								queryBuilder.AppendFormat("THEN CONVERT(nvarchar(255), {0}) ", sourceColumnName);
							}
							else
							{
								// Without a join path, the CASE starts with the fallback branches
								// alone, so the source field is ignored.
								queryBuilder.Append("CASE ");
							}
						}
					}
					else
					{
						// With no field map, only the PrimaryData name and DefaultName fallbacks
						// apply, and the data table is not joined.
						queryBuilder.Append("CASE ");
					}
					if (!isManual)
					{
						queryBuilder.AppendFormat("WHEN DATALENGTH({0}.name) > 0 THEN {0}.name ", sotPrimaryDataTable);
						// DefaultName is put into a quoted SQL literal after PrepareSqlString
						// processes it.
						queryBuilder.AppendFormat("ELSE '{0}' END ", MesaUtilsBase.PrepareSqlString(curObject.DefaultName));
					}
					queryBuilder.AppendFormat("FROM {0} ", cbTableName);
					queryBuilder.AppendFormat("INNER JOIN {0} ON {0}.objectid = {1}.{2} ", sotTableName, cbTableName, objId);
					queryBuilder.AppendFormat("  AND {0}.objectnumber = @objectnumber ", sotTableName);
					queryBuilder.AppendFormat("  AND {0}.recordid = {0}.mainrecordid ", sotTableName);
					if (fieldMap != null)
					{
						queryBuilder.AppendFormat("INNER JOIN {0} ON {0}.recordid = {1}.recordid ", dtTableName, sotTableName);
						queryBuilder.Append(joinBuilder);
					}
					if (!isManual)
					{
						// A LEFT OUTER JOIN keeps every owner row even when no PrimaryData row
						// exists. The name then falls through to DefaultName.
						queryBuilder.AppendFormat("LEFT OUTER JOIN {0} ON {0}.objecttype = @objecttype ", sotPrimaryDataTable);
					}
					SqlParameter[] updateParams = new SqlParameter[]
					{
						MesaDAL.MakeInParam("@objectnumber",SqlDbType.Int, 0, curObject.ObjectNumber),
						MesaDAL.MakeInParam("@objecttype",SqlDbType.Int, 0, curObject.ObjectType)
					};
					this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
				}
			}
			catch (Exception err)
			{
				throw new ImportException(err.Message, curObject, fieldMap);
			}
		}



        /// <summary>
        /// Builds contact names for an object that has at least one field mapping. It fills the
        /// ContactNames staging table, hands each mapping to GetContactNameField with a target
        /// column and preferred value, and then calls ProcessContactNames and SetContactName in
        /// that order.
        /// </summary>
        private void GetContactNameFields(ImportObjectNew contactObject)
		{
			if (contactObject != null && contactObject.FieldMappings.Count > 0)
			{
				// The staging rows must exist before any name field is written to them.
				this.PrepareContactTable(contactObject);
				FieldMap curField = null;
				string contactColumn = string.Empty;
				int preferredVal = -1;
				for (int i = 0; i < contactObject.FieldMappings.Count; i++)
				{
					// Both values are reset for every mapping, so a column chosen for one mapping
					// cannot carry over to the next.
					preferredVal = -1;
					contactColumn = string.Empty;
					curField = contactObject.FieldMappings[i];
					// Type 1026 maps to name with preferred value 1, and 1500 maps to fullname
					// with 0. 1078, 1499 and 1079 map to first, middle and last name with -1. Any
					// other type gets an empty column and -1.
					switch (curField.FieldType)
					{
						case 1026:
							{
								preferredVal = 1;
								contactColumn = "name";
								break;
							}
						case 1500:
							{
								preferredVal = 0;
								contactColumn = "fullname";
								break;
							}
						case 1078:
							{
								preferredVal = -1;
								contactColumn = "firstname";
								break;
							}
						case 1499:
							{
								preferredVal = -1;
								contactColumn = "middlename";
								break;
							}
						case 1079:
							{
								preferredVal = -1;
								contactColumn = "lastname";
								break;
							}
						default:
							{
								preferredVal = -1;
								contactColumn = string.Empty;
								break;
							}
					}
					// GetContactNameField is called for every mapping, including those whose
					// column is empty.
					this.GetContactNameField(contactObject, curField, contactColumn, preferredVal);
				}



				this.ProcessContactNames(contactObject);
				this.SetContactName(contactObject);
			}
		}
		/// <summary>
		/// Copies the staged (recordid, objectid) pairs for this object number into the
		/// ContactNames staging table. Later contact-name steps work from those rows.
		/// </summary>
		private void PrepareContactTable(ImportObjectNew contactObject)
		{
			try
			{
				string contactIdsTable = StagingTable.GetStagingTable(ImportStagingTables.ContactNames);
                string sotPrimaryTable = StagingTable.GetStagingTable(ImportStagingTables.ObjectIds);
				StringBuilder queryBuilder = new StringBuilder();
				queryBuilder.AppendFormat(" INSERT INTO {0} ", contactIdsTable);
				queryBuilder.AppendFormat(" (objectnumber, recordid, objectid) ", new object[0]);
				queryBuilder.AppendFormat(" SELECT @objectnumber, recordid, objectid ", new object[0]);
				queryBuilder.AppendFormat(" FROM {0} ", sotPrimaryTable);
				queryBuilder.AppendFormat(" WHERE objectnumber = @objectnumber ", new object[0]);
				// With pre-merge, only main records with a real objectid are copied, which are the
				// same rows CreateObjects inserted for a pre-merged object.
				if (contactObject.usesPreMerge)
				{
					queryBuilder.AppendFormat(" AND recordid = mainrecordid ", sotPrimaryTable);
					queryBuilder.AppendFormat(" AND objectid <> '{0}' ", Guid.Empty.ToString());
				}
				SqlParameter[] updateParams = new SqlParameter[]
				{
					MesaDAL.MakeInParam("@objectnumber",SqlDbType.Int, 0, contactObject.ObjectNumber)
				};
				this._loggedInUser.mesaDAL.RunWork(queryBuilder.ToString(), this._importTimeOut, updateParams);
			}
			catch (Exception err)
			{
				// Failures are rethrown as ImportException tied to the contact object.
				throw new ImportException(err.Message, contactObject);
			}
		}
        #endregion
    }
}
