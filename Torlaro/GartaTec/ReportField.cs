using System;

namespace GartaTec
{
	/// <summary>
	/// Asks the client for the value of a calculated field; null lets the recordset read the
	/// column from its data.
	/// </summary>
	public delegate object GetFieldValueEventHandler(ReportField field);

	/// <summary>
	/// A field a report or recordset requests: a schema field (column "f_{objecttype}_{item}" or
	/// "f_{objecttype}_{parent}_{item}", as the sort arguments split it) or a virtual field read by
	/// its name. Equal by column name, sorted by name.
	/// </summary>
	[Serializable]
	public partial class ReportField : IComparable
	{
		public string Name = string.Empty;
		public Type Type = typeof(string);
		public int ObjectType = -1;
		public int ParentItem = -1;
		public int ItemType = -1;
		public string Chain = string.Empty;
		private string _columnName;

		/// <summary>Set for fields with no schema item; the recordset reads them by Name.</summary>
		public bool GetFieldByName;

		[field: NonSerialized]
		public event GetFieldValueEventHandler GetFieldValue;

		/// <summary>A virtual field (not in the data dictionary), read by its name.</summary>
		public ReportField(string name)
		{
			Name = name;
			_columnName = name;
			GetFieldByName = true;
		}

		public ReportField(string name, Type type, int objectType, int parentItem, int itemType, string chain)
		{
			Name = name;
			Type = type ?? typeof(string);
			ObjectType = objectType;
			ParentItem = parentItem;
			ItemType = itemType;
			Chain = chain ?? string.Empty;
		}

		public string ColumnName
		{
			get
			{
				if (!string.IsNullOrEmpty(_columnName))
					return _columnName;
				return (ParentItem > 0 && ParentItem != ObjectType)
					? string.Format("f_{0}_{1}_{2}", ObjectType, ParentItem, ItemType)
					: string.Format("f_{0}_{1}", ObjectType, ItemType);
			}
			set { _columnName = value; }
		}

		/// <summary>
		/// The field's key as a tabular view's column detail has it: "{field id};{chain}"; a virtual
		/// field's key is its name.
		/// </summary>
		public string Key
		{
			get
			{
				if (GetFieldByName)
					return Name;
				int parentItem = ParentItem > 0 && ParentItem != ObjectType ? ParentItem : -1;
				return string.Format("{0};{1}", Mesa.MesaSchema.Instance.BuildFieldId(ObjectType, parentItem, ItemType), Chain);
			}
		}

		public object FireGetFieldValue()
		{
			GetFieldValueEventHandler handler = GetFieldValue;
			return handler == null ? null : handler(this);
		}

		public override bool Equals(object obj)
		{
			ReportField other = obj as ReportField;
			return other != null && other.ColumnName == ColumnName;
		}

		public override int GetHashCode()
		{
			return ColumnName.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			return string.Compare(ToString(), obj == null ? null : obj.ToString(), StringComparison.CurrentCultureIgnoreCase);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
