/*
 * Holds form-layout chain items and turns them into a four-column DataTable of detail id, object
 * type, item type and position. Items are added through the constructor or Add, and ToDataTable
 * writes one row per distinct item, with no value checks and no DBNull substitution.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormLayoutFieldChainImportTable : ITableSqlParameter
    {
        /// <summary>
        /// The set drops items that ImportFormLayoutChainItem's equality treats as equal. Row order
        /// follows the set's enumeration, so it is not fixed.
        /// </summary>
        private HashSet<ImportFormLayoutChainItem> FieldChainInfo { get; set; } = new HashSet<ImportFormLayoutChainItem>();

        public string TypeName
        {
            get { return "CbFormLayoutFieldChainImportTable"; }
        }

        public CbFormLayoutFieldChainImportTable() { }
        public CbFormLayoutFieldChainImportTable(IEnumerable<ImportFormLayoutChainItem> fieldChainInfo)
        {
            // With a null argument the table starts empty.
            if (fieldChainInfo != null) { FieldChainInfo.UnionWith(fieldChainInfo); }
        }

        /// <summary>
        /// Returns false when an equal item is already present.
        /// </summary>
        public bool Add(ImportFormLayoutChainItem chainItemToAdd)
        {
            return FieldChainInfo.Add(chainItemToAdd);
        }

        public DataTable ToDataTable()
        {
            // The shared buffer is fully rewritten on each pass, since all four slots are assigned
            // before every Rows.Add.
            var rowContent = new object[4];
            var dt = new DataTable();
            dt.Columns.Add("formlayoutdetailid_", typeof(int));
            dt.Columns.Add("objecttype_", typeof(int));
            dt.Columns.Add("itemtype_", typeof(int));
            dt.Columns.Add("position_", typeof(int));

            foreach (var chainInfo in FieldChainInfo)
            {
                rowContent[0] = chainInfo.DetailId;
                rowContent[1] = chainInfo.ObjectType;
                rowContent[2] = chainInfo.ItemType;
                rowContent[3] = chainInfo.Position;
                
                dt.Rows.Add(rowContent);
            }

            return dt;
        }
        
    }
}
