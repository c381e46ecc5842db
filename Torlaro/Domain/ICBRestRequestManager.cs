using System;
using System.Collections.Generic;
using MesaUtilities;
using Mesa;
using Domain.CBLicensing;
using System.Data;
using MesaUtilities.EntityFramework;
using MesaUtilities.DataObj;
using Models;
using NavBar = Models.NavBar;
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
    /// <summary>
    /// Every class that implements this interface must supply all of its members, since none has a
    /// body here, so adding or changing a member forces a matching change in each implementation.
    /// The optional defaults declared here are the ones a caller gets when calling through an
    /// ICBRestRequestManager reference, whatever defaults the implementing class declares. C#
    /// copies those defaults into each calling site at compile time, so a changed default reaches a
    /// caller only once that caller is recompiled.
    /// </summary>
    public interface ICBRestRequestManager
    {
        /// <summary>
        /// The answer comes back only through the three out bools; there is no return value. C#
        /// makes any implementation that returns normally assign all three, so a caller can declare
        /// them inline and read each one after the call without setting them first.
        /// </summary>
        void CheckVendorBillExpenseEntryStatus(Guid entryId, out bool onVendorBill, out bool hasPayments, out bool billHasMultipleEntries);
        /// <summary>
        /// Accounts are keyed by int ids throughout this interface (accountId, fromAccount,
        /// withdrawAcctId), while most other records are keyed by Guid. This member takes an object
        /// Guid and yields an int of the account kind.
        /// </summary>
        int GetDefaultPrepaidAccountForObject(Guid objectId);
        /// <summary>
        /// Both arguments are optional, so GetAccountingSettingsModel() passes a null objectId and
        /// AccountStatusFilter.All. The same null-object default recurs in GetVatTaxSettingsModel,
        /// GetBillingCodeSettingsModel and GetPostInvoiceModel, each of which has a Set member that
        /// takes its model back.
        /// </summary>
        AccountingSettingsModel GetAccountingSettingsModel(Guid? objectId = null, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        /// <summary>
        /// serverLevelSave defaults to true, so a call that passes only the settings gets the
        /// server-level form. SetClientPortalSettings repeats this exact default.
        /// </summary>
        void SetAccountingSettingsModel(AccountingSettingsModel settings, bool serverLevelSave = true);
        /// <summary>
        /// fromDate arrives as a string here and in several other accounting members
        /// (GetReconciliationHistory, GetClientLedgerBalance, GetAccountingTrialBalanceReport),
        /// while others use DateTime or DateTime?. A caller has to check each signature for which
        /// form it expects.
        /// </summary>
        void UpdateAllocationAccountsByBillingCode(Guid billingCodeId, int selectedOption, string fromDate);
        /// <summary>
        /// objectId is nullable but has no default. A caller that wants no object must still write
        /// null in the first position.
        /// </summary>
        int GetStoredAccountSetting(Guid? objectId, DefaultAccountSettings accountToGet);
        List<Reconciliation> GetReconciliationSettings();
        /// <summary>
        /// This is the paging half of a pair with GetFilteredUnreconciledResults below: that member
        /// returns a FilterResult for an account and filter set, and this one takes a resultId plus
        /// startIndex and pageSize. The accountId and filters are passed again here alongside the
        /// result id.
        /// </summary>
        List<AccountingTransaction> GetUnreconciledTransactions(int accountId, ReconcileTransactionFilters filters, Guid resultId, int startIndex, int pageSize);
        FilterResult GetFilteredUnreconciledResults(int accountId, ReconcileTransactionFilters filters);
        List<Reconciliation> GetReconciliationHistory(int accountId, string minDate, string maxDate);
        /// <summary>
        /// Reconciliations are identified by int ids elsewhere in this group (DeleteReconciliation,
        /// GetReconciliationReport), so the Guid this member returns is not of that id's type. It
        /// also takes a separate resultsId Guid as input.
        /// </summary>
        Guid SaveReconciliationNoWait(Reconciliation reconciliationToSave, Guid resultsId);
        void DeleteReconciliation(int reconciliationId);
        ReconciliationReport GetReconciliationReport(int reconciliationId);
        /// <summary>
        /// The statement date is a string and the balance comes back as a decimal, the same money
        /// type used by every balance member in this interface.
        /// </summary>
        decimal GetClientLedgerBalance(int accountId, string statementDate);
        bool IsTransactionReconciled(Guid transactionObjectId);
        bool IsAccountInactive(int accountId);
        /// <summary>
        /// All six parameters after the category are optional: filterChildren defaults to true,
        /// orderByType, getOnlineOnly and isChartOfAccounts to false, and the status filter to All.
        /// Because four of them are adjacent bools, named arguments such as getOnlineOnly: true
        /// keep a call from setting the wrong flag.
        /// </summary>
        List<AccountModel> GetAccountingAccounts(AccountCategories accountCategory, bool filterChildren = true, bool orderByType = false, bool getOnlineOnly = false, bool isChartOfAccounts = false, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        /// <summary>
        /// The Lite variant has no filterChildren flag; its flags are orderByType, getSegmentValues
        /// and limitExpenseAccounts, all false by default. A positional call written for
        /// GetAccountingAccounts does not carry over here unchanged.
        /// </summary>
        List<AccountModelLite> GetAccountingAccountsLite(AccountCategories accountCategory, bool orderByType = false, bool getSegmentValues = false, bool limitExpenseAccounts = false, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        CheckInformation GetCheckInformation(int accountid);
        /// <summary>
        /// This overload selects by category with an optional status filter. The next one takes an
        /// explicit int[] of account ids and has no filter parameter, so any filtering there rests
        /// on the ids the caller picks.
        /// </summary>
        List<CBKeyValuePair> GetAccountsAsCBKeyValuePairs(AccountCategories accountCategory, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        List<CBKeyValuePair> GetAccountsAsCBKeyValuePairs(int[] accountIds);
        List<AccountModelLite> GetAccountingAccountsByType(int accountTypeId, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        List<AccountModelLite> GetPossibleParentAccountsForAccount(int accountId, AccountStatusFilter accountStatusFilter = AccountStatusFilter.All);
        List<AccountTypeModel> GetAccountingAccountTypes();
        List<AccountSubtypeModel> GetAccountingAccountSubtypes(int accountTypeId);
        string GetAccountName(int accountId);
        string GetAccountDescription(int accountId);
        int GetAccountDayOnFirstPull(int accountId);
        /// <summary>
        /// Both period bounds come back as out DateTime values. The next member instead takes its
        /// range as two strings and also reports numberOfPeriods through a third out.
        /// </summary>
        void GetCurrentAccountingPeriod(out DateTime startDate, out DateTime endDate);
        void GetCurrentAccountingPeriodByDates(string startDate, string endDate, out DateTime periodStartDate, out DateTime periodEndDate, out int numberOfPeriods);
        /// <summary>
        /// GetAccountHasCircularParentage takes the account and a candidate parent as two separate
        /// ints. The neighbouring yes/no members (GetAccountHasChildren,
        /// GetAccountHasActiveChildren, GetAccountHasInactiveParents) each take one id, while
        /// ValidateInactiveAccount between them returns a string instead of a bool.
        /// </summary>
        bool GetAccountHasCircularParentage(int accountId, int parentAccountId);
        string ValidateInactiveAccount(int accountId);
        bool GetAccountHasChildren(int accountId);
        bool GetAccountHasActiveChildren(int accountId);
        bool GetAccountHasInactiveParents(int accountId);
        /// <summary>
        /// The bulk form returns an array of CBKeyValuePair, while GetAccountBalance below returns
        /// a single decimal. A caller moving from one to the other has to read each pair rather
        /// than get a number.
        /// </summary>
        CBKeyValuePair[] GetAccountBalances(int[] accountIds);
        bool GetAccountingEnabled();
        int GetAccountPlaidAccount(int accountId);
        int GetNumberOfAccountsConnectedToPlaid();
        AccountTypeModel GetAccountType(int accountId);
        decimal GetAccountBalance(int accountId);
        string GetNextCheckNumberForAccount(int accountId);
        /// <summary>
        /// isCashBasis is a nullable bool defaulting to null here and in GetAccountRegister. The
        /// report members (GetAccountingPLReport, GetAccountingTrialBalanceReport,
        /// GetAccountingGLActualVsBudgetReport, GetAccountingBalanceSheet,
        /// GetAccountingGeneralLedger) take a plain bool defaulting to true, so omitting it does
        /// not mean the same thing across these members.
        /// </summary>
        AccountModel GetAccountFullDetails(int accountId, bool getSegmentValues = false, bool? isCashBasis = null);
        /// <summary>
        /// The update returns an AccountModel, so a caller can take the returned object rather than
        /// keep using the one it passed in.
        /// </summary>
        AccountModel UpdateAccountingAccount(AccountModel account);
        void DeleteAccountingAccount(int accountId);
        /// <summary>
        /// Only withdrawAcctId is required. The defaults give multiLine true and
        /// showFinancialInstitution false, so GetWithdrawBankAddress(id) asks for the multi-line
        /// form without the institution.
        /// </summary>
        string GetWithdrawBankAddress(int withdrawAcctId, bool multiLine = true, bool showFinancialInstitution = false);
        void DeleteJournalEntry(int journalEntryId);
        JournalEntry UpdateJournalEntry(JournalEntry journalEntry);
        void SetJournalEntryLineItemDepositId(Guid entryAccountGuid, string depositId);
        /// <summary>
        /// Takes the same typeToGet and date-range parameters, with the same defaults (Both, null,
        /// null), as GetJournalEntries below. A count call and a page call can therefore be given
        /// the same filter values.
        /// </summary>
        int GetJournalEntriesCount(JournalEntryTypes typeToGet = JournalEntryTypes.Both, DateTime? startDate = null, DateTime? endDate = null);
        /// <summary>
        /// Every parameter is optional. GetJournalEntries(start: 50, take: 25) passes typeToGet
        /// Both, no entryGuids, null dates, getLineItems true, null sort column and direction, and
        /// an empty searchText. The take default is -1 and start is 0; GetNodeCollection later uses
        /// start 1 instead.
        /// </summary>
        List<JournalEntry> GetJournalEntries(JournalEntryTypes typeToGet = JournalEntryTypes.Both, List<Guid> entryGuids = null, int start = 0, int take = -1, DateTime? startDate = null, DateTime? endDate = null, bool getLineItems = true, string sortColumn = null, string sortDirection = null, string searchText = "");
        JournalEntry GetJournalEntry(int entryId);
        DateTime GetOpeningBalanceJournalEntryDate();
        /// <summary>
        /// settingsId defaults to -1 and getDefaultSetting to false. GetBillsFilterSettings,
        /// GetBillsFiltersSettingNames, SaveBillsFilterSettings, SetBillsFilterSettingDefault and
        /// DeleteBillsFilterSetting repeat this group's shapes for bills.
        /// </summary>
        List<AccountingReportsFilterSettings> GetAccountingReportFilters(string reportActionKey, int settingsId = -1, bool getDefaultSetting = false);
        List<AccountingReportsFilterSettings> GetAccountingReportFilterSettingNames(string reportActionKey);
        /// <summary>
        /// All thirteen parameters are optional. The range can be given as startDate/endDate and
        /// also through dateRangeStr ("This Year"), endAdjust ("year"), isAdvanced (false) and
        /// advancedRange (0), so a caller passing explicit dates should decide what to pass for
        /// those as well. sortDirection is an int defaulting to 1 here, while the balance sheet and
        /// general ledger take a ReportSortDirection.
        /// </summary>
        ProfitLossReport GetAccountingPLReport(DateTime? startDate = null, DateTime? endDate = null, string filteredAccountIds = "", string filteredCategories = "", PLComparePeriods pLComparePeriods = PLComparePeriods.NoComparison, int accountSegValueId = 0, bool isCashBasis = true, string sortBy = "Account Name", int sortDirection = 1, bool isAdvanced = false, int advancedRange = 0, string endAdjust = "year", string dateRangeStr = "This Year");
        StatementIncomeReport GetAccountingSIReport(DateTime? startDate = null, DateTime? endDate = null, string filteredAccountIds = "");
        /// <summary>
        /// The end date is a string here, unlike the DateTime? used by the P&amp;L, balance sheet
        /// and general ledger members. showZeroBal defaults to true and isCashBasis to true.
        /// </summary>
        TrialBalanceReport GetAccountingTrialBalanceReport(string endDate, bool showZeroBal = true, string filteredAccountIds = "", bool isCashBasis = true);
        /// <summary>
        /// interval and preFill are required; only the pre-fill range dates are optional and
        /// default to null.
        /// </summary>
        GLBudget GetAccountingGLBudget(int budgetId, Interval interval, int preFill, DateTime? preFillStart = null, DateTime? preFillEnd = null);
        GLBudget GetAccountingGLActualVsBudgetReport(int budgetId, Interval interval, DateTime? startDate = null, DateTime? endDate = null, int accountSegment = 0, bool isCashBasis = true);
        /// <summary>
        /// budgetId defaults to -1, and the result is a list even when one id is asked for.
        /// </summary>
        List<GLBudgetHeader> GetAccountingGLBudgetHeader(int budgetId = -1);
        /// <summary>
        /// Header and details are saved in one call that returns nothing, so a caller gets no id
        /// back for a new budget from this member.
        /// </summary>
        void SaveGLBudget(GLBudgetHeader budgetHeader, List<GLBudgetDetails> budgetDetails);
        void DeleteGLBudget(int budgetId);
        /// <summary>
        /// endDate is nullable but has no default, so it must still be written, as null if wanted.
        /// sortBy defaults to an empty string and sortDirection to Ascending.
        /// </summary>
        BalanceSheetReport GetAccountingBalanceSheet(DateTime? endDate, string filteredAccountIds = "", bool isCashBasis = true, string sortBy = "", ReportSortDirection sortDirection = ReportSortDirection.Ascending);
        /// <summary>
        /// startDate, endDate and showZeroBalance are all required; only the account filter, basis
        /// and sort are optional.
        /// </summary>
        GeneralLedgerReport GetAccountingGeneralLedger(DateTime? startDate, DateTime? endDate, bool showZeroBalance, string filteredAccountIds = "", bool isCashBasis = true, string sortBy = "", ReportSortDirection sortDirection = ReportSortDirection.Ascending);
        /// <summary>
        /// categoryIds is a single string defaulting to empty, not an array. isCashBasis here is
        /// nullable and defaults to null.
        /// </summary>
        List<RegisterModel> GetAccountRegister(int accountId, int start, int take, DateTime? startDate = null, DateTime? endDate = null, string searchTerm = null, bool? isCashBasis = null, string categoryIds = "");
        /// <summary>
        /// The summary and the detail member below take the same APReportFilter type, so one filter
        /// instance can serve both.
        /// </summary>
        APReportSummary GetAPReport(APReportFilter filter);
        APReportDetail GetAPReportDetail(APReportFilter filter);
        AccountingHomeModel GetAccountingHomeData(AccountingHomeFilter filter);
        ClientTileData GetAccountingHomeClientData(bool? overdueOnly, DateTime? todaysDate, bool? includePrebills);
        VendorTileData GetAccountingHomeVendorData();
        TrustTileData GetAccountingHomeTrustData();
        /// <summary>
        /// byClient is a nullable bool with no default, and maxResults defaults to 5.
        /// GetTopAccountsPayable has the same default of 5 but no byClient switch.
        /// </summary>
        AccountsReceivableResult[] GetTopAccountsReceivable(bool? byClient, int maxResults = 5);
        AccountsPayableResult[] GetTopAccountsPayable(int maxResults = 5);
        NetIncomeResult[] GetNetIncomeByDate(NetIncomeFilter filter);
        ExpensesResult[] GetExpensesByAccount(DateTime minDate, DateTime maxDate);
        void DeleteAccountingFilterSetting(int settingId);
        void DeleteTemplate(Guid templateid);
        /// <summary>
        /// Returns a List&lt;int&gt; for the settings list it is given.
        /// SetAccountReportFilterSettingDefault then takes an int settingsId together with the
        /// reportActionKey.
        /// </summary>
        List<int> SaveAccountingFilterReportSettings(AccountingReportFilterSettingsList settings);
        void SetAccountReportFilterSettingDefault(int settingsId, string reportActionKey);
        /// <summary>
        /// Every parameter is optional. GetCheckObjects() passes onlyGetToBePrinted true, no date
        /// filter, no object type, no account, no id list and includeVoided false. The object type
        /// and account are nullable ints, so leaving them out is distinct from passing 0.
        /// </summary>
        CheckObjectModel[] GetCheckObjects(bool onlyGetToBePrinted = true, string dateFilter = null, int? objectType = null, int? accountId = null, List<Guid> objectIds = null, bool includeVoided = false);
        CheckObjectModel GetCheckObject(Guid checkId, bool includeVoided = false);
        /// <summary>
        /// The line item type is written fully qualified here. Later members spell the same type
        /// through the InvoiceModels alias declared above.
        /// </summary>
        List<MesaUtilities.InvoiceModels.LineItemModel> GetCheckLineItems(Guid checkId);
        List<MesaUtilities.InvoiceModels.LineItemModel> GetCheckBaseLineItems(Guid checkId);
        bool DoesCheckNumberExist(int accountId, string checkNumber);
        /// <summary>
        /// linkedObjectId is nullable but has no default, so a caller with no linked object must
        /// pass null explicitly. The refunds member below has the same shape.
        /// </summary>
        List<VendorBillForCheck> GetBillsOnCheck(Guid checkGuid, Guid? linkedObjectId);
        List<Refund> GetRefundsLinkedToCheck(Guid checkGuid, Guid? linkedObjectId);
        void UpdateCheckNumber(Guid checkGuid, string nextCheckNum);
        /// <summary>
        /// The range, payment type and source account are all required, and only paymentSubType
        /// defaults to empty. The trust transfer member below makes its dates and type optional
        /// instead.
        /// </summary>
        PaymentsForDeposit GetPaymentsForDeposit(Guid depositId, string startDate, string endDate, string paymentType, int fromAccount, string paymentSubType = "");
        TransactionsForTrustBankTransfer GetTransactionsForTrustBankTransfer(Guid transferId, string startDate = "", string endDate = "", string typeToGet = "");
        /// <summary>
        /// The invoice id is a plain Guid here but a nullable Guid in GetUnbilledVendorLineItems
        /// below. Both take two GridColumn arrays plus start and take, the same shape as
        /// GetInvoiceLineItems and GetUnbilledLineItems further down.
        /// </summary>
        VendorBillModel GetVendorBillLineItems(Guid clickedInvoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take);
        VendorBillModel GetUnbilledVendorLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take);
        /// <summary>
        /// These three mirror GetNewPayment, GetPayment and GetCredit later in the interface. The
        /// New form takes a lookup object and an isCredit flag; the other two take a nullable id
        /// but, unlike the client versions, no billableObjectField.
        /// </summary>
        VendorBillPayment GetNewVendorBillPayment(Guid lookupObjectId, bool isCredit);
        VendorBillPayment GetVendorBillPayment(Guid? paymentId);
        VendorBillPayment GetVendorBillCredit(Guid? creditId);
        List<PaymentHistoryByVendorBill> GetPaymentHistoryByVendorBill(Guid vendorBillId);
        PaymentVendorBill GetPaymentVendorBill(Guid billId);
        VendorBillModel GetVendorBillModelDetails(Guid clickedVendorBillId, GridColumn[] additionalFields, GridColumn[] moreFieldIds, bool groupPayments);
        /// <summary>
        /// The DataTableRequestModel carries the page request, and totalRows comes back as an out
        /// int. GetVendorsForAPCenter, GetClientsForClientsCenter and GetBillableEventsForDashboard
        /// use the same request-plus-out pairing.
        /// </summary>
        List<MemorizedModel> GetMemorizedVBForMemorizedCenter(DataTableRequestModel requestModel, out int totalRows);
        List<VendorViewModel> GetVendorsForAPCenter(APCenterFilter filter, DataTableRequestModel requestModel, out int totalRows);
        List<APCenterAtAGlanceModel> GetAPCenterAtAGlance();
        /// <summary>
        /// Two overloads, one for a single distribution and one for an array.
        /// SaveVendorBillPaymentAllocations(new[] { d }) binds to the array form, while passing d
        /// alone binds to the single form.
        /// </summary>
        void SaveVendorBillPaymentAllocations(VendorBillPaymentDistribution distribution);
        void SaveVendorBillPaymentAllocations(VendorBillPaymentDistribution[] distributions);
        VendorBillPaymentDistribution GetVendorBillPaymentDistribution(Guid distributionId);
        List<VendorBillPaymentDistribution> GetConnectedVendorBillPaymentDistributions(Guid distributionId);
        void CreateNegativeVendorBillDistributions(Guid vendorBillGuid);
        /// <summary>
        /// recalcPayments defaults to true. The client-side SavePaymentsUnallocated adds a further
        /// unlockUnallocation flag that this vendor form does not have.
        /// </summary>
        void SaveVendorBillPaymentsUnallocated(List<VendorBillPaymentUnallocated> unallocateds, bool recalcPayments = true);
        void DeleteVendorBillPaymentUnallocated(int unallocatedId);
        /// <summary>
        /// billableFieldIds is a string defaulting to null. The client-side
        /// EnsurePaymentCreditsInBalance takes only the id list.
        /// </summary>
        void EnsureVendorBillPaymentCreditsInBalance(List<Guid> pcObjectIds, string billableFieldIds = null);
        /// <summary>
        /// The payment id is nullable with no default, while the vendor id defaults to null.
        /// </summary>
        VendorBillPaymentUnallocated[] GetVendorBillPaymentsUnallocated(Guid? paymentId, Guid? vendorId = null);
        BillingCodeMissingAccountModel[] GetBillingCodesMissingAccounts();
        /// <summary>
        /// totalRows is the first parameter, so every call starts with an out argument.
        /// GetBillingProducts(out int n) passes -1 for productType, expenseType and category, false
        /// for getIsInUse, and no request model.
        /// </summary>
        List<ProductModel> GetBillingProducts(out int totalRows, int productType = -1, int expenseType = -1, int category = -1, bool getIsInUse = false, DataTableRequestModel requestModel = null);
        ProductModel GetBillingProduct(Guid productId);
        bool GetBillingCodeInUse(Guid productId);
        List<TaxItemModel> GetTaxItems();
        /// <summary>
        /// flagHasCheckPermission defaults to false, so GetTaxItemsHasCheckPermission(billId) asks
        /// without that flag.
        /// </summary>
        List<TaxItemModel> GetTaxItemsHasCheckPermission(Guid billId, bool flagHasCheckPermission = false);
        List<TaxItemModel> GetTaxItemList();
        List<TaxItemModel> GetTaxGroupMembers(Guid groupId);
        TaxItemModel GetTaxItem(Guid taxItemId);
        TaxItemModel GetTaxItemLinkedByVendorBillId(Guid billId);
        /// <summary>
        /// category defaults to -1, the same default used by the product filters above.
        /// </summary>
        List<LocationCodeModel> GetLocationCodes(int category = -1);
        LocationCodeModel GetLocationCode(Guid locationId);
        /// <summary>
        /// The line items and the expense id go in together, and the resulting AssignExpense comes
        /// back. GetAssignExpense and DeleteAssignExpense use the same expenseId.
        /// </summary>
        AssignExpense UpdateAssignExpense(AssignExpenseLineItem[] assignLineItems, Guid expenseId);
        void DeleteAssignExpense(Guid expenseId);
        AssignExpense GetAssignExpense(Guid expenseId);
        O365ApplicationSettings O365_GetSettings();
        /// <summary>
        /// The three O365_SetAuto… setters each take one bool and return a string rather than void.
        /// A caller wanting the outcome has to read that string.
        /// </summary>
        string O365_SetAutoActivityToOutlook(bool autoActivityToOutlook);
        string O365_SetAutoAppointmentToOutlook(bool autoActivityToOutlook);
        string O365_SetAutoTaskToOutlook(bool autoActivityToOutlook);
        /// <summary>
        /// Returns an int, and O365_ActivitySyncCount further down takes the same userId, startDate
        /// and subTypes without userIsOrganizer.
        /// </summary>
        int O365_SyncAllActivities(Guid userId, DateTime? startDate, int subTypes, bool userIsOrganizer);
        void O365_SyncActivities(List<Guid> activityIds, int subTypes, Guid? userId = null);
        /// <summary>
        /// Takes the caller's token as a plain string next to the user and optional start date, and
        /// returns an int.
        /// </summary>
        int O365_PullAllActivities(Guid userId, DateTime? startDate, string token);
        /// <summary>
        /// The flag naming differs across these user members: isAlias on O365_GetUser and
        /// O365_SetUser, but forAlias and forSystemAdmin on O365_SetUserInfo and O365_DeleteUser.
        /// Named arguments must use each member's own name, so isAlias: true compiles only on the
        /// first two.
        /// </summary>
        O365User O365_GetUser(Guid userId, bool isAlias = false);
        O365Users O365_GetUsers();
        O365User O365_SetUser(O365User o365User, bool isAlias = false, bool isSystemAdmin = false);
        O365User O365_SetUserInfo(O365User o365User, bool forAlias = false, bool forSystemAdmin = false);
        O365User O365_SetUserSubscription(O365User o365User);
        string O365_ExpireUserAuthentication(Guid o365User);
        string O365_DeleteUser(Guid o365User, bool forAlias = false, bool forSystemAdmin = false);
        List<Activity_O365Event> O365_GetEventsByActivityId(Guid activityId);
        /// <summary>
        /// The event id is a string in every member of this group, while activity and user ids are
        /// Guids. O365_Insert_ActivityO365Event and O365_Update_ActivityO365Event both carry a
        /// string changeKey with it.
        /// </summary>
        Guid O365_GetActivityIdByEventId(Guid userId, string eventId);
        /// <summary>
        /// There are three delete forms keyed by activity Guid, by event id string, and by user
        /// Guid.
        /// </summary>
        void O365_Delete_ActivityO365Events_ByActivityId(Guid activityId);
        void O365_Delete_ActivityO365Events_ByEventId(string eventId);
        void O365_Delete_ActivityO365Events_ByUserId(Guid userId);
        void O365_Insert_ActivityO365Event(Guid activityId, Guid userId, string eventId, string changeKey);
        void O365_Update_ActivityO365Event(string eventId, string changeKey);
        void O365_ProcessEvents(O365Notifications notifications);
        int O365_ActivitySyncCount(Guid userId, DateTime? startDate, int subTypes);
        CBKeyValuePair[] O365_GetResyncNumbers();
        void O365_SetTimeZone(string timeZoneId);
        void O365_RenewSubscriptionAllNoWait();
        NetDocumentsSettings NetDocuments_GetSettings();
        /// <summary>
        /// All three parameters are ref, and the member returns void, so its results come back only
        /// by writing the caller's variables. C# requires status and errMsg to be assigned before
        /// the call, and lets the implementation read those incoming values as well as replace
        /// them.
        /// </summary>
        void NetDocuments_GetAccessToken(ref NetDocumentsSettings settings, ref string status, ref string errMsg);
        NetDocumentsSettings NetDocuments_Connect(bool connect);
        NetDocumentsSettings NetDocuments_Authorize(NetDocumentsSettings settings);
        NetDocumentsSettings NetDocuments_SetOptions(NetDocumentsSettings settings);
        void NetDocuments_Deauthorize();
        /// <summary>
        /// errMessage is ref rather than out, so the caller must initialise it before the call.
        /// clientVal defaults to an empty string.
        /// </summary>
        NetDocumentsLookupTable NetDocuments_GetList(ref string errMessage, string clientVal = "");
        /// <summary>
        /// Success and the error text come back through ref arguments alongside the returned array.
        /// The caller must set both variables before calling, and should check success rather than
        /// the array alone.
        /// </summary>
        CBKeyValuePair[] NetDocuments_Cabinets(string repositoryId, ref bool success, ref string errMessage);
        NetDocumentsCustomAttribute[] NetDocuments_Attributes(string cabinetId, ref bool success, ref string errMessage);
        string NetDocuments_CreateWorkspace(int objectType, Guid objectId, ref bool success);
        /// <summary>
        /// Besides the returned string and success, parentId and childId are ref strings. A caller
        /// passes in initialised variables and reads all three after the call.
        /// </summary>
        string NetDocuments_GetWorkspace(int objectType, Guid objectId, ref bool success, ref string parentId, ref string childId);
        Guid NetDocuments_SyncAll();
        QuickBooksSettings GetQuickBooksSettings();
        void QBTest();
        bool IsValidQuickbooks();
        bool QuickbooksVerifyAuthorization();
        QuickbooksAuthentication GetQuickbooksAuthentication();
        /// <summary>
        /// Two setters take the same QuickbooksAuthentication type, so the method a caller picks,
        /// not the argument, decides which path runs.
        /// </summary>
        void SetQuickbooksAuthentication(QuickbooksAuthentication qbAuth);
        void SetQuickbooksOauth2Authentication(QuickbooksAuthentication qbAuth);
        /// <summary>
        /// The parameter names are capitalised (ObjectType, ObjectId, QuickbooksId), so named
        /// arguments here must use that casing. QuickbooksAdd's QuickbooksId defaults to an empty
        /// string.
        /// </summary>
        QuickbooksResult QuickbooksCompare(int ObjectType, Guid ObjectId);
        QuickbooksResult QuickbooksAdd(int ObjectType, Guid ObjectId, string QuickbooksId = "");
        CBKeyValuePair[] QuickbooksAccounts(qbClassification qb);
        CBKeyValuePair[] QuickbooksTaxCodes();
        /// <summary>
        /// Takes a result-set Guid and returns a different Guid.
        /// </summary>
        Guid MassPushQB_BillingCodes(Guid resultsId);
        void SetStripeSettings(StripeSettings settings);
        bool GetOnlineBankingEnabled();
        /// <summary>
        /// Connect and reconnect both take a PlaidItem and return one, so the caller should keep
        /// the returned item rather than the one it sent.
        /// </summary>
        PlaidItem PlaidAccountConnect(PlaidItem item);
        PlaidItem PlaidReconnectAccounts(PlaidItem item);
        /// <summary>
        /// The request and response loggers share the requestlink Guid, which is how a response
        /// entry is tied to its request. LogPlaidResponse defaults isError to true, so logging a
        /// successful response needs isError: false.
        /// </summary>
        void LogPlaidRequest(Guid requestlink, string requestContent);
        void LogPlaidResponse(string requestId, string responseContent, Guid requestlink, bool isError = true);
        void DisconnectPlaidAccount(int accountId);
        /// <summary>
        /// Plaid transaction ids are strings across this group, while Plaid account ids are ints
        /// (GetAccountPlaidAccount, GetNumDaysFirstConnect, UpdatePlaidAccount).
        /// </summary>
        string Plaid_GetTransactionIdForObject(Guid objectId);
        /// <summary>
        /// Only the transaction id and includeMatches are required. pageSize defaults to 300 and
        /// pageNumber to 1, while GetPlaidTransactions below defaults pageSize to 500. So
        /// GetPlaidTransaction(id, true) asks for page 1 of 300 with no search text, type, billable
        /// object, dates or sort.
        /// </summary>
        PlaidTransactionModel GetPlaidTransaction(string plaidTransactionId, bool includeMatches, bool includeNonMatches = false, string searchText = "", int? TransactionType = null, Guid? billableObjectId = null, DateTime? startDate = null, DateTime? endDate = null, string sortField = "", string sortDir = "", int pageSize = 300, int pageNumber = 1, bool findCbTransactions = false);
        /// <summary>
        /// cbAccountId is a nullable int with no default, and statusType defaults to
        /// CBPlaidTranStatusType.Unknown.
        /// </summary>
        List<PlaidTransactionModel> GetPlaidTransactions(int? cbAccountId, string plaidTransactionId, string sortField = "", string sortDir = "", CBPlaidTranStatusType statusType = CBPlaidTranStatusType.Unknown, bool includeMatches = false, bool includeNonMatches = false, int pageSize = 500, int pageNumber = 1);
        int[] GetPlaidAccountIdsByItem(string itemId);
        List<PlaidTransactionExistsModel> PlaidTransactionIdsExist(string[] transactionIds);
        /// <summary>
        /// Both the single and the list form take onlyValidate, defaulting to false, so a
        /// check-only call must pass true.
        /// </summary>
        bool AcceptPlaidTransactionMatch(PlaidMatchModel transactionToMatch, bool onlyValidate = false);
        bool AcceptPlaidTransactionMatches(List<PlaidMatchModel> transactionsToMatch, bool onlyValidate = false);
        /// <summary>
        /// Unmatch and the status change both take an array of string ids and return a bool for the
        /// whole batch.
        /// </summary>
        bool UnmatchPlaidTransaction(string[] plaidTransactionIds);
        bool ChangePlaidTransactionsStatus(string[] plaidTransactionIds, CBPlaidTransactionNewStatus transactionNewStatus);
        void SaveIManageMapping(string imanageFields);
        void MapCBtoIManageUsers(IManageUserTokenModel[] userstoMap);
        /// <summary>
        /// The token is read either by an explicit user Guid or for the logged-in user.
        /// InsertUpdateImanageUserToken takes no user id, only the token, refresh token, expiry and
        /// username.
        /// </summary>
        IManageUserTokenModel GetImanageUserTokenByCBUserId(Guid userId);
        IManageUserTokenModel GetImanageUserTokenByLoggedInUser();
        void InsertUpdateImanageUserToken(string token, string refreshToken, DateTime tokenExpiration, string iManageUsername);
        #region USER DATA / AUTHENTICATION
        /// <summary>
        /// Both properties declare only a get accessor, so callers cannot assign them through this
        /// interface. Feature flags can also be read with GetFeatureFlags and written with
        /// UpdateFeatureFlags at the end of the interface.
        /// </summary>
        Models.UserData UserData { get; }
        MesaUtilities.FeatureFlagModel[] FeatureFlags { get; }
        void SetUserDataWithSSOUserProfile(SSOUserProfile userProfile);
        void SetCulture();
        /// <summary>
        /// Two overloads, one with a server name first. Each reports failure text through an out
        /// errorMessage, which the implementation must assign before returning normally.
        /// </summary>
        string GetAuthenticationKey(out string errorMessage);
        string GetAuthenticationKey(string cbServerName, out string errorMessage);
        bool GetIsSSOLoginEnabled();
        string GetSiteSubdomain();
        /// <summary>
        /// Both Login overloads return a Guid and also hand back userId through an out Guid. In the
        /// first, the third argument is the browser string; in the second it is a userDeviceId
        /// Guid, followed by an optional identityId. So arguments cannot be moved between the two
        /// forms unchanged.
        /// </summary>
        Guid Login(string userName, string password, string browser, bool isMobile, out Guid userId);
        Guid Login(string userName, string password, Guid userDeviceId, string browser, bool isMobile, out Guid userId, Guid identityId = default(Guid));
        /// <summary>
        /// VerifyDevice is overloaded on its second argument: a string verification code or a
        /// CBKeyValuePairCollection of user settings. The two are chosen by that argument's type.
        /// </summary>
        DeviceVerificationResults VerifyDevice(Guid userDeviceId, string verificationCode, bool rememberDevice);
        DeviceVerificationResults VerifyDevice(Guid userDeviceId, CBKeyValuePairCollection userSettings, bool rememberDevice);
        /// <summary>
        /// SendDeviceVerificationCode, GetDeviceVerificationMethods and GetFirstTimeLoginSettings
        /// all key on the same userDeviceId Guid that the second Login overload accepts.
        /// </summary>
        void SendDeviceVerificationCode(Guid userDeviceId, DeviceVerificationMethodTypes deviceVerificationMethodType);
        DeviceVerificationMethod[] GetDeviceVerificationMethods(Guid userDeviceId);
        /// <summary>
        /// These three take the userId Guid that Login returns through its out parameter.
        /// </summary>
        bool NotChangedPass(Guid userId);
        void HasUpdatedPassword(Guid userId);
        bool VerifyInitialPass(Guid userId, string pass);
        CBKeyValuePair[] GetFirstTimeLoginSettings(Guid userDeviceId);
        void Logout();
        void Admin_LogoutAllUsers();
        string GetLoggedInUserConnectionString();
        #endregion

        #region BASIC ACTIONS
        /// <summary>
        /// Five overloads here plus the long one below are told apart by argument types.
        /// FilterItemList(type, 7) binds to the customViewId form. FilterItemList(type, 2,
        /// parentGuid) binds to the subType-and-parentId form. FilterItemList(type, 2, "text")
        /// binds to the fieldToSearch form with offset 0, and FilterItemList(type, parentGuid)
        /// binds to the parentId form.
        /// </summary>
        FilterResult FilterItemList(int objectType, int fieldToSearch, string searchValue, int offset = 0);
        FilterResult FilterItemList(int objectType);
        FilterResult FilterItemList(int objectType, int customViewId);
        FilterResult FilterItemList(int objectType, int subType, Guid parentId);
        FilterResult FilterItemList(int objectType, Guid parentId);
        /// <summary>
        /// The account is passed by ref, so the implementation may put a different TrustAccount
        /// object into the caller's variable. A caller should read its variable after the call
        /// rather than keep an earlier reference.
        /// </summary>
        int SaveTrustAccountDetails(ref TrustAccount trustAccount);
        bool DeleteTrustAccount(int trustAccountId);
        void SaveDefaultTrustAccountForAutoPayment(int trustId, Guid matterId, bool isRetainer);
        /// <summary>
        /// withBalance defaults to true here but to false in GetTrustAccountsForMatters below.
        /// trustId defaults to -1 and trustIdList to null.
        /// </summary>
        List<TrustAccount> GetTrustAccounts(Guid matterId, int trustId = -1, bool withBalance = true, int[] trustIdList = null);
        List<TrustAccount> GetTrustAccountsForMatters(Guid[] matterIds, bool withBalance = false);
        /// <summary>
        /// objectType, customViewId, gridId and parentId are required. The rest default to subType
        /// -1, activeStatus -1, fromLinked null, queryId -1, empty searchQuery, limitResults false,
        /// offset 0, no sort field and SortDirection.NotSet.
        /// </summary>
        FilterResult FilterItemList(int objectType, int customViewId, int gridId, Guid parentId, int subType = -1, int activeStatus = -1, bool? fromLinked = null, int queryId = -1, string searchQuery = "", bool limitResults = false, int offset = 0, string sortFieldId = null, SortDirection sortDirection = SortDirection.NotSet);
        /// <summary>
        /// resultsId is ref, so the implementation may replace the caller's result-set id. The
        /// caller has to use the value in its variable after the call for any later paging;
        /// SortItemListMulti below works the same way.
        /// </summary>
        void SortItemList(ref Guid resultsId, int objectType, string sortFieldId, SortDirection sortDirection, bool skipActivityFormat = false);
        /// <summary>
        /// All seventeen parameters are required, and recordsetID and rowCount are ref. A caller
        /// must initialise both, and both may be rewritten by the call.
        /// </summary>
        DataSet Get_Recordset(ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, int activeStatus, string sortByArgs, string sortOrderArgs);
        void SortItemListMulti(ref Guid resultsId, int objectType, CBKeyValuePairCollection sortByAndOrderArgs);
        Guid MesaObjectInsertUpdate(int mesaObjType, string mesaObjName, Guid currUserId, Guid mesaObjId, int subType);
        string Set_SaveObjectForOutlook(Guid objectId, int objectType, string dsChangesXML);
        bool CheckIsValidSession(Guid sessionId);
        /// <summary>
        /// These search members return a result-set Guid and report its size through out int
        /// rowCount. The Guid is the form the paging members such as GetItemPage and
        /// GetActivityPage take.
        /// </summary>
        Guid FilterResultsByPartition(Guid searchId, int partition, out int rowCount);
        Guid performActivitySearch(string searchString, CalendarFilterInfo filter, out int rowCount);
        Guid FilterActivityList(CalendarFilterInfo filter, out int rowCount);
        Guid ActivitySearch(CalendarFilterInfo filter, out int rowCount);
        /// <summary>
        /// The result is object[], so each element must be cast by the caller.
        /// </summary>
        object[] GetActivityCountWithRange(Guid resultsId, string args);
        ActivityCompleteModel GetActivityCompletionSettings(Guid activityId);
        /// <summary>
        /// nextGenerate is nullable while userNextGenerate is not, so only the first can be left
        /// empty. Neither has a default.
        /// </summary>
        Guid GenerateMemorizedObject(Guid objectid, int objectType, DateTime? nextGenerate, DateTime userNextGenerate, string description, bool applyDescription);
        string GetObjectSubtype(Guid objectid);
        /// <summary>
        /// The plural reader and the setter work with arrays of CBReminder, while GetReminder
        /// returns one. SetReminder takes the whole array for an activity at once.
        /// </summary>
        CBReminder[] GetReminders(Guid objectid, int subType);
        CBReminder GetReminder(Guid activityid, int subType);
        void SetReminder(Guid activityId, CBReminder[] cbReminders);
        int GetObjectType(Guid objectId);
        /// <summary>
        /// Takes the result-set Guid with a start index and page size, plus the parentId,
        /// customViewId and viewType context the page is built for.
        /// </summary>
        ListItem[] GetItemPage(Guid resultsId, int objectType, int startIndex, int pageSize, Guid parentId, int customViewId, TabularViewType viewType);
        CBObjectForm GetObjectForm(CBObjectInfo objectInfo);
        /// <summary>
        /// There are five SaveObject overloads, chosen by shape: a single CBKeyValuePair, an array,
        /// an array preceded by an int, an array preceded by a Guid, and a CBObjectInfo with a
        /// CBKeyValuePairCollection. SaveObject(id, type, n, changes) with an int n binds to the
        /// pausedCalculationId form, while a Guid in that position binds to the
        /// pausedCalculationResultsId form. isSaveBeforeVoid exists only on the array form and the
        /// CBObjectInfo form, and isReversingPayment only on the latter.
        /// </summary>
        CBObjectData SaveObject(Guid objectId, int objectType, CBKeyValuePair fieldChange);
        CBObjectData SaveObject(Guid objectId, int objectType, CBKeyValuePair[] fieldChanges, bool onlyValidate = false, bool isSaveBeforeVoid = false);
        ObjectListResult GetCBObjectDataWithFields(int objectType, Guid objectid);
        CBObjectData SaveObject(Guid objectId, int objectType, int pausedCalculationId, CBKeyValuePair[] fieldChanges, bool onlyValidate = false);
        CBObjectData SaveObject(Guid objectId, int objectType, Guid pausedCalculationResultsId, CBKeyValuePair[] fieldChanges, bool onlyValidate = false);
        /// <summary>
        /// Takes both pause identifiers as nullable optionals, so at most one of the two is
        /// normally supplied. checkRequiredFields defaults to false (BillingHelper leaves it out).
        /// </summary>
        CBObjectData SaveObject(CBObjectInfo objectInfo, CBKeyValuePairCollection fieldChanges, bool checkRequiredFields = false, int? pausedCalculationId = null, Guid? pausedCalculationResultsId = null, bool onlyValidate = false, bool isReversingPayment = false, bool isSaveBeforeVoid = false);
        /// <summary>
        /// preserveRates has no default, so each caller states it. The rate-source member below
        /// pairs a BillingRateTypes with a source rate table Guid, the same pair SaveTimeExpense
        /// takes.
        /// </summary>
        void UpdateTimeEntryRatesOnMove(Guid resultsId, Guid billableObjectId, bool preserveRates);
        void UpdateTimeEntryRateSource(Guid entryId, BillingRateTypes rateType, Guid sourceRateTableId);
        /// <summary>
        /// The three collections are field changes, users to schedule and users to unschedule.
        /// o365SyncError is an out parameter, which C# does not allow to be optional, so it sits
        /// before the optional block. timezone ("Central Standard Time") and utcOffset (-5) are
        /// separate defaults that do not derive from each other, so passing a different timezone
        /// alone leaves utcOffset at -5.
        /// </summary>
        CBObjectData SaveActivity(Guid activityId, int activityClass, CBKeyValuePairCollection fieldChanges, CBKeyValuePairCollection toSchedule, CBKeyValuePairCollection toUnschedule, out string o365SyncError, string timezone = "Central Standard Time", int utcOffset = -5, RecurrenceSettings recurringInfo = null, CBActivity eventInfo = null, bool resyncO365 = false, Guid? organizerId = null, bool saveAsOrganizer = false, bool processO365 = true, bool checkRequiredFields = false);
        void SetRecurrence(RecurrenceSettings settings);
        /// <summary>
        /// Both take an invoice Guid; the funds come back as an array and the interest history as
        /// one object.
        /// </summary>
        UnpostedFund[] GetAvailableUnpostedFunds(Guid invoiceId);
        InterestHistoryData GetInterestHistory(Guid invoiceId);
        /// <summary>
        /// billableIds, autoApplyPayments and statusId are required, and statusId here is a plain
        /// Guid where PostInvoices takes a nullable one. applyOldestToNewest defaults to true, and
        /// asOfDate is a string defaulting to null.
        /// </summary>
        void ARSweepApplyFunds(Guid[] billableIds, bool autoApplyPayments, Guid statusId, DateTime? paymentDate = null, string paymentDescription = "", bool applyOldestToNewest = true, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null, int[] accountIds = null, string asOfDate = null);
        /// <summary>
        /// PostInvoices and PostInvoicesWait have identical parameter lists and defaults and both
        /// return a string, so only the member name selects between them. PostInvoices(ids) passes
        /// no consolidated ids, autoApplyPayments true, empty status, null issue date, no fund ids,
        /// no status id and no payments or trusts to apply.
        /// </summary>
        string PostInvoices(Guid[] invoiceIds, Guid[] consolidatedIds = null, bool autoApplyPayments = true, string status = "", DateTime? issueDate = null, Guid[] fundIds = null, Guid? statusId = null, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null);
        string PostInvoicesWait(Guid[] invoiceIds, Guid[] consolidatedIds = null, bool autoApplyPayments = true, string status = "", DateTime? issueDate = null, Guid[] fundIds = null, Guid? statusId = null, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null);
        /// <summary>
        /// Unposting takes a single nullable consolidated bill id, unlike the array that posting
        /// takes, and returns a List&lt;string&gt;. recalculateInterest and leavePaymentsOnPreBill
        /// both default to false.
        /// </summary>
        List<string> UnpostInvoices(Guid[] invoiceIds, Guid? consolidatedBillId = null, bool recalculateInterest = false, bool leavePaymentsOnPreBill = false);
        /// <summary>
        /// Attachment and parent ids are strings here, and getClientPortalCopy defaults to false.
        /// The mail form identifies an attachment by email id and an int index instead.
        /// </summary>
        CBFileInfo GetAttachmentInfo(string attachmentId, string parentId = null, bool getClientPortalCopy = false);
        CBFileInfo GetMailAttachmentInfo(string emailId, int index);
        CBNavBar GetNavigationBar();
        NavBarActionList GetActionList();
        int GetClientObjectType(int billableObjectType, int clientFieldId);
        string GetIconBase64(int objectType, IconType type);
        int GetClosestActivity(Guid resultSetId, string date, string dateUtc);
        object GetFieldValue(Guid objectId, int objectType, int itemType);
        /// <summary>
        /// There are three overloads by key type: enum key with enum subkey, enum key with string
        /// subkey, or both strings. userid is a string defaulting to empty, although users are
        /// Guids in most other members.
        /// </summary>
        string GetServerRegistryValue(RegistryKeys key, RegistrySubkeys subkey, string userid = "");
        string GetServerRegistryValue(RegistryKeys key, string subkey, string userid = "");
        string GetServerRegistryValue(string key, string subkey, string userid = "");
        CBKeyValuePair[] GetServerRegistryValues(string key);
        ServerRegistrySetting[] GetServerRegistryValuesAllUsers(string key, string subkey);
        /// <summary>
        /// The setters come in three families, each with the same three key shapes.
        /// SetServerRegistryValue takes no user, while SetServerRegistryValueByUser and
        /// AdminSetRegistryKeyValueByUser put the string userid first.
        /// </summary>
        void SetServerRegistryValue(RegistryKeys key, RegistrySubkeys subkey, string value);
        void SetServerRegistryValue(string key, string subkey, string value);
        void SetServerRegistryValueByUser(string userid, RegistryKeys key, RegistrySubkeys subkey, string data);
        void SetServerRegistryValueByUser(string userid, RegistryKeys key, string subkey, string data);
        void SetServerRegistryValueByUser(string userid, string key, string subkey, string data);
        void AdminSetRegistryKeyValueByUser(string userid, RegistryKeys key, RegistrySubkeys subkey, string data);
        void AdminSetRegistryKeyValueByUser(string userid, RegistryKeys key, string subkey, string data);
        void AdminSetRegistryKeyValueByUser(string userid, string key, string subkey, string data);
        /// <summary>
        /// The plural setter writes a whole CBKeyValuePairCollection under one key, with enum-key
        /// and string-key overloads.
        /// </summary>
        void SetServerRegistryValues(RegistryKeys key, CBKeyValuePairCollection values);
        void SetServerRegistryValues(string key, CBKeyValuePairCollection values);
        /// <summary>
        /// Typed readers exist for string, bool, int and enum values, each keyed by the
        /// MesaSysSettingsKeys enum or by a string. The bool reader defaults defaultVal to false,
        /// but the int and enum readers require the caller to supply it.
        /// </summary>
        string GetServerSetting(MesaSysSettingsKeys key);
        string GetServerSetting(string key);
        bool GetServerSettingBool(MesaSysSettingsKeys key, bool defaultVal = false);
        bool GetServerSettingBool(string key, bool defaultVal = false);
        /// <summary>
        /// T is inferred from defaultVal, so GetServerSettingEnumerator(key, SomeEnum.Value) needs
        /// no explicit type argument. The struct and IConvertible constraints admit every enum type
        /// and also numeric types such as int.
        /// </summary>
        T GetServerSettingEnumerator<T>(MesaSysSettingsKeys key, T defaultVal) where T : struct, IConvertible;
        T GetServerSettingEnumerator<T>(string key, T defaultVal) where T : struct, IConvertible;
        int GetServerSettingInt(MesaSysSettingsKeys key, int defaultVal);
        int GetServerSettingInt(string key, int defaultVal);
        /// <summary>
        /// The object key is a nullable Guid with no default. GetMultipleObjectThenSystemSetting
        /// takes a list of object ids and returns one collection for all of them.
        /// </summary>
        string GetObjectSetting(Guid? key, string objectkey, string objectsubkey);
        string GetObjectThenSystemSetting(Guid? objectId, string objectKey, string objectSubKey);
        CBKeyValuePairCollection GetMultipleObjectThenSystemSetting(List<Guid> objectIds, string objectKey, string objectSubKey);
        /// <summary>
        /// objectSubKey defaults to null for both the existence check and the delete, so a call
        /// with only the key addresses the key without a subkey.
        /// </summary>
        bool ObjectSettingExists(string objectKey, string objectSubKey = null);
        void DeleteObjectSettingsByKey(string objectKey, string objectSubKey = null);
        /// <summary>
        /// Returns the payment's Guid and reports error text through out errorMsg.
        /// SavePaymentUnallocatedByPayment below takes the same PaymentCredit and unlock flag but
        /// returns nothing.
        /// </summary>
        Guid SavePaymentCredit(PaymentCredit pcObject, bool unlockUnallocation, bool fromPaymentProcessor, out string errorMsg);
        void SavePaymentUnallocatedByPayment(PaymentCredit pcObject, bool unlockUnallocation);
        /// <summary>
        /// allowTrustOverdraw, onlyValidate and isSaveBeforeVoid all default to false. The check
        /// variant below defaults canSaveCheckNumber to false and checkNumber and notes to empty
        /// strings.
        /// </summary>
        CBObjectData SaveTrustTransaction(AccountTransaction transaction, string notes, bool allowTrustOverdraw = false, bool onlyValidate = false, bool isSaveBeforeVoid = false);
        Guid SaveTrustTransactionCheck(AccountTransaction transaction, bool canSaveCheckNumber = false, string checkNumber = "", string notes = "");
        /// <summary>
        /// Unlike most save members here, onlyValidate has no default and sits before the out
        /// errorMsg, so every call states it. doNotSaveCheck defaults to false.
        /// </summary>
        Refund SaveRefund(Refund refund, bool onlyValidate, out string errorMsg, bool doNotSaveCheck = false);
        void Set_updateNavBar(NavBar[] navBar);
        void Set_deleteNavBar(int[] id);
        void Set_updateSupernovaNavBar(bool isSharepointEnabled, bool isEmailsEnabled);
        /// <summary>
        /// param1 and param2 default to empty strings and bypassCustomizePermission to false, in
        /// both the enum-keyed and string-keyed overloads.
        /// </summary>
        void SetServerSetting(MesaSysSettingsKeys key, string value, string param1 = "", string param2 = "", bool bypassCustomizePermission = false);
        void SetServerSetting(string key, string value, string param1 = "", string param2 = "", bool bypassCustomizePermission = false);
        /// <summary>
        /// data is typed object, so any value can be passed, and usedefault defaults to false.
        /// </summary>
        void SetObjectSetting(Guid? key, string objectkey, string objectsubkey, object data, bool usedefault = false);
        void SetUnallocatedIdForBillingPaymentDistribution(Guid distributionId, int unallocatedId);
        void SetUnallocatedIdForVendorBillPaymentDistribution(Guid distributionId, int unallocatedId);
        /// <summary>
        /// subtype defaults to -1 and pageSize to 0.
        /// </summary>
        ListItem[] GetSuggestions(int objectType, string text, int subtype = -1, int pageSize = 0);
        string ObjectGetTableName(int objectType);
        /// <summary>
        /// The first overload is chosen by an ObjectVisibility first argument. The other two start
        /// with a bool and differ in that one also takes an int visibility (default -1) and
        /// getAddressType before its params array.
        /// </summary>
        SchemaObject[] GetObjectTypeList(ObjectVisibility visibility, bool sortByPlural, int[] specificTypes = null, bool getAddressType = false);
        SchemaObject[] GetObjectTypeList(bool sortByPlural, int visibility = -1, bool getAddressType = false, params int[] specificTypes);
        SchemaObject[] GetObjectTypeList(bool sortByPlural, params int[] specificTypes);
        List<CBKeyValuePair> GetObjectTypesForDropDown();
        void SaveFormLayoutName(int formLayoutId, string newName);
        void DeleteFormLayout(int layoutId, int objecttype);
        void DeleteFormLayoutDetail(int formLayoutDetailId);
        /// <summary>
        /// Returns an int for the layout DTO it saves. SaveFormLayoutName, DeleteFormLayout and
        /// SetObjectTypeDefaultLayout all take int layout ids.
        /// </summary>
        int FormDesignerSave(FormLayoutDTO formLayoutDTO);
        void QuickTest();
        void FullExport();
        FullTextSearchResult[] FullTextSearch(string query, CBFullTextSearchMethods method);
        void FullTextSearch_GetFiles(bool newOnly);
        CBKeyValuePair[] GetCreditMemoItem();
        int CheckIfNotesExist(int Id);
        CBKeyValuePair[] GetBillableInsuranceInfo();
        /// <summary>
        /// The filter defaults to null, so GetFieldInfo(type) asks with no filter.
        /// </summary>
        CBFieldData[] GetFieldInfo(int objectType, FieldFilter filter = null);
        void SaveFieldProperties(string fieldId, CBKeyValuePairCollection changedProperties);
        void SaveObjectTypeProperties(int objectType, CBKeyValuePairCollection changedProperties);
        IFormLayout[] GetLayoutsByObjectType(int objectType, int subType);
        /// <summary>
        /// objectId defaults to null and subType to -1. SetLayoutForObject below takes the same
        /// nullable objectId after the layout id.
        /// </summary>
        void SetObjectTypeDefaultLayout(int objectType, int layoutId, Guid? objectId = null, int subType = -1);
        void SetLayoutForObject(int layoutId, Guid? objectId = null);
        bool CheckIfFormNameExits(string formLayoutName);
        ListItem[] GetObjectList(List<Guid> idList);
        bool VerifyImportSettingsExist(Guid importFileGuid);
        void UploadImportBytes(MesaFile mesaFile, UploadFileType fileType);
        void CanAddAttachment(Guid parentId);
        /// <summary>
        /// PrepareForAttachmentUpload returns a Guid, and the byte uploads and
        /// FinalizeAttachmentUpload take an attachment Guid. The raw-bytes overload takes dataSize
        /// as a separate int beside the array, and the other overload takes a MesaFile instead.
        /// </summary>
        Guid PrepareForAttachmentUpload(Guid attachmentId);
        void UploadAttachmentBytes(Guid attachmentId, UploadFileType fileType, byte[] data, int dataSize);
        void UploadAttachmentBytes(MesaFile mesaFile, UploadFileType fileType);
        /// <summary>
        /// The parent id is a string here, with the parent type as an int, and fileSize is a long.
        /// </summary>
        CBItemListInfo CreateAttachmentRecord(string filePath, string name, long fileSize, string parentId, int parentType, CBKeyValuePairCollection fieldsToSet);
        /// <summary>
        /// Two DeleteObject overloads: a void one with onlyValidate, and a bool one with an out
        /// deleteMessage plus confirmedDelete (default true) and onlyValidate. DeleteObject(id)
        /// binds to the void form. DeleteObjects follows the same pattern, with isDeleteBackground
        /// in place of onlyValidate on the bool form.
        /// </summary>
        void DeleteObject(Guid objectId, bool onlyValidate = false);
        bool DeleteObject(Guid objectId, out string deleteMessage, bool confirmedDelete = true, bool onlyValidate = false);
        void DeleteObjects(List<Guid> objectIds);
        bool DeleteObjects(List<Guid> objectIds, out string deleteMessage, bool confirmedDelete = true, bool isDeleteBackground = false);
        string CheckPracticePacksExportPassword(string userPWTocheck);
        string ExportAllSchema(bool removeInvalidQueries);
        ImportSettingsModel ExportSpecifiedSchema(PracticePacksExportRequirementsModel requiredSchema);
        string GetDeleteConfirmationMessages(List<Guid> objectIds);
        void ForceDeleteUser(Guid userId);
        /// <summary>
        /// Each collision member takes the model as an XML string and returns a string. There is
        /// one member per kind: objects, fields, queries, doc-merge templates, email-merge
        /// templates, workflows and form layouts.
        /// </summary>
        string GetObjectCollisions(string modelXml);
        string GetFieldCollisions(string modelXml);
        string GetQueryCollisions(string modelXml);
        string GetDocMergeTemplateCollisions(string modelXml);
        string GetEmailMergeTemplateCollisions(string modelXml);
        string GetWorkflowCollisions(string modelXml);
        string GetFormLayoutCollisions(string modelXml);
        string GetImportSettingsModelBySchemaId(string schemaId);
        string GetOriginalImportSettingsModelBySchemaId(string schemaId);
        void SaveImportSettingsModel(string modelXml, string schemaId);
        /// <summary>
        /// The model is saved either whole through SaveImportSettingsModel or one piece at a time
        /// here. Each piece is sent with the same schemaId and an isFirstSave flag.
        /// </summary>
        void SavePieceOfImportSettingsModel(string modelXmlPiece, string schemaId, bool isFirstSave);
        void WriteImportSettingsModelFromOriginal(string schemaId);
        void DeleteImportSettingsModel(string schemaId);
        /// <summary>
        /// The link bool chooses the direction. The targets are a params array, so
        /// LinkObjects(main, true) passes an empty array rather than null.
        /// </summary>
        void LinkObjects(Guid mainObject, bool link, params Guid[] objectsToLink);
        /// <summary>
        /// isDuplicateCheck is optional but comes before the params array. A positional call that
        /// passes strings must also write that bool, as in LinkMultipleObjects(id, true, false,
        /// "a"), because C# cannot skip an optional parameter positionally.
        /// </summary>
        void LinkMultipleObjects(Guid resultId, bool link, bool isDuplicateCheck = false, params string[] objectsToLink);
        /// <summary>
        /// The validating form names its time argument universalDateTime and requires resetAll. The
        /// plain ReplaceMultipleFields names it universalTime and defaults resetAll to false, so
        /// named-argument calls cannot be swapped between them.
        /// </summary>
        MultiSelectValidationResult ValidateAndReplaceMultipleFields(Guid resultId, int rowCount, int objectType, int parentFieldType, int itemType, string selectedValue, string universalDateTime, bool resetAll);
        void ReplaceMultipleFields(Guid resultId, int rowCount, int objectType, int parentFieldType, int itemType, string selectedValue, string universalTime, bool resetAll = false);
        void MultiSelectSetLayoutId(Guid resultId, int rowCount, int objectType, int layoutId);
        /// <summary>
        /// The new value is typed object, and the two field types are int item types of the same
        /// object type.
        /// </summary>
        void Set_UpdateField1AndStoreInField2(Guid resultId, int field1Type, int field2Type, object newField1Value);
        void Set_UpdateBillingTablesByResultSet(Guid resultId, int objectType);
        /// <summary>
        /// The test send defaults serverLevel to false, and SetDefaultMailServerSettings defaults
        /// updatePassword to false. Changing the password therefore needs that flag set explicitly.
        /// </summary>
        void SendTestEmail(UserMailServerSettings settings, bool serverLevel = false);
        void SetDefaultMailServerSettings(UserMailServerSettings settings, bool updatePassword = false);
        UserMailServerSettings GetDefaultMailServerSettings();
        Guid[] GetObjectIdsByFieldValueFromFilteredList(Guid resultId, string[] fields);
        ListItem[] GetRecentList();
        CBFormCell GetFieldCellLayout(string fieldId, FormLayoutPropertiesDTO[] propertyValues);
        /// <summary>
        /// Both the Get and Find forms require secureUrls. Get returns one member or company and
        /// Find returns an array.
        /// </summary>
        LinkedInMember GetLinkedInMember(Guid contactId, bool secureUrls);
        LinkedInMember[] FindLinkedInMember(Guid contactId, bool secureUrls);
        LinkedInCompany GetLinkedInCompany(Guid companyId, bool secureUrls);
        LinkedInCompany[] FindLinkedInCompany(Guid companyId, bool secureUrls);
        #endregion

        #region SECURITY RELATED
        bool IsLoggedIn();
        /// <summary>
        /// Permission checks take three shapes: a UserPermissions value, an int license type, or a
        /// string key and subkey. ThrowIfNotPermitted later takes the same string key and subkey
        /// pair plus an optional actionTaken.
        /// </summary>
        bool HasPermissions(UserPermissions permission);
        bool GetUserPaidFeatureLicense(int licenseType);
        bool GetPerUserPermission(string permissionKey, string PermissionSubKey);
        void SetTemplateInactive(Guid objectid, bool inactive);
        void SetInactive(Guid objectId, bool inactive);
        #endregion
        /// <summary>
        /// Besides the bool result, errorMessage, minorErrorsList and o365SyncError come back as
        /// outs, and all three must be assigned by an implementation that returns normally. Dates
        /// are strings here, and occurrenceDate defaults to null.
        /// </summary>
        bool CompleteActivity(Guid activityId, string status, string completeDate, string historyText, out string errorMessage, out string[] minorErrorsList, out string o365SyncError, string occurrenceDate = null, bool onlyValidate = false);
        void ReopenActivity(Guid activityId);
        RelatedFilterModel GetRelatedFilter(int objectType);
        void SetRelatedFilter(RelatedFilterModel filter);
        CBChartResponse GetChartDataById(Guid chartID);
        /// <summary>
        /// The category and series values are typed object, so a caller passes whatever the chart's
        /// values are without a conversion fixed by this signature.
        /// </summary>
        CBChartFindResultsResponse GetChartFindResults(Guid chartID, object CategoryValue, object SeriesValue);
        bool GetChartCanDeleteQuery(Guid chartId, int queryId);
        IFormLayout GetHomePageLayout(int objectType, int layoutId);
        IFormLayout[] GetHomePageLayoutList();
        void CheckFindResultsExists();
        /// <summary>
        /// Returns an int for the layout it saves; GetHomePageLayout reads one back by object type
        /// and int layoutId.
        /// </summary>
        int SaveHomePageLayout(IFormLayout layout);
        CustomViewInfo[] GetCustomViews(int objectType, TabularViewType viewtype);
        StoredQueryInfo[] GetStoredQueries(int objectType, bool getPublicQueries);
        MesaChartSettingsBase[] GetAllChartsByObjectType(int objectType);
        MesaChartSettingsBase GetChartSettingsBase(Guid chartId);
        /// <summary>
        /// The whole list of views is saved at once for an object type and view type. isDefaultList
        /// has no default.
        /// </summary>
        void SaveCustomViews(int objectType, TabularViewType viewType, CustomViewInfo[] customViewList, bool isDefaultList);
        void AddChartWidgetToDashboard(int formLayoutId, Guid chartId);
        void AddFormulaWidgetToDashboard(int formLayoutId, int formulaId);
        void AddCalendarWidgetToDashboard(int formLayoutId, bool isAppointmentWidget);
        /// <summary>
        /// The validator covers the inputs of the three add members: chart Guid, formula int
        /// (default -1) and appointment flag (default false). chartId has no default, so a formula
        /// or calendar check still passes a Guid.
        /// </summary>
        string ValidateAddWidgetToDashboard(int formLayoutId, Guid chartId, int formulaId = -1, bool isAppointmentsWidget = false);
        ObjectSearchSettings GetObjectTypeSearchSettings(int objectType, bool isGlobalConflictCheck = false);
        void SortSearchObjects(int[] sortedObjectTypes);
        void SaveFieldSearchSettings(int objectType, string[] fieldIds);
        /// <summary>
        /// The save returns the settings array, so a caller should use the returned array.
        /// isGlobalConflictCheck defaults to false, as in the reader above.
        /// </summary>
        ObjectSearchSettings[] SaveSearchSettings(ObjectSearchSettings[] searchSettings, bool isGlobalConflictCheck = false);

        #region SEARCH METHODS
        SearchViewSettings GetSearchTypes(bool isConflictCheck = false);
        SearchViewSettings GetConflictCheckTypes();
        /// <summary>
        /// searchObject is typed object and defaults to null.
        /// </summary>
        ListFilterResults RunSearch(int objectType, string searchValue, object searchObject = null);
        FilterResultWithObjectType[] RunGlobalSearch(int objectType, string searchValue);
        Guid SearchRelatedItems(int objectType, int searchInactive, string searchValue, Guid resultsid, out int rowCount);
        /// <summary>
        /// Returns a result-set Guid with the count in out rowCount. The inactive and candidate
        /// switches are ints defaulting to 0, not bools.
        /// </summary>
        Guid RunSearchObjects(int objectType, string searchValue, out int rowCount, int inActiveFlag = 0, int isCandidateFlag = 0);
        /// <summary>
        /// The conflict check returns an initial result, and Get_ConflictCheck_ItemPage takes a
        /// resultsId with startIndex and pageSize for further pages.
        /// </summary>
        ConflictCheckSearchInitialResult RunConflictCheckSearch2(string searchValue, int inActiveFlag = 0);
        ConflictCheckSearchResultItem[] Get_ConflictCheck_ItemPage(Guid resultsId, int startIndex, int pageSize);
        FilterResultForObjectTab[] SplitResultsByObjectType(Guid resultsId);
        SearchFilterField[] GetSearchFilters(SearchFilterCriteria filterCriteria);
        #endregion

        #region TIMEKEEPING
        TimeSheetModels.TimeSheetEntryLine[] GetTimeSheetTimeEntries(TimeSheetFilter filter);
        TimeSheetModels.TimeSheetMonthData GetTimeEntriesMonthData(TimeSheetFilter filter);
        decimal GetBillingGroupOrTimekeeperRate(Guid groupOrUserId);
        List<CBKeyValuePair> GetBillingGroupList();
        /// <summary>
        /// getTimekeepersList defaults to false for both the list and the single-group reader, so
        /// the timekeepers must be asked for explicitly.
        /// </summary>
        List<BillingGroupModel> GetBillingGroups(bool getTimekeepersList = false);
        BillingGroupModel GetBillingGroup(Guid groupId, bool getTimekeepersList = false);
        void DeleteBillingGroup(Guid groupId);
        BillingGroupModel UpdateBillingGroup(BillingGroupModel model);
        /// <summary>
        /// Several deletes have a paired Will…ImpactRates predicate taking the same id. This one
        /// matches DeleteBillingGroup, and WillDeleteRateTableImpactRates and
        /// WillDeleteRateTableVersionImpactRates match the table and version deletes below.
        /// </summary>
        bool WillDeleteBillingGroupImpactRates(Guid groupId);
        #endregion
        int GetRateTableVersionsCount(Guid rateTableId);
        List<BillingRateTable> GetBillingRateTables();
        BillingRateTable GetBillingRateTable(Guid tableId);
        /// <summary>
        /// The using-object count comes back in out totalRows, and loadAll defaults to false.
        /// </summary>
        List<NameGuidType> GetObjectsUsingRateTable(Guid tableId, out int totalRows, bool loadAll = false);
        Guid GetDefaultRateTableIdForObject(Guid objectId);
        /// <summary>
        /// The effective date is nullable with no default.
        /// </summary>
        DefaultRateTableChangeStatistics[] GetDefaultRateTableChangeStatistics(DateTime? effectiveDate);
        bool GetAnyMattersLosingExceptions(Guid? clientId);
        /// <summary>
        /// Takes the same four nullable Guid filters, in the same order, as the trailing filters of
        /// UpdateTimeEntryRates. One set of values can be passed to both.
        /// </summary>
        bool WillParamUpdateTimeEntryRates(Guid? objectId = null, Guid? userId = null, Guid? groupId = null, Guid? rateTableId = null);
        BillingRateTable GetDefaultBillingRateTable();
        void DeleteBillingRateTable(Guid tableId);
        bool WillDeleteRateTableImpactRates(Guid tableId);
        BillingRateTable UpdateBillingRateTableNameAndId(BillingRateTable model);

        /// <summary>
        /// filter defaults to RateTableVersionsFilter.All, and the version readers default
        /// getMissingTimekeepers to false.
        /// </summary>
        List<BillingRateTableVersion> GetBillingRateTableVersions(Guid tableId, RateTableVersionsFilter filter = RateTableVersionsFilter.All);
        BillingRateTableVersion GetBillingRateTableVersion(Guid versionId, bool getMissingTimekeepers = false);
        BillingRateTableVersion GetBillingRateTableCurrentVersion(Guid tableId, bool getMissingTimekeepers = false);
        void DeleteBillingRateTableVersion(Guid versionId);
        bool WillDeleteRateTableVersionImpactRates(Guid versionId);
        BillingRateTableVersion UpdateBillingRateTableVersion(BillingRateTableVersion model);

        List<BillingRateTableEntry> GetBillingRateTableEntriesByVersion(Guid versionId);
        List<BillingRateTableEntry> GetBillingRateTableEntriesForNewVersion(Guid rateTableId);
        /// <summary>
        /// usesDefault is an out bool that sits before the optional getDefaultTable (false),
        /// because out parameters cannot be optional.
        /// </summary>
        List<BillingRateTableEntry> GetBillingRateTableEntriesByObject(Guid objectId, Guid versionId, out bool usesDefault, bool getDefaultTable = false);
        BillingRateTableFormModel GetBillingRateTableFormModel(Guid objectId);
        BillingRateTableEntry GetBillingRateTableEntry(Guid entryId);
        void DeleteBillingRateTableEntry(Guid entryId);
        /// <summary>
        /// clientId defaults to null, so DeleteMatterRateTableExceptions() is called with no
        /// client.
        /// </summary>
        void DeleteMatterRateTableExceptions(Guid? clientId = null);
        BillingRateTableEntry UpdateBillingRateTableEntry(BillingRateTableEntry model);
        RateTableExceptionsModel UpdateRateTableExceptions(RateTableExceptionsModel model);
        /// <summary>
        /// Only option is required. overrideManual defaults to false, the four id filters to null,
        /// and timeEntryIds to null.
        /// </summary>
        void UpdateTimeEntryRates(RateTableChangeOption option, bool overrideManual = false, Guid? objectId = null, Guid? userId = null, Guid? groupId = null, Guid? rateTableId = null, List<Guid> timeEntryIds = null);
        /// <summary>
        /// Takes two separate models, one for the default change and one for the rate update, in a
        /// single call.
        /// </summary>
        void ChangeDefaultRateTableAndUpdateTimeEntryRates(ChangeDefaultRateTableModel defaultRateTableModel, UpdateTimeEntryRatesModel timeEntryRatesModel);

        #region TIMERS
        /// <summary>
        /// Each timer start and stop member returns a different type. StopTimeExpenseTimers returns
        /// a bool, StartTimer a string, StartGlobalTimer a Guid, and StopGlobalTimer a decimal.
        /// </summary>
        bool StopTimeExpenseTimers();
        string StartTimer(Guid timeExpenseId);
        Guid StartGlobalTimer(Guid timerId);
        /// <summary>
        /// Starts the ATC Timer.
        /// </summary>
        /// <param name="timerId">If one already exists to be activated, provide the Id. 
        /// If null, it will create a new timer.</param>
        /// <param name="description">Description to begin using for timer description.</param>
        /// <param name="timerTier">CBActivityTimerType. 0 - Activity, 1 - Daily Report, 2 - 2 Minute Mark</param>
        /// <param name="type">Timer Type.</param>
        Guid StartATCTimer(Guid? timerId, string description = null, int timerTier = (int) CBActivityTimerType.Activity, int type = 0);
        /// <summary>
        /// keepActive has no default here, unlike StopATCTimer where it defaults to false, so each
        /// call states it.
        /// </summary>
        decimal StopGlobalTimer(Guid timerId, bool keepActive);

        /// <summary>
        /// Stops an ATC timer, and optionally restarts it. Also will save the activity to the database.
        /// </summary>
        /// <param name="timerId">Timer's Id.</param>
        /// <param name="keepActive">true - ATC Timer stays in "running" state, and will be available like normal. The timer will update the billing entry even if startDate is not saved.  
        /// false - ATC Timer will stop running, and will be not be visible in any ATC lists.</param>
        /// <param name="linkedObjectId">The linking source object. e.g. Activity - this can be null.</param>
        /// <returns>Hours tracked by the timer.</returns>
        decimal StopATCTimer(Guid timerId, bool keepActive = false, bool saveEvent = true, Guid? linkedObjectId = null);
        BillableTimer GetActiveTimer();
        void SaveEntryToTimer(Guid timerId, Guid entryGuid);
        /// <summary>
        /// isFlag is a nullable bool with no default, so a caller can pass null. The description is
        /// passed alongside the billable id.
        /// </summary>
        void SaveBillableIdToTimer(Guid timerId, Guid billableId, string description, bool? isFlag);
        void SaveDescriptionToTimer(Guid timerId, string description);
        #endregion

        #region UTILITIES
        ListFilterResults GetObjectsByFieldValue(int objectType, string[] searchFields, string searchValue);
        CBFieldData[] GetFieldInformationByType(CBKeyValuePairCollection fieldTypes);
        DataTable GetFieldInformation(int objecttype, bool filterOutformulas);
        StoredQuery GetStoredQueryById(int queryId);
        StoredQuery GetReportDefaultQueryForObjectType(int objectType);
        StoredQuery GetStoredQueryDetailById(int queryId);
        /// <summary>
        /// Stored queries can be run by int id or by a StoredQuery object, each with an offset
        /// defaulting to 0. SaveStoredQuery returns the int id used by the id-based members.
        /// </summary>
        CBChartFindResultsResponse RunStoredQueryById(int queryId, int offset = 0);
        CBChartFindResultsResponse RunStoredQueryByQuery(StoredQuery storedQuery, int offset = 0);
        CBChartFindResultsResponse RunStoredQueryForOutlook(string args, string filter);
        int SaveStoredQuery(StoredQuery storedQuery);
        void DeleteStoredQuery(int queryId);
        void DisposeTestObjects(ObjectIdsByType objectIdsByType);
        /// <summary>
        /// isAdminView defaults to false, and itemTypes is a single string defaulting to empty.
        /// </summary>
        SearchField[] GetSearchFields(int objectType, bool isAdminView = false, string itemTypes = "");
        DropDownInformation GetSearchDropDownValues(int objectType, int itemType);
        /// <summary>
        /// The filtered form takes a searchId Guid where GetSearchDropDownValues takes none; both
        /// then take the object and item type.
        /// </summary>
        DropDownInformation GetFilteredDropDownValues(Guid searchId, int objectType, int itemType);
        #endregion

        #region CALENDAR WIDGET
        CBActivityGroup[] GetActivityGroups(bool allObjects, int filterProfileId);
        /// <summary>
        /// Takes the result-set Guid with startIndex and pageSize. timezone defaults to an empty
        /// string here, unlike the named zone SaveActivity defaults to, and
        /// customListSettingsObjectType and profileId default to 0.
        /// </summary>
        CBActivity[] GetActivityPage(Guid resultsId, int startIndex, int pageSize, bool includeGroups, ActivityUserFilter userFilter, List<string> moreFields, int customListSettingsObjectType = 0, string timezone = "", int profileId = 0);
        RecurrenceSettings GetRecurrenceInfo(Guid Id);
        List<OccurrenceModel> GetRecurringDates(DateTime startDate, DateTime endDate);
        /// <summary>
        /// The exception member carries its own utcOffset beside the CBActivity.
        /// </summary>
        void InsertUpdateRecurrenceException(CBActivity ActivityExceptionInfo, int utcOffset);
        void DeletedRecurrenceException(Guid recurrenceActivityId);
        void UpdateRecentItemsForActivity(Guid objectId, string occurrenceDate);
        void DeleteBrokenRecurrenceInfo(Guid ObjectId, CBActivity ActivityExceptionInfo);
        void SaveActivityFilter(CalendarFilterInfo filter, string Name);
        ListPickerModel GetActivityFilter_Groups(bool includeInactive, int objectType = 0);
        ListPickerModel GetActivityFilter_LinkedTypes();
        void SaveActivityFilter_Groups(ListPickerModel objectGroups);
        /// <summary>
        /// Saving returns the int profile id, which GetCalendarFilterProfile and
        /// DeleteCalendarFilterProfile take.
        /// </summary>
        int SaveCalendarFilterProfile(CalendarFilterProfileModel model);
        bool DeleteCalendarFilterProfile(int filterProfileId);
        CalendarFilterProfileModel GetCalendarFilterProfile(int filterProfileId);
        CBKeyValuePair[] GetExistingCalendarFilterProfiles();
        int GetCustomUsersFilterProfileId();
        #endregion
        /// <summary>
        /// These overloads are told apart by their parameters, not their return types, which C#
        /// ignores when picking an overload. UploadResultSet(list) returns a Guid and
        /// UploadResultSet(resultsId, list) returns an int.
        /// </summary>
        Guid UploadGuidsToResultSet(List<Guid> guids, Guid resultsId);
        Guid UploadResultSet(List<Guid> objectList);
        int UploadResultSet(Guid resultsId, List<Guid> objectList);
        ObjectListResult ObjectListRequest(ObjectListRequest request);
        Dictionary<Guid, decimal> GetTrustTransactionBalances(Guid resultsId);
        string GetFieldDisplayValue(object val, string fieldId, string format = "");
        string GetFieldDisplayValue(object val, int objectType, int itemType, string format = "");
        /// <summary>
        /// The ranges are a params array, so CopyResultSet(id) passes an empty array. The copy
        /// comes back as a FilterResult.
        /// </summary>
        FilterResult CopyResultSet(Guid resultsId, params IndexRange[] rangesToCopy);
        Guid[] GetResultSetObjectIds(Guid resultsId);
        int GetNumberOfPreBills(Guid resultsId);
        /// <summary>
        /// Both counts, total and edited, come back through outs.
        /// </summary>
        void SetResultSetInactive(Guid resultsId, bool inactive, out int totalRecords, out int editedRecords);
        void DeleteWithResultSet(Guid resultsId);
        /// <summary>
        /// The full DeleteWithResultSet returns nothing directly and reports through four outs:
        /// totalRecords, DeletionInfoModel, inBackground and errorMessage. isUserAction defaults to
        /// false, and the one-argument overload has none of these outputs.
        /// </summary>
        void DeleteWithResultSet(Guid resultsId, out int totalRecords, out DeletionInfoModel DeletionInfoModel, out bool inBackground, out string errorMessage, bool isUserAction = false);
        BasicObject[] GetObjectsByPhoneNumber(string phoneNumber, int objectType);
        ListFilterResults GetObjectsByFieldsAndValues(int searchedObjectType, CBKeyValuePairCollection searchFieldAndValue, SearchType searchType, int objectType);
        ListFilterResults GetObjectsByMergingResults(int objectType, List<Guid> resultsToMerge, MergeType mergeType, bool deleteAfterMerge = true);
        BasicObject[] GetLinkedObjects(Guid resultsId, bool includeDependantObjects);
        Role[] GetRoles(RoleType type, bool includeInactive);
        bool VerifyObjectOwnership(Guid objectId, Guid ownerId);
        SecuritySettings GetSecurityForObject(Guid objectId, int objectType);
        void SetSecurity(SecuritySettings settings);
        void CreateCustomSecurityProfile(ProfileList[] list, string Name);
        void SaveCustomSecurityProfile(ProfileList[] list);
        void SaveGroupList(int profileid, List<Guid> groups);
        GroupInfo[] GetGroupList(int profileid);
        /// <summary>
        /// The security level is a bool here and in SetSecurityProfile, which returns the profile's
        /// int id.
        /// </summary>
        bool GetSecurityLevel(int profileid);
        void SaveSecurityGrid(List<ObjectSecurity> security, int profileid);
        ObjectSecurity[] LoadSecurity(Guid userid, int profileid);
        ObjectSecurity[] LoadObjectTypes();
        ProfileList[] ViewSecurityProfileList(int profileid);
        SecurityProfileUser[] ProfileUsers(int profileid);
        int SetSecurityProfile(int profileid, string Name, bool level, string description);
        /// <summary>
        /// records is an int passed with the user ids, profile id and name.
        /// </summary>
        void ApplySecurityProfile(List<Guid> userids, int profileid, string name, int records);
        void UpdateBillingEntriesSecurity(int profileid);
        /// <summary>
        /// GetSecurityProfileList is overloaded: with an int profileid it returns one ProfileList,
        /// and with no arguments it returns a SecurityProfile array.
        /// </summary>
        ProfileList GetSecurityProfileList(int profileid);
        DefaultSecurityByObject[] GetDefaultSecurityForUser(Guid userid);
        SecurityProfile[] GetSecurityProfileList();
        void DeleteSecurityProfile(int profileid);
        CBUserSecuritySettings GetCBUserSecuritySettings(Guid userid);
        CBUserSecuritySettings GetProfileSecuritySettings(int profileid);
        UserPermission[] GetProfilePermissions(int profileid);
        void SaveProfilePermissions(List<UserPermission> permissions, CBUserSecuritySettings settings, int profileid);
        /// <summary>
        /// onlyValidate has no default here, so a check-only call passes true and a real change
        /// passes false.
        /// </summary>
        void ChangePassword(string oldPassword, string newPassword, bool onlyValidate);
        void VerifyTempdb();
        CBKeyValuePair[] GetRelatedTabItemCounts(Guid objectId, int objectType);
        CBEditRelatedItems GetRelatedTabSettings(int objectType);
        void SaveRelatedTabSettings(CBEditRelatedItems settings);
        /// <summary>
        /// customViewId and gridId default to -1, defaultType to ListDefault.NotSet, and
        /// includeDropDowns to false.
        /// </summary>
        CBCustomizeListModel GetCustomListSettings(int objectType, TabularViewType viewType, int customViewId = -1, ListDefault defaultType = ListDefault.NotSet, int gridId = -1, bool includeDropDowns = false);
        void SetCustomListSettings(CBCustomizeListModel listSettings);
        CBCustomizeListSettings GetTabularListSettings(int objectType, TabularViewType viewType);
        void SetTabularListSettings(CBCustomizeListSettings settings);
        DataSet Get_TabularViews(int objectType, TabularViewType viewType);
        DataSet Get_TabularViewDetail(int tablularViewID, int objectType, int viewType, int viewSize);
        DataSet Get_TabularViewColWidthDefaults(string fields, int resolution);
        DataSet Get_AutoCompleteOutlook(int objectType, string searchTerm);
        /// <summary>
        /// Both the DataSet and isDefault are ref, so the caller initialises them and reads them
        /// back after the call.
        /// </summary>
        void Get_DataView(int objectType, ref DataSet dsDataView, ref bool isDefault);
        MapAddressModel[] GetAddresses(Guid resultsId, int objectType, int startIndex, int pageSize);
        SystemFormula[] GetSystemFormulas(int formLayoutId);
        /// <summary>
        /// GetSystemFormula(5) binds to the one-parameter overload below. C# prefers a candidate
        /// that needs no omitted optional argument over this one, which would need formLayoutId's
        /// default of -1.
        /// </summary>
        SystemFormula GetSystemFormula(int formulaId, int formLayoutId = -1);
        SystemFormula GetSystemFormula(int formulaId);
        /// <summary>
        /// Returns the int id that GetSystemFormula, DeleteSystemFormula and CalculateFormula take.
        /// </summary>
        int SetSystemFormula(SystemFormula formula);
        void DeleteSystemFormula(int formulaId);
        string CalculateFormula(int formulaId);
        QuickLink[] GetQuickLinks();
        /// <summary>
        /// The log range is given as two strings beside the DataTableRequestModel.
        /// </summary>
        SystemLogModel GetSystemLogs(DataTableRequestModel requestModel, string startDate, string endDate);
        WorkflowMyTask[] GetWorkflowTasks();
        WorkflowActionViewModel[] GetWorkflowActions(Guid objectId, int objectType);
        WF_SubissionResult Set_Workflow_Kill(Guid objectId);
        WorkflowStatusLogItem[] Get_WorkflowHistory(Guid objectId);
        /// <summary>
        /// Parameter names are capitalised (ObjectId, WorkflowId), so named arguments must match
        /// that casing. Workflow_TakeAction and Set_Workflow_Kill return a WF_SubissionResult.
        /// </summary>
        void Workflow_Start(Guid ObjectId, int WorkflowId);
        WF_SubissionResult Workflow_TakeAction(List<FieldInformation> fields, int actionId, int statusNodeId);
        FieldInformation[] Get_Workflow_ActionFormFields(int actionId, Guid objectId);
        WorkflowDefinition GetWorkflowDetails(int workflowId);
        /// <summary>
        /// isBodyHtml is optional but precedes the params relateTo. To relate objects positionally
        /// a caller must also write that bool, as in SendEmailMessage(s, b, r, false, id1).
        /// SendEmailMessage(s, b, r) passes false and an empty array. The other two overloads take
        /// relateTo as a required List&lt;Guid&gt; after an AttachmentCollection.
        /// </summary>
        Guid SendEmailMessage(string subject, string body, RecipientCollection recipients, bool isBodyHtml = false, params Guid[] relateTo);
        Guid SendEmailMessage(string subject, string body, RecipientCollection recipients, AttachmentCollection attachments, List<Guid> relateTo, bool isBodyHtml = false);
        Guid SendEmailMessage(string subject, string body, string senderName, string senderAddress, RecipientCollection recipients, AttachmentCollection attachments, List<Guid> relateTo, bool isBodyHtml = false);


        #region TRUST ACCOUNTS
        /// <summary>
        /// linkedType is an int and linkedId a Guid, so the transactions are looked up by a typed
        /// link.
        /// </summary>
        AccountTransaction[] Get_TrustAccountTransactions(int linkedType, Guid linkedId);
        AccountSummaryInfo Get_TrustAccountSummary(Guid SearchId);
        MatterDashboard GetBillingEntrySummary(Guid BillableId, bool showPosted, DateTime? billingStartDate = null, DateTime? billingEndDate = null);
        /// <summary>
        /// Balances come back as decimals, looked up by matter Guid or, in the last member, by
        /// trust account int.
        /// </summary>
        decimal Get_RetainerAccountBalance(Guid matterId);
        decimal Get_TrustAccountBalance(Guid matterId);
        decimal Get_TrustAccountBalanceByTrustAccount(int trustAccountId);
        #endregion

        #region PAYMENTS
        /// <summary>
        /// objectId is nullable with no default. Two settings objects come back through outs, and
        /// both must be assigned before a normal return.
        /// </summary>
        void GetGeneralPaymentSettings(Guid? objectId, out GeneralPaymentObjectSettings paymentSettings, out GeneralPaymentObjectSettings globalSettings);
        void SetPaymentProcessorSettings(GeneralPaymentObjectSettings settings, Guid objectId);
        #endregion
        /// <summary>
        /// useDefault and useClient are both required bools beside the settings.
        /// </summary>
        void SetVatTaxObjectSettings(Guid objectId, VatTaxSettingsModel settings, bool useDefault, bool useClient);
        void SetBillGenerationSettings(BillGenerationSettings settings);

        #region BILLING SYSTEM SETTINGS MANAGER
        FilterResult FilterTrustTransactions(TrustTransactionFilter filter);
        bool Get_TransactionIsAppliedDownstream(int trustAccountId, Guid paymentId);
        /// <summary>
        /// The proposed amount is a decimal passed with the transfer id, and the member returns a
        /// bool for that one proposal.
        /// </summary>
        bool ImpendingNegativeBalanceForTrustAccount(Guid transferId, decimal amountToChangeTo);
        Guid GetPaymentIdByTrustTransactionId(Guid transactionId);
        NameGuidType GetClientFromMatterId(Guid matterId);

        List<BillableEventModel> GetBillableEventsForDashboard(BillableEventsDashboardFilter filter, DataTableRequestModel requestModel, out int totalRows);
        /// <summary>
        /// save is required, and utcOffset defaults to 0 in both the billable-event and activity
        /// forms. The activity form also takes a userId.
        /// </summary>
        InvoiceModels.TimeExpense GetTimeExpenseFromBillableEvent(Guid objectId, bool save, int utcOffset = 0);
        InvoiceModels.TimeExpense GetTimeExpenseFromActivity(Guid objectId, Guid userId, bool save, int utcOffset = 0);
        void LinkTimeExpenseToBillableEvent(Guid objectId, Guid entryGuid, Guid userId, Guid matterId);
        void LinkTimeExpenseToActivity(Guid objectId, Guid entryGuid, Guid userId);
        List<APCenterAtAGlanceModel> GetBillableEventsAtAGlance(BillableEventsDashboardFilter filter);
        void ExcludeBillableEvent(Guid objectId, int objectType, Guid userId);
        /// <summary>
        /// Exclusion comes in single and list forms, but inclusion here is single only.
        /// </summary>
        void ExcludeBillableEvents(List<BillableEventsRequest> request); 
        void IncludeBillableEvent(Guid objectId, int objectType, Guid userId);
        #endregion

        #region MATTERS ACCOUNTING
        /// <summary>
        /// GetInvoicesByMatter and RetrieveInvoicesByMatter have the same shape except the third
        /// flag, creatingSOA versus noPrebills, both defaulting to false. hasBalance is a nullable
        /// bool with no default.
        /// </summary>
        Invoice[] GetInvoicesByMatter(Guid matterId, bool? hasBalance, bool creatingSOA = false, DateTime? minDate = null, DateTime? maxDate = null);
        Invoice[] RetrieveInvoicesByMatter(Guid matterId, bool? hasBalance, bool noPrebills = false, DateTime? minDate = null, DateTime? maxDate = null);
        Invoice[] GetInvoicesBalanceForStaticWebCopy(Guid billableId);
        Matter[] Get_Matters(Guid matterId, bool? isBillable);
        #endregion
        #region QUICKVIEW

        FieldInformation[] GetQuickViewFields(Guid objectId, int objectType, QuickFormType formType, Guid parentId, int parentType);
        /// <summary>
        /// The argument slots are generic (two ints, two Guids, two dates, two strings) and none is
        /// optional. The four out… values are ref, so the caller initialises each and reads them
        /// back.
        /// </summary>
        DataSet QuickViewOperation(int operation, int argint1, int argint2, Guid argguid1, Guid argguid2, DateTime argdate1, DateTime argdate2, string argvarchar1, string argvarchar2, ref int outint, ref Guid outguid, ref DateTime outdatetime, ref string outvarchar);

        #endregion
        #region OUTLOOK
        Email GetEmailInformation(Guid emailId);
        List<EmailAddress> GetEmailAddresses(List<Guid> linkedItems, bool primaryOnly);
        /// <summary>
        /// Returns a string and also hands back the link information list and a duplicate flag
        /// through outs.
        /// </summary>
        string EmailAddressGetLinkedItems(Guid emailId, List<string> emailList, out List<EmailAddress> linkInformation, out bool hasDuplicateResults);
        LinkedObject[] EmailAddress_GetAllLinkedItems(List<string> emailAddresses, List<int> linkedTypes, bool includeInactive = false, List<Guid> emailIds = null);
        Attachable[] GetAttachables(string[] emailAddresses, int[] linkedTypes, bool includeInactive = false, List<Guid> emailIds = null);
        OutlookCreateResult CreateOutlookMail(OutlookEmail emailObject);
        string LinkToEmail(string emailId, List<string> emailList);
        bool EmailAddressExists(List<string> emailList);
        Guid AddEmailMessage(Email EmailInformation, int CrcId, DateTime CreateDate);
        #endregion
        #region ATTACHMENTS
        /// <summary>
        /// newCandidateId, existingCandidates and ParsedResumeIsValid are ref, so the caller passes
        /// initialised variables and reads each after the call.
        /// </summary>
        void ParseResumeDocument(Guid attachmentId, bool createCandidate, Guid linkedObjectId, ref Guid newCandidateId, ref List<ListItem> existingCandidates, ref bool ParsedResumeIsValid);
        Attachment_SubmissionResult SanitizeResumeDocument(Guid attachmentId, Guid candidateId);
        Attachment_SubmissionResult AddThirdPartyHtmlResumeDocument(LookupCandidateModel info);
        #endregion

        BasicObject[] GetRelatedObjects(List<Guid> objectIds, int[] objectTypes, ActiveObjects activeObject);
        bool CanConflictCheck(int objectType);
        /// <summary>
        /// Import and utility runs hand back Guids, and the Utils_Run…Import members also give an
        /// out processId. The process members below take a processId Guid for status, cancellation,
        /// clearing and exceptions.
        /// </summary>
        Guid RunImport(Guid settingsId, Guid importFileId);
        ImportSettingsInfo[] ImportGetSettingsFiles(UploadFileType typeOfImport);
        ProcessStatus GetProcessStatus(Guid processId, bool details);
        ProcessStatus GetProcessStatusRepeat(Guid processId);
        void SetProcessStatus(Guid processId, int currentPercent, string message);
        void CancelProcess(Guid processId);
        bool ProcessHasBeenCancelled(Guid processId);
        void ClearProcessStatus(Guid processId);
        /// <summary>
        /// Records a percentage and an error message under the processId, the same pair of values
        /// SetProcessStatus records for normal progress.
        /// </summary>
        void SetProcessException(Guid processId, int percentComplete, string errorMessage);

        Guid RunTagSearch(TagSearch query, out int rowCount);
        Guid RunDailyReportSearch(DailyReportSearch query, out int rowCount);
        /// <summary>
        /// Paging takes resultsId, startRow, pageSize and a viewId. The WithFieldInfo form returns
        /// an ObjectListResult rather than a BasicObject array.
        /// </summary>
        BasicObject[] GetGridPage(Guid resultsId, int objectType, int startRow, int pageSize, int viewId);
        ObjectListResult GetGridPageWithFieldInfo(Guid resultsId, int objectType, int startRow, int pageSize, int viewId);
        int AddResultSetToLineItem(Guid resultsId, int objectType, Guid ItemId, int itemType, int pageSize);

        #region DOCUMENTS/ATTACHMENTS/UPLOADS
        string GetWordDocumentText(Guid attachmentId);
        bool AllowedToCreate(int objectType);
        void ConvertAttachmentDocToDocx(Guid attachmentId);
        /// <summary>
        /// Conversion to PDF returns a CBFileInfo, while the doc-to-docx conversion returns
        /// nothing.
        /// </summary>
        CBFileInfo ConvertAttachmentToPdf(Guid attachmentId);
        string GetTemporaryAttachmentPath(string attachmentId);
        void DeleteTemporaryAttachment(Guid attachmentId);
        /// <summary>
        /// parentObjectId defaults to null, parentItemId to -1 (a long), and sendToSharePoint to
        /// false.
        /// </summary>
        void FinalizeAttachmentUpload(Guid attachmentId, Guid? parentObjectId = null, long parentItemId = -1, bool sendToSharePoint = false);

        /// <summary>
        /// start defaults to 1 and take to -1 here, whereas GetJournalEntries defaults start to 0.
        /// </summary>
        List<FileSystemNodeCollection> GetNodeCollection(string path, int start = 1, int take = -1);
        List<FileSystemNodeCollection> GetMappedNodeCollection(int objectType);
        void RenameItem(long itemId, string newName);
        FileSystemNodeCollection AddNewFolder(string collectionPath, string folderName);
        /// <summary>
        /// itemId is a nullable long defaulting to null, and RenameItem also takes a long item id.
        /// </summary>
        FileSystemNodeCollection GetItem(string path, long? itemId = null);
        void PopulateTypeFolder(int objectType, int queryId, Guid statusId);

        WordAddinSession GetWordSessionInfo(Guid sessionId);
        CBKeyValuePair CheckForPortalFolder(Guid objectId);
        void SetPortalFileRevisionNumber(Guid objectId);
        string GetVirtualPath(Guid? objectId, long? itemId = null);
        #endregion
        void EntityCreatePlaceholder(int newObjectType, Guid newObjectID, Guid relatedToID);
        void UpdateEntity(Guid entityId, int entityType, CBKeyValuePairCollection fieldValues);
        /// <summary>
        /// T appears in no parameter, so the type argument must be written at each call, as in
        /// DeleteEntityById&lt;SomeEntity&gt;(id). GetEntityById&lt;T&gt; and
        /// GetServerSettings&lt;T&gt; have the same requirement; SaveEntity&lt;T&gt; infers T from
        /// its argument.
        /// </summary>
        void DeleteEntityById<T>(int entityId) where T : class, IEntityObject;
        /// <summary>
        /// Both results come back as out arrays and there is no return value.
        /// </summary>
        void MailMergeGetObjectTypesAndSections(out CBTabBarOption[] objectTypes, out string[] sections);
        MailMergeTemplate[] MailMergeGetWordTemplateList(int objectType, bool hidePublicTemplates);
        MailMergeTemplate[] MailMergeGetTemplateRevisions(int templateId, bool includeBaseTemplate);
        MailMergeTemplate MailMergeGetTemplateInfo(int templateId);
        int MailMergeAddUpdateTemplate(MailMergeTemplate template);
        void SetMailMergeTemplateObjectType(int templateId, int objectType);
        void MailMergeDeleteTemplate(int templateId);
        /// <summary>
        /// Reads take a long offset and size and return a MesaFile. Writes take a byte array with
        /// an append flag, so a template can be sent in several calls.
        /// </summary>
        MesaFile GetMergeTemplateData(int templateId, long offset, long size);
        void SetMergeTemplateData(int templateId, byte[] bytes, bool append);
        string PlaceCall(string phoneNumber);
        /// <summary>
        /// Partition ids are nullable ints, so null can be passed and can come back through the out
        /// in the two readers below.
        /// </summary>
        void UpdateUsersDatabasePartition(int? DatabasePartitionId);
        void UpdateObjectsDatabasePartition(Guid objectId, int? databasePartitionId);
        DatabasePartitionItem[] GetDatabasePartitions();
        void GetUserDatabasePartition(out int? databasePartitionId, out string databasePartitionName);
        void GetObjectsDatabasePartition(Guid objectId, out int? databasePartitionId, out string databasePartitionName);
        int GetCurrentMaxForField(int objectType, int itemType);
        CBFileInfo MergeWordDocument(Guid objectId, int templateId);
        Guid MergeAndLinkWordDocument(Guid objectId, int templateId, bool sendToSharePoint = false);
        MergeTemplateInfo[] EMailMergeGetTemplatesList(int objectType, bool hidePublicTemplates, string section);
        string[] EMailMergeGetTemplateSections(int objectType);
        MergeTemplateInfo GetMailMergeBasic(Guid objectId, int templateId);
        MergeTemplateInfo GetMailMergeTemplate(int templateId);
        ActivityFilterResult FilterTaskList(ActivityFilter filter);
        /// <summary>
        /// activityIds is a string array defaulting to null, and GetTask also takes its activity id
        /// as a string although other activity members use Guids.
        /// </summary>
        ActivityAssignment[] GetActivityAssignments(string[] activityIds = null);
        /// <summary>
        /// The result is a System.Tuple, so callers read the task as Item1 and the flag as Item2.
        /// </summary>
        Tuple<ActivityTask, bool> GetTask(string activityId);
        ActivityTaskPage GetTaskListPage(Guid resultsId, int startIndex, int pageSize, int lookupField = -1);
        ActivityTaskPage GetTaskframePage(Guid resultsId, int startIndex, int pageSize);
        KanbanChecklistModel[] GetTaskframeChecklists(Guid activityId);
        KanbanBoardModel[] GetKanbanBoards(bool excludeReadOnly);
        KanbanBoardModel LoadKanbanBoard(Guid boardId);
        void SaveKanbanBoard(KanbanBoardModel board);
        void DeleteKanbanBoard(Guid boardId);
        KanbanUserModel[] GetTaskframeUsers(Guid boardId);
        CBKeyValuePair[] GetKanbanTaskLists(Guid boardId);
        void SetKanbanTaskLists(CBKeyValuePair[] lists, Guid boardId);
        void SetKanbanBoardUsers(KanbanUserModel[] users, Guid boardId);
        void SaveTaskframeChecklists(KanbanChecklistModel[] checklists, Guid activityId);
        /// <summary>
        /// toListPosition is an int index in the target list, and the member returns a string.
        /// </summary>
        string MoveKanbanTask(Guid activityId, Guid toListId, int toListPosition);
        /// <summary>
        /// resultsId is a string here, and the outcome text comes back through out message.
        /// </summary>
        void AddKanbanTasksToList(string resultsId, Guid toListId, out string message);
        void SetListForKanbanTasks(List<Guid> activityIds, Guid listId);
        /// <summary>
        /// The rename is keyed only by the old and new names and takes no board id.
        /// </summary>
        void ChangeKanbanListName(string oldName, string newName);
      
        #region MATTER METRICS
        void SaveMatterMetricSettings(MatterMetricSettings settings);
        void SaveMatterMetricDetailSettings(CBKeyValuePairCollection details);
        MatterMetricSettings GetMatterMetricSettings();
        List<MatterMetricHistoryItem> GetMatterMetricHistory(Guid relatedId);
        /// <summary>
        /// The filter returns a FilterResult, and MatterMetricReportGetPage takes a resultsId with
        /// start and pageSize plus the columns and the filter again. The full-report member takes
        /// the filter and columns without a result set.
        /// </summary>
        FilterResult MatterMetricReportFilter(MatterMetricReportFilter filter);
        MatterMetricReportResponse MatterMetricReportGetPage(Guid resultsId, int start, int pageSize, MatterMetricReportColumn[] columns, MatterMetricReportFilter filter);
        MatterMetricReportResponse MatterMetricsReportGetFullReport(MatterMetricReportFilter filter, MatterMetricReportColumn[] columns);
        MatterMetricSettingsDropDowns GetMatterMetricSettingsDropDowns(int matterSeparatorObjectType);
        CBKeyValuePair[] GetMatterMetricDetailSettings();
        #endregion
        /// <summary>
        /// noLimitDateRange and showLimitPeriod both default to false.
        /// </summary>
        MatterMetricsModel GetMatterMetrics(Guid objectId, int objectType, bool noLimitDateRange = false, bool showLimitPeriod = false);
        void SaveMatterMetrics(MatterMetricsModel matterMetrics);
        void DeleteMatterMetric(int metricId);
        void GetUserEmailAndDisplayName(Guid userId, out string displayName, out string userEmail);

        #region SETTINGS CONTROLLER
        T GetServerSettings<T>() where T : class, new();
        /// <summary>
        /// lookupFields is a params int array, so GetObjectSettings&lt;T&gt;(id) passes an empty
        /// array. T cannot be inferred and must be written. GetMultipleSettings later takes the
        /// same trailing params.
        /// </summary>
        T GetObjectSettings<T>(Guid? objectId, params int[] lookupFields) where T : class, new();
        /// <summary>
        /// SaveServerSettings&lt;T&gt; has no constraint, while GetServerSettings&lt;T&gt; requires
        /// a class with a parameterless constructor. Any type is accepted for saving, but only such
        /// classes can be read back through GetServerSettings.
        /// </summary>
        void SaveServerSettings<T>(T settingsToSave);
        CBSettingsGroup[] GetSysAdminSettings();
        #endregion

        #region FORMULA CALCULATION PROCESS
        /// <summary>
        /// deleteResultSet and unpauseOnCompletion both default to false.
        /// </summary>
        void CalculateFormulasForResultSet(Guid resultsId, bool deleteResultSet = false, bool unpauseOnCompletion = false);
        Guid RecalculateAllFormulas();
        ReceivedMessageStatus GetFormulaLatestMessages(Guid HandleId);
        /// <summary>
        /// PauseFormulaCalculation("note") binds to the one-string overload, and
        /// PauseFormulaCalculation(null, "note") to the nullable-Guid one. Both return an int of
        /// the same type as the pausedCalculationId taken by SaveObject and
        /// UnpauseFormulaCalculationByPausedCalculationId. The reference-id unpause takes a plain
        /// Guid, so a null reference cannot be passed there.
        /// </summary>
        int PauseFormulaCalculation(string comments);
        int PauseFormulaCalculation(Guid? referenceId, string comments);
        void UnpauseFormulaCalculationByPausedCalculationId(int pausedCalculationId, bool deleteResultSet = false);
        void UnpauseFormulaCalculationByReferenceId(Guid referenceId, bool deleteResultSet = false);
        #endregion

        #region UTILITIES CONTROLLER
        Guid Utils_RebuildAllIndexes();
        void Utils_PostAllInvoices();
        void Utils_UnPostAllInvoices();
        void Utils_UnPostLastBillOnAllMatters();
        void Utils_RepopulateAccountRegisters();
        void Utils_CreateDashboards();
        /// <summary>
        /// The fromDate for both auto-allocate utilities is a nullable DateTime with no default.
        /// </summary>
        void Utils_AutoAllocateAccountsPayable(DateTime? fromDate);
        void Utils_AutoAllocatePaymentsAndCredits(DateTime? fromDate);
        void Utils_ConvertImportedPaymentsToUnallocated();
        string Utils_CreateTrustAccounts(int bankAccountNameField);
        int Utils_ColorAllUncoloredActivitiesWithUserLookup(int userLookupField);
        void Utils_LogUtilityRun(UtilitiesAuditLogModel utility);
        Guid Utils_RunRateTablesImport(int objectType, int importField, Guid importFileGuid, out Guid processId);
        /// <summary>
        /// openingBalanceJournalEntryDate comes after the out processId and has no default, so
        /// every call writes it, as null if needed.
        /// </summary>
        Guid Utils_RunChartOfAccountsImport(Guid importFileGuid, out Guid processId, DateTime? openingBalanceJournalEntryDate);
        Guid Utils_RunUtilityImport(Guid importFileGuid, out Guid processId, CsvImportType csvImportType);
        /// <summary>
        /// The import type is an int here, while Utils_RunUtilityImport takes a CsvImportType. A
        /// caller converts between them.
        /// </summary>
        string Utils_ValidateCsv(Guid importFileGuid, int importType);
        #endregion
        #region BILLING ENGINE
        void SetInvoiceItemsPriceAndPermission(Guid resultsId);
        void SetInvoiceItemsPriceAndPermissionById(List<Guid> invoices, bool isAddExistBillingEntry = false);
        #region HELPERS TO GET PROPER BILLS
        /// <summary>
        /// All eight parameters are required, including flatFeeAmount as a decimal.
        /// </summary>
        Guid GenerateInvoice(int billableObjectType, CBObjectData clientObject, CBObjectData[] billableObjects, DateTime entryDateStart, DateTime entryDateEnd, Guid resultsId, DateTime issueDate, decimal flatFeeAmount);
        void LinkItemToInvoice(Guid invoiceId, Guid lineItemId);
        #endregion
        FeeReceiptGroupSection[] GetFeeReceiptReportData(RevenueAndCommissionsReportFilter filter);
        GetPaymentsByCaseSummary[] GetPaymentsByCaseReportData(RevenueAndCommissionsReportFilter filter);
        #region DASHBOARD REPORTS
        RevenueAndCommissionsReportLine[] GetRevenueAndCommissionsReport(RevenueAndCommissionsReportFilter filter);
        RevenueAndCommissionsSummaryLine[] GetRevenueAndCommissionsSummary(RevenueAndCommissionsReportFilter filter);
        TimekeeperAnalysisLine[] GetTimekeeperAnalysis(TimekeeperAnalysisFilter filter);
        MonthlyProductivityLine[] GetMonthlyProductivity(MonthlyProductivityFilter filter);
        TimeEntriesReportLine[] GetTimeEntriesReport(TimeEntriesReportFilter filter);
        BillingRealizationReportLine[] GetBillingRealizationReport(BillingRealizationReportFilter filter);
        CalendarReportLine[] GetCalendarReport(CalendarReportFilter filter);
        TimeEntriesApprovalLine[] GetTimeEntriesApproval(TimeEntriesApprovalFilter filter);
        TimeEntriesApprovalLine[] GetPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter);
        TimeEntriesApprovalLine[] GetHeldPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter);
        TimeEntriesApprovalLine[] GetUnapprovedPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter);
        BillJournalReportLine[] GetBillJournalReport(BillJournalReportFilter filter);
        /// <summary>
        /// forceCalculation defaults to false, and the posted date comes back as a string.
        /// </summary>
        decimal GetInterestForInvoice(Guid invoiceId, bool forceCalculation = false);
        string GetInvoicePostedDate(Guid invoiceId);
        #endregion
        InvoiceModels.InvoiceModel GetBasicInvoiceModel(Guid invoiceId);
        InvoiceModels.InvoiceModel GetMatterHistoryBillTransactions(BillHistoryEntryFilter filterData);
        /// <summary>
        /// Takes three GridColumn arrays before groupPayments. forPrint and getDocument default to
        /// false, and eBillFormat to null.
        /// </summary>
        InvoiceModels.InvoiceModel GetModelDetails(Guid clickedInvoiceId, GridColumn[] testFields, GridColumn[] testFieldIds, GridColumn[] invoiceMoreFieldIds, bool groupPayments, bool forPrint = false, bool getDocument = false, string eBillFormat = null);
        InvoiceModels.InvoiceModel GetInvoiceModelSettings();
        /// <summary>
        /// allAccounts defaults to true and onlyTrust to false.
        /// </summary>
        List<InvoiceModels.InvoiceTrustModel> GetTrustAccountsWithCalculatedBal(Guid billableId, Guid invoiceId, bool allAccounts = true, bool onlyTrust = false);
        InvoiceModels.InvoiceModel GetInvoiceLineItems(Guid clickedInvoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take);
        InvoiceModels.InvoiceModel GetUnbilledLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take);

        /// <summary>
        /// Both default getLatestPostedInvoice to false. One returns a Guid for a matter and the
        /// other a string for a list of invoice ids.
        /// </summary>
        Guid GetLatestInvoiceForMatter(Guid matterId, bool getLatestPostedInvoice = false);
        string GetLatestDateInvoiceByIds(List<Guid> invoiceIds, bool getLatestPostedInvoice = false);
        bool GetMatterHasPaymentsBeforeClosingDate(Guid billableId);
        /// <summary>
        /// billableId is nullable but has no default, and effectiveDate is a string.
        /// </summary>
        BillingSplitModel GetBillableSplits(Guid? billableId, bool usePartners, string effectiveDate);
        void SetBillableSplits(BillingSplitModel settings);
        SplitBillSettings GetSplitBillSettings(Guid billableId);
        void SetSplitBillingSettings(SplitBillSettings splitBillSettings);

        PostInvoiceModel GetPostInvoiceModel(Guid? billableId = null);
        void SetPostInvoiceModel(PostInvoiceModel settings);
        BillingCodeAndFriendsSettingsModel GetBillingCodeSettingsModel(Guid? billableId = null);
        VatTaxSettingsModel GetVatTaxSettingsModel(Guid? objectId = null);
        /// <summary>
        /// isBillableObject defaults to false beside the nullable object id.
        /// </summary>
        VatTaxSettingsModel GetDefaultVatTaxSettingsModel(Guid? objectId = null, bool isBillableObject = false);
        void SetBillingCodeSettingsModel(BillingCodeAndFriendsSettingsModel settings);
        CBFileInfo GetSharedDocument(Guid objectid);
        /// <summary>
        /// Sending and toggling both return a PortalEmailVerification. The toggle takes an int
        /// portal user id plus the email.
        /// </summary>
        PortalEmailVerification SendClientPortalEmail(string email, Guid matterId, bool isResend);
        PortalEmailVerification ToggleClientPortalUserActive(int portalUserID, string email, bool makeActive);
        ClientPortalShareObjectModel GetClientPortalSharingData(Guid objectId, int objectType);
        bool GetClientPortalSystemEnabled();
        string GetClientPortalURL();
        string SaveClientPortalSharingData(ClientPortalShareObjectModel model);
        TrustReplenishment GetGlobalTrustReplenishment();
        InvoiceTemplate GetInvoiceTemplate(Guid? billableId = null);
        SettingsModel GetSettingsModel();
        int GetSettingIdByKey(string settingKey);
        BillingSystemSettings GetBillingSystemSettings();
        ClientPortalSettingsView GetClientPortalSettings(Guid? matterId = null);
        void SetClientPortalSettings(ClientPortalSettings settings, bool serverLevelSave = true);
        string CreateSessionToViewPortal(Guid matterId);
        ClientPortalUser[] GetPortalUsersForMatter(Guid matterId);
        FileSystemSettingsModel GetFileSystemSystemSettings();
        FirmDetailsSettings GetFirmDetailsSystemSettings();
        /// <summary>
        /// The license readers return a model and report user counts through outs: one count for
        /// prebill approval, and two (active and active prebill) for the main license.
        /// </summary>
        PrebillApprovalLicense GetPrebillApprovalLicenseSettings(out int prebillApprovalUsers);
        TorlaroLicense GetLicenseSettings(out int activeUsers, out int activePrebillUsers);
        void UpdateLicenseSettings(int licenseCount, string notes);
        AutoIncrementSettings GetAutoIncrementSettings();
        void SetAutoIncrementSettings(AutoIncrementSettings settings);
        void RemoveAutoIncrementValue(Guid objectId, int itemType);
        /// <summary>
        /// issueDate is a string, balance a decimal, and accountIds defaults to null.
        /// </summary>
        InvoiceModels.InvoiceModel GeneratePossiblePrebillPayoff(Guid invoiceId, string issueDate, decimal balance, int[] accountIds = null);
        bool GetInvoiceHasAnyInactiveEntries(Guid invoiceId);
        #endregion

        /// <summary>
        /// Takes an int unallocated id with a decimal amount.
        /// </summary>
        CBObjectData GetPaymentCreditForDistributedUnallocatedPayment(int billingPaymentUnallocatedId, decimal distributedAmount);
        PaymentCredit GetNewPayment(Guid lookupObjectId, bool isCredit);
        /// <summary>
        /// billableObjectField defaults to 0 on GetPayment and GetCredit. GetRefund names the same
        /// kind of argument billableObjectFields, so named-argument calls must match each spelling.
        /// </summary>
        PaymentCredit GetPayment(Guid? paymentId, int billableObjectField = 0);
        PaymentCredit GetCredit(Guid? creditId, int billableObjectField = 0);
        PaymentTypes GetPaymentTypes(PaymentTypesFilter filter);
        PaymentTypes GetPaymentTypesDistinct(PaymentTypesFilter filter);
        #region CLIENTS CENTER ACCOUNTING
        List<VendorViewModel> GetClientsForClientsCenter(APCenterFilter filter, DataTableRequestModel requestModel, out int totalRows);
        List<APCenterAtAGlanceModel> GetClientsCenterAtAGlance();
        Refund GetNewRefund(Guid lookupObjectId);
        Refund GetRefund(Guid? refundId, int billableObjectFields = 0);
        VendorBillRefund GetNewVendorBillRefund(Guid lookupObjectId);
        VendorBillRefund GetVendorBillRefund(Guid? refundId);
        ReportsList GetReportsHomeView(bool? IsActive = null, string ReportSearch = null);
        List<ReportTabPermissions> GetReportsTabAuthorization(Guid UserId, int? ReportId = null);
        List<ReportTabPermissions> GetUsersAndGroupsForTabs(bool getUsersInGroup = true);
        int GetReportParentTab(int reportId);
        Report GetReportById(int reportId);
        int GetReportIdByActionKey(string actionKey);
        ReportInfo GetReportDataLite(int reportId, ReportFilter[] filters);
        /// <summary>
        /// Report generation returns a Guid, and GetReportData takes a Guid named processId.
        /// filterResult defaults to null.
        /// </summary>
        Guid GenerateReportData(int reportId, ReportFilter[] filters, FilterResult filterResult = null);
        ReportInfo GetReportData(Guid processId);
        ReportFooter GetReportFooter(int reportId, ReportFilter[] filters, Guid resultsId, int rowCount);
        /// <summary>
        /// Save, copy and delete report errors through a ref errMessage that the caller must
        /// initialise. Save and copy also pass the int report id by ref, reportId for save and
        /// newReportId for copy, so the caller reads the id from its variable after the call.
        /// </summary>
        bool SaveReport(Report report, ref string errMessage, ref int reportId);
        bool DeleteReport(int reportId, ref string errMessage);
        bool CopyReport(int reportId, string reportName, ref string errMessage, ref int newReportId);
        /// <summary>
        /// reportId defaults to 0.
        /// </summary>
        bool ReportNameExists(string reportName, int reportId = 0);
        bool SaveReportTabs(List<ReportTab> tabs, List<ReportSaveTabPermissions> tabPermissions, ref string errMessage);
        int GetResultSetObjectType(Guid resultsId);
        BasicObject[] ReportQueryTest();
        #endregion

        SystemHealthModel GetSystemHealth(SystemHealthQuery query);
        TAccountsHealthModel GetTAccountsHealth(DataTableRequestModel requestModel, string startDate, string endDate, bool listErrorsFirst, bool isCashBasis);
        IncorrectPaymentDistributionsHealthModel GetIncorrectPaymentDistributionsHealth(IncorrectPaymentDistributionsFilter filter);
        IncorrectPaymentsHealthModel GetIncorrectPaymentsHealth();
        IncorrectBillingEntriesHealthModel GetIncorrectBillingEntriesHealth(bool ignoreBeforeCommencementDate);
        IncorrectTimeEntriesHealthModel GetIncorrectTimeEntriesHealth(bool ignoreBeforeCommencementDate);
        bool FileExplorer_UsesWebDav();
        bool FileExplorer_UsesWebDavByObjectType(int objectType);
        /// <summary>
        /// usesWebDav is ref, so the caller initialises it and reads it back beside the returned
        /// path string.
        /// </summary>
        string FileExplorer_FolderPath(int objectType, Guid objectId, ref bool usesWebDav);

        /// <summary>
        /// plural defaults to false.
        /// </summary>
        CBKeyValuePair[] GetBillableObject(bool plural = false);
        CBKeyValuePair[] GetFieldsLabel(int objectType, int[] fieldTypes);
        BillingSettings GetBillingSettings(int settingId);
        PaymentSettings GetPaymentSettings(Guid? billableId = null);
        CBSettingsGroup GetSystemSettingsForNonDefinedGroup(string groupName);
        int GetResultSetCount(Guid resultSetId);
        BillingNames[] GetSettingNames();
        /// <summary>
        /// Saving returns a List&lt;int&gt;, and SaveBillingSettingsDefault and
        /// DeleteBillingSetting take int ids.
        /// </summary>
        List<int> SaveBillingSettings(BillingSettingsList settings);
        void SaveBillingSettingsDefault(int settingsId);
        void DeleteBillingSetting(int settingId);
        List<BillingSettings> GetAllBillingSettings();
        List<VariableInterestRates> GetAllVariableInterestRates();
        FilterResult FilterBillableObjects(BillingSettings settings);
        /// <summary>
        /// The page members take the BillingSettings again beside the result-set id, start index
        /// and page size. The client form adds a nullable clientId with no default.
        /// </summary>
        List<BillableObject> GetPageOfBillableObjects(BillingSettings settings, Guid resultsId, int startIndex, int pageSize, List<GridColumn> moreColumns);
        List<BillableObject> GetPageOfClientBillableObjects(BillingSettings settings, Guid resultsId, int startIndex, int pageSize, Guid? clientId, List<GridColumn> moreColumns);
        FilterResult FilterARSweepBillableObjects(ARSweepBillingSettings settings);
        /// <summary>
        /// The AR sweep page takes an asOfDate string rather than the ARSweepBillingSettings given
        /// to its filter member.
        /// </summary>
        List<ARSweepBillableObject> GetPageOfARSweepBillableObjects(Guid resultsId, int startIndex, int pageSize, string asOfDate, List<GridColumn> moreColumns);
        InvoicesSummary GetInvoicesSummary(Guid resultsId, BillingHomePageViewMode viewMode);
        CBChartFindResultsResponse GetBillsResultResponse(InvoicesHomeFilter filter1);
        /// <summary>
        /// Both account ids come back as out ints for one transaction Guid.
        /// </summary>
        void GetTrustTransactionAccounts(Guid transactionId, out int bankAccountId, out int liabilityAccountId);
        List<PaymentHistoryByInvoice> GetPaymentHistoryByInvoice(Guid invoiceId);
        PaymentInvoice GetPaymentInvoice(Guid invoiceId);

        /// <summary>
        /// recurrencetype, nextgenerate and reminderunit are strings here, while
        /// UpdateTemplateDetails takes recurrencetype and reminderunit as ints and has no
        /// nextgenerate. memorized is a ref Guid, so the caller initialises it and reads it back.
        /// </summary>
        bool Memorize(Guid objectid, string objectname, int recurrencenum, string recurrencetype, string nextgenerate, int remindernum, string reminderunit, bool reminderactive, Guid[] reminderlist, ref Guid memorized);
        List<PaymentVendorBill> GetPaymentVendorBills(Guid? vendorId = null, Guid? billPaymentId = null);
        TemplatePreloadDetail GetPreloadTemplate(Guid objectid);
        TemplateDetail GetTemplateDetails(Guid objectid);
        bool UpdateTemplateDetails(Guid objectid, string objectname, int recurrencenum, int recurrencetype, int remindernum, int reminderunit, bool reminderactive, Guid[] reminderlist);

        #region DISTRIBUTIONS
        PaymentCreditDistribution GetPaymentDistribution(Guid distributionId);
        List<PaymentCreditDistribution> GetConnectedPaymentDistributions(Guid distributionId);
        List<InvoiceEntryAggregate> GetInvoiceEntryAggregates(Guid invoiceId);
        /// <summary>
        /// Both amounts are decimals, and the distribution id list defaults to null.
        /// </summary>
        List<PaymentDistributionAllocation> AutoAllocate(decimal paymentAmount, decimal creditAmount, Guid invoiceId, List<Guid> distribtuionids = null);
        void SavePaymentDistributionAllocations(PaymentCreditDistribution paymentDistribution);
        /// <summary>
        /// The array overload adds reversalOf, a nullable Guid defaulting to null, which the
        /// single-distribution overload lacks.
        /// </summary>
        void SavePaymentDistributionAllocations(PaymentCreditDistribution[] paymentDistributions, Guid? reversalOf = null);
        /// <summary>
        /// Returns a bool and reports the reason through an out string.
        /// </summary>
        bool ValidateInvoiceForAllocation(Guid invoiceId, out string errorMessage);
        decimal GetTaxPercentageOfInvoiceTotal(Guid invoiceId);
        void EnsurePaymentCreditsInBalance(List<Guid> pcObjectIds);
        #endregion

        bool ValidateVendorBillAutoAllocations(params VendorBillPaymentDistribution[] distributions);
        /// <summary>
        /// Both totals come back as a Dictionary from Guid to decimal for one billable id.
        /// </summary>
        Dictionary<Guid, decimal> GetTotalAllocatedByBillingCodeAndUser(Guid billableId);
        Dictionary<Guid, decimal> GetTotalTaxAllocatedByTaxItem(Guid billableId);

        #region SIDEBAR
        CBKeyValuePair[] DisplayObjectTypes();
        CBKeyValuePair[] DisplayObjectNames(int ObjectType, int SubType);
        CBKeyValuePair[] Getdropdown();
        CBKeyValuePair[] GetChartableObjectTypes();
        CBKeyValuePair[] DisplayWidgetCreators();
        #endregion

        string[] GetSystemSettingGroups();
        CBSettingsGroup[] GetCBSettings(string uigroup);
        /// <summary>
        /// Overloaded on a List of MesaSysSettingsKeys or a string array of keys.
        /// </summary>
        Setting[] GetSystemSettingsWithDetails(List<MesaSysSettingsKeys> settingKeys);
        Setting[] GetSystemSettingsWithDetails(string[] settingKeys);
        /// <summary>
        /// iManageSave defaults to false.
        /// </summary>
        void SaveSystemSettings(CBKeyValuePairCollection settingsToSave, bool iManageSave = false);
        void SaveVariableInterestRates(List<VariableInterestRates> variableInterestRates);
        void DeleteVariableInterestRate(int id);
        /// <summary>
        /// The source and destination fields are int item types, and replaceValueAtDestination
        /// defaults to false.
        /// </summary>
        MultiResultMessage CopyFieldValue(int objectType, int sourceFieldValue, int destinationFieldValue, bool replaceValueAtDestination = false);
        MultiResultMessage SetOrigination(string originationFieldsString, bool replaceValueAtOriginator);
        /// <summary>
        /// Every matter ledger parameter is required, while the client ledger defaults
        /// onlyOpenItems to false and filter to null. The sort direction is the string ascdesc in
        /// both.
        /// </summary>
        Ledger[] GetMatterLedgerSettings(Guid billableId, string sortColumn, string ascdesc, bool showPreBills, bool onlyOpenItems);
        Ledger[] GetClientLedgerSettings(Guid clientId, string sortColumn, string ascdesc, bool showPreBills, bool onlyOpenItems = false, InvoiceModels.ClientStatementFilterModel filter = null);
        NavBarSettingsModel[] NavBarSettings();
        /// <summary>
        /// bulkType defaults to 0.
        /// </summary>
        CBKeyValuePair[] DisplayItemTypes(int objectType, int bulkType = 0);
        Guid RepopulateBillingNoWait();
        Guid DeleteDuplicateActivitiesNoWait();
        /// <summary>
        /// Submitting a web form returns an array of save results.
        /// </summary>
        WebFormObjectSaveResult[] SubmitWebForm(WebFormModel model);
        NameGuidType GetLookupValue(Guid objectId, int itemType);

        #region E-BILLING
        Guid GeneratePdfDocuments(Guid requestId, HtmlDocumentInfo[] htmlDocuments, string documentStyle);
        /// <summary>
        /// lookupFieldToSet is an int and sendNotification defaults to true. fileName, htmlString
        /// and baseUrl are the same trio that GenerateStatementPdf and PushInvoiceToEBillingHub
        /// take.
        /// </summary>
        Guid GeneratePdfDocument(Guid objectId, string fileName, string htmlString, string baseUrl, int lookupFieldToSet, bool sendNotification = true);
        /// <summary>
        /// invoiceStyle defaults to "Consolidated File". The registry key and subkey strings are
        /// passed beside the attachment result set and status id.
        /// </summary>
        void MergeDocumentAttachmentsNoWait(Guid attachmentResultSet, Guid statusId, string resultRegistryKey, string resultRegistrySubKey, string invoiceStyle = "Consolidated File");
        Guid CreateDocumentAttachment(Guid attachmentResultSet, string resultRegistryKey);
        #endregion

        #region USER CONTROLLER
        /// <summary>
        /// withDetails defaults to false.
        /// </summary>
        ActiveUserListViewModel[] GetActiveUsers(bool withDetails = false);
        CBKeyValuePair[] GetActiveTimekeepers();
        /// <summary>
        /// groupId defaults to null.
        /// </summary>
        CBKeyValuePair[] GetGrouplessTimekeepers(Guid? groupId = null);
        CBUser[] GetActiveUsersInGroup(int roleId);
        CBUser[] GetUsersAndGroups();
        NameGuidType[] GetUserList(bool includeGroups, bool includeInactive);
        CBUser GetUserDetails();
        /// <summary>
        /// The user id is a string here, while the matter form takes a Guid. Each takes an int
        /// value.
        /// </summary>
        void Set_UpdateUserIdLTB(string userId, int userIdLTB);
        void Set_UpdateMatterIdLTB(Guid matterGuid, int matterIdLTB);
        CBUser[] Get_RelatedUsersToMatter(Guid matterGuid);
        CBColor[] GetColors();
        List<string> GetDropDownValuesForField(int objectType, int itemType);
        #endregion
        #region REPORTS CONTROLLER
        #region AGED AR REPORT
        ARReportPartialData FilterARReportData(ARReportFilter filterData);
        /// <summary>
        /// resultSetId is a string here, and endDate is a string. paymentClientType is an int and
        /// viewMode a string.
        /// </summary>
        ARReportPartialData GetARReportData(string resultSetId, int startIndex, int pageSize, int paymentClientType, string viewMode, string endDate);
        #endregion

        #region ACCOUNTING HOME
        bool IsUserAdmin(Guid userId);
        #endregion
        decimal GetInvoiceTotalExpensesCollected(RevenueAndCommissionsReportFilter filter);
        #endregion

        #region CALENDAR
        void SetActivityPersonalColorByUser(Guid userId, int color);
        void SetUserPersonalColor(Guid userId, int color);
        int GetUserPersonalColor(Guid userId);
        #endregion
        string GetDatabaseName();
        #region COLORS SETTINGS CONTROLLER
        void AddActivityColor(string label, string hexColor, int sortOrder);
        void UpdateActivityColor(int colorId, string label, string HexColor, int sortOrder);
        /// <summary>
        /// The new order is given as an array of strings, while add and update take an int
        /// sortOrder.
        /// </summary>
        void SortActivityColors(string[] sortOrderStrings);
        void DeleteColorById(int colorId);
        #endregion
        #region 365 TASKS
        void Set365TasksPush(Guid userId, bool push);
        #endregion
        #region STATEMENTS
        Guid GetStatementsByDate(string dateStart, string dateEnd, out int rowCount);
        /// <summary>
        /// Dates are strings, sortColumn is an int, and the count comes back in out rowCount with a
        /// result-set Guid.
        /// </summary>
        Guid FilterStatements(string dateStart, string dateEnd, string minPaymentDate, int sortColumn, out int rowCount);
        #endregion
        #region HOME CONTROLLER
        string GetLedesFileLocationPath();
        #endregion

        #region INVOICES CONTROLLER
        /// <summary>
        /// Returns an array of Guids rather than one.
        /// </summary>
        Guid[] GenerateBillsNoWait(Guid resultsId, Guid invoiceResultsId, BillingSettings settings);
        /// <summary>
        /// issueDate is a string, and success and errMessage are ref, so the caller initialises
        /// both and reads them after the call.
        /// </summary>
        Guid GenerateConsolidatedBill(Guid resultsId, List<InvoicesToConsolidate> bills, string issueDate, bool isPosted, string status, ref bool success, ref string errMessage);
        #endregion

        #region PRE-BILL APPROVAL
        /// <summary>
        /// Returns a Guid, and RetrievePrebillPreview takes a Guid named resultsId.
        /// </summary>
        Guid GeneratePrebillPreview(Guid resultsId, List<GridColumn> additionalFields, List<GridColumn> moreFieldIds, BillingSettings settings);
        InvoiceModels.InvoiceModel RetrievePrebillPreview(Guid resultsId);
        #endregion

        #region REPORTS
        Guid EmailInvoicesInBulk(Guid resultsId, int templateId, int clientFieldForBillableObject, string emailFromAddress, string emailFromName);
        Guid EmailMergeInBulk(Guid resultsId, int templateId, List<string> allFields, int objectType, string emailFromAddress, string emailFromName);
        #endregion

        #region TIME & EXPENSES
            #region FORM
        CBKeyValuePair[] GetTimeExpenseEntryRateSources(string[] entries);
        /// <summary>
        /// objectId defaults to new Guid() and entryDate to an empty string.
        /// </summary>
        InvoiceModels.TimeExpenseAdditionalInfo GetTimeExpenseAddlInfo(Guid userId, Guid productId, Guid objectId = new Guid(), string entryDate = "");
        /// <summary>
        /// Both lists come back through outs for the given defaultRate flag.
        /// </summary>
        void GetAllTimekeepersAndGroups(bool defaultRate, out List<UserOrGroupWithRate> timekeepers, out List<UserOrGroupWithRate> groups);
        /// <summary>
        /// Returns a list of strings for one entry.
        /// </summary>
        List<string> ValidateTimeExpenseForm(InvoiceModels.TimeExpense timeExpenseEntry);
        int GetNumDaysFirstConnect(int plaidId);
        void UpdatePlaidAccount(int plaidId);
        /// <summary>
        /// plaidTransactionId defaults to empty here but has no default in SaveTimeExpense below,
        /// so every save call writes it.
        /// </summary>
        InvoiceModels.TimeExpense GetTimeExpenseModel(Guid timeExpenseId, Guid linkedObjectId, string plaidTransactionId = "");
        /// <summary>
        /// startTimer, rateType, sourceRateTableId and plaidTransactionId are required. isClassTime
        /// and hasTimekeeperChanged default to true.
        /// </summary>
        CBObjectData SaveTimeExpense(Guid entryId, CBKeyValuePairCollection fieldChanges, Guid linkedObjectId, bool startTimer, BillingRateTypes rateType, Guid sourceRateTableId, string plaidTransactionId, bool isClassTime = true, bool hasTimekeeperChanged = true);
        void UpdateLinkedObject(Guid objectId, Guid linkedObjectId, int objectTypeId);
        #endregion

        string SetInvoiceAutoNumber(Guid invoiceId);
        /// <summary>
        /// recalcPayments defaults to true and unlockUnallocation to false.
        /// </summary>
        void SavePaymentsUnallocated(List<PaymentUnallocated> unallocateds, bool recalcPayments = true, bool unlockUnallocation = false);
        /// <summary>
        /// paymentId is nullable with no default, while clientId and matterId default to null.
        /// </summary>
        PaymentUnallocated[] GetPaymentsUnallocated(Guid? paymentId, Guid? clientId = null, Guid? matterId = null);
        void DeletePaymentUnallocated(int unallocatedId);
        bool EnsurePaymentUnallocatedAccountHasValue(int[] unallocatedIds);
        #endregion

        #region TRANSACTION TAB
        /// <summary>
        /// includePrebills defaults to true, filterType to 1, and both dates to empty strings.
        /// </summary>
        TransactionTabViewModel GetClientOrVendorTransactions(Guid objectId, int start, int take, bool includePrebills = true, int filterType = 1, string startDate = "", string endDate = "");
        #endregion

        #region USER CONTROLLER
        UserPermission[] GetUserPermissions(Guid userId);
        UserTitleHistory GetUserTitleHistory(Guid userId);
        /// <summary>
        /// parentId is an int defaulting to -1, and allChildren defaults to false.
        /// </summary>
        CBKeyValuePair[] GetSubTypesForObjectType(int objectType, int parentId = -1, bool allChildren = false);
        void SaveUserPermissions(List<UserPermission> permissions, Guid userId);
        #endregion

        decimal GetBillableArBalance(Guid billableId);
        decimal GetClientArBalance(Guid clientId);
        int GetOldestArAge(Guid objectId);
        T GetEntityById<T>(int entityId, params string[] include) where T : class, IEntityObject;
        T SaveEntity<T>(T entityToSave) where T : class, IEntityObject;
        /// <summary>
        /// checkForExisting defaults to false, and the added entities come back as an array.
        /// </summary>
        T[] AddMultipleEntities<T>(T[] entitiesToAdd, bool checkForExisting = false) where T : class, IEntityObject;

        #region PRACTICEPACKS
        ImportAutoNaming GetAutonamingForObjectType(int objectType);
        void SetAutonamingForObjectType(ImportAutoNaming autoNamingModel);
        void StopAutoNamingForMatter();
        #endregion

        #region STATEMENTS
        /// <summary>
        /// htmlBrowserWidth defaults to 800. GenerateStatementPdfToMemory later takes the same
        /// parameters and returns a MesaFile instead of a CBFileInfo.
        /// </summary>
        CBFileInfo GenerateStatementPdf(string fileName, string htmlString, string baseUrl, int htmlBrowserWidth = 800);
        /// <summary>
        /// The consolidated bill ids are passed together in one string.
        /// </summary>
        List<Invoice> Get_GetInvoicesByConsolidatedBill(string consolidatedBillIds);
        List<Invoice> GetInvoicesToBeAdded(Guid consolidatedBillId);
        List<Invoice> GetInvoicesConsolidateByClient(Guid clientId);
        ConsolidatedBillModel GetConsolidatedBillData(Guid consolidatedBillId);
        /// <summary>
        /// isCredit defaults to false, and the amount is a decimal.
        /// </summary>
        List<PaymentCreditDistribution> GetConsolidatedBillTypeFirstDistributions(Guid consolidatedBillId, decimal paymentAmount, bool isCredit = false);
        ClientsVendorsModel[] GetClientsAndVendors(string searchText);
        /// <summary>
        /// deleteInvoices defaults to false.
        /// </summary>
        void UpdateDeleteConsolidatedBillData(Guid consolidatedBillId, Guid[] invoiceIds, bool deleteInvoices = false);
        /// <summary>
        /// start and take are ref, so the caller initialises both and reads them back after the
        /// call.
        /// </summary>
        List<InvoiceModels.LineItemModel> Get_GetHistoryBillEntries(BillHistoryEntryFilter billHistoryFilter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, ref int start, ref int take);
        #endregion

        #region SEGMENTS
        SegmentValues[] GetAllSegmentValues();
        SegmentInformation GetSegmentInformation(int segmentid);
        List<SegmentInformation> GetAllSegments();
        SegmentInformation[] GetSegmentedNumberOrder();
        SegmentInformation[] GetSegmentLabels();
        AccountNumberSegmentModel GetAccountNumberSegmentModel();
        /// <summary>
        /// separator is a string and position an int array, and the member returns an int array.
        /// </summary>
        int[] SaveSegmentInformation(SegmentInformation info, string separator, int[] position);
        void DeleteSegment(int segmentid);
        void DeleteSegmentValue(int valueid);
        #endregion
        /// <summary>
        /// Returns a string and reports trialOver through an out bool.
        /// </summary>
        string GetTrialRemainingDaysAlert(MesaSysSettingsKeys trialStartedKey, out bool trialOver);
        /// <summary>
        /// inactive defaults to false, and the new user's Guid is returned.
        /// </summary>
        Guid CreateNewUser(string userName, string displayName, bool inactive = false);
        void ThrowIfNotPermitted(string permissionKey, string permissionSubKey, string actionTaken = "");
        /// <summary>
        /// includeDetails defaults to true on the e-billing and template readers.
        /// GetBillingTemplatesSettings also defaults type to InvoiceTemplateType.Normal.
        /// </summary>
        EbillSystemSettings GetEBillingSettings(bool includeDetails = true);
        EBillSetting GetEBillingSetting(int templateId, bool includeDetails = true);
        BillTemplateSystemSettings GetBillingTemplatesSettings(bool includeDetails = true, InvoiceTemplateType type = InvoiceTemplateType.Normal);
        BillTemplateSetting GetBillingTemplateSetting(int templateId, bool includeDetails = true);
        /// <summary>
        /// objectId defaults to null and lookupFields is a params array, so
        /// GetMultipleSettings(keys) passes no object and an empty array.
        /// </summary>
        CBKeyValuePairCollection GetMultipleSettings(List<string> settingsKeys, Guid? objectId = null, params int[] lookupFields);
        void Set_InsertUpdateTriggerInfo(Guid billableId, TriggerInfoForMatter triggerInfoToSave);
        void DeleteTriggerForMatter(int TriggerID);
        List<TriggerInfoForMatter> Get_GetTriggersForMatter(Guid? billableId);
        TriggerInfoForMatter GetTriggerInfoForTriggerDateActivity(Guid activityId);
        List<ExistingAppointments> GetExistingAppointments(int ID);
        void ScheduleUsersOnExistingDeadlines(Guid parentId, List<Guid> objectIds, string startDate, bool pushToOutlook);
        void SetObjectTaggingSetting(Guid parentId, List<Guid> objectIds, ObjectTaggingTypes type);
        List<Guid> GetObjectTaggingSetting(Guid parentId, ObjectTaggingTypes tagType);
        string GetDeadlineCodeDescription(int deadlineCode);
        void QueueProcess(ProcessType processType, string data);
        /// <summary>
        /// Set_AddObject and Set_AddField each have a long form with separate arguments and a short
        /// form taking one import model. Set_AddObject's id defaults to -1 and Set_AddField's
        /// itemType to 0.
        /// </summary>
        Guid Set_AddAllSchemaNoWait(string schemaId);
        int Set_AddObject(string singularName, string pluralName, int showMode, int hideMode, string iconKey, bool trackDeletion, int id = -1);
        int Set_AddObject(ImportObjectModel obj);
        void Set_AddField(int objectType, string label, int lookupType, int lookupOptions, ItemCtrlType bulkType, string ctsDataType, int validations, bool required, bool trackChanges, int itemType = 0);
        void Set_AddField(ImportFieldModel field);
        MessageUserModel[] GetMessageUserList(bool onlyActiveUsers = false);
        MessageModel[] GetMessageList(Guid chatId);
        string GetMessageOption();
        /// <summary>
        /// Message ids are strings in this group, and DeleteMessage takes one typed as object. Chat
        /// ids are Guids throughout.
        /// </summary>
        Guid GetMessageUser(string message_id);
        void SaveMessage(MessageModel message, Guid chat_id, string id);
        void UpdateMessage(MessageModel message, Guid chat_id, string id);
        void DeleteMessage(Object message_id);
        MessageModel GetMessageInfo(String message_id);
        Guid[] GetSubscriberList(Guid chat_id);
        bool CheckSubscription(Guid user_id, Guid chat_id);
        bool CheckMessageSaved(String message_id, Guid chat_id);
        void ChatSubscribe(Guid user_id, Guid chat_id);
        void ChatUnsubscribe(Guid user_id, Guid chat_id);
        Notification[] GetNotificationList(Guid userId);
        Notification[] GetUnreadNotificationList(Guid userId);
        Notification[] GetSystemNotificationList(Guid userId);
        Notification[] GetUnreadSystemNotificationList(Guid userId);
        Notification GetNotificationInfo(Guid id);
        /// <summary>
        /// UserMentionedNotif and NewMessageNotif have identical parameter lists, so only the
        /// member name distinguishes them. NewSecureChatNotif takes no type argument.
        /// </summary>
        void UserMentionedNotif(Guid user_id, Guid chat_id, int type, string message, string date, Guid sender_id);
        void NewMessageNotif(Guid user_id, Guid chat_id, int type, string message, string date, Guid sender_id);
        void NewSecureChatNotif(Guid userId, Guid secureChatId, string message, string date, Guid senderId);
        void NotifRead(Guid id);
        void NotifMarkUnread(Guid id);
        void MarkAllNotifsRead(Guid user_id);
        void RemoveNotification(int type, Guid chat_id, Guid user_id);
        int NumOfNewNotifs(Guid user_id);
        void ReminderNotif(Guid user_id, Guid activity_id, int type, string message, Guid sender_id);
        /// <summary>
        /// Returns the Guids of what was removed for the activity and type.
        /// </summary>
        Guid[] RemoveReminderNotifs(Guid activity_id, int type);
        Notification[] GetUpcomingReminders();
        Notification[] GetReminderData(Guid userId);
        void DismissReminder(Guid reminder_id);
        /// <summary>
        /// snooze_time is a double, and this signature fixes no unit for it.
        /// </summary>
        void SnoozeReminder(Guid reminder_id, double snooze_time);
        Notification GetReminderObjectId(Guid reminder_id);
        /// <summary>
        /// Both take an array named totalRecords plus the current user Guid.
        /// </summary>
        void MultiSubscribe(Guid[] totalRecords, Guid currentUser);
        void MultiUnsubscribe(Guid[] totalRecords, Guid currentUser);
        bool CheckReminderActive(Guid reminder_id);
        bool CheckGenerateReminderActive(Guid reminder_id);
        Guid GetUserIdFromContactId(Guid contact_id);
        bool CheckContactIsUser(Guid contact_id);
        void ResetReminders(Guid activity_id);
        void ResetGenerateReminders(Guid objectid);
        bool CheckForUnreadSystemMessages(Guid userId);
        void UploadChatAvatar(Guid userId, string fileName);
        string DeleteChatAvatar(Guid userId);
        string GetChatAvatar(Guid userId);
        NotificationSettings GetNotificationSettings(Guid userId);
        void SetNotifSound(Guid userId, bool notifsound);
        /// <summary>
        /// closeTime is a nullable decimal, so null can be passed.
        /// </summary>
        void SetCloseNotificationTime(Guid userId, decimal? closeTime);
        string GetUserNameFromId(Guid User_id);
        /// <summary>
        /// Approval status comes as an int plus a string, for one entry or an array of entries.
        /// </summary>
        void UpdateApprovedStatus(int approvedStatus, Guid billingEntryId, string approvedString);
        void UpdateMultipleApprovedStatus(int approvedStatus, Guid[] billingEntryIds, string approvedString);
        void UpdateBillingEntryDescription(Guid billingEntryid, String currentDescr);
        /// <summary>
        /// Each billing entry update takes totalPrice from the caller alongside hours or price. The
        /// billable and rate forms add an isnonbillable flag.
        /// </summary>
        void UpdateBillingEntryActual(Guid billingEntryid, decimal currentHours, decimal totalPrice);
        void UpdateBillingEntryBillable(Guid billingEntryid, decimal currentHours, decimal totalPrice, bool isnonbillable);
        void UpdateBillingEntryRate(Guid billingEntryid, decimal currentPrice, decimal totalPrice, bool isnonbillable);
        void RemoveEntries(Guid[] billingEntryIds);
        void SetBillingEntryInactive(Guid entry);
        bool CheckForUnapprovedTime(Guid matter, string startDate, string endDate);
        /// <summary>
        /// feeArrangementId defaults to 0 and the id list to null.
        /// </summary>
        List<FeeArrangement> GetFeeArrangements(Guid matterId, int feeArrangementId = 0, int[] feeArrangementIdList = null);
        FeeArrangement GetActiveFeeArrangement(Guid matterId);
        /// <summary>
        /// errorMsg is ref, so the caller initialises it. skipValidation defaults to false, and the
        /// saved arrangement's int id is returned.
        /// </summary>
        int SaveFeeArrangementDetails(FeeArrangement feeArrangement, ref string errorMsg, bool skipValidation = false);
        string DeleteFeeArrangement(int arrangementId);
        /// <summary>
        /// Returns a Guid with the count in out rowCount.
        /// </summary>
        Guid CheckMatterTimeApproved(Guid resultId, BillingSettings settings, out int rowCount);
        CBChartFindResultsResponse CheckPrebillTimeApproved(Guid result, bool onlyApproved, bool PreBillApproval);
        int GetTimeEntryResponsibleType();
        string GetResponsibleTypeName(int type);
        Guid GetBillingEntryMatterId(Guid billingEntryId);
        int ResetBillingEntryInvoiceId(Guid billingEntryId, Guid invoiceId);
        string GetBillingEntryMatterName(Guid matterId);
        void RunFlatFeeAllocations(string startDate, string endDate, int arrangementId);
        void RemoveAllocationsAndActivate(FeeArrangement feeArrangement);
        bool CheckPrebillForUnapprovedTime(Guid invoiceId);
        bool CheckForUnapprovedEntries(Guid[] entryIds);
        void SetEntryPosition(Guid[] entryIds);
        int CheckFeeArrangement(Guid? invoiceId);
        void ResetInvoicePosition(Guid[] entryIds);
        void UpdateBillingEntryCredit(Guid entryId, decimal hours);
        void ApprovePostedEntries(Guid[] entryIds, string approvedString);
        bool CheckForPrebillSnapshot(Guid invoiceId);
        /// <summary>
        /// The prebill model is passed and returned as a string. Reads and updates take an int
        /// version, and the update also records a user name and user Guid.
        /// </summary>
        void SavePrebillModel(Guid invoiceId, string prebillModel);
        string GetPrebillModel(Guid invoiceId, int version);
        PrebillSnapshotHistory GetPrebillSnapshotHistory(Guid invoiceId);
        void UpdatePrebillModel(Guid invoiceId, string prebillModel, int version, string userName, Guid userId);
        PrebillApprovalInvoiceInfo GetPrebillApprovalInvoiceInfo(Guid userId, bool outsideApproval, Guid invoiceId);
        string[] GetMatterIdandName(Guid invoiceId);
        bool UpdateHasApprovalAction(int nodeId, int actionId, bool approvalaction);
        string GetCurrentUserColor(Guid userId);
        bool CheckHasApprovalAction(int nodeId);
        string GetObjectTypeName(int objectType, bool plural = false);
        bool CheckIfEntryIsOnPosted(Guid billingEntryId);
        bool CheckIfEntryFlatRate(Guid billingEntryId);
        /// <summary>
        /// The current date is passed in by the caller as a string.
        /// </summary>
        void PrebillFinalApproval(Guid invoiceId, string currentDate);
        int GetPrebillLicenseActiveCount();
        void UpdatePrebillApprovalLicenseUsers(List<Guid> users);
        bool CheckForOutsideApprovals(Guid invoiceId, Guid currentUserId);
        SecureChatDefinition[] GetSecureChatList(Guid userId, Guid objectId);
        /// <summary>
        /// Both numbers are strings.
        /// </summary>
        SecureChatMessages FindSecureChatIdSenderId(string phoneNumber, string plivoNumber);
        void StoreSMSInSecureChatMessages(SecureChatMessages smsInfo);
        SecureChatMember[] FindOtherSecureChatMembers(Guid chatGuid, Guid senderGuid);
        SecureCallUserInfo FindSecureCallUserInfo(string plivoNumber);
        void CreateSecureChatSMSNotification(Guid userId, Guid chatGuid, string textMessage, Guid senderId);
        SecureChatThreadInformation GetSecureThreadMessagesAndMembers(Guid chatGuid, Guid userId);
        bool GetSecureChatMuted(Guid userId, Guid chatGuid);
        void SetSecureChatMuted(Guid userId, Guid chatGuid, bool chatMuted);
        /// <summary>
        /// Local and UTC dates are both passed as strings beside the URL.
        /// </summary>
        void SetSaveSecureChatWebMessage(Guid chatGuid, string text, string localDate, string utcDate, string url);
        /// <summary>
        /// Returns the new thread's Guid. Object types are ints and the phone number is a string.
        /// </summary>
        Guid SetCreateSecureChatThread(Guid currentUser, Guid currentObject, int objectType, Guid linkedObject, int linkedObjectType, string phoneNumber);
        /// <summary>
        /// Returns a string and also writes a ref string and a ref DateTime, both of which the
        /// caller must initialise.
        /// </summary>
        string GetUserSettings(int settingsType, ref string settingreturn, ref DateTime lastUpdate);
        SchemaObject GetSchemaObject(int objectType);
        DataSet MesaObjectGetCompleteObject(Guid mesaObjId);
        DataSet MesaObjectGetRelatedObjectByRelationships(string objectIds, string relationshipTypes);
        DataSet GetObjectFindItems(string searchObjectTypes, int itemType, int maxCount, int wildCardInfo, string find, int sysItemTypeSet, bool findInactive);
        DataSet GetObjectFindBulk(int mesaObjType, int itemType, string find, bool findInactive);
        /// <summary>
        /// downloadFile and buffer are both ref, so the implementation may put a different MesaFile
        /// or array into the caller's variables. A caller reads the data from its buffer variable
        /// after the call and uses the returned int as the count.
        /// </summary>
        int FileRead(ref MesaFile downloadFile, ref byte[] buffer, int bytesToRead);
        bool GetAuthorizedEdit(Guid objectId, int objectType);
        bool IsAuthorized(Guid objectId, int objectType, int allowRights);
        List<UserActionRecordSecurityModel> GetIsAuthorizedBulk(List<UserActionRecordSecurityModel> securityToCheck);
        NameGuidType GetNameGuidType(Guid objectid);
        long GetEmailSizeLimit();
        /// <summary>
        /// nextByteToRead is a long offset, and each call returns a MesaFile.
        /// </summary>
        MesaFile EmailAttachmentDownload(EmailAttachmentInfo attachmentToDownload, long nextByteToRead);
        SchemaItem ItemGet(int objectType, int itemType);
        SchemaItem ItemGetFromFieldId(string fieldId);
        int ItemTypeByCtrlName(string ctrlName, int objectType);
        bool IsValidSubType(int objectType, int subType);
        string SubTypeNameGet(int objectType, int subType);
        /// <summary>
        /// parentType and parentField are nullable ints defaulting to null.
        /// </summary>
        string BuildFieldId(int objectType, int subType, int? parentType = null, int? parentField = null);
        string ItemLabelGet(int objectType, int itemType);
        int ItemCtrlTypeGet(int objectType, int itemType);
        /// <summary>
        /// All three parts come back as outs.
        /// </summary>
        void ParseFieldId(string fieldId, out int objectType, out int itemType, out int parentItemType);
        void ItemGetTableInformation(int objectType, int itemType, out string tableName, out string columnName);
        /// <summary>
        /// Returns a bool and also the object type, field type and chain through outs, which an
        /// implementation must assign on every normal return.
        /// </summary>
        bool ParseReportingField(string reportField, out int fieldObjectType, out int fieldType, out string chain);
        bool IsDateWithTime(int objectType, int itemType);
        FieldType FieldTypeGet(int objectType, int itemType);
        List<SchemaItem> GetLookupFields(int objectType, int lookupType);
        List<SchemaItem> GetObjectFormItems(int objectType);
        CBDateFormat GetDefaultDateFormat(int objectType, int itemType);
        PluginInfo GetPluginInfoById(int objectType);
        List<FormulaModel> ReadForumlas(int objectType, int itemType);
        DataTable Get_GetAppRegistry();
        DataSet UsersGetRoles(int type, string nameSearchString, bool findInactive, bool getFullRoleDetails);
        DataSet GetDefaultValues(Guid userId, int objectType, bool allFields);
        List<int> ItemsGetByCtsType(int objectType);
        Guid MesaObjectGetObjectByItemValue(int mesaObjectType, int itemType, object itemValue);
        bool Get_ItemExists(int objectType, int itemType, Guid objectId, bool isBulkType);
        SchemaItemDropDownValues GetAllDropDownValues(int objectType);
        /// <summary>
        /// The DataSet is returned and canEdit comes back through an out.
        /// </summary>
        DataSet GetObjectData(Guid objectId, out bool canEdit);
        /// <summary>
        /// lookupId and rowCount are ref, so both must be initialised and may be rewritten. bAsc
        /// and bGetLastRow are required bools.
        /// </summary>
        DataSet LookupGetObjectsOutlook(ref Guid lookupId, int objectType, int startRow, int pageSize, string search, bool bAsc, bool bGetLastRow, ref int rowCount);
        void MesaObjectSetMultipleRelationships(Guid parentObject, string relationString);
        void AuditLogClearLog(DateTime maxDate);
        /// <summary>
        /// The object ids are passed as one string and the value as object.
        /// </summary>
        void SetFieldValues(string objectIds, int objectType, int parentFieldType, int itemType, object value);
        void MesaObjectSetSubType(Guid mesaObjId, int subType);
        /// <summary>
        /// One member both relates and unrelates, chosen by the relate bool.
        /// </summary>
        void MesaObjectRelate(Guid mesaObjId1, Guid mesaObjId2, bool relate);
        void UsersCreateContacts();
        void ObjectSetAs(int objectType, int itemType, Guid parentObjectID, Guid objectID);
        void CBDSPlivoSendMessage(string src, string dst, string text, string clientSite);
        void CBDSPlivoReceiveMessage(string src, string dst, string text, string totalAmount, string messageUid);
        string CBDSPlivoReceiveCall(string src, string dst, string callUid);
        /// <summary>
        /// Every argument is a string, including the amount and date.
        /// </summary>
        void CBDSPlivoSendStatusUpdate(string messageUUID, string totalAmount, string to, string from, string date);
        SecureChatUsersandLinkedContacts GetUsersAndLinkedContacts(Guid chatGuid, Guid currentObject);
        SecureChatPhoneNumberSelect[] GetPhoneNumbersByObject(Guid objectId);
        void AddMemberToSecureChat(Guid chatGuid, Guid memberId, int memberType, string phoneNumber);
        SecureChatLinkedObjects GetSecureChatLinkedItems(Guid objectId, int objectType);
        bool DeleteSecureChatThread(Guid chatGuid);
        bool UnlinkSecureChatThread(Guid chatGuid);
        SecureChatMemberInformation[] GetSecureChatMemberList(Guid chatGuid);
        bool AssignNumberToNewMember(Guid chatGuid, Guid memberId);
        void SecureChatRemoveMember(Guid chatGuid, Guid memberId);
        /// <summary>
        /// The membership members return bools for success, except SecureChatRemoveMember and
        /// AddMemberToSecureChat, which return nothing.
        /// </summary>
        bool SecureChatUpdatePhoneNumber(Guid chatGuid, Guid memberId, string phoneNumber);
        bool GetReportRunOnOpen(int reportId);
        bool CheckEntriesForEditPermission(Guid[] ids);
        bool CheckInvoicesHasPayment(Guid[] ids);
        SecureChatDefinition GetSecureChatDefinitionFromId(Guid chatId);
        SecurePhoneNumberSettings[] GetPhoneNumbersForSettings();
        Guid GetSecureChatMatter(Guid objectId);
        bool UpdateAccountingSettingsCheckDate(string fromDate);
        void MarkDuplicateRemindersRead(Guid[] reminderIds);
        /// <summary>
        /// success is ref, so the caller initialises it and reads it back beside the returned
        /// string.
        /// </summary>
        string AddSecureChatNumber(string phoneNumber, string url, ref bool success);
        string DeleteSecureChatNumber(string phoneNumber, string url, ref bool success);
        void SaveSecureChatAssignedTimekeepers(SecurePhoneNumberSettings[] settings);
        void SendAutoMessage(Guid chatGuid, string message, string url);
        bool CheckObjectForEditPermission(Guid objectId, int objectType);
        int GetUpcomingPrebills(Guid currentUserId);
        /// <summary>
        /// All ten arguments are strings here. CreateCallLogEntry below takes the call id, matter
        /// and contact as Guids, price as a double and duration as an int, so values move between
        /// them with conversion.
        /// </summary>
        void CBDSSavePlivoCallMetaData(string to, string from, string startTime, string utcStartTime, string duration, string callUid, string callPrice, string plivoNumber, string matterId, string contactId);
        string GetPlivoAssignedNumber();
        void CreateCallBillableEvent(string to, string from, string startTime, string utcStartTime, string duration);
        void UpdateSMSInSecureChatMessages(Guid messageUid, double price, string to, string from, string date);
        void CreateCallLogEntry(Guid callUid, double price, string to, string from, string date, int duration, Guid matterId, Guid contactId);
        string CBDSAddPhoneNumber(string phoneNumber, string clientSite);
        string CBDSDeletePhoneNumber(string phoneNumber, string clientSite);
        string CBDSGetOutboundCallerId(string phoneNumber);
        string GetOutboundId(string phoneNumber);
        void QueuePrebillApprovalUsers(Guid[] invoiceIds);
        bool CheckIfActivityInOutlook(Guid activityId);
        /// <summary>
        /// The bank account security rights are set from a settings object. They are read back per
        /// account, per account for the current user, or for all accounts for the current user.
        /// </summary>
        void SetBankAccountSecurityRights(BankAccountSecuritySettings settings);
        List<EventAttendeeResponse> O365_GetResponsesByActivityId(Guid activityId);
        Office365Info GetOffice365Info(Guid objectId, int objectType);
        AttachmentCollection AttachEmbeddedImages(int templateId);
        /// <summary>
        /// Returns a bool and hands back the error text and the chart Guid through outs.
        /// </summary>
        bool SaveChartFromWizard(ChartWizardEditModel chartData, out string errMessage, out Guid chartId);
        ChartWizardEditModel GetChartForWizard(Guid chartId);
        /// <summary>
        /// resultSetId defaults to null.
        /// </summary>
        CBChartModel GetChartDataForWizard(CBChartModel model, Guid? resultSetId = null);
        bool SaveReportDefaultColumns(ObjectTypeDefaultColumnsModel[] model);
        /// <summary>
        /// objectType defaults to 0.
        /// </summary>
        ObjectTypeDefaultColumnsModel[] GetReportDefaultColumns(int objectType = 0);
        int GetUncategorizedReportTabId();
        bool GetReportHasChart(int reportId);
        Guid GetChartIdByReportId(int reportId);
        Guid GetContactIdFromUserId(Guid userId);
        void UpdateTaxItemRateLog(Guid billId, Guid taxItemId);
        string CheckLineItemsForValidDebitAccounts(List<InvoiceModels.LineItemModel> lineItemsToCheck);
        /// <summary>
        /// Each duplicate check takes the record's own id beside the number. The matter check also
        /// takes a global flag and the client id.
        /// </summary>
        bool CheckDuplicateVendorBillNumber(string billNumber, Guid vendorId, Guid vendorBillId);
        bool CheckDuplicateMatterNumber(string matterNumber, Guid clientId, bool global, Guid objectId);
        bool CheckDuplicateClientNumber(string clientNumber, Guid objectId);
        /// <summary>
        /// ReleaseLocks takes only the transactionID, so the id passed to LockResources is the
        /// handle a caller must keep to release. LockUtility and ReleaseLockUtility pair on the
        /// utility string, and the release takes no user id.
        /// </summary>
        bool LockResources(Guid transactionID, List<Guid> resources);
        void ReleaseLocks(Guid transactionID);
        bool LockUtility(Guid userId, string utility);
        void ReleaseLockUtility(string utility);
        BankAccountSecuritySettings GetBankAccountSecurityRights(int bankAccountId);
        BankAccountSecuritySettings GetBankAccountSecurityRightsForUser(int bankAccountId);
        BankAccountSecuritySettings GetAllBankAccountSecurityRightsForUser();
        bool GetPaidInFullStatus(Guid entryGuid);
        ExagoDataObjectModel[] GetListOfExagoDataObjects(string xmlPath);
        ExagoDataObjectFieldModel[] GetFieldsForExagoDataObject(string xmlPath, string dataObjectName, int objectType = 0);
        /// <summary>
        /// Both Exago saves return a bool with an out errorMessage. The object save also takes a
        /// parent XML path.
        /// </summary>
        bool SaveExagoDataObjectSettings(ExagoDataObjectModel[] model, string xmlPath, string parentXmlPath, out string errorMessage);
        bool SaveExagoDataDomainSettings(ExagoDataObjectModel[] model, string xmlPath, out string errorMessage);
        bool CheckObjectLookupsExists(Guid objectId);
        /// <summary>
        /// generatedOn comes out as a DateTime from the readers but goes into SaveWebFormToken as a
        /// string.
        /// </summary>
        string GetWebFormToken(int webFormId, out DateTime generatedOn);
        string GetWebFormTokenByName(string webFormName, out DateTime generatedOn);
        WebFormModel GetWebFormByName(string webFormName);
        WebFormField[] GetWebFormFields(int webFormId);
        void SaveWebFormToken(int webFormId, string jwt, string generatedOn);
        PaymentBillingEntry[] GetPaymentBillingEntryHasNoTimeKeeper(Guid[] invoiceIds);
        Guid[] GetIsOnTrustBankTransferIds(List<Guid> transactionIds, Guid transferId);
        CBObjectData SaveDeposit(DepositsSaveModel depositSaveModel, bool checkRequiredFields);
        /// <summary>
        /// checkRequiredFields, onlyValidate and writeCheck are all required, while SaveDeposit
        /// takes only checkRequiredFields.
        /// </summary>
        CBObjectData SaveTrustBankTransfer(TrustBankTransferSaveModel trustBankTransferSaveModel, bool checkRequiredFields, bool onlyValidate, bool writeCheck);
        void AddPayrixPaymentTransactionTracking(PaymentTransactionTrackingModel[] models);
        /// <summary>
        /// The transaction id is a string, and the three trailing flags default to false.
        /// </summary>
        void UpdatePayrixPaymentTransactionTracking(String transactionId, Guid updatedId, bool isForTransactionRelated = false, bool updateTrustTransaction = false, bool isPaymentComplete = false);
        /// <summary>
        /// The filter takes an offset defaulting to 0. The page member takes the settings again
        /// with a resultsId, start index, page size and extra columns.
        /// </summary>
        FilterResult FilterMatterStatmentObjects(MatterStatementBillingSettings settings, int offset = 0);
        List<MatterStatementBillableObject> GetPageOfMatterStatementObjects(MatterStatementBillingSettings settings, Guid resultsId, int startIndex, int pageSize, List<GridColumn> moreColumns);
        MesaFile GenerateStatementPdfToMemory(string fileName, string htmlString, string baseUrl, int htmlBrowserWidth = 800);
        /// <summary>
        /// All ten parameters are required. The current and original start and end dates are
        /// separate pairs, and utcOffset is an int.
        /// </summary>
        ConflictInfo[] CheckForRecurringSchedConflict(DateTime startDate, DateTime endDate, bool allDayEvent, List<Guid> scheduledUsers, Guid activityId, RecurrenceSettings recurrence, int utcOffset, bool checkForRecurConflict, DateTime originalStartDate, DateTime originalEndDate);
        void Set_ObjectItemValue(Guid objectId, int objectType, int itemType, string value);
        string GetTimekeeperName(Guid timekeeperId);
        BillsFilterSettingsList GetAllBillsFilterSettings();
        List<BillsFilterSettings> GetBillsFilterSettings(string reportActionKey, int settingsId = -1, bool getDefaultSetting = false);
        List<BillsFilterSettings> GetBillsFiltersSettingNames(string reportActionKey);
        List<int> SaveBillsFilterSettings(BillsFilterSettingsList settings);
        void SetBillsFilterSettingDefault(int settingId, string reportActionKey);
        void DeleteBillsFilterSetting(int settingId);
        InvoiceModels.InvoiceGridSettings GetInvoiceGridSettings();
        /// <summary>
        /// receiptsThreshold is passed as a string between two bools.
        /// </summary>
        void SetClientReceiptDocumentSetting(Guid objectId, bool includeReceiptWithBill, string receiptsThreshold, bool useClientSetting);
        /// <summary>
        /// directory defaults to empty and isConsolidateBill to false.
        /// </summary>
        string GetInvoiceAttachedDocumentsAsPdf(Guid invoiceId, string fileName, string directory = "", bool isConsolidateBill = false);
        List<CategoryModel> GetCategoriesList();
        /// <summary>
        /// Burden versions are read by an int array of accounts and a nullable burden Guid; details
        /// are read by burden Guid, or by account and date.
        /// </summary>
        BurdenVersion[] GetBurdenVersions(int[] accountId, Guid? burdenId);
        BurdenDetailNamed[] GetBurdenDetails(Guid burdenId);
        BurdenDetailNamed[] GetBurdenDetailsAccount(int accountId, DateTime date);
        void InsertUpdateBurdenVersion(BurdenVersion version, BurdenDetail[] details);
        void DeleteBurdenVersion(Guid burdenId);
        bool ConvertNegativeInvoiceBalance(Guid invoiceId);
        bool CheckMatterMetricsDateRange(Guid objectId);
        CBSettingsGroup GetSystemSettingsForNonDefinedGroupLedes(string groupName);
        int GetDefaultQueryId(int objectType);
        void WritePrebillApprovalLogToDatabase(string title, DateTime startDate, DateTime endDate, string errorMessage);
        void WriteLoginLogToDatabase(Guid identityid, string username, Guid userid, string note, string message);
        void WriteAgedARReportLogToDatabase(Guid userId, Guid identityid, string viewMode, string configColumn, Guid uniqueId, string name, string note);
        List<SharepointMatterModel> GetMattersBySiteIDs(string[] siteIds);
        SharepointMatterModel[] GetMatterSharePointInfo(Guid[] matterIds);
        Guid GetBillableEventFromTimeExpense(Guid timeExpenseId);
        bool CheckArCeiling(Guid objectId, int objectType);
        Guid GetBillableEventFromTimer(Guid timerId);
        bool SaveDocuSignAuthInformation(DocuSignAccessToken token);
        List<PaymentSubType> GetPaymentSubTypesLists();
        /// <summary>
        /// accountId is a nullable int with no default, dateFilter defaults to null, and
        /// hideDownloadedAch is an int defaulting to 0.
        /// </summary>
        List<VendorBillPaymentNacha> GetVendorBillPaymentForNacha(int? accountId, string dateFilter = null, int hideDownloadedAch = 0);
        string Get_NachaFileLocationPath();
        void Set_UpdateExportedAchPayment(List<Guid> paymentIds);
        /// <summary>
        /// fileName, htmlString and baseUrl all default to empty strings, and the member returns a
        /// string.
        /// </summary>
        string PushInvoiceToEBillingHub(Guid invoiceId, string fileName = "", string htmlString = "", string baseUrl = "");
        /// <summary>
        /// Client ids are strings in these e-billing lookups.
        /// </summary>
        string GetEbhVendorByClientId(string clientId);
        string GetClientNameByClientId(string clientId);
        List<EBillingClient> GetEBillingHubClientList();
        List<string> GetListTypeCredit();
        void WriteWorkflowLog(Guid groupId, Guid objectId, string title, string logMessage, Guid? relatedObjectId);
        void Set_LogPostedBillInfo(Guid invoiceId, string note, string errorMessage);
        /// <summary>
        /// year is an int, and the vendors are given as a list of Guids.
        /// </summary>
        List<VendorViewModel> GetVendorNonEmployeeCompensation(List<Guid> vendorGuids, int year);
        void Utils_SyncEbillingHubStatus();
        /// <summary>
        /// sortByFieldId defaults to an empty string, and the search and response fields are
        /// separate string lists.
        /// </summary>
        List<BasicObject> GetItemListBySearchKeyAndObjectFields(string searchKey, int objectType, List<string> searchOnFields, List<string> responseFields, string sortByFieldId = "");
        void InsertUpdatePlainPaymentObjectsReconciliation(ReconciliationRequestModel requestModel);
        PlainPaymentModel GetPlainPaymentById(int plainPaymentId);
        PlainPaymentModel[] GetPlainPayments(PaymentsReconciliationFilter filter);
        List<CBNavBarItem> GetCBPaymentsNavigationBar();
        /// <summary>
        /// The method form and the FeatureFlags property both return FeatureFlagModel arrays.
        /// UpdateFeatureFlags takes an array of the same type.
        /// </summary>
        MesaUtilities.FeatureFlagModel[] GetFeatureFlags();
        void UpdateFeatureFlags(MesaUtilities.FeatureFlagModel[] models);
    }
}
