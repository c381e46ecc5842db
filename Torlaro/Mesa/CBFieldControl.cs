using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// A field editor of a record form (a text field unless a kind of field has its own) that knows
	/// which component stands for it on a design surface.
	/// </summary>
	public class CBFieldControl : MesaUI.CBTextFieldControl
	{
		/// <summary>The component for the design surface: one of the same kind for the same field.</summary>
		public virtual IComponent GetDesignerControl(IDesignerHost host)
		{
			CBFieldControl designerControl = (CBFieldControl)host.CreateComponent(GetType(), Name);
			designerControl.FieldId = FieldId;
			return designerControl;
		}
	}
}
