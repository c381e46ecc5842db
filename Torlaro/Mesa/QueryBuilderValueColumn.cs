/*
 * Provides the grid column and cell for a condition's value, plus the value object they hold.
 * QueryBuilderValue is built either from a stored FindObject.Condition or from the editing
 * control's current state. From a condition, it decodes the three string slots according to
 * operator and field type into a date range, wildcard date parts, a relative range, a lookup, an
 * owner, an activity status or classes. In each case it keeps display text in Text. The cell hands
 * its QueryBuilderValue to the editing control when editing starts.
 */
using System;
using System.Windows.Forms;
using MesaApi;
using MesaUtilities;
using Models;

namespace Mesa {
    public class QueryBuilderValueColumn : DataGridViewColumn {
        private bool _bDateSelector = true;

        public QueryBuilderValueColumn()
            : base(new QueryBuilderValueCell()) {
        }

        public override DataGridViewCell CellTemplate {
            get => base.CellTemplate;
            set => base.CellTemplate = value != null &&
                                       value.GetType().IsAssignableFrom(typeof(QueryBuilderValueCell)) == false
                    ? throw new InvalidCastException("Must be a QueryBuilderValueCell")
                    : value;
        }

        public virtual bool DateSelector {
            get => _bDateSelector;
            set => _bDateSelector = value;
        }
    }

    public class QueryBuilderValueCell : QueryBuilderCell {
        public QueryBuilderValueCell() {
            // "d" is the standard short-date format string, applied to this cell's style.
            this.Style.Format = "d";
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle) {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ValueEditingControl ctrl = DataGridView.EditingControl as ValueEditingControl;
            DataGridViewColumn col = OwningColumn;
            // The value is loaded only when the owning column is a QueryBuilderValueColumn; the
            // cell's Value must then be a QueryBuilderValue or null for the cast.
            if (col is QueryBuilderValueColumn) {
                QueryBuilderValue val = (QueryBuilderValue)this.Value;
                ctrl.LoadFromValue(val);
            }
        }

        public override Type EditType => typeof(ValueEditingControl);

        public override Type ValueType => typeof(QueryBuilderValue);

        /// <summary>
        /// Each new row gets its own fresh instance rather than the shared Empty.
        /// </summary>
        public override object DefaultNewRowValue => new QueryBuilderValue();
    }

    /// <summary>
    /// Allows formatted retrieval of the value
    /// </summary>
    internal class QueryBuilderValue {
        private string _text;
        private bool _dateValue;

        /// <summary>
        /// Wildcard date parts; when decoded from a condition, a part that does not parse is given
        /// the default -1.
        /// </summary>
        private bool _wildcardDate;
        private int _month;
        private int _day;
        private int _year;

        private Nullable<DateTime> _startDate;
        private Nullable<DateTime> _endDate;

        private bool _hideValue = false;
        private CustomDateDirection _customDateDirection = CustomDateDirection.Empty;
        private int _customDateAmount = 0;
        private DateUnits _customDateUnit = DateUnits.Empty;

        private bool _customDate = false;

        private DateRange _dateRange = DateRange.None;
        private Guid _ownerID = Guid.Empty;
        /// <summary>
        /// -1 means no activity status has been chosen.
        /// </summary>
        private int _activeStatus = -1;
        private string _classes = string.Empty;
        private Guid _lookupID = Guid.Empty;
        /// <summary>
        /// Used when a named range is turned into dates; it stays Sunday unless the API passed to
        /// the condition constructor is valid.
        /// </summary>
        private DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;

        public QueryBuilderValue() {
            Init();
        }

