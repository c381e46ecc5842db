using System;
using System.Collections.Generic;
using Domain.GalreTec;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using MesaUtilities.VendorModels;
using Models;

namespace Domain
{
    /// <summary>
    /// Billing, invoicing, trust accounting, vendor bill and check operations. Many saves take
    /// onlyValidate, which runs checks without persisting.
    /// </summary>
    public interface IBillingHelper
    {
        BillingHelperSettings Settings { get; }
        int BillableObjectType { get; }

        /// <summary>
        /// Get billing rate for a user on a specific product or matter
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="productId"></param>
        /// <param name="objectId"></param>
        /// <param name="entryDate"></param>
        TimeExpenseAdditionalInfo GetBillingRateByUserAndObject(Guid userId, Guid productId = new Guid(), Guid objectId = new Guid(), string entryDate = "");

        /// <summary>
        /// Save time and/or expense entry to the database
        /// </summary>
        /// <param name="timeExpenseEntry">time/expense entry object</param>
        /// <returns>returns the object guid that has been saved</returns>
        CBObjectData SaveTimeExpenseToDb(TimeExpense timeExpenseEntry);

        /// <summary>
        /// Collapses an invoice into a flat fee plus the given expense total. summaryChecked and
        /// notes shape how the converted invoice reads.
        /// </summary>
        string ConvertInvoiceToFlatRate(Guid invoiceId, decimal expenseTotal, decimal flatFee, bool summaryChecked, string notes);

        string RevertInvoiceFromFlatRateNew(Guid invoiceId);

        /// <summary>
        /// Check invoice status, if flat rate, and if has payment
        /// </summary>
        /// <param name="invoiceID"></param>
        /// <param name="converted"></param>
        /// <param name="hasPayments"></param>
        void CheckFlatRateConversion(Guid invoiceID, out bool converted, out bool hasPayments);

        bool CheckInvoiceHasPaymentOrCredits(Guid invoiceID);

        bool CheckInvoiceHasPayments(Guid invoiceID);

        bool CheckInvoiceHasAppliedOrRefund(Guid invoiceId);

        bool CheckVendorBillHasAppliedOrRefund(Guid vendorBillId);

        /// <summary>
        /// Returns through out parameters, like CheckFlatRateConversion.
        /// </summary>
        void CheckFeeTotal(Guid invoiceID, out bool converted, out bool feeTotal);

        bool CheckInvoicePosted(Guid invoiceId);

        bool CheckConsolidatedBillPosted(Guid billId);

        /// <summary>
        /// Searches if a payment happened for an individual invoice in a consolidated bill
        /// </summary>
        /// <param name="billId"></param>
        /// <returns></returns>
        bool CheckConsolidatedBillHasPaymentOrCredits(Guid billId);

        bool CheckConsolidatedBillHasBalance(Guid billId);

        /// <summary>
        /// Check if invoice has a balance
        /// </summary>
        /// <param name="invoiceId"></param>
        /// <returns></returns>
        bool CheckInvoiceHasBalance(Guid invoiceId);

        /// <summary>
        /// Check if object has remaining balance
        /// </summary>
        /// <param name="entryGuid"></param>
        /// <returns></returns>
        bool CheckPaidInFull(Guid entryGuid);

        /// <summary>
        /// Every target id is optional: a line item can belong to an invoice, a vendor bill or a
        /// check. A paused calculation result can be passed to defer recalculation.
        /// </summary>
        CBObjectData SaveLineItem(Guid? invoiceId, LineItemModel lineItem, Guid? pausedCalcResultId = null, Guid? vendorBillId = null, Guid? checkGuid = null, bool onlyValidate = false);

        void ValidateLineItem(LineItemModel lineItem);

        void UpdateLinkedObject(Guid objectId, Guid linkedObjectId, int linkedType = -1);

        /// <summary>
        /// Changed fields versus all fields: the first returns only the differences to save, the
        /// second the full set for a new item.
        /// </summary>
        CBKeyValuePairCollection GetChangedLineItemFields(Guid? invoiceId, Guid? vendorBillId, Guid? checkGuid, LineItemModel lineItem);

