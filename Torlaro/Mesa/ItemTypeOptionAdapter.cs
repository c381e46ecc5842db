/*
 * Turns each row of a data set's first table into an ItemTypeOption and appends it to the caller's
 * list. The objecttype and position columns are parsed with -1 as the fallback.
 */
using MesaUtilities;
using System.Collections.Generic;
using System.Data;

namespace Mesa
{
	internal class ItemTypeOptionAdapter
	{
		public void Fill(List<ItemTypeOption> list, DataSet dataSet)
		{
			foreach (DataRow row in dataSet.Tables[0].Rows)
			{
				int objecttype = MesaUtilsBase.ParseInteger(row["objecttype"], -1);
				int position = MesaUtilsBase.ParseInteger(row["position"], -1);
				var o = new ItemTypeOption(objecttype, position, true);
				list.Add(o);
			}
		}
	}
}
