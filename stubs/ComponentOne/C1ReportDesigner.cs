// Stand-in for ComponentOne's library (C1.Win.C1ReportDesigner): a design surface that shows a report's sections and fields and lets the user select, place, move, align, copy and undo them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using C1.C1Report;
using Report = C1.C1Report.C1Report;

namespace C1.Win.C1ReportDesigner
{
	public enum AlignOperationEnum
	{
		Lefts, Rights, Tops, Bottoms, HorizontalCenters, VerticalCenters,
		LeftTopToGrid, SizeToGrid, Narrowest, Widest, Shortest, Tallest,
		EqualHorizontalSpacing, IncreaseHorizontalSpacing, DecreaseHorizontalSpacing,
		EqualVerticalSpacing, IncreaseVerticalSpacing, DecreaseVerticalSpacing,
		FormatAsTableRow, BringToFront, SendToBack,
		InFront = BringToFront, Behind = SendToBack
	}

	public delegate void CreateFieldEventHandler(object sender, CreateFieldEventArgs e);

	/// <summary>The user drew a new field: FieldBounds in twips within Section, ClientBounds in designer pixels.</summary>
	public class CreateFieldEventArgs : EventArgs
	{
		internal CreateFieldEventArgs(object createFieldInfo, Section section, Rectangle fieldBounds, Rectangle clientBounds)
		{
			CreateFieldInfo = createFieldInfo;
			Section = section;
			FieldBounds = fieldBounds;
			ClientBounds = clientBounds;
		}
		public object CreateFieldInfo { get; private set; }
		public Section Section { get; private set; }
		public Rectangle FieldBounds { get; private set; }
		public Rectangle ClientBounds { get; private set; }
	}

	/// <summary>What lies under a point: the section, the point within it in twips, and the topmost field there.</summary>
	public class HitTestInfo
	{
		internal HitTestInfo(Section section, double sectionX, double sectionY, Field field)
		{
			Section = section;
			SectionX = sectionX;
			SectionY = sectionY;
			Field = field;
		}
		public Section Section { get; private set; }
		public double SectionX { get; private set; }
		public double SectionY { get; private set; }
		public Field Field { get; private set; }
	}

	public class GridSettings
	{
		internal GridSettings()
		{
			Visible = true;
		}
		public bool Snap { get; set; }
		public bool Visible { get; set; }
		/// <summary>Grid spacing in twips (1/8 inch).</summary>
		internal double Step { get { return 180; } }
	}

	/// <summary>Report states saved before each change, to step back and forth through.</summary>
	public class UndoStack
	{
		private readonly C1ReportDesigner _designer;
		private readonly Stack<string> _undo = new Stack<string>();
		private readonly Stack<string> _redo = new Stack<string>();

		internal UndoStack(C1ReportDesigner designer)
		{
			_designer = designer;
		}

		public bool CanUndo { get { return _undo.Count > 0; } }
		public bool CanRedo { get { return _redo.Count > 0; } }

		public void SaveState()
		{
			if (_designer.Report != null)
			{
				_undo.Push(_designer.Report.ReportDefinition);
				_redo.Clear();
			}
		}

		public void Undo()
		{
			if (CanUndo && _designer.Report != null)
			{
				_redo.Push(_designer.Report.ReportDefinition);
				_designer.Restore(_undo.Pop());
			}
		}

		public void Redo()
		{
			if (CanRedo && _designer.Report != null)
			{
				_undo.Push(_designer.Report.ReportDefinition);
				_designer.Restore(_redo.Pop());
			}
		}

		public void Clear()
		{
			_undo.Clear();
			_redo.Clear();
		}
	}

	/// <summary>Cuts, copies and pastes the selected fields through the clipboard.</summary>
	public class ClipboardHandler
	{
		private const string Format = "C1ReportDesignerFields";
		private readonly C1ReportDesigner _designer;

		internal ClipboardHandler(C1ReportDesigner designer)
		{
			_designer = designer;
		}

		public bool CanCut { get { return _designer.SelectedFieldCount > 0; } }
		public bool CanPaste { get { return _designer.Report != null && Clipboard.ContainsData(Format); } }

