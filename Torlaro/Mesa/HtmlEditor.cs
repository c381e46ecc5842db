using System;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The letter writer: a window over HtmlEditorCtrl, optionally opened on merged text. Templates
	/// the editor asks to save go to the server; a new one is named first.
	/// </summary>
	public class HtmlEditor : Form
	{
		private HtmlEditorCtrl editor = new HtmlEditorCtrl();
		private string initialHtml;
		private bool closing;

		public HtmlEditor()
			: this(string.Empty)
		{
		}

		/// <param name="html">The text to open with; empty for a blank letter.</param>
		public HtmlEditor(string html)
		{
			initialHtml = html;
			Text = "Letter";
			ClientSize = new Size(800, 600);
			StartPosition = FormStartPosition.CenterParent;
			editor.Dock = DockStyle.Fill;
			Controls.Add(editor);
			editor.SaveTemplate += new SaveTemplateEventHandler(editor_SaveTemplate);
			Load += new EventHandler(HtmlEditor_Load);
		}

		public MesaApiUi MesaApiUi
		{
			get { return editor.MesaApiUi; }
			set { editor.MesaApiUi = value; }
		}

		/// <summary>Whether the editor follows the user's single line spacing setting.</summary>
		public bool UserSingleLineSetting
		{
			get { return editor.UserSingleLineSetting; }
			set { editor.UserSingleLineSetting = value; }
		}

		public bool HideFieldStyleSheet
		{
			get { return editor.HideFieldStyleSheet; }
			set { editor.HideFieldStyleSheet = value; }
		}

		private void HtmlEditor_Load(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(initialHtml))
			{
				editor.LoadHtml(initialHtml);
			}
		}

		private void editor_SaveTemplate(object sender, SaveTemplateEventArgs e)
		{
			MergeTemplateInfo template = e.TemplateInfo;
			if (template.TemplateID < 0 || e.Type == SaveType.SaveAs)
			{
				// A template the server doesn't have yet needs a name; the dialog saves it.
				using (SaveTemplateView dlg = new SaveTemplateView(MesaApiUi, template))
				{
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
				}
			}
			else if (MesaApiUi.MailMergeSaveTemplate(template) < 0)
			{
				MesaUtils.ShowErrMsg("The template could not be saved.");
				return;
			}

			Text = string.Format("Letter - {0}", template.Name);
			if (!closing)
			{
				editor.ReloadTemplate();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			closing = true;
			if (!editor.CheckForSave())
			{
				closing = false;
				e.Cancel = true;
				return;
			}
			editor.FormClosing = true;
			base.OnFormClosing(e);
		}
	}
}
