/*
 * Builds and sends billing writes and status checks through an injected request manager, which
 * performs every server read and save shown here. The constructor caches that manager, then loads
 * the server billing settings, copies grid settings from the optional CBInfo, and records the
 * first billable object type. Those cached values feed later calls, so the order of those steps
 * matters. SaveTimeExpenseToDb and SaveLineItem turn models into key/value field collections and
 * pass them to the manager's save methods. The Check methods read single invoice or consolidated
 * bill fields and reduce them to booleans, and the flat-rate convert and revert methods decide
 * whether to save by calling CheckFlatRateConversion.
 */
namespace Domain.GalreTec
{
    using Domain.GalreTec.BillingConfHelper;
    using System;
    using System.Linq;
    using System.Dynamic;
    using System.Globalization;
    using Models;
    using MesaUtilities;
    using MesaUtilities.InvoiceModels;
    using MesaUtilities.VendorModels;

    public partial class BillingHelper : IBillingHelper
    {
        #region Fields

        /// <summary>
        /// Set in the constructor and used by every method for all reads and saves.
        /// InitBillingHelper already calls it, so it must be assigned before that call.
        /// </summary>
        private readonly ICBRestRequestManager _requestManager;

        private TimeSpan _totalTime;

        /// <summary>
        /// Created in InitBillingHelper. Its MainSettings supplies HideRates and the optional line
        /// item field ids used by SaveTimeExpenseToDb, which can also change HideRates on it.
        /// </summary>
        private BillingHelperSettings _settings;

        /// <summary>
        /// Stays 0 when the server returns no billable object types. UpdateLinkedObject falls back
        /// to this value whenever no positive linked type is given.
        /// </summary>
        private int _billableObjectType;

        #endregion

        #region Properties

        public BillingHelperSettings Settings => _settings;

        public int BillableObjectType => _billableObjectType;

        #endregion

        #region Constructors

        /// <summary>
        /// The request manager must be stored before InitBillingHelper runs, because initialization
        /// reads server settings through it. A null cbSettings is accepted and leaves the grid
        /// settings unset.
        /// </summary>
        public BillingHelper(ICBRestRequestManager requestManager, CBInfo cbSettings)
        {
            // cache the request manager object
            _requestManager = requestManager;

            //Initialize the Vendor Environment
            InitBillingHelper(cbSettings);
        }

        #endregion

        /// <summary>
        /// Forwards straight to the request manager. The default empty Guids and the empty date
        /// string are passed through unchanged, so what "not given" means is left to the manager.
        /// </summary>
        public TimeExpenseAdditionalInfo GetBillingRateByUserAndObject(Guid userId, Guid productId = default(Guid), Guid objectId = default(Guid), string entryDate = "")
        {
            return _requestManager.GetTimeExpenseAddlInfo(userId, productId, objectId, entryDate);
        }

        /// <summary>
        /// Initialize the Vendor billing helper environment
        /// </summary>
        /// <param name="cbSettings"></param>
        private void InitBillingHelper(CBInfo cbSettings)
        {
            // MainSettings is fetched from the server on every construction. The grid settings
            // below are added onto this same object.
            _settings = new BillingHelperSettings
            {
                MainSettings = _requestManager.GetServerSettings<AllBillingSettings>()
            };

            // When cbSettings is present, its InvoiceSettings and VendorBillSettings are read
            // without further checks, so both must be set.
            if (cbSettings != null)
            {
                _settings.InvoiceGridSettings = cbSettings.InvoiceSettings.InvoiceGridSettings;
                _settings.TransactioHistoryGridSettings = cbSettings.InvoiceSettings.TransactionHistoryGridSettings;
                _settings.OpenItemsGridSettings = cbSettings.InvoiceSettings.OpenItemsGridSettings;
                _settings.StatementOfAccountGridSettings = cbSettings.InvoiceSettings.StatementOfAccountGridSettings;
                _settings.VendorGridSettings = cbSettings.VendorBillSettings.VendorBillGridSettings;
            }
            // Only the first returned entry's Key is used, parsed with 0 as the fallback. A null
            // or empty list leaves the field at 0 as well.
            var billableObjectTypes = _requestManager.GetBillableObject(false);
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(billableObjectTypes))
            {
                _billableObjectType = MesaUtilsBase.ParseInteger(billableObjectTypes[0].Key, 0);
            }
        }

