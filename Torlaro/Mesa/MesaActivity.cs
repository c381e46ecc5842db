using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// One activity (appointment or task) held in its record, mesaObj. The activity's own fields (start, end,
	/// all-day flag, completion date ...) are items of the record that the Activities table keeps in columns;
	/// the activity lists carry the same column names, so values go between record and list row by column name.
	/// </summary>
	public partial class MesaActivity
	{
		public const string ColumnStartDate = "startdate";
		public const string ColumnEndDate = "enddate";
		public const string ColumnAllDayEvent = "alldayevent";
		public const string ColumnCompletionDate = "completiondate";

		/// <summary>
		/// The item types of the activity fields kept in Activities columns, by column (the numbers the server's
		/// CBFieldId gives them).
		/// </summary>
		private static readonly Dictionary<string, int> ColumnItemTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "duedate", 1215 },
			{ ColumnStartDate, 1216 },
			{ ColumnEndDate, 1217 },
			{ ColumnAllDayEvent, 1221 },
			{ "color", 1231 },
			{ ColumnCompletionDate, 1418 }
		};

		/// <summary>
		/// The activity's record; null until Populate or a fetch sets it.
		/// </summary>
		public MesaObject mesaObj = null;

		/// <summary>
		/// Takes the record as this activity's record.
		/// </summary>
		public void Populate(MesaObject mesaObject)
		{
			this.mesaObj = mesaObject;
		}

		public Guid ObjectId
		{
			get { return mesaObj == null ? Guid.Empty : mesaObj.ObjectId; }
		}

		public string Subject
		{
			get { return mesaObj == null ? string.Empty : mesaObj.Name; }
			set { VerifyObject(); mesaObj.Name = value; }
		}

		public int SubType
		{
			get { return mesaObj == null ? 0 : mesaObj.SubType; }
			set { VerifyObject(); mesaObj.SubType = value; }
		}

		public DateTime StartDateTime
		{
			get { return MesaUtilsBase.ParseDate(GetValue(ColumnStartDate)); }
			set { SetValue(ColumnStartDate, value); }
		}

		public DateTime EndDateTime
		{
			get { return MesaUtilsBase.ParseDate(GetValue(ColumnEndDate)); }
			set { SetValue(ColumnEndDate, value); }
		}

		public bool AllDayEvent
		{
			get { return MesaUtilsBase.ParseBoolean(GetValue(ColumnAllDayEvent), false); }
			set { SetValue(ColumnAllDayEvent, value); }
		}

		/// <summary>
		/// When the activity was completed; DateTime.MinValue while it is open. Setting MinValue reopens it.
		/// </summary>
		public DateTime CompletionDate
		{
			get
			{
				object val = GetValue(ColumnCompletionDate);
				return MesaUtilsBase.ValueIsEmpty(val) ? DateTime.MinValue : MesaUtilsBase.ParseDate(val);
			}
			set { SetValue(ColumnCompletionDate, value == DateTime.MinValue ? (object)DBNull.Value : value); }
		}

		/// <summary>
		/// The item type of the activity field kept in the column: the known ones by number, any other by the
		/// column name the schema gives its item; 0 when none.
		/// </summary>
		public static int ItemTypeOfColumn(string columnName)
		{
			int itemType;
			if (string.IsNullOrEmpty(columnName))
				return 0;
			if (ColumnItemTypes.TryGetValue(columnName, out itemType))
				return itemType;
			foreach (SchemaItem item in MesaSchema.Instance.GetObjectFormItems(MesaTypesBase.Activity))
			{
				if (MesaUtilsBase.StringsAreEqual(item.ColumnName, columnName))
					return item.ItemType;
			}
			return 0;
		}

		/// <summary>
		/// The value of the activity field stored in the column; null when the record does not hold it.
		/// </summary>
		public object GetValue(string columnName)
		{
			int itemType = ItemTypeOfColumn(columnName);
			if (mesaObj == null || itemType <= 0)
				return null;
			return mesaObj.GetDataRowVal(itemType);
		}

		/// <summary>
		/// Sets the activity field stored in the column; a column the schema does not know is ignored.
		/// </summary>
		public void SetValue(string columnName, object value)
		{
			int itemType = ItemTypeOfColumn(columnName);
			if (itemType <= 0)
				return;
			VerifyObject();
			mesaObj.VerifyTables();
			DataRow row = mesaObj.GetDataRow(itemType);
			if (row == null)
				mesaObj.DSMesaObject.Tables["items"].Rows.Add(itemType, value ?? DBNull.Value);
			else
				row["val"] = value ?? DBNull.Value;
		}

		/// <summary>
		/// Writes the activity into a row of an activity list: its id, name, subtype and inactive flag, and every
		/// field whose column the row has. With keepExistingValues a column that already holds a value is left as
		/// it is. Returns the error text, empty on success.
		/// </summary>
		public string ActivityToDataRow(ref DataRow dr, bool keepExistingValues)
		{
			if (dr == null)
				return "No activity row to fill.";
			if (mesaObj == null)
				return "The activity has no record.";

			try
			{
				SetRowValue(dr, "objectid", mesaObj.ObjectId, keepExistingValues);
				SetRowValue(dr, "name", mesaObj.Name, keepExistingValues);
				SetRowValue(dr, "subtype", mesaObj.SubType, keepExistingValues);
				SetRowValue(dr, "inactive", mesaObj.Inactive, keepExistingValues);

				foreach (KeyValuePair<string, int> field in ColumnItemTypes)
				{
					if (mesaObj.ContainsItem(field.Value))
						SetRowValue(dr, field.Key, mesaObj.GetDataRowVal(field.Value), keepExistingValues);
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			return string.Empty;
		}

		private static void SetRowValue(DataRow dr, string columnName, object value, bool keepExistingValues)
		{
			if (!dr.Table.Columns.Contains(columnName))
				return;
			if (keepExistingValues && !MesaUtilsBase.ValueIsEmpty(dr[columnName]))
				return;
			if (dr.Table.Columns[columnName].ReadOnly)
				return;
			dr[columnName] = value ?? DBNull.Value;
		}

		private void VerifyObject()
		{
			if (mesaObj == null)
				mesaObj = new MesaObject(Guid.Empty, string.Empty, MesaTypesBase.Activity, 0);
		}
	}
}
