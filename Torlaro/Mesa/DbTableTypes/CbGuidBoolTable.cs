using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set of (Guid, bool) pairs, sent as objectid and dateInDST.
	/// </summary>
	public class CbGuidBoolTable : ITableSqlParameter
	{
		public string TypeName => "CbGuidBoolTable";

		private HashSet<Tuple<Guid, bool>> GuidBools { get; set; } = new HashSet<Tuple<Guid, bool>>();

		public CbGuidBoolTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param.
		/// </summary>
		public CbGuidBoolTable(IEnumerable<Tuple<Guid, bool>> guidbools)
		{
			if (guidbools != null)
				this.GuidBools.UnionWith(guidbools);

		}

		/// <summary>
		/// The same id with true and with false gives two distinct rows.
		/// </summary>
		public bool Add(Guid id1, bool bool1)
		{
			return this.GuidBools.Add(Tuple.Create(id1, bool1));
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			table.Columns.Add("objectid", typeof(Guid));
			table.Columns.Add("dateInDST", typeof(bool));

			// Rows come out in set order, not in insertion order.
			foreach (var t in GuidBools)
			{
				table.Rows.Add(t.Item1, t.Item2);
			}

			return table;
		}
	}
}
