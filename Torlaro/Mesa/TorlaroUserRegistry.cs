using System;
using Microsoft.Win32;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// One section of the user's local settings (HKEY_CURRENT_USER\Software\Torlaro\{section}),
	/// optionally split into subsections: column widths, splitter positions, sort orders.
	/// </summary>
	public class TorlaroUserRegistry
	{
		private const string RootKey = @"Software\Torlaro";
		private readonly string _section;

		public TorlaroUserRegistry(string section)
		{
			_section = section ?? string.Empty;
		}

		private string KeyPath(string subsection)
		{
			string path = _section.Length == 0 ? RootKey : RootKey + "\\" + _section;
			return string.IsNullOrEmpty(subsection) ? path : path + "\\" + subsection;
		}

		/// <summary>False, with value empty, when the value is not stored.</summary>
		public bool GetRegistryKeyValue(string name, out string value)
		{
			return GetRegistryKeyValue(null, name, out value);
		}

		public bool GetRegistryKeyValue(string subsection, string name, out string value)
		{
			value = string.Empty;
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(subsection)))
				{
					object stored = key == null ? null : key.GetValue(name);
					if (stored == null)
					{
						return false;
					}
					value = stored.ToString();
					return true;
				}
			}
			catch (Exception ex)
			{
				global::MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, "TorlaroUserRegistry GetRegistryKeyValue", name);
				return false;
			}
		}

		/// <summary>False, with value -1, when the value is not stored or is not a number.</summary>
		public bool GetRegistryKeyValue(string subsection, string name, out int value)
		{
			string text;
			value = -1;
			if (!GetRegistryKeyValue(subsection, name, out text))
			{
				return false;
			}
			value = MesaUtilsBase.ParseInteger(text, -1);
			return value != -1;
		}

		public void SetRegistryKeyValue(string name, object value)
		{
			SetRegistryKeyValue(null, name, value);
		}

		public void SetRegistryKeyValue(string subsection, string name, object value)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(subsection)))
				{
					key.SetValue(name, Convert.ToString(value));
				}
			}
			catch (Exception ex)
			{
				global::MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, "TorlaroUserRegistry SetRegistryKeyValue", name);
			}
		}
	}
}
