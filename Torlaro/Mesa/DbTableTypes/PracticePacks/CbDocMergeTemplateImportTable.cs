/*
 * Collects ImportDocMergeTemplateModel objects in a set and writes each one as a thirteen-column
 * DataTable row. ToDataTable fills one reused value array per row and turns missing optional
 * values (a null ParentId, ObjectType or BinaryData, or an empty ObjectId) into DBNull.Value
 * before adding the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities.PracticePacksModels;

namespace Mesa.DbTableTypes.PracticePacks
{
    /// <summary>
	///  Represents a table of Doc Merge Template Info
	/// </summary>
	public class CbDocMergeTemplateImportTable : ITableSqlParameter
    {
        #region Fields
        #endregion

        #region Properties
        public string TypeName => "CbDocMergeTemplateImportTable";

        /// <summary>
        /// To Add imported DocMergeTemplate Info (Instance of <see cref="ImportDocMergeTemplateModel"/>)
        /// </summary>
        HashSet<ImportDocMergeTemplateModel> DocMergeTemplateInfo { get; set; } = new HashSet<ImportDocMergeTemplateModel>();
        #endregion

        #region Constructors
        public CbDocMergeTemplateImportTable()
        {
            //Intentionally Blank
        }

        /// <summary>
        /// A null sequence is ignored, and duplicates, as judged by ImportDocMergeTemplateModel
        /// equality, are dropped.
        /// </summary>
        public CbDocMergeTemplateImportTable(IEnumerable<ImportDocMergeTemplateModel> docMergeTemplateInfo)
        {
            if (docMergeTemplateInfo != null)
            {
                DocMergeTemplateInfo.UnionWith(docMergeTemplateInfo);
            }
        }
        #endregion

        #region Methods 
        /// <summary>
        /// To Add imported DocMergeTemplate Info (Instance of <see cref="ImportDocMergeTemplateModel"/>)
        /// </summary>
        /// <returns>Bool Value. True: if it got added, false: if did not get added</returns>
        public bool Add(ImportDocMergeTemplateModel docMergeTemplateToAdd)
        {
            // Returns false when an equal model is already in the set.
            return DocMergeTemplateInfo.Add(docMergeTemplateToAdd);
        }

        /// <summary>
        /// To convert the Doc Merge Template details into datatable 
        /// </summary>
        /// <returns>The datatable that will be passed to the Database</returns>
        public DataTable ToDataTable()
        {
            // One array is reused for every row, so its length must equal the number of columns
            // added below.
            object[] values = new object[13];

            // create the data table 
            DataTable ret = new DataTable();

            ret.Columns.Add("id_", typeof(int));
            ret.Columns.Add("name_", typeof(string));
            ret.Columns.Add("parentid_", typeof(int));
            ret.Columns.Add("objecttype_", typeof(int));
            ret.Columns.Add("binarydata_", typeof(byte[]));
            ret.Columns.Add("revision_", typeof(int));
            ret.Columns.Add("section_", typeof(string));
            ret.Columns.Add("description_", typeof(string));
            ret.Columns.Add("ispublic_", typeof(bool));
            ret.Columns.Add("isprotected_", typeof(bool));
            ret.Columns.Add("creator_", typeof(Guid));
            ret.Columns.Add("modifiedby_", typeof(Guid));
            ret.Columns.Add("objectid_", typeof(Guid));

            foreach (ImportDocMergeTemplateModel tuple in DocMergeTemplateInfo)
            {
                values[0] = tuple.Id;
                values[1] = tuple.Name;

                // Each optional slot is reset to DBNull.Value on every pass before it may be
                // overwritten, so a value from the previous row never carries into a row whose own
                // value is missing.
                values[2] = DBNull.Value;
                if (tuple.ParentId != null)
                {
                    // The nullable is unwrapped with .Value so the int column receives a plain
                    // int.
                    values[2] = tuple.ParentId.Value;
                }

                values[3] = DBNull.Value;
                if (tuple.ObjectType != null)
                {
                    values[3] = tuple.ObjectType.Value;
                }

                values[4] = DBNull.Value;
                if (tuple.BinaryData != null)
                {
                    values[4] = tuple.BinaryData;
                }

                // Revision through ModifiedBy are copied as they are, with no null conversion.
                values[5] = tuple.Revision;
                values[6] = tuple.Section;
                values[7] = tuple.Description;
                values[8] = tuple.IsPublic;
                values[9] = tuple.IsProtected;
                values[10] = tuple.Creator;
                values[11] = tuple.ModifiedBy;

                values[12] = DBNull.Value;
                // Guid.Empty is written as a database null, e.g. a template with no object id gets
                // DBNull in objectid_.
                if (tuple.ObjectId != Guid.Empty)
                {
                    values[12] = tuple.ObjectId;
                }
                
                // Values land in columns by index: values[0] is id_ and values[12] is objectid_.
                ret.Rows.Add(values);
            }
            return ret;
        }
        #endregion
    }
}
