// Stand-in for Infralution's VirtualTree library: rows, columns, bindings, styles, editors and event arguments the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls
{
	/// <summary>A text box used as a cell editor control.</summary>
	public class UniversalEditBox : TextBox
	{
	}

	public static class DrawingUtilities
	{
		public static void DrawIcon(Graphics graphics, Icon icon, int x, int y, bool printing)
		{
			if (icon != null) graphics.DrawIcon(icon, new Rectangle(x, y, icon.Width, icon.Height));
		}
	}
}

namespace Infralution.Controls.VirtualTree
{
	public enum RowChildPolicy { CheckForChildren, HasChildren, NeverHasChildren, NoChildren = NeverHasChildren }

	[Flags]
	public enum RowDropLocation { None = 0, OnRow = 1, AboveRow = 2, BelowRow = 4 }

	public enum LineStyle { None, Grid, Dots, Solid }

	public enum CellEditorDisplayMode { OnEdit, Always }

	public enum ColumnAutoSizePolicy { Manual, AutoSize, AutoIncrease }

	/// <summary>Drawing attributes of a row or cell; a copy starts from the style it is made from.</summary>
	public class Style
	{
		public Style() { }
		public Style(Style parent)
		{
			if (parent == null) return;
			Font = parent.Font; BackColor = parent.BackColor; ForeColor = parent.ForeColor;
			HorzAlignment = parent.HorzAlignment; VertAlignment = parent.VertAlignment; WordWrap = parent.WordWrap; BorderColor = parent.BorderColor;
		}
		public Font Font { get; set; }
		public Color BackColor { get; set; } = SystemColors.Window;
		public Color ForeColor { get; set; } = SystemColors.WindowText;
		public StringAlignment HorzAlignment { get; set; } = StringAlignment.Near;
		public StringAlignment VertAlignment { get; set; } = StringAlignment.Center;
		public bool WordWrap { get; set; }
		public Color BorderColor { get; set; } = Color.Empty;
	}

	public class RowData
	{
		public Icon Icon { get; set; }
		public Style EvenStyle { get; set; }
		public Style OddStyle { get; set; }
	}

	public class CellData
	{
		public object Value { get; set; }
		public CellEditor Editor { get; set; }
		public Style EvenStyle { get; set; }
		public Style OddStyle { get; set; }
	}

	/// <summary>One row of the tree: the item it shows and its place under its parent.</summary>
	public class Row
	{
		internal readonly VirtualTree Tree;
		internal List<Row> ChildRows;

		internal Row(VirtualTree tree, Row parent, object item)
		{
			Tree = tree; ParentRow = parent; Item = item;
			Level = parent == null ? 0 : parent.Level + 1;
		}

		public object Item { get; }
		public Row ParentRow { get; }
		public int Level { get; }

		public bool Selected
		{
			get { return Tree.SelectedRows.Contains(this); }
			set { Tree.SetRowSelected(this, value); }
		}

		public bool Expanded { get; internal set; }

		/// <summary>The items of this row's children, asked for when first needed.</summary>
		public IList ChildItems
		{
			get { var items = new ArrayList(); foreach (Row r in Tree.LoadChildren(this)) items.Add(r.Item); return items; }
		}

		/// <summary>Asks again for this row's children; recursive also for the loaded rows below.</summary>
		public void UpdateChildren(bool updateData, bool recursive) { Tree.ReloadChildren(this, recursive); }

		public void Expand() { Tree.SetExpanded(this, true); }
		public void EnsureVisible() { Tree.EnsureVisible(this); }
		public void Collapse() { Tree.SetExpanded(this, false); }

		public Row ChildRow(object item)
		{
			foreach (Row r in Tree.LoadChildren(this))
				if (Equals(r.Item, item)) return r;
			return null;
		}

		public Row ChildRowByIndex(int index)
		{
			List<Row> rows = Tree.LoadChildren(this);
			return index >= 0 && index < rows.Count ? rows[index] : null;
		}
	}

	public class Column
	{
		internal VirtualTree Tree;
		public string Name { get; set; }
		public string Caption { get { return caption; } set { caption = value; if (Tree != null) Tree.RebuildColumns(); } }
		private string caption;
		public string DataField { get; set; }
		public int Width { get; set; } = 100;
		public int MinWidth { get; set; }
		public bool Movable { get; set; } = true;
		public bool Sortable { get; set; } = true;
		public ColumnAutoSizePolicy AutoSizePolicy { get; set; }
		public bool Active { get { return active; } set { active = value; if (Tree != null) Tree.RebuildColumns(); } }
		private bool active = true;
		public int AutoFitWeight { get; set; } = 1;
		public CellEditor CellEditor { get; set; }
		public Style CellStyle { get; } = new Style();
		public override string ToString() { return Caption ?? Name; }
	}

