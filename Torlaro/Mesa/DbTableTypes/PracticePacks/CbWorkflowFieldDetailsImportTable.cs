/*
 * Converts workflow field details into a sixteen-column DataTable. Node id and command id are
 * always written, and the other fourteen columns start as DBNull and receive a value only when it
 * is positive or, for the value text, non-empty. The set is filled by the constructor or Add
 * before ToDataTable is called.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbWorkflowFieldDetailsImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Duplicates follow WorkflowFieldDetails' own equality, and row order is the set's
        /// unspecified enumeration order.
        /// </summary>
        private HashSet<WorkflowFieldDetails> FieldDetailsInfo { get; set; } = new HashSet<WorkflowFieldDetails>();
        public string TypeName
        {
            get { return "CbWorkflowFieldDetailsImportTable"; }
        }
        
        public CbWorkflowFieldDetailsImportTable() { }
        public CbWorkflowFieldDetailsImportTable(IEnumerable<WorkflowFieldDetails> fieldDetailsInfo)
        {
            // A null argument leaves the set empty.
            if (fieldDetailsInfo != null) FieldDetailsInfo.UnionWith(fieldDetailsInfo);
        }

        public bool Add(WorkflowFieldDetails fieldDetailsToAdd)
        {
            // Returns false when equal details are already stored.
            return FieldDetailsInfo.Add(fieldDetailsToAdd);
        }

        public DataTable ToDataTable()
        {
            var rowContent = new object[16];
            var dt = new DataTable();
            dt.Columns.Add("workflownodeid_", typeof(int));
            // The command id is carried as a string column, not an int.
            dt.Columns.Add("workflowcommandid_", typeof(string));
            dt.Columns.Add("fieldid_", typeof(int));
            dt.Columns.Add("fieldchildid_", typeof(int));
            dt.Columns.Add("valuechildfieldid_", typeof(int));
            dt.Columns.Add("lookupvaluechildfieldid_", typeof(int));
            dt.Columns.Add("valuefieldid_", typeof(int));
            dt.Columns.Add("lookupfieldid_", typeof(int));
            dt.Columns.Add("lookupvaluefieldid_", typeof(int));
            dt.Columns.Add("valuetext_", typeof(string));
            // This is the only double column, so fractional quantities pass through. For example,
            // 0.5 is written and 0 becomes DBNull.
            dt.Columns.Add("incrementTimeQty_", typeof(double));
            dt.Columns.Add("incrementTimeUnit_", typeof(int));
            dt.Columns.Add("incrementValueFieldId_", typeof(int));
            dt.Columns.Add("incrementLookupFieldId_", typeof(int));
            dt.Columns.Add("incrementLookupValueFieldId_", typeof(int));
            dt.Columns.Add("incrementOperatorType_", typeof(int));

            foreach (var fieldDetails in FieldDetailsInfo)
            {
                // The node id and command id are written unchecked on every row. Slots 2 to 15 are
                // then cleared so nothing from the previous row survives in the reused buffer.
                rowContent[0] = fieldDetails.workflownodeid;
                rowContent[1] = fieldDetails.workflowcommandid;
                //Initialize all other fields to NULL
                for (int i = 2; i < 16; i++) { rowContent[i] = System.DBNull.Value; }

                // Each id is sent only when positive. For example, a fieldid of 0 or -1 reaches
                // the table as DBNull, and 42 is written as 42.
                if (fieldDetails.fieldid > 0) { rowContent[2] = fieldDetails.fieldid; }
                if (fieldDetails.fieldchildid > 0) { rowContent[3] = fieldDetails.fieldchildid; }
                if (fieldDetails.valuechildfieldid > 0) { rowContent[4] = fieldDetails.valuechildfieldid; }
                if (fieldDetails.lookupvaluechildfieldid > 0) { rowContent[5] = fieldDetails.lookupvaluechildfieldid; }
                if (fieldDetails.valuefieldid > 0) { rowContent[6] = fieldDetails.valuefieldid; }
                if (fieldDetails.lookupfieldid > 0) { rowContent[7] = fieldDetails.lookupfieldid; }
                if (fieldDetails.lookupvaluefieldid > 0) { rowContent[8] = fieldDetails.lookupvaluefieldid; }
                if (!string.IsNullOrEmpty(fieldDetails.valuetext)) { rowContent[9] = fieldDetails.valuetext; }
                if (fieldDetails.incrementTimeQty > 0) { rowContent[10] = fieldDetails.incrementTimeQty; }
                if (fieldDetails.incrementTimeUnit > 0) { rowContent[11] = fieldDetails.incrementTimeUnit; }
                if (fieldDetails.incrementValueFieldId > 0) { rowContent[12] = fieldDetails.incrementValueFieldId; }
                if (fieldDetails.incrementLookupFieldId > 0) { rowContent[13] = fieldDetails.incrementLookupFieldId; }
                if (fieldDetails.incrementLookupValueFieldId > 0) { rowContent[14] = fieldDetails.incrementLookupValueFieldId; }
                if (fieldDetails.incrementOperatorType > 0) { rowContent[15] = fieldDetails.incrementOperatorType; }

                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
