/*
 * Server request handlers that read their arguments from a CBRequest by slot, call stored
 * procedures through the signed-in user's MesaDAL, and write results into CBResponse slots. The
 * handlers cover schema loading, reminders and calendars, forecasts, audit log filtering and
 * paging, e-mail address links, look-ups, registry values, user credential checks and field
 * settings. Most handlers set ErrorText and return when too few parameters arrive, but the audit
 * handlers call CBRequestBase.ValidateRequest instead. Audit paging needs a result set id that an
 * earlier Run_AuditLogFilterLog or Run_AuditLogFilterDeleteLog call returned. Empty Guids and
 * out-of-range dates are usually sent to SQL as DBNull.
 */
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
	/// Request handlers the translator dispatches to: schema load, audit log pages and filters, e-mail
	/// address links, reminders, calendars, forecasts, look-ups, registry values and credentials.
	/// </summary>
	public partial class TorlaroServerData : IDisposable
	{
		#region schema

		/// <summary>
		/// Loads the whole schema (objects, fields, subtypes) into the server's MesaSchema with the
		/// system user's connection. A failed connection is thrown to the caller.
		/// </summary>
		internal void InitLocalSchema()
		{
			// The schema is read with the system user rather than a requesting user, so this can
			// run before any client signs in.
			LoggedInUser systemUser = SystemLoggedInUser;
			if (systemUser == null)
			{
				throw new Exception("Unable to load the schema: the database could not be reached.");
			}

			// If any AddSchemaTable call throws, the assignment below is never reached, and
			// DSMesaSystem keeps whatever it held before.
			DataSet ds = new DataSet("MesaSystem");
			AddSchemaTable(systemUser, "cb_MesaSystem_GetUpdatedObjects", MesaSchema.SYSOBJECTS, ds);
			AddSchemaTable(systemUser, "cb_MesaSystem_GetUpdatedFields", MesaSchema.SYSITEMS, ds);
			AddSchemaTable(systemUser, "cb_MesaSystem_GetUpdatedClasses", MesaSchema.SYSSUBTYPES, ds);

			MesaSchema.Instance.DSMesaSystem = ds;
		}

		/// <summary>
		/// Everything changed since the earliest SQL date is the whole table.
		/// </summary>
		private void AddSchemaTable(LoggedInUser loggedInUser, string procName, string tableName, DataSet schema)
		{
			DataSet ds = null;
			SqlParameter[] sqlParams = new SqlParameter[1];
			// The earliest SQL date is passed as the last retrieval time, so each procedure
			// returns all of its rows.
			sqlParams[0] = MesaDAL.MakeInParam("@lastretrieve", SqlDbType.DateTime, 0, SqlMinimumDate);
			loggedInUser.mesaDAL.RunProc(procName, sqlParams, ref ds, tableName);

			// A missing DataSet or table yields an empty table with the expected name, so the
			// schema always holds all three table names.
			DataTable table = (ds != null && ds.Tables.Contains(tableName)) ? ds.Tables[tableName] : new DataTable(tableName);
			// An ADO.NET DataTable can belong to only one DataSet, so it must be detached from the
			// procedure's set before schema.Tables.Add accepts it.
			if (table.DataSet != null)
			{
				table.DataSet.Tables.Remove(table);
			}
			schema.Tables.Add(table);
		}

		#endregion

		#region time and expense

		/// <summary>
		/// Request: user id, product id, billable object id, entry date. Response: the rate information.
		/// </summary>
		internal void Crm_GetTimeExpenseAddlInfo(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 4)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid userId = cbRequest.GetRequestParamGuid(0);
			Guid productId = cbRequest.GetRequestParamGuid(1);
			Guid billableId = cbRequest.GetRequestParamGuid(2);
			// The entry date is passed on as a string, not parsed as a DateTime.
			string entryDate = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			// An empty user id in slot 0 means the rates are looked up for the signed-in user.
			if (userId == Guid.Empty)
			{
				userId = loggedInUser.UserId;
			}

			// ServerHelper takes the billable id before the product id, the reverse of the request
			// slot order.
			TimeExpenseAdditionalInfo2 info = ServerHelper.GetTimeExpenseAdditionalInfo(loggedInUser.mesaDAL, userId, billableId, productId, entryDate);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, info);
		}

		#endregion

		#region reminders and calendars

		/// <summary>
		/// Request: the time of the last retrieval. Response: the user's reminders changed since then.
		/// </summary>
		internal void Get_ActvitiesRefreshReminders(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			DateTime lastRetrieval = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParms_Get_NotifActvitiesRefreshReminders.LastRetreivalTime);

			SqlParameter[] sqlParams = new SqlParameter[2];
			sqlParams[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			// The time is raised to at least SqlMinimumDate, because a default DateTime (year 1)
			// lies outside SQL datetime's range. A client that has never retrieved therefore gets
			// every reminder.
			sqlParams[1] = MesaDAL.MakeInParam("@lastretrieve", SqlDbType.DateTime, 0, lastRetrieval > SqlMinimumDate ? lastRetrieval : SqlMinimumDate);

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_Activities_RefreshReminders", sqlParams, ref ds, "Reminders");

			cbResponse.InitRequestParams(1);
			// The whole DataSet goes back to the client, not only its Reminders table.
			cbResponse.SetRequestParam(0, ds);
		}

		/// <summary>
		/// Request: the ids of activities. Response: the activities as iCalendar entries (List of ICal);
		/// an activity that cannot be read is left out.
		/// </summary>
		internal void Get_GetICalList(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			List<ICal> icals = new List<ICal>();
			// A slot 0 that is not a List<Guid> is treated as an empty list, which gives an empty
			// response rather than an error.
			foreach (Guid activityId in cbRequest.GetRequestParam(0) as List<Guid> ?? new List<Guid>())
			{
				MesaObject mesaObject = null;
				// MesaObjectGet reports failure through a non-empty returned string; such ids, and
				// ids that produce no object, are skipped silently.
				if (MesaObjectGet(loggedInUser, activityId, ref mesaObject).Length > 0 || mesaObject == null)
				{
					continue;
				}
				MesaActivity activity = new MesaActivity();
				activity.Populate(mesaObject);
				ICal ical = new ICal();
				ical.ActivityId = activityId;
				ical.Subject = activity.Subject;
				ical.AllDayEvent = activity.AllDayEvent;
				ical.StartDate = activity.StartDateTime;
				ical.EndDate = activity.EndDateTime;
				ical.ReminderAbsolute = activity.ReminderDateTime;
				icals.Add(ical);
			}

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, icals);
		}

		/// <summary>
		/// Request: optional owner (user) id. Response: the open opportunities of the forecast.
		/// </summary>
		internal void Get_ForecastGetOpportunities(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// With no request parameters the owner is empty and is sent as DBNull, leaving the
			// owner choice to the procedure.
			Guid ownerId = cbRequest.Count > 0 ? cbRequest.GetRequestParamGuid(0) : Guid.Empty;

			SqlParameter[] sqlParams = new SqlParameter[2];
			sqlParams[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			sqlParams[1] = MesaDAL.MakeInParam("@ownerid", SqlDbType.UniqueIdentifier, 0, ownerId == Guid.Empty ? (object)DBNull.Value : ownerId);

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_Forecast_GetOpportunities", sqlParams, ref ds, "Opportunities");

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, ds);
		}

		#endregion

		#region audit log

		internal void Get_AuditLogGetLogPage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// The slot positions come from RequestParams_Get_AuditLogGetLogPage, and the delete
			// log page handler uses the same ones.
			CBRequestBase.ValidateRequest(cbRequest, RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.InputParmCount);

			Guid resultSetId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_idth_ResultSetID);
			int minRow = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_MinRow);
			int pageSize = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_PageSize);

			DataTable page = AuditLogGetLogPage(loggedInUser, resultSetId, minRow, pageSize);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_AuditLogGetLogPage.ResultsDataTable, page);
		}

		/// <summary>
		/// One page of a change-log result set made by Run_AuditLogFilterLog; a page size of 0 or less
		/// returns every row.
		/// </summary>
		private DataTable AuditLogGetLogPage(LoggedInUser loggedInUser, Guid resultSetId, Int32 minRow, Int32 pageSize)
		{
			if (resultSetId == Guid.Empty)
			{
				throw new ArgumentOutOfRangeException("resultSetId", "Invalid audit log result set ID provided.");
			}

			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultSetId);
			// Rows are inclusive on both ends, so minRow 51 with pageSize 50 asks for rows 51 to
			// 100. Any pageSize of 0 or less sends -1 for both bounds.
			sqlParams[1] = MesaDAL.MakeInParam("@minRow", SqlDbType.Int, 0, pageSize > 0 ? minRow : -1);
			sqlParams[2] = MesaDAL.MakeInParam("@maxRow", SqlDbType.Int, 0, pageSize > 0 ? minRow + pageSize - 1 : -1);

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_AuditLog_GetLogPage", sqlParams, ref ds, "AuditLogPage");

			// When DSHasTableAndRowCount does not accept the set, the client receives null instead
			// of an empty table.
			return MesaUtilsBase.DSHasTableAndRowCount(ds, "AuditLogPage") ? ds.Tables["AuditLogPage"] : null;
		}

		/// <summary>
		/// Same request and response slots as Get_AuditLogGetLogPage, over the delete log.
		/// </summary>
		internal void Get_AuditLogGetDeleteLogPage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Only the helper differs from Get_AuditLogGetLogPage; the request validation and the
			// response slot constants are shared.
			CBRequestBase.ValidateRequest(cbRequest, RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.InputParmCount);

			Guid resultSetId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_idth_ResultSetID);
			int minRow = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_MinRow);
			int pageSize = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_PageSize);

			DataTable page = AuditLogGetDeleteLogPage(loggedInUser, resultSetId, minRow, pageSize);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_AuditLogGetLogPage.ResultsDataTable, page);
		}

		internal void Run_AuditLogFilterLog(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Both filter handlers share AuditLogFilter, which uses the procedure name to choose
			// its authorization rule.
			AuditLogFilter(loggedInUser, cbRequest, ref cbResponse, "cb_AuditLog_FilterLog");
		}

		internal void Run_AuditLogFilterDeleteLog(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			AuditLogFilter(loggedInUser, cbRequest, ref cbResponse, "cb_AuditLog_FilterDeleteLog");
		}

		/// <summary>
		/// Request: audited object id, user id, audited object type, date range, sort criteria.
		/// Response: the id of the result set that the page requests read, and its row count. A
		/// record's own change log needs the read right on the record; the delete log and the change
		/// log of no record only administrators read.
		/// </summary>
		private void AuditLogFilter(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse, string procName)
		{
			CBRequestBase.ValidateRequest(cbRequest, RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.InputParmCount);

			Guid auditedById = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_idth_AuditedById);
			// Only a change-log request for one specific record is checked against record rights.
			// Every other case, including any delete-log request, falls to the administrator
			// check.
			if (procName == "cb_AuditLog_FilterLog" && auditedById != Guid.Empty)
			{
				if (!IsAuthorized(loggedInUser, auditedById, SecurityRights.Read))
				{
					throw new SecurityException("You are not authorized to view this item.");
				}
			}
			else if (!loggedInUser.UserIsAdmin)
			{
				throw new SecurityException("Only administrators are authorized to view the logs.");
			}

			Guid userId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_idth_UserId);
			int auditedByType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_int_AuditedByType);
			DateTime minDate = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MinDate);
			DateTime maxDate = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MaxDate);
			// The client sends its sort criteria as a list; the procedure takes them as a table (column, direction).
			DataTable sortCriteria = new DataTable();
			sortCriteria.Columns.Add("sortcolumn", typeof(string));
			sortCriteria.Columns.Add("sortdirection", typeof(int));
			// A missing sort slot, or one that is not a List<AuditLogSortCriteria>, gives an empty
			// table, which is still sent as the structured parameter.
			foreach (AuditLogSortCriteria sort in cbRequest.GetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_tab_SortCriteria) as List<AuditLogSortCriteria> ?? new List<AuditLogSortCriteria>())
			{
				// The direction enum is stored as its integer value to match the int column.
				sortCriteria.Rows.Add(sort.SortColumn, (int)sort.SortDirection);
			}

			SqlParameter[] sqlParams = new SqlParameter[8];
			sqlParams[0] = MesaDAL.MakeInParam("@auditedbyid", SqlDbType.UniqueIdentifier, 0, auditedById == Guid.Empty ? (object)DBNull.Value : auditedById);
			sqlParams[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId == Guid.Empty ? (object)DBNull.Value : userId);
			sqlParams[2] = MesaDAL.MakeInParam("@auditedbytype", SqlDbType.Int, 0, auditedByType);
			sqlParams[3] = MesaDAL.MakeInParam("@mindate", SqlDbType.DateTime, 0, minDate > SqlMinimumDate ? (object)minDate : DBNull.Value);
			// Both the SQL minimum and DateTime.MaxValue mean that the range has no upper end, so
			// either one becomes DBNull.
			sqlParams[4] = MesaDAL.MakeInParam("@maxdate", SqlDbType.DateTime, 0, (maxDate > SqlMinimumDate && maxDate != DateTime.MaxValue) ? (object)maxDate : DBNull.Value);
			sqlParams[5] = MesaDAL.MakeInParam("@sortcriteria", SqlDbType.Structured, 0, sortCriteria);
			sqlParams[6] = MesaDAL.MakeOutParam("@resultsetid", SqlDbType.UniqueIdentifier, 0);
			sqlParams[7] = MesaDAL.MakeOutParam("@rowcount", SqlDbType.Int, 0);

			// The output parameters are filled only after this call returns, so they are read here
			// and not earlier.
			loggedInUser.mesaDAL.RunProc(procName, sqlParams);

			cbResponse.InitRequestParams(2);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsSetId, MesaUtilsBase.ParseGuid(sqlParams[6].Value));
			// The client uses the result set id in later GetLogPage calls, and can use the row
			// count to work out how many pages there are.
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsRowCount, MesaUtilsBase.ParseInteger(sqlParams[7].Value));
		}

		#endregion

		#region e-mail addresses

		/// <summary>
		/// Request: e-mail id, list of addresses. Response: message (empty when fine), the records
		/// linked to the addresses, whether an address matched more than one record.
		/// </summary>
		internal void Get_EmailAddress_GetLinkedItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid emailId = cbRequest.GetRequestParamGuid(0);
			List<string> emailList = cbRequest.GetRequestParam(1) as List<string>;

			SqlParameter[] sqlParams = new SqlParameter[2];
			// An empty e-mail id is sent as DBNull, so only the addresses drive the lookup.
			sqlParams[0] = MesaDAL.MakeInParam("@emailid", SqlDbType.UniqueIdentifier, 0, emailId == Guid.Empty ? (object)DBNull.Value : emailId);
			sqlParams[1] = MesaDAL.MakeInParam("@emailList", SqlDbType.NVarChar, 4000, JoinEmailList(emailList));

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_EmailAddresses_GetLinkedItems", sqlParams, ref ds, "LinkedItems");

			// The row-count argument 0 is passed to DSHasTableAndRowCount here; any failure of
			// that check sends null as the linked table.
			DataTable linked = MesaUtilsBase.DSHasTableAndRowCount(ds, "LinkedItems", 0) ? ds.Tables["LinkedItems"] : null;
			bool hasDuplicates = false;
			if (linked != null && linked.Columns.Contains("emailaddress"))
			{
				HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (DataRow row in linked.Rows)
				{
					if (!seen.Add(MesaUtilsBase.ParseString(row["emailaddress"])))
					{
						hasDuplicates = true;
						break;
					}
				}
			}

			cbResponse.InitRequestParams(3);
			// This handler always sends an empty message; the slot exists so the response has the
			// same shape as handlers that report problems.
			cbResponse.SetRequestParam(0, string.Empty);
			cbResponse.SetRequestParam(1, linked);
			cbResponse.SetRequestParam(2, hasDuplicates);
		}

		/// <summary>
		/// Request: addresses, linked object types (null for all), include inactive, e-mail ids.
		/// Response: the linked records as LinkedObjects.
		/// </summary>
		internal void Get_EmailAddress_GetAllLinkedItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			List<string> emailList = cbRequest.GetRequestParam(0) as List<string>;
			List<int> linkedTypes = cbRequest.GetRequestParam(1) as List<int>;
			// Slots 2 and 3 are optional. A short request means inactive records are excluded and
			// no e-mail ids are sent.
			bool includeInactive = cbRequest.Count > 2 && cbRequest.GetRequestParamBool(2);
			List<Guid> emailIds = cbRequest.Count > 3 ? cbRequest.GetRequestParam(3) as List<Guid> : null;

			SqlParameter[] sqlParams = new SqlParameter[5];
			sqlParams[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			sqlParams[1] = MesaDAL.MakeInParam("@emailList", SqlDbType.NVarChar, 4000, JoinEmailList(emailList));
			// Lists are sent as comma-separated text, for example types [1, 3] become "1,3". A
			// null list becomes DBNull, which the request summary describes as all types.
			sqlParams[2] = MesaDAL.MakeInParam("@linkedtypes", SqlDbType.VarChar, 4000, linkedTypes == null ? (object)DBNull.Value : string.Join(",", linkedTypes));
			sqlParams[3] = MesaDAL.MakeInParam("@includeinactive", SqlDbType.Bit, 0, includeInactive);
			sqlParams[4] = MesaDAL.MakeInParam("@emailids", SqlDbType.VarChar, 8000, emailIds == null ? (object)DBNull.Value : string.Join(",", emailIds));

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_EmailAddresses_GetAllLinkedItems", sqlParams, ref ds, "LinkedItems");

			List<LinkedObject> linkedObjects = new List<LinkedObject>();
			if (MesaUtilsBase.DSHasTableAndRowCount(ds, "LinkedItems", 0))
			{
				foreach (DataRow row in ds.Tables["LinkedItems"].Rows)
				{
					LinkedObject linkedObject = new LinkedObject();
					linkedObject.ObjectId = MesaUtilsBase.ParseGuid(row["objectid"]);
					linkedObject.ObjectType = MesaUtilsBase.ParseInteger(row["type"]);
					linkedObject.Name = MesaUtilsBase.ParseString(row["name"]);
					// The level and count are copied only when the procedure returns those
					// columns; otherwise they keep LinkedObject's defaults.
					if (row.Table.Columns.Contains("linkedlevel")) linkedObject.LinkedLevel = MesaUtilsBase.ParseInteger(row["linkedlevel"]);
					if (row.Table.Columns.Contains("linkedcount")) linkedObject.LinkedCount = MesaUtilsBase.ParseInteger(row["linkedcount"]);
					linkedObjects.Add(linkedObject);
				}
			}

			cbResponse.InitRequestParams(1);
			// The result is sent as an array, which is empty when no rows came back, never null.
			cbResponse.SetRequestParam(0, linkedObjects.ToArray());
		}

		/// <summary>
		/// Request: the records (contacts, users) whose addresses are wanted, primary addresses only.
		/// Response: the addresses (object id, address, primary).
		/// </summary>
		internal void Get_GetEmailAddresses(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			List<Guid> linkedItems = cbRequest.GetRequestParam(0) as List<Guid>;
			bool primaryOnly = cbRequest.Count > 1 && cbRequest.GetRequestParamBool(1);

			SqlParameter[] sqlParams = new SqlParameter[2];
			// A null id list is sent as an empty string rather than DBNull, unlike the other
			// optional lists in this file.
			sqlParams[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, linkedItems == null ? string.Empty : string.Join(",", linkedItems));
			sqlParams[1] = MesaDAL.MakeInParam("@primaryonly", SqlDbType.Bit, 0, primaryOnly);

			DataSet ds = null;
			loggedInUser.mesaDAL.RunProc("cb_EmailAddresses_GetEmailAddresses", sqlParams, ref ds, "EmailAddresses");

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, MesaUtilsBase.DSHasTableAndRowCount(ds, "EmailAddresses", 0) ? ds.Tables["EmailAddresses"] : null);
		}

		/// <summary>
		/// Request: e-mail id, addresses. Links the filed e-mail to the records of the addresses.
		/// Response: a message, empty when every link was made.
		/// </summary>
		internal void Set_LinkToEmail(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid emailId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			List<string> emailList = cbRequest.GetRequestParam(1) as List<string>;
			// The parameter count is checked first, so a short request gets ErrorText, while a
			// request with an empty e-mail id throws.
			if (emailId == Guid.Empty)
			{
				throw new ArgumentOutOfRangeException("emailId", "No e-mail was provided for linking.");
			}

			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			sqlParams[1] = MesaDAL.MakeInParam("@emailid", SqlDbType.UniqueIdentifier, 0, emailId);
			sqlParams[2] = MesaDAL.MakeInParam("@emailList", SqlDbType.NVarChar, 4000, JoinEmailList(emailList));

			// The procedure's scalar result becomes the message, which ParseString turns into a
			// string.
			string message = MesaUtilsBase.ParseString(loggedInUser.mesaDAL.ExecuteScalarProc("cb_EmailAddresses_LinkToEmail", sqlParams));

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, message);
		}

		/// <summary>
		/// Non-empty addresses separated by semicolons, as cb_EmailAddresses_AddressExists takes them.
		/// </summary>
		private static string JoinEmailList(List<string> emailList)
		{
			StringBuilder sb = new StringBuilder();
			if (emailList != null)
			{
				// Empty and null entries are dropped, but whitespace-only entries are kept. For
				// example, ["a@x", "", null, "b@y"] gives "a@x;b@y", and a null list gives "".
				foreach (string email in emailList)
				{
					if (!string.IsNullOrEmpty(email))
					{
						if (sb.Length > 0)
						{
							sb.Append(";");
						}
						sb.Append(email);
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Response: the largest e-mail (bytes) the server accepts, from the server configuration.
		/// </summary>
		internal void Get_GetEmailSizeLimit(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// No request parameters are read; the limit comes from the current server
			// configuration on each call.
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, serverConfigurationConfig.Config.MaxEmailSize);
		}

		#endregion

		#region look-ups, registry, credentials, fields

		/// <summary>
		/// Request: object id, lookup item type. Response: the looked-up record (NameGuidType) or null.
		/// </summary>
		internal void Get_GetLookupValue(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid objectId = cbRequest.GetRequestParamGuid(0);
			int itemType = cbRequest.GetRequestParamInt(1);

			NameGuidType value = ServerHelper.GetLookupValue(loggedInUser.mesaDAL, objectId, itemType);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, value);
		}

		/// <summary>
		/// Request: key, subkey, optional user id (empty: the signed-in user). Response: the value.
		/// </summary>
		internal void Get_ServerRegistryKeyValue(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			string key = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			string subkey = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			Guid userId = cbRequest.Count > 2 ? MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2)) : Guid.Empty;
			// An empty or missing user id in slot 2 reads the value stored for the signed-in user.
			if (userId == Guid.Empty)
			{
				userId = loggedInUser.UserId;
			}

			string value = ServerHelper.GetServerRegistryKeyValue(loggedInUser.mesaDAL, userId, key, subkey);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, value);
		}

		/// <summary>
		/// Request: user id, user name. Response: whether the user can be made active with that name
		/// (UserCredentialsValidation): another user of the name, a missing e-mail or password, or a
		/// licensed user count the activation would exceed.
		/// </summary>
		internal void Get_ValidateUserCredentials(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string userName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, ValidateUserCredentials(loggedInUser, userId, userName));
		}

		private UserCredentialsValidation ValidateUserCredentials(LoggedInUser loggedInUser, Guid userId, string userName)
		{
			// Input is checked before any database call, so an empty id or name costs no queries.
			if (userId == Guid.Empty || string.IsNullOrEmpty(userName))
			{
				return UserCredentialsValidation.UserInvalid;
			}

			DataSet users = new DataSet();
			// A non-empty error string from UsersGetUser is raised as an exception rather than
			// mapped to a validation result.
			string error = UsersGetUser(loggedInUser, Guid.Empty, true, ref users);
			if (error.Length > 0)
			{
				throw new Exception(error);
			}
			User target = null;
			if (users.Tables.Count > 0)
			{
				// The checks run in a fixed order: a duplicate name, then a missing target,
				// e-mail, password, and finally the licence. Because of that order, a name clash
				// is returned even if the target row has not been reached yet in the loop.
				foreach (DataRow row in users.Tables[0].Rows)
				{
					User user = new User(row);
					// The target row is found by comparing its RoleId with the requested user id;
					// any other row with the same name, ignoring case, counts as a duplicate.
					if (user.RoleId == userId)
					{
						target = user;
					}
					else if (string.Equals(user.UserName, userName, StringComparison.OrdinalIgnoreCase))
					{
						return user.Inactive ? UserCredentialsValidation.DuplicatesInactive : UserCredentialsValidation.DuplicatesActive;
					}
				}
			}
			if (target == null)
			{
				return UserCredentialsValidation.UserInvalid;
			}

			if (string.IsNullOrEmpty(ServerHelper.GetServerRegistryKeyValue(loggedInUser.mesaDAL, userId, "UserSettings", "Email")))
			{
				return UserCredentialsValidation.EmailEmpty;
			}

			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, userId);
			// An empty encrypted password is passed, so a true @ret means the stored password is
			// empty.
			sqlParams[1] = MesaDAL.MakeInParam("@encryptedpwd", SqlDbType.VarChar, 255, string.Empty);
			sqlParams[2] = MesaDAL.MakeOutParam("@ret", SqlDbType.Int, 0);
			loggedInUser.mesaDAL.RunProc("cb_Utils_IsUserPassword", sqlParams);
			if (MesaUtilsBase.ParseBoolean(sqlParams[2].Value, false))
			{
				return UserCredentialsValidation.PasswordEmpty;
			}

			// Activating an inactive user adds one to the active users; the licence allows up to its maximum.
			int activeUsers = GetCurrentActiveUsers() + (target.Inactive ? 1 : 0);
			if (serverConfigurationConfig.GetMaximumNamedUser() < activeUsers)
			{
				return UserCredentialsValidation.OverMaxCount;
			}
			return UserCredentialsValidation.Valid;
		}

		/// <summary>
		/// Request: object type, field (item type), auto-populate on or off. Response: none.
		/// </summary>
		internal void Set_FieldAutoPopulate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 3)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			// The parameter count is checked before the administrator check, so a short request
			// from a non-administrator gets ErrorText instead of a SecurityException.
			if (!loggedInUser.UserIsAdmin)
			{
				throw new SecurityException("Only administrators are authorized to change fields.");
			}

			int objectType = cbRequest.GetRequestParamInt(0);
			int itemType = cbRequest.GetRequestParamInt(1);
			bool autoPopulate = cbRequest.GetRequestParamBool(2);

			SqlParameter[] sqlParams = new SqlParameter[3];
			sqlParams[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			sqlParams[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
			sqlParams[2] = MesaDAL.MakeInParam("@autopopulate", SqlDbType.Bit, 0, autoPopulate);

			// Nothing is written into the response on success, and the schema cached by
			// InitLocalSchema is not reloaded here.
			loggedInUser.mesaDAL.RunProc("cb_MesaSystem_SetFieldAutoPopulate", sqlParams);
		}

		#endregion
	}
}
