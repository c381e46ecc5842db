/*
 * Copies a date range choice between DateRangeInfo and a DateSelectorCtrl2 in both directions,
 * value by value.
 */
using Mesa;
using MesaUtilities;

namespace GartaTec
{
	/// <summary>DateRangeInfo to and from the date range selector control.</summary>
	public partial class DateRangeInfo
	{
		public void FromDateSelector(DateSelectorCtrl2 selector)
		{
			DateRange = selector.CurrentDateRange;
			// Dates the selector leaves unset are skipped, so the existing values remain (MinValue
			// and MaxValue on a new object).
			if (selector.StartDate.HasValue) StartDate = selector.StartDate.Value;
			if (selector.EndDate.HasValue) EndDate = selector.EndDate.Value;
			Month = selector.Month;
			Day = selector.Day;
			Year = selector.Year;
			CustomDateDirection = selector.CustomDateDirection;
			CustomDateAmount = selector.CustomDateAmount;
			CustomDateUnit = selector.CustomDateUnit;
		}

		public void ToDateSelector(ref DateSelectorCtrl2 selector)
		{
			selector.StartDate = StartDate;
			selector.EndDate = EndDate;
			selector.Month = Month;
			selector.Day = Day;
			selector.Year = Year;
			// The wildcard flag is derived from the stored range rather than kept as a value of
			// its own.
			selector.IsDateWildcard = DateRange == DateRange.Wildcard;
			selector.CustomDateDirection = CustomDateDirection;
			selector.CustomDateAmount = CustomDateAmount;
			selector.CustomDateUnit = CustomDateUnit;
			selector.InitialDateRange = DateRange;
		}
	}
}
