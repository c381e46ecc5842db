/*
 * Shows the user's activities in a tabular view and keeps the toolbar, the main window's activity
 * filter and a hidden filter control in step with that view. The constructor builds the view and
 * wires its load, selection, double-click and export events. Loads, refreshes and exports disable
 * the toolbar, and the matching completion handler enables it again. A filter change builds a new
 * ActivityFilter and reinitializes the view, and the filter's XML settings are read on form load
 * and written back on close. Work requests from the view arrive in FormToMesaUI, which routes
 * lookups, scheduling, property display and batch deletion; batch deletion collects the selection
 * on a BackgroundWorker and asks the server to delete when the worker completes.
 */
using MesaApi;
using MesaUtilities;
using MesaUI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace Mesa
{
    /// <summary>
    /// Form that holds information about activities where the user is assigned.
    /// </summary>
    public class TaskListForm : Form
    {
        /// <summary>
        /// Background worker for batch delete
        /// </summary>
        BackgroundWorker _bkgndWorkerBatchDelete;
        /// <summary>
        /// Written by the batch-delete worker and read by its completion handler, which passes it
        /// to the server batch delete, so the two threads share it.
        /// </summary>
        private bool _batchIsAllSelected = false;
        /// <summary>
        /// Resultset handed to the server batch delete; if it is still Guid.Empty when the worker
        /// finishes, the completion handler makes no server call.
        /// </summary>
        private Guid _batchResultsID;
        /// <summary>
        /// Object IDs taken from the selection when not every row is selected; they are removed
        /// from the view's own resultset through FindRemoveItems.
        /// </summary>
        private List<Guid> _selectedItemsToDelete = new List<Guid>();
        /// <summary>
        /// The API and main window are kept for the form's whole life; the main window receives
        /// lookups, scheduling requests and filter enable/disable calls.
        /// </summary>
        public TaskListForm(MesaApiUi mesaApiUI, FenriNor mainForm, MesaObjectActionEventHandler mesaObjectAction)
        {            
            InitializeComponent();
            this.toolStrip.Renderer = new CBToolStripRenderer();

            _mesaApiUI = mesaApiUI;
            _mainForm = mainForm;            
            // The last argument routes the view's work requests (lookups, new appointments,
            // properties, batch delete) to FormToMesaUI.
            _tabularView = new MesaUI.TabularView(_mesaApiUI, MesaApi.TabularViewType.Automatic,
                2, null, String.Empty, null, new MesaUtilities.MesaObjectActionEventHandler(FormToMesaUI));

            _tabularView.ViewSize = MesaApi.TabularViewSize.Large;
            // The load events toggle the toolbar and the main window's filter, a selection pushes
            // the row into the tree view, and export completion re-enables the toolbar.
            _tabularView.SelectionChanged += new EventHandler(OnSelectionChanged);
            _tabularView.LoadStarted += new EventHandler(OnLoadStarted);
            _tabularView.LoadCompleted += new EventHandler(OnLoadCompleted);
            _tabularView.NonRowDoubleClick += new EventHandler(OnNonRowDoubleClick);
            _tabularView.ExportCompleted += new EventHandler(OnExportCompleted);

            this._tabularView.Dock = DockStyle.Fill;
            _tabularView.ShowToolbar = false;
            _tabularView.WinRegistrySection = "TaskList";

            // The export button is shown only to users holding the ShowExportButton right.
            tsbExport.Visible = _mesaApiUI.HasSecurityRights(UserPermissions.ShowExportButton);

            // Stays disabled until the first load completes and OnLoadCompleted turns it back on.
            toolStrip.Enabled = false;
            // Creates the hidden filter control; its ActivityChange event is what hands the view a
            // new ActivityFilter and reloads it.
            InitializeActivityFilter();
            panelGrid.Controls.Add(_tabularView);
        }

        /// <summary>
        /// Blocks the toolbar and the main window's activity filter while the view loads;
        /// OnLoadCompleted reverses both.
        /// </summary>
        private void OnLoadStarted(object sender, EventArgs e)
        {
            toolStrip.Enabled = false;
            _mainForm.EnableActivityFilter(false);
        }

        /// <summary>
        /// Returns resultsetID currently used by the view.
        /// </summary>
        public Guid ResultsetID
        {
            get { return _tabularView.ResultsetID; }
        }
        
        /// <summary>
        /// Request to show the relationships for the selected object
        /// </summary>
        /// <param name="mesaObjId"></param>
        private void ShowRelatedList(Guid mesaObjId)
        {
            // An empty ID means there is nothing to show, so no tree request is raised.
            if (Guid.Empty != mesaObjId)
            {
                MesaUtilities.ShowInTreeArgs args = new MesaUtilities.ShowInTreeArgs();
                args.ObjectIdToList = mesaObjId;
                args.ExpandFirstNode = true;
                args.context = "Task List";
                // The request goes through the API with ExpandFirstNode set, and the context
                // string marks it as coming from the task list.
                _mesaApiUI.FireShowInTreeView(args);
            }
        }

        /// <summary>
        /// Show the selected object in the tree view.
        /// </summary>
        /// <param name="row"></param>
        private void ShowRelatedList(Infralution.Controls.VirtualTree.Row row)
        {
            if (row == null)
                return;

            // Only rows backed by a DataRow carry an objectid column; any other row is ignored.
            DataRow dr = row.Item as DataRow;
            if (dr == null)
                return;

            // The objectid column is parsed to a Guid, and a result of Guid.Empty stops here.
            Guid mesaObjId = MesaUtilsBase.ParseGuid(dr["objectid"]);
            if (Guid.Empty != mesaObjId)
            {
                ShowRelatedList(mesaObjId);
            }
        }

        private void OnLoadCompleted(object sender, EventArgs e)
        {
            toolStrip.Enabled = true;
            _mainForm.EnableActivityFilter(true);         
            // The label is updated only when the sender is a TabularView with a tree; otherwise
            // only the toolbar and filter are re-enabled.
            MesaUI.TabularView view = sender as MesaUI.TabularView;
            if (view != null && view.TabularVirtualTree != null)
            {
                // Label examples: 0 rows gives "No activities", 1 gives "   1 Activity", 1234
                // gives "   1,234 Activities"; N0 adds the current culture's group separators and
                // the first argument pads with three spaces.
                if (view.TabularVirtualTree.RowCount == 0)
                {
                    toolStripLabelRowCount.Text = "No activities";
                }
                else if (view.TabularVirtualTree.RowCount == 1)
                {
                    this.toolStripLabelRowCount.Text = String.Format("{0}{1:N0} Activity", "   ", view.TabularVirtualTree.RowCount);
                }
                else
                {
                    this.toolStripLabelRowCount.Text = String.Format("{0}{1:N0} Activities", "   ", view.TabularVirtualTree.RowCount);
                }
            }
        }
        /// <summary>
        /// Double-clicking the empty area of the view, outside any row, starts a new task.
        /// </summary>
        private void OnNonRowDoubleClick(object sender, EventArgs e)
        {
            _tabularView.AddTask();
        }

        /// <summary>
        /// reflect completed or reopened status.
        /// </summary>
        public void UpdateCompletedActivity(Guid activityID)
        {            
            // Writes the current local time into the cached row's completiondate instead of
            // reloading, then reconnects the data source so the changed cache is shown.
            _tabularView.UpdateCachedDataPages(activityID, "completiondate", DateTime.Now);
            _tabularView.ReconnectDataSource();
        }

        public void UpdateReOpenActivity(Guid activityID)
        {            
            // Setting completiondate to DBNull marks the activity as open again in the cached
            // pages.
            _tabularView.UpdateCachedDataPages(activityID, "completiondate", DBNull.Value);
            _tabularView.ReconnectDataSource();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            Infralution.Controls.VirtualTree.VirtualTree vt = sender as Infralution.Controls.VirtualTree.VirtualTree;
            if (vt == null)
                return;

            // In flat mode a new selection shows that row's object in the tree view; in tree style
            // the selection does nothing here.
            if (!_tabularView.TreeStyle)
            {
                ShowRelatedList(vt.SelectedRow);                
            }

        }     
        
        /// <summary>
        /// Returns the Activity filter settings
        /// </summary>
        public ActivityFilterCtrl ActivityFilterCtrl
        {
            get { return _activityFilter; }
        }

        /// <summary>
        /// Gets or sets whether the context has been set.
        /// </summary>
        public bool ContextSet
        {
            get { return _contextSet; }
            set { _contextSet = value; }
        }
        
        /// <summary>
        /// Performs a hard refresh of the activities view.
        /// </summary>
        public void HardRefresh()
        {
            // OnLoadCompleted is the handler in this form that enables the toolbar again.
            toolStrip.Enabled = false;
            _tabularView.HardRefresh();
        }

        /// <summary>
        /// Refreshes the list with the same list of results as before.
        /// </summary>
        public void SoftRefresh()
        {
            // Same toolbar handling as HardRefresh; only the kind of refresh asked of the view
            // differs.
            toolStrip.Enabled = false;
            _tabularView.SoftRefresh();
        }

        private void InitializeActivityFilter()
        {
            // The control is kept hidden (Visible and ShowFilterControl are false); the form uses
            // it as a store of filter settings that OnFilterChange reads and that are loaded from
            // and saved to the user settings XML.
            _activityFilter = new ActivityFilterCtrl();
            _activityFilter.SetMesaApi(_mesaApiUI);
            _activityFilter.Disconnected = true;
            _activityFilter.Appointments = true;
            _activityFilter.CalendarUsage = false;
            // Because ChangedSettings starts true, OnClosing saves the settings even when the user
            // changed nothing, unless the control clears the flag.
            _activityFilter.ChangedSettings = true;
            _activityFilter.ControlContext = "TaskList";
            _activityFilter.DateRangeFilter = true;
            _activityFilter.Dock = System.Windows.Forms.DockStyle.Top;
            _activityFilter.FirstDayOfWeek = System.DayOfWeek.Sunday;
            _activityFilter.HighPriority = true;
            _activityFilter.Location = new System.Drawing.Point(0, 21);
            _activityFilter.LowPriority = true;
            _activityFilter.MediumPriority = true;
            _activityFilter.Name = "activityFilterCtrl1";
            _activityFilter.SelectedUsers = "";
            _activityFilter.ShowCompleted = false;
            _activityFilter.ShowFilterControl = false;
            _activityFilter.ShowInactive = false;
            _activityFilter.Tasks = true;
            _activityFilter.Visible = false;
            _activityFilter.ActivityChange += new ActivityChangeEventHandler(OnFilterChange);
        }

        /// <summary>
        /// Copies each filter setting, including the date range from GetDateRangeEx, into a new
        /// ActivityFilter, then switches the view to task-list mode and reloads it.
        /// </summary>
        private void OnFilterChange(MesaUtilities.MesaWorkEventArgs args)
        {
            // Pass the settings to the tabular view
            
            ActivityFilter filter = new ActivityFilter();
            filter.FindInactive = _activityFilter.ShowInactive;
            filter.FindCompleted = _activityFilter.ShowCompleted;
            filter.UserIDs = _activityFilter.SelectedUsers;
            filter.SubtypeFilter = _activityFilter.Subtypes;
            filter.PriorityFilter = _activityFilter.Priorities;
            DateTime startDate;
            DateTime endDate;
            _activityFilter.GetDateRangeEx(out startDate, out endDate);
            filter.StartDateTime = startDate;
            filter.EndDateTime = endDate;

            _tabularView.SetActivityFilter(filter);
            _tabularView.TaskList = true;
            // The current recordset is closed before Initialize starts a fresh load with the new
            // filter.
            _tabularView.CloseRecordset();
            _tabularView.Initialize();
        }                

        /// <summary>
        /// Changes have occurred in this form's context that should also be
        /// applied to the Mesa User Interface.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void APIToMesa(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Displays the mesa object properties form.
        /// </summary>
        /// <param name="mesaObjId"></param>        
        /// <returns>true=properties displayed, false=object not found or not editable</returns>
        private bool ShowObjectProperties(Guid mesaObjId, ref string err)
        {
            // The result is true whenever the ID is not empty; the outcome of the API call does
            // not change it.
            bool result = false;
            if (Guid.Empty != mesaObjId)
            {
                _mesaApiUI.ShowObjectProperties(mesaObjId);                
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Changes have occurred in the Mesa User Interface that should also be
        /// applied to this form's context.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormToMesaUI(object sender, EventArgs e)
        {
            // Only MesaWorkEventArgs carry a work type; any other event data is ignored.
            if (e == null || !(e is MesaUtilities.MesaWorkEventArgs))
                return;

            MesaWorkEventArgs args = e as MesaWorkEventArgs;
            if (args == null)
                return;

            // Work types other than the four cases below do nothing.
            switch (args.WorkType)
            {
                case MesaWorkType.LookUpMesaObject:
                    
                    if (_mesaApiUI != null && args.Data != null )
                    {
                        // Data decides how the object opens: a bare Guid is wrapped in a
                        // NameGuidType with an empty name and 0, 0 for the last two arguments, a
                        // LookupRequest is passed on as is, and a NameGuidType opens by name and
                        // type.
                        if (args.Data is Guid)
                        {
                            Guid detailObjectID = (Guid)args.Data;
                            _mainForm.ShowMesaObject(new NameGuidType(String.Empty, detailObjectID, 0, 0));                            
                        }
                        else if (_mainForm != null && args.Data is LookupRequest)
                        {
                            _mainForm.ShowMesaObject((LookupRequest)args.Data);
                        }
                        else if (args.Data is NameGuidType)
                        {
                            _mainForm.OpenMesaObjectWithNameType((NameGuidType)args.Data);
                        }
                    }                                  
                    break;
                case MesaWorkType.NewAppointment:
                    {                        
                        // Data is parsed into the appointmentType given to ScheduleActivity; 1 is
                        // passed as ParseInteger's second argument.
                        int appointmentType = MesaUtilsBase.ParseInteger(args.Data, 1);                        
                        _mainForm.ScheduleActivity(appointmentType, false);                        
                    }
                    break;
                                
                case MesaWorkType.ShowObjectProperties:
                    {
                        if (_mesaApiUI != null && args.Data != null && args.Data is Guid)
                        {
                            Guid mesaObjectId = (Guid)args.Data;                                                                        
                            string errMsg = string.Empty;
                            ShowObjectProperties(mesaObjectId, ref errMsg);
                            // errMsg starts empty, so the error box appears only if
                            // ShowObjectProperties fills it in.
                            if (errMsg.Length > 0) _mesaApiUI.ShowErrMsg(errMsg);            
                        }
                    }
                    break;

                case MesaWorkType.BatchDelete:
                    // The bool from BatchDelete, which tells whether the user confirmed, is not
                    // needed here.
                    BatchDelete();
                    break;
                    
            }
        }

        /// <summary>
        /// Initial batch-delete starting point
        /// </summary>
        /// <returns></returns>
        public bool BatchDelete()
        {
            // Nothing happens unless the user presses OK. Otherwise the loading indicator is
            // shown, the toolbar is disabled and a new BackgroundWorker starts;
            // BatchDeleteGetResultsIDCompleted undoes both. Returns true only when the work was
            // started.
            if (MesaUtils.ShowMsgBoxQuestionOKCancel("The selected items will be scheduled for deletion as a server batch-process.\n\nDo you want to continue?") == DialogResult.OK)
            {
                _tabularView.ShowLoadingIndicator(true); 
                // A new worker is created for each call, so each run has its own handler wiring.
                _bkgndWorkerBatchDelete = new BackgroundWorker();
                _bkgndWorkerBatchDelete.DoWork += new DoWorkEventHandler(BatchDeleteGetResultsIDWork);
                _bkgndWorkerBatchDelete.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BatchDeleteGetResultsIDCompleted);
                this.toolStrip.Enabled = false;
                _bkgndWorkerBatchDelete.RunWorkerAsync();                                
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsAllSelected()
        {
            // Both checks must hold. With 50 of 50 rows selected and the view's flag set the
            // result is true; with 49 of 50 selected, or with the flag off, it is false.
            if (_tabularView.IsAllSelected && _tabularView.SelectedCount == _tabularView.RowCount)
                return true;
            else
                return false;
        }

        public Guid GetSelectedItemsResultsID()
        {
            Guid resultsID = Guid.Empty;

            // A full selection is sent as a clone of the view's query, and a partial one as an
            // uploaded list of the selected object IDs.
            if (IsAllSelected())
            {
                // - uploads the view's query as a new query and returns a new resultsetID
                resultsID = _mesaApiUI.FindResultsClone(_tabularView.ResultsetID);
            }
            else
            {
                // - uploads a specified list of objectids as a resultsset and returns a resultsetid 
                resultsID = _mesaApiUI.ReportingUploadResults(-1, _tabularView.GetSelectedItemsList());
            }

            return resultsID;
        }
        
        private void BatchDeleteGetResultsIDWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. It records whether everything is selected and keeps the
            // resultset ID for the server delete. It then takes the same rows out of the view's
            // own resultset: all of them through FindClearResults, or only the selected IDs
            // through FindRemoveItems.
            _batchIsAllSelected = IsAllSelected();

            _batchResultsID = _mesaApiUI.ReportingUploadResults(-1, _tabularView.GetSelectedItemsList());
            _batchResultsID = GetSelectedItemsResultsID();

            if (IsAllSelected())
            {
                // delete everything!
                _batchIsAllSelected = true;
                _mesaApiUI.FindClearResults(_tabularView.ResultsetID);
            }
            else
            {
                // delete the items in our batchResultsID resultset
                NameGuidType_List guidItems = _tabularView.GetSelectedItemsList();

                for (int i = 0; i < guidItems.Count; i++)
                {
                    // Each selected item's GuidId is appended to the shared list.
                    _selectedItemsToDelete.Add(guidItems[i].GuidId);
                }

                // Takes the collected IDs out of the view's own resultset and leaves the
                // unselected rows in it.
                _mesaApiUI.FindRemoveItems(_tabularView.ResultsetID, _selectedItemsToDelete);
            }
            
        }
        /// <summary>
        /// Runs on the UI thread, because the worker was started from it. A worker exception is
        /// shown as a message and skips the server delete. In every case the indicator is hidden,
        /// the toolbar is enabled again and the view is soft-refreshed.
        /// </summary>
        private void BatchDeleteGetResultsIDCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MesaUtils.ShowErrMsg(e.Error.Message);
            }
            else if (_batchResultsID != Guid.Empty)
            {
                this._mesaApiUI.BatchDelete(2, _batchResultsID, _batchIsAllSelected);
            }
            _tabularView.ShowLoadingIndicator(false); 
            toolStrip.Enabled = true;            
            _tabularView.SoftRefresh();
            
        }

        /// <summary>
        /// Save form settings.
        /// </summary>
        private string SaveSettings()
        {
            // Returns an empty string on success or when nobody is logged in, and the error text
            // otherwise.
            string err = String.Empty;

            if (_mesaApiUI == null || !_mesaApiUI.LoggedIn)
            {
                return err;
            }
            Cursor.Current = Cursors.WaitCursor;
            
            System.Text.StringBuilder data = new System.Text.StringBuilder(1024);
            string innerXml = String.Empty;
            data.Append("<tasklist>");

            // The filter control writes its settings as an XML fragment into innerXml; if it
            // reports an error, nothing is saved and that error is returned.
            err = _activityFilter.GetFilterSettings(ref innerXml);

            if (err.Length == 0)
            {
                // The saved text has the shape <tasklist><filter>…</filter></tasklist>, with line
                // breaks and a tab for layout.
                data.Append("\r\n\t<filter>");
                data.Append(innerXml);
                data.Append("\r\n\t</filter>");
                data.Append("\r\n</tasklist>");
                err = _mesaApiUI.SaveUserSettings(SettingsType.TaskList, data.ToString());
            }

            Cursor.Current = Cursors.Default;
            return err;
        }

        /// <summary>
        /// Read previously save taskList settings and use them to initialize the UI.
        /// </summary>
        private void InitTaskListFromSettings()
        {
            string settings = String.Empty;
            DateTime updated = DateTime.MinValue;

            if (_mesaApiUI == null || !_mesaApiUI.LoggedIn)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            // The wait cursor covers only the settings read; the cursor is reset before any error
            // is shown.
            string err = _mesaApiUI.GetUserSettings((int)SettingsType.TaskList, ref settings, ref updated);
            Cursor.Current = Cursors.Default;

            // On a read error the message is shown and the filter keeps the defaults set in
            // InitializeActivityFilter.
            if (err.Length > 0)
            {
                MesaUtils.ShowErrMsg(err);
                return;
            }

            _activityFilter.XmlSettings = settings;
            // The filter control receives the raw XML first and then applies it.
            _activityFilter.InitFilterFromSettings();
        }            
        

        private void OnLoad(object sender, EventArgs e)
        {
            // Restores the saved filter settings when the form loads; OnClosing writes them back
            // through SaveSettings.
            InitTaskListFromSettings();
        }                

        /// <summary>
        /// Unhooks form events that have been hooked.
        /// </summary>
        private void UnhookFormEvents()
        {
            // This only applies when the form sits inside a FenriNor window. Otherwise there is
            // nothing to unhook.
            if (this.TopLevelControl is FenriNor)
            {
                ((FenriNor)this.TopLevelControl).UnhookFormEvents(this);
            }
        }                

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            // Unhook events for this form
            UnhookFormEvents();

            // Events are unhooked first, then changed filter settings are saved (an error is shown
            // but the close goes ahead), and the view's recordset is closed last.
            if (_activityFilter.ChangedSettings)
            {                
                string err = SaveSettings();
                if (err.Length > 0)
                {
                    MesaUtils.ShowErrMsg(err);
                }
            }

            _tabularView.CloseRecordset();
        }        

        private void OnCloseTaskList(object sender, EventArgs e)
        {
            // Close raises FormClosing, so OnClosing's saving and cleanup run for this button too.
            this.Close();
        }

        public void CustomizeColumns()
        {
            _tabularView.Customize();
        }
        
        private void OnCustomizeCols(object sender, EventArgs e)
        {
            CustomizeColumns();
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            HardRefresh();
        }

        public bool DeleteItems()
        {
            // Returns false when there is no view; otherwise returns whatever the view's
            // DeleteItems reports.
            if (_tabularView == null)
                return false;

            return _tabularView.DeleteItems();
        }

        /// <summary>
        /// Export data to CSV
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbExport_Click(object sender, EventArgs e)
        {            
            // The toolbar stays disabled until the view raises ExportCompleted.
            toolStrip.Enabled = false;
            _tabularView.ExportToCSV(false);
        }

        private void OnExportCompleted(object sender, EventArgs e)
        {
            toolStrip.Enabled = true;
        }

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskListForm));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbCustomize = new System.Windows.Forms.ToolStripButton();
            this.tsbSort = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonClose = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelRowCount = new System.Windows.Forms.ToolStripLabel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.panelGrid = new System.Windows.Forms.Panel();
            this.tsbExport = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbRefresh,
            this.tsbCustomize,
            this.tsbSort,
            this.toolStripButton1,
            this.toolStripButtonClose,
            this.toolStripLabelRowCount,
            this.tsbExport});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(348, 25);
            this.toolStrip.TabIndex = 12;
            this.toolStrip.Text = "toolStrip";
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsbRefresh.Image")));
            this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(23, 22);
            this.tsbRefresh.Text = "Refresh";
            this.tsbRefresh.Click += new EventHandler(this.OnRefresh);
            // 
            // tsbCustomize
            // 
            this.tsbCustomize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCustomize.Image = ((System.Drawing.Image)(resources.GetObject("tsbCustomize.Image")));
            this.tsbCustomize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCustomize.Name = "tsbCustomize";
            this.tsbCustomize.Size = new System.Drawing.Size(23, 22);
            this.tsbCustomize.Text = "Choose Columns";
            this.tsbCustomize.Click += new EventHandler(this.OnCustomizeCols);
            // 
            // tsbSort
            // 
            this.tsbSort.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSort.Image = ((System.Drawing.Image)(resources.GetObject("tsbSort.Image")));
            this.tsbSort.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSort.Name = "tsbSort";
            this.tsbSort.Size = new System.Drawing.Size(23, 22);
            this.tsbSort.Text = "Sorting";
            this.tsbSort.Visible = false;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "Activity Filter";
            this.toolStripButton1.Visible = false;
            // 
            // toolStripButtonClose
            // 
            this.toolStripButtonClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClose.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonClose.Image")));
            this.toolStripButtonClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClose.Name = "toolStripButtonClose";
            this.toolStripButtonClose.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClose.Text = "Close";
            this.toolStripButtonClose.Click += new EventHandler(this.OnCloseTaskList);
            // 
            // toolStripLabelRowCount
            // 
            this.toolStripLabelRowCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabelRowCount.Name = "toolStripLabelRowCount";
            this.toolStripLabelRowCount.Size = new System.Drawing.Size(0, 22);
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.toolStrip);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(348, 25);
            this.panelTop.TabIndex = 13;
            // 
            // panelGrid
            // 
            this.panelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelGrid.Location = new System.Drawing.Point(0, 25);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new System.Drawing.Size(348, 241);
            this.panelGrid.TabIndex = 14;
            // 
            // tsbExport
            // 
            this.tsbExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExport.Image = ((System.Drawing.Image)(resources.GetObject("tsbExport.Image")));
            this.tsbExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExport.Name = "tsbExport";
            this.tsbExport.Size = new System.Drawing.Size(23, 22);
            this.tsbExport.Text = "Export";
            this.tsbExport.Click += new System.EventHandler(this.tsbExport_Click);
            // 
            // TaskListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 266);
            this.Controls.Add(this.panelGrid);
            this.Controls.Add(this.panelTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TaskListForm";
            this.Text = "Task List";
            this.Load += new EventHandler(this.OnLoad);
            this.FormClosing += new FormClosingEventHandler(this.OnClosing);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        private MesaApiUi _mesaApiUI;
        /// <summary>
        /// Main window that receives object lookups, scheduling requests and the calls that enable
        /// or disable its activity filter.
        /// </summary>
        private FenriNor _mainForm;
        /// <summary>
        /// Hidden filter control created in InitializeActivityFilter and used as the store of
        /// filter settings.
        /// </summary>
        private ActivityFilterCtrl _activityFilter;
        private bool _contextSet = false;
        /// <summary>
        /// Grid that loads, shows and deletes the activities; built in the constructor and placed
        /// in panelGrid.
        /// </summary>
        MesaUI.TabularView _tabularView;
        private IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton tsbRefresh;
        private ToolStripButton tsbCustomize;
        private ToolStripButton tsbSort;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButtonClose;
        private Panel panelTop;
        private Panel panelGrid;
        private ToolStripLabel toolStripLabelRowCount;
        private ToolStripButton tsbExport;
    }
}
