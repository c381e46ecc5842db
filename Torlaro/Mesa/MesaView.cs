using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// Base of the main window's views (the schedule views derive from it).
	/// </summary>
	public class MesaView : UserControl
	{
	}
}
