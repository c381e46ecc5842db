// The import wizard's "Save As" dialog of a settings file: name, description, public.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa.CBImportWizard
{
	/// <summary>
	/// Asks for the name, description and public flag of a settings file being saved; OK needs a name.
	/// </summary>
	public class SaveSettingsFileDialog : Form
	{
		private readonly TextBox txtName = new TextBox();
		private readonly TextBox txtDescription = new TextBox();
		private readonly CheckBox chkPublic = new CheckBox();
		private readonly Button btnOK = new Button();
		private readonly Button btnCancel = new Button();

		public SaveSettingsFileDialog()
		{
			Text = "Save Import Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 190);
			Controls.Add(new Label { Text = "Name:", Bounds = new Rectangle(12, 15, 80, 20) });
			txtName.Bounds = new Rectangle(95, 12, 250, 22);
			// MaxLength limits what the user can type, not text set in code.
			txtName.MaxLength = 100;
			Controls.Add(new Label { Text = "Description:", Bounds = new Rectangle(12, 45, 80, 20) });
			txtDescription.Bounds = new Rectangle(95, 42, 250, 60);
			txtDescription.Multiline = true;
			txtDescription.MaxLength = 250;
			chkPublic.Text = "Available to all users";
			chkPublic.Bounds = new Rectangle(95, 110, 250, 22);
			btnOK.Text = "OK";
			btnOK.Bounds = new Rectangle(189, 150, 75, 25);
			// Clicking OK closes the modal dialog with this result without any click handler; the
			// caller then reads the properties below.
			btnOK.DialogResult = DialogResult.OK;
			// Starts disabled because the TextChanged handler below is the only thing that enables
			// it, so an empty name cannot be confirmed with the button.
			btnOK.Enabled = false;
			btnCancel.Text = "Cancel";
			btnCancel.Bounds = new Rectangle(270, 150, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			// Because of the trim, a whitespace-only name such as "   " keeps OK disabled, while "
			// A " enables it.
			txtName.TextChanged += delegate { btnOK.Enabled = txtName.Text.Trim().Length > 0; };
			Controls.AddRange(new Control[] { txtName, txtDescription, chkPublic, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		public string SettingsName
		{
			// Trimmed the same way as the enabling check, so "  Report " is returned as "Report".
			get { return txtName.Text.Trim(); }
		}

		public string Settings_Description
		{
			// Also trimmed; it may be empty, as nothing requires a description.
			get { return txtDescription.Text.Trim(); }
		}

		public bool SettingsPublic
		{
			get { return chkPublic.Checked; }
		}
	}
}
