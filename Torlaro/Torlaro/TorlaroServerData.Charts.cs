/*
 * Serves requests for locking custom plug-ins, reading and replacing drop-down values, building
 * chart data and chart drill-down searches, and managing chart pages, their contents and per-user
 * page settings. Each RequestResponse handler reads positional parameters from CBRequest, calls a
 * private helper, and writes any result into CBResponse. Helpers reach the database through the
 * logged-in user's mesaDAL, mostly with stored procedures; SaveChartPageChanges instead builds a
 * parameterised UPDATE statement. The drill-down path merges a stored query's conditions with
 * category and series conditions and runs Find. Saves that replace a set, such as drop-down values
 * and page contents, clear the set first and then insert one row per entry.
 */
using FindObject;
using Mesa;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace Torlaro
{
	public partial class TorlaroServerData : IDisposable
	{
		#region Custom Plugins

		#region Set

		/// <summary>
		/// With fewer than three request parameters, the standard error text goes into the response
		/// and nothing reaches the database; otherwise index 0 is read as the plug-in id and index
		/// 1 as the lock flag.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_LockCustomPlugIn(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				if (cbRequest.Count < 3)
				{
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}
				int customPlugInId = (int)cbRequest.GetRequestParam(0);
				Boolean bTrueFalse = (bool)cbRequest.GetRequestParam(1);
				// The helper reports failure as text rather than by throwing, so ErrorText ends up
				// empty when the lock succeeds.
				cbResponse.ErrorText = LockCustomPlugIn(loggedInUser, bTrueFalse, customPlugInId, loggedInUser.UserId);
			}
			catch (Exception ex)
			{
				// A failed cast of either parameter, such as a non-int at index 0, lands here and
				// goes to the handler with the second argument true.
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		/// <summary>
		/// Runs the lock procedure with the flag, the plug-in id and the user id, and returns an
		/// empty string on success or the exception message after logging it.
		/// </summary>
		private string LockCustomPlugIn(LoggedInUser loggedInUser, Boolean bTrueFalse, int customPlugInId, Guid userid)
		{
			string errorText = string.Empty;

			try
			{
				var parms = new SqlParameter[3];
				// The bool flag is sent as a TinyInt parameter, not a Bit.
				parms[0] = MesaDAL.MakeInParam("@truefalse", SqlDbType.TinyInt, 0, bTrueFalse);
				parms[1] = MesaDAL.MakeInParam("@custompluginid", SqlDbType.Int, 0, customPlugInId);
				parms[2] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
				loggedInUser.mesaDAL.RunProc("cb_MesaCustomPlugIn_Lock", parms);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				errorText = ex.Message;
			}

			return errorText;
		}

		#endregion

		#endregion

		#region Dropdowns

		#region Get

		/// <summary>
		/// Takes no request parameters and returns every schema field that has drop-down values as
		/// the single response parameter.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetFieldsWithDropDownValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			List<SchemaItem> fields = DataDictionary.GetFieldsWithDropDownValues(loggedInUser.mesaDAL);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetFieldsWithDropDownValues.Fields, fields);
		}

		/// <summary>
		/// Returns the drop-down values of one field, named by its object type and item type.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetDropDownValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 2);
			int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_GetDropDownValues.ObjectType, 0);
			int itemType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_GetDropDownValues.ItemType, 0);
			List<SchemaItemValue> values = DataDictionary.ItemValuesGet(loggedInUser.mesaDAL, objectType, itemType);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetDropDownValues.Values, values);
		}

		/// <summary>
		/// Returns the formulas that belong to the stored query whose id is in the request.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetFormulasForQuery(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			int queryId = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_GetFormulasForQuery.QueryId, 0);
			List<FormulaModel> formulas = DataDictionary.GetFormulasForQuery(loggedInUser.mesaDAL, queryId);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetFormulasForQuery.Formulas, formulas);
		}

		/// <summary>
		/// Uses the one-argument ItemValuesGet overload, which returns the values of all fields of
		/// the object type in a dictionary keyed by string.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetAllDropDownValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_GetAllDropDownValues.ObjectType, 0);
			Dictionary<string, List<SchemaItemValue>> values = DataDictionary.ItemValuesGet(loggedInUser.mesaDAL, objectType);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetAllDropDownValues.Values, values);
		}

		#endregion

		#region Set

		/// <summary>
		/// Replaces one field's drop-down list; the parameters are object type, item type and the
		/// new list, in that order.
		/// </summary>
		[RequestResponse("set")]
		internal void Set_SaveDropDownValues(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 3);
			int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SaveDropDownValues.ObjectType, 0);
			int itemType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Set_SaveDropDownValues.ItemType, 0);
			List<SchemaItemValue> values = cbRequest.GetRequestParam<List<SchemaItemValue>>(RequestResponseParameters.RequestParams_Set_SaveDropDownValues.Values);
			SaveDropDownValues(loggedInUser, objectType, itemType, values);
		}

		/// <summary>
		/// Administrators only; clears the field's values and then adds the supplied labels in list
		/// order.
		/// </summary>
		private void SaveDropDownValues(LoggedInUser loggedInUser, int objectType, int itemType, List<SchemaItemValue> values)
		{
			if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Administrator))
			{
				throw new SecurityException("You are not authorized to edit drop down values.");
			}
			// The clear runs before any add, so a null or empty list leaves the field with no
			// values, and repeated labels are each sent to the add procedure.
			ClearDropDownValues(loggedInUser, objectType, itemType);
			if (values != null)
			{
				foreach (var value in values)
				{
					// Null entries and empty labels are skipped, so ["A", "", null, "B"] adds A
					// and then B.
					if (value != null && !string.IsNullOrEmpty(value.Label))
					{
						var parms = new List<SqlParameter>();
						parms.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
						parms.Add(MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType));
						parms.Add(MesaDAL.MakeInParam("@label", SqlDbType.NVarChar, 255, value.Label));
						loggedInUser.mesaDAL.RunProc("cb_MesaSysDropDowns_AddDropDownValue", parms.ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Repeats the administrator check, so this method refuses even when it is called on its
		/// own.
		/// </summary>
		private void ClearDropDownValues(LoggedInUser loggedInUser, int objectType, int itemType)
		{
			if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Administrator))
			{
				throw new SecurityException("You are not authorized to edit drop down values.");
			}
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
			parms.Add(MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType));
			loggedInUser.mesaDAL.RunProc("cb_MesaSysDropDowns_ClearValues", parms.ToArray());
		}

		#endregion

		#endregion

		#region Charts

		#region Get

		/// <summary>
		/// The request carries the chart settings, the clicked category value at index 1 and the
		/// series value at index 2; the response holds a search id, or Guid.Empty when nothing
		/// matched.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetChartFindResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 3);
			MesaChartSettings settings = cbRequest.GetRequestParam<MesaChartSettings>(RequestResponseParameters.RequestParams_Get_GetChartFindResults.Settings);
			object categoryValue = cbRequest.GetRequestParam(1);
			object seriesValue = cbRequest.GetRequestParam(2);
			Guid searchId = GetChartFindResults(loggedInUser, settings, categoryValue, seriesValue);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, searchId);
		}

		/// <summary>
		/// Loads the stored query's conditions and filter, adds a category condition and an
		/// optional series condition, builds the argument and filter strings, and runs Find,
		/// returning its search id only when matches were counted.
		/// </summary>
		private Guid GetChartFindResults(LoggedInUser loggedInUser, MesaChartSettings settings, object categoryValue, object seriesValue)
		{
			Guid searchId = Guid.Empty;
			int filterType = 0;
			string filterValue = string.Empty;
			List<Condition> conditions = ReadStoredQuery(loggedInUser, settings.ObjectType, settings.QueryId, out filterType, out filterValue);
			if (conditions == null)
			{
				conditions = new List<Condition>();
			}
			// narrowResults is true only when the stored query produced conditions, and it is
			// passed to the category condition.
			bool narrowResults = conditions.Count > 0;
			if (!narrowResults)
			{
				// No conditions were found - The chart is everything
				filterType = 0;
				filterValue = string.Empty;
			}

			// Add the condition for the category
			Condition category = GetChartCondition(loggedInUser, settings.ObjectType, settings.CategoryField, categoryValue, settings.GroupDateUnit, settings.GroupDateInterval, narrowResults);

			// Add the condition for the series
			Condition series = null;
			if (settings.SeriesField > 0)
			{// Series are always value-specific
				// A series condition gets DateUnits.none and -1, so it never becomes a date range,
				// and it always passes true for narrowResults.
				series = GetChartCondition(loggedInUser, settings.ObjectType, settings.SeriesField, seriesValue, DateUnits.none, -1, true);
			}

			if (narrowResults)
			{
				// The conditions list already contains conditions, add parentheses to the first and last conditions
				conditions[0].OpenedGroups++;
				conditions[conditions.Count - 1].ClosedGroups++;
			}
			// Add the necessary conditions to the conditions list
			conditions.Add(category);
			if (series != null)
			{
				conditions.Add(series);
			}
			string parameters = FindObjectWorker.BuildArgumentList(settings.ObjectType, conditions);
			string filters = FindObjectWorker.BuildFilterList(filterType, filterValue);

			// Run the Find operation
			int count = 0;
			// Find fills searchId and count by reference; 20 is passed through as given.
			Find(loggedInUser, parameters, filters, 20, loggedInUser.UserId, ref searchId, ref count);
			// A search id is returned only when Find counted at least one item.
			if (count > 0)
			{
				return searchId;
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Builds one of three kinds of condition: a from/to range on a date axis, an empty-value
		/// test, or an equality test on a quoted string.
		/// </summary>
		private Condition GetChartCondition(LoggedInUser loggedInUser, int objectType, int itemType, object value, DateUnits dateUnit, int dateInterval, bool narrowResults)
		{
			Operator oper = null;
			Field field = new Field(objectType, itemType);
			string valueStr;

			// Add conditions and any necessary operators for Date Axes
			if (dateUnit != DateUnits.none)
			{
				// MinValue from the parse marks an unparseable value, which is searched for as an
				// empty date.
				DateTime dateValue = MesaUtilsBase.ParseDate(value);
				if (dateValue != DateTime.MinValue)
				{// We have a date value - Filter with a From and a To value
					// The upper bound is one second before the date AddToDate returns for the
					// interval and unit, so adjacent buckets do not share their boundary instant.
					DateTime toValue = MesaUtils.AddToDate(dateValue, dateInterval, dateUnit);
					toValue = toValue.AddSeconds(-1);
					oper = DataTypeDate.GetOperator(8);
					// Both bounds are formatted with DateTime.ToString and passed with date
					// operator 8 and the "17" argument.
					return new Condition(field, oper, dateValue.ToString(), toValue.ToString(), "17", narrowResults);
				}
				else
				{// We don't have a valid date value - Search for empty dates
					// Clearing the value sends an unparseable date on to the empty-value branch
					// below.
					value = null;
				}
			}

			// Add filters if the value is empty
			if (value == null || value == DBNull.Value)
			{
				oper = DataTypeString.GetOperator(6);
				return new Condition(field, oper, string.Empty, string.Empty, string.Empty, narrowResults);
			}

			// Special field types
			if (DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, objectType, itemType) == ItemCtrlType.LookupList)
			{// Lookup lists should compare the "Name" field to the given value
				field = new Field(DataDictionary.ItemGetLookupType(loggedInUser.mesaDAL, objectType, itemType), 1026);
				field.Chain = string.Format("{0}:{1}", itemType, objectType);
			}

			// Add filters for grouping on a specified value
			valueStr = string.Format("'{0}'", Convert.ToString(value).Replace("'", "''"));
			oper = DataTypeString.GetOperator(0);
			return new Condition(field, oper, valueStr, string.Empty, string.Empty, narrowResults);
		}

		/// <summary>
		/// Builds the chart table straight from the settings sent in the request, without loading a
		/// saved chart.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetChartData(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			MesaChartSettings settings = cbRequest.GetRequestParam<MesaChartSettings>(RequestResponseParameters.RequestParms_Get_GetChartData.Settings);
			ChartDataSource dataSource = new ChartDataSource(loggedInUser, settings);
			DataTable chartData = dataSource.GetData();
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, chartData);
		}

		/// <summary>
		/// An exception from ChartsGetData puts its message into ErrorText, but all four response
		/// parameters are still set, with whatever values were reached.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetChartDataById(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			Guid chartId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParms_Get_GetChartDataById.ChartId);
			DataTable chartData = null;
			string chartXml = null;
			string chartName = null;
			bool canEdit = false;
			try
			{
				chartData = ChartsGetData(loggedInUser, chartId, out chartXml, out chartName, out canEdit);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
				cbResponse.ErrorText = ex.Message;
			}
			cbResponse.InitRequestParams(4);
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartData, chartData); // 0
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartName, chartName); // 1
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartXml, chartXml); // 2
			cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetChartDataById.CanEdit, canEdit); // 3
		}

		/// <summary>
		/// Returns null for an empty id, empty configuration XML, a chart that is not valid, or an
		/// exception; the out values keep whatever was filled before that point.
		/// </summary>
		private DataTable ChartsGetData(LoggedInUser loggedInUser, Guid chartId, out string chartXml, out string chartName, out bool canEdit)
		{
			chartXml = string.Empty;
			chartName = string.Empty;
			canEdit = false;
			try
			{
				if (chartId != Guid.Empty)
				{// Retrieve the chart configuration
					// The chart configuration is read as bulk text item 1443 of the chart.
					chartXml = ItemGetBulkText(loggedInUser, chartId, 1443);
					// canEdit receives the IsAuthorized result for the CanNOTEditItem right.
					canEdit = IsAuthorized(loggedInUser, chartId, SecurityRights.CanNOTEditItem);
					if (!string.IsNullOrEmpty(chartXml))
					{
						MesaChartSettings settings = new MesaChartSettings(chartXml);
						chartName = settings.ChartName;
						if (settings.ValidChart)
						{// Generate the chart for the given configuration
							ChartDataSource dataSource = new ChartDataSource(loggedInUser, settings);
							return dataSource.GetData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is handled with true and not rethrown here, so the caller sees
				// null data.
				CustomExceptionHandler.HandleException(ex, true);
			}
			return null;
		}

		#endregion

		#region Set

		/// <summary>
		/// Dispatches on the operation at index 0; None or any other value writes nothing to the
		/// response. Get and Add read a page type at index 1, Update reads page, chart ids and
		/// change flags at indexes 1 to 3, and Delete reads a page id at 1.
		/// </summary>
		internal void Set_ChartPageCRUD(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CRUD_Operation operation = cbRequest.GetRequestParamEnum<CRUD_Operation>(0, CRUD_Operation.None);
			int pageId;
			ChartPageType type;
			switch (operation)
			{
				case CRUD_Operation.Get: // get all chart pages of a given type
					type = cbRequest.GetRequestParamEnum<ChartPageType>(1, ChartPageType.None);
					List<ChartPage> pages = GetChartPages(loggedInUser, type);
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, pages);
					break;
				case CRUD_Operation.Update: // Update chart page info for the given page - upsert contents and save settings
					ChartPage page = cbRequest.GetRequestParam<ChartPage>(1);
					List<Guid> chartIds = cbRequest.GetRequestParam<List<Guid>>(2);
					ChartPageChange changes = cbRequest.GetRequestParamEnum<ChartPageChange>(3, ChartPageChange.None);
					SaveChartPage(loggedInUser, changes, page, chartIds);
					break;
				case CRUD_Operation.Add: // Add a new chart page, based off a given type
					type = cbRequest.GetRequestParamEnum<ChartPageType>(1, ChartPageType.None);
					pageId = AddChartPage(loggedInUser, type);
					cbResponse.InitRequestParams(1);
					cbResponse.SetRequestParam(0, pageId);
					break;
				case CRUD_Operation.Delete: // Delete a chart page
					pageId = cbRequest.GetRequestParamInt(1, 0);
					DeleteChartPage(loggedInUser, pageId);
					break;
			}
		}

		#region Pages

		/// <summary>
		/// Throws for ChartPageType.None, and returns null rather than an empty list when the
		/// procedure yields no rows; every page gets the requested type, not a type read from the
		/// row.
		/// </summary>
		private List<ChartPage> GetChartPages(LoggedInUser loggedInUser, ChartPageType pageType)
		{
			if (pageType == ChartPageType.None)
			{
				throw new ArgumentException("No chart page type provided", "pageType");
			}
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId));
			parms.Add(MesaDAL.MakeInParam("@pagetype", SqlDbType.Int, 0, (int)pageType));
			using (SqlDataReader reader = loggedInUser.mesaDAL.RunProcReader("cb_ChartPages_GetPages", parms.ToArray()))
			{
				if (reader.HasRows)
				{
					var list = new List<ChartPage>();
					while (reader.Read())
					{
						list.Add(new ChartPage()
						{
							ID = MesaUtilsBase.ParseInteger(reader["id"], 0),
							OwnerId = MesaUtilsBase.ParseGuid(reader["userid"]),
							Name = reader["name"] as string,
							NumberOfCharts = MesaUtilsBase.ParseInteger(reader["chartcount"], 0),
							Options = MesaUtilsBase.ParseEnumerator<ChartPageOptions>(reader["options"], ChartPageOptions.None),
							IsSystemPage = MesaUtilsBase.ParseBoolean(reader["systempage"], false),
							Hidden = MesaUtilsBase.ParseBoolean(reader["hidden"], false),
							PageType = pageType
						});
					}
					return list;
				}
			}
			return null;
		}

		/// <summary>
		/// A null page throws before any permission check; column changes are saved first, then the
		/// contents only when the Contents flag is set.
		/// </summary>
		private void SaveChartPage(LoggedInUser loggedInUser, ChartPageChange changes, ChartPage page, List<Guid> chartIds)
		{
			if (page == null)
			{
				throw new ArgumentNullException("page", "No chart page specified");
			}
			if (!CanEditChartPage(loggedInUser, page.ID))
			{
				throw new SecurityException("You do not have rights to save the specified chart page");
			}
			SaveChartPageChanges(loggedInUser, changes, page);
			if ((changes & ChartPageChange.Contents) > 0)
			{
				SaveChartPageContents(loggedInUser, page, chartIds);
			}
		}

		private void SaveChartPageChanges(LoggedInUser loggedInUser, ChartPageChange changes, ChartPage page)
		{
			if (changes != ChartPageChange.None)
			{
				var parms = new List<SqlParameter>();
				StringBuilder query = new StringBuilder();
				query.Append("UPDATE dbo.ChartPages SET ");
				if ((changes & ChartPageChange.Name) > 0)
				{
					query.Append("name = @name ");
					parms.Add(MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, page.Name));
				}
				if ((changes & ChartPageChange.ChartCount) > 0)
				{
					if (parms.Count > 0)
					{
						query.Append(", ");
					}
					query.Append("chartcount = @chartCount ");
					parms.Add(MesaDAL.MakeInParam("@chartCount", SqlDbType.Int, 0, page.NumberOfCharts));
				}
				if ((changes & ChartPageChange.Options) > 0)
				{
					if (parms.Count > 0)
					{
						query.Append(", ");
					}
					query.Append("options = @options ");
					// Options of None are stored as NULL, any other value as its int.
					SqlParameter parm = MesaDAL.MakeInParam("@options", SqlDbType.Int, 0, DBNull.Value);
					if (page.Options != ChartPageOptions.None)
					{
						parm.Value = (int)page.Options;
					}
					parms.Add(parm);
				}
				if ((changes & ChartPageChange.SystemPage) > 0)
				{
					if (parms.Count > 0)
					{
						query.Append(", ");
					}
					query.Append("systempage = @systempage ");
					// A false system-page flag is stored as NULL and a true one as 1.
					SqlParameter parm = MesaDAL.MakeInParam("@systempage", SqlDbType.Bit, 0, DBNull.Value);
					if (page.IsSystemPage)
					{
						parm.Value = 1;
					}
					parms.Add(parm);
				}
				if (parms.Count == 0)
				{
					return;
				}
				query.Append("WHERE id = @pageid ");
				parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, page.ID));
				loggedInUser.mesaDAL.RunWork(query.ToString(), parms.ToArray());
			}
		}

		/// <summary>
		/// Clears every chart from the page, then adds each id with its list index as the position;
		/// a null list leaves the page empty.
		/// </summary>
		private void SaveChartPageContents(LoggedInUser loggedInUser, ChartPage page, List<Guid> chartIds)
		{
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, page.ID));
			// Remove all current contents
			loggedInUser.mesaDAL.RunProc("cb_ChartPageContents_Clear", parms.ToArray());
			if (chartIds != null)
			{// Add the new contents
				for (int position = 0; position < chartIds.Count; position++)
				{
					AddChartToPage(loggedInUser, page.ID, position, chartIds[position]);
				}
			}
		}

		private void AddChartToPage(LoggedInUser loggedInUser, int pageId, int position, Guid chartId)
		{
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, pageId));
			parms.Add(MesaDAL.MakeInParam("@position", SqlDbType.Int, 0, position));
			// For Guid.Empty the @chartid parameter is left out, so the procedure gets only the
			// page and position for that slot.
			if (chartId != Guid.Empty)
			{
				parms.Add(MesaDAL.MakeInParam("@chartid", SqlDbType.UniqueIdentifier, 0, chartId));
			}
			loggedInUser.mesaDAL.RunProc("cb_ChartPageContents_Update", parms.ToArray());
		}

		/// <summary>
		/// Creates a page of the given type for the current user and returns the procedure's scalar
		/// as an int, or 0 when it cannot be parsed.
		/// </summary>
		private int AddChartPage(LoggedInUser loggedInUser, ChartPageType pageType)
		{
			if (pageType == ChartPageType.None)
			{
				throw new ArgumentException("No chart page type provided", "pageType");
			}
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId));
			parms.Add(MesaDAL.MakeInParam("@pagetype", SqlDbType.Int, 0, (int)pageType));
			return MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_ChartPages_Create", parms.ToArray()), 0);
		}

		private void DeleteChartPage(LoggedInUser loggedInUser, int pageid)
		{
			if (!CanEditChartPage(loggedInUser, pageid))
			{
				throw new SecurityException("You do not have rights to delete the specified chart page");
			}
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, pageid));
			loggedInUser.mesaDAL.RunProc("cb_ChartPages_Delete", parms.ToArray());
		}

		/// <summary>
		/// Returns false only when the page is found, the user is not its owner and the user is not
		/// an administrator; when GetChartPage returns null, this returns true.
		/// </summary>
		private bool CanEditChartPage(LoggedInUser loggedInUser, int pageid)
		{
			ChartPage page = GetChartPage(loggedInUser, pageid);
			if (page != null &&
				loggedInUser.UserId != page.OwnerId && // If this isn't the owner of the chart page
					!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.Administrator)) // And they aren't an administrator
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads only the first row, and the Hidden setting is not loaded here.
		/// </summary>
		private ChartPage GetChartPage(LoggedInUser loggedInUser, int pageid)
		{
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, pageid));
			using (SqlDataReader reader = loggedInUser.mesaDAL.RunProcReader("cb_ChartPages_GetInfo", parms.ToArray()))
			{
				if (reader.Read())
				{
					return new ChartPage()
					{
						ID = pageid,
						OwnerId = MesaUtilsBase.ParseGuid(reader["userid"]),
						Name = reader["name"] as string,
						PageType = MesaUtilsBase.ParseEnumerator<ChartPageType>(reader["pagetype"], ChartPageType.None),
						NumberOfCharts = MesaUtilsBase.ParseInteger(reader["chartcount"], 0),
						Options = MesaUtilsBase.ParseEnumerator<ChartPageOptions>(reader["options"], ChartPageOptions.None),
						IsSystemPage = MesaUtilsBase.ParseBoolean(reader["systempage"], false)
					};
				}
			}
			return null;
		}

		#endregion

		#region Contents

		/// <summary>
		/// Returns the page's chart ids in the order the procedure yields them, or null when there
		/// are none.
		/// </summary>
		[RequestResponse("get")]
		internal void Get_GetChartPageContents(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			int pageid = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_GetChartPageContents.PageId, 0);
			List<Guid> chartIds = GetChartPageContents(loggedInUser, pageid);
			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, chartIds);
		}

		private List<Guid> GetChartPageContents(LoggedInUser loggedInUser, int pageid)
		{
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, pageid));
			using (SqlDataReader reader = loggedInUser.mesaDAL.RunProcReader("cb_ChartPageContents_GetCharts", parms.ToArray()))
			{
				if (reader.HasRows)
				{
					var list = new List<Guid>();
					while (reader.Read())
					{
						list.Add(MesaUtilsBase.ParseGuid(reader["chartid"]));
					}
					return list;
				}
			}
			return null;
		}

		#endregion

		#region Settings

		/// <summary>
		/// The index of each page in the sent list becomes that page's saved position for the
		/// current user.
		/// </summary>
		[RequestResponse("get")]
		internal void Set_SaveChartPageSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 1);
			List<ChartPage> pages = cbRequest.GetRequestParam<List<ChartPage>>(RequestResponseParameters.RequestParams_Set_SaveChartPageSettings.Pages);
			SaveChartPageSettings(loggedInUser, pages);
		}

		/// <summary>
		/// Null entries are skipped but still use up an index, so [P1, null, P3] saves P1 at
		/// position 0 and P3 at position 2.
		/// </summary>
		private void SaveChartPageSettings(LoggedInUser loggedInUser, List<ChartPage> pages)
		{
			if (pages != null)
			{
				for (int position = 0; position < pages.Count; position++)
				{
					ChartPage page = pages[position];
					if(page != null)
					{
						SaveChartPageSetting(loggedInUser, page.ID, position, page.Hidden);
					}
				}
			}
		}

		private void SaveChartPageSetting(LoggedInUser loggedInUser, int pageId, int position, bool hidden)
		{
			var parms = new List<SqlParameter>();
			parms.Add(MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId));
			parms.Add(MesaDAL.MakeInParam("@pageid", SqlDbType.Int, 0, pageId));
			parms.Add(MesaDAL.MakeInParam("@position", SqlDbType.Int, 0, position));
			// @hidden is sent only when true; a visible page omits the parameter.
			if (hidden)
			{
				parms.Add(MesaDAL.MakeInParam("@hidden", SqlDbType.Bit, 0, 1));
			}
			loggedInUser.mesaDAL.RunProc("cb_ChartPageSettings_Update", parms.ToArray());
		}

		#endregion

		#endregion

		#endregion
	}
}
