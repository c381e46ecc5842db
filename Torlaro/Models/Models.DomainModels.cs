using System;

namespace Models
{
	/// <summary>One navigation bar entry as the REST service saves it (Set_updateNavBar).</summary>
	[Serializable]
	public class NavBar
	{
	}

	/// <summary>How a search condition compares a field with its search value.</summary>
	public enum SearchOperatorType
	{
		Equals,
		Contains
	}
}
