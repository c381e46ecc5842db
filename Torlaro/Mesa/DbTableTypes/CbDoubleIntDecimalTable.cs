using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set of (int, int, decimal) triples. Identical triples are stored once.
	/// </summary>
	public class CbDoubleIntDecimalTable : ITableSqlParameter
	{
		public string TypeName => "CbDoubleIntDecimalTable";

		private HashSet<Tuple<int, int, decimal>> Nums { get; set; } = new HashSet<Tuple<int, int, decimal>>();

		public CbDoubleIntDecimalTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP als tvp param.
		/// Columns: (int1, int2, dec1) 
		/// </summary>
		public CbDoubleIntDecimalTable(IEnumerable<Tuple<int, int, decimal>> nums)
		{
			if (nums != null)
				this.Nums.UnionWith(nums);
		}

		public bool Add(int int1, int int2, decimal dec1)
		{
			// Returns false when the same triple is already present, and nothing is added.
			return this.Nums.Add(Tuple.Create(int1, int2, dec1));
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			table.Columns.Add("int1", typeof(int));
			table.Columns.Add("int2", typeof(int));
			table.Columns.Add("dec1", typeof(decimal));

			// Rows come out in set order, not in insertion order.
			foreach (var t in Nums)
			{
				table.Rows.Add(t.Item1, t.Item2, t.Item3);
			}

			return table;
		}
	}
}