        CBKeyValuePairCollection GetAllLineItemFields(Guid? invoiceId, Guid? vendorBillId, Guid? checkGuid, LineItemModel lineItem);

        void UnlinkLinkedObject(Guid objectId, Guid linkedObjectId);

        String ValidateExistingEntries(Guid invoiceId, LineItemModel[] attachBilledIds);

        /// <summary>
        /// The remove and attach arrays are applied to one invoice. isVendorBilling selects vendor
        /// bill handling and linkedObjectId the object they attach to.
        /// </summary>
        void SaveExistingEntries(LineItemModel[] removeIds, LineItemModel[] attachUnbilledIds, LineItemModel[] attachBilledIds, Guid invoiceId, bool isVendorBilling, Guid linkedObjectId);

        /// <summary>
        /// Saves a new trust transaction 
        /// </summary>
        /// <param name="transactionId"></param>
        /// <param name="type"></param>
        /// <param name="matter"></param>
        /// <param name="invoice"></param>
        /// <param name="date"></param>
        /// <param name="creditAmount"></param>
        /// <param name="debitAmount"></param>
        /// <param name="method"></param>
        /// <param name="contact"></param>
        /// <param name="notes"></param>
        /// <param name="payTo"></param>
        /// <param name="paymentId"></param>
        /// <param name="relatedTransactionId"></param>
        /// <param name="trustId"></param>
        /// <param name="checkGuid"></param>
        /// <param name="bankAccountId"></param>
        /// <param name="plaidTransactionId"></param>
        /// <param name="liabilityAccountId"></param>
        /// <param name="onlyValidate"></param>
        /// <returns></returns>
        CBObjectData SaveTransaction(Guid transactionId, string type, Guid? matter, Guid? invoice, DateTime date, decimal? creditAmount, decimal? debitAmount, string method, Guid? contact, string notes, string payTo = "", Guid? paymentId = null, Guid? relatedTransactionId = null, string trustId = "", Guid? checkGuid = null, int? bankAccountId = null, string plaidTransactionId = "", int? liabilityAccountId = null, bool isRetainerTrustAccount = false, bool allowTrustOverdraw = false, bool onlyValidate = false, Guid? reversalOfId = null, bool isSaveBeforeVoid = false);
        /// <summary>
        /// Overload taking a ready AccountTransaction with the same validate, overdraw and void
        /// flags.
        /// </summary>
        CBObjectData SaveTransaction(AccountTransaction transaction, string notes, bool allowTrustOverdraw = false, bool onlyValidate = false,bool isSaveBeforeVoid = false);

        VendorBillPaymentSettings GetVendorBillPaymentSettings(Guid? billableId = null);

        /// <summary>
        /// Saves a default billing rate for a user billing
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        bool SetDefaultBillingRate(Guid userId, decimal? rate);

        /// <summary>
        /// Returns default billing rate for a user
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        decimal? GetDefaultBillingRate(Guid userId);
        
        /// <summary>
        /// Returns an invoice model to be used in an invoice preview/details page
        /// if getDocument is true, the output document path will be included
        /// </summary>
        /// <param name="invoiceViewModel"></param>
        /// <param name="getDocument"></param>
        /// <returns></returns>
        InvoiceModel GetInvoiceModel(InvoiceViewModel invoiceViewModel, bool forPrint = false, bool getDocument = false);

        List<LineItemModel> SortLineItems(List<LineItemModel> lineItems);
        List<LineItemModel> OrderByLineItems(List<LineItemModel> lineItems, int sortby);
        List<LineItemModel> OrderByDescendingLineItems(List<LineItemModel> lineItems, int sortby);

        /// <summary>
        /// start and take page the line items, and totalRows returns the full count before paging.
        /// </summary>
        List<LineItemModel> GetInvoiceLineItems(Guid invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, int start, int take, out int totalRows);

        List<LineItemModel> GetUnbilledLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, int start, int take, out int totalRows);

