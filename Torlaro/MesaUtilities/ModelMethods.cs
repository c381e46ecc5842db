using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MesaUtilities.InvoiceModels;

namespace MesaUtilities
{
	/// <summary>
	/// Time sheet settings: the item type of the billing entry field that links an entry to its billable object.
	/// </summary>
	[Serializable]
	public class TimeSheetSettings
	{
		public int BillingEntryBillableObjectItemType { get; set; }
	}

	/// <summary>
	/// Which amounts a client may pay online.
	/// </summary>
	public enum PaymentOptions
	{
		PayInFull,
		CurrentBalanceOnly,
		OutstandingBalance,
		OtherAmount,
		PayPartially
	}

	/// <summary>
	/// One editable grid value of a line item; only changed values are written back.
	/// </summary>
	[Serializable]
	public class LineItemGridField
	{
		public int ItemType { get; set; }
		public string Value { get; set; }
		public bool ValueChanged { get; set; }
	}

	public partial class EBillValidationError
	{
		public int RowIndex { get; set; }
		public int ColumnIndex { get; set; }
		public string Key { get; set; }
		public Guid InvoiceId { get; set; }
		public string InvoiceName { get; set; }
		public string Message { get; set; }

		/// <summary>
		/// A required e-bill value is empty in the given row and column.
		/// </summary>
		public static EBillValidationError Required(int rowIndex, int columnIndex, string key, Guid invoiceId, string invoiceName)
		{
			return new EBillValidationError { ErrorTypeId = EBillValidationType.RequiredTypeId, RowIndex = rowIndex, ColumnIndex = columnIndex, Key = key, InvoiceId = invoiceId, InvoiceName = invoiceName,
				Message = string.Format("Row {0}: {1} is required.", rowIndex, key) };
		}

		/// <summary>
		/// An e-bill value is longer than its column allows.
		/// </summary>
		public static EBillValidationError MaxLength(int rowIndex, int columnIndex, string key, int maxLength, Guid invoiceId, string invoiceName)
		{
			return new EBillValidationError { ErrorTypeId = EBillValidationType.MaxLengthTypeId, RowIndex = rowIndex, ColumnIndex = columnIndex, Key = key, InvoiceId = invoiceId, InvoiceName = invoiceName,
				Message = string.Format("Row {0}: {1} is longer than {2} characters.", rowIndex, key, maxLength) };
		}
	}

	/// <summary>
	/// A stored e-bill setting: the values it overrides on the format's default key.
	/// </summary>
	public partial class EbillSettingsValue
	{
		public string TextValue { get; set; }
		public int ObjectType { get; set; }
		public string FieldId { get; set; }
		public string DisplayedKey { get; set; }
		public string FormatString { get; set; }
		public int? MaxLength { get; set; }
	}

	/// <summary>
	/// One key (column) of an e-bill format with its default and configured values. A key built with a
	/// value function computes its value from the line item, the row number, the discount flag and the
	/// configured value.
	/// </summary>
	public partial class EBillSettingsValueView
	{
		readonly Func<LineItemModel, int, bool, string, string> _valueFunction;

		public EBillSettingsValueView()
		{
		}

		public EBillSettingsValueView(Func<LineItemModel, int, bool, string, string> valueFunction)
		{
			_valueFunction = valueFunction;
		}

		public EBillSettingsValueView Clone()
		{
			return (EBillSettingsValueView)MemberwiseClone();
		}

		/// <summary>
		/// Lays a stored setting over this key; values the setting leaves empty keep the defaults.
		/// </summary>
		public void Merge(EbillSettingsValue setting)
		{
			if (setting == null)
				return;
			if (setting.TextValue != null)
				TextValue = setting.TextValue;
			if (setting.ObjectType > 0)
				ObjectType = setting.ObjectType;
			if (!string.IsNullOrEmpty(setting.FieldId))
				FieldId = setting.FieldId;
			if (!string.IsNullOrEmpty(setting.DisplayedKey))
				DisplayedKey = setting.DisplayedKey;
			if (!string.IsNullOrEmpty(setting.FormatString))
				FormatString = setting.FormatString;
			if (setting.MaxLength.HasValue)
				MaxLength = setting.MaxLength;
		}

