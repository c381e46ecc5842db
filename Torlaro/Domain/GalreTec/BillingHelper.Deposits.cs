/*
 * Billing operations that mostly hand work to _requestManager: reversing a refund by saving a
 * negated copy and linking the original to it, loading and saving trust bank transfers, writing
 * one deposit value onto objects grouped by their type, deciding whether an invoice or
 * consolidated bill charges interest or collects tax, and saving vendor bill payments while the
 * bills are locked. The methods here keep no state of their own; they build requests, read fields
 * by numeric id, and turn failures into exceptions, error strings or flags on the returned model.
 * Consolidated bills are answered by checking each of their invoices in turn.
 */
using MesaUtilities;
using VendorModels = MesaUtilities.VendorModels;
using Models;
using Syncfusion.XlsIO;
using System;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using MesaUtilities.Sage;
using Domain.Managers;
using System.Data;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        public Guid CreateRefundForVoidCheck(Guid originalRefundId, DateTime voidDate, bool onlyValidate = false)
        {
            // The reversal is built entirely from this loaded refund, so its distributions,
            // payments and names drive everything saved below.
            Refund originalRefund = _requestManager.GetRefund(originalRefundId, 0);

            List<RefundDistribution> refundDistributions = new List<RefundDistribution>();

            // Only Amount and UnallocatedId are carried into each reversing distribution, with the
            // sign flipped; a distribution of 150.00 becomes -150.00 against the same unallocated
            // entry.
            foreach (RefundDistribution distribution in originalRefund.Distributions)
            {
                refundDistributions.Add(new RefundDistribution
                {
                    Amount = distribution.Amount * decimal.MinusOne,
                    UnallocatedId = distribution.UnallocatedId
                });
            }

            //create a negative refund from the original that will unwired the amount
            Refund newRefund = new Refund()
            {
                RefundAmount = originalRefund.RefundAmount * decimal.MinusOne,
                RefundDate = voidDate,
                ClientId = originalRefund.ClientId,
                ClientName = originalRefund.ClientName,
                BillableObjectId = originalRefund.BillableObjectId,
                BillableObjectName = originalRefund.BillableObjectName,
                RefundType = originalRefund.RefundType,
                AccountId = originalRefund.AccountId,
                HasBankAccount = originalRefund.HasBankAccount,
                ReferenceNumber = originalRefund.ReferenceNumber,
                Notes = "Reversal of " + originalRefund.RefundName,
                Distributions = refundDistributions,
                Payments = originalRefund.Payments,
                ReversalOf = originalRefund.RefundId
            };

            string errorMessage = string.Empty;
            // The out parameter reports failure; any non-empty message is raised as an exception,
            // so the original refund is never marked when the reversal fails to save.
            var savedRefund = _requestManager.SaveRefund(newRefund, onlyValidate, out errorMessage, true);
            if (errorMessage != string.Empty)
            {
                throw new Exception(errorMessage);
            }

            // The id of the just-saved reversal is what gets written back onto the original and
            // returned to the caller.
            Guid reversalId = savedRefund.RefundId;

            // Set main refund's "Reversed By" ID to refund that is reversal
            CBKeyValuePair[] origKeyValuePair =
                                {
                                    new CBKeyValuePair(MesaUtilsBase.GetFieldId(51, 5112), reversalId.ToString())
                                };
            // onlyValidate is passed through here as well, so a validation-only call saves neither
            // the reversal nor this link.
            _requestManager.SaveObject(originalRefundId, 51, origKeyValuePair, onlyValidate, false);

            return reversalId;
        }

        #region Save Deposits and Deposit Payments and associated methods

        /// <summary>
        /// Guid.Empty is treated as "nothing to check" and makes no request at all.
        /// </summary>
        public void EnsurePaymentCreditsInBalance(Guid pcObjectId)
        {
            if(pcObjectId != Guid.Empty)
            {
                EnsurePaymentCreditsInBalance(new List<Guid>() {pcObjectId});
            }
        }

        /// <summary>
        /// An empty list is skipped without a call; a null list is not guarded and would throw on
        /// Count.
        /// </summary>
        public void EnsurePaymentCreditsInBalance(List<Guid> pcObjectIds)
        {
            if(pcObjectIds.Count > 0)
            {
                _requestManager.EnsurePaymentCreditsInBalance(pcObjectIds);
            }
        }

        /// <summary>
        /// List form of the vendor bill check; it passes null as the second argument, and like the
        /// payment credit version it does nothing for an empty list.
        /// </summary>
        public void EnsureVendorBillPaymentCreditsInBalance(List<Guid> pcObjectIds)
        {
            if (pcObjectIds.Count > 0)
            {
                _requestManager.EnsureVendorBillPaymentCreditsInBalance(pcObjectIds, null);
            }
        }

        public void EnsureVendorBillPaymentCreditsInBalance(Guid pcObjectId)
        {
            if (pcObjectId != Guid.Empty)
            {
                EnsureVendorBillPaymentCreditsInBalance(new List<Guid>() { pcObjectId });
            }
        }

        /// <summary>
        /// Returns a view model for either a new or an existing transfer: ids that are not object
        /// type 72 are replaced by Guid.Empty, so the model comes back blank apart from the account
        /// list and closing date.
        /// </summary>
        public TrustBankTransferViewModel GetTrustBankTransfer(Guid transferGuid)
        {
            var result = new TrustBankTransferViewModel();
            if (_requestManager.GetObjectType(transferGuid) != 72)
            {
                transferGuid = Guid.Empty;
            }
            
            // The account choices are filled in every case, including new transfers and not-found
            // ones, so the form always has options.
            List<CBKeyValuePair> accountsList = _requestManager.GetAccountsAsCBKeyValuePairs(new int[] { -1, -2 }); // Trust & General checking accounts
            result.AccountsList = accountsList;
            result.TransferId = transferGuid;

            // A missing or empty setting leaves ClosingDate null instead of parsing an empty
            // string.
            string closingDateValue = _requestManager.GetServerSetting("ClosingDate");

            if (!string.IsNullOrEmpty(closingDateValue))
            {
                result.ClosingDate = MesaUtilsBase.ParseDate(closingDateValue);
            }
            else
            {
                result.ClosingDate = null;
            }

            if (transferGuid != Guid.Empty)
            {
                //Check database to see if transfer exists
                List<Guid> guidList = new List<Guid>();
                guidList.Add(transferGuid);

                // One object of type 72 with these field ids is requested; each field read below
                // must appear in this list or GetDataValue will have nothing to return for it.
                ObjectListRequest olr = new ObjectListRequest()
                {
                    ObjectIds = guidList,
                    ObjectType = 72,
                    StartIndex = 1,
                    PageSize = 1,
                    Fields = new List<int>()
                    {   7201,
                        7202,
                        7203,
                        7204, 
                        7205,
                        7206,
                        7209,
                        7210,
                        7208,
                        7207,
                        7271,
                        7261,
                        6112,
                        1211,
                        7212,
                        7211
                    }
                };

                ObjectListResult dbDepositSearchResult = _requestManager.ObjectListRequest(olr);
                if (dbDepositSearchResult != null && !MesaUtilsBase.CollectionIsNullOrEmpty(dbDepositSearchResult.Objects))
                {
                    BasicObject dbDepositObject = dbDepositSearchResult.Objects[0];

                    result.Amount = MesaUtilsBase.ParseDecimal(dbDepositObject.GetDataValue(7201), 0);
                    // Account ids stored as 0 or that fail to parse become an empty string, so the
                    // view shows no selection; a stored 1010 becomes "1010".
                    result.FromAccountId = MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7202), 0) == 0 ? "" : MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7202), 0).ToString();
                    result.ToAccountId = MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7203), 0) == 0 ? "" : MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7203), 0).ToString();
                    result.TransferDate = MesaUtilsBase.ParseDate(dbDepositObject.GetDataValue(7204)).ToShortDateString();
                    result.TrustBankAccountId = MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7205), 0) == 0 ? "" : MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7205), 0).ToString();
                    result.ExistingOperation = MesaUtilsBase.ParseString(dbDepositObject.GetDataValue(7206));
                    result.ReferenceNumber = MesaUtilsBase.ParseString(dbDepositObject.GetDataValue(7209));
                    result.PaymentType = MesaUtilsBase.ParseString(dbDepositObject.GetDataValue(7210));
                    result.OperatingAccountId = MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7208), 0) == 0 ? "" : MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7208), 0).ToString();
                    result.LiabilityAccountId = MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7207), 0) == 0 ? "" : MesaUtilsBase.ParseInteger(dbDepositObject.GetDataValue(7207), 0).ToString();
                    result.DepositId = MesaUtilsBase.ParseGuid(dbDepositObject.GetDataValue(7271));
                    result.CheckId = MesaUtilsBase.ParseGuid(dbDepositObject.GetDataValue(7261));
                    result.ToBePrinted = MesaUtilsBase.ParseBoolean(dbDepositObject.GetDataValue(6112)); // might be null in db, so we have to account for that and get a bool value
                    result.CheckMemo = MesaUtilsBase.ParseString(dbDepositObject.GetDataValue(1211));
                    result.ReversalOf = MesaUtilsBase.ParseGuid(dbDepositObject.GetDataValue(7212));
                    result.ReversalId = MesaUtilsBase.ParseGuid(dbDepositObject.GetDataValue(7211));
                    // Linked transactions are only loaded when the transfer record itself was
                    // found.
                    result.Transactions = _requestManager.GetTransactionsForTrustBankTransfer(transferGuid).Transactions;
                }
                else
                {
                    // Clearing TransferId here also stops the Plaid lookup below from running for
                    // a transfer that does not exist.
                    result.Success = false;
                    result.ErrorMessage = "Loading Error:<br />The Transfer was not found.";
                    result.TransferId = Guid.Empty;
                    result.DepositId = Guid.Empty;
                }
            }

            // The Plaid transaction id is looked up only for a transfer that was found; new
            // transfers leave it unset.
            if (result.TransferId != Guid.Empty)
            {
                // Has this Transfer been recorded as a journal entry for a Plaid Transaction on a linked account?
                result.PlaidTransactionId = _requestManager.Plaid_GetTransactionIdForObject(result.TransferId);
            }

            return result;
        }

        public CBObjectData SaveTrustBankTransfer(TrustBankTransferSaveModel model, bool onlyValidate = false, bool writeCheck = true)
        {
            // The second argument is always passed as false here; the flags given to this method
            // fill the other two.
            var result = _requestManager.SaveTrustBankTransfer(model, false, onlyValidate, writeCheck);
            return result;
        }

        /// <summary>
        /// Looks up each id's object type one at a time and sorts the ids into four buckets, so a
        /// list of n ids costs n type lookups before any update is sent.
        /// </summary>
        private void UpdateDepositIdOnObjects(List<Guid> idsToUpdate, string updateValue)
        {
            List<Guid> trustChecksToUpdate = new List<Guid>();
            List<Guid> paymentsToUpdate = new List<Guid>();
            List<Guid> generalChecksToUpdate = new List<Guid>();
            List<Guid> journalEntryLineItemsToUpdate = new List<Guid>();

            foreach (Guid id in idsToUpdate)
            {
                int objType = _requestManager.GetObjectType(id);

                // Ids whose type matches none of the four branches are dropped without an error
                // and never updated.
                if (objType == 72)
                {
                    trustChecksToUpdate.Add(id);
                }
                else if (objType == 35)
                {
                    generalChecksToUpdate.Add(id);
                }
                else if (objType == 48) // Payment Credit Type
                {
                    paymentsToUpdate.Add(id);
                }
                else if (objType == 0) // Journal Entry Line Item
                {
                    journalEntryLineItemsToUpdate.Add(id);
                }
            }

            // Each object type stores the deposit value in its own field (4807, 7271, 3573), so
            // the buckets are written separately with their matching field id; empty buckets are
            // skipped inside SetValueForMultiple.
            SetValueForMultiple(paymentsToUpdate, 48, 4807, updateValue);
            SetValueForMultiple(trustChecksToUpdate, 72, 7271, updateValue);
            SetValueForMultiple(generalChecksToUpdate, 35, 3573, updateValue);
            // Journal entry line items have no bulk path here and are updated one call per id.
            if (journalEntryLineItemsToUpdate.Count > 0)
            {
                foreach (Guid id in journalEntryLineItemsToUpdate)
                {
                    _requestManager.SetJournalEntryLineItemDepositId(id, updateValue);
                }
            }
        }

        /// <summary>
        /// Writes one field across many objects of a single type in one request: the ids are
        /// uploaded as a result set and the replacement runs against that set.
        /// </summary>
        public void SetValueForMultiple(List<Guid> objectIds, int objectType, int fieldToChange, string updateValue)
        {
            // A null or empty list sends nothing, which lets callers pass empty buckets without
            // checking.
            if (objectIds != null && objectIds.Count > 0)
            {
                // A null or empty updateValue sets the setToNull flag passed below, so an empty
                // string clears the field for every object.
                bool setToNull = string.IsNullOrEmpty(updateValue) ? true : false;
                Guid resultSetId = _requestManager.UploadResultSet(objectIds);
                _requestManager.ReplaceMultipleFields(resultSetId, objectIds.Count, objectType, 0, fieldToChange, updateValue, "", setToNull);
            }
        }

        #endregion


        /// <summary>
        /// Object type 30 is answered from the invoice itself, type 69 by checking every invoice on
        /// the consolidated bill, and any other type returns false.
        /// </summary>
        public bool InvoiceChargesInterest(Guid invoiceId, int objectType = 30)
        {
            // Step 1: Get the ID of the object that this invoice is for
            Guid billToObjId = Guid.Empty;
            bool invoiceChargesInterest = false;

            if (objectType == 30)
            {
                // A positive value in field 3080 settles the answer at once, before any settings
                // are read.
                var regInterestSetting = _requestManager.GetFieldValue(invoiceId, objectType, 3080);

                if (MesaUtilsBase.ParseDecimal(regInterestSetting) > 0m)
                {
                    return true;
                }

                // Both lookup field ids come from server settings and fall back to -1 when a
                // setting is missing or not a number.
                int invoiceBillableLookupId =
                    MesaUtilsBase.ParseInteger(
                        _requestManager.GetServerSetting("InvoiceBillableLookup"), -1);

                int invoiceBillToCompanyFieldId =
                    MesaUtilsBase.ParseInteger(
                        _requestManager.GetServerSetting("Invoice_BillToCompanyField"),
                        -1);

                // The billable lookup is tried first; the bill-to company is used only when that
                // lookup gives no object.
                var invoiceBillable = _requestManager.GetLookupValue(invoiceId, invoiceBillableLookupId);

                if (invoiceBillable != null && invoiceBillable.GuidId != Guid.Empty)
                {
                    billToObjId = invoiceBillable.GuidId;
                }
                else
                {
                    var invoiceBillTo = _requestManager.GetLookupValue(invoiceId, invoiceBillToCompanyFieldId);

                    if (invoiceBillTo != null && invoiceBillTo.GuidId != Guid.Empty)
                    {
                        billToObjId = invoiceBillTo.GuidId;
                    }
                }

                // When neither lookup gives an object, billToObjId is still Guid.Empty when passed
                // here; the result is whatever the setting lookup returns for it, parsed to a
                // bool.
                var settingValue = _requestManager.GetObjectThenSystemSetting(billToObjId, "Interest", "ChargeInterest");

                return MesaUtilsBase.ParseBoolean(settingValue);
            }
            else if (objectType == 69)
            {
                // get the invoices on the cb and see if any have a setting to charge interest
                var invoices = GetInvoiceIdsFromConsolidatedBillId(invoiceId.ToString());
                foreach (Guid invoice in invoices)
                {
                    // Each invoice is checked with the default type 30, and the loop stops at the
                    // first one that charges interest; with three invoices where the second
                    // charges, the third is never read.
                    invoiceChargesInterest = InvoiceChargesInterest(invoice);
                    if (invoiceChargesInterest)
                    {
                        return invoiceChargesInterest;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same three-way structure as InvoiceChargesInterest, but the early exit reads field 3055
        /// and the fallback setting is ChargeSalesTax in the VatTax group.
        /// </summary>
        public bool InvoiceCollectsTax(Guid invoiceId, int objectType = 30)
        {
            // Step 1: Get the ID of the object that this invoice is for
            Guid billToObjId = Guid.Empty;

            bool invoiceCollectsTax = false;

            if (objectType == 30)
            {
                var taxAmountCharged = _requestManager.GetFieldValue(invoiceId, objectType, 3055);

                // Any positive amount in field 3055 returns true without resolving the bill-to
                // object.
                if (MesaUtilsBase.ParseDecimal(taxAmountCharged) > 0m)
                {
                    return true;
                }

                int invoiceBillableLookupId =
                    MesaUtilsBase.ParseInteger(
                        _requestManager.GetServerSetting("InvoiceBillableLookup"), -1);

                int invoiceBillToCompanyFieldId =
                    MesaUtilsBase.ParseInteger(
                        _requestManager.GetServerSetting("Invoice_BillToCompanyField"), -1);

                var invoiceBillable = _requestManager.GetLookupValue(invoiceId, invoiceBillableLookupId);

                if (invoiceBillable != null && invoiceBillable.GuidId != Guid.Empty)
                {
                    billToObjId = invoiceBillable.GuidId;
                }
                else
                {
                    var invoiceBillTo = _requestManager.GetLookupValue(invoiceId, invoiceBillToCompanyFieldId);

                    if (invoiceBillTo != null && invoiceBillTo.GuidId != Guid.Empty)
                    {
                        billToObjId = invoiceBillTo.GuidId;
                    }
                }

                // The bill-to object is resolved in the same order as for interest, billable
                // lookup first and then bill-to company.
                invoiceCollectsTax = MesaUtilsBase.ParseBoolean(_requestManager.GetObjectThenSystemSetting(billToObjId, "VatTax", "ChargeSalesTax"));
                return invoiceCollectsTax;
            }
            else if (objectType == 69)
            {
                // get the invoices on the cb and see if any have a setting to collect tax
                var invoices = GetInvoiceIdsFromConsolidatedBillId(invoiceId.ToString());
                foreach (Guid invoice in invoices)
                {
                    // Returns true as soon as one invoice on the consolidated bill collects tax;
                    // an empty bill falls through to false.
                    invoiceCollectsTax = InvoiceCollectsTax(invoice);
                    if (invoiceCollectsTax)
                    {
                        return invoiceCollectsTax;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Both callers above use the default, so their consolidated-bill checks include invoices
        /// that are not yet posted.
        /// </summary>
        public List<Guid> GetInvoiceIdsFromConsolidatedBillId(string consolidatedBillId, bool onlyPosted = false)
        {
            var invoicesOnCb = GetInvoicesOnConsolidatedBill(consolidatedBillId);
            if (onlyPosted)
            {
                // With onlyPosted set, unposted invoices are removed before ids are taken, so the
                // result may be shorter than the bill's invoice list.
                invoicesOnCb = invoicesOnCb.Where(i => i.IsPosted).ToList();
            }

            return invoicesOnCb.Select(x => x.InvoiceId).ToList();
        }

        public List<Invoice> GetInvoicesOnConsolidatedBill(string consolidatedBillId)
        {
            return _requestManager.Get_GetInvoicesByConsolidatedBill(consolidatedBillId);
        }

        #region Vendors Methods

        /// <summary>
        /// Fills the payment id, entry date and a default account on each unallocated entry, then
        /// saves the whole collection in one call.
        /// </summary>
        private void SaveVendorBillPaymentUnallocated(VendorModels.VendorBillPayment pcObject, bool unlockUnallocation = false)
        {
            foreach (var item in pcObject.VendorBillPaymentsUnallocated)
            {
                // Locked entries are left as they are unless unlockUnallocation is set, but they
                // are still part of the collection saved below.
                if (!item.IsUnallocationLocked || unlockUnallocation)
                {
                    item.PaymentId = pcObject.Id;
                    item.EntryDate = pcObject.DateReceived;

                    // An account of null or 0 is replaced by the default prepaid account of the
                    // entry's object; entries with no ObjectId keep the missing account.
                    if (!item.AccountId.HasValue || item.AccountId == 0)
                    {
                        if (item.ObjectId != null) item.AccountId = _requestManager.GetDefaultPrepaidAccountForObject(item.ObjectId.Value);
                    }
                }
            }

            _requestManager.SaveVendorBillPaymentsUnallocated(pcObject.VendorBillPaymentsUnallocated, true);
        }

        public PaymentUnallocated[] GetPaymentsUnallocated(Guid? paymentId, Guid? clientId = null, Guid? matterId = null)
        {
            return _requestManager.GetPaymentsUnallocated(paymentId, clientId, matterId);
        }

        public VendorModels.VendorBillPaymentUnallocated[] GetVendorbillPaymentsUnallocated(Guid? paymentId, Guid? vendorId = null)
        {
            return _requestManager.GetVendorBillPaymentsUnallocated(paymentId, vendorId);
        }

        /// <summary>
        /// Locks every vendor bill on the payment's distributions before saving, and always
        /// releases the lock whether the save succeeds, fails or throws.
        /// </summary>
        public VendorModels.VendorBillPayment SaveVendorBillPaymentWithLocks(VendorModels.VendorBillPayment pcObject, ref String errorMsg,
            bool doNotSaveCheck = false,
            bool onlyValidate = false)
        {
            List<Guid> VendorBillIds = pcObject.Distributions.Select(x => x.VendorBillId).ToList();
            // A fresh locking id per call ties these locks to this save alone, so ReleaseLocks
            // frees only what this call took.
            Guid lockingId = Guid.NewGuid();
            try
            {
                bool resLocked = false;
                int tries = 2;
                // At most two lock attempts are made, with a 10 second wait after each failed one,
                // so a call that never gets the lock waits about 20 seconds before reporting
                // failure.
                while (tries > 0 && resLocked == false)
                {
                    if (_requestManager.LockResources(lockingId, VendorBillIds))
                    {
                        resLocked = true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(10000); // 10 seconds
                    }
                    tries--;
                }
                if (resLocked)
                {
                    // Validation errors come back through errorMsg, not as exceptions.
                    var billPaymentResult = SaveVendorBillPayment(pcObject, ref errorMsg, doNotSaveCheck, onlyValidate);

                    // A real save that reports no error but returns no payment, or one with an
                    // empty id, is still treated as a failure with a generic message;
                    // validation-only calls skip this check.
                    if (!onlyValidate && string.IsNullOrEmpty(errorMsg) && (billPaymentResult == null || billPaymentResult.Id == Guid.Empty))
                    {
                        errorMsg = "An unknown error occurred while saving the vendor bill payment";
                    }
                }
                else
                {
                    errorMsg = "Error: The vendor bill payment cannot be saved because one or more vendor bills has other changes in progress";
                }

                _requestManager.ReleaseLocks(lockingId);

                // The object passed in is returned, not billPaymentResult; callers learn the
                // outcome from errorMsg.
                return pcObject;
            }
            catch (Exception ex)
            {
                // Locks are released before the exception is thrown again so a failed save does
                // not leave the bills locked.
                _requestManager.ReleaseLocks(lockingId);
                throw ex;
            }
        }

        #endregion
    }
}
