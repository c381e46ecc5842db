// Stand-in for Microsoft's Visual Studio Tools for Office (Microsoft.Office.Tools.Ribbon and .Outlook): ribbon designer classes that hold their properties and raise Click and Load.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
	public enum RibbonControlIdType { Custom = 0, Office = 1 }

	public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
	public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

	public class RibbonControlEventArgs : EventArgs
	{
		public RibbonControlEventArgs(RibbonControl control) { Control = control; }
		public RibbonControl Control { get; }
	}

	public class RibbonUIEventArgs : EventArgs
	{
	}

	public class RibbonControlId
	{
		public RibbonControlIdType ControlIdType { get; set; }
		public string OfficeId { get; set; }
	}

	public class RibbonPosition
	{
		internal RibbonPosition(string relation, string officeId) { Relation = relation; OfficeId = officeId; }
		public string Relation { get; }
		public string OfficeId { get; }
	}

	public class RibbonPositionFactory
	{
		public RibbonPosition AfterOfficeId(string officeId) { return new RibbonPosition("After", officeId); }
		public RibbonPosition BeforeOfficeId(string officeId) { return new RibbonPosition("Before", officeId); }
	}

	public abstract class RibbonComponent : Component
	{
		public string Name { get; set; }
		public string Label { get; set; }
		public object Tag { get; set; }
		public void SuspendLayout() { }
		public void ResumeLayout(bool performLayout) { }
		public void PerformLayout() { }
	}

	public abstract class RibbonControl : RibbonComponent
	{
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
	}

	public class RibbonButton : RibbonControl
	{
		public RibbonControlSize ControlSize { get; set; }
		public Image Image { get; set; }
		public bool ShowImage { get; set; }
		public bool ShowLabel { get; set; } = true;
		public string ScreenTip { get; set; }
		public event RibbonControlEventHandler Click;

		/// <summary>Presses the button: raises Click.</summary>
		public void PerformClick() { Click?.Invoke(this, new RibbonControlEventArgs(this)); }
	}

	public class RibbonGroup : RibbonControl
	{
		public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
		public RibbonPosition Position { get; set; }
	}

	public class RibbonTab : RibbonComponent
	{
		public RibbonControlId ControlId { get; } = new RibbonControlId();
		public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
		public bool Visible { get; set; } = true;
	}

	public class RibbonFactory
	{
		public RibbonPositionFactory RibbonPosition { get; } = new RibbonPositionFactory();
		public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
		public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
		public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
	}

	/// <summary>A ribbon: its tabs and the type of window it is shown on; Load is raised when the host shows it.</summary>
	public class RibbonBase : Component
	{
		public RibbonBase(RibbonFactory factory) { Factory = factory; }
		public RibbonFactory Factory { get; }
		public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
		public string Name { get; set; }
		public string RibbonType { get; set; }
		public event RibbonUIEventHandler Load;
		public void SuspendLayout() { }
		public void ResumeLayout(bool performLayout) { }
		public void PerformLayout() { }

		/// <summary>The host's side: shows the ribbon, raising Load.</summary>
		public void OnLoad() { Load?.Invoke(this, new RibbonUIEventArgs()); }
	}
}

namespace Microsoft.Office.Tools.Outlook
{
	using Microsoft.Office.Tools.Ribbon;

	/// <summary>Makes the objects an Outlook add-in asks for; one ribbon factory for all ribbons.</summary>
	public class Factory
	{
		private readonly RibbonFactory _ribbonFactory = new RibbonFactory();
		public RibbonFactory GetRibbonFactory() { return _ribbonFactory; }
	}
}
