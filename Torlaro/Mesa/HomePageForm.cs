/*
 * Shows a home page with an activity grid in the upper split panel and a chart container below it.
 * Column visibility, the date filter, the splitter position and the startup checkbox are saved as
 * key/value settings through the UI API or TorlaroUserRegistry, and restored from them. Loading
 * first restores the saved date filter and caption, prepares the grid, then fetches activities on
 * a BackgroundWorker; the completed handler fills the grid on the UI thread. Ribbon commands
 * arrive as underscore-joined keys and are routed through ProcessKey and ProcessColumnKey.
 * MainForm must be assigned before the form loads, because loading looks up ribbon tools through
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using Infragistics.Win;
using System.ComponentModel;


namespace Mesa
{
    /// <summary>
    /// Holds a start, an end and an all-day flag. Slots sort by start time only, and ToString
    /// renders the span in short date and time formats.
    /// </summary>
    internal class HomePageTimeSlot : IComparable
    {
        private DateTime _dateStart;
        private DateTime  _dateEnd;
        private bool _allDayEvent;

        public HomePageTimeSlot(DateTime dateStart, DateTime  dateEnd, bool allDayEvent)
        {
            _dateStart   = dateStart;
            _dateEnd = dateEnd;
            _allDayEvent = allDayEvent;
        }

        public DateTime DateStart
        {
            get { return _dateStart; }
        }

        public DateTime  DateEnd
        {
            get { return _dateEnd; }
        }

        public bool AllDayEvent
        {
            get { return _allDayEvent; }
        }


        #region IComparable Members

        /// <summary>
        /// Orders by start only, so two slots with the same start but different ends compare as
        /// equal. Any argument that is not a HomePageTimeSlot, null included, throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is HomePageTimeSlot)
            {
                HomePageTimeSlot ts = (HomePageTimeSlot)obj;
                return _dateStart.CompareTo(ts.DateStart);
            }
            throw new ArgumentException("object is not a HomePageTimeSlot");
        }

        public override string ToString()
        {
            if (AllDayEvent)
            {
                // Whole days between start and end, counting both ends. A start at midnight and an
                // end two days later at midnight give a span of 2 days, plus 1, so "(3 days)". A
                // same-day span gives 1 and takes the "All day" branch.
                int days = (_dateEnd - _dateStart).Days + 1;
                if (days > 1)
                {
                    return string.Format("{0:d} ({1} days)", _dateStart, days);
                }
                else
                {
                    return string.Format("{0:d} All day ", _dateStart);
                }
            }
            // Compares only the calendar date parts, so a timed span within one day shows the date
            // once with two times. A span that crosses midnight shows both dates.
            if (_dateStart.Day == _dateEnd.Day && _dateStart.Month == _dateEnd.Month && _dateStart.Year == _dateEnd.Year)
            {
                return string.Format("{0:d} from {1:t} to {2:t}", _dateStart, _dateStart, _dateEnd);
            }
            else
            {
                return string.Format("{0:d} {1:t} to {2:d} {3:t}", _dateStart, _dateStart, _dateEnd, _dateEnd);
            }
        }
        #endregion


    }

    /// <summary>
    /// Home page window. Its settings are read lazily from the "HomePage" section and written back
    /// whenever they change, and grid and chart commands are forwarded to the two child controls.
    /// </summary>
    public class HomePageForm : Form
    {
        /// <summary>
        /// UI Shortcut
        /// </summary>
        MesaApiUi _mesaApiUi;

        /// <summary>
        /// Host window, used for ribbon tool lookups, for the API behind DontAutoShow, and for the
        /// one-shot flag set on double-click. It is not set by the constructor, so callers assign
        /// it before the form is shown.
        /// </summary>
        public FenriNor MainForm;

        public bool ContextSet;

        public bool ShowContextMenu = true;

        //add a background worker
        private BackgroundWorker _backgroundWorker = new BackgroundWorker();

        //---------------------------------------------------------------------
        // HomePageForm
        //---------------------------------------------------------------------
        public HomePageForm(MesaApiUi mesaApiUi)
        {
            InitializeComponent();

            _mesaApiUi = mesaApiUi;
        }

        //---------------------------------------------------------------------
        // GetColumnSetting
        //---------------------------------------------------------------------
        private bool GetColumnSetting(string columnname)
        {
            // Reads HomePage/<columnname>. When the key is absent, result keeps true; when it is
            // present, ParseBoolean is given true as its fallback. Either way, columns show unless
            // a false value was stored.
            string value = string.Empty;
            bool result = true; // default value
            if (_mesaApiUi.RegistryGetKeyValue("HomePage", columnname, ref value))
            {
                result = MesaUtilities.MesaUtilsBase.ParseBoolean(value, true);
            }
            return result;
        }

        //---------------------------------------------------------------------
        // _showColumn_Type 
        //---------------------------------------------------------------------
        bool? _showColumn_Type = null;
        /// <summary>
        /// Null means the setting has not been read yet. The first get loads it from the settings
        /// store and caches it. A set goes through UpdateColumn, which saves the value, syncs the
        /// ribbon button and shows or hides the grid column, all keyed by "Type".
        /// </summary>
        public bool ShowColumn_Type
        {
            get
            {
                if (!_showColumn_Type.HasValue)
                {
                    _showColumn_Type = GetColumnSetting("Type");
                }

                return _showColumn_Type.Value;
            }
            set
            {
                _showColumn_Type = value;
                UpdateColumn("Type", value);
            }
        }
         
        //---------------------------------------------------------------------
        // _showColumn_Contact
        //---------------------------------------------------------------------
        bool? _showColumn_Contact = null;
        /// <summary>
        /// Same lazy read and write-through as ShowColumn_Type, keyed by "Contact".
        /// </summary>
        public bool ShowColumn_Contact
        {
            get
            {
                if (!_showColumn_Contact.HasValue)
                {
                    _showColumn_Contact = GetColumnSetting("Contact");
                }
                return _showColumn_Contact.Value; 
            }
            set
            {
                _showColumn_Contact = value;
                UpdateColumn("Contact", value);
            }
        }

        //---------------------------------------------------------------------
        // _showColumn_Company 
        //---------------------------------------------------------------------
        bool? _showColumn_Company = null;
        /// <summary>
        /// Same lazy read and write-through as ShowColumn_Type, keyed by "Company".
        /// </summary>
        public bool ShowColumn_Company
        {
            get
            {
                if (!_showColumn_Company.HasValue)
                {
                    _showColumn_Company = GetColumnSetting("Company");
                }

                return _showColumn_Company.Value; 
            }
            set
            {
                _showColumn_Company = value;
                UpdateColumn("Company", value);
            }
        }

        //---------------------------------------------------------------------
        // _showColumn_CompanyPhone
        //---------------------------------------------------------------------
        bool? _showColumn_CompanyPhone = null;
        /// <summary>
        /// Same lazy read and write-through as ShowColumn_Type, keyed by "CompanyPhone".
        /// </summary>
        public bool ShowColumn_CompanyPhone
        {
            get
            {
                if (!_showColumn_CompanyPhone.HasValue)
                {
                    _showColumn_CompanyPhone = GetColumnSetting("CompanyPhone");
                }

                return _showColumn_CompanyPhone.Value;
            }
            set
            {
                _showColumn_CompanyPhone = value;
                UpdateColumn("CompanyPhone", value);
            }
        }

        //---------------------------------------------------------------------
        // SaveDisplayOptions
        //---------------------------------------------------------------------
        void SaveDisplayOptions(MesaUtilities.CustomDateDirection direction, int amount, MesaUtilities.DateUnits unit)
        {
            // A custom range is stored as the integer values of direction, amount and unit in
            // datevalue1 to datevalue3. daterange is set to CustomDateRange so that
            // ReadDisplayOptions takes its custom branch.
            _mesaApiUi.RegistrySetKeyValue("HomePage", "daterange", ((int)MesaUtilities.DateRange.CustomDateRange).ToString());
            _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue1", ((int)direction).ToString());
            _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue2", amount.ToString());
            _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue3", ((int)unit).ToString());
        }

        //---------------------------------------------------------------------
        // SaveDisplayOptions
        //---------------------------------------------------------------------
        void SaveDisplayOptions(MesaUtilities.DateRange dateRange, DateTime startDate, DateTime endDate)
        {
            // Only DateToDate stores values, namely its two dates. Every other range blanks all
            // three datevalue keys, so values from an earlier range are not left behind.
            _mesaApiUi.RegistrySetKeyValue("HomePage", "daterange", ((int)dateRange).ToString());
            if (dateRange == MesaUtilities.DateRange.DateToDate)
            {
                // Dates are written with DateTime.ToString in the current culture and read back by
                // ParseDate in ReadDisplayOptions.
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue1", startDate.ToString());
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue2", endDate.ToString());
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue3", string.Empty);
            }
            else
            {
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue1", string.Empty);
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue2", string.Empty);
                _mesaApiUi.RegistrySetKeyValue("HomePage", "datevalue3", string.Empty);
            }
        }

        //---------------------------------------------------------------------
        // UpdateGridCaption
        //---------------------------------------------------------------------
        public void UpdateGridCaption()
        {
            // The caption text comes from the ribbon date tool, not from the grid's own
            // properties. When no DateSelectorCtrlRibbon is registered under that key, the caption
            // is left unchanged.
            DateSelectorCtrlRibbon dateTool = MainForm.GetToolBase("HomePageDateFilter") as DateSelectorCtrlRibbon;
            if (dateTool == null) return;
            gridActivities.Caption = dateTool.GetDateRangeText();
        }

        //---------------------------------------------------------------------
        // SetDateFilter
        //---------------------------------------------------------------------
        public void SetDateFilter(MesaUtilities.CustomDateDirection direction, int amount, MesaUtilities.DateUnits unit)
        {  
            // The grid's filter properties are set before ReLoad so the reload uses the new range.
            // The range is then saved and the caption refreshed from the ribbon tool.
            gridActivities.DateRange = MesaUtilities.DateRange.CustomDateRange;
            gridActivities.CustomDateDirection = direction;
            gridActivities.CustomDateAmount = amount;
            gridActivities.CustomDateUnits = unit;
            ReLoad();
 
            SaveDisplayOptions(direction, amount, unit);
            UpdateGridCaption();
        }

        //---------------------------------------------------------------------
        // SetDateFilter
        //---------------------------------------------------------------------
        public void SetDateFilter(MesaUtilities.DateRange dateRange, DateTime startDate, DateTime endDate)
        {
            // Same order as the custom overload: set the grid range, reload, persist, then refresh
            // the caption. The dates are kept on the grid for every range, but SaveDisplayOptions
            // stores them only for DateToDate.
            gridActivities.DateRange = dateRange;
            gridActivities.StartDate = startDate;
            gridActivities.EndDate = endDate;
            ReLoad();

            SaveDisplayOptions(dateRange, startDate, endDate);
            UpdateGridCaption();
        }

        //---------------------------------------------------------------------
        // UpdateColumn
        //---------------------------------------------------------------------
        private void UpdateColumn(string columnKey, bool value)
        {
            // Persists the value, mirrors it on the ribbon state button, then applies it to the
            // grid. This is how every ShowColumn_* setter takes effect.
            SetColumnSetting(columnKey, value);
            SetHomePageRibbonBarTabToolValue(columnKey, value);
            gridActivities.UpdateColumnVisibility(columnKey, value);
        }

        //---------------------------------------------------------------------
        // SetHomePageRibbonBarTabToolValue
        //---------------------------------------------------------------------
        private void SetHomePageRibbonBarTabToolValue(string key, bool? value)
        {
            //Set the RibbonBar StateButtonTool.Checked equal passed value.
            string toolKey = "HomePageColumn_" + key;
            // Builds tool keys such as "HomePageColumn_Type". This is the same shape
            // ProcessColumnKey splits on "_" to find the column.
            Infragistics.Win.UltraWinToolbars.StateButtonTool tool = 
                MainForm.GetToolBase(toolKey) as Infragistics.Win.UltraWinToolbars.StateButtonTool;

            if (tool == null) return;

            // Callers pass a non-null bool through UpdateColumn, so the cast has a value. The
            // assignment is skipped when the tool is missing or is not a StateButtonTool.
            tool.Checked = (bool)value;
        }

        //---------------------------------------------------------------------
        // SetColumnSetting
        //---------------------------------------------------------------------
        private void SetColumnSetting(string column, bool? value)
        {
            // A bool? holding a value prints as "True" or "False", which GetColumnSetting parses
            // back.
            _mesaApiUi.RegistrySetKeyValue("HomePage", column, value.ToString());
        }

        //---------------------------------------------------------------------
        // ReLoad
        //---------------------------------------------------------------------
        public void ReLoad()
        {
            // Re-queries the grid with its current filter properties. SetDateFilter and
            // RefreshData both go through here.
            gridActivities.ReLoad();
        }

        //---------------------------------------------------------------------
        // SetSplitterPosition
        //---------------------------------------------------------------------
        public void SetSplitterPosition()
        {
            // Restores the splitter saved by OnClosing. An unparseable value falls back to 384; a
            // missing key leaves the designer's distance in place.
            string sValue;
            if (new TorlaroUserRegistry("HomePage").GetRegistryKeyValue("Splitter", out sValue))
            {
                splitContainer1.SplitterDistance = MesaUtilities.MesaUtilsBase.ParseInteger(sValue, 384);
            }
        }

        //---------------------------------------------------------------------
        // ReadDisplayOptions
        //---------------------------------------------------------------------
        void ReadDisplayOptions()
        {
            // Reverse of SaveDisplayOptions. It sets the grid's filter properties and syncs the
            // ribbon date tool to the same range. Nothing is restored when the date tool cannot be
            // found.
            DateSelectorCtrlRibbon dateTool = MainForm.GetToolBase("HomePageDateFilter") as DateSelectorCtrlRibbon;
            if (dateTool == null) return;

            string range = _mesaApiUi.RegistryGetKeyValue("HomePage", "daterange");
            string val1 = _mesaApiUi.RegistryGetKeyValue("HomePage", "datevalue1");
            string val2 = _mesaApiUi.RegistryGetKeyValue("HomePage", "datevalue2");
            string val3 = _mesaApiUi.RegistryGetKeyValue("HomePage", "datevalue3");

            // Used when nothing was saved. A stored value that ParseEnumerator cannot read falls
            // back to 0 instead.
            MesaUtilities.DateRange dateRange = MesaUtilities.DateRange.Day; // Default to Day
            if (range.Length > 0)
                dateRange = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.DateRange>(range, 0);

            gridActivities.DateRange = dateRange;
            // The three branches match the three shapes SaveDisplayOptions writes: two dates,
            // three custom parts, or nothing beyond the range itself.
            if (dateRange == MesaUtilities.DateRange.DateToDate)
            {
                DateTime start = MesaUtilities.MesaUtilsBase.ParseDate(val1);
                DateTime end = MesaUtilities.MesaUtilsBase.ParseDate(val2);
                gridActivities.StartDate = start;
                gridActivities.EndDate = end;

                dateTool.SetDateRange(start, end);
            }
            else if (dateRange == MesaUtilities.DateRange.CustomDateRange)
            {
                gridActivities.CustomDateDirection = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.CustomDateDirection>(val1,
                    MesaUtilities.CustomDateDirection.Back);
                // An unparseable amount becomes -1. Direction and unit fall back to Back and Day.
                gridActivities.CustomDateAmount = MesaUtilities.MesaUtilsBase.ParseInteger(val2, -1);
                gridActivities.CustomDateUnits = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.DateUnits>(val3,
                    MesaUtilities.DateUnits.Day);

                // The tool is set from the grid's parsed values, not the raw strings, so the tool
                // and the grid agree after any fallback.
                dateTool.SetDateRange(gridActivities.CustomDateDirection, gridActivities.CustomDateAmount, gridActivities.CustomDateUnits);
            }
            else // Predefined date range
            {
                dateTool.SetDateRange(dateRange);
            }
        }

        //---------------------------------------------------------------------
        // HomePageForm_Load
        //---------------------------------------------------------------------
        private void HomePageForm_Load(object sender, EventArgs e)
        {
            //Set charts
            chartContainer.Initialize(MainForm, _mesaApiUi);

            // Restoring the date options must come before the caption, so the caption shows the
            // restored range. It also comes before retrieval, so the background fetch uses that
            // range.
            ReadDisplayOptions();
            UpdateGridCaption();
            

            try
            {
                // Replaces the designer's placeholder text with today's long date.
                lblHeader.Text = DateTime.Now.ToLongDateString();
                // Attaches the API and owner form before the grid is sized, cleared or loaded.
                // OnClosing detaches it again.
                gridActivities.SetMesaApi(_mesaApiUi, this);

                gridActivities.SetColumnsWidth();
                gridActivities.Clear();

                // The busy indicator stays on until the completed handler turns it off.
                gridActivities.ShowBusy(true);


                ActivityFilterCtrl.FloatActivities(_mesaApiUi);

                // Handlers are attached before RunWorkerAsync. RetrieveActivities then runs on a
                // worker thread while the form continues loading.
                _backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorkerDoWork);
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkerRunWorkerCompleted);
                _backgroundWorker.RunWorkerAsync();

            }
            catch (Exception exception)
            {
                // Exceptions raised during setup are reported here and do not propagate out of
                // Load.
                CustomExceptionHandler.HandleException(exception);
            }
        }

        //---------------------------------------------------------------------
        // BackgroundWorkerRunWorkerCompleted
        //---------------------------------------------------------------------
        private void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker was started on the UI thread, so this runs on the UI thread and may touch
            // controls. Because DoWork handles its own exceptions, this also runs after a failed
            // retrieval. Loading the grid comes before sorting it.
            gridActivities.LoadGrid();
            gridActivities.SetSortOrder();

            // Setting the checkbox raises CheckedChanged, which writes DontAutoShow back. The
            // setter writes only on a change, so this round trip saves nothing.
            InitializeDontShowAtStartUpCheck();

            gridActivities.ShowBusy(false);
        }

        //---------------------------------------------------------------------
        // BackgroundWorkerDoWork
        //---------------------------------------------------------------------
        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on the worker thread. Catching here lets the worker finish normally, so the
                // completed handler still clears the busy state.
                gridActivities.RetrieveActivities();
            }
            catch (Exception exception)
            {
                CustomExceptionHandler.HandleException(exception);
            }
        }

        //---------------------------------------------------------------------
        // HomePageForm_Shown
        //---------------------------------------------------------------------
        private void HomePageForm_Shown(object sender, EventArgs e)
        {
            // Load Default Page
            chartContainer.LoadFirstPage();
        }

  
        //---------------------------------------------------------------------
        // InitializeDontShowAtStartUpCheck
        //---------------------------------------------------------------------
        private void InitializeDontShowAtStartUpCheck()
        {
            // The getter never yields null after its first read, so .Value is safe once it has
            // read the setting.
            chkDontShowAgain.Checked = DontAutoShow.Value;
        }

        //---------------------------------------------------------------------
        // OnActiivitySelectionChanged
        //--------------------------------------------------------------------- 
        private void OnActiivitySelectionChanged(object sender, EventArgs e)
        {
            // Returns quietly when no activity is selected. Otherwise the one selected item is
            // wrapped in a list so the tree view can show it, expand the first node and tag the
            // request with "Home Page".
            MesaUtilities.NameGuidType ngt;
            if (gridActivities.GetSelectedActivity(out ngt) == false)
                return;

            MesaUtilities.NameGuidType_List ngtList = new MesaUtilities.NameGuidType_List();
            ngtList.Add(ngt);

            MesaUtilities.ShowInTreeArgs args = new MesaUtilities.ShowInTreeArgs();
            args.NameGuidTypeList = ngtList;
            args.ExpandFirstNode = true;
            args.context = "Home Page";
            _mesaApiUi.FireShowInTreeView(args);
        }


        //---------------------------------------------------------------------
        // HomePageForm_FormClosing
        //---------------------------------------------------------------------
        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            // Saves chart state, the splitter distance, and the grid's column widths and sort
            // order. The API is detached last, after the grid's store calls.
            chartContainer.SaveToServer();

            TorlaroUserRegistry userRegistry = new TorlaroUserRegistry("HomePage");
            userRegistry.SetRegistryKeyValue("Splitter", splitContainer1.SplitterDistance);

            gridActivities.StoreColumnsWidth();
            gridActivities.StoreSortOrder();
            gridActivities.RemoveMesaApi();
        }

        //---------------------------------------------------------------------
        // OnTodaysActivities
        //---------------------------------------------------------------------
        private void OnTodaysActivities(object sender, EventArgs e)
        {
            // Forwards the request as the "mnuToolsCalendar" menu command, with InvokeRequired set
            // on the arguments.
            MesaUtilities.MenuCommandArgs args = new MesaUtilities.MenuCommandArgs();
            args.InvokeRequired = true;
            args.Command = "mnuToolsCalendar";
            _mesaApiUi.FireMenuCommand(args);
        }

        //---------------------------------------------------------------------
        // OnActivityDoubleClick
        //---------------------------------------------------------------------
        private void OnActivityDoubleClick(object sender, EventArgs e)
        {
            MesaUtilities.NameGuidType ngt;
            if (gridActivities.GetSelectedActivity(out ngt) == false)
                return;

            // The one-shot flag on the main form is set before the show-object event fires.
            this.MainForm.SuppressSynchOnce = true;

            MesaUtilities.ShowObjectArgs args;
            args = new MesaUtilities.ShowObjectArgs();
            args.Ngt = ngt;

            _mesaApiUi.FireShowObject(args);
        }

        //---------------------------------------------------------------------
        // NotShownBefore
        //---------------------------------------------------------------------
        public static bool NotShownBefore = true;

        //---------------------------------------------------------------------
        // HomePageForm_Activated
        //---------------------------------------------------------------------
        private void HomePageForm_Activated(object sender, EventArgs e)
        {
            // Shutdown splash screen
            SplashManager.Splash_Stop();
        }

        //---------------------------------------------------------------------
        // chkDontShowAgain_CheckedChanged
        //---------------------------------------------------------------------
        private void chkDontShowAgain_CheckedChanged(object sender, EventArgs e)
        {
            // Writes straight through to DontAutoShow, which saves only when the value differs.
            DontAutoShow = chkDontShowAgain.Checked;
        }

        //---------------------------------------------------------------------
        // DontAutoShow
        //---------------------------------------------------------------------
        public bool? DontAutoShow
        {
            // Reads DefaultHomePage/DontAutoShow once, with false as the parse fallback. Later
            // gets return the cached value.
            get
            {
                if (_dontAutoShow == null)
                {
                    string sValue = string.Empty;
                    MainForm.mesaApiUi.RegistryGetKeyValue("DefaultHomePage", "DontAutoShow", ref sValue);
                    _dontAutoShow = MesaUtilities.MesaUtilsBase.ParseBoolean(sValue, false);
                }
                return _dontAutoShow;
            }
            set
            {
                // Lifted comparison on bool?. Repeated sets with the same value do not touch the
                // settings store.
                if (_dontAutoShow != value)
                {
                    MainForm.mesaApiUi.RegistrySetKeyValue("DefaultHomePage", "DontAutoShow", value.ToString());
                    _dontAutoShow = value;
                }
            }
        }
        /// <summary>
        /// Null means the setting has not been read yet.
        /// </summary>
        bool? _dontAutoShow = null;

        //---------------------------------------------------------------------
        // btnClose_Click
        //---------------------------------------------------------------------
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, so OnClosing saves the settings here too.
            Close();
        }

        /// <summary>
        /// Expects a key such as "HomePageColumn_Company", where the second underscore-separated
        /// part names the column. Unrecognized names are ignored, and each match goes through a
        /// ShowColumn_* setter, so the change is persisted and applied.
        /// </summary>
        internal void ProcessColumnKey(string key, bool value)
        {
            var secondPart = key.Split('_')[1];
            switch (secondPart)
            {
                case "Type":
                    ShowColumn_Type = value;
                    break;
                case "Company":
                    ShowColumn_Company = value;
                    break;
                case "CompanyPhone":
                    ShowColumn_CompanyPhone = value;
                    break;
                case "Contact":
                    ShowColumn_Contact = value;
                    break;
            }


        }

        /// <summary>
        /// Re-queries the activity grid, then reloads only the chart page currently shown.
        /// </summary>
        internal void RefreshData()
        {
            ReLoad();
            chartContainer.ReloadCurrentPage();
        }

        /// <summary>
        /// Dispatches on the second underscore-separated part of the command key. Unmatched keys do
        /// nothing. Tab commands go to the chart presenter, and chart commands go to DoAction with
        /// the matching ChartActionType.
        /// </summary>
        internal void ProcessKey(string fullKey)
        {
            string key = fullKey.Split('_').GetValue(1) as string;

            switch (key)
            {
                case "Show":
                    MainForm.ShowHomePage();
                    break;
                case "NewTab":  
                    chartContainer.Presenter.NewPage(true);
                    break;
                case "RenameTab":
                    chartContainer.Presenter.RenameCurrentPage();
                    break;
                case "SystemPage":
                    chartContainer.Presenter.ToggleCurrentPageAsSystem();
                    break;
                case "RemoveTab":
                    chartContainer.Presenter.DeleteCurrentPage();
                    break;
                case "CustomizeChart":
                    chartContainer.DoAction(ChartActionType.Customize);
                    break;
                case "ShowColumnValues":
                    chartContainer.DoAction(ChartActionType.ShowColumnValues);
                    break;
                case "ShowHiddenColumns":
                    chartContainer.DoAction(ChartActionType.ShowHiddenColumns);
                    break;
                case "SearchForChart":
                    chartContainer.DoAction(ChartActionType.Search);
                    break;
                case "Remove":
                    chartContainer.DoAction(ChartActionType.Remove);
                    break;
                case "Maximize":
                    chartContainer.DoAction(ChartActionType.Maximize);
                    break;
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes designer components only when called from Dispose(), not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Header panel docked at the top with the date label, the startup checkbox and the close
        /// button. The split container fills the rest, with the grid above the charts. Form, grid
        /// and checkbox events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomePageForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelMinSize = new System.Windows.Forms.Panel();
            this.lblHeader = new Infragistics.Win.Misc.UltraLabel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.btnClose = new Infragistics.Win.Misc.UltraButton();
            this.chkDontShowAgain = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.gridActivities = new HomePageActivities();
            this.chartContainer = new ChartPageContainerView();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 27);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.FromArgb(216, 227, 248);
            this.splitContainer1.Panel1.Controls.Add(this.panelMinSize);
            this.splitContainer1.Panel1.Controls.Add(this.gridActivities);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 0);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.chartContainer);
            this.splitContainer1.Size = new System.Drawing.Size(991, 656);
            this.splitContainer1.SplitterDistance = 329;
            this.splitContainer1.SplitterWidth = 3;
            this.splitContainer1.TabIndex = 5;
            // 
            // panelMinSize
            // 
            this.panelMinSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMinSize.BackColor = System.Drawing.Color.Transparent;
            this.panelMinSize.Location = new System.Drawing.Point(990, 311);
            this.panelMinSize.Name = "panelMinSize";
            this.panelMinSize.Size = new System.Drawing.Size(5, 5);
            this.panelMinSize.TabIndex = 5;
            // 
            // lblHeader
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            appearance1.ForeColor = System.Drawing.Color.White;
            appearance1.TextHAlignAsString = "Left";
            appearance1.TextVAlignAsString = "Middle";
            this.lblHeader.Appearance = appearance1;
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(0, 5);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Padding = new System.Drawing.Size(20, 0);
            this.lblHeader.Size = new System.Drawing.Size(201, 17);
            this.lblHeader.TabIndex = 6;
            this.lblHeader.Text = "Monday, January 1, 1970";
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.Color.SteelBlue;
            this.panelHeader.Controls.Add(this.btnClose);
            this.panelHeader.Controls.Add(this.chkDontShowAgain);
            this.panelHeader.Controls.Add(this.lblHeader);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(991, 27);
            this.panelHeader.TabIndex = 7;
            // 
            // btnClose
            // 
            this.btnClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(971, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.ShowFocusRect = false;
            this.btnClose.ShowOutline = false;
            this.btnClose.Size = new System.Drawing.Size(20, 27);
            this.btnClose.TabIndex = 17;
            this.btnClose.Text = "x";
            this.btnClose.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // chkDontShowAgain
            // 
            this.chkDontShowAgain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.ForeColor = System.Drawing.Color.White;
            this.chkDontShowAgain.Appearance = appearance2;
            this.chkDontShowAgain.Location = new System.Drawing.Point(820, 3);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.Size = new System.Drawing.Size(141, 20);
            this.chkDontShowAgain.TabIndex = 7;
            this.chkDontShowAgain.Text = "Do not show on startup";
            this.chkDontShowAgain.CheckedChanged += new System.EventHandler(this.chkDontShowAgain_CheckedChanged);
            // 
            // gridActivities
            // 
            this.gridActivities.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridActivities.BackColor = System.Drawing.Color.White;
            this.gridActivities.Caption = "Activities";
            this.gridActivities.CustomDateAmount = 0;
            this.gridActivities.CustomDateDirection = MesaUtilities.CustomDateDirection.Back;
            this.gridActivities.CustomDateUnits = default(MesaUtilities.DateUnits);
            this.gridActivities.DateRange = MesaUtilities.DateRange.Day;
            this.gridActivities.EndDate = new System.DateTime(((long)(0)));
            this.gridActivities.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridActivities.Location = new System.Drawing.Point(8, 8);
            this.gridActivities.Name = "gridActivities";
            this.gridActivities.Size = new System.Drawing.Size(971, 310);
            this.gridActivities.StartDate = new System.DateTime(((long)(0)));
            this.gridActivities.TabIndex = 0;
            this.gridActivities.SelectionChanged += new ActivitySelectionChangedHandler(this.OnActiivitySelectionChanged);
            this.gridActivities.TodaysActivities += new TodaysActivitiesHandler(this.OnTodaysActivities);
            this.gridActivities.ActivityDoubleClick += new ActivityDoubleClick(this.OnActivityDoubleClick);
            // 
            // chartContainer
            // 
            this.chartContainer.DefaultOptions = ChartPageOptions.Editable;
            this.chartContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartContainer.Location = new System.Drawing.Point(0, 0);
            this.chartContainer.Name = "chartContainer";
            this.chartContainer.NewPageName = "New Homepage";
            this.chartContainer.PageType = ChartPageType.HomePage;
            this.chartContainer.Size = new System.Drawing.Size(987, 320);
            this.chartContainer.TabIndex = 0;
            // 
            // HomePageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
            this.ClientSize = new System.Drawing.Size(991, 683);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panelHeader);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HomePageForm";
            this.Text = "Home Page";
            this.Load += new System.EventHandler(this.HomePageForm_Load);
            this.Shown += new System.EventHandler(this.HomePageForm_Shown);
            this.Activated += new System.EventHandler(this.HomePageForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private Infragistics.Win.Misc.UltraLabel lblHeader;
        /// <summary>
        /// Holds the date filter state that SetDateFilter and ReadDisplayOptions assign, and raises
        /// the selection, double-click and today's-activities events.
        /// </summary>
        private HomePageActivities gridActivities;
        private System.Windows.Forms.Panel panelMinSize;
        private System.Windows.Forms.Panel panelHeader;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkDontShowAgain;
        private Infragistics.Win.Misc.UltraButton btnClose;
        /// <summary>
        /// Chart area of type HomePage. It is initialized on Load, its first page is loaded on
        /// Shown, and it is saved on closing.
        /// </summary>
        private ChartPageContainerView chartContainer;
    }
}
