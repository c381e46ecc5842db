using System;
using System.Data;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Creates activities through their edit dialogs: an appointment subtype (Appointment or one below it)
	/// opens the appointment form, every other subtype the task form.
	/// </summary>
	public class MesaActivityWorker
	{
		/// <summary>
		/// True when the activity subtype is the Appointment subtype or lies below it.
		/// </summary>
		public static bool ActivitySubTypeIsAppointmentType(MesaApiUi mesaApiUi, int subType)
		{
			int appointment = (int)MesaSchema.ReservedSubType.Appointment;
			if (subType == appointment)
				return true;
			if (mesaApiUi == null || mesaApiUi.Schema == null)
				return false;
			return mesaApiUi.Schema.IsChildSubType(MesaTypesBase.Activity, appointment, subType);
		}

		/// <summary>
		/// Opens the new-activity dialog for the subtype. startDateTime and endDateTime are DateTimes or null;
		/// without them the activity starts now and lasts one hour. dlgResult is the dialog's result and dr the
		/// row given (or, when null, made) for the new activity. Returns the error text, empty on success.
		/// </summary>
		public string NewActivity(IWin32Window owner, MesaApiUi mesaApiUi, int subType, object startDateTime, object endDateTime,
			ref DialogResult dlgResult, ref DataRow dr)
		{
			dlgResult = DialogResult.Cancel;
			if (mesaApiUi == null || !mesaApiUi.LoggedIn)
				return "Not logged into a Mesa server.";

			DateTime start = startDateTime is DateTime ? (DateTime)startDateTime : DateTime.Now;
			DateTime end = endDateTime is DateTime ? (DateTime)endDateTime : start.AddHours(1);
			if (end < start)
				end = start;

			MesaActivityBaseForm activityForm;
			if (ActivitySubTypeIsAppointmentType(mesaApiUi, subType))
				activityForm = new MesaAppointmentForm(mesaApiUi);
			else
				activityForm = new MesaTaskForm(mesaApiUi);

			using (activityForm)
			{
				return activityForm.NewActivity(owner, subType, start, end, ref dlgResult, ref dr);
			}
		}
	}
}
