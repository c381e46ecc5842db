/*
 * Client-side accounting, check, vendor bill, tax, location and Office 365 calls of the request
 * manager, each a thin wrapper around one remote method. Every method builds a request with
 * GetRequest from a RequestMethod that carries the remote method's name and its Get, Set or Run
 * type. It then appends its arguments with Add in a fixed order, sends the request with Request,
 * and passes the reply to HandleResponse before it reads any result slot. Results are read by
 * position: scalars are parsed from numbered slots with the MesaUtilsBase parsers, objects are
 * cast with as, and arrays are read with GetArray. Each list-returning method turns a missing
 * array into an empty list, while each array-returning method hands back GetArray's result
 * unchanged. Arguments carry no names, only positions, so the Add order must match what the remote
 * method expects.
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
        /// Sends one entry id and returns three flags through out parameters, read from reply slots
        /// 0, 1 and 2 in that order. The slot order is the only thing tying each flag to its
        /// meaning: swapping slots 1 and 2 would silently swap hasPayments and
        /// billHasMultipleEntries, because both are parsed the same way with ParseBoolean.
        /// </summary>
        public void CheckVendorBillExpenseEntryStatus(Guid entryId, out bool onVendorBill, out bool hasPayments, out bool billHasMultipleEntries)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckVendorBillExpenseEntryStatus", RequestType = RequestType.Get });
            request.Add(entryId);
            CBAPIResponse response = Request(request);
            // HandleResponse is called before any slot is read, and every method in this file
            // keeps that order. Reading response[0] ahead of it would parse a reply that has not
            // yet been handled.
            HandleResponse(response);

            onVendorBill = MesaUtilsBase.ParseBoolean(response[0]);
            hasPayments = MesaUtilsBase.ParseBoolean(response[1]);
            billHasMultipleEntries = MesaUtilsBase.ParseBoolean(response[2]);
        }

        /// <summary>
        /// The object id is the only argument. The account comes back as an integer parsed from
        /// slot 0 with ParseInteger, not as an account model.
        /// </summary>
        public int GetDefaultPrepaidAccountForObject(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultPrepaidAccountForObject", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Both parameters are optional, but both are always added. A call with no arguments still
        /// sends a null objectId followed by AccountStatusFilter.All. The model is taken from slot
        /// 0 with an as-cast, so a slot of another type yields null rather than an exception.
        /// </summary>
        public AccountingSettingsModel GetAccountingSettingsModel(Guid? objectId = null, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingSettingsModel", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountingSettingsModel;
        }

        /// <summary>
        /// Sends the whole settings model, then the serverLevelSave flag, which is true unless the
        /// caller passes false. Nothing is read back, so HandleResponse is the only check made on
        /// the reply.
        /// </summary>
        public void SetAccountingSettingsModel(AccountingSettingsModel settings, bool serverLevelSave = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetAccountingSettingsModel", RequestType = RequestType.Set });
            request.Add(settings);
            request.Add(serverLevelSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Three arguments go in this order: code id, option, date. fromDate is forwarded as the
        /// caller's string with no parsing or format check here, and selectedOption is sent as a
        /// bare int. Nothing is returned.
        /// </summary>
        public void UpdateAllocationAccountsByBillingCode(Guid billingCodeId, int selectedOption, string fromDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateAllocationAccountsByBillingCode", RequestType = RequestType.Set });
            request.Add(billingCodeId);
            request.Add(selectedOption);
            request.Add(fromDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// objectId is nullable and is passed to Add whether it holds a value or not. The enum
        /// choosing which stored account to look up follows it, and the account number is parsed
        /// from slot 0.
        /// </summary>
        public int GetStoredAccountSetting(Guid? objectId, DefaultAccountSettings accountToGet)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetStoredAccountSetting", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(accountToGet);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No arguments are added, so the request carries only the method name and type. When
        /// GetArray finds no array in slot 0 and returns null, the ternary returns new
        /// List&lt;Reconciliation&gt;() with Count 0, so callers never receive null here.
        /// </summary>
        public List<Reconciliation> GetReconciliationSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReconciliationSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Reconciliation[] results = response.GetArray<Reconciliation>(0);
            return results == null ? new List<Reconciliation>() : results.ToList();
        }

        /// <summary>
        /// Five arguments in this order: account, filters, result id, start index, page size. No
        /// slicing happens locally; the returned list is exactly the array in slot 0, or an empty
        /// list when there is none.
        /// </summary>
        public List<AccountingTransaction> GetUnreconciledTransactions(int accountId, ReconcileTransactionFilters filters, Guid resultId, int startIndex, int pageSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnreconciledTransactions", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(filters);
            request.Add(resultId);
            request.Add(startIndex);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountingTransaction[] results = response.GetArray<AccountingTransaction>(0);
            return results == null ? new List<AccountingTransaction>() : results.ToList();
        }

        /// <summary>
        /// Takes the same account and filters as GetUnreconciledTransactions, but sends no result
        /// id or paging values. The FilterResult is read from slot 0 with an as-cast, so it is null
        /// when that slot holds anything else.
        /// </summary>
        public FilterResult GetFilteredUnreconciledResults(int accountId, ReconcileTransactionFilters filters)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFilteredUnreconciledResults", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(filters);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FilterResult;
        }

        /// <summary>
        /// minDate and maxDate are strings passed through unparsed. Like the other list methods,
        /// this returns an empty list rather than null when the reply has no array in slot 0.
        /// </summary>
        public List<Reconciliation> GetReconciliationHistory(int accountId, string minDate, string maxDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReconciliationHistory", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(minDate);
            request.Add(maxDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Reconciliation[] results = response.GetArray<Reconciliation>(0);
            return results == null ? new List<Reconciliation>() : results.ToList();
        }

        /// <summary>
        /// This is the only Run-type request in this file. It sends the reconciliation and then the
        /// results id, and it returns the Guid parsed from slot 0 with ParseGuid, not the saved
        /// reconciliation itself.
        /// </summary>
        public Guid SaveReconciliationNoWait(Reconciliation reconciliationToSave, Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_SaveReconciliationNoWait", RequestType = RequestType.Run });
            request.Add(reconciliationToSave);
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends the reconciliation id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteReconciliation(int reconciliationId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteReconciliation", RequestType = RequestType.Set });
            request.Add(reconciliationId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Reads a single report object from slot 0 with an as-cast.
        /// </summary>
        public ReconciliationReport GetReconciliationReport(int reconciliationId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReconciliationReport", RequestType = RequestType.Get });
            request.Add(reconciliationId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ReconciliationReport;
        }

        /// <summary>
        /// statementDate is a string forwarded as given after the account id. The balance is parsed
        /// from slot 0 with ParseDecimal.
        /// </summary>
        public decimal GetClientLedgerBalance(int accountId, string statementDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientLedgerBalance", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(statementDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Sends one transaction object id and parses the flag in slot 0 with ParseBoolean.
        /// </summary>
        public bool IsTransactionReconciled(Guid transactionObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsTransactionReconciled", RequestType = RequestType.Get });
            request.Add(transactionObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends one account id and parses the inactive flag in slot 0.
        /// </summary>
        public bool IsAccountInactive(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsAccountInactive", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Six arguments are added in declaration order. All but the category have defaults, and
        /// the defaults are still sent. For example, GetAccountingAccounts(cat) sends cat, true,
        /// false, false, false, All.
        /// </summary>
        public List<AccountModel> GetAccountingAccounts(AccountCategories accountCategory, bool filterChildren = true, bool orderByType = false, bool getOnlineOnly = false, bool isChartOfAccounts = false, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingAccounts", RequestType = RequestType.Get });
            request.Add(accountCategory);
            request.Add(filterChildren);
            request.Add(orderByType);
            request.Add(getOnlineOnly);
            request.Add(isChartOfAccounts);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountModel[] results = response.GetArray<AccountModel>(0);
            return results == null ? new List<AccountModel>() : results.ToList();
        }

        /// <summary>
        /// This uses its own flag set, and the order differs from GetAccountingAccounts. Here
        /// orderByType is second and is followed by getSegmentValues and limitExpenseAccounts, so
        /// an argument list cannot be carried over between the two methods by position.
        /// </summary>
        public List<AccountModelLite> GetAccountingAccountsLite(AccountCategories accountCategory, bool orderByType = false, bool getSegmentValues = false, bool limitExpenseAccounts = false, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingAccountsLite", RequestType = RequestType.Get });
            request.Add(accountCategory);
            request.Add(orderByType);
            request.Add(getSegmentValues);
            request.Add(limitExpenseAccounts);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountModelLite[] results = response.GetArray<AccountModelLite>(0);
            return results == null ? new List<AccountModelLite>() : results.ToList();
        }

        /// <summary>
        /// The single account id is the only argument, and the check information is cast from slot
        /// 0.
        /// </summary>
        public CheckInformation GetCheckInformation(int accountid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCheckInformation", RequestType = RequestType.Get });
            request.Add(accountid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CheckInformation;
        }

        /// <summary>
        /// This overload sends a category and a status filter and turns the pairs array in slot 0
        /// into a list, empty when absent.
        /// </summary>
        public List<CBKeyValuePair> GetAccountsAsCBKeyValuePairs(AccountCategories accountCategory, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountsAsCBKeyValuePairs", RequestType = RequestType.Get });
            request.Add(accountCategory);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            CBKeyValuePair[] results = response.GetArray<CBKeyValuePair>(0);
            return results == null ? new List<CBKeyValuePair>() : results.ToList();
        }

        /// <summary>
        /// Sends the same remote method name as the overload above, but the request holds a single
        /// int[] in place of the category and filter. The two calls differ only in what is added.
        /// The reply is handled the same way.
        /// </summary>
        public List<CBKeyValuePair> GetAccountsAsCBKeyValuePairs(int[] accountIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountsAsCBKeyValuePairs", RequestType = RequestType.Get });
            request.Add(accountIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            CBKeyValuePair[] results = response.GetArray<CBKeyValuePair>(0);
            return results == null ? new List<CBKeyValuePair>() : results.ToList();
        }

        /// <summary>
        /// Sends the type id, then the status filter, which defaults to All. Returns the lite
        /// models from slot 0, or an empty list when there are none.
        /// </summary>
        public List<AccountModelLite> GetAccountingAccountsByType(int accountTypeId, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingAccountsByType", RequestType = RequestType.Get });
            request.Add(accountTypeId);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountModelLite[] results = response.GetArray<AccountModelLite>(0);
            return results == null ? new List<AccountModelLite>() : results.ToList();
        }

        /// <summary>
        /// Sends the account id and status filter, and returns the candidate parent accounts the
        /// server lists in slot 0. No local filtering is applied.
        /// </summary>
        public List<AccountModelLite> GetPossibleParentAccountsForAccount(int accountId, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPossibleParentAccountsForAccount", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(accountStatusFilter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountModelLite[] results = response.GetArray<AccountModelLite>(0);
            return results == null ? new List<AccountModelLite>() : results.ToList();
        }

        /// <summary>
        /// Has no arguments and returns every type in the slot 0 array, or an empty list when there
        /// are none.
        /// </summary>
        public List<AccountTypeModel> GetAccountingAccountTypes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingAccountTypes", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountTypeModel[] results = response.GetArray<AccountTypeModel>(0);
            return results == null ? new List<AccountTypeModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the type id and returns that type's subtypes from slot 0, or an empty list when
        /// there are none.
        /// </summary>
        public List<AccountSubtypeModel> GetAccountingAccountSubtypes(int accountTypeId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingAccountSubtypes", RequestType = RequestType.Get });
            request.Add(accountTypeId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountSubtypeModel[] results = response.GetArray<AccountSubtypeModel>(0);
            return results == null ? new List<AccountSubtypeModel>() : results.ToList();
        }

        /// <summary>
        /// The name is read from slot 0 with ParseString, passing false as its second argument, as
        /// every string result in this file does.
        /// </summary>
        public string GetAccountName(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountName", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// This has the same shape as GetAccountName, but calls the description method.
        /// </summary>
        public string GetAccountDescription(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountDescription", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the account id and returns an integer parsed from slot 0.
        /// </summary>
        public int GetAccountDayOnFirstPull(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountDayOnFirstPull", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends no arguments. The period's start date comes from slot 0 and its end date from slot
        /// 1, both parsed with ParseDate.
        /// </summary>
        public void GetCurrentAccountingPeriod(out DateTime startDate, out DateTime endDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCurrentAccountingPeriod", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            startDate = MesaUtilsBase.ParseDate(response[0]);
            endDate = MesaUtilsBase.ParseDate(response[1]);
        }

        /// <summary>
        /// Sends two date strings, then fills three out values: period start from slot 0, period
        /// end from slot 1, and the period count from slot 2 as an integer.
        /// </summary>
        public void GetCurrentAccountingPeriodByDates(string startDate, string endDate, out DateTime periodStartDate, out DateTime periodEndDate, out int numberOfPeriods)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCurrentAccountingPeriodByDates", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            periodStartDate = MesaUtilsBase.ParseDate(response[0]);
            periodEndDate = MesaUtilsBase.ParseDate(response[1]);
            numberOfPeriods = MesaUtilsBase.ParseInteger(response[2]);
        }

        /// <summary>
        /// The order is account, then proposed parent. Swapping the two ids sends the reverse
        /// question, and nothing here would catch the swap.
        /// </summary>
        public bool GetAccountHasCircularParentage(int accountId, int parentAccountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountHasCircularParentage", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(parentAccountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Returns the string in slot 0 as parsed by ParseString. This method does not interpret
        /// it.
        /// </summary>
        public string ValidateInactiveAccount(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateInactiveAccount", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends one account id and returns the flag in slot 0.
        /// </summary>
        public bool GetAccountHasChildren(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountHasChildren", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// This has the same shape as GetAccountHasChildren, but calls the active-children method.
        /// </summary>
        public bool GetAccountHasActiveChildren(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountHasActiveChildren", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends one account id and parses the flag in slot 0 with ParseBoolean.
        /// </summary>
        public bool GetAccountHasInactiveParents(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountHasInactiveParents", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the id array as one argument and returns GetArray's result directly, without the
        /// null-to-empty step the list methods use. Callers get whatever GetArray yields when slot
        /// 0 has no array.
        /// </summary>
        public CBKeyValuePair[] GetAccountBalances(int[] accountIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountBalances", RequestType = RequestType.Get });
            request.Add(accountIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Sends no arguments and returns the flag parsed from slot 0.
        /// </summary>
        public bool GetAccountingEnabled()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingEnabled", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the account id and returns the linked Plaid account as an integer parsed from slot
        /// 0.
        /// </summary>
        public int GetAccountPlaidAccount(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountPlaidAccount", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends no arguments and returns the count parsed from slot 0.
        /// </summary>
        public int GetNumberOfAccountsConnectedToPlaid()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNumberOfAccountsConnectedToPlaid", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The account's type is cast from slot 0 and is null when the slot holds another type.
        /// </summary>
        public AccountTypeModel GetAccountType(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountType", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountTypeModel;
        }

        /// <summary>
        /// The balance is parsed from slot 0 with ParseDecimal.
        /// </summary>
        public decimal GetAccountBalance(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountBalance", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// The check number is returned as a string from slot 0, not as a number, so any non-digit
        /// characters the server sends are kept.
        /// </summary>
        public string GetNextCheckNumberForAccount(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNextCheckNumberForAccount", RequestType = RequestType.Get });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends three arguments. isCashBasis is nullable and defaults to null, and it is added as
        /// given after the segment-values flag.
        /// </summary>
        public AccountModel GetAccountFullDetails(int accountId, bool getSegmentValues = false, bool? isCashBasis = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountFullDetails", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(getSegmentValues);
            request.Add(isCashBasis);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountModel;
        }

        /// <summary>
        /// Returns the AccountModel from slot 0, not the instance that was passed in. Callers who
        /// keep using their argument keep their own object, not the server's reply.
        /// </summary>
        public AccountModel UpdateAccountingAccount(AccountModel account)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateAccountingAccount", RequestType = RequestType.Set });
            request.Add(account);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountModel;
        }

        /// <summary>
        /// Sends the account id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteAccountingAccount(int accountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteAccountingAccount", RequestType = RequestType.Set });
            request.Add(accountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the account id, then the multiLine flag (default true), then the financial
        /// institution flag (default false). The address is read from slot 0 as a string.
        /// </summary>
        public string GetWithdrawBankAddress(int withdrawAcctId, bool multiLine = true, bool showFinancialInstitution = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWithdrawBankAddress", RequestType = RequestType.Get });
            request.Add(withdrawAcctId);
            request.Add(multiLine);
            request.Add(showFinancialInstitution);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the entry id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteJournalEntry(int journalEntryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteJournalEntry", RequestType = RequestType.Set });
            request.Add(journalEntryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Like UpdateAccountingAccount, this returns the JournalEntry cast from slot 0, not the
        /// object that was sent.
        /// </summary>
        public JournalEntry UpdateJournalEntry(JournalEntry journalEntry)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateJournalEntry", RequestType = RequestType.Set });
            request.Add(journalEntry);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as JournalEntry;
        }

        /// <summary>
        /// Sends the line item's Guid, then the deposit id string. Nothing is read back.
        /// </summary>
        public void SetJournalEntryLineItemDepositId(Guid entryAccountGuid, string depositId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetJournalEntryLineItemDepositId", RequestType = RequestType.Set });
            request.Add(entryAccountGuid);
            request.Add(depositId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends three arguments. The defaults send JournalEntryTypes.Both with null start and end
        /// dates, and the count is parsed from slot 0.
        /// </summary>
        public int GetJournalEntriesCount(JournalEntryTypes typeToGet = JournalEntryTypes.Both, DateTime? startDate = null, DateTime? endDate = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetJournalEntriesCount", RequestType = RequestType.Get });
            request.Add(typeToGet);
            request.Add(startDate);
            request.Add(endDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Ten arguments are added in declaration order. With every default, the request carries
        /// Both, null, 0, -1, null, null, true, null, null and "". The -1 for take and the empty
        /// search text get no local meaning; they are forwarded as-is.
        /// </summary>
        public List<JournalEntry> GetJournalEntries(JournalEntryTypes typeToGet = JournalEntryTypes.Both, List<Guid> entryGuids = null, int start = 0, int take = -1, DateTime? startDate = null, DateTime? endDate = null, bool getLineItems = true, string sortColumn = null, string sortDirection = null, string searchText = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetJournalEntries", RequestType = RequestType.Get });
            request.Add(typeToGet);
            request.Add(entryGuids);
            request.Add(start);
            request.Add(take);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(getLineItems);
            request.Add(sortColumn);
            request.Add(sortDirection);
            request.Add(searchText);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            JournalEntry[] results = response.GetArray<JournalEntry>(0);
            return results == null ? new List<JournalEntry>() : results.ToList();
        }

        /// <summary>
        /// Sends one entry id and casts the entry from slot 0.
        /// </summary>
        public JournalEntry GetJournalEntry(int entryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetJournalEntry", RequestType = RequestType.Get });
            request.Add(entryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as JournalEntry;
        }

        /// <summary>
        /// Sends no arguments and returns the date parsed from slot 0 with ParseDate.
        /// </summary>
        public DateTime GetOpeningBalanceJournalEntryDate()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetOpeningBalanceJournalEntryDate", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDate(response[0]);
        }

        /// <summary>
        /// Sends the report key, the settings id (default -1) and the default-setting flag. Returns
        /// the settings array from slot 0 as a list, empty when absent.
        /// </summary>
        public List<AccountingReportsFilterSettings> GetAccountingReportFilters(string reportActionKey, int settingsId = -1, bool getDefaultSetting = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingReportFilters", RequestType = RequestType.Get });
            request.Add(reportActionKey);
            request.Add(settingsId);
            request.Add(getDefaultSetting);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountingReportsFilterSettings[] results = response.GetArray<AccountingReportsFilterSettings>(0);
            return results == null ? new List<AccountingReportsFilterSettings>() : results.ToList();
        }

        /// <summary>
        /// Sends only the report key and returns the same settings type as
        /// GetAccountingReportFilters.
        /// </summary>
        public List<AccountingReportsFilterSettings> GetAccountingReportFilterSettingNames(string reportActionKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingReportFilterSettingNames", RequestType = RequestType.Get });
            request.Add(reportActionKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            AccountingReportsFilterSettings[] results = response.GetArray<AccountingReportsFilterSettings>(0);
            return results == null ? new List<AccountingReportsFilterSettings>() : results.ToList();
        }

        /// <summary>
        /// Thirteen arguments are added in declaration order. The string and int defaults ("Account
        /// Name", 1, "year", "This Year") are literal values sent to the server, so changing a
        /// default here changes the request of every caller that omits that argument.
        /// </summary>
        public ProfitLossReport GetAccountingPLReport(DateTime? startDate = null, DateTime? endDate = null, string filteredAccountIds = "", string filteredCategories = "", PLComparePeriods pLComparePeriods = PLComparePeriods.NoComparison, int accountSegValueId = 0, bool isCashBasis = true, string sortBy = "Account Name", int sortDirection = 1, bool isAdvanced = false, int advancedRange = 0, string endAdjust = "year", string dateRangeStr = "This Year")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingPLReport", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filteredAccountIds);
            request.Add(filteredCategories);
            request.Add(pLComparePeriods);
            request.Add(accountSegValueId);
            request.Add(isCashBasis);
            request.Add(sortBy);
            request.Add(sortDirection);
            request.Add(isAdvanced);
            request.Add(advancedRange);
            request.Add(endAdjust);
            request.Add(dateRangeStr);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ProfitLossReport;
        }

        /// <summary>
        /// Sends three arguments: start date, end date and the account id string. Both dates
        /// default to null and are added either way.
        /// </summary>
        public StatementIncomeReport GetAccountingSIReport(DateTime? startDate = null, DateTime? endDate = null, string filteredAccountIds = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingSIReport", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filteredAccountIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as StatementIncomeReport;
        }

        /// <summary>
        /// endDate is a string here, unlike the nullable DateTime used by the other reports, and it
        /// is forwarded unparsed. It is followed by the zero-balance flag, the account id string
        /// and the cash basis flag.
        /// </summary>
        public TrialBalanceReport GetAccountingTrialBalanceReport(string endDate, bool showZeroBal = true, string filteredAccountIds = "", bool isCashBasis = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingTrialBalanceReport", RequestType = RequestType.Get });
            request.Add(endDate);
            request.Add(showZeroBal);
            request.Add(filteredAccountIds);
            request.Add(isCashBasis);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TrialBalanceReport;
        }

        /// <summary>
        /// Sends five arguments in order: budget id, interval, prefill, prefill start and prefill
        /// end. The two nullable dates are added even when null.
        /// </summary>
        public GLBudget GetAccountingGLBudget(int budgetId, Interval interval, int preFill, DateTime? preFillStart = null, DateTime? preFillEnd = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingGLBudget", RequestType = RequestType.Get });
            request.Add(budgetId);
            request.Add(interval);
            request.Add(preFill);
            request.Add(preFillStart);
            request.Add(preFillEnd);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as GLBudget;
        }

        /// <summary>
        /// Returns a GLBudget, the same type as GetAccountingGLBudget, but built by a different
        /// remote method. It sends the budget id, interval, dates, segment and cash basis flag.
        /// </summary>
        public GLBudget GetAccountingGLActualVsBudgetReport(int budgetId, Interval interval, DateTime? startDate = null, DateTime? endDate = null, int accountSegment = 0, bool isCashBasis = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingGLActualVsBudgetReport", RequestType = RequestType.Get });
            request.Add(budgetId);
            request.Add(interval);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(accountSegment);
            request.Add(isCashBasis);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as GLBudget;
        }

        /// <summary>
        /// The default budget id of -1 is sent like any other value. Returns the header array from
        /// slot 0 as a list, empty when absent.
        /// </summary>
        public List<GLBudgetHeader> GetAccountingGLBudgetHeader(int budgetId = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingGLBudgetHeader", RequestType = RequestType.Get });
            request.Add(budgetId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            GLBudgetHeader[] results = response.GetArray<GLBudgetHeader>(0);
            return results == null ? new List<GLBudgetHeader>() : results.ToList();
        }

        /// <summary>
        /// The header and its details list go in one request, header first. Nothing is read back.
        /// </summary>
        public void SaveGLBudget(GLBudgetHeader budgetHeader, List<GLBudgetDetails> budgetDetails)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveGLBudget", RequestType = RequestType.Set });
            request.Add(budgetHeader);
            request.Add(budgetDetails);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the budget id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteGLBudget(int budgetId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteGLBudget", RequestType = RequestType.Set });
            request.Add(budgetId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// endDate is a nullable DateTime with no default, so callers must pass it, even if they
        /// pass null. The sort direction defaults to Ascending.
        /// </summary>
        public BalanceSheetReport GetAccountingBalanceSheet(DateTime? endDate, string filteredAccountIds = "", bool isCashBasis = true, string sortBy = "", ReportSortDirection sortDirection = ReportSortDirection.Ascending)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingBalanceSheet", RequestType = RequestType.Get });
            request.Add(endDate);
            request.Add(filteredAccountIds);
            request.Add(isCashBasis);
            request.Add(sortBy);
            request.Add(sortDirection);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BalanceSheetReport;
        }

        /// <summary>
        /// Seven arguments: the two dates and the zero-balance flag are required, and the last four
        /// have defaults that are still sent.
        /// </summary>
        public GeneralLedgerReport GetAccountingGeneralLedger(DateTime? startDate, DateTime? endDate, bool showZeroBalance, string filteredAccountIds = "", bool isCashBasis = true, string sortBy = "", ReportSortDirection sortDirection = ReportSortDirection.Ascending)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingGeneralLedger", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            request.Add(showZeroBalance);
            request.Add(filteredAccountIds);
            request.Add(isCashBasis);
            request.Add(sortBy);
            request.Add(sortDirection);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as GeneralLedgerReport;
        }

        /// <summary>
        /// Eight arguments in order: account, start, take, the two dates, search term, cash basis
        /// flag and category ids. Paging values go to the server unchanged.
        /// </summary>
        public List<RegisterModel> GetAccountRegister(int accountId, int start, int take, DateTime? startDate = null, DateTime? endDate = null, string searchTerm = null, bool? isCashBasis = null, string categoryIds = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountRegister", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(start);
            request.Add(take);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(searchTerm);
            request.Add(isCashBasis);
            request.Add(categoryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            RegisterModel[] results = response.GetArray<RegisterModel>(0);
            return results == null ? new List<RegisterModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the filter object and casts the summary from slot 0.
        /// </summary>
        public APReportSummary GetAPReport(APReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAPReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as APReportSummary;
        }

        /// <summary>
        /// Sends the same filter type as GetAPReport but calls the detail method and casts a
        /// different type from slot 0.
        /// </summary>
        public APReportDetail GetAPReportDetail(APReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAPReportDetail", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as APReportDetail;
        }

        /// <summary>
        /// Sends one filter and casts the home model from slot 0.
        /// </summary>
        public AccountingHomeModel GetAccountingHomeData(AccountingHomeFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingHomeData", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountingHomeModel;
        }

        /// <summary>
        /// All three arguments are nullable and are added as given. The client tile data is cast
        /// from slot 0.
        /// </summary>
        public ClientTileData GetAccountingHomeClientData(bool? overdueOnly, DateTime? todaysDate, bool? includePrebills)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingHomeClientData", RequestType = RequestType.Get });
            request.Add(overdueOnly);
            request.Add(todaysDate);
            request.Add(includePrebills);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ClientTileData;
        }

        /// <summary>
        /// Sends no arguments. The vendor tile data is cast from slot 0.
        /// </summary>
        public VendorTileData GetAccountingHomeVendorData()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingHomeVendorData", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorTileData;
        }

        /// <summary>
        /// Sends no arguments. The trust tile data is cast from slot 0.
        /// </summary>
        public TrustTileData GetAccountingHomeTrustData()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAccountingHomeTrustData", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TrustTileData;
        }

        /// <summary>
        /// Sends byClient, then maxResults, which defaults to 5. Returns the raw array from
        /// GetArray without a null check.
        /// </summary>
        public AccountsReceivableResult[] GetTopAccountsReceivable(bool? byClient, int maxResults = 5)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTopAccountsReceivable", RequestType = RequestType.Get });
            request.Add(byClient);
            request.Add(maxResults);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<AccountsReceivableResult>(0);
        }

        /// <summary>
        /// Sends only maxResults, which defaults to 5, and returns the raw array.
        /// </summary>
        public AccountsPayableResult[] GetTopAccountsPayable(int maxResults = 5)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTopAccountsPayable", RequestType = RequestType.Get });
            request.Add(maxResults);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<AccountsPayableResult>(0);
        }

        /// <summary>
        /// Sends the filter and returns the raw array from slot 0.
        /// </summary>
        public NetIncomeResult[] GetNetIncomeByDate(NetIncomeFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNetIncomeByDate", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<NetIncomeResult>(0);
        }

        /// <summary>
        /// Both dates are non-nullable DateTime values, so a date is always sent. Returns the raw
        /// array.
        /// </summary>
        public ExpensesResult[] GetExpensesByAccount(DateTime minDate, DateTime maxDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetExpensesByAccount", RequestType = RequestType.Get });
            request.Add(minDate);
            request.Add(maxDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ExpensesResult>(0);
        }

        /// <summary>
        /// Sends the setting id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteAccountingFilterSetting(int settingId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteAccountingFilterSetting", RequestType = RequestType.Set });
            request.Add(settingId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the template Guid as a Set request and reads nothing back.
        /// </summary>
        public void DeleteTemplate(Guid templateid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteTemplate", RequestType = RequestType.Set });
            request.Add(templateid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The ids come back as an int array in slot 0 and are turned into a list, which is empty
        /// when no array is present.
        /// </summary>
        public List<int> SaveAccountingFilterReportSettings(AccountingReportFilterSettingsList settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveAccountingFilterReportSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            int[] results = response.GetArray<int>(0);
            return results == null ? new List<int>() : results.ToList();
        }

        /// <summary>
        /// Sends the settings id, then the report key. Nothing is read back.
        /// </summary>
        public void SetAccountReportFilterSettingDefault(int settingsId, string reportActionKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetAccountReportFilterSettingDefault", RequestType = RequestType.Set });
            request.Add(settingsId);
            request.Add(reportActionKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Six arguments in order: printed-only flag, date filter, object type, account, object ids
        /// and voided flag. The nullable and list arguments are added even when null. Returns the
        /// raw array.
        /// </summary>
        public CheckObjectModel[] GetCheckObjects(bool onlyGetToBePrinted = true, string dateFilter = null, int? objectType = null, int? accountId = null, List<Guid> objectIds = null, bool includeVoided = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCheckObjects", RequestType = RequestType.Get });
            request.Add(onlyGetToBePrinted);
            request.Add(dateFilter);
            request.Add(objectType);
            request.Add(accountId);
            request.Add(objectIds);
            request.Add(includeVoided);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CheckObjectModel>(0);
        }

        /// <summary>
        /// Sends the check id and the voided flag, and casts a single check from slot 0.
        /// </summary>
        public CheckObjectModel GetCheckObject(Guid checkId, bool includeVoided = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCheckObject", RequestType = RequestType.Get });
            request.Add(checkId);
            request.Add(includeVoided);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CheckObjectModel;
        }

        /// <summary>
        /// Uses the fully qualified LineItemModel both in GetArray and in the returned list, so
        /// both name the same type.
        /// </summary>
        public List<MesaUtilities.InvoiceModels.LineItemModel> GetCheckLineItems(Guid checkId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCheckLineItems", RequestType = RequestType.Get });
            request.Add(checkId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            MesaUtilities.InvoiceModels.LineItemModel[] results = response.GetArray<MesaUtilities.InvoiceModels.LineItemModel>(0);
            return results == null ? new List<MesaUtilities.InvoiceModels.LineItemModel>() : results.ToList();
        }

        /// <summary>
        /// This has the same shape as GetCheckLineItems, but calls the base line items method.
        /// </summary>
        public List<MesaUtilities.InvoiceModels.LineItemModel> GetCheckBaseLineItems(Guid checkId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCheckBaseLineItems", RequestType = RequestType.Get });
            request.Add(checkId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            MesaUtilities.InvoiceModels.LineItemModel[] results = response.GetArray<MesaUtilities.InvoiceModels.LineItemModel>(0);
            return results == null ? new List<MesaUtilities.InvoiceModels.LineItemModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the account id, then the check number string, and returns the flag parsed from
        /// slot 0.
        /// </summary>
        public bool DoesCheckNumberExist(int accountId, string checkNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_DoesCheckNumberExist", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(checkNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the check Guid and a nullable linked object id. Returns the bills from slot 0 as a
        /// list, empty when absent.
        /// </summary>
        public List<VendorBillForCheck> GetBillsOnCheck(Guid checkGuid, Guid? linkedObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillsOnCheck", RequestType = RequestType.Get });
            request.Add(checkGuid);
            request.Add(linkedObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            VendorBillForCheck[] results = response.GetArray<VendorBillForCheck>(0);
            return results == null ? new List<VendorBillForCheck>() : results.ToList();
        }

        /// <summary>
        /// Takes the same two arguments as GetBillsOnCheck, but reads a Refund array from slot 0.
        /// </summary>
        public List<Refund> GetRefundsLinkedToCheck(Guid checkGuid, Guid? linkedObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRefundsLinkedToCheck", RequestType = RequestType.Get });
            request.Add(checkGuid);
            request.Add(linkedObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Refund[] results = response.GetArray<Refund>(0);
            return results == null ? new List<Refund>() : results.ToList();
        }

        /// <summary>
        /// Sends the check Guid and the new number as a string. Nothing is read back.
        /// </summary>
        public void UpdateCheckNumber(Guid checkGuid, string nextCheckNum)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateCheckNumber", RequestType = RequestType.Set });
            request.Add(checkGuid);
            request.Add(nextCheckNum);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Six arguments in order: deposit id, the two date strings, payment type, source account
        /// and subtype. The subtype defaults to "", and the dates are sent unparsed.
        /// </summary>
        public PaymentsForDeposit GetPaymentsForDeposit(Guid depositId, string startDate, string endDate, string paymentType, int fromAccount, string paymentSubType = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentsForDeposit", RequestType = RequestType.Get });
            request.Add(depositId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(paymentType);
            request.Add(fromAccount);
            request.Add(paymentSubType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentsForDeposit;
        }

        /// <summary>
        /// Every argument after the transfer id is a string that defaults to "", and the empty
        /// strings are still sent.
        /// </summary>
        public TransactionsForTrustBankTransfer GetTransactionsForTrustBankTransfer(Guid transferId, string startDate = "", string endDate = "", string typeToGet = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTransactionsForTrustBankTransfer", RequestType = RequestType.Get });
            request.Add(transferId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(typeToGet);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TransactionsForTrustBankTransfer;
        }

        /// <summary>
        /// Nine arguments. The two GridColumn arrays and the start and take paging values follow
        /// the dates and the vendor and matter filters in that order.
        /// </summary>
        public VendorBillModel GetVendorBillLineItems(Guid clickedInvoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillLineItems", RequestType = RequestType.Get });
            request.Add(clickedInvoiceId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filterVendor);
            request.Add(filterMatter);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillModel;
        }

        /// <summary>
        /// Has the same argument layout and result type as GetVendorBillLineItems, except that the
        /// first id is nullable. It calls the unbilled method instead.
        /// </summary>
        public VendorBillModel GetUnbilledVendorLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnbilledVendorLineItems", RequestType = RequestType.Get });
            request.Add(invoiceId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filterVendor);
            request.Add(filterMatter);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillModel;
        }

        /// <summary>
        /// Sends the lookup id and the credit flag, and casts the new payment from slot 0.
        /// </summary>
        public VendorBillPayment GetNewVendorBillPayment(Guid lookupObjectId, bool isCredit)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNewVendorBillPayment", RequestType = RequestType.Get });
            request.Add(lookupObjectId);
            request.Add(isCredit);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillPayment;
        }

        /// <summary>
        /// Sends a nullable payment id and casts the payment from slot 0.
        /// </summary>
        public VendorBillPayment GetVendorBillPayment(Guid? paymentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillPayment", RequestType = RequestType.Get });
            request.Add(paymentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillPayment;
        }

        /// <summary>
        /// Returns the same VendorBillPayment type as the payment getters, but calls the credit
        /// method with a nullable credit id.
        /// </summary>
        public VendorBillPayment GetVendorBillCredit(Guid? creditId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillCredit", RequestType = RequestType.Get });
            request.Add(creditId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillPayment;
        }

        /// <summary>
        /// Sends the bill id and returns the history rows from slot 0, or an empty list when none
        /// are present.
        /// </summary>
        public List<PaymentHistoryByVendorBill> GetPaymentHistoryByVendorBill(Guid vendorBillId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentHistoryByVendorBill", RequestType = RequestType.Get });
            request.Add(vendorBillId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentHistoryByVendorBill[] results = response.GetArray<PaymentHistoryByVendorBill>(0);
            return results == null ? new List<PaymentHistoryByVendorBill>() : results.ToList();
        }

        /// <summary>
        /// Sends the bill id and casts the result from slot 0.
        /// </summary>
        public PaymentVendorBill GetPaymentVendorBill(Guid billId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentVendorBill", RequestType = RequestType.Get });
            request.Add(billId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentVendorBill;
        }

        /// <summary>
        /// Sends four arguments: bill id, two column arrays and the groupPayments flag. The model
        /// is cast from slot 0.
        /// </summary>
        public VendorBillModel GetVendorBillModelDetails(Guid clickedVendorBillId, GridColumn[] additionalFields, GridColumn[] moreFieldIds, bool groupPayments)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillModelDetails", RequestType = RequestType.Get });
            request.Add(clickedVendorBillId);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(groupPayments);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillModel;
        }

        /// <summary>
        /// Rows are in slot 0 and the total count is in slot 1.
        /// </summary>
        public List<MemorizedModel> GetMemorizedVBForMemorizedCenter(DataTableRequestModel requestModel, out int totalRows)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMemorizedVBForMemorizedCenter", RequestType = RequestType.Get });
            request.Add(requestModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // totalRows is assigned before the list is built, so it is set from slot 1 even when
            // slot 0 has no array and the list comes back empty.
            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            MemorizedModel[] results = response.GetArray<MemorizedModel>(0);
            return results == null ? new List<MemorizedModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the filter, then the paging request model. totalRows comes from slot 1 and the
        /// vendors from slot 0.
        /// </summary>
        public List<VendorViewModel> GetVendorsForAPCenter(APCenterFilter filter, DataTableRequestModel requestModel, out int totalRows)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorsForAPCenter", RequestType = RequestType.Get });
            request.Add(filter);
            request.Add(requestModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            VendorViewModel[] results = response.GetArray<VendorViewModel>(0);
            return results == null ? new List<VendorViewModel>() : results.ToList();
        }

        /// <summary>
        /// Sends no arguments and returns the slot 0 array as a list, empty when absent.
        /// </summary>
        public List<APCenterAtAGlanceModel> GetAPCenterAtAGlance()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAPCenterAtAGlance", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            APCenterAtAGlanceModel[] results = response.GetArray<APCenterAtAGlanceModel>(0);
            return results == null ? new List<APCenterAtAGlanceModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the distribution id and casts one distribution from slot 0.
        /// </summary>
        public VendorBillPaymentDistribution GetVendorBillPaymentDistribution(Guid distributionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillPaymentDistribution", RequestType = RequestType.Get });
            request.Add(distributionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillPaymentDistribution;
        }

        /// <summary>
        /// Sends the same single id as GetVendorBillPaymentDistribution, but returns the list of
        /// connected distributions from slot 0.
        /// </summary>
        public List<VendorBillPaymentDistribution> GetConnectedVendorBillPaymentDistributions(Guid distributionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetConnectedVendorBillPaymentDistributions", RequestType = RequestType.Get });
            request.Add(distributionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            VendorBillPaymentDistribution[] results = response.GetArray<VendorBillPaymentDistribution>(0);
            return results == null ? new List<VendorBillPaymentDistribution>() : results.ToList();
        }

        /// <summary>
        /// Sends the bill Guid as a Set request and reads nothing back.
        /// </summary>
        public void CreateNegativeVendorBillDistributions(Guid vendorBillGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateNegativeVendorBillDistributions", RequestType = RequestType.Set });
            request.Add(vendorBillGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the list, then recalcPayments, which defaults to true. Nothing is read back.
        /// </summary>
        public void SaveVendorBillPaymentsUnallocated(List<VendorBillPaymentUnallocated> unallocateds, bool recalcPayments = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveVendorBillPaymentsUnallocated", RequestType = RequestType.Set });
            request.Add(unallocateds);
            request.Add(recalcPayments);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the unallocated entry id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteVendorBillPaymentUnallocated(int unallocatedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteVendorBillPaymentUnallocated", RequestType = RequestType.Set });
            request.Add(unallocatedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the id list and the field id string, which defaults to null and is added anyway.
        /// Nothing is read back.
        /// </summary>
        public void EnsureVendorBillPaymentCreditsInBalance(List<Guid> pcObjectIds, string billableFieldIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_EnsureVendorBillPaymentCreditsInBalance", RequestType = RequestType.Set });
            request.Add(pcObjectIds);
            request.Add(billableFieldIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Both ids are nullable and both are added. Returns the raw array from slot 0 without a
        /// null check.
        /// </summary>
        public VendorBillPaymentUnallocated[] GetVendorBillPaymentsUnallocated(Guid? paymentId, Guid? vendorId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillPaymentsUnallocated", RequestType = RequestType.Get });
            request.Add(paymentId);
            request.Add(vendorId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<VendorBillPaymentUnallocated>(0);
        }

        /// <summary>
        /// Sends no arguments and returns the raw array from slot 0.
        /// </summary>
        public BillingCodeMissingAccountModel[] GetBillingCodesMissingAccounts()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingCodesMissingAccounts", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BillingCodeMissingAccountModel>(0);
        }

        /// <summary>
        /// totalRows is the first parameter so that the optional ones can follow it. The five
        /// filters go out in order, with each -1 default and the null requestModel still sent. The
        /// count comes from slot 1 and the products from slot 0.
        /// </summary>
        public List<ProductModel> GetBillingProducts(out int totalRows, int productType = -1, int expenseType = -1, int category = -1, bool getIsInUse = false, DataTableRequestModel requestModel = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingProducts", RequestType = RequestType.Get });
            request.Add(productType);
            request.Add(expenseType);
            request.Add(category);
            request.Add(getIsInUse);
            request.Add(requestModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            ProductModel[] results = response.GetArray<ProductModel>(0);
            return results == null ? new List<ProductModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the product id and casts one product from slot 0.
        /// </summary>
        public ProductModel GetBillingProduct(Guid productId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingProduct", RequestType = RequestType.Get });
            request.Add(productId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ProductModel;
        }

        /// <summary>
        /// Sends the product id and returns the in-use flag from slot 0.
        /// </summary>
        public bool GetBillingCodeInUse(Guid productId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingCodeInUse", RequestType = RequestType.Get });
            request.Add(productId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends no arguments and returns the tax items from slot 0 as a list.
        /// </summary>
        public List<TaxItemModel> GetTaxItems()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxItems", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TaxItemModel[] results = response.GetArray<TaxItemModel>(0);
            return results == null ? new List<TaxItemModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the bill id and the permission flag, which defaults to false. Returns an empty
        /// list when slot 0 has no array.
        /// </summary>
        public List<TaxItemModel> GetTaxItemsHasCheckPermission(Guid billId, bool flagHasCheckPermission = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxItemsHasCheckPermission", RequestType = RequestType.Get });
            request.Add(billId);
            request.Add(flagHasCheckPermission);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TaxItemModel[] results = response.GetArray<TaxItemModel>(0);
            return results == null ? new List<TaxItemModel>() : results.ToList();
        }

        /// <summary>
        /// Like GetTaxItems, this sends no arguments, but it calls a different remote method.
        /// </summary>
        public List<TaxItemModel> GetTaxItemList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxItemList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TaxItemModel[] results = response.GetArray<TaxItemModel>(0);
            return results == null ? new List<TaxItemModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the group id and returns its members from slot 0.
        /// </summary>
        public List<TaxItemModel> GetTaxGroupMembers(Guid groupId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxGroupMembers", RequestType = RequestType.Get });
            request.Add(groupId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TaxItemModel[] results = response.GetArray<TaxItemModel>(0);
            return results == null ? new List<TaxItemModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the tax item id and casts one item from slot 0.
        /// </summary>
        public TaxItemModel GetTaxItem(Guid taxItemId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxItem", RequestType = RequestType.Get });
            request.Add(taxItemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TaxItemModel;
        }

        /// <summary>
        /// Sends a bill id rather than a tax item id, and casts the linked item from slot 0.
        /// </summary>
        public TaxItemModel GetTaxItemLinkedByVendorBillId(Guid billId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxItemLinkedByVendorBillId", RequestType = RequestType.Get });
            request.Add(billId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TaxItemModel;
        }

        /// <summary>
        /// Sends the category, which defaults to -1 and is still sent, and returns the codes from
        /// slot 0 as a list.
        /// </summary>
        public List<LocationCodeModel> GetLocationCodes(int category = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLocationCodes", RequestType = RequestType.Get });
            request.Add(category);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            LocationCodeModel[] results = response.GetArray<LocationCodeModel>(0);
            return results == null ? new List<LocationCodeModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the location id and casts one code from slot 0.
        /// </summary>
        public LocationCodeModel GetLocationCode(Guid locationId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLocationCode", RequestType = RequestType.Get });
            request.Add(locationId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as LocationCodeModel;
        }

        /// <summary>
        /// Sends the line item array first, then the expense id. Returns the AssignExpense cast
        /// from slot 0.
        /// </summary>
        public AssignExpense UpdateAssignExpense(AssignExpenseLineItem[] assignLineItems, Guid expenseId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateAssignExpense", RequestType = RequestType.Set });
            request.Add(assignLineItems);
            request.Add(expenseId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AssignExpense;
        }

        /// <summary>
        /// Sends the expense id as a Set request and reads nothing back.
        /// </summary>
        public void DeleteAssignExpense(Guid expenseId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteAssignExpense", RequestType = RequestType.Set });
            request.Add(expenseId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the same expense id as DeleteAssignExpense, and casts the stored assignment from
        /// slot 0.
        /// </summary>
        public AssignExpense GetAssignExpense(Guid expenseId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAssignExpense", RequestType = RequestType.Get });
            request.Add(expenseId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AssignExpense;
        }

        /// <summary>
        /// The O365 methods send their names without the Get_ or Set_ prefix the other methods use.
        /// This one still marks its request as Get and casts the settings from slot 0.
        /// </summary>
        public O365ApplicationSettings O365_GetSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as O365ApplicationSettings;
        }

        /// <summary>
        /// The request is marked Set, and the single flag is sent. The returned string is read from
        /// slot 0.
        /// </summary>
        public string O365_SetAutoActivityToOutlook(bool autoActivityToOutlook)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetAutoActivityToOutlook", RequestType = RequestType.Set });
            request.Add(autoActivityToOutlook);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The single bool passed here is what goes to the appointment method, even though the
        /// parameter shares its name with the activity setter's. The string result comes from slot
        /// 0.
        /// </summary>
        public string O365_SetAutoAppointmentToOutlook(bool autoActivityToOutlook)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetAutoAppointmentToOutlook", RequestType = RequestType.Set });
            request.Add(autoActivityToOutlook);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends one bool to the task method and returns the string in slot 0.
        /// </summary>
        public string O365_SetAutoTaskToOutlook(bool autoActivityToOutlook)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetAutoTaskToOutlook", RequestType = RequestType.Set });
            request.Add(autoActivityToOutlook);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Marked Set, this sends four arguments in order: user, start date, subtypes and the
        /// organizer flag. It returns an integer parsed from slot 0.
        /// </summary>
        public int O365_SyncAllActivities(Guid userId, DateTime? startDate, int subTypes, bool userIsOrganizer)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SyncAllActivities", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(startDate);
            request.Add(subTypes);
            request.Add(userIsOrganizer);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends the id list, the subtypes and the nullable user id, which is added even when null.
        /// Nothing is read back.
        /// </summary>
        public void O365_SyncActivities(List<Guid> activityIds, int subTypes, Guid? userId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SyncActivities", RequestType = RequestType.Set });
            request.Add(activityIds);
            request.Add(subTypes);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The token string is forwarded after the user id and start date. An integer is parsed
        /// from slot 0.
        /// </summary>
        public int O365_PullAllActivities(Guid userId, DateTime? startDate, string token)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_PullAllActivities", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(startDate);
            request.Add(token);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }
    }
}
