// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinTree, UltraWinListView):
// a tree over TreeView and a list view over ListView that hold their nodes/items and raise the node/item events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTree
{
	public enum NodeStyle { Default, Standard, CheckBox, CheckBoxTriState, OptionButton, Synchronized }
	public enum SelectType { Default, None, Single, SingleAutoDrag, Extended, ExtendedAutoDrag }
	public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
	public enum ShowExpansionIndicator { Default, Always, Never, CheckOnExpand, CheckOnDisplay }

	public class Override
	{
		public NodeStyle NodeStyle { get; set; }
		public SelectType SelectionType { get; set; }
		public DefaultableBoolean AllowCopy { get; set; }
		public DefaultableBoolean AllowCut { get; set; }
		public DefaultableBoolean AllowDelete { get; set; }
		public DefaultableBoolean AllowPaste { get; set; }
		public DefaultableBoolean LabelEdit { get; set; }
		public DefaultableBoolean HotTracking { get; set; }
		public ShowExpansionIndicator ShowExpansionIndicator { get; set; }
		public int SortComparer { get; set; }
		public SortType Sort { get; set; }
	}
	public enum SortType { Default, None, Ascending, Descending }

	public class UltraTreeNode : TreeNode
	{
		public UltraTreeNode() { Nodes = new TreeNodesCollection(base.Nodes, this); }
		public UltraTreeNode(string key) : this() { Key = key; }
		public UltraTreeNode(string key, string text) : this() { Key = key; Text = text; }
		public string Key { get { return Name; } set { Name = value; } }
		public new TreeNodesCollection Nodes { get; }
		public new UltraTreeNode Parent { get { return base.Parent as UltraTreeNode; } }
		public UltraTree Control { get { return TreeView as UltraTree; } }
		public new int Level { get { return base.Level; } }
		public Override Override { get; } = new Override();
		public Appearance Appearance { get; set; } = new Appearance();
		/// <summary>
		/// Setting Visible only stores the flag in this stub, and the node stays shown in the
		/// TreeView. In Infragistics, a node whose Visible is false is not displayed.
		/// </summary>
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool Expanded { get { return IsExpanded; } set { if (value) Expand(); else Collapse(); } }
		public bool Selected
		{
			get { return TreeView != null && TreeView.SelectedNode == this; }
			set { if (value && TreeView != null) TreeView.SelectedNode = this; else if (!value && TreeView != null && TreeView.SelectedNode == this) TreeView.SelectedNode = null; }
		}
		/// <summary>
		/// This stub never reports CheckState.Indeterminate, and setting it clears the check. In
		/// Infragistics, a node in the tri-state check box style can hold Indeterminate.
		/// </summary>
		public CheckState CheckedState
		{
			get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
			set { Checked = value == CheckState.Checked; }
		}
		public void BringIntoView() { EnsureVisible(); }
		public UltraTreeNode GetSibling(NodePosition position)
		{
			TreeNode n = position == NodePosition.Next ? NextNode : position == NodePosition.Previous ? PrevNode : null;
			return n as UltraTreeNode;
		}
	}
	public enum NodePosition { First, Last, Next, Previous }

	public class TreeNodesCollection : IEnumerable<UltraTreeNode>
	{
		readonly TreeNodeCollection inner;
		internal TreeNodesCollection(TreeNodeCollection inner, UltraTreeNode parent) { this.inner = inner; ParentNode = parent; }
		public UltraTreeNode ParentNode { get; }
		public int Count { get { return inner.Count; } }
		public UltraTreeNode this[int index] { get { return (UltraTreeNode)inner[index]; } }
		public UltraTreeNode this[string key] { get { TreeNode[] f = inner.Find(key, false); return f.Length > 0 ? (UltraTreeNode)f[0] : null; } }
		public bool Exists(string key) { return inner.ContainsKey(key); }
		public UltraTreeNode Add() { return Add(new UltraTreeNode()); }
		public UltraTreeNode Add(string key) { return Add(new UltraTreeNode(key, key)); }
		public UltraTreeNode Add(string key, string text) { return Add(new UltraTreeNode(key, text)); }
		public UltraTreeNode Add(UltraTreeNode node) { inner.Add(node); return node; }
		public void AddRange(UltraTreeNode[] nodes) { inner.AddRange(nodes); }
		public UltraTreeNode Insert(int index, string key, string text) { UltraTreeNode n = new UltraTreeNode(key, text); inner.Insert(index, n); return n; }
		public void Insert(int index, UltraTreeNode node) { inner.Insert(index, node); }
		public void Remove(UltraTreeNode node) { inner.Remove(node); }
		public void RemoveAt(int index) { inner.RemoveAt(index); }
		public void Clear() { inner.Clear(); }
		public int IndexOf(UltraTreeNode node) { return inner.IndexOf(node); }
		public bool Contains(UltraTreeNode node) { return inner.Contains(node); }
		public UltraTreeNode[] All { get { return this.ToArray(); } }
		public IEnumerator<UltraTreeNode> GetEnumerator() { foreach (TreeNode n in inner) yield return (UltraTreeNode)n; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class SelectedNodesCollection : CollectionBase<UltraTreeNode> { }

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(UltraTreeNode node) { TreeNode = node; }
		public UltraTreeNode TreeNode { get; }
	}
	public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

	public class CancelableNodeEventArgs : CancelEventArgs
	{
		public CancelableNodeEventArgs(UltraTreeNode node) { TreeNode = node; }
		public UltraTreeNode TreeNode { get; }
	}
	public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

	public class SelectEventArgs : EventArgs
	{
		public SelectEventArgs(SelectedNodesCollection newSelections) { NewSelections = newSelections; }
		public SelectedNodesCollection NewSelections { get; }
	}
	public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

	public class BeforeSelectEventArgs : CancelEventArgs
	{
		public BeforeSelectEventArgs(SelectedNodesCollection newSelections) { NewSelections = newSelections; }
		public SelectedNodesCollection NewSelections { get; }
	}
	public delegate void BeforeNodeSelectEventHandler(object sender, BeforeSelectEventArgs e);

	public class UltraTree : TreeView, ISupportInitialize
	{
		Override over = new Override();
		public UltraTree() { Nodes = new TreeNodesCollection(base.Nodes, null); HideSelection = false; }
		public new TreeNodesCollection Nodes { get; }
		/// <summary>
		/// The check box style and label editing are read from Override only when it is assigned
		/// here or at EndInit. Changing properties on the current Override object later has no
		/// effect in this stub, unlike Infragistics, where such changes reach the tree.
		/// SelectionType and the other settings are ignored, so at most one node is ever selected.
		/// </summary>
		public Override Override { get { return over; } set { over = value ?? new Override(); CheckBoxes = over.NodeStyle == NodeStyle.CheckBox || over.NodeStyle == NodeStyle.CheckBoxTriState; LabelEdit = over.LabelEdit == DefaultableBoolean.True; } }
		public ScrollBounds ScrollBounds { get; set; }
		public string SettingsKey { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public new UIElementBorderStyle BorderStyle { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		/// <summary>
		/// The draw filter is only stored and never called in this stub, here and on the list view.
		/// Infragistics passes the control's drawing through it.
		/// </summary>
		public IUIElementDrawFilter DrawFilter { get; set; }
		public UltraTreeNode GetNodeByKey(string key) { TreeNode[] f = base.Nodes.Find(key, true); return f.Length > 0 ? (UltraTreeNode)f[0] : null; }
		public new UltraTreeNode GetNodeAt(Point p) { return base.GetNodeAt(p) as UltraTreeNode; }
		public new UltraTreeNode GetNodeAt(int x, int y) { return base.GetNodeAt(x, y) as UltraTreeNode; }
		public void BeginInit() { }
		public void EndInit() { CheckBoxes = over.NodeStyle == NodeStyle.CheckBox || over.NodeStyle == NodeStyle.CheckBoxTriState; }

		public new event AfterNodeChangedEventHandler AfterCheck;
		public new event BeforeNodeChangedEventHandler BeforeCheck;
		public new event AfterNodeChangedEventHandler AfterExpand;
		public new event BeforeNodeChangedEventHandler BeforeExpand;
		public new event AfterNodeChangedEventHandler AfterCollapse;
		public new event BeforeNodeChangedEventHandler BeforeCollapse;
		public new event AfterNodeSelectEventHandler AfterSelect;
		public new event BeforeNodeSelectEventHandler BeforeSelect;
		public event AfterNodeChangedEventHandler AfterActivate;
		public event BeforeNodeChangedEventHandler BeforeActivate;

		protected override void OnAfterCheck(TreeViewEventArgs e) { base.OnAfterCheck(e); if (e.Node is UltraTreeNode n) AfterCheck?.Invoke(this, new NodeEventArgs(n)); }
		protected override void OnBeforeCheck(TreeViewCancelEventArgs e) { base.OnBeforeCheck(e); if (e.Node is UltraTreeNode n) { CancelableNodeEventArgs a = new CancelableNodeEventArgs(n); BeforeCheck?.Invoke(this, a); e.Cancel |= a.Cancel; } }
		protected override void OnAfterExpand(TreeViewEventArgs e) { base.OnAfterExpand(e); if (e.Node is UltraTreeNode n) AfterExpand?.Invoke(this, new NodeEventArgs(n)); }
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e) { base.OnBeforeExpand(e); if (e.Node is UltraTreeNode n) { CancelableNodeEventArgs a = new CancelableNodeEventArgs(n); BeforeExpand?.Invoke(this, a); e.Cancel |= a.Cancel; } }
		protected override void OnAfterCollapse(TreeViewEventArgs e) { base.OnAfterCollapse(e); if (e.Node is UltraTreeNode n) AfterCollapse?.Invoke(this, new NodeEventArgs(n)); }
		protected override void OnBeforeCollapse(TreeViewCancelEventArgs e) { base.OnBeforeCollapse(e); if (e.Node is UltraTreeNode n) { CancelableNodeEventArgs a = new CancelableNodeEventArgs(n); BeforeCollapse?.Invoke(this, a); e.Cancel |= a.Cancel; } }
		/// <summary>
		/// Activation and selection are tied together here. BeforeActivate and AfterActivate fire
		/// only when the TreeView selection changes, and NewSelections holds at most one node.
		/// Infragistics tracks the active node and the selected nodes separately.
		/// </summary>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect(e);
			SelectedNodesCollection c = new SelectedNodesCollection();
			if (e.Node is UltraTreeNode n) { c.Add(n); CancelableNodeEventArgs a = new CancelableNodeEventArgs(n); BeforeActivate?.Invoke(this, a); e.Cancel |= a.Cancel; }
			BeforeSelectEventArgs b = new BeforeSelectEventArgs(c);
			BeforeSelect?.Invoke(this, b);
			e.Cancel |= b.Cancel;
		}
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			SelectedNodesCollection c = new SelectedNodesCollection();
			if (e.Node is UltraTreeNode n) { c.Add(n); AfterActivate?.Invoke(this, new NodeEventArgs(n)); }
			AfterSelect?.Invoke(this, new SelectEventArgs(c));
		}
	}
}

