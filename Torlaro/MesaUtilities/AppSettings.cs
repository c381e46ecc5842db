using System;
using System.Collections.Generic;
using System.Data;

namespace MesaUtilities
{
	/// <summary>
	/// The user's settings as key/value text, and whether one was changed since they were loaded.
	/// </summary>
	[Serializable]
	public class AppSettings
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>A value was set to something other than what it held.</summary>
		public bool ChangedUserSetting { get; set; }

		public bool Set(string key, string value)
		{
			string old;
			if (!_values.TryGetValue(key, out old) || !string.Equals(old, value, StringComparison.Ordinal))
			{
				_values[key] = value;
				ChangedUserSetting = true;
			}
			return true;
		}

		/// <summary>Gives the value of the key; false when the key is not set.</summary>
		public bool Get(string key, ref object value)
		{
			string text;
			if (!_values.TryGetValue(key, out text))
			{
				return false;
			}
			value = text;
			return true;
		}

		/// <summary>Removes the key; false when it was not set.</summary>
		public bool Remove(string key)
		{
			if (!_values.Remove(key))
			{
				return false;
			}
			ChangedUserSetting = true;
			return true;
		}

		public void Clear()
		{
			if (_values.Count > 0)
			{
				ChangedUserSetting = true;
			}
			_values.Clear();
		}

		public int Count()
		{
			return _values.Count;
		}

		/// <summary>Adds one row per setting to a table with the string columns key and value.</summary>
		public void PopulateTable(ref DataTable table)
		{
			foreach (KeyValuePair<string, string> pair in _values)
			{
				DataRow row = table.NewRow();
				row["key"] = pair.Key;
				row["value"] = pair.Value;
				table.Rows.Add(row);
			}
		}
	}
}
