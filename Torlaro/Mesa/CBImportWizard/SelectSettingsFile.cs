// The import wizard's dialog that picks a settings file saved on the server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa.CBImportWizard
{
	/// <summary>
	/// Lists the settings files saved on the server for one kind of import; OK returns the chosen file's id and name.
	/// </summary>
	public class SelectSettingsFile : Form
	{
		private readonly DataGridView gridFiles = new DataGridView();
		private readonly Button btnDelete = new Button();
		private readonly Button btnOK = new Button();
		private readonly Button btnCancel = new Button();
		private readonly MesaApiUi mesaApiUI;

		public SelectSettingsFile(MesaApiUi mesaApiUI, UploadFileType typeOfImport)
		{
			this.mesaApiUI = mesaApiUI;
			Text = "Select Import Settings";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ClientSize = new Size(480, 300);
			gridFiles.Bounds = new Rectangle(12, 12, 456, 240);
			gridFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gridFiles.ReadOnly = true;
			gridFiles.AllowUserToAddRows = false;
			gridFiles.AllowUserToDeleteRows = false;
			gridFiles.MultiSelect = false;
			gridFiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			gridFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			gridFiles.RowHeadersVisible = false;
			gridFiles.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e)
			{
				if (e.RowIndex >= 0)
				{
					DialogResult = DialogResult.OK;
				}
			};
			btnDelete.Text = "Delete";
			btnDelete.Bounds = new Rectangle(12, 264, 75, 25);
			btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnDelete.Click += new EventHandler(btnDelete_Click);
			btnOK.Text = "OK";
			btnOK.Bounds = new Rectangle(312, 264, 75, 25);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Text = "Cancel";
			btnCancel.Bounds = new Rectangle(393, 264, 75, 25);
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { gridFiles, btnDelete, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			DataTable files = mesaApiUI == null ? null : mesaApiUI.Import_GetServerSettingsFiles(typeOfImport);
			gridFiles.DataSource = files;
			if (files != null && files.Columns.Contains("id"))
			{
				gridFiles.DataBindingComplete += delegate
				{
					if (gridFiles.Columns.Contains("id"))
					{
						gridFiles.Columns["id"].Visible = false;
					}
				};
			}
			btnOK.Enabled = btnDelete.Enabled = files != null && files.Rows.Count > 0;
		}

		/// <summary>Deletes the chosen settings file on the server and takes it off the list.</summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			Guid id = ResultId;
			DataRowView row = gridFiles.CurrentRow == null ? null : gridFiles.CurrentRow.DataBoundItem as DataRowView;
			if (id == Guid.Empty || row == null
				|| MessageBox.Show(this, string.Format("Delete the settings file \"{0}\"?", ResultName), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				mesaApiUI.SettingsFile_Remove(id);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (DeletedFiles == null)
			{
				DeletedFiles = new List<Guid>();
			}
			DeletedFiles.Add(id);
			row.Row.Delete();
			row.Row.Table.AcceptChanges();
			btnOK.Enabled = btnDelete.Enabled = gridFiles.Rows.Count > 0;
		}

		/// <summary>The id of the chosen settings file (Guid.Empty when none).</summary>
		public Guid ResultId
		{
			get { return MesaUtilsBase.ParseGuid(GetSelectedValue("id")); }
		}

		/// <summary>The name of the chosen settings file.</summary>
		public string ResultName
		{
			get { return Convert.ToString(GetSelectedValue("name")); }
		}

		/// <summary>The ids of the settings files deleted while the dialog was open; null when none were.</summary>
		public List<Guid> DeletedFiles { get; private set; }

		private object GetSelectedValue(string column)
		{
			DataRowView row = gridFiles.CurrentRow == null ? null : gridFiles.CurrentRow.DataBoundItem as DataRowView;
			if (row != null && row.Row.Table.Columns.Contains(column))
			{
				return row[column];
			}
			return null;
		}
	}
}
