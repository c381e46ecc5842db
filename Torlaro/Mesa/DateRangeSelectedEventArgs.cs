/*
 * Carries the result of a date selection from the ribbon date tool to its subscribers. The
 * constructor that is used decides the DateRange kind: a plain preset, DATERANGE with explicit
 * start and end, WILDCARD with year, month and day parts, or CUSTOM with direction, amount and
 * unit. The three specific constructors chain to the preset one, so the key and kind are set
 * before their own fields. The wildcard and date getters check the kind and return 0 or
 * DateTime.MinValue for any other kind. The custom fields are returned as stored whatever the
 * kind, and handlers can reassign them.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;

namespace Mesa
{
    public class DateRangeSelectedEventArgs : EventArgs
    {
        #region Var

        private string toolKey = string.Empty;
        /// <summary>
        /// Stays NONE only if the preset constructor is given NONE; every other constructor
        /// replaces it with its own kind.
        /// </summary>
        private DateRange dateRange = DateRange.NONE;
        /// <summary>
        /// MinValue marks "no date", which is also what StartDate and EndDate report when the kind
        /// is not DATERANGE.
        /// </summary>
        private DateTime startDate = DateTime.MinValue;
        private DateTime endDate = DateTime.MinValue;
        /// <summary>
        /// Zero means the part was not given; the getters also report 0 when the kind is not
        /// WILDCARD.
        /// </summary>
        private int wildCardYear = 0;
        private int wildCardMonth = 0;
        private int wildCardDay = 0;
        /// <summary>
        /// Filled only by the CUSTOM constructor or the setters; otherwise it keeps these NONE and
        /// zero defaults.
        /// </summary>
        private CustomDateDirection _customDateDirection = CustomDateDirection.NONE;
        private int _customDateAmount = 0;
        private DateUnits _customDateUnit = DateUnits.NONE;
        #endregion Var

        #region Constructors
        /// <summary>
        /// Every other constructor chains here, so their bodies run after toolKey and dateRange are
        /// assigned.
        /// </summary>
        public DateRangeSelectedEventArgs(string key, DateRange dateRange)
        {
            toolKey = key;
            this.dateRange = dateRange;
        }
        /// <summary>
        /// The dates are stored as passed. When they come from the ribbon dialog, start is at
        /// midnight and end is at the last second of the final day.
        /// </summary>
        public DateRangeSelectedEventArgs(string key, DateTime startDate, DateTime endDate)
            : this(key, DateRange.DATERANGE)
        {
            this.startDate = startDate;
            this.endDate = endDate;
        }
        /// <summary>
        /// Each part is stored as given, including zeros; the control only raises this kind after
        /// at least one part was positive.
        /// </summary>
        public DateRangeSelectedEventArgs(string key, int wildCardYear, int wildCardMonth, int wildCardDay)
            : this(key, DateRange.WILDCARD)
        {
            this.wildCardYear = wildCardYear;
            this.wildCardMonth = wildCardMonth;
            this.wildCardDay = wildCardDay;
        }
        public DateRangeSelectedEventArgs(string key, CustomDateDirection direction, int amount, DateUnits unit)
            : this(key, DateRange.CUSTOM)
        {
            this._customDateDirection = direction;
            this._customDateAmount = amount;
            this._customDateUnit = unit;
        }
        #endregion Constructors

        #region DateSelectorCtrlRibbonDateRangeSelectedArgs Members

        #region ToolKey
        public string ToolKey
        {
            get
            {
                return toolKey;
            }
        }
        #endregion ToolKey

        #region DateRange
        public DateRange DateRange
        {
            get
            {
                return dateRange;
            }
        }
        #endregion DateRange

        #region WildCardYear
        public int WildCardYear
        {
            get
            {
                // Only a WILDCARD args object exposes its parts; for example, args built for
                // DATERANGE report WildCardYear as 0.
                if (dateRange == DateRange.WILDCARD)
                {
                    return wildCardYear;
                }
                return 0;
            }
        }
        #endregion WildCardYear

        #region WildCardMonth
        public int WildCardMonth
        {
            get
            {
                if (dateRange == DateRange.WILDCARD)
                {
                    return wildCardMonth;
                }
                return 0;
            }
        }
        #endregion WildCardMonth

        #region WildCardDay
        public int WildCardDay
        {
            get
            {
                if (dateRange == DateRange.WILDCARD)
                {
                    return wildCardDay;
                }
                return 0;
            }
        }
        #endregion WildCardDay


        #region CustomDateDirection
        /// <summary>
        /// Unlike the wildcard and date getters, this one has no kind guard, so it reads NONE
        /// unless the CUSTOM constructor or the setter assigned it.
        /// </summary>
        public CustomDateDirection CustomDateDirection
        {
            get
            {
                return _customDateDirection;
            }
            set
            {
                _customDateDirection = value;
            }
        }
        #endregion CustomDateDirection

        #region CustomDateAmount
        public int CustomDateAmount
        {
            get
            {
                return _customDateAmount;
            }
            set
            {
                _customDateAmount = value;
            }

        }
        #endregion CustomDateAmount

        #region CustomDateUnit
        public DateUnits CustomDateUnit
        {
            get
            {
                return _customDateUnit;
            }
            set
            {
                _customDateUnit = value;
            }

        }
        #endregion CustomDateUnit

        #region IsCustomDate
        /// <summary>
        /// Lets a handler test for CUSTOM before reading the three custom properties.
        /// </summary>
        public bool IsCustomDate
        {
            get
            {
                return (dateRange == DateRange.CUSTOM);
            }

        }
        #endregion IsCustomDate

        #region DateTimes
        #region StartDate
        public DateTime StartDate
        {
            get
            {
                // Gives MinValue for every kind except DATERANGE, even if a date field holds
                // something else.
                if (dateRange == DateRange.DATERANGE)
                {
                    return startDate;
                }
                return DateTime.MinValue;
            }
        }
        #endregion StartDate

        #region EndDate
        public DateTime EndDate
        {
            get
            {
                if (dateRange == DateRange.DATERANGE)
                {
                    return endDate;
                }
                return DateTime.MinValue;
            }
        }
        #endregion EndDate

        #endregion DateTimes
        #endregion DateSelectorCtrlRibbonDateRangeSelectedArgs Members
    }
}
