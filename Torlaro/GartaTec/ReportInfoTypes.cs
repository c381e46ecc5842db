using System;
using System.Collections.Generic;
using System.Data;
using Mesa;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// Where a report takes its records from. The gallery and the main window name the current
	/// record and the item explorer under a second name each.
	/// </summary>
	public enum ReportSource
	{
		All = 0,
		Current = 1,
		Form = Current,
		ObjectEditForm = Current,
		ItemExplorer = 2,
		SearchResults = ItemExplorer,
		StoredQuery = 3,
		Criteria = 4
	}

	[Flags]
	public enum ReportActivityTypes
	{
		None = 0,
		Appointment = 1,
		Task = 2,
		Both = Appointment | Task
	}

	public enum ReportActivitiesScheduledFor
	{
		All = 0,
		JustMe = 1,
		SelectedUsers = 2
	}

	/// <summary>Priority bits as the criteria screen stores them.</summary>
	[Flags]
	public enum ReportPriorities
	{
		Low = 1,
		Medium = 2,
		High = 4
	}

	/// <summary>The same bits as ReportPriorities, as the report reads them.</summary>
	[Flags]
	public enum ActivityPriorities
	{
		Low = ReportPriorities.Low,
		Normal = ReportPriorities.Medium,
		High = ReportPriorities.High
	}

	internal static class ReportRow
	{
		internal static object Get(DataRow row, string column)
		{
			return (row != null && row.Table.Columns.Contains(column)) ? row[column] : null;
		}
	}

	/// <summary>
	/// A date range choice of a report or subreport: a named range, a start and end date, a
	/// wildcard (month, day, year) or a custom span. It is saved as the range and three values.
	/// </summary>
	public partial class DateRangeInfo
	{
		public DateRange DateRange = DateRange.All;
		public DateTime StartDate = DateTime.MinValue;
		public DateTime EndDate = DateTime.MaxValue;
		public int Month;
		public int Day;
		public int Year;
		public CustomDateDirection CustomDateDirection;
		public int CustomDateAmount;
		public DateUnits CustomDateUnit;

		public DateRangeInfo()
		{
		}

		/// <summary>Reads the daterange and datevalue1..3 columns, as GetReportValues writes them.</summary>
		public DateRangeInfo(DataRow row)
		{
			object range = ReportRow.Get(row, "daterange");
			if (range == null || range == DBNull.Value)
				return;
			DateRange = (DateRange)MesaUtilsBase.ParseInteger(range, (int)DateRange.All);
			object v1 = ReportRow.Get(row, "datevalue1");
			object v2 = ReportRow.Get(row, "datevalue2");
			object v3 = ReportRow.Get(row, "datevalue3");
			if (DateRange == DateRange.DateRange)
			{
				StartDate = MesaUtilsBase.ParseDate(v1).ToLocalTime();
				EndDate = MesaUtilsBase.ParseDate(v2).ToLocalTime();
			}
			else if (DateRange == DateRange.Wildcard)
			{
				Month = MesaUtilsBase.ParseInteger(v1, 0);
				Day = MesaUtilsBase.ParseInteger(v2, 0);
				Year = MesaUtilsBase.ParseInteger(v3, 0);
			}
			else if (DateRange == DateRange.Custom)
			{
				CustomDateDirection = (CustomDateDirection)MesaUtilsBase.ParseInteger(v1, 0);
				CustomDateAmount = MesaUtilsBase.ParseInteger(v2, 0);
				CustomDateUnit = (DateUnits)MesaUtilsBase.ParseInteger(v3, 0);
			}
		}

		/// <summary>The span of the range; a wildcard spans all time (it is tested per record).</summary>
		public void GetDateRange(out DateTime start, out DateTime end)
		{
			start = DateTime.MinValue;
			end = DateTime.MaxValue;
			if (DateRange == DateRange.DateRange)
			{
				start = StartDate;
				end = EndDate;
			}
			else if (DateRange == DateRange.Custom)
			{
				MesaUtilsBase.GetCustomDateRange(CustomDateDirection, CustomDateAmount, CustomDateUnit, DayOfWeek.Sunday, out start, out end);
			}
			else if (DateRange != DateRange.Wildcard && DateRange != DateRange.None)
			{
				MesaUtilsBase.GetDateRange(ref start, ref end, DateRange);
			}
		}

		/// <summary>The wildcard parts (0 where not set); all 0 when the range is not a wildcard.</summary>
		public void GetWildCardDateRange(out int day, out int month, out int year)
		{
			bool wild = DateRange == DateRange.Wildcard;
			day = wild ? Day : 0;
			month = wild ? Month : 0;
			year = wild ? Year : 0;
		}

		/// <summary>The three values saved with the range (see the DataRow constructor).</summary>
		public void GetReportValues(out object value1, out object value2, out object value3)
		{
			value1 = value2 = value3 = null;
			if (DateRange == DateRange.DateRange)
			{
				value1 = StartDate;
				value2 = EndDate;
			}
			else if (DateRange == DateRange.Wildcard)
			{
				value1 = Month;
				value2 = Day;
				value3 = Year;
			}
			else if (DateRange == DateRange.Custom)
			{
				value1 = (int)CustomDateDirection;
				value2 = CustomDateAmount;
				value3 = (int)CustomDateUnit;
			}
		}
	}

	/// <summary>The activity filters of an activity report.</summary>
	public class ActivityCriteria
	{
		public ReportActivityTypes Type = ReportActivityTypes.Both;
		public DateRangeInfo DateRangeInfo = new DateRangeInfo();
		public ReportActivitiesScheduledFor ScheduledFor = ReportActivitiesScheduledFor.All;
		public List<Guid> UserList = new List<Guid>();
		public bool ShowCompleted;
		public bool ShowInactive;
		public int Priorities = (int)(ReportPriorities.Low | ReportPriorities.Medium | ReportPriorities.High);

		public ActivityCriteria()
		{
		}

		public ActivityCriteria(DataRow row)
		{
			DateRangeInfo = new DateRangeInfo(row);
			object types = ReportRow.Get(row, "activitytypes");
			if (types != null && types != DBNull.Value)
				Type = (ReportActivityTypes)MesaUtilsBase.ParseInteger(types, (int)ReportActivityTypes.Both);
			ScheduledFor = (ReportActivitiesScheduledFor)MesaUtilsBase.ParseInteger(ReportRow.Get(row, "activityscheduledfor"), 0);
			foreach (string id in MesaUtilsBase.ParseString(ReportRow.Get(row, "activityusers")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Guid guid = MesaUtilsBase.ParseGuid(id.Trim());
				if (guid != Guid.Empty) UserList.Add(guid);
			}
			ShowCompleted = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "activitycompleted"), false);
			ShowInactive = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "activityinactive"), false);
			object priorities = ReportRow.Get(row, "activitypriorities");
			if (priorities != null && priorities != DBNull.Value && MesaUtilsBase.ParseInteger(priorities, -1) >= 0)
				Priorities = MesaUtilsBase.ParseInteger(priorities, Priorities);
		}

		public ActivityCriteria Clone()
		{
			ActivityCriteria copy = (ActivityCriteria)MemberwiseClone();
			copy.UserList = new List<Guid>(UserList);
			return copy;
		}
	}

	/// <summary>
	/// One report of the gallery: its identity, place (section), rights and the record source
	/// the user chose for it. Built from a row of the reporting report list.
	/// </summary>
	public class ReportInfo
	{
		/// <summary>Indexes into the gallery's image list.</summary>
		public enum IMAGE_INDEX
		{
			eNormal = 0,
			eSelected = 1,
			eDeleteNarrow = 2
		}

		public int ReportID = -1;
		public int ObjectType = -1;
		public string Name = string.Empty;
		public string Section = string.Empty;
		public string Description = string.Empty;
		public int PreviewID = -1;
		public bool Canned;
		public bool Public;
		public bool Protected;
		public Guid CreatedBy = Guid.Empty;
		public DateTime CreationDate = DateTime.MinValue;
		public ReportSource Source = ReportSource.All;
		public int QueryID = -1;
		/// <summary>True when the user has saved criteria of their own for this report.</summary>
		public bool UsersCriteria;
		public ActivityCriteria ActivityCriteria = new ActivityCriteria();

		public ReportInfo()
		{
		}

		public ReportInfo(DataRow row)
		{
			ReportID = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "reportid"), -1);
			ObjectType = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "objecttype"), -1);
			Name = MesaUtilsBase.ParseString(ReportRow.Get(row, "name"));
			Section = MesaUtilsBase.ParseString(ReportRow.Get(row, "section"));
			Description = MesaUtilsBase.ParseString(ReportRow.Get(row, "description"));
			PreviewID = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "previewid"), -1);
			Canned = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "canned"), false);
			Public = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "public"), false);
			Protected = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "protected"), false);
			CreatedBy = MesaUtilsBase.ParseGuid(ReportRow.Get(row, "createdby"));
			object created = ReportRow.Get(row, "creationdate");
			if (created != null && created != DBNull.Value)
				CreationDate = MesaUtilsBase.ParseDate(created);
			Source = (ReportSource)MesaUtilsBase.ParseInteger(ReportRow.Get(row, "source"), (int)ReportSource.All);
			QueryID = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "queryid"), -1);
			UsersCriteria = MesaUtilsBase.ParseBoolean(ReportRow.Get(row, "userscriteria"), false);
			ActivityCriteria = new ActivityCriteria(row);
		}

		/// <summary>Copies every value into target (a new object when target is null).</summary>
		public void Copy(ref ReportInfo target)
		{
			if (target == null) target = new ReportInfo();
			target.ReportID = ReportID;
			target.ObjectType = ObjectType;
			target.Name = Name;
			target.Section = Section;
			target.Description = Description;
			target.PreviewID = PreviewID;
			target.Canned = Canned;
			target.Public = Public;
			target.Protected = Protected;
			target.CreatedBy = CreatedBy;
			target.CreationDate = CreationDate;
			target.Source = Source;
			target.QueryID = QueryID;
			target.UsersCriteria = UsersCriteria;
			target.ActivityCriteria = ActivityCriteria.Clone();
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A subreport of a report, with its own record source, date range and activity type. Sorted
	/// by name for the criteria tabs.
	/// </summary>
	public class SubReportInfo : IComparable
	{
		public int ReportID = -1;
		public int ObjectType = -1;
		public string Name = string.Empty;
		public ReportSource Source = ReportSource.Criteria;
		public int QueryID = -1;
		public ActiveObjects ActiveStatus = ActiveObjects.Both;
		public ReportActivityTypes ActivityType = ReportActivityTypes.Both;
		public DateRangeInfo DateRangeInfo = new DateRangeInfo();

		public SubReportInfo()
		{
		}

		public SubReportInfo(DataRow row)
		{
			ReportID = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "reportid"), -1);
			ObjectType = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "objecttype"), -1);
			Name = MesaUtilsBase.ParseString(ReportRow.Get(row, "name"));
			Source = (ReportSource)MesaUtilsBase.ParseInteger(ReportRow.Get(row, "source"), (int)ReportSource.Criteria);
			QueryID = MesaUtilsBase.ParseInteger(ReportRow.Get(row, "queryid"), -1);
			object status = ReportRow.Get(row, "status");
			if (status != null && status != DBNull.Value)
				ActiveStatus = (ActiveObjects)MesaUtilsBase.ParseInteger(status, (int)ActiveObjects.Both);
			object types = ReportRow.Get(row, "activitytypes");
			if (types != null && types != DBNull.Value)
				ActivityType = (ReportActivityTypes)MesaUtilsBase.ParseInteger(types, (int)ReportActivityTypes.Both);
			DateRangeInfo = new DateRangeInfo(row);
		}

		public int CompareTo(object obj)
		{
			SubReportInfo other = obj as SubReportInfo;
			return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
