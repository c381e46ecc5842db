/*
 * Request handlers that run reporting and tabular-view stored procedures for a logged-in user
 * through that user's mesaDAL. Each Set_/Get_ handler rejects a request with too few parameters,
 * parses its positional parameters, and calls a private helper. The helper builds a SqlParameter
 * array, runs one procedure, and returns an empty string on success or the exception message on
 * failure. That string becomes the response ErrorText, and a handler adds response parameters only
 * when it is empty. The GUID returned by the activities-criteria handler is the identifier that
 * the filter, sort, delete, pack and search handlers take as their first parameter. The
 * related-recordset handler asks the database which object types relate to an object, then builds
 * and initializes one VirtualRecordset per type into a composite.
 */
#region ***  Using ***
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Linq;

using Mesa;
using MesaUtilities;
using MesaSystem;
using ServerConfig = MesaUtilities.ServerConfig;
#endregion

namespace Torlaro
{
	using GartaTec;

	public partial class TorlaroServerData: IDisposable
	{

		#region TabServerData methods

		#region	cb_Reporting_GetLinkedActivities
		private string ReportFindLinkedActivities(LoggedInUser loggedInUser, bool findInactive, bool findCompleted, string subTypeFilter, string priorityFilter,
			DateTime startDate, DateTime endDate, Guid parentId, bool fromLinked, out Guid resultsID)
		{
			string s1=string.Empty;
			// Assigned before the try, so an exception leaves the out value as Guid.Empty.
			resultsID = Guid.Empty;
			try {
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[10];
				parms[0]=MesaDAL.MakeInParam("@userid",            System.Data.SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				parms[1]=MesaDAL.MakeInParam("@parentId",          System.Data.SqlDbType.UniqueIdentifier, 0, parentId);
				parms[2]=MesaDAL.MakeInParam("@fromLinked",        System.Data.SqlDbType.Bit,              0, fromLinked);
				parms[3]=MesaDAL.MakeInParam("@findinactive",      System.Data.SqlDbType.Bit,              0, findInactive);
				parms[4]=MesaDAL.MakeInParam("@findcompleted",     System.Data.SqlDbType.Bit,              0, findCompleted);
				// The filter and date parameters start as DBNull and are replaced below only when
				// the caller supplied a usable value.
				parms[5]=MesaDAL.MakeInParam("@subtypefilter",     System.Data.SqlDbType.VarChar,        8000, System.DBNull.Value);
				parms[6]=MesaDAL.MakeInParam("@priorityfilter",    System.Data.SqlDbType.VarChar,        8000, System.DBNull.Value);
				// The caller's startDate is sent as @minEndDate and its endDate as @maxStartDate,
				// matching the handler's description of parameters 5 and 6.
				parms[7]=MesaDAL.MakeInParam("@minEndDate",        System.Data.SqlDbType.DateTime,         0, System.DBNull.Value);
				parms[8]=MesaDAL.MakeInParam("@maxStartDate",      System.Data.SqlDbType.DateTime,         0, System.DBNull.Value);
				// In/out parameter sent as Guid.Empty; the procedure's value is read back after
				// RunProc.
				parms[9]=MesaDAL.MakeInOutParam("@resultsid",      System.Data.SqlDbType.UniqueIdentifier,  0, resultsID);

				// A null or empty filter string leaves the parameter NULL rather than sending an
				// empty string.
				if (!string.IsNullOrEmpty(subTypeFilter))
					parms[5].Value = subTypeFilter;
				if (!string.IsNullOrEmpty(priorityFilter))
					parms[6].Value = priorityFilter;
				// Dates at or before 1900-01-01 mean no lower bound; DateTime.MinValue, for
				// example, leaves @minEndDate NULL.
				if (startDate > new DateTime(1900, 1, 1))
					parms[7].Value = startDate;
				// Only dates before midnight 9999-12-31 are sent; DateTime.MaxValue (9999-12-31
				// 23:59:59) is not less than that, so @maxStartDate stays NULL.
				if (endDate < new DateTime(9999, 12, 31))
					parms[8].Value = endDate;

				loggedInUser.mesaDAL.RunProc("cb_Reporting_GetLinkedActivities", parms);
				// Read only after RunProc returns, because the output value is filled in by the
				// procedure.
				resultsID = MesaUtilsBase.ParseGuid(parms[9].Value);
			}
			catch (Exception ex)
			{
				// The exception is logged and its message returned rather than rethrown, so the
				// handler reports it as ErrorText.
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 9 parms
		/// 0: Boolean object - value is true to include inactive objects, false to not include them
		/// 1: Boolean object - value is true to include completed objects, false to not include them
		/// 2: string object - demarcated list of linked objects to find
		/// 3: string object - specifies the list of subtypes to match
		/// 4: string object - specifies the list of priorities to match
		/// 5: DateTime object - specifies a minimum end date for activities to find
		/// 6: DateTime object - specifies a maximum start date for activities to find
		/// 7: GUID - specifies the parentid to search linked activities
		/// 8: Boolean object - true indicates processing for report (always from activities), false indicates processing for queries (from linked or activities)
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parm
		/// 0: GUID - results async operation identifier
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportRunActivitiesCriteria(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// With fewer than nine parameters only the error text is set and nothing else is
			// parsed or run.
			if (cbRequest.Count < 9)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}

			// Parms
			bool findInactive=MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(0), true);

			// findInactive and findCompleted pass true as the second ParseBoolean argument, while
			// fromLinked below passes false.
			bool findCompleted=MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1), true);

