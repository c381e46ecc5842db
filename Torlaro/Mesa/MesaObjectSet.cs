using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Represents a set of MesaObjects and their primary field data.
	/// </summary>
	public class MesaObjectSet
	{
		#region Data Members and Public Properties
		// Each MesaObject has a OwnerId and Access that define access to that object.

		/// <summary> The MesaObjId for the main MesaObject in the Set. </summary>
		private Guid mesaObjId = Guid.Empty;
		/// <summary> The LookupData for the names of other MesaObjects required for this
		/// MesaObject (e.g. CurrencyId for a MesaObject with a Currency link is required
		/// to display the Currency Id.) </summary>
		public LookupData LookupDataRelatedList = new LookupData();
		/// <summary> The DataSet containing the main MesaObject and most likely any related
		/// MesaObjects. </summary>
		public DataSet DSFormData = new DataSet("MesaBaseFormData");
		/// <summary> A hash table of all the MesaObjects that make up this MesaObjectSet. </summary>
		public Hashtable HshTblMesaObjects = new Hashtable(10);
		/// <summary> An array list of all the MesaObjects that make up this MesaObjectSet.  This
		/// list is the same as the hashtable, but it is sequential and allows access by numbers 
		/// rather than text strings. </summary>
		public ArrayList MesaObjectsArray = new ArrayList(10);
		/// <summary> Optionally limits the MesaObject query to a certain MesaObject type. </summary>
		private int limitType;
		/// <summary> Optionally limits the MesaObject query to display certain MesaObject sub-types.
		/// The sub-types can be the total number of an applicable sub-type, or a list of the same type
		/// Of MesaObjects. </summary>
		private string limitSubTypes = string.Empty;
		/// <summary> Optionally defines if properites that are inactive should be returned. </summary>
		private bool findInactives = false;
		/// <summary> Optionally indicates the data operations should read or write
		/// the RelatedList with the results (the RelatedList are usually related,
		/// or ObjectLookup items.</summary>
		private bool withRelatedList = false;
		/// <summary> String to add to the end of object lookup string.  i.e. ShowEmployeeNo for 
		/// Employee fields. </summary>
		public string RelatedListAppend = string.Empty;
		/// <summary> The primary Guid for the primary (primary table) MesaObject in
		/// the MesaObjectSet. </summary>
		public Guid MesaObjId
		{
			get { return mesaObjId; }
			set { mesaObjId = value; }
		}//MesaObjId
		/// <summary> Optionally limits the MesaObject query to a certain MesaObject type. </summary>
		public int LimitType
		{
			get { return limitType; }
			set { limitType = value; }
		}//LimitType
		/// <summary> Optionally limits the MesaObject query to display certain MesaObject sub-types.
		/// The sub-types can be the total number of an applicable sub-type, or a list of the same type
		/// Of MesaObjects. </summary>
		public string LimitSubTypes
		{
			get { return limitSubTypes; }
			set { limitSubTypes = value; }
		}//LimitSubTypes
		/// <summary> The number of MesaObjects inside this MesaObjectSet. </summary>
		public int Count
		{
			get
			{
				// The count comes from the hashtable, not from MesaObjectsArray.
				if (HshTblMesaObjects != null)
				{
					return HshTblMesaObjects.Count;
				}//if not null
				return 0;
			}//get
		}//Count
		/// <summary> Optionally defines if properites that are inactive should be returned. </summary>
		public bool FindInactives
		{
			get { return findInactives; }
			set { findInactives = value; }
		}//FindInactives
		/// <summary> Optionally indicates the data operations should read or write
		/// the RelatedList with the results (the RelatedList are usually related,
		/// or ObjectLookup items.  WithRelatedList indicates if these results are
		/// returned. </summary>
		public bool WithRelatedList
		{
			get { return withRelatedList; }
			set { withRelatedList = value; }
		}//WithRelatedList
		#endregion

		#region Constructors
		/// <summary> A set of MesaObjects that represents the MesaObject form and all the
		/// related data. </summary>
		public MesaObjectSet()
		{
		}//MesaObjectSet Constructor
		#endregion

		#region Methods for adding, removing, and retrieving MesaObjects
		/// <summary> Clears the MesaObjectSet back to blank state. </summary>
		public void Clear()
		{
			if (LookupDataRelatedList != null)
			{
				LookupDataRelatedList.Clear();
			}//if not null
			if (HshTblMesaObjects != null)
			{
				HshTblMesaObjects.Clear();
			}//if not null
			if (MesaObjectsArray != null)
			{
				MesaObjectsArray.Clear();
			}//if not null
			if (DSFormData != null)
			{
				// Tables.Clear drops the table definitions, while DataSet.Clear only removes rows.
				// Both are called so the next load starts with no tables.
				DSFormData.Tables.Clear();
				DSFormData.Clear();
			}//if not null
		}//Clear

		/// <summary> Adds a MesaObject to the MesaObjectSet. </summary>
		/// <param name="mesaObj">A MesaObject.</param>
		/// <param name="asRelated">True if this object is added as a related object. </param>
		public void Add(MesaObject mesaObj, bool asRelated)
		{
			if (mesaObj != null)
			{
				NameGuidType ngType = null;
				if (asRelated)
				{
					ngType = mesaObj.GetNameGuidType();
					LookupDataRelatedList.Add(ngType);
				}
				else
				{
					// The key is the ObjectId string. A duplicate id is silently ignored, and the
					// array and the hashtable stay in step.
					string key = mesaObj.ObjectId.ToString();
					if (!HshTblMesaObjects.ContainsKey(key))
					{
						HshTblMesaObjects.Add(key, mesaObj);
						MesaObjectsArray.Add(mesaObj);
					}//if not already in the hashtable
				}//else not related
			}//if not null
		}//Add

		/// <summary> Remove a MesaObject from the MesaObjectSet. </summary>
		public void Remove(Guid mesaObjId)
		{
			if (Guid.Empty != mesaObjId)
			{
				LookupDataRelatedList.Remove(mesaObjId);
				string key = mesaObjId.ToString();
				if (!HshTblMesaObjects.ContainsKey(key))
				{
					foreach (DictionaryEntry entry in HshTblMesaObjects)
					{
						MesaObject storedObj = entry.Value as MesaObject;
						if (storedObj != null && storedObj.ObjectId == mesaObjId)
						{
							key = entry.Key.ToString();
							break;
						}//if same object id
					}//for each stored object
				}//if not stored under the plain id
				if (HshTblMesaObjects.ContainsKey(key))
				{
					MesaObjectsArray.Remove(HshTblMesaObjects[key]);
					HshTblMesaObjects.Remove(key);
				}//if in the hashtable
			}//if has a mesa id
		}//Remove

		/// <summary> Fills a MesaObjectSet that would contain all the data that makes up a form. </summary>
		/// <param name="mesaObjIdToGet">Identifies the parent form or main form object for the form set.</param>
		/// <param name="getRelatedList">True, if you want the results to return the related list.</param>
		/// <param name="relatedListAppend">String to append to related list params used for lookups.</param>
		public void Prepare(Guid mesaObjIdToGet, bool getRelatedList, string relatedListAppend)
		{
			// The set is cleared first so tables and objects from a previous load are not mixed
			// with the next one.
			Clear();
			mesaObjId = mesaObjIdToGet;
			withRelatedList = getRelatedList;
			RelatedListAppend = relatedListAppend;
		}//Prepare

		/// <summary> Gets a specific MesaObject from the MesaObjectSet by its form type. </summary>
		public MesaObject GetMesaObjectWithFormAndType(string formType)
		{
			MesaObject mesaObject = null;
			// The type check returns null for a missing key or a value that is not a MesaObject,
			// instead of throwing on the cast.
			if (HshTblMesaObjects.ContainsKey(formType) && HshTblMesaObjects[formType] is MesaObject)
			{
				mesaObject = (MesaObject)HshTblMesaObjects[formType];
			}//has the form
			return mesaObject;
		}//Get MesaObject With FormType
		#endregion

		#region Wire MesaObjects Back Together
		/// <summary> Given the parent dataset in the MesaObject this assigns the appropriate
		/// dataset to the child MesaObjects. </summary>
		public void BuildMesaObjectsFromReturnedData()
		{
			//Build each dataset table into a MesaObject dataset.
			DataTable tbl = null;
			string tableName = string.Empty;
			// Converted table names are gathered here and removed only after the loop. Removing
			// tables inside the indexed loop would shift the indexes and skip tables.
			ArrayList arlstDeleteTables = new ArrayList(DSFormData.Tables.Count);

			// Go through the tables and decide what goes where...
			for (int i = 0; i < DSFormData.Tables.Count; i++)
			{
				tbl = DSFormData.Tables[i];
				// Only tables named "properties_<name>" start an object. The length check skips a
				// table named exactly "properties_", which would give an empty name. For example,
				// "properties_main" gives the name "main".
				if (tbl.TableName.StartsWith("properties_")
					&& tbl.TableName.Length > "properties_".Length)
				{
					tableName = tbl.TableName.Substring("properties_".Length,
						tbl.TableName.Length - "properties_".Length);
					// This call only adds names to arlstDeleteTables and never removes tables
					// itself, so the loop above keeps valid indexes.
					DataTablesToMesaObject(tableName, LookupDataRelatedList, ref arlstDeleteTables);
				}//if properties rows
			}//for each table, move the data into it's proper mesa object

			// Move the lookup data into the LookupDataRelatedList
			if (DSFormData.Tables.Contains("objects"))
			{
				LookupDataRelatedList.DSObjects.Merge(DSFormData.Tables["objects"]);
				arlstDeleteTables.Add("objects");
			}//has lookup

			//Delete the tables that have already been converted from the table list. 
			for (int i = 0; i < arlstDeleteTables.Count; i++)
			{
				tableName = arlstDeleteTables[i].ToString();
				if (tableName.Length > 0 && DSFormData.Tables.Contains(tableName))
				{
					DSFormData.Tables.Remove(tableName);
				}//if table is in data set
			}//for each table that needs to be removed
		}//BuildMesaObjectsFromReturnedData

		/// <summary> Builds a MesaObject from the properties, items and bulk items tables
		/// of the given name (copies the table data). </summary>
		/// <param name="tableName">The name of the object tables without their prefix.</param>
		/// <param name="lookupData">The lookup data of the set.</param>
		/// <param name="arlstDeleteTables">Receives the names of the tables that were converted.</param>
		private void DataTablesToMesaObject(string tableName, LookupData lookupData, ref ArrayList arlstDeleteTables)
		{
			string objInfoTblName = "properties_" + tableName;
			if (tableName.Length > 0 && DSFormData.Tables.Contains(objInfoTblName))
			{
				// The properties table is queued for deletion before the row and column checks. An
				// empty or too narrow properties table is therefore still removed, and no object
				// is built from it.
				arlstDeleteTables.Add(objInfoTblName);

				DataTable tblInfo = DSFormData.Tables[objInfoTblName];

				// Create the MesaObject and fill in the data.
				if ((tblInfo != null)
					&& (tblInfo.Rows.Count > 0)
					&& (tblInfo.Columns.Count >= 10))
				{
					MesaObject mesaObj = null;
					DataRow ri = tblInfo.Rows[0];
					int subType = 0;
					// Columns 0 and 1 are cast directly, so a DBNull value there throws
					// InvalidCastException. The other columns are type checked and fall back to
					// defaults.
					Guid objectId = (Guid)ri[0];
					int objectType = (int)ri[1];
					string name = ri[2].ToString();
					if (ri[3] is int)
					{
						subType = (int)ri[3];
					}//if sub type
					bool inactive = MesaUtilsBase.ParseBoolean(ri[9], false);
					mesaObj = new MesaObject(objectId, name, objectType, subType, inactive, false);
					mesaObj.Access = (ri[7] is int) ? (AccessLevel)ri[7] : AccessLevel.None;
					mesaObj.Priority = (MesaObjectPriority)((ri[8] is int) ? ((int)ri[8]) : (int)MesaObjectPriority.None);
					mesaObj.SubType = (ri[3] is int) ? ((int)ri[3]) : 0;
					mesaObj.Inactive = (ri[9] is bool) ? ((bool)ri[9]) : false;
					mesaObj.Created = (ri[4] is DateTime) ? ((DateTime)ri[4]) : DateTime.MinValue;
					mesaObj.Modified = (ri[5] is DateTime) ? ((DateTime)ri[5]) : DateTime.MinValue;
					mesaObj.OwnerId = (ri[6] is Guid) ? ((Guid)ri[6]) : Guid.Empty;
					// Old values are recorded after every field is assigned, so the baseline
					// matches the loaded data rather than the constructor defaults.
					mesaObj.SetOldValues();
					// Add the MesaObject to the list and to the hash table.
					if (!HshTblMesaObjects.ContainsKey(tableName))
					{
						MesaObjectsArray.Add(mesaObj);
						HshTblMesaObjects.Add(tableName, mesaObj);
					}//if not already in the hashtable

					//Attach the Items through a merge
					objInfoTblName = "items_" + tableName;
					if (DSFormData.Tables.Contains(objInfoTblName))
					{
						mesaObj.DSMesaObject.Merge(DSFormData.Tables[objInfoTblName]);
						// Merge keeps the source table name "items_<name>". The table is renamed
						// because later code reads it as "items".
						mesaObj.DSMesaObject.Tables[objInfoTblName].TableName = "items";
						// The object's name is appended as an item row. This assumes the items
						// table has the item type in column 0 and the value in column 1.
						mesaObj.DSMesaObject.Tables["items"].Rows.Add(new object[] { 
						   (int)MesaItemTypes.Name, name });
						arlstDeleteTables.Add(objInfoTblName);
					}//if there are extra items

					//Table 3 is the bulk data -- add it also.
					objInfoTblName = "itemsbulk_" + tableName;
					if (DSFormData.Tables.Contains(objInfoTblName))
					{
						mesaObj.DSMesaObject.Merge(DSFormData.Tables[objInfoTblName]);
						mesaObj.DSMesaObject.Tables[objInfoTblName].TableName = "itemsbulk";
						arlstDeleteTables.Add(objInfoTblName);
					}//if there is bulk data
					mesaObj.VerifyTables();
					// Dates are converted before AcceptChanges so the converted values become the
					// unchanged original state. In the reverse order the converted rows would stay
					// marked Modified.
					ConvertObjectDates(ref mesaObj, true); 
					mesaObj.DSMesaObject.AcceptChanges();
				}//if there is data for this object
			}//if table name is valid
		}//DataTablesToMesaObject

		#endregion

		/// <summary>
		/// Creates a single data set from the objects in this set. 
		/// </summary>
		public System.Data.DataSet GetObjectsAsDataset()
		{
			System.Data.DataSet dset = null;
			try
			{
				System.Data.DataSet dsObjectTemp = new System.Data.DataSet();
				MesaObject mesaObj = null;
				int numAddedIndex = 0;
				string nameOfNewGuids = null;
				List<SchemaItem> schemaItems = new List<SchemaItem>();
				System.Collections.ArrayList arlstId = new System.Collections.ArrayList();
				System.Collections.IDictionaryEnumerator ie = HshTblMesaObjects.GetEnumerator();
				// Go through the objects collection and add each item to the dataset.
				while (ie.MoveNext())
				{
					numAddedIndex++;
					mesaObj = ie.Value as MesaObject;
					if (mesaObj != null)
					{
						// The schema is fetched once, on the first valid object, using LimitType
						// rather than each object's own type. The same item id list is then used
						// for every object.
						if (numAddedIndex == 1)
						{
							MesaSchema.Instance.GetObjectFormItems(limitType, ref schemaItems);
							foreach (SchemaItem schemaItem in schemaItems)
							{
								arlstId.Add(schemaItem.ItemType);
							}
						}//if first, get the schema
						AppendDataSet(mesaObj, arlstId, ref dsObjectTemp, true, true, ref nameOfNewGuids, true);
					}//if mesa object is valid
				}//for each object
				dset = dsObjectTemp;
			}//try
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}//catch 
			// The result is null if an exception was handled above.
			return dset;
		}//GetObjectsAsDataset

        /// <summary> Given a valid MesaObject, and a valid DataSet,this will append the DataSet with a new row filled
        /// with the column data from the MesaObject.  Only the items specified in the ArrayList of Integers 
        /// (list of ItemTypes) will be copied over.  dsAddTo must not be null, and it must have two tables (at
        /// least... one for the data for the IDs, and one for the mapping of the IDs to Labels). arlstIdToCopy 
        /// is an array list of integers representing the IDs of the items. </summary>
        private string AppendDataSet(MesaObject mesaObj, System.Collections.ArrayList arlstIdToCopy, ref DataSet dsAddTo, bool getItems, bool getItemsBulk, ref string newGuidItems, bool getAllField)
        {
            // Returns an empty string on success, otherwise an error text. Nothing is added when
            // dsAddTo or mesaObj is null or the object has no tables.
            string strRet = string.Empty;
            int idMesaSchemaItem = 0;
            Guid tmpGuid = Guid.Empty;
            System.Text.StringBuilder newGuidSrt = new System.Text.StringBuilder(255);
            if (dsAddTo != null && mesaObj != null
                && mesaObj.DSMesaObject.Tables.Count > 0)
            {
                try
                {
                    int paramIndex = 0;
                    // Add the object data table and the object schema table if it does not 
                    // exist.  This is a safe block...
                    if (!dsAddTo.Tables.Contains("objectdata"))
                    {
                        strRet = CreateObjectDataTable(mesaObj.ObjectType, arlstIdToCopy, ref dsAddTo, getItems, getItemsBulk, getAllField);
                        if (strRet.Length > 0)
                        {
                            // There was no table created, return the error string.
                            return strRet;
                        }//if error creating the table
                    }//if the table does not exist
                    System.Data.DataTable tblObjects = dsAddTo.Tables["objectdata"];
                    if (tblObjects == null)
                    {
                        return "ERROR:  Unable to create object data table.";
                    }//if there was no table created
                    // The nine values match, in order, the nine fixed columns created in
                    // CreateObjectDataTable. The "Owner" column is left as DBNull.
                    object[] row = new object[9];
                    // Add the object type and constant value params...
                    row[paramIndex++] = mesaObj.ObjectId;
                    row[paramIndex++] = mesaObj.ObjectType;
                    row[paramIndex++] = mesaObj.Name;
                    row[paramIndex++] = mesaObj.Access;
                    row[paramIndex++] = mesaObj.Priority;
                    row[paramIndex++] = mesaObj.OwnerId;
                    row[paramIndex++] = DBNull.Value;
                    row[paramIndex++] = mesaObj.SubType;
                    row[paramIndex++] = mesaObj.Inactive;
                    // "objectid" is the primary key, so adding a second row with the same ObjectId
                    // throws ConstraintException. The outer catch turns that into the returned
                    // message.
                    DataRow newRow = tblObjects.Rows.Add(row);

                    string strColumnName = string.Empty;

                    // Parse the object data and copy the data over.
                    if (getItems)
                    {
                        DataTable tblItems = mesaObj.DSMesaObject.Tables["items"];
                        DataRow rowItems = null;
                        // item name = index 0, value = index 1
                        for (int rowIndex = 0; rowIndex < tblItems.Rows.Count; rowIndex++)
                        {
                            rowItems = tblItems.Rows[rowIndex];
                            // Skip the meta items, they are not a useful property.
                            if (rowItems[0] is int)
                            {
                                idMesaSchemaItem = (int)rowItems[0];
                                if (idMesaSchemaItem > 0)
                                {
                                    bool addItem = true;
                                    // A null list means every item id is copied.
                                    if (arlstIdToCopy != null && (arlstIdToCopy.Contains(idMesaSchemaItem) == false))
                                    {
                                        addItem = false;
                                    }//if the list does not contain the id
                                    if (addItem)
                                    {
                                        strColumnName = idMesaSchemaItem.ToString();
                                        //Skip adding the name, it is already added when the 
                                        // object data is created.
                                        if (strColumnName != ((int)MesaItemTypes.Name).ToString())
                                        {
                                            // Items without a matching column are dropped
                                            // silently. Columns exist only for ids added in
                                            // CreateObjectDataTable.
                                            if (tblObjects.Columns.Contains(strColumnName))
                                            {
                                                try
                                                {
                                                    newRow[strColumnName] = rowItems[1];
                                                    // When validation bit 4 is set for the item, the
                                                    // value is parsed as a Guid and non-empty values are
                                                    // collected comma-separated. For example, two such
                                                    // items give "g1,g2".
                                                    if ((MesaSchema.Instance.MesaItemValidations.GetValidationBits(idMesaSchemaItem)
                                                        & 4) != 0)
                                                    {
                                                        tmpGuid = MesaUtilsBase.ParseGuid(rowItems[1]);
                                                        if (tmpGuid != Guid.Empty)
                                                        {
                                                            if (newGuidSrt.Length > 0)
                                                            {
                                                                newGuidSrt.Append(",");
                                                            }//if more than one
                                                            newGuidSrt.Append(tmpGuid);
                                                        }//if not empty
                                                    }//if this is a lookup item
                                                }//try
                                                catch (System.FormatException fEx)
                                                {
                                                    // Indicate when the error occurs
                                                    strRet = string.Format("ERROR:  Unable to convert a field from the field Id {0} in the record named '{1}'.  The database data must be reviewed to proceed.\r\n\r\nMessage:\r\n{2}", idMesaSchemaItem, mesaObj.Name, fEx.Message);
                                                    return strRet;
                                                }//catch
                                                catch (System.Exception fEx)
                                                {
                                                    // Indicate when the error occurs
                                                    strRet = string.Format("ERROR:  Unable to convert a field from the field Id {0} in the record named '{1}'.  The database data must be reviewed to proceed.\r\n\r\nMessage:\r\n{2}", idMesaSchemaItem, mesaObj.Name, fEx.Message);
                                                    return strRet;
                                                }//catch
                                            }//if the table has a column for this object
                                        }//if we are not adding the name
                                    }//if we should be adding the item
                                }//if valid item
                            }//if it is an int
                        }//for each item data in the mesa object
                    }//if not use only bulk

                    // Parse the object data bulk table and copy the data over.
                    if (getItemsBulk)
                    {
                        DataTable tblBulkItems = mesaObj.DSMesaObject.Tables["itemsbulk"];
                        DataRow rowBulkItems = null;
                        // item name = index 0, value = index 1
                        for (int rowIndex = 0; rowIndex < tblBulkItems.Rows.Count; rowIndex++)
                        {
                            rowBulkItems = tblBulkItems.Rows[rowIndex];
                            if (rowBulkItems[0] is int)
                            {
                                idMesaSchemaItem = (int)rowBulkItems[0];
                                if (idMesaSchemaItem > 0)
                                {
                                    bool addItem = true;
                                    if (arlstIdToCopy != null && (arlstIdToCopy.Contains(idMesaSchemaItem) == false))
                                    {
                                        addItem = false;
                                    }//if the list does not contain the id
                                    if (addItem)
                                    {
                                        strColumnName = rowBulkItems[0].ToString();
                                        if (tblObjects.Columns.Contains(strColumnName))
                                        {
                                            // Bulk values are read from column 2, while plain
                                            // items read their value from column 1.
                                            newRow[strColumnName] = rowBulkItems[2];
                                            if ((MesaSchema.Instance.MesaItemValidations.GetValidationBits(idMesaSchemaItem)
                                                & 4) != 0)
                                            {
                                                tmpGuid = MesaUtilsBase.ParseGuid(rowBulkItems[2]);
                                                if (tmpGuid != Guid.Empty)
                                                {
                                                    if (newGuidSrt.Length > 0)
                                                    {
                                                        newGuidSrt.Append(",");
                                                    }//if more than one
                                                    newGuidSrt.Append(tmpGuid);
                                                }//if not empty
                                            }//if this is a lookup item
                                        }//if the table has a column for this object
                                    }//if we should be adding the item
                                }//if valid item
                            }//if it is an int
                        }//for each item in bulk data
                    }//if bulk data should be parsed
                }//try
                catch (System.Exception ex)
                {
                    strRet = ex.Message;
                }//catch
            }//if dataset valid
            // Set the passed in values.
            // be aware that these may not be filled in
            //   if there were problems...
            newGuidItems = newGuidSrt.ToString();
            return strRet;
        }//AppendDataSet

        /// <summary> The object data table is where results are stored for a MesaObjectSet.
        /// This table has several possible fields:
        /// objectid (0)
        /// type (1)
        /// name (2)
        /// after these three fields, the data needed for the schema is included in the final
        ///  data table.  The schema table is used to define the display label, caption, and 
        /// storage types that a given column should use and how to determine what should be 
        /// displayed in a control.
        /// objectschema - a table that tells the type (id) of MesaObject the tblObjectData
        ///                   should load.
        /// </summary>
        private string CreateObjectDataTable(int mesaObjType, System.Collections.ArrayList arlstIdToCopy,
            ref DataSet dsAddTo, bool getItems, bool getItemsBulk, bool getAllFields)
        {
            string strRet = string.Empty;
            if (dsAddTo == null)
            {
                // A new DataSet created here reaches the caller only through the ref parameter.
                dsAddTo = new DataSet();
			}//make sure something is not null
            // This will be correct for the most part, but it will not require the data
            //  loaded be from objectdata, and it is safe to call CreateObjectDataTable
            //  after we have already got a valid table.
            DataTable tblObjectData = null;
            DataTable tblObjectSchema = null;
            string sqlCol = string.Empty;
            string sqlLbl = string.Empty;
            DataColumn dataCol = null;
            // Adding the required object type, name, and id fields as the starting columns
            //   to the data table.
            try
            {
                if (!dsAddTo.Tables.Contains("objectdata"))
                {
                    // Create the data table and save the entry.
                    tblObjectData = dsAddTo.Tables.Add("objectdata");
                    if (tblObjectData != null)
                    {
                        dataCol = tblObjectData.Columns.Add("objectid", typeof(Guid));
                        dataCol.AllowDBNull = false;
                        // The id column is non-null, unique and the primary key, so each object
                        // can appear only once in "objectdata".
                        dataCol.Unique = true;
                        tblObjectData.PrimaryKey = new DataColumn[] { dataCol };
                        tblObjectData.Columns.Add("type", typeof(Int32));
                        tblObjectData.Columns.Add("name", typeof(string));
                        tblObjectData.Columns.Add("access", typeof(Int32));
                        tblObjectData.Columns.Add("priority", typeof(Int32));
                        tblObjectData.Columns.Add("ownerid", typeof(Guid));
                        tblObjectData.Columns.Add("Owner", typeof(string));
                        tblObjectData.Columns.Add("subtype", typeof(Int32));
                        tblObjectData.Columns.Add("inactive", typeof(bool));
                    }//if the object data table was created successfully
                }//if the primary object data table does not exist

                // Create the schema table
                // This is not written to the database, it is only used for the
                //   lookup information regarding what the datatype should be in the 
                //   data table.
                if (!dsAddTo.Tables.Contains("objectschema"))
                {
                    tblObjectSchema = dsAddTo.Tables.Add("objectschema");
                    if (tblObjectSchema != null)
                    {
                        // The schema table is keyed on item type, so adding the same item type
                        // twice throws. The column Contains checks below prevent that.
                        dataCol = tblObjectSchema.Columns.Add("type", typeof(Int32));
                        dataCol.AllowDBNull = false;
                        dataCol.Unique = true;
                        tblObjectSchema.PrimaryKey = new DataColumn[] { dataCol };
                        tblObjectSchema.Columns.Add("name", typeof(string));
                        tblObjectSchema.Columns.Add("label", typeof(string));
                        tblObjectSchema.Columns.Add("bulktype", typeof(Int32));
                        tblObjectSchema.Columns.Add("validations", typeof(Int32));
                    }//if the schema data is created
                }//if the schema does not exist
                // The two tables are already created when this check fails. A caller therefore
                // finds the tables with only the fixed columns, and gets an error string.
                if (MesaSchema.Instance.datTblSysItems == null)
                {
                    strRet = "ERROR:  The server layout was not found.  Please verify that the server is configured properly.";
                }//if the server cache is empty
                else
                {
                    // Sets the remaining columns based on the structures in the schema.
                    if (getAllFields)
                    {
                        // Load all the schema fields to the data table...
                        try
                        {
                            SchemaItem schemaItem = null;
                            int schemaItemId = 0;
                            DataColumn dataCol2 = null;
                            // While this does not include all the items in the table, it loads
                            //   the empty rows - missing rows will be added when we feed it with 
                            //   data, later on.
                            for (int index = 0; index < arlstIdToCopy.Count; index++)
                            {
                                if (arlstIdToCopy[index] is int)
                                {
                                    schemaItemId = ((int)arlstIdToCopy[index]);
                                    schemaItem = MesaSchema.Instance.ItemGet(mesaObjType, schemaItemId);
                                    if (schemaItem != null)
                                    {
                                        // Column names are the item type numbers as text, for
                                        // example item 12 becomes column "12". The caption falls
                                        // back to that text when the label is empty.
                                        sqlCol = schemaItem.ItemType.ToString();
                                        if (schemaItem.Label.Length > 0)
                                        {
                                            sqlLbl = schemaItem.Label;
                                        }//if label is not empty
                                        else
                                        {
                                            sqlLbl = sqlCol;
                                        }//default to itemId string as the label
                                        // Skipping existing columns keeps a repeated id in the
                                        // list from throwing DuplicateNameException and from
                                        // adding a second schema row.
                                        if ((sqlCol.Length > 0)
                                            && (tblObjectData.Columns.Contains(sqlCol) == false))
                                        {
                                            dataCol2 = new DataColumn();
                                            dataCol2.ColumnName = sqlCol;
                                            dataCol2.DataType = schemaItem.GetCtsType();
                                            dataCol2.Caption = sqlLbl;
                                            tblObjectData.Columns.Add(dataCol2);
                                            // Add the column to the schema.
                                            tblObjectSchema.Rows.Add(new object[] {
                                        schemaItem.ItemType, sqlCol, sqlLbl, schemaItem.CtrlType, schemaItem.Validations});
                                        }//if valid column
                                    }//if item is valid
                                }//if id is int
                            }//for each ItemType in the mesaObj
                        }//try load all field names
                        catch (System.Exception ex)
                        {
                            strRet = ex.Message;
                        }//catch errors
                    }//if load everything from schema
                    else if (arlstIdToCopy != null && arlstIdToCopy.Count > 0)
                    {
                        // Load only the indicated Items...
                        try
                        {
                            SchemaItem schemaItem = null;
                            int schemaItemId = 0;
                            // While this does not include all the items in the table, it loads
                            //   the empty rows - missing rows will be added when we feed it with 
                            //   data, later on.
                            for (int index = 0; index < arlstIdToCopy.Count; index++)
                            {
                                if (arlstIdToCopy[index] is int)
                                {
                                    schemaItemId = ((int)arlstIdToCopy[index]);
                                    schemaItem = MesaSchema.Instance.ItemGet(mesaObjType, schemaItemId);
                                    // Load columns only where the objects have a valid form assocation.
                                    if (schemaItem != null
                                        && MesaSchema.Instance.ObjectFormContainsItem(mesaObjType, schemaItemId))
                                    {
                                        sqlCol = schemaItem.ItemType.ToString();
                                        if (schemaItem.Label.Length > 0)
                                        {
                                            sqlLbl = schemaItem.Label;
                                        }//if label is not empty
                                        else
                                        {
                                            sqlLbl = sqlCol;
                                        }//default to itemId string as the label
                                        if ((sqlCol.Length > 0)
                                            && (tblObjectData.Columns.Contains(sqlCol) == false))
                                        {
                                            tblObjectData.Columns.Add(sqlCol, schemaItem.GetCtsType());
                                            // Add the column to the schema.
                                            tblObjectSchema.Rows.Add(new object[] {
                                        schemaItem.ItemType, sqlCol, sqlLbl, schemaItem.CtrlType, schemaItem.Validations});
                                        }//if valid column
                                    }//if item is valid
                                }//if id is int
                            }//for each ItemType in the mesaObj
                        }//try load all field names
                        catch (System.Exception ex)
                        {
                            strRet = ex.Message;
                        }//catch errors
                    }//if we should load only indicated properties
                }//else we have a valid schema
            }//outer try
            catch (System.Exception ex)
            {
                strRet = ex.Message;
            }//catch
            return strRet;
        }//CreateObjectDataTable

        /// <summary> Changes the time zone of the date stored in the mesaObj for a specific known
        /// MesaObject where the default db data returned was the list Ticks instead of the normal
        /// date time stamp. If set to local, the date time stamp is converted to local if it is within
        /// the range of dates in a SQL and VB.NET date time type. </summary>
        /// <param name="mesaObj">A valid MesaObject.</param>
        /// <param name="local">True for local, false for utc.</param>
        private void ConvertObjectDates(ref MesaObject mesaObj, bool local)
        {
            // Without an "items" table meeting the row-count check, no dates are converted.
            if (mesaObj != null && MesaUtilsBase.DSHasTableAndRowCount(mesaObj.DSMesaObject, "items", 2))
            {
                DataRow row = null;
                int mesaItem = 0;
                object objTime = null;
                DataTable tbl = mesaObj.DSMesaObject.Tables["items"];
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    row = tbl.Rows[i];
                    // Sometimes the item type comes back as an unsigned quantity...
                    // So, parse it by hand...
                    mesaItem = MesaUtilsBase.ParseInteger(row[0], 0);
                    if (MesaSchema.Instance.IsDateWithTime(mesaObj.ObjectType, mesaItem))
                    {
                        objTime = row[1];
                        // The value is converted in place through the ref argument and then
                        // written back to the row. Only items the schema reports as a date with
                        // time are changed.
                        MesaUtils.ConvertDateObject(ref objTime, local);
                        row[1] = objTime;
                    }//if date time, correct the ticks
                }//for each row
            }//if there is inner table info in this mesaObj
        }//ConvertObjectDates

    }//end class
}//end namespace
