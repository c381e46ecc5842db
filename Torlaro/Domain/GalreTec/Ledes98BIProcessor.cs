/*
 * Extends the LEDES 1998B text format into LEDES98BI V2 by replacing the version id and appending
 * the settings of the international columns to the inherited KeysAndDefaults. It adds no logic of
 * its own. The entries supply each new key's label, required flag, object type and data type, and
 * the invoice total entries also supply a delegate that reads the shared InvoiceData.
 */
using MesaUtilities;
using System.Collections.Generic;

namespace Domain.GalreTec
{
    /// <summary>
    /// Writes LEDES98BI V2 text: the LEDES 1998B columns followed by the international columns
    /// (purchase order, tax, currency, firm and client addresses).
    /// </summary>
    public class Ledes98BIProcessor : Ledes1998BProcessor
    {
        /// <summary>
        /// Runs after the 1998B constructor, so the 1998B keys come first in the list and these
        /// keys follow them in the order given here, keeping the indexes of the inherited keys
        /// unchanged.
        /// </summary>
        public Ledes98BIProcessor(ICBRestRequestManager requestManager) : base(requestManager)
        {
            // Replaces the version id that the base constructor set.
            LedesVersionId = "LEDES98BI V2";

            // The firm's name, address and account type carry no ObjectType, while the client's
            // name and address are marked Invoice and the timekeeper and line tax columns are
            // marked LineItem. MATTER_NAME is required in this format. The totals come from
            // InvoiceData: INVOICE_NET_TOTAL is InvoiceTotal minus Tax, so 1175 - 175 = 1000.
            // INVOICE_TAX_TOTAL and INVOICE_REPORTED_TAX_TOTAL both give Tax itself; neither adds
            // up the LINE_ITEM_TAX_TOTAL values.
            KeysAndDefaults.AddRange(new List<EBillSettingsValueView>
            {
                new EBillSettingsValueView { Key = "PO_NUMBER", FriendlyName = "PO Number", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The client's purchase order number" },
                new EBillSettingsValueView { Key = "CLIENT_TAX_ID", FriendlyName = "Client Tax ID", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The client's tax identifier" },
                new EBillSettingsValueView { Key = "MATTER_NAME", FriendlyName = "Matter Name", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The name of the matter" },
                new EBillSettingsValueView((a, b, c, d) => InvoiceData.Tax.ToString())
                {
                    Key = "INVOICE_TAX_TOTAL", FriendlyName = "Invoice Tax Total", IsRequired = true, DataType = "Decimal", ToolTip = "The sum of all LINE_ITEM_TAX_TOTAL values in this invoice"
                },
                new EBillSettingsValueView((a, b, c, d) => (InvoiceData.InvoiceTotal - InvoiceData.Tax).ToString())
                {
                    Key = "INVOICE_NET_TOTAL", FriendlyName = "Invoice Net Total", IsRequired = true, DataType = "Decimal", ToolTip = "The invoice total before tax"
                },
                new EBillSettingsValueView { Key = "INVOICE_CURRENCY", FriendlyName = "Invoice Currency", IsRequired = true, ToolTip = "The ISO 4217 code of the invoice currency" },
                new EBillSettingsValueView { Key = "TIMEKEEPER_LAST_NAME", FriendlyName = "Timekeeper Last Name", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The timekeeper's last name" },
                new EBillSettingsValueView { Key = "TIMEKEEPER_FIRST_NAME", FriendlyName = "Timekeeper First Name", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The timekeeper's first name" },
                new EBillSettingsValueView { Key = "ACCOUNT_TYPE", FriendlyName = "Account Type", IsRequired = true, ToolTip = "O for an ordinary account, T for a trust account" },
                new EBillSettingsValueView { Key = "LAW_FIRM_NAME", FriendlyName = "Law Firm Name", IsRequired = true, ToolTip = "The name of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_ADDRESS_1", FriendlyName = "Law Firm Address 1", IsRequired = true, ToolTip = "The first address line of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_ADDRESS_2", FriendlyName = "Law Firm Address 2", ToolTip = "The second address line of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_CITY", FriendlyName = "Law Firm City", IsRequired = true, ToolTip = "The city of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_STATEorREGION", FriendlyName = "Law Firm State or Region", ToolTip = "The state or region of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_POSTCODE", FriendlyName = "Law Firm Postcode", IsRequired = true, ToolTip = "The postcode of the law firm" },
                new EBillSettingsValueView { Key = "LAW_FIRM_COUNTRY", FriendlyName = "Law Firm Country", IsRequired = true, ToolTip = "The ISO 3166 code of the law firm's country" },
                new EBillSettingsValueView { Key = "CLIENT_NAME", FriendlyName = "Client Name", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The name of the client" },
                new EBillSettingsValueView { Key = "CLIENT_ADDRESS_1", FriendlyName = "Client Address 1", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The first address line of the client" },
                new EBillSettingsValueView { Key = "CLIENT_ADDRESS_2", FriendlyName = "Client Address 2", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The second address line of the client" },
                new EBillSettingsValueView { Key = "CLIENT_CITY", FriendlyName = "Client City", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The city of the client" },
                new EBillSettingsValueView { Key = "CLIENT_STATEorREGION", FriendlyName = "Client State or Region", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The state or region of the client" },
                new EBillSettingsValueView { Key = "CLIENT_POSTCODE", FriendlyName = "Client Postcode", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The postcode of the client" },
                new EBillSettingsValueView { Key = "CLIENT_COUNTRY", FriendlyName = "Client Country", ObjectType = (int)EBillSettingsObject.Invoice, IsRequired = true, ToolTip = "The ISO 3166 code of the client's country" },
                new EBillSettingsValueView { Key = "LINE_ITEM_TAX_RATE", FriendlyName = "Line Item Tax Rate", ObjectType = (int)EBillSettingsObject.LineItem, DataType = "Decimal", ToolTip = "The tax rate of this line item, e.g. 0.175" },
                new EBillSettingsValueView { Key = "LINE_ITEM_TAX_TOTAL", FriendlyName = "Line Item Tax Total", ObjectType = (int)EBillSettingsObject.LineItem, DataType = "Decimal", ToolTip = "The tax amount of this line item" },
                new EBillSettingsValueView { Key = "LINE_ITEM_TAX_TYPE", FriendlyName = "Line Item Tax Type", ObjectType = (int)EBillSettingsObject.LineItem, ToolTip = "The kind of tax of this line item, e.g. VAT" },
                new EBillSettingsValueView((a, b, c, d) => InvoiceData.Tax.ToString())
                {
                    Key = "INVOICE_REPORTED_TAX_TOTAL", FriendlyName = "Invoice Reported Tax Total", DataType = "Decimal", ToolTip = "The invoice tax total in the tax currency"
                },
                new EBillSettingsValueView { Key = "INVOICE_TAX_CURRENCY", FriendlyName = "Invoice Tax Currency", ToolTip = "The ISO 4217 code of the tax currency" }
            });
        }
    }
}
