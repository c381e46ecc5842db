using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The find window's remembered search: the registry values under "LastSearch" that the
	/// ribbon's search boxes read and write.
	/// </summary>
	public partial class SearchForm : Form
	{
		/// <summary>
		/// Names of the values kept for the last search (LastObectType under "LastSearch", the rest
		/// under the object type's own key).
		/// </summary>
		public enum SearchKey
		{
			LastObectType,
			Field,
			Operator,
			Char,
			ActiveStatus,
			ResultsAction,
			DateRange,
			SelectedRange,
			CustomDate,
			WildCardDate
		}

		/// <summary>
		/// The registry key that holds the last search of an object type.
		/// </summary>
		public static string GetLastSearchKey(int objectType)
		{
			return "LastSearch\\" + objectType.ToString();
		}
	}
}
