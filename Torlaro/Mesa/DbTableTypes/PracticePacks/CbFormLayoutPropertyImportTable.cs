/*
 * Collects form-layout property definitions and converts them into a six-column DataTable.
 * Constructor and Add fill the set. ToDataTable always writes id, name, label and context, and
 * writes value type and field type only when they are not the enum's Invalid member, leaving
 * DBNull otherwise.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbFormLayoutPropertyImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Definitions are deduplicated by ImportFormLayoutPropertyDefinition's equality, and rows
        /// come out in the set's unspecified order.
        /// </summary>
        private HashSet<ImportFormLayoutPropertyDefinition> FormLayoutPropertyInfo { get; set; } = new HashSet<ImportFormLayoutPropertyDefinition>();

        public string TypeName
        {
            get { return "CbFormLayoutPropertyImportTable"; }
        }

        public CbFormLayoutPropertyImportTable() { }
        public CbFormLayoutPropertyImportTable(IEnumerable<ImportFormLayoutPropertyDefinition> formLayoutPropertyInfo)
        {
            // A null sequence is ignored.
            if (formLayoutPropertyInfo != null) { FormLayoutPropertyInfo.UnionWith(formLayoutPropertyInfo); }
        }

        public bool Add(ImportFormLayoutPropertyDefinition formLayoutPropertyToAdd)
        {
            // Returns false when an equal definition is already stored.
            return FormLayoutPropertyInfo.Add(formLayoutPropertyToAdd);
        }

        public DataTable ToDataTable()
        {
            var rowContent = new object[6];
            var dt = new DataTable();
            dt.Columns.Add("id_", typeof(int));
            dt.Columns.Add("name_", typeof(string));
            dt.Columns.Add("label_", typeof(string));
            dt.Columns.Add("context_", typeof(int));
            dt.Columns.Add("valuetype_", typeof(int));
            dt.Columns.Add("fieldtype_", typeof(int));

            foreach (var formLayoutPropertyInfo in FormLayoutPropertyInfo)
            {
                rowContent[0] = formLayoutPropertyInfo.Id;
                rowContent[1] = formLayoutPropertyInfo.Name;
                rowContent[2] = formLayoutPropertyInfo.Label;
                // Context is always sent as its integer value, with no Invalid check, unlike the
                // two enum columns after it.
                rowContent[3] = (int)formLayoutPropertyInfo.Context;
                // These two slots default to DBNull for each row, so a definition whose types are
                // Invalid sends NULL rather than the stale values of the previous row.
                rowContent[4] = System.DBNull.Value;
                rowContent[5] = System.DBNull.Value;

                // For example, a ValueType of Invalid leaves valuetype_ as DBNull, while any other
                // member is written as its int value.
                if (formLayoutPropertyInfo.ValueType != FormPropertyValueType.Invalid) { rowContent[4] = (int)formLayoutPropertyInfo.ValueType; }
                if (formLayoutPropertyInfo.FieldType != FormPropertyFieldType.Invalid) { rowContent[5] = (int)formLayoutPropertyInfo.FieldType; }

                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
