namespace Models
{
	/// <summary>
	/// The kind of search: the ribbon's quick search and search boxes, both at once, or the advanced find
	/// (in Models, which the domain requests import; the client screens use Search.SearchType).
	/// </summary>
	public enum SearchType
	{
		QuickSearch,
		Search,
		DualSearch,
		Advanced
	}
}