        InvoiceModel GetBasicInvoiceModel(Guid invoiceId);

        /// <summary>
        /// Generates the preview and returns the invoice id for the new temp invoice created
        /// </summary>
        /// <param name="resultsId"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        Guid GeneratePrebillPreview(Guid resultsId, BillingSettings settings);

        /// <summary>
        /// Gets the invoice to display the preview, create the preview pdf
        /// </summary>
        /// <param name="resultsId"></param>
        /// <returns></returns>
        InvoiceModel RetrievePrebillPreview(Guid resultsId);

        VendorBillModel GetVendorBillModel(VendorBillViewModel vendorBillViewModel);

        List<LineItemModel> GetHistoryBillLineItems(BillHistoryEntryFilter filter);

        void GetHistoryBillSummary(ref InvoiceModel model, BillHistoryEntryFilter filterData);

        List<LineItemModel> GetVendorBillLineItems(Guid invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, int start, int take, out int totalRows);

        List<LineItemModel> GetUnbilledVendorLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, int start, int take, out int totalRows);

        AccountTransaction GetTrustTransaction(Guid transactionId);

        /// <summary>
        /// Get available products
        /// </summary>
        /// <param name="productType">expense/legalservice</param>
        /// <param name="expenseType">expenseonly/vendorbill/invoice</param>
        /// <param name="category">category of the expense item</param>
        /// <returns>List of products</returns>
        List<ProductModel> GetProducts(int productType = -1, int expenseType = -1, int category = -1);

        /// <summary>
        /// Errors come back through errorMsg by ref as well as through the returned id.
        /// </summary>
        Guid SavePaymentCredit(PaymentCredit pcObject, ref string errorMsg, bool unlockUnallocation = false, bool fromPaymentProcessor = false);

        /// <summary>
        /// billableObjectField selects which billable field the reversal uses, and reverseConvFee
        /// also reverses the convenience fee.
        /// </summary>
        Guid MakeReversePayment(PaymentCredit payment, int billableObjectField, bool reverseConvFee);

        /// <summary>
        /// These void-check helpers create the offsetting record dated at the void date for each
        /// kind of original: vendor bill, vendor bill payment, trust bank transfer or refund.
        /// </summary>
        string CreateVendorBillForVoidCheck(VendorBillModel model, DateTime voidDate, decimal amount);
        Guid CreateVendorBillPaymentForVoidCheck(Guid originalPaymentId, DateTime voidDate, bool onlyValidate = false);
        Guid CreateTrustBankTransferForVoidCheck(Guid originalTrustBankTransferId, DateTime voidDate, bool onlyValidate = false);
        Guid CreateRefundForVoidCheck(Guid originalRefundId, DateTime voidDate, bool onlyValidate = false);

        /// <summary>
        /// Single id and list overloads exist for both payment-credit kinds.
        /// </summary>
        void EnsurePaymentCreditsInBalance(Guid pcObjectId);
        void EnsurePaymentCreditsInBalance(List<Guid> pcObjectIds);

        void EnsureVendorBillPaymentCreditsInBalance(List<Guid> pcObjectIds);
        void EnsureVendorBillPaymentCreditsInBalance(Guid pcObjectId);

        TrustBankTransferViewModel GetTrustBankTransfer(Guid transferGuid);

        /// <summary>
        /// writeCheck defaults to true, so a transfer also issues a check unless the caller opts
        /// out.
        /// </summary>
        CBObjectData SaveTrustBankTransfer(TrustBankTransferSaveModel model, bool onlyValidate = false, bool writeCheck = true);

        /// <summary>
        /// Updates a batch of records with a parameterized value
        /// </summary>
        /// <param name="objectIds">list of invoice object ids to update</param>
        /// <param name="fieldToChange">fieldId to update, should be part of the objectType</param>
        /// <param name="updateValue">new value to update the records with</param>
        void SetValueForMultiple(List<Guid> objectIds, int objectType, int fieldToChange, string updateValue);
        /// <summary>
        /// The default object type is the invoice type used throughout this interface, so callers
        /// pass it only for other billable types.
        /// </summary>
        bool InvoiceChargesInterest(Guid invoiceId, int objectType = 30);
        bool InvoiceCollectsTax(Guid invoiceId, int objectType = 30);

        /// <summary>
        /// Ids of the invoices in the bill
        /// </summary>
        /// <param name="consolidatedBillId"></param>
        /// <param name="onlyPosted"></param>
        /// <returns></returns>
        List<Guid> GetInvoiceIdsFromConsolidatedBillId(string consolidatedBillId, bool onlyPosted = false);
        /// <summary>
        /// Get list of invoices on a bill
        /// </summary>
        /// <param name="consolidatedBillId"></param>
        /// <returns></returns>
        List<Invoice> GetInvoicesOnConsolidatedBill(string consolidatedBillId);

        PaymentUnallocated[] GetPaymentsUnallocated(Guid? paymentId, Guid? clientId = null, Guid? matterId = null);
        VendorBillPaymentUnallocated[] GetVendorbillPaymentsUnallocated(Guid? paymentId, Guid? vendorId = null);

        /// <summary>
        /// doNotSaveCheck skips the check record that a vendor bill payment would otherwise write.
        /// </summary>
        VendorBillPayment SaveVendorBillPaymentWithLocks(VendorBillPayment pcObject, ref string errorMsg, bool doNotSaveCheck = false, bool onlyValidate = false);
        Guid SaveVendorBillPaymentCheck(VendorBillPayment billPayment, bool onlyValidate = false);

        /// <summary>
        /// Save check to the system
        /// </summary>
        /// <param name="checkId">Check Guid if already present</param>
        /// <param name="checkDate">Check Date</param>
        /// <param name="accountId">Account Id for bank account</param>
        /// <param name="amount">Amount the check is written for</param>
        /// <param name="payableTo">Person the check is written to</param>
        /// <param name="vendorId">vendor id</param>
        /// <param name="vendorBillPaymentId">vendor bill payment id if the record to save is for check from payment </param>
        /// <param name="trustTransactionId">trust transaction id if the record to save is for check for trust</param>
        /// <param name="notes">any comment</param>
        /// <param name="canSaveCheckNumber">Save check number only for the unprinted checks</param>
        /// <param name="checknumber">Final check number</param>
        /// <param name="toBePrinted">done for queueing checks to print</param>
        /// <returns></returns>
        Guid SaveCheck(Guid checkId, string checkDate, int accountId, decimal amount, Guid? vendorId = null, Guid? clientId = null, Guid? trustBankTransferId = null, Guid? vendorBillPaymentId = null, Guid? trustTransactionId = null, Guid? refundId = null, string notes = "", bool canSaveCheckNumber = true, string checknumber = "", string address = "", bool showOnRegister = false, string plaidTransactionId = "", bool? toBePrinted = null, string payableTo = null, bool onlyValidate = false, Guid? voidOf = null,  bool isSaveBeforeVoid = false);

        Guid SaveReconciledCheck(CheckObjectModel checkModel, string payableTo, bool onlyValidate = false);

        /// <summary>
        /// matchedAccountId has a fixed default that callers override to name the matched account.
        /// </summary>
        bool SavePlaidTransactionMatch(string plaidTransactionId, Guid objectId, int objectType, string objectName = "", int matchedAccountId = -999, bool onlyValidate = false);

        /// <summary>
        /// All results come back through out parameters: errorMessage, the saved check, the
        /// transaction and the vendor bill payment ids. The flags skip saving the vendor bill
        /// payment, mark a duplicate, or mark a save made before voiding.
        /// </summary>
        void WriteCheck(CheckObjectModel checkModel, out string errorMessage, out Guid checkGuid, out Guid transactionId, out Guid savedVendorBillPaymentId, bool onlyValidate = false, bool doNotSaveVendorBillPayment = false, bool isDuplicateCheck = false, bool isSaveBeforeVoid = false);

        /// <summary>
        /// Set the void date for the check
        /// </summary>
        /// <param name="checkId"></param>
        /// <param name="voidDateStr"></param>
        /// <param name="onlyValidate"></param>
        Guid VoidCheckRecord(Guid checkId, string voidDateStr, bool onlyValidate = false, bool isVoidedCheck = false);

        void ValidateTrustTransactionCheck(CheckObjectModel model);

        /// <summary>
        /// Call the method to save a record of write check
        /// </summary>
        /// <param name="checkModel"></param>
        /// <returns></returns>
        Guid SaveCheckObject(CheckObjectModel checkModel, bool onlyValidate = false, bool isSaveBeforeVoid = false);
        CBObjectData SaveProduct(ProductModel productModel, bool isBillingCodesStyle);

        CBObjectData SaveTaxItem(TaxItemModel taxItemModel);

        void UpdateTaxGroupMembers(TaxItemModel taxItemModel, TaxItemModel[] originalGroup, Guid taxItemId);

        Refund SaveRefund(Refund refund);
        Guid SaveRefundCheck(Refund refund);

        VendorBillRefund SaveVendorBillRefund(VendorBillRefund refund);

        CBObjectData GetPaymentCreditForDistributedUnallocatedPayment(int unallocatedPaymentId, decimal distributedAmount);

        void PrepareModelForViewing(ref InvoiceModel model);

        void PrepareModelBillPayOptions(InvoiceModel model);

        void PrepareModelConsolidatedBillPayOptions(ConsolidatedBillPrintModel model);

        /// <summary>
        /// Gets statement of account for the matter for a new invoice
        /// </summary>
        /// <param name="matterId"></param>
        /// <param name="matterName"></param>
        /// <param name="invoiceModel"></param>
        /// <param name="historyBillFilter"></param>
        /// <returns></returns>
        StatementOfAccount GetMatterStatementOfAccount(Guid matterId, string matterName, InvoiceModel invoiceModel = null, BillHistoryEntryFilter historyBillFilter = null);

        /// <summary>
        /// Turns a numeric string into words for the written amount line on checks.
        /// </summary>
        string OutputCurrencySentence(string rawnumber);
        string GetCurrencyNameForChecks();
        string GetCurrencySymbol();

        TrustAccount GetDefaultTrustAccount(Guid billableId);

        /// <summary>
        /// Takes two result sets, one for invoices and payments and one for the view-by grouping,
        /// plus 1-based paging. identityId defaults to Guid.Empty.
        /// </summary>
        List<ARColumns> GetARReportRows(
              string invoicePaymentResultSetId
            , string viewByResultSetId
            , int viewByRowCount
            , int startIndex
            , int pageSize
            , int paymentClientType
            , int viewByObjectType
            , string viewMode
            , bool showDetails
            , string endDate
            , List<ARReportsConfig.ConfigValue> listOfTags
            , ARReportGridSettings gridSettings
            , Guid identityId = new Guid()
            );

        List<BasicField> ParseAdditionalFields(BasicObject data, List<GridColumn> additionalFields, BasicObject invoiceObj, BasicObject paymentObj, BasicObject creditObj);
        string FormatARReportDetailColumnDataField(string invoiceDetailFieldId, string paymentDetailFieldId, string creditDetailFieldId);

        void GetFieldsForStatement(ref InvoiceModel model, StatementType statementType, bool isBillableObject = true);

        /// <summary>
        /// Gets the list of client or company level fields
        /// </summary>
        /// <param name="isBillableObject">true - client/company; false - contact;</param>
        /// <returns></returns>
        BillToFieldsSettings GetBillToFieldsSettings(Guid? objectId, bool isBillableObject);
        ClientAndBillableForPayment GetInvoiceBillableInformation(Guid invoiceId);

        /// <summary>
        /// Returns boolean if the entry is a split billing entry
        /// </summary>
        /// <param name="entryId"></param>
        /// <returns></returns>
        bool IsSplitBillingEntry(Guid entryId);

        VendorBillSettings GetVendorBillSettings();
        bool IsReversalPayment(Guid paymentId);
    }
}
