/*
 * Wraps the reporting operations of a remote service as methods of the partial MesaApi class. Each
 * one builds a request with BuildRequest, fills numbered parameter slots, sends it with Request
 * and reads any results back from the response's slots into out or ref arguments. Most methods
 * check reporting rights first, and each returns an error string: empty on success, a fixed rights
 * message, or the message of an exception caught and passed to AddinExceptionHandler. A few
 * methods call others in this file in sequence, such as the widened activity query followed by its
 * post-filter, and the batched upload of result GUIDs.
 */
using System;
using MesaApi;
namespace Mesa
{
    using System.Data;
    using System.Text;
    using MesaUtilities;
    using FindObject;
    using System.Collections.Generic;
    using Torlaro;
    using RequestResponseParameters = Torlaro.RequestResponseParameters;
    public partial class MesaApi
    {
        /// <summary>
        /// Fetches a report's stored definition. strXml is set to empty before the rights check, so
        /// a caller refused access still gets a non-null value.
        /// </summary>
        public string ReportingGetDefinition(int reportID, out string strXml)
        {
            strXml = string.Empty;
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }
            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // In every BuildRequest call in this file, the last argument equals the number of
                // slots filled right after it; here one slot carries the report id.
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingGetDefinition, 1);
                request.SetRequestParam(0, reportID);

