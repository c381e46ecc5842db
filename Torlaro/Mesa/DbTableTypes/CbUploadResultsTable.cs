/*
 * Builds an (objectid, startdate, rownbr) DataTable from two parallel lists, pairing each object
 * id with the date at the same index.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of ObjectId values to show that they were uploaded to repository
    /// </summary>
    public class CbUploadResultsTable : ITableSqlParameter
    {
        public List<Guid>       ObjectIds { get; set; }
        public List<DateTime>   Dates     { get; set; }

        #region ITableSqlParameter Members
        public string TypeName 
        { 
            get
            {
                return "CbUploadResultsTable";
            }
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("objectid", typeof(Guid));
            ret.Columns.Add("startdate", typeof(DateTime));
            ret.Columns.Add("rownbr", typeof(int));

            // ObjectIds?.Count is null when the list is null, and i < null is false, so a null
            // list yields an empty table.
            for (int i = 0; i < ObjectIds?.Count; i++)
            {
                // Empty Guids are skipped but still use up an index, so rownbr keeps the original
                // 1-based position: ids [X, Empty, Y] give rows numbered 1 and 3. Dates must have
                // an entry at each index that is read.
                if (ObjectIds[i] != Guid.Empty)
                {
                    ret.Rows.Add(ObjectIds[i], Dates?[i], i + 1);
                }
            }

            return ret;
        }

        public CbUploadResultsTable()
        {
        }
        #endregion
    }
}
