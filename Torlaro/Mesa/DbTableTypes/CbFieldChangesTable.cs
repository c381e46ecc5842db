/*
 * Stores field changes as tuples of object type, item type, object id and value. It writes them as
 * a four-column DataTable, one row per distinct tuple.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbFieldChangesTable : ITableSqlParameter
	{
		public string TypeName => "CbFieldChangesTable";

		/// <summary>
		/// Tuples compare by value. Calling Add(1, 2, id, "x") twice keeps one entry and the second
		/// call returns false, while the same first three values with a different string add a
		/// second row.
		/// </summary>
		private HashSet<Tuple<int, int, Guid, string>> FieldChanges { get; } = new HashSet<Tuple<int, int, Guid, string>>();

		public CbFieldChangesTable()
		{
		}

		public CbFieldChangesTable(IEnumerable<Tuple<int, int, Guid, string>> fieldChanges)
		{
			if (fieldChanges != null)
				this.FieldChanges.UnionWith(fieldChanges);
		}

		public bool Add(int objectType, int itemType, Guid objectId, string value)
		{
			return this.FieldChanges.Add(Tuple.Create(objectType, itemType, objectId, value));
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("objecttype", typeof(int));
			table.Columns.Add("itemtype", typeof(int));
			table.Columns.Add("objectId", typeof(Guid));
			table.Columns.Add("val", typeof(string));

			foreach (var t in this.FieldChanges)
			{
				table.Rows.Add(t.Item1, t.Item2, t.Item3, t.Item4);
			}

			return table;
		}
	}
}
