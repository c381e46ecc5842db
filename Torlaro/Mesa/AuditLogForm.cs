/*
 * Shows a server-side audit log in a paged grid. Initialize fills the user and object-type
 * filters. Each search (on Shown, on Search or on a sortable header click) sends the filters and
 * the current sort to the abstract Filter, which returns a result set id and a total row count.
 * ShowPage then reads 100-row pages of that result set through GetPage. AuditLogForm answers both
 * calls from the modification-log API. Initialize must run before the form is shown, or the first
 * search does nothing, and every search resets the shared paging state.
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
	/// The change log (modifications): filtered by user, object type and date range, read page by page.
	/// </summary>
	public class AuditLogForm : AuditLogViewBase
	{
		public AuditLogForm()
			: base("Modification Log")
		{
		}

		protected override Guid Filter(Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount)
		{
			// The returned id names the server result set that GetPage later reads, and
			// totalRowCount is the row count used for paging.
			return mesaApiUi.AuditLogFilterLog(Guid.Empty, userId, objectType, minDate, maxDate, sortCriteria, out totalRowCount);
		}

		protected override DataTable GetPage(Guid resultSetId, int minRow, int pageSize)
		{
			return mesaApiUi.AuditLogGetLogPage(resultSetId, minRow, pageSize);
		}
	}

	/// <summary>
	/// What the change log and the delete log screens share: the filter bar, the grid and the paging.
	/// A filter makes a result set on the server; its pages are read as the user moves through them.
	/// </summary>
	public abstract class AuditLogViewBase : Form
	{
		/// <summary>The object type value that means every type.</summary>
		private const int AllObjectTypes = -1;
		private const int PageSize = 100;

		protected MesaApiUi mesaApiUi;
		/// <summary>
		/// Guid.Empty until a search succeeds; ShowPage reads no page while it stays empty.
		/// </summary>
		private Guid resultSetId = Guid.Empty;
		private int totalRows;
		/// <summary>
		/// One-based number of the first row on screen; Previous and Next step it by PageSize.
		/// </summary>
		private int firstRow = 1;
		/// <summary>
		/// Until a header is clicked, results come sorted by modificationdate, descending.
		/// </summary>
		private AuditLogSortCriteria sort = new AuditLogSortCriteria("modificationdate", SortDirection.Descending);

		private ComboBox cboUser = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private ComboBox cboObjectType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private DateTimePicker dtFrom = new DateTimePicker { ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short };
		private DateTimePicker dtTo = new DateTimePicker { ShowCheckBox = true, Checked = false, Format = DateTimePickerFormat.Short };
		private Button btnSearch = new Button { Text = "Search" };
		private DataGridView grid = new DataGridView();
		private Button btnPrev = new Button { Text = "< Previous" };
		private Button btnNext = new Button { Text = "Next >" };
		private Label lblRows = new Label { AutoSize = true };
		private Button btnClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };

		protected AuditLogViewBase(string caption)
		{
			Text = caption;
			InitializeComponent();
		}

		/// <summary>Fills the filters; the first search runs when the screen is shown.</summary>
		public void Initialize(MesaApiUi mesaApiUi)
		{
			this.mesaApiUi = mesaApiUi;

			cboUser.Items.Clear();
			cboUser.Items.Add(new ListItem(Guid.Empty, "(All users)"));
			UserList users = mesaApiUi.GetUserList();
			if (users != null)
			{
				foreach (User user in users)
					cboUser.Items.Add(new ListItem(user.RoleId, user.Name));
			}
			cboUser.SelectedIndex = 0;

			cboObjectType.Items.Clear();
			cboObjectType.Items.Add(new ListItem(AllObjectTypes, "(All types)"));
			foreach (SchemaObject obj in mesaApiUi.Schema.ObjectListGet())
				cboObjectType.Items.Add(new ListItem(obj.Id, obj.Name));
			cboObjectType.SelectedIndex = 0;
		}

		protected abstract Guid Filter(Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount);

		protected abstract DataTable GetPage(Guid resultSetId, int minRow, int pageSize);

		private void InitializeComponent()
		{
			ClientSize = new Size(760, 480);
			MinimumSize = new Size(600, 300);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			Controls.Add(new Label { Text = "User", AutoSize = true, Location = new Point(12, 15) });
			cboUser.SetBounds(50, 12, 150, 21);
			Controls.Add(new Label { Text = "Type", AutoSize = true, Location = new Point(210, 15) });
			cboObjectType.SetBounds(245, 12, 130, 21);
			Controls.Add(new Label { Text = "From", AutoSize = true, Location = new Point(385, 15) });
			dtFrom.SetBounds(420, 12, 110, 21);
			Controls.Add(new Label { Text = "To", AutoSize = true, Location = new Point(538, 15) });
			dtTo.SetBounds(560, 12, 110, 21);
			btnSearch.SetBounds(678, 11, 70, 23);
			btnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			grid.SetBounds(12, 44, 736, 390);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.ReadOnly = true;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.RowHeadersVisible = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

			btnPrev.SetBounds(12, 445, 85, 25);
			btnNext.SetBounds(103, 445, 85, 25);
			lblRows.Location = new Point(200, 450);
			btnClose.SetBounds(673, 445, 75, 25);
			foreach (Control c in new Control[] { btnPrev, btnNext, lblRows })
				c.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.AddRange(new Control[] { cboUser, cboObjectType, dtFrom, dtTo, btnSearch, grid, btnPrev, btnNext, lblRows, btnClose });
			CancelButton = btnClose;

			btnSearch.Click += (s, e) => RunFilter();
			btnPrev.Click += (s, e) => ShowPage(firstRow - PageSize);
			btnNext.Click += (s, e) => ShowPage(firstRow + PageSize);
			grid.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(grid_ColumnHeaderMouseClick);
			Shown += (s, e) => RunFilter();
		}

		private void RunFilter()
		{
			// Shown can fire before Initialize has set the API, and then the search is skipped.
			if (mesaApiUi == null)
				return;

			// An unchecked date is an open end of the range.
			DateTime minDate = dtFrom.Checked ? dtFrom.Value.Date : DateTime.MinValue;
			// Picking 5 March as To gives 5 March 23:59:59.997, so every entry of that day falls
			// inside the range.
			DateTime maxDate = dtTo.Checked ? dtTo.Value.Date.AddDays(1).AddMilliseconds(-3) : DateTime.MaxValue;
			Guid userId = (Guid)((ListItem)cboUser.SelectedItem).Value;
			int objectType = (int)((ListItem)cboObjectType.SelectedItem).Value;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The only sort criterion sent is the current one.
				resultSetId = Filter(userId, objectType, minDate, maxDate, new List<AuditLogSortCriteria> { sort }, out totalRows);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
			// Each new search starts at the first page.
			ShowPage(1);
		}

		/// <summary>Rows are numbered from 1 within the result set.</summary>
		private void ShowPage(int minRow)
		{
			// A Previous click from row 1 would ask for row -99; that is clamped back to 1.
			firstRow = Math.Max(1, minRow);
			DataTable page = null;
			// Without a result set or with zero rows no page is read, and a null DataSource
			// empties the grid.
			if (resultSetId != Guid.Empty && totalRows > 0)
			{
				page = GetPage(resultSetId, firstRow, PageSize);
			}
			grid.DataSource = page;
			if (page != null)
			{
				foreach (DataGridViewColumn column in grid.Columns)
				{
					// Ids and type numbers mean nothing to the reader.
					column.Visible = column.ValueType != typeof(Guid) && !string.Equals(column.Name, "type", StringComparison.OrdinalIgnoreCase);
					// Only columns listed in sort.VALIDCOLUMNS can be clicked to sort; the others
					// are NotSortable, and the header handler ignores them.
					column.SortMode = Array.Exists(sort.VALIDCOLUMNS, c => string.Equals(c, column.Name, StringComparison.OrdinalIgnoreCase))
						? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
					if (string.Equals(column.Name, sort.SortColumn, StringComparison.OrdinalIgnoreCase))
						column.HeaderCell.SortGlyphDirection = sort.SortDirection == SortDirection.Descending ? SortOrder.Descending : SortOrder.Ascending;
				}
			}

			// With 250 rows on the page starting at 201, lastRow is min(250, 300) = 250, so Next
			// is disabled and the label reads "Rows 201 - 250 of 250".
			int lastRow = Math.Min(totalRows, firstRow + PageSize - 1);
			lblRows.Text = totalRows > 0 ? string.Format("Rows {0} - {1} of {2}", firstRow, lastRow, totalRows) : "No entries found";
			btnPrev.Enabled = firstRow > 1;
			btnNext.Enabled = lastRow < totalRows;
		}

		/// <summary>The server sorts the result set, so a new sort runs the filter again.</summary>
		private void grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			DataGridViewColumn column = grid.Columns[e.ColumnIndex];
			if (column.SortMode != DataGridViewColumnSortMode.Programmatic)
				return;
			SortDirection direction = SortDirection.Ascending;
			// Clicking the current column while it is ascending switches it to descending; any
			// other click, including on the current descending column, sorts ascending.
			if (string.Equals(column.Name, sort.SortColumn, StringComparison.OrdinalIgnoreCase) && sort.SortDirection == SortDirection.Ascending)
				direction = SortDirection.Descending;
			sort = new AuditLogSortCriteria(column.Name, direction);
			RunFilter();
		}

		/// <summary>A value shown in a drop-down list under its name.</summary>
		private class ListItem
		{
			public ListItem(object value, string name)
			{
				Value = value;
				Name = name;
			}
			public object Value;
			public string Name;
			public override string ToString() { return Name; }
		}
	}
}
