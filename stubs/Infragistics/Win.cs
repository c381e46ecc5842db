// Stand-in for Infragistics' Windows Forms controls (Infragistics.Shared, Infragistics.Win base types):
// only what the project calls. Appearances and draw filters are kept as data; nothing is drawn by them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Shared
{
	public class PropChangeInfo
	{
		public PropChangeInfo(object source, object propId, PropChangeInfo trigger) { Source = source; PropId = propId; Trigger = trigger; }
		public object Source { get; }
		public object PropId { get; }
		public PropChangeInfo Trigger { get; }

		// The first source along the chain of triggers that is of the given type.
		public object FindSource(Type type)
		{
			for (PropChangeInfo p = this; p != null; p = p.Trigger)
				if (p.Source != null && type.IsInstanceOfType(p.Source)) return p.Source;
			return null;
		}

		public PropChangeInfo FindPropId(object propId)
		{
			for (PropChangeInfo p = this; p != null; p = p.Trigger)
				if (Equals(p.PropId, propId)) return p;
			return null;
		}
	}

	public delegate void SubObjectPropChangeEventHandler(PropChangeInfo propChange);

	// Base of the sub-objects (appointments, tools, nodes...): a key, a tag and change notification.
	public class SubObjectBase
	{
		public object Tag { get; set; }
		public event SubObjectPropChangeEventHandler SubObjectPropChanged;
		protected void NotifyPropChange(object propId) { SubObjectPropChanged?.Invoke(new PropChangeInfo(this, propId, null)); }
	}

	public class KeyedSubObjectBase : SubObjectBase
	{
		public string Key { get; set; }
	}

	public class KeyedSubObjectsCollectionBase<T> : CollectionBase<T> where T : KeyedSubObjectBase
	{
		/// <summary>
		/// A key that no item has gives null here, unlike Infragistics' keyed collections, which
		/// throw when indexed by a missing key.
		/// </summary>
		public T this[string key] { get { foreach (T t in this) if (t.Key == key) return t; return null; } }
		public bool Exists(string key) { return this[key] != null; }
		public int IndexOf(string key) { for (int i = 0; i < Count; i++) if (this[i].Key == key) return i; return -1; }
	}

	// A list with the Add/Remove/Count/indexer surface the project reads.
	public class CollectionBase<T> : IEnumerable<T>, IList
	{
		protected readonly List<T> items = new List<T>();
		public int Count { get { return items.Count; } }
		public T this[int index] { get { return items[index]; } }
		public virtual int Add(T item) { items.Add(item); OnChanged(); return items.Count - 1; }
		public virtual void Insert(int index, T item) { items.Insert(index, item); OnChanged(); }
		public virtual void Remove(T item) { items.Remove(item); OnChanged(); }
		public virtual void RemoveAt(int index) { items.RemoveAt(index); OnChanged(); }
		public virtual void Clear() { items.Clear(); OnChanged(); }
		public bool Contains(T item) { return items.Contains(item); }
		public int IndexOf(T item) { return items.IndexOf(item); }
		public T[] All { get { return items.ToArray(); } }
		protected virtual void OnChanged() { }
		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
		object IList.this[int index] { get { return items[index]; } set { items[index] = (T)value; } }
		int IList.Add(object value) { return Add((T)value); }
		bool IList.Contains(object value) { return value is T && items.Contains((T)value); }
		int IList.IndexOf(object value) { return value is T ? items.IndexOf((T)value) : -1; }
		void IList.Insert(int index, object value) { Insert(index, (T)value); }
		void IList.Remove(object value) { if (value is T) Remove((T)value); }
		bool IList.IsFixedSize { get { return false; } }
		bool IList.IsReadOnly { get { return false; } }
		void ICollection.CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return items; } }
	}
}

