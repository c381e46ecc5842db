// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinTabs, UltraWinTabControl,
// UltraWinTabbedMdi): a tab control that paints its tab headers and shows the selected page, and a manager
// that shows the MDI children of a form as tabs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabs
{
	public enum TabOrientation { Default, TopLeft, TopRight, BottomLeft, BottomRight, LeftTop, LeftBottom, RightTop, RightBottom }
	public enum ScrollArrowStyle { Default, Standard, VisualStudio, WindowsXP, TrueMultiStep }
	public enum TabLayoutStyle { SingleRowAutoSize, SingleRowCompressed, SingleRowFixed, SingleRowSizeToFit, MultiRowAutoSize, MultiRowFixed, MultiRowSizeToFit }

	public class TabPageAreaUIElement : UIElement
	{
		public TabPageAreaUIElement(UIElement parent, System.Drawing.Rectangle rect) : base(parent, null, parent?.Control, rect) { }
	}

	public enum TabCloseButtonVisibility { Default, Never, Always, WhenSelected, WhenSelectedOrHotTracked }
}

namespace Infragistics.Win.UltraWinTabControl
{
	public enum ViewStyle { Default, Standard, Office2003, Office2007, VisualStudio2005, VisualStudio2008, Office2010 }
	public enum UltraTabControlStyle { Default, Flat, PropertyPage, PropertyPageFlat, StateButtons, Wizard, Excel, VisualStudio, NotePage, NotePageFlat, Office2007Ribbon }

	public class UltraTabPageControl : Panel
	{
		public UltraTab Tab { get; internal set; }
		public Control TabControl { get { return Parent; } }
	}

	public class UltraTabSharedControlsPage : UltraTabPageControl { }

	public class UltraTab : KeyedSubObjectBase
	{
		public UltraTab() { }
		public UltraTab(string key, string text) { Key = key; Text = text; }
		internal UltraTabControlBase owner;
		string text; bool visible = true; bool enabled = true;
		public string Text { get { return text; } set { text = value; owner?.Invalidate(); } }
		public bool Visible { get { return visible; } set { visible = value; owner?.OnTabVisibleChanged(this); } }
		public bool Enabled { get { return enabled; } set { enabled = value; owner?.Invalidate(); } }
		UltraTabPageControl page;
		public UltraTabPageControl TabPage { get { return page; } set { page = value; if (value != null) value.Tab = this; } }
		public UltraTabControlBase TabControl { get { return owner; } }
		public int Index { get { return owner == null ? -1 : owner.Tabs.IndexOf(this); } }
		public int VisibleIndex { get { return owner == null ? -1 : owner.Tabs.Where(t => t.Visible).ToList().IndexOf(this); } }
		public bool Selected { get { return owner != null && owner.SelectedTab == this; } set { if (value && owner != null) owner.SelectedTab = this; } }
		public bool Active { get { return Selected; } }
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance ActiveAppearance { get; set; } = new Appearance();
		public Appearance SelectedAppearance { get; set; } = new Appearance();
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
		public Appearance ClientAreaAppearance { get; set; } = new Appearance();
		public int FixedWidth { get; set; }
		public string ToolTipText { get; set; }
	}

	public class UltraTabsCollection : KeyedSubObjectsCollectionBase<UltraTab>
	{
		readonly UltraTabControlBase owner;
		internal UltraTabsCollection(UltraTabControlBase owner) { this.owner = owner; }
		public UltraTab Add() { return Add(null, null); }
		public UltraTab Add(string key) { return Add(key, key); }
		public UltraTab Add(string key, string text)
		{
			UltraTab t = new UltraTab(key, text);
			if (t.TabPage == null) { t.TabPage = new UltraTabPageControl(); owner.Controls.Add(t.TabPage); }
			Add(t);
			return t;
		}
		public override int Add(UltraTab t) { t.owner = owner; int i = base.Add(t); owner.OnTabsChanged(); return i; }
		public override void Insert(int index, UltraTab t) { t.owner = owner; base.Insert(index, t); owner.OnTabsChanged(); }
		public UltraTab Insert(int index, string key, string text) { UltraTab t = new UltraTab(key, text) { TabPage = new UltraTabPageControl() }; owner.Controls.Add(t.TabPage); Insert(index, t); return t; }
		public void AddRange(UltraTab[] tabs) { foreach (UltraTab t in tabs) Add(t); }
		public override void Remove(UltraTab t) { base.Remove(t); if (t.TabPage != null) owner.Controls.Remove(t.TabPage); t.owner = null; owner.OnTabsChanged(); }
		public override void RemoveAt(int index) { Remove(this[index]); }
		public override void Clear() { foreach (UltraTab t in this.ToList()) Remove(t); }
		public int VisibleTabsCount { get { return this.Count(t => t.Visible); } }
		public new TabEnumerator GetEnumerator() { return new TabEnumerator(this.ToList()); }

