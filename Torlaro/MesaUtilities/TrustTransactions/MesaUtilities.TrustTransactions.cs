/*
 * Declares serializable trust models. Of these, only TransactionsForTrustBankTransfer carries
 * data: a list of AccountTransaction, the same element type that TrustBankTransferViewModel in
 * Models holds.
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
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.TrustTransactions
{
	[Serializable]
	public class ApplyTrustModel
	{
	}

	[Serializable]
	public class TransactionsForTrustBankTransfer
	{
		/// <summary>
		/// Null until a caller assigns it; nothing here creates the list.
		/// </summary>
		public List<AccountTransaction> Transactions { get; set; }
	}

	[Serializable]
	public class TrustReplenishment
	{
	}

	[Serializable]
	public class TrustTileData
	{
	}

	[Serializable]
	public class TrustTransactionFilter
	{
	}
}
