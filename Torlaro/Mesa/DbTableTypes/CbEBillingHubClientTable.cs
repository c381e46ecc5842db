/*
 * Holds e-billing clients in a list and writes each one as a row of client id, client name and
 * vendor name, keeping list order and duplicates. The list can be filled by the constructor, by
 * Add or by assigning Clients, and a null constructor argument leaves it empty.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	public class CbEBillingHubClientTable: ITableSqlParameter
	{
		public List<EBillingClient> Clients { get; set; }

		public string TypeName => "CbEBillingHubClientTable";

		#region constructors

		public CbEBillingHubClientTable()
		{
			Clients = new List<EBillingClient>();
		}

		public CbEBillingHubClientTable(IEnumerable<EBillingClient> clients)
		{
			Clients = new List<EBillingClient>();
			if (clients != null)
			{
				Clients.AddRange(clients);
			}
		}
		#endregion

		public void Add(EBillingClient client)
		{
			Clients.Add(client);
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("clientId", typeof(string));
			table.Columns.Add("clientName", typeof(string));
			table.Columns.Add("vendorName", typeof(string));

			foreach (var client in Clients)
			{
				table.Rows.Add(client.ClientId, client.ClientName, client.VendorName);
			}

			return table;
		}
	}
}
