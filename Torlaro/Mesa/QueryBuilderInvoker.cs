namespace Mesa
{
	/// <summary>
	/// Opens the query builder as a dialog for the report screens (they sit below the client and
	/// reach it through IQueryBuilderInvoker).
	/// </summary>
	public class QueryBuilderInvoker : IQueryBuilderInvoker
	{
		public void ShowDialog(MesaApiUi mesaApiUI, int objectType)
		{
			using (QueryBuilder queryBuilder = new QueryBuilder(mesaApiUI, objectType))
			{
				queryBuilder.ShowDialog();
			}
		}
	}
}
