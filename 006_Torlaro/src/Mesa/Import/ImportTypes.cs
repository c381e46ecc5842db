// Import mapping types shared by the import wizard (007) and the server's importer (006): which source
// columns fill which fields of which records, how the source tables link, and what validation found.
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A source column (TableName.Field) of the import data, or a static text when IsStaticString.
	/// </summary>
	[Serializable]
	public class FieldExpression
	{
		public FieldExpression()
		{
			Field = string.Empty;
			TableName = string.Empty;
			CanSort = true;
		}

		public FieldExpression(string field) : this()
		{
			Field = field;
		}

		public FieldExpression(FieldExpression source) : this()
		{
			if (source != null)
			{
				Field = source.Field;
				TableName = source.TableName;
				DisplayName = source.DisplayName;
				TableDisplayName = source.TableDisplayName;
				ParentTable = source.ParentTable;
				GroupByValue = source.GroupByValue;
				IsStaticString = source.IsStaticString;
				IsUtcDate = source.IsUtcDate;
				CanSort = source.CanSort;
				SortDescending = source.SortDescending;
				DataType = source.DataType;
				if (source.ChildFields != null)
				{
					ChildFields = new List<FieldExpression>(source.ChildFields);
				}
			}
		}

		public string Field { get; set; }
		public string TableName { get; set; }
		public string DisplayName { get; set; }
		public string TableDisplayName { get; set; }
		/// <summary>The table this column's table is linked under, for columns of linked tables.</summary>
		public string ParentTable { get; set; }
		/// <summary>When set, only rows whose column has this value count (a group by value).</summary>
		public string GroupByValue { get; set; }
		public bool IsStaticString { get; set; }
		public bool IsUtcDate { get; set; }
		public bool CanSort { get; set; }
		public bool SortDescending { get; set; }
		public List<FieldExpression> ChildFields { get; set; }

		[XmlIgnore]
		public Type DataType { get; set; }

		public override string ToString()
		{
			return string.IsNullOrEmpty(DisplayName) ? Field : DisplayName;
		}
	}

	/// <summary>
	/// One mapped field: the source column (SourceField) that fills field FieldType of object
	/// ObjectType (the import object numbered ObjectNumber).
	/// </summary>
	[Serializable]
	public class FieldMap
	{
		public FieldMap()
		{
			DisplayName = string.Empty;
		}

		public FieldMap(ImportObjectNew importObject) : this()
		{
			if (importObject != null)
			{
				ObjectType = importObject.ObjectType;
				ObjectNumber = importObject.ObjectNumber;
			}
		}

		public FieldMap(FieldMap source) : this()
		{
			if (source != null)
			{
				ObjectType = source.ObjectType;
				ObjectNumber = source.ObjectNumber;
				FieldType = source.FieldType;
				ParentFieldType = source.ParentFieldType;
				ParentObjectType = source.ParentObjectType;
				DisplayName = source.DisplayName;
				IsClass = source.IsClass;
				IsField = source.IsField;
				IsLookup = source.IsLookup;
				IsProperty = source.IsProperty;
				IsUserField = source.IsUserField;
				SourceField = source.SourceField == null ? null : new FieldExpression(source.SourceField);
			}
		}

		public int ObjectType { get; set; }
		public int ObjectNumber { get; set; }
		public int FieldType { get; set; }
		public int ParentFieldType { get; set; }
		public int ParentObjectType { get; set; }
		public string DisplayName { get; set; }
		public bool IsClass { get; set; }
		public bool IsField { get; set; }
		public bool IsLookup { get; set; }
		public bool IsProperty { get; set; }
		public bool IsUserField { get; set; }
		public FieldExpression SourceField { get; set; }

		/// <summary>A field counts as mapped once it has a source column or a static text.</summary>
		public bool IsMapped
		{
			get { return ValidSourceField(this); }
		}

		public static bool ValidSourceField(FieldMap fieldMap)
		{
			return fieldMap != null && fieldMap.SourceField != null && !string.IsNullOrEmpty(fieldMap.SourceField.Field);
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}

	/// <summary>
	/// The fields of which at least one (OrFields) and all of which (AndFields) must have values for
	/// a source row to make a record.
	/// </summary>
	[Serializable]
	public class ImportRequiredFields
	{
		public ImportRequiredFields()
		{
			OrFields = new List<FieldExpression>();
			AndFields = new List<FieldExpression>();
		}

		public List<FieldExpression> OrFields { get; set; }
		public List<FieldExpression> AndFields { get; set; }

		public bool HasRequiredFields
		{
			get { return OrFields.Count > 0 || AndFields.Count > 0; }
		}
	}

	/// <summary>
	/// One kind of record the import makes (ObjectType), numbered ObjectNumber within the mapping, from
	/// the rows of TableName.
	/// </summary>
	[Serializable]
	public class ImportObjectNew
	{
		public ImportObjectNew()
		{
			FieldMappings = new List<FieldMap>();
			PropertyMappings = new List<FieldMap>();
			RequiredFields = new ImportRequiredFields();
			DefaultName = string.Empty;
			TableName = string.Empty;
			createIfNotFound = true;
			updateExisting = true;
		}

		public int ObjectType { get; set; }
		public int ObjectNumber { get; set; }
		public string DefaultName { get; set; }
		public string TableName { get; set; }
		public int ParentFieldType { get; set; }
		public string ParentFieldName { get; set; }
		/// <summary>Rows are grouped by this column (one record per value) when set.</summary>
		public FieldExpression GroupByField { get; set; }
		public List<FieldMap> FieldMappings { get; set; }
		public List<FieldMap> PropertyMappings { get; set; }
		public ImportRequiredFields RequiredFields { get; set; }
		public bool allowsBlanks { get; set; }
		public bool createIfNotFound { get; set; }
		public bool updateExisting { get; set; }
		public bool usesPreMerge { get; set; }

		/// <summary>The mapping of field (item type) fieldType, or null.</summary>
		public FieldMap FindMappedField(int fieldType)
		{
			foreach (FieldMap fieldMap in FieldMappings)
			{
				if (fieldMap != null && fieldMap.FieldType == fieldType)
				{
					return fieldMap;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds RequiredFields from the mapped fields: a row makes a record when any mapped source
		/// column of this object's own table has a value; columns of other tables are not required.
		/// </summary>
		public void CheckRequiredFields(ImportTables importTables)
		{
			RequiredFields = new ImportRequiredFields();
			foreach (FieldMap fieldMap in FieldMappings)
			{
				if (FieldMap.ValidSourceField(fieldMap) && !fieldMap.SourceField.IsStaticString
					&& MesaUtilsBase.StringsAreEqual(fieldMap.SourceField.TableName, TableName))
				{
					RequiredFields.OrFields.Add(fieldMap.SourceField);
				}
			}
		}

		public override string ToString()
		{
			return DefaultName;
		}
	}

	/// <summary>
	/// A link to make between the records of two import objects.
	/// </summary>
	[Serializable]
	public class ObjectLinkNew
	{
		public ImportObjectNew Object1 { get; set; }
		public ImportObjectNew Object2 { get; set; }
	}

	/// <summary>
	/// A source table and the Torlaro table (CBTable) its rows go to.
	/// </summary>
	[Serializable]
	public class ImportDataTable
	{
		public ImportDataTable()
		{
			AddedColumns = new List<string>();
			HiddenColumns = new List<string>();
		}

		public int Id { get; set; }
		public string TableName { get; set; }
		public string CBTable { get; set; }
		public string NamePlural { get; set; }
		public string PrimaryColumn { get; set; }
		public string PrimaryDataType { get; set; }
		public int DefaultTorlaroType { get; set; }
		/// <summary>Columns the import added to the source table.</summary>
		public List<string> AddedColumns { get; set; }
		/// <summary>Columns not offered for mapping.</summary>
		public List<string> HiddenColumns { get; set; }

		/// <summary>The column whose value groups the rows (one record per value), if any.</summary>
		public string GroupByColumn { get; set; }

		/// <summary>The qualified name of column in this table of database.</summary>
		public string GetColumnName(string database, string column)
		{
			return ImportTables.GetFullColumnName(database, string.IsNullOrEmpty(CBTable) ? TableName : CBTable, column);
		}

		/// <summary>The qualified name of this table's primary column.</summary>
		public string GetPrimaryColumnName(string database)
		{
			return GetColumnName(database, PrimaryColumn);
		}

		/// <summary>The quoted name of the table (its Torlaro table when it has one).</summary>
		public string GetTableName()
		{
			return GetTableName(string.Empty);
		}

		/// <summary>The quoted name of the table in database (none: the current one).</summary>
		public string GetTableName(string database)
		{
			return ImportTables.GetFullTableName(database, string.IsNullOrEmpty(CBTable) ? TableName : CBTable);
		}
	}

	/// <summary>
	/// The source table of the users, with the tables that point at users (LinkedTables).
	/// </summary>
	[Serializable]
	public class ImportUserTable : ImportDataTable
	{
		public ImportUserTable()
		{
			LinkedTables = new List<ImportLinkingTable>();
		}

		public List<ImportLinkingTable> LinkedTables { get; set; }

		/// <summary>
		/// The column of the user table that the source column of userField refers to: the user
		/// table's column of the link between the two tables, or empty when none links them.
		/// </summary>
		public string GetUserIdColumn(FieldMap userField)
		{
			if (FieldMap.ValidSourceField(userField) && LinkedTables != null)
			{
				foreach (ImportLinkingTable link in LinkedTables)
				{
					if (MesaUtilsBase.StringsAreEqual(link.Table1, userField.SourceField.TableName)
						&& MesaUtilsBase.StringsAreEqual(link.PrimaryColumn1, userField.SourceField.Field))
					{
						return link.PrimaryColumn2;
					}
					if (MesaUtilsBase.StringsAreEqual(link.Table2, userField.SourceField.TableName)
						&& MesaUtilsBase.StringsAreEqual(link.PrimaryColumn2, userField.SourceField.Field))
					{
						return link.PrimaryColumn1;
					}
				}
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// How two source tables link: Table1.PrimaryColumn1 = Table2.PrimaryColumn2, through the linking
	/// table TableName (or the Torlaro table CBTable).
	/// </summary>
	[Serializable]
	public class ImportLinkingTable
	{
		public string Name { get; set; }
		public string TableName { get; set; }
		public string CBTable { get; set; }
		public string Table1 { get; set; }
		public string Table2 { get; set; }
		public string PrimaryColumn1 { get; set; }
		public string PrimaryColumn2 { get; set; }
	}

	/// <summary>
	/// A resolved link between a parent and a child import table (made by ImportTables.GetLink).
	/// </summary>
	[Serializable]
	public class ImportLink
	{
		public string Name { get; set; }
		public string LinkingTable { get; set; }
		public bool IsTorlaroTable { get; set; }
		public ImportDataTable ParentTable { get; set; }
		public ImportDataTable ChildTable { get; set; }
		public string ParentColumn { get; set; }
		public string ChildColumn { get; set; }
		public ImportLinkingTable PrimaryLinkParentToChild { get; set; }
		public ImportLinkingTable PrimaryLinkChildToParent { get; set; }
	}

	public enum ImportDataErrorType
	{
		Date,
		InvalidDate,
		YesNo,
		ImportValueIsNo
	}

	/// <summary>
	/// Rows (RecordIDs, ascending) whose column ColumnName holds a value the field can't take, or a
	/// static value (StaticField) that is wrong for every row.
	/// </summary>
	[Serializable]
	public class ImportDataError
	{
		public ImportDataError()
		{
			RecordIDs = new List<int>();
		}

		public ImportDataErrorType ErrorType { get; set; }
		public string ColumnName { get; set; }
		public FieldMap StaticField { get; set; }
		public List<int> RecordIDs { get; set; }

		/// <summary>
		/// The index of the last record id of the run of consecutive ids that starts at index start.
		/// </summary>
		public static int GetLastIndexInRange(ImportDataError error, int start)
		{
			int last = start;
			while (last + 1 < error.RecordIDs.Count && error.RecordIDs[last + 1] == error.RecordIDs[last] + 1)
			{
				last++;
			}
			return last;
		}
	}

	public enum ImportColumnErrorType
	{
		EmptyName,
		DuplicateName,
		EmptyColumns,
		DuplicateColumnName
	}

	/// <summary>
	/// Columns of a CSV file (ColumnIndices) that are blank or named twice.
	/// </summary>
	[Serializable]
	public class ImportColumnError
	{
		public ImportColumnError()
		{
			ColumnIndices = new List<int>();
		}

		public ImportColumnErrorType ErrorType { get; set; }
		public string ColumnName { get; set; }
		public List<int> ColumnIndices { get; set; }
	}

	/// <summary>
	/// What uploading an import file found: its columns, their errors, the database it was restored to.
	/// </summary>
	[Serializable]
	public class ImportUploadResults
	{
		public List<FieldExpression> FieldList { get; set; }
		public List<ImportColumnError> ColumnErrors { get; set; }
		public string DatabaseName { get; set; }
	}

	/// <summary>
	/// An import failure, with the import object and field being imported when it happened.
	/// </summary>
	[Serializable]
	public class ImportException : Exception
	{
		public ImportException(string message) : base(message)
		{
		}

		public ImportException(string message, ImportObjectNew importObject) : base(message)
		{
			ImportObject = importObject;
		}

		public ImportException(string message, FieldMap fieldMap) : base(message)
		{
			FieldMap = fieldMap;
		}

		public ImportException(string message, ImportObjectNew importObject, FieldMap fieldMap) : base(message)
		{
			ImportObject = importObject;
			FieldMap = fieldMap;
		}

		protected ImportException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		[NonSerialized]
		private ImportObjectNew _importObject;
		[NonSerialized]
		private FieldMap _fieldMap;

		public ImportObjectNew ImportObject { get { return _importObject; } set { _importObject = value; } }
		public FieldMap FieldMap { get { return _fieldMap; } set { _fieldMap = value; } }
	}
}
