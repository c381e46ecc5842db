/*
 * Wraps one fetched page of import rows as a DataTable, together with the absolute index of its
 * first record and its page size, and maps absolute row indexes onto the table's local rows.
 * GetValue builds on GetRow, so an index outside the page, a missing table or an unknown column
 * all return DBNull.Value instead of throwing.
 */
using System;
using System.Data;

namespace Mesa.CBImportWizard
{
    public class ImportDataPage
    {
        private DataTable pageData;
        private int firstRecordIndex = -1;
        private int pageSize = -1;

        public ImportDataPage()
        {
        }

        public ImportDataPage(DataTable pageData, int firstRecordIndex, int pageSize)
        {
            this.pageData = pageData;
            this.firstRecordIndex = firstRecordIndex;
            this.pageSize = pageSize;
        }

        public DataTable PageData
        {
            get
            {
                return this.pageData;
            }
            set
            {
                this.pageData = value;
            }
        }

        public int FirstRecordIndex
        {
            get
            {
                return this.firstRecordIndex;
            }
            set
            {
                this.firstRecordIndex = value;
            }
        }

        public int PageSize
        {
            get
            {
                return this.pageSize;
            }
            set
            {
                this.pageSize = value;
            }
        }

        public int LastRecordIndex
        {
            get
            {
                // Inclusive end of the page, taken from the page size and not from the table: a
                // first record of 200 with size 100 gives 299, whatever number of rows the table
                // holds.
                return (this.firstRecordIndex + (this.pageSize - 1));
            }
            set
            {
                // Values before the first record are ignored; otherwise the size is recomputed, so
                // setting 349 when the first record is 300 gives a size of 50.
                if (value >= this.firstRecordIndex)
                {
                    this.pageSize = (value - this.firstRecordIndex) + 1;
                }
            }
        }

        public DataRow GetRow(int rowIndex)
        {
            DataRow result = null;

            if (this.pageData != null)
            {
                // Converts to a table-local index, so row 250 on a page starting at 200 is table
                // row 50.
                int pageRowIndex = rowIndex - this.firstRecordIndex;

                if (pageRowIndex >= 0 && pageRowIndex < this.pageData.Rows.Count)
                {
                    result = this.pageData.Rows[pageRowIndex];
                }
            }

            return result;
        }

        public object GetValue(int rowIndex, string columnName)
        {
            object result = DBNull.Value;

            if (this.pageData != null && this.pageData.Columns.Contains(columnName))
            {
                DataRow curRow = GetRow(rowIndex);

                if (curRow != null)
                {
                    result = curRow[columnName];
                }
            }

            return result;
        }
    }
}
