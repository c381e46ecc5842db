// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinGrid, UltraWinDataSource):
// UltraGrid keeps bands/columns/rows over its DataSource and shows them in a DataGridView (virtual mode),
// raising the layout, row, cell and selection events the callers handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinEditors;

namespace Infragistics.Win.UltraWinGrid
{
	/// <summary>
	/// Imitates the Infragistics grid and in-memory data source for Windows Forms, with the rows of
	/// the first band shown through an inner DataGridView in virtual mode. Binding a data source
	/// builds band 0's columns from the list's property descriptors. It then raises
	/// InitializeLayout and loads rows, raising InitializeRow for each new list object. Edits,
	/// clicks, selection and current-cell changes in the DataGridView are turned back into the
	/// grid's cell-update, selection and row-activate events. Bands found for child lists are kept
	/// but never loaded with rows. Many layout and appearance settings are only stored.
	/// </summary>
	public enum Activation { AllowEdit, ActivateOnly, NoEdit, Disabled }
	public enum AllowAddNew { Default, No, Yes, FixedAddRowOnTop, FixedAddRowOnBottom, TemplateOnBottom, TemplateOnTop, TemplateOnTopWithTabRepeat }
	public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
	public enum ButtonDisplayStyle { Default, Always, OnMouseEnter, OnCellActivate, OnRowActivate }
	public enum CellClickAction { Default, Edit, RowSelect, CellSelect, EditAndSelectText }
	public enum ColumnStyle { Default, Edit, EditButton, CheckBox, TriStateCheckBox, DropDown, DropDownList, DropDownValidate, Button, DropDownCalendar, Date, DateWithoutDropDown, DateTime, DateTimeWithoutDropDown, Time, Integer, Double, Currency, Color, Image, URL }
	public enum ColumnAutoSizeMode { Default, None, VisibleRows, SiblingRowsOnly, AllRowsInBand }
	public enum HeaderClickAction { Default, Select, SortSingle, SortMulti, ExternalSortSingle, ExternalSortMulti }
	public enum LoadStyle { PreloadRows, LoadOnDemand }
	public enum RowSizing { Default, Fixed, Free, Sychronized, AutoFixed, AutoFree }
	public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
	public enum ScrollStyle { Deferred, Immediate }
	public enum SelectType { Default, None, Single, Extended, SingleAutoDrag, ExtendedAutoDrag }
	public enum SortIndicator { Default, None, Ascending, Descending, Disabled }
	public enum ViewStyle { SingleBand, MultiBand }
	public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }
	public enum AllowColSizing { Default, None, Free, Synchronized }
	public enum UltraGridAction
	{
		NextRow, PrevRow, FirstRowInGrid, LastRowInGrid, FirstRowInBand, LastRowInBand, NextCell, PrevCell, NextCellByTab, PrevCellByTab,
		FirstCellInRow, LastCellInRow, EnterEditMode, EnterEditModeAndDropdown, ExitEditMode, DeactivateCell, ActivateCell, ToggleRowSel,
		DeleteRows, CommitRow, UndoCell, UndoRow, AboveCell, BelowCell, PageDownRow, PageUpRow, ToggleCellSel, ToggleCheckbox
	}
	[Flags] public enum UltraGridState { None = 0, InEdit = 1, Row = 2, Cell = 4, RowFirst = 8, RowLast = 16, CellFirst = 32, CellLast = 64 }

	public class GridKeyActionMapping
	{
		public GridKeyActionMapping(Keys keyCode, UltraGridAction actionCode, UltraGridState stateDisallowed, UltraGridState stateRequired, SpecialKeys specialKeysDisallowed, SpecialKeys specialKeysRequired)
		{ KeyCode = keyCode; ActionCode = actionCode; StateDisallowed = stateDisallowed; StateRequired = stateRequired; SpecialKeysDisallowed = specialKeysDisallowed; SpecialKeysRequired = specialKeysRequired; }
		public Keys KeyCode { get; set; }
		public UltraGridAction ActionCode { get; set; }
		public UltraGridState StateDisallowed { get; set; }
		public UltraGridState StateRequired { get; set; }
		public SpecialKeys SpecialKeysDisallowed { get; set; }
		public SpecialKeys SpecialKeysRequired { get; set; }
	}
	[Flags] public enum SpecialKeys { None = 0, Shift = 1, Ctrl = 2, Alt = 4, All = 7, AltCtrl = 6, ShiftCtrl = 3, AltShift = 5 }

	public class GridKeyActionMappings : CollectionBase<GridKeyActionMapping> { }

	// Settings shared by the layout and each band.
	public class UltraGridOverride
	{
		public DefaultableBoolean AllowDelete { get; set; }
		public DefaultableBoolean AllowUpdate { get; set; }
		public AllowAddNew AllowAddNew { get; set; }
		public DefaultableBoolean AllowRowFiltering { get; set; }
		public AllowColSizing AllowColSizing { get; set; }
		public DefaultableBoolean AllowGroupBy { get; set; }
		public DefaultableBoolean RowSelectors { get; set; }
		public HeaderClickAction HeaderClickAction { get; set; }
		public CellClickAction CellClickAction { get; set; }
		public SelectType SelectTypeRow { get; set; }
		public SelectType SelectTypeCell { get; set; }
		public UIElementBorderStyle BorderStyleRow { get; set; }
		public UIElementBorderStyle BorderStyleCell { get; set; }
		public UIElementBorderStyle BorderStyleHeader { get; set; }
		public HeaderStyle HeaderStyle { get; set; }
		public RowSizing RowSizing { get; set; }
		public int CellPadding { get; set; }
		public int RowSizingAutoMaxLines { get; set; }
		public int MaxSelectedRows { get; set; }
		public Appearance RowAppearance { get; set; } = new Appearance();
		public Appearance CellAppearance { get; set; } = new Appearance();
		public Appearance HeaderAppearance { get; set; } = new Appearance();
		public Appearance GroupByRowAppearance { get; set; } = new Appearance();
		public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
		public Appearance CardAreaAppearance { get; set; } = new Appearance();
		public Appearance ActiveCellAppearance { get; set; } = new Appearance();
		public Appearance ActiveRowAppearance { get; set; } = new Appearance();
		public Appearance SelectedRowAppearance { get; set; } = new Appearance();
		public Appearance RowSelectorAppearance { get; set; } = new Appearance();
	}

	public class GroupByBox
	{
		public bool Hidden { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance PromptAppearance { get; set; } = new Appearance();
		public Appearance BandLabelAppearance { get; set; } = new Appearance();
		public string Prompt { get; set; }
	}

	public class UltraGridLayout
	{
		internal UltraGridLayout(UltraGridBase grid) { Grid = grid; Bands = new BandsCollection(this); }
		public UltraGridBase Grid { get; }
		public BandsCollection Bands { get; }
		public BandsCollection BandsSerializer { get { return Bands; } }
		public UltraGridOverride Override { get; } = new UltraGridOverride();
		public GroupByBox GroupByBox { get; } = new GroupByBox();
		public Appearance Appearance { get; set; } = new Appearance();
		public ValueListsCollection ValueLists { get; } = new ValueListsCollection();
		public ScrollStyle ScrollStyle { get; set; }
		public ScrollBounds ScrollBounds { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public AutoFitStyle AutoFitStyle { get; set; }
		public int MaxColScrollRegions { get; set; }
		public int MaxRowScrollRegions { get; set; }
		public DefaultableBoolean CaptionVisible { get; set; }
		public ViewStyle ViewStyle { get; set; }
		public ViewStyleBand ViewStyleBand { get; set; }
		public LoadStyle LoadStyle { get; set; }
		public UIElement UIElement { get { return Grid.CreateUIElement(); } }
	}

	public class BandsCollection : CollectionBase<UltraGridBand>
	{
		readonly UltraGridLayout layout;
		internal BandsCollection(UltraGridLayout layout) { this.layout = layout; }
		public UltraGridBand this[string key] { get { foreach (UltraGridBand b in this) if (b.Key == key) return b; return null; } }
		public bool Exists(string key) { return this[key] != null; }
		public override int Add(UltraGridBand band) { band.Layout = layout; band.Index = Count; return base.Add(band); }
		internal void Reset() { items.Clear(); }
	}

	public class UltraGridColumnHeader
	{
		internal UltraGridColumnHeader(UltraGridColumn column) { Column = column; }
		public UltraGridColumn Column { get; }
		string caption;
		public string Caption { get { return caption ?? Column.Key; } set { caption = value; } }
		public int VisiblePosition { get; set; } = -1;
		public Appearance Appearance { get; set; } = new Appearance();
		public string ToolTipText { get; set; }
		public bool Fixed { get; set; }
		public UltraGridBand Band { get { return Column.Band; } }
	}

	public class BandHeader
	{
		public string Caption { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
	}

	public class UltraGridBand
	{
		public UltraGridBand(string key, int parentColumnIndex) { Key = key; Columns = new ColumnsCollection(this); }
		public UltraGridBand() : this("", -1) { }
		public string Key { get; set; }
		public int Index { get; internal set; }
		public UltraGridLayout Layout { get; internal set; }
		public ColumnsCollection Columns { get; }
		public UltraGridOverride Override { get; } = new UltraGridOverride();
		public BandHeader Header { get; } = new BandHeader();
		public bool Hidden { get; set; }
		public int ColHeaderLines { get; set; } = 1;
		public UltraGridBand ParentBand { get; internal set; }
		public SortedColumnsCollection SortedColumns { get { return new SortedColumnsCollection(this); } }
		internal PropertyDescriptor ChildListProperty;
		public UltraGridRow AddNew() { return Layout?.Grid?.AddNewRow(this); }
		public IEnumerable<UltraGridColumn> OrderedVisibleColumns
		{
			get { return Columns.Where(c => !c.Hidden).OrderBy(c => c.Header.VisiblePosition < 0 ? int.MaxValue : c.Header.VisiblePosition).ThenBy(c => c.Index); }
		}
	}

	public enum PerformAutoSizeType { None, VisibleRows, AllRowsInBand }

	public class SortedColumnsCollection : IEnumerable<UltraGridColumn>
	{
		readonly UltraGridBand band;
		internal SortedColumnsCollection(UltraGridBand band) { this.band = band; }
		List<UltraGridColumn> Sorted { get { return band.Columns.Where(c => c.SortIndicator == SortIndicator.Ascending || c.SortIndicator == SortIndicator.Descending).OrderBy(c => c.SortOrder).ToList(); } }
		public int Count { get { return Sorted.Count; } }
		public UltraGridColumn this[int i] { get { return Sorted[i]; } }
		public void Clear() { foreach (UltraGridColumn c in band.Columns) c.SortIndicator = SortIndicator.None; band.Layout?.Grid?.ApplySort(); }
		public void RefreshSort(bool regroup) { band.Layout?.Grid?.ApplySort(); }
		public void Add(UltraGridColumn column, bool descending) { column.SortIndicator = descending ? SortIndicator.Descending : SortIndicator.Ascending; band.Layout?.Grid?.ApplySort(); }
		/// <summary>
		/// In this stub the groupBy argument is ignored and the column is only sorted, unlike
		/// Infragistics, where passing true also groups the band's rows by that column.
		/// </summary>
		public void Add(UltraGridColumn column, bool descending, bool groupBy) { Add(column, descending); }
		public IEnumerator<UltraGridColumn> GetEnumerator() { return Sorted.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ColumnsCollection : CollectionBase<UltraGridColumn>
	{
		readonly UltraGridBand band;
		internal ColumnsCollection(UltraGridBand band) { this.band = band; }
		public UltraGridColumn this[string key] { get { foreach (UltraGridColumn c in this) if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c; throw new ArgumentException("Key not found: " + key); } }
		public bool Exists(string key) { foreach (UltraGridColumn c in this) if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return true; return false; }
		public UltraGridColumn Add(string key) { UltraGridColumn c = new UltraGridColumn(key); Add(c); return c; }
		public UltraGridColumn Add(string key, string caption) { UltraGridColumn c = Add(key); c.Header.Caption = caption; return c; }
		public override int Add(UltraGridColumn c) { c.Band = band; c.Index = Count; return base.Add(c); }
		public void AddRange(object[] columns) { foreach (object o in columns) if (o is UltraGridColumn c) { if (!Exists(c.Key)) Add(c); } }
		public int IndexOf(string key) { for (int i = 0; i < Count; i++) if (string.Equals(this[i].Key, key, StringComparison.OrdinalIgnoreCase)) return i; return -1; }
		internal UltraGridColumn Find(string key) { foreach (UltraGridColumn c in this) if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c; return null; }
	}

	public class UltraGridColumn
	{
		internal PropertyDescriptor Property;
		internal int SortOrder;
		public UltraGridColumn(string key) { Key = key; Header = new UltraGridColumnHeader(this); }
		public UltraGridColumn(string key, int index, bool hidden) : this(key) { Hidden = hidden; }
		/// <summary>
		/// In this stub the index, value list and sort index arguments are ignored, and the
		/// column's index comes only from its place in the collection. The Infragistics constructor
		/// applies these arguments to the column.
		/// </summary>
		public UltraGridColumn(string key, int index, object valueList, int sortIndex, SortIndicator sortIndicator, bool hidden) : this(key) { Hidden = hidden; SortIndicator = sortIndicator; }
		public UltraGridColumn(string key, int index, int sortIndex, SortIndicator sortIndicator, bool hidden) : this(key) { Hidden = hidden; SortIndicator = sortIndicator; }
		public UltraGridColumn(string key, int index, object valueList, int sortIndex, SortIndicator sortIndicator, bool hidden, object dataType) : this(key) { Hidden = hidden; SortIndicator = sortIndicator; }
		public string Key { get; set; }
		public int Index { get; internal set; }
		public UltraGridBand Band { get; internal set; }
		public UltraGridColumnHeader Header { get; }
		public bool Hidden { get; set; }
		public int Width { get; set; } = 100;
		public int MinWidth { get; set; }
		public int MaxWidth { get; set; }
		public int AutoSizeMinWidth { get; set; }
		public ColumnAutoSizeMode AutoSizeMode { get; set; }
		public Activation CellActivation { get; set; }
		public Appearance CellAppearance { get; set; } = new Appearance();
		public Type DataType { get { return dataType ?? Property?.PropertyType ?? typeof(string); } set { dataType = value; } }
		Type dataType;
		SortIndicator sortIndicator;
		public SortIndicator SortIndicator { get { return sortIndicator; } set { if (value == SortIndicator.Ascending || value == SortIndicator.Descending) SortOrder = ++sortCounter; sortIndicator = value; } }
		static int sortCounter;
		public CellClickAction CellClickAction { get; set; }
		public ColumnStyle Style { get; set; }
		public ButtonDisplayStyle ButtonDisplayStyle { get; set; }
		public IValueList ValueList { get; set; }
		public string Format { get; set; }
		public DefaultableBoolean AllowDBNull { get; set; }
		public string NullText { get; set; }
		public string MaskInput { get; set; }
		public object MaxValue { get; set; }
		public object MinValue { get; set; }
		public char PromptChar { get; set; } = '_';
		public Infragistics.Win.UltraWinMaskedEdit.MaskMode MaskDisplayMode { get; set; }
		public DefaultableBoolean AllowRowFiltering { get; set; }
		public DefaultableBoolean AllowGroupBy { get; set; }
		public object Tag { get; set; }
		public bool IsUnbound { get { return Property == null; } }
		public object DefaultCellValue { get; set; }
		public EmbeddableEditorBase Editor { get; set; }
		public DefaultableBoolean CellMultiLine { get; set; }
		public bool VertScrollBar { get; set; }
		public UltraGridColumn Column { get { return this; } }
		public void PerformAutoResize() { PerformAutoResize(PerformAutoSizeType.VisibleRows); }
		public void PerformAutoResize(PerformAutoSizeType type) { Band?.Layout?.Grid?.AutoResize(this); }
		public override string ToString() { return Key; }
	}

	public class CellsCollection : IEnumerable<UltraGridCell>
	{
		readonly UltraGridRow row;
		readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();
		internal CellsCollection(UltraGridRow row) { this.row = row; }
		public UltraGridCell this[UltraGridColumn column] { get { UltraGridCell c; if (!cells.TryGetValue(column, out c)) { c = new UltraGridCell(row, column); cells[column] = c; } return c; } }
		public UltraGridCell this[string key] { get { return this[row.Band.Columns[key]]; } }
		public UltraGridCell this[int index] { get { return this[row.Band.Columns[index]]; } }
		public int Count { get { return row.Band.Columns.Count; } }
		public bool Exists(string key) { return row.Band.Columns.Exists(key); }
		public IEnumerator<UltraGridCell> GetEnumerator() { foreach (UltraGridColumn c in row.Band.Columns) yield return this[c]; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class UltraGridCell
	{
		object unboundValue;
		internal UltraGridCell(UltraGridRow row, UltraGridColumn column) { Row = row; Column = column; }
		public UltraGridRow Row { get; }
		public UltraGridColumn Column { get; }
		public UltraGridBand Band { get { return Column.Band; } }
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance SelectedAppearance { get; set; } = new Appearance();
		public Activation Activation { get { return activation ?? Column.CellActivation; } set { activation = value; } }
		Activation? activation;
		public IValueList ValueList { get { return valueList ?? (IValueList)editor?.DefaultOwner.Settings.ValueList ?? Column.ValueList; } set { valueList = value; } }
		IValueList valueList;
		public object Tag { get; set; }
		public string ToolTipText { get; set; }
		public bool Selected { get; set; }
		public bool Hidden { get; set; }
		public ColumnStyle Style { get; set; }
		public int Width { get { return Column.Width; } }
		public int Height { get { return Row.Height; } }
		public bool CanEnterEditMode { get { return Activation == Activation.AllowEdit && Row.Band.Layout?.Grid?.DisplayLayout.Override.AllowUpdate != DefaultableBoolean.False; } }
		EmbeddableEditorBase editor;
		public EmbeddableEditorBase Editor { get { return editor ?? Column.Editor; } set { editor = value; } }
		public EmbeddableEditorBase EditorResolved { get { return Editor ?? (Column.DataType == typeof(bool) ? (EmbeddableEditorBase)new CheckEditor() : Column.ValueList != null ? new EditorWithCombo() : new EditorWithText()); } }
		public object OriginalValue { get; private set; }
		public bool DataChanged { get; private set; }
		/// <summary>
		/// In this stub this is always false, even while the DataGridView is editing the cell,
		/// unlike Infragistics, where it is true while the cell is in edit mode.
		/// </summary>
		public bool IsInEditMode { get { return false; } }

		public object Value
		{
			get
			{
				if (Column.Property == null || Row.ListObject == null) return unboundValue ?? Column.DefaultCellValue;
				return Column.Property.GetValue(Row.ListObject);
			}
			set { SetValue(value, false); }
		}

		public string Text
		{
			get
			{
				object v = Value;
				if (v == null || v is DBNull) return Column.NullText ?? "";
				if (ValueList is ValueList vl) { string t = vl.DisplayText(v); if (t != null) return t; }
				if (!string.IsNullOrEmpty(Column.Format) && v is IFormattable f) return f.ToString(Column.Format, null);
				return v.ToString();
			}
		}

		public void SetValue(object value, bool storeInUndo)
		{
			OriginalValue = Value;
			if (Column.Property == null || Row.ListObject == null) unboundValue = value;
			else
			{
				if (value != null && !(value is DBNull) && Column.Property.PropertyType != typeof(object))
				{
					Type t = Nullable.GetUnderlyingType(Column.Property.PropertyType) ?? Column.Property.PropertyType;
					if (!t.IsInstanceOfType(value)) try { value = Convert.ChangeType(value, t); } catch (Exception) { }
				}
				if (value == null && Row.ListObject is DataRowView) value = DBNull.Value;
				Column.Property.SetValue(Row.ListObject, value);
			}
			DataChanged = true;
			Row.Band.Layout?.Grid?.InvalidateRow(Row);
		}

		public void Activate() { Row.Band.Layout?.Grid?.ActivateCell(this); }
		public UIElement GetUIElement(RowScrollRegion rsr, ColScrollRegion csr) { return GetUIElement(); }
		public UIElement GetUIElement() { UltraGridBase g = Row.Band.Layout?.Grid; return g == null ? null : new CellUIElement(new UIElement(g.CreateUIElement(), Row, g, g.GetCellBounds(this)), this, g.GetCellBounds(this)); }
		public void Refresh() { Row.Band.Layout?.Grid?.InvalidateRow(Row); }
	}

	public class UltraGridRow
	{
		internal UltraGridRow(UltraGridBand band, object listObject, int listIndex, RowsCollection parent)
		{
			Band = band; ListObject = listObject; ListIndex = listIndex; ParentCollection = parent; Cells = new CellsCollection(this);
		}
		public UltraGridBand Band { get; }
		public object ListObject { get; internal set; }
		public int ListIndex { get; internal set; }
		public RowsCollection ParentCollection { get; }
		public CellsCollection Cells { get; }
		public int Index { get { return ParentCollection == null ? -1 : ParentCollection.IndexOf(this); } }
		public int VisibleIndex { get { return Band.Layout?.Grid?.VisibleIndexOf(this) ?? -1; } }
		/// <summary>
		/// In this stub this is always null, since only band 0 has rows. In Infragistics, a row of
		/// a child band returns the row it belongs to.
		/// </summary>
		public UltraGridRow ParentRow { get { return null; } }
		public object Tag { get; set; }
		public string Description { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance CellAppearance { get; set; } = new Appearance();
		public Appearance SelectedAppearance { get; set; } = new Appearance();
		public Appearance RowSelectorAppearance { get; set; } = new Appearance();
		public Activation Activation { get; set; }
		public int Height { get; set; } = 20;
		public bool IsAddRow { get; internal set; }
		public bool Expanded { get; set; }
		public bool DataChanged { get { return Cells.Any(c => c.DataChanged); } }
		public DataRowState RowState { get { return (ListObject as DataRowView)?.Row.RowState ?? DataRowState.Unchanged; } }
		bool hidden;
		public bool Hidden { get { return hidden; } set { if (hidden == value) return; hidden = value; Band.Layout?.Grid?.RefreshRows(); } }
		bool selected;
		public bool Selected { get { return selected; } set { if (selected == value) return; selected = value; Band.Layout?.Grid?.OnRowSelectedSet(this); } }
		internal void SetSelected(bool value) { selected = value; }
		public bool IsActiveRow { get { return Band.Layout?.Grid?.ActiveRow == this; } }
		public bool Activated { get { return IsActiveRow; } }
		public bool Activate() { UltraGridBase g = Band.Layout?.Grid; if (g == null) return false; g.ActiveRow = this; return true; }
		public bool Update() { Band.Layout?.Grid?.CommitRow(this); return true; }
		public bool Delete() { return Delete(true); }
		public bool Delete(bool displayPrompt) { UltraGridBase g = Band.Layout?.Grid; return g != null && g.DeleteRows(new[] { this }, displayPrompt); }
		public void Refresh() { Band.Layout?.Grid?.InvalidateRow(this); }
		public void Refresh(RefreshRow action) { Refresh(); }
		/// <summary>
		/// In this stub this does nothing and the row keeps its height, unlike Infragistics, which
		/// resizes the row to fit its contents.
		/// </summary>
		public void PerformAutoSize() { }
		public object GetCellValue(UltraGridColumn column) { return Cells[column].Value; }
		public object GetCellValue(string key) { return Cells[key].Value; }
	}

	public enum RefreshRow { RefreshDisplay, FireInitializeRow, ReloadData }

	public class RowsCollection : IEnumerable<UltraGridRow>, IEnumerable
	{
		internal readonly List<UltraGridRow> list = new List<UltraGridRow>();
		readonly UltraGridBase grid;
		internal RowsCollection(UltraGridBase grid) { this.grid = grid; }
		public int Count { get { return list.Count; } }
		public UltraGridRow this[int index] { get { return list[index]; } }
		public int IndexOf(UltraGridRow row) { return list.IndexOf(row); }
		public UltraGridBand Band { get { return grid.DisplayLayout.Bands.Count > 0 ? grid.DisplayLayout.Bands[0] : null; } }
		/// <summary>
		/// In this stub this is always null and no template add-row is shown. In Infragistics, a
		/// band allowing a template add-row returns that row here.
		/// </summary>
		public UltraGridRow TemplateAddRow { get { return null; } }
		public int VisibleRowCount { get { return list.Count(r => !r.Hidden); } }
		public UltraGridRow GetRowWithListIndex(int listIndex) { foreach (UltraGridRow r in list) if (r.ListIndex == listIndex) return r; return null; }
		public UltraGridRow[] All { get { return list.ToArray(); } }
		public void CopyTo(UltraGridRow[] array, int index) { list.CopyTo(array, index); }
		public void Refresh(RefreshRow action) { if (action == RefreshRow.ReloadData) grid.ReloadRows(); else if (action == RefreshRow.FireInitializeRow) grid.ReinitializeRows(); else grid.RefreshRows(); }
		/// <summary>
		/// In this stub this does nothing, since child bands have no rows. In Infragistics it
		/// expands the rows so that their child rows show.
		/// </summary>
		public void ExpandAll(bool recursive) { }
		public IEnumerator<UltraGridRow> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}


	public class SelectedRowsCollection : IEnumerable<UltraGridRow>
	{
		internal readonly List<UltraGridRow> list = new List<UltraGridRow>();
		readonly UltraGridBase grid;
		internal SelectedRowsCollection(UltraGridBase grid) { this.grid = grid; }
		public int Count { get { return list.Count; } }
		public UltraGridRow this[int index] { get { return list[index]; } }
		public bool Contains(UltraGridRow row) { return list.Contains(row); }
		public void Add(UltraGridRow row) { row.Selected = true; }
		public void AddRange(UltraGridRow[] rows) { foreach (UltraGridRow r in rows) r.Selected = true; }
		public void Remove(UltraGridRow row) { row.Selected = false; }
		public void Clear() { foreach (UltraGridRow r in list.ToList()) r.Selected = false; }
		public void CopyTo(UltraGridRow[] array, int index) { list.CopyTo(array, index); }
		public UltraGridRow[] All { get { return list.ToArray(); } }
		public void Sort() { list.Sort((a, b) => a.Index.CompareTo(b.Index)); }
		public IEnumerator<UltraGridRow> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class SelectedCellsCollection : CollectionBase<UltraGridCell> { }
	public class SelectedColsCollection : CollectionBase<UltraGridColumnHeader> { }

	public class Selected
	{
		internal Selected(UltraGridBase grid) { Rows = new SelectedRowsCollection(grid); }
		public SelectedRowsCollection Rows { get; }
		/// <summary>
		/// The stub never fills the selected-cells or selected-columns collections; only selected
		/// rows are tracked. In Infragistics, selecting cells or column headers fills these
		/// collections.
		/// </summary>
		public SelectedCellsCollection Cells { get; } = new SelectedCellsCollection();
		public SelectedColsCollection Columns { get; } = new SelectedColsCollection();
	}

	public class RowScrollRegion
	{
		readonly UltraGridBase grid;
		internal RowScrollRegion(UltraGridBase grid) { this.grid = grid; }
		public void ScrollRowIntoView(UltraGridRow row) { grid.ScrollRowIntoView(row); }
	}

	public class ColScrollRegion
	{
		internal ColScrollRegion() { }
		public int Position { get; set; }
		/// <summary>
		/// Both overloads do nothing in this stub and the view does not scroll. In Infragistics
		/// they scroll the column region until the column is visible.
		/// </summary>
		public void ScrollColIntoView(UltraGridColumn column) { }
		public void ScrollColIntoView(UltraGridColumn column, bool leftAlign) { }
	}

	public class RowSelectorUIElement : UIElement
	{
		public RowSelectorUIElement(UIElement parent, UltraGridRow row, Rectangle rect) : base(parent, row, parent?.Control, rect) { }
	}
	public class CellUIElement : UIElement
	{
		public CellUIElement(UIElement parent, UltraGridCell cell, Rectangle rect) : base(parent, cell, parent?.Control, rect) { }
		public UltraGridCell Cell { get { return (UltraGridCell)GetContext(); } }
	}
	#region event args
	public class InitializeLayoutEventArgs : EventArgs
	{
		public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
		public UltraGridLayout Layout { get; }
	}
	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

	public class InitializeRowEventArgs : EventArgs
	{
		public InitializeRowEventArgs(UltraGridRow row, bool reInitialize) { Row = row; ReInitialize = reInitialize; }
		public UltraGridRow Row { get; }
		public bool ReInitialize { get; }
	}
	public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

	public class AfterSelectChangeEventArgs : EventArgs
	{
		public AfterSelectChangeEventArgs(Type type) { Type = type; }
		public Type Type { get; }
	}
	public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);

	public class BeforeSelectChangeEventArgs : CancelEventArgs
	{
		public BeforeSelectChangeEventArgs(Type type, Selected newSelections) { Type = type; NewSelections = newSelections; }
		public Type Type { get; }
		public Selected NewSelections { get; }
	}
	public delegate void BeforeSelectChangeEventHandler(object sender, BeforeSelectChangeEventArgs e);

	public enum RowArea { Cells, RowSelectorArea, Other }

	public class DoubleClickRowEventArgs : EventArgs
	{
		public DoubleClickRowEventArgs(UltraGridRow row, RowArea area) { Row = row; RowArea = area; }
		public UltraGridRow Row { get; }
		public RowArea RowArea { get; }
	}
	public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

	public class DoubleClickCellEventArgs : EventArgs
	{
		public DoubleClickCellEventArgs(UltraGridCell cell) { Cell = cell; }
		public UltraGridCell Cell { get; }
	}
	public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);

	public class CellEventArgs : EventArgs
	{
		public CellEventArgs(UltraGridCell cell) { Cell = cell; }
		public UltraGridCell Cell { get; }
	}
	public delegate void CellEventHandler(object sender, CellEventArgs e);

	public class CancelableCellEventArgs : CancelEventArgs
	{
		public CancelableCellEventArgs(UltraGridCell cell) { Cell = cell; }
		public UltraGridCell Cell { get; }
	}

	public class BeforeCellUpdateEventArgs : CancelEventArgs
	{
		public BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
		public UltraGridCell Cell { get; }
		public object NewValue { get; }
	}
	public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);

	public class RowEventArgs : EventArgs
	{
		public RowEventArgs(UltraGridRow row) { Row = row; }
		public UltraGridRow Row { get; }
	}
	public delegate void RowEventHandler(object sender, RowEventArgs e);

	public class CancelableRowEventArgs : CancelEventArgs
	{
		public CancelableRowEventArgs(UltraGridRow row) { Row = row; }
		public UltraGridRow Row { get; }
	}
	public delegate void CancelableRowEventHandler(object sender, CancelableRowEventArgs e);

	public class BeforeRowsDeletedEventArgs : CancelEventArgs
	{
		public BeforeRowsDeletedEventArgs(UltraGridRow[] rows, bool displayPromptMsg) { Rows = rows; DisplayPromptMsg = displayPromptMsg; }
		public UltraGridRow[] Rows { get; }
		public bool DisplayPromptMsg { get; set; }
	}
	public delegate void BeforeRowsDeletedEventHandler(object sender, BeforeRowsDeletedEventArgs e);

	public class BandEventArgs : EventArgs
	{
		public BandEventArgs(UltraGridBand band) { Band = band; }
		public UltraGridBand Band { get; }
	}
	public delegate void BandEventHandler(object sender, BandEventArgs e);

	public class RowScrollRegionEventArgs : EventArgs
	{
		public RowScrollRegionEventArgs(RowScrollRegion region) { RowScrollRegion = region; }
		public RowScrollRegion RowScrollRegion { get; }
	}
	public delegate void RowScrollRegionEventHandler(object sender, RowScrollRegionEventArgs e);

	public class ColScrollRegionEventArgs : EventArgs
	{
		public ColScrollRegionEventArgs(ColScrollRegion region) { ColScrollRegion = region; }
		public ColScrollRegion ColScrollRegion { get; }
	}
	public delegate void ColScrollRegionEventHandler(object sender, ColScrollRegionEventArgs e);

	public enum PosChanged { Moved, Sized, Swapped, HiddenStateChanged }
	public class AfterColPosChangedEventArgs : EventArgs
	{
		public AfterColPosChangedEventArgs(PosChanged posChanged, UltraGridColumnHeader[] headers) { PosChanged = posChanged; ColumnHeaders = headers; }
		public PosChanged PosChanged { get; }
		public UltraGridColumnHeader[] ColumnHeaders { get; }
	}
	public delegate void AfterColPosChangedEventHandler(object sender, AfterColPosChangedEventArgs e);

	public class CellDataErrorEventArgs : EventArgs
	{
		public bool RaiseErrorEvent { get; set; } = true;
	}
	public delegate void CellDataErrorEventHandler(object sender, CellDataErrorEventArgs e);

	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message) { ErrorText = message; }
		public string ErrorText { get; set; }
		public bool Cancel { get; set; }
	}
	public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
	#endregion

	// The grid proper: data binding, rows and events; shown through an inner DataGridView in virtual mode.
	public class UltraGridBase : UserControl, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly DataGridView view;
		readonly List<UltraGridRow> visibleRows = new List<UltraGridRow>();
		readonly List<UltraGridColumn> shownColumns = new List<UltraGridColumn>();
		object dataSource;
		string dataMember = "";
		IList list;
		int updateLevel;
		bool syncing, userInput;
		UltraGridRow activeRow;

		public UltraGridBase()
		{
			DisplayLayout = new UltraGridLayout(this);
			Rows = new RowsCollection(this);
			Selected = new Selected(this);
			ActiveRowScrollRegion = new RowScrollRegion(this);
			ActiveColScrollRegion = new ColScrollRegion();
			view = new DataGridView
			{
				Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
				AllowUserToResizeRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersWidth = 24,
				BackgroundColor = SystemColors.Window, BorderStyle = System.Windows.Forms.BorderStyle.None,
				EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2
			};
			view.CellValueNeeded += (s, e) => { if (e.RowIndex < visibleRows.Count && e.ColumnIndex < shownColumns.Count) e.Value = CellDisplay(visibleRows[e.RowIndex].Cells[shownColumns[e.ColumnIndex]]); };
			view.CellValuePushed += OnViewCellValuePushed;
			// Mono's DataGridView binds again when its handle is made and fails on virtual rows added before; rows are shown once it has a handle.
			view.HandleCreated += (s, e) => view.BeginInvoke(new MethodInvoker(RefreshView));
			view.CellBeginEdit += (s, e) =>
			{
				UltraGridCell c = visibleRows[e.RowIndex].Cells[shownColumns[e.ColumnIndex]];
				CancelableCellEventArgs a = new CancelableCellEventArgs(c);
				if (!c.CanEnterEditMode) { e.Cancel = true; return; }
				BeforeEnterEditMode?.Invoke(this, a);
				e.Cancel = a.Cancel;
			};
			view.SelectionChanged += OnViewSelectionChanged;
			view.CurrentCellChanged += OnViewCurrentCellChanged;
			view.CellDoubleClick += OnViewCellDoubleClick;
			view.CellClick += (s, e) =>
			{
				if (e.RowIndex < 0 || e.RowIndex >= visibleRows.Count || e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count) return;
				UltraGridCell c = visibleRows[e.RowIndex].Cells[shownColumns[e.ColumnIndex]];
				if (c.Editor is Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor link) link.OnLinkClicked(c.Text, c);
				if (c.Editor != null) foreach (EditorButton b in c.Editor.ButtonsRight) if (b is DropDownEditorButton dd && b.Visible) { dd.DropDown(view, view.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false)); break; }
				if (c.Column.Style == ColumnStyle.Button || c.Column.Style == ColumnStyle.EditButton) ClickCellButton?.Invoke(this, new CellEventArgs(c));
			};
			view.ColumnHeaderMouseClick += OnViewHeaderClick;
			view.ColumnWidthChanged += (s, e) => { if (!syncing && e.Column.Index < shownColumns.Count) shownColumns[e.Column.Index].Width = e.Column.Width; };
			// Only the user's clicks and keys change the selection and the active row; the DataGridView's own
			// selection of its first row when shown is put back to the grid's state.
			view.MouseDown += (s, e) => userInput = true;
			view.KeyDown += (s, e) => userInput = true;
			view.VisibleChanged += (s, e) => BeginInvokeSync();
			view.KeyDown += (s, e) => OnKeyDown(e);
			view.KeyUp += (s, e) => OnKeyUp(e);
			view.KeyPress += (s, e) => OnKeyPress(e);
			view.MouseDown += (s, e) => OnMouseDown(e);
			view.MouseUp += (s, e) => OnMouseUp(e);
			view.MouseMove += (s, e) => { lastMouse = e.Location; OnMouseMove(e); };
			view.MouseLeave += (s, e) => lastMouse = new Point(-1, -1);
			view.MouseClick += (s, e) => OnMouseClick(e);
			view.Click += (s, e) => OnClick(e);
			view.DoubleClick += (s, e) => OnDoubleClick(e);
			view.Enter += (s, e) => OnEnter(e);
			view.Leave += (s, e) => OnLeave(e);
			view.Validated += (s, e) => OnValidated(e);
			Controls.Add(view);
		}

		public UltraGridLayout DisplayLayout { get; }
		public RowsCollection Rows { get; }
		public Selected Selected { get; }
		public RowScrollRegion ActiveRowScrollRegion { get; }
		public ColScrollRegion ActiveColScrollRegion { get; }
		/// <summary>
		/// In this stub the mappings are stored but never consulted; keys go straight to the
		/// DataGridView. In Infragistics, the grid uses these mappings to turn keystrokes into
		/// actions.
		/// </summary>
		public GridKeyActionMappings KeyActionMappings { get; } = new GridKeyActionMappings();
		public ImageList ImageList { get; set; }
		/// <summary>
		/// In this stub the draw and creation filters are stored but never called, unlike
		/// Infragistics, which calls them while creating and painting its elements.
		/// </summary>
		public IUIElementDrawFilter DrawFilter { get; set; }
		public IUIElementCreationFilter CreationFilter { get; set; }
		public DefaultableBoolean UseFlatMode { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		public UIElement UIElement { get { return DisplayLayout.UIElement; } }

		#region events
		public event InitializeLayoutEventHandler InitializeLayout;
		public event InitializeRowEventHandler InitializeRow;
		public event AfterSelectChangeEventHandler AfterSelectChange;
		public event BeforeSelectChangeEventHandler BeforeSelectChange;
		public event DoubleClickRowEventHandler DoubleClickRow;
		public event DoubleClickCellEventHandler DoubleClickCell;
		public event EventHandler AfterRowActivate;
		public event CancelEventHandler BeforeRowActivate;
		public event BeforeRowsDeletedEventHandler BeforeRowsDeleted;
		public event EventHandler AfterRowsDeleted;
		public event RowEventHandler AfterRowUpdate;
		public event CancelableRowEventHandler BeforeRowUpdate;
		public event RowEventHandler AfterRowInsert;
		public event CellEventHandler CellChange;
		public event CellEventHandler AfterCellUpdate;
		public event BeforeCellUpdateEventHandler BeforeCellUpdate;
		public event CellEventHandler ClickCellButton;
		public event CellEventHandler AfterCellListCloseUp;
		public event CancelEventHandler BeforeEnterEditMode;
		public event EventHandler AfterEnterEditMode;
		public event EventHandler AfterExitEditMode;
		public event CancelEventHandler BeforeExitEditMode;
		public event CancelEventHandler BeforeCellDeactivate;
		public event EventHandler AfterCellActivate;
		public event BandEventHandler AfterSortChange;
		public event RowEventHandler AfterRowResize;
		public event ColScrollRegionEventHandler AfterColRegionSize;
		public event ColScrollRegionEventHandler AfterColRegionScroll;
		public event RowScrollRegionEventHandler AfterRowRegionSize;
		public event RowScrollRegionEventHandler AfterRowRegionScroll;
		public event AfterColPosChangedEventHandler AfterColPosChanged;
		public event CellDataErrorEventHandler CellDataError;
		public event ErrorEventHandler Error;
		#endregion

		public object DataSource { get { return dataSource; } set { SetDataBinding(value, dataMember); } }
		public string DataMember { get { return dataMember; } set { SetDataBinding(dataSource, value); } }

		public void SetDataBinding(object dataSource, string dataMember) { SetDataBinding(dataSource, dataMember, false); }
		public void SetDataBinding(object dataSource, string dataMember, bool hideNewColumns)
		{
			if (this.list is IBindingList oldBl) oldBl.ListChanged -= OnListChanged;
			this.dataSource = dataSource;
			this.dataMember = dataMember ?? "";
			list = dataSource == null ? null : DataSourceHelper.GetList(dataSource, this.dataMember);
			if (list is IBindingList bl) bl.ListChanged += OnListChanged;
			BuildBands(hideNewColumns);
			InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
			ReloadRows();
		}

		void BuildBands(bool hideNew)
		{
			// Child lists become extra bands, but this stub never loads rows into them and shows
			// band 0 alone. Infragistics shows child rows under their parent rows in a multi-band
			// view.
			UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null;
			if (band == null) { band = new UltraGridBand("", -1); DisplayLayout.Bands.Add(band); }
			if (dataSource == null) return;
			PropertyDescriptorCollection props = DataSourceHelper.GetProperties(list);
			band.Key = list is DataView dv ? dv.Table.TableName : (string.IsNullOrEmpty(dataMember) ? band.Key : dataMember);
			foreach (UltraGridColumn c in band.Columns) c.Property = null;
			List<UltraGridBand> children = new List<UltraGridBand>();
			foreach (PropertyDescriptor p in props)
			{
				if (typeof(IList).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(byte[]))
				{
					UltraGridBand child = new UltraGridBand(p.Name, -1) { ParentBand = band, ChildListProperty = p };
					children.Add(child);
					continue;
				}
				UltraGridColumn col = band.Columns.Find(p.Name);
				if (col == null) { col = band.Columns.Add(p.Name); col.Hidden = hideNew; if (!string.IsNullOrEmpty(p.DisplayName) && p.DisplayName != p.Name) col.Header.Caption = p.DisplayName; }
				// A bound column is keyed by its data field's name (a designer column matched to it whatever the case).
				col.Key = p.Name;
				col.Property = p;
			}
			while (DisplayLayout.Bands.Count > 1) DisplayLayout.Bands.RemoveAt(DisplayLayout.Bands.Count - 1);
			foreach (UltraGridBand c in children) DisplayLayout.Bands.Add(c);
		}

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (syncing || updateLevel > 0) return;
			if (e.ListChangedType == ListChangedType.ItemChanged) { view.Invalidate(); return; }
			if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted || e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
				BuildBands(false);
			ReloadRows();
		}

		// Rebuilds the rows from the list, keeping the rows of list objects that stay; new rows get InitializeRow.
		internal void ReloadRows()
		{
			UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null;
			Dictionary<object, UltraGridRow> old = new Dictionary<object, UltraGridRow>();
			foreach (UltraGridRow r in Rows.list) if (r.ListObject != null && !old.ContainsKey(r.ListObject)) old[r.ListObject] = r;
			Rows.list.Clear();
			List<UltraGridRow> fresh = new List<UltraGridRow>();
			if (list != null && band != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					object o = list[i];
					UltraGridRow r;
					if (o != null && old.TryGetValue(o, out r)) { r.ListIndex = i; old.Remove(o); }
					else { r = new UltraGridRow(band, o, i, Rows); fresh.Add(r); }
					Rows.list.Add(r);
				}
			}
			foreach (UltraGridRow r in old.Values) if (r.Selected) Selected.Rows.list.Remove(r);
			if (activeRow != null && !Rows.list.Contains(activeRow)) activeRow = null;
			ApplySortOnly();
			foreach (UltraGridRow r in fresh) InitializeRow?.Invoke(this, new InitializeRowEventArgs(r, false));
			RefreshView();
		}

		internal void ReinitializeRows()
		{
			foreach (UltraGridRow r in Rows.list.ToList()) InitializeRow?.Invoke(this, new InitializeRowEventArgs(r, true));
			RefreshView();
		}

		internal void RefreshRows() { RefreshView(); }

		void ApplySortOnly()
		{
			UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null;
			if (band == null) return;
			List<UltraGridColumn> sorted = band.SortedColumns.ToList();
			if (sorted.Count == 0) return;
			Comparison<UltraGridRow> cmp = (a, b) =>
			{
				foreach (UltraGridColumn c in sorted)
				{
					object x = a.Cells[c].Value, y = b.Cells[c].Value;
					int r = x == null || x is DBNull ? (y == null || y is DBNull ? 0 : -1) : y == null || y is DBNull ? 1 : Comparer.Default.Compare(x, y is IConvertible && x.GetType() != y.GetType() ? Convert.ChangeType(y, x.GetType()) : y);
					if (r != 0) return c.SortIndicator == SortIndicator.Descending ? -r : r;
				}
				return a.ListIndex.CompareTo(b.ListIndex);
			};
			Rows.list.Sort(cmp);
		}

		internal void ApplySort()
		{
			ApplySortOnly();
			RefreshView();
		}

		// Shows the visible columns and rows of band 0 in the inner DataGridView.
		void RefreshView()
		{
			if (updateLevel > 0) return;
			syncing = true;
			try
			{
				UltraGridBand band = DisplayLayout.Bands.Count > 0 ? DisplayLayout.Bands[0] : null;
				List<UltraGridColumn> cols = band == null ? new List<UltraGridColumn>() : band.OrderedVisibleColumns.ToList();
				UltraGridColumn activeColumn = ActiveCell?.Column;
				view.RowCount = 0;
				if (!cols.SequenceEqual(shownColumns) || view.Columns.Count != cols.Count)
				{
					view.Columns.Clear();
					shownColumns.Clear();
					foreach (UltraGridColumn c in cols)
					{
						DataGridViewColumn dc = c.DataType == typeof(bool) && !(c.ValueList is ValueList) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
						dc.Name = c.Key;
						dc.SortMode = DataGridViewColumnSortMode.Programmatic;
						view.Columns.Add(dc);
						shownColumns.Add(c);
					}
				}
				for (int i = 0; i < shownColumns.Count; i++)
				{
					UltraGridColumn c = shownColumns[i];
					DataGridViewColumn dc = view.Columns[i];
					dc.HeaderText = c.Header.Caption;
					dc.Width = Math.Max(c.Width, Math.Max(c.MinWidth, 5));
					dc.ReadOnly = c.CellActivation != Activation.AllowEdit || DisplayLayout.Override.AllowUpdate == DefaultableBoolean.False || (band.Override.AllowUpdate == DefaultableBoolean.False);
					dc.HeaderCell.SortGlyphDirection = c.SortIndicator == SortIndicator.Ascending ? SortOrder.Ascending : c.SortIndicator == SortIndicator.Descending ? SortOrder.Descending : SortOrder.None;
					if (!c.CellAppearance.BackColor.IsEmpty) dc.DefaultCellStyle.BackColor = c.CellAppearance.BackColor;
					if (!c.CellAppearance.ForeColor.IsEmpty) dc.DefaultCellStyle.ForeColor = c.CellAppearance.ForeColor;
				}
				view.AutoSizeColumnsMode = DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
				view.RowHeadersVisible = DisplayLayout.Override.RowSelectors != DefaultableBoolean.False;
				SelectType sel = DisplayLayout.Override.SelectTypeRow;
				view.MultiSelect = sel != SelectType.Single && sel != SelectType.None && DisplayLayout.Override.MaxSelectedRows != 1;
				view.SelectionMode = DisplayLayout.Override.CellClickAction == CellClickAction.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
				if (!DisplayLayout.Appearance.BackColor.IsEmpty) view.BackgroundColor = DisplayLayout.Appearance.BackColor;
				visibleRows.Clear();
				visibleRows.AddRange(Rows.list.Where(r => !r.Hidden));
				view.RowCount = view.IsHandleCreated ? visibleRows.Count : 0;
				view.ClearSelection();
				for (int i = 0; i < view.RowCount; i++)
				{
					UltraGridRow r = visibleRows[i];
					DataGridViewRow vr = view.Rows[i];
					if (!r.Appearance.BackColor.IsEmpty) vr.DefaultCellStyle.BackColor = r.Appearance.BackColor;
					if (!r.Appearance.ForeColor.IsEmpty) vr.DefaultCellStyle.ForeColor = r.Appearance.ForeColor;
					if (r.Selected) vr.Selected = true;
				}
				// Keeps the DataGridView's current cell on a row that exists (Mono's view binds it again when its handle is made), in the active cell's column.
				if (view.RowCount > 0 && view.ColumnCount > 0)
				{
					int a = activeRow == null ? -1 : visibleRows.IndexOf(activeRow);
					view.CurrentCell = view.Rows[Math.Max(0, a)].Cells[Math.Max(0, shownColumns.IndexOf(activeColumn))];
					if (a < 0) view.ClearSelection();
				}
			}
			finally { syncing = false; }
			SyncViewSelection();
		}

		object CellDisplay(UltraGridCell cell)
		{
			if (cell.Column.DataType == typeof(bool) && !(cell.ValueList is ValueList)) { object v = cell.Value; return v is bool ? v : false; }
			return cell.Text;
		}

		void OnViewCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{
			if (syncing || e.RowIndex >= visibleRows.Count) return;
			UltraGridCell cell = visibleRows[e.RowIndex].Cells[shownColumns[e.ColumnIndex]];
			object value = e.Value;
			if (cell.ValueList is ValueList vl && value is string s) { int idx = -1; object dv = vl.GetValue(s, ref idx); if (idx >= 0) value = dv; }
			BeforeCellUpdateEventArgs b = new BeforeCellUpdateEventArgs(cell, value);
			BeforeCellUpdate?.Invoke(this, b);
			if (b.Cancel) return;
			try { cell.SetValue(value, true); }
			catch (Exception ex)
			{
				CellDataErrorEventArgs de = new CellDataErrorEventArgs();
				CellDataError?.Invoke(this, de);
				if (de.RaiseErrorEvent) { ErrorEventArgs ee = new ErrorEventArgs(ex.Message); Error?.Invoke(this, ee); }
				return;
			}
			CellChange?.Invoke(this, new CellEventArgs(cell));
			AfterCellUpdate?.Invoke(this, new CellEventArgs(cell));
		}

		void OnViewSelectionChanged(object sender, EventArgs e)
		{
			if (syncing) return;
			if (!userInput) { SyncViewSelection(); return; }
			List<UltraGridRow> now = new List<UltraGridRow>();
			foreach (DataGridViewRow vr in view.SelectedRows) if (vr.Index < visibleRows.Count) now.Add(visibleRows[vr.Index]);
			if (view.SelectionMode == DataGridViewSelectionMode.CellSelect)
				foreach (DataGridViewCell vc in view.SelectedCells) if (vc.RowIndex < visibleRows.Count && !now.Contains(visibleRows[vc.RowIndex])) now.Add(visibleRows[vc.RowIndex]);
			now.Sort((a, b) => visibleRows.IndexOf(a).CompareTo(visibleRows.IndexOf(b)));
			if (now.SequenceEqual(Selected.Rows.list)) return;
			SetSelection(now);
		}

		void SetSelection(List<UltraGridRow> now)
		{
			if (BeforeSelectChange != null)
			{
				BeforeSelectChangeEventArgs b = new BeforeSelectChangeEventArgs(typeof(UltraGridRow), new Selected(this));
				b.NewSelections.Rows.list.AddRange(now);
				BeforeSelectChange(this, b);
				if (b.Cancel) { SyncViewSelection(); return; }
			}
			foreach (UltraGridRow r in Selected.Rows.list) r.SetSelected(false);
			Selected.Rows.list.Clear();
			Selected.Rows.list.AddRange(now);
			foreach (UltraGridRow r in now) r.SetSelected(true);
			AfterSelectChange?.Invoke(this, new AfterSelectChangeEventArgs(typeof(UltraGridRow)));
		}

		void BeginInvokeSync() { if (view.IsHandleCreated) view.BeginInvoke(new MethodInvoker(SyncViewSelection)); }

		void SyncViewSelection()
		{
			if (syncing || !view.IsHandleCreated) return;
			syncing = true;
			try
			{
				int a = activeRow == null ? -1 : visibleRows.IndexOf(activeRow);
				if (a >= 0 && a < view.RowCount && view.ColumnCount > 0) { if (view.CurrentCell == null || view.CurrentCell.RowIndex != a) view.CurrentCell = view.Rows[a].Cells[view.CurrentCell?.ColumnIndex ?? 0]; }
				else if (view.CurrentCell != null) try { view.CurrentCell = null; } catch (InvalidOperationException) { }
				view.ClearSelection();
				foreach (UltraGridRow r in Selected.Rows.list) { int i = visibleRows.IndexOf(r); if (i >= 0 && i < view.RowCount) view.Rows[i].Selected = true; }
			}
			finally { syncing = false; }
		}

		internal void OnRowSelectedSet(UltraGridRow row)
		{
			List<UltraGridRow> now = Selected.Rows.list.ToList();
			if (row.Selected) { if (!now.Contains(row)) now.Add(row); }
			else now.Remove(row);
			row.SetSelected(!row.Selected);
			SetSelection(now);
			SyncViewSelection();
		}

		void OnViewCurrentCellChanged(object sender, EventArgs e)
		{
			if (syncing) return;
			if (!userInput) { SyncViewSelection(); return; }
			DataGridViewCell cc = view.CurrentCell;
			UltraGridRow r = cc == null || cc.RowIndex >= visibleRows.Count ? null : visibleRows[cc.RowIndex];
			if (r == activeRow) { AfterCellActivate?.Invoke(this, EventArgs.Empty); return; }
			CancelEventArgs c = new CancelEventArgs();
			BeforeRowActivate?.Invoke(this, c);
			if (activeRow != null) CommitRow(activeRow);
			activeRow = r;
			if (r != null) AfterRowActivate?.Invoke(this, EventArgs.Empty);
			AfterCellActivate?.Invoke(this, EventArgs.Empty);
		}

		void OnViewCellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0 || e.RowIndex >= visibleRows.Count) return;
			UltraGridRow r = visibleRows[e.RowIndex];
			if (e.ColumnIndex >= 0 && e.ColumnIndex < shownColumns.Count) DoubleClickCell?.Invoke(this, new DoubleClickCellEventArgs(r.Cells[shownColumns[e.ColumnIndex]]));
			DoubleClickRow?.Invoke(this, new DoubleClickRowEventArgs(r, e.ColumnIndex < 0 ? RowArea.RowSelectorArea : RowArea.Cells));
		}

		void OnViewHeaderClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count) return;
			HeaderClickAction a = DisplayLayout.Override.HeaderClickAction;
			UltraGridColumn col = shownColumns[e.ColumnIndex];
			if (col.Band.Override.HeaderClickAction != HeaderClickAction.Default) a = col.Band.Override.HeaderClickAction;
			if (a == HeaderClickAction.Default || a == HeaderClickAction.Select || col.SortIndicator == SortIndicator.Disabled) return;
			SortIndicator next = col.SortIndicator == SortIndicator.Ascending ? SortIndicator.Descending : SortIndicator.Ascending;
			bool multi = (a == HeaderClickAction.SortMulti || a == HeaderClickAction.ExternalSortMulti) && (ModifierKeys & Keys.Control) != 0;
			if (!multi) foreach (UltraGridColumn c in col.Band.Columns) if (c != col && c.SortIndicator != SortIndicator.Disabled) c.SortIndicator = SortIndicator.None;
			col.SortIndicator = next;
			if (a == HeaderClickAction.ExternalSortMulti || a == HeaderClickAction.ExternalSortSingle) RefreshView();
			else ApplySort();
			AfterSortChange?.Invoke(this, new BandEventArgs(col.Band));
		}

		Point lastMouse = new Point(-1, -1);
		internal UIElement CreateUIElement() { return new GridUIElement(this); }

		// The grid's element: finds the row, cell, row selector or check box under a point.
		class GridUIElement : UIElement
		{
			readonly UltraGridBase grid;
			public GridUIElement(UltraGridBase grid) : base(null, grid, grid, grid.ClientRectangle) { this.grid = grid; }
			public override UIElement ElementFromPoint(Point p)
			{
				DataGridView v = grid.view;
				DataGridView.HitTestInfo h = v.HitTest(p.X, p.Y);
				if (h.RowIndex < 0 || h.RowIndex >= grid.visibleRows.Count) return Rect.Contains(p) ? this : null;
				UltraGridRow row = grid.visibleRows[h.RowIndex];
				UIElement rowEl = new UIElement(this, row, grid, v.GetRowDisplayRectangle(h.RowIndex, false));
				if (h.Type == DataGridViewHitTestType.RowHeader) return new RowSelectorUIElement(rowEl, row, rowEl.Rect);
				if (h.ColumnIndex < 0 || h.ColumnIndex >= grid.shownColumns.Count) return rowEl;
				UltraGridCell cell = row.Cells[grid.shownColumns[h.ColumnIndex]];
				Rectangle r = v.GetCellDisplayRectangle(h.ColumnIndex, h.RowIndex, false);
				UIElement cellEl = new CellUIElement(rowEl, cell, r);
				return cell.EditorResolved is CheckEditor ? new CheckIndicatorUIElement(cellEl, cell, r) : cellEl;
			}
			public override UIElement LastElementEntered { get { return grid.lastMouse.X < 0 ? null : ElementFromPoint(grid.lastMouse); } }
		}

		internal void InvalidateRow(UltraGridRow row) { int i = visibleRows.IndexOf(row); if (i >= 0 && i < view.RowCount) view.InvalidateRow(i); }
		internal int VisibleIndexOf(UltraGridRow row) { return visibleRows.IndexOf(row); }
		internal UltraGridRow FirstDisplayedRow { get { int i = view.FirstDisplayedScrollingRowIndex; return i >= 0 && i < visibleRows.Count ? visibleRows[i] : null; } }
		internal void ScrollRowIntoView(UltraGridRow row) { int i = visibleRows.IndexOf(row); if (i >= 0 && i < view.RowCount) try { view.FirstDisplayedScrollingRowIndex = i; } catch (InvalidOperationException) { } }
		internal Rectangle GetCellBounds(UltraGridCell cell)
		{
			int r = visibleRows.IndexOf(cell.Row), c = shownColumns.IndexOf(cell.Column);
			return r < 0 || c < 0 ? Rectangle.Empty : view.GetCellDisplayRectangle(c, r, false);
		}
		internal void AutoResize(UltraGridColumn column)
		{
			int c = shownColumns.IndexOf(column);
			if (c >= 0) { view.AutoResizeColumn(c, DataGridViewAutoSizeColumnMode.AllCells); column.Width = view.Columns[c].Width; }
		}

		internal void CommitRow(UltraGridRow row)
		{
			if (!row.DataChanged && !(row.ListObject is DataRowView drv && drv.IsEdit)) return;
			CancelableRowEventArgs b = new CancelableRowEventArgs(row);
			BeforeRowUpdate?.Invoke(this, b);
			if (b.Cancel) return;
			(row.ListObject as IEditableObject)?.EndEdit();
			AfterRowUpdate?.Invoke(this, new RowEventArgs(row));
		}

		internal bool DeleteRows(UltraGridRow[] rows, bool displayPrompt)
		{
			if (rows.Length == 0) return false;
			BeforeRowsDeletedEventArgs b = new BeforeRowsDeletedEventArgs(rows, displayPrompt);
			BeforeRowsDeleted?.Invoke(this, b);
			if (b.Cancel) return false;
			if (b.DisplayPromptMsg && MessageBox.Show(this, "You have selected " + rows.Length + " row(s) for deletion.\nChoose Yes to delete the row(s) or No to exit.", "Delete Rows", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return false;
			syncing = true;
			try
			{
				foreach (UltraGridRow r in rows)
				{
					if (r.ListObject is DataRowView drv) drv.Delete();
					else if (list != null && !list.IsReadOnly && !list.IsFixedSize && r.ListObject != null) list.Remove(r.ListObject);
					Rows.list.Remove(r);
					Selected.Rows.list.Remove(r);
					if (activeRow == r) activeRow = null;
				}
			}
			finally { syncing = false; }
			ReloadRows();
			AfterRowsDeleted?.Invoke(this, EventArgs.Empty);
			return true;
		}

		// Adds a row to the bound list and makes it the active row.
		internal UltraGridRow AddNewRow(UltraGridBand band)
		{
			if (list == null) return null;
			object o;
			if (list is IBindingList bl && bl.AllowNew) o = bl.AddNew();
			else if (!list.IsFixedSize && !list.IsReadOnly && list.Count > 0 && list[0] != null) { o = Activator.CreateInstance(list[0].GetType()); list.Add(o); }
			else return null;
			(o as IEditableObject)?.EndEdit();
			if (!(list is IBindingList)) ReloadRows();
			UltraGridRow r = Rows.list.FirstOrDefault(x => x.ListObject == o);
			if (r == null) { ReloadRows(); r = Rows.list.FirstOrDefault(x => x.ListObject == o); }
			if (r != null) { r.IsAddRow = true; ActiveRow = r; AfterRowInsert?.Invoke(this, new RowEventArgs(r)); }
			return r;
		}

		public void DeleteSelectedRows() { DeleteSelectedRows(true); }
		public void DeleteSelectedRows(bool displayPrompt) { DeleteRows(Selected.Rows.list.ToArray(), displayPrompt); }

		public UltraGridRow ActiveRow
		{
			get { return activeRow; }
			set
			{
				if (activeRow == value) return;
				if (activeRow != null) CommitRow(activeRow);
				activeRow = value;
				SyncViewSelection();
				if (value != null) AfterRowActivate?.Invoke(this, EventArgs.Empty);
			}
		}

		public UltraGridCell ActiveCell
		{
			get
			{
				DataGridViewCell cc = view.CurrentCell;
				if (cc == null || cc.RowIndex >= visibleRows.Count || cc.ColumnIndex >= shownColumns.Count) return null;
				return visibleRows[cc.RowIndex].Cells[shownColumns[cc.ColumnIndex]];
			}
			set { if (value != null) ActivateCell(value); }
		}

		internal void ActivateCell(UltraGridCell cell)
		{
			ActiveRow = cell.Row;
			int r = visibleRows.IndexOf(cell.Row), c = shownColumns.IndexOf(cell.Column);
			bool was = userInput;
			userInput = true;
			try { if (r >= 0 && c >= 0 && r < view.RowCount) view.CurrentCell = view.Rows[r].Cells[c]; }
			finally { userInput = was; }
		}

		public bool PerformAction(UltraGridAction action) { return PerformAction(action, false, false); }
		/// <summary>
		/// In this stub shift and control are ignored. Undo, page, checkbox-toggle, cell-selection
		/// and cell-activation actions fall through and return false without doing anything. In
		/// Infragistics these actions are carried out, and the modifier flags extend the selection.
		/// </summary>
		public bool PerformAction(UltraGridAction action, bool shift, bool control)
		{
			DataGridViewCell cc = view.CurrentCell;
			int r = cc?.RowIndex ?? -1, c = cc?.ColumnIndex ?? 0;
			switch (action)
			{
				case UltraGridAction.NextRow: case UltraGridAction.BelowCell: return Move(r + 1, c);
				case UltraGridAction.PrevRow: case UltraGridAction.AboveCell: return Move(r - 1, c);
				case UltraGridAction.FirstRowInGrid: case UltraGridAction.FirstRowInBand: return Move(0, c);
				case UltraGridAction.LastRowInGrid: case UltraGridAction.LastRowInBand: return Move(view.RowCount - 1, c);
				case UltraGridAction.NextCell: case UltraGridAction.NextCellByTab: return Move(r, c + 1);
				case UltraGridAction.PrevCell: case UltraGridAction.PrevCellByTab: return Move(r, c - 1);
				case UltraGridAction.FirstCellInRow: return Move(r, 0);
				case UltraGridAction.LastCellInRow: return Move(r, view.ColumnCount - 1);
				case UltraGridAction.EnterEditMode: case UltraGridAction.EnterEditModeAndDropdown: return view.BeginEdit(true);
				case UltraGridAction.ExitEditMode: return view.EndEdit();
				case UltraGridAction.DeactivateCell: view.EndEdit(); return true;
				case UltraGridAction.CommitRow: if (activeRow != null) CommitRow(activeRow); return true;
				case UltraGridAction.DeleteRows: DeleteSelectedRows(); return true;
				case UltraGridAction.ToggleRowSel: if (activeRow != null) activeRow.Selected = !activeRow.Selected; return true;
			}
			return false;
		}

		bool Move(int r, int c)
		{
			if (r < 0 || r >= view.RowCount || c < 0 || c >= view.ColumnCount) return false;
			bool was = userInput;
			userInput = true;
			try { view.CurrentCell = view.Rows[r].Cells[c]; }
			finally { userInput = was; }
			return true;
		}

		public void UpdateData() { view.EndEdit(); if (activeRow != null) CommitRow(activeRow); }
		public void BeginUpdate() { updateLevel++; }
		public void EndUpdate() { EndUpdate(true); }
		/// <summary>
		/// In this stub the invalidate argument is ignored, and the view is rebuilt whenever the
		/// update count reaches zero. In Infragistics, false ends the update without repainting.
		/// </summary>
		public void EndUpdate(bool invalidate) { if (updateLevel > 0) updateLevel--; if (updateLevel == 0) RefreshView(); }
		public override void Refresh() { RefreshView(); base.Refresh(); }
	}

	public class UltraGrid : UltraGridBase
	{
		public UltraGrid() { }
	}

	// A drop down of rows for grid cells; it keeps its rows like the grid and can serve as a value list.
	public class UltraDropDown : UltraGridBase, IValueList
	{
		public string ValueMember { get; set; }
		public string DisplayMember { get; set; }
	}
}

