using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The dialog that creates or edits one activity: its subject, type (subtype), start and end, and the
	/// records it is scheduled for. The appointment and task forms set what differs (all-day flag or
	/// completion). NewActivity and Edit return the error text, empty on success; OK saves the activity.
	/// </summary>
	public class MesaActivityBaseForm : Form
	{
		protected MesaApiUi mesaApiUi;
		private readonly bool isAppointment;
		private MesaActivity currentActivity = null;
		private LookupData scheduledFor = new LookupData();
		private List<SchemaSubType> subTypes = new List<SchemaSubType>();
		private string saveError = string.Empty;
		private bool newAllDay = false;

		private Label lblSubject;
		private TextBox txtSubject;
		private Label lblType;
		private ComboBox cboType;
		private Label lblStart;
		private DateTimePicker dtpStart;
		private Label lblEnd;
		private DateTimePicker dtpEnd;
		protected CheckBox chkOption;
		private Label lblScheduledFor;
		private ListBox lstScheduledFor;
		private Button btnOK;
		private Button btnCancel;

		protected MesaActivityBaseForm(MesaApiUi mesaApiUi, bool isAppointment)
		{
			this.mesaApiUi = mesaApiUi;
			this.isAppointment = isAppointment;
			InitializeComponent();
			ShowDatesOnly(false);
		}

		/// <summary>
		/// The activity shown; after OK it holds the saved record.
		/// </summary>
		public MesaActivity CurrentActivity
		{
			get { return currentActivity; }
		}

		/// <summary>
		/// The records a new activity is scheduled for (linked to when it is saved).
		/// </summary>
		public LookupData ScheduledFor
		{
			get { return scheduledFor; }
			set { scheduledFor = value ?? new LookupData(); }
		}

		/// <summary>
		/// Opens the dialog for a new activity of the subtype, from start to end. On OK the activity is created,
		/// linked to ScheduledFor and written into dr when a row is given.
		/// </summary>
		public string NewActivity(IWin32Window owner, int subType, DateTime start, DateTime end, ref DialogResult dlgResult, ref DataRow dr)
		{
			dlgResult = DialogResult.Cancel;
			if (mesaApiUi == null || !mesaApiUi.LoggedIn)
				return "Not logged into a Mesa server.";

			currentActivity = new MesaActivity();
			// A row given with its all-day flag set asks for an all-day appointment.
			newAllDay = isAppointment && dr != null && dr.Table.Columns.Contains(MesaActivity.ColumnAllDayEvent)
				&& MesaUtilsBase.ParseBoolean(dr[MesaActivity.ColumnAllDayEvent], false);
			this.Text = "New " + ActivityKindName(subType);
			FillTypes(subType);
			txtSubject.Text = string.Empty;
			SetTimes(start, end, newAllDay);
			OnShowActivity(currentActivity);
			FillScheduledFor();

			return ShowAndSave(owner, ref dlgResult, ref dr);
		}

		/// <summary>
		/// Opens the dialog on an existing activity. On OK the changes are saved and written into dr when a row
		/// is given.
		/// </summary>
		public string Edit(IWin32Window owner, Guid activityId, ref DialogResult dlgResult, ref DataRow dr)
		{
			dlgResult = DialogResult.Cancel;
			if (mesaApiUi == null || !mesaApiUi.LoggedIn)
				return "Not logged into a Mesa server.";
			if (activityId == Guid.Empty)
				return "No activity given.";

			MesaObject mesaObject = null;
			string err = mesaApiUi.MesaObjectGet(activityId, ref mesaObject);
			if (err.Length > 0)
				return err;
			if (mesaObject == null)
				return "The activity was not found.";

			currentActivity = new MesaActivity();
			currentActivity.Populate(mesaObject);
			newAllDay = false;
			this.Text = ActivityKindName(currentActivity.SubType) + ": " + currentActivity.Subject;
			FillTypes(currentActivity.SubType);
			txtSubject.Text = currentActivity.Subject;
			DateTime start = currentActivity.StartDateTime;
			if (start == DateTime.MinValue)
				start = DateTime.Now;
			DateTime end = currentActivity.EndDateTime;
			if (end < start)
				end = start;
			SetTimes(start, end, isAppointment && currentActivity.AllDayEvent);
			OnShowActivity(currentActivity);

			scheduledFor = mesaApiUi.GetRelatedList(activityId) ?? new LookupData();
			FillScheduledFor();

			return ShowAndSave(owner, ref dlgResult, ref dr);
		}

		/// <summary>
		/// True while a new activity is shown that was asked for as an all-day appointment.
		/// </summary>
		protected bool NewAllDay
		{
			get { return newAllDay; }
		}

		/// <summary>
		/// True when start and end are whole days (an all-day appointment).
		/// </summary>
		protected virtual bool DatesOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Shows the form's own part of the activity (the appointment's all-day flag, the task's completion).
		/// </summary>
		protected virtual void OnShowActivity(MesaActivity activity)
		{
		}

		/// <summary>
		/// Writes the form's own part into the activity before it is saved.
		/// </summary>
		protected virtual void OnSaveActivity(MesaActivity activity)
		{
		}

		/// <summary>
		/// Shows only the date of start and end (an all-day appointment) or date and time.
		/// </summary>
		protected void ShowDatesOnly(bool datesOnly)
		{
			string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			if (!datesOnly)
				format += " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
			dtpStart.CustomFormat = format;
			dtpEnd.CustomFormat = format;
		}

		private string ActivityKindName(int subType)
		{
			string name = mesaApiUi.Schema == null ? string.Empty : mesaApiUi.Schema.SubTypeNameGet(MesaTypesBase.Activity, subType);
			if (string.IsNullOrEmpty(name))
				name = isAppointment ? "Appointment" : "Task";
			return name;
		}

		/// <summary>
		/// Lists the subtypes of this form's class: Appointment and those below it, or every other one.
		/// </summary>
		private void FillTypes(int subType)
		{
			cboType.Items.Clear();
			subTypes.Clear();
			if (mesaApiUi.Schema != null)
			{
				foreach (SchemaSubType st in mesaApiUi.Schema.SubTypeArrayGet(MesaTypesBase.Activity, -1, MesaSchema.SubTypeDepth.GetSelfAndChildren, true))
				{
					if (MesaActivityWorker.ActivitySubTypeIsAppointmentType(mesaApiUi, st.Id) == isAppointment)
					{
						subTypes.Add(st);
						cboType.Items.Add(st.Name);
					}
				}
			}
			int index = subTypes.FindIndex(st => st.Id == subType);
			if (index < 0)
			{
				// A subtype the schema does not list is kept under its number.
				subTypes.Add(new SchemaSubType { ObjectType = MesaTypesBase.Activity, Id = subType, Name = ActivityKindName(subType) });
				index = cboType.Items.Add(ActivityKindName(subType));
			}
			cboType.SelectedIndex = index;
		}

		private void SetTimes(DateTime start, DateTime end, bool allDay)
		{
			ShowDatesOnly(allDay);
			if (allDay)
			{
				// An all-day event ends at midnight after its last day; the dialog shows that last day.
				start = start.Date;
				if (end.TimeOfDay == TimeSpan.Zero && end.Date > start)
					end = end.AddDays(-1);
			}
			dtpStart.Value = ClampDate(start);
			dtpEnd.Value = ClampDate(end);
		}

		private static DateTime ClampDate(DateTime value)
		{
			if (value < DateTimePicker.MinimumDateTime)
				return DateTimePicker.MinimumDateTime;
			if (value > DateTimePicker.MaximumDateTime)
				return DateTimePicker.MaximumDateTime;
			return value;
		}

		private void FillScheduledFor()
		{
			lstScheduledFor.Items.Clear();
			for (int i = 0; i < scheduledFor.Count; i++)
			{
				lstScheduledFor.Items.Add(scheduledFor[i].Name);
			}
		}

		private string ShowAndSave(IWin32Window owner, ref DialogResult dlgResult, ref DataRow dr)
		{
			saveError = string.Empty;
			dlgResult = owner == null ? this.ShowDialog() : this.ShowDialog(owner);
			if (saveError.Length > 0)
			{
				dlgResult = DialogResult.Cancel;
				return saveError;
			}
			if (dlgResult == DialogResult.OK && dr != null)
			{
				return currentActivity.ActivityToDataRow(ref dr, false);
			}
			return string.Empty;
		}

		/// <summary>
		/// Creates the activity when it has no record yet, then writes subject, type, times and the form's own
		/// part and saves it. A new activity is linked to the records it is scheduled for and gets the default reminder.
		/// </summary>
		private string SaveActivity()
		{
			string subject = txtSubject.Text.Trim();
			int subType = cboType.SelectedIndex >= 0 ? subTypes[cboType.SelectedIndex].Id : 0;
			bool isNew = currentActivity.mesaObj == null;

			if (isNew)
			{
				Guid activityId = Guid.Empty;
				mesaApiUi.MesaObjectInsertUpdate(MesaTypesBase.Activity, subject, ref activityId, subType);
				if (activityId == Guid.Empty)
					return "The activity could not be created.";
				MesaObject mesaObject = null;
				string getErr = mesaApiUi.MesaObjectGet(activityId, ref mesaObject);
				if (getErr.Length > 0)
					return getErr;
				currentActivity.Populate(mesaObject ?? new MesaObject(activityId, subject, MesaTypesBase.Activity, subType));
			}

			currentActivity.Subject = subject;
			currentActivity.SubType = subType;
			currentActivity.StartDateTime = dtpStart.Value;
			currentActivity.EndDateTime = dtpEnd.Value;
			OnSaveActivity(currentActivity);

			MesaObject toSave = currentActivity.mesaObj;
			string err = mesaApiUi.MesaObjectSave(ref toSave);
			currentActivity.Populate(toSave);
			if (err.Length > 0)
				return err;

			if (isNew)
			{
				for (int i = 0; i < scheduledFor.Count; i++)
				{
					NameGuidType item = scheduledFor[i];
					if (item == null || item.GuidId == Guid.Empty)
						continue;
					err = mesaApiUi.MesaObjectRelate(currentActivity.ObjectId, item.GuidId, true);
					if (err.Length > 0)
						return err;
				}
				return SetDefaultReminder(currentActivity);
			}
			return string.Empty;
		}

		/// <summary>
		/// Gives a new activity the user's default reminder of the calendar options when reminders pop up
		/// (Calendar/PopupReminder): an appointment the time before its start (Calendar/AppointmentReminder), a task
		/// the time of day on its due date (Calendar/TaskReminder). Returns the error text, empty on success.
		/// </summary>
		internal string SetDefaultReminder(MesaActivity activity)
		{
			if (!MesaUtilsBase.ParseBoolean(mesaApiUi.RegistryGetKeyValue("Calendar", "PopupReminder"), false))
				return string.Empty;
			TimeSpan defaultReminder = MesaUtilsBase.ParseTimeSpan(mesaApiUi.RegistryGetKeyValue("Calendar", isAppointment ? "AppointmentReminder" : "TaskReminder"));
			if (defaultReminder == TimeSpan.MinValue)
				return string.Empty;
			DateTime reminder = isAppointment ? activity.StartDateTime - defaultReminder : activity.EndDateTime.Date + defaultReminder;
			return mesaApiUi.ActivityRemindersSetNextReminder(activity.ObjectId.ToString(), reminder.ToUniversalTime());
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (txtSubject.Text.Trim().Length == 0)
			{
				MesaUtils.ShowErrMsg("Please enter a subject for the activity.");
				this.DialogResult = DialogResult.None;
				return;
			}
			if (DatesOnly ? dtpEnd.Value.Date < dtpStart.Value.Date : dtpEnd.Value < dtpStart.Value)
			{
				MesaUtils.ShowErrMsg("The end of the activity lies before its start.");
				this.DialogResult = DialogResult.None;
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				saveError = SaveActivity();
			}
			catch (Exception ex)
			{
				saveError = ex.Message;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.lblSubject = new Label();
			this.txtSubject = new TextBox();
			this.lblType = new Label();
			this.cboType = new ComboBox();
			this.lblStart = new Label();
			this.dtpStart = new DateTimePicker();
			this.lblEnd = new Label();
			this.dtpEnd = new DateTimePicker();
			this.chkOption = new CheckBox();
			this.lblScheduledFor = new Label();
			this.lstScheduledFor = new ListBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblSubject.Text = "Subject:";
			this.lblSubject.Location = new Point(12, 15);
			this.lblSubject.Size = new Size(90, 20);
			this.txtSubject.Location = new Point(108, 12);
			this.txtSubject.Size = new Size(300, 20);
			this.txtSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			this.lblType.Text = "Type:";
			this.lblType.Location = new Point(12, 43);
			this.lblType.Size = new Size(90, 20);
			this.cboType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboType.Location = new Point(108, 40);
			this.cboType.Size = new Size(200, 21);

			this.lblStart.Text = "Start:";
			this.lblStart.Location = new Point(12, 71);
			this.lblStart.Size = new Size(90, 20);
			this.dtpStart.Format = DateTimePickerFormat.Custom;
			this.dtpStart.Location = new Point(108, 68);
			this.dtpStart.Size = new Size(200, 20);

			this.lblEnd.Text = this.isAppointment ? "End:" : "Due:";
			this.lblEnd.Location = new Point(12, 99);
			this.lblEnd.Size = new Size(90, 20);
			this.dtpEnd.Format = DateTimePickerFormat.Custom;
			this.dtpEnd.Location = new Point(108, 96);
			this.dtpEnd.Size = new Size(200, 20);

			this.chkOption.Location = new Point(108, 124);
			this.chkOption.Size = new Size(200, 20);

			this.lblScheduledFor.Text = "Regarding:";
			this.lblScheduledFor.Location = new Point(12, 152);
			this.lblScheduledFor.Size = new Size(90, 20);
			this.lstScheduledFor.Location = new Point(108, 152);
			this.lstScheduledFor.Size = new Size(300, 82);
			this.lstScheduledFor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.btnOK.Text = "OK";
			this.btnOK.Location = new Point(252, 246);
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(333, 246);
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(420, 281);
			this.Controls.AddRange(new Control[] { this.lblSubject, this.txtSubject, this.lblType, this.cboType,
				this.lblStart, this.dtpStart, this.lblEnd, this.dtpEnd, this.chkOption, this.lblScheduledFor,
				this.lstScheduledFor, this.btnOK, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimumSize = new Size(436, 320);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
