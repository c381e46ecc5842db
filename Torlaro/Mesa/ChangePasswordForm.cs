using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Changes the signed-in user's password: the old password is checked by the server, the new one
	/// is typed twice and must match the server's password rule when one is set.
	/// </summary>
	public class ChangePasswordForm : Form
	{
		private MesaApiUi mesaApiUi;
		private TextBox txtOld = new TextBox { UseSystemPasswordChar = true };
		private TextBox txtNew = new TextBox { UseSystemPasswordChar = true };
		private TextBox txtConfirm = new TextBox { UseSystemPasswordChar = true };
		private Button btnOK = new Button { Text = "OK" };
		private Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public ChangePasswordForm(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Text = "Change Password";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(330, 150);

			string[] labels = { "Old password", "New password", "Confirm password" };
			TextBox[] boxes = { txtOld, txtNew, txtConfirm };
			for (int i = 0; i < boxes.Length; i++)
			{
				Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new Point(12, 15 + i * 30) });
				boxes[i].SetBounds(130, 12 + i * 30, 186, 21);
				Controls.Add(boxes[i]);
			}
			btnOK.SetBounds(160, 112, 75, 25);
			btnCancel.SetBounds(241, 112, 75, 25);
			btnOK.Click += new EventHandler(btnOK_Click);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (txtNew.Text != txtConfirm.Text)
			{
				MesaUtils.ShowErrMsg("The new password and its confirmation do not match.");
				return;
			}
			if (!MatchesPasswordRule(txtNew.Text))
			{
				return;
			}

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// The server checks the old password before it stores the new one.
				mesaApiUi.ChangePassword(txtOld.Text, txtNew.Text);
				MesaUtils.ShowInfoMsg("The password has been changed.");
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				MesaUtils.ShowErrMsg(ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// The rule of the server setting PasswordValidationRegex, as the user administration checks it;
		/// no setting (or none readable) means any password.
		/// </summary>
		private bool MatchesPasswordRule(string password)
		{
			string rule = string.Empty;
			string description = string.Empty;
			try
			{
				rule = global::MesaApi.OutlookRequestManager.Instance.GetServerSetting("PasswordValidationRegex");
				description = global::MesaApi.OutlookRequestManager.Instance.GetServerSetting("PasswordValidationDescription");
			}
			catch (Exception ex)
			{
				global::MesaApi.AddinExceptionHandler.HandleException(ex, true, Guid.Empty, "ChangePasswordForm MatchesPasswordRule", null);
			}

			if (string.IsNullOrEmpty(rule) || Regex.IsMatch(password, rule))
			{
				return true;
			}
			MesaUtils.ShowInfoMsg("Password does not match following requirements. " + Regex.Replace(description ?? string.Empty, "<.*?>", "\n"));
			return false;
		}
	}
}