namespace Infragistics.Win.UltraWinDataSource
{
	public class UltraDataColumn
	{
		public UltraDataColumn(string key) { Key = key; }
		public string Key { get; set; }
		public Type DataType { get; set; } = typeof(string);
		public object DefaultValue { get; set; }
		public object Tag { get; set; }
		public bool ReadOnly { get; set; }
		public int Index { get; internal set; }
	}

	public class UltraDataColumnsCollection : CollectionBase<UltraDataColumn>
	{
		public UltraDataColumn this[string key] { get { foreach (UltraDataColumn c in this) if (c.Key == key) return c; return null; } }
		public bool Exists(string key) { return this[key] != null; }
		public UltraDataColumn Add(string key) { return Add(key, typeof(string)); }
		public UltraDataColumn Add(string key, Type dataType) { UltraDataColumn c = new UltraDataColumn(key) { DataType = dataType }; Add(c); return c; }
		public override int Add(UltraDataColumn c) { c.Index = Count; return base.Add(c); }
		public void AddRange(object[] columns) { foreach (object o in columns) if (o is UltraDataColumn c) Add(c); }
	}

	public class UltraDataBand
	{
		public string Key { get; set; } = "Band 0";
		public UltraDataColumnsCollection Columns { get; } = new UltraDataColumnsCollection();
	}

