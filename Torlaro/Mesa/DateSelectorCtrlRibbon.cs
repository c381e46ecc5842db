/*
 * Implements a ribbon popup gallery tool that lets the user pick a named preset range, an explicit
 * start and end, a wildcard date or a custom relative range. It shows the choice as its caption
 * and tooltip and raises DateRangeSelected. Initialize fills the gallery from DateRangesToList, or
 * from a default list, tags each item with its DateRange and applies a current range. A click
 * reads the tag and either opens a dialog or calls SetDateRange, then FireDateRangeSelected builds
 * the event args. Every SetDateRange overload ends in SetDateRange(DateRange), which records
 * dateRangeCurrent and refreshes the caption through UpdateDate. Preset bounds are not stored;
 * MesaUtilsBase computes them from dateRangeCurrent and firstDayOfWeek whenever they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;

namespace Mesa
{
    [DefaultEvent("DateRangeSelected")]
    public class DateSelectorCtrlRibbon : PopupGalleryTool
    {
        #region Events
        [Description("Raised when a date range is selected.")]
        public event DateRangeSelectedEventHandler DateRangeSelected;
        #endregion Events

        #region Var
        /// <summary>
        /// False until Initialize finishes, and cleared again while it rebuilds; setters only
        /// rebuild the gallery or re-raise the event once it is true.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Owner window for the three dialogs; when null they open without an owner.
        /// </summary>
        public Form ParentForm = null;
        private bool allowWildCard = true;
        /// <summary>
        /// Assigned, together with endDate, only by SetDateRange(DateTime, DateTime), and read only
        /// when the current kind is DATERANGE.
        /// </summary>
        private DateTime? startDate = DateTime.MinValue;
        private DateTime endDate = DateTime.MinValue;
        private List<DateRange> dateRangesToList = null;
        private DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;
        /// <summary>
        /// Decides which stored fields mean anything: the dates for DATERANGE, the wildcard parts
        /// for WILDCARD, and the custom fields for CUSTOM.
        /// </summary>
        private DateRange dateRangeCurrent;
        private int wildCardYear = 0;
        private int wildCardMonth = 0;
        private int wildCardDay = 0;
        private CustomDateDirection _customDateDirection = CustomDateDirection.NONE;
        private int _customDateAmount = 0;
        private DateUnits _customDateUnit = DateUnits.NONE;
        /// <summary>
        /// When false the caption shows the range name rather than its dates; UpdateDate overrides
        /// this for some kinds.
        /// </summary>
        private bool showDateRange = true;
        #endregion Var

        #region Constructors
        public DateSelectorCtrlRibbon(string key)
            : base(key)
        {
            SetupControl();
        }
        public DateSelectorCtrlRibbon(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            SetupControl();
        }
        #endregion Constructors

        #region SetupControl()
        private void SetupControl()
        {
            // Called from both constructors, so a tool created by key and a tool restored by
            // deserialization both handle item clicks.
            this.GalleryToolItemClick += new GalleryToolItemEventHandler(DateSelectorCtrlRibbon_GalleryToolItemClick);
        }
        #endregion SetupControl()

        #region DateSelectorCtrlRibbon_GalleryToolItemClick()
        void DateSelectorCtrlRibbon_GalleryToolItemClick(object sender, GalleryToolItemEventArgs e)
        {
            // AddItem stored the DateRange in Tag, so the cast recovers which entry was clicked.
            DateRange dateRange = (DateRange)e.Item.Tag;
            if (dateRange == DateRange.WILDCARD)
            {
                // The dialog kinds change the range only when the dialog returns OK; on cancel
                // dateRangeCurrent keeps its previous value.
                SelectWildCardDate();
            }
            else if (dateRange == DateRange.CUSTOM)
            {
                SelectCustomDate();
            }
            else if (dateRange == DateRange.DATERANGE)
            {
                SelectDateRange();
            }
            else
            {

                // Preset entries apply at once, with no dialog.
                SetDateRange(dateRange);
            }


            // Raised after every click, even when a dialog was cancelled and the range did not
            // change.
            FireDateRangeSelected();
        }
        #endregion DateSelectorCtrlRibbon_GalleryToolItemClick()

        #region DateRangesToList
        public List<DateRange> DateRangesToList
        {
            set
            {
                // After Initialize, assigning a new list rebuilds the items at once and keeps the
                // current range if it is still listed; before that the list waits for Initialize.
                dateRangesToList = value;
                if (initialized)
                {
                    Initialize();
                }
            }
            get
            {
                return dateRangesToList;
            }

        }
        #endregion DateRangesToList

        #region FirstDayOfWeek
        public DayOfWeek FirstDayOfWeek
        {
            set
            {
                firstDayOfWeek = value;
                if (initialized)
                {
                    // Only the week presets depend on the first day of the week, so only they
                    // re-raise the event so that subscribers can recompute their bounds.
                    if (dateRangeCurrent == DateRange.THISWEEK ||
                        dateRangeCurrent == DateRange.LASTWEEK ||
                        dateRangeCurrent == DateRange.NEXTWEEK)
                    {
                        FireDateRangeSelected();
                    }
                }
            }
            get
            {
                return firstDayOfWeek;
            }

        }
        #endregion FirstDayOfWeek

        #region DateRangeCurrent
        public DateRange DateRangeCurrent
        {
            get
            {
                return dateRangeCurrent;
            }
        }


        #endregion DateRangeCurrent

        #region AllowWildCard
        public bool AllowWildCard
        {
            get
            {
                return allowWildCard;
            }
            set
            {
                // Rebuilds only on an actual change after Initialize; AddDefaultDateRanges reads
                // this flag when it builds the default list.
                bool curAllow = allowWildCard;
                allowWildCard = value;
                if (allowWildCard != curAllow)
                {
                    if (initialized)
                    {
                        Initialize();
                    }

                }
            }
        }
        #endregion AllowWildCard

        #region WildCardYear
        public int WildCardYear
        {
            get
            {
                // Reads 0 unless the current kind is WILDCARD, matching the getters on the event
                // args.
                if (dateRangeCurrent == DateRange.WILDCARD)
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
                if (dateRangeCurrent == DateRange.WILDCARD)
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
                if (dateRangeCurrent == DateRange.WILDCARD)
                {
                    return wildCardDay;
                }
                return 0;
            }
        }

        #endregion WildCardDay

        #region DateTimes
        #region StartDate
        public DateTime StartDate
        {

            get
            {
                // Recomputed from dateRangeCurrent on every read, not cached.
                return GetStartDate();
            }
        }
        #endregion StartDate

        #region EndDate
        /// <summary>
        /// Declared nullable, but GetEndDate returns a plain DateTime, so the value is never null.
        /// </summary>
        public DateTime? EndDate
        {
            get
            {
                return GetEndDate();
            }
        }
        #endregion EndDate

        #region GetEndDate()
        /// <summary>
        /// Returns the stored end for DATERANGE and MinValue for WILDCARD;
        /// MesaUtilsBase.GetDateRange resolves every other kind.
        /// </summary>
        private DateTime GetEndDate()
        {
            DateTime? end = DateTime.MinValue;

            if (dateRangeCurrent == DateRange.DATERANGE)
            {
                end = endDate;
            }
            else if (dateRangeCurrent != DateRange.WILDCARD)
            {
                // The start bound that GetDateRange produces here is discarded; only end is kept.
                DateTime? start = DateTime.MinValue;
                MesaUtilsBase.GetDateRange(dateRangeCurrent, firstDayOfWeek, out start, out end);
            }

            return end.Value;

        }
        #endregion GetEndDate()

        #region GetStartDate()
        /// <summary>
        /// Mirrors GetEndDate: the stored start for DATERANGE, MinValue for WILDCARD, and a value
        /// from MesaUtilsBase for any other kind.
        /// </summary>
        private DateTime GetStartDate()
        {
            DateTime? start = DateTime.MinValue;

            if (dateRangeCurrent == DateRange.DATERANGE)
            {
                start = startDate;
            }
            else if (dateRangeCurrent != DateRange.WILDCARD)
            {
                DateTime? end = DateTime.MinValue;
                MesaUtilsBase.GetDateRange(dateRangeCurrent, firstDayOfWeek, out start, out end);
            }

            return start.Value;

        }
        #endregion GetStartDate()
        #endregion DateTimes

        #region CustomDateDirection
        /// <summary>
        /// These setters change the field only. They neither switch dateRangeCurrent to CUSTOM nor
        /// refresh the caption; SetDateRange(direction, amount, unit) does both.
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

        #region ShowDateRange
        public bool ShowDateRange
        {
            get
            {
                return showDateRange;
            }
            // Takes effect at the next UpdateDate; setting it does not redraw the caption.
            set
            {
                showDateRange = value;
            }
        }
        #endregion ShowDateRange


        #region Initialize()
        /// <summary>
        /// Rebuilds the gallery and keeps the current range if the list still offers it.
        /// </summary>
        public void Initialize()
        {
            Initialize(dateRangeCurrent);
        }
        public void Initialize(DateRange dateRangeToSet)
        {
            // Existing items and groups are removed before the list is re-added, so repeated calls
            // do not add duplicates.
            this.Items.Clear();
            this.Groups.Clear();

            initialized = false;
            // A null or empty list is replaced with the defaults, which guarantees that the
            // index-0 fallback below has an element.
            if (dateRangesToList == null || dateRangesToList.Count == 0)
            {
                AddDefaultDateRanges();
            }

            AddDateRanges();
            // If the requested range is not offered, the first listed range is used. For example,
            // Initialize(DateRange.NONE) with the default list selects TODAY.
            if (!dateRangesToList.Contains(dateRangeToSet))
            {
                dateRangeToSet = dateRangesToList[0];
            }
            // Only the caption and tooltip are updated here; no DateRangeSelected event is raised.
            SetDateRange(dateRangeToSet);


            initialized = true;
        }
        #endregion Initialize()

        #region AddDateRanges()
        private void AddDateRanges()
        {
            for (int i = 0; i < dateRangesToList.Count; i++)
            {
                AddItem(dateRangesToList[i]);
            }
        }
        #endregion AddDateRanges()

        #region AddDefaultDateRanges()
        /// <summary>
        /// Builds the default menu in display order: recent-day presets, then this, last and next
        /// periods, then the explicit range, the wildcard only when allowWildCard is set, and
        /// custom last.
        /// </summary>
        private void AddDefaultDateRanges()
        {
            dateRangesToList = new List<DateRange>();
            dateRangesToList.Add(DateRange.TODAY);
            dateRangesToList.Add(DateRange.LASTDAY);

            dateRangesToList.Add(DateRange.LAST2DAYS);
            dateRangesToList.Add(DateRange.LAST3DAYS);
            dateRangesToList.Add(DateRange.LAST7DAYS);
            dateRangesToList.Add(DateRange.LAST30DAYS);

            dateRangesToList.Add(DateRange.NEXTDAY);

            dateRangesToList.Add(DateRange.THISDAY);
            dateRangesToList.Add(DateRange.THISWEEK);
            dateRangesToList.Add(DateRange.THISMONTH);
            dateRangesToList.Add(DateRange.THISQUARTER);
            dateRangesToList.Add(DateRange.THISYEAR);

            dateRangesToList.Add(DateRange.LASTWEEK);
            dateRangesToList.Add(DateRange.LASTMONTH);
            dateRangesToList.Add(DateRange.LASTQUARTER);
            dateRangesToList.Add(DateRange.LASTYEAR);

            dateRangesToList.Add(DateRange.NEXTWEEK);
            dateRangesToList.Add(DateRange.NEXTMONTH);
            dateRangesToList.Add(DateRange.NEXTQUARTER);
            dateRangesToList.Add(DateRange.NEXTYEAR);
            dateRangesToList.Add(DateRange.DATERANGE);
            if (allowWildCard)
            {
                dateRangesToList.Add(DateRange.WILDCARD);
            }
            dateRangesToList.Add(DateRange.CUSTOM);

        }
        #endregion AddDefaultDateRanges()

        #region AddItem()
        private void AddItem(DateRange dateRange)
        {
            int dateRangeInt = (int)dateRange;
            // The key joins the tool key and the range's integer value. For example, a tool keyed
            // "DateTool" and a range whose value is 5 give "DateTool_5", which keeps item keys
            // distinct within the tool.
            string key = string.Format("{0}_{1}", Key, dateRangeInt);
            string text = MesaUtilsBase.GetDateRangeText(dateRange);

            GalleryToolItem item = new GalleryToolItem(key, text);
            // The click handler reads this Tag to decide what to do.
            item.Tag = dateRange;
            this.Items.Add(item);
        }
        #endregion AddItem()

        #region SetDateRange
        /// <summary>
        /// Every other overload funnels into this one once its inputs pass their checks.
        /// </summary>
        public void SetDateRange(DateRange dateRange)
        {
            dateRangeCurrent = dateRange;
            UpdateDate(dateRangeCurrent);
        }
        public void SetDateRange(DateTime startDate, DateTime endDate)
        {
            // Ignored if either date is MinValue, which leaves the current range unchanged.
            if (startDate != DateTime.MinValue &&
                endDate != DateTime.MinValue)
            {
                this.startDate = startDate;
                this.endDate = endDate;
                SetDateRange(DateRange.DATERANGE);
            }
        }

        public void SetDateRange(int wildCardYear, int wildCardMonth, int wildCardDay)
        {
            // Accepted when at least one part is positive. For example, (0, 3, 0) stores month 3
            // only, while (0, 0, 0) is ignored.
            if (wildCardYear > 0 || wildCardMonth > 0 || wildCardDay > 0)
            {
                this.wildCardDay = wildCardDay;
                this.wildCardMonth = wildCardMonth;
                this.wildCardYear = wildCardYear;

                SetDateRange(DateRange.WILDCARD);
            }
        }
        public void SetDateRange(CustomDateDirection direction, int amount, DateUnits unit)
        {
            // Both direction and unit must be set; the amount is stored as given, including 0.
            if (direction != CustomDateDirection.NONE &&
                unit != DateUnits.NONE)
            {
                this._customDateDirection = direction;
                this._customDateAmount = amount;
                this._customDateUnit = unit;

                SetDateRange(DateRange.CUSTOM);

            }
        }

        #endregion SetDateRange

        #region UpdateDate()
        /// <summary>
        /// Builds dateRangeText, the range's name, and dateText, its concrete dates.
        /// primaryShowDateRange chooses which of the two becomes the caption, and the tooltip shows
        /// both.
        /// </summary>
        public void UpdateDate(DateRange dateRange)
        {
            string dateRangeText = string.Empty;
            string dateText = string.Empty;
            bool primaryShowDateRange = showDateRange;

            if (dateRange == DateRange.WILDCARD)
            {
                // A wildcard has no span to name, so its caption always shows the wildcard text.
                primaryShowDateRange = true;
                dateRangeText = MesaUtilsBase.GetDateRangeText(dateRange);

                dateText = MesaUtilsBase.GetWildcardText(wildCardMonth, wildCardDay, wildCardYear);




            }
            else if (dateRange == DateRange.NONE)
            {
                // With no range chosen, the caption prompts the user and there is no name text.
                primaryShowDateRange = true;
                dateText = "Select the Date Range";
            }
            else
            {
                DateTime? start = DateTime.MinValue;
                DateTime? end = DateTime.MinValue;
                bool includeTimeText = false;


                if (dateRange == DateRange.CUSTOM)
                {
                    dateRangeText = MesaUtilsBase.GetCustomDateRangeText(_customDateDirection, _customDateAmount, _customDateUnit);
                    MesaUtilsBase.GetCustomDateRange(_customDateDirection, _customDateAmount, _customDateUnit, firstDayOfWeek, out start, out end);
                    // For custom ranges, only the hour unit shows times; every other unit shows
                    // dates.
                    includeTimeText = _customDateUnit == DateUnits.HOUR;


                }
                else
                {
                    dateRangeText = MesaUtilsBase.GetDateRangeText(dateRange);
                    if (dateRange == DateRange.DATERANGE)
                    {
                        start = startDate;
                        end = endDate;
                        // An explicit range always shows its dates, whatever showDateRange says.
                        primaryShowDateRange = true;
                    }
                    else
                    {
                        MesaUtilsBase.GetDateRange(dateRange, firstDayOfWeek, out start, out end);
                        includeTimeText = (dateRange == DateRange.THISHOUR ||
                                           dateRange == DateRange.NEXTHOUR ||
                                           dateRange == DateRange.LASTHOUR);
                    }

                }

                if (includeTimeText)
                {
                    // If both ends fall on the same day, only the times are shown, such as "2:00
                    // PM to 2:59 PM"; otherwise both full date-times are shown.
                    if (start.Value.Date == end.Value.Date)
                    {
                        dateText = string.Format("{0} to {1}", start.Value.ToShortTimeString(), end.Value.ToShortTimeString());
                    }
                    else
                    {

                        dateText = string.Format("{0} to {1}", start.ToString(), end.ToString());
                    }
                }
                else
                {

                    // A single-day range gets the long date form; a span of days gets two short
                    // dates joined by "to".
                    if (start.Value.Date == end.Value.Date)
                    {
                        dateText = start.Value.ToLongDateString();
                    }
                    else
                    {
                        dateText = string.Format("{0} to {1}", start.Value.ToShortDateString(), end.Value.ToShortDateString());
                    }
                }
            }


            string toolTipFormat = string.Format("{0}: {1}", dateRangeText, dateText);
            // For NONE the tooltip is replaced, so the empty name never appears in front of a
            // colon.
            if (dateRange == DateRange.NONE)
            {
                toolTipFormat = "Click here to select a date range";

            }

            if (primaryShowDateRange)
            {
                this.SharedProps.Caption = dateText;

            }
            else
            {

                this.SharedProps.Caption = dateRangeText;
            }
            // Adds line breaks in the formatted-tooltip syntax so the text sits padded inside the
            // tooltip.
            this.SharedProps.ToolTipTextFormatted = string.Format("<br />{0}<br /><br />", toolTipFormat);

        }
        #endregion UpdateDate()

        #region SelectDateRange()
        private void SelectDateRange()
        {
            using (GetDateRangeForm dlg = new GetDateRangeForm())
            {
                DateTime? start = DateTime.MinValue;
                DateTime? end = DateTime.MinValue;
                // Seeds the dialog from the current range's bounds; WILDCARD and NONE give
                // MinValue, so the dialog keeps its own defaults.
                GetDateRange(out start, out end);
                if (start != DateTime.MinValue && end != DateTime.MinValue)
                {
                    dlg.StartDate = start.Value.Date;
                    dlg.EndDate = end.Value.Date;

                }

                DialogResult result = DialogResult.Cancel;

                if (ParentForm != null)
                {
                    result = dlg.ShowDialog(ParentForm);
                }
                else
                {

                    result = dlg.ShowDialog();
                }

                if (result == DialogResult.OK)
                {
                    start = dlg.StartDate;
                    end = dlg.EndDate;

                    // Start is cut to midnight and the end day D becomes D at 23:59:59 (D plus one
                    // day minus one second), so the range covers the whole last day.
                    SetDateRange(start.Value.Date, end.Value.Date.AddDays(1).AddSeconds(-1));



                }

            }
        }
        #endregion SelectDateRange()

        #region SelectWildCardDate()
        private void SelectWildCardDate()
        {
            using (GetWildCardDateForm dlg = new GetWildCardDateForm())
            {

                // Pre-fills the dialog only when a wildcard is already active; otherwise the
                // dialog keeps its own defaults.
                if (dateRangeCurrent == DateRange.WILDCARD)
                {
                    dlg.Month = wildCardMonth;
                    dlg.Day = wildCardDay;
                    dlg.Year = wildCardYear;

                }
                DialogResult result = DialogResult.Cancel;
                if (ParentForm != null)
                {
                    result = dlg.ShowDialog(ParentForm);
                }
                else
                {

                    result = dlg.ShowDialog();
                }

                if (result == DialogResult.OK)
                {

                    // An all-zero answer is ignored by SetDateRange, so the previous range stays
                    // in place.
                    SetDateRange(dlg.Year, dlg.Month, dlg.Day);

                }

            }

        }
        #endregion SelectWildCardDate()

        #region SelectCustomDate()
        private void SelectCustomDate()
        {
            using (GetCustomDateForm dlg = new GetCustomDateForm())
            {

                // Pre-fills the dialog only when a custom range is already active.
                if (dateRangeCurrent == DateRange.CUSTOM)
                {
                    dlg.Direction = _customDateDirection;
                    dlg.Amount = _customDateAmount;
                    dlg.Units = _customDateUnit;

                }
                DialogResult result = DialogResult.Cancel;
                if (ParentForm != null)
                {
                    result = dlg.ShowDialog(ParentForm);
                }
                else
                {

                    result = dlg.ShowDialog();
                }

                if (result == DialogResult.OK)
                {

                    // If the dialog returns NONE for direction or unit, SetDateRange rejects it
                    // and the previous range stays.
                    SetDateRange(dlg.Direction, dlg.Amount, dlg.Units);

                }

            }

        }
        #endregion SelectCustomDate()

        #region FireDateRangeSelected()
        private void FireDateRangeSelected()
        {
            // Args are built only when there is at least one subscriber.
            if (DateRangeSelected != null)
            {
                DateRangeSelectedEventArgs args = null;
                // Each kind maps to the matching args constructor, so handlers read values through
                // the args' kind-checked properties.
                if (dateRangeCurrent == DateRange.WILDCARD)
                {
                    args = new DateRangeSelectedEventArgs(Key, WildCardYear, WildCardMonth, WildCardDay);
                }
                else if (dateRangeCurrent == DateRange.CUSTOM)
                {
                    args = new DateRangeSelectedEventArgs(Key, CustomDateDirection, CustomDateAmount, CustomDateUnit);

                }
                else if (dateRangeCurrent == DateRange.DATERANGE)
                {

                    args = new DateRangeSelectedEventArgs(Key, StartDate, EndDate.Value);
                }
                else
                {
                    args = new DateRangeSelectedEventArgs(Key, dateRangeCurrent);
                }

                DateRangeSelected(this, args);
            }
        }
        #endregion FireDateRangeSelected()

        #region GetDateRange();
        /// <summary>
        /// Returns false with both ends at MinValue for WILDCARD and NONE. Otherwise it returns
        /// true with the stored dates for DATERANGE, GetCustomDateRange bounds for CUSTOM, or
        /// GetDateRange bounds for a preset.
        /// </summary>
        public bool GetDateRange(out DateTime? start, out DateTime? end)
        {
            bool hasDates = false;
            if (dateRangeCurrent != DateRange.WILDCARD &&
                dateRangeCurrent != DateRange.NONE)
            {

                hasDates = true;
                if (dateRangeCurrent == DateRange.DATERANGE)
                {
                    start = startDate;
                    end = endDate;
                }
                else if (dateRangeCurrent == DateRange.CUSTOM)
                {
                    MesaUtilsBase.GetCustomDateRange(_customDateDirection, _customDateAmount, _customDateUnit, firstDayOfWeek, out start, out end);


                }
                else
                {
                    start = DateTime.MinValue;
                    end = DateTime.MinValue;

                    MesaUtilsBase.GetDateRange(dateRangeCurrent, firstDayOfWeek, out start, out end);
                }
            }
            else
            {

                start = DateTime.MinValue;
                end = DateTime.MinValue;

            }

            return hasDates;

        }

        #endregion GetDateRange()

        #region GetDateRangeText()
        /// <summary>
        /// A custom range's name is composed from its direction, amount and unit; every other kind
        /// is looked up by its DateRange value.
        /// </summary>
        public string GetDateRangeText()
        {
            string text = string.Empty;
            if (dateRangeCurrent == DateRange.CUSTOM)
            {
                text = MesaUtilsBase.GetCustomDateRangeText(_customDateDirection, _customDateAmount, _customDateUnit);
            }
            else
            {
                text = MesaUtilsBase.GetDateRangeText(dateRangeCurrent);
            }
            return text;
        }
        #endregion GetDateRangeText()

    }
}
