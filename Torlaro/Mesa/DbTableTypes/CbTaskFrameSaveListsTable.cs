using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Used by the CBTF_SaveLists stored procedure.
    ///  
    ///  The result isn't used, so we don't bother mapping within the DataAccess namespace each time we use this table.
    /// </summary>
    public class CbTaskFrameSaveListsTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbTaskFrameSaveListsTable";
            }
        }

        //Tuple of:    (listName, position, listId)
        private HashSet<Tuple<string, int, Guid>> Lists { get; } = new HashSet<Tuple<string, int, Guid>>();

        public CbTaskFrameSaveListsTable()
        {
            // Intentionally blank
        }

        /// <summary>
        /// A null sequence leaves the table empty instead of throwing.
        /// </summary>
        public CbTaskFrameSaveListsTable(IEnumerable<Tuple<string, int, Guid>> lists)
        {
            if (lists == null)
            {
                return;
            }

            Lists.UnionWith(lists);
        }

        /// <summary>
        /// Returns false when an identical (name, position, id) triple is already held.
        /// </summary>
        public bool Add(string listName, int position, Guid listId)
        {
            return Lists.Add(Tuple.Create(listName, position, listId));
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("listName", typeof(string));
            ret.Columns.Add("position", typeof(int));
            ret.Columns.Add("listId", typeof(Guid));

            foreach (Tuple<string, int, Guid> tuple in Lists)
            {
                // Columns are filled by position: Item1 name, Item2 position, Item3 list id.
                ret.Rows.Add(tuple.Item1, tuple.Item2, tuple.Item3);
            }

            return ret;
        }

        #endregion
    }
}