namespace Infragistics.Win
{
	public enum DefaultableBoolean { Default, True, False }
	public enum Alpha { Default, UseAlphaLevel, Opaque, Transparent }
	public enum UIElementBorderStyle { Default, None, Solid, Dotted, Dashed, Etched, Inset, InsetSoft, Raised, RaisedSoft, Rounded1, Rounded4, TwoColor, WindowsVista }
	public enum ToolTipImage { Default, None, Error, Info, Warning, Custom }
	public enum GradientStyle { Default, None, Horizontal, Vertical, BackwardDiagonal, ForwardDiagonal, Elliptical, Rectangular, Circular, VerticalBump, HorizontalBump, GlassTop37, GlassTop50, Office2007 }
	public enum GradientAlignment { Default, Element, Client, Container, Form }
	public enum ValueListSortStyle { None, Ascending, Descending, AscendingByValue, DescendingByValue }
	public enum DropDownStyle { Default, DropDown, DropDownList }
	public enum UIElementButtonStyle { Default, Borderless, Button, Button3D, ButtonSoft, ButtonWindows, Flat, FlatBorderless, Office2003ToolbarButton, Office2007ScrollbarButton, OfficeXPButton, PopupBorderless, PopupSoft, ScenicRibbonButton, Windows7Button, WindowsVistaButton, WindowsXPCommandButton }
	public enum HeaderStyle { Default, Standard, WindowsXPCommand, XPThemed, WindowsVista }
	public enum AutoCompleteMode { Default, None, Append, Suggest, SuggestAppend }
	public enum TextTrimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
	public enum EditCheckStyle { Default, Button, CheckBox }
	public enum ButtonDisplayStyle { Always, Never, OnMouseEnter, OnMouseHover, OnFocus }
	public enum VAlign { Default, Top, Middle, Bottom }
	public enum HAlign { Default, Left, Center, Right }
	public enum ToolTipDisplayStyle { Default, Standard, BalloonTip, Office2007 }
	public enum TextRenderingMode { Default, GDI, GDIPlus }
	public enum ScaleImage { Default, Never, OnlyWhenNeeded, Always }
	public enum ImageBackgroundStyle { Default, Centered, Stretched, Tiled }
	public enum UIElementButtonState { Default = 0, Hot = 1, Pressed = 2 }

	[Flags]
	public enum DrawPhase
	{
		None = 0, BeforeDrawElement = 1, AfterDrawElement = 2, BeforeDrawBackColor = 4, BeforeDrawImageBackground = 8,
		BeforeDrawBorders = 16, BeforeDrawForeground = 32, BeforeDrawImage = 64, BeforeDrawChildElements = 128,
		AfterDrawChildElements = 256, BeforeDrawFocus = 512, AfterDrawFocus = 1024
	}

	// How a part of a control looks: kept as data; the stand-in controls copy the colours onto Windows Forms.
	public class Appearance : Infragistics.Shared.KeyedSubObjectBase
	{
		public Appearance() { }
		public Appearance(string key) { Key = key; }
		public Color BackColor { get; set; } = Color.Empty;
		public Color BackColor2 { get; set; } = Color.Empty;
		public Color BackColorDisabled { get; set; } = Color.Empty;
		public Color ForeColor { get; set; } = Color.Empty;
		public Color BorderColor { get; set; } = Color.Empty;
		public Color BorderColor2 { get; set; } = Color.Empty;
		public Color BorderColor3DBase { get; set; } = Color.Empty;
		public Color BackColorDisabled2 { get; set; } = Color.Empty;
		public Alpha BackColorAlpha { get; set; }
		public Alpha BorderAlpha { get; set; }
		public Alpha ForegroundAlpha { get; set; }
		public Alpha ThemedElementAlpha { get; set; }
		public int AlphaLevel { get; set; }
		public GradientStyle BackGradientStyle { get; set; }
		public GradientAlignment BackGradientAlignment { get; set; }
		public object Image { get; set; }
		public Image ImageBackground { get; set; }
		public ImageBackgroundStyle ImageBackgroundStyle { get; set; }
		public HAlign ImageHAlign { get; set; }
		public VAlign ImageVAlign { get; set; }
		public HAlign TextHAlign { get; set; }
		public VAlign TextVAlign { get; set; }
		public string TextHAlignAsString { get { return TextHAlign.ToString(); } set { TextHAlign = (HAlign)Enum.Parse(typeof(HAlign), value); } }
		public string TextVAlignAsString { get { return TextVAlign.ToString(); } set { TextVAlign = (VAlign)Enum.Parse(typeof(VAlign), value); } }
		public TextTrimming TextTrimming { get; set; }
		public FontData FontData { get; } = new FontData();
		public Cursor Cursor { get; set; }

