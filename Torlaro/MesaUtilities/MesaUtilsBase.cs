using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace MesaUtilities
{
	/// <summary>
	/// Value parsing with fallbacks, collection and DataSet checks, names, dates and files, shared by client and server.
	/// </summary>
	public class MesaUtilsBase
	{
		/// <summary>
		/// Object type numbers the client names directly.
		/// </summary>
		public static class ClientObjectType
		{
			public const int None = 0;
			public const int Activity = MesaTypesBase.Activity;
			public const int Contact = MesaTypesBase.Contact;
			public const int Note = MesaTypesBase.Notes;
			public const int Attachment = MesaTypesBase.Attachment;
			public const int Event = MesaTypesBase.Event;
		}

		#region Parsing

		private static bool IsNull(object value)
		{
			return value == null || value == DBNull.Value;
		}

		public static string ParseString(object value)
		{
			return ParseString(value, false);
		}

		/// <summary>
		/// Text of a value; null and DBNull give "" (or null when nullIfEmpty is set, which also turns "" into null).
		/// </summary>
		public static string ParseString(object value, bool nullIfEmpty)
		{
			string result = IsNull(value) ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
			if (nullIfEmpty && string.IsNullOrEmpty(result))
			{
				return null;
			}
			return result ?? string.Empty;
		}

		public static int ParseInteger(object value)
		{
			return ParseInteger(value, 0);
		}

		public static int ParseInteger(object value, int defaultValue)
		{
			bool converted = false;
			int result = ParseInteger(value, ref converted);
			return converted ? result : defaultValue;
		}

		public static int ParseInteger(object value, ref bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return 0;
			}
			try
			{
				if (value is Enum)
				{
					converted = true;
					return Convert.ToInt32(value);
				}
				if (value is bool)
				{
					converted = true;
					return (bool)value ? 1 : 0;
				}
				if (value is IConvertible && !(value is string) && !(value is char))
				{
					decimal d = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
					if (d >= int.MinValue && d <= int.MaxValue)
					{
						converted = true;
						return (int)d;
					}
					return 0;
				}
				string text = value.ToString().Trim();
				int result;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out result)
					|| int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					converted = true;
					return result;
				}
				decimal dec;
				if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out dec) && dec >= int.MinValue && dec <= int.MaxValue)
				{
					converted = true;
					return (int)dec;
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}

		public static Guid ParseGuid(object value)
		{
			bool converted = false;
			return ParseGuid(value, ref converted);
		}

		/// <summary>
		/// A Guid from a Guid, a string or bytes; Guid.Empty when it can't be read.
		/// </summary>
		public static Guid ParseGuid(object value, ref bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return Guid.Empty;
			}
			if (value is Guid)
			{
				converted = true;
				return (Guid)value;
			}
			if (value is byte[] && ((byte[])value).Length == 16)
			{
				converted = true;
				return new Guid((byte[])value);
			}
			Guid result;
			if (Guid.TryParse(value.ToString().Trim(), out result))
			{
				converted = true;
				return result;
			}
			return Guid.Empty;
		}

		public static bool ParseBoolean(object value)
		{
			return ParseBoolean(value, false);
		}

		public static bool ParseBoolean(object value, bool defaultValue)
		{
			bool converted = false;
			bool result = ParseBoolean(value, ref converted);
			return converted ? result : defaultValue;
		}

		/// <summary>
		/// Reads bools, numbers (non-zero is true) and the texts true/false, yes/no, y/n, on/off, 1/0.
		/// </summary>
		public static bool ParseBoolean(object value, ref bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return false;
			}
			if (value is bool)
			{
				converted = true;
				return (bool)value;
			}
			if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
			{
				try
				{
					converted = true;
					return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
				}
				catch (Exception)
				{
					converted = false;
					return false;
				}
			}
			string text = value.ToString().Trim().ToLowerInvariant();
			switch (text)
			{
				case "true":
				case "yes":
				case "y":
				case "on":
				case "t":
					converted = true;
					return true;
				case "false":
				case "no":
				case "n":
				case "off":
				case "f":
					converted = true;
					return false;
			}
			decimal number;
			if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
			{
				converted = true;
				return number != 0;
			}
			return false;
		}

		public static DateTime ParseDate(object value)
		{
			bool converted = false;
			return ParseDate(value, ref converted);
		}

		/// <summary>
		/// A date from a DateTime or text (current culture, then invariant); DateTime.MinValue when it can't be read.
		/// </summary>
		public static DateTime ParseDate(object value, ref bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return DateTime.MinValue;
			}
			if (value is DateTime)
			{
				converted = true;
				return (DateTime)value;
			}
			if (value is DateTimeOffset)
			{
				converted = true;
				return ((DateTimeOffset)value).DateTime;
			}
			string text = value.ToString().Trim();
			DateTime result;
			if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
				|| DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
			{
				converted = true;
				return result;
			}
			return DateTime.MinValue;
		}

		public static decimal ParseDecimal(object value)
		{
			return ParseDecimal(value, decimal.Zero);
		}

		public static decimal ParseDecimal(object value, decimal defaultValue)
		{
			bool converted;
			decimal result = ParseDecimal(value, out converted);
			return converted ? result : defaultValue;
		}

		public static decimal ParseDecimal(object value, out bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return decimal.Zero;
			}
			try
			{
				if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
				{
					decimal d = Convert.ToDecimal(value, CultureInfo.CurrentCulture);
					converted = true;
					return d;
				}
				decimal result;
				string text = value.ToString().Trim();
				if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out result)
					|| decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					converted = true;
					return result;
				}
			}
			catch (Exception)
			{
			}
			return decimal.Zero;
		}

		public static double ParseDouble(object value, double defaultValue)
		{
			bool converted;
			double result = ParseDouble(value, out converted);
			return converted ? result : defaultValue;
		}

		public static double ParseDouble(object value, out bool converted)
		{
			converted = false;
			if (IsNull(value))
			{
				return 0;
			}
			try
			{
				if (value is IConvertible && !(value is string) && !(value is char) && !(value is DateTime))
				{
					double d = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					converted = true;
					return d;
				}
				double result;
				string text = value.ToString().Trim();
				if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out result)
					|| double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					converted = true;
					return result;
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}

		/// <summary>
		/// A time span from a TimeSpan or text; TimeSpan.MinValue when it can't be read (an empty setting is none).
		/// </summary>
		public static TimeSpan ParseTimeSpan(object value)
		{
			if (IsNull(value))
			{
				return TimeSpan.MinValue;
			}
			if (value is TimeSpan)
			{
				return (TimeSpan)value;
			}
			TimeSpan result;
			if (TimeSpan.TryParse(value.ToString().Trim(), CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return TimeSpan.MinValue;
		}

		public static T ParseEnumerator<T>(object value)
		{
			return ParseEnumerator(value, default(T));
		}

		/// <summary>
		/// An enum value from the value itself, its number or its name (case ignored); defaultValue when it names none.
		/// </summary>
		public static T ParseEnumerator<T>(object value, T defaultValue)
		{
			if (IsNull(value))
			{
				return defaultValue;
			}
			Type enumType = typeof(T);
			if (value is T)
			{
				return (T)value;
			}
			try
			{
				string text = value.ToString().Trim();
				int number;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					return (T)Enum.ToObject(enumType, number);
				}
				if (value is Enum || value is IConvertible && !(value is string))
				{
					return (T)Enum.ToObject(enumType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
				if (text.Length > 0)
				{
					return (T)Enum.Parse(enumType, text, true);
				}
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// True when the value reads as a Guid and, when emptyIsInvalid is set, is not Guid.Empty.
		/// </summary>
		public static bool IsGuidValid(object value, bool emptyIsInvalid)
		{
			bool converted = false;
			Guid guid = ParseGuid(value, ref converted);
			return converted && (!emptyIsInvalid || guid != Guid.Empty);
		}

		public static bool ValueIsEmpty(object value)
		{
			return IsNull(value) || (value is string && ((string)value).Length == 0) || (value is Guid && (Guid)value == Guid.Empty);
		}

		#endregion

		#region Collections and DataSets

		public static bool CollectionIsNullOrEmpty(IEnumerable collection)
		{
			if (collection == null)
			{
				return true;
			}
			ICollection col = collection as ICollection;
			if (col != null)
			{
				return col.Count == 0;
			}
			IEnumerator e = collection.GetEnumerator();
			return !e.MoveNext();
		}

		public static bool CollectionIsNullOrEmpty<T>(IEnumerable<T> collection)
		{
			return CollectionIsNullOrEmpty((IEnumerable)collection);
		}

		public static bool DSHasTableAndRowCount(DataSet ds)
		{
			return DSHasTableAndRowCount(ds, 0, 1);
		}

		public static bool DSHasTableAndRowCount(DataSet ds, int tableIndex)
		{
			return DSHasTableAndRowCount(ds, tableIndex, 1);
		}

		public static bool DSHasTableAndRowCount(DataSet ds, string tableName)
		{
			return DSHasTableAndRowCount(ds, tableName, 1);
		}

		/// <summary>
		/// True when the DataSet has the table, it holds a row and it has at least minColumns columns
		/// (the callers then read the first row or every row by column position).
		/// </summary>
		public static bool DSHasTableAndRowCount(DataSet ds, int tableIndex, int minColumns)
		{
			return ds != null && tableIndex >= 0 && ds.Tables.Count > tableIndex && ds.Tables[tableIndex].Rows.Count > 0 && ds.Tables[tableIndex].Columns.Count >= minColumns;
		}

		public static bool DSHasTableAndRowCount(DataSet ds, string tableName, int minColumns)
		{
			return ds != null && tableName != null && ds.Tables.Contains(tableName) && ds.Tables[tableName].Rows.Count > 0 && ds.Tables[tableName].Columns.Count >= minColumns;
		}

		/// <summary>
		/// True when the DataSet has the table, it holds a row and it has every one of the columns.
		/// </summary>
		public static bool DSHasTableAndRowCount(DataSet ds, int tableIndex, params string[] columnNames)
		{
			if (!DSHasTableAndRowCount(ds, tableIndex, 1))
			{
				return false;
			}
			foreach (string columnName in columnNames)
			{
				if (!ds.Tables[tableIndex].Columns.Contains(columnName))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Marks every date column Unspecified so that Remoting does not shift the times between time zones.
		/// </summary>
		public static void PreventRemotingDateConversion(ref DataSet ds)
		{
			if (ds == null)
			{
				return;
			}
			foreach (DataTable table in ds.Tables)
			{
				foreach (DataColumn column in table.Columns)
				{
					if (column.DataType == typeof(DateTime) && column.DateTimeMode != DataSetDateTime.Unspecified)
					{
						try
						{
							column.DateTimeMode = DataSetDateTime.Unspecified;
						}
						catch (ArgumentException)
						{
							// A column with rows can only change between Unspecified and UnspecifiedLocal.
						}
					}
				}
			}
		}

		#endregion

		#region Strings, names and SQL

		/// <summary>
		/// Case-insensitive compare; two nulls are equal, null and "" are not.
		/// </summary>
		public static bool StringsAreEqual(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Quotes a SQL Server identifier in brackets, doubling any closing bracket.
		/// </summary>
		public static string QuoteName(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Doubles single quotes so the text can stand in a SQL string literal.
		/// </summary>
		public static string PrepareSqlString(string value)
		{
			return (value ?? string.Empty).Replace("'", "''");
		}

		/// <summary>
		/// Field id text "objectType:itemType".
		/// </summary>
		public static string GetFieldId(int objectType, int itemType)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", objectType, itemType);
		}

		public static string GetFieldId(Enum objectType, int itemType)
		{
			return GetFieldId(Convert.ToInt32(objectType), itemType);
		}

		/// <summary>
		/// Linked field id "parentType:parentItem,objectType:itemType".
		/// </summary>
		public static string GetFieldId(int parentObjectType, int parentItemType, int objectType, int itemType)
		{
			return GetFieldId(parentObjectType, parentItemType) + "," + GetFieldId(objectType, itemType);
		}

		/// <summary>
		/// True for a field id made of "type:item" pairs (comma separated) with numeric parts.
		/// </summary>
		public static bool IsValidFieldId(string fieldId)
		{
			if (string.IsNullOrEmpty(fieldId))
			{
				return false;
			}
			foreach (string pair in fieldId.Split(','))
			{
				string[] parts = pair.Split(':');
				int n;
				if (parts.Length != 2 || !int.TryParse(parts[0], out n) || !int.TryParse(parts[1], out n))
				{
					return false;
				}
			}
			return true;
		}

		public static string ParseName(string name)
		{
			return ParseName(name, false);
		}

		/// <summary>
		/// Rewrites a person's name as "Last, First Middle" (lastNameFirst) or "First Middle Last".
		/// </summary>
		public static string ParseName(string name, bool lastNameFirst)
		{
			string first, middle, last;
			SplitName(name, out first, out middle, out last);
			return ParseName(first, middle, last, lastNameFirst);
		}

		/// <summary>
		/// Splits a name written "Last, First Middle" or "First Middle Last"; returns it as "Last, First Middle".
		/// </summary>
		public static string ParseName(string name, out string firstName, out string middleName, out string lastName)
		{
			SplitName(name, out firstName, out middleName, out lastName);
			return ParseName(firstName, middleName, lastName, true);
		}

		public static string ParseName(string firstName, string middleName, string lastName, bool lastNameFirst)
		{
			string given = string.Join(" ", new[] { firstName, middleName }).Trim();
			given = Regex.Replace(given, @"\s+", " ");
			lastName = (lastName ?? string.Empty).Trim();
			if (lastNameFirst)
			{
				if (lastName.Length == 0)
				{
					return given;
				}
				return given.Length == 0 ? lastName : lastName + ", " + given;
			}
			return (given + " " + lastName).Trim();
		}

		private static void SplitName(string name, out string firstName, out string middleName, out string lastName)
		{
			firstName = string.Empty;
			middleName = string.Empty;
			lastName = string.Empty;
			name = Regex.Replace((name ?? string.Empty).Trim(), @"\s+", " ");
			if (name.Length == 0)
			{
				return;
			}
			string[] given;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				lastName = name.Substring(0, comma).Trim();
				given = name.Substring(comma + 1).Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			}
			else
			{
				string[] parts = name.Split(' ');
				if (parts.Length == 1)
				{
					lastName = parts[0];
					return;
				}
				lastName = parts[parts.Length - 1];
				given = new string[parts.Length - 1];
				Array.Copy(parts, given, given.Length);
			}
			if (given.Length > 0)
			{
				firstName = given[0];
				middleName = string.Join(" ", given, 1, given.Length - 1);
			}
		}

		/// <summary>
		/// Empty when the text is a plausible e-mail address, else the reason it is not.
		/// </summary>
		public static string VerifyEmailAddress(string emailAddress)
		{
			if (string.IsNullOrWhiteSpace(emailAddress))
			{
				return "The e-mail address is empty.";
			}
			if (!Regex.IsMatch(emailAddress.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
			{
				return string.Format("'{0}' is not a valid e-mail address.", emailAddress);
			}
			return string.Empty;
		}

		public static string CurrencyDisplay(decimal amount)
		{
			return amount.ToString("C", CultureInfo.CurrentCulture);
		}

		public static string CurrencyDisplay(decimal? amount)
		{
			return CurrencyDisplay(amount ?? decimal.Zero);
		}

		/// <summary>
		/// Percentage of current in max, 0 when max is not positive.
		/// </summary>
		public static int GetPercent(long current, long max)
		{
			if (max <= 0)
			{
				return 0;
			}
			return (int)Math.Min(100, Math.Max(0, current * 100 / max));
		}

		/// <summary>
		/// Html colour text of an ARGB number, e.g. "#F1F0E2".
		/// </summary>
		public static string ArgbToHex(object argb, bool includePound)
		{
			Color color = Color.FromArgb(ParseInteger(argb, 0));
			return (includePound ? "#" : string.Empty) + string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}

		/// <summary>
		/// Base64 SHA1 hash of the UTF-8 bytes of the text.
		/// </summary>
		public static string EncryptSHA1(string text)
		{
			using (SHA1 sha = SHA1.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
			}
		}

		#endregion

		#region Enums and types

		/// <summary>
		/// The Description attribute of an enum value, else its name.
		/// </summary>
		public static string GetEnumDescription(Enum value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			// A value can have several names; the first that carries a Description gives it.
			foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (value.Equals(field.GetValue(null)))
				{
					DescriptionAttribute attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
					if (attr != null)
					{
						return attr.Description;
					}
				}
			}
			return value.ToString();
		}

		public static bool GetEnumValueByDescription<T>(string description, out T value) where T : struct
		{
			foreach (T item in Enum.GetValues(typeof(T)))
			{
				if (StringsAreEqual(GetEnumDescription((Enum)(object)item), description) || StringsAreEqual(item.ToString(), description))
				{
					value = item;
					return true;
				}
			}
			value = default(T);
			return false;
		}

		public static List<T> GetEnumList<T>()
		{
			return new List<T>((T[])Enum.GetValues(typeof(T)));
		}

		/// <summary>
		/// True when every bit of the flag setting is set in value.
		/// </summary>
		public static bool EnumHasSetting<T>(int value, T setting) where T : struct, IConvertible
		{
			long flag = setting.ToInt64(CultureInfo.InvariantCulture);
			return (value & flag) == flag;
		}

		/// <summary>
		/// True for the 2xx answers of an HTTP call.
		/// </summary>
		public static bool IsSuccessStatusCode(System.Net.HttpStatusCode statusCode)
		{
			return (int)statusCode >= 200 && (int)statusCode <= 299;
		}

		/// <summary>
		/// The type named by a CTS type name such as "System.String"; string when it can't be found.
		/// </summary>
		public static Type GetType(string typeName)
		{
			if (string.IsNullOrWhiteSpace(typeName))
			{
				return typeof(string);
			}
			Type type = Type.GetType(typeName.Trim(), false, true);
			if (type == null && typeName.IndexOf('.') < 0)
			{
				type = Type.GetType("System." + typeName.Trim(), false, true);
			}
			return type ?? typeof(string);
		}

		public static TypeCode GetTypeCode(string typeName)
		{
			return Type.GetTypeCode(GetType(typeName));
		}

		#endregion

		#region Dates

		/// <summary>
		/// Adds amount units to a date.
		/// </summary>
		public static DateTime AddToDate(DateTime date, int amount, DateUnits unit)
		{
			switch (unit)
			{
				case DateUnits.Minutes: return date.AddMinutes(amount);
				case DateUnits.Hours: return date.AddHours(amount);
				case DateUnits.Days: return date.AddDays(amount);
				case DateUnits.Weeks: return date.AddDays(7 * amount);
				case DateUnits.Months: return date.AddMonths(amount);
				case DateUnits.Quarters: return date.AddMonths(3 * amount);
				case DateUnits.Years: return date.AddYears(amount);
			}
			return date;
		}

		private static DateTime StartOfUnit(DateTime date, DateUnits unit, DayOfWeek firstDayOfWeek)
		{
			switch (unit)
			{
				case DateUnits.Minutes: return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
				case DateUnits.Hours: return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
				case DateUnits.Weeks: return date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
				case DateUnits.Months: return new DateTime(date.Year, date.Month, 1);
				case DateUnits.Quarters: return new DateTime(date.Year, ((date.Month - 1) / 3) * 3 + 1, 1);
				case DateUnits.Years: return new DateTime(date.Year, 1, 1);
			}
			return date.Date;
		}

		public static void GetDateRange(ref DateTime startDate, ref DateTime endDate, DateRange dateRange)
		{
			GetDateRange(dateRange, DayOfWeek.Sunday, out startDate, out endDate);
		}

		public static void GetDateRange(ref DateTime startDate, ref DateTime endDate, DateRange dateRange, DayOfWeek firstDayOfWeek)
		{
			GetDateRange(dateRange, firstDayOfWeek, out startDate, out endDate);
		}

		public static void GetDateRange(DateRange dateRange, DayOfWeek firstDayOfWeek, out DateTime? startDate, out DateTime? endDate)
		{
			DateTime start, end;
			GetDateRange(dateRange, firstDayOfWeek, out start, out end);
			startDate = start;
			endDate = end;
		}

		public static void GetCustomDateRange(CustomDateDirection direction, int amount, DateUnits unit, DayOfWeek firstDayOfWeek, out DateTime? startDate, out DateTime? endDate)
		{
			DateTime start, end;
			GetCustomDateRange(direction, amount, unit, firstDayOfWeek, out start, out end);
			startDate = start;
			endDate = end;
		}

		/// <summary>
		/// Start and end (end is the last second inside) of a named range around now. Ranges without
		/// their own bounds (all, custom, wildcard, date range) give the SQL minimum and maximum dates.
		/// </summary>
		public static void GetDateRange(DateRange dateRange, DayOfWeek firstDayOfWeek, out DateTime startDate, out DateTime endDate)
		{
			DateTime now = DateTime.Now;
			DateUnits unit = DateUnits.None;
			int offset = 0;
			startDate = MesaUtils.SQLDateMinValue;
			endDate = MesaUtils.SQLDateMaxValue;
			switch (dateRange)
			{
				case DateRange.ThisHour: unit = DateUnits.Hours; break;
				case DateRange.ThisDay: unit = DateUnits.Days; break;
				case DateRange.ThisWeek: unit = DateUnits.Weeks; break;
				case DateRange.ThisMonth: unit = DateUnits.Months; break;
				case DateRange.ThisQuarter: unit = DateUnits.Quarters; break;
				case DateRange.ThisYear: unit = DateUnits.Years; break;
				case DateRange.LastHour: unit = DateUnits.Hours; offset = -1; break;
				case DateRange.LastDay: unit = DateUnits.Days; offset = -1; break;
				case DateRange.LastWeek: unit = DateUnits.Weeks; offset = -1; break;
				case DateRange.LastMonth: unit = DateUnits.Months; offset = -1; break;
				case DateRange.LastQuarter: unit = DateUnits.Quarters; offset = -1; break;
				case DateRange.LastYear: unit = DateUnits.Years; offset = -1; break;
				case DateRange.NextHour: unit = DateUnits.Hours; offset = 1; break;
				case DateRange.NextDay: unit = DateUnits.Days; offset = 1; break;
				case DateRange.NextWeek: unit = DateUnits.Weeks; offset = 1; break;
				case DateRange.NextMonth: unit = DateUnits.Months; offset = 1; break;
				case DateRange.NextQuarter: unit = DateUnits.Quarters; offset = 1; break;
				case DateRange.NextYear: unit = DateUnits.Years; offset = 1; break;
				case DateRange.FirstQuarter:
				case DateRange.SecondQuarter:
				case DateRange.ThirdQuarter:
				case DateRange.FourthQuarter:
					startDate = new DateTime(now.Year, 1 + 3 * (dateRange - DateRange.FirstQuarter), 1);
					endDate = startDate.AddMonths(3).AddSeconds(-1);
					return;
				case DateRange.Past:
					endDate = now;
					return;
				case DateRange.Future:
					startDate = now;
					return;
				case DateRange.TodayAndFuture:
					startDate = now.Date;
					return;
				case DateRange.TodayAndPast:
					endDate = now.Date.AddDays(1).AddSeconds(-1);
					return;
				case DateRange.LastTwoDays: LastDays(now, 2, out startDate, out endDate); return;
				case DateRange.LastThreeDays: LastDays(now, 3, out startDate, out endDate); return;
				case DateRange.LastSevenDays: LastDays(now, 7, out startDate, out endDate); return;
				case DateRange.LastFourteenDays:
				case DateRange.LastTwoWeeks: LastDays(now, 14, out startDate, out endDate); return;
				case DateRange.LastThirty: LastDays(now, 30, out startDate, out endDate); return;
				case DateRange.LastSixty: LastDays(now, 60, out startDate, out endDate); return;
				case DateRange.LastNinety: LastDays(now, 90, out startDate, out endDate); return;
				case DateRange.LastOneHundredEighty: LastDays(now, 180, out startDate, out endDate); return;
				case DateRange.LastTwoYears:
					startDate = now.Date.AddYears(-2);
					endDate = now.Date.AddDays(1).AddSeconds(-1);
					return;
				case DateRange.SixMonthsOut:
					startDate = now.Date;
					endDate = now.Date.AddMonths(6).AddDays(1).AddSeconds(-1);
					return;
				case DateRange.WeekToDate:
				case DateRange.MonthToDate:
				case DateRange.YearToDate:
					unit = dateRange == DateRange.WeekToDate ? DateUnits.Weeks : dateRange == DateRange.MonthToDate ? DateUnits.Months : DateUnits.Years;
					startDate = StartOfUnit(now, unit, firstDayOfWeek);
					endDate = now.Date.AddDays(1).AddSeconds(-1);
					return;
				case DateRange.ThisAndNextWeek:
				case DateRange.LastMonthToNextWeek:
				case DateRange.LastToThisWeek:
				case DateRange.LastToNextWeek:
					DateTime week = StartOfUnit(now, DateUnits.Weeks, firstDayOfWeek);
					startDate = dateRange == DateRange.ThisAndNextWeek ? week
						: dateRange == DateRange.LastMonthToNextWeek ? StartOfUnit(now, DateUnits.Months, firstDayOfWeek).AddMonths(-1)
						: week.AddDays(-7);
					endDate = (dateRange == DateRange.LastToThisWeek ? week.AddDays(7) : week.AddDays(14)).AddSeconds(-1);
					return;
				default:
					return;
			}
			startDate = AddToDate(StartOfUnit(now, unit, firstDayOfWeek), offset, unit);
			endDate = AddToDate(startDate, 1, unit).AddSeconds(-1);
		}

		private static void LastDays(DateTime now, int days, out DateTime startDate, out DateTime endDate)
		{
			startDate = now.Date.AddDays(1 - days);
			endDate = now.Date.AddDays(1).AddSeconds(-1);
		}

		/// <summary>
		/// Range of the last or next amount units, with or without today.
		/// </summary>
		public static void GetCustomDateRange(CustomDateDirection direction, int amount, DateUnits unit, DayOfWeek firstDayOfWeek, out DateTime startDate, out DateTime endDate)
		{
			DateTime current = StartOfUnit(DateTime.Now, unit, firstDayOfWeek);
			if (unit == DateUnits.None)
			{
				unit = DateUnits.Days;
			}
			switch (direction)
			{
				case CustomDateDirection.Last:
					startDate = AddToDate(current, -amount, unit);
					endDate = current.AddSeconds(-1);
					break;
				case CustomDateDirection.LastAndToday:
					startDate = AddToDate(current, -amount, unit);
					endDate = AddToDate(current, 1, unit).AddSeconds(-1);
					break;
				case CustomDateDirection.Next:
					startDate = AddToDate(current, 1, unit);
					endDate = AddToDate(current, amount + 1, unit).AddSeconds(-1);
					break;
				case CustomDateDirection.NextAndToday:
					startDate = current;
					endDate = AddToDate(current, amount + 1, unit).AddSeconds(-1);
					break;
				default:
					startDate = MesaUtils.SQLDateMinValue;
					endDate = MesaUtils.SQLDateMaxValue;
					break;
			}
		}

		public static string GetCustomDateRangeText(CustomDateDirection direction, int amount, DateUnits unit)
		{
			string unitText = unit == DateUnits.None ? string.Empty : unit.ToString();
			if (amount == 1 && unitText.EndsWith("s"))
			{
				unitText = unitText.Substring(0, unitText.Length - 1);
			}
			switch (direction)
			{
				case CustomDateDirection.Last: return string.Format("Last {0} {1}", amount, unitText);
				case CustomDateDirection.Next: return string.Format("Next {0} {1}", amount, unitText);
				case CustomDateDirection.LastAndToday: return string.Format("Last {0} {1} and Today", amount, unitText);
				case CustomDateDirection.NextAndToday: return string.Format("Next {0} {1} and Today", amount, unitText);
			}
			return "Custom";
		}

		/// <summary>
		/// Caption of a date range, its words split from the enum name ("ThisWeek" gives "This Week").
		/// </summary>
		public static string GetDateRangeText(DateRange dateRange)
		{
			switch (dateRange)
			{
				case DateRange.ThisDay: return "Today";
				case DateRange.LastDay: return "Yesterday";
				case DateRange.NextDay: return "Tomorrow";
				case DateRange.All: return "All Dates";
				case DateRange.Invalid: return string.Empty;
			}
			// The range's first name: the enum's other names for a value are aliases, which ToString may give.
			foreach (FieldInfo field in typeof(DateRange).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if ((DateRange)field.GetValue(null) == dateRange)
				{
					return Regex.Replace(field.Name, "(?<=[a-z])(?=[A-Z])", " ");
				}
			}
			return dateRange.ToString();
		}

		/// <summary>
		/// Text of a wildcard date, a part of 0 shown as "*", e.g. "5/*/2024".
		/// </summary>
		public static string GetWildcardText(int month, int day, int year)
		{
			return string.Format("{0}/{1}/{2}", month > 0 ? month.ToString() : "*", day > 0 ? day.ToString() : "*", year > 0 ? year.ToString() : "*");
		}

		#endregion

		#region Files, configuration and serialization

		/// <summary>
		/// Folder of this program's assembly.
		/// </summary>
		public static string GetAssemblyDirectory()
		{
			string location = typeof(MesaUtilsBase).Assembly.Location;
			if (string.IsNullOrEmpty(location))
			{
				return AppDomain.CurrentDomain.BaseDirectory;
			}
			return Path.GetDirectoryName(location);
		}

		/// <summary>
		/// A path below (or, with "..", above) the assembly folder.
		/// </summary>
		public static string GetAssemblyDirectory(string relativePath)
		{
			return Path.GetFullPath(Path.Combine(GetAssemblyDirectory(), relativePath ?? string.Empty));
		}

		public static Version GetAssemblyVersion()
		{
			return typeof(MesaUtilsBase).Assembly.GetName().Version;
		}

		/// <summary>
		/// An appSettings value, "" when missing or unreadable.
		/// </summary>
		public static string GetSafeAppSetting(string key)
		{
			try
			{
				return ConfigurationManager.AppSettings[key] ?? string.Empty;
			}
			catch (ConfigurationErrorsException)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Clears the read-only and other attributes of an existing file; false when it is missing or can't be changed.
		/// </summary>
		public static bool SetNormalFileAccess(string filePath)
		{
			try
			{
				if (!File.Exists(filePath))
				{
					return false;
				}
				File.SetAttributes(filePath, FileAttributes.Normal);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string ReadTextFile(string filePath)
		{
			return File.ReadAllText(filePath);
		}

		public static void WriteToDebugLog(string message)
		{
			System.Diagnostics.Debug.WriteLine(message);
			System.Diagnostics.Trace.WriteLine(string.Format("{0:u} {1}", DateTime.Now, message));
		}

		public static void SerializeToFile(string filePath, object value)
		{
			XmlSerializer serializer = new XmlSerializer(value.GetType());
			using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
			{
				serializer.Serialize(writer, value);
			}
		}

		public static T DeSerializeFromFile<T>(string filePath)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StreamReader reader = new StreamReader(filePath))
			{
				return (T)serializer.Deserialize(reader);
			}
		}

		public static string Serialize(object value)
		{
			XmlSerializer serializer = new XmlSerializer(value.GetType());
			using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
			{
				serializer.Serialize(writer, value);
				return writer.ToString();
			}
		}

		public static T DeSerialize<T>(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return default(T);
			}
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (StringReader reader = new StringReader(xml))
			{
				return (T)serializer.Deserialize(reader);
			}
		}

		#endregion
	}
}
