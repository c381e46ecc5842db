/*
 * Turns a list of OccurrenceModel items into an eight-column DataTable, numbering the rows with a
 * generated occurrence id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Information about a list of Occurrence objects
    /// </summary>
    public class CbOccurrenceTable : ITableSqlParameter
    {
        /// <summary>
        /// Neither constructor assigns this list, so it must be set before ToDataTable, which
        /// enumerates it directly.
        /// </summary>
        public List<OccurrenceModel> events { get; set; }

        #region ITableSqlParameter Members
        public string TypeName { get { return "CbOccurrenceTable"; } }

        public CbOccurrenceTable()
        {
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("occurrenceid", typeof(int));
            ret.Columns.Add("activityid", typeof(Guid));
            ret.Columns.Add("activityname", typeof(string));
            ret.Columns.Add("activityStart", typeof(DateTime));
            ret.Columns.Add("activityEnd", typeof(DateTime));
            ret.Columns.Add("occurrenceStartDate", typeof(DateTime));
            ret.Columns.Add("occurrenceEndDate", typeof(DateTime));
            ret.Columns.Add("type", typeof(int));

            // Ids are a 1-based running counter in list order, not taken from the model: three
            // events get 1, 2 and 3.
            int occurrenceid = 1;
            foreach (OccurrenceModel occurrence in events)
            {
                // type is cast to int to match the int column.
                ret.Rows.Add(occurrenceid, occurrence.activityId, occurrence.activityName, occurrence.activityStart, occurrence.activityEnd, occurrence.occurrenceStartDate, occurrence.occurrenceEndDate, (int)occurrence.type);
                ++occurrenceid;
            }

            return ret;
        }
        #endregion
    }
}
