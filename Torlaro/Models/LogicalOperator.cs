namespace Models
{
	/// <summary>How a search condition joins the conditions before it.</summary>
	public enum LogicalOperator
	{
		And = 0,
		Or = 1
	}
}
