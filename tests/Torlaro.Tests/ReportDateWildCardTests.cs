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
        public void MonthAndDayIgnoreTheYear()
        {
            Assert.True(DateWildCards.InDateRange(0, 5, 13, new DateTime(2020, 5, 1), new DateTime(2020, 5, 20)));
            Assert.False(DateWildCards.InDateRange(0, 5, 21, new DateTime(2020, 5, 1), new DateTime(2020, 5, 20)));
        }
    }
}
