using System;
using System.Collections.Generic;
using FindObject;
using System.Data;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Represents a dataview query object.
	/// </summary>
	public class QueryObject
	{
		#region Member variables
			private bool							_bPublic = false;
			private List<Condition>					_conditions;
			private ActiveObjects			    	_status;
			private string                     	    _classes;
			private MesaApiUi						_mesaApiUi;
			private Int32							_objecttype;
			private Int32							_pageSize;
			private Int32							_totalPages;
			private Int32							_nQueryID = -1;
			private string							_strDescription = String.Empty;
			private Guid							_searchId = Guid.Empty;
		#endregion

		#region Constructors

            public QueryObject(MesaApiUi mesaApiUi, Int32 objecttype, DataRow row)
                :this(mesaApiUi)
			{
				// A missing or unparsable id becomes -1, the same value used for a query that has
				// not been stored.
				_nQueryID = MesaUtilsBase.ParseInteger(row["id"], -1);
				_strDescription = MesaUtilsBase.ParseString(row["description"], false);
				_bPublic = MesaUtilsBase.ParseBoolean(row["public"], false);
				// An objecttype column in the row takes precedence over the objecttype argument;
				// the argument is only a fallback for tables without that column.
				if (row.Table.Columns.Contains("objecttype"))
					_objecttype = MesaUtilsBase.ParseInteger ( row["objecttype"], 0 );
				else
					_objecttype = objecttype;
			}


			public QueryObject(MesaApiUi mesaApiUi, Int32 objectType)
                :this(mesaApiUi)
			{
				_nQueryID = -1;
				_strDescription = String.Empty;
				_bPublic = false;
				_objecttype = objectType;
			}
			
            /// <summary>
            /// Shared setup for both public constructors: an empty condition list, 250 rows per
            /// page and no results until Go runs.
            /// </summary>
            private QueryObject(MesaApiUi mesaApiUi)
			{
				_mesaApiUi   = mesaApiUi;
				_conditions  = new List<Condition>();
				_pageSize    = 250;
				_totalPages  = 0;
			}

		#endregion

		#region Public Properties
			/// <summary>
			/// ID of the stored query in the database.
			/// </summary>
			public Int32 StoredQueryID
			{
				get { return _nQueryID; }
				set { _nQueryID = value; }
			}

			/// <summary>
			/// Gets the id part of the key of the results associated with the last query executed through this object.
			/// </summary>
			public Guid ResultsID
			{
				get { return _searchId; }
				set { _searchId = value; }
			}

			/// <summary>
			/// Total number of pages in the results.
			/// </summary>
			public Int32 TotalPages
			{
				get { return _totalPages; }
			}

			/// <summary>
			/// Object type id of this query object.
			/// </summary>
			public Int32 ObjectType
			{
				get { return _objecttype; }
			}

			/// <summary>
			/// Object status of this query object.
			/// </summary>
			public ActiveObjects Status
			{
				get { return _status; }
			}

			/// <summary>
			/// Classes associated with this query object.
			/// </summary>
			public string Classes
			{
				get { return _classes; }
			}
		#endregion

		#region Overrides

			public override string ToString()
			{
				return _strDescription;
			}
		#endregion

		#region Private Methods

			/// <summary>
			/// Loads the query conditions ffrom the database.
			/// </summary>
			/// <param name="findobject">The object whcih will use this query.  This is
			/// used to constrain the properties loaded for this query.</param>
			/// <returns>The number of conditions in this query.</returns>
			public Int32 Load(FindObject.FindObject findobject)
			{
				// Replaces the condition list, status and classes with what is read for _nQueryID,
				// so conditions added earlier are dropped.
				_mesaApiUi.DataViewQueryRead(_nQueryID, findobject, out _conditions, out _status, out _classes);
				return _conditions.Count;
			}

		#endregion
		
		#region Public Methods

			/// <summary>
			/// Gets the conditions associated with this query.
			/// </summary>
			public List<Condition> Conditions
			{
				get { return _conditions; }
			}

			/// <summary>
			/// Query ID.
			/// </summary>
			public Int32 ID
			{
				get { return _nQueryID; }
			}

			/// <summary>
			/// Description of this query.
			/// </summary>
			public string Description
			{
				get { return _strDescription; }
				set { _strDescription = value; }
			}

			/// <summary>
			/// Indicates that this query is public (and can be used by other people.)
			/// </summary>
			public bool Public
			{
				get { return _bPublic; }
			}
			
			public Int32 Go()
			{
				string querystring = FindObjectWorker.BuildArgumentList(_objecttype, _conditions);
				string filterstring = FindObjectWorker.BuildFilterList(_status, _classes);

				// Find supplies a new results id and page count, replacing any earlier ones
				// without clearing the earlier cache.
				_mesaApiUi.Find(querystring, filterstring, _pageSize, ref _searchId, ref _totalPages);
				return _totalPages;
			}

			public Int32 Go(ref NameGuidType_List results)
			{
				Go();
				if (results == null)
					results = new NameGuidType_List();
				
				// -1 is the only page number below 1 that GetPage accepts.
				GetPage(-1, ref results);
				return results.Count;
			}

			public Guid Run()
			{
				FindObject.FindObject findObject = new FindObject.FindObject(_objecttype, _mesaApiUi);
				Load(findObject);
				Go();
				return _searchId;				
			}

			/// <summary>
			/// Appends rows to results rather than replacing them, and returns the list's total
			/// count, which includes entries it held before the call.
			/// </summary>
			public Int32 GetPage(Int32 nPageNbr, ref NameGuidType_List results)
			{
				// Valid page numbers are 1 to _totalPages, or -1; anything else returns 0 without
				// calling the service.
				if (((nPageNbr <= 0 ) && (nPageNbr != -1)) || (nPageNbr > _totalPages))
					return 0;

				// Nothing to fetch until Go has produced a results id and at least one page.
				if (_totalPages == 0 || _searchId == Guid.Empty)
					return 0;

				DataSet dataset = new DataSet();
				_mesaApiUi.FindGetPage(_searchId, _pageSize, nPageNbr, ref dataset);

				if (dataset.Tables.Count < 1)
					return 0;

				// Every row is tagged with this query's object type, not a type read from the row.
				foreach (DataRow dr in dataset.Tables[0].Rows)
					results.Add( new NameGuidType( MesaUtilsBase.ParseString(dr["name"]), MesaUtilsBase.ParseGuid(dr["objectid"]), _objecttype ) );

				return results.Count;
			}

			/// <summary>
			/// Reset this query.
			/// </summary>
			public void Reset()
			{
				// Conditions are always cleared, even when no results were ever fetched.
				_conditions.Clear();
				if (_searchId != Guid.Empty)
				{
					// This releases the cache used to store the results of this query; note that, if
					// we use a stored query object, this query will continue to work, but will just
					// take longer b/c the cache has to be rebuilt.
					_mesaApiUi.FindClearResults(_searchId);
					// Both values are reset so that GetPage returns 0 until Go runs again.
					_searchId = Guid.Empty;
					_totalPages = 0;
				}
			}
		#endregion
	}
}
