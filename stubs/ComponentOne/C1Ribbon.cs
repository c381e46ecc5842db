// Stand-in for ComponentOne's library (C1.Win.C1Ribbon): ribbon, tabs, groups and items shown with Windows Forms tool strips; items raise Click and the ribbon's RibbonEvent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// Empty in this stub, so it is a plain Windows Forms form; ComponentOne's C1RibbonForm draws
	/// its own ribbon-styled window frame.
	/// </summary>
	public class C1RibbonForm : Form
	{
	}

	public enum RibbonEventType { Click, DropDown, ChangeCommitted, ChangeCanceled, ColorChanged }

	public delegate void RibbonEventHandler(object sender, RibbonEventArgs e);

	public class RibbonEventArgs : EventArgs
	{
		public RibbonEventArgs(RibbonEventType eventType, RibbonItem item)
		{
			EventType = eventType;
			Item = item;
		}
		public RibbonEventType EventType { get; private set; }
		public RibbonItem Item { get; private set; }
	}

	/// <summary>What holds a collection of ribbon items and shows them.</summary>
	internal interface IItemsOwner
	{
		void ItemsChanged();
	}

	public class RibbonItemCollection : Collection<RibbonItem>
	{
		private readonly object _owner;

		internal RibbonItemCollection(object owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, RibbonItem item)
		{
			base.InsertItem(index, item);
			item.Owner = _owner;
			Changed();
		}

		protected override void SetItem(int index, RibbonItem item)
		{
			this[index].Owner = null;
			base.SetItem(index, item);
			item.Owner = _owner;
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			this[index].Owner = null;
			base.RemoveItem(index);
			Changed();
		}

		protected override void ClearItems()
		{
			foreach (RibbonItem item in this)
				item.Owner = null;
			base.ClearItems();
			Changed();
		}

		private void Changed()
		{
			IItemsOwner owner = _owner as IItemsOwner;
			if (owner != null)
				owner.ItemsChanged();
		}

		/// <summary>The tool strip items that show these ribbon items.</summary>
		internal ToolStripItem[] Views()
		{
			List<ToolStripItem> list = new List<ToolStripItem>();
			foreach (RibbonItem item in this)
				item.CollectViews(list);
			return list.ToArray();
		}
	}

	/// <summary>
	/// Base of all ribbon items. An item is shown by one tool strip item (its view), made when its holder
	/// is shown; containers without a view (groups, tool bars) show their items in their holder's strip.
	/// </summary>
	public class RibbonItem : Component, IItemsOwner
	{
		internal ToolStripItem _view;
		private bool _enabled = true;
		private bool _visible = true;
		private string _toolTip;
		internal string _text;
		internal object Owner;
		internal RibbonItemCollection ChildItems;

		public object Tag { get; set; }
		public RibbonItem Parent { get { return Owner as RibbonItem; } }
		public event EventHandler Click;

		/// <summary>The nearest group holding this item.</summary>
		public RibbonGroup Group
		{
			get
			{
				for (RibbonItem p = Parent; p != null; p = p.Parent)
				{
					if (p is RibbonGroup)
						return (RibbonGroup)p;
				}
				return null;
			}
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; Sync(); }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; Sync(); }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; Sync(); }
		}

		public string ToolTip
		{
			get { return _toolTip; }
			set { _toolTip = value; Sync(); }
		}

		internal ToolStripItem View
		{
			get
			{
				if (_view == null && (_view = CreateView()) != null)
				{
					Sync();
					if (HostsDropDown)
						FillDropDown((ToolStripDropDownItem)_view);
				}
				return _view;
			}
		}

		internal virtual ToolStripItem CreateView()
		{
			return null;
		}

		/// <summary>True when this item's items show in a drop-down list.</summary>
		internal virtual bool HostsDropDown
		{
			get { return false; }
		}

		internal virtual void FillDropDown(ToolStripDropDownItem view)
		{
			view.DropDownItems.Clear();
			view.DropDownItems.AddRange(ChildItems.Views());
		}

		internal virtual void CollectViews(List<ToolStripItem> list)
		{
			if (View != null)
				list.Add(View);
			else if (ChildItems != null)
				list.AddRange(ChildItems.Views());
		}

		private bool ShownEnabled
		{
			get { return _enabled && (Parent == null || Parent.ShownEnabled); }
		}

		internal virtual void Sync()
		{
			if (_view != null)
			{
				_view.Enabled = ShownEnabled;
				_view.Visible = _visible;
				_view.ToolTipText = _toolTip;
				if (!(_view is ToolStripControlHost))
					_view.Text = _text;
			}
			if (ChildItems != null)
			{
				foreach (RibbonItem item in ChildItems)
					item.Sync();
			}
		}

		void IItemsOwner.ItemsChanged()
		{
			ItemsChanged();
		}

		internal virtual void ItemsChanged()
		{
			if (HostsDropDown)
			{
				if (_view != null)
					FillDropDown((ToolStripDropDownItem)_view);
			}
			else
			{
				IItemsOwner owner = Owner as IItemsOwner;
				if (owner != null)
					owner.ItemsChanged();
			}
		}

		internal void OnClick()
		{
			if (Click != null)
				Click(this, EventArgs.Empty);
			RaiseRibbonEvent(RibbonEventType.Click);
		}

		internal void RaiseRibbonEvent(RibbonEventType eventType)
		{
			object o = Owner;
			while (o is RibbonItem)
				o = ((RibbonItem)o).Owner;
			C1Ribbon ribbon = o is RibbonTab ? ((RibbonTab)o).Ribbon : o as C1Ribbon;
			if (ribbon != null)
				ribbon.OnRibbonEvent(new RibbonEventArgs(eventType, this));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _view != null)
				_view.Dispose();
			base.Dispose(disposing);
		}
	}

	public class RibbonButton : RibbonItem
	{
		public RibbonButton()
		{
		}

		public RibbonButton(string text)
		{
			_text = text;
		}

		private Image _smallImage;
		public Image SmallImage
		{
			get { return _smallImage; }
			set { _smallImage = value; Sync(); }
		}

		internal override ToolStripItem CreateView()
		{
			ToolStripItem view = Parent != null && Parent.HostsDropDown ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			view.Click += delegate { OnViewClick(); };
			return view;
		}

		internal virtual void OnViewClick()
		{
			OnClick();
		}

		internal override void Sync()
		{
			base.Sync();
			if (_view != null)
				_view.Image = _smallImage;
		}
	}

	public class RibbonToggleButton : RibbonButton
	{
		private bool _pressed;

		public bool Pressed
		{
			get { return _pressed; }
			set { _pressed = value; Sync(); }
		}

		internal override void OnViewClick()
		{
			Pressed = !Pressed;
			OnClick();
		}

		internal override void Sync()
		{
			base.Sync();
			if (_view is ToolStripButton)
				((ToolStripButton)_view).Checked = _pressed;
			else if (_view is ToolStripMenuItem)
				((ToolStripMenuItem)_view).Checked = _pressed;
		}
	}

	/// <summary>A button that drops down a list of items; opening it raises DropDown.</summary>
	public class RibbonMenu : RibbonButton
	{
		private bool _arrowVisible = true;

		public RibbonMenu()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }

		public bool ArrowVisible
		{
			get { return _arrowVisible; }
			set { _arrowVisible = value; Sync(); }
		}

		internal override bool HostsDropDown
		{
			get { return true; }
		}

		internal override ToolStripItem CreateView()
		{
			ToolStripDropDownButton view = new ToolStripDropDownButton();
			view.DropDownOpening += delegate { RaiseRibbonEvent(RibbonEventType.DropDown); };
			return view;
		}

		internal override void Sync()
		{
			base.Sync();
			if (_view is ToolStripDropDownButton)
				((ToolStripDropDownButton)_view).ShowDropDownArrow = _arrowVisible;
		}
	}

	/// <summary>A button with a drop-down part: the button raises Click, the arrow raises DropDown.</summary>
	public class RibbonSplitButton : RibbonButton
	{
		public RibbonSplitButton()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }

		internal override bool HostsDropDown
		{
			get { return true; }
		}

		internal override ToolStripItem CreateView()
		{
			ToolStripSplitButton view = new ToolStripSplitButton();
			view.ButtonClick += delegate { OnClick(); };
			view.DropDownOpening += delegate { RaiseRibbonEvent(RibbonEventType.DropDown); };
			return view;
		}
	}

	public class RibbonSeparator : RibbonItem
	{
		internal override ToolStripItem CreateView()
		{
			return new ToolStripSeparator();
		}
	}

	public class RibbonLabel : RibbonItem
	{
		internal override ToolStripItem CreateView()
		{
			return new ToolStripLabel();
		}
	}

	/// <summary>A text box; Enter commits the text (ChangeCommitted), Escape cancels it (ChangeCanceled).</summary>
	public class RibbonEditBox : RibbonItem
	{
		internal override ToolStripItem CreateView()
		{
			ToolStripTextBox view = new ToolStripTextBox();
			HookEdit(view, view.Control);
			return view;
		}

		internal void HookEdit(ToolStripControlHost view, Control edit)
		{
			edit.TextChanged += delegate { _text = edit.Text; };
			edit.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
					RaiseRibbonEvent(RibbonEventType.ChangeCommitted);
				else if (e.KeyCode == Keys.Escape)
					RaiseRibbonEvent(RibbonEventType.ChangeCanceled);
			};
		}

		internal override void Sync()
		{
			base.Sync();
			ToolStripControlHost view = _view as ToolStripControlHost;
			if (view != null && view.Control.Text != (_text ?? string.Empty))
				view.Control.Text = _text;
		}
	}

	/// <summary>An edit box with a list of items (buttons) to choose from; choosing one commits it.</summary>
	public class RibbonComboBox : RibbonEditBox
	{
		public RibbonComboBox()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }

		internal override ToolStripItem CreateView()
		{
			ToolStripComboBox view = new ToolStripComboBox();
			HookEdit(view, view.ComboBox);
			view.SelectedIndexChanged += delegate
			{
				if (view.SelectedItem != null)
				{
					_text = view.SelectedItem.ToString();
					RaiseRibbonEvent(RibbonEventType.ChangeCommitted);
				}
			};
			FillList(view);
			return view;
		}

		internal virtual void FillList(ToolStripComboBox view)
		{
			view.Items.Clear();
			foreach (RibbonItem item in ChildItems)
				view.Items.Add(item.Text ?? string.Empty);
		}

		internal override void ItemsChanged()
		{
			if (_view != null)
				FillList((ToolStripComboBox)_view);
		}

		internal override void CollectViews(List<ToolStripItem> list)
		{
			list.Add(View);
		}
	}

	/// <summary>A combo box listing the installed font families.</summary>
	public class RibbonFontComboBox : RibbonComboBox
	{
		internal override void FillList(ToolStripComboBox view)
		{
			view.Items.Clear();
			foreach (FontFamily family in FontFamily.Families)
				view.Items.Add(family.Name);
		}
	}

	/// <summary>A slider; moving it raises Scroll.</summary>
	public class RibbonTrackBar : RibbonItem
	{
		private int _value;
		private int _minimum;
		private int _maximum = 100;

		public event EventHandler Scroll;

		public int Value
		{
			get { return _value; }
			set { _value = value; Sync(); }
		}

		public int Minimum
		{
			get { return _minimum; }
			set { _minimum = value; Sync(); }
		}

		public int Maximum
		{
			get { return _maximum; }
			set { _maximum = value; Sync(); }
		}

		internal override ToolStripItem CreateView()
		{
			TrackBar bar = new TrackBar();
			bar.AutoSize = false;
			bar.Size = new Size(100, 24);
			bar.TickStyle = TickStyle.None;
			bar.Scroll += delegate
			{
				_value = bar.Value;
				if (Scroll != null)
					Scroll(this, EventArgs.Empty);
			};
			return new ToolStripControlHost(bar);
		}

		internal override void Sync()
		{
			base.Sync();
			ToolStripControlHost view = _view as ToolStripControlHost;
			if (view != null)
			{
				TrackBar bar = (TrackBar)view.Control;
				bar.Minimum = _minimum;
				bar.Maximum = Math.Max(_minimum, _maximum);
				bar.Value = Math.Min(bar.Maximum, Math.Max(bar.Minimum, _value));
			}
		}
	}

	/// <summary>A button showing a colour; clicking it lets the user pick one and raises ColorChanged.</summary>
	public class RibbonColorPicker : RibbonItem
	{
		private Color _color = Color.Black;

		public Color Color
		{
			get { return _color; }
			set { _color = value; Sync(); }
		}

		internal override ToolStripItem CreateView()
		{
			ToolStripButton view = new ToolStripButton();
			// Clicking opens the standard colour dialog in this stub, while ComponentOne's
			// RibbonColorPicker drops down a palette of colours to choose from.
			view.Click += delegate
			{
				using (ColorDialog dlg = new ColorDialog())
				{
					dlg.Color = _color;
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						Color = dlg.Color;
						RaiseRibbonEvent(RibbonEventType.ColorChanged);
					}
				}
			};
			return view;
		}

		internal override void Sync()
		{
			base.Sync();
			if (_view != null)
			{
				Bitmap swatch = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(swatch))
				{
					g.Clear(_color.IsEmpty ? Color.Transparent : _color);
					g.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
				}
				_view.Image = swatch;
			}
		}
	}

	/// <summary>A row of items inside a group.</summary>
	public class RibbonToolBar : RibbonItem
	{
		public RibbonToolBar()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }
	}

	/// <summary>Toggle buttons that belong together.</summary>
	public class RibbonToggleGroup : RibbonItem
	{
		/// <summary>
		/// Nothing here makes the toggle buttons exclusive: each one flips on its own click,
		/// whereas in ComponentOne's RibbonToggleGroup pressing one button releases the others.
		/// </summary>
		public RibbonToggleGroup()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }
	}

	/// <summary>A group of items on a tab, set apart from the other groups by a separator.</summary>
	public class RibbonGroup : RibbonItem
	{
		private readonly ToolStripSeparator _separator = new ToolStripSeparator();

		public RibbonGroup()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }

		/// <summary>
		/// The group's Text is never shown in this stub, only a separator before its items;
		/// ComponentOne's RibbonGroup draws its caption under its items.
		/// </summary>
		internal override void CollectViews(List<ToolStripItem> list)
		{
			_separator.Visible = Visible;
			if (list.Count > 0)
				list.Add(_separator);
			if (Visible)
				list.AddRange(ChildItems.Views());
		}
	}

	/// <summary>An entry of a menu pane showing the text of its items; clicking it raises Click.</summary>
	public class RibbonListItem : RibbonItem
	{
		public RibbonListItem()
		{
			ChildItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection Items { get { return ChildItems; } }

		internal override ToolStripItem CreateView()
		{
			ToolStripMenuItem view = new ToolStripMenuItem();
			view.Click += delegate { OnClick(); };
			return view;
		}

		internal override void Sync()
		{
			base.Sync();
			if (_view != null)
			{
				// The entry's text is its child items' texts joined by spaces; ComponentOne's
				// RibbonListItem lays its child items out side by side instead.
				List<string> texts = new List<string>();
				foreach (RibbonItem item in ChildItems)
					texts.Add(item.Text);
				_view.Text = string.Join(" ", texts.ToArray());
			}
		}

		internal override void ItemsChanged()
		{
			Sync();
		}
	}

	/// <summary>The application menu: a drop-down with a left pane of commands and a right pane (e.g. recent files).</summary>
	public class RibbonApplicationMenu : RibbonItem
	{
		public RibbonApplicationMenu()
		{
			ChildItems = new RibbonItemCollection(this);
			RightPaneItems = new RibbonItemCollection(this);
			_text = "File";
		}

		public RibbonItemCollection LeftPaneItems { get { return ChildItems; } }
		public RibbonItemCollection RightPaneItems { get; private set; }

		internal override bool HostsDropDown
		{
			get { return true; }
		}

		internal override ToolStripItem CreateView()
		{
			return new ToolStripDropDownButton();
		}

		internal override void FillDropDown(ToolStripDropDownItem view)
		{
			base.FillDropDown(view);
			if (RightPaneItems.Count > 0)
			{
				view.DropDownItems.Add(new ToolStripSeparator());
				view.DropDownItems.AddRange(RightPaneItems.Views());
			}
		}
	}

	/// <summary>
	/// Empty in this stub, so it shows nothing and holds no items, unlike ComponentOne's RibbonQat,
	/// which has its own item collection for the quick access toolbar.
	/// </summary>
	public class RibbonQat : RibbonItem
	{
	}

	public class RibbonConfigToolBar : RibbonItem
	{
	}

	/// <summary>A tab of the ribbon: its groups are shown side by side on one tool strip.</summary>
	public class RibbonTab : Component, IItemsOwner
	{
		internal readonly TabPage Page = new TabPage();
		private readonly ToolStrip _strip = new ToolStrip();
		private bool _visible = true;
		internal C1Ribbon Ribbon;

		public RibbonTab()
		{
			Groups = new RibbonItemCollection(this);
			_strip.Dock = DockStyle.Fill;
			_strip.GripStyle = ToolStripGripStyle.Hidden;
			Page.Controls.Add(_strip);
		}

		public string Text
		{
			get { return Page.Text; }
			set { Page.Text = value; }
		}

		public RibbonItemCollection Groups { get; private set; }

		/// <summary>A hidden tab is taken off the ribbon.</summary>
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				if (Ribbon != null)
					Ribbon.ShowTabs();
			}
		}

		void IItemsOwner.ItemsChanged()
		{
			_strip.Items.Clear();
			_strip.Items.AddRange(Groups.Views());
		}
	}

	public class RibbonTabCollection : Collection<RibbonTab>
	{
		private readonly C1Ribbon _ribbon;

		internal RibbonTabCollection(C1Ribbon ribbon)
		{
			_ribbon = ribbon;
		}

		protected override void InsertItem(int index, RibbonTab tab)
		{
			base.InsertItem(index, tab);
			tab.Ribbon = _ribbon;
			_ribbon.ShowTabs();
		}

		protected override void RemoveItem(int index)
		{
			this[index].Ribbon = null;
			base.RemoveItem(index);
			_ribbon.ShowTabs();
		}
	}

	/// <summary>The ribbon: the application menu above a tab control holding the visible tabs.</summary>
	public class C1Ribbon : Panel
	{
		private readonly TabControl _tabControl = new TabControl();
		private readonly ToolStrip _top = new ToolStrip();
		private RibbonApplicationMenu _applicationMenu;

		/// <summary>
		/// The ribbon here is a panel docked at the top at a fixed height of 110, with a tool strip
		/// for the application menu over a plain tab control; ComponentOne's C1Ribbon draws its own
		/// tabs and groups.
		/// </summary>
		public C1Ribbon()
		{
			Tabs = new RibbonTabCollection(this);
			Dock = DockStyle.Top;
			Height = 110;
			_tabControl.Dock = DockStyle.Fill;
			_top.Dock = DockStyle.Top;
			_top.GripStyle = ToolStripGripStyle.Hidden;
			Controls.Add(_tabControl);
			Controls.Add(_top);
		}

		public event RibbonEventHandler RibbonEvent;

		public RibbonTabCollection Tabs { get; private set; }

		public RibbonApplicationMenu ApplicationMenu
		{
			get { return _applicationMenu; }
			set
			{
				if (_applicationMenu != null)
					_top.Items.Remove(_applicationMenu.View);
				_applicationMenu = value;
				if (value != null)
				{
					value.Owner = this;
					_top.Items.Insert(0, value.View);
				}
			}
		}

		public RibbonTab SelectedTab
		{
			get
			{
				foreach (RibbonTab tab in Tabs)
				{
					if (tab.Page == _tabControl.SelectedTab)
						return tab;
				}
				return null;
			}
			set
			{
				if (value != null && value.Page.Parent == _tabControl)
					_tabControl.SelectedTab = value.Page;
			}
		}

		public void BeginUpdate()
		{
			SuspendLayout();
		}

		public void EndUpdate()
		{
			ResumeLayout();
		}

		internal void OnRibbonEvent(RibbonEventArgs e)
		{
			if (RibbonEvent != null)
				RibbonEvent(this, e);
		}

		/// <summary>Puts the visible tabs on the tab control in their order, keeping the selected one.</summary>
		internal void ShowTabs()
		{
			RibbonTab selected = SelectedTab;
			_tabControl.TabPages.Clear();
			foreach (RibbonTab tab in Tabs)
			{
				if (tab.Visible)
					_tabControl.TabPages.Add(tab.Page);
			}
			SelectedTab = selected;
		}
	}

	/// <summary>A status bar showing ribbon items: the left pane, then the right pane at the far side.</summary>
	public class C1StatusBar : StatusStrip, IItemsOwner
	{
		private readonly ToolStripStatusLabel _spring = new ToolStripStatusLabel();

		public C1StatusBar()
		{
			_spring.Spring = true;
			LeftPaneItems = new RibbonItemCollection(this);
			RightPaneItems = new RibbonItemCollection(this);
		}

		public RibbonItemCollection LeftPaneItems { get; private set; }
		public RibbonItemCollection RightPaneItems { get; private set; }

		public void BeginUpdate()
		{
			SuspendLayout();
		}

		public void EndUpdate()
		{
			ResumeLayout();
		}

		void IItemsOwner.ItemsChanged()
		{
			Items.Clear();
			Items.AddRange(LeftPaneItems.Views());
			Items.Add(_spring);
			Items.AddRange(RightPaneItems.Views());
		}
	}
}
