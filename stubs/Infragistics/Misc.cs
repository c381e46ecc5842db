// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.Misc, ExpandableGroupBox, FormattedLinkLabel,
// UltraWinStatusBar, UltraWinProgressBar, UltraWinToolTip): plain Windows Forms controls that keep the extra settings.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
	public class UltraLabel : Label, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public UltraLabel() { Appearance = new Appearance(); }
		Appearance appearance;
		/// <summary>
		/// Apply runs only when Appearance is assigned or the handle is created, so later changes
		/// to a property of the current Appearance object are not shown, unlike Infragistics, which
		/// redraws when an appearance changes.
		/// </summary>
		public Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); if (IsHandleCreated) Apply(); } }
		/// <summary>
		/// HotTrackAppearance is kept but never applied on hover, unlike Infragistics, which uses
		/// it while hot tracking.
		/// </summary>
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
		/// <summary>
		/// BorderStyleInner is kept but draws nothing; only BorderStyleOuter becomes a Windows
		/// Forms border, while Infragistics draws both.
		/// </summary>
		public UIElementBorderStyle BorderStyleInner { get; set; }
		public UIElementBorderStyle BorderStyleOuter { get { return outer; } set { outer = value; BorderStyle = value == UIElementBorderStyle.None || value == UIElementBorderStyle.Default ? BorderStyle.None : BorderStyle.FixedSingle; } }
		UIElementBorderStyle outer;
		public bool WrapText { get; set; } = true;
		public new Size Padding { get { return new Size(base.Padding.Left, base.Padding.Top); } set { base.Padding = new System.Windows.Forms.Padding(value.Width, value.Height, value.Width, value.Height); } }
		public Size ImageSize { get; set; }
		public DefaultableBoolean UseHotTracking { get; set; }
		public DefaultableBoolean UseFlatMode { get; set; }
		public DefaultableBoolean UseOsThemes { get; set; }
		public TextRenderingMode TextRenderingMode { get; set; }
		/// <summary>
		/// DrawFilter is stored but never called while the label draws, unlike Infragistics, whose
		/// controls pass their elements to the draw filter.
		/// </summary>
		public IUIElementDrawFilter DrawFilter { get; set; }
		protected override void OnCreateControl() { base.OnCreateControl(); Apply(); }
		void Apply()
		{
			appearance.ApplyTo(this);
			if (appearance.Image is Image img) { Image = img; ImageAlign = ContentAlignment.MiddleLeft; }
			TextAlign = Align(appearance.TextHAlign, appearance.TextVAlign);
		}
		internal static ContentAlignment Align(HAlign h, VAlign v)
		{
			int col = h == HAlign.Center ? 1 : h == HAlign.Right ? 2 : 0;
			int row = v == VAlign.Middle ? 1 : v == VAlign.Bottom ? 2 : 0;
			return (ContentAlignment)(1 << (row * 4 + col));
		}
	}

	public class UltraButton : Button, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public UltraButton() { Appearance = new Appearance(); }
		Appearance appearance;
		public Appearance Appearance { get { return appearance; } set { appearance = value ?? new Appearance(); if (IsHandleCreated) Apply(); } }
		public Appearance HotTrackAppearance { get; set; } = new Appearance();
		public UIElementButtonStyle ButtonStyle { get; set; }
		public bool ShowFocusRect { get; set; } = true;
		public bool ShowOutline { get; set; } = true;
		public DefaultableBoolean UseOsThemes { get; set; }
		public DefaultableBoolean UseFlatMode { get; set; }
		public DefaultableBoolean UseHotTracking { get; set; }
		public Color ImageTransparentColor { get; set; }
		public Size ImageSize { get; set; }
		protected override void OnCreateControl() { base.OnCreateControl(); Apply(); }
		void Apply()
		{
			appearance.ApplyTo(this);
			Image img = appearance.GetImage(ImageList);
			if (img != null) { Image = img; ImageAlign = ContentAlignment.MiddleLeft; TextImageRelation = TextImageRelation.ImageBeforeText; }
		}
	}

	public class UltraGroupBox : GroupBox, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public Appearance Appearance { get; set; } = new Appearance();
		/// <summary>
		/// HeaderAppearance and ContentPadding are kept but never applied to the group box, unlike
		/// Infragistics, which uses them for the header and the content area.
		/// </summary>
		public Appearance HeaderAppearance { get; set; } = new Appearance();
		public GroupBoxContentPadding ContentPadding { get; } = new GroupBoxContentPadding();
		public string StyleSetName { get; set; }
		protected override void OnCreateControl() { base.OnCreateControl(); Appearance.ApplyTo(this); }
	}

	public class GroupBoxContentPadding
	{
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}


	// A panel whose children go into its ClientArea.
	public class UltraPanel : Panel, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public UltraPanel()
		{
			ClientArea = new Panel { Dock = DockStyle.Fill };
			Controls.Add(ClientArea);
		}
		public Panel ClientArea { get; }
		public Appearance Appearance { get; set; } = new Appearance();
		public UIElementBorderStyle BorderStyle { get; set; }
		protected override void OnCreateControl() { base.OnCreateControl(); Appearance.ApplyTo(ClientArea); }
	}

	// Shows a control in a drop-down window.
	public class UltraPopupControlContainer : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		ToolStripDropDown dropDown;
		public UltraPopupControlContainer() { }
		public UltraPopupControlContainer(IContainer container) { container?.Add(this); }
		public Control PopupControl { get; set; }
		public void Show(Control owner, Point screenLocation)
		{
			if (PopupControl == null) return;
			Close();
			dropDown = new ToolStripDropDown { Padding = Padding.Empty };
			dropDown.Items.Add(new ToolStripControlHost(PopupControl) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = PopupControl.Size });
			dropDown.Closed += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
			dropDown.Show(screenLocation);
		}
		public void Show(Control owner) { Show(owner, owner.PointToScreen(new Point(0, owner.Height))); }
		public void Show() { Show(PopupControl, Cursor.Position); }
		public void Close() { if (dropDown != null) { dropDown.Close(); dropDown = null; } }
		public event EventHandler Closed;
	}

	// Lays the children of its container out one after another.
	public class UltraFlowLayoutManager : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public UltraFlowLayoutManager() { }
		public UltraFlowLayoutManager(IContainer container) { container?.Add(this); }
		Control container;
		public Control ContainerControl
		{
			get { return container; }
			set
			{
				if (container != null) container.Layout -= OnLayout;
				container = value;
				if (container != null) container.Layout += OnLayout;
			}
		}
		public System.Windows.Forms.Orientation Orientation { get; set; } = System.Windows.Forms.Orientation.Horizontal;
		public int HorizontalGap { get; set; } = 5;
		public int VerticalGap { get; set; } = 5;
		public bool WrapItems { get; set; } = true;
		public Padding Margins { get; set; }
		void OnLayout(object sender, LayoutEventArgs e)
		{
			int x = Margins.Left, y = Margins.Top, line = 0;
			foreach (Control c in container.Controls)
			{
				if (!c.Visible) continue;
				if (Orientation == System.Windows.Forms.Orientation.Horizontal)
				{
					if (WrapItems && x > Margins.Left && x + c.Width > container.ClientSize.Width) { x = Margins.Left; y += line + VerticalGap; line = 0; }
					c.Location = new Point(x, y); x += c.Width + HorizontalGap; line = Math.Max(line, c.Height);
				}
				else
				{
					if (WrapItems && y > Margins.Top && y + c.Height > container.ClientSize.Height) { y = Margins.Top; x += line + HorizontalGap; line = 0; }
					c.Location = new Point(x, y); y += c.Height + VerticalGap; line = Math.Max(line, c.Width);
				}
			}
		}
	}

	public enum SplitButtonDisplayStyle { Default, DropDownButtonOnly, SplitButton, StateButton }

	// Something that can show a popup item by key under a control (the toolbars manager).
	public interface IPopupItemProvider
	{
		void ShowPopupItem(string key, Control owner, Point screenLocation);
	}

	// A button that shows the popup item (a toolbars manager menu) named by PopupItemKey. As a split button (the
	// default style) its main part raises Click and its arrow part at the right shows the popup; with the
	// DropDownButtonOnly style the whole button shows the popup.
	public class UltraDropDownButton : Button, ISupportInitialize
	{
		const int ArrowWidth = 16;
		Point? pressedAt;
		public void BeginInit() { }
		public void EndInit() { }
		public Appearance Appearance { get; set; } = new Appearance();
		public IPopupItemProvider PopupItemProvider { get; set; }
		public string PopupItemKey { get; set; }
		public SplitButtonDisplayStyle Style { get; set; }
		public UIElementButtonStyle ButtonStyle { get; set; }
		public event CancelEventHandler DroppingDown;
		bool SplitButton { get { return Style != SplitButtonDisplayStyle.DropDownButtonOnly; } }
		protected override void OnMouseDown(MouseEventArgs e) { pressedAt = e.Location; base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); pressedAt = null; }
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = Width - ArrowWidth, y = Height / 2 - 1;
			if (SplitButton)
				e.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 5);
			e.Graphics.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x + 4, y), new Point(x + 11, y), new Point(x + 7, y + 4) });
		}
		protected override void OnClick(EventArgs e)
		{
			if (SplitButton && !(pressedAt.HasValue && pressedAt.Value.X >= Width - ArrowWidth))
			{
				base.OnClick(e);
				return;
			}
			CancelEventArgs c = new CancelEventArgs();
			DroppingDown?.Invoke(this, c);
			if (!c.Cancel && PopupItemProvider != null && !string.IsNullOrEmpty(PopupItemKey))
				PopupItemProvider.ShowPopupItem(PopupItemKey, this, PointToScreen(new Point(0, Height)));
		}
	}
}

