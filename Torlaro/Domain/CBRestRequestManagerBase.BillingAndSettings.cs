/*
 * Sends billing, trust-transaction, payment, system-setting, navigation-bar, pick-list, PDF and
 * user requests to the remote API and turns the replies into domain objects. Every method that
 * sends a request follows the same sequence. GetRequest names the remote method, and writes or
 * background jobs also get a Set or Run request type. Values are attached in parameter order with
 * request.Add, Request sends the call, and HandleResponse inspects the reply before anything is
 * read from it. Results are then taken by position (response[0], Get(0), Get(1)) or as a typed
 * array. The paging methods take a result-set id with a start index and page size, and
 * GetBillsResultResponse returns such an id as resultSetId.
 */
using MesaAPIMessages;
using MesaAPIMessages.MemberInformation;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using Models;
using NavBar = Models.NavBar;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using MesaUtilities.DocumentOpener;
using Mesa;

namespace Domain
{
    /// <summary>
    /// CBRestRequestManagerBase is the base class responsible for all communication between the application 
    /// Domain layer and the API.
    /// </summary>
    /// <remarks>
    /// Responsible for:
    /// 1) creating CBAPIRequest classes
    /// 2) requesting them and
    /// 3) handling the response (CBAPIResponse) by checking for error conditions and actions, and
    /// 4) return the response for use by the Domain layer
    /// </remarks>
    public partial class CBRestRequestManagerBase : ICBRestRequestManager
    {
        #region Billing Settings
        /// <summary>
        /// Saves the billing settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>List<int>.</returns>
        public List<int> SaveBillingSettings(BillingSettingsList settings)
        {
            // The Set request type marks this as a write, and the whole BillingSettingsList
            // travels as the single argument.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveBillingSettings", RequestType = RequestType.Set });
            request.Add(settings);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<int>();
            // The int array from the reply is copied into a fresh list, so a null or empty array
            // yields an empty list rather than null; a reply of [3, 7] returns a list holding 3
            // and 7.
            var interval = response.GetArray<int>();
            if (interval != null && interval.Any())
                list.AddRange(interval);

            return list;
        }

        /// <summary>
        /// Saves BillingSettingsDefault.
        /// </summary>
        /// <param name="settingsId">The settings Id.</param>
        public void SaveBillingSettingsDefault(int settingsId)
        {
            // Only the id is sent, and nothing is read back. HandleResponse is the only step that
            // looks at the reply.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveBillingSettingsDefault", RequestType = RequestType.Set });
            request.Add(settingsId);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

        }

        /// <summary>
        /// Deletes a BillingSetting.
        /// </summary>
        /// <param name="settingId">The Setting Id.</param>
        public void DeleteBillingSetting(int settingId)
        {
            // The remote method name is plural, but the request carries a single setting id.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillingSettings", RequestType = RequestType.Set });
            request.Add(settingId);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

        }

        /// <summary>
        /// Gets all the BillingSettings
        /// </summary>
        /// <returns></returns>
        public List<BillingSettings> GetAllBillingSettings()
        {
            // No arguments are added. The same null-to-empty copy as SaveBillingSettings
            // guarantees callers a non-null list.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetAllBillingSettings" });

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<BillingSettings>();
            var all = response.GetArray<BillingSettings>();

            if (all != null && all.Any())
                list.AddRange(all);

            return list;
        }
        #endregion

        #region Variable interest rates
        /// <summary>
        /// Gets all the Variable Interest Rates
        /// </summary>
        /// <returns></returns>
        public List<VariableInterestRates> GetAllVariableInterestRates()
        {
            // This has the same shape as GetAllBillingSettings: no arguments, and a null or empty
            // array from the reply becomes an empty list.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetAllVariableInterestRates" });

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<VariableInterestRates>();
            var all = response.GetArray<VariableInterestRates>();
            if (all != null && all.Any())
                list.AddRange(all);

            return list;
        }
        #endregion

        #region Billing Filter
        /// <summary>
        /// For new billing. GET from API
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public FilterResult FilterBillableObjects(BillingSettings settings)
        {
            // The settings object is the only argument. The reply's first value is the filter
            // outcome.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_FilterBillableObjects" });
            request.Add(settings);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            // The as cast yields null instead of throwing when the first value is not a
            // FilterResult, so callers must check for null.
            return response[0] as FilterResult;
        }

