using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Mesa;
using HtmlAgilityPack;
using MesaUtilities;
using Torlaro.CommonSQL;
using Mesa.DbTableTypes;
using ServerConfig = MesaUtilities.ServerConfig;

namespace Torlaro
{
	public partial class TorlaroServerData : IDisposable
	{
		#region delete log and audit log

		private DataTable AuditLogGetDeleteLogPage(LoggedInUser loggedInUser, Guid resultSetId, Int32 minRow, Int32 pageSize)
		{
			// make sure the id is valid
			if (resultSetId == Guid.Empty)
			{
				throw new ArgumentOutOfRangeException("resultSetId", "Invalid audit log result set ID provided.");
			}

			Int32 maxRow = minRow + pageSize - 1;

			// this is the standard temp table for search results, used by the standard find
			String findResultsTableName = "#tmp_findresults";

			// Get query for find results table
			String findResultsTable = "";
			if (pageSize > 0)
			{
				// Get find results for just this page
				findResultsTable = ServerHelper.GetFindResultsTempTable(findResultsTableName, resultSetId.ToString(), minRow, maxRow);
			}
			else
			{
				// Get find results for all the results
				findResultsTable = ServerHelper.GetFindResultsTempTable(findResultsTableName, resultSetId.ToString(), -1, -1);
			}

			// Query find results table
			StringBuilder sqlQueryString = new StringBuilder();
			sqlQueryString.Append(" SELECT O.objectid, O.name AS [name], O.type, Op.singularname AS [typename], ");
			sqlQueryString.Append(" O.deletedate AS [modificationdate], O.userid, ");
			sqlQueryString.Append(" CASE WHEN DATALENGTH(Oc.name) > 0 THEN Oc.name ELSE Ou.name END AS [UserName] ");			
			sqlQueryString.AppendFormat(" FROM {0} F ", findResultsTableName);
			sqlQueryString.Append(" INNER JOIN DeleteLog O ON O.objectid = F.objectid ");
			sqlQueryString.Append(" INNER JOIN MesaSysObjects Op ON Op.id = O.type ");
			sqlQueryString.Append(" INNER JOIN UserInformation U ON U.userid = O.userid ");
			sqlQueryString.Append(" INNER JOIN Objects Ou ON Ou.objectid = U.userid ");
			sqlQueryString.Append(" LEFT OUTER JOIN Objects Oc ON Oc.objectid = U.contactid ");
			sqlQueryString.Append(" WHERE F.searchid = @resultsetid ");
			if (pageSize > 0)
			{
				sqlQueryString.Append(" AND F.rownbr >= @minRow ");
				sqlQueryString.Append(" AND F.rownbr <= @maxRow ");
			}
			sqlQueryString.Append(" ORDER BY F.rownbr ");

			SqlParameter[] submittedvalues = new SqlParameter[3];
			submittedvalues[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultSetId);
			submittedvalues[1] = MesaDAL.MakeInParam("@minRow", SqlDbType.Int, 0, minRow);
			submittedvalues[2] = MesaDAL.MakeInParam("@maxRow", SqlDbType.Int, 0, maxRow);

			DataSet objectInfo = null;

			// Execute query
			loggedInUser.mesaDAL.RunSqlQuery(findResultsTable + sqlQueryString.ToString(), ref objectInfo, "DeleteLogPage", submittedvalues);

			if (MesaUtilsBase.DSHasTableAndRowCount(objectInfo, "DeleteLogPage"))
			{
				return objectInfo.Tables["DeleteLogPage"];
			}

			return null;
		}

		internal void Get_AuditLogGetDeletedObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid objectId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Get_AuditLogGetDeletedObject.AuditLogGetDeletedObject);

