using System;
using System.Linq;

namespace GartaTec
{
	public class DateWildCards
	{
		/// <summary>
		/// This method determines if the specified year, month, and day
		/// occur within the range of the start and end date.  For
		/// example, if we want to know if May 13 falls within the date
		/// range from 5/1 to 5/20, this method would be passed the parameters
		/// year=0, month=5, day=13, startDate=5/1, endDate=5/20.  A 0 is passed
		/// for the year because 13 falls within the range of 5/1 through 5/20
		/// independent of the year.  In our case this method would return true
		/// indicating that 5/13 falls within the range of 5/1 through 5/20.
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <param name="day"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public static bool InDateRange(int year, int month, int day, DateTime startDate, DateTime endDate)
		{
			// All parts left as zero match every range.
			if (month == 0 && day == 0 && year == 0) return true;
			
			if (year != 0 && month != 0 && day != 0)
				return DateInDateRange(year, month, day, startDate, endDate);
			if (year == 0 && month != 0 && day != 0)
				return MonthAndDayInDateRange(month, day, startDate, endDate);
			if (year != 0 && month != 0 && day == 0)
				return YearAndMonthInDateRange(year, month, startDate, endDate);
			if (year != 0 && month == 0 && day != 0)
				return YearAndDayInDateRange(year, day, startDate, endDate);
			if (year == 0 && month == 0 && day != 0)
				return DayInDateRange(day, startDate, endDate);
			if (year == 0 && month != 0 && day == 0)
				return MonthInDateRange(month, startDate, endDate);
			if (year != 0 && month == 0 && day == 0)
				return YearInDateRange(year, startDate, endDate);

			return false;
		}
		private static void IncrementMonth(ref int year, ref int month)
		{
			// December rolls over to January of the next year.
			if (++month > 12)
			{
				month = 1;
				year++;
			}
		}
		private static bool DayInDateRange(int day, DateTime startDate, DateTime endDate)
		{
			if (day > 31)
				return false;
			// Time of day is dropped so that any time on the end date still counts as inside the
			// range.
			DateTime calcSDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
			DateTime calcEDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
			int year = startDate.Year;
			int month = startDate.Month;
			// Skips months too short for the day. For example, day 31 with a start in April moves
			// on to May 31.
			while (day > DateTime.DaysInMonth(year, month))
				IncrementMonth(ref year, ref month);
			
			DateTime testDate = new DateTime(year, month, day);
			if (testDate >= calcSDate && testDate <= calcEDate) return true;
			// The first fitting date already lies after the end, so later fitting dates cannot
			// match either.
			if (testDate > calcEDate) return false;

			// The first candidate fell before the start, so the next month long enough for this
			// day is tried. For example, day 5 with a start of 4/10 tests 4/5 first, then 5/5.
			do
			{
				IncrementMonth(ref year, ref month);
			} while (day > DateTime.DaysInMonth(year, month));

			testDate = new DateTime(year, month, day);
			if (testDate >= calcSDate && testDate <= calcEDate) return true;

			return false;
		}
		private static bool MonthInDateRange(int month, DateTime startDate, DateTime endDate)
		{
			int year = startDate.Year;
			DateTime testDate = new DateTime(year, month, 1);
			// Comparison is by whole month, so any day of a matching month counts.
			DateTime calcSDate = new DateTime(startDate.Year, startDate.Month, 1);
			DateTime calcEDate = new DateTime(endDate.Year, endDate.Month, 1);
			
			if (testDate >= calcSDate && testDate <= calcEDate) return true;
			// Tries the same month in each later year until the end month is passed.
			do
			{
				year += 1;
				testDate = new DateTime(year, month, 1);
				if (testDate >= calcSDate && testDate <= calcEDate) return true;

			} while ( testDate < calcEDate );
			return false;
		}
		private static bool YearInDateRange(int year, DateTime startDate, DateTime endDate)
		{
			if (year >= startDate.Year && year <= endDate.Year) return true;
			return false;
		}
		private static bool MonthAndDayInDateRange(int month, int day, DateTime startDate, DateTime endDate)
		{
			// Feb 30 and Feb 31 never exist in any year, so these return false before the
			// leap-year search.
			if (month == 2 && day > 29)
				return false;
			int yTest = startDate.Year;
			// Feb 29 moves forward to the next leap year. For example, a start in 2021 tests
			// 2/29/2024 first.
			while (month == 2 && day > DateTime.DaysInMonth(yTest, month))
				yTest += 1;
			if (day > DateTime.DaysInMonth(yTest,month))
				return false;
			DateTime testDate;
			DateTime calcSDate;
			DateTime calcEDate;
			try
			{
				testDate = new DateTime(yTest, month, day);
				calcSDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
				calcEDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
			}
			catch
			{
				// Any day or date that cannot be built counts as not in range.
				return false;
			}
			if (testDate >= calcSDate && testDate <= calcEDate) return true;
			// Steps one year at a time until the test date reaches or passes the end date.
			while (testDate < calcEDate)
			{
				yTest += 1;
				while (month == 2 && day > DateTime.DaysInMonth(yTest, month)) yTest += 1;
				try
				{
					testDate = new DateTime(yTest, month, day);
				}
				catch
				{
					return false;
				}
				if (testDate >= calcSDate && testDate <= calcEDate) return true;

			}
			return false;
		}
		private static bool YearAndMonthInDateRange(int year, int month, DateTime startDate, DateTime endDate)
		{
			DateTime calcSDate = new DateTime(startDate.Year, startDate.Month, 1);
			DateTime calcEDate = new DateTime(endDate.Year, endDate.Month, 1);
			DateTime testDate = new DateTime(year, month, 1);
			if (testDate >= calcSDate && testDate <= calcEDate) 
				return true;
			return false;
		}
		private static bool YearAndDayInDateRange(int year, int day, DateTime startDate, DateTime endDate)
		{
			// The year is checked first, then the day in each month of that year as one combined date.
			if (!(YearInDateRange(year, startDate, endDate))) return false;
			for (int m = 1; m <= 12; m++)
				if (day <= DateTime.DaysInMonth(year, m) && DateInDateRange(year, m, day, startDate, endDate)) return true;
			return false;
		}
		private static bool DateInDateRange(int year, int month, int day, DateTime startDate, DateTime endDate)
		{
			DateTime calcSDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
			DateTime calcEDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
			DateTime testDate = new DateTime(year, month, day);
			if (testDate >= calcSDate && testDate <= calcEDate) return true;
			return false;
		}
	}

}
