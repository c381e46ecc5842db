using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set of (Guid, string) pairs. Value equality of the tuples removes exact duplicates.
	/// </summary>
	public class CbGuidStringTable : ITableSqlParameter
	{
		public string TypeName => "CbGuidStringTable";

		private HashSet<Tuple<Guid, string>> GuidStrings { get; set; } = new HashSet<Tuple<Guid, string>>();

		public CbGuidStringTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param.
		/// </summary>
		public CbGuidStringTable(IEnumerable<Tuple<Guid, string>> guidStrings)
		{
			if (guidStrings != null)
				this.GuidStrings.UnionWith(guidStrings);

		}

		/// <summary>
		/// The same id with a different string is a different tuple, so both pairs are kept.
		/// </summary>
		public bool Add(Guid id1, string string1)
		{
			return this.GuidStrings.Add(Tuple.Create(id1, string1));
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			table.Columns.Add("id", typeof(Guid));
			table.Columns.Add("string", typeof(string));

			// Rows come out in set order, not in insertion order.
			foreach (var t in GuidStrings)
			{
				table.Rows.Add(t.Item1, t.Item2);
			}

			return table;
		}
	}
}
