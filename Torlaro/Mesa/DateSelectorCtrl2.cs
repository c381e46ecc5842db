using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MesaUtilities;
using MesaApi;
using Domain;

namespace Mesa
{
    [System.ComponentModel.DefaultEvent("DateChanged")]
    public partial class DateSelectorCtrl2 : UserControl
    {
        /// <summary>
        /// Popup that replaces the combo's own drop-down; the constructor puts the option set
        /// inside it and ultraTextEditorDateRange_BeforeDropDown shows it just below the control.
        /// </summary>
        private ToolStripDropDown _popup;
        /// <summary>
        /// True only while the InitialDateRange setter runs; SelectDateRange, SelectWildCardDate
        /// and SelectCustomDate then return true without showing a dialog.
        /// </summary>
        private bool setWithProperty;
        /// <summary>
        /// Set for the duration of the Load handler so that disablePopups reports true and applying
        /// the initial selection cannot open a dialog.
        /// </summary>
        private bool bLoading;
        /// <summary>
        /// Records that SizeDropDown has run, so the popup list is measured only on its first
        /// opening.
        /// </summary>
        private bool openedOnce;
        /// <summary>
        /// Ranges to offer in the option set; when it is null or empty at load time it is replaced
        /// by the default list, which it keeps afterwards.
        /// </summary>
        private List<MesaUtilities.DateRange> dateRangesToList;
        /// <summary>
        /// Month, day and year of a wildcard selection, filled by the wildcard dialog, the registry
        /// restore or the public properties, and shown through MesaUtilsBase.GetWildcardText.
        /// </summary>
        private int month;
        private int day;
        private int year;
        /// <summary>
        /// Amount that goes with _customDateDirection and _customDateUnit for a custom range; it
        /// starts at 0.
        /// </summary>
        private int _customDateAmount;
        /// <summary>
        /// Set to true when the wildcard dialog is accepted and to false when a custom, date range
        /// or preset option is applied; it is only exposed through IsDateWildcard.
        /// </summary>
        private bool isDateWildcard;
        /// <summary>
        /// Value last given to InitialDateRange; the setter also copies it into currentDateRange.
        /// </summary>
        private DateRange initialDateRange;
        /// <summary>
        /// The range the control currently stands for; SelectedDateRange switches it after an
        /// option is applied, and the display, filter and registry methods read it.
        /// </summary>
        private DateRange currentDateRange;
        /// <summary>
        /// Set by code that checks an option itself so that SetDateRangeToReport skips the dialogs;
        /// the ValueChanged handler clears it after each change.
        /// </summary>
        private bool bDisablePopups;
        /// <summary>
        /// Passed to the MesaUtilsBase range calculations as the start of the week; it defaults to
        /// Sunday, the zero value of DayOfWeek.
        /// </summary>
        private DayOfWeek firstDayOfWeek;

        /// <summary>
        /// Raised through FireDateChanged when a new option is applied or when a dialog changes the
        /// values of the current one.
        /// </summary>
        public event DateChangeEventHandler DateChanged;

        #region Properties
        /// <summary>
        /// Read-only view of the text UpdateDate put into the combo, which is either the range
        /// description or its dates.
        /// </summary>
        public override string Text
        {
            get
            {
                return ultraTextEditorDateRange.Text;
            }
        }

        /// <summary>
        /// Gets or sets the dateRangeList of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public List<MesaUtilities.DateRange> DateRangesToList
        {
            get
            {
                return dateRangesToList;
            }
            set
            {
                dateRangesToList = value;
                // Assigning a list rebuilds the option items at once; a null or empty list brings
                // back the defaults.
                LoadDateRangeList();
            }
        }

        /// <summary>
        /// Gets if the control is loading or not
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool Loading
        {
            get
            {
                return bLoading;
            }
        }

