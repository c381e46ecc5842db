using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// A recordset of one object type that is read from the server page by page (through
	/// IRetrieverDataAccess.ReportingGetRecordset) as its rows are asked for. The server keeps the
	/// result set under ResultsetID; the rows of the pages read are kept in a DataPageCache.
	/// </summary>
	public class VirtualRecordset : IEnumerable
	{
		/// <summary>The value of a field read past the rows of the recordset.</summary>
		public static readonly object NotValidValue = DBNull.Value;

		private const string CustomPrefix = "Custom_";

		private readonly IRetrieverDataAccess _dataAccess;
		private readonly int _objectType;
		private readonly List<ReportField> _fields;
		private readonly int _queryID;
		private readonly List<FindObject.Field> _findFields;
		private readonly Guid _objectID;
		private Guid _resultsetID;
		/// <summary>The result set was made by this recordset (not given to it), so Close may clear it.</summary>
		private bool _ownsResultset;
		private readonly Guid _relatedTo;
		private readonly string _parentChain;
		private readonly string _fromLinked;
		private readonly Guid _filterID;
		private readonly Guid _filterID2;
		private readonly DateTime _startDate;
		private readonly DateTime _endDate;
		private readonly ActiveObjects _status;
		private string _sortBy;
		private string _sortOrder;
		private readonly List<string> _virtualFields = new List<string>();
		private Type _dataPageCacheType = typeof(DataPageCache);
		private DataPageCache _cache;
		private int _count;
		private int _position;

		public VirtualRecordset(IRetrieverDataAccess dataAccess, int objectType, List<ReportField> fields, int queryID,
			List<FindObject.Field> findFields, Guid objectID, Guid resultsetID, Guid relatedTo, string parentChain,
			string fromLinked, Guid filterID, Guid filterID2, DateTime? startDate, DateTime? endDate,
			ActiveObjects status, string sortBy, string sortOrder)
		{
			_dataAccess = dataAccess;
			_objectType = objectType;
			_fields = fields ?? new List<ReportField>();
			_queryID = queryID;
			_findFields = findFields;
			_objectID = objectID;
			_resultsetID = resultsetID;
			_relatedTo = relatedTo;
			_parentChain = parentChain ?? string.Empty;
			_fromLinked = fromLinked ?? string.Empty;
			_filterID = filterID;
			_filterID2 = filterID2;
			// an unset bound does not narrow the records
			_startDate = startDate.HasValue && startDate.Value != default(DateTime) ? startDate.Value : new DateTime(1753, 1, 1);
			_endDate = endDate.HasValue && endDate.Value != default(DateTime) ? endDate.Value : new DateTime(9999, 12, 31);
			_status = status;
			_sortBy = sortBy ?? string.Empty;
			_sortOrder = sortOrder ?? string.Empty;
		}

		#region properties
		/// <summary>The page cache class (a DataPageCache) created by Initialize.</summary>
		public Type DataPageCacheType
		{
			get { return _dataPageCacheType; }
			set { _dataPageCacheType = value ?? typeof(DataPageCache); }
		}

		public int ObjectType { get { return _objectType; } }
		public int QueryID { get { return _queryID; } }
		public List<FindObject.Field> FindFields { get { return _findFields; } }

		/// <summary>The server's result set of this recordset, Guid.Empty before the first page.</summary>
		public Guid ResultsetID { get { return _resultsetID; } }

		/// <summary>The fields read for each row.</summary>
		public List<ReportField> RequestedFields { get { return _fields; } }

		/// <summary>Fields that are not in the data dictionary and are filled on the client.</summary>
		public List<string> VirtualFields { get { return _virtualFields; } }

		public int Count { get { return _count; } }

		/// <summary>The current row of a forward reader (reports).</summary>
		public int Position
		{
			get { return _position; }
			set { _position = value; }
		}

		public string SortBy { get { return _sortBy; } }
		public string SortOrder { get { return _sortOrder; } }

		/// <summary>The row at index, read from the server with its page when not read yet; null past the end.</summary>
		public object this[int index]
		{
			get
			{
				DataRow row;
				RetrieveElement(index, out row);
				return row;
			}
		}
		#endregion

		/// <summary>
		/// The item list the server reads: "objecttype,parentitem,itemtype[,chain];" for each
		/// schema field; fields read by name are virtual and not sent.
		/// </summary>
		public string ItemList
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (ReportField reportField in _fields)
				{
					if (reportField.GetFieldByName || reportField.ObjectType <= 0)
						continue;
					sb.AppendFormat("{0},{1},{2}", reportField.ObjectType, reportField.ParentItem, reportField.ItemType);
					if (!string.IsNullOrEmpty(reportField.Chain))
						sb.AppendFormat(",{0}", reportField.Chain);
					sb.Append(";");
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Reads the first page (which also tells the row count) and places the reader on the
		/// first row. Throws when the server answers with an error.
		/// </summary>
		public virtual void Initialize()
		{
			_position = 0;
			_cache = (DataPageCache)Activator.CreateInstance(_dataPageCacheType);
			_count = 0;
			_cache.Clear();
			if (_resultsetID == Guid.Empty && _queryID != -1)
				RunStoredQuery();
			DataTable page = ReadPage(0);
			if (page != null)
				_cache.Add(0, page);
		}

		/// <summary>Sorts the server's result set anew and drops the rows read so far.</summary>
		public void Sort(string sortBy, string sortOrder)
		{
			_sortBy = sortBy ?? string.Empty;
			_sortOrder = sortOrder ?? string.Empty;
			if (_resultsetID != Guid.Empty)
			{
				string err = _dataAccess.ReportingSortResults(_resultsetID, _objectType, _sortBy, _sortOrder);
				if (!string.IsNullOrEmpty(err))
					throw new ApplicationException(err);
			}
			if (_cache != null)
				_cache.Clear();
		}

		/// <summary>Returns the row at index (reading its page if needed); row is null past the end.</summary>
		public bool RetrieveElement(int index, out DataRow row)
		{
			row = null;
			if (index < 0 || index >= _count)
				return false;
			if (_cache == null)
				Initialize();
			int pageSize = _cache.PageSize;
			int pageIndex = index / pageSize;
			DataTable page = _cache.Get(pageIndex);
			if (page == null)
			{
				page = ReadPage(pageIndex);
				if (page == null)
					return false;
				_cache.Add(pageIndex, page);
			}
			int rowIndex = index - pageIndex * pageSize;
			if (rowIndex >= page.Rows.Count)
				return false;
			row = page.Rows[rowIndex];
			return true;
		}

		/// <summary>Every row already read whose objectid is objectID.</summary>
		public List<DataRow> FindCachedRows(Guid objectID)
		{
			List<DataRow> rows = new List<DataRow>();
			if (_cache == null)
				return rows;
			foreach (DataTable page in _cache.Pages)
			{
				if (!page.Columns.Contains("objectid"))
					continue;
				foreach (DataRow row in page.Rows)
				{
					if (MesaUtilsBase.ParseGuid(row["objectid"]) == objectID)
						rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>Forgets the rows read so far; they are read again when asked for.</summary>
		public void ClearCache()
		{
			if (_cache != null)
				_cache.Clear();
		}

		/// <summary>
		/// Reads other fields from the same result set (the grid's columns changed); the rows read
		/// so far are dropped.
		/// </summary>
		public void SetRequestedFields(List<ReportField> fields)
		{
			_fields.Clear();
			if (fields != null)
				_fields.AddRange(fields);
			foreach (string name in _virtualFields)
				_fields.Add(new ReportField(name));
			ClearCache();
		}

		/// <summary>Adds fields that the server does not know; they are filled on the client.</summary>
		public void AddVirtualFields(List<string> fields)
		{
			if (fields == null)
				return;
			foreach (string name in fields)
			{
				if (string.IsNullOrEmpty(name) || _virtualFields.Contains(name))
					continue;
				_virtualFields.Add(name);
				_fields.Add(new ReportField(name));
			}
		}

		/// <summary>
		/// Frees the server's result set when this recordset made it and no other user (a report
		/// run on it) still holds it; a result set given to the recordset stays.
		/// </summary>
		public virtual void Close()
		{
			if (_cache != null)
				_cache.Clear();
			if (_ownsResultset && _resultsetID != Guid.Empty && RecordsetReferenceTracker.Tracker.Decrement(_resultsetID) <= 0)
				_dataAccess.FindClearResults(_resultsetID);
			_ownsResultset = false;
			_count = 0;
		}

		/// <summary>
		/// Runs the stored query QueryID (its conditions read from the server) and reads the
		/// records of its search; the search becomes the result set of this recordset.
		/// </summary>
		private void RunStoredQuery()
		{
			List<FindObject.Condition> conditions;
			ActiveObjects status;
			string classes;
			string err = _dataAccess.DataViewQueryRead(_queryID, _findFields, out conditions, out status, out classes);
			if (string.IsNullOrEmpty(err))
			{
				string args = FindObject.FindObjectWorker.BuildArgumentList(_objectType, conditions);
				string filter = FindObject.FindObjectWorker.BuildFilterList(status, classes);
				Guid searchID = Guid.Empty;
				int totalPages = 0;
				err = _dataAccess.Find(args, filter, _cache.PageSize, ref searchID, ref totalPages);
				if (string.IsNullOrEmpty(err) && searchID != Guid.Empty)
				{
					_resultsetID = searchID;
					_ownsResultset = true;
					RecordsetReferenceTracker.Tracker.Increment(_resultsetID);
				}
			}
			if (!string.IsNullOrEmpty(err))
				throw new ApplicationException(err);
		}

		private DataTable ReadPage(int pageIndex)
		{
			int pageSize = _cache.PageSize;
			DataSet ds = new DataSet();
			int rowCount = 0;
			Guid resultsetID = _resultsetID;
			string err = _dataAccess.ReportingGetRecordset(ref resultsetID, _objectID, _objectType, ItemList, pageIndex * pageSize + 1, pageSize,
				ref ds, ref rowCount, _relatedTo, _parentChain, _fromLinked, _filterID, _filterID2, _startDate, _endDate, _status, _sortBy, _sortOrder);
			if (!string.IsNullOrEmpty(err))
				throw new ApplicationException(err);
			if (resultsetID != _resultsetID && resultsetID != Guid.Empty)
			{
				if (_ownsResultset)
					RecordsetReferenceTracker.Tracker.Decrement(_resultsetID);
				_resultsetID = resultsetID;
				_ownsResultset = true;
				RecordsetReferenceTracker.Tracker.Increment(_resultsetID);
			}
			_count = rowCount;
			if (ds == null || ds.Tables.Count == 0)
				return null;
			DataTable table = ds.Tables[0];
			// a server that does not count gives at least the rows it sent
			_count = Math.Max(_count, pageIndex * pageSize + table.Rows.Count);
			foreach (string name in _virtualFields)
			{
				if (!table.Columns.Contains(name))
					table.Columns.Add(name, typeof(string));
			}
			return table;
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < _count; i++)
			{
				DataRow row;
				if (!RetrieveElement(i, out row))
					yield break;
				yield return row;
			}
		}

		#region custom (virtual) fields
		/// <summary>
		/// The virtual columns of the address fields among fields: one per address part, named
		/// "Custom_{objecttype}_{item}_{searchobjecttype}_{searchitem}_{part}" (the designer reads the
		/// search part as the searched type's item).
		/// </summary>
		public static List<string> GetVirtualFields(List<FindObject.Field> fields)
		{
			List<string> list = new List<string>();
			if (fields == null)
				return list;
			foreach (FindObject.Field field in fields)
			{
				if (field.CtrlType != (int)ItemCtrlType.Address)
					continue;
				int searchItem = field.TopObjectType != field.ObjectType ? field.TopLevelParentItem : -1;
				int searchObjectType = field.TopObjectType != field.ObjectType ? field.TopObjectType : -1;
				foreach (string part in new string[] { "Street", "City", "State", "Zip", "Country", "Address_Block" })
				{
					string name = string.Format("{0}{1}_{2}_{3}_{4}_{5}", CustomPrefix, field.ObjectType, field.ItemType, searchObjectType, searchItem, part);
					if (!list.Contains(name))
						list.Add(name);
				}
			}
			return list;
		}

		/// <summary>
		/// Splits a column name made by GetVirtualFields; objectType is -1 when text is not one.
		/// </summary>
		public static void ParseCustomAddressColumnName(string text, out string columnName, out int objectType, out int primaryTable, out int searchTable, out int searchObjectType)
		{
			columnName = text ?? string.Empty;
			objectType = primaryTable = searchTable = searchObjectType = -1;
			if (string.IsNullOrEmpty(text) || !text.StartsWith(CustomPrefix, StringComparison.Ordinal))
				return;
			string[] parts = text.Substring(CustomPrefix.Length).Split(new char[] { '_' }, 5);
			int ot, pt, st, sot;
			if (parts.Length < 5 || !int.TryParse(parts[0], out ot) || !int.TryParse(parts[1], out pt)
				|| !int.TryParse(parts[2], out st) || !int.TryParse(parts[3], out sot))
				return;
			objectType = ot;
			primaryTable = pt;
			searchTable = st;
			searchObjectType = sot;
			columnName = CustomPrefix + parts[4];
		}
		#endregion
	}

	/// <summary>
	/// The pages of rows a VirtualRecordset has read, by page number. When more than MaxPages are
	/// held the page read longest ago is dropped.
	/// </summary>
	public class DataPageCache
	{
		private readonly Dictionary<int, DataTable> _pages = new Dictionary<int, DataTable>();
		private readonly List<int> _order = new List<int>();

		public virtual int PageSize { get { return 100; } }
		public virtual int MaxPages { get { return 20; } }

		public IEnumerable<DataTable> Pages { get { return _pages.Values; } }

		public DataTable Get(int pageIndex)
		{
			DataTable page;
			return _pages.TryGetValue(pageIndex, out page) ? page : null;
		}

		public void Add(int pageIndex, DataTable page)
		{
			if (!_pages.ContainsKey(pageIndex))
				_order.Add(pageIndex);
			_pages[pageIndex] = page;
			while (_order.Count > MaxPages)
			{
				_pages.Remove(_order[0]);
				_order.RemoveAt(0);
			}
		}

		public void Clear()
		{
			_pages.Clear();
			_order.Clear();
		}
	}

	/// <summary>Page cache of reports: large pages read once from start to end.</summary>
	public class ReportDataPageCache : DataPageCache
	{
		public override int PageSize { get { return 500; } }
		public override int MaxPages { get { return 4; } }
	}
}