		public void Copy()
		{
			if (!CanCut)
				return;
			StringWriter sw = new StringWriter();
			using (XmlTextWriter w = new XmlTextWriter(sw))
			{
				w.WriteStartElement("Fields");
				foreach (Field f in _designer.SelectedFields)
					f.WriteXml(w);
				w.WriteEndElement();
			}
			Clipboard.SetData(Format, sw.ToString());
		}

		public void Cut()
		{
			Copy();
			Delete();
		}

		/// <summary>Adds the copied fields to the selected section (else to their own), under unique names, and selects them.</summary>
		public void Paste()
		{
			string xml = CanPaste ? Clipboard.GetData(Format) as string : null;
			if (xml == null)
				return;
			Report report = _designer.Report;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			List<Field> pasted = new List<Field>();
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Field"))
			{
				Field f = Field.FromXml(e, delegate(string name) { return FindReport(report, name); });
				if (_designer.SelectedSection != null)
					f.Section = _designer.SelectedSection.Type;
				string baseName = f.Name ?? "Field";
				for (int i = 2; report.Fields.Contains(f.Name ?? string.Empty) || f.Name == null; i++)
					f.Name = baseName + i;
				report.Fields.Add(f);
				pasted.Add(f);
			}
			_designer.SelectedFields = pasted.ToArray();
			_designer.OnValuesChanged();
		}

		private static Report FindReport(Report report, string name)
		{
			if (report.ReportList != null)
			{
				foreach (Report r in report.ReportList)
				{
					if (string.Equals(r.ReportName, name, StringComparison.OrdinalIgnoreCase))
						return r;
				}
			}
			Report missing = new Report();
			missing.ReportName = name;
			return missing;
		}

		public void Delete()
		{
			Field[] fields = _designer.SelectedFields;
			if (fields.Length == 0)
				return;
			foreach (Field f in fields)
				_designer.Report.Fields.Remove(f);
			_designer.SelectedFields = null;
			_designer.OnValuesChanged();
		}
	}

	/// <summary>
	/// The design surface. Sections are drawn one below the other, each under a caption bar, with their fields;
	/// 15 twips make one pixel. Clicking selects, dragging moves the selection, and while CreateFieldInfo is set
	/// drawing a rectangle raises CreateField.
	/// </summary>
	public class C1ReportDesigner : Panel
	{
		private const double Twips = 15;
		private const int CaptionHeight = 18;
		private Report _report;
		private List<Field> _selected = new List<Field>();
		private Section _selectedSection;
		private Point _down;
		private bool _dragging;
		private Rectangle _rubber;

		public C1ReportDesigner()
		{
			DoubleBuffered = true;
			AutoScroll = true;
			AllowDrop = true;
			TabStop = true;
			SetStyle(ControlStyles.Selectable, true);
			BackColor = SystemColors.AppWorkspace;
			Grid = new GridSettings();
			UndoStack = new UndoStack(this);
			ClipboardHandler = new ClipboardHandler(this);
		}

		public event EventHandler SelectionChanged;
		public event EventHandler ValuesChanged;
		public event EventHandler ReportChanged;
		public event CreateFieldEventHandler CreateField;

		public GridSettings Grid { get; private set; }
		public UndoStack UndoStack { get; private set; }
		public ClipboardHandler ClipboardHandler { get; private set; }
		public bool Locked { get; set; }
		/// <summary>The in-place field editor; fields are not edited in place here.</summary>
		public Control FieldEditor { get { return null; } }
		/// <summary>Set by the caller to arm field creation; handed back in CreateField.</summary>
		public object CreateFieldInfo { get; set; }

		private bool _showSubreportContent;
		public bool ShowSubreportContent
		{
			get { return _showSubreportContent; }
			set { _showSubreportContent = value; Invalidate(); }
		}

		public Report Report
		{
			get { return _report; }
			set
			{
				_report = value;
				_selected.Clear();
				_selectedSection = null;
				UpdateScrollSize();
				Invalidate();
				if (ReportChanged != null)
					ReportChanged(this, EventArgs.Empty);
			}
		}

		public Field[] SelectedFields
		{
			get { return _selected.ToArray(); }
			set
			{
				_selected = new List<Field>(value ?? new Field[0]);
				if (_selected.Count > 0 && _report != null)
					_selectedSection = _report.Sections.All[(int)_selected[0].Section];
				OnSelectionChanged();
			}
		}