		/// <summary>
		/// Formats a raw value by this key's data type and format string; text that does not parse is returned unchanged.
		/// </summary>
		public string FormatValue(string value)
		{
			if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(FormatString))
				return value ?? string.Empty;
			string type = (DataType ?? string.Empty).Replace("System.", string.Empty).ToLowerInvariant();
			if (type == "datetime" || type == "date")
			{
				DateTime date;
				return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date.ToString(FormatString, CultureInfo.InvariantCulture) : value;
			}
			if (type == "decimal" || type == "double" || type == "int" || type == "int32" || type == "currency")
			{
				decimal number;
				return decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number) ? number.ToString(FormatString, CultureInfo.InvariantCulture) : value;
			}
			if (type == "bool" || type == "boolean")
			{
				bool flag;
				return bool.TryParse(value, out flag) ? string.Format(CultureInfo.InvariantCulture, "{0:" + FormatString + "}", flag) : value;
			}
			return value;
		}

		/// <summary>
		/// The value of this key for one line item: the value function's result when the key has one, else the configured value; then formatted.
		/// </summary>
		public string ProcessValue(LineItemModel lineItem, int lineItemNumber, bool isDiscountLine, string value)
		{
			string result = _valueFunction != null ? _valueFunction(lineItem, lineItemNumber, isDiscountLine, value) : value;
			return FormatValue(result);
		}
	}

	public partial class FormulaModel
	{
		/// <summary>
		/// A formula with no text is empty.
		/// </summary>
		public bool IsEmpty()
		{
			return string.IsNullOrWhiteSpace(Formula);
		}
	}

	public partial class ListItem
	{
		public Guid ItemId { get; private set; }
		public string Name { get; private set; }

		public void SetItemId(Guid itemId)
		{
			ItemId = itemId;
		}

		public void SetName(string name)
		{
			Name = name;
		}
	}
}

namespace MesaUtilities.InvoiceModels
{
	public partial class LineItemModel
	{
		public List<LineItemGridField> GridFields { get; set; }
		public decimal Adjustment { get; set; }

		/// <summary>
		/// Billed amount: quantity times price, rounded to cents, plus any flat-rate adjustment (a discount row carries only the adjustment).
		/// </summary>
		public decimal CalculateTotal()
		{
			return Math.Round(Quantity * Price, 2, MidpointRounding.AwayFromZero) + FlatRateAdjustment;
		}

		/// <summary>
		/// Amount at the actual (worked) quantity and price, plus any flat-rate adjustment.
		/// </summary>
		public decimal CalculateVendorTotal()
		{
			return Math.Round(ActualQuantity * ActualPrice, 2, MidpointRounding.AwayFromZero) + FlatRateAdjustment;
		}

		/// <summary>
		/// A timer is running when the entry has a start time but no end time yet.
		/// </summary>
		public bool HasActiveTimer()
		{
			return StartTime != DateTime.MinValue && EndTime == DateTime.MinValue;
		}

		public LineItemModel Copy()
		{
			LineItemModel copy = (LineItemModel)MemberwiseClone();
			if (GridFields != null)
				copy.GridFields = new List<LineItemGridField>(GridFields);
			return copy;
		}