		/// <summary>
		/// Only the back, fore, border and disabled-back colours, the image and the font are reset
		/// here. BorderColor2, BorderColor3DBase, BackColorDisabled2, the alpha, gradient,
		/// alignment and image-background settings keep their values, unlike Infragistics' Reset,
		/// which restores every property to its default.
		/// </summary>
		public void Reset() { BackColor = BackColor2 = ForeColor = BorderColor = BackColorDisabled = Color.Empty; Image = null; FontData.Reset(); }

		// Copies the colours and font onto a Windows Forms control.
		internal void ApplyTo(Control c)
		{
			if (c == null) return;
			// A control that takes no transparent colour (a text box) keeps its own background.
			if (!BackColor.IsEmpty && BackColorAlpha != Alpha.Transparent) try { c.BackColor = BackColor; } catch (ArgumentException) { }
			if (!ForeColor.IsEmpty) c.ForeColor = ForeColor;
			Font f = FontData.ToFont(c.Font);
			if (f != null) c.Font = f;
		}

		internal Image GetImage(ImageList list)
		{
			if (Image is Image img) return img;
			if (list != null && Image is int i && i >= 0 && i < list.Images.Count) return list.Images[i];
			if (list != null && Image is string s && list.Images.ContainsKey(s)) return list.Images[s];
			return null;
		}
	}


	public class FontData
	{
		public DefaultableBoolean Bold { get; set; }
		public DefaultableBoolean Italic { get; set; }
		public DefaultableBoolean Underline { get; set; }
		public DefaultableBoolean Strikeout { get; set; }
		public string Name { get; set; }
		public float SizeInPoints { get; set; }
		public string UnderlineAsString { get { return Underline.ToString(); } set { Underline = (DefaultableBoolean)Enum.Parse(typeof(DefaultableBoolean), value); } }
		public void Reset() { Bold = Italic = Underline = Strikeout = DefaultableBoolean.Default; Name = null; SizeInPoints = 0; }

		internal Font ToFont(Font baseFont)
		{
			if (Bold == DefaultableBoolean.Default && Italic == DefaultableBoolean.Default && Underline == DefaultableBoolean.Default
				&& Strikeout == DefaultableBoolean.Default && Name == null && SizeInPoints <= 0) return null;
			FontStyle st = baseFont.Style;
			st = Set(st, FontStyle.Bold, Bold); st = Set(st, FontStyle.Italic, Italic);
			st = Set(st, FontStyle.Underline, Underline); st = Set(st, FontStyle.Strikeout, Strikeout);
			return new Font(Name ?? baseFont.FontFamily.Name, SizeInPoints > 0 ? SizeInPoints : baseFont.SizeInPoints, st);
		}

		static FontStyle Set(FontStyle st, FontStyle bit, DefaultableBoolean v)
		{
			return v == DefaultableBoolean.True ? st | bit : v == DefaultableBoolean.False ? st & ~bit : st;
		}
	}

	public class AppearancesCollection : Infragistics.Shared.KeyedSubObjectsCollectionBase<Appearance>
	{
		public Appearance Add(string key) { Appearance a = new Appearance(key); base.Add(a); return a; }
	}

	// An item of a value list (combo editors, grid drop downs).
	public class ValueListItem : Infragistics.Shared.SubObjectBase
	{
		public ValueListItem() { }
		public ValueListItem(object dataValue) { DataValue = dataValue; }
		public ValueListItem(object dataValue, string displayText) { DataValue = dataValue; DisplayText = displayText; }
		public object DataValue { get; set; }
		string displayText;
		public string DisplayText { get { return displayText ?? DataValue?.ToString() ?? ""; } set { displayText = value; } }
		public Appearance Appearance { get; set; } = new Appearance();
		public int Index { get; internal set; } = -1;
		public ValueList ValueList { get; internal set; }
		public override string ToString() { return DisplayText; }
	}

