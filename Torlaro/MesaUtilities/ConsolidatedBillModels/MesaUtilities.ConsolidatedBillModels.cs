/*
 * One consolidated bill for a client: its issue date, its total amount and the ids of the invoices
 * it gathers, with no logic of its own.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.ConsolidatedBillModels
{
	[Serializable]
	public class ConsolidatedBillModel
	{
		public Guid ClientId { get; set; }
		public DateTime IssueDate { get; set; }
		/// <summary>
		/// Not created with the object; null until set.
		/// </summary>
		public List<Guid> ChildInvoiceIds { get; set; }
		public decimal Amount { get; set; }
	}
}
