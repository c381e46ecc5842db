/*
 * Builds invoice view models for the billing screens and print output by combining data from the
 * request manager with the invoice print settings and server settings. GetInvoiceModel fetches a
 * stored invoice's details, reads its header fields from the parent object, and fills bill-to
 * data. RetrievePrebillPreview dresses up a previewed prebill the same way, but with fixed default
 * values for the additional fields. Both finish by sorting line items through SortLineItems, which
 * chains stable sorts driven by server settings. The remaining methods forward paged line-item,
 * basic-invoice and prebill-generation requests to the request manager, passing the additional
 * grid fields.
 */
using MesaUtilities;
using InvoiceField = Torlaro.InvoiceField;
using MesaUtilities.InvoiceModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {
        /// <summary>
        /// Builds the full model for the invoice whose object id is ParentId. When ParentId is
        /// empty but ParentParentId is set, it gathers the uninvoiced line items linked to that
        /// object instead. forPrint and getDocument are passed straight through to GetModelDetails.
        /// </summary>
        public InvoiceModel GetInvoiceModel(InvoiceViewModel invoiceViewModel, bool forPrint = false, bool getDocument = false)
        {
            // startTime is passed by ref to WritePerformance, so each timed stage can measure from
            // the end of the previous one.
            var startTime = DateTime.Now;
            List<GridColumn> invoiceAdditionalFields, lineItemAdditionalFields;
            // Splits the configured grid columns into invoice-level and line-item-level additional
            // fields, which GetModelDetails takes as arrays.
            GetAdditionalFields(_settings.InvoiceGridSettings, out invoiceAdditionalFields, out lineItemAdditionalFields);

            // GetModelDetails is called with ParentId even when it is Guid.Empty, so the returned
            // model is the base that every branch below fills in.
            InvoiceModel model = _requestManager.GetModelDetails(invoiceViewModel.ParentId, invoiceAdditionalFields.ToArray(), lineItemAdditionalFields.ToArray(), null, _settings.MainSettings.InvoiceSettings.GroupPayments, forPrint,getDocument, null);
            // The grid columns come from local settings and overwrite the columns in the returned
            // model. When no grid settings exist, the model keeps its own columns.
            if (_settings.InvoiceGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.InvoiceGridSettings.Columns;
            }

            var lineItems = new List<LineItemModel>();

            InvoicePrintSettings invoiceSettings = _settings.MainSettings.InvoiceSettings;

            // Field number of the lookup that holds the invoice's case. It is 0 when the server
            // setting is absent, and it is used both to request that field and to read it back.
            int caseLookup = _requestManager.GetServerSettingInt("InvoiceBillableLookup", 0);

            // Header fields are only read for an existing invoice object. The else-branch handles
            // a new invoice built from a linked object.
            if (invoiceViewModel.ParentId != Guid.Empty)
            {
                if (lineItemAdditionalFields.Count > 0)
                {
                    invoiceAdditionalFields.AddRange(lineItemAdditionalFields);
                }

                // The settings map each configured bill-to field to the string field id used for
                // the request. The same ids are used later to read the display values back out of
                // the result.
                var billToContactNameId = invoiceSettings.GetContactFieldId(invoiceSettings.BillToContactField_Name);
                var billToContactPhoneId = invoiceSettings.GetContactFieldId(invoiceSettings.BillToContactField_Phone);
                var billToContactEmailId = invoiceSettings.GetContactFieldId(invoiceSettings.BillToContactField_Email);
                var billToCompanyNameId = invoiceSettings.GetCompanyFieldId(invoiceSettings.BillToCompanyField_Name);
                var billToCompanyStreetAddressId = invoiceSettings.GetCompanyAddressFieldId(1027);
                var billToCompanyStreetAddressSuiteId = invoiceSettings.GetCompanyAddressFieldId(1028);
                var billToCompanyCityId = invoiceSettings.GetCompanyAddressFieldId(1030);
                var billToCompanyStateId = invoiceSettings.GetCompanyAddressFieldId(1031);
                var billToCompanyZipId = invoiceSettings.GetCompanyAddressFieldId(1032);

                // The tax item field is requested twice: as an int field in intFields and as its
                // string form in stringFields.
                var taxItemField = (int)InvoiceField.TaxItem;

                // Int field numbers to fetch from the invoice object. Each field read back later
                // in this method, by number, must appear in this list or in the additions below.
                var intFields = new List<int> { (int)InvoiceField.InvoiceNumber, (int)InvoiceField.IssueDate, caseLookup, invoiceSettings.BillToCompanyField, invoiceSettings.BillToContactField, (int)InvoiceField.StartDate, (int)InvoiceField.EndDate, (int)InvoiceField.EmailMessage, (int)Torlaro.InvoiceField.Provider_FirmName, (int)Torlaro.InvoiceField.Provider_EmailAddress, (int)Torlaro.InvoiceField.Provider_PhoneNumber, (int)Torlaro.InvoiceField.Provider_BillingEmail, (int)Torlaro.InvoiceField.IsFlatRate, taxItemField};

                // TermsField and DueDateField are optional. A value of 0 or less means the setting
                // is unused, and the same test guards reading them back at the matching checks
                // further down.
                if (invoiceSettings.TermsField > 0)
                {
                    intFields.Add(invoiceSettings.TermsField);
                }

                if (invoiceSettings.DueDateField > 0)
                {
                    intFields.Add(invoiceSettings.DueDateField);
                }

                // String field ids to fetch. These cover the bill-to contact and company values
                // that GetDisplayValue reads by id after the request.
                var stringFields = new List<string>
            {
                billToContactNameId,
                billToContactPhoneId,
                billToContactEmailId,
                billToCompanyNameId,
                billToCompanyStreetAddressId,
                billToCompanyStreetAddressSuiteId,
                billToCompanyCityId,
                billToCompanyStateId,
                billToCompanyZipId,
                taxItemField.ToString()
            };

                // The alternate case display field is only requested when it is configured. It is
                // later read back under the same condition.
                if (!string.IsNullOrEmpty(invoiceSettings.CaseAlternateDisplayFieldId))
                {
                    stringFields.Add(invoiceSettings.CaseAlternateDisplayFieldId);
                }

                // One request for the single invoice object, identified by ParentId and
                // ParentType. Fields and FieldIds take the two lists, so later AddRange calls on
                // them extend the request itself.
                ObjectListRequest objectRequest = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid> { invoiceViewModel.ParentId },
                    ObjectType = invoiceViewModel.ParentType,
                    Fields = intFields,
                    FieldIds = stringFields
                    
                };

                // if there are any additional fields, add them to the fields to retrieve
                List<int> additionalFields = new List<int>();
                // AdditionalFields is a comma-separated list of field numbers, for example "12,40"
                // gives 12 and 40. Convert.ToInt32 throws FormatException on any entry that is not
                // an integer, including one left empty by a trailing comma.
                if (!string.IsNullOrEmpty(invoiceSettings.AdditionalFields))
                {
                    // The parsed list is kept so the same numbers can be read back into
                    // model.AdditionalFields in the same order.
                    additionalFields = invoiceSettings.AdditionalFields.Split(',').Select(n => Convert.ToInt32(n)).ToList();
                    objectRequest.Fields.AddRange(additionalFields);
                }

                // AdditionalFieldIds is split on ';' rather than ','. The array stays null when
                // the setting is empty, and the null check before the read-back loop depends on
                // that.
                string[] additionalFieldIds = null;
                if (!string.IsNullOrEmpty(invoiceSettings.AdditionalFieldIds))
                {
                    additionalFieldIds = invoiceSettings.AdditionalFieldIds.Split(';');
                    objectRequest.FieldIds.AddRange(additionalFieldIds);
                }

                // A single round trip fetches all header, bill-to and additional fields for the
                // invoice.
                ObjectListResult result = _requestManager.ObjectListRequest(objectRequest);

                WritePerformance("Getting Invoice Fields", ref startTime);

                // Nothing below runs when the request yields no object. The model then keeps only
                // what GetModelDetails returned.
                if (result != null && !MesaUtilsBase.CollectionIsNullOrEmpty(result.Objects))
                {
                    // Only the first object is used, since the request names a single id.
                    var invoice = result.Objects[0];
                    model.InvoiceNumber = MesaUtilsBase.ParseString(invoice.GetDataValue((int)InvoiceField.InvoiceNumber));
                    model.InvoiceName = MesaUtilsBase.ParseString(invoice.Name);
                    // The issue date is stored as a short-date string formatted with the current
                    // culture ("d"). StartDate and EndDate below stay DateTime values.
                    model.IssueDate = (MesaUtilsBase.ParseDate(invoice.GetDataValue((int)InvoiceField.IssueDate))).ToString("d");
                    // The case id comes from the data value of the lookup field, and its name
                    // comes from the display value of the same field.
                    model.Case = MesaUtilsBase.ParseGuid(invoice.GetDataValue(caseLookup));
                    model.Casename = invoice.GetDisplayValue(caseLookup);
                    model.EmailMessage = MesaUtilsBase.ParseString(invoice.GetDisplayValue((int)InvoiceField.EmailMessage));
                    model.CustomerName = invoice.GetDisplayValue(billToContactNameId);
                    model.CompanyName = invoice.GetDisplayValue(billToCompanyNameId);
                    model.CustomerAddress1 = invoice.GetDisplayValue(billToCompanyStreetAddressId);
                    model.CustomerAddress2 = invoice.GetDisplayValue(billToCompanyStreetAddressSuiteId);
                    model.City = invoice.GetDisplayValue(billToCompanyCityId);
                    model.State = invoice.GetDisplayValue(billToCompanyStateId);
                    model.Zipcode = invoice.GetDisplayValue(billToCompanyZipId);
                    model.Phone = invoice.GetDisplayValue(billToContactPhoneId);
                    model.CustomerEmail = invoice.GetDisplayValue(billToContactEmailId);
                    model.StartDate = MesaUtilsBase.ParseDate(invoice.GetDataValue((int)InvoiceField.StartDate));
                    model.EndDate = MesaUtilsBase.ParseDate(invoice.GetDataValue((int)InvoiceField.EndDate));
                    model.TaxItem = MesaUtilsBase.ParseGuid(invoice.GetDataValue(taxItemField));
                    model.Company = MesaUtilsBase.ParseGuid(invoice.GetDataValue(invoiceSettings.BillToCompanyField));
                    model.BillToContact = MesaUtilsBase.ParseGuid(invoice.GetDataValue(invoiceSettings.BillToContactField));
                    // The flat-rate flag is parsed from the display value rather than the data
                    // value.
                    model.isFlatRate = MesaUtilsBase.ParseBoolean(invoice.GetDisplayValue((int)Torlaro.InvoiceField.IsFlatRate));
                    model.PostFlatRateFeeTotal = MesaUtilsBase.ParseDecimal(invoice.GetDisplayValue((int)InvoiceField.PostFlatRateFeeTotal));
                    model.UseFlatRateSummary = MesaUtilsBase.ParseBoolean(invoice.GetDisplayValue((int)InvoiceField.UseFlatRateSummary));
                    model.PostFlatRateSummary = invoice.GetDisplayValue((int)InvoiceField.PostFlatRateSummary);
                    // Bill-to settings for the case come first. Values read from the invoice only
                    // fill the parts that GetBillToFieldsSettings left empty, or the names when it
                    // defaulted to the matter client name.
                    model.BillToInfo = GetBillToFieldsSettings(model.Case, true);
                    // Names and address are filled as separate groups, so a bill-to with names set
                    // but no address still gets the invoice's address fields.
                    if (model.BillToInfo.NamesAreEmpty || model.BillToInfo.defaultedToMatterClientName)
                    {
                        model.BillToInfo.BillToContactName = model.CustomerName;
                        model.BillToInfo.BillToCompanyName = model.CompanyName;
                    }
                    if (model.BillToInfo.AddressIsEmpty)
                    {
                        model.BillToInfo.Address1 = model.CustomerAddress1;
                        model.BillToInfo.Address2 = model.CustomerAddress2;
                        model.BillToInfo.City = model.City;
                        model.BillToInfo.State = model.State;
                        model.BillToInfo.Zip = model.Zipcode;
                    }

                    // Terms are read only when configured, matching the guard that added
                    // TermsField to the request.
                    if (invoiceSettings.TermsField > 0)
                    {
                        model.Terms = MesaUtilsBase.ParseString(invoice.GetDataValue(invoiceSettings.TermsField));
                    }

                    if (invoiceSettings.DueDateField > 0)
                    {
                        // Formatted the same way as IssueDate: a culture-dependent short-date
                        // string.
                        model.DueDate = MesaUtilsBase.ParseDate(invoice.GetDataValue(invoiceSettings.DueDateField)).ToString("d");
                    }

                    // The raw data value is used here, not the display value.
                    if (!string.IsNullOrEmpty(invoiceSettings.CaseAlternateDisplayFieldId))
                    {
                        model.CaseAlternateDisplay = invoice.GetDataValue(invoiceSettings.CaseAlternateDisplayFieldId);
                    }

                    // Additional fields are rebuilt in a fixed order: the numbered fields first,
                    // in their settings order, then the string ids in their settings order.
                    model.AdditionalFields = new List<BasicField>();
                    foreach (int num in additionalFields)
                    {
                        model.AdditionalFields.Add(invoice.GetField(num));
                    }

                    // additionalFieldIds is null when the setting is empty, and the null-or-empty
                    // helper skips that case.
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(additionalFieldIds))
                    {
                        foreach (string fieldId in additionalFieldIds)
                        {
                            model.AdditionalFields.Add(invoice.GetField(fieldId));
                        }
                    }

                    // Times the span from the field request to here.
                    WritePerformance("Filling Invoice Model", ref startTime);

                }
            }
            else if (invoiceViewModel.ParentParentId != Guid.Empty)
            {
                // For a new invoice, the candidate line items are the uninvoiced ones linked to
                // the grandparent object, limited by the view model's line item type and date
                // range.
                Guid linkedObjectParentId = invoiceViewModel.ParentParentId;
                lineItems = GetUnInvoicedLineItemsLinkedToObject(invoiceViewModel.LineItemType, linkedObjectParentId, invoiceViewModel.LineItemDateRange_Start, invoiceViewModel.LineItemDateRange_End);

            }



            // Print options are copied from the invoice print settings on every path, including
            // when no invoice object was found.
            model.CaseLabel = invoiceSettings.CaseLabel;
            model.PrintPreviousBalance = invoiceSettings.PrintPreviousBalance;
            model.PrintTrustTransactions = invoiceSettings.PrintTrustTransactions;
            model.PrintRetainerTransactions = invoiceSettings.PrintRetainerTransactions;
            model.PrintCoverPage = invoiceSettings.PrintCoverPage;

            // Fixed field numbers tell the line item grid which field holds each column. Only
            // LinkedObjectId comes from settings: the billable object item type of the timesheet
            // settings.
            model.LineItemConfig = new LineItemConfig
            {
                Class = 2, //AddActivity,  
                Description = 1211, //LinkedObject
                IsTaxable = 3203, //AddTaxable,
                IsFlatRate = 3257,
                Price = 3202, //AddPrice,
                ProductId = 3231, //AddProduct
                LocationId = 3298, //AddLocation,
                Quantity = 3201, //AddQuantity,
                ActualQuantity = 3269,
                CreditQuantity = 3295,
                Date = 3252, //AddDate,
                User = 3253, //AddUser,
                Total = 3251, //AddTotal,
                IsNonBillable = 3255,
                HideFromInvoice = 3256,//AddHideFromInvoice,
                LinkedObjectId = (int)_settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType,
                CategoryId = 3299, //AddCategoryId,
                DocumentId = 3217, //AddDocumentId,
                SendWithBill = 3218, //AddSendWithBill
            };
            // When the model already carries line items, they are appended after any items
            // gathered for a new invoice, and the combined list is sorted before being set back.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(model.LineItems))
            {
                lineItems.AddRange(model.LineItems);
                model.SetLineItems(SortLineItems(lineItems));
            }

            // Guarantees a non-null, possibly empty line item list for callers.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.LineItems))
            {
                model.SetLineItems(new List<LineItemModel>());
            }
            // Reports the accumulated timing before returning.
            ShowTotalPerformance();
            return model;
        }

        /// <summary>
        /// Applies up to three configured sort keys, then InvoicePos, then Class. Because LINQ
        /// OrderBy is stable, the last sort applied dominates. The result is ordered by Class, then
        /// InvoicePos, then the first, second and third keys. For example, two items with equal
        /// Class and InvoicePos keep the order the first key gave them. The third key is applied
        /// first so that the first key ranks higher among ties.
        /// </summary>
        public List<LineItemModel> SortLineItems(List<LineItemModel> lineItems)
        {
            // Each setting holds a field number that is passed to GetAdditionalField, with a
            // matching Descend flag. An empty setting skips that key.
            string serversetting = _requestManager.GetServerSetting("BillEntrySortThird");
            if (serversetting != "")
            {
                int gridId = MesaUtilsBase.ParseInteger(serversetting);
                bool descending = _requestManager.GetServerSettingBool("ThirdDescend");
                if (descending)
                {
                    lineItems = OrderByDescendingLineItems(lineItems, gridId);
                }
                else
                {
                    lineItems = OrderByLineItems(lineItems, gridId);
                };
            }
            serversetting = _requestManager.GetServerSetting("BillEntrySortSecond");
            if (serversetting != "")
            {
                int gridId = MesaUtilsBase.ParseInteger(serversetting);
                bool descending = _requestManager.GetServerSettingBool("SecondDescend");
                if (descending)
                {
                    lineItems = OrderByDescendingLineItems(lineItems, gridId);
                }
                else
                {
                    lineItems = OrderByLineItems(lineItems, gridId);
                };
            }
            serversetting = _requestManager.GetServerSetting("BillEntrySortFirst");
            if (serversetting != "")
            {
                int gridId = MesaUtilsBase.ParseInteger(serversetting);
                bool descending = _requestManager.GetServerSettingBool("FirstDescend");
                if (descending)
                {
                    lineItems = OrderByDescendingLineItems(lineItems, gridId);
                }
                else
                {
                    lineItems = OrderByLineItems(lineItems, gridId);
                };
            }
            // These two sorts run last, so Class is the primary order and InvoicePos breaks ties
            // within a class.
            lineItems = lineItems.OrderBy(x => x.InvoicePos).ToList();
            lineItems = lineItems.OrderBy(x => x.Class).ToList();


            return lineItems;
        }

        /// <summary>
        /// Sorts ascending by the value of the given additional field, returning a new list. The
        /// argument list is not reordered.
        /// </summary>
        public List<LineItemModel> OrderByLineItems(List<LineItemModel> lineItems, int sortby)
        {
            lineItems = lineItems.OrderBy(x => x.GetAdditionalField(sortby)).ToList();
            return lineItems;
        }

        /// <summary>
        /// The descending counterpart of OrderByLineItems, also returning a new list.
        /// </summary>
        public List<LineItemModel> OrderByDescendingLineItems(List<LineItemModel> lineItems, int sortby)
        {
            lineItems = lineItems.OrderByDescending(x => x.GetAdditionalField(sortby)).ToList();
            return lineItems;
        }

        /// <summary>
        /// Returns one page of an existing invoice's line items, from start with up to take rows,
        /// filtered by dates, user and matter. totalRows receives the unpaged count reported by the
        /// request manager.
        /// </summary>
        public List<LineItemModel> GetInvoiceLineItems(Guid invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, int start, int take, out int totalRows)
        {
            // totalRows is set first so the early return for an empty invoice id reports 0.
            totalRows = 0;

            // An empty invoice id returns an empty list without calling the request manager.
            if (invoiceId == Guid.Empty)
            {
                return new List<LineItemModel>();
            }

            List<GridColumn> invoiceAdditionalFields, lineItemAdditionalFields;
            GetAdditionalFields(_settings.InvoiceGridSettings, out invoiceAdditionalFields, out lineItemAdditionalFields);
            InvoiceModel model = _requestManager.GetInvoiceLineItems(invoiceId, startDate, endDate, filterUser, filterMatter, invoiceAdditionalFields.ToArray(), lineItemAdditionalFields.ToArray(), start, take);

            totalRows = model.TotalLineItemCount;
            // The Date ordering applies only within the returned page, not across pages.
            return model.LineItems.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Same paging contract as GetInvoiceLineItems, but for unbilled items. invoiceId is
        /// nullable and is passed through without an emptiness check.
        /// </summary>
        public List<LineItemModel> GetUnbilledLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, int start, int take, out int totalRows)
        {
            List<GridColumn> invoiceAdditionalFields, lineItemAdditionalFields;

            GetAdditionalFields(_settings.InvoiceGridSettings, out invoiceAdditionalFields, out lineItemAdditionalFields);

            totalRows = 0;
            InvoiceModel result = _requestManager.GetUnbilledLineItems(invoiceId, startDate, endDate, filterUser, filterMatter, invoiceAdditionalFields.ToArray(), lineItemAdditionalFields.ToArray(), start, take);

            totalRows = result.TotalLineItemCount;
            return result.LineItems.OrderBy(x => x.Date).ToList();
        }

        /// <summary>
        /// Forwards directly to the request manager without settings or sorting.
        /// </summary>
        public InvoiceModel GetBasicInvoiceModel(Guid invoiceId)
        {
            return _requestManager.GetBasicInvoiceModel(invoiceId);
        }

        /// <summary>
        /// Starts a prebill preview for resultsId with the current additional grid fields, and
        /// returns the Guid produced by the request manager.
        /// </summary>
        public Guid GeneratePrebillPreview(Guid resultsId, BillingSettings settings)
        {
            List<GridColumn> invoiceAdditionalFields, lineItemAdditionalFields;
            GetAdditionalFields(_settings.InvoiceGridSettings, out invoiceAdditionalFields, out lineItemAdditionalFields);
            return _requestManager.GeneratePrebillPreview(resultsId, invoiceAdditionalFields, lineItemAdditionalFields, settings);
        }

        /// <summary>
        /// Loads a previewed prebill for resultsId and prepares it the way GetInvoiceModel prepares
        /// a stored invoice. Header values come from server settings, additional fields get type
        /// defaults instead of real values, and the preview is merged into the statement of
        /// account.
        /// </summary>
        public InvoiceModel RetrievePrebillPreview(Guid resultsId)
        {
            var model = _requestManager.RetrievePrebillPreview(resultsId);

            // Replaces any grid settings on the returned model with a fresh object built from the
            // Invoice_ server settings. The local grid columns are applied just below.
            model.InvoiceGridSettings = new InvoiceGridSettings
            {
                ShowZeroPayments = _requestManager.GetServerSettingBool("Invoice_ShowZeroPayments"),
                FooterMessage = _requestManager.GetServerSetting("Invoice_FooterMessage"),
                LogoImagePath = _requestManager.GetServerSetting("Invoice_LogoImagePath"),
                CompanyName = _requestManager.GetServerSetting("Invoice_CompanyName"),
                CompanyStreetAddress = _requestManager.GetServerSetting("Invoice_CompanyStreetAddress"),
                CompanySuite = _requestManager.GetServerSetting("Invoice_CompanySuite"),
                CompanyCityStateZip = _requestManager.GetServerSetting("Invoice_CompanyCityStateZip"),
                CompanyPhone = _requestManager.GetServerSetting("Invoice_CompanyPhone"),
                CompanyEmail = _requestManager.GetServerSetting("Invoice_CompanyEmail"),
                CompanyWebsite = _requestManager.GetServerSetting("Invoice_CompanyWebsite"),
                CompanyTaxId = _requestManager.GetServerSetting("Invoice_CompanyTaxId"),
                CompanyFax = _requestManager.GetServerSetting("Invoice_CompanyFax")
            };

            if (_settings.InvoiceGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.InvoiceGridSettings.Columns;
            }

            // Trust replenishment is shown when the server setting is on, or when any trust
            // account requires a replenishment above 0 without using the default.
            model.isTrustReplenishmentChecked = _requestManager.GetServerSettingBool("SpecifyTrustReplinishment");

            if (model.isTrustReplenishmentChecked == false)
            {
                // TrustAccounts must be non-null here, since Any is called on it directly.
                if (model.TrustAccounts.Any(x => x.TrustReplenishmentRequired > 0 && x.UseDefault == false))
                {
                    model.isTrustReplenishmentChecked = true;
                }
            }


            var lineItems = new List<LineItemModel>();

            InvoicePrintSettings invoiceSettings = _settings.MainSettings.InvoiceSettings;

            if (!string.IsNullOrEmpty(invoiceSettings.CaseAlternateDisplayFieldId))
            {
                // Only the first comma-separated entry is used, split on ':' into object type and
                // field number. For example, "5:30,7:8" gives object type 5 and field 30. An entry
                // without ':' makes the index [1] throw IndexOutOfRangeException.
                var objectTypeFieldTuple = invoiceSettings.CaseAlternateDisplayFieldId.Split(',')[0].Split(':');
                int objectType = MesaUtilsBase.ParseInteger(objectTypeFieldTuple[0]);
                int fieldId = MesaUtilsBase.ParseInteger(objectTypeFieldTuple[1]);
                // Reads that field from the model's case and stores it as a string.
                model.CaseAlternateDisplay = MesaUtilsBase.ParseString(_requestManager.GetFieldValue(model.Case, objectType, fieldId));
            }

            var additionalFields = new List<int>();
            if (!string.IsNullOrEmpty(invoiceSettings.AdditionalFields))
            {
                // Same comma-separated format as in GetInvoiceModel, with the same FormatException
                // on a non-integer entry. Here the numbers are only used to look up field
                // descriptions.
                additionalFields = invoiceSettings.AdditionalFields.Split(',').Select(n => Convert.ToInt32(n)).ToList();
            }

            string[] additionalFieldIds = null;
            if (!string.IsNullOrEmpty(invoiceSettings.AdditionalFieldIds))
            {
                additionalFieldIds = invoiceSettings.AdditionalFieldIds.Split(';');
            }

            // The preview has no stored invoice, so a fixed invoice number string is assigned.
            model.InvoiceNumber = "000000";
            // Bill-to fallback follows the same rules as in GetInvoiceModel, using the model's own
            // customer values.
            model.BillToInfo = GetBillToFieldsSettings(model.Case, true);
            if (model.BillToInfo.NamesAreEmpty || model.BillToInfo.defaultedToMatterClientName)
            {
                model.BillToInfo.BillToContactName = model.CustomerName;
                model.BillToInfo.BillToCompanyName = model.CompanyName;
            }
            if (model.BillToInfo.AddressIsEmpty)
            {
                model.BillToInfo.Address1 = model.CustomerAddress1;
                model.BillToInfo.Address2 = model.CustomerAddress2;
                model.BillToInfo.City = model.City;
                model.BillToInfo.State = model.State;
                model.BillToInfo.Zip = model.Zipcode;
            }

            model.AdditionalFields = new List<BasicField>();

            // Each numbered additional field is paired with ItemType.AddressExtension as its type
            // key, so its description can be looked up by type.
            var additionalFieldPairs = new CBKeyValuePairCollection(additionalFields.Select(n => new CBKeyValuePair(((int)ItemType.AddressExtension).ToString(), n.ToString())));

            // Get the field type description.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(additionalFieldIds) && !string.IsNullOrEmpty(invoiceSettings.CaseAlternateDisplayFieldId))
            {
                additionalFieldPairs.AddRange(new CBKeyValuePairCollection(additionalFieldIds.Select(id =>
                {
                    var objectTypeFieldTuple = invoiceSettings.CaseAlternateDisplayFieldId.Split(',')[0].Split(':');
                    int objectType = MesaUtilsBase.ParseInteger(objectTypeFieldTuple[0]);
                    int fieldId = MesaUtilsBase.ParseInteger(objectTypeFieldTuple[1]);
                    return new CBKeyValuePair(objectType.ToString(), fieldId.ToString());
                })));
            }

            // Descriptions supply the item type, field id, lookup type and data type for each
            // additional field entry.
            var additionalFieldDescriptions = _requestManager.GetFieldInformationByType(additionalFieldPairs);

            if (!MesaUtilsBase.CollectionIsNullOrEmpty(additionalFieldDescriptions))
            {
                foreach (var field in additionalFieldDescriptions)
                {
                    var dataField = new BasicField { ItemType = field.ItemType, FieldId = field.FieldID, LookupType = field.LookupType };

                    string defaultValue = "";

                    // Each field gets a default matching its data type, so the preview can show
                    // and format the field. DateTime gets a fixed date string, Decimal and Int32
                    // get "0", Boolean gets "False", and any other type gets an empty string.
                    switch (field.DataType)
                    {
                        case "DateTime":
                            defaultValue = "1/1/1234";
                            break;
                        case "Decimal":
                        case "Int32":
                            defaultValue = "0";
                            break;
                        case "Boolean":
                            defaultValue = false.ToString();
                            break;
                        default:
                            break;
                    }
                    // The data value and the display value get the same default.
                    dataField.DataValue = defaultValue;
                    dataField.DisplayValue = defaultValue;
                    model.AdditionalFields.Add(dataField);
                }
            }


            // Copies the same print options as GetInvoiceModel.
            model.CaseLabel = invoiceSettings.CaseLabel;
            model.PrintPreviousBalance = invoiceSettings.PrintPreviousBalance;
            model.PrintTrustTransactions = invoiceSettings.PrintTrustTransactions;
            model.PrintRetainerTransactions = invoiceSettings.PrintRetainerTransactions;
            model.PrintCoverPage = invoiceSettings.PrintCoverPage;

            // Same column mapping as in GetInvoiceModel, minus DocumentId and SendWithBill.
            model.LineItemConfig = new LineItemConfig
            {
                Class = 2, //AddActivity,  
                Description = 1211, //LinkedObject
                IsTaxable = 3203, //AddTaxable,
                IsFlatRate = 3257,
                Price = 3202, //AddPrice,
                ProductId = 3231, //AddProduct
                LocationId = 3298, //AddLocation,
                Quantity = 3201, //AddQuantity,
                ActualQuantity = 3269,
                CreditQuantity = 3295,
                Date = 3252, //AddDate,
                User = 3253, //AddUser,
                Total = 3251, //AddTotal,
                IsNonBillable = 3255,
                HideFromInvoice = 3256,//AddHideFromInvoice,
                LinkedObjectId = (int)_settings.MainSettings.TimeSheetSettings.BillingEntryBillableObjectItemType,
                CategoryId = 3299,
            };

            // Line items are only sorted when present. The check below then guarantees a non-null
            // list.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(model.LineItems))
            {
                lineItems.AddRange(model.LineItems);
                model.SetLineItems(SortLineItems(lineItems));
            }

            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.LineItems))
            {
                model.SetLineItems(new List<LineItemModel>());
            }

            // Passed by ref, so PrepareModelForViewing may replace the model instance. Everything
            // after this works on the result.
            PrepareModelForViewing(ref model);

            // For a preview that is not a statement, a row for this invoice is added to an
            // existing, non-empty statement of account. Payments are 0, so the balance equals the
            // invoice total.
            if (model.IsStatement == false && model.StatementOfAccount != null && !MesaUtilsBase.CollectionIsNullOrEmpty(model.StatementOfAccount.invoices))
            {
                model.StatementOfAccount.invoices.Add(new Invoice
                {
                    IssueDate = model.IssueDateAsDate,
                    InvoiceNumber = model.InvoiceNumber,
                    TotalAmount = model.InvoiceTotal,
                    PaymentsAmount = 0,
                    Balance = model.InvoiceTotal
                });
                // Sorts by issue date, newest first, and returns 0 for equal dates. For example,
                // dates 3 March, 1 May and 2 April order as 1 May, 2 April, 3 March.
                model.StatementOfAccount.invoices.Sort((i1, i2) =>
                {
                    if (i1.IssueDate > i2.IssueDate)
                    {
                        return -1;
                    }

                    return i1.IssueDate != i2.IssueDate ? 1 : 0;
                });

                // The statement's balance total grows by this invoice's total to match the added
                // row.
                model.StatementOfAccount.balanceTotal += model.InvoiceTotal;
            }

            // Empty summary collections are replaced with null, here and for expenses below, so an
            // empty list and a missing one look the same to consumers.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.PhaseTableSummaryLineItems))
            {
                model.PhaseTableSummaryLineItems = null;
            }

            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.ExpenseSummaryLineItems))
            {
                model.ExpenseSummaryLineItems = null;
            }

            return model;
        }
    }
}
