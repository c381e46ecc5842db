/*
 * Collects KanbanChecklistModel objects in a list and turns each into a five-column DataTable row,
 * in insertion order and with duplicates kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    public class CbTaskFrameSaveChecklistsTable : ITableSqlParameter
    {

        /// <summary>
        /// Publicly settable; ToDataTable reads whatever list is assigned when it runs.
        /// </summary>
        public List<KanbanChecklistModel> Checklists { get; set; }

        #region ITableSqlParameter Members
        public string TypeName { get { return "CbTaskFrameSaveChecklistsTable"; } }

        public CbTaskFrameSaveChecklistsTable()
        {
            Checklists = new List<KanbanChecklistModel>();
        }

        public void Add(KanbanChecklistModel checklist)
        {
            Checklists.Add(checklist);
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("checklistid", typeof(Guid));
            ret.Columns.Add("activityid", typeof(Guid));
            ret.Columns.Add("checklistname", typeof(string));
            ret.Columns.Add("position", typeof(int));
            ret.Columns.Add("hidecompleted", typeof(bool));

            foreach (KanbanChecklistModel checklist in Checklists)
            {
                // Argument order mirrors the column order above, so adding or moving a column
                // means changing both places together.
                ret.Rows.Add(checklist.ChecklistId, checklist.ActivityId, checklist.ChecklistName, checklist.Position, checklist.HideCompleted);
            }
            return ret;
        }
        #endregion

    }
}
