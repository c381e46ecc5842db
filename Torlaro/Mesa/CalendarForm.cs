/*
 * Shows activities in a calendar with day, work-week, week and month views built on Infragistics
 * schedule controls, plus a multi-month navigator at the side. Two UltraCalendarInfo objects work
 * together: calendarInfoStore is bound to the filter control's full "activities" table, extended
 * with all-day marker rows for the navigator, while calendarInfoShow is bound to an empty clone
 * that only receives rows copied from the store for the dates the views ask to draw. Selections
 * are mirrored between the two by CopySelectedDatesToRight and CopySelectedDatesToLeft. Date
 * ranges requested by InitializeDay and InitializeWeek pile up in dateRangeToCopy and are copied
 * when the one-second timer fires UpdateActivities, which also sends queued drag, resize and edit
 * changes to the API. A draw filter rewrites appointment text with prefix details from
 * RetrieveMoreInfo, and each draw checks whether the visible dates changed, which is what triggers
 * reloading data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Infragistics.Win;
using Infragistics.Win.UltraWinSchedule;
using MesaAdmin;
using MesaUtilities;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.Printing;
using Infragistics.Win.Misc;
using Day = Infragistics.Win.UltraWinSchedule.Day;

namespace Mesa
{
	/// <summary>
	/// Implements IUIElementDrawFilter so DrawElement can replace appointment text and bounds
	/// before the controls paint them, and IToolTipItem so single-day appointment elements get
	/// their tooltip from GetToolTipInfo.
	/// </summary>
	public class CalendarForm : Form, IUIElementDrawFilter, IToolTipItem
	{
		/// <summary>
		/// Subject given to the marker rows that FillMonthViewInfo adds to the store table;
		/// CopyActivityFromStore skips any store appointment with this subject, so markers show in
		/// the navigator but never reach the show table.
		/// </summary>
		private const string THUMBNAILS_NAME = "88A05509-D8D6-477C-8E00-B5F33D2ADFE1";

		public bool ContextSet = false;
		/// <summary>
		/// When set to anything other than Invalid before loading, SetCalendarSetting uses it in
		/// place of the view style read from saved settings.
		/// </summary>
		public ViewStyle InitialViewStyle;

		private MesaActivity mesaActivity = new MesaActivity();

		/// <summary>
		/// Pending date range where the pair StartDateTime == MinValue and EndDateTime == MaxValue
		/// means nothing is pending; CopyActivityFromStore tests exactly that pair, and Clear
		/// restores it after each copy pass.
		/// </summary>
		private class NeedToShowDateRanges
		{
			public DateTime StartDateTime = DateTime.MinValue;
			public DateTime EndDateTime = DateTime.MaxValue;
			
			public NeedToShowDateRanges()
			{}

			public NeedToShowDateRanges(DateTime startDateTime, DateTime endDateTime)
			{
				this.StartDateTime = startDateTime;
				this.EndDateTime = endDateTime;
			}

			public void Clear()
			{
				StartDateTime = DateTime.MinValue;
				EndDateTime = DateTime.MaxValue;
			}
		}

		/// <summary>
		/// UpdateActivities only sends base information when its local update type is Changed.
		/// </summary>
		private enum ActivityUpdateType
		{
			Changed = 0,
			Removed = 1,
		}

		/// <summary>
		/// The integer value of these members is what SaveSettings writes into the viewstyle
		/// element, so Day is stored as 1 and Month as 4. Invalid never matches a real view, which
		/// is why code sets currentViewStyle to it before calling ChangeView to force a view to be
		/// applied.
		/// </summary>
		public enum ViewStyle
		{
			Invalid = 0,
			Day = 1,
			WorkWeek = 2,
			Week = 3,
			Month = 4,
		}

		/// <summary>
		/// Often written directly instead of through CurrentViewStyle, for example set to Invalid
		/// so the equality check at the top of ChangeView does not skip the next change.
		/// </summary>
		private ViewStyle currentViewStyle;
		/// <summary>
		/// The filter control's own "activities" table once DisplayFilteredMultiMonthActivities
		/// binds it, so the marker rows added by FillMonthViewInfo go into that table.
		/// </summary>
		private DataTable calendarInfoStoreDataTable = null;
		/// <summary>
		/// Schema-only clone of the activities table; it starts empty after each rebind and fills
		/// as CopyActivityFromStore and StoreToShowTable copy rows in.
		/// </summary>
		private DataTable calendarInfoShowDataTable = null;
		/// <summary>
		/// Union of the date ranges the show views asked to display since the last copy pass.
		/// </summary>
		private NeedToShowDateRanges dateRangeToCopy = new NeedToShowDateRanges();
		private ArrayList arlstNeedToShowDateRanges = new ArrayList(10);
		/// <summary>
		/// Appointments waiting to be sent to the API, keyed by OwnerKey so a second change to the
		/// same activity replaces the first entry instead of adding one.
		/// </summary>
		private Hashtable hshTblObjectsToUpdate = new Hashtable(10);
		/// <summary>
		/// Snapshots of both calendar infos taken on first load;
		/// DisplayFilteredMultiMonthActivities loads them into the freshly created infos after
		/// disposing the old ones.
		/// </summary>
		private MemoryStream calendarInfoShowResetStream = new MemoryStream();
		private MemoryStream calendarInfoStoreResetStream = new MemoryStream();
		private MesaApiUi mesaApiUi;
		/// <summary>
		/// Last navigator selection size and first day, kept by
		/// ultraCalendarMonthViewSelectionChanged to detect a change.
		/// </summary>
		private int lastMonthViewCount;
		private Day lastMonthViewFirstDay;
		private DataSet calendarInfoShowData = new DataSet("CalendarInfoShowData");
		private bool bFilter = true;
		private string strData = string.Empty;
		private string strXmlfilepath = string.Empty;
		private ViewStyle originalViewStyle = ViewStyle.Day;
		/// <summary>
		/// True while appointments are bulk rebound or restyled; UpdateActivities returns at once
		/// and the timer is not started while it is set.
		/// </summary>
		private bool loadingAppointments = false;
		private const string ErrMsgNoMoveRecurring = "ERROR:  Unable to move or resize recurring appointments.\r\n\r\nThis version requires that the recurring information be re-created to move the activity.";
		/// <summary>
		/// Maps activity guid to PrefixInfo for the visible range; RetrieveMoreInfo rebuilds it and
		/// GetApptText reads it.
		/// </summary>
		private Hashtable _prefixInfo = new Hashtable();
		private FenriNor _mainForm;
		/// <summary>
		/// Set for the duration of RetrieveAppointments; SelectWeek does nothing while it is true.
		/// </summary>
		private bool _bRetrieveAppointments = false;
		/// <summary>
		/// Reentry guard for OnVisibleDaysChanged.
		/// </summary>
		private bool _bDaysChanged = false;
		/// <summary>
		/// Loaded data page bounds, starting inverted (first MaxValue, last MinValue) so
		/// IsDateInPageRange is false for every date until the first page is computed.
		/// </summary>
		private DateTime _dateDataPageFirst = DateTime.MaxValue;
		private DateTime _dateDataPageLast = DateTime.MinValue;
		/// <summary>
		/// Visible range as last seen by CheckVisibleDays; the starting values differ from any real
		/// range, so the first draw counts as a change.
		/// </summary>
		private DateTime _dateVisibleLast = DateTime.MaxValue;
		private DateTime _dateVisibleFirst = DateTime.MinValue;
		private System.Windows.Forms.Panel CalendarPanel;
		private System.Windows.Forms.Panel panelDMWView;
		private Infragistics.Win.UltraWinSchedule.UltraCalendarLook ultraCalendarLook;
		private Infragistics.Win.UltraWinSchedule.UltraWeekView ultraWeekView;
		private Infragistics.Win.UltraWinSchedule.UltraMonthViewSingle ultraMonthView;
		private Infragistics.Win.UltraWinSchedule.UltraMonthViewMulti ultraCalendarMonthView;
		private UltraToolbarsManager ultraToolbarsManager1;
		private Infragistics.Win.UltraWinSchedule.UltraDayView ultraDayView;
		internal ActivityFilterCtrl activityFilterCtrl1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelCalendarMonthView;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelMonthSpacer;
		private System.Windows.Forms.MenuItem mnuEditActivity;
		private System.Windows.Forms.ContextMenu mnuCalendarPopup;
		private System.Windows.Forms.MenuItem mnuDeleteActivity;
		private System.Windows.Forms.Timer timerUpdateChangedActivities;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuAddAppointment;
		private System.Windows.Forms.MenuItem mnuAddTask;
		private System.Windows.Forms.MenuItem mnuTaskProperties;
		private UltraCalendarInfo calendarInfoShow;
		private UltraCalendarInfo calendarInfoStore;
		private MenuItem menuItem1;
		private MenuItem mnuSetInactive;
		private MenuItem mnuSetActive;
		private UltraCalendarInfo ultraCalendarInfoShowLeft;
		private UltraButton btnClose;
		private System.Windows.Forms.ToolTip toolTip1;
		private MenuItem mnuSendTo;

		/// <summary>
		/// ShowPrintPreview reads the view through this property to choose what to print.
		/// </summary>
		private ViewStyle CurrentViewStyle
		{
			get
			{
				return currentViewStyle;
			}
			set
			{
				currentViewStyle = value;
				ChangeView(currentViewStyle);
			}
		}

		/// <summary>
		/// InitializeComponent creates the controls and a first pair of calendar infos;
		/// InitCalendarInfos then replaces both infos with new instances wired to this form's
		/// handlers. The filter control's own date range filter is switched off;
		/// RetrieveAppointments sets the date filter instead.
		/// </summary>
		public CalendarForm(FenriNor mainForm, MesaApiUi mesaApiUi)
		{
			InitializeComponent();
			this.mesaApiUi = mesaApiUi;
			_mainForm= mainForm;

			InitCalendarInfos();

			activityFilterCtrl1.SetMesaApi(this.mesaApiUi);
			activityFilterCtrl1.DateRangeFilter = false;
		}

		/// <summary>
		/// Draw filters are attached before anything is shown, then views are bound, the saved view
		/// and filter are applied, and only after that are the reset snapshots taken and the
		/// original view style recorded.
		/// </summary>
		private void CalendarForm_Load(object sender, System.EventArgs e)
		{
			this.ultraDayView.DrawFilter = this;
			this.ultraWeekView.DrawFilter = this;
			this.ultraMonthView.DrawFilter = this;
			
			// Without an API object the filter keeps the Sunday first day set by the designer.
			if(mesaApiUi != null)
				this.activityFilterCtrl1.FirstDayOfWeek = mesaApiUi.FirstDayOfWeek;

			this.activityFilterCtrl1.CalendarUsage = true;

			this.InitializeViews();

			this.ToolBaseCheck("mnuCalendarFilter", this.activityFilterCtrl1.Visible);
			
			this.SetInitialMenuView();

			//	Initialize the right button context menues
			this.ultraDayView.ContextMenu = this.mnuCalendarPopup;
			this.ultraWeekView.ContextMenu = this.mnuCalendarPopup;
			this.ultraMonthView.ContextMenu = this.mnuCalendarPopup;
			this.ultraCalendarMonthView.ContextMenu = this.mnuCalendarPopup;

			// Get rid of the 'weekend' shading
			this.ultraCalendarMonthView.UseAlternateMonthAppearances = true;

			this.InitCalendarFromSettings();
			this.calendarInfoShow.AllowRecurringAppointments = true;
			// The snapshot is taken only while the stream is still empty, so the first load's
			// state is the one DisplayFilteredMultiMonthActivities restores every time.
			if (this.calendarInfoShowResetStream != null && this.calendarInfoShowResetStream.Length == 0)
			{
                this.calendarInfoShow.Save(this.calendarInfoShowResetStream, CalendarInfoCategories.All);
			}

			this.calendarInfoStore.AllowRecurringAppointments = true;

			if (this.calendarInfoStoreResetStream != null && this.calendarInfoStoreResetStream.Length == 0)
			{
                this.calendarInfoStore.Save(this.calendarInfoStoreResetStream, CalendarInfoCategories.All);
			}

			// Recorded after InitCalendarFromSettings so ChangedSettings only reports views the
			// user switched to afterwards.
			this.originalViewStyle = this.currentViewStyle;
		}

		/// <summary>
		/// Adds one named appearance per holiday to the shared look, each with colours and, when
		/// the embedded bitmap loads, a stretched background image, and then assigns them to fixed
		/// calendar dates. Passing false resets every per-date look instead.
		/// </summary>
		private void ShowHolidays(bool show)
		{
			if(show)
			{
				Infragistics.Win.Appearance appearance;
				Type t = this.GetType();
				Bitmap bitMap = null;
  
				appearance = this.ultraCalendarLook.Appearances.Add("New Year's Day");
				appearance.BackColor = Color.Yellow;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.New Years Day.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				appearance = this.ultraCalendarLook.Appearances.Add("St. Valentine's Day");
				appearance.ForeColor = Color.White;
				appearance.BackColor = Color.Pink;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.St. Valentines Day.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
      
				appearance = this.ultraCalendarLook.Appearances.Add("St. Patrick's Day");
				appearance.ForeColor = Color.White;
				appearance.BackColor = Color.LightGreen;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.St. Patricks Day.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				appearance = this.ultraCalendarLook.Appearances.Add("Independence Day");
				appearance.ForeColor = Color.Red;
				appearance.BackColor = Color.LightBlue;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.Independence Day.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				appearance = this.ultraCalendarLook.Appearances.Add("Halloween");
				appearance.ForeColor = Color.Black;
				appearance.BackColor = Color.Orange;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.Halloween.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				appearance = this.ultraCalendarLook.Appearances.Add("Christmas");
				appearance.ForeColor = Color.Red;
				appearance.BackColor = Color.LightGreen;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.Christmas.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				appearance = this.ultraCalendarLook.Appearances.Add("New Year's Eve");
				appearance.BackColor = Color.LightYellow;
				appearance.ImageBackgroundStyle = ImageBackgroundStyle.Stretched;
				if(MesaUtils.GetEmbeddedBitmap("Mesa.Calendar_Images.New Years Eve.bmp", t, ref bitMap))
				{
					appearance.ImageBackground = bitMap;
				}
  
				// DaysOfYearLook is indexed by month and then day, so [2, 14] is February 14 in
				// every year shown.
				this.ultraCalendarLook.DaysOfYearLook[1, 1].Appearance = this.ultraCalendarLook.Appearances["New Year's Day"];
				this.ultraCalendarLook.DaysOfYearLook[2, 14].Appearance = this.ultraCalendarLook.Appearances["St. Valentine's Day"];
				this.ultraCalendarLook.DaysOfYearLook[3, 17].Appearance = this.ultraCalendarLook.Appearances["St. Patrick's Day"];
				this.ultraCalendarLook.DaysOfYearLook[7, 4].Appearance = this.ultraCalendarLook.Appearances["Independence Day"];
				this.ultraCalendarLook.DaysOfYearLook[10, 31].Appearance = this.ultraCalendarLook.Appearances["Halloween"];
				this.ultraCalendarLook.DaysOfYearLook[12, 25].Appearance = this.ultraCalendarLook.Appearances["Christmas"];
				this.ultraCalendarLook.DaysOfYearLook[12, 31].Appearance = this.ultraCalendarLook.Appearances["New Year's Eve"];
			}
			else
			{
				this.ultraCalendarLook.ResetDaysOfYearLook();
			}
		}

		private void SetInitialMenuView()
		{
			this.ToolBaseCheck("mnuCalendarToday", true);
		}

		/// <summary>
		/// The store becomes the calendar info already held by the month navigator, while the three
		/// main views share calendarInfoShow and one look. All three are hidden and docked to fill
		/// the panel so that only the one ChangeView makes visible shows. SetCalendarView then only
		/// records the checked tool as the current style without changing visibility.
		/// </summary>
		private void InitializeViews()
		{
			this.calendarInfoStore = this.ultraCalendarMonthView.CalendarInfo;
			this.calendarInfoStore.AllowRecurringAppointments = true;
  
			this.ultraDayView.CalendarInfo = this.calendarInfoShow;
			this.ultraDayView.CalendarLook = this.ultraCalendarLook;
  
			this.ultraWeekView.CalendarInfo = this.calendarInfoShow;
			this.ultraWeekView.CalendarLook = this.ultraCalendarLook;
  
			this.ultraMonthView.CalendarInfo = this.calendarInfoShow;
			this.ultraMonthView.CalendarLook = this.ultraCalendarLook;
  
			this.ultraDayView.Visible = false;
			this.ultraWeekView.Visible = false;
			this.ultraMonthView.Visible = false;
  
			this.ultraDayView.Dock = DockStyle.Fill;
			this.ultraWeekView.Dock = DockStyle.Fill;
			this.ultraMonthView.Dock = DockStyle.Fill;

			// Passing true to GetDay creates the Day object when it does not exist yet.
			this.calendarInfoShow.ActiveDay = this.calendarInfoShow.GetDay(DateTime.Today,true);

			this.SetCalendarView();
		}

		/// <summary>
		/// Sets Checked on a StateButtonTool; a missing key does nothing, and a tool of another
		/// type makes the cast throw, which the empty catch absorbs.
		/// </summary>
		private void ToolBaseCheck(string toolBaseKey, bool check)
		{
			try
			{
				ToolBase tBase = null;
				if(this.GetToolBase(toolBaseKey, ref tBase))
				{
					((StateButtonTool)tBase).Checked = check;
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Returns true only when the key exists and the tool is not null; otherwise the ref
		/// argument keeps the value passed in.
		/// </summary>
		private bool GetToolBase(string toolKey, ref ToolBase toolBaseItem)
		{
			bool bFound = false;
			if(this.ultraToolbarsManager1.Tools.Exists(toolKey))
			{
				toolBaseItem = this.ultraToolbarsManager1.Tools[toolKey];
				bFound = toolBaseItem != null;
			}
			return bFound;
		}

		/// <summary>
		/// Missing tools and tools that are not StateButtonTool read as unchecked.
		/// </summary>
		private bool ToolBaseIsChecked(string toolBaseKey)
		{
			bool bCheck = false;

			try
			{
				ToolBase tBase = null;
				if(this.GetToolBase(toolBaseKey, ref tBase))
				{
					bCheck = ((StateButtonTool)tBase).Checked;
				}
			}
			catch
			{}

			return bCheck;
		}

		/// <summary>
		/// The filter panel's visibility follows the check state of the filter tool, and bFilter
		/// keeps a copy of it.
		/// </summary>
		private void ShowCalendarFilter()
		{
			bFilter = this.ToolBaseIsChecked("mnuCalendarFilter");
			this.activityFilterCtrl1.Visible = bFilter;
		}

		/// <summary>
		/// The first checked tool in the order Day, WorkWeek, Week, Month wins; if none is checked
		/// currentViewStyle keeps its value. The designer checks WorkWeek, so that is the style
		/// after first load unless settings change it.
		/// </summary>
		private void SetCalendarView()
		{
			if(this.ToolBaseIsChecked("mnuCalendarDay"))
			{
				this.currentViewStyle = ViewStyle.Day;
			}
			else if(this.ToolBaseIsChecked("mnuCalendarWorkWeek"))
			{
				this.currentViewStyle = ViewStyle.WorkWeek;
			}
			else if(this.ToolBaseIsChecked("mnuCalendarWeek"))
			{
				this.currentViewStyle = ViewStyle.Week;
			}
			else if(this.ToolBaseIsChecked("mnuCalendarMonth"))
			{
				this.currentViewStyle = ViewStyle.Month;
			}
		}

        /// <summary>
        /// Print preview an UltraSchedulePrintDocument
        /// </summary>
		public void ShowPrintPreview()
		{
			UltraSchedulePrintDocument spd = new UltraSchedulePrintDocument();
			UltraCalendarInfo ci;
			switch (this.CurrentViewStyle)
			{
				case ViewStyle.Day:
					ci = this.ultraDayView.CalendarInfo;
					spd.PrintStyle = SchedulePrintStyle.Daily;
					break;
				case ViewStyle.Month:
					ci = this.ultraMonthView.CalendarInfo;
					spd.PrintStyle = SchedulePrintStyle.Monthly;
					break;
				case ViewStyle.Week:
					ci = this.ultraDayView.CalendarInfo;
					spd.PrintStyle = SchedulePrintStyle.Detail;
					break;
				case ViewStyle.WorkWeek:
					ci = this.ultraWeekView.CalendarInfo;
					spd.PrintStyle = SchedulePrintStyle.Weekly;
					break;
				default:
					return;
			}
			// transfer all of the appointments from the original CalendarInfo to a
			// new CalendarInfo
			spd.CalendarInfo = new UltraCalendarInfo();
			// The day, week and month views are all bound to calendarInfoShow, so ci and the month
			// view's calendar info refer to the same collection and the index lines up.
			for (int i = 0; i < this.ultraMonthView.CalendarInfo.Appointments.Count; i++)
			{
				Appointment apptToBeCloned = ci.Appointments[i];
				Appointment appt = new Appointment(this.ultraMonthView.CalendarInfo.Appointments[i].StartDateTime, this.ultraMonthView.CalendarInfo.Appointments[i].EndDateTime);
				appt.AllDayEvent = this.ultraMonthView.CalendarInfo.Appointments[i].AllDayEvent;
				// Unfortunate limitation, must set the appointment's text with the
				// Subject property, not Activity.Label
				appt.Subject = apptToBeCloned.Subject;
				spd.CalendarInfo.Appointments.Add(appt);
			}

			// Store the start and end date from the visible months into the print document
			spd.StartDate = _dateVisibleFirst;
			spd.EndDate = _dateVisibleLast;

			// Set up the print start and end date
			spd.PrintRange = SchedulePrintRange.Custom;

			// Create a print dialog and set it's document property to our schedule print
			// document.  All other parameters we won't modify and will use the defaults
			// that the control provides--as a suggestion.
			UltraPrintPreviewDialog printPrev = new UltraPrintPreviewDialog();
			printPrev.Document = spd;
			printPrev.Show(this);

			// bring this to the front
			printPrev.BringToFront();
			printPrev.Activate();
		}

		/// <summary>
		/// Maps a toolbar key to a view; keys not listed are ignored.
		/// </summary>
		private void SetCalendarViewFromMenu(string menuKey)
		{
			switch(menuKey)
			{
				case "mnuCalendarDay":
					this.ChangeView(ViewStyle.Day);
					break;
				case "mnuCalendarWorkWeek":
					this.ChangeView(ViewStyle.WorkWeek);
					break;
				case "mnuCalendarWeek":
					this.ChangeView(ViewStyle.Week);
					break;
				case "mnuCalendarMonth":
					this.ChangeView(ViewStyle.Month);
					break;
			}
		}
		
		/// <summary>
		/// View tools go through ChangeView, Today reselects today within the current view, and the
		/// filter tool shows or hides the filter panel.
		/// </summary>
		private void ultraCalendarToolBarMgr_ToolClick(object sender, ToolClickEventArgs e)
		{
			switch(e.Tool.Key)
			{
				case "mnuCalendarDay":
				case "mnuCalendarWorkWeek":
				case "mnuCalendarWeek":
				case "mnuCalendarMonth":
					this.SetCalendarViewFromMenu(e.Tool.Key);
					break;
				case "mnuCalendarToday":
					this.ShowToday();
					break;
                case "mnuCalendarFilter":
                    this.ShowCalendarFilter();
                    break;
			}
		}

		/// <summary>
		/// Reports true when the navigator's selected day count changed, or when the count is
		/// unchanged and the first selected day moved. A count change updates lastMonthViewCount
		/// and returns before the first day is recorded. Example: five days selected starting
		/// Monday, then five starting Tuesday, gives true and stores Tuesday; an empty selection
		/// with an unchanged count gives false.
		/// </summary>
		private bool ultraCalendarMonthViewSelectionChanged()
		{
			bool retVal = false;

			if(this.calendarInfoStore != null)
			{
				if(this.calendarInfoStore.SelectedDateRanges.SelectedDaysCount != lastMonthViewCount)
				{
					lastMonthViewCount = this.calendarInfoStore.SelectedDateRanges.SelectedDaysCount;
					return true;
				}
				if(this.calendarInfoStore.SelectedDateRanges.SelectedDaysCount == 0)
					return false;
				if(lastMonthViewFirstDay != this.calendarInfoStore.SelectedDateRanges[0].FirstDay)
				{
					retVal = true;
					lastMonthViewFirstDay = this.calendarInfoStore.SelectedDateRanges[0].FirstDay;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Years of 1900 and earlier, such as DateTime.MinValue, are ignored. Otherwise the store
		/// gets the same active day and a one-day selection on it, and UpdateCalendarView copies
		/// that selection back to the show info and widens it to a week or work week when one of
		/// those tools is checked.
		/// </summary>
		private void calendarInfoShow_AfterActiveDayChanged(object sender, Infragistics.Win.UltraWinSchedule.AfterActiveDayChangedEventArgs e)
		{
			if(this.calendarInfoShow.ActiveDay.Date.Year > 1900)
			{
				this.calendarInfoStore.ActiveDay = this.calendarInfoShow.ActiveDay;
				this.calendarInfoStore.SelectedDateRanges.Clear();
				this.calendarInfoStore.SelectedDateRanges.Add(this.calendarInfoShow.ActiveDay.Date);
				this.UpdateCalendarView();

				this.ultraCalendarMonthView.Refresh();
			}
		}

		/// <summary>
		/// Keyboard moves of the time slot selection make the day of the new start time active,
		/// which in turn runs calendarInfoShow_AfterActiveDayChanged.
		/// </summary>
		private void ultraDayView_AfterPerformAction(object sender, Infragistics.Win.UltraWinSchedule.AfterDayViewPerformActionEventArgs e)
		{
			switch(e.Action)
			{
				// Day dateCell selection changes made via click or Tab key
				case UltraDayViewAction.TabToNextTimeSlot:
				case UltraDayViewAction.TabToPrevTimeSlot:
				case UltraDayViewAction.ExtendDownTimeSlotSelection:
				case UltraDayViewAction.ExtendUpTimeSlotSelection:
					if(this.ultraDayView.SelectedTimeSlotRange != null && this.ultraDayView.SelectedTimeSlotRange.StartDateTime > DateTime.MinValue)
					{
						this.calendarInfoShow.ActiveDay = this.calendarInfoShow.GetDay(this.ultraDayView.SelectedTimeSlotRange.StartDateTime, true);
					}
					break;
			}
		}

		/// <summary>
		/// Any failure while rebinding is shown as a formatted message instead of propagating.
		/// </summary>
		private void ListActivitiesFromCurrentView()
		{
			try
			{
				this.DisplayFilteredMultiMonthActivities();
			}
			catch(Exception ex)
			{
				MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly retrieve and bind calendar data.", ex.Message);
			}
		}

		/// <summary>
		/// Suppresses the control's own message box and shows a formatted message instead; the
		/// store handler and the show handler differ only in the text.
		/// </summary>
		private void calendarInfoStore_AppointmentDataError(object sender, Infragistics.Win.UltraWinSchedule.AppointmentDataErrorEventArgs e)
		{
			e.ShowMessageBox = false;
			MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to add or update an activity to the activity store table.", e.Message);
		}

		private void calendarInfoShow_AppointmentDataError(object sender, Infragistics.Win.UltraWinSchedule.AppointmentDataErrorEventArgs e)
		{
			e.ShowMessageBox = false;
            MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to add or update an activity to the activity show table.", e.Message);
		}

		/// <summary>
		/// When logged in, adding is always allowed, edit and properties need exactly one selected
		/// appointment, delete needs at least one, and Send To also needs mail to be configured.
		/// When not logged in every item is disabled.
		/// </summary>
		private void mnuCalendarPopup_Popup(object sender, System.EventArgs e)
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn)
			{
				this.mnuAddAppointment.Enabled = true;
  
				this.mnuAddTask.Enabled = true;
  
				this.mnuEditActivity.Enabled = this.calendarInfoShow.SelectedAppointments.Count == 1;

                mnuSendTo.Enabled = this.calendarInfoShow.SelectedAppointments.Count > 0 && mesaApiUi.MailConfigured;

                this.mnuDeleteActivity.Enabled = this.calendarInfoShow.SelectedAppointments.Count > 0;

				this.mnuTaskProperties.Enabled = this.calendarInfoShow.SelectedAppointments.Count == 1;

				EnableSetInactiveMenus();
			}
			else
			{
				this.mnuAddAppointment.Enabled = false;
				this.mnuAddTask.Enabled = false;
				this.mnuEditActivity.Enabled = false;
                this.mnuSendTo.Enabled = false;
                this.mnuDeleteActivity.Enabled = false;
				this.mnuTaskProperties.Enabled = false;
				this.mnuSetInactive.Enabled = false;
				this.mnuSetActive.Enabled = false;
			}
		}

		/// <summary>
		/// With no selection both items are off. With one, the row's "inactive" value decides which
		/// item is offered; a missing or non-bool value counts as active. With several, both are
		/// enabled because the selection may be mixed. GetActivityRow shows an error message when
		/// the appointment has no bound row.
		/// </summary>
		private void EnableSetInactiveMenus()
		{
			if(calendarInfoShow.SelectedAppointments.Count < 1)
			{
				mnuSetInactive.Enabled = false;
				mnuSetActive.Enabled = false;
			}
			else if(calendarInfoShow.SelectedAppointments.Count == 1)
			{
				bool inactive = false;

				Appointment appt = calendarInfoShow.SelectedAppointments[0];
				DataRow dr = this.GetActivityRow(appt);
				if(dr != null)
				{
					object val = null;
					if(this.GetActivityDataRowValue(dr, "inactive", out val, typeof(bool)))
					{
						inactive = (bool)val;
					}
				}

				mnuSetInactive.Enabled = !inactive;
				mnuSetActive.Enabled = inactive;
			}
			else
			{
				mnuSetInactive.Enabled = true;
				mnuSetActive.Enabled = true;
			}
		}

		/// <summary>
		/// The views' delete handlers cancel the built-in delete and call
		/// PromptAndDeleteActivities, so the prompt and database delete happen there.
		/// </summary>
		private void mnuDeleteActivity_Click(object sender, System.EventArgs e)
		{
			if(this.calendarInfoShow.SelectedAppointments.Count > 0)
			{
				this.DeleteSelectedActivities();
			}
		}

		private void mnuAddAppointment_Click(object sender, System.EventArgs e)
		{
			this.AddAppointment();
		}

		private void mnuAddTask_Click(object sender, System.EventArgs e)
		{
			this.AddTask();
		}

		private void mnuTaskProperties_Click(object sender, System.EventArgs e)
		{
			if(this.calendarInfoShow.SelectedAppointments.Count == 1)
			{
				Appointment appt = this.calendarInfoShow.SelectedAppointments[0];
  
				this.ShowCurrentActivityProperties(appt);
			}
		}

		private void mnuEditActivity_Click(object sender, System.EventArgs e)
		{
			if(this.calendarInfoShow.SelectedAppointments.Count == 1)
			{
				bool cancel = false;
				Appointment appt = this.calendarInfoShow.SelectedAppointments[0];
				string errMsg = this.EditActivity(ref appt, ref cancel);
				if(errMsg.Length > 0)
				{
					MesaUtilities.MesaUtils.ShowErrMsg(errMsg);
				}
			}
		}

		/// <summary>
		/// Only the first visible view in the order day, week, month performs the delete action.
		/// </summary>
		private void DeleteSelectedActivities()
		{
			if(this.calendarInfoShow.SelectedAppointments.Count > 0)
			{
				if(this.ultraDayView.Visible)
				{
					this.ultraDayView.PerformAction(UltraDayViewAction.DeleteActivity);
				}
				else if(this.ultraWeekView.Visible)
				{
					this.ultraWeekView.PerformAction(Infragistics.Win.UltraWinSchedule.WeekView.UltraWeekViewAction.DeleteActivity, false, false);
				}
				else if(this.ultraMonthView.Visible)
				{
					this.ultraMonthView.PerformAction(Infragistics.Win.UltraWinSchedule.MonthViewSingle.UltraMonthViewSingleAction.DeleteActivity, false, false);
				}
			}
		}


		/// <summary>
		/// Uses the first selected range of the show info as the new appointment's times, or opens
		/// an empty dialog when nothing is selected. The active day is saved before the filter
		/// refresh and put back afterwards so the views stay on that day.
		/// </summary>
		private void AddAppointment()
		{
			if(this.calendarInfoShow != null)
			{
				if(this.calendarInfoShow.SelectedDateRanges.Count > 0)
				{
					object startDateTime = this.calendarInfoShow.SelectedDateRanges[0].StartDate;
					object endDateTime = this.calendarInfoShow.SelectedDateRanges[0].EndDate;
  
					this.AddAppointment(startDateTime, endDateTime);

					Day activeDay = this.calendarInfoShow.ActiveDay;

					this.activityFilterCtrl1.RefreshData();

					this.calendarInfoShow.ActiveDay = activeDay;
				}
				else
				{
					this.NewActivity(1);

					Day activeDay = this.calendarInfoShow.ActiveDay;

					this.activityFilterCtrl1.RefreshData();

					this.calendarInfoShow.ActiveDay = activeDay;
				}
			}
		}

		/// <summary>
		/// Subtype 1 is what this form passes for appointments and 2 for tasks.
		/// </summary>
		private void AddAppointment(object startDateTime, object endDateTime)
		{
			if(this.calendarInfoShow != null)
			{
				this.NewActivity(1, startDateTime, endDateTime);
			}
		}

		private void AddTask()
		{
			if(this.calendarInfoShow != null)
			{
				if(this.calendarInfoShow.SelectedDateRanges.Count > 0)
				{
					object startDateTime = this.calendarInfoShow.SelectedDateRanges[0].StartDate;
					object endDateTime = this.calendarInfoShow.SelectedDateRanges[0].EndDate;

					this.NewActivity(2, startDateTime, endDateTime);
				}
				else
				{
					this.NewActivity(2);
				}
			}
		}

		/// <summary>
		/// The worker runs the creation dialog; errors are shown, and unless the dialog was
		/// cancelled the prefix information is reloaded so the new activity's text gets its
		/// details. The overload without dates does not reload it.
		/// </summary>
		private void NewActivity(int subType, object startDateTime, object endDateTime)
		{
			DataRow newActivityRow = null;
			DialogResult dlgResult = DialogResult.Cancel;
			MesaActivityWorker activityWorker = new MesaActivityWorker();
			string err = activityWorker.NewActivity
				(this,
				this.mesaApiUi, 
				subType, 
				startDateTime, 
				endDateTime, 
				ref dlgResult, 
				ref newActivityRow);

			if(err.Length > 0)
			{
				MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly create and update an activity.", err);
			}
			if(dlgResult != DialogResult.Cancel)
			{
				this.RetrieveMoreInfo();
			}
		}

		private void NewActivity(int subType)
		{
			DataRow newActivityRow = null;
            DialogResult dlgResult = DialogResult.Cancel;
			MesaActivityWorker activityWorker = new MesaActivityWorker();
			string err = activityWorker.NewActivity
				(this,
				this.mesaApiUi, 
				subType, 
				null, 
				null, 
				ref dlgResult, 
				ref newActivityRow);

			if(err.Length > 0)
			{
				MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly create and update an activity.", err);
			}
		}

		/// <summary>
		/// OwnerKey is bound to the "objectid" column, so it holds the activity guid as text; an
		/// empty key or null appointment gives Guid.Empty.
		/// </summary>
		private Guid GetActivityId(Appointment appt)
		{
			Guid activityId = Guid.Empty;
			if(appt != null && appt.OwnerKey.Length > 0)
			{
				activityId = MesaUtilsBase.ParseGuid(appt.OwnerKey);
			}
			return activityId;
		}

		/// <summary>
		/// Returns true only when the column exists and its value's runtime type equals valType
		/// exactly. A DBNull value leaves val set to DBNull and returns false; a missing column
		/// throws inside the try, leaving val null. Example: a "completiondate" of DBNull returns
		/// false, so UpdateActivityFromDataRow clears strikeout.
		/// </summary>
		private bool GetActivityDataRowValue(DataRow dr, string columnKey, out object val, Type valType)
		{
			bool bFound = false;
			val = null;

			try
			{
				if(dr != null)
				{
					val = dr[columnKey];
					bFound = val.GetType() == valType;
				}
			}
			catch
			{
	
			}

			return bFound;
		}

		/// <summary>
		/// The built-in appointment dialog is always cancelled. Holding Alt opens the properties of
		/// the activity; otherwise the activity's own edit form opens through EditActivity.
		/// </summary>
		private void calendarInfoShow_BeforeDisplayAppointmentDialog(object sender, Infragistics.Win.UltraWinSchedule.DisplayAppointmentDialogEventArgs e)
		{
			e.Cancel = true; //prevent calendar from trying to display it's own dialog
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn && e != null && e.Appointment != null)
			{
				Appointment appt = e.Appointment;
				if((ModifierKeys & Keys.Alt) != 0)
				{
					this.ShowCurrentActivityProperties(appt);
					return;
				}

				bool cancel = false;
				string errMsg = this.EditActivity(ref appt, ref cancel);
				if(errMsg.Length > 0)
				{
					MesaUtilities.MesaUtils.ShowErrMsg(errMsg);
				}
			}
		}

		/// <summary>
		/// Appointments without a parsable guid are ignored.
		/// </summary>
		private void ShowCurrentActivityProperties(Appointment appt)
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn && appt != null)
			{
				//	Get the object id out of the appointment object
				Guid activityId = this.GetActivityId(appt);
				if(Guid.Empty != activityId)
				{
					this.mesaApiUi.ShowObjectProperties(activityId);
				}
			}
		}

		/// <summary>
		/// Keeps the filter tool's checked state matching the panel's visibility.
		/// </summary>
		private void activityFilterCtrl1_VisibleChanged(object sender, System.EventArgs e)
		{
			this.ToolBaseCheck("mnuCalendarFilter", this.activityFilterCtrl1.Visible);
		}

		/// <summary>
		/// Only a FenriNor top-level form is asked to unhook this form's events.
		/// </summary>
		private void UnhookFormEvents()
		{
			if(this.TopLevelControl is FenriNor)
			{
				((FenriNor)this.TopLevelControl).UnhookFormEvents(this);
			}
		}

		/// <summary>
		/// Queued drag and resize changes are sent before closing, and settings are saved only when
		/// the view or filter changed. Save errors are shown but do not cancel the close.
		/// </summary>
		private void CalendarForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this.UnhookFormEvents();

			this.UpdateActivities();

			// only save if there's been a change
			if(this.ChangedSettings())
			{
				string err = this.SaveSettings();
				if(err.Length > 0)
				{
					MesaUtilities.MesaUtils.ShowErrMsg(err);
				}
			}
		}

		// Get the selection defined by drag operations
		private bool GetSelectedDateRange(ref DateTime startDateTime, ref DateTime endDateTime)
		{
			bool bVal = false;

			if(this.ultraDayView.Visible && this.ultraDayView.SelectedTimeSlotRange != null)
			{
				startDateTime = this.ultraDayView.SelectedTimeSlotRange.StartDateTime;
				endDateTime = this.ultraDayView.SelectedTimeSlotRange.EndDateTime;
				bVal = true;
			}
			if(this.ultraWeekView.Visible || this.ultraMonthView.Visible)
			{
				if(this.calendarInfoShow.SelectedDateRanges.Count > 0)
				{
					startDateTime = this.calendarInfoShow.SelectedDateRanges[0].StartDate;
					endDateTime = this.calendarInfoShow.SelectedDateRanges[0].EndDate;
					if(endDateTime == startDateTime && 
						endDateTime.Hour == 0 && endDateTime.Minute == 0)
					{
						startDateTime = new DateTime(startDateTime.Date.Year, startDateTime.Date.Month, startDateTime.Date.Day, 
							this.calendarInfoShow.DaysOfWeek[startDateTime.DayOfWeek].WorkDayStartTime.Hour,
							this.calendarInfoShow.DaysOfWeek[startDateTime.DayOfWeek].WorkDayStartTime.Minute,
							this.calendarInfoShow.DaysOfWeek[startDateTime.DayOfWeek].WorkDayStartTime.Second);
						endDateTime = startDateTime.AddMinutes(15);
					}
					bVal = true;
				}
			}

			return bVal;
		}

		/// <summary>
		/// Either the filter control's changed flag or a view different from the one in place at
		/// the end of loading counts as a change.
		/// </summary>
		private bool ChangedSettings()
		{
			bool bRetVal = this.activityFilterCtrl1.ChangedSettings;
			if(!bRetVal)
			{
				bRetVal = this.currentViewStyle != this.originalViewStyle;
			}
			return bRetVal;
		}

		/// <summary>
		/// Writes calendar XML with the numeric view style and the filter control's settings inside
		/// a filter element, for example viewstyle 3 for Week. If reading the filter settings
		/// fails, nothing is saved and that error is returned. When not logged in it returns an
		/// empty string without saving. The wait cursor covers the save.
		/// </summary>
		private string SaveSettings()
		{
			string err = string.Empty;

			if(this.mesaApiUi == null || !this.mesaApiUi.LoggedIn)
				return err;

			Cursor.Current = Cursors.WaitCursor;

			StringBuilder strSXml = new StringBuilder(1024);
			string strFilterSettings = string.Empty;

			strSXml.Append("<calendar>");
			strSXml.AppendFormat("\r\n\t<viewstyle>{0}</viewstyle>", (int)this.currentViewStyle);

			err = this.activityFilterCtrl1.GetFilterSettings(ref strFilterSettings);
			if(err.Length == 0)
			{
				strSXml.Append("\r\n\t<filter>");
				strSXml.Append(strFilterSettings);
				strSXml.Append("\r\n\t</filter>");
				
				strSXml.Append("\r\n</calendar>");
				
				err = this.mesaApiUi.SaveUserSettings(SettingsType.CalendarInfo, strSXml.ToString());
			}

			Cursor.Current = Cursors.Default;
			return err;
		}

		/// <summary>
		/// The same XML string goes to SetCalendarSetting for the view and to the filter control
		/// for its own settings. A read error is shown and both are skipped.
		/// </summary>
		private void InitCalendarFromSettings()
		{
			string xmlSettings = string.Empty;
			DateTime dtSettingsLastModified = DateTime.MinValue;

			Cursor.Current = Cursors.WaitCursor;

			string err = this.mesaApiUi.GetUserSettings((int)SettingsType.CalendarInfo, ref xmlSettings, ref dtSettingsLastModified);
			
			Cursor.Current = Cursors.Default;
			
			if(err.Length > 0)
			{
				MesaUtilities.MesaUtils.ShowErrMsg(err);
				return;
			}

			this.SetCalendarSetting(xmlSettings);

			// Settings for Activity List Filter
			this.activityFilterCtrl1.XmlSettings = xmlSettings;
			this.activityFilterCtrl1.InitFilterFromSettings();
		}

		/// <summary>
		/// Strings of ten characters or fewer count as no saved settings and give the work week
		/// view. InitialViewStyle, when set, takes precedence over the saved value. A missing or
		/// unparsable viewstyle leaves Invalid; since currentViewStyle was just set to Invalid too,
		/// ChangeView then returns without switching. Parse errors are shown as a message.
		/// </summary>
		private void SetCalendarSetting(string xmlSettings)
		{
			if(xmlSettings.Length > 10)
			{
				try
				{
					ViewStyle viewStyle = ViewStyle.Invalid;
					if(this.InitialViewStyle == ViewStyle.Invalid)
					{
						XmlDocument xmlDoc = new XmlDocument();
						xmlDoc.LoadXml(xmlSettings);
						if(xmlDoc.HasChildNodes)
						{
							XmlNode xmlNode = xmlDoc.SelectSingleNode("calendar/viewstyle");
							if(xmlNode != null)
							{
								viewStyle = MesaUtilsBase.ParseEnumerator<ViewStyle>(xmlNode.InnerText, ViewStyle.Invalid);
							}
						}
					}
					else
					{
						viewStyle = this.InitialViewStyle;
					}

					// Invalid never equals a real style, so the equality check in ChangeView
					// cannot skip the switch.
					this.currentViewStyle = ViewStyle.Invalid;
					this.ChangeView(viewStyle);
				}
				catch(Exception e)
				{
					MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to parse the last saved calendar settings.", e.Message);
				}
			}
			else
			{
				this.currentViewStyle = ViewStyle.Invalid;
				this.ChangeView(ViewStyle.WorkWeek);
			}
		}


		/// <summary>
		/// A left click in the navigator pushes its selection to the main views.
		/// </summary>
		private void ultraCalendarMonthView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				this.UpdateCalendarView();
			}
		}

		/// <summary>
		/// Returns at once when the style is unchanged. Otherwise it checks the matching tool, sets
		/// up the selection for the new style, makes the right view visible and scrolls to the
		/// first selected date, all between BeginUpdate and EndUpdate on the four controls so they
		/// repaint once. Day view opens today when nothing was selected, otherwise the store's
		/// active day. Work week is shown in the day view with five days selected; Month only
		/// changes visibility.
		/// </summary>
		internal void ChangeView(ViewStyle newViewStyle)
		{
			if(this.currentViewStyle == newViewStyle)
			{
				return;
			}

			// The store's first selected day decides whether Day view starts on today or on an
			// existing date.
			DateTime startingDate = DateTime.MinValue;
			if(this.calendarInfoStore.SelectedDateRanges.Count > 0)
			{
				startingDate = this.calendarInfoStore.SelectedDateRanges[0].FirstDay.Date;
			}

			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();
			this.ultraMonthView.BeginUpdate();
			this.ultraCalendarMonthView.BeginUpdate();

			switch(newViewStyle)
			{
				case ViewStyle.Day:
					this.ToolBaseCheck("mnuCalendarDay", true);
					//	Jump to the previous day view if there was previous date
					if(startingDate == DateTime.MinValue)
					{
						this.ShowToday();
					}
					else
					{
						//	Preserve current selection
						bool preserve = this.currentViewStyle == ViewStyle.Week || this.currentViewStyle == ViewStyle.WorkWeek;
						if(this.calendarInfoStore.ActiveDay != null)
						{
							this.calendarInfoStore.SelectedDateRanges.Clear();
							startingDate = this.calendarInfoStore.ActiveDay.Date;
						}
						this.ShowDayView(startingDate, preserve);
					}
					this.ultraDayView.Visible = true;
					this.ultraWeekView.Visible = false;
					this.ultraMonthView.Visible = false;
					break;
				
				case ViewStyle.WorkWeek:
					this.ToolBaseCheck("mnuCalendarWorkWeek", true);
					this.SelectWorkWeek();
					this.ultraDayView.Visible = true;
					this.ultraWeekView.Visible = false;
					this.ultraMonthView.Visible = false;
					break;

				case ViewStyle.Week:
					this.ToolBaseCheck("mnuCalendarWeek", true);
					this.SelectWeek();
					this.ultraWeekView.Visible = true;
					this.ultraMonthView.Visible = false;
					this.ultraDayView.Visible = false;
					break;
				
				case ViewStyle.Month:
					this.ToolBaseCheck("mnuCalendarMonth", true);
					this.ultraMonthView.Visible = true;
					this.ultraWeekView.Visible = false;
					this.ultraDayView.Visible = false;
					break;
			}
			this.currentViewStyle = newViewStyle;
			this.EnsureFirstSelectedDateVisible();

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
			this.ultraMonthView.EndUpdate();
			this.ultraCalendarMonthView.EndUpdate();
		}

		/// <summary>
		/// Clears both selections, selects and activates today, then reshapes the selection for the
		/// checked view: a work week or week around today, or the current month scrolled into the
		/// month view and the navigator. In Day view only today stays selected.
		/// </summary>
		internal void ShowToday()
		{
			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();
			this.ultraMonthView.BeginUpdate();
			this.ultraCalendarMonthView.BeginUpdate();

			this.calendarInfoShow.SelectedDateRanges.Clear();
			this.calendarInfoStore.SelectedDateRanges.Clear();

			this.VerifyTodaySelected();

			if(this.ToolBaseIsChecked("mnuCalendarWorkWeek"))
			{
				this.SelectWorkWeek();
			}
			else if(this.ToolBaseIsChecked("mnuCalendarWeek"))
			{
				this.SelectWeek();
			}
			else if(this.ToolBaseIsChecked("mnuCalendarMonth"))
			{
				DateTime now = DateTime.Now;
				DateTime firstDayInMonth = new DateTime(now.Year, now.Month, 1);
				this.ultraMonthView.ScrollDayIntoView(firstDayInMonth, true);
				this.ultraCalendarMonthView.EnsureVisible(this.calendarInfoStore.GetMonth(now));
			}

			this.EnsureFirstSelectedDateVisible();

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
			this.ultraMonthView.EndUpdate();
			this.ultraCalendarMonthView.EndUpdate();
		}

		/// <summary>
		/// Adds today to the store's selection when no selected range contains it, then marks it
		/// selected and active in both infos. Setting the show info's active day runs
		/// calendarInfoShow_AfterActiveDayChanged.
		/// </summary>
		private void VerifyTodaySelected()
		{
			bool bFound = false;
			Day day = this.calendarInfoShow.GetDay(DateTime.Today, true);
			for(int i = 0; i < this.calendarInfoStore.SelectedDateRanges.Count; i++)
			{
				for(int j = 0; j < this.calendarInfoStore.SelectedDateRanges[i].Days.Count; j++)
				{
					if(day == this.calendarInfoStore.SelectedDateRanges[i].Days[j])
					{
						bFound = true;
						break;
					}
				}
				if(bFound)
					break;
			}
			if(!bFound)
			{
				this.calendarInfoStore.SelectedDateRanges.Add(DateTime.Today);
			}
			day.Selected = true;
			this.calendarInfoShow.ActiveDay = day;
			this.calendarInfoStore.ActiveDay = day;
		}

		/// <summary>
		/// Returns the span the visible view covers, widened to start at 00:00:00 and end at
		/// 23:59:59. The day view starts from its earliest visible day; the week view covers its
		/// week plus one extra day; the month view covers 31 days from its first visible day.
		/// Example: a month view starting March 29 gives March 29 00:00:00 to April 29 23:59:59.
		/// With no view visible it returns false and MaxValue and MinValue.
		/// </summary>
		private bool GetVisibleDateRange(out DateTime startDate, out DateTime endDate)
		{
			startDate = DateTime.MaxValue;
			endDate = DateTime.MinValue;

			if(this.ultraDayView.Visible)
			{
				foreach(VisibleDay day in this.ultraDayView.VisibleDays)
				{
					startDate = startDate.CompareTo(day.Date) > 0 ? day.Date : startDate;
					endDate = endDate.CompareTo(day.Date) < 0 ? day.Date : startDate;
				}

				// Start of day
				startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
				// End of day
				endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
				return true;
			}

			if(this.ultraWeekView.Visible)
			{
				// Start of day
				DateTime dateFirst = this.ultraWeekView.VisibleWeek.FirstDate;
				startDate = new DateTime(dateFirst.Year, dateFirst.Month, dateFirst.Day, 0, 0, 0);

				//	End of day
				DateTime dateLast = this.ultraWeekView.VisibleWeek.LastDate;
				endDate = new DateTime(dateLast.Year, dateLast.Month, dateLast.Day, 23, 59, 59);

				// Add one more day
				endDate = endDate.AddDays(1);
				return true;
			}

			if(this.ultraMonthView.Visible)
			{
				// Use start of day with this view (For whatever reason, the firstvisibleday seems to
				// sometimes start at 7:00 am instaed of midnight.)
				DateTime dateFirst = this.ultraMonthView.FirstVisibleDay.Date;

				// End date is 31 days after the first date
				DateTime dateLast = dateFirst.AddDays(31);
				startDate = new DateTime(dateFirst.Year, dateFirst.Month, dateFirst.Day, 0, 0, 0);

				// End of day
				endDate = new DateTime(dateLast.Year, dateLast.Month, dateLast.Day, 23, 59, 59);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds the prefix table for the visible range plus one day on each side. The table is
		/// cleared first, so after any failure, empty result or missing view, GetApptText falls
		/// back to the subject alone. Only the first row for each activity id is kept. Exceptions
		/// are passed to the exception handler and give false.
		/// </summary>
		private bool RetrieveMoreInfo()
		{
			try
			{
				//	Clear the 'more info' table.
				this._prefixInfo.Clear();

				DateTime dateStart;
				DateTime dateEnd;
				if(!this.GetVisibleDateRange(out dateStart, out dateEnd))
					return false;

				DataSet dataSet;
				string err = ((MesaApi) this.mesaApiUi).ActivitiesGetMoreInfo(out dataSet, dateStart.AddDays(-1), dateEnd.AddDays(1));

				//	Get the unexpected out of the way first
				if(err.Length > 0)
					return false;
				if(dataSet.Tables[0].Rows.Count <= 0)
					return false;

				//	Swizzle through the data results
				foreach(DataRow dataRow in dataSet.Tables[0].Rows)
				{
					string subType = CompleteActivity.GetSubtypeDescription
						(this.mesaApiUi, MesaUtilsBase.ParseInteger(dataRow["subtype"], -1));
					Guid activityId = MesaUtilsBase.ParseGuid(dataRow["activityid"]);
					
					if(!this._prefixInfo.Contains(activityId))
					{
						this._prefixInfo.Add(activityId, 
							new PrefixInfo
							( MesaUtilsBase.ParseString(dataRow["contactname"]), 
							  subType,
							  MesaUtilsBase.ParseString(dataRow["companyname"]), 
							  MesaUtilsBase.ParseString(dataRow["companyphone"]), 
							  MesaUtilsBase.ParseString(dataRow["phonenbr"])));
					}
				}
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException(e);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Copies the store's selection to the show info, scrolls to it, and widens it to a work
		/// week or week when one of those tools is checked.
		/// </summary>
		private void UpdateCalendarView()
		{
			if(this.calendarInfoStore == null)
				return;

			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();
			this.ultraMonthView.BeginUpdate();
			this.ultraCalendarMonthView.BeginUpdate();

			this.CopySelectedDatesToRight();

			this.EnsureFirstSelectedDateVisible();

			if(this.ToolBaseIsChecked("mnuCalendarWorkWeek"))
			{
				this.SelectWorkWeek();
			}
			else if(this.ToolBaseIsChecked("mnuCalendarWeek"))
			{
				this.SelectWeek();
			}

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
			this.ultraMonthView.EndUpdate();
			this.ultraCalendarMonthView.EndUpdate();
		}

		/// <summary>
		/// Same steps as UpdateCalendarView but copies the show selection into the store, and does
		/// not scroll.
		/// </summary>
		private void UpdateCalendarViewToLeft()
		{
			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();
			this.ultraMonthView.BeginUpdate();
			this.ultraCalendarMonthView.BeginUpdate();

			this.CopySelectedDatesToLeft();

			if(this.ToolBaseIsChecked("mnuCalendarWorkWeek"))
			{
				this.SelectWorkWeek();
			}
			else if(this.ToolBaseIsChecked("mnuCalendarWeek"))
			{
				this.SelectWeek();
			}

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
			this.ultraMonthView.EndUpdate();
			this.ultraCalendarMonthView.EndUpdate();
		}



		/// <summary>
		/// Day and week views scroll to the first selected date at that weekday's work start time;
		/// the month view scrolls to the first of that date's month. Example: first selected
		/// Wednesday the 12th with an 08:30 work start makes the day view show the 08:30 slot on
		/// the 12th.
		/// </summary>
		private void EnsureFirstSelectedDateVisible()
		{
			if(this.calendarInfoStore.SelectedDateRanges.Count < 1)
				return;

			DateTime firstDate = this.calendarInfoStore.SelectedDateRanges[0].FirstDay.Date;			

			if(this.ultraDayView.Visible || this.ultraWeekView.Visible)
			{
				DateTime workDayStart = new DateTime(
					firstDate.Date.Year, 
					firstDate.Date.Month, 
					firstDate.Date.Day,
					this.calendarInfoShow.DaysOfWeek[firstDate.DayOfWeek].WorkDayStartTime.Hour,
					this.calendarInfoShow.DaysOfWeek[firstDate.DayOfWeek].WorkDayStartTime.Minute,
					this.calendarInfoShow.DaysOfWeek[firstDate.DayOfWeek].WorkDayStartTime.Second);
				if(this.ultraDayView.Visible)
					this.ultraDayView.EnsureTimeSlotVisible(workDayStart, true);
				if(this.ultraWeekView.Visible)
				{
					this.ultraWeekView.ScrollDayIntoView(workDayStart);
				}
			}
			else if(this.ultraMonthView.Visible)
			{
				DateTime firstDayInMonth = new DateTime(firstDate.Date.Year, firstDate.Date.Month, 1);
				this.ultraMonthView.ScrollDayIntoView(firstDayInMonth, true);
			}
		}

		/// <summary>
		/// Replaces the show info's selected ranges and selected appointments with the store's, so
		/// the main views follow the navigator.
		/// </summary>
		private void CopySelectedDatesToRight()
		{
			UltraCalendarInfo fromCalendarInfo = this.calendarInfoStore;
			UltraCalendarInfo toCalendarInfo = this.calendarInfoShow;

			if(fromCalendarInfo != null && toCalendarInfo != null)
			{
				this.ultraDayView.BeginUpdate();
				this.ultraWeekView.BeginUpdate();
				this.ultraMonthView.BeginUpdate();
				this.ultraCalendarMonthView.BeginUpdate();

				toCalendarInfo.SelectedDateRanges.Clear();
				toCalendarInfo.SelectedAppointments.Clear();
				for(int i=0; i<fromCalendarInfo.SelectedDateRanges.Count; i++)
				{
					// Ranges are copied by start and end date, since Day objects belong to their
					// own calendar info.
					toCalendarInfo.SelectedDateRanges.Add
						(fromCalendarInfo.SelectedDateRanges[i].StartDate, fromCalendarInfo.SelectedDateRanges[i].EndDate);
				}
				for(int i=0; i<fromCalendarInfo.SelectedAppointments.Count; i++)
				{
					toCalendarInfo.SelectedAppointments.Add(fromCalendarInfo.SelectedAppointments[i]);
				}

				this.ultraDayView.EndUpdate();
				this.ultraWeekView.EndUpdate();
				this.ultraMonthView.EndUpdate();
				this.ultraCalendarMonthView.EndUpdate();
			}
		}

		/// <summary>
		/// Reverse of CopySelectedDatesToRight: the store's selection is replaced with the show
		/// info's.
		/// </summary>
		private void CopySelectedDatesToLeft()
		{
			UltraCalendarInfo fromCalendarInfo = this.calendarInfoShow;
			UltraCalendarInfo toCalendarInfo = this.calendarInfoStore;

			if(fromCalendarInfo != null && toCalendarInfo != null)
			{
				this.ultraDayView.BeginUpdate();
				this.ultraWeekView.BeginUpdate();
				this.ultraMonthView.BeginUpdate();
				this.ultraCalendarMonthView.BeginUpdate();

				// shouldn't ever be more than one selected day range, but no harm in copying
				// them all over.  Likewise, shouldn't ever be more than one
				// selected appointment either.
				toCalendarInfo.SelectedDateRanges.Clear();
				toCalendarInfo.SelectedAppointments.Clear();
				for(int i=0; i<fromCalendarInfo.SelectedDateRanges.Count; i++)
				{
					toCalendarInfo.SelectedDateRanges.Add
						(fromCalendarInfo.SelectedDateRanges[i].StartDate, fromCalendarInfo.SelectedDateRanges[i].EndDate);
				}
				for(int i=0; i<fromCalendarInfo.SelectedAppointments.Count; i++)
				{
					toCalendarInfo.SelectedAppointments.Add(fromCalendarInfo.SelectedAppointments[i]);
				}

				this.ultraDayView.EndUpdate();
				this.ultraWeekView.EndUpdate();
				this.ultraMonthView.EndUpdate();
				this.ultraCalendarMonthView.EndUpdate();
			}
		}

		/// <summary>
		/// Adds a one-day range for the date to the store, after clearing it unless the selection
		/// is preserved, mirrors it to the show info, and makes that day selected and active in
		/// both.
		/// </summary>
		private void ShowDayView(DateTime dateToShow, bool preserveSelection)
		{
			Day firstDay = this.calendarInfoShow.GetDay(dateToShow, true);
			if(!preserveSelection)
			{
				this.calendarInfoStore.SelectedDateRanges.Clear();
			}
			this.calendarInfoStore.SelectedDateRanges.Add(dateToShow, dateToShow);
			this.CopySelectedDatesToRight();
			firstDay.Selected = true;
			this.calendarInfoShow.ActiveDay = firstDay;
			this.calendarInfoStore.ActiveDay = firstDay;
		}

		/// <summary>
		/// Does nothing while RetrieveAppointments runs. The store's first selected day, or today
		/// when nothing is selected, becomes a single selected day, which the week view shows as
		/// part of its week.
		/// </summary>
		private void SelectWeek()
		{
			if(_bRetrieveAppointments)
				return;

			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();

			Day firstDay = calendarInfoStore.GetDay(DateTime.Today, true);
			if (this.calendarInfoStore.SelectedDateRanges.Count == 0)
			{
				this.calendarInfoStore.SelectedDateRanges.Add(DateTime.Today);
			}
			if (this.calendarInfoStore.SelectedDateRanges.Count > 0)
			{
				if (this.calendarInfoStore.SelectedDateRanges.Count > 0)
					firstDay = this.calendarInfoStore.SelectedDateRanges[0].FirstDay;
				this.calendarInfoStore.SelectedDateRanges.Clear(); 
				// The count argument gives the days added after the first, as the 4 in
				// SelectWorkWeek gives five days, so 0 selects just that day.
				this.calendarInfoStore.SelectedDateRanges.Add(firstDay.Date, 0);
				this.CopySelectedDatesToRight();
				this.EnsureFirstSelectedDateVisible();
			}

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
		}

		/// <summary>
		/// Starts from the first date of the week containing the first selected day and moves
		/// forward up to six days until the store reports a work day, then selects that day plus
		/// four more. Example: a week starting on a non-work Sunday with Monday a work day selects
		/// Monday to Friday. If none of the first six days is a work day, the seventh is used.
		/// </summary>
		private void SelectWorkWeek()
		{
			//	A workweek is always shown in the day view
			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();

			Day firstDay = this.calendarInfoStore.GetDay(DateTime.Today, true);
			if(this.calendarInfoStore.SelectedDateRanges.Count == 0)
			{
				this.calendarInfoStore.SelectedDateRanges.Add(DateTime.Today);
			}
			if(this.calendarInfoStore.SelectedDateRanges.Count > 0)
			{
				DateTime firstDayOfWeek = this.calendarInfoStore.SelectedDateRanges[0].FirstDay.Week.FirstDate;
				// find first 'actual' work day in week - needed due to timezone differences of sunday at 7:00pm
				for(int i = 0; i < 6; i++)
				{
					if(this.calendarInfoStore.GetDay(firstDayOfWeek, true).DayOfWeek.IsWorkDay)
						break;
					firstDayOfWeek = firstDayOfWeek.AddDays(1);
				}

				// add 5 workdays
				this.calendarInfoStore.SelectedDateRanges.Clear();
				this.calendarInfoStore.SelectedDateRanges.Add(firstDayOfWeek, 4);

				this.CopySelectedDatesToRight();
				this.EnsureFirstSelectedDateVisible();
			}

			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
		}


		/// <summary>
		/// A new appointment drawn in a view gets the new-activity dialog through EditActivity,
		/// since its OwnerKey is empty. Occurrences of a recurring series return early. On an error
		/// the message is shown and no handler is attached; otherwise, unless cancelled,
		/// AppointmentChanged is subscribed to the appointment's property changes.
		/// </summary>
		private void calendarInfoShow_AfterAppointmentAdded(object sender, Infragistics.Win.UltraWinSchedule.AppointmentEventArgs e)
		{
			bool cancel = false;
			Appointment appt = e.Appointment;

			//	Recurring appointments are already completed in the BeforeAppointmentAdded event
			if(appt.RecurringAppointmentRoot != null)
			{	
				return;
			}

			string errMsg = this.EditActivity(ref appt, ref cancel);
			if(errMsg.Length > 0)
			{
				MesaUtilities.MesaUtils.ShowErrMsg(errMsg);
				return;
			}
			//	Only change event handler if the appointment is truly new
			if(!cancel)
			{
				appt.SubObjectPropChanged += new Infragistics.Shared.SubObjectPropChangeEventHandler(this.AppointmentChanged);
			}
		}
		
		/// <summary>
		/// Wired to the store's removal event. Appointments with a guid are unsubscribed from
		/// AppointmentChanged and deleted in the database; a delete error is shown but the removal
		/// is not cancelled.
		/// </summary>
		private void calendarInfoShow_BeforeAppointmentRemoved(object sender, Infragistics.Win.UltraWinSchedule.CancelableAppointmentEventArgs e)
		{
			Appointment appt = e.Appointment;
			if(appt == null)
			{
				return;
			}

			//	Get the object id out of the appointment object
			Guid activityId = GetActivityId(appt);
			if(Guid.Empty != activityId)
			{
				// Remove the event handler
				appt.SubObjectPropChanged -= new Infragistics.Shared.SubObjectPropChangeEventHandler(this.AppointmentChanged);

				// Delete activity from database
				string err = this.mesaApiUi.MesaObjectDelete(activityId);
				if(err.Length > 0)
				{
					this.mesaApiUi.ShowErrMsg(err);
				}
			}
		}

		/// <summary>
		/// All three views cancel their built-in prompt and delete, and let
		/// PromptAndDeleteActivities prompt and delete through the API.
		/// </summary>
		private void ultraDayView_BeforeAppointmentsDeleted(object sender, Infragistics.Win.UltraWinSchedule.BeforeAppointmentsDeletedEventArgs e)
		{
			e.DisplayPromptMsg = false;
            e.Cancel = true;
			this.PromptAndDeleteActivities();
		}

		private void ultraWeekView_BeforeActivitiesDeleted(object sender, Infragistics.Win.UltraWinSchedule.BeforeActivitiesDeletedEventArgs e)
		{
			e.DisplayPromptMsg = false;
			e.Cancel = true;
			this.PromptAndDeleteActivities();
		}

		private void ultraMonthView_BeforeActivitiesDeleted(object sender, Infragistics.Win.UltraWinSchedule.BeforeActivitiesDeletedEventArgs e)
		{
			e.DisplayPromptMsg = false;
			e.Cancel = true;
			this.PromptAndDeleteActivities();
		}

		/// <summary>
		/// The designer sets the interval to 1000 ms. UpdateActivities disables the timer when it
		/// runs, so each enable gives one flush.
		/// </summary>
		private void timerUpdateChangedActivities_Tick(object sender, System.EventArgs e)
		{
			// Update any activities whose dates or times have changed as a result of 
			// 'drag and drop'
            UpdateActivities();
		}

		/// <summary>
		/// A resize queues the appointment and starts the timer at once.
		/// </summary>
		private void ultraDayView_AfterAppointmentResized(object sender, Infragistics.Win.UltraWinSchedule.AppointmentEventArgs e)
		{
			if(e != null && e.Appointment != null)
			{
				this.AddAppointmentForUpdate(e.Appointment, true);
			}
		}

		/// <summary>
		/// A move queues every moved appointment first and starts the timer once for the whole
		/// batch.
		/// </summary>
		private void ultraDayView_AfterAppointmentsMoved(object sender, Infragistics.Win.UltraWinSchedule.AfterAppointmentsMovedEventArgs e)
		{
			if(e != null && e.Appointments != null)
			{
				this.AddAppointmentForUpdate(e.Appointments);
			}
		}

		/// <summary>
		/// Resizing an occurrence of a recurring series is refused with a message.
		/// </summary>
		private void ultraDayView_BeforeAppointmentResized(object sender, Infragistics.Win.UltraWinSchedule.BeforeAppointmentResizedEventArgs e)
		{
			if(e.Appointment.RecurringAppointmentRoot != null)
			{
				MesaUtilities.MesaUtils.ShowErrMsg(ErrMsgNoMoveRecurring);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// One message is shown per recurring appointment in the moved set, and any one of them
		/// cancels the whole move.
		/// </summary>
		private void ultraDayView_BeforeAppointmentsMoved(object sender, Infragistics.Win.UltraWinSchedule.CancelableAppointmentsEventArgs e)
		{
			// Prevent recurring items from being moved
			foreach(Appointment ap in e.Appointments)
			{
				if(ap.RecurringAppointmentRoot != null)
				{
					MesaUtilities.MesaUtils.ShowErrMsg(ErrMsgNoMoveRecurring);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Synchronized locks on this form instance. The newest Appointment object replaces any
		/// queued entry with the same OwnerKey. The timer starts only when enableUpdateNow is true
		/// and no bulk load is running.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void AddAppointmentForUpdate(Appointment appt, bool enableUpdateNow)
		{
			if(this.hshTblObjectsToUpdate != null)
			{
				if(!this.hshTblObjectsToUpdate.ContainsKey(appt.OwnerKey)) 
				{
					this.hshTblObjectsToUpdate.Add(appt.OwnerKey, appt);
				}
				else
				{  //need to update object to ensure newest version is saved
					this.hshTblObjectsToUpdate[appt.OwnerKey] = appt;
				}

				if(enableUpdateNow && !this.loadingAppointments)
				{
					this.timerUpdateChangedActivities.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Null or empty arrays are ignored.
		/// </summary>
		private void AddAppointmentForUpdate(Appointment[] appts)
		{
			if(this.hshTblObjectsToUpdate != null && appts != null && appts.Length > 0)
			{
				for(int i = 0; i < appts.Length; i++)
				{
					this.AddAppointmentForUpdate(appts[i], false);
				}
				this.timerUpdateChangedActivities.Enabled = true;
			}
		}

		/// <summary>
		/// Sends only subject, start, end and the all-day flag; other fields are not sent. Skipped
		/// when not logged in or the appointment is null.
		/// </summary>
		private void UpdateActivityBaseInformation(Guid objectId, Appointment appt)
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn && appt != null)
			{
				((MesaApi) this.mesaApiUi).ActivitiyUpdateBaseInformation(objectId, 
					appt.Subject, appt.StartDateTime, appt.EndDateTime, appt.AllDayEvent);
			}
		}

		/// <summary>
		/// Styles the appointment from its row: "color" sets the bar and text colour, "alldayevent"
		/// the all-day flag, "inactive" greys the text, a DateTime "completiondate" strikes it out,
		/// and "subtype" picks the appointment or task icon. Inactive is applied after colour so
		/// grey wins. A missing or non-int subtype leaves image null, which clears the icon.
		/// Disposed appointments are left alone.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void UpdateActivityFromDataRow(ref Appointment appt, DataRow dr)
		{
			if(dr == null)
				return;

			object val = null;
			System.Drawing.Image image = null;

			if(appt.Disposed)
				return;

			if(this.GetActivityDataRowValue(dr, "color", out val, typeof(int)))
			{
				appt.BarColor = MesaUtils.GetSafeColor((int)val);
				appt.Appearance.ForeColor = appt.BarColor;
			}
			if(this.GetActivityDataRowValue(dr, "alldayevent", out val, typeof(bool)))
			{
				appt.AllDayEvent = (bool)val;
			}
			if(this.GetActivityDataRowValue(dr, "inactive", out val, typeof(bool)))
			{
				appt.Appearance.ForeColor = ((bool)val) ? System.Drawing.SystemColors.GrayText : appt.BarColor;
			}
			if(this.GetActivityDataRowValue(dr, "completiondate", out val, typeof(DateTime)))
			{
				appt.Appearance.FontData.Strikeout = Infragistics.Win.DefaultableBoolean.True;
			}
			else
			{
				appt.Appearance.FontData.Strikeout = Infragistics.Win.DefaultableBoolean.False;
			}
			if(this.GetActivityDataRowValue(dr, "subtype", out val, typeof(int)))
			{
				int subType = (int)val;
				if(MesaActivityWorker.ActivitySubTypeIsAppointmentType(this.mesaApiUi, subType))
				{
					image = this.mesaApiUi.ImageManager.GetImage(ActivityClass.Appointment, ImageSize.Small);
				}
				else
				{
					image = this.mesaApiUi.ImageManager.GetImage(ActivityClass.Task, ImageSize.Small);
				}
			}

			if(appt.Disposed)
				return;

			appt.Appearance.Image = image;
			appt.Appearance.ImageVAlign = VAlign.Middle;
		}

		/// <summary>
		/// Hiding and showing the appointment makes the views lay it out and draw it again with its
		/// new text.
		/// </summary>
		private void RefreshAppointmentUI(Appointment appt)
		{
			appt.Visible = false;
			appt.Visible = true;
		}

		/// <summary>
		/// Handles an appointment drawn directly in a view: a new local row from the filter control
		/// gets the appointment's all-day flag and the dialog gets its times. If no row is
		/// available it returns with cancelled false. cancelled becomes true only when there was no
		/// error and the dialog did not return OK; otherwise prefixes are reloaded and the
		/// appointment redrawn.
		/// </summary>
		private void NewActivity(ref bool cancelled, int subType, ref Appointment appt)
		{
			cancelled = false;
			DataRow newActivityRow = null;
            if (!this.activityFilterCtrl1.GetNewLocalActivityRow(ref newActivityRow))
				return;

			DialogResult dlgResult = DialogResult.Cancel;
			MesaActivityWorker activityWorker = new MesaActivityWorker();

			newActivityRow["alldayevent"] = appt.AllDayEvent;

			string err = activityWorker.NewActivity
				(this,
				this.mesaApiUi, 
				subType, 
				appt.StartDateTime, 
				appt.EndDateTime, 
				ref dlgResult, 
				ref newActivityRow);

			if(err.Length > 0)
			{
				MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly create and update an activity.", err);
			}
            else
            {
                cancelled = DialogResult.OK != dlgResult;
            }
			if(!cancelled)
			{
				this.RetrieveMoreInfo();
				this.RefreshAppointmentUI(appt);
			}
		}

		/// <summary>
		/// Synchronized on this instance. e must be a MesaWorkEventArgs, or the cast throws. On a
		/// full initialise the prefix information is reloaded and every shown appointment is
		/// restyled from its row before the day view repaints; every event is also passed on to the
		/// filter control.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public void APIToMesa(object sender, EventArgs e)
		{
			// reload the displayed database for scheduling. Calendars
			// need the schema to be in memory for this table to work correctly,
			// so reload it before trying to add items to the schedules.
			if(((MesaWorkEventArgs)e).WorkType == MesaWorkType.InitializeAll)
			{
				this.RetrieveMoreInfo();
				UpdateAllActivitiesFromDataRows();
				// force repaint
				this.ultraDayView.Invalidate();
			}

            if (this.activityFilterCtrl1 != null)
            {
                this.activityFilterCtrl1.APIToMesa(sender, e);
            }
		}

		/// <summary>
		/// Returns at once during a bulk load. Otherwise it stops the timer and copies any pending
		/// date range into the show table. If edits are queued and the left mouse button is not
		/// held, it sends base information for each entry whose key parses to a guid, clears the
		/// queue and raises the calendar-changed event. With the button held the queue is kept and
		/// the timer stays off until ultraDayView_MouseUp restarts it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void UpdateActivities()
		{
			// Mutex block
			if(this.loadingAppointments)
			{
				return;
			}
			this.timerUpdateChangedActivities.Enabled = false;
			this.CopyActivityFromStore();

			// Mutex protected
			if(this.hshTblObjectsToUpdate.Count < 1)
				return;

			if((Control.MouseButtons & MouseButtons.Left) != 0)
				return;

			Guid activityId = Guid.Empty;
			string strGuid = string.Empty;
			ActivityUpdateType updateType = ActivityUpdateType.Changed;
			Appointment appt = null;

			// Locks the table's SyncRoot in addition to the method-level lock.
			lock(this.hshTblObjectsToUpdate.SyncRoot)
			{
				IDictionaryEnumerator ie = this.hshTblObjectsToUpdate.GetEnumerator();
				while(ie.MoveNext())
				{
					strGuid = ie.Key.ToString();
					if(strGuid.Length > 0 && ie.Value is Appointment)
					{
						activityId = (Guid)MesaUtilsBase.ParseGuid(strGuid);
						if(Guid.Empty != activityId && updateType == ActivityUpdateType.Changed)
						{
							appt = (Appointment)ie.Value;
							this.UpdateActivityBaseInformation(activityId, appt);
						}
					}
				}
				hshTblObjectsToUpdate.Clear();
			}

			//	Communicate update of list items
			((MesaApi) this.mesaApiUi).FireCalendarChanged();
		}

		/// <summary>
		/// Asks the main window to list objects related to the activity, with the first node
		/// expanded and the "Calendar" context.
		/// </summary>
		private void ShowRelatedList(Guid mesaObjId)
		{
			if(Guid.Empty != mesaObjId)
			{
				ShowInTreeArgs clas;
				clas = new ShowInTreeArgs();
				clas.ObjectIdToList = mesaObjId;
				clas.ExpandFirstNode = true;
				clas.context = "Calendar";

				((MesaApi)this.mesaApiUi).FireShowInTreeView (clas);
			}
		}

		/// <summary>
		/// Acts only on a plain click, with no modifier keys, that leaves exactly one appointment
		/// with an owner key selected. A single-day appointment moves the store's active day to its
		/// day, and the related list for the activity is shown.
		/// </summary>
		private void calendarInfoShow_AfterSelectedAppointmentsChange(object sender, System.EventArgs e)
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn &&
				(Control.ModifierKeys == Keys.None) && 1 == this.calendarInfoShow.SelectedAppointments.Count)
			{
				Appointment appt = this.calendarInfoShow.SelectedAppointments[0];
				if(appt != null && appt.OwnerKey.Length > 0)
				{
					if(!appt.IsMultiDay)
					{
						this.calendarInfoStore.ActiveDay = appt.Day;
					}

					//	Get the mesa object id out of the appointment object
					Guid activityId = GetActivityId(appt);
					if(Guid.Empty != activityId)
					{
						this.ShowRelatedList(activityId);
					}
				}
			}
		}

		/// <summary>
		/// The loading flag keeps property changes made while restyling from starting the update
		/// timer.
		/// </summary>
		private void UpdateAllActivitiesFromDataRows()
		{
			Appointment appt = null;
			this.loadingAppointments = true;
			for(int i = 0; i < this.calendarInfoShow.Appointments.Count; i++)
			{
				appt = this.calendarInfoShow.Appointments[i];
				DataRow dr = this.GetActivityRow(appt);
				if(dr != null)
				{
					this.UpdateActivityFromDataRow(ref appt, dr);
				}
			}
			this.loadingAppointments = false;
		}


		/// <summary>
		/// Each appointment created from the bound show table is styled from its row as soon as its
		/// data is set.
		/// </summary>
		private void calendarInfoShow_AppointmentDataInitialized(object sender, Infragistics.Win.UltraWinSchedule.AppointmentDataInitializedEventArgs e)
		{
			//	Always update the activity from data row, since the underlying object information might have changed
			if(e.Appointment != null && e.Appointment.BindingListObject is DataRowView)
			{
				DataRow dr = this.GetActivityRow(e.Appointment);
				if(dr != null)
				{
					Appointment appt = e.Appointment;
					this.UpdateActivityFromDataRow(ref appt, dr);
				}
			}
		}


		/// <summary>
		/// True when the change involves any of recurrence, subject, recurrence object, all-day
		/// flag, end, start or bar colour. Each branch only sets true, so the two if chains act as
		/// one OR; a subject change alone, for example, gives true.
		/// </summary>
		private bool AppointmentPropertyChanged(Infragistics.Shared.PropChangeInfo propChangeInfo)
		{
			bool retVal = false;
			if(propChangeInfo.FindPropId(PropertyIds.Recurrence) != null)
			{
				retVal = true;
			}
			else if(propChangeInfo.FindPropId(PropertyIds.Subject) != null)
			{
				retVal = true;
			}
			if(propChangeInfo.FindPropId(PropertyIds.RecurrenceObject) != null)
			{
				retVal = true;
			}
			else if(propChangeInfo.FindPropId(PropertyIds.AllDayEvent) != null)
			{
				retVal = true;
			}
			else if(propChangeInfo.FindPropId(PropertyIds.EndDateTime) != null)
			{
				retVal = true;
			}
			else if(propChangeInfo.FindPropId(PropertyIds.StartDateTime) != null)
			{
				retVal = true;
			}
			else if(propChangeInfo.FindPropId(PropertyIds.BarColor) != null)
			{
				retVal = true;
			}
			return retVal;
		}

		/// <summary>
		/// A relevant appointment change found in the change chain is queued and the timer started,
		/// unless a bulk load is running.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void calendarInfoShow_CalendarInfoChanged(object sender, Infragistics.Win.UltraWinSchedule.CalendarInfoChangedEventArgs e)
		{
			if(this.AppointmentPropertyChanged(e.PropChangeInfo))
			{
				Appointment appt = (Appointment)e.PropChangeInfo.FindSource(typeof(Appointment));
				if (appt != null)
				{
					this.AddAppointmentForUpdate(appt, true);
				}
			}
		}

		/// <summary>
		/// Attached to each new appointment in calendarInfoShow_AfterAppointmentAdded; bound
		/// appointments are restyled from their row after a relevant change.
		/// </summary>
		private void AppointmentChanged(Infragistics.Shared.PropChangeInfo propChangeInfo)
		{
			//	Always update the activity from data row, since the underlying object information might have changed
			if(propChangeInfo != null && propChangeInfo.Source is Appointment)
			{
				Appointment appt = (Appointment)propChangeInfo.Source;
				if(appt.BindingListObject is DataRowView && this.AppointmentPropertyChanged(propChangeInfo))
				{
					DataRow dr = this.GetActivityRow(appt);
					if(dr != null)
					{
						this.UpdateActivityFromDataRow(ref appt, dr);
					}
				}
			}
		}

		/// <summary>
		/// RefreshData sends queued edits, FilterChanged rebinds and selects the visible range, and
		/// the three activity events update or remove the matching row in the show table.
		/// </summary>
		private void activityFilterCtrl1_ActivityChange(MesaWorkEventArgs args)
		{
			switch(args.WorkType)
			{
				case MesaWorkType.RefreshData:
					this.UpdateActivities();
					break;
				
				case MesaWorkType.FilterChanged:
					this.ListActivitiesFromCurrentView();
                    SetSelectedDateRanges();
					break;

				case MesaWorkType.ActivityDeleted:
					if(args.Data is Guid)
					{
						this.ActivityDeleted((Guid)args.Data);
					}
					break;

				case MesaWorkType.ActivityUpdated:
					NameGuidTypeChange nameGuidTypeChange = args.Data as NameGuidTypeChange;
					this.ActivityUpdated(nameGuidTypeChange);
					break;

				case MesaWorkType.ActivityModified:
					if(args.Data is Guid)
					{
						this.ActivityModified((Guid)args.Data);
					}
					break;
			}
		}

		/// <summary>
		/// Only activity and to-do types are handled. Name, inactive and subtype are copied into
		/// the show row only where their change flag is set, and AcceptChanges commits them so the
		/// row carries no pending edits. The store table is left as it is.
		/// </summary>
		private void ActivityUpdated(NameGuidTypeChange nameTypeChange)
		{
			//	Make sure we have a mesa object guid with type and guid to check
			if(nameTypeChange != null && nameTypeChange.NameType != null)
			{
				if(nameTypeChange.NameType.Type == (int)MesaSchema.ActivityTable ||
					nameTypeChange.NameType.Type == (int)MesaSchema.SToDoTable)
				{
					DataRow dr = GetActivityRow(nameTypeChange.NameType.GuidId, false);
					if(dr != null)
					{
						if(nameTypeChange.HasChanged(NameGuidTypeChanges.Name))
						{
							dr["name"] = nameTypeChange.NameType.Name;
						}
						if(nameTypeChange.HasChanged(NameGuidTypeChanges.Inactive))
						{
							dr["inactive"] = nameTypeChange.NameType.Inactive;
						}
						if(nameTypeChange.HasChanged(NameGuidTypeChanges.Subtype))
						{
							dr["subtype"] = nameTypeChange.NameType.SubType;
						}
						calendarInfoShowDataTable.AcceptChanges();
					}
				}
			}
		}

		/// <summary>
		/// Removes the row from the show table only; the store keeps its row.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void ActivityDeleted(Guid objectId)
		{
			if(Guid.Empty != objectId)
			{
				DataRow dr = GetActivityRow(objectId, false);
				if(dr != null)
				{
					calendarInfoShowDataTable.Rows.Remove(dr);
					calendarInfoShowDataTable.AcceptChanges();
				}
			}
		}

		/// <summary>
		/// Holding Ctrl cancels the addition. An occurrence of a recurring series is refused with a
		/// message, and the bindings are refreshed before cancelling.
		/// </summary>
		private void calendarInfoShow_BeforeAppointmentAdded(object sender, Infragistics.Win.UltraWinSchedule.CancelableAppointmentEventArgs e)
		{
			//	If the control key is pressed, prevent the addition
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				e.Cancel = true;
			}

			// Prevent recurring items from being moved
			if(e.Appointment.RecurringAppointmentRoot != null)
			{
				MesaUtilities.MesaUtils.ShowErrMsg(ErrMsgNoMoveRecurring);
				this.calendarInfoShow.DataBindingsForAppointments.RefreshData();
				e.Cancel = true;
			}
		}

		private void mnuSetActive_Click(object sender, System.EventArgs e)
		{
			this.SetSelectedActiveSetting(false);
		}

		private void mnuSetInactive_Click(object sender, System.EventArgs e)
		{
			this.SetSelectedActiveSetting(true);
		}

		/// <summary>
		/// The prompt reads "Make all of the selected activities inactive?" or "...active?"
		/// depending on setInactive. Each selected appointment with a guid is updated through the
		/// API; the first error is shown and the remaining ones are skipped.
		/// </summary>
		private void SetSelectedActiveSetting(bool setInactive)
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn)
			{
				DialogResult dlgRes = MesaUtils.ShowMsgBoxQuestionYesNo(String.Format(
						"Make all of the selected activities {0}active?",
						(setInactive ? "in" : string.Empty)));
				if(dlgRes != DialogResult.Yes)
					return;

				Cursor.Current = Cursors.WaitCursor;

				string err = string.Empty;
				Appointment appt = null;
				Guid activityId = Guid.Empty;
				for(int i = 0; i < this.calendarInfoShow.SelectedAppointments.Count; i++)
				{
					appt = this.calendarInfoShow.SelectedAppointments[i];
					if(appt != null && appt.OwnerKey.Length > 0)
					{
						activityId = GetActivityId(appt);
						if(Guid.Empty != activityId)
						{
							err = this.mesaApiUi.MesaObjectSetInactive(activityId, setInactive);
						}
						if(err.Length > 0)
						{
							this.mesaApiUi.ShowErrMsg(err);
							break;
						}
					}
				}

				Cursor.Current = Cursors.Default;
			}

		}

		/// <summary>
		/// A right-click on an appointment that is not selected makes it the only selection, so the
		/// context menu acts on it; right-clicking an already selected appointment keeps a multiple
		/// selection.
		/// </summary>
		private void CurrentCalendarView_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				Appointment appt = null;

				if(sender == this.ultraDayView)
					appt = ultraDayView.GetAppointmentFromPoint(e.X, e.Y);
				else if(sender == this.ultraWeekView)
					appt = ultraWeekView.GetAppointmentFromPoint(e.X, e.Y);
				else if(sender == this.ultraMonthView)
					appt = ultraMonthView.GetAppointmentFromPoint(e.X, e.Y);

				if(appt != null && !appt.Selected)
				{
					this.calendarInfoShow.SelectedAppointments.Clear();
					appt.Selected = true;
					this.calendarInfoShow.SelectedAppointments.Add(appt);
				}
			}
		}

		/// <summary>
		/// After a left-button release, any drag or resize queued while the button was held
		/// restarts the timer. A selection longer than one time slot interval opens the
		/// new-appointment dialog for that range; a shorter one just makes its day active. Example:
		/// with 30-minute slots, dragging 09:00 to 10:00 spans 60 minutes, more than 30, so a new
		/// appointment is offered for 09:00 to 10:00.
		/// </summary>
		private void ultraDayView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.ultraDayView.Visible && e.Button == MouseButtons.Left)
			{
				if(this.hshTblObjectsToUpdate.Count > 0 && !this.timerUpdateChangedActivities.Enabled)
				{
					this.timerUpdateChangedActivities.Enabled = true;
				}

				// A release outside any time slot does nothing more.
				TimeSlot slot = ultraDayView.GetTimeSlotFromPoint(e.X, e.Y);
				if(slot == null)
					return;
				if(this.ultraDayView.SelectedTimeSlotRange != null)
				{
					Day activeDayTemp = this.calendarInfoShow.GetDay(this.ultraDayView.SelectedTimeSlotRange.StartDateTime, true);
					//	Add new appointment if more than 15 minute selection
					if(this.ultraDayView.SelectedTimeSlotRange.EndDateTime > this.ultraDayView.SelectedTimeSlotRange.StartDateTime.AddMinutes((int)ultraDayView.TimeSlotInterval))
					{
						DateTime startDate = DateTime.MinValue;
						DateTime endDate = DateTime.MinValue;
						GetSelectedDateRange(ref startDate, ref endDate);
						if(startDate != endDate)
						{
							this.AddAppointment(startDate, endDate);
						}

						this.activityFilterCtrl1.RefreshData();
						this.calendarInfoShow.ActiveDay = activeDayTemp;
					}
					else
					{
						if(this.ultraDayView.SelectedTimeSlotRange.StartDateTime.Year > 1900)
						{
							this.calendarInfoShow.ActiveDay = this.calendarInfoShow.GetDay(this.ultraDayView.SelectedTimeSlotRange.StartDateTime,true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a new store and show info inside the components container and attaches this
		/// form's handlers. Runs in the constructor and again in
		/// DisplayFilteredMultiMonthActivities after the old infos are disposed. The store's
		/// removal event uses the handler named for the show info.
		/// </summary>
		private void InitCalendarInfos()
		{
			this.calendarInfoStore = new UltraCalendarInfo(this.components);
			this.calendarInfoStore.AllowRecurringAppointments = true;
			this.calendarInfoStore.AfterAppointmentAdded +=new AppointmentEventHandler(this.calendarInfoStore_AfterAppointmentAdded);
			this.calendarInfoStore.AppointmentDataError += new AppointmentDataErrorEventHandler(this.calendarInfoStore_AppointmentDataError);
			this.calendarInfoStore.BeforeAppointmentRemoved += new CancelableAppointmentEventHandler(this.calendarInfoShow_BeforeAppointmentRemoved);
			
			this.calendarInfoShow = new UltraCalendarInfo(this.components);
			this.calendarInfoShow.AllowRecurringAppointments = true;
			this.calendarInfoShow.BeforeAppointmentAdded += new CancelableAppointmentEventHandler(this.calendarInfoShow_BeforeAppointmentAdded);
			this.calendarInfoShow.AppointmentDataInitialized += new AppointmentDataInitializedEventHandler(this.calendarInfoShow_AppointmentDataInitialized);
			this.calendarInfoShow.AfterAppointmentAdded += new AppointmentEventHandler(this.calendarInfoShow_AfterAppointmentAdded);
			this.calendarInfoShow.AfterActiveDayChanged += new AfterActiveDayChangedEventHandler(this.calendarInfoShow_AfterActiveDayChanged);
			this.calendarInfoShow.BeforeDisplayAppointmentDialog += new DisplayAppointmentDialogEventHandler(this.calendarInfoShow_BeforeDisplayAppointmentDialog);
			this.calendarInfoShow.CalendarInfoChanged += new CalendarInfoChangedEventHandler(this.calendarInfoShow_CalendarInfoChanged);
			this.calendarInfoShow.AfterSelectedAppointmentsChange += new EventHandler(this.calendarInfoShow_AfterSelectedAppointmentsChange);
			this.calendarInfoShow.InitializeDay += new InitializeDayEventHandler(this.calendarInfoShow_InitializeDay);
			this.calendarInfoShow.InitializeWeek += new InitializeWeekEventHandler(this.calendarInfoShow_InitializeWeek);
			this.calendarInfoShow.AppointmentDataError += new AppointmentDataErrorEventHandler(this.calendarInfoShow_AppointmentDataError);
		}

		/// <summary>
		/// Queries activities for the months the navigator shows, using the filter's inactive,
		/// completed, user, subtype and priority settings, with one extra day on each side. Each
		/// activity outside the loaded data page becomes an all-day marker row with a new guid and
		/// the marker subject, so the navigator can show days beyond the page as busy. Example:
		/// five months visible from March gives March 1 to August 1, queried as February 28 to
		/// August 2.
		/// </summary>
		private void FillMonthViewInfo()
		{
			Cursor.Current = Cursors.WaitCursor;

			DataSet dataSet;
			DateTime firstDay = new DateTime(this.ultraCalendarMonthView.FirstMonth.Year.YearNumber, this.ultraCalendarMonthView.FirstMonth.MonthNumber, 1);
			DateTime lastDay = firstDay.AddMonths(this.ultraCalendarMonthView.VisibleMonths.Count);

			((MesaApi) this.mesaApiUi).ActivitiesGetMultiMonthInfo(out dataSet, this.activityFilterCtrl1.ShowInactive, this.activityFilterCtrl1.ShowCompleted, this.activityFilterCtrl1.SelectedUsers, this.activityFilterCtrl1.Subtypes, this.activityFilterCtrl1.Priorities, firstDay.AddDays(-1), lastDay.AddDays(1));

			DateTime startDate;
			DateTime endDate;
			foreach (DataRow dr in dataSet.Tables[0].Rows)
			{
				startDate = (DateTime)MesaUtilsBase.ParseDate(dr["startdate"]);
				endDate = (DateTime)MesaUtilsBase.ParseDate(dr["enddate"]);

				// Exclude those days that are on the current page
				if(startDate >= _dateDataPageFirst && startDate <= _dateDataPageLast)
					continue;
				if(startDate <= _dateDataPageFirst && endDate >= _dateDataPageFirst)
					continue;

				DataRow dNew = calendarInfoStoreDataTable.NewRow();
				dNew["name"] = THUMBNAILS_NAME;
				dNew["objectid"] = Guid.NewGuid();
				dNew["startdate"] = dr["startdate"];
				dNew["enddate"] = dr["enddate"];
				dNew["alldayevent"] = true;

				this.calendarInfoStoreDataTable.Rows.Add(dNew);
			}

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Runs on the UI thread, re-posting itself with BeginInvoke when called from another
		/// thread, and needs an "activities" table in the filter's dataset. It detaches the views,
		/// recreates both infos, restores the snapshots, binds the store to the full table with
		/// markers and the show info to an empty clone, copies the pending range, restores the
		/// active day, reattaches the views and reapplies the current view. Loading stays set
		/// throughout so no edits are sent meanwhile.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void DisplayFilteredMultiMonthActivities()
		{
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new DisplayFilteredHandler(this.DisplayFilteredMultiMonthActivities));
				return;
			}
			if(!this.activityFilterCtrl1.filteredDataSet.Tables.Contains("activities"))
				return;

			Cursor.Current = Cursors.WaitCursor;
			this.loadingAppointments = true;
			this.ultraDayView.BeginUpdate();
			this.ultraWeekView.BeginUpdate();
			this.ultraMonthView.BeginUpdate();
			this.ultraCalendarMonthView.BeginUpdate();

			//	Save any current selections
			Day viewDay = this.calendarInfoStore.ActiveDay;

			//	This order is important, to make sure that we don't bind a table to the control until
			//	all the top level updates have occured.
			this.ultraDayView.CalendarInfo = null;
			this.ultraWeekView.CalendarInfo = null;
			this.ultraMonthView.CalendarInfo = null;
			this.ultraCalendarMonthView.CalendarInfo = null;

			// The views are detached first so none of them holds a disposed info.
			this.calendarInfoStore.Dispose();
			this.calendarInfoShow.Dispose();

			InitCalendarInfos();

			//	Clear out data tables
			if(this.calendarInfoStoreDataTable != null)
			{
				this.calendarInfoStoreDataTable.Clear();
			}
			if(this.calendarInfoShowDataTable != null)
			{
				this.calendarInfoShowDataTable.Clear();
			}

			//	Reset the calendar from the original streams, so that we copy over what we did at loading.
			//	We don't do this for a first run though, so that we don't trash the calendar contents.
			if(this.calendarInfoShowResetStream != null && this.calendarInfoShowResetStream.Length > 0)
			{
				this.calendarInfoShowResetStream.Seek(0, SeekOrigin.Begin);
                this.calendarInfoShow.Load(this.calendarInfoShowResetStream, CalendarInfoCategories.All);
			}
			if(this.calendarInfoStoreResetStream != null && this.calendarInfoStoreResetStream.Length > 0)
			{
				this.calendarInfoStoreResetStream.Seek(0, SeekOrigin.Begin);
                this.calendarInfoStore.Load(this.calendarInfoStoreResetStream, CalendarInfoCategories.All);
			}

			this.calendarInfoStore.AllowRecurringAppointments = true;

			// store will have the same table as the show (activity user is editing, then store removes it) with
			// a custom data row called name equal to month thumbnails name which will be ignored
			this.calendarInfoStoreDataTable = this.activityFilterCtrl1.filteredDataSet.Tables["activities"];

			FillMonthViewInfo();

			this.calendarInfoStore.DataBindingsForAppointments.DataSource = this.calendarInfoStoreDataTable;
			this.calendarInfoStore.DataBindingsForAppointments.BindingContextControl = this;
			this.calendarInfoStore.DataBindingsForAppointments.SubjectMember = "name";
			this.calendarInfoStore.DataBindingsForAppointments.StartDateTimeMember = "startdate";
			this.calendarInfoStore.DataBindingsForAppointments.EndDateTimeMember = "enddate";
			this.calendarInfoStore.DataBindingsForAppointments.AllDayEventMember = "alldayevent";
			this.calendarInfoStore.DataBindingsForAppointments.OwnerKeyMember = "objectid";
			this.calendarInfoStore.DataBindingsForAppointments.RecurrenceMember = "recurrenceobject";

			// Clone copies only the schema, so the show info starts with no appointments and fills
			// as CopyActivityFromStore copies rows in.
			this.calendarInfoShowDataTable = this.activityFilterCtrl1.filteredDataSet.Tables["activities"].Clone();
			this.calendarInfoShow.DataBindingsForAppointments.DataSource = this.calendarInfoShowDataTable;
			this.calendarInfoShow.DataBindingsForAppointments.BindingContextControl = this;
			this.calendarInfoShow.DataBindingsForAppointments.SubjectMember = "name";
			this.calendarInfoShow.DataBindingsForAppointments.StartDateTimeMember = "startdate";
			this.calendarInfoShow.DataBindingsForAppointments.EndDateTimeMember = "enddate";
			this.calendarInfoShow.DataBindingsForAppointments.AllDayEventMember = "alldayevent";
			this.calendarInfoShow.DataBindingsForAppointments.OwnerKeyMember = "objectid";
			this.calendarInfoShow.DataBindingsForAppointments.RecurrenceMember = "recurrenceobject";

			this.CopyActivityFromStore();
			this.calendarInfoStore.ActiveDay = viewDay;
			this.calendarInfoShow.ActiveDay = viewDay;
			
			//	Do the linking after all the copy is complete, to prevent endless loop of updates
			this.ultraDayView.CalendarInfo = this.calendarInfoShow;
			this.ultraWeekView.CalendarInfo = this.calendarInfoShow;
			this.ultraMonthView.CalendarInfo = this.calendarInfoShow;
			this.ultraCalendarMonthView.CalendarInfo = this.calendarInfoStore;
			
			this.ultraDayView.EndUpdate();
			this.ultraWeekView.EndUpdate();
			this.ultraMonthView.EndUpdate();
			this.ultraCalendarMonthView.EndUpdate();

			// Setting the field to Invalid forces ChangeView to reapply the view, restoring
			// visibility and the selection for the new infos.
			ViewStyle viewStyle = this.currentViewStyle;
			this.currentViewStyle = ViewStyle.Invalid;
			this.ChangeView(viewStyle);

			this.loadingAppointments = false;

			//	Reset the timer event since a lot of appointments may have been added and the timer
			//	to update the endpoints may have expired
			this.timerUpdateChangedActivities.Enabled = true;

			Cursor.Current = Cursors.Default;
		}

		private void calendarInfoStore_AfterAppointmentAdded(object sender, Infragistics.Win.UltraWinSchedule.AppointmentEventArgs e)
		{}

		/// <summary>
		/// Requests the store's activities for that day, from midnight to the next midnight, unless
		/// the single-month view is visible.
		/// </summary>
		private void calendarInfoShow_InitializeDay(object sender, Infragistics.Win.UltraWinSchedule.InitializeDayEventArgs e)
		{
			if(this.ultraMonthView.Visible)
				return;
			
			DateTime startDateTime = e.Day.Date;
			DateTime endDateTime = startDateTime.AddDays(1);
			this.CopyActivityFromStore(startDateTime, endDateTime);
		}

		/// <summary>
		/// Requests a whole week, up to midnight after its last date.
		/// </summary>
		private void calendarInfoShow_InitializeWeek(object sender, Infragistics.Win.UltraWinSchedule.InitializeWeekEventArgs e)
		{
			DateTime startDateTime = e.Week.FirstDate;
			DateTime endDateTime = e.Week.LastDate.AddDays(1);
			this.CopyActivityFromStore(startDateTime, endDateTime);
		}

		/// <summary>
		/// Widens the pending range to include the requested one and starts the timer unless a bulk
		/// load is running; the copy itself happens later in the parameterless overload. Example:
		/// pending March 3 to 4 plus a request for March 10 to 17 gives March 3 to 17. Calls from
		/// other threads are ignored.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void CopyActivityFromStore(System.DateTime startDateTime, System.DateTime endDateTime)
		{
			if(this.InvokeRequired)
				return;

			if(this.dateRangeToCopy.StartDateTime == System.DateTime.MinValue || this.dateRangeToCopy.StartDateTime > startDateTime)
			{
				this.dateRangeToCopy.StartDateTime = startDateTime;
			}
			if(this.dateRangeToCopy.EndDateTime == System.DateTime.MaxValue || this.dateRangeToCopy.EndDateTime < endDateTime)
			{
				this.dateRangeToCopy.EndDateTime = endDateTime;
			}

			if(!this.loadingAppointments)
			{
				this.timerUpdateChangedActivities.Enabled = true;
			}
		}

		/// <summary>
		/// Looks up the row by objectid in the store table or the show table and returns the first
		/// match. Returns null when the show table is not bound yet, the guid is empty, nothing
		/// matches or the Select throws.
		/// </summary>
		private DataRow GetActivityRow(Guid mesaObjId, bool dataStoreTable)
		{
			DataRow dr = null;

			try
			{
				if(this.calendarInfoShowDataTable != null && Guid.Empty != mesaObjId)
				{
					DataRow[] rows = null;
					if(dataStoreTable)
					{
						rows = this.calendarInfoStoreDataTable.Select("objectid = '" + mesaObjId.ToString() + "'");
					}
					else
					{
						rows = this.calendarInfoShowDataTable.Select("objectid = '" + mesaObjId.ToString() + "'");
					}
					if(rows.Length > 0)
					{
						dr = rows[0];
					}
				}
			}
			catch
			{}

			return dr;
		}

		private bool ActivityExistsInShow(Guid mesaObjId)
		{
			DataRow dr = this.GetActivityRow(mesaObjId, false);
			return dr != null;
		}
		/// <summary>
		/// Returns the appointment's bound row, or for an occurrence of a recurring series the
		/// root's bound row. When neither exists an error message is shown. An empty string in
		/// column 1 of the row is replaced with a single space.
		/// </summary>
		private DataRow GetActivityRow(Appointment appt)
		{
			DataRow dr = null;
			if(appt != null)
			{
				if(appt.BindingListObject is DataRowView)
				{
					dr = ((DataRowView)appt.BindingListObject).Row;
				}
				else if(!appt.IsRecurringAppointmentRoot)
				{
					Appointment rootAppt = appt.RecurringAppointmentRoot;
					if(rootAppt != null && rootAppt.BindingListObject is DataRowView)
					{
						dr = ((DataRowView)rootAppt.BindingListObject).Row;
					}
				}
				if(dr == null)
				{
					MesaUtils.ShowErrMsg("ERROR:  Unable to properly retrieve a data row.");
				}
			}
			if(dr != null && dr[1] as string == String.Empty)
				dr[1] = " ";
			return dr;
		}

		/// <summary>
		/// Returns error text, or an empty string on success. Appointments without an owner key are
		/// new and go through the new-activity dialog, keeping the active day across the filter
		/// refresh. Existing ones open the appointment or task form by subtype; an edit error
		/// rejects the row's changes, a non-OK result sets cancelled, and otherwise prefixes are
		/// reloaded and the appointment redrawn. After the login checks the calendar-changed event
		/// is raised, even when an exception was caught.
		/// </summary>
		private string EditActivity(ref Appointment appt, ref bool cancelled)
		{
			if(appt == null)
				return "ERROR:  Empty activity object suplied to edit.";
			if(this.mesaApiUi == null || !this.mesaApiUi.LoggedIn)
				return "User not logged in.";

			string err = string.Empty;

			try
            {
				//	If appointment doesn't yet have an objectid, then new
				if(appt.OwnerKey.Length == 0)
				{
					this.NewActivity(ref cancelled, 1, ref appt);

					Day activeDay = this.calendarInfoShow.ActiveDay;

					this.activityFilterCtrl1.RefreshData();

					this.calendarInfoShow.ActiveDay = activeDay;
				}
				else
				{
					Guid mesaId = Guid.Empty;
					DataRow dr = this.GetActivityRow(appt);
					// The row's objectid must be a real Guid value; otherwise nothing is edited
					// and no error is returned.
					if(dr != null && dr["objectid"] is Guid)
					{
						object val = null;
						if(this.GetActivityDataRowValue(dr, "objectid", out val, typeof(Guid)))
						{
							mesaId = (Guid)val;
							if(Guid.Empty != mesaId)
							{
								int subType = 0;
								DialogResult dlgRes = DialogResult.Cancel;
								if(this.GetActivityDataRowValue(dr, "subtype", out val, typeof(int)))
								{
									subType = (int)val;
								}
								MesaActivityBaseForm activityForm = null;

								if(MesaActivityWorker.ActivitySubTypeIsAppointmentType(this.mesaApiUi, subType))
								{
									activityForm = new MesaAppointmentForm(this.mesaApiUi);
								}
								else
								{
									activityForm = new MesaTaskForm(this.mesaApiUi);
								}
								if(activityForm != null)
								{
									string editErr = activityForm.Edit(this, mesaId, ref dlgRes, ref dr);
									if(editErr.Length > 0)
									{
										dr.RejectChanges();
										err = "ERROR:  Unable to properly edit and update an activity.\r\n\r\nReason: " + editErr;
									}
                                    else if(DialogResult.OK != dlgRes)
                                    {
                                        cancelled = true;
                                    }

                                    if (!cancelled)
									{
										this.RetrieveMoreInfo();
                                        RefreshAppointmentUI(appt);
									}
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				err = "ERROR:  Unable to open the specified activity.\r\n\r\nReason: " + ex.Message;
			}

			//	Communicate update of list items
			((MesaApi) this.mesaApiUi).FireCalendarChanged();
			return err;
		}

		/// <summary>
		/// For one selected activity the prompt names its subtype when known; for several it gives
		/// the count, for example "Delete the 3 selected activities?". A note is added when any
		/// selected appointment belongs to a recurring series. On Yes, guids are collected from the
		/// selection first and deleted in a second pass; the first failure is shown and stops the
		/// rest, and the refresh events are raised only when every delete succeeded.
		/// </summary>
		private void PromptAndDeleteActivities()
		{
            bool bDelete = false;
			Appointment appt = null;
			Guid activityId = Guid.Empty;
			object val = null;
			string subTypeDesc = string.Empty;
			int subType = -1;
            string strPromptMsg = string.Empty;
      
			//	Check can delete
			int apptCount = this.calendarInfoShow.SelectedAppointments.Count;
			if(apptCount == 0)
				return;

			if(this.mesaApiUi == null || !this.mesaApiUi.LoggedIn)
			{
				MesaUtils.ShowErrMsg("ERROR:  Invalid Mesa API object.\r\n\r\nUnable to delete the selected activity.");
				return;
			}

			//	Get count of recurring instances
			int recurringActivityCount = this.SelectedRecurrenceCount();

			//	Get the object id out of the appointment object
			if(1 == apptCount)
			{
				appt = this.calendarInfoShow.SelectedAppointments[0];
				activityId = GetActivityId(appt);
				// A single selection whose appointment has no guid gets no prompt and nothing is
				// deleted.
				if(Guid.Empty != activityId)
				{
					DataRow dr = this.GetActivityRow(appt);
					if(this.GetActivityDataRowValue(dr, "objectid", out val, typeof(Guid)))
					{
						if(this.GetActivityDataRowValue(dr, "subtype", out val, typeof(int)))
						{
							subType = (int)val;
						}
					}
					if(subType > -1)
					{
						subTypeDesc = ((MesaApi) this.mesaApiUi).Schema.SubTypeNameGet((int)ListType.Activity, subType);
					}

                    if(subTypeDesc.Length > 0)
                    {
                        strPromptMsg = string.Format("Delete the selected '{0}' type of activity?", subTypeDesc);
                    }
                    else
                    {
                        strPromptMsg = "Delete the selected activity?";
                    }

					if(recurringActivityCount > 0)
					{
						strPromptMsg += "\r\n\r\nThis activity has recurring instances that will also be deleted.";
					}

                    if (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo(strPromptMsg))
                    {
                        bDelete = true;
                    }
				}
			}
			else if(apptCount > 1)
			{
				strPromptMsg = string.Format("Delete the {0} selected activities?", apptCount);
				if(recurringActivityCount > 0)
				{
					strPromptMsg += "\r\n\r\nOne or more of the selected activities has recurring instances that will also be deleted.";
				}
                if (DialogResult.Yes == MesaUtils.ShowMsgBoxQuestionYesNo(strPromptMsg))
                {
                    bDelete = true;
                }
			}

			if(bDelete)
			{
				//	Save the guids in place
				string err = string.Empty;
				ArrayList arlistGuids = new ArrayList(this.calendarInfoShow.SelectedAppointments.Count);
				for(int i = 0; i < this.calendarInfoShow.SelectedAppointments.Count; i++)
				{
					appt = this.calendarInfoShow.SelectedAppointments[i];
					if(appt != null && appt.OwnerKey.Length > 0)
					{
						activityId = GetActivityId(appt);
						if(Guid.Empty != activityId)
						{
							arlistGuids.Add(activityId);
						}
					}
				}

				//	Mass delete all guids in place
				foreach(Guid del in arlistGuids)
				{
					err = this.mesaApiUi.MesaObjectDelete(del);
					if(err.Length > 0)
					{
						this.mesaApiUi.ShowErrMsg(err);
						return;
					}
				}
				this.mesaApiUi.FirePackResults((int)ListId.Next);
				this.mesaApiUi.FireCalendarChanged();
			}
		}

		/// <summary>
		/// Counts selected appointments that are occurrences of a recurring series.
		/// </summary>
		private int SelectedRecurrenceCount()
		{
			int recurCount = 0;
			Appointment appt = null;
			for(int i = 0; i < this.calendarInfoShow.SelectedAppointments.Count; i++)
			{
				appt = this.calendarInfoShow.SelectedAppointments[i];
				if(appt != null)
				{
					if(appt.RecurringAppointmentRoot != null)
					{
						recurCount++;
					}
				}
			}
			return recurCount;
		}

		/// <summary>
		/// Tests whether any bit of value is set in bitmask. Example: bitmask 5 with value 4 gives
		/// true, with value 2 gives false.
		/// </summary>
		private bool IsPrefixOptionEnabled(int bitmask, int value)
		{
			if((value & bitmask) == 0)
				return false;
			else
				return true;
		}

		/// <summary>
		/// The subject line is added first unless ignored, checked against the default option mask,
		/// not the registry one. Without prefix information only that is returned. Otherwise the
		/// registry "Calendar"/"Prefix" value, or 0 when unparsable, becomes the mask, and the
		/// enabled non-empty details are appended: inline separated by spaces for Week and Day,
		/// where Day ends with a newline, and one per line for Month and every other style,
		/// WorkWeek included. Example in Day with subject S, contact C and subtype T enabled: "S\nC
		/// [T] \n".
		/// </summary>
		private string GetApptText(ViewStyle viewStyle, Appointment appt, bool bIgnoreSubject)
		{
			StringBuilder strBuilder = new StringBuilder();

			string strPrefixBitmask = string.Empty;
            int bitmask = (int)CalendarOptionsForm.DEFAULTOPTION;

			if(!bIgnoreSubject && IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.SUBJECT))
			{
				strBuilder.Append(appt.Subject + "\n");
			}

			Guid activityId = this.GetActivityId(appt);
			// Without prefix info for the activity only the subject, when appended, is returned.
			if(!this._prefixInfo.Contains(activityId))
				return strBuilder.ToString();
                       
			if(((MesaApi) this.mesaApiUi).RegistryGetKeyValue("Calendar", "Prefix", ref strPrefixBitmask))
			{
				bitmask = MesaUtilsBase.ParseInteger(strPrefixBitmask, 0);
			}

			PrefixInfo PrefixItem = (PrefixInfo)_prefixInfo[activityId];

			switch(viewStyle)
			{
				case ViewStyle.Week:
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.CONTACT_NAME))
					{
						if(PrefixItem.ContactName != string.Empty)
						{
							strBuilder.AppendFormat("{0} ", PrefixItem.ContactName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.SUBTYPE))
					{
						if(PrefixItem.SubType != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.SubType);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_NAME))
					{
						if(PrefixItem.CompanyName != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.CompanyName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_PHONE))
					{
						if(PrefixItem.CompanyPhone != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.CompanyPhone);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.PHONENBR))
					{
						if(PrefixItem.PhoneNbr != string.Empty)
						{
							strBuilder.AppendFormat("({0})", PrefixItem.PhoneNbr);
						}
					}
					break;

				case ViewStyle.Day:
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.CONTACT_NAME))
					{
						if(PrefixItem.ContactName != string.Empty)
						{
							strBuilder.AppendFormat("{0} ", PrefixItem.ContactName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.SUBTYPE))
					{
						if(PrefixItem.SubType != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.SubType);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_NAME))
					{
						if(PrefixItem.CompanyName != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.CompanyName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_PHONE))
					{
						if(PrefixItem.CompanyPhone != string.Empty)
						{
							strBuilder.AppendFormat("[{0}] ", PrefixItem.CompanyPhone);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.PHONENBR))
					{
						if(PrefixItem.PhoneNbr != string.Empty)
						{
							strBuilder.AppendFormat("({0})", PrefixItem.PhoneNbr);
						}
					}
					if(strBuilder.Length > 0)
						strBuilder.Append("\n");
					break;

				case ViewStyle.Month:
				default:
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.CONTACT_NAME))
					{
						if(PrefixItem.ContactName != string.Empty)
						{
							strBuilder.AppendFormat("{0}\n", PrefixItem.ContactName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.SUBTYPE))
					{
						if(PrefixItem.SubType != string.Empty)
						{
							strBuilder.AppendFormat("[{0}]\n", PrefixItem.SubType);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_NAME))
					{
						if(PrefixItem.CompanyName != string.Empty)
						{
							strBuilder.AppendFormat("[{0}]\n", PrefixItem.CompanyName);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.COMPANY_PHONE))
					{
						if(PrefixItem.CompanyPhone != string.Empty)
						{
							strBuilder.AppendFormat("[{0}]\n", PrefixItem.CompanyPhone);
						}
					}
					if(IsPrefixOptionEnabled(bitmask, (int)CalendarOptionsForm.CalendarOptions.PHONENBR))
					{
						if(PrefixItem.PhoneNbr != string.Empty)
						{
							strBuilder.AppendFormat("({0})\n", PrefixItem.PhoneNbr);
						}
					}
					break;
			}

			return strBuilder.ToString();
		}

		/// <summary>
		/// Searches only the direct children and matches the exact runtime type.
		/// </summary>
		private Infragistics.Win.UIElement GetUIElementChild(Infragistics.Win.UIElement parent, System.Type type)
		{
			foreach(Infragistics.Win.UIElement element in parent.ChildElements)
			{
				if(element.GetType() == type)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Measures the first text line in bold, widens it by 20 percent and centres it in the
		/// all-day bar, moving it 2 pixels right of any icon when it would overlap. Example: a
		/// 200-pixel bar and 100-pixel text give width 120, offset 40 and x at the bar's left plus
		/// 40. The graphics and font are disposed when done.
		/// </summary>
		private void AdjustRectToFitText(Infragistics.Win.UIElement allDayEventUIElement, ref Infragistics.Win.TextUIElement textUIElement)
		{
			if(textUIElement == null)
				return;

			using(Graphics g = textUIElement.Control.CreateGraphics())
			{
				SizeF sz = new SizeF();
				using(Font fnt = new Font(textUIElement.Control.Font, System.Drawing.FontStyle.Bold))
				{
					string[] strArSplit = textUIElement.Text.Split('\n');
					if(strArSplit.Length > 0)
					{
						sz = g.MeasureString(strArSplit[0], fnt);
					}
				}
				int width = (int)(sz.Width * 1.2);
				
				int xOffset = Math.Max(0, allDayEventUIElement.Rect.Width - width) / 2;
				int x = allDayEventUIElement.Rect.X + xOffset;
				Infragistics.Win.ImageUIElement imgElement = (Infragistics.Win.ImageUIElement)this.GetUIElementChild(allDayEventUIElement, typeof(Infragistics.Win.ImageUIElement));
				if(imgElement != null)
				{
					x = Math.Max(imgElement.Rect.X + imgElement.Rect.Width + 2, x);
				}

				textUIElement.Rect = new Rectangle(x, textUIElement.Rect.Y, width, textUIElement.Rect.Height);
			}
		}

		/// <summary>
		/// Returns true when the text belongs to a day view all-day appointment, which it has then
		/// handled. Text inside a date continuation element returns false and is left as it is.
		/// </summary>
		private bool BeforeDayViewTextDrawAllDay(Infragistics.Win.TextUIElement textUIElement)
		{
			Infragistics.Win.UltraWinSchedule.DayView.AllDayEventUIElement allDayEventUIElement = 
				(Infragistics.Win.UltraWinSchedule.DayView.AllDayEventUIElement)
				textUIElement.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.DayView.AllDayEventUIElement));
			
			if(allDayEventUIElement == null)
				return false;

			//	Ignore text associated with continuation of the day
			Infragistics.Win.UltraWinSchedule.DateContinuationUIElement dcUIElement = 
				(Infragistics.Win.UltraWinSchedule.DateContinuationUIElement)
				textUIElement.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.DateContinuationUIElement));
			if(dcUIElement != null)
				return false;

			//	Get the appointment UI object
			Appointment appt = null;
			appt = allDayEventUIElement.GetContext() as Appointment;
			if(appt != null)
			{
				textUIElement.Text = this.GetApptText(this.currentViewStyle, appt, false);
				AdjustRectToFitText(allDayEventUIElement, ref textUIElement);
			}
			return true;
		}

		/// <summary>
		/// Handles day view text in two steps: all-day appointments first, then regular ones, whose
		/// text is replaced and whose bounds are stretched to the appointment's right and bottom
		/// edges, starting at the icon's top when the appointment has an icon.
		/// </summary>
		private void BeforeDayViewTextDraw(Infragistics.Win.UIElementDrawParams drawParams)
		{
		   if(!(drawParams.Element is Infragistics.Win.TextUIElement))
			   return;

			Infragistics.Win.TextUIElement textUIElement = drawParams.Element as Infragistics.Win.TextUIElement;
			if(BeforeDayViewTextDrawAllDay(textUIElement))
				return;

			Infragistics.Win.UltraWinSchedule.DayView.AppointmentUIElement appointmentUIElement = 
				(Infragistics.Win.UltraWinSchedule.DayView.AppointmentUIElement)
				drawParams.Element.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.DayView.AppointmentUIElement));

			if(appointmentUIElement == null)
				return;

			Infragistics.Win.ImageUIElement imageUIElement = (Infragistics.Win.ImageUIElement)appointmentUIElement.GetDescendant(typeof(Infragistics.Win.ImageUIElement));

			//	Get the appointment UI object
			Appointment appt = null;
			appt = appointmentUIElement.GetContext() as Appointment;
			// TimeZoned appointments won't supply an appointment, so ignore 'em.
			if(appt != null)
			{
				int y = textUIElement.Rect.Y;
				if(imageUIElement != null)
				{
					y = imageUIElement.Rect.Y;
				}

				textUIElement.Text = this.GetApptText(this.currentViewStyle, appt, false);
				textUIElement.Rect = new Rectangle(
					textUIElement.Rect.X,
					y,
					appointmentUIElement.Rect.Width - (textUIElement.Rect.X - appointmentUIElement.Rect.X),
					appointmentUIElement.Rect.Height - (textUIElement.Rect.Y - appointmentUIElement.Rect.Y));
			}
		}

		/// <summary>
		/// Same as the day view all-day case, for multi-day appointments drawn by the single-month
		/// element types.
		/// </summary>
		private bool BeforeMonthViewTextDrawAllDay(Infragistics.Win.EditorWithTextDisplayTextUIElement textUIElement)
		{
			Infragistics.Win.UltraWinSchedule.MonthViewSingle.MultiDayAppointmentUIElement allDayUIElement = 
				(Infragistics.Win.UltraWinSchedule.MonthViewSingle.MultiDayAppointmentUIElement)
				textUIElement.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.MonthViewSingle.MultiDayAppointmentUIElement));
			
			if(allDayUIElement == null)
				return false;

			//	Ignore text associated with continuation of the day
			Infragistics.Win.UltraWinSchedule.DateContinuationUIElement dcUIElement = 
				(Infragistics.Win.UltraWinSchedule.DateContinuationUIElement)
				textUIElement.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.DateContinuationUIElement));
			if(dcUIElement != null)
				return false;

			//	Get the appointment UI object
			Appointment appt = null;
			appt = allDayUIElement.GetContext() as Appointment;
			if(appt != null)
			{
				textUIElement.Text = this.GetApptText(this.currentViewStyle, appt, false);
				Infragistics.Win.TextUIElement text = (Infragistics.Win.TextUIElement)textUIElement;
				AdjustRectToFitText(allDayUIElement, ref text);
			}
			return true;
		}

		/// <summary>
		/// Same steps as BeforeMonthViewTextDraw: multi-day appointments first, then single-day
		/// ones, which also get this form as their tooltip provider before their text and bounds
		/// are replaced.
		/// </summary>
		private void BeforeWeekViewTextDraw(Infragistics.Win.UIElementDrawParams drawParams)
		{
			if(!(drawParams.Element is Infragistics.Win.EditorWithTextDisplayTextUIElement))
				return;

			Infragistics.Win.EditorWithTextDisplayTextUIElement textUIElement = (Infragistics.Win.EditorWithTextDisplayTextUIElement)drawParams.Element;
			if(BeforeMonthViewTextDrawAllDay(textUIElement))
				return;
			
			Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement appointmentUIElement = 
				(Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement)
				drawParams.Element.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement));

			if(appointmentUIElement == null)
				return;

			appointmentUIElement.ToolTipItem = this;

		    //	Get the appointment UI object
			Appointment appt = null;
			appt = appointmentUIElement.GetContext() as Appointment;

			if(appt != null)
			{
				textUIElement.Text = this.GetApptText(this.currentViewStyle, appt, false);
				textUIElement.Rect = new Rectangle(
					textUIElement.Rect.X,
					textUIElement.Rect.Y,
					appointmentUIElement.Rect.Width - (textUIElement.Rect.X - appointmentUIElement.Rect.X),
					appointmentUIElement.Rect.Height - (textUIElement.Rect.Y - appointmentUIElement.Rect.Y));
			}
		}

		/// <summary>
		/// Handles editor text elements: multi-day appointments through
		/// BeforeMonthViewTextDrawAllDay, otherwise single-day appointments, which get this form as
		/// tooltip provider and their text stretched to the appointment's right and bottom edges.
		/// </summary>
		private void BeforeMonthViewTextDraw(Infragistics.Win.UIElementDrawParams drawParams)
		{
			if(!(drawParams.Element is Infragistics.Win.EditorWithTextDisplayTextUIElement))
				return;

			Infragistics.Win.EditorWithTextDisplayTextUIElement textUIElement = (Infragistics.Win.EditorWithTextDisplayTextUIElement)drawParams.Element;
			if(BeforeMonthViewTextDrawAllDay(textUIElement))
				return;
			
			Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement appointmentUIElement = 
				(Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement)
				drawParams.Element.GetAncestor(typeof(Infragistics.Win.UltraWinSchedule.MonthViewSingle.SingleDayAppointmentUIElement));

			if(appointmentUIElement == null)
				return;

			appointmentUIElement.ToolTipItem = this;
			Infragistics.Win.UltraWinSchedule.AppointmentTimeTextUIElement appointmentTimeTextUIElement =
				(Infragistics.Win.UltraWinSchedule.AppointmentTimeTextUIElement)appointmentUIElement.GetDescendant(typeof(Infragistics.Win.UltraWinSchedule.AppointmentTimeTextUIElement));

		    //	Get the appointment UI object
			Appointment appt = null;
			appt = appointmentUIElement.GetContext() as Appointment;

			if(appt != null)
			{
				textUIElement.Text = this.GetApptText(this.currentViewStyle, appt, false);
				textUIElement.Rect = new Rectangle(
					textUIElement.Rect.X,
					textUIElement.Rect.Y,
					appointmentUIElement.Rect.Width - (textUIElement.Rect.X - appointmentUIElement.Rect.X),
					appointmentUIElement.Rect.Height - (textUIElement.Rect.Y - appointmentUIElement.Rect.Y));
			}
		}

		/// <summary>
		/// Builds the tooltip from the one-per-line prefix details without the subject, then the
		/// subject on its own line. The default tooltip text is replaced only when the subject is
		/// not empty.
		/// </summary>
		public Infragistics.Win.ToolTipInfo GetToolTipInfo(Point mousePosition, Infragistics.Win.UIElement element, Infragistics.Win.UIElement previousToolTipElement, Infragistics.Win.ToolTipInfo toolTipInfoDefault)
		{
			// Get the appointment UI object
			Appointment appt = (Appointment)element.GetContext();
			if(appt != null)
			{
				StringBuilder tBuilder = new StringBuilder();
				tBuilder.Append(this.GetApptText(ViewStyle.Month, appt, true));
				if(appt.Subject.Length > 0)
				{
					if(tBuilder.Length > 0)
						tBuilder.Append("\n");
					tBuilder.Append(appt.Subject);

					//	Setup the data object
					toolTipInfoDefault.ToolTipText = tBuilder.ToString();
				}
			}
			return toolTipInfoDefault;
		}

		/// <summary>
		/// Filters only the phase before each element draws, so text can change before painting.
		/// </summary>
		public DrawPhase GetPhasesToFilter(ref Infragistics.Win.UIElementDrawParams drawParams)
		{
			return DrawPhase.BeforeDrawElement;
		}

		/// <summary>
		/// Runs for every element drawn. It first checks whether the visible dates changed, which
		/// can reload data, then rewrites text for the visible view. Returning false lets the
		/// control draw the element normally with the changed text and bounds.
		/// </summary>
		public bool DrawElement(DrawPhase drawPhase, ref Infragistics.Win.UIElementDrawParams drawParams)
		{
			CheckVisibleDays();
			if(!(drawParams.Element is Infragistics.Win.TextUIElement))
				return false;

			if(this.ultraDayView.Visible)
			{
				BeforeDayViewTextDraw(drawParams);
			}

			if(this.ultraWeekView.Visible)
			{
				BeforeWeekViewTextDraw(drawParams);
			}

			if(this.ultraMonthView.Visible)
			{
				BeforeMonthViewTextDraw(drawParams);
			}

			return false;
		}

		/// <summary>
		/// Copies every column of a store row into the show row with the same guid, creating the
		/// row when it is missing. When the existing show row has a string in column 11 and the
		/// store row does not, the show row is removed and rebuilt as a new row. Bindings are
		/// refreshed for such rebuilt rows, and when allowDataRefresh is true also when the
		/// dateChanged comparison of columns 11 and 12 is true. Errors go to the exception handler
		/// without rethrowing.
		/// </summary>
		private void StoreToShowTable(ref DataRow drStore, Guid mesaObjId, bool allowDataRefresh)
		{
			if(drStore == null)
				return;

			bool bNew = false;
			try
			{
				DataRow dr = this.GetActivityRow(mesaObjId, false);
				if(dr == null)
				{
					dr = this.calendarInfoShowDataTable.NewRow();
					bNew = true;
				}

				dr.BeginEdit();
				bool recurring = (!bNew && 
					(dr[11] is string && !(drStore[11] is string)));
				if(recurring)
				{
					//	Need to create a new row for a recurring activity, otherwise activity
					//	remains the same instance, but we want it to be cloned from it's recurring origin
					this.calendarInfoShowDataTable.Rows.Remove(dr);
					dr = this.calendarInfoShowDataTable.NewRow();
					bNew = true;
				}

				bool dateChanged = 
					dr[11] != drStore[11] ||
					dr[12] != drStore[12];

				for(int j = 0; j < drStore.Table.Columns.Count; j++)
				{
					dr[j] = drStore[j];
				}
				
				if(bNew)
				{
					this.calendarInfoShowDataTable.Rows.Add(dr);
				}
				dr.EndEdit();

				if(recurring || (dateChanged && allowDataRefresh))
				{
					this.calendarInfoShow.DataBindingsForAppointments.RefreshData();
				}
			}
			catch(Exception e)
			{
				CustomExceptionHandler.HandleException("Unable to properly copy an appointment from the data source", e, false, true);
			}
		}

		/// <summary>
		/// When a range is pending, and under a lock on the store's appointments, every store
		/// appointment that starts inside the range, starts before it and ends after its start, or
		/// belongs to a recurrence covering the whole range, is copied to the show table unless it
		/// is a marker or already present. Rows are copied without refresh and bindings refresh
		/// once at the end. The pending range is cleared after the pass, except when an exception
		/// is caught, in which case the same range is tried again next time.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void CopyActivityFromStore()
		{
			if(this.calendarInfoShowDataTable == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			if(!(dateRangeToCopy.StartDateTime == System.DateTime.MinValue && 
				dateRangeToCopy.EndDateTime == DateTime.MaxValue))
			{
				bool bCreateAppt = false;
				bool bWasAppointmentCopied = false;
				Appointment appt = null;
				Guid mesaObjId = System.Guid.Empty;
				DataRow dr = null;
				try
				{
					lock(this.calendarInfoStore.Appointments.SyncRoot)
					{
						if(calendarInfoStore.DoesDateRangeHaveActivity(dateRangeToCopy.StartDateTime, dateRangeToCopy.EndDateTime))
						{
							for(int i = 0; i < calendarInfoStore.Appointments.Count; i++)
							{
								bCreateAppt = false;
								appt = calendarInfoStore.Appointments[i];

								// Example: with March 10 to 17 pending, an appointment from March
								// 9 14:00 to March 10 09:00 starts before the range and ends after
								// its start, so it is copied.
								if(((appt.StartDateTime >= dateRangeToCopy.StartDateTime) && (appt.StartDateTime <= dateRangeToCopy.EndDateTime)) ||
									((appt.StartDateTime <= dateRangeToCopy.StartDateTime) && (appt.EndDateTime >= dateRangeToCopy.StartDateTime)))
								{
									bCreateAppt = true;
								}
								if(appt.Subject == THUMBNAILS_NAME)
									bCreateAppt = false;

								if(!bCreateAppt && appt.Recurrence != null && appt.Recurrence.RangeStartDate <= dateRangeToCopy.StartDateTime &&
									appt.Recurrence.RangeEndDate >= dateRangeToCopy.EndDateTime)
								{
									bCreateAppt = true;
								}

								if(bCreateAppt)
								{
									mesaObjId = new Guid(appt.OwnerKey);
									if(Guid.Empty != mesaObjId && !ActivityExistsInShow(mesaObjId))
									{
										dr = GetActivityRow(appt);
										if(dr != null)
										{
											StoreToShowTable(ref dr, mesaObjId, false);
											bWasAppointmentCopied = true;
										}
									}
								}
							}
						}
					}

					dateRangeToCopy.Clear();

					if(bWasAppointmentCopied)
					{
						this.calendarInfoShow.DataBindingsForAppointments.RefreshData();
					}
				}
				catch(Exception e)
				{
					Cursor.Current = Cursors.Default;
					MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to properly display appointments.", e.Message);
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Copies the store's row into the show table with binding refresh allowed, adding it when
		/// the show table has no such row.
		/// </summary>
		private void ActivityModified(Guid objectId)
		{
			if(Guid.Empty != objectId)
			{
				DataRow dr = GetActivityRow(objectId, true);
				if(dr != null)
				{
					this.StoreToShowTable(ref dr, objectId, true);
				}
			}
		}

		/// <summary>
		/// Causes the calendar to retrieve additional info and redraw to the display.
		/// </summary>
		internal void RefreshData()
		{
			// the underlying db needs to be refreshed first.
			this.RetrieveMoreInfo();
			// Forcing the read reloads the data page even when the visible dates lie inside it.
			this.RetrieveAppointments(true);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			App_FenriNor.CloseActiveForm();
		}
        #region Retrieve Appointment Functions

        /// <summary>
        /// The page runs from the first of the month containing the last visible date, or from the
        /// first visible date when that is earlier, to the last day of that month at midnight.
        /// Example: visible March 29 to April 29 gives a page from March 29 to April 30. Always
        /// returns true.
        /// </summary>
        private bool GetDataPageDateRange(out DateTime dateStart, out DateTime dateEnd)
        {
            dateStart = new DateTime(_dateVisibleLast.Year, _dateVisibleLast.Month, 1);
            dateStart = (_dateVisibleFirst < dateStart) ? _dateVisibleFirst : dateStart;
            dateEnd = new DateTime(_dateVisibleLast.Year, _dateVisibleLast.Month, DateTime.DaysInMonth(_dateVisibleLast.Year, _dateVisibleLast.Month));
            return true;
        }
        /// <summary>
        /// Both page bounds are inclusive.
        /// </summary>
        private bool IsDateInPageRange(DateTime date)
        {
            return ((date >= _dateDataPageFirst) && (date <= _dateDataPageLast));
        }
        
        /// <summary>
        /// Unless forced, it returns when both visible bounds already lie inside the loaded page.
        /// Otherwise it computes the new page and hands it to the filter control as a date filter.
        /// The flag stays set until the finally block, so SelectWeek does nothing meanwhile;
        /// exceptions go to the handler.
        /// </summary>
        private void RetrieveAppointments(bool bForceRead)
	    {
		    _bRetrieveAppointments= true;
		    try
		    {
			    if (!bForceRead && IsDateInPageRange(_dateVisibleFirst) && IsDateInPageRange(_dateVisibleLast))
				    return;

			    GetDataPageDateRange(out this._dateDataPageFirst, out this._dateDataPageLast);

                this.activityFilterCtrl1.SetDateRange(MesaUtilities.DateRange.CurrentMonthsView);
                this.activityFilterCtrl1.SetDateFilter(MesaUtilities.DateRange.CurrentMonthsView, this._dateDataPageFirst, this._dateDataPageLast);
		    }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
            }
            finally
            {
                this._bRetrieveAppointments = false;
            }
        }
    
	    /// <summary>
	    /// Selects the whole visible range in both infos; the day view's updates are suspended only
	    /// while it is visible.
	    /// </summary>
	    private void SetSelectedDateRanges()
	    {
            this.calendarInfoStore.SelectedDateRanges.Clear();
            this.calendarInfoStore.SelectedDateRanges.Add(this._dateVisibleFirst, this._dateVisibleLast);
            if(this.ultraDayView.Visible)
                this.ultraDayView.BeginUpdate();
            this.calendarInfoShow.SelectedDateRanges.Clear();
            this.calendarInfoShow.SelectedDateRanges.Add(this._dateVisibleFirst, this._dateVisibleLast);
            if(this.ultraDayView.Visible)
                this.ultraDayView.EndUpdate();
	    }
    
	    /// <summary>
	    /// The flag keeps a nested call from starting while one is in progress.
	    /// </summary>
	    private void OnVisibleDaysChanged()
	    {
		    if(this._bDaysChanged)
			    return;

		    this._bDaysChanged= true;
		    this.RetrieveMoreInfo();
		    this.RetrieveAppointments(false);
		    this._bDaysChanged= false;
	    }

	    /// <summary>
	    /// When either visible bound differs from the last one seen, both are stored and prefix
	    /// information and appointments are reloaded. With no view visible it gets MaxValue and
	    /// MinValue, which are compared like any other range.
	    /// </summary>
	    private void CheckVisibleDays()
	    {
		    DateTime dateStart;
		    DateTime dateEnd;
		    this.GetVisibleDateRange(out dateStart, out dateEnd);
		    if(dateStart.CompareTo(this._dateVisibleFirst) != 0 ||
			    dateEnd.CompareTo(this._dateVisibleLast ) != 0)
		    {
			    this._dateVisibleFirst = dateStart;
			    this._dateVisibleLast = dateEnd;
			    this.OnVisibleDaysChanged();
		    }
	    }
        #endregion
        #region UltraDayView Events

        /// <summary>
        /// Puts the activity's prefix details, without the subject, in front of the control's own
        /// tooltip text.
        /// </summary>
        private void ultraDayView_BeforeAppointmentToolTipDisplayed(object sender, Infragistics.Win.UltraWinSchedule.BeforeAppointmentToolTipDisplayedEventArgs e)
		{
			e.ToolTipText = this.GetApptText(this.currentViewStyle, e.Appointment, true) + e.ToolTipText;
		}

        #endregion
        #region UltraCalendarMonthView Events

        /// <summary>
        /// Scrolling the navigator always forces a reload of the data page.
        /// </summary>
        private void OnAfterMonthScroll(object sender, EventArgs e)
	    {
		    this.RetrieveAppointments(true);
	    }

        #endregion
        /// <summary>
        /// Wired to both the week and month views: the clicked day becomes the store's active day,
        /// which ChangeView then opens in Day view.
        /// </summary>
        private void ultraWeekView_MoreActivityIndicatorClicked(object sender, Infragistics.Win.UltraWinSchedule.MoreActivityIndicatorClickedEventArgs e)
		{
			this.calendarInfoStore.ActiveDay = e.Day;
			this.ChangeView(ViewStyle.Day);
		}

		private void mnuSendTo_Click(object sender, EventArgs e)
		{
			this.SendSelectedActivitiesTo();
		}

		/// <summary>
		/// Collects the guids of selected appointments, asks the API for iCal objects, writes each
		/// one to a temporary file and attaches it to a new non-modal email form. No form opens
		/// when the API returns none.
		/// </summary>
		private void SendSelectedActivitiesTo()
		{
			if(this.mesaApiUi != null && this.mesaApiUi.LoggedIn)
			{
				Cursor.Current = Cursors.WaitCursor;

				// get List<Guids>
				List<Guid> selectedActivities = new List<Guid>();
				Appointment appt = null;
				Guid activityId = Guid.Empty;
				for(int i = 0; i < this.calendarInfoShow.SelectedAppointments.Count; i++)
				{
					appt = this.calendarInfoShow.SelectedAppointments[i];
					if(appt != null && appt.OwnerKey.Length > 0)
					{
						activityId = GetActivityId(appt);
						if(Guid.Empty != activityId)
						{
							selectedActivities.Add(activityId);
						}
					}
				}

				List<ICal> icalActivities = mesaApiUi.GetICalList(selectedActivities);
				if (icalActivities != null && icalActivities.Count > 0)
				{
					EMailForm2 eMailForm2 = new EMailForm2(mesaApiUi);
					// get a temp file for each activity
					string filePath = string.Empty;
					for (int i = 0; i < icalActivities.Count; i++)
					{
						filePath = icalActivities[i].ToTempFile();
						eMailForm2.AddAttachment(filePath);
					}

					eMailForm2.Show();
				}

				Cursor.Current = Cursors.Default;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer setup. The WorkWeek tool starts checked, so SetCalendarView picks the work week
		/// on first load, the toolbar manager itself is hidden, the navigator shows five months in
		/// one column, and the update timer fires every 1000 ms once enabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.OptionSet optionSet1 = new Infragistics.Win.UltraWinToolbars.OptionSet("CalendarFilter");
			Infragistics.Win.UltraWinToolbars.OptionSet optionSet2 = new Infragistics.Win.UltraWinToolbars.OptionSet("CalendarViewOptionSet");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("ultraMenuCalendar");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuCalendarToday");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarDay", "CalendarViewOptionSet");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool2 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarWorkWeek", "CalendarViewOptionSet");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool3 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarWeek", "CalendarViewOptionSet");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool4 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarMonth", "CalendarViewOptionSet");
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool5 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarDay", "CalendarViewOptionSet");
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalendarForm));
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool6 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarWorkWeek", "CalendarViewOptionSet");
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool7 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarWeek", "CalendarViewOptionSet");
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool8 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("mnuCalendarMonth", "CalendarViewOptionSet");
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mnuCalendarToday");
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			this.ultraCalendarLook = new Infragistics.Win.UltraWinSchedule.UltraCalendarLook(this.components);
			this.calendarInfoShow = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo(this.components);
			this.CalendarPanel = new System.Windows.Forms.Panel();
			this.panelDMWView = new System.Windows.Forms.Panel();
			this.ultraDayView = new Infragistics.Win.UltraWinSchedule.UltraDayView();
			this.ultraWeekView = new Infragistics.Win.UltraWinSchedule.UltraWeekView();
			this.ultraMonthView = new Infragistics.Win.UltraWinSchedule.UltraMonthViewSingle();
			this.calendarInfoStore = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo(this.components);
			this.panelCalendarMonthView = new System.Windows.Forms.Panel();
			this.ultraCalendarMonthView = new Infragistics.Win.UltraWinSchedule.UltraMonthViewMulti();
			this.panelMonthSpacer = new System.Windows.Forms.Panel();
			this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.panelTop = new System.Windows.Forms.Panel();
			this.btnClose = new Infragistics.Win.Misc.UltraButton();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.activityFilterCtrl1 = new ActivityFilterCtrl();
			this.mnuCalendarPopup = new System.Windows.Forms.ContextMenu();
			this.mnuAddAppointment = new System.Windows.Forms.MenuItem();
			this.mnuAddTask = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuEditActivity = new System.Windows.Forms.MenuItem();
			this.mnuSendTo = new System.Windows.Forms.MenuItem();
			this.mnuDeleteActivity = new System.Windows.Forms.MenuItem();
			this.mnuSetInactive = new System.Windows.Forms.MenuItem();
			this.mnuSetActive = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuTaskProperties = new System.Windows.Forms.MenuItem();
			this.timerUpdateChangedActivities = new System.Windows.Forms.Timer(this.components);
			this.ultraCalendarInfoShowLeft = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.CalendarPanel.SuspendLayout();
			this.panelDMWView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraDayView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraWeekView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraMonthView)).BeginInit();
			this.panelCalendarMonthView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCalendarMonthView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
			this.panelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraCalendarLook
			// 
			appearance1.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
			appearance1.BackColor2 = System.Drawing.Color.FromArgb(122, 150, 223);
			this.ultraCalendarLook.ActiveDayAppearance = appearance1;
			appearance2.TextTrimming = Infragistics.Win.TextTrimming.Word;
			this.ultraCalendarLook.DayAppearance = appearance2;
			appearance3.BackColor = System.Drawing.Color.FromArgb(122, 150, 223);
			appearance3.BackColor2 = System.Drawing.Color.FromArgb(216, 228, 248);
			this.ultraCalendarLook.TodayAppearance = appearance3;
			this.ultraCalendarLook.ViewStyle = Infragistics.Win.UltraWinSchedule.ViewStyle.Office2007;
			// 
			// calendarInfoShow
			// 
			this.calendarInfoShow.AfterSelectedAppointmentsChange += new System.EventHandler(this.calendarInfoShow_AfterSelectedAppointmentsChange);
			this.calendarInfoShow.BeforeAppointmentAdded += new Infragistics.Win.UltraWinSchedule.CancelableAppointmentEventHandler(this.calendarInfoShow_BeforeAppointmentAdded);
			this.calendarInfoShow.AppointmentDataError += new Infragistics.Win.UltraWinSchedule.AppointmentDataErrorEventHandler(this.calendarInfoShow_AppointmentDataError);
			this.calendarInfoShow.AfterAppointmentAdded += new Infragistics.Win.UltraWinSchedule.AppointmentEventHandler(this.calendarInfoShow_AfterAppointmentAdded);
			this.calendarInfoShow.BeforeDisplayAppointmentDialog += new Infragistics.Win.UltraWinSchedule.DisplayAppointmentDialogEventHandler(this.calendarInfoShow_BeforeDisplayAppointmentDialog);
			this.calendarInfoShow.InitializeWeek += new Infragistics.Win.UltraWinSchedule.InitializeWeekEventHandler(this.calendarInfoShow_InitializeWeek);
			this.calendarInfoShow.InitializeDay += new Infragistics.Win.UltraWinSchedule.InitializeDayEventHandler(this.calendarInfoShow_InitializeDay);
			this.calendarInfoShow.AfterActiveDayChanged += new Infragistics.Win.UltraWinSchedule.AfterActiveDayChangedEventHandler(this.calendarInfoShow_AfterActiveDayChanged);
			this.calendarInfoShow.AppointmentDataInitialized += new Infragistics.Win.UltraWinSchedule.AppointmentDataInitializedEventHandler(this.calendarInfoShow_AppointmentDataInitialized);
			this.calendarInfoShow.CalendarInfoChanged += new Infragistics.Win.UltraWinSchedule.CalendarInfoChangedEventHandler(this.calendarInfoShow_CalendarInfoChanged);
			// 
			// CalendarPanel
			// 
			this.CalendarPanel.Controls.Add(this.panelDMWView);
			this.CalendarPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CalendarPanel.Location = new System.Drawing.Point(7, 32);
			this.CalendarPanel.Name = "CalendarPanel";
			this.CalendarPanel.Size = new System.Drawing.Size(776, 687);
			this.CalendarPanel.TabIndex = 0;
			// 
			// panelDMWView
			// 
			this.panelDMWView.Controls.Add(this.ultraDayView);
			this.panelDMWView.Controls.Add(this.ultraWeekView);
			this.panelDMWView.Controls.Add(this.ultraMonthView);
			this.panelDMWView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelDMWView.Location = new System.Drawing.Point(0, 0);
			this.panelDMWView.Name = "panelDMWView";
			this.panelDMWView.Size = new System.Drawing.Size(776, 687);
			this.panelDMWView.TabIndex = 3;
			// 
			// ultraDayView
			// 
			this.ultraDayView.BorderStyle = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
			this.ultraDayView.CalendarLook = this.ultraCalendarLook;
			this.ultraDayView.Location = new System.Drawing.Point(22, 8);
			this.ultraDayView.Name = "ultraDayView";
			this.ultraDayView.Size = new System.Drawing.Size(383, 168);
			this.ultraDayView.TabIndex = 3;
			this.toolTip1.SetToolTip(this.ultraDayView, "Use right mouse button to see a list of options.");
			this.ultraDayView.AfterAppointmentsMoved += new Infragistics.Win.UltraWinSchedule.AfterAppointmentsMovedEventHandler(this.ultraDayView_AfterAppointmentsMoved);
			this.ultraDayView.BeforeAppointmentsMoved += new Infragistics.Win.UltraWinSchedule.BeforeAppointmentsMovedEventHandler(this.ultraDayView_BeforeAppointmentsMoved);
			this.ultraDayView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CurrentCalendarView_MouseDown);
			this.ultraDayView.BeforeAppointmentResized += new Infragistics.Win.UltraWinSchedule.BeforeAppointmentResizedEventHandler(this.ultraDayView_BeforeAppointmentResized);
			this.ultraDayView.BeforeAppointmentsDeleted += new Infragistics.Win.UltraWinSchedule.BeforeAppointmentsDeletedEventHandler(this.ultraDayView_BeforeAppointmentsDeleted);
			this.ultraDayView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ultraDayView_MouseUp);
			this.ultraDayView.BeforeAppointmentToolTipDisplayed += new Infragistics.Win.UltraWinSchedule.BeforeAppointmentToolTipDisplayedEventHandler(this.ultraDayView_BeforeAppointmentToolTipDisplayed);
			this.ultraDayView.AfterAppointmentResized += new Infragistics.Win.UltraWinSchedule.AfterAppointmentResizedEventHandler(this.ultraDayView_AfterAppointmentResized);
			this.ultraDayView.AfterPerformAction += new Infragistics.Win.UltraWinSchedule.AfterDayViewPerformActionEventHandler(this.ultraDayView_AfterPerformAction);
			// 
			// ultraWeekView
			// 
			this.ultraWeekView.BorderStyle = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
			this.ultraWeekView.CalendarLook = this.ultraCalendarLook;
			this.ultraWeekView.Location = new System.Drawing.Point(22, 179);
			this.ultraWeekView.Name = "ultraWeekView";
			this.ultraWeekView.Size = new System.Drawing.Size(384, 147);
			this.ultraWeekView.TabIndex = 2;
			this.ultraWeekView.TimeDisplayStyle = Infragistics.Win.UltraWinSchedule.TimeDisplayStyleEnum.None;
			this.ultraWeekView.TipStyleActivity = Infragistics.Win.UltraWinSchedule.TipStyleActivity.None;
			this.toolTip1.SetToolTip(this.ultraWeekView, "Use right mouse button to see a list of options.");
			this.ultraWeekView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CurrentCalendarView_MouseDown);
			this.ultraWeekView.BeforeActivitiesDeleted += new Infragistics.Win.UltraWinSchedule.BeforeActivitiesDeletedEventHandler(this.ultraWeekView_BeforeActivitiesDeleted);
			this.ultraWeekView.MoreActivityIndicatorClicked += new Infragistics.Win.UltraWinSchedule.MoreActivityIndicatorClickedEventHandler(this.ultraWeekView_MoreActivityIndicatorClicked);
			// 
			// ultraMonthView
			// 
			this.ultraMonthView.BorderStyle = Infragistics.Win.UIElementBorderStyle.RaisedSoft;
			this.ultraMonthView.CalendarLook = this.ultraCalendarLook;
			this.ultraMonthView.Location = new System.Drawing.Point(21, 333);
			this.ultraMonthView.Name = "ultraMonthView";
			this.ultraMonthView.Size = new System.Drawing.Size(384, 163);
			this.ultraMonthView.TabIndex = 1;
			this.ultraMonthView.TipStyleActivity = Infragistics.Win.UltraWinSchedule.TipStyleActivity.None;
			this.toolTip1.SetToolTip(this.ultraMonthView, "Use right mouse button to see a list of options.");
			this.ultraMonthView.WeekHeaderDisplayStyle = Infragistics.Win.UltraWinSchedule.WeekHeaderDisplayStyle.DateRange;
			this.ultraMonthView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CurrentCalendarView_MouseDown);
			this.ultraMonthView.BeforeActivitiesDeleted += new Infragistics.Win.UltraWinSchedule.BeforeActivitiesDeletedEventHandler(this.ultraMonthView_BeforeActivitiesDeleted);
			this.ultraMonthView.MoreActivityIndicatorClicked += new Infragistics.Win.UltraWinSchedule.MoreActivityIndicatorClickedEventHandler(this.ultraWeekView_MoreActivityIndicatorClicked);
			// 
			// calendarInfoStore
			// 
			this.calendarInfoStore.BeforeAppointmentRemoved += new Infragistics.Win.UltraWinSchedule.CancelableAppointmentEventHandler(this.calendarInfoShow_BeforeAppointmentRemoved);
			this.calendarInfoStore.AppointmentDataError += new Infragistics.Win.UltraWinSchedule.AppointmentDataErrorEventHandler(this.calendarInfoStore_AppointmentDataError);
			this.calendarInfoStore.AfterAppointmentAdded += new Infragistics.Win.UltraWinSchedule.AppointmentEventHandler(this.calendarInfoStore_AfterAppointmentAdded);
			// 
			// panelCalendarMonthView
			// 
			this.panelCalendarMonthView.BackColor = System.Drawing.SystemColors.Window;
			this.panelCalendarMonthView.Controls.Add(this.ultraCalendarMonthView);
			this.panelCalendarMonthView.Controls.Add(this.panelMonthSpacer);
			this.panelCalendarMonthView.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelCalendarMonthView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.panelCalendarMonthView.Location = new System.Drawing.Point(783, 22);
			this.panelCalendarMonthView.Name = "panelCalendarMonthView";
			this.panelCalendarMonthView.Size = new System.Drawing.Size(148, 697);
			this.panelCalendarMonthView.TabIndex = 2;
			// 
			// ultraCalendarMonthView
			// 
			this.ultraCalendarMonthView.BackColor = System.Drawing.SystemColors.Window;
			this.ultraCalendarMonthView.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007ScrollbarButton;
			this.ultraCalendarMonthView.CalendarLook = this.ultraCalendarLook;
			this.ultraCalendarMonthView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ultraCalendarMonthView.Location = new System.Drawing.Point(0, 8);
			this.ultraCalendarMonthView.MonthDimensions = new System.Drawing.Size(1, 5);
			this.ultraCalendarMonthView.Name = "ultraCalendarMonthView";
			this.ultraCalendarMonthView.Size = new System.Drawing.Size(142, 620);
			this.ultraCalendarMonthView.TabIndex = 0;
			this.ultraCalendarMonthView.WeekNumbersVisible = true;
			this.ultraCalendarMonthView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ultraCalendarMonthView_MouseUp);
			this.ultraCalendarMonthView.AfterMonthScroll += new System.EventHandler(this.OnAfterMonthScroll);
			// 
			// panelMonthSpacer
			// 
			this.panelMonthSpacer.BackColor = System.Drawing.Color.Transparent;
			this.panelMonthSpacer.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelMonthSpacer.Location = new System.Drawing.Point(0, 0);
			this.panelMonthSpacer.Name = "panelMonthSpacer";
			this.panelMonthSpacer.Size = new System.Drawing.Size(148, 8);
			this.panelMonthSpacer.TabIndex = 1;
			// 
			// ultraToolbarsManager1
			// 
			appearance9.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
			appearance9.BackColor2 = System.Drawing.Color.FromArgb(122, 150, 223);
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			this.ultraToolbarsManager1.Appearance = appearance9;
			this.ultraToolbarsManager1.DesignerFlags = 1;
			this.ultraToolbarsManager1.ImageSizeSmall = new System.Drawing.Size(20, 12);
			this.ultraToolbarsManager1.OptionSets.Add(optionSet1);
			this.ultraToolbarsManager1.OptionSets.Add(optionSet2);
			this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
			this.ultraToolbarsManager1.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.OfficeXP;
			ultraToolbar1.DockedColumn = 0;
			ultraToolbar1.DockedRow = 0;
			ultraToolbar1.FloatingLocation = new System.Drawing.Point(134, 243);
			ultraToolbar1.FloatingSize = new System.Drawing.Size(782, 24);
			ultraToolbar1.IsMainMenuBar = true;
			stateButtonTool2.Checked = true;
			ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            stateButtonTool1,
            stateButtonTool2,
            stateButtonTool3,
            stateButtonTool4});
			ultraToolbar1.Text = "ultraMenuCalendar";
			this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
			stateButtonTool5.OptionSetKey = "CalendarViewOptionSet";
			appearance4.Image = resources.GetObject("appearance4.Image");
			stateButtonTool5.SharedProps.AppearancesSmall.Appearance = appearance4;
			stateButtonTool5.SharedProps.Caption = "Day";
			stateButtonTool5.SharedProps.Category = "Calendar";
			stateButtonTool5.SharedProps.ToolTipText = "Single Day View";
			stateButtonTool6.Checked = true;
			stateButtonTool6.OptionSetKey = "CalendarViewOptionSet";
			appearance5.Image = resources.GetObject("appearance5.Image");
			stateButtonTool6.SharedProps.AppearancesSmall.Appearance = appearance5;
			stateButtonTool6.SharedProps.Caption = "WorkWeek";
			stateButtonTool6.SharedProps.Category = "Calendar";
			stateButtonTool6.SharedProps.ToolTipText = "Work Week View ";
			stateButtonTool7.OptionSetKey = "CalendarViewOptionSet";
			appearance6.Image = resources.GetObject("appearance6.Image");
			stateButtonTool7.SharedProps.AppearancesSmall.Appearance = appearance6;
			stateButtonTool7.SharedProps.Caption = "Week";
			stateButtonTool7.SharedProps.Category = "Calendar";
			stateButtonTool7.SharedProps.ToolTipText = "Week View";
			stateButtonTool8.OptionSetKey = "CalendarViewOptionSet";
			appearance7.Image = resources.GetObject("appearance7.Image");
			stateButtonTool8.SharedProps.AppearancesSmall.Appearance = appearance7;
			stateButtonTool8.SharedProps.Caption = "Month";
			stateButtonTool8.SharedProps.Category = "Calendar";
			stateButtonTool8.SharedProps.ToolTipText = "Month View";
			appearance8.Image = resources.GetObject("appearance8.Image");
			buttonTool2.SharedProps.AppearancesSmall.Appearance = appearance8;
			buttonTool2.SharedProps.Caption = "Today";
			buttonTool2.SharedProps.Category = "Calendar";
			buttonTool2.SharedProps.ToolTipText = "Today";
			this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            stateButtonTool5,
            stateButtonTool6,
            stateButtonTool7,
            stateButtonTool8,
            buttonTool2});
			this.ultraToolbarsManager1.Visible = false;
			this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraCalendarToolBarMgr_ToolClick);
			// 
			// panelTop
			// 
			this.panelTop.Controls.Add(this.btnClose);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(931, 22);
			this.panelTop.TabIndex = 13;
			// 
			// btnClose
			// 
			appearance10.TextHAlignAsString = "Right";
			appearance10.TextVAlignAsString = "Middle";
			this.btnClose.Appearance = appearance10;
			this.btnClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.FlatBorderless;
			this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnClose.Location = new System.Drawing.Point(911, 0);
			this.btnClose.Name = "btnClose";
			this.btnClose.ShowFocusRect = false;
			this.btnClose.ShowOutline = false;
			this.btnClose.Size = new System.Drawing.Size(20, 22);
			this.btnClose.TabIndex = 15;
			this.btnClose.Text = "x";
			this.btnClose.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(0, 22);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(7, 697);
			this.splitter1.TabIndex = 12;
			this.splitter1.TabStop = false;
			// 
			// activityFilterCtrl1
			// 
			this.activityFilterCtrl1.Appointments = true;
			this.activityFilterCtrl1.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
			this.activityFilterCtrl1.CalendarUsage = true;
			this.activityFilterCtrl1.ChangedSettings = true;
			this.activityFilterCtrl1.ControlContext = "Calendar";
			this.activityFilterCtrl1.DateRangeFilter = true;
			this.activityFilterCtrl1.Disconnected = false;
			this.activityFilterCtrl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.activityFilterCtrl1.FirstDayOfWeek = System.DayOfWeek.Sunday;
			this.activityFilterCtrl1.HighPriority = true;
			this.activityFilterCtrl1.Location = new System.Drawing.Point(7, 22);
			this.activityFilterCtrl1.LowPriority = true;
			this.activityFilterCtrl1.MediumPriority = true;
			this.activityFilterCtrl1.Name = "activityFilterCtrl1";
			this.activityFilterCtrl1.SelectedUsers = "";
			this.activityFilterCtrl1.ShowCompleted = false;
			this.activityFilterCtrl1.ShowFilterControl = false;
			this.activityFilterCtrl1.ShowInactive = false;
			this.activityFilterCtrl1.Size = new System.Drawing.Size(776, 10);
			this.activityFilterCtrl1.TabIndex = 3;
			this.activityFilterCtrl1.Tasks = true;
			this.activityFilterCtrl1.Visible = false;
			this.activityFilterCtrl1.VisibleChanged += new System.EventHandler(this.activityFilterCtrl1_VisibleChanged);
			this.activityFilterCtrl1.ActivityChange += new ActivityChangeEventHandler(this.activityFilterCtrl1_ActivityChange);
			// 
			// mnuCalendarPopup
			// 
			this.mnuCalendarPopup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuAddAppointment,
            this.mnuAddTask,
            this.menuItem2,
            this.mnuEditActivity,
            this.mnuSendTo,
            this.mnuDeleteActivity,
            this.mnuSetInactive,
            this.mnuSetActive,
            this.menuItem1,
            this.mnuTaskProperties});
			this.mnuCalendarPopup.Popup += new System.EventHandler(this.mnuCalendarPopup_Popup);
			// 
			// mnuAddAppointment
			// 
			this.mnuAddAppointment.Index = 0;
			this.mnuAddAppointment.Text = "Add Appointment";
			this.mnuAddAppointment.Click += new System.EventHandler(this.mnuAddAppointment_Click);
			// 
			// mnuAddTask
			// 
			this.mnuAddTask.Index = 1;
			this.mnuAddTask.Text = "Add Task";
			this.mnuAddTask.Click += new System.EventHandler(this.mnuAddTask_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.Text = "-";
			// 
			// mnuEditActivity
			// 
			this.mnuEditActivity.Index = 3;
			this.mnuEditActivity.Text = "Edit Activity";
			this.mnuEditActivity.Click += new System.EventHandler(this.mnuEditActivity_Click);
			// 
			// mnuSendTo
			// 
			this.mnuSendTo.Index = 4;
			this.mnuSendTo.Text = "Send To...";
			this.mnuSendTo.Click += new System.EventHandler(this.mnuSendTo_Click);
			// 
			// mnuDeleteActivity
			// 
			this.mnuDeleteActivity.Index = 5;
			this.mnuDeleteActivity.Text = "Delete Activity";
			this.mnuDeleteActivity.Click += new System.EventHandler(this.mnuDeleteActivity_Click);
			// 
			// mnuSetInactive
			// 
			this.mnuSetInactive.Index = 6;
			this.mnuSetInactive.Text = "Set Inactive";
			this.mnuSetInactive.Click += new System.EventHandler(this.mnuSetInactive_Click);
			// 
			// mnuSetActive
			// 
			this.mnuSetActive.Index = 7;
			this.mnuSetActive.Text = "Set Active";
			this.mnuSetActive.Click += new System.EventHandler(this.mnuSetActive_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 8;
			this.menuItem1.Text = "-";
			// 
			// mnuTaskProperties
			// 
			this.mnuTaskProperties.Index = 9;
			this.mnuTaskProperties.Text = "Properties";
			this.mnuTaskProperties.Click += new System.EventHandler(this.mnuTaskProperties_Click);
			// 
			// timerUpdateChangedActivities
			// 
			this.timerUpdateChangedActivities.Interval = 1000;
			this.timerUpdateChangedActivities.Tick += new System.EventHandler(this.timerUpdateChangedActivities_Tick);
			// 
			// CalendarForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(216, 228, 248);
			this.ClientSize = new System.Drawing.Size(931, 719);
			this.Controls.Add(this.CalendarPanel);
			this.Controls.Add(this.activityFilterCtrl1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelCalendarMonthView);
			this.Controls.Add(this.panelTop);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CalendarForm";
			this.Text = "Calendar";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.CalendarForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CalendarForm_Closing);
			this.CalendarPanel.ResumeLayout(false);
			this.panelDMWView.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraDayView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraWeekView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraMonthView)).EndInit();
			this.panelCalendarMonthView.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraCalendarMonthView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
    }
}