	public class ValueListItemsCollection : Infragistics.Shared.CollectionBase<ValueListItem>
	{
		internal ValueList owner;
		public ValueList ValueList { get { return owner; } }
		internal event EventHandler Changed;
		public ValueListItem Add(object dataValue) { return Add(dataValue, dataValue?.ToString()); }
		public ValueListItem Add(object dataValue, string displayText) { return Add(new ValueListItem(dataValue, displayText)); }
		public new ValueListItem Add(ValueListItem item) { item.ValueList = owner; base.Add(item); return item; }
		public void AddRange(ValueListItem[] items) { foreach (ValueListItem i in items) Add(i); }
		public ValueListItem ValueListItemFromDataValue(object dataValue) { foreach (ValueListItem i in this) if (Equals(i.DataValue, dataValue)) return i; return null; }
		protected override void OnChanged() { for (int i = 0; i < Count; i++) this[i].Index = i; Changed?.Invoke(this, EventArgs.Empty); }
		internal void Sort(ValueListSortStyle style)
		{
			if (style == ValueListSortStyle.None) return;
			Comparison<ValueListItem> cmp;
			if (style == ValueListSortStyle.AscendingByValue || style == ValueListSortStyle.DescendingByValue)
				cmp = (a, b) => Comparer.Default.Compare(a.DataValue, b.DataValue);
			else
				cmp = (a, b) => string.Compare(a.DisplayText, b.DisplayText, StringComparison.CurrentCultureIgnoreCase);
			items.Sort(cmp);
			if (style == ValueListSortStyle.Descending || style == ValueListSortStyle.DescendingByValue) items.Reverse();
			OnChanged();
		}
	}

	public interface IValueList { }

	public class ValueList : Infragistics.Shared.KeyedSubObjectBase, IValueList
	{
		public ValueList() { ValueListItems.owner = this; }
		public ValueList(string key) : this() { Key = key; }
		public ValueList(int id) : this() { }
		public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
		public ValueListSortStyle SortStyle { get { return sortStyle; } set { sortStyle = value; ValueListItems.Sort(value); } }
		ValueListSortStyle sortStyle;
		public int SelectedIndex { get; set; } = -1;
		/// <summary>The selected item; set with an item or with the data value of one.</summary>
		public object SelectedItem { get { return SelectedIndex >= 0 && SelectedIndex < ValueListItems.Count ? ValueListItems[SelectedIndex] : null; } set { ValueListItem item = value as ValueListItem ?? (value == null ? null : FindByDataValue(value)); SelectedIndex = item == null ? -1 : ValueListItems.IndexOf(item); } }
		public ValueListItem FindByDataValue(object dataValue) { return ValueListItems.ValueListItemFromDataValue(dataValue); }
		public void ResetValueListItems() { ValueListItems.Clear(); }
		public Appearance Appearance { get; } = new Appearance();
		public string DisplayText(object dataValue) { ValueListItem i = ValueListItems.ValueListItemFromDataValue(dataValue); return i?.DisplayText; }
		public object GetValue(string text, ref int index)
		{
			for (int i = 0; i < ValueListItems.Count; i++)
				if (ValueListItems[i].DisplayText == text) { index = i; return ValueListItems[i].DataValue; }
			index = -1; return null;
		}
	}

	public class ValueListsCollection : Infragistics.Shared.KeyedSubObjectsCollectionBase<ValueList>
	{
		public ValueList Add(string key) { ValueList v = new ValueList(key); base.Add(v); return v; }
	}

