using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The schema (object types, their fields and subtypes) held in DSMesaSystem's sysobjects, sysitems
	/// and syssubtypes tables, with look-ups over it. One instance is shared by the process.
	/// </summary>
	public class MesaSchema : ISchema
	{
		public const string SYSOBJECTS = "sysobjects";
		public const string SYSITEMS = "sysitems";
		public const string SYSSUBTYPES = "syssubtypes";

		/// <summary>Object types from this number up are user-defined.</summary>
		public const int FirstCustomObjectType = 1000;

		/// <summary>Item types from this number up are user-defined fields.</summary>
		public const int FirstCustomItemType = 100000;

		public const int ActivityTable = MesaTypesBase.Activity;
		public const int SToDoTable = MesaTypesBase.Activity;

		public enum ObjectType
		{
			Activity = MesaTypesBase.Activity,
			Activities = MesaTypesBase.Activity
		}

		/// <summary>Activity subtypes every schema has.</summary>
		public enum ReservedSubType
		{
			Appointment = 1,
			Task = 2
		}

		public enum SubTypeDepth
		{
			/// <summary>Only the subtypes that have no children of their own.</summary>
			Leaves,
			/// <summary>The direct children.</summary>
			ChildrenOnly,
			/// <summary>The subtype and all its descendants.</summary>
			GetSelfAndChildren
		}

		public enum Priority
		{
			None = -1,
			Low = 0,
			Medium = 1,
			High = 2
		}

		private static readonly MesaSchema _instance = new MesaSchema();
		private readonly object _sync = new object();
		private DataSet _dsMesaSystem;
		private Dictionary<int, SchemaObject> _objects = new Dictionary<int, SchemaObject>();
		private Dictionary<string, SchemaItem> _items = new Dictionary<string, SchemaItem>();
		private Dictionary<int, List<SchemaSubType>> _subTypes = new Dictionary<int, List<SchemaSubType>>();
		private Dictionary<int, PluginInfo> _plugins = new Dictionary<int, PluginInfo>();
		private readonly ItemValidations _validations;

		private MesaSchema()
		{
			_validations = new ItemValidations(this);
		}

		public static MesaSchema Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// The schema tables; setting it rebuilds the look-ups.
		/// </summary>
		public DataSet DSMesaSystem
		{
			get { return _dsMesaSystem; }
			set
			{
				_dsMesaSystem = value;
				Initialize();
			}
		}

		public DataTable datTblSysObjects
		{
			get { return GetTable(SYSOBJECTS); }
		}

		public DataTable datTblSysItems
		{
			get { return GetTable(SYSITEMS); }
		}

		public DataTable datTblSysSubTypes
		{
			get { return GetTable(SYSSUBTYPES); }
		}

		/// <summary>
		/// Validation bits (MesaItemValueValidation) of the fields by item type.
		/// </summary>
		public ItemValidations MesaItemValidations
		{
			get { return _validations; }
		}

		private DataTable GetTable(string name)
		{
			DataSet ds = _dsMesaSystem;
			return (ds != null && ds.Tables.Contains(name)) ? ds.Tables[name] : null;
		}

		#region Loading

		/// <summary>
		/// Rebuilds the object, field and subtype look-ups from DSMesaSystem.
		/// </summary>
		public void Initialize()
		{
			InitMesaObjectList();
			InitMesaItemList();
			InitMesaObjectSubTypes();
			PopulatePluginMap();
		}

		public void Clear()
		{
			lock (_sync)
			{
				_dsMesaSystem = null;
				_objects = new Dictionary<int, SchemaObject>();
				_items = new Dictionary<string, SchemaItem>();
				_subTypes = new Dictionary<int, List<SchemaSubType>>();
				_plugins = new Dictionary<int, PluginInfo>();
			}
		}

		private static bool IsDeleted(DataRow row)
		{
			return row.RowState == DataRowState.Deleted
				|| (row.Table.Columns.Contains("deleted") && MesaUtilsBase.ParseBoolean(row["deleted"], false));
		}

		public void InitMesaObjectList()
		{
			Dictionary<int, SchemaObject> objects = new Dictionary<int, SchemaObject>();
			DataTable table = datTblSysObjects;
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					if (!IsDeleted(row))
					{
						SchemaObject obj = new SchemaObject(row);
						objects[obj.Id] = obj;
					}
				}
			}
			lock (_sync)
			{
				_objects = objects;
			}
		}

		public void InitMesaItemList()
		{
			Dictionary<string, SchemaItem> items = new Dictionary<string, SchemaItem>();
			DataTable table = datTblSysItems;
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					if (!IsDeleted(row))
					{
						SchemaItem item = new SchemaItem(row);
						items[ItemKey(item.ObjectType, item.ItemType)] = item;
					}
				}
			}
			lock (_sync)
			{
				_items = items;
			}
		}

		public void InitMesaObjectSubTypes()
		{
			Dictionary<int, List<SchemaSubType>> subTypes = new Dictionary<int, List<SchemaSubType>>();
			DataTable table = datTblSysSubTypes;
			if (table != null)
			{
				DataColumnCollection cols = table.Columns;
				foreach (DataRow row in table.Rows)
				{
					if (IsDeleted(row))
					{
						continue;
					}
					SchemaSubType subType = new SchemaSubType
					{
						ObjectType = MesaUtilsBase.ParseInteger(row["objecttype"], 0),
						Id = MesaUtilsBase.ParseInteger(cols.Contains("subtype") ? row["subtype"] : row["id"], 0),
						ParentId = cols.Contains("parentsubtype") ? MesaUtilsBase.ParseInteger(row["parentsubtype"], 0) : 0,
						Name = cols.Contains("label") ? MesaUtilsBase.ParseString(row["label"]) : string.Empty
					};
					List<SchemaSubType> list;
					if (!subTypes.TryGetValue(subType.ObjectType, out list))
					{
						list = new List<SchemaSubType>();
						subTypes.Add(subType.ObjectType, list);
					}
					list.Add(subType);
				}
			}
			foreach (List<SchemaSubType> list in subTypes.Values)
			{
				list.ForEach(st => st.HasChildren = list.Exists(c => c.ParentId == st.Id && c.Id != st.Id));
			}
			lock (_sync)
			{
				_subTypes = subTypes;
			}
		}

		/// <summary>
		/// One plugin per object type, named after the object type: the object-list view of the
		/// program (Torlaro.exe holds the views) unless the type's schema row names its own view,
		/// colour and modes.
		/// </summary>
		public void PopulatePluginMap()
		{
			Dictionary<int, PluginInfo> plugins = new Dictionary<int, PluginInfo>();
			foreach (SchemaObject obj in ObjectListGet())
			{
				plugins[obj.Id] = new PluginInfo("Torlaro.exe", "MesaUI.Plugin_ObjectList", obj.Id, obj.Name, obj.SingularName, string.Empty, 0);
			}
			DataTable table = datTblSysObjects;
			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					PluginInfo info;
					if (!IsDeleted(row) && plugins.TryGetValue(new SchemaObject(row).Id, out info))
					{
						info.Initialize(row);
					}
				}
			}
			lock (_sync)
			{
				_plugins = plugins;
			}
		}

		/// <summary>
		/// Merges a table of schema changes (named after the schema table it changes) into DSMesaSystem;
		/// with replaceTable the table takes the place of the held one. Look-ups are rebuilt by the Init methods.
		/// </summary>
		public void ApplySchemaChanges(DataTable changes, bool replaceTable)
		{
			if (changes == null || string.IsNullOrEmpty(changes.TableName))
			{
				return;
			}
			lock (_sync)
			{
				if (_dsMesaSystem == null)
				{
					_dsMesaSystem = new DataSet("MesaSystem");
				}
				string name = changes.TableName.ToLowerInvariant();
				if (replaceTable && _dsMesaSystem.Tables.Contains(name))
				{
					_dsMesaSystem.Tables.Remove(name);
				}
				if (!_dsMesaSystem.Tables.Contains(name))
				{
					DataTable copy = changes.Copy();
					copy.TableName = name;
					_dsMesaSystem.Tables.Add(copy);
					return;
				}
				DataTable target = _dsMesaSystem.Tables[name];
				foreach (DataRow row in changes.Rows)
				{
					if (row.RowState == DataRowState.Deleted)
					{
						DataRow old = FindRow(target, row, DataRowVersion.Original);
						if (old != null)
						{
							target.Rows.Remove(old);
						}
						continue;
					}
					DataRow existing = FindRow(target, row, DataRowVersion.Current);
					if (existing == null)
					{
						existing = target.NewRow();
						target.Rows.Add(existing);
					}
					foreach (DataColumn col in changes.Columns)
					{
						if (!target.Columns.Contains(col.ColumnName))
						{
							target.Columns.Add(col.ColumnName, col.DataType);
						}
						existing[col.ColumnName] = row[col];
					}
				}
				target.AcceptChanges();
			}
		}

		/// <summary>
		/// The row of the table with the same key: objecttype and type for fields, objecttype and
		/// subtype for subtypes, else the id column.
		/// </summary>
		private static DataRow FindRow(DataTable target, DataRow row, DataRowVersion version)
		{
			string[] keys;
			switch (target.TableName)
			{
				case SYSITEMS: keys = new[] { "objecttype", "type" }; break;
				case SYSSUBTYPES: keys = new[] { "objecttype", "subtype" }; break;
				default: keys = new[] { GetIdColumnName(target.TableName) }; break;
			}
			foreach (string key in keys)
			{
				if (!target.Columns.Contains(key) || !row.Table.Columns.Contains(key))
				{
					return null;
				}
			}
			foreach (DataRow candidate in target.Rows)
			{
				bool same = true;
				foreach (string key in keys)
				{
					if (!MesaUtilsBase.StringsAreEqual(MesaUtilsBase.ParseString(candidate[key]), MesaUtilsBase.ParseString(row[key, version])))
					{
						same = false;
						break;
					}
				}
				if (same)
				{
					return candidate;
				}
			}
			return null;
		}

		#endregion

		#region Objects

		public bool ObjectExists(int objectType)
		{
			return _objects.ContainsKey(objectType);
		}

		public SchemaObject ObjectGet(int objectType)
		{
			SchemaObject obj;
			return _objects.TryGetValue(objectType, out obj) ? obj : null;
		}

		/// <summary>
		/// Object types ordered by name, without those hidden by any of hideMode's flags and with all of showMode's flags.
		/// </summary>
		public List<SchemaObject> ObjectListGet(HideModes hideMode, ShowModes showMode)
		{
			List<SchemaObject> list = new List<SchemaObject>();
			foreach (SchemaObject obj in _objects.Values)
			{
				if ((obj.HideMode & (int)hideMode) == 0 && (obj.ShowMode & (int)showMode) == (int)showMode)
				{
					list.Add(obj);
				}
			}
			list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
			return list;
		}

		public List<SchemaObject> ObjectListGet()
		{
			return ObjectListGet(HideModes.Default, ShowModes.All);
		}

		public List<SchemaObject> ObjectListGet(HideModes hideMode)
		{
			return ObjectListGet(hideMode, ShowModes.All);
		}

		public List<SchemaObject> ObjectListGet(ShowModes showMode)
		{
			return ObjectListGet(HideModes.Default, showMode);
		}

		/// <summary>
		/// The plural name (or the singular one), "" for an unknown type.
		/// </summary>
		public string ObjectNameGet(int objectType, bool plural)
		{
			SchemaObject obj = ObjectGet(objectType);
			if (obj == null)
			{
				return string.Empty;
			}
			return plural || string.IsNullOrEmpty(obj.SingularName) ? obj.Name : obj.SingularName;
		}

		public string ObjectNameGet(int objectType)
		{
			return ObjectNameGet(objectType, true);
		}

		public string ObjectNameGet(Enum objectType)
		{
			return ObjectNameGet(Convert.ToInt32(objectType, CultureInfo.InvariantCulture), true);
		}

		public string ObjectSingularNameGet(int objectType)
		{
			return ObjectNameGet(objectType, false);
		}

		public string ObjectSingularNameGet(Enum objectType)
		{
			return ObjectSingularNameGet(Convert.ToInt32(objectType, CultureInfo.InvariantCulture));
		}

		public int ObjectShowModeGet(int objectType)
		{
			SchemaObject obj = ObjectGet(objectType);
			return obj == null ? 0 : obj.ShowMode;
		}

		public bool ObjectCanBeDeleted(int objectType)
		{
			SchemaObject obj = ObjectGet(objectType);
			return obj != null && !obj.IsProtected;
		}

		/// <summary>
		/// The first object type marked billable, null when there is none.
		/// </summary>
		public SchemaObject GetBillableType()
		{
			foreach (SchemaObject obj in ObjectListGet())
			{
				if (obj.IsBillable)
				{
					return obj;
				}
			}
			return null;
		}

		public void AddObject(SchemaObject obj)
		{
			if (obj == null)
			{
				return;
			}
			lock (_sync)
			{
				Dictionary<int, SchemaObject> objects = new Dictionary<int, SchemaObject>(_objects);
				objects[obj.Id] = obj;
				_objects = objects;
				DataTable table = datTblSysObjects;
				if (table != null && table.Columns.Contains("id"))
				{
					DataRow row = table.NewRow();
					row["id"] = obj.Id;
					SetIfPresent(row, "name", obj.Name);
					SetIfPresent(row, "singularname", obj.SingularName);
					SetIfPresent(row, "hidemode", obj.HideMode);
					SetIfPresent(row, "showmode", obj.ShowMode);
					SetIfPresent(row, "icon", obj.IconKey);
					SetIfPresent(row, "trackdeletion", obj.TrackDeletion);
					table.Rows.Add(row);
					table.AcceptChanges();
				}
			}
			PopulatePluginMap();
		}

		public void DeleteObject(int objectType)
		{
			lock (_sync)
			{
				Dictionary<int, SchemaObject> objects = new Dictionary<int, SchemaObject>(_objects);
				objects.Remove(objectType);
				_objects = objects;
				RemoveRows(datTblSysObjects, "id", objectType, null, 0);
				RemoveRows(datTblSysItems, "objecttype", objectType, null, 0);
				RemoveRows(datTblSysSubTypes, "objecttype", objectType, null, 0);
			}
			InitMesaItemList();
			InitMesaObjectSubTypes();
			PopulatePluginMap();
		}

		private static void SetIfPresent(DataRow row, string column, object value)
		{
			if (row.Table.Columns.Contains(column))
			{
				row[column] = value ?? (object)DBNull.Value;
			}
		}

		private static void RemoveRows(DataTable table, string column, int value, string column2, int value2)
		{
			if (table == null || !table.Columns.Contains(column) || (column2 != null && !table.Columns.Contains(column2)))
			{
				return;
			}
			for (int i = table.Rows.Count - 1; i >= 0; i--)
			{
				DataRow row = table.Rows[i];
				if (MesaUtilsBase.ParseInteger(row[column], int.MinValue) == value
					&& (column2 == null || MesaUtilsBase.ParseInteger(row[column2], int.MinValue) == value2))
				{
					table.Rows.RemoveAt(i);
				}
			}
		}

		public static bool IsCustomItem(int objectType)
		{
			return objectType >= FirstCustomObjectType;
		}

		#endregion

		#region Items

		private static string ItemKey(int objectType, int itemType)
		{
			return MesaUtilsBase.GetFieldId(objectType, itemType);
		}

		public SchemaItem ItemGet(int objectType, int itemType)
		{
			SchemaItem item;
			return _items.TryGetValue(ItemKey(objectType, itemType), out item) ? item : null;
		}

		public bool ItemExists(int objectType, int itemType)
		{
			return _items.ContainsKey(ItemKey(objectType, itemType));
		}

		public string ItemLabelGet(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item == null ? string.Empty : item.Label;
		}

		public Type ItemCtsTypeGet(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item == null ? typeof(string) : item.GetCtsType();
		}

		public ItemCtrlType ItemCtrlTypeGet(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item == null ? ItemCtrlType.Invalid : (ItemCtrlType)item.CtrlType;
		}

		/// <summary>
		/// The object type a lookup field points to, -1 when the field is not a lookup.
		/// </summary>
		public int ItemGetLookupType(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item == null ? -1 : item.LookupType;
		}

		/// <summary>
		/// The item type of parentObjectType's field with the label that looks up childObjectType; 0 when none.
		/// </summary>
		public int ItemTypeByLabel(int parentObjectType, int childObjectType, string label)
		{
			foreach (SchemaItem item in GetObjectFormItems(parentObjectType))
			{
				if (MesaUtilsBase.StringsAreEqual(item.Label, label) && (childObjectType <= 0 || item.LookupType == childObjectType))
				{
					return item.ItemType;
				}
			}
			return 0;
		}

		public bool IsDateWithTime(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item != null && item.GetCtsType() == typeof(DateTime)
				&& (item.Validations & (int)MesaItemValueValidation.DateTime) != 0;
		}

		public bool FieldIsTag(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			return item != null && item.IsTaggingField;
		}

		public FieldType FieldTypeGet(int objectType, int itemType)
		{
			SchemaItem item = ItemGet(objectType, itemType);
			if (item == null)
			{
				return FieldType.Unknown;
			}
			return FieldTypeGet(itemType, item.CtrlType, item.GetCtsType(), item.Validations);
		}

		/// <summary>
		/// The kind of field from its control type, data type and validations.
		/// </summary>
		public static FieldType FieldTypeGet(int itemType, int ctrlType, Type ctsType, int validations)
		{
			switch ((ItemCtrlType)ctrlType)
			{
				case ItemCtrlType.Memo: return FieldType.Memo;
				case ItemCtrlType.Lookup: return FieldType.Lookup;
				case ItemCtrlType.Address: return FieldType.Address;
				case ItemCtrlType.Phone: return FieldType.PhoneNumber;
				case ItemCtrlType.Email: return FieldType.EmailAddress;
			}
			if ((validations & (int)MesaItemValueValidation.URL) != 0)
			{
				return FieldType.URL;
			}
			if (ctsType == typeof(DateTime))
			{
				return (validations & (int)MesaItemValueValidation.DateTime) != 0 ? FieldType.DateTime : FieldType.Date;
			}
			if (ctsType == typeof(bool))
			{
				return FieldType.YesNo;
			}
			if (ctsType != null && SchemaItem.IsNumeric(ctsType))
			{
				return FieldType.Numeric;
			}
			return FieldType.Text;
		}

		public static FieldType FieldTypeGet(int itemType, int ctrlType, string ctsType, int validations)
		{
			return FieldTypeGet(itemType, ctrlType, MesaUtilsBase.GetType(ctsType), validations);
		}

		/// <summary>
		/// Fields of the object type, ordered by label.
		/// </summary>
		public List<SchemaItem> GetObjectFormItems(int objectType)
		{
			List<SchemaItem> list = new List<SchemaItem>();
			foreach (SchemaItem item in _items.Values)
			{
				if (item.ObjectType == objectType)
				{
					list.Add(item);
				}
			}
			list.Sort((a, b) => string.Compare(a.Label, b.Label, StringComparison.CurrentCultureIgnoreCase));
			return list;
		}

		public void GetObjectFormItems(int objectType, ref List<SchemaItem> items)
		{
			items = GetObjectFormItems(objectType);
		}

		public bool ObjectFormContainsItem(int objectType, int itemType)
		{
			return ItemExists(objectType, itemType);
		}

		/// <summary>
		/// A new user-defined field; AddField adds it to the schema.
		/// </summary>
		public SchemaItem ItemCreateCustom(int objectType, int itemType, string label, int lookupType, int lookupOptions, int bulkType, string ctsDataType, int validations, bool required, bool trackChanges)
		{
			SchemaItem item = new SchemaItem(itemType, objectType, label, validations, lookupType, bulkType, ctsDataType, false,
				string.Empty, string.Empty, string.Empty, 0, 0, required, trackChanges, string.Empty, string.Empty);
			item.LookupOptions = lookupOptions;
			return item;
		}

		public void AddField(SchemaItem item)
		{
			if (item == null)
			{
				return;
			}
			lock (_sync)
			{
				Dictionary<string, SchemaItem> items = new Dictionary<string, SchemaItem>(_items);
				items[ItemKey(item.ObjectType, item.ItemType)] = item;
				_items = items;
				DataTable table = datTblSysItems;
				if (table != null)
				{
					DataRow row = table.NewRow();
					item.ToDataRow(ref row);
					table.Rows.Add(row);
					table.AcceptChanges();
				}
			}
		}

		public void DeleteField(int objectType, int itemType)
		{
			lock (_sync)
			{
				Dictionary<string, SchemaItem> items = new Dictionary<string, SchemaItem>(_items);
				items.Remove(ItemKey(objectType, itemType));
				_items = items;
				RemoveRows(datTblSysItems, "objecttype", objectType, "type", itemType);
			}
		}

		/// <summary>
		/// The field id text of a field, "objectType:itemType".
		/// </summary>
		public string BuildFieldId(int objectType, int itemType)
		{
			return MesaUtilsBase.GetFieldId(objectType, itemType);
		}

		/// <summary>
		/// The field id of a field reached through a parent lookup field, "objectType:parentItem,lookupType:itemType".
		/// </summary>
		public string BuildFieldId(int objectType, int parentItemType, int itemType)
		{
			if (parentItemType <= 0)
			{
				return BuildFieldId(objectType, itemType);
			}
			return MesaUtilsBase.GetFieldId(objectType, parentItemType) + "," + MesaUtilsBase.GetFieldId(ItemGetLookupType(objectType, parentItemType), itemType);
		}

		/// <summary>
		/// Splits a field id: the first pair gives the object type and item type; a linked id's
		/// second pair gives the linked object type. Missing parts are -1. The bracketed form
		/// "[objectType],itemType" (a linked field "[objectType],parentItem,itemType"), as QuickNew
		/// and the copy map write field ids, is read the same way.
		/// </summary>
		public void ParseFieldId(string fieldId, out int objectType, out int itemType, out int subObjectType)
		{
			objectType = -1;
			itemType = -1;
			subObjectType = -1;
			if (string.IsNullOrEmpty(fieldId))
			{
				return;
			}
			string[] pairs = fieldId.Split(',');
			if (pairs[0].StartsWith("["))
			{
				objectType = MesaUtilsBase.ParseInteger(pairs[0].Trim('[', ']'), -1);
				itemType = pairs.Length > 1 ? MesaUtilsBase.ParseInteger(pairs[1], -1) : -1;
				subObjectType = pairs.Length > 2 ? ItemGetLookupType(objectType, itemType) : -1;
				return;
			}
			string[] first = pairs[0].Split(':');
			objectType = MesaUtilsBase.ParseInteger(first[0], -1);
			if (first.Length > 1)
			{
				itemType = MesaUtilsBase.ParseInteger(first[1], -1);
			}
			if (pairs.Length > 1)
			{
				subObjectType = MesaUtilsBase.ParseInteger(pairs[1].Split(':')[0], -1);
			}
		}

		public int LookupFieldTypeGet(int objectType, int linkedType, int subType)
		{
			foreach (SchemaItem item in GetObjectFormItems(objectType))
			{
				if (item.LookupType == linkedType && (subType < 0 || item.SubType < 0 || item.SubType == subType))
				{
					return item.ItemType;
				}
			}
			return -1;
		}

		/// <summary>
		/// True when the object type's table can take new columns (it has one).
		/// </summary>
		public bool SupportNewFields(int objectType)
		{
			SchemaObject obj = ObjectGet(objectType);
			return obj != null && SupportNewFields(objectType, obj.TableName);
		}

		public static bool SupportNewFields(int objectType, string tableName)
		{
			return objectType > 0 && !string.IsNullOrEmpty(tableName);
		}

		/// <summary>
		/// Whether newValue differs from oldValue once both are read as the field's type; true when either can't be read.
		/// </summary>
		public static bool ValueChanged(int objectType, int itemType, Type ctsType, object oldValue, object newValue)
		{
			bool oldEmpty = MesaUtilsBase.ValueIsEmpty(oldValue);
			bool newEmpty = MesaUtilsBase.ValueIsEmpty(newValue);
			if (oldEmpty || newEmpty)
			{
				return oldEmpty != newEmpty;
			}
			object oldConverted = oldValue;
			object newConverted = newValue;
			if (ctsType == null || !MesaUtils.PerformValueConversion(ref oldConverted, ctsType) || !MesaUtils.PerformValueConversion(ref newConverted, ctsType))
			{
				return true;
			}
			if (ctsType == typeof(string))
			{
				return !string.Equals((string)oldConverted, (string)newConverted, StringComparison.Ordinal);
			}
			return !oldConverted.Equals(newConverted);
		}

		/// <summary>
		/// The item type of the object property stored in the column (an item whose column name matches); 0 when none.
		/// </summary>
		public static int PropertyGetByColumnName(string columnName)
		{
			foreach (SchemaItem item in Instance._items.Values)
			{
				if (item.ObjectType <= 0 && MesaUtilsBase.StringsAreEqual(item.ColumnName, columnName))
				{
					return item.ItemType;
				}
			}
			foreach (ObjectField field in Enum.GetValues(typeof(ObjectField)))
			{
				if (field != ObjectField.None && MesaUtilsBase.StringsAreEqual(field.ToString(), columnName))
				{
					return (int)field;
				}
			}
			return 0;
		}

		#endregion

		#region Subtypes

		private List<SchemaSubType> SubTypesOf(int objectType)
		{
			List<SchemaSubType> list;
			return _subTypes.TryGetValue(objectType, out list) ? list : new List<SchemaSubType>();
		}

		public string SubTypeNameGet(int objectType, int subType)
		{
			foreach (SchemaSubType st in SubTypesOf(objectType))
			{
				if (st.Id == subType)
				{
					return st.Name;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The top-level subtype with the lowest id, -1 when the type has none.
		/// </summary>
		public int SubTypeGetFirstSubType(int objectType)
		{
			int first = -1;
			foreach (SchemaSubType st in SubTypesOf(objectType))
			{
				if (st.ParentId <= 0 && (first < 0 || st.Id < first))
				{
					first = st.Id;
				}
			}
			return first;
		}

		public bool HasSubTypes(int objectType, int subType)
		{
			foreach (SchemaSubType st in SubTypesOf(objectType))
			{
				if (st.ParentId == subType && st.Id != subType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when subType lies below parentSubType.
		/// </summary>
		public bool IsChildSubType(int objectType, int parentSubType, int subType)
		{
			List<SchemaSubType> all = SubTypesOf(objectType);
			int current = subType;
			for (int guard = 0; guard < all.Count; guard++)
			{
				SchemaSubType st = all.Find(s => s.Id == current);
				if (st == null || st.ParentId <= 0 || st.ParentId == current)
				{
					return false;
				}
				if (st.ParentId == parentSubType)
				{
					return true;
				}
				current = st.ParentId;
			}
			return false;
		}

		public List<SchemaSubType> SubTypeArrayGet(int objectType, int subType)
		{
			return SubTypeArrayGet(objectType, subType, SubTypeDepth.ChildrenOnly, false);
		}

		/// <summary>
		/// All subtypes of the object type to the depth asked.
		/// </summary>
		public List<SchemaSubType> SubTypeArrayGet(int objectType, SubTypeDepth depth, bool sortByName)
		{
			return SubTypeArrayGet(objectType, -1, depth, sortByName);
		}

		/// <summary>
		/// Subtypes below subType (all of them for a negative subType) to the depth asked, optionally sorted by name.
		/// </summary>
		public List<SchemaSubType> SubTypeArrayGet(int objectType, int subType, SubTypeDepth depth, bool sortByName)
		{
			List<SchemaSubType> all = SubTypesOf(objectType);
			List<SchemaSubType> result = new List<SchemaSubType>();
			foreach (SchemaSubType st in all)
			{
				bool below = subType < 0 || IsChildSubType(objectType, subType, st.Id);
				switch (depth)
				{
					case SubTypeDepth.ChildrenOnly:
						if (subType < 0 ? st.ParentId <= 0 : st.ParentId == subType && st.Id != subType) result.Add(st);
						break;
					case SubTypeDepth.GetSelfAndChildren:
						if (st.Id == subType || below) result.Add(st);
						break;
					case SubTypeDepth.Leaves:
						if ((st.Id == subType || below) && !HasSubTypes(objectType, st.Id)) result.Add(st);
						break;
				}
			}
			if (sortByName)
			{
				result.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
			}
			return result;
		}

		#endregion

		#region Plugins

		public PluginInfo GetPluginInfoById(int objectType)
		{
			PluginInfo info;
			return _plugins.TryGetValue(objectType, out info) ? info : null;
		}

		public List<PluginInfo> GetPluginList()
		{
			return new List<PluginInfo>(_plugins.Values);
		}

		#endregion

		#region SQL tables and types

		/// <summary>
		/// The key column of a schema table.
		/// </summary>
		public static string GetIdColumnName(string schemaTableName)
		{
			switch ((schemaTableName ?? string.Empty).ToLowerInvariant())
			{
				case SYSITEMS: return "type";
				case SYSSUBTYPES: return "subtype";
				case "sysnaming": return "name";
			}
			return "id";
		}

		/// <summary>
		/// The database table behind a schema table, "" for a name that is not one.
		/// </summary>
		public static string GetTableName(string schemaTableName)
		{
			string name = (schemaTableName ?? string.Empty).ToLowerInvariant();
			switch (name)
			{
				case SYSOBJECTS: return "dbo.MesaSysObjects";
				case SYSITEMS: return "dbo.MesaSysItems";
				case SYSSUBTYPES: return "dbo.MesaSysSubTypes";
				case "sysnaming": return "dbo.MesaSysNaming";
				case "sysmasks": return "dbo.MesaSysMasks";
			}
			return string.Empty;
		}

		public static SqlDbType GetSqlType(string ctsTypeName, int length)
		{
			int outLength, precision;
			return GetSqlType(ctsTypeName, length, out outLength, out precision);
		}

		public static SqlDbType GetSqlType(Type ctsType, int length)
		{
			return GetSqlType(ctsType == null ? null : ctsType.Name, length);
		}

		/// <summary>
		/// The SqlDbType, length and precision for a .NET type name such as "String" or "System.Int32".
		/// A string of no given length is nvarchar(4000).
		/// </summary>
		public static SqlDbType GetSqlType(string ctsTypeName, int length, out int outLength, out int precision)
		{
			string name = (ctsTypeName ?? string.Empty).Trim();
			if (name.StartsWith("System.", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(7);
			}
			outLength = 0;
			precision = 0;
			switch (name.ToLowerInvariant())
			{
				case "int32": return SqlDbType.Int;
				case "int16": return SqlDbType.SmallInt;
				case "int64": return SqlDbType.BigInt;
				case "byte": return SqlDbType.TinyInt;
				case "boolean": return SqlDbType.Bit;
				case "decimal": precision = 18; return SqlDbType.Decimal;
				case "double": return SqlDbType.Float;
				case "single": return SqlDbType.Real;
				case "datetime": return SqlDbType.DateTime;
				case "guid": return SqlDbType.UniqueIdentifier;
				case "byte[]": outLength = length; return SqlDbType.VarBinary;
			}
			outLength = length > 0 ? length : 4000;
			return SqlDbType.NVarChar;
		}

		#endregion

		/// <summary>
		/// Validation bits of the fields, by item type.
		/// </summary>
		public class ItemValidations
		{
			private readonly MesaSchema _schema;

			internal ItemValidations(MesaSchema schema)
			{
				_schema = schema;
			}

			/// <summary>
			/// The validations of the first field with the item type, 0 when there is none.
			/// </summary>
			public int GetValidationBits(int itemType)
			{
				foreach (SchemaItem item in _schema._items.Values)
				{
					if (item.ItemType == itemType)
					{
						return item.Validations;
					}
				}
				return 0;
			}
		}
	}
}
