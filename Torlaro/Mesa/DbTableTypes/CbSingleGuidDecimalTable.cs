using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set of (id, num) pairs. Exact duplicate pairs are stored once.
	/// </summary>
	public class CbSingleGuidDecimalTable : ITableSqlParameter
	{
		public string TypeName => "CbSingleGuidDecimalTable";

		private HashSet<Tuple<Guid, decimal>> Rows { get; set; } = new HashSet<Tuple<Guid, decimal>>();

		public CbSingleGuidDecimalTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param. Two columns: id, num
		/// </summary>
		public CbSingleGuidDecimalTable(IEnumerable<Tuple<Guid, decimal>> rows)
		{
			if (rows != null)
				this.Rows.UnionWith(rows);
		}

		/// <summary>
		/// The same id with a different number is kept as a separate row.
		/// </summary>
		public bool Add(Guid id, decimal num)
		{
			return this.Rows.Add(Tuple.Create(id, num));
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			table.Columns.Add("id", typeof(Guid));
			table.Columns.Add("num", typeof(decimal));

			// Rows come out in set order, not in insertion order.
			foreach (var t in Rows)
			{
				table.Rows.Add(t.Item1, t.Item2);
			}

			return table;
		}
	}
}