namespace Infragistics.Win.UltraWinListView
{
	public enum UltraListViewStyle { Details, List, Icons, Tiles, Thumbnails }
	public enum SelectionType { Default, None, Single, Extended }
	public enum AutoFitColumns { None, ResizeAllColumns, ResizeAllColumnsToFit }
	public enum Sorting { None, Ascending, Descending }
	public enum UltraListViewAction { SelectActiveCell, ActivateNextItem, ActivatePreviousItem }

	public class UltraListViewColumnBase : KeyedSubObjectBase
	{
		internal UltraListView owner;
		string text; int width = 100;
		public string Text { get { return text ?? Key; } set { text = value; owner?.Rebuild(); } }
		public int Width { get { return width; } set { width = value; owner?.Rebuild(); } }
		public Type DataType { get; set; } = typeof(string);
		Sorting sorting;
		public Sorting Sorting { get { return sorting; } set { sorting = value; owner?.Sort(this); } }
		public DefaultableBoolean AllowMoving { get; set; }
		public DefaultableBoolean AllowSizing { get; set; }
		public bool Visible { get; set; } = true;
		public string Format { get; set; }
		public Appearance HeaderAppearance { get; set; } = new Appearance();
	}

	public class UltraListViewMainColumn : UltraListViewColumnBase { }