		public class TabEnumerator : IEnumerator<UltraTab>
		{
			readonly List<UltraTab> tabs; int i = -1;
			internal TabEnumerator(List<UltraTab> tabs) { this.tabs = tabs; }
			public UltraTab Current { get { return tabs[i]; } }
			object System.Collections.IEnumerator.Current { get { return Current; } }
			public bool MoveNext() { return ++i < tabs.Count; }
			public void Reset() { i = -1; }
			public void Dispose() { }
		}
		public new UltraTab this[string key] { get { foreach (UltraTab t in this) if (t.Key == key) return t; throw new KeyNotFoundException(key); } }
	}

	public class SelectedTabChangedEventArgs : EventArgs
	{
		public SelectedTabChangedEventArgs(UltraTab previous, UltraTab tab) { PreviousSelectedTab = previous; Tab = tab; }
		public UltraTab PreviousSelectedTab { get; }
		public UltraTab Tab { get; }
	}
	public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

	public class SelectedTabChangingEventArgs : CancelEventArgs
	{
		public SelectedTabChangingEventArgs(UltraTab tab) { Tab = tab; }
		public UltraTab Tab { get; }
	}
	public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);

	public class TabMovedEventArgs : EventArgs
	{
		public TabMovedEventArgs(UltraTab tab) { Tab = tab; }
		public UltraTab Tab { get; }
	}
	public delegate void TabMovedEventHandler(object sender, TabMovedEventArgs e);

	public class TabEventArgs : EventArgs
	{
		public TabEventArgs(UltraTab tab) { Tab = tab; }
		public UltraTab Tab { get; }
	}
	public delegate void TabEventHandler(object sender, TabEventArgs e);

	// Paints a row of tab headers above its display area and shows the selected tab's page there.
	public class UltraTabControlBase : Control, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		const int HeaderHeight = 24;
		UltraTab selected;
		int updateLevel;

		public UltraTabControlBase()
		{
			Tabs = new UltraTabsCollection(this);
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}

		public UltraTabsCollection Tabs { get; }
		public UltraTabSharedControlsPage SharedControlsPage { get; set; }
		public int MinTabWidth { get; set; }
		public Infragistics.Win.UltraWinTabs.TabLayoutStyle TabLayoutStyle { get; set; }
		public Infragistics.Win.UltraWinTabs.TabOrientation TabOrientation { get; set; }
		public Infragistics.Win.UltraWinTabs.ScrollArrowStyle ScrollArrowStyle { get; set; }
		UltraTabControlStyle style;
		public UltraTabControlStyle Style { get { return style; } set { style = value; PerformLayout(); Invalidate(); } }
		public ViewStyle ViewStyle { get; set; }
		public UIElementButtonStyle TabButtonStyle { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public Appearance ActiveTabAppearance { get; set; } = new Appearance();
		public Appearance SelectedTabAppearance { get; set; } = new Appearance();
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
		public Appearance ClientAreaAppearance { get; set; } = new Appearance();
		public Appearance TabHeaderAreaAppearance { get; set; } = new Appearance();
		public ImageList ImageList { get; set; }
		/// <summary>
		/// AllowTabMoving is only stored: no header can be dragged here and TabMoved is never
		/// raised, while Infragistics lets the user drag tabs to new positions when it is set.
		/// </summary>
		public bool AllowTabMoving { get; set; }
		public int TabsPerRow { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		public DefaultableBoolean UseHotTracking { get; set; }
		/// <summary>
		/// DrawFilter is stored but OnPaint never calls it, unlike Infragistics, which passes the
		/// drawing of its elements to the filter.
		/// </summary>
		public IUIElementDrawFilter DrawFilter { get; set; }
		/// <summary>
		/// Setting FirstDisplayedTab does nothing in this stub; in Infragistics it scrolls the tab
		/// row so that the given tab is shown first.
		/// </summary>
		public UltraTab FirstDisplayedTab { get { return Tabs.FirstOrDefault(t => t.Visible); } set { } }
		public UltraTab ActiveTab { get { return selected; } set { SelectedTab = value; } }
		public List<UltraTab> VisibleTabs { get { return Tabs.Where(t => t.Visible).ToList(); } }
		public UIElement UIElement { get { return new UIElement(null, this, this, ClientRectangle); } }
		bool ShowHeaders { get { return style != UltraTabControlStyle.Wizard; } }

		public event SelectedTabChangedEventHandler SelectedTabChanged;
		public event SelectedTabChangingEventHandler SelectedTabChanging;
		public event TabMovedEventHandler TabMoved;
		/// <summary>
		/// TabClosed is never raised, as this stub draws no close buttons on its tabs.
		/// </summary>
		public event TabEventHandler TabClosed;

		public UltraTab SelectedTab
		{
			get { return selected; }
			set
			{
				if (value == selected) return;
				if (value != null && SelectedTabChanging != null)
				{
					SelectedTabChangingEventArgs c = new SelectedTabChangingEventArgs(value);
					SelectedTabChanging(this, c);
					if (c.Cancel) return;
				}
				UltraTab prev = selected;
				selected = value;
				ShowSelectedPage();
				Invalidate();
				SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(prev, value));
			}
		}

		public void BeginUpdate() { updateLevel++; }
		public void EndUpdate() { if (updateLevel > 0) updateLevel--; if (updateLevel == 0) { ShowSelectedPage(); Invalidate(); } }
		public void PerformAction(UltraTabControlAction action)
		{
			List<UltraTab> v = VisibleTabs;
			int i = v.IndexOf(selected);
			if (action == UltraTabControlAction.SelectNextTab && i + 1 < v.Count) SelectedTab = v[i + 1];
			else if (action == UltraTabControlAction.SelectPreviousTab && i > 0) SelectedTab = v[i - 1];
			else if (action == UltraTabControlAction.SelectFirstTab && v.Count > 0) SelectedTab = v[0];
			else if (action == UltraTabControlAction.SelectLastTab && v.Count > 0) SelectedTab = v[v.Count - 1];
		}

		internal void OnTabsChanged()
		{
			if (selected != null && selected.owner != this) selected = null;
			if (selected == null || !selected.Visible) { UltraTab first = Tabs.FirstOrDefault(t => t.Visible); if (first != null) SelectedTab = first; }
			ShowSelectedPage();
			Invalidate();
		}

		internal void OnTabVisibleChanged(UltraTab tab)
		{
			if (tab == selected && !tab.Visible) SelectedTab = Tabs.FirstOrDefault(t => t.Visible);
			else if (selected == null && tab.Visible) SelectedTab = tab;
			ShowSelectedPage();
			Invalidate();
		}

		void ShowSelectedPage()
		{
			if (updateLevel > 0) return;
			foreach (UltraTab t in Tabs) if (t.TabPage != null) t.TabPage.Visible = t == selected;
			if (selected?.TabPage != null) selected.TabPage.BringToFront();
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control is UltraTabSharedControlsPage shared) { SharedControlsPage = shared; shared.Dock = DockStyle.Fill; shared.SendToBack(); }
			else if (e.Control is UltraTabPageControl page) { page.Dock = DockStyle.Fill; page.Visible = page.Tab != null && page.Tab == selected; }
		}

		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = ClientRectangle;
				if (!ShowHeaders) return r;
				// Only the two bottom orientations move the headers; the left and right
				// orientations are drawn as top headers here, while Infragistics places those tabs
				// down the left or right side.
				bool bottom = TabOrientation == Infragistics.Win.UltraWinTabs.TabOrientation.BottomLeft || TabOrientation == Infragistics.Win.UltraWinTabs.TabOrientation.BottomRight;
				return bottom ? new Rectangle(r.X + 1, r.Y + 1, Math.Max(0, r.Width - 2), Math.Max(0, r.Height - HeaderHeight - 1)) : new Rectangle(r.X + 1, r.Y + HeaderHeight, Math.Max(0, r.Width - 2), Math.Max(0, r.Height - HeaderHeight - 1));
			}
		}

		/// <summary>
		/// Lays every visible tab out in one row, at its fixed or measured width, whatever
		/// TabLayoutStyle, TabsPerRow or MinTabWidth say; Infragistics wraps tabs into several rows
		/// for the multi-row styles and offers scroll arrows when a single row overflows.
		/// </summary>
		List<KeyValuePair<UltraTab, Rectangle>> HeaderRects()
		{
			List<KeyValuePair<UltraTab, Rectangle>> list = new List<KeyValuePair<UltraTab, Rectangle>>();
			bool bottom = DisplayRectangle.Y <= 1 && ShowHeaders;
			int x = 2, y = bottom ? ClientSize.Height - HeaderHeight : 0;
			foreach (UltraTab t in Tabs)
			{
				if (!t.Visible) continue;
				int w = t.FixedWidth > 0 ? t.FixedWidth : TextRenderer.MeasureText(t.Text ?? "", Font).Width + 16 + (t.Appearance.GetImage(ImageList) != null ? 18 : 0);
				list.Add(new KeyValuePair<UltraTab, Rectangle>(t, new Rectangle(x, y + 2, w, HeaderHeight - 2)));
				x += w;
			}
			return list;
		}

		/// <summary>
		/// Of the appearance settings, only Appearance.BackColor and each tab's image change the
		/// drawing here; the other appearances, ViewStyle, TabButtonStyle and UseOsThemes are
		/// ignored, whereas Infragistics draws with them.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Color back = Appearance.BackColor.IsEmpty ? SystemColors.Control : Appearance.BackColor;
			using (SolidBrush b = new SolidBrush(back)) e.Graphics.FillRectangle(b, ClientRectangle);
			if (!ShowHeaders) return;
			e.Graphics.DrawRectangle(SystemPens.ControlDark, new Rectangle(DisplayRectangle.X - 1, DisplayRectangle.Y - 1, DisplayRectangle.Width + 1, DisplayRectangle.Height + 1));
			foreach (KeyValuePair<UltraTab, Rectangle> kv in HeaderRects())
			{
				Rectangle r = kv.Value;
				bool sel = kv.Key == selected;
				e.Graphics.FillRectangle(sel ? SystemBrushes.Window : SystemBrushes.ControlLight, r);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
				Image img = kv.Key.Appearance.GetImage(ImageList);
				Rectangle tr = r;
				if (img != null) { e.Graphics.DrawImage(img, new Rectangle(r.X + 3, r.Y + (r.Height - 16) / 2, 16, 16)); tr = new Rectangle(r.X + 18, r.Y, r.Width - 18, r.Height); }
				TextRenderer.DrawText(e.Graphics, kv.Key.Text ?? "", sel ? new Font(Font, FontStyle.Bold) : Font, tr, kv.Key.Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!ShowHeaders) return;
			foreach (KeyValuePair<UltraTab, Rectangle> kv in HeaderRects())
				if (kv.Value.Contains(e.Location) && kv.Key.Enabled) { SelectedTab = kv.Key; Focus(); return; }
		}
	}

	public enum UltraTabControlAction { SelectNextTab, SelectPreviousTab, SelectFirstTab, SelectLastTab }

	public class UltraTabControl : UltraTabControlBase { }
}