        /// <summary>
        /// For new billing. GET from API
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public List<BillableObject> GetPageOfBillableObjects(BillingSettings settings, Guid resultsId, int startIndex, int pageSize, List<GridColumn> moreColumns)
        {
            // The paging values are added positionally: settings, resultsId, startIndex, pageSize
            // and then the extra columns. The order of these Add calls must stay matched to what
            // the remote method reads.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetPageOfBillableObjects" });
            request.Add(settings);
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            // A null or empty column list is sent as null rather than skipped. The fifth slot is
            // therefore always present, and the positions of the other arguments never shift.
            object arr = null;
            if (!moreColumns.CollectionIsNullOrEmpty())
            {
                arr = moreColumns.ToArray();
            }
            request.Add(arr);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<BillableObject>();
            var all = response.GetArray<BillableObject>();

            if (all != null && all.Any())
                list.AddRange(all);
            return list;
        }

        public List<BillableObject> GetPageOfClientBillableObjects(BillingSettings settings, Guid resultsId, int startIndex, int pageSize, Guid? clientId, List<GridColumn> moreColumns)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetPageOfClientBillableObjects" });
            request.Add(settings);
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            // clientId is nullable and is added even when null, so the columns still land in the
            // sixth slot. This differs from GetPageOfBillableObjects, where columns come fifth.
            request.Add(clientId);

            object arr = null;
            if (!moreColumns.CollectionIsNullOrEmpty())
            {
                arr = moreColumns.ToArray();
            }
            request.Add(arr);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<BillableObject>();
            var all = response.GetArray<BillableObject>();
            if (all != null && all.Any())
                list.AddRange(all);
            return list;
        }

        public FilterResult FilterARSweepBillableObjects(ARSweepBillingSettings settings)
        {
            // This uses the AR sweep settings type and its own remote method. The first reply
            // value is read the same way as in FilterBillableObjects.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_ARSweepFilterBillableObjects" });
            request.Add(settings);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return response[0] as FilterResult;
        }

        /// <summary>
        /// Unlike the other page methods, no settings object is sent. The page is identified by
        /// resultsId alone, plus asOfDate passed as an unparsed string.
        /// </summary>
        public List<ARSweepBillableObject> GetPageOfARSweepBillableObjects(Guid resultsId, int startIndex, int pageSize, string asOfDate, List<GridColumn> moreColumns)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetPageOfARSweepBillableObjects" });
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(asOfDate);
            // The same null placeholder for missing columns keeps the column array in the fifth
            // slot after asOfDate.
            object arr = null;
            if (!moreColumns.CollectionIsNullOrEmpty())
            {
                arr = moreColumns.ToArray();
            }
            request.Add(arr);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            var list = new List<ARSweepBillableObject>();
            var all = response.GetArray<ARSweepBillableObject>();

