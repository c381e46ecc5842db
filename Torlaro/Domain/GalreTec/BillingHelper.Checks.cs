/*
 * Saves, links and voids checks through the _requestManager object store. WriteCheck is the entry
 * point for saving. It prepares a trust transaction when needed and saves the check through
 * SaveCheckObject. It then links the trust receipt, saves operating line items through
 * SaveCheckLineItems, or fills a vendor bill payment through BillPaymentFromCheck and saves it. On
 * failure it deletes objects it created and rethrows. VoidCheckRecord negates the check's linked
 * object, writes a reversing check with negated amount and line items through WriteCheck, then
 * marks the original voided and points the linked object at the new check. The onlyValidate flag
 * is forwarded to most of these writes.
 */
using Torlaro.Models.Services;
using Domain.Widgets;
using MesaUtilities;
using MesaUtilities.Enums;
using MesaUtilities.InvoiceModels;
using MesaUtilities.VendorModels;
using MesaUtilities.WebServices.Enums;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        #region Checks
        /// <summary>
        /// This method writes a check in the appropriate fields
        /// </summary>
        /// <param name="checkModel"></param>
        /// <param name="errorMessage"></param>
        /// <param name="checkGuid"></param>
        /// <param name="transactionId"></param>
        /// <param name="savedVendorBillPaymentId"></param>
        /// <param name="onlyValidate"></param>
        /// <param name="doNotSaveVendorBillPayment"></param>
        public void WriteCheck(CheckObjectModel checkModel, out string errorMessage, out Guid checkGuid, out Guid transactionId, out Guid savedVendorBillPaymentId, bool onlyValidate = false, bool doNotSaveVendorBillPayment = false, bool isDuplicateCheck = false, bool isSaveBeforeVoid = false)
        {
            var createCheck = checkModel.CheckGuid == Guid.Empty;
            // All out values are reset first, so a caller that hits the early return or an
            // exception sees Guid.Empty for any id that was not reached.
            checkGuid = Guid.Empty;
            var createTransaction = false;
            transactionId = Guid.Empty;
            savedVendorBillPaymentId = Guid.Empty;
            errorMessage = String.Empty;

            try
            {
                // if this is a trust/retainer check then a trust transaction is created instead
                if (checkModel.IsTrustOrRetainerCheck)
                {
                    // A check already linked to a trust transaction skips this preparation. Only
                    // other trust or retainer checks get a transaction prepared here.
                    if (checkModel.LinkedObjectType != (int)CBObjectType.TrustTransaction)
                    {
                        // The helper reports whether it created the transaction through
                        // createTransaction, which the catch block uses to decide what to delete.
                        // A non-empty errorMessage ends WriteCheck without throwing and before any
                        // check is saved, so the caller must inspect errorMessage.
                        _createTransactionForCheck(checkModel, out createTransaction, out errorMessage, onlyValidate, isSaveBeforeVoid);
                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            return;
                        }

                        // keep the id of the linked trust transaction
                        if (checkModel.LinkedObjectId.HasValue)
                        {
                            // transactionId only gets a value when the model carries a linked id.
                            // Otherwise it stays Guid.Empty, and the catch block then has no
                            // transaction to delete.
                            transactionId = checkModel.LinkedObjectId.Value;
                        }
                    }
                }

                // create check
                checkGuid = SaveCheckObject(checkModel, onlyValidate, isSaveBeforeVoid);
                // Writing the saved id back into the model is needed by later steps.
                // BillPaymentFromCheck copies CheckGuid into the bill payment, so without this a
                // new check's payment would point at Guid.Empty.
                checkModel.CheckGuid = checkGuid;

                // create the trust transaction link if this is a trust/retainer check
                if (checkModel.IsTrustOrRetainerCheck)
                {
                    if (checkModel.LinkedObjectType != (int)CBObjectType.TrustTransaction)
                    {
                        var saveFields = new List<CBKeyValuePair>();
                        if (checkGuid != Guid.Empty)
                        {
                            // Stores the saved check id on the trust receipt object identified by
                            // transactionId. This only happens when the check save returned a
                            // non-empty id.
                            saveFields.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.TrustReceipt, 3509), Value = checkGuid.ToString() });
                            _requestManager.SaveObject(transactionId, (int)CBObjectType.TrustReceipt, saveFields.ToArray(), onlyValidate, isSaveBeforeVoid);
                        }
                    }
                }

                // if this is an operatingcheck - save the line items and payment to vendor - if it exists
                if (checkModel.IsOperatingCheck)
                {
                    if (checkModel.UsesLineItems)
                    {
                        // Set the taxable flag of the line items
                        if (!MesaUtilsBase.CollectionIsNullOrEmpty(checkModel.LineItems))
                        {
                            // Find the istaxable field in the vendor grid
                            var istaxablefield = _settings.VendorGridSettings?.Columns?.FirstOrDefault(x => x.DataFieldEquals("istaxable"));
                            // The taxable flag is only recomputed when the istaxable grid column
                            // is absent or hidden, that is, when the user could not have set it.
                            // The Hide text is compared case-insensitively with "true". When the
                            // column is visible, the flags entered on the line items are kept.
                            if (istaxablefield == null || istaxablefield.Hide.ToLower() == "true")
                            {
                                // Fetched once before the loop, so each line item is matched
                                // against the same in-memory list instead of querying per item.
                                var products = GetProducts((int)CBIncomeExpenseLinkType.Income, 1, -1);
                                foreach (LineItemModel lineItem in checkModel.LineItems)
                                {
                                    // Matched by ProductId against the product's ObjectId. A line
                                    // item whose product is not in the list falls to the else
                                    // branch and is marked not taxable.
                                    var product = products.FirstOrDefault(x => x.ObjectId == lineItem.ProductId);
                                    if (product != null)
                                    {
                                        lineItem.IsTaxable = product.IsTaxable;
                                    }
                                    else
                                    {
                                        lineItem.IsTaxable = false;
                                    }
                                }
                            }
                        }
                        

                        // save line items
                        SaveCheckLineItems(checkGuid, checkModel.DeletedLineItems, checkModel.LineItems, isDuplicateCheck, onlyValidate);
                    }
                    else
                    {
                        // only need to save bill payment if no check line items used
                        if (checkModel.LinkedObjectType != null && !doNotSaveVendorBillPayment)
                        {
                            // Only checks linked to a vendor bill payment get one saved here.
                            // Other link types, and callers passing doNotSaveVendorBillPayment,
                            // such as VoidCheckRecord, skip this block.
                            if (checkModel.LinkedObjectType.Value == (int)CBObjectType.VendorBillPayment)
                            {
                                // check to see we have an associated billpayment
                                var savedVendorPaymentId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(checkGuid, (int)CBObjectType.Check, (int)CBCheckField.VendorBillPaymentId));

                                // create bill payment, if needed
                                var billPayment = new VendorBillPayment();
                                billPayment.Id = savedVendorPaymentId;

                                // save to bill payment object data
                                if (BillPaymentFromCheck(checkModel, ref billPayment))
                                {
                                    // save vendor bill payment and get the id
                                    var t_errorMessage = String.Empty;
                                    var save_payment = SaveVendorBillPaymentWithLocks(billPayment, ref t_errorMessage, false, onlyValidate);
                                    if (!String.IsNullOrEmpty(t_errorMessage))
                                    {
                                        // The error reported through the ref string is turned into
                                        // an exception so the catch block below runs its cleanup
                                        // of the check and transaction.
                                        throw new Exception(t_errorMessage);
                                    }
                                    savedVendorBillPaymentId = save_payment.Id;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // delete partially saved objects
                if (!onlyValidate)
                {
                    // Cleanup only runs for real saves. Under onlyValidate nothing was persisted.
                    // Example: a new check saved as id A, then a failing bill payment, deletes
                    // [A]. An edited check (createCheck false) is never deleted.
                    var objects = new List<Guid>();
                    if (checkGuid != Guid.Empty && createCheck)
                    {
                        objects.Add(checkGuid);
                    }
                    if (transactionId != Guid.Empty && createTransaction)
                    {
                        objects.Add(transactionId);
                    }

                    if (objects.Any())
                    {
                        try
                        {
                            // If the delete itself fails, both messages are combined and thrown
                            // here, so the generic "ERROR: " message below is not produced for
                            // that case.
                            _requestManager.DeleteObjects(objects);
                        }
                        catch (Exception inner)
                        {
                            errorMessage = "ERROR SAVING CHECK: " + e.Message + " ; ERROR DELETING PARTIAL OBJECTS: " + inner.Message;
                            throw new Exception(errorMessage, e);
                        }
                    }
                }

                // Every failure path ends in a rethrow carrying the original exception as inner
                // exception. errorMessage is also set for callers that read the out value.
                errorMessage = "ERROR: " + e.Message;
                throw new Exception(errorMessage, e);
            }
        }

        /// <summary>
        /// Based on the entered information save the check line items as well as their associations within the check itself
        /// </summary>
        /// <param name="checkId"></param>
        /// <param name="deletedLineItems"></param>
        /// <param name="lineItems"></param>
        /// <param name="isDuplicateCheck"></param>
        /// <param name="onlyValidate"></param>
        private void SaveCheckLineItems(Guid checkId, string[] deletedLineItems, List<LineItemModel> lineItems, bool isDuplicateCheck = false, bool onlyValidate = false)
        {
            // remove deleted objects first if any
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(deletedLineItems))
            {
                // Entries that do not parse to a non-empty Guid are skipped, so blank or malformed
                // ids in deletedLineItems are ignored.
                var lis = new List<Guid>(deletedLineItems.Length);
                for (int i = 0; i < deletedLineItems.Length; i++)
                {
                    var liGuid = MesaUtilsBase.ParseGuid(deletedLineItems[i]);
                    if (liGuid != Guid.Empty)
                    {
                        lis.Add(liGuid);
                    }
                }

                // they were not created in this method - so we don't want to delete them here
                if (!onlyValidate && lis.Count > 0)
                {
                    // The store calls work on a result set, so the ids are uploaded first. Its id
                    // is then passed to the unlink, the CheckId field clear and the billing table
                    // update in that order.
                    var resultsetId = _requestManager.UploadResultSet(lis);
                    _requestManager.LinkMultipleObjects(resultsetId, false, isDuplicateCheck, new[] { checkId.ToString() });
                    // Clears the CheckId field on every line item in the result set (lis.Count
                    // rows), detaching them from the check without removing the line items
                    // themselves.
                    _requestManager.ReplaceMultipleFields(resultsetId, lis.Count, (int)CBObjectType.LedgerItem, 0, (int)CBLedgerItemField.CheckId, string.Empty, string.Empty);
                    _requestManager.Set_UpdateBillingTablesByResultSet(resultsetId, (int)CBObjectType.LedgerItem);
                }
            }

            if (!MesaUtilsBase.CollectionIsNullOrEmpty(lineItems))
            {
                // Hook up line items
                foreach (var li in lineItems)
                {
                    var editLiGuid = MesaUtilsBase.ParseGuid(li.ID);
                    // Only new line items (no parseable id) or those with at least one changed
                    // grid field are saved. Unchanged existing items are left untouched, which
                    // avoids one save per row.
                    if (editLiGuid == Guid.Empty || li.GridFields.Any(gf => gf.ValueChanged))
                    {
                        // The stored vendor and invoice links of an existing line item override
                        // what the model carries, but only when they are non-empty. This keeps an
                        // item attached to its invoice and vendor when the check edit does not
                        // include them.
                        var vendorId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(editLiGuid, (int)CBObjectType.LedgerItem, (int)CBLedgerItemField.ExclusiveVendorId));
                        var invoiceId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(editLiGuid, (int)CBObjectType.LedgerItem, (int)CBLedgerItemField.InvoiceId));

                        if (invoiceId != Guid.Empty)
                        {
                            li.InvoiceId = invoiceId;
                        }
                        if (checkId != Guid.Empty)
                        {
                            li.CheckId = checkId;
                        }
                        if (vendorId != Guid.Empty)
                        {
                            li.VendorId = vendorId;
                        }

                        // The invoice id passed here is the one read from the store, not the
                        // model's, and it may be Guid.Empty for an item that has never been
                        // invoiced.
                        SaveLineItem(invoiceId, li, null, null, checkId, onlyValidate);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Copy the check data into the vendor bill payment that is linked to the check
        /// </summary>
        /// <param name="checkModel"></param>
        /// <param name="billPayment"></param>
        /// <returns></returns>
        private bool BillPaymentFromCheck(CheckObjectModel checkModel, ref VendorBillPayment billPayment)
        {
            // The method returns true only when the payee key resolves to a vendor. For a null
            // model, a null payee or any other payee type it returns false and leaves billPayment
            // unchanged, including the Id the caller set.
            if (checkModel == null)
                return false;

            if (checkModel.Payee != null)
            {
                var key = MesaUtilsBase.ParseGuid(checkModel.Payee.Key);
                var payeeType = _requestManager.GetObjectType(key);
                if (payeeType == (int)CBObjectType.Vendor)
                {
                    var accountType = _requestManager.GetAccountType(checkModel.AccountId);
                    // HasBankAccount is true only when the check's account is of the Checking
                    // type. Any other account type sets it to false.
                    var isCheckingAccount = accountType.AccountTypeId == (int)AccountTypes.Checking;

                    // Taken from the model, which WriteCheck updated with the saved check id
                    // before calling here.
                    billPayment.CheckId = checkModel.CheckGuid;
                    billPayment.VendorId = key;
                    billPayment.AccountId = checkModel.AccountId;
                    billPayment.DateReceived = MesaUtilsBase.ParseDate(checkModel.CheckDate);
                    billPayment.Amount = checkModel.Amount;
                    // The payment type is stored as the description text of the Check enum value,
                    // not its number.
                    billPayment.VendorBillPaymentType = MesaUtilsBase.GetEnumDescription(BillingPaymentTypes.Check);
                    billPayment.ReferenceNumber = checkModel.CheckNumber;
                    billPayment.Notes = checkModel.Memo;
                    billPayment.ToBeDeleted = checkModel.ToBeDeleted;
                    billPayment.Distributions = checkModel.Distributions;
                    billPayment.HasBankAccount = isCheckingAccount;
                    billPayment.ToBePrinted = checkModel.ToBePrinted;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Void a check
        /// </summary>
        /// <param name="checkId"></param>
        /// <param name="voidDateStr"></param>
        /// <param name="onlyValidate"></param>
        /// <param name="isVoidedCheck"></param>
        /// <returns></returns>
        public Guid VoidCheckRecord(Guid checkId, string voidDateStr, bool onlyValidate = false, bool isVoidedCheck = false)
        {
            // VoidCheckRecord does not change the original check's amount or lines. It writes a
            // second check whose amounts are negated and records it on the original as
            // VoidedCheckId. It returns the id of that new check.
            var checkModel = _requestManager.GetCheckObject(checkId);
            var voidDate = MesaUtilsBase.ParseDate(voidDateStr);

            // All three parts must hold: a non-null id, an id other than Guid.Empty, and a known
            // type. Otherwise no linked object is negated and no copy-back runs at the end.
            var hasLinkedObj = checkModel.LinkedObjectId != null && checkModel.LinkedObjectId.Value != Guid.Empty && checkModel.LinkedObjectType != null;
            if (hasLinkedObj)
            {
                var linkedObjId = Guid.Empty;
                switch (checkModel.LinkedObjectType.Value)
                {
                    case ((int)CBObjectType.VendorBillPayment):
                        #region Create Vendor Bill Payment
                        // negate vendor bill payment
                        linkedObjId = CreateVendorBillPaymentForVoidCheck(checkModel.LinkedObjectId.Value, voidDate, onlyValidate);
                        // The model now points at the negating bill payment instead of the
                        // original. The reversing check written later therefore links to the
                        // negation, and the copy-back at the end sets the CheckId field of this
                        // new object.
                        checkModel.LinkedObjectId = linkedObjId;
                        // Bills paid by the voided check get a negative bill and a vendor credit

                        if (checkModel.VendorId != Guid.Empty && isVoidedCheck)
                        {
                           // Queried with the negating payment id assigned above. Only rows with a
                           // non-empty PaymentDistributionId are kept, and each row becomes one
                           // voided bill plus a vendor credit.
                           var existingBillPayments = _requestManager.GetPaymentVendorBills(checkModel.VendorId, checkModel.LinkedObjectId.Value).Where(t => t.PaymentDistributionId != Guid.Empty).Select(t => t);

                            List<GridColumn> additionalFields;
                            List<GridColumn> billViewAdditionalFields;
                            GetAdditionalFields(_settings.VendorGridSettings, out additionalFields, out billViewAdditionalFields);

                           if(existingBillPayments.Count() > 0)
                            {
                                foreach (var bp in existingBillPayments)
                                {
                                    // Create the vendor bill view model
                                    var model = new VendorBillViewModel();
                                    model.ParentId = bp.Id;
                                    model.ParentType = (int)CBObjectType.VendorBill;
                                    model.Editable = false;
                                    model.LineItemType = (int)CBObjectType.LedgerItem;

                                    // Got the vendor bill model
                                    var vendorBillModel = GetVendorBillModel(model);
                                    vendorBillModel.VendorBillGridSettings = _settings.VendorGridSettings;
                                    // The new bill reuses the paid bill's number with a suffix,
                                    // for example "1042" becomes "1042_Voided".
                                    vendorBillModel.BillNumber = bp.BillNumber + "_Voided";
                                    vendorBillModel.VendorId = bp.VendorId;
                                    vendorBillModel.VendorName = bp.VendorName;

                                    if (vendorBillModel != null)
                                    {
                                        if (vendorBillModel.BillId != Guid.Empty)
                                        {
                                            // An empty string from CreateVendorBillForVoidCheck
                                            // means the negative bill was created. Only then are
                                            // its distributions negated and the credit payment
                                            // saved. A non-empty result skips this bill without
                                            // throwing.
                                            if (string.IsNullOrEmpty(CreateVendorBillForVoidCheck(vendorBillModel, voidDate, bp.AmountBalance)))
                                            {
                                                _requestManager.CreateNegativeVendorBillDistributions(vendorBillModel.BillId);

                                                var savepaymentModel = new VendorBillPayment();
                                                // The credit carries no cash (Amount 0). The bill's
                                                // remaining balance goes into
                                                // AppliedCreditPrePaidAmount. For example, a balance
                                                // of 250 gives Amount 0 and
                                                // AppliedCreditPrePaidAmount 250.
                                                savepaymentModel.IsCredit = true;
                                                savepaymentModel.IsCashBasis = _requestManager.GetServerSettingBool("AccountingUsesCashBasis", true);
                                                savepaymentModel.AllowUnappliedVendorPayment = true;
                                                savepaymentModel.AppliedCreditPrePaidAmount = bp.AmountBalance;
                                                savepaymentModel.DateReceived = voidDate;
                                                savepaymentModel.Amount = 0;
                                                savepaymentModel.VendorBillPaymentType = "vendorcredit";
                                                savepaymentModel.VendorId = bp.VendorId;       

                                                // Builds exactly two credit distributions against
                                                // the paid bill. The first (i == 0) has amount 0.
                                                // The second is an unallocated distribution for the
                                                // full AmountBalance, dated on the void date. With a
                                                // balance of 250 they are 0 and 250.
                                                for (int i = 0; i < 2; i++)
                                                {
                                                    var billDist = new VendorBillPaymentDistribution();
                                                    billDist.VendorBillId = bp.Id;
                                                    if (i == 0)
                                                    {
                                                        billDist.Amount = 0;
                                                    }
                                                    else
                                                    {
                                                        var unallocatedBills = GetVendorbillPaymentsUnallocated(null, bp.VendorId);
                                                        // Finds the unallocated record created for the new
                                                        // negative bill. When none matches,
                                                        // VendorBillPaymentUnallocatedId is left unset. More
                                                        // than one match makes SingleOrDefault throw
                                                        // InvalidOperationException.
                                                        var unallocatedBill = unallocatedBills.SingleOrDefault(c => c.NegativeBillId == vendorBillModel.BillId);

                                                        billDist.IsUnallocatedDist = true;
                                                        billDist.DistributionDate = voidDate;
                                                        billDist.Amount = bp.AmountBalance;
                                                        if (unallocatedBill != null && unallocatedBill.Id != null)
                                                        {
                                                            billDist.VendorBillPaymentUnallocatedId = unallocatedBill.Id.Value;
                                                        }
                                                    }

                                                    billDist.IsCredit = true;
                                                    savepaymentModel.Distributions.Add(billDist);
                                                }

                                                var compathibilityMsg = string.Empty;

                                                //Create bill payment for negative bill
                                                SaveVendorBillPaymentWithLocks(savepaymentModel, ref compathibilityMsg, !savepaymentModel.IsTypeCheck, onlyValidate);
                                                // An error from the credit save aborts the void
                                                // here, before the reversing check is written and
                                                // before the original is marked voided.
                                                if (!String.IsNullOrEmpty(compathibilityMsg))
                                                {
                                                    throw new Exception(compathibilityMsg);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                         }

                        break;
                    #endregion

                    case ((int)CBObjectType.TrustTransaction):
                        #region Create Trust Bank Transfer
                        // A trust bank transfer that has already been deposited cannot be
                        // reversed. The message uses the type names configured in the store for
                        // checks and trust transactions.
                        if (checkModel.IsTrustBankTransferDeposited)
                        {
                            var checkStr = _requestManager.GetObjectTypeName((int)CBObjectType.Check, showBusinessStyleDesignationOverride: false);
                            var trustReceiptStr = _requestManager.GetObjectTypeName((int)CBObjectType.TrustTransaction, showBusinessStyleDesignationOverride: false);
                            throw new Exception(String.Format("The {0} cannot be voided because its linked {1} has been deposited.", checkStr, trustReceiptStr));
                        }

                        // negate trust bank transfer
                        linkedObjId = CreateTrustBankTransferForVoidCheck(checkModel.LinkedObjectId.Value, voidDate, onlyValidate);
                        checkModel.LinkedObjectId = linkedObjId;
                        #endregion
                        break;
                    case ((int)CBObjectType.TrustReceipt):
                        #region Trust Receipts
                        // Trust receipts are only permission-checked. No negating object is
                        // created and LinkedObjectId keeps its original value, so the copy-back
                        // below also skips this type.
                        ValidateTrustTransactionCheck(checkModel);
                        #endregion
                        break;
                    case ((int)CBObjectType.Refund):
                        #region Refunds
                        // negate refund
                        linkedObjId = CreateRefundForVoidCheck(checkModel.LinkedObjectId.Value, voidDate, onlyValidate);
                        checkModel.LinkedObjectId = linkedObjId;
                        #endregion
                        break;
                }
            }

            // Get the line items
            var lineItems = _requestManager.GetCheckBaseLineItems(checkId);
            var toUnbill = new List<LineItemModel>();
            var voidCheckLineItems = new List<LineItemModel>();
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(lineItems))
            {
                // Get the billed line items
                foreach (LineItemModel origLineItem in lineItems)
                {
                    // Line items never invoiced are also flagged non-billable and hidden on the
                    // original, so they cannot be billed later. Invoiced items keep their flags.
                    if (origLineItem.InvoiceId == Guid.Empty)
                    {
                        origLineItem.IsNonBillable = true;
                        origLineItem.HideFromInvoice = true;
                        toUnbill.Add(origLineItem);
                    }

                    // Every line item, billed or not, gets a negated copy for the reversing check.
                    // The cleared ID makes it save as a new item, and the invoice and check links
                    // are cleared. For example, Price 120 and ActualPrice 120 become -120 each.
                    var lineItemCopy = origLineItem.Copy();
                    lineItemCopy.ID = string.Empty;
                    lineItemCopy.InvoiceId = Guid.Empty;
                    lineItemCopy.CheckId = Guid.Empty;
                    lineItemCopy.Price = lineItemCopy.Price * -1;
                    lineItemCopy.ActualPrice = lineItemCopy.ActualPrice * -1;
                    // Make sure the categories are carried through
                    lineItemCopy.CategoryId = origLineItem.CategoryId;
                    voidCheckLineItems.Add(lineItemCopy);
                }
            }

            #region Create Check
            var checkDate = MesaUtilsBase.ParseDate(checkModel.CheckDate);
            var currMemo = checkModel.Memo;
            // The memo records the original date and memo, for example "Void of Check dated <short
            // date>. Original memo: Rent". The date text follows the current culture's short date
            // format.
            checkModel.Memo = string.Format("Void of Check dated {0}", checkDate.ToShortDateString());
            if (!string.IsNullOrEmpty(currMemo))
            {
                checkModel.Memo = string.Format("{0}. Original memo: {1}", checkModel.Memo, currMemo);
            }
            // The reversing check is dated on the void date and carries the negated amount. For
            // example, an Amount of 500 becomes -500.
            checkModel.CheckDate = voidDateStr;
            checkModel.Amount = checkModel.Amount * -1;
            // Clearing CheckGuid makes WriteCheck treat this as a new check. Its createCheck flag
            // becomes true, so a failed write deletes the partial check. Setting IsCheckReconciled
            // to false sends SaveCheckObject down the SaveCheck path rather than
            // SaveReconciledCheck.
            checkModel.CheckGuid = Guid.Empty;
            checkModel.TrustTransactionId = Guid.Empty;
            checkModel.IsCheckReconciled = false;
            checkModel.PlaidTransactionId = string.Empty;
            checkModel.LineItems = voidCheckLineItems;
            // The original's id is passed as VoidOf, which SaveCheckObject forwards to SaveCheck.
            checkModel.VoidOf = checkId;
            var errorMessage = string.Empty;
            var createdCheck = Guid.Empty;
            var createdTrustKey = Guid.Empty;
            var checkVendorBillPayment = Guid.Empty;

            // doNotSaveVendorBillPayment is true because any linked bill payment was already
            // negated above. WriteCheck must not save another one from this model.
            WriteCheck(checkModel, out errorMessage, out createdCheck, out createdTrustKey, out checkVendorBillPayment, onlyValidate, true);
            #endregion

            #region Save Co-Dependant Fields, such as vendorbillpayment.checkid
            var originalLineItemFieldsToChange = new CBKeyValuePairCollection();
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(toUnbill))
            {
                // The same two field values, NonBillable and HideFromInvoice set to "true", are
                // applied to every original line item in toUnbill.
                originalLineItemFieldsToChange.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.LedgerItem, (int)CBLedgerItemField.NonBillable), Value = "true" });
                originalLineItemFieldsToChange.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.LedgerItem, (int)CBLedgerItemField.HideFromInvoice), Value = "true" });

                // loop through toUnbill and save
                foreach (var originalToChange in toUnbill)
                {
                    // Each save runs on a thread-pool task that is not awaited. The method
                    // continues to the check updates below and returns without waiting for these
                    // saves to finish.
                    Task.Run(() =>
                    {
                        _requestManager.SaveObject(new Guid(originalToChange.ID), (int)CBObjectType.LedgerItem, originalLineItemFieldsToChange.ToArray(), onlyValidate);
                    });
                }
            }

            var toSave = new CBKeyValuePairCollection();
            var copyBack = new CBObjectInfo();
            copyBack.ObjectType = (int)CBObjectType.Check;
            copyBack.ObjectId = checkId.ToString();

            // The original check is marked voided, its memo becomes "*** VOIDED *** " followed by
            // the old memo, and VoidedCheckId points to the reversing check. This links the two
            // checks from the original's side.
            toSave.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.Check, (int)CBCheckField.IsVoided), Value = "true" });
            toSave.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.Check, (int)CBCheckField.Memo), Value = string.Format("*** VOIDED *** {0}", currMemo) });
            toSave.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.Check, (int)CBCheckField.VoidedCheckId), Value = createdCheck.ToString() });

            if (hasLinkedObj && checkModel.LinkedObjectType.Value == (int)CBObjectType.VendorBillPayment)
            {
                // For vendor bill payment links the original check's payee key is written back
                // from the model.
                toSave.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId((int)CBObjectType.Check, (int)CBCheckField.PayeeKey), Value = checkModel.Payee.Key });
            }

            _requestManager.SaveObject(copyBack
                               , toSave
                               , false
                               , onlyValidate: onlyValidate);

            // Trust receipts are excluded because no negating object was created for them.
            if (hasLinkedObj &&
                checkModel.LinkedObjectType.Value != (int)CBObjectType.TrustReceipt)
            {
                string culprit = string.Empty;
                // Selects the CheckId field of the linked object's type. Any type not listed
                // leaves culprit empty, and the save below is skipped.
                switch (checkModel.LinkedObjectType.Value)
                {
                    case (int)CBObjectType.VendorBillPayment:
                        culprit = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBillPayment, (int)CBVendorBillPaymentField.CheckId);
                        break;
                    case (int)CBObjectType.TrustTransaction:
                        culprit = MesaUtilsBase.GetFieldId((int)CBObjectType.TrustTransaction, (int)CBTrustTransactionField.CheckId);
                        break;
                    case (int)CBObjectType.Refund:
                        culprit = MesaUtilsBase.GetFieldId((int)CBObjectType.Refund, (int)CBRefundField.CheckId);
                        break;
                }

                if (!String.IsNullOrEmpty(culprit))
                {
                    // LinkedObjectId here is the negating object created earlier, so its CheckId
                    // field is set to the reversing check.
                    var copyBackTrans = new CBObjectInfo { ObjectType = checkModel.LinkedObjectType.Value, ObjectId = checkModel.LinkedObjectId.Value.ToString() };
                    var transactionFields = new CBKeyValuePairCollection();

                    transactionFields.Add(new CBKeyValuePair { Key = culprit, Value = createdCheck.ToString() });

                    _requestManager.SaveObject(copyBackTrans, transactionFields, false, onlyValidate: onlyValidate);
                }

                #endregion
            }

            return createdCheck;
        }

        public void ValidateTrustTransactionCheck(CheckObjectModel model)
        {
            // Only payment and transfer types are checked, each requiring full control over its
            // own access right on the check's bank account. Any other transaction type passes
            // without a check.
            if (model.TrustTransactionType == TrustTransactionTypes.Payment)
            {
                var trustSecurityRights = _requestManager.GetBankAccountSecurityRightsForUser(model.AccountId);
                if (!trustSecurityRights.GetAccessRight(AccessRightType.TrustPayments, AccessRightsLevel.FullControl))
                {
                    var paymentStr = _requestManager.GetObjectTypeName((int)CBObjectType.Refund);
                    throw new Exception(string.Format("User is unauthorized to manage {0} for this account", paymentStr));
                }
            }
            else if (model.TrustTransactionType == TrustTransactionTypes.Transfer)
            {
                var trustSecurityRights = _requestManager.GetBankAccountSecurityRightsForUser(model.AccountId);
                if (!trustSecurityRights.GetAccessRight(AccessRightType.TrustTransfers, AccessRightsLevel.FullControl))
                {
                    var refundStr = _requestManager.GetObjectTypeName((int)CBObjectType.TrustTransaction);
                    throw new Exception(string.Format("User is unauthorized to manage {0} for this account", refundStr));
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Save check object
        /// </summary>
        /// <param name="checkModel"></param>
        /// <param name="onlyValidate"></param>
        /// <param name="isSaveBeforeVoid"> Saving the check before applying the void action</param>
        public Guid SaveCheckObject(CheckObjectModel checkModel, bool onlyValidate = false, bool isSaveBeforeVoid = false)
        {
            // set ids for vendor and contact
            Guid? vendorkey = null;
            // At most one of the four linked keys is set, according to the stored type of
            // LinkedObjectId. vendorkey and contactkey are likewise exclusive.
            Guid? contactkey = null;
            Guid? linkedBillPaymentKey = null;
            Guid? linkedTransOrProformaReceiptKey = null;
            Guid? linkedTrustTransKey = null;
            Guid? linkedRefundKey = null;

            string redirectName = null;
            bool isUnlinked = false;

            // we have either a bill or a transaction type for linked id
            if (checkModel.Payee != null)
            {
                // payee key will either be a cx_entity_id or a cx_person_id
                var payeeKey = MesaUtilsBase.ParseGuid(checkModel.Payee.Key);
                if (payeeKey != Guid.Empty)
                {
                    // The payee key is classified by its stored type. A key that is neither a
                    // vendor nor a contact leaves both keys null, but its display value is still
                    // used as redirectName.
                    var payeeType = _requestManager.GetObjectType(payeeKey);
                    if (payeeType == (int)CBObjectType.Vendor)
                    {
                        vendorkey = payeeKey;
                    }
                    else if (payeeType == (int)CBObjectType.Contact)
                    {
                        contactkey = payeeKey;
                    }
                }

                redirectName = checkModel.Payee.Value;
            }

            // A null or empty linked id marks the check as unlinked. A linked id of any other type
            // sets no key but keeps isUnlinked false.
            if (checkModel.LinkedObjectId.GetValueOrDefault() != Guid.Empty)
            {
                // may be a bill payment or a transaction of certain type
                var linkedKeyType = _requestManager.GetObjectType(checkModel.LinkedObjectId.Value);
                if (linkedKeyType == (int)CBObjectType.VendorBillPayment)
                {
                    linkedBillPaymentKey = checkModel.LinkedObjectId.Value;
                }
                else if (linkedKeyType == (int)CBObjectType.TrustReceipt)
                {
                    linkedTransOrProformaReceiptKey = checkModel.LinkedObjectId.Value;
                }
                else if (linkedKeyType == (int)CBObjectType.Refund)
                {
                    linkedRefundKey = checkModel.LinkedObjectId.Value;
                }
                else if (linkedKeyType == (int)CBObjectType.TrustTransaction)
                {
                    linkedTrustTransKey = checkModel.LinkedObjectId.Value;
                }
            }
            else
            {
                isUnlinked = true;
            }

            var saveKey = Guid.Empty;
            // Reconciled checks go through SaveReconciledCheck, which receives only the model and
            // payee name. The vendor, contact and linked keys computed above are used only by
            // SaveCheck.
            if (checkModel.IsCheckReconciled)
            {
                saveKey = SaveReconciledCheck(checkModel, redirectName, onlyValidate);
            }
            else
            {
                saveKey = SaveCheck(checkModel.CheckGuid,
                                    checkModel.CheckDate,
                                    checkModel.AccountId,
                                    checkModel.Amount,
                                    vendorkey,
                                    contactkey,
                                    linkedTrustTransKey,
                                    linkedBillPaymentKey,
                                    linkedTransOrProformaReceiptKey,
                                    linkedRefundKey,
                                    checkModel.Memo,
                                    true,
                                    checkModel.CheckNumber,
                                    checkModel.Address,
                                    isUnlinked,
                                    checkModel.PlaidTransactionId,
                                    checkModel.ToBePrinted,
                                    redirectName,
                                    onlyValidate,
                                    checkModel.VoidOf,
                                    isSaveBeforeVoid);
            }

            // Returns the id reported by whichever save ran. WriteCheck stores it in the model as
            // CheckGuid.
            return saveKey;
        }
        #endregion
    }
}
