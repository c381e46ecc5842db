using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
	/// <summary>Summary description for TorlaroServer.</summary>
	public partial class TorlaroServerData : IDisposable
	{
		#region Stubs
		/// <summary>Handles get requests to Crm2_AutoComplete.</summary>
		/// <param name="loggedInUser">The logged in user requesting the get</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("get")]
		internal void Crm2_AutoComplete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			int objectType = Convert.ToInt32(cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Crm2_AutoComplete.ObjectType, -1));
			string search = Convert.ToString(cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParams_Crm2_AutoComplete.SearchTerm));
			int subType = -1;
			int maxRows = 0;
			if (cbRequest.Count > 2)
				subType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Crm2_AutoComplete.SubType, -1);
			if (cbRequest.Count > 3)
				maxRows = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Crm2_AutoComplete.MaxRows, 0);

			// The request value wins over the "Lookup_MaxRows" server setting whenever it is
			// nonzero, and any result that is zero or negative falls back to 200. With no setting
			// and no request value the limit is 200; a request of 50 gives 50; a request of -5
			// gives -5, which then becomes 200.
			int defMaxRows = MesaUtilsBase.ParseInteger(Mesa.ServerHelper.GetServerSetting(loggedInUser.mesaDAL, "Lookup_MaxRows"), 200);
			// Allow passing maxrows of zero to use default of 200
			if (maxRows != 0)
				defMaxRows = maxRows;
			if (defMaxRows <= 0)
				defMaxRows = 200;

			// With the "Lookup_ContainsSearch" setting on, the term gets a leading "*", which
			// RunQuickSearch turns into "%". So "smith" becomes "*smith" and then "%smith%", a
			// contains search rather than a starts-with search. A term the client already started
			// with "*" is left as it is.
			if (MesaUtilsBase.ParseBoolean(Mesa.ServerHelper.GetServerSetting(loggedInUser.mesaDAL, "Lookup_ContainsSearch"), false))
			{
				if (!search.StartsWith("*"))
					search = string.Format("*{0}", search.Trim());
			}

			List<ListItem> searchItems = RunQuickSearch(loggedInUser, objectType, search, defMaxRows, subType);

			// One response slot is always allocated, even when the search found nothing; it is
			// only filled when there are results.
			cbResponse.InitRequestParams(1);
			if (searchItems != null)
				cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParams_Crm2_AutoComplete.Results, searchItems.ToArray());
		}


		/// <summary>This is a Torlaro version of QuickSearch. It uses torlaro conventions.</summary>
		/// <param name="loggedInUser">Loggedinuser performing the search.</param>
		/// <param name="objectType">Object type  or -1 for all.</param>
		/// <param name="search">Search value.</param>
		/// <param name="maxRows">Max results to return (default is 1000).</param>
		/// <param name="subtype">Sub type to search, or -1.</param>
		/// <returns>ListItem collection object or null.</returns>
		private List<ListItem> RunQuickSearch(LoggedInUser loggedInUser, int objectType, string search, int maxRows, int subtype)
		{
			// An empty or null term is refused before any SQL runs; an ArgumentNullException is
			// thrown for both.
			if (string.IsNullOrEmpty(search))
				throw new ArgumentNullException("search", "No search term was specified.");

			object objTypeParam = DBNull.Value;
			if (objectType > 0)
				objTypeParam = objectType;

			// Client "*" wildcards become SQL LIKE "%" and a trailing "%" is always added, so
			// "ab*c" is sent as "ab%c%". An empty term never gets here because of the check above.
			search = search.Replace(@"*", "%");
			if (!search.EndsWith("%"))
				search += "%";

			// A specific object type asks the procedure to save the matches into a result set and
			// return its id. With no type (-1 or 0), objTypeParam is DBNull and the matching rows
			// come back directly.
			bool saveResults = (objectType > 0);
			// A nonpositive limit uses FORMULABATCHSIZE instead.
			maxRows = (maxRows > 0 ? maxRows : FORMULABATCHSIZE);

			SqlParameter[] parameters = new SqlParameter[]
			{
				MesaDAL.MakeInParam("@userId", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId),
				MesaDAL.MakeInParam("@search", SqlDbType.NVarChar, 255, search),
				MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objTypeParam),
				MesaDAL.MakeInParam("@maxRows", SqlDbType.Int, 0, maxRows),
				MesaDAL.MakeInParam("@findResults", saveResults),
				MesaDAL.MakeInParam("@subtype", SqlDbType.Int, 0, subtype),
			};

			// If we're getting back results in a results set, they may have cusom fields or formulas and
			//  so query the results returned, otherwise just get the resultset item data.
			if (objectType > 0)
			{
				// This returns the readable values for all fields, [formulas and custom fields aren't calculated yet, will be later].
				Guid resultsId = MesaUtilsBase.ParseGuid(loggedInUser.mesaDAL.ExecuteScalarProc("cb_Find_QuickSearch", parameters));
				// The count decides whether the saved result set is read as a single page of
				// returnRows rows.
				int returnRows = ServerHelper.GetResultSetCount(loggedInUser.mesaDAL, resultsId);

				if (returnRows > 0)
				{
					// using description fields for the name field, if we have no name, better start getting
					// really flexible !!

					List<ListItem> searchItems = GetItemListPage2(loggedInUser, resultsId, objectType, 0, returnRows, Guid.Empty, -1, TabularViewType.Mobile, subtype);
					// The saved result set is cleared only after its rows have been copied into
					// searchItems.
					ServerHelper.ClearResultSet(loggedInUser.mesaDAL, resultsId);
					return searchItems;
				}
			}
			else
			{
				// The untyped search reads id, name and type straight from the procedure rows. No
				// field lists or formatting are applied, and ItemType comes from each row.
				using (SqlDataReader dr = loggedInUser.mesaDAL.RunProcReader("cb_Find_QuickSearch", parameters))
				{
					if (dr.HasRows == true)
					{
						List<ListItem> searchItems = new List<ListItem>(10);

						while (dr.Read())
						{
							ListItem item = new ListItem();
							var id = MesaUtilsBase.ParseGuid(dr["objectid"]);
							item.SetItemId(id);
							item.SetName(MesaUtilsBase.ParseString(dr["name"]));
							item.ItemType = MesaUtilsBase.ParseInteger(dr["type"], 0);
							searchItems.Add(item);
						}

						return searchItems;
					}
				}
			}

			// Null rather than an empty list means no matches; Crm2_AutoComplete then leaves the
			// Results slot unset.
			return null;
		}
		
		private List<ListItem> GetItemListPage2(LoggedInUser loggedInUser, Guid resultsId, int objectType, int startIndex, int pageSize, Guid parentId, int customViewId, TabularViewType viewType, int subtype)
		{
			// Normalize the whole from-linked object business, can never have more than one
			if (viewType == TabularViewType.Lookup)
			{
				// A parent id takes precedence over a custom view, so a Lookup ends up as exactly
				// one of From_Linked, CustomView or unchanged.
				if (parentId != Guid.Empty)
					viewType = TabularViewType.From_Linked;
				else if (customViewId > 0)
					viewType = TabularViewType.CustomView;
			}

			// This has to run before GetWebFieldList, because its result decides whether the
			// from-linked "more" fields are requested.
			bool showFromLinkedObject = ResultsHaveFromLinkedObjects(loggedInUser, resultsId, parentId);

			List<CBFieldId> descriptionFields;
			List<CBFieldId> subtitleFields;
			List<CBFieldId> moreFields;

			string selectFieldList = GetWebFieldList(loggedInUser, objectType, customViewId, parentId, showFromLinkedObject, viewType, out descriptionFields, out subtitleFields, out moreFields);
			List<CBFieldIdAndSchema> descriptionFieldList = new List<CBFieldIdAndSchema>();
			if (descriptionFields != null)
			{
				foreach (CBFieldId field in descriptionFields)
				{
					SchemaItem item = null;
					// Can't get the schema item for virtual items.
					if (field.ItemType != (int)ItemType.Active && field.ItemType != (int)ItemType.SubType)
					{
						// There is an exception here, can't get item schema item for FromLinkedObject
						// since it's virtual, but it's a special value so it doesn't matter.
						if (!(field.ObjectType == (int)ObjectType.Activity && field.ItemType == (int)ItemType.Activity_FromLinkedObject))
							item = DataDictionary.ItemGet(loggedInUser.mesaDAL, field.ObjectType, field.ItemType);
					}

					// The field type is looked up even for virtual fields whose schema item stays
					// null. It becomes the key of each formatted value.
					string fieldType = DataDictionary.FieldTypeGet(loggedInUser.mesaDAL, field.ObjectType, field.ItemType).ToString();
					descriptionFieldList.Add(new CBFieldIdAndSchema(field, item, fieldType));
				}
			}

			List<CBFieldIdAndSchema> subtitleFieldList = new List<CBFieldIdAndSchema>();
			if (subtitleFields != null)
			{
				foreach (CBFieldId field in subtitleFields)
				{
					SchemaItem item = null;
					// Can't get the schema item for virtual items.
					if (field.ItemType != (int)ItemType.Active && field.ItemType != (int)ItemType.SubType)
					{
						// There is an exception here, can't get item schema item for FromLinkedObject
						// since it's virtual, but it's a special value so it doesn't matter.
						if (!(field.ObjectType == (int)ObjectType.Activity && field.ItemType == (int)ItemType.Activity_FromLinkedObject))
							item = DataDictionary.ItemGet(loggedInUser.mesaDAL, field.ObjectType, field.ItemType);
					}

					string fieldType = DataDictionary.FieldTypeGet(loggedInUser.mesaDAL, field.ObjectType, field.ItemType).ToString();
					subtitleFieldList.Add(new CBFieldIdAndSchema(field, item, fieldType));
				}
			}

			DateTime lowDate = MesaUtils.SQLDateMinValue;
			DateTime highDate = MesaUtils.SQLDateMaxValue;
			int totalRows = -1;
			DataSet ds = new DataSet();

			// Get display data first without regard to widget formulas.
			string errMsg = GetRecordSet(loggedInUser, ref resultsId, Guid.Empty, objectType, selectFieldList,
				startIndex, pageSize, ref ds, ref totalRows, Guid.Empty, string.Empty, showFromLinkedObject.ToString(),
				Guid.Empty, Guid.Empty, lowDate, highDate, (int)DataAdapterType.ActiveDataAdapter, String.Empty, String.Empty, -1);
			if (!string.IsNullOrEmpty(errMsg))
				throw new Exception(errMsg);

			// An empty data table is treated as an error here. RunQuickSearch only calls this when
			// the saved result set has at least one row.
			if (!MesaUtilsBase.DSHasTableAndRowCount(ds, (int)CBTableIndex.TableData, 0))
				throw new Exception("Unable to retrieve the list from the server.");

			// This is the collection of rows to pass to the client.
			List<ListItem> data = new List<ListItem>(pageSize);

			DataTable source = ds.Tables[(int)CBTableIndex.TableData];
			for (int i = 0; i < source.Rows.Count; i++)
			{
				var row = source.Rows[i];
				ListItem item = new ListItem();

				item.SetItemId(MesaUtilsBase.ParseGuid(row["objectid"]));
				item.ItemType = objectType;

				// Go through the description fields, in the order given and get their formatted values.
				item.Description = GetListItemValues(loggedInUser.mesaDAL, objectType, descriptionFieldList, row);

				// Go through the subtitle fields, in the order given and get their formatted values.
				item.Subtitle = GetListItemValues(loggedInUser.mesaDAL, objectType, subtitleFieldList, row);

				// Get the reported values for the "more" fields, the client will parse.
				item.More = GetMoreFieldValues(loggedInUser, moreFields, row);

				if ((item.ItemType == 30) && (item.Description != null))
				{
					int v = ((List<CBKeyValuePair>)item.Description).Count;
				}

				data.Add(item);
			}

			return data;
		}

		private bool ResultsHaveFromLinkedObjects(LoggedInUser loggedInUser, Guid resultsId, Guid parentId)
		{
			// Without both ids there is nothing to compare, so no query is run.
			if (resultsId == Guid.Empty || parentId == Guid.Empty)
				return false;

			SqlParameter[] parameters = new SqlParameter[] {
				MesaDAL.MakeInParam("@resultsId", resultsId),
				MesaDAL.MakeInParam("@parentId", parentId)
			};

			StringBuilder query = new StringBuilder();
			// FindResults is read from tempdb, so the batch switches database before the SELECT.
			query.Append("USE tempdb; ");
			query.Append("SELECT TOP 1 parentobjectid ");
			query.Append("FROM [FindResults] ");
			query.Append("WHERE searchid = @resultsId ");
			query.Append("  AND parentobjectid <> @parentId ");

			// Any saved result whose parent differs from parentId means the list mixes parents,
			// which turns on the from-linked columns.
			Guid objectId = MesaUtilsBase.ParseGuid(loggedInUser.mesaDAL.ExecuteScalar(query.ToString(), parameters));
			return (objectId != Guid.Empty);
		}

		private string GetWebFieldList(LoggedInUser loggedInUser, int objectType, int customViewId, Guid parentId, bool showFromLinked, TabularViewType viewType,
			out List<CBFieldId> descriptionFields, out List<CBFieldId> subtitleFields, out List<CBFieldId> moreFields)
		{
			// First, normalize the [MES-7218] issue, where clients are running the list from an event (ObjectLookup), we end up returning
			//  items that don't fit the current list layout and columns (mobile incompatible custom fields), so if we're using the list
			//  defaults, we get the dashboard columns instead, which are more compatible.
			ListDefault listDefault = ListDefault.DefaultFromIni;
			// Lookup lists use the dashboard defaults instead of the INI defaults when the user
			// has no saved layout.
			if (viewType == TabularViewType.Lookup)
				listDefault = ListDefault.DefaultFromDashboard;

			CBCustomizeListModel list = ListHelper.GetListSettings(loggedInUser, loggedInUser.mesaDAL, loggedInUser.UserId,
				objectType, customViewId, -1, viewType, listDefault, false);

			string descriptionFieldList = list.TitleId;
			descriptionFields = CBFieldId.ParseFieldList(descriptionFieldList);

			// The subtitle field is an array, we get the item for "infoid", we need to create a semi colon separate list
			//  string of field ids like those provided in the here info list.
			StringBuilder subtitleFieldList = new StringBuilder();
			// SubtitleIds is joined with ";" to match the format ParseFieldList reads, so
			// ["1:2","1:5"] becomes "1:2;1:5".
			if (!MesaUtilsBase.CollectionIsNullOrEmpty(list.SubtitleIds))
			{
				for (int i = 0; i < list.SubtitleIds.Length; i++)
				{
					if (subtitleFieldList.Length > 0)
						subtitleFieldList.Append(";");
					subtitleFieldList.Append(list.SubtitleIds[i]);
				}
			}

			subtitleFields = CBFieldId.ParseFieldList(subtitleFieldList.ToString());

			string moreFieldList = string.Empty;
			if (showFromLinked)
			{
				// moreFieldList is always empty here, so it gains a leading ";". For object type 2
				// the result is ";2:X;2:Y", where X and Y are the FromLinkedObject and
				// FromLinkedObjectCity item types.
				if (!moreFieldList.EndsWith(";"))
					moreFieldList += ";";
				moreFieldList += string.Format("{0}:{1};{0}:{2}", objectType, (int)ItemType.FromLinkedObject, (int)ItemType.FromLinkedObjectCity);
			}

			moreFields = CBFieldId.ParseFieldList(moreFieldList);

			// To get the fields we need (description, subtitle and the "more" fields), we have to combine the lists of field ids.
			//  The task is to make the list into a user readable field list.
			StringBuilder fieldList = new StringBuilder();

			CBFieldId fieldId = null;
			// Fields are de-duplicated by FieldId across all three lists. The first occurrence
			// fixes the column order: description, then subtitle, then more.
			Dictionary<string, bool> addedFields = new Dictionary<string, bool>();
			if (descriptionFields != null)
			{
				for (int i = 0; i < descriptionFields.Count; i++)
				{
					fieldId = descriptionFields[i];
					if (!addedFields.ContainsKey(fieldId.FieldId))
					{
						addedFields.Add(fieldId.FieldId, true);
						fieldList.AppendFormat("{0};", fieldId.GetReportingFieldId());
					}
				}
			}

			if (subtitleFields != null)
			{
				for (int i = 0; i < subtitleFields.Count; i++)
				{
					fieldId = subtitleFields[i];
					if (!addedFields.ContainsKey(fieldId.FieldId))
					{
						addedFields.Add(fieldId.FieldId, true);
						fieldList.AppendFormat("{0};", fieldId.GetReportingFieldId());
					}
				}
			}

			if (!MesaUtilsBase.CollectionIsNullOrEmpty(moreFields))
			{
				for (int i = 0; i < moreFields.Count; i++)
				{
					fieldId = moreFields[i];
					if (!addedFields.ContainsKey(fieldId.FieldId))
					{
						addedFields.Add(fieldId.FieldId, true);
						fieldList.AppendFormat("{0};", fieldId.GetReportingFieldId());
					}
				}
			}

			return fieldList.ToString();
		}

		/// <summary>
		/// Get the formatted values for the field list regardless of length.
		/// </summary>
		private CBKeyValuePairCollection GetListItemValues(MesaDAL dal, int objectType, List<CBFieldIdAndSchema> fieldList, DataRow row)
		{
			CBKeyValuePairCollection results = null;
			if (fieldList != null && row != null)
			{
				string data = string.Empty;
				if (objectType == (int)ObjectType.Activity)
				{
					// Add the items in the order suggested. Could be an empty array.
					bool isUserScheduled = MesaUtilsBase.ParseBoolean(row["isuserscheduled"], false);
					string showAs = MesaUtilsBase.ParseString(row["hidedetailsandshowas"]);

					// If the activity is not a userscheduled activity, then it's not valid to have both hideDetails and showAs at the same time, for
					// calendar events (meetings, appts, etc).
					bool forceSubjectHideDetails = (!isUserScheduled && !string.IsNullOrEmpty(showAs));
				}

				results = new CBKeyValuePairCollection();
				CBFieldIdAndSchema field;
				string colName;
				string fieldType;
				for (int i = 0; i < fieldList.Count; i++)
				{
					field = fieldList[i];

					colName = field.FieldId.GetReportingColumnName();
					data = string.Empty;
					// A field may have no column in the recordset; only columns that are present
					// are formatted.
					if (row.Table.Columns.Contains(colName))
						data = GetMobileFieldDisplayValue(dal, field.FieldId.ObjectType, field.FieldId.ItemType, row[colName], field.SchemaItem);

					// Empty formatted values are dropped, so the collection can hold fewer entries
					// than fieldList.
					if (!string.IsNullOrEmpty(data))
					{
						fieldType = field.FieldType;
						results.Add(fieldType, data);
					}
				}
			}

			return results;
		}

		/// <summary>Gets the more fields.</summary>
		/// <param name="loggedInUser">The logged in user.</param>
		/// <param name="fieldList">The field list.</param>
		/// <param name="row">The row.</param>
		private CBFieldCollection GetMoreFieldValues(LoggedInUser loggedInUser, List<CBFieldId> fieldList, DataRow row)
		{
			CBFieldCollection results = null;
			// A null field list or row gives null rather than an empty collection.
			if (fieldList != null && row != null)
			{
				results = new CBFieldCollection();
				for (int i = 0; i < fieldList.Count; i++)
				{
					if (fieldList[i].ObjectType == (int)ObjectType.Activity)
					{
						bool isUserScheduled = MesaUtilsBase.ParseBoolean(row["isuserscheduled"], false);
						string showAs = MesaUtilsBase.ParseString(row["hidedetailsandshowas"]);

						// If the activity is not a userscheduled activity, then it's not valid to have both hideDetails and showAs at the same time, for
						// calendar events (meetings, appts, etc).
						bool noPrivacy = (!isUserScheduled && !string.IsNullOrEmpty(showAs));
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Format the display value of an object item and return the string repesentation.
		/// Differs from client version, no localization or currency symbol specifics.
		/// </summary>
		/// <param name="dal">Mesa util data layer.</param>
		/// <param name="objectType">Object type of the item.</param>
		/// <param name="itemType">Item type being formatted.</param>
		/// <param name="value">Value being formatted.</param>
		/// <param name="item">Schema item being formatted.</param>
		/// <returns>Formatted value</returns>
		public static string GetMobileFieldDisplayValue(MesaDAL dal, int objectType, int itemType, object value, SchemaItem item)
		{
			// A true value in the Active item is shown as "Inactive".
			if (itemType == (int)ItemType.Active)
			{
				// Implies this is a "Delete" restoration list, active field toggle would simple display this value in base clients.
				if (MesaUtilsBase.ParseBoolean(value, false))
					return "Inactive"; 
				else
					return "Active";
			}

			if (itemType == (int)ItemType.SubType)
			{
				int subTypeId = MesaUtilsBase.ParseInteger(value, -1);
				// A negative or unparsable subtype id is not looked up and falls through to the
				// plain string at the end.
				if (subTypeId >= 0)
					return DataDictionary.SubTypeNameGet(dal, objectType, subTypeId);
			}
			else if (item != null)
			{
				// Format numbers, dates and strings specially. Numbers, common to define as strings,
                // but can be formatted specially as numbers too.
				Type type = DataDictionary.ItemCtsTypeGet(dal, objectType, itemType);
				if (type == typeof(DateTime))
				{
					DateTime dt = DateTime.MinValue;
					
					dt = MesaUtilsBase.ParseDate(value);

					// MinValue marks a value that did not parse and is shown as empty. Otherwise
					// the "s" format gives the culture-independent yyyy-MM-ddTHH:mm:ss pattern.
					if (dt != DateTime.MinValue)
						return dt.ToString("s");
					else
						return string.Empty;
				}
				
				// Validation bit 1 is tested before bit 2. With bit 1 the value is shown as stored
				// plus "%", so 12.5 gives "12.50%". With bit 2 "P2" multiplies by 100, so 0.125
				// gives "12.50%".
				if ((item.Validations & 1) != 0)
					return string.Format("{0:N2}%", value);
				if ((item.Validations & 2) != 0)
					return string.Format("{0:P2}", value);
				if (SchemaItem.IsNumeric(type))
				{
					// Integers get group separators and no decimals, so 1234 gives "1,234" under a
					// culture that groups with commas. Other numeric types get two decimals.
					if (type == typeof(int))
						return string.Format("{0:N0}", value);
					else
						return string.Format("{0:N2}", value);
				}
			}

			// Anything not handled above, including items with no schema item, is returned as its
			// plain string.
			return MesaUtilsBase.ParseString(value);
		}
		#endregion


		/// <summary>get contacts associated to an activity with no email</summary>
		/// <param name="loggedInUser">The logged in user requesting the get</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("get")]
		internal void Notify_GetContactsWithNoEmail(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// At least one parameter, the activity id, is required.
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}
			
			try
			{
				Guid activityId = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParms_NotifyGetContactsWithNoEmail.ActivityId);
				DataSet dsNoEmail = null;
				Notify_GetContactsWithNoEmail(loggedInUser, activityId, out dsNoEmail);
				
				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParams_NotifyGetContactsWithNoEmail.NoEmailList, dsNoEmail);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		public void Notify_GetContactsWithNoEmail(LoggedInUser loggedInUser, Guid objectid, out DataSet dsContacts)
		{
			// dsContacts stays null if the procedure fails, because the exception is handled here
			// rather than rethrown.
			dsContacts = null;

			try
			{
				SqlParameter[] parameters = new SqlParameter[3];
				parameters[0] = MesaDAL.MakeInParam("@activityid", SqlDbType.UniqueIdentifier, 0, objectid);
				// The attendee query returns everyone, addresses included, and those with an
				// address are removed below.
				parameters[1] = MesaDAL.MakeInParam("@includeemail", SqlDbType.Bit, 0, true);// Retrieve everyone
				parameters[2] = MesaDAL.MakeInParam("@limitlist", SqlDbType.Bit, 0, true); // only users with email

				loggedInUser.mesaDAL.RunProc("cb_Notify_GetAttendees", parameters, ref dsContacts, "Contacts");

				// Filtering only happens when the data table exists and has an "address" column.
				if (MesaUtilsBase.DSHasTableAndRowCount(dsContacts, (int)CBTableIndex.TableData, new string[] { "address" }))
				{
					// Filter out the people with an email "Address" returned by the query above, so that only the attendees
					// with no email address are returned, which is required by the client for notifications.
					DataTable dtAttendees = dsContacts.Tables[(int)CBTableIndex.TableData];
					// The loop runs backwards so that RemoveAt does not shift rows that have not
					// been checked yet.
					for (int i = dtAttendees.Rows.Count - 1; i >= 0; i--)
					{
						// remove only the attendees that are not needed
						if (!string.IsNullOrEmpty(MesaUtilsBase.ParseString(dtAttendees.Rows[i]["address"])))
							dtAttendees.Rows.RemoveAt(i);
					}
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}


		/// <summary>SetServerRegistryKeyValue</summary>
		/// <param name="loggedInUser">The logged in user requesting the set</param>
		/// <param name="input">The registry data to save</param>
		/// <returns>An error message, or an empty string on success.</returns>
		public string SetServerRegistryKeyValue(LoggedInUser loggedInUser, string input)
		{
			string result = string.Empty;
			try
			{
				SqlParameter[] parameters = new SqlParameter[2];
				parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				// The registry payload is sent as VarChar(8000), so it must fit that length.
				parameters[1] = MesaDAL.MakeInParam("@input", SqlDbType.VarChar, 8000, input);
				loggedInUser.mesaDAL.RunProc("cb_Registry_SetData", parameters);
			}
			catch (Exception error)
			{
				CustomExceptionHandler.HandleException(error);
				// The exception message is returned as the error text; an empty string means the
				// save succeeded.
				result = error.Message;
			}

			return result;
		}

		/// <summary>Handles set requests to SetServerRegistryKeyValue.</summary>
		/// <param name="loggedInUser">The logged in user requesting the set</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("set")]
		internal void Set_SetServerRegistryKeyValue(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			try
			{
				string input = (string)cbRequest.GetRequestParam(0);
				// The returned message becomes ErrorText, so a failed save reaches the client as
				// an error without throwing.
				cbResponse.ErrorText = SetServerRegistryKeyValue(loggedInUser, input);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}


		/// <summary>GetServerRegistry</summary>
		/// <param name="loggedInUser">The logged in user requesting the registry</param>
		/// <returns>The registry table, or null.</returns>
		private DataTable GetServerRegistry(LoggedInUser loggedInUser)
		{
			DataTable registryTable = null;

			try
			{
				DataSet ds = null;
				SqlParameter[] parameters = new SqlParameter[1];
				parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				loggedInUser.mesaDAL.RunProc("cb_Registry_GetData", parameters, ref ds);

				// Only the first table returned by the procedure is used; with no tables the
				// result is null.
				if (ds != null && ds.Tables.Count > 0)
					registryTable = ds.Tables[0];
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}

			return registryTable;
		}

		/// <summary>Handles get requests to GetServerRegistryKeyValue.</summary>
		/// <param name="loggedInUser">The logged in user requesting the set</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("get")]
		internal void Get_GetServerRegistry(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			try
			{
				if (cbRequest.Count < 0)
				{
					cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
					return;
				}

				DataTable registryTable = GetServerRegistry(loggedInUser);
				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam(0, registryTable);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}


		#region ACT! Import Utilities
		internal void SetACTLoginCredentials(string login, string password)
		{
			// The login and password are written to the server settings under these two keys and
			// read back by GetACTLoginCredentials, so both methods must use the same keys.
			this.SetServerSetting("ACTImportA", login);
			this.SetServerSetting("ACTImportB", password);
		}

		internal void GetACTLoginCredentials(out string login, out string password)
		{
			login = this.GetServerSetting("ACTImportA");
			password = this.GetServerSetting("ACTImportB");
		}
		#endregion


		/// <summary>GetServerRegistryKeyValue</summary>
		/// <param name="loggedInUser">The logged in user requesting the value</param>
		/// <param name="key">The registry key</param>
		/// <param name="subkey">The registry sub key</param>
		/// <param name="defaultValue">The value returned when none is stored</param>
		public string GetServerRegistryKeyValue(LoggedInUser loggedInUser, string key, string subkey, string defaultValue)
		{
			string value = string.Empty;

			StringBuilder query = new StringBuilder();
			query.Append("SELECT data ");
			query.Append("FROM dbo.Registry ");
			query.Append("WHERE userid = @userid ");
			query.Append("AND [key] = @key ");
			query.Append("AND subkey = @subkey ");

			if (query.Length > 0)
			{
				// Compose parameters and execute query
				SqlParameter[] parameters = new SqlParameter[3];
				parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
				parameters[1] = MesaDAL.MakeInParam("@key", SqlDbType.VarChar, 250, key);
				parameters[2] = MesaDAL.MakeInParam("@subkey", SqlDbType.VarChar, 250, subkey);
				DataSet ds = new DataSet();
				loggedInUser.mesaDAL.RunSqlQuery(query.ToString(), ref ds, "Value", parameters);
				// The stored value is used only when exactly one row matches. No rows or several
				// rows both fall back to defaultValue.
				if (ds.Tables.Count == 1 && ds.Tables[0].Columns.Contains("data") && ds.Tables[0].Rows.Count == 1)
				{
					value = MesaUtilsBase.ParseString(ds.Tables[0].Rows[0]["data"]);
				}
			}

			// An empty stored string also gives defaultValue, so an empty value cannot be returned
			// when defaultValue is set.
			if (string.IsNullOrEmpty(value))
				value = defaultValue;

			return value;
		}



		/// <summary>Handles get requests to get related tabs configuration.</summary>
		/// <param name="loggedInUser">The logged in user requesting the set</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("get")]
		internal void Get_GetRelatedTabsRead(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			if (cbRequest.Count < 1)
			{
				cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
				return;
			}

			try
			{
				// An unparsable object type becomes -1 and is passed on as it is.
				int formObjectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);

				DataSet data = GetRelatedTabsRead(loggedInUser, formObjectType);

				cbResponse.InitRequestParams(1);
				// The tab data slot is filled only when there are rows; otherwise the single slot
				// stays unset.
				if (MesaUtilsBase.DSHasTableAndRowCount(data, (int)CBTableIndex.TableData, 0))
					cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParams_GetRelatedTabsRead.TabData, data);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}


		/// <summary>Returns the related tabs configuration for a form object type.</summary>
		/// <param name="loggedInUser">The logged in user.</param>
		/// <param name="formObjectType">The form object type.</param>
		/// <returns>The related tabs data.</returns>
		private DataSet GetRelatedTabsRead(LoggedInUser loggedInUser, int formObjectType)
		{
			DataSet results = null;

			SqlParameter[] parameters = new SqlParameter[2];

			parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			parameters[1] = MesaDAL.MakeInParam("@formObjectType", SqlDbType.Int, 0, formObjectType);

			loggedInUser.mesaDAL.RunProc("cb_RelatedTabs_Read", parameters, ref results);

			return results;
		}

		/// <summary>Handles set requests to save related tabs configuration.</summary>
		/// <param name="loggedInUser">The logged in user requesting the set</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("set")]
		internal void Set_RelatedTabsSave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// The check for two parameters runs outside the try block, so a failure there is not
			// passed to the exception handler below.
			CBRequestBase.ValidateRequest(cbRequest, 2);

			try
			{
				int formObjectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
				string args = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

				RelatedTabsSave(loggedInUser, formObjectType, args);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}
		
		private void RelatedTabsSave(LoggedInUser loggedInUser, int formObjectType, string args)
		{
			SqlParameter[] parameters = new SqlParameter[3];

			parameters[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
			parameters[1] = MesaDAL.MakeInParam("@formobjecttype", SqlDbType.Int, 0, formObjectType);
			parameters[2] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);

			loggedInUser.mesaDAL.RunProc("cb_RelatedTabs_Save", parameters);
		}

		private void ObjectSetAs(LoggedInUser loggedInUser, int objectType, int itemType, Guid parentObjectID, Guid objectID)
		{
			SqlParameter[] parameters = new SqlParameter[4];
			parameters[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
			parameters[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
			parameters[2] = MesaDAL.MakeInParam("@parentobjectid", SqlDbType.UniqueIdentifier, 0, parentObjectID);
			parameters[3] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectID);

			loggedInUser.mesaDAL.RunProc("cb_Objects_SetAs", parameters);
		}

		/// <summary>Handles set requests related to ObjectSetAs.</summary>
		/// <param name="loggedInUser">The logged in user requesting the get</param>
		/// <param name="cbRequest">The request parameters</param>
		/// <param name="cbResponse">The response parameters</param>
		[RequestResponse("set")]
		internal void Set_ObjectSetAs(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			CBRequestBase.ValidateRequest(cbRequest, 4);

			try
			{
				// Unparsable types become -1 and are passed to cb_Objects_SetAs unchanged.
				int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
				int itemType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
				Guid parentObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2));
				Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));

				ObjectSetAs(loggedInUser, objectType, itemType, parentObjectId, objectId);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		[RequestResponse("get")]
		internal void Get_ObjectListRequest(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
			// The "as" cast gives null when the first parameter is not an ObjectListRequest, and
			// that null is passed on to GetObjectList.
			var listRequest = cbRequest.GetRequestParam(0) as ObjectListRequest;
			var listResult = ListRequestHelper.GetObjectList(loggedInUser, listRequest);

			cbResponse.InitRequestParams(1);
			cbResponse.SetRequestParam(0, listResult);
		}
	}
}
