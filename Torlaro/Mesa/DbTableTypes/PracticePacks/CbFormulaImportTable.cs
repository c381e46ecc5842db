/*
 * Collects formula definitions and converts them into a five-column DataTable of id, object type,
 * item type, formula text and blank handling. Unlike the other import tables, its column names
 * carry no trailing underscore. ToDataTable copies each distinct model's values into one row with
 * no checks.
 */
using MesaUtilities;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormulaImportTable : ITableSqlParameter
    {
        /// <summary>
        /// FormulaModel's equality decides which entries count as duplicates, and row order follows
        /// the set's unspecified enumeration.
        /// </summary>
        private HashSet<FormulaModel> FormulaInfo { get; set; } = new HashSet<FormulaModel>();

        public string TypeName
        {
            get { return "CbFormulaImportTable"; }
        }

        public CbFormulaImportTable() { }
        public CbFormulaImportTable(IEnumerable<FormulaModel> formulaInfo)
        {
            // Null input is ignored.
            if (formulaInfo != null) { FormulaInfo.UnionWith(formulaInfo); }
        }

        public bool Add(FormulaModel formulaToAdd)
        {
            // Returns false for a formula already in the set.
            return FormulaInfo.Add(formulaToAdd);
        }

        public DataTable ToDataTable()
        {
            // All five slots are overwritten for each row, so the shared buffer never carries
            // values between rows.
            var rowContent = new object[5];
            var dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("objecttype", typeof(int));
            dt.Columns.Add("itemtype", typeof(int));
            dt.Columns.Add("formula", typeof(string));
            dt.Columns.Add("blankhandling", typeof(int));

            foreach (var formulaInfo in FormulaInfo)
            {
                rowContent[0] = formulaInfo.ID;
                rowContent[1] = formulaInfo.ObjectType;
                rowContent[2] = formulaInfo.ItemType;
                rowContent[3] = formulaInfo.Formula;
                rowContent[4] = formulaInfo.BlankHandling;

                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
