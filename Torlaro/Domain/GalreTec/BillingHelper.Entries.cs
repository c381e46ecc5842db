/*
 * Builds the field/value lists that save bill entries, moves entries on and off an invoice or
 * vendor bill, saves account transactions, and reads or writes vendor payment settings and
 * per-user default billing rates. Each entry field is keyed by GetFieldId with a table number and
 * a field number, mostly from the Bill table, and the resulting CBKeyValuePairCollection is passed
 * to _requestManager to persist. SaveExistingEntries processes removed entries first, then
 * attached unbilled entries, then attached billed entries. ValidateExistingEntries reports posted
 * invoices as a message but does not stop that work itself.
 */
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using Torlaro.Common;
using Collection = System.Collections.Generic.Dictionary<string, System.Guid>;
using Mesa;
using System.Web.Services.Description;
using RestSharp;
using MesaUtilities.VendorModels;
using System.Net.Http.Headers;
using static MesaUtilities.MesaUtilsBase;
using MesaUtilities.Interfaces;
using MesaUtilities.InvoiceModels;
using Models;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        /// <summary>
        /// Always starts with the bill ID, vendor bill ID and check GUID pairs; a null Guid? turns
        /// into an empty string through Nullable ToString. After those, it adds one pair only for
        /// each grid field whose ValueChanged is set, so unchanged fields are left out of the save.
        /// </summary>
        public CBKeyValuePairCollection GetChangedLineItemFields(Guid? invoiceId, Guid? vendorBillId, Guid? checkGuid,
            LineItemModel lineItem)
        {
            var filterSettingItemType = _settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType;
            var attributes =
                new CBKeyValuePairCollection
                    {
                        new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillID), Value = invoiceId.ToString() },
                        new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.VendorBillID), Value = vendorBillId.ToString() },
                        new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.CheckGUID), Value = checkGuid.ToString() },
                    };
            // Each grid field's ItemType is used directly as the Bill field number. BillPrice and
            // NonBillableQtr values are parsed with the invariant culture and rewritten with eight
            // decimals, so "12.5" becomes "12.50000000". A non-numeric value there throws
            // FormatException, and all other fields pass through unchanged.
            attributes.AddRange(lineItem.GridFields.Where(gridField => gridField.ValueChanged).Select(gridField => new
            {
                gridField,
                fieldValue = gridField.ItemType == (int)CBBillFields.BillPrice || gridField.ItemType == (int)CBBillFields.NonBillableQtr
                ? Convert.ToDecimal(gridField.Value, CultureInfo.InvariantCulture).ToString("F8", CultureInfo.InvariantCulture)
                : gridField.Value
            }).Select(a => new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, a.gridField.ItemType), Value = a.fieldValue }));
            return attributes;
        }

        /// <summary>
        /// Writes the complete field set for one entry, not just the changed fields. Which quantity
        /// and price fields are written, and from which source values, depends on the vendor bill
        /// and check arguments and on whether the entry and invoice already exist.
        /// </summary>
        public CBKeyValuePairCollection GetAllLineItemFields(Guid? invoiceId, Guid? vendorBillId, Guid? checkGuid, LineItemModel lineItem)
        {
            var billableObjectType = _billableObjectType;
            var filterSettingItemType = _settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType;

            // An ID that parses to Guid.Empty, together with a null invoiceId, selects the first
            // quantity branch below.
            var id = ParseGuid(lineItem.ID);
            // The linked-object pair is keyed by _billableObjectType and the configured item type
            // rather than the Bill table. CategoryID is sent as null when the category is null or
            // Guid.Empty.
            var attributes = new CBKeyValuePairCollection
                {
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillApplied), Value = lineItem.Class.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillEntryDate), Value = lineItem.Date.ToIsoString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillDescription), Value = lineItem.Description },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillID), Value = invoiceId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.CheckGUID), Value = checkGuid.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillTaxable), Value = lineItem.IsTaxable.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillProductID), Value = lineItem.ProductId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.LocationID), Value = lineItem.LocationId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.NonBillable), Value = lineItem.IsNonBillable.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.HideFromInvoice), Value = lineItem.HideFromInvoice.ToString() },
                    new CBKeyValuePair { Key = GetFieldId(billableObjectType, filterSettingItemType), Value = lineItem.LinkedObjectId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.DocumentIDForMatter), Value = lineItem.DocumentId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.SendWithBill), Value = lineItem.SendWithBill.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.CategoryID), Value = lineItem.CategoryId != null && lineItem.CategoryId != Guid.Empty ? lineItem.CategoryId.ParseString(false) : null},
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.DocumentIDForMatter), Value = lineItem.DocumentId.ToString() },
                    new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.SendWithBill), Value = lineItem.SendWithBill.ToString() }
                };

            // With a null vendorBillId the entry is a labor entry and records the user. With a
            // non-empty vendorBillId it records the vendor bill and vendor. A vendorBillId of
            // Guid.Empty records neither.
            if (vendorBillId == null)
            {
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.LaborID), Value = lineItem.User.ToString() });
            }
            else if (vendorBillId.Value != Guid.Empty)
            {
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.VendorBillID), Value = vendorBillId.Value.ToString() });
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.VendorID), Value = lineItem.VendorId.ToString() });
            }

            // The account is written whenever a vendor bill or check is supplied, even an empty
            // one. A null AccountId becomes an empty string.
            if (vendorBillId != null || checkGuid != null)
            {
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.AccountID), Value = lineItem.AccountId == null ? string.Empty : lineItem.AccountId.Value.ToString() });
            }

            // Taken when the entry has no ID or no invoice. The else branch keeps the entry's
            // actual quantity and price apart from the billed ones and does not write
            // ActualAmount.
            if (id == Guid.Empty || invoiceId == null)
            {
                // A flat entry with no invoice fills both the actual and the billed fields from
                // ActualQuantity and ActualPrice, and writes no credit quantity. The "#.#####"
                // format keeps at most five decimals and drops zeros, so 2.5 gives "2.5", 0.25
                // gives ".25" and 0 gives an empty string.
                if ((lineItem.Class == (int)BillingEntryTypes.Flat) && invoiceId == null)
                {
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.ActualAmount), Value = lineItem.ActualQuantity.ToString("#.#####", CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.ActualQtr), Value = lineItem.ActualQuantity.ToString(CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.NonBillableQtr), Value = lineItem.ActualPrice.ToString("F8", CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillQuantity), Value = lineItem.ActualQuantity.ToString(CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillPrice), Value = lineItem.ActualPrice.ToString("F8", CultureInfo.InvariantCulture) });
                }
                else
                {
                    // Here the actual and billed fields both come from Quantity and Price, and
                    // BillCreditQuantity is added as well.
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.ActualAmount), Value = lineItem.Quantity.ToString("#.#####", CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.ActualQtr), Value = lineItem.Quantity.ToString(CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.NonBillableQtr), Value = lineItem.Price.ToString("F8", CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillQuantity), Value = lineItem.Quantity.ToString(CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillCreditQuantity), Value = lineItem.CreditQuantity.ToString(CultureInfo.InvariantCulture) });
                    attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillPrice), Value = lineItem.Price.ToString("F8", CultureInfo.InvariantCulture) });
                }
            }
            else
            {
                // The actual fields keep ActualQuantity and ActualPrice while the billed fields
                // take Quantity, CreditQuantity and Price, so the two sets can differ on an entry
                // that already belongs to an invoice.
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.ActualQtr), Value = lineItem.ActualQuantity.ToString(CultureInfo.InvariantCulture) });
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.NonBillableQtr), Value = lineItem.ActualPrice.ToString("F8", CultureInfo.InvariantCulture) });
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillQuantity), Value = lineItem.Quantity.ToString(CultureInfo.InvariantCulture) });
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillCreditQuantity), Value = lineItem.CreditQuantity.ToString(CultureInfo.InvariantCulture) });
                attributes.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, (int)CBBillFields.BillPrice), Value = lineItem.Price.ToString("F8", CultureInfo.InvariantCulture) });
            }

            return attributes;
        }

        /// <summary>
        /// Calls LinkObjects with false and a one-element array. SaveExistingEntries uses this to
        /// detach an entry from the bill it currently points to.
        /// </summary>
        public void UnlinkLinkedObject(Guid objectId, Guid linkedObjectId)
        {
            _requestManager.LinkObjects(objectId, false, new[] { linkedObjectId });
        }

        /// <summary>
        /// Returns the first problem found as a message, or null when there is none. The target
        /// invoice is checked first, then each attached billed entry's own InvoiceId in order. A
        /// null array skips that second check.
        /// </summary>
        public string ValidateExistingEntries(Guid invoiceId, LineItemModel[] attachBilledIds)
        {
            if (CheckInvoicePosted(invoiceId)) return "Cannot alter entries on a posted invoice";

            if (attachBilledIds != null)
                foreach (var lineItem in attachBilledIds)
                    if (CheckInvoicePosted(lineItem.InvoiceId))
                        return "An entry you are trying to add was posted on another invoice.";

            return null;
        }

        /// <summary>
        /// Removed entries have their bill source field cleared and BillSent set to 0. Unbilled
        /// entries get the bill field and the optional linked object. Billed entries are first
        /// unlinked from their previous bill, then handled like unbilled ones. When HideRates is
        /// set, the invoice's item prices and permissions are updated last.
        /// </summary>
        public void SaveExistingEntries(LineItemModel[] removeIds, LineItemModel[] attachUnbilledIds, LineItemModel[] attachBilledIds,
            Guid invoiceId, bool isVendorBilling, Guid linkedObjectId)
        {
            // Detect billing type
            int bSourceField, linkedType;
            Func<LineItemModel, Guid> billGuid;
            int linkedObjectLookup;

            // The billing type decides four things: which Bill field holds the bill reference,
            // which table the linked object lives in, which line-item property names the entry's
            // current bill, and which field stores the linked object.
            if (isVendorBilling)
            {
                bSourceField = (int)CBBillFields.VendorBillID;
                linkedType = (int)CBTableIds.VendorBill;
                billGuid = lineItem => lineItem.VendorBillId;
                linkedObjectLookup = (int)CBBillFields.VendorID;
            }
            else
            {
                bSourceField = (int)CBBillFields.BillID;
                linkedType = _billableObjectType;
                billGuid = lineItem => lineItem.InvoiceId;
                // For invoices the linked-object field number comes from the "EntryBillableLookup"
                // server setting, and -1 is used when that setting is missing or not an integer.
                linkedObjectLookup = MesaUtilsBase.ParseInteger(
                    _requestManager.GetServerSetting("EntryBillableLookup"), -1);
            }

            // fieldsToCleanup blanks the source field on removed entries, and fieldsToSave points
            // attached entries at invoiceId and the linked object. With an empty invoiceId,
            // neither collection gets the source field, so removed entries are saved with no field
            // changes.
            var fieldsToCleanup = new CBKeyValuePairCollection();
            var fieldsToSave = new CBKeyValuePairCollection();

            int tableid = (int)CBTableIds.Bill;

            if (linkedObjectId != Guid.Empty)
            {
                // Only added for a non-empty linkedObjectId, so attached entries keep their
                // existing linked object when none is given.
                fieldsToSave.Add(tableid, linkedObjectLookup, linkedObjectId.ToString());
            }

            if (invoiceId != Guid.Empty)
            {
                fieldsToCleanup.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, bSourceField), Value = null });
                fieldsToSave.Add(new CBKeyValuePair { Key = GetFieldId((int)CBTableIds.Bill, bSourceField), Value = invoiceId.ToString() });
            }

            // remove billEntries from this bill
            if (removeIds != null)
            {
                var sb = new StringBuilder();
                const int billRemovedSentinel = 0;

                foreach (var lineItem in removeIds)
                {
                    var lineItemGuid = MesaUtilsBase.ParseGuid(lineItem.ID);

                    // On invoices, split billing entries are skipped outright. They are not
                    // unlinked, cleared or included in the BillSent update.
                    if (!isVendorBilling && IsSplitBillingEntry(lineItemGuid))
                    {
                        continue;
                    }
                    else
                    {
                        UnlinkLinkedObject(lineItemGuid, billGuid(lineItem));
                    }

                    var data = new Models.CBObjectInfo { ObjectId = lineItem.ID, ObjectType = tableid };
                    _requestManager.SaveObject(data, fieldsToCleanup);
                    sb.AppendFormat("{0},", lineItem.ID);
                }
                // IDs are joined with commas and the trailing comma is trimmed, so "a,b," becomes
                // "a,b". If every entry was skipped, the string is empty but the call below is
                // still made.
                var ids = sb.ToString().TrimEnd(',');// remove the final separator

                // A single call resets BillSent to 0 for all removed entries at once, rather than
                // one call per entry.
                _requestManager.SetFieldValues(ids, (int)CBTableIds.Bill, 0, (int)CBBillFields.BillSent, billRemovedSentinel.ToString());
            }

            // attach unbilled to invoice
            if (attachUnbilledIds != null)
            {
                foreach (var lineItems in attachUnbilledIds)
                {
                    // Unbilled entries have no previous bill, so nothing is unlinked. The linked
                    // object is only updated when one was supplied.
                    if (linkedObjectId != Guid.Empty)
                    {
                        // set linked object for bill
                        var billEntryGuid = MesaUtilsBase.ParseGuid(lineItems.ID);
                        UpdateLinkedObject(billEntryGuid, linkedObjectId, linkedType);
                    }

                    // set bill to current invoiceId
                    var data = new Models.CBObjectInfo { ObjectId = lineItems.ID, ObjectType = tableid };
                    _requestManager.SaveObject(data, fieldsToSave);
                }
            }

            // attach billed to invoice
            if (attachBilledIds != null)
            {
                // Billed entries may belong to another bill. Each one is unlinked from the bill
                // returned by billGuid before it is saved against invoiceId. Split entries on
                // invoices are skipped, as they are for removals.
                foreach (var lineItems in attachBilledIds)
                {
                    var billGuid1 = MesaUtilsBase.ParseGuid(lineItems.ID);
                    if (!isVendorBilling && IsSplitBillingEntry(billGuid1)) continue; // splitBillingEntry shouldn't move to another bill.
                    var billId = MesaUtilsBase.ParseGuid(lineItems.ID);
                    UnlinkLinkedObject(billId, billGuid(lineItems));
                    if (linkedObjectId != System.Guid.Empty)
                    {
                        UpdateLinkedObject(billId, linkedObjectId, linkedType);
                    }
                    var data = new Models.CBObjectInfo { ObjectId = lineItems.ID, ObjectType = tableid };
                    _requestManager.SaveObject(data, fieldsToSave);
                }
            }

            // Runs after all entries are saved, for the single invoiceId, and runs even when every
            // list was null.
            if (_settings.MainSettings.HideRates)
            {
                _requestManager.SetInvoiceItemsPriceAndPermissionById(new List<Guid>() { invoiceId }, true);
            }
        }

        /// <summary>
        /// Nullable amounts default to 0. Matter, invoice and contact are copied only when non-null
        /// and not Guid.Empty. A trustId that does not parse as an integer becomes account 0.
        /// </summary>
        public CBObjectData SaveTransaction(Guid transactionId, string type, Guid? matter, Guid? invoice, DateTime date, decimal? creditAmount, decimal? debitAmount,
            string method, Guid? contact, string notes, string payTo = "", Guid? paymentId = null, Guid? relatedTransactionId = null, string trustId = "",
            Guid? checkGuid = null, int? bankAccountId = null, string plaidTransactionId = "", int? liabilityAccountId = null,
            bool isRetainerTrustAccount = false, bool allowTrustOverdraw = false, bool onlyValidate = false, Guid? reversalOfId = null, bool isSaveBeforeVoid = false)
        {
            var transaction = new AccountTransaction
            {
                TransactionId = transactionId,
                TransactionType = type,
                PostedDate = date,
                CreditAmount = creditAmount ?? 0,
                DebitAmount = debitAmount ?? 0,
                MethodType = method,
                PayTo = payTo,
                PaymentId = paymentId,
                RelatedTransactionId = relatedTransactionId,
                ReversalOf = reversalOfId,
                TrustCheckGuid = checkGuid,
                BankAccountId = bankAccountId,
                LiabilityAccountId = liabilityAccountId,
                PlaidTransactionId = plaidTransactionId,
                IsRetainerTrustAccount = isRetainerTrustAccount
            };

            if (matter != null && matter != System.Guid.Empty) transaction.MatterId = matter.Value;
            if (invoice != null && invoice != System.Guid.Empty) transaction.InvoiceId = invoice.Value;
            if (contact != null && contact != System.Guid.Empty) transaction.ContactId = contact.Value;
            if (!string.IsNullOrEmpty(trustId)) transaction.TrustAccountId = MesaUtilsBase.ParseInteger(trustId, 0);
            // A default category is looked up only for a valid matter, only when onlyValidate is
            // false, and only when "AccountingTrackCategories" is on (true if unset). The
            // "Category" value under "DefaultClientMatter" for that matter is parsed as a Guid
            // when it is non-empty; otherwise the transaction has no category.
            if (IsGuidValid(matter, true) && !onlyValidate)
            {
                // Here we save default the category.
                var trackingEnabled = _requestManager.GetServerSettingBool("AccountingTrackCategories", true);
                if (trackingEnabled)
                {
                    var categoryId = _requestManager.GetObjectThenSystemSetting(matter, "DefaultClientMatter",
                        "Category");
                    if (!string.IsNullOrEmpty(categoryId))
                        transaction.CategoryId = ParseGuid(categoryId);
                }
            }
            return SaveTransaction(transaction, notes, allowTrustOverdraw, onlyValidate,isSaveBeforeVoid);
        }

        /// <summary>
        /// Passes the built transaction and its flags straight to SaveTrustTransaction and returns
        /// its result.
        /// </summary>
        public CBObjectData SaveTransaction(AccountTransaction transaction, string notes, bool allowTrustOverdraw = false, bool onlyValidate = false, bool isSaveBeforeVoid= false)
        {
            return _requestManager.SaveTrustTransaction(transaction, notes, allowTrustOverdraw, onlyValidate, isSaveBeforeVoid);
        }

        /// <summary>
        /// Dates, the unapplied-payment flag and the vendor label come from main settings. The
        /// default bank and bill-credit accounts are stored account settings looked up for
        /// billableId, which defaults to null.
        /// </summary>
        public VendorBillPaymentSettings GetVendorBillPaymentSettings(Guid? billableId = default)
        {
            return new VendorBillPaymentSettings
            {
                AllowUnappliedVendorPayment = _settings.MainSettings.AllowUnappliedVendorPayment,
                OpeningDate = _settings.MainSettings.OpeningDate,
                ClosingDate = _settings.MainSettings.ClosingDate,
                VendorLabel = _settings.MainSettings.PaymentVendorLabel,
                DefaultAccountId = _requestManager.GetStoredAccountSetting(billableId, DefaultAccountSettings.BankAccountId),
                DefaultCreditAccountId = _requestManager.GetStoredAccountSetting(billableId, DefaultAccountSettings.BillCreditAccountId)
            };
        }

        /// <summary>
        /// An empty user returns false and writes nothing. Otherwise the rate, including a null
        /// rate, is written as a string to the user's "BillingRate" registry value, and true is
        /// returned without checking the write.
        /// </summary>
        public bool SetDefaultBillingRate(Guid userId, decimal? rate)
        {
            if (userId == Guid.Empty) return false;
            _requestManager.SetServerRegistryValueByUser(userId.ParseString(false), RegistryKeys.UserSettings, "BillingRate",
                rate.ParseString(true));

            return true;
        }

        /// <summary>
        /// Returns null for an empty user or when the stored registry value does not parse as a
        /// decimal, so an unset rate and an invalid rate look the same to callers.
        /// </summary>
        public decimal? GetDefaultBillingRate(Guid userId)
        {
            if (userId == Guid.Empty) return null;
            var result = MesaUtilsBase.ParseDecimal(_requestManager.GetServerRegistryValue(RegistryKeys.UserSettings,
                        RegistrySubkeys.BillingRate, userId.ToString()), out var isValid);
            if (!isValid) return null;
            return result;
        }
    }
}
