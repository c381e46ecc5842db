/*
 * Stores pairs of node-details id and workflow object type, and turns them into a two-column
 * DataTable. Item1 fills nodedetailsid and Item2 fills workflowobjecttype.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbNodeDetailsLookupTable : ITableSqlParameter
    {
        /// <summary>
        /// Tuples compare by their items, so an identical pair is stored only once. For example,
        /// adding (5, 12) twice leaves one entry and yields one row.
        /// </summary>
        private HashSet<System.Tuple<int, int>> NodeDetailsLookupInfo { get; set; } = new HashSet<System.Tuple<int, int>>();

        public string TypeName
        {
            get { return "CbNodeDetailsLookupTable"; }
        }

        public CbNodeDetailsLookupTable() { }
        public CbNodeDetailsLookupTable(IEnumerable<System.Tuple<int, int>> nodeDetailsLookupInfo)
        {
            // A null sequence leaves the table empty.
            if (nodeDetailsLookupInfo != null) { NodeDetailsLookupInfo.UnionWith(nodeDetailsLookupInfo); }
        }

        public bool Add(System.Tuple<int, int> nodeDetailsLookupToAdd)
        {
            // Returns false when the same pair is already present.
            return NodeDetailsLookupInfo.Add(nodeDetailsLookupToAdd);
        }

        public DataTable ToDataTable()
        {
            // Both slots are rewritten on each pass before Rows.Add.
            var rowContent = new object[2];
            var dt = new DataTable();
            dt.Columns.Add("nodedetailsid", typeof(int));
            dt.Columns.Add("workflowobjecttype", typeof(int));

            foreach (var nodeDetailsLookupInfo in NodeDetailsLookupInfo)
            {
                rowContent[0] = nodeDetailsLookupInfo.Item1;
                rowContent[1] = nodeDetailsLookupInfo.Item2;

                dt.Rows.Add(rowContent);
            }
            return dt;
        }

    }
}
