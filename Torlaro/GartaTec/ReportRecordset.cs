using C1.C1Report;
using System;
using System.Collections;
using System.Data;

namespace GartaTec
{
    public class ReportRecordset : IC1ReportRecordset
    {
        private VirtualRecordset _virtualRecordset;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="virtualRecordset"></param>
        public ReportRecordset(VirtualRecordset virtualRecordset)
        {
            this._virtualRecordset = virtualRecordset;
        }



        /// <summary>
        /// Resets the virtual recordset to the first record
        /// </summary>
        public void Initialize()
        {
            _virtualRecordset.Initialize();
        }

        /// <summary>
        /// Returns the number of records in the virtual recordset
        /// </summary>
        public int Count
        {
            get
            {
                return _virtualRecordset.Count;
            }
        }

        public void Close()
        {
            _virtualRecordset.Close();
        }

        public VirtualRecordset VirtualRecordset
        {
            get
            {
                return _virtualRecordset;
            }
        }


        /// <summary>
        /// Returns true if the current record is the first record in the recordset 
        /// </summary>
        /// <returns></returns>
        public bool BOF()
        {
            return _virtualRecordset.Position == 0;
        }

        /// <summary>
        /// Returns true if the current record is after the last record in the recordset
        /// </summary>
        /// <returns></returns>
        public bool EOF()
        {
            // Position equal to Count is the past-the-end state; with an empty recordset the
            // cursor starts at EOF.
            return _virtualRecordset.Position >= Count;
        }

        /// <summary>
        /// Returns the current record number
        /// </summary>
        /// <returns></returns>
        public int GetBookmark()
        {
            return _virtualRecordset.Position;
        }

        /// <summary>
        /// Returns all the field names in the recordset
        /// </summary>
        /// <returns></returns>
        public string[] GetFieldNames()
        {
            // Column 0 is always "objectid", so the names, types and indexed values stay aligned:
            // requested field i sits at column i + 1.
            ArrayList list = new ArrayList();

            //Add NLID
            list.Add("objectid");

            // A field read by name is listed under its Name, and any other under its ColumnName,
            // matching the key that GetFieldValue(int) uses to read the row.
            foreach (ReportField reportField in _virtualRecordset.RequestedFields)
            {
                //We don't want alias's in here!
                if (reportField.GetFieldByName)
                {
                    list.Add(reportField.Name);
                }
                else
                {
                    list.Add(reportField.ColumnName);
                }
            }
            return (string[])list.ToArray(typeof(string));
        }


        /// <summary>
        /// Must list types in the same order and count as GetFieldNames, with string for the
        /// leading objectid column.
        /// </summary>
        public Type[] GetFieldTypes()
        {
            ArrayList list = new ArrayList();
            //Add NLID
            list.Add(typeof(string));

            foreach (ReportField reportField in _virtualRecordset.RequestedFields)
            {
                list.Add(reportField.Type);
            }
            return (Type[])list.ToArray(typeof(Type));
        }

        /// <summary>
        /// Returns the value of the field
        /// </summary>
        /// <param name="fieldName">Name of the field</param>
        /// <returns>Value of the field</returns>
        public object GetFieldValue(string fieldName)
        {
            DataRow drRow;
            _virtualRecordset.RetrieveElement(_virtualRecordset.Position, out drRow);

            //There aren't enought data rows to fulfill request
            if (drRow == null)
                return VirtualRecordset.NotValidValue;

            return drRow[fieldName];
        }

        /// <summary>
        /// Returns the value of the field in a particular row number
        /// </summary>
        /// <param name="rownbr">Row number</param>
        /// <param name="fieldName"></param>
        /// <returns>Value of the field</returns>
        public object GetFieldValue(int rownbr, string fieldName)
        {
            // The row number is 1-based and Position is 0-based, so row 1 reads position 0. This
            // call also moves the cursor.
            _virtualRecordset.Position = rownbr - 1;
            return GetFieldValue(fieldName);
        }

        /// <summary>
        /// Returns the value of the field at the field index
        /// </summary>
        /// <param name="fieldIndex">Field Index</param>
        /// <returns>Value of the field</returns>
        public object GetFieldValue(int fieldIndex)
        {
            object obj;

            string columnName = string.Empty;

            //NLID
            if (fieldIndex == 0)
            {
                columnName = "objectid";
            }
            else
            {
                // Can use field name in the dataset AND call back to client for calculated fields
                ReportField field = _virtualRecordset.RequestedFields[fieldIndex - 1];
                columnName = field.GetFieldByName ? field.Name : field.ColumnName;

                //Can we get the field client side?
                obj = field.FireGetFieldValue();
                if (obj != null)
                {
                    return obj;
                }
            }
            //We've got to retrieve it from the db
            DataRow drRow;
            _virtualRecordset.RetrieveElement(_virtualRecordset.Position, out drRow);

            //There aren't enought data rows to fulfill request
            if (drRow == null)
                return VirtualRecordset.NotValidValue;

            // DBNull becomes an empty string here, while GetFieldValue(string) hands DBNull back
            // unchanged.
            return drRow[columnName] == DBNull.Value ? string.Empty : drRow[columnName];
        }

        /// <summary>
        /// Move to the first record
        /// </summary>
        public void MoveFirst()
        {
            _virtualRecordset.Position = 0;
        }

        /// <summary>
        /// Move to the last record
        /// </summary>
        public void MoveLast()
        {
            // With zero records this sets Position to -1.
            _virtualRecordset.Position = _virtualRecordset.Count - 1;
        }


        /// <summary>
        /// Move to the next record
        /// </summary>
        public void MoveNext()
        {
            // Allows one step past the last row so EOF can become true, and stops there.
            if (_virtualRecordset.Position < Count)
            {
                _virtualRecordset.Position++;
            }
        }

        /// <summary>
        /// Move to the previous record
        /// </summary>
        public void MovePrevious()
        {
            if (_virtualRecordset.Position > 0)
            {
                _virtualRecordset.Position--;
            }
        }

        /// <summary>
        /// Set the record number to move to
        /// </summary>
        /// <param name="bkmk">Row in the virtual recordset</param>
        public void SetBookmark(int bkmk)
        {
            // The bookmark is stored without a range check.
            _virtualRecordset.Position = bkmk;
        }

        /// <summary>
        /// Not yet implemented
        /// </summary>
        /// <param name="filter"></param>
        public void ApplyFilter(string filter)
        {
        }

        /// <summary>
        /// Not yet implemented
        /// </summary>
        /// <param name="sort"></param>
        public void ApplySort(string sort)
        {
        }
    }
}
