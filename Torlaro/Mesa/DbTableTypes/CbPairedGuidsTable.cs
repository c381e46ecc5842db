/*
 * Keeps a set of Guid pairs and exports them as an (id1, id2) DataTable, one row per distinct
 * ordered pair.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of paired Guid values
    /// </summary>
    public class CbPairedGuidsTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbPairedGuidsTable";
            }
        }

        /// <summary>
        /// Tuple equality is ordered, so (A,B) and (B,A) are two entries and produce two rows.
        /// </summary>
        private HashSet<Tuple<Guid, Guid>> Ids { get; set; } = new HashSet<Tuple<Guid, Guid>>();

        public CbPairedGuidsTable()
        {
            // Intentionally blank
        }

        public CbPairedGuidsTable(IEnumerable<Tuple<Guid, Guid>> ids)
        {
            // A null sequence leaves the set empty.
            if (ids == null)
            {
                return;
            }

            Ids.UnionWith(ids);
        }

        /// <summary>
        /// Returns false when the same ordered pair is already present.
        /// </summary>
        public bool Add(Guid id1, Guid id2)
        {
            return Ids.Add(Tuple.Create(id1, id2));
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            foreach (string column in new string[] { "id1", "id2" })
            {
                ret.Columns.Add(column, typeof(Guid));
            }

            // Row order follows set enumeration and is not guaranteed to match insertion order.
            foreach (Tuple<Guid, Guid> tuple in Ids)
            {
                ret.Rows.Add(tuple.Item1, tuple.Item2);
            }

            return ret;
        }

        #endregion
    }
}
