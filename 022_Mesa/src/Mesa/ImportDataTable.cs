using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A table of the data being imported (read from the import's table list file) and the Torlaro table and type it goes to.
	/// </summary>
	[Serializable]
	public class ImportDataTable
	{
		public int Id { get; set; }

		/// <summary>The table name in the source data.</summary>
		public string TableName { get; set; } = string.Empty;

		/// <summary>The Torlaro table that holds this table's data, when it has one.</summary>
		public string CBTable { get; set; } = string.Empty;

		public string Name { get; set; } = string.Empty;
		public string NamePlural { get; set; } = string.Empty;
		public string NamePossessive { get; set; } = string.Empty;

		/// <summary>The Torlaro object type its rows become, 0 for none.</summary>
		public int DefaultTorlaroType { get; set; }

		public string PrimaryColumn { get; set; } = string.Empty;
		public string PrimaryDataType { get; set; } = string.Empty;

		/// <summary>The column whose values split the rows into groups (such as phone types), if any.</summary>
		public string GroupByColumn { get; set; } = string.Empty;

		/// <summary>Columns added to the source table by the import.</summary>
		public List<string> AddedColumns { get; set; } = new List<string>();

		/// <summary>Columns not offered for mapping.</summary>
		public List<string> HiddenColumns { get; set; } = new List<string>();

		/// <summary>
		/// The table the data is read from: the Torlaro table when there is one, else the source table.
		/// </summary>
		public string GetTableName()
		{
			return string.IsNullOrEmpty(CBTable) ? TableName : CBTable;
		}

		/// <summary>
		/// The table's quoted name in the database, "[database].[dbo].[table]".
		/// </summary>
		public string GetTableName(string database)
		{
			return ImportTables.GetFullTableName(database, GetTableName());
		}

		public string GetColumnName(string database, string column)
		{
			return string.Format("{0}.{1}", GetTableName(database), MesaUtilsBase.QuoteName(column));
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(NamePlural) ? TableName : NamePlural;
		}
	}

	/// <summary>
	/// Two source tables linked through a column each (PrimaryColumn1 of Table1, PrimaryColumn2 of
	/// Table2), possibly through a junction table of its own (TableName, or the Torlaro CBTable).
	/// </summary>
	[Serializable]
	public class ImportLinkingTable : ImportDataTable
	{
		public string Table1 { get; set; } = string.Empty;
		public string Table2 { get; set; } = string.Empty;
		public string PrimaryColumn1 { get; set; } = string.Empty;
		public string PrimaryColumn2 { get; set; } = string.Empty;
	}

	/// <summary>
	/// The source table of users; LinkedTables tell which column of a data table (PrimaryColumn1)
	/// holds the user and which user table column it matches (PrimaryColumn2).
	/// </summary>
	[Serializable]
	public class ImportUserTable : ImportDataTable
	{
		public List<ImportLinkingTable> LinkedTables { get; set; } = new List<ImportLinkingTable>();

		/// <summary>
		/// The user table column matched by a data column holding users; "" when the column is not one.
		/// </summary>
		public string GetUserIdColumn(string userField)
		{
			if (LinkedTables != null)
			{
				foreach (ImportLinkingTable link in LinkedTables)
				{
					if (link != null && MesaUtilsBase.StringsAreEqual(link.PrimaryColumn1, userField))
					{
						return link.PrimaryColumn2;
					}
				}
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// How a parent table's rows find their child table's rows: the columns to join and the junction table.
	/// </summary>
	[Serializable]
	public class ImportLink
	{
		public string Name { get; set; } = string.Empty;
		public ImportDataTable ParentTable { get; set; }
		public ImportDataTable ChildTable { get; set; }
		public string ParentColumn { get; set; } = string.Empty;
		public string ChildColumn { get; set; } = string.Empty;

		/// <summary>The junction table, empty when the tables join directly.</summary>
		public string LinkingTable { get; set; } = string.Empty;

		/// <summary>The junction table is a Torlaro table.</summary>
		public bool IsTorlaroTable { get; set; }

		/// <summary>The link to use first when both tables can be the parent.</summary>
		public ImportLinkingTable PrimaryLinkParentToChild { get; set; }
		public ImportLinkingTable PrimaryLinkChildToParent { get; set; }
	}

	/// <summary>
	/// A source column (or a fixed text) offered for mapping, with its table and, for grouped
	/// child tables, the fields it stands for.
	/// </summary>
	[Serializable]
	public class FieldExpression : IEquatable<FieldExpression>
	{
		public FieldExpression()
		{
		}

		public FieldExpression(string field)
		{
			Field = field;
			DisplayName = field;
		}

		public FieldExpression(DataColumn column) : this(column.ColumnName)
		{
			DataType = column.DataType;
			TableName = column.Table == null ? string.Empty : column.Table.TableName;
			TableDisplayName = TableName;
		}

		public FieldExpression(FieldExpression source)
		{
			Field = source.Field;
			DisplayName = source.DisplayName;
			DataType = source.DataType;
			TableName = source.TableName;
			TableDisplayName = source.TableDisplayName;
			ParentTable = source.ParentTable;
			GroupByValue = source.GroupByValue;
			IsStaticString = source.IsStaticString;
			IsUtcDate = source.IsUtcDate;
			CanSort = source.CanSort;
			SortDescending = source.SortDescending;
			SampleData = source.SampleData;
			if (source.ChildFields != null)
			{
				ChildFields = new List<FieldExpression>(source.ChildFields);
			}
		}

		/// <summary>The column name, or the text itself when IsStaticString.</summary>
		public string Field { get; set; } = string.Empty;
		public string DisplayName { get; set; } = string.Empty;

		[XmlIgnore]
		public Type DataType { get; set; } = typeof(string);

		public string TableName { get; set; } = string.Empty;
		public string TableDisplayName { get; set; } = string.Empty;
		public string ParentTable { get; set; } = string.Empty;
		public string GroupByValue { get; set; } = string.Empty;

		/// <summary>The fields of a grouped child table this field stands for.</summary>
		public List<FieldExpression> ChildFields { get; set; }

		/// <summary>A field standing for child table fields rather than a column.</summary>
		public bool IsParentSourceField
		{
			get { return ChildFields != null && ChildFields.Count > 0; }
		}

		public bool IsStaticString { get; set; }
		public bool IsMapped { get; set; }

		/// <summary>The column's dates are UTC already.</summary>
		public bool IsUtcDate { get; set; }

		public bool CanSort { get; set; } = true;
		public bool SortDescending { get; set; }

		[XmlIgnore]
		public string SampleData { get; set; } = string.Empty;

		/// <summary>
		/// The same field: the same column name (or text), case ignored.
		/// </summary>
		public bool Equals(FieldExpression other)
		{
			return other != null && MesaUtilsBase.StringsAreEqual(Field ?? string.Empty, other.Field ?? string.Empty);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FieldExpression);
		}

		public override int GetHashCode()
		{
			return (Field ?? string.Empty).ToLowerInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
