/*
 * Serves recordset, field-value and report-metadata requests for the partial TorlaroServerData
 * class by running stored procedures and single-value queries through the logged-in user's
 * mesaDAL. Each handler marked with RequestResponseAttribute reads positional parameters from a
 * CBRequest, calls a worker method and fills the CBResponse only when the worker returns an empty
 * error string. Most workers do not throw on failure: they pass the exception to
 * CustomExceptionHandler and return its message, so an empty string means success. Recordset
 * results are post-processed so that object-typed date columns become real DateTime columns.
 * Single field values are located through DataDictionary and converted to the item's declared type
 * before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Mesa;
using AlvaNo;
using MesaUtilities;
using FindObject;

namespace Torlaro
{
    public partial class TorlaroServerData : System.IDisposable
    {
        /// <summary>
        /// Fills dsObjects with one page of records of objecttype and reports the recordset id and
        /// total row count back through the ref parameters. It returns string.Empty on success or
        /// the exception message on failure, so callers must check the returned string rather than
        /// catch. When subType is above -1 the filtered-list helper is used instead of the stored
        /// procedure, and most of the paging, sorting and filter arguments are ignored on that
        /// path.
        /// </summary>
        public static string GetRecordSet(LoggedInUser loggedInUser,
                                                ref Guid searchid,
                                                Guid objectid,
                                                int objecttype,
                                                string itemList,
                                                int startRow,
                                                int pageSize,
                                                ref DataSet dsObjects,
                                                ref int rowcount,
                                                Guid relatedto,
                                                string parentChain,
                                                string fromlinked,
                                                Guid filterid,
                                                Guid filterid2,
                                                DateTime startDate,
                                                DateTime endDate,
                                                int activeStatus,
                                                string sortby,
                                                string ascdesc,
                                                int subType)
        {
            try
            {
                // A null DataSet from the caller is replaced so that the rest of the method and
                // the caller both work with the same instance through the ref parameter.
                if (dsObjects == null)
                {
                    dsObjects = new DataSet();
                }
                // DataSet.Clear removes the rows of every table but keeps the tables themselves,
                // so rows from an earlier call cannot mix with this result.
                dsObjects.Clear();
                // On the subType path only searchid and rowcount are produced, written as out
                // values by the helper; dsObjects stays cleared and no date conversion is done.
                if (subType > -1)
                {
                    ListHelper.FilterItemListAll(loggedInUser.mesaDAL, loggedInUser.UserId,
                                                        objecttype, activeStatus,
                                                        out searchid, out rowcount,
                                                        subType);
                }
                else
                {
                    // Indices 0 through 17 are filled below, so the size constant must be at least
                    // 18. A smaller array would throw IndexOutOfRangeException, which the catch
                    // below turns into the returned message.
                    SqlParameter[] parameters = new SqlParameter[BILLINGPOPULATESECTIONS];

                    // The recordset id goes in and comes back out, so passing an existing id lets
                    // the procedure work with that recordset, and the value it writes back is read
                    // after the call.
                    parameters[0] = MesaDAL.MakeInOutParam("@recordsetid", SqlDbType.UniqueIdentifier, 0, searchid);
                    parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                    parameters[2] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectid);
                    parameters[3] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                    parameters[4] = MesaDAL.MakeInParam("@itemlist", SqlDbType.VarChar, 8000, itemList);
                    parameters[5] = MesaDAL.MakeInParam("@startrow", SqlDbType.Int, 0, startRow);
                    parameters[6] = MesaDAL.MakeInParam("@pagesize", SqlDbType.Int, 0, pageSize);
                    // Output-only parameter holding the total row count across all pages, read
                    // back after RunProc at index 7.
                    parameters[7] = MesaDAL.MakeOutParam("@rowcount", SqlDbType.Int, 0);
                    parameters[8] = MesaDAL.MakeInParam("@relatedto", SqlDbType.UniqueIdentifier, 0, relatedto);
                    parameters[9] = MesaDAL.MakeInParam("@parentchain", SqlDbType.VarChar, 8000, parentChain);
                    parameters[10] = MesaDAL.MakeInParam("@fromlinkedtypes", SqlDbType.VarChar, 250, fromlinked);
                    parameters[11] = MesaDAL.MakeInParam("@startdate", SqlDbType.DateTime, 0, startDate);
                    parameters[12] = MesaDAL.MakeInParam("@enddate", SqlDbType.DateTime, 0, endDate);
                    parameters[13] = MesaDAL.MakeInParam("@activestatus", SqlDbType.Int, 0, activeStatus);
                    parameters[14] = MesaDAL.MakeInParam("@filterid", SqlDbType.UniqueIdentifier, 0, filterid);
                    parameters[15] = MesaDAL.MakeInParam("@filterid2", SqlDbType.UniqueIdentifier, 0, filterid2);
                    parameters[16] = MesaDAL.MakeInParam("@sortby", SqlDbType.VarChar, 250, sortby);
                    parameters[17] = MesaDAL.MakeInParam("@ascdsc", SqlDbType.VarChar, 50, ascdesc);

                    // The result table is named after the object type number as text, for example
                    // object type 5 gives a table named "5".
                    string tableName = string.Format("{0}", objecttype);

                    loggedInUser.mesaDAL.RunProc("cb_Reporting_GetRecordset", parameters, ref dsObjects, tableName);

                    // Output values are read only after RunProc returns. The parse helpers turn a
                    // DBNull or missing value into a Guid or into 0 for the row count instead of
                    // throwing.
                    searchid = MesaUtils.ParseGuid(parameters[0].Value);
                    rowcount = MesaUtils.ParseInteger(parameters[7].Value, 0);

                    // Activity results take their own conversion path for all-day events, so the
                    // generic date conversion below is never applied to them.
                    if (objecttype == ObjectType.Activity)
                    {
                        // All day events are returned in UTC format.  This 
                        // code converts them to the local time zone.
                        ConvertAllDayEvents(loggedInUser,
                                            ref dsObjects);
                    }
                    else if (MesaUtils.DSHasTableAndRowCount(dsObjects, 0, 0))
                    {
                        // Now go through the retrieved DataTable and convert
                        // any columns into the correct datatype.
                        DataTable reportingTable = dsObjects.Tables[0];
                        // Only the first table is converted; reportingTable is passed by ref, but
                        // the method changes the columns in place on that same table.
                        ConvertReportingDateFields(loggedInUser, ref reportingTable);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged through the shared handler and its message becomes the
                // return value, leaving searchid and rowcount with whatever values they held when
                // the failure occurred.
                CustomExceptionHandler.HandleException(ex);
                return ex.Message;
            }
            // An empty string is the success signal that Get_Recordset checks with
            // ErrorText.Length.
            return string.Empty;
        }

        // Parse everything out of the reporting column name and convert
        // it to the correct datatype.
        private static void ConvertReportingDateFields(LoggedInUser loggedInUser,
                                                    ref DataTable reportingTable)
        {
            // Each untyped column whose name parses as a reporting field of DateTime type is
            // replaced by a typed DateTime column at the same position and with the same name.
            // Columns already typed, names that do not parse, and non-date fields are left as they
            // are.
            DataColumn dc = null;
            string dcName = String.Empty;

            DataColumn newCol = null;
            DataRow dr = null;

            int objectType;
            int itemType;
            string criteria;

            // dtVal and withTime are reused for every column and row; both are reassigned before
            // use, so stale values from a previous column never leak into the next one.
            DateTime dtVal = DateTime.MinValue;
            bool withTime = false;

            // Loop through column array showing each column name.
            for (int currentIndex = reportingTable.Columns.Count - 1;
                        currentIndex >= 0;
                        currentIndex--)
            {
                // The loop runs from the last column to the first. The new column is swapped into
                // the current index and the old one removed, so the indices still to be visited,
                // all lower, never shift.
                dc = reportingTable.Columns[currentIndex];
                // Only columns the procedure returned as System.Object are candidates; a column
                // already typed by the data adapter is skipped.
                if (dc.DataType == typeof(object))
                {
                    dcName = dc.ColumnName;

                    // The column name encodes the object type, item type and criteria.
                    // ParseReportingField returns false when the name is not a reporting field,
                    // and such columns are left untouched.
                    if (DataDictionary.ParseReportingField(loggedInUser.mesaDAL, dcName, out objectType, out itemType, out criteria))
                    {
                        // Only items whose CTS type is DateTime are rebuilt; text, numeric and
                        // other object-typed columns keep their System.Object type.
                        if (DataDictionary.ItemCtsTypeGet(loggedInUser.mesaDAL, objectType, itemType) == typeof(DateTime))
                        {
                            // Create new column.
                            newCol = new DataColumn(Guid.NewGuid().ToString(),
                                                    typeof(DateTime));
                            // A temporary random Guid name avoids a clash with dcName, which is
                            // still in use until the old column is removed and the name is moved
                            // over.
                            withTime = DataDictionary.IsDateWithTime(loggedInUser.mesaDAL, objectType, itemType);

                            // DateTimeMode decides how the column's values are serialized with the
                            // DataSet: items with a time are treated as local, date-only items as
                            // UTC.
                            if (withTime)
                            {
                                newCol.DateTimeMode = DataSetDateTime.UnspecifiedLocal;
                            }
                            else
                            {
                                newCol.DateTimeMode = DataSetDateTime.Utc;
                            }

                            // Adding the column appends it at the end. SetOrdinal then moves it to
                            // the old column's index, pushing the old column one place to the
                            // right until it is removed.
                            reportingTable.Columns.Add(newCol);
                            // Move it to the correct spot.
                            newCol.SetOrdinal(dc.Ordinal);

                            // Copy the values
                            for (int currentRow = 0;
                                        currentRow < reportingTable.Rows.Count;
                                        currentRow++)
                            {
                                // Rows are read by DataColumn rather than by name, because at this
                                // point two columns could be reached from the row and only dc
                                // holds the source values.
                                dr = reportingTable.Rows[currentRow];
                                // ParseDate yields DateTime.MinValue for DBNull or unparseable
                                // values. Such rows are skipped, so their new cell keeps the
                                // column default, which is DBNull.
                                dtVal = MesaUtils.ParseDate(dr[dc]);
                                // If it has no time and is midnight date time,
                                // we assume it is because Dundas does not
                                // support "Date" data types.  So we leave off
                                // the time and pretend it is a date.
                                if (dtVal != DateTime.MinValue)
                                {
                                    // With time the value is copied unchanged. Without time, .Date
                                    // drops the time part, so a value of 14:30 on some day becomes
                                    // midnight of that same day.
                                    if (withTime)
                                    {
                                        dr[newCol] = dtVal;
                                    }
                                    else
                                    {
                                        dr[newCol] = dtVal.Date;
                                    }
                                }
                            }
                            // Remove old column.
                            reportingTable.Columns.Remove(dc);
                            // Change name to new value
                            newCol.ColumnName = dcName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that needs only an object type, item list and paging values. It
        /// fills every other filter with an empty value and always takes the stored-procedure path,
        /// because it passes -1 as subType.
        /// </summary>
        public string GetRecordSet(LoggedInUser loggedInUser,
                                        ref Guid searchid,
                                        int objecttype,
                                        string itemList,
                                        int startRow,
                                        int pageSize,
                                        ref DataSet dsObjects,
                                        ref int rowcount)
        {
            // Unlike the static worker, this overload throws instead of returning an error string
            // when no user is given.
            if (loggedInUser == null)
            {
                throw new ArgumentException("User is not logged in.");
            }

            DateTime startDate = new DateTime();
            DateTime endDate = new DateTime();

            // The date range is set to today; GetDateRange fills both values through the ref
            // parameters before they are passed on.
            MesaUtils.GetDateRange(ref startDate,
                                    ref endDate,
                                    DateRange.Today);

            // The arguments are passed in this order: Guid.Empty for objectid, relatedto, filterid
            // and filterid2, empty strings for parentchain, linked types and sort values,
            // ActiveStatus.All, and -1 so the ListHelper branch is never taken.
            return GetRecordSet(loggedInUser,
                                    ref searchid,
                                    Guid.Empty,
                                    objecttype,
                                    itemList,
                                    startRow,
                                    pageSize,
                                    ref dsObjects,
                                    ref rowcount,
                                    Guid.Empty,
                                    String.Empty,
                                    String.Empty,
                                    Guid.Empty,
                                    Guid.Empty,
                                    startDate,
                                    endDate,
                                    ((int)ActiveStatus.All),
                                    String.Empty,
                                    String.Empty,
                                    -1);
        }

        /// <summary>
        /// Handler for a paged recordset request. It reads every filter from the request by its
        /// positional index, calls the static GetRecordSet and, on success, returns three values in
        /// the order searchId, DataSet, row count.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_Recordset(LoggedInUser loggedInUser,
                                                CBRequest cbRequest,
                                            ref CBResponse cbResponse)
        {
            try
            {
                DataSet dsObjects = new DataSet("objects");
                // Every parameter goes through a Parse helper, so a missing or malformed value
                // becomes Guid.Empty, 0, an empty string or DateTime.MinValue instead of an
                // exception. ActiveStatus instead falls back to ActiveStatus.All.
                Guid searchId = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.SearchID));
                Guid objectId = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.ObjectID));
                int objectType = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.ObjectType), 0);
                string itemList = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.ItemList));
                int startRow = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.StartRow), 0);
                int pageSize = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.PageSize), 0);
                Guid relatedTo = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.RelatedTo));
                string parentChain = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.ParentChain));
                string linkedTypes = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.LinkedTypes));
                Guid filterid = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.FilterID));
                Guid filterid2 = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.FilterID2));
                DateTime startDate = MesaUtils.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.StartDate));
                DateTime endDate = MesaUtils.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.EndDate));
                int activeStatus = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.ActiveStatus), ((int)ActiveStatus.All));
                string sortBy = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.SortBy));
                string ascDsc = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ReportRecordset.AscDsc));
                // -1 keeps the stored-procedure path when the request does not carry a SubType
                // value.
                int subType = -1;
                // Requests with fewer parameters than the SubType index are still accepted; the
                // count check keeps GetRequestParamInt from reading past the end.
                if (cbRequest.Count > (int)RequestResponseParameters.RequestParms_Get_ReportRecordset.SubType)
                {
                    // Subtype is only used if activeStatus is set to filteredobjects
                    // it overrides the rest of the data.
                    subType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParms_Get_ReportRecordset.SubType, -1);
                }
                int rowcount = 0;
                // The worker's return value goes straight into ErrorText: empty on success, the
                // exception message on failure.
                cbResponse.ErrorText = GetRecordSet(loggedInUser,
                                                    ref searchId,
                                                    objectId,
                                                    objectType,
                                                    itemList,
                                                    startRow,
                                                    pageSize,
                                                    ref dsObjects,
                                                    ref rowcount,
                                                    relatedTo,
                                                    parentChain,
                                                    linkedTypes,
                                                    filterid,
                                                    filterid2,
                                                    startDate,
                                                    endDate,
                                                    activeStatus,
                                                    sortBy,
                                                    ascDsc,
                                                    subType);

                // The response parameters are set only on success, so a failed call returns an
                // error text and no data.
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(3);
                    cbResponse.SetRequestParam(0, searchId);
                    cbResponse.SetRequestParam(1, dsObjects);
                    cbResponse.SetRequestParam(2, rowcount);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

        }

        /// <summary>
        /// Handler that returns the value of one field of one object. It needs at least three
        /// request parameters (object id, object type, field type) and asks for no child field.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_FieldValue(LoggedInUser loggedInUser,
                                                CBRequest cbRequest,
                                                ref CBResponse cbResponse)
        {
            // Too few parameters ends the call with the shared error text before anything is
            // parsed or queried.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            try
            {
                Guid objectId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Get_FieldValue.ObjectID);
                int objectType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_FieldValue.ObjectType, 0);
                int fieldType = cbRequest.GetRequestParamInt(RequestResponseParameters.RequestParams_Get_FieldValue.FieldType, 0);
                // A childFieldType of 0 means LineItem and MultiLine fields use the built-in child
                // defaults, while ChildList fields resolve to no table and yield null.
                object retVal = GetFieldValue(loggedInUser.mesaDAL, objectId, objectType, fieldType, 0);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, retVal);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Looks up a single stored value of fieldType on objectId and returns it converted to the
        /// item's type. It returns null when dal is null, when fieldType is not above 0, when no
        /// table and column can be resolved, or when a lookup or company/contact reference is
        /// empty. It first tries the Activity table, then the Objects property columns, then a
        /// table chosen by the item's control type, and finally a child table from DataDictionary.
        /// </summary>
        private static object GetFieldValue(MesaDAL dal,
                                                    Guid objectId,
                                                    int objectType,
                                                    int fieldType,
                                                    int childFieldType)
        {
            if (dal != null)
            {
                if (fieldType > 0)
                {
                    // Guid object reference uses the object id field.
                    if (fieldType == ComponentType.Object)
                    {
                        // For the Object component type the answer is the object id itself, so no
                        // query is run.
                        return objectId;
                    }

                    string retValItem = string.Empty;
                    string tableName = string.Empty;

                    // Default key column and type column used by the generic and ObjectItemXRef
                    // queries. Branches that need different columns override them, and setting
                    // typeColumn to null drops the type filter from the WHERE clause.
                    string retTable = "objectid";
                    string typeColumn = "type";
                    int retType = -1;
                    ItemCtrlType retCtrlType = (ItemCtrlType)(-1);

                    // For activities, fieldType is first matched against the well-known Activity
                    // columns. If GetActivityColumn returns an empty name, tableName stays empty
                    // and the generic resolution below runs.
                    if (objectType == ObjectType.Activity)
                    {
                        retValItem = DataDictionary.GetActivityColumn(fieldType);
                        // We only use the activty table if it is a "well known" activity column.
                        if (!string.IsNullOrEmpty(retValItem))
                        {
                            typeColumn = null;
                            tableName = "dbo.Activities";
                        }
                    }

                    // This is reached for all non-activity objects and for activity fields that
                    // are not well-known columns.
                    if (string.IsNullOrEmpty(tableName))
                    {
                        // Fields can refer to an ObjectProperty field
                        // "well known" values are converted to the item type.
                        string objectColumn = DataDictionary.GetProperyColumn(fieldType);
                        if (!string.IsNullOrEmpty(objectColumn))
                        {
                            tableName = "dbo.Objects";
                            typeColumn = null;
                            retValItem = objectColumn;
                        }
                        else
                        {
                            // The control type picks the storage table and value column. Control
                            // types not listed in the switch leave tableName empty, and the method
                            // returns null.
                            retCtrlType = DataDictionary.ItemCtrlTypeGet(dal, objectType, fieldType);
                            switch (retCtrlType)
                            {
                                case ItemCtrlType.TextChar:
                                    {
                                        retValItem = "val";
                                        tableName = "dbo.ObjectItemXRef";
                                        break;
                                    }
                                case ItemCtrlType.TextLong:
                                    {
                                        retValItem = "valtext";
                                        tableName = "dbo.ItemsBulk";
                                        break;
                                    }
                                case ItemCtrlType.Lookup:
                                    {
                                        retValItem = "objectid";
                                        tableName = "dbo.ObjectLookups";

                                        // Lookup rows are keyed by parentid and typed by itemtype.
                                        // The selected objectid is a reference that is resolved to
                                        // a name below.
                                        retTable = "parentid";
                                        typeColumn = "itemtype";
                                        break;
                                    }
                                case ItemCtrlType.ChildList:
                                    {
                                        // ChildList sets only the type to look up; with a
                                        // childFieldType of 0 the child-table block is skipped and
                                        // no query is made.
                                        retType = 53;
                                        break;
                                    }
                                case ItemCtrlType.LineItem:
                                    {
                                        retType = 58;
                                        // LineItem and MultiLine give a default child field when
                                        // the caller passes none, so Get_FieldValue calls for
                                        // these types still resolve a child table.
                                        if (childFieldType <= 0)
                                        {
                                            childFieldType = 1035;
                                        }
                                        break;
                                    }
                                case ItemCtrlType.MultiLine:
                                    {
                                        retType = 7;
                                        if (childFieldType <= 0)
                                        {
                                            childFieldType = 1259;
                                        }
                                        break;
                                    }
                            }
                        }
                    }

                    // For child types, GetTableInformation replaces the table and value column.
                    // The key becomes relatedid and the type filter is itemtype, compared with the
                    // parent fieldType through @fieldType.
                    if (retType > 0 && childFieldType > 0)
                    {
                        retTable = "relatedid";
                        typeColumn = "itemtype";
                        string hostColumn;
                        DataDictionary.GetTableInformation(dal, retType, childFieldType, out tableName, out hostColumn, out retValItem);
                    }
                    // A query runs only when both a value column and a table were resolved;
                    // otherwise execution falls through to the final return null.
                    if (!string.IsNullOrEmpty(retValItem) && !string.IsNullOrEmpty(tableName))
                    {
                        StringBuilder sbSQL = new StringBuilder();
                        // Table and column names are formatted into the SQL text and come only
                        // from constants or DataDictionary, while the object id and field type are
                        // passed as SQL parameters. TOP 1 means that when several rows match, one
                        // is returned.
                        sbSQL.AppendFormat("SELECT TOP 1 {0} ", retValItem);
                        sbSQL.AppendFormat("FROM {0} ", tableName);
                        sbSQL.AppendFormat("WHERE {0} = @objectId ", retTable);
                        if (!string.IsNullOrEmpty(typeColumn))
                        {
                            sbSQL.AppendFormat("AND {0} = @fieldType ", typeColumn);
                        }

                        // @fieldType is always supplied even when typeColumn is null and the SQL
                        // does not reference it.
                        SqlParameter[] parametersSQL = new SqlParameter[] {     MesaDAL.MakeInParam("@objectId", objectId),
                                                                                MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType)};
                        object retVal = dal.ExecuteScalar(sbSQL.ToString(), parametersSQL);
                        // Lookup values are resolved in two steps: the stored objectid is looked
                        // up by GetNameGuidType. An empty or unparseable id skips this and returns
                        // null at the end.
                        if (retCtrlType == ItemCtrlType.Lookup)
                        {
                            // This is a 2-step query, turn the object reference id into the
                            // value.
                            Guid fieldId = MesaUtils.ParseGuid(retVal);
                            if (fieldId != Guid.Empty)
                            {
                                // The returned value is whatever GetNameGuidType gives for that
                                // id, not the raw Guid read by the query.
                                return ServerHelper.GetNameGuidType(dal, fieldId);
                            }
                        }
                        else if (fieldType == ((int)(DataDictionary.ReservedCriteriaTypes.CompanyId)) ||
                                    fieldType == ((int)(DataDictionary.ReservedCriteriaTypes.ContactId)))
                        {
                            // Company and contact fields hold an object reference, so they are
                            // resolved by name the same way as lookups; an empty Guid also yields
                            // null.
                            Guid compid = MesaUtils.ParseGuid(retVal);
                            if (compid != Guid.Empty)
                            {
                                return ServerHelper.GetNameGuidType(dal, compid);
                            }
                        }
                        else
                        {
                            // Child values are converted against the child type and child field,
                            // because their schema item belongs to the child, not to the parent
                            // object.
                            if (retType > 0 && childFieldType > 0)
                            {
                                ConvertFieldValue(dal, retType, childFieldType, ref retVal);
                            }
                            else
                            {
                                ConvertFieldValue(dal, objectType, fieldType, ref retVal);
                            }

                            return retVal;
                        }
                    }
                }
            }
            // Single exit for every case that resolves nothing.
            return null;
        }

        /// <summary>
        /// Converts val in place to the CTS type of the schema item for objectType and itemType.
        /// null and DBNull values, and items that have no schema entry, are left unchanged. If a
        /// parse reports failure or a conversion throws, val becomes null rather than keeping the
        /// raw value.
        /// </summary>
        public static void ConvertFieldValue(MesaDAL dal,
                                                int objectType,
                                                int itemType,
                                                ref object val)
        {
            if (val != null && val != System.DBNull.Value)
            {
                // The schema item supplies both the target type and the control type used to
                // decide on line-break normalisation.
                SchemaItem si = DataDictionary.ItemGet(dal, objectType, itemType);
                if (si != null)
                {
                    Type retType = si.GetCtsType();
                    bool conversionWorked = true;
                    try
                    {
                        // Strings are always produced with ToString. Only TextLong values get
                        // their line breaks rewritten.
                        if (retType == typeof(string))
                        {
                            string retVal = val.ToString();
                            if (si.CtrlType == (int)ItemCtrlType.TextLong && !string.IsNullOrEmpty(retVal))
                            {
                                // Environment.NewLine is replaced first so a \r\n pair becomes one
                                // marker, not two. For example, with a NewLine of \r\n,
                                // "a\r\nb\nc\rd" becomes "a\r\nb\r\nc\r\nd", so every break ends
                                // up in the same form.
                                string lineBreak = "**CBLINEBREAK**";
                                // Each kind of line break is first replaced by the
                                // **CBLINEBREAK** marker and then turned into the
                                // environment's line break.
                                retVal = retVal.Replace(Environment.NewLine, lineBreak);
                                retVal = retVal.Replace("\n", lineBreak);
                                retVal = retVal.Replace("\r", lineBreak);

                                retVal = retVal.Replace(lineBreak, Environment.NewLine);
                            }
                            val = retVal;
                        }
                        else if (retType == typeof(int))
                        {
                            // Each Parse helper reports success through conversionWorked; a false
                            // value sends val to null in the check after the try block.
                            val = MesaUtils.ParseInteger(val, ref conversionWorked);
                        }
                        else if (retType == typeof(DateTime))
                        {
                            val = MesaUtils.ParseDate(val, ref conversionWorked);
                        }
                        else if (retType == typeof(Guid))
                        {
                            val = MesaUtils.ParseGuid(val, ref conversionWorked);
                        }
                        else if (retType == typeof(decimal))
                        {
                            val = MesaUtils.ParseDecimal(val,
                                                                out conversionWorked);
                        }
                        else if (retType == typeof(double))
                        {
                            val = MesaUtils.ParseDouble(val,
                                                            out conversionWorked);
                        }
                        else if (retType == typeof(bool))
                        {
                            // The boolean is assigned only on success. On failure val keeps the
                            // raw value briefly, but the check below then sets it to null.
                            bool boolVal = MesaUtils.ParseBoolean(val, ref conversionWorked);
                            if (conversionWorked)
                            {
                                val = boolVal;
                            }
                        }
                        else
                        {
                            // Any other CTS type uses Convert.ChangeType, which throws on an
                            // incompatible value; the catch turns that into a failed conversion.
                            val = Convert.ChangeType(val, retType);
                        }
                    }
                    catch
                    {
                        // Exceptions are not logged or rethrown here; they only mark the
                        // conversion as failed.
                        conversionWorked = false;
                    }
                    if (!conversionWorked)
                    {
                        val = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the billable objects as a single key-value collection response parameter. There
        /// is no try/catch, so an exception from the helper goes to this method's caller.
        /// </summary>
        public void GetBillableObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // AllowMultiple defaults to false when the request does not supply it.
            bool allowMultiple = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Get_BillableObject.AllowMultiple, false);

            CBKeyValuePairCollection colBillableObjects = ServerHelper.GetBillableObject(loggedInUser.mesaDAL, allowMultiple);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, colBillableObjects);
        }


        /// <summary>
        /// Loads a stored data-view query and turns its saved conditions into Condition objects,
        /// using the field list for objectType. status and classes come back from the stored query
        /// and are 0 and empty when it has none.
        /// </summary>
        private static List<Condition> ReadStoredQuery(LoggedInUser loggedInUser,
                                                    int objectType,
                                                    int storedQueryID,
                                                    out int status,
                                                    out string classes)
        {
            status = 0;
            classes = string.Empty;
            // GetDataViewQueryRead fills status, classes and the conditions DataSet through ref; a
            // query that does not exist leaves them empty rather than failing.
            DataSet dsConditions = new DataSet();
            // Query exists, get stored values.  If the query does not exist,
            // we will get back everything empty and no conditions, just like creating
            // a new stored Query.
            GetDataViewQueryRead(loggedInUser, storedQueryID, ref status, ref classes, ref dsConditions);
            // Get the correct list of fields based on objectType.
            List<Field> columns = new List<Field>();
            // The field list must be loaded before the conditions are built, because
            // GetConditionsList matches each condition against these columns.
            DataViewLoadFields(loggedInUser, objectType, ref columns);
            // The same conditions DataSet and field list feed the condition builder together with
            // the shared schema instance.
            return FindObjectWorker.GetConditionsList(MesaSchema.Instance, columns, dsConditions);
        }

        /// <summary>
        /// Runs a stored data-view query as a search and returns the resulting search id, so the
        /// caller can page through it like any other recordset. The order is read conditions, build
        /// the argument and filter lists, then call Find.
        /// </summary>
        public static Guid RunStoredQuery(LoggedInUser loggedInUser, int objectType, int storedQueryID)
        {
            Guid searchId = Guid.Empty;
            int status = 0;
            string classes = string.Empty;

            List<Condition> lsCond = ReadStoredQuery(loggedInUser, objectType, storedQueryID, out status, out classes);
            // The conditions become the argument list, while status and classes become a separate
            // filter list; both are plain strings handed to Find.
            string argList = FindObjectWorker.BuildArgumentList(objectType, lsCond);
            string filterList = FindObjectWorker.BuildFilterList(status, classes);
            int count = 0;
            // searchId starts as Guid.Empty and is whatever Find writes back through the ref
            // parameter; count is filled but not returned.
            Find(loggedInUser, argList, filterList, 20, loggedInUser.UserId, ref searchId, ref count);
            return searchId;
        }

        /// <summary>
        /// Fills dsObjects with the items linked to relatedto through the
        /// cb_TabularView_GetLinkedItems procedure and writes the recordset id back through
        /// recordsetid. It returns string.Empty on success or the exception message on failure.
        /// </summary>
        public static string GetSlimLinkedRecordset(LoggedInUser loggedInUser,
                                                Guid relatedto,
                                                string parentChain,
                                                int activeStatus,
                                                ref Guid recordsetid,
                                                ref DataSet dsObjects)
        {
            string ret = string.Empty;
            try
            {
                // Unlike GetRecordSet, an existing DataSet is not cleared before the procedure
                // fills it.
                if (dsObjects == null)
                {
                    dsObjects = new DataSet();
                }
                // Exactly five parameters, at indices 0 through 4, matching the size of this
                // array.
                SqlParameter[] parameters = new SqlParameter[5];

                parameters[0] = MesaDAL.MakeInOutParam("@recordsetid", SqlDbType.UniqueIdentifier, 0, recordsetid);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parameters[2] = MesaDAL.MakeInParam("@relatedto", SqlDbType.UniqueIdentifier, 0, relatedto);
                parameters[3] = MesaDAL.MakeInParam("@parentchain", SqlDbType.VarChar, 8000, parentChain);
                parameters[4] = MesaDAL.MakeInParam("@activestatus", SqlDbType.Int, 0, activeStatus);

                // Results are written to a table named "slimlinked" in dsObjects.
                loggedInUser.mesaDAL.RunProc("cb_TabularView_GetLinkedItems", parameters, ref dsObjects, "slimlinked");

                // The recordset id is read back only after a successful call; on failure the catch
                // returns before this line and recordsetid keeps its input value.
                recordsetid = MesaUtils.ParseGuid(parameters[0].Value);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // As in GetRecordSet, the message is returned instead of thrown, and the caller
                // stores it as ErrorText.
                return ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Handler for a linked-items request. It needs at least three parameters and, on success,
        /// returns the DataSet first and the recordset id second, the reverse of the order used by
        /// Get_Recordset.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_SlimLinkedRecordset(LoggedInUser loggedInUser,
                                                CBRequest cbRequest,
                                                ref CBResponse cbResponse)
        {
            // The count is checked before the try block, so a short request gets the shared error
            // text and never reaches the database.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            // The recordset id always starts as Guid.Empty here, so the procedure receives an
            // empty id as its input value.
            Guid searchId = Guid.Empty;
            try
            {
                DataSet dsObjects = new DataSet("objects");
                Guid relatedTo = MesaUtils.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_SlimLinkedRecordset.RelatedTo));
                string parentChain = MesaUtils.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_SlimLinkedRecordset.ParentChain));
                int activeStatus = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_SlimLinkedRecordset.ActiveStatus), ((int)ActiveStatus.All));

                // The worker's return value becomes ErrorText: empty on success, the exception
                // message otherwise.
                cbResponse.ErrorText = GetSlimLinkedRecordset(loggedInUser, relatedTo, parentChain, activeStatus, ref searchId, ref dsObjects);

                if (cbResponse.ErrorText.Length == 0)
                {
                    // Two response parameters are set, and only when no error text was produced.
                    cbResponse.InitRequestParams(2);
                    cbResponse.SetRequestParam(0, dsObjects);
                    cbResponse.SetRequestParam(1, searchId);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Returns the stored definition of one report as a string. The caller needs at least one
        /// parameter and the View_Reports right; the permission check comes before any report data
        /// is read.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_GetReportDefinition(LoggedInUser loggedInUser,
                                            CBRequest cbRequest,
                                            ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                // Without the right, the response carries only the error text and no report data.
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.View_Reports))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }
                // A missing or unparseable report id becomes -1 and is still passed to the
                // procedure.
                int reportID = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_GetReportDefinition.ReportID), -1);
                // GetReportDefinition does not catch, so a database error goes to the catch of
                // this handler instead of becoming ErrorText.
                string reportDefinition = GetReportDefinition(loggedInUser, reportID);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, reportDefinition);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Runs cb_Reporting_GetReportDefinition and returns its scalar result as a string through
        /// ParseString.
        /// </summary>
        private string GetReportDefinition(LoggedInUser loggedInUser,
                                            int reportID)
        {
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportID) };

            // ParseString converts the scalar result, which may be null or DBNull, to a string.
            return MesaUtils.ParseString(loggedInUser.mesaDAL.ExecuteScalarProc("cb_Reporting_GetReportDefinition", parameters));
        }

        /// <summary>
        /// Fills dsReportInfo with the ReportList table for reportID as seen by the current user.
        /// It returns string.Empty or the exception message, creating the DataSet if the caller
        /// passed null.
        /// </summary>
        private string GetReportInfo(LoggedInUser loggedInUser,
                                            int reportID,
                                            ref DataSet dsReportInfo)
        {
            string ret = string.Empty;

            try
            {
                if (dsReportInfo == null)
                {
                    dsReportInfo = new DataSet();
                }
                SqlParameter[] parameters = new SqlParameter[] {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId),
                    MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportID) };
                // The user id is passed along with the report id, so the procedure can select rows
                // for that user.
                loggedInUser.mesaDAL.RunProc("cb_Reporting_GetReport", parameters, ref dsReportInfo, "ReportList");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Handler returning the report-info DataSet as the single response parameter. It needs at
        /// least one request parameter and the View_Reports right.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_ReportInfo(LoggedInUser loggedInUser,
                                            CBRequest cbRequest,
                                            ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.View_Reports))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }
                // The report id defaults to -1 when missing or unparseable.
                int reportID = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_ReportInfo.ReportID), -1);
                DataSet dsReportInfo = new DataSet();
                cbResponse.ErrorText = GetReportInfo(loggedInUser,
                                                        reportID,
                                                        ref dsReportInfo);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsReportInfo);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        private string GetSubReportInfo(LoggedInUser loggedInUser,
                                            int reportID,
                                            bool bMaster,
                                            ref DataSet dsReportInfo)
        {
            string ret = string.Empty;

            try
            {
                if (dsReportInfo == null)
                {
                    dsReportInfo = new DataSet();
                }
                SqlParameter[] parameters = new SqlParameter[] {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId),
                    MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportID),
                    MesaDAL.MakeInParam("@master", SqlDbType.Bit, 0, bMaster) };
                // The table is named "SubReportInfo" inside the DataSet that is returned to the
                // caller.
                loggedInUser.mesaDAL.RunProc("cb_Reporting_GetSubReport",
                                                parameters,
                                                ref dsReportInfo,
                                                "SubReportInfo");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Handler for sub-report info. It needs at least two parameters and the View_Reports
        /// right, and on success returns the DataSet as the single response parameter.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_SubReportInfo(LoggedInUser loggedInUser,
                                                CBRequest cbRequest,
                                                ref CBResponse cbResponse)
        {
            try
            {
                // Two parameters are required because both the report id and the Master flag are
                // read.
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.View_Reports))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }
                DataSet dsReportInfo = new DataSet();
                int reportID = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_SubReportInfo.ReportID), -1);
                // The Master flag is parsed without an explicit default, unlike the flags in
                // Get_ReportCriteria.
                bool bMaster = MesaUtils.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_SubReportInfo.Master));
                cbResponse.ErrorText = GetSubReportInfo(loggedInUser,
                                                        reportID,
                                                        bMaster,
                                                        ref dsReportInfo);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsReportInfo);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Fills dsConditions with the ReportConditions table for a report or sub-report. It
        /// returns string.Empty or the exception message, creating the DataSet when null is passed.
        /// </summary>
        private string GetReportCriteria(LoggedInUser loggedInUser,
                                            int reportID,
                                            bool bSubreport,
                                            bool bGetDefault,
                                            ref DataSet dsConditions)
        {
            string ret = string.Empty;

            try
            {
                if (dsConditions == null)
                {
                    dsConditions = new DataSet();
                }
                SqlParameter[] parameters = new SqlParameter[3];
                Guid userID = loggedInUser.UserId;
                // When bGetDefault is set, Guid.Empty is sent as @userid instead of the caller's
                // id, so the procedure is not asked for this user's criteria.
                if (bGetDefault)
                {
                    userID = Guid.Empty;
                }
                // Indices 0 through 2 fill the three-slot array exactly.
                parameters[0] = MesaDAL.MakeInParam("@reportid", SqlDbType.Int, 0, reportID);
                parameters[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userID);
                parameters[2] = MesaDAL.MakeInParam("@subreport", SqlDbType.Bit, 0, bSubreport);

                loggedInUser.mesaDAL.RunProc("cb_Reporting_GetCriteria",
                                                parameters,
                                                ref dsConditions,
                                                "ReportConditions");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Handler for report criteria. It needs at least three parameters and the View_Reports
        /// right, and on success returns the conditions DataSet as the single response parameter.
        /// </summary>
        [RequestResponseAttribute(RequestBase.Get)]
        internal void Get_ReportCriteria(LoggedInUser loggedInUser,
                                                CBRequest cbRequest,
                                                ref CBResponse cbResponse)
        {
            try
            {
                // Three parameters are required: report id, sub-report flag and default flag.
                if (cbRequest.Count < 3)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.View_Reports))
                {
                    cbResponse.ErrorText = "You do not have rights to run reports";
                    return;
                }
                DataSet dsConditions = new DataSet();
                int reportID = MesaUtils.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_ReportCriteria.ReportID), -1);
                // Both flags default to false, so a request that sends unparseable values gets the
                // current user's criteria for the main report.
                bool bSubreport = MesaUtils.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_ReportCriteria.SubReport), false);
                bool bGetDefault = MesaUtils.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_ReportCriteria.GetDefault), false);
                cbResponse.ErrorText = GetReportCriteria(loggedInUser,
                                                        reportID,
                                                        bSubreport,
                                                        bGetDefault,
                                                        ref dsConditions);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsConditions);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
    }
}
