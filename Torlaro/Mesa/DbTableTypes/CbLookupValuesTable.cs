/*
 * Maps each field type to one related object Guid and exports the pairs as an (itemtype,
 * relatedobjectid) DataTable. A Dictionary keeps at most one Guid per field type, so later writes
 * replace earlier ones rather than adding rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of fieldType, relatedObjectId values
    /// </summary>
    public class CbLookupValuesTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbLookupValuesTable";
            }
        }

        //fieldType, relatedObjectId
        private Dictionary<int, Guid> LookupValues { get; } = new Dictionary<int, Guid>();

        /// <summary>
        /// Counts distinct field types, not the number of Set calls.
        /// </summary>
        public int Count { get { return LookupValues.Count; } }

        public CbLookupValuesTable()
            : base()
        {
            // Intentionally blank
        }

        public CbLookupValuesTable(IEnumerable<KeyValuePair<int, Guid>> lookupValues)
        {
            if (lookupValues == null)
            {
                return;
            }

            // Indexer assignment instead of Add means duplicate keys in the input do not throw;
            // the last pair for a key wins, e.g. (5,A) then (5,B) keeps (5,B).
            foreach (KeyValuePair<int, Guid> pair in lookupValues)
            {
                LookupValues[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Overwrites any Guid already stored for fieldType.
        /// </summary>
        public void Set(int fieldType, Guid lookupObjectId)
        {
            LookupValues[fieldType] = lookupObjectId;
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("itemtype", typeof(int));
            ret.Columns.Add("relatedobjectid", typeof(Guid));

            foreach (KeyValuePair<int, Guid> pair in LookupValues)
            {
                ret.Rows.Add(pair.Key, pair.Value);
            }

            return ret;
        }

        #endregion
    }
}
