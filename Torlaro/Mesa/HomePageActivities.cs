/*
 * Loads the current user's activities for a chosen date range and shows them in a read-only grid
 * with icon, time, subject, type, contact, company and phone. SetMesaApi must run first: it
 * subscribes to API work notifications, builds the options menu and applies stored column
 * visibility. ReLoad remembers the selected activity, clears the grid and starts the background
 * worker, whose DoWork fills _activityList through RetrieveActivities and RetrieveMoreInfo, and
 * whose completion handler fills the grid with LoadGrid and restores the selection. Column widths
 * and sort order are kept in the user registry under HomePage. Selection changes, double-clicks
 * and clicks on the today label are passed on to listeners as events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;
using System.ComponentModel;

namespace Mesa
{
	internal partial class HomePageActivities : UserControl
	{
		/// <summary>
		/// Filled by RetrieveActivities on the worker thread, then read on the UI thread by
		/// LoadGrid and GetSelectedActivity; its order is the order in which rows are added, before
		/// any grid sort.
		/// </summary>
		List<HomePageActivityInfo>	_activityList = new List<HomePageActivityInfo>();
		private MesaApiUi			_mesaApiUi;
		private ContextMenu			_optionsMenu;
		private MenuItem			_miType;
		private MenuItem			_miContact;
		private MenuItem			_miCompany;
		private MenuItem			_miCompanyPhone;
		private DateTime			_startDate;
		private DateTime			_endDate;
		/// <summary>
		/// RetrieveActivities sets this back to ThisWeek when the computed start date falls below
		/// MesaUtils.SQLDateMinValue, so the reset also applies to later loads.
		/// </summary>
		private DateRange			_dateRange = DateRange.ThisWeek;
		private CustomDateDirection	_customDateDirection = CustomDateDirection.from_the_future;
		private int					_customDateAmount;
		private DateUnits			_customDateUnit;
		/// <summary>
		/// Guid of the row selected when ReLoad began, so the completion handler can select it
		/// again; Guid.Empty means there was no selection.
		/// </summary>
		private Guid				_currentActivityID = Guid.Empty;
		private BackgroundWorker	_backgroundWorker = new BackgroundWorker();
		/// <summary>
		/// True while LoadGrid rebuilds the rows, so the SelectionChanged events that clearing and
		/// adding rows raise in the grid are not passed on to listeners.
		/// </summary>
		public	bool				_bLoading;
		private HomePageForm		_homePageForm;

		public HomePageActivities()
		{
			InitializeComponent();

			InitializeBackWorker();
		}

		/// <summary>
		/// The handlers are attached once here; DoWork runs on a pool thread, and
		/// RunWorkerCompleted runs LoadGrid, which touches controls.
		/// </summary>
		private void InitializeBackWorker()
		{
			_backgroundWorker.DoWork += BackgroundWorkerDoWork;
			_backgroundWorker.RunWorkerCompleted += BackgroundWorkerRunWorkerCompleted;
		}
		void ApiToMesa (object sender, EventArgs e)
		{
			// Only UpdateHomePage notifications cause a reload; every other work type is ignored.
			if (e != null && e is MesaWorkEventArgs && ((MesaWorkEventArgs)e).WorkType == MesaWorkType.UpdateHomePage)
			{
				ReLoad();
			}
		}

        public DateRange DateRange
        {
	        get { return _dateRange; }
	        set { _dateRange = value; }
        }

        public DateTime StartDate
        {
	        get { return _startDate; }
	        set { _startDate = value; }
        }

        public DateTime EndDate
        {
	        get { return _endDate; }
	        set { _endDate = value; }
        }

        public CustomDateDirection CustomDateDirection
        {
	        get { return _customDateDirection; }
	        set { _customDateDirection = value; }
        }

        public int CustomDateAmount
        {
	        get { return _customDateAmount; }
	        set { _customDateAmount = value; }
        }

        public DateUnits CustomDateUnits
        {
	        get { return _customDateUnit; }
	        set { _customDateUnit = value; }
        }

		public string Caption
		{
			get
			{
				return lblCaption.Text;
			}
			set
			{
				lblCaption.Text = value;
			}
		}

		/// <summary>
		/// Must be called before ReLoad, because LoadGrid uses _mesaApiUi without a null check.
		/// CreateOptionsMenu reads the ShowColumn_ flags from homePageForm, and ReadColumnSettings
		/// then overrides those check marks wherever the registry holds a value. Each call adds
		/// another ApiToMesa subscription.
		/// </summary>
		public void SetMesaApi(MesaApiUi mesaApiUi, HomePageForm homePageForm)
		{
			_mesaApiUi		= mesaApiUi;
			_mesaApiUi.MesaApiWork += ApiToMesa;

			_homePageForm	= homePageForm;

			CreateOptionsMenu();
			ReadColumnSettings();

			toolTipOptions.SetToolTip (btnOptions, "Options");
		}

		/// <summary>
		/// Depends on SetMesaApi having set _mesaApiUi; before that the field is null.
		/// </summary>
		public void RemoveMesaApi ()
		{
			_mesaApiUi.MesaApiWork -= ApiToMesa;
		}

		/// <summary>
		/// Returns true only when exactly one row is selected, taking GuidId from that row's Tag.
		/// Name and SubType come from the _activityList entry with the same id; if none matches
		/// they keep the values of a new NameGuidType, and if several match, the last one wins.
		/// </summary>
		public bool GetSelectedActivity (out NameGuidType ngt)
		{
			ngt = new NameGuidType();

			if (dataGridView.SelectedRows.Count == 1)
			{
				DataGridViewRow dataRowView = dataGridView.SelectedRows[0];
				ngt.Type		= (int)ObjectType.Activity;
				ngt.GuidId		= dataRowView.Tag.ParseGuid();

				foreach (HomePageActivityInfo hpai in _activityList)
				{
					if (hpai.ActivityId == ngt.GuidId)
					{
						ngt.Name	= hpai.Subject;
						ngt.SubType	= hpai.Subtype;
					}
				}
				return true;
			}
			return false;
		}

		public event ActivitySelectionChangedHandler SelectionChanged;
		public event TodaysActivitiesHandler TodaysActivities;
		public event ActivityDoubleClick ActivityDoubleClick;

		#region Column Settings

		/// <summary>
		/// One value per column name under HomePage\Columns; the image column is skipped because
		/// the designer fixes it at 24 pixels and makes it non-resizable.
		/// </summary>
		public void StoreColumnsWidth ()
		{
			TorlaroUserRegistry cbur	= new TorlaroUserRegistry ("HomePage\\Columns");
			foreach (DataGridViewColumn dgvc in dataGridView.Columns)
			{
				if (dgvc.Name != "Image")
				{
					cbur.SetRegistryKeyValue(dgvc.Name, dgvc.Width);
				}
			}
		}
		/// <summary>
		/// Stored as "ColumnName,Direction", for example "Subject,Ascending"; when the grid is
		/// unsorted nothing is written, so any earlier value stays.
		/// </summary>
		public void StoreSortOrder ()
		{
			if (dataGridView.SortedColumn != null)
			{
				TorlaroUserRegistry cbur	= new TorlaroUserRegistry ("HomePage");
				cbur.SetRegistryKeyValue("SortBy", 
					String.Format ("{0},{1}", 
						dataGridView.SortedColumn.Name, 
						dataGridView.SortOrder));
			}
		}

		/// <summary>
		/// Reverses StoreSortOrder, returning false when there is no value, fewer than two comma
		/// parts or an unknown column name. For example, "Time,Descending" sorts Time descending,
		/// and a direction text other than the two known ones falls back to ascending.
		/// </summary>
		public bool SetSortOrder()
		{
			TorlaroUserRegistry cbur = new TorlaroUserRegistry("HomePage");
			string key;
			if (!cbur.GetRegistryKeyValue("SortBy", out key))
			{
				return false;
			}

			string[] stringValues = key.Split(new char[] { ',' });
			if (stringValues.Length < 2)
			{
				return false;
			}

			DataGridViewColumn dataGridvViewRow = dataGridView.Columns[stringValues[0]];
			if (dataGridvViewRow == null)
			{
				return false;
			}
			ListSortDirection listSortDirection = ListSortDirection.Ascending;
			switch (stringValues[1])
			{
				case "Ascending":
					listSortDirection = ListSortDirection.Ascending;
					break;
				case "Descending":
					listSortDirection = ListSortDirection.Descending;
					break;
				default:
					break;
			}

			dataGridView.Sort (dataGridvViewRow, listSortDirection);
			return true;
		}

		/// <summary>
		/// Clears auto-size on every column, then lets the rightmost visible column fill the rest
		/// of the width. lastIndex starts at 2, so Subject fills when every later column is hidden;
		/// with Company visible and CompanyPhone hidden, Company (index 5) fills.
		/// </summary>
		private void SetLastColumnToFillMode ()
		{
			int lastIndex = 2;
			for (int i = 0; i < dataGridView.Columns.Count; i++)
			{
				dataGridView.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				if (dataGridView.Columns[i].Visible)
				{
					lastIndex = Math.Max (lastIndex, i);
				}
			}
			dataGridView.Columns[lastIndex].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		}

		/// <summary>
		/// Columns without a stored value keep their designer width; a stored value is parsed with
		/// 50 passed as the fallback. Fill mode is set last, so the filling column's stored width
		/// is superseded.
		/// </summary>
		public void SetColumnsWidth ()
		{
			TorlaroUserRegistry cbur = new TorlaroUserRegistry ("HomePage\\Columns");
			foreach (DataGridViewColumn dgvc in dataGridView.Columns)
			{
				if (dgvc.Name != "Image")
				{
					string value;
					if (cbur.GetRegistryKeyValue(dgvc.Name, out value))
					{
						dgvc.Width = value.ParseInteger(50);
					}
				}
			}

			SetLastColumnToFillMode();
		}

		/// <summary>
		/// When no value is stored, neither the menu check nor the column's visibility is changed
		/// here.
		/// </summary>
		private void ReadColumnSetting (string columnname, MenuItem menuitem)
		{
			string sValue = string.Empty;
			if (_mesaApiUi.RegistryGetKeyValue ("HomePage", columnname, ref sValue))
			{
				menuitem.Checked = sValue.ParseBoolean();
				UpdateColumnVisibility (columnname, menuitem);
			}
		}

		/// <summary>
		/// The names passed match both the grid column names and the Tag strings of the menu items.
		/// </summary>
		private void ReadColumnSettings ()
		{
			if (_mesaApiUi == null)
			{
				return;
			}

			ReadColumnSetting ("Type", _miType);
			ReadColumnSetting ("Contact", _miContact);
			ReadColumnSetting ("Company", _miCompany);
			ReadColumnSetting ("CompanyPhone", _miCompanyPhone);
		}
		#endregion

		#region Options Menu

		/// <summary>
		/// Builds a Refresh item and a Columns submenu. Each column item's Tag holds the grid
		/// column name that OnColumnCheckChanged reads, so the Phone item carries "CompanyPhone".
		/// Time and Subject have no items and cannot be hidden from this menu.
		/// </summary>
		private void CreateOptionsMenu ()
		{
			_optionsMenu = new System.Windows.Forms.ContextMenu();
			MenuItem mi = new MenuItem();
			mi.Text = "Refresh";
			mi.Click += OnRefresh;
			_optionsMenu.MenuItems.Add(mi);

			MenuItem miColumns = new MenuItem();
			miColumns.Text = "Columns";
			_miType		= new MenuItem();
			_miType.Text= "Type";
			_miType.Tag	= "Type";
			_miType.Checked	= _homePageForm.ShowColumn_Type;
			_miType.Click += OnColumnCheckChanged;
			miColumns.MenuItems.Add (_miType);

			_miContact		= new MenuItem();
			_miContact.Text	= "Contact";
			_miContact.Tag	= "Contact";
			_miContact.Checked	= _homePageForm.ShowColumn_Contact;
			_miContact.Click += OnColumnCheckChanged;
			miColumns.MenuItems.Add (_miContact);

			_miCompany		= new MenuItem();
			_miCompany.Text	= "Company";
			_miCompany.Tag	= "Company";
			_miCompany.Checked	= _homePageForm.ShowColumn_Company;
			_miCompany.Click += OnColumnCheckChanged;
			miColumns.MenuItems.Add (_miCompany);

			_miCompanyPhone		= new MenuItem();
			_miCompanyPhone.Text= "Phone";
			_miCompanyPhone.Tag	= "CompanyPhone";
			_miCompanyPhone.Checked	= _homePageForm.ShowColumn_CompanyPhone;
			_miCompanyPhone.Click += OnColumnCheckChanged;
			miColumns.MenuItems.Add (_miCompanyPhone);

			_optionsMenu.MenuItems.Add (miColumns);

		}

		private void OnOptions(object sender, EventArgs e)
		{
			// Opens the menu below the button, 8 pixels past its bottom edge.
			_optionsMenu.Show(btnOptions, new Point(0, btnOptions.Height + 8));
		}
		#endregion

		/// <summary>
		/// The selection is read before Clear empties the rows. If the worker is still busy, the
		/// grid is still cleared and marked busy but no second run starts; the running one refills
		/// it when it completes.
		/// </summary>
		public void ReLoad ()
		{
			DataGridViewRow dataGridViewRow = null;
			_currentActivityID = Guid.Empty;
            if (dataGridView.RowCount > 0 && dataGridView.SelectedRows.Count > 0)
            {
                dataGridViewRow = dataGridView.SelectedRows[0];
                _currentActivityID = (Guid)dataGridViewRow.Tag;
            }
            Clear();
			ShowBusy(true);
			if (_backgroundWorker.IsBusy== false)
			{
				_backgroundWorker.RunWorkerAsync();
			}
		}
		public void Clear ()
		{
			if (dataGridView != null)
			{
				dataGridView.Rows.Clear();
			}
		}
		public void ShowBusy(bool bOnOff)
		{
			imgBusy.Visible = bOnOff;
		}

		/// <summary>
		/// Runs after DoWork whether or not it failed. Selecting the restored row happens after
		/// LoadGrid has reset _bLoading, so listeners do receive a SelectionChanged for it.
		/// </summary>
		void BackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			LoadGrid();
			ShowBusy(false);

			if (_currentActivityID != Guid.Empty)
			{
				foreach (DataGridViewRow dr in dataGridView.Rows)
				{
					if ((Guid)dr.Tag == _currentActivityID)
					{
						dr.Selected	= true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Exceptions are handled here, so completion still runs and shows whatever _activityList
		/// holds at that point.
		/// </summary>
		void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				RetrieveActivities ();
			}
			catch (Exception exc)
			{
				CustomExceptionHandler.HandleException(exc);
			}
		}

		#region Load Grid

		/// <summary>
		/// Fetches extra details for the whole range in one call and indexes the rows by
		/// activityid, keeping only the first row for each id. Each matching list entry is copied
		/// out, given company, phone and contact, and written back into the same slot. On an error
		/// message the list keeps its entries without these fields.
		/// </summary>
		public void RetrieveMoreInfo (DateTime dateTodayStart, DateTime dateEnd)
		{
			if (_mesaApiUi == null)
			{
				return;
			}
			DataSet	DS;
			string	sRet	= _mesaApiUi.ActivitiesGetMoreInfo(out DS, dateTodayStart, dateEnd);
			if (!String.IsNullOrEmpty(sRet))
			{
				MesaUtils.ShowErrMsg(sRet);
				return;
			}

			if (MesaUtilsBase.DSHasTableAndRowCount(DS, "moreinfo", 0))
			{
				System.Collections.Hashtable hashTable = new System.Collections.Hashtable();
				foreach (DataRow dataRow in DS.Tables["moreinfo"].Rows)
				{
					Guid activityKey = dataRow["activityid"].ParseGuid();
					if (hashTable.Contains (activityKey) == false)
					{
						hashTable.Add (activityKey, dataRow);
					}
				}
				for (int i = 0; i < _activityList.Count; i++)
				{
					Guid activityKey	= _activityList[i].ActivityId.ParseGuid();
					if (hashTable.ContainsKey (activityKey))
					{
						HomePageActivityInfo a = _activityList[i];
						a.Company		= ((DataRow)hashTable[activityKey])["companyname"].ParseString();
						a.CompanyPhone	= ((DataRow)hashTable[activityKey])["companyphone"].ParseString();
						a.Contact		= ((DataRow)hashTable[activityKey])["contactname"].ParseString();
						_activityList[i]= a;
					}
				}
			}
		}

		/// <summary>
		/// Returns at once when the grid has no columns. Rows follow _activityList order, and each
		/// row's Tag holds the activity id that ReLoad, the completion handler and
		/// GetSelectedActivity read back.
		/// </summary>
		public void LoadGrid ()
		{
			if (dataGridView.ColumnCount == 0)
			{
				return;
			}
			_bLoading		= true;
			dataGridView.Rows.Clear();
			dataGridView.SuspendLayout();
			int					rowindex;
			Image				img;
			Image				imgAppointment = _mesaApiUi.ImageManager.GetImage("Appointment", ImageSize.Item16);
			Image				imgPhone		= _mesaApiUi.ImageManager.GetImage((int)ObjectType.Activity, ImageSize.Item16);

			foreach (HomePageActivityInfo a in _activityList)
			{
				rowindex	= dataGridView.Rows.Add ();
				dataGridView.Rows[rowindex].Tag			= a.ActivityId;
				// Appointment-type subtypes get the appointment icon; every other activity gets
				// the generic activity image.
				img										= MesaActivityWorker.ActivitySubTypeIsAppointmentType (_mesaApiUi, a.Subtype) ? imgAppointment : imgPhone;
				dataGridView.Rows[rowindex].Cells["Image"].Value			= img;
				dataGridView.Rows[rowindex].Cells["Time"].Value				= a.Timeslot;
				dataGridView.Rows[rowindex].Cells["Subject"].Value			= a.Subject;
				dataGridView.Rows[rowindex].Cells["Contact"].Value			= a.Contact;
				dataGridView.Rows[rowindex].Cells["Company"].Value			= a.Company;
				dataGridView.Rows[rowindex].Cells["CompanyPhone"].Value		= a.CompanyPhone;
				dataGridView.Rows[rowindex].Cells["Type"].Value				= _mesaApiUi.Schema.SubTypeNameGet((int)ObjectType.Activity, a.Subtype);
				dataGridView.Rows[rowindex].DefaultCellStyle.ForeColor		= a.Color;
			}
			// Clearing CurrentCell removes the selection the grid gives its first row
			// automatically, so nothing looks selected until the completion handler restores one.
			dataGridView.CurrentCell	= null;
			dataGridView.ResumeLayout ();
			_bLoading		= false;
		}

		/// <summary>
		/// Clears the list first, so a missing API or a failed query leaves the grid empty. The
		/// range comes from the custom settings (weeks starting on Sunday), from StartDate and
		/// EndDate, or from the named range in _dateRange.
		/// </summary>
		public void RetrieveActivities()
        {
			_activityList.Clear();
			if (_mesaApiUi == null)
			{
				return;
			}

			DataSet		DS = new DataSet();

			DateTime	startdate = default(DateTime);
			DateTime	enddate = default(DateTime);

			if (_dateRange == DateRange.Custom)
			{
				MesaUtils.GetCustomDateRange(_customDateDirection, _customDateAmount, _customDateUnit, DayOfWeek.Sunday, out startdate, out enddate);
			}
			else if (_dateRange == DateRange.SelectedStartEndDate)
			{
				startdate		= _startDate;
				enddate			= _endDate;
			}
			else
			{
				MesaUtils.GetDateRange(ref startdate, ref enddate, _dateRange);
			}
			// if the dates are far in the past set the range to this week and get new dates
			if (startdate < MesaUtils.SQLDateMinValue)
			{
				// The range is recomputed as this week, so both dates are replaced.
				_dateRange = DateRange.ThisWeek;
				MesaUtils.GetDateRange(ref startdate, ref enddate, _dateRange);
			}
			// These widened copies go only to the query; startdate and enddate stay exact for the
			// row filter below and for RetrieveMoreInfo.
			DateTime dateEnd			= enddate;
			DateTime dateStart			= startdate;

			// startdate and enddate has to be additionaly adjustet depending on their values
			if (enddate != DateTime.MaxValue) { dateEnd = enddate.AddDays (1); }
			// MinValue and MaxValue are left as they are, because adding days beyond them makes
			// DateTime throw ArgumentOutOfRangeException.
			if (startdate != DateTime.MinValue) { dateStart = startdate.AddDays (-1 ); }

			Cursor.Current		= Cursors.WaitCursor;
			string sRet			= _mesaApiUi.ActivitiesGet (out DS, false, false, "CurrentUser", "", "", dateStart, dateEnd);
			if (!String.IsNullOrEmpty(sRet))
			{
				MesaUtils.ShowErrMsg(sRet);
				return;
			}

			DataTable			dataTable = DS.Tables["activities"];
			HomePageActivityInfo hpa;
			foreach (DataRow dr in dataTable.Rows)
			{
				hpa						= new HomePageActivityInfo();

				// Rows are filtered, and given a time slot, only when all three date columns are
				// present; otherwise every row is kept.
				if (dataTable.Columns.Contains ("startdate") && dataTable.Columns.Contains ("enddate") && dataTable.Columns.Contains ("alldayevent"))
				{
					DateTime			start			= dr["startdate"].ParseDate();
					DateTime			end				= dr["enddate"].ParseDate();
					bool				allday			= dr["alldayEvent"].ParseBoolean (false);
					// Keeps any activity that overlaps the exact range: with a Monday to Sunday
					// range, one that ended on the previous Sunday is dropped, while one that
					// began then and ends on Monday is kept.
					if (end < startdate || start > enddate)
					{
						continue;
					}
					hpa.Timeslot		= new HomePageTimeSlot (start, end, allday);
				}

				if (dataTable.Columns.Contains ("name")) { hpa.Subject = dr["name"].ParseString(); }
				if (dataTable.Columns.Contains ("objectid")) { hpa.ActivityId = dr["objectid"].ParseGuid(); }
				if (dataTable.Columns.Contains ("color"))
				{
					// A missing or unparsable colour becomes 0 before GetSafeColor turns it into
					// the row's text colour.
					int colorCode	= dr["color"].ParseInteger(0);
					hpa.Color = colorCode.GetSafeColor();
				}
				if (dataTable.Columns.Contains ("subtype")) { hpa.Subtype = dr["subtype"].ParseInteger(); }
				hpa.DataRow			= dr;
				_activityList.Add (hpa);
			}
			RetrieveMoreInfo(startdate, enddate);
			Cursor.Current		= Cursors.Arrow;
		}
		#endregion

		#region Event Handlers

		private void OnRefresh(object sender, EventArgs e)
		{
			ReLoad();
		}

        /// <summary>
        /// Uses the item's current check state as the visibility value.
        /// </summary>
        public bool UpdateColumnVisibility(string columnname, MenuItem mi)
        {
            return UpdateColumnVisibility(columnname, mi.Checked);
        }

        /// <summary>
        /// Returns false and changes nothing when the grid has no such column; otherwise it shows
        /// or hides the column, recomputes which column fills, and brings the menu check into line.
        /// </summary>
        public bool UpdateColumnVisibility(string columnname, bool value)
        {
            if (dataGridView.Columns.Contains(columnname))
            {
                dataGridView.Columns[columnname].Visible = value;
                SetLastColumnToFillMode();
                SetMenuItems(columnname, value);
                return true;
            }
            return false;
        }

        private void SetMenuItems(string columnname, bool value)
        {
	        switch (columnname)
	        {
		        case "Type":
					_miType.Checked	= value;
			        break;
		        case "Contact":
					_miContact.Checked	= value;
			        break;
		        case "Company":
					_miCompany.Checked	= value;
			        break;
		        case "CompanyPhone":
					_miCompanyPhone.Checked	= value;
			        break;
		        default:
			        break;
	        }
        }

        /// <summary>
        /// The check is flipped by hand and then stored through UpdateProperties; this path does
        /// not change the grid column's visibility itself.
        /// </summary>
        private void OnColumnCheckChanged (object sender, EventArgs e)
		{
			MenuItem mi		= (MenuItem)sender;
			mi.Checked		= !mi.Checked;
			string columnname	= (string)mi.Tag;

			UpdateProperties (columnname, mi.Checked);
		}

		/// <summary>
		/// Writes the flag to the matching ShowColumn_ property of the home page form and sets the
		/// check mark; unknown names are ignored.
		/// </summary>
		private void UpdateProperties (string columnname, bool value)
		{
	        switch (columnname)
	        {
		        case "Type":
					_homePageForm.ShowColumn_Type = value;
					_miType.Checked	= value;
			        break;
		        case "Contact":
					_homePageForm.ShowColumn_Contact = value;
					_miContact.Checked	= value;
			        break;
		        case "Company":
					_homePageForm.ShowColumn_Company = value;
					_miCompany.Checked	= value;
			        break;
		        case "CompanyPhone":
					_homePageForm.ShowColumn_CompanyPhone = value;
					_miCompanyPhone.Checked	= value;
			        break;
		        default:
			        break;
	        }
		}

		/// <summary>
		/// Nothing is raised while LoadGrid rebuilds the rows. BeginInvoke runs handlers
		/// asynchronously on a pool thread, so they must marshal back before touching controls.
		/// </summary>
		void FireSelectionChanged()
		{
			if (_bLoading)
			{
				return;
			}
			if (SelectionChanged != null)
			{
				EventArgs e = new EventArgs();
				SelectionChanged.BeginInvoke(this, e, null, null);
			}
		}

		/// <summary>
		/// Raised asynchronously when the today label in the header is clicked.
		/// </summary>
		void FireTodaysActivities()
		{
			if (TodaysActivities != null)
			{
				EventArgs e = new EventArgs();
				TodaysActivities.BeginInvoke(this, e, null, null);
			}
		}

		/// <summary>
		/// Raised asynchronously, with no row information; listeners can call GetSelectedActivity
		/// to find the row.
		/// </summary>
		void FireActivityDoubleClick()
		{
			if (ActivityDoubleClick != null)
			{
				EventArgs e = new EventArgs();
				ActivityDoubleClick.BeginInvoke(this, e, null, null);
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			FireSelectionChanged();
		}

		private void OnTodayActivities(object sender, EventArgs e)
		{
			FireTodaysActivities();
		}

		/// <summary>
		/// Draws only in the header of the sorted column, using image 2 for ascending and image 3
		/// otherwise, which the designer keys as sort_asc and sort_dsc. It is placed 8 pixels after
		/// the measured header text and 4 pixels below the cell top.
		/// </summary>
		private bool DrawSortIndicator(int textWidth, DataGridViewCellPaintingEventArgs e)
		{
			if (dataGridView.SortedColumn != dataGridView.Columns[e.ColumnIndex])
			{
				return false;
			}

			if (imageList.Images.Count < 4)
			{
				return false;
			}

			Image sortIndicator = (dataGridView.SortOrder == SortOrder.Ascending) ? imageList.Images[2] : imageList.Images[3];

			if (sortIndicator == null)
			{
				return false;
			}

			e.Graphics.DrawImage(sortIndicator, new Point(e.CellBounds.X + textWidth + 8, e.CellBounds.Y + 4));

			return true;
		}

		/// <summary>
		/// Paints the header cell in place of the grid's own painting: light blue fill, a white
		/// separator at the right edge and bold text at offset 2,5. The text width is measured for
		/// the sort indicator; with no text it stays 0, so the indicator sits 8 pixels from the
		/// left edge.
		/// </summary>
		private void DrawHeader(object sender, DataGridViewCellPaintingEventArgs e)
		{
			Color dgvColor = Color.FromArgb(193, 216, 240);
			SizeF size = new SizeF();

			using (Brush gridLineBrush = new SolidBrush(dataGridView.GridColor))
			using (Brush backColorBrush = new SolidBrush(dgvColor))
			using (Pen gridLinePen = new Pen(gridLineBrush))
			{
				e.Graphics.FillRectangle(backColorBrush, e.CellBounds);
				e.Graphics.DrawLine(Pens.White, e.CellBounds.Right - 1, e.CellBounds.Top - 4, e.CellBounds.Right - 1, e.CellBounds.Bottom);

				if (e.Value != null)
				{
					using (Font headerFont = new Font(e.CellStyle.Font, FontStyle.Bold))
					{
						e.Graphics.DrawString((String)e.Value, headerFont, Brushes.Black, e.CellBounds.X + 2, e.CellBounds.Y + 5, StringFormat.GenericDefault);
						size = e.Graphics.MeasureString((String)e.Value, headerFont);
					}
				}

			}

			DrawSortIndicator((int)size.Width, e);

			// Marking the event handled stops the grid from painting its default header over this
			// one.
			e.Handled = true;
		}

		private void OnCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Paint the header.
			if (e.RowIndex == -1)
			{
				// Row index -1 is the column header row; data cells keep the grid's default
				// painting.
				DrawHeader(sender, e);
			}
		}

		private void OnCellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Double-clicks on the header row or on the row header column have an index of -1 and
			// are ignored.
			if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
			{
				FireActivityDoubleClick();
			}
		}
		#endregion
	}
}
