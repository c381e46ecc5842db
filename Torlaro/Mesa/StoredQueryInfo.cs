using System;
using System.Data;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// One stored (saved) query of an object type: a row of the query list, shown by its description.
	/// </summary>
	[Serializable]
	public class StoredQueryInfo
	{
		public int QueryID = -1;
		public string Description = string.Empty;
		public bool Public;

		public StoredQueryInfo()
		{
		}

		public StoredQueryInfo(DataRow row)
		{
			QueryID = MesaUtilsBase.ParseInteger(row["id"], -1);
			Description = MesaUtilsBase.ParseString(row["description"], false);
			Public = MesaUtilsBase.ParseBoolean(row["public"], false);
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