		/// <summary>
		/// Formats a display value by the column's data type and format string; a value that does not parse as that type is returned as it is.
		/// </summary>
		public string GetFieldValue(string value, string dataType, string format)
		{
			if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(format) || string.IsNullOrEmpty(dataType))
				return value;
			switch (dataType.ToLowerInvariant())
			{
				case "date":
				case "datetime":
					DateTime date;
					return DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) ? date.ToString(format, CultureInfo.CurrentCulture) : value;
				case "int":
				case "integer":
				case "decimal":
				case "number":
				case "currency":
				case "money":
					decimal number;
					return decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number) ? number.ToString(format, CultureInfo.CurrentCulture) : value;
				default:
					return value;
			}
		}
	}

	/// <summary>
	/// One row of an invoice summary table (staff, expense, phase or flat-rate summary).
	/// </summary>
	[Serializable]
	public class InvoiceSummaryLine
	{
		public string Name { get; set; }
		public decimal Rate { get; set; }
		public decimal Quantity { get; set; }
		public decimal Total { get; set; }
	}

	public partial class InvoiceModel
	{
		public List<InvoiceSummaryLine> StaffSummaryLineItems { get; set; }
		public List<InvoiceSummaryLine> ExpenseSummaryLineItems { get; set; }
		public List<InvoiceSummaryLine> PhaseTableSummaryLineItems { get; set; }
		public List<InvoiceSummaryLine> FlatRateSummaryLineItems { get; set; }
		public List<List<LineItemModel>> GroupedLineItems { get; set; }
		public InvoiceModel PossiblePayoff { get; set; }

		IEnumerable<LineItemModel> BilledItems
		{
			get { return (LineItems ?? new List<LineItemModel>()).Where(li => !li.HideFromInvoice); }
		}

		public void SetLineItems(List<LineItemModel> lineItems)
		{
			LineItems = lineItems ?? new List<LineItemModel>();
			TotalLineItemCount = LineItems.Count;
		}

		/// <summary>
		/// Keeps the possible payoff (credits and payments that would settle the balance) worked out for a prebill.
		/// </summary>
		public void MergePossiblePayoff(InvoiceModel payoff)
		{
			PossiblePayoff = payoff;
		}

		/// <summary>
		/// Time entries (class 1) totalled per timekeeper, and per rate when groupByRate is set.
		/// </summary>
		public void setStaffSummary(bool groupByRate)
		{
			StaffSummaryLineItems = BilledItems.Where(li => li.Class == 1)
				.GroupBy(li => new { li.Username, Rate = groupByRate ? li.Price : 0m })
				.Select(g => new InvoiceSummaryLine
				{
					Name = g.Key.Username,
					Quantity = g.Sum(li => li.Quantity),
					Total = g.Sum(li => li.Total),
					Rate = groupByRate ? g.Key.Rate : (g.Sum(li => li.Quantity) == 0 ? 0 : Math.Round(g.Sum(li => li.Total) / g.Sum(li => li.Quantity), 2))
				})
				.OrderBy(s => s.Name).ToList();
		}

		/// <summary>
		/// Expenses (class 2) totalled per product.
		/// </summary>
		public void setExpenseSummary()
		{
			ExpenseSummaryLineItems = BilledItems.Where(li => li.Class == 2)
				.GroupBy(li => li.ProductName)
				.Select(g => new InvoiceSummaryLine { Name = g.Key, Quantity = g.Sum(li => li.Quantity), Total = g.Sum(li => li.Total) })
				.OrderBy(s => s.Name).ToList();
		}

		/// <summary>
		/// Line items totalled per phase (category).
		/// </summary>
		public void setPhaseTableSummary()
		{
			PhaseTableSummaryLineItems = BilledItems
				.GroupBy(li => li.CategoryId)
				.Select(g => new InvoiceSummaryLine { Name = g.First().Description, Quantity = g.Sum(li => li.Quantity), Total = g.Sum(li => li.Total) })
				.ToList();
		}

		/// <summary>
		/// The flat-rate items of the matter's invoice summed into one row per item description.
		/// </summary>
		public void CreateFlatRateSummary(Guid matterId)
		{
			if (matterId == Guid.Empty)
				return;
			FlatRateSummaryLineItems = BilledItems.Where(li => li.IsFlatRate)
				.GroupBy(li => li.Description)
				.Select(g => new InvoiceSummaryLine { Name = g.Key, Quantity = g.Sum(li => li.Quantity), Total = g.Sum(li => li.Total) })
				.ToList();
		}

		/// <summary>
		/// Groups the line items by class (time, expense, others) in the order they were sorted.
		/// </summary>
		public void GroupLineItems()
		{
			GroupedLineItems = BilledItems.GroupBy(li => li.Class).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
		}
	}
}

namespace Models
{
	/// <summary>
	/// The trust and operating accounts a payment processor deposits into.
	/// </summary>
	[Serializable]
	public class PaymentAccountSettings
	{
		public string TrustAccount { get; set; }
		public string OperatingAccount { get; set; }
	}

	/// <summary>
	/// LawPay's trust and operating accounts, for its live and its test mode.
	/// </summary>
	[Serializable]
	public class LawPayAccountSettings
	{
		public string TrustAccountLive { get; set; }
		public string TrustAccountTest { get; set; }
		public string OperatingAccountLive { get; set; }
		public string OperatingAccountTest { get; set; }
	}

