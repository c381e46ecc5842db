/*
 * Orders object type ids by the names the schema gives them, comparing those names with
 * culture-sensitive string ordering.
 */
namespace Mesa
{
	internal class ObjectTypeNameComparer : System.Collections.Generic.IComparer<int>
	{
		private MesaApiUi _mesaApiUi;

		public ObjectTypeNameComparer(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;
		}

		public int Compare(int x, int y)
		{

			string Xname = _mesaApiUi.Schema.ObjectNameGet(x);
			string Yname = _mesaApiUi.Schema.ObjectNameGet(y);

			return Xname.CompareTo(Yname);
		}
	}
}