	// The element tree of a control: the stand-ins keep one element a control with its bounds.
	public class UIElement
	{
		public IToolTipItem ToolTipItem { get; set; }
		readonly List<UIElement> children = new List<UIElement>();
		readonly object context;
		public UIElement(UIElement parent, object context, Control control, Rectangle rect)
		{
			Parent = parent; this.context = context; Control = control; Rect = rect;
			parent?.children.Add(this);
		}
		public UIElement Parent { get; }
		public Control Control { get; }
		public Rectangle Rect { get; set; }
		/// <summary>
		/// Gives the whole Rect here, unlike Infragistics, where this rectangle excludes the
		/// element's border.
		/// </summary>
		public Rectangle RectInsideBorders { get { return Rect; } }
		public IList<UIElement> ChildElements { get { return children; } }
		public virtual object GetContext() { return context; }
		public object GetContext(Type type) { for (UIElement e = this; e != null; e = e.Parent) { object c = e.GetContext(); if (c != null && type.IsInstanceOfType(c)) return c; } return null; }
		public UIElement GetAncestor(Type type) { for (UIElement e = Parent; e != null; e = e.Parent) if (type.IsInstanceOfType(e)) return e; return null; }
		public UIElement GetDescendant(Type type)
		{
			foreach (UIElement c in children) { if (type.IsInstanceOfType(c)) return c; UIElement d = c.GetDescendant(type); if (d != null) return d; }
			return null;
		}
		public virtual UIElement ElementFromPoint(Point p)
		{
			if (!Rect.Contains(p)) return null;
			foreach (UIElement c in children) { UIElement d = c.ElementFromPoint(p); if (d != null) return d; }
			return this;
		}
		/// <summary>
		/// Always null in this stub, unlike Infragistics, which reports the element the mouse last
		/// entered.
		/// </summary>
		public virtual UIElement LastElementEntered { get { return null; } }
		public object SelectableItem { get { for (UIElement e = this; e != null; e = e.Parent) { object c = e.GetContext(); if (c != null && !(c is Control)) return c; } return null; } }
		public bool Contains(Point p) { return Rect.Contains(p); }
	}

	public class TextUIElement : UIElement
	{
		public TextUIElement(UIElement parent, string text) : base(parent, null, parent?.Control, parent?.Rect ?? Rectangle.Empty) { Text = text; }
		public string Text { get; set; }
	}

	public class EditorWithTextDisplayTextUIElement : TextUIElement
	{
		public EditorWithTextDisplayTextUIElement(UIElement parent, string text) : base(parent, text) { }
	}

	public class ImageUIElement : UIElement
	{
		public ImageUIElement(UIElement parent, Image image) : base(parent, null, parent?.Control, parent?.Rect ?? Rectangle.Empty) { Image = image; }
		public Image Image { get; set; }
	}

	public struct UIElementDrawParams
	{
		public UIElementDrawParams(UIElement element, Graphics graphics, AppearanceData appearance)
		{
			Element = element; Graphics = graphics; AppearanceData = appearance;
		}
		public UIElement Element { get; }
		public Graphics Graphics { get; }
		public AppearanceData AppearanceData { get; set; }
		/// <summary>
		/// The state argument is ignored here: every call fills a small black triangle, unlike
		/// Infragistics, which draws the indicator to match the button state.
		/// </summary>
		public void DrawArrowIndicator(ScrollButton direction, Rectangle rect, UIElementButtonState state)
		{
			if (Graphics == null) return;
			Point c = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			Point[] pts = direction == ScrollButton.Right
				? new[] { new Point(c.X - 2, c.Y - 4), new Point(c.X + 2, c.Y), new Point(c.X - 2, c.Y + 4) }
				: direction == ScrollButton.Left
					? new[] { new Point(c.X + 2, c.Y - 4), new Point(c.X - 2, c.Y), new Point(c.X + 2, c.Y + 4) }
					: direction == ScrollButton.Up
						? new[] { new Point(c.X - 4, c.Y + 2), new Point(c.X, c.Y - 2), new Point(c.X + 4, c.Y + 2) }
						: new[] { new Point(c.X - 4, c.Y - 2), new Point(c.X, c.Y + 2), new Point(c.X + 4, c.Y - 2) };
			Graphics.FillPolygon(Brushes.Black, pts);
		}
	}

	public struct AppearanceData
	{
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Color BorderColor { get; set; }
	}

	public interface IUIElementDrawFilter
	{
		DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
		bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
	}

	// Supplies a tool tip for an element.
	public interface IToolTipItem
	{
		ToolTipInfo GetToolTipInfo(Point mousePosition, UIElement element, UIElement previousToolTipElement, ToolTipInfo toolTipInfoDefault);
	}

	public class CheckIndicatorUIElement : UIElement
	{
		public CheckIndicatorUIElement(UIElement parent, object context, Rectangle rect) : base(parent, context, parent?.Control, rect) { }
		public CheckState CheckState { get; set; }
	}

	public interface IUIElementCreationFilter
	{
		void AfterCreateChildElements(UIElement parent);
		bool BeforeCreateChildElements(UIElement parent);
	}

