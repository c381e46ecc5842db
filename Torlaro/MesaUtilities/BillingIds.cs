using System;
using System.ComponentModel;

namespace MesaUtilities
{
	// Field (item) types of the billing objects. A field id is its object type times 100 plus a running
	// number; the numbers the billing code shows as literals (GetFieldId(32, 3298) // LocationProductID ...)
	// are kept, the others follow them.

	/// <summary>Tables (object types) whose fields the billing entry code writes.</summary>
	public enum CBTableIds
	{
		Bill = CBObjectType.LineItem,
		VendorBill = CBObjectType.VendorBill
	}

	/// <summary>Fields of a billing entry (line item, object 32).</summary>
	public enum CBBillFields
	{
		BillApplied = 2,
		BillDescription = 1211,
		BillQuantity = 3201,
		BillPrice = 3202,
		BillTaxable = 3203,
		BillProductID = 3231,
		DocumentIDForMatter = 3217,
		SendWithBill = 3218,
		BillID = 3230,
		BillEntryDate = 3252,
		LaborID = 3253,
		NonBillable = 3255,
		HideFromInvoice = 3256,
		ActualAmount = 3267,
		ActualQtr = 3269,
		NonBillableQtr = 3270,
		VendorBillID = 3275,
		VendorID = 3276,
		AccountID = 3280,
		CheckGUID = 3286,
		BillCreditQuantity = 3295,
		LocationID = 3298,
		CategoryID = 3299,
		BillSent = 3284
	}

	/// <summary>Fields of an invoice (object 30).</summary>
	public enum CBInvoiceFields
	{
		FlatRate = 3010,
		FlatRateFeesCheck = 3011,
		FlatRateFees = 3012,
		FlatRateNotes = 3013,
		FlatRateFeeTotal = 3014,
		Posted = 3020,
		AmountPaid = 3021,
		CreditApplied = 3022,
		BalanceDue = 3023
	}

	/// <summary>Fields of a consolidated bill (object 69).</summary>
	public enum CBConsolidatedBillFields
	{
		Posted = 6920,
		AmountPaid = 6921,
		CreditApplied = 6922,
		BalanceDue = 6923
	}

	/// <summary>System fields of invoices and billing entries.</summary>
	public enum SystemFields
	{
		BilableEventObjectId = 3287,
		FlatRateConverted = 3015
	}

	/// <summary>Extended fields of a billing entry.</summary>
	public enum CBBillingEntryExtendedProperties
	{
		AccountCategory = CBBillFields.CategoryID
	}

	/// <summary>Fields of a ledger item (a line item, object 32).</summary>
	public enum CBLedgerItemField
	{
		InvoiceId = CBBillFields.BillID,
		CheckId = CBBillFields.CheckGUID,
		ExclusiveVendorId = CBBillFields.VendorID,
		NonBillable = CBBillFields.NonBillable,
		HideFromInvoice = CBBillFields.HideFromInvoice
	}

	/// <summary>Fields of a check (object 61).</summary>
	public enum CBCheckField
	{
		VendorBillPaymentId = CBObjectProperty.CheckVendorBillPaymentId,
		VoidedCheckId = CBObjectProperty.CheckVoidOfCheck,
		Memo = CBObjectProperty.CheckNotes,
		PayeeKey = CBObjectProperty.CheckPayableTo,
		IsVoided = 6117
	}

	/// <summary>The check a vendor bill payment was paid by.</summary>
	public enum CBVendorBillPaymentField
	{
		CheckId = CBObjectProperty.VendorBillPaymentCheckId
	}

	/// <summary>The check a trust bank transfer (CBObjectType.TrustTransaction) was paid by, as GetTrustBankTransfer reads it.</summary>
	public enum CBTrustTransactionField
	{
		CheckId = 7261
	}

	/// <summary>The check a refund was paid by.</summary>
	public enum CBRefundField
	{
		CheckId = 8801
	}

	/// <summary>Fields of checks, vendor bill payments and their distributions.</summary>
	public enum CBObjectProperty
	{
		Date = 1210,
		Amount = 1212,
		CheckDate = 6101,
		CheckNumber = 6102,
		CheckAmount = 6103,
		CheckPayableTo = 6104,
		CheckAddress = 6105,
		CheckNotes = 6106,
		CheckAccountId = 6107,
		CheckClientId = 6108,
		CheckVendorId = 6109,
		CheckReferenceId = 6110,
		CheckToBePrinted = 6112,
		CheckShowOnRegister = 6111,
		CheckVoidOfCheck = 6113,
		CheckVendorBillPaymentId = 6114,
		CheckTrustTransactionId = 6115,
		CheckTrustBankTransferId = 6116,
		VendorBillPaymentVendorId = 8301,
		VendorBillPaymentAccountId = 8302,
		VendorBillPaymentDate = 8303,
		VendorBillPaymentAmount = 8304,
		VendorBillPaymentPaymentType = 8305,
		VendorBillPaymentReference = 8306,
		VendorBillPaymentNotes = 8307,
		VendorBillPaymentToBePrinted = 8308,
		VendorBillPaymentCheckId = 8309,
		VendorBillPaymentReversalOf = 8310,
		VendorBillPaymentLinkedCreditPayment = 8311,
		VendorBillPaymentCreditPaymentType = 8312,
		VendorBillPaymentCreditExpenseCategory = 8313,
		VendorBillPaymentDistributionVendorBillId = 8401,
		VendorBillPaymentDistributionVendorBillPaymentId = 8402,
		VendorBillPrepaymentDistributionVendorBillPaymentId = 8601
	}

