/*
 * Holds a set of integer pairs, filled from a sequence or by Add. It exposes them as a two-column
 * int DataTable for MesaDAL's structured parameter, or as text.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{

    public class CbFieldIdsTable : ITableSqlParameter
    {

        public string TypeName => "CbFieldIdsTable";

        /// <summary>
        /// Pairs have set semantics: adding (3, 7) twice keeps one row, and Add returns false the
        /// second time.
        /// </summary>
        HashSet<Tuple<int, int>> FieldIds { get; } = new HashSet<Tuple<int, int>>();

        public CbFieldIdsTable() { }

        public CbFieldIdsTable(IEnumerable<Tuple<int, int>> fieldIds)
        {
            // A null sequence leaves the set empty rather than throwing.
            if (fieldIds != null)
            {
                this.FieldIds.UnionWith(fieldIds);
            }
        }

        public bool Add(int objectType, int itemType)
        {
            return this.FieldIds.Add(Tuple.Create(objectType, itemType));
        }

        public DataTable ToDataTable()
        {
            DataTable dt = new DataTable();
            string[] names = new string[] { "objecttype", "itemtype" };
            foreach (var name in names)
            {
                dt.Columns.Add(name, typeof(int));
            }

            foreach (Tuple<int, int> t in this.FieldIds)
            {
                dt.Rows.Add(new object[] { t.Item1, t.Item2 });
            }

            return dt;
        }

        public override string ToString()
        {
            if (this.FieldIds != null && this.FieldIds.Count > 0)
            {
                List<string> itemsText = new List<string>();
                foreach (Tuple<int, int> t in this.FieldIds)
                {
                    // Each pair is written as item1:item2, so {(3,7),(5,1)} gives "3:7, 5:1", in
                    // the set's enumeration order.
                    itemsText.Add(string.Concat(t.Item1, ":", t.Item2));
                }

                return string.Join(", ", itemsText);
            }

            // An empty set yields an empty string.
            return string.Empty;
        }
    }
}
