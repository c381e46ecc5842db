using System;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;
using Mesa;
using MesaUtilities;
using GartaTec;
using MesaApi;
using Domain;

namespace MesaUI
{
    /// <summary>
    /// Contains all the logic used to export a recordset.
    /// </summary>
    internal partial class Export
    {
        #region Private Member Variables

        private const int ActivityObjectType = 2;

        private int _totalItems;
        private int _objectType;
        private VirtualRecordset _recordset;
        private List<TabularViewColumnDetail> _columnsToExport = new List<TabularViewColumnDetail>();
        private Dictionary<string, TabularViewColumnDetail> _columnDetail = new Dictionary<string, TabularViewColumnDetail>();
        private Dictionary<string, ReportField> _fieldMap = new Dictionary<string, ReportField>();  // key=field type name + field name
        private string _exportFileName;
        private bool _exportCanceled;
        private int _exportCounter;
        private static Encoding _csvEncoding = Encoding.GetEncoding(1252);
        private BackgroundWorker _threadBackgnd;
        private int _storedQueryID;
        private Guid _resultsetID;
        private string _sortBy;
        private string _sortOrder;
        private ActivityFilter _activityFilter;
        private TabularVirtualTree _tabularVirtualTree;
        private bool _exportObjectID;
        private MesaApiUi _mesaApiUi;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor. Takes the object type and recordset for which we are exporting as a parameter.
        /// </summary>
        public Export(MesaApiUi mesaApiUi, int objectType, VirtualRecordset recordset, Dictionary<string, TabularViewColumnDetail> columnDetail, List<ReportField> fields)
        {
            _objectType = objectType;
            _recordset = recordset;
            _mesaApiUi = mesaApiUi;
            _columnDetail = columnDetail;

            // build the field list
            for (int fieldIndex = 0; fieldIndex < fields.Count; fieldIndex++)
            {
                string key = fields[fieldIndex].Key;
                if (!_fieldMap.ContainsKey(key))
                {
                    _fieldMap.Add(key, fields[fieldIndex]);
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Virtual tree now has access to all items that are loaded
        /// </summary>
        public TabularVirtualTree TabularVirtualTree
        {
            get { return _tabularVirtualTree; }
            set { _tabularVirtualTree = value; }
        }

        /// <summary>
        /// Returns the total number of items we will be exporting.
        /// </summary>
        public int TotalItems { get { return _totalItems; } }

        /// <summary>
        /// Get / Set the StoredQueryID that will be executed when the export is performed
        /// </summary>
        public int StoredQueryID
        {
            get
            {
                return _storedQueryID;

            }
            set
            {
                _storedQueryID = value;
            }
        }

        /// <summary>
        /// Get / Set the Sorted By (column) that will be set when the export is performed
        /// </summary>
        public string SortedBy
        {
            get
            {
                return _sortBy;

            }
            set
            {
                _sortBy = value;
            }
        }

        /// <summary>
        /// Get / Set the Sorted Order(asc or desc) that will be set when the export is performed
        /// </summary>
        public string SortOrder
        {
            get
            {
                return _sortOrder;

            }
            set
            {
                _sortOrder = value;
            }
        }

        /// <summary>
        /// Get / Set the ActivityFilter which can be active at the time the export is performed
        /// </summary>
        public ActivityFilter ActivityFilter
        {
            get
            {
                return _activityFilter;
            }
            set
            {
                _activityFilter = value;
            }
        }

        /// <summary>
        /// Get / Set the Export ObjectID flag.  Not all object types have an active flag.  So we store in our export object and use when creating the recordset in export mode.
        /// </summary>
        public bool ExportObjectID
        {
            get
            {
                return _exportObjectID;
            }
            set
            {
                _exportObjectID = value;
            }
        }

        /// <summary>
        /// Run the selected stored query and return its resultsetID.
        /// Returns an empty ID when no stored query has been selected.
        /// </summary>
        /// <returns></returns>
        private Guid RunStoredQuery(MesaApiUi mesaApiUi)
        {
            // A stored query ID of -1 means none was chosen; an empty Guid then stands for "no
            // resultset" in the recordset constructor.
            if (_storedQueryID == -1)
            {
                return Guid.Empty;
            }
            QueryObject query = new QueryObject(mesaApiUi, _objectType);
            query.StoredQueryID = _storedQueryID;
            return query.Run();
        }

        /// <summary>
        /// Run activity filter options.  Process a resultsetID
        /// </summary>
        /// <param name="mesaApiUi"></param>
        /// <returns></returns>
        private Guid RunFilterOptions(MesaApiUi mesaApiUi)
        {
            Guid resultID = Guid.Empty;

            // Filter options only apply to activities; for any other object type, or with no
            // filter set, the empty Guid is returned and no filtering happens.
            if (_objectType == ActivityObjectType && _activityFilter != null)
            {
                ((Mesa.MesaApi)mesaApiUi).ReportingRunActivitiesCriteriaEx(_activityFilter.FindInactive,
                                                            _activityFilter.FindCompleted,
                                                            _activityFilter.UserIDs,
                                                            _activityFilter.SubtypeFilter,
                                                            _activityFilter.PriorityFilter,
                                                            _activityFilter.StartDateTime,
                                                            _activityFilter.EndDateTime,
                                                            out resultID);

            }
            return resultID;
        }

        /// <summary>
        /// Create the virtual recordset we are exporting
        /// </summary>
        /// <returns></returns>
        public bool CreateRecordset(MesaApiUi mesaApiUi)
        {
            if (mesaApiUi == null)
            {
                return false;
            }

            DateTime? fromDate = null;
            DateTime? toDate = null;
            // All-time range, so the date bounds passed to the recordset do not narrow the export;
            // the week start day has no effect on this range.
            MesaUtilsBase.GetDateRange(DateRange.AllTime, DayOfWeek.Sunday, out fromDate, out toDate);

            // Use the virtual resultset that is mapped to the particular object type view we are exporting
            Type recordsetType = TabularVirtualTree.GetRecordsetType(_objectType);
            if (recordsetType == null)
            {
                return false;
            }
            List<ReportField> fields = new List<ReportField>();
            // Only columns whose key matches a field passed to the constructor are exported;
            // columns without a matching field are skipped.
            foreach(KeyValuePair<string, TabularViewColumnDetail> col in _columnDetail)
            {
                string key = col.Value.Key;
                if (_fieldMap.ContainsKey(key))
                    fields.Add(_fieldMap[key]);
            }

            // run the selected stored query first and use its resultset
            _resultsetID = Guid.Empty;
            if (_storedQueryID != -1)
            {
                // Runs the query each time the recordset is created, so a repeated export picks up
                // current results.
                _resultsetID = RunStoredQuery(mesaApiUi);
            }

            FindObject.FindObject findObj = new FindObject.FindObject(_objectType, (Mesa.MesaApi)mesaApiUi);
            Guid filterOptionsResultID = Guid.Empty;
            filterOptionsResultID = RunFilterOptions(mesaApiUi);
            // The stored query's resultset takes precedence: the filter result is promoted to the
            // main resultset only when no stored query produced one, and it is then cleared so the
            // same resultset is not applied twice as both main and filter-options IDs.
            if (_objectType == ActivityObjectType && _resultsetID == Guid.Empty && filterOptionsResultID != Guid.Empty)
            {
                _resultsetID = filterOptionsResultID;
                filterOptionsResultID = Guid.Empty;
            }
            try
            {
                // The recordset type is resolved per object type, so construction goes through
                // reflection; the argument order must match that type's constructor exactly, and a
                // mismatch surfaces as an exception caught below rather than a compile error.
                _recordset = (VirtualRecordset)Activator.CreateInstance(recordsetType,
                            new ClientRetrieverDataAccess(mesaApiUi),
                            _objectType, //objectType
                            fields, // fieldList
                            -1, // view_col_pref_id
                            findObj.Fields,                     // findViewDetailsList
                            Guid.Empty, // matchingCriteriaID
                            _resultsetID,
                            Guid.Empty,  // resultSetKeyLocatorID
                            string.Empty, // noteSearchValue
                            string.Empty, // keywordSearchValue
                            filterOptionsResultID, // filter options if relevant
                            Guid.Empty, // filterOnlyResultID
                            fromDate, // fromDate
                            toDate, // toDate
                            ActiveObjects.All,
                            _sortBy,
                            _sortOrder);

                // The page cache type must be set before Initialize, since initialization is the
                // step that loads data through the cache.
                _recordset.DataPageCacheType = typeof(TabularDataPageCache);
                _recordset.Initialize();
            }
            catch (Exception ex)
            {
                // Any failure while building or initializing the recordset is reported and turned
                // into a false return, so callers only need to check the result.
                string method = string.Format("{0} {1}", this.GetType().Name, "CreateRecordset");
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, method);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Fired when export is completed
        /// </summary>
        public event EventHandler ExportCompleted;

        /// <summary>
        /// Fired as item is processed.
        /// </summary>
        public event ProgressChangedEventHandler ExportProgressChanged;

        /// <summary>
        /// Fired when the background worker completes.  So we can either display an error message or that the export has completed.
        /// </summary>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string method = string.Format("{0} {1}", "TabularViewContextMenuBuilder", "OnRunWorkerCompleted");
            // Completion is raised before any message box, so listeners can reset progress UI
            // while the dialog is shown.
            FireExportCompleted();
            if (e.Error != null)
            {
                string msg = string.Empty;
                // Only IO failures get the friendlier message; every other error goes through the
                // generic handler with its own text.
                if (e.Error is IOException)
                {
                    msg = "Torlaro was unable to save the exported file.  Please make sure it is not currently open and that you have permission to write to the specified directory.";
                }
                if (string.IsNullOrEmpty(msg))
                {
                    MesaApi.AddinExceptionHandler.HandleException("Unable to export results", e.Error, false, true, Guid.Empty, method);
                }
                else
                {
                    MesaApi.AddinExceptionHandler.HandleException(e.Error, Guid.Empty, method);
                    MesaApi.AddinExceptionHandler.ShowErrMsg(msg);
                }
            }
            else
            {
                // A zero count is reported even when the export was canceled, since that check
                // comes first.
                if (_exportCounter == 0)
                {
                    MesaUtils.ShowInfoMsg("No items were exported. Only top level items can be exported.");
                }
                else if (!_exportCanceled &&
                            MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Export complete. Do you want to open the file: {0}?",
                                _exportFileName)) == DialogResult.Yes)
                {
                    MesaUtils.OpenExistingFile(_exportFileName);
                }
            }
        }

        /// <summary>
        /// Fired when a new item is processed
        /// </summary>
        private void OnExportProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The handler is copied to no local, so a subscriber removed on another thread between
            // the check and the call could race; progress is only forwarded, never raised by this
            // class itself.
            if (ExportProgressChanged != null)
            {
                ExportProgressChanged(sender, e);
            }
        }

