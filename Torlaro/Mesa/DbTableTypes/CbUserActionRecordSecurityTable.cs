/*
 * Converts a list of UserActionRecordSecurityModel entries into a four-column DataTable, one row
 * per entry in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Information about User Action object type
    /// </summary>
    public class CbUserActionRecordSecurityTable : ITableSqlParameter
    {

        public List<UserActionRecordSecurityModel> Actions { get; set; }

        #region ITableSqlParameter Members
        public string TypeName { get { return "CbUserActionRecordSecurityTable"; } }

        public CbUserActionRecordSecurityTable()
        {
            Actions = new List<UserActionRecordSecurityModel>();
        }

        public void Add(UserActionRecordSecurityModel action)
        {
            Actions.Add(action);
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("objecttype", typeof(int));
            ret.Columns.Add("objectid", typeof(Guid));
            ret.Columns.Add("rightstocheck", typeof(int));
            ret.Columns.Add("isauthorized", typeof(bool));

            foreach (UserActionRecordSecurityModel action in Actions)
            {
                // Boxed to object so the same variable can later hold DBNull.Value instead of a
                // Guid.
                var objectId = (object)action.ObjectId;
                // Guid.Empty is sent as a database null rather than as an all-zero id.
                if (action.ObjectId == Guid.Empty) 
                    objectId = DBNull.Value;

                // RightsToCheck goes through MesaUtilsBase.ParseInteger to fill the int column.
                ret.Rows.Add(action.ObjectType
                           , objectId
                           , MesaUtilsBase.ParseInteger(action.RightsToCheck)
                           , action.IsAuthorized);
            }

            return ret;
        }
        #endregion
    }
}
