using System;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// The activity dialog of tasks (every activity that is not an appointment): start, due date and whether
	/// the task is completed.
	/// </summary>
	public class MesaTaskForm : MesaActivityBaseForm
	{
		public MesaTaskForm(MesaApiUi mesaApiUi)
			: base(mesaApiUi, false)
		{
			this.chkOption.Text = "Completed";
		}

		protected override void OnShowActivity(MesaActivity activity)
		{
			this.chkOption.Checked = activity.mesaObj != null && activity.CompletionDate != DateTime.MinValue;
		}

		protected override void OnSaveActivity(MesaActivity activity)
		{
			bool completed = activity.CompletionDate != DateTime.MinValue;
			// A completed task keeps the date it was completed on; one completed now is stamped now.
			if (this.chkOption.Checked && !completed)
				activity.CompletionDate = DateTime.Now;
			else if (!this.chkOption.Checked && completed)
				activity.CompletionDate = DateTime.MinValue;
		}
	}
}

