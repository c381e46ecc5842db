// The fields of the wizard's mapping tree (and a parent field's child fields), kept in display name order.
using System;
using System.Collections.Generic;

namespace Mesa
{
	[Serializable]
	public class List_FieldMaps : List<FieldMap>
	{
		public List_FieldMaps()
		{
		}

		public List_FieldMaps(int capacity) : base(capacity)
		{
		}

		/// <summary>Inserts fieldMap before the first field whose display name sorts after it.</summary>
		public void InsertField(FieldMap fieldMap)
		{
			int index = 0;
			while (index < Count && CompareByName(this[index], fieldMap) <= 0)
			{
				index++;
			}
			Insert(index, fieldMap);
		}

		/// <summary>Inserts a copy of fieldMap in name order and returns the copy.</summary>
		public FieldMap InsertCopy(FieldMap fieldMap)
		{
			FieldMap copy = new FieldMap(fieldMap);
			InsertField(copy);
			return copy;
		}

		/// <summary>Adds a copy of fieldMap at the end.</summary>
		public void AddCopy(FieldMap fieldMap)
		{
			Add(new FieldMap(fieldMap));
		}

		/// <summary>The field of the list that is fieldMap's field (object type, field type, parent field type), or null.</summary>
		public FieldMap FindFieldMap(FieldMap fieldMap)
		{
			return fieldMap == null ? null : Find(existing => existing != null
				&& existing.ObjectType == fieldMap.ObjectType
				&& existing.FieldType == fieldMap.FieldType
				&& existing.ParentFieldType == fieldMap.ParentFieldType
				&& existing.IsProperty == fieldMap.IsProperty);
		}

		/// <summary>Whether the list holds fieldMap's field.</summary>
		public bool FieldMapExists(FieldMap fieldMap)
		{
			return FindFieldMap(fieldMap) != null;
		}

		/// <summary>Whether a field of the same object type already shows the label of fieldMap.</summary>
		public new bool Contains(FieldMap fieldMap)
		{
			return fieldMap != null && Exists(existing => existing != null
				&& existing.ObjectType == fieldMap.ObjectType
				&& string.Equals(existing.DisplayName, fieldMap.DisplayName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Sorts the fields by display name.</summary>
		public new void Sort()
		{
			Sort(CompareByName);
		}

		private static int CompareByName(FieldMap x, FieldMap y)
		{
			return string.Compare(x == null ? null : x.DisplayName, y == null ? null : y.DisplayName, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