	public class ColumnList : IEnumerable<Column>
	{
		private readonly List<Column> _list = new List<Column>();
		private readonly VirtualTree _tree;
		internal ColumnList(VirtualTree tree) { _tree = tree; }
		public int Count { get { return _list.Count; } }
		public Column this[int index] { get { return _list[index]; } }
		public Column this[string name] { get { return _list.Find(c => c.Name == name); } }
		public void Add(Column column) { column.Tree = _tree; _list.Add(column); _tree.RebuildColumns(); }
		public void AddRange(Column[] columns) { foreach (Column c in columns) Add(c); }
		public void Remove(Column column) { _list.Remove(column); _tree.RebuildColumns(); }
		public void Clear() { _list.Clear(); _tree.RebuildColumns(); }
		public int IndexOf(Column column) { return _list.IndexOf(column); }
		public IEnumerator<Column> GetEnumerator() { return _list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
	}

	/// <summary>The selected rows of a tree; clearing it clears the tree's selection.</summary>
	public class RowSelectionList : IEnumerable<Row>
	{
		private readonly VirtualTree _tree;
		internal readonly List<Row> Rows = new List<Row>();
		internal RowSelectionList(VirtualTree tree) { _tree = tree; }
		public int Count { get { return Rows.Count; } }
		public Row this[int index] { get { return Rows[index]; } }
		public bool Contains(Row row) { return Rows.Contains(row); }
		public void Add(Row row) { _tree.SetRowSelected(row, true); }
		public void Remove(Row row) { _tree.SetRowSelected(row, false); }
		public void Clear() { _tree.ClearSelection(); }
		public IEnumerator<Row> GetEnumerator() { return Rows.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return Rows.GetEnumerator(); }
	}

	/// <summary>Reads a value by property name from an object, or by column name from a DataRow.</summary>
	internal static class ItemValues
	{
		internal static object Get(object item, string field)
		{
			if (item == null || string.IsNullOrEmpty(field)) return null;
			if (item is DataRow dr) return dr.Table.Columns.Contains(field) ? dr[field] : null;
			if (item is DataRowView drv) return drv.Row.Table.Columns.Contains(field) ? drv[field] : null;
			PropertyDescriptor p = TypeDescriptor.GetProperties(item)[field];
			return p?.GetValue(item);
		}

		internal static bool Set(object item, string field, object value)
		{
			if (item == null || string.IsNullOrEmpty(field)) return false;
			if (item is DataRow dr && dr.Table.Columns.Contains(field)) { dr[field] = value ?? DBNull.Value; return true; }
			PropertyDescriptor p = TypeDescriptor.GetProperties(item)[field];
			if (p == null || p.IsReadOnly) return false;
			p.SetValue(item, value);
			return true;
		}
	}

	public abstract class RowBinding
	{
		public string Name { get; set; }
		public abstract void GetCellData(Row row, Column column, CellData cellData);
		internal abstract bool SetCellValue(Row row, Column column, object value);
		internal abstract bool Matches(object item);
		internal virtual IEnumerable GetChildren(Row row) { return null; }
	}

	public class ObjectCellBinding
	{
		public Column Column { get; set; }
		public string Field { get; set; }
	}

	public class CellBindingList : List<ObjectCellBinding> { }

	/// <summary>Binds rows whose item is of TypeName: cells show the item's Field properties, children come from ChildProperty.</summary>
	public class ObjectRowBinding : RowBinding
	{
		public string TypeName { get; set; }
		public string ChildProperty { get; set; }
		public string ParentProperty { get; set; }
		public CellBindingList CellBindings { get; } = new CellBindingList();

		private string FieldOf(Column column)
		{
			ObjectCellBinding cb = CellBindings.Find(b => b.Column == column);
			return cb != null ? cb.Field : (column.DataField ?? column.Name);
		}

		public override void GetCellData(Row row, Column column, CellData cellData)
		{
			cellData.Value = ItemValues.Get(row.Item, FieldOf(column));
		}

		internal override bool SetCellValue(Row row, Column column, object value)
		{
			return ItemValues.Set(row.Item, FieldOf(column), value);
		}

		internal override bool Matches(object item)
		{
			if (item == null || string.IsNullOrEmpty(TypeName)) return item != null;
			for (Type t = item.GetType(); t != null; t = t.BaseType)
				if (t.FullName == TypeName || t.Name == TypeName) return true;
			return false;
		}

