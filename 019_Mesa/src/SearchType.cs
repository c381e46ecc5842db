namespace Mesa
{
	/// <summary>
	/// The kind of search: the ribbon's quick search and search boxes, both at once, or the advanced find.
	/// </summary>
	public enum SearchType
	{
		QuickSearch,
		Search,
		DualSearch,
		Advanced
	}
}
