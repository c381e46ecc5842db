using System;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The activity dialog of appointments: start and end with their times, or whole days when the
	/// appointment is an all-day event.
	/// </summary>
	public class MesaAppointmentForm : MesaActivityBaseForm
	{
		public MesaAppointmentForm(MesaApiUi mesaApiUi)
			: base(mesaApiUi, true)
		{
			this.chkOption.Text = "All day event";
			this.chkOption.CheckedChanged += new EventHandler(this.chkOption_CheckedChanged);
		}

		protected override bool DatesOnly
		{
			get { return this.chkOption.Checked; }
		}

		protected override void OnShowActivity(MesaActivity activity)
		{
			this.chkOption.Checked = activity.mesaObj != null ? activity.AllDayEvent : NewAllDay;
			ShowDatesOnly(this.chkOption.Checked);
		}

		protected override void OnSaveActivity(MesaActivity activity)
		{
			activity.AllDayEvent = this.chkOption.Checked;
			if (this.chkOption.Checked)
			{
				// An all-day event runs from the start of its first day to midnight after its last (the day shown).
				DateTime start = activity.StartDateTime.Date;
				DateTime end = activity.EndDateTime.Date.AddDays(1);
				activity.StartDateTime = start;
				activity.EndDateTime = end;
			}
		}

		private void chkOption_CheckedChanged(object sender, EventArgs e)
		{
			ShowDatesOnly(this.chkOption.Checked);
		}
	}
}
