// The search model: the searchable fields of an object type (its data view), the operators of
// each kind of field, the conditions built from them, and the argument strings the server's
// find procedures take. Built by the client's search screens and read by the server.
namespace FindObject
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Text;
	using MesaUtilities;

	/// <summary>
	/// The operators, by the id that is stored with a condition.
	/// </summary>
	public enum OperatorType
	{
		Equals = 0,
		NotEquals = 1,
		Contains = 2,
		DoesNotContain = 3,
		StartsWith = 4,
		EndsWith = 5,
		IsEmpty = 6,
		IsNotEmpty = 7,
		/// <summary>Value and Value2 are the start and end, Value3 the DateRange they came from.</summary>
		DateRangeWithin = 8,
		/// <summary>Value, Value2 and Value3 are month, day and year; 0 or -1 leaves a part open.</summary>
		PartialDatesMatch = 9,
		/// <summary>Value is 1 or 0.</summary>
		Is = 10,
		/// <summary>Value, Value2 and Value3 are the CustomDateDirection, amount and DateUnits.</summary>
		CustomRangeWithin = 11,
		/// <summary>Value3 is the DateRange relative to today.</summary>
		Today = 12
	}

	/// <summary>
	/// A comparison a condition applies to its field.
	/// </summary>
	[Serializable]
	public class Operator
	{
		/// <summary>
		/// The operator ids as numbers (Op is compared with both these and stored ids).
		/// </summary>
		public static class OperandType
		{
			public const int Equals = (int)OperatorType.Equals;
			public const int NotEquals = (int)OperatorType.NotEquals;
			public const int Contains = (int)OperatorType.Contains;
			public const int DoesNotContain = (int)OperatorType.DoesNotContain;
			public const int StartsWith = (int)OperatorType.StartsWith;
			public const int EndsWith = (int)OperatorType.EndsWith;
			public const int IsEmpty = (int)OperatorType.IsEmpty;
			public const int IsNotEmpty = (int)OperatorType.IsNotEmpty;
			public const int DateRangeWithin = (int)OperatorType.DateRangeWithin;
			public const int PartialDatesMatch = (int)OperatorType.PartialDatesMatch;
			public const int Is = (int)OperatorType.Is;
			public const int CustomRangeWithin = (int)OperatorType.CustomRangeWithin;
			public const int Today = (int)OperatorType.Today;
		}

		/// <summary>No operator chosen.</summary>
		public static readonly Operator Empty = new Operator(-1, string.Empty, null);

		private readonly int _op;
		private readonly string _name;
		private readonly DataType _dataType;

		public Operator(OperatorType type, string name, DataType dataType)
			: this((int)type, name, dataType)
		{
		}

		private Operator(int op, string name, DataType dataType)
		{
			_op = op;
			_name = name;
			_dataType = dataType;
		}

		public int Op
		{
			get { return _op; }
		}

		public string Name
		{
			get { return _name; }
		}

		public DataType DataType
		{
			get { return _dataType; }
		}

		public override string ToString()
		{
			return _name;
		}

		/// <summary>
		/// The operator with this id among those of every kind of field; Empty when none has it.
		/// </summary>
		public static Operator FromId(int op)
		{
			foreach (DataType dataType in DataType.All)
			{
				Operator found = dataType.Find(op);
				if (found != null)
				{
					return found;
				}
			}
			return Empty;
		}
	}

	/// <summary>
	/// A kind of field and the operators that apply to it.
	/// </summary>
	[Serializable]
	public abstract class DataType
	{
		private List<Operator> _operators;

		internal static IEnumerable<DataType> All
		{
			get
			{
				yield return DataTypeString.Singleton;
				yield return DataTypeDate.Singleton;
				yield return DataTypeBoolean.Singleton;
				yield return DataTypeLookup.Singleton;
			}
		}

		public List<Operator> Operators
		{
			get
			{
				if (_operators == null)
				{
					_operators = new List<Operator>();
					foreach (KeyValuePair<OperatorType, string> op in OperatorNames())
					{
						_operators.Add(new Operator(op.Key, op.Value, this));
					}
				}
				return _operators;
			}
		}

		protected abstract IEnumerable<KeyValuePair<OperatorType, string>> OperatorNames();

		internal Operator Find(int op)
		{
			return Operators.Find(o => o.Op == op);
		}

		internal Operator FindByName(string name)
		{
			return Operators.Find(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(((OperatorType)o.Op).ToString(), name, StringComparison.OrdinalIgnoreCase));
		}

		protected static KeyValuePair<OperatorType, string> Op(OperatorType type, string name)
		{
			return new KeyValuePair<OperatorType, string>(type, name);
		}

		/// <summary>
		/// The kind of a field from its control type and data type.
		/// </summary>
		public static DataType FromField(int ctrlType, Type ctsType)
		{
			if (ctrlType == (int)ItemCtrlType.Lookup)
			{
				return DataTypeLookup.Singleton;
			}
			if (ctsType == typeof(DateTime))
			{
				return DataTypeDate.Singleton;
			}
			if (ctsType == typeof(bool))
			{
				return DataTypeBoolean.Singleton;
			}
			return DataTypeString.Singleton;
		}
	}

	/// <summary>
	/// The shared instance of each kind of field and the look-up of its operators.
	/// </summary>
	[Serializable]
	public abstract class DataTypeBase<T> : DataType where T : DataType, new()
	{
		public static readonly T Singleton = new T();

		/// <summary>The operator with this id, or null when this kind of field has none.</summary>
		public static Operator GetOperator(int op)
		{
			return Singleton.Find(op);
		}

		public static Operator GetOperatorByName(string name)
		{
			return Singleton.FindByName(name);
		}
	}

	[Serializable]
	public class DataTypeString : DataTypeBase<DataTypeString>
	{
		protected override IEnumerable<KeyValuePair<OperatorType, string>> OperatorNames()
		{
			yield return Op(OperatorType.Equals, "Equals");
			yield return Op(OperatorType.NotEquals, "Does not equal");
			yield return Op(OperatorType.Contains, "Contains");
			yield return Op(OperatorType.DoesNotContain, "Does not contain");
			yield return Op(OperatorType.StartsWith, "Starts with");
			yield return Op(OperatorType.EndsWith, "Ends with");
			yield return Op(OperatorType.IsEmpty, "Is empty");
			yield return Op(OperatorType.IsNotEmpty, "Is not empty");
		}
	}

	[Serializable]
	public class DataTypeDate : DataTypeBase<DataTypeDate>
	{
		protected override IEnumerable<KeyValuePair<OperatorType, string>> OperatorNames()
		{
			yield return Op(OperatorType.DateRangeWithin, "Within");
			yield return Op(OperatorType.PartialDatesMatch, "Matches");
			yield return Op(OperatorType.CustomRangeWithin, "Within the last/next");
			yield return Op(OperatorType.Today, "Today");
			yield return Op(OperatorType.IsEmpty, "Is empty");
			yield return Op(OperatorType.IsNotEmpty, "Is not empty");
		}
	}

	[Serializable]
	public class DataTypeBoolean : DataTypeBase<DataTypeBoolean>
	{
		protected override IEnumerable<KeyValuePair<OperatorType, string>> OperatorNames()
		{
			yield return Op(OperatorType.Is, "Is");
		}
	}

	[Serializable]
	public class DataTypeLookup : DataTypeBase<DataTypeLookup>
	{
		protected override IEnumerable<KeyValuePair<OperatorType, string>> OperatorNames()
		{
			yield return Op(OperatorType.Equals, "Equals");
			yield return Op(OperatorType.NotEquals, "Does not equal");
			yield return Op(OperatorType.IsEmpty, "Is empty");
			yield return Op(OperatorType.IsNotEmpty, "Is not empty");
		}
	}

	/// <summary>
	/// A searchable field of an object type, as a row of its data view lists it: the object type
	/// searched (objecttype), the field's own object and item type (fieldobjecttype,
	/// fielditemtype), the lookup field of the searched object it is reached through
	/// (fieldparentitem), the chain of further links ("itemtype:objecttype,..."), its control
	/// type and the label it is shown with (displayas).
	/// </summary>
	[Serializable]
	public class Field : IComparable
	{
		public static readonly Field Empty = new Field();

		private int _topObjectType = -1;
		private int _objectType = -1;
		private int _itemType = -1;
		private int _topLevelParentItem = -1;
		private int _ctrlType = -1;
		private string _chain = string.Empty;
		internal string _fullLabel = string.Empty;
		private DataType _dataType = DataTypeString.Singleton;

		public Field()
		{
		}

		/// <summary>A field of the object type itself with no item: the object as a whole.</summary>
		public Field(int objectType)
			: this(objectType, -1)
		{
		}

		public Field(int objectType, int itemType)
		{
			_topObjectType = objectType;
			_objectType = objectType;
			_itemType = itemType;
			SchemaItem item = SchemaItemGet(objectType, itemType);
			if (item != null)
			{
				_ctrlType = item.CtrlType;
				_fullLabel = item.Label;
				_dataType = DataType.FromField(item.CtrlType, item.GetCtsType());
			}
		}

		public Field(int objectType, int itemType, Type type)
			: this(objectType, itemType)
		{
			_dataType = DataType.FromField(_ctrlType, type);
		}

		public Field(DataRow row)
		{
			_objectType = ReadInt(row, "fieldobjecttype");
			_topObjectType = ReadInt(row, "objecttype");
			if (_topObjectType <= 0)
			{
				_topObjectType = _objectType;
			}
			_itemType = ReadInt(row, "fielditemtype");
			_topLevelParentItem = ReadInt(row, "fieldparentitem");
			_chain = ReadString(row, "chain");
			_fullLabel = ReadString(row, "displayas");

			SchemaItem item = SchemaItemGet(_objectType, _itemType);
			_ctrlType = ReadInt(row, "ctrltype");
			if (_ctrlType < 0 && item != null)
			{
				_ctrlType = item.CtrlType;
			}
			_dataType = DataType.FromField(_ctrlType, item == null ? typeof(string) : item.GetCtsType());
			if (string.IsNullOrEmpty(_fullLabel))
			{
				_fullLabel = Label;
			}
		}

		/// <summary>The object type searched (the one whose data view lists the field).</summary>
		public int TopObjectType
		{
			get { return _topObjectType; }
		}

		/// <summary>The object type the field belongs to.</summary>
		public int ObjectType
		{
			get { return _objectType; }
		}

		public int ItemType
		{
			get { return _itemType; }
		}

		/// <summary>The lookup field of the searched object the field is reached through; -1 for its own fields.</summary>
		public int TopLevelParentItem
		{
			get { return _topLevelParentItem; }
		}

		/// <summary>The object type the top-level lookup field points to.</summary>
		public int TopLevelLookupType
		{
			get
			{
				SchemaItem item = SchemaItemGet(_topObjectType, _topLevelParentItem);
				return item == null ? _objectType : item.LookupType;
			}
		}

		public int CtrlType
		{
			get { return _ctrlType; }
		}

		/// <summary>The control type of the searched object's field: the lookup field when reached through one.</summary>
		public int TopLevelCtrlType
		{
			get
			{
				if (_topLevelParentItem <= 0)
				{
					return _ctrlType;
				}
				SchemaItem item = SchemaItemGet(_topObjectType, _topLevelParentItem);
				return item == null ? _ctrlType : item.CtrlType;
			}
		}

		/// <summary>Further links ("itemtype:objecttype" pairs, comma separated); empty for direct fields.</summary>
		public string Chain
		{
			get { return _chain; }
			set { _chain = value ?? string.Empty; }
		}

		public DataType DataType
		{
			get { return _dataType; }
		}

		/// <summary>The field's own label.</summary>
		public string Label
		{
			get
			{
				SchemaItem item = SchemaItemGet(_objectType, _itemType);
				return item == null || string.IsNullOrEmpty(item.Label) ? _fullLabel : item.Label;
			}
		}

		/// <summary>The label the data view shows, naming the link the field is reached through.</summary>
		public string FullLabel
		{
			get { return string.IsNullOrEmpty(_fullLabel) ? Label : _fullLabel; }
		}

		/// <summary>"objecttype:itemtype", or "objecttype:parentitem,objecttype:itemtype" through a lookup field.</summary>
		public string FieldId
		{
			get
			{
				if (_topLevelParentItem > 0)
				{
					return string.Format("{0}:{1},{2}:{3}", _topObjectType, _topLevelParentItem, _objectType, _itemType);
				}
				return string.Format("{0}:{1}", _objectType, _itemType);
			}
		}

		/// <summary>The field id with its chain: what tells two fields of one data view apart.</summary>
		public string FullFieldId
		{
			get { return _chain.Length == 0 ? FieldId : FieldId + "," + _chain; }
		}

		/// <summary>
		/// The field as its data view row names it: objecttype,fieldobjecttype,fieldparentitem,fielditemtype,chain.
		/// </summary>
		public string FullFieldIdToCSV()
		{
			return string.Format("{0},{1},{2},{3},{4}", _topObjectType, _objectType, _topLevelParentItem, _itemType, _chain);
		}

		/// <summary>The field as a data view stores it (the same columns as FullFieldIdToCSV).</summary>
		public string ToDataViewArgs()
		{
			return FullFieldIdToCSV();
		}

		/// <summary>
		/// The field as merges and reports read it: "objecttype,parentitem,itemtype" (parentitem -1
		/// for the object's own fields), then the chain's links.
		/// </summary>
		public string ToReportingArgs()
		{
			string args = string.Format("{0},{1},{2}", _topObjectType, _topLevelParentItem > 0 ? _topLevelParentItem : -1, _itemType);
			return _chain.Length == 0 ? args : args + "," + _chain;
		}

		public bool IsLookup()
		{
			return _dataType is DataTypeLookup;
		}

		public bool IsNumeric()
		{
			SchemaItem item = SchemaItemGet(_objectType, _itemType);
			return item != null && item.IsNumeric();
		}

		public bool IsDateWithTime()
		{
			return _dataType is DataTypeDate && Mesa.MesaSchema.Instance.IsDateWithTime(_objectType, _itemType);
		}

		/// <summary>A field chosen from a fixed list of values.</summary>
		public bool IsDropDown()
		{
			return Mesa.MesaSchema.Instance.FieldTypeGet(_objectType, _itemType) == FieldType.Selector;
		}

		public override string ToString()
		{
			return FullLabel;
		}

		public int CompareTo(object obj)
		{
			Field other = obj as Field;
			return other == null ? 1 : string.Compare(FullLabel, other.FullLabel, StringComparison.CurrentCultureIgnoreCase);
		}

		internal bool SameField(int objectType, int parentItem, int itemType, string chain)
		{
			return _objectType == objectType && _itemType == itemType
				&& Math.Max(_topLevelParentItem, -1) == Math.Max(parentItem, -1)
				&& string.Equals(_chain, chain ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		private static SchemaItem SchemaItemGet(int objectType, int itemType)
		{
			if (objectType <= 0 || itemType <= 0)
			{
				return null;
			}
			return Mesa.MesaSchema.Instance.ItemGet(objectType, itemType);
		}

		internal static int ReadInt(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) ? MesaUtilsBase.ParseInteger(row[column], -1) : -1;
		}

		internal static string ReadString(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) ? MesaUtilsBase.ParseString(row[column]) : string.Empty;
		}
	}

	/// <summary>
	/// One condition of a search: field, operator and up to three values (their meaning depends on
	/// the operator). A narrowing condition must hold in addition to the ones before it (and);
	/// otherwise either may hold (or). OpenedGroups/ClosedGroups count the parentheses opened
	/// before and closed after the condition.
	/// </summary>
	[Serializable]
	public class Condition
	{
		private Field _field;
		private Operator _operator;
		private string _value;
		private string _value2;
		private string _value3;
		private bool _narrowResults;

		public Condition(Field field, Operator oper, string value, string value2, string value3, bool narrowResults)
		{
			_field = field ?? Field.Empty;
			_operator = oper ?? Operator.Empty;
			_value = value ?? string.Empty;
			_value2 = value2 ?? string.Empty;
			_value3 = value3 ?? string.Empty;
			_narrowResults = narrowResults;
		}

		public Field Field
		{
			get { return _field; }
		}

		public Operator Operator
		{
			get { return _operator; }
		}

		public string Value
		{
			get { return _value; }
		}

		public string Value2
		{
			get { return _value2; }
		}

		public string Value3
		{
			get { return _value3; }
		}

		public bool NarrowResults
		{
			get { return _narrowResults; }
		}

		public int OpenedGroups { get; set; }

		public int ClosedGroups { get; set; }

		/// <summary>
		/// The condition as stored with a query and passed to the find: the field's data view
		/// columns, then operator, the three values, the narrowing flag and the opened and closed
		/// parentheses, separated by "|"
		/// (a "\", "|" or ";" inside a value is escaped with "\").
		/// </summary>
		public string ToStoredQueryArgs()
		{
			return ToArgs(_field.TopObjectType);
		}

		internal string ToArgs(int objectType)
		{
			int topObjectType = _field.TopObjectType > 0 ? _field.TopObjectType : objectType;
			return string.Join("|", new string[]
			{
				string.Format("{0},{1},{2},{3},{4}", topObjectType, _field.ObjectType, _field.TopLevelParentItem, _field.ItemType, Escape(_field.Chain)),
				_operator.Op.ToString(),
				Escape(_value),
				Escape(_value2),
				Escape(_value3),
				_narrowResults ? "1" : "0",
				OpenedGroups.ToString(),
				ClosedGroups.ToString()
			});
		}

		private static string Escape(string value)
		{
			return value.Replace("\\", "\\\\").Replace("|", "\\|").Replace(";", "\\;");
		}
	}

	/// <summary>
	/// A date range chosen for a search: a named range, a wildcard date or a custom range.
	/// </summary>
	[Serializable]
	public class DateRangeFilter
	{
		public DateRange DateRange { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public int Month { get; set; }
		public int Day { get; set; }
		public int Year { get; set; }
		public CustomDateDirection CustomDateDirection { get; set; }
		public int CustomDateAmount { get; set; }
		public DateUnits CustomDateUnit { get; set; }
	}

	/// <summary>
	/// Turns conditions into the arguments of the find procedures and reads stored conditions back.
	/// </summary>
	public static class FindObjectWorker
	{
		/// <summary>The conditions as the find takes them, one per condition, separated by ";".</summary>
		public static string BuildArgumentList(int objectType, List<Condition> conditions)
		{
			StringBuilder args = new StringBuilder();
			if (conditions != null)
			{
				foreach (Condition condition in conditions)
				{
					if (args.Length != 0)
					{
						args.Append(";");
					}
					args.Append(condition.ToArgs(objectType));
				}
			}
			return args.ToString();
		}

		/// <summary>The object filter of a find: the active status and the classes ("status|classes").</summary>
		public static string BuildFilterList(int status, string classes)
		{
			return string.Format("{0}|{1}", status, classes ?? string.Empty);
		}

		public static string BuildFilterList(ActiveObjects status, string classes)
		{
			return BuildFilterList((int)status, classes);
		}

		public static List<Condition> GetConditionsList(List<Field> fields, DataSet conditions)
		{
			return GetConditionsList(null, fields, conditions);
		}

		/// <summary>
		/// The conditions of a stored query or report (first table: fieldobjecttype, fieldparentitem,
		/// fielditemtype, chain, operator, value, value2, value3, narrow, openedgroups, closedgroups), each on the field of the
		/// list it names; a field not in the list is made from the row, labelled from the schema.
		/// </summary>
		public static List<Condition> GetConditionsList(ISchema schema, List<Field> fields, DataSet conditions)
		{
			List<Condition> result = new List<Condition>();
			if (conditions == null || conditions.Tables.Count == 0)
			{
				return result;
			}

			foreach (DataRow row in conditions.Tables[0].Rows)
			{
				int objectType = Field.ReadInt(row, "fieldobjecttype");
				int parentItem = Field.ReadInt(row, "fieldparentitem");
				int itemType = Field.ReadInt(row, "fielditemtype");
				string chain = Field.ReadString(row, "chain");

				Field field = fields == null ? null : fields.Find(f => f.SameField(objectType, parentItem, itemType, chain));
				if (field == null)
				{
					field = new Field(row);
					if (schema != null && string.IsNullOrEmpty(field.FullLabel))
					{
						field._fullLabel = schema.ItemLabelGet(objectType, itemType);
					}
				}

				Operator oper = Operator.FromId(Field.ReadInt(row, "operator"));
				Condition condition = new Condition(field, oper, Field.ReadString(row, "value"), Field.ReadString(row, "value2"),
					Field.ReadString(row, "value3"), MesaUtilsBase.ParseBoolean(Field.ReadString(row, "narrow"), false));
				condition.OpenedGroups = Math.Max(Field.ReadInt(row, "openedgroups"), 0);
				condition.ClosedGroups = Math.Max(Field.ReadInt(row, "closedgroups"), 0);
				result.Add(condition);
			}
			return result;
		}
	}
}
