/*
 * Shows one of three editors, chosen by the DateSelector, DropDownSelector and ClassSelector
 * flags: a text box, a read-only text box with a "..." button, or a drop-down list of ListEntry
 * items. Each flag setter re-runs UpdateLayoutForKind. A Load method clears the list, fills it,
 * sets its flag and then tries to select the value kept by ResetDropDown. Dates come from a button
 * menu and dialogs, and UpdateDate turns the range into text. Classes are kept as an argument
 * string and edited in a ClassesControl lent to a dialog. Typing, selecting, choosing a date and
 * picking classes all reach the empty virtual OnValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa {
    /// <summary>
    /// Value editor of a query row: free text, a list (drop-down values, users, active status,
    /// yes/no, records of a lookup), a date range picked from a menu, or classes picked in a
    /// dialog.
    /// </summary>
    public class QueryBuilderValueCtrl : UserControl {
        private TextBox txtValue;
        private ComboBox cboValue;
        private Button btnPick;
        private ContextMenuStrip dateMenu;
        private ClassesControl classesCtrl;
        /// <summary>
        /// Argument string of the chosen classes, written by SelectClasses and by OK in the classes
        /// dialog; empty means none, and then LoadClassControl skips FromArgs.
        /// </summary>
        private string classes = string.Empty;
        /// <summary>
        /// Value of the entry that was selected when ResetDropDown ran; each later Load tries it
        /// first, and only the next ResetDropDown replaces it.
        /// </summary>
        private object keptValue;

        /// <summary>
        /// Backing fields of the kind flags; their setters redo the layout, while ResetDropDown
        /// writes classSelector directly and lets the DropDownSelector setter that follows redo it
        /// once.
        /// </summary>
        private bool dateSelector;
        private bool dropDownSelector;
        private bool classSelector;

        /// <summary>
        /// An entry of the list: the shown text and the value it stands for.
        /// </summary>
        private class ListEntry {
            public ListEntry(string text, object value) {
                Text = text;
                Value = value;
            }

            public string Text { get; }
            public object Value { get; }

            /// <summary>
            /// The combo box shows items by ToString, and FindStringExact matches this text, so
            /// text lookups compare Text and never Value.
            /// </summary>
            public override string ToString() {
                return Text;
            }
        }

        /// <summary>
        /// btnPick is added last, so WinForms docks it first and it keeps its right-hand strip; the
        /// two Fill editors share the rest, and UpdateLayoutForKind keeps only one of them visible.
        /// </summary>
        public QueryBuilderValueCtrl() {
            txtValue = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            cboValue = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
            btnPick = new Button { Dock = DockStyle.Right, Width = 24, Text = "...", Visible = false };
            // Both editors report with this as sender, so handlers see the whole control rather
            // than the inner box.
            txtValue.TextChanged += (s, e) => OnValueChanged(this, e);
            cboValue.SelectedIndexChanged += (s, e) => OnValueChanged(this, e);
            btnPick.Click += OnPickClick;
            Controls.Add(txtValue);
            Controls.Add(cboValue);
            Controls.Add(btnPick);
            BuildDateMenu();
            // None is the state PickDates tests to decide whether to prefill its dialog.
            CurrentDateRange = MesaUtilities.DateRange.None;
        }

        #region Kind of value

        /// <summary>A date field: the range is picked from the menu of the "..." button.</summary>
        public bool DateSelector {
            get => dateSelector;
            set {
                dateSelector = value;
                UpdateLayoutForKind();
            }
        }

        /// <summary>The value is picked from the list.</summary>
        public bool DropDownSelector {
            get => dropDownSelector;
            set {
                dropDownSelector = value;
                UpdateLayoutForKind();
            }
        }

        /// <summary>Classes of the object type, picked in a dialog.</summary>
        public bool ClassSelector {
            get => classSelector;
            set {
                classSelector = value;
                UpdateLayoutForKind();
            }
        }

        /// <summary>The list holds the records of the field's lookup type.</summary>
        public bool LookupField { get; set; }

        /// <summary>The list holds the users.</summary>
        public bool OwnerSelector { get; private set; }

        /// <summary>The list holds the active statuses.</summary>
        public bool ActiveStatusSelector { get; private set; }

        /// <summary>The drop-down values of the field.</summary>
        public List<SchemaItemValue> ItemValues { get; set; }

        /// <summary>
        /// A date or class selector wins over the list: with DropDownSelector and DateSelector both
        /// true, the combo hides and the text box turns read-only beside the "..." button. With no
        /// flag set, it is a plain editable text box.
        /// </summary>
        private void UpdateLayoutForKind() {
            bool picked = dateSelector || classSelector;
            bool list = dropDownSelector && !picked;
            cboValue.Visible = list;
            txtValue.Visible = !list;
            txtValue.ReadOnly = picked;
            btnPick.Visible = picked;
        }

        /// <summary>
        /// Empties the list and returns to plain text. The chosen entry is kept, so a list filled
        /// again for the same field selects it again.
        /// </summary>
        public void ResetDropDown() {
            // Read the selection before Items.Clear, which loses SelectedItem.
            keptValue = SelectedValue();
            cboValue.Items.Clear();
            ItemValues = null;
            LookupField = false;
            OwnerSelector = false;
            ActiveStatusSelector = false;
            // DateSelector is left as it is, so a date field keeps its button after a reset.
            classSelector = false;
            DropDownSelector = false;
        }

        #endregion

        #region Text

        /// <summary>
        /// Reads whichever editor is visible. The setter always writes the text box and, when the
        /// list has entries, selects the entry whose shown text matches exactly; no match gives -1,
        /// which clears the selection.
        /// </summary>
        public override string Text {
            get => cboValue.Visible ? cboValue.Text : txtValue.Text;
            set {
                txtValue.Text = value ?? string.Empty;
                if (cboValue.Items.Count > 0) {
                    cboValue.SelectedIndex = cboValue.FindStringExact(txtValue.Text);
                }
            }
        }

        #endregion

        #region Lists

        /// <summary>
        /// Puts the field's drop-down values (ItemValues) into the list.
        /// </summary>
        public void LoadItemValues() {
            // The label is both the shown text and the value, so SelectedValue returns the label
            // string. Only the list is filled; LoadDropDownValues also switches to list mode.
            cboValue.Items.Clear();
            if (ItemValues != null) {
                foreach (SchemaItemValue value in ItemValues) {
                    cboValue.Items.Add(new ListEntry(value.Label, value.Label));
                }
            }
        }

        public void LoadDropDownValues(List<SchemaItemValue> values) {
            ItemValues = values;
            LoadItemValues();
            DropDownSelector = true;
            SelectKeptValue();
        }

        /// <summary>
        /// The values are boxed bools, so a kept value taken from another list never matches them,
        /// and selection falls back to the text.
        /// </summary>
        public void LoadBooleanValues() {
            cboValue.Items.Clear();
            cboValue.Items.Add(new ListEntry("True", true));
            cboValue.Items.Add(new ListEntry("False", false));
            DropDownSelector = true;
            SelectKeptValue();
        }

        /// <summary>
        /// Lists the active users.
        /// </summary>
        public void LoadDropDownUsers(MesaApiUi mesaApiUi) {
            // The list stays empty unless mesaApiUi is logged in, yet the control still switches
            // to list mode. Inactive roles are skipped, and each entry's value is the RoleId Guid.
            cboValue.Items.Clear();
            if (mesaApiUi != null && mesaApiUi.LoggedIn) {
                foreach (Role role in mesaApiUi.GetRoleList()) {
                    if (!role.Inactive) {
                        cboValue.Items.Add(new ListEntry(role.Name, role.RoleId));
                    }
                }
            }
            OwnerSelector = true;
            DropDownSelector = true;
            SelectKeptValue();
        }

        /// <summary>
        /// An id missing from the list clears the selection.
        /// </summary>
        public void SelectOwnerID(Guid ownerId) {
            SelectValue(ownerId);
        }

        /// <summary>
        /// Guid.Empty when nothing is selected or the selected value is not a Guid.
        /// </summary>
        public Guid GetRoleID() {
            return SelectedValue() is Guid id ? id : Guid.Empty;
        }

        public void LoadDropDownStatus() {
            cboValue.Items.Clear();
            foreach (ActiveObjects status in new[] { ActiveObjects.Active, ActiveObjects.Inactive, ActiveObjects.Both }) {
                // The value is the enum cast to int, so SelectActiveStatus needs an int: Equals on
                // a boxed ActiveObjects and a boxed int gives false.
                cboValue.Items.Add(new ListEntry(status.ToString(), (int)status));
            }
            ActiveStatusSelector = true;
            DropDownSelector = true;
            SelectKeptValue();
        }

        public void SelectActiveStatus(int status) {
            SelectValue(status);
        }

        /// <summary>The chosen status, or -1 when none is chosen.</summary>
        public int GetActiveStatus() {
            // Only an int value counts as a status, so selections from other lists also give -1.
            return SelectedValue() is int status ? status : -1;
        }

        /// <summary>
        /// Lists the records of the type the lookup field points to.
        /// </summary>
        public void LoadLookupControl(MesaApiUi mesaApiUi, FindObject.Field fld) {
            // The flags are set before the lookup check, so a field without a lookup type still
            // shows an empty list.
            cboValue.Items.Clear();
            LookupField = true;
            DropDownSelector = true;
            SchemaItem item = mesaApiUi.Schema.ItemGet(fld.ObjectType, fld.ItemType);
            // A LookupType of zero or less counts as no lookup; returning here also skips
            // SelectKeptValue.
            if (item == null || item.LookupType <= 0) {
                return;
            }
            LookupData records = mesaApiUi.GetAllObjectsForType(item.LookupType, QuickListOptions.AllItems);
            if (records != null && records.NameGuidTypes != null) {
                foreach (NameGuidType record in records.NameGuidTypes) {
                    cboValue.Items.Add(new ListEntry(record.Name, record.GuidId));
                }
            }
            SelectKeptValue();
        }

        /// <summary>
        /// Selects the record; a record the list lacks is added to it.
        /// </summary>
        public void SetLookupID(NameGuidType record) {
            if (record == null) {
                return;
            }
            if (!SelectValue(record.GuidId)) {
                // Items.Add returns the new entry's index, and that index becomes the selection at
                // once.
                cboValue.SelectedIndex = cboValue.Items.Add(new ListEntry(record.Name, record.GuidId));
            }
        }

        public Guid GetSelectedLookupID() {
            return SelectedValue() is Guid id ? id : Guid.Empty;
        }

        /// <summary>
        /// Scans the list with object.Equals, so the types must match (Guid with Guid, boxed int
        /// with int). Each item is cast to ListEntry, which is what every loader adds. On a miss
        /// the selection is cleared and false is returned.
        /// </summary>
        private bool SelectValue(object value) {
            for (int i = 0; i < cboValue.Items.Count; i++) {
                if (Equals(((ListEntry)cboValue.Items[i]).Value, value)) {
                    cboValue.SelectedIndex = i;
                    return true;
                }
            }
            cboValue.SelectedIndex = -1;
            return false;
        }

        /// <summary>
        /// Selects the entry kept by ResetDropDown, or else the entry showing the current text.
        /// </summary>
        private void SelectKeptValue() {
            // For example, a Guid kept from the users list that the new list lacks falls back to
            // the entry whose text equals the text box, which still holds the value shown before
            // the switch.
            if (keptValue == null || !SelectValue(keptValue)) {
                cboValue.SelectedIndex = cboValue.FindStringExact(txtValue.Text);
            }
        }

        private object SelectedValue() {
            // Null when nothing is selected.
            return (cboValue.SelectedItem as ListEntry)?.Value;
        }

        #endregion

        #region Classes

        /// <summary>
        /// A new ClassesControl is built on each call, and the stored argument string is applied
        /// again so earlier choices show as checked. The shown text is not refreshed here;
        /// SelectClasses does that.
        /// </summary>
        public void LoadClassControl(MesaApiUi mesaApiUi, int objectType) {
            classesCtrl = new ClassesControl { Dock = DockStyle.Fill };
            classesCtrl.SetApi(mesaApiUi);
            classesCtrl.LoadClasses(objectType);
            if (classes.Length > 0) {
                classesCtrl.FromArgs(classes);
            }
            ClassSelector = true;
        }

        /// <summary>
        /// Checks the classes of the stored argument string and shows their names.
        /// </summary>
        public void SelectClasses(string classArgs) {
            // Stored even before LoadClassControl has run, which applies it later; the text is
            // only updated once the control exists.
            classes = classArgs ?? string.Empty;
            if (classesCtrl != null) {
                classesCtrl.FromArgs(classes);
                txtValue.Text = classesCtrl.ToString();
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves this unchanged.
        /// </summary>
        public string GetSelectedClasses() {
            return classes;
        }

        private void PickClasses() {
            if (classesCtrl == null) {
                return;
            }
            // The ClassesControl is lent to this dialog and removed again before the using block
            // ends, because disposing a form disposes its child controls; this way the control is
            // still there for the next pick.
            using (Form dlg = new Form { Text = "Classes", Size = new System.Drawing.Size(300, 360), StartPosition = FormStartPosition.CenterParent }) {
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dlg.Controls.Add(classesCtrl);
                dlg.Controls.Add(ok);
                dlg.AcceptButton = ok;
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    classes = classesCtrl.ToArgs();
                    txtValue.Text = classesCtrl.ToString();
                    OnValueChanged(this, EventArgs.Empty);
                }
                dlg.Controls.Remove(classesCtrl);
            }
        }

        #endregion

        #region Dates

        /// <summary>
        /// These are filled by the dialogs. Which of them count depends on CurrentDateRange:
        /// Month/Day/Year for a wildcard, the Custom* trio for a range counted from today, and
        /// StartDate/EndDate for Custom and named ranges.
        /// </summary>
        public bool IsDateWildcard { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Year { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public CustomDateDirection CustomDateDirection { get; set; }
        public int CustomDateAmount { get; set; }
        public DateUnits CustomDateUnit { get; set; }

        /// <summary>The range chosen: a named range, Custom (start and end), a wildcard date or a
        /// range counted from today.</summary>
        public MesaUtilities.DateRange CurrentDateRange { get; set; }

        public MesaUtilities.DateRange DateRange => CurrentDateRange;

        /// <summary>
        /// Makes the range current and shows its text; a named range gets its dates from today.
        /// </summary>
        public void UpdateDate(MesaUtilities.DateRange range) {
            // Named ranges such as ThisWeek get StartDate and EndDate from GetDateRange; Custom
            // shows the stored dates in the short date pattern. Writing txtValue.Text raises
            // OnValueChanged through TextChanged only when the text differs.
            CurrentDateRange = range;
            IsDateWildcard = range == MesaUtilities.DateRange.WildCardDate;
            string text;
            if (IsDateWildcard) {
                text = MesaUtilsBase.GetWildcardText(Month, Day, Year);
            }
            else if (range == MesaUtilities.DateRange.CustomDate) {
                text = MesaUtilsBase.GetCustomDateRangeText(CustomDateDirection, CustomDateAmount, CustomDateUnit);
            }
            else if (range == MesaUtilities.DateRange.Custom) {
                text = string.Format("{0:d} - {1:d}", StartDate, EndDate);
            }
            else {
                // Week-based ranges depend on the current culture's first day of the week.
                MesaUtilsBase.GetDateRange(range, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek, out DateTime start, out DateTime end);
                StartDate = start;
                EndDate = end;
                text = MesaUtilsBase.GetDateRangeText(range);
            }
            txtValue.Text = text;
        }

        private void BuildDateMenu() {
            dateMenu = new ContextMenuStrip();
            MesaUtilities.DateRange[] ranges = {
                MesaUtilities.DateRange.ThisDay, MesaUtilities.DateRange.ThisWeek, MesaUtilities.DateRange.ThisMonth,
                MesaUtilities.DateRange.ThisQuarter, MesaUtilities.DateRange.ThisYear,
                MesaUtilities.DateRange.LastDay, MesaUtilities.DateRange.LastWeek, MesaUtilities.DateRange.LastMonth,
                MesaUtilities.DateRange.LastQuarter, MesaUtilities.DateRange.LastYear,
                MesaUtilities.DateRange.NextDay, MesaUtilities.DateRange.NextWeek, MesaUtilities.DateRange.NextMonth,
                MesaUtilities.DateRange.NextQuarter, MesaUtilities.DateRange.NextYear
            };
            foreach (MesaUtilities.DateRange range in ranges) {
                // A local copy, so each menu handler captures its own range.
                MesaUtilities.DateRange chosen = range;
                dateMenu.Items.Add(MesaUtilsBase.GetDateRangeText(range), null, (s, e) => DateChosen(chosen));
            }
            dateMenu.Items.Add(new ToolStripSeparator());
            dateMenu.Items.Add("Dates...", null, (s, e) => PickDates());
            dateMenu.Items.Add("Last/next...", null, (s, e) => PickCustomDate());
            dateMenu.Items.Add("Wildcard date...", null, (s, e) => PickWildcardDate());
        }

        private void DateChosen(MesaUtilities.DateRange range) {
            UpdateDate(range);
            OnValueChanged(this, EventArgs.Empty);
        }

        private void PickDates() {
            using (GetDateRangeForm dlg = new GetDateRangeForm()) {
                // The dialog is prefilled only when a range is set and StartDate was assigned,
                // since an unset DateTime is MinValue.
                if (CurrentDateRange != MesaUtilities.DateRange.None && StartDate != DateTime.MinValue) {
                    dlg.StartDate = StartDate;
                    dlg.EndDate = EndDate;
                }
                // OK with either date missing changes nothing.
                if (dlg.ShowDialog(this) == DialogResult.OK && dlg.StartDate.HasValue && dlg.EndDate.HasValue) {
                    StartDate = dlg.StartDate.Value;
                    EndDate = dlg.EndDate.Value;
                    DateChosen(MesaUtilities.DateRange.Custom);
                }
            }
        }

        private void PickCustomDate() {
            using (GetCustomDateForm dlg = new GetCustomDateForm()) {
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    CustomDateDirection = dlg.Direction;
                    CustomDateAmount = dlg.Amount;
                    CustomDateUnit = dlg.Units;
                    DateChosen(MesaUtilities.DateRange.CustomDate);
                }
            }
        }

        private void PickWildcardDate() {
            using (GetWildCardDateForm dlg = new GetWildCardDateForm()) {
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    Month = dlg.Month;
                    Day = dlg.Day;
                    Year = dlg.Year;
                    DateChosen(MesaUtilities.DateRange.WildCardDate);
                }
            }
        }

        #endregion

        /// <summary>
        /// One button serves both modes: the date menu takes precedence when both flags are set,
        /// and it opens just below the button.
        /// </summary>
        private void OnPickClick(object sender, EventArgs e) {
            if (dateSelector) {
                dateMenu.Show(btnPick, 0, btnPick.Height);
            }
            else if (classSelector) {
                PickClasses();
            }
        }

        /// <summary>
        /// Called when the value changes by the user or by loading.
        /// </summary>
        protected virtual void OnValueChanged(object sender, EventArgs eventargs) {
        }
    }
}
