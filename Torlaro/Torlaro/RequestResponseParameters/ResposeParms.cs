// Reply slots of the stored data view query requests, in the order the server fills them.
namespace Torlaro.RequestResponseParameters
{
	public static class ResposeParms_DataViewQuerySave
	{
		public const int QueryId = 0;
		/// <summary>Only present when formula progress was requested.</summary>
		public const int FormulaCalculationHandle = 1;
		public const int queryid = QueryId;
		public const int formulahandle = FormulaCalculationHandle;
	}

	public static class ResposeParms_DataViewQueryRead
	{
		public const int Conditions = 0;
		public const int Status = 1;
		public const int Classes = 2;
	}

	public static class ResposeParms_DataViewQueryList
	{
		public const int Queries = 0;
	}
}