	public class UltraListViewSubItemColumn : UltraListViewColumnBase
	{
		public UltraListViewSubItemColumn() { }
		public UltraListViewSubItemColumn(string key) { Key = key; }
	}

	public class UltraListViewSubItemColumnsCollection : KeyedSubObjectsCollectionBase<UltraListViewSubItemColumn>
	{
		readonly UltraListView owner;
		internal UltraListViewSubItemColumnsCollection(UltraListView owner) { this.owner = owner; }
		public UltraListViewSubItemColumn Add(string key) { UltraListViewSubItemColumn c = new UltraListViewSubItemColumn(key); Add(c); return c; }
		public override int Add(UltraListViewSubItemColumn c) { c.owner = owner; int i = base.Add(c); owner.Rebuild(); return i; }
		public void AddRange(UltraListViewSubItemColumn[] columns) { foreach (UltraListViewSubItemColumn c in columns) Add(c); }
		public override void Clear() { base.Clear(); owner.Rebuild(); }
	}

	public class UltraListViewSubItem
	{
		internal UltraListViewItem item;
		public UltraListViewSubItem() { }
		public UltraListViewSubItem(object value) { this.value = value; }
		object value;
		public object Value { get { return value; } set { this.value = value; item?.Changed(); } }
		public string Text { get { return value?.ToString() ?? ""; } }
		public Appearance Appearance { get; set; } = new Appearance();
		public UltraListViewSubItemColumn Column { get; internal set; }
	}

