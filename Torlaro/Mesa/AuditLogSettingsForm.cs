using System;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Maintenance of the change log: clears the entries logged before a chosen date.
	/// </summary>
	public class AuditLogSettingsForm : Form
	{
		private MesaApiUi mesaApiUi;
		private DateTimePicker dtClearBefore = new DateTimePicker { Format = DateTimePickerFormat.Short };
		private Button btnClear = new Button { Text = "Clear Log" };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };

		public AuditLogSettingsForm()
		{
			InitializeComponent();
		}

		public void Initialize(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			// A year of history is kept unless the user picks another date.
			dtClearBefore.Value = DateTime.Today.AddYears(-1);
		}

		private void InitializeComponent()
		{
			Text = "Modification Log Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 100);

			Controls.Add(new Label { Text = "Clear the entries logged before", AutoSize = true, Location = new Point(12, 18) });
			dtClearBefore.SetBounds(200, 14, 128, 21);
			btnClear.SetBounds(172, 62, 75, 25);
			btnClose.SetBounds(253, 62, 75, 25);
			btnClear.Click += new EventHandler(btnClear_Click);
			Controls.AddRange(new Control[] { dtClearBefore, btnClear, btnClose });
			CancelButton = btnClose;
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			DateTime maxDate = dtClearBefore.Value.Date;
			if (MesaUtils.ShowMsgBoxQuestionYesNo(string.Format("Clear every modification log entry before {0:d}? This cannot be undone.", maxDate), this) != DialogResult.Yes)
				return;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The server stores times in UTC, as the log filters send them.
				mesaApiUi.AuditLogClearLog(maxDate.ToUniversalTime());
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
