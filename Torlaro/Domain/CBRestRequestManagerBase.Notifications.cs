/*
 * Continues the same request wrappers for account-connection counts, time and expense entries,
 * invoice numbering, unallocated payments, transactions, permissions, AR balances, consolidated
 * bills, bill history, account-number segments, settings, deadline triggers, schema objects, chat
 * messages, notifications, reminders, billing-entry edits and fee arrangements. Each method names
 * a server method, appends arguments in a fixed order, sends the request, passes the reply to
 * HandleResponse, and then converts slot 0 into the result. Where a method has out or ref
 * parameters, those are filled from slots 1 and 2. No fields appear in this part of the class, so
 * any call order a feature needs is left to callers.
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
        /// Sends the single integer id and parses slot 0 as an integer. The Set_ call below takes
        /// the same kind of id but reads nothing back.
        /// </summary>
        public int GetNumDaysFirstConnect(int plaidId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNumDaysFirstConnect", RequestType = RequestType.Get });
            request.Add(plaidId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No reply slot is read, so HandleResponse is the only point where the reply is examined.
        /// </summary>
        public void UpdatePlaidAccount(int plaidId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdatePlaidAccount", RequestType = RequestType.Set });
            request.Add(plaidId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The third argument defaults to an empty string and is always sent, so the server
        /// receives three arguments. The reply is cast to TimeExpense, giving null on a type
        /// mismatch.
        /// </summary>
        public InvoiceModels.TimeExpense GetTimeExpenseModel(Guid timeExpenseId, Guid linkedObjectId, string plaidTransactionId = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeExpenseModel", RequestType = RequestType.Get });
            request.Add(timeExpenseId);
            request.Add(linkedObjectId);
            request.Add(plaidTransactionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.TimeExpense;
        }

        /// <summary>
        /// Nine arguments in a fixed order. fieldChanges carries only the changed fields as
        /// key/value pairs, so only what the caller put into it travels. isClassTime and
        /// hasTimekeeperChanged default to true and are sent even when omitted.
        /// </summary>
        public CBObjectData SaveTimeExpense(Guid entryId, CBKeyValuePairCollection fieldChanges, Guid linkedObjectId, bool startTimer, BillingRateTypes rateType, Guid sourceRateTableId, string plaidTransactionId, bool isClassTime = true, bool hasTimekeeperChanged = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveTimeExpense", RequestType = RequestType.Set });
            request.Add(entryId);
            request.Add(fieldChanges);
            request.Add(linkedObjectId);
            request.Add(startTimer);
            // rateType is an enum added like any other value, and sourceRateTableId follows it as
            // a Guid.
            request.Add(rateType);
            request.Add(sourceRateTableId);
            request.Add(plaidTransactionId);
            request.Add(isClassTime);
            request.Add(hasTimekeeperChanged);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Sends two Guids and then an int object type. The two Guids share a type, so swapping
        /// them compiles but reverses their meaning on the server.
        /// </summary>
        public void UpdateLinkedObject(Guid objectId, Guid linkedObjectId, int objectTypeId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateLinkedObject", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(linkedObjectId);
            request.Add(objectTypeId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Although this is a Set call, it returns the string in slot 0 after ParseString.
        /// </summary>
        public string SetInvoiceAutoNumber(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetInvoiceAutoNumber", RequestType = RequestType.Set });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The list goes first, then recalcPayments (default true) and unlockUnallocation (default
        /// false). Both flags are always sent.
        /// </summary>
        public void SavePaymentsUnallocated(List<PaymentUnallocated> unallocateds, bool recalcPayments = true, bool unlockUnallocation = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SavePaymentsUnallocated", RequestType = RequestType.Set });
            request.Add(unallocateds);
            request.Add(recalcPayments);
            request.Add(unlockUnallocation);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// All three ids are nullable and are sent even when null. For example, a call passing null
        /// and a client id sends null, that client id, null.
        /// </summary>
        public PaymentUnallocated[] GetPaymentsUnallocated(Guid? paymentId, Guid? clientId = null, Guid? matterId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentsUnallocated", RequestType = RequestType.Get });
            request.Add(paymentId);
            request.Add(clientId);
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<PaymentUnallocated>(0);
        }

        /// <summary>
        /// Deletes by the integer unallocated id, and nothing is read back.
        /// </summary>
        public void DeletePaymentUnallocated(int unallocatedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeletePaymentUnallocated", RequestType = RequestType.Set });
            request.Add(unallocatedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// A Set call that still returns a boolean, parsed from slot 0, after sending the id array
        /// as one argument.
        /// </summary>
        public bool EnsurePaymentUnallocatedAccountHasValue(int[] unallocatedIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_EnsurePaymentUnallocatedAccountHasValue", RequestType = RequestType.Set });
            request.Add(unallocatedIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the object id and a start/take window, followed by defaults: includePrebills true,
        /// filterType 1 and two empty date strings. For example, (id, 0, 25) sends id, 0, 25, true,
        /// 1 and the two empty strings. The dates are strings, so the caller sets their format.
        /// </summary>
        public TransactionTabViewModel GetClientOrVendorTransactions(Guid objectId, int start, int take, bool includePrebills = true, int filterType = 1, string startDate = "", string endDate = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientOrVendorTransactions", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(start);
            request.Add(take);
            request.Add(includePrebills);
            request.Add(filterType);
            request.Add(startDate);
            request.Add(endDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TransactionTabViewModel;
        }

        /// <summary>
        /// Returns an array with no null check. SaveUserPermissions takes a List, so a caller that
        /// edits and saves permissions converts between the two.
        /// </summary>
        public UserPermission[] GetUserPermissions(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserPermissions", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<UserPermission>(0);
        }

        /// <summary>
        /// Sends one user id and casts slot 0 to UserTitleHistory.
        /// </summary>
        public UserTitleHistory GetUserTitleHistory(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserTitleHistory", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as UserTitleHistory;
        }

        /// <summary>
        /// parentId defaults to -1 and allChildren to false, and both are always sent, so the
        /// request holds three values.
        /// </summary>
        public CBKeyValuePair[] GetSubTypesForObjectType(int objectType, int parentId = -1, bool allChildren = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSubTypesForObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(parentId);
            request.Add(allChildren);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// The permission list comes before the user id, which is the reverse of the order in most
        /// calls in this class.
        /// </summary>
        public void SaveUserPermissions(List<UserPermission> permissions, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveUserPermissions", RequestType = RequestType.Set });
            request.Add(permissions);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// This method and GetClientArBalance each send one Guid and parse slot 0 with
        /// ParseDecimal. They differ only in the server method name and in which id they pass.
        /// </summary>
        public decimal GetBillableArBalance(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableArBalance", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        public decimal GetClientArBalance(Guid clientId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientArBalance", RequestType = RequestType.Get });
            request.Add(clientId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// The age comes from ParseInteger on slot 0.
        /// </summary>
        public int GetOldestArAge(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetOldestArAge", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Casts slot 0 to ImportAutoNaming. SetAutonamingForObjectType sends a model of that same
        /// type back whole.
        /// </summary>
        public ImportAutoNaming GetAutonamingForObjectType(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAutonamingForObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ImportAutoNaming;
        }

        /// <summary>
        /// Sends the model as one argument. Only the object type it carries identifies the target,
        /// since no separate id is passed.
        /// </summary>
        public void SetAutonamingForObjectType(ImportAutoNaming autoNamingModel)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetAutonamingForObjectType", RequestType = RequestType.Set });
            request.Add(autoNamingModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends no arguments; the request consists of the method name alone.
        /// </summary>
        public void StopAutoNamingForMatter()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StopAutoNamingForMatter", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes the same four arguments as GenerateStatementPdfToMemory, with the same 800 default
        /// width, but casts slot 0 to CBFileInfo.
        /// </summary>
        public CBFileInfo GenerateStatementPdf(string fileName, string htmlString, string baseUrl, int htmlBrowserWidth = 800)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateStatementPdf", RequestType = RequestType.Set });
            request.Add(fileName);
            request.Add(htmlString);
            request.Add(baseUrl);
            request.Add(htmlBrowserWidth);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// consolidatedBillIds is one string rather than a collection, so several ids must already
        /// be joined by the caller. The separator is not set here. A null array becomes an empty
        /// list.
        /// </summary>
        public List<Invoice> Get_GetInvoicesByConsolidatedBill(string consolidatedBillIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesByConsolidatedBill", RequestType = RequestType.Get });
            request.Add(consolidatedBillIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Invoice[] results = response.GetArray<Invoice>(0);
            return results == null ? new List<Invoice>() : results.ToList();
        }

        /// <summary>
        /// Sends one consolidated bill id. A null result array becomes an empty list.
        /// </summary>
        public List<Invoice> GetInvoicesToBeAdded(Guid consolidatedBillId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesToBeAdded", RequestType = RequestType.Get });
            request.Add(consolidatedBillId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Invoice[] results = response.GetArray<Invoice>(0);
            return results == null ? new List<Invoice>() : results.ToList();
        }

        /// <summary>
        /// Same shape as GetInvoicesToBeAdded, keyed by a client id instead.
        /// </summary>
        public List<Invoice> GetInvoicesConsolidateByClient(Guid clientId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesConsolidateByClient", RequestType = RequestType.Get });
            request.Add(clientId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Invoice[] results = response.GetArray<Invoice>(0);
            return results == null ? new List<Invoice>() : results.ToList();
        }

        /// <summary>
        /// Casts slot 0 to ConsolidatedBillModel, yielding null on a type mismatch.
        /// </summary>
        public ConsolidatedBillModel GetConsolidatedBillData(Guid consolidatedBillId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetConsolidatedBillData", RequestType = RequestType.Get });
            request.Add(consolidatedBillId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ConsolidatedBillModel;
        }

        /// <summary>
        /// paymentAmount is a decimal and isCredit defaults to false. For example, an amount of 100
        /// and false go out as given. A null reply array becomes an empty list.
        /// </summary>
        public List<PaymentCreditDistribution> GetConsolidatedBillTypeFirstDistributions(Guid consolidatedBillId, decimal paymentAmount, bool isCredit = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetConsolidatedBillTypeFirstDistributions", RequestType = RequestType.Get });
            request.Add(consolidatedBillId);
            request.Add(paymentAmount);
            request.Add(isCredit);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentCreditDistribution[] results = response.GetArray<PaymentCreditDistribution>(0);
            return results == null ? new List<PaymentCreditDistribution>() : results.ToList();
        }

        /// <summary>
        /// The search text is forwarded unchanged. The array from slot 0 is returned without a null
        /// check.
        /// </summary>
        public ClientsVendorsModel[] GetClientsAndVendors(string searchText)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientsAndVendors", RequestType = RequestType.Get });
            request.Add(searchText);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ClientsVendorsModel>(0);
        }

        /// <summary>
        /// The invoice id array follows the bill id, and deleteInvoices defaults to false but is
        /// always sent.
        /// </summary>
        public void UpdateDeleteConsolidatedBillData(Guid consolidatedBillId, Guid[] invoiceIds, bool deleteInvoices = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateDeleteConsolidatedBillData", RequestType = RequestType.Set });
            request.Add(consolidatedBillId);
            request.Add(invoiceIds);
            request.Add(deleteInvoices);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// start and take are ref parameters. Their values go out as the fourth and fifth arguments
        /// and are then overwritten from slots 1 and 2. For example, start 0 and take 100 go out;
        /// if slot 1 parses to 100 and slot 2 to 37, the caller's variables become 100 and 37.
        /// </summary>
        public List<InvoiceModels.LineItemModel> Get_GetHistoryBillEntries(BillHistoryEntryFilter billHistoryFilter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, ref int start, ref int take)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetHistoryBillEntries", RequestType = RequestType.Get });
            request.Add(billHistoryFilter);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Both ref values are updated before the list is built, and that happens whatever slot
            // 0 holds.
            start = MesaUtilsBase.ParseInteger(response[1]);
            take = MesaUtilsBase.ParseInteger(response[2]);
            InvoiceModels.LineItemModel[] results = response.GetArray<InvoiceModels.LineItemModel>(0);
            // A null array becomes an empty list, so a page with no entries still returns a usable
            // list.
            return results == null ? new List<InvoiceModels.LineItemModel>() : results.ToList();
        }

        /// <summary>
        /// Takes no arguments and returns the slot 0 array without a null check.
        /// </summary>
        public SegmentValues[] GetAllSegmentValues()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllSegmentValues", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SegmentValues>(0);
        }

        /// <summary>
        /// Sends one integer segment id and casts slot 0 to SegmentInformation.
        /// </summary>
        public SegmentInformation GetSegmentInformation(int segmentid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSegmentInformation", RequestType = RequestType.Get });
            request.Add(segmentid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SegmentInformation;
        }

        /// <summary>
        /// Unlike GetSegmentedNumberOrder and GetSegmentLabels, this method turns a null array into
        /// an empty list.
        /// </summary>
        public List<SegmentInformation> GetAllSegments()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllSegments", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            SegmentInformation[] results = response.GetArray<SegmentInformation>(0);
            return results == null ? new List<SegmentInformation>() : results.ToList();
        }

        /// <summary>
        /// This method and GetSegmentLabels have identical shapes: no arguments, and a
        /// SegmentInformation array from slot 0 with no null check.
        /// </summary>
        public SegmentInformation[] GetSegmentedNumberOrder()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSegmentedNumberOrder", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SegmentInformation>(0);
        }

        public SegmentInformation[] GetSegmentLabels()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSegmentLabels", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SegmentInformation>(0);
        }

        /// <summary>
        /// Casts slot 0 to AccountNumberSegmentModel, giving null on a type mismatch.
        /// </summary>
        public AccountNumberSegmentModel GetAccountNumberSegmentModel()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountNumberSegmentModel", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountNumberSegmentModel;
        }

        /// <summary>
        /// Sends the segment, the separator string and the position array in that order. The int
        /// array from slot 0 is returned without a null check.
        /// </summary>
        public int[] SaveSegmentInformation(SegmentInformation info, string separator, int[] position)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveSegmentInformation", RequestType = RequestType.Set });
            request.Add(info);
            request.Add(separator);
            request.Add(position);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<int>(0);
        }

        /// <summary>
        /// Segments and segment values are deleted through separate server methods, each taking its
        /// own integer id.
        /// </summary>
        public void DeleteSegment(int segmentid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSegment", RequestType = RequestType.Set });
            request.Add(segmentid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void DeleteSegmentValue(int valueid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSegmentValue", RequestType = RequestType.Set });
            request.Add(valueid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// trialStartedKey is an enum sent as is. trialOver comes from slot 1 and is assigned
        /// before the string from slot 0 is returned.
        /// </summary>
        public string GetTrialRemainingDaysAlert(MesaSysSettingsKeys trialStartedKey, out bool trialOver)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTrialRemainingDaysAlert", RequestType = RequestType.Get });
            request.Add(trialStartedKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            trialOver = MesaUtilsBase.ParseBoolean(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// inactive defaults to false and is always sent as the third argument. The new user's Guid
        /// is parsed from slot 0.
        /// </summary>
        public Guid CreateNewUser(string userName, string displayName, bool inactive = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateNewUser", RequestType = RequestType.Set });
            request.Add(userName);
            request.Add(displayName);
            request.Add(inactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Nothing is read from the reply, so any outcome of the check reaches the caller only
        /// through Request or HandleResponse. actionTaken defaults to an empty string and is always
        /// sent.
        /// </summary>
        public void ThrowIfNotPermitted(string permissionKey, string permissionSubKey, string actionTaken = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ThrowIfNotPermitted", RequestType = RequestType.Set });
            request.Add(permissionKey);
            request.Add(permissionSubKey);
            request.Add(actionTaken);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// includeDetails defaults to true and is sent even when omitted. The reply is cast to
        /// EbillSystemSettings.
        /// </summary>
        public EbillSystemSettings GetEBillingSettings(bool includeDetails = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEBillingSettings", RequestType = RequestType.Get });
            request.Add(includeDetails);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as EbillSystemSettings;
        }

        /// <summary>
        /// Sends the template id and then includeDetails, and casts slot 0 to EBillSetting.
        /// </summary>
        public EBillSetting GetEBillingSetting(int templateId, bool includeDetails = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEBillingSetting", RequestType = RequestType.Get });
            request.Add(templateId);
            request.Add(includeDetails);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as EBillSetting;
        }

        /// <summary>
        /// Both defaults are always sent: includeDetails true and type InvoiceTemplateType.Normal.
        /// </summary>
        public BillTemplateSystemSettings GetBillingTemplatesSettings(bool includeDetails = true, InvoiceTemplateType type = InvoiceTemplateType.Normal)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingTemplatesSettings", RequestType = RequestType.Get });
            request.Add(includeDetails);
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillTemplateSystemSettings;
        }

        /// <summary>
        /// Same two-argument shape as GetEBillingSetting, with the reply cast to
        /// BillTemplateSetting instead.
        /// </summary>
        public BillTemplateSetting GetBillingTemplateSetting(int templateId, bool includeDetails = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingTemplateSetting", RequestType = RequestType.Get });
            request.Add(templateId);
            request.Add(includeDetails);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillTemplateSetting;
        }

        /// <summary>
        /// lookupFields is a params array but is added as a single argument. A call ending with 3,
        /// 5 and 9 sends one three-element array, and a call with no extras sends an empty array,
        /// not null. objectId may be null and is still sent.
        /// </summary>
        public CBKeyValuePairCollection GetMultipleSettings(List<string> settingsKeys, Guid? objectId = null, params int[] lookupFields)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMultipleSettings", RequestType = RequestType.Get });
            request.Add(settingsKeys);
            request.Add(objectId);
            request.Add(lookupFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBKeyValuePairCollection;
        }

        /// <summary>
        /// Sends the billable id and then the whole trigger model, and reads nothing back.
        /// </summary>
        public void Set_InsertUpdateTriggerInfo(Guid billableId, TriggerInfoForMatter triggerInfoToSave)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_InsertUpdateTriggerInfo", RequestType = RequestType.Set });
            request.Add(billableId);
            request.Add(triggerInfoToSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by the integer trigger id.
        /// </summary>
        public void DeleteTriggerForMatter(int TriggerID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteTriggerForMatter", RequestType = RequestType.Set });
            request.Add(TriggerID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// billableId may be null and is sent either way. A null reply array becomes an empty list.
        /// </summary>
        public List<TriggerInfoForMatter> Get_GetTriggersForMatter(Guid? billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTriggersForMatter", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TriggerInfoForMatter[] results = response.GetArray<TriggerInfoForMatter>(0);
            return results == null ? new List<TriggerInfoForMatter>() : results.ToList();
        }

        /// <summary>
        /// Looks up by activity id and casts slot 0 to TriggerInfoForMatter.
        /// </summary>
        public TriggerInfoForMatter GetTriggerInfoForTriggerDateActivity(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTriggerInfoForTriggerDateActivity", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TriggerInfoForMatter;
        }

        /// <summary>
        /// The integer id is the only argument. A null reply array becomes an empty list.
        /// </summary>
        public List<ExistingAppointments> GetExistingAppointments(int ID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetExistingAppointments", RequestType = RequestType.Get });
            request.Add(ID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            ExistingAppointments[] results = response.GetArray<ExistingAppointments>(0);
            return results == null ? new List<ExistingAppointments>() : results.ToList();
        }

        /// <summary>
        /// startDate is a string, so its format is the caller's choice. The final boolean is sent
        /// after the date.
        /// </summary>
        public void ScheduleUsersOnExistingDeadlines(Guid parentId, List<Guid> objectIds, string startDate, bool pushToOutlook)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ScheduleUsersOnExistingDeadlines", RequestType = RequestType.Set });
            request.Add(parentId);
            request.Add(objectIds);
            request.Add(startDate);
            request.Add(pushToOutlook);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// SetObjectTaggingSetting and GetObjectTaggingSetting take the same parentId and enum
        /// type. This one also sends the list of object ids between them.
        /// </summary>
        public void SetObjectTaggingSetting(Guid parentId, List<Guid> objectIds, ObjectTaggingTypes type)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetObjectTaggingSetting", RequestType = RequestType.Set });
            request.Add(parentId);
            request.Add(objectIds);
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns the tagged Guids as a list, which is empty when the reply array is null.
        /// </summary>
        public List<Guid> GetObjectTaggingSetting(Guid parentId, ObjectTaggingTypes tagType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectTaggingSetting", RequestType = RequestType.Get });
            request.Add(parentId);
            request.Add(tagType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Guid[] results = response.GetArray<Guid>(0);
            return results == null ? new List<Guid>() : results.ToList();
        }

        /// <summary>
        /// Sends the integer code and returns the string in slot 0.
        /// </summary>
        public string GetDeadlineCodeDescription(int deadlineCode)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDeadlineCodeDescription", RequestType = RequestType.Get });
            request.Add(deadlineCode);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// processType is an enum and data is a string forwarded unchanged. Any structure in data
        /// is up to the caller.
        /// </summary>
        public void QueueProcess(ProcessType processType, string data)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QueueProcess", RequestType = RequestType.Set });
            request.Add(processType);
            request.Add(data);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the schema id string and parses a Guid from slot 0.
        /// </summary>
        public Guid Set_AddAllSchemaNoWait(string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddAllSchemaNoWait", RequestType = RequestType.Set });
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// This overload and the one taking ImportObjectModel both send the server method name
        /// Set_AddObject but different argument lists: seven values here, one model there. id
        /// defaults to -1 and is always sent.
        /// </summary>
        public int Set_AddObject(string singularName, string pluralName, int showMode, int hideMode, string iconKey, bool trackDeletion, int id = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddObject", RequestType = RequestType.Set });
            request.Add(singularName);
            request.Add(pluralName);
            request.Add(showMode);
            request.Add(hideMode);
            request.Add(iconKey);
            request.Add(trackDeletion);
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends the model as a single argument and parses the resulting integer from slot 0.
        /// </summary>
        public int Set_AddObject(ImportObjectModel obj)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddObject", RequestType = RequestType.Set });
            request.Add(obj);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Ten positional arguments, several of them adjacent ints such as lookupType,
        /// lookupOptions and validations, so their order matters. itemType defaults to 0 and is
        /// always sent.
        /// </summary>
        public void Set_AddField(int objectType, string label, int lookupType, int lookupOptions, ItemCtrlType bulkType, string ctsDataType, int validations, bool required, bool trackChanges, int itemType = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddField", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(label);
            request.Add(lookupType);
            request.Add(lookupOptions);
            request.Add(bulkType);
            request.Add(ctsDataType);
            request.Add(validations);
            request.Add(required);
            request.Add(trackChanges);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Shares the server method name Set_AddField with the ten-argument overload but sends one
        /// ImportFieldModel instead.
        /// </summary>
        public void Set_AddField(ImportFieldModel field)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddField", RequestType = RequestType.Set });
            request.Add(field);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// onlyActiveUsers defaults to false and is always sent. The array from slot 0 is not
        /// checked for null.
        /// </summary>
        public MessageUserModel[] GetMessageUserList(bool onlyActiveUsers = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMessageUserList", RequestType = RequestType.Get });
            request.Add(onlyActiveUsers);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MessageUserModel>(0);
        }

        /// <summary>
        /// Sends the chat id and returns the message array from slot 0.
        /// </summary>
        public MessageModel[] GetMessageList(Guid chatId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMessageList", RequestType = RequestType.Get });
            request.Add(chatId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MessageModel>(0);
        }

        /// <summary>
        /// Takes no arguments and returns the string in slot 0.
        /// </summary>
        public string GetMessageOption()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMessageOption", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Message ids are strings here and in GetMessageInfo and CheckMessageSaved, while
        /// DeleteMessage accepts any object.
        /// </summary>
        public Guid GetMessageUser(string message_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMessageUser", RequestType = RequestType.Get });
            request.Add(message_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// SaveMessage and UpdateMessage send the same three arguments in the same order and differ
        /// only in the server method name.
        /// </summary>
        public void SaveMessage(MessageModel message, Guid chat_id, string id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveMessage", RequestType = RequestType.Set });
            request.Add(message);
            request.Add(chat_id);
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void UpdateMessage(MessageModel message, Guid chat_id, string id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateMessage", RequestType = RequestType.Set });
            request.Add(message);
            request.Add(chat_id);
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The id is typed Object, so it is forwarded in whatever form the caller holds.
        /// </summary>
        public void DeleteMessage(Object message_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteMessage", RequestType = RequestType.Set });
            request.Add(message_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Casts slot 0 to MessageModel, yielding null on a type mismatch.
        /// </summary>
        public MessageModel GetMessageInfo(String message_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMessageInfo", RequestType = RequestType.Get });
            request.Add(message_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MessageModel;
        }

        /// <summary>
        /// Returns the subscriber Guids from slot 0 without a null check.
        /// </summary>
        public Guid[] GetSubscriberList(Guid chat_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSubscriberList", RequestType = RequestType.Get });
            request.Add(chat_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// The user id goes before the chat id, the same order used by ChatSubscribe and
        /// ChatUnsubscribe.
        /// </summary>
        public bool CheckSubscription(Guid user_id, Guid chat_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckSubscription", RequestType = RequestType.Get });
            request.Add(user_id);
            request.Add(chat_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Here the string message id goes first and the chat id second.
        /// </summary>
        public bool CheckMessageSaved(String message_id, Guid chat_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckMessageSaved", RequestType = RequestType.Get });
            request.Add(message_id);
            request.Add(chat_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// ChatSubscribe and ChatUnsubscribe have the same user-then-chat shape and differ only in
        /// the server method name.
        /// </summary>
        public void ChatSubscribe(Guid user_id, Guid chat_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ChatSubscribe", RequestType = RequestType.Set });
            request.Add(user_id);
            request.Add(chat_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void ChatUnsubscribe(Guid user_id, Guid chat_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ChatUnsubscribe", RequestType = RequestType.Set });
            request.Add(user_id);
            request.Add(chat_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The four list getters that follow each send only the user id and differ only in the
        /// server method name. None of them checks the reply array for null.
        /// </summary>
        public Notification[] GetNotificationList(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNotificationList", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        public Notification[] GetUnreadNotificationList(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnreadNotificationList", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        public Notification[] GetSystemNotificationList(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSystemNotificationList", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        public Notification[] GetUnreadSystemNotificationList(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnreadSystemNotificationList", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        /// <summary>
        /// Looks up one notification by its Guid and casts slot 0 to Notification.
        /// </summary>
        public Notification GetNotificationInfo(Guid id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNotificationInfo", RequestType = RequestType.Get });
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Notification;
        }

        /// <summary>
        /// Six arguments, with the date as a string. NewMessageNotif sends an identical argument
        /// list under a different server method name.
        /// </summary>
        public void UserMentionedNotif(Guid user_id, Guid chat_id, int type, string message, string date, Guid sender_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UserMentionedNotif", RequestType = RequestType.Set });
            request.Add(user_id);
            request.Add(chat_id);
            request.Add(type);
            request.Add(message);
            request.Add(date);
            request.Add(sender_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void NewMessageNotif(Guid user_id, Guid chat_id, int type, string message, string date, Guid sender_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_NewMessageNotif", RequestType = RequestType.Set });
            request.Add(user_id);
            request.Add(chat_id);
            request.Add(type);
            request.Add(message);
            request.Add(date);
            request.Add(sender_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Five arguments: unlike the two calls above, no int type is sent.
        /// </summary>
        public void NewSecureChatNotif(Guid userId, Guid secureChatId, string message, string date, Guid senderId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_NewSecureChatNotif", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(secureChatId);
            request.Add(message);
            request.Add(date);
            request.Add(senderId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// NotifRead and NotifMarkUnread take the same single notification id and differ only in
        /// the server method name.
        /// </summary>
        public void NotifRead(Guid id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_NotifRead", RequestType = RequestType.Set });
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void NotifMarkUnread(Guid id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_NotifMarkUnread", RequestType = RequestType.Set });
            request.Add(id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Keyed by the user id rather than a notification id.
        /// </summary>
        public void MarkAllNotifsRead(Guid user_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MarkAllNotifsRead", RequestType = RequestType.Set });
            request.Add(user_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The argument order is type, chat id, user id, so the user id comes last here, unlike
        /// most calls in this file.
        /// </summary>
        public void RemoveNotification(int type, Guid chat_id, Guid user_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RemoveNotification", RequestType = RequestType.Set });
            request.Add(type);
            request.Add(chat_id);
            request.Add(user_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Parses the count from slot 0 with ParseInteger.
        /// </summary>
        public int NumOfNewNotifs(Guid user_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_NumOfNewNotifs", RequestType = RequestType.Get });
            request.Add(user_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Five arguments with the int type in the middle, followed by the message and the sender
        /// id.
        /// </summary>
        public void ReminderNotif(Guid user_id, Guid activity_id, int type, string message, Guid sender_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ReminderNotif", RequestType = RequestType.Set });
            request.Add(user_id);
            request.Add(activity_id);
            request.Add(type);
            request.Add(message);
            request.Add(sender_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Although this is a Set call, it returns the Guid array from slot 0, with no null check.
        /// </summary>
        public Guid[] RemoveReminderNotifs(Guid activity_id, int type)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RemoveReminderNotifs", RequestType = RequestType.Set });
            request.Add(activity_id);
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// Takes no arguments and returns the reminder array from slot 0.
        /// </summary>
        public Notification[] GetUpcomingReminders()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUpcomingReminders", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        /// <summary>
        /// Sends one user id and returns the array from slot 0.
        /// </summary>
        public Notification[] GetReminderData(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReminderData", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Notification>(0);
        }

        /// <summary>
        /// Dismisses by reminder id alone.
        /// </summary>
        public void DismissReminder(Guid reminder_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DismissReminder", RequestType = RequestType.Set });
            request.Add(reminder_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// snooze_time is a double sent unchanged. This method does not fix its unit.
        /// </summary>
        public void SnoozeReminder(Guid reminder_id, double snooze_time)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SnoozeReminder", RequestType = RequestType.Set });
            request.Add(reminder_id);
            request.Add(snooze_time);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns a whole Notification cast from slot 0, not a bare Guid.
        /// </summary>
        public Notification GetReminderObjectId(Guid reminder_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReminderObjectId", RequestType = RequestType.Get });
            request.Add(reminder_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Notification;
        }

        /// <summary>
        /// The record array comes first and the current user second, which is the reverse of the
        /// user-first order in ChatSubscribe.
        /// </summary>
        public void MultiSubscribe(Guid[] totalRecords, Guid currentUser)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MultiSubscribe", RequestType = RequestType.Set });
            request.Add(totalRecords);
            request.Add(currentUser);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same shape as MultiSubscribe under a different server method name.
        /// </summary>
        public void MultiUnsubscribe(Guid[] totalRecords, Guid currentUser)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MultiUnsubscribe", RequestType = RequestType.Set });
            request.Add(totalRecords);
            request.Add(currentUser);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// CheckReminderActive and CheckGenerateReminderActive each send one reminder id and parse
        /// slot 0 as a boolean.
        /// </summary>
        public bool CheckReminderActive(Guid reminder_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckReminderActive", RequestType = RequestType.Get });
            request.Add(reminder_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public bool CheckGenerateReminderActive(Guid reminder_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckGenerateReminderActive", RequestType = RequestType.Get });
            request.Add(reminder_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends a contact id and parses the user Guid from slot 0.
        /// </summary>
        public Guid GetUserIdFromContactId(Guid contact_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserIdFromContactId", RequestType = RequestType.Get });
            request.Add(contact_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends the same single contact id and parses a boolean instead.
        /// </summary>
        public bool CheckContactIsUser(Guid contact_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckContactIsUser", RequestType = RequestType.Get });
            request.Add(contact_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Keyed by activity id, while ResetGenerateReminders below is keyed by an object id.
        /// </summary>
        public void ResetReminders(Guid activity_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ResetReminders", RequestType = RequestType.Set });
            request.Add(activity_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void ResetGenerateReminders(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ResetGenerateReminders", RequestType = RequestType.Set });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Parses a boolean from slot 0 for the given user.
        /// </summary>
        public bool CheckForUnreadSystemMessages(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForUnreadSystemMessages", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the user id and the file name, and reads nothing back.
        /// </summary>
        public void UploadChatAvatar(Guid userId, string fileName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadChatAvatar", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(fileName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// A Set call that returns the string in slot 0.
        /// </summary>
        public string DeleteChatAvatar(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteChatAvatar", RequestType = RequestType.Set });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Returns the string in slot 0 for the given user.
        /// </summary>
        public string GetChatAvatar(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChatAvatar", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Casts slot 0 to NotificationSettings, giving null on a type mismatch.
        /// </summary>
        public NotificationSettings GetNotificationSettings(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNotificationSettings", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NotificationSettings;
        }

        /// <summary>
        /// Sends the user id and the flag, and nothing is read back.
        /// </summary>
        public void SetNotifSound(Guid userId, bool notifsound)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetNotifSound", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(notifsound);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// closeTime is a nullable decimal, and a null value is still sent, so the server always
        /// receives two arguments.
        /// </summary>
        public void SetCloseNotificationTime(Guid userId, decimal? closeTime)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetCloseNotificationTime", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(closeTime);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns the name string from slot 0.
        /// </summary>
        public string GetUserNameFromId(Guid User_id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserNameFromId", RequestType = RequestType.Get });
            request.Add(User_id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the status int, one entry id and the status text. UpdateMultipleApprovedStatus
        /// uses the same order with an id array in place of the single id.
        /// </summary>
        public void UpdateApprovedStatus(int approvedStatus, Guid billingEntryId, string approvedString)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateApprovedStatus", RequestType = RequestType.Set });
            request.Add(approvedStatus);
            request.Add(billingEntryId);
            request.Add(approvedString);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void UpdateMultipleApprovedStatus(int approvedStatus, Guid[] billingEntryIds, string approvedString)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateMultipleApprovedStatus", RequestType = RequestType.Set });
            request.Add(approvedStatus);
            request.Add(billingEntryIds);
            request.Add(approvedString);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the entry id and then the description string.
        /// </summary>
        public void UpdateBillingEntryDescription(Guid billingEntryid, String currentDescr)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntryDescription", RequestType = RequestType.Set });
            request.Add(billingEntryid);
            request.Add(currentDescr);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Both values are decimals, hours then total price. Swapping them would compile but send
        /// each in the other's position.
        /// </summary>
        public void UpdateBillingEntryActual(Guid billingEntryid, decimal currentHours, decimal totalPrice)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntryActual", RequestType = RequestType.Set });
            request.Add(billingEntryid);
            request.Add(currentHours);
            request.Add(totalPrice);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends hours, total price and the non-billable flag in that order.
        /// </summary>
        public void UpdateBillingEntryBillable(Guid billingEntryid, decimal currentHours, decimal totalPrice, bool isnonbillable)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntryBillable", RequestType = RequestType.Set });
            request.Add(billingEntryid);
            request.Add(currentHours);
            request.Add(totalPrice);
            request.Add(isnonbillable);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The price takes the second position that hours hold in UpdateBillingEntryBillable. With
        /// the same argument types, only the server method name tells the two calls apart.
        /// </summary>
        public void UpdateBillingEntryRate(Guid billingEntryid, decimal currentPrice, decimal totalPrice, bool isnonbillable)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntryRate", RequestType = RequestType.Set });
            request.Add(billingEntryid);
            request.Add(currentPrice);
            request.Add(totalPrice);
            request.Add(isnonbillable);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the id array as one argument.
        /// </summary>
        public void RemoveEntries(Guid[] billingEntryIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RemoveEntries", RequestType = RequestType.Set });
            request.Add(billingEntryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends one entry Guid, and nothing is read back.
        /// </summary>
        public void SetBillingEntryInactive(Guid entry)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBillingEntryInactive", RequestType = RequestType.Set });
            request.Add(entry);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The dates are strings, so their format comes from the caller. The reply is parsed as a
        /// boolean.
        /// </summary>
        public bool CheckForUnapprovedTime(Guid matter, string startDate, string endDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForUnapprovedTime", RequestType = RequestType.Get });
            request.Add(matter);
            request.Add(startDate);
            request.Add(endDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// feeArrangementId defaults to 0 and the id list to null, and both are always sent. A null
        /// reply array becomes an empty list.
        /// </summary>
        public List<FeeArrangement> GetFeeArrangements(Guid matterId, int feeArrangementId = 0, int[] feeArrangementIdList = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFeeArrangements", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(feeArrangementId);
            request.Add(feeArrangementIdList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            FeeArrangement[] results = response.GetArray<FeeArrangement>(0);
            return results == null ? new List<FeeArrangement>() : results.ToList();
        }

        /// <summary>
        /// Casts slot 0 to FeeArrangement, yielding null on a type mismatch.
        /// </summary>
        public FeeArrangement GetActiveFeeArrangement(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActiveFeeArrangement", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FeeArrangement;
        }

        /// <summary>
        /// errorMsg is a ref parameter. Its incoming value is sent as the second argument and is
        /// then replaced by the string from slot 1, while the integer result comes from slot 0.
        /// </summary>
        public int SaveFeeArrangementDetails(FeeArrangement feeArrangement, ref string errorMsg, bool skipValidation = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveFeeArrangementDetails", RequestType = RequestType.Set });
            request.Add(feeArrangement);
            request.Add(errorMsg);
            request.Add(skipValidation);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errorMsg = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// A Set call that returns the string in slot 0.
        /// </summary>
        public string DeleteFeeArrangement(int arrangementId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteFeeArrangement", RequestType = RequestType.Set });
            request.Add(arrangementId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// rowCount comes from slot 1 and is assigned before the Guid from slot 0 is returned.
        /// </summary>
        public Guid CheckMatterTimeApproved(Guid resultId, BillingSettings settings, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckMatterTimeApproved", RequestType = RequestType.Get });
            request.Add(resultId);
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends the result Guid followed by two adjacent booleans, whose order matters. The reply
        /// is cast to CBChartFindResultsResponse.
        /// </summary>
        public CBChartFindResultsResponse CheckPrebillTimeApproved(Guid result, bool onlyApproved, bool PreBillApproval)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckPrebillTimeApproved", RequestType = RequestType.Get });
            request.Add(result);
            request.Add(onlyApproved);
            request.Add(PreBillApproval);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartFindResultsResponse;
        }

        /// <summary>
        /// Takes no arguments and returns a plain int code parsed from slot 0.
        /// </summary>
        public int GetTimeEntryResponsibleType()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeEntryResponsibleType", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends an int type code and returns the string in slot 0.
        /// </summary>
        public string GetResponsibleTypeName(int type)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetResponsibleTypeName", RequestType = RequestType.Get });
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the billing entry id and parses a Guid from slot 0.
        /// </summary>
        public Guid GetBillingEntryMatterId(Guid billingEntryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingEntryMatterId", RequestType = RequestType.Get });
            request.Add(billingEntryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends the entry id and then the invoice id. Both are Guids, so their order matters, and
        /// the integer result comes from slot 0.
        /// </summary>
        public int ResetBillingEntryInvoiceId(Guid billingEntryId, Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ResetBillingEntryInvoiceId", RequestType = RequestType.Set });
            request.Add(billingEntryId);
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }
    }
}
