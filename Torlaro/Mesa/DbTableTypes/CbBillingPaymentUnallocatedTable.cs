/*
 * Turns a list of unallocated payments into an eight-column DataTable, one row per entry. The list
 * keeps duplicates and insertion order. Entries can come from the constructor, from Add or from
 * assigning PaymentUnallocateds directly, and a null constructor argument leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	public class CbBillingPaymentUnallocatedTable : ITableSqlParameter
	{
		public List<PaymentUnallocated> PaymentUnallocateds { get; set; }

		public string TypeName => "CbBillingPaymentUnallocatedTable";

		#region constructors

		public CbBillingPaymentUnallocatedTable()
		{
			PaymentUnallocateds = new List<PaymentUnallocated>();
		}

		public CbBillingPaymentUnallocatedTable(IEnumerable<PaymentUnallocated> unallocateds)
		{
			PaymentUnallocateds = new List<PaymentUnallocated>();
			if (unallocateds != null)
			{
				PaymentUnallocateds.AddRange(unallocateds);
			}
		}
		#endregion

		public void Add(PaymentUnallocated unallocated)
		{
			PaymentUnallocateds.Add(unallocated);
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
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
				// A zero AccountId is written back onto the caller's object as null, so the
				// accountId cell is left empty instead of holding 0. For example, AccountId 0
				// gives no account while 7 stays 7, and the null remains on the object after this
				// call.
				if (data.AccountId == 0)
				{
					data.AccountId = null;
				}
				// EntryDate is passed as an ISO string into the DateTime column, so that string
				// must be convertible to DateTime.
				table.Rows.Add(data.PaymentId, MesaUtilities.DateMethods.ToIsoString(data.EntryDate), data.Amount, data.ObjectType, data.UpdatePrepaidAccountId, data.Id ?? (int?)null, data.ObjectId ?? (Guid?)null, data.AccountId ?? (int?)null);
			}

			return table;
		}
	}
}
