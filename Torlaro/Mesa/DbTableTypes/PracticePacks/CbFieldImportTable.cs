/*
 * Collects field definitions for an import and flattens them into an 18-column DataTable, with
 * TypeName giving the table type name. Callers fill the set through a constructor or either Add
 * overload, which build an ImportFieldModel from raw values when needed, then call ToDataTable
 * once the set is complete. In ToDataTable only object type, label and item type are always
 * written; every other column keeps DBNull unless its value passes a check.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFieldImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Duplicates are judged by ImportFieldModel's own equality, and HashSet does not define an
        /// enumeration order, so row order in ToDataTable is not fixed.
        /// </summary>
        private HashSet<ImportFieldModel> FieldInfo { get; set; } = new HashSet<ImportFieldModel>();

        public string TypeName
        {
            get { return "CbFieldImportTable"; }
        }
        
        public CbFieldImportTable() { }
        /// <summary>
        /// A null sequence leaves the set empty instead of throwing.
        /// </summary>
        public CbFieldImportTable(IEnumerable<ImportFieldModel> fieldInfo)
        {
            if (fieldInfo != null) FieldInfo.UnionWith(fieldInfo);
        }
        /// <summary>
        /// Maps tuple items in order to object type, item type, label, bulk type, CTS data type and
        /// lookup type. Properties not listed here stay at the model's defaults.
        /// </summary>
        public CbFieldImportTable(IEnumerable<System.Tuple<int, int, string, int, string, int?>> fieldInfo)
        {
            if (fieldInfo == null) return;
            var fieldToAdd = new HashSet<ImportFieldModel>();
            foreach (var fieldDetails in fieldInfo)
            {
                ImportFieldModel info = new ImportFieldModel();
                info.ObjectType = fieldDetails.Item1;
                info.ItemType = fieldDetails.Item2;
                info.Label = fieldDetails.Item3;
                // Casting an int to the enum keeps any value, including ones with no named member,
                // and ToDataTable later writes it back as an int.
                info.BulkType = (ItemCtrlType)fieldDetails.Item4;
                info.CtsDataType = fieldDetails.Item5;
                info.LookupType = fieldDetails.Item6;

                fieldToAdd.Add(info);
            }

            if (fieldInfo != null) FieldInfo.UnionWith(fieldToAdd);
        }

        /// <summary>
        /// Returns false and changes nothing when an equal model is already in the set.
        /// </summary>
        public bool Add(ImportFieldModel fieldToAdd)
        {
            return FieldInfo.Add(fieldToAdd);
        }
        /// <summary>
        /// Builds the model the same way as the tuple constructor, so the two entry points produce
        /// matching rows for the same inputs.
        /// </summary>
        public bool Add(int objectType, int itemType, string label, int bulkType, string ctsDataType, int? lookupType)
        {
            ImportFieldModel fieldToAdd = new ImportFieldModel();
            fieldToAdd.ObjectType = objectType;
            fieldToAdd.ItemType = itemType;
            fieldToAdd.Label = label;
            fieldToAdd.BulkType = (ItemCtrlType)bulkType;
            fieldToAdd.CtsDataType = ctsDataType;
            fieldToAdd.LookupType = lookupType;
            return FieldInfo.Add(fieldToAdd);
        }

        public DataTable ToDataTable()
        {
            // One buffer is reused for every row, so every slot is reassigned on each pass.
            // Otherwise a value from the previous field would leak into the next row.
            var rowContent = new object[18];
            var dt = new DataTable();
            dt.Columns.Add("objecttype_", typeof(int));
            dt.Columns.Add("label_", typeof(string));
            dt.Columns.Add("lookuptype_", typeof(int));
            dt.Columns.Add("lookupoptions_", typeof(int));
            dt.Columns.Add("bulktype_", typeof(int));
            dt.Columns.Add("ctsdatatype_", typeof(string));
            dt.Columns.Add("validations_", typeof(int));
            dt.Columns.Add("required_", typeof(bool));
            dt.Columns.Add("trackchanges_", typeof(bool));
            dt.Columns.Add("itemtype_", typeof(int));
            dt.Columns.Add("defaultvalueoptions_", typeof(int));
            dt.Columns.Add("autoincrement_", typeof(bool));
            dt.Columns.Add("autoincrement_length_", typeof(int));
            dt.Columns.Add("autoincrement_currentmax_", typeof(int));
            dt.Columns.Add("autoincrement_amount_", typeof(int));
            dt.Columns.Add("autoincrement_lookup_", typeof(int));
            dt.Columns.Add("autoincrement_enabledfield_", typeof(int));
            dt.Columns.Add("taggingtype_", typeof(int));

            foreach (var fieldInfo in FieldInfo)
            {
                // Object type, label and item type are written as they stand. Every other slot
                // starts as DBNull and is overwritten only by the checks below.
                rowContent[0] = fieldInfo.ObjectType;
                rowContent[1] = fieldInfo.Label;
                rowContent[2] = System.DBNull.Value;
                rowContent[3] = System.DBNull.Value;
                rowContent[4] = System.DBNull.Value;
                rowContent[5] = System.DBNull.Value;
                rowContent[6] = System.DBNull.Value;
                rowContent[7] = System.DBNull.Value;
                rowContent[8] = System.DBNull.Value;
                rowContent[9] = fieldInfo.ItemType;
                rowContent[10] = System.DBNull.Value;
                rowContent[11] = System.DBNull.Value;
                rowContent[12] = System.DBNull.Value;
                rowContent[13] = System.DBNull.Value;
                rowContent[14] = System.DBNull.Value;
                rowContent[15] = System.DBNull.Value;
                rowContent[16] = System.DBNull.Value;
                rowContent[17] = System.DBNull.Value;

                // Both null and -1 mean no lookup. For example, a LookupType of 7 becomes 7 and -1
                // becomes DBNull.
                if (fieldInfo.LookupType != null && fieldInfo.LookupType != -1) { rowContent[2] = fieldInfo.LookupType; }
                // Numeric options are sent only when positive, so 0 and negative values reach the
                // table as DBNull.
                if (fieldInfo.LookupOptions > 0) { rowContent[3] = fieldInfo.LookupOptions; }
                if (fieldInfo.BulkType != ItemCtrlType.None) { rowContent[4] = (int)fieldInfo.BulkType; }
                if (!string.IsNullOrEmpty(fieldInfo.CtsDataType)) { rowContent[5] = fieldInfo.CtsDataType; }
                if (fieldInfo.Validations > 0) { rowContent[6] = fieldInfo.Validations; }
                // Boolean flags are written only when true, so false is sent as DBNull and never
                // as false.
                if (fieldInfo.Required) { rowContent[7] = fieldInfo.Required; }
                if (fieldInfo.TrackChanges) { rowContent[8] = fieldInfo.TrackChanges; }
                if (fieldInfo.DefaultValueOptions > 0) { rowContent[10] = fieldInfo.DefaultValueOptions; }
                if (fieldInfo.AutoIncrement) { rowContent[11] = fieldInfo.AutoIncrement; }
                if (fieldInfo.AutoIncrement_Length > 0) { rowContent[12] = fieldInfo.AutoIncrement_Length; }
                if (fieldInfo.AutoIncrement_CurrentMax > 0) { rowContent[13] = fieldInfo.AutoIncrement_CurrentMax; }
                if (fieldInfo.AutoIncrement_Amount > 0) { rowContent[14] = fieldInfo.AutoIncrement_Amount; }
                if (fieldInfo.AutoIncrement_Lookup > 0) { rowContent[15] = fieldInfo.AutoIncrement_Lookup; }
                if (fieldInfo.AutoIncrement_EnabledField > 0) { rowContent[16] = fieldInfo.AutoIncrement_EnabledField; }
                if (fieldInfo.TaggingType > 0) { rowContent[17] = fieldInfo.TaggingType; }

                // Rows.Add copies the array's values into a new row, which is what lets the buffer
                // be overwritten on the next pass.
                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
