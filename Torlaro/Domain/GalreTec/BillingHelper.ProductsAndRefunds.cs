/*
 * Saves billing codes, tax items, tax group links and refunds, and prepares invoice models for
 * display and online payment. Most save methods build a CBKeyValuePairCollection keyed by
 * MesaUtilsBase.GetFieldId(objectType, fieldNumber). They then pass it with a CBObjectInfo to
 * _requestManager.SaveObject, where an ObjectId that is left unset means a new record.
 * SaveVendorBillRefund runs a multi-step sequence: it saves the refund header, then its
 * distributions and payment account updates, then the header again. PrepareModelForViewing and
 * PrepareModelBillPayOptions fill in an InvoiceModel from _settings and server lookups.
 * PrepareModelForViewing also writes the real-time web copy flag back into the shared _settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.VendorModels;
using Models;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        /// <summary>
        /// Saves a billing code. When productModel.ObjectId is Guid.Empty, no ObjectId is set, so
        /// SaveObject creates a record; otherwise it updates that record. Account fields are sent
        /// only when accounting is enabled and isBillingCodesStyle is true. For a code already in
        /// use, the stored type and expense type are read back and resent, so the caller's values
        /// for those fields are ignored.
        /// </summary>
        public CBObjectData SaveProduct(ProductModel productModel, bool isBillingCodesStyle)
        {
            var pairs = new CBKeyValuePairCollection();

            var isNew = true;
            // Read once here and used only to gate the income and expense account fields below.
            var isUsingAccounting = _requestManager.GetAccountingEnabled();

            var cbObjectData = new CBObjectInfo
            {
                ObjectType = 31 // Billing Codes
            };

            // isNew stays true for an empty id; it later decides whether the in-use lookup runs at
            // all.
            if (productModel.ObjectId != Guid.Empty)
            {
                cbObjectData.ObjectId = productModel.ObjectId.ToString();

                isNew = false;
            }

            //Income Account
            if (isUsingAccounting && isBillingCodesStyle)
            {
                // Each account is sent only when present, so a null account leaves that field out
                // of the save instead of clearing it.
                if (productModel.IncomeAccount != null)
                {
                    pairs.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(31, 3104),
                        Value = productModel.IncomeAccount.Key
                    });
                }
                //Expense Account
                if (productModel.ExpenseAccount != null)
                {
                    pairs.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(31, 3105),
                        Value = productModel.ExpenseAccount.Key
                    });
                }
            }
            //Name
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 1026),
                Value = productModel.Name
            });
            //Description
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 1211),
                Value = productModel.Description
            });
            //Price
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 3102),
                Value = productModel.Price.ToString(CultureInfo.InvariantCulture)
            });
            //Taxable
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 3103),
                Value = productModel.IsTaxable.ToString()
            });

            //Type
            var productType = MesaUtilsBase.GetEnumDescription(ProductTypes.TimeTicket);
            // Any ProductType other than Expense, including unknown values, is saved as the
            // TimeTicket description.
            if (productModel.ProductType == (int) ProductTypes.Expense)
            {
                productType = MesaUtilsBase.GetEnumDescription(ProductTypes.Expense);
            }

            // Stays false for new products, so new records always take the type chosen from the
            // model.
            var inUse = false;

            if (!isNew)
            {
                // An in-use billing code keeps the type already stored in field 3106, read back as
                // a string and resent unchanged.
                inUse = _requestManager.GetBillingCodeInUse(productModel.ObjectId);
                if (inUse)
                {
                    productType = MesaUtilsBase.ParseString(_requestManager.GetFieldValue(productModel.ObjectId,
                        31,
                        3106));
                }
            }

            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 3106),
                Value = productType
            });
            // Expense type is written only when the model carries one; any value other than
            // Internal maps to External.
            if (productModel.ExpenseType != null)
            {
                var expenseType =
                    MesaUtilsBase.GetEnumDescription(ProductExpenseTypes.External);

                if (productModel.ExpenseType == (int) ProductExpenseTypes.Internal)
                {
                    expenseType = MesaUtilsBase.GetEnumDescription(ProductExpenseTypes.Internal);
                }

                // For an existing, in-use code the stored field 3107 value overrides the mapping
                // above, like the product type.
                if (!isNew & inUse)
                {
                    expenseType = MesaUtilsBase.ParseString(_requestManager.GetFieldValue(productModel.ObjectId,
                        31,
                        3107));
                }

                pairs.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(31, 3107),
                    Value = expenseType
                });
            }

            // Category is optional and is sent as the string form of its Value.
            if (productModel.Category != null)
            {
                pairs.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(31, 2),
                    Value = productModel.Category.Value.ToString()
                });
            }

            // LEDESCode is always sent, even when it is null or empty.
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(31, 3108),
                Value = productModel.LEDESCode
            });

            // The false and the two nulls are passed the same way by every SaveObject call in this
            // file.
            return _requestManager.SaveObject(cbObjectData, pairs, false, null, null);
        }

        /// <summary>
        /// Saves a tax item, creating it when ObjectId is Guid.Empty. Name, description, rate and
        /// type are always sent. Rate uses the invariant culture, so 8.25 is sent as "8.25" under
        /// any thread culture.
        /// </summary>
        public CBObjectData SaveTaxItem(TaxItemModel taxItemModel)
        {
            var pairs = new CBKeyValuePairCollection();

            var cbo = new CBObjectInfo
            {
                ObjectType = 78 // Tax Items
            };

            if (taxItemModel.ObjectId != Guid.Empty)
            {
                cbo.ObjectId = taxItemModel.ObjectId.ToString();
            }

            //Name
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(78, 1026),
                Value = taxItemModel.Name
            });

            //Description
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(78, 1211),
                Value = taxItemModel.Description
            });

            //Rate
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(78, 7801),
                Value = taxItemModel.Rate.ToString(CultureInfo.InvariantCulture)
            });

            // Account, agency and jurisdiction are sent only when Type equals
            // TaxItemTypes.TaxGroup; other types omit those three fields.
            if (taxItemModel.Type == (int) TaxItemTypes.TaxGroup)
            {
                //Tax Account
                pairs.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(78, 7806),
                    Value = taxItemModel.TaxAccount.ToString()
                });

                //Tax Agency
                pairs.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(78, 7804),
                    Value = taxItemModel.TaxAgency.ToString()
                });

                //Tax Jurisdiction
                pairs.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(78, 7807),
                    Value = taxItemModel.TaxJurisdiction
                });
            }

            //Type
            pairs.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(78, 7802),
                Value = taxItemModel.Type.ToString()
            });

            return _requestManager.SaveObject(cbo, pairs, false, null, null);
        }

        /// <summary>
        /// Syncs the links from taxItemId to its group members. Every current member is linked, and
        /// every original member no longer present is unlinked. Example: original {A, B} and
        /// current {B, C} give a link call for {B, C} and an unlink call for {A}.
        /// </summary>
        public void UpdateTaxGroupMembers(TaxItemModel taxItemModel, TaxItemModel[] originalGroup, Guid taxItemId)
        {
            var itemsToLink = new List<Guid>();
            var itemsToUnlink = new List<Guid>();

            // A null originalGroup means nothing to unlink, so every current member is only
            // linked.
            if (originalGroup != null)
            {
                foreach (var taxItem in originalGroup)
                {
                    itemsToUnlink.Add(taxItem.ObjectId);
                }
            }

            if (taxItemModel.TaxGroupMembers != null)
            {
                foreach (var taxItem in taxItemModel.TaxGroupMembers)
                {
                    itemsToLink.Add(taxItem.ObjectId);
                    // Removing each current member from the unlink list keeps members present in
                    // both lists linked.
                    itemsToUnlink.Remove(taxItem.ObjectId);
                }
            }

            // Each LinkObjects call is skipped when its list is empty. The boolean chooses link
            // (true) or unlink (false).
            if (itemsToLink.Count > 0)
            {
                _requestManager.LinkObjects(taxItemId, true, itemsToLink.ToArray());
            }

            if (itemsToUnlink.Count > 0)
            {
                _requestManager.LinkObjects(taxItemId, false, itemsToUnlink.ToArray());
            }
        }

        /// <summary>
        /// Calls _requestManager.SaveRefund twice, first with the flag true and then with false.
        /// Any error text from the first call is thrown as an Exception before the second call
        /// runs. Only the second call's Refund is returned.
        /// </summary>
        public Refund SaveRefund(Refund refund)
        {
            var saveError = string.Empty;
            // The first call's return value is discarded; only its error text is checked.
            _requestManager.SaveRefund(refund, true, out saveError);

            if (!string.IsNullOrEmpty(saveError))
            {
                throw new Exception(saveError);
            }

            // saveError is reassigned by this call, so the check below sees only the second call's
            // error.
            var result = _requestManager.SaveRefund(refund, false, out saveError);

            if (!string.IsNullOrEmpty(saveError))
            {
                throw new Exception(saveError);
            }

            return result;
        }

        /// <summary>
        /// Maps a refund onto SaveCheck's long positional parameter list and returns the check's
        /// Guid. The argument order must match SaveCheck's signature exactly, because most
        /// arguments share types.
        /// </summary>
        public Guid SaveRefundCheck(Refund refund)
        {
            var checkId = refund.CheckId;
            // The refund date goes to SaveCheck as an ISO-formatted string, not a DateTime.
            var checkDate = DateMethods.ToIsoString(refund.RefundDate);
            var accountId = refund.AccountId;
            var amount = refund.RefundAmount;
            var paidTo = (Guid?) refund.ClientId;
            var refundId = (Guid?) refund.RefundId;
            var checkNotes = refund.Notes;
            var memo = refund.ReferenceNumber;
            var toBePrinted = (bool?) refund.ToBePrinted;
            // The check is filed, not voided, with an empty print number and no transaction ids or
            // posted date. Only ToBePrinted comes from the refund.
            var fileCheck = true;
            var printNumber = string.Empty;
            var void_ = false;
            var voidReason = string.Empty;
            string transactionIds = null;
            var postedDate = (Guid?) null;
            var overrideToBePrinted = false;

            return SaveCheck(checkId, checkDate, accountId, amount, null, paidTo, null, null, null,
                refundId, checkNotes, fileCheck, memo, printNumber, void_, voidReason, toBePrinted, transactionIds,
                overrideToBePrinted, postedDate, false);
        }

        /// <summary>
        /// Saves a vendor bill refund (type 76) and its distributions (type 77), and updates
        /// prepaid accounts for its payments. Order matters here. For an existing refund, the
        /// listed distributions are deleted first. A new header is saved so its id exists before
        /// distributions reference it, and the header is saved again at the end with the check id
        /// when one is set. Returns the same refund, with RefundId and distribution ids filled in.
        /// </summary>
        public VendorBillRefund SaveVendorBillRefund(VendorBillRefund refund)
        {
            var isNew = true;
            // The return value of this call is not used here.
            GetVendorBillPaymentSettings(null);
            var cbKeyValuePairCollection = new CBKeyValuePairCollection();
            int prepaidAccountId = -1;
            var accountsToUpdate = new List<VendorBillPaymentUnallocated>();
            var cbObjectInfo = new CBObjectInfo()
            {
                ObjectType = 76 // Vendor Bill Refunds
            };

            if (refund.RefundId != Guid.Empty)
            {
                cbObjectInfo.ObjectId = refund.RefundId.ToString();
                isNew = false;
                // Deleting ToBeDeleted ids happens only for existing refunds and runs before any
                // field is saved.
                if (refund.ToBeDeleted != null)
                {
                    foreach (var refundDistributionId in refund.ToBeDeleted)
                    {
                        _requestManager.DeleteObject(refundDistributionId);
                    }
                }
            }

            //Vendor
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 7603),
                Value = refund.VendorId.ToString()
            });

            //RefundDate
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 7602),
                Value = refund.RefundDate == DateTime.MinValue
                    ? string.Empty
                    : DateMethods.ToIsoString(refund.RefundDate)
            });

            //RefundAmount
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 7601),
                Value = refund.RefundAmount.ToString(CultureInfo.InvariantCulture)
            });

            // An AccountId of -999 leaves field 7606 out of the save entirely.
            if (refund.AccountId != -999)
            {
                cbKeyValuePairCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(76, 7606),
                    Value = (refund.AccountId).ToString()
                });
            }

            //RefundType
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 7604),
                Value = string.IsNullOrEmpty(refund.RefundType) ? string.Empty : refund.RefundType
            });

            //ReferenceNum
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 7605),
                Value = string.IsNullOrEmpty(refund.ReferenceNumber) ? string.Empty : refund.ReferenceNumber
            });

            //Notes
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 1211),
                Value = string.IsNullOrEmpty(refund.Notes) ? string.Empty : refund.Notes
            });

            //CategoryId
            if (refund.CategoryId != Guid.Empty)
            {
                cbKeyValuePairCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(76, 7610),
                    Value = refund.CategoryId.ToString()
                });
            }

            // This changes the caller's refund object. Any RefundType other than exactly "Check"
            // (case-sensitive) forces ToBePrinted to false before it is saved.
            if (refund.RefundType != "Check")
            {
                refund.ToBePrinted = false;
            }

            //ToBePrinted
            cbKeyValuePairCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(76, 6112),
                Value = refund.ToBePrinted.ToString()
            });

            // Only new refunds are saved here, to obtain an id. Existing refunds are saved once,
            // at the end.
            if (isNew)
            {
                var refundResult = _requestManager.SaveObject(cbObjectInfo, cbKeyValuePairCollection, false, null,
                    null);

                // If SaveObject returns null, RefundId stays empty and the whole distribution and
                // payment block below is skipped.
                if (refundResult != null)
                {
                    refund.RefundId = new Guid(refundResult.ID);
                    cbObjectInfo.ObjectId = refund.RefundId.ToString();
                }
            }

            // Every step after this point needs a real refund id. The distributions link to it
            // through field 7703.
            if (refund.RefundId != Guid.Empty)
            {
                // set distributions

                foreach (var distribution in refund.Distributions)
                {
                    var cbKeyValuePairCollectionDistr = new CBKeyValuePairCollection();

                    var distributionCbo = new CBObjectInfo()
                    {
                        ObjectType = 77 // Vendor Bill Refund Distributions
                    };

                    // For a new refund every distribution is created, even one that carries an Id.
                    // For an existing refund, only distributions with a non-empty Id are updated
                    // in place.
                    if (!isNew && distribution.Id != Guid.Empty)
                    {
                        distributionCbo.ObjectId = distribution.Id.ToString();
                    }

                    //VendorBillRecieptModelId
                    cbKeyValuePairCollectionDistr.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(77, 7703),
                        Value = refund.RefundId.ToString()
                    });

                    //VendorBillPaymentUnallocatedModelId
                    cbKeyValuePairCollectionDistr.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(77, 7704),
                        Value = distribution.UnallocatedId.ToString()
                    });

                    // Distribution Amount
                    cbKeyValuePairCollectionDistr.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(77, 7702),
                        Value = distribution.Amount.ToString(CultureInfo.InvariantCulture)
                    });

                    var resultDistribution = _requestManager.SaveObject(distributionCbo, cbKeyValuePairCollectionDistr,
                        false, null, null);

                    // The saved id is written back to the distribution, so the returned refund
                    // reflects the stored records.
                    distribution.Id = MesaUtilsBase.ParseGuid(resultDistribution.ID);
                }

                // apply accounts
                foreach (var payment in refund.Payments)
                {
                    var paymentAccount = new VendorBillPaymentUnallocated();

                    // Only payments whose PrepaidAccountId is -1 are queued for update. The vendor
                    // lookup fills the entry only when ObjectType is "Vendor" and VendorId is set;
                    // otherwise an entry with default values is queued.
                    if (payment.PrepaidAccountId == -1)
                    {
                        if (payment.ObjectType == "Vendor" && payment.VendorId != Guid.Empty)
                        {
                            prepaidAccountId =
                                _requestManager.GetDefaultPrepaidAccountForObject(payment.VendorId);

                            paymentAccount.AccountId = prepaidAccountId;
                            paymentAccount.Id = payment.UnallocatedId;
                            // UpdatePrepaidAccountId marks the entry as one whose account should
                            // be changed by SaveVendorBillPaymentsUnallocated.
                            paymentAccount.UpdatePrepaidAccountId = true;
                        }

                        accountsToUpdate.Add(paymentAccount);
                    }
                }

                if (accountsToUpdate.Count > 0)
                {
                    _requestManager.SaveVendorBillPaymentsUnallocated(accountsToUpdate);
                }


                // The check id is added to the header pairs only now, after distributions and
                // payments, then saved with the header.
                if (refund.CheckId != Guid.Empty)
                {
                    cbKeyValuePairCollection.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(76, 7607),
                        Value = (refund.CheckId).ToString()
                    });
                }

                if (isNew)
                {
                    _requestManager.SaveObject(cbObjectInfo, cbKeyValuePairCollection, false, null, null);
                }
                else
                {
                    _requestManager.SaveObject(cbObjectInfo, cbKeyValuePairCollection, false, null, null);
                }
            }

            return refund;
        }

        /// <summary>
        /// Passes straight through to _requestManager with the same arguments.
        /// </summary>
        public CBObjectData GetPaymentCreditForDistributedUnallocatedPayment(int unallocatedPaymentId,
            decimal distributedAmount)
        {
            return _requestManager.GetPaymentCreditForDistributedUnallocatedPayment(unallocatedPaymentId,
                distributedAmount);
        }

        /// <summary>
        /// Fills display-only parts of an invoice model from invoice settings. These are the
        /// prebill payoff, statement of account, remittance copy, staff and expense summaries,
        /// flat-rate summary and latest invoice id. Line items are grouped last. Side effect: the
        /// Invoice_RealTimeWebCopy server setting is stored into the shared _settings on every
        /// call.
        /// </summary>
        public void PrepareModelForViewing(ref InvoiceModel model)
        {
            var invoiceId = model.InvoiceId;

            // The prebill template is used only when the setting is on and the invoice itself is a
            // prebill.
            model.IsUsingPrebillTemplate = _settings.MainSettings.InvoiceSettings.UsePrebillTemplate && model.IsPrebill;

            // A possible payoff is computed only for prebills with a positive balance and credit
            // or payment auto-apply enabled. It is merged into the model.
            if (model.IsUsingPrebillTemplate && model.Balance > 0)
            {
                if (model.AutoApplyCredits || model.AutoApplyPayments)
                {
                    var paymentInfo = _requestManager.GeneratePossiblePrebillPayoff(invoiceId, model.IssueDate,
                        model.Balance, null);

                    model.MergePossiblePayoff(paymentInfo);
                }
            }

            if (_settings.MainSettings.InvoiceSettings.PrintMatterStatementOfAccount)
            {
                var matterId = model.Case;
                if (matterId != Guid.Empty)
                {
                    // Runs only for a non-empty matter. The result is reused by the remittance
                    // copy below, which avoids a second fetch.
                    model.StatementOfAccount = GetMatterStatementOfAccount(model.Case, model.Casename, model);
                }
            }

            if (_settings.MainSettings.InvoiceSettings.PrintMatterRemittanceCopy)
            {
                var matterId = model.Case;
                if (matterId != Guid.Empty)
                {
                    StatementOfAccount remittanceStatement = null;

                    // The remittance copy clones an existing statement rather than sharing it. It
                    // fetches a new statement only when none was built above.
                    if (model.StatementOfAccount == null)
                    {
                        remittanceStatement = GetMatterStatementOfAccount(model.Case, model.Casename, model);
                    }
                    else
                    {
                        remittanceStatement = model.StatementOfAccount.Clone();
                    }

                    // A null statement means no remittance copy is attached.
                    if (remittanceStatement != null)
                    {
                        model.RemittanceCopy = new RemittanceCopy(remittanceStatement);
                    }
                }
            }

            if (_settings.MainSettings.InvoiceSettings.PrintStaffSummary)
            {
                model.setStaffSummary(_settings.MainSettings.InvoiceSettings.GroupStaffSummaryByRate);
            }

            if (_settings.MainSettings.InvoiceSettings.PrintExpenseSummary)
            {
                model.setExpenseSummary();
            }

            if (model.isFlatRate && model.UseFlatRateSummary)
            {
                model.CreateFlatRateSummary(model.Case);
            }

            // The value is parsed as an integer, and only exactly 1 turns real-time web copy on.
            var isRealTimeWebCopyServerSetting =
                MesaUtilsBase.ParseInteger(_requestManager.GetServerSetting("Invoice_RealTimeWebCopy"));

            _settings.MainSettings.InvoiceSettings.IsRealTimeWebCopy = isRealTimeWebCopyServerSetting == 1;

            // Posted invoices under real-time web copy point to the matter's latest invoice. All
            // others point to themselves.
            if (_settings.MainSettings.InvoiceSettings.IsRealTimeWebCopy && model.IsPosted)
            {
                model.LatestInvoiceId = _requestManager.GetLatestInvoiceForMatter(model.Case, true);
            }
            else
            {
                model.LatestInvoiceId = invoiceId;
            }

            // Grouping runs after all summaries and lookups above.
            model.GroupLineItems();
        }

        /// <summary>
        /// Decides model.ShowPaymentButton. It starts from the processor being active with
        /// pay-by-default on, and each later check can only turn the button off. Because &amp;&amp;
        /// binds tighter than ||, the first condition hides the button when trust replenishment is
        /// due without a trust account type, or when prebills are in use and the invoice is not
        /// posted.
        /// </summary>
        private void DetermineIfShowPaymentButton(InvoiceModel model)
        {
            var usePrebills =
                _requestManager.GetServerSettingBool(Mesa.MesaSysSettingsKeys.UsePrebills, false);

            model.ShowPaymentButton = model.PaymentProcessor.Active &&
                                      model.PaymentProcessor.GeneralSettings.PayButtonByDefault;

            if (model.TotalTrustReplenishmentRequired > 0 &&
                !(model.PaymentProcessor.AccountType.HasFlag(PaymentProcessorAccountType.TrustAccount)) ||
                usePrebills && !model.IsPosted)
            {
                model.ShowPaymentButton = false;
            }

            // Line items linked to anything other than the invoice's matter are checked against
            // the main matter line.
            var nonMatterProducts = model.LineItems.FindAll(x => x.LinkedObjectId != model.Case);
            if (nonMatterProducts.Count() > 0)
            {
                var mainMatterProduct = model.LineItems.Find(x => x.LinkedObjectId == model.Case);

                foreach (var nonMatterProduct in nonMatterProducts)
                {
                    // The button is hidden if no line links to the matter, or if a non-matter line
                    // matches the main line's ProductId and User. One match is enough, so the loop
                    // stops.
                    if (mainMatterProduct == null ||
                        (nonMatterProduct.ProductId == mainMatterProduct.ProductId &&
                         nonMatterProduct.User == mainMatterProduct.User))
                    {
                        model.ShowPaymentButton = false;
                        break;
                    }
                }
            }

            // The allocation check is the last gate. Its error text is not used here, only its
            // boolean result.
            if (model.ShowPaymentButton)
            {
                model.ShowPaymentButton = _requestManager.ValidateInvoiceForAllocation(model.InvoiceId,
                    out var allocationErrorText);
            }
        }

        /// <summary>
        /// Builds the payment choices on the invoice after first deciding whether to show the pay
        /// button. maxAmount depends on SelectedOptions. For CurrentBalanceOnly it is the invoice
        /// balance. Otherwise it is the matter's billable AR balance plus any trust and retainer
        /// replenishment due. Options are added only when maxAmount is positive.
        /// </summary>
        public void PrepareModelBillPayOptions(InvoiceModel model)
        {
            DetermineIfShowPaymentButton(model);

            var paymentTitle = "Outstanding Balance";
            var maxAmount = decimal.Zero;
            decimal? arBalance = null;

            // When the mode is not CurrentBalanceOnly and Case is empty, maxAmount stays zero and
            // arBalance stays null, so no option is added.
            if (model.PaymentProcessor.GeneralSettings.SelectedOptions != PaymentOptions.CurrentBalanceOnly)
            {
                if (model.Case != Guid.Empty)
                {
                    arBalance = _requestManager.GetBillableArBalance(model.Case);

                    if (model.TotalTrustReplenishmentRequired > decimal.Zero)
                    {
                        // A negative or zero AR balance is dropped. Examples: AR 500 with trust
                        // 200 gives 700, and AR -50 with trust 200 gives 200.
                        if (arBalance.Value > decimal.Zero)
                        {
                            maxAmount = arBalance.Value + model.TotalTrustReplenishmentRequired;
                        }
                        else
                        {
                            maxAmount = model.TotalTrustReplenishmentRequired;
                        }
                    }
                    else
                    {
                        maxAmount = arBalance.Value;
                    }

                    // Retainer replenishment adds on top of either case. In the AR -50, trust 200
                    // example, a retainer of 100 raises maxAmount to 300.
                    if (model.TotalRetainerReplenishmentRequired > decimal.Zero)
                    {
                        maxAmount += model.TotalRetainerReplenishmentRequired;
                    }
                }
            }
            else
            {
                maxAmount = model.Balance;
            }

            // The label changes to "Amount Due" whenever any replenishment is owed, whether or not
            // the balance path ran.
            if (model.TotalTrustReplenishmentRequired > decimal.Zero ||
                model.TotalRetainerReplenishmentRequired > decimal.Zero)
            {
                paymentTitle = "Amount Due";
            }

            if (maxAmount > 0)
            {
                if (model.PaymentProcessor.GeneralSettings.OutstandingBalance)
                {
                    var paymentOption = new BillPaymentOption()
                    {
                        Option = PaymentOptions.OutstandingBalance,
                        Name = paymentTitle,
                        MaxAmount = maxAmount
                    };

                    model.BillPaymentOptions.Add(paymentOption);
                }

                if (model.PaymentProcessor.GeneralSettings.CurrentCharges)
                {
                    // Current Charges is offered when the AR balance was never fetched (null) or
                    // is positive. Its cap is the invoice balance, not maxAmount.
                    if (!arBalance.HasValue || arBalance.Value > decimal.Zero)
                    {
                        var paymentOption = new BillPaymentOption()
                        {
                            Option = PaymentOptions.CurrentBalanceOnly,
                            Name = "Current Charges",
                            CurrentBillOnly = true,
                            MaxAmount = model.Balance
                        };

                        model.BillPaymentOptions.Add(paymentOption);
                    }
                }

                // The maxAmount check repeats the enclosing condition, so Other is offered
                // whenever its setting is on.
                if (model.PaymentProcessor.GeneralSettings.OtherAmount && maxAmount > 0)
                {
                    var paymentOption = new BillPaymentOption()
                    {
                        Option = PaymentOptions.OtherAmount,
                        Name = "Other",
                        MaxAmount = maxAmount
                    };

                    model.BillPaymentOptions.Add(paymentOption);
                }
            }

            // Fallback: if the settings produced no option but something is owed, one outstanding
            // balance option is added, so the payer always has at least one choice.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.BillPaymentOptions) && maxAmount > decimal.Zero)
            {
                var paymentOption = new BillPaymentOption()
                {
                    Option = PaymentOptions.OutstandingBalance,
                    Name = paymentTitle,
                    MaxAmount = maxAmount
                };

                model.BillPaymentOptions.Add(paymentOption);
            }
        }
    }
}
