using System;
using System.Collections.Generic;
using System.Data;
using Mesa;
using MesaUtilities;

namespace CBModel
{
	/// <summary>
	/// One object's properties and field values: fetched from the server with GetDataWait, changed with
	/// SetValue or Save's values (keyed by field label), and saved back through MesaApiUi.
	/// </summary>
	public class ItemsModel
	{
		private MesaApiUi _mesaApiUi;
		private MesaObject _mesaObject = new MesaObject();

		public void Initialize(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;
		}

		public Guid ObjectId
		{
			get { return _mesaObject.ObjectId; }
			set { _mesaObject.ObjectId = value; }
		}

		public int ObjectType
		{
			get { return _mesaObject.ObjectType; }
			set { _mesaObject.ObjectType = value; }
		}

		public bool Inactive
		{
			get { return _mesaObject.Inactive; }
		}

		public AccessLevel AccessLevel
		{
			get { return _mesaObject.Access; }
		}

		/// <summary>Fetches the object and waits for it; a failed fetch throws with the server's error text.</summary>
		public void GetDataWait(Guid objectId)
		{
			MesaObject mesaObject = null;
			string error = _mesaApiUi.MesaObjectGet(objectId, ref mesaObject);
			if (!string.IsNullOrEmpty(error))
				throw new ApplicationException(error);
			_mesaObject = mesaObject ?? new MesaObject();
		}

		/// <summary>A property the object holds itself, else the value of the field with that item type.</summary>
		public object GetValue(ObjectField field)
		{
			switch (field)
			{
				case ObjectField.ObjectID: return _mesaObject.ObjectId;
				case ObjectField.ObjectType: return _mesaObject.ObjectType;
				case ObjectField.Name: return _mesaObject.Name;
				case ObjectField.Class: return _mesaObject.SubType;
				case ObjectField.Status: return _mesaObject.Inactive;
				case ObjectField.Created: return _mesaObject.Created;
				case ObjectField.Modified: return _mesaObject.Modified;
				case ObjectField.AccessLevel: return _mesaObject.Access;
				case ObjectField.Priority: return _mesaObject.Priority;
				case ObjectField.Owner:
					return new NameGuidType(_mesaObject.OwnerName, _mesaObject.OwnerId, (int)Concepts.User, 0, false);
			}
			return _mesaObject.GetDataRowVal((int)field);
		}

		public void SetValue(int itemType, object value)
		{
			_mesaObject.VerifyTables();
			DataRow row = _mesaObject.GetDataRow(itemType);
			if (row == null)
				_mesaObject.DSMesaObject.Tables["items"].Rows.Add(itemType, value);
			else
				row["val"] = value;
		}

		/// <summary>Sets the fields named (by label) in values, then saves the object.</summary>
		public void Save(Dictionary<string, object> values)
		{
			foreach (KeyValuePair<string, object> pair in values)
			{
				int itemType = MesaSchema.Instance.ItemTypeByLabel(ObjectType, 0, pair.Key);
				if (itemType > 0)
					SetValue(itemType, pair.Value);
			}
			string error = _mesaApiUi.MesaObjectSave(ref _mesaObject);
			if (!string.IsNullOrEmpty(error))
				throw new ApplicationException(error);
		}

		/// <summary>Every field of the object: its item type, label and value.</summary>
		public DataTable GetAllFields()
		{
			DataTable fields = new DataTable("fields");
			fields.Columns.Add("objectid", typeof(Guid));
			fields.Columns.Add("label", typeof(string));
			fields.Columns.Add("val", typeof(object));
			fields.Columns.Add("type", typeof(int));
			if (_mesaObject.ValidItemTable)
			{
				foreach (DataRow row in _mesaObject.DSMesaObject.Tables["items"].Rows)
				{
					if (row.RowState == DataRowState.Deleted)
						continue;
					int itemType = MesaUtilsBase.ParseInteger(row["type"], 0);
					fields.Rows.Add(_mesaObject.ObjectId, MesaSchema.Instance.ItemLabelGet(_mesaObject.ObjectType, itemType), row["val"], itemType);
				}
			}
			return fields;
		}

		public NameGuidType ToNameGuidType()
		{
			return _mesaObject.GetNameGuidType();
		}
	}
}