	public class UltraListViewSubItemsCollection : IEnumerable<UltraListViewSubItem>
	{
		readonly UltraListViewItem item;
		readonly List<UltraListViewSubItem> list = new List<UltraListViewSubItem>();
		internal UltraListViewSubItemsCollection(UltraListViewItem item) { this.item = item; }
		public int Count { get { return list.Count; } }
		public UltraListViewSubItem this[int index] { get { while (list.Count <= index) Add(null); return list[index]; } }
		public UltraListViewSubItem this[string key]
		{
			get
			{
				int i = item.Control == null ? -1 : item.Control.SubItemColumns.IndexOf(key);
				if (i < 0) throw new KeyNotFoundException(key);
				return this[i];
			}
		}
		public UltraListViewSubItem Add(object value) { UltraListViewSubItem s = new UltraListViewSubItem(value) { item = item }; list.Add(s); item.Changed(); return s; }
		public void RemoveAt(int index) { list.RemoveAt(index); item.Changed(); }
		public void Clear() { list.Clear(); item.Changed(); }
		public IEnumerator<UltraListViewSubItem> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class UltraListViewItem : KeyedSubObjectBase
	{
		public UltraListViewItem() { SubItems = new UltraListViewSubItemsCollection(this); }
		public UltraListViewItem(object value) : this() { this.value = value; }
		public UltraListViewItem(object value, object[] subItemValues) : this(value) { if (subItemValues != null) foreach (object o in subItemValues) SubItems.Add(o); }
		public UltraListViewItem(object value, object[] subItemValues, Appearance appearance) : this(value, subItemValues) { if (appearance != null) Appearance = appearance; }
		internal UltraListView owner;
		internal ListViewItem shown;
		object value;
		public object Value { get { return value; } set { this.value = value; Changed(); } }
		public string Text { get { return value?.ToString() ?? ""; } }
		public UltraListViewSubItemsCollection SubItems { get; }
		public Appearance Appearance { get; set; } = new Appearance();
		public Color ForeColor { get { return Appearance.ForeColor; } set { Appearance.ForeColor = value; Changed(); } }
		public bool Enabled { get; set; } = true;
		bool visible = true;
		public bool Visible { get { return visible; } set { visible = value; owner?.Rebuild(); } }
		public string ImageKey { get; set; }
		public int Index { get { return owner == null ? -1 : owner.Items.IndexOf(this); } }
		public UltraListView Control { get { return owner; } }
		public bool IsActive { get { return owner != null && owner.ActiveItem == this; } }
		public bool Selected
		{
			get { return shown != null && shown.Selected; }
			set { if (shown != null) shown.Selected = value; }
		}
		public void Activate() { if (shown != null) { shown.Focused = true; shown.EnsureVisible(); } }
		public void Remove() { owner?.Items.Remove(this); }
		public void BringIntoView() { shown?.EnsureVisible(); }
		internal void Changed() { owner?.UpdateItem(this); }
	}

