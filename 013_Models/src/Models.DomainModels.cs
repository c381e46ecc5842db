using System;

namespace Models
{
	/// <summary>One navigation bar entry as the REST service saves it (Set_updateNavBar).</summary>
	[Serializable]
	public class NavBar
	{
	}

	/// <summary>The data of one run report as the REST service returns it (Get_GetReportData, Get_GetReportDataLite).</summary>
	[Serializable]
	public class ReportInfo
	{
	}

	/// <summary>How a search condition compares a field with its search value.</summary>
	public enum SearchOperatorType
	{
		Equals,
		Contains
	}
}