namespace Infragistics.Win.UltraWinTabbedMdi
{
	public enum ViewStyle { Default, Standard, Office2003, Office2007, VisualStudio2005, VisualStudio2008, Office2010 }

	public class MdiTabSettings
	{
		public Appearance TabAppearance { get; set; } = new Appearance();
		public Appearance SelectedTabAppearance { get; set; } = new Appearance();
		public Appearance ActiveTabAppearance { get; set; } = new Appearance();
		public DefaultableBoolean AllowClose { get; set; }
		public Infragistics.Win.UltraWinTabs.TabCloseButtonVisibility TabCloseButtonVisibility { get; set; }
	}

	public class MdiTab : KeyedSubObjectBase
	{
		internal MdiTab(UltraTabbedMdiManager manager, Form form) { Manager = manager; Form = form; }
		internal UltraTabbedMdiManager Manager;
		public Form Form { get; }
		string text;
		public string Text { get { return text ?? Form?.Text; } set { text = value; Manager?.Invalidate(); } }
		public MdiTabSettings Settings { get; } = new MdiTabSettings();
		public MdiTabGroup TabGroup { get { return Manager?.TabGroups.FirstOrDefault(g => g.Tabs.Contains(this)); } }
		public bool IsSelected { get { return TabGroup?.SelectedTab == this; } }
		public string ToolTip { get; set; }
		public void Activate() { Form?.Activate(); }
		public bool Close() { return Manager != null && Manager.CloseTab(this); }
	}

