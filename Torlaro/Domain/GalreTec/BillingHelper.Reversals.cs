/*
 * Creates reversing entries: for a customer payment, for a vendor bill payment, for a trust bank
 * transfer, and a vendor bill of negated line items for a voided check. The payment reversals load
 * or take a record, clear its ids so the save inserts a new record, and flip the sign of the
 * amounts on it, its distributions, their allocations and its unallocated entries. After the save,
 * the new id is written into a field on the original record, and the original's distributions are
 * re-saved with their allocations loaded. Loads, saves and deletes all go through _requestManager.
 * Failures surface as exceptions, except for the vendor bill method, which returns the error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MesaUtilities;
using VendorModels = MesaUtilities.VendorModels;
using LineItemModel = MesaUtilities.InvoiceModels.LineItemModel;
using Models;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        /// <summary>
        /// Changes the passed payment in place into its own reversal, saves it as a new record,
        /// links the original to it and returns the new id. The reversal's date fields are set to
        /// today, not to the original's dates.
        /// </summary>
        public Guid MakeReversePayment(PaymentCredit payment, int billableObjectField, bool reverseConvFee)
        {
            int neg = -1;
            // Captured before Id is cleared; it is needed later for ReversalOf, for the link field
            // and for reloading the original.
            Guid originalId = payment.Id;

            // The display name of the payment object type, used only in the two error messages.
            string payTypeName = _requestManager.GetObjectTypeName((int)CBObjectType.Payment, false);

            // confirms that there are no refunded amounts
            if (payment.RefundedAmount > 0)
            {
                // The check runs before any field is changed, so a rejected payment object is left
                // as it was.
                throw new Exception(string.Format("The {0} cannot be reversed because it has a refunded amount", payTypeName));
            }

            // An empty Id makes SavePaymentCredit store the object as a new record rather than
            // overwrite the original.
            payment.Id = Guid.Empty;
            if (reverseConvFee)
            {
                // Full reversal: every amount, fees included, flips sign. For example, 105.00 with
                // fee 3.00 and fee tax 0.30 becomes -105.00, -3.00 and -0.30.
                payment.Amount = payment.Amount * -1.00m;
                payment.ConvenienceFee = payment.ConvenienceFee * -1.00m;
                payment.ConvenienceFeeTax = payment.ConvenienceFeeTax * -1.00m;
            }
            else
            {
                // Fee kept: only the base part is reversed. For example, Amount 105.00, fee 3.00
                // and fee tax 0.30 give -(105.00 - 3.00 - 0.30) = -101.70, and the fee fields and
                // their account ids are blanked so the reversal carries no fee.
                payment.Amount = -1.00m * (payment.Amount - payment.ConvenienceFee - payment.ConvenienceFeeTax);
                payment.ConvenienceFee = 0.00m;
                payment.ConvenienceFeeAccountId = -1;
                payment.ConvenienceFeeTax = 0.00m;
                payment.ConvenienceFeeTaxAccountId = -1;
            }

            payment.ReversalOf = originalId;

            // set applicable reversal credit type
            if (payment.PaymentCreditTypeCategory == PaymentTypeCategories.Transfer)
            {
                // Only transfers tied to a non-empty trust bank transfer move to the
                // bank-transfers account; other transfers keep their account.
                if (payment.TrustBankTransferId.HasValue && payment.TrustBankTransferId.Value != Guid.Empty)
                {
                    payment.AccountId = (int)FundSubAccount.BankTransfers;
                }
            }


            // update payment account id
            if (payment.AccountId == (int)FundSubAccount.MixedOrUndefined && payment.DepositId != Guid.Empty)
            {
                // -999 marks that no account was found. It is also the fallback ParseInteger
                // returns for an unparsable value, so a missing deposit, an empty result or a bad
                // value all leave AccountId unchanged.
                int depositAccountId = -999;

                // Requests one object, the payment's deposit, with only its account field, to
                // replace a mixed or undefined account.
                ObjectListRequest request = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>() { payment.DepositId },
                    ObjectType = (int)CBObjectType.Deposit,
                    StartIndex = 1,
                    PageSize = 1,
                    Fields = new List<int>() { CBFields.DepositAccountId }
                };

                ObjectListResult result = _requestManager.ObjectListRequest(request);

                if (result != null && !result.Objects.CollectionIsNullOrEmpty())
                {
                    depositAccountId = result.Objects[0].GetDataValue(CBFields.DepositAccountId).ParseInteger(depositAccountId);
                }

                if (depositAccountId != -999)
                {
                    payment.AccountId = depositAccountId;
                }
            }

            // This runs after the transfer check, so that check sees the original category; a
            // payment with no type is reversed as an "Other" adjustment.
            if (string.IsNullOrEmpty(payment.PaymentCreditType))
            {
                payment.PaymentCreditType = "Other";
                payment.PaymentCreditTypeCategory = PaymentTypeCategories.Adjustment; 
            }

            // created reverse distributions
            foreach (PaymentCreditDistribution dist in payment.Distributions)
            {
                // need to load allocations
                if (!dist.IsManuallyAllocated)
                {
                    // Allocations of distributions not manually allocated are fetched from the
                    // stored distribution, so the negated copy carries the actual allocation rows.
                    PaymentCreditDistribution dBase = _requestManager.GetPaymentDistribution(dist.Id);

                    dist.Allocations = dBase.Allocations;
                }

                foreach (PaymentDistributionAllocation ana in dist.Allocations)
                {
                    // Clearing the ids makes the save insert new allocation rows under the new
                    // distribution instead of touching the original's rows.
                    ana.Id = Guid.Empty;
                    ana.PaymentDistributionId = Guid.Empty;

                    ana.Amount = ana.Amount * neg;
                }

                // The match uses the distribution's old id, so this lookup must stay before
                // dist.Id is cleared below.
                PaymentInvoice appTarget = payment.Invoices.FirstOrDefault(x => x.PaymentDistributionId == dist.Id);

                // The invoice's category is copied onto the reversed distribution only when it
                // passes IsGuidValid(true); otherwise the distribution keeps its own.
                if (appTarget != null && appTarget.CategoryId.IsGuidValid(true))
                {
                    dist.CategoryId = appTarget.CategoryId;
                }

                dist.Id = Guid.Empty;
                dist.PaymentCreditId = Guid.Empty;
                dist.Amount = dist.Amount * neg;
                // The reversed distribution is marked manually allocated with its already negated
                // allocations; the same three flags are set on the original's distributions after
                // the save.
                dist.IsManuallyAllocated = true;
                dist.UpdateAllocations = true;
                dist.SkipAutoAllocation = true;
                dist.DistributionDate = DateTime.Today;
                dist.IsLocked = false;
                // Tax and interest parts flip sign along with Amount, so the parts still add up
                // the same way against the negated total.
                dist.TaxAllocation *= -1;
                dist.InterestAllocation *= -1;
            }

            List<TrustAccount> trustAccounts = new List<TrustAccount>();
            // Unallocated entries hold their object type as text, so the enum's description string
            // is what entries are compared with.
            string trustAccountStr = MesaUtilsBase.GetEnumDescription(PaymentUnallocatedObjectType.TrustAccount);
            // loadup trust accounts if needed
            if (payment.PaymentsUnallocated != null && payment.PaymentsUnallocated.Any())
            {
                // load trust accounts if needed

                int[] trustAccountIds = payment.PaymentsUnallocated
                    .Where(x => x.ObjectType == trustAccountStr &&
                        (x.TrustMatterId == null || x.TrustMatterId == Guid.Empty) && x.AccountId.HasValue)
                    .Select(x => x.AccountId.Value)
                    .Distinct().ToArray();

                // Only entries of trust-account type that have an account id but no matter id
                // contribute ids, and each id appears once. Their accounts are fetched in one
                // call. With no such ids, no request is made and the list stays empty.
                if (trustAccountIds.Length > 0)
                {
                    trustAccounts = _requestManager.GetTrustAccounts(Guid.Empty, -1, false, trustAccountIds);
                }
            }

            //create reverse payment unallocated
            foreach (PaymentUnallocated unallocated in payment.PaymentsUnallocated)
            {
                // check and correct trust matter id (for data that was incorrectly "fixed")
                if (unallocated.ObjectType == trustAccountStr &&
                            (unallocated.TrustMatterId == null || unallocated.TrustMatterId == Guid.Empty) &&
                            unallocated.AccountId != null)
                {
                    // Fills the missing matter id from the loaded trust account. If the account
                    // was not returned, the entry keeps its empty matter id.
                    TrustAccount trustAccountRef = trustAccounts.FirstOrDefault(x => x.TrustAccountId == unallocated.AccountId);
                    if (trustAccountRef != null)
                    {
                        unallocated.TrustMatterId = trustAccountRef.MatterId;
                    }
                }

                // A null Id and an empty PaymentId make the entry save as a new row under the
                // reversal payment.
                unallocated.Id = null;
                unallocated.Amount = unallocated.Amount * -1.00m;
                unallocated.PaymentId = Guid.Empty;
                unallocated.EntryDate = DateTime.Today;

                // For example, distributions of 50.00 and -50.00 on one entry count as already
                // reversed, so none of that entry's distributions are added. A 0.00 distribution
                // also matches itself and counts as found.
                bool found = false;
                foreach (PaymentCreditDistribution dist in unallocated.Distributions)
                {
                    // there is already reversal as there is a distribution with the correct sign
                    if (unallocated.Distributions.Any(otherDist => otherDist.Amount == (-1.00m * dist.Amount)))
                    {
                        found = true;
                        break;
                    }
                }

                // When not found, each distribution of the entry is negated the same way as the
                // payment's own and appended to payment.Distributions, so it is saved with the
                // reversal. The earlier loop over payment.Distributions has already finished, so
                // appending here does not disturb it.
                if (!found)
                {
                    //create reverse PaymentDistribution and PaymentDistributionAllocation objects
                    foreach (PaymentCreditDistribution dist in unallocated.Distributions)
                    {
                        // need to load allocations
                        if (!dist.IsManuallyAllocated)
                        {
                            PaymentCreditDistribution dBase = _requestManager.GetPaymentDistribution(dist.Id);

                            dist.Allocations = dBase.Allocations;
                        }

                        foreach (PaymentDistributionAllocation ana in dist.Allocations)
                        {
                            ana.Id = Guid.Empty;
                            ana.PaymentDistributionId = Guid.Empty;

                            ana.Amount = ana.Amount * neg;
                        }

                        dist.Id = Guid.Empty;
                        dist.PaymentCreditId = Guid.Empty;
                        dist.Amount = dist.Amount * neg;
                        dist.IsManuallyAllocated = true;
                        dist.UpdateAllocations = true;
                        dist.DistributionDate = DateTime.Today;
                        dist.IsLocked = false;
                        dist.TaxAllocation *= -1;
                        dist.InterestAllocation *= -1;

                        // Unlike the payment's own distributions, these get no category and no
                        // SkipAutoAllocation flag.
                        payment.Distributions.Add(dist);
                    }
                }
            }

            //create reverse paymentobject
            string notes = "";
            // SavePaymentCredit reports problems through notes. Any non-empty text counts as
            // failure: the new record is deleted and the text becomes the exception message.
            Guid newId = SavePaymentCredit(payment, ref notes, true, false);

            if (notes != string.Empty)
            {
                // Roll custom object record back
                _requestManager.DeleteObject(newId, false);

                throw new Exception(notes);
            }

            // save custom reversal object

            CBKeyValuePairCollection items = new CBKeyValuePairCollection();
            // Addresses the original payment's record. The field id is built from the payment
            // object type and a fixed field number, and its value is the new reversal id, giving
            // the original-to-reversal side of the link.
            CBObjectInfo cbInfo = new CBObjectInfo()
            {
                ObjectType = (int)CBObjectType.Payment,
                ObjectId = originalId.ToString()
            };

            items.Add(new CBKeyValuePair()
            {
                Key = MesaUtilsBase.GetFieldId(cbInfo.ObjectType, 4901),
                Value = newId.ToString()
            });

            _requestManager.SaveObject(cbInfo, items, false, null, null, false, true, false);

            //load updated original payment
            PaymentCredit original = _requestManager.GetPayment(originalId, billableObjectField);

            // save stuff
            // update Reversal id
            original.ReversalId = newId;

            // Each distribution of the original gets its stored allocations and the same flags as
            // the reversal's distributions, so the re-save below is given every distribution's
            // allocation rows.
            foreach (PaymentCreditDistribution dist in original.Distributions)
            {
                if (!dist.IsManuallyAllocated)
                {
                    PaymentCreditDistribution dBase = _requestManager.GetPaymentDistribution(dist.Id);

                    dist.Allocations = dBase.Allocations;
                }

                dist.IsManuallyAllocated = true;
                dist.UpdateAllocations = true;
                dist.SkipAutoAllocation = true;

            }

            // Distributions under the original's unallocated entries are prepared the same way
            // before the unallocated re-save.
            foreach (PaymentUnallocated unalloc in original.PaymentsUnallocated)
            {
                foreach (PaymentCreditDistribution dist in unalloc.Distributions)
                {
                    if (!dist.IsManuallyAllocated)
                    {
                        PaymentCreditDistribution dBase = _requestManager.GetPaymentDistribution(dist.Id);

                        dist.Allocations = dBase.Allocations;
                    }

                    dist.IsManuallyAllocated = true;
                    dist.UpdateAllocations = true;
                    dist.SkipAutoAllocation = true;

                }
            }


            // Both re-saves run only when there is something to save.
            if (original.Distributions.Count > 0)
            {
                _requestManager.SavePaymentDistributionAllocations(
                    original.Distributions.ToArray<PaymentCreditDistribution>());
            }

            if (original.PaymentsUnallocated.Count > 0)
            {
                _requestManager.SavePaymentUnallocatedByPayment(original, true);
            }

            // validate reversal by checking for the link in both directions, and the presence of the additional reversal object
            if (!IsReversalPayment(originalId))
            {
                // Roll custom object record back
                _requestManager.DeleteObject(newId, false);

                // This runs only after every save. On failure, only the new record is deleted
                // before the exception is thrown.
                throw new Exception(string.Format("The expected link between {0} and Reversal was not found.", payTypeName));
            }
            
            return newId;
        }

        /// <summary>
        /// Builds a new vendor bill dated on the void date whose line items carry negated prices.
        /// Returns an empty string on success, or the message of any exception raised along the
        /// way, so callers check the string instead of catching.
        /// </summary>
        public string CreateVendorBillForVoidCheck(VendorModels.VendorBillModel model, DateTime voidDate, decimal amount)
        {
            string res = string.Empty;

            // A fresh id makes the final SaveObject create a new bill. IssueDate is a short date
            // string in the current culture.
            model.BillId = Guid.NewGuid();
            model.IssueDate = voidDate.ToShortDateString();

            try
            {
                if (!model.DeletedLineItems.CollectionIsNullOrEmpty())
                {
                    List<Guid> deletedLineItemIds = new List<Guid>(model.DeletedLineItems.Length);
                    for (int i = 0; i < model.DeletedLineItems.Length; i++)
                    {
                        // Entries that do not parse to a non-empty Guid are skipped. The delete is
                        // issued once with all collected ids, and not at all when none remain.
                        Guid lineItemId = model.DeletedLineItems[i].ParseGuid();
                        if (lineItemId != Guid.Empty)
                        {
                            deletedLineItemIds.Add(lineItemId);
                        }
                    }

                    if (deletedLineItemIds.Count > 0)
                    {
                        _requestManager.DeleteObjects(deletedLineItemIds);
                    }
                }

                if (!model.LineItems.CollectionIsNullOrEmpty())
                {
                    // The null-conditional lookups yield null when settings or columns are absent.
                    // Products are loaded only when the "istaxable" column is missing or hidden,
                    // with "true" compared case-insensitively.
                    GridColumn column = new CBInfo().VendorBillSettings.VendorBillGridSettings?.Columns?.FirstOrDefault(x => x.DataFieldEquals("istaxable"));
                    List<ProductModel> products = new List<ProductModel>();

                    // If the column doesn't exist or has been hidden don't calculate anything
                    if (column == null || column.Hide.ToLower() == "true")
                    {
                        products = GetProducts((int)QueryType.All, -1, -1);
                    }

                    // For example, line items totalling 40.00 and 60.00 with Tax 5.00 give 105.00.
                    decimal actualTotalWithTax = model.LineItems.Sum(c => c.ActualTotal);
                    actualTotalWithTax += model.Tax;

                    // Loop through line items being saved
                    foreach (LineItemModel lineItem in model.LineItems)
                    {
                        // Resetting ID makes the parsed id empty for every item, so each takes the
                        // new-item branch and is saved as a new line item.
                        lineItem.ID = Guid.Empty.ToString();

                        Guid lineItemId = lineItem.ID.ParseGuid();

                        // New line item added in view
                        if (lineItemId == Guid.Empty)
                        {
                            // Nothing to do - CB will create the new line item
                        }
                        // This line item has already been added to CB and is now being updated in view
                        else
                        {
                            // Optimization - if none of the grid field values have changed, we can skip this line item and move to the next
                            if (!lineItem.GridFields.Any(gf => gf.ValueChanged))
                            {
                                continue;
                            }
                        }

                        // Get the invoice and check ID for the bill being edited in order for them to be correctly associated to the line item
                        Guid invoiceId = _requestManager.GetFieldValue(lineItemId, (int)CBObjectType.LineItem, CBFields.Invoice).ParseGuid();
                        Guid checkId = _requestManager.GetFieldValue(lineItemId, (int)CBObjectType.LineItem, CBFields.CheckReference).ParseGuid();

                        // Associate vendor model to line item
                        lineItem.VendorId = model.VendorId;
                        lineItem.VendorName = model.VendorName;
                        // Only non-empty lookup results are copied, so an empty result leaves the
                        // line item's own invoice or check id in place.
                        if (invoiceId != Guid.Empty)
                        {
                            lineItem.InvoiceId = invoiceId;
                        }
                        if (checkId != Guid.Empty)
                        {
                            lineItem.CheckId = checkId;
                        }

                        // The comparison is exact decimal equality. With a total of 105.00, an
                        // amount of 105.00 saves every item negated, while 100.00 saves none, yet
                        // the bill itself is still saved below.
                        if (actualTotalWithTax == amount)
                        {
                            // Clone and Revise the existing existing item          
                            lineItem.ActualPrice *= -1;
                            // Passing model.BillId attaches the negated copy to the new bill
                            // rather than the original one.
                            SaveLineItem(invoiceId, lineItem, null, model.BillId, checkId,
                                false);
                        }

                    }
                }

                // The bill's own fields are written after the line items, with TaxExempt fixed to
                // "0".
                List<CBKeyValuePair> items = new List<CBKeyValuePair>();
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.BillNumber),
                    Value = model.BillNumber
                });
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.VendorId),
                    Value = model.VendorId.ToString()
                });
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.IssueDate),
                    Value = model.IssueDate
                });
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.TaxExempt),
                    Value = "0"
                });
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.TaxRate),
                    Value = model.TaxRate.ToString("F8", CultureInfo.InvariantCulture)
                });
                items.Add(new CBKeyValuePair()
                {
                    Key = MesaUtilsBase.GetFieldId((int)CBObjectType.VendorBill, CBFields.TaxProductId),
                    Value = model.TaxItem.ToString()
                });

                _requestManager.SaveObject(model.BillId, (int)CBObjectType.VendorBill, items.ToArray(), false, false);
            }
            catch (Exception ex)
            {
                // Any failure, such as a delete, line item save or bill save, ends the method
                // here. Steps already completed are not undone.
                res = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Gets the vendor information from the vendor bill identifier.
        /// </summary>
        /// <param name="vendorBillId">The vendor bill identifier.</param>
        /// <param name="vendorId">The vendor identifier.</param>
        /// <param name="vendorName">Name of the vendor.</param>
        private void GetVendorInfoByVendorBillId(Guid vendorBillId, out Guid vendorId, out string vendorName)
        {
            vendorId = _requestManager.GetFieldValue(vendorBillId, (int)CBObjectType.VendorBill, CBFields.VendorId).ParseGuid();
            // The vendor's name is looked up only for a non-empty vendor id; otherwise the name is
            // empty and only one lookup is made.
            if (vendorId != Guid.Empty)
            {
                vendorName = _requestManager.GetFieldValue(vendorId, (int)CBObjectType.Vendor, CBFields.FullName).ParseString(false);
            }
            else
            {
                vendorName = "";
            }
        }

        /// <summary>
        /// Loads the vendor bill payment, saves a negated copy dated on the void date, links the
        /// original to it and returns the new id. With onlyValidate set, the flag is passed to both
        /// saves, and the original's allocation re-saves are skipped.
        /// </summary>
        public Guid CreateVendorBillPaymentForVoidCheck(Guid originalPaymentId, DateTime voidDate, bool onlyValidate = false)
        {
            int neg = -1;

            // load copy of the original payment
            VendorModels.VendorBillPayment payment = _requestManager.GetVendorBillPayment(originalPaymentId);

            // create reverse copy
            payment.Id = Guid.Empty;
            // No fee handling here: the whole amount flips sign, e.g. 80.00 becomes -80.00.
            payment.Amount = payment.Amount * -1.00m;
            payment.ReversalOf = originalPaymentId;
            // The note reads DateReceived before the next line replaces it with the void date, so
            // these two lines must keep this order.
            payment.Notes = "Reversal of Payment received on " + payment.DateReceived.ToShortDateString();
            payment.DateReceived = voidDate;
            // Clearing the check and PlaidTransactionId keeps the reversal from pointing at the
            // original's check or bank transaction.
            payment.CheckId = Guid.Empty;
            payment.PlaidTransactionId = string.Empty;

            // set applicable reversal credit type
            if (string.IsNullOrEmpty(payment.VendorBillPaymentType))
            {
                payment.VendorBillPaymentType = "Other";
            }

            // created reverse distributions
            foreach (VendorModels.VendorBillPaymentDistribution dist in payment.Distributions)
            {
                // need to load allocations
                if (!dist.IsManuallyAllocated)
                {
                    // Allocations are loaded and negated as for customer payments; here only
                    // TaxAllocation is flipped, and no category is copied.
                    VendorModels.VendorBillPaymentDistribution dBase = _requestManager.GetVendorBillPaymentDistribution(dist.Id);

                    dist.Allocations = dBase.Allocations;
                }

                foreach (VendorModels.VendorBillPaymentAllocation ana in dist.Allocations)
                {
                    ana.Id = Guid.Empty;
                    ana.PaymentDistributionId = Guid.Empty;

                    ana.Amount = ana.Amount * neg;
                }

                dist.Id = Guid.Empty;
                dist.VendorBillPaymentId = Guid.Empty;
                dist.Amount = dist.Amount * neg;
                dist.TaxAllocation *= -1;
                dist.IsManuallyAllocated = true;
                dist.UpdateAllocations = true;
                dist.SkipAutoAllocation = true;
                dist.DistributionDate = DateTime.Today;
            }

            //create reverse VendorBillPaymentUnallocated
            foreach (VendorModels.VendorBillPaymentUnallocated unallocated in payment.VendorBillPaymentsUnallocated)
            {
                unallocated.Id = null;
                unallocated.Amount = unallocated.Amount * -1.00m;
                unallocated.PaymentId = Guid.Empty;
                unallocated.EntryDate = DateTime.Today;

                // The same already-reversed test as for customer payments: a pair of distributions
                // with opposite amounts, or a zero amount, marks the entry as found.
                bool found = false;

                foreach (VendorModels.VendorBillPaymentDistribution dist in unallocated.Distributions)
                {
                    // there is already reversal as there is a distribution with the correct sign
                    if (unallocated.Distributions.Any(otherDist => otherDist.Amount == (-1.00m * dist.Amount)))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    //create reverse VendorBillPaymentDistribution and VendorBillPaymentAllocation objects
                    foreach (VendorModels.VendorBillPaymentDistribution dist in unallocated.Distributions)
                    {
                        // need to load allocations
                        if (!dist.IsManuallyAllocated)
                        {
                            VendorModels.VendorBillPaymentDistribution dBase = _requestManager.GetVendorBillPaymentDistribution(dist.Id);

                            dist.Allocations = dBase.Allocations;
                        }

                        foreach (VendorModels.VendorBillPaymentAllocation ana in dist.Allocations)
                        {
                            ana.Id = Guid.Empty;
                            ana.PaymentDistributionId = Guid.Empty;

                            ana.Amount = ana.Amount * neg;

                        }


                        dist.Id = Guid.Empty;
                        dist.VendorBillPaymentId = Guid.Empty;
                        dist.Amount = dist.Amount * neg;
                        dist.TaxAllocation *= -1;
                        dist.IsManuallyAllocated = true;
                        dist.UpdateAllocations = true;
                        dist.DistributionDate = DateTime.Today;

                        // Appended after the loop over payment.Distributions has finished, so that
                        // iteration is not disturbed.
                        payment.Distributions.Add(dist);

                    }

                }
            }

            //create reverse paymentobject
            string notes = string.Empty;
            // onlyValidate is passed to the save. Non-empty notes throw, and no created record is
            // deleted first.
            VendorModels.VendorBillPayment newPayment = SaveVendorBillPaymentWithLocks(payment, ref notes, true, onlyValidate);

            if (notes != string.Empty)
            {
                throw new Exception(notes);
            }
            Guid newId = newPayment.Id;

            // save custom reversal object

            CBKeyValuePairCollection items = new CBKeyValuePairCollection();
            // Writes the new id into a fixed-number field on the original vendor bill payment's
            // record, linking the original to its reversal.
            CBObjectInfo cbInfo = new CBObjectInfo()
            {
                ObjectType = (int)CBObjectType.VendorBillPayment,
                ObjectId = originalPaymentId.ToString()
            };

            items.Add(new CBKeyValuePair()
            {
                Key = MesaUtilsBase.GetFieldId(cbInfo.ObjectType, 5706),
                Value = newId.ToString()
            });

            _requestManager.SaveObject(cbInfo, items, false, null, null, onlyValidate, true, false);

            //load updated original payment
            VendorModels.VendorBillPayment original = _requestManager.GetVendorBillPayment(originalPaymentId);

            // save stuff
            // update Reversal id
            original.ReversalId = newId;

            foreach (VendorModels.VendorBillPaymentDistribution dist in original.Distributions)
            {
                if (!dist.IsManuallyAllocated)
                {
                    VendorModels.VendorBillPaymentDistribution dBase = _requestManager.GetVendorBillPaymentDistribution(dist.Id);

                    dist.Allocations = dBase.Allocations;
                }

                dist.IsManuallyAllocated = true;
                dist.UpdateAllocations = true;
                dist.SkipAutoAllocation = true;

            }

            foreach (VendorModels.VendorBillPaymentUnallocated unalloc in original.VendorBillPaymentsUnallocated)
            {
                foreach (VendorModels.VendorBillPaymentDistribution dist in unalloc.Distributions)
                {
                    if (!dist.IsManuallyAllocated)
                    {
                        VendorModels.VendorBillPaymentDistribution dBase = _requestManager.GetVendorBillPaymentDistribution(dist.Id);

                        dist.Allocations = dBase.Allocations;
                    }

                    dist.IsManuallyAllocated = true;
                    dist.UpdateAllocations = true;
                    dist.SkipAutoAllocation = true;
                }
            }

            // The flag setting above runs in both modes; only the writes are skipped when
            // validating.
            if (!onlyValidate)
            {
                if (original.Distributions.Count > 0)
                {
                    _requestManager.SaveVendorBillPaymentAllocations(
                        original.Distributions.ToArray<VendorModels.VendorBillPaymentDistribution>());
                }

                if (original.VendorBillPaymentsUnallocated.Count > 0)
                {
                    SaveVendorBillPaymentUnallocated(original, true);
                }
            }

            return newId;
        }

        /// <summary>
        /// Saves a new trust bank transfer that mirrors the original with a negated amount on the
        /// void date, links the original to it and returns the new id.
        /// </summary>
        public Guid CreateTrustBankTransferForVoidCheck(Guid originalTrustBankTransferId, DateTime voidDate, bool onlyValidate = false)
        {
            TrustBankTransferViewModel originalData = GetTrustBankTransfer(originalTrustBankTransferId);

            // Account ids arrive as strings on the view model and are parsed to integers. The
            // reversal reuses the original's transaction ids and operation, and is not marked for
            // printing. For example, an amount of 250.00 becomes -250.00.
            TrustBankTransferSaveModel model = new TrustBankTransferSaveModel
            {
                AccountId = originalData.ToAccountId.ParseInteger(),
                TrustBankAccountId = originalData.TrustBankAccountId.ParseInteger(),
                LiabilityAccountId = originalData.LiabilityAccountId.ParseInteger(),
                OperatingAccountId = originalData.OperatingAccountId.ParseInteger(),
                Operation = originalData.ExistingOperation,
                Amount = originalData.Amount * -1.00m,
                TransferDate = voidDate,
                TransactionIds = originalData.Transactions.Select(t => t.TransactionId).ToList(),
                ReferenceNumber = originalData.ReferenceNumber,
                PaymentType = originalData.PaymentType,
                PlaidTransactionId = originalData.PlaidTransactionId,
                ToBePrinted = false,
                ReversalOf = originalData.TransferId
            };

            string objTypeName = _requestManager.GetObjectTypeName((int)CBObjectType.TrustBankTransfer, false);
            // For example, the memo becomes "Reversal of <type name> dated <date>", with ".
            // Original memo: <memo>" appended when the original had one.
            string defaultMemo = string.Format("Reversal of {0} dated {1}", objTypeName, originalData.TransferDate);

            if (string.IsNullOrEmpty(originalData.CheckMemo))
            {
                model.CheckMemo = defaultMemo;
            }
            else
            {
                model.CheckMemo = string.Format("{0}. Original memo: {1}", defaultMemo, originalData.CheckMemo);
            }

            var saveRes = SaveTrustBankTransfer(model, onlyValidate);
            // A null save result gives Guid.Empty, and that value is what is written to the link
            // field and returned.
            var newId = saveRes != null ? saveRes.ID.ParseGuid() : Guid.Empty;

            var keyValues = new[]
            {
                new CBKeyValuePair(
                    key: MesaUtilsBase.GetFieldId((int)CBObjectType.TrustBankTransfer, 7211),
                    val: newId.ToString())
            };

            // onlyValidate is passed through, as it was to the transfer save.
            _requestManager.SaveObject(originalData.TransferId, (int)CBObjectType.TrustBankTransfer, keyValues, onlyValidate);
            return newId;
        }
    }
}