        /// <summary>
        /// Decodes a stored condition. The operator is checked first for the three date forms, then
        /// the field for lookup and boolean, then the field's ItemType. Value, Value2 and Value3
        /// mean different things on each path.
        /// </summary>
        public QueryBuilderValue(MesaApiUi mesaApiUi, FindObject.Condition condition) {
            Init();
            if (MesaApi.ValidAPI(mesaApiUi)) {
                firstDayOfWeek = mesaApiUi.FirstDayOfWeek;
            }

            _dateValue = false;
            _activeStatus = -1;
            _ownerID = Guid.Empty;

            if (condition.Operator.Op == FindObject.Operator.OperandType.DateRangeWithin) {
                _dateValue = true;
                _customDate = false;
                _wildcardDate = false;
                // Value3 holds the range as an integer. For Custom, Value and Value2 are parsed as
                // the start and end dates; otherwise both dates are computed from the range and
                // firstDayOfWeek.
                _dateRange = (DateRange)MesaUtilsBase.ParseInteger(condition.Value3);
                if (DateRange.Custom == _dateRange) {
                    _startDate = MesaUtilsBase.ParseDate(condition.Value);
                    _endDate = MesaUtilsBase.ParseDate(condition.Value2);
                }
                else {
                    MesaUtilsBase.GetDateRange(_dateRange, firstDayOfWeek, out _startDate, out _endDate);
                }

                UpdateText();
            }
            else if (condition.Operator.Op == FindObject.Operator.OperandType.PartialDatesMatch) {
                _dateRange = DateRange.WildcardWithin;
                _dateValue = true;
                _customDate = false;
                _wildcardDate = true;
                // Value, Value2 and Value3 are month, day and year in that order.
                _month = MesaUtilsBase.ParseInteger(condition.Value, -1);
                _day = MesaUtilsBase.ParseInteger(condition.Value2, -1);
                _year = MesaUtilsBase.ParseInteger(condition.Value3, -1);
                UpdateText();
            }
            else if (condition.Operator.Op == FindObject.Operator.OperandType.CustomRangeWithin) {
                _dateRange = DateRange.CustomWithin;
                _dateValue = true;
                _customDate = true;
                _wildcardDate = false;
                _customDateDirection = MesaUtilsBase.ParseEnumerator<CustomDateDirection>(
                    condition.Value,
                    CustomDateDirection.Empty);
                // Value is the direction, Value2 the amount (default 0) and Value3 the unit; enum
                // slots fall back to Empty when they do not parse.
                _customDateAmount = MesaUtilsBase.ParseInteger(condition.Value2, 0);
                _customDateUnit = MesaUtilsBase.ParseEnumerator<DateUnits>(condition.Value3, DateUnits.Empty);
                UpdateText();
            }
            else if (condition.Field.IsLookup() == true) {
                // Value holds the lookup GUID. An empty GUID leaves Text empty; any other GUID
                // sets Text to the name the API returns for it.
                _lookupID = MesaUtilsBase.ParseGuid(condition.Value);
                if (_lookupID != Guid.Empty) {
                    NameGuidType tmpNameGuid = mesaApiUi.GetNameGuidType(_lookupID);
                    _text = tmpNameGuid.Name;
                }
            }
            else if (condition.Field.DataType is FindObject.DataTypeBoolean) {
                // Text is "True" or "False"; a value given the default from ParseBoolean counts as
                // false.
                bool bValue = MesaUtilsBase.ParseBoolean(condition.Value, false);
                _text = bValue == false
                        ? "False"
                        : "True";
            }
            else {
                switch (condition.Field.ItemType) {
                    case (int)MesaUtilities.SimpleTypes.Activity:
                        // Value is the integer status; -1 leaves Text empty, and anything else
                        // shows the ActiveObjects name.
                        _activeStatus = MesaUtilsBase.ParseInteger(condition.Value, -1);
                        if (_activeStatus != -1) {
                            ActiveObjects active = (ActiveObjects)_activeStatus;
                            _text = active.ToString();
                        }

                        break;
                    case (int)MesaUtilities.SimpleTypes.Category:
                        _classes = condition.Value;
                        // A non-empty classes string becomes display text by loading a
                        // ClassesControl for the field's object type and applying the string to
                        // it.
                        if (_classes != string.Empty) {
                            ClassesControl ctrl = new ClassesControl();
                            ctrl.SetApi(mesaApiUi);
                            ctrl.LoadClasses(condition.Field.ObjectType);
                            ctrl.FromArgs(_classes);
                            _text = ctrl.ToString();
                        }

                        break;
                    case (int)MesaUtilities.SimpleTypes.Location:
                    case (int)MesaUtilities.SimpleTypes.Event:
                        _text = condition.Value;
                        break;
                    case (int)MesaUtilities.SimpleTypes.Owner:
                        // Value is the owner role GUID, and Text becomes that role's name.
                        _ownerID = MesaUtilsBase.ParseGuid(condition.Value);
                        Mesa.Role tmpRole = mesaApiUi.UserObjects.GetRoleInfoWithRoleId(_ownerID);
                        _text = tmpRole.Name;
                        break;
                    default:
                        _text = condition.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Captures the editing control's state. Among date values, wildcard wins over
        /// custom-within, which wins over a fixed range. Only the fixed-range path copies start and
        /// end dates, so after the other two paths StartDate and EndDate stay null. The four
        /// selector flags are checked independently, so more than one ID can be captured.
        /// </summary>
        public QueryBuilderValue(ValueEditingControl ctrl) {
            Init();

            _ownerID = Guid.Empty;
            _activeStatus = -1;

            _text = ctrl.Text;
            _dateValue = ctrl.DateSelector;
            if (_dateValue == true) {

                _wildcardDate = ctrl.IsDateWildcard;
                _customDate = (ctrl.DateRange == DateRange.CustomWithin);

                if (_wildcardDate == true) {
                    _dateRange = DateRange.WildcardWithin;
                    _month = ctrl.Month;
                    _day = ctrl.Day;
                    _year = ctrl.Year;
                } else if (_customDate == true) {
                    _dateRange = DateRange.CustomWithin;
                    _customDateDirection = ctrl.CustomDateDirection;
                    _customDateAmount = ctrl.CustomDateAmount;
                    _customDateUnit = ctrl.CustomDateUnit;
                } else {
                    _dateRange = ctrl.DateRange;
                    _startDate = ctrl.StartDate;
                    _endDate = ctrl.EndDate;
                }
            }
            if (ctrl.OwnerSelector == true) {
                _ownerID = ctrl.GetRoleID();
            }
            if (ctrl.ActiveStatusSelector == true) {
                _activeStatus = ctrl.GetActiveStatus();
            }
            if (ctrl.ClassSelector == true) {
                _classes = ctrl.GetSelectedClasses();
            }
            if (ctrl.LookupField == true) {
                _lookupID = ctrl.GetSelectedLookupID();
            }
        }

        /// <summary>
        /// Resets the kind flags, text and IDs. Date range, date parts, start and end dates, custom
        /// settings, HideValue and firstDayOfWeek are not touched, so Reset keeps them.
        /// </summary>
        private void Init() {
            _dateValue = false;
            _wildcardDate = false;
            _customDate = false;
            _text = String.Empty;
            _activeStatus = -1;
            _ownerID = Guid.Empty;
            _classes = string.Empty;
            _lookupID = Guid.Empty;
        }

        public void Reset() {
            Init();
        }

        public string Text {
            get => _text;
            set => _text = value;
        }

        public bool IsDateValue {
            get => _dateValue;
            set => _dateValue = value;
        }

        /// <summary>
        /// A wildcard flag counts only while the value is a date: with IsDateValue false, this
        /// reports false whatever was stored.
        /// </summary>
        public bool IsDateWildcard {
            get {
                if (_dateValue == false) {
                    return false;
                } else {
                    return _wildcardDate;
                }
            }
        }

        public int Month => _month;

        public int Day => _day;

        public int Year => _year;

        public bool HideValue {
            get => _hideValue;
            set => _hideValue = value;
        }

        public CustomDateDirection CustomDateDirection {
            get => _customDateDirection;
            set => _customDateDirection = value;
        }

        public int CustomDateAmount {
            get => _customDateAmount;
            set => _customDateAmount = value;
        }

        public DateUnits CustomDateUnit {
            get => _customDateUnit;
            set => _customDateUnit = value;
        }

        public bool IsCustomDate {
            get => _customDate;
            set => _customDate = value;
        }

        /// <summary>
        /// Both read .Value on a nullable field, so they throw InvalidOperationException until a
        /// start or end date has been parsed, computed or copied.
        /// </summary>
        public DateTime StartDate => _startDate.Value;
        public DateTime EndDate => _endDate.Value;

        public DateRange DateRange {
            get => _dateRange;
            set => _dateRange = value;
        }

        public Guid OwnerID {
            get => _ownerID;
            set => _ownerID = value;
        }

        public int ActiveStatus {
            get => _activeStatus;
            // Setting the status also replaces Text with the ActiveObjects name; a number with no
            // named member shows as its digits, so 7 gives "7" when ActiveObjects has no member 7.
            set {
                _activeStatus = value;
                ActiveObjects enumObj = (ActiveObjects)value;
                _text = enumObj.ToString();
            }
        }

        public string Classes {
            get => _classes;
            set => _classes = value;
        }

        public Guid LookupID {
            get => _lookupID;
            set => _lookupID = value;
        }

        /// <summary>
        /// Recomputes start and end from the current range and firstDayOfWeek, then rebuilds Text;
        /// call it after changing DateRange.
        /// </summary>
        public void UpdateRange() {
            MesaUtilsBase.GetDateRange(_dateRange, firstDayOfWeek, out _startDate, out _endDate);
            UpdateText();
        }

        /// <summary>
        /// Text depends on the range kind: WildcardWithin formats month, day and year; CustomWithin
        /// formats direction, amount and unit; any other range, None included, uses the range's own
        /// text.
        /// </summary>
        private void UpdateText() {
            if (_dateRange == DateRange.WildcardWithin) {
                _text = MesaUtilsBase.GetWildcardText(_month, _day, _year);
            }
            else if (_dateRange == DateRange.CustomWithin) {
                _text = MesaUtilsBase.GetCustomDateRangeText(_customDateDirection, _customDateAmount, _customDateUnit);
            }
            else {
                _text = MesaUtilsBase.GetDateRangeText(_dateRange);
            }
        }

        /// <summary>
        /// Leaves Text alone and returns an empty string for None; every range other than
        /// CustomWithin, WildcardWithin included, goes through GetDateRangeText.
        /// </summary>
        public string GetDateText() {
            string result = string.Empty;
            if (_dateRange == DateRange.CustomWithin) {
                result = MesaUtilsBase.GetCustomDateRangeText(_customDateDirection, _customDateAmount, _customDateUnit);
            }
            else if (_dateRange != DateRange.None) {
                result = MesaUtilsBase.GetDateRangeText(_dateRange);
            }

            return result;
        }

        /// <summary>
        /// One shared instance: since the class is mutable, a change made through Empty is seen by
        /// every holder of it.
        /// </summary>
        public static QueryBuilderValue Empty = new QueryBuilderValue();
    }
}