			DataSet ds = AuditLogGetDeletedObject(loggedInUser, objectId);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_AuditLogGetDeletedObject.AuditLogGetDeletedObject, ds);
		}

		private DataSet AuditLogGetDeletedObject(LoggedInUser loggedInUser, Guid objectId)
		{
			if (!loggedInUser.UserIsAdmin)
			{
				throw new Exception("Only administrators can view deleted objects.");
			}

			if (objectId == Guid.Empty)
			{
				throw new ArgumentOutOfRangeException("objectId", "Invalid deleted object ID provided.");
			}

			DataSet ds = null;
			SqlParameter[] paramArray = new SqlParameter[1];
			paramArray[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
			loggedInUser.mesaDAL.RunProc("cb_AuditLog_GetDeletedObject", paramArray, ref ds);

			return ds;
		}
		#endregion

		#region change log

		private void AuditLogAddChange(LoggedInUser loggedInUser, Guid objectId, int objectType, int itemType,
			int childItemType, AuditLogChangeType changeType, object oldValue, object newValue)
		{
			SqlParameter[] paramArray = new SqlParameter[9];
			paramArray[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
			paramArray[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			paramArray[2] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
			paramArray[3] = MesaDAL.MakeInParam("@childitemtype", SqlDbType.Int, 0, childItemType);
			paramArray[4] = MesaDAL.MakeInParam("@modificationtype", SqlDbType.Int, 0, (int)changeType);
			paramArray[5] = MesaDAL.MakeInParam("@oldvalue", SqlDbType.NVarChar, 4000, MesaUtilsBase.ParseString(oldValue));
			paramArray[6] = MesaDAL.MakeInParam("@oldlookupvalue", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
			paramArray[7] = MesaDAL.MakeInParam("@newvalue", SqlDbType.NVarChar, 4000, MesaUtilsBase.ParseString(newValue));
			paramArray[8] = MesaDAL.MakeInParam("@newlookupvalue", SqlDbType.UniqueIdentifier, 0, DBNull.Value);

			loggedInUser.mesaDAL.RunProc("cb_AuditLog_LogChangedField", paramArray);
		}

		internal void Set_AuditLogClearLog(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			DateTime maxDate = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParams_Set_AuditLogClearLog.AuditLogClearDate);
			AuditLogClearLog(loggedInUser, maxDate);
		}

		private void AuditLogClearLog(LoggedInUser loggedInUser, DateTime maxDate)
		{
			if (!loggedInUser.UserIsAdmin)
			{
				throw new SecurityException("Only administrators are authorized to clear the change log.");
			}

			int batchSize = 0;
			SqlParameter[] procParms = new SqlParameter[2];
			procParms[0] = MesaDAL.MakeInParam("@maxDate", SqlDbType.DateTime, 0, DBNull.Value);
			procParms[1] = MesaDAL.MakeInParam("@batchSize", SqlDbType.Int, 0, batchSize);

			if (maxDate > SqlMinimumDate && maxDate != DateTime.MaxValue)
			{
				procParms[0].Value = maxDate;
			}

			MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_AuditLog_ClearLog", procParms));
		}

		#endregion
		
		#region Objects

		private bool CanUpdateObject(LoggedInUser loggedInUser, Guid objectId, int objectType, bool throwException)
		{
			bool exists = false;
			return CanUpdateObject(loggedInUser, objectId, objectType, throwException, out exists);
		}

		private bool CanUpdateObject(LoggedInUser loggedInUser, Guid objectId, int objectType, bool throwException, out bool exists)
		{
			SqlParameter[] procParms = new SqlParameter[3];
			procParms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
			procParms[1] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
			procParms[2] = MesaDAL.MakeOutParam("@exists", SqlDbType.Bit, 0);

			if (objectId != Guid.Empty)
			{
				procParms[0].Value = objectId;
			}

			object returnVal = loggedInUser.mesaDAL.ExecuteScalarProc("cb_Objects_CanUpdateObject", procParms);

			exists = MesaUtilsBase.ParseBoolean(procParms[2].Value);

			bool canUpdate = MesaUtilsBase.ParseBoolean(returnVal);
			
			if (throwException && !canUpdate)
			{
				string objectname = DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, objectType);

				if (exists)
				{
					throw new SecurityException(string.Format("Insufficient rights to edit the specified {0}.", objectname));
				}
				else
				{
					throw new SecurityException(string.Format("Insufficient rights to create a new {0}.", objectname));
				}
			}

			return canUpdate;
		}

		/// <summary>
		/// Used for updates triggered by having multiple objects checked (mass update)
		/// Used to have 2 legs to send universal product value too in case universal time was appiled after.
		/// </summary>
		/// <param name="loggedInUser"></param>
		/// <param name="cbRequest"></param>
		/// <param name="cbResponse"></param>
		internal void Set_SetFieldValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				string objectIds = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParams_Set_SetFieldValues.objectsIds);
				int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SetFieldValues.ObjectType);
				int parentFieldType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SetFieldValues.ParentFieldType);
				int itemType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SetFieldValues.ItemType);
				object value = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Set_SetFieldValues.ProductValue);
				object universalValue = value; //passing in the same value incase some spot doesn't also need the universal value.
				if (cbRequest.Count > (int)RequestResponseParameters.RequestParams_Set_SetFieldValues.UniversalValue)
				{
					universalValue = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParams_Set_SetFieldValues.UniversalValue);
				}

				SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, itemType, value, universalValue, true);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Simple boolean to tell us if we need to validate for name change, because the SQL procedures can not
		/// and person mentioned they would not like the data to just indiscritaminetly update name fields
		/// if person sends in textbox full, and they do not edit lastname field, they would not want the last
		/// to become null to reflect in-sync.
		/// This tells us to compute name field names and values, then set them, instead of just the condition.
		/// </summary>
		/// <param name="loggedInUser"></param>
		/// <param name="objectIds"></param>
		/// <param name="objectType"></param>
		/// <param name="parentFieldType"></param>
		/// <param name="itemType"></param>
		/// <param name="value"></param>
		/// <param name="checkForName"></param>
		private void SetFieldValues(LoggedInUser loggedInUser, string objectIds, int objectType, int parentFieldType, int itemType, 
			object value, object universalValue, bool checkForName)
		{
			if (string.IsNullOrEmpty(objectIds))
			{
				throw new System.ArgumentNullException("objectIds", "No object IDs were provided for setting field values.");
			}
			else if (objectIds.Length > 8000)
			{
				throw new System.ArgumentOutOfRangeException("objectIds", "Too many object IDs were provided for setting field values.");
			}
			else if (objectType <= 0)
			{
				throw new System.ArgumentOutOfRangeException("objectType", "Invalid object type provided.");
			}
			else if (itemType <= 0)
			{
				throw new System.ArgumentOutOfRangeException("itemType", "Invalid item type provided.");
			}

			if (parentFieldType > 0)
			{
				int objectTypeId = DataDictionary.ItemGetLookupType(loggedInUser.mesaDAL, objectType, parentFieldType);
				SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, objectTypeId, itemType, value, universalValue);
			}
			else
			{
				if (checkForName && objectType == MesaEnums.Type.Contact)
				{
					if (itemType == MesaEnums.DataItem.ContactName ||
						itemType == MesaEnums.DataItem.ContactFirstName || itemType == MesaEnums.DataItem.ContactLastName ||
						itemType == MesaEnums.DataItem.ContactMiddleName || itemType == MesaEnums.DataItem.ContactDefaultName)
					{
						string contactName = MesaUtilsBase.ParseString(value);
						SetContactNameFieldValues(loggedInUser, objectIds, itemType, contactName);
						return;
					}
				}

				List<Guid> objectIdList = objectIds.Split(',').Select(Guid.Parse).ToList<Guid>();

				SqlParameter[] procParms = new SqlParameter[4];
				procParms[0] = MesaDAL.MakeInParam("@objectids", new CbSingleGuidTable(objectIdList));
				procParms[1] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
				procParms[2] = MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType);
				procParms[3] = MesaDAL.MakeInParam("@val", SqlDbType.Variant, 0, DBNull.Value);
				if (!MesaUtilsBase.ValueIsEmpty(value))
				{
					NameGuidType lookupValue = value as NameGuidType;
					if (lookupValue != null)
					{
						procParms[3].Value = lookupValue.GuidId;
					}
					// check for universal time stuff here
					else if(DataDictionary.IsDateWithTime(loggedInUser.mesaDAL, objectType, itemType))
					{
						procParms[3].Value = universalValue;
					}
					else
					{
						procParms[3].Value = value;
					}
				}

				loggedInUser.mesaDAL.RunProc("cb_Objects_SetFieldValue", procParms);

				if (objectType == MesaEnums.Type.Activity)
				{
					SaveActivityFieldValue(loggedInUser, objectIds, itemType, value, universalValue);
				}
			}
		}

		private void SetContactNameFieldValues(LoggedInUser loggedInUser, string objectIds, int itemType, string value)
		{
			if (itemType == MesaEnums.DataItem.ContactDefaultName ||
				itemType == MesaEnums.DataItem.ContactName)
			{
				string firstName = string.Empty;
				string middleName = string.Empty;
				string lastName = string.Empty;

				string formattedContactName = MesaUtilsBase.ParseName(value, out firstName, out middleName, out lastName);

				string defaultName = MesaUtilsBase.ParseName(value, false);

				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, MesaEnums.DataItem.ContactFirstName, firstName, string.Empty, false);
				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, MesaEnums.DataItem.ContactMiddleName, middleName, string.Empty, false);
				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, MesaEnums.DataItem.ContactLastName, lastName, string.Empty, false);
				//always set this value and let the sql determine if the value should be used.
				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, MesaEnums.DataItem.ContactDefaultName, defaultName, string.Empty, false);
				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, MesaEnums.DataItem.ContactName, formattedContactName, string.Empty, false);
			}
			else
			{
				SetFieldValues(loggedInUser, objectIds, MesaEnums.Type.Contact, -1, itemType, value, string.Empty, false);
			}
		}

		private void SaveActivityFieldValue(LoggedInUser loggedInUser, string objectIds, int itemType, object value, object universalValue)
		{
			if (!string.IsNullOrEmpty(objectIds))
			{
				string activityColumnName = GetActivityColumn(itemType);

				if (!string.IsNullOrEmpty(activityColumnName))
				{
					bool checkAllDayEvent = false;

					StringBuilder sqlQueryString = new StringBuilder();
					sqlQueryString.AppendFormat(" DECLARE @temp TABLE (id uniqueidentifier) ");
					sqlQueryString.AppendFormat(" INSERT INTO @temp SELECT DISTINCT val FROM dbo.fn_SplitStringGuidWithEditRights(@activityids, ',') ");
					sqlQueryString.AppendFormat(" IF (@@ROWCOUNT > 0) ");
					sqlQueryString.AppendFormat(" BEGIN ");
					sqlQueryString.AppendFormat(" UPDATE A ");
					sqlQueryString.AppendFormat(" SET A.modified = GETUTCDATE(), ");
					sqlQueryString.AppendFormat(" A.{0} =\t", activityColumnName);
					sqlQueryString.AppendFormat(" CASE WHEN @checkAllDay = 1 AND ISNULL(A.alldayevent, 0) = 0 THEN @universalval ");
					sqlQueryString.AppendFormat(" ELSE @val END ");
					sqlQueryString.AppendFormat(" FROM @temp T ");
					sqlQueryString.AppendFormat(" INNER JOIN Activities A ");
					sqlQueryString.AppendFormat(" ON A.objectid = T.id ");

					sqlQueryString.AppendFormat(" IF (@checkAllDay = 1) ");
					sqlQueryString.AppendFormat(" BEGIN ");
					sqlQueryString.AppendFormat(" UPDATE I ");
					sqlQueryString.AppendFormat(" SET I.val = @val ");
					sqlQueryString.AppendFormat(" FROM @temp T ");
					sqlQueryString.AppendFormat(" INNER JOIN Activities A ");
					sqlQueryString.AppendFormat(" ON A.objectid = T.id ");
					sqlQueryString.AppendFormat(" INNER JOIN ObjectItemXRef I ");
					sqlQueryString.AppendFormat(" ON I.objectid = A.objectid ");
					sqlQueryString.AppendFormat(" WHERE A.alldayevent = 1 ");
					sqlQueryString.AppendFormat(" AND I.type = @itemType ");
					sqlQueryString.AppendFormat(" END ");
					sqlQueryString.AppendFormat(" END ");

					List<SqlParameter> submittedValues = new List<SqlParameter>();
					submittedValues.Add(MesaDAL.MakeInParam("@activityids", System.Data.SqlDbType.VarChar, 8000, objectIds));

					object val = DBNull.Value;
					SqlDbType type = SqlDbType.Int;
					DateTime dateVal = DateTime.MinValue;

					switch (itemType)
					{
						case DataItem.Activity.Inactive:
						case DataItem.Activity.AllDayEvent:
							type = SqlDbType.Bit;
							val = MesaUtilsBase.ParseBoolean(value);
							break;

						case DataItem.Activity.Type:
						case DataItem.Activity.Color:
							type = SqlDbType.Int;
							int intVal = MesaUtilsBase.ParseInteger(value, -1);
							if (intVal != -1)
							{
								val = intVal;
							}
							break;

						case DataItem.Activity.StartDate:
						case DataItem.Activity.EndDate:
						case DataItem.Activity.DueDate:
							checkAllDayEvent = true;
							type = SqlDbType.DateTime;

							dateVal = MesaUtilsBase.ParseDate(value);
							if (dateVal != DateTime.MinValue)
							{
								val = dateVal.Date;
							}
							break;

						case DataItem.Activity.CompletedDate:
							type = SqlDbType.DateTime;
							dateVal = MesaUtilsBase.ParseDate(universalValue);
							if (dateVal != DateTime.MinValue)
							{
								val = dateVal;
							}							
							break;

						default:
							return;
					}

					submittedValues.Add(MesaDAL.MakeInParam("@val", type, 0, val));
					submittedValues.Add(MesaDAL.MakeInParam("@universalval", type, 0, universalValue));
					submittedValues.Add(MesaDAL.MakeInParam("@checkAllDay", SqlDbType.Bit, 0, checkAllDayEvent));
					submittedValues.Add(MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType));

					loggedInUser.mesaDAL.RunWork(sqlQueryString.ToString(), submittedValues.ToArray());
				}	
			}
		}

		public static string GetActivityColumn(int itemType)
		{
			switch (itemType)
			{
				case DataItem.Activity.Type:
					return "subtype";

				case DataItem.Activity.StartDate:
					return "startdate";

				case DataItem.Activity.EndDate:
					return "enddate";

				case DataItem.Activity.DueDate:
					return "duedate";

				case DataItem.Activity.Color:
					return "color";

				case DataItem.Activity.AllDayEvent:
					return "alldayevent";

				case DataItem.Activity.CompletedDate:
					return "completiondate";

				case DataItem.Activity.Modified:
					return "modified";

				case DataItem.Activity.Inactive:
					return "inactive";

				default:
					return string.Empty;
			}
		}

		private void SetFieldValues(LoggedInUser loggedInUser, string objectIds, int objectType, int parentFieldType, int fieldObjectType, int itemType, 
			object value, object universalValue)
		{
			#region phone number
			if (fieldObjectType == MesaEnums.Type.Phone && value is PhoneNumber)
			{
				PhoneNumber number = (value as PhoneNumber);

				if (!string.IsNullOrEmpty(number.FormattedPhoneNumber))
				{
					SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, fieldObjectType, DataItem.Phone.FormattedPhoneNumber, number.FormattedPhoneNumber, null);
				}

				if (!string.IsNullOrEmpty(number.CleanPhoneNumber))
				{
					SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, fieldObjectType, DataItem.Phone.CleanPhoneNumber, number.CleanPhoneNumber, null);
				}

				if (!string.IsNullOrEmpty(number.Extension))
				{
					SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, fieldObjectType, DataItem.Phone.Extension, number.Extension, null);
				}

				if (number.MaskId != 0)
				{
					SetFieldValues(loggedInUser, objectIds, objectType, parentFieldType, fieldObjectType, DataItem.Phone.MaskId, number.MaskId, null);
				}
			}
			#endregion
			else
			{
				SchemaItem schemaItem = DataDictionary.ItemGet(loggedInUser.mesaDAL, fieldObjectType, itemType);
				if (schemaItem != null)
				{
					object val = value;

					// lookup it up see if this object has date with time then overrite it.
					if(DataDictionary.IsDateWithTime(loggedInUser.mesaDAL, fieldObjectType, itemType))
					{
						val = universalValue;
					}					

					string primaryColumn = DataDictionary.ObjectGetPrimaryColumn(loggedInUser.mesaDAL, fieldObjectType);

					StringBuilder sb = new StringBuilder();
					sb.AppendFormat(" DECLARE @temp TABLE (id uniqueidentifier) ");
					sb.AppendFormat(" INSERT INTO @temp SELECT val FROM dbo.fn_SplitStringGuidWithEditRights(@objectids, ',') ");

					sb.AppendFormat(" UPDATE T ");
					sb.AppendFormat(" SET T.{0} = @val ", schemaItem.ColumnName);
					sb.AppendFormat(" FROM @temp O ");
					sb.AppendFormat(" INNER JOIN {0} T ", schemaItem.TableName);
					sb.AppendFormat(" ON O.id = T.relatedid ");
					sb.AppendFormat(" WHERE T.itemtype = @itemType ");

					sb.AppendFormat(" INSERT INTO {0} ", schemaItem.TableName);
					sb.AppendFormat(" ({0}, relatedid, itemtype, ", primaryColumn);
					sb.AppendFormat("  created, modified, creatorid, {0}) ", schemaItem.ColumnName);
					sb.AppendFormat(" SELECT NEWID(), O.id, @itemType, ");
					sb.AppendFormat("      GETUTCDATE(), GETUTCDATE(), @userid, @val ");
					sb.AppendFormat(" FROM @temp O ");
					sb.AppendFormat(" WHERE NOT EXISTS ( ");
					sb.AppendFormat(" SELECT T.id ");
					sb.AppendFormat(" FROM {0} T ", schemaItem.TableName);
					sb.AppendFormat(" WHERE T.relatedid = O.id ");
					sb.AppendFormat(" AND T.itemtype = @itemType) ");

					SqlParameter[] sqlValues = new SqlParameter[4];
					sqlValues[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectIds);
					sqlValues[1] = MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, parentFieldType);
					sqlValues[2] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
					sqlValues[3] = MesaDAL.MakeInParam("@val", schemaItem.GetSqlDataType(), schemaItem.ColumnLength, val);

					loggedInUser.mesaDAL.RunWork(sb.ToString(), sqlValues);
				}
			}
		}

		#endregion Objects

		#region Service Broker

		[RequestResponse("get")]
		internal void Get_GetLatestMessages(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			Guid conversationHandle = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParms_Get_GetLatestMessages.Handle);

			bool isComplete;
			List<StatusMessage> statusMessages = GetLatestMessages(loggedInUser, conversationHandle, out isComplete);

			cbResponse.InitRequestParams(2);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetLatestMessages.Messages, statusMessages);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetLatestMessages.IsComplete, isComplete);
		}

		private List<StatusMessage> GetLatestMessages(LoggedInUser loggedInUser, Guid conversationHandle, out bool isComplete)
		{
			isComplete = false;
			if (conversationHandle == Guid.Empty)
			{
				throw new ArgumentException("Invalid conversation handle.");
			}

			List<SqlParameter> submittedValues = new List<SqlParameter>();
			submittedValues.Add(MesaDAL.MakeInParamGuid("@handle", conversationHandle));
			submittedValues.Add(MesaDAL.MakeInParam("@timeout", SqlDbType.Int, 0, 250));

			using (SqlDataReader drMessages = loggedInUser.mesaDAL.RunProcReader("cb_ServiceBroker_CheckMessages", submittedValues.ToArray()))
			{
				if (drMessages != null)
				{
					string messageType = string.Empty;
					List<StatusMessage> messages = new List<StatusMessage>();
					while (drMessages.Read())
					{
						// determine message type
						messageType = MesaUtilsBase.ParseString(drMessages["typename"]);

						if (MesaUtilsBase.StringsAreEqual(messageType, "http://schemas.microsoft.com/SQL/ServiceBroker/EndDialog"))
						{
							isComplete = true;
						}
						else if (MesaUtilsBase.StringsAreEqual(messageType, "CBStatusMessage"))
						{
							// this is a status message
							StatusMessage message = MesaUtilsBase.DeSerialize<StatusMessage>(MesaUtilsBase.ParseString(drMessages["body"]));
							if (message != null)
							{
								messages.Add(message);
							}
						}
					}

					if (messages.Count > 0)
					{
						return messages;
					}
				}
			}

			return null;
		}


		#endregion
		#region Exago

		[RequestResponse("set")]
		internal void Set_SaveExagoConfiguration(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			try
			{
				// get parms
				ExagoDataObjectModel[] dataObjectModel = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Set_SaveExagoConfiguration.DataObjectModel) as ExagoDataObjectModel[];

				SaveExagoConfiguration(loggedInUser, dataObjectModel);

				cbResponse.InitRequestParams(0);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
		}

		private void SaveExagoConfiguration(LoggedInUser loggedInUser, ExagoDataObjectModel[] dataObjectModel)
		{
			string dbName = string.Empty;
			string path = string.Empty;

			var errorMessage = GetConfigFilePath("Data Object settings cannot be saved because there was an error", out dbName, out path);

			if (errorMessage == null)
			{
				try
				{
					SaveExagoDataObjectSettings(loggedInUser, dataObjectModel, dbName, path);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}
		#endregion

		#region Batch Helper

		private CBBatchJobInfo SubmitImportClearBatch(LoggedInUser loggedInUser, List<Guid> importFiles, 
			bool deleteFile)
		{
			// create a batch job
			CBBatchJobImportClear batchJob = cbBatchQueue.GetNewBatchJobImportClear(importFiles, deleteFile);

			// submit the job
			string error = string.Empty;

			if (batchJob == null)
			{
				error = "Unable to create the clear import batch job.";
			}
			else
			{
				error = cbBatchQueue.SubmitBatchJob(loggedInUser, batchJob);
			}

			if (!string.IsNullOrEmpty(error))
			{
				throw new Exception(error);
			}

			// return the job
			return new CBBatchJobInfo(batchJob);
		}
		#endregion

		#region Import Functions

		/// <summary>
		/// Prepare the file for import
		/// </summary>
		/// <param name="loggedInUser"></param>
		/// <param name="cbRequest"></param>
		/// <param name="cbResponse"></param>
		internal void Set_ImportPrepare(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}
		
			Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Set_ImportPrepare.ObjectId));
			MappingObject mapObj = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Set_ImportPrepare.MapObj) as MappingObject;			

			string filename = MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Set_ImportPrepare.FileName));

			if (Guid.Empty == objectId)
			{
				cbResponse.ErrorText = "Invalid object Id specified.  Unable to create a file object.";
			}

			if (mapObj == null)
			{
				cbResponse.ErrorText = "Invalid mapping object. Unable to import file.";
			}

			if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Import))
			{
				cbResponse.ErrorText = "Insufficient rights to import data. Please ask your Torlaro Admin for Import rights.";
			}			

			if (cbResponse.ErrorText.Length > 0)
			{
				return;
			}

			DataTable preparedRows = null;

			Guid impFileId = Import_Prepare(loggedInUser, mapObj, objectId, filename, out preparedRows);

			cbResponse.InitRequestParams(2);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Set_ImportPrepare.PreparedData, preparedRows);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Set_ImportPrepare.ImportFileId, impFileId);
		}

		#endregion
	}
}