namespace Infragistics.Win.UltraWinStatusBar
{
	public enum ViewStyle { Default, Standard, Office2003, Office2007, VisualStudio2005 }

	public class UltraStatusPanel
	{
		public string Key { get; set; }
		public string Text { get; set; }
		public int Width { get; set; }
		internal ToolStripStatusLabel Label;
	}

	public class StatusPanelsCollection : Infragistics.Shared.CollectionBase<UltraStatusPanel>
	{
		public UltraStatusPanel this[string key] { get { foreach (UltraStatusPanel p in this) if (p.Key == key) return p; return null; } }
		public UltraStatusPanel Add(string key) { UltraStatusPanel p = new UltraStatusPanel { Key = key }; base.Add(p); return p; }
	}

	public class UltraStatusBar : StatusStrip, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public ViewStyle ViewStyle { get; set; }
		public Appearance Appearance { get; set; } = new Appearance();
		/// <summary>
		/// Panels are only kept in the collection and never shown in the strip, unlike
		/// Infragistics, whose status bar displays each panel.
		/// </summary>
		public StatusPanelsCollection Panels { get; } = new StatusPanelsCollection();
	}
}

namespace Infragistics.Win.UltraWinProgressBar
{
	public class UltraProgressBar : ProgressBar, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public Appearance Appearance { get; set; } = new Appearance();
	}
}