	public class UltraDataRow
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly UltraDataSource owner;
		internal UltraDataRow(UltraDataSource owner) { this.owner = owner; }
		public int Index { get; internal set; }
		public object Tag { get; set; }
		public UltraDataBand Band { get { return owner.Band; } }
		public object this[string key] { get { return owner.GetCell(this, owner.Band.Columns[key]); } set { values[key] = value; owner.OnRowsChanged(ListChangedType.ItemChanged, Index); } }
		public object this[int index] { get { return this[owner.Band.Columns[index].Key]; } set { this[owner.Band.Columns[index].Key] = value; } }
		public object GetCellValue(UltraDataColumn column) { return owner.GetCell(this, column); }
		public void SetCellValue(UltraDataColumn column, object value) { this[column.Key] = value; }
	}

	public class UltraDataRowsCollection : CollectionBase<UltraDataRow>
	{
		readonly UltraDataSource owner;
		internal UltraDataRowsCollection(UltraDataSource owner) { this.owner = owner; }
		public UltraDataRow Add() { UltraDataRow r = new UltraDataRow(owner); Add(r); return r; }
		public UltraDataRow Add(object[] values)
		{
			UltraDataRow r = new UltraDataRow(owner);
			for (int i = 0; i < values.Length && i < owner.Band.Columns.Count; i++) r.values[owner.Band.Columns[i].Key] = values[i];
			Add(r); return r;
		}
		public void SetCount(int count)
		{
			while (items.Count > count) items.RemoveAt(items.Count - 1);
			while (items.Count < count) items.Add(new UltraDataRow(owner));
			OnChanged();
		}
		protected override void OnChanged() { for (int i = 0; i < items.Count; i++) items[i].Index = i; owner.OnRowsChanged(ListChangedType.Reset, -1); }
	}

	public class CellDataRequestedEventArgs : EventArgs
	{
		public CellDataRequestedEventArgs(UltraDataRow row, UltraDataColumn column) { Row = row; Column = column; }
		public UltraDataRow Row { get; }
		public UltraDataColumn Column { get; }
		public object Data { get; set; }
		public bool CacheData { get; set; } = true;
	}
	public delegate void CellDataRequestedEventHandler(object sender, CellDataRequestedEventArgs e);

	// A data source held in memory: columns of its band, rows of values; missing values are asked for through CellDataRequested.
	public class UltraDataSource : Component, IBindingList, ITypedList, ISupportInitialize
	{
		public UltraDataSource() { Rows = new UltraDataRowsCollection(this); }
		public UltraDataSource(IContainer container) : this() { container?.Add(this); }
		public UltraDataBand Band { get; } = new UltraDataBand();
		public UltraDataRowsCollection Rows { get; }
		public bool ReadOnly { get; set; }
		public event CellDataRequestedEventHandler CellDataRequested;
		public event ListChangedEventHandler ListChanged;

		internal object GetCell(UltraDataRow row, UltraDataColumn column)
		{
			if (column == null) return null;
			object v;
			if (row.values.TryGetValue(column.Key, out v)) return v;
			if (CellDataRequested != null)
			{
				CellDataRequestedEventArgs e = new CellDataRequestedEventArgs(row, column);
				CellDataRequested(this, e);
				if (e.CacheData) row.values[column.Key] = e.Data;
				return e.Data;
			}
			return column.DefaultValue;
		}
		internal void OnRowsChanged(ListChangedType type, int index) { ListChanged?.Invoke(this, new ListChangedEventArgs(type, index)); }

		class ColumnDescriptor : PropertyDescriptor
		{
			readonly UltraDataSource owner; readonly UltraDataColumn column;
			public ColumnDescriptor(UltraDataSource owner, UltraDataColumn column) : base(column.Key, null) { this.owner = owner; this.column = column; }
			public override Type ComponentType { get { return typeof(UltraDataRow); } }
			public override bool IsReadOnly { get { return owner.ReadOnly || column.ReadOnly; } }
			public override Type PropertyType { get { return column.DataType ?? typeof(string); } }
			public override bool CanResetValue(object component) { return false; }
			public override object GetValue(object component) { return owner.GetCell((UltraDataRow)component, column); }
			public override void ResetValue(object component) { }
			public override void SetValue(object component, object value) { ((UltraDataRow)component).values[column.Key] = value; }
			public override bool ShouldSerializeValue(object component) { return false; }
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return new PropertyDescriptorCollection(Band.Columns.Select(c => (PropertyDescriptor)new ColumnDescriptor(this, c)).ToArray());
		}
		public string GetListName(PropertyDescriptor[] listAccessors) { return Band.Key; }
		public void BeginInit() { }
		// The designer adds the columns after binding the grid: bound grids take them up here.
		public void EndInit() { OnRowsChanged(ListChangedType.PropertyDescriptorChanged, -1); }

		#region IBindingList over Rows
		public object this[int index] { get { return Rows[index]; } set { } }
		public int Count { get { return Rows.Count; } }
		public bool IsFixedSize { get { return false; } }
		public bool IsReadOnly { get { return ReadOnly; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public bool AllowEdit { get { return !ReadOnly; } }
		public bool AllowNew { get { return !ReadOnly; } }
		public bool AllowRemove { get { return !ReadOnly; } }
		public bool IsSorted { get { return false; } }
		public ListSortDirection SortDirection { get { return ListSortDirection.Ascending; } }
		public PropertyDescriptor SortProperty { get { return null; } }
		public bool SupportsChangeNotification { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public bool SupportsSorting { get { return false; } }
		public int Add(object value) { return ((IList)Rows).Add(value); }
		public void Clear() { Rows.Clear(); }
		public bool Contains(object value) { return value is UltraDataRow r && Rows.Contains(r); }
		public int IndexOf(object value) { return value is UltraDataRow r ? Rows.IndexOf(r) : -1; }
		public void Insert(int index, object value) { Rows.Insert(index, (UltraDataRow)value); }
		public void Remove(object value) { if (value is UltraDataRow r) Rows.Remove(r); }
		public void RemoveAt(int index) { Rows.RemoveAt(index); }
		public void CopyTo(Array array, int index) { for (int i = 0; i < Rows.Count; i++) array.SetValue(Rows[i], index + i); }
		public IEnumerator GetEnumerator() { return ((IEnumerable)Rows).GetEnumerator(); }
		public object AddNew() { return Rows.Add(); }
		public void AddIndex(PropertyDescriptor property) { }
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction) { }
		public int Find(PropertyDescriptor property, object key) { return -1; }
		public void RemoveIndex(PropertyDescriptor property) { }
		public void RemoveSort() { }
		#endregion
	}
}
