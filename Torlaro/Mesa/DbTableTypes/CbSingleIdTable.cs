/*
 * Collects distinct int ids in a set and writes them to a single-column id DataTable.
 */
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of single ID values
    /// </summary>
    public class CbSingleIdTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbSingleIdTable";
            }
        }

        private HashSet<int> Ids { get; set; } = new HashSet<int>();

        public CbSingleIdTable()
        {
            // Intentionally blank
        }

        /// <summary>
        /// Duplicates in the input collapse to one entry, e.g. {4,4,7} gives two rows; a null
        /// sequence gives none.
        /// </summary>
        public CbSingleIdTable(IEnumerable<int> ids)
        {
            if (ids == null)
            {
                return;
            }

            Ids.UnionWith(ids);
        }

        /// <summary>
        /// Returns false if id was already added.
        /// </summary>
        public bool Add(int id)
        {
            return Ids.Add(id);
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("id", typeof(int));

            foreach (int id in Ids)
            {
                ret.Rows.Add(id);
            }

            return ret;
        }

        #endregion
    }
}
