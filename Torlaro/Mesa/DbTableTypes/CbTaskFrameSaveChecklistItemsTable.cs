/*
 * Holds KanbanChecklistItem objects in a list and writes one five-column DataTable row per item.
 * Unlike the set-based tables, a list keeps duplicates and insertion order, so the same item added
 * twice gives two rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    public class CbTaskFrameSaveChecklistItemsTable : ITableSqlParameter
    {
        public List<KanbanChecklistItem> Items { get; set; }

        #region ITableSqlParameter Members
        public string TypeName { get { return "CbTaskFrameSaveChecklistItemsTable"; } }

        public CbTaskFrameSaveChecklistItemsTable()
        {
            Items = new List<KanbanChecklistItem>();
        }

        public void Add(KanbanChecklistItem item)
        {
            Items.Add(item);
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("itemid", typeof(Guid));
            ret.Columns.Add("checklistid", typeof(Guid));
            ret.Columns.Add("itemtext", typeof(string));
            ret.Columns.Add("position", typeof(int));
            ret.Columns.Add("iscomplete", typeof(bool));

            foreach (KanbanChecklistItem item in Items)
            {
                // Values are positional and must stay in the same order as the columns defined
                // above.
                ret.Rows.Add(item.ItemId, item.CheckListId, item.ItemText, item.Position, item.IsComplete);
            }
            return ret;
        }
        #endregion
    }
}
