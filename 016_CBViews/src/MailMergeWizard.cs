using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using Field = FindObject.Field;

namespace CBMailMerge
{
	/// <summary>
	/// E-mail merge: the records (the items given by SetSource, or a stored query's results), an
	/// e-mail template of their type, the fields holding each recipient's address and name, and the
	/// sender. The server sends the e-mails as a batch job.
	/// </summary>
	public class MailMergeWizard : Form
	{
		private MesaApiUi mesaApiUi;
		private int sourceType = -1;
		private List<Guid> sourceItems;
		private int templateId = -1;

		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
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

		public MailMergeWizard()
		{
			InitializeComponent();
		}

		/// <summary>Merges the given items of the type.</summary>
		public void SetSource(int objectType, List<Guid> selectedItems)
		{
			sourceType = objectType;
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
			if (cboObjectType.SelectedIndex < 0 && cboObjectType.Items.Count > 0 && sourceItems == null)
				cboObjectType.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			Text = "E-mail Merge";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 320);

			string[] labels = { "Item type", "Records", "Template", "Recipient address", "Recipient name", "Subject", "Sender name", "Sender address" };
			for (int i = 0; i < labels.Length; i++)
				Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new Point(12, 15 + i * 30) });
			cboObjectType.SetBounds(130, 12, 278, 21);
			lblSource.Location = new Point(130, 45);
			cboQuery.SetBounds(210, 42, 198, 21);
			txtTemplate.SetBounds(130, 72, 244, 21);
			btnTemplate.SetBounds(380, 71, 28, 23);
			cboAddressField.SetBounds(130, 102, 278, 21);
			cboNameField.SetBounds(130, 132, 278, 21);
			txtSubject.SetBounds(130, 162, 278, 21);
			txtSenderName.SetBounds(130, 192, 278, 21);
			txtSenderAddress.SetBounds(130, 222, 278, 21);
			btnRun.SetBounds(252, 284, 75, 25);
			btnClose.SetBounds(333, 284, 75, 25);
			Controls.AddRange(new Control[] { cboObjectType, lblSource, cboQuery, txtTemplate, btnTemplate, cboAddressField, cboNameField,
				txtSubject, txtSenderName, txtSenderAddress, btnRun, btnClose });
			CancelButton = btnClose;

			cboObjectType.SelectedIndexChanged += new EventHandler(cboObjectType_SelectedIndexChanged);
			btnTemplate.Click += new EventHandler(btnTemplate_Click);
			btnRun.Click += new EventHandler(btnRun_Click);
			btnClose.Click += (s, e) => Close();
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

			cboQuery.Items.Clear();
			if (sourceItems == null)
			{
				DataSet queries = null;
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

		/// <summary>The field as the merge reads it: "objecttype,lookupitem,itemtype".</summary>
		private static string MergeFieldId(object item)
		{
			Field field = item as Field;
			return field == null ? string.Empty : string.Format("{0},{1},{2}", field.TopObjectType, field.TopLevelParentItem, field.ItemType);
		}

		private void btnRun_Click(object sender, EventArgs e)
		{
			if (ObjectType <= 0 || templateId < 0 || cboAddressField.SelectedItem == null || txtSenderAddress.Text.Trim().Length == 0)
			{
				MesaUtils.ShowInfoMsg("Choose a template and the recipient address field, and enter the sender's address.");
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				Guid resultSetId;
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
						return;
					}
					resultSetId = global::MesaApi.OutlookRequestManager.Instance.RunStoredQueryById(query.QueryID).resultSetId;
				}

				Guid batchId;
				int count = mesaApiUi.RunBatchMailMergeEmail(Text, resultSetId, templateId, txtSubject.Text,
					txtSenderName.Text.Trim(), txtSenderAddress.Text.Trim(),
					MergeFieldId(cboAddressField.SelectedItem), MergeFieldId(cboNameField.SelectedItem), out batchId);
				if (count < 0)
				{
					MesaUtils.ShowErrMsg("The e-mail merge could not be started.");
					return;
				}
				MesaUtils.ShowInfoMsg(string.Format("The e-mail merge of {0} record(s) has been queued.", count));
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
	}
}