		internal override IEnumerable GetChildren(Row row)
		{
			return string.IsNullOrEmpty(ChildProperty) ? null : ItemValues.Get(row.Item, ChildProperty) as IEnumerable;
		}
	}

	public class RowBindingList : List<RowBinding>
	{
		public RowBinding this[string name] { get { return Find(b => b.Name == name); } }
	}

	/// <summary>A control that edits a cell: shown over the cell, given its value and read back when left.</summary>
	public class CellEditor : Component
	{
		public CellEditor() { }
		public CellEditor(Control control) { Control = control; }
		public Control Control { get; set; }
		public CellEditorDisplayMode DisplayMode { get; set; }
		public ContentAlignment CellAlignment { get; set; } = ContentAlignment.MiddleLeft;
		public bool UseCellHeight { get; set; } = true;
		public bool UseCellWidth { get; set; } = true;
		public bool EnsureVisibleOnFocus { get; set; }
		public string ValueProperty { get; set; } = "Value";

		public event CellEditorInitializeHandler InitializeControl;
		public event CellEditorSetValueHandler SetControlValue;
		public event CellEditorGetValueHandler GetControlValue;

		internal void Initialize(CellWidget widget)
		{
			InitializeControl?.Invoke(this, new CellEditorInitializeEventArgs(Control, widget));
		}

		internal void SetValue(CellWidget widget, object value)
		{
			var e = new CellEditorSetValueEventArgs(Control, widget, value);
			if (SetControlValue != null) { SetControlValue(this, e); return; }
			if (Control is CheckBox cb) cb.Checked = value is bool b && b;
			else if (!ItemValues.Set(Control, ValueProperty, value)) Control.Text = value?.ToString() ?? "";
		}

		internal object GetValue(CellWidget widget)
		{
			object value;
			if (Control is CheckBox cb) value = cb.Checked;
			else value = TypeDescriptor.GetProperties(Control)[ValueProperty] != null ? ItemValues.Get(Control, ValueProperty) : Control.Text;
			var e = new CellEditorGetValueEventArgs(Control, widget, value);
			GetControlValue?.Invoke(this, e);
			return e.Value;
		}
	}

	public class EditorList : List<CellEditor> { }

	public class RowWidget
	{
		internal RowWidget(VirtualTree tree, Row row) { Tree = tree; Row = row; }
		public VirtualTree Tree { get; }
		public Row Row { get; }
	}

	/// <summary>Draws one cell; derived widgets override PaintForeground.</summary>
	public class CellWidget
	{
		public CellWidget(RowWidget rowWidget, Column column) { RowWidget = rowWidget; Column = column; }
		public RowWidget RowWidget { get; }
		public Column Column { get; }
		public Row Row { get { return RowWidget.Row; } }
		public VirtualTree Tree { get { return RowWidget.Tree; } }
		public CellData CellData { get; internal set; }
		public Rectangle Bounds { get; internal set; }

		internal void Paint(Graphics graphics, Style style) { PaintForeground(graphics, style, false); }

		protected virtual void PaintForeground(Graphics graphics, Style style, bool printing)
		{
			object v = CellData?.Value;
			string text = v is bool b ? (b ? "\u2611" : "\u2610") : Convert.ToString(v);
			PaintText(graphics, Bounds, style, text, printing);
		}

		protected virtual void PaintText(Graphics graphics, Rectangle rect, Style style, string text, bool printing)
		{
			using (var format = new StringFormat { Alignment = style.HorzAlignment, LineAlignment = style.VertAlignment, Trimming = StringTrimming.EllipsisCharacter })
			using (var brush = new SolidBrush(style.ForeColor))
			{
				if (!style.WordWrap) format.FormatFlags |= StringFormatFlags.NoWrap;
				graphics.DrawString(text ?? "", style.Font ?? Tree.Font, brush, rect, format);
			}
		}
	}

	public class RowEventArgs : EventArgs
	{
		public RowEventArgs(Row row) { Row = row; }
		public Row Row { get; }
	}

	public class GetChildrenEventArgs : RowEventArgs
	{
		public GetChildrenEventArgs(Row row) : base(row) { }
		public IEnumerable Children { get; set; }
	}

	public class GetChildPolicyEventArgs : RowEventArgs
	{
		public GetChildPolicyEventArgs(Row row) : base(row) { }
		public RowChildPolicy ChildPolicy { get; set; } = RowChildPolicy.CheckForChildren;
	}

