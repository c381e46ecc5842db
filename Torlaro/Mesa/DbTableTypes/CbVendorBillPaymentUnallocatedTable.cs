/*
 * Mirrors the unallocated billing payment table for vendor bill payments. The list keeps insertion
 * order and duplicates, and ToDataTable writes one eight-column row per entry. Entries come from
 * the constructor, from Add or from assigning PaymentUnallocateds, and a null constructor argument
 * leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;
using VendorModels = MesaUtilities.VendorModels;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Creates a DataTable for the UpdateVendorBillPaymentsUnallocated t-sql sp
	/// </summary>
	public class CbVendorBillPaymentUnallocatedTable : ITableSqlParameter
	{
		public List<VendorModels.VendorBillPaymentUnallocated> PaymentUnallocateds { get; set; }

		public string TypeName => "CbVendorBillPaymentUnallocatedTable";

		#region constructors

		public CbVendorBillPaymentUnallocatedTable()
		{
			PaymentUnallocateds = new List<VendorModels.VendorBillPaymentUnallocated>();
		}

		public CbVendorBillPaymentUnallocatedTable(IEnumerable<VendorModels.VendorBillPaymentUnallocated> unallocateds)
		{
			PaymentUnallocateds = new List<VendorModels.VendorBillPaymentUnallocated>();
			if (unallocateds != null)
			{
				PaymentUnallocateds.AddRange(unallocateds);
			}
		}
		#endregion

		public void Add(VendorModels.VendorBillPaymentUnallocated unallocated)
		{
			PaymentUnallocateds.Add(unallocated);
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			// Columns are matched by position: Rows.Add fills cells in this order, so adding or
			// moving a column means changing the Rows.Add call to match.
			table.Columns.Add("paymentId", typeof(Guid));
			table.Columns.Add("entryDate", typeof(DateTime));
			table.Columns.Add("amount", typeof(decimal));
			table.Columns.Add("objectType", typeof(string));
			table.Columns.Add("updatePrepaidAccount", typeof(bool));
			table.Columns.Add("paymentUnallocatedId", typeof(int));
			table.Columns.Add("objectId", typeof(Guid));
			table.Columns.Add("accountId", typeof(int));

			foreach (var data in PaymentUnallocateds)
			{
				// A zero AccountId is replaced by null on the caller's own object, so the
				// accountId cell is empty rather than 0. For example, 0 gives no account while 12
				// stays 12, and a second call sees null already.
				if (data.AccountId == 0)
				{
					data.AccountId = null;
				}
				// EntryDate goes in as an ISO string that the DateTime column has to convert.
				table.Rows.Add(data.PaymentId, MesaUtilities.DateMethods.ToIsoString(data.EntryDate), data.Amount, data.ObjectType, data.UpdatePrepaidAccountId, data.Id ?? (int?)null, data.ObjectId ?? (Guid?)null, data.AccountId ?? (int?)null);
			}

			return table;
		}
	}
}
