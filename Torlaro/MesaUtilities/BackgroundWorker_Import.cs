/*
 * A BackgroundWorker that also carries two DataTables, one for classes and one for fields, plus a
 * Committing flag. It adds no behaviour of its own: the code running the worker fills the tables
 * and sets and clears the flag.
 */
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using MesaUtilities;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
namespace MesaUtilities
{
    public class BackgroundWorker_Import : BackgroundWorker
    {

        private DataTable _classesTable;

        private DataTable _fieldsTable;

        public DataTable ClassesTable
        {
            get { return _classesTable; }
            set { _classesTable = value; }
        }

        public DataTable FieldsTable
        {
            get { return _fieldsTable; }
            set { _fieldsTable = value; }
        }

        /// <summary>
        /// Only stored here; code outside this class sets and reads it.
        /// </summary>
        private bool committing = false;
        /// <summary>
        /// Gets or sets whether we are inside the commit function
        /// </summary>
        public bool Committing
        {
            get { return committing; }
            set { committing = value; }
        }
    }
}
