/*
 * Holds plain data classes and enums for account transactions, billing settings, payments, Stripe
 * requests and replies, e-billing exports, charts, grids, formulas, checklists and workflow
 * settings. The classes are marked [Serializable] and have no behavior beyond property
 * initializers and the DisplayedKey fallback getter. Several shapes nest: a CBChartModel holds
 * CBChartRole and CBChartMeasureRole values, a PaymentCredit holds distribution, invoice and
 * unallocated lists, CbGridSettings holds a GridColumn list, and a Stripe setup intent reaches
 * CBStripeMicrodeposits through CBStripeNextAction. Nothing here fills these objects or checks
 * that related fields agree, so callers must keep them consistent. Properties with no initializer
 * start at their type's default: null, Guid.Empty, DateTime.MinValue, 0 or false.
 */
using System;
using System.Collections.Generic;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities
{
	/// <summary>
	/// Pairs raw ids with display names (MatterId with MatterName, BankAccountId with
	/// BankAccountName and so on). Nothing in the class keeps a name in step with its id, so
	/// whoever fills one should fill the other.
	/// </summary>
	[Serializable]
	public class AccountTransaction
	{
		public Guid TransactionId { get; set; }
		public string TransactionType { get; set; }
		public DateTime PostedDate { get; set; }
		/// <summary>
		/// Credit and debit are separate decimals that both default to 0, and no net figure is
		/// derived from them here.
		/// </summary>
		public decimal CreditAmount { get; set; }
		public decimal DebitAmount { get; set; }
		public string MethodType { get; set; }
		public string PayTo { get; set; }
		/// <summary>
		/// PaymentId through LiabilityAccountId are nullable, so an absent link is null. MatterId,
		/// InvoiceId, ContactId and CategoryId below are plain Guids that read Guid.Empty when
		/// unset, so a check for a missing link must test the form that property uses.
		/// </summary>
		public Guid? PaymentId { get; set; }
		public Guid? RelatedTransactionId { get; set; }
		public Guid? ReversalOf { get; set; }
		public Guid? TrustCheckGuid { get; set; }
		public int? BankAccountId { get; set; }
		public int? LiabilityAccountId { get; set; }
		public string PlaidTransactionId { get; set; }
		public bool IsRetainerTrustAccount { get; set; }
		public Guid MatterId { get; set; }
		public Guid InvoiceId { get; set; }
		public Guid ContactId { get; set; }
		public int TrustAccountId { get; set; }
		public Guid CategoryId { get; set; }
		public string Description { get; set; }
		public string MatterName { get; set; }
		public string InvoiceName { get; set; }
		public string ContactName { get; set; }
		public string RelatedTransactionName { get; set; }
		public bool Voided { get; set; }
		public Guid PostedInvoice { get; set; }
		public Guid DepositId { get; set; }
		public string BankAccountName { get; set; }
		public string LiabilityAccountName { get; set; }
		public string TrustAccountName { get; set; }
		public string TrustCheckName { get; set; }
		public bool TrustCheckToBePrinted { get; set; }
		/// <summary>
		/// This is nullable, unlike PaymentCredit.CBPaymentsSettled, which is a plain DateTime and
		/// reads DateTime.MinValue when never set.
		/// </summary>
		public DateTime? CBPaymentsSettled { get; set; }
	}

	[Serializable]
	public partial class ActivityFilter
	{
		public bool FindInactive { get; set; }
		public bool FindCompleted { get; set; }
		public string UserIDs { get; set; }
		public string SubtypeFilter { get; set; }
		public string PriorityFilter { get; set; }
		/// <summary>
		/// Both bounds are non-nullable, so a filter built without them carries DateTime.MinValue
		/// for each, and the range then ends at MinValue.
		/// </summary>
		public DateTime StartDateTime { get; set; }
		public DateTime EndDateTime { get; set; }
	}

	[Serializable]
	public class AllBillingSettings
	{
		public TimeSheetSettings TimeSheetSettings { get; set; }
		public bool HideRates { get; set; }
		public bool AllowUnappliedVendorPayment { get; set; }
		/// <summary>
		/// Both dates read DateTime.MinValue until set, and nothing here checks that OpeningDate
		/// comes before ClosingDate.
		/// </summary>
		public DateTime OpeningDate { get; set; }
		public DateTime ClosingDate { get; set; }
		public string PaymentVendorLabel { get; set; }
		/// <summary>
		/// InvoiceSettings and VendorSettings share the InvoicePrintSettings type but are separate
		/// properties, each null until assigned.
		/// </summary>
		public InvoiceModels.InvoicePrintSettings InvoiceSettings { get; set; }
		public InvoiceModels.InvoicePrintSettings VendorSettings { get; set; }
		public bool IncludeAccounting { get; set; }
		public bool AccountingTurnedOn { get; set; }
		public int EntryBillableLookup { get; set; }
		public int BillableObjectClientField { get; set; }
		public PaymentClientTypes PaymentClientType { get; set; }
		/// <summary>
		/// This starts as a new LineItemFields whose three item types are -1, so a freshly built
		/// settings object has a non-null LineItemFields that reports each field as not configured.
		/// Assigning null later removes that guarantee.
		/// </summary>
		public LineItemFields LineItemFields { get; set; } = new LineItemFields();
	}

	public enum BillableEventType
	{
	}

	[Serializable]
	public class BillHistoryEntryFilter
	{
		public HistoryBillStatementOfAccountSetting HistoryBillStatementOfAccountSetting { get; set; }
		/// <summary>
		/// Start and end entry dates default to DateTime.MinValue, and nothing here orders them.
		/// </summary>
		public DateTime StartEntryDate { get; set; }
		public DateTime EndEntryDate { get; set; }
		public bool ShowTimeKeeperSummary { get; set; }
		public bool ShowExpenseSummary { get; set; }
		public bool ShowPhaseSummary { get; set; }
	}

	[Serializable]
	public class BillingSettings
	{
	}

	[Serializable]
	public class CBAccount
	{
	}

	[Serializable]
	public class CBChartMeasureRole
	{
		/// <summary>
		/// ChartId and ColumnId repeat those on CBChartRole, so a measure names its chart and
		/// column itself rather than through the CBChartModel that holds it.
		/// </summary>
		public Guid ChartId { get; set; }
		public int ColumnId { get; set; }
		public int ChartRole { get; set; }
		public int MeasureAggregate { get; set; }
		public int SortOrder { get; set; }
	}

	[Serializable]
	public class CBChartModel
	{
		/// <summary>
		/// Category and SubCategory use the same CBChartRole shape. HasSubCategory is stored on its
		/// own, and nothing ties it to whether SubCategory is null.
		/// </summary>
		public CBChartRole Category { get; set; }
		public bool HasSubCategory { get; set; }
		public CBChartRole SubCategory { get; set; }
		/// <summary>
		/// Because this is declared as IEnumerable, it may hold a lazy sequence that runs again on
		/// each enumeration. For [Serializable]-based formatters, the concrete object assigned must
		/// itself be serializable.
		/// </summary>
		public IEnumerable<CBChartMeasureRole> MeasuredBy { get; set; }
	}

	[Serializable]
	public class CBChartRole
	{
		public string FieldId { get; set; }
		public Guid ChartId { get; set; }
		public int ColumnId { get; set; }
		public int ChartRole { get; set; }
		public int DateFrequencyInterval { get; set; }
		public int DateFrequency { get; set; }
	}

	[Serializable]
	public partial class CBCustomizeListModel
	{
		public TabularViewType ViewType { get; set; }
		public ListDefault ListDefaultType { get; set; }
		public SortDirection SortDirection { get; set; }
		public string GridName { get; set; }
		public bool CanSetSystemDefaults { get; set; }
		public int CustomViewId { get; set; }
		public int ObjectType { get; set; }
		public string TitleId { get; set; }
		public string TitleFieldName { get; set; }
		public string SortFieldId { get; set; }
		public string SortFieldName { get; set; }
		public string[] SubtitleIds { get; set; }
		/// <summary>
		/// SubtitleIds and SubTitleFieldNames are parallel arrays, and nothing here makes them the
		/// same length, so code pairing them by index should check both bounds.
		/// </summary>
		public string[] SubTitleFieldNames { get; set; }
	}

	[Serializable]
	public class CBFieldData
	{
		public string FieldID { get; set; }
		public bool Search { get; set; }
		public int ItemType { get; set; }
		public int LookupType { get; set; }
		public string DataType { get; set; }
	}

	[Serializable]
	public class CbGridSettings
	{
		/// <summary>
		/// The list is null until assigned. The grid settings on CBInvoiceSettings and
		/// CBVendorBillSettings each wrap one of these column lists.
		/// </summary>
		public List<GridColumn> Columns { get; set; }
	}

	[Serializable]
	public class CBMailLogMessage
	{
		public int Type { get; set; }
		public string Message { get; set; }
		public DateTime LogTime { get; set; }
	}

	[Serializable]
	public class CBNavBarItem
	{
		public int ObjectType { get; set; }
		public bool IsBillable { get; set; }
	}

	[Serializable]
	public class CBObjectData
	{
		public string ID { get; set; }
		public string Name { get; set; }
	}

	[Serializable]
	public class CBReminder
	{
		public Guid ActivityId { get; set; }
		public Guid ObjectId { get; set; }
		public Guid UserId { get; set; }
		public bool Email { get; set; }
		public bool Popup { get; set; }
		public DateTime ReminderDateTime { get; set; }
		public DateTime PriorTime { get; set; }
		public string PriorIncrement { get; set; }
	}

	[Serializable]
	public class CBSettingsGroup
	{
		public List<CBSettingItem> Settings { get; set; }
	}

	[Serializable]
	public class CBSettingItem
	{
		public string SettingKey { get; set; }
		/// <summary>
		/// Because this is typed as object, any value fits but readers must cast it back. Under
		/// [Serializable]-based formatters, the value's runtime type must be serializable too, or
		/// serializing the settings group throws.
		/// </summary>
		public object Value { get; set; }
	}

	[Serializable]
	public class CBStripeCharge
	{
		public string Status { get; set; }
		public string FailureMessage { get; set; }
	}

	[Serializable]
	public class CBStripeCustomer
	{
		public string Id { get; set; }
	}

	[Serializable]
	public class CBStripePaymentIntent
	{
		public string Id { get; set; }
		public string Status { get; set; }
		public string LatestChargeId { get; set; }
	}

	[Serializable]
	public class CBStripePaymentMethod
	{
		public string Type { get; set; }
		public string Id { get; set; }
		public CBStripeBillingDetails BillingDetails { get; set; }
		public CBStripeCard Card { get; set; }
		/// <summary>
		/// This uses the same CBStripeCard type as Card, so a bank account is described by the same
		/// DisplayBrand and Last4 pair.
		/// </summary>
		public CBStripeCard UsBankAccount { get; set; }
	}

	/// <summary>Who pays with a Stripe payment method.</summary>
	[Serializable]
	public class CBStripeBillingDetails
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
	}

	/// <summary>The card or bank account of a Stripe payment method, as the receipt shows it.</summary>
	[Serializable]
	public class CBStripeCard
	{
		public string DisplayBrand { get; set; }
		public string Last4 { get; set; }
	}

	/// <summary>What a Stripe setup intent still needs before it can be used.</summary>
	[Serializable]
	public class CBStripeNextAction
	{
		public string Type { get; set; }
		public CBStripeMicrodeposits VerifyWithMicrodeposits { get; set; }
	}

	[Serializable]
	public class CBStripeMicrodeposits
	{
		public string MicrodepositType { get; set; }
	}

	[Serializable]
	public class CBStripeSetupIntent
	{
		public string Status { get; set; }
		public DateTime Created { get; set; }
		/// <summary>
		/// NextAction is null until assigned, and VerifyWithMicrodeposits is a second nested level.
		/// Reading the microdeposit type needs a null check on both.
		/// </summary>
		public CBStripeNextAction NextAction { get; set; }
		public string PaymentMethodId { get; set; }
		public string CustomerId { get; set; }
		/// <summary>
		/// This dictionary and the one on CreatePaymentIntentRequest map string keys to string
		/// values only, so numbers and dates have to be written as text.
		/// </summary>
		public Dictionary<string, string> Metadata { get; set; }
	}

	[Serializable]
	public class CBStripeTransfer
	{
	}

	[Serializable]
	public class CBTenant
	{
	}

	[Serializable]
	public class CreatePaymentIntentRequest
	{
		/// <summary>
		/// Amount is a decimal, and the class does no rounding or unit conversion of it.
		/// </summary>
		public decimal Amount { get; set; }
		public string Currency { get; set; }
		public string PaymentMethodId { get; set; }
		public Dictionary<string, string> Metadata { get; set; }
		public string AccountId { get; set; }
		public string SelectedPaymentMethod { get; set; }
		public string Customer { get; set; }
	}

	[Serializable]
	public class CreatePaymentMethodRequest
	{
		public string CustomerId { get; set; }
		public string PaymentMethodId { get; set; }
		public string ConnectedAccountId { get; set; }
	}

	[Serializable]
	public class CreateTransferRequest
	{
	}

	[Serializable]
	public class CreateUpdateStripeCustomerRequest
	{
		public string CustomerId { get; set; }
		public string Name { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string ConnectedAccountId { get; set; }
		public bool UpdateNameIfExist { get; set; }
	}

	[Serializable]
	public class DocuSignAccessToken
	{
		/// <summary>
		/// The property names are lower case with underscores, matching the field names of an OAuth
		/// 2.0 token response. A serializer that maps JSON by exact name fills them without extra
		/// attributes. expires_in is held as a string.
		/// </summary>
		public string access_token { get; set; }
		public string token_type { get; set; }
		public string refresh_token { get; set; }
		public string expires_in { get; set; }
	}

	public enum DocuSignDocumentStatus
	{
	}

	[Serializable]
	public class EBillExportColumn
	{
		/// <summary>
		/// RowIndex is stored on each column as well as on its EBillExportRow. Nothing keeps the
		/// two in step, so code that builds rows should set both.
		/// </summary>
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }
		public string ColumnValue { get; set; }
	}

	[Serializable]
	public class EBillExportRow
	{
		public int RowIndex { get; set; }
		/// <summary>
		/// Columns starts as an empty list, so columns can be added straight away without a null
		/// check.
		/// </summary>
		public List<EBillExportColumn> Columns { get; set; } = new List<EBillExportColumn>();
	}

	[Serializable]
	public class EBillingClient
	{
		public string ClientId { get; set; }
		public string ClientName { get; set; }
		public string VendorName { get; set; }
	}

	[Serializable]
	public class EBillResult
	{
		public string FileName { get; set; }
		public string GeneralErrorMessage { get; set; }
		/// <summary>Valid until a check fails; the processors only ever set it to false.</summary>
		public bool IsValid { get; set; } = true;
		/// <summary>
		/// Errors starts empty, while DistinctErrors on the next line has no initializer and stays
		/// null until assigned, so readers of DistinctErrors need a null check.
		/// </summary>
		public List<EBillValidationError> Errors { get; set; } = new List<EBillValidationError>();
		public List<EBillValidationType> DistinctErrors { get; set; }
		public string FileData { get; set; }
	}

	[Serializable]
	public class EBillSetting : Models.IEntityObject
	{
		public EBillFormats Format { get; set; }
		public string Extension { get; set; }
		/// <summary>
		/// Settings is null until assigned, so a new EBillSetting has no values to iterate.
		/// </summary>
		public List<EbillSettingsValue> Settings { get; set; }
	}

	[Serializable]
	public partial class EbillSettingsValue
	{
		public string Key { get; set; }
		public string TorlaroSettingKey { get; set; }
	}

	[Serializable]
	public partial class EBillSettingsValueView
	{
		public string DataType { get; set; }
		public string TextValue { get; set; }
		public int ObjectType { get; set; }
		public string FieldId { get; set; }
		public string Key { get; set; }
		public string FriendlyName { get; set; }
		public string ToolTip { get; set; }
		public bool IsRequired { get; set; }
		/// <summary>
		/// This is the backing field for DisplayedKey, and a null or empty value makes the getter
		/// return Key. With Key "Rate" and nothing set here, the column is named "Rate". Assigning
		/// "" restores that fallback rather than producing an empty name.
		/// </summary>
		string _displayedKey;
		/// <summary>The column name written to the file: the configured name, else the key.</summary>
		public string DisplayedKey { get { return string.IsNullOrEmpty(_displayedKey) ? Key : _displayedKey; } set { _displayedKey = value; } }
		/// <summary>
		/// This is nullable, so an unset length (null) stays distinct from a length of 0.
		/// </summary>
		public int? MaxLength { get; set; }
		public string FormatString { get; set; }
	}

	[Serializable]
	public partial class EBillValidationError
	{
		public Guid ErrorTypeId { get; set; }
	}

	[Serializable]
	public class EventAttendeeResponse
	{
		public string OutlookEmail { get; set; }
		public int InvitationResponse { get; set; }
	}

	[Serializable]
	public class ExagoDataObjectFieldModel
	{
		public string FieldId { get; set; }
		public string DataObjectName { get; set; }
		public string ExagoFieldType { get; set; }
		public string FieldDisplayName { get; set; }
		public string FieldName { get; set; }
		/// <summary>
		/// IncludedInExago appears both on each field and on its ExagoDataObjectModel, and the two
		/// flags are separate values that nothing here reconciles.
		/// </summary>
		public bool IncludedInExago { get; set; }
		public bool IsReadonly { get; set; }
	}

	[Serializable]
	public class ExagoDataObjectModel
	{
		public string DataObjectName { get; set; }
		public int ObjectType { get; set; }
		public string DataObjectDisplayName { get; set; }
		public bool IncludedInExago { get; set; }
		public List<string> DataDomains { get; set; }
		public List<ExagoDataObjectFieldModel> Columns { get; set; }
	}

	[Serializable]
	public class FeatureFlagModel
	{
	}

	[Serializable]
	public class FormulaArgumentModel
	{
		/// <summary>
		/// Ordinal here and Position on each chain link are plain ints. Nothing here sorts
		/// Arguments or FieldChain by them, so list order and these numbers are independent.
		/// </summary>
		public int Ordinal { get; set; }
		public int Aggregate { get; set; }
		public int StoredQueryId { get; set; }
		public List<FormulaFieldChainModel> FieldChain { get; set; }
	}

	[Serializable]
	public class FormulaFieldChainModel
	{
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public int Position { get; set; }
	}

	[Serializable]
	public partial class FormulaModel
	{
		public int ID { get; set; }
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		public string ObjectName { get; set; }
		public string FieldName { get; set; }
		public string Formula { get; set; }
		public int BlankHandling { get; set; }
		/// <summary>
		/// Arguments is null until assigned, and Error and BlankHandling default to 0.
		/// </summary>
		public List<FormulaArgumentModel> Arguments { get; set; }
		public int Error { get; set; }
	}

	[Serializable]
	public partial class GridColumn
	{
		public string FieldId { get; set; }
		public string DataField { get; set; }
		public string DataType { get; set; }
		public string Label { get; set; }
		public string LinkNameProperty { get; set; }
		public string LinkTypeProperty { get; set; }
		public string Hide { get; set; }
		public string Printable { get; set; }
		public string LabelAlign { get; set; }
		public string ValueAlign { get; set; }
		public string Format { get; set; }
		public string GridFieldName { get; set; }
		public string PaymentDetailFieldId { get; set; }
		public string CreditDetailFieldId { get; set; }
		public string InvoiceDetailFieldId { get; set; }
	}

	[Serializable]
	public class IManageUserTokenModel
	{
	}

	[Serializable]
	public class Invoice
	{
		public Guid InvoiceId { get; set; }
		public decimal TotalAmount { get; set; }
		/// <summary>
		/// TotalAmount, Balance and PaymentsAmount are stored separately, and nothing here derives
		/// Balance. An invoice of 500 with 200 paid shows a balance of 300 only if whoever fills it
		/// sets Balance to 300.
		/// </summary>
		public decimal Balance { get; set; }
		public decimal PaymentsAmount { get; set; }
		public bool IsPosted { get; set; }
		/// <summary>
		/// MatterId is nullable here, unlike AccountTransaction.MatterId, which reads Guid.Empty
		/// when unset.
		/// </summary>
		public Guid? MatterId { get; set; }
		public DateTime IssueDate { get; set; }
		public string InvoiceNumber { get; set; }
	}

	[Serializable]
	public class KanbanChecklistItem
	{
		public Guid ItemId { get; set; }
		public Guid CheckListId { get; set; }
		public string ItemText { get; set; }
		public int Position { get; set; }
		/// <summary>
		/// IsComplete defaults to false, so a new checklist item starts incomplete.
		/// </summary>
		public bool IsComplete { get; set; }
	}

	[Serializable]
	public class KanbanChecklistModel
	{
		public Guid ChecklistId { get; set; }
		public Guid ActivityId { get; set; }
		public string ChecklistName { get; set; }
		public int Position { get; set; }
		public bool HideCompleted { get; set; }
	}

	[Serializable]
	public class LineItemConfig
	{
		/// <summary>
		/// Each property here is an int that defaults to 0, unlike LineItemFields, whose item types
		/// default to -1. Code that treats -1 as not configured would read an unset entry here as
		/// 0.
		/// </summary>
		public int Class { get; set; }
		public int Description { get; set; }
		public int IsTaxable { get; set; }
		public int IsFlatRate { get; set; }
		public int Price { get; set; }
		public int ActualPrice { get; set; }
		public int ProductId { get; set; }
		public int LocationId { get; set; }
		public int Quantity { get; set; }
		public int ActualQuantity { get; set; }
		public int Date { get; set; }
		public int Total { get; set; }
		public int IsNonBillable { get; set; }
		public int HideFromInvoice { get; set; }
		public int LinkedObjectId { get; set; }
		public int AccountId { get; set; }
		public int CategoryId { get; set; }
		public int DocumentId { get; set; }
		public int SendWithBill { get; set; }
		public int CreditQuantity { get; set; }
		public int User { get; set; }
	}

	[Serializable]
	public partial class ListItem
	{
		public int ItemType { get; set; }
		/// <summary>
		/// Description and Subtitle are key-value collections rather than strings, and both are
		/// null until assigned.
		/// </summary>
		public CBKeyValuePairCollection Description { get; set; }
		public CBKeyValuePairCollection Subtitle { get; set; }
		public Mesa.CBFieldCollection More { get; set; }
	}

	[Serializable]
	public class LocationCodeModel
	{
		public Guid LocationId { get; set; }
		public string LocationName { get; set; }
		public int ProductType { get; set; }
	}

	[Serializable]
	public class MailMergeTemplate
	{
	}

	[Serializable]
	public class O365EventInstance
	{
		public string EventId { get; set; }
		public string ICalUid { get; set; }
		public string SeriesMasterEventId { get; set; }
		/// <summary>
		/// RecurrenceIndex defaults to 0, and nothing here sets it from OccurrenceDate.
		/// </summary>
		public int RecurrenceIndex { get; set; }
		public DateTime SyncDate { get; set; }
		public DateTime OccurrenceDate { get; set; }
	}

	[Serializable]
	public class ObjectTypeDefaultColumn
	{
		public string FieldId { get; set; }
		public int SortOrder { get; set; }
	}

	[Serializable]
	public class ObjectTypeField
	{
	}

	[Serializable]
	public class ObjectTypeName
	{
	}

	[Serializable]
	public class OccurrenceModel
	{
		public Guid activityId { get; set; }
		public string activityName { get; set; }
		public DateTime activityStart { get; set; }
		public DateTime activityEnd { get; set; }
		public DateTime occurrenceStartDate { get; set; }
		public DateTime occurrenceEndDate { get; set; }
		public int type { get; set; }
		/// <summary>
		/// IsDst defaults to false.
		/// </summary>
		public bool IsDst { get; set; }
	}

	[Serializable]
	public class PaymentCredit
	{
		public DateTime DateReceived { get; set; }
		public Guid BillableObjectId { get; set; }
		public Guid ClientId { get; set; }
		/// <summary>
		/// Amount, ConvenienceFee and ConvenienceFeeTax are separate decimals. Nothing here sums
		/// them or checks that Distributions add up to Amount.
		/// </summary>
		public decimal Amount { get; set; }
		public string Notes { get; set; }
		/// <summary>
		/// Distributions, Invoices and PaymentsUnallocated are each null until assigned, so a new
		/// PaymentCredit has none of the three lists.
		/// </summary>
		public List<PaymentCreditDistribution> Distributions { get; set; }
		public string ReferenceNumber { get; set; }
		public string ReceivedFrom { get; set; }
		/// <summary>
		/// This is a plain DateTime, so an unset value reads DateTime.MinValue rather than null.
		/// </summary>
		public DateTime CBPaymentsSettled { get; set; }
		public string PaymentCreditType { get; set; }
		public int AccountId { get; set; }
		public decimal ConvenienceFee { get; set; }
		public int ConvenienceFeeAccountId { get; set; }
		public decimal ConvenienceFeeTax { get; set; }
		public int ConvenienceFeeTaxAccountId { get; set; }
		public PaymentTypeCategories PaymentCreditTypeCategory { get; set; }
		public int TrustAccountId { get; set; }
		public Guid Id { get; set; }
		public List<PaymentInvoice> Invoices { get; set; }
		public int RefundedAmount { get; set; }
		/// <summary>
		/// ReversalOf is a plain Guid here and reads Guid.Empty when unset, while
		/// AccountTransaction.ReversalOf is nullable.
		/// </summary>
		public Guid ReversalOf { get; set; }
		/// <summary>
		/// This is nullable, so an absent transfer is null, unlike DepositId and ReversalId, which
		/// read Guid.Empty.
		/// </summary>
		public Guid? TrustBankTransferId { get; set; }
		public Guid DepositId { get; set; }
		public List<PaymentUnallocated> PaymentsUnallocated { get; set; }
		public Guid ReversalId { get; set; }
	}

	[Serializable]
	public class PaymentCreditDistribution
	{
		public decimal Amount { get; set; }
		public Guid InvoiceId { get; set; }
		public bool IsManuallyAllocated { get; set; }
		public Guid Id { get; set; }
		/// <summary>
		/// Allocations is null until assigned, and TaxAllocation and InterestAllocation default to
		/// 0.
		/// </summary>
		public List<PaymentDistributionAllocation> Allocations { get; set; }
		public Guid CategoryId { get; set; }
		public Guid PaymentCreditId { get; set; }
		public bool UpdateAllocations { get; set; }
		public bool SkipAutoAllocation { get; set; }
		public DateTime DistributionDate { get; set; }
		public bool IsLocked { get; set; }
		public int TaxAllocation { get; set; }
		public int InterestAllocation { get; set; }
	}

	[Serializable]
	public class PaymentInvoice
	{
		public Guid PaymentDistributionId { get; set; }
		public decimal AmountBalance { get; set; }
		public bool IsPosted { get; set; }
		public DateTime IssueDate { get; set; }
		public Guid Id { get; set; }
		public Guid CategoryId { get; set; }
	}

	/// <summary>The online payment processor a firm uses (server setting "PaymentProcessor").</summary>
	public enum PaymentProcessor
	{
		/// <summary>
		/// Values follow declaration order from 0, so NoProcessor is 0 and is what an unset
		/// ActiveProcessor reads. CBPayments is 4, and inserting a member above it would change
		/// that number for any value already stored as an integer.
		/// </summary>
		NoProcessor,
		Stripe,
		LawPay,
		Payrix,
		CBPayments
	}

	[Serializable]
	public class PaymentProcessorSettings
	{
		/// <summary>
		/// Active defaults to false and ActiveProcessor to NoProcessor, so a new settings object
		/// describes no active processor.
		/// </summary>
		public bool Active { get; set; }
		public PaymentProcessor ActiveProcessor { get; set; }
		public string PublicKey { get; set; }
		public bool IsLive { get; set; }
		public PaymentProcessorAccountType AccountType { get; set; }
		/// <summary>
		/// RequiredFields and AllowedCountries are arrays that are null until assigned.
		/// </summary>
		public string[] RequiredFields { get; set; }
		public string CompanyInfo { get; set; }
		public string CompanyLogo { get; set; }
		public GeneralPaymentObjectSettings GeneralSettings { get; set; }
		public string[] AllowedCountries { get; set; }
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string DisburseFundsAccount { get; set; }
		public string DisburseFundsBankAccount { get; set; }
	}

	[Serializable]
	public class PaymentsReconciliationFilter
	{
	}

	public enum PaymentSubType
	{
	}

	[Serializable]
	public class PaymentTransactionTrackingModel
	{
		public string Processor { get; set; }
		public string TransactionId { get; set; }
		public string RelatedTransactionId { get; set; }
		public DateTime DateFunded { get; set; }
		public DateTime DateFundMoved { get; set; }
		public string ToAccountType { get; set; }
		public string TransactionStatus { get; set; }
		public string PaymentType { get; set; }
		public Guid BillableId { get; set; }
		public Guid InvoiceId { get; set; }
		public Guid PaymentId { get; set; }
		public decimal TransactionAmount { get; set; }
	}

	[Serializable]
	public class PaymentUnallocated
	{
		/// <summary>
		/// AccountId and Id are nullable ints, so a missing one is null rather than 0.
		/// </summary>
		public int? AccountId { get; set; }
		public Guid PaymentId { get; set; }
		public DateTime EntryDate { get; set; }
		public decimal Amount { get; set; }
		public string ObjectType { get; set; }
		public bool UpdatePrepaidAccountId { get; set; }
		public int? Id { get; set; }
		public Guid? ObjectId { get; set; }
		public bool IsRefunded { get; set; }
		public decimal Balance { get; set; }
		public Guid TrustMatterId { get; set; }
		/// <summary>
		/// Distributions uses the same PaymentCreditDistribution type as
		/// PaymentCredit.Distributions, so one distribution shape serves both.
		/// </summary>
		public List<PaymentCreditDistribution> Distributions { get; set; }
	}

	[Serializable]
	public partial class PlaidMatchModel
	{
		public string PlaidTransactionId { get; set; }
		public int MatchedAccountId { get; set; }
	}

	[Serializable]
	public class PlainPaymentModel
	{
		public string ReferenceNumber { get; set; }
		public string InvoiceNumber { get; set; }
		public DateTime PaymentDate { get; set; }
		public string ReceivedFrom { get; set; }
		public string ClientName { get; set; }
		public string ClientEmail { get; set; }
		public string BillNumber { get; set; }
		public string MatterNumber { get; set; }
		public string PaymentType { get; set; }
		public string Note { get; set; }
		public decimal Amount { get; set; }
		public decimal Fees { get; set; }
		/// <summary>
		/// Amount, Fees and TotalAmount are stored separately, and nothing here relates TotalAmount
		/// to the other two.
		/// </summary>
		public decimal TotalAmount { get; set; }
		public string PaymentStatus { get; set; }
	}

	[Serializable]
	public class PlainPaymentsSettings
	{
	}

	[Serializable]
	public class ProductModel
	{
		public Guid ObjectId { get; set; }
		/// <summary>
		/// IncomeAccount, ExpenseAccount and Category are key-value pairs rather than ids, and each
		/// is null until assigned.
		/// </summary>
		public CBKeyValuePair IncomeAccount { get; set; }
		public CBKeyValuePair ExpenseAccount { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public decimal Price { get; set; }
		public bool IsTaxable { get; set; }
		public int ProductType { get; set; }
		public int ExpenseType { get; set; }
		public CBKeyValuePair Category { get; set; }
		public string LEDESCode { get; set; }
	}

	[Serializable]
	public class qbClassification
	{
	}

	[Serializable]
	public class QuickbooksAuthentication
	{
	}

	public enum QuickbooksExportTypes
	{
		/// <summary>
		/// PaymentCredits is the only member and equals 0, so a default-valued
		/// QuickbooksExportTypes is PaymentCredits.
		/// </summary>
		PaymentCredits
	}

	[Serializable]
	public class QuickbooksResult
	{
	}

	public enum QuickFormType
	{
		/// <summary>
		/// QuickFormMobile is 0 and so the default value, and QuickNewDoc is 1.
		/// </summary>
		QuickFormMobile,
		QuickNewDoc
	}

	[Serializable]
	public class ReconciliationRequestModel
	{
		public int PlainPaymentId { get; set; }
		public Guid ClientObjectId { get; set; }
		public Guid MatterObjectId { get; set; }
		public Guid BillObjectId { get; set; }
		public bool NewClientCreated { get; set; }
		/// <summary>
		/// The three Cancel flags sit beside their object ids but are independent of them, and all
		/// default to false.
		/// </summary>
		public bool CancelClientObjectId { get; set; }
		public bool CancelMatterObjectId { get; set; }
		public bool CancelBillObjectId { get; set; }
	}

	[Serializable]
	public class RevenueAndCommissionsReportLine
	{
		public decimal CommissionAmount { get; set; }
		public Guid CommissionUserId { get; set; }
		/// <summary>
		/// This is nullable, unlike the other amounts, so a line with no collected fees (null)
		/// stays distinct from one with 0.
		/// </summary>
		public decimal? ProfessionalFeesCollected { get; set; }
		public decimal TotalRevenueAmount { get; set; }
	}

	[Serializable]
	public class SharepointMatterModel
	{
	}

	[Serializable]
	public class StripeAccountResponse
	{
		public string Id { get; set; }
	}

	[Serializable]
	public class StripeSettings
	{
		public string UserPublicKey { get; set; }
		public string UserId { get; set; }
		public bool IsLive { get; set; }
		public bool UseTrustAccount { get; set; }
		public bool ValidateZipCode { get; set; }
		public string CompanyName { get; set; }
		public string CompanyLogo { get; set; }
		public bool SaveKey { get; set; }
	}

	[Serializable]
	public class TrustAccount
	{
		/// <summary>
		/// Nothing here keeps IsDefault true on only one account.
		/// </summary>
		public bool IsDefault { get; set; }
		public string Name { get; set; }
		public bool IsRetainer { get; set; }
		public int TrustAccountId { get; set; }
		public Guid MatterId { get; set; }
	}

	public enum TrustTransactionTypes
	{
		/// <summary>
		/// Members number from 0 in declaration order, so Replenishment is 0 and Transfer is 5, and
		/// a default-valued TrustTransactionTypes reads Replenishment.
		/// </summary>
		Replenishment,
		Payment,
		DisbursementVendor,
		LiabilityCredit,
		LiabilityDebit,
		Transfer
	}

	[Serializable]
	public class UserActionRecordSecurityModel
	{
		public Guid ObjectId { get; set; }
		public int ObjectType { get; set; }
		public string RightsToCheck { get; set; }
		/// <summary>
		/// IsAuthorized defaults to false, so a model that is never filled in reads as not
		/// authorized.
		/// </summary>
		public bool IsAuthorized { get; set; }
	}

	[Serializable]
	public class WorkflowFieldDetails
	{
		public int workflownodeid { get; set; }
		public string workflowcommandid { get; set; }
		public int fieldid { get; set; }
		public int fieldchildid { get; set; }
		public int valuechildfieldid { get; set; }
		public int lookupvaluechildfieldid { get; set; }
		public int valuefieldid { get; set; }
		public int lookupfieldid { get; set; }
		public int lookupvaluefieldid { get; set; }
		public string valuetext { get; set; }
		/// <summary>
		/// incrementTimeQty and incrementTimeUnit are separate ints that default to 0, so an unset
		/// pair carries a quantity of 0.
		/// </summary>
		public int incrementTimeQty { get; set; }
		public int incrementTimeUnit { get; set; }
		public int incrementValueFieldId { get; set; }
		public int incrementLookupFieldId { get; set; }
		public int incrementLookupValueFieldId { get; set; }
		public int incrementOperatorType { get; set; }
	}
}