	public class UltraListViewItemsCollection : KeyedSubObjectsCollectionBase<UltraListViewItem>
	{
		readonly UltraListView owner;
		internal UltraListViewItemsCollection(UltraListView owner) { this.owner = owner; }
		public UltraListViewItem Add(string key, object value) { UltraListViewItem i = new UltraListViewItem(value) { Key = key }; Add(i); return i; }
		public override int Add(UltraListViewItem i) { i.owner = owner; int r = base.Add(i); owner.Rebuild(); return r; }
		public override void Insert(int index, UltraListViewItem i) { i.owner = owner; base.Insert(index, i); owner.Rebuild(); }
		public UltraListViewItem Insert(int index, string key, object value) { UltraListViewItem i = new UltraListViewItem(value) { Key = key }; Insert(index, i); return i; }
		public void AddRange(UltraListViewItem[] items) { owner.BeginUpdate(); foreach (UltraListViewItem i in items) Add(i); owner.EndUpdate(); }
		public override void Remove(UltraListViewItem i) { base.Remove(i); i.owner = null; owner.Rebuild(); }
		public override void RemoveAt(int index) { Remove(this[index]); }
		public override void Clear() { foreach (UltraListViewItem i in this) i.owner = null; base.Clear(); owner.Rebuild(); }
		public UltraListViewItem GetItem(int index) { return this[index]; }
		public new UltraListViewItem this[string key] { get { foreach (UltraListViewItem i in this) if (i.Key == key) return i; throw new KeyNotFoundException(key); } }
		public UltraListViewItem[] All { get { return this.ToArray(); } }
	}

	public class UltraListViewSelectedItemsCollection : IEnumerable<UltraListViewItem>
	{
		readonly List<UltraListViewItem> list;
		internal UltraListViewSelectedItemsCollection(IEnumerable<UltraListViewItem> items) { list = items.ToList(); }
		public int Count { get { return list.Count; } }
		public UltraListViewItem this[int index] { get { return list[index]; } }
		public UltraListViewItem First { get { return list.Count > 0 ? list[0] : null; } }
		public bool Contains(UltraListViewItem item) { return list.Contains(item); }
		public UltraListViewItem[] All { get { return list.ToArray(); } }
		public void Clear() { foreach (UltraListViewItem i in list) i.Selected = false; list.Clear(); }
		public void Add(UltraListViewItem item) { item.Selected = true; list.Add(item); }
		public IEnumerator<UltraListViewItem> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	public class ViewSettings
	{
		internal UltraListView owner;
		bool fullRowSelect = true;
		public bool FullRowSelect { get { return fullRowSelect; } set { fullRowSelect = value; if (owner != null) owner.FullRowSelect = value; } }
		public HeaderStyle ColumnHeaderStyle { get; set; }
		public Size ImageSize { get; set; }
		public ImageList ImageList { get; set; }
		public AutoFitColumns AutoFitColumns { get; set; }
		public bool MultiColumn { get; set; }
		public Size Spacing { get; set; }
		public bool ColumnHeadersVisible { get; set; } = true;
		public Size ImageSizeLarge { get; set; }
		public int ColumnWidth { get; set; }
	}

	public class ItemSettings
	{
		internal UltraListView owner;
		bool hideSelection = true;
		public bool HideSelection { get { return hideSelection; } set { hideSelection = value; if (owner != null) owner.HideSelection = value; } }
		public Image DefaultImage { get; set; }
		public DefaultableBoolean AllowEdit { get; set; }
		SelectionType selectionType;
		public SelectionType SelectionType { get { return selectionType; } set { selectionType = value; if (owner != null) owner.MultiSelect = value == SelectionType.Extended || value == SelectionType.Default; } }
		public Appearance SelectedAppearance { get; set; } = new Appearance();
		public Appearance Appearance { get; set; } = new Appearance();
		public DefaultableBoolean HotTracking { get; set; }
	}

	public class ItemSelectionChangedEventArgs : EventArgs
	{
		public ItemSelectionChangedEventArgs(UltraListViewSelectedItemsCollection selectedItems) { SelectedItems = selectedItems; }
		public UltraListViewSelectedItemsCollection SelectedItems { get; }
	}
	public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

	public class ItemSelectionChangingEventArgs : CancelEventArgs
	{
		public ItemSelectionChangingEventArgs(UltraListViewSelectedItemsCollection selectedItems) { SelectedItems = selectedItems; }
		public UltraListViewSelectedItemsCollection SelectedItems { get; }
	}
	public delegate void ItemSelectionChangingEventHandler(object sender, ItemSelectionChangingEventArgs e);

	public class ItemDoubleClickEventArgs : EventArgs
	{
		public ItemDoubleClickEventArgs(UltraListViewItem item) { Item = item; }
		public UltraListViewItem Item { get; }
	}
	public delegate void ItemDoubleClickEventHandler(object sender, ItemDoubleClickEventArgs e);

