/*
 * A modal dialog for one report's details. The constructor lays out the controls, and
 * ShowDialog(mesaApiUi, info) loads the given ReportInfo, works out the read-only state and shows
 * the dialog. OnOk then writes the edits back into that same ReportInfo object. The inherited
 * parameterless ShowDialog leaves _info null, so OK then saves nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaTec;
using Mesa;

namespace GaldaBex
{
	/// <summary>
	/// Edits a report's name, section, description and its public and protected flags. A report
	/// that is canned, or protected by another user, is shown read-only (ReadOnly), except when
	/// the dialog names a new report (Save As).
	/// </summary>
	public class ReportInfoForm : Form
	{
		/// <summary>
		/// A user whose id equals this Guid is not blocked by another user's protection.
		/// </summary>
		private static readonly Guid PublicUserGuid = new Guid("A3F13D51-9F5A-4088-BF5E-F701CD31BC59");
		private readonly bool _newReport;
		private readonly TextBox _name = new TextBox();
		private readonly TextBox _section = new TextBox();
		private readonly TextBox _description = new TextBox();
		private readonly CheckBox _public = new CheckBox();
		private readonly CheckBox _protected = new CheckBox();
		private readonly Button _ok = new Button();
		private bool _readOnly;

		public ReportInfoForm(bool newReport)
		{
			_newReport = newReport;
			Text = newReport ? "Save Report As" : "Report Information";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 230);
			AddRow("&Name:", _name, 12);
			AddRow("&Section:", _section, 40);
			AddRow("&Description:", _description, 68);
			_description.Multiline = true;
			_description.Height = 60;
			_public.Text = "&Public (all users can run it)";
			_public.SetBounds(100, 136, 260, 20);
			_protected.Text = "P&rotected (only its author can change it)";
			_protected.SetBounds(100, 160, 260, 20);
			_ok.Text = "OK";
			_ok.DialogResult = DialogResult.OK;
			_ok.SetBounds(212, 195, 75, 23);
			_ok.Click += OnOk;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(293, 195, 75, 23);
			Controls.AddRange(new Control[] { _public, _protected, _ok, cancel });
			AcceptButton = _ok;
			CancelButton = cancel;
		}

		private void AddRow(string caption, TextBox box, int top)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(12, top + 3, 85, 20);
			box.SetBounds(100, top, 268, 20);
			Controls.Add(label);
			Controls.Add(box);
		}

		/// <summary>True when the report may not be changed by this user.</summary>
		public bool ReadOnly
		{
			get { return _readOnly; }
		}

		private ReportInfo _info;

		public DialogResult ShowDialog(MesaApiUi mesaApiUi, ReportInfo info)
		{
			_info = info;
			Guid me = mesaApiUi.MyInformation.UserId;
			// New reports are never read-only. Otherwise, a canned report is always read-only, and
			// so is a protected report whose author is someone else, unless the current user is
			// PublicUserGuid.
			_readOnly = !_newReport && (info.Canned || (info.Protected && info.CreatedBy != me && me != PublicUserGuid));
			_name.Text = info.Name;
			_section.Text = info.Section;
			_description.Text = info.Description;
			_public.Checked = info.Public;
			_protected.Checked = info.Protected;
			// Only the form's direct children are visited, which covers every text box and check
			// box, since all of them are added straight to Controls.
			foreach (Control control in Controls)
			{
				if (control is TextBox) ((TextBox)control).ReadOnly = _readOnly;
				if (control is CheckBox) control.Enabled = !_readOnly;
			}
			return ShowDialog();
		}

		private void OnOk(object sender, EventArgs e)
		{
			// A read-only dialog still closes with OK, but it writes nothing back.
			if (_readOnly || _info == null) return;
			if (_name.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "The report needs a name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Resetting DialogResult to None keeps the dialog open, even though the OK
				// button's own result is OK.
				DialogResult = DialogResult.None;
				return;
			}
			_info.Name = _name.Text.Trim();
			// A blank or whitespace-only section falls back to "User Defined".
			_info.Section = _section.Text.Trim().Length == 0 ? "User Defined" : _section.Text.Trim();
			// The description is stored as typed, not trimmed as the name and section are.
			_info.Description = _description.Text;
			_info.Public = _public.Checked;
			_info.Protected = _protected.Checked;
		}
	}
}
