// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinSchedule, Infragistics.Win.Printing):
// a calendar info that holds appointments (also bound from a data source), selected dates and the active day,
// and day/week/month views that list the appointments of the days they show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinSchedule
{
	public enum ViewStyle { Default, Standard, Office2003, Office2007, Office2010 }
	public enum TipStyleActivity { Default, None, Standard }
	public enum WeekHeaderDisplayStyle { Default, DateRange, WeekNumber, None }
	public enum TimeDisplayStyleEnum { None, StartTime, StartAndEndTime }
	public enum TimeSlotInterval { FiveMinutes = 5, SixMinutes = 6, TenMinutes = 10, FifteenMinutes = 15, TwentyMinutes = 20, ThirtyMinutes = 30, SixtyMinutes = 60 }
	[Flags] public enum CalendarInfoCategories { None = 0, Appointments = 1, Holidays = 2, Notes = 4, Owners = 8, All = 15 }
	public enum UltraDayViewAction { DeleteActivity, TabToNextTimeSlot, TabToPrevTimeSlot, ExtendUpTimeSlotSelection, ExtendDownTimeSlotSelection, NextTimeSlot, PreviousTimeSlot }
	public enum PropertyIds { Recurrence, RecurrenceObject, Subject, StartDateTime, EndDateTime, AllDayEvent, Description, Location, BarColor, Appointment, Appointments, Visible, Selected, OwnerKey }

	public class AppointmentRecurrence
	{
		public DateTime RangeStartDate { get; set; }
		public DateTime RangeEndDate { get; set; } = DateTime.MaxValue;
		public string Description { get; set; }
	}

	// One appointment; changes are reported through SubObjectPropChanged with a PropertyIds value.
	public class Appointment : KeyedSubObjectBase, IDisposable
	{
		DateTime start, end; string subject; bool allDay; Color barColor;
		public Appointment() { }
		public Appointment(DateTime startDateTime, DateTime endDateTime) { start = startDateTime; end = endDateTime; }
		internal UltraCalendarInfo CalendarInfo;
		public DateTime StartDateTime { get { return start; } set { start = value; Changed(PropertyIds.StartDateTime); } }
		public DateTime EndDateTime { get { return end; } set { end = value; Changed(PropertyIds.EndDateTime); } }
		public string Subject { get { return subject; } set { subject = value; Changed(PropertyIds.Subject); } }
		public bool AllDayEvent { get { return allDay; } set { allDay = value; Changed(PropertyIds.AllDayEvent); } }
		/// <summary>
		/// Description and Location, unlike Subject or the times, raise no change notification
		/// here, while Infragistics reports a change to each appointment property.
		/// </summary>
		public string Description { get; set; }
		public string Location { get; set; }
		public string OwnerKey { get; set; } = "";
		public object BindingListObject { get; internal set; }
		public Color BarColor { get { return barColor; } set { barColor = value; Changed(PropertyIds.BarColor); } }
		public Appearance Appearance { get; set; } = new Appearance();
		public bool Visible { get; set; } = true;
		public bool Locked { get; set; }
		public bool Selected
		{
			get { return CalendarInfo != null && CalendarInfo.SelectedAppointments.Contains(this); }
			set { if (CalendarInfo == null) return; if (value && !Selected) CalendarInfo.SelectedAppointments.Add(this); else if (!value) CalendarInfo.SelectedAppointments.Remove(this); }
		}
		AppointmentRecurrence recurrence;
		public AppointmentRecurrence Recurrence { get { return recurrence; } set { recurrence = value; Changed(PropertyIds.Recurrence); } }
		public Appointment RecurringAppointmentRoot { get; internal set; }
		public bool IsRecurringAppointmentRoot { get { return recurrence != null && RecurringAppointmentRoot == null; } }
		public bool IsMultiDay { get { return end.Date > start.Date && !(end.TimeOfDay == TimeSpan.Zero && end.Date == start.Date.AddDays(1)); } }
		public Day Day { get { return CalendarInfo?.GetDay(start, true); } }
		public TimeSpan Duration { get { return end - start; } }
		public bool Disposed { get; private set; }
		internal void Changed(PropertyIds id) { NotifyPropChange(id); CalendarInfo?.OnAppointmentChanged(this, id); }
		public void Dispose() { Disposed = true; }
	}

	public class AppointmentsCollection : CollectionBase<Appointment>
	{
		readonly UltraCalendarInfo owner;
		internal AppointmentsCollection(UltraCalendarInfo owner) { this.owner = owner; }
		public Appointment Add(DateTime start, DateTime end, string subject) { Appointment a = new Appointment(start, end) { Subject = subject }; Add(a); return a; }
		public Appointment Add(DateTime start, string subject) { return Add(start, start.AddMinutes(30), subject); }
		public override int Add(Appointment a) { return owner == null ? base.Add(a) : owner.AddAppointment(a, this); }
		internal int AddDirect(Appointment a) { return base.Add(a); }
		public override void Remove(Appointment a) { if (owner == null || owner.RemoveAppointment(a)) base.Remove(a); }
		public override void RemoveAt(int index) { Remove(this[index]); }
		internal void RemoveDirect(Appointment a) { base.Remove(a); }
		internal void ClearDirect() { items.Clear(); }
		public object SyncRoot { get { return items; } }
	}

	public class SelectedAppointmentsCollection : CollectionBase<Appointment>
	{
		readonly UltraCalendarInfo owner;
		internal SelectedAppointmentsCollection(UltraCalendarInfo owner) { this.owner = owner; }
		protected override void OnChanged() { owner.OnSelectedAppointmentsChanged(); }
	}

	public class DateRange
	{
		readonly UltraCalendarInfo owner;
		internal DateRange(UltraCalendarInfo owner, DateTime start, DateTime end) { this.owner = owner; StartDate = start.Date; EndDate = end.Date; }
		public DateTime StartDate { get; }
		public DateTime EndDate { get; }
		public Day FirstDay { get { return owner.GetDay(StartDate, true); } }
		public Day LastDay { get { return owner.GetDay(EndDate, true); } }
		public List<Day> Days { get { List<Day> l = new List<Day>(); for (DateTime d = StartDate; d <= EndDate; d = d.AddDays(1)) l.Add(owner.GetDay(d, true)); return l; } }
	}

	public class SelectedDateRanges : IEnumerable<DateRange>
	{
		readonly List<DateRange> list = new List<DateRange>();
		readonly UltraCalendarInfo owner;
		internal SelectedDateRanges(UltraCalendarInfo owner) { this.owner = owner; }
		public int Count { get { return list.Count; } }
		public DateRange this[int index] { get { return list[index]; } }
		public int SelectedDaysCount { get { return list.Sum(r => (int)(r.EndDate - r.StartDate).TotalDays + 1); } }
		public DateRange Add(DateTime date) { return Add(date, date); }
		public DateRange Add(DateTime start, DateTime end) { DateRange r = new DateRange(owner, start, end); list.Add(r); owner.OnSelectedDatesChanged(); return r; }
		public DateRange Add(DateTime start, int additionalDays) { return Add(start, start.AddDays(additionalDays)); }
		public void Clear() { list.Clear(); owner.OnSelectedDatesChanged(); }
		public bool Contains(DateTime date) { return list.Any(r => date.Date >= r.StartDate && date.Date <= r.EndDate); }
		// Takes one date out of the selection: a range holding it is split around it.
		internal void Remove(DateTime date)
		{
			DateTime d = date.Date;
			DateRange r = list.FirstOrDefault(x => d >= x.StartDate && d <= x.EndDate);
			if (r == null) return;
			int i = list.IndexOf(r);
			list.RemoveAt(i);
			if (d < r.EndDate) list.Insert(i, new DateRange(owner, d.AddDays(1), r.EndDate));
			if (d > r.StartDate) list.Insert(i, new DateRange(owner, r.StartDate, d.AddDays(-1)));
			owner.OnSelectedDatesChanged();
		}
		public IEnumerator<DateRange> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class DayOfWeekSettings
	{
		internal DayOfWeekSettings(System.DayOfWeek day) { DayOfTheWeek = day; IsWorkDay = day != System.DayOfWeek.Saturday && day != System.DayOfWeek.Sunday; }
		public System.DayOfWeek DayOfTheWeek { get; }
		public bool IsWorkDay { get; set; }
		public bool Visible { get; set; } = true;
		public DateTime WorkDayStartTime { get; set; } = new DateTime(1, 1, 1, 8, 0, 0);
	}

	public class DaysOfWeekCollection
	{
		readonly DayOfWeekSettings[] days = Enumerable.Range(0, 7).Select(i => new DayOfWeekSettings((System.DayOfWeek)i)).ToArray();
		public DayOfWeekSettings this[System.DayOfWeek day] { get { return days[(int)day]; } }
	}

	public class Week
	{
		internal Week(DateTime firstDate) { FirstDate = firstDate.Date; }
		public DateTime FirstDate { get; }
		public DateTime LastDate { get { return FirstDate.AddDays(6); } }
		public int WeekNumber { get { return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(FirstDate, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday); } }
	}

	public class Month
	{
		internal Month(DateTime date) { FirstDay = new DateTime(date.Year, date.Month, 1); }
		public DateTime FirstDay { get; }
		public int MonthNumber { get { return FirstDay.Month; } }
		public Year Year { get { return new Year(FirstDay.Year); } }
		public int DaysInMonth { get { return DateTime.DaysInMonth(FirstDay.Year, FirstDay.Month); } }
	}

	public class Year
	{
		internal Year(int number) { YearNumber = number; }
		public int YearNumber { get; }
	}

	public class Day
	{
		readonly UltraCalendarInfo owner;
		internal Day(UltraCalendarInfo owner, DateTime date) { this.owner = owner; Date = date.Date; }
		public DateTime Date { get; }
		public DayOfWeekSettings DayOfWeek { get { return owner.DaysOfWeek[Date.DayOfWeek]; } }
		/// <summary>
		/// Weeks always start on Sunday here, whatever FirstDayOfWeek says; Infragistics starts
		/// them on the calendar info's FirstDayOfWeek.
		/// </summary>
		public Week Week { get { return new Week(Date.AddDays(-(int)Date.DayOfWeek)); } }
		public Month Month { get { return new Month(Date); } }
		public Appearance Appearance { get; set; } = new Appearance();
		public bool Selected
		{
			get { return owner.SelectedDateRanges.Contains(Date); }
			set { if (value && !Selected) owner.SelectedDateRanges.Add(Date); else if (!value) owner.SelectedDateRanges.Remove(Date); }
		}
		public bool IsWorkDay { get { return DayOfWeek.IsWorkDay; } }
		public List<Appointment> Appointments { get { return owner.AppointmentsOn(Date); } }
		public override bool Equals(object obj) { return obj is Day d && d.Date == Date && d.owner == owner; }
		public override int GetHashCode() { return Date.GetHashCode(); }
	}

	// Binds appointments to the rows of a data source through the named members.
	public class AppointmentsDataBinding
	{
		readonly UltraCalendarInfo owner;
		internal AppointmentsDataBinding(UltraCalendarInfo owner) { this.owner = owner; }
		object dataSource;
		public object DataSource { get { return dataSource; } set { dataSource = value; RefreshData(); } }
		public string DataMember { get; set; }
		public Control BindingContextControl { get; set; }
		// The appointments are bound again as each member is named, as the control binds them.
		string subjectMember, startDateTimeMember, endDateTimeMember, allDayEventMember, ownerKeyMember;
		public string SubjectMember { get { return subjectMember; } set { subjectMember = value; RefreshData(); } }
		public string StartDateTimeMember { get { return startDateTimeMember; } set { startDateTimeMember = value; RefreshData(); } }
		public string EndDateTimeMember { get { return endDateTimeMember; } set { endDateTimeMember = value; RefreshData(); } }
		public string AllDayEventMember { get { return allDayEventMember; } set { allDayEventMember = value; RefreshData(); } }
		public string OwnerKeyMember { get { return ownerKeyMember; } set { ownerKeyMember = value; RefreshData(); } }
		/// <summary>
		/// RecurrenceMember is stored but never read by RefreshData, so bound rows carry no
		/// recurrence.
		/// </summary>
		public string RecurrenceMember { get; set; }
		public string DescriptionMember { get; set; }
		public string LocationMember { get; set; }

		/// <summary>
		/// The rows are read once per call: later edits to an appointment are not written back and
		/// changes to the list are not picked up until RefreshData runs again, unlike Infragistics,
		/// which keeps bound appointments and rows in step.
		/// </summary>
		public void RefreshData()
		{
			if (dataSource == null) return;
			IList list = DataSourceHelper.GetList(dataSource, DataMember ?? "");
			PropertyDescriptorCollection props = DataSourceHelper.GetProperties(list);
			owner.BeginLoad();
			try
			{
				if (list == null) return;
				foreach (object row in list)
				{
					Appointment a = new Appointment { BindingListObject = row };
					try
					{
						a.Subject = Get(props, row, SubjectMember) as string;
						object s = Get(props, row, StartDateTimeMember), e = Get(props, row, EndDateTimeMember);
						if (s is DateTime sd) a.StartDateTime = sd;
						a.EndDateTime = e is DateTime ed ? ed : a.StartDateTime;
						a.AllDayEvent = Get(props, row, AllDayEventMember) is bool b && b;
						a.OwnerKey = Get(props, row, OwnerKeyMember)?.ToString() ?? "";
						a.Description = Get(props, row, DescriptionMember) as string;
						a.Location = Get(props, row, LocationMember) as string;
					}
					catch (Exception ex) { owner.OnDataError(a, ex.Message); continue; }
					owner.AddBound(a);
				}
			}
			finally { owner.EndLoad(); }
		}

		static object Get(PropertyDescriptorCollection props, object row, string member)
		{
			if (string.IsNullOrEmpty(member)) return null;
			PropertyDescriptor p = props.Find(member, true);
			object v = p?.GetValue(row);
			return v is DBNull ? null : v;
		}
	}

	#region event args
	public class AppointmentEventArgs : EventArgs
	{
		public AppointmentEventArgs(Appointment a) { Appointment = a; }
		public Appointment Appointment { get; }
	}
	public delegate void AppointmentEventHandler(object sender, AppointmentEventArgs e);

	public class CancelableAppointmentEventArgs : CancelEventArgs
	{
		public CancelableAppointmentEventArgs(Appointment a) { Appointment = a; }
		public Appointment Appointment { get; }
	}
	public delegate void CancelableAppointmentEventHandler(object sender, CancelableAppointmentEventArgs e);

	public class CancelableAppointmentsEventArgs : CancelEventArgs
	{
		public CancelableAppointmentsEventArgs(Appointment[] a) { Appointments = a; }
		public Appointment[] Appointments { get; }
	}
	public delegate void BeforeAppointmentsMovedEventHandler(object sender, CancelableAppointmentsEventArgs e);

	public class AfterAppointmentsMovedEventArgs : EventArgs
	{
		public AfterAppointmentsMovedEventArgs(Appointment[] a) { Appointments = a; }
		public Appointment[] Appointments { get; }
	}
	public delegate void AfterAppointmentsMovedEventHandler(object sender, AfterAppointmentsMovedEventArgs e);
	public delegate void AfterAppointmentResizedEventHandler(object sender, AppointmentEventArgs e);

	public class BeforeAppointmentResizedEventArgs : CancelableAppointmentEventArgs
	{
		public BeforeAppointmentResizedEventArgs(Appointment a) : base(a) { }
	}
	public delegate void BeforeAppointmentResizedEventHandler(object sender, BeforeAppointmentResizedEventArgs e);

	public class BeforeAppointmentsDeletedEventArgs : CancelEventArgs
	{
		public BeforeAppointmentsDeletedEventArgs(Appointment[] a) { Appointments = a; }
		public Appointment[] Appointments { get; }
		public bool DisplayPromptMsg { get; set; } = true;
	}
	public delegate void BeforeAppointmentsDeletedEventHandler(object sender, BeforeAppointmentsDeletedEventArgs e);

	public class BeforeActivitiesDeletedEventArgs : CancelEventArgs
	{
		public BeforeActivitiesDeletedEventArgs(Appointment[] a) { Appointments = a; }
		public Appointment[] Appointments { get; }
		public bool DisplayPromptMsg { get; set; } = true;
	}
	public delegate void BeforeActivitiesDeletedEventHandler(object sender, BeforeActivitiesDeletedEventArgs e);

	public class AppointmentDataErrorEventArgs : EventArgs
	{
		public AppointmentDataErrorEventArgs(Appointment a, string message) { Appointment = a; Message = message; }
		public Appointment Appointment { get; }
		public string Message { get; }
		public bool ShowMessageBox { get; set; } = true;
	}
	public delegate void AppointmentDataErrorEventHandler(object sender, AppointmentDataErrorEventArgs e);

	public class AppointmentDataInitializedEventArgs : EventArgs
	{
		public AppointmentDataInitializedEventArgs(Appointment a) { Appointment = a; }
		public Appointment Appointment { get; }
	}
	public delegate void AppointmentDataInitializedEventHandler(object sender, AppointmentDataInitializedEventArgs e);

	public class AfterActiveDayChangedEventArgs : EventArgs
	{
		public AfterActiveDayChangedEventArgs(Day day) { Day = day; }
		public Day Day { get; }
	}
	public delegate void AfterActiveDayChangedEventHandler(object sender, AfterActiveDayChangedEventArgs e);

	public class AfterDayViewPerformActionEventArgs : EventArgs
	{
		public AfterDayViewPerformActionEventArgs(UltraDayViewAction action) { Action = action; }
		public UltraDayViewAction Action { get; }
	}
	public delegate void AfterDayViewPerformActionEventHandler(object sender, AfterDayViewPerformActionEventArgs e);

	public class DisplayAppointmentDialogEventArgs : CancelEventArgs
	{
		public DisplayAppointmentDialogEventArgs(Appointment a) { Appointment = a; }
		public Appointment Appointment { get; }
	}
	public delegate void DisplayAppointmentDialogEventHandler(object sender, DisplayAppointmentDialogEventArgs e);

	public class CalendarInfoChangedEventArgs : EventArgs
	{
		public CalendarInfoChangedEventArgs(PropChangeInfo info) { PropChangeInfo = info; }
		public PropChangeInfo PropChangeInfo { get; }
	}
	public delegate void CalendarInfoChangedEventHandler(object sender, CalendarInfoChangedEventArgs e);

	public class InitializeDayEventArgs : EventArgs
	{
		public InitializeDayEventArgs(Day day) { Day = day; }
		public Day Day { get; }
	}
	public delegate void InitializeDayEventHandler(object sender, InitializeDayEventArgs e);

	public class InitializeWeekEventArgs : EventArgs
	{
		public InitializeWeekEventArgs(Week week) { Week = week; }
		public Week Week { get; }
	}
	public delegate void InitializeWeekEventHandler(object sender, InitializeWeekEventArgs e);

	public class BeforeAppointmentToolTipDisplayedEventArgs : CancelEventArgs
	{
		public BeforeAppointmentToolTipDisplayedEventArgs(Appointment a, string text) { Appointment = a; ToolTipText = text; }
		public Appointment Appointment { get; }
		public string ToolTipText { get; set; }
	}
	public delegate void BeforeAppointmentToolTipDisplayedEventHandler(object sender, BeforeAppointmentToolTipDisplayedEventArgs e);

	public class MoreActivityIndicatorClickedEventArgs : EventArgs
	{
		public MoreActivityIndicatorClickedEventArgs(Day day) { Day = day; }
		public Day Day { get; }
	}
	public delegate void MoreActivityIndicatorClickedEventHandler(object sender, MoreActivityIndicatorClickedEventArgs e);
	#endregion

	// Holds appointments, the selected date ranges and the active day; raises the appointment events.
	public class UltraCalendarInfo : Component, ISupportInitialize
	{
		readonly Dictionary<DateTime, Day> days = new Dictionary<DateTime, Day>();
		readonly List<UltraScheduleControlBase> views = new List<UltraScheduleControlBase>();
		int loading;
		Day activeDay;

		public UltraCalendarInfo()
		{
			Appointments = new AppointmentsCollection(this);
			SelectedAppointments = new SelectedAppointmentsCollection(this);
			SelectedDateRanges = new SelectedDateRanges(this);
			DataBindingsForAppointments = new AppointmentsDataBinding(this);
		}
		public UltraCalendarInfo(IContainer container) : this() { container?.Add(this); }

		public AppointmentsCollection Appointments { get; }
		public SelectedAppointmentsCollection SelectedAppointments { get; }
		public SelectedDateRanges SelectedDateRanges { get; }
		public AppointmentsDataBinding DataBindingsForAppointments { get; }
		public DaysOfWeekCollection DaysOfWeek { get; } = new DaysOfWeekCollection();
		/// <summary>
		/// Recurrences are not expanded: AppointmentsOn shows a recurring appointment only on the
		/// days its own start and end cover, unlike Infragistics, which generates its occurrences
		/// when recurring appointments are allowed.
		/// </summary>
		public bool AllowRecurringAppointments { get; set; }
		public DateTime MinDate { get; set; } = new DateTime(1900, 1, 1);
		public DateTime MaxDate { get; set; } = new DateTime(2100, 12, 31);
		public System.DayOfWeek FirstDayOfWeek { get; set; } = System.DayOfWeek.Sunday;

		public event AppointmentEventHandler AfterAppointmentAdded;
		public event CancelableAppointmentEventHandler BeforeAppointmentAdded;
		public event CancelableAppointmentEventHandler BeforeAppointmentRemoved;
		public event AppointmentEventHandler AfterAppointmentRemoved;
		public event AppointmentDataErrorEventHandler AppointmentDataError;
		public event AppointmentDataInitializedEventHandler AppointmentDataInitialized;
		public event AfterActiveDayChangedEventHandler AfterActiveDayChanged;
		public event DisplayAppointmentDialogEventHandler BeforeDisplayAppointmentDialog;
		public event CalendarInfoChangedEventHandler CalendarInfoChanged;
		public event EventHandler AfterSelectedAppointmentsChange;
		public event EventHandler AfterSelectedDateRangeChange;
		public event InitializeDayEventHandler InitializeDay;
		public event InitializeWeekEventHandler InitializeWeek;

		public void BeginInit() { }
		public void EndInit() { }

		public Day GetDay(DateTime date, bool create)
		{
			Day d;
			if (!days.TryGetValue(date.Date, out d))
			{
				if (!create) return null;
				d = new Day(this, date);
				days[date.Date] = d;
				InitializeDay?.Invoke(this, new InitializeDayEventArgs(d));
				if (date.DayOfWeek == FirstDayOfWeek) InitializeWeek?.Invoke(this, new InitializeWeekEventArgs(d.Week));
			}
			return d;
		}
		public Month GetMonth(DateTime date) { return new Month(date); }

		public Day ActiveDay
		{
			get { return activeDay ?? (activeDay = GetDay(DateTime.Today, true)); }
			set { if (value == null || Equals(value, activeDay)) return; activeDay = value; AfterActiveDayChanged?.Invoke(this, new AfterActiveDayChangedEventArgs(value)); Invalidate(); }
		}

		internal List<Appointment> AppointmentsOn(DateTime date)
		{
			return Appointments.Where(a => a.Visible && a.StartDateTime.Date <= date.Date && (a.EndDateTime > date.Date || a.StartDateTime.Date == date.Date)).OrderBy(a => a.StartDateTime).ToList();
		}
		public bool DoesDateRangeHaveActivity(DateTime start, DateTime end)
		{
			return Appointments.Any(a => a.StartDateTime.Date <= end.Date && a.EndDateTime.Date >= start.Date);
		}

		internal int AddAppointment(Appointment a, AppointmentsCollection coll)
		{
			CancelableAppointmentEventArgs c = new CancelableAppointmentEventArgs(a);
			if (loading == 0) { BeforeAppointmentAdded?.Invoke(this, c); if (c.Cancel) return -1; }
			a.CalendarInfo = this;
			int i = coll.AddDirect(a);
			AfterAppointmentAdded?.Invoke(this, new AppointmentEventArgs(a));
			Invalidate();
			return i;
		}

		internal void AddBound(Appointment a)
		{
			a.CalendarInfo = this;
			Appointments.AddDirect(a);
			AppointmentDataInitialized?.Invoke(this, new AppointmentDataInitializedEventArgs(a));
		}

		internal bool RemoveAppointment(Appointment a)
		{
			CancelableAppointmentEventArgs c = new CancelableAppointmentEventArgs(a);
			BeforeAppointmentRemoved?.Invoke(this, c);
			if (c.Cancel) return false;
			SelectedAppointments.Remove(a);
			if (a.BindingListObject is DataRowView drv) drv.Delete();
			else if (a.BindingListObject is DataRow dr) dr.Delete();
			a.CalendarInfo = null;
			AfterAppointmentRemoved?.Invoke(this, new AppointmentEventArgs(a));
			Invalidate();
			return true;
		}

		internal void BeginLoad()
		{
			loading++;
			foreach (Appointment a in Appointments.Where(x => x.BindingListObject != null).ToList()) { Appointments.RemoveDirect(a); SelectedAppointments.Remove(a); }
		}
		internal void EndLoad() { loading--; Invalidate(); }
		internal void OnDataError(Appointment a, string message)
		{
			AppointmentDataErrorEventArgs e = new AppointmentDataErrorEventArgs(a, message);
			AppointmentDataError?.Invoke(this, e);
			if (e.ShowMessageBox) MessageBox.Show(message);
		}
		internal void OnAppointmentChanged(Appointment a, PropertyIds id)
		{
			if (loading > 0) return;
			CalendarInfoChanged?.Invoke(this, new CalendarInfoChangedEventArgs(new PropChangeInfo(this, PropertyIds.Appointments, new PropChangeInfo(a, id, null))));
			Invalidate();
		}
		internal void OnSelectedAppointmentsChanged() { AfterSelectedAppointmentsChange?.Invoke(this, EventArgs.Empty); Invalidate(); }
		internal void OnSelectedDatesChanged() { AfterSelectedDateRangeChange?.Invoke(this, EventArgs.Empty); Invalidate(); }
		internal void DisplayAppointmentDialog(Appointment a) { BeforeDisplayAppointmentDialog?.Invoke(this, new DisplayAppointmentDialogEventArgs(a)); }

		internal void AddView(UltraScheduleControlBase v) { if (!views.Contains(v)) views.Add(v); }
		internal void RemoveView(UltraScheduleControlBase v) { views.Remove(v); }
		void Invalidate() { foreach (UltraScheduleControlBase v in views) v.Invalidate(); }

		// Saves the appointments (subject, times, owner) to a stream; Load reads them back.
		public void Save(Stream stream, CalendarInfoCategories categories)
		{
			BinaryWriter w = new BinaryWriter(stream);
			List<Appointment> list = (categories & CalendarInfoCategories.Appointments) != 0 ? Appointments.Where(a => a.BindingListObject == null).ToList() : new List<Appointment>();
			w.Write(list.Count);
			foreach (Appointment a in list)
			{
				w.Write(a.Subject ?? ""); w.Write(a.StartDateTime.Ticks); w.Write(a.EndDateTime.Ticks); w.Write(a.AllDayEvent); w.Write(a.OwnerKey ?? "");
			}
			w.Flush();
		}
		public void Load(Stream stream, CalendarInfoCategories categories)
		{
			BinaryReader r = new BinaryReader(stream);
			if (stream.Length - stream.Position < 4) return;
			int n = r.ReadInt32();
			loading++;
			try
			{
				if ((categories & CalendarInfoCategories.Appointments) != 0) { Appointments.ClearDirect(); SelectedAppointments.Clear(); }
				for (int i = 0; i < n; i++)
				{
					Appointment a = new Appointment { Subject = r.ReadString(), StartDateTime = new DateTime(r.ReadInt64()), EndDateTime = new DateTime(r.ReadInt64()), AllDayEvent = r.ReadBoolean(), OwnerKey = r.ReadString() };
					a.CalendarInfo = this;
					Appointments.AddDirect(a);
				}
			}
			finally { loading--; }
			Invalidate();
		}
		public void Reset() { Appointments.ClearDirect(); SelectedAppointments.Clear(); SelectedDateRanges.Clear(); }
	}

	public class DayOfYearLook
	{
		public Appearance Appearance { get; set; } = new Appearance();
	}

	public class DaysOfYearLookCollection
	{
		readonly Dictionary<int, DayOfYearLook> looks = new Dictionary<int, DayOfYearLook>();
		public DayOfYearLook this[int month, int day] { get { DayOfYearLook l; if (!looks.TryGetValue(month * 100 + day, out l)) { l = new DayOfYearLook(); looks[month * 100 + day] = l; } return l; } }
		internal void Clear() { looks.Clear(); }
	}

	public class UltraCalendarLook : Component, ISupportInitialize
	{
		public UltraCalendarLook() { }
		public UltraCalendarLook(IContainer container) { container?.Add(this); }
		public AppearancesCollection Appearances { get; } = new AppearancesCollection();
		public DaysOfYearLookCollection DaysOfYearLook { get; } = new DaysOfYearLookCollection();
		public void ResetDaysOfYearLook() { DaysOfYearLook.Clear(); }
		public Appearance ActiveDayAppearance { get; set; } = new Appearance();
		public Appearance DayAppearance { get; set; } = new Appearance();
		public Appearance TodayAppearance { get; set; } = new Appearance();
		public ViewStyle ViewStyle { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
	}

	public class TimeSlot
	{
		public TimeSlot(DateTime start, DateTime end) { StartTime = start; EndTime = end; }
		public DateTime StartTime { get; }
		public DateTime EndTime { get; }
	}

	public class TimeSlotRange
	{
		public TimeSlotRange(DateTime start, DateTime end) { StartDateTime = start; EndDateTime = end; }
		public DateTime StartDateTime { get; }
		public DateTime EndDateTime { get; }
	}

	public class VisibleDay
	{
		internal VisibleDay(Day day) { Day = day; }
		public Day Day { get; }
		public DateTime Date { get { return Day.Date; } }
	}

	public class VisibleWeek
	{
		internal VisibleWeek(Week week) { Week = week; }
		public Week Week { get; }
		public DateTime FirstDate { get { return Week.FirstDate; } }
		public DateTime LastDate { get { return Week.LastDate; } }
	}

	public class VisibleMonth
	{
		internal VisibleMonth(Month month) { Month = month; }
		public Month Month { get; }
	}

	// Lists, day by day, the appointments of the days it shows; clicking picks an appointment,
	// double clicking asks the calendar info to show its dialog.
	public abstract class UltraScheduleControlBase : Control, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		UltraCalendarInfo info;
		int updateLevel;
		readonly List<KeyValuePair<Rectangle, Appointment>> hits = new List<KeyValuePair<Rectangle, Appointment>>();
		protected UltraScheduleControlBase() { SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true); BackColor = SystemColors.Window; }
		public UltraCalendarInfo CalendarInfo
		{
			get { return info; }
			set { info?.RemoveView(this); info = value; info?.AddView(this); Invalidate(); }
		}
		public UltraCalendarLook CalendarLook { get; set; }
		public IUIElementDrawFilter DrawFilter { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public TipStyleActivity TipStyleActivity { get; set; }
		public void BeginUpdate() { updateLevel++; }
		public void EndUpdate() { if (updateLevel > 0) updateLevel--; Invalidate(); }
		public Appointment GetAppointmentFromPoint(Point p) { foreach (KeyValuePair<Rectangle, Appointment> kv in hits) if (kv.Key.Contains(p)) return kv.Value; return null; }
		public Appointment GetAppointmentFromPoint(int x, int y) { return GetAppointmentFromPoint(new Point(x, y)); }

		protected abstract IList<DateTime> ShownDates { get; }

		protected void DeleteSelected(Func<Appointment[], bool> before)
		{
			if (info == null || info.SelectedAppointments.Count == 0) return;
			Appointment[] sel = info.SelectedAppointments.ToArray();
			if (!before(sel)) return;
			foreach (Appointment a in sel) info.Appointments.Remove(a);
		}

		/// <summary>
		/// Painting uses system colors and ignores CalendarLook and the day and appointment
		/// appearances other than ForeColor; Infragistics draws with those appearances, and its day
		/// view shows time slots, which this stub does not.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			hits.Clear();
			if (info == null || updateLevel > 0) return;
			// The draw filter sees each paint first, as the control's elements are drawn.
			UIElementDrawParams drawParams = new UIElementDrawParams(new UIElement(null, null, this, ClientRectangle), e.Graphics, new AppearanceData());
			if (DrawFilter != null && DrawFilter.DrawElement(DrawPhase.BeforeDrawElement, ref drawParams)) return;
			IList<DateTime> dates = ShownDates;
			if (dates.Count == 0) return;
			int cols = dates.Count <= 7 ? dates.Count : 7;
			int rows = (dates.Count + cols - 1) / cols;
			int w = Math.Max(1, ClientSize.Width / cols), h = Math.Max(1, ClientSize.Height / rows);
			using (Font bold = new Font(Font, FontStyle.Bold))
				for (int i = 0; i < dates.Count; i++)
				{
					Rectangle cell = new Rectangle((i % cols) * w, (i / cols) * h, w - 1, h - 1);
					DateTime d = dates[i];
					bool active = d == info.ActiveDay.Date;
					e.Graphics.FillRectangle(active ? SystemBrushes.Info : SystemBrushes.Window, cell);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
					TextRenderer.DrawText(e.Graphics, d.ToString(cols == 1 ? "D" : "ddd d"), bold, new Rectangle(cell.X + 2, cell.Y + 2, cell.Width - 4, 16), ForeColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
					int y = cell.Y + 20;
					foreach (Appointment a in info.AppointmentsOn(d))
					{
						if (y + 16 > cell.Bottom) break;
						Rectangle r = new Rectangle(cell.X + 3, y, cell.Width - 6, 16);
						bool sel = info.SelectedAppointments.Contains(a);
						e.Graphics.FillRectangle(sel ? SystemBrushes.Highlight : SystemBrushes.ControlLight, r);
						if (!a.BarColor.IsEmpty) using (SolidBrush b = new SolidBrush(a.BarColor)) e.Graphics.FillRectangle(b, r.X, r.Y, 4, r.Height);
						string text = (a.AllDayEvent ? "" : a.StartDateTime.ToShortTimeString() + " ") + a.Subject;
						Color fc = sel ? SystemColors.HighlightText : (a.Appearance.ForeColor.IsEmpty ? ForeColor : a.Appearance.ForeColor);
						TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(r.X + 6, r.Y, r.Width - 6, r.Height), fc, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
						hits.Add(new KeyValuePair<Rectangle, Appointment>(r, a));
						y += 18;
					}
				}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (info == null) return;
			Appointment a = GetAppointmentFromPoint(e.Location);
			if (a != null)
			{
				if ((ModifierKeys & Keys.Control) == 0 && !info.SelectedAppointments.Contains(a)) info.SelectedAppointments.Clear();
				if (!info.SelectedAppointments.Contains(a)) info.SelectedAppointments.Add(a);
				return;
			}
			if (e.Button == MouseButtons.Left) info.SelectedAppointments.Clear();
			IList<DateTime> dates = ShownDates;
			if (dates.Count == 0) return;
			int cols = dates.Count <= 7 ? dates.Count : 7, rows = (dates.Count + cols - 1) / cols;
			int i = Math.Min(rows - 1, e.Y / Math.Max(1, ClientSize.Height / rows)) * cols + Math.Min(cols - 1, e.X / Math.Max(1, ClientSize.Width / cols));
			if (i >= 0 && i < dates.Count) info.ActiveDay = info.GetDay(dates[i], true);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Appointment a = GetAppointmentFromPoint(e.Location);
			if (info != null) info.DisplayAppointmentDialog(a ?? new Appointment(info.ActiveDay.Date.AddHours(8), info.ActiveDay.Date.AddHours(8.5)));
		}
	}

	public class UltraDayView : UltraScheduleControlBase
	{
		public TimeSlotInterval TimeSlotInterval { get; set; } = TimeSlotInterval.ThirtyMinutes;
		/// <summary>
		/// The range is always the first slot from 8:00 on the active day, whatever the user
		/// picked, unlike Infragistics, which returns the selected slots.
		/// </summary>
		public TimeSlotRange SelectedTimeSlotRange { get { DateTime d = CalendarInfo?.ActiveDay.Date ?? DateTime.Today; DateTime s = d.AddHours(8); return new TimeSlotRange(s, s.AddMinutes((int)TimeSlotInterval)); } }
		public List<VisibleDay> VisibleDays
		{
			get
			{
				if (CalendarInfo == null) return new List<VisibleDay>();
				List<DateTime> dates = new List<DateTime>();
				foreach (DateRange r in CalendarInfo.SelectedDateRanges) for (DateTime d = r.StartDate; d <= r.EndDate; d = d.AddDays(1)) dates.Add(d);
				if (dates.Count == 0) dates.Add(CalendarInfo.ActiveDay.Date);
				return dates.Distinct().OrderBy(d => d).Select(d => new VisibleDay(CalendarInfo.GetDay(d, true))).ToList();
			}
		}
		protected override IList<DateTime> ShownDates { get { return VisibleDays.Select(v => v.Date).ToList(); } }
		/// <summary>
		/// Does nothing here; Infragistics scrolls the day view to the slot.
		/// </summary>
		public void EnsureTimeSlotVisible(DateTime time, bool scrollToTop) { }
		/// <summary>
		/// The point is ignored: the slot returned always starts at midnight of the active day,
		/// unlike Infragistics, which returns the slot under the point.
		/// </summary>
		public TimeSlot GetTimeSlotFromPoint(Point p) { DateTime d = CalendarInfo?.ActiveDay.Date ?? DateTime.Today; return new TimeSlot(d, d.AddMinutes((int)TimeSlotInterval)); }
		public TimeSlot GetTimeSlotFromPoint(int x, int y) { return GetTimeSlotFromPoint(new Point(x, y)); }
		public event BeforeAppointmentsDeletedEventHandler BeforeAppointmentsDeleted;
		/// <summary>
		/// The move, resize and tool tip events of this view are never raised, since the stub has
		/// no dragging, resizing or appointment tool tips, unlike Infragistics.
		/// </summary>
		public event BeforeAppointmentsMovedEventHandler BeforeAppointmentsMoved;
		public event AfterAppointmentsMovedEventHandler AfterAppointmentsMoved;
		public event BeforeAppointmentResizedEventHandler BeforeAppointmentResized;
		public event AfterAppointmentResizedEventHandler AfterAppointmentResized;
		public event BeforeAppointmentToolTipDisplayedEventHandler BeforeAppointmentToolTipDisplayed;
		public event AfterDayViewPerformActionEventHandler AfterPerformAction;
		public bool PerformAction(UltraDayViewAction action)
		{
			if (action == UltraDayViewAction.DeleteActivity)
				DeleteSelected(sel =>
				{
					BeforeAppointmentsDeletedEventArgs e = new BeforeAppointmentsDeletedEventArgs(sel);
					BeforeAppointmentsDeleted?.Invoke(this, e);
					return !e.Cancel && (!e.DisplayPromptMsg || MessageBox.Show(this, "Delete the selected appointment(s)?", "Delete", MessageBoxButtons.YesNo) == DialogResult.Yes);
				});
			// AfterPerformAction is raised, and true returned, for every action, yet only
			// DeleteActivity does anything; the navigation and selection actions change nothing
			// here, unlike Infragistics.
			AfterPerformAction?.Invoke(this, new AfterDayViewPerformActionEventArgs(action));
			return true;
		}
	}

	public class UltraWeekView : UltraScheduleControlBase
	{
		public TimeDisplayStyleEnum TimeDisplayStyle { get; set; }
		public VisibleWeek VisibleWeek { get { Day d = CalendarInfo?.ActiveDay; return new VisibleWeek(d != null ? d.Week : new Week(DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek))); } }
		protected override IList<DateTime> ShownDates { get { DateTime f = VisibleWeek.FirstDate; return Enumerable.Range(0, 7).Select(i => f.AddDays(i)).ToList(); } }
		public void ScrollDayIntoView(DateTime date) { if (CalendarInfo != null) CalendarInfo.ActiveDay = CalendarInfo.GetDay(date, true); }
		public event BeforeActivitiesDeletedEventHandler BeforeActivitiesDeleted;
		/// <summary>
		/// Never raised here, as the stub draws no more-activity indicator; Infragistics raises it
		/// when that indicator is clicked.
		/// </summary>
		public event MoreActivityIndicatorClickedEventHandler MoreActivityIndicatorClicked;
		public bool PerformAction(Infragistics.Win.UltraWinSchedule.WeekView.UltraWeekViewAction action, bool shift, bool control)
		{
			if (action == Infragistics.Win.UltraWinSchedule.WeekView.UltraWeekViewAction.DeleteActivity)
				DeleteSelected(sel => { BeforeActivitiesDeletedEventArgs e = new BeforeActivitiesDeletedEventArgs(sel); BeforeActivitiesDeleted?.Invoke(this, e); return !e.Cancel; });
			// True is returned for every action, yet NextDay and PreviousDay do nothing here;
			// Infragistics moves the active day.
			return true;
		}
	}

	public class UltraMonthViewSingle : UltraScheduleControlBase
	{
		public WeekHeaderDisplayStyle WeekHeaderDisplayStyle { get; set; }
		public Day FirstVisibleDay
		{
			get
			{
				DateTime a = CalendarInfo?.ActiveDay.Date ?? DateTime.Today;
				DateTime first = new DateTime(a.Year, a.Month, 1);
				// The first visible day is always a Sunday here, whatever FirstDayOfWeek says,
				// unlike Infragistics, which lays weeks out from the calendar info's
				// FirstDayOfWeek.
				return (CalendarInfo ?? new UltraCalendarInfo()).GetDay(first.AddDays(-(int)first.DayOfWeek), true);
			}
		}
		protected override IList<DateTime> ShownDates { get { DateTime f = FirstVisibleDay.Date; return Enumerable.Range(0, 42).Select(i => f.AddDays(i)).ToList(); } }
		public void ScrollDayIntoView(DateTime date, bool activate) { if (CalendarInfo != null && activate) CalendarInfo.ActiveDay = CalendarInfo.GetDay(date, true); Invalidate(); }
		public event BeforeActivitiesDeletedEventHandler BeforeActivitiesDeleted;
		public event MoreActivityIndicatorClickedEventHandler MoreActivityIndicatorClicked;
		public bool PerformAction(Infragistics.Win.UltraWinSchedule.MonthViewSingle.UltraMonthViewSingleAction action, bool shift, bool control)
		{
			if (action == Infragistics.Win.UltraWinSchedule.MonthViewSingle.UltraMonthViewSingleAction.DeleteActivity)
				DeleteSelected(sel => { BeforeActivitiesDeletedEventArgs e = new BeforeActivitiesDeletedEventArgs(sel); BeforeActivitiesDeleted?.Invoke(this, e); return !e.Cancel; });
			return true;
		}
	}

	// Small month calendars: a MonthCalendar that selects dates in its calendar info.
	public class UltraMonthViewMulti : MonthCalendar, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		UltraCalendarInfo info;
		bool syncing;
		// Without an assigned calendar info the control keeps its own.
		public UltraCalendarInfo CalendarInfo { get { return info ?? (info = new UltraCalendarInfo()); } set { info = value; } }
		/// <summary>
		/// CalendarLook and UseAlternateMonthAppearances are kept but not used by this
		/// MonthCalendar, unlike Infragistics, which draws with them.
		/// </summary>
		public UltraCalendarLook CalendarLook { get; set; }
		public Month FirstMonth { get { return new Month(SelectionStart); } set { if (value != null) SetDate(value.FirstDay); } }
		public bool UseAlternateMonthAppearances { get; set; }
		public List<VisibleMonth> VisibleMonths { get { List<VisibleMonth> l = new List<VisibleMonth>(); DateTime f = new DateTime(SelectionStart.Year, SelectionStart.Month, 1); int n = Math.Max(1, CalendarDimensions.Width * CalendarDimensions.Height); for (int i = 0; i < n; i++) l.Add(new VisibleMonth(new Month(f.AddMonths(i)))); return l; } }
		public Size MonthDimensions { get { return CalendarDimensions; } set { CalendarDimensions = value; } }
		public bool WeekNumbersVisible { get { return ShowWeekNumbers; } set { ShowWeekNumbers = value; } }
		public UIElementButtonStyle ButtonStyle { get; set; }
		/// <summary>
		/// BeginUpdate and EndUpdate do nothing here; Infragistics holds painting until EndUpdate.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { }
		public void EnsureVisible(Month month) { if (month != null) { syncing = true; SetDate(month.FirstDay); syncing = false; } }
		public event EventHandler AfterMonthScroll;
		protected override void OnDateChanged(DateRangeEventArgs e)
		{
			base.OnDateChanged(e);
			if (syncing || info == null) return;
			info.SelectedDateRanges.Clear();
			info.SelectedDateRanges.Add(e.Start, e.End);
			info.ActiveDay = info.GetDay(e.Start, true);
			AfterMonthScroll?.Invoke(this, EventArgs.Empty);
		}
	}

	public class DateContinuationUIElement : UIElement
	{
		public DateContinuationUIElement(UIElement parent) : base(parent, null, parent?.Control, parent?.Rect ?? Rectangle.Empty) { }
	}
	public class AppointmentTimeTextUIElement : TextUIElement
	{
		public AppointmentTimeTextUIElement(UIElement parent, string text) : base(parent, text) { }
	}

	/// <summary>
	/// No page drawing is added, so printing gives a blank page, unlike Infragistics, which renders
	/// the schedule in the chosen print style and range.
	/// </summary>
	public class UltraSchedulePrintDocument : System.Drawing.Printing.PrintDocument
	{
		public UltraCalendarInfo CalendarInfo { get; set; } = new UltraCalendarInfo();
		public UltraCalendarLook CalendarLook { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public SchedulePrintStyle PrintStyle { get; set; }
		public SchedulePrintRange PrintRange { get; set; }
	}
	public enum SchedulePrintStyle { Detail, Daily, Weekly, Monthly, TriFold }
	public enum SchedulePrintRange { Default, SelectedDates, Custom, AllDates }
	public enum DisplayIntervalUnits { Minutes, Hours, Days }
	/// <summary>When an appointment's reminder shows: DisplayInterval units before its start.</summary>
	public class Reminder
	{
		public int DisplayInterval { get; set; }
		public DisplayIntervalUnits DisplayIntervalUnits { get; set; }
	}
}

