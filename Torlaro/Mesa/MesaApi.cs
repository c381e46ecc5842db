/*
 * Gives the client a model layer over the torlaro server for charts, chart pages, drop-down
 * values, formulas, copy maps, duplicate detection and merge fields. Most methods work the same
 * way: they build a request from a request type, a method id and a parameter count, fill numbered
 * parameter slots, send it through Request, and read numbered values back from the response.
 * Client-side permission checks run before the guarded writes and throw SecurityException, so
 * nothing is sent when they fail. Some methods let exceptions reach the caller. Others catch them,
 * pass them to AddinExceptionHandler, and return null, an empty value or the exception message
 * instead. Chart page splitter positions are not sent to the server; they are kept in a
 * TorlaroUserRegistry section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows.Forms;

using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using Domain;
using MesaUtilities;

using MesaApi;

namespace Mesa
{
    public partial class MesaApi :
        IDataDictionaryModel,
        IChartModel,
        IChartPagesModel,
        IFormulaProcessorModel
    {
        private int _objectType;
        private UsersObject _users;

        public const string ErrMsgUnableToTransmitRequest =
              "The connection to the torlaro server is not possible at this time.  The operation that you have attempted could not complete properly.  If the problem persist contact your technical support staff for assistance. ";

        private IMainForm _mainForm;
        private IAuxAppMain _auxAppMain;
        protected CBTransport cbTransport;
        private DataSet dsUserCfg;
        private bool isUserAdmin;
        private Edition serverEdition;
        private bool mailConfigured;
        private bool notificationServiceInitialized;
        private int maxToList;
        private bool readOnlyUser;
        private System.DayOfWeek firstDayOfWeek;
        private int missingIconIndex;
        private bool showInactiveObjects;
        private bool showInactiveObjectsOverride;

        private Config.CbServerInfo connectedServer;
        
        #region IChartModel imp
        public List<SchemaItem> GetFieldsWithDropDownValues()
        {
            // The last argument to BuildRequest is the number of request parameters set
            // afterwards. It is zero here because this lookup takes no arguments, and in each call
            // in this class it equals the number of SetRequestParam calls that follow.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetFieldsWithDropDownValues,
                0);
            CBResponse result;
            // The 1 matches the single value read back. Throughout this class, the count passed to
            // Request equals the number of response values the method then reads, for example 4 in
            // GetChartDataById and 2 in DuplicatesAction.
            Request(request, 1, out result);

            // Request's boolean result is not tested, so the list is read from the response
            // directly. Nothing is caught here, so any exception from the send or the read reaches
            // the caller.
            return result.GetRequestParam<List<SchemaItem>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetFieldsWithDropDownValues.Fields);
        }

        public List<SchemaItemValue> GetDropDownValues(int objectType, int itemType)
        {
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetDropDownValues,
                2);
            // Each value is placed by the slot index taken from its enum. What matters is the slot
            // each value lands in, not the order of these calls.
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetDropDownValues.ObjectType, objectType);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetDropDownValues.ItemType, itemType);

            CBResponse result;
            Request(request, 1, out result);

            return result.GetRequestParam<List<SchemaItemValue>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetDropDownValues.DropDownValues);
        }
        
        public Dictionary<string, List<SchemaItemValue>> GetAllDropDownValues(int objectType)
        {
            // Starts as an empty dictionary, so callers get an empty map rather than null when the
            // manager reports no values.
            Dictionary<string, List<SchemaItemValue>> toReturn = new Dictionary<string, List<SchemaItemValue>>();
            var dropDownValues = _requestManager.GetAllDropDownValues(objectType);
            // Only a non-null, non-empty map replaces the default. A null or empty one leaves the
            // new empty dictionary in place.
            if (dropDownValues.dropdownvalues != null &&
                dropDownValues.dropdownvalues.Count > 0)
            {
                toReturn = dropDownValues.dropdownvalues;
            }
            return toReturn;
        }

        public void SaveDropDownValues(
            int objectType,
            int itemType,
            List<SchemaItemValue> values)
        {
            // The permission check runs before any request is built. An unauthorised user gets a
            // SecurityException and nothing is sent.
            if (!HasSecurityRights(UserPermissions.EditAppDesign))
            {
                throw new SecurityException("You are not authorized to edit drop down values.");
            }

            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.SaveDropDownValues,
                3);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Set_SaveDropDownValues.ObjectType, objectType);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Set_SaveDropDownValues.ItemType, itemType);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Set_SaveDropDownValues.Values, values);

            // Uses the Request overload with no response, because a save reads nothing back.
            Request(request);
        }
        #endregion IChartModel imp

        #region IFormulaProcessorModel imp
        public List<FormulaModel> GetFormulasForQuery(int queryId)
        {
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetFormulasForQuery,
                1);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetFormulasForQuery.QueryId, queryId);
            CBResponse result;
            Request(request, 1, out result);
            return result.GetRequestParam<List<FormulaModel>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetFormulasForQuery.Formulas);
        }
        #endregion IFormulaProcessorModel imp

        #region IChartModel imp
        public DataTable GetChartDataById(
            Guid chartId,
            out string chartName,
            out string chartXml,
            out bool canEdit)
        {
            // Every out value is set up front. The caller therefore sees a null name, null XML and
            // canEdit false whenever the request fails and the exception is handled below.
            DataTable toReturn = null;
            chartXml = null;
            chartName = null;
            canEdit = false;

            CBResponse response = null;
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetChartDataById, 
                1);
            request.SetRequestParam(
                (int)Torlaro.RequestResponseParameters.RequestParms_Get_GetChartDataById.Id,
                chartId);
            try
            {
                // The 4 matches the four values read back: the chart data here, plus the name,
                // settings and edit flag read in the finally block.
                Request(request, 4, out response);
                toReturn = response.GetRequestParam<DataTable>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartData);
            }
            catch (Exception ex)
            {
                // Builds the "MesaApi GetChartDataById" label passed to the handler with the
                // exception. This catch does not rethrow, so after a handled failure the method
                // returns null.
                var method = String.Format("{0} {1}", "MesaApi", "GetChartDataById");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty,
                    method, null);
            }
            finally
            {
                // Runs even when reading the chart data threw, so a response that did arrive still
                // fills in the name, the settings XML and the edit flag. A null or empty response
                // keeps the defaults. false is passed as the default for the edit flag.
                if (response != null && response.Count > 0)
                {
                    chartName = response.GetRequestParamString((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartName);
                    chartXml = response.GetRequestParamString((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartDataById.ChartSettings);
                    canEdit = response.GetRequestParamBool((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartDataById.CanEdit, false);
                }
            }
            return toReturn;
        }

        public DataTable GetChartData(MesaChartSettings chartSettings)
        {
            // Unlike GetChartDataById, nothing is caught here, so a failed send or read surfaces
            // as an exception to the caller.
            var request = BuildRequest( 
                Torlaro.RequestResponseParameters.RequestType.Get, 
                Torlaro.RequestResponseParameters.RequestMethodId.GetChartData,
                1);
            request.SetRequestParam(
                (int)Torlaro.RequestResponseParameters.RequestParms_Get_GetChartData.ChartSettings,
                chartSettings);
            CBResponse response;
            Request(request, 1, out response);
            return response.GetRequestParam<DataTable>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartData.ChartData);
        }

        public Guid AddChart(string chartName)
        {
            // The id is created on the client and passed by ref, so MesaObjectInsertUpdate may
            // replace it. The method returns whatever value the variable holds after that call.
            Guid temp = Guid.NewGuid();
            MesaObjectInsertUpdate(63, chartName, ref temp, 0);
            return temp;
        }
        
        public void SaveChart(
            Guid chartId,
            string chartName,
            string chartXml)
        {
            // Renames first, then stores the XML through ItemAddUpdate under the same chart id and
            // the same 63 that AddChart passes. This is how a chart created by AddChart gets its
            // settings saved.
            MesaObjectSetName(chartId, 63, chartName);
            ItemAddUpdate(1443, chartXml, chartId,
                          63);
        }

        public Guid GetChartFindResults(
            MesaChartSettings settings,
            object categoryValue,
            object seriesValue)
        {
            // Sends the chart settings together with one category value and one series value. The
            // response holds the id of a result set, which is returned as a Guid.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetChartFindResults,
                3);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetChartFindResults.ChartSettings, settings);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetChartFindResults.CategoryValue, categoryValue);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetChartFindResults.SeriesValue, seriesValue);

            CBResponse result;
            Request(request, 1, out result);
            return result.GetRequestParamGuid((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartFindResults.ResultSetId);
        }
        #endregion IChartModel imp

        #region IChartPagesModel imp
        /// <summary>
        /// Gets the name of the role for a user from the id of the role
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        public string GetRoleName(Guid roleId)
        {
            return UserObjects.GetRoleName(roleId);
        }

        /// <summary>
        /// Adds a new chart page and returns the id
        /// </summary>
        /// <returns></returns>
        public int AddChartPage(ChartPageType pageType)
        {
            // All four chart page operations use the AddChart method id. Slot 0 carries the
            // CRUD_Operation that tells them apart; slot 1 carries the page type, the page, or the
            // page id.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.AddChart,
                2);
            request.SetRequestParam(0, CRUD_Operation.Create);
            request.SetRequestParam(1, pageType);
            
            CBResponse result;
            Request(request, 1, out result);

            // Reads the new page id from slot 0, with 0 passed as the default.
            return result.GetRequestParamInt(0, 0);
        }

        /// <summary>
        /// Gets the chart pages of the requested type from the database
        /// </summary>
        /// <param name="pageType">The type of the chart pages to return.</param>
        /// <returns></returns>
        public List<ChartPage> GetChartPages(ChartPageType pageType)
        {
            // Rejects ChartPageType.None before anything is sent.
            if (pageType == ChartPageType.None)
            {
                throw new ArgumentException(
                    "No chart page type provided",
                    "pageType");
            }

            // Like the other page operations, this is a Set request on the AddChart method id. The
            // Read value in slot 0 selects the lookup, and slot 1 filters by page type.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.AddChart,
                2);
            request.SetRequestParam(0, CRUD_Operation.Read);
            request.SetRequestParam(1, pageType);

            CBResponse result;
            Request(request, 1, out result);
            return result.GetRequestParam<List<ChartPage>>(0);
        }

        public void SaveChartPage(ChartPageChange changes, ChartPage page, List<Guid> chartIds)
        {
            // Only the page owner or a user with EditAppDesign may save, and the check runs before
            // the request is built.
            if (!CanEditChartPage(page))
            {
                throw new SecurityException(
                    "You do not have rights to save the specified chart page");
            }

            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.AddChart,
                4);
            // Four slots, matching the count of 4: the operation, the page, its chart ids, and the
            // ChartPageChange description.
            request.SetRequestParam(0, CRUD_Operation.Update);
            request.SetRequestParam(1, page);
            request.SetRequestParam(2, chartIds);
            request.SetRequestParam(3, changes);

            Request(request);
        }

        public void DeleteChartPage(ChartPage page)
        {
            if (!CanEditChartPage(page))
            {
                throw new SecurityException(
                    "You do not have rights to delete the specified chart page");
            }

            // Delete sends two slots. Only the page id goes with the operation, not the whole
            // page.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.AddChart,
                2);
            request.SetRequestParam(0, CRUD_Operation.Delete);
            request.SetRequestParam(1, page.ID);

            Request(request);
        }

        public Queue<Guid> GetChartPageContents(int pageid)
        {
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetChartPageContents,
                1);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_GetChartPageContents.PageId, pageid);

            CBResponse result;
            Request(request, 1, out result);
            List<Guid> rawresults = result.GetRequestParam<List<Guid>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetChartPageContents.ChartIds);
            // Returns null, not an empty queue, when the server gives no list or an empty one, so
            // callers must test for null. Otherwise the ids are queued in the order they were
            // received.
            if (rawresults != null &&
                rawresults.Count > 0)
            {
                return new Queue<Guid>(rawresults);
            }
            return null;
        }

        public void SaveChartPageSettings(List<ChartPage> pages)
        {
            // All pages go to the server in one request, in a single slot.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.SaveChartPageSettings,
                1);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Set_SaveChartPageSettings.Pages, pages);

            Request(request);
        }

        private bool CanEditChartPage(ChartPage pageInfo)
        {
            // Denies only when a page is given, the current user does not own it, and the user
            // lacks EditAppDesign. A null page, the owner, or a user with that right all pass.
            if (pageInfo != null &&
                MyInformation.UserId != pageInfo.OwnerId &&
                !HasSecurityRights(UserPermissions.EditAppDesign))
            {
                return false;
            }
            return true;
        }

        public void SaveChartPageSplitters(int pageid, List<int> splitterPositions)
        {
            // Splitter positions are stored in the ChartPage registry section, keyed by the page
            // id as text. They never go to the server, and GetPageSplitters reads them from the
            // same place.
            TorlaroUserRegistry registry = new TorlaroUserRegistry("ChartPage");
            System.Text.StringBuilder stringMaker = new System.Text.StringBuilder();
            // A null list stores an empty string, the same as an empty list. GetPageSplitters
            // reads that back as no splitters.
            if (splitterPositions != null)
            {
                for (int i = 0; i < splitterPositions.Count; i++)
                {
                    // A comma goes before every entry except the first, so [120, 340] is stored as
                    // "120,340".
                    if (stringMaker.Length > 0)
                    {
                        stringMaker.Append(",");
                    }
                    stringMaker.Append(splitterPositions[i]);
                }
            }
            registry.SetRegistryKeyValue(pageid.ToString(), stringMaker.ToString());
        }

        public Queue<int> GetPageSplitters(int pageid)
        {
            // This queue is returned as-is when nothing is stored, so callers get an empty queue
            // rather than null.
            Queue<int> toReturn = new Queue<int>();
            TorlaroUserRegistry registry = new TorlaroUserRegistry("ChartPage");
            string rawSplitterData;
            registry.GetRegistryKeyValue(pageid.ToString(), out rawSplitterData);
            // Blank or whitespace-only data counts as no splitters.
            if (string.IsNullOrEmpty(rawSplitterData.Trim()))
            {
                return toReturn;
            }

            // Splits the comma list written by SaveChartPageSplitters. For example, "120,340" is
            // queued as 120 and then 340, keeping the stored order.
            var rawSplitterPositions = rawSplitterData.Split(',');
            for (int i = 0; i < rawSplitterPositions.Length; i++)
            {
                // -1 is passed to ParseInteger as the default for each entry.
                toReturn.Enqueue(MesaUtilsBase.ParseInteger(rawSplitterPositions[i], -1));
            }
            return toReturn;
        }
        #endregion IChartPagesModel imp

        #region CopyMap

        /// <summary>
        /// Each CopyMap wrapper fixes the operation code sent to CopyMapOperation: 0 for create, 1
        /// for read, 2 for update, 3 for delete. Create, update and delete pass a local DataSet
        /// that is dropped afterwards.
        /// </summary>
        public string CopyMapCreate(int targetObjectType, int sourceObjectType, bool autoLink, string target, string source)
        {
            DataSet dataSet = null;
            return CopyMapOperation(0, targetObjectType, sourceObjectType, autoLink, target, source, ref dataSet);
        }

        public string CopyMapRead(int targetObjectType, ref DataSet dataSet)
        {
            // Reading by target only sends -1 as the source type, along with empty target and
            // source strings.
            return CopyMapOperation(1, targetObjectType, -1, false, String.Empty, String.Empty, ref dataSet);
        }

        public string CopyMapRead(int targetObjectType, int sourceObjectType, ref DataSet dataSet)
        {
            return CopyMapOperation(1, targetObjectType, sourceObjectType, false, String.Empty, String.Empty, ref dataSet);
        }

        public string CopyMapUpdate(int targetobjecttype, int sourceobjecttype, bool autoLink, string target, string source)
        {
            DataSet dataSet = null;
            return CopyMapOperation(2, targetobjecttype, sourceobjecttype, autoLink, target, source, ref dataSet);
        }

        public string CopyMapDelete(int targetObjectType, int sourceObjectType)
        {
            DataSet dataSet = null;
            return CopyMapOperation(3, targetObjectType, sourceObjectType, false, String.Empty, String.Empty, ref dataSet);
        }

        /// <summary>
        /// Returns an empty string on success and the exception message on failure, so callers test
        /// the string instead of catching. dsResults changes only when Request reports success, and
        /// it becomes null if slot 0 is not a DataSet.
        /// </summary>
        private string CopyMapOperation(int operation, int targetobjecttype, int sourceobjecttype, bool autoLink, string target, string source, ref DataSet dsResults)
        {
            var errorMessage = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // Uses the ref overload of BuildRequest and a Get request for all four operations.
                // The six slots hold the operation, the target type, the source type, the
                // auto-link flag, the target and the source.
                BuildRequest(ref request, RequestResponseParameters.RequestType.Get,
                             RequestResponseParameters.RequestMethodId.CopyMapOperation, 6);
                request.SetRequestParam(0, operation);
                request.SetRequestParam(1, targetobjecttype);
                request.SetRequestParam(2, sourceobjecttype);
                request.SetRequestParam(3, autoLink);
                request.SetRequestParam(4, target);
                request.SetRequestParam(5, source);
                if (Request(request, 1, out response))
                {
                    dsResults = response.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                var method = String.Format("{0} {1}", "MesaApi", "CopyMapOperation");
                AddinExceptionHandler.HandleException(ex, Guid.Empty,
                    method, null);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        #endregion CopyMap

        public string DuplicatesFind(Guid importID, string args, out Guid resultsetID)
        {
            // resultsetID stays Guid.Empty unless Request reports success. The returned string is
            // empty on success and holds the exception message otherwise.
            resultsetID = Guid.Empty;
            var errorMessage = string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.Get,
                             RequestResponseParameters.RequestMethodId.DuplicateFind, 2);
                request.SetRequestParam(0, importID);
                request.SetRequestParam(1, args);                
                if(Request(request, 1, out response))
                {
                    // The result set id is read from slot 0 and converted through ParseGuid.
                    resultsetID = MesaUtilsBase.ParseGuid(response.GetRequestParam(0));
                }
            }
            catch (Exception ex)
            {
                var method = String.Format("{0} {1}", "MesaApi", "DuplicatesFind");
                AddinExceptionHandler.HandleException(ex, Guid.Empty,
                    method, null);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        public int DuplicatesGroupCount(Guid resultsetID)
        {
            // Runs DuplicatesAction with GroupCount and ignores its error text and Guid output. A
            // caught exception leaves the count at 0. On success the count is parsed with -1 as
            // ParseInteger's default.
            int count;
            Guid dummyOutGuid;
            DuplicatesAction(resultsetID, DuplicatesActionID.GroupCount, null, Guid.Empty, out count, out dummyOutGuid);
            return count;
        }

        public string DuplicatesAction(Guid resultsetID, DuplicatesActionID action, List<Guid> objectList, Guid inGuid, out int outInt, out Guid outGuid)
        {
            // Both outputs start at 0 and Guid.Empty, so they are defined when the request fails
            // or throws.
            outInt = 0;
            outGuid=Guid.Empty;
            var errorMessage=string.Empty;
            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.Set, 
                    RequestResponseParameters.RequestMethodId.DuplicateAction, 4);
                request.SetRequestParam(0, resultsetID);
                // The action is sent as its integer value. objectList and inGuid are always sent,
                // even when null or empty, as DuplicatesGroupCount does.
                request.SetRequestParam(1, (int)action);
                request.SetRequestParam(2, objectList);
                request.SetRequestParam(3, inGuid);
                // The 2 matches the two outputs read back: an integer from slot 0 and a Guid from
                // slot 1.
                if(Request(request, 2, out response))
                {
                    outInt = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                    outGuid = MesaUtilsBase.ParseGuid(response.GetRequestParam(1));
                }
            }
            catch(Exception ex)
            {
                var method = String.Format("{0} {1}", "MesaApi", "DuplicatesAction");
                AddinExceptionHandler.HandleException(ex, Guid.Empty,
                    method, null);
                errorMessage = ex.Message;
            }
            return errorMessage;
        }

        public void DuplicatesClearResults(Guid resultsetID)
        {
            // Errors go to the handler and are not rethrown by this catch. The method returns
            // nothing, so a failure is not reported to the caller.
            CBRequest request = null;
            CBResponse response = null;
            try
            {
                BuildRequest(ref request, RequestResponseParameters.RequestType.Set, 
                    RequestResponseParameters.RequestMethodId.DuplicateDeleteResults, 1);
                request.SetRequestParam(0, resultsetID);
                // The response is not read here.
                Request(request, out response);
            }
            catch(Exception ex)
            {
                var method = String.Format("{0} {1}", "MesaApi", "DuplicatesClearResults");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty,
                    method, null);
            }
        }

        public DataSet MergeWizardGetFields(List<Guid> objectList)
        {
            // Stays null if Request reports failure, if slot 0 is not a DataSet, or if an
            // exception is caught below.
            DataSet toReturn = null;
            try
            {
                var request = BuildRequest(
                    Torlaro.RequestResponseParameters.RequestType.Get,
                    Torlaro.RequestResponseParameters.RequestMethodId.MergeWizard_GetFields,
                    1);
                request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_MergeWizard_GetFields.ObjectIds, objectList);

                CBResponse response = null;
                if(Request(request, 1, out response))
                {
                    toReturn = response.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                var method = String.Format("{0} {1}", "MesaApi", "MergeWizardGetFields");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty,
                    method, null);
            }
            return toReturn;
        }

        public List<SchemaObject> GetObjectsWithFormulas()
        {
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetObjectsWithFormulas,
                0);

            CBResponse response;
            // Returns null rather than an empty list when Request reports failure.
            if (Request(request, 1, out response))
            {
                return response.GetRequestParam<List<SchemaObject>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetObjectsWithFormulas.SchemaObjects);
            }
            return null;
        }

        public List<StatusMessage> GetLatestMessages(Guid conversationHandle, out bool isComplete)
        {
            // isComplete is false and the list is null whenever Request reports failure. On
            // success both come from the response, with false passed as the default for the flag.
            isComplete = false;
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Get,
                Torlaro.RequestResponseParameters.RequestMethodId.GetLatestMessages,
                1);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParms_Get_GetLatestMessages.Handle, conversationHandle);

            CBResponse response;
            if (Request(request, 2, out response))
            {
                isComplete = response.GetRequestParamBool((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetLatestMessages.IsCompleteFlag, false);
                return response.GetRequestParam<List<StatusMessage>>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_GetLatestMessages.Messages);
            }
            return null;
        }

        #region IFormulaProcessorModel imp
        public Guid ProcessFormula(int objectType, int itemType, bool reportProgress)
        {
            // A Run request with three slots. reportProgress is passed to the server as a flag.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Run,
                Torlaro.RequestResponseParameters.RequestMethodId.ProcessFormula,
                3);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_ProcessFormula.ObjectType, objectType);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_ProcessFormula.ItemType, itemType);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_ProcessFormula.ReportProgress, reportProgress);

            CBResponse response;
            if (Request(request, 1, out response))
            {
                // Returns the processing handle from the response, or Guid.Empty when Request
                // reports failure.
                return response.GetRequestParamGuid((int)Torlaro.RequestResponseParameters.ResponseParms_Run_ProcessFormula.ProcessingHandle);
            }
            return Guid.Empty;
        }
        #endregion IFormulaProcessorModel imp

        #region IDataDictionaryModel imp
        public bool FieldHasFormula(int objectType, int itemType)
        {
            // Only an id above 0 counts as a formula. The -1 that GetFormulaId returns for an
            // unknown field, and a stored id of 0, both mean no formula.
            return GetFormulaId(objectType, itemType) > 0;
        }

        public int GetFormulaId(int objectType, int itemType)
        {
            // Looks the field up through _requestManager instead of building a request here. A
            // null item gives -1.
            var item = _requestManager.ItemGet(objectType, itemType);
            if (item != null)
            {
                return item.FormulaId;
            }
            return -1;
        }

        public int FormulaSave(FormulaModel formula, out Guid processingHandle)
        {
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Set,
                Torlaro.RequestResponseParameters.RequestMethodId.FormulaSave,
                1);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Set_FormulaSave.Formula, formula);

            CBResponse response;
            // Request's result is not tested. Both outputs are read straight from the response,
            // with -1 passed as the default for the item id.
            Request(request, 2, out response);
            processingHandle = response.GetRequestParamGuid((int)Torlaro.RequestResponseParameters.ResponseParms_Set_FormulaSave.Handle);
            return response.GetRequestParamInt((int)Torlaro.RequestResponseParameters.ResponseParms_Set_FormulaSave.ItemId, -1);
        }

        public FormulaModel ReadFormula(int objectType, int itemType)
        {
            // Both ids must be positive. Zero or a negative value throws
            // ArgumentOutOfRangeException before any lookup, so the -1 that ReadFormulas(int)
            // passes never reaches this path.
            if (objectType <= 0)
            {
                throw new ArgumentOutOfRangeException("objectType", objectType, "Invalid formula object type specified.");
            }
            else if (itemType <= 0)
            {
                throw new ArgumentOutOfRangeException("itemType", itemType, "Invalid formula field type specified.");
            }

            var formulas = ReadFormulas(objectType, itemType);
            // When the lookup returns several formulas, only the first is returned; when it
            // returns none, the result is null.
            if (formulas != null && formulas.Count > 0)
            {
                return formulas[0];
            }
            return null;
        }

        public List<FormulaModel> ReadFormulas(
            int objectType)
        {
            // Passes -1 as the item type to the two-argument overload.
            return ReadFormulas(objectType, -1);
        }


        public List<FormulaModel> ReadFormulas(
            int objectType, int itemType)
        {
            return _requestManager.ReadForumlas(objectType, itemType);
        }
        #endregion IDataDictionaryModel imp

        public Guid RecalculateImportFormulasNoWait(Guid importId, bool reportProgress)
        {
            // Starts a recalculation for an import and returns a processing handle read from the
            // response. Request's result is not tested, and nothing is caught.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Run,
                Torlaro.RequestResponseParameters.RequestMethodId.RecalculateImportFormulasNoWait,
                2);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_RecalculateImportFormulasNoWait.ImportId, importId);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_RecalculateImportFormulasNoWait.ReportProgress, reportProgress);

            CBResponse response;
            Request(request, 1, out response);
            return response.GetRequestParamGuid((int)Torlaro.RequestResponseParameters.ResponseParms_Run_RecalculateImportFormulasNoWait.ProcessingHandle);
        }

        public Guid RecalculateMergeFormulasNoWait(
            Guid resultSetId, 
            bool reportProgress)
        {
            // Same pattern as the import variant, but keyed by a result set id. The handle is read
            // without testing Request's result.
            var request = BuildRequest(
                Torlaro.RequestResponseParameters.RequestType.Run,
                Torlaro.RequestResponseParameters.RequestMethodId.RecalculateMergeFormulasNoWait,
                2);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_RecalculateMergeFormulasNoWait.ResultSetId, resultSetId);
            request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Run_RecalculateMergeFormulasNoWait.ReportProgress, reportProgress);

            CBResponse response;
            Request(request, 1, out response);
            return response.GetRequestParamGuid((int)Torlaro.RequestResponseParameters.ResponseParms_Run_RecalculateMergeFormulasNoWait.ProcessingHandle);
        }

        public DataSet LookupGetHierarchyRootPath(Guid objectID, int itemType)
        {
            // Returns null when Request reports failure or when an exception is caught below, the
            // same as MergeWizardGetFields.
            DataSet toReturn = null;
            try
            {
                var request = BuildRequest(
                    Torlaro.RequestResponseParameters.RequestType.Get,
                    Torlaro.RequestResponseParameters.RequestMethodId.LookupGetHierarchyRootPath,
                    2);
                request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_LookupGetHierarchyRootPath.ObjectID, objectID);
                request.SetRequestParam((int)Torlaro.RequestResponseParameters.RequestParams_Get_LookupGetHierarchyRootPath.ItemType, itemType);

                CBResponse response = null;
                if (Request(request, 1, out response))
                {
                    // The hierarchy path is read as a DataSet from its enum slot. It is read only
                    // after Request reports success.
                    toReturn = response.GetRequestParam<DataSet>((int)Torlaro.RequestResponseParameters.ResponseParms_Get_LookupHierarchyRootPath.HierarchyPath);
                }
            }
            catch (Exception ex)
            {
                var method = string.Format("{0} {1}", "MesaApi", "LookupGetHierarchyRootPath");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty,
                    method, null);
            }
            return toReturn;
        }
    }
}
