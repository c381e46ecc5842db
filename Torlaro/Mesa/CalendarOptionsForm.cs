/*
 * Loads the calendar preferences from the "Calendar" registry section into the dialog's controls,
 * keeps dependent controls enabled and consistent while the user edits, and writes every value
 * back when OK is clicked. The Load event first fills the unit drop-down and then calls
 * LoadOptions, and SetAppointmentReminder relies on that order. Reminder durations are converted
 * between TimeSpan values and the number-plus-unit or time-of-day editors. TimeSpan.MinValue
 * stands for "no reminder" throughout, and Save stores it as an empty string. Checkbox groups are
 * stored as integer bit sums.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using MesaUtilities;

namespace Mesa
{
	public partial class CalendarOptionsForm : Form
	{
		/// <summary>
		/// Each display checkbox carries its CalendarPrefixOptions flag in Tag. LoadOptions tests
		/// the stored sum against these flags with bitwise AND, and Save adds them up, so each Tag
		/// must be a distinct bit for the value to round-trip.
		/// </summary>
		public CalendarOptionsForm(MesaApiUi mesaApiUi)
		{
			InitializeComponent();

			this.cbxContact.Tag = CalendarPrefixOptions.Contact;
			this.cbxActivityType.Tag = CalendarPrefixOptions.Type;
			this.cbxCompanyName.Tag = CalendarPrefixOptions.Company;
			this.cbxCompanyPhoneNbr.Tag = CalendarPrefixOptions.CompanyPhone;
			this.cbxPhoneNbr.Tag = CalendarPrefixOptions.Phone;
			_mesaApiUi = mesaApiUi;
		}

		private MesaApiUi _mesaApiUi;
		/// <summary>
		/// Width of the window used by the task-time drop-down: a row is chosen when its time falls
		/// within the 15 minutes ending at the editor's time.
		/// </summary>
		private static TimeSpan TASKINTERVAL = new TimeSpan(0, 15, 0);
		private DropDownEditorButton taskButton = new DropDownEditorButton();
		private UltraDropDown dropDownTask = new UltraDropDown();
		/// <summary>
		/// Records whether the unit labels are currently plural, so that they are rewritten only
		/// when plurality flips.
		/// </summary>
		private bool isPlural = true;
		/// <summary>
		/// Used as the display-option sum when no "Prefix" value exists in the registry.
		/// </summary>
		public static CalendarPrefixOptions DEFAULTOPTION = CalendarPrefixOptions.Subject;

		private void CalendarOptionsForm_Load(object sender, EventArgs e)
		{
			LoadAppointmentDropDown(true);
			LoadOptions();
		}

		/// <summary>
		/// Relabels the unit items to match the count, for example "Hour" for 1 and "Hours" for 0
		/// or 15. When firstTime is true, it also replaces the item list with DateUnits values,
		/// which GetAppointmentReminder and SetAppointmentReminder read and write through
		/// cboApptRemind.Value.
		/// </summary>
		private void  LoadAppointmentDropDown(bool firstTime)
		{
	        try
            {
                cboApptRemind.BeginUpdate();
                if (firstTime)
                {
                    // Replaces the string-valued items set in the designer, so that each item's
                    // DataValue becomes the DateUnits enum.
                    cboApptRemind.Items.Clear();
                    cboApptRemind.Items.Add(DateUnits.Minutes);    // 0
                    cboApptRemind.Items.Add(DateUnits.Hours);      // 1
                    cboApptRemind.Items.Add(DateUnits.Days);       // 2
                    cboApptRemind.Items.Add(DateUnits.Weeks);      // 3
                }

                int numAppt = MesaUtilsBase.ParseInteger(this.numApptRemind.Value, 0);
                bool oldValue = isPlural;
                this.isPlural = numAppt != 1;
                if (oldValue != isPlural || firstTime )
                {
                    ValueListItem lstItem = null;
                    for (int indx = 0; indx < cboApptRemind.Items.Count; indx++)
                    {
                        lstItem = cboApptRemind.Items[indx];
                        // An item whose value does not parse falls back to -1, matches no case,
                        // and keeps its text.
                        DateUnits slctdItem = MesaUtilsBase.ParseEnumerator<DateUnits>(lstItem.DataValue, (DateUnits)(-1));
                        switch (slctdItem)
                        {
                            case DateUnits.Minutes:
                                if (!this.isPlural)
                                    lstItem.DisplayText = "Minute";
                                else
                                    lstItem.DisplayText = "Minutes";
                                break;
                            case DateUnits.Hours:
                                if (!this.isPlural)
                                    lstItem.DisplayText = "Hour";
                                else
                                    lstItem.DisplayText = "Hours";
                                break;
                            case DateUnits.Days:
                                if (!this.isPlural)
                                    lstItem.DisplayText = "Day";
                                else
                                    lstItem.DisplayText = "Days";
                                break;
                            case DateUnits.Weeks:
                                if (!this.isPlural)
                                    lstItem.DisplayText = "Week";
                                else
                                    lstItem.DisplayText = "Weeks";
                                break;
                        }
                    }
                }
            }
	        finally
	        {
	            // Runs in finally so that every BeginUpdate is paired with an EndUpdate even if
	            // relabelling throws.
	            cboApptRemind.EndUpdate();
	        }
		}

		private void numApptRemind_ValueChanged(object sender, EventArgs e)
		{
			// Passes false so that the items are kept and only relabelled when plurality changes.
			LoadAppointmentDropDown(false);
		}
        private void dropDownTask_RowSelected(object sender, RowSelectedEventArgs e)
		{
			Control dropDown = sender as Control;
			// Selections arriving while the drop-down is hidden are ignored.
			if (dropDown != null && dropDown.Visible)
			{
				DateTime rowTime = MesaUtilsBase.ParseDate(e.Row.Cells["Value"].Value);
				// A row whose Value yields DateTime.MinValue is skipped, leaving the editor
				// unchanged.
				if (rowTime != DateTime.MinValue)
				{
					this.dteTaskRemindTime.DateTime = rowTime;
					this.taskButton.CloseUp();
				}
			}
		}

		private void LoadOptions()
		{
			// Starts from DEFAULTOPTION, so a missing "Prefix" key checks only the boxes whose
			// flag it contains.
			int optionSum = (int)DEFAULTOPTION;
			string optionVal = string.Empty;
            if (_mesaApiUi.RegistryGetKeyValue("Calendar", "Prefix", ref optionVal))
			{
				optionSum = MesaUtilsBase.ParseInteger(optionVal, 0);
			}
			CheckBox cbx = null;
			for (int indx = 0; indx < this.gbxCalendarOptions.Controls.Count; indx++)
			{
				cbx = this.gbxCalendarOptions.Controls[indx] as CheckBox;
				if (cbx != null)
				{
					cbx.Checked = ((int)cbx.Tag & optionSum) > 0;
				}
			}

			TimeSpan defaultApptReminder = TimeSpan.MinValue;
            if (_mesaApiUi.RegistryGetKeyValue("Calendar", "AppointmentReminder", ref optionVal))
			{
				defaultApptReminder = MesaUtilsBase.ParseTimeSpan(optionVal);
			}
			if (defaultApptReminder > TimeSpan.MinValue)
			{
				// A stored reminder is split into a number and a unit by SetAppointmentReminder.
				SetAppointmentReminder(defaultApptReminder);
			}
            else
            {
                SetAppointmentReminder(new TimeSpan(0, 15, 0));
                // Must follow the call above, because SetAppointmentReminder checks the box for
                // any valid span. The default 15 minutes stays in the editor but the box ends
                // unchecked.
                this.chkApptRemind.Checked = false;
            }

			defaultApptReminder = TimeSpan.MinValue;
            if (_mesaApiUi.RegistryGetKeyValue("Calendar", "TaskReminder", ref optionVal))
			{
				defaultApptReminder = MesaUtilsBase.ParseTimeSpan(optionVal);
			}
			if (defaultApptReminder > TimeSpan.MinValue)
			{
				SetTaskReminder(defaultApptReminder);
			}
			else
			{
				SetTaskReminder(new TimeSpan(8, 0, 0));
				// Same order as the appointment case: the default 8:00 is shown, then the box is
				// unchecked.
				this.chkTaskRemind.Checked = false;
			}
			// By this point the reminder checkboxes have fired CheckedChanged and
			// EnableReminderOptions has run, so this is true only if at least one reminder is on.
			// Otherwise popup and email keep their designer states.
			if (this.gbxReminderOptions.Enabled)
			{
				// popup
                _mesaApiUi.RegistryGetKeyValue("Calendar", "PopupReminder", ref optionVal);
				this.chkPopup.Checked = MesaUtilsBase.ParseBoolean(optionVal, false);

				// email
				optionSum = 0;
                if (_mesaApiUi.RegistryGetKeyValue("Calendar", "EmailOptions", ref optionVal))
				{
					optionSum = MesaUtilsBase.ParseInteger(optionVal, 0);
				}
				// Bit 1 is Me, 2 is Users and 4 is Contacts. For example, 5 checks Me and
				// Contacts.
				this.chkEmailMe.Checked = (optionSum & 1) > 0;
				this.chkEmailUsers.Checked = (optionSum & 2) > 0;
				this.chkEmailContacts.Checked = (optionSum & 4) > 0;
				// Set last, so that the master email box reflects the three recipient boxes after
				// their own change handlers have run.
				this.chkEmail.Checked = this.chkEmailMe.Checked || this.chkEmailUsers.Checked || this.chkEmailContacts.Checked;
			}
			// follow-up prefix
            string defaultVal = "FOLLOW UP: ";
            if (_mesaApiUi.RegistryGetKeyValue("Calendar", "FollowUpPrefix", ref optionVal))
            {
                defaultVal = optionVal;
			}
            txtFollowUpPrefix.Text = defaultVal;
		}

		/// <summary>
		/// Picks the largest unit that fits. For example, 14 days gives 2 Weeks, 3 days gives 3
		/// Days, 2:00:00 gives 2 Hours, and 0:45:00 gives 45 Minutes. Only the largest nonzero part
		/// is kept, so 1:30:00 becomes 1 Hours and 1.06:00:00 becomes 1 Days.
		/// </summary>
		private void SetAppointmentReminder(TimeSpan remindVal)
		{
			this.chkApptRemind.Checked = remindVal > TimeSpan.MinValue;
			if (this.chkApptRemind.Checked)
			{
				int valueRemind = 0;
                DateUnits unitRemind = DateUnits.Minutes;
				if (remindVal.Days >= 7 && remindVal.Days % 7 == 0)
				{
                    unitRemind = DateUnits.Weeks;
                    valueRemind = remindVal.Days / 7;
				}
				else
				{
					if (remindVal.Days == 0)
					{
						if (remindVal.Hours == 0)
						{
							valueRemind = remindVal.Minutes;
						}
						else
						{
							valueRemind = remindVal.Hours;

                            unitRemind = DateUnits.Hours;
                        }
					}
					else
					{
						valueRemind = remindVal.Days;

                        unitRemind = DateUnits.Days;
                    }
				}

                // Setting the number raises ValueChanged, which relabels the units before the unit
                // is selected.
                numApptRemind.Value = valueRemind;
                cboApptRemind.Value = unitRemind;
			}
		}

		/// <summary>
		/// Returns TimeSpan.MinValue when the box is unchecked, the count is 0, or the unit does
		/// not parse. Otherwise it returns count times unit, for example 2 Weeks gives 14 days.
		/// </summary>
		private TimeSpan GetAppointmentReminder()
		{
			TimeSpan returnVal = TimeSpan.MinValue;
			if (this.chkApptRemind.Checked)
			{
                int valueRemind = MesaUtilsBase.ParseInteger(this.numApptRemind.Value, 0);
				if (valueRemind > 0)
				{
                    DateUnits dateUnit = MesaUtilsBase.ParseEnumerator<DateUnits>(this.cboApptRemind.Value, (DateUnits)(-1));
					switch (dateUnit)
					{
                        case DateUnits.Minutes:
							returnVal = new TimeSpan(0, valueRemind, 0);
							break;

                        case DateUnits.Hours:
							returnVal = new TimeSpan(valueRemind, 0, 0);
							break;

                        case DateUnits.Days:
							returnVal = new TimeSpan(valueRemind, 0, 0, 0);
							break;

                        case DateUnits.Weeks:
							returnVal = new TimeSpan(valueRemind * 7, 0, 0, 0);
							break;
					}
				}
			}
			return returnVal;
		}

		private void SetTaskReminder(TimeSpan remindVal)
		{
			this.chkTaskRemind.Checked = remindVal > TimeSpan.MinValue;
			if (this.chkTaskRemind.Checked)
			{
				// Only the time of day matters: 8:00:00 becomes today at 08:00, and
				// GetTaskReminder reads back just TimeOfDay.
				DateTime reminderTime = DateTime.Today + remindVal;
				this.dteTaskRemindTime.DateTime = reminderTime;
			}
		}

		private TimeSpan GetTaskReminder()
		{
			TimeSpan returnVal = TimeSpan.MinValue;
			if (this.chkTaskRemind.Checked)
			{
				DateTime time = this.dteTaskRemindTime.DateTime;
				returnVal = time.TimeOfDay;
			}
			return returnVal;
		}

		private void OnOK(object sender, EventArgs e)
		{
			this.Save();
			// Save's return value is not checked, so the dialog closes with OK in both cases.
			DialogResult = DialogResult.OK;
			Close();
		}

		private bool Save()
		{
			bool rslt;
			if (_mesaApiUi == null)
			{
				rslt = false;
			}
			else
			{
				int optionSum = 0;
				// The cast in foreach requires every child of this group box to be a CheckBox
				// whose Tag converts to int.
				foreach (CheckBox cbx in this.gbxCalendarOptions.Controls)
				{
					if (cbx.Checked)
					{
						optionSum += (int)cbx.Tag;
					}
				}
                _mesaApiUi.RegistrySetKeyValue("Calendar", "Prefix", optionSum.ToString());
				// Raised after the new Prefix sum is stored and before the reminder values are
				// written.
				_mesaApiUi.FireCalendarUpdateMoreInfo();
				string val = string.Empty;
				TimeSpan tsVal = this.GetAppointmentReminder();
				if (tsVal > TimeSpan.MinValue)
				{
					val = tsVal.ToString();
				}
                _mesaApiUi.RegistrySetKeyValue("Calendar", "AppointmentReminder", val);

				val = string.Empty;
				tsVal = this.GetTaskReminder();
				if (tsVal > TimeSpan.MinValue)
				{
					val = tsVal.ToString();
				}
                _mesaApiUi.RegistrySetKeyValue("Calendar", "TaskReminder", val);

                // Written as "True" or "False", which LoadOptions reads back with ParseBoolean.
                _mesaApiUi.RegistrySetKeyValue("Calendar", "PopupReminder", this.chkPopup.Checked.ToString());
				optionSum = 0;
				// Recipient bits are stored only while the master email box is checked; otherwise
				// 0 is written whatever the sub-boxes show.
				if (this.chkEmail.Checked)
				{
					if (this.chkEmailMe.Checked)
					{
						optionSum += 1;
					}
					if (this.chkEmailUsers.Checked)
					{
						optionSum += 2;
					}
					if (this.chkEmailContacts.Checked)
					{
						optionSum += 4;
					}
				}
		        _mesaApiUi.RegistrySetKeyValue("Calendar", "EmailOptions", optionSum.ToString());

                _mesaApiUi.RegistrySetKeyValue("Calendar", "FollowUpPrefix", this.txtFollowUpPrefix.Text);

				rslt = true;
			}
			return rslt;
		}

		/// <summary>
		/// Enables the recipient boxes before CheckForEmailChecks, which may then check "Me".
		/// </summary>
		private void chkEmail_CheckedChanged(object sender, EventArgs e)
		{
			EnableEmailOptions();
			CheckForEmailChecks(sender);
		}

		private void EnableEmailOptions()
		{
			bool enable = this.chkEmail.Checked;
			this.chkEmailContacts.Enabled = enable;
			this.chkEmailMe.Enabled = enable;
			this.chkEmailUsers.Enabled = enable;
		}

		private void chkEmailMe_CheckedChanged(object sender, EventArgs e)
		{
			CheckForEmailChecks(sender);
		}

		/// <summary>
		/// Keeps the master email box and the recipient boxes consistent. Checking the master with
		/// no recipients checks "Me", and clearing the last recipient clears the master.
		/// </summary>
		private void CheckForEmailChecks(object sender)
		{
			if (!this.chkEmailContacts.Checked && !this.chkEmailMe.Checked && !this.chkEmailUsers.Checked)
			{
				if (object.ReferenceEquals(this.chkEmail, sender))
				{
					this.chkEmailMe.Checked = this.chkEmail.Checked;
				}
				else
				{
					this.chkEmail.Checked = false;
				}
			}
		}

		/// <summary>
		/// Shared by both reminder checkboxes.
		/// </summary>
		private void chkApptRemind_CheckedChanged(object sender, EventArgs e)
		{
			EnableReminderOptions();
		}

		private void EnableReminderOptions()
		{
			this.numApptRemind.Enabled = this.cboApptRemind.Enabled = this.chkApptRemind.Checked;
			this.dteTaskRemindTime.Enabled = this.chkTaskRemind.Checked;
			// The reminder-options group stays usable while either reminder type is on.
			this.gbxReminderOptions.Enabled = this.chkApptRemind.Checked || this.chkTaskRemind.Checked;
		}

		private void dteTaskRemindTime_BeforeEditorButtonDropDown(object sender, BeforeEditorButtonDropDownEventArgs e)
		{
			dropDownTask.Width = dteTaskRemindTime.Width;
			// Sizes the list to the editor's width and seven times its height.
			dropDownTask.Height = dteTaskRemindTime.Height * 7;
			DataTable dtbl = dropDownTask.DataSource as DataTable;
			if (dtbl != null)
			{
				int rowIndx = -1;
				// For example, at 8:07 the filter selects rows with times after 7:52 and up to
				// 8:07, so an 8:00 row matches. The first matching row is used.
				DateTime nowTime = DateTime.Today + this.dteTaskRemindTime.DateTime.TimeOfDay;
                DateTime min = nowTime - TASKINTERVAL;
                string filter = string.Format("Value > '{0}' AND Value <= '{1}'", min, nowTime);
                DataRow[] nearest = dtbl.Select(filter);
				if (nearest != null && nearest.Length > 0)
				{
					rowIndx = dtbl.Rows.IndexOf(nearest[0]);
				}
				if (rowIndx >= 0)
				{
					// The last row is activated before the matching row, which is then activated
					// and selected.
					UltraGridRow row = dropDownTask.Rows[dropDownTask.Rows.Count - 1];
					row.Activate();
					row = dropDownTask.Rows[rowIndx];
					row.Activate();
					row.Selected = true;
				}
			}
		}

	}
}