	public partial class GeneralPaymentObjectSettings
	{
		public LawPayAccountSettings LawPaySettings { get; set; }
		public PaymentAccountSettings PayrixSettings { get; set; }
		public PaymentAccountSettings CBStripeSettings { get; set; }
		public bool AllowOverpaymentsToTrust { get; set; }
		public bool ApplyACHFlatRateConvFee { get; set; }
		public decimal ACHFlatRateConvFeeRate { get; set; }
		public bool CurrentCharges { get; set; }
		public bool OtherAmount { get; set; }
		public bool OutstandingBalance { get; set; }
		public bool PayButtonByDefault { get; set; }
		public bool DoConsolidatedBillTypeFirstPayments { get; set; }
		public string PermittedTender { get; set; }
		public MesaUtilities.PaymentOptions SelectedOptions { get; set; }
	}

	public partial class TimeSheetModels
	{
		[Serializable]
		public class TimeSheetEntryLine
		{
		}

		[Serializable]
		public class TimeSheetMonthData
		{
		}
	}

	public enum AccessRightType
	{
		TrustPayments,
		TrustTransfers
	}

	/// <summary>
	/// Access levels in increasing order; a right is granted when the user's level is at least the asked one.
	/// </summary>
	public enum AccessRightsLevel
	{
		None,
		FullControl
	}

	public partial class BankAccountSecuritySettings
	{
		public Dictionary<AccessRightType, AccessRightsLevel> AccessRights { get; set; }

		public bool GetAccessRight(AccessRightType right, AccessRightsLevel level)
		{
			AccessRightsLevel granted;
			return AccessRights != null && AccessRights.TryGetValue(right, out granted) && granted >= level;
		}
	}

	public partial class StatementOfAccount
	{
		public string Name { get; set; }
		public string ObjectTypeName { get; set; }

		public StatementOfAccount()
		{
			invoices = new List<MesaUtilities.Invoice>();
		}

		/// <summary>
		/// A statement of the given invoices for one object (e.g. a matter); the balance is the sum of the invoice balances.
		/// </summary>
		public StatementOfAccount(List<MesaUtilities.Invoice> invoiceList, string name, string objectTypeName)
		{
			invoices = invoiceList ?? new List<MesaUtilities.Invoice>();
			Name = name;
			ObjectTypeName = objectTypeName;
			balanceTotal = invoices.Sum(i => i.Balance);
		}

		public StatementOfAccount Clone()
		{
			StatementOfAccount copy = (StatementOfAccount)MemberwiseClone();
			copy.invoices = invoices == null ? null : new List<MesaUtilities.Invoice>(invoices);
			return copy;
		}
	}

	public partial class SettingDetail
	{
		public string Label { get; set; }
		public int ItemType { get; set; }
		public bool ShowInFind { get; set; }
		public bool ShowInDetail { get; set; }
		public string LabelStyle { get; set; }
		public string ValueStyle { get; set; }

		public SettingDetail()
		{
		}

		public SettingDetail(string label, int itemType, bool showInFind, bool showInDetail, string labelStyle, string valueStyle)
		{
			Label = label;
			ItemType = itemType;
			ShowInFind = showInFind;
			ShowInDetail = showInDetail;
			LabelStyle = labelStyle;
			ValueStyle = valueStyle;
		}
	}

	public partial class ListFilterResults
	{
		public ListFilterResults()
		{
		}

		public ListFilterResults(Guid resultsId, int rowCount)
		{
			ResultsId = resultsId;
			RowCount = rowCount;
		}
	}

	[Serializable]
	public class FlotBars
	{
		public bool show { get; set; }
		public double barWidth { get; set; }
		public string align { get; set; }
		public bool horizontal { get; set; }
		public bool fill { get; set; }
	}

	[Serializable]
	public class FlotLines
	{
		public bool show { get; set; }
		public int lineWidth { get; set; }
		public bool fill { get; set; }
	}

	[Serializable]
	public class FlotPie
	{
		public bool show { get; set; }
		public double innerRadius { get; set; }
	}

	[Serializable]
	public class FlotPyramids
	{
		public bool show { get; set; }
		public bool active { get; set; }
		public string mode { get; set; }
		public object label { get; set; }
	}

	[Serializable]
	public class FlotSeries
	{
		public bool stack { get; set; }
		public FlotBars bars { get; set; } = new FlotBars();
		public FlotLines lines { get; set; } = new FlotLines();
		public FlotPie pie { get; set; } = new FlotPie();
		public FlotPyramids pyramids { get; set; } = new FlotPyramids();
	}

	public partial class FlotOptions
	{
		static readonly string[] Palette = { "#4572A7", "#AA4643", "#89A54E", "#80699B", "#3D96AE", "#DB843D", "#92A8CD", "#A47D7C", "#B5CA92", "#F0C419" };

