/*
 * Declares serializable model types and enums for the MesaUtilities.EntityFramework namespace.
 * Only the payment processor log record carries data: the amounts, flags and names of one charge
 * attempt against a bill.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.EntityFramework
{
	[Serializable]
	public class BurdenDetail
	{
	}

	[Serializable]
	public class BurdenDetailNamed
	{
		/// <summary>
		/// An int holds only whole percents, so a value such as 12.5 cannot be stored here.
		/// </summary>
		public int BurdenPercent { get; set; }
	}

	[Serializable]
	public class BurdenVersion
	{
	}

	public enum CBPlaidTransactionNewStatus
	{
	}

	public enum CBPlaidTranStatusType
	{
		/// <summary>
		/// NotSet is the first member and so has the value 0, which makes it what
		/// default(CBPlaidTranStatusType) and an unassigned field of this type hold.
		/// </summary>
		NotSet,
		Unknown
	}

	[Serializable]
	public class PaymentProcessorLogItem : IEntityObject
	{
		/// <summary>
		/// Whether the charge succeeded and whether Torlaro was updated are recorded separately, so
		/// either can be true while the other is false.
		/// </summary>
		public bool ChargeWasSuccessful { get; set; }
		public bool TorlaroUpdated { get; set; }
		public string Messages { get; set; }
		/// <summary>
		/// TotalAmount, OperatingAmount and TrustAmount are stored independently; nothing in this
		/// class keeps the total equal to the two parts.
		/// </summary>
		public decimal TotalAmount { get; set; }
		public Guid BillId { get; set; }
		public string ProcessorName { get; set; }
		public string AccountTypeName { get; set; }
		public decimal OperatingAmount { get; set; }
		public decimal TrustAmount { get; set; }
		/// <summary>
		/// An unset timestamp is DateTime.MinValue, and the class does not fix its Kind as UTC or
		/// local.
		/// </summary>
		public DateTime timestamp { get; set; }
	}

	[Serializable]
	public class PlaidItem
	{
	}

	[Serializable]
	public class PlaidTransactionExistsModel
	{
	}

	[Serializable]
	public class PlaidTransactionModel
	{
	}
}
