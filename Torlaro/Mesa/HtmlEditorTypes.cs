using System;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>The HTML font sizes 1 to 7 of the editor; NA when the document is not ready or mixed.</summary>
	public enum FontSize
	{
		NA,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven
	}

	/// <summary>The editor document's readyState; Closed once its form is closing.</summary>
	public enum ReadyState
	{
		Uninitialized,
		Loading,
		Loaded,
		Interactive,
		Complete,
		Closed
	}

	/// <summary>What the editor's selection holds.</summary>
	public enum SelectionType
	{
		None,
		Text,
		Control
	}

	public delegate void SaveTemplateEventHandler(object sender, SaveTemplateEventArgs e);

	/// <summary>The template HtmlEditorCtrl asks its owner to save, and how.</summary>
	public class SaveTemplateEventArgs : EventArgs
	{
		public SaveTemplateEventArgs(MergeTemplateInfo templateInfo)
		{
			TemplateInfo = templateInfo;
		}

		public MergeTemplateInfo TemplateInfo { get; private set; }
		public SaveType Type { get; set; }
	}

	/// <summary>
	/// Save As for a merge template: asks for the name and description, then saves the template on the
	/// server; on success the template carries the id the server gave it.
	/// </summary>
	public class SaveTemplateView : Form
	{
		private MesaApiUi _mesaApiUi;
		private MergeTemplateInfo _templateInfo;
		private TextBox txtName = new TextBox();
		private TextBox txtDescription = new TextBox();

		public SaveTemplateView(MesaApiUi mesaApiUi, MergeTemplateInfo templateInfo)
		{
			_mesaApiUi = mesaApiUi;
			_templateInfo = templateInfo;

			Text = "Save Template As";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);

			Label lblName = new Label { Text = "Name", AutoSize = true, Location = new Point(12, 15) };
			Label lblDescription = new Label { Text = "Description", AutoSize = true, Location = new Point(12, 45) };
			txtName.SetBounds(90, 12, 258, 21);
			txtName.Text = templateInfo.Name;
			txtDescription.SetBounds(90, 42, 258, 21);
			txtDescription.Text = templateInfo.Description;

			Button ok = new Button { Text = "Save" };
			ok.SetBounds(192, 95, 75, 23);
			ok.Click += OnSave;
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(273, 95, 75, 23);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { lblName, lblDescription, txtName, txtDescription, ok, cancel });
		}

		private void OnSave(object sender, EventArgs e)
		{
			string name = txtName.Text.Trim();
			if (name.Length == 0)
			{
				MesaUtils.ShowInfoMsg("Please enter a name for the template.");
				return;
			}
			_templateInfo.Name = name;
			_templateInfo.Description = txtDescription.Text.Trim();
			int templateId = _mesaApiUi.MailMergeSaveTemplate(_templateInfo);
			if (templateId < 0)
			{
				MesaUtils.ShowInfoMsg("The template could not be saved.");
				return;
			}
			_templateInfo.TemplateID = templateId;
			DialogResult = DialogResult.OK;
		}
	}
}
