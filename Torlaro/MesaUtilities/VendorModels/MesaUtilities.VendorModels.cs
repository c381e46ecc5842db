/*
 * Defines the serializable vendor bill models, which point at each other through Guid and int keys
 * as well as through nested lists. A VendorBillPayment spreads its amount over
 * VendorBillPaymentDistribution entries, and each distribution can hold
 * VendorBillPaymentAllocation rows carrying a PaymentDistributionId. Unallocated amounts live in
 * VendorBillPaymentUnallocated, which has its own distribution list. A VendorBillRefund splits
 * into refund distributions and refund payments. CheckObjectModel in Models reuses the same
 * distribution type, so checks and vendor payments share one shape.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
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
		/// <summary>
		/// Guid of the distribution tied to this bill row; it has the same type as
		/// VendorBillPaymentDistribution.Id.
		/// </summary>
		public Guid PaymentDistributionId { get; set; }
		public Guid Id { get; set; }
		public string BillNumber { get; set; }
		public Guid VendorId { get; set; }
		public string VendorName { get; set; }
		public decimal AmountBalance { get; set; }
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
		public string IssueDate { get; set; }
		public Guid VendorId { get; set; }
		public string VendorName { get; set; }
		public Guid TaxItem { get; set; }
		public LineItemConfig LineItemConfig { get; set; }
		/// <summary>
		/// TotalLineItemCount below is set on its own and is not counted from this list, so a
		/// caller that changes one must keep the other in step.
		/// </summary>
		public List<LineItemModel> LineItems { get; set; }
		public int TotalLineItemCount { get; set; }
		public Guid BillId { get; set; }
		/// <summary>
		/// Removed line ids arrive as strings here. Payments and refunds use a List&lt;Guid&gt;
		/// ToBeDeleted instead, so each of these needs Guid.Parse or TryParse before it is compared
		/// with a Guid.
		/// </summary>
		public string[] DeletedLineItems { get; set; }
		public decimal Tax { get; set; }
		public decimal TaxRate { get; set; }
	}

	[Serializable]
	public class VendorBillPayment
	{
		public bool IsCredit { get; set; }
		/// <summary>
		/// Nullable, so a payment can carry no vendor at all; Id, a plain Guid, can never be null.
		/// </summary>
		public Guid? VendorId { get; set; }
		public Guid Id { get; set; }
		public List<VendorBillPaymentDistribution> Distributions { get; set; }
		public List<Guid> ToBeDeleted { get; set; }
		public bool IsCashBasis { get; set; }
		public int AccountId { get; set; }
		public DateTime DateReceived { get; set; }
		public decimal Amount { get; set; }
		public string VendorBillPaymentType { get; set; }
		public Guid CategoryId { get; set; }
		public string ReferenceNumber { get; set; }
		public string Notes { get; set; }
		public Guid CheckId { get; set; }
		/// <summary>
		/// Has three states: null, true and false. VendorBillRefund.ToBePrinted is a plain bool and
		/// has only two.
		/// </summary>
		public bool? ToBePrinted { get; set; }
		public Guid ReversalOf { get; set; }
		public Guid LinkedCreditPayment { get; set; }
		/// <summary>
		/// Deleted unallocated entries arrive as a single string here, beside the typed list
		/// VendorBillPaymentsUnallocated below.
		/// </summary>
		public string PaymentsUnallocatedDeletedIds { get; set; }
		public List<VendorBillPaymentUnallocated> VendorBillPaymentsUnallocated { get; set; }
		public bool HasBankAccount { get; set; }
		/// <summary>
		/// An int, so only whole amounts fit. Converting a decimal needs an explicit cast, which
		/// drops the fraction: 12.75m becomes 12.
		/// </summary>
		public int TotalPrepaidAmount { get; set; }
		public string PlaidTransactionId { get; set; }
		public bool AllowUnappliedVendorPayment { get; set; }
		public decimal AppliedCreditPrePaidAmount { get; set; }
		public bool IsTypeCheck { get; set; }
		public Guid ReversalId { get; set; }
	}

	[Serializable]
	public class VendorBillPaymentAllocation
	{
		public Guid Id { get; set; }
		public Guid PaymentDistributionId { get; set; }
		/// <summary>
		/// An int, while the distribution Amount is decimal. A cast from decimal truncates toward
		/// zero, so 99.99m stored here becomes 99.
		/// </summary>
		public int Amount { get; set; }
	}

	[Serializable]
	public class VendorBillPaymentDistribution
	{
		public Guid VendorBillId { get; set; }
		public decimal Amount { get; set; }
		public bool IsUnallocatedDist { get; set; }
		public DateTime DistributionDate { get; set; }
		/// <summary>
		/// Has the same int? type as VendorBillPaymentUnallocated.Id, so that id, including null,
		/// fits here without conversion.
		/// </summary>
		public int? VendorBillPaymentUnallocatedId { get; set; }
		public bool IsCredit { get; set; }
		public bool IsManuallyAllocated { get; set; }
		public Guid Id { get; set; }
		/// <summary>
		/// Null until assigned. Each allocation's PaymentDistributionId has the same Guid type as
		/// this distribution's Id.
		/// </summary>
		public List<VendorBillPaymentAllocation> Allocations { get; set; }
		public Guid VendorBillPaymentId { get; set; }
		/// <summary>
		/// An int beside the decimal Amount. A tax share with cents must be cast, and the cast
		/// truncates: 3.60m becomes 3.
		/// </summary>
		public int TaxAllocation { get; set; }
		public bool UpdateAllocations { get; set; }
		public bool SkipAutoAllocation { get; set; }
	}

	[Serializable]
	public class VendorBillPaymentNacha
	{
	}

	[Serializable]
	public class VendorBillPaymentSettings
	{
		public bool AllowUnappliedVendorPayment { get; set; }
		public DateTime OpeningDate { get; set; }
		public DateTime ClosingDate { get; set; }
		public string VendorLabel { get; set; }
		public int DefaultAccountId { get; set; }
		public int DefaultCreditAccountId { get; set; }
	}

	[Serializable]
	public class VendorBillPaymentUnallocated
	{
		public int? AccountId { get; set; }
		public Guid PaymentId { get; set; }
		public DateTime EntryDate { get; set; }
		public decimal Amount { get; set; }
		public string ObjectType { get; set; }
		public bool UpdatePrepaidAccountId { get; set; }
		/// <summary>
		/// Nullable, so an entry can exist before it has an int key. The int? UnallocatedId fields
		/// on distributions and refund payments can carry this value directly.
		/// </summary>
		public int? Id { get; set; }
		public Guid? ObjectId { get; set; }
		public bool IsRefunded { get; set; }
		public decimal Balance { get; set; }
		public Guid NegativeBillId { get; set; }
		public List<VendorBillPaymentDistribution> Distributions { get; set; }
		public bool IsUnallocationLocked { get; set; }
	}

	/// <summary>A distribution of a vendor bill refund over an unallocated amount.</summary>
	[Serializable]
	public class VendorBillRefundDistribution
	{
		public Guid Id { get; set; }
		/// <summary>
		/// A Guid, unlike the int? UnallocatedId of VendorBillRefundPayment and the int? Id of
		/// VendorBillPaymentUnallocated. Those int keys cannot be stored here without a mapping.
		/// </summary>
		public Guid UnallocatedId { get; set; }
		public decimal Amount { get; set; }
	}

	/// <summary>A payment (or prepaid amount) a vendor bill refund returns.</summary>
	[Serializable]
	public class VendorBillRefundPayment
	{
		public Guid Id { get; set; }
		/// <summary>
		/// Nullable int. It matches VendorBillPaymentUnallocated.Id rather than the Guid
		/// UnallocatedId of VendorBillRefundDistribution.
		/// </summary>
		public int? UnallocatedId { get; set; }
		public int PrepaidAccountId { get; set; }
		public string ObjectType { get; set; }
		public Guid VendorId { get; set; }
		public decimal Amount { get; set; }
	}

	[Serializable]
	public class VendorBillRefund
	{
		public Guid RefundId { get; set; }
		public List<Guid> ToBeDeleted { get; set; }
		public Guid VendorId { get; set; }
		public DateTime RefundDate { get; set; }
		public decimal RefundAmount { get; set; }
		public int AccountId { get; set; }
		public string RefundType { get; set; }
		public string ReferenceNumber { get; set; }
		public string Notes { get; set; }
		public Guid CategoryId { get; set; }
		public bool ToBePrinted { get; set; }
		/// <summary>
		/// A refund splits across two lists: Distributions, keyed by a Guid UnallocatedId, and
		/// Payments, keyed by an int? one. Both lists are null until assigned.
		/// </summary>
		public List<VendorBillRefundDistribution> Distributions { get; set; }
		public List<VendorBillRefundPayment> Payments { get; set; }
		public Guid CheckId { get; set; }
	}

	[Serializable]
	public class VendorBillSettings
	{
		/// <summary>
		/// Reads as DateTime.MinValue when never set, because DateTime is a value type.
		/// </summary>
		public DateTime OpeningDate { get; set; }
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
