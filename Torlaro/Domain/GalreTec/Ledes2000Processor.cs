/*
 * Builds a LEDES XML e-bill from one invoice or from a batch of them. The constructor registers
 * each key this format knows, with its label, rules and, for computed values, a delegate.
 * GenerateEBill walks each invoice's line items and asks Element to turn an ordered key list into
 * one child per key, recording Required and MaxLength errors as it goes. For each invoice the
 * elements nest as firm, then client, then invoice, then matter, with fees and expenses inside the
 * matter. The delegates read the shared InvoiceData property, so GenerateEBill points it at the
 * current invoice before any Element call.
 */
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Domain.GalreTec
{
    /// <summary>
    /// Writes LEDES 2000 XML: firm, client, invoice and matter elements, then one fee element per
    /// Class 1 item and one expense element per Class 2 item. Keys are the element names.
    /// </summary>
    public class Ledes2000Processor : EbillProcessor
    {
        /// <summary>
        /// Written into the version attribute of the root element; a subclass constructor
        /// overwrites the "2000" set here.
        /// </summary>
        protected string LedesVersion { get; set; }

        /// <summary>
        /// Element reports each error with the entry's position in this list, so appending new keys
        /// keeps the indexes of earlier keys stable.
        /// </summary>
        protected List<EBillSettingsValueView> KeysAndDefaults { get; } = new List<EBillSettingsValueView>();

        /// <summary>
        /// Returns the live list, so keys that a subclass constructor appends after this
        /// constructor runs are also seen through AllKeys.
        /// </summary>
        protected override IEnumerable<EBillSettingsValueView> AllKeys { get { return KeysAndDefaults; } }

        /// <summary>
        /// Each list gives the child elements, in order, of one element kind. The lists are
        /// protected and mutable so a subclass can extend them, as the 2.0 processor does when it
        /// appends its addendum keys to InvoiceKeys.
        /// </summary>
        protected List<string> FirmKeys { get; } = new List<string> { "lf_tax_id", "lf_id", "lf_name" };
        protected List<string> ClientKeys { get; } = new List<string> { "cl_id", "cl_lf_id", "cl_name" };
        protected List<string> InvoiceKeys { get; } = new List<string> { "inv_id", "inv_date", "inv_desc", "inv_start_date", "inv_end_date", "bill_curr", "inv_total_net_due" };
        protected List<string> MatterKeys { get; } = new List<string> { "cl_matter_id", "lf_matter_id", "matter_name" };
        /// <summary>
        /// Fees and expenses share the date, units, rate, amount and description keys; only fees
        /// carry the timekeeper and task or activity codes, and only expenses carry expense_code.
        /// </summary>
        protected List<string> FeeKeys { get; } = new List<string> { "tk_id", "tk_level", "charge_date", "task_code", "activity_code", "units", "rate", "base_amount", "total_amount", "description" };
        protected List<string> ExpenseKeys { get; } = new List<string> { "charge_date", "expense_code", "units", "rate", "base_amount", "total_amount", "description" };

        public Ledes2000Processor(ICBRestRequestManager requestManager) : base(requestManager)
        {
            LedesVersion = "2000";

            // Entries built with a delegate compute their value. inv_date and inv_total_net_due
            // read InvoiceData, and the line item entries read the line item passed in; for
            // example, base_amount for Quantity 1.5 and Price 200 is 300.
            KeysAndDefaults.AddRange(new[]
            {
                new EBillSettingsValueView { Key = "lf_tax_id", FriendlyName = "Law Firm Tax ID", IsRequired = true, ToolTip = "The law firm's tax identifier" },
                new EBillSettingsValueView { Key = "lf_id", FriendlyName = "Law Firm ID", IsRequired = true, ToolTip = "The identifier the client uses for the law firm" },
                new EBillSettingsValueView { Key = "lf_name", FriendlyName = "Law Firm Name", IsRequired = true, ToolTip = "The name of the law firm" },
                new EBillSettingsValueView { Key = "cl_id", FriendlyName = "Client ID", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The client's own identifier" },
                new EBillSettingsValueView { Key = "cl_lf_id", FriendlyName = "Client Law Firm ID", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The law firm assigned client code" },
                new EBillSettingsValueView { Key = "cl_name", FriendlyName = "Client Name", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The name of the client" },
                new EBillSettingsValueView { Key = "inv_id", FriendlyName = "Invoice Number", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The law firm assigned invoice number" },
                new EBillSettingsValueView((a, b, c, d) => InvoiceData.IssueDate)
                {
                    Key = "inv_date", FriendlyName = "Invoice Date", IsRequired = true, DataType = "DateTime", ToolTip = "The invoice date"
                },
                new EBillSettingsValueView { Key = "inv_desc", FriendlyName = "Invoice Description", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "A summary of the work charged on this invoice" },
                new EBillSettingsValueView { Key = "inv_start_date", FriendlyName = "Billing Start Date", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, DataType = "DateTime", ToolTip = "The starting date for the billing period" },
                new EBillSettingsValueView { Key = "inv_end_date", FriendlyName = "Billing End Date", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, DataType = "DateTime", ToolTip = "The ending date for the billing period" },
                new EBillSettingsValueView { Key = "bill_curr", FriendlyName = "Billing Currency", IsRequired = true, ToolTip = "The ISO 4217 code of the invoice currency" },
                new EBillSettingsValueView((a, b, c, d) => InvoiceData.InvoiceTotal.ToString())
                {
                    Key = "inv_total_net_due", FriendlyName = "Invoice Total", IsRequired = true, DataType = "Decimal", ToolTip = "The total amount due on this invoice"
                },
                new EBillSettingsValueView { Key = "cl_matter_id", FriendlyName = "Client Matter ID", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The client assigned matter code" },
                new EBillSettingsValueView { Key = "lf_matter_id", FriendlyName = "Law Firm Matter ID", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The law firm assigned matter code" },
                new EBillSettingsValueView { Key = "matter_name", FriendlyName = "Matter Name", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The name of the matter" },
                new EBillSettingsValueView { Key = "tk_id", FriendlyName = "Timekeeper ID", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The identifier of the timekeeper" },
                new EBillSettingsValueView { Key = "tk_level", FriendlyName = "Timekeeper Classification", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The staff classification of the timekeeper" },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Date.ToString())
                {
                    Key = "charge_date", FriendlyName = "Line Item Date", IsRequired = true, DataType = "DateTime", ToolTip = "The date the fee or expense was incurred"
                },
                new EBillSettingsValueView { Key = "task_code", FriendlyName = "Task Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The task code (e.g. UTBMS) of a fee" },
                new EBillSettingsValueView { Key = "activity_code", FriendlyName = "Activity Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The activity code (e.g. UTBMS) of a fee" },
                new EBillSettingsValueView { Key = "expense_code", FriendlyName = "Expense Code", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The expense code (e.g. UTBMS) of an expense" },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Quantity.ToString())
                {
                    Key = "units", FriendlyName = "Line Item Hours/Quantity", IsRequired = true, DataType = "Decimal", ToolTip = "Hours of a fee or number of items of an expense"
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Price.ToString())
                {
                    Key = "rate", FriendlyName = "Line Item Unit Cost", DataType = "Decimal", ToolTip = "The hourly rate of a fee or the unit cost of an expense"
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => (lineItemModel.Quantity * lineItemModel.Price).ToString())
                {
                    Key = "base_amount", FriendlyName = "Line Item Base Amount", DataType = "Decimal", ToolTip = "Units times rate, before adjustments"
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Total.ToString())
                {
                    Key = "total_amount", FriendlyName = "Line Item Total", IsRequired = true, DataType = "Decimal", ToolTip = "The amount charged for this line item"
                },
                new EBillSettingsValueView((lineItemModel, a, b, c) => lineItemModel.Description)
                {
                    Key = "description", FriendlyName = "Line Item Description", ToolTip = "Free form description of this line item"
                }
            });
        }

        /// <summary>
        /// LEDES XML dates are eight digits with no separators; amounts keep two to four decimals.
        /// </summary>
        protected override string GetDefaultFormat(string dataType)
        {
            if (string.IsNullOrEmpty(dataType))
            {
                return string.Empty;
            }

            // Lowercasing lets "DateTime" and "Decimal", as the settings spell them, match the
            // cases below.
            switch (dataType.ToLower())
            {
                case "datetime":
                    // Four-digit year, then two-digit month and day, with no separators.
                    return "yyyyMMdd";

                case "decimal":
                    // At least two and at most four decimals, so 300 gives 300.00 and 0.12345
                    // gives 0.1235.
                    return "0.00##";

                default:
                    // Any other data type, plain text included, gets no format.
                    return string.Empty;
            }
        }

        protected override EBillResult GenerateEBill()
        {
            var validationResult = new EBillResult();
            var root = new XElement("ledesxmlebilling", new XAttribute("version", LedesVersion));

            var invoices = new List<InvoiceModel>();
            // A single invoice is used only if it has line items; otherwise the batch is used
            // without its empty invoices, because the loop below reads each invoice's first item.
            // With neither, the root stays empty.
            if (InvoiceData != null && !InvoiceData.LineItems.CollectionIsNullOrEmpty())
            {
                invoices.Add(InvoiceData);
            }
            else if (MultiInvoiceData != null)
            {
                invoices.AddRange(MultiInvoiceData.Where(i => !i.LineItems.CollectionIsNullOrEmpty()));
            }

            // rowIndex counts line items across the whole batch, while lineNumber restarts at 1
            // for each invoice. For invoices of 3 and 2 items, the second invoice's items get rows
            // 3 and 4 but ids 1 and 2.
            var rowIndex = 0;
            foreach (var invoice in invoices)
            {
                // The value delegates read InvoiceData, so it follows the invoice being written.
                InvoiceData = invoice;
                // Invoice, matter, client and firm values are resolved against the first line
                // item, and their errors are reported on row 0 whatever the invoice.
                var firstItem = invoice.LineItems[0];

                // Built before the loop so that fees and expenses can be appended to it in line
                // order.
                var matter = Element("matter", MatterKeys, firstItem, 0, ref validationResult);
                var lineNumber = 1;
                foreach (var lineItem in invoice.LineItems)
                {
                    // Only Class 2 items become expenses; every other class, not just 1, is
                    // written as a fee.
                    if (lineItem.Class == 2)
                    {
                        var expense = Element("expense", ExpenseKeys, lineItem, rowIndex, ref validationResult);
                        // AddFirst puts the id ahead of the keyed children, making it the
                        // element's first child.
                        expense.AddFirst(new XElement("expense_id", lineNumber));
                        matter.Add(expense);
                    }
                    else
                    {
                        var fee = Element("fee", FeeKeys, lineItem, rowIndex, ref validationResult);
                        fee.AddFirst(new XElement("fee_id", lineNumber));
                        matter.Add(fee);
                    }
                    lineNumber++;
                    rowIndex++;
                }

                // Wrapped from the inside out once the matter is complete; each invoice gets its
                // own firm and client elements, even when these repeat across the batch.
                var invoiceElement = Element("invoice", InvoiceKeys, firstItem, 0, ref validationResult);
                invoiceElement.Add(matter);
                var client = Element("client", ClientKeys, firstItem, 0, ref validationResult);
                client.Add(invoiceElement);
                var firm = Element("firm", FirmKeys, firstItem, 0, ref validationResult);
                firm.Add(client);
                root.Add(firm);
            }

            // Keeps one ValidationTypes entry for each error type that occurred, in the order of
            // ValidationTypes.
            var distinctErrorTypes = validationResult.Errors.Select(e => e.ErrorTypeId).Distinct();
            validationResult.DistinctErrors = EBillValidationType.ValidationTypes.Where(ve => distinctErrorTypes.Contains(ve.TypeId)).ToList();

            // With SkipValidation set, errors stay listed but do not mark the result invalid.
            if (validationResult.Errors.Any() && !SkipValidation)
            {
                validationResult.IsValid = false;
            }

            // Without SkipValidation, any error above leaves FileData unset, so the caller
            // receives the errors but no file.
            if (validationResult.IsValid || SkipValidation)
            {
                validationResult.FileData = new XDocument(new XDeclaration("1.0", "utf-8", null), root).ToString();
            }

            return validationResult;
        }

        /// <summary>
        /// One element holding a child per key, each value resolved and checked as the text format does.
        /// </summary>
        private XElement Element(string name, List<string> keys, LineItemModel lineItem, int rowIndex, ref EBillResult validationResult)
        {
            var element = new XElement(name);
            foreach (var key in keys)
            {
                EBillSettingsValueView setting;
                // A key missing from the settings values is skipped, so its element has no child
                // for it and no error is raised.
                if (!SettingsModel.SettingsValues.TryGetValue(key, out setting))
                {
                    continue;
                }

                // A setting with neither ObjectType keeps its configured text, or an empty string.
                var settingValue = setting.TextValue ?? "";
                switch (setting.ObjectType)
                {
                    case (int)EBillSettingsObject.Invoice:
                        settingValue = GetInvoiceValueBySettingKey(setting.Key);
                        break;

                    case (int)EBillSettingsObject.LineItem:
                        // A configured text value overrides the line item's field, so one fixed
                        // code can apply to every row.
                        settingValue = string.IsNullOrEmpty(setting.TextValue) ? lineItem.GetFieldValue(setting.FieldId) : setting.TextValue;
                        break;
                }

                // ProcessValue receives the 1-based row, so rowIndex 0 becomes row 1. A null
                // result becomes empty, so the checks and the XElement always get a string.
                var value = setting.ProcessValue(lineItem, rowIndex + 1, false, settingValue) ?? "";
                // This is -1 when the key is not one of this format's own entries.
                var keyIndex = KeysAndDefaults.FindIndex(k => k.Key == key);
                // An empty required value is reported only as Required. The length check runs only
                // on non-empty values whose setting has a positive MaxLength.
                if (setting.IsRequired && string.IsNullOrEmpty(value))
                {
                    validationResult.Errors.Add(EBillValidationError.Required(rowIndex, keyIndex, setting.DisplayedKey, InvoiceData.InvoiceId, InvoiceData.InvoiceName));
                }
                else if (!string.IsNullOrEmpty(value) && setting.MaxLength > 0 && value.Length > setting.MaxLength)
                {
                    validationResult.Errors.Add(EBillValidationError.MaxLength(rowIndex, keyIndex, setting.DisplayedKey, setting.MaxLength.Value, InvoiceData.InvoiceId, InvoiceData.InvoiceName));
                }

                // The child is written even when it failed a check, so the layout does not change;
                // the errors alone decide validity.
                element.Add(new XElement(key, value));
            }
            return element;
        }
    }
}
