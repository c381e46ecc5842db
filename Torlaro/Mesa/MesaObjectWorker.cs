using System;
using System.Data;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Reads and writes the field values of a MesaObject: plain values in its "items" table (type, val),
	/// long texts and binary values in its "itemsbulk" table (type, valimage, valtext).
	/// </summary>
	public static class MesaObjectWorker
	{
		/// <summary>
		/// Sets a field's value, adding the field when the object does not hold it yet. Byte arrays go to the
		/// bulk table; null clears the value.
		/// </summary>
		public static void SetItem(ref MesaObject mesaObject, int itemType, object value)
		{
			if (mesaObject == null)
			{
				return;
			}
			mesaObject.VerifyTables();
			object dbValue = value ?? DBNull.Value;
			if (value is byte[])
			{
				DataRow bulkRow = mesaObject.GetDataRowBulk(itemType);
				if (bulkRow == null)
				{
					bulkRow = mesaObject.DSMesaObject.Tables["itemsbulk"].NewRow();
					bulkRow["type"] = itemType;
					mesaObject.DSMesaObject.Tables["itemsbulk"].Rows.Add(bulkRow);
				}
				bulkRow["valimage"] = dbValue;
				return;
			}
			DataRow row = mesaObject.GetDataRow(itemType);
			if (row == null)
			{
				row = mesaObject.DSMesaObject.Tables["items"].NewRow();
				row["type"] = itemType;
				mesaObject.DSMesaObject.Tables["items"].Rows.Add(row);
			}
			row["val"] = dbValue;
		}

		/// <summary>
		/// Gets a field's value converted to the given type; false when the object holds no value for it
		/// or the value does not convert.
		/// </summary>
		public static bool GetItem(MesaObject mesaObject, int itemType, out object value, Type type)
		{
			value = null;
			if (mesaObject == null)
			{
				return false;
			}
			object stored = mesaObject.GetDataRowVal(itemType);
			if (stored == null || stored == DBNull.Value)
			{
				DataRow bulkRow = mesaObject.GetDataRowBulk(itemType);
				if (bulkRow == null)
				{
					return false;
				}
				stored = (type == typeof(byte[])) ? bulkRow["valimage"] : bulkRow["valtext"];
				if (stored == null || stored == DBNull.Value)
				{
					return false;
				}
			}
			if (type == null || type.IsInstanceOfType(stored))
			{
				value = stored;
				return true;
			}
			try
			{
				if (type == typeof(Guid))
				{
					value = MesaUtilsBase.ParseGuid(stored);
				}
				else if (type.IsEnum)
				{
					value = Enum.ToObject(type, MesaUtilsBase.ParseInteger(stored));
				}
				else
				{
					value = Convert.ChangeType(stored, type);
				}
				return true;
			}
			catch (Exception)
			{
				value = null;
				return false;
			}
		}

		/// <summary>
		/// Gets a field's value as text, from the items or the bulk table; maxLength above 0 cuts it.
		/// </summary>
		public static bool GetItemText(MesaObject mesaObject, int itemType, out string text, int maxLength)
		{
			object value;
			bool found = GetItem(mesaObject, itemType, out value, typeof(string));
			text = found ? (string)value : string.Empty;
			if (maxLength > 0 && text.Length > maxLength)
			{
				text = text.Substring(0, maxLength);
			}
			return found;
		}

		/// <summary>
		/// True when the object holds the same value for the field (both empty counts as equal).
		/// </summary>
		public static bool ItemEquals(MesaObject mesaObject, int itemType, object value)
		{
			object stored;
			bool found = GetItem(mesaObject, itemType, out stored, null);
			bool valueEmpty = value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0);
			if (!found)
			{
				return valueEmpty;
			}
			if (valueEmpty)
			{
				return stored is string && ((string)stored).Length == 0;
			}
			if (stored.Equals(value))
			{
				return true;
			}
			return string.Equals(Convert.ToString(stored), Convert.ToString(value), StringComparison.Ordinal);
		}
	}

	/// <summary>
	/// Fields of a batch job object that the batch queue reads back.
	/// </summary>
	public static class InternalField
	{
		public const int SubmitTime = 9101;
		public const int StartTime = 9102;
		public const int StopTime = 9103;
		public const int StartTimeScheduled = 9104;
		public const int StopTimeScheduled = 9105;
		public const int MaximumTimeToRunSeconds = 9106;
		public const int PauseTimeScheduled = 9107;
		public const int MesaUserIdThatStoppedJob = 9108;
		public const int TotalCount = 9109;
		public const int ProcessedCount = 9110;
		public const int ErrorText = 9111;
		public const int DsBatchStatus = 9112;
	}
}
