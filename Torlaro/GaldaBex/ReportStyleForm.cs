/*
 * Lets the user pick one of a fixed set of named styles and applies its font name, size and
 * colours to report fields in the attached designer. The constructor builds the list and the two
 * buttons; a double-click and Apply both run Apply, which does nothing until Designer has been
 * set. Apply works on the designer's selected fields, or on every report field when nothing is
 * selected. It saves an undo state before changing them, refreshes the designer and then records
 * the chosen style's name on the owning form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Report;
using C1.Win.C1ReportDesigner;

namespace GaldaBex
{
	/// <summary>
	/// Report styles: a named set of font and colours, applied to the selected fields of the designer
	/// (or to every field of the report when none is selected).
	/// </summary>
	public class ReportStyleForm : Form
	{
		private class Style
		{
			public string Name;
			public string FontName;
			public float FontSize;
			public Color ForeColor;
			public Color BackColor;

			public Style(string name, string fontName, float fontSize, Color foreColor, Color backColor)
			{
				Name = name;
				FontName = fontName;
				FontSize = fontSize;
				ForeColor = foreColor;
				BackColor = backColor;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// The list shows these through Style.ToString, so each entry appears under its Name;
		/// Transparent is the back colour of every style here except the shaded ones.
		/// </summary>
		private static readonly Style[] s_styles =
		{
			new Style("Standard", "Arial", 9f, Color.Black, Color.Transparent),
			new Style("Compact", "Tahoma", 8f, Color.Black, Color.Transparent),
			new Style("Corporate", "Segoe UI", 9f, Color.Navy, Color.Transparent),
			new Style("Shaded", "Arial", 9f, Color.Black, Color.Gainsboro),
			new Style("Bold Header", "Arial", 11f, Color.White, Color.SteelBlue),
		};

		private readonly ReportDesignerForm _owner;
		private readonly ListBox _list = new ListBox();

		public ReportStyleForm(ReportDesignerForm owner)
		{
			_owner = owner;
			Text = "Styles";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 220);
			_list.SetBounds(12, 12, 276, 160);
			_list.Items.AddRange(s_styles);
			// Index 0 (Standard) is preselected, so Apply has a style even before the user clicks
			// the list.
			_list.SelectedIndex = 0;
			_list.DoubleClick += delegate { Apply(); };
			Button apply = new Button();
			apply.Text = "&Apply";
			apply.SetBounds(132, 185, 75, 23);
			apply.Click += delegate { Apply(); };
			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.Cancel;
			close.SetBounds(213, 185, 75, 23);
			Controls.AddRange(new Control[] { _list, apply, close });
			CancelButton = close;
		}

		public C1ReportDesigner Designer { get; set; }

		private void Apply()
		{
			// SelectedItem can be null when the selection is cleared, and Designer is only
			// assigned after construction, so all three are checked before any field changes.
			Style style = _list.SelectedItem as Style;
			if (style == null || Designer == null || Designer.Report == null)
				return;
			Field[] fields = Designer.SelectedFields;
			if (fields == null || fields.Length == 0)
			{
				// With no selection the style goes to every field: the report's field collection
				// is copied into an array, so one loop serves both cases.
				fields = new Field[Designer.Report.Fields.Count];
				for (int i = 0; i < fields.Length; i++)
					fields[i] = Designer.Report.Fields[i];
			}
			// The snapshot is taken before any field changes, so a single undo reverts the whole
			// style.
			Designer.UndoStack.SaveState();
			foreach (Field field in fields)
			{
				// Name and Size are set on each field's existing Font object rather than by
				// assigning a new font.
				field.Font.Name = style.FontName;
				field.Font.Size = style.FontSize;
				field.ForeColor = style.ForeColor;
				field.BackColor = style.BackColor;
			}
			Designer.Refresh();
			// Stores the applied style's name on the owning designer form.
			_owner._defaultStyleName = style.Name;
		}
	}
}