        /// <summary>
        /// Maps a time or expense entry onto a field collection, saves it with SaveTimeExpense and
        /// returns the saved object's data. It first changes the passed entry itself: a flat rate
        /// forces the quantity to 1, and the vendor bill link decides whether the card and payee
        /// fields or the vendor fields are cleared. Some keys are added only under a condition,
        /// while others are always sent, even as an empty string.
        /// </summary>
        public virtual CBObjectData SaveTimeExpenseToDb(TimeExpense timeExpenseEntry)
        {
            // A flat-rate entry is stored with quantity 1, so a flat fee entered with quantity 3
            // is saved as quantity 1. The caller's object is changed too.
            if (timeExpenseEntry.IsFlatRate)
            {
                timeExpenseEntry.Quantity = 1.0M;
            }

            string vendorBillGuid = string.Empty;

            // An entry tied to a vendor bill has its card account and payee cleared. One without a
            // vendor bill has its vendor cleared and is forced to a non-vendor expense, which
            // makes the user branch below take the User id.
            if (timeExpenseEntry.VendorBillGuid != Guid.Empty)
            {
                timeExpenseEntry.CreditCardAccountId = 0;
                timeExpenseEntry.Payee = string.Empty;
                vendorBillGuid = timeExpenseEntry.VendorBillGuid.ToString();
            }
            else
            {
                timeExpenseEntry.VendorId = Guid.Empty;
                timeExpenseEntry.IsVendorExpense = false;
            }

            var fieldCollection = new CBKeyValuePairCollection
            {
                new CBKeyValuePair
                {
                    // Every key in this method comes from GetFieldId with the same first argument.
                    // The trailing comments name the field that each second argument selects.
                    Key = MesaUtilsBase.GetFieldId(32, 2), // EntryType
                    Value = timeExpenseEntry.TimeExpenseType.ToString()
                },
                new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3252), // EntryDate
                    Value = timeExpenseEntry.EntryDate.ToIsoString()
                },
            };

            // Exactly one of UserID and VendorID is filled, depending on IsVendorExpense. Both
            // keys are still sent, the other one as an empty string.
            string userId = string.Empty;
            string vendorId = string.Empty;
            if (!timeExpenseEntry.IsVendorExpense)
            {
                userId = timeExpenseEntry.User.ToString();
            }
            else
            {
                vendorId = timeExpenseEntry.VendorId.ToString();
            }
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3253), //UserID
                Value = userId
            });
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3276), //VendorID
                Value = vendorId
            });

            // Split billing entries never send an invoice id, even when one is set.
            if (timeExpenseEntry.Invoice != Guid.Empty && !timeExpenseEntry.IsSplitBillingEntry)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3230), // InvoiceID
                    Value = timeExpenseEntry.Invoice.ToString()
                });
            }

            // An AccountId of 0 means no account and leaves the key out.
            if (timeExpenseEntry.AccountId != 0)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3280), // AccountID
                    Value = timeExpenseEntry.AccountId.ToString()
                });
            }

            // The primary, secondary and location product keys are always sent. Each falls back to
            // an empty string when its selection is null or its id is Guid.Empty.
            var matter = string.Empty;
            if (timeExpenseEntry.SelectedProduct != null)
            {
                if (timeExpenseEntry.SelectedProduct.ObjectId != Guid.Empty)
                {
                    matter = timeExpenseEntry.SelectedProduct.ObjectId.ToString();
                }
            }
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3231), // ProductID_ContactID
                Value = matter
            });

            var secondaryMatter = string.Empty;
            if (timeExpenseEntry.SelectedSecondaryProduct != null)
            {
                if (timeExpenseEntry.SelectedSecondaryProduct.ObjectId != Guid.Empty)
                {
                    secondaryMatter = timeExpenseEntry.SelectedSecondaryProduct.ObjectId.ToString();
                }
            }
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3268), // SecondaryProductID_ContactID
                Value = secondaryMatter
            });

            var locationProduct = string.Empty;
            if (timeExpenseEntry.SelectedLocationProduct != null
                && timeExpenseEntry.SelectedLocationProduct.LocationId != Guid.Empty)
            {
                locationProduct = timeExpenseEntry.SelectedLocationProduct.LocationId.ToString();
            }
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3298), // LocationProductID
                Value = locationProduct
            });

            // Name is compared only to the empty string, so a null Name is copied through and sent
            // as null.
            var billingProduct = string.Empty;
            if (timeExpenseEntry.SelectedProduct != null
                && timeExpenseEntry.SelectedProduct.Name != "")
            {
                billingProduct = timeExpenseEntry.SelectedProduct.Name;
            }

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3204), // Product_Service
                Value = billingProduct
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 1211), //Description
                Value = timeExpenseEntry.Description
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3255), // NonBillable
                Value = timeExpenseEntry.NonBillable.ToString()
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3256),  // HideFromInvoice
                Value = timeExpenseEntry.HideFromInvoice.ToString()
            });

            //Attached Document Logic
            string DocumentGuid = string.Empty;
            // SendWithBill is sent as true only when the entry asks for it and a document with a
            // non-empty id is attached. In every other case False is sent.
            bool SendWithBill = false;
            if (timeExpenseEntry.Document != null && timeExpenseEntry.Document.GuidId != Guid.Empty)
            {
                DocumentGuid = timeExpenseEntry.Document.GuidId.ToString();
                if (timeExpenseEntry.SendWithBill)
                {
                    SendWithBill = timeExpenseEntry.SendWithBill;
                }
            }

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3217), // DocumentGUID
                Value = DocumentGuid
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3218), //SendWithBill
                Value = SendWithBill.ToString()
            });

            // A user with the CanManageBilling permission switches HideRates off on the cached
            // settings. The change stays on this instance, so it also affects later calls,
            // including calls for other users' entries.
            if (_requestManager.GetPerUserPermission("Billing", "CanManageBilling") && _settings.MainSettings.HideRates)
            {
                _settings.MainSettings.HideRates = false;
            }

            // Rate is left out only for time entries while HideRates is on, and non-time entries
            // always send it. The F8 format with the invariant culture gives eight decimals with a
            // dot, so 12.5 becomes 12.50000000.
            if (timeExpenseEntry.TimeExpenseType != (int)CBBillingEntryType.Time || !this._settings.MainSettings.HideRates)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3202), //Rate
                    Value = timeExpenseEntry.Rate.ToString("F8", CultureInfo.InvariantCulture)
                });
            }

            // Same condition as for Rate, checked after the HideRates override, so Rate and
            // ActualRate are always sent or left out together.
            if (timeExpenseEntry.TimeExpenseType != (int)CBBillingEntryType.Time || !this._settings.MainSettings.HideRates)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3270), //ActualRate
                    Value = timeExpenseEntry.ActualRate.ToString("F8", CultureInfo.InvariantCulture)
                });
            }

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3257), //FlatRate
                Value = timeExpenseEntry.IsFlatRate.ToString(CultureInfo.InvariantCulture)
            });

            // Quantity here already reflects the flat-rate override to 1 made at the start.
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3201), // Quantity
                Value = timeExpenseEntry.Quantity.ToString(CultureInfo.InvariantCulture)
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3295), // CreditQuantity
                Value = timeExpenseEntry.CreditQuantity.ToString(CultureInfo.InvariantCulture)
            });

            // For a new entry (empty ID), RawQuantity is taken from ActualQuantity when that
            // changed or when there is no raw quantity, and from RawQuantity otherwise. For an
            // existing entry it is sent only when ActualQuantity changed; otherwise the key is
            // absent.
            if (timeExpenseEntry.ID == System.Guid.Empty)
            {
                if (timeExpenseEntry.ActualQuantityChanged || timeExpenseEntry.RawQuantity == 0)
                {
                    // The #.##### format drops trailing zeros and the leading zero, so 1.25000
                    // becomes 1.25, 0.5 becomes .5, and 0 becomes an empty string.
                    fieldCollection.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(32, 3267), // RawQuantity
                        Value = timeExpenseEntry.ActualQuantity.ToString("#.#####", CultureInfo.InvariantCulture)
                    });
                }
                else if (timeExpenseEntry.RawQuantity != 0)
                {
                    fieldCollection.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(32, 3267), // RawQuantity
                        Value = timeExpenseEntry.RawQuantity.ToString("#.#####", CultureInfo.InvariantCulture)
                    });
                }
            }
            else if (timeExpenseEntry.ActualQuantityChanged)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, 3267), // RawQuantity
                    Value = timeExpenseEntry.ActualQuantity.ToString("#.#####", CultureInfo.InvariantCulture)
                });
            }

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3269), // ActualQuantity
                Value = timeExpenseEntry.ActualQuantity.ToString(CultureInfo.InvariantCulture)
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3258),  // Notes
                Value = timeExpenseEntry.Notes
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3203),  // Taxable
                Value = timeExpenseEntry.Taxable.ToString()
            });

            // A zero account id is sent as an empty string rather than 0. Vendor bill entries had
            // this cleared to 0 above, so they always send it empty.
            string creditCardAccountId = string.Empty;
            if (timeExpenseEntry.CreditCardAccountId != 0)
            {
                creditCardAccountId = timeExpenseEntry.CreditCardAccountId.ToString();
            }
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3281),  // CreditCardAccountID
                Value = creditCardAccountId
            });

            // Empty unless the entry has a vendor bill, as set at the top of the method.
            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3275),  // VendorBillGuid
                Value = vendorBillGuid
            });

            fieldCollection.Add(new CBKeyValuePair
            {
                Key = MesaUtilsBase.GetFieldId(32, 3282),  // Payee
                Value = timeExpenseEntry.Payee
            });

            // These three keys use field ids taken from the server settings. A configured value of
            // -1 or lower means the field is not set up, and the key is skipped.
            if (_settings.MainSettings.LineItemFields.StaffCategory > -1)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, _settings.MainSettings.LineItemFields.StaffCategory), // StaffCategory
                    Value = timeExpenseEntry.StaffCategory
                });
            }
            if (_settings.MainSettings.LineItemFields.Client > -1)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, _settings.MainSettings.LineItemFields.Client), // Client
                    Value = timeExpenseEntry.Client.ToString()
                });
            }
            if (_settings.MainSettings.LineItemFields.Company > -1)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, _settings.MainSettings.LineItemFields.Company), // Company
                    Value = timeExpenseEntry.Company.ToString()
                });
            }
            // Sent only when a billable event linked object is set.
            if (timeExpenseEntry.BillableEventLinkedObject != Guid.Empty)
            {
                fieldCollection.Add(new CBKeyValuePair
                {
                    Key = MesaUtilsBase.GetFieldId(32, (int)SystemFields.BilableEventObjectId),
                    Value = timeExpenseEntry.BillableEventLinkedObject.ToString()
                });
            }

            // cost entries paid by credit card or tied to a vendor bill get the default accounting category
            if (timeExpenseEntry.TimeExpenseType == (int)CBBillingEntryType.Cost)
            {
                // Needs both a card account or a vendor bill and the AccountingTrackCategories
                // server setting, whose default here is true. Only then is the category looked up
                // through GetObjectThenSystemSetting for the entry's linked object.
                if ((timeExpenseEntry.CreditCardAccountId != 0 || timeExpenseEntry.VendorBillGuid != Guid.Empty) && _requestManager.GetServerSettingBool("AccountingTrackCategories", true))
                {
                    string categoryId = _requestManager.GetObjectThenSystemSetting(timeExpenseEntry.LinkedObject, "DefaultClientMatter", "Category");
                    fieldCollection.Add(new CBKeyValuePair
                    {
                        Key = MesaUtilsBase.GetFieldId(32, (int)CBBillingEntryExtendedProperties.AccountCategory),
                        Value = categoryId.ToString()
                    });
                }
            }

            // The entry ID is passed separately from the fields. The boolean after the transaction
            // id is true only for time entries.
            return _requestManager.SaveTimeExpense(timeExpenseEntry.ID, fieldCollection, timeExpenseEntry.LinkedObject, timeExpenseEntry.StartTimer, timeExpenseEntry.RateType, timeExpenseEntry.SourceRateTableId, timeExpenseEntry.PlaidTransactionId, timeExpenseEntry.TimeExpenseType == (int)CBBillingEntryType.Time, timeExpenseEntry.HasTimekeeperChanged);
        }

        /// <summary>
        /// Convert an Invoice to Flat Rate
        /// </summary>
        /// <param name="invoiceId"></param>
        /// <param name="expenseTotal"></param>
        /// <param name="flatFee"></param>
        /// <param name="summaryChecked"></param>
        /// <param name="notes"></param>
        /// <returns>Empty for success, or a message if Invoice has payments</returns>
        public string ConvertInvoiceToFlatRate(Guid invoiceId, decimal expenseTotal, decimal flatFee, bool summaryChecked, string notes)
        {
            // check to see if the invoice is converted already and that it does not have payments against it
            bool converted;
            bool hasPayments;
            CheckFlatRateConversion(invoiceId, out converted, out hasPayments);

            // Any amount paid or credit applied above zero blocks the conversion. Otherwise the
            // four flat-rate invoice fields are written, and an empty string tells the caller it
            // succeeded.
            if (!hasPayments)
            {
                var fieldCollection = new CBKeyValuePairCollection();
                // FlatRateFees is formatted with the invariant culture, so a fee like 1500.5 is
                // sent with a dot whatever the current culture is.
                fieldCollection = new CBKeyValuePairCollection
                {
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRate), Value = "true"                                  },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateFeesCheck), Value = summaryChecked.ToString()      },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateFees), Value = flatFee.ToString(CultureInfo.InvariantCulture)  },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateNotes), Value = notes                               }
                };
                var objectInfo = new CBObjectInfo
                {
                    ObjectId = MesaUtilsBase.ParseString(invoiceId, false),
                    ObjectType = (int)CBObjectTypes.Invoice
                };
                // The save result is not inspected. Success is reported once the call returns
                // without throwing.
                _requestManager.SaveObject(objectInfo, fieldCollection, false, null, null, false, false, false);
                return "";
            }

            return "Invoice has payments and cannot be converted now. Please refresh the page.";
        }

        /// <summary>
        /// Revert an Invoice from Flat Rate
        /// </summary>
        /// <param name="invoiceId"></param>
        /// <returns>Empty for success, or a message if Invoice was already reverted</returns>
        public string RevertInvoiceFromFlatRateNew(Guid invoiceId)
        {
            // check to see if the invoice is converted already and that it does not have payments against it
            bool converted;
            bool hasPayments;
            CheckFlatRateConversion(invoiceId, out converted, out hasPayments);

            // Only the converted flag decides whether a revert happens; payments do not block it.
            // A revert sets FlatRate to false and blanks the other three flat-rate fields.
            if (converted)
            {
                var fieldCollection = new CBKeyValuePairCollection();
                fieldCollection = new CBKeyValuePairCollection
                {
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRate), Value = "false"   },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateFeesCheck), Value = string.Empty },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateFees), Value = string.Empty   },
                    new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(30, (int)CBInvoiceFields.FlatRateNotes), Value = string.Empty   }
                };
                var objectInfo = new CBObjectInfo
                {
                    ObjectId = MesaUtilsBase.ParseString(invoiceId, false),
                    ObjectType = (int)CBObjectTypes.Invoice
                };
                _requestManager.SaveObject(objectInfo, fieldCollection, false, null, null, false, false, false);
                return "";
            }

            return "Invoice was already reverted. Please refresh the page.";
        }

        // checks conversion status and whether there are payments against this invoice
        // invoice can't be converted or reverted for now if there are payments against it
        public void CheckFlatRateConversion(Guid invoiceID, out bool converted, out bool hasPayments)
        {
            object objTemp;

            // query flat rate field value
            objTemp = _requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)SystemFields.FlatRateConverted);
            // A missing or unparsable value falls back to false, so it counts as not converted.
            converted = MesaUtilsBase.ParseBoolean(objTemp, false);

            // check if there are any payments or credits
            hasPayments = CheckInvoiceHasPaymentOrCredits(invoiceID);
        }

        /// <summary>
        /// Adds AmountPaid and CreditApplied, each falling back to 0 when unparsable. For example,
        /// 0 paid and 25 credit gives 25 and returns true, while 10 and -10 offset to 0 and return
        /// false.
        /// </summary>
        public bool CheckInvoiceHasPaymentOrCredits(Guid invoiceID)
        {
            decimal amountPaid = MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.AmountPaid), 0);
            decimal creditApplied = MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.CreditApplied), 0);

            if ((amountPaid + creditApplied) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same as CheckInvoiceHasPaymentOrCredits but ignores credits, so an invoice with only
        /// credits applied returns false.
        /// </summary>
        public bool CheckInvoiceHasPayments(Guid invoiceID)
        {
            decimal amountPaid = MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.AmountPaid), 0);

            if (amountPaid > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // query unallocated payments of invoice
        // if any are refunded, or have an amount different from its balance, it means that they were partially applied,
        // so return true to prevent deletion of the invoice
        public bool CheckInvoiceHasAppliedOrRefund(Guid invoiceId)
        {
            // An empty list returns false. Any payment that is refunded, or whose Amount differs
            // from its Balance (for example, 100 with 40 left), makes the method return true.
            var unalloc = _requestManager.GetPaymentsUnallocated(invoiceId, null, null);
            if (unalloc.Any(x => x.IsRefunded || x.Amount != x.Balance))
            {
                return true;
            }

            return false;
        }

        // query unallocated payments of vendor bill
        // if any are refunded, or have an amount different from its balance, it means that they were partially applied,
        // so return true to prevent deletion of the vendor bill
        public bool CheckVendorBillHasAppliedOrRefund(Guid vendorBillId)
        {
            // Same rule as CheckInvoiceHasAppliedOrRefund, applied to the vendor bill's
            // unallocated payments.
            var unalloc = _requestManager.GetVendorBillPaymentsUnallocated(vendorBillId, null);
            if (unalloc.Any(x => x.IsRefunded || x.Amount != x.Balance))
            {
                return true;
            }

            return false;
        }

        // checks conversion status and whether the report has a nonzero fee total
        public void CheckFeeTotal(Guid invoiceID, out bool converted, out bool feeTotal)
        {
            object objTemp;

            // query flat rate field value
            objTemp = _requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)SystemFields.FlatRateConverted);
            // Missing or unparsable values count as not converted.
            converted = MesaUtilsBase.ParseBoolean(objTemp, false);

            // query fee total
            if (MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(invoiceID, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.FlatRateFeeTotal), 0) > 0)
            {
                feeTotal = true;
            }
            else
            {
                feeTotal = false;
            }
        }

        public bool CheckInvoicePosted(Guid invoiceId)
        {
            // Missing or unparsable values fall back to false, which reads as not posted.
            return MesaUtilsBase.ParseBoolean(_requestManager.GetFieldValue(invoiceId, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.Posted), false);
        }

        public bool CheckConsolidatedBillPosted(Guid billId)
        {
            return MesaUtilsBase.ParseBoolean(_requestManager.GetFieldValue(billId, (int)CBObjectTypes.ConsolidatedBill, (int)CBConsolidatedBillFields.Posted), false);
        }

        public bool CheckConsolidatedBillHasPaymentOrCredits(Guid billId)
        {
            // Same rule as the invoice check: the paid amount and the credits applied are added,
            // and only a sum above zero returns true.
            decimal amountPaid = MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(billId, (int)CBObjectTypes.ConsolidatedBill, (int)CBConsolidatedBillFields.AmountPaid), 0);
            decimal creditApplied = MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(billId, (int)CBObjectTypes.ConsolidatedBill, (int)CBConsolidatedBillFields.CreditApplied), 0);

            if ((amountPaid + creditApplied) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CheckConsolidatedBillHasBalance(Guid billId)
        {
            bool output = false;

            // The -1 fallback makes a missing or unparsable balance count as having a balance.
            // Only an exact 0 returns false, and a negative balance also returns true.
            if (MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(billId, (int)CBObjectTypes.ConsolidatedBill, (int)CBConsolidatedBillFields.BalanceDue), -1) != 0)
            {
                output = true;
            }

            return output;
        }

        public bool CheckInvoiceHasBalance(Guid invoiceId)
        {
            bool output = false;

            // Same rule as CheckConsolidatedBillHasBalance: only a parsed balance of exactly 0
            // returns false.
            if (MesaUtilsBase.ParseDecimal(_requestManager.GetFieldValue(invoiceId, (int)CBObjectTypes.Invoice, (int)CBInvoiceFields.BalanceDue), -1) != 0)
            {
                output = true;
            }

            return output;
        }

        public bool CheckPaidInFull(Guid entryGuid)
        {
            return _requestManager.GetPaidInFullStatus(entryGuid);
        }

        /// <summary>
        /// Validates the item, turns empty optional ids into null, then saves the item as an
        /// invoice line item object with invoiceId as its parent. After a real save, time items get
        /// their rate source updated and every saved item gets its linked object set. With
        /// onlyValidate set to true, those follow-up updates are skipped.
        /// </summary>
        public CBObjectData SaveLineItem(Guid? invoiceId, LineItemModel lineItem, Guid? pausedCalcResultId = null, Guid? vendorBillId = null, Guid? checkGuid = null, bool onlyValidate = false)
        {
            // Validation runs first, so an invalid item throws before anything is saved.
            ValidateLineItem(lineItem);

            // Turning Guid.Empty into null makes ParentId below an empty string. It also means
            // GetAllLineItemFields receives null instead of an empty Guid.
            if (invoiceId.HasValue && invoiceId == Guid.Empty) invoiceId = null;
            if (vendorBillId.HasValue && vendorBillId == Guid.Empty) vendorBillId = null;
            if (checkGuid.HasValue && checkGuid == Guid.Empty) checkGuid = null;

            var objectInfo = new CBObjectInfo
            {
                ObjectId = lineItem.ID,
                ObjectType = (int)CBObjectTypes.InvoiceLineItem,
                ParentId = invoiceId.ToString()
            };
            var id = MesaUtilsBase.ParseGuid(lineItem.ID);
            var fieldCollection = GetAllLineItemFields(invoiceId, vendorBillId, checkGuid, lineItem);
            var result = _requestManager.SaveObject(objectInfo, fieldCollection, pausedCalculationResultsId: pausedCalcResultId, onlyValidate: onlyValidate);
            if (!onlyValidate && result != null)
            {
                // The follow-up calls use the ID from the save result, not lineItem.ID.
                var timeExpenseID = MesaUtilsBase.ParseGuid(result.ID);
                if (lineItem.Class == (int)LineItemCategory.Time)
                {
                    _requestManager.UpdateTimeEntryRateSource(timeExpenseID, lineItem.RateType, lineItem.SourceRateTableId);
                }
                // Called without a linked type, so the cached billable object type is used.
                UpdateLinkedObject(timeExpenseID, lineItem.LinkedObjectId);
            }
            return result;
        }

        /// <summary>
        /// Requires exactly one of two shapes: an account, or a matter-and-product pair. With no
        /// account, both LinkedObjectId and ProductId must be valid, while an account forbids
        /// either one. IsGuidValid always gets true as its second argument here.
        /// </summary>
        public void ValidateLineItem(LineItemModel lineItem)
        {
            if (!lineItem.AccountId.HasValue)
            {
                if (!MesaUtilsBase.IsGuidValid(lineItem.LinkedObjectId, true) || !MesaUtilsBase.IsGuidValid(lineItem.ProductId, true))
                {
                    throw new Exception("All Line Items must have either an Account, or a combination of a Matter and a Product.");
                }
            }
            if (lineItem.AccountId.HasValue)
            {
                if (MesaUtilsBase.IsGuidValid(lineItem.LinkedObjectId, true) || MesaUtilsBase.IsGuidValid(lineItem.ProductId, true))
                {
                    throw new Exception("Line Items cannot have both an Account and a Matter or Product.");
                }
            }
            // When a product id is given, the product is fetched and must come back with a valid
            // ObjectId. Otherwise the item is rejected as having a product that no longer exists.
            if (MesaUtilsBase.IsGuidValid(lineItem.ProductId, true))
            {
                var product = _requestManager.GetBillingProduct(lineItem.ProductId);
                if (!MesaUtilsBase.IsGuidValid(product.ObjectId, true))
                {
                    throw new Exception("One or more Line Items have Products that do not exist anymore.");
                }
            }
        }

        public void UpdateLinkedObject(Guid objectId, Guid linkedObjectId, int linkedType = -1)
        {
            // Any linked type of 0 or below, including the default -1, is replaced by the billable
            // object type cached at construction.
            if (linkedType <= 0) linkedType = _billableObjectType;
            _requestManager.UpdateLinkedObject(objectId, linkedObjectId, linkedType);
        }
    }
}