	public class GetRowDataEventArgs : RowEventArgs
	{
		public GetRowDataEventArgs(Row row, RowData rowData) : base(row) { RowData = rowData; }
		public RowData RowData { get; }
	}

	public class GetCellDataEventArgs : RowEventArgs
	{
		public GetCellDataEventArgs(Row row, Column column, CellData cellData) : base(row) { Column = column; CellData = cellData; }
		public Column Column { get; }
		public CellData CellData { get; }
	}

	public class SetCellValueEventArgs : RowEventArgs
	{
		public SetCellValueEventArgs(Row row, Column column, object oldValue, object newValue) : base(row) { Column = column; OldValue = oldValue; NewValue = newValue; }
		public Column Column { get; }
		public object OldValue { get; }
		public object NewValue { get; set; }
		public bool Cancel { get; set; }
	}

	public class GetBindingEventArgs : RowEventArgs
	{
		public GetBindingEventArgs(Row row, RowBinding binding) : base(row) { RowBinding = binding; }
		public RowBinding RowBinding { get; set; }
	}

	public class GetAllowRowDragEventArgs : RowEventArgs
	{
		public GetAllowRowDragEventArgs(Row row) : base(row) { }
		public bool AllowDrag { get; set; } = true;
	}

	public class GetAllowedRowDropLocationsEventArgs : RowEventArgs
	{
		public GetAllowedRowDropLocationsEventArgs(Row row, IDataObject data) : base(row) { Data = data; }
		public IDataObject Data { get; }
		public RowDropLocation AllowedDropLocations { get; set; }
	}

	public class GetRowDropEffectEventArgs : RowEventArgs
	{
		public GetRowDropEffectEventArgs(Row row, IDataObject data, RowDropLocation location, DragDropEffects effect) : base(row) { Data = data; DropLocation = location; DropEffect = effect; }
		public IDataObject Data { get; }
		public RowDropLocation DropLocation { get; }
		public DragDropEffects DropEffect { get; set; }
	}

	public class RowDropEventArgs : RowEventArgs
	{
		public RowDropEventArgs(Row row, IDataObject data, RowDropLocation location, DragDropEffects effect) : base(row) { Data = data; DropLocation = location; DropEffect = effect; }
		public IDataObject Data { get; }
		public RowDropLocation DropLocation { get; }
		public DragDropEffects DropEffect { get; }
	}

	public class CellEditorEventArgs : EventArgs
	{
		public CellEditorEventArgs(Control control, CellWidget widget) { Control = control; CellWidget = widget; }
		public Control Control { get; }
		public CellWidget CellWidget { get; }
	}

	public class CellEditorInitializeEventArgs : CellEditorEventArgs
	{
		public CellEditorInitializeEventArgs(Control control, CellWidget widget) : base(control, widget) { }
	}

	public class CellEditorSetValueEventArgs : CellEditorEventArgs
	{
		public CellEditorSetValueEventArgs(Control control, CellWidget widget, object value) : base(control, widget) { Value = value; }
		public object Value { get; }
	}

	public class CellEditorGetValueEventArgs : CellEditorEventArgs
	{
		public CellEditorGetValueEventArgs(Control control, CellWidget widget, object value) : base(control, widget) { Value = value; }
		public object Value { get; set; }
	}

	public delegate void RowEventHandler(object sender, RowEventArgs e);
	public delegate void GetChildrenHandler(object sender, GetChildrenEventArgs e);
	public delegate void GetChildPolicyHandler(object sender, GetChildPolicyEventArgs e);
	public delegate void GetRowDataHandler(object sender, GetRowDataEventArgs e);
	public delegate void GetCellDataHandler(object sender, GetCellDataEventArgs e);
	public delegate void SetCellValueHandler(object sender, SetCellValueEventArgs e);
	public delegate void GetBindingHandler(object sender, GetBindingEventArgs e);
	public delegate void GetAllowRowDragHandler(object sender, GetAllowRowDragEventArgs e);
	public delegate void GetAllowedRowDropLocationsHandler(object sender, GetAllowedRowDropLocationsEventArgs e);
	public delegate void GetRowDropEffectHandler(object sender, GetRowDropEffectEventArgs e);
	public delegate void RowDropHandler(object sender, RowDropEventArgs e);
	public delegate void CellEditorInitializeHandler(object sender, CellEditorInitializeEventArgs e);
	public delegate void CellEditorSetValueHandler(object sender, CellEditorSetValueEventArgs e);
	public delegate void CellEditorGetValueHandler(object sender, CellEditorGetValueEventArgs e);
}
