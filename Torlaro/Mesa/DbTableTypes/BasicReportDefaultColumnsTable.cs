/*
 * Collects distinct default-column entries for one object type and flattens them into a
 * three-column DataTable, with TypeName giving the name string that goes with it. Every row takes
 * its objectType from the single ObjectType property, so set it before calling ToDataTable.
 */
using MesaUtilities;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class BasicReportDefaultColumnsTable : ITableSqlParameter
	{
		public int ObjectType { get; set; }
		/// <summary>
		/// A set, so an entry equal to one already held is kept only once, and rows come out in set
		/// order, which need not match the order of adding.
		/// </summary>
		private HashSet<ObjectTypeDefaultColumn> Instances { get; } = new HashSet<ObjectTypeDefaultColumn>();

		public string TypeName => "BasicReportDefaultColumnsTable";

		public BasicReportDefaultColumnsTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param.
		/// </summary>
		public BasicReportDefaultColumnsTable(IEnumerable<ObjectTypeDefaultColumn> instances, int objectType)
		{
			ObjectType = objectType;
			if (instances != null)
			{
				Instances.UnionWith(instances);
			}
		}

		/// <summary>
		/// Returns false when an equal entry is already held, and the set is left unchanged.
		/// </summary>
		public bool Add(ObjectTypeDefaultColumn instance)
		{
			return Instances.Add(instance);
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("objectType", typeof(int));
			table.Columns.Add("fieldId", typeof(string));
			table.Columns.Add("sortOrder", typeof(int));
			foreach (var t in Instances)
			{
				table.Rows.Add(ObjectType, t.FieldId, t.SortOrder);
			}

			return table;
		}
	}
}
