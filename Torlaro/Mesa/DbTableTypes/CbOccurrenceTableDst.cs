/*
 * Writes a list of occurrences to a nine-column DataTable, numbering the rows as it goes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	public class CbOccurrenceTableDst: ITableSqlParameter
	{
		public string TypeName => "CbOccurrenceTableDst";

		/// <summary>
		/// Not set by the constructor, so assign it before calling ToDataTable, which throws on a
		/// null list.
		/// </summary>
		public List<OccurrenceModel> events { get; set; }

		public CbOccurrenceTableDst()
		{
		}

		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			table.Columns.Add("occurrenceid", typeof(int));
			table.Columns.Add("activityid", typeof(Guid));
			table.Columns.Add("activityname", typeof(string));
			table.Columns.Add("activityStart", typeof(DateTime));
			table.Columns.Add("activityEnd", typeof(DateTime));
			table.Columns.Add("occurrenceStartDate", typeof(DateTime));
			table.Columns.Add("occurrenceEndDate", typeof(DateTime));
			table.Columns.Add("type", typeof(int));
			table.Columns.Add("isDst", typeof(bool));

			// occurrenceid is a running number starting at 1 in list order, not an id taken from
			// the model, so three events get 1, 2 and 3.
			var count = 1;
			foreach (var occ in events)
			{
				// type is cast to int for its int column.
				table.Rows.Add(count, occ.activityId, occ.activityName, occ.activityStart, occ.activityEnd, occ.occurrenceStartDate, occ.occurrenceEndDate, (int)occ.type, occ.IsDst);
				count++;
			}

			return table;
		}
	}
}
