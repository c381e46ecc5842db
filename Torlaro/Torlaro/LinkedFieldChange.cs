/*
 * Extends FieldChange with a SQL column name, type and length. Equals and GetHashCode are
 * inherited, so these three values never affect comparison or hashing.
 */
using System.Data;

namespace Torlaro
{
    class LinkedFieldChange : FieldChange
    {
        private string _columnName = string.Empty;
        /// <summary>
        /// Stays NVarChar unless set.
        /// </summary>
        private SqlDbType _sqlType = System.Data.SqlDbType.NVarChar;
        private int _columnLength = 0;
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }
        public System.Data.SqlDbType SqlType
        {
            get { return _sqlType; }
            set { _sqlType = value; }
        }
        public int ColumnLength
        {
            get { return _columnLength; }
            set { _columnLength = value; }
        }
    }
}