        #endregion

        private void FireExportCompleted()
        {
            if (ExportCompleted != null)
                ExportCompleted(this, null);
        }
    }

    /// <summary>
    /// Provide an iterator interface over a virtual recordset.
    /// </summary>
    class VirtualRecordsetIterator : IExportIterator
    {
        private VirtualRecordset _recordset;
        private int _position;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="recordset"></param>
        public VirtualRecordsetIterator(VirtualRecordset recordset)
        {
            _recordset = recordset;
            _position = 0;
        }

        /// <summary>
        /// Return the total number of items to export.
        /// </summary>
        public int Count
        {
            get
            {
                return _recordset.Count;
            }
        }

        /// <summary>
        /// Return the first item in the recordset.
        /// </summary>
        /// <returns></returns>
        public DataRow GetFirst()
        {
            // Resets the position so the iterator can be walked again from the start.
            _position = 0;
            if (_position >= _recordset.Count)
            {
                return null;
            }
            // Rows that are not DataRow come back as null, which callers cannot tell apart from
            // the end of the recordset.
            return _recordset[_position] as DataRow;
        }

        /// <summary>
        /// Return the next item in the recordset.
        /// </summary>
        /// <returns></returns>
        public DataRow GetNext()
        {
            // Position keeps increasing past the end, so further calls keep returning null.
            _position++;
            if (_position >= _recordset.Count)
            {
                return null;
            }
            return _recordset[_position] as DataRow;
        }
    }

    /// <summary>
    /// Iterator for only the selected items in the tree view.
    /// </summary>
    class SelectedItemsIterator : IExportIterator
    {
        private TabularVirtualTree _virtualTree;
        private int _position;

        public SelectedItemsIterator(TabularVirtualTree virtualTree)
        {
            _virtualTree = virtualTree;
        }

        public int Count
        {
            get
            {
                return _virtualTree.SelectedItems.Count;
            }
        }

        public DataRow GetFirst()
        {
            // Shares the bounds check in GetNext, so an empty selection yields null from the first
            // call.
            _position = 0;
            return GetNext();
        }

        public DataRow GetNext()
        {
            DataRow nextItem = null;
            // The count is read on every call, so a selection change during the walk changes where
            // iteration stops.
            if (_position < _virtualTree.SelectedItems.Count)
            {
                // A selected item that is not a DataRow returns null and ends the walk early for
                // callers that stop at null.
                nextItem = _virtualTree.SelectedItems[_position] as DataRow;
                _position++;
            }
            return nextItem;
        }
    }
}
