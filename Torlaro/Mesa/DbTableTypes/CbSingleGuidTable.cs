/*
 * Keeps a duplicate-free set of Guids and turns it into a one-column DataTable, with the column
 * named id, for use as a structured parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{

    public class CbSingleGuidTable : ITableSqlParameter
    {
        public string TypeName => "CbSingleGuidTable";

        HashSet<Guid> Ids { get; set; } = new HashSet<Guid>();

        public CbSingleGuidTable() { }

        public CbSingleGuidTable(IEnumerable<Guid> ids)
        {
            if (this.Ids != null)
            {
                // A null ids argument leaves the set empty.
                if (ids != null)
                {
                    this.Ids.UnionWith(ids);
                }
            }
        }

        public bool Add(Guid id)
        {
            // Returns false when the Guid is already held, so no duplicate row is produced.
            return this.Ids.Add(id);
        }

        public DataTable ToDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(Guid));

            foreach (Guid t in this.Ids)
            {
                dt.Rows.Add(new object[] { t });
            }

            return dt;
        }
    }
}