			// Used only when no parent ID is given; the linked-activity branch ignores it.
			string linkedObjectList = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

			string subTypeFilter=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			string priorityFilter=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(4));

			// Left as parsed; the linked-activity helper treats dates at or before 1900-01-01, or
			// not before 9999-12-31, as open bounds.
			DateTime startDate=MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(5));
			DateTime endDate=MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(6));

			// An empty GUID here selects the criteria search instead of the linked-activity
			// search.
			Guid parentId=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(7));

			// Passed only to the linked-activity search.
			bool fromLinked = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(8), false);

			Guid resultsID=System.Guid.Empty;
			try
			{
				// A non-empty parent searches activities linked to that parent; otherwise the
				// search runs on the linked-object list and filters.
				if (parentId != Guid.Empty)
					cbResponse.ErrorText = ReportFindLinkedActivities(loggedInUser, findInactive, findCompleted, subTypeFilter, priorityFilter, startDate, endDate, parentId, fromLinked, out resultsID);
				else
					cbResponse.ErrorText = ReportRunActivitiesCriteria(loggedInUser, findInactive, findCompleted, linkedObjectList, subTypeFilter, priorityFilter,
									startDate, endDate, out resultsID);
				// Both helpers return string.Empty on success, so Length is safe here and zero
				// means the results ID is valid.
				if (cbResponse.ErrorText.Length == 0)
				{
					// The response carries exactly one parameter: the results identifier for later
					// calls on the same result set.
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, resultsID);
				}
			}
			catch (Exception ex)
				{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_PostGetActivitiesFilter
		/// <summary>
		/// Runs cb_Reporting_PostGetActivitiesFilter against an existing result set. The four date
		/// strings are passed unchanged as VarChar(50), with no parsing or format check here.
		/// Returns empty on success or the exception message.
		/// </summary>
		private string ReportPostGetActivitiesFilter(LoggedInUser loggedInUser, Guid resultsID,
			string allDayStartDate, string allDayEndDate, string UTCStartDate, string UTCEndDate)
		{
			string s1=string.Empty;
			try
			{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[5];
				parms[0]=MesaDAL.MakeInParam("@resultsID",              System.Data.SqlDbType.UniqueIdentifier,   0, resultsID);
				parms[1]=MesaDAL.MakeInParam("@alldaystartdate",        System.Data.SqlDbType.VarChar,           50, allDayStartDate);
				parms[2]=MesaDAL.MakeInParam("@alldayenddate",          System.Data.SqlDbType.VarChar,           50, allDayEndDate);
				parms[3]=MesaDAL.MakeInParam("@utcstartdate",           System.Data.SqlDbType.VarChar,           50, UTCStartDate);
				parms[4]=MesaDAL.MakeInParam("@utcenddate",             System.Data.SqlDbType.VarChar,           50, UTCEndDate);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_PostGetActivitiesFilter", parms);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 5 parms
		/// 0: GUID - results async operation identifier
		/// 1: string - all day start date formatted as "MM/dd/yyyy"
		/// 2: string - all day end date formatted as "MM/dd/yyyy"
		/// 3: string - UTC start date formatted as "MM/dd/yyyy h:mm:ss tt"
		/// 4: string - UTC end date formatted as "MM/dd/yyyy h:mm:ss tt"
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parms
		/// 0: GUID - results async operation identifier
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportPostGetActivitiesFilter(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// All five parameters are required: the results ID and the four date strings.
			if (cbRequest.Count < 5)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			// Parsed once and echoed back unchanged in the response on success.
			Guid resultsID=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string allDayStartDate=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			string allDayEndDate=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
			string UTCStartDate=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			string UTCEndDate=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(4));
			try
			{
				// No date validation happens in the handler; the strings arrive at the procedure
				// exactly as the client sent them.
				cbResponse.ErrorText=ReportPostGetActivitiesFilter(loggedInUser, resultsID, allDayStartDate, allDayEndDate, UTCStartDate, UTCEndDate);

				// Echoing the same results ID lets the caller pass it straight to the sort,
				// delete, pack or search calls.
				if (cbResponse.ErrorText.Length == 0)
				{
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, resultsID);
				}
			}
			catch (Exception ex)
				{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_SaveDesignerConfig
		/// <summary>
		/// Stores the designer settings XML for the current user through
		/// cb_Reporting_SaveDesignerConfig, with the parameter declared as VarChar(8000). Returns
		/// empty on success or the exception message.
		/// </summary>
		private string SaveReportDesignerConfig(LoggedInUser loggedInUser, string xmlConfig)
		{
			string s1=string.Empty;
			try
			{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[2];
				parms[0]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0, loggedInUser.UserId);
				parms[1]=MesaDAL.MakeInParam("@xml",                System.Data.SqlDbType.VarChar,         8000, xmlConfig);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_SaveDesignerConfig", parms);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 1 parms
		/// 0: string - serialized xml string of report designer settings to save
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: null
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_SaveReportDesignerConfig(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Only the XML string is required.
			if (cbRequest.Count < 1)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			// The RunReports check comes before any parsing or database write, so a user without
			// that right gets the fixed message and nothing is saved.
			if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.RunReports))
			{
				cbResponse.ErrorText="You do not have rights to run reports";
				return;
			}

			string xmlConfig=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
			try
			{
				// There are no response parameters; success is an empty ErrorText.
				cbResponse.ErrorText=SaveReportDesignerConfig(loggedInUser, xmlConfig);
			}
			catch (Exception ex)
				{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_UpdateReportInfo
		/// <summary>
		/// Updates a report's name, section, description and public/protected flags through
		/// cb_Reporting_UpdateReportInfo. Name, section and description are NVarChar with sizes
		/// 150, 64 and 250. The current user's ID is sent with them. Returns empty on success or
		/// the exception message.
		/// </summary>
		private string UpdateReportInfo(LoggedInUser loggedInUser, int reportId, string reportName, string section, string description, bool bPublic, bool bProtected)
		{
			string s1=string.Empty;
			try	{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[7];
				parms[0]=MesaDAL.MakeInParam("@reportid",           System.Data.SqlDbType.Int,       0,   reportId);
				parms[1]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0,   loggedInUser.UserId);
				parms[2]=MesaDAL.MakeInParam("@name",               System.Data.SqlDbType.NVarChar,        150,   reportName);
				parms[3]=MesaDAL.MakeInParam("@section",            System.Data.SqlDbType.NVarChar,         64,   section);
				parms[4]=MesaDAL.MakeInParam("@description",        System.Data.SqlDbType.NVarChar,        250,   description);
				parms[5]=MesaDAL.MakeInParam("@public",             System.Data.SqlDbType.Bit,       0,   bPublic);
				parms[6]=MesaDAL.MakeInParam("@protected",          System.Data.SqlDbType.Bit,       0,   bProtected);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_UpdateReportInfo", parms);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 6 parms
		/// 0: int - report identifier
		/// 1: string - new report name
		/// 2: string - section identifier
		/// 3: string - new report description
		/// 4: bool - specifies the report is public or not
		/// 5: bool - specifies the report is protected or not
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: null
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_UpdateReportInfo(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Six parameters are required: ID, name, section, description, public and protected.
			if (cbRequest.Count < 6)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			// Same RunReports gate as the designer save; it is checked before the report ID or any
			// text is read.
			if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.RunReports))
			{
				cbResponse.ErrorText="You do not have rights to run reports";
				return;
			}

			// -1 is the fallback passed to ParseInteger, so a missing or non-numeric ID reaches
			// the procedure as -1.
			int reportId=MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0),-1);
			string reportName=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			string section=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
			string description=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			// Unlike the criteria handler, these calls pass no fallback argument to ParseBoolean.
			bool bPublic=MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(4));
			bool bProtected=MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(5));
			try
			{
				// There are no response parameters on success.
				cbResponse.ErrorText=UpdateReportInfo(loggedInUser, reportId, reportName, section, description, bPublic, bProtected);
			}
			catch (Exception ex)
				{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_SortResults
		/// <summary>
		/// Sorts a stored result set through cb_Reporting_SortResults. The sort fields and
		/// directions are pipe-delimited strings passed through unchanged. For example, "name|date"
		/// with "ASC|DESC" pairs each field with the direction in the same position. Returns empty
		/// on success or the exception message.
		/// </summary>
		private string ReportingSortResults(LoggedInUser loggedInUser, Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs)
		{
			string s1=string.Empty;
			try
			{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[5];
				parms[0]=MesaDAL.MakeInParam("@recordsetid",        System.Data.SqlDbType.UniqueIdentifier,   0, recordsetID);
				parms[1]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0, loggedInUser.UserId);
				parms[2]=MesaDAL.MakeInParam("@objecttype",         System.Data.SqlDbType.Int,               0, objectType);
				parms[3]=MesaDAL.MakeInParam("@sortby",             System.Data.SqlDbType.VarChar,         250, sortByArgs);
				parms[4]=MesaDAL.MakeInParam("@ascdsc",             System.Data.SqlDbType.VarChar,          50, sortOrderArgs);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_SortResults", parms);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 4 parms
		/// 0: GUID - results async operation identifier
		/// 1: int - matches the RetrievalObjectType enumeration
		/// 2: string - outer name of the sort field, multiple fields are demarcated by '|' characters
		/// 3: string - outer value 'ASC' or 'DESC' to modify the sort order, multiple settings are demarcated by '|' characters
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: null
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportingSortResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Four parameters are required: results ID, object type, sort fields and sort
			// directions.
			if (cbRequest.Count < 4)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			Guid recordsetID=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			// objectType uses -1 as the ParseInteger fallback, matching the convention used for
			// report IDs.
			int objectType=MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1),-1);
			string sortByArgs=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
			string sortOrderArgs=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
			try
			{
				// Only ErrorText is set; the sorted order stays in the database under the same
				// results ID.
				cbResponse.ErrorText=ReportingSortResults(loggedInUser, recordsetID, objectType, sortByArgs, sortOrderArgs);
			}
			catch (Exception ex)
				{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_DeleteFromResults
		private string ReportingDeleteFromResults(LoggedInUser loggedInUser, Guid recordsetID, string removeList, out bool found)
		{
			string s1=string.Empty;
			// Set before the try, so an exception leaves found false.
			found=false;
			try	{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[4];
				parms[0]=MesaDAL.MakeInParam("@recordsetid",        System.Data.SqlDbType.UniqueIdentifier,   0, recordsetID);
				parms[1]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0, loggedInUser.UserId);
				parms[2]=MesaDAL.MakeInParam("@removelist",         System.Data.SqlDbType.VarChar,        8000, removeList);
				parms[3]=MesaDAL.MakeOutParam("@found",             System.Data.SqlDbType.Bit,              0);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_DeleteFromResults", parms);
				// @found is an output-only bit, read through the ParseBoolean extension after the
				// procedure has run.
				found=parms[3].Value.ParseBoolean();
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 2 parms
		/// 0: GUID - results async operation identifier
		/// 1: string - comma separated list of search list index position entries to remove from the search list, e.g., "1,3,7"
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parms
		/// 0: Boolean - true if one or more records were successfully deleted
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportingDeleteFromResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 2)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			Guid recordsetID=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string removeList=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			try
			{
				cbResponse.ErrorText=ReportingDeleteFromResults(loggedInUser, recordsetID, removeList, out bool found);
				// Compared with string.Empty, which matches the Length == 0 checks elsewhere
				// because the helper never returns null.
				if (cbResponse.ErrorText == string.Empty)
				{
					cbResponse.InitRequestParams(1);
					// The response's single parameter tells the caller whether any entry was
					// removed.
					cbResponse.SetRequestParam(0, found);
				}
			}
			catch (Exception ex)
			{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_PackResults
		private string ReportingPackResults(LoggedInUser loggedInUser, Guid recordsetID, out bool modified)
		{
			string s1=string.Empty;
			// Set before the try, so a failed call reports modified as false.
			modified=false;
			try
			{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];
				parms[0]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0, loggedInUser.UserId);
				// The same results identifier the other calls send as @recordsetid is named
				// @searchid by this procedure.
				parms[1]=MesaDAL.MakeInParam("@searchid",           System.Data.SqlDbType.UniqueIdentifier,   0, recordsetID);
				parms[2]=MesaDAL.MakeOutParam("@modified",          System.Data.SqlDbType.Bit,              0);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_PackResults", parms);
				// Read after RunProc, because @modified is output-only.
				modified=parms[2].Value.ParseBoolean();
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 1 parms
		/// 0: GUID - results async operation identifier
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parms
		/// 0: Boolean - true if one or more records were successfully compacted
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportingPackResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Only the results identifier is required.
			if (cbRequest.Count < 1)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			Guid recordsetID=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			try
			{
				cbResponse.ErrorText=ReportingPackResults(loggedInUser, recordsetID, out bool modified);
				if (cbResponse.ErrorText == string.Empty)
				{
					cbResponse.InitRequestParams(1);
					// Returned only when the procedure ran without an exception.
					cbResponse.SetRequestParam(0, modified);
				}
			}
			catch (Exception ex)
			{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	cb_Reporting_SearchResults
		private string ReportingSearchResults(LoggedInUser loggedInUser, Guid recordsetID, string csvGuids, out bool found)
		{
			string s1=string.Empty;
			// Defaults to false so a failing call reports nothing found.
			found=false;
			try
			{
				System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[4];
				parms[0]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,   0, loggedInUser.UserId);
				parms[1]=MesaDAL.MakeInParam("@searchid",           System.Data.SqlDbType.UniqueIdentifier,   0, recordsetID);
				parms[2]=MesaDAL.MakeInParam("@csvGUIDs",           System.Data.SqlDbType.VarChar,          0, csvGuids);
				parms[3]=MesaDAL.MakeOutParam("@found",             System.Data.SqlDbType.Bit,              0);

				loggedInUser.mesaDAL.RunProc("cb_Reporting_SearchResults", parms);
				// The procedure's output bit becomes the out value.
				found=parms[3].Value.ParseBoolean();
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		/// <summary>
		/// requestArgs body: null
		/// requestParms: 2 parms
		/// 0: GUID - results async operation identifier
		/// 1: string - comma separated list of object IDs to search for
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parms
		/// 0: Boolean - true if one or more records were found
		/// </summary>
		[RequestResponseAttribute("set")]
		internal void Set_ReportingSearchResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Requires the results ID and the comma-separated object ID list.
			if (cbRequest.Count < 2)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			Guid recordsetID=MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
			string csvGuids=MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
			try
			{
				cbResponse.ErrorText=ReportingSearchResults(loggedInUser, recordsetID, csvGuids, out bool found);
				if (cbResponse.ErrorText == string.Empty)
				{
					cbResponse.InitRequestParams(1);
					// The response's single parameter tells the caller whether any listed ID was
					// found.
					cbResponse.SetRequestParam(0, found);
				}
			}
			catch (Exception ex)
			{CustomExceptionHandler.HandleException(ex, true);}
		}

		#endregion

		#region	TabularViewGetRelatedTypes
		/// <summary>
		/// Asks cb_TabularView_GetRelatedTypes which object types relate to objectid. The result is
		/// a string of up to 250 characters that GetRelatedRecordset splits on commas. Returns
		/// empty on success or the exception message.
		/// </summary>
		private string TabularViewGetRelatedTypes(LoggedInUser loggedInUser, Guid objectid, out string relatedTypes)
		{
			string s1=string.Empty;
			// Starts empty so a failed call yields no related types rather than an unassigned
			// value.
			relatedTypes=string.Empty;
			try
			{
				SqlParameter[] parms = new SqlParameter[2];
				parms[0]=MesaDAL.MakeInParam("@objectid",                 System.Data.SqlDbType.UniqueIdentifier, 0, objectid);
				parms[1]=MesaDAL.MakeOutParam("@relatedtypes",            System.Data.SqlDbType.VarChar,          250);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_GetRelatedTypes", parms);
				// The as cast yields null if the output is DBNull; GetRelatedRecordset treats null
				// and empty alike.
				relatedTypes = parms[1].Value as string;
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}

		#endregion

		/// <summary>
		/// Loads the field list for an object type. It returns false when the data view call
		/// reports an error, the view returns no tables, or building a field from its rows fails.
		/// </summary>
		private bool LoadFields(LoggedInUser loggedInUser, int objecttype, List<ReportField> fields)
		{
			// The caller's list is cleared first, so on any false return it holds only what was
			// added before the failure.
			fields.Clear();
			System.Data.DataSet dataSet=new System.Data.DataSet();
			// A non-empty string from GetDataView is an error message; the dataset is then
			// ignored.
			if (GetDataView(loggedInUser, objecttype, ref dataSet) != string.Empty)
				return false;
			if (dataSet.Tables.Count < 1)
				return false;
			try
			{
				// Only the first table is read; each row becomes one field.
				foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
				{
					ReportField reportField = new ReportField(new FindObject.Field(row));
					fields.Add(reportField);
				}
			}
			catch (Exception ex)
			{
				// A row that cannot be turned into a field stops the load and returns false,
				// leaving earlier fields in the list.
				CustomExceptionHandler.HandleException(ex);
				return  false;
			}

			// The list is sorted by ReportField's own comparison before true is returned.
			fields.Sort();
			return true;
		}

		/// <summary>
		/// Builds a VirtualRecordset of one object type related to relatedToObjID under
		/// parentChain. It covers the full date range and all active states, with no row limit, and
		/// uses the fields from LoadFields. Returns null if initialization throws.
		/// </summary>
		private VirtualRecordset CreateRelatedRecordset(LoggedInUser loggedInUser, string parentChain, Guid relatedToObjID, int objecttype)
		{
			DateTime startDate= new DateTime();
			DateTime endDate=new DateTime();
			// DateRange.All fills both dates so the recordset applies no date limit.
			MesaUtils.GetDateRange(ref startDate, ref endDate, DateRange.All);
			List<ReportField> fields = new  List<ReportField>();
			// The bool result is not checked; a failed load passes on whatever the list holds.
			LoadFields(loggedInUser, objecttype, fields);
			VirtualRecordset vrecordset = null;

			vrecordset = new VirtualRecordset(
				new ServerRetrieverDataAccess(loggedInUser),
						objecttype,
						fields,
						 -1,  // no max recs returned
						null,
						Guid.Empty,
						Guid.Empty,
						relatedToObjID,
						parentChain,
						String.Empty,
						Guid.Empty,
						Guid.Empty,
						startDate,
						endDate,
						ActiveObjects.All,
						string.Empty,
						String.Empty);

			// The page cache type must be set before Initialize, which runs next.
			vrecordset.DataPageCacheType=typeof(ReportDataPageCache);
			try{
				// Initialization errors are logged and turned into a null result instead of
				// propagating.
				vrecordset.Initialize();
			}
			catch (Exception ex){
				CustomExceptionHandler.HandleException(ex);
				return null;}
			return vrecordset;
		}

		/// <summary>
		/// Splits relatedList on commas and appends one related recordset per entry to the
		/// composite, in list order. Each entry is parsed as an object type with -1 as the
		/// fallback. For example, "3,7" appends a type-3 recordset and then a type-7 one. Both
		/// exits return string.Empty.
		/// </summary>
		private string GetRelatedRecordset(LoggedInUser loggedInUser,  string parentChain, Guid objectID, string relatedList, ref CompositeLinkedRecordset composite)
		{
			// A null or empty list adds nothing and counts as success.
			if (string.IsNullOrEmpty(relatedList))
				return string.Empty;
			string[] relatedObjs = relatedList.Split(new char[]{','});
			foreach (string obj in relatedObjs)
			{
				VirtualRecordset vrecordset = CreateRelatedRecordset(loggedInUser, parentChain, objectID, MesaUtilsBase.ParseInteger(obj, -1));
				composite.Append(vrecordset);
			}
			return string.Empty;
		}


		/// <summary>
		/// requestArgs body: null
		/// requestParms: 2 parms
		/// 0: string - parentchain
		/// 1: Guid - object ID
		/// responseText: confirmation of success or brief error
		/// responseArgs body: null
		/// responseParms: 1 parms
		/// 0: CompositeLinkedRecordset - recordset of composite linked records
		/// </summary>
		[RequestResponseAttribute("get")]
		internal void Get_GetRelatedRecordset(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// Requires the parent chain (parameter 0) and the object ID (parameter 1).
			if (cbRequest.Count < 2)
				{cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms; return;}
			try
			{
				// Created before the related-type lookup so an empty type list still returns an
				// empty composite.
				CompositeLinkedRecordset recordset = new CompositeLinkedRecordset();
				Guid objectID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
				string parentChain = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
				// Only relatedTypes is used; if the lookup fails it stays empty, so no recordsets
				// are added and the empty composite is returned.
				TabularViewGetRelatedTypes(loggedInUser, objectID, out string relatedTypes);
				cbResponse.ErrorText=GetRelatedRecordset(loggedInUser, parentChain, objectID, relatedTypes, ref recordset);

				if (cbResponse.ErrorText.Length == 0)
				{
					cbResponse.InitRequestParams(1);
					// The whole composite is returned as the response's single parameter.
					cbResponse.SetRequestParam(0, recordset);
				}
			}
			catch (Exception ex)
			{CustomExceptionHandler.HandleException(ex, true);}
		}

		/// <summary>
		/// Finds the object type of a result set by reading the type of its first matching row in
		/// Objects. ServerHelper.GetFindResultsTempTable supplies the text that sets up
		/// #tmp_findresults for the results ID. That text and the SELECT run as one batch, so the
		/// SELECT can see the session-scoped temporary table. Returns -1 when no value can be
		/// parsed.
		/// </summary>
		internal int GetRecordSetObjectType(LoggedInUser loggedInUser, Guid resultsID)
		{
			string tablename = "#tmp_findresults";
			string insertstr = ServerHelper.GetFindResultsTempTable(tablename, resultsID.ToString(), -1, -1);

			StringBuilder select=new StringBuilder();
			// AppendFormat with an empty argument array acts as a plain Append for the fixed SQL
			// fragments.
			select.AppendFormat(" SELECT TOP 1 O.type ", System.Array.Empty<object>());
			select.AppendFormat(" FROM {0} F ", tablename);
			select.AppendFormat(" INNER JOIN Objects O ", System.Array.Empty<object>());
			select.AppendFormat(" ON F.objectid = O.objectid ", System.Array.Empty<object>());

			// Exceptions here are not caught and propagate to the caller.
			var retValue =  loggedInUser.mesaDAL.ExecuteScalar(insertstr + select.ToString());
			// A missing or non-numeric scalar, such as an empty result set, gives -1.
			return MesaUtilsBase.ParseInteger(retValue, -1);
		}

		/// <summary>
		/// Creates or changes a tabular view through cb_TabularView_Update, sending all 18 view
		/// settings along with operation. id goes in as an in/out parameter and is replaced by the
		/// procedure's output parsed with a -1 fallback. Returns empty on success or the exception
		/// message.
		/// </summary>
		private string TabularViewUpdate(LoggedInUser loggedInUser, ref int id, int viewtype, int objecttype, string name, string description, bool showfromlinked, string sortby, string sortorder, int queryid, string filterOptions, bool bPublic, bool bProtected,  bool isdefault, bool isreadonly, int viewsize, string detail, int operation)
		{
			string s1=string.Empty;
			try
			{
				SqlParameter[] parms = new SqlParameter[18];
				// The in/out @id lets the procedure hand back an identifier, which is written to
				// the ref argument below.
				parms[0]=MesaDAL.MakeInOutParam("@id",              System.Data.SqlDbType.Int,               0, id);
				parms[1]=MesaDAL.MakeInParam("@userid",             System.Data.SqlDbType.UniqueIdentifier,        0, loggedInUser.UserId); 
				parms[2]=MesaDAL.MakeInParam("@viewtype",           System.Data.SqlDbType.Int,               0, viewtype);
				parms[3]=MesaDAL.MakeInParam("@objecttype",         System.Data.SqlDbType.Int,               0, objecttype);
				parms[4]=MesaDAL.MakeInParam("@name",               System.Data.SqlDbType.NVarChar,        150, name);
				parms[5]=MesaDAL.MakeInParam("@description",        System.Data.SqlDbType.NVarChar,        250, description);
				parms[6]=MesaDAL.MakeInParam("@showfromlinked",     System.Data.SqlDbType.Bit,               0, showfromlinked);
				parms[7]=MesaDAL.MakeInParam("@sortby",             System.Data.SqlDbType.VarChar,         250, sortby);
				parms[8]=MesaDAL.MakeInParam("@sortorder",          System.Data.SqlDbType.VarChar,          50, sortorder);
				parms[9]=MesaDAL.MakeInParam("@queryid",            System.Data.SqlDbType.Int,               0, queryid);
				parms[10]=MesaDAL.MakeInParam("@filterOptions",     System.Data.SqlDbType.VarChar,        8000, filterOptions);
				parms[11]=MesaDAL.MakeInParam("@public",            System.Data.SqlDbType.Bit,               0, bPublic);
				parms[12]=MesaDAL.MakeInParam("@protected",         System.Data.SqlDbType.Bit,               0, bProtected);
				parms[13]=MesaDAL.MakeInParam("@default",           System.Data.SqlDbType.Bit,               0, isdefault);
				parms[14]=MesaDAL.MakeInParam("@readonly",          System.Data.SqlDbType.Bit,               0, isreadonly);
				parms[15]=MesaDAL.MakeInParam("@viewsize",          System.Data.SqlDbType.Int,               0, viewsize);
				parms[16]=MesaDAL.MakeInParam("@detail",            System.Data.SqlDbType.VarChar,        8000, detail);
				parms[17]=MesaDAL.MakeInParam("@operation",         System.Data.SqlDbType.Int,               0, operation);

				loggedInUser.mesaDAL.RunProc("cb_TabularView_Update", parms);
				// Runs only after RunProc succeeds; if it throws, id keeps the value the caller
				// passed in.
				id = MesaUtilsBase.ParseInteger(parms[0].Value, -1);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				s1=ex.Message;
			}
			return s1;
		}
		#endregion
	}
}
