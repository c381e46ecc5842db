using MesaUtilities;

namespace Domain.GalreTec
{
    /// <summary>
    /// Writes LEDES XML 2.0: the LEDES 2000 layout under version "2.0". With the addendum the
    /// invoice also carries the purchase order, the client's tax id and the invoice tax total.
    /// </summary>
    public class Ledes2dot0Processor : Ledes2000Processor
    {
        protected bool IncludeAddendum { get; set; }

        public Ledes2dot0Processor(ICBRestRequestManager requestManager, bool includeAddendum) : base(requestManager)
        {
            LedesVersion = "2.0";
            IncludeAddendum = includeAddendum;

            if (IncludeAddendum)
            {
                KeysAndDefaults.AddRange(new[]
                {
                    new EBillSettingsValueView { Key = "po_number", FriendlyName = "PO Number", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The client's purchase order number" },
                    new EBillSettingsValueView { Key = "cl_tax_id", FriendlyName = "Client Tax ID", ObjectType = (int)EBillSettingsObject.Invoice, ToolTip = "The client's tax identifier" },
                    new EBillSettingsValueView((a, b, c, d) => InvoiceData.Tax.ToString())
                    {
                        Key = "inv_tax_total", FriendlyName = "Invoice Tax Total", DataType = "Decimal", ToolTip = "The total tax on this invoice"
                    }
                });
                InvoiceKeys.AddRange(new[] { "po_number", "cl_tax_id", "inv_tax_total" });
            }
        }
    }
}