	/// <summary>Kinds of billing entry (the entry type field, 32:2, read back as the line item's class).</summary>
	public enum CBBillingEntryType
	{
		Time = LineItemCategory.Time,
		Cost = LineItemCategory.Expense
	}

	/// <summary>Classes of line item: the LEDES export reads 1 as a fee and 2 as an expense.</summary>
	public enum LineItemCategory
	{
		Time = 1,
		Expense = 2
	}

	/// <summary>Billing entry classes; a flat fee is its own class.</summary>
	public enum BillingEntryTypes
	{
		Time = LineItemCategory.Time,
		Expense = LineItemCategory.Expense,
		Flat = 3
	}

	/// <summary>Whether an expense is paid outside the firm or inside.</summary>
	public enum ProductExpenseTypes
	{
		[Description("Internal")]
		Internal = 0,
		[Description("External")]
		External = 1
	}

	/// <summary>A tax item is one rate or a group of rates.</summary>
	public enum TaxItemTypes
	{
		TaxItem = 0,
		TaxGroup = 1
	}

	/// <summary>Which products a product query returns.</summary>
	public enum QueryType
	{
		All = -1
	}

	/// <summary>Products linked to income or to expense accounts.</summary>
	public enum CBIncomeExpenseLinkType
	{
		Income = 1,
		Expense = 2
	}

	/// <summary>Kinds of bank account.</summary>
	public enum AccountTypes
	{
		Checking = 1
	}

	/// <summary>Sub accounts of the trust fund.</summary>
	public enum FundSubAccount
	{
		MixedOrUndefined = 0,
		BankTransfers = -2
	}

	/// <summary>Categories of payment credit types.</summary>
	public enum PaymentTypeCategories
	{
		Payment = 0,
		Retainer = 1,
		Transfer = 2,
		Adjustment = 3
	}

	/// <summary>How vendor bills are paid; the description is the stored payment type.</summary>
	public enum BillingPaymentTypes
	{
		[Description("Check")]
		Check = 0
	}

	/// <summary>Where an unallocated payment is kept; the description is the stored text.</summary>
	public enum PaymentUnallocatedObjectType
	{
		[Description("Trust Account")]
		TrustAccount = 0
	}

	/// <summary>Which records a payment is taken for.</summary>
	public enum PaymentClientTypes
	{
		Contact = 0,
		ContactClientAndMatter = 1
	}

	/// <summary>Whether a statement of account lists the history bill.</summary>
	public enum HistoryBillStatementOfAccountSetting
	{
		None = 0,
		HistoryBill = 1
	}

	/// <summary>The accounts a payment processor account serves.</summary>
	[Flags]
	public enum PaymentProcessorAccountType
	{
		Operating = 1,
		Trust = 2,
		Both = Operating | Trust,
		TrustAccount = Trust,
		DisbursementOnlyAccount = 4
	}

	/// <summary>Objects an e-bill value is read from.</summary>
	public enum EBillSettingsObject
	{
		Invoice = 30,
		LineItem = 32
	}

	/// <summary>E-bill file formats.</summary>
	public enum EBillFormats
	{
		LEDES_98B_UTBMS,
		LEDES_98B_UTBMS_TIMEKEEPER,
		LEDES_98B_UTBMS_SUPACT,
		LEDES_98B_UTBMS_REFNO,
		LEDES_98BI,
		LSS,
		LEDES_2000,
		LEDES_20_CAPITALS,
		LEDES_20_CAPITALS_ADDENDUM,
		LEDES_98B_UTBMS_EXPENSE,
		LEDES_98B_UTBMS_WORKCODE
	}

	/// <summary>A kind of e-bill validation error.</summary>
	public class EBillValidationType
	{
		public static readonly Guid RequiredTypeId = new Guid("8d5a3c61-2f0b-4c1e-9a57-1b0e6f6d2a01");
		public static readonly Guid MaxLengthTypeId = new Guid("8d5a3c61-2f0b-4c1e-9a57-1b0e6f6d2a02");

		public Guid TypeId { get; set; }
		public string Description { get; set; }

		/// <summary>All kinds, to list the distinct errors of a validation.</summary>
		public static readonly System.Collections.Generic.List<EBillValidationType> ValidationTypes = new System.Collections.Generic.List<EBillValidationType>
		{
			new EBillValidationType { TypeId = RequiredTypeId, Description = "A required value is empty." },
			new EBillValidationType { TypeId = MaxLengthTypeId, Description = "A value is longer than its column allows." }
		};
	}
}

namespace Torlaro
{
	/// <summary>Fields of an invoice (object 30) that the invoice screens read.</summary>
	public enum InvoiceField
	{
		InvoiceName = 3001,
		InvoiceNumber = 3002,
		IssueDate = 3003,
		StartDate = 3004,
		EndDate = 3005,
		EmailMessage = 3006,
		TaxItem = 3007,
		IsFlatRate = MesaUtilities.CBInvoiceFields.FlatRate,
		UseFlatRateSummary = MesaUtilities.CBInvoiceFields.FlatRateFeesCheck,
		PostFlatRateSummary = MesaUtilities.CBInvoiceFields.FlatRateNotes,
		PostFlatRateFeeTotal = MesaUtilities.CBInvoiceFields.FlatRateFeeTotal,
		Provider_FirmName = 3030,
		Provider_EmailAddress = 3031,
		Provider_PhoneNumber = 3032,
		Provider_BillingEmail = 3033,
		InvoiceTotal = 3054
	}
}
