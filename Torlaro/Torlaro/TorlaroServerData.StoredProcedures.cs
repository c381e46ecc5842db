using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
	/// <summary>
	/// The object, relation, user/group, security, activity and default value operations the request
	/// handlers call: each runs the stored procedure its name implies through the user's MesaDAL.
	/// The string results are error messages, empty on success.
	/// </summary>
	public partial class TorlaroServerData : IDisposable
	{
		#region helpers

		/// <summary>
		/// Runs a stored procedure that returns nothing; the exception's message is the result.
		/// </summary>
		private string RunProcForError(LoggedInUser loggedInUser, string procName, params SqlParameter[] sqlParams)
		{
			try
			{
				loggedInUser.mesaDAL.RunProc(procName, sqlParams);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Runs a stored procedure into a new DataSet whose first table takes the given name.
		/// </summary>
		private DataSet RunProcDataSet(LoggedInUser loggedInUser, string procName, string tableName, params SqlParameter[] sqlParams)
		{
			DataSet ds = new DataSet();
			loggedInUser.mesaDAL.RunProc(procName, sqlParams, ref ds, tableName);
			return ds;
		}

		private DataTable RunProcTable(LoggedInUser loggedInUser, string procName, string tableName, params SqlParameter[] sqlParams)
		{
			DataSet ds = RunProcDataSet(loggedInUser, procName, tableName, sqlParams);
			return ds.Tables.Contains(tableName) ? ds.Tables[tableName] : null;
		}

		private static SqlParameter GuidParam(string name, Guid value)
		{
			return MesaDAL.MakeInParam(name, SqlDbType.UniqueIdentifier, 0, value == Guid.Empty ? (object)DBNull.Value : value);
		}

		#endregion

		#region objects

		/// <summary>The object type of an object, 0 when it does not exist.</summary>
		private int GetObjectType(Guid objectId)
		{
			return ServerHelper.GetObjectType(mesaDAL, objectId);
		}

		internal int GetSqlId(LoggedInUser loggedInUser, Guid userId)
		{
			return ServerHelper.GetSqlId(loggedInUser.mesaDAL, userId);
		}

		/// <summary>
		/// Creates the object (objectId empty: a new id comes back) or renames and retypes an existing one.
		/// </summary>
		internal void MesaObjectInsertUpdate(LoggedInUser loggedInUser, int objectType, string objectName, Guid userId, ref Guid objectId, int subType)
		{
			SqlParameter[] sqlParams = new SqlParameter[5];
			sqlParams[0] = MesaDAL.MakeInOutParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId == Guid.Empty ? (object)DBNull.Value : objectId);
			sqlParams[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			sqlParams[2] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, objectName ?? string.Empty);
			sqlParams[3] = GuidParam("@userid", userId == Guid.Empty ? loggedInUser.UserId : userId);
			sqlParams[4] = MesaDAL.MakeInParam("@subtype", SqlDbType.Int, 0, subType);
			loggedInUser.mesaDAL.RunProc("cb_Objects_InsertUpdate", sqlParams);
			objectId = MesaUtilsBase.ParseGuid(sqlParams[0].Value);
		}

		/// <summary>The object with its properties, items and bulk items.</summary>
		internal string MesaObjectGetCompleteObject(LoggedInUser loggedInUser, Guid objectId, ref DataSet dataSet)
		{
			try
			{
				if (dataSet == null)
				{
					dataSet = new DataSet();
				}
				loggedInUser.mesaDAL.RunProc("cb_Objects_GetCompleteObject", new SqlParameter[] { GuidParam("@objectid", objectId) }, ref dataSet);
				// The result sets come in the order of a MesaObject's tables.
				string[] tableNames = { "properties", "items", "itemsbulk" };
				for (int i = 0; i < tableNames.Length && i < dataSet.Tables.Count; i++)
				{
					dataSet.Tables[i].TableName = tableNames[i];
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>The object as a MesaObject; null when it does not exist.</summary>
		internal string MesaObjectGet(LoggedInUser loggedInUser, Guid objectId, ref MesaObject mesaObject)
		{
			DataSet ds = new DataSet();
			string error = MesaObjectGetCompleteObject(loggedInUser, objectId, ref ds);
			mesaObject = (error.Length == 0 && MesaUtilsBase.DSHasTableAndRowCount(ds, "properties", 1)) ? new MesaObject(ds) : null;
			if (error.Length == 0 && mesaObject == null)
			{
				error = "No object found with the specified Object Id";
			}
			return error;
		}

		internal void ItemAddUpdate(LoggedInUser loggedInUser, int objectType, int itemType, object value, Guid objectId)
		{
			SaveItemValue(loggedInUser, objectId, objectType, itemType, value);
		}

		/// <summary>Stamps the object as modified now by the user.</summary>
		internal void MesaObjectSetModified(LoggedInUser loggedInUser, Guid objectId)
		{
			if (objectId == Guid.Empty)
			{
				return;
			}
			RunProcForError(loggedInUser, "cb_Objects_SetModified", GuidParam("@objectid", objectId), GuidParam("@userid", loggedInUser.UserId));
		}

		internal string MesaObjectSetModifiedTime(LoggedInUser loggedInUser, Guid objectId, DateTime modified)
		{
			return RunProcForError(loggedInUser, "cb_Objects_SetModifiedTime", GuidParam("@objectid", objectId),
				MesaDAL.MakeInParam("@modified", SqlDbType.DateTime, 0, modified));
		}

		internal string MesaObjectSetCreatedTime(LoggedInUser loggedInUser, Guid objectId, DateTime created)
		{
			return RunProcForError(loggedInUser, "cb_Objects_SetCreatedTime", GuidParam("@objectid", objectId),
				MesaDAL.MakeInParam("@created", SqlDbType.DateTime, 0, created));
		}

		/// <summary>Sets one object (in)active with the procedure that Set_MesaObjectSetMultipleInactive runs.</summary>
		internal string MesaObjectSetInactive(LoggedInUser loggedInUser, Guid objectId, bool inactive)
		{
			return RunProcForError(loggedInUser, "cb_Objects_SetMultipleInactive",
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectId.ToString()),
				MesaDAL.MakeInParam("@inactive", SqlDbType.Bit, 0, inactive));
		}

		/// <summary>Sets one object's subtype (0: none) with the procedure that Set_MesaObjectSetSubTypeMultiple runs.</summary>
		internal string MesaObjectSetSubType(LoggedInUser loggedInUser, Guid objectId, int subType)
		{
			return RunProcForError(loggedInUser, "cb_Objects_SetSubTypeMultiple",
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectId.ToString()),
				MesaDAL.MakeInParam("@newsubtype", SqlDbType.Int, 0, subType > 0 ? (object)subType : DBNull.Value));
		}

		private string SetPriority(LoggedInUser loggedInUser, Guid objectId, int priority)
		{
			return RunProcForError(loggedInUser, "cb_Objects_SetPriority", GuidParam("@objectid", objectId),
				MesaDAL.MakeInParam("@priority", SqlDbType.Int, 0, priority));
		}

		/// <summary>Whether the user may create objects of the type.</summary>
		private bool AllowedToCreate(LoggedInUser loggedInUser, int objectType)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			sqlParams[2] = MesaDAL.MakeOutParam("@allowed", SqlDbType.Bit, 0);
			loggedInUser.mesaDAL.RunProc("cb_Security_AllowedToCreate", sqlParams);
			return MesaUtilsBase.ParseBoolean(sqlParams[2].Value, false);
		}

		/// <summary>Whether the user owns the object.</summary>
		private bool VerifyObjectOwnership(LoggedInUser loggedInUser, Guid objectId)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@objectid", objectId);
			sqlParams[1] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[2] = MesaDAL.MakeOutParam("@isowner", SqlDbType.Bit, 0);
			loggedInUser.mesaDAL.RunProc("cb_Security_VerifyObjectOwnership", sqlParams);
			return MesaUtilsBase.ParseBoolean(sqlParams[2].Value, false);
		}

		/// <summary>The objects (table "objects") of the type whose field holds the value.</summary>
		private string MesaObjectGetObjectListByItemValue(LoggedInUser loggedInUser, int objectType, int itemType, object value, ref DataSet ds)
		{
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[3];
				sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
				sqlParams[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
				sqlParams[2] = MesaDAL.MakeInParam("@val", SqlDbType.Variant, 0, value ?? DBNull.Value);
				loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectListByItemValue", sqlParams, ref ds, "objects");
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>The objects of the type with the name or any of the comma-separated names.</summary>
		private string GetObjectsByName(LoggedInUser loggedInUser, int objectType, string objectNames, out DataSet dataSet)
		{
			dataSet = new DataSet();
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[2];
				sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
				sqlParams[1] = MesaDAL.MakeInParam("@names", SqlDbType.NVarChar, 4000, objectNames ?? string.Empty);
				loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectsByName", sqlParams, ref dataSet, "objects");
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>The objects of the look-up list with their properties.</summary>
		private DataSet GetMultipleObjects(LoggedInUser loggedInUser, LookupData lookupData)
		{
			StringBuilder objectIds = new StringBuilder();
			for (int i = 0; lookupData != null && i < lookupData.Count; i++)
			{
				if (objectIds.Length > 0)
				{
					objectIds.Append(",");
				}
				objectIds.Append(lookupData[i].GuidId);
			}
			return RunProcDataSet(loggedInUser, "cb_Objects_GetMultipleObjects", "objects",
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds.ToString()));
		}

		/// <summary>
		/// Adds the field values of the flow's fields for the found objects, as table "items".
		/// </summary>
		private string AddItemsToReturn(LoggedInUser loggedInUser, int flowId, ref DataSet ds)
		{
			if (!MesaUtilsBase.DSHasTableAndRowCount(ds, "objects", 1) || !ds.Tables["objects"].Columns.Contains("objectid"))
			{
				return string.Empty;
			}
			StringBuilder objectIds = new StringBuilder();
			foreach (DataRow row in ds.Tables["objects"].Rows)
			{
				if (objectIds.Length > 0)
				{
					objectIds.Append(",");
				}
				objectIds.Append(MesaUtilsBase.ParseGuid(row["objectid"]));
			}
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[2];
				sqlParams[0] = MesaDAL.MakeInParam("@flowid", SqlDbType.Int, 0, flowId);
				sqlParams[1] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds.ToString());
				loggedInUser.mesaDAL.RunProc("cb_Objects_GetFlowItems", sqlParams, ref ds, "items");
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Renames the item columns an old client sent with a suffix ("type_1", "val_1") to the names of a
		/// MesaObject's item table when that name is missing.
		/// </summary>
		private void CorrectMesaObjectItems(LoggedInUser loggedInUser, int objectType, DataTable items)
		{
			if (items == null)
			{
				return;
			}
			foreach (string name in new string[] { "type", "val", "valimage", "valtext" })
			{
				if (items.Columns.Contains(name))
				{
					continue;
				}
				foreach (DataColumn column in items.Columns)
				{
					if (column.ColumnName.StartsWith(name + "_", StringComparison.OrdinalIgnoreCase))
					{
						column.ColumnName = name;
						break;
					}
				}
			}
		}

		/// <summary>Removes the characters that end or comment out a SQL text from a search value.</summary>
		private static void RemoveBadSQLThings(ref string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				value = string.Empty;
				return;
			}
			// The value goes to the find procedure as a parameter; what is removed here are the statement
			// separators and comment markers a procedure that builds its SQL from it must not see.
			value = value.Replace(";", string.Empty).Replace("--", string.Empty)
				.Replace("/*", string.Empty).Replace("*/", string.Empty);
		}

		/// <summary>The database server's clock.</summary>
		private DateTime GetDatabaseDateTime(bool useUtc)
		{
			object value = mesaDAL.ExecuteScalar(useUtc ? "SELECT GETUTCDATE()" : "SELECT GETDATE()");
			return MesaUtilsBase.ParseDate(value);
		}

		/// <summary>The schema tables changed since the last retrieval, for the client's MesaSchema.</summary>
		private string GetMesaSystemLayout(LoggedInUser loggedInUser, DateTime lastRetrieval, ref DataSet ds)
		{
			try
			{
				if (ds == null)
				{
					ds = new DataSet("MesaSystem");
				}
				DateTime since = lastRetrieval > SqlMinimumDate ? lastRetrieval : SqlMinimumDate;
				string[,] tables = { { "cb_MesaSystem_GetUpdatedObjects", MesaSchema.SYSOBJECTS },
					{ "cb_MesaSystem_GetUpdatedFields", MesaSchema.SYSITEMS },
					{ "cb_MesaSystem_GetUpdatedClasses", MesaSchema.SYSSUBTYPES } };
				for (int i = 0; i < tables.GetLength(0); i++)
				{
					SqlParameter[] sqlParams = { MesaDAL.MakeInParam("@lastretrieve", SqlDbType.DateTime, 0, since) };
					loggedInUser.mesaDAL.RunProc(tables[i, 0], sqlParams, ref ds, tables[i, 1]);
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		#endregion

		#region relations

		internal void MesaObjectRelate(LoggedInUser loggedInUser, Guid objectId1, Guid objectId2, bool relate)
		{
			if (objectId1 == Guid.Empty || objectId2 == Guid.Empty)
			{
				return;
			}
			SqlParameter[] sqlParams = new SqlParameter[4];
			sqlParams[0] = GuidParam("@objectid1", objectId1);
			sqlParams[1] = GuidParam("@objectid2", objectId2);
			sqlParams[2] = MesaDAL.MakeInParam("@relate", SqlDbType.Bit, 0, relate);
			sqlParams[3] = GuidParam("@userid", loggedInUser.UserId);
			loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_Relate", sqlParams);
		}

		/// <summary>Relates every object of the first list to every object of the second.</summary>
		internal string MesaObjectRelateManyToMany(LoggedInUser loggedInUser, string objectIds, string relatedIds, int relationshipType)
		{
			return RunProcForError(loggedInUser, "cb_ObjectXRef_RelateManyToMany",
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds ?? string.Empty),
				MesaDAL.MakeInParam("@relatedids", SqlDbType.VarChar, -1, relatedIds ?? string.Empty),
				MesaDAL.MakeInParam("@relationshiptype", SqlDbType.Int, 0, relationshipType),
				GuidParam("@userid", loggedInUser.UserId));
		}

		/// <summary>How many objects besides the given one the master object is related to.</summary>
		private string GetRelatedObjectsCount(LoggedInUser loggedInUser, Guid masterId, Guid objectId, out int count)
		{
			count = 0;
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[3];
				sqlParams[0] = GuidParam("@masterid", masterId);
				sqlParams[1] = GuidParam("@objectid", objectId);
				sqlParams[2] = MesaDAL.MakeOutParam("@count", SqlDbType.Int, 0);
				loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_GetRelatedCount", sqlParams);
				count = MesaUtilsBase.ParseInteger(sqlParams[2].Value, 0);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// The objects related to the comma-separated objects: [0] object ids, [1] object types (all
		/// when empty), [2] 1 to find inactive objects too, [3] replace users; the response's [0] is
		/// the DataSet of the objects.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_SpecifiedObjectsAndTheirParentsAndGrandparents(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 4)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}
			DataSet ds = new DataSet();
			cbResponse.ErrorText = MesaObjectGetRelatedObjects(loggedInUser, MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0)),
				MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1)), MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0) != 0,
				MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(3), false), false, ref ds);
			if (string.IsNullOrEmpty(cbResponse.ErrorText))
			{
				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, ds);
			}
		}

		/// <summary>
		/// The objects related to the comma-separated objects, of the comma-separated types (all when empty).
		/// </summary>
		private string MesaObjectGetRelatedObjects(LoggedInUser loggedInUser, string objectIds, string objectTypes, bool showInactive,
			bool replaceUsers, bool withItems, ref DataSet ds)
		{
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[5];
				sqlParams[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds ?? string.Empty);
				sqlParams[1] = MesaDAL.MakeInParam("@objecttypes", SqlDbType.VarChar, 8000, objectTypes ?? string.Empty);
				sqlParams[2] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, showInactive);
				sqlParams[3] = MesaDAL.MakeInParam("@replaceusers", SqlDbType.Bit, 0, replaceUsers);
				sqlParams[4] = MesaDAL.MakeInParam("@withitems", SqlDbType.Bit, 0, withItems);
				loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_GetRelatedObjects", sqlParams, ref ds, "objects");
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// The objects related to the comma-separated objects through the comma-separated relationships.
		/// </summary>
		private string MesaObjectGetRelatedObjects(LoggedInUser loggedInUser, string objectIds, string relationshipIds, int imageType,
			bool hidden, bool withItems, out DataSet ds)
		{
			ds = new DataSet();
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[5];
				sqlParams[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds ?? string.Empty);
				sqlParams[1] = MesaDAL.MakeInParam("@relationshipids", SqlDbType.VarChar, 8000, relationshipIds ?? string.Empty);
				sqlParams[2] = MesaDAL.MakeInParam("@imagetype", SqlDbType.Int, 0, imageType);
				sqlParams[3] = MesaDAL.MakeInParam("@hidden", SqlDbType.Bit, 0, hidden);
				sqlParams[4] = MesaDAL.MakeInParam("@withitems", SqlDbType.Bit, 0, withItems);
				loggedInUser.mesaDAL.RunProc("cb_ObjectRelationships_GetRelatedObjects", sqlParams, ref ds, "objects");
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>Relates the filed e-mail to the records of its addresses.</summary>
		private void LinkToEmail(LoggedInUser loggedInUser, Guid emailId, List<string> addresses)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[1] = GuidParam("@emailid", emailId);
			sqlParams[2] = MesaDAL.MakeInParam("@emailList", SqlDbType.NVarChar, 4000, JoinEmailList(addresses));
			loggedInUser.mesaDAL.ExecuteScalarProc("cb_EmailAddresses_LinkToEmail", sqlParams);
		}

		#endregion

		#region activities

		/// <summary>The activities (table "activities") of the users in the start date range.</summary>
		private DataSet ActivitiesGet(LoggedInUser loggedInUser, bool findInactive, bool onlyTasksEvents, string subtypes,
			string priorities, string userIds, DateTime minStartDate, DateTime maxStartDate)
		{
			return RunProcDataSet(loggedInUser, "cb_Activities_Get", "activities",
				MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findInactive),
				MesaDAL.MakeInParam("@onlytasksevents", SqlDbType.Bit, 0, onlyTasksEvents),
				MesaDAL.MakeInParam("@subtypes", SqlDbType.VarChar, 8000, subtypes ?? string.Empty),
				MesaDAL.MakeInParam("@priorities", SqlDbType.VarChar, 8000, priorities ?? string.Empty),
				MesaDAL.MakeInParam("@userids", SqlDbType.VarChar, -1, string.IsNullOrEmpty(userIds) ? loggedInUser.UserId.ToString() : userIds),
				MesaDAL.MakeInParam("@minstartdate", SqlDbType.DateTime, 0, minStartDate > SqlMinimumDate ? minStartDate : SqlMinimumDate),
				MesaDAL.MakeInParam("@maxstartdate", SqlDbType.DateTime, 0, maxStartDate > SqlMinimumDate ? maxStartDate : DateTime.MaxValue.Date));
		}

		/// <summary>The activities related to the object.</summary>
		private DataSet ActivitiesGetRelated(LoggedInUser loggedInUser, Guid objectId, bool findCompleted, bool findAll, bool onlyTasksEvents)
		{
			return RunProcDataSet(loggedInUser, "cb_Activities_GetRelated", "activities",
				GuidParam("@objectid", objectId),
				MesaDAL.MakeInParam("@findcompleted", SqlDbType.Bit, 0, findCompleted),
				MesaDAL.MakeInParam("@findall", SqlDbType.Bit, 0, findAll),
				MesaDAL.MakeInParam("@onlytasksevents", SqlDbType.Bit, 0, onlyTasksEvents));
		}

		/// <summary>Marks the activity complete (or not); the completion time comes back in the user's time.</summary>
		private string ActivityComplete(LoggedInUser loggedInUser, Guid activityId, bool complete, out DateTime completedDate)
		{
			completedDate = DateTime.MinValue;
			try
			{
				SqlParameter[] sqlParams = new SqlParameter[4];
				sqlParams[0] = GuidParam("@activityid", activityId);
				sqlParams[1] = MesaDAL.MakeInParam("@complete", SqlDbType.Bit, 0, complete);
				sqlParams[2] = GuidParam("@userid", loggedInUser.UserId);
				sqlParams[3] = MesaDAL.MakeOutParam("@completiondate", SqlDbType.DateTime, 0);
				loggedInUser.mesaDAL.RunProc("cb_Activities_SetComplete", sqlParams);
				if (sqlParams[3].Value != null && sqlParams[3].Value != DBNull.Value)
				{
					completedDate = loggedInUser.ConvertToLocal(MesaUtilsBase.ParseDate(sqlParams[3].Value));
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				return ex.Message;
			}
			return string.Empty;
		}

		/// <summary>Rewrites the appointment's schedule rows after a client changed the action.</summary>
		private void UpdateAppointmentInfo(LoggedInUser loggedInUser, Guid clientId, MesaObjectUpdateResults results, DataSet dsChanges)
		{
			RunProcForError(loggedInUser, "cb_Activities_UpdateAppointmentInfo",
				GuidParam("@objectid", results.MesaObjId), GuidParam("@userid", clientId));
		}

		#endregion

		#region users and groups

		private string GetUserSetting(LoggedInUser loggedInUser, Guid userId, string settingName)
		{
			return ServerHelper.GetUserSetting(loggedInUser.mesaDAL, userId == Guid.Empty ? loggedInUser.UserId : userId, settingName);
		}

		/// <summary>Adds every user to (or removes from) every group.</summary>
		private void UsersSetMultipleGroups(LoggedInUser loggedInUser, UserList users, GroupList groups, bool add)
		{
			if (users == null || groups == null)
			{
				return;
			}
			foreach (User user in users)
			{
				foreach (Group group in groups)
				{
					SqlParameter[] sqlParams = new SqlParameter[3];
					sqlParams[0] = GuidParam("@userid", user.RoleId);
					sqlParams[1] = GuidParam("@groupid", group.RoleId);
					sqlParams[2] = MesaDAL.MakeInParam("@add", SqlDbType.Bit, 0, add);
					loggedInUser.mesaDAL.RunProc("cb_Groups_SetMembership", sqlParams);
				}
			}
		}

		private Group UsersCreateNewGroup(LoggedInUser loggedInUser, string groupName)
		{
			DataTable dt = RunProcTable(loggedInUser, "cb_Groups_Create", "group",
				MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, groupName ?? string.Empty), GuidParam("@userid", loggedInUser.UserId));
			return (dt != null && dt.Rows.Count > 0) ? new Group(dt.Rows[0]) : null;
		}

		/// <summary>Renames the group; its SQL id comes back.</summary>
		private int UserRenameGroup(LoggedInUser loggedInUser, Guid groupId, string name)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@groupid", groupId);
			sqlParams[1] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, name ?? string.Empty);
			sqlParams[2] = MesaDAL.MakeOutParam("@sqlid", SqlDbType.Int, 0);
			loggedInUser.mesaDAL.RunProc("cb_Groups_Rename", sqlParams);
			return MesaUtilsBase.ParseInteger(sqlParams[2].Value, -1);
		}

		private DataTable UsersGetGroups(LoggedInUser loggedInUser, Guid userId)
		{
			return RunProcTable(loggedInUser, "cb_Users_GetGroups", "groups", GuidParam("@userid", userId));
		}

		private DataTable GroupsGetUsers(LoggedInUser loggedInUser, int groupId)
		{
			return RunProcTable(loggedInUser, "cb_Groups_GetUsers", "users", MesaDAL.MakeInParam("@groupid", SqlDbType.Int, 0, groupId));
		}

		/// <summary>The groups and users the user belongs to whose names match the search; limited when cut off.</summary>
		private DataTable GetUserMembership(LoggedInUser loggedInUser, Guid userId, string search, out bool resultsLimited)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@userid", userId);
			sqlParams[1] = MesaDAL.MakeInParam("@search", SqlDbType.NVarChar, 255, search ?? string.Empty);
			sqlParams[2] = MesaDAL.MakeOutParam("@resultslimited", SqlDbType.Bit, 0);
			DataTable dt = RunProcTable(loggedInUser, "cb_Users_GetMembership", "membership", sqlParams);
			resultsLimited = MesaUtilsBase.ParseBoolean(sqlParams[2].Value, false);
			return dt;
		}

		/// <summary>The roles of the objects of the type, for showing or for assigning.</summary>
		private DataSet UsersGetRoles(LoggedInUser loggedInUser, int objectType, string objectIds, bool forAssignmentValues, bool pruneBadRoleIds)
		{
			return RunProcDataSet(loggedInUser, "cb_Users_GetRoles", "roles",
				MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType),
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds ?? string.Empty),
				MesaDAL.MakeInParam("@forassignment", SqlDbType.Bit, 0, forAssignmentValues),
				MesaDAL.MakeInParam("@prunebadroleids", SqlDbType.Bit, 0, pruneBadRoleIds));
		}

		#endregion

		#region security and defaults

		/// <summary>The access level, its source and the role rights an object of the source gives new objects.</summary>
		private void GetDefaultSecurity(LoggedInUser loggedInUser, Guid objectId, out AccessLevel accessLevel, out Guid sourceId, out DataTable roleAccess)
		{
			SqlParameter[] sqlParams = new SqlParameter[4];
			sqlParams[0] = GuidParam("@objectid", objectId);
			sqlParams[1] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[2] = MesaDAL.MakeOutParam("@access", SqlDbType.Int, 0);
			sqlParams[3] = MesaDAL.MakeOutParam("@sourceid", SqlDbType.UniqueIdentifier, 0);
			roleAccess = RunProcTable(loggedInUser, "cb_Security_GetDefaultSecurity", "roleaccess", sqlParams);
			accessLevel = MesaUtilsBase.ParseEnumerator<AccessLevel>(sqlParams[2].Value, AccessLevel.View);
			sourceId = MesaUtilsBase.ParseGuid(sqlParams[3].Value);
		}

		private DataSet GetDefaultSecurityByType(LoggedInUser loggedInUser, Guid sourceId, int objectType)
		{
			return RunProcDataSet(loggedInUser, "cb_Security_GetDefaultSecurityByType", "access",
				GuidParam("@sourceid", sourceId), MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType));
		}

		/// <summary>Sets the user's default access level and role rights for new objects.</summary>
		private void SetSecurityForUser(LoggedInUser loggedInUser, Guid userId, Guid objectId, AccessLevel accessLevel, DataTable accessList)
		{
			SqlParameter[] sqlParams = new SqlParameter[4];
			sqlParams[0] = GuidParam("@userid", userId);
			sqlParams[1] = GuidParam("@objectid", objectId);
			sqlParams[2] = MesaDAL.MakeInParam("@access", SqlDbType.Int, 0, (int)accessLevel);
			sqlParams[3] = MesaDAL.MakeInParam("@securityRights", SqlDbType.VarChar, -1, TableToXml(accessList));
			loggedInUser.mesaDAL.RunProc("cb_Security_SetDefaultSecurity", sqlParams);
		}

		/// <summary>Sets the user's default security per object type, one table per type.</summary>
		private void SetSecurityForUserByType(LoggedInUser loggedInUser, Guid userId, DataSet securityByType)
		{
			if (securityByType == null)
			{
				return;
			}
			foreach (DataTable table in securityByType.Tables)
			{
				SqlParameter[] sqlParams = new SqlParameter[3];
				sqlParams[0] = GuidParam("@userid", userId);
				sqlParams[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, MesaUtilsBase.ParseInteger(table.TableName, 0));
				sqlParams[2] = MesaDAL.MakeInParam("@securityRights", SqlDbType.VarChar, -1, TableToXml(table));
				loggedInUser.mesaDAL.RunProc("cb_Security_SetDefaultSecurityByType", sqlParams);
			}
		}

		private static string TableToXml(DataTable table)
		{
			if (table == null)
			{
				return string.Empty;
			}
			DataTable copy = table.Copy();
			if (string.IsNullOrEmpty(copy.TableName))
			{
				copy.TableName = "rights";
			}
			using (System.IO.StringWriter writer = new System.IO.StringWriter())
			{
				copy.WriteXml(writer);
				return writer.ToString();
			}
		}

		/// <summary>The object (a page) with its fields and the user's rights on them.</summary>
		private DataSet GetFullObjectWithSecurity(LoggedInUser loggedInUser, Guid objectId)
		{
			return RunProcDataSet(loggedInUser, "cb_Objects_GetFullObjectWithSecurity", "object",
				GuidParam("@objectid", objectId), GuidParam("@userid", loggedInUser.UserId));
		}

		/// <summary>The user's default field values (itemtype, value) of the object's tab.</summary>
		private object GetDefaultValues(LoggedInUser loggedInUser, Guid objectId, int tabId, bool secret, bool removeRequireCheckOnTabFields)
		{
			return RunProcDataSet(loggedInUser, "cb_DefaultValues_Get", "defaultvalues",
				GuidParam("@userid", loggedInUser.UserId), GuidParam("@objectid", objectId),
				MesaDAL.MakeInParam("@tabid", SqlDbType.Int, 0, tabId),
				MesaDAL.MakeInParam("@secret", SqlDbType.Bit, 0, secret),
				MesaDAL.MakeInParam("@removerequirecheck", SqlDbType.Bit, 0, removeRequireCheckOnTabFields));
		}

		/// <summary>The user's default value of one field, null when none is set.</summary>
		internal object GetDefaultValue(LoggedInUser loggedInUser, int objectType, int itemType)
		{
			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			sqlParams[2] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
			object value = loggedInUser.mesaDAL.ExecuteScalarProc("cb_DefaultValues_GetValue", sqlParams);
			return value == DBNull.Value ? null : value;
		}

		/// <summary>Saves the default values (rows of itemtype, value) of the object's tables.</summary>
		private void SetDefaultValues(LoggedInUser loggedInUser, Guid objectId, DataSet defaults)
		{
			if (defaults == null)
			{
				return;
			}
			foreach (DataTable table in defaults.Tables)
			{
				SqlParameter[] sqlParams = new SqlParameter[3];
				sqlParams[0] = GuidParam("@userid", loggedInUser.UserId);
				sqlParams[1] = GuidParam("@objectid", objectId);
				sqlParams[2] = MesaDAL.MakeInParam("@defaults", SqlDbType.VarChar, -1, TableToXml(table));
				loggedInUser.mesaDAL.RunProc("cb_DefaultValues_Set", sqlParams);
			}
		}

		#endregion

		#region custom actions

		private DataTable GetCustomActionInformation(LoggedInUser loggedInUser, int customActionId)
		{
			return RunProcTable(loggedInUser, "cb_CustomActions_Get", "customaction", MesaDAL.MakeInParam("@customactionid", SqlDbType.Int, 0, customActionId));
		}

		private void SetCustomActionInformation(LoggedInUser loggedInUser, DataTable customAction)
		{
			SqlParameter[] sqlParams = new SqlParameter[1];
			sqlParams[0] = MesaDAL.MakeInParam("@customaction", SqlDbType.VarChar, -1, TableToXml(customAction));
			loggedInUser.mesaDAL.RunProc("cb_CustomActions_Set", sqlParams);
		}

		/// <summary>
		/// Runs a custom action (the button, CustomActions) on a record; true when the action canceled the
		/// operation. The request carries what the ribbon's accept button passes: the record's id, its
		/// object type and the button.
		/// </summary>
		private bool ExecuteCustomAction(LoggedInUser loggedInUser, Guid objectId, int objectType, int customAction)
		{
			SqlParameter[] sqlParams = new SqlParameter[5];
			sqlParams[0] = GuidParam("@objectid", objectId);
			sqlParams[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			sqlParams[2] = MesaDAL.MakeInParam("@buttonid", SqlDbType.Int, 0, customAction);
			sqlParams[3] = GuidParam("@userid", loggedInUser.UserId);
			sqlParams[4] = MesaDAL.MakeOutParam("@canceled", SqlDbType.Bit, 0);
			loggedInUser.mesaDAL.RunProc("cb_CustomActions_Execute", sqlParams);
			return MesaUtilsBase.ParseBoolean(sqlParams[4].Value, false);
		}

		#endregion

		#region billing

		/// <summary>Whether the object type is one of the billing and trust objects.</summary>
		private static bool IsBillingRelatedObject(int objectType)
		{
			return objectType != (int)CBObjectType.Contact && Enum.IsDefined(typeof(CBObjectType), objectType);
		}

		/// <summary>Brings the billing tables up to date for the comma-separated objects.</summary>
		private void SaveBillingTableRecord(LoggedInUser loggedInUser, string objectIds, int objectType)
		{
			RunProcForError(loggedInUser, "cb_Billing_UpdateTables",
				MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, -1, objectIds ?? string.Empty),
				MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType));
		}

		#endregion
	}
}
