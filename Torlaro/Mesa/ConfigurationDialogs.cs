/*
 * Two small option dialogs that keep their choices in the user's settings through MesaApiUi. Each
 * reads the stored values, then on OK writes them back with SetUserSetting followed by
 * SaveUserSettings. It closes with DialogResult.OK only if saving returned no error; otherwise it
 * shows the message and stays open. NotificationsForm reads its two texts in its constructor,
 * while Form_RollOverOptions2 fills its list only when Init is called, so Init must run before
 * that form is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The format of the user's e-mail notifications: the subject and the body, each a text with
	/// the fields [Subject], [Start], [End], [Location] and [Regarding] filled in, kept in the
	/// user's settings.
	/// </summary>
	public class NotificationsForm : Form
	{
		/// <summary>
		/// These are the setting keys, plus the texts used when a setting is missing or empty; the
		/// Default button restores the same texts.
		/// </summary>
		internal const string SubjectSetting = "NotificationSubjectFormat";
		internal const string BodySetting = "NotificationBodyFormat";
		internal const string DefaultSubject = "[Subject]";
		internal const string DefaultBody = "[Subject]\r\nWhen: [Start] - [End]\r\nWhere: [Location]\r\nRegarding: [Regarding]";

		private readonly MesaApiUi _mesaApiUi;
		private TextBox txtSubject;
		private TextBox txtBody;

		public NotificationsForm(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;

			Label lblSubject = new Label { Text = "Subject:", Location = new Point(12, 15), AutoSize = true };
			txtSubject = new TextBox { Location = new Point(80, 12), Width = 330 };
			Label lblBody = new Label { Text = "Body:", Location = new Point(12, 43), AutoSize = true };
			txtBody = new TextBox { Location = new Point(80, 40), Size = new Size(330, 150), Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
			Label lblFields = new Label { Text = "Fields: [Subject] [Start] [End] [Location] [Regarding]", Location = new Point(80, 196), AutoSize = true };
			Button btnDefault = new Button { Text = "Default", Location = new Point(12, 225), Width = 75 };
			// OK has no DialogResult of its own, so the form closes only when Save succeeds.
			Button btnOK = new Button { Text = "OK", Location = new Point(254, 225), Width = 75 };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(335, 225), Width = 75 };
			btnDefault.Click += (s, e) => { txtSubject.Text = DefaultSubject; txtBody.Text = DefaultBody; };
			btnOK.Click += (s, e) => Save();

			Text = "E-mail Notifications";
			ClientSize = new Size(422, 260);
			Controls.AddRange(new Control[] { lblSubject, txtSubject, lblBody, txtBody, lblFields, btnDefault, btnOK, btnCancel });
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			txtSubject.Text = ReadSetting(SubjectSetting, DefaultSubject);
			txtBody.Text = ReadSetting(BodySetting, DefaultBody);
		}

		private string ReadSetting(string key, string defaultValue)
		{
			string value = string.Empty;
			// Falls back to the default both when the setting cannot be read and when it is stored
			// as empty, so a saved empty text reopens as the default.
			return _mesaApiUi.GetUserSetting(key, ref value) && !string.IsNullOrEmpty(value) ? value : defaultValue;
		}

		private void Save()
		{
			// Both values are staged before the single SaveUserSettings call, whose non-empty
			// return is treated as an error message.
			_mesaApiUi.SetUserSetting(SubjectSetting, txtSubject.Text);
			_mesaApiUi.SetUserSetting(BodySetting, txtBody.Text);
			string error = _mesaApiUi.SaveUserSettings();
			if (!string.IsNullOrEmpty(error))
			{
				MesaUtils.ShowErrMsg(error);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}

	/// <summary>
	/// Which activity types roll forward to today when left open in the past: one box per activity
	/// subtype, kept in the user's settings as the list of the checked subtype ids.
	/// </summary>
	public class Form_RollOverOptions2 : Form
	{
		/// <summary>
		/// The value is stored as subtype ids joined by commas, for example "3,7".
		/// </summary>
		internal const string RollOverSetting = "RollOverSubTypes";

		private readonly MesaApiUi _mesaApiUi;
		private CheckedListBox lstSubTypes;

		public Form_RollOverOptions2(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;

			Label lblInfo = new Label { Text = "Roll these activity types forward to today:", Location = new Point(12, 12), AutoSize = true };
			lstSubTypes = new CheckedListBox { Location = new Point(12, 34), Size = new Size(300, 200), CheckOnClick = true };
			Button btnOK = new Button { Text = "OK", Location = new Point(156, 244), Width = 75 };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(237, 244), Width = 75 };
			btnOK.Click += (s, e) => Save();

			Text = "Rollover Options";
			ClientSize = new Size(324, 279);
			Controls.AddRange(new Control[] { lblInfo, lstSubTypes, btnOK, btnCancel });
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>Lists the activity subtypes, the saved ones checked.</summary>
		public void Init()
		{
			string saved = string.Empty;
			// The read's result is not checked, so an unread or empty setting yields no ids and
			// nothing checked. RemoveEmptyEntries drops empty pieces left by stray commas.
			_mesaApiUi.GetUserSetting(RollOverSetting, ref saved);
			List<string> checkedIds = new List<string>((saved ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

			lstSubTypes.Items.Clear();
			// Without a loaded schema the list stays empty, and OK then saves an empty setting.
			if (MesaSchema.Instance != null)
			{
				foreach (SchemaSubType subType in MesaSchema.Instance.SubTypeArrayGet(MesaTypesBase.Activity, MesaSchema.SubTypeDepth.Leaves, true))
				{
					// Ids are matched as strings, in the Id.ToString() form that Save writes. Each
					// item carries its subtype id so that Save can read it back.
					lstSubTypes.Items.Add(new NameGuidType(subType.Name, MesaTypesBase.Activity) { SubType = subType.Id }, checkedIds.Contains(subType.Id.ToString()));
				}
			}
			lstSubTypes.DisplayMember = "Name";
		}

		private void Save()
		{
			List<string> ids = new List<string>();
			// Only checked items are saved. Unchecking everything stores an empty string, which
			// Init reads as nothing checked.
			foreach (NameGuidType item in lstSubTypes.CheckedItems)
			{
				ids.Add(item.SubType.ToString());
			}
			_mesaApiUi.SetUserSetting(RollOverSetting, string.Join(",", ids.ToArray()));
			string error = _mesaApiUi.SaveUserSettings();
			if (!string.IsNullOrEmpty(error))
			{
				MesaUtils.ShowErrMsg(error);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
