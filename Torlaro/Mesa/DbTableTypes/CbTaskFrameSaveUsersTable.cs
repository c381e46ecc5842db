using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Used by the CBTF_SaveUsers stored procedure.
    ///  
    ///  The result isn't used, so we don't bother mapping within the DataAccess namespace each time we use this table.
    /// </summary>
    public class CbTaskFrameSaveUsersTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbTaskFrameSaveUsersTable";
            }
        }

        //Triple of:    (userId, permissionLevel, objectType)
        private HashSet<Tuple<Guid, int, int>> Users { get; } = new HashSet<Tuple<Guid, int, int>>();

        public CbTaskFrameSaveUsersTable()
        {
            // Intentionally blank
        }

        /// <summary>
        /// A null sequence leaves the table empty instead of throwing.
        /// </summary>
        public CbTaskFrameSaveUsersTable(IEnumerable<Tuple<Guid, int, int>> users)
        {
            if (users == null)
            {
                return;
            }

            Users.UnionWith(users);
        }

        public bool Add(Guid userId, int permissionLevel, int objectType)
        {
            return Users.Add(Tuple.Create(userId, permissionLevel, objectType));
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("userid", typeof(Guid));
            ret.Columns.Add("permissionlevel", typeof(int));
            ret.Columns.Add("objecttype", typeof(int));

            foreach (Tuple<Guid, int, int> tuple in Users)
            {
                // Item1 goes to userid, Item2 to permissionlevel and Item3 to objecttype, by
                // position.
                ret.Rows.Add(tuple.Item1, tuple.Item2, tuple.Item3);
            }

            return ret;
        }

        #endregion
    }
}