	public class ItemActivatedEventArgs : EventArgs
	{
		public ItemActivatedEventArgs(UltraListViewItem item) { Item = item; }
		public UltraListViewItem Item { get; }
	}
	public delegate void ItemActivatedEventHandler(object sender, ItemActivatedEventArgs e);

	// Shows its items (with their sub items as columns in details view) in the ListView.
	public class UltraListView : ListView, ISupportInitialize
	{
		int updateLevel;
		bool rebuilding;
		readonly ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
		public UltraListView()
		{
			Items = new UltraListViewItemsCollection(this);
			SubItemColumns = new UltraListViewSubItemColumnsCollection(this);
			MainColumn = new UltraListViewMainColumn { owner = this, Key = "MainColumn", Text = "" };
			ViewSettingsDetails = new ViewSettings { owner = this };
			ItemSettings = new ItemSettings { owner = this };
			View = UltraListViewStyle.Details;
			FullRowSelect = true;
			SmallImageList = images;
		}
		public new UltraListViewItemsCollection Items { get; }
		public UltraListViewSubItemColumnsCollection SubItemColumns { get; }
		public UltraListViewMainColumn MainColumn { get; }
		public ViewSettings ViewSettingsDetails { get; }
		/// <summary>
		/// These three settings objects get no owner, so their values never reach the ListView in
		/// this stub. In Infragistics, they govern the List, Tiles and Thumbnails views.
		/// </summary>
		public ViewSettings ViewSettingsList { get; } = new ViewSettings();
		public ViewSettings ViewSettingsTiles { get; } = new ViewSettings();
		public ViewSettings ViewSettingsThumbnails { get; } = new ViewSettings();
		public ItemSettings ItemSettings { get; }
		public Appearance Appearance { get; set; } = new Appearance();
		public IUIElementDrawFilter DrawFilter { get; set; }
		UltraListViewStyle view;
		public new UltraListViewStyle View
		{
			get { return view; }
			// Icons and Thumbnails both map to LargeIcon, and no LargeImageList is set, so this
			// stub draws no thumbnails or large images in those styles.
			set { view = value; base.View = value == UltraListViewStyle.Details ? System.Windows.Forms.View.Details : value == UltraListViewStyle.List ? System.Windows.Forms.View.List : value == UltraListViewStyle.Tiles ? System.Windows.Forms.View.Tile : System.Windows.Forms.View.LargeIcon; Rebuild(); }
		}
		// While ItemSelectionChanging runs, the selection is still the one before the change, as the control reports it.
		List<UltraListViewItem> selectionBeforeChange, committedSelection = new List<UltraListViewItem>();
		public new UltraListViewSelectedItemsCollection SelectedItems { get { return new UltraListViewSelectedItemsCollection(selectionBeforeChange ?? base.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag as UltraListViewItem).Where(i => i != null)); } }
		public UltraListViewItem ActiveItem { get { return base.FocusedItem?.Tag as UltraListViewItem; } set { value?.Activate(); } }
		public event ItemSelectionChangedEventHandler ItemSelectionChanged;
		public event ItemSelectionChangingEventHandler ItemSelectionChanging;
		public event ItemDoubleClickEventHandler ItemDoubleClick;
		public event ItemActivatedEventHandler ItemActivated;
		public new void BeginUpdate() { updateLevel++; base.BeginUpdate(); }
		public new void EndUpdate() { if (updateLevel > 0) updateLevel--; base.EndUpdate(); if (updateLevel == 0) Rebuild(); }
		public void BeginInit() { updateLevel++; }
		public void EndInit() { if (updateLevel > 0) updateLevel--; Rebuild(); }
		public bool PerformAction(UltraListViewAction action, bool shift, bool control)
		{
			UltraListViewItem a = ActiveItem;
			if (action == UltraListViewAction.SelectActiveCell && a != null) { a.Selected = true; return true; }
			int i = a == null ? -1 : Items.IndexOf(a);
			if (action == UltraListViewAction.ActivateNextItem && i + 1 < Items.Count) { Items[i + 1].Activate(); return true; }
			if (action == UltraListViewAction.ActivatePreviousItem && i > 0) { Items[i - 1].Activate(); return true; }
			return false;
		}

