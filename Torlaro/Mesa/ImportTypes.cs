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
			CopyFrom(source);
		}

		/// <summary>The column of a source table as a query returned it.</summary>
		public FieldExpression(DataColumn column) : this()
		{
			if (column != null)
			{
				Field = column.ColumnName;
				TableName = column.Table == null ? string.Empty : column.Table.TableName;
				DataType = column.DataType;
			}
		}

		/// <summary>Takes the column (or static text) and its settings from source.</summary>
		public void CopyFrom(FieldExpression source)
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
				SampleData = source.SampleData;
				ChildFields = source.ChildFields == null ? null : new List<FieldExpression>(source.ChildFields);
			}
		}

		/// <summary>Empties the expression: no column, no static text.</summary>
		public void Clear()
		{
			Field = string.Empty;
			TableName = string.Empty;
			DisplayName = null;
			TableDisplayName = null;
			ParentTable = null;
			GroupByValue = null;
			IsStaticString = false;
			IsUtcDate = false;
			SampleData = null;
		}

		/// <summary>Makes the expression the static text value, the same for every row.</summary>
		public void SetStaticValue(string value)
		{
			Clear();
			Field = value ?? string.Empty;
			DisplayName = Field;
			IsStaticString = true;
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

		/// <summary>A value of the column from the preview row.</summary>
		[XmlIgnore]
		public string SampleData { get; set; }

		/// <summary>Whether a field of the mapping takes its value from this column (set by the wizard).</summary>
		[XmlIgnore]
		public bool IsMapped { get; set; }

		/// <summary>The columns of a linked table, grouped under this entry.</summary>
		public bool IsParentSourceField
		{
			get { return ChildFields != null && ChildFields.Count > 0; }
		}

		/// <summary>What the mapping shows as the source: the static text, or the column's name.</summary>
		public string SourceDisplay
		{
			get { return IsStaticString || string.IsNullOrEmpty(DisplayName) ? Field : DisplayName; }
		}

		/// <summary>Two expressions are equal when they name the same column (or the same static text).</summary>
		public override bool Equals(object obj)
		{
			FieldExpression other = obj as FieldExpression;
			return other != null && IsStaticString == other.IsStaticString
				&& string.Equals(TableName ?? string.Empty, other.TableName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
				&& (IsStaticString ? string.Equals(Field, other.Field)
					: string.Equals(Field ?? string.Empty, other.Field ?? string.Empty, StringComparison.OrdinalIgnoreCase));
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(TableName ?? string.Empty)
				^ StringComparer.OrdinalIgnoreCase.GetHashCode(Field ?? string.Empty);
		}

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
			SourceField = new FieldExpression();
			GroupByField = new FieldExpression();
			ChildFields = new List_FieldMaps();
		}

		public FieldMap(ImportObjectNew importObject) : this()
		{
			if (importObject != null)
			{
				ObjectType = importObject.ObjectType;
				ObjectNumber = importObject.ObjectNumber;
				ParentObjectType = importObject.ObjectType;
			}
		}

		/// <summary>A field of a search of importObject's type: reached through the lookup field TopLevelParentItem when it has one.</summary>
		public FieldMap(ImportObjectNew importObject, FindObject.Field field) : this(importObject)
		{
			if (field != null)
			{
				ObjectType = field.ObjectType;
				FieldType = field.ItemType;
				ParentFieldType = field.TopLevelParentItem > 0 ? field.TopLevelParentItem : 0;
				DisplayName = field.Label;
				IsLookup = field.IsLookup();
			}
		}

		/// <summary>The schema field item of its object type.</summary>
		public FieldMap(ImportObjectNew importObject, SchemaItem item) : this(importObject)
		{
			if (item != null)
			{
				ObjectType = item.ObjectType;
				FieldType = item.ItemType;
				DisplayName = item.Label;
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
				ParentFieldName = source.ParentFieldName;
				SampleData = source.SampleData;
				SourceData = source.SourceData;
				SourceField = new FieldExpression(source.SourceField);
				GroupByField = new FieldExpression(source.GroupByField);
				if (source.ChildFields != null)
				{
					foreach (FieldMap child in source.ChildFields)
					{
						ChildFields.Add(new FieldMap(child));
					}
				}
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
		/// <summary>The name that tells apart parents of one type (e.g. the group-by value "Home").</summary>
		public string ParentFieldName { get; set; }
		/// <summary>For a parent field: the source column and value its children's rows are grouped by.</summary>
		public FieldExpression GroupByField { get; set; }
		/// <summary>The fields of the linked record this parent field stands for.</summary>
		public List_FieldMaps ChildFields { get; set; }
		/// <summary>The value of the preview row the field would take.</summary>
		[XmlIgnore]
		public string SampleData { get; set; }
		/// <summary>What the mapping shows as the field's source.</summary>
		[XmlIgnore]
		public string SourceData { get; set; }

		public bool IsParentFieldMap
		{
			get { return ChildFields != null && ChildFields.Count > 0; }
		}

		/// <summary>Whether the field, or one of its child fields, is mapped.</summary>
		public static bool HasFieldMappings(FieldMap fieldMap)
		{
			if (fieldMap == null)
			{
				return false;
			}
			if (fieldMap.IsMapped)
			{
				return true;
			}
			if (fieldMap.ChildFields == null)
			{
				return false;
			}
			foreach (FieldMap child in fieldMap.ChildFields)
			{
				if (HasFieldMappings(child))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The mapped child fields; static values count only when includeStaticValues.</summary>
		public int GetMappedChildCount(bool includeStaticValues)
		{
			int count = 0;
			if (ChildFields == null)
			{
				return count;
			}
			foreach (FieldMap child in ChildFields)
			{
				if (child != null && child.IsMapped && (includeStaticValues || !child.SourceField.IsStaticString))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>Whether fieldMap belongs under the same parent: one linked object type through one field (or name).</summary>
		public bool IsSameType(FieldMap fieldMap)
		{
			if (fieldMap == null || fieldMap.ObjectType != ObjectType || fieldMap.ParentFieldType != ParentFieldType)
			{
				return false;
			}
			return ParentFieldType > 0 || MesaUtilsBase.StringsAreEqual(ParentFieldName ?? string.Empty, fieldMap.ParentFieldName ?? string.Empty);
		}

		/// <summary>
		/// The field as duplicate checking names it: "objecttype,fieldobjecttype,parentitem,itemtype", zeros for a field of the object itself.
		/// </summary>
		public string ToDupeCheckingArgs()
		{
			if (ParentFieldType > 0 && ParentObjectType > 0 && ParentObjectType != ObjectType)
			{
				return string.Format("{0},{1},{2},{3}", ParentObjectType, ObjectType, ParentFieldType, FieldType);
			}
			return string.Format("{0},{1},{2},{3}", ObjectType, 0, 0, FieldType);
		}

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
			FieldMappings = new List_FieldMaps();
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
		public List_FieldMaps FieldMappings { get; set; }
		public List<FieldMap> PropertyMappings { get; set; }
		public ImportRequiredFields RequiredFields { get; set; }
		public bool allowsBlanks { get; set; }
		public bool createIfNotFound { get; set; }
		public bool updateExisting { get; set; }
		public bool usesPreMerge { get; set; }

		/// <summary>Whether any field of the object is mapped.</summary>
		public bool HasFieldMappings()
		{
			return HasFieldMappings(true);
		}

		/// <summary>Whether any field of the object is mapped; static values count only when includeStaticValues.</summary>
		public bool HasFieldMappings(bool includeStaticValues)
		{
			foreach (FieldMap fieldMap in FieldMappings)
			{
				if (fieldMap != null && fieldMap.IsMapped && (includeStaticValues || !fieldMap.SourceField.IsStaticString))
				{
					return true;
				}
			}
			return false;
		}

		public static bool HasFieldMappings(ImportObjectNew importObject)
		{
			return importObject != null && importObject.HasFieldMappings();
		}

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
			ImportObject = new ImportObjectNew();
		}

		/// <summary>The records the table's rows make by default, with the fields its columns fill.</summary>
		public ImportObjectNew ImportObject { get; set; }

		/// <summary>The table's name as an owner ("Contacts'", "Company's").</summary>
		public string NamePossessive
		{
			get
			{
				string name = string.IsNullOrEmpty(NamePlural) ? TableName ?? string.Empty : NamePlural;
				return name.EndsWith("s", StringComparison.OrdinalIgnoreCase) ? name + "'" : name + "'s";
			}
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
		InvalidDate = Date,
		YesNo,
		ImportValueIsNo = YesNo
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
		EmptyColumns = EmptyName,
		DuplicateColumnName = DuplicateName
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
