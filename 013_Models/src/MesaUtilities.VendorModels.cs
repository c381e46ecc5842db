using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.ActivityModels;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.DataObjectModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using Models;

namespace MesaUtilities.VendorModels
{
	[Serializable]
	public class ClientsVendorsModel
	{
	}

	[Serializable]
	public class PaymentHistoryByVendorBill
	{
	}

	[Serializable]
	public class PaymentVendorBill
	{
	}

	[Serializable]
	public class VendorBillForCheck
	{
	}

	[Serializable]
	public partial class VendorBillModel
	{
		public CbGridSettings VendorBillGridSettings { get; set; }
		public string BillNumber { get; set; }
		public DateTime IssueDate { get; set; } //?
		public Guid VendorId { get; set; }
		public string VendorName { get; set; }
		public Guid TaxItem { get; set; }
		public LineItemConfig LineItemConfig { get; set; }
		public List<LineItemModel> LineItems { get; set; }
		public int TotalLineItemCount { get; set; }
		public Guid BillId { get; set; }
	}

	[Serializable]
	public class VendorBillPaymentNacha
	{
	}

	[Serializable]
	public class VendorBillPaymentSettings
	{
		public bool AllowUnappliedVendorPayment { get; set; } //?
		public DateTime OpeningDate { get; set; } //?
		public DateTime ClosingDate { get; set; } //?
		public string VendorLabel { get; set; } //?
		public Guid DefaultAccountId { get; set; } //?
		public Guid DefaultCreditAccountId { get; set; } //?
	}

	[Serializable]
	public class VendorBillPaymentUnallocated
	{
		public int AccountId { get; set; }
		public Guid Id { get; set; } //?
		public bool UpdatePrepaidAccountId { get; set; }
	}

	[Serializable]
	public class VendorBillRefund
	{
		public Guid RefundId { get; set; }
		public string ToBeDeleted { get; set; } //?
		public Guid VendorId { get; set; } //?
		public DateTime RefundDate { get; set; }
		public decimal RefundAmount { get; set; } //?
		public int AccountId { get; set; }
		public string RefundType { get; set; }
		public string ReferenceNumber { get; set; }
		public string Notes { get; set; }
		public Guid CategoryId { get; set; }
		public bool ToBePrinted { get; set; }
		public string Distributions { get; set; } //?
		public string Payments { get; set; } //?
		public Guid CheckId { get; set; }
	}

	[Serializable]
	public class VendorBillSettings
	{
		public DateTime OpeningDate { get; set; } //?
	}

	[Serializable]
	public class VendorBillViewModel
	{
		public Guid ParentId { get; set; }
		public int ParentType { get; set; }
		public bool Editable { get; set; }
		public int LineItemType { get; set; }
	}

	[Serializable]
	public class VendorTileData
	{
	}

	[Serializable]
	public class VendorViewModel
	{
	}
}
