using System;
using System.Globalization;
using System.Text;

namespace MesaUtilities
{
	/// <summary>
	/// The filter options text a stored tabular view keeps an activity filter in:
	/// "inactive|completed|users|subtypes|priorities|start|end", dates in the invariant round-trip format.
	/// </summary>
	public partial class ActivityFilter
	{
		public ActivityFilter()
		{
		}

		/// <summary>Reads the filter from its options text; an empty or unreadable text gives the empty filter.</summary>
		public ActivityFilter(string filterOptions)
		{
			if (string.IsNullOrEmpty(filterOptions))
				return;
			string[] parts = filterOptions.Split('|');
			if (parts.Length < 7)
				return;
			FindInactive = MesaUtilsBase.ParseBoolean(parts[0], false);
			FindCompleted = MesaUtilsBase.ParseBoolean(parts[1], false);
			UserIDs = parts[2];
			SubtypeFilter = parts[3];
			PriorityFilter = parts[4];
			DateTime date;
			if (DateTime.TryParse(parts[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
				StartDateTime = date;
			if (DateTime.TryParse(parts[6], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
				EndDateTime = date;
		}

		/// <summary>The options text of the filter.</summary>
		public string ToFilterOptions()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(FindInactive).Append('|');
			sb.Append(FindCompleted).Append('|');
			sb.Append(UserIDs ?? string.Empty).Append('|');
			sb.Append(SubtypeFilter ?? string.Empty).Append('|');
			sb.Append(PriorityFilter ?? string.Empty).Append('|');
			sb.Append(StartDateTime.ToString("o", CultureInfo.InvariantCulture)).Append('|');
			sb.Append(EndDateTime.ToString("o", CultureInfo.InvariantCulture));
			return sb.ToString();
		}
	}
}