namespace Infragistics.Win.UltraWinSchedule.DayView
{
	public class AppointmentUIElement : UIElement
	{
		public AppointmentUIElement(UIElement parent, Appointment a) : base(parent, a, parent?.Control, parent?.Rect ?? Rectangle.Empty) { }
	}
	public class AllDayEventUIElement : UIElement
	{
		public AllDayEventUIElement(UIElement parent, Appointment a) : base(parent, a, parent?.Control, parent?.Rect ?? Rectangle.Empty) { }
	}
}

namespace Infragistics.Win.UltraWinSchedule.WeekView
{
	public enum UltraWeekViewAction { DeleteActivity, NextDay, PreviousDay }
}

namespace Infragistics.Win.UltraWinSchedule.MonthViewSingle
{
	public enum UltraMonthViewSingleAction { DeleteActivity, NextDay, PreviousDay }
	public class SingleDayAppointmentUIElement : UIElement
	{
		public SingleDayAppointmentUIElement(UIElement parent, Appointment a) : base(parent, a, parent?.Control, parent?.Rect ?? Rectangle.Empty) { }
	}
	public class MultiDayAppointmentUIElement : UIElement
	{
		public MultiDayAppointmentUIElement(UIElement parent, Appointment a) : base(parent, a, parent?.Control, parent?.Rect ?? Rectangle.Empty) { }
	}
}

namespace Infragistics.Win.Printing
{
	// Shows a print preview of a document.
	public class UltraPrintPreviewDialog : PrintPreviewDialog
	{
		public UltraPrintPreviewDialog() { }
		public UltraPrintPreviewDialog(IContainer container) { container?.Add(this); }
	}
}

namespace Infragistics.Win.UltraWinView
{
	// The project only imports this namespace; a type is needed for it to exist.
	public static class UltraWinViewNamespace { }
}
