// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinEditors, UltraWinMaskedEdit):
// editors built on the matching Windows Forms controls; they hold and show their values and raise ValueChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
	public class EditorButton : Infragistics.Shared.KeyedSubObjectBase
	{
		public EditorButton() { }
		public EditorButton(string key) { Key = key; }
		public string Text { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public Appearance Appearance { get; set; } = new Appearance();
		public UIElementButtonStyle ButtonStyle { get; set; }
		public int Width { get; set; }
	}

	public class DropDownEditorButton : EditorButton
	{
		public DropDownEditorButton() { }
		public DropDownEditorButton(string key) : base(key) { }
		public Control Control { get; set; }
		public event BeforeEditorButtonDropDownEventHandler BeforeDropDown;
		public event EventHandler AfterCloseUp;
		public bool IsDroppedDown { get; private set; }
		ToolStripDropDown dropDown;
		// Shows the button's control in a drop down under the owning editor.
		public void DropDown(Control owner) { DropDown(owner, new Rectangle(0, 0, owner.Width, owner.Height)); }
		public void DropDown(Control owner, Rectangle under)
		{
			BeforeEditorButtonDropDownEventArgs e = new BeforeEditorButtonDropDownEventArgs(this, null);
			BeforeDropDown?.Invoke(this, e);
			if (e.Cancel || Control == null) return;
			dropDown = new ToolStripDropDown();
			dropDown.Items.Add(new ToolStripControlHost(Control) { AutoSize = false, Size = Control.Size });
			dropDown.Closed += (s, a) => { IsDroppedDown = false; AfterCloseUp?.Invoke(this, EventArgs.Empty); };
			IsDroppedDown = true;
			dropDown.Show(owner, new Point(under.Left, under.Bottom));
		}
		public void CloseUp() { dropDown?.Close(); }
	}

	public class EditorButtonsCollection : Infragistics.Shared.KeyedSubObjectsCollectionBase<EditorButton>
	{
		internal Action Changed;
		public EditorButton Add(string key) { EditorButton b = new EditorButton(key); base.Add(b); return b; }
		public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) base.Add(b); }
		protected override void OnChanged() { Changed?.Invoke(); }
	}

	public class EditorButtonEventArgs : EventArgs
	{
		public EditorButtonEventArgs(EditorButton button, object context) { Button = button; Context = context; }
		public EditorButton Button { get; }
		public object Context { get; }
	}
	public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

	public class BeforeEditorButtonDropDownEventArgs : CancelEventArgs
	{
		public BeforeEditorButtonDropDownEventArgs(EditorButton button, object context) { Button = button; Context = context; }
		public EditorButton Button { get; }
		public object Context { get; }
	}
	public delegate void BeforeEditorButtonDropDownEventHandler(object sender, BeforeEditorButtonDropDownEventArgs e);

	// Base of the text and combo editors: hosts the Windows Forms box that does the editing, with the
	// editor buttons beside it; forwards the box's keyboard and mouse events as its own.
	public abstract class TextEditorControlBase : Control, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly List<Button> shownButtons = new List<Button>();
		Appearance appearance = new Appearance();
		protected TextEditorControlBase(Control box)
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			Box = box;
			box.Dock = DockStyle.Fill;
			box.KeyDown += (s, e) => OnKeyDown(e);
			box.KeyUp += (s, e) => OnKeyUp(e);
			box.KeyPress += (s, e) => OnKeyPress(e);
			box.TextChanged += (s, e) => OnTextChanged(e);
			box.Click += (s, e) => OnClick(e);
			box.DoubleClick += (s, e) => OnDoubleClick(e);
			box.MouseDown += (s, e) => OnMouseDown(e);
			box.MouseUp += (s, e) => OnMouseUp(e);
			box.MouseEnter += (s, e) => OnMouseEnter(e);
			box.MouseLeave += (s, e) => OnMouseLeave(e);
			Controls.Add(box);
			ButtonsRight.Changed = RebuildButtons;
			ButtonsLeft.Changed = RebuildButtons;
			Size = new Size(100, 21);
		}
		internal Control Box { get; }
		public Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); if (IsHandleCreated) appearance.ApplyTo(Box); } }
		public EditorButtonsCollection ButtonsRight { get; } = new EditorButtonsCollection();
		public EditorButtonsCollection ButtonsLeft { get; } = new EditorButtonsCollection();
		public bool AlwaysInEditMode { get; set; }
		public bool IsInEditMode { get { return ContainsFocus; } }
		/// <summary>
		/// NullText is stored but never shown in this stub, whereas Infragistics displays it when
		/// the editor's value is null.
		/// </summary>
		public string NullText { get; set; }
		public UIElementBorderStyle BorderStyle { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		public ImageList ImageList { get; set; }
		public override string Text { get { return Box != null ? Box.Text : string.Empty; } set { Box.Text = value; } }
		public abstract bool ReadOnly { get; set; }
		public abstract int SelectionStart { get; set; }
		public abstract int SelectionLength { get; set; }
		public abstract object Value { get; set; }
		public event EventHandler ValueChanged;
		public event EditorButtonEventHandler EditorButtonClick;
		public event BeforeEditorButtonDropDownEventHandler BeforeEditorButtonDropDown;
		protected void OnValueChanged() { ValueChanged?.Invoke(this, EventArgs.Empty); }
		public void SelectAll() { SelectionStart = 0; SelectionLength = Text.Length; }
		public void Select(int start, int length) { Box.Focus(); SelectionStart = start; SelectionLength = length; }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Box.Focus(); }
		protected override void OnCreateControl() { base.OnCreateControl(); appearance.ApplyTo(Box); }

		void RebuildButtons()
		{
			foreach (Button b in shownButtons) { Controls.Remove(b); b.Dispose(); }
			shownButtons.Clear();
			foreach (EditorButton eb in ButtonsRight.Concat(ButtonsLeft))
			{
				if (!eb.Visible) continue;
				EditorButton cur = eb;
				Button b = new Button { Text = string.IsNullOrEmpty(eb.Text) ? (eb is DropDownEditorButton ? "▾" : "…") : eb.Text, Width = eb.Width > 0 ? eb.Width : 22, Dock = ButtonsLeft.Contains(eb) ? DockStyle.Left : DockStyle.Right, Enabled = eb.Enabled, TabStop = false };
				if (eb.Appearance.Image is Image img) { b.Image = img; b.Text = ""; }
				b.Click += (s, e) =>
				{
					if (cur is DropDownEditorButton dd)
					{
						BeforeEditorButtonDropDownEventArgs a = new BeforeEditorButtonDropDownEventArgs(dd, null);
						BeforeEditorButtonDropDown?.Invoke(this, a);
						if (!a.Cancel) dd.DropDown(this);
					}
					else EditorButtonClick?.Invoke(this, new EditorButtonEventArgs(cur, null));
				};
				shownButtons.Add(b);
				Controls.Add(b);
			}
			Box.BringToFront();
		}
	}

	// Editor over a TextBox.
	public class UltraTextEditor : TextEditorControlBase
	{
		readonly TextBox box;
		public UltraTextEditor() : this(new EmbeddableTextBoxWithUIPermissions()) { }
		UltraTextEditor(TextBox box) : base(box) { this.box = box; box.TextChanged += (s, e) => OnValueChanged(); }
		public override bool ReadOnly { get { return box.ReadOnly; } set { box.ReadOnly = value; } }
		public bool Multiline { get { return box.Multiline; } set { box.Multiline = value; } }
		public bool AcceptsReturn { get { return box.AcceptsReturn; } set { box.AcceptsReturn = value; } }
		public bool AcceptsTab { get { return box.AcceptsTab; } set { box.AcceptsTab = value; } }
		public bool WordWrap { get { return box.WordWrap; } set { box.WordWrap = value; } }
		public char PasswordChar { get { return box.PasswordChar; } set { box.PasswordChar = value; } }
		public int MaxLength { get { return box.MaxLength; } set { box.MaxLength = value; } }
		public CharacterCasing CharacterCasing { get { return box.CharacterCasing; } set { box.CharacterCasing = value; } }
		public ScrollBars Scrollbars { get { return box.ScrollBars; } set { box.ScrollBars = value; } }
		public override int SelectionStart { get { return box.SelectionStart; } set { box.SelectionStart = value; } }
		public override int SelectionLength { get { return box.SelectionLength; } set { box.SelectionLength = value; } }
		public string SelectedText { get { return box.SelectedText; } set { box.SelectedText = value; } }
		public override object Value { get { return box.Text; } set { box.Text = value == null || value is DBNull ? "" : value.ToString(); } }
		public void AppendText(string text) { box.AppendText(text); }
		public void ScrollToCaret() { box.ScrollToCaret(); }
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (box != null && !box.Multiline && AutoSize) height = box.PreferredHeight;
			base.SetBoundsCore(x, y, width, height, specified);
		}
	}

	// Combo editor: its Items are a ValueList whose items are shown in the ComboBox.
	public class UltraComboEditor : TextEditorControlBase
	{
		readonly ValueList valueList = new ValueList();
		readonly ComboBox combo;
		bool syncing;
		public UltraComboEditor() : this(new ComboBox()) { }
		UltraComboEditor(ComboBox combo) : base(combo)
		{
			this.combo = combo;
			valueList.ValueListItems.Changed += (s, e) => SyncItems();
			combo.SelectedIndexChanged += (s, e) => { if (syncing) return; SelectionChanged?.Invoke(this, EventArgs.Empty); OnValueChanged(); };
			combo.TextUpdate += (s, e) => OnValueChanged();
			// The CancelEventArgs given to BeforeDropDown is never checked, so setting Cancel does
			// not stop the list from opening here, unlike Infragistics, where it does.
			combo.DropDown += (s, e) => { BeforeDropDown?.Invoke(this, new CancelEventArgs()); AfterDropDown?.Invoke(this, EventArgs.Empty); };
			combo.DropDownClosed += (s, e) => AfterCloseUp?.Invoke(this, EventArgs.Empty);
		}
		public ValueListItemsCollection Items { get { return valueList.ValueListItems; } }
		public ValueList ValueList { get { return valueList; } }
		public int SelectedIndex { get { return combo.SelectedIndex; } set { combo.SelectedIndex = value >= 0 && value < combo.Items.Count ? value : -1; } }
		public ValueListItem SelectedItem
		{
			get { return combo.SelectedIndex >= 0 && combo.SelectedIndex < Items.Count ? Items[combo.SelectedIndex] : null; }
			set { combo.SelectedIndex = value == null ? -1 : Items.IndexOf(value); }
		}
		public DropDownStyle DropDownStyle
		{
			get { return combo.DropDownStyle == ComboBoxStyle.DropDownList ? Infragistics.Win.DropDownStyle.DropDownList : Infragistics.Win.DropDownStyle.DropDown; }
			set { combo.DropDownStyle = value == Infragistics.Win.DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
		}
		/// <summary>
		/// AutoCompleteMode is stored but never passed to the ComboBox, so this stub does no
		/// auto-completion.
		/// </summary>
		public AutoCompleteMode AutoCompleteMode { get; set; }
		public ValueListSortStyle SortStyle { get { return valueList.SortStyle; } set { valueList.SortStyle = value; } }
		public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }
		/// <summary>
		/// ReadOnly here disables the ComboBox, which also greys it out and blocks focus and the
		/// drop-down, whereas Infragistics keeps a read-only editor enabled and only blocks changes
		/// to its value.
		/// </summary>
		public override bool ReadOnly { get { return !combo.Enabled; } set { combo.Enabled = !value; } }
		public override int SelectionStart { get { return combo.SelectionStart; } set { combo.SelectionStart = value; } }
		public override int SelectionLength { get { return combo.SelectionLength; } set { combo.SelectionLength = value; } }
		public bool IsDroppedDown { get { return combo.DroppedDown; } }
		public void DropDown() { combo.DroppedDown = true; }
		public void CloseUp() { combo.DroppedDown = false; }
		public void BeginUpdate() { combo.BeginUpdate(); }
		public void EndUpdate() { combo.EndUpdate(); }

		// The data value of the selected item, or the typed text when nothing matches.
		public override object Value
		{
			get { ValueListItem i = SelectedItem; return i != null ? i.DataValue : (string.IsNullOrEmpty(combo.Text) ? null : combo.Text); }
			set
			{
				ValueListItem i = Items.ValueListItemFromDataValue(value);
				if (i != null) SelectedItem = i;
				else { combo.SelectedIndex = -1; if (combo.DropDownStyle != ComboBoxStyle.DropDownList) combo.Text = value == null || value is DBNull ? "" : value.ToString(); }
			}
		}

		public event EventHandler SelectionChanged;
		public event CancelEventHandler BeforeDropDown;
		public event EventHandler AfterDropDown;
		public event EventHandler AfterCloseUp;

		void SyncItems()
		{
			syncing = true;
			object sel = SelectedItem?.DataValue;
			combo.Items.Clear();
			foreach (ValueListItem i in Items) combo.Items.Add(i);
			ValueListItem again = sel == null ? null : Items.ValueListItemFromDataValue(sel);
			if (again != null) combo.SelectedIndex = again.Index;
			syncing = false;
		}
	}

	public class UltraCheckEditor : CheckBox, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public UltraCheckEditor() { Appearance = new Appearance(); }
		Appearance appearance;
		public new Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); } }
		public EditCheckStyle Style { get { return style; } set { style = value; base.Appearance = value == EditCheckStyle.Button ? System.Windows.Forms.Appearance.Button : System.Windows.Forms.Appearance.Normal; } }
		EditCheckStyle style;
		public UIElementButtonStyle ButtonStyle { get; set; }
		public Color BackColorInternal { get { return BackColor; } set { BackColor = value; } }
		public DefaultableBoolean UseOsThemes { get; set; }
		public object Value { get { return Checked; } set { Checked = value is bool b && b; } }
		public bool UseMnemonics { get { return UseMnemonic; } set { UseMnemonic = value; } }
		public object CheckedValue { get { return CheckState == CheckState.Indeterminate ? null : (object)Checked; } set { if (value == null || value is DBNull) CheckState = CheckState.Indeterminate; else Checked = Convert.ToBoolean(value); } }
		public event EventHandler ValueChanged;
		protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); ValueChanged?.Invoke(this, EventArgs.Empty); }
		protected override void OnCreateControl()
		{
			base.OnCreateControl(); appearance.ApplyTo(this);
			if (appearance.Image is Image img) Image = img;
		}
	}

	// Date editor over a DateTimePicker; Value is null/DBNull when the editor is empty and Nullable.
	public class UltraDateTimeEditor : DateTimePicker, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		bool isNull;
		public UltraDateTimeEditor() { Format = DateTimePickerFormat.Short; }
		public Appearance Appearance { get; set; } = new Appearance();
		public bool Nullable { get; set; } = true;
		public string NullText { get; set; }
		/// <summary>
		/// MaskInput, NullText and PromptChar are stored but not applied to the picker in this
		/// stub, which uses the picker's own formatting, whereas Infragistics uses them for input
		/// and for showing an empty value.
		/// </summary>
		public string MaskInput { get; set; }
		public string FormatString
		{
			get { return formatString; }
			set
			{
				formatString = value;
				// One letter is a standard .NET date format; anything longer is a custom pattern.
				System.Globalization.DateTimeFormatInfo f = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
				string pattern = value == "d" ? f.ShortDatePattern : value == "D" ? f.LongDatePattern : value == "t" ? f.ShortTimePattern : value == "T" ? f.LongTimePattern
					: value == "g" ? f.ShortDatePattern + " " + f.ShortTimePattern : value == "G" ? f.ShortDatePattern + " " + f.LongTimePattern
					: value == "f" ? f.LongDatePattern + " " + f.ShortTimePattern : value == "F" ? f.FullDateTimePattern : value;
				if (string.IsNullOrEmpty(pattern)) Format = DateTimePickerFormat.Short;
				else { Format = DateTimePickerFormat.Custom; CustomFormat = pattern; }
			}
		}
		string formatString;
		public char PromptChar { get; set; } = '_';
		public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }
		public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }
		public bool SpinWrap { get; set; }
		public bool IsInEditMode { get { return Focused; } }
		public bool AlwaysInEditMode { get; set; }
		public bool ReadOnly { get { return !Enabled; } set { Enabled = !value; } }
		public Infragistics.Win.UltraWinMaskedEdit.MaskedEditTabNavigation TabNavigation { get; set; }
		public DateTime DateTime { get { return base.Value; } set { isNull = false; base.Value = Clamp(value); } }
		public new object Value
		{
			get { return isNull ? null : (object)base.Value; }
			set
			{
				// A null value only sets a flag, so the picker keeps showing its last date while
				// Value reports null, and with Nullable false the call changes nothing.
				// Infragistics shows the editor empty instead.
				if (value == null || value is DBNull) { isNull = Nullable; if (isNull) OnValueChanged(EventArgs.Empty); }
				else { isNull = false; base.Value = Clamp(Convert.ToDateTime(value)); }
			}
		}
		public event BeforeEditorButtonDropDownEventHandler BeforeEditorButtonDropDown;
		DateTime Clamp(DateTime d) { return d < MinDate ? MinDate : d > MaxDate ? MaxDate : d; }
		protected override void OnDropDown(EventArgs e)
		{
			// The args carry no button and Cancel is never checked, so handlers cannot stop the
			// calendar from opening here, unlike Infragistics.
			BeforeEditorButtonDropDown?.Invoke(this, new BeforeEditorButtonDropDownEventArgs(null, null));
			base.OnDropDown(e);
		}
	}

	public enum NumericType { Integer, Double, Decimal }

	public class UltraNumericEditor : NumericUpDown
	{
		public UltraNumericEditor() { Minimum = int.MinValue; Maximum = int.MaxValue; }
		/// <summary>
		/// Appearance is stored but never applied to this control in this stub, whereas in
		/// Infragistics it sets the editor's colours and font.
		/// </summary>
		public Appearance Appearance { get; set; } = new Appearance();
		/// <summary>
		/// Double and Decimal always get two decimal places here, and FormatString, MaskInput and
		/// Nullable are never read, whereas in Infragistics the mask decides the digits shown.
		/// </summary>
		public NumericType NumericType { get { return numericType; } set { numericType = value; DecimalPlaces = value == NumericType.Integer ? 0 : 2; } }
		NumericType numericType;
		public object MinValue { get { return Minimum; } set { Minimum = Convert.ToDecimal(value); } }
		public object MaxValue { get { return Maximum; } set { Maximum = Convert.ToDecimal(value); } }
		public string FormatString { get; set; }
		public string MaskInput { get; set; }
		public char PromptChar { get; set; } = '_';
		public bool AlwaysInEditMode { get; set; }
		public bool Nullable { get; set; }
		public new object Value
		{
			get { return numericType == NumericType.Integer ? (object)(int)base.Value : numericType == NumericType.Double ? (object)(double)base.Value : base.Value; }
			// Null or DBNull becomes 0 and is then clamped into range, whatever Nullable says,
			// whereas Infragistics keeps a null value when Nullable is true. For example, with
			// Minimum 5, assigning null stores 5.
			set { decimal d = value == null || value is DBNull ? 0 : Convert.ToDecimal(value); base.Value = Math.Max(Minimum, Math.Min(Maximum, d)); }
		}
	}

	// A set of option buttons, one per item of its value list.
	public class UltraOptionSet : Panel, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly ValueList valueList = new ValueList();
		int checkedIndex = -1;
		public UltraOptionSet() { valueList.ValueListItems.Changed += (s, e) => Rebuild(); }
		public Appearance Appearance { get; set; } = new Appearance();
		public ValueListItemsCollection Items { get { return valueList.ValueListItems; } }
		public new UIElementBorderStyle BorderStyle { get; set; }
		public int ItemSpacingVertical { get; set; }
		public int ItemSpacingHorizontal { get; set; }
		public Point ItemOrigin { get; set; }
		public Color BackColorInternal { get { return BackColor; } set { BackColor = value; } }
		public int CheckedIndex
		{
			get { return checkedIndex; }
			set
			{
				if (value == checkedIndex) return;
				checkedIndex = value;
				for (int i = 0; i < Controls.Count; i++) ((RadioButton)Controls[i]).Checked = i == value;
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public ValueListItem CheckedItem { get { return checkedIndex >= 0 && checkedIndex < Items.Count ? Items[checkedIndex] : null; } set { CheckedIndex = value == null ? -1 : Items.IndexOf(value); } }
		public object Value
		{
			get { return CheckedItem?.DataValue; }
			set { ValueListItem i = Items.ValueListItemFromDataValue(value); CheckedIndex = i == null ? -1 : i.Index; }
		}
		public event EventHandler ValueChanged;
		void Rebuild()
		{
			Controls.Clear();
			int x = ItemOrigin.X, y = ItemOrigin.Y;
			for (int i = 0; i < Items.Count; i++)
			{
				int index = i;
				RadioButton rb = new RadioButton { Text = Items[i].DisplayText, AutoSize = true, Location = new Point(x, y), Checked = i == checkedIndex };
				rb.CheckedChanged += (s, e) => { if (rb.Checked) CheckedIndex = index; };
				Controls.Add(rb);
				y += rb.PreferredSize.Height + ItemSpacingVertical;
			}
		}
	}

	public class UltraPictureBox : PictureBox
	{
		public Appearance Appearance { get; set; } = new Appearance();
		public Color BorderShadowColor { get; set; }
		public Color ImageTransparentColor { get; set; }
		public new object Image { get { return base.Image; } set { base.Image = value as System.Drawing.Image; } }
		public System.Drawing.Image DefaultImage { get { return defaultImage; } set { defaultImage = value; if (base.Image == null) base.Image = value; } }
		System.Drawing.Image defaultImage;
		public ScaleImage ScaleImage { get { return scaleImage; } set { scaleImage = value; SizeMode = value == ScaleImage.Always ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.CenterImage; } }
		ScaleImage scaleImage;
		public new UIElementBorderStyle BorderStyle { get; set; }
	}

	// A colour chooser: a button that shows the colour and opens a ColorDialog.
	public class UltraColorPicker : Button, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		Color color = Color.Black;
		public Color Color { get { return color; } set { color = value; BackColor = value; ColorChanged?.Invoke(this, EventArgs.Empty); } }
		public object Value { get { return color; } set { if (value is Color c) Color = c; } }
		public event EventHandler ColorChanged;
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			using (ColorDialog d = new ColorDialog { Color = color })
				if (d.ShowDialog(this) == DialogResult.OK) Color = d.Color;
		}
	}
}

namespace Infragistics.Win.UltraWinMaskedEdit
{
	public enum MaskedEditTabNavigation { NextControl, NextSection }
	public enum MaskMode { Raw, IncludeLiterals, IncludePromptChars, IncludeBoth, IncludeLiteralsWithPadding }

}
