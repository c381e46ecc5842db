using MesaUtilities.PracticePacksModels;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    /// <summary>
	///  Represents a table of AutoNamingInfo that we need to import into the database
	/// </summary>
	public class CbAutoNamingImportTable : ITableSqlParameter
    {
        #region Fields
        #endregion

        #region Properties
        public string TypeName => "CbAutoNamingImportTable";

        /// <summary>
        /// To Add imported Auto Naming Info (Instance of <see cref="ImportAutoNaming"/>)
        /// </summary>
        HashSet<ImportAutoNaming> AutoNamingInfo { get; set; } = new HashSet<ImportAutoNaming>();
        #endregion

        #region Constructors
        public CbAutoNamingImportTable()
        {
            //Intentionally Blank
        }

        public CbAutoNamingImportTable(IEnumerable<ImportAutoNaming> autoNamingInfo)
        {
            if (autoNamingInfo != null)
            {
                AutoNamingInfo.UnionWith(autoNamingInfo);
            }
        }
        #endregion

        #region Methods 
        /// <summary>
        /// To Add imported Auto Naming Info (Instance of <see cref="ImportAutoNaming"/>)
        /// </summary>
        /// <returns>Bool Value. True: if it got added, false: if did not get added</returns>
        public bool Add(ImportAutoNaming autoNamingToAdd)
        {
            return AutoNamingInfo.Add(autoNamingToAdd);
        }

        /// <summary>
        /// To convert the Auto Naming details into datatable 
        /// </summary>
        /// <returns>The datatable that will be passed to the Database</returns>
        public DataTable ToDataTable()
        {
            // Three slots matching the three columns; the array is reused for every row.
            object[] values = new object[3];

            // create the data table 
            DataTable ret = new DataTable();

            ret.Columns.Add("objecttype_", typeof(int));
            ret.Columns.Add("namingtext_", typeof(string));
            ret.Columns.Add("active_", typeof(bool));

            foreach (ImportAutoNaming tuple in AutoNamingInfo)
            {
                values[0] = tuple.ObjectType;
                values[1] = tuple.NamingText;
                values[2] = tuple.Active;
                // Rows.Add copies the array, so overwriting it on the next pass is harmless.
                ret.Rows.Add(values);
            }
            return ret;
        }
        #endregion
    }
}
