using System.Collections;
using Mesa;

namespace GaldaBex.Util
{
	/// <summary>
	/// The report designer's lists (recent reports, connections, custom fields), kept per user in
	/// the server registry under "ReportDesigner" as tab-separated entries.
	/// </summary>
	public static class AppSettings
	{
		private const string RegistryKey = "ReportDesigner";

		public static ArrayList LoadList(MesaApiUi mesaApiUi, string name)
		{
			ArrayList list = new ArrayList();
			string value = mesaApiUi.RegistryGetKeyValue(RegistryKey, name);
			foreach (string entry in value.Split('\t'))
			{
				if (entry.Length > 0)
					list.Add(entry);
			}
			return list;
		}

		/// <summary>Saves the list; with distinct, empty entries and repeats are left out.</summary>
		public static void SaveList(MesaApiUi mesaApiUi, string name, ArrayList list, bool distinct)
		{
			ArrayList saved = new ArrayList();
			foreach (object entry in list)
			{
				string text = entry == null ? string.Empty : entry.ToString();
				if (distinct && (text.Length == 0 || saved.Contains(text)))
					continue;
				saved.Add(text);
			}
			mesaApiUi.RegistrySetKeyValue(RegistryKey, name, string.Join("\t", (string[])saved.ToArray(typeof(string))));
		}
	}
}
