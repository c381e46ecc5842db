/*
 * Serializable data models for invoices, including their line items, their grid and print
 * settings, trust replenishment per account, and time and expense entries. InvoiceModel is the
 * aggregate. It holds a list of LineItemModel, an InvoiceGridSettings whose Columns list holds
 * GridColumn objects, and a list of InvoiceTrustModel. The types shown here hold state only.
 * Defaults, rounding and consistency between related values are not enforced by them.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.InvoiceModels
{
	[Serializable]
	public class ClientStatementFilterModel
	{
	}

	[Serializable]
	public class InvoiceEntryAggregate
	{
	}

	[Serializable]
	public class InvoiceGridSettings
	{
		/// <summary>
		/// When several invoices share one settings object, a change to it shows on all of them.
		/// </summary>
		public bool ShowZeroPayments { get; set; }
		public string FooterMessage { get; set; }
		public string LogoImagePath { get; set; }
		public string CompanyName { get; set; }
		public string CompanyStreetAddress { get; set; }
		public string CompanySuite { get; set; }
		public string CompanyCityStateZip { get; set; }
		public string CompanyPhone { get; set; }
		public string CompanyEmail { get; set; }
		public string CompanyWebsite { get; set; }
		public string CompanyTaxId { get; set; }
		public string CompanyFax { get; set; }
		/// <summary>
		/// Null until assigned, so callers must check for null before enumerating.
		/// </summary>
		public List<GridColumn> Columns { get; set; }
	}

	[Serializable]
	public partial class InvoiceModel
	{
		public string InvoiceName { get; set; }
		public string InvoiceNumber { get; set; }
		/// <summary>
		/// Null until assigned; the count kept in TotalLineItemCount is a separate value and may
		/// differ from this list's count.
		/// </summary>
		public List<LineItemModel> LineItems { get; set; }
		public Guid TaxItem { get; set; }
		public Guid Case { get; set; }
		public bool IsConsolidatedBill { get; set; }
		public Guid InvoiceId { get; set; }
		public Guid Company { get; set; }
		/// <summary>
		/// The issue date is held both as text here and as IssueDateAsDate; setting one does not
		/// update the other.
		/// </summary>
		public string IssueDate { get; set; }
		public decimal DiscountTotal { get; set; }
		public decimal Tax { get; set; }
		public bool IsPosted { get; set; }
		public decimal Interest { get; set; }
		public decimal Balance { get; set; }
		public bool IsUsingPrebillTemplate { get; set; }
		public bool IsPrebill { get; set; }
		public bool AutoApplyCredits { get; set; }
		public bool AutoApplyPayments { get; set; }
		/// <summary>
		/// With [Serializable], binary serialization of InvoiceModel also serializes this and the
		/// other object-typed members, so their types must be serializable as well.
		/// </summary>
		public StatementOfAccount StatementOfAccount { get; set; }
		public string Casename { get; set; }
		public RemittanceCopy RemittanceCopy { get; set; }
		public bool isFlatRate { get; set; }
		public bool UseFlatRateSummary { get; set; }
		public Guid LatestInvoiceId { get; set; }
		public bool ShowPaymentButton { get; set; }
		public PaymentProcessorSettings PaymentProcessor { get; set; }
		/// <summary>
		/// These two totals and the per-account TrustReplenishmentRequired values in TrustAccounts
		/// are stored independently, with no rule making them add up.
		/// </summary>
		public decimal TotalTrustReplenishmentRequired { get; set; }
		public decimal TotalRetainerReplenishmentRequired { get; set; }
		public List<BillPaymentOption> BillPaymentOptions { get; set; }
		public string CaseLabel { get; set; }
		public InvoiceGridSettings InvoiceGridSettings { get; set; }
		public BillToFieldsSettings BillToInfo { get; set; }
		public string CompanyName { get; set; }
		public string CustomerName { get; set; }
		public string CustomerAddress1 { get; set; }
		public string CustomerAddress2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zipcode { get; set; }
		public string Phone { get; set; }
		public string CaseAlternateDisplay { get; set; }
		/// <summary>
		/// Non-nullable, so an unset start or end date reads as DateTime.MinValue, not as null.
		/// </summary>
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public Guid BillToContact { get; set; }
		public string EmailMessage { get; set; }
		public string CustomerEmail { get; set; }
		public decimal PostFlatRateFeeTotal { get; set; }
		public string PostFlatRateSummary { get; set; }
		public string Terms { get; set; }
		/// <summary>
		/// DueDate and Terms are text, so no date arithmetic or validation happens on assignment.
		/// </summary>
		public string DueDate { get; set; }
		/// <summary>
		/// The Print* members have the same names and types as those in InvoicePrintSettings, so
		/// their values can be assigned across without conversion.
		/// </summary>
		public decimal PrintPreviousBalance { get; set; }
		public string PrintTrustTransactions { get; set; }
		public string PrintRetainerTransactions { get; set; }
		public string PrintCoverPage { get; set; }
		public LineItemConfig LineItemConfig { get; set; }
		public int TotalLineItemCount { get; set; }
		public bool isTrustReplenishmentChecked { get; set; }
		public List<InvoiceTrustModel> TrustAccounts { get; set; }
		public bool IsStatement { get; set; }
		/// <summary>
		/// Unset reads as DateTime.MinValue, not as null.
		/// </summary>
		public DateTime IssueDateAsDate { get; set; }
		public decimal InvoiceTotal { get; set; }
	}

	[Serializable]
	public partial class InvoicePrintSettings
	{
		/// <summary>
		/// AdditionalFields and AdditionalFieldIds are plain strings; any list format inside them
		/// is not checked here.
		/// </summary>
		public string AdditionalFields { get; set; }
		public string AdditionalFieldIds { get; set; }
		/// <summary>
		/// These field selectors are ints, so an unset selector reads as 0.
		/// </summary>
		public int BillToCompanyField { get; set; }
		public int BillToContactField { get; set; }
		public int TermsField { get; set; }
		public int DueDateField { get; set; }
		/// <summary>
		/// This field id is a string, while the other field selectors in this class are ints.
		/// </summary>
		public string CaseAlternateDisplayFieldId { get; set; }
		public string CaseLabel { get; set; }
		public decimal PrintPreviousBalance { get; set; }
		public string PrintTrustTransactions { get; set; }
		public string PrintRetainerTransactions { get; set; }
		public string PrintCoverPage { get; set; }
		/// <summary>
		/// Each print option is an independent flag, so, for example, GroupStaffSummaryByRate can
		/// be true while PrintStaffSummary is false.
		/// </summary>
		public bool UsePrebillTemplate { get; set; }
		public bool PrintMatterStatementOfAccount { get; set; }
		public bool PrintMatterRemittanceCopy { get; set; }
		public bool PrintStaffSummary { get; set; }
		public bool GroupStaffSummaryByRate { get; set; }
		public bool PrintExpenseSummary { get; set; }
		public bool IsRealTimeWebCopy { get; set; }
		public bool GroupPayments { get; set; }
		public int InvoiceBillableObjectFieldId { get; set; }
	}

	[Serializable]
	public class InvoicesHomeFilter
	{
	}

	[Serializable]
	public class InvoicesSummary
	{
	}

	[Serializable]
	public class InvoicesToConsolidate
	{
	}

	[Serializable]
	public class InvoiceTemplate
	{
	}

	public enum InvoiceTemplateType
	{
		/// <summary>
		/// The only member, with value 0, so it is also the default of an unassigned
		/// InvoiceTemplateType.
		/// </summary>
		Normal
	}

	[Serializable]
	public class InvoiceTrustModel
	{
		public decimal TrustReplenishmentRequired { get; set; }
		public bool IsRetainer { get; set; }
		/// <summary>
		/// Accounts are identified by int ids, where invoices and line items use Guids.
		/// </summary>
		public int TrustAccountId { get; set; }
		public int LiabilityAccountId { get; set; }
		/// <summary>
		/// IsDefault and UseDefault are separate flags, and both may be true or false in any
		/// combination.
		/// </summary>
		public bool IsDefault { get; set; }
		public bool UseDefault { get; set; }
	}

	[Serializable]
	public class InvoiceViewModel
	{
		public Guid ParentId { get; set; }
		/// <summary>
		/// ParentType and LineItemType are plain ints, so any int is accepted.
		/// </summary>
		public int ParentType { get; set; }
		public int LineItemType { get; set; }
		public Guid ParentParentId { get; set; }
		/// <summary>
		/// Nullable, so a missing bound of the range is null, while the non-nullable dates
		/// elsewhere in this file read DateTime.MinValue when unset.
		/// </summary>
		public DateTime? LineItemDateRange_Start { get; set; }
		public DateTime? LineItemDateRange_End { get; set; }
	}

	[Serializable]
	public partial class LineItemModel
	{
		public string VendorName { get; set; }
		/// <summary>
		/// Total is stored, not computed; its auto-property setter does not derive it from Quantity
		/// and Price.
		/// </summary>
		public decimal Total { get; set; }
		public decimal FlatRateAdjustment { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Nullable, while StartTime and EndTime below are not and read DateTime.MinValue when
		/// unset.
		/// </summary>
		public DateTime? Date { get; set; }
		public decimal VendorTotal { get; set; }
		/// <summary>
		/// ID is a string here, but TimeExpense.ID is a Guid, so moving ids between the two needs
		/// conversion.
		/// </summary>
		public string ID { get; set; }
		public int Class { get; set; }
		public bool IsTaxable { get; set; }
		public Guid ProductId { get; set; }
		public Guid LocationId { get; set; }
		public bool IsNonBillable { get; set; }
		public bool HideFromInvoice { get; set; }
		public Guid LinkedObjectId { get; set; }
		public Guid DocumentId { get; set; }
		public bool SendWithBill { get; set; }
		public Guid CategoryId { get; set; }
		/// <summary>
		/// User is a Guid here and a string on TimeExpense.
		/// </summary>
		public Guid User { get; set; }
		public Guid VendorId { get; set; }
		/// <summary>
		/// AccountId is Guid? here and int on TimeExpense; the shared name does not mean a shared
		/// type.
		/// </summary>
		public Guid? AccountId { get; set; }
		/// <summary>
		/// Actual and billed quantity and price are stored side by side, and nothing here ties one
		/// pair to the other.
		/// </summary>
		public decimal ActualQuantity { get; set; }
		public decimal ActualPrice { get; set; }
		public decimal Quantity { get; set; }
		public decimal Price { get; set; }
		public decimal CreditQuantity { get; set; }
		public Guid InvoiceId { get; set; }
		public Guid VendorBillId { get; set; }
		public string LinkedObjectName { get; set; }
		public bool IsFlatRate { get; set; }
		public string Username { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public decimal ActualTotal { get; set; }
		public string ProductName { get; set; }
		public BillingRateTypes RateType { get; set; }
		public Guid SourceRateTableId { get; set; }
		public Guid CheckId { get; set; }
		/// <summary>
		/// An int position defaulting to 0, so items that were never given a position all share 0.
		/// </summary>
		public int InvoicePos { get; set; }
	}

	[Serializable]
	public class PaymentHistoryByInvoice
	{
	}

	[Serializable]
	public class PostInvoiceModel
	{
	}

	[Serializable]
	public class PrebillApprovalInvoiceInfo
	{
	}

	[Serializable]
	public class TimeExpense
	{
		public bool IsFlatRate { get; set; }
		/// <summary>
		/// Quantity, RawQuantity and ActualQuantity are three independent decimals; this class
		/// keeps no relation between them.
		/// </summary>
		public decimal Quantity { get; set; }
		public Guid VendorBillGuid { get; set; }
		public int CreditCardAccountId { get; set; }
		public string Payee { get; set; }
		public Guid VendorId { get; set; }
		public bool IsVendorExpense { get; set; }
		public int TimeExpenseType { get; set; }
		public DateTime EntryDate { get; set; }
		public string User { get; set; }
		public Guid Invoice { get; set; }
		public bool IsSplitBillingEntry { get; set; }
		public int AccountId { get; set; }
		/// <summary>
		/// Object-valued selections are null until assigned.
		/// </summary>
		public ProductModel SelectedProduct { get; set; }
		public ProductModel SelectedSecondaryProduct { get; set; }
		public LocationCodeModel SelectedLocationProduct { get; set; }
		public string Description { get; set; }
		public bool NonBillable { get; set; }
		public bool HideFromInvoice { get; set; }
		public TimeExpenseDocument Document { get; set; }
		public bool SendWithBill { get; set; }
		public decimal Rate { get; set; }
		public decimal ActualRate { get; set; }
		public decimal CreditQuantity { get; set; }
		public Guid ID { get; set; }
		/// <summary>
		/// A flag set by callers beside ActualQuantity; assigning ActualQuantity does not set it.
		/// </summary>
		public bool ActualQuantityChanged { get; set; }
		public decimal RawQuantity { get; set; }
		public decimal ActualQuantity { get; set; }
		public string Notes { get; set; }
		public bool Taxable { get; set; }
		public string StaffCategory { get; set; }
		public Guid Client { get; set; }
		public Guid Company { get; set; }
		public Guid BillableEventLinkedObject { get; set; }
		public Guid LinkedObject { get; set; }
		public bool StartTimer { get; set; }
		public BillingRateTypes RateType { get; set; }
		public Guid SourceRateTableId { get; set; }
		/// <summary>
		/// Null when unassigned, distinct from an empty string.
		/// </summary>
		public string PlaidTransactionId { get; set; }
		public bool HasTimekeeperChanged { get; set; }
	}

	[Serializable]
	public class TimeExpenseAdditionalInfo
	{
	}
}
