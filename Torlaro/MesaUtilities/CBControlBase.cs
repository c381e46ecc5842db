using System.Windows.Forms;

namespace MesaUtilities
{
	/// <summary>
	/// Base of the field controls placed on object forms: the field they show and the main window's key events.
	/// </summary>
	public class CBControlBase : UserControl
	{
		/// <summary>The field id ("objectType:itemType") the control shows.</summary>
		public string FieldId { get; set; } = string.Empty;

		/// <summary>
		/// Receives the main window's KeyUp and KeyDown; a control that reacts to keys pressed outside it overrides this.
		/// </summary>
		public virtual void KeyChange(object sender, KeyEventArgs e)
		{
		}
	}
}
