using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using TabularViewType = Mesa.MesaApi.TabularViewType;

namespace MesaUI
{
	/// <summary>The context menu of a record grid: it fills the menu as it opens and runs the chosen entry.</summary>
	public interface IContextMenuHandler
	{
		TabularViewType ViewType { get; }
		void OnContextMenuOptionSelected(object sender, EventArgs e);
		void OnOpening(object sender, CancelEventArgs e);
	}

	/// <summary>
	/// The menu entries of a record grid's context menu, made once per menu and put into it by tag
	/// as it opens: New, Open, Set As (with an entry per type a record can be set as), Delete and
	/// Properties. A separator is added only between entries.
	/// </summary>
	internal abstract class ContextMenuHandlerBase
	{
		private static readonly int[] SetAsTypes = { (int)Mesa.ObjectTypes.Project, (int)Mesa.ObjectTypes.Template, (int)Mesa.ObjectTypes.Program };

		protected TabularViewBase _tabularView;
		private readonly Dictionary<ContextMenuStrip, Dictionary<string, ToolStripMenuItem>> _menus = new Dictionary<ContextMenuStrip, Dictionary<string, ToolStripMenuItem>>();
		private Dictionary<string, ToolStripMenuItem> _items;
		private readonly List<ToolStripSeparator> _separators = new List<ToolStripSeparator>();
		private int _separatorsUsed;

		/// <summary>The separators made for earlier openings are used again from the first.</summary>
		protected void ResetMenuSeparators()
		{
			_separatorsUsed = 0;
		}

		/// <summary>Makes the menu's entries the first time it opens.</summary>
		protected void CreateItemsCollection(ContextMenuStrip cmenu)
		{
			if (!_menus.TryGetValue(cmenu, out _items))
			{
				_items = new Dictionary<string, ToolStripMenuItem>();
				AddItem("mnuNew", "&New");
				AddItem("mnuOpen", "&Open");
				ToolStripMenuItem setAs = AddItem("mnuSetAs", "Set &As");
				foreach (int objectType in SetAsTypes)
				{
					string name = MesaSchema.Instance != null ? MesaSchema.Instance.ObjectSingularNameGet(objectType) : null;
					ToolStripMenuItem item = new ToolStripMenuItem(string.IsNullOrEmpty(name) ? ((Mesa.ObjectTypes)objectType).ToString() : name);
					item.Tag = "SetAs" + objectType;
					item.Click += OnItemClick;
					setAs.DropDownItems.Add(item);
				}
				AddItem("mnuDelete", "&Delete");
				AddItem("mnuProperties", "P&roperties");
				_menus.Add(cmenu, _items);
			}
		}

		private ToolStripMenuItem AddItem(string tag, string text)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			item.Tag = tag;
			if (tag != "mnuSetAs")
			{
				item.Click += OnItemClick;
			}
			_items.Add(tag, item);
			return item;
		}

		/// <summary>An entry runs through the handler's OnContextMenuOptionSelected.</summary>
		private void OnItemClick(object sender, EventArgs e)
		{
			IContextMenuHandler handler = this as IContextMenuHandler;
			if (handler != null)
			{
				handler.OnContextMenuOptionSelected(sender, e);
			}
		}

		protected void AddMenuItem(ContextMenuStrip cmenu, string tag)
		{
			ToolStripMenuItem item;
			if (_items != null && _items.TryGetValue(tag, out item))
			{
				if (tag == "mnuSetAs")
				{
					// A record is not offered to be set as its own type.
					foreach (ToolStripItem sub in item.DropDownItems)
					{
						sub.Visible = sub.Tag.ParseString() != "SetAs" + _tabularView.ObjectType;
					}
				}
				cmenu.Items.Add(item);
			}
		}

		protected void AddMenuSeparator(ContextMenuStrip cmenu)
		{
			if (cmenu.Items.Count > 0 && !(cmenu.Items[cmenu.Items.Count - 1] is ToolStripSeparator))
			{
				if (_separatorsUsed == _separators.Count)
				{
					_separators.Add(new ToolStripSeparator());
				}
				cmenu.Items.Add(_separators[_separatorsUsed++]);
			}
		}
	}
}
