using Mesa;
using MesaUtilities;
using System;
using System.Data;
using System.Data.SqlClient;

namespace Torlaro
{
    /// <summary>
    /// Provides the data used by the Torlaro client.
    /// </summary>
    public partial class TorlaroServerData : IDisposable
    {
        #region LookupGetObjects
        /// <summary>
        /// Retrieves information related to a stored lookup.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Lookup Id, use Guid.Empty to create a new one.
        ///     [1]             - Page number to return.
        ///     [2]             - Number of records to return per page.
        ///     [3]             - Object type to return [See: CBDataStructures.dll MesaObjectType enum.]
        ///     [4]             - A list of subtypes to get.  This is a comma delimited list.  Pass NULL or an empty string to get all.
        ///     [5]             - Boolean indicating whether to do a sorted insert.
        ///     [6]             - Boolean indicating whether to find both active and inactive objects.</param>
        /// <param name="cbResponse">Response parameters</param>
        ///     [0]             - DataSet of objects.
        ///     [1]             - The total number of records filtered.
        ///     [2]             - The Lookup Id of the lookup used to get the objects.
        [RequestResponse("get")]
        internal void Get_LookupGetObjects(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 7)
            {
                // Each handler checks only the minimum number of parameters. Extra parameters are
                // ignored.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Declare the dataset var to avoid allocation errors.
                System.Data.DataSet dsDataSet = new System.Data.DataSet("objects");

                // Get the request parameters
                Guid lookupId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                // The page number and page size fall back to zero when they cannot be parsed. That
                // value is handed to LookupGetObjects unchanged.
                int pageNumber = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
                int recordsToReturn = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(3), 0);
                string objectSubTypes = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(4));
                bool sortedInsert = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(5));
                bool findinactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(6));
                // totalRecords is filled by reference and holds the number of filtered records,
                // not the size of the returned page.
                int totalRecords = 0;
                
                // Call the delegated method to perform the actual update.
                cbResponse.ErrorText = LookupGetObjects(loggedInUser, ref lookupId, pageNumber, recordsToReturn, objectType, objectSubTypes, sortedInsert, findinactive, ref dsDataSet, ref totalRecords);

                // The three response values are set only when the lookup reports no error. On
                // error the client gets the error text alone.
                if (cbResponse.ErrorText.Length == 0)
                {
                    // Prepare the response parameters
                    cbResponse.InitRequestParams(3);
                    cbResponse.SetRequestParam(0, dsDataSet);
                    cbResponse.SetRequestParam(1, totalRecords);
                    // The lookup id is returned because a request with Guid.Empty creates a new
                    // lookup. The client needs the new id to fetch further pages.
                    cbResponse.SetRequestParam(2, lookupId);
                }
            }
            catch (Exception ex)
            {
                // Handlers that pass true here do not set ErrorText themselves. Any message the
                // client sees then comes from the exception handler.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion LookupGetObjects

        /// <summary>
        /// Clears the stored lookup results
        /// </summary>
        /// <param name="loggedInUser">The currently logged in user.</param>
        /// <param name="lookupId">The GUID of the lookup to clear from the database.</param>
        /// <returns>An information string that will be empty if the update process was successful.  Otherwise this
        /// string will contain details related to any errors that occurred.</returns>
        private string LookupClearResults(LoggedInUser loggedInUser, Guid lookupId)
        {
            string returnValue = string.Empty;

            // Run the delete process.
            try
            {
                // The lookup id is sent as a uniqueidentifier with size 0, since fixed-size types
                // take no length.
                SqlParameter[] parms = new SqlParameter[1];
                parms[0] = MesaDAL.MakeInParam("@lookup", System.Data.SqlDbType.UniqueIdentifier, 0, lookupId);
                // No output is read back. Success means only that the procedure ran without
                // throwing.
                loggedInUser.mesaDAL.RunProc("cb_Lookup_Clear", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // The error is both logged and returned as text, matching the rule that an empty
                // string means success.
                return ex.Message;
            }

            // Reached only when the procedure ran without an exception, so the empty string
            // signals success.
            return returnValue;
        }

        #region LookupClearResults
        /// <summary>
        /// Clears the stored lookup results
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Lookup object GUID.</param>
        /// <param name="cbResponse">Response parameters</param>
        [RequestResponse("get")]
        internal void Set_LookupClearResults(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the request parameters
                Guid lookupId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

                // Call the delegated method to perform the actual update.
                cbResponse.ErrorText = LookupClearResults(loggedInUser, lookupId);
            }
            catch (Exception ex)
            {
                // Failures while parsing the id or clearing the lookup are passed to the exception
                // handler with the flag set.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion LookupClearResults

        #region MesaObjectGetOtherKey

        /// <summary>
        /// Gets the other key from the objects table based on the object id.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - The object ID.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - the OtherKey value.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetOtherKey(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the ObjectsId from the request.
            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

            // The parameters are built outside the try block. Only the procedure call and the
            // reading of its result are covered by the handler below.
            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
            // The output parameter holds up to 255 characters. Longer values from the procedure
            // would be cut to this size.
            parms[1] = MesaDAL.MakeOutParam("@otherkey", System.Data.SqlDbType.VarChar, 255);

            try
            {
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetOtherKey", parms);

                // The "as string" cast turns a DBNull output into null. An object with no other
                // key therefore produces a response with no parameters and no error.
                string returnString = parms[1].Value as string;

                if (returnString != null)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, parms[1].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion MesaObjectGetOtherKey

        #region GetServerDateTime
        /// <summary>
        /// Gets the local date and time on the server
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters:
        ///     [0]             - Boolean value of whether or not to return UTC time.
        ///     [1]             - Boolean value of whether or not to return the database time as well.
        /// </param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DateTime value containing the Server's date and time.
        ///     [1]             - DateTime value containing the database's date and time.</param>
        [RequestResponse("get")]
        internal void Get_GetServerDateTime(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                // Validate the number of response parms
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                bool useUtc = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(0));
                bool includeDbDateTime = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));

                // When database time is not requested, DateTime.MinValue is returned in slot 1 so
                // the response always has two parameters.
                DateTime serverDateTime = DateTime.MinValue;
                DateTime dbDateTime = DateTime.MinValue;

                // The database time is fetched before the server clock is read. Server time is
                // therefore taken after the database round trip, not before it.
                if (includeDbDateTime)
                {
                    // The same UTC flag is passed to the database lookup, so both values use the
                    // same time basis.
                    dbDateTime = GetDatabaseDateTime(useUtc);
                }

                if (useUtc)
                {
                    serverDateTime = DateTime.UtcNow;
                }
                else
                {
                    serverDateTime = DateTime.Now;
                }

                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(0, serverDateTime);
                cbResponse.SetRequestParam(1, dbDateTime);
            }
            catch (Exception ex)
            {
                // Like the lookup handler, this passes true and sets no error text of its own.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion GetServerDateTime

        #region GetAllRelatedObjects
        /// <summary>
        /// Gets all objects related to the specified object
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid specifying the object who's related objects are to be returned.
        ///     [1]             - Number specifying the type of object to load
        ///     [2]             - Boolean indicating whether or not to return hidden items
        /// </param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet of related objects.
        ///     [1]             - Number indicating the total number of related objects returned.</param>
        [RequestResponse("get")]
        internal void Get_GetAllRelatedObjects(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                // Validate the number of response parms
                if (cbRequest.Count < 3)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
                // Hidden defaults to false when parameter 2 cannot be parsed.
                bool hidden = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2), false);

                DataSet dataSet = null;
                int totalRecords = 0;

                // Both outputs are reported only on success. totalRecords stays zero on failure.
                cbResponse.ErrorText = GetAllRelatedObjects(loggedInUser, objectId, objectType, hidden, ref dataSet, ref totalRecords);

                if (String.IsNullOrEmpty(cbResponse.ErrorText))
                {
                    cbResponse.InitRequestParams(2);
                    cbResponse.SetRequestParam(0, dataSet);
                    cbResponse.SetRequestParam(1, totalRecords);
                }
            }
            catch (Exception ex)
            {
                // Failures are left to the exception handler. No partial response is written
                // because the parameters are set only after success.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion GetAllRelatedObjects

        #region ReportObjectsByUser
        /// <summary>
        /// Gets the Objects identified by the Torlaro users listed in the list.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters.
        /// 
        ///     [0]             - A comma-delimited list of torlaro user IDs for which to return modifed objects.
        ///                         Specify an empty string to run the results on all users.
        ///     [1]             - The minimum modified date to return in the results.
        ///                         Specify MSSQL's minimum date (1/1/1753) to run results on the MesaObject MinimumDateTime.
        ///     [2]             - The maximum modified date to return in the results.
        ///                         Specify MSSQL's maximum date (1/1/9999) to run results on the MesaObject MaximumDateTime.
        ///     [3]             - A comma-delimited list of MesaObjectTypes for which to run results.
        ///                         Specify an empty string to run the results on all object types.
        ///     [4]             - Boolean flag indicating whether or not to generate a report summary.  This is in addition
        ///                         to the detailed report.
        ///     [5]             - Boolean flag indicating whether or not to include the list of detailed objects in the report.
        ///     [6]             - Boolean flag indicating whether or not to include the ModifiedDateTime in the detailed results.
        /// </param>
        /// <param name="cbResponse">Response parameters</param>
        ///     [0]             - A dataset consisting of the requested report.
        [RequestResponse("get")]
        internal void Get_ReportObjectsByUser(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 7)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Validate user rights
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ViewActivityReports))
            {
                cbResponse.ErrorText = "You do not have rights to view activity reports.";
                return;
            }

            string userList = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            DateTime dateStart = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(1));
            DateTime dateStop = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(2));
            string objectTypes = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
            bool summary = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(4));
            bool detailed = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(5));
            bool modifiedtime = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(6));

            object sqlStartDate = DBNull.Value;
            object sqlStopDate = DBNull.Value;

            // Null out the date if it has not been modified
            if (dateStart > this.SqlMinimumDate)
            {
                sqlStartDate = dateStart;
            }

            // The stop date is also compared against the minimum date, not a maximum. Only an
            // unset or minimum stop date becomes NULL; any later date, including the SQL maximum,
            // is passed through unchanged.
            if (dateStop > this.SqlMinimumDate)
            {
                sqlStopDate = dateStop;
            }

            // Run the procedure.
            try
            {
                DataSet DS = new DataSet();
                SqlParameter[] parms = new SqlParameter[7];
                parms[0] = MesaDAL.MakeInParam("@userlist", SqlDbType.VarChar, 0, userList);
                parms[1] = MesaDAL.MakeInParam("@datestart", SqlDbType.DateTime, 0, sqlStartDate);
                parms[2] = MesaDAL.MakeInParam("@datestop", SqlDbType.DateTime, 0, sqlStopDate);
                parms[3] = MesaDAL.MakeInParam("@objecttypes", SqlDbType.VarChar, 0, objectTypes);
                parms[4] = MesaDAL.MakeInParam("@summary", SqlDbType.Bit, 0, summary);
                // The "detailed" flag is sent as @objectlist. It decides whether the per-object
                // list is included, separately from the summary flag.
                parms[5] = MesaDAL.MakeInParam("@objectlist", SqlDbType.Bit, 0, detailed);
                // The parameter name @modifedtime is spelled as the stored procedure declares it.
                // Renaming it here alone would break the call.
                parms[6] = MesaDAL.MakeInParam("@modifedtime", SqlDbType.Bit, 0, modifiedtime);

                loggedInUser.mesaDAL.RunProc("cb_Report_ObjectsByUser", parms, out DS);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, DS);

            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion ReportObjectsByUser

        #region MesaObjectGetRelatedObjectByRelationships
        /// <summary>
        /// Gets an object from the database based on the parameters sent in.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - A string of comma-delimited objectid GUIDs.
        ///     [1]             - A comma-delimited list of relationshipids</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - A dataset of results.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetRelatedObjectByRelationships(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Load the parameters
            string objectIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
            string relationships = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            // Validate required parms
            if (String.Empty == objectIds)
            {
                cbResponse.ErrorText = "Invalid object Ids provided.  Unable to get objects.";
                return;
            }

            if (String.Empty == relationships)
            {
                cbResponse.ErrorText = "Invalid relationship types provided.  Unable to get objects.";
                return;
            }

            try
            {
                // Declare the dataset var to avoid allocation errors.
                System.Data.DataSet dsDataSet = new System.Data.DataSet("Related Objects");

                SqlParameter[] parms = new SqlParameter[2];
                // Both lists are sent as varchar(8000). Lists longer than 8000 characters are cut,
                // which can split an id at the boundary.
                parms[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectIds);
                parms[1] = MesaDAL.MakeInParam("@relationships", SqlDbType.VarChar, 8000, relationships);
                // The dataset created above is replaced by the one RunProc returns, so its
                // "Related Objects" name is not what the client receives.
                loggedInUser.mesaDAL.RunProc("cb_ObjectRelationships_GetRelatedObjectsByRelationships", parms, out dsDataSet);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dsDataSet);

            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion MesaObjectGetRelatedObjectByRelationships

        #region MesaObjectGetNameType
        /// <summary>
        /// Gets the object name, type & sub type for the specified object.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid specifying the object who's name, type, and subtype are to be returned.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - String containing the object's name.
        ///     [1]             - Int containing the object's type.
        ///     [2]             - Int containing the object's subtype.
        ///     [3]             - Bool specifying whether the object has been inactivated.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetNameType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

            try
            {
                // A null result means no matching object. In that case the response is left
                // without parameters and with no error text.
                NameGuidType nameGuidType = GetNameGuidType(loggedInUser, objectId);

                if (nameGuidType != null)
                {

                    // Archive the response request values
                    cbResponse.InitRequestParams(4);
                    cbResponse.SetRequestParam(0, nameGuidType.Name);
                    cbResponse.SetRequestParam(1, nameGuidType.Type);
                    cbResponse.SetRequestParam(2, nameGuidType.SubType);
                    // The four response slots follow the fixed order name, type, subtype, inactive
                    // that clients index by position.
                    cbResponse.SetRequestParam(3, nameGuidType.Inactive);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion MesaObjectGetNameType

        #region MesaObjectGetNameTypesMultiple
        /// <summary>
        /// Gets the object name, type & sub type for the specified object.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - comma-delimited list of objectids</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet of values returned from the query</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetNameTypesMultiple(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Load the object IDs      
            string objectIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));

            // An empty id list is rejected before any database call, so the procedure never
            // receives an empty string.
            if (objectIds.Length == 0)
            {
                cbResponse.ErrorText = "Invalid object ids provided";
                return;
            }

            try
            {
                DataSet dataSet = new DataSet();

                SqlParameter[] parms = new SqlParameter[1];
                // The id list is sized at 8000 characters, the varchar limit. Longer lists are cut
                // at that length.
                parms[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectIds);

                // The result table is named "objects" so clients can read it by name.
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectNameTypeMultiple", parms, out dataSet, "objects");

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dataSet);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion MesaObjectGetNameTypesMultiple

        #region MesaObjectGetRelatedObjectsComplete
        /// <summary>
        /// Gets the related objects of the specified type for the object specified.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid specifying the object who's related objects are to be returned.
        ///     [1]             - The object type for which the related objects are to be returned.
        ///     [2]             - String indicating the object subtypes to load.
        ///     [3]             - Bool indicating whether to also find inactive objects.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet containing related objects of type specified.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetRelatedObjectsComplete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
            string objectSubTypes = string.Empty;
            // Subtypes are taken with ToString rather than ParseString. A null parameter leaves
            // the empty string, which the procedure receives as an empty list.
            if (cbRequest.GetRequestParam(2) != null)
            {
                objectSubTypes = cbRequest.GetRequestParam(2).ToString();
            }
            // When parameter 3 cannot be read as a boolean, the logged-in user's
            // ShowInactiveObjects setting is used as the default instead of false.
            bool findinactive = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(3), loggedInUser.ShowInactiveObjects);

            // An empty object id skips the query entirely. The response then has neither
            // parameters nor error text.
            if (objectId != Guid.Empty)
            {
                SqlParameter[] parms = new SqlParameter[4];
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
                parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
                parms[2] = MesaDAL.MakeInParam("@objectsubtypes", SqlDbType.VarChar, 8000, objectSubTypes);
                parms[3] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findinactive);
                try
                {
                    System.Data.DataSet dsRetObjects = new DataSet();

                    loggedInUser.mesaDAL.RunProc("cb_Objects_GetRelatedObjectsWithItemsByTypeWithMarkers", parms, out dsRetObjects);
                    // The response is filled only when the procedure returns more than two tables.
                    // With two or fewer, the caller gets no parameters and no error text.
                    if (dsRetObjects.Tables.Count > 2)
                    {
                        // Table names are assigned from the marker rows the procedure returns, so
                        // clients can look tables up by name instead of by position.
                        MesaUtils.SetTableNamesFromMarkers(ref dsRetObjects);

                        cbResponse.InitRequestParams(1);
                        cbResponse.SetRequestParam(0, dsRetObjects);
                    }
                }
                catch (SqlException ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    // SQL failures return the full exception text, including stack details. Other
                    // failures return only the message.
                    cbResponse.ErrorText = ex.ToString();
                }
                catch (Exception err)
                {
                    CustomExceptionHandler.HandleException(err);
                    cbResponse.ErrorText = err.Message;
                }
            }
        }
        #endregion MesaObjectGetRelatedObjectsComplete

        #region MesaObjectGetRelatedObjectsRelatedObjects
        /// <summary>
        /// Gets the related objects of the specified type for the object specified.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid specifying the object who's related objects are to be returned.
        ///     [1]             - The parent object type for which the related objects have their own related objects that are to be returned.
        ///     [2]             - The object type of the related objects to the object Id for which the method returns their related objects.
        ///     [3]             - Bool indicating whether to also find inactive objects.
        ///     [4]             - Bool indicating whether to get the related items as well.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet containing related objects of type specified.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetRelatedObjectsRelatedObjects(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 5)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            int ParentObjectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
            int ChildObjectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);
            bool hidden = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(3));
            bool getItems = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(4));

            // An empty object id skips the query and leaves the response empty, with no error
            // text.
            if (objectId != Guid.Empty)
            {
                SqlParameter[] parms = new SqlParameter[5];
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
                parms[1] = MesaDAL.MakeInParam("@objecttypeParent", SqlDbType.Int, 0, ParentObjectType);
                parms[2] = MesaDAL.MakeInParam("@objecttypeChild", SqlDbType.Int, 0, ChildObjectType);
                // The getItems and findinactive values are matched to the procedure by parameter
                // name, so the array order here need not follow the request order.
                parms[3] = MesaDAL.MakeInParam("@getItems", SqlDbType.Bit, 0, getItems);
                parms[4] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, hidden);
                try
                {
                    System.Data.DataSet dsRetObjects = new DataSet("Objects");

                    loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_GetRelatedObjectsRelatedObjects", parms, out dsRetObjects);
                    // Here the table names are set from markers without first checking how many
                    // tables came back, unlike the related-objects-complete handler.
                    MesaUtils.SetTableNamesFromMarkers(ref dsRetObjects);

                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dsRetObjects);
                }
                catch (SqlException ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    // As in the other handler, SqlException returns the full exception text, while
                    // other exceptions return only the message.
                    cbResponse.ErrorText = ex.ToString();
                }
                catch (Exception err)
                {
                    CustomExceptionHandler.HandleException(err);
                    cbResponse.ErrorText = err.Message;
                }
            }
        }
        #endregion MesaObjectGetRelatedObjectsRelatedObjects

        #region MesaObjectGetRelatedObjects
        /// <summary>
        /// Gets the related objects of the specified type for the object specified.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Comma-delimited list of objectIds
        ///     [1]             - Comma-delimited list of relationshipIds
        ///     [2]             - The object type for which the related objects are to be returned.
        ///     [3]             - Hidden objects to also retrieve.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet containing related objects of type specified.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetRelatedObjects(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                string objectIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                string relationshipIds = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                int imageType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);
                // Hidden defaults to false when the value cannot be parsed.
                bool hidden = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(3), false);

                DataSet dataSet = null;

                // The dataset is only used when no error text comes back.
                cbResponse.ErrorText = MesaObjectGetRelatedObjects(loggedInUser, objectIds, relationshipIds, imageType, hidden, true, out dataSet);

                if (String.IsNullOrEmpty(cbResponse.ErrorText))
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dataSet);
                }
            }
            catch (Exception ex)
            {
                // As with the other handlers that pass true, the error text is not set here.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion MesaObjectGetRelatedObjects

        #region MesaObjectGetCompleteObject
        /// <summary>
        /// Gets the complete object.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Object GUID to get.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet containing objects.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetCompleteObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                // Validate the number of response parms
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                DataSet dataSet = new DataSet();

                if (objectId != Guid.Empty)
                {
                    cbResponse.ErrorText = MesaObjectGetCompleteObject(loggedInUser, objectId, ref dataSet);

                    // The dataset is returned even when MesaObjectGetCompleteObject reports an
                    // error, so both an error and a dataset can be sent back.
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dataSet);
                }

                // An empty object id skips the lookup, leaves the dataset without tables, and so
                // ends with the "no object found" message. That also happens when a valid id
                // matches nothing.
                if (cbResponse.ErrorText.Length == 0 && dataSet.Tables.Count == 0)
                {
                    cbResponse.ErrorText = "No object found with the specified Object Id";
                }
            }
            catch (Exception ex)
            {
                // Failures, including those from the lookup call, are reported through the
                // exception handler with no ErrorText set here.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion MesaObjectGetCompleteObject

        #region GetAllObjectsForType
        /// <summary>
        /// Gets all objects from the database of the specified type and subtype.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Number identifying the type of objects being returned (See: MesaObjectType in the CBDataStructures dll project)
        ///     [1]             - Number identifying the subtype of objects being returned.  Use 0 for all.
        ///     [2]             - Bool indicating whether to return inactive objects also
        ///     [3]             - Object sort options [object]</param>
        ///                         Please refer to the MesaUtilitiesBase.QuickListOptions object's Write method for
        ///                         the detailed object structure used by the process to return a lookup.
        /// <param name="cbResponse">Response parameters
        ///     [0]             - dataset of objects from the database.</param>
        [RequestResponse("get")]
        internal void Get_GetAllObjectsForType(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);
            int objectsubtype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);
            bool includeHidden = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2));
            // Parameter 3 is cast directly to QuickListOptions, so it must be that type or null
            // when the request is built.
            QuickListOptions sortOptions = (QuickListOptions)cbRequest.GetRequestParam(3);

            // An object type of zero or less, including an unparseable value, returns nothing and
            // no error text.
            if (objectType > 0)
            {
                DataSet dataSet = null;

                cbResponse.ErrorText = GetAllObjects(loggedInUser, objectType, objectsubtype, includeHidden, sortOptions, ref dataSet);

                if (string.IsNullOrEmpty(cbResponse.ErrorText))
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, dataSet);
                }
            }
        }
        #endregion GetAllObjectsForType

        /// <summary>
        /// Gets the related children for the specified object
        /// </summary>
        /// <param name="loggedInUser">The currently logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Object type(see: DaoMesaObjectType)
        ///     [1]             - Object ID</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - LookupData containing related objects of the specified type</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetRelatedList(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);
            Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));

            // The variable shares its type's name. Inside this method, LookupData refers to the
            // local variable.
            LookupData LookupData = null;

            cbResponse.ErrorText = MesaObjectGetRelatedList(loggedInUser, ref LookupData, objectType, objectId);

            // A null LookupData with no error text leaves the response without parameters.
            if (cbResponse.ErrorText.Length == 0 && LookupData != null)
            {
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, LookupData);
            }
        }

        #region MesaObjectGetByName
        /// <summary>
        /// Gets an object from the database based on the parameters sent in.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Object Type
        ///     [1]             - Object name</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - Guid of the object based on the parameters sent in.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectGetByName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);
            string objectName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            DataSet dataSet = new DataSet();

            cbResponse.ErrorText = GetObjectsByName(loggedInUser, objectType, objectName, out dataSet);

            if (cbResponse.ErrorText.Length == 0)
            {
                try
                {
                    // The handler responds only when the dataset has an "objects" table that
                    // passes the row-count check. Otherwise the response is left empty with no
                    // error.
                    if (MesaUtilsBase.DSHasTableAndRowCount(dataSet, "objects", 3))
                    {
                        cbResponse.InitRequestParams(1);
                        // Only the first column of the first row is returned. If several objects
                        // share the name, the others are dropped.
                        cbResponse.SetRequestParam(0, MesaUtilsBase.ParseGuid(dataSet.Tables["objects"].Rows[0][0]));
                    }
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    cbResponse.ErrorText = ex.Message;
                }
            }
        }
        #endregion MesaObjectGetByName

        #region MesaObjectsGetByName
        /// <summary>
        /// Gets an object from the database based on the parameters sent in.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Object Type
        ///     [1]             - Object names</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - dataset of objects.</param>
        [RequestResponse("get")]
        internal void Get_MesaObjectsGetByName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), 0);
            string objectNames = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

            DataSet dataSet = new DataSet();

            // Several names go through the same GetObjectsByName call as a single name. The name
            // string is passed through as received.
            cbResponse.ErrorText = GetObjectsByName(loggedInUser, objectType, objectNames, out dataSet);

            if (cbResponse.ErrorText.Length == 0)
            {
                try
                {
                    // This applies the same table and row check as the single-name lookup, but the
                    // whole dataset is returned instead of the first id.
                    if (MesaUtilsBase.DSHasTableAndRowCount(dataSet, "objects", 3))
                    {
                        cbResponse.InitRequestParams(1);
                        cbResponse.SetRequestParam(0, dataSet);
                    }
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    cbResponse.ErrorText = ex.Message;
                }
            }
        }
        #endregion MesaObjectsGetByName

        #region GetUserRights
        /// <summary>
        /// Gets all users who have rights for the specified operation or object and returns the list.
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid specifying the user who's rights are being retrieved.</param>
        ///                         If a guid of empty is used then all users are returned.
        /// <param name="cbResponse">Response parameters
        ///     [0]             - DataSet of users and their rights.</param>
        [RequestResponse("get")]
        internal void Get_GetUserRights(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Validate user rights
            if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
            {
                cbResponse.ErrorText = "You do not have permission to manage users.";
                return;
            }

            // ParseGuid's result is boxed into an object, so Equals in the next check compares the
            // boxed value with Guid.Empty.
            object UserID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

            try
            {
                // An empty id is widened to "all users" only for administrators. For anyone else
                // the request is refused rather than narrowed to the caller.
                if (UserID.Equals(Guid.Empty))
                {
                    if (ServerHelper.IsCurrentUserAdmin(loggedInUser.mesaDAL))
                    {
                        // DBNull is sent instead of Guid.Empty so the procedure receives SQL NULL.
                        // UserID is typed as object so it can hold either a Guid or DBNull.
                        UserID = DBNull.Value;
                    }
                    else
                    {
                        cbResponse.ErrorText = MesaUtils.FormatErrorMsg("Invalid User ID provided.");
                        return;
                    }
                }

                // Declare the dataset var to avoid allocation errors.
                System.Data.DataSet dsDataSet = new System.Data.DataSet();

                SqlParameter[] parms = new SqlParameter[1];
                parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, UserID);
                // The returned table is named "userrights".
                loggedInUser.mesaDAL.RunProc("cb_MesaSysUserRights_GetUserRights", parms, out dsDataSet, "userrights");

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, dsDataSet);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion GetUserRights

        #region IsUserAdmin
        /// <summary>
        /// Determines whether or not a given user is an administrator
        /// </summary>
        /// <param name="loggedInUser">Detailed information related to the logged in user.</param>
        /// <param name="cbRequest">Request parameters
        ///     [0]             - Guid of user to check.</param>
        /// <param name="cbResponse">Response parameters
        ///     [0]             - bool value indicating whether or not the specified user is an administrator.</param>
        [RequestResponse("get")]
        internal void Get_IsUserAdmin(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the number of response parms
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                // An empty user id means the check runs against the logged-in user, so a client
                // can ask about itself without knowing its own id.
                if (Guid.Empty == userId)
                {
                    userId = loggedInUser.UserId;
                }

                SqlParameter[] parms = new SqlParameter[2];
                // The user id goes to a parameter named @objectid, which is the name this
                // procedure expects.
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, userId);
                // The procedure writes its answer to this integer output parameter. ParseBoolean
                // then turns it into the result, with false as the fallback.
                parms[1] = MesaDAL.MakeOutParam("@ret", SqlDbType.Int, 0);

                loggedInUser.mesaDAL.RunProc("cb_Utils_IsUserAdmin", parms);
                // The response carries a value only when the procedure reports true. A false or
                // unreadable result leaves the response with no parameters and no error text, so
                // callers read a missing value as "not an administrator".
                if (MesaUtilsBase.ParseBoolean(parms[1].Value, false))
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, true);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // Any failure, including a failed procedure call, is reported as text and leaves
                // no result value.
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion IsUserAdmin

    }
}
