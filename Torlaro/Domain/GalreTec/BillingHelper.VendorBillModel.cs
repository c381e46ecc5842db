/*
 * Assembles billing data for the views: a vendor bill with its header fields and line items, pages
 * of billed and unbilled vendor line items, history bill line items and summaries, trust
 * transactions and products, and it saves payment credits. Every value comes from _requestManager,
 * mostly through ObjectListRequest calls that name numeric item types and then read the first
 * returned object with the MesaUtilsBase parsers. Extra grid columns come from the grid settings
 * through GetAdditionalFields and are passed into the line item requests. The timing helpers add
 * elapsed time to the shared _totalTime field, which GetVendorBillModel reports and resets at the
 * end of each call. Line item lists are returned sorted by Date.
 */
namespace Domain.GalreTec
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MesaUtilities;
    using MesaUtilities.Extensions;
    using MesaUtilities.InvoiceModels;
    using MesaUtilities.VendorModels;
    public partial class BillingHelper : IBillingHelper
    {
        ///<summary>
        /// Get a detailed vendorbill model by ID
        /// </summary>
        /// <param name="vendorBillViewModel"></param>
        public VendorBillModel GetVendorBillModel(VendorBillViewModel vendorBillViewModel)
        {
            // Starting stamp for WritePerformance. Each call measures from the latest stamp and
            // then moves it forward, so each label reports only its own step.
            DateTime tsLastStamp = DateTime.Now;

            List<GridColumn> lineItemFields, lineItemExtraFields;
            // GetAdditionalFields splits the vendor grid's configured columns into two lists. Both
            // go to the details request as arrays, so the returned line items carry those extra
            // columns.
            GetAdditionalFields(_settings.VendorGridSettings, out lineItemFields, out lineItemExtraFields);

            // Line items and the other bill details come from this one call. The header fields
            // below are fetched separately, and only when a ParentId is given. The GroupPayments
            // flag from the invoice settings is passed through unchanged.
            VendorBillModel vModel = _requestManager.GetVendorBillModelDetails(vendorBillViewModel.ParentId, lineItemFields.ToArray(), lineItemExtraFields.ToArray(),
                _settings.MainSettings.InvoiceSettings.GroupPayments);
            vModel.VendorBillGridSettings = _settings.VendorGridSettings;

            List<LineItemModel> tempModels = new List<LineItemModel>();

            InvoicePrintSettings invSettings = _settings.MainSettings.VendorSettings;

            // With an empty ParentId the header request is skipped. BillNumber, IssueDate, the
            // vendor and tax fields keep whatever the details call returned, and AdditionalFields
            // is not set here.
            if (vendorBillViewModel.ParentId != Guid.Empty)
            {
                if (lineItemExtraFields.Count > 0) { lineItemFields.AddRange(lineItemExtraFields); }
                // These are the four fixed item types read below: bill number, issue date, vendor
                // (data and display value) and tax item. This list object becomes req.Fields, so
                // the AddRange call below extends it as well.
                List<int> fields = new List<int>()
                    {5601, 5602, 5655, 5697};
                var req = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>() {vendorBillViewModel.ParentId},
                    ObjectType = vendorBillViewModel.ParentType,
                    Fields = fields,
                    FieldIds = new List<string>(),
                };



                List<int> dynamicFields = new List<int>();
                if (!string.IsNullOrEmpty(invSettings.AdditionalFields))
                {
                    // AdditionalFields is a comma-separated list of numeric item types;
                    // "3201,3252" gives [3201, 3252]. Convert.ToInt32 throws a FormatException on
                    // any non-numeric entry, including the empty entry left by a trailing comma.
                    dynamicFields = invSettings.AdditionalFields.Split(',').Select(n => Convert.ToInt32(n)).ToList();
                    req.Fields.AddRange(dynamicFields);
                }

                string[] additionalFieldIds = null;
                if (!string.IsNullOrEmpty(invSettings.AdditionalFieldIds))
                {
                    // AdditionalFieldIds holds string field ids separated by semicolons, not
                    // commas. They go into req.FieldIds and are read back by string id below.
                    additionalFieldIds = invSettings.AdditionalFieldIds.Split(';');
                    req.FieldIds.AddRange(additionalFieldIds);
                }

                ObjectListResult result = _requestManager.ObjectListRequest(req);
                // This first measurement covers everything since the method began, including the
                // details request.
                WritePerformance("Getting Vendor Bill Fields", ref tsLastStamp);

                // Only the first returned object is used, because the request names the single
                // ParentId.
                if (result != null && !MesaUtilsBase.CollectionIsNullOrEmpty(result.Objects))
                {
                    BasicObject objInvoice = result.Objects[0];
                    vModel.BillNumber = MesaUtilsBase.ParseString(objInvoice.GetDataValue(5601));
                    // The parsed date is cut to its date part and formatted with the current
                    // culture's short date pattern, so the string depends on the thread culture.
                    vModel.IssueDate = MesaUtilsBase.ParseDate(objInvoice.GetDataValue(5602)).Date.ToShortDateString();
                    vModel.VendorId = MesaUtilsBase.ParseGuid(objInvoice.GetDataValue(5655));
                    // The same vendor field supplies the id from its data value and the name from
                    // its display value.
                    vModel.VendorName = objInvoice.GetDisplayValue(5655);
                    vModel.TaxItem = MesaUtilsBase.ParseGuid(objInvoice.GetDataValue(5697));

                    // Numeric additional fields are added first, in configured order, and then the
                    // string-id fields. AdditionalFields therefore follows both settings in order,
                    // with one entry per configured id, whatever GetField returns for it.
                    vModel.AdditionalFields = new List<BasicField>();
                    foreach (int fieldId in dynamicFields)
                    {
                        vModel.AdditionalFields.Add(objInvoice.GetField(fieldId));
                    }

                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(additionalFieldIds))
                    {
                        foreach (string fieldId in additionalFieldIds)
                        {
                            vModel.AdditionalFields.Add(objInvoice.GetField(fieldId));
                        }
                    }

                    WritePerformance("Filling VendorBill Model", ref tsLastStamp);
                }
            }

            // LineItemConfig maps each line item property to the item type number that holds it.
            // The linked object entry comes from the time sheet settings instead of a fixed
            // number. It is set on every call, whether or not a ParentId was given.
            vModel.LineItemConfig = new LineItemConfig()
            {
                Class = 2,
                Description = 1211,
                IsTaxable = 3203,
                IsFlatRate = 3257,
                Price = 3202,
                ActualPrice = 3270,
                ProductId = 3231,
                LocationId = 3298,
                Quantity = 3201,
                ActualQuantity = 3269,
                Date = 3252,
                Total = 3251,
                IsNonBillable = 3255,
                HideFromInvoice = 3256,
                LinkedObjectId = _settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType,
                AccountId = 3280,
                CategoryId = 3299,
                DocumentId = 3217,
                SendWithBill = 3218
            };

            // OrderBy is a stable sort, so items with equal dates keep the order the details call
            // returned them in.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(vModel.LineItems))
            {
                tempModels.AddRange(vModel.LineItems);
                vModel.LineItems = tempModels.OrderBy(x => x.Date).ToList();
            }

            // A null or empty list becomes a fresh empty list, so LineItems is never null on the
            // returned model.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(vModel.LineItems))
            {
                vModel.LineItems = new List<LineItemModel>();
            }

            // Reports the time summed over this request's WritePerformance calls and resets the
            // shared total. Without it the time would carry into the next request made on this
            // instance.
            ShowTotalPerformance();
            return vModel;
        }

        /// <summary>
        /// Gets the history bill line items for the filter, page by page, and sorts them.
        /// </summary>
        /// <param name="filter"></param>
        public List<LineItemModel> GetHistoryBillLineItems(BillHistoryEntryFilter filter)
        {
            // A null filter yields an empty list instead of an exception.
            if (filter != null)
            {
                // start and take are paging state handed by ref to Get_GetHistoryBillEntries,
                // which may change them on each pass.
                int start = 1;
                int take = 500;
                List<LineItemModel> results = new List<LineItemModel>();
                List<GridColumn> additionalFields, additionalExtraFields;
                // The extra columns come from the invoice grid settings, not from the vendor grid
                // settings used by the vendor bill methods.
                GetAdditionalFields(_settings.InvoiceGridSettings, out additionalFields, out additionalExtraFields);
                // The loop ends only once the request manager leaves start at or above take. Each
                // pass appends that call's entries, so results holds the pages joined in fetch
                // order until they are sorted.
                while (start < take)
                {
                    List<LineItemModel> entries = _requestManager.Get_GetHistoryBillEntries(filter, additionalFields.ToArray(), additionalExtraFields.ToArray(), ref start, ref take);
                    results.AddRange(entries);
                }

                results = SortLineItems(results);
                return results;
            }
            return new List<LineItemModel>();
        }

        /// <summary>
        /// Each flag on the filter turns on one summary on the model, independently, so all three
        /// can be set together. filterData must not be null, because its flags are read without a
        /// check. The model is passed by ref, but only its methods are called, so the caller's
        /// reference is not replaced.
        /// </summary>
        public void GetHistoryBillSummary(ref InvoiceModel model, BillHistoryEntryFilter filterData)
        {
            if (filterData.ShowTimeKeeperSummary)
            {
                model.setStaffSummary(false);
            }

            if (filterData.ShowExpenseSummary)
            {
                model.setExpenseSummary();
            }

            if (filterData.ShowPhaseSummary)
            {
                model.setPhaseTableSummary();
            }
        }
        
        /// <summary>
        /// Gets the line items of the vendor bill, filtered by date range, vendor and matter, sorted by date.
        /// </summary>
        public List<LineItemModel> GetVendorBillLineItems(Guid invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter, int start, int take, out int totalRows)
        {
            // totalRows is set before the early return so the out parameter is always assigned. An
            // empty invoiceId returns an empty list with a count of zero and never calls the
            // request manager.
            totalRows = 0;
            if (invoiceId == Guid.Empty) { return new List<LineItemModel>(); }

            List<GridColumn> additionalFields, additionalExtraFields;
            GetAdditionalFields(_settings.VendorGridSettings, out additionalFields, out additionalExtraFields);

            // The request manager pages by start and take and applies the date, vendor and matter
            // filters. The count reported with the page is passed back through totalRows.
            VendorBillModel bModel = _requestManager.GetVendorBillLineItems(invoiceId, startDate, endDate, filterVendor, filterMatter,
                additionalFields.ToArray(), additionalExtraFields.ToArray(), start, take);
            totalRows = bModel.TotalLineItemCount;

            // The Date sort covers only the returned page, not the rows across pages.
            return bModel.LineItems.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Unlike GetVendorBillLineItems, a null or empty invoiceId is passed straight to the
        /// request manager instead of returning early. Filters, paging and the count otherwise work
        /// the same way.
        /// </summary>
        public List<LineItemModel> GetUnbilledVendorLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterVendor, Guid? filterMatter,
            int start, int take, out int totalRows)
        {
            List<GridColumn> additionalFields, additionalExtraFields;
            GetAdditionalFields(_settings.VendorGridSettings, out additionalFields, out additionalExtraFields);

            totalRows = 0;
            VendorBillModel bModel = _requestManager.GetUnbilledVendorLineItems(invoiceId, startDate, endDate, filterVendor, filterMatter,
                additionalFields.ToArray(), additionalExtraFields.ToArray(), start, take);
            totalRows = bModel.TotalLineItemCount;
            // As with the billed variant, the Date sort covers only this page.
            return bModel.LineItems.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Loads one transaction of object type 35 by id into an AccountTransaction. If no object
        /// comes back, the transaction keeps its defaults apart from the trust account and trust
        /// check steps at the end.
        /// </summary>
        public AccountTransaction GetTrustTransaction(Guid transactionId)
        {
            AccountTransaction transaction = new AccountTransaction();
            bool boolParsed = false;

            var req = new ObjectListRequest()
            {
                ObjectIds = new List<Guid>() { transactionId },
                ObjectType = 35,
                Fields = new List<int>()
                {
                    3501,
                    3502,
                    3503,
                    3504,
                    3506,
                    3507,
                    3508,
                    3520,
                    3530,
                    3534,
                    3548,
                    3539,
                    3540,
                    3541,
                    3549,
                    3533,
                    3509,
                    3573,
                    3521,
                    3522,
                    3505,
                    4903,
                    3574
                }
            };

            ObjectListResult result = _requestManager.ObjectListRequest(req);
            if (result != null && !MesaUtilsBase.CollectionIsNullOrEmpty(result.Objects))
            {
                // Only the first object is read, matching the single id requested.
                BasicObject objTransaction = result.Objects[0];
                transaction.TransactionId = objTransaction.ObjectId;
                transaction.PostedDate = MesaUtilsBase.ParseDate(objTransaction.GetDataValue(3501));
                transaction.CreditAmount = MesaUtilsBase.ParseDecimal(objTransaction.GetDataValue(3502));
                transaction.DebitAmount = MesaUtilsBase.ParseDecimal(objTransaction.GetDataValue(3503));
                transaction.MethodType = MesaUtilsBase.ParseString(objTransaction.GetDataValue(3504));
                transaction.TransactionType = MesaUtilsBase.ParseString(objTransaction.GetDataValue(3506));
                transaction.Description = MesaUtilsBase.ParseString(objTransaction.GetDataValue(3507));
                transaction.PayTo = MesaUtilsBase.ParseString(objTransaction.GetDataValue(3508));
                transaction.MatterId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3520), ref boolParsed);
                transaction.MatterName = MesaUtilsBase.ParseString(objTransaction.GetDisplayValue(3520));
                transaction.InvoiceId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3530), ref boolParsed);
                transaction.InvoiceName = MesaUtilsBase.ParseString(objTransaction.GetDisplayValue(3530));
                transaction.ContactId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3534), ref boolParsed);
                transaction.ContactName = MesaUtilsBase.ParseString(objTransaction.GetDisplayValue(3534));
                transaction.TrustCheckGuid = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3509), ref boolParsed);
                transaction.PaymentId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3548), ref boolParsed);
                transaction.RelatedTransactionId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3540), ref boolParsed);
                transaction.RelatedTransactionName = MesaUtilsBase.ParseString(objTransaction.GetDisplayValue(3540));
                // Voided and TrustAccountId are read from display values, while most other fields
                // here use data values.
                transaction.Voided = MesaUtilsBase.ParseBoolean(objTransaction.GetDisplayValue(3541));
                transaction.ReversalOf = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(4903), ref boolParsed);
                // -1 is the value when parsing fails, and the trust account lookup below treats -1
                // as having no trust account.
                transaction.TrustAccountId = MesaUtilsBase.ParseInteger(objTransaction.GetDisplayValue(3549), -1);
                transaction.PostedInvoice = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3533), ref boolParsed);
                transaction.DepositId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3573));
                transaction.CategoryId = MesaUtilsBase.ParseGuid(objTransaction.GetDataValue(3574));
                // Fields 3521 and 3522 each hold an integer account id. 0, which is also the parse
                // default, means no account, so the name lookup runs only for a non-zero id.
                int accountId = 0;
                accountId = MesaUtilsBase.ParseInteger(objTransaction.GetDataValue(3521), 0);
                if (accountId != 0)
                {
                    transaction.BankAccountId = accountId;
                    transaction.BankAccountName = _requestManager.GetAccountName(accountId);
                }


                // The variable is reassigned before its check, so the bank account id cannot carry
                // over into the liability account.
                accountId = MesaUtilsBase.ParseInteger(objTransaction.GetDataValue(3522), 0);
                if (accountId != 0)
                {
                    transaction.LiabilityAccountId = accountId;
                    transaction.LiabilityAccountName = _requestManager.GetAccountName(accountId);
                }
            }


            // Defaults are set first, so the name stays empty and the flag false when there is no
            // trust account or the lookup returns nothing.
            transaction.TrustAccountName = string.Empty;
            transaction.IsRetainerTrustAccount = false;
            if (transaction.TrustAccountId != -1)
            {
                List<TrustAccount> trustAccounts = new List<TrustAccount>();
                // Only the first returned trust account supplies the name and the retainer flag.
                trustAccounts = _requestManager.GetTrustAccounts(Guid.Empty, transaction.TrustAccountId, true, null);

                if (!MesaUtilsBase.CollectionIsNullOrEmpty(trustAccounts))
                {
                    transaction.TrustAccountName = trustAccounts.ElementAt(0).Name;
                    transaction.IsRetainerTrustAccount = trustAccounts.ElementAt(0).IsRetainer;
                }
            }

            // The null check comes before the cast to Guid. The empty check avoids two lookups for
            // a transaction with no trust check. Both values come from object type 61 through
            // separate GetFieldValue calls.
            if (transaction.TrustCheckGuid != null)
            {
                if (transaction.TrustCheckGuid != Guid.Empty)
                {
                    transaction.TrustCheckName = MesaUtilsBase.ParseString(_requestManager.GetFieldValue((Guid)transaction.TrustCheckGuid, 61, 6103));
                    transaction.TrustCheckToBePrinted = MesaUtilsBase.ParseBoolean(_requestManager.GetFieldValue((Guid)transaction.TrustCheckGuid, 61, 6112));
                }
            }

            return transaction;
        }

        #region "Private functions"

        /// <summary>
        /// Adds the time since lastTimeStamp to the running total and moves the stamp to now, so
        /// consecutive calls time consecutive steps. DateTime.Now is read twice, so the short time
        /// spent in WritePerfMsg falls between steps and is not counted.
        /// </summary>
        private void WritePerformance(string label, ref System.DateTime lastTimeStamp)
        {
            System.TimeSpan span = System.DateTime.Now - lastTimeStamp;
            WritePerfMsg(label, span);
            lastTimeStamp = System.DateTime.Now;
            _totalTime += span; //aggregate the time taken for the different operations
        }

        private void WritePerfMsg(string label, System.TimeSpan span)
        {
            string spanString = GetSpanString(span);
            if (!string.IsNullOrEmpty(label))
            {
                string.Format("{0} - {1}", label, spanString);
            }
        }

        /// <summary>
        /// Reports the sum of all WritePerformance spans since the last reset and then sets
        /// _totalTime back to zero.
        /// </summary>
        private void ShowTotalPerformance()
        {
            string label = "Total Time Taken";
            WritePerfMsg(label, this._totalTime);
            _totalTime = new System.TimeSpan(); //reset for the next request
        }

        /// <summary>
        /// Builds the text from the Minutes, Seconds and Milliseconds components, each only when
        /// above zero. A span of 1 min 2.345 s gives "1 min 2 sec 345.0000 ms " with a trailing
        /// space (decimal separator per culture). A span under one millisecond gives an empty
        /// string. Hours and larger components are not printed.
        /// </summary>
        private string GetSpanString(System.TimeSpan span)
        {
            string formattedSpan = string.Empty;
            if (span.Minutes > 0)
            {
                formattedSpan += string.Format("{0:N0} min ", span.Minutes);
            }

            if (span.Seconds > 0)
            {
                formattedSpan += string.Format("{0:N0} sec ", span.Seconds);
            }

            if (span.Milliseconds > 0)
            {
                formattedSpan += string.Format("{0:N4} ms ", span.Milliseconds);
            }

            return formattedSpan;
        }

        /// <summary>
        /// Collects the line items of the given type linked to ObjectId that carry no invoice,
        /// optionally within a date range, and skips those with a running timer.
        /// </summary>
        private List<LineItemModel> GetUnInvoicedLineItemsLinkedToObject(int LineItemType, Guid ObjectId, DateTime? DateRange_Start = null, DateTime? DateRange_End = null)
        {
            List<LineItemModel> models = new List<LineItemModel>();

            // FilterItemList yields a results id and a row count. The request below reads that
            // result set from index 1 with a page size equal to the row count, so all filtered
            // rows arrive in one call.
            var filterResults = _requestManager.FilterItemList(LineItemType, ObjectId);

            ObjectListRequest objectListRequest = new ObjectListRequest()
            {
                ResultsId = filterResults.ResultsId,
                ObjectType = LineItemType,
                StartIndex = 1,
                PageSize = filterResults.RowCount,
                Fields = new List<int>()
                {
                    1211,
                    3203,
                    3257,
                    3202,
                    3231,
                    3298,
                    3201,
                    3230,
                    3252,
                    3253,
                    3255,
                    3265,
                    3266,
                    3256,
                    3269,
                    3251,
                    3274,
                    _settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType
                },
                PropertyFields = new List<ObjectField>()
                {
                    ObjectField.ObjectType
                }
            };

            ObjectListResult objectListResult = _requestManager.ObjectListRequest(objectListRequest);
            if (objectListResult != null && !MesaUtilsBase.CollectionIsNullOrEmpty(objectListResult.Objects))
            {
                LineItemModel newLineItem;
                bool isAdded = false;

                foreach (BasicObject billingEntryData in objectListResult.Objects)
                {
                    isAdded = false;
                    // GetLineItem is called without additional columns, so these items carry only
                    // the standard fields.
                    newLineItem = GetLineItem(billingEntryData, null);
                    if (newLineItem != null)
                    {
                        // Items with a non-empty InvoiceId are already invoiced and stay out,
                        // because isAdded is reset to false for each entry.
                        if (newLineItem.InvoiceId == Guid.Empty)
                        {
                            // The range applies only when the item has a date and both bounds are
                            // given. With either bound missing, or a MinValue date, the item is
                            // kept. Bounds are inclusive and compare full date-times, so with
                            // DateRange_End at midnight an entry at 10:00 on that same day is
                            // excluded.
                            if (newLineItem.Date != DateTime.MinValue && (DateRange_Start != null && DateRange_End != null))
                            {
                                if (newLineItem.Date >= DateRange_Start)
                                {
                                    if (newLineItem.Date <= DateRange_End)
                                    {
                                        isAdded = true;
                                    }
                                }
                            }
                            else
                            {
                                isAdded = true;
                            }

                            // An item with an active timer is dropped even if it passed the date
                            // check.
                            bool hasActiveTimer = newLineItem.HasActiveTimer();

                            if (isAdded && hasActiveTimer)
                            {
                                isAdded = false;
                            }
                        }
                    }

                    if (isAdded)
                    {
                        // Class comes from field 2, with -1 when it does not parse, and is set
                        // only on items that are kept.
                        newLineItem.Class = MesaUtilsBase.ParseInteger(billingEntryData.GetDataValue(2), -1);
                        models.Add(newLineItem);
                    }
                }
            }

            return models;
        }

        /// <summary>
        /// Returns null for null input. The linked object's item type comes from the
        /// EntryBillableLookup setting, and each other property is read with the parser that
        /// matches its type.
        /// </summary>
        private LineItemModel GetLineItem(BasicObject lineItemData, List<GridColumn> additionalFields)
        {
            LineItemModel model = null;
            if (lineItemData != null)
            {
                int entryBillableItemType = _settings.MainSettings.EntryBillableLookup;
                model = new LineItemModel()
                {
                    ID = lineItemData.ObjectId.ToString(),
                    LinkedObjectId = MesaUtilsBase.ParseGuid(lineItemData.GetDataValue(entryBillableItemType)),
                    LinkedObjectName = lineItemData.GetDisplayValue(entryBillableItemType),
                    Description = lineItemData.GetDisplayValue(1211), //it's already a string so we don't need to parse it
                    IsTaxable = MesaUtilsBase.ParseBoolean(lineItemData.GetDisplayValue(3203)),
                    IsFlatRate = MesaUtilsBase.ParseBoolean(lineItemData.GetDisplayValue(3257)),
                    Price = MesaUtilsBase.ParseDecimal(lineItemData.GetDisplayValue(3202)),
                    Quantity = MesaUtilsBase.ParseDecimal(lineItemData.GetDisplayValue(3201)),
                    InvoiceId = MesaUtilsBase.ParseGuid(lineItemData.GetDataValue(3230)),
                    User = MesaUtilsBase.ParseGuid(lineItemData.GetDataValue(3253)),
                    Username = lineItemData.GetDisplayValue(3253),
                    Date = MesaUtilsBase.ParseDate(lineItemData.GetDataValue(3252)),
                    IsNonBillable = MesaUtilsBase.ParseBoolean(lineItemData.GetDataValue(3255)),
                    StartTime = MesaUtilsBase.ParseDate(lineItemData.GetDataValue(3265)),
                    EndTime = MesaUtilsBase.ParseDate(lineItemData.GetDataValue(3266)),
                    HideFromInvoice = MesaUtilsBase.ParseBoolean(lineItemData.GetDataValue(3256)),
                    ActualQuantity = MesaUtilsBase.ParseDecimal(lineItemData.GetDataValue(3269)),
                    Total = MesaUtilsBase.ParseDecimal(lineItemData.GetDataValue(3251)),
                    ActualTotal = MesaUtilsBase.ParseDecimal(lineItemData.GetDataValue(3274))
                };

                // Product id and name are set only when field 3231 is present on the object;
                // otherwise they keep their defaults.
                BasicField productField = lineItemData.GetField(3231);
                if (productField != null)
                {
                    model.ProductId = MesaUtilsBase.ParseGuid(productField.DataValue);
                    model.ProductName = productField.DisplayValue;
                }

                // With no additional columns the model is returned and AdditionalFields is left
                // untouched.
                if (MesaUtilsBase.CollectionIsNullOrEmpty(additionalFields))
                {
                    return model;
                }

                model.AdditionalFields = new List<BasicField>();
                BasicField additionalField;
                // One BasicField is added per column, even for a column with neither a positive
                // ItemType nor a FieldId, so AdditionalFields lines up index for index with the
                // columns. A positive ItemType takes precedence when both are set.
                foreach (GridColumn column in additionalFields)
                {
                    additionalField = new BasicField();
                    if (column.ItemType > 0)
                    {
                        additionalField = new BasicField()
                        {
                            DataValue = lineItemData.GetDataValue(column.ItemType),
                            DisplayValue = lineItemData.GetDisplayValue(column.ItemType),
                            FieldId = column.ItemType.ToString(),
                        };
                    }
                    else if (!string.IsNullOrEmpty(column.FieldId))
                    {
                        additionalField = new BasicField()
                        {
                            DataValue = lineItemData.GetDataValue(column.FieldId),
                            DisplayValue = lineItemData.GetDisplayValue(column.FieldId),
                            FieldId = column.FieldId,
                        };
                    }

                    // Formatting runs only when both Format and DataType are set, and it rewrites
                    // only DisplayValue; DataValue stays raw.
                    if (column.Format != null && column.DataType != null)
                    {
                        additionalField.DisplayValue = model.GetFieldValue(additionalField.DisplayValue, column.DataType, column.Format);
                    }

                    model.AdditionalFields.Add(additionalField);
                }
            }

            return model;
        }
        #endregion

        #region "Products"

        /// <summary>
        /// The total count from the request manager is discarded, and the -1 defaults are passed
        /// through as given. Results are sorted by Name.
        /// </summary>
        public List<ProductModel> GetProducts(int productType = -1, int expenseType = -1, int category = -1)
        {
            int dummyTotal;
            List<ProductModel> models = _requestManager.GetBillingProducts(out dummyTotal, productType, expenseType, category, false, null).OrderBy(x => x.Name).ToList();
            return models;
        }



        ///<summary>
        /// Builds a product model from the product data
        /// </summary>
        /// <param name="productData"></param>
        private ProductModel GetProduct(BasicObject productData)
        {
            // Null data gives null. ProductType comes from field 2 with -1 as the parse default,
            // while Name and ObjectId come from the object itself rather than from a field.
            if (productData != null)
            {
                ProductModel model = new ProductModel()
                {
                    ProductType = MesaUtilsBase.ParseInteger(productData.GetDataValue(2), -1),
                    Description = productData.GetDisplayValue(1211),
                    IsTaxable = MesaUtilsBase.ParseBoolean(productData.GetDisplayValue(3103)),
                    Name = productData.Name,
                    ObjectId = productData.ObjectId,
                    Price = MesaUtilsBase.ParseDecimal(productData.GetDisplayValue(3102))
                };

                return model;
            }


            return null;
        }
        #endregion

        /// <summary>
        /// The request manager's error text reaches errorMsg through an out argument, so whatever
        /// the caller passed in is replaced. Both flags are passed through, defaulting to false.
        /// </summary>
        public Guid SavePaymentCredit(PaymentCredit pcObject, ref string errorMsg, bool unlockUnallocation = false, bool fromPaymentProcessor = false)
        {
            return this._requestManager.SavePaymentCredit(pcObject, unlockUnallocation, fromPaymentProcessor, out errorMsg);
        }
    }
}
