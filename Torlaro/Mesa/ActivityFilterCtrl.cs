/*
 * A WinForms user control that holds an activity list's filter: subtypes, priorities, inactive,
 * completed, selected users and a date range. It works in two tiers. The server fetch is described
 * by the dataHas* and currentDataHas* fields, which UpdateDataFlags captures just before each
 * fetch. The local DataView RowFilter is built by FilterData. A changed criterion calls
 * RefreshData only when the new filter asks for rows the cached fetch left out; otherwise
 * FilterData narrows the cached table. FilterChanged copies the matching rows into filteredDataSet
 * and raises ActivityChange, and APIToMesa patches both tables when single activities are put,
 * updated or deleted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using Infragistics.Win.Misc;
using MesaAdmin;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Summary description for ActivityFilterCtrl.
	/// </summary>
	public class ActivityFilterCtrl : System.Windows.Forms.UserControl
	{
		#region Enums

		#endregion Enums

		#region Audit Vars

		#endregion Audit Vars

		#region Local Vars
		/// <summary>
		/// Date range in force now. All adds no date clause in FilterData and no date bounds to the
		/// fetch; SelectDates uses curStartDate/curEndDate, and CustomRange uses the three custom*
		/// fields.
		/// </summary>
		private MesaUtilities.DateRange curDateRange = DateRange.All;
		/// <summary>
		/// The -1 casts mark "no custom range chosen yet". These fields are read only while
		/// curDateRange is CustomRange, and GetDateRangeCustom hands the same -1 values back
		/// otherwise.
		/// </summary>
		private CustomDateDirection customDateDirection = ((CustomDateDirection)(-1));
		private DateUnits customDateUnit = ((DateUnits)(-1));

		//timeless settings
		private bool _highPriority = false;
		/// <summary>
		/// The three priority flags do not filter by themselves; PrioritiesChanged turns them into
		/// priorityFilter and then refetches or refilters.
		/// </summary>
		private bool _mediumPriority = false;
		private bool _lowPriority = false;
		/// <summary>
		/// Snapshot of priorityFilter at the last fetch; null means the fetch asked for every
		/// priority, so any later priority choice is already in the cache.
		/// </summary>
		private List<int> dataHasPriorities = null;
		/// <summary>
		/// Live priority filter; null means all. AllPriorities also treats an empty list, or one
		/// with three or more entries, as all.
		/// </summary>
		internal List<int> priorityFilter = null;
		/// <summary>
		/// When set, FilterData and InitFilterFromSettings only fire a NOP change, and
		/// GetActivityDataFromServer reports success without calling the server.
		/// </summary>
		private bool _disconnected = false;
		private System.DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;
		/// <summary>
		/// Tells the host the filter settings should be saved. The ChangedSettings setter ignores
		/// writes while loading, but many methods here set the field directly.
		/// </summary>
		private bool changedSettings = false;
		/// <summary>
		/// Snapshot of subTypeFilter at the last fetch; null means every subtype was fetched.
		/// </summary>
		private List<int> dataHasSubTypes = null;
		/// <summary>
		/// Live subtype filter; null means all. AllSubTypes collapses it back to "all" when it is
		/// empty or holds maxSubTypes entries.
		/// </summary>
		internal List<int> subTypeFilter = null;
		/// <summary>
		/// Whether the last fetch included inactive rows (and, below, completed rows); checking
		/// those boxes forces a refetch only while these are false.
		/// </summary>
		private bool currentDataHasInactives = false;
		private bool currentDataHasCompleted = false;

		//filtered date range
		private string selectedUsers = string.Empty; //login user guid
		/// <summary>
		/// Besides the recurring checkbox, this decides whether the date range is written by
		/// GetFilterSettings, which saves it only when this is false.
		/// </summary>
		private bool calendarUsage = true;
		/// <summary>
		/// Becomes part of the settings root element name, activityfilter_{context}, so each
		/// context saves its own fragment.
		/// </summary>
		private string controlContext = "general";
		/// <summary>
		/// When false, FilterData adds no date clause even with a range selected; the fetch is
		/// still bounded by GetDateRange.
		/// </summary>
		private bool bDateRangeFilter = true;
		/// <summary>
		/// Count of every subtype, set in LoadControl; -1 switches off the count rule in
		/// AllSubTypes.
		/// </summary>
		private int maxSubTypes = -1;
		/// <summary>
		/// Range and bounds the last fetch used; DateFilterNeedsRefresh compares a newly chosen
		/// range against these.
		/// </summary>
		private DateRange dataHasDateRange = DateRange.All;
		private DateTime dataHasStartDate = DateTime.MinValue;
		private DateTime dataHasEndDate = DateTime.MinValue;
		/// <summary>
		/// Explicit bounds, meaningful only for SelectDates; every other range keeps them at
		/// MinValue.
		/// </summary>
		private DateTime curStartDate = DateTime.MinValue;
		private DateTime curEndDate = DateTime.MinValue;
		private int customDateAmount = 0;

		/// <summary>
		/// Starts true so that property setters and checkbox events fired during construction or
		/// settings load neither fetch nor filter; LoadControl and InitFilterFromSettings clear it.
		/// </summary>
		private bool loading = true;

		//data 
		private System.Data.DataSet localActivityDataSet = null;
		/// <summary>
		/// The "activities" table of the last fetch and the source of DataViewActivities;
		/// RefreshActivityData sets it to null before each fetch.
		/// </summary>
		private System.Data.DataTable localActivityDataSetTable = null;
		/// <summary>
		/// Built by FilterChanged only while ActivityChange has handlers. ObjectUpdated,
		/// DeletedObject and ObjectAddModified edit this set and the local set separately.
		/// </summary>
		public System.Data.DataSet filteredDataSet = null;
		public System.Data.DataTable filteredDataSetTable = null;
		/// <summary>
		/// RowFilter holds the expression FilterData builds, and Table is swapped on every fetch.
		/// </summary>
		public System.Data.DataView DataViewActivities = null;
		/// <summary>
		/// Both images are loaded in LoadControl.
		/// </summary>
		public Image ImageIndexAppointment = null;
		public Image ImageIndexTask = null;

		/// <summary>
		/// While true FilterData returns without touching the view.
		/// </summary>
		private bool avoidFilter = false;

		/// <summary>
		/// True only inside InitFilterFromSettings; FireActivityChange raises nothing while it is
		/// set.
		/// </summary>
		private bool initializing = false;

		/// <summary>
		/// Session set by SetMesaApi; every server call and schema lookup here goes through it.
		/// </summary>
		private MesaApiUi mesaApiUi = null;
		/// <summary>
		/// Keeps the slow-recurring question to at most one prompt per control instance.
		/// </summary>
		private bool warnedOnceOfSlowRecurring = false;

		#endregion Local Vars
		#region Events
		/// <summary>
		/// Raised by FireActivityChange with a MesaWorkEventArgs: NOP after a refilter or in
		/// disconnected mode, DELETE, UPDATE or UPDATE_ITEM after a row patch, and REFRESH before a
		/// manual refresh.
		/// </summary>
		public event ActivityChangeEventHandler ActivityChange;
		#endregion Events
		#region Public Properties
		public string Priorities
		{
			get 
			{
				// Joins priorityFilter as CSV, e.g. [1,3] gives "1,3"; a null filter gives an
				// empty string.
				StringBuilder sb = new StringBuilder();
				string priorities = string.Empty;
				if (priorityFilter != null)
				{
					sb.Length = 0;
					for (int i = 0; i < priorityFilter.Count; i++)
					{
						if (sb.Length > 0)
							sb.Append(",");
						sb.Append(priorityFilter[i]);
					}
					priorities = sb.ToString();
				}

				return priorities;
			}

		}//priorities

		public bool AllPriorities
		{
			get 
			{
				// With at most three priority flags in PrioritiesChanged, three or more entries
				// means nothing is excluded, so it counts as "all" just like null or empty.
				bool allPriorities = false;

				if(priorityFilter == null)
					allPriorities = true;
				else if (priorityFilter.Count == 0)
					allPriorities = true;
				else if(priorityFilter.Count >= 3)
					allPriorities = true;

				return allPriorities;
			}

		}//AllPriorities

		public bool HighPriority
		{
			get { return _highPriority;}
			set { _highPriority = value;}
		}

		public bool MediumPriority
		{
			get { return _mediumPriority; }
			set { _mediumPriority = value; }
		}

		public bool LowPriority
		{
			get { return _lowPriority; }
			set { _lowPriority = value; }
		}


		public bool Disconnected
		{
			get { return _disconnected;}
			set { _disconnected = value;}
		}

		/// <summary>
		/// show appoointments? MUST SET BEFORE ACTIVITIES RETRIEVED
		/// </summary>
		public bool Appointments
		{
			// Reports true whenever all subtypes are shown; the setter goes through CheckSubType,
			// which also refetches or refilters.
			get 
			{
				return SubTypeIsChecked((int)MesaSchema.ReservedSubType.Appointment); 
			}
			set 
			{
				CheckSubType((int)MesaSchema.ReservedSubType.Appointment, value);
			}
		}

		/// <summary>
		/// show tasks? MUST SET BEFORE ACTIVITIES RETRIEVED
		/// </summary>
		public bool Tasks
		{
			get 
			{
				return SubTypeIsChecked((int)MesaSchema.ReservedSubType.Task); 
			}

			set
			{
				this.CheckSubType((int)MesaSchema.ReservedSubType.Task, value);
			}
		}

		public bool ShowInactive
		{
			// The setter changes the checkbox, so its CheckedChanged handler runs and may refetch.
			get { return ultrachkShowInactiveActivity.Checked; }
			set { ultrachkShowInactiveActivity.Checked = value; }
		}


		public DateRange CurrentDateRange
		{
			get
			{
				return this.curDateRange;
			}
		}

		public DayOfWeek FirstDayOfWeek
		{
			get{return firstDayOfWeek;}
			set{firstDayOfWeek = value;}
		}

		#endregion Public Properties
		#region Public Vars
		public string XmlSettings = string.Empty;
		#endregion Public Vars
		
		#region Settings Properties
		/// <summary>
		/// selected user:view filter string of login guid
		/// </summary>
		public string SelectedUsers
		{
			get
			{
				return this.selectedUsers;
			}
			// Selected users are part of the server request rather than the local filter, so each
			// change refetches.
			set
			{
				this.selectedUsers = value;
				this.changedSettings = true;

				//retrieve data and filter
				this.RefreshData();
			}
		}//SelectedUsers

		public bool CalendarUsage
		{
			get { return this.calendarUsage; }
			set 
			{ 
				this.calendarUsage = value; 

				//employees do not see the recurring for calendar
				ultraChkShowRecurring.Visible = this.calendarUsage;
			}
		}
		public bool ChangedSettings
		{
			get 
			{
				return this.changedSettings; 
			}
			set 
			{ 
				// Ignored while loading, so checkbox events raised during settings load do not
				// mark the settings dirty.
				if(!loading)
					this.changedSettings = value; 
			}
		}
		public string ControlContext
		{
			get { return this.controlContext; }
			set { this.controlContext = value; }
		}
		public bool DateRangeFilter
		{
			get { return this.bDateRangeFilter; }
			set { this.bDateRangeFilter = value; }
		}
		public bool ShowCompleted
		{
			// As with ShowInactive, the setter fires the checkbox handler.
			get { return ultrachkShowCompletedActivity.Checked; }
			set { ultrachkShowCompletedActivity.Checked = value; }
		}
		#endregion Settings Properties
		private bool SubTypeIsChecked(int subType)
		{
			// In "all" mode every subtype counts as checked, which also keeps the null
			// subTypeFilter from being read.
			if(this.AllSubTypes)
				return true;
			return this.subTypeFilter.Contains(subType);
		}//SubTypeIsChecked

		/// <summary>
		/// Checking adds the subtype together with its children, from SubTypeArrayGet with
		/// GetSelfAndChildren, to the filter. Unchecking from "all" first expands the filter to
		/// every subtype, because a null list cannot have members removed, and then removes the
		/// subtype's family. Example: with all shown, unchecking Task leaves every id except Task
		/// and its children.
		/// </summary>
		private void CheckSubType(int subType, bool check)
		{
			bool changed = false;
			List<SchemaSubType> subTypesArray = null;

			if (check)
			{
				// In "all" mode a checked subtype is already included, so nothing changes and
				// nothing is refreshed.
				if(!this.AllSubTypes)
				{
					subTypesArray = mesaApiUi.Schema.SubTypeArrayGet(2, subType, MesaSchema.SubTypeDepth.GetSelfAndChildren, true);
					if(subTypesArray != null && subTypesArray.Count > 0)
					{
						for (int i = 0; i < subTypesArray.Count; i++)
						{
							if (!this.subTypeFilter.Contains(subTypesArray[i].Id))
								this.subTypeFilter.Add(subTypesArray[i].Id);
						}

						changed = true;
					}
				}//not all checked
			}
			else
			{
				//unchecked
				changed = true;

				subTypesArray = mesaApiUi.Schema.SubTypeArrayGet(2, subType, MesaSchema.SubTypeDepth.GetSelfAndChildren, true);
				// Expanding to the full list must happen before the removal loop, since null
				// stands for all.
				if (this.AllSubTypes)
				{
					//init the list and get rid of it because they re checking off activities
					List<SchemaSubType> subTypesAllList = mesaApiUi.Schema.SubTypeArrayGet(2, MesaSchema.SubTypeDepth.GetSelfAndChildren, false);
					if (subTypesAllList != null)
					{
						this.subTypeFilter = new List<int>(subTypesAllList.Count);
						for (int i = 0; i < subTypesAllList.Count; i++)
							this.subTypeFilter.Add(subTypesAllList[i].Id);
					}
				}

				if (this.subTypeFilter != null)
				{
					for (int i = 0; i < subTypesArray.Count; i++)
					{
						if (this.subTypeFilter.Contains(subTypesArray[i].Id))
							this.subTypeFilter.Remove(subTypesArray[i].Id);
					}
				}
			}

			// Collapses to null once the filter covers everything; e.g. unchecking the last shown
			// subtype leaves an empty list, and checking the last missing one reaches maxSubTypes.
			if(this.AllSubTypes) 
			{
                this.subTypeFilter = null;
				changed = true;
			}

			if (changed)
			{
				this.changedSettings = true;
				// A refetch is needed only if the last fetch lacked a subtype now wanted;
				// otherwise refiltering the cache is enough.
				if(this.SubTypeNeedsRefresh())
					this.RefreshData();
				else
					this.FilterData();
			}
		}//CheckSubType


		public bool AllSubTypes
		{
			get 
			{
				bool bAll = false;

				// Null, empty, or a count of at least maxSubTypes (once known) all mean no subtype
				// clause in the fetch or the RowFilter.
				if (subTypeFilter == null)
					bAll = true;
				else if (subTypeFilter.Count == 0)
					bAll = true;
				else if (maxSubTypes >= 0 && subTypeFilter.Count >= maxSubTypes)
					bAll = true;

				return bAll;
			}
		}//AllSubTypes

		public bool ShowFilterControl
		{
			get 
			{ 
				// The expanded state is read back from the height. With the designer values,
				// expanded is 124+14+4 = 142 and collapsed is 18+23+4 = 45, since
				// btnShowFilters.Top is relative to groupBox3; only 142 exceeds the marker's top
				// of 124.
				return this.Height > (ultraLabelBottomMarker.Top); 
			}
			set
			{
				if (value)
				{
					btnShowFilters.Text = "Hide Filter ";
					this.Height = ultraLabelBottomMarker.Top + ultraLabelBottomMarker.Height + 4;
				}
				else
				{
					btnShowFilters.Text = "Show Filter ";
					this.Height = btnShowFilters.Top + btnShowFilters.Height + 4;
				}
			}
		}//ShowFilterControl

		public ActivityFilterCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			
			InitializeComponent();
		}//ctor

		private void ActivityFilterCtrl_Load(object sender, System.EventArgs e)
		{
		}//ActivityFilterCtrl_Load

		/// <summary>
		/// Runs only with a logged-in session. It resets the range to All, caches the subtype count
		/// for AllSubTypes, loads the images, and runs FloatActivities, which may show a dialog. It
		/// fetches nothing itself; clearing loading at the end is what lets later RefreshData and
		/// FilterData calls work.
		/// </summary>
		private void LoadControl()
		{
			if (mesaApiUi != null && mesaApiUi.LoggedIn)
			{
				this.loading = true;

				firstDayOfWeek = this.mesaApiUi.FirstDayOfWeek;

				//VTS 15 lower default since month for everyone default performs poorly
				curDateRange = DateRange.All; 

				//set max subtypes fresh
				List<SchemaSubType> subTypesArray = mesaApiUi.Schema.SubTypeArrayGet(2, MesaSchema.SubTypeDepth.GetSelfAndChildren, false);
				if (subTypesArray != null)
					this.maxSubTypes = subTypesArray.Count;

				this.SetActivityCount();

				ImageIndexAppointment = mesaApiUi.ImageManager.GetImage("Appointment", ImageSize.Size16);
				ImageIndexTask = mesaApiUi.ImageManager.GetImage((int)MesaSchema.ReservedSubType.Task, ImageSize.Size16);

				FloatActivities(this.mesaApiUi);

				this.loading = false;
			}
		}//LoadControl

		public void SetMesaApi(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;

			// This reads mesaApiUi before LoadControl's own null check, so the argument must not
			// be null.
			firstDayOfWeek = this.mesaApiUi.FirstDayOfWeek;

			this.LoadControl();
		}//SetMesaApi

		public void GetFilterPriorities(ref StringBuilder sb)
		{
            // Appends OR-joined equality clauses, e.g. [2,3] gives " priority = 2  OR  priority =
            // 3 ". For Priority.None it also adds "priority IS NULL OR", so rows with no stored
            // priority match too. A non-empty builder gets an OR before the first clause, so
            // FilterData passes an empty one.
            if (!this.AllPriorities)
            {
                for (int i = 0; i < priorityFilter.Count; i++)
                {
                    if (sb.Length > 0)
                        sb.Append(" OR ");

                    if (priorityFilter[i] == (int)MesaSchema.Priority.None)
                        sb.Append(" priority IS NULL OR ");
                    sb.AppendFormat(" priority = {0} ", priorityFilter[i]);
                }//for
            }//AllPriorities
		}//GetFilterPriorities

       

        /// <summary>
        /// Builds the DataView RowFilter: the subtype OR-group and the priority OR-group in
        /// parentheses, then the inactive, completed and date clauses, all joined by AND. Example:
        /// subtypes [5], priorities [1], inactive and completed hidden, range All gives roughly "(
        /// subtype = 5 ) AND ( priority = 1 ) AND ( inactive IS NULL OR inactive = 0 ) AND
        /// completiondate IS NULL". The count label and FilterChanged follow.
        /// </summary>
        public void FilterData()
        {

            if (this._disconnected)
                this.FireActivityChange(MesaWorkType.NOP, null);
            else
            {
                // A loading control or one with avoidFilter set leaves the view as it is.
                if (loading || avoidFilter)
                    return;

                if (localActivityDataSet == null)
                    return;
                // The fetch returned no activities table, so there is nothing to filter; the user
                // gets a message and the view is left unchanged.
                if (!localActivityDataSet.Tables.Contains("activities"))
                {
                    MesaUtils.ShowErrMsg("No tasks were retrieved from the server.  Nothing to show.");
                    return;
                }

                StringBuilder sb = new StringBuilder(255);
                StringBuilder sbAnd = new StringBuilder(255);
                StringBuilder sbPri = new StringBuilder(255);

                //append the types
                this.GetFilterSubTypes(ref sbAnd);

                //append the priorities
                this.GetFilterPriorities(ref sbPri);

                // The parentheses keep each OR group from binding with the ANDs that follow.
                if (sbAnd.Length > 0 && sbPri.Length > 0)
                    sb.AppendFormat("( {0} ) AND ( {1} )", sbAnd.ToString(), sbPri.ToString());
                else if (sbAnd.Length > 0)
                    sb.AppendFormat("( {0} ) ", sbAnd.ToString());
                else if (sbPri.Length > 0)
                    sb.AppendFormat("( {0} ) ", sbPri.ToString());

                //inactive
                if (!ultrachkShowInactiveActivity.Checked)
                {
                    if (sb.Length > 0)
                        sb.Append(" AND ");
                    sb.Append(" ( inactive IS NULL OR inactive = 0 )");
                }

                //trivial but well
                if (!ultrachkShowCompletedActivity.Checked)
                {
                    if (sb.Length > 0)
                        sb.Append(" AND ");
                    sb.Append(" completiondate IS NULL ");
                }

                if (this.bDateRangeFilter)
                {
                    // sbAnd is reused as scratch space for the date clause once the subtype part
                    // has been copied into sb.
                    sbAnd.Length = 0;
                    if (GetTimes(ref sbAnd))
                    {
                        if (sb.Length > 0)
                            sb.Append(" AND ");
                        sb.Append(sbAnd.ToString());
                    }
                }//bDateRangeFilter

                // Assigning RowFilter re-evaluates the view at once, so SetActivityCount below
                // sees the new visible count.
                this.DataViewActivities.RowFilter = sb.ToString();

                SetActivityCount(); //update the total record count

                this.FilterChanged();
            }//!this._disconnected

        }//FilterData

        /// <summary>
        /// Fetches again and then refilters, with a wait cursor for the synchronous server call. A
        /// non-empty error string shows a message and skips FilterData.
        /// </summary>
        public void RefreshData()
		{			
			Cursor.Current = Cursors.WaitCursor;

            string errors = RefreshActivityData();
			Cursor.Current = Cursors.Default;
			if(errors.Length > 0)
			{
				Cursor.Current = Cursors.Default;
        		MesaUtils.ShowFormatedErrMsg("Unable to properly retrieve activity data from the server.", errors);
			}
			else
                this.FilterData();

			Cursor.Current = Cursors.Default;
		}//RefreshData

        private string RefreshActivityData()
		{
			string errors = string.Empty;

			// Nothing is fetched while loading, so setters and checkbox events during setup cost
			// no server calls.
			if(this.loading)
				return errors;

			if(localActivityDataSet == null)
				localActivityDataSet = new DataSet("ActivityList");

			if (DataViewActivities == null)
				DataViewActivities = new DataView();

			// The view is detached and the old tables cleared before fetching, so SetActivityCount
			// shows "Ready to retrieve" if no activities table comes back.
			DataViewActivities.Table = null;
			localActivityDataSet.Tables.Clear();
			this.localActivityDataSetTable = null;

			if(localActivityDataSet != null && mesaApiUi != null)
			{
				//watch
				this.UpdateDataFlags();

				this.ultralblCount.Text = "Retrieving activity data...";
				ultralblCount.Refresh();
				this.Refresh();

				if(this.GetActivityDataFromServer())
				{
					if(this.localActivityDataSet.Tables.Contains("activities"))
					{
						try
						{
							this.localActivityDataSetTable = this.localActivityDataSet.Tables["activities"];
							// Adds an empty byte-array recurrenceobject column when the server
							// table lacks one, so code reading that column finds it; the key set
							// below enables Rows.Find. Exceptions in this block are swallowed.
							if(!this.localActivityDataSetTable.Columns.Contains("recurrenceobject"))
								this.localActivityDataSetTable.Columns.Add("recurrenceobject", System.Type.GetType("System.Byte[]"));
							this.DataViewActivities.Table = this.localActivityDataSetTable;

							if (this.localActivityDataSetTable != null)
								this.VerifyPrimaryKey(this.localActivityDataSetTable);
						}
						catch
						{
						}
					}//is for real
				}//if got for real				
				this.ultralblCount.Text = "Completed retrieving activity data...";
				ultralblCount.Refresh();
			}//live

			return errors;
		}//RefreshActivityData

		private void VerifyPrimaryKey(DataTable dt)
		{
			// Keys the table on objectid only when no key exists yet; Rows.Find in
			// GetLocalActivityRow and GetFilteredActivityRow needs this key. Setting Unique and
			// AllowDBNull=false throws if the column already holds duplicates or nulls.
			if(dt != null)
			{
				if(dt.PrimaryKey == null || dt.PrimaryKey.Length == 0)
				{
					//setup the primary to the objectid only
					if(dt.Columns.Contains("objectid"))
					{
						DataColumn dc = dt.Columns["objectid"];
						dc.AllowDBNull = false;
						dc.Unique = true;
						dt.PrimaryKey = new DataColumn[]{dc};
					}
				}
			}//dt
		}//VerifyPrimaryKey
		/// <summary>
		/// locally defaulted CSV subtype list
		/// </summary>
		public string Subtypes
		{
			get 
			{
				// The same CSV form as Priorities: [4,9] gives "4,9", and null gives an empty
				// string.
				StringBuilder sb = new StringBuilder();
				string types = string.Empty;

				if (subTypeFilter != null)
				{
					sb.Length = 0;
					for (int i = 0; i < subTypeFilter.Count; i++)
					{
						if (sb.Length > 0)
							sb.Append(",");
						sb.Append(subTypeFilter[i]);
					}
					types = sb.ToString();
				}

				return types;
			}
		}//Subtypes

		private bool GetActivityDataFromServer()
		{
			// In disconnected mode this returns success without a request.
			if(this._disconnected)
				return true;

			StringBuilder sb = new StringBuilder();
			string dataHasSubTypesCsv = string.Empty;
			string dataHasPrioritiesCsv = string.Empty;
			string errors;

			// Null snapshots become empty CSV strings, which the request receives for "all".
			if (dataHasSubTypes != null)
			{
				sb.Length = 0;
				for (int i = 0; i < dataHasSubTypes.Count; i++)
				{
					if (sb.Length > 0)
						sb.Append(",");
					sb.Append(dataHasSubTypes[i]);
				}
				dataHasSubTypesCsv = sb.ToString();
			}

			dataHasPrioritiesCsv = string.Empty;
			if (dataHasPriorities != null)
			{
				sb.Length = 0;
				for (int i = 0; i < dataHasPriorities.Count; i++)
				{
					if (sb.Length > 0)
						sb.Append(",");
					sb.Append(dataHasPriorities[i]);
				}
				dataHasPrioritiesCsv = sb.ToString();
			}

            // The request window is widened by one day on each side, e.g. day 10 to day 16 asks
            // for day 9 to day 17. MinValue (unbounded) is left alone, as is an end of MaxValue,
            // because AddDays past either limit would throw.
            DateTime startReqDate = dataHasStartDate;
            DateTime endReqDate = dataHasEndDate;
            if (startReqDate != DateTime.MinValue)
            {
                startReqDate = startReqDate.AddDays(-1);
            }
            if (endReqDate != DateTime.MinValue && endReqDate != DateTime.MaxValue)
            {
                endReqDate = endReqDate.AddDays(1);
            }
            Cursor.Current = Cursors.WaitCursor;
            errors = mesaApiUi.ActivitiesGet(out localActivityDataSet, currentDataHasInactives, currentDataHasCompleted, this.selectedUsers,
												dataHasSubTypesCsv, dataHasPrioritiesCsv, startReqDate, endReqDate);
			Cursor.Current = Cursors.Default;
			// Errors are shown here and the result reports success only for an empty error string.
			if(!string.IsNullOrEmpty(errors))
				MesaUtils.ShowErrMsg(errors);

			return string.IsNullOrEmpty(errors);
		}//GetActivityDataFromServer

		private void UpdateDataFlags()
		{
			// Records what the coming fetch will contain. The lists are copied so that later edits
			// to the live filters do not change this record of the cache.
			this.currentDataHasInactives = ultrachkShowInactiveActivity.Checked;
			this.currentDataHasCompleted = ultrachkShowCompletedActivity.Checked;

			if(this.AllPriorities)
				this.dataHasPriorities = null;
			else
				this.dataHasPriorities = new List<int>(this.priorityFilter);

			if(this.AllSubTypes)
				this.dataHasSubTypes = null;
			else
				this.dataHasSubTypes = new List<int>(this.subTypeFilter);

			this.dataHasDateRange = this.curDateRange;
			this.GetDateRange(out dataHasStartDate, out dataHasEndDate);
		}//UpdateDataFlags

		private bool PriorityNeedsRefresh()
		{
			// A last fetch with every priority (null) never needs a refetch. Otherwise a refetch
			// is needed when all are now wanted, or any wanted priority is missing: fetched [3]
			// and now [2,3] refetches, while now [3] only refilters.
			bool refresh = false;

			if(this.dataHasPriorities != null)
			{
				if(this.AllPriorities)
					refresh = true;
				else
				{
					for (int i = 0; i < this.priorityFilter.Count; i++)
					{
						if(!this.dataHasPriorities.Contains(priorityFilter[i]))
						{
							refresh = true;
							break;
						}
					}
				}
			}

			return refresh;
		}//PriorityNeedsRefresh

		/// <summary>
		/// The priority flags were switched (the ribbon's buttons): the live filter takes the
		/// priorities switched on, then the data is fetched again or filtered, as for a subtype.
		/// </summary>
		internal void PrioritiesChanged()
		{
			// Rebuilt from the three flags in order low, medium, high; all three set, or none set,
			// collapses to null.
			this.priorityFilter = new List<int>();
			if (_lowPriority)
				this.priorityFilter.Add((int)MesaSchema.Priority.Low);
			if (_mediumPriority)
				this.priorityFilter.Add((int)MesaSchema.Priority.Medium);
			if (_highPriority)
				this.priorityFilter.Add((int)MesaSchema.Priority.High);
			if (this.AllPriorities)
				this.priorityFilter = null;

			this.changedSettings = true;
			if (this.PriorityNeedsRefresh())
				this.RefreshData();
			else
				this.FilterData();
		}//PrioritiesChanged

		private bool SubTypeNeedsRefresh()
		{
			// Same rule as PriorityNeedsRefresh: fetched [4] and now [4,9] refetches, while [4]
			// alone refilters, and an all-subtype fetch never refetches.
			bool refresh = false;

			if(this.dataHasSubTypes != null)
			{
				if(this.AllSubTypes)
					refresh = true;
				else
				{
					for (int i = 0; i < this.subTypeFilter.Count; i++)
					{
						if (!this.dataHasSubTypes.Contains(subTypeFilter[i]))
						{
							refresh = true;
							break;
						}
					}
				}
			}

			return refresh;
		}//SubTypeNeedsRefresh

		private bool DateFilterNeedsRefresh()
		{
			// Only a date-bounded last fetch can be too narrow. A refetch is needed when the new
			// range starts earlier or ends later; switching to All yields MinValue bounds, and
			// that earlier start forces a refetch.
			bool refresh = false;
			DateTime start = DateTime.MinValue;
			DateTime end = DateTime.MinValue;

			if (this.dataHasDateRange != DateRange.All)
			{
				this.GetDateRange(out start, out end);
				if(this.dataHasStartDate > start || this.dataHasEndDate < end)
					refresh = true;
			}

			return refresh;
		}//DateFilterNeedsRefresh

		private bool GetTimes(ref StringBuilder sb)
		{
			bool bFilter = false;

			// An overlap test: an activity matches when it starts on or before the range end and
			// ends on or after the range start. With a day 1 to day 7 range, an activity from day
			// 0 to day 2 matches. The "s" sortable format inside # delimiters is the DataView date
			// literal form.
			if (this.curDateRange != DateRange.All)
			{
				DateTime startDate = DateTime.MinValue;
				DateTime endDate = DateTime.MinValue;
				this.GetDateRange(out startDate, out endDate);
				sb.AppendFormat(" ( startdate <= #{0}# AND enddate >= #{1}# ) ", 
								endDate.ToString("s"), startDate.ToString("s"));
				bFilter = true;
			}

			return bFilter;
		}//GetTimes

		public void GetFilterSubTypes(ref StringBuilder sb)
		{
			// Appends " subtype = 4  OR  subtype = 9 " style clauses, and nothing at all in "all"
			// mode.
			if (!this.AllSubTypes)
			{
				for (int i = 0; i < subTypeFilter.Count; i++)
				{
					if (sb.Length > 0)
						sb.Append(" OR ");
					sb.AppendFormat(" subtype = {0} ", subTypeFilter[i]);
				}
			}
		}//GetFilterSubTypes

        private void chkListBoxTypes_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.FilterData();		
		}//chkListBoxTypes_MouseUp

		private void FilterCriteriaChanged(object sender, System.EventArgs e)
		{
			// Refilters only; going through the ChangedSettings property means a change made while
			// loading is not marked dirty.
			this.FilterData();
			ChangedSettings = true;
		}//FilterCriteriaChanged

		private void ultrachkPriority_CheckedChanged(object sender, System.EventArgs e)
		{

		}//ultrachkPriority_CheckedChanged

		private void ultrachkShowInactiveActivity_CheckedChanged(object sender, System.EventArgs e)
		{
			// Showing inactive rows needs a refetch only when the cache was fetched without them;
			// hiding them, or showing rows already cached, just refilters.
			if (this.ultrachkShowInactiveActivity.Checked && !currentDataHasInactives)
				this.RefreshData();
			else
				this.FilterData();

			ChangedSettings = true;
		}//ultrachkShowInactiveActivity_CheckedChanged


		private void SetActivityCount()
        {
            // Shows "Ready" when no table is attached. Otherwise it shows the table total and the
            // view count, e.g. "Total Activities: 120  Showing after Filters: 35". Refresh paints
            // the label at once, since the surrounding work blocks the UI thread.
            string strCount = string.Empty;
            if (this.DataViewActivities == null || this.DataViewActivities.Table == null)
                strCount = "  Ready to retrieve activities.";
            else
            {
                int dvRecCount = this.DataViewActivities.Count;
                int tableRecCount = this.DataViewActivities.Table.Rows.Count;
                if (tableRecCount > 0)
                    strCount = string.Format("Total Activities: {0}  Showing after Filters: {1}", tableRecCount, dvRecCount);
                else
                    strCount = string.Format("Total Activity: 0");
            }
			ultralblCount.Text = strCount;
			ultralblCount.Refresh();
		}//SetActivityCount
		private void SetFromSettingsSubTypes(string settingsVal)
		{
			// Parses a saved CSV of subtype ids. An entry of 0 means "all" and stops with a null
			// filter, and negative results are skipped; e.g. "4,9" gives [4,9] and "4,0" gives
			// null. A list that covers every subtype collapses to null, and exceptions are
			// swallowed.
			try
			{
				this.subTypeFilter = null;
				if (settingsVal.Length > 0)
				{
					int top = -1;
					string[] subtypeArray = settingsVal.Split(new char[] { ',' });
					if (subtypeArray != null && subtypeArray.Length > 0)
					{
						this.subTypeFilter = new List<int>(subtypeArray.Length);
						for (int i = 0; i < subtypeArray.Length; i++)
						{
							top = MesaUtilsBase.ParseInteger(subtypeArray[i], -1);
							if (top == 0)
							{
								this.subTypeFilter = null;
								break;
							}
							else if (top > 0)
								this.subTypeFilter.Add(top);
						}

						if(this.AllSubTypes)
							this.subTypeFilter = null;
					}
				}
			}
			catch {}
		}//SetFromSettingsSubTypes

		private void SetFromSettingsPriorities(string settingsVal)
		{
			// Unlike subtypes, 0 is kept here and an entry parsing to -1 ends with a null filter.
			// E.g. "1,2" gives [1,2], while "1,2,3" reaches three entries and AllPriorities turns
			// it into null.
			try
			{
				this.priorityFilter = null;
				if (settingsVal.Length > 0)
				{
					int top = -1;
					string[] priorityArray = settingsVal.Split(new char[] { ',' });
					if (priorityArray != null && priorityArray.Length > 0)
					{
						this.priorityFilter = new List<int>(priorityArray.Length);
						for (int i = 0; i < priorityArray.Length; i++)
						{
							top = MesaUtilsBase.ParseInteger(priorityArray[i], -1);
							if (top == -1)
							{
								this.priorityFilter = null;
								break;
							}
							else if(top >= 0)
								this.priorityFilter.Add(top);
						}

						if(this.AllPriorities)
							this.priorityFilter = null;
					}
				}
			}
			catch {}
		}//SetFromSettingsPriorities
		public string GetFilterSettings(ref string settingsXmlFragment)
		{
			// Writes the settings as XML into a memory stream, then reads back the root element
			// with ReadOuterXml, so the returned fragment has no XML declaration. Empty subtypes
			// or priorities elements stand for "all", matching the readers above. When not logged
			// in, a message is shown and an empty error string is returned.
			string errors = string.Empty;
			settingsXmlFragment = string.Empty;

			if (mesaApiUi == null || !mesaApiUi.LoggedIn)
			{
				MesaUtilities.MesaUtils.ShowErrMsg("ERROR:  Not logged into a Mesa server.\r\n\r\nUnable to set the last used settings.");
				return errors;
			}

            UTF8Encoding enc = new UTF8Encoding(false);
			StringBuilder sb = new StringBuilder(1024);
			MemoryStream ms = new MemoryStream();
			XmlTextWriter w = new XmlTextWriter(ms, enc);
			try
			{
				w.Formatting = System.Xml.Formatting.Indented;
				w.WriteStartDocument(true);
				w.WriteStartElement(string.Format("activityfilter_{0}",this.controlContext));

				if (!this.AllSubTypes)
				{
					for (int i = 0; i < subTypeFilter.Count; i++)
					{
						if (sb.Length > 0)
							sb.Append(",");
						sb.Append(subTypeFilter[i]);
					}
				}
				w.WriteElementString("subtypes", sb.ToString());

				sb.Length = 0;
				if (!this.AllPriorities)
				{
					for (int i = 0; i < priorityFilter.Count; i++)
					{
						if (sb.Length > 0)
							sb.Append(",");
						sb.Append(priorityFilter[i]);
					}
				}
				w.WriteElementString("priorities", sb.ToString());

				w.WriteElementString("showinactive", this.ultrachkShowInactiveActivity.Checked ? "1" : "0");
				w.WriteElementString("showcomplete", this.ultrachkShowCompletedActivity.Checked ? "1" : "0");
				w.WriteElementString("showtimeless", "0");
				w.WriteElementString("selectedusers", this.selectedUsers);

				//2006.07.16 - VTS 37 date range was not saved
				if (!this.calendarUsage)
				{
					// The range is stored as its enum number; SelectDates adds both bounds through
					// DateTime.ToString(), and CustomRange adds direction, amount and unit.
					int drSel = (int)this.curDateRange;
					w.WriteElementString("daterangeselected", drSel.ToString());
					if (this.curDateRange == DateRange.SelectDates)
					{
						w.WriteElementString("daterangestartdate", this.curStartDate.ToString());
						w.WriteElementString("daterangeenddate", this.curEndDate.ToString());
					}
					else if (this.curDateRange == DateRange.CustomRange)
					{
						int iDir = (int)this.customDateDirection;
						int iUnit = (int)this.customDateUnit;
						w.WriteElementString("customdaterangedirection", iDir.ToString());
						w.WriteElementString("customdaterangeamount", this.customDateAmount.ToString());
						w.WriteElementString("customdaterangeunit", iUnit.ToString());
					}
				}
				w.WriteElementString("filterctrlshowing", this.ShowFilterControl ? "1" : "0");

				w.WriteEndElement();
				// The writer is flushed before rewinding so the reader sees all buffered output.
				w.Flush();
				ms.Position = 0;
				System.Xml.XmlTextReader xmlReader = new XmlTextReader(ms);
				xmlReader.MoveToContent();
				settingsXmlFragment = xmlReader.ReadOuterXml();

				w.Close();
			}
			catch (Exception ex)
			{
				errors = "ERROR:  Unable to properly create XML file for the activity filter settings.\r\n\r\nReason: " + ex.Message;
			}
			finally
			{
				if (w != null) 
					w.Close();
			}

			return errors;
		}//GetFilterSettings

		public void InitFilterFromSettings()
		{
			// Both filters are cleared first, so an element missing from the XML means "all".
			this.initializing = true;
			//clear off any stale data
			this.priorityFilter = null;
			this.subTypeFilter = null;

			if (mesaApiUi == null || !mesaApiUi.LoggedIn)
			{
				this.initializing = false;
				return;
			}

			// While loading, setting the checkboxes below runs their handlers but neither fetches,
			// filters nor marks the settings changed; fetching is left to a later RefreshData.
			this.loading = true;

			//settings included?
			string errors = string.Empty;
			// Strings of ten characters or fewer are treated as no settings. Elements are matched
			// by name at any depth and the root name is not checked.
			if (XmlSettings.Length > 10)
			{
				string val = string.Empty;
				XmlTextReader r = new XmlTextReader(new MemoryStream(Encoding.UTF8.GetBytes(this.XmlSettings)));
				r.DtdProcessing = DtdProcessing.Prohibit;
				r.MoveToContent();
				// MoveToContent positions on the root, and each Read then steps through its
				// descendants.
				while(r.Read())
				{	
					if(r.NodeType == XmlNodeType.Element)
					{
						switch (r.Name)
						{
							case "filterctrlshowing":
								val = r.ReadString();
								this.ShowFilterControl = ("1" == val);
								break;
							case "subtypes":
								val = r.ReadString();
								SetFromSettingsSubTypes(val);
								break;
							case "priorities":
								val = r.ReadString();
								SetFromSettingsPriorities(val);
								break;
							case "showinactive":
								val = r.ReadString();
								this.ultrachkShowInactiveActivity.Checked = ("1" == val);
								break;
							case "showcomplete":
								val = r.ReadString();
								this.ultrachkShowCompletedActivity.Checked = ("1" == val);
								break;
							case "selectedusers":
								val = r.ReadString();
								this.selectedUsers = val;
								break;
							case "daterangeselected":
							case "daterangestartdate":
							case "daterangeenddate":
							case "customdaterangedirection":
							case "customdaterangeamount":
							case "customdaterangeunit":
								val = r.ReadString();
								SetFromSettingsDateRange(r.Name, val);
								break;
							default:
								break;
						}//end case
					}
				}//while reading
				r.Close();
			}//there are settings

			this.loading = false;
			this.initializing = false;

			if(this._disconnected)
				this.FireActivityChange(MesaWorkType.NOP, null);
		}//InitFilterFromSettings

		private void SetFromSettingsDateRange(string settingsKey, string settingsVal)
		{
			// A negative parse leaves the range, direction or unit as it was, while the amount is
			// stored without that check.
			int top = 0;
			switch (settingsKey.ToLower())
			{
				case "daterangeselected":
					top = MesaUtilities.MesaUtilsBase.ParseInteger(settingsVal, -1);
					if (top >= 0)
						this.curDateRange = (MesaUtilities.DateRange)top;
					break;
				case "daterangestartdate":
					this.curStartDate = MesaUtilsBase.ParseDate(settingsVal);
					break;
				case "daterangeenddate":
					this.curEndDate = MesaUtilsBase.ParseDate(settingsVal);
					break;
				case "customdaterangedirection":
					top = MesaUtilities.MesaUtilsBase.ParseInteger(settingsVal, -1);
					if (top >= 0)
						this.customDateDirection = (CustomDateDirection)top;
					break;
				case "customdaterangeamount":
					top = MesaUtilities.MesaUtilsBase.ParseInteger(settingsVal,-1);
					this.customDateAmount = top;
					break;
				case "customdaterangeunit":
					top = MesaUtilities.MesaUtilsBase.ParseInteger(settingsVal, -1);
					if (top >= 0)
						this.customDateUnit = (DateUnits)top;
					break;
				default:
					break;
			}//switch xml key
		}//SetFromSettingsDateRange

		/// <summary>
		/// VTS default new record query need this
		/// hand the caller a kosher new activity to use
		/// </summary>
		public bool GetNewLocalActivityRow(ref DataRow dr)
		{
			// The row from NewRow has the activities schema but is not yet in the table;
			// ObjectAddModified adds it after filling it.
			bool isUsable = false;

			if (this.localActivityDataSet == null)
			{
				MesaUtilities.MesaUtils.ShowErrMsg("ERROR:  Activities have not been retrieved from the server.\r\n\r\nUnable to continue.");
				return isUsable;
			}

			//add to the local data adapater source
			if (!this.localActivityDataSet.Tables.Contains("activities"))
			{
				MesaUtilities.MesaUtils.ShowErrMsg("ERROR:  Invalid local activity table.\r\n\r\nUnable to create a new activity in the local data store.");
				return isUsable;
			}

			//verify that it was created and added correctly to data source
			dr = this.localActivityDataSet.Tables["activities"].NewRow();
			isUsable = (dr != null);

			return isUsable;
		}//GetNewLocalActivityRow

		public bool GetNewFilteredActivityRow(ref DataRow dr)
		{
			// The filtered set exists only after FilterChanged has run with a listener attached,
			// so before that this shows an error.
			bool isUsable = false;

			if (this.filteredDataSet == null || !filteredDataSet.Tables.Contains("activities"))
			{
				MesaUtilities.MesaUtils.ShowErrMsg("ERROR:  Invalid filtered activity table.\r\n\r\nUnable to create a new activity.");
				return isUsable;
			}

			//verify that it was created and added correctly to data source
			dr = this.filteredDataSet.Tables["activities"].NewRow();
			isUsable = (dr != null);

			return isUsable;
		}//GetNewFilteredActivityRow

		private DataRow GetLocalActivityRow(Guid mesaObjId)
		{
			// Finds a row by objectid through Rows.Find. It returns null for Guid.Empty or when no
			// activities table is cached, and makes sure the key exists before searching.
			DataRow dr = null;

			if(mesaObjId != Guid.Empty
				&& this.localActivityDataSet != null 
				&& this.localActivityDataSet.Tables.Count > 0
				&& this.localActivityDataSet.Tables.Contains("activities"))
			{
				object [] objKey = new object[1];
				objKey[0] = mesaObjId;
				DataTable dt = this.localActivityDataSet.Tables["activities"];

				//VTS 18 used to search on the guid column name but that did not catch when the camelcase was not used
				this.VerifyPrimaryKey(dt);
				dr = dt.Rows.Find(objKey);
			}

			return dr;
		}//GetLocalActivityRow

		private DataRow GetFilteredActivityRow(Guid mesaObjId)
		{
			// Same lookup against the filtered copy.
			DataRow dr = null;

			if (this.filteredDataSetTable != null && mesaObjId != Guid.Empty && this.filteredDataSet != null)
			{
				object [] objKey = new object[1];
				objKey[0] = mesaObjId;

				//VTS 18 used to search on the guid column name but that did not catch when the camelcase was not used
				this.VerifyPrimaryKey(this.filteredDataSetTable);
				dr = this.filteredDataSetTable.Rows.Find(objKey);
			}

			return dr;
		}//GetFilteredActivityRow
        #region Abstract Connector


		/// <summary>
		/// Synchronized locks on this instance, so notifications arriving on several threads are
		/// handled one at a time. PUT and UPDATE_ITEM refetch one object and upsert it, UPDATE
		/// patches name, subtype and inactive, and DELETE removes it. PUT and UPDATE act only on
		/// activity object types, and the count label is refreshed after every call, even for
		/// events this method skips.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void APIToMesa(object sender, System.EventArgs e)
		{
			if (e != null && e is MesaWorkEventArgs)
			{
				MesaWorkEventArgs mesaEvent = (MesaWorkEventArgs)e;
				NameGuidTypeChange objChange = null;
                switch (mesaEvent.WorkType)
                {
                    case MesaWorkType.PUT:
                        objChange = mesaEvent.Data as MesaUtilities.NameGuidTypeChange;
                        if (objChange != null && objChange.NameType != null &&
                                (objChange.NameType.Type == (int)MesaSchema.ObjectType.Activity || 
                                objChange.NameType.Type == (int)MesaSchema.ObjectType.Activities))
                            this.ObjectAddModified(objChange.NameType.GuidId);
                        break;
                    case MesaWorkType.DELETE:
					if (mesaEvent.Data != null && mesaEvent.Data is Guid)
						this.DeletedObject((Guid)mesaEvent.Data);
					break;
                case MesaWorkType.UPDATE:
					objChange = mesaEvent.Data as MesaUtilities.NameGuidTypeChange;
					if (objChange != null && objChange.NameType != null &&
							(objChange.NameType.Type == (int)MesaSchema.ObjectType.Activity || 
							objChange.NameType.Type == (int)MesaSchema.ObjectType.Activities))
						this.ObjectUpdated(objChange);
					break;
				case MesaWorkType.UPDATE_ITEM:
					if (mesaEvent.Data != null && mesaEvent.Data is Guid)
						this.ObjectAddModified((Guid)mesaEvent.Data);
					break;
				default:
					break;
				}//switch
			}//MesaWorkEventArgs

            this.SetActivityCount();

		}//APIToMesa

		private void DeletedObject(Guid mesaObjId)
		{
			// Removes the row from both tables and commits. The DELETE event is fired even when
			// neither table held the row.
			if(mesaObjId != Guid.Empty)
			{
				DataRow dr = GetLocalActivityRow(mesaObjId);
				if (dr != null)
				{
					this.localActivityDataSetTable.Rows.Remove(dr);
					this.localActivityDataSetTable.AcceptChanges();
				}

				dr = this.GetFilteredActivityRow(mesaObjId);
				if (dr != null)
				{
					this.filteredDataSetTable.Rows.Remove(dr);
					this.filteredDataSetTable.AcceptChanges();
				}

                this.FireActivityChange(MesaWorkType.DELETE, mesaObjId);
			}//guid
		}//DeletedObject

		private void ObjectUpdated(MesaUtilities.NameGuidTypeChange nameTypeChange)
		{
			// Only fields flagged as changed and actually different are written, and AcceptChanges
			// leaves the row Unchanged. The filtered copy is patched the same way but not
			// re-tested against the filter, so it keeps a row that no longer matches until the
			// next FilterData.
			if(nameTypeChange.NameType.GuidId != Guid.Empty)
			{
				//change name and inactive on applicable activity
				DataRow dr = GetLocalActivityRow(nameTypeChange.NameType.GuidId);
				bool update = false;
				if(dr != null)
				{
					//NAME
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.Name) && !dr["name"].Equals(nameTypeChange.NameType.Name))
					{
						dr["name"] = nameTypeChange.NameType.Name;
						update = true;
					}

					//SUBTYPE
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.SubType) 
						&& !dr["subtype"].Equals(nameTypeChange.NameType.SubType))
					{
						dr["subtype"] = nameTypeChange.NameType.SubType;
						update = true;
					}

					//INACTIVE
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.Inactive) 
						&& !dr["inactive"].Equals(nameTypeChange.NameType.Inactive))
					{
						dr["inactive"] = nameTypeChange.NameType.Inactive;
						update = true;
					}

					if(update)
					{
						dr.AcceptChanges();
						// Reset so the filtered-row block below decides its own commit.
						update = false;
					}
				}//local has this record

				//change anyone viewing to inactive...  
				dr = GetFilteredActivityRow(nameTypeChange.NameType.GuidId);
				if (dr != null)
				{
					//NAME
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.Name) && !dr["name"].Equals(nameTypeChange.NameType.Name))
					{
						dr["name"] = nameTypeChange.NameType.Name;
						update = true;
					}

					//SUBTYPE
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.SubType) 
						&& !dr["subtype"].Equals(nameTypeChange.NameType.SubType))
					{
						dr["subtype"] = nameTypeChange.NameType.SubType;
						update = true;
					}

					//INACTIVE
					if(nameTypeChange.HasChanged(NameGuidTypeChanges.Inactive) 
						&& !dr["inactive"].Equals(nameTypeChange.NameType.Inactive))
					{
						dr["inactive"] = nameTypeChange.NameType.Inactive;
						update = true;
					}

					if(update)
					{
						dr.AcceptChanges();
						update = false;
					}
				}
				//anyone's adapter was changed

                this.FireActivityChange(MesaWorkType.UPDATE, nameTypeChange);
			}//guid

		}//ObjectUpdated

		private void ObjectAddModified(Guid mesaObjId)
		{
			// Fetches the whole object from the server and writes it through MesaActivity into the
			// local row, new or existing, then into the filtered row, and fires UPDATE_ITEM. A
			// failed local conversion still goes on to the filtered row; a failed filtered
			// conversion returns before the event. New rows are added to the filtered set without
			// testing them against the filter.
			if (mesaApiUi == null)
			{
				MesaUtilities.MesaUtils.ShowErrMsg("ERROR:  Not logged into a Mesa server.\r\n\r\nUnable to get a new activity was modified and needs to refresh.");
				return;
			}
	
			//VTS 7 - need to test if we should add first or update.  on Add an item with no subtype gets added, modified and then the 
			//		added or updated item type combined with the modified is not updated because the add is getting processed first.  
			//		the question is whether we should spin off a thread for the new items and process in background or just do 
			//		something like test if this is an add or update to decide which to process first.
			MesaActivity mActivity = new MesaActivity();
			bool newRow = false;

			if(mesaObjId != Guid.Empty)
			{
				string errors = mesaApiUi.MesaObjectGet(mesaObjId, ref mActivity.mesaObj);
				if (errors.Length > 0)
				{
					MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to retrieve a newly modified activity.", errors);
					return;
				}

				DataRow dr = GetLocalActivityRow(mesaObjId);
				if (dr == null)
				{
					this.GetNewLocalActivityRow(ref dr);
					newRow = true;
				}

				//populate the local properties
				mActivity.Populate(mActivity.mesaObj);
				errors = mActivity.ActivityToDataRow(ref dr, false);
				if(errors.Length > 0)
				{
					MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to initialize an activity to a newly modified activity item.", errors);
				}
				else
				{
					if (dr != null)
					{
						if (newRow)
							this.localActivityDataSetTable.Rows.Add(dr);
						else
							dr.AcceptChanges();
						this.localActivityDataSetTable.AcceptChanges();
					}
				}

				//DISPLAY RELATED
				//reset all display control items
				newRow = false;
				dr = this.GetFilteredActivityRow(mesaObjId);
				if (dr == null)
				{
					this.GetNewFilteredActivityRow(ref dr);
					newRow = true;
				}

				if (dr != null)
				{
					//populate the local properties
					errors = mActivity.ActivityToDataRow(ref dr, false);
					if(errors.Length > 0)
					{
						MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to initialize an activity to a newly modified activity item.", errors);
						return;
					}

					if (newRow)
						this.filteredDataSetTable.Rows.Add(dr);
					else
						dr.AcceptChanges();

					//if these are not the same, update the live table
					if (this.localActivityDataSetTable != null)
						this.localActivityDataSetTable.AcceptChanges();

                    this.FireActivityChange(MesaWorkType.UPDATE_ITEM, mesaObjId);

				}

			}//guid

		}//ObjectAddModified		


        #endregion Abstract Connector

		private void FilterChanged()
		{
			// Runs only while someone listens. It clones the schema, keeping the table name so the
			// "activities" lookup works, then merges the rows Select returns for the same
			// RowFilter string. E.g. 120 cached rows with 35 matching give a filtered table of 35.
			if(this.ActivityChange != null)
			{
				this.filteredDataSetTable = null;
				this.filteredDataSet = new DataSet();
				this.filteredDataSet.Tables.Add(DataViewActivities.Table.Clone());
				this.filteredDataSet.Merge(DataViewActivities.Table.Select(DataViewActivities.RowFilter));

				if (this.filteredDataSet.Tables.Contains("activities"))
					this.filteredDataSetTable = this.filteredDataSet.Tables["activities"];

                this.FireActivityChange(MesaWorkType.NOP, null);
			}//event handled
		}//FilterChanged

		private void FireActivityChange(MesaWorkType mesaWorkType, object argData)
		{
			// Nothing is raised during InitFilterFromSettings; handlers receive only the event
			// args and no sender.
			if(this.initializing)
				return;

			if(this.ActivityChange != null)
				this.ActivityChange(new MesaWorkEventArgs(mesaWorkType, argData));
		}//FireActivityChange

		private void ultraChkShowRecurring_CheckedChanged(object sender, System.EventArgs e)
		{
			// Answering No unchecks the box, which runs this handler again, but the flag is
			// already set so no second prompt appears.
			if(!warnedOnceOfSlowRecurring && ultraChkShowRecurring.Checked)
			{
				warnedOnceOfSlowRecurring = true;
				if(DialogResult.Yes != MesaUtils.ShowMsgBoxQuestionYesNo("This version of Torlaro could take several minutes to load recurring activities.\r\n\r\nContinue?"))
					ultraChkShowRecurring.Checked = false;
			}
		}//ultraChkShowRecurring_CheckedChanged

		private void linkShowSettings_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ShowSettings();
		}//linkShowSettings_LinkClicked

        private void ShowSettings()
        {
            // Toggles the panel between its two heights and marks the layout as a setting to save.
            if (!ShowFilterControl)
                ShowFilterControl = true;
            else
                ShowFilterControl = false;
            ChangedSettings = true;
        }//ShowSettings

		private void linkRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshCommand();
		}//linkRefresh_Click

		private void RefreshCommand()
		{
			// Listeners get REFRESH before the refetch; the refetch then ends in a NOP event
			// through FilterData and FilterChanged.
			FireActivityChange(MesaWorkType.REFRESH, null);

			this.RefreshData();
		}//RefreshCommand

		private void AddAppointment()
		{
			// The data is refetched after the dialog whatever its result.
			NewActivity((int)MesaSchema.ReservedSubType.Appointment);
			this.RefreshData();
		}//AddAppointment

		private void AddTask()
		{
			NewActivity((int)MesaSchema.ReservedSubType.Task);
			this.RefreshData();
		}//AddTask

		private void NewActivity(int subType)
		{
			// The dialog result and the new row are not used here; only errors are reported.
			System.Data.DataRow dr = null;
			DialogResult dlgResult = DialogResult.Cancel;

			MesaActivityWorker mActWorker = new MesaActivityWorker();
			string errors = mActWorker.NewActivity(this, mesaApiUi, subType, null, null, ref dlgResult, ref dr);
			if (errors.Length > 0)
				MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly create and update an activity.", errors);

		}//NewActivity

		private void checkedListBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}//checkedListBox1_SelectedIndexChanged

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshCommand();
		}//btnRefresh_Click

		private void btnAddAppointment_Click(object sender, System.EventArgs e)
		{
			AddAppointment();
		}//btnAddAppointment_Click

		private void btnAddTask_Click(object sender, System.EventArgs e)
		{
			AddTask();
		}//btnAddTask_Click

		private void btnShowFilters_Click(object sender, System.EventArgs e)
		{
			ShowSettings();
		}//btnShowFilters_Click

		public void SetDateRange(MesaUtilities.DateRange dateRange)
		{
			// Changes only the record of the fetched range, not the current one; setting All here
			// stops DateFilterNeedsRefresh from asking for a refetch.
			this.dataHasDateRange = dateRange;
		}//SetDateRange

		public void SetDateFilter(MesaUtilities.DateRange dateRange, DateTime startDate, DateTime endDate)
		{
			// None and Invalid are ignored. SelectDates takes new bounds only when both are set,
			// and every other range clears the bounds. Every accepted call refetches rather than
			// using the DateFilterNeedsRefresh test, and a change of range or bounds marks the
			// settings dirty.
			switch (dateRange)
			{
				case DateRange.None:
					break;
				case DateRange.Invalid:
					break;
				default:
				{
					if(dateRange != this.curDateRange)
						this.changedSettings = true;
					if (dateRange == DateRange.SelectDates)
					{
						if (startDate != DateTime.MinValue && endDate != DateTime.MinValue)
						{
							if (!changedSettings)
							{
								if (this.curStartDate != startDate || this.curEndDate != endDate)
									this.changedSettings = true;
							}
							this.curDateRange = DateRange.SelectDates;
							this.curStartDate = startDate;
							this.curEndDate = endDate;
						}//start and end are different from MinValue
					}//DateRange.SelectDates
					else
					{
						this.curDateRange = dateRange;
						this.curStartDate = DateTime.MinValue;
						this.curEndDate = DateTime.MinValue;
					}
					this.RefreshData();
					break;
				}//Default:
			}//dateRange
		}//SetDateFilter

		/// <summary>
		/// Delegate takes care of the refresh then you are good to go.
		/// </summary>
		/// <param name="direction"></param>
		/// <param name="amount"></param>
		/// <param name="unit"></param>
		public void SetDateFilterCustom(CustomDateDirection direction, int amount, DateUnits unit)
		{
			// Nothing happens when the same custom range is set again. Otherwise a refetch follows
			// only if the new window reaches past the fetched bounds; e.g. after fetching a month,
			// a one-week window inside it just refilters.
			if (this.curDateRange == DateRange.CustomRange
				&& this.customDateAmount == amount
				&& this.customDateDirection == direction
				&& this.customDateUnit == unit)
			{
				//no change in the settings
			}
			else
			{
				this.changedSettings = true;
				this.curDateRange = DateRange.CustomRange;
				this.curStartDate = DateTime.MinValue;
				this.curEndDate = DateTime.MinValue;
				this.customDateDirection = direction;
				this.customDateAmount = amount;
				this.customDateUnit = unit;


				//refresh the data if this is what we have or filter
				if(this.DateFilterNeedsRefresh())
				{
					this.RefreshData(); 
				}
				else
					this.FilterData();
			}//changed custom range
		}//SetDateFilterCustom


		public void GetDateFilter(out MesaUtilities.DateRange dateRange, out DateTime startDate, out DateTime endDate)
		{
			// Bounds are returned only for SelectDates; other ranges return MinValue for both.
			startDate = DateTime.MinValue;
			endDate = DateTime.MinValue;
			dateRange = DateRange.All;

			if (dateRange != DateRange.None && dateRange != DateRange.Invalid)
			{
				dateRange = this.curDateRange;
				if (dateRange == DateRange.SelectDates)
				{
					startDate = this.curStartDate;
					endDate = this.curEndDate;
				}
			}
		}//GetDateFilter

		public void GetDateRange(out DateTime startDate, out DateTime endDate)
		{
			// SelectDates returns the stored bounds, CustomRange computes them from direction,
			// amount, unit and firstDayOfWeek, and other named ranges come from
			// MesaUtils.GetDateRange. All returns MinValue for both, which callers treat as
			// unbounded.
			startDate = DateTime.MinValue;
			endDate = DateTime.MinValue;

			if (this.curDateRange == DateRange.SelectDates)
			{
				startDate = this.curStartDate;
				endDate = this.curEndDate;
			}
			else if(this.curDateRange == DateRange.CustomRange)
			{
				MesaUtilities.MesaUtils.GetCustomDateRange(this.customDateDirection, this.customDateAmount,
					this.customDateUnit,this.firstDayOfWeek, out startDate, out endDate);
			}
			else if (this.curDateRange != DateRange.All)
			{
				//if not a select range and not all records, so we get the selected range from the enum
				MesaUtilities.MesaUtils.GetDateRange(ref startDate, ref endDate, this.curDateRange);
			}
		}//GetDateRange

		/// <summary>
		/// Version that forces a date range to be supplied based on current.
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		public void GetDateRangeEx(out DateTime startDate, out DateTime endDate)
		{
			// Unlike GetDateRange, this also resolves All through MesaUtils.GetDateRange, and if
			// both bounds are still MinValue it sets curDateRange to All and asks again, so
			// calling it can change the control's state.
			startDate = DateTime.MinValue;
			endDate = DateTime.MinValue;

			if (this.curDateRange == DateRange.SelectDates)
			{
				startDate = this.curStartDate;
				endDate = this.curEndDate;
			}
			else if (this.curDateRange == DateRange.CustomRange)
			{
				MesaUtilities.MesaUtils.GetCustomDateRange(this.customDateDirection, this.customDateAmount,
					this.customDateUnit, this.firstDayOfWeek, out startDate, out endDate);
			}
			else
			{
				//if not a select range and not all records, so we get the selected range from the enum
				MesaUtilities.MesaUtils.GetDateRange(ref startDate, ref endDate, this.curDateRange);
			}

			if (startDate == DateTime.MinValue && endDate == DateTime.MinValue)
			{
				this.curDateRange = DateRange.All;
				MesaUtilities.MesaUtils.GetDateRange(ref startDate, ref endDate, this.curDateRange);
			}
		}//GetDateRange

		public void GetDateRangeCustom(out CustomDateDirection direction, out int amount, out DateUnits unit)
		{
			// The -1 casts and 0 amount are returned unless the current range is CustomRange.
			direction = (CustomDateDirection)(-1);
			amount = 0;
			unit = (DateUnits)(-1);

			if (this.curDateRange == DateRange.CustomRange)
			{
				direction = this.customDateDirection;
				amount = this.customDateAmount;
				unit = this.customDateUnit;
			}
		}//GetDateRangeCustom

		public static void FloatActivities(MesaApiUi mesaApiUi)
		{
			// Static, so it can run without a control instance. It asks the server to roll
			// activities forward and then shows a summary unless the DoNotShowAgain/FloatSummary
			// registry value reads true. Rows with a positive count and a non-empty label are
			// listed and summed, e.g. Task 3 and Appointment 2 give Total 5. Errors are shown and
			// passed to CustomExceptionHandler, never rethrown.
			if (mesaApiUi != null && mesaApiUi.LoggedIn)
			{
				try
				{
					DataSet ds = mesaApiUi.FloatActivities();

					//now see if we should prompt
					string registryValue = string.Empty;
					bool promptUser = true;
					if (mesaApiUi.RegistryGetKeyValue("DoNotShowAgain", "FloatSummary", ref registryValue))
						promptUser = !MesaUtilsBase.ParseBoolean(registryValue, false);

					if (promptUser && MesaUtilsBase.DSHasTableAndRowCount(ds,0, 2))
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("The following activities were rolled forward to today:" + Environment.NewLine);
						int count = 0;
						string label = string.Empty;
						int total = 0;
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							DataRow dr = ds.Tables[0].Rows[i];
							count = MesaUtilsBase.ParseInteger(dr["count"], 0);
							label = MesaUtilsBase.ParseString(dr["label"]);
							if (count > 0 && !string.IsNullOrEmpty(label))
							{
								total += count;
								sb.AppendFormat("{0}      {1} - {2}", Environment.NewLine, label, count);
							}
						}//for
						sb.AppendFormat("{0}      ----------------------------{0}      Total - {1}", Environment.NewLine, total);

						using (Form_MessageBox form = new Form_MessageBox())
						{
							form.SetButtons(MessageBoxButtons.OK);
							form.SetMessage(sb.ToString());
							form.CheckBoxText = "Do not show me this again";
							form.ShowDialog(mesaApiUi.ParentWindow);

							// Ticking the checkbox stores "True", which the ParseBoolean check
							// above reads on the next run to skip the summary.
							if (form.CheckBoxValue)
								mesaApiUi.RegistrySetKeyValue("DoNotShowAgain", "FloatSummary", true.ToString());
						}
					}//got data
				}
				catch (Exception ex)
				{
					MesaUtils.ShowFormatedErrMsg("Unable to roll forward the user's activities to today", ex.Message);
					CustomExceptionHandler.HandleException(ex);
				}
			}
		}//FloatActivities

		private void ultrachkShowCompletedActivity_CheckedChanged(object sender, EventArgs e)
		{
			// Same rule as the inactive box: a refetch only when the cache was fetched without
			// completed rows.
			if (ultrachkShowCompletedActivity.Checked && !currentDataHasCompleted)
				RefreshData();
			else
				FilterData();
			ChangedSettings = true;
		}//ultrachkShowCompletedActivity_CheckedChanged

		#region Component Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private System.Windows.Forms.Label dateSelectorCtrlLabel;
		private System.Windows.Forms.GroupBox groupBox2;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkScheduledBy;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkScheduledWith;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkScheduledFor;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox gbtypes;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkShowInactiveActivity;
		private Infragistics.Win.Misc.UltraLabel ultralblCount;
		/// <summary>
		/// A hidden label whose position sets the expanded height in ShowFilterControl; moving it
		/// in the designer changes both the expanded height and the expanded test.
		/// </summary>
		private Infragistics.Win.Misc.UltraLabel ultraLabelBottomMarker;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkShowRecurring;
		private System.Windows.Forms.GroupBox groupBox3;
		private Infragistics.Win.Misc.UltraButton btnShowFilters;
		private Infragistics.Win.Misc.UltraButton btnRefresh;
		private Infragistics.Win.Misc.UltraButton btnAddAppointment;
		private Infragistics.Win.Misc.UltraButton btnAddTask;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkPriorityAll;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkSubTypeBase;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkShowCompletedActivity;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Of the checkboxes, only completed, inactive and recurring get CheckedChanged handlers
		/// here, together with the four action buttons and Load; the priority and subtype group
		/// boxes hold only their "All" checkboxes.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			this.dateSelectorCtrlLabel = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ultrachkScheduledBy = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultrachkScheduledWith = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultrachkScheduledFor = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ultraChkPriorityAll = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.gbtypes = new System.Windows.Forms.GroupBox();
			this.chkSubTypeBase = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultrachkShowInactiveActivity = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultralblCount = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabelBottomMarker = new Infragistics.Win.Misc.UltraLabel();
			this.ultraChkShowRecurring = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.btnAddTask = new Infragistics.Win.Misc.UltraButton();
			this.btnShowFilters = new Infragistics.Win.Misc.UltraButton();
			this.btnAddAppointment = new Infragistics.Win.Misc.UltraButton();
			this.btnRefresh = new Infragistics.Win.Misc.UltraButton();
			this.ultrachkShowCompletedActivity = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbtypes.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// dateSelectorCtrlLabel
			// 
			this.dateSelectorCtrlLabel.Location = new System.Drawing.Point(176, 172);
			this.dateSelectorCtrlLabel.Name = "dateSelectorCtrlLabel";
			this.dateSelectorCtrlLabel.Size = new System.Drawing.Size(88, 16);
			this.dateSelectorCtrlLabel.TabIndex = 7;
			this.dateSelectorCtrlLabel.Text = "Dates to Show";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.ultrachkScheduledBy);
			this.groupBox2.Controls.Add(this.ultrachkScheduledWith);
			this.groupBox2.Controls.Add(this.ultrachkScheduledFor);
			this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.groupBox2.Location = new System.Drawing.Point(862, 30);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(120, 100);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Show More";
			this.groupBox2.Visible = false;
			// 
			// ultrachkScheduledBy
			// 
			this.ultrachkScheduledBy.Enabled = false;
			this.ultrachkScheduledBy.Location = new System.Drawing.Point(11, 37);
			this.ultrachkScheduledBy.Name = "ultrachkScheduledBy";
			this.ultrachkScheduledBy.Size = new System.Drawing.Size(98, 20);
			this.ultrachkScheduledBy.TabIndex = 1;
			this.ultrachkScheduledBy.Text = "Scheduled By";
			// 
			// ultrachkScheduledWith
			// 
			this.ultrachkScheduledWith.Enabled = false;
			this.ultrachkScheduledWith.Location = new System.Drawing.Point(11, 16);
			this.ultrachkScheduledWith.Name = "ultrachkScheduledWith";
			this.ultrachkScheduledWith.Size = new System.Drawing.Size(101, 20);
			this.ultrachkScheduledWith.TabIndex = 0;
			this.ultrachkScheduledWith.Text = "Scheduled With";
			// 
			// ultrachkScheduledFor
			// 
			this.ultrachkScheduledFor.Enabled = false;
			this.ultrachkScheduledFor.Location = new System.Drawing.Point(11, 59);
			this.ultrachkScheduledFor.Name = "ultrachkScheduledFor";
			this.ultrachkScheduledFor.Size = new System.Drawing.Size(98, 20);
			this.ultrachkScheduledFor.TabIndex = 2;
			this.ultrachkScheduledFor.Text = "Scheduled For";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(228)))), ((int)(((byte)(248)))));
			this.groupBox1.Controls.Add(this.ultraChkPriorityAll);
			this.groupBox1.Location = new System.Drawing.Point(137, 46);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(116, 92);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Show Priorities";
			// 
			// ultraChkPriorityAll
			// 
			this.ultraChkPriorityAll.Location = new System.Drawing.Point(11, 18);
			this.ultraChkPriorityAll.Name = "ultraChkPriorityAll";
			this.ultraChkPriorityAll.Size = new System.Drawing.Size(99, 17);
			this.ultraChkPriorityAll.TabIndex = 13;
			this.ultraChkPriorityAll.Text = "All";
			// 
			// gbtypes
			// 
			this.gbtypes.Controls.Add(this.chkSubTypeBase);
			this.gbtypes.Location = new System.Drawing.Point(4, 46);
			this.gbtypes.Name = "gbtypes";
			this.gbtypes.Size = new System.Drawing.Size(127, 92);
			this.gbtypes.TabIndex = 1;
			this.gbtypes.TabStop = false;
			this.gbtypes.Text = "Show Types";
			// 
			// chkSubTypeBase
			// 
			this.chkSubTypeBase.Location = new System.Drawing.Point(11, 18);
			this.chkSubTypeBase.Name = "chkSubTypeBase";
			this.chkSubTypeBase.Size = new System.Drawing.Size(110, 17);
			this.chkSubTypeBase.TabIndex = 12;
			this.chkSubTypeBase.Text = "All";
			this.chkSubTypeBase.Visible = false;
			// 
			// ultrachkShowInactiveActivity
			// 
			this.ultrachkShowInactiveActivity.Location = new System.Drawing.Point(265, 73);
			this.ultrachkShowInactiveActivity.Name = "ultrachkShowInactiveActivity";
			this.ultrachkShowInactiveActivity.Size = new System.Drawing.Size(164, 20);
			this.ultrachkShowInactiveActivity.TabIndex = 4;
			this.ultrachkShowInactiveActivity.Text = "Show Inactive Activities";
			this.ultrachkShowInactiveActivity.CheckedChanged += new System.EventHandler(this.ultrachkShowInactiveActivity_CheckedChanged);
			// 
			// ultralblCount
			// 
			appearance2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ultralblCount.Appearance = appearance2;
			this.ultralblCount.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
			this.ultralblCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.ultralblCount.Location = new System.Drawing.Point(259, 54);
			this.ultralblCount.Name = "ultralblCount";
			this.ultralblCount.Size = new System.Drawing.Size(300, 18);
			this.ultralblCount.TabIndex = 3;
			this.ultralblCount.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			this.ultralblCount.WrapText = false;
			// 
			// ultraLabelBottomMarker
			// 
			this.ultraLabelBottomMarker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(228)))), ((int)(((byte)(248)))));
			appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ultraLabelBottomMarker.Appearance = appearance5;
			this.ultraLabelBottomMarker.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ultraLabelBottomMarker.Location = new System.Drawing.Point(258, 124);
			this.ultraLabelBottomMarker.Name = "ultraLabelBottomMarker";
			this.ultraLabelBottomMarker.Size = new System.Drawing.Size(597, 14);
			this.ultraLabelBottomMarker.TabIndex = 7;
			this.ultraLabelBottomMarker.Visible = false;
			this.ultraLabelBottomMarker.WrapText = false;
			// 
			// ultraChkShowRecurring
			// 
			this.ultraChkShowRecurring.Location = new System.Drawing.Point(44, 164);
			this.ultraChkShowRecurring.Name = "ultraChkShowRecurring";
			this.ultraChkShowRecurring.Size = new System.Drawing.Size(140, 20);
			this.ultraChkShowRecurring.TabIndex = 5;
			this.ultraChkShowRecurring.Text = "Recurring Occurrences";
			this.ultraChkShowRecurring.CheckedChanged += new System.EventHandler(this.ultraChkShowRecurring_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.btnAddTask);
			this.groupBox3.Controls.Add(this.btnShowFilters);
			this.groupBox3.Controls.Add(this.btnAddAppointment);
			this.groupBox3.Controls.Add(this.btnRefresh);
			this.groupBox3.Location = new System.Drawing.Point(4, -2);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(455, 47);
			this.groupBox3.TabIndex = 0;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Action";
			// 
			// btnAddTask
			// 
			this.btnAddTask.Location = new System.Drawing.Point(339, 18);
			this.btnAddTask.Name = "btnAddTask";
			this.btnAddTask.Size = new System.Drawing.Size(105, 23);
			this.btnAddTask.TabIndex = 15;
			this.btnAddTask.Text = "Add Task";
			this.btnAddTask.Click += new System.EventHandler(this.btnAddTask_Click);
			// 
			// btnShowFilters
			// 
			this.btnShowFilters.Location = new System.Drawing.Point(6, 18);
			this.btnShowFilters.Name = "btnShowFilters";
			this.btnShowFilters.Size = new System.Drawing.Size(105, 23);
			this.btnShowFilters.TabIndex = 12;
			this.btnShowFilters.Text = "Show Filter";
			this.btnShowFilters.Click += new System.EventHandler(this.btnShowFilters_Click);
			// 
			// btnAddAppointment
			// 
			this.btnAddAppointment.Location = new System.Drawing.Point(228, 18);
			this.btnAddAppointment.Name = "btnAddAppointment";
			this.btnAddAppointment.Size = new System.Drawing.Size(105, 23);
			this.btnAddAppointment.TabIndex = 14;
			this.btnAddAppointment.Text = "Add Appointment";
			this.btnAddAppointment.Click += new System.EventHandler(this.btnAddAppointment_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(117, 18);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(105, 23);
			this.btnRefresh.TabIndex = 13;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// ultrachkShowCompletedActivity
			// 
			this.ultrachkShowCompletedActivity.Location = new System.Drawing.Point(265, 51);
			this.ultrachkShowCompletedActivity.Name = "ultrachkShowCompletedActivity";
			this.ultrachkShowCompletedActivity.Size = new System.Drawing.Size(164, 20);
			this.ultrachkShowCompletedActivity.TabIndex = 8;
			this.ultrachkShowCompletedActivity.Text = "Show Completed Activities";
			this.ultrachkShowCompletedActivity.CheckedChanged += new System.EventHandler(this.ultrachkShowCompletedActivity_CheckedChanged);
			// 
			// ActivityFilterCtrl
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(228)))), ((int)(((byte)(248)))));
			this.Controls.Add(this.ultrachkShowCompletedActivity);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.dateSelectorCtrlLabel);
			this.Controls.Add(this.ultrachkShowInactiveActivity);
			this.Controls.Add(this.gbtypes);
			this.Controls.Add(this.ultraLabelBottomMarker);
			this.Controls.Add(this.ultralblCount);
			this.Controls.Add(this.ultraChkShowRecurring);
			this.Controls.Add(this.groupBox3);
			this.Name = "ActivityFilterCtrl";
			this.Size = new System.Drawing.Size(855, 168);
			this.Load += new System.EventHandler(this.ActivityFilterCtrl_Load);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.gbtypes.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
