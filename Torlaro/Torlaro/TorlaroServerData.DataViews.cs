/*
 * Serves the client's data-view, stored-query, find-result and duplicate requests by turning
 * request parameters into stored-procedure or SQL calls through the logged-in user's mesaDAL. Most
 * request handlers check the parameter count and parse values by position. They then call a
 * private worker that builds a SqlParameter array, runs the call and returns an error string that
 * is empty on success. The handler copies that string into cbResponse.ErrorText and fills response
 * items only when it is empty. Workers that take GUID lists join them into comma-separated strings
 * and send them in chunks sized to fit an 8000-character VarChar parameter. Saving a stored query
 * reads formulas, saves the header, rewrites its args and filter columns from the loaded fields
 * and conditions, then starts formula processing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Web;
//
using Mesa;
using TorlaroWebBase;
using MesaUtilities;
using MergeDataLib;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {

        #region JQuery

        /// <summary>
        /// Returns the quick-field set for one object type and the current user. It expects one
        /// request parameter, the object type, and puts the filled DataSet in response item 0 only
        /// when the worker reports no error.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DataViewGetQuickFields(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Too few parameters sets the error text and returns without touching the database or
            // the response items.
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid userId = loggedInUser.UserId;
                // The user id always comes from the logged-in session and never from the request,
                // so a caller can only read their own quick fields.
                int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));

                DataSet dsFields = new DataSet();
                cbResponse.ErrorText = this.DataViewGetQuckFields
                    (loggedInUser, userId, objecttype, ref dsFields);
                // An empty error string means success; on failure the response keeps no items and
                // carries only the message.
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsFields);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Stores the user's quick-field list for an object type through cb_QuickFields_Set. It
        /// returns an empty string on success or the exception message after logging it, so callers
        /// never see the exception itself.
        /// </summary>
        private string SetQuickFields
            (LoggedInUser loggedInUser, Guid userId, int objecttype, string args)
        {
            string errorText = string.Empty;
            try
            {

                SqlParameter[] parms = new SqlParameter[3];
                parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
                parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                // The fields string is sent as VarChar(8000), so the client's list must fit that
                // size.
                parms[2] = MesaDAL.MakeInParam("@fields", SqlDbType.VarChar, 8000, args);

                loggedInUser.mesaDAL.RunProc("cb_QuickFields_Set", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // The message is returned instead of rethrown, which lets Set_QuickFields place it
                // in the response.
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Saves quick fields from two request parameters: item 0 is the object type and item 1 is
        /// the field string. Only error text goes back; no response items are set.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_QuickFields(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid userId = loggedInUser.UserId;
                int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                // The second parameter is passed through to the procedure as it is, with no
                // parsing or checks here.
                string updatedValues = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                DataSet dsFields = new DataSet();
                cbResponse.ErrorText = this.SetQuickFields
                    (loggedInUser, userId, objecttype, updatedValues);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        #endregion

        #region jquery-search-view.js

        /// <summary>
        /// Loads the fields that a data view can show for an object type, filtered by a node object
        /// type and a tree chain string. Rows go into a table named "ObjectFields" in dsFields.
        /// </summary>
        private string GetDataViewObjectFields
            (LoggedInUser loggedInUser, int objecttype, int nodeobjecttype, string treechain, ref DataSet dsFields)
        {
            string errorText = string.Empty;
            try
            {
                // A null DataSet from the caller is replaced with a new one, so the ref argument
                // always comes back non-null.
                if (dsFields == null)
                {
                    dsFields = new DataSet();
                }

                SqlParameter[] parms = new SqlParameter[3];
                parms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                parms[1] = MesaDAL.MakeInParam("@nodeobjecttype", SqlDbType.Int, 0, nodeobjecttype);
                parms[2] = MesaDAL.MakeInParam("@treechain", SqlDbType.VarChar, 2000, treechain);

                // This RunProc overload fills dsFields under the given table name instead of just
                // running the procedure.
                loggedInUser.mesaDAL.RunProc("cb_DataView_GetObjectFields", parms, ref dsFields, "ObjectFields");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Expects three parameters in this order: object type, node object type and tree chain. It
        /// returns the "ObjectFields" DataSet as response item 0 on success.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DataViewGetObjectFields(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                int nodeobjecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1));
                // The tree chain reaches the procedure as VarChar(2000), so longer chains must be
                // handled by the parameter layer.
                string treechain = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

                DataSet dsFields = new DataSet();

                cbResponse.ErrorText = this.GetDataViewObjectFields
                    (loggedInUser, objecttype, nodeobjecttype, treechain, ref dsFields);

                // The DataSet is only attached when the worker returned no error text.
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsFields);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Saves the search data-view definition for an object type. Users without AdministerRights
        /// get a fixed message back and no database call is made.
        /// </summary>
        private string DataViewSave
            (LoggedInUser loggedInUser, int objecttype, string args)
        {
            // The rights check runs before the try block, so a failure inside it is not turned
            // into error text here.
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.AdministerRights))
            {
                return "You do not have rights to edit the search data views.";
            }

            string errorText = string.Empty;
            try
            {

                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                // The whole view definition travels as one VarChar(8000) string built by the
                // client.
                parms[1] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);

                loggedInUser.mesaDAL.RunProc("cb_DataView_Save", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Takes the object type and the view-definition string as parameters 0 and 1 and returns
        /// only error text.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_DataViewSave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                string updatedValues = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

                cbResponse.ErrorText = this.DataViewSave(loggedInUser, objecttype, updatedValues);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Reads one stored query: its condition rows go into the "QueryConditions" table, and its
        /// status and class string come back through the ref arguments. It is static so that
        /// UpdateStoredQueryArgs can call it without an instance.
        /// </summary>
        public static string GetDataViewQueryRead
            (LoggedInUser loggedInUser, int queryid, ref int status, ref string classes, ref DataSet dsConditions)
        {
            string errorText = string.Empty;
            try
            {
                if (dsConditions == null)
                {
                    dsConditions = new DataSet();
                }

                SqlParameter[] parms = new SqlParameter[3];
                parms[0] = MesaDAL.MakeInParam("@queryid", SqlDbType.Int, 0, queryid);
                // Status and classes are output parameters that the procedure fills; they can be
                // read only after RunProc returns.
                parms[1] = MesaDAL.MakeOutParam("@status", SqlDbType.Int, 0);
                parms[2] = MesaDAL.MakeOutParam("@classes", SqlDbType.VarChar, 255);

                loggedInUser.mesaDAL.RunProc("cb_StoredQuery_Read", parms, ref dsConditions, "QueryConditions");

                // The type test skips DBNull, so when the procedure leaves status unset the
                // caller's value, such as the 0 set in Get_DataViewQueryRead, stays unchanged.
                if (parms[1].Value is Int32)
                {
                    status = MesaUtilsBase.ParseInteger(parms[1].Value);
                }

                // The classes output is copied the same way; a null database value leaves the
                // caller's string unchanged.
                if (parms[2].Value is String)
                {
                    classes = MesaUtilsBase.ParseString(parms[2].Value);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Fills fieldList with one FindObject.Field per row of the first table that GetDataView
        /// returns for the object type, and returns the count.
        /// </summary>
        private static int DataViewLoadFields(LoggedInUser loggedInUser, int objecttype, ref List<FindObject.Field> fieldList)
        {
            // The list is cleared first, so on an error or an empty result the method returns 0
            // with an empty list instead of stale fields.
            fieldList.Clear();
            DataSet dsFields = new DataSet();
            string errorText = GetDataView(loggedInUser, objecttype, ref dsFields);
            if (string.IsNullOrEmpty(errorText))
            {
                // No tables means no fields; the early return gives 0 because the list was already
                // cleared.
                if (dsFields.Tables.Count < 1) { return 0; }

                foreach (DataRow row in dsFields.Tables[0].Rows)
                {
                    FindObject.Field field = new FindObject.Field(row);
                    fieldList.Add(field);
                }
            }
            // On an error the loop is skipped, and the cleared list makes this return 0.
            return fieldList.Count;
        }

        /// <summary>
        /// Returns a stored query's conditions, status and classes as three response items, in that
        /// order. Item 0 is the DataSet, item 1 the status and item 2 the class string.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DataViewQueryRead(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // -1 is passed as the second argument of ParseInteger for a query id that cannot
                // be parsed.
                int queryid = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);

                DataSet dsConditions = new DataSet();
                int status = 0;
                string classes = string.Empty;

                cbResponse.ErrorText = GetDataViewQueryRead
                    (loggedInUser, queryid, ref status, ref classes, ref dsConditions);

                if (cbResponse.ErrorText.Length == 0)
                {
                    // Three response slots are made only on success. The client reads them by
                    // position: 0 conditions, 1 status, 2 classes.
                    cbResponse.InitRequestParams(3);
                    cbResponse.SetRequestParam(0, dsConditions);
                    cbResponse.SetRequestParam(1, status);
                    cbResponse.SetRequestParam(2, classes);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Lists stored queries for a user and object type into a table named "Queries". The public
        /// flag is passed as a Bit parameter to cb_StoredQuery_List, and the procedure decides
        /// which rows it selects.
        /// </summary>
        private string GetDataViewQueryList
            (LoggedInUser loggedInUser, Guid userid, int objecttype, bool getPublicQueries, ref DataSet dsQueries)
        {
            string errorText = string.Empty;
            try
            {
                if (dsQueries == null)
                {
                    dsQueries = new DataSet();
                }

                SqlParameter[] parms = new SqlParameter[3];
                parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
                parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
                // The bool maps to SQL Bit, so true becomes 1 and false becomes 0.
                parms[2] = MesaDAL.MakeInParam("@public", SqlDbType.Bit, 0, getPublicQueries);

                loggedInUser.mesaDAL.RunProc("cb_StoredQuery_List", parms, ref dsQueries, "Queries");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Expects the object type and a public flag, then returns the query list DataSet as
        /// response item 0.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DataViewQueryList(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
                // The public flag is parsed with true as the second argument of ParseBoolean.
                bool getPublicQueries = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1), true);
                Guid userid = loggedInUser.UserId;

                DataSet dsQueries = new DataSet();

                cbResponse.ErrorText = this.GetDataViewQueryList
                    (loggedInUser, userid, objecttype, getPublicQueries, ref dsQueries);

                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsQueries);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Rebuilds the args and filter columns of one StoredQueryHdr row from the saved query. It
        /// loads the object type's fields, reads the query's conditions, status and classes,
        /// matches the conditions against the fields, and writes the two strings built by
        /// FindObjectWorker back to the row.
        /// </summary>
        public static void UpdateStoredQueryArgs
            (LoggedInUser loggedInUser, int objectType, int queryid)
        {
            List<FindObject.Condition> conditionList = new List<FindObject.Condition>();
            List<FindObject.Field> fieldList = new List<FindObject.Field>();
            // The field list must be loaded before GetConditionsList, which matches condition rows
            // against these fields.
            DataViewLoadFields(loggedInUser, objectType, ref fieldList);
            DataSet dsConditions = new DataSet();
            int status = 0;
            string classes = string.Empty;
            string errorText = GetDataViewQueryRead(loggedInUser, queryid, ref status, ref classes, ref dsConditions);
            // If the query cannot be read, nothing is written and no error reaches the caller; the
            // old args and filter stay as they were.
            if (errorText.Length == 0)
            {
                // This uses the status and classes that GetDataViewQueryRead returned through its
                // ref arguments.
                conditionList = FindObject.FindObjectWorker.GetConditionsList(fieldList, dsConditions);
                try
                {
                    string argsList = FindObject.FindObjectWorker.BuildArgumentList(objectType, conditionList);
                    string filterList = FindObject.FindObjectWorker.BuildFilterList(status, classes);

                    // The UPDATE uses named parameters, so the built argument and filter strings
                    // never become part of the SQL text. Each is limited to VarChar(4000).
                    StringBuilder sqlCmd = new StringBuilder();
                    sqlCmd.Append("UPDATE dbo.StoredQueryHdr ");
                    sqlCmd.Append("SET args = @args, ");
                    sqlCmd.Append("filter = @filter ");
                    sqlCmd.Append("WHERE id = @queryid");
                    SqlParameter[] parms = new SqlParameter[3];
                    parms[0] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 4000, argsList);
                    parms[1] = MesaDAL.MakeInParam("@filter", SqlDbType.VarChar, 4000, filterList);
                    parms[2] = MesaDAL.MakeInParam("@queryid", SqlDbType.Int, 0, queryid);
                    loggedInUser.mesaDAL.RunWork(sqlCmd.ToString(), 0, parms);
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex, true);
                }
            }
        }

        /// <summary>
        /// Saves a stored query from parameters read by their RequestParms_DataViewQuerySave enum
        /// positions. It always replies with the saved query id, and adds a formula handle only
        /// when the client asked for progress reporting.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_DataViewQuerySave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            int queryid = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParms_DataViewQuerySave.queryid, -1);
            int objecttype = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParms_DataViewQuerySave.objecttype, -1);
            int status = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParms_DataViewQuerySave.status, 0);
            string description = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_DataViewQuerySave.description);
            string classes = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_DataViewQuerySave.classes);
            string jsQueryData = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_DataViewQuerySave.jsonQueryData);
            bool bPublic = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParms_DataViewQuerySave.bPublic);
            bool reportFormulaProgress = false;
            // reportProgress is optional. It is only read when the request holds more items than
            // its index, so older clients that leave it out default to false.
            if (cbRequest.Count > (int)RequestResponseParameters.RequestParms_DataViewQuerySave.reportProgress)
            {
                reportFormulaProgress = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParms_DataViewQuerySave.reportProgress);
            }
            Guid formulaHandle = Guid.Empty;
            StoredQuerySave(loggedInUser, ref queryid, objecttype, description,
                status, classes, bPublic, jsQueryData, reportFormulaProgress, out formulaHandle);
            // The response holds one item, or two when progress reporting was requested, and the
            // client reads the handle from the second slot.
            int respItemCount = 1;
            if (reportFormulaProgress)
            {
                respItemCount = 2;
            }
            cbResponse.InitRequestParams(respItemCount);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResposeParms_DataViewQuerySave.queryid, queryid);
            if (reportFormulaProgress)
            {
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResposeParms_DataViewQuerySave.formulahandle, formulaHandle);
            }
        }

        private void StoredQuerySave
            (LoggedInUser loggedInUser, ref int queryid, int objecttype, string description, int status, string classes,
             bool bPublic, string args, bool reportFormulaProgress, out Guid formulaHandle)
        {
            formulaHandle = Guid.Empty;
            // Formulas are looked up with the queryid as passed in, before the save can replace it
            // with a new id.
            List<FormulaModel> formulaList = DataDictionary.GetFormulasForQuery(loggedInUser.mesaDAL, queryid);
            SqlParameter[] parms = new SqlParameter[9];
            parms[0] = MesaDAL.MakeInParam("@queryid", SqlDbType.Int, 0, queryid);
            parms[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            parms[2] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objecttype);
            parms[3] = MesaDAL.MakeInParam("@description", SqlDbType.VarChar, 250, description);
            parms[4] = MesaDAL.MakeInParam("@status", SqlDbType.Int, 0, status);
            parms[5] = MesaDAL.MakeInParam("@classes", SqlDbType.VarChar, 250, classes);
            parms[6] = MesaDAL.MakeInParam("@public", SqlDbType.Bit, 0, bPublic);
            parms[7] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);
            parms[8] = MesaDAL.MakeOutParam("@newqueryid", SqlDbType.Int, 0);
            loggedInUser.mesaDAL.RunProc("cb_StoredQuery_Save", parms);

            // The id is replaced only when the output is an Int32; a DBNull result leaves the
            // incoming queryid, such as -1, unchanged.
            if (parms[8].Value is Int32)
            {
                queryid = MesaUtilsBase.ParseInteger(parms[8].Value);
            }

            // This must run after the save so that UpdateStoredQueryArgs reads and updates the row
            // the save just wrote.
            UpdateStoredQueryArgs(loggedInUser, objecttype, queryid);

            // Without formulas formulaHandle stays Guid.Empty, which the handler still returns
            // when progress was requested.
            if (formulaList != null && formulaList.Count > 0)
            {
                formulaHandle = ProcessFormulasNoWait(loggedInUser, formulaList, reportFormulaProgress);
            }
        }

        #endregion

        #region jquery-find.js

        /// <summary>
        /// Takes a result-set id and a List&lt;Guid&gt; of parent items and removes their linked
        /// items from that result set. The second parameter must already be a List&lt;Guid&gt;; any
        /// other type becomes null and nothing is removed.
        /// </summary>
        internal void Set_FindRemoveLinkedItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid resultSetId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            // The "as" cast gives null instead of throwing when the parameter has a different
            // type.
            List<Guid> parentItems = cbRequest.GetRequestParam(1) as List<Guid>;

            FindRemoveLinkedItems(loggedInUser, resultSetId, parentItems);
        }

        /// <summary>
        /// Joins parent GUIDs into comma-separated strings and sends each chunk to the string
        /// overload. Nothing happens for an empty result-set id or a null or empty list.
        /// </summary>
        private void FindRemoveLinkedItems(LoggedInUser loggedInUser, Guid resultSetId, List<Guid> parentItems)
        {
            if (resultSetId != Guid.Empty && parentItems != null && parentItems.Count > 0)
            {
                StringBuilder idFilter = new StringBuilder();
                // Each GUID's default string form is 36 characters, so each step adds at most 37
                // characters including the comma.
                for (int idx = 0; idx < parentItems.Count; idx++)
                {
                    if (idFilter.Length > 0)
                    {
                        idFilter.Append(",");
                    }
                    idFilter.Append(parentItems[idx]);
                    // The flush happens once the length reaches 7900. Before the last append the
                    // text is under 7900, so a chunk is at most 7899 + 37 = 7936 characters, which
                    // fits the 8000-character parameter.
                    if (idFilter.Length >= 7900)
                    {
                        FindRemoveLinkedItems(loggedInUser, resultSetId, idFilter.ToString());
                        idFilter.Length = 0;
                    }
                }
                // If the last GUID caused a flush, this string is empty, and the string overload
                // then does nothing.
                FindRemoveLinkedItems(loggedInUser, resultSetId, idFilter.ToString());
            }
        }

        /// <summary>
        /// Sends one comma-separated chunk of parent GUIDs to cb_Find_RemoveLinkedItems. Empty
        /// chunks and an empty result-set id are skipped.
        /// </summary>
        private void FindRemoveLinkedItems(LoggedInUser loggedInUser, Guid resultSetId, string parentItems)
        {
            if (resultSetId != Guid.Empty && !string.IsNullOrEmpty(parentItems))
            {
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@resultSetId", SqlDbType.UniqueIdentifier, 0, resultSetId);
                parms[1] = MesaDAL.MakeInParam("@parentItemList", SqlDbType.VarChar, 8000, parentItems);
                loggedInUser.mesaDAL.RunProc("cb_Find_RemoveLinkedItems", parms);
            }
        }

        /// <summary>
        /// Takes a result-set id and a List&lt;Guid&gt; of items to remove from it. A wrong-typed
        /// second parameter becomes null through the "as" cast, and then no call is made.
        /// </summary>
        internal void Set_FindRemoveItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid resultSetId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            List<Guid> itemList = cbRequest.GetRequestParam(1) as List<Guid>;
            FindRemoveItems(loggedInUser, resultSetId, itemList);
        }

        /// <summary>
        /// Uses the same chunking as FindRemoveLinkedItems: GUIDs are joined with commas and
        /// flushed to the string overload at 7900 characters, so each chunk stays under the
        /// 8000-character parameter limit.
        /// </summary>
        private void FindRemoveItems(LoggedInUser loggedInUser, Guid resultSetId, List<Guid> itemList)
        {
            if (resultSetId != Guid.Empty && itemList != null && itemList.Count > 0)
            {
                StringBuilder idFilter = new StringBuilder();
                for (int idx = 0; idx < itemList.Count; idx++)
                {
                    if (idFilter.Length > 0)
                    {
                        idFilter.Append(",");
                    }
                    idFilter.Append(itemList[idx]);
                    // With 37 characters at most per step, a flushed chunk never exceeds 7936
                    // characters.
                    if (idFilter.Length >= 7900)
                    {
                        FindRemoveItems(loggedInUser, resultSetId, idFilter.ToString());
                        idFilter.Length = 0;
                    }
                }
                FindRemoveItems(loggedInUser, resultSetId, idFilter.ToString());
            }
        }

        /// <summary>
        /// Runs cb_Find_RemoveItems for one chunk, and does nothing for an empty result-set id or
        /// an empty string.
        /// </summary>
        private void FindRemoveItems(LoggedInUser loggedInUser, Guid resultSetId, string itemList)
        {
            if (resultSetId != Guid.Empty && !string.IsNullOrEmpty(itemList))
            {
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@resultSetId", SqlDbType.UniqueIdentifier, 0, resultSetId);
                parms[1] = MesaDAL.MakeInParam("@itemList", SqlDbType.VarChar, 8000, itemList);
                loggedInUser.mesaDAL.RunProc("cb_Find_RemoveItems", parms);
            }
        }

        /// <summary>
        /// Copies every row of a result set in tempdb's FindResults table under a newly generated
        /// search id and returns that id. The source rows stay as they are.
        /// </summary>
        private Guid FindCopyResults(LoggedInUser loggedInUser, Guid resultSetId)
        {
            Guid newResultSetId = Guid.NewGuid();

            StringBuilder sqlCmd = new StringBuilder();
            // The batch switches to tempdb first, so the unqualified [FindResults] name refers to
            // the table there.
            sqlCmd.Append("USE tempdb; ");
            sqlCmd.Append("INSERT INTO [FindResults] ");
            sqlCmd.Append("(userid, searchid, objectid, parentobjectid, rownbr) ");
            // Only the search id changes; user, object, parent and row number are copied, so the
            // copy keeps the original row order values.
            sqlCmd.Append("SELECT userid, @newResultSetId, objectid, parentobjectid, rownbr ");
            sqlCmd.Append("FROM [FindResults] ");
            sqlCmd.Append("WHERE searchid = @resultSetId ");
            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@resultSetId", SqlDbType.UniqueIdentifier, 0, resultSetId);
            parms[1] = MesaDAL.MakeInParam("@newResultSetId", SqlDbType.UniqueIdentifier, 0, newResultSetId);
            loggedInUser.mesaDAL.RunWork(sqlCmd.ToString(), 0, parms);

            return newResultSetId;
        }

        /// <summary>
        /// Reads the object type, result-set id and run-as-update flag from three parameters and
        /// submits a bulk-delete batch. No response items are set.
        /// </summary>
        internal void Set_BatchDelete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
            Guid resultSetId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
            bool runAsUpdate = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2));

            SubmitBulkDeleteBatch(loggedInUser, resultSetId, objectType, runAsUpdate);
        }

        /// <summary>
        /// Adds a field to the object type's default search view when its row has just changed from
        /// not required to required. It reads the row's current and original versions to detect
        /// that change.
        /// </summary>
        private void AddRequiredFieldToDataView(LoggedInUser loggedInUser, DataRow fieldRow)
        {
            // check if the field is required
            if (fieldRow != null && MesaUtilsBase.ParseBoolean(fieldRow["required"]))
            {
                // if the field was already required, 
                // there is nothing to do
                if (MesaUtilsBase.ParseBoolean(fieldRow["required", DataRowVersion.Original]))
                {
                    // The original version was already required, so the field is already in the
                    // view and nothing is added.
                    return;
                }
                // add the required field to the default search view
                int objectType = MesaUtilsBase.ParseInteger(fieldRow["objecttype"]);
                // The field's type number is taken from the row's "type" column and passed on as
                // the field type.
                int fieldType = MesaUtilsBase.ParseInteger(fieldRow["type"]);
                AddToDataView(loggedInUser, objectType, fieldType);
            }
        }

        /// <summary>
        /// Runs cb_DataViews_AddToView only when both the object type and the field type are
        /// positive. Zero or negative values are ignored without any error.
        /// </summary>
        private void AddToDataView(LoggedInUser loggedInUser, int objectType, int fieldType)
        {
            // The check keeps rows with missing or unparsed type columns away from the procedure.
            if (objectType > 0 && fieldType > 0)
            {
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
                parms[1] = MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType);
                loggedInUser.mesaDAL.RunProc("cb_DataViews_AddToView", parms);
            }
        }

        /// <summary>
        /// Returns one stored query's row table as the response's query item. The table can be null
        /// when no row was found.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DataViewQueryGet(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validation is done by CBRequestBase.ValidateRequest with a minimum of one parameter,
            // instead of the local count check used by the other handlers.
            CBRequestBase.ValidateRequest(cbRequest, 1);

            try
            {
                int queryId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_DataViewQueryGet.queryId, -1);
                DataTable dtQuery = DataViewQueryGet(loggedInUser, queryId);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_DataViewQueryGet.query, dtQuery);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Runs cb_StoredQuery_GetById for one query id and returns the first table of the result,
        /// or null.
        /// </summary>
        private DataTable DataViewQueryGet(LoggedInUser loggedInUser, int queryId)
        {
            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@queryid", SqlDbType.Int, 0, queryId);

            DataSet dsQuery = null;
            loggedInUser.mesaDAL.RunProc("cb_StoredQuery_GetById", parms, ref dsQuery, "Queries");
            // The table is returned only when DSHasTableAndRowCount accepts the set for table 0;
            // otherwise the caller gets null instead of an empty table.
            if (MesaUtilsBase.DSHasTableAndRowCount(dsQuery, 0, 0))
            {
                return dsQuery.Tables[0];
            }
            return null;
        }

        /// <summary>
        /// Starts a duplicate search for an import through cb_DuplicatesFind_Go and returns the new
        /// result-set id through recordsetID. Errors are logged and returned as text.
        /// </summary>
        private string GetDuplicates
            (LoggedInUser loggedInUser, Guid importID, string args, ref Guid recordsetID)
        {
            string errorText = string.Empty;
            try
            {

                SqlParameter[] parms = new SqlParameter[4];
                parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                parms[1] = MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, importID);
                parms[2] = MesaDAL.MakeInParam("@args", SqlDbType.VarChar, 8000, args);
                // The result-set id comes back as an output parameter that the procedure fills.
                parms[3] = MesaDAL.MakeOutParam("@resultsetid", SqlDbType.UniqueIdentifier, 0);

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_Go", parms);

                // The id is copied only when the output is a Guid, so a DBNull result leaves
                // recordsetID unchanged.
                if (parms[3].Value is Guid)
                {
                    recordsetID = MesaUtilsBase.ParseGuid(parms[3].Value);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                errorText = ex.Message;
            }
            return errorText;
        }

        /// <summary>
        /// Expects an import id and an args string. It puts the duplicate result-set id in response
        /// item 0 and also returns the error text, which is empty on success.
        /// </summary>
        [RequestResponse("get")]
        internal string Get_Duplicates(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return cbResponse.ErrorText;
            }

            // Starts as Guid.Empty, so a failed or empty search never returns a leftover id.
            Guid resultsetID = Guid.Empty;
            Guid importID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            string args = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            try
            {
                cbResponse.ErrorText = this.GetDuplicates(loggedInUser, importID, args, ref resultsetID);

                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, resultsetID);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
            // The same error text is both returned and kept in the response, so callers can use
            // either one.
            return cbResponse.ErrorText;
        }

        /// <summary>
        /// Applies a duplicate action to a result set. The GUID list is split into comma-separated
        /// chunks that each fit 8000 characters, and each chunk goes to the string overload. outInt
        /// and outGuid hold the values from the last chunk sent.
        /// </summary>
        private string SetDuplicatesAction(LoggedInUser loggedInUser,
            Guid resultsetID, int actionID, List<Guid> objectList, Guid intGuid, out int outInt, out Guid outGuid)
        {
            // Outputs start at 0 and Guid.Empty, so they have defined values even if no chunk is
            // sent.
            outInt = 0;
            outGuid = Guid.Empty;

            StringBuilder sb = new StringBuilder();

            if (objectList != null && objectList.Count > 0)
            {
                Guid guidSample = Guid.NewGuid();
                // The length of a sample GUID string plus one gives 36 + 1 = 37, the most
                // characters one entry can add.
                int guidlength = guidSample.ToString().Length + 1; // include a comma
                int MaxFilterLength = 8000;
                string errText = string.Empty;
                for (int i = 0; i < objectList.Count; i++)
                {
                    guidSample = objectList[i];
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(guidSample);
                    // The flush threshold is 8000 - 37 - 1 = 7962. Before an append the text is at
                    // most 7961, so a chunk tops out at 7961 + 37 = 7998 characters.
                    if (sb.Length >= MaxFilterLength - guidlength - 1)
                    {
                        errText = SetDuplicatesAction(loggedInUser, resultsetID, actionID, sb.ToString(), intGuid, out outInt, out outGuid);
                        sb.Length = 0;
                    }
                    // The first chunk that returns error text stops the loop, so later chunks are
                    // never sent.
                    if (!string.IsNullOrEmpty(errText))
                    {
                        return errText;
                    }
                }
                // The remainder is sent only if it has content; if the last GUID caused a flush,
                // no empty call is made.
                if (sb.Length > 0 && string.IsNullOrEmpty(errText))
                {
                    errText = SetDuplicatesAction(loggedInUser, resultsetID, actionID, sb.ToString(), intGuid, out outInt, out outGuid);
                }
                return errText;
            }

            // A null or empty list still calls the overload once, with an empty string, so the
            // action runs with no object list.
            return SetDuplicatesAction(loggedInUser, resultsetID, actionID, string.Empty, intGuid, out outInt, out outGuid);
        }

        #endregion
    }
}