        /// <summary>
        /// Gets or sets the startDate of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public DateTime? StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                // Values before 1 January 1900 are raised to that date; a null value also fails
                // this lifted comparison and so is stored as 1 January 1900 as well.
                if (value >= new DateTime(1900, 1, 1, 0, 0, 0))
                {
                    this.startDate = value;
                }
                else
                {
                    this.startDate = new DateTime(1900, 1, 1, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Gets or sets the endDate of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public DateTime? EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                // Same floor as StartDate: null, or anything earlier than 1900-01-01, is stored as
                // 1900-01-01.
                if (value >= new DateTime(1900, 1, 1, 0, 0, 0))
                {
                    this.endDate = value;
                }
                else
                {
                    this.endDate = new DateTime(1900, 1, 1, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Gets or sets the month of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int Month
        {
            get
            {
                return month;
            }
            set
            {
                // Stored as given, with no range check; UpdateDate, FillDateRangeFilter and
                // StoreInServerRegistry use it only for wildcard selections.
                month = value;
            }
        }

        /// <summary>
        /// Gets or sets the day of the control if number
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int Day
        {
            get
            {
                return day;
            }
            set
            {
                day = value;
            }
        }

        /// <summary>
        /// Gets or sets the year of the control if number
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int Year
        {
            get
            {
                return year;
            }
            set
            {
                year = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom date direction of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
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

        /// <summary>
        /// Gets or sets the custom date amount of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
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

        /// <summary>
        /// Gets or sets the custom unit of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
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

        /// <summary>
        /// Gets or sets isdateWildCard if date string is wild
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool IsDateWildcard
        {
            get
            {
                return isDateWildcard;
            }
            set
            {
                isDateWildcard = value;
            }
        }

        /// <summary>
        /// Gets if current date is Custom Date or not
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool IsCustomDate
        {
            get
            {
                // True only when the current range is customDate, whether it came from the dialog,
                // the registry or a property.
                return (currentDateRange == DateRange.customDate);
            }
        }

        /// <summary>
        /// Gets or sets whether to show wildcard in the list
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Specifies whether to show wildcard in the list")]
        public bool AllowWildcard
        {
            get
            {
                return allowWildcard;
            }
            set
            {
                // Read only when the default list is built, so a change has no effect until
                // DateRangesToList is set to null or empty and the list reloads.
                allowWildcard = value;
            }
        }

        /// <summary>
        /// Gets or sets whether future date ranges (such as next year/month/etc) are available.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Specifies whether future date ranges (such as next year/month/etc) are available")]
        public bool AllowFutureDateRanges
        {
            get
            {
                return _allowFutureDateRanges;
            }
            set
            {
                // Checked for each item as it is added, so it filters default and caller lists
                // alike; SelectCustomDate also uses it to lock the custom direction.
                _allowFutureDateRanges = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial date range of the control
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public DateRange InitialDateRange
        {
            get
            {
                return initialDateRange;
            }
            set
            {
                initialDateRange = value;
                currentDateRange = initialDateRange;
                // setWithProperty and bDisablePopups stop the dialogs from opening if checking the
                // item below raises ValueChanged.
                setWithProperty = true;
                this.bDisablePopups = true;
                if (ultraOptionSetDateRanges != null)
                {
                    foreach (Infragistics.Win.ValueListItem vli in ultraOptionSetDateRanges.Items)
                    {
                        // Only items with an int value match; before the list is loaded the items
                        // hold strings, so nothing is checked here and the Load handler later
                        // selects currentDateRange instead.
                        if (vli.DataValue is Int32 && currentDateRange == (DateRange)vli.DataValue)
                        {
                            ultraOptionSetDateRanges.CheckedItem = vli;
                            break;
                        }
                    }
                }
                // Reset so that the next MouseUp is handled normally, even if a ValueChanged run
                // set it to false.
                this.mouseUpEvent = true;
                setWithProperty = false;
            }
        }

        /// <summary>
        /// Gets or sets the current date range of the control
        /// </summary>
        [System.ComponentModel.DefaultValue(DateRange.none)]
        [System.ComponentModel.Description("The current date range")]
        public DateRange CurrentDateRange
        {
            get
            {
                return currentDateRange;
            }
            set
            {
                // Only stores the value; the checked option and the combo text stay as they are
                // until SelectOption or UpdateDate is called.
                currentDateRange = value;
            }
        }

        /// <summary>
        /// Copies the current selection into a search date range filter
        /// </summary>
        public void FillDateRangeFilter(ref FindObject.DateRangeFilter dateRangeFilter)
        {
            // The range kind is always copied; which other filter fields are filled depends on it.
            dateRangeFilter.DateRange = currentDateRange;
            if (dateRangeFilter.DateRange == DateRange.wildCard)
            {
                dateRangeFilter.Month = Month;
                dateRangeFilter.Day = Day;
                dateRangeFilter.Year = Year;
                return;
            }
            if (dateRangeFilter.DateRange == DateRange.customDate)
            {
                dateRangeFilter.CustomDateDirection = _customDateDirection;
                dateRangeFilter.CustomDateAmount = _customDateAmount;
                dateRangeFilter.CustomDateUnit = _customDateUnit;
                return;
            }
            // For every other range the stored startDate and endDate are converted to UTC; they
            // come from the last preset calculation or date range dialog, and start out as
            // 1900-01-01 and DateTime.MaxValue.
            dateRangeFilter.StartDate = startDate.Value.ToUniversalTime();
            dateRangeFilter.EndDate = endDate.Value.ToUniversalTime();
        }

        /// <summary>
        /// Restores the selection from the server registry
        /// </summary>
        public bool RetrieveFromServerRegistry(MesaApiUi mesaApiUi, string key, string subkey)
        {
            string value = string.Empty;
            // A missing value leaves the control on anyDate and returns false.
            if (!mesaApiUi.RegistryGetKeyValue(key, subkey, ref value))
            {
                SelectOption(DateRange.anyDate);
                return false;
            }

            // The stored text is comma-separated with the range id first, as written by
            // StoreInServerRegistry; a preset saved as its id followed by ",," splits into three
            // parts and passes the check below.
            string[] parts = value.Split(new char[] { ',' });
            if (parts.Length < 3)
            {
                SelectOption(DateRange.anyDate);
                return false;
            }

            // A first part that does not parse gives none, which SelectOption turns into the first
            // item with allDates as the current range.
            DateRange dateRange = MesaUtilsBase.ParseEnumerator<DateRange>(parts[0], DateRange.none);
            try
            {
                // Keeps SetDateRangeToReport from opening dialogs while the restored option is
                // checked; the finally block clears it on every exit, including the early returns.
                bDisablePopups = true;
                if (dateRange == DateRange.wildCard)
                {
                    // A wildcard needs a month, a day and a year, so fewer than four parts falls
                    // back to anyDate.
                    if (parts.Length < 4)
                    {
                        SelectOption(DateRange.anyDate);
                        return false;
                    }
                    // Parts that do not parse default to month 1, day 1 and year 1900.
                    Month = MesaUtilsBase.ParseInteger(parts[1], 1);
                    Day = MesaUtilsBase.ParseInteger(parts[2], 1);
                    Year = MesaUtilsBase.ParseInteger(parts[3], 1900);
                    SelectOption(DateRange.wildCard);
                }
                else if (dateRange == DateRange.customDate)
                {
                    if (parts.Length >= 3)
                    {
                        // -1 marks a direction or unit that failed to parse; the check below then
                        // falls back to anyDate.
                        _customDateDirection = MesaUtilsBase.ParseEnumerator<CustomDateDirection>(parts[1], (CustomDateDirection)(-1));
                        _customDateAmount = MesaUtilsBase.ParseInteger(parts[2], 0);
                        _customDateUnit = MesaUtilsBase.ParseEnumerator<DateUnits>(parts[3], (DateUnits)(-1));
                    }
                    if (_customDateDirection == (CustomDateDirection)(-1) || _customDateUnit == (DateUnits)(-1))
                    {
                        SelectOption(DateRange.anyDate);
                        return false;
                    }
                    SelectOption(DateRange.customDate);
                }
                else
                {
                    if (dateRange == DateRange.dateRange)
                    {
                        // Only the explicit date range carries dates in the stored text; other
                        // presets get their dates recomputed when their option is applied.
                        startDate = MesaUtilsBase.ParseDate(parts[1]);
                        endDate = MesaUtilsBase.ParseDate(parts[2]);
                    }
                    SelectOption(dateRange);
                }
            }
            finally
            {
                bDisablePopups = false;
            }

            // True means a stored value was found and applied, even when its range id parsed as
            // none.
            return true;
        }

        /// <summary>
        /// Stores the selection in the server registry
        /// </summary>
        public void StoreInServerRegistry(MesaApiUi mesaApiUi, string key, string subkey)
        {
            string value = string.Empty;
            if (currentDateRange == DateRange.wildCard)
            {
                // Layout: wildcard id, month, day, year.
                value = string.Format("{0},{1},{2},{3}", (int)DateRange.wildCard, Month, Day, Year);
            }
            else if (currentDateRange == DateRange.customDate)
            {
                // Layout: custom id, direction, amount and unit, each written as an integer.
                value = string.Format("{0},{1},{2},{3}", (int)DateRange.customDate, (int)CustomDateDirection, CustomDateAmount, (int)CustomDateUnit);
            }
            else if (DateRange.dateRange == currentDateRange)
            {
                // The dates are written with the current culture's default DateTime format, and
                // RetrieveFromServerRegistry reads them back with MesaUtilsBase.ParseDate.
                value = string.Format("{0},{1},{2}", (int)currentDateRange, startDate, endDate);
            }
            else
            {
                // The two trailing commas keep the value at three parts, so
                // RetrieveFromServerRegistry accepts it.
                value = string.Format("{0},,", (int)currentDateRange);
            }
            mesaApiUi.RegistrySetKeyValue(key, subkey, value);
        }

        /// <summary>
        /// Dialogs are suppressed while the control is loading, and while bDisablePopups is set by
        /// code that checks an option itself.
        /// </summary>
        private bool disablePopups
        {
            get
            {
                if (bLoading)
                {
                    return true;
                }
                return bDisablePopups;
            }
        }

        /// <summary>
        /// Gets or sets the first day of the week used to calculate ranges
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public DayOfWeek FirstDayOfWeek
        {
            get
            {
                return firstDayOfWeek;
            }
            set
            {
                firstDayOfWeek = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to show the dates instead of the range description
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Specifies whether to show the date range instead of the description")]
        public bool ShowDateRange
        {
            get
            {
                return showDateRange;
            }
            set
            {
                showDateRange = value;
            }
        }

        /// <summary>
        /// Set to false after a selection is applied so that the MouseUp of the same click does not
        /// run SelectedDateRange a second time; MouseUp sets it back to true.
        /// </summary>
        private bool mouseUpEvent = true;
        private string dateRangeTypeName = String.Empty;
        /// <summary>
        /// The default span runs from 1900-01-01 to DateTime.MaxValue until a preset or the date
        /// range dialog sets it.
        /// </summary>
        private DateTime? startDate = new DateTime(1900, 1, 1, 0, 0, 0);
        private DateTime? endDate = DateTime.MaxValue;
        /// <summary>
        /// -1 lies outside the named values and marks an unset direction or unit;
        /// RetrieveFromServerRegistry treats it as a parse failure.
        /// </summary>
        private CustomDateDirection _customDateDirection = (CustomDateDirection)(-1);
        private DateUnits _customDateUnit = (DateUnits)(-1);
        /// <summary>
        /// Decides whether AddDefaultDateRanges includes the wildcard option.
        /// </summary>
        private bool allowWildcard = true;
        private bool _allowFutureDateRanges = true;
        //show the dates instead of the date range's description
        private bool showDateRange = true;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor to create a control without startdate, enddate
        /// </summary>
        public DateSelectorCtrl2()
        {
            // InitializeComponent must run first so that the option set exists before it is
            // wrapped for the popup.
            InitializeComponent();
            _popup = new ToolStripDropDown();
            _popup.Margin = Padding.Empty;
            _popup.Padding = Padding.Empty;
            // Hosting the option set in a ToolStripControlHost lets the ToolStripDropDown show it
            // as a floating list outside the control's own bounds.
            ToolStripControlHost tsch = new ToolStripControlHost(this.ultraOptionSetDateRanges);
            // Zero margins and padding make the popup match the size that SizeDropDown gives the
            // option set.
            tsch.Margin = Padding.Empty;
            tsch.Padding = Padding.Empty;
            _popup.Items.Add(tsch);
        }
        #endregion

        /// <summary>
        /// Inits LISTBOX with date ranges
        /// Selects initial date Range
        /// </summary>
        private void DateSelectorCtrl_Load(object sender, EventArgs e)
        {
            // While bLoading is true, disablePopups is true, so checking the initial option below
            // applies it without opening any dialog.
            bLoading = true;
            try
            {
                // In the designer the item list is left as designed.
                if (!DesignMode)
                {
                    LoadDateRangeList();
                    // Checks the item for the range chosen before loading, for example through
                    // InitialDateRange or CurrentDateRange.
                    SelectOption(currentDateRange);
                }
            }
            finally
            {
                bLoading = false;
            }
        }

        /// <summary>
        /// Add single DateRange to List
        /// </summary>
        private void AddDateRangeToList(DateRange dateRange)
        {
            // Future ranges are dropped when AllowFutureDateRanges is false, and SelectOption then
            // finds no item for them.
            if (!_allowFutureDateRanges && DateRangeIsFuture(dateRange))
            {
                return;
            }

            // The value is stored as an int because SelectOption, InitialDateRange and
            // SelectedDateRange only match items whose DataValue is an int.
            int val = (int)dateRange;
            string text = MesaUtilsBase.GetDateRangeText(dateRange);
            Infragistics.Win.ValueListItem vli = new Infragistics.Win.ValueListItem();
            vli.DataValue = val;
            vli.DisplayText = text;
            ultraOptionSetDateRanges.Items.Add(vli);
        }

        private bool DateRangeIsFuture(DateRange dateRange)
        {
            // Only these eight values are treated as future.
            switch (dateRange)
            {
                case DateRange.tomorrow:
                case DateRange.todayAndFuture:
                case DateRange.nextWeek:
                case DateRange.nextMonth:
                case DateRange.nextQuarter:
                case DateRange.nextYear:
                case DateRange.thisAndNextWeek:
                case DateRange.lastMonthToNextWeek:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks Date Range
        /// </summary>
        /// <param name="option"></param>
        public void SelectOption(MesaUtilities.DateRange option)
        {
            // none checks whichever item comes first and records allDates as the current range;
            // with the default list that first item is anyDate.
            if (option == DateRange.none)
            {
                ultraOptionSetDateRanges.CheckedIndex = 0;
                currentDateRange = DateRange.allDates;
                return;
            }

            // Checking the matching item is what applies the range, because a change of checked
            // item runs SelectedDateRange through ValueChanged; when no item matches, as for a
            // filtered future range, nothing changes.
            foreach (Infragistics.Win.ValueListItem vli in ultraOptionSetDateRanges.Items)
            {
                if (vli.DataValue is int && option == (DateRange)vli.DataValue)
                {
                    ultraOptionSetDateRanges.CheckedItem = vli;
                    break;
                }
            }
        }

        /// <summary>
        /// Load defaults onto date range list
        /// </summary>
        private void LoadDateRangeList()
        {
            // Removes the designer's string-valued items and any earlier list before rebuilding.
            ultraOptionSetDateRanges.Items.Clear();

            //set defaults if no custom date range list
            if (dateRangesToList == null || dateRangesToList.Count == 0)
            {
                // The defaults are stored in dateRangesToList, so later reloads reuse them rather
                // than rebuilding them.
                AddDefaultDateRanges();
            }

            AddDateRanges();
        }

        private void AddDefaultDateRanges()
        {
            //default date range list
            dateRangesToList = new List<MesaUtilities.DateRange>();
            // The popup lists these in this order; AddDateRangeToList later drops the future ones
            // when they are not allowed.
            dateRangesToList.Add(DateRange.anyDate);
            dateRangesToList.Add(DateRange.allDates);
            dateRangesToList.Add(DateRange.lastToThisWeek);
            dateRangesToList.Add(DateRange.thisAndNextWeek);
            dateRangesToList.Add(DateRange.lastToNextWeek);
            dateRangesToList.Add(DateRange.lastMonthToNextWeek);
            dateRangesToList.Add(DateRange.todayAndFuture);
            dateRangesToList.Add(DateRange.lastWeek);
            dateRangesToList.Add(DateRange.lastMonth);
            dateRangesToList.Add(DateRange.lastQuarter);
            dateRangesToList.Add(DateRange.lastYear);
            dateRangesToList.Add(DateRange.past);
            dateRangesToList.Add(DateRange.thisWeek);
            dateRangesToList.Add(DateRange.thisMonth);
            dateRangesToList.Add(DateRange.thisQuarter);
            dateRangesToList.Add(DateRange.thisYear);
            dateRangesToList.Add(DateRange.nextWeek);
            dateRangesToList.Add(DateRange.nextMonth);
            dateRangesToList.Add(DateRange.nextQuarter);
            dateRangesToList.Add(DateRange.nextYear);
            dateRangesToList.Add(DateRange.dateRange);
            if (this.allowWildcard)
            {
                dateRangesToList.Add(DateRange.wildCard);
            }
            dateRangesToList.Add(DateRange.customDate);
        }

        private void AddDateRanges()
        {
            // Each entry passes through AddDateRangeToList, which may skip future ranges.
            for (int d = 0; d < dateRangesToList.Count; d++)
            {
                AddDateRangeToList(dateRangesToList[d]);
            }
        }

        /// <summary>
        /// Sets the date range property of DateSelector Control
        /// </summary>
        /// <param name="e"></param>
        private bool SetDateRangeToReport(Infragistics.Win.ValueListItem valueListItem)
        {
            // In the designer nothing is applied, and false is returned so that no selection
            // change follows.
            if (DesignMode)
            {
                return false;
            }

            // Items whose value is not numeric parse to -1 and are rejected with an error message.
            int dateRangeId = MesaUtilsBase.ParseInteger(valueListItem.DataValue, -1);
            // Stays true unless a dialog is shown and cancelled; the result tells
            // SelectedDateRange whether to accept the new option.
            bool showPopups = true;

            if (dateRangeId < 0)
            {
                global::MesaApi.AddinExceptionHandler.ShowErrMsg(
                            "ERROR:  The date range type was not found to set the date range.  Nothing done.");
                return false;
            }

            // For a wildcard the dialog itself sets IsDateWildcard; with popups disabled, the
            // stored month, day and year are applied unchanged.
            if (dateRangeId == (int)DateRange.wildCard)
            {
                if (!this.disablePopups)
                {
                    showPopups = SelectWildCardDate();
                }
            }
            else if (dateRangeId == (int)DateRange.customDate)
            {
                // With popups disabled, the stored direction, amount and unit are applied as they
                // are.
                if (!this.disablePopups)
                {
                    showPopups = SelectCustomDate();
                }
                if (showPopups)
                {
                    this.IsDateWildcard = false;
                }
            }
            else if (dateRangeId == (int)DateRange.dateRange)
            {
                // With popups disabled, the stored startDate and endDate are kept.
                if (!this.disablePopups)
                {
                    showPopups = SelectDateRange();
                }
                if (showPopups)
                {
                    this.IsDateWildcard = false;
                }
            }

            else
            {
                // The preset ranges recompute startDate and endDate, which FillDateRangeFilter
                // then copies.
                switch (dateRangeId)
                {
                    case ((int)DateRange.today):
                    case ((int)DateRange.allDates):
                    case ((int)DateRange.thisWeek):
                    case ((int)DateRange.thisMonth):
                    case ((int)DateRange.thisQuarter):
                    case ((int)DateRange.thisYear):
                    case ((int)DateRange.yesterday):
                    case ((int)DateRange.lastWeek):
                    case ((int)DateRange.lastMonth):
                    case ((int)DateRange.lastQuarter):
                    case ((int)DateRange.past):
                    case ((int)DateRange.todayAndPast):
                    case ((int)DateRange.weekToDate):
                    case ((int)DateRange.monthToDate):
                    case ((int)DateRange.yearToDate):
                    case ((int)DateRange.anyDate):
                    case ((int)DateRange.tomorrow):
                    case ((int)DateRange.lastYear):
                    case ((int)DateRange.nextWeek):
                    case ((int)DateRange.nextMonth):
                    case ((int)DateRange.nextQuarter):
                    case ((int)DateRange.nextYear):
                    case ((int)DateRange.lastToThisWeek):
                    case ((int)DateRange.thisAndNextWeek):
                    case ((int)DateRange.lastToNextWeek):
                    case ((int)DateRange.lastMonthToNextWeek):
                    case ((int)DateRange.todayAndFuture):
                        // Writes straight into the startDate and endDate fields; ranges not listed
                        // in this switch leave them unchanged.
                        MesaUtilsBase.GetDateRange((DateRange)dateRangeId, firstDayOfWeek, out startDate, out endDate);
                        break;
                }

                if (showPopups)
                {
                    this.IsDateWildcard = false;
                }
            }

            // A cancelled dialog leaves the combo text as it was.
            if (showPopups)
            {
                UpdateDate(dateRangeId);
            }

            return showPopups;
        }

        /// <summary>
        /// clear date range display text 
        /// </summary>
        public void ClearDateText()
        {
            // Puts a single space in the combo text; the next UpdateDate call replaces it with the
            // range text.
            ultraTextEditorDateRange.Text = " ";
        }

        /// <summary>
        /// Updates the date text box with the current date range 
        /// </summary>
        public void UpdateDate()
        {
            // Redraws the text for the current range; preset and custom dates are recomputed by
            // MesaUtilsBase rather than taken from the fields.
            UpdateDate(currentDateRange);
        }

        /// <summary>
        /// Updates the date text box with the value
        /// </summary>
        public void UpdateDate(int dateRangeId)
        {
            DateRange dateRange = DateRange.none;

            try
            {
                // Converts the numeric id and hands it to the DateRange overload.
                dateRange = (DateRange)dateRangeId;
            }
            catch
            {
                dateRange = DateRange.none;
            }

            UpdateDate(dateRange);
        }

        /// <summary>
        /// Updates the date text box with the value
        /// </summary>
        public void UpdateDate(DateRange dateRange)
        {
            string rangeText = string.Empty;
            string dateText = string.Empty;
            // ShowDateRange chooses between showing dates and showing the description, but
            // wildcard and explicit date range always show their dates.
            bool showDates = showDateRange;

            if (dateRange == DateRange.wildCard)
            {
                showDates = true;

                rangeText = MesaUtilsBase.GetDateRangeText(dateRange);
                dateText = MesaUtilsBase.GetWildcardText(month, day, year);
            }
            else
            {
                // Placeholders only; every branch below assigns both start and end.
                DateTime? start = DateTime.MinValue;
                DateTime? end = DateTime.MinValue;
                bool isTime = false;

                if (dateRange == DateRange.customDate)
                {
                    rangeText = MesaUtilsBase.GetCustomDateRangeText(_customDateDirection, _customDateAmount, _customDateUnit);
                    MesaUtilsBase.GetCustomDateRange(_customDateDirection, _customDateAmount, _customDateUnit,
                        firstDayOfWeek, out start, out end);
                    // Custom ranges in time units, and the single-day presets today, yesterday and
                    // tomorrow, are shown with times.
                    isTime = (this._customDateUnit == DateUnits.Time);
                }
                else
                {
                    rangeText = MesaUtilsBase.GetDateRangeText(dateRange);
                    if (dateRange == DateRange.dateRange)
                    {
                        // Uses the stored values, which the date range dialog sets to midnight of
                        // the first day and one second before midnight at the end of the last day.
                        start = this.startDate;
                        end = this.endDate;

                        showDates = true;
                    }
                    else
                    {
                        MesaUtilsBase.GetDateRange(dateRange, firstDayOfWeek, out start, out end);
                        isTime = (dateRange == DateRange.yesterday || dateRange == DateRange.tomorrow
                            || dateRange == DateRange.today);
                    }
                }

                if (isTime)
                {
                    // Within one day only the two times are shown; when the days differ, full date
                    // and time strings are shown for both ends.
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
                    // A single day shows its long date; otherwise start and end are shown as short
                    // dates, such as the first and last day of a week.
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

            // The tooltip always carries both the description and the dates, whichever of the two
            // the box shows.
            string toolTipText = string.Format("{0}: {1}", rangeText, dateText);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo info = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo();
            info.ToolTipText = toolTipText;

            ultraToolTipManager1.SetUltraToolTip(this.ultraTextEditorDateRange, info);

            string dt = rangeText;
            if (showDates) dt = dateText;
            // The combo holds just one item, keyed by the range, whose text is what the box
            // displays; setting Value to that key selects it.
            ultraTextEditorDateRange.Items.Clear();
            ultraTextEditorDateRange.Items.Add(dateRange, dt);
            ultraTextEditorDateRange.Value = dateRange;
        }

        /// <summary>
        /// Sets the date range property of DateSelector Control
        /// </summary>
        private void ultraOptionSetDateRanges_ValueChanged(object sender, EventArgs e)
        {
            // Applies the newly checked item, then clears bDisablePopups so that a later choice by
            // the user may open dialogs again.
            SelectedDateRange();
            this.bDisablePopups = false;
        }

        /// <summary>
        /// Sets the selected date range, if changed
        /// </summary>
        private void SelectedDateRange()
        {
            // Items without an int value, such as the designer's placeholders, are ignored.
            Infragistics.Win.ValueListItem vli = this.ultraOptionSetDateRanges.CheckedItem;
            if (vli == null || !(vli.DataValue is int))
                return;

            // Applies the item first; this can open a dialog, change the dates and fire
            // DateChanged before the range itself is switched below.
            bool showPopups = SetDateRangeToReport(vli);
            // Hides the popup once an item has been handled, whether or not it was accepted.
            _popup.Visible = false;

            // Only a different range updates currentDateRange and fires DateChanged here; when the
            // current range is chosen again, the dialogs fire the event if their values changed.
            if (currentDateRange != (DateRange)vli.DataValue)
            {
                // Tells the MouseUp of the same click that this selection has already been
                // handled.
                mouseUpEvent = false;
                if (showPopups)
                {
                    currentDateRange = (DateRange)vli.DataValue;
                    FireDateChanged();
                }
                else
                {
                    // A cancelled dialog rolls the check back to the previous range with dialogs
                    // suppressed, so that re-checking it cannot reopen a dialog.
                    this.bDisablePopups = true;
                    SelectOption(this.currentDateRange);
                }
            }
        }

        private void FireDateChanged()
        {
            // Nothing happens when no handler is attached.
            if (DateChanged != null)
            {
                EventArgs e = new EventArgs();
                // Handlers run synchronously on the calling (UI) thread.
                DateChanged(this, e);
            }
        }

        /// <summary>
        /// Select and set any options if applicable 
        /// </summary>
        private bool SelectDateRange()
        {
            bool setInfo = true;

            // When called under InitialDateRange, the stored dates are kept and true is returned
            // without a dialog.
            if (!this.setWithProperty)
            {
                // Seeds the dialog with the dates of the range selected so far; for wildcard or
                // none both come back as DateTime.MinValue.
                GetDateRange(out startDate, out endDate);
                using (GetDateRangeForm drf = new GetDateRangeForm())
                {
                    drf.StartDate = startDate;
                    drf.EndDate = endDate;
                    if (DialogResult.OK == drf.ShowDialog(this))
                    {
                        DateTime? tempStart = startDate;
                        DateTime? tempEnd = endDate;

                        startDate = drf.StartDate.Value.Date;
                        // The end moves to the last second of its day; choosing 3 March to 5 March
                        // stores 3 March 00:00:00 to 5 March 23:59:59.
                        endDate = drf.EndDate.Value.Date.AddDays(1).AddSeconds(-1);
                        // The event fires only if the dates differ from those held before the
                        // dialog opened.
                        if (tempStart != startDate || tempEnd != endDate)
                        {
                            mouseUpEvent = false;
                            FireDateChanged();
                        }
                    }
                    else
                    {
                        // A cancel tells SetDateRangeToReport to keep the previous selection.
                        setInfo = false;
                    }
                }
            }

            return setInfo;
        }

        private bool SelectWildCardDate()
        {
            bool setInfo = true;

            if (!this.setWithProperty)
            {
                using (GetWildCardDateForm gwcd = new GetWildCardDateForm())
                {
                    // The dialog opens with the stored parts only when a wildcard is already the
                    // current range.
                    if (currentDateRange == DateRange.wildCard)
                    {
                        gwcd.Month = month;
                        gwcd.Day = day;
                        gwcd.Year = year;
                    }
                    if (DialogResult.OK == gwcd.ShowDialog(this))
                    {
                        // Compared before storing so that DateChanged fires only for a real
                        // change; IsDateWildcard is set even when nothing changed.
                        bool changed = month != gwcd.Month || day != gwcd.Day || year != gwcd.Year;

                        month = gwcd.Month;
                        day = gwcd.Day;
                        year = gwcd.Year;
                        this.IsDateWildcard = true;

                        if (changed)
                        {
                            mouseUpEvent = false;
                            FireDateChanged();
                        }
                    }
                    else
                    {
                        setInfo = false;
                    }
                }
            }

            return setInfo;
        }

        private bool SelectCustomDate()
        {
            bool setInfo = true;

            if (!this.setWithProperty)
            {
                using (GetCustomDateForm gcd = new GetCustomDateForm())
                {
                    // Reopening an existing custom range shows its values; otherwise, when future
                    // ranges are not allowed, the direction starts as Before.
                    if (currentDateRange == DateRange.customDate)
                    {
                        gcd.Direction = this._customDateDirection;
                        gcd.Amount = this._customDateAmount;
                        gcd.Units = this._customDateUnit;
                    }
                    else if (!_allowFutureDateRanges)
                    {
                        gcd.Direction = CustomDateDirection.Before;
                    }
                    // The dialog's direction is locked whenever future ranges are disallowed.
                    gcd.LockDirection = !_allowFutureDateRanges;

                    if (DialogResult.OK == gcd.ShowDialog(this))
                    {
                        bool changed = false;
                        if (gcd.Direction != _customDateDirection || gcd.Amount != _customDateAmount || gcd.Units != _customDateUnit)
                        {
                            changed = true;
                        }
                        // The values are stored whether or not they changed, and IsDateWildcard is
                        // cleared on every accepted dialog.
                        this._customDateDirection = gcd.Direction;
                        this._customDateAmount = gcd.Amount;
                        this._customDateUnit = gcd.Units;
                        this.IsDateWildcard = false;
                        if (changed)
                        {
                            mouseUpEvent = false;
                            FireDateChanged();
                        }
                    }
                    else
                    {
                        setInfo = false;
                    }
                }
            }

            return setInfo;
        }

        /// <summary>
        /// Sets the value of the date range if a mouse up event and date value has changed 
        /// </summary>
        private void ultraOptionSetDateRanges_MouseUp(object sender, MouseEventArgs e)
        {
            // Runs SelectedDateRange again unless that method has just applied a new range and
            // cleared the flag; this lets a click that did not change the range, such as one on
            // the current option, still apply it.
            if (mouseUpEvent)
            {
                SelectedDateRange();
            }
            // Reset after each release, so only the one click that followed a handled change is
            // skipped.
            mouseUpEvent = true;
        }

        /// <summary>
        /// Intentionally blank
        /// </summary>
        private void ultraOptionSetDateRanges_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gets an optional start-end date range based on the range
        /// </summary>
        public bool GetDateRange(out DateTime? start, out DateTime? end)
        {
            // False for wildcard and none, which have no start and end; both outputs are then
            // DateTime.MinValue.
            bool valid = false;

            if (currentDateRange != DateRange.wildCard
                && currentDateRange != DateRange.none)
            {
                valid = true;

                if (currentDateRange == DateRange.dateRange)
                {
                    // An explicit range returns the stored dates, while custom and preset ranges
                    // are recomputed by MesaUtilsBase on each call.
                    start = startDate;
                    end = endDate; 
                }
                else if (currentDateRange == DateRange.customDate)
                {
                    MesaUtilsBase.GetCustomDateRange(this._customDateDirection, this._customDateAmount, this._customDateUnit,
                        this.firstDayOfWeek, out start, out end);
                }
                else
                {
                    start = DateTime.MinValue;
                    end = DateTime.MinValue;
                    MesaUtilsBase.GetDateRange(this.currentDateRange, this.firstDayOfWeek, out start, out end);
                }
            }
            else
            {
                start = DateTime.MinValue;
                end = DateTime.MinValue;
            }

            return valid;
        }

        /// <summary>
        /// Gets a textual description of the current range
        /// </summary>
        public string GetDateRangeText()
        {
            string dateText = string.Empty;
            // Custom ranges are described from their direction, amount and unit; every other
            // range, wildcard included, uses its fixed description.
            if (currentDateRange == DateRange.customDate)
            {
                dateText = MesaUtilsBase.GetCustomDateRangeText(this._customDateDirection, this._customDateAmount, this._customDateUnit);
            }
            else
            {
                dateText = MesaUtilsBase.GetDateRangeText(currentDateRange);
            }

            return dateText;
        }

        private void SizeDropDown()
        {
            Font font = ultraOptionSetDateRanges.Font;
            string longestString = GetLongestString();
            // A temporary Graphics is created only to measure the text, and is disposed right
            // after.
            Graphics g = this.CreateGraphics();
            SizeF size = g.MeasureString(longestString, font);
            g.Dispose();

            int columns = 2;
            // Items are laid out in two columns, so the row count rounds up: 23 items give (23 +
            // 1) / 2 = 12 rows.
            int rows = (ultraOptionSetDateRanges.Items.Count + 1) / 2;
            // Each item is the text height plus 4 high, and the longest text plus 1 plus the
            // horizontal spacing wide.
            int itemHeight = (int)(size.Height + 4);
            int itemWidth = (int)(size.Width + 1 + ultraOptionSetDateRanges.ItemSpacingHorizontal);

            // If the text measures 13 high, itemHeight is 17 and 12 rows give 204 + 8 + 5 = 217,
            // where 5 is ItemOrigin.X; the X offset is added to the height as well as to the
            // width.
            int height = (itemHeight * rows) + (itemHeight / 2)
                + ultraOptionSetDateRanges.ItemOrigin.X;
            // If the longest text measures 100 wide, itemWidth is 100 + 1 + 10 = 111, and the
            // width is 222 + 37 + 5 = 264.
            int width = (itemWidth * columns) + (itemWidth / 3)
                + ultraOptionSetDateRanges.ItemOrigin.X;

            ultraOptionSetDateRanges.Size = new Size(width, height);
        }

        private string GetLongestString()
        {
            string longestString = string.Empty;
            // Picks by character count rather than by drawn width; among equally long texts the
            // first one wins.
            foreach (var item in ultraOptionSetDateRanges.Items)
            {
                string text = item.DisplayText;
                if (text.Length > longestString.Length)
                    longestString = text;
            }
            return longestString;
        }

        private void ultraTextEditorDateRange_BeforeDropDown(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true; // cancel the native dropdown

            // The native drop-down stays cancelled even when there is no popup to show.
            if (this._popup != null)
            {
                // update the selection of the custom list
                this.bDisablePopups = true;
                // bDisablePopups makes re-checking the current option apply it without opening a
                // dialog.
                this.SelectOption(this.currentDateRange);
                this.bDisablePopups = false;

                // only size once
                if (!this.openedOnce)
                {
                    // Measured only on the first opening, so items added later do not resize the
                    // list.
                    SizeDropDown();
                    this.openedOnce = true;
                }

                // calculate the location
                Point location = this.Parent.PointToScreen(this.Location);
                // The control's position is converted from its parent's coordinates to screen
                // coordinates and then to the owning form's client coordinates, because the popup
                // is shown relative to that form; the Y offset below then places it just under the
                // control.
                location = this.FindForm().PointToClient(location);
                // set the location below the control
                location.Y = location.Y + this.Height;

                // use the Show() overloads to specify location (obviating SetDropDownBounds())
                this._popup.Show(this.FindForm(), location);
            }
        }

    }
}
