namespace MesaUtilities
{
	/// <summary>
	/// The kind of search: the ribbon's quick search and search boxes, both at once, or the advanced find
	/// (in MesaUtilities, the namespace the client screens and the domain requests both see).
	/// </summary>
	public enum SearchType
	{
		QuickSearch,
		Search,
		DualSearch,
		Advanced
	}
}