		// Orders the items by the column's values.
		internal void Sort(UltraListViewColumnBase column)
		{
			if (column.Sorting == Infragistics.Win.UltraWinListView.Sorting.None) return;
			int sub = column is UltraListViewSubItemColumn s ? SubItemColumns.IndexOf(s) : -1;
			Func<UltraListViewItem, object> key = i => sub < 0 ? i.Value : (sub < i.SubItems.Count ? i.SubItems[sub].Value : null);
			List<UltraListViewItem> sorted = Items.OrderBy(key, Comparer<object>.Create((x, y) => x == null ? (y == null ? 0 : -1) : y == null ? 1 : x.GetType() != y.GetType() ? string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture) : Comparer.Default.Compare(x, y))).ToList();
			if (column.Sorting == Infragistics.Win.UltraWinListView.Sorting.Descending) sorted.Reverse();
			updateLevel++;
			Items.Clear();
			foreach (UltraListViewItem i in sorted) Items.Add(i);
			updateLevel--;
			Rebuild();
		}

		public UltraListViewItem ItemFromPoint(Point p) { return GetItemAt(p.X, p.Y)?.Tag as UltraListViewItem; }
		public UltraListViewItem ItemFromPoint(int x, int y) { return GetItemAt(x, y)?.Tag as UltraListViewItem; }

		ListViewItem Make(UltraListViewItem item)
		{
			ListViewItem li = new ListViewItem(item.Text) { Tag = item, Name = item.Key ?? "" };
			foreach (UltraListViewSubItem s in item.SubItems) li.SubItems.Add(s.Text);
			if (!item.Appearance.ForeColor.IsEmpty) li.ForeColor = item.Appearance.ForeColor;
			if (!item.Enabled) li.ForeColor = SystemColors.GrayText;
			Image img = item.Appearance.Image as Image ?? ItemSettings.DefaultImage;
			if (img != null)
			{
				string k = "img" + img.GetHashCode();
				if (!images.Images.ContainsKey(k)) images.Images.Add(k, img);
				li.ImageKey = k;
			}
			return li;
		}

		internal void UpdateItem(UltraListViewItem item)
		{
			if (updateLevel > 0 || item.shown == null || item.shown.ListView != this) return;
			ListViewItem li = Make(item);
			int i = item.shown.Index;
			bool sel = item.shown.Selected;
			rebuilding = true;
			base.Items[i] = li;
			li.Selected = sel;
			item.shown = li;
			rebuilding = false;
		}

		internal void Rebuild()
		{
			if (updateLevel > 0 || Items == null || ViewSettingsDetails == null) return;
			rebuilding = true;
			try
			{
				List<UltraListViewItem> selected = SelectedItems.ToList();
				base.BeginUpdate();
				base.Items.Clear();
				Columns.Clear();
				Columns.Add(MainColumn.Text, MainColumn.Width);
				foreach (UltraListViewSubItemColumn c in SubItemColumns) Columns.Add(c.Text, c.Width);
				HeaderStyle = ViewSettingsDetails.ColumnHeadersVisible ? System.Windows.Forms.ColumnHeaderStyle.Clickable : System.Windows.Forms.ColumnHeaderStyle.None;
				foreach (UltraListViewItem item in Items)
				{
					if (!item.Visible) { item.shown = null; continue; }
					item.shown = Make(item);
					base.Items.Add(item.shown);
					if (selected.Contains(item)) item.shown.Selected = true;
				}
				if (ViewSettingsDetails.AutoFitColumns != AutoFitColumns.None && Columns.Count > 0 && base.View == System.Windows.Forms.View.Details)
					Columns[Columns.Count - 1].Width = -2;
				base.EndUpdate();
			}
			finally { rebuilding = false; }
		}

		protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
		{
			base.OnItemSelectionChanged(e);
			if (rebuilding) return;
			selectionBeforeChange = committedSelection;
			try { ItemSelectionChanging?.Invoke(this, new ItemSelectionChangingEventArgs(SelectedItems)); }
			finally { selectionBeforeChange = null; }
			committedSelection = SelectedItems.ToList();
			ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(SelectedItems));
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			UltraListViewItem item = ItemFromPoint(e.Location);
			if (item != null) ItemDoubleClick?.Invoke(this, new ItemDoubleClickEventArgs(item));
		}

		protected override void OnItemActivate(EventArgs e)
		{
			base.OnItemActivate(e);
			if (ActiveItem != null) ItemActivated?.Invoke(this, new ItemActivatedEventArgs(ActiveItem));
		}
	}
}
