/*
 * Client-side wrappers that turn local calls into remote API requests. They cover report columns
 * and charts, duplicate-number checks, resource and utility locks, bank-account security, report
 * data-object settings, web-form tokens, deposits and transfers, payment tracking, statement
 * billing, scheduling conflicts, bill filter settings, categories and burden versions. Every
 * method runs the same sequence. GetRequest builds a request named after a server method with a
 * Get or Set type, Add appends each argument, Request sends it, and HandleResponse inspects the
 * reply. Methods that return data read numbered response slots only after that. Add is given no
 * parameter names, so the order of the Add calls is the only thing that tells the arguments apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MesaUtilities;
using Mesa;
using System.Data;
using MesaUtilities.EntityFramework;
using MesaUtilities.DataObj;
using Models;
using MesaUtilities.InvoiceModels;
using InvoiceModels = MesaUtilities.InvoiceModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.LicenseModels;

namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        /// <summary>
        /// Sends the chart model and then the optional result-set id. The nullable id is passed to
        /// Add even when it is null, so the request always carries two arguments in the same
        /// positions.
        /// </summary>
        public CBChartModel GetChartDataForWizard(CBChartModel model, Guid? resultSetId = null)
        {
            // The method name string and RequestType travel together. Every Get_ name in this
            // class is paired with RequestType.Get, and every Set_ name with RequestType.Set.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartDataForWizard", RequestType = RequestType.Get });
            request.Add(model);
            request.Add(resultSetId);
            CBAPIResponse response = Request(request);
            // HandleResponse runs before any slot is read. Moving the slot reads above it would
            // let a reply's values be used before the reply was checked.
            HandleResponse(response);

            // The as cast yields null rather than throwing when slot 0 holds something other than
            // a CBChartModel, so callers must allow for a null chart.
            return response[0] as CBChartModel;
        }

        /// <summary>
        /// The whole array goes as one argument, not one per element. The result is slot 0 passed
        /// through ParseBoolean instead of being cast, so the slot's raw form is converted rather
        /// than type-checked.
        /// </summary>
        public bool SaveReportDefaultColumns(ObjectTypeDefaultColumnsModel[] model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveReportDefaultColumns", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// objectType defaults to 0, and that 0 is sent like any other value. GetArray reads slot 0
        /// as an array with no null check here, so callers receive exactly what GetArray returns.
        /// </summary>
        public ObjectTypeDefaultColumnsModel[] GetReportDefaultColumns(int objectType = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportDefaultColumns", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ObjectTypeDefaultColumnsModel>(0);
        }

        /// <summary>
        /// Carries no arguments. The request holds only the method name, and the integer comes from
        /// ParseInteger on slot 0.
        /// </summary>
        public int GetUncategorizedReportTabId()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUncategorizedReportTabId", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// This method and GetChartIdByReportId each send just the report id. This one parses slot
        /// 0 as a boolean, and the other parses the same slot as a Guid.
        /// </summary>
        public bool GetReportHasChart(int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportHasChart", RequestType = RequestType.Get });
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public Guid GetChartIdByReportId(int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartIdByReportId", RequestType = RequestType.Get });
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends one user id and parses the Guid in slot 0. GetUserIdFromContactId, elsewhere in
        /// this class, makes a call of the same shape with a contact id going the other way.
        /// </summary>
        public Guid GetContactIdFromUserId(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetContactIdFromUserId", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Reads nothing from the reply. HandleResponse is therefore the only place the outcome of
        /// this update is looked at.
        /// </summary>
        public void UpdateTaxItemRateLog(Guid billId, Guid taxItemId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateTaxItemRateLog", RequestType = RequestType.Set });
            request.Add(billId);
            request.Add(taxItemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The full list of line items travels as a single argument. The result is the string in
        /// slot 0 after ParseString is called with false as its second argument.
        /// </summary>
        public string CheckLineItemsForValidDebitAccounts(List<InvoiceModels.LineItemModel> lineItemsToCheck)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckLineItemsForValidDebitAccounts", RequestType = RequestType.Get });
            request.Add(lineItemsToCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the bill number, vendor id and the bill's own id, in that order. Two of these are
        /// Guids, so swapping them here would still compile but would hand the server each id in
        /// the other's position.
        /// </summary>
        public bool CheckDuplicateVendorBillNumber(string billNumber, Guid vendorId, Guid vendorBillId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckDuplicateVendorBillNumber", RequestType = RequestType.Get });
            request.Add(billNumber);
            request.Add(vendorId);
            request.Add(vendorBillId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Four positional arguments, with the global flag sitting between the two Guids.
        /// Reordering the parameters or the Add calls changes what the server receives in each
        /// position.
        /// </summary>
        public bool CheckDuplicateMatterNumber(string matterNumber, Guid clientId, bool global, Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckDuplicateMatterNumber", RequestType = RequestType.Get });
            request.Add(matterNumber);
            request.Add(clientId);
            request.Add(global);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same pattern as the matter check with fewer arguments: only the number and the object id
        /// are sent, with no client or global flag.
        /// </summary>
        public bool CheckDuplicateClientNumber(string clientNumber, Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckDuplicateClientNumber", RequestType = RequestType.Get });
            request.Add(clientNumber);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The transaction id and the whole list of resource ids go in one request, and a single
        /// boolean comes back from slot 0. ReleaseLocks is sent only the transaction id, so that id
        /// is the only handle a caller has for the release call.
        /// </summary>
        public bool LockResources(Guid transactionID, List<Guid> resources)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LockResources", RequestType = RequestType.Set });
            request.Add(transactionID);
            request.Add(resources);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public void ReleaseLocks(Guid transactionID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ReleaseLocks", RequestType = RequestType.Set });
            request.Add(transactionID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// LockUtility sends the user id and the utility name. ReleaseLockUtility below sends only
        /// the utility name, so the release request carries no user id at all.
        /// </summary>
        public bool LockUtility(Guid userId, string utility)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LockUtility", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(utility);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public void ReleaseLockUtility(string utility)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ReleaseLockUtility", RequestType = RequestType.Set });
            request.Add(utility);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// This method and GetBankAccountSecurityRightsForUser send the same single bank account id
        /// and differ only in the server method name. Both cast slot 0, giving null on a type
        /// mismatch.
        /// </summary>
        public BankAccountSecuritySettings GetBankAccountSecurityRights(int bankAccountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBankAccountSecurityRights", RequestType = RequestType.Get });
            request.Add(bankAccountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BankAccountSecuritySettings;
        }

        public BankAccountSecuritySettings GetBankAccountSecurityRightsForUser(int bankAccountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBankAccountSecurityRightsForUser", RequestType = RequestType.Get });
            request.Add(bankAccountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BankAccountSecuritySettings;
        }

        /// <summary>
        /// Takes no arguments, yet it returns a single BankAccountSecuritySettings cast from slot 0
        /// rather than an array. The as cast gives null if the slot holds another type.
        /// </summary>
        public BankAccountSecuritySettings GetAllBankAccountSecurityRightsForUser()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllBankAccountSecurityRightsForUser", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BankAccountSecuritySettings;
        }

        /// <summary>
        /// Sends the entry Guid and returns the boolean that ParseBoolean makes of slot 0.
        /// </summary>
        public bool GetPaidInFullStatus(Guid entryGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaidInFullStatus", RequestType = RequestType.Get });
            request.Add(entryGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The path string is forwarded unchanged. GetArray reads slot 0, and because nothing here
        /// checks for null, callers handle the case where no array comes back.
        /// </summary>
        public ExagoDataObjectModel[] GetListOfExagoDataObjects(string xmlPath)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetListOfExagoDataObjects", RequestType = RequestType.Get });
            request.Add(xmlPath);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ExagoDataObjectModel>(0);
        }

        /// <summary>
        /// objectType defaults to 0 and is still sent as the third argument, so the server always
        /// receives three values.
        /// </summary>
        public ExagoDataObjectFieldModel[] GetFieldsForExagoDataObject(string xmlPath, string dataObjectName, int objectType = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldsForExagoDataObject", RequestType = RequestType.Get });
            request.Add(xmlPath);
            request.Add(dataObjectName);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ExagoDataObjectFieldModel>(0);
        }

        /// <summary>
        /// Reads two slots: slot 1 becomes errorMessage and slot 0 the success flag. For example,
        /// if slot 0 parses to false and slot 1 holds a message, the caller gets false together
        /// with that message.
        /// </summary>
        public bool SaveExagoDataObjectSettings(ExagoDataObjectModel[] model, string xmlPath, string parentXmlPath, out string errorMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveExagoDataObjectSettings", RequestType = RequestType.Set });
            request.Add(model);
            request.Add(xmlPath);
            request.Add(parentXmlPath);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The out parameter is assigned from slot 1 before the return statement, so it is
            // always set once execution gets past HandleResponse.
            errorMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same two-slot reply as the data-object save. Only the model and one path are sent, with
        /// no parent path.
        /// </summary>
        public bool SaveExagoDataDomainSettings(ExagoDataObjectModel[] model, string xmlPath, out string errorMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveExagoDataDomainSettings", RequestType = RequestType.Set });
            request.Add(model);
            request.Add(xmlPath);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errorMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends one object id and parses slot 0 as a boolean.
        /// </summary>
        public bool CheckObjectLookupsExists(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckObjectLookupsExists", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Returns the token string from slot 0, and ParseDate turns slot 1 into generatedOn.
        /// SaveWebFormToken takes that time back as a string, so a caller storing a token has to
        /// format the date itself.
        /// </summary>
        public string GetWebFormToken(int webFormId, out DateTime generatedOn)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWebFormToken", RequestType = RequestType.Get });
            request.Add(webFormId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            generatedOn = MesaUtilsBase.ParseDate(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Identical reply handling to GetWebFormToken. The form is looked up by its name string
        /// instead of its integer id.
        /// </summary>
        public string GetWebFormTokenByName(string webFormName, out DateTime generatedOn)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWebFormTokenByName", RequestType = RequestType.Get });
            request.Add(webFormName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            generatedOn = MesaUtilsBase.ParseDate(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Casts slot 0 to WebFormModel, so a missing or differently typed result arrives as null.
        /// </summary>
        public WebFormModel GetWebFormByName(string webFormName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWebFormByName", RequestType = RequestType.Get });
            request.Add(webFormName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as WebFormModel;
        }

        /// <summary>
        /// Fields are fetched by the integer form id. The array from slot 0 is returned without a
        /// null check.
        /// </summary>
        public WebFormField[] GetWebFormFields(int webFormId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWebFormFields", RequestType = RequestType.Get });
            request.Add(webFormId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<WebFormField>(0);
        }

        /// <summary>
        /// generatedOn is a string here, unlike the DateTime out value from the token getters. It
        /// is forwarded unchanged, so its format is whatever the caller produced.
        /// </summary>
        public void SaveWebFormToken(int webFormId, string jwt, string generatedOn)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveWebFormToken", RequestType = RequestType.Set });
            request.Add(webFormId);
            request.Add(jwt);
            request.Add(generatedOn);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The invoice ids go as one array argument, and the matching entries come back as an array
        /// from slot 0.
        /// </summary>
        public PaymentBillingEntry[] GetPaymentBillingEntryHasNoTimeKeeper(Guid[] invoiceIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentBillingEntryHasNoTimeKeeper", RequestType = RequestType.Get });
            request.Add(invoiceIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<PaymentBillingEntry>(0);
        }

        /// <summary>
        /// Sends the list of transaction ids followed by the transfer id. The Guids in slot 0 are
        /// returned as an array with no null check.
        /// </summary>
        public Guid[] GetIsOnTrustBankTransferIds(List<Guid> transactionIds, Guid transferId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIsOnTrustBankTransferIds", RequestType = RequestType.Get });
            request.Add(transactionIds);
            request.Add(transferId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// checkRequiredFields is passed straight through after the model. The saved result comes
        /// back as CBObjectData through an as cast.
        /// </summary>
        public CBObjectData SaveDeposit(DepositsSaveModel depositSaveModel, bool checkRequiredFields)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveDeposit", RequestType = RequestType.Set });
            request.Add(depositSaveModel);
            request.Add(checkRequiredFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// The three flags follow the model as adjacent booleans. Swapping any two of them would
        /// compile cleanly but change what the server reads in each position.
        /// </summary>
        public CBObjectData SaveTrustBankTransfer(TrustBankTransferSaveModel trustBankTransferSaveModel, bool checkRequiredFields, bool onlyValidate, bool writeCheck)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveTrustBankTransfer", RequestType = RequestType.Set });
            request.Add(trustBankTransferSaveModel);
            request.Add(checkRequiredFields);
            request.Add(onlyValidate);
            request.Add(writeCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// The whole batch of tracking models goes in one request, and nothing is read back.
        /// </summary>
        public void AddPayrixPaymentTransactionTracking(PaymentTransactionTrackingModel[] models)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddPayrixPaymentTransactionTracking", RequestType = RequestType.Set });
            request.Add(models);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// transactionId is a string while updatedId is a Guid. The three flags default to false
        /// and are always sent, so a call with only two arguments still transmits five.
        /// </summary>
        public void UpdatePayrixPaymentTransactionTracking(String transactionId, Guid updatedId, bool isForTransactionRelated = false, bool updateTrustTransaction = false, bool isPaymentComplete = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdatePayrixPaymentTransactionTracking", RequestType = RequestType.Set });
            request.Add(transactionId);
            request.Add(updatedId);
            request.Add(isForTransactionRelated);
            request.Add(updateTrustTransaction);
            request.Add(isPaymentComplete);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the settings and an offset that defaults to 0, and casts slot 0 to FilterResult.
        /// GetPageOfMatterStatementObjects below takes the same settings along with a results id
        /// and a page window.
        /// </summary>
        public FilterResult FilterMatterStatmentObjects(MatterStatementBillingSettings settings, int offset = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterMatterStatmentObjects", RequestType = RequestType.Get });
            request.Add(settings);
            request.Add(offset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FilterResult;
        }

        /// <summary>
        /// Five positional arguments. For example, startIndex 40 and pageSize 20 are sent exactly
        /// as given, and moreColumns follows as a single list argument.
        /// </summary>
        public List<MatterStatementBillableObject> GetPageOfMatterStatementObjects(MatterStatementBillingSettings settings, Guid resultsId, int startIndex, int pageSize, List<GridColumn> moreColumns)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPageOfMatterStatementObjects", RequestType = RequestType.Get });
            request.Add(settings);
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(moreColumns);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            MatterStatementBillableObject[] results = response.GetArray<MatterStatementBillableObject>(0);
            // A null array from GetArray becomes an empty list, so callers can iterate over the
            // result without a null check.
            return results == null ? new List<MatterStatementBillableObject>() : results.ToList();
        }

        /// <summary>
        /// htmlBrowserWidth defaults to 800 and is sent as the fourth argument.
        /// GenerateStatementPdf elsewhere in this class sends the same four arguments but casts the
        /// reply to CBFileInfo instead of MesaFile.
        /// </summary>
        public MesaFile GenerateStatementPdfToMemory(string fileName, string htmlString, string baseUrl, int htmlBrowserWidth = 800)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateStatementPdfToMemory", RequestType = RequestType.Set });
            request.Add(fileName);
            request.Add(htmlString);
            request.Add(baseUrl);
            request.Add(htmlBrowserWidth);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MesaFile;
        }

        /// <summary>
        /// Ten positional arguments, four of them DateTime. startDate and originalStartDate share a
        /// type, so swapping them would compile but send each date in the other's slot. utcOffset
        /// is an int forwarded as is.
        /// </summary>
        public ConflictInfo[] CheckForRecurringSchedConflict(DateTime startDate, DateTime endDate, bool allDayEvent, List<Guid> scheduledUsers, Guid activityId, RecurrenceSettings recurrence, int utcOffset, bool checkForRecurConflict, DateTime originalStartDate, DateTime originalEndDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForRecurringSchedConflict", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            request.Add(allDayEvent);
            request.Add(scheduledUsers);
            request.Add(activityId);
            request.Add(recurrence);
            request.Add(utcOffset);
            request.Add(checkForRecurConflict);
            request.Add(originalStartDate);
            request.Add(originalEndDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ConflictInfo>(0);
        }

        /// <summary>
        /// value is always sent as a string, whatever the item type. objectType and itemType are
        /// adjacent ints, so their order matters.
        /// </summary>
        public void Set_ObjectItemValue(Guid objectId, int objectType, int itemType, string value)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ObjectItemValue", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(itemType);
            request.Add(value);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the timekeeper id and returns slot 0 after ParseString with false.
        /// </summary>
        public string GetTimekeeperName(Guid timekeeperId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimekeeperName", RequestType = RequestType.Get });
            request.Add(timekeeperId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Returns the full settings collection cast from slot 0. SaveBillsFilterSettings takes the
        /// same BillsFilterSettingsList type back.
        /// </summary>
        public BillsFilterSettingsList GetAllBillsFilterSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllBillsFilterSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillsFilterSettingsList;
        }

        /// <summary>
        /// settingsId defaults to -1 and getDefaultSetting to false, and both are always sent. A
        /// null array from slot 0 becomes an empty list.
        /// </summary>
        public List<BillsFilterSettings> GetBillsFilterSettings(string reportActionKey, int settingsId = -1, bool getDefaultSetting = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillsFilterSettings", RequestType = RequestType.Get });
            request.Add(reportActionKey);
            request.Add(settingsId);
            request.Add(getDefaultSetting);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillsFilterSettings[] results = response.GetArray<BillsFilterSettings>(0);
            return results == null ? new List<BillsFilterSettings>() : results.ToList();
        }

        /// <summary>
        /// Sends only the report action key. A null array is turned into an empty list, the same as
        /// in GetBillsFilterSettings.
        /// </summary>
        public List<BillsFilterSettings> GetBillsFiltersSettingNames(string reportActionKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillsFiltersSettingNames", RequestType = RequestType.Get });
            request.Add(reportActionKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillsFilterSettings[] results = response.GetArray<BillsFilterSettings>(0);
            return results == null ? new List<BillsFilterSettings>() : results.ToList();
        }

        /// <summary>
        /// Sends the whole collection and returns the int array from slot 0 as a list. For example,
        /// three ints become a three-item list, and a null array becomes an empty one.
        /// </summary>
        public List<int> SaveBillsFilterSettings(BillsFilterSettingsList settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveBillsFilterSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            int[] results = response.GetArray<int>(0);
            return results == null ? new List<int>() : results.ToList();
        }

        /// <summary>
        /// Sends the setting id and then the report action key, and reads nothing back.
        /// </summary>
        public void SetBillsFilterSettingDefault(int settingId, string reportActionKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBillsFilterSettingDefault", RequestType = RequestType.Set });
            request.Add(settingId);
            request.Add(reportActionKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by the integer setting id alone.
        /// </summary>
        public void DeleteBillsFilterSetting(int settingId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillsFilterSetting", RequestType = RequestType.Set });
            request.Add(settingId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments. A null array becomes an empty list.
        /// </summary>
        public List<CategoryModel> GetCategoriesList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCategoriesList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            CategoryModel[] results = response.GetArray<CategoryModel>(0);
            return results == null ? new List<CategoryModel>() : results.ToList();
        }

        /// <summary>
        /// accountId is an int array, and burdenId may be null. Each goes as a single argument, so
        /// the server always receives two.
        /// </summary>
        public BurdenVersion[] GetBurdenVersions(int[] accountId, Guid? burdenId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBurdenVersions", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(burdenId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BurdenVersion>(0);
        }
    }
}
