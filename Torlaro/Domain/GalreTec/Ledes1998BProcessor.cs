/*
 * Converts one or more invoices into LEDES 1998B text: pipe-separated fields, with each line
 * ending in "[]". The constructor registers an ordered list of column definitions, many with a
 * delegate that works out the value from a line item. GenerateEBill writes the version line and
 * the header, then calls GenerateLedesFromInvoice for each invoice that has line items. That
 * method picks flat-fee rows or ordinary rows, and may add discount and tax rows. Every row goes
 * through PrintLedesColumnsForLineItem, which resolves, validates and appends each column. The
 * current invoice lives in InvoiceData, which multi-invoice export reassigns before each call,
 * while the result and the output builder are passed along by ref.
 */
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Domain.GalreTec
{
    public class Ledes1998BProcessor : EbillProcessor
    {
        /// <summary>
        /// Kept alongside the base class copy so row generation can look up object settings, field
        /// values and system settings for the CLIENT_MATTER_ID fallback and the ZIP suffix.
        /// </summary>
        private ICBRestRequestManager _requestManager;

        /// <summary>
        /// Written as the first line of the file, followed by "[]".
        /// </summary>
        protected string LedesVersionId { get; set; }

        /// <summary>
        /// Either tax flag makes ordinary export append one tax row. When both are set, E123 wins
        /// for the expense code and the description.
        /// </summary>
        protected bool IsAddTaxLineE123 { get; set; }
        protected bool IsAddTaxLineE124 { get; set; }
        /// <summary>
        /// When set, the law firm postcode from the EBilling system settings is added to the
        /// LAW_FIRM_ID value with a hyphen between them.
        /// </summary>
        protected bool IsAddZip { get; set; }
        /// <summary>
        /// Turns on flat-fee mode, but only when the invoice really has a flat-rate fee line.
        /// Otherwise ordinary export runs.
        /// </summary>
        protected bool IsFlatFee { get; set; }


        /// <summary>
        /// Gives the base class this processor's column list as its full set of setting keys.
        /// </summary>
        protected override IEnumerable<EBillSettingsValueView> AllKeys { get { return KeysAndDefaults; } }

        /// <summary>
        /// Row columns are written in the order of this list. Because it is protected with a getter
        /// only, derived types can add entries to the instance but cannot replace it.
        /// </summary>
        protected List<EBillSettingsValueView> KeysAndDefaults { get; } = new List<EBillSettingsValueView>();


        /// <summary>
        /// The optional flags pick which extra rows and value changes the export makes. They are
        /// only stored here and take effect during generation.
        /// </summary>
        public Ledes1998BProcessor(ICBRestRequestManager requestManager, bool isAddTaxLineE123 = false, bool isAddTaxLineE124 = false, bool isAddZip = false, bool isFlatFee = false) : base(requestManager)
        {
            _requestManager = requestManager;

            LedesVersionId = "LEDES1998B";

            // Each delegate gets, in order, the line item, its row number, the discount-row flag
            // and the value resolved from settings. For example, LINE_ITEM_NUMBER 3 becomes "3"
            // through "F0". A line of Class 2 gets type "E" and any other class gets "F", while a
            // discount row gets "IF". Task and activity codes are kept only for Class 1 lines and
            // expense codes only for Class 2. Units and unit cost come out empty on discount rows,
            // and LINE_ITEM_TOTAL falls back to the line item's Total when the resolved value is
            // empty.
            KeysAndDefaults.AddRange(new[]
            {
                
                new EBillSettingsValueView((a, b, c, d) => InvoiceData.IssueDate)
                {
                    // INVOICE_DATE has no ObjectType, so its value comes from the delegate, which
                    // reads the current InvoiceData.IssueDate.
                    Key = "INVOICE_DATE", FriendlyName = "Invoice Date", IsRequired = true, DataType = "DateTime", ToolTip = "The invoice date"
                },
                new EBillSettingsValueView
                {
                    Key = "INVOICE_NUMBER", FriendlyName = "Invoice Number", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The alphanumeric, law firm assigned invoice number or code"
                },
                new EBillSettingsValueView
                {
                    Key = "CLIENT_ID", FriendlyName = "Client ID", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The law firm assigned client code"
                },
                new EBillSettingsValueView
                {
                    Key = "LAW_FIRM_MATTER_ID", FriendlyName = "Law Firm Matter ID", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The law firm assigned matter code"
                },
                new EBillSettingsValueView((lineItemModel, b, isDiscountLine, d) => InvoiceData.InvoiceTotal != 0 ? InvoiceData.InvoiceTotal.ToString() : d)
                {
                    Key = "INVOICE_TOTAL", FriendlyName = "Invoice Total", IsRequired = true, DataType = "Decimal", ToolTip = "The sum of all LINE_ITEM_TOTAL values in this invoice"
                },
                new EBillSettingsValueView
                {
                    Key = "BILLING_START_DATE", FriendlyName = "Billing Start Date", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, DataType = "DateTime", ToolTip = "The starting date for the billing period"
                },
                new EBillSettingsValueView
                {
                    Key = "BILLING_END_DATE", FriendlyName = "Billing End Date", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, DataType = "DateTime", ToolTip = "The ending date for the billing period"
                },
                new EBillSettingsValueView
                {
                    Key = "INVOICE_DESCRIPTION", FriendlyName = "Invoice Description", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "A descriptive summary of work performed which is charged on this invoice during the applicable billing period"
                },
                new EBillSettingsValueView((a, lineItemNumber, b, c) => lineItemNumber.ToString("F0"))
                {
                    Key = "LINE_ITEM_NUMBER", FriendlyName = "Line Item Number", IsRequired = true, ToolTip = "The sequence number of this line item. This number must be unique for each line item in an invoice."
                },
                new EBillSettingsValueView((lineItemModel, a, isDiscountLine, b) => !isDiscountLine ? (lineItemModel.Class == 2 ? "E" : "F") : "IF" )
                {
                    Key = "EXP/FEE/INV_ADJ_TYPE", FriendlyName = "Line Item Type", IsRequired = true, ToolTip = "An identifier indicating whether the line item is an expense ('E'), a fee ('F'), an invoice-level adjustment on fees ('IF'), or an invoice-level adjustment on expenses ('IE').  This is normally auto generated and we recommend you NOT customize a field for this to pull from."
                },
                new EBillSettingsValueView((lineItemModel, a, isDiscountLine, b) => isDiscountLine
                    ? ""
                    : lineItemModel.Quantity.ToString())
                {
                    Key = "LINE_ITEM_NUMBER_OF_UNITS", FriendlyName = "Line Item Hours/Quantity", IsRequired = true, DataType = "Decimal", ToolTip = "The number of units billed on this line item. For fee items, this is the number of hours being billed. For expense items, this is the number of items being expensed."
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Adjustment.ToString())
                {
                    Key = "LINE_ITEM_ADJUSTMENT_AMOUNT", FriendlyName = "Line Item Adjustment Amount", DataType = "Decimal", ToolTip = "The numerical value of any adjustment applied to this line item. A positive value indicates a premium, a negative value indicates a discount."
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => string.IsNullOrEmpty(c)
                    ? lineItemModel.Total.ToString()
                    : c)
                {
                    Key = "LINE_ITEM_TOTAL", FriendlyName = "Line Item Total", IsRequired = true, DataType = "Decimal", ToolTip = "The numerical value of this line item."
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Date.ToString())
                {
                    Key = "LINE_ITEM_DATE", FriendlyName = "Line Item Date", IsRequired = true, DataType = "DateTime", ToolTip = "The date the fees/expenses were incurred. Typically, this date is between the BILLING_START_DATE and the BILLING_END_DATE."
                },
                new EBillSettingsValueView((lineItemModel, a, b, baseValue) => lineItemModel.Class == 1 ? baseValue : "")
                {
                    Key = "LINE_ITEM_TASK_CODE", FriendlyName = "Line Item Task Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The task code (e.g., using the UTBMS code set) for this line item."
                },
                new EBillSettingsValueView((lineItemModel, a, b, baseValue) => lineItemModel.Class == 2 ? baseValue : "")
                {
                    Key = "LINE_ITEM_EXPENSE_CODE", FriendlyName = "Line Item Expense Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The expense code (e.g., using the UTBMS code set) for this expense line item."
                },
                new EBillSettingsValueView((lineItemModel, a, b, baseValue) => lineItemModel.Class == 1 ? baseValue : "")
                {
                    Key = "LINE_ITEM_ACTIVITY_CODE", FriendlyName = "Line Item Activity Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The activity code (e.g., using the UTBMS code set) for this fee line item."
                },
                new EBillSettingsValueView
                {
                    Key = "TIMEKEEPER_ID", FriendlyName = "Timekeeper ID", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "A unique identifier for the timekeeper for this line entry. Typically, the identifier used here is the primary key for a timekeeper used in a law firm’s financial system (e.g., an employee number, initials, or anything else so long as it uniquely identifies a particular timekeeper)."
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Description)
                {
                    Key = "LINE_ITEM_DESCRIPTION", FriendlyName = "Line Item Description", ToolTip = "Free form description of this line item."
                },
                new EBillSettingsValueView
                {
                    Key = "LAW_FIRM_ID", FriendlyName = "Law Firm ID", IsRequired = true, ToolTip = "An identifier uniquely identifying the sending law firm. The law firm's Federal Taxpayer ID must be used if the law firm has one."
                },
                new EBillSettingsValueView((lineItemModel, a, isDiscountLine, b) => isDiscountLine
                    ? ""
                    : lineItemModel.Price.ToString())
                {
                    Key = "LINE_ITEM_UNIT_COST", FriendlyName = "Line Item Unit Cost", DataType = "Decimal", ToolTip = "The standard (i.e., undiscounted) unit cost of the line item. For fees, this would be the hourly rate. For expenses, this would be the cost per unit."
                },
                new EBillSettingsValueView
                {
                    Key = "TIMEKEEPER_NAME", FriendlyName = "Timekeeper Name", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The name of a timekeeper. Names must be entered Last name first, then a comma, followed by First name."
                },
                new EBillSettingsValueView
                {
                    Key = "TIMEKEEPER_CLASSIFICATION", FriendlyName = "Timekeeper Classification", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The staff classification of a timekeeper. A full list of the codes to use can be found in the LEDES Revised Timekeeper Classifications Reference Document available on LEDES.org."
                },
                new EBillSettingsValueView
                {
                    Key = "CLIENT_MATTER_ID", FriendlyName = "Client Matter ID", ToolTip = "The client assigned matter code.", ObjectType = (int)EBillSettingsObject.Invoice
                }
            });

            // Set after the column list is built. Nothing reads these flags until generation
            // starts.
            IsAddTaxLineE123 = isAddTaxLineE123;
            IsAddTaxLineE124 = isAddTaxLineE124;
            IsAddZip = isAddZip;
            IsFlatFee = isFlatFee;
        }

        /// <summary>
        /// Maps a column data type, in any letter case, to a .NET format string. Unknown, null or
        /// empty types get an empty string.
        /// </summary>
        protected override string GetDefaultFormat(string dataType)
        {
            if (string.IsNullOrEmpty(dataType))
            {
                return string.Empty;
            }

            switch (dataType.ToLower())
            {
                // The date is written as a four-digit year, two-digit month and two-digit day,
                // with no separators.
                case "datetime":
                    return "yyyyMMdd";

                // Always two decimals and at most four: 12.5 gives "12.50" and 3.14159 gives
                // "3.1416".
                case "decimal":
                    return "0.00##";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the whole file in one StringBuilder and returns an EBillResult that holds the
        /// validation errors. FileData is filled only when the result is valid or validation is
        /// skipped.
        /// </summary>
        protected override EBillResult GenerateEBill()
        {
            // A missing law firm ID stops the export with an exception before anything is written,
            // instead of adding a validation error.
            if (string.IsNullOrEmpty(SettingsModel.SettingsValues["LAW_FIRM_ID"].TextValue))
            {
                throw new Exception("Your Law Firm ID has not been configured.  This is required when exporting to a LEDES 1998B standard file.");
            }
            var validationResult = new EBillResult();
            var output = new StringBuilder();
            output.AppendLine($"{LedesVersionId}[]");

            var counter = 0;

            // The header row lists each setting's DisplayedKey in SettingsValues order, separated
            // by pipes. Settings A, B and C give "A|B|C[]".
            foreach (var setting in SettingsModel.SettingsValues.Values)
            {
                if (counter > 0)
                {
                    output.Append("|");
                }
                output.Append(setting.DisplayedKey);
                counter++;
            }

            output.AppendLine("[]");

            // A single invoice with line items takes priority. The multi-invoice list is used only
            // when InvoiceData is null or has no line items.
            if (InvoiceData != null && !InvoiceData.LineItems.CollectionIsNullOrEmpty())
            {
                GenerateLedesFromInvoice(ref validationResult, ref output);
            }
            else if (MultiInvoiceData != null)
            {
                foreach (var invoice in MultiInvoiceData)
                {
                    if (!invoice.LineItems.CollectionIsNullOrEmpty())
                    {
                        // GenerateLedesFromInvoice and PrintLedesColumnsForLineItem read
                        // InvoiceData directly, so it must point at the invoice being written
                        // before each call. It is left on the last exported invoice afterwards.
                        InvoiceData = invoice;
                        GenerateLedesFromInvoice(ref validationResult, ref output);
                    }
                }
            }

            // Groups the errors by ErrorTypeId so the result can list each validation type once,
            // using the matching entries from EBillValidationType.ValidationTypes.
            var distinctErrorTypes = validationResult.Errors.Select(e => e.ErrorTypeId).Distinct();
            validationResult.DistinctErrors = EBillValidationType.ValidationTypes.Where(ve => distinctErrorTypes.Contains(ve.TypeId)).ToList();

            if (validationResult.IsValid || SkipValidation)
            {
                validationResult.FileData = output.ToString();
            }

            return validationResult;
        }

        /// <summary>
        /// Row numbers start again at 1 for each invoice, so in multi-invoice output
        /// LINE_ITEM_NUMBER is unique only within one invoice.
        /// </summary>
        private void GenerateLedesFromInvoice(ref EBillResult validationResult, ref StringBuilder output)
        {
            var rowIndex = 1;
            // Takes the first fee line (Class 1) marked as flat rate. Any other fee lines are left
            // out in flat-fee mode.
            var flatFee = InvoiceData.LineItems.FirstOrDefault(x => x.IsFlatRate && x.Class == 1);

            // Flat-fee rows are the flat fee followed by every expense line (Class 2), and no
            // discount or tax rows are added. If there is no flat-rate fee line, the else branch
            // exports normally even when IsFlatFee is set.
            if (IsFlatFee && flatFee != null)
            {
                var lineItems = new List<LineItemModel>();
                lineItems.Add(flatFee);
                lineItems.AddRange(InvoiceData.LineItems.Where(x => x.Class == 2).ToList());

                // The sum of the exported rows becomes INVOICE_TOTAL on every row. A flat fee of
                // 1000 plus expenses of 50 and 25 gives 1075.
                var total = lineItems.Sum(x => x.Total);

                foreach (var lineItem in lineItems)
                {
                    PrintLedesColumnsForLineItem(lineItem, rowIndex, ref validationResult, ref output, false, false, true, total);
                    rowIndex++;
                }
            }
            else
            {
                foreach (var lineItem in InvoiceData.LineItems)
                {
                    PrintLedesColumnsForLineItem(lineItem, rowIndex, ref validationResult, ref output);
                    rowIndex++;
                }

                // A positive invoice discount becomes a separate adjustment row at the end. For
                // DiscountTotal 200 the row has FlatRateAdjustment -200, and its date comes from
                // the BILLING_END_DATE invoice value.
                if (InvoiceData.DiscountTotal > 0)
                {
                    var billingEndDateRaw = GetInvoiceValueBySettingKey("BILLING_END_DATE");
                    var lineItem = new LineItemModel
                    {
                        FlatRateAdjustment = -1 * InvoiceData.DiscountTotal,
                        Description = "Discount",
                        Date = billingEndDateRaw.ParseDate()
                    };
                    // Total and VendorTotal are filled in before printing because the
                    // LINE_ITEM_TOTAL delegate falls back to Total.
                    lineItem.Total = lineItem.CalculateTotal();
                    lineItem.VendorTotal = lineItem.CalculateVendorTotal();

                    PrintLedesColumnsForLineItem(lineItem, rowIndex, ref validationResult, ref output, true);

                    rowIndex++;
                }

                if ((IsAddTaxLineE123 || IsAddTaxLineE124))
                {
                    // The tax row reuses the latest-dated line item, so any column the tax
                    // branches do not override, such as the date, comes from that item. No tax row
                    // is written when Tax is zero or the invoice has no line items.
                    var lineItem = InvoiceData.LineItems.OrderByDescending(x => x.Date).FirstOrDefault();

                    if (lineItem != null && InvoiceData.Tax != 0)
                    {
                        PrintLedesColumnsForLineItem(lineItem, rowIndex, ref validationResult, ref output, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row from KeysAndDefaults, in list order. Each column either gets a fixed
        /// value for tax, discount and flat-fee rows, or is resolved from settings, validated and
        /// recorded in an EBillExportRow.
        /// </summary>
        private void PrintLedesColumnsForLineItem(LineItemModel curLineItem, int lineItemNum, ref EBillResult validationResult, ref StringBuilder output, bool isDiscountLine = false, bool isAddTaxLine = false, bool isFlatFee = false, decimal flatFeeTotal = 0)
        {
            // Loads the extra fields that belong to this line item's invoice into InvoiceData
            // before any invoice-level values are looked up.
            if (AdditionalFieldsDict.ContainsKey(curLineItem.InvoiceId))
            {
                InvoiceData.AdditionalFields = AdditionalFieldsDict[curLineItem.InvoiceId];
            }

            // The set is created on every call, so the once-only rule for invoice fields applies
            // within this row.
            var alreadyValidatedFieldKeys = new HashSet<string>(); //only validate each field one time - invoice fields only
            // RowIndex is zero-based, so row number 1 has RowIndex 0. Errors and export columns
            // report this index.
            var exportRow = new EBillExportRow() { RowIndex = lineItemNum - 1 };
            for (int keyIndex = 0; keyIndex < this.KeysAndDefaults.Count; keyIndex++)
            {
                var curKey = this.KeysAndDefaults[keyIndex].Key;
                var curSetting = this.SettingsModel.SettingsValues[curKey];
                // None of the override branches covers INVOICE_DATE, the column at index 0, so
                // each of them can put a pipe before its value every time.
                if (isAddTaxLine && curKey == "EXP/FEE/INV_ADJ_TYPE")
                {
                    output.Append("|");
                    output.Append("E");
                }
                else if ((isAddTaxLine || isDiscountLine) && curKey == "LINE_ITEM_NUMBER_OF_UNITS")
                {
                    output.Append("|");
                    output.Append(1);
                }
                else if (isAddTaxLine && curKey == "LINE_ITEM_EXPENSE_CODE")
                {
                    output.Append("|");
                    output.Append(IsAddTaxLineE123 ? "E123" : "E124");
                }
                else if (isAddTaxLine && curKey == "LINE_ITEM_DESCRIPTION")
                {
                    output.Append("|");
                    // With the E123 flag the text is "Sales Tax on Fees". Otherwise, meaning E124
                    // alone, it is "Total Sales Tax".
                    output.Append(!IsAddTaxLineE123 ? "Total Sales Tax" : "Sales Tax on Fees");
                }
                else if (isAddTaxLine && curKey == "LINE_ITEM_TOTAL" ||
                         isAddTaxLine && curKey == "LINE_ITEM_UNIT_COST") //if Total Tax Value
                {
                    // The invoice tax amount is written to both the total and the unit cost, which
                    // fits the single unit written for tax rows.
                    output.Append("|");
                    output.Append(InvoiceData.Tax);
                }
                else if (isAddTaxLine && curKey == "LINE_ITEM_TASK_CODE" ||
                         isAddTaxLine && curKey == "LINE_ITEM_ACTIVITY_CODE" ||
                         isAddTaxLine && curKey == "TIMEKEEPER_ID" ||
                         isAddTaxLine && curKey == "TIMEKEEPER_NAME" ||
                         isAddTaxLine && curKey == "TIMEKEEPER_CLASSIFICATION") //Ignore some tax columns
                {
                    output.Append("|");
                }
                else if (isAddTaxLine && curKey == "LINE_ITEM_ADJUSTMENT_AMOUNT")
                {
                    output.Append("|");
                    output.Append("0.00");
                }
                else if (isFlatFee && curKey == "INVOICE_TOTAL")
                {
                    output.Append("|");
                    // Override values like this one are appended directly. They skip validation
                    // and are not added to exportRow.
                    output.Append(flatFeeTotal);
                }
                else
                {
                    string curValue = string.Empty;
                    bool isAdditionalFieldFound = false;

                    // These keys are resolved from client data values only when matter data value
                    // 1114 parses as true. They take effect only for keys that are present in
                    // KeysAndDefaults.
                    if (MatterData != null && MatterData.GetDataValue(1114).ParseBoolean())
                    {
                        if (curKey == "PO_NUMBER")
                        {
                            curValue = curSetting.FormatValue(ClientData.GetDataValue(3647).ParseString());
                            isAdditionalFieldFound = true;
                        }
                        if (curKey == "CLIENT_TAX_ID")
                        {
                            curValue = curSetting.FormatValue(ClientData.GetDataValue(3648).ParseString());
                            isAdditionalFieldFound = true;
                        }
                        if (curKey == "ACCOUNT_TYPE")
                        {
                            curValue = curSetting.FormatValue(ClientData.GetDataValue(3649).ParseString());
                            isAdditionalFieldFound = true;
                        }
                        if (curKey == "INVOICE_CURRENCY")
                        {
                            curValue = curSetting.FormatValue(ClientData.GetDataValue(3650).ParseString());
                            isAdditionalFieldFound = true;
                        }
                        if (curKey == "INVOICE_TAX_CURRENCY")
                        {
                            curValue = curSetting.FormatValue(ClientData.GetDataValue(3651).ParseString());
                            isAdditionalFieldFound = true;
                        }
                    }

                    // Resolution order: the setting's TextValue, then the invoice value for
                    // invoice-level settings, or for line-item settings the line item field
                    // selected by FieldId when TextValue is empty. ProcessValue then gets that
                    // value together with the line item, row number and discount flag.
                    if (!isAdditionalFieldFound)
                    {
                        var settingValue = curSetting.TextValue ?? "";
                        switch (curSetting.ObjectType)
                        {
                            case (int)EBillSettingsObject.Invoice:
                                settingValue = GetInvoiceValueBySettingKey(curSetting.Key);
                                break;

                            case (int)EBillSettingsObject.LineItem:
                                settingValue = string.IsNullOrEmpty(curSetting.TextValue) ? curLineItem.GetFieldValue(curSetting.FieldId) : curSetting.TextValue;
                                break;
                        }

                        curValue = curSetting.ProcessValue(curLineItem, lineItemNum, isDiscountLine, settingValue);
                    }

                    // An empty CLIENT_MATTER_ID is filled from company field 3657. This needs a
                    // valid company GUID and the line item's linked object to have
                    // UseClientSettingsToExtendedFields turned on in EBillingSettings.
                    if (curKey == "CLIENT_MATTER_ID" && string.IsNullOrEmpty(curValue) && InvoiceData.Company.IsGuidValid(true) && _requestManager.GetObjectSetting(curLineItem.LinkedObjectId, "EBillingSettings", "UseClientSettingsToExtendedFields").ParseBoolean())
                    {
                        curValue = _requestManager.GetFieldValue(InvoiceData.Company, 3, 3657).ParseString();
                    }

                    EBillValidationError curError = null;
                    // The required check and the length check cannot both match, because one needs
                    // an empty value and the other a non-empty one. At most one error is found per
                    // column.
                    if (curSetting.IsRequired && string.IsNullOrEmpty(curValue))
                    {
                        curError = EBillValidationError.Required(exportRow.RowIndex, keyIndex, curSetting.DisplayedKey, InvoiceData.InvoiceId, InvoiceData.InvoiceName);
                    }

                    if (!string.IsNullOrEmpty(curValue) && curSetting.MaxLength > 0 && curValue.Length > curSetting.MaxLength)
                    {
                        curError = EBillValidationError.MaxLength(exportRow.RowIndex, keyIndex, curSetting.DisplayedKey, curSetting.MaxLength.Value, InvoiceData.InvoiceId, InvoiceData.InvoiceName);
                    }

                    // Only invoice-level keys are put in the set, so a line-item field can report
                    // an error on every row where it fails.
                    if (curError != null && !alreadyValidatedFieldKeys.Contains(curKey))
                    {
                        validationResult.Errors.Add(curError);
                        if ((int)EBillSettingsObject.Invoice == curSetting.ObjectType)
                        {
                            alreadyValidatedFieldKeys.Add(curKey);
                        }
                    }
                    // The export column keeps the value before the ZIP suffix is added, and
                    // validation also checked that shorter value.
                    exportRow.Columns.Add(new EBillExportColumn() { RowIndex = exportRow.RowIndex, ColumnIndex = keyIndex, ColumnValue = curValue ?? "" });
                    if (keyIndex > 0)
                    {
                        output.Append("|");
                    }
                    if (IsAddZip && curKey == "LAW_FIRM_ID")
                    {
                        // Reads EBilling_LawFirmPostCode from the EBilling system settings each
                        // time a LAW_FIRM_ID column is written. If the setting is absent, the
                        // value stays as it is.
                        var lawFirmZip = _requestManager.GetSystemSettingsForNonDefinedGroupLedes("EBilling").Settings.FirstOrDefault(s => s.SettingKey == "EBilling_LawFirmPostCode")?.Value.ToString() ?? string.Empty;
                        if (!string.IsNullOrEmpty(lawFirmZip))
                        {
                            curValue = curValue + "-" + lawFirmZip;
                        }
                    }
                    output.Append(curValue);
                }
            }
            output.AppendLine("[]");
            // Sets IsValid to false when the result holds errors from this row or any earlier row
            // and validation is not skipped.
            if (validationResult.Errors.Any() && !SkipValidation)
            {
                validationResult.IsValid = false;
            }
        }
    }
}
