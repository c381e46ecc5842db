/*
 * Collects object definitions and converts them into a ten-column DataTable. Object type, plural
 * name and singular name are always written. The mode, icon, deletion-tracking and file-system
 * columns start as DBNull and receive a value only when it is positive, non-empty or true. Callers
 * fill the set through the constructor or Add and then call ToDataTable.
 */
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbObjectImportTable : ITableSqlParameter
    {
        /// <summary>
        /// Entries are deduplicated by ImportObjectModel's equality, and the set's enumeration
        /// order gives the row order.
        /// </summary>
        private HashSet<ImportObjectModel> ObjectInfo { get; set; } = new HashSet<ImportObjectModel>();

        public string TypeName
        {
            get { return "CbObjectImportTable"; }
        }

        public CbObjectImportTable() { }
        public CbObjectImportTable(IEnumerable<ImportObjectModel> objectInfo)
        {
            // Null input leaves the set empty.
            if (objectInfo != null) { ObjectInfo.UnionWith(objectInfo); }
        }

        public bool Add(ImportObjectModel objectToAdd)
        {
            // Returns false when an equal object is already present.
            return ObjectInfo.Add(objectToAdd);
        }

        public DataTable ToDataTable()
        {
            var rowContent = new object[10];
            var dt = new DataTable();
            dt.Columns.Add("objecttype_", typeof(int));
            dt.Columns.Add("name_", typeof(string));
            dt.Columns.Add("singularname_", typeof(string));
            dt.Columns.Add("hidemode_", typeof(int));
            dt.Columns.Add("showmode_", typeof(int));
            dt.Columns.Add("icon_", typeof(string));
            dt.Columns.Add("trackdeletion_", typeof(bool));
            dt.Columns.Add("FileSystemParent_", typeof(int));
            dt.Columns.Add("FileSystemParentLookup_", typeof(int));
            dt.Columns.Add("FolderCreationQueryId_", typeof(int));

            foreach (var objectInfo in ObjectInfo)
            {
                rowContent[0] = objectInfo.ObjectType;
                // The plural name is what goes into the name_ column, and the singular name has
                // its own column.
                rowContent[1] = objectInfo.PluralName;
                rowContent[2] = objectInfo.SingularName;
                // Every optional slot is reset to DBNull on each pass, so a value from the
                // previous object cannot remain in this row.
                rowContent[3] = System.DBNull.Value;
                rowContent[4] = System.DBNull.Value;
                rowContent[5] = System.DBNull.Value;
                rowContent[6] = System.DBNull.Value;
                rowContent[7] = System.DBNull.Value;
                rowContent[8] = System.DBNull.Value;
                rowContent[9] = System.DBNull.Value;

                // For example, a HideMode of 0 becomes DBNull and 2 is written as 2. The same
                // positive-only rule applies to the show mode and all three file-system ids.
                if (objectInfo.HideMode > 0) { rowContent[3] = objectInfo.HideMode; }
                if (objectInfo.ShowMode > 0) { rowContent[4] = objectInfo.ShowMode; }
                if (!string.IsNullOrEmpty(objectInfo.IconKey)) { rowContent[5] = objectInfo.IconKey; }
                // False is never sent: the deletion flag is either true or DBNull.
                if (objectInfo.TrackDeletion) { rowContent[6] = objectInfo.TrackDeletion; }
                if (objectInfo.FileSystemParent > 0) { rowContent[7] = objectInfo.FileSystemParent; }
                if (objectInfo.FileSystemParentLookup > 0) { rowContent[8] = objectInfo.FileSystemParentLookup; }
                if (objectInfo.FolderCreationQueryId > 0) { rowContent[9] = objectInfo.FolderCreationQueryId; }

                dt.Rows.Add(rowContent);
            }
            return dt;
        }
    }
}
