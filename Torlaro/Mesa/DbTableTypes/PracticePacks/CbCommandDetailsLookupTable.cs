using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    /// <summary>
	///  Represents a table of workflow command details id and the type of workflow it uses
	/// </summary>
	public class CbCommandDetailsLookupTable : ITableSqlParameter
    {
        #region Fields
        #endregion

        #region Properties
        public string TypeName => "CbCommandDetailsLookupTable";
        /// <summary>
        /// To Add the workflow command details id and workflow type
        /// Item1(first): workflow command details id
        /// Item2 (second) : workflow type id
        /// </summary>
        HashSet<Tuple<int, int>> CommandDetailsLookupInfo { get; set; } = new HashSet<Tuple<int, int>>();
        #endregion

        #region Constructors
        public CbCommandDetailsLookupTable()
        {
            //Intentionally Blank
        }

        /// <summary>
        /// A null sequence leaves the table empty.
        /// </summary>
        public CbCommandDetailsLookupTable(IEnumerable<Tuple<int, int>> commandDetailsLookupInfo)
        {
            if (commandDetailsLookupInfo != null)
            {
                CommandDetailsLookupInfo.UnionWith(commandDetailsLookupInfo);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// To Add the Workflow Command Details and Workflow Related details
        /// </summary>
        public bool Add(Tuple<int,int> commandDetailsLookupToAdd)
        {
            return CommandDetailsLookupInfo.Add(commandDetailsLookupToAdd);
        }

        /// <summary>
        /// To convert the command details and workflow details into datatable 
        /// </summary>
        public DataTable ToDataTable()
        {
            // One array is reused for every row; this works because Rows.Add copies the values
            // into the new row before the next pass overwrites them.
            object[] values = new object[2];

            // create the data table 
            DataTable ret = new DataTable();

            ret.Columns.Add("commanddetailsid", typeof(int));
            ret.Columns.Add("workflowobjecttype", typeof(int));

            foreach (Tuple<int, int> tuple in CommandDetailsLookupInfo)
            {
                // Filled by position, so indexes must follow the column order above.
                values[0] = tuple.Item1;
                values[1] = tuple.Item2;
                ret.Rows.Add(values);
            }
            return ret;
        }
        #endregion
    }
}
