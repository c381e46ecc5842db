/*
 * Collects form-layout property values and converts them into a three-column DataTable linking a
 * parent id and a property id to a string value. Entries enter through the constructor or Add.
 * ToDataTable writes each distinct entry as one row, copying its values as they stand.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormLayoutPropertyValueImportTable : ITableSqlParameter
    {
        /// <summary>
        /// The set keeps one of each ImportFormLayoutProperty as judged by that type's equality,
        /// and its enumeration order decides row order.
        /// </summary>
        private HashSet<ImportFormLayoutProperty> FormLayoutPropertyInfo { get; set; } = new HashSet<ImportFormLayoutProperty>();

        public string TypeName
        {
            get { return "CbFormLayoutPropertyValueImportTable"; }
        }

        public CbFormLayoutPropertyValueImportTable() { }
        public CbFormLayoutPropertyValueImportTable(IEnumerable<ImportFormLayoutProperty> formLayoutPropertyInfo)
        {
            // A null argument leaves the set empty.
            if (formLayoutPropertyInfo != null) { FormLayoutPropertyInfo.UnionWith(formLayoutPropertyInfo); }
        }

        public bool Add(ImportFormLayoutProperty formLayoutPropertyToAdd)
        {
            // Returns false when an equal entry is already present.
            return FormLayoutPropertyInfo.Add(formLayoutPropertyToAdd);
        }

        public DataTable ToDataTable()
        {
            // The buffer is shared by every row, and each of its three slots is reassigned before
            // every Rows.Add.
            var rowContent = new object[3];
            var dt = new DataTable();
            dt.Columns.Add("parentid_", typeof(int));
            dt.Columns.Add("propertyid_", typeof(int));
            dt.Columns.Add("value_", typeof(string));

            foreach (var formLayoutPropertyInfo in FormLayoutPropertyInfo)
            {
                rowContent[0] = formLayoutPropertyInfo.ParentId;
                rowContent[1] = formLayoutPropertyInfo.PropertyId;
                rowContent[2] = formLayoutPropertyInfo.Value;
                
                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
