using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Writes and sends an e-mail through the server (MesaApi.SendEmailMessage): recipients, subject, body and
	/// attached files, which are uploaded as temporary mail attachments before sending. The message is linked to
	/// ObjectsToRelate and, when asked, to the recipients' records.
	/// </summary>
	public class EMailForm2 : Form
	{
		private MesaApiUi mesaApiUi;
		private List<Guid> objectsToRelate = new List<Guid>();
		private List<string> attachmentPaths = new List<string>();
		private string senderAddress = string.Empty;
		private string senderName = string.Empty;

		private Label lblFrom;
		private TextBox txtFrom;
		private Label lblTo;
		private TextBox txtTo;
		private Label lblCc;
		private TextBox txtCc;
		private Label lblBcc;
		private TextBox txtBcc;
		private Label lblSubject;
		private TextBox txtSubject;
		private Label lblAttachments;
		private ListBox lstAttachments;
		private Button btnAddAttachment;
		private Button btnRemoveAttachment;
		private HtmlEditorCtrl htmlBody;
		private CheckBox chkRelateRecipients;
		private Button btnSend;
		private Button btnCancel;

		public EMailForm2(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
			htmlBody.MesaApiUi = mesaApiUi;

			// The sender the user set in the configuration, else the user's own address.
			string address = string.Empty;
			string name = string.Empty;
			if (mesaApiUi != null)
			{
				mesaApiUi.GetUserSetting("SMTPFrom", ref address);
				mesaApiUi.GetUserSetting("SMTPName", ref name);
			}
			Models.UserData user = global::MesaApi.OutlookRequestManager.Instance.UserData;
			if (string.IsNullOrEmpty(address) && user != null)
			{
				address = user.EmailAddress;
				name = user.DisplayName;
			}
			SetSender(address, name);
		}

		/// <summary>
		/// The records the sent message is linked to.
		/// </summary>
		public List<Guid> ObjectsToRelate
		{
			get { return objectsToRelate; }
			set { objectsToRelate = value ?? new List<Guid>(); }
		}

		public string Subject
		{
			get { return txtSubject.Text; }
			set { txtSubject.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// The HTML of the message, as the server sends it.
		/// </summary>
		public string Body
		{
			get { return htmlBody.GetRawHtml(); }
			set { htmlBody.LoadHtml(value ?? string.Empty); }
		}

		/// <summary>
		/// The address and name the message is sent from; the server refuses a message without one.
		/// </summary>
		public void SetSender(string address, string name)
		{
			senderAddress = address ?? string.Empty;
			senderName = name ?? string.Empty;
			txtFrom.Text = new EmailRecipient(senderAddress, senderName, RecipientType.From).ToString();
		}

		/// <summary>
		/// Adds the recipient to the To, Cc or Bcc line its type names.
		/// </summary>
		public void AddRecipient(EmailRecipient recipient)
		{
			if (recipient == null || string.IsNullOrEmpty(recipient.Address))
				return;
			TextBox line = recipient.Type == RecipientType.Cc ? txtCc : recipient.Type == RecipientType.Bcc ? txtBcc : txtTo;
			if (line.Text.Trim().Length > 0)
				line.Text = line.Text.TrimEnd(' ', ';') + "; ";
			line.Text += recipient.ToString();
		}

		/// <summary>
		/// Attaches a local file.
		/// </summary>
		public void AddAttachment(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || attachmentPaths.Contains(filePath))
				return;
			attachmentPaths.Add(filePath);
			lstAttachments.Items.Add(Path.GetFileName(filePath));
		}

		/// <summary>
		/// The recipients of one line: "Name &lt;address&gt;" or a bare address, separated by ';' or ','.
		/// </summary>
		private static void ParseRecipients(string text, RecipientType type, RecipientCollection recipients)
		{
			foreach (string part in text.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string entry = part.Trim();
				if (entry.Length == 0)
					continue;
				string name = string.Empty;
				string address = entry;
				int open = entry.LastIndexOf('<');
				int close = entry.LastIndexOf('>');
				if (open >= 0 && close > open)
				{
					address = entry.Substring(open + 1, close - open - 1).Trim();
					name = entry.Substring(0, open).Trim().Trim('"');
				}
				recipients.Add(address, name, type);
			}
		}

		/// <summary>
		/// Uploads each attached file to the server's temporary mail storage.
		/// </summary>
		private AttachmentCollection UploadAttachments()
		{
			AttachmentCollection attachments = new AttachmentCollection();
			foreach (string path in attachmentPaths)
			{
				FileInfo info = new FileInfo(path);
				if (!info.Exists)
					throw new FileNotFoundException(string.Format("The attachment '{0}' was not found.", path), path);

				Guid uploadId = Guid.NewGuid();
				mesaApiUi.PrepareForFileUpload(ref uploadId);
				MesaFile file = new MesaFile();
				file.MesaObjId = uploadId;
				file.FileName = info.Name;
				file.FilePathAndName = info.FullName;
				file.FileSize = info.Length;
				uploadId = mesaApiUi.UploadFile(file, UploadFileType.TempMailAttachment);
				attachments.Add(new EmailAttachment(info.Name, uploadId));
			}
			return attachments;
		}

		private void btnSend_Click(object sender, EventArgs e)
		{
			RecipientCollection recipients = new RecipientCollection();
			ParseRecipients(txtTo.Text, RecipientType.To, recipients);
			ParseRecipients(txtCc.Text, RecipientType.Cc, recipients);
			ParseRecipients(txtBcc.Text, RecipientType.Bcc, recipients);
			if (recipients.Count == 0)
			{
				MesaUtils.ShowErrMsg("Please enter at least one recipient.");
				return;
			}

			string err;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				AttachmentCollection attachments = UploadAttachments();
				RelateAction relateAction = chkRelateRecipients.Checked ? RelateAction.RelateRecipients : RelateAction.RelateNone;
				err = mesaApiUi.SendEmailMessage(txtSubject.Text, Body, senderName, senderAddress, senderAddress,
					recipients, attachments, relateAction, objectsToRelate);
			}
			catch (Exception ex)
			{
				err = ex.Message;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			if (err.Length > 0)
			{
				MesaUtils.ShowFormatedErrMsg("Unable to send the e-mail.", err);
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnAddAttachment_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Multiselect = true;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					foreach (string path in dialog.FileNames)
						AddAttachment(path);
				}
			}
		}

		private void btnRemoveAttachment_Click(object sender, EventArgs e)
		{
			int index = lstAttachments.SelectedIndex;
			if (index >= 0)
			{
				attachmentPaths.RemoveAt(index);
				lstAttachments.Items.RemoveAt(index);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private static void PlaceLine(Label label, TextBox box, string text, int top)
		{
			label.Text = text;
			label.Location = new Point(12, top + 3);
			label.Size = new Size(70, 20);
			box.Location = new Point(88, top);
			box.Size = new Size(484, 20);
			box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		}

		private void InitializeComponent()
		{
			this.lblFrom = new Label();
			this.txtFrom = new TextBox();
			this.lblTo = new Label();
			this.txtTo = new TextBox();
			this.lblCc = new Label();
			this.txtCc = new TextBox();
			this.lblBcc = new Label();
			this.txtBcc = new TextBox();
			this.lblSubject = new Label();
			this.txtSubject = new TextBox();
			this.lblAttachments = new Label();
			this.lstAttachments = new ListBox();
			this.btnAddAttachment = new Button();
			this.btnRemoveAttachment = new Button();
			this.htmlBody = new HtmlEditorCtrl();
			this.chkRelateRecipients = new CheckBox();
			this.btnSend = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			PlaceLine(this.lblFrom, this.txtFrom, "From:", 12);
			this.txtFrom.ReadOnly = true;
			PlaceLine(this.lblTo, this.txtTo, "To:", 38);
			PlaceLine(this.lblCc, this.txtCc, "Cc:", 64);
			PlaceLine(this.lblBcc, this.txtBcc, "Bcc:", 90);
			PlaceLine(this.lblSubject, this.txtSubject, "Subject:", 116);

			this.lblAttachments.Text = "Attached:";
			this.lblAttachments.Location = new Point(12, 145);
			this.lblAttachments.Size = new Size(70, 20);
			this.lstAttachments.Location = new Point(88, 142);
			this.lstAttachments.Size = new Size(322, 43);
			this.lstAttachments.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.btnAddAttachment.Text = "Attach...";
			this.btnAddAttachment.Location = new Point(416, 142);
			this.btnAddAttachment.Size = new Size(75, 23);
			this.btnAddAttachment.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnAddAttachment.Click += new EventHandler(this.btnAddAttachment_Click);
			this.btnRemoveAttachment.Text = "Remove";
			this.btnRemoveAttachment.Location = new Point(497, 142);
			this.btnRemoveAttachment.Size = new Size(75, 23);
			this.btnRemoveAttachment.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnRemoveAttachment.Click += new EventHandler(this.btnRemoveAttachment_Click);

			// The editor's e-mail toolbar without its menu; a message is no template to save.
			this.htmlBody.HideMainMenu = true;
			this.htmlBody.HideFieldStyleSheet = true;
			this.htmlBody.ShowTool("mnuSaveToServer", false);
			this.htmlBody.Location = new Point(12, 194);
			this.htmlBody.Size = new Size(560, 230);
			this.htmlBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.chkRelateRecipients.Text = "Link the message to the recipients' records";
			this.chkRelateRecipients.Checked = true;
			this.chkRelateRecipients.Location = new Point(12, 434);
			this.chkRelateRecipients.Size = new Size(300, 20);
			this.chkRelateRecipients.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

			this.btnSend.Text = "Send";
			this.btnSend.Location = new Point(416, 432);
			this.btnSend.Size = new Size(75, 23);
			this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnSend.Click += new EventHandler(this.btnSend_Click);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Location = new Point(497, 432);
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.ClientSize = new Size(584, 467);
			this.Controls.AddRange(new Control[] { this.lblFrom, this.txtFrom, this.lblTo, this.txtTo, this.lblCc, this.txtCc,
				this.lblBcc, this.txtBcc, this.lblSubject, this.txtSubject, this.lblAttachments, this.lstAttachments,
				this.btnAddAttachment, this.btnRemoveAttachment, this.htmlBody, this.chkRelateRecipients, this.btnSend, this.btnCancel });
			this.MinimumSize = new Size(480, 360);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "New E-mail";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
