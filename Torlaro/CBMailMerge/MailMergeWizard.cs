/*
 * Runs a server-side mail merge from a dialog. SetSource, if called, must come before Initialize:
 * Initialize reads sourceItems to choose between merging given items and merging a stored query's
 * results. Choosing an item type reloads that type's queries and fields and clears the template.
 * Run first turns the records into a server result set. An e-mail merge is then queued and the
 * form closes. A file merge is polled every second by timerFileMerge; once the server reports an
 * end date, the result is downloaded in chunks into the chosen file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using Field = FindObject.Field;

namespace CBMailMerge
{
	/// <summary>
	/// Mail merge: the records (the items given by SetSource, or a stored query's results) and a
	/// template of their type, merged by the server as a batch job. To e-mail: the fields holding
	/// each recipient's address and name, and the sender. To a file: the merged letters, downloaded
	/// into the file chosen once the server has finished them.
	/// </summary>
	public class MailMergeWizard : Form
	{
		private MesaApiUi mesaApiUi;
		/// <summary>
		/// -1 until SetSource gives a type.
		/// </summary>
		private int sourceType = -1;
		/// <summary>
		/// Null means stored-query mode. An empty list still means item mode.
		/// </summary>
		private List<Guid> sourceItems;
		/// <summary>
		/// -1 until a template is picked; a type change resets it.
		/// </summary>
		private int templateId = -1;

		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private ComboBox cboDestination = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private Label lblSource = new Label { AutoSize = true };
		private ComboBox cboQuery = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private TextBox txtTemplate = new TextBox { ReadOnly = true };
		private Button btnTemplate = new Button { Text = "..." };
		private ComboBox cboAddressField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private ComboBox cboNameField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private TextBox txtSubject = new TextBox();
		private TextBox txtSenderName = new TextBox();
		private TextBox txtSenderAddress = new TextBox();
		private Button btnRun = new Button { Text = "Send" };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
		private Label lblStatus = new Label { AutoSize = true };
		private Timer timerFileMerge = new Timer { Interval = 1000 };
		private int fileMergeId = -1;
		private string fileMergePath = string.Empty;

		public MailMergeWizard()
		{
			InitializeComponent();
		}

		/// <summary>Merges the given items of the type.</summary>
		public void SetSource(int objectType, List<Guid> selectedItems)
		{
			sourceType = objectType;
			// The list is copied, and null becomes an empty list, so a null argument still
			// switches off stored-query mode.
			sourceItems = selectedItems == null ? new List<Guid>() : new List<Guid>(selectedItems);
		}

		/// <summary>Merges the one item.</summary>
		public void SetSource(int objectType, Guid objectId)
		{
			SetSource(objectType, new List<Guid> { objectId });
		}

		public void Initialize(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			// Setting SelectedIndex raises cboObjectType_SelectedIndexChanged, which calls
			// mesaApiUi, so the field must be assigned first.
			foreach (SchemaObject obj in mesaApiUi.MailMergeGetObjectTypes())
			{
				int index = cboObjectType.Items.Add(obj);
				if (obj.Id == sourceType)
					cboObjectType.SelectedIndex = index;
			}
			// Given items fix the type; otherwise the records come from a stored query of the type.
			cboObjectType.Enabled = sourceItems == null;
			cboQuery.Visible = sourceItems == null;
			lblSource.Text = sourceItems == null ? "Stored query" : string.Format("{0} selected item(s)", sourceItems.Count);
			// In query mode with no matching type, the first type is selected, which also loads
			// its queries and fields.
			if (cboObjectType.SelectedIndex < 0 && cboObjectType.Items.Count > 0 && sourceItems == null)
				cboObjectType.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			Text = "Mail Merge";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 350);

			string[] labels = { "Item type", "Records", "Template", "Merge to", "Recipient address", "Recipient name", "Subject", "Sender name", "Sender address" };
			for (int i = 0; i < labels.Length; i++)
				Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new Point(12, 15 + i * 30) });
			cboObjectType.SetBounds(130, 12, 278, 21);
			lblSource.Location = new Point(130, 45);
			cboQuery.SetBounds(210, 42, 198, 21);
			txtTemplate.SetBounds(130, 72, 244, 21);
			btnTemplate.SetBounds(380, 71, 28, 23);
			cboDestination.SetBounds(130, 102, 278, 21);
			cboAddressField.SetBounds(130, 132, 278, 21);
			cboNameField.SetBounds(130, 162, 278, 21);
			txtSubject.SetBounds(130, 192, 278, 21);
			txtSenderName.SetBounds(130, 222, 278, 21);
			txtSenderAddress.SetBounds(130, 252, 278, 21);
			lblStatus.Location = new Point(12, 319);
			btnRun.SetBounds(252, 314, 75, 25);
			btnClose.SetBounds(333, 314, 75, 25);
			Controls.AddRange(new Control[] { cboObjectType, lblSource, cboQuery, txtTemplate, btnTemplate, cboDestination, cboAddressField, cboNameField,
				txtSubject, txtSenderName, txtSenderAddress, lblStatus, btnRun, btnClose });
			CancelButton = btnClose;

			cboDestination.Items.AddRange(new object[] { "E-mail", "File" });
			cboDestination.SelectedIndex = 0;

			cboObjectType.SelectedIndexChanged += new EventHandler(cboObjectType_SelectedIndexChanged);
			cboDestination.SelectedIndexChanged += new EventHandler(cboDestination_SelectedIndexChanged);
			btnTemplate.Click += new EventHandler(btnTemplate_Click);
			btnRun.Click += new EventHandler(btnRun_Click);
			btnClose.Click += (s, e) => Close();
			timerFileMerge.Tick += new EventHandler(timerFileMerge_Tick);
		}

		private bool ToEmail
		{
			// Index 0 is "E-mail" and 1 is "File", in the order InitializeComponent adds them.
			get { return cboDestination.SelectedIndex == 0; }
		}

		/// <summary>Only an e-mail merge has recipients, a subject and a sender.</summary>
		private void cboDestination_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The handler is attached only after InitializeComponent selects index 0, so it first
			// runs on a user change. The initial enabled controls and "Send" text match the e-mail
			// case.
			foreach (Control control in new Control[] { cboAddressField, cboNameField, txtSubject, txtSenderName, txtSenderAddress })
				control.Enabled = ToEmail;
			btnRun.Text = ToEmail ? "Send" : "Merge";
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Stops polling so no tick reads status or writes the file after the dialog has gone.
			timerFileMerge.Stop();
			base.OnFormClosed(e);
		}

		private int ObjectType
		{
			get
			{
				SchemaObject obj = cboObjectType.SelectedItem as SchemaObject;
				return obj == null ? -1 : obj.Id;
			}
		}

		/// <summary>A new type has its own queries, templates and fields.</summary>
		private void cboObjectType_SelectedIndexChanged(object sender, EventArgs e)
		{
			int objectType = ObjectType;
			templateId = -1;
			txtTemplate.Text = string.Empty;

			// In item mode the query list stays empty and hidden.
			cboQuery.Items.Clear();
			if (sourceItems == null)
			{
				DataSet queries = null;
				// queries stays null when the server returns nothing; the check below covers that
				// and a DataSet with no tables.
				mesaApiUi.DataViewQueryList(objectType, true, ref queries);
				if (queries != null && queries.Tables.Count > 0)
				{
					foreach (DataRow row in queries.Tables[0].Rows)
						cboQuery.Items.Add(new StoredQueryInfo(row));
				}
				if (cboQuery.Items.Count > 0)
					cboQuery.SelectedIndex = 0;
			}

			cboAddressField.Items.Clear();
			cboNameField.Items.Clear();
			// Each field goes into both lists. The first field whose FullLabel contains "mail" in
			// any case, such as "E-Mail Address", becomes the address. If no field matches, the
			// address stays unset and an e-mail run is refused.
			foreach (Field field in new FindObject.FindObject(objectType, mesaApiUi).Fields)
			{
				cboAddressField.Items.Add(field);
				cboNameField.Items.Add(field);
				// The first field that names an e-mail address is the likely recipient address.
				if (cboAddressField.SelectedIndex < 0 && field.FullLabel.IndexOf("mail", StringComparison.OrdinalIgnoreCase) >= 0)
					cboAddressField.SelectedItem = field;
			}
			if (cboNameField.Items.Count > 0)
				cboNameField.SelectedIndex = 0;
		}

		private void btnTemplate_Click(object sender, EventArgs e)
		{
			// Without a selected type there are no templates to choose from.
			if (ObjectType <= 0)
				return;
			using (MesaUI.OpenTemplateView dlg = new MesaUI.OpenTemplateView(mesaApiUi))
			{
				dlg.SingleObjectType = ObjectType;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					templateId = dlg.SelectedTemplateId;
					txtTemplate.Text = string.Format("Template {0}", templateId);
				}
			}
		}

		/// <summary>The field as the merge reads it.</summary>
		private static string MergeFieldId(object item)
		{
			Field field = item as Field;
			return field == null ? string.Empty : field.ToReportingArgs();
		}

		private void btnRun_Click(object sender, EventArgs e)
		{
			// ObjectType <= 0 means no type is selected, and templateId < 0 means no template has
			// been picked.
			if (ObjectType <= 0 || templateId < 0)
			{
				MesaUtils.ShowInfoMsg("Choose a template.");
				return;
			}
			if (ToEmail && (cboAddressField.SelectedItem == null || txtSenderAddress.Text.Trim().Length == 0))
			{
				MesaUtils.ShowInfoMsg("Choose the recipient address field, and enter the sender's address.");
				return;
			}
			string filePath = string.Empty;
			// The target file is chosen before any server call, so cancelling the dialog leaves
			// nothing queued.
			if (!ToEmail)
			{
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.OverwritePrompt = true;
					dlg.DefaultExt = "html";
					dlg.Filter = "HTML File (*.htm;*.html)|*.htm;*.html";
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
					filePath = dlg.FileName;
				}
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				Guid resultSetId;
				// Both branches yield a result set id, which either merge takes as its records.
				if (sourceItems != null)
				{
					resultSetId = global::MesaApi.OutlookRequestManager.Instance.UploadResultSet(sourceItems);
				}
				else
				{
					StoredQueryInfo query = cboQuery.SelectedItem as StoredQueryInfo;
					if (query == null)
					{
						MesaUtils.ShowInfoMsg("Choose the stored query whose results are merged.");
						// The return still passes through finally, so the cursor is restored.
						return;
					}
					resultSetId = global::MesaApi.OutlookRequestManager.Instance.RunStoredQueryById(query.QueryID).resultSetId;
				}

				if (ToEmail)
					StartEmailMerge(resultSetId);
				else
					StartFileMerge(resultSetId, filePath);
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

		private void StartEmailMerge(Guid resultSetId)
		{
			// The server answers with the id of the mail merge it queued.
			Guid batchId;
			// A negative merge id means the server queued nothing. batchId is returned but not
			// used.
			int mergeId = mesaApiUi.RunBatchMailMergeEmail(Text, resultSetId, templateId, txtSubject.Text,
				txtSenderName.Text.Trim(), txtSenderAddress.Text.Trim(),
				MergeFieldId(cboAddressField.SelectedItem), MergeFieldId(cboNameField.SelectedItem), out batchId);
			if (mergeId < 0)
			{
				MesaUtils.ShowErrMsg("The e-mail merge could not be started.");
				return;
			}
			DataRow status = MergeStatus(mergeId);
			// NumRecords is read only when the status table has that column. Otherwise a generic
			// message is shown.
			if (status != null && status.Table.Columns.Contains("NumRecords"))
				MesaUtils.ShowInfoMsg(string.Format("The e-mail merge of {0} record(s) has been queued.", status["NumRecords"]));
			else
				MesaUtils.ShowInfoMsg("The e-mail merge has been queued.");
			Close();
		}

		private void StartFileMerge(Guid resultSetId, string filePath)
		{
			MergeTemplateInfo template = global::MesaApi.OutlookRequestManager.Instance.GetMailMergeTemplate(templateId);
			Guid batchId;
			int mergeId = mesaApiUi.RunBatchMailMergeFile(Text, resultSetId, template, out batchId);
			if (mergeId < 0)
			{
				MesaUtils.ShowErrMsg("The merge could not be started.");
				return;
			}
			// The timer reads these fields. Disabling Run keeps a second merge from replacing them
			// while polling continues.
			fileMergeId = mergeId;
			fileMergePath = filePath;
			btnRun.Enabled = false;
			lblStatus.Text = "Merging...";
			timerFileMerge.Start();
		}

		/// <summary>The merge's row of its status (table 0), null when the server gives none.</summary>
		private DataRow MergeStatus(int mergeId)
		{
			DataSet ds = mesaApiUi.GetMailMergeStatus(mergeId);
			return MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0) ? ds.Tables[0].Rows[0] : null;
		}

		/// <summary>
		/// Once the server has finished the file merge (its status carries the end date), the merged
		/// file is downloaded into the file chosen.
		/// </summary>
		private void timerFileMerge_Tick(object sender, EventArgs e)
		{
			// Each tick returns quietly until a status row with a non-null enddate appears, so
			// polling continues indefinitely while the server has none.
			DataRow status = MergeStatus(fileMergeId);
			if (status == null || !status.Table.Columns.Contains("enddate") || status["enddate"] == DBNull.Value)
				return;
			// The timer stops before any message box opens, because the box's message loop would
			// let further ticks run this method again.
			timerFileMerge.Stop();
			btnRun.Enabled = true;
			lblStatus.Text = string.Empty;

			// A missing error column counts as no error.
			string error = status.Table.Columns.Contains("error") ? MesaUtilsBase.ParseString(status["error"]) : string.Empty;
			if (error.Length > 0)
			{
				MesaUtils.ShowFormatedErrMsg("The merge did not finish.", error);
				return;
			}
			// File.Create truncates an existing file; SaveFileDialog has already asked before
			// overwriting.
			using (FileStream file = File.Create(fileMergePath))
			{
				long nextByte = 0;
				MesaFile chunk;
				// The download is read by offset. For example, if the server returns 4096 and then
				// 1000 bytes, nextByte goes 0, 4096, 5096. The loop stops at the first null or
				// empty chunk.
				while ((chunk = mesaApiUi.MailMergeDownloadFile(fileMergeId, nextByte)) != null && chunk.BytesRead > 0)
				{
					file.Write(chunk.FileContents_Bytes, 0, (int)chunk.BytesRead);
					nextByte += chunk.BytesRead;
				}
			}
			MesaUtils.ShowInfoMsg(string.Format("The merged letters have been saved to {0}.", fileMergePath));
			Close();
		}
	}
}
