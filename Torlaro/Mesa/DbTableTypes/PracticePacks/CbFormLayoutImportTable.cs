/*
 * Gathers form layouts and converts them into a three-column DataTable of id, title and object
 * type. The constructor or Add fills the set, and ToDataTable emits one row per distinct layout,
 * copying each value unchanged.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormLayoutImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Duplicates are removed by ImportFormLayoutModel's equality, and the set's enumeration
        /// order decides row order.
        /// </summary>
        private HashSet<ImportFormLayoutModel> FormLayoutInfo { get; set; } = new HashSet<ImportFormLayoutModel>();

        public string TypeName
        {
            get { return "CbFormLayoutImportTable"; }
        }

        public CbFormLayoutImportTable() { }
        public CbFormLayoutImportTable(IEnumerable<ImportFormLayoutModel> formLayoutInfo)
        {
            // Passing null leaves the collection empty.
            if (formLayoutInfo != null) { FormLayoutInfo.UnionWith(formLayoutInfo); }
        }

        public bool Add(ImportFormLayoutModel formLayoutToAdd)
        {
            // Returns false when the layout is already present.
            return FormLayoutInfo.Add(formLayoutToAdd);
        }

        public DataTable ToDataTable()
        {
            // All three slots are reassigned on every pass, so reusing this buffer across rows
            // carries nothing over.
            var rowContent = new object[3];
            var dt = new DataTable();
            dt.Columns.Add("id_", typeof(int));
            dt.Columns.Add("title_", typeof(string));
            dt.Columns.Add("objecttype_", typeof(int));
            
            foreach (var formLayoutInfo in FormLayoutInfo)
            {
                rowContent[0] = formLayoutInfo.Id;
                rowContent[1] = formLayoutInfo.Title;
                rowContent[2] = formLayoutInfo.ObjectType;
                
                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
