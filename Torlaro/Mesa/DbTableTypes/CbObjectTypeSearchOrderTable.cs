/*
 * Holds per-object-type search settings, made of a tab sort order and a searchable flag, as tuples
 * in a set. Each distinct tuple is written as one row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbObjectTypeSearchOrderTable : ITableSqlParameter
	{
		public string TypeName => "CbObjectTypeSearchOrderTable";

		private HashSet<Tuple<int, int, bool>> Settings { get; } = new HashSet<Tuple<int, int, bool>>();

		public CbObjectTypeSearchOrderTable()
		{
		}

		public CbObjectTypeSearchOrderTable(IEnumerable<Tuple<int, int, bool>> settings)
		{
			if (settings != null)
				this.Settings.UnionWith(settings);
		}

		/// <summary>
		/// Returns false only when the exact same three values are already present. For example,
		/// (3, 1, true) and (3, 1, false) are both kept as separate rows.
		/// </summary>
		public bool Add(int objectType, int tabSortOrder, bool isSearchable)
		{
			return this.Settings.Add(Tuple.Create(objectType, tabSortOrder, isSearchable));
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("objectType", typeof(int));
			table.Columns.Add("tabSortOrder", typeof(int));
			table.Columns.Add("isSearchable", typeof(bool));

			foreach (var t in this.Settings)
			{
				table.Rows.Add(t.Item1, t.Item2, t.Item3);
			}

			return table;
		}
	}
}
