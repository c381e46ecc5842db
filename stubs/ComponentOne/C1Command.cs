// Stand-in for ComponentOne's library (C1.Win.C1Command): commands, their holder and links, tool bars, context menus and docking tabs on Windows Forms controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
	public delegate void CommandClickEventHandler(object sender, CommandClickEventArgs e);

	public class CommandClickEventArgs : EventArgs
	{
		public CommandClickEventArgs(C1Command command)
		{
			Command = command;
		}
		public C1Command Command { get; private set; }
	}

	/// <summary>A command shown by its links; invoking a link raises the holder's CommandClick.</summary>
	public class C1Command : Component
	{
		private string _text;
		private bool _enabled = true;
		private bool _pressed;
		internal C1CommandHolder Holder;
		internal event EventHandler StateChanged;

		public object UserData { get; set; }

		public string Text
		{
			get { return _text; }
			set { _text = value; Changed(); }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; Changed(); }
		}

		public bool Pressed
		{
			get { return _pressed; }
			set { _pressed = value; Changed(); }
		}

		private void Changed()
		{
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}

		internal void Invoke()
		{
			if (_enabled && Holder != null)
				Holder.OnCommandClick(new CommandClickEventArgs(this));
		}
	}

	public class C1CommandCollection : Collection<C1Command>
	{
		private readonly C1CommandHolder _holder;

		internal C1CommandCollection(C1CommandHolder holder)
		{
			_holder = holder;
		}

		protected override void InsertItem(int index, C1Command command)
		{
			base.InsertItem(index, command);
			command.Holder = _holder;
		}
	}

	/// <summary>Holds the commands of a form and reports their clicks.</summary>
	public class C1CommandHolder : Component
	{
		public C1CommandHolder()
		{
			Commands = new C1CommandCollection(this);
		}

		public C1CommandCollection Commands { get; private set; }

		public event CommandClickEventHandler CommandClick;

		internal void OnCommandClick(CommandClickEventArgs e)
		{
			if (CommandClick != null)
				CommandClick(this, e);
		}
	}

	/// <summary>A menu or tool bar entry showing a command's text and state; clicking it invokes the command.</summary>
	public class C1CommandLink : ToolStripMenuItem
	{
		private C1Command _command;

		public C1Command Command
		{
			get { return _command; }
			set
			{
				if (_command != null)
					_command.StateChanged -= OnCommandChanged;
				_command = value;
				if (_command != null)
					_command.StateChanged += OnCommandChanged;
				OnCommandChanged(this, EventArgs.Empty);
			}
		}

		private void OnCommandChanged(object sender, EventArgs e)
		{
			if (_command != null)
			{
				Text = _command.Text;
				Enabled = _command.Enabled;
				Checked = _command.Pressed;
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (_command != null)
				_command.Invoke();
		}
	}

	public class C1ToolBar : ToolStrip
	{
	}

	/// <summary>A context menu that raises Popup as it opens.</summary>
	public class C1ContextMenu : ContextMenuStrip
	{
		public event EventHandler Popup;

		protected override void OnOpening(CancelEventArgs e)
		{
			if (Popup != null)
				Popup(this, EventArgs.Empty);
			base.OnOpening(e);
		}
	}

	public class C1CommandDock : Panel
	{
	}

	/// <summary>Tabs whose pages can be taken off and put back in their order.</summary>
	public class C1DockingTab : TabControl
	{
		internal readonly List<C1DockingTabPage> AllPages = new List<C1DockingTabPage>();

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			C1DockingTabPage page = e.Control as C1DockingTabPage;
			if (page != null && !AllPages.Contains(page))
			{
				AllPages.Add(page);
				page.Owner = this;
			}
		}
	}

	public class C1DockingTabPage : TabPage
	{
		private bool _tabVisible = true;
		internal C1DockingTab Owner;

		/// <summary>Shows or hides the page's tab.</summary>
		public bool TabVisible
		{
			get { return _tabVisible; }
			set
			{
				_tabVisible = value;
				if (Owner == null)
					return;
				if (!value && Owner.TabPages.Contains(this))
				{
					Owner.TabPages.Remove(this);
				}
				else if (value && !Owner.TabPages.Contains(this))
				{
					int index = 0;
					foreach (C1DockingTabPage page in Owner.AllPages)
					{
						if (page == this)
							break;
						if (Owner.TabPages.Contains(page))
							index++;
					}
					Owner.TabPages.Insert(index, this);
				}
			}
		}

		/// <summary>Brings the page to the front of its tabs.</summary>
		public new void Show()
		{
			if (Owner != null && Owner.TabPages.Contains(this))
				Owner.SelectedTab = this;
		}
	}

	/// <summary>Named by the designer's usings only.</summary>
	public static class C1MessageBox
	{
	}
}