	public class MdiTabsCollection : CollectionBase<MdiTab> { }

	public class MdiTabGroup : KeyedSubObjectBase
	{
		public MdiTabsCollection Tabs { get; } = new MdiTabsCollection();
		public MdiTabSettings Settings { get; } = new MdiTabSettings();
		public MdiTab SelectedTab { get; internal set; }
	}

	public class MdiTabGroupsCollection : CollectionBase<MdiTabGroup> { }

	public class MdiTabEventArgs : EventArgs
	{
		public MdiTabEventArgs(MdiTab tab) { Tab = tab; }
		public MdiTab Tab { get; }
	}
	public delegate void MdiTabEventHandler(object sender, MdiTabEventArgs e);

	public class CancelableMdiTabEventArgs : CancelEventArgs
	{
		public CancelableMdiTabEventArgs(MdiTab tab) { Tab = tab; }
		public MdiTab Tab { get; }
	}
	public delegate void CancelableMdiTabEventHandler(object sender, CancelableMdiTabEventArgs e);

	// Shows the MDI children of its form as tabs in a strip above the MDI client area.
	public class UltraTabbedMdiManager : Component, ISupportInitialize
	{
		Form mdiParent;
		TabControl strip;
		bool syncing;
		public UltraTabbedMdiManager() { TabGroups.Add(new MdiTabGroup()); }
		public UltraTabbedMdiManager(IContainer container) : this() { container?.Add(this); }
		public MdiTabGroupsCollection TabGroups { get; } = new MdiTabGroupsCollection();
		public ViewStyle ViewStyle { get; set; }
		public MdiTabSettings TabSettings { get; } = new MdiTabSettings();
		/// <summary>
		/// Enabled is only stored: MDI children are shown as tabs either way here, while
		/// Infragistics shows them as ordinary MDI windows when the manager is disabled.
		/// </summary>
		public bool Enabled { get; set; } = true;
		public ImageList ImageList { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		public event MdiTabEventHandler TabActivated;
		public event MdiTabEventHandler InitializeTab;
		public event CancelableMdiTabEventHandler TabClosing;
		public event MdiTabEventHandler TabClosed;
		public event MdiTabEventHandler TabSelected;
		public event CancelableMdiTabEventHandler TabSelecting;

		public void BeginInit() { }
		public void EndInit() { }

		public Form MdiParent
		{
			get { return mdiParent; }
			set
			{
				if (mdiParent != null) mdiParent.MdiChildActivate -= OnMdiChildActivate;
				mdiParent = value;
				if (value == null) return;
				value.MdiChildActivate += OnMdiChildActivate;
				strip = new TabControl { Dock = DockStyle.Top, Height = 24 };
				strip.Selecting += (s, e) =>
				{
					if (syncing || !(e.TabPage?.Tag is MdiTab t)) return;
					CancelableMdiTabEventArgs c = new CancelableMdiTabEventArgs(t);
					TabSelecting?.Invoke(this, c);
					e.Cancel = c.Cancel;
				};
				strip.Selected += (s, e) => { if (!syncing && e.TabPage?.Tag is MdiTab t) t.Form.Activate(); };
				value.Controls.Add(strip);
			}
		}

		public MdiTab ActiveTab { get { Form f = mdiParent?.ActiveMdiChild; return f == null ? null : TabFromForm(f); } }
		public MdiTab TabFromForm(Form form) { foreach (MdiTabGroup g in TabGroups) foreach (MdiTab t in g.Tabs) if (t.Form == form) return t; return null; }

		void OnMdiChildActivate(object sender, EventArgs e)
		{
			Form f = mdiParent.ActiveMdiChild;
			if (f == null) return;
			MdiTab tab = TabFromForm(f);
			if (tab == null)
			{
				tab = new MdiTab(this, f);
				// Every tab goes into the first group, and no further group is ever made here,
				// whereas Infragistics lets the user split the tabs into several groups.
				TabGroups[0].Tabs.Add(tab);
				f.FormClosing += (s, a) =>
				{
					if (a.Cancel) return;
					CancelableMdiTabEventArgs c = new CancelableMdiTabEventArgs(tab);
					TabClosing?.Invoke(this, c);
					a.Cancel = c.Cancel;
				};
				f.FormClosed += (s, a) => { TabGroups[0].Tabs.Remove(tab); TabClosed?.Invoke(this, new MdiTabEventArgs(tab)); Invalidate(); };
				f.TextChanged += (s, a) => Invalidate();
				f.WindowState = FormWindowState.Maximized;
				InitializeTab?.Invoke(this, new MdiTabEventArgs(tab));
			}
			TabGroups[0].SelectedTab = tab;
			Invalidate();
			TabSelected?.Invoke(this, new MdiTabEventArgs(tab));
			TabActivated?.Invoke(this, new MdiTabEventArgs(tab));
		}

		internal bool CloseTab(MdiTab tab) { tab.Form.Close(); return tab.Form.IsDisposed; }

		internal void Invalidate()
		{
			if (strip == null) return;
			syncing = true;
			try
			{
				strip.TabPages.Clear();
				foreach (MdiTab t in TabGroups[0].Tabs) strip.TabPages.Add(new TabPage(t.Text) { Tag = t });
				MdiTab active = ActiveTab;
				for (int i = 0; i < strip.TabPages.Count; i++) if (strip.TabPages[i].Tag == active) strip.SelectedIndex = i;
				strip.Visible = strip.TabPages.Count > 0;
			}
			finally { syncing = false; }
		}
	}
}