	public class ToolTipInfo
	{
		public string ToolTipText { get; set; }
		public string ToolTipTitle { get; set; }
		public ToolTipImage ToolTipImage { get; set; }
		public DefaultableBoolean Enabled { get; set; }
	}

	// Shows a format string chooser; here it keeps the format the caller sets.
	public class FormatProviderEditor { }

	// Settings an editor takes from its owner: the data type and the value list it offers.
	public class DefaultEditorOwnerSettings
	{
		public Type DataType { get; set; } = typeof(string);
		public ValueList ValueList { get; set; }
		public string MaskInput { get; set; }
		public string Format { get; set; }
	}

	public class DefaultEditorOwner
	{
		public DefaultEditorOwner() : this(new DefaultEditorOwnerSettings()) { }
		public DefaultEditorOwner(DefaultEditorOwnerSettings settings) { Settings = settings ?? new DefaultEditorOwnerSettings(); }
		public DefaultEditorOwnerSettings Settings { get; }
	}

	// Editors used inside grid cells; they carry their owner's settings and their buttons.
	public class EmbeddableEditorBase
	{
		public EmbeddableEditorBase() : this(null) { }
		public EmbeddableEditorBase(DefaultEditorOwner owner) { DefaultOwner = owner ?? new DefaultEditorOwner(); }
		public DefaultEditorOwner DefaultOwner { get; }
		public Infragistics.Win.UltraWinEditors.EditorButtonsCollection ButtonsRight { get; } = new Infragistics.Win.UltraWinEditors.EditorButtonsCollection();
		public Infragistics.Win.UltraWinEditors.EditorButtonsCollection ButtonsLeft { get; } = new Infragistics.Win.UltraWinEditors.EditorButtonsCollection();
		public void CloseUp() { foreach (Infragistics.Win.UltraWinEditors.EditorButton b in ButtonsRight) (b as Infragistics.Win.UltraWinEditors.DropDownEditorButton)?.CloseUp(); }
	}

	public class EditorWithText : EmbeddableEditorBase
	{
		public EditorWithText() { }
		public EditorWithText(DefaultEditorOwner owner) : base(owner) { }
	}

	public class EditorWithCombo : EditorWithText
	{
		public EditorWithCombo() { }
		public EditorWithCombo(DefaultEditorOwner owner) : base(owner) { }
	}

	public class EditorWithMask : EditorWithText
	{
		public EditorWithMask() { }
		public EditorWithMask(DefaultEditorOwner owner) : base(owner) { }
	}

	public class OptionSetEditor : EmbeddableEditorBase
	{
		public OptionSetEditor() { }
		public OptionSetEditor(DefaultEditorOwner owner) : base(owner) { }
	}

	public class CheckEditor : EmbeddableEditorBase
	{
		public CheckEditor() { }
		public CheckEditor(DefaultEditorOwner owner) : base(owner) { }
	}

	// The text box the editors edit in.
	public class EmbeddableTextBoxWithUIPermissions : TextBox { }

	// Resolves a data source and member to its list and the properties of the list's items.
	internal static class DataSourceHelper
	{
		public static IList GetList(object dataSource, string dataMember)
		{
			if (dataSource is System.Data.DataSet ds)
			{
				if (ds.Tables.Count == 0) return null;
				string table = string.IsNullOrEmpty(dataMember) ? null : dataMember.Split('.')[0];
				return (table != null && ds.Tables.Contains(table) ? ds.Tables[table] : ds.Tables[0]).DefaultView;
			}
			if (dataSource is IListSource ls) return ls.GetList();
			return dataSource as IList;
		}

		public static PropertyDescriptorCollection GetProperties(IList list)
		{
			if (list == null) return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
			if (list is ITypedList tl) return tl.GetItemProperties(null);
			Type t = null;
			foreach (Type i in list.GetType().GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)) t = i.GetGenericArguments()[0];
			if (t == null || t == typeof(object)) t = list.Count > 0 && list[0] != null ? list[0].GetType() : null;
			return t == null ? new PropertyDescriptorCollection(new PropertyDescriptor[0]) : TypeDescriptor.GetProperties(t);
		}
	}
}
