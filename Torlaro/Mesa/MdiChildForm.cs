using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// A document window of the main window that hosts an item explorer (a search view); the
	/// explorer and the tab icon tell it apart from the record forms.
	/// </summary>
	public class MdiChildForm : Form
	{
	}
}
