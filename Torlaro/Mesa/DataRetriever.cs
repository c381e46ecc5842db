/*
 * Fetches one page of lookup results by running the API call on a background thread while the
 * calling thread waits and keeps the lookup's busy indicator raised. SupplyPageOfData stores the
 * page bounds in fields, which PerformPageRetrieval reads. The API call fills the shared data set,
 * the total count and the lookup ID through ref parameters. ClearLookup later releases that ID.
 */
using System;
using System.Threading;
using System.Data;

namespace Mesa
{
    public class DataRetriever : IDataPageRetriever
    {
        string _search;
        DataRow _lastDataRow;
        MesaApiUi _mesaApiUi;
        int _objectType;
        ObjectLookup _lookup;
		Guid _lookupID;
		Thread _threadPageRetrival;
		int _lowerPageBoundary;
		int _rowsPerPage;
		/// <summary>
		/// Stays -1 until a retrieval reports a count.
		/// </summary>
		int _totalRowCount = -1;
		DataSet _dsObjects;

		public int TotalRowCount { get { return _totalRowCount; } }
        public DataRow LastDataRow { get { return _lastDataRow; } }
        public int ObjectType { get { return _objectType; } }

        public DataRetriever( ObjectLookup lookup ,MesaApiUi mesaApiUi, int objecttype, string search )
        {
            _mesaApiUi = mesaApiUi;
            _search = search;
            _objectType = objecttype;
            _lookup = lookup;
            
        }
		public void ClearLookup()
		{
			// An empty Guid means no retrieval has assigned an ID yet, so there is nothing to
			// clear.
			if (_lookupID != Guid.Empty)
			{
				_mesaApiUi.LookupClear(_lookupID);
			}
		}

        
        public DataTable SupplyPageOfData(int lowerPageBoundary, int rowsPerPage )
        {
			// A new data set for each page means tables from an earlier page are never returned.
			_dsObjects = new DataSet();

			_lowerPageBoundary = lowerPageBoundary;
            _rowsPerPage = rowsPerPage;

			try {
				_threadPageRetrival = new Thread(PerformPageRetrieval);
				_threadPageRetrival.IsBackground = true;
				_threadPageRetrival.Start();

				while (_threadPageRetrival.IsAlive)
				{
					_lookup.ShowBusyIndicator = true;
				}
			}finally{
				//always turn the busy indicator off, however the retrieval ends
				_lookup.ShowBusyIndicator = false;
			}
            
			// Table 0 holds the page's rows. A second table, if present, only feeds LastDataRow.
			return _dsObjects.Tables[0];
        }

        private void PerformPageRetrieval( )
        {
            _mesaApiUi.LookupGetObjects(ref _lookupID, _objectType, _lowerPageBoundary, _rowsPerPage, _search, true, true, ref _dsObjects, ref _totalRowCount);

            // don't do this until the end of all processing
            if (_dsObjects.Tables.Count > 1 && _dsObjects.Tables[1].Rows.Count > 0)
            {
                _lastDataRow = _dsObjects.Tables[1].Rows[0];
            }
        }
   
    }
}
