/*
 * Turns client requests into calls on this server object and packs the results into the response.
 * Most handlers share one shape: compare cbRequest.Count with the request's NumParms value and
 * stop with an error text if too few arrived; read each value by its enum index; call a member
 * method; then size the response with InitRequestParams and fill it by position. Activity lookups
 * run stored procedures through the user's mesaDAL. Batch handlers work through the shared
 * cbBatchQueue field. BuildSearchString assembles a SELECT over BitViewSecurity from an object
 * type, item type and search text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using CBRequestResponse;
using Mesa;
using MesaSystem;
using MesaUtilities;
using ServerConfig = MesaUtilities.ServerConfig;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        #region "Miscellaneous requests and responses"

        /// <summary>
        /// Handles an activities query. When too few parameters arrive it sets ErrorText and
        /// returns before any response parameters are created, so the client gets an error and no
        /// data. Otherwise the one response slot, index 0, holds the DataSet that ActivitiesGet
        /// returns.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_ActivitiesGet(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.NumParms)
            {
                // Parameters are read by fixed index below, so this guard must run first; a short
                // request would otherwise index past the values sent.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Parsing and the query share one try block, so a failure in either goes to the same
            // handler and no response parameters are set.
            try
            {
                // Get the request parameters
                bool findInactive = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.Find_Inactive), loggedInUser.ShowInactiveObjects);
                // The user's ShowInactiveObjects setting is passed here as well as for
                // Find_Inactive above, so both flags get the same second argument.
                bool onlyTasksEvents = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.OnlyTasksEvents), loggedInUser.ShowInactiveObjects);
                string subtypes = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.Subtypes));
                string priorities = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.Priorities));
                string userIds = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.UserIds));
                // The min and max dates go to ActivitiesGet unchanged; nothing here checks that
                // the minimum comes before the maximum.
                DateTime minStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.minStartDate));
                DateTime maxStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGet.maxStartDate));

                // Call the member function
                DataSet results = ActivitiesGet(loggedInUser, findInactive, onlyTasksEvents, subtypes,
                    priorities, userIds, minStartDate, maxStartDate);

                // Send the response
                cbResponse.InitRequestParams(1);
                // Slot 0 is the only response value, matching InitRequestParams(1) just above.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Handles the related-activities request for one object id. It follows the same validate,
        /// parse, call and respond steps as Get_ActivitiesGet and fills response slot 0 with the
        /// DataSet from ActivitiesGetRelated.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_ActivitiesGetRelated(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_ActivitiesGetRelated.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the request parameters
                Guid objectId = MesaUtilities.MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetRelated.ObjectId));
                // FindCompleted and OnlyTasksEvents get a literal false as the second argument,
                // while FindAll gets the user's ShowInactiveObjects setting.
                bool findCompleted = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetRelated.FindCompleted), false);
                bool onlyTasksEvents = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetRelated.OnlyTasksEvents), false);
                // The argument order differs from the request order: findAll is passed before
                // onlyTasksEvents in the call below, so both orders must change together.
                bool findAll = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetRelated.FindAll), loggedInUser.ShowInactiveObjects);

                // Call the member function
                DataSet results = ActivitiesGetRelated(loggedInUser, objectId, findCompleted,
                    findAll, onlyTasksEvents);

                // Send the response
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                // Failures are handed to the shared handler and ErrorText is left untouched,
                // unlike the batch status handlers, which copy the exception message into
                // ErrorText.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Retrieve more activity information.
        /// </summary>
        /// <param name="loggedInUser">LoggedInUser.</param>
        /// <param name="minStartDate">The minimum start date.</param>
        /// <param name="maxStartDate">The maximum start date.</param>
        /// <returns>Returns additional activity information.</returns>
        private DataSet ActivitiesGetMoreInfo(LoggedInUser loggedInUser, DateTime minStartDate,
            DateTime maxStartDate)
        {
            // Initialize the proc result
            DataSet procResult = null;

            // procResult starts as null, so if RunProc fails and the handler returns, the caller
            // gets null and no DataSet.
            try
            {
                // Call the more info procedure. 
                SqlParameter[] aParams = new SqlParameter[3];

                // Activities are limited to the logged-in user's id; the caller has no way to
                // choose another user here.
                aParams[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                aParams[1] = MesaDAL.MakeInParam("@minstartdate", SqlDbType.DateTime, 0, minStartDate);
                aParams[2] = MesaDAL.MakeInParam("@maxstartdate", SqlDbType.DateTime, 0, maxStartDate);
                // RunProc fills procResult through the ref argument; the last argument,
                // "moreinfo", goes to RunProc together with the procedure name.
                loggedInUser.mesaDAL.RunProc("cb_Activities_GetMoreInfo", aParams, ref procResult, "moreinfo");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

            // Returned whether or not the procedure ran, so callers must allow for null.
            return procResult;
        }

        /// <summary>
        /// Request handler for ActivitiesGetMoreInfo. It reads only the two dates; the user id
        /// comes from loggedInUser, not from the request.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_ActivitiesGetMoreInfo(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_ActivitiesGetMoreInfo.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the request parameters
                DateTime minStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetMoreInfo.minStartDate));
                // Both dates go through the same ParseDate call, and the result is handed on
                // without any range check.
                DateTime maxStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_ActivitiesGetMoreInfo.maxStartDate));

                // Call the member function
                DataSet results = ActivitiesGetMoreInfo(loggedInUser, minStartDate, maxStartDate);

                // Send the response
                cbResponse.InitRequestParams(1);
                // The DataSet from ActivitiesGetMoreInfo is sent as is, even when it is null after
                // a failed procedure call.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Retrieve multi-month activity information.
        /// </summary>
        /// <param name="loggedInUser">LoggedInUser.</param>
        /// <param name="findinactive">True if inactive activities should be included.</param>
        /// <param name="findcompleted">True if completed activities should be included.</param>
        /// <param name="userids">The user ids, or "AllUsers" for all users.</param>
        /// <param name="subtypes">The activity subtypes.</param>
        /// <param name="priorities">The activity priorities.</param>
        /// <param name="minStartDate">The minimum start date.</param>
        /// <param name="maxStartDate">The maximum start date.</param>
        /// <returns>Returns multi-month activity information.</returns>
        private DataSet ActivitiesGetMultiMonthInfo(LoggedInUser loggedInUser, bool findinactive, bool findcompleted, string userids, string subtypes, string priorities,
            DateTime minStartDate, DateTime maxStartDate)
        {
            // Initialize the proc result
            DataSet procResult = null;

            // The client sends the literal "AllUsers" to ask for every user. It is swapped for an
            // empty string before the call, so the procedure gets an empty @userids list in that
            // case. Any other value, such as a list of ids, passes through untouched.
            if (userids == "AllUsers")
            {
                userids = string.Empty;
            }

            // The swap above runs outside the try block; only building the parameters and running
            // the procedure are covered by the handler.
            try
            {
                // Call the multi-month info procedure. 
                SqlParameter[] aParams = new SqlParameter[8];

                // The user's TimeZoneOffSet is passed with the date range so the procedure can
                // relate the stored times to the user's local time.
                aParams[0] = MesaDAL.MakeInParam("@localtimeoffset", SqlDbType.Int, 0, loggedInUser.TimeZoneOffSet);
                aParams[1] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findinactive);
                aParams[2] = MesaDAL.MakeInParam("@findcompleted", SqlDbType.Bit, 0, findcompleted);
                aParams[3] = MesaDAL.MakeInParam("@minstartdate", SqlDbType.DateTime, 0, minStartDate);
                // The three list parameters are declared as VarChar with size 8000, so each list
                // is bound as varchar text of up to 8000 characters.
                aParams[4] = MesaDAL.MakeInParam("@userids", SqlDbType.VarChar, 8000, userids);
                aParams[5] = MesaDAL.MakeInParam("@subtypes", SqlDbType.VarChar, 8000, subtypes);
                aParams[6] = MesaDAL.MakeInParam("@priorities", SqlDbType.VarChar, 8000, priorities);
                // The array order does not follow the procedure's argument order (@maxstartdate
                // comes last). Parameters are named, so only the names and the array length of
                // 8000-character strings, eight entries, must stay in step.
                aParams[7] = MesaDAL.MakeInParam("@maxstartdate", SqlDbType.DateTime, 0, maxStartDate);
                // "multimonthinfo" is passed to RunProc with the results, in the same way as
                // "moreinfo" in ActivitiesGetMoreInfo.
                loggedInUser.mesaDAL.RunProc("cb_Activities_GetMultiMonthInfo", aParams, ref procResult, "multimonthinfo");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

            return procResult;
        }

        /// <summary>
        /// Request handler for the multi-month view. Its parameter indexes come from the
        /// RequestParms_IntF_ enum, not the RequestParms_Get_ one the other activity handlers use.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_ActivitiesGetMultiMonthInfo(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the request parameters
                bool findinactive = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.FindInactive));
                bool findcompleted = MesaUtilities.MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.FindCompleted));
                // The user list is passed on as received, including the "AllUsers" marker, which
                // ActivitiesGetMultiMonthInfo handles.
                string userids = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.UserIds));
                string subtypes = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.Subtypes));
                string priorities = MesaUtilities.MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.Priorities));
                DateTime minStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.minStartDate));
                DateTime maxStartDate = MesaUtilities.MesaUtilsBase.ParseDate(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.maxStartDate));

                // Call the member function
                DataSet results = ActivitiesGetMultiMonthInfo(loggedInUser, findinactive, findcompleted, userids, subtypes, priorities, minStartDate, maxStartDate);

                // Send the response
                cbResponse.InitRequestParams(1);
                // One response slot holds the DataSet, or null if the procedure call failed.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Fetches several objects at once. The client sends a DataSet describing the objects, and
        /// that DataSet is wrapped in a LookupData before GetMultipleObjects runs.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_GetMultipleObjects(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_GetMultipleObjects.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the lookup data
                LookupData lookupData = new LookupData(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetMultipleObjects.LookupData) as DataSet);

                // Call the member function
                DataSet results = GetMultipleObjects(loggedInUser, lookupData);

                // Send the response
                cbResponse.InitRequestParams(1);
                // The answer is a single DataSet in slot 0.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }


        /// <summary>
        /// Checks the user's rights on a set of objects. The requested access level and the lookup
        /// DataSet come from the request. The reply is the DSObjects DataSet of the LookupData that
        /// VerifySecurityRights returns.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_VerifySecurityRights(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_VerifySecurityRights.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Get the lookup data
                SecurityRights accessLevel = (SecurityRights)cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_VerifySecurityRights.SecurityRights);
                DataSet verifyDS = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_VerifySecurityRights.LookupData) as DataSet;

                // When this check fails, the method ends with no response parameters and no
                // ErrorText. The client then sees neither data nor an error.
                if (MesaUtilsBase.DSHasTableAndRowCount(verifyDS, 0, 1))
                {
                    LookupData lookupData = new LookupData(verifyDS);

                    // Call the member function
                    LookupData results = VerifySecurityRights(loggedInUser, lookupData, accessLevel);

                    // A null result from VerifySecurityRights is allowed and turns into a null
                    // DataSet in slot 0 rather than an exception.
                    DataSet resultsDS = null;
                    if (results != null)
                    {
                        resultsDS = results.DSObjects;
                    }

                    // Send the response
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0,
                        resultsDS);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Returns a DataTable, not a DataSet, from GetItemValues for a data type and an item type.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_GetItemValues(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_GetItemValues.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Call the member function
                int type = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetItemValues.DataType), 0);
                // Both integers are parsed with 0 as the second argument to ParseInteger.
                int itemType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetItemValues.ItemType), 0);
                DataTable results = GetItemValues(loggedInUser, type, itemType);

                // Send the response
                cbResponse.InitRequestParams(1);
                // The DataTable goes in slot 0; clients of this request must expect a table rather
                // than a DataSet.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Returns field information as a DataTable for a data type. The specificSubtype flag is
        /// parsed with false as its second argument.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_GetFieldInformation(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Get_GetFieldInformation.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            try
            {
                // Call the member function
                int type = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetFieldInformation.DataType), 0);
                bool specificSubtype = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetFieldInformation.SpecificSubtype), false);
                DataTable results = GetFieldInformation(loggedInUser, type, specificSubtype);

                // Send the response
                cbResponse.InitRequestParams(1);
                // As with Get_GetItemValues, the single response value is a DataTable.
                cbResponse.SetRequestParam(0, results);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        #endregion

        #region "Run Requests and Responses"

        /// <summary>
        /// Queues a maintenance action with up to three loose parameters. Unlike the get handlers,
        /// nothing here sits in a try block. An exception from the casts, the parsing or
        /// AddMaintenanceAction therefore propagates to whoever dispatched the request.
        /// </summary>
        [RequestResponseAttribute("run")]
        internal void Run_AddMaintenanceAction(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Call the member function
            MesaMaintenanceAction maintAction = (MesaMaintenanceAction)cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.MaintAction);
            object param1 = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.Param1);
            object param2 = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.Param2);
            object param3 = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.Param3);
            // NumParams tells AddMaintenanceAction how many of param1 to param3 to use, and 1 is
            // passed as the second argument to ParseInteger.
            int numParams = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_AddMaintenanceAction.NumParams), 1);
            // The method's return value becomes ErrorText, so an empty string here means success
            // and no response parameters are ever set.
            cbResponse.ErrorText = AddMaintenanceAction(loggedInUser, maintAction, param1, param2, param3, numParams);
        }

        /// <summary>
        /// Changes a batch's state through cbBatchQueue. The user id is passed along with the batch
        /// id and the new state. Whatever string the queue returns becomes the response's
        /// ErrorText.
        /// </summary>
        internal void Run_SetBatchState(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_SetBatchState.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid batchId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_SetBatchState.BatchId));
            // BatchJobState.Unknown is the second argument to ParseEnumerator.
            BatchJobState batchState = MesaUtilsBase.ParseEnumerator<BatchJobState>(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_SetBatchState.BatchState), BatchJobState.Unknown);

            // Call the member function
            cbResponse.ErrorText = (this.cbBatchQueue.SetBatchState(loggedInUser.UserId, batchId, batchState));
        }

        /// <summary>
        /// Pauses or resumes one batch. Unlike SetBatchState and TerminateBatch, no user id is
        /// passed to the queue.
        /// </summary>
        internal void Run_PauseBatch(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_PauseBatch.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid batchId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_PauseBatch.BatchId));
            // One flag covers both directions: true asks the queue to pause, false to resume.
            bool pause = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_PauseBatch.Pause));

            // Call the member function
            cbResponse.ErrorText = (this.cbBatchQueue.PauseBatch(batchId, pause));
        }

        /// <summary>
        /// Pauses or resumes every batch in cbBatchQueue with one flag, returning the queue's
        /// string as ErrorText.
        /// </summary>
        internal void Run_PauseAllBatches(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_PauseAllBatches.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            bool pause = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_PauseAllBatches.Pause));

            // Call the member function
            cbResponse.ErrorText = (this.cbBatchQueue.PauseAllBatches(pause));
        }

        /// <summary>
        /// Needs no request values, so there is no parameter count check; only the caller's user id
        /// goes to the queue.
        /// </summary>
        internal void Run_TerminateAllBatches(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Call the member function
            cbResponse.ErrorText = (this.cbBatchQueue.TerminateAllBatches(loggedInUser.UserId));
        }

        /// <summary>
        /// Terminates one batch by id, passing the caller's user id to the queue as well.
        /// </summary>
        internal void Run_TerminateBatch(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_TerminateBatch.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid batchId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_TerminateBatch.BatchId));

            // Call the member function
            cbResponse.ErrorText = (this.cbBatchQueue.TerminateBatch(loggedInUser.UserId, batchId));
        }

        /// <summary>
        /// Pauses or resumes the batch service itself, through the queue's Run_PauseBatchService
        /// method rather than a per-batch call.
        /// </summary>
        internal void Run_PauseBatchService(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Run_PauseBatchService.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            bool pause = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_PauseBatchService.Pause));

            // Call the member function
            cbResponse.ErrorText = cbBatchQueue.Run_PauseBatchService(pause);

        }

        #endregion

        #region "Admin Requests and Responses"

        /// <summary>
        /// Reads a ServiceState from the request and hands it to SetServerState. Nothing is written
        /// to the response apart from the count error, and ServiceState.Run is the second argument
        /// to ParseEnumerator.
        /// </summary>
        internal void Admin_SetServerState(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Admin_SetServerState.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Set the server state
            RequestResponseParameters.ServiceState serviceState =
                MesaUtilsBase.ParseEnumerator<RequestResponseParameters.ServiceState>(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Admin_SetServerState.ServiceState),
                RequestResponseParameters.ServiceState.Run);

            // SetServerState handles its own exceptions, so this handler never sets ErrorText for
            // a state change.
            SetServerState(serviceState);
        }

        /// <summary>
        /// Set the server state.
        /// </summary>
        /// <param name="serviceState">A state from the enumeration.</param>
        public void SetServerState(RequestResponseParameters.ServiceState serviceState)
        {
            // Only Run, Stop and Pause are handled; any other ServiceState value matches no case
            // and does nothing.
            try
            {
                // Stop takes a batch id, and this path always passes Guid.Empty.
                Guid batchId = Guid.Empty;

                switch (serviceState)
                {
                    case RequestResponseParameters.ServiceState.Run:
                        // Run, Stop and Pause are members of this partial class.
                        Run();
                        break;

                    case RequestResponseParameters.ServiceState.Stop:
                        Stop(batchId);
                        break;

                    case RequestResponseParameters.ServiceState.Pause:
                        Pause();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from Run, Stop or Pause go to the shared handler and are not returned to
                // the caller.
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Use get response to return the number of records processed, the total number of records,
        /// and whether or not the batch job has finished processing.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Admin_GetBatchStatusCount(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Admin_Get_BatchStatusCount.NumParms)
            {
                // The job id below is parsed outside the try block, so only the queue lookup and
                // response building are covered by the catch.
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid jobId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Admin_Get_BatchStatusCount.JobId));

            // Send the response
            try
            {
                CBBatchJobInfo jobInfo = null;
                // GetBatchJobInfo reports failure through its return string and fills jobInfo
                // through the ref argument. An empty string with a null jobInfo is treated as a
                // batch that is not running.
                cbResponse.ErrorText = cbBatchQueue.GetBatchJobInfo(jobId, ref jobInfo);
                if (cbResponse.ErrorText.Length == 0)
                {
                    if (jobInfo == null)
                    {
                        cbResponse.ErrorText = "The specified batch is not running.";
                    }
                    else
                    {
                        // The response layout is fixed by position: 0 TotalCount, 1
                        // ProcessedCount, 2 Finished, 3 Paused, 4 whether the queue thread is
                        // suspended. The client must read the slots in this order.
                        cbResponse.InitRequestParams(5);
                        cbResponse.SetRequestParam(0, jobInfo.TotalCount);
                        cbResponse.SetRequestParam(1, jobInfo.ProcessedCount);
                        cbResponse.SetRequestParam(2, jobInfo.Finished);
                        cbResponse.SetRequestParam(3, jobInfo.Paused);

                        // queueStatus stays false unless the queue's CurrentThreadState equals the
                        // Suspended value, cast to int for the comparison.
                        bool queueStatus = false;
                        if (cbBatchQueue != null)
                        {
                            queueStatus = cbBatchQueue.CurrentThreadState == (int)BatchWorkQueueThreadState.Suspended;
                        }
                        cbResponse.SetRequestParam(4,
                            queueStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike most handlers, the exception message is also copied into ErrorText, so
                // the client sees why the status call failed.
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }

        /// <summary>
        /// Same lookup as Admin_GetBatchStatusCount. The reply has two slots: the whole
        /// CBBatchJobInfo object in slot 0 and the queue's suspended flag in slot 1.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Admin_GetBatchJobInfo(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Admin_Get_BatchJobInfo.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid jobId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Admin_Get_BatchJobInfo.JobId));

            // Send the response
            try
            {
                CBBatchJobInfo jobInfo = null;
                // An empty return string means the lookup worked; any other text is sent back as
                // the error.
                cbResponse.ErrorText = cbBatchQueue.GetBatchJobInfo(jobId, ref jobInfo);
                if (cbResponse.ErrorText.Length == 0)
                {
                    if (jobInfo == null)
                    {
                        // Sent when the queue reports no error yet returns no job information for
                        // this id.
                        cbResponse.ErrorText = "The specified batch is not running.";
                    }
                    else
                    {
                        cbResponse.InitRequestParams(2);
                        cbResponse.SetRequestParam(0,
                            jobInfo);

                        bool queueStatus = false;
                        if (cbBatchQueue != null)
                        {
                            // True only while the queue thread's state is Suspended, so a paused
                            // single job with a running queue still reports false here.
                            queueStatus = cbBatchQueue.CurrentThreadState == (int)BatchWorkQueueThreadState.Suspended;
                        }
                        cbResponse.SetRequestParam(1,
                            queueStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // The message is copied into ErrorText so the client gets an error in place of the
                // response values.
                cbResponse.ErrorText = ex.Message;
            }
        }

        /// <summary>
        /// Lists batch statuses. It reads no request values and so has no parameter count check.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Admin_GetBatchStatusList(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            try
            {
                // Call the member function
                ArrayList jobList = null;
                // jobList starts as null and is filled by the queue through the ref argument. It
                // is sent in slot 0 as it stands, even if it is still null.
                cbBatchQueue.GetBatchStatusList(ref jobList);

                // Send the response
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, jobList);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Returns one batch's status report. reportType travels both ways: the request's value
        /// goes in, and the value the queue leaves in it comes back in slot 1.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Admin_GetBatchStatusReport(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Validate the parameters
            if (cbRequest.Count < (int)RequestResponseParameters.RequestParms_Admin_Get_BatchStatusReport.NumParms)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // Get the request parameters
            Guid jobId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Admin_Get_BatchStatusReport.JobId));
            // ParseInteger gets 0 as its second argument here.
            int reportType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Admin_Get_BatchStatusReport.ReportType), 0);

            // Send the response
            try
            {
                // Call the member function
                int rowCount = 0;
                bool finished = false;
                string reportText = String.Empty;
                // rowCount, reportType, finished and reportText are all passed by ref, so the
                // queue may overwrite each of them before the response is built.
                cbResponse.ErrorText = (this.cbBatchQueue.GetBatchStatusReport(jobId, ref rowCount, ref reportType, ref finished, ref reportText));

                if (cbResponse.ErrorText.Length == 0)
                {
                    // Four slots in fixed order: 0 row count, 1 report type, 2 finished flag, 3
                    // report text.
                    cbResponse.InitRequestParams(4);
                    cbResponse.SetRequestParam(0, rowCount);
                    cbResponse.SetRequestParam(1, reportType);
                    cbResponse.SetRequestParam(2, finished);
                    cbResponse.SetRequestParam(3, reportText);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // The message goes back in ErrorText, as in the other batch status handlers.
                cbResponse.ErrorText = ex.Message;
            }
        }

        #endregion

        #region "Batch Jobs"

        /// <summary>
        /// Starts a batch job of the type named in the request. Only MailMerge and Tester are sent
        /// on; any other known type falls through both branches and produces no response. Unknown
        /// is turned into an exception so it reaches the shared handler.
        /// </summary>
        internal void Run_BatchStart(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse)
        {
            try
            {
                // Get the batch job type
                BatchJobType jobType = cbRequest.GetRequestParamEnum<BatchJobType>(RequestResponseParameters.RequestParms_Run_BatchStart.JobType, BatchJobType.Unknown);
                if (jobType == BatchJobType.Unknown)
                {
                    throw new Exception("Invalid batch job submitted");
                }

                CBBatchJobInfo jobInfo = null;
                string batchDesc = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Run_BatchStart.BatchDesc);

                // Submit the batch job
                if (jobType == BatchJobType.MailMerge)
                {
                    // This branch leaves jobInfo null, so this method sets no response parameters
                    // for mail merge. Whatever SubmitMailMergeBatch writes to cbResponse is what
                    // the client gets.
                    SubmitMailMergeBatch(loggedInUser, cbRequest, ref cbResponse, batchDesc);
                }
                else if (jobType == BatchJobType.Tester)
                {
                    // The tester reports problems through cbResponse.ErrorText. It still returns a
                    // CBBatchJobInfo, whose ErrorText is checked below.
                    jobInfo = SubmitBatchJobTester(loggedInUser, cbRequest, ref cbResponse, batchDesc);
                }

                // Send the response
                if (jobInfo != null && jobInfo.ErrorText.Length == 0)
                {
                    // The job info is sent only when it exists and carries no error text.
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, jobInfo);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Builds and submits a security-change batch for a list of objects. All failures become an
        /// exception: either the queue could not create the job or SubmitBatchJob returned text. A
        /// CBBatchJobInfo is therefore built only for a job that was submitted.
        /// </summary>
        private CBBatchJobInfo SubmitSetSecurityBatch(LoggedInUser loggedInUser, List<Guid> objectList,
            Guid ownerId, AccessLevel accessLevel, DataTable securityTable)
        {
            CBBatchJobSetSecurity batchJob = cbBatchQueue.GetNewBatchJobSetSecurity();
            string errorText = string.Empty;

            // A null job leaves errorText non-empty, so the throw below always happens before
            // batchJob is used.
            if (batchJob == null)
            {
                errorText = "Unable to create the set security batch job.";
            }
            else
            {
                batchJob.ObjectList = objectList;
                batchJob.OwnerId = ownerId;
                batchJob.AccessLevel = accessLevel;
                // All four settings are made before SubmitBatchJob, which receives the fully
                // configured job.
                batchJob.SecurityTable = securityTable;
                errorText = cbBatchQueue.SubmitBatchJob(loggedInUser, batchJob);
            }

            if (!string.IsNullOrEmpty(errorText))
            {
                throw new Exception(errorText);
            }

            return new CBBatchJobInfo(batchJob);
        }

        /// <summary>
        /// Submits a bulk delete of the objects in a result set. When copyResultSet is true, the
        /// job works on the result set id returned by FindCopyResults rather than the id passed in.
        /// Failures are thrown, as in SubmitSetSecurityBatch.
        /// </summary>
        private CBBatchJobInfo SubmitBulkDeleteBatch(LoggedInUser loggedInUser, Guid resultSetId,
            int objectType, bool copyResultSet)
        {
            // Work on a copy of the result set if requested
            if (copyResultSet)
            {
                // Replacing the id before building the job means the job never sees the caller's
                // original result set id.
                resultSetId = FindCopyResults(loggedInUser, resultSetId);
            }

            // The object type's plural name is looked up through the user's mesaDAL and handed to
            // the queue when the job is created.
            string pluralName = DataDictionary.ObjectPluralNameGet(loggedInUser.mesaDAL, objectType);
            CBBatchJobBulkDelete batchJob = cbBatchQueue.GetNewBatchJobBulkDelete(pluralName);
            string errorText = string.Empty;

            if (batchJob == null)
            {
                errorText = "Unable to create the bulk delete batch job.";
            }
            else
            {
                // Only ResultSetId is set on the job before it is submitted.
                batchJob.ResultSetId = resultSetId;
                errorText = cbBatchQueue.SubmitBatchJob(loggedInUser, batchJob);
            }

            if (!string.IsNullOrEmpty(errorText))
            {
                throw new Exception(errorText);
            }

            return new CBBatchJobInfo(batchJob);
        }

        /// <summary>
        /// Submits a tester job. Unlike the other submit helpers it does not throw: errors go into
        /// cbResponse.ErrorText, and exceptions go to the handler. It always ends by building a
        /// CBBatchJobInfo from batchJob.
        /// </summary>
        private CBBatchJobInfo SubmitBatchJobTester(LoggedInUser loggedInUser, CBRequest cbRequest,
            ref CBResponse cbResponse, string batchDesc)
        {
            CBBatchJobTester batchJob = cbBatchQueue.GetNewBatchJobTester(batchDesc);

            try
            {
                if (batchJob == null)
                {
                    cbResponse.ErrorText = "Unable to create the Mail Merge batch job.";
                }
                else
                {
                    // The total count comes from the request, with FORMULABATCHSIZE as the second
                    // argument to ParseInteger.
                    batchJob.TotalCount = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParms_Run_BatchStart.TotalCount), FORMULABATCHSIZE);
                    // The queue's return string overwrites ErrorText, so an empty string means the
                    // job was accepted.
                    cbResponse.ErrorText = cbBatchQueue.SubmitBatchJob(loggedInUser, batchJob);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }

            // Built even when batchJob is null or submission failed; Run_BatchStart then checks
            // the info's ErrorText.
            return new CBBatchJobInfo(batchJob);
        }

        /// <summary>
        /// Submits a reminder refresh job. The error is reported through the ref err string rather
        /// than by throwing. The job is given this server object so that it can work through it
        /// while it runs.
        /// </summary>
        private CBBatchJobInfo SubmitBatchJobRefreshReminders(LoggedInUser loggedInUser, Guid activityId,
            bool updateAll, ReminderRefreshType refreshType, object reminderDateTime, string batchDesc, ref string err)
        {
            CBBatchJobReminder batchJob = cbBatchQueue.GetNewBatchJobRefreshReminders(batchDesc);

            if (batchJob == null)
            {
                err = "Unable to create the reminder refresh batch job.";
            }
            else
            {
                // The job keeps a reference to this TorlaroServerData instance.
                batchJob.ServerData = this;
                batchJob.ActivityId = activityId;
                batchJob.UpdateAll = updateAll;
                batchJob.RefreshType = refreshType;
                // reminderDateTime is typed object and is stored on the job without conversion.
                batchJob.ReminderDateTime = reminderDateTime;
                err = cbBatchQueue.SubmitBatchJob(loggedInUser, batchJob);
            }

            // Returned whether or not err was set; callers must check err before using the info.
            return new CBBatchJobInfo(batchJob);
        }

        #endregion

        /// <summary>
        /// Get the unique id in the database for the built-in SA user.
        /// </summary>
        internal Guid GetSysAdminId()
        {
            // Returns the value stored in the guidSysAdminId field, with no database lookup at
            // call time.
            return guidSysAdminId;
        }

        /// <summary>
        /// Builds the SQL text for an object search. The search text is inlined into a LIKE clause.
        /// Example with maxCount 50, itemType equal to MesaBaseItems.Name and findInactive 0:
        /// "SELECT DISTINCT TOP 50 O.objectid, ... FROM BitViewSecurity O WHERE &lt;types&gt;AND
        /// (O.inactive = 0 OR O.inactive IS NULL) AND O.name LIKE '&lt;text&gt;%' ESCAPE '\' ORDER
        /// BY O.type, O.name ASC ".
        /// </summary>
        private string BuildSearchString(LoggedInUser loggedInUser, int objectType, int itemType, 
            List<int> classes, int findInactive, string searchText, int maxCount)
        {
            StringBuilder sb = new StringBuilder();
            // Whether the item's control type is Bulk decides which table is joined, which column
            // is searched and how FormatSearchText treats the text.
            bool bulkItem = (DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, objectType, itemType) == ItemCtrlType.Bulk);
            searchText = FormatSearchText(searchText, bulkItem);
            // Tested after FormatSearchText, so null, empty or "*" as formatted all mean no join
            // and no LIKE filter.
            bool allObjects = (searchText == null || searchText.Length == 0 || searchText == "*");

            sb.Append("SELECT DISTINCT ");
            // A maxCount of zero or less leaves out TOP, so every matching row is returned.
            if (maxCount > 0)
            {
                sb.AppendFormat("TOP {0} ", maxCount);
            }
            
            // Each fragment ends with a space so the next one can be appended without joining two
            // tokens together.
            sb.Append("O.objectid, O.type, O.name, O.subtype, O.inactive FROM BitViewSecurity O ");
                        
            // Add the join depending on where the search item is located            
            if (!allObjects && itemType != (int)MesaBaseItems.Name)
            {
                if (!bulkItem)
                {
                    sb.Append("INNER JOIN ObjectItemXRef ON O.objectid = ObjectItemXRef.objectid ");
                }
                else
                {
                    sb.Append("INNER JOIN ItemsBulk ON O.objectid = ItemsBulk.objectid ");
                }
            }

            sb.Append("WHERE ");

            // Add the list of types
            sb.Append(GetTypeQueryString(objectType, classes));

            // Add the find active/inactive entry
            switch (findInactive)
            {
                case 1:   // Only find inactive
                    sb.Append("AND (O.inactive = 1) ");
                    break;

                case 0:   // Only find active
                    // NULL is counted as active, so rows with no inactive value still match.
                    sb.Append("AND (O.inactive = 0 OR O.inactive IS NULL) ");
                    break;
            }

            // Add the list of search strings - special case searches on 'Name'
            if (!allObjects)
            {
                if (itemType == (int)MesaBaseItems.Name)
                {
                    // AppendFormat with an empty argument array just appends the literal text. The
                    // LIKE clause added below completes the condition.
                    sb.AppendFormat("AND O.name ", new object[0]);
                }
                else if (!bulkItem)
                {
                    sb.AppendFormat("AND ObjectItemXRef.type = {0} ", itemType);
                    // The value is cast to varchar(255) before matching, so the comparison uses at
                    // most its first 255 characters.
                    sb.Append("AND CAST(ObjectItemXRef.val AS varchar(255)) ");
                    // Latin1_General_CI_AI makes the LIKE match ignore both case and accents.
                    sb.Append("COLLATE Latin1_General_CI_AI  ");
                }
                else
                {
                    sb.AppendFormat("AND ItemsBulk.type = {0} ", itemType);
                    // Bulk items are matched on ItemsBulk.valtext, without the cast or collation
                    // used for ObjectItemXRef values.
                    sb.AppendFormat("AND ItemsBulk.valtext ", new object[0]);
                }
                // The trailing % makes this a starts-with match. The C# string "\\" is a single
                // backslash, so a backslash in the text escapes %, _ or [ in the pattern.
                sb.AppendFormat("LIKE '{0}%' ESCAPE '\\' ", searchText);
            }

            // Add an order by clause on object type and name
            sb.Append("ORDER BY O.type, O.name ASC ");

            return sb.ToString();
        }
    }
}
