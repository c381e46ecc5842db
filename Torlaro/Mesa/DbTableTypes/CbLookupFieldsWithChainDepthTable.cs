/*
 * Holds a set of (object type, field type, depth) integer triples and turns them into a
 * three-column int DataTable with one row per distinct triple. Because the set compares Tuple
 * values, adding the same triple twice still yields a single row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Represents a table of integer values
    /// </summary>
    public class CbLookupFieldsWithChainDepthTable : ITableSqlParameter
    {
        #region ITableSqlParameter Members

        public string TypeName
        {
            get
            {
                return "CbLookupFieldsWithChainDepthTable";
            }
        }

        //objectType, fieldType, depth
        private HashSet<Tuple<int, int, int>> LookupFieldsWithDepth { get; } = new HashSet<Tuple<int, int, int>>();

        public CbLookupFieldsWithChainDepthTable()
        {
            // Intentionally blank
        }

        public CbLookupFieldsWithChainDepthTable(IEnumerable<Tuple<int, int, int>> lookupFieldsWithDepth)
        {
            // A null sequence is ignored, leaving the set empty.
            if (lookupFieldsWithDepth == null)
            {
                return;
            }

            LookupFieldsWithDepth.UnionWith(lookupFieldsWithDepth);
        }

        /// <summary>
        /// Returns false when an equal triple is already present, e.g. Add(1,2,3) twice returns
        /// true and then false.
        /// </summary>
        public bool Add(int objectType, int itemType, int depth)
        {
            return LookupFieldsWithDepth.Add(Tuple.Create(objectType, itemType, depth));
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            foreach (string column in new string[] { "objecttype", "itemtype", "depth" })
            {
                ret.Columns.Add(column, typeof(int));
            }

            // Row order follows HashSet enumeration, which is not guaranteed to be insertion
            // order; Item1, Item2 and Item3 fill objecttype, itemtype and depth.
            foreach (Tuple<int, int, int> tuple in LookupFieldsWithDepth)
            {
                ret.Rows.Add(tuple.Item1, tuple.Item2, tuple.Item3);
            }

            return ret;
        }

        #endregion
    }
}
