using System;
using MesaUtilities;

namespace MesaUtilities
{
	/// <summary>Item types of the line item fields that billing entries fill; -1 when a field is not configured.</summary>
	[Serializable]
	public class LineItemFields
	{
		public int StaffCategory { get; set; } = -1;
		public int Client { get; set; } = -1;
		public int Company { get; set; } = -1;
	}
}

namespace MesaUtilities.InvoiceModels
{
	/// <summary>The document a billing entry is linked to.</summary>
	[Serializable]
	public class TimeExpenseDocument
	{
		public Guid GuidId { get; set; }
	}
}

namespace Models
{
	/// <summary>Grid layouts of the invoice screens.</summary>
	[Serializable]
	public class CBInvoiceSettings
	{
		public CbGridSettings InvoiceGridSettings { get; set; }
		public CbGridSettings TransactionHistoryGridSettings { get; set; }
		public CbGridSettings OpenItemsGridSettings { get; set; }
		public CbGridSettings StatementOfAccountGridSettings { get; set; }
	}

	/// <summary>Grid layout of the vendor bill screen.</summary>
	[Serializable]
	public class CBVendorBillSettings
	{
		public CbGridSettings VendorBillGridSettings { get; set; }
	}
}
