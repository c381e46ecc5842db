using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
	/// <summary>
	/// Runs the server's duplicate search for the settings and shows what it found. OK (Merge) hands
	/// the settings, with the result set of the duplicates, to the merge; any other close clears the
	/// result set. During an import the user can also cancel the import (ClearImport).
	/// </summary>
	public class DuplicatesWorkbench : Form
	{
		private const int PageSize = 500;

		private MesaApiUi mesaApiUi;
		private DuplicateChecking settings;
		private Label lblStatus = new Label { AutoSize = true };
		private DataGridView grid = new DataGridView();
		private Button btnMerge = new Button { Text = "Merge", Enabled = false };
		private Button btnCancelImport = new Button { Text = "Cancel Import", Visible = false };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };

		public DuplicatesWorkbench(MesaApiUi mesaApiUi, DuplicateChecking settings)
		{
			this.mesaApiUi = mesaApiUi;
			this.settings = settings;
			InitializeComponent();
		}

		/// <summary>The settings of the search, with the result set it made.</summary>
		public DuplicateChecking DuplicateSettings
		{
			get { return settings; }
		}

		/// <summary>When nothing is found, tell the user and close instead of showing an empty list.</summary>
		public bool PromptWhenNotFound { get; set; }

		/// <summary>True when the user chose to cancel the import the duplicates were searched for.</summary>
		public bool ClearImport { get; private set; }

		private void InitializeComponent()
		{
			Text = "Duplicates";
			ClientSize = new Size(640, 420);
			MinimumSize = new Size(480, 300);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			lblStatus.Location = new Point(12, 12);
			grid.SetBounds(12, 36, 616, 336);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.RowHeadersVisible = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			btnCancelImport.SetBounds(12, 384, 100, 25);
			btnCancelImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnMerge.SetBounds(472, 384, 75, 25);
			btnClose.SetBounds(553, 384, 75, 25);
			btnMerge.Anchor = btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { lblStatus, grid, btnCancelImport, btnMerge, btnClose });
			CancelButton = btnClose;

			btnMerge.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
			btnCancelImport.Click += new EventHandler(btnCancelImport_Click);
			Shown += new EventHandler(DuplicatesWorkbench_Shown);
		}

		private void DuplicatesWorkbench_Shown(object sender, EventArgs e)
		{
			btnCancelImport.Visible = settings.ImportId != Guid.Empty;
			int groups = 0;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				lblStatus.Text = "Searching for duplicates...";
				lblStatus.Refresh();
				Guid resultSetId;
				string error = mesaApiUi.DuplicatesFind(settings.ImportId, settings.DuplicateFieldArgs, out resultSetId);
				settings.ResultSetId = resultSetId;
				if (!string.IsNullOrEmpty(error))
				{
					lblStatus.Text = "The search failed.";
					MesaUtils.ShowErrMsg(error);
					return;
				}
				if (resultSetId != Guid.Empty)
				{
					groups = mesaApiUi.DuplicatesGroupCount(resultSetId);
				}
				if (groups > 0)
				{
					DataSet page = null;
					mesaApiUi.FindGetPage(resultSetId, PageSize, 1, ref page);
					if (page != null && page.Tables.Count > 0)
						grid.DataSource = page.Tables[0];
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			if (groups <= 0)
			{
				lblStatus.Text = "No duplicates were found.";
				if (PromptWhenNotFound)
				{
					MesaUtils.ShowInfoMsg("No duplicates were found.");
					Close();
				}
				return;
			}
			lblStatus.Text = string.Format("{0} group(s) of duplicates were found. Merge combines each group into one item.", groups);
			btnMerge.Enabled = true;
			AcceptButton = btnMerge;
		}

		private void btnCancelImport_Click(object sender, EventArgs e)
		{
			if (MesaUtils.ShowMsgBoxQuestionYesNo("Cancel the import and remove the items it added?", this) == DialogResult.Yes)
			{
				ClearImport = true;
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>Without a merge the result set is of no further use.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (DialogResult != DialogResult.OK && settings.ResultSetId != Guid.Empty)
			{
				mesaApiUi.DuplicatesClearResults(settings.ResultSetId);
				settings.ResultSetId = Guid.Empty;
			}
			base.OnFormClosed(e);
		}
	}
}
