// Stand-in for Infragistics' Windows Forms controls (Infragistics.Win.UltraWinDock, FormattedLinkLabel,
// ExpandableGroupBox, Infragistics.UltraChart.*): a dock manager that docks control panes at the sides of its
// host form, a link editor for grid cells, and the chart types the project names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinDock
{
	public enum DockedLocation { Floating, DockedLeft, DockedRight, DockedTop, DockedBottom }
	public enum WindowStyle { Standard, VisualStudio2005, Office2003, Office2007, CompactCaption, VisualStudio2008 }
	public enum DragIndicatorStyle { Default, VisualStudio2005, Light, None }

	public class PaneSettings
	{
		public Appearance ActiveCaptionAppearance { get; set; } = new Appearance();
		public DefaultableBoolean AllowClose { get; set; }
	}

	public abstract class DockablePaneBase : KeyedSubObjectBase
	{
		public string Text { get; set; }
		public PaneSettings Settings { get; } = new PaneSettings();
		internal UltraDockManager Manager;
		public DockAreaPane DockAreaPane { get; internal set; }
		public virtual Size Size { get; set; } = new Size(200, 200);
	}

	// A pane that shows one control.
	public class DockableControlPane : DockablePaneBase
	{
		public DockableControlPane(string key, string text, Control control) { Key = key; Text = text; Control = control; }
		public DockableControlPane(Control control) : this(control?.Name, control?.Text, control) { }
		public Control Control { get; }
		bool isMdiChild;
		public bool IsMdiChild { get { return isMdiChild; } set { isMdiChild = value; Manager?.Layout(); } }
		public bool Closed { get; set; }
		bool docked = true;
		public bool IsDocked { get { return docked; } }
		// Docks the pane into its area (true) or takes it out of the area (false).
		public void Dock(bool dock) { docked = dock; Manager?.Layout(); }
		public void Close() { Closed = true; Manager?.Layout(); }
		public void Show() { Closed = false; Manager?.Layout(); }
		public void Activate() { Control?.Focus(); }
	}

	public class DockablePanesCollection : CollectionBase<DockablePaneBase>
	{
		readonly DockAreaPane owner;
		internal DockablePanesCollection(DockAreaPane owner) { this.owner = owner; }
		public override int Add(DockablePaneBase pane) { pane.DockAreaPane = owner; pane.Manager = owner.Manager; int i = base.Add(pane); owner.Manager?.Layout(); return i; }
	}

	public class DockAreaPane : DockablePaneBase
	{
		public DockAreaPane(DockedLocation location) { DockedLocation = location; Panes = new DockablePanesCollection(this); DockAreaPane = this; }
		public DockAreaPane(DockedLocation location, string key) : this(location) { Key = key; }
		public DockedLocation DockedLocation { get; set; }
		public DockablePanesCollection Panes { get; }
		public ChildPaneStyle ChildPaneStyle { get; set; }
	}
	public enum ChildPaneStyle { Default, HorizontalSplit, VerticalSplit, TabGroup, SlidingGroup }

	public class DockAreasCollection : CollectionBase<DockAreaPane>
	{
		readonly UltraDockManager manager;
		internal DockAreasCollection(UltraDockManager manager) { this.manager = manager; }
		public override int Add(DockAreaPane area)
		{
			area.Manager = manager;
			foreach (DockablePaneBase p in area.Panes) p.Manager = manager;
			int i = base.Add(area);
			manager.Layout();
			return i;
		}
		public override void Clear() { base.Clear(); manager.Layout(); }
	}

	// The panel a docked pane's control lives in.
	public class WindowDockingArea : Panel
	{
		public DockableControlPane Pane { get; internal set; }
		public DockAreaPane DockAreaPane { get { return Pane?.DockAreaPane; } }
	}

	// Docks its panes' controls at the sides of its host control, each in a WindowDockingArea with a splitter.
	public class UltraDockManager : Component, ISupportInitialize
	{
		readonly List<Control> built = new List<Control>();
		Control host;
		public UltraDockManager() { DockAreas = new DockAreasCollection(this); }
		public UltraDockManager(IContainer container) : this() { container?.Add(this); }
		public DockAreasCollection DockAreas { get; }
		public Control HostControl { get { return host; } set { host = value; Layout(); } }
		public WindowStyle WindowStyle { get; set; }
		public DragIndicatorStyle DragIndicatorStyle { get; set; }
		public PaneSettings DefaultPaneSettings { get; } = new PaneSettings();
		public bool ShowCloseButton { get; set; } = true;
		public IEnumerable<DockableControlPane> ControlPanes { get { return DockAreas.SelectMany(a => a.Panes.OfType<DockableControlPane>()); } }
		public void BeginInit() { }
		public void EndInit() { Layout(); }

		public DockableControlPane PaneFromControl(Control control) { return ControlPanes.FirstOrDefault(p => p.Control == control); }

		internal void Layout()
		{
			if (host == null || host.IsDisposed) return;
			host.SuspendLayout();
			try
			{
				foreach (Control c in built)
				{
					if (c is WindowDockingArea a && a.Pane?.Control != null && a.Pane.Control.Parent == a) a.Controls.Remove(a.Pane.Control);
					host.Controls.Remove(c);
				}
				built.Clear();
				foreach (DockAreaPane area in DockAreas)
					foreach (DockableControlPane pane in area.Panes.OfType<DockableControlPane>())
					{
						// In this stub, panes with IsMdiChild set are simply left out of the host,
						// whereas Infragistics shows them as MDI child windows.
						if (pane.Control == null || pane.Closed || !pane.IsDocked || pane.IsMdiChild) continue;
						// Floating has no branch here and falls through to DockStyle.Left, so in
						// this stub a floating area is docked at the left, unlike Infragistics,
						// which shows floating panes in their own window.
						DockStyle ds = area.DockedLocation == DockedLocation.DockedRight ? DockStyle.Right : area.DockedLocation == DockedLocation.DockedTop ? DockStyle.Top : area.DockedLocation == DockedLocation.DockedBottom ? DockStyle.Bottom : DockStyle.Left;
						// Every pane gets its own panel and splitter, so ChildPaneStyle is ignored
						// and panes that share an area are neither tabbed nor split inside it. No
						// caption or close button is drawn, whatever ShowCloseButton or
						// WindowStyle say, unlike Infragistics.
						WindowDockingArea w = new WindowDockingArea { Pane = pane, Dock = ds, Size = area.Size };
						pane.Control.Dock = DockStyle.Fill;
						w.Controls.Add(pane.Control);
						Splitter sp = new Splitter { Dock = ds };
						sp.SplitterMoved += (s, e) => area.Size = w.Size;
						host.Controls.Add(sp);
						host.Controls.Add(w);
						built.Add(sp);
						built.Add(w);
					}
			}
			finally { host.ResumeLayout(true); }
		}

		// Saves the docked areas (location, size, panes) as XML.
		public void SaveAsXML(string fileName)
		{
			// The XML written here is this stub's own small format, not the layout file
			// Infragistics writes, and LoadFromXML reads only this format.
			using (XmlWriter w = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
			{
				w.WriteStartElement("DockAreas");
				foreach (DockAreaPane a in DockAreas)
				{
					w.WriteStartElement("Area");
					w.WriteAttributeString("Location", a.DockedLocation.ToString());
					w.WriteAttributeString("Width", a.Size.Width.ToString());
					w.WriteAttributeString("Height", a.Size.Height.ToString());
					foreach (DockableControlPane p in a.Panes.OfType<DockableControlPane>())
					{
						w.WriteStartElement("Pane");
						w.WriteAttributeString("Key", p.Key ?? "");
						w.WriteAttributeString("Docked", p.IsDocked.ToString());
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
		}

		// Applies a saved layout to the panes that exist; areas whose panes are all unknown are dropped.
		public void LoadFromXML(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			List<DockableControlPane> panes = ControlPanes.ToList();
			List<DockAreaPane> areas = new List<DockAreaPane>();
			foreach (XmlElement ae in doc.SelectNodes("/DockAreas/Area"))
			{
				DockedLocation loc;
				Enum.TryParse(ae.GetAttribute("Location"), out loc);
				DockAreaPane area = new DockAreaPane(loc);
				int wdt, hgt;
				if (int.TryParse(ae.GetAttribute("Width"), out wdt) && int.TryParse(ae.GetAttribute("Height"), out hgt)) area.Size = new Size(wdt, hgt);
				foreach (XmlElement pe in ae.SelectNodes("Pane"))
				{
					DockableControlPane p = panes.FirstOrDefault(x => x.Key == pe.GetAttribute("Key"));
					if (p == null) continue;
					area.Panes.Add(p);
					if (pe.GetAttribute("Docked") == "False") p.Dock(false);
				}
				if (area.Panes.Count > 0) areas.Add(area);
			}
			DockAreas.Clear();
			foreach (DockAreaPane a in areas) DockAreas.Add(a);
		}
	}
}

namespace Infragistics.Win.FormattedLinkLabel
{
	public class LinkClickedEventArgs : EventArgs
	{
		public LinkClickedEventArgs(string linkText, object context) { LinkText = linkText; Context = context; }
		public string LinkText { get; }
		public object Context { get; }
		public bool OpenLink { get; set; } = true;
	}
	public delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);

	// An editor that shows a cell's text as a link; clicking it raises LinkClicked with the cell as context.
	public class FormattedLinkEditor : EmbeddableEditorBase
	{
		public FormattedLinkEditor() { }
		public FormattedLinkEditor(bool treatValueAsText) { TreatValueAsText = treatValueAsText; }
		public bool TreatValueAsText { get; set; }
		public event LinkClickedEventHandler LinkClicked;
		internal void OnLinkClicked(string text, object context)
		{
			LinkClickedEventArgs e = new LinkClickedEventArgs(text, context);
			LinkClicked?.Invoke(this, e);
			if (e.OpenLink && Uri.IsWellFormedUriString(text, UriKind.Absolute)) System.Diagnostics.Process.Start(text);
		}
	}
}

namespace Infragistics.Win.ExpandableGroupBox
{
	// The project only imports this namespace; a type is needed for it to exist.
	public static class ExpandableGroupBoxNamespace { }
}

namespace Infragistics.UltraChart.Shared.Styles
{
	public enum ChartType
	{
		ColumnChart, BarChart, AreaChart, LineChart, PieChart, DoughnutChart, SplineChart, SplineAreaChart,
		StackColumnChart, StackBarChart, StackAreaChart, StackLineChart, StackSplineChart, StackSplineAreaChart,
		FunnelChart, PyramidChart, ColumnChart3D, BarChart3D, AreaChart3D, LineChart3D, PieChart3D, DoughnutChart3D,
		SplineChart3D, SplineAreaChart3D, Stack3DColumnChart, Stack3DBarChart, CylinderColumnChart3D, CylinderBarChart3D,
		CylinderStackColumnChart3D, CylinderStackBarChart3D, ConeChart3D, FunnelChart3D, PyramidChart3D
	}
}

// The chart form imports these namespaces; a type is needed for each to exist.
namespace Infragistics.UltraChart.Resources.Appearance { public static class ChartAppearanceNamespace { } }
namespace Infragistics.UltraChart.Core.Primitives { public static class ChartPrimitivesNamespace { } }
namespace Infragistics.UltraChart.Core.Layout { public static class ChartLayoutNamespace { } }
namespace Infragistics.UltraChart.Data { public static class ChartDataNamespace { } }
namespace Infragistics.UltraChart.Data.Series { public static class ChartSeriesNamespace { } }
