/*
 * Collects the serializable data models the application passes between its layers, together with
 * enums whose numbers come from declaration order. The models nest by reference. A CBChartResponse
 * holds a MesaChartSettingsBase whose ChartType picks a ChartType member. A FlotChartModel holds
 * axis, grid, info and series objects. A StoredQuery holds SearchCondition entries built on
 * LogicalOperator and SearchOperatorType, and CheckObjectModel reuses the vendor bill payment
 * distribution type. No method here computes anything: every property is an auto-property, so an
 * unset value keeps its type default unless an initializer sets one.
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
using MesaUtilities.VendorModels;

namespace Models
{
	[Serializable]
	public class AccountCategories
	{
	}

	[Serializable]
	public class AccountingHomeFilter
	{
	}

	[Serializable]
	public class AccountingHomeModel
	{
	}

	[Serializable]
	public class AccountingReportFilterSettingsList
	{
	}

	[Serializable]
	public class AccountingReportsFilterSettings
	{
	}

	[Serializable]
	public class AccountingSettingsModel
	{
	}

	[Serializable]
	public class AccountingTransaction
	{
	}

	[Serializable]
	public class AccountModel
	{
	}

	[Serializable]
	public class AccountModelLite
	{
	}

	[Serializable]
	public class AccountNumberSegmentModel
	{
	}

	[Serializable]
	public class AccountsPayableResult
	{
	}

	[Serializable]
	public class AccountsReceivableResult
	{
	}

	/// <summary>
	/// Its only member, All, has value 0, which is also default(AccountStatusFilter). A field of
	/// this type that is never set therefore reads as All.
	/// </summary>
	public enum AccountStatusFilter
	{
		All
	}

	[Serializable]
	public class AccountSubtypeModel
	{
	}

	[Serializable]
	public class AccountSummaryInfo
	{
	}

	[Serializable]
	public class AccountTypeModel
	{
		public int AccountTypeId { get; set; }
	}

	[Serializable]
	public class ActiveUserListViewModel
	{
	}

	[Serializable]
	public class Activity_O365Event
	{
	}

	[Serializable]
	public class ActivityAssignment
	{
	}

	[Serializable]
	public class ActivityFilterResult
	{
	}

	[Serializable]
	public class ActivityTask
	{
	}

	[Serializable]
	public class ActivityTaskPage
	{
	}

	[Serializable]
	public class ActivityUserFilter
	{
	}

	[Serializable]
	public class APCenterAtAGlanceModel
	{
	}

	[Serializable]
	public class APCenterFilter
	{
	}

	[Serializable]
	public class APReportDetail
	{
	}

	[Serializable]
	public class APReportFilter
	{
	}

	[Serializable]
	public class APReportSummary
	{
	}

	[Serializable]
	public class ARReportFilter
	{
	}

	[Serializable]
	public class ARReportPartialData
	{
		/// <summary>
		/// Null until assigned; each entry is one ARReportPartialRow.
		/// </summary>
		public List<ARReportPartialRow> Rows { get; set; }
	}

	/// <summary>
	/// One row of ARReportPartialData. Its ids are plain Guids and can never be null. Balance, the
	/// three totals, Trust and Retainer are decimal, while DaysDiff and InvoicePaymentType are
	/// ints.
	/// </summary>
	[Serializable]
	public class ARReportPartialRow
	{
		public Guid UniqueId { get; set; }
		public Guid InvoicePaymentId { get; set; }
		public int InvoicePaymentType { get; set; }
		public string Originators { get; set; }
		public decimal Balance { get; set; }
		public DateTime RelatedDate { get; set; }
		/// <summary>
		/// Stored as given; nothing here derives it from RelatedDate.
		/// </summary>
		public int DaysDiff { get; set; }
		public bool IsPayment { get; set; }
		public string Name { get; set; }
		public Guid TimekeeperRowGuid { get; set; }
		public Guid MatterId { get; set; }
		public string Matter { get; set; }
		public string Client { get; set; }
		public Guid ClientId { get; set; }
		public decimal FeeTotal { get; set; }
		public decimal ExpenseTotal { get; set; }
		public decimal BillTotal { get; set; }
		public string Timekeeper { get; set; }
		/// <summary>
		/// Spelled as it stands. Runtime serialization names the backing field after the property,
		/// so renaming it breaks reading of previously serialized rows.
		/// </summary>
		public string Attourney { get; set; }
		public decimal Trust { get; set; }
		public decimal Retainer { get; set; }
	}

	[Serializable]
	public class ARSweepBillableObject
	{
	}

	[Serializable]
	public class ARSweepBillingSettings
	{
	}

	[Serializable]
	public class AssignExpense
	{
	}

	[Serializable]
	public class AssignExpenseLineItem
	{
	}

	[Serializable]
	public class Attachable
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string AdditionalInfo { get; set; }
		public string ObjectName { get; set; }
		public int ObjectType { get; set; }
		public bool BeginGroup { get; set; }
		public int LinkedLevel { get; set; }
	}

	[Serializable]
	public class Attachment_SubmissionResult
	{
	}

	[Serializable]
	public class AutoIncrementSettings
	{
	}

	[Serializable]
	public class BalanceSheetReport
	{
	}

	[Serializable]
	public partial class BankAccountSecuritySettings
	{
	}

	[Serializable]
	public class BillableEventModel
	{
	}

	[Serializable]
	public class BillableEventsDashboardFilter
	{
	}

	[Serializable]
	public class BillableEventsRequest
	{
	}

	public enum BillableObject
	{
		/// <summary>
		/// Values run from 0 in declaration order: BILL_TO_CONTACT_FIELD is 0 and
		/// BILL_TO_ADDRESS_FIELD is 3. Inserting a member above another shifts that member's
		/// number.
		/// </summary>
		BILL_TO_CONTACT_FIELD,
		BILL_TO_COMPANY_FIELD,
		BILL_TO_PHONE_FIELD,
		BILL_TO_ADDRESS_FIELD
	}

	[Serializable]
	public class BillableTimer
	{
	}

	[Serializable]
	public class BillGenerationSettings
	{
	}

	[Serializable]
	public class BillingCodeAndFriendsSettingsModel
	{
	}

	[Serializable]
	public class BillingCodeMissingAccountModel
	{
	}

	[Serializable]
	public class BillingGroupModel
	{
	}

	public enum BillingHomePageViewMode
	{
	}

	[Serializable]
	public class BillingNames
	{
	}

	[Serializable]
	public class BillingRealizationReportFilter
	{
	}

	[Serializable]
	public class BillingRealizationReportLine
	{
	}

	[Serializable]
	public class BillingSettingsList
	{
	}

	[Serializable]
	public class BillingSplitModel
	{
	}

	[Serializable]
	public class BillingSystemSettings
	{
	}

	[Serializable]
	public class BillJournalReportFilter
	{
	}

	[Serializable]
	public class BillJournalReportLine
	{
	}

	[Serializable]
	public class BillPaymentOption
	{
		public PaymentOptions Option { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// A decimal; ConsolidatedBillPrintModel holds a list of these options.
		/// </summary>
		public decimal MaxAmount { get; set; }
		public bool CurrentBillOnly { get; set; }
	}

	[Serializable]
	public class BillsFilterSettings
	{
	}

	[Serializable]
	public class BillsFilterSettingsList
	{
	}

	[Serializable]
	public class BillTemplateSetting
	{
	}

	[Serializable]
	public class BillTemplateSystemSettings
	{
	}

	[Serializable]
	public class BillToFieldsSettings
	{
		/// <summary>
		/// Starts with a lowercase letter, as it stands, unlike the other properties here.
		/// </summary>
		public bool defaultedToMatterClientName { get; set; }
		public string BillToCompanyName { get; set; }
		public string BillToContactName { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string Address3 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Country { get; set; }
		public string BillToPhoneNumber { get; set; }
		public bool UseClientSettings { get; set; }
		/// <summary>
		/// NamesAreEmpty and AddressIsEmpty are stored flags, not computed from the strings above.
		/// Whoever fills the names or address must set them as well.
		/// </summary>
		public bool NamesAreEmpty { get; set; }
		public bool AddressIsEmpty { get; set; }
	}

	[Serializable]
	public class BusinessProfile
	{
		public string Name { get; set; }
		public string Url { get; set; }
	}

	[Serializable]
	public class CalendarFilterInfo
	{
	}

	[Serializable]
	public class CalendarFilterProfileModel
	{
	}

	[Serializable]
	public class CalendarReportFilter
	{
	}

	[Serializable]
	public class CalendarReportLine
	{
	}

	[Serializable]
	public class CategoryModel
	{
	}

	public enum CB_Scrapper_PhoneType
	{
	}

	public enum CB_Scrapper_Type
	{
	}

	public enum CB_selvavan_dataType
	{
		/// <summary>
		/// Has one member, COMPANY, with value 0, so default(CB_selvavan_dataType) is COMPANY.
		/// </summary>
		COMPANY
	}

	[Serializable]
	public class CBActivity
	{
	}

	[Serializable]
	public class CBActivityGroup
	{
	}

	[Serializable]
	public class CBChartFindResultsResponse
	{
		/// <summary>
		/// Lowercase names, as they stand; the count is an int set by the caller.
		/// </summary>
		public Guid resultSetId { get; set; }
		public int resultsCount { get; set; }
	}

	[Serializable]
	public class CBChartResponse
	{
		/// <summary>
		/// Its ChartType property selects one member of the ChartType enum.
		/// </summary>
		public MesaChartSettingsBase ChartSettings { get; set; }
		/// <summary>
		/// System.Data.DataTable supports runtime serialization, so the raw table and the chart
		/// table travel with the response.
		/// </summary>
		public System.Data.DataTable ChartDataTable { get; set; }
		public System.Data.DataTable ChartRawDataTable { get; set; }
	}

	[Serializable]
	public class CBColor
	{
	}

	[Serializable]
	public class CBCustomizeListSettings
	{
	}

	[Serializable]
	public class CBEditRelatedItems
	{
	}

	[Serializable]
	public class CBFileInfo
	{
	}

	[Serializable]
	public class CBFormCell
	{
	}

	[Serializable]
	public class CBFormField
	{
	}

	public enum CBFullTextSearchMethods
	{
	}

	[Serializable]
	public class CBGridDataRequest
	{
	}

	[Serializable]
	public class CBGridDataResponse
	{
	}

	[Serializable]
	public class CBGridFieldInformation
	{
	}

	[Serializable]
	public class CBGridRow
	{
		public Guid ObjectId { get; set; }
		public List<CBGridRowItem> RowItems { get; set; }
		/// <summary>
		/// A plain int; no enum of this file constrains its values.
		/// </summary>
		public int ChangeStatus { get; set; }
	}

	[Serializable]
	public class CBGridRowItem
	{
		public string FieldId { get; set; }
		public string FieldName { get; set; }
		/// <summary>
		/// Both DataValue and DisplayValue are strings, so typed data such as dates or numbers
		/// arrive here already formatted as text.
		/// </summary>
		public string DataValue { get; set; }
		public string DisplayValue { get; set; }
		public bool IsUTC { get; set; }
		public int ItemType { get; set; }
		public int LookupType { get; set; }
	}

	[Serializable]
	public class CBInfo
	{
		public JobOrderSearchSettings JobOrderSearchSettings { get; set; }
		public CBInvoiceSettings InvoiceSettings { get; set; }
		/// <summary>
		/// The only property here with an initializer. A new CBInfo has a CBVendorBillSettings
		/// instance while the other two properties start null.
		/// </summary>
		public CBVendorBillSettings VendorBillSettings { get; set; } = new CBVendorBillSettings();
	}

	[Serializable]
	public class CBItemListInfo
	{
	}

	[Serializable]
	public class CBNavBar
	{
		/// <summary>
		/// Null until assigned.
		/// </summary>
		public List<CBNavBarItem> ObjectTypes { get; set; }
	}

	[Serializable]
	public class CBObjectForm
	{
	}

	[Serializable]
	public class CBObjectInfo
	{
		/// <summary>
		/// ObjectId and ParentId are strings, while most ids in this file are Guids, so they need
		/// Guid.Parse or TryParse before they are compared with a Guid.
		/// </summary>
		public string ObjectId { get; set; }
		public int ObjectType { get; set; }
		public string ParentId { get; set; }
	}

	[Serializable]
	public class CBPaymentsAPIErrorReponse
	{
		public string Detail { get; set; }
	}

	[Serializable]
	public class CBTabBarOption
	{
	}

	[Serializable]
	public class CBUser
	{
	}

	[Serializable]
	public class CBUserSecuritySettings
	{
	}

	[Serializable]
	public class ChartWizardEditModel
	{
	}

	/// <summary>The chart kinds of the web charts (MesaChartSettingsBase.ChartType).</summary>
	public enum ChartType
	{
		/// <summary>
		/// vertBarChart is 0 and each later member adds 1. So pieChart is 24 and
		/// priorityPyramidLeak, the last of 33 members, is 32. Any value stored as a number shifts
		/// if a member is inserted or removed above it.
		/// </summary>
		vertBarChart,
		vertStackedBarChart,
		summaryVertBarChart,
		summaryVertStackedBarChart,
		horzBarChart,
		horzStackedBarChart,
		salesFunnelChart,
		salesFunnelStackedChart,
		funnelChart,
		funnelStackedChart,
		summaryHorzBarChart,
		summaryHorzStackedBarChart,
		lineChart,
		filledLine,
		velocityChart,
		filledLineVelocity,
		groupLineChart,
		groupFilledLineChart,
		lineAreaChart,
		lineAreaChartGroup,
		xyScatter,
		xyScatterGroup,
		xyLine,
		xyGroupLine,
		pieChart,
		funnelLargeStrongChart,
		donutChart,
		largeStrongDonutChart,
		pyramidChart,
		priorityPyramid,
		waspProductionChart,
		pyramidSectionRounded,
		priorityPyramidLeak
	}

	[Serializable]
	public class CheckInformation
	{
	}

	[Serializable]
	public class CheckObjectModel
	{
		public Guid CheckGuid { get; set; }
		public string Memo { get; set; }
		public string CheckNumber { get; set; }
		/// <summary>
		/// Nullable, so null, true and false are three distinct states.
		/// </summary>
		public bool? ToBePrinted { get; set; }
		public string Address { get; set; }
		public CBKeyValuePair Payee { get; set; }
		public string PlaidTransactionId { get; set; }
		public Guid VoidOf { get; set; }
		/// <summary>
		/// A string, while TrustBankTransferSaveModel.TransferDate is a DateTime; turning it into a
		/// date depends on the text format and the culture used to parse it.
		/// </summary>
		public string CheckDate { get; set; }
		public decimal Amount { get; set; }
		public Guid MatterId { get; set; }
		/// <summary>
		/// A string, while MatterId above is a Guid.
		/// </summary>
		public string TrustId { get; set; }
		public int AccountId { get; set; }
		/// <summary>
		/// Object id and object type are each nullable, and they are set separately.
		/// </summary>
		public Guid? LinkedObjectId { get; set; }
		public bool IsTrustOrRetainerCheck { get; set; }
		public int? LinkedObjectType { get; set; }
		public bool IsOperatingCheck { get; set; }
		public bool UsesLineItems { get; set; }
		public List<LineItemModel> LineItems { get; set; }
		public string[] DeletedLineItems { get; set; }
		public List<Guid> ToBeDeleted { get; set; }
		/// <summary>
		/// Uses the same type as VendorBillPayment.Distributions, so a check can carry vendor bill
		/// payment distributions unchanged.
		/// </summary>
		public List<MesaUtilities.VendorModels.VendorBillPaymentDistribution> Distributions { get; set; }
		public Guid? VendorId { get; set; }
		public bool IsTrustBankTransferDeposited { get; set; }
		public Guid TrustTransactionId { get; set; }
		public bool IsCheckReconciled { get; set; }
		public TrustTransactionTypes TrustTransactionType { get; set; }
	}

	[Serializable]
	public class ClientAndBillableForPayment
	{
		public Guid BillableId { get; set; }
		public string BillableName { get; set; }
		/// <summary>
		/// Start and end dates are held as strings, not DateTime, so they need parsing before any
		/// date comparison.
		/// </summary>
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public Guid ClientId { get; set; }
		public string ClientName { get; set; }
	}

	[Serializable]
	public class ClientPortalSettings
	{
	}

	[Serializable]
	public class ClientPortalSettingsView
	{
	}

	[Serializable]
	public class ClientPortalShareObjectModel
	{
	}

	[Serializable]
	public class ClientPortalUser
	{
	}

	[Serializable]
	public class ClientTileData
	{
	}

	[Serializable]
	public class ConflictCheckSearchInitialResult
	{
	}

	[Serializable]
	public class ConflictCheckSearchResultItem
	{
	}

	[Serializable]
	public class ConflictInfo
	{
	}

	[Serializable]
	public class ConsolidatedBillPrintModel
	{
		public List<MesaUtilities.InvoiceModels.InvoiceModel> Invoices { get; set; }
		public bool ShowPaymentButton { get; set; }
		public MesaUtilities.PaymentProcessorSettings PaymentProcessor { get; set; }
		public decimal TotalTrustReplenishment { get; set; }
		public bool IsPosted { get; set; }
		public Guid? InvoiceId { get; set; }
		/// <summary>
		/// An int while the replenishment totals are decimal. A decimal tax total must be cast,
		/// which truncates: 45.99m becomes 45.
		/// </summary>
		public int TotalTax { get; set; }
		public decimal TotalRetainerReplenishment { get; set; }
		/// <summary>
		/// Null until assigned; each entry is a BillPaymentOption from this file.
		/// </summary>
		public List<BillPaymentOption> BillPaymentOptions { get; set; }
	}

	[Serializable]
	public class CreateCBAccountRequest
	{
		public string Number { get; set; }
		public string AccountType { get; set; }
		public string PaymentProvider { get; set; }
		/// <summary>
		/// A long, unlike the int ids elsewhere, so it takes values above int.MaxValue.
		/// </summary>
		public long TenantId { get; set; }
	}

	[Serializable]
	public class CreateStripeAccountRequest
	{
		public bool IsOperatingAccount { get; set; }
		public string Email { get; set; }
		public string Country { get; set; }
		/// <summary>
		/// A nested BusinessProfile holding a Name and a Url, both strings.
		/// </summary>
		public BusinessProfile BusinessProfile { get; set; }
		public string OperatingAccountId { get; set; }
	}

	[Serializable]
	public class CreateTenantRequest
	{
		public string Name { get; set; }
		public string Origin { get; set; }
	}

	[Serializable]
	public class CustomViewInfo
	{
	}

	[Serializable]
	public class DailyReportSearch
	{
	}

	[Serializable]
	public class DatabasePartitionItem
	{
	}

	[Serializable]
	public class DataTableRequestModel
	{
	}

	public enum DefaultAccountSettings
	{
		/// <summary>
		/// Values run from 0 in order: BankAccountId is 0 and ConvenienceFeeTaxAccountId is 3.
		/// </summary>
		BankAccountId,
		BillCreditAccountId,
		ConvenienceFeeAccountId,
		ConvenienceFeeTaxAccountId
	}

	[Serializable]
	public class DefaultSecurityByObject
	{
	}

	[Serializable]
	public class DeletionInfoModel
	{
	}

	[Serializable]
	public class DepositsSaveModel
	{
	}

	[Serializable]
	public class DocumentsFile
	{
	}

	[Serializable]
	public class EbillSystemSettings
	{
	}

	[Serializable]
	public class ExistingAppointments
	{
	}

	[Serializable]
	public class ExpensesResult
	{
	}

	[Serializable]
	public class FeeArrangement
	{
	}

	[Serializable]
	public class FeeReceiptGroupSection
	{
	}

	[Serializable]
	public class FieldFilter
	{
	}

	[Serializable]
	public class FileExplorerDownload
	{
	}

	[Serializable]
	public class FileExplorerItem
	{
	}

	[Serializable]
	public class FileExplorerResponse
	{
	}

	[Serializable]
	public class FileSystemNodeCollection
	{
	}

	[Serializable]
	public class FileSystemSettingsModel
	{
	}

	[Serializable]
	public class FilterResult
	{
		/// <summary>
		/// Has the same two members as ListFilterResults, a Guid ResultsId and an int RowCount. The
		/// two types are distinct, so one cannot be assigned to the other without copying.
		/// </summary>
		public Guid ResultsId { get; set; }
		public int RowCount { get; set; }
		public bool WasLimited { get; set; }
	}

	[Serializable]
	public class FilterResultForObjectTab
	{
	}

	public enum FilterResultWithObjectType
	{
	}

	[Serializable]
	public class FirmDetailsSettings
	{
	}

	[Serializable]
	public class FlotAdditionalInfo
	{
		/// <summary>
		/// Lowercase property names, as they stand. chartType here is a string, not the ChartType
		/// enum.
		/// </summary>
		public string chartType { get; set; }
		public int objectType { get; set; }
		public string errorText { get; set; }
		public string chartLabel { get; set; }
		public string xLabel { get; set; }
		public string yLabel { get; set; }
	}

	[Serializable]
	public class FlotChartModel
	{
		/// <summary>
		/// Null until assigned. flotData and flotRawData are arrays, so their length is fixed once
		/// set.
		/// </summary>
		public FlotAdditionalInfo flotAdditionalInfo { get; set; }
		public FlotData[] flotData { get; set; }
		public FlotRawData[] flotRawData { get; set; }
		public FlotOptions flotOptions { get; set; }
	}

	public enum FlotChartType
	{
		/// <summary>
		/// None is 0 and therefore the default; the values rise by one through Bar, which is 10.
		/// </summary>
		None,
		Line,
		Tree,
		Donut,
		Pyramid,
		Funnel,
		StackedBar,
		Scatter,
		FilledLine,
		LineArea,
		Bar
	}

	[Serializable]
	public class FlotData
	{
		public string label { get; set; }
		/// <summary>
		/// Typed as object, so any series shape fits and nothing here checks it.
		/// </summary>
		public object curvedLines { get; set; }
		public object data { get; set; }
	}

	[Serializable]
	public class FlotGrid
	{
	}

	[Serializable]
	public partial class FlotOptions
	{
		public FlotXAxis xaxis { get; set; }
		public FlotGrid grid { get; set; }
	}

	[Serializable]
	public class FlotRawData
	{
		public string label { get; set; }
		public object data { get; set; }
	}

	[Serializable]
	public class FlotXAxis
	{
		public bool show { get; set; }
		/// <summary>
		/// An object array, so each tick can hold any value.
		/// </summary>
		public object[] ticks { get; set; }
	}

	[Serializable]
	public class FullTextSearchResult
	{
	}

	[Serializable]
	public class GeneralLedgerReport
	{
	}

	[Serializable]
	public partial class GeneralPaymentObjectSettings
	{
	}

	[Serializable]
	public class GetPaymentsByCaseSummary
	{
	}

	[Serializable]
	public class GLBudget
	{
	}

	[Serializable]
	public class GLBudgetDetails
	{
	}

	[Serializable]
	public class GLBudgetHeader
	{
	}

	[Serializable]
	public class GroupInfo
	{
	}

	[Serializable]
	public class HtmlDocumentInfo
	{
	}

	public enum IconType
	{
	}

	public interface IEntityObject
	{
	}

	[Serializable]
	public class IncorrectBillingEntriesHealthModel
	{
	}

	[Serializable]
	public class IncorrectPaymentDistributionsFilter
	{
	}

	[Serializable]
	public class IncorrectPaymentDistributionsHealthModel
	{
	}

	[Serializable]
	public class IncorrectPaymentsHealthModel
	{
	}

	[Serializable]
	public class IncorrectTimeEntriesHealthModel
	{
	}

	[Serializable]
	public class IndexRange
	{
	}

	[Serializable]
	public class InterestHistoryData
	{
	}

	public enum Interval
	{
	}

	[Serializable]
	public partial class Job
	{
	}

	[Serializable]
	public class JobOrderSettings
	{
		/// <summary>
		/// Shares ObjectType, ObjectToCreate, LineItemObject, SearchFields and IndeedConversionId
		/// with JobsModel. Here the linked object is an int LinkedObjectType rather than a
		/// JobsLinkedObject.
		/// </summary>
		public int ObjectType { get; set; }
		public string ObjectToCreate { get; set; }
		public int LinkedObjectType { get; set; }
		public string LineItemObject { get; set; }
		public SearchFields SearchFields { get; set; }
		public Guid IndeedConversionId { get; set; }
	}

	[Serializable]
	public class JobParams
	{
		public string ReCaptcha { get; set; }
		public string ClientIp { get; set; }
		public string id { get; set; }
		public string FullName { get; set; }
		public string Email { get; set; }
		public string PrimaryPhone { get; set; }
		public string Resume { get; set; }
		public string lurl { get; set; }
		public string durl { get; set; }
		public string aurl { get; set; }
		/// <summary>
		/// Page, RowCount and psize are ints and read 0 when not set.
		/// </summary>
		public int Page { get; set; }
		public string ResultsId { get; set; }
		public string Location { get; set; }
		public string Keywords { get; set; }
		public string Category { get; set; }
		public string JobType { get; set; }
		public string Industry { get; set; }
		public string Database { get; set; }
		public int RowCount { get; set; }
		public int psize { get; set; }
	}

	[Serializable]
	public class JobSearchFilter
	{
		/// <summary>
		/// Pairs an int item type with the text to search for.
		/// </summary>
		public int ItemType { get; set; }
		public string SearchValue { get; set; }
	}

	[Serializable]
	public class JobsLinkedObject
	{
		public int ObjectType { get; set; }
	}

	[Serializable]
	public class JobsModel
	{
		/// <summary>
		/// Keyed by string; null until assigned.
		/// </summary>
		public Dictionary<string, SettingDetail> Settings { get; set; }
		public int ObjectType { get; set; }
		public string ObjectToCreate { get; set; }
		/// <summary>
		/// A JobsLinkedObject wrapping an int ObjectType, where JobOrderSettings keeps the int
		/// directly.
		/// </summary>
		public JobsLinkedObject LinkedObject { get; set; }
		public string LineItemObject { get; set; }
		public SearchFields SearchFields { get; set; }
		public Guid IndeedConversionId { get; set; }
	}

	[Serializable]
	public class JournalEntry
	{
	}

	public enum JournalEntryTypes
	{
		/// <summary>
		/// Its only member, Both, is 0, so an unset field of this type reads as Both.
		/// </summary>
		Both
	}

	[Serializable]
	public class KanbanBoardModel
	{
	}

	[Serializable]
	public class KanbanUserModel
	{
	}

	[Serializable]
	public class Ledger
	{
	}

	[Serializable]
	public class LinkedInCompany
	{
	}

	[Serializable]
	public class LinkedInMember
	{
	}

	[Serializable]
	public partial class ListFilterResults
	{
		/// <summary>
		/// Has the same members as FilterResult except WasLimited, but it is a separate partial
		/// type.
		/// </summary>
		public int RowCount { get; set; }
		public Guid ResultsId { get; set; }
	}

	[Serializable]
	public class ListPickerModel
	{
	}

	[Serializable]
	public class LookupCandidateModel
	{
	}

	[Serializable]
	public class MapAddressModel
	{
	}

	/// <summary>The built-in matter object.</summary>
	public class Matter
	{
		/// <summary>
		/// A const is copied into every calling assembly when that assembly is compiled. Changing
		/// the value needs those callers rebuilt, or they keep using the old number.
		/// </summary>
		public const int OBJECT_TYPE = 80;
	}

	[Serializable]
	public class MatterDashboard
	{
	}

	[Serializable]
	public class MatterMetricHistoryItem
	{
	}

	[Serializable]
	public class MatterMetricReportColumn
	{
	}

	[Serializable]
	public class MatterMetricReportFilter
	{
	}

	[Serializable]
	public class MatterMetricReportResponse
	{
	}

	[Serializable]
	public class MatterMetricSettings
	{
	}

	[Serializable]
	public class MatterMetricSettingsDropDowns
	{
	}

	[Serializable]
	public class MatterMetricsModel
	{
	}

	[Serializable]
	public class MatterStatementBillableObject
	{
	}

	[Serializable]
	public class MatterStatementBillingSettings
	{
	}

	[Serializable]
	public class MemorizedModel
	{
	}

	public enum MergeType
	{
	}

	[Serializable]
	public class MesaChartSettingsBase
	{
		/// <summary>
		/// The ChartType enum, so a stored number maps to a member by declaration order.
		/// </summary>
		public ChartType ChartType { get; set; }
		public bool HasSeries { get; set; }
		public int ObjectType { get; set; }
		public string ErrorText { get; set; }
		public string ChartName { get; set; }
	}

	[Serializable]
	public class MessageModel
	{
	}

	[Serializable]
	public class MessageUserModel
	{
	}

	[Serializable]
	public class MonthlyProductivityFilter
	{
	}

	[Serializable]
	public class MonthlyProductivityLine
	{
	}

	[Serializable]
	public class MultiResultMessage
	{
	}

	[Serializable]
	public class MultiSelectValidationResult
	{
	}

	[Serializable]
	public class NavBarActionList
	{
	}

	[Serializable]
	public class NavBarSettingsModel
	{
	}

	[Serializable]
	public class NetDocumentsCustomAttribute
	{
	}

	[Serializable]
	public class NetDocumentsLookupTable
	{
	}

	[Serializable]
	public class NetDocumentsSettings
	{
	}

	[Serializable]
	public class NetIncomeFilter
	{
	}

	[Serializable]
	public class NetIncomeResult
	{
	}

	[Serializable]
	public class Notification
	{
	}

	[Serializable]
	public class NotificationSettings
	{
	}

	[Serializable]
	public class O365ApplicationSettings
	{
	}

	[Serializable]
	public class O365Notifications
	{
	}

	[Serializable]
	public class O365User
	{
	}

	[Serializable]
	public class O365Users
	{
	}

	public enum ObjectIdsByType
	{
	}

	[Serializable]
	public class ObjectSearchSettings
	{
	}

	[Serializable]
	public class ObjectSecurity
	{
	}

	public enum ObjectTaggingTypes
	{
	}

	[Serializable]
	public class ObjectTypeDefaultColumnsModel
	{
	}

	[Serializable]
	public class Office365Info
	{
	}

	[Serializable]
	public class OutlookCreateResult
	{
	}

	[Serializable]
	public class OutlookEmail
	{
	}

	[Serializable]
	public class PaymentBillingEntry
	{
	}

	[Serializable]
	public class PaymentDistributionAllocation
	{
		public Guid Id { get; set; }
		public Guid PaymentDistributionId { get; set; }
		/// <summary>
		/// Has the same shape as VendorBillPaymentAllocation, with an int Amount as well. It is a
		/// separate type, though, and values must be copied across member by member.
		/// </summary>
		public int Amount { get; set; }
	}

	[Serializable]
	public partial class PaymentsApiCallException : Exception
	{
	}

	[Serializable]
	public class PaymentSettings
	{
	}

	[Serializable]
	public class PaymentsForDeposit
	{
	}

	public enum PaymentTypes
	{
	}

	[Serializable]
	public class PaymentTypesFilter
	{
	}

	public enum PLComparePeriods
	{
		/// <summary>
		/// Its only member, NoComparison, is 0 and so the default.
		/// </summary>
		NoComparison
	}

	[Serializable]
	public class PortalEmailVerification
	{
	}

	[Serializable]
	public class PrebillApprovalLineItemFilter
	{
	}

	[Serializable]
	public class PrebillSnapshotHistory
	{
	}

	[Serializable]
	public class PrepaidBalance
	{
	}

	public enum ProcessStatus
	{
	}

	public enum ProcessType
	{
	}

	[Serializable]
	public class ProfileList
	{
	}

	[Serializable]
	public class ProfitLossReport
	{
	}

	[Serializable]
	public class QuickBooksSettings
	{
	}

	[Serializable]
	public class QuickLink
	{
	}

	public enum ReceivedMessageStatus
	{
	}

	[Serializable]
	public class ReconcileTransactionFilters
	{
	}

	[Serializable]
	public class Reconciliation
	{
	}

	[Serializable]
	public class ReconciliationReport
	{
	}

	[Serializable]
	public class RecurrenceSettings
	{
	}

	[Serializable]
	public class Refund
	{
		public Guid CheckId { get; set; }
		public DateTime RefundDate { get; set; }
		public int AccountId { get; set; }
		public decimal RefundAmount { get; set; }
		/// <summary>
		/// Nullable, so a refund can carry no client; BillableObjectId below is a plain Guid and
		/// can never be null.
		/// </summary>
		public Guid? ClientId { get; set; }
		public Guid RefundId { get; set; }
		public string Notes { get; set; }
		public string ReferenceNumber { get; set; }
		public bool? ToBePrinted { get; set; }
		/// <summary>
		/// Null until assigned; each RefundDistribution pairs a decimal Amount with a Guid
		/// UnallocatedId.
		/// </summary>
		public List<RefundDistribution> Distributions { get; set; }
		public string ClientName { get; set; }
		public Guid BillableObjectId { get; set; }
		public string BillableObjectName { get; set; }
		/// <summary>
		/// A plain int code; no enum in this file fixes its values.
		/// </summary>
		public int RefundType { get; set; }
		public bool HasBankAccount { get; set; }
		public string RefundName { get; set; }
		/// <summary>
		/// A single string, not a typed list like Distributions.
		/// </summary>
		public string Payments { get; set; }
		public Guid ReversalOf { get; set; }
	}

	[Serializable]
	public class RefundDistribution
	{
		public decimal Amount { get; set; }
		public Guid UnallocatedId { get; set; }
	}

	[Serializable]
	public class RegisterModel
	{
	}

	[Serializable]
	public class RelatedFilterModel
	{
	}

	[Serializable]
	public class Report
	{
	}

	[Serializable]
	public class ReportFilter
	{
	}

	[Serializable]
	public class ReportFooter
	{
	}

	[Serializable]
	public class ReportSaveTabPermissions
	{
	}

	[Serializable]
	public class ReportsList
	{
	}

	public enum ReportSortDirection
	{
		/// <summary>
		/// Its only member, Ascending, is 0 and so the default.
		/// </summary>
		Ascending
	}

	[Serializable]
	public class ReportTab
	{
	}

	[Serializable]
	public class ReportTabPermissions
	{
	}

	[Serializable]
	public class RevenueAndCommissionsReportFilter
	{
	}

	[Serializable]
	public class RevenueAndCommissionsSummaryLine
	{
	}

	[Serializable]
	public class SchemaItemDropDownValues
	{
		/// <summary>
		/// Keyed by string, each key holding a list of SchemaItemValue entries; null until
		/// assigned.
		/// </summary>
		public Dictionary<string, List<SchemaItemValue>> dropdownvalues { get; set; }
	}

	[Serializable]
	public partial class SearchCondition
	{
		/// <summary>
		/// Both enums used here have 0 as their first member. A new condition therefore starts as
		/// And with Equals until set otherwise.
		/// </summary>
		public LogicalOperator LogicalOperator { get; set; }
		public SearchOperatorType Operator { get; set; }
		public string SearchValue { get; set; }
	}

	[Serializable]
	public class SearchFields
	{
		/// <summary>
		/// Plain int field codes, all 0 until set; JobOrderSettings and JobsModel each hold one of
		/// these.
		/// </summary>
		public int PublishedField { get; set; }
		public int LocationField { get; set; }
		public int KeywordsField { get; set; }
		public int CategoryField { get; set; }
		public int JobTypeField { get; set; }
		public int IndustryField { get; set; }
	}

	[Serializable]
	public class SearchFilterCriteria
	{
	}

	[Serializable]
	public class SearchFilterField
	{
	}

	[Serializable]
	public class SearchViewSettings
	{
	}

	[Serializable]
	public class SecureCallUserInfo
	{
	}

	[Serializable]
	public class SecureChatDefinition
	{
	}

	[Serializable]
	public class SecureChatLinkedObjects
	{
	}

	[Serializable]
	public class SecureChatMember
	{
	}

	[Serializable]
	public class SecureChatMemberInformation
	{
	}

	[Serializable]
	public class SecureChatMessages
	{
	}

	[Serializable]
	public class SecureChatPhoneNumberSelect
	{
	}

	[Serializable]
	public class SecureChatThreadInformation
	{
	}

	[Serializable]
	public class SecureChatUsersandLinkedContacts
	{
	}

	[Serializable]
	public class SecurePhoneNumberSettings
	{
	}

	[Serializable]
	public class SecurityProfile
	{
	}

	[Serializable]
	public class SecurityProfileUser
	{
	}

	[Serializable]
	public class SecuritySettings
	{
	}

	[Serializable]
	public class SegmentInformation
	{
	}

	[Serializable]
	public class SegmentValues
	{
	}

	[Serializable]
	public class ServerRegistrySetting
	{
	}

	[Serializable]
	public class Setting
	{
	}

	[Serializable]
	public partial class SettingDetail
	{
	}

	[Serializable]
	public class SettingsModel
	{
	}

	[Serializable]
	public class SplitBillSettings
	{
	}

	[Serializable]
	public class StandardGridDataRequest
	{
	}

	[Serializable]
	public class StandardGridDataResponse
	{
	}

	[Serializable]
	public class StandardGridFieldInformation
	{
	}

	[Serializable]
	public class StatementIncomeReport
	{
	}

	[Serializable]
	public partial class StatementOfAccount
	{
		public List<Invoice> invoices { get; set; }
		/// <summary>
		/// Stored as given, not summed from invoices, so it must be updated together with the list.
		/// </summary>
		public decimal balanceTotal { get; set; }
	}

	[Serializable]
	public class StoredQuery
	{
		public int ObjectType { get; set; }
		/// <summary>
		/// Belongs to the query itself; each SearchCondition in Conditions carries its own
		/// LogicalOperator as well.
		/// </summary>
		public LogicalOperator LogicalOperator { get; set; }
		public MesaUtilities.ActiveObjects ActiveStatusFilter { get; set; }
		/// <summary>
		/// Null until assigned.
		/// </summary>
		public List<SearchCondition> Conditions { get; set; }
	}

	[Serializable]
	public class SystemHealthModel
	{
	}

	[Serializable]
	public class SystemHealthQuery
	{
	}

	[Serializable]
	public class SystemLogModel
	{
	}

	[Serializable]
	public class TAccountsHealthModel
	{
	}

	[Serializable]
	public class TagSearch
	{
	}

	[Serializable]
	public class TaxItemModel
	{
		public Guid ObjectId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public decimal Rate { get; set; }
		/// <summary>
		/// A plain int code, while Rate is a decimal.
		/// </summary>
		public int Type { get; set; }
		public string TaxAccount { get; set; }
		public string TaxAgency { get; set; }
		public string TaxJurisdiction { get; set; }
		/// <summary>
		/// A list of this same type, so a tax group lists its member tax items and each member can
		/// hold a list of its own.
		/// </summary>
		public List<TaxItemModel> TaxGroupMembers { get; set; }
	}

	[Serializable]
	public class TemplateDetail
	{
	}

	[Serializable]
	public class TemplatePreloadDetail
	{
	}

	[Serializable]
	public class TimeEntriesApprovalFilter
	{
	}

	[Serializable]
	public class TimeEntriesApprovalLine
	{
	}

	[Serializable]
	public class TimeEntriesReportFilter
	{
	}

	[Serializable]
	public class TimeEntriesReportLine
	{
	}

	[Serializable]
	public class TimekeeperAnalysisFilter
	{
	}

	[Serializable]
	public class TimekeeperAnalysisLine
	{
	}

	[Serializable]
	public class TimeSheetFilter
	{
	}

	[Serializable]
	public partial class TimeSheetModels
	{
	}

	[Serializable]
	public class TransactionTabViewModel
	{
	}

	[Serializable]
	public class TrialBalanceReport
	{
	}

	[Serializable]
	public class TriggerInfoForMatter
	{
	}

	[Serializable]
	public class TrustBankTransferSaveModel
	{
		public int AccountId { get; set; }
		public int TrustBankAccountId { get; set; }
		public int LiabilityAccountId { get; set; }
		public int OperatingAccountId { get; set; }
		/// <summary>
		/// A string, so the kind of transfer is text, not an enum.
		/// </summary>
		public string Operation { get; set; }
		public decimal Amount { get; set; }
		public DateTime TransferDate { get; set; }
		/// <summary>
		/// Only the Guids of the transactions, where TrustBankTransferViewModel carries the full
		/// AccountTransaction objects.
		/// </summary>
		public List<Guid> TransactionIds { get; set; }
		public string ReferenceNumber { get; set; }
		public string PaymentType { get; set; }
		public string PlaidTransactionId { get; set; }
		public bool ToBePrinted { get; set; }
		public Guid ReversalOf { get; set; }
		public string CheckMemo { get; set; }
	}

	[Serializable]
	public class TrustBankTransferViewModel
	{
		/// <summary>
		/// The account ids on this model are strings, while TrustBankTransferSaveModel holds them
		/// as ints. Moving values between the two needs int.Parse or TryParse.
		/// </summary>
		public List<CBKeyValuePair> AccountsList { get; set; }
		public Guid TransferId { get; set; }
		/// <summary>
		/// Nullable, so a missing closing date stays null rather than reading as DateTime.MinValue.
		/// </summary>
		public DateTime? ClosingDate { get; set; }
		public decimal Amount { get; set; }
		public string FromAccountId { get; set; }
		public string ToAccountId { get; set; }
		public string TransferDate { get; set; }
		public string TrustBankAccountId { get; set; }
		public string ExistingOperation { get; set; }
		public string ReferenceNumber { get; set; }
		public string PaymentType { get; set; }
		public string OperatingAccountId { get; set; }
		public string LiabilityAccountId { get; set; }
		public Guid DepositId { get; set; }
		public Guid CheckId { get; set; }
		public bool ToBePrinted { get; set; }
		public string CheckMemo { get; set; }
		public Guid ReversalOf { get; set; }
		public Guid ReversalId { get; set; }
		/// <summary>
		/// Success and ErrorMessage are set together by whoever builds the response; neither is
		/// derived from the other.
		/// </summary>
		public bool Success { get; set; }
		public string ErrorMessage { get; set; }
		public string PlaidTransactionId { get; set; }
		/// <summary>
		/// Null until assigned; it uses the same element type as
		/// TransactionsForTrustBankTransfer.Transactions.
		/// </summary>
		public List<AccountTransaction> Transactions { get; set; }
	}

	[Serializable]
	public class UnpostedFund
	{
	}

	[Serializable]
	public class UpdateTimeEntryRatesModel
	{
	}

	[Serializable]
	public class UserMailServerSettings
	{
	}

	[Serializable]
	public class UserOrGroupWithRate
	{
	}

	[Serializable]
	public class UserPermission
	{
	}

	[Serializable]
	public class UserTitleHistory
	{
	}

	[Serializable]
	public class UtilitiesAuditLogModel
	{
	}

	[Serializable]
	public class VariableInterestRates
	{
	}

	[Serializable]
	public class VatTaxSettingsModel
	{
	}

	[Serializable]
	public class WebFormField
	{
	}

	[Serializable]
	public class WebFormModel
	{
	}

	[Serializable]
	public class WebFormObjectSaveResult
	{
	}

	[Serializable]
	public class WF_SubissionResult
	{
	}

	[Serializable]
	public class WordAddinSession
	{
	}
}
