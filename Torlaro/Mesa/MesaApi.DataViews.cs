/*
 * This part of MesaApi saves and reads search data views and stored queries, removes items from
 * find result sets, and declares enums for tabular views, copy maps and duplicate actions. Request
 * methods share one pattern: BuildRequest creates a CBRequest for a method id and parameter count,
 * SetRequestParam fills the parameters by index, and Request sends it and yields a CBResponse
 * whose parameters are read back. Public methods that return a string catch exceptions, pass them
 * to the add-in exception handler and return the message, with an empty string meaning success.
 * StoredQuerySave and the find-remove methods have no catch, so their failures reach the caller.
 * The chain helpers parse comma-separated paths, where a bracketed entry such as "[5]" names an
 * object type and plain entries are field ids, and resolve each step through the shared static
 * request manager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using FindObject;
using MesaUtilities;
using AppConfig;

// Mesa API
namespace Mesa
{
	public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
	{
		#region DataViews
		/// <summary>
		/// Sends the field list for an object type as one argument string. The result is an empty
		/// string on success, a rights message when DataViewSave permission is missing, or the
		/// message of a handled exception.
		/// </summary>
		public string DataViewSave(int objecttype, List<FindObject.Field> fields)
		{
			if (!HasSecurityRights(UserPermissions.DataViewSave))
				return "You do not have rights to edit the search data views.";

			string msg = string.Empty;
			try
			{
				CBRequest RequestData = null;
				CBResponse ResponseData = null;
				BuildRequest(ref RequestData, RequestResponseParameters.RequestType.Update, RequestResponseParameters.RequestMethodId.DataViewSave, RequestResponseParameters.RequestParms_DataViewSave.Count);

				string argsField = string.Empty;
				// A null list sends an empty FieldArgs string.
				if (fields != null)
				{
					StringBuilder sbFieldSpec = new StringBuilder();
					foreach (FindObject.Field field in fields)
						sbFieldSpec.AppendFormat("{0};", field.ToDataViewArgs());

					// Every field is followed by ';' and the regex strips only the final one, so
					// fields giving "a" and "b" build "a;b;" and send "a;b".
					Regex r = new Regex(";$");
					argsField = r.Replace(sbFieldSpec.ToString(), "");
				}

				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewSave.ObjectType, objecttype);
				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewSave.FieldArgs, argsField);
				// The response is not inspected, so only an exception changes the returned
				// message.
				Request(RequestData, out ResponseData);
			}
			catch (Exception ex)
			{
				string location = $"{nameof(MesaApi)} {nameof(DataViewSave)}";
				global::MesaApi.AddinExceptionHandler.HandleException(ex, default(Guid), location, null);
				msg = ex.Message;
			}
			return msg;
		}

		/// <summary>
		/// Drops the last comma-separated entry of a chain. For example, "[3],12,40" splits into
		/// three items, the loop copies indexes 0 and 1, and the result is "[3],12". A chain with
		/// fewer than two entries gives an empty string.
		/// </summary>
		string ParentChain(string chain)
		{
			string[] items = chain.Split(',');

			// This is an error.  There is no parent in the chain
			if (items.Length < 2)
				return string.Empty;

			int last = items.Length - 1;
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i <= last - 1; i++)
			{
				if (sb.Length == 0)
					sb.Append(items[i]);
				else
					sb.AppendFormat(",{0}", items[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Finds the object type a chain ends in. An empty chain gives -1, and a bracketed last
		/// entry gives its own number. With two or more entries, the entry before the last
		/// (brackets removed) is used as a type and the last as a field id. If both parse and the
		/// request manager finds the item, its LookupType is returned. For example, "[3],12"
		/// returns the LookupType of item 12 under type 3.
		/// </summary>
		int GetNodeObjectType(string chain)
		{
			int objecttype = -1;

			if (chain.Length == 0)
				return objecttype;

			string[] items = chain.Split(',');
			int last = items.Length - 1;

			// No parent, see if this item is a lookup_type for the item
			if (items[last].StartsWith("["))
				objecttype = items[last].Replace("[", "").Replace("]", "").ParseInteger(-1);

			if (items.Length > 1)
			{
				int itemId = items[last].ParseInteger(-1);
				int lookupType = items[last - 1].Replace("[", "").Replace("]", "").ToString().ParseInteger(-1);
				// If either part fails to parse or the lookup finds nothing, the value from the
				// bracket check (or -1) is returned.
				if (lookupType != -1 && itemId != -1)
				{
					SchemaItem item = _requestManager.ItemGet(lookupType, itemId);
					if (item != null)
						return item.LookupType;
				}
			}

			return objecttype;
		}

		/// <summary>
		/// Walks a chain forward from its last bracketed object type, looking up each field id
		/// under the current type and then moving to that field's LookupType, and returns the item
		/// for the final field. For example, "[3],12,[7],40,41" starts at type 7, looks up 40, then
		/// looks up 41 under 40's LookupType. Chains with fewer than two entries, or ending in a
		/// bracketed entry, give null.
		/// </summary>
		public SchemaItem DataViewGetItemFromChain(string chain)
		{
			string[] items = chain.Split(',');

			// This is an error, each chain must contain an object type and a field id
			if (items.Length < 2)
				return null;

			int last = items.Length - 1;

			// This is an error, the field id must be present
			if (items[last].StartsWith("["))
				return null;

			int i;
			string id = string.Empty;
			// Scans back from the entry before the last to the nearest bracketed entry; if none is
			// bracketed, the loop ends with i at -1 and id holding the first entry.
			for (i = last - 1; i >= 0; i--)
			{
				id = items[i];
				if (id.StartsWith("["))
					break;
			}

			SchemaItem item = null;
			int objType = id.Replace("[", "").Replace("]", "").ParseInteger(-1);
			for (i = i + 1; i < items.Length; i++)
			{
				int fieldId = items[i].ParseInteger(-1);
				// A failed lookup leaves objType unchanged and sets item to null, so the result
				// depends only on the last lookup succeeding.
				item = _requestManager.ItemGet(objType, fieldId);
				if (item != null)
					objType = item.LookupType;
			}

			// This is an error
			if (item == null)
				return null;

			return item;
		}

		/// <summary>
		/// True only when the chain resolves to an item whose control type is Address; an
		/// unresolvable chain gives false.
		/// </summary>
		bool IsAddressField(string chain)
		{
			SchemaItem item = DataViewGetItemFromChain(chain);
			if (item != null && item.CtrlType == (int)ItemCtrlType.Address)
				return true;

			return false;
		}

		/// <summary>
		/// Saves a stored query and writes the id from the response back into queryid, or -1 when
		/// the response lacks it. Conditions are joined into one spec string. Exceptions are not
		/// caught here.
		/// </summary>
		public void StoredQuerySave(ref int queryid, int objecttype, string description, ActiveObjects status, string classes, bool bPublic, List<Condition> conditions, bool reportFormulaProgress, out Guid formulaCalculationHandle)
		{
			formulaCalculationHandle = Guid.Empty;
			CBRequest RequestData = BuildRequest(RequestResponseParameters.RequestType.Update, RequestResponseParameters.RequestMethodId.DataViewQuerySave, RequestResponseParameters.RequestParms_DataViewQuerySave.Count);

			StringBuilder sbConditionSpec = new StringBuilder();
			if (conditions != null)
			{
				foreach (Condition condition in conditions)
				{
					// A separator goes before every condition but the first, so three conditions
					// give "a;b;c"; a null list sends an empty spec.
					if (sbConditionSpec.Length != 0)
						sbConditionSpec.Append(";");
					sbConditionSpec.Append(condition.ToStoredQueryArgs());
				}
			}

			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.QueryId, queryid);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.ObjectType, objecttype);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.Description, description);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.Status, status);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.Classes, classes);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.Public, bPublic);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.ConditionSpec, sbConditionSpec.ToString());
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQuerySave.ReportFormulaProgress, reportFormulaProgress);

			CBResponse ResponseData = null;
			Request(RequestData, out ResponseData);
			queryid = ResponseData.GetRequestParamInt(RequestResponseParameters.ResposeParms_DataViewQuerySave.QueryId, -1);
			// The handle is read only when the response holds more than one parameter; otherwise
			// it stays Guid.Empty.
			if (ResponseData.Count > 1)
				formulaCalculationHandle = ResponseData.GetRequestParamGuid(RequestResponseParameters.ResposeParms_DataViewQuerySave.FormulaCalculationHandle);
		}

		/// <summary>
		/// Reuses StoredQuerySave, sending the query id with object type -1, an empty description
		/// and classes, active status, not public and no conditions. The id written back is lost,
		/// because queryid is a by-value parameter here.
		/// </summary>
		public void DataViewQueryDelete(int queryid, bool reportFormulaProgress, out Guid formulaCalculationHandle)
		{
			StoredQuerySave(ref queryid, -1, "", ActiveObjects.ActiveObjects_Active, string.Empty, false, null, reportFormulaProgress, out formulaCalculationHandle);
		}

		/// <summary>
		/// Reads the query against the find object's field list; findobject is dereferenced before
		/// the try block of the other overload.
		/// </summary>
		public string DataViewQueryRead(int queryid, FindObject.FindObject findobject, out List<Condition> conditions, out ActiveObjects status, out string classes)
		{
			return DataViewQueryRead(queryid, findobject.Fields, out conditions, out status, out classes);
		}

		/// <summary>
		/// The outputs start as active status, empty classes and an empty condition list, and keep
		/// those values when Request returns false or an exception is handled. On success,
		/// FindObjectWorker turns the conditions data set into Condition objects, using the schema
		/// and findFieldList.
		/// </summary>
		public string DataViewQueryRead(int queryid, List<FindObject.Field> findFieldList, out List<Condition> conditions, out ActiveObjects status, out string classes)
		{
			status = ActiveObjects.ActiveObjects_Active;
			classes = string.Empty;
			conditions = new List<Condition>();
			string msg = string.Empty;

			try
			{
				CBRequest RequestData = null;
				CBResponse ResponseData = null;
				BuildRequest(ref RequestData, RequestResponseParameters.RequestType.Read, RequestResponseParameters.RequestMethodId.DataViewQueryRead, RequestResponseParameters.RequestParms_DataViewQueryRead.Count);

				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQueryRead.QueryId, queryid);
				// Response values are read only when this Request overload returns true.
				if (Request(RequestData, 3, out ResponseData))
				{
					DataSet ds = ResponseData.GetRequestParam(RequestResponseParameters.ResposeParms_DataViewQueryRead.Conditions) as DataSet;
					status = ResponseData.GetRequestParam(RequestResponseParameters.ResposeParms_DataViewQueryRead.Status).ParseEnumerator(ActiveObjects.ActiveObjects_Active);
					classes = ResponseData.GetRequestParam(RequestResponseParameters.ResposeParms_DataViewQueryRead.Classes).ParseString(false);
					conditions = FindObjectWorker.GetConditionsList(Schema, findFieldList, ds);
				}
			}
			catch (Exception ex)
			{
				string location = $"{nameof(MesaApi)} {nameof(DataViewQueryRead)}";
				global::MesaApi.AddinExceptionHandler.HandleException(ex, default(Guid), location, null);
				msg = ex.Message;
			}

			return msg;
		}

		/// <summary>
		/// A null queries argument is first replaced by an empty DataSet, so the caller still gets
		/// a set when the request fails or throws. On success, queries becomes the response's
		/// Queries parameter. The as-cast makes that null if the parameter is not a DataSet.
		/// </summary>
		public string DataViewQueryList(int objecttype, bool getPublicQueries, ref DataSet queries)
		{
			if (queries == null)
				queries = new DataSet();

			string msg = string.Empty;
			try
			{
				CBRequest RequestData = null;
				CBResponse ResponseData = null;
				BuildRequest(ref RequestData, RequestResponseParameters.RequestType.Read, RequestResponseParameters.RequestMethodId.DataViewQueryList, RequestResponseParameters.RequestParms_DataViewQueryList.Count);

				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQueryList.ObjectType, objecttype);
				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_DataViewQueryList.GetPublic, getPublicQueries);
				if (Request(RequestData, 1, out ResponseData))
					queries = ResponseData.GetRequestParam(RequestResponseParameters.ResposeParms_DataViewQueryList.Queries) as DataSet;
			}
			catch (Exception ex)
			{
				string location = $"{nameof(MesaApi)} {nameof(DataViewQueryList)}";
				global::MesaApi.AddinExceptionHandler.HandleException(ex, default(Guid), location, null);
				msg = ex.Message;
			}

			return msg;
		}
		#endregion DataViews		

		#region Find Remove
		/// <summary>
		/// Sends the result set id and parent item ids as a FindRemoveLinkedItems update; the
		/// response is not read.
		/// </summary>
		public void FindRemoveLinkedItems(Guid resultSetId, List<Guid> parentItems)
		{
			CBRequest RequestData = null;
			CBResponse ResponseData = null;
			BuildRequest(ref RequestData, RequestResponseParameters.RequestType.Update, RequestResponseParameters.RequestMethodId.FindRemoveLinkedItems, RequestResponseParameters.RequestParms_FindRemoveLinkedItems.Count);

			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_FindRemoveLinkedItems.ResultSetId, resultSetId);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_FindRemoveLinkedItems.ParentItems, parentItems);
			Request(RequestData, out ResponseData);
		}

		/// <summary>
		/// After sending the removal, calls ReportingPackResults on the same result set and ignores
		/// its canPack output.
		/// </summary>
		public void FindRemoveItems(Guid resultSetId, List<Guid> itemList)
		{
			CBRequest RequestData = null;
			CBResponse ResponseData = null;
			BuildRequest(ref RequestData, RequestResponseParameters.RequestType.Update, RequestResponseParameters.RequestMethodId.FindRemoveItems, RequestResponseParameters.RequestParms_FindRemoveItems.Count);

			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_FindRemoveItems.ResultSetId, resultSetId);
			RequestData.SetRequestParam(RequestResponseParameters.RequestParms_FindRemoveItems.Items, itemList);
			Request(RequestData, out ResponseData);

			bool canPack;
			ReportingPackResults(resultSetId, out canPack);
		}
		#endregion Find Remove

		#region Tabular Views

		/// <summary>
		/// Members count up from RelatedTab = 0 to Lookup = 6, and All is -1. Each alias shares a
		/// number with an earlier member: Packed and RelatedTabs equal 0, and Automatic and
		/// RticTaskList equal 3. Because of this, converting a value back to a name may yield any
		/// of the equal names.
		/// </summary>
		public enum TabularViewType
		{
			RelatedTab,
			ItemExplorer,
			CustomView,
			TaskList,
			Export,
			DuplicatesWorkbench,
			Lookup,
			All = -1,
			// Other names the callers use.
			Packed = RelatedTab,
			Automatic = TaskList,
			RelatedTabs = RelatedTab,
			RticTaskList = TaskList,
			// Numbered as MesaUtilities.TabularViewType numbers the Outlook view; the look-up list's two views follow.
			Outlook = 13,
			MAXIMUMDATA = 15,
			SUMMARY = 16
		};
		/// <summary>
		/// Small is 0, Large is 1 and Medium is 2, so Medium is numerically above Large. Normal and
		/// CondensedVolInterest are 0, and VolInterestLarge is 1.
		/// </summary>
		public enum TabularViewSize
		{
			Small,
			Large,
			Medium,
			// Other names the callers use.
			Normal = Small,
			CondensedVolInterest = Small,
			VolInterestLarge = Large
		};
		public enum TabularViewSection
		{
			Search,
			Custom,
			History
		};
		/// <summary>
		/// Numbering starts at 1 (Full 1, Detail 2, ShowFromLinked 3), so a default value of 0
		/// matches no member.
		/// </summary>
		public enum TabularViewUpdateOp
		{
			Full = 1,
			Detail,
			ShowFromLinked,
		}



		#endregion Tabular Views

		#region CopyMap
		/// <summary>
		/// Numbered 0 to 3 in declaration order.
		/// </summary>
		public enum CopyMapOp { Create, Read, Update, Delete }
		#endregion CopyMap

		/// <summary>
		/// dsContacts stays null when Request returns false or an exception occurs. The exception
		/// goes to the handler overload that takes an extra true argument, and the catch block
		/// itself does not rethrow.
		/// </summary>
		public void NotifyGetContactsWithNoEmail(Guid activityid, out DataSet dsContacts)
		{
			dsContacts = null;
			try
			{
				CBRequest RequestData = BuildRequest(RequestResponseParameters.RequestType.Read, RequestResponseParameters.RequestMethodId.NotifyGetContactsWithNoEmail, RequestResponseParameters.RequestParms_NotifyGetContactsWithNoEmail.Count);
				RequestData.SetRequestParam(RequestResponseParameters.RequestParms_NotifyGetContactsWithNoEmail.ActivityID, activityid);

				CBResponse ResponseData = null;
				if (Request(RequestData, 1, out ResponseData))
					dsContacts = (DataSet)ResponseData.GetRequestParam<DataSet>(RequestResponseParameters.ResponseParams_NotifyGetContactsWithNoEmail.NoEmailList);
			}
			catch (Exception ex)
			{
				string location = $"{nameof(MesaApi)} {nameof(NotifyGetContactsWithNoEmail)}";
				global::MesaApi.AddinExceptionHandler.HandleException(ex, true, default(Guid), location, null);
			}
		}

		/// <summary>
		/// Numbered 0 to 4 in declaration order.
		/// </summary>
		public enum DuplicatesActionID
		{
			Renumerate,
			Group,
			Ungroup,
			ReplaceWithMerged,
			GroupCount
		}

		/// <summary>
		/// A single static request manager shared by every MesaApi instance, taken from
		/// OutlookRequestManager.Instance when the type is initialized; the chain helpers resolve
		/// schema items through it.
		/// </summary>
		static Domain.CBRestRequestManager _requestManager = global::MesaApi.OutlookRequestManager.Instance;
	}
}
