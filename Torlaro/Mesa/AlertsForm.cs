/*
 * Binds the reminder table of an AlertsCollection to a grid through a DataView that hides inactive
 * rows, then acts on the selected rows. Open and Related go through the main form; dismiss and
 * snooze go through MesaApiUi. Each action first reduces the selection to distinct activity ids,
 * read from the first id column the table has. Dismiss and snooze send those ids as one
 * comma-joined string and delete the rows from the shown table only when no error text comes back.
 * Button states follow the selection count and whether a main form was given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The window of the user's activity reminders (alerts): lists them, opens an activity or the records it is
	/// linked to, and dismisses or snoozes the selected reminders. The main window keeps one instance and hands it
	/// each fetched AlertsCollection through ShowAlerts.
	/// </summary>
	public class AlertsForm : Form
	{
		private MesaApiUi mesaApiUi;
		private FenriNor mainForm;
		private AlertsCollection alerts;

		private Label lblMessage;
		private DataGridView gridAlerts;
		private Button btnOpen;
		private Button btnRelated;
		private ComboBox cboSnooze;
		private Button btnSnooze;
		private Button btnDismiss;
		private Button btnClose;

		/// <summary>
		/// These values line up by index with the snooze combo items built in InitializeComponent:
		/// 5 shows "5 minutes", 60 "1 hour", 240 "4 hours" and 1440 "1 day".
		/// </summary>
		private static readonly int[] SnoozeMinutes = new int[] { 5, 10, 15, 30, 60, 240, 1440 };

		public AlertsForm(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
		}

		/// <summary>
		/// Shows the reminders of the collection; with displayMsg the window tells that new reminders arrived and
		/// comes to the front.
		/// </summary>
		public void ShowAlerts(FenriNor mainForm, AlertsCollection alerts, bool displayMsg)
		{
			this.mainForm = mainForm;
			this.alerts = alerts;

			DataTable table = alerts == null ? null : alerts.Alerts;
			DataView view = null;
			if (table != null)
			{
				// The view wraps the collection's own table, so rows that RemoveFromList deletes
				// later leave the collection as well.
				view = new DataView(table);
				string filter = ActiveFilter(table);
				if (filter.Length > 0)
					view.RowFilter = filter;
			}
			gridAlerts.DataSource = view;

			int count = view == null ? 0 : view.Count;
			string countText = count == 1 ? "1 reminder" : string.Format("{0} reminders", count);
			lblMessage.Text = displayMsg ? "New reminders have arrived. " + countText + "." : countText + ".";
			this.Text = string.Format("Reminders ({0})", count);
			UpdateButtons();

			// Shown modelessly and owned by the main form when there is one; a window already
			// visible is only refilled.
			if (!this.Visible)
			{
				if (mainForm != null)
					this.Show(mainForm);
				else
					this.Show();
			}
			if (this.WindowState == FormWindowState.Minimized)
				this.WindowState = FormWindowState.Normal;
			if (displayMsg)
				this.Activate();
		}

		private void gridAlerts_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			foreach (DataGridViewColumn column in gridAlerts.Columns)
			{
				// Ids are for the window's work, not for reading.
				column.Visible = column.ValueType != typeof(Guid) && column.ValueType != typeof(byte[]);
			}
			UpdateButtons();
		}

		/// <summary>
		/// Reminders marked inactive (dismissed) are left out when the table says so.
		/// </summary>
		private static string ActiveFilter(DataTable table)
		{
			// The filter applies only to a bool column, and rows with a null flag count as active.
			if (table.Columns.Contains("inactive") && table.Columns["inactive"].DataType == typeof(bool))
				return "inactive = false OR inactive IS NULL";
			return string.Empty;
		}

		private static string ActivityIdColumn(DataTable table)
		{
			if (table.Columns.Contains("activityid"))
				return "activityid";
			if (table.Columns.Contains("objectid"))
				return "objectid";
			// Prefers activityid, then objectid, then id. A null result makes selection and
			// removal do nothing.
			return table.Columns.Contains("id") ? "id" : null;
		}

		/// <summary>
		/// The activity ids of the selected reminders.
		/// </summary>
		private List<Guid> SelectedActivityIds()
		{
			List<Guid> ids = new List<Guid>();
			DataView view = gridAlerts.DataSource as DataView;
			if (view == null)
				return ids;
			string idColumn = ActivityIdColumn(view.Table);
			if (idColumn == null)
				return ids;
			foreach (DataGridViewRow row in gridAlerts.SelectedRows)
			{
				DataRowView rowView = row.DataBoundItem as DataRowView;
				if (rowView == null)
					continue;
				Guid id = MesaUtilsBase.ParseGuid(rowView[idColumn]);
				// Rows whose id reads as Guid.Empty are skipped, and duplicates are kept once, so
				// several rows of one activity give a single id.
				if (id != Guid.Empty && !ids.Contains(id))
					ids.Add(id);
			}
			return ids;
		}

		private static string JoinIds(List<Guid> ids)
		{
			return string.Join(",", ids.ConvertAll(id => id.ToString()).ToArray());
		}

		/// <summary>
		/// Takes the reminders of the activities out of the list the window shows.
		/// </summary>
		private void RemoveFromList(List<Guid> ids)
		{
			DataView view = gridAlerts.DataSource as DataView;
			string idColumn = view == null ? null : ActivityIdColumn(view.Table);
			if (idColumn == null)
				return;
			// Select() returns an array of the rows, so removing rows from the table does not
			// disturb the loop.
			foreach (DataRow row in view.Table.Select())
			{
				if (ids.Contains(MesaUtilsBase.ParseGuid(row[idColumn])))
					view.Table.Rows.Remove(row);
			}
			int count = view.Count;
			this.Text = string.Format("Reminders ({0})", count);
			lblMessage.Text = count == 1 ? "1 reminder." : string.Format("{0} reminders.", count);
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			int selected = gridAlerts.SelectedRows.Count;
			btnOpen.Enabled = selected == 1;
			btnRelated.Enabled = selected == 1 && mainForm != null;
			btnSnooze.Enabled = selected > 0;
			btnDismiss.Enabled = selected > 0;
		}

		private void OpenSelected()
		{
			List<Guid> ids = SelectedActivityIds();
			// Two selected rows of the same activity collapse to one id and still open it.
			if (ids.Count != 1 || mainForm == null)
				return;
			NameGuidType nameType = mesaApiUi.MesaObjectGetNameType(ids[0]);
			if (nameType == null)
			{
				MesaUtils.ShowErrMsg("The activity of this reminder was not found.");
				return;
			}
			mainForm.OpenMesaObjectWithNameType(nameType);
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			OpenSelected();
		}

		private void gridAlerts_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for a header double-click, which is ignored.
			if (e.RowIndex >= 0)
				OpenSelected();
		}

		private void btnRelated_Click(object sender, EventArgs e)
		{
			List<Guid> ids = SelectedActivityIds();
			if (ids.Count == 1 && mainForm != null)
				mainForm.AlertFormShowRelatedList(ids[0]);
		}

		private void btnDismiss_Click(object sender, EventArgs e)
		{
			List<Guid> ids = SelectedActivityIds();
			if (ids.Count == 0)
				return;
			// An empty string means success, and only then are the rows removed from the list.
			string err = mesaApiUi.ActivityRemindersSetInactive(JoinIds(ids), true);
			if (err.Length > 0)
			{
				MesaUtils.ShowFormatedErrMsg("Unable to dismiss the selected reminders.", err);
				return;
			}
			RemoveFromList(ids);
		}

		private void btnSnooze_Click(object sender, EventArgs e)
		{
			List<Guid> ids = SelectedActivityIds();
			if (ids.Count == 0)
				return;
			// With no selection (-1) it falls back to the first entry. For example, index 3 gives
			// 30 minutes, so the next reminder is set to UTC now plus 30 minutes.
			int minutes = SnoozeMinutes[Math.Max(0, cboSnooze.SelectedIndex)];
			string err = mesaApiUi.ActivityRemindersSetNextReminder(JoinIds(ids), DateTime.UtcNow.AddMinutes(minutes));
			if (err.Length > 0)
			{
				MesaUtils.ShowFormatedErrMsg("Unable to snooze the selected reminders.", err);
				return;
			}
			RemoveFromList(ids);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.gridAlerts = new DataGridView();
			this.btnOpen = new Button();
			this.btnRelated = new Button();
			this.cboSnooze = new ComboBox();
			this.btnSnooze = new Button();
			this.btnDismiss = new Button();
			this.btnClose = new Button();
			((System.ComponentModel.ISupportInitialize)(this.gridAlerts)).BeginInit();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(12, 9);
			this.lblMessage.Size = new Size(560, 20);
			this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			this.gridAlerts.Location = new Point(12, 32);
			this.gridAlerts.Size = new Size(560, 240);
			this.gridAlerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.gridAlerts.ReadOnly = true;
			this.gridAlerts.AllowUserToAddRows = false;
			this.gridAlerts.AllowUserToDeleteRows = false;
			this.gridAlerts.RowHeadersVisible = false;
			this.gridAlerts.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.gridAlerts.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.gridAlerts.CellDoubleClick += new DataGridViewCellEventHandler(this.gridAlerts_CellDoubleClick);
			this.gridAlerts.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.gridAlerts_DataBindingComplete);
			this.gridAlerts.SelectionChanged += new EventHandler(delegate(object s, EventArgs e) { UpdateButtons(); });

			this.btnOpen.Text = "Open";
			this.btnOpen.Location = new Point(12, 284);
			this.btnOpen.Size = new Size(75, 23);
			this.btnOpen.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnOpen.Click += new EventHandler(this.btnOpen_Click);

			this.btnRelated.Text = "Related";
			this.btnRelated.Location = new Point(93, 284);
			this.btnRelated.Size = new Size(75, 23);
			this.btnRelated.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnRelated.Click += new EventHandler(this.btnRelated_Click);

			this.cboSnooze.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboSnooze.Location = new Point(200, 285);
			this.cboSnooze.Size = new Size(110, 21);
			this.cboSnooze.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			foreach (int minutes in SnoozeMinutes)
			{
				this.cboSnooze.Items.Add(minutes < 60 ? string.Format("{0} minutes", minutes)
					: minutes < 1440 ? string.Format("{0} hour{1}", minutes / 60, minutes == 60 ? string.Empty : "s") : "1 day");
			}
			this.cboSnooze.SelectedIndex = 0;

			this.btnSnooze.Text = "Snooze";
			this.btnSnooze.Location = new Point(316, 284);
			this.btnSnooze.Size = new Size(75, 23);
			this.btnSnooze.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnSnooze.Click += new EventHandler(this.btnSnooze_Click);

			this.btnDismiss.Text = "Dismiss";
			this.btnDismiss.Location = new Point(416, 284);
			this.btnDismiss.Size = new Size(75, 23);
			this.btnDismiss.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnDismiss.Click += new EventHandler(this.btnDismiss_Click);

			this.btnClose.Text = "Close";
			this.btnClose.Location = new Point(497, 284);
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);

			this.ClientSize = new Size(584, 319);
			this.Controls.AddRange(new Control[] { this.lblMessage, this.gridAlerts, this.btnOpen, this.btnRelated,
				this.cboSnooze, this.btnSnooze, this.btnDismiss, this.btnClose });
			this.MinimumSize = new Size(600, 240);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ShowInTaskbar = false;
			this.Text = "Reminders";
			((System.ComponentModel.ISupportInitialize)(this.gridAlerts)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
