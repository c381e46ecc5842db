namespace FindObject
{
	using System;
	using System.Collections.Generic;
	using System.Data;

	/// <summary>
	/// A search on one object type: the fields its data view offers and the conditions chosen.
	/// </summary>
	[Serializable]
	public class FindObject
	{
		private readonly int _objectType;
		[NonSerialized]
		private readonly Mesa.MesaApi _mesaApi;
		private readonly List<Field> _fields = new List<Field>();
		private readonly List<Condition> _conditions = new List<Condition>();

		/// <summary>
		/// Loads the data view of the object type; when it can't be read the field list is empty.
		/// </summary>
		public FindObject(int objectType, Mesa.MesaApi mesaApi)
		{
			_objectType = objectType;
			_mesaApi = mesaApi;
			if (mesaApi == null)
			{
				return;
			}

			DataSet dataView = new DataSet();
			bool isDefault = false;
			if (string.IsNullOrEmpty(mesaApi.DataViewGet(objectType, ref dataView, ref isDefault))
				&& dataView != null && dataView.Tables.Count > 0)
			{
				foreach (DataRow row in dataView.Tables[0].Rows)
				{
					_fields.Add(new Field(row));
				}
			}
		}

		public int ObjectType
		{
			get { return _objectType; }
		}

		public List<Field> Fields
		{
			get { return _fields; }
		}

		public List<Condition> Conditions
		{
			get { return _conditions; }
		}

		public void AppendCondition(Condition condition)
		{
			_conditions.Add(condition);
		}

		/// <summary>The field of the data view with this full field id; null when there is none.</summary>
		public Field SearchByFullFieldID(string fullFieldId)
		{
			return _fields.Find(f => string.Equals(f.FullFieldId, fullFieldId, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Adds the user's quick view fields of the object type to the list.</summary>
		public string GetQuickFields(ref List<Field> fields)
		{
			return _mesaApi == null ? string.Empty : _mesaApi.DataViewGetQuickFields(_objectType, ref fields);
		}
	}
}
