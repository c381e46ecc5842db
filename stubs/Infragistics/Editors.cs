// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinEditors, UltraWinMaskedEdit):
// editors built on the matching Windows Forms controls; they hold and show their values and raise ValueChanged.
using System;
using System.ComponentModel;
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
	}

	public class EditorButtonsCollection : Infragistics.Shared.KeyedSubObjectsCollectionBase<EditorButton>
	{
		public EditorButton Add(string key) { EditorButton b = new EditorButton(key); base.Add(b); return b; }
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

	// Editor over a TextBox; buttons are kept and their clicks can be raised by the owner.
	public class UltraTextEditor : TextBox
	{
		public UltraTextEditor() { Appearance = new Appearance(); }
		Appearance appearance;
		public Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); if (IsHandleCreated) appearance.ApplyTo(this); } }
		public EditorButtonsCollection ButtonsRight { get; } = new EditorButtonsCollection();
		public EditorButtonsCollection ButtonsLeft { get; } = new EditorButtonsCollection();
		public bool AlwaysInEditMode { get; set; }
		public bool IsInEditMode { get { return Focused; } }
		public string NullText { get; set; }
		public new UIElementBorderStyle BorderStyle { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		public bool UseAppStyling { get; set; } = true;
		public ScrollBars Scrollbars { get { return ScrollBars; } set { ScrollBars = value; } }
		public object Value { get { return Text; } set { Text = value == null || value is DBNull ? "" : value.ToString(); } }
		public event EventHandler ValueChanged;
		public event EditorButtonEventHandler EditorButtonClick;
		public event BeforeEditorButtonDropDownEventHandler BeforeEditorButtonDropDown;
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); ValueChanged?.Invoke(this, EventArgs.Empty); }
		protected override void OnCreateControl() { base.OnCreateControl(); appearance.ApplyTo(this); }
		public void PerformEditorButtonClick(EditorButton button) { EditorButtonClick?.Invoke(this, new EditorButtonEventArgs(button, null)); }
		public bool PerformBeforeDropDown(EditorButton button)
		{
			BeforeEditorButtonDropDownEventArgs e = new BeforeEditorButtonDropDownEventArgs(button, null);
			BeforeEditorButtonDropDown?.Invoke(this, e);
			return !e.Cancel;
		}
	}

	public abstract class TextEditorControlBase : UltraTextEditor { }

	// Combo editor: its Items are a ValueList whose items are shown in the ComboBox.
	public class UltraComboEditor : ComboBox
	{
		readonly ValueList valueList = new ValueList();
		bool syncing;
		public UltraComboEditor()
		{
			Appearance = new Appearance();
			valueList.ValueListItems.Changed += (s, e) => SyncItems();
			base.DropDownStyle = ComboBoxStyle.DropDown;
		}
		Appearance appearance;
		public Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); } }
		public new ValueListItemsCollection Items { get { return valueList.ValueListItems; } }
		public ValueList ValueList { get { return valueList; } }
		public new ValueListItem SelectedItem
		{
			get { return base.SelectedIndex >= 0 && base.SelectedIndex < Items.Count ? Items[base.SelectedIndex] : null; }
			set { base.SelectedIndex = value == null ? -1 : Items.IndexOf(value); }
		}
		public new DropDownStyle DropDownStyle
		{
			get { return base.DropDownStyle == ComboBoxStyle.DropDownList ? Infragistics.Win.DropDownStyle.DropDownList : Infragistics.Win.DropDownStyle.DropDown; }
			set { base.DropDownStyle = value == Infragistics.Win.DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
		}
		public new AutoCompleteMode AutoCompleteMode { get; set; }
		public ValueListSortStyle SortStyle { get { return valueList.SortStyle; } set { valueList.SortStyle = value; } }
		public string NullText { get; set; }
		public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }
		public bool ReadOnly { get { return !Enabled; } set { Enabled = !value; } }
		public bool AlwaysInEditMode { get; set; }
		public ImageList ImageList { get; set; }
		public bool UseAppStyling { get; set; } = true;
		public DefaultableBoolean UseOsThemes { get; set; }
		public string DisplayMember2 { get; set; }
		public bool IsInEditMode { get { return Focused; } }

		// The data value of the selected item, or the typed text when nothing matches.
		public object Value
		{
			get { ValueListItem i = SelectedItem; return i != null ? i.DataValue : (string.IsNullOrEmpty(base.Text) ? null : base.Text); }
			set
			{
				ValueListItem i = Items.ValueListItemFromDataValue(value);
				if (i != null) SelectedItem = i;
				else { base.SelectedIndex = -1; base.Text = value == null || value is DBNull ? "" : value.ToString(); }
			}
		}

		public event EventHandler ValueChanged;
		public event EventHandler SelectionChanged;
		public event CancelEventHandler BeforeDropDown;
		public event EventHandler AfterDropDown;
		public event EventHandler AfterCloseUp;

		void SyncItems()
		{
			syncing = true;
			object sel = Value;
			base.Items.Clear();
			foreach (ValueListItem i in Items) base.Items.Add(i);
			ValueListItem again = sel == null ? null : Items.ValueListItemFromDataValue(sel);
			if (again != null) base.SelectedIndex = again.Index;
			syncing = false;
		}
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (syncing) return;
			SelectionChanged?.Invoke(this, EventArgs.Empty);
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
		protected override void OnTextUpdate(EventArgs e) { base.OnTextUpdate(e); ValueChanged?.Invoke(this, EventArgs.Empty); }
		protected override void OnDropDown(EventArgs e)
		{
			CancelEventArgs c = new CancelEventArgs();
			BeforeDropDown?.Invoke(this, c);
			base.OnDropDown(e);
			AfterDropDown?.Invoke(this, EventArgs.Empty);
		}
		protected override void OnDropDownClosed(EventArgs e) { base.OnDropDownClosed(e); AfterCloseUp?.Invoke(this, EventArgs.Empty); }
		protected override void OnCreateControl() { base.OnCreateControl(); appearance.ApplyTo(this); }
	}

	public class UltraCheckEditor : CheckBox
	{
		public UltraCheckEditor() { Appearance = new Appearance(); }
		Appearance appearance;
		public new Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); } }
		public EditCheckStyle Style { get { return style; } set { style = value; base.Appearance = value == EditCheckStyle.Button ? System.Windows.Forms.Appearance.Button : System.Windows.Forms.Appearance.Normal; } }
		EditCheckStyle style;
		public UIElementButtonStyle ButtonStyle { get; set; }
		public Color BackColorInternal { get { return BackColor; } set { BackColor = value; } }
		public bool UseAppStyling { get; set; } = true;
		public DefaultableBoolean UseOsThemes { get; set; }
		public object Value { get { return Checked; } set { Checked = value is bool b && b; } }
		public event EventHandler ValueChanged;
		protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); ValueChanged?.Invoke(this, EventArgs.Empty); }
		protected override void OnCreateControl()
		{
			base.OnCreateControl(); appearance.ApplyTo(this);
			if (appearance.Image is Image img) Image = img;
		}
	}

	// Date editor over a DateTimePicker; Value is null/DBNull when the editor is empty and Nullable.
	public class UltraDateTimeEditor : DateTimePicker
	{
		bool isNull;
		public UltraDateTimeEditor() { Format = DateTimePickerFormat.Short; }
		public Appearance Appearance { get; set; } = new Appearance();
		public bool Nullable { get; set; } = true;
		public string NullText { get; set; }
		public string MaskInput { get; set; }
		public string FormatString { get { return formatString; } set { formatString = value; if (string.IsNullOrEmpty(value)) Format = DateTimePickerFormat.Short; else { Format = DateTimePickerFormat.Custom; CustomFormat = value == "g" ? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern : value; } } }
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
				if (value == null || value is DBNull) { isNull = Nullable; if (isNull) OnValueChanged(EventArgs.Empty); }
				else { isNull = false; base.Value = Clamp(Convert.ToDateTime(value)); }
			}
		}
		public event BeforeEditorButtonDropDownEventHandler BeforeEditorButtonDropDown;
		DateTime Clamp(DateTime d) { return d < MinDate ? MinDate : d > MaxDate ? MaxDate : d; }
		protected override void OnDropDown(EventArgs e)
		{
			BeforeEditorButtonDropDown?.Invoke(this, new BeforeEditorButtonDropDownEventArgs(null, null));
			base.OnDropDown(e);
		}
	}

	public enum NumericType { Integer, Double, Decimal }

	public class UltraNumericEditor : NumericUpDown
	{
		public UltraNumericEditor() { Minimum = int.MinValue; Maximum = int.MaxValue; }
		public Appearance Appearance { get; set; } = new Appearance();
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
			set { decimal d = value == null || value is DBNull ? 0 : Convert.ToDecimal(value); base.Value = Math.Max(Minimum, Math.Min(Maximum, d)); }
		}
	}

	// A set of option buttons, one per item of its value list.
	public class UltraOptionSet : Panel
	{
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
		public bool UseAppStyling { get; set; } = true;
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
		public bool UseAppStyling { get; set; } = true;
	}

	// A colour chooser: a button that shows the colour and opens a ColorDialog.
	public class UltraColorPicker : Button
	{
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

	public class UltraMaskedEdit : MaskedTextBox
	{
		public Appearance Appearance { get; set; } = new Appearance();
		public string InputMask { get { return Mask; } set { Mask = value; } }
		public MaskedEditTabNavigation TabNavigation { get; set; }
		public MaskMode DataMode { get; set; }
		public MaskMode DisplayMode { get; set; }
		public object Value { get { return Text; } set { Text = value?.ToString(); } }
		public event EventHandler ValueChanged;
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); ValueChanged?.Invoke(this, EventArgs.Empty); }
	}
}
