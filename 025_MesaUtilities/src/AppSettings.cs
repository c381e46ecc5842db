using System;
using System.Collections.Generic;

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

		public void Set(string key, string value)
		{
			string old;
			if (!_values.TryGetValue(key, out old) || !string.Equals(old, value, StringComparison.Ordinal))
			{
				_values[key] = value;
				ChangedUserSetting = true;
			}
		}
	}
}
