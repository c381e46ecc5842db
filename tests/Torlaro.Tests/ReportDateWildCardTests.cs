using System;
using GartaTec;
using Xunit;

namespace Torlaro.Tests
{
    public class ReportDateWildCardTests
    {
        [Fact]
        public void DayAloneMatchesTheNextMonthLongEnoughInsideTheRange()
        {
            // Day 31 with a range starting in April: April has no 31st, so May 31 is tried.
            Assert.True(DateWildCards.InDateRange(0, 0, 31, new DateTime(2024, 4, 10), new DateTime(2024, 6, 1)));
            Assert.False(DateWildCards.InDateRange(0, 0, 31, new DateTime(2024, 4, 10), new DateTime(2024, 5, 30)));
        }

        [Fact]
        public void YearAndDayMatchOnlyADateOfThatYearInsideTheRange()
        {
            // The 5th of 2019 is not inside Dec 20, 2019 - Jan 10, 2020; the 5th of 2020 is.
            Assert.False(DateWildCards.InDateRange(2019, 0, 5, new DateTime(2019, 12, 20), new DateTime(2020, 1, 10)));
            Assert.True(DateWildCards.InDateRange(2020, 0, 5, new DateTime(2019, 12, 20), new DateTime(2020, 1, 10)));
            Assert.True(DateWildCards.InDateRange(2019, 0, 25, new DateTime(2019, 12, 20), new DateTime(2020, 1, 10)));
        }

        [Fact]
        public void MonthAndDayIgnoreTheYear()
        {
            Assert.True(DateWildCards.InDateRange(0, 5, 13, new DateTime(2020, 5, 1), new DateTime(2020, 5, 20)));
            Assert.False(DateWildCards.InDateRange(0, 5, 21, new DateTime(2020, 5, 1), new DateTime(2020, 5, 20)));
        }
    }
}
