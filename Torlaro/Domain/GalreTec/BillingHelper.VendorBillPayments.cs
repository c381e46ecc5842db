/*
 * Saves vendor bill payments, or prepayments when the payment is flagged as credit, by sending
 * field-id/value collections to the request manager, along with their distributions, unallocated
 * entries, an optional check and an optional Plaid transaction match. SaveVendorBillPayment drives
 * the flow: it validates allocations, deletes distributions dropped from the model, and creates a
 * new record first to get its id. It then calls SaveVendorBillPaymentDistributions, saves
 * unallocated entries and the check (through SaveVendorBillPaymentCheck and SaveCheck), saves the
 * payment again and records the bank match. The onlyValidate flag is passed to each save and
 * delete that accepts it, and the follow-up writes that take no such flag are skipped when it is
 * set.
 */
using Domain.CBRequestManagers;
using Domain.Extensions;
using MesaUtilities;
using MesaUtilities.VendorModels;
using Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using CBObjectType = MesaUtilities.CBObjectType;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        #region VendorBillPyament

        /// <summary>
        /// Returns the same model it was given, with Id, CheckId, ToBeDeleted, ToBePrinted and each
        /// distribution Id updated along the way. For a new payment the record is saved twice: once
        /// to obtain an id, and again after distributions and the check exist, so that the check id
        /// can be stored on it. doNotSaveCheck skips only the check step.
        /// </summary>
        private VendorBillPayment SaveVendorBillPayment(VendorBillPayment pcObject, ref string errorMsg, bool doNotSaveCheck = false, bool onlyValidate = false)
        {
            bool isNew = true;

            GetVendorBillPaymentSettings(null);

            CBKeyValuePairCollection nameValues = new CBKeyValuePairCollection();
            // Stays at -999, the same value that is tested against AccountId below, unless an
            // account field is actually sent; it is then passed on as the matched account for the
            // Plaid match.
            var accountId = -999;
            CBObjectInfo cbInfo = new CBObjectInfo { ObjectType = (int)CBObjectType.VendorBillPayment };

            if (pcObject.IsCredit)
            {
                cbInfo.ObjectType = (int)CBObjectType.VendorBillPrepayment;
            }

            // Finds distribution ids that are stored for this payment but no longer present in the
            // model. For example, if the server holds A, B and C and the model holds A and C,
            // ToBeDeleted becomes [B]. The query is deferred and runs only when ToList
            // materializes it. Except also drops duplicate ids.
            var paymentDistributionIdsToBeDeleted = _requestManager
                .GetPaymentVendorBills(pcObject.VendorId, pcObject.Id)
                .Where(t => t.PaymentDistributionId != Guid.Empty)
                .Select(t => t.PaymentDistributionId);
            var paymentDistributionOnModelIds = pcObject.Distributions.Select(t => t.Id);
            var deletedIds = paymentDistributionIdsToBeDeleted.Except(paymentDistributionOnModelIds);
            pcObject.ToBeDeleted = deletedIds != null ? deletedIds.ToList() : null;

            // Runs before any delete or save, so a failed auto-allocation check throws while
            // nothing has been changed yet.
            if (!pcObject.Distributions.CollectionIsNullOrEmpty())
            {
                if (!_requestManager.ValidateVendorBillAutoAllocations(pcObject.Distributions.ToArray()))
                {
                    throw new Exception("Unable to save payment. Torlaro is unable to fully allocate the amount of this payment.");
                }
            }

            // When editing delete the distributions that are no more needed before doing any other process.
            if (pcObject.Id != Guid.Empty)
            {
                cbInfo.ObjectId = pcObject.Id.ToString();
                isNew = false;

                // Deletes happen only when editing, because a new payment has no stored
                // distributions to compare against.
                if (pcObject.ToBeDeleted != null)
                {
                    foreach (var guid in pcObject.ToBeDeleted)
                    {
                        _requestManager.DeleteObject(guid, onlyValidate);
                    }
                }
            }

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.Vendor, (int)CBObjectProperty.VendorBillPaymentVendorId),
                Value = pcObject.VendorId.ToString()
            });

            // A normal payment always sends its account. A credit sends the account only when the
            // payment is not cash basis and has an account other than -999. Otherwise no account
            // field is sent, and accountId keeps its -999 value.
            if (!pcObject.IsCredit || (pcObject.IsCredit && (!pcObject.IsCashBasis && pcObject.AccountId != -999)))
            {
                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentAccountId),
                    Value = pcObject.AccountId.ToString()
                });
                accountId = pcObject.AccountId;
            }

            // An unset DateReceived (DateTime.MinValue) is sent as an empty string rather than as
            // a year-one date. The same string is reused for every distribution date.
            var paymentDate = pcObject.DateReceived == DateTime.MinValue ? string.Empty : pcObject.DateReceived.ToIsoString();

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentDate),
                Value = paymentDate
            });

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentAmount),
                Value = pcObject.Amount.ToString(CultureInfo.InvariantCulture)
            });

            // Credits and payments store the payment type under different properties. The key is
            // built from cbInfo.ObjectType, so it matches the prepayment or payment object type
            // chosen above.
            int vendorBillPaymentPropertyIdToBeFound = pcObject.IsCredit
                ? ((int)CBObjectProperty.VendorBillPaymentCreditPaymentType)
                : ((int)CBObjectProperty.VendorBillPaymentPaymentType);

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(cbInfo.ObjectType, vendorBillPaymentPropertyIdToBeFound),
                Value = (string.IsNullOrEmpty(pcObject.VendorBillPaymentType) ? string.Empty : pcObject.VendorBillPaymentType.ToString())
            });

            // The expense category is sent only for credits, and only when a category is set.
            if (pcObject.IsCredit && pcObject.CategoryId != Guid.Empty)
            {
                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(cbInfo.ObjectType, (int)CBObjectProperty.VendorBillPaymentCreditExpenseCategory),
                    Value = pcObject.CategoryId.ToString()
                });
            }

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentReference),
                Value = (string.IsNullOrEmpty(pcObject.ReferenceNumber) ? string.Empty : pcObject.ReferenceNumber.ToString())
            });

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentNotes),
                Value = (string.IsNullOrEmpty(pcObject.Notes) ? string.Empty : pcObject.Notes)
            });

            if (pcObject.CheckId != Guid.Empty)
            {
                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentCheckId),
                    Value = pcObject.CheckId.ToString()
                });
            }

            // Only the exact, case-sensitive type "Check" can stay marked for printing. A null or
            // any other type forces ToBePrinted to false before it is sent here and later passed
            // to the check.
            if (pcObject.VendorBillPaymentType != "Check")
            {
                pcObject.ToBePrinted = false;
            }

            nameValues.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentToBePrinted),
                Value = pcObject.ToBePrinted.ToString()
            });

            if (pcObject.ReversalOf != Guid.Empty)
            {
                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentReversalOf),
                    Value = pcObject.ReversalOf.ToString()
                });
            }

            if (pcObject.LinkedCreditPayment != Guid.Empty)
            {
                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentLinkedCreditPayment),
                    Value = pcObject.LinkedCreditPayment.ToString()
                });
            }

            // A new record is created first so that its id can be stamped onto distributions and
            // the check. If the save returns null, Id stays empty and all of the follow-up work
            // below is skipped.
            if (isNew)
            {
                var result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate, false, false);
                if (result != null)
                {
                    pcObject.Id = new Guid(result.ID);
                    cbInfo.ObjectId = pcObject.Id.ToString();
                }
            }

            if (pcObject.Id != Guid.Empty)
            {
                //save bill payments and distributions
                SaveVendorBillPaymentDistributions(ref pcObject, paymentDate, isNew, onlyValidate);

                //create unallocated and save checks
                if (!onlyValidate)
                {
                    // Removed unallocated entries are deleted before the current ones are saved.
                    if (pcObject.PaymentsUnallocatedDeletedIds != null && pcObject.PaymentsUnallocatedDeletedIds.Count() > 0)
                    {
                        foreach (var UnallocatedId in pcObject.PaymentsUnallocatedDeletedIds)
                        {
                            _requestManager.DeleteVendorBillPaymentUnallocated(UnallocatedId);
                        }
                    }

                    if (pcObject.VendorBillPaymentsUnallocated.Count > 0)
                    {
                        SaveVendorBillPaymentUnallocated(pcObject);
                    }
                }

                //save check based on the creation of unallocated
                if (!doNotSaveCheck)
                {
                    //if vendor has eCheck
                    if ((pcObject.HasBankAccount && !string.IsNullOrEmpty(pcObject.ReferenceNumber)) || pcObject.CheckId != Guid.Empty)
                    {
                        pcObject.CheckId = SaveVendorBillPaymentCheck(pcObject, onlyValidate);
                    }
                }

                //assign id to vendorBillpayment model
                if (pcObject.CheckId != Guid.Empty)
                {
                    //set check to VendorBillPayment
                    nameValues.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentCheckId),
                        Value = pcObject.CheckId.ToString()
                    });
                }

                // This second save writes the payment again, now including the check id added just
                // above.
                MesaUtilities.CBObjectData result;

                if (!isNew)
                {
                    // When editing a payment with a negative amount or a negative prepaid total,
                    // only the reference and notes fields are sent. Both keys are always added
                    // above, so each FirstOrDefault finds its pair.
                    if (pcObject.Amount < 0 || pcObject.TotalPrepaidAmount < 0)
                    {
                        CBKeyValuePairCollection customfieldsList = new CBKeyValuePairCollection();
                        customfieldsList.Add(nameValues.Where(x => x.Key == MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)CBObjectProperty.VendorBillPaymentReference)).FirstOrDefault());
                        customfieldsList.Add(nameValues.Where(x => x.Key == MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPayment, (int)MesaUtilities.CBObjectProperty.VendorBillPaymentNotes)).FirstOrDefault());
                        result = _requestManager.SaveObject(cbInfo, customfieldsList, false, null, null, onlyValidate, false, false);

                    }
                    else
                    {
                        result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate, false, false);
                    }
                }
                else
                {
                    result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate, false, false);
                }

                // A Plaid match is recorded only for the payment object type, not for prepayments.
                // It uses the saved record's name and the account actually sent, or -999.
                if (cbInfo.ObjectType == (int)CBObjectType.VendorBillPayment && result != null)
                {
                    //update transaction match object id
                    SavePlaidTransactionMatch(pcObject.PlaidTransactionId, pcObject.Id, (int)CBObjectType.VendorBillPayment, result.Name, accountId, onlyValidate);
                }

                //add credits and apply credits to balance
                if(!onlyValidate)
                {
                    // Credits are reconciled into the balance only when neither amount is
                    // negative, which matches the reduced-save case above.
                    if (pcObject.Amount >= 0 && pcObject.TotalPrepaidAmount >= 0)
                    {
                        EnsureVendorBillPaymentCreditsInBalance(pcObject.Id);
                    }
                }
            }
            return pcObject;
        }

        /// <summary>
        /// Maps payment fields onto SaveCheck: the check amount is the whole payment amount, and
        /// the reference number becomes the check number. The date is formatted with
        /// ToShortDateString, which follows the current culture. ToBePrinted is always passed as a
        /// non-null value, so SaveCheck's own rule for deriving it does not apply.
        /// </summary>
        public Guid SaveVendorBillPaymentCheck(VendorBillPayment billPayment, bool onlyValidate = false)
        {
            //save the associated check
            return SaveCheck(checkId: billPayment.CheckId,
                             checkDate: billPayment.DateReceived.ToShortDateString(),
                             accountId: billPayment.AccountId,
                             amount: billPayment.Amount,
                             vendorId: billPayment.VendorId,
                             vendorBillPaymentId: billPayment.Id,
                             notes: billPayment.Notes,
                             checknumber: billPayment.ReferenceNumber,
                             toBePrinted: billPayment.ToBePrinted,
                             onlyValidate: onlyValidate);
        }

        /// <summary>
        /// Takes the payment by ref and expects pcObject.Id to be already set, because each
        /// distribution is linked to that id. Per-distribution writes are done in a loop, and all
        /// allocations are then saved in a single call at the end.
        /// </summary>
        private void SaveVendorBillPaymentDistributions(ref VendorBillPayment pcObject, string paymentDateToSave, bool isNew, bool onlyValidate = false)
        {
            foreach (var distribution in pcObject.Distributions)
            {
                //save distributions
                var nameValues = new CBKeyValuePairCollection();
                var cbInfo = new CBObjectInfo { ObjectType = (int)CBObjectType.VendorBillPaymentDistribution };

                // For a new payment, each distribution is created fresh, even if the model already
                // carries an id for it.
                if (!isNew && distribution.Id != Guid.Empty)
                {
                    cbInfo.ObjectId = distribution.Id.ToString();
                }

                if (distribution.IsCredit)
                {
                    cbInfo.ObjectType = (int)CBObjectType.VendorBillPrepaymentDistribution;
                }

                // Only the parent-payment link uses a credit-specific property. The bill, amount
                // and date keys below always use the VendorBillPaymentDistribution object type.
                var distributionVendorBillPaymentPropertyId = distribution.IsCredit
                        ? (int)CBObjectProperty.VendorBillPrepaymentDistributionVendorBillPaymentId
                        : (int)CBObjectProperty.VendorBillPaymentDistributionVendorBillPaymentId;

                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(cbInfo.ObjectType, distributionVendorBillPaymentPropertyId),
                    Value = pcObject.Id.ToString()
                });

                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPaymentDistribution, (int)CBObjectProperty.VendorBillPaymentDistributionVendorBillId),
                    Value = distribution.VendorBillId.ToString()
                });

                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPaymentDistribution, (int)CBObjectProperty.Amount),
                    Value = distribution.Amount.ToString(CultureInfo.InvariantCulture)
                });

                nameValues.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(CBObjectType.VendorBillPaymentDistribution, (int)CBObjectProperty.Date),
                    Value = paymentDateToSave
                });

                // Each distribution is saved with auto allocation skipped. Allocation is applied
                // afterwards in one call by SaveVendorBillPaymentAllocations.
                nameValues.Add(new CBKeyValuePair
                {
                    Key = "SkipAutoAllocation",
                    Value = "True"
                });

                var result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate);

                if (!onlyValidate)
                {
                    //update the unallocated with information
                    if (result != null)
                    {
                        // The saved id must be written back before the unallocated link and the
                        // bulk allocation call, because both of them use distribution.Id.
                        distribution.Id = result.ID.ParseGuid();
                    }

                    if (distribution.VendorBillPaymentUnallocatedId.HasValue)
                    {
                        //update the unallocated with the new id
                        _requestManager.SetUnallocatedIdForVendorBillPaymentDistribution(distribution.Id, distribution.VendorBillPaymentUnallocatedId.Value);
                    }
                }
            }

            if (!onlyValidate)
            {
                // Runs after the loop, so every distribution passed here already has its saved id.
                if (pcObject.Distributions.Count() > 0)
                {
                    _requestManager.SaveVendorBillPaymentAllocations(pcObject.Distributions.ToArray());
                }
            }
        }

        /// <summary>
        /// Builds a check record from optional links and returns its saved id, or Guid.Empty when
        /// the save returns no result. A null or empty Guid link is not sent. Setting a vendor also
        /// sends a null client field, and setting a client also sends a null vendor field.
        /// </summary>
        public Guid SaveCheck(Guid checkId,
                             string checkDate,
                             int accountId,
                             decimal amount,
                             Guid? vendorId = null,
                             Guid? clientId = null,
                             Guid? trustBankTransferId = null,
                             Guid? vendorBillPaymentId = null,
                             Guid? trustTransactionId = null,
                             Guid? refundId = null,
                             string notes = "",
                             bool canSaveCheckNumber = true,
                             string checknumber = "",
                             string address = "",
                             bool showOnRegister = false,
                             string plaidTransactionId = "",
                             bool? toBePrinted = null,
                             string payableTo = null,
                             bool onlyValidate = false,
                             Guid? voidOf = null,
                             bool isSaveBeforeVoid = false)
        {
            var nameValues = new CBKeyValuePairCollection();
            var accountIdForPlaid = -999;

            var cbInfo = new CBObjectInfo { ObjectType = (int)CBObjectType.Check };

            if (checkId != Guid.Empty)
            {
                cbInfo.ObjectId = checkId.ToString();
            }

            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckDate), checkDate);

            if (vendorId != null && vendorId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckVendorId), vendorId.ToString());
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckClientId), null);
            }

            if (clientId != null && clientId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckClientId), clientId.ToString());
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckVendorId), null);
            }

            if (trustBankTransferId != null && trustBankTransferId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckTrustBankTransferId), trustBankTransferId.ToString());
            }

            if (vendorBillPaymentId != null && vendorBillPaymentId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckVendorBillPaymentId), vendorBillPaymentId.ToString());
            }

            if (trustTransactionId != null && trustTransactionId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckTrustTransactionId), trustTransactionId.ToString());
            }

            // The refund id is stored in the check's reference-id property.
            if (refundId != null && refundId != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckReferenceId), refundId.ToString());
            }

            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckAccountId), accountId.ToString());
            accountIdForPlaid = accountId;

            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckNotes), (notes ?? ""));
            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckShowOnRegister), showOnRegister.ToString());

            // When canSaveCheckNumber is false, the number field is left out completely instead of
            // being cleared.
            if (canSaveCheckNumber)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckNumber), checknumber);
            }

            // Derived only when the caller passes null: print when the number can't be saved or is
            // empty. For example, number "1042" with canSaveCheckNumber true gives false, and an
            // empty number gives true.
            if (toBePrinted == null)
            {
                toBePrinted = !canSaveCheckNumber || string.IsNullOrEmpty(checknumber);
            }
            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckToBePrinted), toBePrinted.ToString());

            if (!string.IsNullOrEmpty(address))
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckAddress), address);
            }

            // The invariant culture keeps the decimal point fixed, so 1234.5 is sent as "1234.5"
            // in any locale.
            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckAmount), amount.ToString(CultureInfo.InvariantCulture));

            if (!string.IsNullOrEmpty(payableTo))
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckPayableTo), payableTo);
            }

            if (voidOf != null && voidOf != Guid.Empty)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckVoidOfCheck), voidOf.ToString());
            }

            // isSaveBeforeVoid is passed as the last argument, where the payment saves above pass
            // false.
            var result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate, false, isSaveBeforeVoid);

            var savedCheckId = Guid.Empty;
            if (result != null)
            {
                savedCheckId = MesaUtilsBase.ParseGuid(result.ID);
                // The match is attempted only when a check was saved, and it does nothing if
                // plaidTransactionId is empty.
                SavePlaidTransactionMatch(plaidTransactionId, savedCheckId, (int)CBObjectType.Check, result.Name, accountIdForPlaid, onlyValidate);
            }

            return savedCheckId;
        }

        /// <summary>
        /// Updates an existing or new check with only the fields a reconciliation edits: memo,
        /// number, print flag, address, payee and payable-to. Date, amount and account are not
        /// sent.
        /// </summary>
        public Guid SaveReconciledCheck(CheckObjectModel checkModel, string payableTo, bool onlyValidate = false)
        {
            var nameValues = new CBKeyValuePairCollection();
            var accountId = -999;

            var cbInfo = new CBObjectInfo { ObjectType = (int)CBObjectType.Check };

            if (checkModel.CheckGuid != Guid.Empty)
            {
                cbInfo.ObjectId = checkModel.CheckGuid.ToString();
            }

            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckNotes), (checkModel.Memo ?? ""));

            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckNumber), checkModel.CheckNumber);
            nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckToBePrinted), checkModel.ToBePrinted.ToString());

            if (!string.IsNullOrEmpty(checkModel.Address))
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckAddress), checkModel.Address);
            }

            if (!string.IsNullOrEmpty(payableTo))
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckPayableTo), payableTo);
            }

            // The payee key is parsed as a Guid, and its object type is looked up to decide
            // between the vendor and client fields. A payee of any other type sets neither field.
            var payeeId = MesaUtilsBase.ParseGuid(checkModel.Payee.Key);
            var payeeObjectType = _requestManager.GetObjectType(payeeId);
            if (payeeObjectType == (int)MesaUtilities.CBObjectType.Vendor)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckVendorId), payeeId.ToString());
            }
            else if (payeeObjectType == (int)MesaUtilities.CBObjectType.Client)
            {
                nameValues.Add(MesaUtilsBase.GetFieldId(CBObjectType.Check, (int)CBObjectProperty.CheckClientId), payeeId.ToString());
            }

            var result = _requestManager.SaveObject(cbInfo, nameValues, false, null, null, onlyValidate, false, false);

            var savedCheckId = Guid.Empty;

            if (result != null)
            {
                savedCheckId = MesaUtilsBase.ParseGuid(result.ID);
                SavePlaidTransactionMatch(checkModel.PlaidTransactionId, savedCheckId, (int)CBObjectType.Check, result.Name, accountId, onlyValidate);
            }

            return savedCheckId;

        }

        /// <summary>
        /// Returns false without any call when plaidTransactionId is null or empty. Otherwise it
        /// sends one object (id, type and name) matched to the transaction and returns the request
        /// manager's result.
        /// </summary>
        public bool SavePlaidTransactionMatch(string plaidTransactionId, Guid objectId, int objectType, string objectName = "", int matchedAccountId = -999, bool onlyValidate = false)
        {
            var result = false;
            if (!string.IsNullOrEmpty(plaidTransactionId))
            {
                var model = new MesaUtilities.PlaidMatchModel
                {
                    PlaidTransactionId = plaidTransactionId,
                    MatchedAccountId = matchedAccountId,
                    CBObjects = new List<NameGuidType>
                        {
                            new NameGuidType
                            {
                                GuidId = objectId,
                                Type = objectType,
                                Name = objectName
                            }
                        }
                };
                // onlyValidate is passed on, so validation runs can check the match without
                // accepting it.
                result = _requestManager.AcceptPlaidTransactionMatch(model, onlyValidate);
            }

            return result;
        }
        #endregion
    }
}
