using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using MesaUtilities;

using System.Web;

namespace Mesa
{
	/// <summary>
	/// This is a convenience class that performs standard DataDictionary tasks for a MesaDAL instance
	///		Create an instance of MesaDAL and pass it to the static methods in this class.
	/// </summary>
	public static partial class DataDictionary
	{
		//special flag for lists to allow filtering by current user - don't use ESCFLAG since this is an actual argument to MesaSQL
		public static readonly string CURRENTUSER = "$$cb_userid";

		#region ItemGet

		/// <summary>
		/// Gets the fields (schema items) for the specified object type.
		/// </summary>
		/// <returns></returns>
		public static List<SchemaItem> GetFields(MesaDAL dal, int objectType)
		{
			SqlParameter[] param = new SqlParameter[2];
			param[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			param[1] = MesaDAL.MakeInParam("@filterOutFormulas", SqlDbType.Bit, 0, false);
			using (SqlDataReader reader = dal.RunProcReader("cb_MesaSystem_GetFieldInformation", param))
			{
				// An empty result returns null, not an empty list; callers must check for both.
				if (reader.HasRows)
				{
					List<SchemaItem> ret = new List<SchemaItem>();
					while (reader.Read())
					{
						SchemaItem si = new SchemaItem(reader);
						ret.Add(si);
					}
					return ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the duplicate checking fields.
		/// </summary>
		public static List<SchemaItem> GetDuplicateCheckingFields(MesaDAL dal, int objectType)
		{
			List<SchemaItem> ret = null;
			List<SchemaItem> fields = GetFields(dal, objectType);
			if (!MesaUtilsBase.CollectionIsNullOrEmpty(fields))
			{
				for (int i = 0; i < fields.Count; i++)
				{
					SchemaItem si  = fields[i];
					// Only fields with the duplicate check flag in their validation bits are kept;
					// the result is null when none match.
					if ((si.Validations & (int)MesaItemValueValidation.DuplicateCheck) > 0)
					{
						if (ret == null)
						{
							ret = new List<SchemaItem>();
						}
						ret.Add(si);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the item control type.
		/// </summary>
		/// <returns></returns>
		public static ItemCtrlType ItemCtrlTypeGet(MesaDAL dal, int objectType, int itemType)
		{
			// -1 is the "not found" control type, used for missing items and values that do not
			// parse.
			ItemCtrlType ret = (ItemCtrlType)(-1);
			SchemaItem si = DataDictionary.ItemGet(dal, objectType, itemType);
			if (si != null)
			{
				return MesaUtilsBase.ParseEnumerator<ItemCtrlType>(si.CtrlType, (ItemCtrlType)(-1));
			}
			return ret;
		}

		/// <summary>
		/// Returns the label for the specified fieldId.
		/// </summary>
		public static string ItemLabelGet(MesaDAL dal, int objectType, int itemType)
		{
			string ret = string.Empty;
			// The access profile field gets a fixed label without a lookup.
			if (itemType == (int) MesaFieldType.AccessProfileId)
			{
				ret = "Access Level";
			}
			else
			{
				SchemaItem si = DataDictionary.ItemGet(dal,objectType,itemType);
				if (si != null)
				{
					ret = si.Label;
				}
			}
			return ret;
		}

		/// <summary>
		/// Determines the proper (strongly typed) ctsType for the specified object & itemType.
		/// </summary>
		public static FieldType FieldTypeGet(MesaDAL dal, int objectType, int itemType)
		{
			Type ctsType = typeof(String);	//default to string unless otherwise set.
			int ctrlType = -1;
			int validations = 0;

			SchemaItem si = DataDictionary.ItemGet(dal, objectType,itemType);
			if (si != null)
			{
				ctsType = si.GetCtsType();
				validations = si.Validations;
				ctrlType = si.CtrlType;
			}
			return MesaSchema.FieldTypeGet(itemType, ctrlType, ctsType, validations);
		}

		/// <summary>
		/// Description: GetCtsType uses the CtsDataType column (actual .NET framework name) to return 
		/// the proper type for that data type (e.g. System.String)
		/// </summary>
		/// <returns>Type (e.g. returns System.String)</returns>
		public static Type ItemCtsTypeGet(MesaDAL dal, int objectType, int itemType)
		{
			//Setting certain system fields to always return a particular type for some well-known system fields.
			Type ret = DataDictionary.ItemCtsTypeGet(itemType);
			if (ret != null)
			{
				return ret;
			}
			SchemaItem item = DataDictionary.ItemGet(dal, objectType, itemType);
			if (item != null)
			{
				return MesaUtilsBase.GetType(item.CtsDataType);
			}
			return typeof(string);
		}

		/// <summary>
		/// Gets the CTS (.Net) type for the specified SystemFieldType (itemType).
		/// </summary>
		/// <param name="itemType"></param>
		/// <returns></returns>
		public static Type ItemCtsTypeGet(int itemType)
		{
			switch (itemType) 
			{
				case (int)MesaFieldType.DateCreated:
				case (int)MesaFieldType.DateModified:
					return typeof(DateTime);
				case (int)MesaFieldType.ObjectType:
				case (int)MesaFieldType.Subtype:
				case (int)MesaFieldType.Priority:
					return typeof(int);
				case (int)MesaFieldType.ObjectId:
				case (int)MesaFieldType.CreatorId:
				case (int)MesaFieldType.OwnerId:
				case (int)MesaFieldType.ImportId:
					return typeof(Guid);
				case (int)MesaFieldType.ActiveStatus:
					return typeof(Boolean);
				case (int)MesaFieldType.PrimaryName:
					return typeof(string);
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the TypeCode for the specified itemType.  CtsTypes are returned
		/// via SchemaItem.GetCtsType.
		/// </summary>
		/// <returns></returns>
		public static TypeCode GetMesaStrongType(MesaDAL dal, int objectType, int itemType)
		{
			TypeCode ret = TypeCode.String;
			SchemaItem si = ItemGet(dal, objectType, itemType);
			if (si != null)
			{
				ret = MesaUtilsBase.GetTypeCode(si.CtsDataType);
			}
			return ret;
		}

		/// <summary>
		/// Gets the lookup type of the specified item, -1 if the item is not found.
		/// </summary>
		public static int ItemGetLookupType(MesaDAL dal, int objectType, int itemType)
		{
			SchemaItem item = ItemGet(dal, objectType, itemType);
			if (item != null)
			{
				return item.LookupType;
			}
			return -1;
		}


		/// <summary>
		/// This function gets the table name & column name info for the col name passed
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="itemType"></param>
		/// <param name="tableName"></param>
		/// <param name="columnName"></param>
		public static void ItemGetTableInformation(MesaDAL dal, int objectType, int itemType, out string tableName, out string columnName)
		{
			tableName = string.Empty;
			columnName = string.Empty;

			SchemaItem item = ItemGet(dal, objectType, itemType);
			if (item != null)
			{
				tableName = item.TableName;
				columnName = item.ColumnName;
			}
		}

		public static bool IsDateWithTime(MesaDAL dal, int objectType, int itemType)
		{
			if (itemType == ((int)MesaFieldType.DateCreated) 
				|| itemType == ((int)MesaFieldType.DateModified))
			{
				return true;
			}

			SchemaItem si = ItemGet(dal, objectType, itemType);
			if (si != null)
			{
				return
					(si.GetCtsType() == typeof(DateTime))
					&& (MesaUtilities.MesaUtilsBase.EnumHasSetting(si.Validations, MesaItemValueValidation.DateHourMinTimezone));
			}
			return false;
		}

		/// <summary>
		/// Gets the default date format.
		/// </summary>
		public static CBDateFormat GetDefaultDateFormat(MesaDAL dal, int objectType, int itemType)
		{
			CBDateFormat dformat = null;
			if (DataDictionary.ItemCtsTypeGet(dal, objectType, itemType) == typeof(DateTime))
			{
				// Created and modified dates always show as short dates here, even though
				// IsDateWithTime reports them as having time.
				if (itemType != ((int)MesaFieldType.DateCreated) && 
					itemType != ((int)MesaFieldType.DateModified) &&  
					DataDictionary.IsDateWithTime(dal, objectType, itemType))
				{
					dformat = CBDateFormat.GeneralDateAndTime;
				}
				else
				{
					dformat = CBDateFormat.ShortDate;
				}
			}
			return dformat;
		}

		public static bool ItemExists(MesaDAL dal, int objectType, int itemType)
		{
			//Always return true for any system field
			if (itemType >= ((int)MesaFieldType.ActiveStatus) 
				&& itemType <= ((int)MesaFieldType.CreatorId) )
			{
				return true;
			}

			return (DataDictionary.ItemGet(dal, objectType, itemType) != null);
		}



		/// <summary>
		/// This function returns an app,sys,or null object for the given argument.
		/// </summary>
		public static SchemaItem ItemGet(MesaDAL dal, int objectType, int itemType)
		{
			SqlParameter[] param = new SqlParameter[2];
			param[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			param[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);

			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetField", param))
			{
				if (reader.Read())
				{
					SchemaItem obj = new SchemaItem(reader);
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the item by col name.
		/// </summary>
		public static SchemaItem ItemGetByColumnName(MesaDAL dal, string tableName, string columnName)
		{
			List<SqlParameter> param = new List<SqlParameter>();
			param.Add(MesaDAL.MakeInParam("@tablename", SqlDbType.VarChar, 128, tableName));
			param.Add(MesaDAL.MakeInParam("@columnname", SqlDbType.VarChar, 128, columnName));

			int objecttype = -1;
			int type = -1;

			//NOTE: The assumptions made of the execution of this stored procedure is that
			//		the columns in our cores  so the unique identifier to a particular column 
			//		named attribute actually uniquely identifies a column. Meaning not multiple
			//		system fields for a single core but the same column name.

			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetFieldByColumn", param.ToArray()))
			{
				// When no row matches, both types stay -1 and the final lookup returns null rather
				// than throwing.
				if (reader != null && reader.Read())
				{
					objecttype = MesaUtilsBase.ParseInteger(reader["objecttype"], -1);
					type = MesaUtilsBase.ParseInteger(reader["type"], -1);
				}
			}

			return ItemGet(dal, objecttype, type);
		}

			
		/// <summary>
		/// Determines if reportField is for a random access field.  reportField's structure is 
		/// fieldType_tableId_itemType.  The fieldType indicates random access, the tableId indicates
		/// what table is being joined, then the itemType identifies the field within the joined table.
		/// </summary>
		public static bool ParseReportingField(MesaDAL dal, string reportField, out int fieldObjectType, out int fieldType, out string chain)
		{
			fieldObjectType = -1;
			fieldType = -1;
			chain = string.Empty;

			if (string.IsNullOrEmpty(reportField) || !reportField.StartsWith("f_"))
			{
				return false;
			}

			string workField = reportField;
			int nIndexOfChain = reportField.IndexOf("_f_");
			// The chain starts at the first "_f_" after the leading "f_"; it keeps its own "f_"
			// prefix so it can be parsed as a reporting field of its own. Example: "f_57_12_f_7_3"
			// gives workField "57_12" and chain "f_7_3".
			if (nIndexOfChain > 0)
			{
				//extract chained field information.  Chains can be > 64 chaacters, hence the extraction before
				//we go to EscParseField.
				chain = reportField.Substring(nIndexOfChain + 1);
				workField = reportField.Substring(2, nIndexOfChain - 2);
			}
			else
			{
				workField = reportField.Substring(2);
			}

			string[] fieldComponents = workField.Split('_');
			if (fieldComponents != null)
			{
				int itemType = -1;
				if (fieldComponents.Length >= 3)
				{
					fieldObjectType = MesaUtilsBase.ParseInteger(fieldComponents[0], 0);
					itemType = MesaUtilsBase.ParseInteger(fieldComponents[1], 0);
					fieldType = MesaUtilsBase.ParseInteger(fieldComponents[2], 0);
				}
				else if (fieldComponents.Length >= 2)
				{
					//f_appId_systemid_type
					fieldObjectType = MesaUtilsBase.ParseInteger(fieldComponents[0], 0);
					itemType = MesaUtilsBase.ParseInteger(fieldComponents[1], 0);
				}

				// For fields that look up another object, the report is built against the
				// linked field of that object type.
				int lookupObjectType = ItemGetLookupType(dal, fieldObjectType, itemType);

				// Only lookup fields are redirected. For LISTING and SECURITY the field type is
				// replaced by a fixed linked field and the object type moves to the looked-up
				// object; for any other object type an explicit third component still moves the
				// object type, otherwise the item type is used as is.
				if (lookupObjectType > 0)
				{
					switch (fieldObjectType)
					{
							// Listing Activity
						case (int)MesaBase.BaseObjectType.LISTING:
							fieldType = (int)MesaFieldType.ListingOrganizationId;
							break;
							// Security object type 
						case (int)MesaBase.BaseObjectType.SECURITY:
							fieldType = (int)MesaFieldType.FileTemplateFormatGuid;
							break;
					}

					if (fieldType > 0)
					{
						fieldObjectType = lookupObjectType;
					}
					else
					{
						fieldType = itemType;
					}
				}
				else
				{
					fieldType = itemType;
				}
			}
			// Both values must be positive; a non-"f_" string, unparsable parts or an unknown
			// object all return false with -1 or 0 outputs.
			return (fieldObjectType > 0) && (fieldType > 0);
		}

		/// <summary>
		/// Determines if the newValue is different from the oldValue.  The types of the
		/// fields is determined from the MesaDAL, objectType, and itemType values.
		/// </summary>
		/// <returns>Retrurns true is the value has changed or if the type cannot be determined.</returns>
		public static bool ValueChanged(MesaDAL dal, int objectType, int itemType, object oldValue, object newValue)
		{
			Type ctsType = DataDictionary.ItemCtsTypeGet(dal, objectType, itemType);
			return MesaSchema.ValueChanged(objectType, itemType, ctsType, oldValue, newValue);
		}

		/// <summary>
		/// Determines whether the field exists and is not protected.
		/// </summary>
		public static bool FieldCanBeDeleted(MesaDAL dal, int objectType, int itemType)
		{
			SchemaItem si = ItemGet(dal, objectType, itemType);
			return ((si != null) && (!si.IsProtected)); 
		}
		#endregion

		/// <summary>
		/// Gets the required fields-all items that have required = 1.
		/// </summary>
		public static List<int> GetRequiredFields(MesaDAL dal, int objectType)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT I.[type] ");
			sql.Append("FROM dbo.MesaSysItems I ");
			sql.Append("WHERE I.objecttype = @objectType ");
			sql.Append("  AND I.[required] = 1 ");
			sql.Append("  AND I.deleted IS NULL ");

			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType)
				};
			using (SqlDataReader reader = dal.RunSqlQueryReader(sql.ToString(), paramList))
			{
				// Null is returned when the object has no required, undeleted fields.
				if (reader.HasRows)
				{
					List<int> ret = new List<int>();
					while (reader.Read())
					{
						ret.Add(MesaUtilsBase.ParseInteger(reader["type"], -1));
					}
					return ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets copy from field-this will only return the last value of the field id. However it
		/// will contain the path for returning (-1 is no path).
		/// </summary>
		public static int GetCopyFromField(MesaDAL dal, int objectType, int itemType, int parentType)
		{
			// The target field id is stored in the form "[objectType],itemType", e.g. "[57],12",
			// and must match that text exactly.
			string rFieldId = string.Format("[{0}],{1}", objectType, itemType);
			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
				   MesaDAL.MakeInParam("@fieldId", SqlDbType.VarChar, rFieldId.Length, rFieldId),
				   MesaDAL.MakeInParam("@parentType", SqlDbType.Int, 0, parentType)};
			
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT TOP 1 D.sourcefieldid ");
			sql.Append("FROM dbo.CopyMap M ");
			sql.Append("INNER JOIN dbo.CopyMapDtl D ");
			sql.Append("  ON D.copymapid = M.id ");
			sql.Append("WHERE M.targetobjecttype = @objectType ");
			sql.Append("  AND M.sourceobjecttype = @parentType ");
			sql.Append("  AND D.targetfieldid = @fieldId ");

			string fieldId = MesaUtilsBase.ParseString(dal.ExecuteScalar(sql.ToString(),paramList));

			if (!string.IsNullOrEmpty(fieldId))
				{
				string[] fieldList = fieldId.Split(',');
				// The stored source id may be a comma-separated path; only its last element is
				// parsed as the item type, so "57:12,7:6" would return ParseInteger("7:6", -1),
				// not a plain number, unless the path ends in a bare integer.
				return MesaUtilsBase.ParseInteger(fieldList[(fieldList.Length - 1)], -1);
			}
			return -1;
		}

		#region ObjectGet 

		//objects (apps,systems, objects)
		public static string ObjectPluralNameGet(MesaDAL dal, int objectType)
		{
			SchemaObject app = GetSchemaObject(dal, objectType);
			if (app != null)
			{
				return app.Name;
			}
			return string.Empty;
		}

		public static string ObjectSingularNameGet(MesaDAL dal, int objectType)
		{
			SchemaObject obj = GetSchemaObject(dal, objectType);
			if (obj != null)
			{
				return obj.SingularName;
			}
			return string.Empty;
		}

		public static string ObjectGetTableName(MesaDAL dal, int objectType)
		{
			SchemaObject obj = GetSchemaObject(dal, objectType);
			if (obj != null)
			{
				return obj.TableName;
			}
			return string.Empty;
		}

		public static string ObjectGetPrimaryColumn(MesaDAL dal, int objectType)
		{
			SchemaObject obj = GetSchemaObject(dal, objectType);
			if (obj != null)
			{
				return obj.PrimaryColumn;
			}
			return string.Empty;
		}	

		/// <summary>
		/// Gets the Object Schema
		/// </summary>
		public static SchemaObject GetSchemaObject(MesaDAL dal, int objectType)
		{
			SqlParameter[] param = new SqlParameter[1];
			param[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);

			DataSet ds = new DataSet();
			dal.RunProc("cb_DataDictionary_GetObject", param, ref ds, "Objects");

			if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
			{
				return new SchemaObject(ds.Tables[0].Rows[0]);
			}
			return null;
		}

		/// <summary>
		/// Determines whether new fields can be created for the object type (core).
		/// </summary>
		public static bool SupportNewFields(MesaDAL dal, int objectType)
		{
			string tableName = DataDictionary.ObjectGetTableName(dal, objectType);
			return MesaSchema.SupportNewFields(objectType, tableName);
		}

		/// <summary>
		/// Determines whether the object exists and is not protected.
		/// </summary>
		public static bool ObjectCanBeDeleted(MesaDAL dal, int objectType)
		{
			SchemaObject app = DataDictionary.GetSchemaObject(dal, objectType);
			return ((app != null) && (!app.IsProtected)); 
		}
		#endregion

		#region Object and Plugin Colors

		/// <summary>
		/// Gets the object background hex.
		/// </summary>
		public static string GetObjectBackgroundHex(MesaDAL dal, int objectType, bool includePound)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT color1 ");
			sql.Append("FROM dbo.MesaSysStandardPlugins ");
			sql.Append("WHERE objecttype = @objectType ");

			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType)};

			object color1 = dal.ExecuteScalar(sql.ToString(),paramList);
			// A missing plugin row or null color gives a fixed default ARGB value.
			if (color1 == null  || color1 == DBNull.Value )
			{  // if no color in DB, then set default of Plugins  
			   color1=-921630;
			}

			return MesaUtilsBase.ArgbToHex(color1,includePound);
		}

		#endregion
		#region App and FieldInformation Queries

		
		/// <summary>
		/// Gets the table name & primary column of the object.
		/// </summary>
		/// <returns></returns>
		public static bool GetTableInformation(MesaDAL dal, int objectType, out string tableName, out string primaryColumn)
		{
			tableName = string.Empty;
			primaryColumn = string.Empty;

			StringBuilder sql = new StringBuilder();
			sql.Append(" SELECT tablename, primarycolumn ");
			sql.Append(" FROM MesaSysObjects ");
			sql.Append(" WHERE id = @objectType ");

			SqlParameter[] paramList = new SqlParameter[1];
			paramList[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);

			using (SqlDataReader reader = dal.RunSqlQueryReader(sql.ToString(), paramList))
			{
				if (reader != null && reader.Read())
				{
					tableName = MesaUtilsBase.ParseString(reader["tablename"]);
					primaryColumn = MesaUtilsBase.ParseString(reader["primarycolumn"]);
				}
			}

			// Both a table and a primary column are required for success.
			return (!string.IsNullOrEmpty(tableName)) 
				&& (!string.IsNullOrEmpty(primaryColumn));
		}

		/// <summary>
		/// GetJoinedFieldInformation
		/// </summary>
		/// <returns></returns>
		public static bool GetTableInformation(MesaDAL dal, int objectType, int fieldType, 
								out string tableName, 
								out string primaryColumn, 
								out string columnName)
		{
			// This overload discards the column type and length.
			SqlDbType columnType = SqlDbType.Int;  //just return Int
			int columnLength = -1;
			return DataDictionary.GetTableInformation(dal, objectType, fieldType, 
															out tableName, out primaryColumn, out columnName, 
															out columnType, out columnLength);
		}

		/// <summary>
		/// GetJoinedFieldInformation
		/// </summary>
		public static bool GetTableInformation(MesaDAL dal, int objectType, int fieldType, out string columnName, out SqlDbType columnType, out int columnLength)
		{
			string tableName = string.Empty;
			string primaryColumn = string.Empty;
			return DataDictionary.GetTableInformation(dal, objectType, fieldType, 
															out tableName, out primaryColumn, out columnName, 
															out columnType, out columnLength);
		}

		/// <summary>
		/// GetJoinedFieldInformation
		/// </summary>
		/// <returns></returns>
		public static bool GetTableInformation(MesaDAL dal, int objectType, int fieldType, 
								out string tableName, 
								out string primaryColumn, 
								out string columnName,
								out SqlDbType columnType,
								out int columnLength)
		{
			tableName = string.Empty;
			primaryColumn = string.Empty;
			columnName = string.Empty;

			columnType = SqlDbType.Int;
			columnLength = 0;

			StringBuilder sql = new StringBuilder();
			sql.Append(" SELECT O.tablename, O.primarycolumn, ");
			sql.Append(" I.columnname, I.sqldatatype, I.collength ");
			sql.Append(" FROM MesaSysObjects O ");
			sql.Append(" INNER JOIN MesaSysItems I ");
			sql.Append(" ON O.id = I.objecttype ");
			sql.Append(" WHERE O.id = @objectType ");
			sql.Append(" AND I.type = @fieldType ");

			SqlParameter[] paramList = new SqlParameter[2];
			paramList[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
			paramList[1] = MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType);

			using (SqlDataReader reader = dal.RunSqlQueryReader(sql.ToString(), paramList))
			{
				if (reader != null && reader.Read())
				{
					tableName = MesaUtilsBase.ParseString(reader["tablename"]);
					primaryColumn = MesaUtilsBase.ParseString(reader["primarycolumn"]);
					columnName = MesaUtilsBase.ParseString(reader["columnname"]);
					
					columnType = MesaUtilsBase.ParseEnumerator<System.Data.SqlDbType>(reader["sqldatatype"], SqlDbType.Int);
					columnLength = MesaUtilsBase.ParseInteger(reader["collength"], 0);
				}
			}

			// Success depends only on the table name; column values keep their defaults when no
			// item row matches.
			return !string.IsNullOrEmpty(tableName);
		}

		/// <summary>
		/// GetFieldColumn
		/// </summary>
		/// <returns>Returns an unqualified column, for use in WHERE clauses, etc.</returns>
		public static string GetFieldColumn(MesaDAL dal, int objectType, int fieldType)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append(" SELECT TOP 1 columnname ");
			sql.Append(" FROM MesaSysItems I ");
			sql.Append(" WHERE I.objecttype = @objectType ");
			sql.Append(" AND I.type = @fieldType ");

			SqlParameter[] paramList = new SqlParameter[2];
			paramList[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
			paramList[1] = MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType);

			return MesaUtilsBase.ParseString(dal.ExecuteScalar(sql.ToString(), paramList));
		}

		/// <summary>
		/// Indicates whether fieldType refers to an actual column in the database.  Certain
		/// formula fields are handled internally and not really a column in the database.  This
		/// function lets the caller know.
		/// </summary>
		public static bool IsActivityColumnField(int itemType)
		{
			return !string.IsNullOrEmpty(GetActivityColumn(itemType));
		}

		/// <summary>
		/// This function may go away if fieldIds are mapped back to fieldTypes.
		/// </summary>
		/// <param name="fieldId"></param>
		/// <returns></returns>
		public static string GetActivityColumn(string fieldId)
		{
			int itemType = -1;
			if (!string.IsNullOrEmpty(fieldId))
			{
				// Only the item type of the first element is used; a malformed id resolves to -1,
				// which maps to no column.
				string[] ids = fieldId.Split(',');
				if (ids != null && ids.Length > 0)
				{
					//The field needs to be stripped down to the front most itemType.  This should
					//allow for formulas to work in --- theory.
					string[] fieldComponents = ids[0].Split(':');
					if (fieldComponents != null && fieldComponents.Length > 1)
					{
						itemType = MesaUtilsBase.ParseInteger(fieldComponents[1], -1);
					}
				}
			}
			return GetActivityColumn(itemType);
		}

		/// <summary>
		/// This function may go away if fieldIds are mapped back to fieldTypes.
		/// </summary>
		/// <param name="itemType"></param>
		/// <returns></returns>
		public static string GetActivityColumn(int itemType)
		{
			switch (itemType)
			{
				case (int)MesaFieldType.Subtype:
					return "subtype";
				case (int)MesaFieldType.SchedulingActivityStartDate:	
					return "startdate";
				case (int)MesaFieldType.SchedulingActivityEndDate:	
					return "enddate";
				case (int)MesaFieldType.SchedulingActivityTargetDate:
					return "duedate";
				case (int)MesaFieldType.SchedulingActivityColor:
					return "color";	
				case (int)MesaFieldType.SchedulingActivityAllDayEvent:
					return "alldayevent";
				case (int)MesaFieldType.SchedulingActivityCompletedDatetime:
					return "completiondate";

				case (int)MesaFieldType.DateModified:
					return "modified";
				case (int)MesaFieldType.ActiveStatus:
					return "inactive";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// This function may go away if fieldIds are mapped back to fieldTypes.
		/// </summary>
		/// <param name="itemType"></param>
		/// <returns></returns>
		public static string GetProperyColumn(int itemType)
		{
			switch (itemType)
			{
				case (int)MesaFieldType.Subtype:	
					return "subtype";
				case (int)MesaFieldType.DateCreated:
					return "created";
				case (int)MesaFieldType.DateModified:	
					return "modified";
				case (int)MesaFieldType.CreatorId:		
					return "creatorid";
				case (int)MesaFieldType.ObjectId:		
					return "objectid";	
				case (int)MesaFieldType.OwnerId:			
					return "ownerid";
				case (int)MesaFieldType.ActiveStatus:	
					return "inactive";
				case (int)MesaFieldType.ImportId:	
					return "importid";
				case (int)MesaFieldType.ObjectType:	
					return "type";
				case (int)MesaFieldType.AccessProfileId:
					return "access";
				case (int)MesaFieldType.Priority:
					return "priority";
				case (int)MesaFieldType.Key:
					return "otherkey";
				case (int)MesaFieldType.PrimaryName:	
					return "name";
				default:
					return string.Empty;
			}
		}

		#endregion

		#region Drop Down Values


		/// <summary>
		/// This function returns a list of dropdown values, the element in the array corresponds
		/// to the stored datavalue in the field itself ("One, Two, Three")
		/// </summary>
		public static List<SchemaItemValue> ItemValuesGet(MesaDAL dal, int objectType, int itemType)
		{
			List<SchemaItemValue> ret = new List<SchemaItemValue>();
			SqlParameter[] param = new SqlParameter[2];
			param[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			param[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);

			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetDropDownValues", param))
			{
				while (reader.Read())
				{
					ret.Add(new SchemaItemValue
					{
						ObjectType = objectType,
						ItemType = itemType,
						Position = MesaUtilsBase.ParseInteger(reader["datavalue"], -1),
						Label = MesaUtilsBase.ParseString(reader["label"])
					});
				}
			}

			return ret;
		}

		/// <summary>
		/// Gets all drop down values for an object.
		/// </summary>
		public static Dictionary<string, List<SchemaItemValue>> ItemValuesGet(MesaDAL dal, int objectType)
		{
			List<SqlParameter> param = new List<SqlParameter>();
			param.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetAllDropDownValues", param.ToArray()))
			{
				if (reader.HasRows)
				{
					Dictionary<string, List<SchemaItemValue>> ddlistMap = new Dictionary<string, List<SchemaItemValue>>();

					string ddKey;
					string currentDDKey = null;
					List<SchemaItemValue> currentList = null;

					while (reader.Read())
					{
						int objectTypeResult = MesaUtilsBase.ParseInteger(reader["objecttype"],0);
						int itemType = MesaUtilsBase.ParseInteger(reader["itemtype"],0);
						// Rows with no usable item type are skipped.
						if (itemType > 0)
						{
							ddKey = SchemaItemValue.GetDropDownKey(objectTypeResult, itemType);
							// Rows must arrive ordered by object and item type; a key that
							// reappears after another key would make Add throw on the duplicate.
							if (ddKey != currentDDKey)
							{
								currentDDKey = ddKey;
								currentList = new List<SchemaItemValue>();
								ddlistMap.Add(ddKey, currentList);
							}

							currentList.Add(new SchemaItemValue()
							{
								ObjectType = objectTypeResult,
								ItemType = itemType,
								Position = MesaUtilsBase.ParseInteger(reader["datavalue"], -1),
								Label = MesaUtilsBase.ParseString(reader["label"])
							});
						}
					}

					return ddlistMap;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the schema items that have drop down values.
		/// </summary>
		/// <param name="dal"></param>
		/// <returns></returns>
		public static List<SchemaItem> GetFieldsWithDropDownValues(MesaDAL dal)
		{
			//NOTE: Using a separate MesaDAL instance because we have a nested reader.
			using (SqlDataReader reader = new MesaDAL(dal.ConnectionString).RunProcReader("cb_MesaSysDropDowns_GetDropDownFields", null))
			{
				if (reader.HasRows)
				{
					List<SchemaItem> list = new List<SchemaItem>();
					while (reader.Read())
					{
						int objectType = MesaUtilsBase.ParseInteger(reader["objecttype"], 0);
						int itemType = MesaUtilsBase.ParseInteger(reader["itemtype"], 0);

						SchemaItem schemaItem = DataDictionary.ItemGet(dal, objectType, itemType);
						if (schemaItem != null)
						{
							schemaItem.ObjectPluralName = ObjectPluralNameGet(dal, objectType);
							schemaItem.ObjectSingularName = ObjectSingularNameGet(dal, objectType);

							list.Add(schemaItem);
						}
					}
					return list;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the drop down display value.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="itemType"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetDropDownDisplayValue(MesaDAL dal, int objectType, int itemType, string value)
		{
			SqlParameter[] param = new SqlParameter[] {
				   MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
                   MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType),
                   MesaDAL.MakeInParam("@value", SqlDbType.NVarChar, 255, value)};
			return MesaUtilsBase.ParseString(dal.ExecuteScalarProc("cb_MesaSysDropDowns_GetDisplayValue", param));
		}


		/// <summary>
		/// Gets the display value associated with a color drop down.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetColorDropDownDisplayValue(MesaDAL dal, string value)
		{
			SqlParameter[] param = new SqlParameter[] {
				   MesaDAL.MakeInParam("@value", SqlDbType.NVarChar, 255, value)};

			StringBuilder sql = new StringBuilder();
			string colorLabel = "";

			//Get the color and the user that this color is associated to
			//the color as well as the user name from the respective tables.
			sql.Append("select C.Label, O.name from dbo.Colors C left join dbo.Objects O on C.UserId = O.objectid  where C.HexColor = @value");

			using (SqlDataReader reader = dal.RunSqlQueryReader(sql.ToString(),param))
			{
				// When several colors share the hex value, the last row read decides the label.
				while (reader.Read())
				{
					colorLabel = MesaUtilsBase.ParseString(reader["Label"]);
					// if there is no label then user the user name as a default.
					if (colorLabel.Equals(""))
					{
						colorLabel = MesaUtilsBase.ParseString(reader["name"]);
					}
				}
			}

			return colorLabel;
		}

		/// <summary>
		/// Determines if the fieldType has drop down values.
		/// </summary>
		/// <param name="itemType"></param>
		/// <param name="dataType"></param>
		/// <param name="lookupType"></param>
		/// <returns></returns>
		private static bool HasDropDownValues(int objectType, int itemType, Type dataType, int lookupType)
		{
			switch (itemType)
			{
				//Listing values - user list, class list.
				case (int)MesaFieldType.ActiveStatus:
				case (int)MesaFieldType.Subtype:
				case (int)MesaFieldType.CreatorId:
				case (int)MesaFieldType.OwnerId:
					return true;
				default:
					if (lookupType == (int)MesaLookupType.Master)
					{
						return true;
					}
					if (dataType == typeof(bool))
					{
						return true;
					}
					break;
			}

			return false;
		}

		/// <summary>
		/// Gets the drop down values for the specified object & item type.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="itemType"></param>
		/// <returns></returns>
		public static DropDownInformation GetDropDownValues(MesaDAL dal, int objectType, int itemType)
		{
			DropDownInformation ret = new DropDownInformation();
			ret.ObjectType = objectType;
			ret.ItemType = itemType;
			ret.ForceDropDown = true;	//This becomes false when we find actual drop down values or to create the values.

			List<DropDownValue> dropDownValues = new List<DropDownValue>();

			switch (itemType)
			{
				//Listing values - user list, class list.
				case (int)MesaFieldType.Subtype:
					// Top-level subtypes are listed with the "None" entry first; each positive
					// subtype is followed by all of its descendants, giving a flattened tree.
					List<SchemaSubType> allTypes = DataDictionary.GetSubTypeList(dal, objectType, 0, false, true);
					if (!MesaUtilsBase.CollectionIsNullOrEmpty(allTypes))
					{
						dropDownValues.Add(new DropDownValue() { DisplayText = "All Classes", Value = string.Empty });
						for (int i = 0; i < allTypes.Count; i++)
						{
							SchemaSubType subType = allTypes[i];
							if (subType.Id > 0)
							{
								dropDownValues.Add(new DropDownValue() { DisplayText = subType.Name, Value = subType.Id.ToString() });
								List<SchemaSubType> subTypes = DataDictionary.GetSubTypeList(dal, objectType, subType.Id, true, false);
								if (!MesaUtilsBase.CollectionIsNullOrEmpty(subTypes))
								{
									for (int j = 0; j < subTypes.Count; j++)
									{
										SchemaSubType childType = subTypes[j];
										dropDownValues.Add(new DropDownValue() { DisplayText = childType.Name, Value = childType.Id.ToString() });
									}
								}
							}
						}
					}
					break;
				case (int)MesaFieldType.ActiveStatus:
					//The InactiveStatusFilter
					dropDownValues = new List<DropDownValue> 
					{
						new DropDownValue() { Value = ((int)CBActiveStatus.Active).ToString(), DisplayText = "is active"},
						new DropDownValue() { Value = ((int)CBActiveStatus.Inactive).ToString(), DisplayText = "is inactive"},
						new DropDownValue() { Value = ((int)CBActiveStatus.Either).ToString(), DisplayText = "is either" }
					};
					break;
				default:
				{
					SchemaItem si = DataDictionary.ItemGet(dal, objectType, itemType);
					// si is read here without a null check, so an item type that is neither
					// CreatorId nor OwnerId must exist in the dictionary.
					if (itemType == ((int)MesaFieldType.CreatorId)
						|| itemType == ((int)MesaFieldType.OwnerId)
						|| si.LookupType == ((int)MesaLookupType.Master))
					{
						// Owner lists include non-users; master lookups lift the users-only
						// restriction.
						bool includeNonUsers = (itemType == ((int)MesaFieldType.OwnerId));
						bool onlyUsers = !(si != null && si.LookupType == ((int)MesaLookupType.Master));
						List<NameGuidType> users = ServerHelper.GetUserList(dal, includeNonUsers, onlyUsers);
						int previousType = -1;
						bool previousInactiveStatus = false;
						if (!MesaUtilsBase.CollectionIsNullOrEmpty(users))
						{
							dropDownValues.Add(new DropDownValue() 
							{ 
								DisplayText =string.Empty, 
								Value = string.Empty 
							});
							dropDownValues.Add(new DropDownValue() 
							{ 
								DisplayText = "Current User", 
								Value = CURRENTUSER
							});
							dropDownValues.Add(DropDownValue.Separator);

							for (int i = 0; i < users.Count; i++)
							{
								NameGuidType user = users[i];

								// A separator is added when the user type changes after the first
								// positive type, or when the inactive flag changes; this relies on
								// the user list arriving grouped by type and status.
								if (previousType > 0 && user.Type != previousType)
								{
									dropDownValues.Add(DropDownValue.Separator);
								}
								else if (previousInactiveStatus != user.Inactive)
								{
									dropDownValues.Add(DropDownValue.Separator);
								}

								DropDownValue value = new DropDownValue()
								{
									Value = user.GuidId.ToString(),
									DisplayText = user.Name
								};

								dropDownValues.Add(value);

								previousType = user.Type;
								previousInactiveStatus = user.Inactive;
							}
						}
					}
					else if (si.GetCtsType() == typeof(Boolean))
					{
						dropDownValues = new List<DropDownValue> 
						{
							new DropDownValue() { Value = "1", DisplayText = "is true"},
							new DropDownValue() { Value = "0", DisplayText = "is false"} 
						};
					}
					else
					{
						// Only plain dropdown fields may fall back to free entry when no values
						// exist; every other branch forces a dropdown.
						ret.ForceDropDown = false;
						List<SchemaItemValue> ddvalues = DataDictionary.ItemValuesGet(dal, objectType, itemType);
						if (!MesaUtilsBase.CollectionIsNullOrEmpty(ddvalues))
						{
							dropDownValues.Add(new DropDownValue()
							{
								DisplayText = string.Empty,
								Value = string.Empty
							});

							for (int i = 0; i < ddvalues.Count; i++)
							{
								SchemaItemValue val = ddvalues[i];
								dropDownValues.Add(new DropDownValue()
								{
									DisplayText = val.Label,
									Value = val.Label
								});
							}
						}
					}
				}
				break;
			}

			// An empty list returns null rather than a DropDownInformation with no values.
			if (!MesaUtilsBase.CollectionIsNullOrEmpty(dropDownValues))
			{
				ret.Values = dropDownValues.ToArray();
				return ret;
			}
			return null;
		}

		#endregion

		#region SubTypes

		/// <summary>
		/// Gets the subtype identifier, accepts id or name.
		/// </summary>
		public static int SubTypeIdGet(MesaDAL dal, int objectType, string name)
		{
			if (objectType > 0)
			{
				// A numeric string greater than 0 is taken as the id itself without checking that
				// it exists; anything else is looked up by name, and a miss returns -1.
				int subTypeId = MesaUtilsBase.ParseInteger(name, -1);
				if (subTypeId > 0)
				{
					return subTypeId;
				}

				List<SqlParameter> param = new List<SqlParameter>();
				param.Add(MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType));
				param.Add(MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 50, name));

				return MesaUtilsBase.ParseInteger(dal.ExecuteScalarProc("cb_DataDictionary_GetSubTypeByName", param.ToArray()), -1);
			}
			return -1;
		}

		/// <summary>
		/// Gets the subtype information for the specified subtype.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="subtype"></param>
		/// <returns></returns>
		public static SchemaSubType SubTypeGet(MesaDAL dal, int objectType, int subtype)
		{
			if (objectType > 0 && subtype >= 0)
			{
				//Subtype 0 is the None case, which should always exist.
				if (subtype == 0)
				{
					return new SchemaSubType(subtype, objectType, "None",-1);
				}
				else
				{
					List<SqlParameter> param = new List<SqlParameter>();
					param.Add(MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType));
					param.Add(MesaDAL.MakeInParam("@subtype", SqlDbType.Int, 0, subtype));

					using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetSubType", param.ToArray()))
					{
						if (reader != null && reader.Read())
						{
							string subTypeName = MesaUtilsBase.ParseString(reader["label"]);
							int parentTypeId = MesaUtilsBase.ParseInteger(reader["parentsubtype"], -1);
							SchemaSubType ret = new SchemaSubType(subtype, objectType, subTypeName, parentTypeId);
							int linkedCount = MesaUtilsBase.ParseInteger(reader["LinkedCount"], -1);
							ret.HasChildren = (linkedCount > 0);
							return ret;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the subtype name for the specified objectType & subtype.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="subtype"></param>
		/// <returns></returns>
		public static string SubTypeNameGet(MesaDAL dal, int objectType, int subtype)
		{
			SchemaSubType ss = SubTypeGet(dal, objectType, subtype);
			if (ss != null)
			{
				return ss.Name;
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the subtype look up table for an object (core).  Labels & values for the specified subtypes.
		/// I.e. a look up of subtype value to subtype display name (label).
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType">Identifies the object type to look up the options.</param>
		/// <param name="parent">Indicates the parent type - 0 should be used for all items in the system.</param>
		/// <param name="allChildren">True indicates that the search should be recursive -- all children of child elements, etc.  This does not
		/// alter the search type, i.e. if a parent=0 is specified and includeParent=false, the parent will not be included.  Passing true here allows you 
		/// to specify parent > 0 and allChildren, which will return all levels of children.</param>
		/// <param name="includeParent">When true the parent instance is included in the list.</param>
		/// <returns>A list of Subtype objects containing the lable and value.</returns>
		public static List<SchemaSubType> GetSubTypeList(MesaDAL dal, int objectType, int parent, bool allChildren, bool includeParent)
		{
			List<SchemaSubType> subtypes = new List<SchemaSubType>();
			if (objectType > 0)
			{
				if (includeParent)
				{
					SchemaSubType parentSubtype = null;
					if (parent <= 0)
					{
						//Insert a 'None' parent at the begining of list.
						parentSubtype = new SchemaSubType(0, objectType, "None", -1);
					}
					else
					{
						parentSubtype = DataDictionary.SubTypeGet(dal, objectType, parent);
					}

					if (parentSubtype != null)
					{
						subtypes.Add(parentSubtype);
					}
				}

				//unless we specify that we will commit our transaction after we have made all calls to the dal, we should use a new dal
				//when we need to nest calls like we do here.
				MesaDAL newdal = new MesaDAL(dal.ConnectionString);

				List<SqlParameter> param = new List<SqlParameter>();
				param.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
				param.Add(MesaDAL.MakeInParam("@parentSubType", SqlDbType.Int, 0, parent));
				using (SqlDataReader reader = newdal.RunProcReader("cb_DataDictionary_GetSubTypeChildren", param.ToArray()))
				{
					if (reader != null)
					{
						while (reader.Read())
						{

							// Children from this call are given the requested parent as their
							// parent id; with allChildren each child's subtree follows it
							// directly.
							SchemaSubType subtype = new SchemaSubType(MesaUtilsBase.ParseInteger(reader["subtype"],-1), objectType, MesaUtilsBase.ParseString(reader["label"]), parent);
							subtypes.Add(subtype);

							//recurse to children
							if (allChildren)
							{
								List<SchemaSubType> moreTypes = DataDictionary.GetSubTypeList(dal, objectType, subtype.Id, true, false);
								if (moreTypes != null && moreTypes.Count > 0)
								{
									subtype.HasChildren = true;
									subtypes.AddRange(moreTypes);
								}
							}
						}
					}
				}
			}
			return subtypes;
		}

		/// <summary>
		/// Determines whether the specified subtype is valid for the object.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="subType"></param>
		/// <returns></returns>
		public static bool IsValidSubType(MesaDAL dal, int objectType, int subType)
		{
			// Subtype 0 is always valid without a query.
			if (subType == 0)
			{
				return true;
			}
			return (DataDictionary.SubTypeGet(dal, objectType,subType) != null);
		}

		#endregion //SubTypes

		#region Formulas

		/// <summary>
		/// Gets the list of objects that have formulas.
		/// </summary>
		/// <param name="dal"></param>
		/// <returns></returns>
		public static List<SchemaObject> GetObjectsWithFormulas(MesaDAL dal)
		{
			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetObjectsWithFormulas", null))
			{
				if (reader != null)
				{
					List<SchemaObject> list = new List<SchemaObject>();
					while (reader.Read())
					{
						int objectType = MesaUtilsBase.ParseInteger(reader["objecttype"], 0);
						SchemaObject schema = GetSchemaObject(dal, objectType);
						if (schema != null)
						{
							list.Add(schema);
						}
					}
					return list;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the schema fields that have formulas.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <returns></returns>
		public static List<SchemaItem> GetFormulaFields(MesaDAL dal, int objectType)
		{
			List<SqlParameter> param = new List<SqlParameter>();
			param.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetFormulaFields", param.ToArray()))
			{
				if (reader != null)
				{
					List<SchemaItem> list = new List<SchemaItem>();
					while (reader.Read())
					{
						int itemType = MesaUtilsBase.ParseInteger(reader["itemtype"], 0);
						SchemaItem si = ItemGet(dal, objectType, itemType);
						if (si != null)
						{
							list.Add(si);
						}
					}
					return list;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the formula identifier for the specified objectType & itemType.
		/// </summary>
		/// <param name="dal"></param>
		/// <param name="objectType"></param>
		/// <param name="itemType"></param>
		/// <returns></returns>
		public static int GetFormulaId(MesaDAL dal, int objectType, int itemType)
		{
			if (objectType > 0 && itemType > 0)
			{
				List<SqlParameter> param = new List<SqlParameter>();
				param.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
				param.Add(MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType));

				return MesaUtilsBase.ParseInteger(dal.ExecuteScalarProc("cb_DataDictionary_GetFormulaId", param.ToArray()), -1);
			}
			return -1;
		}

		/// <summary>
		/// Gets the formulas used by in a query (selection or profile).
		/// </summary>
		public static List<FormulaModel> GetFormulasForQuery(MesaDAL dal, int queryId)
		{
			SqlParameter[] paramList = new SqlParameter[]
			{
				MesaDAL.MakeInParam("@queryid", SqlDbType.Int,0,queryId)
			};

			using (SqlDataReader reader = dal.RunProcReader("cb_DataDictionary_GetFormulasForQuery", paramList))
			{
				if (reader.HasRows)
				{
					List<FormulaModel> list = new List<FormulaModel>();
					while (reader.Read())
					{
						list.Add(new FormulaModel()
						{
							ID = MesaUtilsBase.ParseInteger(reader["id"],0),
							ObjectType = MesaUtilsBase.ParseInteger(reader["objecttype"],0),
							ItemType = MesaUtilsBase.ParseInteger(reader["itemtype"],0),
							ObjectName = MesaUtilsBase.ParseString(reader["objectname"]),
							FieldName = MesaUtilsBase.ParseString(reader["fieldname"]),
							Formula = MesaUtilsBase.ParseString(reader["formula"]),
							BlankHandling = MesaUtilsBase.ParseInteger(reader["blankhandling"],0)
						});
					}
					return list;
				}
			}
			return null;
		}

		#endregion //Formulas
		#region Masks

		/// <summary>
		/// Gets the country code associated with the user's default country setting. System
		/// default if not set.
		/// </summary>
		/// <returns></returns>
		public static string GetDefaultCountryCode(MesaDAL dal, Guid userId)
		{
			//first - get the users country code
			string countryCode = ServerHelper.GetUserSetting(dal, userId, "DefaultCountry");

			//if we're supposed to be getting this from the user, if the string is empty
			//use the system default country code
			if (string.IsNullOrEmpty(countryCode))
			{
				// Falls back to the server's region, not the user's, when no setting is stored.
				countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
			}

			//second - we've got the schemamask class - we're determining which mask value
			int maskId = DataDictionary.GetMaskByDataValue(dal, countryCode);

			//finally our lookup for the correct country code via the schemmask
			SchemaMask mask = GetMaskById(dal, maskId);

			if (mask != null)
			{
				return mask.CountryCode;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets a mask from the Masks lookup table, uniquely identified from its ID.
		/// </summary>
		public static SchemaMask GetMaskById(MesaDAL dal, int maskId)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT TOP 1 label, countrycode, mask, datavalue ");
			sql.Append("FROM dbo.MesaSysMasks ");
			sql.Append("WHERE id = @maskid ");
			sql.Append("  AND ISNULL(deleted, 0) = 0 ");

			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@maskid", SqlDbType.Int, 0, maskId)};

			using (SqlDataReader reader = dal.RunSqlQueryReader(sql.ToString(), paramList))
			{
				if (reader.Read())
				{
					return new SchemaMask()
					{
						CountryName = MesaUtilsBase.ParseString(reader["label"]),
						CountryCode = MesaUtilsBase.ParseString(reader["countrycode"]),
						Mask = MesaUtilsBase.ParseString(reader["mask"]),
						DataValue = MesaUtilsBase.ParseString(reader["datavalue"])
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the unique mask ID from the Masks lookup table, uniquely identified from its DataValue.
		/// </summary>
		public static int GetMaskByDataValue(MesaDAL dal, string dataValue)
		{			
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT TOP 1 id ");
			sql.Append("FROM dbo.MesaSysMasks ");
			sql.Append("WHERE datavalue = @datavalue ");
			sql.Append("  AND ISNULL(deleted, 0) = 0 ");

			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@datavalue", SqlDbType.VarChar, 50, dataValue)};

			return MesaUtilsBase.ParseInteger(dal.ExecuteScalar(sql.ToString(),paramList), 0);
		}

		#endregion //Masks

		#region Field Id Support
		/// <summary>
		/// Gets a map of fieldId to fieldNames for the specified object.
		/// </summary>
		public static Dictionary<string, string> GetFieldIdMap(MesaDAL dal, int objectType)
		{
			Dictionary<string,string> fieldMap = new Dictionary<string,string>();

			//Get the fieldids associated to the object.
			SqlParameter[] paramList = new SqlParameter[] {
				   MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType)
				};

			using (SqlDataReader reader = dal.RunProcReader("cb_PredefinedIDs_Get", paramList))
			{
				if (reader != null)
				{
					string fieldId = string.Empty;
					string fieldName = string.Empty;

					while (reader.Read())
					{
						fieldId = MesaUtilsBase.ParseString(reader["fieldid"]);
						fieldName = MesaUtilsBase.ParseString(reader["fieldname"]);
						// The map is keyed by field name; on a duplicate name the first field id
						// read wins.
						if (!fieldMap.ContainsKey(fieldName))
						{
							fieldMap.Add(fieldName, fieldId);
						}
					}
				}
			}
			return fieldMap;
		}

		/// <summary>
		/// Validates the field id; throws a ValidationException when it is not valid.
		/// </summary>
		public static void ValidateFieldID(string fieldID)
		{
			bool isValid = true;

			// Every comma-separated element must be exactly "objecttype:itemtype" with both
			// parsing to integers other than -1; a null fieldID throws before any check runs.
			string[] fieldIdItems = fieldID.Split(',');
			
			foreach (string fieldIdItem in fieldIdItems)
			{
				string[] ids = fieldIdItem.Split(':');

				if (ids.Length != 2)
				{
					isValid = false;
					break;
				}

				int objecttype = MesaUtilsBase.ParseInteger(ids[0], -1);
				int itemtype = MesaUtilsBase.ParseInteger(ids[1], -1);

				if (objecttype == -1 ||  itemtype == -1 )
				{
					isValid = false;
					break;
				}
			}

			if (!isValid)
			{
				throw new ValidationException("The specified field (" + fieldID + ") is not valid");
			}

		}

		/// <summary>
		/// Constructs a fieldId from the specified arguments.
		/// </summary>
		public static string BuildFieldId(int objectType, int itemType)
		{
			return string.Format("{0}:{1}", objectType, itemType);
		}

		/// <summary>
		/// Constructs a fieldId based on parent and child arguments.  i.e. 57:1003,7:2 - core: CBObjects, field CBObjects.Email points
		/// to the CBObjects row for the private address of the person referenced by CBObjects.
		/// </summary>
		public static string BuildFieldId(int objectType, int itemType, int parentType, int parentField)
		{
			// Child first, then parent, joined by a comma, e.g. (57,1003,7,2) gives "57:1003,7:2".
			return string.Format("{0}:{1},{2}:{3}", objectType, itemType, parentType, parentField);
		}

		/// <summary>
		/// Parses a field id into its component objectType & itemType.
		/// </summary>
		/// <param name="fieldID"></param>
		/// <param name="objtype"></param>
		/// <param name="itemtype"></param>
		public static void ParseFieldId(string fieldID, out int objtype, out int itemtype)
		{
			objtype = -1;
			itemtype = -1;

			if (fieldID == null)
			{
				return;
			}

			// Only the first comma-separated element is parsed; anything after it is ignored.
			// Example: "57:1003,7:2" yields objtype 57, itemtype 1003. A first element without ":"
			// leaves both at -1.
			string[] fieldIdItems = fieldID.Split(',');
			if (fieldIdItems.Length == 0)
			{
				return;
			}

			//In case the ID is used with a formula, stop at the comma - what is after the comma would be the
			//formula itself - which is not supported.
			string firstItem = fieldIdItems[0];
			string[] ids = firstItem.Split(':');
			if (ids.Length > 1)
			{
				objtype = MesaUtilsBase.ParseInteger(ids[0], -1);
				itemtype = MesaUtilsBase.ParseInteger(ids[1], -1);
			}
		}

		/// <summary>
		/// Builds tye fieldID string which is sent to the database and web control to perform a query on
		/// the specified field.
		/// </summary>
		public static string BuildSortByArgs(MesaDAL dal, string fieldID)
		{
			//SortBy=rank,2,-1,1:9,57:12,7:59,7:6;

			string[] fieldIdItem = fieldID.Split(',');
			if (fieldIdItem.Length == 0)
			{
				return string.Empty;
			}

			StringBuilder sb2 = new StringBuilder();
			StringBuilder sb = new StringBuilder();

			int index = 0;
			int objectType = -1;
			int itemType = -1;
			// The first element decides the layout. RECORD, SECURITY and LISTING paths take the
			// next element's object and item type first and append the first item type last; a
			// plain field with no next element keeps the default form.
			DataDictionary.ParseFieldId(fieldIdItem[index], out objectType, out itemType);

			switch (objectType)
			{
				// Contact
				case (int)MesaBase.BaseObjectType.RECORD:
				// Profile
				case (int)MesaBase.BaseObjectType.SECURITY:
				// listing
				case (int)MesaBase.BaseObjectType.LISTING:
				{
					index++;
					int nextObjectType = objectType;
					int nextItemType = -1;
					if (index < fieldIdItem.Length)
					{
						DataDictionary.ParseFieldId(fieldIdItem[index], out nextObjectType, out nextItemType);
					}

					// Example: "57:12,7:59" yields "7,59,12" and "57:12" alone "57,-1,12"; a non-special "5:3" yields "5,-1,3".
					sb.AppendFormat("{0},{1},{2}", nextObjectType, nextItemType, itemType);
					break;
				}
				default:
					// The returned item is not used; the sort argument is built from the parsed
					// values alone.
					DataDictionary.ItemGet(dal, objectType, itemType);
					sb.AppendFormat("{0},-1,{1}", objectType, itemType);
					break;
			}
			index++;

			// Remaining elements are written item type first, then object type, separated by a
			// URL-encoded comma ("%2C"), and the whole result ends with ";". Example: "…,7:6" adds
			// "6:7".
			for (; index < fieldIdItem.Length; index++)
			{
				if (sb2.Length > 0)
				{
					sb2.Append("%2C");
				}
				DataDictionary.ParseFieldId(fieldIdItem[index], out objectType, out itemType);
				sb2.AppendFormat("{0}:{1}", itemType, objectType);
			}

			return string.Format("{0},{1};", sb, sb2);
		}

		#endregion

	}

}