		public int SelectedFieldCount { get { return _selected.Count; } }

		public Section SelectedSection { get { return _selectedSection; } }

		private void OnSelectionChanged()
		{
			Invalidate();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		internal void OnValuesChanged()
		{
			UpdateScrollSize();
			Invalidate();
			if (ValuesChanged != null)
				ValuesChanged(this, EventArgs.Empty);
		}

		internal void Restore(string definition)
		{
			_report.ReportDefinition = definition;
			_selected.Clear();
			_selectedSection = null;
			OnSelectionChanged();
			OnValuesChanged();
		}

		private IEnumerable<KeyValuePair<Section, int>> SectionTops()
		{
			int y = AutoScrollPosition.Y;
			foreach (Section s in _report.Sections.All)
			{
				yield return new KeyValuePair<Section, int>(s, y + CaptionHeight);
				y += CaptionHeight + (int)(s.Height / Twips);
			}
		}

		private void UpdateScrollSize()
		{
			if (_report == null)
			{
				AutoScrollMinSize = Size.Empty;
				return;
			}
			int h = 0;
			foreach (Section s in _report.Sections.All)
				h += CaptionHeight + (int)(s.Height / Twips);
			AutoScrollMinSize = new Size((int)(_report.Layout.Width / Twips) + 1, h + 1);
		}

		private Rectangle FieldRect(Field f, int sectionTop)
		{
			return new Rectangle(AutoScrollPosition.X + (int)(f.Left / Twips), sectionTop + (int)(f.Top / Twips),
				Math.Max(1, (int)(f.Width / Twips)), Math.Max(1, (int)(f.Height / Twips)));
		}

		public HitTestInfo HitTest(int x, int y)
		{
			if (_report != null)
			{
				foreach (KeyValuePair<Section, int> st in SectionTops())
				{
					int height = (int)(st.Key.Height / Twips);
					if (y >= st.Value && y < st.Value + height)
					{
						Field hit = null;
						foreach (Field f in st.Key.Fields)
						{
							if (FieldRect(f, st.Value).Contains(x, y))
								hit = f;
						}
						return new HitTestInfo(st.Key, (x - AutoScrollPosition.X) * Twips, (y - st.Value) * Twips, hit);
					}
				}
			}
			return new HitTestInfo(null, 0, 0, null);
		}

		private double Snap(double twips)
		{
			return Grid.Snap ? Math.Round(twips / Grid.Step) * Grid.Step : twips;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			_down = e.Location;
			_dragging = false;
			_rubber = Rectangle.Empty;
			HitTestInfo hit = HitTest(e.X, e.Y);
			if (e.Button != MouseButtons.Left || hit.Section == null || CreateFieldInfo != null)
				return;
			_selectedSection = hit.Section;
			if (hit.Field == null)
			{
				_selected.Clear();
			}
			else if ((ModifierKeys & Keys.Control) != 0)
			{
				if (!_selected.Remove(hit.Field))
					_selected.Add(hit.Field);
			}
			else if (!_selected.Contains(hit.Field))
			{
				_selected.Clear();
				_selected.Add(hit.Field);
			}
			_dragging = hit.Field != null && !Locked;
			OnSelectionChanged();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button != MouseButtons.Left)
				return;
			if (CreateFieldInfo != null)
			{
				_rubber = Rectangle.FromLTRB(Math.Min(_down.X, e.X), Math.Min(_down.Y, e.Y), Math.Max(_down.X, e.X), Math.Max(_down.Y, e.Y));
				Invalidate();
			}
			else if (_dragging && (Math.Abs(e.X - _down.X) > 2 || Math.Abs(e.Y - _down.Y) > 2))
			{
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Left || _report == null)
				return;
			if (CreateFieldInfo != null)
			{
				HitTestInfo hit = HitTest(_down.X, _down.Y);
				if (hit.Section != null && CreateField != null)
				{
					Rectangle client = _rubber.Width > 2 && _rubber.Height > 2 ? _rubber : new Rectangle(_down, new Size((int)(1440 / Twips), (int)(300 / Twips)));
					double left = Snap(hit.SectionX - (_down.X - client.X) * Twips);
					double top = Snap(hit.SectionY - (_down.Y - client.Y) * Twips);
					Rectangle bounds = new Rectangle((int)left, (int)top, (int)Math.Max(Snap(client.Width * Twips), Grid.Step), (int)Math.Max(Snap(client.Height * Twips), Grid.Step));
					CreateField(this, new CreateFieldEventArgs(CreateFieldInfo, hit.Section, bounds, client));
				}
				_rubber = Rectangle.Empty;
				Invalidate();
			}
			else if (_dragging && (Math.Abs(e.X - _down.X) > 2 || Math.Abs(e.Y - _down.Y) > 2))
			{
				UndoStack.SaveState();
				double dx = (e.X - _down.X) * Twips, dy = (e.Y - _down.Y) * Twips;
				foreach (Field f in _selected)
				{
					f.Left = Math.Max(0, Snap(f.Left + dx));
					f.Top = Math.Max(0, Snap(f.Top + dy));
				}
				OnValuesChanged();
			}
			_dragging = false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_report == null)
				return;
			Graphics g = e.Graphics;
			int width = (int)(_report.Layout.Width / Twips);
			using (Pen dashed = new Pen(Color.Gray) { DashStyle = DashStyle.Dot })
			using (Pen selected = new Pen(Color.Blue, 2))
			{
				foreach (KeyValuePair<Section, int> st in SectionTops())
				{
					Section s = st.Key;
					int height = (int)(s.Height / Twips);
					Rectangle caption = new Rectangle(AutoScrollPosition.X, st.Value - CaptionHeight, width, CaptionHeight);
					g.FillRectangle(s == _selectedSection ? SystemBrushes.Highlight : SystemBrushes.Control, caption);
					g.DrawString(s.Type.ToString(), Font, s == _selectedSection ? SystemBrushes.HighlightText : SystemBrushes.ControlText, caption.X + 4, caption.Y + 2);
					Rectangle area = new Rectangle(AutoScrollPosition.X, st.Value, width, height);
					using (Brush back = new SolidBrush(s.BackColor.IsEmpty ? Color.White : s.BackColor))
						g.FillRectangle(back, area);
					if (Grid.Visible)
					{
						int step = (int)(Grid.Step / Twips);
						for (int x = area.X; x < area.Right; x += step)
							for (int y = area.Y; y < area.Bottom; y += step)
								g.FillRectangle(Brushes.LightGray, x, y, 1, 1);
					}
					foreach (Field f in s.Fields)
					{
						Rectangle r = FieldRect(f, st.Value);
						if (f.LineSlant == LineSlantEnum.Up)
							g.DrawLine(Pens.Black, r.Left, r.Bottom, r.Right, r.Top);
						else if (f.LineSlant == LineSlantEnum.Down)
							g.DrawLine(Pens.Black, r.Left, r.Top, r.Right, r.Bottom);
						else if (f.LineSlant == LineSlantEnum.NoSlant)
							g.DrawLine(Pens.Black, r.Left, r.Top, r.Right, r.Top);
						else
						{
							string text = f.Subreport != null ? "[" + f.Subreport.ReportName + "]" : f.Text ?? f.Name;
							using (Font font = f.Font.ToFont())
							using (Brush fore = new SolidBrush(f.ForeColor))
								g.DrawString(text ?? string.Empty, font, fore, r);
							g.DrawRectangle(f.BorderStyle == BorderStyleEnum.Solid ? Pens.Black : dashed, r);
						}
						if (_selected.Contains(f))
							g.DrawRectangle(selected, r);
					}
				}
				if (!_rubber.IsEmpty)
					g.DrawRectangle(dashed, _rubber);
			}
		}

