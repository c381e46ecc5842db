/*
 * Reads a server-side record set page by page and exposes one current record at a time. The
 * constructor asks the server for the record set's object type, turns the requested field IDs into
 * a semicolon-terminated item list plus a map from field ID to result column name, and loads the
 * first 500-row page. GetNext moves the cursor and loads the next page when the cursor crosses a
 * page boundary. The indexer and properties read the current row from the loaded page and return
 * an empty string when the column or row isn't there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Torlaro;
using MesaUtilities;

namespace Mesa
{
    internal class RecordReader : IRecordReader
    {
        private TorlaroServerData _serverData;
        private LoggedInUser _loggedInUser;
        private string[] _fieldIDs;
        /// <summary>
        /// Absolute row index of the current record across the whole record set; it starts at 0, so
        /// the first record is current before any GetNext call.
        /// </summary>
        private int _currentPos;
        private DataSet _dataSet;
        private int _pageSize;
        private int _startRow;
        private string _itemList;
        private System.Guid _resultsID = System.Guid.Empty;
        /// <summary>
        /// Passed by ref to GetRecordSet so the server call can set the total row count, which
        /// bounds GetNext.
        /// </summary>
        private int _count = 10;
        private Dictionary<string, string> _columnNameMap = new Dictionary<string, string>();
        private int _recordSetObjectType = 1;

        public RecordReader(LoggedInUser loggedInUser, TorlaroServerData serverData, System.Guid resultsID, string[] fieldIDs)
        {
            _loggedInUser = loggedInUser;
            _serverData = serverData;
            _resultsID = resultsID;
            _fieldIDs = fieldIDs;
            _pageSize = 500;
            _startRow = 0;
            // The object type is needed before CreateItemList, because the default field ID is
            // built from it.
            _recordSetObjectType = serverData.GetRecordSetObjectType(_loggedInUser, _resultsID);
            if (_recordSetObjectType <= 0)
            {
                throw new ArgumentException("Invalid record set provided");
            }
            CreateItemList();
            GetRecordsPage();
        }
        public System.Guid ObjectId
        {
            get
            {
                return MesaUtilsBase.ParseGuid(GetColumnValue("objectid"));
            }
        }

        public int Type
        {
            get
            {
                return _recordSetObjectType;
            }
        }

        public string Name
        {
            get
            {
                return MesaUtilsBase.ParseString(GetColumnValue("name"));
            }
        }

        private void CreateItemList()
        {
            _columnNameMap.Clear();
            StringBuilder sblItemList = new StringBuilder();

            if (_fieldIDs.Length == 0)  // If no fields provided the default to just the object ID
            {
                // For object type 5 this gives the single field ID "5,-1,1026".
                string strField = string.Format("{0},-1,{1}", _recordSetObjectType, 1026);
                _fieldIDs = new string[] { strField };
            }

            string strColumnName = string.Empty;

            foreach (string strFieldID in _fieldIDs)
            {
                strColumnName = GetColumnName(strFieldID);
                // Dictionary.Add throws on a repeated field ID, so duplicates in the input fail
                // construction.
                _columnNameMap.Add(strFieldID, strColumnName);

                sblItemList.AppendFormat("{0};", strFieldID);
            }

            _itemList = sblItemList.ToString();
        }

        /// <summary>
        /// Maps "type,id,field" to "f_type_id_field", or to "f_type_field" when id is -1, then adds
        /// "_f_type_field" for each "field:type" part after the third. For example, "5,-1,3,7:9"
        /// becomes "f_5_3_f_9_7". IDs with fewer than three parts give an empty name.
        /// </summary>
        private string GetColumnName(string fieldID)
        {
            StringBuilder sblColumnName = new StringBuilder();

            string[] arrFieldParts = fieldID.Split(',');
            int objectType, objectID, fieldType;

            //handle the obj_type, obj_id, field_type part
            if (arrFieldParts.Length > 2)
            {

                objectType = MesaUtilsBase.ParseInteger(arrFieldParts[0], -1);
                objectID = MesaUtilsBase.ParseInteger(arrFieldParts[1], -1);
                fieldType = MesaUtilsBase.ParseInteger(arrFieldParts[2], -1);

                if (objectID != -1)  //object id is sent
                {
                    sblColumnName.AppendFormat("f_{0}_{1}_{2}", objectType, objectID, fieldType);
                }
                else  //no object id
                {
                    sblColumnName.AppendFormat("f_{0}_{1}", objectType, fieldType);
                }

            }

            //handle the part for related fields
            for (int i = 3; i < arrFieldParts.Length; i++)
            {
                string[] arrRelatedPart = arrFieldParts[i].Split(':');

                fieldType = MesaUtilsBase.ParseInteger(arrRelatedPart[0], -1);
                objectType = MesaUtilsBase.ParseInteger(arrRelatedPart[1], -1);

                if (arrRelatedPart.Length == 2)
                {
                    sblColumnName.AppendFormat("_f_{0}_{1}", objectType, fieldType);
                }
            }
            return sblColumnName.ToString();
        }

        private void GetRecordsPage()
        {
            string strError = _serverData.GetRecordSet(_loggedInUser,  ref _resultsID, _recordSetObjectType, _itemList, _startRow, _pageSize, ref _dataSet, ref _count);
            if (!string.IsNullOrEmpty(strError))
            {
                throw new Exception(strError);
            }
        }

        object GetColumnValue(string columnName)
        {
            if (_dataSet.Tables.Count > 0 && _dataSet.Tables[0].Columns.Contains(columnName))
            {
                // Converts the absolute position to a row in the loaded page, e.g. position 503
                // with start row 500 reads row 3.
                int intArrayPos = _currentPos - _startRow;
                if (intArrayPos >= 0 && intArrayPos < _dataSet.Tables[0].Rows.Count)
                {
                    return _dataSet.Tables[0].Rows[intArrayPos][columnName];
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public int Count { get { return _count; } }

        /// <summary>
        /// Keys are the raw field IDs given to the constructor; an unknown ID yields an empty
        /// string instead of throwing.
        /// </summary>
        public object this[string fieldID]
        {
            get
            {
                if (!_columnNameMap.ContainsKey(fieldID))
                {
                    return string.Empty;
                }

                string columnName = _columnNameMap[fieldID];
                return this.GetColumnValue(columnName);
            }

        }

        public bool GetNext()
        {
            if (_currentPos + 1 >= _count)
            {
                return false;
            }
            // Moving from position 499 with start row 0 reaches 500, so start row becomes 500 and
            // the next page is fetched before the cursor advances to its first row.
            if (_currentPos + 1 >= _startRow + _pageSize)
            {
                _startRow += _pageSize;
                GetRecordsPage();
            }
            _currentPos++;
            return true;
        }
    }
}
