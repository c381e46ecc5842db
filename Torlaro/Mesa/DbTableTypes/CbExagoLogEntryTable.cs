/*
 * Collects log entries as six-value tuples in a set and turns them into a six-column DataTable.
 * MesaDAL.MakeInParam passes that table as a structured input parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    public class CbExagoLogEntryTable : ITableSqlParameter
    {
        public string TypeName => "CbExagoLogEntryTable";

        /// <summary>
        /// Entries are tuples in a HashSet, so an entry equal in all six values to an earlier one
        /// is kept once.
        /// </summary>
        HashSet<Tuple<DateTime, Guid, Guid, string, string, string>> LogEntries { get; } = new HashSet<Tuple<DateTime, Guid, Guid, string, string, string>>();

        public CbExagoLogEntryTable() { }

        /// <summary>
        /// Returns false when an identical entry is already held. Category defaults to "Info" and
        /// stackTrace to empty.
        /// </summary>
        public bool Add(DateTime dateCreated, Guid logTransactionId, Guid loggedInUserId, string message, string category = "Info", string stackTrace = "")
        {
            return LogEntries.Add(Tuple.Create(dateCreated, logTransactionId, loggedInUserId, message, category, stackTrace));
        }

        public DataTable ToDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("DateCreated", typeof(DateTime));
            dt.Columns.Add("TransactionId", typeof(Guid));
            dt.Columns.Add("CBUserId", typeof(Guid));
            dt.Columns.Add("Message", typeof(string));
            dt.Columns.Add("Category", typeof(string));
            dt.Columns.Add("StackTrace", typeof(string));

            foreach (Tuple<DateTime, Guid, Guid, string, string, string> t in LogEntries)
            {
                // Rows are added by position, so the column order above must match the tuple item
                // order.
                dt.Rows.Add(new object[] { t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6 });
            }

            return dt;
        }
    }
}