		/// <summary>Lines up, sizes, spaces or restacks the selected fields; the first selected field is the reference.</summary>
		public void AlignSelectedFields(AlignOperationEnum operation)
		{
			if (_report == null || _selected.Count == 0)
				return;
			Field first = _selected[0];
			double step = Grid.Step;
			List<Field> byX = new List<Field>(_selected);
			byX.Sort((a, b) => a.Left.CompareTo(b.Left));
			List<Field> byY = new List<Field>(_selected);
			byY.Sort((a, b) => a.Top.CompareTo(b.Top));
			switch (operation)
			{
				case AlignOperationEnum.Lefts: foreach (Field f in _selected) f.Left = first.Left; break;
				case AlignOperationEnum.Rights: foreach (Field f in _selected) f.Left = first.Left + first.Width - f.Width; break;
				case AlignOperationEnum.Tops: foreach (Field f in _selected) f.Top = first.Top; break;
				case AlignOperationEnum.Bottoms: foreach (Field f in _selected) f.Top = first.Top + first.Height - f.Height; break;
				case AlignOperationEnum.HorizontalCenters: foreach (Field f in _selected) f.Left = first.Left + (first.Width - f.Width) / 2; break;
				case AlignOperationEnum.VerticalCenters: foreach (Field f in _selected) f.Top = first.Top + (first.Height - f.Height) / 2; break;
				case AlignOperationEnum.LeftTopToGrid:
					foreach (Field f in _selected) { f.Left = Math.Round(f.Left / step) * step; f.Top = Math.Round(f.Top / step) * step; }
					break;
				case AlignOperationEnum.SizeToGrid:
					foreach (Field f in _selected) { f.Width = Math.Max(step, Math.Round(f.Width / step) * step); f.Height = Math.Max(step, Math.Round(f.Height / step) * step); }
					break;
				case AlignOperationEnum.Narrowest: { double w = double.MaxValue; foreach (Field f in _selected) w = Math.Min(w, f.Width); foreach (Field f in _selected) f.Width = w; } break;
				case AlignOperationEnum.Widest: { double w = 0; foreach (Field f in _selected) w = Math.Max(w, f.Width); foreach (Field f in _selected) f.Width = w; } break;
				case AlignOperationEnum.Shortest: { double h = double.MaxValue; foreach (Field f in _selected) h = Math.Min(h, f.Height); foreach (Field f in _selected) f.Height = h; } break;
				case AlignOperationEnum.Tallest: { double h = 0; foreach (Field f in _selected) h = Math.Max(h, f.Height); foreach (Field f in _selected) f.Height = h; } break;
				case AlignOperationEnum.EqualHorizontalSpacing:
					if (byX.Count > 2)
					{
						double total = 0;
						foreach (Field f in byX) total += f.Width;
						Field last = byX[byX.Count - 1];
						double gap = (last.Left + last.Width - byX[0].Left - total) / (byX.Count - 1);
						for (int i = 1; i < byX.Count; i++) byX[i].Left = byX[i - 1].Left + byX[i - 1].Width + gap;
					}
					break;
				case AlignOperationEnum.EqualVerticalSpacing:
					if (byY.Count > 2)
					{
						double total = 0;
						foreach (Field f in byY) total += f.Height;
						Field last = byY[byY.Count - 1];
						double gap = (last.Top + last.Height - byY[0].Top - total) / (byY.Count - 1);
						for (int i = 1; i < byY.Count; i++) byY[i].Top = byY[i - 1].Top + byY[i - 1].Height + gap;
					}
					break;
				case AlignOperationEnum.IncreaseHorizontalSpacing: for (int i = 1; i < byX.Count; i++) byX[i].Left += i * step; break;
				case AlignOperationEnum.DecreaseHorizontalSpacing: for (int i = 1; i < byX.Count; i++) byX[i].Left = Math.Max(0, byX[i].Left - i * step); break;
				case AlignOperationEnum.IncreaseVerticalSpacing: for (int i = 1; i < byY.Count; i++) byY[i].Top += i * step; break;
				case AlignOperationEnum.DecreaseVerticalSpacing: for (int i = 1; i < byY.Count; i++) byY[i].Top = Math.Max(0, byY[i].Top - i * step); break;
				case AlignOperationEnum.FormatAsTableRow:
					for (int i = 0; i < byX.Count; i++)
					{
						byX[i].Top = first.Top;
						byX[i].Height = first.Height;
						if (i > 0) byX[i].Left = byX[i - 1].Left + byX[i - 1].Width;
					}
					break;
				case AlignOperationEnum.BringToFront:
					foreach (Field f in _selected) { _report._fields.Remove(f); _report._fields.Add(f); }
					break;
				case AlignOperationEnum.SendToBack:
					for (int i = _selected.Count - 1; i >= 0; i--) { _report._fields.Remove(_selected[i]); _report._fields.Insert(0, _selected[i]); }
					break;
			}
			OnValuesChanged();
		}
	}
}
