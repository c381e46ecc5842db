/*
 * Collects workflow import models and converts them into a three-column DataTable of id, name and
 * object type. All three values come from each model's nested Workflow rather than from the model
 * itself. The constructor or Add fills the set, and ToDataTable emits one row per distinct model.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbWorkflowImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Duplicates are judged on the ImportWorkflowModel wrapper, not on the Workflow it holds.
        /// Row order follows the set's unspecified enumeration.
        /// </summary>
        private HashSet<ImportWorkflowModel> WorkflowInfo { get; set; } = new HashSet<ImportWorkflowModel>();
        public string TypeName
        {
            get { return "CbWorkflowImportTable"; }
        }

        public CbWorkflowImportTable() { }
        public CbWorkflowImportTable(IEnumerable<ImportWorkflowModel> workflowInfo)
        {
            // Passing null leaves the set empty.
            if (workflowInfo != null) WorkflowInfo.UnionWith(workflowInfo);
        }

        public bool Add(ImportWorkflowModel workflowToAdd)
        {
            // Returns false when an equal model is already present.
            return WorkflowInfo.Add(workflowToAdd);
        }

        public DataTable ToDataTable()
        {
            var rowContent = new object[3];
            var dt = new DataTable();
            dt.Columns.Add("id_", typeof(int));
            dt.Columns.Add("name_", typeof(string));
            dt.Columns.Add("objecttype_", typeof(int));

            foreach (var workflowInfo in WorkflowInfo)
            {
                // Every row reads through the Workflow property, and each of the three buffer
                // slots is reassigned before Rows.Add.
                rowContent[0] = workflowInfo.Workflow.Id;
                rowContent[1] = workflowInfo.Workflow.Name;
                rowContent[2] = workflowInfo.Workflow.ObjectType;

                dt.Rows.Add(rowContent);
            }

            return dt;
        }
        
    }
}