                // strXml is only changed when Request returns true; on a failed request it stays
                // empty and the method still returns an empty error string.
                if (this.Request(request, 1, out response))
                {
                    // The as cast gives null rather than throwing when slot 0 is not a string, so
                    // strXml can be null after a successful request.
                    string strDefinition = response.GetRequestParam(0) as string;
                    strXml = strDefinition;
                }
            }
            catch (Exception ex)
            {
                // The preface names the class and method so the handler can tell which reporting
                // call failed; the other catch blocks in this file build it the same way.
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingGetDefinition");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Saves a report's metadata and XML in one request. reportid is passed by ref so the id
        /// assigned by the service can be written back, and result starts false so it reads false
        /// on refusal, failure or exception.
        /// </summary>
        public string ReportingSave(ref int reportid, int objecttype, string name, string section, string description, int previewid, bool canned, bool ispublic, bool isprotected, string xml, out bool result)
        {
            result = false;

            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // Ten slots, 0 to 9, in this exact order; the service reads them by index, so
                // adding or moving a field means changing the count and every index after it.
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSave, 10);
                request.SetRequestParam(0, reportid);
                request.SetRequestParam(1, objecttype);
                request.SetRequestParam(2, name);
                request.SetRequestParam(3, section);
                request.SetRequestParam(4, description);
                request.SetRequestParam(5, previewid);
                request.SetRequestParam(6, canned);
                request.SetRequestParam(7, ispublic);
                request.SetRequestParam(8, isprotected);
                request.SetRequestParam(9, xml);

                if (this.Request(request, 2, out response))
                {
                    // Slot 0 of the response is parsed as an integer, with -1 given as the
                    // ParseInteger default, and overwrites the caller's reportid only when Request
                    // succeeded.
                    reportid = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                    result = MesaUtilsBase.ParseBoolean(response.GetRequestParam(1), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSave");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Saves a subreport under reportid. Like ReportingSave, it writes the returned id back
        /// through the ref argument and the success flag through result.
        /// </summary>
        public string ReportingSaveSubreport(int reportid, ref int subreportid, int objecttype, string name, DateTime timestamp, out bool result)
        {
            result = false;

            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // Five slots: the parent report id, the current subreport id, the object type, the
                // name and the timestamp, in that order.
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSaveSubreport, 5);
                request.SetRequestParam(0, reportid);
                request.SetRequestParam(1, subreportid);
                request.SetRequestParam(2, objecttype);
                request.SetRequestParam(3, name);
                request.SetRequestParam(4, timestamp);

                if (this.Request(request, 2, out response))
                {
                    // Response slot 0 becomes the subreport id (ParseInteger default -1) and slot
                    // 1 the success flag (ParseBoolean default false).
                    subreportid = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                    result = MesaUtilsBase.ParseBoolean(response.GetRequestParam(1), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSaveSubreport");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Lists reports by sending -1 as the report id through ReportingGetReportInfo, so it
        /// shares that method's rights check, slots and error handling.
        /// </summary>
        public string ReportingGetReportList(ref DataSet dsReports)
        {
            return this.ReportingGetReportInfo(-1, ref dsReports);
        }

        /// <summary>
        /// Gets report information as a DataSet. dsReports is by ref, so on refusal or a failed
        /// request the caller's DataSet is left as it was.
        /// </summary>
        public string ReportingGetReportInfo(int reportID, ref DataSet dsReports)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingGetReportInfo, 1);
                request.SetRequestParam(0, reportID);

                if (this.Request(request, 1, out response))
                {
                    // The as cast leaves dsReports null if slot 0 holds something other than a
                    // DataSet, replacing whatever the caller passed in.
                    dsReports = response.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingGetReportInfo");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }
            return errorMsg;
        }

        /// <summary>
        /// Same pattern as ReportingGetReportInfo, with bMaster sent as a second slot after the
        /// report id.
        /// </summary>
        public string ReportingGetSubreportInfo(int reportID, ref DataSet dsReportInfo, bool bMaster)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingGetSubreportInfo, 2);
                request.SetRequestParam(0, reportID);
                request.SetRequestParam(1, bMaster);

                if (this.Request(request, 1, out response))
                {
                    dsReportInfo = response.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingGetSubreportInfo");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }
            return errorMsg;
        }

        /// <summary>
        /// Loads a report's stored criteria and turns them into Condition objects. conditions is
        /// created empty before the rights check, so every return path hands back a non-null list.
        /// </summary>
        public string ReportingGetCriteria(int reportid, bool subreport, bool getDefault, FindObject findobject, out List<Condition> conditions)
        {
            conditions = new List<Condition>();

            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // Three slots: report id, subreport flag and getDefault, in that order.
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingGetCriteria, 3);
                request.SetRequestParam(0, reportid);
                request.SetRequestParam(1, subreport);
                request.SetRequestParam(2, getDefault);

                if (this.Request(request, 1, out response))
                {
                    // ds may be null if the slot is not a DataSet; it is passed on to
                    // GetConditionsList without a check.
                    DataSet ds = response.GetRequestParam(0) as DataSet;
                    List<Field> fieldsToPopulate = null;
                    // With no findobject, null is passed as the field list; otherwise the
                    // conditions are built against that object's Fields together with Schema.
                    if (findobject != null)
                    {
                        fieldsToPopulate = findobject.Fields;
                    }
                    conditions = FindObjectWorker.GetConditionsList(Schema, fieldsToPopulate, ds);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingGetCriteria");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Stores a report's criteria by joining each condition's stored-query arguments with ";".
        /// A null conditions list throws inside the try, so the caller gets the exception message
        /// rather than an exception.
        /// </summary>
        public string ReportingSaveCriteria(int reportid, bool subreport, List<Condition> conditions)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;

                StringBuilder args = new StringBuilder();
                // The separator is only added between items, never before the first: three
                // conditions give "a;b;c", and an empty list sends an empty string.
                foreach (Condition condition in conditions)
                {
                    if (args.Length > 0)
                    {
                        args.Append(";");
                    }
                    args.Append(condition.ToStoredQueryArgs());
                }

                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSaveCriteria, 3);
                request.SetRequestParam(0, reportid);
                request.SetRequestParam(1, subreport);
                request.SetRequestParam(2, args.ToString());

                // Uses the Request overload without a count and ignores its result, so only an
                // exception turns into a non-empty return value.
                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSaveCriteria");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Stores a report's data source settings, including date values and activity filters, as
        /// fifteen request slots.
        /// </summary>
        public string ReportingSaveSource(int reportid, bool subreport, int source, int queryid, DateRange daterange, object datevalue1, object datevalue2, object datevalue3, int activity_types, int activity_scheduledfor, List<Guid> activity_usersList, bool activity_showCompleted, bool activity_showInactive, int activity_priorities, ActiveObjects activestatus)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSaveSource, 15);

                // Date values arrive as object and may be something other than DateTime; only real
                // DateTime values are converted to UTC, while null or other types go through
                // unchanged.
                if (datevalue1 is DateTime)
                {
                    datevalue1 = ((DateTime)datevalue1).ToUniversalTime();
                }

                if (datevalue2 is DateTime)
                {
                    datevalue2 = ((DateTime)datevalue2).ToUniversalTime();
                }

                if (datevalue3 is DateTime)
                {
                    datevalue3 = ((DateTime)datevalue3).ToUniversalTime();
                }

                // User ids are joined with commas, unlike the ";" used for criteria and result
                // GUIDs; two ids give "id1,id2" and an empty list gives an empty string. A null
                // list throws and comes back as the error message.
                StringBuilder csvUserIds = new StringBuilder();
                foreach (Guid guid in activity_usersList)
                {
                    if (csvUserIds.Length > 0)
                    {
                        csvUserIds.AppendFormat(",{0}", guid.ToString());
                    }
                    else
                    {
                        csvUserIds.Append(guid.ToString());
                    }
                }

                // Slot order differs from parameter order: the show-completed and show-inactive
                // flags and the priorities go to slots 9 to 11 before activity_scheduledfor in
                // slot 12, so the indexes, not the argument positions, define what the service
                // receives.
                request.SetRequestParam(0, reportid);
                request.SetRequestParam(1, subreport);
                request.SetRequestParam(2, source);
                request.SetRequestParam(3, queryid);
                request.SetRequestParam(4, daterange);
                request.SetRequestParam(5, datevalue1);
                request.SetRequestParam(6, datevalue2);
                request.SetRequestParam(7, datevalue3);
                request.SetRequestParam(8, activity_types);
                request.SetRequestParam(9, activity_showCompleted);
                request.SetRequestParam(10, activity_showInactive);
                request.SetRequestParam(11, activity_priorities);
                request.SetRequestParam(12, activity_scheduledfor);
                request.SetRequestParam(13, csvUserIds.ToString());
                request.SetRequestParam(14, activestatus);

                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSaveSource");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Shared body of ReportingDelete and ReportingDeleteUsersCriteria; usersCriteriaOnly
        /// selects which of the two operations the service performs.
        /// </summary>
        private string impl_ReportingDelete(int reportid, bool usersCriteriaOnly, out bool bResult)
        {
            bResult = false;

            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingDelete, 2);
                // The mode flag goes in slot 0 and the report id in slot 1, the reverse of the
                // id-first order the other methods use.
                request.SetRequestParam(0, usersCriteriaOnly);
                request.SetRequestParam(1, reportid);

                // bResult is only set from response slot 0 when Request returns true; otherwise it
                // keeps the false set at entry.
                if (this.Request(request, out response))
                {
                    bResult = MesaUtilsBase.ParseBoolean(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "impl_ReportingDelete");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }
            return errorMsg;
        }

        /// <summary>
        /// Deletes the whole report by calling the shared body with usersCriteriaOnly false.
        /// </summary>
        public string ReportingDelete(int reportid, out bool bResult)
        {
            return this.impl_ReportingDelete(reportid, false, out bResult);
        }

        /// <summary>
        /// Calls the shared body with usersCriteriaOnly true; the service's flag comes back through
        /// bConfirmed.
        /// </summary>
        public string ReportingDeleteUsersCriteria(int reportid, out bool bConfirmed)
        {
            return this.impl_ReportingDelete(reportid, true, out bConfirmed);
        }

        /// <summary>
        /// Sends one batch of GUIDs to a results set. resultsID is by ref: the first batch can send
        /// Guid.Empty, and each later batch sends the id returned by the one before, so all batches
        /// land in one set. It has no rights check and returns nothing.
        /// </summary>
        public void ReportingUploadResults(string csvGUIDs, ref Guid resultsID)
        {
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingUploadResults, 2);
                // The current results id goes in slot 0 and the batch text in slot 1.
                request.SetRequestParam(0, resultsID);
                request.SetRequestParam(1, csvGUIDs);
                if (this.Request(request, 1, out response))
                {
                    resultsID = MesaUtilsBase.ParseGuid(response.GetRequestParam(0));
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingUploadResults");

                // Unlike the other catch blocks, this one passes rethrow to the handler and sets
                // no error string, since the method has none to return.
                bool rethrow = true;
                AddinExceptionHandler.HandleException(ex, rethrow, default(Guid), strPreface, null);
            }

            return;
        }

        /// <summary>
        /// Uploads a list of GUIDs in batches through the string overload and returns the results
        /// id it ends with. An empty list makes no call and returns Guid.Empty.
        /// </summary>
        public Guid ReportingUploadResults(List<Guid> list)
        {
            Guid resultsID = Guid.Empty;
            StringBuilder csvBuilder = new StringBuilder();

            for (int index = 0; index < list.Count; ++index)
            {
                if (csvBuilder.Length > 0)
                {
                    // The separator goes only between GUIDs in a batch. After a flush the builder
                    // is empty, so the next batch does not start with ";".
                    csvBuilder.Append(";");
                }

                csvBuilder.Append(list[index].ToString());

                // Each GUID string is 36 characters, so a batch holding n GUIDs is 37n - 1
                // characters long; the limit is first reached at n = 214 (7917 characters). For
                // 500 GUIDs the batches hold 214, 214 and 72.
                if (csvBuilder.Length >= 7900)
                {
                    // resultsID is threaded through by ref so each batch adds to the set created
                    // or named by the previous call.
                    this.ReportingUploadResults(csvBuilder.ToString(), ref resultsID);
                    csvBuilder.Length = 0;
                }
            }
            // Sends the remainder that did not reach the limit; it is skipped when the last GUID
            // happened to trigger a flush.
            if (csvBuilder.Length > 0)
            {
                this.ReportingUploadResults(csvBuilder.ToString(), ref resultsID);
            }

            return resultsID;
        }

        /// <summary>
        /// Runs the activities query without a parent, passing Guid.Empty and fromLinked false to
        /// the full overload.
        /// </summary>
        public string ReportingRunActivitiesCriteria(bool findInactive, bool findCompleted, string userIds, string subTypeFilter, string priorityFilter, DateTime startDate, DateTime endDate, out Guid recordsetID)
        {
            return ReportingRunActivitiesCriteria(findInactive, findCompleted, userIds, subTypeFilter, priorityFilter,
                startDate, endDate, Guid.Empty, false, out recordsetID);
        }

        /// <summary>
        /// Runs an activities query on the service and returns the id of the resulting recordset.
        /// It makes no reporting-rights check; recordsetID is the default (empty) Guid unless the
        /// request succeeds.
        /// </summary>
        public string ReportingRunActivitiesCriteria(bool findInactive, bool findCompleted, string userIds, string subTypeFilter, string priorityFilter, DateTime startDate, DateTime endDate, Guid parentId, bool fromLinked, out Guid recordsetID)
        {
            recordsetID = default(Guid);
            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete,
                    RequestResponseParameters.RequestMethodId.ReportingRunActivitiesCriteria, 9);
                request.SetRequestParam(0, findInactive);
                request.SetRequestParam(1, findCompleted);
                request.SetRequestParam(2, userIds);
                request.SetRequestParam(3, subTypeFilter);
                request.SetRequestParam(4, priorityFilter);
                request.SetRequestParam(5, startDate);
                request.SetRequestParam(6, endDate);
                request.SetRequestParam(7, parentId);
                request.SetRequestParam(8, fromLinked);

                if (this.Request(request, 1, out response))
                {
                    // Response slot 0 is parsed as a Guid to give the recordset id.
                    recordsetID = MesaUtilsBase.ParseGuid(response.GetRequestParam(0));
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingRunActivitiesCriteria");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Narrows an existing results set to a date range. Each bound is sent both as a local ISO
        /// string and as a UTC ISO string.
        /// </summary>
        private string ReportingActivitiesPostFilter(Guid resultsID, DateTime startDate, DateTime endDate)
        {
            string start = DateMethods.ToIsoString(startDate);
            string end = DateMethods.ToIsoString(endDate);

            // The UTC strings start as copies of the local ones, so the open-range markers
            // MinValue and MaxValue are sent unchanged instead of being converted.
            string startUniv = DateMethods.ToIsoString(startDate);
            string endUniv = DateMethods.ToIsoString(endDate);

            if (startDate != DateTime.MinValue)
            {
                // Only a real start date is converted; a MinValue start keeps the same string in
                // slots 1 and 3.
                startUniv = DateMethods.ToIsoString(startDate.ToUniversalTime());
            }

            if (endDate != DateTime.MaxValue)
            {
                endUniv = DateMethods.ToIsoString(endDate.ToUniversalTime());
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;

                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete,
                    RequestResponseParameters.RequestMethodId.ReportingActivitiesPostFilter, 5);
                request.SetRequestParam(0, resultsID);
                request.SetRequestParam(1, start);
                request.SetRequestParam(2, end);
                request.SetRequestParam(3, startUniv);
                request.SetRequestParam(4, endUniv);

                // The response holds nothing read here; only an exception makes the returned
                // string non-empty.
                this.Request(request, 1, out response);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingActivitiesPostFilter");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Unwraps both nullable dates with Value and delegates without a parent. Both must have
        /// values: a null one throws InvalidOperationException here, before the try blocks of the
        /// methods it calls.
        /// </summary>
        public string ReportingRunActivitiesCriteriaEx(bool findInactive, bool findCompleted,
                string userIds, string subTypeFilter, string priorityFilter, DateTime? startDate,
                DateTime? endDate, out Guid recordsetID)
        {
            return ReportingRunActivitiesCriteriaEx(findInactive, findCompleted, userIds,
                subTypeFilter, priorityFilter, startDate.Value, endDate.Value, Guid.Empty,
                false, out recordsetID);
        }

        /// <summary>
        /// Two-step activities query: a first query over a range widened by a day on each side,
        /// then a post-filter on the resulting recordset using the exact dates.
        /// </summary>
        public string ReportingRunActivitiesCriteriaEx(bool findInactive, bool findCompleted,
               string userIds, string subTypeFilter, string priorityFilter, DateTime startDate,
               DateTime endDate, Guid parentId, bool fromLinked, out Guid recordsetID)
        {
            DateTime adjStartDate = startDate;
            DateTime adjEndDate = endDate;

            //To avoid the time-of-day issue, these two dates need to be adjusted 
            if (startDate != DateTime.MinValue)
            {
                // Widening by a day catches activities whose time of day would place them outside
                // the range; a start on the 10th queries from the 9th and an end on the 20th
                // queries to the 21st. The open markers MinValue and MaxValue are skipped, as
                // AddDays would overflow on them.
                adjStartDate = startDate.AddDays(-1);
            }

            if (endDate != DateTime.MaxValue)
            {
                adjEndDate = endDate.AddDays(1);
            }

            string errorMsg = ReportingRunActivitiesCriteria(findInactive, findCompleted,
                userIds, subTypeFilter, priorityFilter, adjStartDate,
                adjEndDate, parentId, fromLinked, out recordsetID);

            // If the widened query failed there is no usable recordset, so the post-filter is
            // skipped and that error is returned.
            if (errorMsg != string.Empty)
            {
                return errorMsg;
            }

            // With both bounds open nothing was widened, so the first query's result already
            // stands and no post-filter is needed.
            if (startDate == DateTime.MinValue && endDate == DateTime.MaxValue)
            {
                return errorMsg;
            }
            // Sends the original, unwidened dates, trimming the extra day added on each side out
            // of the results set found by the first query.
            errorMsg = ReportingActivitiesPostFilter(recordsetID, startDate, endDate);

            return errorMsg;
        }

        /// <summary>
        /// Saves the designer configuration XML in a single slot; the response is not read.
        /// </summary>
        public string ReportingSaveDesignerConfig(string xml)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSaveDesignerConfig, 1);
                request.SetRequestParam(0, xml);
                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSaveDesignerConfig");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Loads the designer configuration. xml starts empty and is only replaced when Request
        /// succeeds.
        /// </summary>
        public string ReportingLoadDesignerConfig(out string xml)
        {
            xml = string.Empty;
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // No slots are filled, matching the count of 0 passed to BuildRequest.
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingLoadDesignerConfig, 0);
                if (this.Request(request, 1, out response))
                {
                    // Slot 0 is read through ParseString with false as its second argument.
                    xml = MesaUtilsBase.ParseString(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingLoadDesignerConfig");
                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Updates a report's name, section, description and public/protected flags without sending
        /// its XML; six slots in parameter order, and the response is not read.
        /// </summary>
        public string ReportingUpdateReportInfo(int reportId, string name, string section, string description, bool bPublic, bool bProtected)
        {
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingUpdateReportInfo, 6);
                request.SetRequestParam(0, reportId);
                request.SetRequestParam(1, name);
                request.SetRequestParam(2, section);
                request.SetRequestParam(3, description);
                request.SetRequestParam(4, bPublic);
                request.SetRequestParam(5, bProtected);

                this.Request(request, out response);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingUpdateReportInfo");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Sorts a results set through _requestManager.SortItemList directly instead of the
        /// BuildRequest and Request pair, so no parameter slots are involved. Any exception still
        /// comes back as the returned message.
        /// </summary>
        public string ReportingSortResults(Guid recordsetID, int objectType, string sortByArgs, string sortOrderArgs)
        {
            string errorMsg = string.Empty;
            try
            {
                // SortItemList takes the id by ref, but recordsetID is this method's own copy, so
                // a changed id is not returned to the caller.
                _requestManager.SortItemList(ref recordsetID, objectType, sortByArgs, SortDirection.Ascending, false);
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSortResults");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }
            return errorMsg;
        }

        /// <summary>
        /// Removes entries named in removeList from a results set; found is false unless the
        /// request succeeds and response slot 0 parses as true.
        /// </summary>
        public string ReportingDeleteFromResults(Guid recordsetID, string removeList, out bool found)
        {
            found = false;

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingDeleteFromResults, 2);
                request.SetRequestParam(0, recordsetID);
                request.SetRequestParam(1, removeList);

                if (this.Request(request, out response))
                {
                    found = MesaUtilsBase.ParseBoolean(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingDeleteFromResults");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Sends a single-slot request naming the results set; modified comes from response slot 0
        /// and stays false on failure.
        /// </summary>
        public string ReportingPackResults(Guid recordsetID, out bool modified)
        {
            modified = false;

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingPackResults, 1);
                request.SetRequestParam(0, recordsetID);

                if (this.Request(request, out response))
                {
                    modified = MesaUtilsBase.ParseBoolean(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingPackResults");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Looks up guidList in a results set; found follows the same rule as in
        /// ReportingDeleteFromResults, false unless a successful response says otherwise.
        /// </summary>
        public string ReportingSearchResults(Guid recordsetID, string guidList, out bool found)
        {
            found = false;

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToAddUpdateDelete, RequestResponseParameters.RequestMethodId.ReportingSearchResults, 2);
                request.SetRequestParam(0, recordsetID);
                request.SetRequestParam(1, guidList);

                if (this.Request(request, out response))
                {
                    found = MesaUtilsBase.ParseBoolean(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingSearchResults");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }

        /// <summary>
        /// Asks the service for a report name that is unique within a section, starting from
        /// prefix. reportName stays empty on refusal, failure or exception.
        /// </summary>
        public string ReportingGetUniqueName(string prefix, string section, out string reportName)
        {
            reportName = string.Empty;
            if (!HasSecurityRights(UserPermissions.AccessToReporting))
            {
                return "You do not have rights to run reports";
            }

            string errorMsg = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.RequestToGetInformation, RequestResponseParameters.RequestMethodId.ReportingGetUniqueName, 2);
                request.SetRequestParam(0, prefix);
                request.SetRequestParam(1, section);

                // Slot 0 of the response is read through ParseString with false as its second
                // argument, the same call used for the designer configuration.
                if (this.Request(request, 1, out response))
                {
                    reportName = MesaUtilsBase.ParseString(response.GetRequestParam(0), false);
                }
            }
            catch (Exception ex)
            {
                string strPreface = string.Format("{0} {1}", "MesaApi", "ReportingGetUniqueName");

                bool rethrow = AddinExceptionHandler.HandleException(ex, default(Guid), strPreface, null);
                errorMsg = ex.Message;
            }

            return errorMsg;
        }
    }
}
