using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// A one-column set of distinct strings. The comparison is ordinal and case-sensitive.
	/// </summary>
	public class CbSingleStringTable : ITableSqlParameter
	{
		public string TypeName => "CbSingleStringTable";

		private HashSet<string> Strings { get; set; } = new HashSet<string>();

		public CbSingleStringTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param. One column
		/// </summary>
		public CbSingleStringTable(string sString)
		{
			if (Strings != null)
				this.Strings.Add(sString);
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param. One column
		/// </summary>
		public CbSingleStringTable(IEnumerable<string> strings)
		{
			if (strings != null)
				this.Strings.UnionWith(strings);
		}

		public bool Add(string str)
		{
			// Returns false when the string is already present.
			return this.Strings.Add(str);
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("string", typeof(string));

			// Row order follows the set, not the order in which strings were added.
			foreach (var s in Strings)
			{
				table.Rows.Add(s);
			}

			return table;
		}
	}
}
