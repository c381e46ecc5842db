using System;
using System.Globalization;

namespace Domain.GalreTec
{
    public static class DateHelper
    {
        /// <summary>
        /// This function returns Bool value by checking it's date format it's used to parse out different date formats e.g. (dd/MM/yyyy or MM/dd/yyyy) when creating a DateTime
        /// </summary>
        /// <returns></returns>
        public static bool IsCurrentCultureDayMonthYear()
        {
            // Uses the month-day pattern because its first character shows whether the culture
            // writes the day or the month first.
            var currentCultureDateFormat = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;

            // An empty pattern counts as month first.
            if (currentCultureDateFormat.Length > 0)
            {
                var firstLetter = currentCultureDateFormat[0];
                // A pattern starting with "d" or "D" is taken as day first; any other first
                // character gives false.
                if (firstLetter.ToString().ToLower() == "d")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
