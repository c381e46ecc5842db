/*
 * Handlers for "get" requests that look up objects by item value, other key, date or relation, and
 * that return statistics, user settings, roles, default security and custom-action data. Each
 * handler first checks that the request has at least its required number of parameters and reads
 * them by position. It then either runs a stored procedure or SQL query through the logged-in
 * user's mesaDAL, or hands the work to another method of this class. The result goes into the
 * response, which is sized with InitRequestParams before SetRequestParam fills slots by index;
 * every handler here keeps that order. Early checks set cbResponse.ErrorText and return; the
 * earlier handlers copy exception messages into ErrorText, while the date, setting, role, security
 * and custom-action handlers call HandleException with a second argument of true and set no
 * ErrorText themselves.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using TorlaroReqRespLib;

using MesaUtilities;
using Mesa;

using System.Collections.Generic;

namespace Torlaro
{
    public partial class TorlaroServerData : System.IDisposable
    {
        // ***********************************************************
        // Start of the actual Torlaro methods.
        // ***********************************************************

        // ************************************
        // Mesa.MesaObject.GetObjectByItemValue (Unsafe)
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_MesaObjectGetObjectByItemValue(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 3)
            {
                // With fewer than three parameters the request ends with only the shared count
                // error and no response parameters.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Parameters are positional: 0 is the object type, 1 the item type, 2 the value to
            // match. The value stays a raw object so it can be sent as a SQL variant.
            int objectType = cbRequest.GetRequestParam(0).ParseInteger();
            int itemType = cbRequest.GetRequestParam(1).ParseInteger();
            object val = cbRequest.GetRequestParam(2);

            // Parsing above runs outside this try, so an exception thrown while reading parameters
            // is not caught by this handler; only parameter building, the procedure call and
            // response filling are covered.
            try
            {
                // Three inputs and one output; the output at index 3 is read back after the
                // procedure runs.
                SqlParameter[] sqlParms = new SqlParameter[4];
                sqlParms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
                // SqlDbType.Variant lets a value of whatever type the request carried reach the
                // procedure without conversion here.
                sqlParms[2] = MesaDAL.MakeInParam("@val", SqlDbType.Variant, 0, val);
                // Output parameter that receives the matching object's id as a uniqueidentifier.
                sqlParms[3] = MesaDAL.MakeOutParam("@objectidret", SqlDbType.UniqueIdentifier, 0);

                // RunProc fills output parameters in place, so sqlParms[3].Value only holds the
                // result after this call returns.
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectByItemValue", sqlParms);

                cbResponse.InitRequestParams(1);
                // The single response slot holds the id converted by ParseGuid from the output
                // parameter's Value.
                cbResponse.SetRequestParam(0, sqlParms[3].Value.ParseGuid());
            }
            catch (Exception e)
            {
                // The exception goes to the shared handler first, then its message becomes the
                // response error so the caller sees why the lookup failed.
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // Mesa.MesaObject.GetObjectListByItemValue (Unsafe)
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_MesaObjectGetObjectListByItemValue(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 3)
            {
                // The same three-parameter minimum as the single-object lookup applies.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Same positional layout as the single-object lookup: object type, item type, then the
            // raw value.
            int objectType = cbRequest.GetRequestParam(0).ParseInteger();
            int itemType = cbRequest.GetRequestParam(1).ParseInteger();
            object val = cbRequest.GetRequestParam(2);

            DataSet dsObjectIDs = null;
            // The list lookup is delegated to MesaObjectGetObjectListByItemValue, which fills
            // dsObjectIDs by reference and returns error text; that text goes straight into the
            // response.
            cbResponse.ErrorText = MesaObjectGetObjectListByItemValue(loggedInUser, objectType, itemType, val, ref dsObjectIDs);
            // An empty error string means success, and only then is the dataset of ids attached;
            // on failure the response carries the error and no parameters.
            if (cbResponse.ErrorText.Length == 0)
            {
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dsObjectIDs);
            }
        }

        // ************************************
        // Mesa.MesaObject.ObjectXRefExists
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_MesaObjectsAreRelated(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Both ids go through ParseGuid and keep their order, reaching the procedure as
            // @objectid1 and @objectid2.
            Guid objectID1 = cbRequest.GetRequestParam(0).ParseGuid();
            Guid objectID2 = cbRequest.GetRequestParam(1).ParseGuid();

            // Unlike the GetDefaultSecurity-style handlers below, this catch reports the message
            // in ErrorText.
            try
            {
                SqlParameter[] sqlParms = new SqlParameter[3];
                sqlParms[0] = MesaDAL.MakeInParam("@objectid1", SqlDbType.UniqueIdentifier, 0, objectID1);
                sqlParms[1] = MesaDAL.MakeInParam("@objectid2", SqlDbType.UniqueIdentifier, 0, objectID2);
                // Bit output; ADO.NET surfaces a non-null bit as a bool and an unset one as
                // DBNull.
                sqlParms[2] = MesaDAL.MakeOutParam("@related", SqlDbType.Bit, 0);
                loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_AreObjectsRelated", sqlParms);
                // Only a bool result is returned. If the output is DBNull the response gets no
                // parameters and no error text, so the caller must handle an empty response.
                if (sqlParms[2].Value is bool)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, sqlParms[2].Value.ParseBoolean());
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // GetObjectFindBulk (Unsafe)
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetObjectFindBulk(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 4)
            {
                // Four parameters are required for the bulk lookup.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // The order differs from the item-value lookups: item type comes first here, then
            // object type.
            int itemType = cbRequest.GetRequestParam(0).ParseInteger();
            int objectType = cbRequest.GetRequestParam(1).ParseInteger();
            string searchValue = cbRequest.GetRequestParam(2).ParseString();
            // findinactive is sent as a bit, so inactive objects are either included or not as one
            // yes-or-no choice.
            bool findinactive = cbRequest.GetRequestParam(3).ParseBoolean();

            try
            {
                // The DataSet name here and the table name "objects" passed to RunProc shape the
                // result returned to the caller.
                DataSet ds = new DataSet("Objects");
                SqlParameter[] sqlParms = new SqlParameter[4];
                sqlParms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);
                // Cut to 255 characters to fit the VarChar(255) parameter; for example a
                // 300-character value sends only its first 255 characters.
                if (searchValue.Length > 255)
                    searchValue = searchValue.Substring(0, 255);
                sqlParms[2] = MesaDAL.MakeInParam("@val", SqlDbType.VarChar, 255, searchValue);
                sqlParms[3] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findinactive);
                // This RunProc overload fills ds with the procedure's rows in a table named
                // "objects" instead of using output parameters.
                loggedInUser.mesaDAL.RunProc("cb_Objects_LookupByItemValBulk", sqlParms, ref ds, "objects");
                cbResponse.InitRequestParams(1);
                // The whole DataSet is returned even when it holds no rows.
                cbResponse.SetRequestParam(0, ds);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        /// <summary>
        /// Finds objects matching one item value within the objects given as a string, with a row
        /// cap, and can add item values for a flow. Seven positional parameters are needed: object
        /// string, item type, max count, wildcard info, search value, flow id and the
        /// include-inactive flag.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_GetObjectFindItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 7)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // objectString is sent to cb_Objects_Find without parsing here.
            string objectString = cbRequest.GetRequestParam(0).ParseString();
            int searchType = cbRequest.GetRequestParam(1).ParseInteger();
            int maxCount = cbRequest.GetRequestParam(2).ParseInteger();
            int wildcardInfo = cbRequest.GetRequestParam(3).ParseInteger();
            string searchValue = cbRequest.GetRequestParam(4).ParseString();
            int flowId = cbRequest.GetRequestParam(5).ParseInteger();
            bool findinactive = cbRequest.GetRequestParam(6).ParseBoolean();

            // Item types below 1 are refused before any database work, with a fixed message rather
            // than the shared count error.
            if (searchType < 1)
            {
                cbResponse.ErrorText = "ERROR:  Invalid field type specified.  Nothing searched.";
                return;
            }

            try
            {
                // The search value is cleaned by RemoveBadSQLThings before it is trimmed or sent;
                // the ref lets that method replace the string.
                RemoveBadSQLThings(ref searchValue);

                // Trailing asterisks are stripped, e.g. "smi**" becomes "smi", before the value is
                // sent.
                while (searchValue.EndsWith("*"))
                    searchValue = searchValue.TrimEnd(new char[] { '*' });

                // Cut after cleaning and trimming so the 255-character limit applies to the final
                // text.
                if (searchValue.Length > 255)
                    searchValue = searchValue.Substring(0, 255);

                // Capped at 7000 characters to match the VarChar(7000) parameter.
                if (objectString.Length > 7000)
                    objectString = objectString.Substring(0, 7000);

                DataSet ds = new DataSet("Objects");
                SqlParameter[] sqlParms = new SqlParameter[6];
                sqlParms[0] = MesaDAL.MakeInParam("@objectstring", SqlDbType.VarChar, 7000, objectString);
                sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, searchType);
                if (searchValue.Length > 255)
                    searchValue = searchValue.Substring(0, 255);
                sqlParms[2] = MesaDAL.MakeInParam("@val", SqlDbType.VarChar, 255, searchValue);
                sqlParms[3] = MesaDAL.MakeInParam("@maxcount", SqlDbType.Int, 0, maxCount);
                sqlParms[4] = MesaDAL.MakeInParam("@wildcardinfo", SqlDbType.Int, 0, wildcardInfo);
                sqlParms[5] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findinactive);
                // The procedure's rows land in the "objects" table of ds.
                loggedInUser.mesaDAL.RunProc("cb_Objects_Find", sqlParms, ref ds, "objects");
                // A positive flowId makes AddItemsToReturn add to ds by reference; its return
                // value is error text and replaces ErrorText. A flow id of zero or less skips this
                // step.
                if (flowId > 0)
                    cbResponse.ErrorText = AddItemsToReturn(loggedInUser, flowId, ref ds);
                // The dataset is attached only when ErrorText is empty at this point, so a flow
                // error returns the message without results.
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, ds);
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // GetObjectFind (Unsafe)
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_PerformSearch(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Six positional parameters: object type, item type, a list of other types, wildcard
            // info, search value and another id.
            if (cbRequest.Count < 6)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = cbRequest.GetRequestParam(0).ParseInteger();
            int itemType = cbRequest.GetRequestParam(1).ParseInteger();
            // The third parameter must already be a List<int>; the as cast yields null for any
            // other type, and that null is passed on to BuildSearchString.
            List<int> otherTypes = cbRequest.GetRequestParam(2) as List<int>;
            int wildCardInfo = cbRequest.GetRequestParam(3).ParseInteger();
            string searchValue = cbRequest.GetRequestParam(4).ParseString();
            int otherID = cbRequest.GetRequestParam(5).ParseInteger();

            try
            {
                // Don't do anything if the search value is null or objects can't be searched for
                if (itemType > 0 && objectType > 0 && searchValue != null && searchValue.Length > 0)
                {
                    DataSet ds = new DataSet("Objects");
                    // BuildSearchString turns all six inputs into the SQL text, which then runs as
                    // a query instead of a stored procedure.
                    string query = BuildSearchString(loggedInUser, objectType, itemType, otherTypes,
                        wildCardInfo, searchValue, otherID);
                    // RunSqlQuery fills ds with a table named "objects".
                    loggedInUser.mesaDAL.RunSqlQuery(query, ref ds, "objects");
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, ds);
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // Mesa.MesaObject.GetObjectIDByOtherKey (Unsafe)
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_MesaObjectGetIdByOtherKey(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Parameter 0 is the other key, 1 the object type.
            string otherKey = cbRequest.GetRequestParam(0).ParseString();
            int objectType = cbRequest.GetRequestParam(1).ParseInteger();

            // A null or empty key is refused before any SQL parameters are built.
            if (otherKey == null || otherKey.Length == 0)
            {
                cbResponse.ErrorText = "Invalid otherkey specified.";
                return;
            }

            // These parameters are built outside the try, so an exception while making them is not
            // caught by this handler.
            SqlParameter[] sqlParms = new SqlParameter[3];
            // The key is sent as VarChar with a declared size of 50.
            sqlParms[0] = MesaDAL.MakeInParam("@otherkey", SqlDbType.VarChar, 50, otherKey);
            sqlParms[1] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
            // Output that receives the id of the object holding this key.
            sqlParms[2] = MesaDAL.MakeOutParam("@objectidret", SqlDbType.UniqueIdentifier, 0);

            try
            {
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetIDWithOtherKey", sqlParms);
                // DBNull means the procedure returned no id; the response then has no parameters
                // and no error.
                if (sqlParms[2].Value != System.DBNull.Value)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, sqlParms[2].Value.ParseGuid());
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // Mesa.MesaObject.GetRelatedObjectsCount 
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetRelatedObjectsCount(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Parameter 0 is the object id, 1 the object type used to count its related objects.
            Guid objectID = cbRequest.GetRequestParam(0).ParseGuid();
            int objectType = cbRequest.GetRequestParam(1).ParseInteger();

            // As in the other-key lookup, the parameters are made before the try block.
            SqlParameter[] sqlParms = new SqlParameter[3];
            sqlParms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectID);
            sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
            // Int output that receives the count of related objects.
            sqlParms[2] = MesaDAL.MakeOutParam("@countret", SqlDbType.Int, 0);
            try
            {
                loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_GetRelatedObjectsCount", sqlParms);
                // A DBNull count yields an empty response rather than zero.
                if (sqlParms[2].Value != System.DBNull.Value)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, sqlParms[2].Value.ParseInteger());
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        //  Mesa.MesaObject.GetMesaStatistics (Unsafe)
        //	Entry:
        //		loggedInUser	-> Logged-in user (has selected organization)
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetMesaStatistics(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // The caller must hold the Diagnostics permission; without it the request stops here
            // with a fixed message and no statistics are read.
            if (!Mesa.SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId,
                MesaUtilities.UserPermissions.Diagnostics))
            {
                cbResponse.ErrorText = "You do not have rights to view database statistics.";
                return;
            }

            try
            {
                // Unnamed DataSet; the procedure's rows go into a table named "statistics".
                DataSet ds = new DataSet();
                // This RunProc overload takes no SqlParameter array, so the procedure gets no
                // inputs from the request.
                loggedInUser.mesaDAL.RunProc("cb_Utils_GetMesaStats", ref ds, "statistics");
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, ds);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // Mesa.MesaObject.GetFirstRelatedObjectFieldVal 
        //	Entry:
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_MesaObjectFirstRelatedObjectFieldVal(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Parameter 0 is the object id, 1 the object type, 2 the item type whose value is
            // wanted.
            Guid objectID = cbRequest.GetRequestParam(0).ParseGuid();
            int objectType = cbRequest.GetRequestParam(1).ParseInteger();
            int itemType = cbRequest.GetRequestParam(2).ParseInteger();

            // An empty id is refused before the procedure runs.
            if (objectID == Guid.Empty)
            {
                cbResponse.ErrorText = "Invalid Torlaro object id specified.";
                return;
            }

            try
            {
                // Three inputs and two outputs: the related object's id and that object's value
                // for the item type.
                SqlParameter[] sqlParms = new SqlParameter[5];
                sqlParms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectID);
                sqlParms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                sqlParms[2] = MesaDAL.MakeInParam("@itemtype1", SqlDbType.Int, 0, itemType);
                sqlParms[3] = MesaDAL.MakeOutParam("@objectidreturn", SqlDbType.UniqueIdentifier, 0);
                // Variant output, since the item value may be of any SQL type.
                sqlParms[4] = MesaDAL.MakeOutParam("@itemtype1val", SqlDbType.Variant, 0);
                // The inner try covers the call and response filling; the outer one covers
                // parameter building. Both handle errors in the same way.
                try
                {
                    loggedInUser.mesaDAL.RunProc("cb_Objects_FirstRelatedObjectFieldVal", sqlParms);
                    // Two slots are reserved before the outputs are checked, so a successful call
                    // leaves two slots even when one or both stay unset.
                    cbResponse.InitRequestParams(2);
                    // The id is set only when the output holds a Guid; a DBNull leaves slot 0
                    // unset.
                    if (sqlParms[3].Value is Guid)
                        cbResponse.SetRequestParam(0, (Guid)sqlParms[3].Value);
                    // The item value is passed through as returned, without conversion; DBNull
                    // leaves slot 1 unset.
                    if (sqlParms[4].Value != System.DBNull.Value)
                        cbResponse.SetRequestParam(1, sqlParms[4].Value);
                }
                catch (Exception e)
                {
                    CustomExceptionHandler.HandleException(e);
                    cbResponse.ErrorText = e.Message;
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                cbResponse.ErrorText = e.Message;
            }
        }

        // ************************************
        // GetObjectFindByDateRange
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_FindWithDateRange(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 6)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // The first parameter is converted with ToString rather than ParseString; if
                // GetRequestParam returns null, that throws and the catch below handles it.
                string searchString = cbRequest.GetRequestParam(0).ToString();
                int searchType = cbRequest.GetRequestParam(1).ParseInteger();
                int maxCount = cbRequest.GetRequestParam(2).ParseInteger();
                // Dates come through ParseDate; DateTime.MinValue is treated below as an open
                // bound.
                DateTime minDate = cbRequest.GetRequestParam(3).ParseDate();
                DateTime maxDate = cbRequest.GetRequestParam(4).ParseDate();
                // ParseInteger gets a fallback: the IncludeInactive value when the user's
                // ShowInactiveObjects is set, otherwise 0.
                int findInactive = cbRequest.GetRequestParam(5).ParseInteger(loggedInUser.ShowInactiveObjects ? (int)MesaDefinitions.TorlaroFindInactive.IncludeInactive : 0);
                // A zero item type is refused; unlike the find-items handler, negative values pass
                // this check.
                if (searchType == 0)
                {
                    cbResponse.ErrorText = MesaUtils.FormatErrorMsg(@"Invalid item type provided.  Unable to find objects.");
                    return;
                }

                // DateTime.MinValue means no lower bound and is replaced by
                // MesaTypes.SqlMinimumDate, because SQL Server datetime cannot hold year 1.
                if (minDate == DateTime.MinValue)
                    minDate = MesaTypes.SqlMinimumDate;
                // A missing upper bound becomes the largest value SqlDateTime can hold, so the
                // range is open at the top.
                if (maxDate == DateTime.MinValue)
                    maxDate = System.Data.SqlTypes.SqlDateTime.MaxValue.Value;

                DataSet ds = new DataSet("Objects");
                SqlParameter[] sqlParms = new SqlParameter[6];
                // The VarChar parameter is declared with size 7000; searchString gets no
                // truncation step here, unlike in the find-items handler.
                sqlParms[0] = MesaDAL.MakeInParam("@objectstring", SqlDbType.VarChar, 7000, searchString);
                sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, searchType);
                sqlParms[2] = MesaDAL.MakeInParam("@maxcount", SqlDbType.Int, 0, maxCount);
                sqlParms[3] = MesaDAL.MakeInParam("@date1", SqlDbType.DateTime, 0, minDate);
                sqlParms[4] = MesaDAL.MakeInParam("@date2", SqlDbType.DateTime, 0, maxDate);
                // findInactive goes as Int here, not Bit as in the bulk and find-items handlers,
                // so values other than 0 and 1 can reach the procedure.
                sqlParms[5] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Int, 0, findInactive);
                loggedInUser.mesaDAL.RunProc("cb_Objects_FindByDateRange", sqlParms, ref ds, "objects");
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, ds);
            }
            catch (Exception e)
            {
                // This catch sets no ErrorText itself; reporting rests on HandleException, called
                // with a second argument of true.
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        // GetObjectFindByDateWildcard
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_FindWithDateWildcard(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 7)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Same layout as the date-range search, except parameters 3, 4 and 5 are month,
                // day and year.
                string searchString = cbRequest.GetRequestParam(0).ToString();
                int searchType = cbRequest.GetRequestParam(1).ParseInteger();
                int maxCount = cbRequest.GetRequestParam(2).ParseInteger();
                // Month, day and year are sent as three separate integers, each passed as parsed.
                int month = cbRequest.GetRequestParam(3).ParseInteger();
                int day = cbRequest.GetRequestParam(4).ParseInteger();
                int year = cbRequest.GetRequestParam(5).ParseInteger();
                // Same fallback as the date-range search: IncludeInactive when the user shows
                // inactive objects, otherwise 0.
                int findInactive = cbRequest.GetRequestParam(6).ParseInteger(loggedInUser.ShowInactiveObjects ? (int)MesaDefinitions.TorlaroFindInactive.IncludeInactive : 0);
                // Only a zero item type is refused here.
                if (searchType == 0)
                {
                    cbResponse.ErrorText = MesaUtils.FormatErrorMsg(@"Invalid item type provided.  Unable to find objects.");
                    return;
                }

                DataSet ds = new DataSet("Objects");
                SqlParameter[] sqlParms = new SqlParameter[7];
                sqlParms[0] = MesaDAL.MakeInParam("@objectstring", SqlDbType.VarChar, 7000, searchString);
                sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, searchType);
                sqlParms[2] = MesaDAL.MakeInParam("@maxcount", SqlDbType.Int, 0, maxCount);
                sqlParms[3] = MesaDAL.MakeInParam("@month", SqlDbType.Int, 0, month);
                sqlParms[4] = MesaDAL.MakeInParam("@day", SqlDbType.Int, 0, day);
                sqlParms[5] = MesaDAL.MakeInParam("@year", SqlDbType.Int, 0, year);
                sqlParms[6] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Int, 0, findInactive);
                loggedInUser.mesaDAL.RunProc("cb_Objects_FindByDateWildcard", sqlParms, ref ds, "objects");
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, ds);
            }
            catch (Exception e)
            {
                // As in the date-range search, the exception goes to HandleException with true and
                // no ErrorText is set here.
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        //  GetUserSetting
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetUserSetting(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Parameter 0 is the user id whose setting is read; it is taken from the request
                // and is not compared with the logged-in user's id here.
                Guid userID = cbRequest.GetRequestParam(0).ParseGuid();
                string settingName = cbRequest.GetRequestParam(1).ParseString();

                // GetUserSetting performs the lookup; its string result goes unchanged into slot
                // 0.
                string userSetting = GetUserSetting(loggedInUser, userID, settingName);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, userSetting);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        //  UsersGetRoles
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_UsersGetRoles(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Parameter 1 carries the object ids as one string, passed to UsersGetRoles
                // without parsing here.
                int objectTypeID = cbRequest.GetRequestParam(0).ParseInteger();
                string objectIDs = cbRequest.GetRequestParam(1).ParseString();
                // Both flags use ParseBoolean with a fallback of false.
                bool forAssignmentValues = cbRequest.GetRequestParam(2).ParseBoolean(false);
                bool pruneBadRoleIDs = cbRequest.GetRequestParam(3).ParseBoolean(false);

                // UsersGetRoles builds the roles DataSet, which is returned whole in one slot.
                DataSet rolesResults = UsersGetRoles(loggedInUser, objectTypeID,
                    objectIDs, forAssignmentValues, pruneBadRoleIDs);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, rolesResults);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        //  GetDefaultSecurity
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetDefaultSecurity(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid objectID = cbRequest.GetRequestParam(0).ParseGuid();
                // These initial values are overwritten, since GetDefaultSecurity must assign all
                // three out parameters.
                AccessLevel eAccessLevel = AccessLevel.View;
                Guid sourceID = Guid.Empty;
                DataTable dtRoleAccess = null;

                GetDefaultSecurity(loggedInUser, objectID, out eAccessLevel, out sourceID, out dtRoleAccess);

                // Slot 0 is the access level, 1 the source id, 2 the role-access table, in the
                // order the out parameters come back.
                cbResponse.InitRequestParams(3);
                cbResponse.SetRequestParam(0, eAccessLevel);
                cbResponse.SetRequestParam(1, sourceID);
                cbResponse.SetRequestParam(2, dtRoleAccess);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        //  GetDefaultSecurityByType
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetDefaultSecurityByType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Parameter 0 is a source id and 1 an object type; both go to
                // GetDefaultSecurityByType, whose DataSet is returned whole.
                Guid sourceID = cbRequest.GetRequestParam(0).ParseGuid();
                int objectType = cbRequest.GetRequestParam(1).ParseInteger();

                DataSet dsAccess = GetDefaultSecurityByType(loggedInUser, sourceID, objectType);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dsAccess);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e, true);
            }
        }

        // ************************************
        //  GetCustomActionInformation
        //	Entry:
        //		loggedInUser	-> Logged-In User object from database
        //		cbRequest		-> Torlaro request
        //		cbResponse		<-> Torlaro response
        //	Exit
        //		None
        // ************************************
        [RequestResponse("get")]
        internal void Get_GetCustomActionInformation(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Make sure we have the correct number of parameters
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // The custom action is chosen by integer id; GetCustomActionInformation returns a
                // DataTable that fills the single response slot.
                int customActionId = cbRequest.GetRequestParam(0).ParseInteger();

                DataTable dtCustomAction = GetCustomActionInformation(loggedInUser, customActionId);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dtCustomAction);
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e, true);
            }
        }
    }
}
