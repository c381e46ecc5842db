// Stand-in for Infralution's VirtualTree control: a DataGridView in virtual mode that asks its callers for rows and cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
	public class VirtualTree : UserControl
	{
		private const int Indent = 16;
		private readonly DataGridView _grid = new DataGridView();
		private readonly List<Row> _visible = new List<Row>();
		private object _dataSource;
		private Row _root;
		private bool _syncing;
		private int _updating;
		private bool _showRootRow = true;
		private CellEditor _activeEditor;
		private CellWidget _activeWidget;
		private Point _dragStart = Point.Empty;
		private Row _dragOverRow;

		public VirtualTree()
		{
			Columns = new ColumnList(this);
			SelectedRows = new RowSelectionList(this);
			_grid.Dock = DockStyle.Fill;
			_grid.VirtualMode = true;
			_grid.ReadOnly = true;
			_grid.AllowUserToAddRows = false;
			_grid.AllowUserToDeleteRows = false;
			_grid.RowHeadersVisible = false;
			_grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			_grid.BackgroundColor = SystemColors.Window;
			_grid.BorderStyle = BorderStyle.None;
			_grid.CellValueNeeded += (s, e) => e.Value = "";
			_grid.CellPainting += OnGridCellPainting;
			_grid.SelectionChanged += OnGridSelectionChanged;
			_grid.CellMouseClick += OnGridCellMouseClick;
			_grid.ColumnHeaderMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) HeaderContextMenu?.Show(_grid, e.Location); };
			_grid.KeyDown += OnGridKeyDown;
			_grid.MouseDown += (s, e) => { _dragStart = e.Location; OnMouseDown(e); };
			_grid.MouseMove += OnGridMouseMove;
			_grid.MouseUp += (s, e) => { _dragStart = Point.Empty; OnMouseUp(e); };
			_grid.MouseClick += (s, e) => OnMouseClick(e);
			_grid.DoubleClick += (s, e) => OnDoubleClick(e);
			_grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
			_grid.KeyPress += (s, e) => OnKeyPress(e);
			_grid.KeyUp += (s, e) => OnKeyUp(e);
			_grid.DragOver += OnGridDragOver;
			_grid.DragDrop += OnGridDragDrop;
			_grid.DragLeave += (s, e) => SetDragOverRow(null);
			Controls.Add(_grid);
		}

		#region properties

		public ColumnList Columns { get; }
		public RowBindingList RowBindings { get; } = new RowBindingList();
		public EditorList Editors { get; } = new EditorList();
		public RowSelectionList SelectedRows { get; }
		public Column MainColumn { get; set; }
		public LineStyle LineStyle { get { return _grid.CellBorderStyle == DataGridViewCellBorderStyle.None ? LineStyle.None : LineStyle.Grid; } set { _grid.CellBorderStyle = value == LineStyle.Grid ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.None; } }
		public Style RowStyle { get; } = new Style();
		public Style RowOddStyle { get; } = new Style();
		public bool ShowColumnHeaders { get { return _grid.ColumnHeadersVisible; } set { _grid.ColumnHeadersVisible = value; } }
		public bool AllowMultiSelect { get { return _grid.MultiSelect; } set { _grid.MultiSelect = value; } }
		public bool AllowRowResize { get { return _grid.AllowUserToResizeRows; } set { _grid.AllowUserToResizeRows = value; } }
		public bool AllowIndividualRowResize { get; set; }
		public bool AllowUserPinnedColumns { get; set; }
		public bool AutoFitColumns { get { return _grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill; } set { _grid.AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None; } }
		public int RowHeight { get { return _grid.RowTemplate.Height; } set { _grid.RowTemplate.Height = value; RebuildVisible(); } }
		public new BorderStyle BorderStyle { get { return _grid.BorderStyle; } set { _grid.BorderStyle = value; } }
		public override Color BackColor { get { return _grid.BackgroundColor; } set { _grid.BackgroundColor = value; base.BackColor = value; } }
		public override bool AllowDrop { get { return _grid.AllowDrop; } set { _grid.AllowDrop = value; } }

		public ContextMenuStrip HeaderContextMenu { get; set; }
		public bool ShowScrollHint { get; set; }
		public override ContextMenuStrip ContextMenuStrip { get { return base.ContextMenuStrip; } set { base.ContextMenuStrip = value; _grid.ContextMenuStrip = value; } }
		public bool ShowRootRow { get { return _showRootRow; } set { _showRootRow = value; RebuildVisible(); } }

		/// <summary>The item of the root row; its children are asked for through GetChildren.</summary>
		public object DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; _root = null; SelectedRows.Rows.Clear(); UpdateRows(); }
		}

		public Row RootRow
		{
			get
			{
				if (_root == null && _dataSource != null) { _root = new Row(this, null, _dataSource); _root.Expanded = true; }
				return _root;
			}
		}

		public Row SelectedRow
		{
			get { return SelectedRows.Count > 0 ? SelectedRows[0] : null; }
			set { SetSelectedRow(value); }
		}

		public object SelectedItem
		{
			get { return SelectedRow?.Item; }
			set { SelectedRow = value == null ? null : FindRow(value); }
		}

		public IList SelectedItems
		{
			get { var items = new ArrayList(); foreach (Row r in SelectedRows) items.Add(r.Item); return items; }
		}

		public Row FocusRow
		{
			get { int i = _grid.CurrentCell?.RowIndex ?? -1; return i >= 0 && i < _visible.Count ? _visible[i] : null; }
			set { SetFocusRow(value, false); }
		}

		#endregion

		#region events

		public event GetChildrenHandler GetChildren;
		public event GetChildPolicyHandler GetChildPolicy;
		public event GetRowDataHandler GetRowData;
		public event GetCellDataHandler GetCellData;
		public event SetCellValueHandler SetCellValue;
		public event GetBindingHandler GetBinding;
		public event EventHandler SelectionChanged;
		public event GetAllowRowDragHandler GetAllowRowDrag;
		public event GetAllowedRowDropLocationsHandler GetAllowedRowDropLocations;
		public event GetRowDropEffectHandler GetRowDropEffect;
		public event RowDropHandler RowDrop;
		public event RowEventHandler RowDragEnter;
		public event RowEventHandler RowDragLeave;

		#endregion

		#region rows

		/// <summary>The binding for a row: the GetBinding answer, else the first binding whose type matches the item.</summary>
		public RowBinding GetRowBinding(Row row)
		{
			RowBinding binding = row == null ? null : RowBindings.Find(b => b.Matches(row.Item));
			var e = new GetBindingEventArgs(row, binding);
			GetBinding?.Invoke(this, e);
			return e.RowBinding;
		}

		protected virtual IEnumerable OnGetChildren(Row row)
		{
			var e = new GetChildrenEventArgs(row);
			if (GetChildren != null) GetChildren(this, e);
			else e.Children = GetRowBinding(row)?.GetChildren(row) ?? (row.ParentRow == null ? row.Item as IEnumerable : null);
			IEnumerable children = e.Children;
			if (children is DataTable dt) children = dt.Rows;
			else if (children is DataView dv) { var rows = new List<DataRow>(); foreach (DataRowView v in dv) rows.Add(v.Row); children = rows; }
			return children;
		}

		protected virtual RowChildPolicy OnGetChildPolicy(Row row)
		{
			var e = new GetChildPolicyEventArgs(row);
			GetChildPolicy?.Invoke(this, e);
			return e.ChildPolicy;
		}

		protected virtual void OnGetRowData(Row row, RowData rowData)
		{
			GetRowData?.Invoke(this, new GetRowDataEventArgs(row, rowData));
		}

		protected virtual void OnGetCellData(Row row, Column column, CellData cellData)
		{
			RowBinding binding = GetRowBinding(row);
			if (binding != null) binding.GetCellData(row, column, cellData);
			else cellData.Value = ItemValues.Get(row.Item, column.DataField ?? column.Name);
			GetCellData?.Invoke(this, new GetCellDataEventArgs(row, column, cellData));
		}

		protected virtual void OnSetCellValue(Row row, Column column, object oldValue, object newValue)
		{
			var e = new SetCellValueEventArgs(row, column, oldValue, newValue);
			if (SetCellValue != null) SetCellValue(this, e);
			else GetRowBinding(row)?.SetCellValue(row, column, newValue);
		}

		protected virtual CellWidget CreateCellWidget(RowWidget rowWidget, Column column)
		{
			return new CellWidget(rowWidget, column);
		}

		internal List<Row> LoadChildren(Row row)
		{
			if (row.ChildRows != null) return row.ChildRows;
			row.ChildRows = new List<Row>();
			IEnumerable items = OnGetChildPolicy(row) == RowChildPolicy.NeverHasChildren && row.ParentRow != null ? null : OnGetChildren(row);
			if (items != null)
				foreach (object item in items) row.ChildRows.Add(new Row(this, row, item));
			return row.ChildRows;
		}

		private bool HasChildren(Row row)
		{
			switch (OnGetChildPolicy(row))
			{
				case RowChildPolicy.NeverHasChildren: return false;
				case RowChildPolicy.HasChildren: return row.ChildRows == null || row.ChildRows.Count > 0;
				default: return LoadChildren(row).Count > 0;
			}
		}

		/// <summary>Asks again for every loaded row's children, keeping the rows (and their expansion) of items still there.</summary>
		public void UpdateRows()
		{
			if (RootRow != null) Reload(RootRow, true);
			RebuildVisible();
		}

		internal void ReloadChildren(Row row, bool recursive)
		{
			Reload(row, recursive);
			RebuildVisible();
		}

		private void Reload(Row row, bool recursive)
		{
			List<Row> old = row.ChildRows;
			if (old == null) return;
			row.ChildRows = null;
			List<Row> fresh = LoadChildren(row);
			for (int i = 0; i < fresh.Count; i++)
			{
				Row prev = old.Find(r => Equals(r.Item, fresh[i].Item));
				if (prev != null) { fresh[i] = prev; if (recursive) Reload(prev, true); }
			}
		}

		public void UpdateRowData(Row row) { _grid.Invalidate(); }

		public Row FindRow(object item)
		{
			return item == null || RootRow == null ? null : Find(RootRow, item);
		}

		private Row Find(Row row, object item)
		{
			if (Equals(row.Item, item)) return row;
			foreach (Row child in LoadChildren(row))
			{
				if (Equals(child.Item, item)) return child;
				if (child.ChildRows != null) { Row r = Find(child, item); if (r != null) return r; }
			}
			return null;
		}

		internal void SetExpanded(Row row, bool expanded)
		{
			row.Expanded = expanded;
			if (expanded) for (Row p = row.ParentRow; p != null; p = p.ParentRow) p.Expanded = true;
			RebuildVisible();
		}

		internal void EnsureVisible(Row row)
		{
			if (row.ParentRow != null && !_visible.Contains(row)) SetExpanded(row.ParentRow, true);
			int i = _visible.IndexOf(row);
			if (i >= 0 && (i < _grid.FirstDisplayedScrollingRowIndex || i >= _grid.FirstDisplayedScrollingRowIndex + _grid.DisplayedRowCount(false)))
				_grid.FirstDisplayedScrollingRowIndex = i;
		}

		public void ExpandAll()
		{
			if (RootRow == null) return;
			var stack = new Stack<Row>(); stack.Push(RootRow);
			while (stack.Count > 0) { Row r = stack.Pop(); r.Expanded = true; foreach (Row c in LoadChildren(r)) if (c.Level < 32) stack.Push(c); }
			RebuildVisible();
		}

		private void RebuildVisible()
		{
			_syncing = true;
			_visible.Clear();
			if (RootRow != null)
			{
				if (_showRootRow) AddVisible(RootRow); else foreach (Row r in LoadChildren(RootRow)) AddVisible(r);
			}
			_grid.RowCount = 0;
			if (_grid.ColumnCount > 0) _grid.RowCount = _visible.Count;
			SelectedRows.Rows.RemoveAll(r => !_visible.Contains(r));
			_syncing = false;
			SyncGridSelection();
			_grid.Invalidate();
		}

		private void AddVisible(Row row)
		{
			_visible.Add(row);
			if (row.Expanded) foreach (Row c in LoadChildren(row)) AddVisible(c);
		}

		internal void RebuildColumns()
		{
			_grid.Columns.Clear();
			foreach (Column c in Columns)
				_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = c.Name, HeaderText = c.Caption ?? c.Name, Width = Math.Max(c.Width, 5), MinimumWidth = Math.Max(c.MinWidth, 2), SortMode = DataGridViewColumnSortMode.NotSortable, Visible = c.Active });
			RebuildVisible();
		}

		#endregion

		#region selection

		private void SelectCore(Row row, bool selected)
		{
			if (selected && !_visible.Contains(row) && row.ParentRow != null) SetExpanded(row.ParentRow, true);
			if (selected && !SelectedRows.Rows.Contains(row)) SelectedRows.Rows.Add(row);
			if (!selected) SelectedRows.Rows.Remove(row);
			SyncGridSelection();
		}

		private void SyncGridSelection()
		{
			_syncing = true;
			_grid.ClearSelection();
			foreach (Row r in SelectedRows.Rows) { int i = _visible.IndexOf(r); if (i >= 0) _grid.Rows[i].Selected = true; }
			_syncing = false;
		}

		internal void SetRowSelected(Row row, bool selected)
		{
			SelectCore(row, selected);
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void ClearSelection()
		{
			SelectedRows.Rows.Clear();
			SyncGridSelection();
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void SetSelectedRow(Row row)
		{
			SelectedRows.Rows.Clear();
			if (row != null) { SelectCore(row, true); MoveFocus(row); }
			else SyncGridSelection();
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void MoveFocus(Row row)
		{
			if (!_visible.Contains(row) && row.ParentRow != null) SetExpanded(row.ParentRow, true);
			int i = _visible.IndexOf(row);
			if (i < 0 || _grid.ColumnCount == 0) return;
			_syncing = true;
			_grid.CurrentCell = _grid.Rows[i].Cells[0];
			_syncing = false;
			SyncGridSelection();
		}

		public void SetFocusRow(Row row, bool select)
		{
			if (row == null) return;
			if (select) SetSelectedRow(row); else MoveFocus(row);
		}

		private void OnGridSelectionChanged(object sender, EventArgs e)
		{
			if (_syncing) return;
			SelectedRows.Rows.Clear();
			foreach (DataGridViewRow gr in _grid.SelectedRows) if (gr.Index < _visible.Count) SelectedRows.Rows.Insert(0, _visible[gr.Index]);
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region painting

		private Column MainOrFirst { get { return MainColumn ?? (Columns.Count > 0 ? Columns[0] : null); } }

		private void OnGridCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= _visible.Count || e.ColumnIndex < 0) return;
			Row row = _visible[e.RowIndex];
			Column column = Columns[e.ColumnIndex];
			bool odd = e.RowIndex % 2 == 1;
			var rowData = new RowData { EvenStyle = new Style(RowStyle), OddStyle = new Style(odd ? RowOddStyle : RowStyle) };
			OnGetRowData(row, rowData);
			var cellData = new CellData { EvenStyle = new Style(rowData.EvenStyle) { HorzAlignment = column.CellStyle.HorzAlignment }, OddStyle = new Style(rowData.OddStyle) { HorzAlignment = column.CellStyle.HorzAlignment } };
			OnGetCellData(row, column, cellData);
			Style style = new Style(odd ? cellData.OddStyle : cellData.EvenStyle);
			if (style.Font == null) style.Font = column.CellStyle.Font ?? Font;
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			if (selected) { style.BackColor = SystemColors.Highlight; style.ForeColor = SystemColors.HighlightText; }
			using (var back = new SolidBrush(style.BackColor)) e.Graphics.FillRectangle(back, e.CellBounds);
			if (!style.BorderColor.IsEmpty) using (var pen = new Pen(style.BorderColor)) e.Graphics.DrawRectangle(pen, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
			if (LineStyle == LineStyle.Grid) e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
			Rectangle rect = e.CellBounds;
			if (column == MainOrFirst)
			{
				int depth = row.Level - (_showRootRow ? 0 : 1);
				rect.X += depth * Indent; rect.Width -= depth * Indent;
				if (HasChildren(row))
					e.Graphics.DrawString(row.Expanded ? "\u2212" : "+", Font, Brushes.Gray, rect.X + 2, rect.Y + (rect.Height - Font.Height) / 2);
				rect.X += Indent; rect.Width -= Indent;
				if (rowData.Icon != null)
				{
					DrawingUtilities.DrawIcon(e.Graphics, rowData.Icon, rect.X, rect.Y + Math.Max(0, (rect.Height - 16) / 2), false);
					rect.X += 18; rect.Width -= 18;
				}
			}
			CellWidget widget = CreateCellWidget(new RowWidget(this, row), column);
			widget.CellData = cellData;
			widget.Bounds = rect;
			widget.Paint(e.Graphics, style);
			e.Handled = true;
		}

		#endregion

		#region mouse, keys, editing

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_grid.Focus();
		}

		private void OnGridCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= _visible.Count || e.ColumnIndex < 0) return;
			Row row = _visible[e.RowIndex];
			Column column = Columns[e.ColumnIndex];
			if (column == MainOrFirst)
			{
				int glyph = (row.Level - (_showRootRow ? 0 : 1)) * Indent;
				if (e.X >= glyph && e.X < glyph + Indent && HasChildren(row)) { SetExpanded(row, !row.Expanded); return; }
			}
			EditCell(row, column);
		}

		private void OnGridKeyDown(object sender, KeyEventArgs e)
		{
			Row row = FocusRow;
			if (row == null) return;
			if (e.KeyCode == Keys.Right && !row.Expanded && HasChildren(row)) { SetExpanded(row, true); e.Handled = true; }
			else if (e.KeyCode == Keys.Left && row.Expanded) { SetExpanded(row, false); e.Handled = true; }
			else if (e.KeyCode == Keys.F2) { EditFirstCellInFocusRow(); e.Handled = true; }
			OnKeyDown(e);
		}

		/// <summary>Opens the first editable cell of the focus row in its editor.</summary>
		public void EditFirstCellInFocusRow()
		{
			if (FocusRow == null) return;
			foreach (Column c in Columns) if (EditCell(FocusRow, c)) return;
		}

		private bool EditCell(Row row, Column column)
		{
			EndEdit();
			var cellData = new CellData();
			OnGetCellData(row, column, cellData);
			CellEditor editor = cellData.Editor ?? column.CellEditor;
			int i = _visible.IndexOf(row);
			if (editor?.Control == null || i < 0) return false;
			_activeEditor = editor;
			_activeWidget = CreateCellWidget(new RowWidget(this, row), column);
			_activeWidget.CellData = cellData;
			Rectangle bounds = _grid.GetCellDisplayRectangle(Columns.IndexOf(column), i, false);
			_activeWidget.Bounds = bounds;
			Control ctrl = editor.Control;
			if (ctrl.Parent != _grid) _grid.Controls.Add(ctrl);
			ctrl.Bounds = new Rectangle(bounds.X, bounds.Y, editor.UseCellWidth ? bounds.Width : ctrl.Width, editor.UseCellHeight ? bounds.Height : ctrl.Height);
			editor.Initialize(_activeWidget);
			editor.SetValue(_activeWidget, cellData.Value);
			ctrl.Visible = true;
			ctrl.Leave += OnEditorLeave;
			ctrl.Focus();
			return true;
		}

		private void OnEditorLeave(object sender, EventArgs e) { EndEdit(); }

		private void EndEdit()
		{
			CellEditor editor = _activeEditor;
			CellWidget widget = _activeWidget;
			if (editor == null) return;
			_activeEditor = null; _activeWidget = null;
			editor.Control.Leave -= OnEditorLeave;
			object value = editor.GetValue(widget);
			editor.Control.Visible = false;
			if (!Equals(value, widget.CellData.Value)) OnSetCellValue(widget.Row, widget.Column, widget.CellData.Value, value);
			_grid.Invalidate();
		}

		private Row RowAt(int clientX, int clientY)
		{
			DataGridView.HitTestInfo hit = _grid.HitTest(clientX, clientY);
			return hit.RowIndex >= 0 && hit.RowIndex < _visible.Count ? _visible[hit.RowIndex] : null;
		}

		private void OnGridMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(e);
			if (e.Button != MouseButtons.Left || _dragStart == Point.Empty || SelectedRows.Count == 0) return;
			if (Math.Abs(e.X - _dragStart.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - _dragStart.Y) < SystemInformation.DragSize.Height) return;
			_dragStart = Point.Empty;
			var drag = new GetAllowRowDragEventArgs(SelectedRow);
			GetAllowRowDrag?.Invoke(this, drag);
			if (!drag.AllowDrag) return;
			var data = new DataObject();
			data.SetData(typeof(Row[]), new List<Row>(SelectedRows).ToArray());
			DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
		}

		private void SetDragOverRow(Row row)
		{
			if (row == _dragOverRow) return;
			if (_dragOverRow != null) RowDragLeave?.Invoke(this, new RowEventArgs(_dragOverRow));
			_dragOverRow = row;
			if (row != null) RowDragEnter?.Invoke(this, new RowEventArgs(row));
		}

		private RowDropLocation DropLocationAt(DragEventArgs e, out Row row)
		{
			Point p = _grid.PointToClient(new Point(e.X, e.Y));
			row = RowAt(p.X, p.Y);
			var args = new GetAllowedRowDropLocationsEventArgs(row, e.Data);
			GetAllowedRowDropLocations?.Invoke(this, args);
			return args.AllowedDropLocations;
		}

		private void OnGridDragOver(object sender, DragEventArgs e)
		{
			RowDropLocation location = DropLocationAt(e, out Row row);
			SetDragOverRow(row);
			var args = new GetRowDropEffectEventArgs(row, e.Data, location, location == RowDropLocation.None ? DragDropEffects.None : DragDropEffects.Copy);
			GetRowDropEffect?.Invoke(this, args);
			e.Effect = args.DropEffect;
			OnDragOver(e);
		}

		private void OnGridDragDrop(object sender, DragEventArgs e)
		{
			RowDropLocation location = DropLocationAt(e, out Row row);
			SetDragOverRow(null);
			if (location != RowDropLocation.None) RowDrop?.Invoke(this, new RowDropEventArgs(row, e.Data, location, e.Effect));
			OnDragDrop(e);
		}

		#endregion
	}
}