namespace Infragistics.Win.UltraWinToolTip
{
	public class UltraToolTipInfo : ToolTipInfo
	{
		public UltraToolTipInfo() { }
		public UltraToolTipInfo(string toolTipText, ToolTipImage toolTipImage, string toolTipTitle, DefaultableBoolean enabled)
		{
			ToolTipText = toolTipText; ToolTipImage = toolTipImage; ToolTipTitle = toolTipTitle; Enabled = enabled;
		}
	}

	// Keeps a tool tip per control and shows it through a Windows Forms ToolTip.
	public class UltraToolTipManager : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		readonly ToolTip tip = new ToolTip();
		readonly System.Collections.Generic.Dictionary<Control, UltraToolTipInfo> infos = new System.Collections.Generic.Dictionary<Control, UltraToolTipInfo>();
		public UltraToolTipManager() { }
		public UltraToolTipManager(IContainer container) { container?.Add(this); }
		public Control ContainingControl { get; set; }
		public ToolTipDisplayStyle DisplayStyle { get; set; }
		public int InitialDelay { get { return tip.InitialDelay; } set { tip.InitialDelay = value; } }
		public int AutoPopDelay { get { return tip.AutoPopDelay; } set { tip.AutoPopDelay = value; } }
		public bool Enabled { get { return tip.Active; } set { tip.Active = value; } }
		public void SetUltraToolTip(Control control, UltraToolTipInfo info)
		{
			if (control == null) return;
			infos[control] = info;
			// Only the text reaches the Windows Forms ToolTip; ToolTipTitle and ToolTipImage are
			// not shown, unlike Infragistics, which shows them in the tip.
			tip.SetToolTip(control, info == null || info.Enabled == DefaultableBoolean.False ? null : info.ToolTipText);
		}
		public UltraToolTipInfo GetUltraToolTip(Control control)
		{
			UltraToolTipInfo info;
			if (!infos.TryGetValue(control, out info))
			{
				info = new UltraToolTipInfo();
				infos[control] = info;
				// The caller fills the returned info afterwards: the text is taken when the mouse enters.
				control.MouseEnter += (s, e) => { UltraToolTipInfo i = infos[control]; tip.SetToolTip(control, i == null || i.Enabled == DefaultableBoolean.False ? null : i.ToolTipText); };
			}
			return info;
		}
	}
}