            if (all != null && all.Any())
                list.AddRange(all);
            return list;
        }
        #endregion

        #region Billing Invoices Home
        /// <summary>
        /// For the billing home page.
        /// </summary>
        /// <param name="resultsId"></param>
        /// <param name="viewMode"></param>
        /// <returns></returns>
        public InvoicesSummary GetInvoicesSummary(Guid resultsId, BillingHomePageViewMode viewMode)
        {
            // The view mode enum is sent as the second argument. The summary is read from the
            // first reply value with as, giving null if it is not an InvoicesSummary.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesSummary" });
            request.Add(resultsId);
            request.Add(viewMode);            
            
            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return response[0] as InvoicesSummary;
        }
        #endregion

        #region Filter Home
        /// <summary>
        /// For the bills.
        /// </summary>
        /// <param name="filter1"></param>
        /// <returns></returns>
        public CBChartFindResultsResponse GetBillsResultResponse(InvoicesHomeFilter filter1)
        {
            // The model is created before the call, and only its resultSetId and resultsCount are
            // filled in from the reply.
            CBChartFindResultsResponse model = new CBChartFindResultsResponse();

            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetBillsResultResponse" });
            request.Add(filter1);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The first reply value is turned into text and parsed as a Guid. A null value throws
            // NullReferenceException, and text that is not a Guid throws FormatException, so the
            // reply must carry a valid id in position 0.
            model.resultSetId = new Guid(response.Get(0).ToString());
            // The second reply value is parsed as the result count with -1 supplied as the
            // fallback, so a missing or unreadable count shows up as -1 rather than 0.
            model.resultsCount = MesaUtilsBase.ParseInteger(response.Get(1), -1);

            return model;
        }
        #endregion

        #region Trust Transactions Page
        public void GetTrustTransactionAccounts(Guid transactionId, out int bankAccountId, out int liabilityAccountId)
        {
            CBChartFindResultsResponse model = new CBChartFindResultsResponse();

            // This uses the string overload of GetRequest, naming only the remote method.
            CBAPIRequest request = this.GetRequest("Get_GetTrustTransactionAccounts");
            request.Add(transactionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Both out values are parsed from the first two reply positions with -999 as the
            // fallback. A caller seeing -999 for either account id knows that position could not
            // be read as an integer.
            bankAccountId = MesaUtilsBase.ParseInteger(response.Get(0), -999);
            liabilityAccountId = MesaUtilsBase.ParseInteger(response.Get(1), -999);
        }
        #endregion

        #region System Settings
        /// <summary>
        /// Gets the system setting groups.
        /// </summary>
        /// <returns>System.String[].</returns>
        public string[] GetSystemSettingGroups()
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetSystemSettingGroups" });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The typed array is returned as it comes from the reply, with no null-to-empty
            // conversion like the list-returning methods have.
            return response.GetArray<string>();
        }

        public CBSettingsGroup[] GetCBSettings(string uigroup)
        {
            // The UI group name is the only argument, and the settings groups come back as a raw
            // array.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetCBSettings" });
            request.Add(uigroup);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBSettingsGroup>();
        }

        public Setting[] GetSystemSettingsWithDetails(List<MesaSysSettingsKeys> settingKeys)
        {

            // A null or empty key list short-circuits here, so no request is sent in that case.
            if (settingKeys != null && settingKeys.Count > 0)
            {
                // Each enum key is converted to its name with ToString before delegating to the
                // string[] overload; keys [A, B] become the strings "A" and "B".
                string[] keys = settingKeys.Select((x) => { return x.ToString(); }).ToArray();
                return GetSystemSettingsWithDetails(keys);
            }
            else
            {
                // The empty-input path returns a new empty array, so callers get a non-null result
                // without an API call.
                return new Setting[] { };
            }

        }

        /// <summary>
        /// Gets the system settings with details.
        /// </summary>
        /// <param name="settingKeys">The setting keys.</param>
        /// <returns>Setting[].</returns>
        public Setting[] GetSystemSettingsWithDetails(string[] settingKeys)
        {
            CBAPIRequest request = this.GetRequest("Get_GetSystemSettingsWithDetails");
            // The whole key array is added as one argument, not one Add per key.
            request.Add(settingKeys);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Setting>();
        }


        /// <summary>
        /// Gets the system logs.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>SystemLogModel.</returns>
        public SystemLogModel GetSystemLogs(DataTableRequestModel request, string startDate, string endDate)
        {
            // The API request gets its own variable name because request is already the
            // DataTableRequestModel parameter. That model, startDate and endDate go in that order.
            CBAPIRequest apirequest = this.GetRequest("Get_GetSystemLogsForView");
            apirequest.Add(request);
            apirequest.Add(startDate);
            apirequest.Add(endDate);

            CBAPIResponse apiResponse = Request(apirequest);
            HandleResponse(apiResponse);

            // The log model is the first reply value. The as cast gives null if the reply holds
            // something else.
            return apiResponse[0] as SystemLogModel;
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <param name="settingsToSave">The settings to save.</param>
        /// <param name="iManageSave">if set to <c>true</c> [i manage save].</param>
        public void SaveSystemSettings(CBKeyValuePairCollection settingsToSave, bool iManageSave = false)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveSystemSettings", RequestType = RequestType.Set });
            request.Add(settingsToSave);
            // iManageSave defaults to false but is always added, so the remote method always
            // receives two arguments.
            request.Add(iManageSave);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void SaveVariableInterestRates(List<VariableInterestRates> variableInterestRates)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveVariableInterestRates", RequestType = RequestType.Set });
            // The list is converted to an array before sending. A null list throws
            // NullReferenceException here before any request is made.
            request.Add(variableInterestRates.ToArray());
            

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }
        public void DeleteVariableInterestRate(int id)
        {
            // Only the rate id is sent, and the reply is checked by HandleResponse without reading
            // any value.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_DeleteVariableInterestRate", RequestType = RequestType.Set });
            request.Add(id);
            

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public MultiResultMessage CopyFieldValue(int objectType, int sourceFieldValue, int destinationFieldValue, bool replaceValueAtDestination = false)
        {
            // Four values go in order: object type, source field, destination field, and the
            // replace flag. The replace flag is sent even when left at its default of false.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_CopyFieldValue", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(sourceFieldValue);
            request.Add(destinationFieldValue);
            request.Add(replaceValueAtDestination);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The outcome is read as a MultiResultMessage from the first reply position, or null
            // if the value is of another type.
            return response[0] as MultiResultMessage;
        }

        public MultiResultMessage SetOrigination(string originationFieldsString, bool replaceValueAtOriginator)
        {
            // The origination fields travel as one string, whose format is not checked here,
            // followed by the replace flag.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SetOrigination", RequestType = RequestType.Set });
            request.Add(originationFieldsString);
            request.Add(replaceValueAtOriginator);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MultiResultMessage;
        }

        /// <summary>
        /// Saves the payment credit.
        /// </summary>
        /// <param name="pcObject"></param>
        /// <param name="unlockUnallocation"></param>
        /// <param name="fromPaymentProcessor"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public Guid SavePaymentCredit(PaymentCredit pcObject, bool unlockUnallocation, bool fromPaymentProcessor, out string errorMsg)
        {
            // The out message is set to empty first, as C# requires every out parameter to be
            // assigned before the method returns normally.
            errorMsg = string.Empty;
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SavePaymentCredit", RequestType = RequestType.Set });
            request.Add(pcObject);
            request.Add(unlockUnallocation);
            request.Add(fromPaymentProcessor);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            // The saved payment's Guid comes from reply position 0 and the error text from
            // position 1. A successful save can still return a non-empty errorMsg, so callers
            // should check both.
            Guid returnObj = MesaUtilsBase.ParseGuid(response.Get(0));
            errorMsg = MesaUtilsBase.ParseString(response.Get(1));
            return returnObj;
        }

        public void SavePaymentUnallocatedByPayment(PaymentCredit pcObject, bool unlockUnallocation)
        {
            // The same PaymentCredit and unlock flag as SavePaymentCredit are sent, but no value
            // is read back.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SavePaymentUnallocatedByPayment", RequestType = RequestType.Set });
            request.Add(pcObject);
            request.Add(unlockUnallocation);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public CBObjectData SaveTrustTransaction(AccountTransaction transaction, string notes, bool allowTrustOverdraw = false, bool onlyValidate = false, bool isSaveBeforeVoid = false)
        {
            // All three optional flags are always added, giving five positional arguments whatever
            // the caller supplies.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveTrustTransaction", RequestType = RequestType.Set });
            request.Add(transaction);
            request.Add(notes);
            request.Add(allowTrustOverdraw);
            request.Add(onlyValidate);
            request.Add(isSaveBeforeVoid);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The saved object data is the first reply value. The as cast returns null if the
            // value is not a CBObjectData.
            return response.Get(0) as CBObjectData;
        }

        public Guid SaveTrustTransactionCheck(AccountTransaction transaction, bool canSaveCheckNumber = false, string checkNumber = "", string notes = "")
        {
            // The check number and notes default to empty strings, which are sent as they are
            // alongside the canSaveCheckNumber flag.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveTrustTransactionCheck", RequestType = RequestType.Set });
            request.Add(transaction);
            request.Add(canSaveCheckNumber);
            request.Add(checkNumber);
            request.Add(notes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The first reply value is parsed as the Guid returned to the caller.
            return MesaUtilsBase.ParseGuid(response.Get(0));
        }

        public Refund SaveRefund(Refund refund, bool onlyValidate, out string errorMsg, bool doNotSaveCheck = false)
        {
            // errorMsg starts empty and is overwritten from reply position 1 once the call
            // succeeds.
            errorMsg = string.Empty;
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_SaveRefund", RequestType = RequestType.Set });
            request.Add(refund);
            request.Add(onlyValidate);
            // doNotSaveCheck is added after onlyValidate, so the order differs from the parameter
            // list, where errorMsg sits between them.
            request.Add(doNotSaveCheck);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            // The refund comes back as reply position 0, cast with as, so a non-Refund value
            // yields null.
            Refund refundObj = response.Get(0) as Refund;
            errorMsg = MesaUtilsBase.ParseString(response.Get(1));
            return refundObj;
        }

        public void Set_updateNavBar(NavBar[] navBar)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_updateNavBar", RequestType = RequestType.Set });
            // The whole NavBar array is one argument. The NavBar alias at the top resolves to
            // Models.NavBar.
            request.Add(navBar);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void Set_deleteNavBar(int[] id)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_deleteNavBar", RequestType = RequestType.Set });
            // The id array is sent as a single argument, and no value is read back.
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void Set_updateSupernovaNavBar(bool isSharepointEnabled, bool isEmailsEnabled)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_updateSupernovaNavBar", RequestType = RequestType.Set });
            // Both flags are sent in the order declared, and no value is read back.
            request.Add(isSharepointEnabled);
            request.Add(isEmailsEnabled);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public Ledger[] GetMatterLedgerSettings(Guid billableId, string sortColumn, string ascdesc, bool showPreBills, bool onlyOpenItems)
        {
            // The sort column and direction strings are passed through unchecked, and the two
            // booleans follow in parameter order.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetMatterLedgerSettings" });
            request.Add(billableId);
            request.Add(sortColumn);
            request.Add(ascdesc);
            request.Add(showPreBills);
            request.Add(onlyOpenItems);


            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Ledger>();
        }

        public Ledger[] GetClientLedgerSettings(Guid clientId, string sortColumn, string ascdesc, bool showPreBills, bool onlyOpenItems = false, ClientStatementFilterModel filter = default(ClientStatementFilterModel))
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetClientLedgerSettings" });
            request.Add(clientId);
            request.Add(sortColumn);
            request.Add(ascdesc);
            request.Add(showPreBills);
            request.Add(onlyOpenItems);
            // When no filter is given, the default value of ClientStatementFilterModel is sent,
            // keeping six arguments in place.
            request.Add(filter);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Ledger>();
        }

        public NavBarSettingsModel[] NavBarSettings()
        {
            // No arguments are added, and the array from the reply is returned unchanged.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_NavBarSettings" });

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return response.GetArray<NavBarSettingsModel>();
        }
        #endregion

        #region Run Actions
        /// <summary>
        /// Runs the repopulate billing no wait.
        /// </summary>
        /// <returns>System.Guid.</returns>
        public Guid RepopulateBillingNoWait()
        {

            // The Run request type is used rather than Get or Set, and the reply's first value is
            // parsed as the Guid returned.
            CBAPIRequest request = this.GetRequest("Run_RepopulateBillingNoWait", RequestType.Run);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Runs the delete duplicate activities no wait.
        /// </summary>
        /// <returns>System.Guid.</returns>
        public Guid DeleteDuplicateActivitiesNoWait()
        {
            // This follows the same Run pattern as RepopulateBillingNoWait: no arguments, and a
            // Guid parsed from reply position 0.
            CBAPIRequest request = this.GetRequest("Run_DeleteDuplicateActivitiesNoWait", RequestType.Run);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }
        #endregion

        #region Pick List CRUD

        /// <summary>
        /// Displays the object types.
        /// </summary>
        /// <returns>CBKeyValuePair[].</returns>
        public CBKeyValuePair[] DisplayObjectTypes()
        {
            // No arguments are added. The pick-list entries come back as key-value pairs, and
            // HandleResponse runs before the array is read.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_displayObjectType" });
            CBAPIResponse response = Request(request);

            HandleResponse(response);
            return response.GetArray<CBKeyValuePair>();
        }
        public CBKeyValuePair[] DisplayObjectNames(int ObjectType, int SubType)
        {
            // The object type and subtype are added in that order.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_displayObjectName" });
            request.Add(ObjectType);
            request.Add(SubType);
            CBAPIResponse response = Request(request);

            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>();
        }
        public CBKeyValuePair[] Getdropdown()
        {
            // This is a parameterless lookup returning the raw key-value array from the reply.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_getdropdown" });
            CBAPIResponse response = Request(request);

            HandleResponse(response);
            return response.GetArray<CBKeyValuePair>();
        }
        /// <summary>
        /// Displays the item types.
        /// </summary>
        /// <param name="objectType">The object type.</param>
        /// <param name="bulkType">The bulk type.</param>
        /// <returns>CBKeyValuePair[].</returns>
        public CBKeyValuePair[] DisplayItemTypes(int objectType, int bulkType = 0)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_displayItemType" });
            request.Add(objectType);
            // bulkType defaults to 0 but is always sent, so the remote method always sees two
            // arguments.
            request.Add(bulkType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>();
        }

        public CBKeyValuePair[] GetChartableObjectTypes()
        {
            // This uses the string overload of GetRequest with no arguments.
            CBAPIRequest request = this.GetRequest("Get_GetChartableObjectTypes");
            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return response.GetArray<CBKeyValuePair>();
        }
        

        public CBKeyValuePair[] DisplayWidgetCreators()
        {
            // This is a parameterless lookup via the string overload of GetRequest, returning
            // key-value pairs.
            CBAPIRequest request = this.GetRequest("Get_DisplayWidgetCreators");
            CBAPIResponse response = Request(request);

            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>();
        }

        /// <summary>
        /// Submits the Web Form to persist It as a new Object
        /// </summary>
        /// <param name="model"></param>
        /// <returns>WebFormObjectSaveResult</returns>
        public WebFormObjectSaveResult[] SubmitWebForm(WebFormModel model)
        {
            // This is marked as a Set request because it persists the form. The reply may hold
            // several save results, returned as an array.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { RequestType = RequestType.Set, MethodName = "Set_SubmitWebForm" });
            request.Add(model);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            
            return response.GetArray<WebFormObjectSaveResult>();
        }

        public NameGuidType GetLookupValue(Guid objectId, int itemType)
        {
            // The Get request type is given explicitly here, and the lookup result is read with as
            // from position 0.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetLookupValue", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NameGuidType;
        }

        #endregion

        #region Email Send

        public Guid GeneratePdfDocuments(Guid requestId, HtmlDocumentInfo[] htmlDocuments, string documentStyle)
        {
            // The HTML documents are sent as one array together with the request id and the style
            // string. The reply's first value is parsed as the Guid returned.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_GeneratePdfDocuments", RequestType = RequestType.Set });
            request.Add(requestId);
            request.Add(htmlDocuments);
            request.Add(documentStyle);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        public Guid GeneratePdfDocument(Guid objectId, string fileName, string htmlString, string baseUrl, int lookupFieldToSet, bool sendNotification = true)
        {
            // Six positional arguments are sent. sendNotification defaults to true and is always
            // added.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_GeneratePdfDocument", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(fileName);
            request.Add(htmlString);
            request.Add(baseUrl);
            request.Add(lookupFieldToSet);
            request.Add(sendNotification);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        public void MergeDocumentAttachmentsNoWait(Guid attachmentResultSet, Guid statusId, string resultRegistryKey, string resultRegistrySubKey, string invoiceStyle = "Consolidated File")
        {
            // invoiceStyle defaults to "Consolidated File" and is always sent as the fifth
            // argument. No value is read back.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_MergeDocumentAttachmentsNoWait", RequestType = RequestType.Set });
            request.Add(attachmentResultSet);
            request.Add(statusId);
            request.Add(resultRegistryKey);
            request.Add(resultRegistrySubKey);
            request.Add(invoiceStyle);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public Guid CreateDocumentAttachment(Guid attachmentResultSet, string resultRegistryKey)
        {
            // The result set and registry key go in that order, and the reply's first value is
            // parsed as the returned Guid.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_CreateDocumentAttachment", RequestType = RequestType.Set });
            request.Add(attachmentResultSet);
            request.Add(resultRegistryKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        #endregion

        #region Active Users
        /// <summary>
        /// Returns a list of all active users.  An optional withDetails returns the details of the rate tables
        /// associated with each user.
        /// </summary>
        /// <param name="withDetails">Optional param</param>
        public ActiveUserListViewModel[] GetActiveUsers(bool withDetails = false)
        {
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetActiveUsers" });
            // The withDetails flag is always sent, even when left at false.
            request.Add(withDetails);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ActiveUserListViewModel>();
        }

        /// <summary>
        /// Gets a list of the active timekeepers
        /// </summary>
        /// <returns></returns>
        public CBKeyValuePair[] GetActiveTimekeepers()
        {
            var temp = new List<ActiveUser>();

            // No arguments are added, and the key-value array from the reply is returned
            // unchanged.
            CBAPIRequest request = this.GetRequest("Get_GetActiveTimekeepers");

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>();
        }

        /// <summary>
        /// Gets a list of timekeepers that are not part of any billing group
        /// </summary>
        /// <returns></returns>
        public CBKeyValuePair[] GetGrouplessTimekeepers(Guid? groupId = null)
        {
            var temp = new List<ActiveUser>();

            CBAPIRequest request = this.GetRequest("Get_GetGrouplessTimekeepers");
            // A null groupId is still added, so the remote method always receives one argument.
            request.Add(groupId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>();
        }
        #endregion

        #region Payment Alerts
        public ARReportPartialData FilterARReportData(ARReportFilter filterData)
        {
            
            // The filter model is the only argument. The partial report data is read with as from
            // the first reply value.
            CBAPIRequest request = this.GetRequest("Get_FilterARReportData");
            request.Add(filterData);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ARReportPartialData;
        }

     

        public ARReportPartialData GetARReportData(string resultSetId, int startIndex, int pageSize, int paymentClientType, string viewMode, string endDate)
        {
            // resultSetId is a string here, not a Guid as in the other paging methods, and is sent
            // first, followed by the five paging and view values in order.
            CBAPIRequest request = this.GetRequest("Get_GetARReportData");
            request.Add(resultSetId);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(paymentClientType);
            request.Add(viewMode);
            request.Add(endDate);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ARReportPartialData;
        }
        #endregion

        #region Other

        public CBUser[] GetActiveUsersInGroup(int roleId)
        {
            // The role id is the only argument, and the users come back as a raw array.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_GetActiveUsersInGroup" });
            request.Add(roleId);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBUser>();
        }

        public CBUser[] GetUsersAndGroups()
        {
            // No arguments are added. Users and groups come back together in one CBUser array.
            CBAPIRequest request = this.GetRequest("Get_GetUsersAndGroups");

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBUser>();
        }

        public NameGuidType[] GetUserList(bool includeGroups, bool includeInactive)
        {
            // This uses a Crm_ method prefix rather than Get_. Both booleans are sent in the order
            // declared.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Crm_GetUserList" });
            request.Add(includeGroups);
            request.Add(includeInactive);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<NameGuidType>();
        }

        /// <summary>
        /// Returns user details for the logged in user
        /// </summary>
        /// <returns></returns>
        public CBUser GetUserDetails()
        {
            // No arguments are added, and the user is read with as from the first reply value.
            CBAPIRequest request = this.GetRequest("Get_UserDetails");
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBUser;
        }

        public void Set_UpdateUserIdLTB(string userId, int userIdLTB)
        {
            // The user id string and the integer value are sent in that order as a Set request,
            // and no value is read back.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_UserInformation_UserIdLTB", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(userIdLTB);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void Set_UpdateMatterIdLTB(Guid matterGuid, int matterIdLTB)
        {
            // The matter Guid and the integer value are sent in that order as a Set request.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Set_Matters_MatterIdLTB", RequestType = RequestType.Set });
            request.Add(matterGuid);
            request.Add(matterIdLTB);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public CBUser[] Get_RelatedUsersToMatter(Guid matterGuid)
        {
            // The Get request type is explicit. The matter Guid is the only argument.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Get_RelatedUsersToMatter", RequestType = RequestType.Get });
            request.Add(matterGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBUser>();
        }

        public CBColor[] GetColors()
        {
            // This is a parameterless lookup returning the raw color array.
            CBAPIRequest request = this.GetRequest("Get_GetColors");
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBColor>();
        }

        public List<string> GetDropDownValuesForField(int objectType, int itemType)
        {
            // This uses a Crm_ method with the object type and item type in that order.
            CBAPIRequest request = this.GetRequest(new RequestMethod() { MethodName = "Crm_GetDropdownFieldValues" });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
            string[] values = response.GetArray<string>();
            // A null array becomes an empty list, and an empty array becomes an empty list through
            // ToList, so callers never receive null.
            if (values == null)
                return new List<string>();
            return values.ToList();
        }
        #endregion
    }
}
