// Stand-in for Microsoft Office's shared library (Microsoft.Office.Core): command bars and their buttons, which hold their settings and raise Click.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4 }
	public enum MsoControlType { msoControlCustom = 0, msoControlButton = 1 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
	public enum MsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }
	public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBarControl
	{
		public string Caption { get; set; }
		public string Tag { get; set; }
		public string TooltipText { get; set; }
		public string DescriptionText { get; set; }
		public string OnAction { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool BeginGroup { get; set; }
		public void Delete(object Temporary = null) { Parent?.Controls.Remove(this); }
		public CommandBar Parent { get; internal set; }
	}

	public class CommandBarButton : CommandBarControl
	{
		public MsoButtonStyle Style { get; set; }
		public MsoButtonState State { get; set; }
		public int FaceId { get; set; }
		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary>Presses the button: raises Click.</summary>
		public void Execute()
		{
			bool cancel = false;
			Click?.Invoke(this, ref cancel);
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private readonly List<CommandBarControl> _list = new List<CommandBarControl>();
		private readonly CommandBar _bar;
		internal CommandBarControls(CommandBar bar) { _bar = bar; }
		public int Count { get { return _list.Count; } }
		public CommandBarControl this[object Index] { get { return Index is string s ? _list.Find(c => c.Caption == s) : _list[Convert.ToInt32(Index) - 1]; } }
		/// <summary>
		/// Every argument is ignored here. Each call appends a CommandBarButton at the end, where
		/// Office takes the control type from Type and places the control before the one named by
		/// Before.
		/// </summary>
		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
		{
			var c = new CommandBarButton { Parent = _bar };
			_list.Add(c);
			return c;
		}
		internal void Remove(CommandBarControl c) { _list.Remove(c); }
		internal IEnumerable<CommandBarControl> All { get { return _list; } }
		public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
	}

	public class CommandBar
	{
		internal CommandBar(string name, MsoBarPosition position) { Name = name; Position = position; Controls = new CommandBarControls(this); }
		public string Name { get; }
		public MsoBarPosition Position { get; set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; } = true;
		public CommandBarControls Controls { get; }

		/// <summary>The first control matching the given tag (and id, when given).</summary>
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
		{
			// Type, Id and Recursive are ignored here, where in Office Type and Id also narrow the
			// search, so a call that passes only Id gives the first control.
			foreach (CommandBarControl c in Controls.All)
				if ((!(Tag is string t) || c.Tag == t) && (!(Visible is bool v) || !v || c.Visible)) return c;
			return null;
		}

		public void Delete() { Parent?.Remove(this); }
		internal CommandBars Parent { get; set; }
	}

	public class CommandBars : IEnumerable
	{
		private readonly List<CommandBar> _list = new List<CommandBar>();
		public int Count { get { return _list.Count; } }

		/// <summary>A bar by name; throws when there is none, as Office does.</summary>
		public CommandBar this[object Index]
		{
			get
			{
				CommandBar bar = Index is string s ? _list.Find(b => b.Name == s) : (Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= _list.Count ? _list[Convert.ToInt32(Index) - 1] : null);
				if (bar == null) throw new ArgumentException("No command bar named " + Index);
				return bar;
			}
		}

		public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
		{
			var bar = new CommandBar(Name as string ?? "Custom " + (_list.Count + 1), Position is MsoBarPosition p ? p : MsoBarPosition.msoBarTop) { Parent = this };
			_list.Add(bar);
			return bar;
		}

		internal void Remove(CommandBar bar) { _list.Remove(bar); }
		public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
	}
}
