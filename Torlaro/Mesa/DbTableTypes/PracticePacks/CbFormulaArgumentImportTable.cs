/*
 * Collects formula-argument entries (a formula id, an argument id and a FormulaArgumentModel) in a
 * set and turns them into a five-column DataTable with one row per entry. Entries arrive through
 * the constructor or Add. ToDataTable puts the argument id in the id column and writes a -1 in
 * Aggregate or StoredQueryId as a database null.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MesaUtilities;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormulaArgumentImportTable : ITableSqlParameter
    {
        public string TypeName
        {
            get { return "CbFormulaArgumentImportTable"; }
        }

        /// <summary>
        /// Because this is a HashSet of tuples, an entry equal to one already held is kept only
        /// once, and Add returns false for it.
        /// </summary>
        private HashSet<Tuple<Int32, Int32, MesaUtilities.FormulaArgumentModel>> FormulaArgumentInfo { get; set; } = new HashSet<Tuple<Int32, Int32, MesaUtilities.FormulaArgumentModel>>();

        public CbFormulaArgumentImportTable()
        {

        }

        public CbFormulaArgumentImportTable(
            IEnumerable<Tuple<Int32, Int32, MesaUtilities.FormulaArgumentModel>> argInfo)
        {
            // A null sequence leaves the set empty instead of reaching UnionWith, which throws on
            // null.
            if (argInfo != null)
            {
                FormulaArgumentInfo.UnionWith(argInfo);
            }
        }

        public Boolean Add(Int32 formulaId, Int32 argId, MesaUtilities.FormulaArgumentModel argToAdd)
        {
            return FormulaArgumentInfo.Add(Tuple.Create(formulaId, argId, argToAdd));
        }

        public DataTable ToDataTable()
        {
            // One array is reused for every row, which works because Rows.Add copies its values
            // into a new row before the next pass overwrites them.
            Object[] rowData = new Object[5];
            DataTable dt = new DataTable();

            dt.Columns.Add("id", typeof(Int32));
            dt.Columns.Add("formulaid", typeof(Int32));
            dt.Columns.Add("ordinal", typeof(Int32));
            dt.Columns.Add("aggregate", typeof(Int32));
            dt.Columns.Add("storedqueryid", typeof(Int32));

            // HashSet enumeration does not follow insertion order, so rows come out in no set
            // order.
            foreach (Tuple<Int32, Int32, MesaUtilities.FormulaArgumentModel> chainLink in FormulaArgumentInfo)
            {
                rowData[0] = chainLink.Item2;
                rowData[1] = chainLink.Item1;
                rowData[2] = chainLink.Item3.Ordinal;
                rowData[3] = DBNull.Value;
                rowData[4] = DBNull.Value;
                // -1 marks a missing value. For example, Aggregate -1 with StoredQueryId 7 gives a
                // row with a null aggregate and a storedqueryid of 7.
                if (chainLink.Item3.Aggregate != -1)
                {
                    rowData[3] = chainLink.Item3.Aggregate;
                }
                if (chainLink.Item3.StoredQueryId != -1)
                {
                    rowData[4] = chainLink.Item3.StoredQueryId;
                }
                dt.Rows.Add(rowData);
            }

            return dt;
        }
    }
}