		public FlotSeries series { get; set; } = new FlotSeries();
		public string[] colors { get; set; }

		/// <summary>
		/// One colour per series, taken from the palette in turn (repeating when there are more series than colours).
		/// </summary>
		public void SetColors(int seriesCount)
		{
			colors = Enumerable.Range(0, Math.Max(0, seriesCount)).Select(i => Palette[i % Palette.Length]).ToArray();
		}
	}
}

namespace MesaUtilities.MesaAccountingModels
{
	/// <summary>
	/// The remittance copy printed with an invoice: a statement of account the client returns with the payment.
	/// </summary>
	public partial class RemittanceCopy
	{
		public Models.StatementOfAccount Statement { get; set; }

		public RemittanceCopy()
		{
		}

		public RemittanceCopy(Models.StatementOfAccount statement)
		{
			Statement = statement;
		}
	}
}

namespace MesaUtilities.InvoiceModels
{
	public partial class InvoicePrintSettings
	{
		public int BillToContactField_Name { get; set; }
		public int BillToContactField_Phone { get; set; }
		public int BillToContactField_Email { get; set; }
		public int BillToCompanyField_Name { get; set; }

		/// <summary>
		/// Linked field id ("30:bill-to contact field,4:item type") of a field of the bill-to contact, read through the invoice's bill-to contact field.
		/// </summary>
		public string GetContactFieldId(int contactItemType)
		{
			return MesaUtilsBase.GetFieldId((int)CBObjectType.Invoice, BillToContactField, MesaTypesBase.Contact, contactItemType);
		}

		/// <summary>
		/// Linked field id of a field of the bill-to company, read through the invoice's bill-to company field.
		/// </summary>
		public string GetCompanyFieldId(int companyItemType)
		{
			return MesaUtilsBase.GetFieldId((int)CBObjectType.Invoice, BillToCompanyField, MesaTypesBase.Company, companyItemType);
		}

		/// <summary>
		/// Linked field id of an address field (street, suite, city, state, zip) of the bill-to company's address.
		/// </summary>
		public string GetCompanyAddressFieldId(int addressItemType)
		{
			return MesaUtilsBase.GetFieldId((int)CBObjectType.Invoice, BillToCompanyField, AddressFields.ObjectType, addressItemType);
		}
	}
}

namespace MesaUtilities.PracticePacksModels
{
	/// <summary>
	/// Value type of a form layout property; Invalid (the default) means not set.
	/// </summary>
	public enum FormPropertyValueType
	{
		Invalid = 0
	}

	/// <summary>
	/// Field type of a form layout property; Invalid (the default) means not set.
	/// </summary>
	public enum FormPropertyFieldType
	{
		Invalid = 0
	}

	public partial class WorkflowDefinition
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int ObjectType { get; set; }
	}
}

namespace MesaUtilities.CommonModels
{
	public partial class StripeInvalidDataException
	{
		public StripeInvalidDataException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A LawPay call failed: what was being done, the HTTP status and the body LawPay returned.
	/// </summary>
	public partial class LawPayException
	{
		public int StatusCode { get; private set; }
		public string ResponseContent { get; private set; }

		public LawPayException(string action, int statusCode, string responseContent)
			: base(string.Format("An error occurred while {0} (status {1}).", action, statusCode))
		{
			StatusCode = statusCode;
			ResponseContent = responseContent;
		}

		/// <summary>The call got no answer: the transport's message and error.</summary>
		public LawPayException(string action, string errorMessage, Exception innerException)
			: base(string.Format("An error occurred while {0}: {1}", action, errorMessage), innerException)
		{
		}
	}

	/// <summary>
	/// A Payrix call failed: what was being done, and the body or the errors Payrix returned.
	/// </summary>
	public partial class PayrixException
	{
		public int StatusCode { get; private set; }
		public string ResponseContent { get; private set; }
		public object Errors { get; private set; }

		public PayrixException(string action, string responseContent)
			: base(string.Format("An error occurred while {0}.", action))
		{
			ResponseContent = responseContent;
		}

		public PayrixException(string action, int statusCode, object errors)
			: base(string.Format("An error occurred while {0} (status {1}).", action, statusCode))
		{
			StatusCode = statusCode;
			Errors = errors;
		}
	}
}

namespace Models
{
	public partial class PaymentsApiCallException
	{
		public PaymentsApiCallException(string message) : base(message)
		{
		}
	}
}
