// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinToolbars): the toolbars manager keeps
// its tools, toolbars and ribbon tabs/groups and builds real Windows Forms menus, tool strips and context menus
// from them; clicks raise ToolClick with the tool, a popup or gallery about to drop down raises BeforeToolDropdown,
// and a gallery item clicked raises GalleryToolItemClick. Keys are found without regard to case, as Infragistics
// finds them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum DockedPosition { Top, Left, Right, Bottom, Floating }
	public enum ToolbarStyle { Default, Office2000, OfficeXP, Office2003, VisualStudio2005, Office2007, Office2010, Office2013, WindowsVista }
	public enum StateButtonMenuDisplayStyle { Default, DisplayCheckmark, DisplayToolImage }
	public enum StateButtonToolbarDisplayStyle { Default, Button, Glyph, CheckBox, RadioButton }
	public enum ToolDisplayStyle { Default, DefaultForToolType, ImageOnlyOnToolbars, ImageAndText, TextOnlyInMenus, TextOnlyAlways }
	public enum DropDownArrowStyle { Default, None, Standard, Segmented, SegmentedStateButton }
	public enum RibbonToolSize { Default, ImageOnly, Normal, Large, ImageAndTextNormal, ImageAndTextLarge }
	[Flags] public enum RuntimeCustomizationOptions { None = 0, AllowAltClickToolDragging = 1, AllowCustomizeDialog = 2, AllowImageEditing = 4, All = 7 }

	public class AppearancesHolder
	{
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
	}

	// A keyed collection of the toolbars part: an item is found by its key without regard to case.
	public class ToolbarsKeyedCollection<T> : KeyedSubObjectsCollectionBase<T> where T : KeyedSubObjectBase
	{
		internal T Find(string key) { foreach (T t in this) if (string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase)) return t; return null; }
		public new T this[string key] { get { return Find(key); } }
		public new bool Exists(string key) { return Find(key) != null; }
		public new int IndexOf(string key) { T t = Find(key); return t == null ? -1 : IndexOf(t); }
	}

	// Properties shared by every instance of a tool.
	public class SharedProps
	{
		internal ToolBase owner;
		string caption; bool visible = true; bool enabled = true;
		public string Caption { get { return caption; } set { caption = value; owner?.Changed(); } }
		public string Category { get; set; }
		public string ToolTipText { get; set; }
		public string ToolTipTextFormatted { get { return ToolTipText; } set { ToolTipText = value; } }
		public string ToolTipTitle { get; set; }
		public string StatusText { get; set; }
		public object Tag { get; set; }
		public Shortcut Shortcut { get; set; }
		public bool Visible { get { return visible; } set { visible = value; owner?.Changed(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; owner?.Changed(); } }
		public int Width { get; set; }
		public ToolDisplayStyle DisplayStyle { get; set; }
		public AppearancesHolder AppearancesSmall { get; } = new AppearancesHolder();
		public AppearancesHolder AppearancesLarge { get; } = new AppearancesHolder();
		public Cursor Cursor { get; set; }
	}

	// Properties of one instance of a tool (on a toolbar, menu or ribbon group).
	public class InstanceProps
	{
		internal ToolBase owner;
		public string Caption { get; set; }
		public bool IsFirstInGroup { get; set; }
		public object Tag { get; set; }
		public DefaultableBoolean Visible { get; set; }
		public int Width { get; set; }
		public ToolDisplayStyle DisplayStyle { get; set; }
		public string ButtonGroup { get; set; }
		public RibbonToolSize MinimumSizeOnRibbon { get; set; }
		public RibbonToolSize PreferredSizeOnRibbon { get; set; }
		public AppearancesHolder AppearancesSmall { get; } = new AppearancesHolder();
		public AppearancesHolder AppearancesLarge { get; } = new AppearancesHolder();
	}

	public class ToolSettings
	{
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
	}

	public abstract class ToolBase : KeyedSubObjectBase
	{
		SharedProps ownShared = new SharedProps();
		protected ToolBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : this(info?.GetString("Key")) { }
		protected ToolBase(string key) { Key = key; ownShared.owner = this; InstanceProps = new InstanceProps { owner = this }; }
		ToolBase root;
		// The manager's tool with this key, whose shared properties this instance uses; designers add instances
		// to menus and toolbars before the root tools reach the manager, so it is looked up when first needed.
		internal ToolBase Root
		{
			get
			{
				if (root == null && Parent != null && !Parent.IsRoot)
				{
					ToolBase r = Parent.Manager?.Tools.Find(Key);
					if (r != null && r != this) root = r;
				}
				return root;
			}
			set { root = value; }
		}
		internal ToolsCollection Parent;
		UltraToolbarsManager manager;
		public UltraToolbarsManager ToolbarsManager { get { return manager ?? Root?.ToolbarsManager ?? Parent?.Manager; } internal set { manager = value; } }
		public SharedProps SharedProps { get { return Root != null ? Root.SharedProps : ownShared; } }
		public InstanceProps InstanceProps { get; }
		public ToolSettings Settings { get; } = new ToolSettings();
		public string Title { get; set; }
		public string CaptionResolved { get { return InstanceProps.Caption ?? SharedProps.Caption ?? Key; } }
		public bool VisibleResolved { get { return SharedProps.Visible && InstanceProps.Visible != DefaultableBoolean.False; } }
		public bool EnabledResolved { get { return SharedProps.Enabled; } }
		public PopupMenuTool OwningMenu { get { return Parent?.OwnerTool as PopupMenuTool; } }
		public RibbonGroup OwnerGroup { get { return Parent?.OwnerGroup; } }
		internal virtual void Changed() { ToolbarsManager?.OnToolChanged(this); }

		// A copy of this tool for another collection: it shares this tool's SharedProps.
		internal virtual ToolBase CreateInstance()
		{
			ToolBase t = (ToolBase)Activator.CreateInstance(GetType(), Key);
			t.Root = Root ?? this;
			return t;
		}

		// The tool of the manager's root collection with this key; the instance shares its properties.
		internal void Attach(UltraToolbarsManager m)
		{
			if (m == null || Root != null) return;
			ToolBase root = m.Tools.Find(Key);
			if (root != null && root != this) Root = root;
		}

		internal Image SmallImage(ImageList list)
		{
			return InstanceProps.AppearancesSmall.Appearance.GetImage(list) ?? SharedProps.AppearancesSmall.Appearance.GetImage(list) ?? SharedProps.AppearancesLarge.Appearance.GetImage(list);
		}
		internal Image LargeImage(ImageList list)
		{
			return InstanceProps.AppearancesLarge.Appearance.GetImage(list) ?? SharedProps.AppearancesLarge.Appearance.GetImage(list) ?? SmallImage(list);
		}
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key) : base(key) { }
	}

	public class StateButtonTool : ButtonTool
	{
		bool isChecked;
		public StateButtonTool(string key) : base(key) { }
		public StateButtonTool(string key, string optionSetKey) : base(key) { OptionSetKey = optionSetKey; }
		StateButtonTool RootState { get { return Root as StateButtonTool; } }
		public bool Checked
		{
			get { return RootState != null ? RootState.Checked : isChecked; }
			set
			{
				if (RootState != null) { RootState.Checked = value; return; }
				if (isChecked == value) return;
				isChecked = value;
				UltraToolbarsManager m = ToolbarsManager;
				if (value && !string.IsNullOrEmpty(OptionSetKey) && m != null)
					foreach (StateButtonTool t in m.Tools.OfType<StateButtonTool>()) if (t != this && t.OptionSetKey == OptionSetKey) t.Checked = false;
				Changed();
				m?.OnToolValueChanged(this);
			}
		}
		public bool Value { get { return Checked; } set { Checked = value; } }
		string optionSetKey;
		public string OptionSetKey { get { return RootState != null ? RootState.OptionSetKey : optionSetKey; } set { optionSetKey = value; } }
		public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }
		public StateButtonToolbarDisplayStyle ToolbarDisplayStyle { get; set; }
		public Color SelectedColor { get; set; }
		public string Text { get { return CaptionResolved; } set { SharedProps.Caption = value; } }
		public void InitializeChecked(bool value) { isChecked = value; }
	}

	public class LabelTool : ToolBase
	{
		public LabelTool(string key) : base(key) { }
	}

	public class ControlContainerTool : ToolBase
	{
		public ControlContainerTool(string key) : base(key) { }
		Control control;
		public Control Control { get { return (Root as ControlContainerTool)?.Control ?? control; } set { control = value; } }
	}

	public class TextBoxTool : ToolBase
	{
		string text;
		public TextBoxTool(string key) : base(key) { }
		public string Text { get { return Root is TextBoxTool r ? r.Text : text; } set { if (Root is TextBoxTool r) r.Text = value; else { text = value; ToolbarsManager?.OnToolValueChanged(this); } } }
		public string NullText { get; set; }
	}

	public class ComboBoxTool : ToolBase
	{
		object value;
		public ComboBoxTool(string key) : base(key) { }
		ComboBoxTool RootCombo { get { return Root as ComboBoxTool; } }
		ValueList valueList = new ValueList();
		public ValueList ValueList { get { return RootCombo != null ? RootCombo.ValueList : valueList; } set { valueList = value; } }
		public object Value { get { return RootCombo != null ? RootCombo.Value : value; } set { if (RootCombo != null) { RootCombo.Value = value; return; } this.value = value; ToolbarsManager?.OnToolValueChanged(this); Changed(); } }
		public int SelectedIndex
		{
			get { ValueListItem i = ValueList.ValueListItems.ValueListItemFromDataValue(Value); return i == null ? -1 : i.Index; }
			set { Value = value >= 0 && value < ValueList.ValueListItems.Count ? ValueList.ValueListItems[value].DataValue : null; }
		}
		public ValueListItem SelectedItem { get { int i = SelectedIndex; return i < 0 ? null : ValueList.ValueListItems[i]; } set { Value = value?.DataValue; } }
		public string Text { get { object v = Value; return v == null ? "" : (ValueList.DisplayText(v) ?? v.ToString()); } set { Value = value; } }
		public DropDownStyle DropDownStyle { get; set; }
		public bool AutoComplete { get; set; }
	}

	public class FontListTool : ComboBoxTool
	{
		public FontListTool(string key) : base(key) { foreach (FontFamily f in FontFamily.Families) ValueList.ValueListItems.Add(f.Name); }
	}

	public class PopupColorPickerTool : ToolBase
	{
		public PopupColorPickerTool(string key) : base(key) { }
		public Color SelectedColor { get; set; }
		public Color Color { get { return SelectedColor; } set { SelectedColor = value; } }
	}

	public class ListToolItem : KeyedSubObjectBase
	{
		public ListToolItem(string key) { Key = key; }
		public ListToolItem(string key, string text) { Key = key; Text = text; }
		public ListToolItem(string key, string text, bool isFirstInGroup) { Key = key; Text = text; IsFirstInGroup = isFirstInGroup; }
		public string Text { get; set; }
		public bool IsFirstInGroup { get; set; }
		public bool Checked { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public object Value { get; set; }
		public int Index { get; internal set; }
	}

	public class ListToolItemsCollection : ToolbarsKeyedCollection<ListToolItem>
	{
		public ListToolItem Add(string key, string text) { ListToolItem i = new ListToolItem(key, text); Add(i); return i; }
		public ListToolItem Add(string key, string text, bool isFirstInGroup) { ListToolItem i = new ListToolItem(key, text, isFirstInGroup); Add(i); return i; }
		protected override void OnChanged() { for (int i = 0; i < Count; i++) this[i].Index = i; }
	}

	// A list of items shown in a menu; clicking an item raises ToolClick with ListToolItem set.
	public class ListTool : ToolBase
	{
		public ListTool(string key) : base(key) { }
		ListToolItemsCollection items = new ListToolItemsCollection();
		public ListToolItemsCollection ListToolItems { get { return (Root as ListTool)?.ListToolItems ?? items; } }
		public ListToolItemsCollection Items { get { return ListToolItems; } }
		public int SelectedItemIndex { get; set; } = -1;
		public ListToolItem SelectedItem { get { return SelectedItemIndex >= 0 && SelectedItemIndex < ListToolItems.Count ? ListToolItems[SelectedItemIndex] : null; } }
	}

	public class GalleryToolItem : KeyedSubObjectBase
	{
		public GalleryToolItem(string key) { Key = key; }
		public GalleryToolItem(string key, string title) { Key = key; Title = title; }
		public string Title { get; set; }
		public string Description { get; set; }
		public AppearancesHolder Settings { get; } = new AppearancesHolder();
	}

	public class GalleryToolItemEventArgs : EventArgs
	{
		public GalleryToolItemEventArgs(PopupGalleryTool tool, GalleryToolItem item) { GalleryTool = tool; Item = item; }
		public PopupGalleryTool GalleryTool { get; }
		public GalleryToolItem Item { get; }
	}

	public class GalleryToolItemCollection : ToolbarsKeyedCollection<GalleryToolItem>
	{
		public GalleryToolItem Add(string key) { GalleryToolItem i = new GalleryToolItem(key); Add(i); return i; }
		public GalleryToolItem Add(string key, string title) { GalleryToolItem i = new GalleryToolItem(key, title); Add(i); return i; }
		public void AddRange(GalleryToolItem[] items) { foreach (GalleryToolItem i in items) Add(i); }
	}

	public class GalleryToolItemGroup : KeyedSubObjectBase
	{
		public GalleryToolItemGroup(string key) { Key = key; }
		public string Text { get; set; }
		public List<string> Items { get; } = new List<string>();
	}
	public delegate void GalleryToolItemEventHandler(object sender, GalleryToolItemEventArgs e);

	public class PopupGalleryTool : PopupToolBase
	{
		public PopupGalleryTool(string key) : base(key) { }
		protected PopupGalleryTool(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		GalleryToolItemCollection items = new GalleryToolItemCollection();
		KeyedSubObjectsCollectionBase<GalleryToolItemGroup> groups = new KeyedSubObjectsCollectionBase<GalleryToolItemGroup>();
		public GalleryToolItemCollection Items { get { return (Root as PopupGalleryTool)?.Items ?? items; } }
		public KeyedSubObjectsCollectionBase<GalleryToolItemGroup> Groups { get { return (Root as PopupGalleryTool)?.Groups ?? groups; } }
		public void ResetItems() { Items.Clear(); }
		public int PreferredDropDownColumns { get; set; }
		public bool ShowPreviewInRibbon { get; set; } = true;
		public event GalleryToolItemEventHandler GalleryToolItemClick;
		internal void OnItemClick(GalleryToolItem item) { PopupGalleryTool root = (Root as PopupGalleryTool) ?? this; root.RaiseItemClick(this, item); }
		void RaiseItemClick(PopupGalleryTool tool, GalleryToolItem item) { GalleryToolItemClick?.Invoke(this, new GalleryToolItemEventArgs(tool, item)); }
	}

	public class PopupToolBase : ToolBase
	{
		public PopupToolBase(string key) : base(key) { }
		protected PopupToolBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		// Segmented: the tool's button raises ToolClick, its arrow drops the popup down.
		public DropDownArrowStyle DropDownArrowStyle { get; set; }
		internal bool Segmented { get { DropDownArrowStyle style = (Root as PopupToolBase)?.DropDownArrowStyle ?? DropDownArrowStyle; return style == DropDownArrowStyle.Segmented || style == DropDownArrowStyle.SegmentedStateButton; } }
	}

	public class PopupMenuTool : PopupToolBase
	{
		readonly ToolsCollection tools;
		public PopupMenuTool(string key) : base(key) { tools = new ToolsCollection(this); }
		public ToolsCollection Tools { get { return (Root as PopupMenuTool)?.Tools ?? tools; } }
		bool isChecked;
		public bool Checked { get { return (Root as PopupMenuTool)?.Checked ?? isChecked; } set { if (Root is PopupMenuTool r) r.Checked = value; else { isChecked = value; Changed(); } } }
		public bool IsOpen { get { return ToolbarsManager?.IsOpen(this) ?? false; } }
		public void ResetTools() { Tools.Clear(); }
		public void ShowPopup() { ToolbarsManager?.ShowPopup(Key); }
		public void ShowPopup(Point screenLocation) { ToolbarsManager?.ShowPopup(Key, screenLocation); }
		public void ShowPopup(Control owner) { ToolbarsManager?.ShowPopup(Key, owner); }
	}

	public class PopupMenu : PopupMenuTool
	{
		public PopupMenu(string key) : base(key) { }
	}

	// A collection of tools: the manager's root tools, or the tools of a toolbar, menu or ribbon group.
	public class ToolsCollection : ToolbarsKeyedCollection<ToolBase>
	{
		internal UltraToolbarsManager rootManager;
		internal ToolBase OwnerTool;
		internal UltraToolbar OwnerToolbar;
		internal RibbonGroup OwnerGroup;
		internal ToolsCollection(UltraToolbarsManager manager) { rootManager = manager; }
		internal ToolsCollection(ToolBase owner) { OwnerTool = owner; }
		internal ToolsCollection(UltraToolbar owner) { OwnerToolbar = owner; }
		internal ToolsCollection(RibbonGroup owner) { OwnerGroup = owner; }
		internal bool IsRoot { get { return rootManager != null; } }
		internal UltraToolbarsManager Manager { get { return rootManager ?? OwnerTool?.ToolbarsManager ?? OwnerToolbar?.Manager ?? OwnerGroup?.Manager; } }

		public override int Add(ToolBase tool)
		{
			tool.Parent = this;
			if (IsRoot) tool.ToolbarsManager = rootManager;
			else tool.Attach(Manager);
			int i = base.Add(tool);
			Manager?.RequestRebuild();
			return i;
		}
		public void AddRange(ToolBase[] tools) { foreach (ToolBase t in tools) Add(t); }

		// Adds an instance of the root tool with this key.
		public ToolBase AddTool(string key)
		{
			UltraToolbarsManager m = Manager;
			ToolBase root = m?.Tools.Find(key);
			if (root == null) throw new ArgumentException("No tool with key " + key);
			if (IsRoot) return root;
			ToolBase t = root.CreateInstance();
			Add(t);
			return t;
		}
		public void AddToolRange(string[] keys) { foreach (string k in keys) AddTool(k); }
		public ToolBase InsertTool(int index, string key)
		{
			ToolBase root = Manager?.Tools.Find(key);
			if (root == null) throw new ArgumentException("No tool with key " + key);
			ToolBase t = root.CreateInstance();
			t.Parent = this;
			Insert(index, t);
			Manager?.RequestRebuild();
			return t;
		}
		public override void Remove(ToolBase tool) { base.Remove(tool); Manager?.RequestRebuild(); }
		public override void Clear() { base.Clear(); Manager?.RequestRebuild(); }
		public override void RemoveAt(int index) { base.RemoveAt(index); Manager?.RequestRebuild(); }
		public new ToolBase this[string key] { get { ToolBase t = Find(key); if (t == null) throw new KeyNotFoundException(key); return t; } }
	}

	public class RootToolsCollection : ToolsCollection
	{
		internal RootToolsCollection(UltraToolbarsManager manager) : base(manager) { }
	}

	public class ToolbarSettings
	{
		public DefaultableBoolean AllowCustomize { get; set; }
		public DefaultableBoolean FillEntireRow { get; set; }
		public DefaultableBoolean ShowToolTips { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public ToolDisplayStyle ToolDisplayStyle { get; set; }
	}

	public class UltraToolbar : KeyedSubObjectBase
	{
		bool visible = true;
		public UltraToolbar(string key) { Key = key; Tools = new ToolsCollection(this); Text = key; }
		internal UltraToolbarsManager Manager;
		public UltraToolbarsManager ToolbarsManager { get { return Manager; } }
		public ToolsCollection Tools { get; }
		public ToolsCollection NonInheritedTools { get { return Tools; } }
		public string Text { get; set; }
		public int DockedColumn { get; set; }
		public int DockedRow { get; set; }
		public DockedPosition DockedPosition { get; set; }
		public Point FloatingLocation { get; set; }
		public Size FloatingSize { get; set; }
		public bool IsMainMenuBar { get; set; }
		public bool Visible { get { return visible; } set { visible = value; Manager?.RequestRebuild(); } }
		public ToolbarSettings Settings { get; } = new ToolbarSettings();
	}

	public class UltraToolbarsCollection : ToolbarsKeyedCollection<UltraToolbar>
	{
		readonly UltraToolbarsManager manager;
		internal UltraToolbarsCollection(UltraToolbarsManager manager) { this.manager = manager; }
		public override int Add(UltraToolbar t) { t.Manager = manager; int i = base.Add(t); foreach (ToolBase tool in t.Tools) tool.Attach(manager); manager.RequestRebuild(); return i; }
		public UltraToolbar AddToolbar(string key) { UltraToolbar t = new UltraToolbar(key); Add(t); return t; }
		public void AddRange(UltraToolbar[] toolbars) { foreach (UltraToolbar t in toolbars) Add(t); }
		public new UltraToolbar this[string key] { get { UltraToolbar t = Find(key); if (t == null) throw new KeyNotFoundException(key); return t; } }
	}

	public class OptionSet : KeyedSubObjectBase
	{
		public OptionSet(string key) { Key = key; }
		public OptionSet(string key, bool allowAllUp) { Key = key; AllowAllUp = allowAllUp; }
		public bool AllowAllUp { get; set; } = true;
		internal UltraToolbarsManager Manager;
		public ToolBase SelectedTool { get { return Manager?.Tools.OfType<StateButtonTool>().FirstOrDefault(t => t.OptionSetKey == Key && t.Checked); } }
	}

	public class OptionSetsCollection : ToolbarsKeyedCollection<OptionSet>
	{
		readonly UltraToolbarsManager manager;
		internal OptionSetsCollection(UltraToolbarsManager manager) { this.manager = manager; }
		public override int Add(OptionSet o) { o.Manager = manager; return base.Add(o); }
		public void AddRange(OptionSet[] sets) { foreach (OptionSet o in sets) Add(o); }
		public OptionSet Add(bool allowAllUp, string key) { OptionSet o = new OptionSet(key, allowAllUp); Add(o); return o; }
	}

	#region ribbon
	public class RibbonGroup : KeyedSubObjectBase
	{
		public RibbonGroup(string key) { Key = key; Tools = new ToolsCollection(this); Caption = key; }
		public RibbonGroup(string key, string caption) : this(key) { Caption = caption; }
		internal RibbonTab Tab;
		internal UltraToolbarsManager Manager { get { return Tab?.Manager; } }
		string caption; bool visible = true;
		public string Caption { get { return caption; } set { caption = value; Manager?.RequestRebuild(); } }
		public bool Visible { get { return visible; } set { visible = value; Manager?.RequestRebuild(); } }
		public ToolsCollection Tools { get; }
		public RibbonTab RibbonTab { get { return Tab; } }
		public AppearancesHolder Settings { get; } = new AppearancesHolder();
	}

	public class RibbonGroupCollection : ToolbarsKeyedCollection<RibbonGroup>
	{
		readonly RibbonTab tab;
		internal RibbonGroupCollection(RibbonTab tab) { this.tab = tab; }
		public override int Add(RibbonGroup g) { g.Tab = tab; int i = base.Add(g); foreach (ToolBase t in g.Tools) t.Attach(tab.Manager); tab.Manager?.RequestRebuild(); return i; }
		public RibbonGroup Add(string key) { RibbonGroup g = new RibbonGroup(key); Add(g); return g; }
		public RibbonGroup Add(string key, string caption) { RibbonGroup g = new RibbonGroup(key, caption); Add(g); return g; }
		public void AddRange(RibbonGroup[] groups) { foreach (RibbonGroup g in groups) Add(g); }
		public new RibbonGroup this[string key] { get { RibbonGroup g = Find(key); if (g == null) throw new KeyNotFoundException(key); return g; } }
		public override void Insert(int index, RibbonGroup g) { g.Tab = tab; base.Insert(index, g); foreach (ToolBase t in g.Tools) t.Attach(tab.Manager); tab.Manager?.RequestRebuild(); }
		public override void Remove(RibbonGroup g) { base.Remove(g); tab.Manager?.RequestRebuild(); }
		public override void Clear() { base.Clear(); tab.Manager?.RequestRebuild(); }
	}

	public class ContextualTabGroup : KeyedSubObjectBase
	{
		public ContextualTabGroup(string key) { Key = key; }
		public ContextualTabGroup(string key, string caption) { Key = key; Caption = caption; }
		public string Caption { get; set; }
		bool visible = true;
		public bool Visible { get { return visible; } set { visible = value; Ribbon?.Manager?.RequestRebuild(); } }
		internal Ribbon Ribbon;
		public ContextualTabs Tabs { get { ContextualTabs tabs = new ContextualTabs(); if (Ribbon != null) tabs.AddRange(Ribbon.Tabs.Where(t => t.ContextualTabGroup == this)); return tabs; } }
	}

	/// <summary>The tabs of a contextual group, also by key.</summary>
	public class ContextualTabs : List<RibbonTab>
	{
		public RibbonTab this[string key] { get { foreach (RibbonTab t in this) if (string.Equals(t.Key, key, StringComparison.OrdinalIgnoreCase)) return t; throw new KeyNotFoundException(key); } }
	}

	public class ContextualTabGroupsCollection : ToolbarsKeyedCollection<ContextualTabGroup>
	{
		readonly Ribbon ribbon;
		internal ContextualTabGroupsCollection(Ribbon ribbon) { this.ribbon = ribbon; }
		public override int Add(ContextualTabGroup g) { g.Ribbon = ribbon; return base.Add(g); }
		public ContextualTabGroup Add(string key) { ContextualTabGroup g = new ContextualTabGroup(key); Add(g); return g; }
		public ContextualTabGroup Add(string key, string caption) { ContextualTabGroup g = new ContextualTabGroup(key, caption); Add(g); return g; }
		public void AddRange(ContextualTabGroup[] groups) { foreach (ContextualTabGroup g in groups) Add(g); }
		public new ContextualTabGroup this[string key] { get { ContextualTabGroup g = Find(key); if (g == null) throw new KeyNotFoundException(key); return g; } }
	}

	public class RibbonTab : KeyedSubObjectBase
	{
		public RibbonTab(string key) { Key = key; Groups = new RibbonGroupCollection(this); Caption = key; }
		public RibbonTab(string key, string caption) : this(key) { Caption = caption; }
		internal Ribbon Ribbon;
		internal UltraToolbarsManager Manager { get { return Ribbon?.Manager; } }
		string caption; bool visible = true;
		public string Caption { get { return caption; } set { caption = value; Manager?.RequestRebuild(); } }
		public bool Visible { get { return visible; } set { visible = value; Manager?.RequestRebuild(); } }
		public RibbonGroupCollection Groups { get; }
		public ContextualTabGroup ContextualTabGroup { get; set; }
		public InstanceProps InstanceProps { get; } = new InstanceProps();
		public AppearancesHolder Settings { get; } = new AppearancesHolder();
		public int Index { get { return Ribbon == null ? -1 : Ribbon.Tabs.IndexOf(this); } }
	}

	public class RibbonTabCollection : ToolbarsKeyedCollection<RibbonTab>
	{
		readonly Ribbon ribbon;
		internal RibbonTabCollection(Ribbon ribbon) { this.ribbon = ribbon; }
		public override int Add(RibbonTab t) { t.Ribbon = ribbon; int i = base.Add(t); ribbon.Manager?.RequestRebuild(); return i; }
		public RibbonTab Add(string key) { RibbonTab t = new RibbonTab(key); Add(t); return t; }
		public RibbonTab Add(string key, string caption) { RibbonTab t = new RibbonTab(key, caption); Add(t); return t; }
		public void AddRange(RibbonTab[] tabs) { foreach (RibbonTab t in tabs) Add(t); }
		public new RibbonTab this[string key] { get { RibbonTab t = Find(key); if (t == null) throw new KeyNotFoundException(key); return t; } }
		public override void Insert(int index, RibbonTab t) { t.Ribbon = ribbon; base.Insert(index, t); ribbon.Manager?.RequestRebuild(); }
		public override void Remove(RibbonTab t) { base.Remove(t); ribbon.Manager?.RequestRebuild(); }
	}

	public class ApplicationMenuArea
	{
		internal ApplicationMenuArea(UltraToolbarsManager m, string key) { Tools = new UltraToolbar(key) { Manager = m }.Tools; }
		public ToolsCollection Tools { get; }
		public ToolsCollection NonInheritedTools { get { return Tools; } }
	}

	public class ApplicationMenu
	{
		internal ApplicationMenu(UltraToolbarsManager m) { ToolAreaLeft = new ApplicationMenuArea(m, "ToolAreaLeft"); ToolAreaRight = new ApplicationMenuArea(m, "ToolAreaRight"); FooterToolbar = new UltraToolbar("ApplicationMenuFooter") { Manager = m }; }
		public ApplicationMenuArea ToolAreaLeft { get; }
		public ApplicationMenuArea ToolAreaRight { get; }
		public bool Visible { get; set; } = true;
		public UltraToolbar FooterToolbar { get; }
	}

	public class QuickAccessToolbar
	{
		internal QuickAccessToolbar(UltraToolbarsManager m) { Toolbar = new UltraToolbar("QuickAccessToolbar") { Manager = m }; }
		internal UltraToolbar Toolbar;
		public ToolsCollection Tools { get { return Toolbar.Tools; } }
		public ToolsCollection NonInheritedTools { get { return Toolbar.Tools; } }
		public bool Visible { get; set; } = true;
	}

	public class Ribbon
	{
		internal Ribbon(UltraToolbarsManager manager)
		{
			Manager = manager; Tabs = new RibbonTabCollection(this); ContextualTabGroups = new ContextualTabGroupsCollection(this);
			ApplicationMenu = new ApplicationMenu(manager); QuickAccessToolbar = new QuickAccessToolbar(manager);
		}
		internal UltraToolbarsManager Manager;
		bool visible;
		public bool Visible { get { return visible; } set { visible = value; Manager.RequestRebuild(); } }
		public RibbonTabCollection Tabs { get; }
		public ContextualTabGroupsCollection ContextualTabGroups { get; }
		public ApplicationMenu ApplicationMenu { get; }
		public QuickAccessToolbar QuickAccessToolbar { get; }
		public string Caption { get; set; }
		public bool IsMinimized { get; set; }
		RibbonTab selectedTab;
		public RibbonTab SelectedTab
		{
			get { return selectedTab ?? Tabs.FirstOrDefault(t => t.Visible); }
			// Raises only AfterRibbonTabSelected, through OnRibbonTabSelected;
			// BeforeRibbonTabSelected is never raised in this stub, so a handler cannot cancel the
			// change as it can in Infragistics.
			set { if (selectedTab == value) return; selectedTab = value; Manager.OnRibbonTabSelected(value); }
		}
		public AppearancesHolder TabSettings { get; } = new AppearancesHolder();
	}
	#endregion

	#region event args
	public class ToolClickEventArgs : ToolEventArgs
	{
		public ToolClickEventArgs(ToolBase tool, ListToolItem listToolItem) : base(tool) { ListToolItem = listToolItem; }
		public ListToolItem ListToolItem { get; }
	}
	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

	public class ToolEventArgs : EventArgs
	{
		public ToolEventArgs(ToolBase tool) { Tool = tool; }
		public ToolBase Tool { get; }
	}
	public delegate void ToolEventHandler(object sender, ToolEventArgs e);


	public class BeforeToolDropdownEventArgs : CancelEventArgs
	{
		public BeforeToolDropdownEventArgs(ToolBase tool, Control sourceControl) { Tool = tool; SourceControl = sourceControl; }
		public ToolBase Tool { get; }
		public Control SourceControl { get; }
	}
	public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);

	public class ToolDropdownEventArgs : EventArgs
	{
		public ToolDropdownEventArgs(ToolBase tool) { Tool = tool; }
		public ToolBase Tool { get; }
	}
	public delegate void ToolDropdownEventHandler(object sender, ToolDropdownEventArgs e);

	public class ToolKeyPressEventArgs : KeyPressEventArgs
	{
		public ToolKeyPressEventArgs(ToolBase tool, char keyChar) : base(keyChar) { Tool = tool; }
		public ToolBase Tool { get; }
	}
	public delegate void ToolKeyPressEventHandler(object sender, ToolKeyPressEventArgs e);

	public class ToolKeyEventArgs : KeyEventArgs
	{
		public ToolKeyEventArgs(ToolBase tool, Keys keyData) : base(keyData) { Tool = tool; }
		public ToolBase Tool { get; }
	}
	public delegate void ToolKeyEventHandler(object sender, ToolKeyEventArgs e);

	public class RibbonTabEventArgs : EventArgs
	{
		public RibbonTabEventArgs(RibbonTab tab) { Tab = tab; }
		public RibbonTab Tab { get; }
	}
	public delegate void RibbonTabEventHandler(object sender, RibbonTabEventArgs e);

	public class BeforeRibbonTabSelectedEventArgs : CancelEventArgs
	{
		public BeforeRibbonTabSelectedEventArgs(RibbonTab tab) { Tab = tab; }
		public RibbonTab Tab { get; }
	}
	public delegate void BeforeRibbonTabSelectedEventHandler(object sender, BeforeRibbonTabSelectedEventArgs e);
	#endregion

	// The area of a form a toolbar docks into; the manager puts its tool strips here.
	public class UltraToolbarsDockArea : Panel
	{
		DockedPosition position;
		public UltraToolbarsDockArea() { AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink; }
		public DockedPosition DockedPosition
		{
			get { return position; }
			set
			{
				position = value;
				Dock = value == DockedPosition.Top ? DockStyle.Top : value == DockedPosition.Bottom ? DockStyle.Bottom : value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right : DockStyle.None;
			}
		}
		UltraToolbarsManager manager;
		public UltraToolbarsManager ToolbarsManager { get { return manager; } set { manager = value; value?.AddDockArea(this); } }
	}

	// Keeps tools, toolbars and the ribbon; builds Windows Forms strips from them in its container.
	public class UltraToolbarsManager : Component, ISupportInitialize, Infragistics.Win.Misc.IPopupItemProvider
	{
		readonly List<UltraToolbarsDockArea> dockAreas = new List<UltraToolbarsDockArea>();
		readonly List<Control> built = new List<Control>();
		readonly Dictionary<Control, string> contextMenus = new Dictionary<Control, string>();
		readonly HashSet<PopupMenuTool> openMenus = new HashSet<PopupMenuTool>();
		ContainerControl container;
		Control dockWithin;
		bool dirty, idleHooked, initializing;
		TabControl ribbonTabs;
		readonly List<ToolStripDropDown> shownMenus = new List<ToolStripDropDown>();
		readonly Dictionary<ToolBase, List<ToolStripItem>> shownItems = new Dictionary<ToolBase, List<ToolStripItem>>();

		public UltraToolbarsManager() { Tools = new RootToolsCollection(this); Toolbars = new UltraToolbarsCollection(this); OptionSets = new OptionSetsCollection(this); Ribbon = new Ribbon(this); }
		public UltraToolbarsManager(IContainer container) : this() { container?.Add(this); }

		public RootToolsCollection Tools { get; }
		public UltraToolbarsCollection Toolbars { get; }
		public OptionSetsCollection OptionSets { get; }
		public Ribbon Ribbon { get; }
		public int DesignerFlags { get; set; }
		public int ShowFullMenusDelay { get; set; }
		/// <summary>
		/// Style is only stored: every strip keeps the default Windows Forms look instead of the
		/// Office or Visual Studio look Infragistics draws for the chosen style.
		/// </summary>
		public ToolbarStyle Style { get; set; }
		public bool Office2007UICompatibility { get; set; } = true;
		public DefaultableBoolean AlwaysShowMenusExpanded { get; set; }
		/// <summary>
		/// ImageTransparentColor is not applied to any image here, while Infragistics draws pixels
		/// of that color as transparent.
		/// </summary>
		public Color ImageTransparentColor { get; set; }
		/// <summary>
		/// Toolbars built here have hidden grips and cannot be moved or customized at all, so
		/// LockToolbars, RuntimeCustomizationOptions and ShowQuickCustomizeButton have no effect,
		/// unlike in Infragistics.
		/// </summary>
		public bool LockToolbars { get; set; }
		public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }
		public bool ShowQuickCustomizeButton { get; set; }
		public ImageList ImageListSmall { get; set; }
		public ImageList ImageListLarge { get; set; }
		public Size ImageSizeSmall { get; set; } = new Size(16, 16);
		public Size ImageSizeLarge { get; set; } = new Size(32, 32);
		public Appearance Appearance { get; set; } = new Appearance();
		public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public Type DockWithinContainerBaseType { get; set; }
		public bool ShowToolTips { get; set; } = true;
		public Form MdiParent { get; set; }

		public ContainerControl DockWithinContainer
		{
			get { return container; }
			set
			{
				if (dockWithin != null) dockWithin.HandleCreated -= OnContainerHandleCreated;
				container = value; dockWithin = value;
				if (value != null) { value.HandleCreated += OnContainerHandleCreated; RequestRebuild(); }
			}
		}

		public event ToolClickEventHandler ToolClick;
		public event GalleryToolItemEventHandler GalleryToolItemClick;
		public event BeforeToolDropdownEventHandler BeforeToolDropdown;
		public event ToolDropdownEventHandler AfterToolCloseup;
		public event ToolDropdownEventHandler ToolDropdown;
		public event ToolEventHandler ToolValueChanged;
		public event ToolKeyPressEventHandler ToolKeyPress;
		public event ToolKeyEventHandler ToolKeyDown;
		public event ToolKeyEventHandler ToolKeyUp;
		public event RibbonTabEventHandler AfterRibbonTabSelected;
		public event BeforeRibbonTabSelectedEventHandler BeforeRibbonTabSelected;
		/// <summary>
		/// ToolEnter, ToolLeave and AfterApplicationMenuDropDown are declared but never raised in
		/// this stub; Infragistics raises all three.
		/// </summary>
		public event ToolEventHandler ToolEnter;
		public event ToolEventHandler ToolLeave;
		public event EventHandler AfterApplicationMenuDropDown;

		public void BeginInit() { initializing = true; }
		public void EndInit() { initializing = false; RequestRebuild(); }
		public void BeginUpdate() { initializing = true; }
		public void EndUpdate() { initializing = false; RequestRebuild(); }

		internal void AddDockArea(UltraToolbarsDockArea area) { if (!dockAreas.Contains(area)) dockAreas.Add(area); RequestRebuild(); }

		void OnContainerHandleCreated(object sender, EventArgs e) { dirty = true; Rebuild(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (Control c in built) ReleaseItems(c);
				built.Clear();
			}
			base.Dispose(disposing);
		}

		internal void RequestRebuild()
		{
			dirty = true;
			if (initializing || idleHooked || dockWithin == null) return;
			idleHooked = true;
			Application.Idle += OnIdle;
		}

		void OnIdle(object sender, EventArgs e)
		{
			Application.Idle -= OnIdle;
			idleHooked = false;
			if (dirty) Rebuild();
		}

		// Puts the toolbars, the ribbon and the context menus into the container.
		public void Rebuild()
		{
			if (dockWithin == null || dockWithin.IsDisposed || !dockWithin.IsHandleCreated) return;
			dirty = false;
			dockWithin.SuspendLayout();
			try
			{
				int selectedRibbon = ribbonTabs != null ? ribbonTabs.SelectedIndex : -1;
				foreach (Control c in built) { ReleaseItems(c); c.Parent?.Controls.Remove(c); c.Dispose(); }
				built.Clear();
				shownItems.Clear();
				ribbonTabs = null;
				if (!Visible) return;
				foreach (UltraToolbar tb in Toolbars.Reverse())
				{
					if (!tb.Visible) continue;
					ToolStrip strip = tb.IsMainMenuBar ? new MenuStrip() : new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
					strip.Text = tb.Text;
					strip.ImageScalingSize = ImageSizeSmall;
					FillStrip(strip.Items, tb.Tools, !tb.IsMainMenuBar);
					Place(strip, tb.DockedPosition);
				}
				if (Ribbon.Visible && Ribbon.Tabs.Count > 0)
				{
					// The ribbon is a TabControl holding one plain tool strip per tab, with
					// separators between groups; group captions, contextual tab group headers and
					// the ribbon caption are not drawn, unlike the ribbon Infragistics paints.
					ribbonTabs = new TabControl { Dock = DockStyle.Top, Height = 110 };
					foreach (RibbonTab tab in Ribbon.Tabs)
					{
						if (!tab.Visible || (tab.ContextualTabGroup != null && !tab.ContextualTabGroup.Visible)) continue;
						TabPage page = new TabPage(tab.Caption) { Tag = tab };
						ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = ImageSizeLarge, AutoSize = false };
						foreach (RibbonGroup g in tab.Groups)
						{
							if (!g.Visible) continue;
							if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
							FillStrip(strip.Items, g.Tools, true, true);
						}
						page.Controls.Add(strip);
						ribbonTabs.TabPages.Add(page);
					}
					RibbonTab sel = Ribbon.SelectedTab;
					for (int i = 0; i < ribbonTabs.TabPages.Count; i++) if (ribbonTabs.TabPages[i].Tag == sel) ribbonTabs.SelectedIndex = i;
					ribbonTabs.Selected += (s, e) => { RibbonTab t = e.TabPage?.Tag as RibbonTab; if (t != null) Ribbon.SelectedTab = t; };
					if (Ribbon.IsMinimized) ribbonTabs.Height = 24;
					Place(ribbonTabs, DockedPosition.Top);
					if (Ribbon.QuickAccessToolbar.Visible && Ribbon.QuickAccessToolbar.Tools.Count > 0)
					{
						ToolStrip qat = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
						FillStrip(qat.Items, Ribbon.QuickAccessToolbar.Tools, true);
						Place(qat, DockedPosition.Top);
					}
					if (Ribbon.ApplicationMenu.Visible && Ribbon.ApplicationMenu.ToolAreaLeft.Tools.Count > 0)
					{
						// The application menu: a File menu above the tabs.
						ToolStripMenuItem file = new ToolStripMenuItem("File");
						// Only ToolAreaLeft is shown in this File menu; ToolAreaRight and
						// FooterToolbar are never built here, whereas Infragistics shows both in
						// its application menu.
						FillStrip(file.DropDownItems, Ribbon.ApplicationMenu.ToolAreaLeft.Tools, false);
						MenuStrip app = new MenuStrip();
						app.Items.Add(file);
						Place(app, DockedPosition.Top);
					}
				}
				foreach (KeyValuePair<Control, string> kv in contextMenus.ToList()) AssignContextMenu(kv.Key, kv.Value);
			}
			finally { dockWithin.ResumeLayout(true); }
		}

		// Mono's tool strips do not dispose their items, and an item left to the finalizer disposes the control it
		// hosts there (off the UI thread): the items of the built strips are disposed here, except that the
		// control of a control container tool is taken out, as it outlives the strips that show it.
		static void ReleaseItems(Control c)
		{
			ToolStrip strip = c as ToolStrip;
			if (strip != null)
			{
				foreach (ToolStripItem item in strip.Items.Cast<ToolStripItem>().ToList())
				{
					ToolStripControlHost host = item as ToolStripControlHost;
					if (host != null && host.Tag is ControlContainerTool)
					{
						strip.Items.Remove(host);
						host.Control.Parent?.Controls.Remove(host.Control);
						GC.SuppressFinalize(host);
					}
					else DisposeItem(item);
				}
			}
			foreach (Control child in c.Controls.Cast<Control>().ToList()) ReleaseItems(child);
		}

		static void DisposeItem(ToolStripItem item)
		{
			ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
			if (dropDown != null && dropDown.HasDropDownItems)
				foreach (ToolStripItem sub in dropDown.DropDownItems.Cast<ToolStripItem>().ToList()) DisposeItem(sub);
			item.Dispose();
		}

		void Place(Control c, DockedPosition pos)
		{
			UltraToolbarsDockArea area = dockAreas.FirstOrDefault(a => a.DockedPosition == pos && !a.IsDisposed && a.Parent != null);
			if (c is ToolStrip ts && (pos == DockedPosition.Left || pos == DockedPosition.Right)) ts.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
			// A floating toolbar is docked at the top here, and FloatingLocation, FloatingSize,
			// DockedRow and DockedColumn are not used; Infragistics shows a floating toolbar in
			// its own small window and orders docked toolbars by row and column.
			c.Dock = pos == DockedPosition.Bottom ? DockStyle.Bottom : pos == DockedPosition.Left ? DockStyle.Left : pos == DockedPosition.Right ? DockStyle.Right : DockStyle.Top;
			if (area != null) area.Controls.Add(c);
			else { dockWithin.Controls.Add(c); c.SendToBack(); }
			built.Add(c);
		}

		void FillStrip(ToolStripItemCollection items, ToolsCollection tools, bool onToolbar, bool large = false)
		{
			foreach (ToolBase tool in tools)
			{
				if (!tool.VisibleResolved) continue;
				if (tool.InstanceProps.IsFirstInGroup && items.Count > 0) items.Add(new ToolStripSeparator());
				ToolStripItem item = CreateItem(tool, onToolbar, large);
				if (item != null) items.Add(item);
			}
		}

		ToolStripItem CreateItem(ToolBase tool, bool onToolbar, bool large)
		{
			string caption = tool.CaptionResolved;
			Image img = large && tool.InstanceProps.PreferredSizeOnRibbon == RibbonToolSize.Large ? tool.LargeImage(ImageListLarge ?? ImageListSmall) : tool.SmallImage(ImageListSmall);
			ToolStripItem item;
			if (tool is PopupToolBase popupBase)
			{
				// A segmented popup or gallery is a split button: its button part raises ToolClick.
				ToolStripDropDownItem dd = !onToolbar ? new ToolStripMenuItem(caption, img)
					: popupBase.Segmented ? new ToolStripSplitButton(caption, img) : (ToolStripDropDownItem)new ToolStripDropDownButton(caption, img);
				if (dd is ToolStripSplitButton split) split.ButtonClick += (s, e) => PerformToolClick(tool);
				else if (popupBase.Segmented) dd.Click += (s, e) => PerformToolClick(tool);
				dd.DropDownItems.Add(new ToolStripMenuItem("")); // filled when opening
				if (tool is PopupGalleryTool gallery)
				{
					dd.DropDownOpening += (s, e) => FillGallery(gallery, dd.DropDownItems, dd.Owner);
					dd.DropDownClosed += (s, e) => AfterToolCloseup?.Invoke(this, new ToolDropdownEventArgs(gallery));
				}
				else if (tool is PopupMenuTool popup)
				{
					dd.DropDownOpening += (s, e) => FillPopup(popup, dd.DropDownItems, dd.Owner);
					dd.DropDownClosed += (s, e) => { openMenus.Remove(popup); AfterToolCloseup?.Invoke(this, new ToolDropdownEventArgs(popup)); };
				}
				item = dd;
			}
			else if (tool is ComboBoxTool combo)
			{
				ToolStripComboBox cb = new ToolStripComboBox(tool.Key) { DropDownStyle = combo.DropDownStyle == Infragistics.Win.DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown };
				if (tool.InstanceProps.Width > 0 || tool.SharedProps.Width > 0) cb.Width = tool.InstanceProps.Width > 0 ? tool.InstanceProps.Width : tool.SharedProps.Width;
				foreach (ValueListItem v in combo.ValueList.ValueListItems) cb.Items.Add(v);
				int sel = combo.SelectedIndex;
				if (sel >= 0) cb.SelectedIndex = sel; else cb.Text = combo.Text;
				cb.SelectedIndexChanged += (s, e) => { if (cb.SelectedItem is ValueListItem v) { combo.Value = v.DataValue; } };
				item = cb;
			}
			else if (tool is TextBoxTool text)
			{
				ToolStripTextBox tb = new ToolStripTextBox(tool.Key) { Text = text.Text };
				tb.TextChanged += (s, e) => text.Text = tb.Text;
				tb.KeyPress += (s, e) => ToolKeyPress?.Invoke(this, new ToolKeyPressEventArgs(tool, e.KeyChar));
				tb.KeyDown += (s, e) => ToolKeyDown?.Invoke(this, new ToolKeyEventArgs(tool, e.KeyData));
				tb.KeyUp += (s, e) => ToolKeyUp?.Invoke(this, new ToolKeyEventArgs(tool, e.KeyData));
				item = tb;
			}
			else if (tool is LabelTool) item = new ToolStripLabel(caption, img);
			else if (tool is ControlContainerTool cct && cct.Control != null) item = new ToolStripControlHost(cct.Control);
			else if (tool is ListTool list)
			{
				ToolStripMenuItem mi = new ToolStripMenuItem(caption, img);
				foreach (ListToolItem li in list.ListToolItems)
				{
					ListToolItem cur = li;
					ToolStripMenuItem sub = new ToolStripMenuItem(li.Text) { Checked = li.Checked };
					sub.Click += (s, e) => { list.SelectedItemIndex = cur.Index; ToolClick?.Invoke(this, new ToolClickEventArgs(tool, cur)); };
					mi.DropDownItems.Add(sub);
				}
				item = mi;
			}
			else
			{
				if (onToolbar)
				{
					ToolStripButton b = new ToolStripButton(caption, img);
					b.DisplayStyle = img == null ? ToolStripItemDisplayStyle.Text : (large || tool.SharedProps.DisplayStyle == ToolDisplayStyle.ImageAndText || tool.InstanceProps.DisplayStyle == ToolDisplayStyle.ImageAndText ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image);
					if (large) b.TextImageRelation = TextImageRelation.ImageAboveText;
					if (tool is StateButtonTool sb) b.Checked = sb.Checked;
					item = b;
				}
				else
				{
					ToolStripMenuItem mi = new ToolStripMenuItem(caption, img);
					if (tool is StateButtonTool sb) mi.Checked = sb.Checked;
					if (tool.SharedProps.Shortcut != Shortcut.None) mi.ShortcutKeys = (Keys)tool.SharedProps.Shortcut;
					item = mi;
				}
				item.Click += (s, e) => PerformToolClick(tool);
			}
			item.Name = tool.Key;
			List<ToolStripItem> shown;
			ToolBase key = tool.Root ?? tool;
			if (!shownItems.TryGetValue(key, out shown)) shownItems[key] = shown = new List<ToolStripItem>();
			shown.Add(item);
			item.Tag = tool;
			item.Enabled = tool.EnabledResolved && Enabled;
			// Tool tips are set whatever ShowToolTips says, and ToolTipTitle is never shown;
			// Infragistics shows no tool tips when ShowToolTips is false.
			item.ToolTipText = tool.SharedProps.ToolTipText;
			return item;
		}

		void FillPopup(PopupMenuTool popup, ToolStripItemCollection items, Control source)
		{
			BeforeToolDropdownEventArgs e = new BeforeToolDropdownEventArgs(popup, source);
			BeforeToolDropdown?.Invoke(this, e);
			items.Clear();
			if (e.Cancel) return;
			FillStrip(items, popup.Tools, false);
			openMenus.Add(popup);
			ToolDropdown?.Invoke(this, new ToolDropdownEventArgs(popup));
		}

		// A gallery drops down its items, after BeforeToolDropdown (which may fill them or cancel).
		void FillGallery(PopupGalleryTool gallery, ToolStripItemCollection items, Control source)
		{
			BeforeToolDropdownEventArgs e = new BeforeToolDropdownEventArgs(gallery, source);
			BeforeToolDropdown?.Invoke(this, e);
			items.Clear();
			if (e.Cancel) return;
			// Gallery items drop down as a plain menu list; Groups and PreferredDropDownColumns
			// are not used, whereas Infragistics lays gallery items out in a grid under their
			// group headings.
			foreach (GalleryToolItem galleryItem in gallery.Items.ToList())
			{
				GalleryToolItem clicked = galleryItem;
				ToolStripMenuItem mi = new ToolStripMenuItem(galleryItem.Title ?? galleryItem.Key, galleryItem.Settings.Appearance.GetImage(ImageListSmall)) { Name = galleryItem.Key };
				mi.Click += (s, a) => PerformGalleryItemClick(gallery, clicked);
				items.Add(mi);
			}
			ToolDropdown?.Invoke(this, new ToolDropdownEventArgs(gallery));
		}

		// Clicking a gallery item: the gallery's own GalleryToolItemClick, then the manager's.
		void PerformGalleryItemClick(PopupGalleryTool gallery, GalleryToolItem item)
		{
			gallery.OnItemClick(item);
			GalleryToolItemClick?.Invoke(this, new GalleryToolItemEventArgs(gallery, item));
		}

		// Clicking a tool: state buttons toggle first, then ToolClick is raised with the tool.
		void PerformToolClick(ToolBase tool)
		{
			if (tool is StateButtonTool sb)
			{
				OptionSet set = string.IsNullOrEmpty(sb.OptionSetKey) ? null : OptionSets.FirstOrDefault(o => o.Key == sb.OptionSetKey);
				if (!sb.Checked || set == null || set.AllowAllUp) sb.Checked = !sb.Checked;
			}
			ToolClick?.Invoke(this, new ToolClickEventArgs(tool, null));
		}

		// A changed caption, enabled or checked state is put on the items that show the tool; a changed
		// visibility (or a tool not shown yet) rebuilds the strips.
		internal void OnToolChanged(ToolBase tool)
		{
			List<ToolStripItem> items;
			if (!shownItems.TryGetValue(tool.Root ?? tool, out items)) { RequestRebuild(); return; }
			items.RemoveAll(i => i.IsDisposed || i.Owner == null);
			if (items.Count == 0) { RequestRebuild(); return; }
			foreach (ToolStripItem item in items)
			{
				ToolBase t = (ToolBase)item.Tag;
				if (!t.VisibleResolved) { RequestRebuild(); return; }
				item.Enabled = t.EnabledResolved && Enabled;
				if (item is ToolStripButton || item is ToolStripMenuItem || item is ToolStripLabel || item is ToolStripDropDownButton) item.Text = t.CaptionResolved;
				if (t is StateButtonTool sb) { if (item is ToolStripButton b) b.Checked = sb.Checked; else if (item is ToolStripMenuItem mi) mi.Checked = sb.Checked; }
			}
		}

		internal void OnToolValueChanged(ToolBase tool) { ToolValueChanged?.Invoke(this, new ToolEventArgs(tool)); }
		internal bool IsOpen(PopupMenuTool popup) { return openMenus.Contains(popup) || openMenus.Contains(popup.Root as PopupMenuTool); }
		internal void OnRibbonTabSelected(RibbonTab tab)
		{
			if (ribbonTabs != null) for (int i = 0; i < ribbonTabs.TabPages.Count; i++) if (ribbonTabs.TabPages[i].Tag == tab && ribbonTabs.SelectedIndex != i) ribbonTabs.SelectedIndex = i;
			AfterRibbonTabSelected?.Invoke(this, new RibbonTabEventArgs(tab));
		}

		ContextMenuStrip BuildContextMenu(PopupMenuTool popup, Control source)
		{
			ContextMenuStrip menu = new ContextMenuStrip { ImageScalingSize = ImageSizeSmall };
			menu.Items.Add(new ToolStripMenuItem(""));
			menu.Opening += (s, e) =>
			{
				FillPopup(popup, menu.Items, menu.SourceControl ?? source);
				if (menu.Items.Count == 0) e.Cancel = true;
			};
			menu.Opened += (s, e) => shownMenus.Add(menu);
			menu.Closed += (s, e) => { shownMenus.Remove(menu); openMenus.Remove(popup); AfterToolCloseup?.Invoke(this, new ToolDropdownEventArgs(popup)); };
			return menu;
		}

		void AssignContextMenu(Control control, string key)
		{
			PopupMenuTool popup = key == null ? null : Tools.Find(key) as PopupMenuTool;
			control.ContextMenuStrip = popup == null ? null : BuildContextMenu(popup, control);
		}

		public void SetContextMenuUltra(Control control, string popupMenuKey)
		{
			if (control == null) return;
			if (string.IsNullOrEmpty(popupMenuKey)) contextMenus.Remove(control); else contextMenus[control] = popupMenuKey;
			AssignContextMenu(control, popupMenuKey);
		}

		public void ShowPopup(string popupMenuKey) { ShowPopup(popupMenuKey, Cursor.Position); }
		public void ShowPopup(string popupMenuKey, Control owner) { ShowPopup(popupMenuKey, Cursor.Position, owner); }
		public void ShowPopup(string popupMenuKey, Point screenLocation) { ShowPopup(popupMenuKey, screenLocation, dockWithin); }
		void ShowPopup(string popupMenuKey, Point screenLocation, Control owner)
		{
			PopupMenuTool popup = Tools.Find(popupMenuKey) as PopupMenuTool;
			if (popup == null) return;
			BuildContextMenu(popup, owner).Show(screenLocation);
		}
		void Infragistics.Win.Misc.IPopupItemProvider.ShowPopupItem(string key, Control owner, Point screenLocation) { ShowPopup(key, screenLocation, owner); }
		public void CloseMenus() { foreach (ToolStripDropDown d in shownMenus.ToList()) d.Close(); shownMenus.Clear(); openMenus.Clear(); }
	}
}
