/*
 * Hosts a design-time editor for WinViewBase plug-ins. PlugInDesigner opens a plug-in by type, by
 * instance or from a file into a new HostControl built by its HostSurfaceManager, docks it in
 * DesignContainer and makes it the active surface. Saving hands the surface's loader to the server
 * API. The toolbox and property grid are registered as services on that same surface manager.
 * RootControl is a root component whose colours come from the root plug-in's info and whose size
 * can be pinned.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Host;
using CBPresenter;
using Loader;
using Mesa;
using MesaUtilities;
using ToolboxLibrary;

namespace WelnoDex
{
	/// <summary>
	/// TorlaroPlugIn designer
	/// </summary>
	public class PlugInDesigner
	{
		/// <summary>
		/// Must be set before any Open, since AddNewHost parents each host to it and writes its
		/// HostControl; a null container throws there.
		/// </summary>
		public DesignerTabPage DesignContainer;

		public HostControl	CurrentHostControl
		{
			get { return _currentHostControl; }
			set
			{
				_currentHostControl = value;
				// The surface is forwarded only when a message filter exists, which only the Shell
				// constructor creates.
				if (_msgFilter != null)
					_msgFilter.CurrentSurface = _currentHostControl.HostSurface;
			}
		}

		public HostSurfaceManager SurfaceManager
		{
			get { return _hostSurfaceManager; }
		}

		public string DesignerName
		{
			get { return _plugIn.DesignerName; }
		}

		/// <summary>
		/// Returns the root plug-in's object type number, not the plug-in itself; before the first
		/// Open, _rootPlugIn is null and this throws NullReferenceException.
		/// </summary>
		public int RootPlugIn
		{
			get { return _rootPlugIn.DesignedForObjectType; }
		}

		/// <summary>
		/// Static, so every instance shares the Shell from the most recent Shell constructor; the
		/// shell-less constructor leaves it unchanged.
		/// </summary>
		public static Shell Shell
		{
			get { return _shell; }
		}

		public PlugInDesigner(Shell shell, MesaApiUi mesaApiUi, CustomPlugInList customPlugInList)
		{
			_mesaApiUi = mesaApiUi;
			_hostSurfaceManager = new HostSurfaceManager();
			_shell = shell;

			_msgFilter = new DesignerMsgFilter(shell);
			Application.AddMessageFilter(_msgFilter);

			_customPlugInList = customPlugInList;
		}

		/// <summary>
		/// Without a Shell no message filter is registered, so CurrentHostControl never forwards
		/// surfaces.
		/// </summary>
		public PlugInDesigner(MesaApiUi mesaApiUi, CustomPlugInList customPlugInList)
		{
			_mesaApiUi = mesaApiUi;
			_hostSurfaceManager = new HostSurfaceManager();

			_customPlugInList = customPlugInList;
		}

		public string GetItemType(int objectType, int itemType)
		{
			// An objectType of zero or less falls back to the plug-in being designed, e.g.
			// GetItemType(0, 5) describes item 5 of _plugIn.DesignedForObjectType; an itemType of
			// 0 returns an empty string without a schema call.
			if (objectType <= 0) objectType = _plugIn.DesignedForObjectType;
			return (itemType != 0) ? MesaUtilsBase.GetEnumDescription(_mesaApiUi.Schema.FieldTypeGet(objectType, itemType)) : string.Empty;
		}

		public string GetItemName(int objectType, int itemType)
		{
			if (objectType <= 0) objectType = _plugIn.DesignedForObjectType;
			return (itemType != 0) ? _mesaApiUi.Schema.ItemLabelGet(objectType, itemType) : string.Empty;
		}

		public int Customize(WinViewBase plugIn)
		{
			// Works on a live plug-in rather than a design surface, with layout suspended around
			// the loader call; the loader's result is returned as is.
			plugIn.SuspendLayout();
			
			WinViewBase parentToSearch = plugIn;
			if (plugIn is MesaUI.Plugin_Generic || plugIn is MesaUI.Plugin_Forecast || plugIn is MesaUI.Plugin_Custom)
			{
				plugIn.DesignerName = this.GetObjectDesignerName(plugIn.DesignedForObjectType);
			}
			// For a pager plug-in inside another WinViewBase, the loader is given that parent as
			// the control to search.
			if (plugIn.PagerControl && (plugIn.Parent is WinViewBase))
				parentToSearch = (WinViewBase)plugIn.Parent;

			BasicHostLoader host = new BasicHostLoader(_mesaApiUi, _customPlugInList, parentToSearch, plugIn);
			int ret = host.Customize(plugIn, plugIn);

			plugIn.ResumeLayout();
			return ret;
		}

		private void _Open()
		{
			GetPlugInInfo();

			// The root is fixed only on the first open, so later opens keep the first plug-in as
			// root and use its info for colours.
			if (_rootPlugIn == null)
			{
				_rootPlugIn = _plugIn;
				_rootPlugInInfo = _plugInInfo;
			}

			HostControl hc = null;
			hc = _hostSurfaceManager.GetNewHost(_mesaApiUi, _rootPlugIn, _plugIn);

			// _rootPlugInInfo is null when the designer has no API object, and SetUpColors then
			// leaves BackColor unchanged.
			SetBackgroundColor(hc);

			AddNewHost(hc);
			hc.HostSurface.Loader.ResetSelection(); // SelectionService is null until HostSurface loaded and added (see AddNewHost)
		}

		private string GetObjectDesignerName(int designedForObjectType)
		{
			// Maps object type numbers to display names; 67 to 72 and any unlisted value fall back
			// to the number itself, e.g. 70 gives "70" while 44 gives "Forecast".
			string retValue = string.Empty;
			switch (designedForObjectType)
			{
				case 44: retValue = "Forecast"; break;
				case 66: retValue = "Rollup"; break;
				case 67:
				case 68:
				case 69:
				case 70:
				case 71:
				case 72: break;
				case 77: retValue = "Object 1"; break;
				case 73: retValue = "Object 2"; break;
				case 74: retValue = "Object 3"; break;
				case 75: retValue = "Object 4"; break;
				case 76: retValue = "Object 5"; break;
				case 78: retValue = "Object 6"; break;
				case 79: retValue = "Object 7"; break;
				case 80: retValue = "Object 8"; break;
				case 81: retValue = "Object 9"; break;
				case 82: retValue = "Object 10"; break;
				case 83: retValue = "Object 11"; break;
				case 84: retValue = "Object 12"; break;
				case 85: retValue = "Object 13"; break;
				case 86: retValue = "Object 14"; break;
				case 87: retValue = "Object 15"; break;
				case 88: retValue = "Object 16"; break;
			}
			if (string.IsNullOrEmpty(retValue))
				retValue = designedForObjectType.ToString();

			return retValue;
		}

		public void Open(PlugInOpenListItem listItem)
		{
			// Activator.CreateInstance needs a public parameterless constructor, and the cast
			// throws InvalidCastException unless the type derives from WinViewBase.
			_plugIn = (WinViewBase)Activator.CreateInstance(listItem.PlugInType);

			if (_plugIn is MesaUI.Plugin_Generic || _plugIn is MesaUI.Plugin_Forecast || _plugIn is MesaUI.Plugin_Custom)
			{
				_plugIn.DesignedForObjectType = listItem.ObjectType;
				_plugIn.DesignerName = this.GetObjectDesignerName(_plugIn.DesignedForObjectType);
			}
			_Open();
		}

		public void Open(WinViewBase plugIn)
		{
			_plugIn = plugIn;
			_Open();
		}

		public void Open(string fileName)
		{
			// Opening from a file skips plug-in info, root setup and colours, and leaves _plugIn
			// as it was.
			HostControl hc = _hostSurfaceManager.GetNewHost(fileName);
			AddNewHost(hc);
		}

		public ToolboxFields Toolbox
		{
			set
			{
				_hostSurfaceManager.AddService(typeof (IToolboxService), value);
				value.SurfaceManager = _hostSurfaceManager;
			}
		}

		public PropertyGrid PropertyGrid
		{
			set { _hostSurfaceManager.AddService(typeof (PropertyGrid), value); }
		}

		private void AddNewHost(HostControl hc)
		{
			// The host is docked first, then made current so the message filter follows it, then
			// made the active surface that AddControlLabel reads.
			hc.Parent = DesignContainer;
			hc.Dock = DockStyle.Fill;
			CurrentHostControl = hc;
			_hostSurfaceManager.ActiveDesignSurface = hc.HostSurface;

			DesignContainer.HostControl = hc;
		}

		public bool Save(HostControl hc)
		{
			// A null host returns false, and a failed save leaves the tab dirty.
			if (hc == null) return false;

			bool success = hc.HostSurface.Loader.SaveToServer(_mesaApiUi);
			// The tab is marked clean only when SaveToServer succeeds.
			if (success)
				hc.SetTabAsDirty(false);

			return success;
		}

		public bool Save()
		{
			// Saves the current host, so this returns false if nothing has been opened.
			return Save(_currentHostControl);
		}

		private void GetPlugInInfo()
		{
			if (_mesaApiUi == null) return;

			_plugInInfo = _mesaApiUi.Schema.GetPluginInfoById(_plugIn.DesignedForObjectType);
		}

		private void SetBackgroundColor(HostControl hc)
		{
			IComponent root = hc.DesignerHost.RootComponent;
			// The exact type check means a subclass of RootControl is not coloured.
			if (root != null && root.GetType() == typeof(RootControl))
				((RootControl)root).SetUpColors(_rootPlugInInfo);
		}

		private CustomPlugInList _customPlugInList;
		private HostSurfaceManager _hostSurfaceManager;
		private DesignerMsgFilter _msgFilter;
		private MesaApiUi _mesaApiUi;
		static private Shell _shell;
		private WinViewBase _plugIn;
		private WinViewBase _rootPlugIn;
		private HostControl _currentHostControl;
		private PluginInfo _rootPlugInInfo;
		private PluginInfo _plugInInfo;

		public bool AddControlLabel(Control control, ToolboxFields toolbox)
		{
			// The control is expected to implement ICBDesignerControl, since its FieldId chooses
			// the label template.
			ICBDesignerControl d = (control as ICBDesignerControl);

			HostSurface dh = (HostSurface)_hostSurfaceManager.ActiveDesignSurface;
			if (dh == null) return false;

			Control label = dh.Fields.GetLabelCtrl(d.FieldId);
			if (label == null) return false;

			IDesignerHost host = (IDesignerHost)(dh.GetService(typeof(IDesignerHost)));
			if (host == null) return false;

			Label lbl;
			try
			{
				// Creating through the designer host adds the label to the design surface under
				// the template's name; any exception there, such as a name clash, yields false.
				if (control is MesaUI.MesaClassSelector)
					lbl = (Label)host.CreateComponent(typeof(Selector), label.Name);
				else
					lbl = (Label)host.CreateComponent(typeof(Label), label.Name);
			}
			catch (Exception)
			{
				return false;
			}
			BasicHostLoader.CopyProperties(lbl, label);
			// The label ends 6 pixels left of the control: a template 80 wide with the control at
			// (200, 40) puts the label at (114, 40), with the control's height.
			lbl.Location = new Point((control.Location.X-(label.Width+6)), control.Location.Y);
			lbl.Size = new Size(label.Width, control.Height);
			lbl.Parent = (Control)host.RootComponent;

			return true;
		}

		public void FirePlugInChanged(HostControl hc)
		{
			// Raises the manager's event with this host's surface and its plug-in's designer name.
			_hostSurfaceManager.FirePlugInChanged(hc.HostSurface, hc.PlugIn.DesignerName);
		}
	}

	//
	// The Root Control is the Mesa Control plus colors and locksize methods
	//
	public class RootControl : WinViewBase
	{
		private System.ComponentModel.Container components;
		private int _originalWidth;
		private int _originalHeight;

		public RootControl()
		{
			components = new System.ComponentModel.Container();
		}

		public void SetUpColors(PluginInfo plugInInfo)
		{
			// An empty Color1 keeps the existing BackColor.
			if (plugInInfo != null && !plugInInfo.Color1.IsEmpty)
				BackColor = plugInInfo.Color1;

			_originalWidth = Width;
			_originalHeight = Height;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void LockSize(Size sizeFixed)
		{
			// Equal minimum and maximum pin the control to exactly this size.
			MinimumSize = new Size(sizeFixed.Width, sizeFixed.Height);
			MaximumSize = new Size(sizeFixed.Width, sizeFixed.Height);
		}

		public void UnlockSize()
		{
			// A size of (0, 0) means no limit in Windows Forms, so both bounds are lifted.
			MinimumSize = new Size(0, 0);
			MaximumSize = new Size(0, 0);
		}

		public void SetMinWidth(int nWidth)
		{
			// The minimum height is always 100, e.g. SetMinWidth(300) gives a minimum of 300 by
			// 100; the maximum is left as it was.
			MinimumSize = new Size(nWidth, 100);
		}
	}

}
