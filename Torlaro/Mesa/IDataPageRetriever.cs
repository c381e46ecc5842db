namespace Mesa
{
	using System;
	using System.Data;

	/// <summary>
	/// This interface provides ways for an object such as a Advance Query or
	/// Object Search to serve data a labeled page at a time.
	/// </summary>
	public interface IDataPageRetriever
	{
		/// <summary>
		/// The total number of rows of the object being queried.
		/// </summary>
		int TotalRowCount {get;}

		/// <summary>
		/// Last row.
		/// </summary>
		DataRow LastDataRow {get;}

		/// <summary>
		/// Specific object type for the object being queried.
		/// </summary>
		int ObjectType {get;}

		/// <summary>
		/// Works just as a method name suggests. Returns a page in DataTable form.
		/// </summary>
		DataTable SupplyPageOfData(int lowerPageBoundary, int rowsPerPage);
	}
}
