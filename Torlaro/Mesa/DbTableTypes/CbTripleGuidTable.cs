/*
 * Keeps a set of Guid triples and writes each distinct ordered triple as an (id1, id2, id3) row in
 * a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of Guid triples
    /// </summary>
    public class CbTripleGuidTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbTripleGuidTable";
            }
        }

        //Triple of:    (id1, id2, id3)
        private HashSet<Tuple<Guid, Guid, Guid>> Ids { get; set; } = new HashSet<Tuple<Guid, Guid, Guid>>();

        public CbTripleGuidTable()
        {
            // Intentionally blank
        }

        /// <summary>
        /// A null sequence is ignored, and duplicate triples in the input collapse to one entry.
        /// </summary>
        public CbTripleGuidTable(IEnumerable<Tuple<Guid, Guid, Guid>> ids)
        {
            if (ids == null)
            {
                return;
            }

            Ids.UnionWith(ids);
        }

        /// <summary>
        /// Returns false if the same triple in the same order is already held; (A,B,C) and (C,B,A)
        /// count as different.
        /// </summary>
        public bool Add(Guid id1, Guid id2, Guid id3)
        {
            return Ids.Add(Tuple.Create(id1, id2, id3));
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            foreach (string column in new string[] { "id1", "id2", "id3" })
            {
                ret.Columns.Add(column, typeof(Guid));
            }

            // The set's enumeration order, not insertion order, decides row order.
            foreach (Tuple<Guid, Guid, Guid> tuple in Ids)
            {
                ret.Rows.Add(tuple.Item1, tuple.Item2, tuple.Item3);
            }

            return ret;
        }

        #endregion
    }
}
