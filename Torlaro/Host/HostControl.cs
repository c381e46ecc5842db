using System.ComponentModel.Design;
using System.Windows.Forms;
using Mesa;
using WelnoDex;

namespace Host
{
	/// <summary>
	/// The control that shows one design surface: the surface's view fills it. It sits in a
	/// DesignerTabPage, whose unsaved mark SetTabAsDirty sets.
	/// </summary>
	public class HostControl : UserControl
	{
		private readonly HostSurface _hostSurface;

		public HostControl(HostSurface hostSurface)
		{
			_hostSurface = hostSurface;
			Control view = (Control)hostSurface.View;
			view.Dock = DockStyle.Fill;
			view.Parent = this;
		}

		public HostSurface HostSurface
		{
			get { return _hostSurface; }
		}

		public IDesignerHost DesignerHost
		{
			get { return (IDesignerHost)_hostSurface.GetService(typeof(IDesignerHost)); }
		}

		/// <summary>The plug-in (form) designed on this surface.</summary>
		public WinViewBase PlugIn
		{
			get { return _hostSurface.Loader == null ? null : _hostSurface.Loader.PlugIn; }
		}

		public void SetTabAsDirty(bool dirty)
		{
			for (Control parent = Parent; parent != null; parent = parent.Parent)
			{
				DesignerTabPage page = parent as DesignerTabPage;
				if (page != null)
				{
					if (!page.IsClosing)
						page.Dirty = dirty;
					return;
				}
			}
		}
	}
}
