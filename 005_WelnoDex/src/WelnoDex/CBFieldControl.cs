using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// A composite field editor of a record form that knows which component stands for it on a
	/// design surface.
	/// </summary>
	public abstract class CBFieldControl : UserControl
	{
		public abstract IComponent GetDesignerControl(IDesignerHost host);
	}
}
