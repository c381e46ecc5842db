using MesaUtilities.PracticePacksModels;
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    /// <summary>
	///  Represents a table of FieldDropDown that we need to import into the database
	/// </summary>
	public class CbDropDownImportTable : ITableSqlParameter
    {
        #region Fields
        #endregion

        #region Properties
        public string TypeName => "CbDropDownImportTable";

        /// <summary>
        /// To Add the imported Drop down (Instance of <see cref="ImportFieldDropDown"/>)
        /// </summary>
        HashSet<ImportFieldDropDown> DropDownInfo { get; set; } = new HashSet<ImportFieldDropDown>();
        #endregion

        #region Constructors
        public CbDropDownImportTable()
        {
            //Intentionally Blank
        }

        public CbDropDownImportTable(IEnumerable<ImportFieldDropDown> dropDownInfo)
        {
            if (dropDownInfo != null)
            {
                DropDownInfo.UnionWith(dropDownInfo);
            }
        }
        #endregion

        #region Methods 
        /// <summary>
        /// To Add the imported Drop down (Instance of <see cref="ImportFieldDropDown"/>)
        /// </summary>
        /// <returns>Bool Value. True: if it got added, false: if did not get added</returns>
        public bool Add(ImportFieldDropDown dropDownToAdd)
        {
            return DropDownInfo.Add(dropDownToAdd);
        }

        /// <summary>
        /// To convert the Drop down details into datatable 
        /// </summary>
        /// <returns>The datatable that will be passed to the Database</returns>
        public DataTable ToDataTable()
        {
            // Five slots in column order, reused for every row.
            object[] values = new object[5];

            // create the data table 
            DataTable ret = new DataTable();

            ret.Columns.Add("objecttype_", typeof(int));
            ret.Columns.Add("itemtype_", typeof(int));
            ret.Columns.Add("label_", typeof(string));
            ret.Columns.Add("datavalue_", typeof(int));
            ret.Columns.Add("value_", typeof(string));

            foreach (ImportFieldDropDown tuple in DropDownInfo)
            {
                values[0] = tuple.ObjectType;
                values[1] = tuple.ItemType;
                values[2] = tuple.Label;
                values[3] = tuple.DataValue;
                // Both null and empty strings are sent as a database null, so an empty value
                // cannot be stored as empty text.
                values[4] = DBNull.Value;
                if (!string.IsNullOrEmpty(tuple.Value))
                {
                    values[4] = tuple.Value;
                }
                ret.Rows.Add(values);
            }
            return ret;
        }
        #endregion
    }
}
