/*
 * Collects field-chain links, each a formula argument id paired with a FormulaFieldChainModel, in
 * a set and turns them into a four-column DataTable. Entries come from the constructor or Add.
 * ToDataTable writes one row per link: the argument id first, then the model's ObjectType,
 * ItemType and Position.
 */
using System;
using System.Collections.Generic;
using System.Data;

using MesaUtilities;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormulaFieldChainImportTable : ITableSqlParameter
    {
        public string TypeName
        {
            get { return "CbFormulaFieldChainImportTable"; }
        }

        /// <summary>
        /// Because this is a set of tuples, a link equal to one already held is kept once, and Add
        /// returns false for it.
        /// </summary>
        private HashSet<Tuple<Int32, MesaUtilities.FormulaFieldChainModel>> FormulaFieldChainInfo { get; set; } = new HashSet<Tuple<Int32, MesaUtilities.FormulaFieldChainModel>>();

        public CbFormulaFieldChainImportTable()
        {

        }

        public CbFormulaFieldChainImportTable(
            IEnumerable<Tuple<Int32, MesaUtilities.FormulaFieldChainModel>> fieldChainInfo)
        {
            // Null input gives an empty table rather than an exception from UnionWith.
            if (fieldChainInfo != null)
            {
                FormulaFieldChainInfo.UnionWith(fieldChainInfo);
            }
        }

        public Boolean Add(Int32 argId, MesaUtilities.FormulaFieldChainModel fieldChainToAdd)
        {
            return FormulaFieldChainInfo.Add(Tuple.Create(argId, fieldChainToAdd));
        }

        public DataTable ToDataTable()
        {
            // This array is reused for each row because Rows.Add copies the values; its indexes
            // must match the column order declared below.
            Object[] rowData = new Object[4];
            DataTable dt = new DataTable();

            dt.Columns.Add("formulaargumentsid", typeof(Int32));
            dt.Columns.Add("objecttype", typeof(Int32));
            dt.Columns.Add("itemtype", typeof(Int32));
            dt.Columns.Add("position", typeof(Int32));

            // Row order follows the HashSet, not the order in which links were added.
            foreach (Tuple<Int32, MesaUtilities.FormulaFieldChainModel> chainLink in FormulaFieldChainInfo)
            {
                rowData[0] = chainLink.Item1;
                rowData[1] = chainLink.Item2.ObjectType;
                rowData[2] = chainLink.Item2.ItemType;
                rowData[3] = chainLink.Item2.Position;
                dt.Rows.Add(rowData);
            }

            return dt;
        }
    }
}
